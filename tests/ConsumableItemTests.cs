/*
 * These tests cover two consumable items, pure crystal and rock fruit, through the game's systems.
 * They check sandbox spawning and icons, the rule that a fisob type must be registered, and that
 * other types are left to the game. They also cover placement with save-tracked consumption and
 * stalks, tearing fruit off a stalk, eating in bites, and thrown impacts that make waves or pops.
 * The remaining tests cover grab and scavenger scores and the oracle's lines. PlacedRoom, Frames,
 * Held and ThrowUntilImpact are shared helpers. Held always uses grasp 0, which the bite and throw
 * calls read.
 */
using System;
using System.Linq;
using System.Reflection;
using RWCustom;
using ShroudedAssembly.Host;
using ShroudedAssembly.Items;
using UnityEngine;
using Xunit;

/// <summary>Pure crystal and rock fruit as items: registry, placement, stalks, bites, throws, impacts, properties, oracle.</summary>
public class ConsumableItemTests
{
    /// <summary>A room first loaded with these placed objects, the save saying the one at index <paramref name="consumed"/> was taken.</summary>
    static Room PlacedRoom(int consumed, params (PlacedObject.Type type, Vector2 pos)[] placed) => GameHost.BuildRoom(TestGame.Start(), "SU_A01", beforeLoad: room =>
    {
        // Each tuple becomes a placed object in the order given, so its place in the array is its
        // placed index. The consumed entry is built as "0." plus the consumed argument, so passing
        // -1 marks no placement as taken.
        foreach (var (type, pos) in placed) room.roomSettings.placedObjects.Add(new PlacedObject(type, null) { pos = pos });
        ((StoryGameSession)room.game.session).saveState.consumedItems.Add("0." + consumed);
    });

    /// <summary>
    /// Frames advances the whole game, not one object, by n updates.
    /// </summary>
    static void Frames(Room room, int n) { for (int i = 0; i < n; i++) room.game.Update(); }

    /// <summary>
    /// Held spawns the item at 10 and asserts that the pickup succeeds. The callers then bite or
    /// throw with grasp 0.
    /// </summary>
    static T Held<T>(Room room, Player player, AbstractPhysicalObject.AbstractObjectType type) where T : Weapon
    {
        T item = TestGame.Spawn<T>(room, type, 10);
        Assert.True(player.PickUp(item));
        return item;
    }

    [Fact]
    public void SandboxSpawnsBothAsConsumablesWhereTheirIconsArePlacedAndGivesTheirIcons()
    {
        Room room = TestGame.Room();
        SandboxGameSession sandbox = new SandboxGameSession(room.game);
        // Each row pairs an item type with its expected realized class, icon sprite name and icon
        // color.
        foreach (var (type, cls, sprite, color) in new[] {
            (AbstractObjectType.PureCrystal, typeof(RealizedPureCrystal), "Symbol_PureCrystal", new Color(0f, 1f, 0.47058824f)),
            (AbstractObjectType.RockFruit, typeof(RealizedRockFruit), "Symbol_RockFruit", new Color(0.31f, 0.2f, 0.47f)) })
        {
            // Each item is spawned from a placed sandbox icon at tile (5, 3), and the newest
            // abstract entity is read back as the result.
            sandbox.SpawnEntity(new ArenaBehaviors.SandboxEditor.PlacedIconData(room.MiddleOfTile(5, 3), new IconSymbol.IconSymbolData(CreatureTemplate.Type.StandardGroundCreature, type, 0), room.game.GetNewID()));
            AbstractConsumable item = Assert.IsType<AbstractConsumable>(room.abstractRoom.entities.Last());
            Assert.IsType(cls, item.realizedObject);
            Assert.Equal(room.MiddleOfTile(5, 3), item.realizedObject.firstChunk.pos);
            Assert.Equal(sprite, ItemSymbol.SpriteNameForItem(type, 0));
            Assert.Equal(color, ItemSymbol.ColorForItem(type, 0));
            // SymbolDataFromItem maps the spawned item back to the same type, so the icon lookup
            // works in both directions.
            Assert.Equal(type, ItemSymbol.SymbolDataFromItem(item).Value.itemType);
        }
    }

    /// <summary>
    /// StrayFisob hands the base class a new type named "Stray" that nothing has registered. The
    /// base constructor is expected to reject it.
    /// </summary>
    class StrayFisob : ConsumableFisob
    {
        public StrayFisob() : base(new AbstractPhysicalObject.AbstractObjectType("Stray")) { }
        public override PhysicalObject CreateRealizedObject(AbstractPhysicalObject aObj) => null;
    }

    [Fact]
    public void FisobWithAnUnregisteredTypeThrows() => Assert.Throws<ArgumentException>(() => new StrayFisob());

    [Fact]
    public void OtherTypesAreLeftToTheGame()
    {
        Room room = TestGame.Room();
        // A rock realized through the game's own path must end up exactly Weapon, not a subclass.
        // It keeps the game's consumable check and icon name.
        AbstractPhysicalObject rock = new AbstractPhysicalObject(room.world, AbstractPhysicalObject.AbstractObjectType.Rock, null, room.GetWorldCoordinate(new IntVector2(5, 3)), room.game.GetNewID());
        rock.Realize();
        Assert.Equal(typeof(Weapon), rock.realizedObject.GetType());
        Assert.False(AbstractConsumable.IsTypeConsumable(AbstractPhysicalObject.AbstractObjectType.Rock));
        Assert.Equal("Symbol_Rock", ItemSymbol.SpriteNameForItem(AbstractPhysicalObject.AbstractObjectType.Rock, 0));
    }

    [Fact]
    public void PlacedItemsSpawnUnconsumedOnFirstLoadAndHangOnTheirStalks()
    {
        Vector2 crystalPos = new Vector2(210f, 150f), fruitPos = new Vector2(410f, 300f);
        // Index 2 is marked consumed, so the crystal plant (0) and the first rock fruit (1) spawn
        // and the second fruit doesn't.
        Room room = PlacedRoom(2, (PlacedObjectType.PureCrystalPlant, crystalPos), (PlacedObjectType.RockFruit, fruitPos), (PlacedObjectType.RockFruit, new Vector2(610f, 300f)));
        AbstractConsumable[] items = room.abstractRoom.entities.OfType<AbstractConsumable>().ToArray();
        Assert.Equal(new[] { 0, 1 }, items.Select(i => i.placedObjectIndex));
        Assert.All(items, i => Assert.False(i.isConsumed));
        // After an explicit Loaded call there are still two consumables, so loading again adds no
        // duplicates.
        room.Loaded();
        Assert.Equal(2, room.abstractRoom.entities.OfType<AbstractConsumable>().Count());

        PhysicalObject crystal = items[0].realizedObject, fruit = items[1].realizedObject;
        Assert.IsType<RealizedPureCrystal>(crystal);
        Assert.IsType<RealizedRockFruit>(fruit);
        // Each item gets exactly one stalk in the update list.
        Assert.Single(room.updateList.OfType<PureCrystalStalk>());
        Assert.Single(room.updateList.OfType<RealizedRockFruit.RockFruitStalk>());
        for (int f = 0; f < 300; f++)
        {
            room.game.Update();
            // The stalk's coil sways it up to about 76 units, by the shared random stream; fallen, it would lie 105 below.
            Assert.True(crystal.firstChunk.pos.DistLess(crystalPos, 90f), crystal.firstChunk.pos.ToString());
            // For 300 updates the fruit stays within 5 units of its placement, while the crystal
            // is allowed up to 90.
            Assert.True(fruit.firstChunk.pos.DistLess(fruitPos, 5f), fruit.firstChunk.pos.ToString());
        }
        // Hanging on the stalks for all those frames doesn't mark either item consumed.
        Assert.All(items, i => Assert.False(i.isConsumed));

        // Crystals placed three tiles left and right of that stalk's root share the root.
        static Vector2 Root(PureCrystalStalk stalk) => (Vector2)typeof(PureCrystalStalk).GetField("_stuckPos", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(stalk);
        // Root reads the stalk's private _stuckPos by reflection, because the test needs the exact
        // root the stalk found.
        Vector2 root = Root(room.updateList.OfType<PureCrystalStalk>().Single());
        // Nothing is consumed here. The two extra crystals sit 60 units either side of the first
        // stalk's root, at y 250, and all three stalks must report that same root.
        Room shared = PlacedRoom(-1, (PlacedObjectType.PureCrystalPlant, crystalPos), (PlacedObjectType.PureCrystalPlant, new Vector2(root.x - 60f, 250f)), (PlacedObjectType.PureCrystalPlant, new Vector2(root.x + 60f, 250f)));
        Assert.Equal(new[] { root, root, root }, shared.updateList.OfType<PureCrystalStalk>().Select(Root));

        // Above a column with no floor down to the room's bottom, the stalk finds no ground and is dropped.
        Room pit = GameHost.BuildRoom(TestGame.Start(), "SU_A01", beforeLoad: r =>
        {
            // Clearing the two bottom tiles of column 10 opens the floor under a crystal placed at
            // the middle of tile (10, 10).
            r.Tiles[10, 0].Solid = r.Tiles[10, 1].Solid = false;
            r.roomSettings.placedObjects.Add(new PlacedObject(PlacedObjectType.PureCrystalPlant, null) { pos = r.MiddleOfTile(10, 10) });
        });
        Assert.Single(pit.updateList.OfType<PureCrystalStalk>());
        // The stalk exists right after loading and is gone two frames later.
        Frames(pit, 2);
        Assert.Empty(pit.updateList.OfType<PureCrystalStalk>());
    }

    [Fact]
    public void RockFruitTornFromItsStalkIsConsumed()
    {
        // With -1 nothing is consumed, so the single rock fruit spawns on its stalk.
        Room room = PlacedRoom(-1, (PlacedObjectType.RockFruit, new Vector2(210f, 300f)));
        Player player = TestGame.Spawn<Player>(room, CreatureTemplate.Type.Slugcat, 10, 15);
        RealizedRockFruit fruit = room.updateList.OfType<RealizedRockFruit>().Single();
        Assert.True(player.PickUp(fruit));
        // The fruit isn't consumed after the first three frames, but it is after five more. The
        // save state then reports a consumed item, so tearing the fruit off is saved.
        Frames(room, 3);
        Assert.False(((AbstractConsumable)fruit.abstractPhysicalObject).isConsumed);
        Frames(room, 5);
        Assert.True(((AbstractConsumable)fruit.abstractPhysicalObject).isConsumed);
        Assert.True(((StoryGameSession)room.game.session).saveState.ItemConsumed(room.world, false, 0, 0));
    }

    [Fact]
    public void PureCrystalIsEatenInThreeBites()
    {
        Room room = TestGame.Room();
        Player player = TestGame.Spawn<Player>(room, CreatureTemplate.Type.Slugcat, 10);
        RealizedPureCrystal crystal = Held<RealizedPureCrystal>(room, player, AbstractObjectType.PureCrystal);
        // The first two bites eat nothing and keep the crystal alive; only the third finishes it.
        player.BiteEdibleObject(0, false);
        player.BiteEdibleObject(0, false);
        Assert.Empty(player.eaten);
        Assert.False(crystal.slatedForDeletetion);
        player.BiteEdibleObject(0, false);
        Assert.Same(crystal, player.eaten.Single());
        // Eating the crystal adds 2 food to the stomach.
        Assert.Equal(2, player.foodInStomach);
        Assert.True(crystal.slatedForDeletetion);
        // Eating the crystal empties the grasp that held it.
        Assert.Null(player.grasps[0]);
        // The last sound logged is the game's dangle fruit eating sound.
        Assert.Equal(SoundID.Slugcat_Eat_Dangle_Fruit, room.game.soundLog.Last().id);
    }

    [Fact]
    public void ThrownPureCrystalMakesAWaveOnACreatureAndOnAWall()
    {
        Room room = TestGame.Room();
        Player player = TestGame.Spawn<Player>(room, CreatureTemplate.Type.Slugcat, 10);
        TestGame.Spawn<Lizard>(room, CreatureTemplate.Type.BlueLizard, 14);
        // Direction 1 throws right toward the lizard, and -1 throws left with nothing placed on
        // that side. Each pass throws a fresh crystal.
        foreach (int dir in new[] { 1, -1 })
        {
            RealizedPureCrystal crystal = Held<RealizedPureCrystal>(room, player, AbstractObjectType.PureCrystal);
            player.ThrowObject(0, new IntVector2(dir, 0));
            ThrowUntilImpact(room, crystal);
            Assert.True(crystal.slatedForDeletetion);
            // The wave is created where the crystal stopped.
            Assert.Contains(room.updateList.OfType<PureCrystalWave>(), w => w.pos == crystal.firstChunk.pos);
        }
        // Exactly two waves exist, one per throw.
        Assert.Equal(2, room.updateList.OfType<PureCrystalWave>().Count());
    }

    /// <summary>
    /// ThrowUntilImpact runs at most 20 updates and stops once the item leaves thrown mode or is
    /// slated for deletion. It asserts nothing, so the caller checks the outcome.
    /// </summary>
    static void ThrowUntilImpact(Room room, Weapon item)
    {
        for (int f = 0; f < 20 && item.mode == Weapon.Mode.Thrown && !item.slatedForDeletetion; f++) room.game.Update();
    }

    [Fact]
    public void WaveDeafensBlindsAndPushesInsideAndPushesTheOuterSquareThenShrinksAway()
    {
        Room room = TestGame.Room();
        Player player = TestGame.Spawn<Player>(room, CreatureTemplate.Type.Slugcat, 10);
        Lizard lizard = TestGame.Spawn<Lizard>(room, CreatureTemplate.Type.BlueLizard, 10);
        // The player and the lizard share tile 10, the outer pair stand at 5 and 16, and the far
        // lizard stands at 30.
        Lizard outerLeft = TestGame.Spawn<Lizard>(room, CreatureTemplate.Type.BlueLizard, 5);
        Lizard outerRight = TestGame.Spawn<Lizard>(room, CreatureTemplate.Type.BlueLizard, 16);
        Lizard far = TestGame.Spawn<Lizard>(room, CreatureTemplate.Type.BlueLizard, 30);
        // At the pair's feet the inner square reaches them before the outer one (2.5 radii) pushes them off.
        PureCrystalWave wave = new PureCrystalWave(60f, new Vector2(210f, 70f), Color.green);
        room.AddObject(wave);
        Creature[] all = { player, lizard, outerLeft, outerRight, far };
        // Each array records, per creature, the peak value seen over the wave's life.
        int[] deaf = new int[5], blind = new int[5];
        float[] push = new float[5];
        // Updates run until the wave removes itself or 600 updates pass.
        for (int f = 0; f < 600 && !wave.slatedForDeletetion; f++)
        {
            room.game.Update();
            for (int i = 0; i < 5; i++)
            {
                deaf[i] = Math.Max(deaf[i], all[i].deaf);
                blind[i] = Math.Max(blind[i], all[i].blind);
                push[i] = Math.Max(push[i], all[i].mainBodyChunk.vel.magnitude);
            }
        }
        // The player reaches deafness 80 and the lizard 200. Both are blinded to 400, and no other
        // creature is deafened or blinded.
        Assert.Equal(new[] { 80, 200, 0, 0, 0 }, deaf);
        Assert.Equal(new[] { 400, 400, 0, 0, 0 }, blind);
        // All but the far lizard are pushed faster than 50; the far one is untouched.
        Assert.Equal(new[] { true, true, true, true, false }, push.Select(p => p > 50f));
        Assert.True(wave.slatedForDeletetion);
        // The wave's life includes the game's Vulture_Grub_Red_Blink sound.
        Assert.Contains(room.game.soundLog, s => s.id == SoundID.Vulture_Grub_Red_Blink);
    }

    [Fact]
    public void RockFruitPopsOnACreatureAndOnAWall()
    {
        Room room = TestGame.Room();
        // A solid tile is set at (14, 5), just below the lizard placed at (14, 6).
        room.Tiles[14, 5].Solid = true;
        Player player = TestGame.Spawn<Player>(room, CreatureTemplate.Type.Slugcat, 8);
        Lizard struck = TestGame.Spawn<Lizard>(room, CreatureTemplate.Type.BlueLizard, 14);
        Lizard near = TestGame.Spawn<Lizard>(room, CreatureTemplate.Type.BlueLizard, 16);
        Lizard hidden = TestGame.Spawn<Lizard>(room, CreatureTemplate.Type.BlueLizard, 14, 6);
        Lizard far = TestGame.Spawn<Lizard>(room, CreatureTemplate.Type.BlueLizard, 30);
        Player byWall = TestGame.Spawn<Player>(room, CreatureTemplate.Type.Slugcat, 3);
        RealizedRockFruit fruit = Held<RealizedRockFruit>(room, player, AbstractObjectType.RockFruit);
        player.ThrowObject(0, new IntVector2(1, 0));
        ThrowUntilImpact(room, fruit);
        // The struck lizard and its neighbour at 16 are each stunned for 60. The lizard at (14,
        // 6), the far lizard, the thrower and the player at 3 get no stun.
        Assert.Equal(new[] { 60f, 60f, 0f, 0f, 0f, 0f }, new Creature[] { struck, near, hidden, far, player, byWall }.Select(c => c.stun));
        // The creature hit directly loses more health than the neighbour caught by the pop.
        Assert.True(((HealthState)struck.State).health < ((HealthState)near.State).health);

        // The player at 3 throws left toward the wall. Its own pop stuns it for 60, so a wall
        // impact also pops.
        fruit = Held<RealizedRockFruit>(room, byWall, AbstractObjectType.RockFruit);
        byWall.ThrowObject(0, new IntVector2(-1, 0));
        ThrowUntilImpact(room, fruit);
        Assert.Equal(60f, byWall.stun);
    }

    [Fact]
    public void PlayersAndScavengersSeeBothAsOneHandedThrowableNonLethalItems()
    {
        Room room = TestGame.Room();
        Player player = TestGame.Spawn<Player>(room, CreatureTemplate.Type.Slugcat, 5);
        ScavengerAI ai = TestGame.Spawn<Scavenger>(room, CreatureTemplate.Type.Scavenger, 20).AI;
        // Each row gives an item type and its expected collect score: 7 for the crystal and 3 for
        // the fruit.
        foreach (var (type, collect) in new[] { (AbstractObjectType.PureCrystal, 7), (AbstractObjectType.RockFruit, 3) })
        {
            PhysicalObject item = TestGame.Spawn<PhysicalObject>(room, type, 10);
            Assert.Equal(Player.ObjectGrabability.OneHand, player.Grabability(item));
            Assert.True(player.IsObjectThrowable(item));
            Assert.Equal(collect, ai.CollectScore(item, false));
            // With the second argument true, the weapon score is 2 for both items.
            Assert.Equal(2, ai.WeaponScore(item, true));
            Assert.False(ai.RealWeapon(item));
            // With the second argument false, the score depends on the scavenger's violence type:
            // 3 for NonLethal and ForFun, 2 for Warning, 1 for Lethal, and 0 for None or null.
            foreach (var (violence, score) in new[] { (ScavengerAI.ViolenceType.NonLethal, 3), (ScavengerAI.ViolenceType.ForFun, 3), (ScavengerAI.ViolenceType.Warning, 2), (ScavengerAI.ViolenceType.Lethal, 1), (ScavengerAI.ViolenceType.None, 0), (null, 0) })
            {
                ai.currentViolenceType = violence;
                Assert.Equal(score, ai.WeaponScore(item, false));
            }
        }
    }

    [Fact]
    public void MoonTellsBothItemsApartAndSaysTheirLines()
    {
        Room room = TestGame.Room();
        SLOracleBehaviorHasMark moon = new SLOracleBehaviorHasMark(new Oracle(Oracle.OracleID.SL));
        // Each row gives the item type, the misc item kind Moon must name and a phrase its single
        // line must contain.
        foreach (var (type, misc, line) in new[] { (AbstractObjectType.PureCrystal, MiscItemType.PureCrystal, "crystalline fruit"), (AbstractObjectType.RockFruit, MiscItemType.RockFruit, "shelled fruit") })
        {
            moon.GrabObject(TestGame.Spawn<PhysicalObject>(room, type, 10));
            SLOracleBehaviorHasMark.MoonConversation talk = moon.currentConversation;
            // Both items use the generic misc item conversation, and describeItem tells them
            // apart.
            Assert.Equal((Conversation.ID.Moon_Misc_Item, misc), (talk.id, talk.describeItem));
            Assert.Contains(line, ((Conversation.TextEvent)talk.events.Single()).text);
        }
    }
}
