// Stand-in for MonoMod RuntimeDetour endpoints: one chain per stand-in method body, built from On, IL and Hook hooks.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Reflection.Emit;
using Mono.Cecil;
using MonoMod.Cil;

namespace MonoMod.RuntimeDetour;

public static class HookEndpoint<T> where T : Delegate
{
    public static T Chain;
    static readonly HookSlot slot;

    static HookEndpoint()
    {
        slot = HookSlot.Get(HookSlot.BodyOf(typeof(T)));
        lock (HookSlot.Sync) { slot.Changed += Rebuild; Rebuild(); }
    }

    static void Rebuild()
    {
        var chain = slot.Inner is DynamicMethod dm ? dm.CreateDelegate(typeof(T)) : Delegate.CreateDelegate(typeof(T), slot.Inner);
        foreach (var h in slot.Hooks) chain = h.Wrap(chain, typeof(T));
        Chain = (T)chain;
    }

    public static void Add(Delegate hook) => slot.Add(new HookEntry(hook, null, null));
    public static void Remove(Delegate hook) { lock (HookSlot.Sync) slot.Remove(slot.Hooks.FindLast(h => Equals(h.Fn, hook))); }
    public static void AddIL(ILContext.Manipulator m) => slot.AddIL(m);
    public static void RemoveIL(ILContext.Manipulator m) => slot.RemoveIL(m);
}

internal sealed class HookSlot
{
    internal static readonly object Sync = new();
    const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly;
    static readonly Dictionary<MethodInfo, HookSlot> slots = new();
    static readonly Dictionary<string, byte[]> images = new();
    public readonly MethodInfo Body;
    public MethodInfo Inner;
    public readonly List<HookEntry> Hooks = new();
    readonly List<ILContext.Manipulator> ils = new();
    public event Action Changed;

    HookSlot(MethodInfo body) => Body = Inner = body;

    public static HookSlot Get(MethodInfo body)
    {
        lock (Sync)
        {
            if (!slots.TryGetValue(body, out var s)) slots[body] = s = new HookSlot(body);
            return s;
        }
    }

    public static MethodInfo BodyOf(Type orig)
    {
        var decl = orig.DeclaringType ?? throw new ArgumentException($"{orig} is not nested in a hook class");
        var type = decl.FullName.StartsWith("On.") ? FindType(orig.Assembly, decl.FullName.Substring(3)) : decl;
        var ps = orig.GetMethod("Invoke").GetParameters().Select(p => p.ParameterType).ToArray();
        for (var t = type; t != null; t = t.DeclaringType)
            if (t.GetMethods(All).FirstOrDefault(m => m.Name == orig.Name && Params(m).SequenceEqual(m.IsStatic ? ps : ps.Skip(1))) is { } body)
                return body;
        throw new MissingMethodException(type?.FullName ?? decl.FullName, orig.Name);
    }

    public static MethodInfo BodyOf(MethodBase from)
    {
        var n = "orig_" + (from.IsConstructor ? "ctor" : from.Name);
        var ps = Params(from);
        return from.DeclaringType.GetMethods(All).FirstOrDefault(m => (m.Name == n || m.Name.StartsWith(n + "_")) && m.IsStatic == from.IsStatic && Params(m).SequenceEqual(ps))
            ?? throw new MissingMethodException(from.DeclaringType.FullName, n);
    }

    static IEnumerable<Type> Params(MethodBase m) => m.GetParameters().Select(p => p.ParameterType);

    static Type FindType(Assembly asm, string name) =>
        asm.GetType(name) ?? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null);

    public void Add(HookEntry e)
    {
        lock (Sync)
        {
            Hooks.Add(e);
            try { Changed?.Invoke(); }
            catch { Hooks.Remove(e); Changed?.Invoke(); throw; }
        }
    }

    public void Remove(HookEntry e)
    {
        lock (Sync) if (e != null && Hooks.Remove(e)) Changed?.Invoke();
    }

    public void AddIL(ILContext.Manipulator m)
    {
        lock (Sync) { ils.Add(m); RebuildIL(); }
    }

    public void RemoveIL(ILContext.Manipulator m)
    {
        lock (Sync)
        {
            var i = ils.LastIndexOf(m);
            if (i < 0) return;
            ils.RemoveAt(i);
            RebuildIL();
        }
    }

    void RebuildIL()
    {
        while (true)
        {
            if (ils.Count == 0) { Inner = Body; break; }
            var i = 0;
            try
            {
                var ctx = new ILContext(ReadBody());
                for (; i < ils.Count; i++) ils[i](ctx);
                Inner = ILCompiler.Compile(ctx, Body);
                break;
            }
            catch (Exception e)
            {
                // A manipulator that throws is logged, removed, and the rest are tried again, so
                // adding it returns normally; MonoMod's IL hooks instead pass the exception to the
                // caller.
                Console.Error.WriteLine($"Couldn't ILHook {Body.DeclaringType.FullName}.{Body.Name}: {e}");
                ils.RemoveAt(Math.Min(i, ils.Count - 1));
            }
        }
        Changed?.Invoke();
    }

    MethodDefinition ReadBody()
    {
        var path = Body.Module.Assembly.Location;
        if (!images.TryGetValue(path, out var img)) images[path] = img = File.ReadAllBytes(path);
        return (MethodDefinition)ModuleDefinition.ReadModule(new MemoryStream(img)).LookupToken(Body.MetadataToken);
    }
}

internal sealed class HookEntry
{
    public readonly Delegate Fn;
    readonly MethodInfo method;
    readonly object target;

    public HookEntry(Delegate fn, MethodInfo method, object target) => (Fn, this.method, this.target) = (fn, method, target);

    public Delegate Wrap(Delegate prev, Type t)
    {
        var inv = t.GetMethod("Invoke");
        var ps = inv.GetParameters().Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToArray();
        var hp = (Fn?.GetType().GetMethod("Invoke") ?? method).GetParameters();
        if (hp.Length != ps.Length + 1) throw new ArgumentException($"Hook {Fn?.Method ?? method} does not fit {t}");
        var args = hp.Select((p, i) => i == 0 ? Expression.Constant(Adapt(prev, p.ParameterType), p.ParameterType) : Conv(ps[i - 1], p.ParameterType)).ToArray();
        var call = Fn != null ? Expression.Invoke(Expression.Constant(Fn), args)
            : (Expression)Expression.Call(method.IsStatic ? null : Conv(Expression.Constant(target), method.DeclaringType), method, args);
        return Expression.Lambda(t, Conv(call, inv.ReturnType), ps).Compile();
    }

    static Delegate Adapt(Delegate d, Type t)
    {
        if (t.IsInstanceOfType(d)) return d;
        var inv = t.GetMethod("Invoke");
        var ps = inv.GetParameters().Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToArray();
        var dps = d.GetType().GetMethod("Invoke").GetParameters();
        var call = Expression.Invoke(Expression.Constant(d), ps.Select((p, i) => Conv(p, dps[i].ParameterType)));
        return Expression.Lambda(t, Conv(call, inv.ReturnType), ps).Compile();
    }

    static Expression Conv(Expression e, Type t)
    {
        if (t.IsByRef) t = t.GetElementType();
        return e.Type == t ? e : t == typeof(void) ? Expression.Block(typeof(void), e) : Expression.Convert(e, t);
    }
}
