/*
 * Holds the MaracaDart object type, registered when the class initialises. UnregisterValues
 * removes it once; the null check turns later calls into no-ops.
 */
using System.Diagnostics.CodeAnalysis;

namespace ShroudedAssembly.Creatures;

public static class AbstractObjectType
{
    public static void UnregisterValues()
    {
        if (MaracaDart != null)
        {
            MaracaDart.Unregister();
            MaracaDart = null;
        }
    }

    [AllowNull]
    public static AbstractPhysicalObject.AbstractObjectType MaracaDart = new AbstractPhysicalObject.AbstractObjectType("MaracaDart", true);
}
