// Stand-in for the game's big spiders: body with jumping and spitting, its AI with the spit module, and graphics
using System;
using System.Collections.Generic;
using MonoMod.RuntimeDetour;
using RWCustom;
using UnityEngine;

/// <summary>
/// Each tick the spider updates its AI, regains jump stamina, counts a started spit charge up to
/// firing and sometimes jumps while standing. The AI rebuilds its prey list from tracked creatures
/// it eats. For a spitter, the spit module takes the most attractive prey as its target and calls
/// back into the body to start charging.
/// </summary>
public class BigSpider : Creature
{
    public bool spitter, jumping;
    public float jumpStamina = 1f, charging, lastJumpChance;
    public Color yellowCol = new Color(1f, 0.8f, 0.2f);
    public BodyChunk[,] grabChunks = new BodyChunk[2, 4];

    public BigSpider(AbstractCreature abstractCreature, World world) : base(abstractCreature, world)
    {
        spitter = abstractCreature.creatureTemplate.type == CreatureTemplate.Type.SpitterSpider;
        bodyChunks = new[] { new BodyChunk(this, 0, default, 5f, 0.5f), new BodyChunk(this, 1, default, 8f, 0.7f) };
        bodyChunkConnections = new[] { new BodyChunkConnection(bodyChunks[0], bodyChunks[1], 20f, BodyChunkConnection.Type.Normal, 1f, 0.5f) };
    }

    public new BigSpiderAI AI => abstractCreature.abstractAI?.RealAI as BigSpiderAI;
    public bool Footing => bodyChunks[0].ContactPoint.y < 0 || bodyChunks[1].ContactPoint.y < 0;
    public bool LegsGrabby => Consious && !jumping;

    public bool CanJump => HookEndpoint<On.BigSpider.orig_get_CanJump>.Chain(this);
    private bool orig_get_CanJump() => Footing && jumpStamina >= 0.5f && grasps[0] == null;

    public override void InitiateGraphicsModule() { graphicsModule ??= new BigSpiderGraphics(this); }

    /// <summary>Charges and fires spit, regains stamina, and now and then jumps while standing.</summary>
    public override void Update(bool eu) => HookEndpoint<On.BigSpider.orig_Update>.Chain(this, eu);
    private void orig_Update(bool eu)
    {
        base.Update(eu);
        if (dead || room == null)
        {
            return;
        }
        AI?.Update();
        jumpStamina = Mathf.Min(1f, jumpStamina + 0.005f);
        if (Footing)
        {
            jumping = false;
        }
        if (charging > 0f)
        {
            charging += 0.05f;
            if (charging >= 1f)
            {
                charging = 0f;
                Spit();
            }
        }
        lastJumpChance = 0.0014705883f;
        if (Consious && CanJump && UnityEngine.Random.value < lastJumpChance)
        {
            jumping = true;
            jumpStamina -= 0.5f;
            mainBodyChunk.vel += new Vector2(0f, 12f);
        }
    }

    public void TryInitiateSpit() => HookEndpoint<On.BigSpider.orig_TryInitiateSpit>.Chain(this);
    private void orig_TryInitiateSpit()
    {
        if (spitter && charging == 0f && AI?.spitModule != null && AI.spitModule.CanSpit()) charging = 0.01f;
    }

    /// <summary>Spits acid at the spit module's target; the spider is thrown forward by the shot.</summary>
    public void Spit() => HookEndpoint<On.BigSpider.orig_Spit>.Chain(this);
    private void orig_Spit()
    {
        Vector2 target = AI.spitModule.spitAtCrit?.representedCreature.realizedCreature?.mainBodyChunk.pos ?? mainBodyChunk.pos + Vector2.right;
        Vector2 aimDir = Custom.DirVec(mainBodyChunk.pos, target);
        mainBodyChunk.vel += aimDir * 2f;
        room.AddObject(new BigSpiderSpit(mainBodyChunk.pos + aimDir * 10f, aimDir * 20f, this));
        room.PlaySound(SoundID.Big_Spider_Spit, mainBodyChunk);
        AI.spitModule.SpiderHasSpit();
    }

    /// <summary>A weapon flying at the spider: a spitter stops charging, and it dodges while it has the stamina.</summary>
    public void FlyingWeapon(Weapon weapon) => HookEndpoint<On.BigSpider.orig_FlyingWeapon>.Chain(this, weapon);
    private void orig_FlyingWeapon(Weapon weapon)
    {
        if (!Consious)
        {
            return;
        }
        if (spitter)
        {
            charging = 0f;
        }
        if (jumpStamina > 0.1f)
        {
            mainBodyChunk.vel += Custom.PerpendicularVector(weapon.firstChunk.vel) * 8f;
            jumpStamina = Mathf.Max(0f, jumpStamina - 0.3f);
        }
    }

    public override void Violence(BodyChunk source, Vector2? directionAndMomentum, BodyChunk hitChunk, Appendage.Pos hitAppendage, DamageType type, float damage, float stunBonus)
    {
        base.Violence(source, directionAndMomentum, hitChunk, hitAppendage, type, damage, stunBonus);
    }

    public override Color ShortCutColor() => yellowCol;
}

public class BigSpiderSpit : UpdatableAndDeletable
{
    public Vector2 pos, vel;
    public BigSpider spider;
    public BigSpiderSpit(Vector2 pos, Vector2 vel, BigSpider spider) { this.pos = pos; this.vel = vel; this.spider = spider; }
    /// <summary>
    /// The spit here only moves and is removed on a solid tile, with no check against creatures; in
    /// the game the spit can hit creatures.
    /// </summary>
    public override void Update(bool eu) { pos += vel; if (room.GetTile(pos).Solid) Destroy(); }
}

public class BigSpiderAI : ArtificialIntelligence, IUseARelationshipTracker, IReactToNoises
{
    public class SpiderSpitModule : AIModule
    {
        public BigSpider bug;
        public int ammo = 4, randomCritSpitDelay;
        public Tracker.CreatureRepresentation spitAtCrit;

        public SpiderSpitModule(BigSpiderAI AI) : base(AI) { bug = AI.bug; }

        public void SpiderHasSpit() { ammo--; randomCritSpitDelay = 40; }

        public bool CanSpit() => HookEndpoint<On.BigSpiderAI.SpiderSpitModule.orig_CanSpit>.Chain(this);
        private bool orig_CanSpit() => ammo > 0 && spitAtCrit != null && bug.Consious;

        /// <summary>Takes the tracked creature it most wants to spit at, regains ammo slowly, and starts a spit when it can spit at its target.</summary>
        public override void Update() => HookEndpoint<On.BigSpiderAI.SpiderSpitModule.orig_Update>.Chain(this);
        private void orig_Update()
        {
            if (randomCritSpitDelay > 0) randomCritSpitDelay--;
            if (ammo < 4 && UnityEngine.Random.value < 0.01f) ammo++;
            Tracker.CreatureRepresentation prey = ((BigSpiderAI)AI).preyTracker.MostAttractivePrey;
            if (prey != null) spitAtCrit = prey;
            if (CanSpit() && randomCritSpitDelay < 1) bug.TryInitiateSpit();
        }

        /// <summary>How good a spot is to spit from: nearer to the target is better, and a spitter likes some distance.</summary>
        public float SpitPosScore(WorldCoordinate test) => HookEndpoint<On.BigSpiderAI.SpiderSpitModule.orig_SpitPosScore>.Chain(this, test);
        private float orig_SpitPosScore(WorldCoordinate test)
        {
            float score = 100f - test.Tile.FloatDist(AI.creature.pos.Tile);
            if (AI.creature.creatureTemplate.type == CreatureTemplate.Type.SpitterSpider)
            {
                score += 20f;
            }
            return score;
        }
    }

    public BigSpider bug;
    public SpiderSpitModule spitModule;
    public PreyTracker preyTracker;
    public NoiseTracker noiseTracker;
    public bool stayAway;
    public float shyLightCycle;
    public int noiseRectionDelay;

    public BigSpiderAI(AbstractCreature creature, World world) : base(creature, world) => HookEndpoint<On.BigSpiderAI.orig_ctor>.Chain(this, creature, world);
    private void orig_ctor(AbstractCreature creature, World world)
    {
        bug = creature.realizedCreature as BigSpider;
        AddModule(new Tracker(this));
        AddModule(new RelationshipTracker(this));
        AddModule(preyTracker = new PreyTracker(this, 5, 1f, 10f, 70f, 0.5f));
        AddModule(noiseTracker = new NoiseTracker(this));
        if (bug.spitter) AddModule(spitModule = new SpiderSpitModule(this));
        utilityComparer.AddComparedModule(preyTracker, null, 1f, 1.1f);
    }

    public float ShyFromLight => HookEndpoint<On.BigSpiderAI.orig_get_ShyFromLight>.Chain(this);
    private float orig_get_ShyFromLight() => 0.5f + 0.5f * Mathf.Sin(shyLightCycle);

    /// <summary>Picks prey among tracked creatures other than big spiders by the relationship it acts on, listens, and a spitter keeps away from its prey.</summary>
    public override void Update() => HookEndpoint<On.BigSpiderAI.orig_Update>.Chain(this);
    private void orig_Update()
    {
        base.Update();
        if (noiseRectionDelay > 0)
        {
            noiseRectionDelay--;
        }
        shyLightCycle += 0.01f;
        preyTracker.prey.Clear();
        for (int i = 0; i < tracker.creatures.Count; i++)
        {
            Tracker.CreatureRepresentation rep = tracker.creatures[i];
            if (rep.representedCreature.creatureTemplate.type == CreatureTemplate.Type.BigSpider)
            {
                continue;
            }
            if (rep.dynamicRelationship.currentRelationship.type == CreatureTemplate.Relationship.Type.Eats)
            {
                preyTracker.prey.Add(rep);
            }
        }
        noiseTracker.hearingSkill = 1.5f;
        if (bug.spitter)
        {
            stayAway = preyTracker.MostAttractivePrey != null;
        }
    }

    public void ReactToNoise(NoiseTracker.TheorizedSource source, Noise.InGameNoise noise) => HookEndpoint<On.BigSpiderAI.orig_ReactToNoise>.Chain(this, source, noise);
    private void orig_ReactToNoise(NoiseTracker.TheorizedSource source, Noise.InGameNoise noise) => noiseRectionDelay = 20;

    CreatureTemplate.Relationship IUseARelationshipTracker.UpdateDynamicRelationship(RelationshipTracker.DynamicRelationship dRelation) => IUseARelationshipTracker_UpdateDynamicRelationship(dRelation);
    /// <summary>The template's relationship; a spitter attacks what it would only be wary of otherwise.</summary>
    public CreatureTemplate.Relationship IUseARelationshipTracker_UpdateDynamicRelationship(RelationshipTracker.DynamicRelationship dRelation) => HookEndpoint<On.BigSpiderAI.orig_IUseARelationshipTracker_UpdateDynamicRelationship>.Chain(this, dRelation);
    private CreatureTemplate.Relationship orig_IUseARelationshipTracker_UpdateDynamicRelationship(RelationshipTracker.DynamicRelationship dRelation)
    {
        CreatureTemplate.Relationship rel = creature.creatureTemplate.CreatureRelationship(dRelation.trackerRep.representedCreature.creatureTemplate);
        if (bug.spitter && rel.type == CreatureTemplate.Relationship.Type.Afraid)
        {
            rel = new CreatureTemplate.Relationship(CreatureTemplate.Relationship.Type.Attacks, rel.intensity);
        }
        return rel;
    }
}

public class BigSpiderGraphics : GraphicsModule
{
    public BigSpider bug;
    public GenericBodyPart tailEnd;
    public GenericBodyPart[] mandibles;
    public ChunkDynamicSoundLoop soundLoop;
    public Color yellowCol, blackColor;
    public float legLength = 65f, legsThickness = 1f, bodyThickness = 2.5f, darkness, mandiblesCharge, lastMandiblesCharge, flip, lastFlip;
    public Vector2[][,] scales = new Vector2[0][,];
    public Vector2[] scaleStuckPositions = new Vector2[0];
    public Vector2[,] scaleSpecs = new Vector2[0, 2];
    public int totalScales;

    public BigSpiderGraphics(PhysicalObject ow) : base(ow, false)
    {
        bug = ow as BigSpider;
        yellowCol = bug.yellowCol;
        tailEnd = new GenericBodyPart(this, 3f, 0.5f, 0.99f, bug.bodyChunks[1]);
        mandibles = new[] { new GenericBodyPart(this, 1f, 0.5f, 0.9f, bug.mainBodyChunk), new GenericBodyPart(this, 1f, 0.5f, 0.9f, bug.mainBodyChunk) };
        soundLoop = new ChunkDynamicSoundLoop(bug.mainBodyChunk);
    }

    public int HeadSprite => 1;
    public int MandibleSprite(int side, int part) => 2 + side * 2 + part;
    public int FirstScaleSprite => 6;

    public override void Update()
    {
        base.Update();
        lastFlip = flip;
        lastMandiblesCharge = mandiblesCharge;
        mandiblesCharge = bug.charging;
        tailEnd.ConnectToPoint(bug.bodyChunks[1].pos, 12f, false, 0f, bug.bodyChunks[1].vel, 0.5f, 0f);
        soundLoop.Update();
    }

    public override void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam)
    {
        // totalScales stays 0 in this stub, so only the six fixed sprites are made; the game's
        // spider graphics build many more sprites.
        sLeaser.sprites = new FSprite[FirstScaleSprite + totalScales * 2];
        for (int i = 0; i < sLeaser.sprites.Length; i++) sLeaser.sprites[i] = i == MandibleSprite(0, 1) || i == MandibleSprite(1, 1) ? new CustomFSprite("pixel") : new FSprite("pixel");
        AddToContainer(sLeaser, rCam, null);
    }

    public override void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
    {
        for (int i = 0; i < 2; i++)
        {
            Vector2 p = Vector2.Lerp(bug.bodyChunks[i].lastPos, bug.bodyChunks[i].pos, timeStacker);
            sLeaser.sprites[i].x = p.x - camPos.x;
            sLeaser.sprites[i].y = p.y - camPos.y;
        }
        base.DrawSprites(sLeaser, rCam, timeStacker, camPos);
    }

    public override void ApplyPalette(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, RoomPalette palette)
    {
        blackColor = palette.blackColor;
        for (int i = 0; i < FirstScaleSprite; i++) sLeaser.sprites[i].color = blackColor;
    }
}
