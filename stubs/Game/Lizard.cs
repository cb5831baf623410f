// Stand-in for the game's lizards: body, breed table, AI with its spit tracker, tongue, voice and spit
using System;
using System.Collections.Generic;
using MonoMod.RuntimeDetour;
using RWCustom;
using UnityEngine;

/// <summary>
/// Simplified lizards. BreedTemplate sets colour, bite damage, tongue, meat and danger for the
/// white, blue, green and red breeds, and gives a magenta default to any other type. The Lizard
/// constructor reads those parameters back from its template and falls back to plain ones. A living
/// lizard in a room runs its AI on each Update, then walks straight along x toward a destination in
/// the same room if its legs grip. It then ticks its counters, plays the current animation and
/// carries any held object, which it drops with a 2.5% chance per tick. The spit animation fires at
/// most one spit, and only once the AI's spit delay has run out.
/// </summary>
public class LizardBreedParams
{
    public struct SpeedMultiplier
    {
        public float speed, horizontal, up, down;
        public SpeedMultiplier(float speed, float horizontal, float up, float down) { this.speed = speed; this.horizontal = horizontal; this.up = up; this.down = down; }
    }

    public CreatureTemplate.Type template;
    public Color standardColor = Color.white;
    public SpeedMultiplier[] terrainSpeeds = new SpeedMultiplier[8];
    public float biteChance = 0.5f, biteDamage = 1f, attemptBiteRadius = 90f, toughness = 1f, bodyMass = 1f, stunToughness = 1f, bodySizeFac = 1f;
    public float baseSpeed = 4f, danger = 0.5f, loungeDistance = 100f, limbSize = 1f, stepLength = 0.4f, tailLengthFactor = 1f, tamingDifficulty = 1f;
    public float headSize = 1f, tongueChance, wiggleSpeed = 1f, swimSpeed = 0.5f, loungeSpeed = 2.5f, noGripSpeed = 0.2f, limbSpeed = 6f, limbQuickness = 0.6f;
    public float tailStiffness = 100f, tailStiffnessDecline = 0.1f, biteInFront = 20f, biteRadBonus = 10f, biteHomingSpeed = 1.4f, loungeTendensy = 0.1f, tongueAttackRange = 300f;
    public float jawOpenMoveJawsApart = 20f, jawOpenLowerJawFac = 0.5f;
    public int tailSegments = 7, wiggleDelay = 15, limbGripDelay = 1;
    public bool tongue;

    public LizardBreedParams(CreatureTemplate.Type template) { this.template = template; for (int i = 0; i < terrainSpeeds.Length; i++) terrainSpeeds[i] = new SpeedMultiplier(1f, 1f, 1f, 1f); }
}

public static class LizardBreeds
{
    public static CreatureTemplate BreedTemplate(CreatureTemplate.Type type, CreatureTemplate lizardAncestor, CreatureTemplate pinkTemplate = null, CreatureTemplate blueTemplate = null, CreatureTemplate greenTemplate = null) =>
        HookEndpoint<On.LizardBreeds.orig_BreedTemplate_Type_CreatureTemplate_CreatureTemplate_CreatureTemplate_CreatureTemplate>.Chain(type, lizardAncestor, pinkTemplate, blueTemplate, greenTemplate);

    /// <summary>Each breed copies the lizard template and sets its own parameters; an unknown type gets the plain ones.</summary>
    private static CreatureTemplate orig_BreedTemplate_Type_CreatureTemplate_CreatureTemplate_CreatureTemplate_CreatureTemplate(CreatureTemplate.Type type, CreatureTemplate lizardAncestor, CreatureTemplate pinkTemplate, CreatureTemplate blueTemplate, CreatureTemplate greenTemplate)
    {
        CreatureTemplate t = new CreatureTemplate(lizardAncestor) { type = type, name = type.value, ancestor = lizardAncestor, AI = true, grasps = 1, requireAImap = true, doPreBakedPathing = true };
        LizardBreedParams p = new LizardBreedParams(type);
        if (type == CreatureTemplate.Type.WhiteLizard) { p.standardColor = Color.white; p.biteDamage = 1.2f; p.tongue = true; p.tongueChance = 0.3f; t.meatPoints = 6; t.dangerousToPlayer = 0.5f; }
        else if (type == CreatureTemplate.Type.BlueLizard) { p.standardColor = new Color(0f, 0.5f, 1f); p.biteDamage = 0.7f; p.tongue = true; p.tongueChance = 0.6f; t.meatPoints = 4; t.dangerousToPlayer = 0.35f; }
        else if (type == CreatureTemplate.Type.GreenLizard) { p.standardColor = new Color(0.2f, 1f, 0f); p.biteDamage = 1.5f; t.meatPoints = 10; t.dangerousToPlayer = 0.4f; }
        else if (type == CreatureTemplate.Type.RedLizard) { p.standardColor = new Color(1f, 0f, 0.1f); p.biteDamage = 4f; t.meatPoints = 12; t.dangerousToPlayer = 0.9f; }
        else { p.standardColor = new Color(1f, 0f, 1f); t.meatPoints = 7; t.dangerousToPlayer = 0.4f; }
        t.breedParameters = p;
        return t;
    }
}

public class Lizard : Creature
{
    public class Animation : ExtEnum<Animation>
    {
        public Animation(string value, bool register = false) : base(value, register) { }
        public static readonly Animation Standard = new Animation("Standard", true);
        public static readonly Animation PreySpotted = new Animation("PreySpotted", true);
        public static readonly Animation PreyReSpotted = new Animation("PreyReSpotted", true);
        public static readonly Animation ThreatSpotted = new Animation("ThreatSpotted", true);
        public static readonly Animation ThreatReSpotted = new Animation("ThreatReSpotted", true);
        public static readonly Animation PrepareToLounge = new Animation("PrepareToLounge", true);
        public static readonly Animation Lounge = new Animation("Lounge", true);
        public static readonly Animation ShootTongue = new Animation("ShootTongue", true);
        public static readonly Animation Spit = new Animation("Spit", true);
    }

    public LizardBreedParams lizardParams;
    public Color effectColor;
    public float JawOpen, lastJawOpen, bubbleIntensity;
    public int bubble, loungeDelay, timeInAnimation;
    public Animation animation = Animation.Standard;
    public LizardTongue tongue;
    public LizardVoice voice;

    public Lizard(AbstractCreature abstractCreature, World world) : base(abstractCreature, world) => HookEndpoint<On.Lizard.orig_ctor>.Chain(this, abstractCreature, world);
    private void orig_ctor(AbstractCreature abstractCreature, World world)
    {
        lizardParams = Template.breedParameters as LizardBreedParams ?? new LizardBreedParams(Template.type);
        effectColor = lizardParams.standardColor;
        float m = lizardParams.bodyMass * lizardParams.bodySizeFac / 3f;
        bodyChunks = new[] { new BodyChunk(this, 0, default, 8f * lizardParams.bodySizeFac, m), new BodyChunk(this, 1, default, 8f * lizardParams.bodySizeFac, m), new BodyChunk(this, 2, default, 8f * lizardParams.bodySizeFac, m) };
        bodyChunkConnections = new[] { new BodyChunkConnection(bodyChunks[0], bodyChunks[1], 17f, BodyChunkConnection.Type.Normal, 1f, 0.5f), new BodyChunkConnection(bodyChunks[1], bodyChunks[2], 17f, BodyChunkConnection.Type.Normal, 1f, 0.5f) };
        if (lizardParams.tongue) tongue = new LizardTongue(this);
        voice = new LizardVoice(this);
    }

    public LizardState LizardState => State as LizardState;
    public int LegsGripping => Consious && mainBodyChunk.ContactPoint.y < 0 ? 4 : 0;
    public bool JawReadyForBite => JawOpen >= 0.6f;
    public LizardAI AI => abstractCreature.abstractAI?.RealAI as LizardAI;

    public override void InitiateGraphicsModule() { graphicsModule ??= new LizardGraphics(this); }

    /// <summary>The AI thinks, then a lizard with its legs on the floor walks straight toward its destination tile.</summary>
    public override void Update(bool eu)
    {
        lastJawOpen = JawOpen;
        base.Update(eu);
        if (dead || room == null) return;
        AI?.Update();
        WorldCoordinate destination = abstractCreature.abstractAI.destination;
        if (LegsGripping > 0 && destination.room == abstractCreature.pos.room && destination.x != abstractCreature.pos.x) mainBodyChunk.vel.x = Mathf.Sign(destination.x - abstractCreature.pos.x) * lizardParams.baseSpeed;
        timeInAnimation++;
        if (loungeDelay > 0) loungeDelay--;
        if (bubble > 0) bubble--;
        ActAnimation();
        if (grasps[0] != null) CarryObject(eu);
    }

    public void EnterAnimation(Animation anim, bool forceAnimationChange)
    {
        if (animation == anim && !forceAnimationChange) return;
        animation = anim;
        timeInAnimation = 0;
    }

    /// <summary>The current animation plays out; a spit animation fires one spit toward the AI's aim and ends.</summary>
    public void ActAnimation() => HookEndpoint<On.Lizard.orig_ActAnimation>.Chain(this);
    private void orig_ActAnimation()
    {
        if (animation == Animation.Spit)
        {
            LizardAI ai = AI;
            if (ai != null && ai.redSpitAI != null && ai.redSpitAI.delay < 1)
            {
                Vector2 dir = Custom.DirVec(mainBodyChunk.pos, room.MiddleOfTile(ai.redSpitAI.wantToSpitAtPos));
                room.AddObject(new LizardSpit(mainBodyChunk.pos + dir * 10f, dir * 40f, this));
                ai.redSpitAI.delay = 12;
            }
            EnterAnimation(Animation.Standard, false);
        }
        else if (animation == Animation.Lounge || animation == Animation.PrepareToLounge || animation == Animation.ShootTongue)
        {
            if (timeInAnimation > 20)
            {
                EnterAnimation(Animation.Standard, false);
            }
        }
    }

    /// <summary>The held object stays at the mouth; now and then an uninterested lizard lets it go.</summary>
    public void CarryObject(bool eu) => HookEndpoint<On.Lizard.orig_CarryObject>.Chain(this, eu);
    private void orig_CarryObject(bool eu)
    {
        if (grasps[0] == null)
        {
            return;
        }
        PhysicalObject grabbed = grasps[0].grabbed;
        if (UnityEngine.Random.value < 0.025f)
        {
            ReleaseGrasp(0);
            return;
        }
        grabbed.bodyChunks[grasps[0].chunkGrabbed].MoveFromOutsideMyUpdate(eu, mainBodyChunk.pos + Custom.DirVec(bodyChunks[1].pos, mainBodyChunk.pos) * 10f);
    }

    public void Bite(BodyChunk chunk)
    {
        JawOpen = 0f;
        if (chunk.owner is Creature c && !(chunk.owner is Lizard)) c.Violence(mainBodyChunk, null, chunk, null, DamageType.Bite, lizardParams.biteDamage, 20f);
        if (chunk.owner.room == room) Grab(chunk.owner, 0, chunk.index, Grasp.Shareability.CanOnlyShareWithNonExclusive, 1f, true, false);
    }

    public void JawsSnapShut(Vector2 pos) => JawOpen = 0f;
}

public class LizardSpit : UpdatableAndDeletable
{
    public Vector2 pos, vel;
    public Lizard lizard;
    public LizardSpit(Vector2 pos, Vector2 vel, Lizard lizard) { this.pos = pos; this.vel = vel; this.lizard = lizard; }
    public override void Update(bool eu) { pos += vel; vel.y -= 0.9f; if (room.GetTile(pos).Solid) Destroy(); }
}

public class LizardTongue
{
    public class State : ExtEnum<State>
    {
        public State(string value, bool register = false) : base(value, register) { }
        public static readonly State Hidden = new State("Hidden", true);
        public static readonly State LashingOut = new State("LashingOut", true);
        public static readonly State StuckInTerrain = new State("StuckInTerrain", true);
        public static readonly State Retracting = new State("Retracting", true);
    }

    public Lizard lizard;
    public State state = State.Hidden;
    public float range, lashOutSpeed, reelInSpeed, dragElasticity, emptyElasticity, involuntaryReleaseChance, voluntaryReleaseChance, terrainDrag, chunkDrag, elasticRange, totR;

    public LizardTongue(Lizard lizard) => HookEndpoint<On.LizardTongue.orig_ctor>.Chain(this, lizard);
    private void orig_ctor(Lizard lizard)
    {
        this.lizard = lizard;
        range = 300f; lashOutSpeed = 30f; reelInSpeed = 0.002f; dragElasticity = 0.05f; emptyElasticity = 0.8f;
        involuntaryReleaseChance = 0.005f; voluntaryReleaseChance = 0.4f; terrainDrag = 0.05f; chunkDrag = 0.05f; elasticRange = 0.5f;
        totR = range * 1.1f;
    }

    public bool Out => state != State.Hidden;
    public bool Ready => state == State.Hidden;
    public void Retract() => state = State.Hidden;
}

public class LizardVoice
{
    public class Emotion : ExtEnum<Emotion>
    {
        public Emotion(string value, bool register = false) : base(value, register) { }
        public static readonly Emotion BloodLust = new Emotion("BloodLust", true);
        public static readonly Emotion Fear = new Emotion("Fear", true);
    }

    public Lizard lizard;
    public SoundID lastSound;
    public LizardVoice(Lizard lizard) { this.lizard = lizard; }

    public SoundID myVoiceTrigger => GetMyVoiceTrigger();

    public SoundID GetMyVoiceTrigger() => HookEndpoint<On.LizardVoice.orig_GetMyVoiceTrigger>.Chain(this);
    private SoundID orig_GetMyVoiceTrigger() => lizard.Template.type == CreatureTemplate.Type.BlueLizard ? new SoundID("Lizard_Voice_Blue_A") : SoundID.Lizard_Voice_Pink_A;

    public void MakeSound(Emotion emotion)
    {
        lastSound = GetMyVoiceTrigger();
        if (lastSound != SoundID.None) lizard.room?.PlaySound(lastSound, lizard.mainBodyChunk);
    }
}
