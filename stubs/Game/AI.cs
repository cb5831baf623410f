// Stand-in for the game's creature AI framework: AI modules, trackers, utility comparison and social memory
using System;
using System.Collections.Generic;
using RWCustom;
using UnityEngine;

public abstract class ArtificialIntelligence
{
    public AbstractCreature creature;
    public World world;
    public Tracker tracker;
    public UtilityComparer utilityComparer;
    public List<AIModule> modules = new List<AIModule>();

    protected ArtificialIntelligence(AbstractCreature creature, World world)
    {
        this.creature = creature; this.world = world;
        utilityComparer = new UtilityComparer(this);
    }

    public void AddModule(AIModule module) { modules.Add(module); if (module is Tracker t) tracker = t; }

    public virtual void Update()
    {
        for (int i = 0; i < modules.Count; i++) modules[i].Update();
    }

    public virtual void NewRoom(Room room) { }
    public virtual void NewArea(bool strandedFromExits) { }
    /// <summary>
    /// In this stub, bonus is ignored and sight is only the room's line test, while the game's
    /// version also weighs the creature's visual range, with bonus widening it.
    /// </summary>
    public bool VisualContact(Vector2 pos, float bonus) => creature.realizedCreature?.room?.VisualContact(creature.realizedCreature.mainBodyChunk.pos, pos) ?? false;
}

public abstract class AIModule
{
    public ArtificialIntelligence AI;
    protected AIModule(ArtificialIntelligence AI) { this.AI = AI; }
    public virtual void Update() { }
    public virtual float Utility() => 0f;
}

public static class FloatTweener
{
    public class TweenType : ExtEnum<TweenType>
    {
        public TweenType(string value, bool register = false) : base(value, register) { }
        public static readonly TweenType Lerp = new TweenType("Lerp", true);
    }
    public abstract class FloatTween { public abstract float Tween(float a, float b); }
    public class FloatTweenBasic : FloatTween
    {
        public TweenType type; public float speed;
        public FloatTweenBasic(TweenType type, float speed) { this.type = type; this.speed = speed; }
        /// <summary>
        /// type is ignored in this stub, so every tween is a plain lerp by speed, whereas the
        /// game's tween types move the value in different ways.
        /// </summary>
        public override float Tween(float a, float b) => Mathf.Lerp(a, b, speed);
    }
}

public class UtilityComparer
{
    public class UtilityTracker
    {
        public AIModule module; public FloatTweener.FloatTween smoother; public float weight, exponent, smoothedUtility;
    }

    public ArtificialIntelligence AI;
    public List<UtilityTracker> uTrackers = new List<UtilityTracker>();
    public UtilityComparer(ArtificialIntelligence AI) { this.AI = AI; }

    public void AddComparedModule(AIModule module, FloatTweener.FloatTween smoother, float weight, float exponent) =>
        uTrackers.Add(new UtilityTracker { module = module, smoother = smoother, weight = weight, exponent = exponent });

    public void Update()
    {
        foreach (UtilityTracker u in uTrackers)
        {
            float raw = Mathf.Pow(u.module.Utility(), u.exponent) * u.weight;
            u.smoothedUtility = u.smoother == null ? raw : u.smoother.Tween(u.smoothedUtility, raw);
        }
    }

    public float HighestUtility() { float h = 0f; foreach (UtilityTracker u in uTrackers) h = Mathf.Max(h, u.smoothedUtility); return h; }

    public AIModule HighestUtilityModule()
    {
        UtilityTracker best = null;
        foreach (UtilityTracker u in uTrackers) if (best == null || u.smoothedUtility > best.smoothedUtility) best = u;
        return best?.module;
    }
}

public class Tracker : AIModule
{
    public class CreatureRepresentation
    {
        public Tracker parent;
        public AbstractCreature representedCreature;
        public bool VisualContact;
        public RelationshipTracker.DynamicRelationship dynamicRelationship;
        public CreatureRepresentation(Tracker parent, AbstractCreature representedCreature) { this.parent = parent; this.representedCreature = representedCreature; }
        /// <summary>
        /// This stub returns the creature's true position even when it is out of sight, while the
        /// game's tracker guesses from where the creature was last seen.
        /// </summary>
        public WorldCoordinate BestGuessForPosition() => representedCreature.pos;
    }

    public List<CreatureRepresentation> creatures = new List<CreatureRepresentation>();
    public Tracker(ArtificialIntelligence AI) : base(AI) { }

    /// <summary>Each creature in the room that the AI has visual contact with is seen: its representation is made or refreshed.</summary>
    public override void Update()
    {
        for (int i = 0; i < creatures.Count; i++) creatures[i].VisualContact = false;
        Room room = AI.creature.realizedCreature?.room;
        for (int i = 0; room != null && i < room.abstractRoom.creatures.Count; i++)
        {
            Creature c = room.abstractRoom.creatures[i].realizedCreature;
            if (c != null && c != AI.creature.realizedCreature && AI.VisualContact(c.mainBodyChunk.pos, 0f)) RepresentationForCreature(c.abstractCreature, true).VisualContact = true;
        }
    }

    public CreatureRepresentation RepresentationForCreature(AbstractCreature crit, bool addIfMissing)
    {
        foreach (CreatureRepresentation r in creatures) if (r.representedCreature == crit) return r;
        if (!addIfMissing) return null;
        CreatureRepresentation n = new CreatureRepresentation(this, crit);
        creatures.Add(n);
        return n;
    }
}

public class RelationshipTracker : AIModule
{
    public class DynamicRelationship
    {
        public RelationshipTracker rt;
        public Tracker.CreatureRepresentation trackerRep;
        public CreatureTemplate.Relationship currentRelationship;
        public DynamicRelationship(RelationshipTracker rt, Tracker.CreatureRepresentation trackerRep, CreatureTemplate.Relationship initialRelationship) { this.rt = rt; this.trackerRep = trackerRep; currentRelationship = initialRelationship; }
    }
    public RelationshipTracker(ArtificialIntelligence AI) : base(AI) { }

    /// <summary>Asks the AI how it stands to each tracked creature and keeps the answer as the relationship it acts on.</summary>
    public override void Update()
    {
        for (int i = 0; i < AI.tracker.creatures.Count; i++)
        {
            Tracker.CreatureRepresentation rep = AI.tracker.creatures[i];
            rep.dynamicRelationship ??= new DynamicRelationship(this, rep, AI.creature.creatureTemplate.CreatureRelationship(rep.representedCreature.creatureTemplate));
            rep.dynamicRelationship.currentRelationship = ((IUseARelationshipTracker)AI).UpdateDynamicRelationship(rep.dynamicRelationship);
        }
    }
}

public interface IUseARelationshipTracker
{
    CreatureTemplate.Relationship UpdateDynamicRelationship(RelationshipTracker.DynamicRelationship dRelation);
}

public interface IReactToNoises
{
    void ReactToNoise(NoiseTracker.TheorizedSource source, Noise.InGameNoise noise);
}

public interface IUseItemTracker
{
    bool TrackItem(AbstractPhysicalObject obj);
}

/// <summary>Tracks the items in its creature's room that its AI says it wants to track.</summary>
public class ItemTracker : AIModule
{
    public List<AbstractPhysicalObject> items = new List<AbstractPhysicalObject>();
    public ItemTracker(ArtificialIntelligence AI) : base(AI) { }

    public override void Update()
    {
        foreach (AbstractWorldEntity e in AI.creature.Room.entities)
            if (e is AbstractPhysicalObject o && !items.Contains(o) && ((IUseItemTracker)AI).TrackItem(o)) items.Add(o);
    }
}

public class PreyTracker : AIModule
{
    public float frustrationSpeed, persistanceBias;
    public int giveUpOnUnreachablePrey;
    public List<Tracker.CreatureRepresentation> prey = new List<Tracker.CreatureRepresentation>();
    /// <summary>
    /// maxRememberedCreatures and both distances are ignored in this stub, and no Update fills
    /// prey, so the list stays empty unless set from outside; the game's PreyTracker picks prey
    /// from the tracker as it updates.
    /// </summary>
    public PreyTracker(ArtificialIntelligence AI, int maxRememberedCreatures, float persistanceBias, float sureToGetPreyDistance, float sureToLosePreyDistance, float frustrationSpeed) : base(AI)
    {
        this.persistanceBias = persistanceBias; this.frustrationSpeed = frustrationSpeed; giveUpOnUnreachablePrey = 400;
    }
    public void ForgetAllPrey() => prey.Clear();
    /// <summary>
    /// In this stub the first in the list stands for the best, while the game's PreyTracker rates
    /// each prey and returns the most attractive.
    /// </summary>
    public Tracker.CreatureRepresentation MostAttractivePrey => prey.Count > 0 ? prey[0] : null;
}

public class NoiseTracker : AIModule
{
    public class TheorizedSource { public Vector2 pos; }
    public float hearingSkill = 1f;
    /// <summary>
    /// With no Update in this stub, nothing here hears a noise or calls ReactToNoise, as the game's
    /// NoiseTracker does.
    /// </summary>
    public NoiseTracker(ArtificialIntelligence AI) : base(AI) { }
}

public class StuckTracker : AIModule
{
    public StuckTracker(ArtificialIntelligence AI) : base(AI) { }
}

public static class Noise
{
    public class InGameNoise
    {
        public Vector2 pos; public float strength, interesting; public PhysicalObject sourceObject;
        public InGameNoise(Vector2 pos, float strength, PhysicalObject sourceObject, float interesting) { this.pos = pos; this.strength = strength; this.sourceObject = sourceObject; this.interesting = interesting; }
    }
}

public class SocialMemory
{
    public class Relationship
    {
        public EntityID subjectID; public float like, tempLike, know;
        public Relationship(EntityID subjectID) { this.subjectID = subjectID; }
    }
    public List<Relationship> relationShips = new List<Relationship>();
    public Relationship GetOrInitiateRelationship(EntityID id)
    {
        foreach (Relationship r in relationShips) if (r.subjectID == id) return r;
        Relationship n = new Relationship(id);
        relationShips.Add(n);
        return n;
    }
    public float GetLike(EntityID id) => GetOrInitiateRelationship(id).like;
}

public class SocialEventRecognizer
{
    public class OwnedItemOnGround
    {
        public PhysicalObject item; public Creature owner; public int age;
        public OwnedItemOnGround(PhysicalObject item, Creature owner) { this.item = item; this.owner = owner; }
    }
    public Room room;
    public List<OwnedItemOnGround> ownedItemsOnGround = new List<OwnedItemOnGround>();
    public SocialEventRecognizer(Room room) { this.room = room; }
    public OwnedItemOnGround ItemOwnership(PhysicalObject item)
    {
        foreach (OwnedItemOnGround o in ownedItemsOnGround) if (o.item == item) return o;
        return null;
    }
}

public class FriendTracker : AIModule
{
    public SocialEventRecognizer.OwnedItemOnGround giftOfferedToMe;
    public FriendTracker(ArtificialIntelligence AI) : base(AI) { }

    /// <summary>An item lying where a player put it down is offered while the AI sees that player; the offered item taken up is a gift received.</summary>
    public override void Update()
    {
        SocialEventRecognizer social = AI.creature.realizedCreature?.room?.socialEventRecognizer;
        for (int i = 0; social != null && i < social.ownedItemsOnGround.Count; i++)
        {
            SocialEventRecognizer.OwnedItemOnGround owned = social.ownedItemsOnGround[i];
            Tracker.CreatureRepresentation rep = AI.tracker.RepresentationForCreature(owned.owner.abstractCreature, false);
            if (rep != null && rep.VisualContact && owned.item.grabbedBy.Count == 0) ItemOffered(rep, owned.item);
        }
        if (giftOfferedToMe != null && giftOfferedToMe.item.grabbedBy.Exists(g => g.grabber == AI.creature.realizedCreature)) (AI as LizardAI)?.GiftRecieved(giftOfferedToMe);
    }

    public void ItemOffered(Tracker.CreatureRepresentation subjectRep, PhysicalObject involvedItem) => MonoMod.RuntimeDetour.HookEndpoint<On.FriendTracker.orig_ItemOffered>.Chain(this, subjectRep, involvedItem);
    /// <summary>Only a creature (food) offered is taken as a gift.</summary>
    private void orig_ItemOffered(Tracker.CreatureRepresentation subjectRep, PhysicalObject involvedItem)
    {
        if (involvedItem is Creature) giftOfferedToMe = involvedItem.room?.socialEventRecognizer.ItemOwnership(involvedItem);
    }
}
