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
        v = c >= first && c <= first + 3 && first != Code.Nop ? c - first
            : c != s && c != l ? -1
            : i.Operand switch { VariableDefinition d => d.Index, ParameterDefinition p => p.Sequence, int n => n, sbyte n => n, byte n => n, short n => n, _ => -1 };
        return v >= 0;
    }

    public static bool MatchLdarg(this Instruction i, int n) => Var(i, Code.Ldarg_0, Code.Ldarg_S, Code.Ldarg, out var v) && v == n;
    public static bool MatchLdarg(this Instruction i, out int n) => Var(i, Code.Ldarg_0, Code.Ldarg_S, Code.Ldarg, out n);
    public static bool MatchStarg(this Instruction i, out int n) => Var(i, Code.Nop, Code.Starg_S, Code.Starg, out n);
    public static bool MatchLdarga(this Instruction i, out int n) => Var(i, Code.Nop, Code.Ldarga_S, Code.Ldarga, out n);
    public static bool MatchLdloc(this Instruction i, int n) => Var(i, Code.Ldloc_0, Code.Ldloc_S, Code.Ldloc, out var v) && v == n;
    public static bool MatchLdloc(this Instruction i, out int n) => Var(i, Code.Ldloc_0, Code.Ldloc_S, Code.Ldloc, out n);
    public static bool MatchStloc(this Instruction i, int n) => Var(i, Code.Stloc_0, Code.Stloc_S, Code.Stloc, out var v) && v == n;
    public static bool MatchStloc(this Instruction i, out int n) => Var(i, Code.Stloc_0, Code.Stloc_S, Code.Stloc, out n);
    public static bool MatchLdloca(this Instruction i, out int n) => Var(i, Code.Nop, Code.Ldloca_S, Code.Ldloca, out n);

    public static bool MatchLdcI4(this Instruction i, int n) => i.MatchLdcI4(out var v) && v == n;
    public static bool MatchLdcI4(this Instruction i, out int n)
    {
        var c = i.OpCode.Code;
        n = c >= Code.Ldc_I4_M1 && c <= Code.Ldc_I4_8 ? c - Code.Ldc_I4_0 : c is Code.Ldc_I4 or Code.Ldc_I4_S ? Convert.ToInt32(i.Operand) : 0;
        return c >= Code.Ldc_I4_M1 && c <= Code.Ldc_I4_8 || c is Code.Ldc_I4 or Code.Ldc_I4_S;
    }

    public static bool MatchLdcR4(this Instruction i, float f) => i.MatchLdcR4(out var v) && v == f;
    public static bool MatchLdcR4(this Instruction i, out float f)
    {
        f = i.OpCode.Code == Code.Ldc_R4 ? Convert.ToSingle(i.Operand) : 0;
        return i.OpCode.Code == Code.Ldc_R4;
    }

    public static bool MatchLdstr(this Instruction i, string s) => i.OpCode.Code == Code.Ldstr && (string)i.Operand == s;
    public static bool MatchLdnull(this Instruction i) => i.OpCode.Code == Code.Ldnull;
    public static bool MatchRet(this Instruction i) => i.OpCode.Code == Code.Ret;
    public static bool MatchPop(this Instruction i) => i.OpCode.Code == Code.Pop;
    public static bool MatchLdelemRef(this Instruction i) => i.OpCode.Code == Code.Ldelem_Ref;

    static bool Fld(Instruction i, Code c, Type t, string name) =>
        i.OpCode.Code == c && i.Operand is FieldReference f && f.Name == name && Name(f.DeclaringType) == Name(t);

    public static bool MatchLdfld<T>(this Instruction i, string name) => Fld(i, Code.Ldfld, typeof(T), name);
    public static bool MatchLdflda<T>(this Instruction i, string name) => Fld(i, Code.Ldflda, typeof(T), name);
    public static bool MatchStfld<T>(this Instruction i, string name) => Fld(i, Code.Stfld, typeof(T), name);
    public static bool MatchLdsfld<T>(this Instruction i, string name) => Fld(i, Code.Ldsfld, typeof(T), name);
    public static bool MatchStsfld<T>(this Instruction i, string name) => Fld(i, Code.Stsfld, typeof(T), name);

    public static bool MatchLdfld(this Instruction i, out FieldReference f) => (f = i.OpCode.Code == Code.Ldfld ? i.Operand as FieldReference : null) != null;

    public static bool MatchNewobj<T>(this Instruction i) =>
        i.OpCode.Code == Code.Newobj && i.Operand is MethodReference m && Name(m.DeclaringType) == Name(typeof(T));

    public static bool MatchIsinst<T>(this Instruction i) => i.OpCode.Code == Code.Isinst && i.Operand is TypeReference t && Name(t) == Name(typeof(T));

    static bool Call(Instruction i, bool virt, out MethodReference m) =>
        (m = i.OpCode.Code == Code.Call || virt && i.OpCode.Code == Code.Callvirt ? i.Operand as MethodReference : null) != null;

    public static bool MatchCall(this Instruction i, MethodBase m) => Call(i, false, out var r) && r.Is(m);
    public static bool MatchCall(this Instruction i, out MethodReference m) => Call(i, false, out m);
    public static bool MatchCall<T>(this Instruction i, string name) => Call(i, false, out var r) && r.Is(typeof(T), name);
    public static bool MatchCallvirt(this Instruction i, MethodBase m) => i.OpCode.Code == Code.Callvirt && i.MatchCallOrCallvirt(m);
    public static bool MatchCallvirt<T>(this Instruction i, string name) => i.OpCode.Code == Code.Callvirt && i.MatchCallOrCallvirt<T>(name);
    public static bool MatchCallOrCallvirt(this Instruction i, MethodBase m) => Call(i, true, out var r) && r.Is(m);
    public static bool MatchCallOrCallvirt(this Instruction i, out MethodReference m) => Call(i, true, out m);
    public static bool MatchCallOrCallvirt<T>(this Instruction i, string name) => Call(i, true, out var r) && r.Is(typeof(T), name);

    static bool Br(Instruction i, Code s, Code l, out ILLabel label) =>
        (label = i.OpCode.Code == s || i.OpCode.Code == l ? i.Operand as ILLabel : null) != null;

    public static bool MatchBr(this Instruction i, out ILLabel l) => Br(i, Code.Br_S, Code.Br, out l);
    public static bool MatchBrtrue(this Instruction i, out ILLabel l) => Br(i, Code.Brtrue_S, Code.Brtrue, out l);
    public static bool MatchBrfalse(this Instruction i, out ILLabel l) => Br(i, Code.Brfalse_S, Code.Brfalse, out l);
    public static bool MatchBeq(this Instruction i, out ILLabel l) => Br(i, Code.Beq_S, Code.Beq, out l);
    public static bool MatchBneUn(this Instruction i, out ILLabel l) => Br(i, Code.Bne_Un_S, Code.Bne_Un, out l);
    public static bool MatchBge(this Instruction i, out ILLabel l) => Br(i, Code.Bge_S, Code.Bge, out l);
    public static bool MatchBgeUn(this Instruction i, out ILLabel l) => Br(i, Code.Bge_Un_S, Code.Bge_Un, out l);
    public static bool MatchBgt(this Instruction i, out ILLabel l) => Br(i, Code.Bgt_S, Code.Bgt, out l);
    public static bool MatchBle(this Instruction i, out ILLabel l) => Br(i, Code.Ble_S, Code.Ble, out l);
    public static bool MatchBleUn(this Instruction i, out ILLabel l) => Br(i, Code.Ble_Un_S, Code.Ble_Un, out l);
    public static bool MatchBlt(this Instruction i, out ILLabel l) => Br(i, Code.Blt_S, Code.Blt, out l);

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
