// Stand-in for MonoMod HookGen's IL.* classes: IL manipulator events for each IL-hooked game method
using MonoMod.Cil;
using MonoMod.RuntimeDetour;

namespace IL
{
    /// <summary>
    /// Only the methods listed here get IL events in this stub, whereas HookGen generates an event
    /// for each method of the game.
    /// </summary>
    public static class RainWorld
    {
        public static event ILContext.Manipulator BuildTokenCache { add => HookEndpoint<global::On.RainWorld.orig_BuildTokenCache>.AddIL(value); remove => HookEndpoint<global::On.RainWorld.orig_BuildTokenCache>.RemoveIL(value); }
    }
    public static class AbstractCreature
    {
        public static event ILContext.Manipulator OpportunityToEnterDen { add => HookEndpoint<global::On.AbstractCreature.orig_OpportunityToEnterDen>.AddIL(value); remove => HookEndpoint<global::On.AbstractCreature.orig_OpportunityToEnterDen>.RemoveIL(value); }
    }
    public static class AbstractCreatureAI
    {
        public static event ILContext.Manipulator AbstractBehavior { add => HookEndpoint<global::On.AbstractCreatureAI.orig_AbstractBehavior>.AddIL(value); remove => HookEndpoint<global::On.AbstractCreatureAI.orig_AbstractBehavior>.RemoveIL(value); }
    }
    public static class Lizard
    {
        public static event ILContext.Manipulator ActAnimation { add => HookEndpoint<global::On.Lizard.orig_ActAnimation>.AddIL(value); remove => HookEndpoint<global::On.Lizard.orig_ActAnimation>.RemoveIL(value); }
        public static event ILContext.Manipulator CarryObject { add => HookEndpoint<global::On.Lizard.orig_CarryObject>.AddIL(value); remove => HookEndpoint<global::On.Lizard.orig_CarryObject>.RemoveIL(value); }
    }
    public static class LizardAI
    {
        public static event ILContext.Manipulator GiftRecieved { add => HookEndpoint<global::On.LizardAI.orig_GiftRecieved>.AddIL(value); remove => HookEndpoint<global::On.LizardAI.orig_GiftRecieved>.RemoveIL(value); }
    }
    public static class ScavengerAI
    {
        public static event ILContext.Manipulator IUseARelationshipTracker_UpdateDynamicRelationship { add => HookEndpoint<global::On.ScavengerAI.orig_IUseARelationshipTracker_UpdateDynamicRelationship>.AddIL(value); remove => HookEndpoint<global::On.ScavengerAI.orig_IUseARelationshipTracker_UpdateDynamicRelationship>.RemoveIL(value); }
    }
    public static class BigSpiderAI
    {
        public static event ILContext.Manipulator Update { add => HookEndpoint<global::On.BigSpiderAI.orig_Update>.AddIL(value); remove => HookEndpoint<global::On.BigSpiderAI.orig_Update>.RemoveIL(value); }
        public static event ILContext.Manipulator IUseARelationshipTracker_UpdateDynamicRelationship { add => HookEndpoint<global::On.BigSpiderAI.orig_IUseARelationshipTracker_UpdateDynamicRelationship>.AddIL(value); remove => HookEndpoint<global::On.BigSpiderAI.orig_IUseARelationshipTracker_UpdateDynamicRelationship>.RemoveIL(value); }
        public static class SpiderSpitModule
        {
            public static event ILContext.Manipulator SpitPosScore { add => HookEndpoint<global::On.BigSpiderAI.SpiderSpitModule.orig_SpitPosScore>.AddIL(value); remove => HookEndpoint<global::On.BigSpiderAI.SpiderSpitModule.orig_SpitPosScore>.RemoveIL(value); }
        }
    }
    public static class BigSpider
    {
        public static event ILContext.Manipulator FlyingWeapon { add => HookEndpoint<global::On.BigSpider.orig_FlyingWeapon>.AddIL(value); remove => HookEndpoint<global::On.BigSpider.orig_FlyingWeapon>.RemoveIL(value); }
        public static event ILContext.Manipulator Spit { add => HookEndpoint<global::On.BigSpider.orig_Spit>.AddIL(value); remove => HookEndpoint<global::On.BigSpider.orig_Spit>.RemoveIL(value); }
        public static event ILContext.Manipulator Update { add => HookEndpoint<global::On.BigSpider.orig_Update>.AddIL(value); remove => HookEndpoint<global::On.BigSpider.orig_Update>.RemoveIL(value); }
    }
    public static class Explosion
    {
        public static event ILContext.Manipulator Update { add => HookEndpoint<global::On.Explosion.orig_Update>.AddIL(value); remove => HookEndpoint<global::On.Explosion.orig_Update>.RemoveIL(value); }
    }
    public static class Scavenger
    {
        public static event ILContext.Manipulator PickUpAndPlaceInInventory { add => HookEndpoint<global::On.Scavenger.orig_PickUpAndPlaceInInventory>.AddIL(value); remove => HookEndpoint<global::On.Scavenger.orig_PickUpAndPlaceInInventory>.RemoveIL(value); }
    }
    public static class DataPearl
    {
        public static event ILContext.Manipulator Update { add => HookEndpoint<global::On.DataPearl.orig_Update>.AddIL(value); remove => HookEndpoint<global::On.DataPearl.orig_Update>.RemoveIL(value); }
        public static event ILContext.Manipulator TerrainImpact { add => HookEndpoint<global::On.DataPearl.orig_TerrainImpact>.AddIL(value); remove => HookEndpoint<global::On.DataPearl.orig_TerrainImpact>.RemoveIL(value); }
    }
}
