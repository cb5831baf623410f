// Stand-in for the game's ExtEnum: a registry of named values per enum type, extendable by mods
using System.Collections.Generic;
using System.Runtime.CompilerServices;

public class ExtEnumType
{
    public List<string> entries = new List<string>();
    public void AddEntry(string value) { if (!entries.Contains(value)) entries.Add(value); }
    public void RemoveEntry(string value) => entries.Remove(value);
}

public abstract class ExtEnumBase
{
    public string value;
    public abstract int Index { get; }
    public override string ToString() => value;
}

public class ExtEnum<T> : ExtEnumBase where T : ExtEnum<T>
{
    public static ExtEnumType values = new ExtEnumType();

    public ExtEnum(string value, bool register = false)
    {
        // The game's own values register when the type is first touched, ahead of any mod value.
        RuntimeHelpers.RunClassConstructor(typeof(T).TypeHandle);
        this.value = value;
        if (register) values.AddEntry(value);
    }

    public override int Index => values.entries.IndexOf(value);
    public void Unregister() => values.RemoveEntry(value);

    public override bool Equals(object obj) => obj is ExtEnum<T> o && o.value == value;
    public override int GetHashCode() => value == null ? 0 : value.GetHashCode();
    public static bool operator ==(ExtEnum<T> a, ExtEnum<T> b) => a is null ? b is null : a.Equals(b);
    public static bool operator !=(ExtEnum<T> a, ExtEnum<T> b) => !(a == b);
    public static explicit operator int(ExtEnum<T> e) => e.Index;
}
