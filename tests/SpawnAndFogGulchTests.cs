/*
 * Drives the one shared game through rooms built per test, checking placed multiplayer items in
 * story and arena sessions, items held by drop bugs, the Fogghorn song against the rain cycle, and
 * a HUD overlay for one slugcat. Each test builds its room through TestGame, often editing room
 * settings or the session in the hook that runs before the room loads. It then advances the game
 * with Update and inspects abstract entities, the update list, an AI tracker, the music player or
 * the HUD layer. Tests that rest on random spawns seed UnityEngine.Random first, and helpers put
 * shared static state back in finally blocks so later tests start clean.
 */
using System;
using System.Linq;
using ShroudedAssembly.Items;
using UnityEngine;
using Xunit;
using Random = UnityEngine.Random;

/// <summary>Multiplayer item spawning, drop bugs in the fog gulch, the fogghorn song and the fog-gulch overlay.</summary>
public class SpawnAndFogGulchTests
{
    /// <summary>
    /// Places the item in the centre of tile column tileX: tileX 15 gives x = 15 * 20 + 10 = 310,
    /// the position the arena test expects for its spawned crystal.
    /// </summary>
    static PlacedObject Placement(PlacedObject.MultiplayerItemData.Type type, float chance, int tileX)
    {
        PlacedObject p = new PlacedObject(PlacedObject.Type.MultiplayerItem, null) { pos = new Vector2(tileX * 20f + 10f, 50f) };
        PlacedObject.MultiplayerItemData data = (PlacedObject.MultiplayerItemData)p.data;
        data.type = type;
        data.chance = chance;
        return p;
    }

    [Fact]
    public void StoryPlacementsSpawnTheirConsumableOnlyWhenTheRollPasses()
    {
        // Each mod item is placed once with chance 1 and once with chance 0, plus a vanilla rock,
        // so only the three chance-1 placements should spawn.
        Room room = TestGame.Room("SU_A01", r => r.roomSettings.placedObjects.AddRange(new[] {
            Placement(MultiplayerItemType.PureCrystal, 1f, 5), Placement(MultiplayerItemType.RockFruit, 1f, 10),
            Placement(MultiplayerItemType.PureCrystal, 0f, 15), Placement(MultiplayerItemType.RockFruit, 0f, 20),
            Placement(PlacedObject.MultiplayerItemData.Type.Rock, 1f, 25) }));

        // The zero-chance placements leave no entity behind, and the remaining order follows the
        // placement list.
        Assert.Equal(new[] { "PureCrystal", "RockFruit", "Rock" }, room.abstractRoom.entities.Cast<AbstractPhysicalObject>().Select(o => o.type.value));
        Assert.Single(room.updateList.OfType<RealizedPureCrystal>());
        Assert.Single(room.updateList.OfType<RealizedRockFruit>());
        // The crystal placed first is built as an AbstractConsumable, not a plain physical object.
        Assert.IsType<AbstractConsumable>(room.abstractRoom.entities[0]);
    }

    [Fact]
    public void ArenaPlacementBecomesASpearWhileExoticItemsAreLockedAndTheUnlockIsMissing()
    {
        Room room = TestGame.Room("SU_A01", r =>
        {
            // The session is swapped to arena before the room loads, so placements are resolved
            // under arena unlock rules.
            ArenaGameSession arena = new ArenaGameSession(r.game);
            r.game.session = arena;
            arena.arenaSitting.multiplayerUnlocks.ExoticItems = 0f;
            arena.arenaSitting.multiplayerUnlocks.unlockedItems.Add("PureCrystal");
            r.roomSettings.placedObjects.AddRange(new[] {
                Placement(MultiplayerItemType.RockFruit, 1f, 5), Placement(MultiplayerItemType.PureCrystal, 0f, 10),
                Placement(MultiplayerItemType.PureCrystal, 1f, 15), Placement(PlacedObject.MultiplayerItemData.Type.Rock, 1f, 20) });
        });

        AbstractPhysicalObject[] spawned = room.abstractRoom.entities.Cast<AbstractPhysicalObject>().ToArray();
        // The rock fruit has no unlock and exotic items are at 0, so it becomes a spear; the
        // unlocked crystal keeps its type, and the zero-chance crystal still spawns nothing.
        Assert.Equal(new[] { "Spear", "PureCrystal", "Rock" }, spawned.Select(o => o.type.value));
        Assert.IsType<AbstractSpear>(spawned[0]);
        Assert.IsType<AbstractConsumable>(spawned[1]);
        Assert.Equal(room.GetWorldCoordinate(new Vector2(310f, 50f)), spawned[1].pos);
    }

    /// <summary>
    /// Creates unrealized drop bugs at tile (10, 3); any held item is already attached when the
    /// constructor returns, which is what the tests read.
    /// </summary>
    static AbstractCreature[] DropBugs(Room room, int count) => Enumerable.Range(0, count).Select(i =>
        new AbstractCreature(room.world, StaticWorld.GetCreatureTemplate(CreatureTemplate.Type.DropBug), null, room.GetWorldCoordinate(new RWCustom.IntVector2(10, 3)), room.game.GetNewID())).ToArray();

    /// <summary>
    /// Returns the object the bug carries through a grip stick with the bug as A, or null when it
    /// carries nothing.
    /// </summary>
    static AbstractPhysicalObject Held(AbstractCreature bug) =>
        bug.stuckObjects.OfType<AbstractPhysicalObject.CreatureGripStick>().SingleOrDefault(s => s.A == bug && s.carry)?.B;

    [Fact]
    public void AQuarterOfFogGulchDropBugsHoldARockFruitOrAPureCrystal()
    {
        // A fixed seed makes the count over 2000 bugs repeatable.
        Random.InitState(11);
        AbstractPhysicalObject[] held = DropBugs(TestGame.Room("FO_A01"), 2000).Select(Held).Where(o => o != null).ToArray();

        // A quarter of 2000 is 500, so 430 to 570 allows for random spread.
        Assert.InRange(held.Length, 430, 570);
        Assert.All(held, o => Assert.IsType<AbstractConsumable>(o));
        // About three in five held items are rock fruit.
        Assert.InRange(held.Count(o => o.type == AbstractObjectType.RockFruit) / (float)held.Length, 0.53f, 0.67f);
        Assert.Equal(held.Length, held.Count(o => o.type == AbstractObjectType.RockFruit || o.type == AbstractObjectType.PureCrystal));

        Room shelter = TestGame.Room("FO_S01");
        shelter.abstractRoom.shelter = true;
        Room single = TestGame.Room("FO_A02");
        single.world.singleRoomWorld = true;
        // A room outside the fog gulch, a shelter and a single-room world give none of 200 bugs an
        // item.
        foreach (Room elsewhere in new[] { TestGame.Room("SU_A01"), shelter, single })
            Assert.All(DropBugs(elsewhere, 200), b => Assert.Empty(b.stuckObjects));
    }

    [Fact]
    public void DropBugHoldsItsItemInTheRoomAndTracksBothItemsAndOthersByTheGamesRule()
    {
        Room room = TestGame.Room("FO_A01");
        // grasps[0] is read without a check, so the test relies on this seed giving the bug an
        // item.
        Random.InitState(6);
        DropBug bug = TestGame.Spawn<DropBug>(room, CreatureTemplate.Type.DropBug, 10);
        PhysicalObject held = bug.grasps[0].grabbed;
        Assert.Same(room, held.room);
        Assert.Same(held.abstractPhysicalObject, Held(bug.abstractCreature));
        foreach (var t in new[] { AbstractObjectType.PureCrystal, AbstractObjectType.RockFruit, AbstractPhysicalObject.AbstractObjectType.Spear, AbstractPhysicalObject.AbstractObjectType.Rock })
            TestGame.Spawn<PhysicalObject>(room, t, 20);

        room.game.Update();
        // The held rock fruit comes first, then the spawned crystal, rock fruit and spear; the
        // spawned rock is not tracked.
        Assert.Equal(new[] { "RockFruit", "PureCrystal", "RockFruit", "Spear" }, bug.AI.modules.OfType<ItemTracker>().Single().items.Select(o => o.type.value));
    }

    /// <summary>A room with a player in it and the game's music player, whose songs are cleared again after the test.</summary>
    static void WithMusic(string roomName, int ticksLeft, Action<Music.MusicPlayer, Room, Player> test)
    {
        Room room = TestGame.Room(roomName);
        Player player = TestGame.Spawn<Player>(room, CreatureTemplate.Type.Slugcat, 10);
        // Leaves ticksLeft + 1 ticks before the rain, so with 1201 the test sees the tick before
        // the song starts and the tick it starts.
        room.world.rainCycle.timer = room.world.rainCycle.cycleLength - ticksLeft - 1;
        Music.MusicPlayer music = room.game.manager.musicPlayer;
        // The song slots are cleared even when the test fails, because the music player belongs to
        // the shared game.
        try { test(music, room, player); }
        finally { music.song = music.nextSong = null; }
    }

    static void UntilTheRain(Room room) { while (room.world.rainCycle.timer < room.world.rainCycle.cycleLength) room.game.Update(); }

    /// <summary>Takes the player through to a new room of the same world.</summary>
    static void MoveTo(Player player, string roomName)
    {
        World world = player.room.world;
        // Taking the current count as index appends the room at the end of the world's list.
        AbstractRoom next = new AbstractRoom(roomName, world.abstractRooms.Count, world);
        world.abstractRooms.Add(next);
        Room nextRoom = new Room(world.game, world, next);
        // The player leaves the old room before its position is set and it is added to the new
        // one.
        player.room.RemoveObject(player);
        player.abstractCreature.pos = nextRoom.GetWorldCoordinate(new RWCustom.IntVector2(10, 3));
        nextRoom.AddObject(player);
    }

    [Fact]
    public void FogghornStartsNearTheEndOfTheCycleAndEasesTowardItsVolume()
    {
        WithMusic("FO_B02", 1201, (music, room, player) =>
        {
            room.game.Update();
            Assert.Null(music.song);

            room.game.Update();
            Fogghorn song = Assert.IsType<Fogghorn>(music.song);
            Assert.True(song.playWhenReady);
            // Zeroing the volume makes the ease toward the target visible over the next ticks.
            song.baseVolume = 0f;
            for (int i = 0; i < 20; i++) room.game.Update();
            Assert.InRange(song.baseVolume, 0.05f, 0.2f);
            for (int i = 0; i < 300; i++) room.game.Update();
            Assert.Same(song, music.song);
            Assert.Null(music.nextSong);
            // After 320 ticks the volume has settled at 0.3 without starting a fade.
            Assert.Equal(0.3f, song.baseVolume, 4);
            Assert.False(song.FadingOut);

            UntilTheRain(room);
            // The rain leaves the Fogghorn itself unfaded.
            Assert.Equal(-1f, song.fadeOutTime);
        });
    }

    [Fact]
    public void FogghornIsQueuedOnceBehindAPlayingSongThatTheRainStops()
    {
        WithMusic("FO_A01", 100, (music, room, player) =>
        {
            // Another song is already playing, so the Fogghorn has to wait behind it.
            Music.Song other = music.song = new Music.Song(music, "other", Music.MusicPlayer.MusicContext.StoryMode) { playWhenReady = true };
            room.game.Update();
            // The Fogghorn goes into nextSong and does not start on its own.
            Music.Song queued = Assert.IsType<Fogghorn>(music.nextSong);
            Assert.False(queued.playWhenReady);
            for (int i = 0; i < 10; i++) room.game.Update();
            Assert.Same(other, music.song);
            // Ten more ticks keep the same queued instance, so it is queued only once.
            Assert.Same(queued, music.nextSong);
            UntilTheRain(room);
            // When the rain arrives the playing song gets a fade-out time of 400.
            Assert.Equal(400f, other.fadeOutTime);
        });
    }

    [Fact]
    public void FogghornFadesOutOutsideItsRooms()
    {
        WithMusic("FO_A01", 100, (music, room, player) =>
        {
            for (int i = 0; i < 10; i++) room.game.Update();
            Fogghorn song = Assert.IsType<Fogghorn>(music.song);
            Assert.False(song.FadingOut);
            // The player goes to a room that is not one of the Fogghorn's rooms, which starts its
            // fade on the next tick.
            MoveTo(player, "SU_A01");
            room.game.Update();
            Assert.True(song.FadingOut);
            for (int i = 0; i < 100; i++) room.game.Update();
            // Within 100 ticks the fade ends and the song slot is empty.
            Assert.Null(music.song);
        });
    }

    static void WithMSC(Action test)
    {
        // The flag is global, so its old value is saved and put back even if the test throws.
        bool msc = ModManager.MSC;
        ModManager.MSC = true;
        try { test(); }
        finally { ModManager.MSC = msc; }
    }

    static Player Slugcat(Room room, SlugcatStats.Name name, bool npc = false)
    {
        Player player = TestGame.Spawn<Player>(room, CreatureTemplate.Type.Slugcat, 10);
        player.SlugCatClass = name;
        // An NPC slugcat of the right class is used to show that NPCs get no overlay.
        player.isNPC = npc;
        return player;
    }

    [Fact]
    public void SofanthielSeesTheOverlayInTheFogGulchUntilItLeaves()
    {
        WithMSC(() =>
        {
            Room room = TestGame.Room("FO_C03");
            Player player = Slugcat(room, MoreSlugcats.MoreSlugcatsEnums.SlugcatStatsName.Sofanthiel);
            FContainer hudLayer = room.game.cameras[0].ReturnFContainer("HUD");
            HUD.HUD hud = room.game.cameras[0].hud;
            room.game.Update();

            // The HUD layer must hold exactly one child, and it must be a sprite.
            FSprite sprite = Assert.IsType<FSprite>(Assert.Single(Enumerable.Range(0, hudLayer.GetChildCount()).Select(hudLayer.GetChildAt)));
            Assert.Equal("FULCHBESTPLAYEDONXBOX", sprite.element.name);
            // The overlay is centred on the screen with a centred anchor.
            Assert.Equal((Futile.screen.pixelWidth / 2, Futile.screen.pixelHeight / 2), (sprite.x, sprite.y));
            Assert.Equal((0.5f, 0.5f), (sprite.anchorX, sprite.anchorY));
            // The food, karma and rain meters are hidden for both the current and the last frame,
            // so they do not fade back in between frames.
            Assert.All(new[] { hud.foodMeter, hud.karmaMeter, hud.rainMeter }, m => Assert.Equal((0f, 0f), (m.fade, m.lastFade)));

            MoveTo(player, "SU_B01");
            room.game.Update();
            Assert.Equal(0, hudLayer.GetChildCount());
            // Leaving the fog gulch removes the sprite from its container, not just hides it.
            Assert.Null(sprite.container);
        });
    }

    [Fact]
    public void OtherSlugcatsGetNoOverlayInTheFogGulch()
    {
        WithMSC(() =>
        {
            // A White slugcat and an NPC Sofanthiel are both checked in a fog gulch room.
            foreach (Player player in new[] { Slugcat(TestGame.Room("FO_A01"), SlugcatStats.Name.White), Slugcat(TestGame.Room("FO_A01"), MoreSlugcats.MoreSlugcatsEnums.SlugcatStatsName.Sofanthiel, true) })
            {
                player.room.game.Update();
                Assert.Equal(0, player.room.game.cameras[0].ReturnFContainer("HUD").GetChildCount());
                // The food meter stays fully shown, so the meters are only hidden along with the
                // overlay.
                Assert.Equal(1f, player.room.game.cameras[0].hud.foodMeter.fade);
            }
        });
    }
}
