/*
 * Registers the pure crystal item type with Fisobs, giving it a green sandbox icon and an unlock,
 * and a factory that turns an abstract object into a RealizedPureCrystal in its world.
 */
using Fisobs.Core;
using Fisobs.Properties;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

namespace ShroudedAssembly.Items;

internal sealed class PureCrystalFisob : ConsumableFisob
{
    internal PureCrystalFisob() : base(AbstractObjectType.PureCrystal)
    {
        Icon = new SimpleIcon("Symbol_PureCrystal", new Color(0f, 1f, 0.47058824f));
        RegisterUnlock(SandboxUnlockID.PureCrystal);
    }

    public override PhysicalObject CreateRealizedObject(AbstractPhysicalObject aObj)
        => new RealizedPureCrystal(aObj, aObj.world);

    public override ItemProperties? Properties(PhysicalObject forObject)
        => s_properties;

    /// <summary>
    /// One properties instance is shared by every crystal; after DisposeStatic clears it,
    /// Properties returns null.
    /// </summary>
    [AllowNull]
    private static PureCrystalProperties s_properties = new();

    public override void LoadResources(RainWorld rainWorld) { }

    internal static void DisposeStatic()
        => s_properties = null;
}
