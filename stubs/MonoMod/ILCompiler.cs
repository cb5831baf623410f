// Stand-in for MonoMod IL generation: compiles a manipulated Cecil body to a DynamicMethod, and EmitDelegate thunks.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using Mono.Cecil;
using Mono.Cecil.Cil;
using OpCode = System.Reflection.Emit.OpCode;
using OperandType = Mono.Cecil.Cil.OperandType;
using OpCodes = System.Reflection.Emit.OpCodes;

namespace MonoMod.Cil;

internal static class ILCompiler
{
    const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
    static readonly Dictionary<string, OpCode> ops = typeof(OpCodes).GetFields(BindingFlags.Public | BindingFlags.Static)
        .Select(f => (OpCode)f.GetValue(null)).ToDictionary(o => o.Name);
    static readonly Dictionary<string, Type> named = new();
    internal static readonly List<Delegate> Delegates = new();

    public static DynamicMethod Thunk(Delegate cb, MethodInfo invoke)
    {
        int id;
        lock (Delegates) { id = Delegates.Count; Delegates.Add(cb); }
        var ps = invoke.GetParameters().Select(p => p.ParameterType).ToArray();
        var dm = new DynamicMethod("EmitDelegate" + id, invoke.ReturnType, ps, typeof(ILCompiler).Module, true);
        var g = dm.GetILGenerator();
        g.Emit(OpCodes.Ldsfld, typeof(ILCompiler).GetField(nameof(Delegates), All));
        g.Emit(OpCodes.Ldc_I4, id);
        g.Emit(OpCodes.Callvirt, typeof(List<Delegate>).GetMethod("get_Item"));
        g.Emit(OpCodes.Castclass, cb.GetType());
        for (short i = 0; i < ps.Length; i++) g.Emit(OpCodes.Ldarg, i);
        g.Emit(OpCodes.Callvirt, invoke);
        g.Emit(OpCodes.Ret);
        return dm;
    }

    public static DynamicMethod Compile(ILContext ctx, MethodInfo body)
    {
        // Bodies with try, catch or finally blocks are refused here, and the refusal reaches
        // RebuildIL as a failed manipulator; MonoMod compiles such bodies.
        if (ctx.Body.HasExceptionHandlers) throw new NotSupportedException("Exception blocks are not supported in " + ctx);
        var owner = body.DeclaringType;
        var ps = body.GetParameters().Select(p => p.ParameterType);
        if (!body.IsStatic) ps = ps.Prepend(owner.IsValueType ? owner.MakeByRefType() : owner);
        var dm = new DynamicMethod(body.Name, body.ReturnType, ps.ToArray(), owner, true);
        var g = dm.GetILGenerator();
        var r = new Resolver(ctx, body.Module);
        var locals = ctx.Body.Variables.Select(v => g.DeclareLocal(r.Type(v.VariableType), v.IsPinned)).ToArray();
        var present = new HashSet<Instruction>(ctx.Instrs);
        var labels = new Dictionary<Instruction, Label>();
        Label L(object o)
        {
            var t = o as Instruction ?? (o as ILLabel)?.Target;
            if (t == null || !present.Contains(t)) throw new InvalidOperationException("Branch to a label outside the body in " + ctx);
            return labels.TryGetValue(t, out var l) ? l : labels[t] = g.DefineLabel();
        }
        foreach (var i in ctx.Instrs)
            if (i.Operand is Instruction or ILLabel) L(i.Operand);
            else if (i.Operand is Array a) foreach (var o in a) L(o);

        foreach (var i in ctx.Instrs)
        {
            if (labels.TryGetValue(i, out var here)) g.MarkLabel(here);
            var name = i.OpCode.Name;
            var op = ops[name.EndsWith(".s") && name != "ldc.i4.s" ? name.Substring(0, name.Length - 2) : name];
            var o = i.Operand;
            switch (i.OpCode.OperandType)
            {
                case OperandType.InlineNone: g.Emit(op); break;
                case OperandType.InlineBrTarget or OperandType.ShortInlineBrTarget: g.Emit(op, L(o)); break;
                case OperandType.InlineSwitch: g.Emit(op, ((IEnumerable)o).Cast<object>().Select(L).ToArray()); break;
                case OperandType.InlineVar or OperandType.ShortInlineVar:
                    if (o is VariableDefinition v) g.Emit(op, locals[v.Index]);
                    else g.Emit(op, Convert.ToInt16(o));
                    break;
                case OperandType.InlineArg or OperandType.ShortInlineArg:
                    g.Emit(op, (short)(o is ParameterDefinition p ? p.Sequence : Convert.ToInt32(o)));
                    break;
                case OperandType.ShortInlineI:
                    if (i.OpCode.Code == Code.Ldc_I4_S) g.Emit(OpCodes.Ldc_I4, Convert.ToInt32(o));
                    else g.Emit(op, Convert.ToByte(o));
                    break;
                case OperandType.InlineI: g.Emit(op, Convert.ToInt32(o)); break;
                case OperandType.InlineI8: g.Emit(op, Convert.ToInt64(o)); break;
                case OperandType.ShortInlineR: g.Emit(op, Convert.ToSingle(o)); break;
                case OperandType.InlineR: g.Emit(op, Convert.ToDouble(o)); break;
                case OperandType.InlineString: g.Emit(op, (string)o); break;
                case OperandType.InlineMethod or OperandType.InlineField or OperandType.InlineType or OperandType.InlineTok:
                    switch (o)
                    {
                        case MethodReference m when r.Method(m) is ConstructorInfo c: g.Emit(op, c); break;
                        case MethodReference m: g.Emit(op, (MethodInfo)r.Method(m)); break;
                        case FieldReference f: g.Emit(op, r.Field(f)); break;
                        case TypeReference t: g.Emit(op, r.Type(t)); break;
                        default: throw new NotSupportedException($"{i.OpCode} {o}");
                    }
                    break;
                default: throw new NotSupportedException($"{i.OpCode} in {ctx}");
            }
        }
        return dm;
    }

    sealed class Resolver
    {
        readonly ILContext ctx;
        readonly Module module;

        public Resolver(ILContext ctx, Module module) => (this.ctx, this.module) = (ctx, module);

        bool Own(MemberReference r) => r.Module == ctx.Module && r.MetadataToken.RID != 0;

        public Type Type(TypeReference t)
        {
            if (ctx.Reflected.TryGetValue(t, out var x)) return (Type)x;
            switch (t)
            {
                case GenericInstanceType g: return Type(g.ElementType).MakeGenericType(g.GenericArguments.Select(Type).ToArray());
                case ArrayType a: return a.IsVector ? Type(a.ElementType).MakeArrayType() : Type(a.ElementType).MakeArrayType(a.Rank);
                case ByReferenceType b: return Type(b.ElementType).MakeByRefType();
                case PointerType p: return Type(p.ElementType).MakePointerType();
                case TypeSpecification s: return Type(s.ElementType);
                // Open generic parameters cannot be resolved in this stub and throw, unlike
                // MonoMod, which handles generic methods and types.
                case GenericParameter: throw new NotSupportedException("Generic parameter " + t);
            }
            if (Own(t)) return module.ResolveType(t.MetadataToken.ToInt32());
            if (t.DeclaringType != null) return Type(t.DeclaringType).GetNestedType(t.Name, All);
            lock (named)
                return named.TryGetValue(t.FullName, out var n) ? n : named[t.FullName] = System.Type.GetType(t.FullName)
                    ?? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(t.FullName)).FirstOrDefault(y => y != null)
                    ?? throw new TypeLoadException(t.FullName);
        }

        public MethodBase Method(MethodReference m)
        {
            if (ctx.Reflected.TryGetValue(m, out var x)) return (MethodBase)x;
            if (Own(m)) return module.ResolveMethod(m.MetadataToken.ToInt32());
            var gm = m as GenericInstanceMethod;
            var e = gm?.ElementMethod ?? m;
            var found = Type(m.DeclaringType).GetMembers(All).OfType<MethodBase>().FirstOrDefault(y => e.Is(y))
                ?? throw new MissingMethodException(m.FullName);
            return gm == null ? found : ((MethodInfo)found).MakeGenericMethod(gm.GenericArguments.Select(Type).ToArray());
        }

        public FieldInfo Field(FieldReference f) =>
            ctx.Reflected.TryGetValue(f, out var x) ? (FieldInfo)x
            : Own(f) ? module.ResolveField(f.MetadataToken.ToInt32())
            : Type(f.DeclaringType).GetField(f.Name, All) ?? throw new MissingFieldException(f.FullName);
    }
}
