/*
 * Exercises the maraca spider end to end: its creature template and relationships, the realized
 * body's AI settings and graphics, and darts that are spat, stick and explode. It also covers
 * target filtering in the spit module, AI tweaks, damage and grab reactions, sandbox spawning with
 * repeatable super-sizing, and symbol colours. The helpers build a room with a spider and a blue
 * lizard, move a creature rigidly and test whether a dart lies inside a body chunk. They also
 * fetch the spider's tracker representation of another creature so spit targets can be set by
 * hand.
 */
using System.Linq;
using ArenaBehaviors;
using RWCustom;
using ShroudedAssembly.Creatures;
using UnityEngine;
using Xunit;

/// <summary>The maraca spider as the plug-in adds it: template, body, darts, AI tweaks and sandbox spawning.</summary>
public class MaracaSpiderTests
{
    static readonly CreatureTemplate.Type Maraca = CreatureTemplateType.MaracaSpider;

    /// <summary>
    /// The lizard goes at 20, ten from the spider at 10, giving a non-spider target for spit and
    /// dart checks.
    /// </summary>
    static (Room room, MaracaSpider spider, Lizard lizard) SpiderAndPrey()
    {
        Room room = TestGame.Room();
        MaracaSpider spider = TestGame.Spawn<MaracaSpider>(room, Maraca, 10);
        return (room, spider, TestGame.Spawn<Lizard>(room, CreatureTemplate.Type.BlueLizard, 20));
    }

    /// <summary>
    /// Every chunk moves 40 px right, so anything found still touching the creature afterwards must
    /// have moved with it.
    /// </summary>
    static void Shift(Creature c) { foreach (BodyChunk b in c.bodyChunks) b.HardSetPosition(b.pos + new Vector2(40f, 0f)); }

    /// <summary>
    /// True when the dart's first chunk centre lies within some body chunk's radius; used after a
    /// Shift to show the dart moved with that creature.
    /// </summary>
    static bool StuckIn(Creature c, MaracaDart d) => c.bodyChunks.Any(b => b.pos.DistLess(d.firstChunk.pos, b.rad));

    /// <summary>
    /// Returns the spider AI tracker's entry for the other creature, which is the form spitAtCrit
    /// holds.
    /// </summary>
    static Tracker.CreatureRepresentation Rep(BigSpider spider, Creature other) => spider.AI.tracker.RepresentationForCreature(other.abstractCreature, true);

    [Fact]
    public void TemplateComesFromTheFormulaAndRelationshipsGoBothWays()
    {
        TestGame.Start();
        CreatureTemplate t = StaticWorld.GetCreatureTemplate(Maraca);
        Assert.Equal("Maraca Spider", t.name);
        Assert.Same(StaticWorld.GetCreatureTemplate(CreatureTemplate.Type.SpitterSpider), t.ancestor);
        // Damage and stun resistance, body size and meat points are compared as one tuple, so a
        // mismatch shows all four values at once.
        Assert.Equal((2.2f, 1.8f, 1.5f, 5), (t.baseDamageResistance, t.baseStunResistance, t.bodySize, t.meatPoints));
        PathCost climb = t.pathingPreferencesTiles[AItile.Accessibility.Climb.Index];
        Assert.Equal((1.5f, PathCost.Legality.Allowed), (climb.resistance, climb.legality));

        // Local helper reading how the first template relates to the second; each assertion below
        // checks one direction, and BigSpider is checked both ways.
        CreatureTemplate.Relationship Rel(CreatureTemplate.Type a, CreatureTemplate.Type b) => StaticWorld.GetCreatureTemplate(a).CreatureRelationship(StaticWorld.GetCreatureTemplate(b));
        Assert.Equal((CreatureTemplate.Relationship.Type.Eats, 1f), (Rel(Maraca, CreatureTemplate.Type.Slugcat).type, Rel(Maraca, CreatureTemplate.Type.Slugcat).intensity));
        Assert.Equal(CreatureTemplate.Relationship.Type.Ignores, Rel(Maraca, CreatureTemplate.Type.BigSpider).type);
        Assert.Equal(CreatureTemplate.Relationship.Type.Ignores, Rel(CreatureTemplate.Type.BigSpider, Maraca).type);
        // The gecko fears the maraca spider at 0.5, the maraca spider eats pink lizards at 0.4 and
        // blue ones at 0.6, and pink lizards fear it at 0.1.
        Assert.Equal((CreatureTemplate.Relationship.Type.Afraid, 0.5f), (Rel(CreatureTemplateType.Gecko, Maraca).type, Rel(CreatureTemplateType.Gecko, Maraca).intensity));
        Assert.Equal((CreatureTemplate.Relationship.Type.Eats, 0.4f), (Rel(Maraca, CreatureTemplate.Type.PinkLizard).type, Rel(Maraca, CreatureTemplate.Type.PinkLizard).intensity));
        Assert.Equal((CreatureTemplate.Relationship.Type.Afraid, 0.1f), (Rel(CreatureTemplate.Type.PinkLizard, Maraca).type, Rel(CreatureTemplate.Type.PinkLizard, Maraca).intensity));
        Assert.Equal((CreatureTemplate.Relationship.Type.Eats, 0.6f), (Rel(Maraca, CreatureTemplate.Type.BlueLizard).type, Rel(Maraca, CreatureTemplate.Type.BlueLizard).intensity));
    }

    [Fact]
    public void RealizedSpiderSpitsWithFullAmmoAndDrawsAsMaraca()
    {
        Room room = TestGame.Room();
        MaracaSpider spider = TestGame.Spawn<MaracaSpider>(room, Maraca, 10);
        Assert.True(spider.spitter);
        BigSpiderAI ai = Assert.IsType<BigSpiderAI>(spider.AI);
        // Ammo starts at 8, the upper bound the dart case later holds the module within.
        Assert.Equal(8, ai.spitModule.ammo);
        // Prey tracker frustration speed is 0.5 / 3, about 0.167.
        Assert.Equal((0.5f / 3f, 1000, 1.5f), (ai.preyTracker.frustrationSpeed, ai.preyTracker.giveUpOnUnreachablePrey, ai.preyTracker.persistanceBias));

        room.game.Update();
        MaracaGraphics graphics = Assert.IsType<MaracaGraphics>(spider.graphicsModule);
        RoomCamera cam = room.game.cameras[0];
        RoomCamera.SpriteLeaser sLeaser = new RoomCamera.SpriteLeaser(graphics, cam);
        graphics.DrawSprites(sLeaser, cam, 1f, cam.pos);
        // The sprite count is FirstScaleSprite plus two per scale. The first scale slot uses the
        // shape element and the last sprite the gradient element.
        Assert.Equal(graphics.FirstScaleSprite + graphics.totalScales * 2, sLeaser.sprites.Length);
        Assert.Equal("MaracaScaleShape", sLeaser.sprites[graphics.FirstScaleSprite].element.name);
        Assert.Equal("MaracaScaleGradient", sLeaser.sprites[sLeaser.sprites.Length - 1].element.name);
    }

    [Fact]
    public void SpiderShootsADartAtASlugcatItSeesThatSticksInItAndExplodes()
    {
        Room room = TestGame.Room();
        MaracaSpider spider = TestGame.Spawn<MaracaSpider>(room, Maraca, 10);
        Player player = TestGame.Spawn<Player>(room, CreatureTemplate.Type.Slugcat, 14);
        Lizard lizard = TestGame.Spawn<Lizard>(room, CreatureTemplate.Type.BlueLizard, 16);
        BigSpiderAI.SpiderSpitModule module = spider.AI.spitModule;
        // Every frame also asserts ammo stays between 6 and 8, so across the whole run at most two
        // of the eight shots may be used.
        void Tick() { room.game.Update(); Assert.InRange(module.ammo, 6, 8); }
        // Up to 100 frames run until the first dart appears in the room.
        for (int i = 0; i < 100 && !room.updateList.OfType<MaracaDart>().Any(); i++) Tick();
        MaracaDart dart = room.updateList.OfType<MaracaDart>().First();
        // At that point the target is the player and charging reads 0.2 to three places. No
        // vanilla BigSpiderSpit may exist, so darts take the spit's place.
        Assert.Same(player.abstractCreature, module.spitAtCrit.representedCreature);
        Assert.Equal(0.2f, spider.charging, 3);
        Assert.Empty(room.updateList.OfType<BigSpiderSpit>());

        // Stuck in the slugcat, the dart goes where the slugcat goes: onto the lizard.
        for (int i = 0; i < 10 && dart.CollisionLayer != 2; i++) Tick();
        // The loop above waits at most 10 frames for the dart's collision layer to reach 2. Shift
        // then moves the player 40 px, and StuckIn one frame later shows the dart was carried
        // along.
        Shift(player);
        Tick();
        Assert.True(StuckIn(player, dart));
        // Once the slugcat is gone the dart is loose; the next frame it falls against the lizard and sticks in it.
        player.Destroy();
        // The lizard is shifted only after two frames, so StuckIn again passes only if the dart
        // moved with it.
        Tick();
        Tick();
        Shift(lizard);
        Tick();
        Assert.True(StuckIn(lizard, dart));

        // Up to 70 more frames are allowed for the explosion. The single explosion must come from
        // this dart, name the spider as kill-tag holder and stun the lizard.
        for (int i = 0; i < 70 && !dart.slatedForDeletetion; i++) Tick();
        Explosion explosion = Assert.Single(room.updateList.OfType<Explosion>());
        Assert.Same(dart, explosion.sourceObject);
        Assert.Same(spider, explosion.killTagHolder);
        Assert.True(lizard.stun > 0f);
    }

    [Fact]
    public void DartShotAtACreatureFiveTilesAwaySticksInItNotInTheWallBehind()
    {
        (Room room, MaracaSpider spider, Lizard lizard) = SpiderAndPrey();
        // The dart at 15 is five from the lizard at 20 and is shot straight at the lizard's main
        // chunk, with the spider as thrower.
        MaracaDart dart = TestGame.Spawn<MaracaDart>(room, AbstractObjectType.MaracaDart, 15);
        dart.Shot(dart.firstChunk.pos, Custom.DirVec(dart.firstChunk.pos, lizard.mainBodyChunk.pos), spider);
        // The same 10-frame wait and 40 px shift tell a dart lodged in the lizard from one stuck
        // in terrain behind it.
        for (int i = 0; i < 10 && dart.CollisionLayer != 2; i++) room.game.Update();
        Shift(lizard);
        room.game.Update();
        Assert.True(StuckIn(lizard, dart));
    }

    [Fact]
    public void SpitStartsOnlyAtANonSpiderTarget()
    {
        (Room room, MaracaSpider spider, Lizard lizard) = SpiderAndPrey();
        BigSpider other = TestGame.Spawn<BigSpider>(room, CreatureTemplate.Type.BigSpider, 30);
        BigSpiderAI.SpiderSpitModule module = spider.AI.spitModule;

        // With no target, charging stays 0. A BigSpider target also leaves it at 0, and only the
        // lizard starts the charge.
        spider.TryInitiateSpit();
        Assert.Equal(0f, spider.charging);
        module.spitAtCrit = Rep(spider, other);
        spider.TryInitiateSpit();
        Assert.Equal(0f, spider.charging);
        module.spitAtCrit = Rep(spider, lizard);
        spider.TryInitiateSpit();
        Assert.True(spider.charging > 0f);
    }

    [Fact]
    public void SpitModuleDropsASpiderTarget()
    {
        Room room = TestGame.Room();
        MaracaSpider spider = TestGame.Spawn<MaracaSpider>(room, Maraca, 10);
        BigSpiderAI.SpiderSpitModule module = spider.AI.spitModule;
        // A SpitterSpider set as target must be cleared within one update, so the module drops
        // spider targets on its own as well.
        module.spitAtCrit = Rep(spider, TestGame.Spawn<BigSpider>(room, CreatureTemplate.Type.SpitterSpider, 30));

        room.game.Update();
        Assert.Null(module.spitAtCrit);
    }

    [Fact]
    public void AiIgnoresLightJumpsRarelyAndReactsQuicklyToNoise()
    {
        (Room room, MaracaSpider spider, _) = SpiderAndPrey();
        BigSpiderAI ai = spider.AI;
        // stayAway is set first to show that one update turns it back off.
        ai.stayAway = true;

        room.game.Update();
        Assert.False(ai.stayAway);
        Assert.Equal(0f, ai.ShyFromLight);
        // After that update light shyness reads 0 and the last jump chance is 0.0004. A loud noise
        // 100 px away then sets a reaction delay of 2.
        Assert.Equal(0.0004f, spider.lastJumpChance);
        room.InGameNoise(new Noise.InGameNoise(spider.mainBodyChunk.pos + new Vector2(100f, 0f), 500f, null, 1f));
        Assert.Equal(2, ai.noiseRectionDelay);
    }

    [Fact]
    public void DartHitsDoNoHarmAndGrabbedCreaturesAreStunned()
    {
        (Room room, MaracaSpider spider, Lizard lizard) = SpiderAndPrey();
        MaracaDart dart = TestGame.Spawn<MaracaDart>(room, AbstractObjectType.MaracaDart, 11);

        // An explosion-type hit from the dart's chunk leaves health at 1 and stun at 0. A bite
        // from the lizard's chunk with the same damage lowers health.
        spider.Violence(dart.firstChunk, null, spider.mainBodyChunk, null, Creature.DamageType.Explosion, 0.5f, 20f);
        Assert.Equal((1f, 0f), (((HealthState)spider.State).health, spider.stun));
        spider.Violence(lizard.mainBodyChunk, null, spider.mainBodyChunk, null, Creature.DamageType.Bite, 0.5f, 20f);
        Assert.True(((HealthState)spider.State).health < 1f);

        // The grab must succeed and leave the lizard stunned for exactly 50.
        Assert.True(spider.Grab(lizard, 0, 0, Creature.Grasp.Shareability.CanOnlyShareWithNonExclusive, 1f, true, false));
        Assert.Equal(50f, lizard.stun);
    }

    /// <summary>
    /// Builds a throwaway SandboxGameSession on the room's game and spawns a maraca spider icon at
    /// pos with the given id number. It returns the room's newest abstract creature.
    /// </summary>
    static AbstractCreature SandboxSpawn(Room room, int id, Vector2 pos)
    {
        new SandboxGameSession(room.game).SpawnEntity(new SandboxEditor.PlacedIconData(pos, new IconSymbol.IconSymbolData(Maraca, AbstractPhysicalObject.AbstractObjectType.Creature, 0), new EntityID(-1, id)));
        return room.abstractRoom.creatures[room.abstractRoom.creatures.Count - 1];
    }

    [Fact]
    public void SandboxSpawnsAtThePlaceSuperSizingAboutOneInTenById()
    {
        Room room = TestGame.Room();
        AbstractCreature first = SandboxSpawn(room, 1, new Vector2(110f, 90f));
        Assert.Equal(Maraca, first.creatureTemplate.type);
        // With 20 px tiles, (110, 90) falls in tile (5, 4): 110 / 20 = 5.5 and 90 / 20 = 4.5, each
        // rounded down.
        Assert.Equal(new WorldCoordinate(0, 5, 4, -1), first.pos);

        // Two hundred spawns use ids 0 to 199; a count of 10 to 30 super-sized spiders is a band
        // around one in ten, which is 20.
        bool[] big = Enumerable.Range(0, 200).Select(i => SandboxSpawn(room, i, new Vector2(200f, 60f)).superSizeMe).ToArray();
        Assert.InRange(big.Count(b => b), 10, 30);
        // Spawning ids 0 to 19 again elsewhere must repeat each earlier result, so super-sizing
        // repeats per id.
        for (int i = 0; i < 20; i++) Assert.Equal(big[i], SandboxSpawn(room, i, new Vector2(300f, 60f)).superSizeMe);
    }

    [Fact]
    public void SymbolsColourSuperSizedSpidersAndDarts()
    {
        Room room = TestGame.Room();
        AbstractCreature normal = TestGame.Spawn<MaracaSpider>(room, Maraca, 10).abstractCreature;
        AbstractCreature huge = TestGame.Spawn<MaracaSpider>(room, Maraca, 20).abstractCreature;
        normal.superSizeMe = false;
        huge.superSizeMe = true;

        IconSymbol.IconSymbolData hugeData = CreatureSymbol.SymbolDataFromCreature(huge);
        // A super-sized spider's symbol carries 319 in intData and colours as 220, 95, 65 out of
        // 255. An ordinary spider and the dart item both use BugCol.
        Assert.Equal(319, hugeData.intData);
        Assert.Equal(new Color(220 / 255f, 95 / 255f, 65 / 255f), CreatureSymbol.ColorOfCreature(hugeData));
        Assert.Equal(MaracaCritob.BugCol, CreatureSymbol.ColorOfCreature(CreatureSymbol.SymbolDataFromCreature(normal)));
        Assert.Equal(MaracaCritob.BugCol, ItemSymbol.ColorForItem(AbstractObjectType.MaracaDart, 0));
    }

    [Fact]
    public void MarkerOnAnotherCreatureKeepsTheGamesColour()
    {
        TestGame.Start();
        Color plain = CreatureSymbol.ColorOfCreature(new IconSymbol.IconSymbolData(CreatureTemplate.Type.BigSpider, AbstractPhysicalObject.AbstractObjectType.Creature, 0));
        // Giving a BigSpider symbol the same 319 must not change its colour, so the marker only
        // counts for the maraca spider.
        Assert.Equal(plain, CreatureSymbol.ColorOfCreature(new IconSymbol.IconSymbolData(CreatureTemplate.Type.BigSpider, AbstractPhysicalObject.AbstractObjectType.Creature, 319)));
    }
}
