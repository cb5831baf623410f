/*
 * Declares the mod's extensible enum values, grouped by the game enum they extend. The second
 * constructor argument is true, so each value is created and registered by its class's static
 * initializer, at the latest on first access to the class. Each group's UnregisterValues
 * unregisters its values and sets the fields to null. AllowNull marks the fields because of that
 * null state. ShroudedAssemblyModBase calls every UnregisterValues when this mod is disabled.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace ShroudedAssembly.Items;

/// <summary>
/// Sandbox unlock ids for the two items. The disable handler removes them from
/// MultiplayerUnlocks.ItemUnlockList before unregistering them, while they are still non-null.
/// </summary>
public static class SandboxUnlockID
{
    [AllowNull] public static MultiplayerUnlocks.SandboxUnlockID PureCrystal = new MultiplayerUnlocks.SandboxUnlockID(nameof(PureCrystal), true);
    [AllowNull] public static MultiplayerUnlocks.SandboxUnlockID RockFruit = new MultiplayerUnlocks.SandboxUnlockID(nameof(RockFruit), true);

    /// <summary>
    /// The null checks make repeated calls harmless: a second call finds every field null and does
    /// nothing.
    /// </summary>
    public static void UnregisterValues()
    {
        if (PureCrystal is not null) { PureCrystal.Unregister(); PureCrystal = null; }
        if (RockFruit is not null) { RockFruit.Unregister(); RockFruit = null; }
    }
}

/// <summary>
/// Placed object types. Unregistering follows a different order from the declarations, but each of
/// the eight fields is unregistered and cleared exactly once.
/// </summary>
public static class PlacedObjectType
{
    [AllowNull] public static PlacedObject.Type PureCrystalPlant = new PlacedObject.Type(nameof(PureCrystalPlant), true);
    [AllowNull] public static PlacedObject.Type RockFruit = new PlacedObject.Type(nameof(RockFruit), true);
    [AllowNull] public static PlacedObject.Type BigGoldenPearl = new PlacedObject.Type(nameof(BigGoldenPearl), true);
    [AllowNull] public static PlacedObject.Type UpstreamWater = new PlacedObject.Type(nameof(UpstreamWater), true);
    [AllowNull] public static PlacedObject.Type RandomizedShelterSpawnLocation = new PlacedObject.Type(nameof(RandomizedShelterSpawnLocation), true);
    [AllowNull] public static PlacedObject.Type NonZapCoilHeatingCoil = new PlacedObject.Type(nameof(NonZapCoilHeatingCoil), true);
    [AllowNull] public static PlacedObject.Type WaveCoilController = new PlacedObject.Type(nameof(WaveCoilController), true);
    [AllowNull] public static PlacedObject.Type HeatArea = new PlacedObject.Type(nameof(HeatArea), true);

    public static void UnregisterValues()
    {
        if (PureCrystalPlant is not null) { PureCrystalPlant.Unregister(); PureCrystalPlant = null; }
        if (RockFruit is not null) { RockFruit.Unregister(); RockFruit = null; }
        if (RandomizedShelterSpawnLocation is not null) { RandomizedShelterSpawnLocation.Unregister(); RandomizedShelterSpawnLocation = null; }
        if (NonZapCoilHeatingCoil is not null) { NonZapCoilHeatingCoil.Unregister(); NonZapCoilHeatingCoil = null; }
        if (UpstreamWater is not null) { UpstreamWater.Unregister(); UpstreamWater = null; }
        if (WaveCoilController is not null) { WaveCoilController.Unregister(); WaveCoilController = null; }
        if (HeatArea is not null) { HeatArea.Unregister(); HeatArea = null; }
        if (BigGoldenPearl is not null) { BigGoldenPearl.Unregister(); BigGoldenPearl = null; }
    }
}

/// <summary>
/// A single data pearl type, cleared the same way as the other groups.
/// </summary>
public static class DataPearlType
{
    [AllowNull] public static DataPearl.AbstractDataPearl.DataPearlType BigGoldenPearl = new DataPearl.AbstractDataPearl.DataPearlType(nameof(BigGoldenPearl), true);
    
    public static void UnregisterValues()
    {
        if (BigGoldenPearl is not null) { BigGoldenPearl.Unregister(); BigGoldenPearl = null; }
    }
}

/// <summary>
/// The conversation id is registered as soon as this class is initialized and cleared by its
/// UnregisterValues.
/// </summary>
public static class ConversationID
{
    [AllowNull] public static Conversation.ID Moon_BigGoldenPearl = new Conversation.ID(nameof(Moon_BigGoldenPearl), true);
    
    public static void UnregisterValues()
    {
        if (Moon_BigGoldenPearl is not null) { Moon_BigGoldenPearl.Unregister(); Moon_BigGoldenPearl = null; }
    }
}

/// <summary>
/// Object types. BigGoldenPearl is the value passed to BigGoldenPearlFisob. ConsumableFisob's
/// constructor throws if a value's Index is zero or less, so a value must be registered before any
/// fisob is constructed with it.
/// </summary>
public static class AbstractObjectType
{
    [AllowNull] public static AbstractPhysicalObject.AbstractObjectType PureCrystal = new AbstractPhysicalObject.AbstractObjectType(nameof(PureCrystal), true);
    [AllowNull] public static AbstractPhysicalObject.AbstractObjectType RockFruit = new AbstractPhysicalObject.AbstractObjectType(nameof(RockFruit), true);
    [AllowNull] public static AbstractPhysicalObject.AbstractObjectType BigGoldenPearl = new AbstractPhysicalObject.AbstractObjectType(nameof(BigGoldenPearl), true);

    public static void UnregisterValues()
    {
        if (PureCrystal is not null){ PureCrystal.Unregister(); PureCrystal = null; }
        if (RockFruit is not null){ RockFruit.Unregister(); RockFruit = null; }
        if (BigGoldenPearl is not null){ BigGoldenPearl.Unregister(); BigGoldenPearl = null; }
    }
}

/// <summary>
/// Multiplayer item types. OnModsInit reads PureCrystal, so this class's initializer registers both
/// values at that point.
/// </summary>
public static class MultiplayerItemType
{
    [AllowNull] public static PlacedObject.MultiplayerItemData.Type PureCrystal = new PlacedObject.MultiplayerItemData.Type(nameof(PureCrystal), true);
    [AllowNull] public static PlacedObject.MultiplayerItemData.Type RockFruit = new PlacedObject.MultiplayerItemData.Type(nameof(RockFruit), true);

    public static void UnregisterValues()
    {
        if (PureCrystal is not null){ PureCrystal.Unregister(); PureCrystal = null; }
        if (RockFruit is not null){ RockFruit.Unregister(); RockFruit = null; }
    }
}

/// <summary>
/// Misc item types from SLOracleBehaviorHasMark, for PureCrystal and RockFruit.
/// </summary>
public static class MiscItemType
{
    [AllowNull] public static SLOracleBehaviorHasMark.MiscItemType PureCrystal = new SLOracleBehaviorHasMark.MiscItemType(nameof(PureCrystal), true);
    [AllowNull] public static SLOracleBehaviorHasMark.MiscItemType RockFruit = new SLOracleBehaviorHasMark.MiscItemType(nameof(RockFruit), true);

    public static void UnregisterValues()
    {
        if (PureCrystal is not null){ PureCrystal.Unregister(); PureCrystal = null; }
        if (RockFruit is not null){ RockFruit.Unregister(); RockFruit = null; }
    }
}
