// Stand-in for MonoMod Cil cursor: finds instruction patterns and inserts code, delegates included, into an ILContext.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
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

    public int Index
    {
        get => index;
        set { index = value < 0 ? Instrs.Count + 1 + value : value; retarget = true; lastMatch = null; }
    }

    public Instruction Next { get => index < Instrs.Count ? Instrs[index] : null; set => Goto(value); }
    public Instruction Prev => index > 0 ? Instrs[index - 1] : null;
    public Instruction Previous => Prev;

    public ILCursor Goto(Instruction i, MoveType moveType = MoveType.Before, bool setTarget = false)
    {
        index = i == null ? Instrs.Count : Instrs.IndexOf(i) + (moveType == MoveType.After ? 1 : 0);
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

    public ILCursor GotoNext(params Func<Instruction, bool>[] predicates) => GotoNext(MoveType.Before, predicates);

    public ILCursor GotoNext(MoveType moveType, params Func<Instruction, bool>[] predicates) =>
        TryGotoNext(moveType, predicates) ? this : throw new KeyNotFoundException("No match for the IL pattern in " + Context);

    public ILCursor MarkLabel(ILLabel label)
    {
        label.Target = Next;
        if (!Context.Labels.Contains(label)) Context.Labels.Add(label);
        return this;
    }

    public ILLabel MarkLabel() => Context.DefineLabel(Next);

    public ILCursor Remove()
    {
        var gone = Next;
        Move(gone, gone.Next);
        Instrs.RemoveAt(index);
        return this;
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
    public ILCursor Emit(OpCode op, long v) => Insert(op, v);
    public ILCursor Emit(OpCode op, float v) => Insert(op, v);
    public ILCursor Emit(OpCode op, double v) => Insert(op, v);
    public ILCursor Emit(OpCode op, string v) => Insert(op, v);
    public ILCursor Emit(OpCode op, VariableDefinition v) => Insert(op, v);
    public ILCursor Emit(OpCode op, ParameterDefinition v) => Insert(op, v);
    public ILCursor Emit(OpCode op, Instruction v) => Insert(op, v);
    public ILCursor Emit(OpCode op, MemberReference v) => Insert(op, v);
    public ILCursor Emit(OpCode op, MethodBase m) => Insert(op, Context.Import(m));
    public ILCursor Emit(OpCode op, FieldInfo f) => Insert(op, Context.Import(f));
    public ILCursor Emit(OpCode op, Type t) => Insert(op, Context.Import(t));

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
