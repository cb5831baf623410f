using RWCustom;
using ShroudedAssembly.Creatures;
using UnityEngine;
using Xunit;
using Items = ShroudedAssembly.Items;

/// <summary>The plug-in's On, IL and Hook hooks really change what the game's methods do.</summary>
public class HookTests
{
    [Fact]
    public void EveryILHookFindsItsPattern()
    {
        TestGame.Start();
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

        for (int i = 0; i < 1000; i++)
        {
            gecko.CarryObject(false);
            if (blue.grasps[0] != null) blue.CarryObject(false);
        }

        Assert.IsType<Items.RealizedRockFruit>(gecko.grasps[0].grabbed);
        Assert.Null(blue.grasps[0]);
    }

    [Fact]
    public void DartExplosionSparesMaracaSpidersAndHitsOthers()
    {
        Room room = TestGame.Room();
        MaracaSpider spider = TestGame.Spawn<MaracaSpider>(room, CreatureTemplateType.MaracaSpider, 10);
        Lizard lizard = TestGame.Spawn<Lizard>(room, CreatureTemplate.Type.BlueLizard, 12);
        PhysicalObject dart = TestGame.Spawn<MaracaDart>(room, AbstractObjectType.MaracaDart, 11);
        Vector2 spiderVel = spider.mainBodyChunk.vel, lizardVel = lizard.mainBodyChunk.vel;

        Explosion explosion = new Explosion(room, dart, dart.firstChunk.pos, 7, 120f, 3f, 0f, 120f, 0.2f, null, 0.7f, 100f, 1f);
        room.AddObject(explosion);
        explosion.Update(false);

        Assert.Equal(spiderVel, spider.mainBodyChunk.vel);
        Assert.Equal(0f, spider.stun);
        Assert.NotEqual(lizardVel, lizard.mainBodyChunk.vel);
        Assert.True(lizard.stun > 0f);
    }

    [Fact]
    public void BigGoldenPearlHitsTheGroundAtLowerPitch()
    {
        Room room = TestGame.Room();
        DataPearl golden = TestGame.Spawn<DataPearl>(room, Items.AbstractObjectType.BigGoldenPearl, 10);
        DataPearl plain = new DataPearl(golden.abstractPhysicalObject, room.world);
        plain.PlaceInRoom(room);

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
