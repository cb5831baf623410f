// Stand-in for the game's LizardAI: behaviour choice, gifts, relationships and the spit tracker
using System;
using System.Collections.Generic;
using MonoMod.RuntimeDetour;
using RWCustom;
using UnityEngine;

public class LizardAI : ArtificialIntelligence, IUseARelationshipTracker
{
    public class Behavior : ExtEnum<Behavior>
    {
        public Behavior(string value, bool register = false) : base(value, register) { }
        public static readonly Behavior Idle = new Behavior("Idle", true);
        public static readonly Behavior Travelling = new Behavior("Travelling", true);
        public static readonly Behavior Hunt = new Behavior("Hunt", true);
        public static readonly Behavior Flee = new Behavior("Flee", true);
        public static readonly Behavior FollowFriend = new Behavior("FollowFriend", true);
        public static readonly Behavior ActingOutMission = new Behavior("ActingOutMission", true);
        public static readonly Behavior InvestigateSound = new Behavior("InvestigateSound", true);
        public static readonly Behavior ReturnPrey = new Behavior("ReturnPrey", true);
        public static readonly Behavior GoToSpitPos = new Behavior("GoToSpitPos", true);
    }

    public class LizardSpitTracker : AIModule
    {
        public LizardAI lizardAI;
        public bool wantToSpit, spitting;
        public WorldCoordinate wantToSpitAtPos, spitFromPos;
        public int goToSpitPosCounter, delay;

        public LizardSpitTracker(LizardAI AI) : base(AI) { lizardAI = AI; }

        public float SpitFromPosScore(WorldCoordinate testPos) => HookEndpoint<On.LizardAI.LizardSpitTracker.orig_SpitFromPosScore>.Chain(this, testPos);
        private float orig_SpitFromPosScore(WorldCoordinate testPos) => -testPos.Tile.FloatDist(wantToSpitAtPos.Tile);

        public override void Update()
        {
            if (delay > 0) delay--;
            Tracker.CreatureRepresentation prey = lizardAI.preyTracker.MostAttractivePrey;
            wantToSpit = prey != null;
            if (wantToSpit) wantToSpitAtPos = prey.BestGuessForPosition();
            spitting = wantToSpit && delay < 1 && lizardAI.creature.realizedCreature?.room?.VisualContact(lizardAI.lizard.mainBodyChunk.pos, lizardAI.lizard.room.MiddleOfTile(wantToSpitAtPos)) == true;
        }
    }

    public Behavior behavior = Behavior.Idle;
    public float currentUtility, runSpeed, hunger = 0.5f;
    public int attemptBiteFrames;
    public LizardSpitTracker redSpitAI;
    public PreyTracker preyTracker;
    public NoiseTracker noiseTracker;
    public StuckTracker stuckTracker;
    public FriendTracker friendTracker;

    public LizardAI(AbstractCreature creature, World world) : base(creature, world)
    {
        AddModule(new Tracker(this));
        AddModule(new RelationshipTracker(this));
        AddModule(preyTracker = new PreyTracker(this, 5, 1f, 5f, 150f, 0.05f));
        AddModule(noiseTracker = new NoiseTracker(this));
        AddModule(stuckTracker = new StuckTracker(this));
        AddModule(friendTracker = new FriendTracker(this));
        utilityComparer.AddComparedModule(preyTracker, null, 1f, 1.1f);
        if (creature.creatureTemplate.type == CreatureTemplate.Type.RedLizard) AddModule(redSpitAI = new LizardSpitTracker(this));
    }

    public Lizard lizard => creature.realizedCreature as Lizard;
    public float TravelUtility => 0.1f;

    public override void Update()
    {
        base.Update();
        utilityComparer.Update();
        behavior = DetermineBehavior();
    }

    public Behavior DetermineBehavior() => HookEndpoint<On.LizardAI.orig_DetermineBehavior>.Chain(this);
    private Behavior orig_DetermineBehavior()
    {
        currentUtility = utilityComparer.HighestUtility();
        AIModule m = utilityComparer.HighestUtilityModule();
        if (currentUtility < 0.1f) return Behavior.Idle;
        // This stub only ever gives Idle, Hunt or Travelling, and Hunt only when the prey tracker
        // leads; the game's lizard AI also picks the other behaviours, such as Flee or
        // FollowFriend.
        return m is PreyTracker ? Behavior.Hunt : Behavior.Travelling;
    }

    public bool UnpleasantFallRisk(IntVector2 tile) => lizard?.room != null && !lizard.room.GetTile(tile.x, tile.y - 1).Solid && !lizard.room.GetTile(tile.x, tile.y - 2).Solid;
    public bool FallRisk(IntVector2 tile) => UnpleasantFallRisk(tile);

    /// <summary>
    /// Reads only the social-memory like for that creature; the game's version also weighs further
    /// state, such as community reputation.
    /// </summary>
    public float LikeOfPlayer(Tracker.CreatureRepresentation player) => creature.state.socialMemory.GetLike(player.representedCreature.ID);

    CreatureTemplate.Relationship IUseARelationshipTracker.UpdateDynamicRelationship(RelationshipTracker.DynamicRelationship dRelation) => IUseARelationshipTracker_UpdateDynamicRelationship(dRelation);
    public CreatureTemplate.Relationship IUseARelationshipTracker_UpdateDynamicRelationship(RelationshipTracker.DynamicRelationship dRelation) => HookEndpoint<On.LizardAI.orig_IUseARelationshipTracker_UpdateDynamicRelationship>.Chain(this, dRelation);
    /// <summary>
    /// Returns the template's fixed relationship to the other creature's type; the game's lizard AI
    /// adjusts it from live state such as friendship.
    /// </summary>
    private CreatureTemplate.Relationship orig_IUseARelationshipTracker_UpdateDynamicRelationship(RelationshipTracker.DynamicRelationship dRelation) =>
        creature.creatureTemplate.CreatureRelationship(dRelation.trackerRep.representedCreature.creatureTemplate);

    /// <summary>A creature given by one that is not hated is accepted: the giver is liked more and known.</summary>
    public void GiftRecieved(SocialEventRecognizer.OwnedItemOnGround giftOfferedToMe) => HookEndpoint<On.LizardAI.orig_GiftRecieved>.Chain(this, giftOfferedToMe);
    private void orig_GiftRecieved(SocialEventRecognizer.OwnedItemOnGround giftOfferedToMe)
    {
        bool accepted = false;
        SocialMemory.Relationship relationship = creature.state.socialMemory.GetOrInitiateRelationship(giftOfferedToMe.owner.abstractCreature.ID);
        if (relationship.like > -0.9f && giftOfferedToMe.item is Creature)
        {
            accepted = true;
        }
        if (accepted)
        {
            relationship.like = Mathf.Min(1f, relationship.like + 0.3f);
            relationship.know = 1f;
            friendTracker.giftOfferedToMe = null;
        }
    }
}
