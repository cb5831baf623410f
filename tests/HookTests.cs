/*
 * Checks on rooms built by TestGame that the plug-in's hooks change game behaviour. It covers IL
 * hook patterns, a gecko keeping a grabbed rock fruit, a maraca dart's explosion skipping maraca
 * spiders, a thrown rock's stamina cost and the maraca spider's jump check. Each case pairs the
 * modded subject with a vanilla counterpart under the same conditions, so the asserted difference
 * is what the hook adds.
 */
using System.Linq;
using RWCustom;
using ShroudedAssembly.Creatures;
using Xunit;
using Items = ShroudedAssembly.Items;

/// <summary>The plug-in's On, IL and Hook hooks really change what the game's methods do.</summary>
public class HookTests
{
    [Fact]
    public void EveryILHookFindsItsPattern()
    {
        TestGame.Start();
        // Searching the enable log for the failure text catches a pattern that no longer matches,
        // which would otherwise only show as behaviour left unchanged.
        Assert.DoesNotContain("Couldn't ILHook", TestGame.EnableLog);
    }

    [Fact]
    public void GeckoNeverDropsItsRockFruitWhileAnotherLizardDoes()
    {
        Room room = TestGame.Room();
        Lizard gecko = TestGame.Spawn<Lizard>(room, CreatureTemplateType.Gecko, 10);
        Lizard blue = TestGame.Spawn<Lizard>(room, CreatureTemplate.Type.BlueLizard, 20);
        gecko.Grab(TestGame.Spawn<Items.RealizedRockFruit>(room, Items.AbstractObjectType.RockFruit, 10), 0, 0, Creature.Grasp.Shareability.CanOnlyShareWithNonExclusive, 1f, true, false);
        blue.Grab(TestGame.Spawn<Items.RealizedRockFruit>(room, Items.AbstractObjectType.RockFruit, 20), 0, 0, Creature.Grasp.Shareability.CanOnlyShareWithNonExclusive, 1f, true, false);

        // After a thousand frames the blue lizard, as the control, must have an empty grasp while
        // the gecko still holds its fruit.
        for (int i = 0; i < 1000; i++) room.game.Update();

        Assert.IsType<Items.RealizedRockFruit>(gecko.grasps[0].grabbed);
        Assert.Null(blue.grasps[0]);
    }

    [Fact]
    public void DartExplosionSparesMaracaSpidersAndHitsOthers()
    {
        Room room = TestGame.Room();
        MaracaSpider spider = TestGame.Spawn<MaracaSpider>(room, CreatureTemplateType.MaracaSpider, 10);
        Lizard lizard = TestGame.Spawn<Lizard>(room, CreatureTemplate.Type.BlueLizard, 12);
        MaracaDart dart = TestGame.Spawn<MaracaDart>(room, AbstractObjectType.MaracaDart, 11);
        // Under water a dart explodes at once.
        room.waterLevel = 100f;

        // The loop stops early once the dart is slated for deletion, so at most three frames pass.
        // Exactly one explosion must then exist, sourced from that dart, with the spider spawned
        // at 10 unstunned and the lizard at 12 stunned.
        for (int i = 0; i < 3 && !dart.slatedForDeletetion; i++) room.game.Update();
        Assert.Same(dart, Assert.Single(room.updateList.OfType<Explosion>()).sourceObject);
        Assert.Equal(0f, spider.stun);
        Assert.True(lizard.stun > 0f);
    }

    [Fact]
    public void ThrownRockMakesAMaracaSpiderDodgeOnAQuarterOfTheStamina()
    {
        Room room = TestGame.Room();
        Player player = TestGame.Spawn<Player>(room, CreatureTemplate.Type.Slugcat, 6);
        MaracaSpider spider = TestGame.Spawn<MaracaSpider>(room, CreatureTemplateType.MaracaSpider, 10);
        BigSpider plain = TestGame.Spawn<BigSpider>(room, CreatureTemplate.Type.BigSpider, 14);
        player.PickUp(TestGame.Spawn<Weapon>(room, AbstractPhysicalObject.AbstractObjectType.Rock, 6));

        // Taking full stamina as 1, the plain spider is expected to lose 0.3 and the maraca spider
        // 0.075, a quarter of 0.3.
        player.ThrowObject(0, new IntVector2(1, 0));
        Assert.Equal(0.925f, spider.jumpStamina, 4);
        Assert.Equal(0.7f, plain.jumpStamina, 4);
    }

    [Fact]
    public void BigGoldenPearlHitsTheGroundAtLowerPitch()
    {
        Room room = TestGame.Room();
        DataPearl golden = TestGame.Spawn<DataPearl>(room, Items.AbstractObjectType.BigGoldenPearl, 10);
        DataPearl plain = new DataPearl(golden.abstractPhysicalObject, room.world);
        plain.PlaceInRoom(room);

        // Only the newest sound log entry is read after each impact: 0.8 for the golden pearl,
        // then 1 for the DataPearl built directly over the same abstract object.
        golden.TerrainImpact(0, new IntVector2(0, -1), 6f, true);
        Assert.Equal(0.8f, room.game.soundLog[room.game.soundLog.Count - 1].pitch);
        plain.TerrainImpact(0, new IntVector2(0, -1), 6f, true);
        Assert.Equal(1f, room.game.soundLog[room.game.soundLog.Count - 1].pitch);
    }

    [Fact]
    public void MaracaSpiderJumpsWithLittleStaminaAndAnEmptyGrasp()
    {
        Room room = TestGame.Room();
        MaracaSpider spider = TestGame.Spawn<MaracaSpider>(room, CreatureTemplateType.MaracaSpider, 10, 20);
        BigSpider plain = TestGame.Spawn<BigSpider>(room, CreatureTemplate.Type.BigSpider, 20, 20);
        // At 0.2 the maraca spider may jump but the big spider may not. At 0.05 even the maraca
        // spider may not, and with full stamina a filled first grasp still blocks the jump.
        spider.jumpStamina = plain.jumpStamina = 0.2f;

        Assert.True(spider.CanJump);
        Assert.False(plain.CanJump);
        spider.jumpStamina = 0.05f;
        Assert.False(spider.CanJump);
        spider.jumpStamina = 1f;
        spider.Grab(plain, 0, 0, Creature.Grasp.Shareability.CanOnlyShareWithNonExclusive, 1f, true, false);
        Assert.False(spider.CanJump);
    }
}
