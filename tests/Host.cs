using BepInEx;

/// <summary>The host's part for the tests: the plug-in is loaded once, the way BepInEx loads it.</summary>
public static class Host
{
    static BaseUnityPlugin s_plugin;

    public static BaseUnityPlugin Enable() => s_plugin ??= Chainloader.LoadPlugin(typeof(ShroudedAssembly.Creatures.GeckoAI).Assembly);
}
