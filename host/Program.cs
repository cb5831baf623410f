using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using BepInEx;
using RWCustom;
using UnityEngine;

namespace ShroudedAssembly.Host;

/// <summary>
/// The start: does the host's part and no more. It loads the plug-in as BepInEx does, runs the
/// game's mod initialisation with the mod folder, builds one small room, spawns every creature
/// and item type the plug-in registers, runs the room and prints its objects, then disables the mod.
/// </summary>
public static class GameHost
{
    /// <summary>The mod folder: the nearest "mod" folder with a modinfo.json above the program.</summary>
    public static string FindModFolder()
    {
        for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
            if (File.Exists(Path.Combine(d.FullName, "mod", "modinfo.json"))) return Path.Combine(d.FullName, "mod");
        throw new DirectoryNotFoundException("No mod/modinfo.json above " + AppContext.BaseDirectory);
    }

    /// <summary>The mod's entry as the game lists it, read from its modinfo.json.</summary>
    public static ModManager.Mod ModEntry(string modFolder)
    {
        string info = File.ReadAllText(Path.Combine(modFolder, "modinfo.json"));
        return new ModManager.Mod { id = Regex.Match(info, "\"id\"\\s*:\\s*\"([^\"]+)\"").Groups[1].Value, path = modFolder };
    }

    /// <summary>The game's start with the mod active: mods init, post-mods init and the static world.</summary>
    public static RainWorld StartGame(ModManager.Mod mod)
    {
        if (!ModManager.ActiveMods.Exists(m => m.id == mod.id)) ModManager.ActiveMods.Add(mod);
        RainWorld rainWorld = new RainWorld();
        new ProcessManager(rainWorld) { currentMainLoop = new ProcessManager.MainLoopProcess(ProcessManager.ProcessID.Game) };
        rainWorld.OnModsInit();
        rainWorld.PostModsInit();
        StaticWorld.InitStaticWorld();
        return rainWorld;
    }

    /// <summary>A story game with one room: solid walls round it and a two-tile floor; <paramref name="beforeLoad"/> fills its settings.</summary>
    public static Room BuildRoom(RainWorld rainWorld, string name, int width = 48, int height = 30, Action<Room> beforeLoad = null)
    {
        RainWorldGame game = new RainWorldGame(rainWorld.processManager);
        game.world = new World(game, false);
        game.session = new StoryGameSession(game);
        game.soundLoader.LoadSounds();
        AbstractRoom abstractRoom = new AbstractRoom(name, 0, game.world);
        game.world.abstractRooms.Add(abstractRoom);
        Room room = new Room(game, game.world, abstractRoom, width, height);
        for (int x = 0; x < width; x++)
            for (int y = 0; y < height; y++)
                room.Tiles[x, y].Solid = y < 2 || y == height - 1 || x == 0 || x == width - 1;
        game.cameras[0].MoveCamera(room);
        beforeLoad?.Invoke(room);
        room.Loaded();
        return room;
    }

    public static AbstractCreature SpawnCreature(Room room, CreatureTemplate.Type type, IntVector2 tile)
    {
        AbstractCreature creature = new AbstractCreature(room.world, StaticWorld.GetCreatureTemplate(type), null, room.GetWorldCoordinate(tile), room.game.GetNewID());
        room.abstractRoom.AddEntity(creature);
        return creature;
    }

    /// <summary>An item made the way a save restores it, so each type gets its own abstract kind.</summary>
    public static AbstractPhysicalObject SpawnItem(Room room, AbstractPhysicalObject.AbstractObjectType type, IntVector2 tile)
    {
        AbstractPhysicalObject item = SaveState.AbstractPhysicalObjectFromString(room.world, string.Join("<oA>", room.game.GetNewID(), type, room.GetWorldCoordinate(tile), -1, -1));
        room.abstractRoom.AddEntity(item);
        return item;
    }

    public static void Main()
    {
        string modFolder = FindModFolder();
        ModManager.Mod mod = ModEntry(modFolder);
        // The game's own types register as soon as their classes are touched, ahead of any mod.
        _ = CreatureTemplate.Type.Slugcat;
        _ = AbstractPhysicalObject.AbstractObjectType.Rock;
        List<string> creaturesBefore = new List<string>(CreatureTemplate.Type.values.entries);
        List<string> itemsBefore = new List<string>(AbstractPhysicalObject.AbstractObjectType.values.entries);

        BaseUnityPlugin plugin = Chainloader.LoadPlugin(Assembly.LoadFrom(Path.Combine(modFolder, "plugins", "ShroudedAssembly.dll")));
        Console.WriteLine($"enabled {plugin.GetType().Name} from {mod.path}");
        RainWorld rainWorld = StartGame(mod);
        Console.WriteLine($"mods init: atlases shroudedassemblyspr {Futile.atlasManager.DoesContainAtlas("shroudedassemblyspr")}, FULCHBESTPLAYEDONXBOX {Futile.atlasManager.DoesContainAtlas("FULCHBESTPLAYEDONXBOX")}");

        Room room = BuildRoom(rainWorld, "FO_A01");
        int x = 4;
        foreach (string t in CreatureTemplate.Type.values.entries.Except(creaturesBefore).ToList())
            SpawnCreature(room, new CreatureTemplate.Type(t), new IntVector2(x += 5, 3));
        // A mod type registers when the plug-in first touches it, so realizing items can register more.
        for (List<string> fresh; (fresh = AbstractPhysicalObject.AbstractObjectType.values.entries.Except(itemsBefore).ToList()).Count > 0; itemsBefore.AddRange(fresh))
            foreach (string t in fresh) SpawnItem(room, new AbstractPhysicalObject.AbstractObjectType(t), new IntVector2(x += 3, 3));

        for (int frame = 0; frame < 300; frame++) room.game.Update();

        foreach (PhysicalObject o in room.updateList.OfType<PhysicalObject>())
            Console.WriteLine($"{o.abstractPhysicalObject.type,-14} {(o.abstractPhysicalObject as AbstractCreature)?.creatureTemplate.name ?? "",-14} {o.GetType().Name,-22} at ({o.firstChunk.pos.x:0.0}, {o.firstChunk.pos.y:0.0})");

        rainWorld.UnloadResources();
        Console.WriteLine($"unload resources: atlases left {Futile.atlasManager.DoesContainAtlas("shroudedassemblyspr") || Futile.atlasManager.DoesContainAtlas("FULCHBESTPLAYEDONXBOX")}");
        rainWorld.OnModsDisabled(new[] { mod });
        Chainloader.UnloadPlugin(plugin);
        Console.WriteLine("mod disabled");
    }
}
