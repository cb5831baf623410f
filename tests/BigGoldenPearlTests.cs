/*
 * These tests check that the big golden pearl works as a data pearl with its own identity in each
 * game system it meets. A placed golden pearl is realized with its own class and sprites. It
 * survives a save-string round trip and is indexed in the region token cache. Scavengers carry it
 * and then discard it in their den, it chimes at a lower pitch, players can't swallow it, and
 * oracles give it its own conversation. Several tests share PlacedPearl, which fills a room's
 * placed objects and returns the one realized DataPearl.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Items = ShroudedAssembly.Items;

/// <summary>The big golden pearl placed, saved, cached, carried, heard, swallowed and read as a pearl.</summary>
public class BigGoldenPearlTests
{
    /// <summary>A room whose settings hold a light at placement 0 and the golden pearl at placement 1.</summary>
    static DataPearl PlacedPearl(out Room room)
    {
        // The light comes first so that the pearl is the second placed object, index 1. The save
        // round trip later expects that value as placedObjectIndex.
        room = TestGame.Room("SU_A02", r => r.roomSettings.placedObjects.AddRange(new[] {
            new PlacedObject(PlacedObject.Type.LightSource, null),
            new PlacedObject(Items.PlacedObjectType.BigGoldenPearl, null) { pos = new Vector2(210f, 50f) } }));
        // Single fails the test if the room realized no DataPearl or more than one, so a placement
        // that spawned a duplicate is caught here.
        return room.updateList.OfType<DataPearl>().Single();
    }

    [Fact]
    public void PlacedPearlIsRealizedAsABigGoldenPearlWithItsOwnSprites()
    {
        DataPearl pearl = PlacedPearl(out Room room);

        // The golden pearl's placement data is the game's own DataPearlData, so placing it reuses
        // the data pearl's placement format.
        Assert.IsType<PlacedObject.DataPearlData>(room.roomSettings.placedObjects[1].data);
        var abs = Assert.IsType<DataPearl.AbstractDataPearl>(pearl.abstractPhysicalObject);
        Assert.Equal(Items.AbstractObjectType.BigGoldenPearl, abs.type);
        Assert.Equal(Items.DataPearlType.BigGoldenPearl, abs.dataPearlType);
        Assert.IsType<Items.RealizedBigGoldenPearl>(pearl);
        // The chunk radius and mass are checked as one tuple, so a failure reports both values
        // together.
        Assert.Equal((10f, 0.1f), (pearl.firstChunk.rad, pearl.firstChunk.mass));

        // Two game updates come before the camera's sprite leasers are searched. Single then fails
        // if no leaser draws this pearl.
        room.game.Update();
        room.game.Update();
        RoomCamera.SpriteLeaser sLeaser = room.game.cameras[0].spriteLeasers.Single(s => s.drawableObject == pearl);
        Assert.Equal("BigGoldenPearlGraf", sLeaser.sprites[0].element.name);
        Assert.Equal("BigGoldenPearlGrad", sLeaser.sprites[1].element.name);
        // The third sprite is expected at scale 2.5.
        Assert.Equal(2.5f, sLeaser.sprites[2].scale);
    }

    [Fact]
    public void PlacedPearlIsNotPlacedWhenCollectedOrAfterTheFirstVisit()
    {
        // Both rooms share a name. The first marks an item consumed in the save state, and the
        // second marks its abstract room as already realized.
        Room collected = TestGame.Room("SU_A03", r =>
        {
            ((StoryGameSession)r.game.session).saveState.consumedItems.Add("0.0");
            r.roomSettings.placedObjects.Add(new PlacedObject(Items.PlacedObjectType.BigGoldenPearl, null));
        });
        Room visited = TestGame.Room("SU_A03", r =>
        {
            r.abstractRoom.firstTimeRealized = false;
            r.roomSettings.placedObjects.Add(new PlacedObject(Items.PlacedObjectType.BigGoldenPearl, null));
        });
        // In both cases the placement must add no entity to the abstract room.
        Assert.Empty(collected.abstractRoom.entities);
        Assert.Empty(visited.abstractRoom.entities);
    }

    [Fact]
    public void SavedPearlLoadsBackAndOtherStringsGoToTheGamesParser()
    {
        DataPearl pearl = PlacedPearl(out Room room);
        var abs = (DataPearl.AbstractDataPearl)pearl.abstractPhysicalObject;
        // Extra attributes are set so that the round trip also checks they are written out and
        // read back in the same order.
        abs.unrecognizedAttributes = new[] { "modA", "modB" };

        // ToString gives the save string, which the game's parser turns back into an abstract
        // object.
        var back = Assert.IsType<DataPearl.AbstractDataPearl>(SaveState.AbstractPhysicalObjectFromString(room.world, abs.ToString()));
        Assert.Equal((Items.AbstractObjectType.BigGoldenPearl, Items.DataPearlType.BigGoldenPearl), (back.type, back.dataPearlType));
        // originRoom 0 and placedObjectIndex 1 come from the placement built by PlacedPearl.
        Assert.Equal((abs.ID, abs.pos, 0, 1), (back.ID, back.pos, back.originRoom, back.placedObjectIndex));
        Assert.Equal(new[] { "modA", "modB" }, back.unrecognizedAttributes);

        // The fields are joined with the save format's "<oA>" separator. A DangleFruit string
        // built the same way parses to the game's AbstractConsumable, so types other than the
        // golden pearl still reach the game's own parser.
        var other = SaveState.AbstractPhysicalObjectFromString(room.world, string.Join("<oA>", abs.ID, "DangleFruit", abs.pos, 0, 1));
        Assert.IsType<AbstractConsumable>(other);
        Assert.Equal(AbstractPhysicalObject.AbstractObjectType.DangleFruit, other.type);
        // A BigGoldenPearl string with only three fields doesn't parse as a data pearl. It comes
        // back as an AbstractConsumable with originRoom -1.
        var malformed = SaveState.AbstractPhysicalObjectFromString(room.world, string.Join("<oA>", abs.ID, "BigGoldenPearl", abs.pos));
        Assert.IsType<AbstractConsumable>(malformed);
        Assert.Equal(-1, ((AbstractConsumable)malformed).originRoom);
    }

    [Fact]
    public void TokenCacheHoldsThePlacedPearlLikeADataPearl()
    {
        RainWorld rainWorld = TestGame.Start();
        RoomSettings settings = new RoomSettings("SU_A04");
        PlacedObject golden = new PlacedObject(Items.PlacedObjectType.BigGoldenPearl, null);
        PlacedObject pearl = new PlacedObject(PlacedObject.Type.DataPearl, null);
        // The light goes before the two pearls so the cache has to skip a placement that isn't a
        // pearl. The golden pearl precedes the plain one.
        settings.placedObjects.AddRange(new[] { new PlacedObject(PlacedObject.Type.LightSource, null), golden, pearl });
        rainWorld.roomSettingsForTokens = new List<RoomSettings> { settings };

        // The cache is built from roomSettingsForTokens, which is set just above.
        rainWorld.BuildTokenCache(false, "SU");

        // The region's list must hold both placed objects themselves, in the order of the room
        // settings.
        Assert.Equal(new[] { golden, pearl }, rainWorld.regionDataPearls["SU"]);
    }

    [Fact]
    public void ScavengerKeepsItAsAPearlAndDropsItInTheDen()
    {
        Room room = TestGame.Room();
        Scavenger scav = TestGame.Spawn<Scavenger>(room, CreatureTemplate.Type.Scavenger, 10);
        DataPearl golden = TestGame.Spawn<DataPearl>(room, Items.AbstractObjectType.BigGoldenPearl, 10);
        Weapon rock = TestGame.Spawn<Weapon>(room, AbstractPhysicalObject.AbstractObjectType.Rock, 10);

        // The scavenger's collect score for the golden pearl is expected to be exactly 40.
        Assert.Equal(40, scav.AI.CollectScore(golden, false));
        // The pearl is picked up first and the rock second, yet the pearl ends up in grasp 3 and
        // the rock in grasp 0.
        scav.PickUpAndPlaceInInventory(golden);
        scav.PickUpAndPlaceInInventory(rock);
        Assert.Same(golden, scav.grasps[3].grabbed);
        Assert.Same(rock, scav.grasps[0].grabbed);

        ((ScavengerAbstractAI)scav.abstractCreature.abstractAI).ReGearInDen();

        // After regearing in the den, the pearl is slated for deletion and unstuck from the
        // scavenger, while the rock stays with one stuck object.
        Assert.True(golden.abstractPhysicalObject.slatedForDeletion);
        Assert.Empty(golden.abstractPhysicalObject.stuckObjects);
        Assert.False(rock.abstractPhysicalObject.slatedForDeletion);
        Assert.Single(rock.abstractPhysicalObject.stuckObjects);
    }

    [Fact]
    public void GlimmerChimesLowerOnlyForTheBigGoldenPearl()
    {
        Room room = TestGame.Room();
        DataPearl golden = TestGame.Spawn<DataPearl>(room, Items.AbstractObjectType.BigGoldenPearl, 10);
        // The plain pearl shares the golden pearl's abstract object but is built as the base
        // DataPearl. Any pitch difference therefore comes from the realized class alone.
        DataPearl plain = new DataPearl(golden.abstractPhysicalObject, room.world);
        plain.PlaceInRoom(room);

        // The golden pearl chimes at pitch 0.8 and the plain one at 1.5.
        Assert.Equal(0.8f, ChimePitch(golden));
        Assert.Equal(1.5f, ChimePitch(plain));
    }

    /// <summary>
    /// ChimePitch updates only this pearl, up to 5000 times, until the game's sound log grows. It
    /// then asserts that the first new entry is the marble floor-hit sound and returns that entry's
    /// pitch. If no sound is logged, reading the entry at the old count fails the test.
    /// </summary>
    static float ChimePitch(DataPearl pearl)
    {
        List<PlayedSound> log = pearl.room.game.soundLog;
        int before = log.Count;
        for (int i = 0; i < 5000 && log.Count == before; i++) pearl.Update(false);
        Assert.Equal(SoundID.SS_AI_Marble_Hit_Floor, log[before].id);
        return log[before].pitch;
    }

    [Fact]
    public void PlayerCannotSwallowItButTakesItInBothHands()
    {
        Room room = TestGame.Room();
        Player player = TestGame.Spawn<Player>(room, CreatureTemplate.Type.Slugcat, 5);
        DataPearl golden = TestGame.Spawn<DataPearl>(room, Items.AbstractObjectType.BigGoldenPearl, 10);
        // This pearl is never placed in the room, because the swallow check only needs the object.
        DataPearl plain = new DataPearl(golden.abstractPhysicalObject, room.world);

        // Swallowing is refused for the golden class only; the plain pearl on the same abstract
        // object can still be swallowed.
        Assert.False(player.CanBeSwallowed(golden));
        Assert.True(player.CanBeSwallowed(plain));
        Assert.Equal(Player.ObjectGrabability.TwoHands, player.Grabability(golden));
    }

    [Fact]
    public void OracleReadsItsOwnConversationWithTextPerOracle()
    {
        DataPearl golden = PlacedPearl(out Room room);
        // A Misc data pearl with no origin gives the game's misc pearl conversation. Its opening
        // text serves as the shared introduction for the comparison below.
        DataPearl plain = new DataPearl(new DataPearl.AbstractDataPearl(room.world, AbstractPhysicalObject.AbstractObjectType.DataPearl, null, golden.abstractPhysicalObject.pos, room.game.GetNewID(), -1, -1, null, DataPearl.AbstractDataPearl.DataPearlType.Misc), room.world);
        // Read wraps a new oracle with the given ID in a fresh SL behavior, hands it the pearl and
        // returns the conversation that grabbing it starts.
        static SLOracleBehaviorHasMark.MoonConversation Read(Oracle.OracleID oracle, DataPearl pearl)
        {
            SLOracleBehaviorHasMark moon = new SLOracleBehaviorHasMark(new Oracle(oracle));
            moon.GrabObject(pearl);
            return moon.currentConversation;
        }
        var (ss, sl, misc) = (Read(Oracle.OracleID.SS, golden), Read(Oracle.OracleID.SL, golden), Read(Oracle.OracleID.SL, plain));

        Assert.Equal((Items.ConversationID.Moon_BigGoldenPearl, Items.ConversationID.Moon_BigGoldenPearl, Conversation.ID.Moon_Pearl_Misc), (ss.id, sl.id, misc.id));
        string intro = ((Conversation.TextEvent)misc.events[0]).text;
        // The SS reading has 9 events and the SL reading 14.
        Assert.Equal((9, 14), (ss.events.Count, sl.events.Count));
        // Both golden readings open with the same text as the misc pearl's first event.
        Assert.All(new[] { ss, sl }, c => Assert.Equal(intro, ((Conversation.TextEvent)c.events[0]).text));
        // The second events differ, so each oracle says its own text after the shared
        // introduction.
        Assert.NotEqual(((Conversation.TextEvent)ss.events[1]).text, ((Conversation.TextEvent)sl.events[1]).text);
    }
}
