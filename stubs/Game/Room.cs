// Stand-in for the game's Room: a tile grid, the objects that update in it, sounds and placed objects
using System;
using System.Collections.Generic;
using MonoMod.RuntimeDetour;
using RWCustom;
using UnityEngine;

public class Room
{
    public class Tile
    {
        public bool Solid;
        public bool wallbehind;
    }

    public RainWorldGame game;
    public World world;
    public AbstractRoom abstractRoom;
    public RoomSettings roomSettings;
    public ShelterDoor shelterDoor;
    public AImap aimap;
    public SocialEventRecognizer socialEventRecognizer;
    public Tile[,] Tiles;
    public List<UpdatableAndDeletable> updateList = new List<UpdatableAndDeletable>();
    public List<PhysicalObject>[] physicalObjects = { new List<PhysicalObject>(), new List<PhysicalObject>(), new List<PhysicalObject>() };
    public List<IDrawable> drawableObjects = new List<IDrawable>();
    public float waterLevel = -1f;
    public bool shortCutsReady;

    public Room(RainWorldGame game, World world, AbstractRoom abstractRoom, int width = 48, int height = 35)
    {
        this.game = game; this.world = world; this.abstractRoom = abstractRoom;
        roomSettings = new RoomSettings(abstractRoom?.name);
        socialEventRecognizer = new SocialEventRecognizer(this);
        Tiles = new Tile[width, height];
        for (int x = 0; x < width; x++) for (int y = 0; y < height; y++) Tiles[x, y] = new Tile();
        aimap = new AImap(this);
        if (abstractRoom != null) abstractRoom.realizedRoom = this;
    }

    public int TileWidth => Tiles.GetLength(0);
    public int TileHeight => Tiles.GetLength(1);
    public string name => abstractRoom.name;

    /// <summary>
    /// Outside the grid this stub returns a fresh solid tile on each call; the game's GetTile
    /// instead clamps the coordinates and returns the nearest edge tile.
    /// </summary>
    public Tile GetTile(int x, int y) => x >= 0 && y >= 0 && x < TileWidth && y < TileHeight ? Tiles[x, y] : new Tile { Solid = true };
    public Tile GetTile(IntVector2 p) => GetTile(p.x, p.y);
    public Tile GetTile(Vector2 p) => GetTile(GetTilePosition(p));
    public IntVector2 GetTilePosition(Vector2 p) => new IntVector2(Mathf.FloorToInt(p.x / 20f), Mathf.FloorToInt(p.y / 20f));
    public Vector2 MiddleOfTile(int x, int y) => new Vector2(x * 20f + 10f, y * 20f + 10f);
    public Vector2 MiddleOfTile(IntVector2 p) => MiddleOfTile(p.x, p.y);
    public Vector2 MiddleOfTile(Vector2 p) => MiddleOfTile(GetTilePosition(p));
    public Vector2 MiddleOfTile(WorldCoordinate c) => MiddleOfTile(c.x, c.y);
    public WorldCoordinate GetWorldCoordinate(Vector2 p) { IntVector2 t = GetTilePosition(p); return new WorldCoordinate(abstractRoom.index, t.x, t.y, -1); }
    public WorldCoordinate GetWorldCoordinate(IntVector2 t) => new WorldCoordinate(abstractRoom.index, t.x, t.y, -1);

    public bool VisualContact(Vector2 a, Vector2 b)
    {
        // The stub checks points about 10 units apart between the two ends, whereas the game
        // traces the tiles along the line.
        int steps = Mathf.CeilToInt(Vector2.Distance(a, b) / 10f);
        for (int i = 1; i < steps; i++)
            if (GetTile(Vector2.Lerp(a, b, i / (float)steps)).Solid) return false;
        return true;
    }

    /// <summary>
    /// This gives a fixed 0 here, so every point counts as lit and the camera and position are
    /// ignored; the game computes darkness from the room's lighting.
    /// </summary>
    public float DarknessOfPoint(RoomCamera rCam, Vector2 pos) => 0f;

    public void AddObject(UpdatableAndDeletable obj)
    {
        if (obj.room == this && updateList.Contains(obj)) return;
        obj.room = this;
        updateList.Add(obj);
        if (obj is PhysicalObject p) physicalObjects[p.collisionLayer].Add(p);
        if (obj is IDrawable d) AddDrawable(d);
        if (obj is INotifyWhenRoomIsReady n && shortCutsReady) n.ShortcutsReady();
    }

    /// <summary>Something to draw in this room: the cameras looking at it start drawing it.</summary>
    public void AddDrawable(IDrawable d)
    {
        drawableObjects.Add(d);
        for (int i = 0; i < game?.cameras.Length; i++) if (game.cameras[i].room == this) game.cameras[i].NewObjectInRoom(d);
    }

    public void RemoveObject(UpdatableAndDeletable obj)
    {
        updateList.Remove(obj);
        if (obj is PhysicalObject p) { for (int i = 0; i < physicalObjects.Length; i++) physicalObjects[i].Remove(p); drawableObjects.Remove(p.graphicsModule); }
        if (obj is IDrawable d) drawableObjects.Remove(d);
    }

    public void Update()
    {
        for (int i = 0; i < updateList.Count; i++)
        {
            UpdatableAndDeletable o = updateList[i];
            if (o.slatedForDeletetion || o.room != this) { RemoveObject(o); i--; continue; }
            o.Update(false);
            if (o is PhysicalObject p && !o.slatedForDeletetion) p.TerrainMovement();
        }
        for (int l = 0; l < physicalObjects.Length; l++)
            for (int a = 0; a < physicalObjects[l].Count; a++)
                for (int b = a + 1; b < physicalObjects[l].Count; b++) Collide(physicalObjects[l][a], physicalObjects[l][b]);
    }

    /// <summary>Two objects on one layer whose body chunks overlap: each is told, with its own chunk first.</summary>
    void Collide(PhysicalObject a, PhysicalObject b)
    {
        for (int i = 0; i < a.bodyChunks.Length; i++)
            for (int j = 0; j < b.bodyChunks.Length; j++)
                if (Custom.DistLess(a.bodyChunks[i].pos, b.bodyChunks[j].pos, a.bodyChunks[i].rad + b.bodyChunks[j].rad)) { a.Collide(b, i, j); b.Collide(a, j, i); }
    }

    public void Loaded() => HookEndpoint<On.Room.orig_Loaded>.Chain(this);
    /// <summary>
    /// This stub's Loaded only adds a shelter door in the room's middle, spawns multiplayer items
    /// and realizes entities and creatures. The game's Loaded also sets up the room's shortcuts and
    /// turns its other placed objects, such as light sources, into room objects.
    /// </summary>
    private void orig_Loaded()
    {
        if (abstractRoom.shelter) shelterDoor = new ShelterDoor { playerSpawnPos = new IntVector2(TileWidth / 2, TileHeight / 2) };
        for (int i = 0; i < roomSettings.placedObjects.Count; i++)
        {
            PlacedObject p = roomSettings.placedObjects[i];
            if (p.active && p.type == PlacedObject.Type.MultiplayerItem && game != null)
                if (game.IsArenaSession) game.GetArenaGameSession.SpawnItem(this, p); else SpawnMultiplayerItem(p);
        }
        for (int i = 0; i < abstractRoom.entities.Count; i++)
            if (abstractRoom.entities[i] is AbstractPhysicalObject o && o.realizedObject == null) o.RealizeInRoom();
        for (int i = 0; i < abstractRoom.creatures.Count; i++)
            if (abstractRoom.creatures[i].realizedCreature == null) abstractRoom.creatures[i].RealizeInRoom();
        abstractRoom.firstTimeRealized = false;
        shortCutsReady = true;
        for (int i = 0; i < updateList.Count; i++) if (updateList[i] is INotifyWhenRoomIsReady n) n.ShortcutsReady();
    }

    public void SpawnMultiplayerItem(PlacedObject placedObj) => HookEndpoint<On.Room.orig_SpawnMultiplayerItem>.Chain(this, placedObj);
    private void orig_SpawnMultiplayerItem(PlacedObject placedObj)
    {
        PlacedObject.MultiplayerItemData data = placedObj.data as PlacedObject.MultiplayerItemData;
        // Only rocks are spawned in this stub; the game also spawns spears and the other
        // multiplayer item types.
        if (UnityEngine.Random.value <= data.chance && data.type == PlacedObject.MultiplayerItemData.Type.Rock)
            abstractRoom.AddEntity(new AbstractPhysicalObject(world, AbstractPhysicalObject.AbstractObjectType.Rock, null, GetWorldCoordinate(placedObj.pos), game.GetNewID()));
    }

    public ChunkSoundEmitter PlaySound(SoundID soundId, BodyChunk chunk) => PlaySound(soundId, chunk, false, 1f, 1f);
    /// <summary>
    /// loop is ignored here and in PlayRectSound, and the sound is only logged; the game plays it
    /// and loops it when asked.
    /// </summary>
    public ChunkSoundEmitter PlaySound(SoundID soundId, BodyChunk chunk, bool loop, float vol, float pitch)
    {
        game?.soundLog.Add(new PlayedSound(soundId, chunk.pos, vol, pitch));
        return new ChunkSoundEmitter(chunk, vol, pitch);
    }
    public PositionedSoundEmitter PlaySound(SoundID soundId, Vector2 pos) => PlaySound(soundId, pos, 1f, 1f);
    public PositionedSoundEmitter PlaySound(SoundID soundId, Vector2 pos, float vol, float pitch)
    {
        game?.soundLog.Add(new PlayedSound(soundId, pos, vol, pitch));
        return new PositionedSoundEmitter(pos, vol, pitch);
    }
    public RectSoundEmitter PlayRectSound(SoundID soundId, FloatRect rect, bool loop, float vol, float pitch)
    {
        game?.soundLog.Add(new PlayedSound(soundId, rect.Center, vol, pitch));
        return new RectSoundEmitter(rect, vol, pitch);
    }

    /// <summary>A noise in the room: each creature whose AI reacts to noises and that is within the noise's strength hears it.</summary>
    public void InGameNoise(Noise.InGameNoise noise)
    {
        game?.noiseLog.Add(noise);
        for (int i = 0; i < abstractRoom.creatures.Count; i++)
            if (abstractRoom.creatures[i].abstractAI?.RealAI is IReactToNoises ai && abstractRoom.creatures[i].realizedCreature is Creature c && Custom.DistLess(c.mainBodyChunk.pos, noise.pos, noise.strength))
                ai.ReactToNoise(new NoiseTracker.TheorizedSource { pos = noise.pos }, noise);
    }
}

public class ShelterDoor
{
    public IntVector2 playerSpawnPos;
}

public class AImap
{
    public Room room;
    public AImap(Room room) { this.room = room; }
    /// <summary>
    /// narrowSpace here only checks that both side tiles are solid; the game's AImap reads
    /// precomputed tile data.
    /// </summary>
    public AItile getAItile(IntVector2 p) => new AItile { narrowSpace = room.GetTile(p.x - 1, p.y).Solid && room.GetTile(p.x + 1, p.y).Solid };
    public AItile getAItile(WorldCoordinate c) => getAItile(c.Tile);
}

public class AItile
{
    public class Accessibility : ExtEnum<Accessibility>
    {
        public Accessibility(string value, bool register = false) : base(value, register) { }
        public static readonly Accessibility OffScreen = new Accessibility("OffScreen", true);
        public static readonly Accessibility Floor = new Accessibility("Floor", true);
        public static readonly Accessibility Corridor = new Accessibility("Corridor", true);
        public static readonly Accessibility Climb = new Accessibility("Climb", true);
        public static readonly Accessibility Wall = new Accessibility("Wall", true);
        public static readonly Accessibility Ceiling = new Accessibility("Ceiling", true);
        public static readonly Accessibility Air = new Accessibility("Air", true);
        public static readonly Accessibility Solid = new Accessibility("Solid", true);
    }

    public bool narrowSpace;
}

public class MovementConnection
{
    public class MovementType : ExtEnum<MovementType>
    {
        public MovementType(string value, bool register = false) : base(value, register) { }
        public static readonly MovementType Standard = new MovementType("Standard", true);
        public static readonly MovementType ReachOverGap = new MovementType("ReachOverGap", true);
        public static readonly MovementType ReachUp = new MovementType("ReachUp", true);
        public static readonly MovementType ReachDown = new MovementType("ReachDown", true);
        public static readonly MovementType SemiDiagonalReach = new MovementType("SemiDiagonalReach", true);
        public static readonly MovementType DropToFloor = new MovementType("DropToFloor", true);
        public static readonly MovementType DropToClimb = new MovementType("DropToClimb", true);
        public static readonly MovementType DropToWater = new MovementType("DropToWater", true);
        public static readonly MovementType ShortCut = new MovementType("ShortCut", true);
        public static readonly MovementType NPCTransportation = new MovementType("NPCTransportation", true);
        public static readonly MovementType BigCreatureShortCutSqueeze = new MovementType("BigCreatureShortCutSqueeze", true);
        public static readonly MovementType OutsideRoom = new MovementType("OutsideRoom", true);
        public static readonly MovementType SideHighway = new MovementType("SideHighway", true);
        public static readonly MovementType SkyHighway = new MovementType("SkyHighway", true);
        public static readonly MovementType SeaHighway = new MovementType("SeaHighway", true);
        public static readonly MovementType RegionTransportation = new MovementType("RegionTransportation", true);
        public static readonly MovementType BetweenRooms = new MovementType("BetweenRooms", true);
        public static readonly MovementType OffScreenMovement = new MovementType("OffScreenMovement", true);
        public static readonly MovementType OpenDiagonal = new MovementType("OpenDiagonal", true);
        public static readonly MovementType Slope = new MovementType("Slope", true);
        public static readonly MovementType CeilingSlope = new MovementType("CeilingSlope", true);
    }
}

public class RoomSettings
{
    public string name;
    public List<PlacedObject> placedObjects = new List<PlacedObject>();
    public RoomSettings(string name) { this.name = name; }
}
