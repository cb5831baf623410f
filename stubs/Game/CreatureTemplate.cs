// Stand-in for the game's creature templates, relationships, the static world table and creature states
using System;
using System.Collections.Generic;
using System.Globalization;
using MonoMod.RuntimeDetour;
using UnityEngine;

/// <summary>
/// Each creature template holds one relationship per registered type, indexed by that type's Index.
/// It copies pathing costs from its ancestor before applying its own. StaticWorld builds one
/// template per registered type, and EstablishRelationship spreads a relationship over the
/// descendants of both types.
/// </summary>
public struct PathCost
{
    public class Legality : ExtEnum<Legality>
    {
        public Legality(string value, bool register = false) : base(value, register) { }
        public static readonly Legality Allowed = new Legality("Allowed", true);
        public static readonly Legality Unwanted = new Legality("Unwanted", true);
        public static readonly Legality SolidTile = new Legality("SolidTile", true);
        public static readonly Legality IllegalTile = new Legality("IllegalTile", true);
    }
    public float resistance;
    public Legality legality;
    public PathCost(float resistance, Legality legality) { this.resistance = resistance; this.legality = legality; }
}

public class CreatureTemplate
{
    public class Type : ExtEnum<Type>
    {
        public Type(string value, bool register = false) : base(value, register) { }
        public static readonly Type StandardGroundCreature = new Type("StandardGroundCreature", true);
        public static readonly Type Slugcat = new Type("Slugcat", true);
        public static readonly Type LizardTemplate = new Type("LizardTemplate", true);
        public static readonly Type PinkLizard = new Type("PinkLizard", true);
        public static readonly Type GreenLizard = new Type("GreenLizard", true);
        public static readonly Type BlueLizard = new Type("BlueLizard", true);
        public static readonly Type WhiteLizard = new Type("WhiteLizard", true);
        public static readonly Type RedLizard = new Type("RedLizard", true);
        public static readonly Type Fly = new Type("Fly", true);
        public static readonly Type Leech = new Type("Leech", true);
        public static readonly Type Spider = new Type("Spider", true);
        public static readonly Type Vulture = new Type("Vulture", true);
        public static readonly Type TentaclePlant = new Type("TentaclePlant", true);
        public static readonly Type PoleMimic = new Type("PoleMimic", true);
        public static readonly Type LanternMouse = new Type("LanternMouse", true);
        public static readonly Type CicadaA = new Type("CicadaA", true);
        public static readonly Type CicadaB = new Type("CicadaB", true);
        public static readonly Type BigEel = new Type("BigEel", true);
        public static readonly Type Centipede = new Type("Centipede", true);
        public static readonly Type Centiwing = new Type("Centiwing", true);
        public static readonly Type SmallCentipede = new Type("SmallCentipede", true);
        public static readonly Type RedCentipede = new Type("RedCentipede", true);
        public static readonly Type Scavenger = new Type("Scavenger", true);
        public static readonly Type VultureGrub = new Type("VultureGrub", true);
        public static readonly Type EggBug = new Type("EggBug", true);
        public static readonly Type BigSpider = new Type("BigSpider", true);
        public static readonly Type SpitterSpider = new Type("SpitterSpider", true);
        public static readonly Type MirosBird = new Type("MirosBird", true);
        public static readonly Type TubeWorm = new Type("TubeWorm", true);
        public static readonly Type DropBug = new Type("DropBug", true);
        public static readonly Type BigNeedleWorm = new Type("BigNeedleWorm", true);
        public static readonly Type SmallNeedleWorm = new Type("SmallNeedleWorm", true);
    }

    public struct Relationship
    {
        public class Type : ExtEnum<Type>
        {
            public Type(string value, bool register = false) : base(value, register) { }
            public static readonly Type DoesntTrack = new Type("DoesntTrack", true);
            public static readonly Type Ignores = new Type("Ignores", true);
            public static readonly Type Eats = new Type("Eats", true);
            public static readonly Type Afraid = new Type("Afraid", true);
            public static readonly Type StayOutOfWay = new Type("StayOutOfWay", true);
            public static readonly Type AgressiveRival = new Type("AgressiveRival", true);
            public static readonly Type Attacks = new Type("Attacks", true);
            public static readonly Type Uncomfortable = new Type("Uncomfortable", true);
            public static readonly Type Antagonizes = new Type("Antagonizes", true);
            public static readonly Type PlaysWith = new Type("PlaysWith", true);
            public static readonly Type SocialDependent = new Type("SocialDependent", true);
            public static readonly Type Pack = new Type("Pack", true);
        }
        public Type type;
        public float intensity;
        public Relationship(Type type, float intensity) { this.type = type; this.intensity = intensity; }
        public override string ToString() => type + " " + intensity.ToString(CultureInfo.InvariantCulture);
    }

    public class WaterRelationship : ExtEnum<WaterRelationship>
    {
        public WaterRelationship(string value, bool register = false) : base(value, register) { }
        public static readonly WaterRelationship AirOnly = new WaterRelationship("AirOnly", true);
        public static readonly WaterRelationship AirAndSurface = new WaterRelationship("AirAndSurface", true);
        public static readonly WaterRelationship Amphibious = new WaterRelationship("Amphibious", true);
        public static readonly WaterRelationship WaterOnly = new WaterRelationship("WaterOnly", true);
    }

    public Type type;
    public string name;
    public CreatureTemplate ancestor;
    public CreatureTemplate preBakedPathingAncestor;
    public Relationship[] relationships;
    public object breedParameters;
    public PathCost[] pathingPreferencesTiles;
    public PathCost[] pathingPreferencesConnections;
    public float baseDamageResistance = 1f, baseStunResistance = 1f, instantDeathDamageLimit = float.MaxValue;
    public float offScreenSpeed = 1f, bodySize = 1f, visualRadius = 800f, communityInfluence = 0.5f, dangerousToPlayer, waterPathingResistance = 1f;
    public int abstractedLaziness, shortcutSegments = 1, grasps, meatPoints;
    public bool requireAImap, doPreBakedPathing, stowFoodInDen, canSwim, AI, quantified;
    public WaterRelationship waterRelationship = WaterRelationship.AirOnly;

    public CreatureTemplate(Type type, CreatureTemplate ancestor, List<TileTypeResistance> tileResistances, List<TileConnectionResistance> connectionResistances, Relationship defaultRelationship)
    {
        this.type = type;
        name = type?.value ?? "";
        this.ancestor = ancestor;
        relationships = new Relationship[Math.Max(64, Type.values.entries.Count)];
        for (int i = 0; i < relationships.Length; i++) relationships[i] = defaultRelationship;
        pathingPreferencesTiles = new PathCost[8];
        pathingPreferencesConnections = new PathCost[24];
        if (ancestor != null)
        {
            Array.Copy(ancestor.pathingPreferencesTiles, pathingPreferencesTiles, pathingPreferencesTiles.Length);
            Array.Copy(ancestor.pathingPreferencesConnections, pathingPreferencesConnections, pathingPreferencesConnections.Length);
        }
        if (tileResistances != null) foreach (TileTypeResistance t in tileResistances) pathingPreferencesTiles[(int)t.tile] = t.cost;
        if (connectionResistances != null) foreach (TileConnectionResistance c in connectionResistances) pathingPreferencesConnections[(int)c.connection] = c.cost;
    }

    public CreatureTemplate(CreatureTemplate copy)
    {
        foreach (var f in typeof(CreatureTemplate).GetFields()) f.SetValue(this, f.GetValue(copy));
        relationships = (Relationship[])copy.relationships.Clone();
        pathingPreferencesTiles = (PathCost[])copy.pathingPreferencesTiles.Clone();
        pathingPreferencesConnections = (PathCost[])copy.pathingPreferencesConnections.Clone();
    }

    public CreatureTemplate TopAncestor() => ancestor == null ? this : ancestor.TopAncestor();

    public Relationship CreatureRelationship(CreatureTemplate crit) => relationships[crit.type.Index];
}

public class TileTypeResistance
{
    public AItile.Accessibility tile;
    public PathCost cost;
    public TileTypeResistance(AItile.Accessibility tile, float resistance, PathCost.Legality legality) { this.tile = tile; cost = new PathCost(resistance, legality); }
}

public class TileConnectionResistance
{
    public MovementConnection.MovementType connection;
    public PathCost cost;
    public TileConnectionResistance(MovementConnection.MovementType connection, float resistance, PathCost.Legality legality) { this.connection = connection; cost = new PathCost(resistance, legality); }
}

public static class StaticWorld
{
    public static CreatureTemplate[] creatureTemplates = new CreatureTemplate[0];

    public static CreatureTemplate GetCreatureTemplate(CreatureTemplate.Type type)
    {
        int i = type.Index;
        return i >= 0 && i < creatureTemplates.Length ? creatureTemplates[i] : null;
    }

    static readonly HashSet<(int, int)> namedPairs = new HashSet<(int, int)>();

    /// <summary>Sets the relationship from a, and the templates descended from it now, to b and those descended from b; a pair named in its own call keeps its value.</summary>
    public static void EstablishRelationship(CreatureTemplate.Type a, CreatureTemplate.Type b, CreatureTemplate.Relationship relationship)
    {
        namedPairs.Add((a.Index, b.Index));
        foreach (CreatureTemplate t in creatureTemplates)
        {
            if (t == null || !DescendsFrom(t, a)) continue;
            foreach (CreatureTemplate other in creatureTemplates)
                if (other != null && DescendsFrom(other, b) && (t.type == a && other.type == b || !namedPairs.Contains((t.type.Index, other.type.Index))))
                    t.relationships[other.type.Index] = relationship;
        }
    }

    static bool DescendsFrom(CreatureTemplate t, CreatureTemplate.Type type) => t.type == type || t.ancestor != null && DescendsFrom(t.ancestor, type);

    /// <summary>One template per registered type: lizards through their breed table, the rest plain.</summary>
    public static void InitStaticWorld() => HookEndpoint<On.StaticWorld.orig_InitStaticWorld>.Chain();
    private static void orig_InitStaticWorld()
    {
        List<string> names = CreatureTemplate.Type.values.entries;
        namedPairs.Clear();
        creatureTemplates = new CreatureTemplate[names.Count];
        // No relationships are established in this stub, so every pair keeps Ignores at intensity
        // 0; the game's InitStaticWorld sets relationships between many creature types.
        CreatureTemplate.Relationship ignore = new CreatureTemplate.Relationship(CreatureTemplate.Relationship.Type.Ignores, 0f);
        CreatureTemplate ground = new CreatureTemplate(CreatureTemplate.Type.StandardGroundCreature, null, null, null, ignore);
        creatureTemplates[CreatureTemplate.Type.StandardGroundCreature.Index] = ground;
        CreatureTemplate lizard = new CreatureTemplate(CreatureTemplate.Type.LizardTemplate, ground, null, null, ignore) { AI = true, grasps = 1 };
        creatureTemplates[CreatureTemplate.Type.LizardTemplate.Index] = lizard;
        foreach (CreatureTemplate.Type t in new[] { CreatureTemplate.Type.PinkLizard, CreatureTemplate.Type.GreenLizard, CreatureTemplate.Type.BlueLizard, CreatureTemplate.Type.WhiteLizard, CreatureTemplate.Type.RedLizard })
            creatureTemplates[t.Index] = LizardBreeds.BreedTemplate(t, lizard, null, null, null);
        for (int i = 0; i < names.Count; i++)
        {
            if (creatureTemplates[i] != null) continue;
            CreatureTemplate.Type t = new CreatureTemplate.Type(names[i]);
            if (typeof(CreatureTemplate.Type).GetField(t.value) != null)
                creatureTemplates[i] = new CreatureTemplate(t, null, null, null, ignore) { AI = t.value != "Slugcat", grasps = t.value == "Slugcat" ? 2 : 1 };
        }
        CreatureTemplate spitter = creatureTemplates[CreatureTemplate.Type.SpitterSpider.Index];
        spitter.bodySize = 1.4f; spitter.meatPoints = 5; spitter.dangerousToPlayer = 0.6f;
    }
}

public class CreatureState
{
    public AbstractCreature creature;
    public bool alive = true;
    public SocialMemory socialMemory = new SocialMemory();
    public Dictionary<string, string> unrecognizedSaveStrings = new Dictionary<string, string>();

    public CreatureState(AbstractCreature creature) { this.creature = creature; }

    public bool dead => !alive;

    public virtual void LoadFromString(string[] s)
    {
        for (int i = 0; i < s.Length; i++)
        {
            string[] kv = System.Text.RegularExpressions.Regex.Split(s[i], "<cC>");
            if (kv.Length == 2) unrecognizedSaveStrings[kv[0]] = kv[1];
        }
    }
}

public class HealthState : CreatureState
{
    public float health = 1f;
    public HealthState(AbstractCreature creature) : base(creature) { }
}

public class LizardState : HealthState
{
    public LizardState(AbstractCreature creature) : base(creature) { }
}
