/*
 * BepInEx plugin entry that wires the mod into game lifecycle hooks when enabled. PostModsInit
 * reloads the fogghorn room list every time it runs, and adds creature symbol and lizard
 * relationship hooks only once. OnModsInit loads two sprite atlases if they are missing, and
 * UnloadResources unloads them again. OnModsDisabled, when this mod's id is in the list, removes
 * its sandbox unlocks and unregisters its enum values. OnDisable clears the static logger and room
 * set and disposes item static state.
 */
using BepInEx;
using BepInEx.Logging;
using ShroudedAssembly.Creatures;
using System;
using System.Collections.Generic;
using System.Security.Permissions;
using System.IO;
using System.Text;

// Allows access to private members
#pragma warning disable CS0618
[assembly: SecurityPermission(SecurityAction.RequestMinimum, SkipVerification = true)]
#pragma warning disable CS0618
// Disable Warnings for modders
#pragma warning disable CS0169
#pragma warning disable CS0414
#pragma warning disable IDE1006

namespace ShroudedAssembly;

[BepInPlugin("com.rainworldgame.shroudedassembly.plugin", "Shrouded Assembly Mod Extensions", "2.0.2")]
[BepInDependency("io.github.dual.fisobs", BepInDependency.DependencyFlags.HardDependency)]
[BepInDependency("com.rainworldgame.lizardcustomizer.plugin", BepInDependency.DependencyFlags.SoftDependency)]
internal sealed class ShroudedAssemblyModBase : BaseUnityPlugin
{
    /// <summary>
    /// Guards the creature hooks, so repeated PostModsInit calls do not add the same handlers
    /// again.
    /// </summary>
    private static bool s_init;
    internal static ManualLogSource? s_logger;
    /// <summary>
    /// Null until the first PostModsInit and again after OnDisable. Readers must handle that.
    /// </summary>
    internal static HashSet<string>? s_fogghornRooms;

    public void OnEnable()
    {
        s_logger = Logger;

        On.RainWorld.PostModsInit += delegate(On.RainWorld.orig_PostModsInit orig, RainWorld self)
        {
            orig(self);
            HashSet<string> rooms = new HashSet<string>();
            // Each line is one room name, and duplicate lines collapse. The set is rebuilt from
            // the file and swapped in whole on every PostModsInit.
            foreach (string line in File.ReadAllLines(AssetManager.ResolveFilePath(Path.Combine("text", "fogghornRooms.txt")), Encoding.UTF8))
                rooms.Add(line);
            s_fogghornRooms = rooms;
            
            if (!s_init)
            {
                On.CreatureSymbol.ColorOfCreature += MaracaHooks.On_CreatureSymbol_ColorOfCreature;
                On.CreatureSymbol.SymbolDataFromCreature += MaracaHooks.On_CreatureSymbol_SymbolDataFromCreature;
                On.LizardAI.IUseARelationshipTracker_UpdateDynamicRelationship += HookManager.On_LizardAI_IUseARelationshipTracker_UpdateDynamicRelationship;
                s_init = true;
            }
            
        };
        
        On.RainWorld.OnModsInit += delegate(On.RainWorld.orig_OnModsInit orig, RainWorld self)
        {
            orig(self);
            
            // The DoesContainAtlas checks keep a second OnModsInit from loading the same atlas
            // twice.
            if (!Futile.atlasManager.DoesContainAtlas("shroudedassemblyspr"))
            {
                Futile.atlasManager.LoadAtlas("atlases/shroudedassemblyspr");
            }
            
            if (!Futile.atlasManager.DoesContainAtlas("FULCHBESTPLAYEDONXBOX"))
            {
                Futile.atlasManager.ActuallyLoadAtlasOrImage("FULCHBESTPLAYEDONXBOX", "atlases/FULCHBESTPLAYEDONXBOX" + Futile.resourceSuffix, "");
            }

            // Reading this field makes MultiplayerItemType's static initializer run here,
            // registering its enum values during OnModsInit.
            var _ = Items.MultiplayerItemType.PureCrystal;
        };
        
        On.RainWorld.UnloadResources += delegate(On.RainWorld.orig_UnloadResources orig, RainWorld self)
        {
            orig(self);

            if (Futile.atlasManager.DoesContainAtlas("shroudedassemblyspr"))
            {
                Futile.atlasManager.UnloadAtlas("shroudedassemblyspr");
            }
            
            if (Futile.atlasManager.DoesContainAtlas("FULCHBESTPLAYEDONXBOX"))
            {
                Futile.atlasManager.UnloadAtlas("FULCHBESTPLAYEDONXBOX");
            }
        };
        
        HookManager.Apply();
        Items.HookManager.Apply();

        On.RainWorld.OnModsDisabled += (orig, self, newlyDisabledMods) =>
        {
            orig(self, newlyDisabledMods);

            // Only the first entry matching this mod's id is acted on. The loop breaks after
            // handling it.
            for (int i = 0; i < newlyDisabledMods.Length; i++)
            {
                if(newlyDisabledMods[i].id == "com.rainworldgame.shroudedassembly.plugin")
                {
                    // Unlocks are removed while the id fields still hold values. UnregisterValues
                    // below sets them to null.
                    if(MultiplayerUnlocks.CreatureUnlockList.Contains(SandboxUnlockID.MaracaSpider))
                        MultiplayerUnlocks.CreatureUnlockList.Remove(SandboxUnlockID.MaracaSpider);
                    if(MultiplayerUnlocks.CreatureUnlockList.Contains(SandboxUnlockID.Gecko))
                        MultiplayerUnlocks.CreatureUnlockList.Remove(SandboxUnlockID.Gecko);
                    if(MultiplayerUnlocks.CreatureUnlockList.Contains(SandboxUnlockID.BabyCroaker))
                        MultiplayerUnlocks.CreatureUnlockList.Remove(SandboxUnlockID.BabyCroaker);
                    if(MultiplayerUnlocks.ItemUnlockList.Contains(Items.SandboxUnlockID.PureCrystal))
                        MultiplayerUnlocks.ItemUnlockList.Remove(Items.SandboxUnlockID.PureCrystal);
                    if(MultiplayerUnlocks.ItemUnlockList.Contains(Items.SandboxUnlockID.RockFruit))
                        MultiplayerUnlocks.ItemUnlockList.Remove(Items.SandboxUnlockID.RockFruit);
                    // Unqualified names here are not in the Items namespace, so SandboxUnlockID
                    // and Items.SandboxUnlockID are separate classes and both are cleared.
                    CreatureTemplateType.UnregisterValues();
                    SandboxUnlockID.UnregisterValues();
                    LizardBehavior.UnregisterValues();
                    AbstractObjectType.UnregisterValues();
                    NewSoundID.UnregisterValues();
                    Items.AbstractObjectType.UnregisterValues();
                    Items.MiscItemType.UnregisterValues();
                    Items.PlacedObjectType.UnregisterValues();
                    Items.SandboxUnlockID.UnregisterValues();
                    Items.DataPearlType.UnregisterValues();
                    Items.ConversationID.UnregisterValues();
                    break;
                }
            }
        };
    }

    /// <summary>
    /// Clears the logger and room set, so code reading them sees null, and disposes the items'
    /// static state.
    /// </summary>
    public void OnDisable()
    {
        s_logger = null;
        s_fogghornRooms = null;
        Items.HookManager.DisposeStatic();
    }
}
