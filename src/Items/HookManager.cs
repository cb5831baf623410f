/*
 * Hooks the base game so the mod's items, placed objects, HUD effects and music work inside it.
 * Apply subscribes every On and IL handler and registers three Fisobs item definitions, and
 * DisposeStatic later releases the static state kept here and by the item classes. Placed objects
 * pass through three hooks in turn: GenerateEmptyData gives each custom type its data object, the
 * dev-tools hooks let it be placed, edited and listed under a category, and Room.Loaded turns
 * active placements into room objects or abstract items. Other hooks make the BigGoldenPearl
 * object type act like a data pearl for saves, scavengers, the token cache, impact and update
 * sounds, and oracle conversations, teach drop bugs and the oracle about the two fruits, and drive
 * per-player HUD effects and Fogghorn music from Player.Update.
 */
using Fisobs.Core;
using Fisobs.Sandbox;
using Menu.Remix.MixedUI;
using MonoMod.Cil;
using Mono.Cecil.Cil;
using RWCustom;
using ShroudedAssembly.Utils;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Globalization;
using UnityEngine;
using System.Reflection;
using Random = UnityEngine.Random;

namespace ShroudedAssembly.Items;

internal static class HookManager
{
    /// <summary>
    /// Keyed weakly by Player, so an entry does not keep a player alive. On_Player_Update adds an
    /// entry while an MSC Sofanthiel player is in a room whose name starts with "FO_", and removes
    /// it when they leave. DisposeStatic sets the field to null, after which any TryGetValue on it
    /// would throw, so that call has to come after the hooks stop running.
    /// </summary>
    [AllowNull] internal static ConditionalWeakTable<Player, InvGulchHUD> s_invEffect =
        new ConditionalWeakTable<Player, InvGulchHUD>();

    /// <summary>
    /// Every handler is attached with +=, so calling Apply twice would run each handler twice per
    /// hooked call. The IL handlers patch their target methods at the moment they are attached.
    /// </summary>
    internal static void Apply()
    {
        On.DevInterface.ObjectsPage.CreateObjRep += On_ObjectsPage_CreateObjRep;
        On.DropBugAbstractAI.ctor += On_DropBugAbstractAI_ctor;
        On.DropBugAI.IUseItemTracker_TrackItem += On_DropBugAI_IUseItemTracker_TrackItem;
        On.PlacedObject.GenerateEmptyData += On_PlacedObject_GenerateEmptyData;
        On.Room.Loaded += On_Room_Loaded;
        On.SLOracleBehaviorHasMark.GrabObject += On_SLOracleBehaviorHasMark_GrabObject;
        On.SLOracleBehaviorHasMark.MoonConversation.AddEvents += On_MoonConversation_AddEvents;
        On.SLOracleBehaviorHasMark.TypeOfMiscItem += On_SLOracleBehaviorHasMark_TypeOfMiscItem;
        On.DevInterface.ObjectsPage.DevObjectGetCategoryFromPlacedType += On_ObjectsPage_DevObjectGetCategoryFromPlacedType;
        On.Player.Update += On_Player_Update;
        On.Creature.Update += On_Creature_Update;
        On.SaveState.AbstractPhysicalObjectFromString += On_SaveState_AbstractPhysicalObjectFromString;
        // Each IL handler searches for one instruction pattern. If the pattern is missing it only
        // logs an error and leaves the target method as it was.
        IL.Scavenger.PickUpAndPlaceInInventory += IL_Scavenger_PickUpAndPlaceInInventory;
        On.ScavengerAbstractAI.ReGearInDen += On_ScavengerAbstractAI_ReGearInDen;
        On.Conversation.DataPearlToConversation += On_Conversation_DataPearlToConversation;
        IL.RainWorld.BuildTokenCache += IL_RainWorld_BuildTokenCache;
        On.Player.CanBeSwallowed += On_Player_CanBeSwallowed;
        IL.DataPearl.Update += IL_DataPearl_Update;
        IL.DataPearl.TerrainImpact += IL_DataPearl_TerrainImpact;
        On.Room.SpawnMultiplayerItem += On_Room_SpawnMultiplayerItem;
        On.ArenaGameSession.SpawnItem += On_ArenaGameSession_SpawnItem;
        On.Music.MusicPlayer.RainRequestStopSong += On_MusicPlayer_RainRequestStopSong;

        // The static state these definitions keep is released again through DisposeStatic.
        Content.Register(new RockFruitFisob(), new PureCrystalFisob(), new BigGoldenPearlFisob());
    }

    /// <summary>
    /// Vanilla handling runs first, so the -1 written to a Fogghorn song's fadeOutTime replaces any
    /// value orig set. Any other song is left as orig left it.
    /// </summary>
    private static void On_MusicPlayer_RainRequestStopSong(On.Music.MusicPlayer.orig_RainRequestStopSong orig, Music.MusicPlayer self)
    {
        orig(self);
        if (self.song is Fogghorn fog)
            fog.fadeOutTime = -1;
    }

    /// <summary>
    /// Only PureCrystal and RockFruit are handled here; every other item goes to vanilla. The item
    /// is skipped when default room items are off or the roll is above data.chance. For example,
    /// with chance 0.3, a roll of 0.5 spawns nothing.
    /// </summary>
    private static void On_ArenaGameSession_SpawnItem(On.ArenaGameSession.orig_SpawnItem orig, ArenaGameSession self, Room room, PlacedObject placedObj)
    {
        PlacedObject.MultiplayerItemData data = placedObj.data as PlacedObject.MultiplayerItemData;
        if (data.type != MultiplayerItemType.PureCrystal && data.type != MultiplayerItemType.RockFruit) { orig(self, room, placedObj); return; }
        if (!self.SpawnDefaultRoomItems || Random.value > data.chance)
        {
            return;
        }
        // The abstract type is looked up from the multiplayer type's value string, so this only
        // works while both enums use the same name for each item.
        AbstractPhysicalObject.AbstractObjectType abstractObjectType = new(data.type.value);
        // An item that is not unlocked in the sandbox becomes a spear with probability 1 minus
        // ExoticItems. For example, with ExoticItems 0.4, a roll of 0.7 exceeds 0.4 and gives a
        // spear. At ExoticItems 1 no substitution happens.
        if (self.arenaSitting.multiplayerUnlocks.ExoticItems < 1f && !self.arenaSitting.multiplayerUnlocks.SandboxItemUnlocked(new MultiplayerUnlocks.SandboxUnlockID(data.type.value)) && Random.value > self.arenaSitting.multiplayerUnlocks.ExoticItems)
        {
            abstractObjectType = AbstractPhysicalObject.AbstractObjectType.Spear;
        }
        if (abstractObjectType == AbstractPhysicalObject.AbstractObjectType.Spear)
        {
            room.abstractRoom.entities.Add(new AbstractSpear(room.world, null, room.GetWorldCoordinate(placedObj.pos), self.game.GetNewID(), false));
        }
        else
        {
            // Uses the same -2 room and placement indices as On_Room_SpawnMultiplayerItem.
            // On_Room_Loaded instead passes the real room and placement indices.
            room.abstractRoom.entities.Add(new AbstractConsumable(room.world, abstractObjectType, null, room.GetWorldCoordinate(placedObj.pos), self.game.GetNewID(), -2, -2, null));
        }
    }

    /// <summary>
    /// Same filter as the arena hook, without the exotic-item spear substitution. The spawn happens
    /// when the roll is at or below chance, so a chance of 1 always spawns.
    /// </summary>
    private static void On_Room_SpawnMultiplayerItem(On.Room.orig_SpawnMultiplayerItem orig, Room self, PlacedObject placedObj)
    {
        PlacedObject.MultiplayerItemData multiplayerItemData = placedObj.data as PlacedObject.MultiplayerItemData;
        if (multiplayerItemData.type != MultiplayerItemType.PureCrystal && multiplayerItemData.type != MultiplayerItemType.RockFruit)
        {
            orig(self, placedObj);
            return;
        }
        if (Random.value <= multiplayerItemData.chance)
        {
            self.abstractRoom.entities.Add(new AbstractConsumable(self.world, new AbstractPhysicalObject.AbstractObjectType(multiplayerItemData.type.value), null, self.GetWorldCoordinate(placedObj.pos), self.game.GetNewID(), -2, -2, null));
        }
    }

    /// <summary>
    /// With the default MoveType.Before, the cursor stops just before the first PlaySound(SoundID,
    /// BodyChunk, bool, float, float) call. Only that first call is patched.
    /// </summary>
    private static void IL_DataPearl_TerrainImpact(ILContext il)
    {
        var c = new ILCursor(il);
        if (c.TryGotoNext(x => x.MatchCallOrCallvirt(typeof(Room).GetMethod("PlaySound", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.DefaultBinder, new Type[] { typeof(SoundID), typeof(BodyChunk), typeof(bool), typeof(float), typeof(float) }, null))))
        {
            // At this point the call's arguments are on the stack with the last float, the pitch,
            // on top. Ldarg_0 pushes the pearl, and the delegate takes both values and pushes back
            // the pitch to use: 0.8 for a RealizedBigGoldenPearl, otherwise the original value.
            c.Emit(OpCodes.Ldarg_0).EmitDelegate<Func<float, DataPearl, float>>((pitch, self) => { return (self is RealizedBigGoldenPearl) ? 0.80f : pitch; });
        } else { ShroudedAssemblyModBase.s_logger.LogError("Couldn't ILHook DataPearl.TerrainImpact!"); }
    }

    private static void IL_DataPearl_Update(ILContext il)
    {
        var c = new ILCursor(il);
        if (c.TryGotoNext(x => x.MatchCallOrCallvirt(typeof(Room).GetMethod("PlaySound", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.DefaultBinder, new Type[] { typeof(SoundID), typeof(BodyChunk), typeof(bool), typeof(float), typeof(float) }, null))))
        {
            // Same pitch substitution as in IL_DataPearl_TerrainImpact, applied to the first
            // matching PlaySound call in Update.
            c.Emit(OpCodes.Ldarg_0).EmitDelegate<Func<float, DataPearl, float>>((pitch, self) => { return (self is RealizedBigGoldenPearl) ? 0.80f : pitch; });
        }
        else { ShroudedAssemblyModBase.s_logger.LogError("Couldn't ILHook DataPearl.Update!"); }
    }

    /// <summary>
    /// The result is ANDed with vanilla's, so this can only forbid swallowing, never allow it. A
    /// RealizedBigGoldenPearl can never be swallowed.
    /// </summary>
    private static bool On_Player_CanBeSwallowed(On.Player.orig_CanBeSwallowed orig, Player self, PhysicalObject testObj)
    {
        bool result = orig(self, testObj);
        return result && testObj is not RealizedBigGoldenPearl;
    }

    /// <summary>
    /// Matches the first comparison of a placed object's type against DataPearl. Matching the ldloc
    /// captures that local's index in loc, so the emitted code reloads the same PlacedObject.
    /// </summary>
    private static void IL_RainWorld_BuildTokenCache(ILContext il)
    {
        var c = new ILCursor(il);

        int loc = -1;
        if (c.TryGotoNext(MoveType.After,
            x => x.MatchLdloc(out loc),
            x => x.MatchLdfld<PlacedObject>("type"),
            x => x.MatchLdsfld<PlacedObject.Type>(nameof(PlacedObject.Type.DataPearl)),
            x => x.MatchCall(out _)))
        {
            // After the match, the comparison's bool is on the stack. The delegate ORs it with a
            // BigGoldenPearl check, so the token cache takes the data-pearl path for these
            // placements too.
            c.Emit(OpCodes.Ldloc, loc)
                .EmitDelegate((bool flag, PlacedObject placedObject) => flag || placedObject.type == PlacedObjectType.BigGoldenPearl);
        } else { ShroudedAssemblyModBase.s_logger.LogError("Couldn't ILHook RainWorld.BuildTokenCache!"); }
    }

    /// <summary>
    /// Gives the BigGoldenPearl type the conversation ID that On_MoonConversation_AddEvents fills
    /// with text. Every other pearl type keeps vanilla's mapping.
    /// </summary>
    private static Conversation.ID On_Conversation_DataPearlToConversation(On.Conversation.orig_DataPearlToConversation orig, DataPearl.AbstractDataPearl.DataPearlType type)
    {
        if (type == DataPearlType.BigGoldenPearl) 
            return ConversationID.Moon_BigGoldenPearl;
        return orig(type);
    }

    /// <summary>
    /// Walks stuckObjects from the end, so if dropping a grip removes it from the list, no entry is
    /// skipped. Only grips the scavenger itself holds (A is the scavenger) are dropped.
    /// </summary>
    private static void On_ScavengerAbstractAI_ReGearInDen(On.ScavengerAbstractAI.orig_ReGearInDen orig, ScavengerAbstractAI self)
    {
        // drop confluence pearls before ReGearInDen() or they'll stay in inventory
        for (int i = self.parent.stuckObjects.Count - 1; i >= 0; i--)
            if (self.parent.stuckObjects[i] is AbstractPhysicalObject.CreatureGripStick gstick && gstick.A == self.parent
            && gstick.B.type == AbstractObjectType.BigGoldenPearl)
                self.DropAndDestroy(gstick);

        orig(self);
    }

    /// <summary>
    /// Finds the first check against the DataPearl abstract type. After its comparison call, ORs in
    /// the case where the item being picked up (argument 1) is a BigGoldenPearl, so these are
    /// stored the way data pearls are.
    /// </summary>
    private static void IL_Scavenger_PickUpAndPlaceInInventory(ILContext il)
    {
        var c = new ILCursor(il);
        if (c.TryGotoNext(MoveType.After,
            x => x.MatchLdsfld<AbstractPhysicalObject.AbstractObjectType>(nameof(AbstractPhysicalObject.AbstractObjectType.DataPearl)),
            x => x.MatchCall(out _)))
        {
            c.Emit(OpCodes.Ldarg_1)
                .EmitDelegate((bool flag, PhysicalObject obj) => flag || obj.abstractPhysicalObject.type == AbstractObjectType.BigGoldenPearl);
        } else { ShroudedAssemblyModBase.s_logger.LogError("Couldn't ILHook Scavenger.PickUpAndPlaceInInventory!"); }
    }

    /// <summary>
    /// Save strings are split on "&lt;oA&gt;". Field 0 is the entity ID, 1 the type, 2 the
    /// position, and 3 and 4 the two integers the constructor takes after the ID. Field 5 is
    /// skipped, and unrecognized attributes are kept from index 6 on. Any exception, such as a
    /// string with only two fields failing at fields[2], and any other type both fall through to
    /// vanilla parsing.
    /// </summary>
    private static AbstractPhysicalObject On_SaveState_AbstractPhysicalObjectFromString(On.SaveState.orig_AbstractPhysicalObjectFromString orig, World world, string objString)
    {
        try
        {
            string[] fields = Regex.Split(objString, "<oA>");
            // The false argument means a type name that is not already known is not registered as
            // a new entry, so the comparison just fails for it.
            AbstractPhysicalObject.AbstractObjectType type = new(fields[1], false);
            if (type == AbstractObjectType.BigGoldenPearl)
            {
                // The pearl type is always set to BigGoldenPearl, whatever the skipped field
                // holds.
                var ret = new DataPearl.AbstractDataPearl(world, type, null, WorldCoordinate.FromString(fields[2]), EntityID.FromString(fields[0]), int.Parse(fields[3], NumberStyles.Any, CultureInfo.InvariantCulture), int.Parse(fields[4], NumberStyles.Any, CultureInfo.InvariantCulture), null, DataPearlType.BigGoldenPearl);
                ret.unrecognizedAttributes = SaveUtils.PopulateUnrecognizedStringAttrs(fields, 6);
                return ret;
            }
        }
        catch { }
        return orig(world, objString);
    }

    /// <summary>
    /// Runs for every creature, players included, after vanilla has updated Hypothermia.
    /// </summary>
    private static void On_Creature_Update(On.Creature.orig_Update orig, Creature self, bool eu)
    {
        orig(self, eu);
        if (self.InsideHeatAreas())
        {
            // Each frame inside a heat area moves Hypothermia 5% of the way to zero. For example,
            // 0.8 becomes 0.76 and then 0.722, so it nears zero without a hard reset.
            self.Hypothermia = Mathf.Lerp(self.Hypothermia, 0f, 0.05f);
        }
    }

    private static void On_Player_Update(On.Player.orig_Update orig, Player self, bool eu)
    {
        orig(self, eu);
        // The Sofanthiel name comes from the MoreSlugcats enums, so the whole branch runs only
        // with MSC enabled. NPC slugcats are excluded.
        if (ModManager.MSC)
        {
            if (self.SlugCatClass == MoreSlugcats.MoreSlugcatsEnums.SlugcatStatsName.Sofanthiel && !self.isNPC)
            {
                var roomName = self.abstractCreature.Room.name;
                if (roomName.StartsWith("FO_"))
                {
                    // The HUD is created the first time the player is seen in one of these rooms.
                    // _player is then reassigned every frame before Update.
                    if (!s_invEffect.TryGetValue(self, out InvGulchHUD? invHUD)) s_invEffect.Add(self, invHUD = new(self));
                    invHUD._player = self;
                    invHUD.Update();

                    // Only the first camera's HUD is changed. A missing world or game gives null,
                    // which skips the meter changes.
                    var gameHud = self.abstractCreature.world?.game?.cameras[0]?.hud;
                    if (gameHud is not null)
                    {
                        var foodMeter = gameHud.foodMeter;
                        if (foodMeter is not null)
                        {
                            // Both the current and previous fade are zeroed, so anything blending
                            // between them also gets 0. This repeats every frame while the player
                            // stays in these rooms.
                            foodMeter.lastFade = foodMeter.fade = 0;
                        }

                        var karmaMeter = gameHud.karmaMeter;
                        if (karmaMeter is not null)
                        {
                            karmaMeter.lastFade = karmaMeter.fade = 0;
                        }

                        var rainMeter = gameHud.rainMeter;
                        if (rainMeter is not null)
                        {
                            rainMeter.lastFade = rainMeter.fade = 0;
                        }
                    }
                }
                else if (s_invEffect.TryGetValue(self, out InvGulchHUD? invHUD))
                {
                    // On leaving, the HUD gets one last Update with _player cleared and _delete
                    // set, then the entry is dropped, so a later visit builds a new HUD.
                    invHUD._player = null;
                    invHUD._delete = true;
                    invHUD.Update();
                    s_invEffect.Remove(self);
                }
            }
        }

        // Updates a heating-coil HUD effect only if one is stored for this player. Once the player
        // is slated for deletion, the effect's player link and table entry are both cleared.
        if (HeatingCoil.s_hudEffect.TryGetValue(self, out HeatingCoilHUDEffect? hud))
        {
            hud.Update();
            if (self.slatedForDeletetion)
            {
                hud._player = null;
                HeatingCoil.s_hudEffect.Remove(self);
            }
        }

        // A null AI limits this to player-controlled slugcats, and it needs both a room and a
        // music player.
        if (self.AI is null && self.room is Room r && r.game.manager.musicPlayer is Music.MusicPlayer player)
        {
            var isFogghorn = ShroudedAssemblyModBase.s_fogghornRooms.Contains(r.abstractRoom.name);
            // In a Fogghorn room, the song is requested during the last 1200 ticks of the cycle.
            // For example, with cycleLength 24000, this starts at timer 22800.
            if (isFogghorn && r.world.rainCycle.timer >= r.world.rainCycle.cycleLength - 1200)
                Fogghorn.RequestFogghorn(player);
            // A playing Fogghorn gets volume 0.3 inside these rooms and null everywhere else,
            // every frame.
            if (player.song is Fogghorn song)
                song.SetVolume = isFogghorn ? 0.3f : null;
        }
    }

    /// <summary>
    /// Vanilla's category is computed first and then replaced for the custom types. Fruits and the
    /// pearl are listed as consumables, and the room mechanics under Gameplay.
    /// </summary>
    private static DevInterface.ObjectsPage.DevObjectCategories On_ObjectsPage_DevObjectGetCategoryFromPlacedType(On.DevInterface.ObjectsPage.orig_DevObjectGetCategoryFromPlacedType orig, DevInterface.ObjectsPage self, PlacedObject.Type type)
    {
        var returnValue = orig(self, type);
        if (type == PlacedObjectType.PureCrystalPlant || type == PlacedObjectType.RockFruit || type == PlacedObjectType.BigGoldenPearl)
        {
            returnValue = DevInterface.ObjectsPage.DevObjectCategories.Consumable;
        }
        else if (type == PlacedObjectType.RandomizedShelterSpawnLocation
            || type == PlacedObjectType.UpstreamWater || type == PlacedObjectType.NonZapCoilHeatingCoil
            || type == PlacedObjectType.WaveCoilController || type == PlacedObjectType.HeatArea)
        {
            returnValue = DevInterface.ObjectsPage.DevObjectCategories.Gameplay;
        }
        return returnValue;
    }

    /// <summary>
    /// After vanilla has grabbed the item, the two fruit types have setRotation zeroed. Both are
    /// treated as Weapon here.
    /// </summary>
    private static void On_SLOracleBehaviorHasMark_GrabObject(On.SLOracleBehaviorHasMark.orig_GrabObject orig, SLOracleBehaviorHasMark self, PhysicalObject item)
    {
        orig(self, item);
        if (item is RealizedPureCrystal || item is RealizedRockFruit)
        {
            (item as Weapon)!.setRotation = Vector2.zero;
        }
    }

    /// <summary>
    /// Releases static state held by the item and coil classes and by this class. Afterwards
    /// s_invEffect is null, so On_Player_Update must no longer run.
    /// </summary>
    internal static void DisposeStatic()
    {
        PureCrystalFisob.DisposeStatic();
        RockFruitFisob.DisposeStatic();
        HeatingCoil.DisposeStatic();
        HeatingCoilHUDEffect.DisposeStatic();
        BigGoldenPearlFisob.DisposeStatic();
        s_invEffect = null;
    }

    /// <summary>
    /// The held item is added after vanilla construction. The chain of checks means only about a
    /// quarter of drop bugs qualify: not in a single-room world, not in a shelter, holding nothing,
    /// and in a fog gulch room. A null stuckObjects makes the Count comparison false, so no item is
    /// added.
    /// </summary>
    private static void On_DropBugAbstractAI_ctor(On.DropBugAbstractAI.orig_ctor orig, DropBugAbstractAI self, World world, AbstractCreature parent)
    {
        orig(self, world, parent);
        if (!world.singleRoomWorld && Random.value < 0.25f)
        {
            var abstractRoom = world.GetAbstractRoom(parent.pos);
            if (abstractRoom is not null && !abstractRoom.shelter)
            {
                if (parent.stuckObjects?.Count == 0 && abstractRoom.IsFogGulch())
                {
                    AbstractConsumable heldItem;
                    // 60% RockFruit, otherwise PureCrystal. Overall that is 0.25 × 0.6 = 15% and
                    // 0.25 × 0.4 = 10% of drop bugs whose rooms qualify.
                    if (Random.value < 0.6f)
                    { heldItem = new(world, AbstractObjectType.RockFruit, null, parent.pos, world.game.GetNewID(), -1, -1, null); }
                    else { heldItem = new(world, AbstractObjectType.PureCrystal, null, parent.pos, world.game.GetNewID(), -1, -1, null); }
                    // Creating the CreatureGripStick attaches the grip to both objects through its
                    // constructor, so nothing needs to keep it.
                    new AbstractPhysicalObject.CreatureGripStick(parent, heldItem, 0, true);
                }
            }
        }
    }

    /// <summary>
    /// The two fruits are tracked without asking vanilla, because the OR short-circuits. Everything
    /// else keeps vanilla's answer.
    /// </summary>
    private static bool On_DropBugAI_IUseItemTracker_TrackItem(On.DropBugAI.orig_IUseItemTracker_TrackItem orig, DropBugAI self, AbstractPhysicalObject obj)
    {
        return obj.type == AbstractObjectType.RockFruit || obj.type == AbstractObjectType.PureCrystal || orig(self, obj);
    }

    /// <summary>
    /// Vanilla's classification is replaced only for the two realized fruits. The returned value
    /// ends up in describeItem, which On_MoonConversation_AddEvents reads.
    /// </summary>
    private static SLOracleBehaviorHasMark.MiscItemType On_SLOracleBehaviorHasMark_TypeOfMiscItem(On.SLOracleBehaviorHasMark.orig_TypeOfMiscItem orig, SLOracleBehaviorHasMark self, PhysicalObject testItem)
    {
        SLOracleBehaviorHasMark.MiscItemType ret = orig(self, testItem);
        if (testItem is RealizedPureCrystal)
        {
            ret = MiscItemType.PureCrystal;
        }
        else if (testItem is RealizedRockFruit)
        {
            ret = MiscItemType.RockFruit;
        }
        return ret;
    }

    /// <summary>
    /// Vanilla events are added first, so the text here is appended after whatever orig queued for
    /// the same conversation.
    /// </summary>
    private static void On_MoonConversation_AddEvents(On.SLOracleBehaviorHasMark.MoonConversation.orig_AddEvents orig, SLOracleBehaviorHasMark.MoonConversation self)
    {
        orig(self);
        // The description line for a fruit is added only when describeItem is one of the two types
        // set by On_SLOracleBehaviorHasMark_TypeOfMiscItem.
        if (self.id == Conversation.ID.Moon_Misc_Item)
        {
            if (self.describeItem == MiscItemType.PureCrystal)
            {
                self.events.Add(new Conversation.TextEvent(self, 10, self.Translate("This is the crystalline fruit of some sort of plant.<LINE>It seems very delicate, so handle it with care!"), 0));
            }
            else if (self.describeItem == MiscItemType.RockFruit)
            {
                self.events.Add(new Conversation.TextEvent(self, 10, self.Translate("It’s some sort of shelled fruit, of no nutritional value to you.<LINE>The indentations in it’s mantle help build up air inside, releasing in a pop when provoked."), 0));
            }
        }
        else if (self.id == ConversationID.Moon_BigGoldenPearl)
        {
            // PearlIntro is queued before the pearl text, so the custom lines follow the usual
            // pearl opening.
            self.PearlIntro();

            // The SS oracle gets eight lines; any other oracle gets the thirteen in the else
            // branch. Each TextEvent uses the same 10 and 0 timing arguments.
            if (self.myBehavior.oracle.ID == Oracle.OracleID.SS)
            {
                self.events.Add(new Conversation.TextEvent(self, 10, self.Translate("Oh. Interesting. This is a standard issue confluence pearl,<LINE>many times larger than the standard fare, printed from a similarly colossal strand manipulator."), 0));
                self.events.Add(new Conversation.TextEvent(self, 10, self.Translate("The pearl itself contains a barely living liquid center,<LINE>rendering the data easily overwritten by any skilled technician."), 0));
                self.events.Add(new Conversation.TextEvent(self, 10, self.Translate("The data on this traces its ownership back to a massive cargo sail,<LINE>with a departure date scheduled soon after our benefactors mass ascension. How peculiar."), 0));
                self.events.Add(new Conversation.TextEvent(self, 10, self.Translate("It’s highly likely whichever rebellious citizen commandeered this ship belonged to one of many groups of dissident monks."), 0));
                self.events.Add(new Conversation.TextEvent(self, 10, self.Translate("Given the ships proximity to a particularly weak spot in the firmament,<LINE>they could have been a pure spindle fanatic, one of few remaining after the monastic purges carried out during the void fluid revolution."), 0));
                self.events.Add(new Conversation.TextEvent(self, 10, self.Translate("Focused on a physical and spiritual un-birth, this reclusive order felt their fate lie in the stars rather than beneath them,<LINE>and this particular believer may have escaped in order to decipher the nature of this ancient belief, unheeded by everyday needs."), 0));
                self.events.Add(new Conversation.TextEvent(self, 10, self.Translate("As for where it departed from? The tracking data suggests it came from one of my neighboring cans-<LINE>not that I care enough to discover its exact origin."), 0));
                self.events.Add(new Conversation.TextEvent(self, 10, self.Translate("Although it hardly aligns with my present ambitions, I thank you for this strange insight."), 0));
            }
            else
            {
                self.events.Add(new Conversation.TextEvent(self, 10, self.Translate("This seems to be a larger variant of the standard data pearls you may have seen around,<LINE>meant for more direct interfacing."), 0));
                self.events.Add(new Conversation.TextEvent(self, 10, self.Translate("The data stored on this shows a trade route traversing the celestial underlayer,<LINE>our creators ever so wary of any slips in the firmament."), 0));
                self.events.Add(new Conversation.TextEvent(self, 10, self.Translate("I never payed them any mind, however.<LINE>My kind concerned themselves with matters below, rather than above."), 0));
                self.events.Add(new Conversation.TextEvent(self, 10, self.Translate("Besides that, this includes the departure and docking log for the ship."), 0));
                self.events.Add(new Conversation.TextEvent(self, 10, self.Translate("Strangely, it records docking at a refueling tower when no ships should have been active,<LINE>after the final days of my creators ascent."), 0));
                self.events.Add(new Conversation.TextEvent(self, 10, self.Translate("Whoever departed in this vessel must have felt their fate lied in the stars,<LINE>rather than beneath the earth."), 0));
                self.events.Add(new Conversation.TextEvent(self, 10, self.Translate("Select few superstitious old monks used to believe the same,<LINE>despite their shunning by wider society."), 0));
                self.events.Add(new Conversation.TextEvent(self, 10, self.Translate("Even still, some still clung to their belief,<LINE>evident with the existence of this pearl."), 0));
                self.events.Add(new Conversation.TextEvent(self, 10, self.Translate("So much effort, endless ruminating,<LINE>our gift swatted away without care."), 0));
                self.events.Add(new Conversation.TextEvent(self, 10, self.Translate("It infuriates me."), 0));
                self.events.Add(new Conversation.TextEvent(self, 10, self.Translate("Like a selfish child, they defied what would have benefited them,<LINE>leaving us to clean up the mess."), 0));
                self.events.Add(new Conversation.TextEvent(self, 10, self.Translate("Not that I could, anyways, in the state that I am in."), 0));
                self.events.Add(new Conversation.TextEvent(self, 10, self.Translate("But I apologize, I shouldn’t have gotten so worked up.<LINE>It’s ultimately insignificant."), 0));
            }
        }
    }

    /// <summary>
    /// Each custom type follows the same pattern. A null pObj means a new placement, which is
    /// created, added to the room's placedObjects and then given a representation. An existing pObj
    /// only gets a representation. The branch chosen must match the data class GenerateEmptyData
    /// builds for that type.
    /// </summary>
    private static void On_ObjectsPage_CreateObjRep(On.DevInterface.ObjectsPage.orig_CreateObjRep orig, DevInterface.ObjectsPage self, PlacedObject.Type tp, PlacedObject pObj)
    {
        if (tp == PlacedObjectType.RockFruit || tp == PlacedObjectType.PureCrystalPlant || tp == PlacedObjectType.BigGoldenPearl)
        {
            if (pObj == null)
            {
                var list = self.RoomSettings.placedObjects;
                // The position is the camera position plus a quarter of the way from the mouse to
                // (-683, 384), plus a jitter of length 0.2. For example, with the mouse at (400,
                // 300), the offset is (129.25, 321) before jitter.
                var newPlacedObj = new PlacedObject(tp, null) { pos = self.owner.room.game.cameras[0].pos + Vector2.Lerp(self.owner.mousePos, new Vector2(-683f, 384f), 0.25f) + Custom.DegToVec(Random.value * 360f) * 0.2f };
                pObj = newPlacedObj;
                list.Add(newPlacedObj);
            }

            // Fruits and the pearl reuse vanilla's consumable representation, labelled with the
            // type name.
            var newRep = new DevInterface.ConsumableRepresentation(self.owner, $"{tp}_Rep", self, pObj, tp.ToString());
            self.tempNodes.Add(newRep);
            self.subNodes.Add(newRep);
        }
        else if (tp == PlacedObjectType.RandomizedShelterSpawnLocation)
        {
            if (pObj == null)
            {
                var list = self.RoomSettings.placedObjects;
                var newPlacedObj = new PlacedObject(tp, null) { pos = self.owner.room.game.cameras[0].pos + Vector2.Lerp(self.owner.mousePos, new Vector2(-683f, 384f), 0.25f) + Custom.DegToVec(Random.value * 360f) * 0.2f };
                pObj = newPlacedObj;
                list.Add(newPlacedObj);
            }

            // Uses the grid-rectangle representation, whose handle On_Room_Loaded reads back as
            // GridRectObjectData.handlePos.
            var newRep = new DevInterface.GridRectObjectRepresentation(self.owner, $"{tp}_Rep", self, pObj, tp.ToString());
            self.tempNodes.Add(newRep);
            self.subNodes.Add(newRep);
        }
        else if (tp == PlacedObjectType.UpstreamWater)
        {
            if (pObj == null)
            {
                var list = self.RoomSettings.placedObjects;
                var newPlacedObj = new PlacedObject(tp, null) { pos = self.owner.room.game.cameras[0].pos + Vector2.Lerp(self.owner.mousePos, new Vector2(-683f, 384f), 0.25f) + Custom.DegToVec(Random.value * 360f) * 0.2f };
                pObj = newPlacedObj;
                list.Add(newPlacedObj);
            }

            // Each representation node is named "<type>_Rep" and added to both tempNodes and
            // subNodes, as in every branch here.
            var newRep = new UpstreamWaterRepresentation(self.owner, $"{tp}_Rep", self, pObj);
            self.tempNodes.Add(newRep);
            self.subNodes.Add(newRep);
        }
        else if (tp == PlacedObjectType.NonZapCoilHeatingCoil)
        {
            if (pObj == null)
            {
                var list = self.RoomSettings.placedObjects;
                var newPlacedObj = new PlacedObject(tp, null) { pos = self.owner.room.game.cameras[0].pos + Vector2.Lerp(self.owner.mousePos, new Vector2(-683f, 384f), 0.25f) + Custom.DegToVec(Random.value * 360f) * 0.2f };
                pObj = newPlacedObj;
                list.Add(newPlacedObj);
            }

            var newRep = new HeatingCoilRepresentation(self.owner, $"{tp}_Rep", self, pObj);
            self.tempNodes.Add(newRep);
            self.subNodes.Add(newRep);
        }
        else if (tp == PlacedObjectType.WaveCoilController)
        {
            if (pObj == null)
            {
                var list = self.RoomSettings.placedObjects;
                var newPlacedObj = new PlacedObject(tp, null) { pos = self.owner.room.game.cameras[0].pos + Vector2.Lerp(self.owner.mousePos, new Vector2(-683f, 384f), 0.25f) + Custom.DegToVec(Random.value * 360f) * 0.2f };
                pObj = newPlacedObj;
                list.Add(newPlacedObj);
            }

            var newRep = new HCCRepresentation(self.owner, $"{tp}_Rep", self, pObj);
            self.tempNodes.Add(newRep);
            self.subNodes.Add(newRep);
        }
        else if (tp == PlacedObjectType.HeatArea)
        {
            if (pObj == null)
            {
                var list = self.RoomSettings.placedObjects;
                var newPlacedObj = new PlacedObject(tp, null) { pos = self.owner.room.game.cameras[0].pos + Vector2.Lerp(self.owner.mousePos, new Vector2(-683f, 384f), 0.25f) + Custom.DegToVec(Random.value * 360f) * 0.2f };
                pObj = newPlacedObj;
                list.Add(newPlacedObj);
            }

            // Heat areas use the generic float-rectangle representation with a display label,
            // paired with FloatRectData in On_PlacedObject_GenerateEmptyData.
            var newRep = new FloatRectRepresentation(self.owner, $"{tp}_Rep", self, pObj, "Heat Area");
            self.tempNodes.Add(newRep);
            self.subNodes.Add(newRep);
        }
        else { orig(self, tp, pObj); }
    }

    /// <summary>
    /// Vanilla runs first, then its data is replaced for the custom types. Types not listed keep
    /// vanilla's data.
    /// </summary>
    private static void On_PlacedObject_GenerateEmptyData(On.PlacedObject.orig_GenerateEmptyData orig, PlacedObject self)
    {
        orig(self);
        if (self.type == PlacedObjectType.PureCrystalPlant || self.type == PlacedObjectType.RockFruit)
        {
            // PureCrystalPlant and RockFruit use ConsumableObjectData, which On_Room_Loaded reads
            // back with an as-cast.
            self.data = new PlacedObject.ConsumableObjectData(self);
        }
        else if (self.type == PlacedObjectType.BigGoldenPearl)
        {
            self.data = new PlacedObject.DataPearlData(self);
        }
        else if (self.type == PlacedObjectType.RandomizedShelterSpawnLocation)
        {
            self.data = new PlacedObject.GridRectObjectData(self);
        }
        else if (self.type == PlacedObjectType.UpstreamWater)
        {
            self.data = new UpstreamWaterData(self);
        }
        else if (self.type == PlacedObjectType.NonZapCoilHeatingCoil)
        {
            self.data = new HeatingCoilData(self);
        }
        else if (self.type == PlacedObjectType.WaveCoilController)
        {
            self.data = new HCCData(self);
        }
        else if (self.type == PlacedObjectType.HeatArea)
        {
            self.data = new FloatRectData(self);
        }
    }

    /// <summary>
    /// When the room has no game, the hook returns before orig, so this load does nothing.
    /// Otherwise the custom placements are handled before orig and the shelter spawn point after
    /// it.
    /// </summary>
    private static void On_Room_Loaded(On.Room.orig_Loaded orig, Room self)
    {
        if (self.game is null) return; // Editor
        // Spawn rectangles are only collected here, because the spawn position goes into
        // self.shelterDoor, which the code checks only after orig has run.
        var spawnRects = new List<PlacedObject>();
        for (int i = 0; i < self.roomSettings.placedObjects.Count; i++)
        {
            var placedObject = self.roomSettings.placedObjects[i];
            // Inactive placements are skipped entirely, including spawn rectangles.
            if (!placedObject.active) continue;
            else if (placedObject.type == PlacedObjectType.RandomizedShelterSpawnLocation)
            {
                spawnRects.Add(placedObject);
            }
            else if (placedObject.type == PlacedObjectType.UpstreamWater)
            {
                self.AddObject(new UpstreamWater(placedObject, self));
            }
            else if (placedObject.type == PlacedObjectType.NonZapCoilHeatingCoil)
            {
                self.AddObject(new HeatingCoil(placedObject, self));
            }
            else if (placedObject.type == PlacedObjectType.WaveCoilController)
            {
                self.AddObject(new HeatingCoilController(placedObject, self));
            }
            else if (placedObject.type == PlacedObjectType.HeatArea)
            {
                self.AddObject(new HeatArea(placedObject, self));
            }
            else if (self.abstractRoom.firstTimeRealized)
            {
                AbstractConsumable? consumable = null;
                if (placedObject.type == PlacedObjectType.PureCrystalPlant)
                {
                    // The room index and placement index i identify this placement, the same pair
                    // ItemConsumed is checked with below.
                    consumable = new(self.world, AbstractObjectType.PureCrystal, null, self.GetWorldCoordinate(placedObject.pos), self.game.GetNewID(), self.abstractRoom.index, i, placedObject.data as PlacedObject.ConsumableObjectData) { isConsumed = false };
                }
                else if (placedObject.type == PlacedObjectType.RockFruit)
                {
                    consumable = new(self.world, AbstractObjectType.RockFruit, null, self.GetWorldCoordinate(placedObject.pos), self.game.GetNewID(), self.abstractRoom.index, i, placedObject.data as PlacedObject.ConsumableObjectData) { isConsumed = false };
                }
                // A plain if rather than else if, but the three types differ, so at most one
                // branch sets consumable.
                if (placedObject.type == PlacedObjectType.BigGoldenPearl)
                {
                    var confluencePearl = new DataPearl.AbstractDataPearl(self.world, AbstractObjectType.BigGoldenPearl, null, self.GetWorldCoordinate(placedObject.pos), self.game.GetNewID(), self.abstractRoom.index, i, placedObject.data as PlacedObject.ConsumableObjectData, DataPearlType.BigGoldenPearl) { isConsumed = false };
                    consumable = confluencePearl;
                }
                if (consumable is not null)
                {
                    // don't spawn already collected stuff
                    if (!(self.game.session as StoryGameSession)?.saveState.ItemConsumed(self.world, false, self.abstractRoom.index, i) ?? true)
                    {
                        // Outside a story session the cast gives null, the negated lookup stays
                        // null, and ?? true adds the item. So arena and other sessions always
                        // spawn it, and story sessions skip items already recorded as consumed.
                        self.abstractRoom.AddEntity(consumable);
                    }
                }
            }
        }
        orig(self);
        // Rectangles matter only in a room with a shelter door; elsewhere they are collected and
        // ignored.
        if (spawnRects.Count != 0 && self.shelterDoor is not null)
        {
            var spawnTiles = new List<IntVector2>();
            for (int j = 0; j < spawnRects.Count; j++)
            {
                PlacedObject spawnRect = spawnRects[j];
                // The handle's offset is converted to tiles. Loops from 0 to its absolute value
                // inclusive, stepped in the offset's sign, cover the rectangle in any direction.
                // For example, a handle of (-2, 1) covers x offsets 0, -1, -2 and y offsets 0, 1:
                // six tiles.
                IntVector2 handle = self.GetTilePosition((spawnRect.data as PlacedObject.GridRectObjectData).handlePos);
                IntVector2 rectOrigin = self.GetTilePosition(spawnRect.pos);
                for (int k = 0; k <= Math.Abs(handle.x); k++)
                {
                    for (int l = 0; l <= Math.Abs(handle.y); l++)
                    {
                        IntVector2 tile = rectOrigin + new IntVector2(k * Math.Sign(handle.x), l * Math.Sign(handle.y));
                        // A tile qualifies when it is open and the tile below it is solid, meaning
                        // something can stand on it.
                        if (self.GetTile(tile.x, tile.y - 1).Solid && !self.GetTile(tile).Solid)
                        {
                            spawnTiles.Add(tile);
                        }
                    }
                }
            }
            // With no qualifying tile, playerSpawnPos keeps whatever orig set.
            if (spawnTiles.Count > 0)
            {
                // The int overload of Random.Range excludes the upper bound, so each listed tile
                // is equally likely. A tile covered by two overlapping rectangles is listed twice
                // and so is picked more often.
                int index = Random.Range(0, spawnTiles.Count);
                self.shelterDoor.playerSpawnPos = spawnTiles[index];
            }
        }
    }
}
