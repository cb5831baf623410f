/*
 * Checks that starting the shared game, and with it enabling the plug-in, registers templates
 * named Gecko, Maraca Spider and BabyCroaker, makes all three mod item types consumable, and puts
 * the Gecko in the sandbox creature unlock list.
 */
using ShroudedAssembly.Creatures;
using Xunit;
using Items = ShroudedAssembly.Items;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class PluginTests
{
    [Fact]
    public void EnableRegistersTheThreeCreaturesAndThreeItems()
    {
        // Start returns the already started game when an earlier test got there first, so this
        // test passes in any order.
        TestGame.Start();

        Assert.Equal("Gecko", StaticWorld.GetCreatureTemplate(CreatureTemplateType.Gecko).name);
        Assert.Equal("Maraca Spider", StaticWorld.GetCreatureTemplate(CreatureTemplateType.MaracaSpider).name);
        Assert.Equal("BabyCroaker", StaticWorld.GetCreatureTemplate(CreatureTemplateType.BabyCroaker).name);
        Assert.All(new[] { Items.AbstractObjectType.PureCrystal, Items.AbstractObjectType.RockFruit, Items.AbstractObjectType.BigGoldenPearl },
            t => Assert.True(AbstractConsumable.IsTypeConsumable(t)));
        Assert.Contains(SandboxUnlockID.Gecko, MultiplayerUnlocks.CreatureUnlockList);
    }
}
