using System;
using System.IO;
using BepInEx;
using RWCustom;
using ShroudedAssembly.Host;

/// <summary>
/// The plug-in loaded once, as BepInEx loads it, and the game started with the mod folder by the
/// start's own code; each test builds its own room.
/// </summary>
public static class TestGame
{
    static RainWorld s_rainWorld;

    /// <summary>What the plug-in and the hook machinery wrote while the plug-in was enabled.</summary>
    public static string EnableLog;
    public static BaseUnityPlugin Plugin;
    public static ModManager.Mod Mod;

    public static RainWorld Start()
    {
        if (s_rainWorld != null) return s_rainWorld;
        TextWriter stdout = Console.Out, stderr = Console.Error;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        Console.SetError(log);
        try { Plugin = Chainloader.LoadPlugin(typeof(ShroudedAssembly.Creatures.GeckoAI).Assembly); }
        finally { Console.SetOut(stdout); Console.SetError(stderr); }
        EnableLog = log.ToString();
        Mod = GameHost.ModEntry(GameHost.FindModFolder());
        return s_rainWorld = GameHost.StartGame(Mod);
    }

    public static Room Room(string name = "SU_A01", Action<Room> beforeLoad = null) => GameHost.BuildRoom(Start(), name, beforeLoad: beforeLoad);

    public static T Spawn<T>(Room room, CreatureTemplate.Type type, int x, int y = 3) where T : Creature =>
        (T)GameHost.SpawnCreature(room, type, new IntVector2(x, y)).realizedCreature;

    public static T Spawn<T>(Room room, AbstractPhysicalObject.AbstractObjectType type, int x, int y = 3) where T : PhysicalObject =>
        (T)GameHost.SpawnItem(room, type, new IntVector2(x, y)).realizedObject;
}
