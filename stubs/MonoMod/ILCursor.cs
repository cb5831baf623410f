// Stand-in for MonoMod Cil cursor: finds instruction patterns and inserts code, delegates included, into an ILContext.
using System;
using System.Collections.Generic;
using System.Linq;
using Mono.Cecil;
using Mono.Cecil.Cil;
using Mono.Collections.Generic;

namespace MonoMod.Cil;

public class ILCursor
{
    public readonly ILContext Context;
    int index;
    bool retarget = true;
    Instruction lastMatch;

    public ILCursor(ILContext context) => Context = context;

    Collection<Instruction> Instrs => Context.Instrs;

    public Instruction Next => index < Instrs.Count ? Instrs[index] : null;

    public ILCursor Goto(Instruction i, MoveType moveType = MoveType.Before, bool setTarget = false)
    {
        index = i == null ? Instrs.Count : Instrs.IndexOf(i) + (moveType == MoveType.After ? 1 : 0);
        // With Before as well as AfterLabel, labels and branches aimed at the instruction move to
        // the first instruction emitted here. In MonoMod only AfterLabel does this, and Before
        // leaves them on the old instruction.
        retarget = moveType != MoveType.After || setTarget;
        lastMatch = null;
        return this;
    }

    public bool TryGotoNext(params Func<Instruction, bool>[] predicates) => TryGotoNext(MoveType.Before, predicates);

    public bool TryGotoNext(MoveType moveType, params Func<Instruction, bool>[] predicates)
    {
        var start = index;
        if (lastMatch != null && Instrs.IndexOf(lastMatch) is var k && k >= index) start = k + 1;
        for (var i = start; i + predicates.Length <= Instrs.Count; i++)
        {
            var j = 0;
            while (j < predicates.Length && predicates[j](Instrs[i + j])) j++;
            if (j < predicates.Length) continue;
            Goto(Instrs[i + (moveType == MoveType.After ? j - 1 : 0)], moveType);
            if (moveType != MoveType.After) lastMatch = Instrs[i];
            return true;
        }
        return false;
    }

    void Move(Instruction from, Instruction to)
    {
        foreach (var l in Context.Labels) if (l.Target == from) l.Target = to;
        foreach (var i in Instrs) if (i.Operand == from) i.Operand = to;
    }

    ILCursor Insert(OpCode op, object operand)
    {
        var ins = Instruction.Create(OpCodes.Nop);
        ins.OpCode = op;
        ins.Operand = operand;
        if (retarget && Next != null) Move(Next, ins);
        retarget = false;
        Instrs.Insert(index++, ins);
        return this;
    }

    public ILCursor Emit(OpCode op) => Insert(op, null);
    public ILCursor Emit(OpCode op, int v) =>
        Insert(op, op.OperandType is OperandType.InlineVar or OperandType.ShortInlineVar ? Context.Body.Variables[v] : v);
    public ILCursor Emit(OpCode op, VariableDefinition v) => Insert(op, v);

    public ILCursor Emit(OpCode op, ILLabel label)
    {
        if (!Context.Labels.Contains(label)) Context.Labels.Add(label);
        return Insert(op, label);
    }

    public ILCursor EmitDelegate<T>(T cb) where T : Delegate
    {
        var inv = typeof(T).GetMethod("Invoke");
        var thunk = ILCompiler.Thunk(cb, inv);
        var r = new MethodReference(thunk.Name, Context.Import(inv.ReturnType), Context.Import(typeof(T)));
        foreach (var p in inv.GetParameters()) r.Parameters.Add(new ParameterDefinition(Context.Import(p.ParameterType)));
        return Insert(OpCodes.Call, Context.Remember(r, thunk));
    }
}
