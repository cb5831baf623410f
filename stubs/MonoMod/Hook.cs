// Stand-in for MonoMod RuntimeDetour Hook: joins a method's hook chain from a MethodInfo or delegate until disposed.
using System;
using System.Reflection;

namespace MonoMod.RuntimeDetour;

public class Hook : IDisposable
{
    readonly HookSlot slot;
    readonly HookEntry entry;

    public Hook(MethodBase from, MethodInfo to) : this(from, to, null) { }
    public Hook(MethodBase from, MethodInfo to, object target) : this(from, new HookEntry(null, to, target)) { }
    public Hook(MethodBase from, Delegate to) : this(from, new HookEntry(to, null, null)) { }

    Hook(MethodBase from, HookEntry e)
    {
        slot = HookSlot.Get(HookSlot.BodyOf(from));
        slot.Add(entry = e);
    }

    public void Dispose() => slot.Remove(entry);
}
