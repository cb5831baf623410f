// Stand-in for the game's AbstractCreature and its abstract AI: realizing, dens and carried objects
using System;
using System.Collections.Generic;
using MonoMod.RuntimeDetour;
using UnityEngine;

public class AbstractCreature : AbstractPhysicalObject
{
    public CreatureTemplate creatureTemplate;
    public CreatureState state;
    public AbstractCreatureAI abstractAI;
    public Creature realizedCreature => realizedObject as Creature;
    public bool superSizeMe;
    public int remainInDenCounter = -1;

    public AbstractCreature(World world, CreatureTemplate creatureTemplate, Creature realizedCreature, WorldCoordinate pos, EntityID ID) : base(world, AbstractObjectType.Creature, realizedCreature, pos, ID) =>
        HookEndpoint<On.AbstractCreature.orig_ctor>.Chain(this, world, creatureTemplate, realizedCreature, pos, ID);
    private void orig_ctor(World world, CreatureTemplate creatureTemplate, Creature realizedCreature, WorldCoordinate pos, EntityID ID)
    {
        this.creatureTemplate = creatureTemplate;
        state = creatureTemplate.type.value.Contains("Lizard") ? new LizardState(this) : new HealthState(this);
        if (creatureTemplate.type == CreatureTemplate.Type.Scavenger) abstractAI = new ScavengerAbstractAI(world, this);
        else if (creatureTemplate.type == CreatureTemplate.Type.DropBug) abstractAI = new DropBugAbstractAI(world, this);
        else if (creatureTemplate.AI) abstractAI = new AbstractCreatureAI(world, this);
    }

    public void setCustomFlags() { }

    public void Realize() => HookEndpoint<On.AbstractCreature.orig_Realize>.Chain(this);
    private void orig_Realize()
    {
        if (realizedObject != null) return;
        // Only the types below get a body in this stub, and any other stays unrealized, though
        // InitiateAI still runs; the game realizes each creature type.
        if (creatureTemplate.type == CreatureTemplate.Type.Slugcat) realizedObject = new Player(this, world);
        else if (creatureTemplate.type == CreatureTemplate.Type.Scavenger) realizedObject = new Scavenger(this, world);
        else if (creatureTemplate.TopAncestor().type == CreatureTemplate.Type.StandardGroundCreature && creatureTemplate.type.value.Contains("Lizard")) realizedObject = new Lizard(this, world);
        else if (creatureTemplate.type == CreatureTemplate.Type.BigSpider || creatureTemplate.type == CreatureTemplate.Type.SpitterSpider) realizedObject = new BigSpider(this, world);
        else if (creatureTemplate.type == CreatureTemplate.Type.DropBug) realizedObject = new DropBug(this, world);
        else if (creatureTemplate.type == CreatureTemplate.Type.TubeWorm) realizedObject = new TubeWorm(this, world);
        else if (creatureTemplate.type == CreatureTemplate.Type.Centipede) realizedObject = new Centipede(this, world);
        InitiateAI();
    }

    public void InitiateAI() => HookEndpoint<On.AbstractCreature.orig_InitiateAI>.Chain(this);
    private void orig_InitiateAI()
    {
        if (abstractAI == null || abstractAI.RealAI != null) return;
        // Only lizards, scavengers, big spiders and drop bugs get a real AI in this stub, while
        // the game gives each creature type that has an AI its own.
        if (realizedObject is Lizard) abstractAI.RealAI = new LizardAI(this, world);
        else if (realizedObject is Scavenger) abstractAI.RealAI = new ScavengerAI(this, world);
        else if (realizedObject is BigSpider) abstractAI.RealAI = new BigSpiderAI(this, world);
        else if (realizedObject is DropBug) abstractAI.RealAI = new DropBugAI(this, world);
    }

    public override void RealizeInRoom()
    {
        Room room = Room?.realizedRoom;
        Realize();
        if (realizedCreature == null || room == null) return;
        realizedCreature.PlaceInRoom(room);
        abstractAI?.RealAI?.NewRoom(room);
        abstractAI?.RealAI?.NewArea(false);
        // What it carries enters the room with it, held in the grasp its grip names.
        for (int i = 0; i < stuckObjects.Count; i++)
            if (stuckObjects[i] is CreatureGripStick s && s.A == this && s.B.realizedObject == null)
            {
                s.B.pos = pos;
                room.abstractRoom.AddEntity(s.B);
                realizedCreature.grasps[s.grasp] = new Creature.Grasp(realizedCreature, s.B.realizedObject, s.grasp, 0, Creature.Grasp.Shareability.CanOnlyShareWithNonExclusive, 0.5f, false);
                s.B.realizedObject.Grabbed(realizedCreature.grasps[s.grasp]);
            }
    }

    public bool WantToStayInDenUntilEndOfCycle() => false;

    public void DropCarriedObject(int graspIndex)
    {
        for (int i = stuckObjects.Count - 1; i >= 0; i--)
            if (stuckObjects[i] is CreatureGripStick s && s.A == this && s.grasp == graspIndex) { s.Deactivate(); s.B.pos = pos; }
        realizedCreature?.ReleaseGrasp(graspIndex);
    }

    public void IsEnteringDen(WorldCoordinate den) => HookEndpoint<On.AbstractCreature.orig_IsEnteringDen>.Chain(this, den);
    private void orig_IsEnteringDen(WorldCoordinate den)
    {
        InDen = true;
        for (int i = stuckObjects.Count - 1; i >= 0; i--)
            if (stuckObjects[i] is CreatureGripStick s && s.A == this && (abstractAI == null || abstractAI.DoIwantToDropThisItemInDen(s.B))) DropCarriedObject(s.grasp);
        if (realizedObject != null) { realizedObject.RemoveFromRoom(); realizedObject = null; }
    }

    /// <summary>A creature at its den enters it when it wants to: carrying home, or told to stay.</summary>
    public void OpportunityToEnterDen(WorldCoordinate den) => HookEndpoint<On.AbstractCreature.orig_OpportunityToEnterDen>.Chain(this, den);
    private void orig_OpportunityToEnterDen(WorldCoordinate den)
    {
        bool enter = remainInDenCounter > 0;
        if (abstractAI != null && abstractAI.destination == den)
        {
            enter = true;
        }
        bool carrying = false;
        for (int i = 0; i < stuckObjects.Count; i++)
        {
            if (stuckObjects[i] is CreatureGripStick s && s.A == this && s.B is AbstractCreature)
            {
                carrying = true;
            }
        }
        if (enter || carrying)
        {
            IsEnteringDen(den);
        }
    }
}

public class AbstractCreatureAI
{
    public World world;
    public AbstractCreature parent;
    public ArtificialIntelligence RealAI;
    public WorldCoordinate destination;
    public WorldCoordinate? denPosition;

    public AbstractCreatureAI(World world, AbstractCreature parent) { this.world = world; this.parent = parent; destination = parent.pos; }

    public void SetDestination(WorldCoordinate dest) => destination = dest;
    public void GoToDen() { if (denPosition.HasValue) SetDestination(denPosition.Value); }
    public virtual bool DoIwantToDropThisItemInDen(AbstractPhysicalObject item) => item is AbstractCreature;

    public void DropAndDestroy(AbstractPhysicalObject.AbstractObjectStick stick)
    {
        stick.Deactivate();
        stick.B.Destroy();
        stick.B.realizedObject?.Destroy();
    }

    public void Update(int time) => AbstractBehavior(time);

    /// <summary>Wanders toward its destination; a creature that wants to go home heads for its den.</summary>
    public void AbstractBehavior(int time) => HookEndpoint<On.AbstractCreatureAI.orig_AbstractBehavior>.Chain(this, time);
    private void orig_AbstractBehavior(int time)
    {
        bool goHome = parent.remainInDenCounter > 0;
        if (goHome && denPosition.HasValue)
        {
            GoToDen();
        }
        if (denPosition.HasValue && parent.pos == denPosition.Value)
        {
            parent.OpportunityToEnterDen(denPosition.Value);
        }
    }
}
