// Stand-in for MonoMod HookGen's On.* classes: orig/hook delegates and events for each hooked game method
using MonoMod.Cil;
using MonoMod.RuntimeDetour;

namespace On
{
    public static class RainWorld
    {
        public delegate void orig_OnModsInit(global::RainWorld self);
        public delegate void hook_OnModsInit(orig_OnModsInit orig, global::RainWorld self);
        public static event hook_OnModsInit OnModsInit { add => HookEndpoint<orig_OnModsInit>.Add(value); remove => HookEndpoint<orig_OnModsInit>.Remove(value); }
        public delegate void orig_PostModsInit(global::RainWorld self);
        public delegate void hook_PostModsInit(orig_PostModsInit orig, global::RainWorld self);
        public static event hook_PostModsInit PostModsInit { add => HookEndpoint<orig_PostModsInit>.Add(value); remove => HookEndpoint<orig_PostModsInit>.Remove(value); }
        public delegate void orig_UnloadResources(global::RainWorld self);
        public delegate void hook_UnloadResources(orig_UnloadResources orig, global::RainWorld self);
        public static event hook_UnloadResources UnloadResources { add => HookEndpoint<orig_UnloadResources>.Add(value); remove => HookEndpoint<orig_UnloadResources>.Remove(value); }
        public delegate void orig_OnModsDisabled(global::RainWorld self, global::ModManager.Mod[] newlyDisabledMods);
        public delegate void hook_OnModsDisabled(orig_OnModsDisabled orig, global::RainWorld self, global::ModManager.Mod[] newlyDisabledMods);
        public static event hook_OnModsDisabled OnModsDisabled { add => HookEndpoint<orig_OnModsDisabled>.Add(value); remove => HookEndpoint<orig_OnModsDisabled>.Remove(value); }
        /// <summary>
        /// Only the orig and hook delegates for this method are declared here, with no event, so
        /// hook_BuildTokenCache cannot be subscribed through this stub; the output MonoMod HookGen
        /// generates gives each method it covers a matching event as well.
        /// </summary>
        public delegate void orig_BuildTokenCache(global::RainWorld self, bool modded, string region);
        public delegate void hook_BuildTokenCache(orig_BuildTokenCache orig, global::RainWorld self, bool modded, string region);
    }
    public static class SoundLoader
    {
        public delegate void orig_LoadSounds(global::SoundLoader self);
        public delegate void hook_LoadSounds(orig_LoadSounds orig, global::SoundLoader self);
        public static event hook_LoadSounds LoadSounds { add => HookEndpoint<orig_LoadSounds>.Add(value); remove => HookEndpoint<orig_LoadSounds>.Remove(value); }
    }
    public static class AbstractCreature
    {
        public delegate void orig_IsEnteringDen(global::AbstractCreature self, global::WorldCoordinate den);
        public delegate void hook_IsEnteringDen(orig_IsEnteringDen orig, global::AbstractCreature self, global::WorldCoordinate den);
        public static event hook_IsEnteringDen IsEnteringDen { add => HookEndpoint<orig_IsEnteringDen>.Add(value); remove => HookEndpoint<orig_IsEnteringDen>.Remove(value); }
        /// <summary>
        /// This stub declares no OpportunityToEnterDen event, although HookGen emits one next to
        /// each orig/hook delegate pair it generates.
        /// </summary>
        public delegate void orig_OpportunityToEnterDen(global::AbstractCreature self, global::WorldCoordinate den);
        public delegate void hook_OpportunityToEnterDen(orig_OpportunityToEnterDen orig, global::AbstractCreature self, global::WorldCoordinate den);
        public delegate void orig_Realize(global::AbstractCreature self);
        public delegate void hook_Realize(orig_Realize orig, global::AbstractCreature self);
        public static event hook_Realize Realize { add => HookEndpoint<orig_Realize>.Add(value); remove => HookEndpoint<orig_Realize>.Remove(value); }
        public delegate void orig_InitiateAI(global::AbstractCreature self);
        public delegate void hook_InitiateAI(orig_InitiateAI orig, global::AbstractCreature self);
        public static event hook_InitiateAI InitiateAI { add => HookEndpoint<orig_InitiateAI>.Add(value); remove => HookEndpoint<orig_InitiateAI>.Remove(value); }
        public delegate void orig_ctor(global::AbstractCreature self, global::World world, global::CreatureTemplate creatureTemplate, global::Creature realizedCreature, global::WorldCoordinate pos, global::EntityID ID);
        public delegate void hook_ctor(orig_ctor orig, global::AbstractCreature self, global::World world, global::CreatureTemplate creatureTemplate, global::Creature realizedCreature, global::WorldCoordinate pos, global::EntityID ID);
        public static event hook_ctor ctor { add => HookEndpoint<orig_ctor>.Add(value); remove => HookEndpoint<orig_ctor>.Remove(value); }
    }
    public static class AbstractCreatureAI
    {
        /// <summary>
        /// AbstractBehavior has delegates but no event in this stub, unlike generated HookGen
        /// classes, where every hooked method also gets an event to add or remove the hook.
        /// </summary>
        public delegate void orig_AbstractBehavior(global::AbstractCreatureAI self, int time);
        public delegate void hook_AbstractBehavior(orig_AbstractBehavior orig, global::AbstractCreatureAI self, int time);
    }
    public static class FriendTracker
    {
        public delegate void orig_ItemOffered(global::FriendTracker self, global::Tracker.CreatureRepresentation subjectRep, global::PhysicalObject involvedItem);
        public delegate void hook_ItemOffered(orig_ItemOffered orig, global::FriendTracker self, global::Tracker.CreatureRepresentation subjectRep, global::PhysicalObject involvedItem);
        public static event hook_ItemOffered ItemOffered { add => HookEndpoint<orig_ItemOffered>.Add(value); remove => HookEndpoint<orig_ItemOffered>.Remove(value); }
    }
    public static class Lizard
    {
        public delegate void orig_ctor(global::Lizard self, global::AbstractCreature abstractCreature, global::World world);
        public delegate void hook_ctor(orig_ctor orig, global::Lizard self, global::AbstractCreature abstractCreature, global::World world);
        public static event hook_ctor ctor { add => HookEndpoint<orig_ctor>.Add(value); remove => HookEndpoint<orig_ctor>.Remove(value); }
        /// <summary>
        /// ActAnimation has no event in this stub, unlike HookGen output, which pairs these
        /// delegates with an event.
        /// </summary>
        public delegate void orig_ActAnimation(global::Lizard self);
        public delegate void hook_ActAnimation(orig_ActAnimation orig, global::Lizard self);
        /// <summary>
        /// Likewise, CarryObject has only the two delegates here and no event.
        /// </summary>
        public delegate void orig_CarryObject(global::Lizard self, bool eu);
        public delegate void hook_CarryObject(orig_CarryObject orig, global::Lizard self, bool eu);
    }
    public static class LizardAI
    {
        public delegate global::LizardAI.Behavior orig_DetermineBehavior(global::LizardAI self);
        public delegate global::LizardAI.Behavior hook_DetermineBehavior(orig_DetermineBehavior orig, global::LizardAI self);
        public static event hook_DetermineBehavior DetermineBehavior { add => HookEndpoint<orig_DetermineBehavior>.Add(value); remove => HookEndpoint<orig_DetermineBehavior>.Remove(value); }
        /// <summary>
        /// GiftRecieved has no event in this stub; HookGen would also declare a GiftRecieved event
        /// of type hook_GiftRecieved.
        /// </summary>
        public delegate void orig_GiftRecieved(global::LizardAI self, global::SocialEventRecognizer.OwnedItemOnGround giftOfferedToMe);
        public delegate void hook_GiftRecieved(orig_GiftRecieved orig, global::LizardAI self, global::SocialEventRecognizer.OwnedItemOnGround giftOfferedToMe);
        public delegate global::CreatureTemplate.Relationship orig_IUseARelationshipTracker_UpdateDynamicRelationship(global::LizardAI self, global::RelationshipTracker.DynamicRelationship dRelation);
        public delegate global::CreatureTemplate.Relationship hook_IUseARelationshipTracker_UpdateDynamicRelationship(orig_IUseARelationshipTracker_UpdateDynamicRelationship orig, global::LizardAI self, global::RelationshipTracker.DynamicRelationship dRelation);
        public static event hook_IUseARelationshipTracker_UpdateDynamicRelationship IUseARelationshipTracker_UpdateDynamicRelationship { add => HookEndpoint<orig_IUseARelationshipTracker_UpdateDynamicRelationship>.Add(value); remove => HookEndpoint<orig_IUseARelationshipTracker_UpdateDynamicRelationship>.Remove(value); }
        public static class LizardSpitTracker
        {
            public delegate float orig_SpitFromPosScore(global::LizardAI.LizardSpitTracker self, global::WorldCoordinate testPos);
            public delegate float hook_SpitFromPosScore(orig_SpitFromPosScore orig, global::LizardAI.LizardSpitTracker self, global::WorldCoordinate testPos);
            public static event hook_SpitFromPosScore SpitFromPosScore { add => HookEndpoint<orig_SpitFromPosScore>.Add(value); remove => HookEndpoint<orig_SpitFromPosScore>.Remove(value); }
        }
    }
    public static class LizardBreeds
    {
        public delegate global::CreatureTemplate orig_BreedTemplate_Type_CreatureTemplate_CreatureTemplate_CreatureTemplate_CreatureTemplate(global::CreatureTemplate.Type type, global::CreatureTemplate lizardAncestor, global::CreatureTemplate pinkTemplate, global::CreatureTemplate blueTemplate, global::CreatureTemplate greenTemplate);
        public delegate global::CreatureTemplate hook_BreedTemplate_Type_CreatureTemplate_CreatureTemplate_CreatureTemplate_CreatureTemplate(orig_BreedTemplate_Type_CreatureTemplate_CreatureTemplate_CreatureTemplate_CreatureTemplate orig, global::CreatureTemplate.Type type, global::CreatureTemplate lizardAncestor, global::CreatureTemplate pinkTemplate, global::CreatureTemplate blueTemplate, global::CreatureTemplate greenTemplate);
        public static event hook_BreedTemplate_Type_CreatureTemplate_CreatureTemplate_CreatureTemplate_CreatureTemplate BreedTemplate_Type_CreatureTemplate_CreatureTemplate_CreatureTemplate_CreatureTemplate { add => HookEndpoint<orig_BreedTemplate_Type_CreatureTemplate_CreatureTemplate_CreatureTemplate_CreatureTemplate>.Add(value); remove => HookEndpoint<orig_BreedTemplate_Type_CreatureTemplate_CreatureTemplate_CreatureTemplate_CreatureTemplate>.Remove(value); }
    }
    public static class LizardGraphics
    {
        public delegate void orig_ctor(global::LizardGraphics self, global::PhysicalObject ow);
        public delegate void hook_ctor(orig_ctor orig, global::LizardGraphics self, global::PhysicalObject ow);
        public static event hook_ctor ctor { add => HookEndpoint<orig_ctor>.Add(value); remove => HookEndpoint<orig_ctor>.Remove(value); }
        public delegate void orig_DrawSprites(global::LizardGraphics self, global::RoomCamera.SpriteLeaser sLeaser, global::RoomCamera rCam, float timeStacker, global::UnityEngine.Vector2 camPos);
        public delegate void hook_DrawSprites(orig_DrawSprites orig, global::LizardGraphics self, global::RoomCamera.SpriteLeaser sLeaser, global::RoomCamera rCam, float timeStacker, global::UnityEngine.Vector2 camPos);
        public static event hook_DrawSprites DrawSprites { add => HookEndpoint<orig_DrawSprites>.Add(value); remove => HookEndpoint<orig_DrawSprites>.Remove(value); }
        public delegate global::UnityEngine.Color orig_HeadColor(global::LizardGraphics self, float timeStacker);
        public delegate global::UnityEngine.Color hook_HeadColor(orig_HeadColor orig, global::LizardGraphics self, float timeStacker);
        public static event hook_HeadColor HeadColor { add => HookEndpoint<orig_HeadColor>.Add(value); remove => HookEndpoint<orig_HeadColor>.Remove(value); }
    }
    public static class LizardTongue
    {
        public delegate void orig_ctor(global::LizardTongue self, global::Lizard lizard);
        public delegate void hook_ctor(orig_ctor orig, global::LizardTongue self, global::Lizard lizard);
        public static event hook_ctor ctor { add => HookEndpoint<orig_ctor>.Add(value); remove => HookEndpoint<orig_ctor>.Remove(value); }
    }
    public static class LizardVoice
    {
        public delegate global::SoundID orig_GetMyVoiceTrigger(global::LizardVoice self);
        public delegate global::SoundID hook_GetMyVoiceTrigger(orig_GetMyVoiceTrigger orig, global::LizardVoice self);
        public static event hook_GetMyVoiceTrigger GetMyVoiceTrigger { add => HookEndpoint<orig_GetMyVoiceTrigger>.Add(value); remove => HookEndpoint<orig_GetMyVoiceTrigger>.Remove(value); }
    }
    public static class ScavengerAI
    {
        /// <summary>
        /// Unlike LizardAI above, ScavengerAI gets only the delegates for this relationship hook in
        /// this stub and no event, while HookGen emits the event for each such pair.
        /// </summary>
        public delegate global::CreatureTemplate.Relationship orig_IUseARelationshipTracker_UpdateDynamicRelationship(global::ScavengerAI self, global::RelationshipTracker.DynamicRelationship dRelation);
        public delegate global::CreatureTemplate.Relationship hook_IUseARelationshipTracker_UpdateDynamicRelationship(orig_IUseARelationshipTracker_UpdateDynamicRelationship orig, global::ScavengerAI self, global::RelationshipTracker.DynamicRelationship dRelation);
        /// <summary>
        /// CollectScore, WeaponScore and RealWeapon below do carry events, so in this class only
        /// the relationship hook lacks one.
        /// </summary>
        public delegate int orig_CollectScore(global::ScavengerAI self, global::PhysicalObject obj, bool weaponFiltered);
        public delegate int hook_CollectScore(orig_CollectScore orig, global::ScavengerAI self, global::PhysicalObject obj, bool weaponFiltered);
        public static event hook_CollectScore CollectScore { add => HookEndpoint<orig_CollectScore>.Add(value); remove => HookEndpoint<orig_CollectScore>.Remove(value); }
        public delegate int orig_WeaponScore(global::ScavengerAI self, global::PhysicalObject obj, bool pickupDropInsteadOfWeaponSelection);
        public delegate int hook_WeaponScore(orig_WeaponScore orig, global::ScavengerAI self, global::PhysicalObject obj, bool pickupDropInsteadOfWeaponSelection);
        public static event hook_WeaponScore WeaponScore { add => HookEndpoint<orig_WeaponScore>.Add(value); remove => HookEndpoint<orig_WeaponScore>.Remove(value); }
        public delegate bool orig_RealWeapon(global::ScavengerAI self, global::PhysicalObject obj);
        public delegate bool hook_RealWeapon(orig_RealWeapon orig, global::ScavengerAI self, global::PhysicalObject obj);
        public static event hook_RealWeapon RealWeapon { add => HookEndpoint<orig_RealWeapon>.Add(value); remove => HookEndpoint<orig_RealWeapon>.Remove(value); }
    }
    public static class BigSpiderAI
    {
        public delegate void orig_ctor(global::BigSpiderAI self, global::AbstractCreature creature, global::World world);
        public delegate void hook_ctor(orig_ctor orig, global::BigSpiderAI self, global::AbstractCreature creature, global::World world);
        public static event hook_ctor ctor { add => HookEndpoint<orig_ctor>.Add(value); remove => HookEndpoint<orig_ctor>.Remove(value); }
        public delegate void orig_Update(global::BigSpiderAI self);
        public delegate void hook_Update(orig_Update orig, global::BigSpiderAI self);
        public static event hook_Update Update { add => HookEndpoint<orig_Update>.Add(value); remove => HookEndpoint<orig_Update>.Remove(value); }
        public delegate void orig_ReactToNoise(global::BigSpiderAI self, global::NoiseTracker.TheorizedSource source, global::Noise.InGameNoise noise);
        public delegate void hook_ReactToNoise(orig_ReactToNoise orig, global::BigSpiderAI self, global::NoiseTracker.TheorizedSource source, global::Noise.InGameNoise noise);
        public static event hook_ReactToNoise ReactToNoise { add => HookEndpoint<orig_ReactToNoise>.Add(value); remove => HookEndpoint<orig_ReactToNoise>.Remove(value); }
        /// <summary>
        /// BigSpiderAI's relationship hook has only its delegates in this stub and no event, unlike
        /// HookGen output.
        /// </summary>
        public delegate global::CreatureTemplate.Relationship orig_IUseARelationshipTracker_UpdateDynamicRelationship(global::BigSpiderAI self, global::RelationshipTracker.DynamicRelationship dRelation);
        public delegate global::CreatureTemplate.Relationship hook_IUseARelationshipTracker_UpdateDynamicRelationship(orig_IUseARelationshipTracker_UpdateDynamicRelationship orig, global::BigSpiderAI self, global::RelationshipTracker.DynamicRelationship dRelation);
        /// <summary>
        /// The property getter hook likewise has no event here; HookGen names getter hooks with the
        /// get_ prefix and gives them an event too.
        /// </summary>
        public delegate float orig_get_ShyFromLight(global::BigSpiderAI self);
        public delegate float hook_get_ShyFromLight(orig_get_ShyFromLight orig, global::BigSpiderAI self);
        public static class SpiderSpitModule
        {
            /// <summary>
            /// SpitPosScore has no event in this stub, while Update and CanSpit below have one;
            /// HookGen would give all three an event.
            /// </summary>
            public delegate float orig_SpitPosScore(global::BigSpiderAI.SpiderSpitModule self, global::WorldCoordinate test);
            public delegate float hook_SpitPosScore(orig_SpitPosScore orig, global::BigSpiderAI.SpiderSpitModule self, global::WorldCoordinate test);
            public delegate void orig_Update(global::BigSpiderAI.SpiderSpitModule self);
            public delegate void hook_Update(orig_Update orig, global::BigSpiderAI.SpiderSpitModule self);
            public static event hook_Update Update { add => HookEndpoint<orig_Update>.Add(value); remove => HookEndpoint<orig_Update>.Remove(value); }
            public delegate bool orig_CanSpit(global::BigSpiderAI.SpiderSpitModule self);
            public delegate bool hook_CanSpit(orig_CanSpit orig, global::BigSpiderAI.SpiderSpitModule self);
            public static event hook_CanSpit CanSpit { add => HookEndpoint<orig_CanSpit>.Add(value); remove => HookEndpoint<orig_CanSpit>.Remove(value); }
        }
    }
    public static class BigSpider
    {
        /// <summary>
        /// Of the five BigSpider methods stubbed here, only TryInitiateSpit gets an event;
        /// get_CanJump, FlyingWeapon, Spit and Update have delegates alone, whereas HookGen
        /// declares an event for each.
        /// </summary>
        public delegate bool orig_get_CanJump(global::BigSpider self);
        public delegate bool hook_get_CanJump(orig_get_CanJump orig, global::BigSpider self);
        public delegate void orig_FlyingWeapon(global::BigSpider self, global::Weapon weapon);
        public delegate void hook_FlyingWeapon(orig_FlyingWeapon orig, global::BigSpider self, global::Weapon weapon);
        public delegate void orig_Spit(global::BigSpider self);
        public delegate void hook_Spit(orig_Spit orig, global::BigSpider self);
        public delegate void orig_TryInitiateSpit(global::BigSpider self);
        public delegate void hook_TryInitiateSpit(orig_TryInitiateSpit orig, global::BigSpider self);
        public static event hook_TryInitiateSpit TryInitiateSpit { add => HookEndpoint<orig_TryInitiateSpit>.Add(value); remove => HookEndpoint<orig_TryInitiateSpit>.Remove(value); }
        /// <summary>
        /// Update has no event here, unlike the generated BigSpider class.
        /// </summary>
        public delegate void orig_Update(global::BigSpider self, bool eu);
        public delegate void hook_Update(orig_Update orig, global::BigSpider self, bool eu);
    }
    public static class BodyPart
    {
        public delegate void orig_ConnectToPoint(global::BodyPart self, global::UnityEngine.Vector2 pnt, float connectionRad, bool push, float elasticMovement, global::UnityEngine.Vector2 hostVel, float adaptVel, float exaggerateVel);
        public delegate void hook_ConnectToPoint(orig_ConnectToPoint orig, global::BodyPart self, global::UnityEngine.Vector2 pnt, float connectionRad, bool push, float elasticMovement, global::UnityEngine.Vector2 hostVel, float adaptVel, float exaggerateVel);
        public static event hook_ConnectToPoint ConnectToPoint { add => HookEndpoint<orig_ConnectToPoint>.Add(value); remove => HookEndpoint<orig_ConnectToPoint>.Remove(value); }
    }
    public static class ItemSymbol
    {
        public delegate global::UnityEngine.Color orig_ColorForItem(global::AbstractPhysicalObject.AbstractObjectType itemType, int intData);
        public delegate global::UnityEngine.Color hook_ColorForItem(orig_ColorForItem orig, global::AbstractPhysicalObject.AbstractObjectType itemType, int intData);
        public static event hook_ColorForItem ColorForItem { add => HookEndpoint<orig_ColorForItem>.Add(value); remove => HookEndpoint<orig_ColorForItem>.Remove(value); }
        public delegate string orig_SpriteNameForItem(global::AbstractPhysicalObject.AbstractObjectType itemType, int intData);
        public delegate string hook_SpriteNameForItem(orig_SpriteNameForItem orig, global::AbstractPhysicalObject.AbstractObjectType itemType, int intData);
        public static event hook_SpriteNameForItem SpriteNameForItem { add => HookEndpoint<orig_SpriteNameForItem>.Add(value); remove => HookEndpoint<orig_SpriteNameForItem>.Remove(value); }
        public delegate global::IconSymbol.IconSymbolData? orig_SymbolDataFromItem(global::AbstractPhysicalObject item);
        public delegate global::IconSymbol.IconSymbolData? hook_SymbolDataFromItem(orig_SymbolDataFromItem orig, global::AbstractPhysicalObject item);
        public static event hook_SymbolDataFromItem SymbolDataFromItem { add => HookEndpoint<orig_SymbolDataFromItem>.Add(value); remove => HookEndpoint<orig_SymbolDataFromItem>.Remove(value); }
    }
    public static class CreatureSymbol
    {
        public delegate global::UnityEngine.Color orig_ColorOfCreature(global::IconSymbol.IconSymbolData iconData);
        public delegate global::UnityEngine.Color hook_ColorOfCreature(orig_ColorOfCreature orig, global::IconSymbol.IconSymbolData iconData);
        public static event hook_ColorOfCreature ColorOfCreature { add => HookEndpoint<orig_ColorOfCreature>.Add(value); remove => HookEndpoint<orig_ColorOfCreature>.Remove(value); }
        public delegate global::IconSymbol.IconSymbolData orig_SymbolDataFromCreature(global::AbstractCreature creature);
        public delegate global::IconSymbol.IconSymbolData hook_SymbolDataFromCreature(orig_SymbolDataFromCreature orig, global::AbstractCreature creature);
        public static event hook_SymbolDataFromCreature SymbolDataFromCreature { add => HookEndpoint<orig_SymbolDataFromCreature>.Add(value); remove => HookEndpoint<orig_SymbolDataFromCreature>.Remove(value); }
    }
    public static class AbstractPhysicalObject
    {
        public delegate void orig_Realize(global::AbstractPhysicalObject self);
        public delegate void hook_Realize(orig_Realize orig, global::AbstractPhysicalObject self);
        public static event hook_Realize Realize { add => HookEndpoint<orig_Realize>.Add(value); remove => HookEndpoint<orig_Realize>.Remove(value); }
    }
    public static class AbstractConsumable
    {
        public delegate bool orig_IsTypeConsumable(global::AbstractPhysicalObject.AbstractObjectType type);
        public delegate bool hook_IsTypeConsumable(orig_IsTypeConsumable orig, global::AbstractPhysicalObject.AbstractObjectType type);
        public static event hook_IsTypeConsumable IsTypeConsumable { add => HookEndpoint<orig_IsTypeConsumable>.Add(value); remove => HookEndpoint<orig_IsTypeConsumable>.Remove(value); }
    }
    public static class Explosion
    {
        /// <summary>
        /// Explosion.Update is stubbed with delegates only and no event, so a hook of this type
        /// cannot be attached through this stub as it could through HookGen's class.
        /// </summary>
        public delegate void orig_Update(global::Explosion self, bool eu);
        public delegate void hook_Update(orig_Update orig, global::Explosion self, bool eu);
    }
    public static class DropBugAbstractAI
    {
        public delegate void orig_ctor(global::DropBugAbstractAI self, global::World world, global::AbstractCreature parent);
        public delegate void hook_ctor(orig_ctor orig, global::DropBugAbstractAI self, global::World world, global::AbstractCreature parent);
        public static event hook_ctor ctor { add => HookEndpoint<orig_ctor>.Add(value); remove => HookEndpoint<orig_ctor>.Remove(value); }
    }
    public static class DropBugAI
    {
        public delegate bool orig_IUseItemTracker_TrackItem(global::DropBugAI self, global::AbstractPhysicalObject obj);
        public delegate bool hook_IUseItemTracker_TrackItem(orig_IUseItemTracker_TrackItem orig, global::DropBugAI self, global::AbstractPhysicalObject obj);
        public static event hook_IUseItemTracker_TrackItem IUseItemTracker_TrackItem { add => HookEndpoint<orig_IUseItemTracker_TrackItem>.Add(value); remove => HookEndpoint<orig_IUseItemTracker_TrackItem>.Remove(value); }
    }
    public static class PlacedObject
    {
        public delegate void orig_GenerateEmptyData(global::PlacedObject self);
        public delegate void hook_GenerateEmptyData(orig_GenerateEmptyData orig, global::PlacedObject self);
        public static event hook_GenerateEmptyData GenerateEmptyData { add => HookEndpoint<orig_GenerateEmptyData>.Add(value); remove => HookEndpoint<orig_GenerateEmptyData>.Remove(value); }
    }
    public static class Room
    {
        public delegate void orig_Loaded(global::Room self);
        public delegate void hook_Loaded(orig_Loaded orig, global::Room self);
        public static event hook_Loaded Loaded { add => HookEndpoint<orig_Loaded>.Add(value); remove => HookEndpoint<orig_Loaded>.Remove(value); }
        public delegate void orig_SpawnMultiplayerItem(global::Room self, global::PlacedObject placedObj);
        public delegate void hook_SpawnMultiplayerItem(orig_SpawnMultiplayerItem orig, global::Room self, global::PlacedObject placedObj);
        public static event hook_SpawnMultiplayerItem SpawnMultiplayerItem { add => HookEndpoint<orig_SpawnMultiplayerItem>.Add(value); remove => HookEndpoint<orig_SpawnMultiplayerItem>.Remove(value); }
    }
    public static class SLOracleBehaviorHasMark
    {
        public delegate void orig_GrabObject(global::SLOracleBehaviorHasMark self, global::PhysicalObject item);
        public delegate void hook_GrabObject(orig_GrabObject orig, global::SLOracleBehaviorHasMark self, global::PhysicalObject item);
        public static event hook_GrabObject GrabObject { add => HookEndpoint<orig_GrabObject>.Add(value); remove => HookEndpoint<orig_GrabObject>.Remove(value); }
        public delegate global::SLOracleBehaviorHasMark.MiscItemType orig_TypeOfMiscItem(global::SLOracleBehaviorHasMark self, global::PhysicalObject testItem);
        public delegate global::SLOracleBehaviorHasMark.MiscItemType hook_TypeOfMiscItem(orig_TypeOfMiscItem orig, global::SLOracleBehaviorHasMark self, global::PhysicalObject testItem);
        public static event hook_TypeOfMiscItem TypeOfMiscItem { add => HookEndpoint<orig_TypeOfMiscItem>.Add(value); remove => HookEndpoint<orig_TypeOfMiscItem>.Remove(value); }
        public static class MoonConversation
        {
            public delegate void orig_AddEvents(global::SLOracleBehaviorHasMark.MoonConversation self);
            public delegate void hook_AddEvents(orig_AddEvents orig, global::SLOracleBehaviorHasMark.MoonConversation self);
            public static event hook_AddEvents AddEvents { add => HookEndpoint<orig_AddEvents>.Add(value); remove => HookEndpoint<orig_AddEvents>.Remove(value); }
        }
    }
    public static class Player
    {
        public delegate void orig_Update(global::Player self, bool eu);
        public delegate void hook_Update(orig_Update orig, global::Player self, bool eu);
        public static event hook_Update Update { add => HookEndpoint<orig_Update>.Add(value); remove => HookEndpoint<orig_Update>.Remove(value); }
        public delegate bool orig_CanBeSwallowed(global::Player self, global::PhysicalObject testObj);
        public delegate bool hook_CanBeSwallowed(orig_CanBeSwallowed orig, global::Player self, global::PhysicalObject testObj);
        public static event hook_CanBeSwallowed CanBeSwallowed { add => HookEndpoint<orig_CanBeSwallowed>.Add(value); remove => HookEndpoint<orig_CanBeSwallowed>.Remove(value); }
        public delegate global::Player.ObjectGrabability orig_Grabability(global::Player self, global::PhysicalObject obj);
        public delegate global::Player.ObjectGrabability hook_Grabability(orig_Grabability orig, global::Player self, global::PhysicalObject obj);
        public static event hook_Grabability Grabability { add => HookEndpoint<orig_Grabability>.Add(value); remove => HookEndpoint<orig_Grabability>.Remove(value); }
        public delegate bool orig_IsObjectThrowable(global::Player self, global::PhysicalObject obj);
        public delegate bool hook_IsObjectThrowable(orig_IsObjectThrowable orig, global::Player self, global::PhysicalObject obj);
        public static event hook_IsObjectThrowable IsObjectThrowable { add => HookEndpoint<orig_IsObjectThrowable>.Add(value); remove => HookEndpoint<orig_IsObjectThrowable>.Remove(value); }
    }
    public static class Creature
    {
        public delegate void orig_Update(global::Creature self, bool eu);
        public delegate void hook_Update(orig_Update orig, global::Creature self, bool eu);
        public static event hook_Update Update { add => HookEndpoint<orig_Update>.Add(value); remove => HookEndpoint<orig_Update>.Remove(value); }
    }
    public static class SaveState
    {
        public delegate global::AbstractPhysicalObject orig_AbstractPhysicalObjectFromString(global::World world, string objString);
        public delegate global::AbstractPhysicalObject hook_AbstractPhysicalObjectFromString(orig_AbstractPhysicalObjectFromString orig, global::World world, string objString);
        public static event hook_AbstractPhysicalObjectFromString AbstractPhysicalObjectFromString { add => HookEndpoint<orig_AbstractPhysicalObjectFromString>.Add(value); remove => HookEndpoint<orig_AbstractPhysicalObjectFromString>.Remove(value); }
    }
    public static class Scavenger
    {
        /// <summary>
        /// PickUpAndPlaceInInventory has no event in this stub, unlike HookGen output, which pairs
        /// each orig/hook delegate with an event.
        /// </summary>
        public delegate void orig_PickUpAndPlaceInInventory(global::Scavenger self, global::PhysicalObject obj);
        public delegate void hook_PickUpAndPlaceInInventory(orig_PickUpAndPlaceInInventory orig, global::Scavenger self, global::PhysicalObject obj);
    }
    public static class ScavengerAbstractAI
    {
        public delegate void orig_ReGearInDen(global::ScavengerAbstractAI self);
        public delegate void hook_ReGearInDen(orig_ReGearInDen orig, global::ScavengerAbstractAI self);
        public static event hook_ReGearInDen ReGearInDen { add => HookEndpoint<orig_ReGearInDen>.Add(value); remove => HookEndpoint<orig_ReGearInDen>.Remove(value); }
    }
    public static class Conversation
    {
        public delegate global::Conversation.ID orig_DataPearlToConversation(global::DataPearl.AbstractDataPearl.DataPearlType type);
        public delegate global::Conversation.ID hook_DataPearlToConversation(orig_DataPearlToConversation orig, global::DataPearl.AbstractDataPearl.DataPearlType type);
        public static event hook_DataPearlToConversation DataPearlToConversation { add => HookEndpoint<orig_DataPearlToConversation>.Add(value); remove => HookEndpoint<orig_DataPearlToConversation>.Remove(value); }
    }
    public static class DataPearl
    {
        /// <summary>
        /// Neither DataPearl method here has an event in this stub; HookGen would emit Update and
        /// TerrainImpact events alongside these delegates.
        /// </summary>
        public delegate void orig_Update(global::DataPearl self, bool eu);
        public delegate void hook_Update(orig_Update orig, global::DataPearl self, bool eu);
        /// <summary>
        /// TerrainImpact likewise has delegates only and no event.
        /// </summary>
        public delegate void orig_TerrainImpact(global::DataPearl self, int chunk, global::RWCustom.IntVector2 direction, float speed, bool firstContact);
        public delegate void hook_TerrainImpact(orig_TerrainImpact orig, global::DataPearl self, int chunk, global::RWCustom.IntVector2 direction, float speed, bool firstContact);
    }
    public static class ArenaGameSession
    {
        public delegate void orig_SpawnItem(global::ArenaGameSession self, global::Room room, global::PlacedObject placedObj);
        public delegate void hook_SpawnItem(orig_SpawnItem orig, global::ArenaGameSession self, global::Room room, global::PlacedObject placedObj);
        public static event hook_SpawnItem SpawnItem { add => HookEndpoint<orig_SpawnItem>.Add(value); remove => HookEndpoint<orig_SpawnItem>.Remove(value); }
    }
    public static class SandboxGameSession
    {
        public delegate void orig_SpawnEntity(global::SandboxGameSession self, global::ArenaBehaviors.SandboxEditor.PlacedIconData p);
        public delegate void hook_SpawnEntity(orig_SpawnEntity orig, global::SandboxGameSession self, global::ArenaBehaviors.SandboxEditor.PlacedIconData p);
        public static event hook_SpawnEntity SpawnEntity { add => HookEndpoint<orig_SpawnEntity>.Add(value); remove => HookEndpoint<orig_SpawnEntity>.Remove(value); }
    }
    public static class StaticWorld
    {
        public delegate void orig_InitStaticWorld();
        public delegate void hook_InitStaticWorld(orig_InitStaticWorld orig);
        public static event hook_InitStaticWorld InitStaticWorld { add => HookEndpoint<orig_InitStaticWorld>.Add(value); remove => HookEndpoint<orig_InitStaticWorld>.Remove(value); }
    }
}

namespace On.LizardCosmetics
{
    public static class BumpHawk
    {
        public delegate void orig_DrawSprites(global::LizardCosmetics.BumpHawk self, global::RoomCamera.SpriteLeaser sLeaser, global::RoomCamera rCam, float timeStacker, global::UnityEngine.Vector2 camPos);
        public delegate void hook_DrawSprites(orig_DrawSprites orig, global::LizardCosmetics.BumpHawk self, global::RoomCamera.SpriteLeaser sLeaser, global::RoomCamera rCam, float timeStacker, global::UnityEngine.Vector2 camPos);
        public static event hook_DrawSprites DrawSprites { add => HookEndpoint<orig_DrawSprites>.Add(value); remove => HookEndpoint<orig_DrawSprites>.Remove(value); }
    }
    public static class LongBodyScales
    {
        public delegate void orig_DrawSprites(global::LizardCosmetics.LongBodyScales self, global::RoomCamera.SpriteLeaser sLeaser, global::RoomCamera rCam, float timeStacker, global::UnityEngine.Vector2 camPos);
        public delegate void hook_DrawSprites(orig_DrawSprites orig, global::LizardCosmetics.LongBodyScales self, global::RoomCamera.SpriteLeaser sLeaser, global::RoomCamera rCam, float timeStacker, global::UnityEngine.Vector2 camPos);
        public static event hook_DrawSprites DrawSprites { add => HookEndpoint<orig_DrawSprites>.Add(value); remove => HookEndpoint<orig_DrawSprites>.Remove(value); }
    }
    public static class TailFin
    {
        public delegate void orig_DrawSprites(global::LizardCosmetics.TailFin self, global::RoomCamera.SpriteLeaser sLeaser, global::RoomCamera rCam, float timeStacker, global::UnityEngine.Vector2 camPos);
        public delegate void hook_DrawSprites(orig_DrawSprites orig, global::LizardCosmetics.TailFin self, global::RoomCamera.SpriteLeaser sLeaser, global::RoomCamera rCam, float timeStacker, global::UnityEngine.Vector2 camPos);
        public static event hook_DrawSprites DrawSprites { add => HookEndpoint<orig_DrawSprites>.Add(value); remove => HookEndpoint<orig_DrawSprites>.Remove(value); }
    }
    public static class SpineSpikes
    {
        public delegate void orig_DrawSprites(global::LizardCosmetics.SpineSpikes self, global::RoomCamera.SpriteLeaser sLeaser, global::RoomCamera rCam, float timeStacker, global::UnityEngine.Vector2 camPos);
        public delegate void hook_DrawSprites(orig_DrawSprites orig, global::LizardCosmetics.SpineSpikes self, global::RoomCamera.SpriteLeaser sLeaser, global::RoomCamera rCam, float timeStacker, global::UnityEngine.Vector2 camPos);
        public static event hook_DrawSprites DrawSprites { add => HookEndpoint<orig_DrawSprites>.Add(value); remove => HookEndpoint<orig_DrawSprites>.Remove(value); }
    }
    public static class WingScales
    {
        public delegate void orig_DrawSprites(global::LizardCosmetics.WingScales self, global::RoomCamera.SpriteLeaser sLeaser, global::RoomCamera rCam, float timeStacker, global::UnityEngine.Vector2 camPos);
        public delegate void hook_DrawSprites(orig_DrawSprites orig, global::LizardCosmetics.WingScales self, global::RoomCamera.SpriteLeaser sLeaser, global::RoomCamera rCam, float timeStacker, global::UnityEngine.Vector2 camPos);
        public static event hook_DrawSprites DrawSprites { add => HookEndpoint<orig_DrawSprites>.Add(value); remove => HookEndpoint<orig_DrawSprites>.Remove(value); }
    }
}

namespace On.DevInterface
{
    public static class ObjectsPage
    {
        public delegate void orig_CreateObjRep(global::DevInterface.ObjectsPage self, global::PlacedObject.Type tp, global::PlacedObject pObj);
        public delegate void hook_CreateObjRep(orig_CreateObjRep orig, global::DevInterface.ObjectsPage self, global::PlacedObject.Type tp, global::PlacedObject pObj);
        public static event hook_CreateObjRep CreateObjRep { add => HookEndpoint<orig_CreateObjRep>.Add(value); remove => HookEndpoint<orig_CreateObjRep>.Remove(value); }
        public delegate global::DevInterface.ObjectsPage.DevObjectCategories orig_DevObjectGetCategoryFromPlacedType(global::DevInterface.ObjectsPage self, global::PlacedObject.Type type);
        public delegate global::DevInterface.ObjectsPage.DevObjectCategories hook_DevObjectGetCategoryFromPlacedType(orig_DevObjectGetCategoryFromPlacedType orig, global::DevInterface.ObjectsPage self, global::PlacedObject.Type type);
        public static event hook_DevObjectGetCategoryFromPlacedType DevObjectGetCategoryFromPlacedType { add => HookEndpoint<orig_DevObjectGetCategoryFromPlacedType>.Add(value); remove => HookEndpoint<orig_DevObjectGetCategoryFromPlacedType>.Remove(value); }
    }
}

namespace On.Music
{
    public static class MusicPlayer
    {
        public delegate void orig_RainRequestStopSong(global::Music.MusicPlayer self);
        public delegate void hook_RainRequestStopSong(orig_RainRequestStopSong orig, global::Music.MusicPlayer self);
        public static event hook_RainRequestStopSong RainRequestStopSong { add => HookEndpoint<orig_RainRequestStopSong>.Add(value); remove => HookEndpoint<orig_RainRequestStopSong>.Remove(value); }
    }
}

namespace On.Fisobs.Sandbox
{
    public static class SandboxRegistry
    {
        /// <summary>
        /// Only the orig delegate is declared for this method in this stub, with no hook delegate
        /// and no event; HookGen output for a hooked method gives all three. Its parameters include
        /// the game's own On.SandboxGameSession.orig_SpawnEntity, so it takes the next delegate in
        /// a SpawnEntity hook chain as an argument.
        /// </summary>
        public delegate void orig_SpawnEntity(global::Fisobs.Sandbox.SandboxRegistry self, global::On.SandboxGameSession.orig_SpawnEntity orig, global::SandboxGameSession session, global::ArenaBehaviors.SandboxEditor.PlacedIconData p);
    }
}
