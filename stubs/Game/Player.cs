// Stand-in for the game's Player (a slugcat) and the scavengers and drop bugs that the plug-in hooks
using System;
using System.Collections.Generic;
using MonoMod.RuntimeDetour;
using RWCustom;
using UnityEngine;

public class SlugcatStats
{
    public class Name : ExtEnum<Name>
    {
        public Name(string value, bool register = false) : base(value, register) { }
        public static readonly Name White = new Name("White", true);
    }
}

public class Player : Creature
{
    public class ObjectGrabability : ExtEnum<ObjectGrabability>
    {
        public ObjectGrabability(string value, bool register = false) : base(value, register) { }
        public static readonly ObjectGrabability CantGrab = new ObjectGrabability("CantGrab", true);
        public static readonly ObjectGrabability OneHand = new ObjectGrabability("OneHand", true);
        public static readonly ObjectGrabability TwoHands = new ObjectGrabability("TwoHands", true);
        public static readonly ObjectGrabability BigOneHand = new ObjectGrabability("BigOneHand", true);
        public static readonly ObjectGrabability Drag = new ObjectGrabability("Drag", true);
    }

    public struct InputPackage
    {
        public int x, y;
        public bool jmp, thrw, pckp;
    }

    public SlugcatStats.Name SlugCatClass = SlugcatStats.Name.White;
    public bool isNPC;
    public int foodInStomach;
    public List<PhysicalObject> eaten = new List<PhysicalObject>();

    public Player(AbstractCreature abstractCreature, World world) : base(abstractCreature, world)
    {
        bodyChunks = new[] { new BodyChunk(this, 0, default, 9f, 0.35f), new BodyChunk(this, 1, default, 8f, 0.35f) };
        bodyChunkConnections = new[] { new BodyChunkConnection(bodyChunks[0], bodyChunks[1], 17f, BodyChunkConnection.Type.Normal, 1f, 0.5f) };
        world.game.AlivePlayers.Add(abstractCreature);
    }

    /// <summary>In a shelter it stands where the door lets players out; the camera following it gets its HUD.</summary>
    public override void PlaceInRoom(Room placeRoom)
    {
        if (placeRoom.shelterDoor != null) abstractCreature.pos = placeRoom.GetWorldCoordinate(placeRoom.shelterDoor.playerSpawnPos);
        base.PlaceInRoom(placeRoom);
        placeRoom.game.cameras[0].hud ??= new HUD.HUD();
    }

    public override void Die()
    {
        base.Die();
        abstractCreature.world.game.AlivePlayers.Remove(abstractCreature);
    }

    public override void Update(bool eu) => HookEndpoint<On.Player.orig_Update>.Chain(this, eu);
    private void orig_Update(bool eu) => base.Update(eu);

    public void ObjectEaten(IPlayerEdible edible)
    {
        // Food is added with no upper limit in this stub, while the game's player caps what it
        // eats at its maximum food.
        foodInStomach += edible.FoodPoints;
        eaten.Add(edible as PhysicalObject);
    }

    public bool CanBeSwallowed(PhysicalObject testObj) => HookEndpoint<On.Player.orig_CanBeSwallowed>.Chain(this, testObj);
    /// <summary>
    /// Here any one-handed object that is not a creature can be swallowed, so every weapon, spears
    /// included, goes down; in the game a spear cannot be swallowed.
    /// </summary>
    private bool orig_CanBeSwallowed(PhysicalObject testObj) => testObj is DataPearl || !(testObj is Creature) && Grabability(testObj) == ObjectGrabability.OneHand;

    public ObjectGrabability Grabability(PhysicalObject obj) => HookEndpoint<On.Player.orig_Grabability>.Chain(this, obj);
    /// <summary>
    /// This stub sorts objects into only three groups: weapons and pearls are held in one hand,
    /// every creature is dragged, and all else is out of reach. The game's Grabability looks at
    /// many more object kinds and at creature size, so many items and creatures grab differently
    /// there.
    /// </summary>
    private ObjectGrabability orig_Grabability(PhysicalObject obj) => obj is Weapon || obj is DataPearl ? ObjectGrabability.OneHand : obj is Creature ? ObjectGrabability.Drag : ObjectGrabability.CantGrab;

    public bool IsObjectThrowable(PhysicalObject obj) => HookEndpoint<On.Player.orig_IsObjectThrowable>.Chain(this, obj);
    private bool orig_IsObjectThrowable(PhysicalObject obj) => obj is Weapon;

    /// <summary>Picks up an object with a free hand, or both hands for a two-handed one.</summary>
    public bool PickUp(PhysicalObject obj)
    {
        ObjectGrabability g = Grabability(obj);
        if (g == ObjectGrabability.CantGrab) return false;
        int hand = grasps[0] == null ? 0 : grasps[1] == null ? 1 : -1;
        if (hand < 0 || (g == ObjectGrabability.TwoHands && (grasps[0] != null || grasps[1] != null))) return false;
        if (!Grab(obj, hand, 0, Grasp.Shareability.CanOnlyShareWithNonExclusive, 0.5f, false, true)) return false;
        (obj as Weapon)?.PickedUp(this);
        return true;
    }

    /// <summary>Throws what the hand holds, when it is throwable.</summary>
    public void ThrowObject(int grasp, IntVector2 dir)
    {
        if (grasps[grasp]?.grabbed is Weapon w && IsObjectThrowable(w))
            w.Thrown(this, mainBodyChunk.pos + new Vector2(dir.x, dir.y) * 15f, mainBodyChunk.pos, dir, 1f, false);
    }

    /// <summary>Takes a bite of an edible held in the hand.</summary>
    public void BiteEdibleObject(int grasp, bool eu) => (grasps[grasp]?.grabbed as IPlayerEdible)?.BitByPlayer(grasps[grasp], eu);
}

public class Scavenger : Creature
{
    public Scavenger(AbstractCreature abstractCreature, World world) : base(abstractCreature, world)
    {
        grasps = new Grasp[4];
        bodyChunks = new[] { new BodyChunk(this, 0, default, 9f, 0.6f), new BodyChunk(this, 1, default, 9f, 0.6f) };
    }

    public new ScavengerAI AI => abstractCreature.abstractAI?.RealAI as ScavengerAI;

    /// <summary>Pearls go to the last hand, kept for trade; anything else to the first free one.</summary>
    public void PickUpAndPlaceInInventory(PhysicalObject obj) => HookEndpoint<On.Scavenger.orig_PickUpAndPlaceInInventory>.Chain(this, obj);
    private void orig_PickUpAndPlaceInInventory(PhysicalObject obj)
    {
        bool pearl = obj.abstractPhysicalObject.type == AbstractPhysicalObject.AbstractObjectType.DataPearl;
        int grasp = -1;
        if (pearl)
        {
            grasp = grasps.Length - 1;
        }
        for (int i = 0; i < grasps.Length - 1 && grasp < 0; i++)
        {
            if (grasps[i] == null)
            {
                grasp = i;
            }
        }
        if (grasp >= 0 && grasps[grasp] == null)
        {
            Grab(obj, grasp, 0, Grasp.Shareability.CanOnlyShareWithNonExclusive, 0.5f, false, false);
        }
    }
}

public class ScavengerAI : ArtificialIntelligence, IUseARelationshipTracker
{
    public class ViolenceType : ExtEnum<ViolenceType>
    {
        public ViolenceType(string value, bool register = false) : base(value, register) { }
        public static readonly ViolenceType None = new ViolenceType("None", true);
        public static readonly ViolenceType ForFun = new ViolenceType("ForFun", true);
        public static readonly ViolenceType Warning = new ViolenceType("Warning", true);
        public static readonly ViolenceType NonLethal = new ViolenceType("NonLethal", true);
        public static readonly ViolenceType Lethal = new ViolenceType("Lethal", true);
    }

    public ViolenceType currentViolenceType;

    public ScavengerAI(AbstractCreature creature, World world) : base(creature, world) { AddModule(new Tracker(this)); }

    public int CollectScore(PhysicalObject obj, bool weaponFiltered) => HookEndpoint<On.ScavengerAI.orig_CollectScore>.Chain(this, obj, weaponFiltered);
    /// <summary>
    /// These scores are fixed in this stub and weaponFiltered is ignored: 10 for a pearl, 2 for any
    /// weapon, 0 otherwise. The game's score varies by item kind far more finely.
    /// </summary>
    private int orig_CollectScore(PhysicalObject obj, bool weaponFiltered) => obj is DataPearl ? 10 : obj is Weapon ? 2 : 0;

    public int WeaponScore(PhysicalObject obj, bool pickupDropInsteadOfWeaponSelection) => HookEndpoint<On.ScavengerAI.orig_WeaponScore>.Chain(this, obj, pickupDropInsteadOfWeaponSelection);
    /// <summary>
    /// The flag is ignored and every weapon scores 1, whereas the game scores each weapon kind
    /// differently.
    /// </summary>
    private int orig_WeaponScore(PhysicalObject obj, bool pickupDropInsteadOfWeaponSelection) => obj is Weapon ? 1 : 0;

    public bool RealWeapon(PhysicalObject obj) => HookEndpoint<On.ScavengerAI.orig_RealWeapon>.Chain(this, obj);
    private bool orig_RealWeapon(PhysicalObject obj) => obj.abstractPhysicalObject.type == AbstractPhysicalObject.AbstractObjectType.Spear;

    CreatureTemplate.Relationship IUseARelationshipTracker.UpdateDynamicRelationship(RelationshipTracker.DynamicRelationship dRelation) => IUseARelationshipTracker_UpdateDynamicRelationship(dRelation);
    /// <summary>Creatures that hide as plants go unnoticed; the rest keep the template's relationship.</summary>
    public CreatureTemplate.Relationship IUseARelationshipTracker_UpdateDynamicRelationship(RelationshipTracker.DynamicRelationship dRelation) => HookEndpoint<On.ScavengerAI.orig_IUseARelationshipTracker_UpdateDynamicRelationship>.Chain(this, dRelation);
    private CreatureTemplate.Relationship orig_IUseARelationshipTracker_UpdateDynamicRelationship(RelationshipTracker.DynamicRelationship dRelation)
    {
        if (dRelation.trackerRep.representedCreature.creatureTemplate.type == CreatureTemplate.Type.PoleMimic || dRelation.trackerRep.representedCreature.creatureTemplate.type == CreatureTemplate.Type.TentaclePlant)
        {
            return new CreatureTemplate.Relationship(CreatureTemplate.Relationship.Type.Ignores, 0f);
        }
        return creature.creatureTemplate.CreatureRelationship(dRelation.trackerRep.representedCreature.creatureTemplate);
    }
}

public class ScavengerAbstractAI : AbstractCreatureAI
{
    public ScavengerAbstractAI(World world, AbstractCreature parent) : base(world, parent) { }

    /// <summary>Trades the carried pearls away in the den; the rest of the gear stays.</summary>
    public void ReGearInDen() => HookEndpoint<On.ScavengerAbstractAI.orig_ReGearInDen>.Chain(this);
    private void orig_ReGearInDen()
    {
        for (int i = parent.stuckObjects.Count - 1; i >= 0; i--)
            if (parent.stuckObjects[i] is AbstractPhysicalObject.CreatureGripStick s && s.A == parent && s.B.type == AbstractPhysicalObject.AbstractObjectType.DataPearl) DropAndDestroy(s);
    }
}

public class DropBugAbstractAI : AbstractCreatureAI
{
    public DropBugAbstractAI(World world, AbstractCreature parent) : base(world, parent) => HookEndpoint<On.DropBugAbstractAI.orig_ctor>.Chain(this, world, parent);
    private void orig_ctor(World world, AbstractCreature parent) { }
}

public class DropBug : Creature
{
    public DropBug(AbstractCreature abstractCreature, World world) : base(abstractCreature, world) { bodyChunks = new[] { new BodyChunk(this, 0, default, 6f, 0.3f) }; }

    public override void Update(bool eu)
    {
        base.Update(eu);
        if (!dead && room != null) AI?.Update();
    }
}

public class DropBugAI : ArtificialIntelligence, IUseItemTracker
{
    public DropBugAI(AbstractCreature creature, World world) : base(creature, world) { AddModule(new ItemTracker(this)); }

    bool IUseItemTracker.TrackItem(AbstractPhysicalObject obj) => IUseItemTracker_TrackItem(obj);
    public bool IUseItemTracker_TrackItem(AbstractPhysicalObject obj) => HookEndpoint<On.DropBugAI.orig_IUseItemTracker_TrackItem>.Chain(this, obj);
    private bool orig_IUseItemTracker_TrackItem(AbstractPhysicalObject obj) => obj.type == AbstractPhysicalObject.AbstractObjectType.Spear;
}
