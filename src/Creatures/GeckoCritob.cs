using Fisobs.Core;
using Fisobs.Creatures;
using Fisobs.Sandbox;

namespace ShroudedAssembly.Creatures;

internal sealed class GeckoCritob : Critob
{
    ///<summary>
    /// Create a new instance of the Gecko critob.
    ///</summary>
    internal GeckoCritob() : base(CreatureTemplateType.Gecko)
    {
        // Reuses the white lizard kill icon, tinted with the same color as the dev-tools map
        // marker.
        Icon = new SimpleIcon("Kill_White_Lizard", new(0.251f, 0.0f, 1.000f));

        // Kills are worth 5 in sandbox scoring, matching the expedition score below.
        RegisterUnlock(KillScore.Configurable(5), SandboxUnlockID.Gecko);
        LoadedPerformanceCost = 50f;
        SandboxPerformanceCost = new(0.5f, 0.5f);
    }

    public override Color DevtoolsMapColor(AbstractCreature acrit)
        => new(0.251f, 0.0f, 1.000f);

    public override string DevtoolsMapName(AbstractCreature acrit)
        => "Gecko";

    public override IEnumerable<string> WorldFileAliases()
        => ["gecko"];

    public override int ExpeditionScore()
        => 5;

    public override IEnumerable<DevInterface.RoomAttractivenessPanel.Category> DevtoolsRoomAttraction()
    {
        yield return DevInterface.RoomAttractivenessPanel.Category.Lizards;
    }

    public override CreatureTemplate CreateTemplate()
    {
        // Built on the generic lizard template; the nulls leave the breed-specific parameters
        // unset here.
        return LizardBreeds.BreedTemplate(
            Type,
            StaticWorld.GetCreatureTemplate(CreatureTemplate.Type.LizardTemplate),
            null,
            null,
            null
        );
    }
    public override void EstablishRelationships()
    {
        // The weights after each type are relationship intensities from 0 to 1; higher values make
        // the reaction stronger.
        Relationships self = new(Type);
        self.IsInPack(CreatureTemplate.Type.GreenLizard, 0.2f); // Packs with green lizards
        self.IsInPack(Type, 0.3f); // Packs with other members of his species
        self.Fears(CreatureTemplate.Type.RedLizard, 0.5f); // Is terrified of red lizards
        // This covers the base lizard template only; specific lizard types listed elsewhere here
        // get their own relationship.
        self.Ignores(CreatureTemplate.Type.LizardTemplate); // Is neutral to lizards
        self.Rivals(CreatureTemplate.Type.WhiteLizard, 0.05f); // Is rude to White lizards
        self.Eats(CreatureTemplate.Type.Slugcat, 0.3f); // Will eat Slugcats
        self.Eats(CreatureTemplate.Type.EggBug, 0.2f); // Will hunt Eggbugs
        self.Eats(CreatureTemplate.Type.CicadaA, 0.3f); // Will hunt Cicadas
        self.Eats(CreatureTemplate.Type.CicadaB, 0.35f); // Will hunt Cicadas
        self.FearedBy(CreatureTemplate.Type.EggBug, 0.5f); // Is feared by Eggbugs
        self.FearedBy(CreatureTemplate.Type.CicadaA, 0.5f); // Is feared by Cicadas
        self.FearedBy(CreatureTemplate.Type.CicadaB, 0.5f); // Is feared by Cicadas

        self.Fears(CreatureTemplate.Type.TentaclePlant, 0.8f); // Is very afraid of tentacle plants
        // Near-zero intensity, so tube worms are food in name only and seldom chased.
        self.Eats(CreatureTemplate.Type.TubeWorm, 0.0125f);

        self.Eats(CreatureTemplate.Type.Scavenger, 0.4f); // Does not like scavs and is ok with eating them
        self.Eats(CreatureTemplate.Type.Centipede, 0.4f); // Does not like Centis and is ok with eating them
        self.Eats(CreatureTemplate.Type.BigSpider, 0.3f); // Does not like Spiders and is ok with eating them
    }

    public override ArtificialIntelligence CreateRealizedAI(AbstractCreature acrit)
        => new GeckoAI(acrit, acrit.world);

    /// <summary>
    /// The body is a plain Lizard; all Gecko-specific behavior comes from GeckoAI and the template
    /// type.
    /// </summary>
    public override Creature CreateRealizedCreature(AbstractCreature acrit)
        => new Lizard(acrit, acrit.world);

    public override CreatureState CreateState(AbstractCreature acrit)
        => new LizardState(acrit);

    public override AbstractCreatureAI CreateAbstractAI(AbstractCreature acrit)
        => new GeckoAbstractAI(acrit.world, acrit);

    public override void LoadResources(RainWorld rainWorld)
    {
    }

    /// <summary>
    /// Arenas that cannot spawn the Gecko use a white lizard in its place.
    /// </summary>
    public override CreatureTemplate.Type ArenaFallback()
        => CreatureTemplate.Type.WhiteLizard;
}
