// Stand-in for the game's process and session objects: RainWorld, the running game, sessions, mods and sounds
using System;
using System.Collections.Generic;
using MonoMod.RuntimeDetour;
using RWCustom;
using UnityEngine;

public class RainWorld
{
    public class Setup { public bool playMusic = true; }
    public Setup setup = new Setup();
    public Dictionary<string, FShader> Shaders = new Dictionary<string, FShader>();
    public ProcessManager processManager;

    public RainWorld()
    {
        FAtlasManager.ResolvePath = AssetManager.ResolveFilePath;
        foreach (string s in new[] { "Basic", "FlareBomb", "HeatDistortion", "EdgeFade", "CustomDepth" }) Shaders[s] = new FShader(s);
    }

    public void OnModsInit() => HookEndpoint<On.RainWorld.orig_OnModsInit>.Chain(this);
    private void orig_OnModsInit() { }
    public void PostModsInit() => HookEndpoint<On.RainWorld.orig_PostModsInit>.Chain(this);
    private void orig_PostModsInit() { }
    public void UnloadResources() => HookEndpoint<On.RainWorld.orig_UnloadResources>.Chain(this);
    private void orig_UnloadResources() { }
    public void OnModsDisabled(ModManager.Mod[] newlyDisabledMods) => HookEndpoint<On.RainWorld.orig_OnModsDisabled>.Chain(this, newlyDisabledMods);
    private void orig_OnModsDisabled(ModManager.Mod[] newlyDisabledMods) { }

    /// <summary>Token caches per room name: the placed objects that carry a token.</summary>
    public Dictionary<string, List<PlacedObject>> regionDataPearls = new Dictionary<string, List<PlacedObject>>();
    public List<RoomSettings> roomSettingsForTokens = new List<RoomSettings>();

    public void BuildTokenCache(bool modded, string region) => HookEndpoint<On.RainWorld.orig_BuildTokenCache>.Chain(this, modded, region);
    /// <summary>
    /// Collects only DataPearl objects from roomSettingsForTokens, keyed by the region argument,
    /// unlike the game, which reads the region's room settings files and also gathers other kinds
    /// of token.
    /// </summary>
    private void orig_BuildTokenCache(bool modded, string region)
    {
        List<PlacedObject> pearls = new List<PlacedObject>();
        for (int r = 0; r < roomSettingsForTokens.Count; r++)
        {
            List<PlacedObject> objs = roomSettingsForTokens[r].placedObjects;
            for (int i = 0; i < objs.Count; i++)
            {
                PlacedObject placedObject = objs[i];
                if (placedObject.type == PlacedObject.Type.DataPearl)
                {
                    pearls.Add(placedObject);
                }
            }
        }
        regionDataPearls[region] = pearls;
    }
}

/// <summary>Finds a file in the active mods' folders first, then in the game's own folder.</summary>
public static class AssetManager
{
    public static string gameFolder = System.IO.Directory.GetCurrentDirectory();

    /// <summary>
    /// Falls back to the working directory stored in gameFolder, unlike the game, which falls back
    /// to its own streaming assets folder.
    /// </summary>
    public static string ResolveFilePath(string path)
    {
        for (int i = ModManager.ActiveMods.Count - 1; i >= 0; i--)
        {
            string p = System.IO.Path.Combine(ModManager.ActiveMods[i].path, path);
            if (System.IO.File.Exists(p)) return p;
        }
        return System.IO.Path.Combine(gameFolder, path);
    }
}

public static class ModManager
{
    public static List<Mod> ActiveMods = new List<Mod>();
    public class Mod
    {
        public string id;
        public string name;
        public string path;
    }
    public static bool MSC;
    public static bool MMF;
}

public class ProcessManager
{
    public class ProcessID : ExtEnum<ProcessID>
    {
        public ProcessID(string value, bool register = false) : base(value, register) { }
        public static readonly ProcessID MainMenu = new ProcessID("MainMenu", true);
        public static readonly ProcessID Game = new ProcessID("Game", true);
    }

    public class MainLoopProcess
    {
        public ProcessID ID;
        public MainLoopProcess(ProcessID id) { ID = id; }
    }

    public MainLoopProcess currentMainLoop;
    public RainWorld rainWorld;
    public Music.MusicPlayer musicPlayer;
    public ProcessManager(RainWorld rainWorld) { this.rainWorld = rainWorld; rainWorld.processManager = this; musicPlayer = new Music.MusicPlayer(this); }
}

public struct PlayedSound
{
    public SoundID id;
    public Vector2 pos;
    public float vol, pitch;
    public PlayedSound(SoundID id, Vector2 pos, float vol, float pitch) { this.id = id; this.pos = pos; this.vol = vol; this.pitch = pitch; }
}

public class RainWorldGame
{
    public RainWorld rainWorld;
    public ProcessManager manager;
    public World world;
    public GameSession session;
    public SoundLoader soundLoader = new SoundLoader();
    public RoomCamera[] cameras;
    public int clock;
    public int nextIssuedId = 1000;
    public List<PlayedSound> soundLog = new List<PlayedSound>();
    public List<Noise.InGameNoise> noiseLog = new List<Noise.InGameNoise>();

    public RainWorldGame(ProcessManager manager)
    {
        this.manager = manager;
        rainWorld = manager.rainWorld;
        cameras = new[] { new RoomCamera(this, 0) };
    }

    public List<AbstractCreature> AlivePlayers = new List<AbstractCreature>();

    public EntityID GetNewID() => new EntityID(-1, nextIssuedId++);
    public bool IsArenaSession => session is ArenaGameSession;
    public ArenaGameSession GetArenaGameSession => session as ArenaGameSession;
    public bool IsStorySession => session is StoryGameSession;

    /// <summary>
    /// Runs only a short tick of abstract AI, realized rooms, cameras and music, unlike the game's
    /// update, which also drives much more of the world.
    /// </summary>
    public void Update()
    {
        clock++;
        world.rainCycle.timer++;
        for (int i = 0; i < world.abstractRooms.Count; i++)
            for (int j = 0; j < world.abstractRooms[i].creatures.Count; j++) world.abstractRooms[i].creatures[j].abstractAI?.Update(1);
        for (int i = 0; i < world.abstractRooms.Count; i++) world.abstractRooms[i].realizedRoom?.Update();
        for (int i = 0; i < cameras.Length; i++) cameras[i].Update();
        manager.musicPlayer?.Update();
        if (world.rainCycle.timer == world.rainCycle.cycleLength) manager.musicPlayer?.RainRequestStopSong();
    }
}

public class GameSession
{
    public RainWorldGame game;
    public GameSession(RainWorldGame game) { this.game = game; }
}

public class StoryGameSession : GameSession
{
    public SaveState saveState = new SaveState();
    public StoryGameSession(RainWorldGame game) : base(game) { }
}

public class ArenaSitting
{
    public MultiplayerUnlocks multiplayerUnlocks = new MultiplayerUnlocks();
}

public class ArenaGameSession : GameSession
{
    public ArenaSitting arenaSitting = new ArenaSitting();
    public object chMeta;
    public int counter;
    public bool SpawnDefaultRoomItems = true;

    public ArenaGameSession(RainWorldGame game) : base(game) { }

    public void SpawnItem(Room room, PlacedObject placedObj) => HookEndpoint<On.ArenaGameSession.orig_SpawnItem>.Chain(this, room, placedObj);
    private void orig_SpawnItem(Room room, PlacedObject placedObj)
    {
        PlacedObject.MultiplayerItemData data = placedObj.data as PlacedObject.MultiplayerItemData;
        if (SpawnDefaultRoomItems && UnityEngine.Random.value <= data.chance)
            room.abstractRoom.AddEntity(new AbstractPhysicalObject(room.world, new AbstractPhysicalObject.AbstractObjectType(data.type.value), null, room.GetWorldCoordinate(placedObj.pos), game.GetNewID()));
    }
}

public class SandboxGameSession : ArenaGameSession
{
    public SandboxGameSession(RainWorldGame game) : base(game) { }

    public void SpawnEntity(ArenaBehaviors.SandboxEditor.PlacedIconData p) => HookEndpoint<On.SandboxGameSession.orig_SpawnEntity>.Chain(this, p);
    /// <summary>
    /// Spawns only items, into abstract room 0, and does nothing when itemType is null, unlike the
    /// game, which also spawns creatures from their icons.
    /// </summary>
    private void orig_SpawnEntity(ArenaBehaviors.SandboxEditor.PlacedIconData p)
    {
        WorldCoordinate pos = new WorldCoordinate(0, Mathf.FloorToInt(p.pos.x / 20f), Mathf.FloorToInt(p.pos.y / 20f), -1);
        if (p.data.itemType != null && game.world.GetAbstractRoom(0) is AbstractRoom r)
            r.AddEntity(AbstractConsumable.IsTypeConsumable(p.data.itemType) ? new AbstractConsumable(game.world, p.data.itemType, null, pos, p.ID, -1, -1, null) : new AbstractPhysicalObject(game.world, p.data.itemType, null, pos, p.ID));
    }
}

public class SaveState
{
    public HashSet<string> consumedItems = new HashSet<string>();

    public bool ItemConsumed(World world, bool karmaFlower, int originroom, int placedObjectIndex) => consumedItems.Contains(originroom + "." + placedObjectIndex);

    public static AbstractPhysicalObject AbstractPhysicalObjectFromString(World world, string objString) => HookEndpoint<On.SaveState.orig_AbstractPhysicalObjectFromString>.Chain(world, objString);
    /// <summary>
    /// Parses only plain and consumable objects with their two optional indices, unlike the game,
    /// which also reads type-specific fields for objects such as spears and pearls.
    /// </summary>
    private static AbstractPhysicalObject orig_AbstractPhysicalObjectFromString(World world, string objString)
    {
        string[] a = System.Text.RegularExpressions.Regex.Split(objString, "<oA>");
        AbstractPhysicalObject.AbstractObjectType type = new AbstractPhysicalObject.AbstractObjectType(a[1]);
        if (AbstractConsumable.IsTypeConsumable(type))
            return new AbstractConsumable(world, type, null, WorldCoordinate.FromString(a[2]), EntityID.FromString(a[0]), a.Length > 4 ? int.Parse(a[3]) : -1, a.Length > 4 ? int.Parse(a[4]) : -1, null);
        return new AbstractPhysicalObject(world, type, null, WorldCoordinate.FromString(a[2]), EntityID.FromString(a[0]));
    }
}

public static class SaveUtils
{
    public static string AppendUnrecognizedStringAttrs(string s, string sep, string[] attrs) => attrs == null || attrs.Length == 0 ? s : s + sep + string.Join(sep, attrs);

    public static string[] PopulateUnrecognizedStringAttrs(string[] array, int from)
    {
        if (array.Length <= from) return null;
        string[] r = new string[array.Length - from];
        Array.Copy(array, from, r, 0, r.Length);
        return r;
    }
}

public class SoundID : ExtEnum<SoundID>
{
    public SoundID(string value, bool register = false) : base(value, register) { }
    public static readonly SoundID None = new SoundID("None", true);
    public static readonly SoundID Slugcat_Bite_Dangle_Fruit = new SoundID("Slugcat_Bite_Dangle_Fruit", true);
    public static readonly SoundID Slugcat_Eat_Dangle_Fruit = new SoundID("Slugcat_Eat_Dangle_Fruit", true);
    public static readonly SoundID Slugcat_Throw_Rock = new SoundID("Slugcat_Throw_Rock", true);
    public static readonly SoundID Slugcat_Pick_Up_Rock = new SoundID("Slugcat_Pick_Up_Rock", true);
    public static readonly SoundID Rock_Hit_Creature = new SoundID("Rock_Hit_Creature", true);
    public static readonly SoundID Rock_Hit_Wall = new SoundID("Rock_Hit_Wall", true);
    public static readonly SoundID Vulture_Grub_Red_Blink = new SoundID("Vulture_Grub_Red_Blink", true);
    public static readonly SoundID Deaf_Sine_LOOP = new SoundID("Deaf_Sine_LOOP", true);
    public static readonly SoundID Gate_Water_Steam_LOOP = new SoundID("Gate_Water_Steam_LOOP", true);
    public static readonly SoundID Big_Spider_Spit = new SoundID("Big_Spider_Spit", true);
    public static readonly SoundID Bomb_Explode = new SoundID("Bomb_Explode", true);
    public static readonly SoundID Spear_Dislodged_From_Creature = new SoundID("Spear_Dislodged_From_Creature", true);
    public static readonly SoundID SS_AI_Marble_Hit_Floor = new SoundID("SS_AI_Marble_Hit_Floor", true);
    public static readonly SoundID Rock_Skidding_On_Ground_LOOP = new SoundID("Rock_Skidding_On_Ground_LOOP", true);
    public static readonly SoundID Rock_Through_Air_LOOP = new SoundID("Rock_Through_Air_LOOP", true);
    public static readonly SoundID Lizard_Voice_Pink_A = new SoundID("Lizard_Voice_Pink_A", true);
    public static readonly SoundID Lizard_Voice_Pink_B = new SoundID("Lizard_Voice_Pink_B", true);
    public static readonly SoundID Lizard_Voice_Pink_C = new SoundID("Lizard_Voice_Pink_C", true);
}

public class SoundLoader
{
    public bool[] workingTriggers = new bool[0];

    public void LoadSounds() => HookEndpoint<On.SoundLoader.orig_LoadSounds>.Chain(this);
    private void orig_LoadSounds()
    {
        // Every registered sound gets a trigger; the stand-in has no files, so all of them work.
        workingTriggers = new bool[SoundID.values.entries.Count];
        for (int i = 0; i < workingTriggers.Length; i++) workingTriggers[i] = true;
    }
}

public class SoundEmitter : UpdatableAndDeletable
{
    public float volume, pitch;
}

public class ChunkSoundEmitter : SoundEmitter
{
    public BodyChunk chunk;
    public ChunkSoundEmitter(BodyChunk chunk, float vol, float pitch) { this.chunk = chunk; volume = vol; this.pitch = pitch; }
}

public class RectSoundEmitter : SoundEmitter
{
    public FloatRect rect;
    public RectSoundEmitter(FloatRect rect, float vol, float pitch) { this.rect = rect; volume = vol; this.pitch = pitch; }
}

public class ChunkDynamicSoundLoop
{
    public BodyChunk chunk;
    public SoundID sound = SoundID.None;
    public float Volume = 1f, Pitch = 1f;
    public ChunkDynamicSoundLoop(BodyChunk chunk) { this.chunk = chunk; }
    /// <summary>
    /// Empty in this stub, unlike the game's loop, which updates and plays its sound here.
    /// </summary>
    public void Update() { }
}

public class PositionedSoundEmitter : SoundEmitter
{
    public Vector2 pos;
    public PositionedSoundEmitter(Vector2 pos, float vol, float pitch) { this.pos = pos; volume = vol; this.pitch = pitch; }
}
