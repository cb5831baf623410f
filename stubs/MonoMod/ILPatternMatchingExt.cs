// Stand-in for MonoMod Cil pattern matching: Match* tests on Cecil instructions against reflection members.
using System;
using System.Linq;
using System.Reflection;
using Mono.Cecil;
using Mono.Cecil.Cil;

namespace MonoMod.Cil;

public static class ILPatternMatchingExt
{
    static bool Var(Instruction i, Code first, Code s, Code l, out int v)
    {
        var c = i.OpCode.Code;
        v = c >= first && c <= first + 3 ? c - first
            : c != s && c != l ? -1
            : i.Operand switch { VariableDefinition d => d.Index, ParameterDefinition p => p.Sequence, int n => n, sbyte n => n, byte n => n, short n => n, _ => -1 };
        return v >= 0;
    }

    public static bool MatchLdarg(this Instruction i, int n) => Var(i, Code.Ldarg_0, Code.Ldarg_S, Code.Ldarg, out var v) && v == n;
    public static bool MatchLdloc(this Instruction i, int n) => Var(i, Code.Ldloc_0, Code.Ldloc_S, Code.Ldloc, out var v) && v == n;
    public static bool MatchLdloc(this Instruction i, out int n) => Var(i, Code.Ldloc_0, Code.Ldloc_S, Code.Ldloc, out n);
    public static bool MatchStloc(this Instruction i, out int n) => Var(i, Code.Stloc_0, Code.Stloc_S, Code.Stloc, out n);


    public static bool MatchLdcR4(this Instruction i, float f) => i.OpCode.Code == Code.Ldc_R4 && (float)i.Operand == f;
    public static bool MatchLdelemRef(this Instruction i) => i.OpCode.Code == Code.Ldelem_Ref;

    static bool Fld(Instruction i, Code c, Type t, string name) =>
        i.OpCode.Code == c && i.Operand is FieldReference f && f.Name == name && Name(f.DeclaringType) == Name(t);

    public static bool MatchLdfld<T>(this Instruction i, string name) => Fld(i, Code.Ldfld, typeof(T), name);
    public static bool MatchStfld<T>(this Instruction i, string name) => Fld(i, Code.Stfld, typeof(T), name);
    public static bool MatchLdsfld<T>(this Instruction i, string name) => Fld(i, Code.Ldsfld, typeof(T), name);

    public static bool MatchNewobj<T>(this Instruction i) =>
        i.OpCode.Code == Code.Newobj && i.Operand is MethodReference m && Name(m.DeclaringType) == Name(typeof(T));

    static bool Call(Instruction i, bool virt, out MethodReference m) =>
        (m = i.OpCode.Code == Code.Call || virt && i.OpCode.Code == Code.Callvirt ? i.Operand as MethodReference : null) != null;

    public static bool MatchCall(this Instruction i, MethodBase m) => Call(i, false, out var r) && r.Is(m);
    public static bool MatchCall(this Instruction i, out MethodReference m) => Call(i, false, out m);
    public static bool MatchCall<T>(this Instruction i, string name) => Call(i, false, out var r) && r.Is(typeof(T), name);
    public static bool MatchCallOrCallvirt(this Instruction i, MethodBase m) => Call(i, true, out var r) && r.Is(m);
    public static bool MatchCallOrCallvirt(this Instruction i, out MethodReference m) => Call(i, true, out m);

    static bool Br(Instruction i, Code s, Code l, out ILLabel label) =>
        (label = i.OpCode.Code == s || i.OpCode.Code == l ? i.Operand as ILLabel : null) != null;

    public static bool MatchBrtrue(this Instruction i, out ILLabel l) => Br(i, Code.Brtrue_S, Code.Brtrue, out l);
    public static bool MatchBeq(this Instruction i, out ILLabel l) => Br(i, Code.Beq_S, Code.Beq, out l);
    public static bool MatchBgeUn(this Instruction i, out ILLabel l) => Br(i, Code.Bge_Un_S, Code.Bge_Un, out l);
    public static bool MatchBleUn(this Instruction i, out ILLabel l) => Br(i, Code.Ble_Un_S, Code.Ble_Un, out l);

    public static bool Is(this MethodReference r, Type declaringType, string name) => r.Name == name && Name(r.DeclaringType) == Name(declaringType);

    public static bool Is(this MethodReference r, MethodBase m)
    {
        if (m.DeclaringType == null || !r.Is(m.DeclaringType, m.Name)) return false;
        var def = m.DeclaringType.IsArray ? m : m.Module.ResolveMethod(m.MetadataToken);
        var er = r is GenericInstanceMethod g ? g.ElementMethod : r;
        return er.Parameters.Select(p => Name(p.ParameterType)).SequenceEqual(def.GetParameters().Select(p => Name(p.ParameterType)))
            && (r is GenericInstanceMethod gi
                ? m.IsGenericMethod && gi.GenericArguments.Select(Name).SequenceEqual(m.GetGenericArguments().Select(Name))
                : !m.IsGenericMethod || m.IsGenericMethodDefinition);
    }

    internal static string Name(TypeReference t) => t switch
    {
        GenericParameter g => (g.Type == GenericParameterType.Method ? "!!" : "!") + g.Position,
        GenericInstanceType g => Name(g.ElementType) + "<" + string.Join(",", g.GenericArguments.Select(Name)) + ">",
        ArrayType a => Name(a.ElementType) + "[" + new string(',', a.Rank - 1) + "]",
        ByReferenceType b => Name(b.ElementType) + "&",
        PointerType p => Name(p.ElementType) + "*",
        TypeSpecification s => Name(s.ElementType),
        _ => t.FullName,
    };

    internal static string Name(Type t) =>
        t.IsGenericParameter ? (t.DeclaringMethod != null ? "!!" : "!") + t.GenericParameterPosition
        : t.IsArray ? Name(t.GetElementType()) + "[" + new string(',', t.GetArrayRank() - 1) + "]"
        : t.IsByRef ? Name(t.GetElementType()) + "&"
        : t.IsPointer ? Name(t.GetElementType()) + "*"
        : t.IsGenericType && !t.IsGenericTypeDefinition ? Name(t.GetGenericTypeDefinition()) + "<" + string.Join(",", t.GetGenericArguments().Select(Name)) + ">"
        : t.FullName.Replace('+', '/');
}
