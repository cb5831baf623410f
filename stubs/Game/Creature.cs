// Stand-in for the game's Creature, its grasps and damage, and the Weapon class of throwable items
using System;
using System.Collections.Generic;
using MonoMod.RuntimeDetour;
using RWCustom;
using UnityEngine;

/// <summary>
/// Creature.Update moves the abstract position to the body's tile, counts stun, deafness and
/// blindness down, and drags grasped chunks along. Grab and Grasp.Release keep three things in
/// step: the grasp array, the grabbed object's grabbedBy list and the abstract grip stick. Weapon
/// switches between modes and traces a thrown flight against body chunks.
/// </summary>
public class Appendage
{
    public class Pos { }
}

public abstract class Creature : PhysicalObject
{
    public class DamageType : ExtEnum<DamageType>
    {
        public DamageType(string value, bool register = false) : base(value, register) { }
        public static readonly DamageType Blunt = new DamageType("Blunt", true);
        public static readonly DamageType Stab = new DamageType("Stab", true);
        public static readonly DamageType Bite = new DamageType("Bite", true);
        public static readonly DamageType Explosion = new DamageType("Explosion", true);
    }

    public class Grasp
    {
        public class Shareability : ExtEnum<Shareability>
        {
            public Shareability(string value, bool register = false) : base(value, register) { }
            public static readonly Shareability CanOnlyShareWithNonExclusive = new Shareability("CanOnlyShareWithNonExclusive", true);
            public static readonly Shareability NonExclusive = new Shareability("NonExclusive", true);
        }

        public Creature grabber;
        public PhysicalObject grabbed;
        public int graspUsed, chunkGrabbed;
        public Shareability shareability;
        public float dominance;
        public bool pacifying;
        public bool discontinued;

        public Grasp(Creature grabber, PhysicalObject grabbed, int graspUsed, int chunkGrabbed, Shareability shareability, float dominance, bool pacifying)
        {
            this.grabber = grabber; this.grabbed = grabbed; this.graspUsed = graspUsed; this.chunkGrabbed = chunkGrabbed;
            this.shareability = shareability; this.dominance = dominance; this.pacifying = pacifying;
        }

        /// <summary>Lets go; what a player lets go of lies on the ground as that player's.</summary>
        public void Release()
        {
            if (discontinued) return;
            discontinued = true;
            grabbed.grabbedBy.Remove(this);
            if (grabber.grasps[graspUsed] == this) grabber.grasps[graspUsed] = null;
            if (grabber is Player) grabbed.room?.socialEventRecognizer.ownedItemsOnGround.Add(new SocialEventRecognizer.OwnedItemOnGround(grabbed, grabber));
            AbstractPhysicalObject a = grabber.abstractPhysicalObject, b = grabbed.abstractPhysicalObject;
            for (int i = a.stuckObjects.Count - 1; i >= 0; i--)
                if (a.stuckObjects[i] is AbstractPhysicalObject.CreatureGripStick s && s.B == b && s.grasp == graspUsed) s.Deactivate();
        }
    }

    public Grasp[] grasps;
    public float stun;
    public bool dead;
    public float Hypothermia;
    public int deaf, blind;
    public bool safariControlled;
    public Player.InputPackage? inputWithDiagonals;
    public IntVector2? enteringShortCut;
    public float killTag;

    protected Creature(AbstractCreature abstractCreature, World world) : base(abstractCreature)
    {
        // A template with zero grasps still gets one slot here, while the game sizes this array to
        // the template's grasp count.
        grasps = new Grasp[Math.Max(1, abstractCreature.creatureTemplate.grasps)];
        collisionLayer = 1;
    }

    public AbstractCreature abstractCreature => abstractPhysicalObject as AbstractCreature;
    public CreatureTemplate Template => abstractCreature.creatureTemplate;
    public CreatureState State => abstractCreature.state;
    public BodyChunk mainBodyChunk => bodyChunks[0];
    public bool Consious => !dead && stun <= 0;
    public ArtificialIntelligence AI => abstractCreature.abstractAI?.RealAI;

    /// <summary>The abstract creature stands on the body's tile; stun, deafness and blindness wear off, and held objects go along.</summary>
    public override void Update(bool eu) => HookEndpoint<On.Creature.orig_Update>.Chain(this, eu);
    private void orig_Update(bool eu)
    {
        base.Update(eu);
        if (room != null) abstractCreature.pos = room.GetWorldCoordinate(mainBodyChunk.pos);
        if (stun > 0) stun--;
        if (deaf > 0) deaf--;
        if (blind > 0) blind--;
        for (int i = 0; i < grasps.Length; i++)
        {
            if (grasps[i] == null) continue;
            BodyChunk c = grasps[i].grabbed.bodyChunks[grasps[i].chunkGrabbed];
            c.MoveFromOutsideMyUpdate(eu, mainBodyChunk.pos);
            c.vel = mainBodyChunk.vel;
        }
    }

    public void Stun(int st) => stun = Math.Max(stun, st);
    public void Deafen(int df) => deaf = Math.Max(deaf, df);
    public void Blind(int bl) => blind = Math.Max(blind, bl);

    public virtual void Die()
    {
        if (dead) return;
        dead = true;
        if (State != null) State.alive = false;
    }

    public virtual void Violence(BodyChunk source, Vector2? directionAndMomentum, BodyChunk hitChunk, Appendage.Pos hitAppendage, DamageType type, float damage, float stunBonus)
    {
        if (directionAndMomentum.HasValue && hitChunk != null) hitChunk.vel += directionAndMomentum.Value / hitChunk.mass;
        float resist = Template.baseDamageResistance <= 0f ? 1f : Template.baseDamageResistance;
        if (State is HealthState h) h.health -= damage / resist;
        Stun((int)(stunBonus + damage * 30f / (Template.baseStunResistance <= 0f ? 1f : Template.baseStunResistance)));
        if (State is HealthState hs && hs.health <= 0f || damage / resist >= Template.instantDeathDamageLimit) Die();
    }

    public virtual bool Grab(PhysicalObject obj, int graspUsed, int chunkGrabbed, Grasp.Shareability shareability, float dominance, bool overrideEquallyDominant, bool pacifying)
    {
        if (grasps[graspUsed] != null) return false;
        grasps[graspUsed] = new Grasp(this, obj, graspUsed, chunkGrabbed, shareability, dominance, pacifying);
        obj.Grabbed(grasps[graspUsed]);
        new AbstractPhysicalObject.CreatureGripStick(abstractCreature, obj.abstractPhysicalObject, graspUsed, true);
        return true;
    }

    public void ReleaseGrasp(int grasp) => grasps[grasp]?.Release();
    public void LoseAllGrasps() { for (int i = 0; i < grasps.Length; i++) ReleaseGrasp(i); }

    public virtual Color ShortCutColor() => Color.white;
}

public class TubeWorm : Creature
{
    public class Tongue
    {
        public bool Attached;
        public Vector2 AttachedPos;
    }

    public Tongue[] tongues = { new Tongue(), new Tongue() };

    public TubeWorm(AbstractCreature abstractCreature, World world) : base(abstractCreature, world) { bodyChunks = new[] { new BodyChunk(this, 0, default, 5f, 0.2f) }; }
}

public class Centipede : Creature
{
    public Centipede(AbstractCreature abstractCreature, World world) : base(abstractCreature, world) { bodyChunks = new[] { new BodyChunk(this, 0, default, 6f, 0.3f) }; }
}

public class Overseer : Creature
{
    public Overseer(AbstractCreature abstractCreature, World world) : base(abstractCreature, world) { bodyChunks = new[] { new BodyChunk(this, 0, default, 5f, 0.1f) }; }
}

public class Weapon : PhysicalObject, IDrawable
{
    public class Mode : ExtEnum<Mode>
    {
        public Mode(string value, bool register = false) : base(value, register) { }
        public static readonly Mode Free = new Mode("Free", true);
        public static readonly Mode Thrown = new Mode("Thrown", true);
        public static readonly Mode StuckInWall = new Mode("StuckInWall", true);
        public static readonly Mode StuckInCreature = new Mode("StuckInCreature", true);
        public static readonly Mode Carried = new Mode("Carried", true);
    }

    public Mode mode = Mode.Free;
    public Creature thrownBy;
    public Vector2 rotation = Vector2.up, lastRotation = Vector2.up;
    public Vector2? setRotation;
    public float rotationSpeed;
    public Vector2 tailPos;
    public int vibrate, blink;
    public Color color = Color.white, blinkColor = Color.white;
    public ChunkDynamicSoundLoop soundLoop;

    public Weapon(AbstractPhysicalObject abstractPhysicalObject, World world) : base(abstractPhysicalObject)
    {
        bodyChunks = new[] { new BodyChunk(this, 0, default, 5f, 0.1f) };
        collisionLayer = 2;
    }

    public virtual bool HeavyWeapon => false;

    /// <summary>
    /// Only the field changes here; the game's ChangeMode also adjusts the weapon's physics for the
    /// new mode, such as its collision layer.
    /// </summary>
    public void ChangeMode(Mode newMode) { if (newMode != mode) mode = newMode; }
    public void SetRandomSpin() => rotationSpeed = (UnityEngine.Random.value < 0.5f ? -1f : 1f) * Mathf.Lerp(50f, 150f, UnityEngine.Random.value);

    public override void Update(bool eu)
    {
        base.Update(eu);
        lastRotation = rotation;
        if (setRotation.HasValue) { rotation = setRotation.Value; setRotation = null; }
        else rotation = Custom.DegToVec(Custom.VecToDeg(rotation) + rotationSpeed);
        if (vibrate > 0) vibrate--;
        if (blink > 0) blink--;
        if (mode != Mode.Thrown || room == null) return;
        tailPos = firstChunk.pos;
        Vector2 end = firstChunk.pos + firstChunk.vel;
        SharedPhysics.CollisionResult r = SharedPhysics.TraceProjectileAgainstBodyChunks(this, room, firstChunk.pos, ref end, firstChunk.rad, 1, thrownBy, false);
        if (r.hitSomething) { HitSomething(r, eu); return; }
        if (room.GetTile(end).Solid) { HitWall(); ChangeMode(Mode.Free); }
    }

    /// <summary>Leaves the hand flying in the throw direction; each big spider ahead of it sees the weapon flying at it.</summary>
    public virtual void Thrown(Creature thrownBy, Vector2 thrownPos, Vector2? firstFrameTraceFromPos, IntVector2 throwDir, float frc, bool eu)
    {
        this.thrownBy = thrownBy;
        for (int i = grabbedBy.Count - 1; i >= 0; i--) grabbedBy[i].Release();
        firstChunk.HardSetPosition(thrownPos);
        firstChunk.vel = new Vector2(throwDir.x, throwDir.y) * 40f * frc;
        ChangeMode(Mode.Thrown);
        for (int i = 0; i < room.abstractRoom.creatures.Count; i++)
            if (room.abstractRoom.creatures[i].realizedCreature is BigSpider spider && Vector2.Dot(firstChunk.vel, spider.mainBodyChunk.pos - thrownPos) > 0f) spider.FlyingWeapon(this);
    }

    public virtual bool HitSomething(SharedPhysics.CollisionResult result, bool eu)
    {
        if (result.obj is Creature c) c.Violence(firstChunk, firstChunk.vel * firstChunk.mass, result.chunk, result.onAppendagePos, Creature.DamageType.Blunt, 0.1f, 10f);
        ChangeMode(Mode.Free);
        return true;
    }

    public virtual void HitWall() { firstChunk.vel *= -0.5f; }
    public virtual void PickedUp(Creature upPicker) { }
    public override void Grabbed(Creature.Grasp grasp) { base.Grabbed(grasp); ChangeMode(Mode.Carried); }

    public virtual void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam) { sLeaser.sprites = new[] { new FSprite("pixel") }; AddToContainer(sLeaser, rCam, null); }
    public virtual void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos) { }
    public virtual void ApplyPalette(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, RoomPalette palette) { }
    public virtual void AddToContainer(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, FContainer newContatiner)
    {
        sLeaser.AddSpritesToContainer(newContatiner ?? rCam.ReturnFContainer("Items"));
    }
}
