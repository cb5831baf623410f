/*
 * Abstract AI for geckos. Its only change is which carried items the gecko leaves in its den.
 */
using ShroudedAssembly.Items;

namespace ShroudedAssembly.Creatures;

sealed class GeckoAbstractAI : AbstractCreatureAI
{
    internal GeckoAbstractAI(World world, AbstractCreature parent) : base(world, parent)
    {
    }

    public override bool DoIwantToDropThisItemInDen(AbstractPhysicalObject item)
    {
        // Creatures and RockFruit are dropped in the den, and every other item stays held.
        return item is AbstractCreature || item.type == Items.AbstractObjectType.RockFruit;
    }
}
