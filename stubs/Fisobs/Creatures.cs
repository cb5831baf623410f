// Stand-in for Fisobs.Creatures: critobs that add creature types to the game, with templates, relationships, bodies and AI
using System;
using System.Collections.Generic;
using Fisobs.Core;
using Fisobs.Sandbox;
using UnityEngine;

namespace Fisobs.Creatures
{
    public abstract class Critob : IContent, ISandboxHandler
    {
        readonly List<SandboxUnlock> unlocks = new List<SandboxUnlock>();

        protected Critob(CreatureTemplate.Type type) { Type = type; }

        public CreatureTemplate.Type Type { get; }
        public Icon Icon { get; set; } = new DefaultIcon();
        public float LoadedPerformanceCost { get; set; } = 100f;
        public SandboxPerformanceCost SandboxPerformanceCost { get; set; } = new SandboxPerformanceCost(0.5f, 0.5f);

        PhysobType ISandboxHandler.Type => Type;
        IList<SandboxUnlock> ISandboxHandler.SandboxUnlocks => unlocks;

        public void RegisterUnlock(KillScore killScore, MultiplayerUnlocks.SandboxUnlockID type, MultiplayerUnlocks.SandboxUnlockID parent = null, int data = 0) =>
            unlocks.Add(new SandboxUnlock(type, parent, data, killScore));

        public abstract CreatureTemplate CreateTemplate();
        public abstract void EstablishRelationships();
        public abstract ArtificialIntelligence CreateRealizedAI(AbstractCreature acrit);
        public abstract Creature CreateRealizedCreature(AbstractCreature acrit);
        public virtual CreatureState CreateState(AbstractCreature acrit) => new HealthState(acrit);
        public virtual AbstractCreatureAI CreateAbstractAI(AbstractCreature acrit) => new AbstractCreatureAI(acrit.world, acrit);
        public virtual void LoadResources(RainWorld rainWorld) { }
        public virtual int ExpeditionScore() => 0;
        public virtual Color DevtoolsMapColor(AbstractCreature acrit) => Icon.SpriteColor(0);
        public virtual string DevtoolsMapName(AbstractCreature acrit) => Type.value;
        public virtual IEnumerable<DevInterface.RoomAttractivenessPanel.Category> DevtoolsRoomAttraction() => new DevInterface.RoomAttractivenessPanel.Category[0];
        public virtual IEnumerable<string> WorldFileAliases() => new string[0];
        public virtual void GraspParalyzesPlayer(Creature.Grasp grasp, ref bool paralyzing) { }
        public virtual CreatureTemplate.Type ArenaFallback() => CreatureTemplate.Type.StandardGroundCreature;

        IEnumerable<Registry> IContent.Registries()
        {
            yield return CritobRegistry.Instance;
            yield return SandboxRegistry.Instance;
        }

        AbstractWorldEntity ISandboxHandler.ParseFromSandbox(World world, EntitySaveData data, SandboxUnlock unlock) =>
            new AbstractCreature(world, StaticWorld.GetCreatureTemplate(data.Type.CritType), null, data.Pos, data.ID);
    }

    /// <summary>Adds each critob's template to the static world and makes its state, abstract AI, body and AI.</summary>
    public sealed class CritobRegistry : Registry
    {
        public static CritobRegistry Instance { get; } = new CritobRegistry();
        readonly Dictionary<CreatureTemplate.Type, Critob> critobs = new Dictionary<CreatureTemplate.Type, Critob>();
        bool resourcesLoaded;

        protected override void Process(IContent entry) { if (entry is Critob c) critobs[c.Type] = c; }

        Critob Of(CreatureTemplate.Type t) => t != null && critobs.TryGetValue(t, out Critob c) ? c : null;

        /// <summary>
        /// Only templates, relationships, state, abstract AI, body, AI, icon colour and resources
        /// are hooked here; Fisobs itself also uses members such as WorldFileAliases and
        /// GraspParalyzesPlayer, which this stub never calls.
        /// </summary>
        protected override void Initialize()
        {
            On.StaticWorld.InitStaticWorld += orig =>
            {
                orig();
                CreatureTemplate[] all = StaticWorld.creatureTemplates;
                Array.Resize(ref all, CreatureTemplate.Type.values.entries.Count);
                StaticWorld.creatureTemplates = all;
                foreach (Critob c in critobs.Values) if (c.Type.Index >= 0) all[c.Type.Index] = c.CreateTemplate();
                foreach (Critob c in critobs.Values) if (c.Type.Index >= 0) c.EstablishRelationships();
            };
            On.AbstractCreature.ctor += (orig, self, world, template, realized, pos, id) =>
            {
                orig(self, world, template, realized, pos, id);
                if (Of(template.type) is Critob c) { self.state = c.CreateState(self); self.abstractAI = template.AI ? c.CreateAbstractAI(self) : null; }
            };
            On.AbstractCreature.Realize += (orig, self) =>
            {
                orig(self);
                if (self.realizedObject == null && Of(self.creatureTemplate.type) is Critob c)
                {
                    self.realizedObject = c.CreateRealizedCreature(self);
                    self.InitiateAI();
                }
            };
            On.AbstractCreature.InitiateAI += (orig, self) =>
            {
                if (self.abstractAI != null && self.abstractAI.RealAI == null && self.realizedObject != null && Of(self.creatureTemplate.type) is Critob c)
                    self.abstractAI.RealAI = c.CreateRealizedAI(self);
                else orig(self);
            };
            On.CreatureSymbol.ColorOfCreature += (orig, data) => Of(data.critType) is Critob c ? c.Icon.SpriteColor(data.intData) : orig(data);
            On.RainWorld.OnModsInit += (orig, self) =>
            {
                orig(self);
                if (resourcesLoaded) return;
                resourcesLoaded = true;
                foreach (Critob c in critobs.Values) c.LoadResources(self);
            };
        }
    }

    public sealed class Relationships
    {
        readonly CreatureTemplate.Type type;
        public Relationships(CreatureTemplate.Type type) { this.type = type; }

        void Set(CreatureTemplate.Type a, CreatureTemplate.Type b, CreatureTemplate.Relationship.Type kind, float intensity) =>
            StaticWorld.EstablishRelationship(a, b, new CreatureTemplate.Relationship(kind, intensity));

        public void Eats(CreatureTemplate.Type other, float intensity) => Set(type, other, CreatureTemplate.Relationship.Type.Eats, intensity);
        public void Fears(CreatureTemplate.Type other, float intensity) => Set(type, other, CreatureTemplate.Relationship.Type.Afraid, intensity);
        public void Ignores(CreatureTemplate.Type other) => Set(type, other, CreatureTemplate.Relationship.Type.Ignores, 0f);
        public void IsInPack(CreatureTemplate.Type other, float intensity) => Set(type, other, CreatureTemplate.Relationship.Type.Pack, intensity);
        public void Rivals(CreatureTemplate.Type other, float intensity) => Set(type, other, CreatureTemplate.Relationship.Type.AgressiveRival, intensity);
        public void EatenBy(CreatureTemplate.Type other, float intensity) => Set(other, type, CreatureTemplate.Relationship.Type.Eats, intensity);
        public void FearedBy(CreatureTemplate.Type other, float intensity) => Set(other, type, CreatureTemplate.Relationship.Type.Afraid, intensity);
        public void IgnoredBy(CreatureTemplate.Type other) => Set(other, type, CreatureTemplate.Relationship.Type.Ignores, 0f);
    }

    public sealed class PreBakedPathing
    {
        public CreatureTemplate.Type Ancestor;
        public static PreBakedPathing Ancestral(CreatureTemplate.Type ancestor) => new PreBakedPathing { Ancestor = ancestor };
    }

    public sealed class TileResist
    {
        public PathCost? OffScreen, Floor, Corridor, Climb, Wall, Ceiling, Air, Solid;
    }

    public sealed class ConnectionResist
    {
        public PathCost? Standard, OpenDiagonal, ReachOverGap, ReachUp, ReachDown, SemiDiagonalReach, DropToFloor, DropToWater, DropToClimb, ShortCut,
            NPCTransportation, OffScreenMovement, BetweenRooms, Slope, CeilingSlope, BigCreatureShortCutSqueeze;
    }

    public sealed class AttackResist
    {
        public float Base = 1f;
    }

    /// <summary>Builds a template from an ancestor's: its pathing costs, resistances, AI flag and pathing source.</summary>
    public sealed class CreatureFormula
    {
        readonly CreatureTemplate.Type ancestor, type;
        readonly string name;
        public TileResist TileResistances { get; } = new TileResist();
        public ConnectionResist ConnectionResistances { get; } = new ConnectionResist();
        public AttackResist DamageResistances { get; } = new AttackResist();
        public AttackResist StunResistances { get; } = new AttackResist();
        public bool HasAI;
        public PreBakedPathing Pathing;

        public CreatureFormula(CreatureTemplate.Type ancestor, CreatureTemplate.Type type, string name) { this.ancestor = ancestor; this.type = type; this.name = name; }

        public CreatureTemplate IntoTemplate()
        {
            CreatureTemplate from = StaticWorld.GetCreatureTemplate(ancestor);
            CreatureTemplate t = new CreatureTemplate(from) { type = type, name = name, ancestor = from, AI = HasAI };
            foreach (var f in typeof(TileResist).GetFields())
                if (f.GetValue(TileResistances) is PathCost c) t.pathingPreferencesTiles[new AItile.Accessibility(f.Name).Index] = c;
            foreach (var f in typeof(ConnectionResist).GetFields())
                if (f.GetValue(ConnectionResistances) is PathCost c) t.pathingPreferencesConnections[new MovementConnection.MovementType(f.Name).Index] = c;
            t.baseDamageResistance = DamageResistances.Base;
            t.baseStunResistance = StunResistances.Base;
            if (Pathing != null) { t.preBakedPathingAncestor = StaticWorld.GetCreatureTemplate(Pathing.Ancestor); t.doPreBakedPathing = false; }
            return t;
        }
    }
}
