/*
 * Describes the baby croaker to the Fisobs framework: its sandbox icon and unlock, performance
 * costs, world-file names, dev-tools display, relationships and the objects that realise it. The
 * creature reuses the game's lizard machinery. Its template is bred from the lizard template, and
 * it is realised as a plain Lizard with LizardAI and LizardState, so its behaviour comes from
 * those classes and the breed template.
 */
using System.Collections.Generic;
using Fisobs.Core;
using Fisobs.Creatures;
using Fisobs.Sandbox;

namespace ShroudedAssembly.Creatures;

sealed class BabyCroakerCritob : Critob
{
    internal BabyCroakerCritob() : base(CreatureTemplateType.BabyCroaker)
    {
        // The icon tint is close to the colour DevtoolsMapColor returns.
        Icon = new SimpleIcon("Kill_Standard_Lizard", new(0.863f, 0.824f, 0.725f));

        // Kills award 2 points by default, the same value ExpeditionScore returns.
        RegisterUnlock(KillScore.Configurable(2), SandboxUnlockID.BabyCroaker);

        LoadedPerformanceCost = 50f;

        SandboxPerformanceCost = new SandboxPerformanceCost(0.5f, 0.6f);
    }

    public override IEnumerable<string> WorldFileAliases()
    {
        // Both the joined and the spaced spelling are accepted as names in world files.
        return ["babycroaker", "baby croaker"];
    }

    public override int ExpeditionScore()
    {
        return 2;
    }

    public override IEnumerable<DevInterface.RoomAttractivenessPanel.Category> DevtoolsRoomAttraction()
    {
        return
        [
            DevInterface.RoomAttractivenessPanel.Category.Lizards,
            DevInterface.RoomAttractivenessPanel.Category.Swimming,
            DevInterface.RoomAttractivenessPanel.Category.LikesWater
        ];
    }

    public override UnityEngine.Color DevtoolsMapColor(AbstractCreature acrit)
    {
        return new UnityEngine.Color(0.8627451f, 0.8235294f, 0.7254902f);
    }

    public override string DevtoolsMapName(AbstractCreature acrit)
    {
        return "BbCroa";
    }

    public override CreatureTemplate CreateTemplate()
    {
        // The baby croaker's own type is passed in, so the bred template carries that type rather
        // than the base lizard type.
        return LizardBreeds.BreedTemplate(CreatureTemplateType.BabyCroaker, StaticWorld.GetCreatureTemplate(CreatureTemplate.Type.LizardTemplate));
    }

    public override void EstablishRelationships()
    {
        // Scavengers and baby croakers ignore each other in both directions, while flies both fear
        // and are eaten by it.
        Relationships rels = new Relationships(CreatureTemplateType.BabyCroaker);

        rels.Fears(CreatureTemplate.Type.Slugcat, intensity: 1f);

        rels.Ignores(CreatureTemplate.Type.Scavenger);
        rels.IgnoredBy(CreatureTemplate.Type.Scavenger);

        // Baby croakers group into packs with their own kind.
        rels.IsInPack(CreatureTemplateType.BabyCroaker, intensity: 1f);

        rels.EatenBy(CreatureTemplate.Type.BlueLizard, intensity: 0.30f);
        rels.EatenBy(CreatureTemplate.Type.BigEel, intensity: 0.20f);
        rels.EatenBy(CreatureTemplate.Type.WhiteLizard, intensity: 0.30f);

        rels.Eats(CreatureTemplate.Type.Fly, intensity: 1f);
        rels.FearedBy(CreatureTemplate.Type.Fly, intensity: 1f);
    }

    public override ArtificialIntelligence CreateRealizedAI(AbstractCreature acrit)
    {
        return new LizardAI(acrit, acrit.world);
    }

    public override Creature CreateRealizedCreature(AbstractCreature acrit)
    {
        return new Lizard(acrit, acrit.world);
    }

    public override CreatureState CreateState(AbstractCreature acrit)
    {
        return new LizardState(acrit);
    }

    /// <summary>
    /// No resources are loaded, because the creature uses lizard classes and a standard lizard icon
    /// sprite.
    /// </summary>
    public override void LoadResources(RainWorld rainWorld)
    {
    }

    public override CreatureTemplate.Type ArenaFallback()
    {
        // Arena setups that cannot use the custom creature get a blue lizard instead.
        return CreatureTemplate.Type.BlueLizard;
    }
}
