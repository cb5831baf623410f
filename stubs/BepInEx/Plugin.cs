// Stand-in for BepInEx: BaseUnityPlugin, the BepInPlugin/BepInDependency attributes and a small Chainloader
using System;
using System.Linq;
using System.Reflection;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        /// <summary>
        /// Set only here by Chainloader; in BepInEx the plug-in's constructor makes it from the
        /// BepInPlugin name.
        /// </summary>
        internal ManualLogSource logger;
        protected ManualLogSource Logger => logger;
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public string GUID { get; }
        public string Name { get; }
        public string Version { get; }
        public BepInPlugin(string GUID, string Name, string Version) { this.GUID = GUID; this.Name = Name; this.Version = Version; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInDependency : Attribute
    {
        public enum DependencyFlags { HardDependency = 1, SoftDependency = 2 }
        public string DependencyGUID { get; }
        public DependencyFlags Flags { get; }
        public BepInDependency(string DependencyGUID, DependencyFlags Flags = DependencyFlags.HardDependency) { this.DependencyGUID = DependencyGUID; this.Flags = Flags; }
    }

    // Loads a plug-in the way the host does: create it, give it its logger, enable it; unloading disables it.
    public static class Chainloader
    {
        public static BaseUnityPlugin LoadPlugin(Assembly assembly)
        {
            Type type = assembly.GetTypes().FirstOrDefault(t => typeof(BaseUnityPlugin).IsAssignableFrom(t) && !t.IsAbstract && t.GetCustomAttribute<BepInPlugin>() != null)
                ?? throw new InvalidOperationException("No [BepInPlugin] BaseUnityPlugin in " + assembly.GetName().Name);
            // Built with Activator and sent only OnEnable; BepInEx adds the plug-in as a Unity
            // component, so Awake also runs.
            var plugin = (BaseUnityPlugin)Activator.CreateInstance(type, nonPublic: true);
            plugin.logger = new ManualLogSource(type.GetCustomAttribute<BepInPlugin>().Name);
            Call(plugin, "OnEnable");
            return plugin;
        }

        public static void UnloadPlugin(BaseUnityPlugin plugin) => Call(plugin, "OnDisable");

        static void Call(BaseUnityPlugin plugin, string name)
        {
            for (Type t = plugin.GetType(); t != null; t = t.BaseType)
            {
                var m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null) { m.Invoke(plugin, null); return; }
            }
        }
    }
}
