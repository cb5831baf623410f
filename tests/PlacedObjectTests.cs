/*
 * Covers the plug-in's placed objects in a room: heating coils that heat touching creatures and
 * tint the HUD, controllers that drive coil power by a wave, heat areas tied to a coil that ease
 * hypothermia, upstream water that pushes bodies and emits bubbles, and shelter spawn spots.
 * Objects are placed in beforeLoad so the room creates them on load, and heat is read from
 * HeatingCoil's static per-creature table. It also round-trips each data type's save string under
 * a comma-decimal culture and checks the dev tools' representations, panels and categories.
 */
using System;
using System.Globalization;
using System.Linq;
using DevInterface;
using RWCustom;
using ShroudedAssembly.Items;
using UnityEngine;
using Xunit;

/// <summary>Heating coils, coil controllers, heat areas, upstream water, shelter spawn spots and their dev tools.</summary>
public class PlacedObjectTests
{
    static PlacedObject.Type Coil => PlacedObjectType.NonZapCoilHeatingCoil;
    static PlacedObject.Type Controller => PlacedObjectType.WaveCoilController;
    static PlacedObject.Type Area => PlacedObjectType.HeatArea;
    static PlacedObject.Type Water => PlacedObjectType.UpstreamWater;
    static PlacedObject.Type SpawnSpot => PlacedObjectType.RandomizedShelterSpawnLocation;

    /// <summary>
    /// Adds a placed object with default data at the given room pixel position, returning it so
    /// callers can change its data or active flag.
    /// </summary>
    static PlacedObject Place(Room room, PlacedObject.Type type, float x, float y)
    {
        PlacedObject p = new PlacedObject(type, null) { pos = new Vector2(x, y) };
        room.roomSettings.placedObjects.Add(p);
        return p;
    }

    /// <summary>
    /// Returns -1 when the creature has no entry in the effect table, which the checks below use
    /// for never heated or removed after death.
    /// </summary>
    static float Heat(Creature c) => HeatingCoil.s_heatEffects.TryGetValue(c, out HeatEffectOnCreature h) ? h._heatPercent : -1f;

    [Fact]
    public void EachPlacedTypeAddsItsObjectOnLoadUnlessInactiveOrWithoutGame()
    {
        PlacedObject.Type[] all = { Coil, Controller, Area, Water };
        // Every type is placed twice, once active at x 200 and once inactive at x 400.
        Room room = TestGame.Room(beforeLoad: r =>
        {
            foreach (PlacedObject.Type t in all) Place(r, t, 200, 40);
            foreach (PlacedObject.Type t in all) Place(r, t, 400, 40).active = false;
        });
        // Only the four active objects may appear, in placement order, and the inactive copies add
        // nothing.
        Assert.Equal(new[] { typeof(HeatingCoil), typeof(HeatingCoilController), typeof(HeatArea), typeof(UpstreamWater) }, room.updateList.Select(o => o.GetType()));

        // A room with no game, as built here, must not create any of them when loaded.
        Room editor = new Room(null, null, new AbstractRoom("SU_A01", 0, null));
        foreach (PlacedObject.Type t in all) Place(editor, t, 200, 40);
        editor.Loaded();
        Assert.Empty(editor.updateList);
    }

    [Fact]
    public void CoilHeatsATouchingPlayerUntilItDiesAndTintsItsHud()
    {
        Room room = TestGame.Room(beforeLoad: r => Place(r, Coil, 200, 40));
        Player player = TestGame.Spawn<Player>(room, CreatureTemplate.Type.Slugcat, 11);
        // The HUD container's newest child after the first update is taken as the coil's tint
        // sprite.
        FContainer hud = room.game.cameras[0].ReturnFContainer("HUD");
        int frames = 0;
        FSprite tint = null;
        while (!player.dead && frames < 100)
        {
            room.game.Update();
            frames++;
            tint ??= (FSprite)hud.GetChildAt(hud.GetChildCount() - 1);
            // Each update is a batch of one: +0.025 heating, -0.01 cooling.
            if (!player.dead) Assert.Equal(0.015f * frames, Heat(player), 3);
            // On the first frame the tint's green channel is 0.909.
            if (frames == 1) Assert.Equal(0.909f, tint.color.g, 3);
            // Near full heat the tint's 0.197 alpha is shared out: halved for the one living player.
            if (frames == 66) { Assert.Equal(Color.red, tint.color.CloneWithNewAlpha(1f)); Assert.Equal(0.0985f, tint.color.a, 4); }
        }
        // At 0.015 per frame heat is 0.99 at frame 66 and 1.005 at frame 67, the frame the player
        // dies. The dead player's table entry is then gone.
        Assert.Equal(67, frames);
        Assert.Equal(-1f, Heat(player));
    }

    [Fact]
    public void HeatBuildsUpBatchByBatchWhileEveryCoilCoolsIt()
    {
        Room room = TestGame.Room(beforeLoad: r => { Place(r, Coil, 200, 40); Place(r, Coil, 600, 40); });
        Lizard lizard = TestGame.Spawn<Lizard>(room, CreatureTemplate.Type.BlueLizard, 11);
        Centipede centipede = TestGame.Spawn<Centipede>(room, CreatureTemplate.Type.Centipede, 31);
        TubeWorm worm = TestGame.Spawn<TubeWorm>(room, CreatureTemplate.Type.TubeWorm, 20);
        (worm.tongues[1].Attached, worm.tongues[1].AttachedPos) = (true, new Vector2(210f, 50f));
        // The expected steps alternate +0.025 and +0.015: each frame adds 0.025 and every second
        // frame also takes 0.01 away. The worm's tongue was pinned at (210, 50), on the coil at
        // (200, 40).
        float[] heat = new float[4];
        for (int i = 0; i < 4; i++) { room.game.Update(); heat[i] = Heat(lizard); }
        // Two coils make batches of two; a batch adds its largest value, so only the far coil's coolings lower it.
        Assert.Equal(new[] { 0.025f, 0.04f, 0.065f, 0.08f }, heat.Select(h => (float)Math.Round(h, 4)));
        // A tube worm heats through its tongue on the coil like the lizard does; a centipede on the other coil never heats.
        Assert.Equal(heat[3], Heat(worm));
        // The centipede, spawned at 31 by the coil at (600, 40), must have no table entry.
        Assert.Equal(-1f, Heat(centipede));
    }

    [Fact]
    public void InvertedCoilHeatsOnlyAtOrBelowHalfPower()
    {
        // The coil's data is inverted before load.
        Room room = TestGame.Room(beforeLoad: r => ((HeatingCoilData)Place(r, Coil, 200, 40).data)._invert = true);
        HeatingCoil coil = room.updateList.OfType<HeatingCoil>().Single();
        Player player = TestGame.Spawn<Player>(room, CreatureTemplate.Type.Slugcat, 11);
        room.game.Update();
        // At the coil's starting power neither heat nor the HUD effect reaches the player; at
        // power 0.5 both appear.
        Assert.Equal(-1f, Heat(player));
        Assert.False(HeatingCoil.s_hudEffect.TryGetValue(player, out _));
        coil._power = 0.5f;
        room.game.Update();
        Assert.True(Heat(player) > 0f);
        Assert.True(HeatingCoil.s_hudEffect.TryGetValue(player, out _));
    }

    [Fact]
    public void CoilSpritesInitiateAndDraw()
    {
        Room room = TestGame.Room(beforeLoad: r => Place(r, Coil, 200, 40));
        RoomCamera cam = room.game.cameras[0];
        RoomCamera.SpriteLeaser leaser = cam.spriteLeasers.Single(s => s.drawableObject is HeatingCoil);
        // Sprite 0 is a TriangleMesh in the Foreground container and sprite 1 sits in GrabShaders.
        TriangleMesh mesh = Assert.IsType<TriangleMesh>(leaser.sprites[0]);
        Assert.Same(cam.ReturnFContainer("Foreground"), mesh.container);
        Assert.Same(cam.ReturnFContainer("GrabShaders"), leaser.sprites[1].container);
        room.game.Update();
        // Full power: the glow reaches 5 px past the sides and 30 px past the ends.
        Assert.Equal((new Vector2(195f, 130f), new Vector2(265f, 10f)), (mesh.vertices[0], mesh.vertices[7]));
        // From the corners above, the coil spans x 200 to 260 and y 40 to 100, so sprite 1 is
        // centred at (230, 70).
        Assert.Equal((230f, 70f, 70f, 70f), (leaser.sprites[1].x, leaser.sprites[1].y, leaser.sprites[1].width, leaser.sprites[1].height));
    }

    [Fact]
    public void ControllerDrivesTheCoilsItCoversByItsWave()
    {
        Room room = TestGame.Room(beforeLoad: r =>
        {
            // The controller at (400, 300) covers the coil at (420, 320) but not the one at (200,
            // 40), which serves as the control.
            HCCData data = (HCCData)Place(r, Controller, 400, 300).data;
            data._waveType = HeatingCoilController.WaveType.SmoothSquare;
            data._frequency = 40;
            Place(r, Coil, 420, 320);
            Place(r, Coil, 200, 40);
        });
        HeatingCoil[] coils = room.updateList.OfType<HeatingCoil>().ToArray();
        float[] power = new float[61];
        for (int t = 0; t < 61; t++) { room.game.Update(); power[t] = coils[0]._power; }
        // With frequency 40, the covered coil's power reads 0.5 at frame 0, 1 at frame 20 and 0 at
        // frame 60.
        Assert.Equal(0.5f, power[0], 3);
        Assert.Equal(1f, power[20], 3);
        Assert.Equal(0f, power[60], 3);
        // The driven coil's alpha step becomes 0.1, while the uncovered coil stays at power 1 with
        // step 0.05.
        Assert.Equal(0.1f, coils[0]._alphaStep);
        Assert.Equal((1f, 0.05f), (coils[1]._power, coils[1]._alphaStep));
    }

    [Fact]
    public void HeatAreaFollowsItsCoilAndEasesHypothermia()
    {
        // One coil sits among two heat areas. shimmer[0] is expected to follow the coil's power
        // and shimmer[1] to stay at 1.
        Room room = TestGame.Room(beforeLoad: r => { Place(r, Area, 180, 20); Place(r, Coil, 200, 40); Place(r, Area, 500, 20); });
        HeatingCoil coil = room.updateList.OfType<HeatingCoil>().Single();
        FSprite[] shimmer = room.game.cameras[0].spriteLeasers.Where(s => s.drawableObject is HeatArea).Select(s => s.sprites[0]).ToArray();
        Player player = TestGame.Spawn<Player>(room, CreatureTemplate.Type.Slugcat, 26);
        player.Hypothermia = 1f;
        room.game.Update();
        Assert.Equal(0.05f, shimmer[0].alpha, 4);
        Assert.Equal(1f, shimmer[1].alpha);
        // Hypothermia is multiplied by 0.95 per frame: 1 to 0.95, then 0.9025, which is 0.95
        // squared. The second step still happens after the coil's power drops to 0.
        Assert.Equal(0.95f, player.Hypothermia, 4);
        coil._power = 0f;
        room.game.Update();
        Assert.Equal(0f, shimmer[0].alpha, 4);
        Assert.Equal(0.9025f, player.Hypothermia, 4);
    }

    /// <summary>
    /// The handle at (200, 400) stretches the water column up from its base at (200, 40).
    /// </summary>
    static Room WaterRoom() => TestGame.Room(beforeLoad: r => ((UpstreamWaterData)Place(r, Water, 200, 40).data).handlePos = new Vector2(200f, 400f));

    [Fact]
    public void UpstreamWaterPushesBodiesUpToItsForce()
    {
        Room room = WaterRoom();
        Player inside = TestGame.Spawn<Player>(room, CreatureTemplate.Type.Slugcat, 15);
        Player outside = TestGame.Spawn<Player>(room, CreatureTemplate.Type.Slugcat, 30);
        // Zero gravity and air friction 1 leave the upstream push as the only change to velocity.
        foreach (Player p in new[] { inside, outside }) { p.gravity = 0f; p.airFriction = 1f; }
        room.game.Update();
        // One frame gives 0.625. After 31 frames the top chunk reads 12.5, which is 20 frames of
        // 0.625, so the push stops adding at that force. The player at 30 is outside the column
        // and stays at 0.
        Assert.Equal(0.625f, inside.bodyChunks[1].vel.y, 4);
        for (int i = 0; i < 30; i++) room.game.Update();
        Assert.Equal(12.5f, inside.bodyChunks[0].vel.y, 4);
        Assert.Equal(0f, outside.bodyChunks[0].vel.y);
    }

    [Fact]
    public void UpstreamWaterBubblesRiseEveryTenTicks()
    {
        Room room = WaterRoom();
        // Nine frames yield no bubble and the tenth yields some, each rising at 0.625 with no
        // sideways speed.
        for (int i = 0; i < 9; i++) room.game.Update();
        Assert.Empty(room.updateList.OfType<Bubble>());
        room.game.Update();
        Assert.NotEmpty(room.updateList.OfType<Bubble>());
        Assert.All(room.updateList.OfType<Bubble>(), b => Assert.Equal(new Vector2(0f, 0.625f), b.vel));
    }

    [Fact]
    public void ShelterSpawnsOnAFloorTileInsideASpawnRectOrKeepsItsDefault()
    {
        // Builds a fresh shelter room with a spawn spot at x 200 and the given y, and returns the
        // tile under the spawned player's main chunk.
        IntVector2 SpawnedIn(float y)
        {
            Room shelter = TestGame.Room(beforeLoad: r => { r.abstractRoom.shelter = true; Place(r, SpawnSpot, 200, y); });
            return shelter.GetTilePosition(TestGame.Spawn<Player>(shelter, CreatureTemplate.Type.Slugcat, 30).mainBodyChunk.pos);
        }
        // The spot at y 40 puts the player on tile row 2, with x from 10 to 12 around the spot's
        // tile 10. At y 200 the player keeps tile (24, 15).
        IntVector2 spot = SpawnedIn(40);
        Assert.Equal(2, spot.y);
        Assert.InRange(spot.x, 10, 12);
        Assert.Equal(new IntVector2(24, 15), SpawnedIn(200));
    }

    [Fact]
    public void NewTypesGetTheirDataWhoseSaveStringsReadBack()
    {
        TestGame.Start();
        // The spawn spot uses the plain grid rect data type; each other new type gets its own data
        // class.
        Assert.Equal(typeof(PlacedObject.GridRectObjectData), new PlacedObject(SpawnSpot, null).data.GetType());
        UpstreamWaterData water = Assert.IsType<UpstreamWaterData>(new PlacedObject(Water, null).data);
        HeatingCoilData coil = Assert.IsType<HeatingCoilData>(new PlacedObject(Coil, null).data);
        HCCData hcc = Assert.IsType<HCCData>(new PlacedObject(Controller, null).data);
        FloatRectData area = Assert.IsType<FloatRectData>(new PlacedObject(Area, null).data);
        (water._force, water._panelPos, water.handlePos) = (0.25f, new Vector2(3f, -4.5f), new Vector2(60f, 20f));
        (coil._invert, coil._panelPos, coil.handlePos) = (true, new Vector2(-7f, 9.5f), new Vector2(20f, 80f));
        (hcc._waveType, hcc._frequency, hcc._panelPos, hcc.handlePos) = (HeatingCoilController.WaveType.PerlinWind, 7, new Vector2(1f, 2.5f), new Vector2(-30f, 10f));
        area._handlePos = new Vector2(-30f, 20.5f);
        // Saved where the machine's locale writes a decimal comma, they still read back.
        CultureInfo machine = CultureInfo.CurrentCulture, comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
        (comma.NumberFormat.NumberDecimalSeparator, comma.NumberFormat.NumberGroupSeparator) = (",", ".");
        // The machine's culture is kept and restored in finally, so later tests keep their locale
        // even if a round trip fails.
        CultureInfo.CurrentCulture = comma;
        try
        {
            foreach (PlacedObject.Data data in new PlacedObject.Data[] { water, coil, hcc, area })
            {
                // An unrecognized attribute is added so the round trip must carry it too. A copy
                // made from a fresh object of the same type must write the identical string.
                data.unrecognizedAttributes = new[] { "extra" };
                PlacedObject.Data copy = new PlacedObject(data.owner.type, null).data;
                copy.FromString(data.ToString());
                Assert.Equal(data.ToString(), copy.ToString());
            }
        }
        finally { CultureInfo.CurrentCulture = machine; }
    }

    [Fact]
    public void ObjectsPageAddsNewObjectsWithTheirRepresentationsAndPanels()
    {
        Room room = TestGame.Room();
        ObjectsPage page = new ObjectsPage(new DevUI(room), "Objects", null);
        PlacedObject.Type[] all = { Coil, Controller, Water, Area, SpawnSpot };
        // Each type is created through the page, and placedObjects must receive them in the same
        // order. Every new node must also be recorded as temporary.
        foreach (PlacedObject.Type t in all) page.CreateObjRep(t, null);
        Assert.Equal(all, room.roomSettings.placedObjects.Select(p => p.type));
        Assert.Equal(page.subNodes, page.tempNodes);
        Assert.Collection(page.subNodes,
            n => Assert.IsType<Button>(Assert.IsAssignableFrom<Panel>(Assert.IsType<HeatingCoilRepresentation>(n).subNodes[1]).subNodes[0]),
            n => Assert.IsAssignableFrom<Slider>(Assert.IsAssignableFrom<Panel>(Assert.IsType<HCCRepresentation>(n).subNodes[1]).subNodes[0]).NubDragged(1f),
            n => Assert.IsAssignableFrom<Slider>(Assert.IsAssignableFrom<Panel>(Assert.IsType<UpstreamWaterRepresentation>(n).subNodes[1]).subNodes[0]).NubDragged(0.3f),
            n => Assert.IsType<Handle>(Assert.IsType<FloatRectRepresentation>(n).subNodes[0]),
            n => Assert.Equal(typeof(GridRectObjectRepresentation), n.GetType()));
        // Dragging the controller's first slider to 1 must set frequency 200, and the water slider
        // at 0.3 must set force 0.3. The coil panel starts with a button, the heat area gets a
        // handle, and the spawn spot gets the game's own grid rect representation.
        Assert.Equal(200, ((HCCData)room.roomSettings.placedObjects[1].data)._frequency);
        Assert.Equal(0.3f, ((UpstreamWaterData)room.roomSettings.placedObjects[2].data)._force);
    }

    [Fact]
    public void DevCategoriesPutItemsUnderConsumableAndTheRestUnderGameplay()
    {
        ObjectsPage page = new ObjectsPage(new DevUI(TestGame.Room()), "Objects", null);
        // The plant, rock fruit and pearl fall under Consumable, the five other new types under
        // Gameplay, and a vanilla LightSource still returns Decoration.
        foreach (PlacedObject.Type t in new[] { PlacedObjectType.PureCrystalPlant, PlacedObjectType.RockFruit, PlacedObjectType.BigGoldenPearl })
            Assert.Equal(ObjectsPage.DevObjectCategories.Consumable, page.DevObjectGetCategoryFromPlacedType(t));
        foreach (PlacedObject.Type t in new[] { SpawnSpot, Water, Coil, Controller, Area })
            Assert.Equal(ObjectsPage.DevObjectCategories.Gameplay, page.DevObjectGetCategoryFromPlacedType(t));
        Assert.Equal(ObjectsPage.DevObjectCategories.Decoration, page.DevObjectGetCategoryFromPlacedType(PlacedObject.Type.LightSource));
    }
}
