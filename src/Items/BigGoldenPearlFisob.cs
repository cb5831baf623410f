/*
 * Defines a consumable fisob for the AbstractObjectType.BigGoldenPearl type, with a named icon
 * sprite and color. Realizing an object of that type builds a RealizedBigGoldenPearl. Every
 * instance returns one shared static properties object, which makes scavengers score the item at
 * 40 and makes players hold it with both hands.
 */
using System.Diagnostics.CodeAnalysis;
using Fisobs.Core;
using Fisobs.Properties;
using UnityEngine;

namespace ShroudedAssembly.Items;

internal sealed class BigGoldenPearlFisob : ConsumableFisob
{
    internal BigGoldenPearlFisob() : base(AbstractObjectType.BigGoldenPearl)
    {
        // Register a generic icon using a named sprite and a color:
        Icon = new SimpleIcon("Symbol_BigGoldenPearl", new Color(0.9f, 0.6f, 0.1f));
    }

    public override PhysicalObject CreateRealizedObject(AbstractPhysicalObject aObj)
    {
        return new RealizedBigGoldenPearl(aObj, aObj.world);
    }

    public override ItemProperties Properties(PhysicalObject forObject)
    {
        return s_properties;
    }

    public override void LoadResources(RainWorld rainWorld)
    {

    }

    [AllowNull]
    private static BigGoldenPearlProperties s_properties = new();

    internal static void DisposeStatic()
    {
        // After this runs, Properties returns null for every object until the field is assigned
        // again.
        s_properties = null;
    }
}

internal sealed class BigGoldenPearlProperties : ItemProperties
{
    public override void ScavCollectScore(Scavenger scavenger, ref int score)
    {
        score = 40;
    }
    public override void Grabability(Player player, ref Player.ObjectGrabability grabability)
    {
        grabability = Player.ObjectGrabability.TwoHands;
    }
}
