/*
 * ConsumableFisob is the base for custom item types that Fisobs hands to three registries:
 * ConsumableFisobRegistry, PropertyRegistry and SandboxRegistry. ConsumableFisobRegistry collects
 * each fisob by its object type in Process. Initialize then hooks the game's lookups for
 * consumability, realization, item icon color, sprite and data, and sandbox spawning. Each hook
 * answers from the matching fisob and passes any other type to the original method. Resources load
 * once, on the first OnModsInit the hook sees.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Fisobs.Core;
using Fisobs.Properties;
using Fisobs.Sandbox;
using MonoMod.RuntimeDetour;
using UnityEngine;
using static Fisobs.Sandbox.Hooks;

namespace ShroudedAssembly.Items;

/// <summary>
/// Represents a consumable physobject type.
/// </summary>
public abstract class ConsumableFisob : IContent, IPropertyHandler, ISandboxHandler
{
    /// <summary>
    /// The payload creation method.
    /// </summary>
    public abstract PhysicalObject CreateRealizedObject(AbstractPhysicalObject aObj);

    /// <summary>
    /// Both handler interfaces report the same enum value given to the constructor, so property and
    /// sandbox entries are keyed on it.
    /// </summary>
    PhysobType IPropertyHandler.Type => Type;
    PhysobType ISandboxHandler.Type => Type;

    /// <summary>
    /// Unlocks added through RegisterUnlock reach the sandbox registry through this list.
    /// </summary>
    IList<SandboxUnlock> ISandboxHandler.SandboxUnlocks => _sandboxUnlocks;
    private readonly List<SandboxUnlock> _sandboxUnlocks = new List<SandboxUnlock>();

    /// <summary>
    /// A unique AbstractObjectType enum value.
    /// </summary>
    public AbstractPhysicalObject.AbstractObjectType Type { get; }

    /// <summary>
    /// Whether the item is treated as a consumable, affecting for example its hunger / karma gains.
    /// </summary>
    public virtual bool IsConsumable => true;

    /// <summary>
    /// The object's icon.
    /// </summary>
    public Icon Icon { get; set; } = new DefaultIcon();

    /// <summary>
    /// The object's performance cost in the Sandbox mode.
    /// </summary>
    public SandboxPerformanceCost SandboxPerformanceCost { get; set; } = new(linear: 0.2f, exponential: 0f);

    /// <summary>
    /// Creates a new instance of <see cref="ConsumableFisob"/>.
    /// </summary>
    protected ConsumableFisob(AbstractPhysicalObject.AbstractObjectType type)
    {
        // An Index of zero or less is rejected. The exception is written to both the Unity log and
        // the console before it is thrown, so the type name and bad index are recorded even if the
        // throw is caught.
        if (type.Index <= 0)
        {
            ArgumentException exception = new($"The {GetType().Name} fisob's enum value ({type.Index}) was invalid.", nameof(type));
            Debug.LogException(exception);
            Console.WriteLine(exception);
            throw exception;
        }

        Type = type;
    }

    /// <summary>
    /// Creates a new instance of <see cref="ItemProperties"/> for the given physical object.
    /// </summary>
    public virtual ItemProperties? Properties(PhysicalObject forObject) => null;

    /// <summary>
    /// Loads any resources, such as a item's sprites, for the fisob.
    /// </summary>
    public virtual void LoadResources(RainWorld rainWorld)
    {

    }

    /// <summary>
    /// Parent defaults to null and data to 0. Each call appends a new entry, so registering the
    /// same id twice adds two unlocks.
    /// </summary>
    public void RegisterUnlock(MultiplayerUnlocks.SandboxUnlockID type, MultiplayerUnlocks.SandboxUnlockID? parent = null, int data = 0)
    {
        _sandboxUnlocks.Add(new SandboxUnlock(type, parent, data));
    }

    /// <summary>
    /// Fisobs passes this entry to each yielded registry's Process. This is how the consumable
    /// registry learns about the fisob.
    /// </summary>
    IEnumerable<Registry> IContent.Registries()
    {
        yield return ConsumableFisobRegistry.StaticInstance;
        yield return PropertyRegistry.Instance;
        yield return SandboxRegistry.Instance;
    }

    /// <summary>
    /// No entity is parsed from sandbox data for any unlock. Spawning for these types is routed to
    /// the game's own spawn by On_SandboxRegistry_SpawnEntity.
    /// </summary>
    AbstractWorldEntity? ISandboxHandler.ParseFromSandbox(World world, EntitySaveData data, SandboxUnlock unlock)
    {
        return null;
    }
}

public sealed class ConsumableFisobRegistry : Registry
{
    /// <summary>
    /// Makes LoadResources run only on the first OnModsInit call, even if the game raises that
    /// event again.
    /// </summary>
    private bool _init;
    /// <summary>
    /// Keyed by object type. A later fisob with the same type replaces the earlier one.
    /// </summary>
    private readonly Dictionary<AbstractPhysicalObject.AbstractObjectType, ConsumableFisob> _fisobs = new();
    
    /// <summary>
    /// One shared instance, yielded by every ConsumableFisob's Registries. All fisobs therefore
    /// land in the same dictionary.
    /// </summary>
    public static ConsumableFisobRegistry StaticInstance { get; } = new ConsumableFisobRegistry();
    private ConsumableFisobRegistry()
    {
        
    }

    protected override void Process(IContent entry)
    {
        if (entry is ConsumableFisob fisob)
        {
            _fisobs[fisob.Type] = fisob;
        }
    }
    
    /// <summary>
    /// Runs after entries have been processed. The hooks look types up in _fisobs on each call, so
    /// the dictionary is read at call time, not when the hook is added.
    /// </summary>
    protected override void Initialize()
    {
        On.AbstractConsumable.IsTypeConsumable += On_AbstractConsumable_IsTypeConsumable;
        On.AbstractPhysicalObject.Realize += On_AbstractPhysicalObject_Realize;
        On.ItemSymbol.ColorForItem += On_ItemSymbol_ColorForItem;
        On.ItemSymbol.SpriteNameForItem += On_ItemSymbol_SpriteNameForItem;
        On.ItemSymbol.SymbolDataFromItem += On_ItemSymbol_SymbolDataFromItem;
        // The reflection Hook below wraps Fisobs' own SandboxRegistry.SpawnEntity method and binds
        // this instance as its target, so the detour runs ahead of the Fisobs sandbox code.
        On.RainWorld.OnModsInit += On_RainWorld_OnModsInit;
        
        // Prepend handling of sandbox mode to existing IL hook
        _ = new Hook(
            typeof(SandboxRegistry).GetMethod("SpawnEntity", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static)!,
            typeof(ConsumableFisobRegistry).GetMethod("On_SandboxRegistry_SpawnEntity", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static)!,
            this);
    }

    void On_RainWorld_OnModsInit(On.RainWorld.orig_OnModsInit orig, RainWorld self)
    {
        // The original runs first, so the game's own initialization has finished before any fisob
        // loads sprites.
        orig(self);

        if (_init)
            return;

        _init = true;

        foreach (ConsumableFisob fisob in _fisobs.Values)
        {
            fisob.LoadResources(self);
        }
    }

    bool On_AbstractConsumable_IsTypeConsumable(On.AbstractConsumable.orig_IsTypeConsumable orig, AbstractPhysicalObject.AbstractObjectType type)
    {
        // A registered type whose IsConsumable is false does not force false. It falls through to
        // orig, so the game's answer decides.
        return (_fisobs.TryGetValue(type, out var f) && f.IsConsumable) || orig(type);
    }

    void On_AbstractPhysicalObject_Realize(On.AbstractPhysicalObject.orig_Realize orig, AbstractPhysicalObject self)
    {
        // The game realizes first. Only if it left realizedObject null, and the type is
        // registered, does the fisob build the object. A realization already made by the game is
        // kept.
        orig(self);

        if (self.realizedObject == null && _fisobs.TryGetValue(self.type, out var fisob))
        {
            self.realizedObject = fisob.CreateRealizedObject(self);
        }
    }

    IconSymbol.IconSymbolData? On_ItemSymbol_SymbolDataFromItem(On.ItemSymbol.orig_SymbolDataFromItem orig, AbstractPhysicalObject item)
    {
        // The icon's Data for this item becomes the symbol's int data. ColorForItem and
        // SpriteNameForItem later receive that same value as intData.
        if (_fisobs.TryGetValue(item.type, out var fisob))
        {
            // CreatureTemplate.Type can be fixed later if a use arises.
            return new IconSymbol.IconSymbolData(CreatureTemplate.Type.StandardGroundCreature, item.type, fisob.Icon.Data(item));
        }

        return orig(item);
    }

    Color On_ItemSymbol_ColorForItem(On.ItemSymbol.orig_ColorForItem orig, AbstractPhysicalObject.AbstractObjectType itemType, int intData)
    {
        if (_fisobs.TryGetValue(itemType, out var fisob))
        {
            // For BigGoldenPearlFisob this is the color given to SimpleIcon in its constructor.
            return fisob.Icon.SpriteColor(intData);
        }

        return orig(itemType, intData);
    }

    string On_ItemSymbol_SpriteNameForItem(On.ItemSymbol.orig_SpriteNameForItem orig, AbstractPhysicalObject.AbstractObjectType itemType, int intData)
    {
        if (_fisobs.TryGetValue(itemType, out var fisob))
        {
            return fisob.Icon.SpriteName(intData);
        }

        return orig(itemType, intData);
    }

    void On_SandboxRegistry_SpawnEntity(
        // the Fisobs registry's own SpawnEntity hook
        Action<SandboxRegistry, On.SandboxGameSession.orig_SpawnEntity, SandboxGameSession, ArenaBehaviors.SandboxEditor.PlacedIconData> origRegistrySpawn,
        SandboxRegistry registry,

        // the game's SpawnEntity
        On.SandboxGameSession.orig_SpawnEntity orig,
        SandboxGameSession self,
        ArenaBehaviors.SandboxEditor.PlacedIconData p)
    {
        // Registered consumable types skip the Fisobs sandbox logic and go straight to the game's
        // SpawnEntity. Every other item goes through the Fisobs hook unchanged.
        if (_fisobs.TryGetValue(p.data.itemType, out _))
        {
            orig(self, p);
            return;
        }
    
        origRegistrySpawn(registry, orig, self, p);
    }
}
