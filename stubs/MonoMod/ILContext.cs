// Stand-in for MonoMod Cil context: a Cecil method body open to manipulators, its branches pointing at ILLabels.
using System;
using System.Collections.Generic;
using System.Linq;
using Mono.Cecil;
using Mono.Cecil.Cil;
using Mono.Collections.Generic;
using MethodBody = Mono.Cecil.Cil.MethodBody;

namespace MonoMod.Cil;

public enum MoveType { Before, AfterLabel, After }

public class ILLabel
{
    public Instruction Target { get; set; }
}

public class ILContext
{
    public delegate void Manipulator(ILContext il);

    public MethodDefinition Method;
    public MethodBody Body;
    public ModuleDefinition Module;
    public Collection<Instruction> Instrs;
    public readonly List<ILLabel> Labels = new();
    internal readonly Dictionary<MemberReference, object> Reflected = new();

    public ILContext(MethodDefinition method)
    {
        Method = method;
        Body = method.Body;
        Module = method.Module;
        Instrs = Body.Instructions;
        var map = new Dictionary<Instruction, ILLabel>();
        ILLabel L(Instruction t) => map.TryGetValue(t, out var l) ? l : map[t] = DefineLabel(t);
        foreach (var i in Instrs)
            i.Operand = i.Operand switch { Instruction t => L(t), Instruction[] ts => ts.Select(L).ToArray(), var o => o };
    }

    public ILLabel DefineLabel(Instruction target = null)
    {
        var l = new ILLabel { Target = target };
        Labels.Add(l);
        return l;
    }

    public TypeReference Import(Type t) => Remember(Module.ImportReference(t), t);

    internal R Remember<R>(R r, object member) where R : MemberReference
    {
        Reflected[r] = member;
        return r;
    }

    public override string ToString() => Method.FullName;
}
