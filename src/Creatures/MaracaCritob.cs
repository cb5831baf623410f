/*
 * Registers a custom spider creature type with the Fisobs framework. The constructor sets the
 * icon, the sandbox unlock and the performance costs. CreateTemplate builds the creature's stats
 * from a SpitterSpider-based formula and then overrides individual template fields.
 * EstablishRelationships sets how the spider treats other creatures and how they treat it.
 * Realized instances pair a MaracaSpider body with a BigSpiderAI. ParseFromSandbox rebuilds an
 * abstract creature from saved sandbox data and rolls super-sizing from the creature ID, so the
 * same ID always gives the same result.
 */
using System.Collections.Generic;
using Fisobs.Core;
using Fisobs.Creatures;
using Fisobs.Sandbox;
using Color = UnityEngine.Color;
using Random = UnityEngine.Random;

namespace ShroudedAssembly.Creatures;

sealed class MaracaCritob : Critob, ISandboxHandler
{
    /// <summary>
    /// Shared by the kill icon and the devtools map marker, so both show the same color.
    /// </summary>
    internal static Color BugCol = new(0f, 0.62352943f, 0.38431373f);
    internal MaracaCritob() : base(CreatureTemplateType.MaracaSpider)
    {
        Icon = new SimpleIcon("Kill_Maraca", BugCol);
        // The default kill score of 7 matches the value returned by ExpeditionScore.
        RegisterUnlock(KillScore.Configurable(7), SandboxUnlockID.MaracaSpider);
        LoadedPerformanceCost = 60f;
        SandboxPerformanceCost = new SandboxPerformanceCost(0.55f, 0.65f);
    }
	public override int ExpeditionScore() => 7;
	
	public override Color DevtoolsMapColor(AbstractCreature acrit) => BugCol;
	public override string DevtoolsMapName(AbstractCreature acrit) => "Mar";
	public override IEnumerable<DevInterface.RoomAttractivenessPanel.Category> DevtoolsRoomAttraction() => [
		DevInterface.RoomAttractivenessPanel.Category.Dark, 
		DevInterface.RoomAttractivenessPanel.Category.LikesInside
	];
	
	public override IEnumerable<string> WorldFileAliases() => ["maraca", "maracaspider", "maraca spider"];

	public override CreatureTemplate CreateTemplate()
	{
		// SpitterSpider is passed as the ancestor template. Wall tiles are marked SolidTile, and
		// drops into water or onto climbable terrain are Unwanted, so the pathfinder avoids them
		// without forbidding them. Pathing reuses prebaked BlueLizard paths.
		var template = new CreatureFormula(CreatureTemplate.Type.SpitterSpider, Type, "Maraca Spider")
		{
			TileResistances =
			{
				OffScreen = new(1, PathCost.Legality.Allowed),
				Floor = new(1, PathCost.Legality.Allowed),
				Corridor = new(1, PathCost.Legality.Allowed),
				Climb = new(1.5f, PathCost.Legality.Allowed),
				Wall = new(0, PathCost.Legality.SolidTile),
				Ceiling = new(3, PathCost.Legality.Allowed)
			},
			ConnectionResistances =
			{
				Standard = new(1, PathCost.Legality.Allowed),
				OpenDiagonal = new(3, PathCost.Legality.Allowed),
				ReachOverGap = new(3, PathCost.Legality.Allowed),
				ReachUp = new(2, PathCost.Legality.Allowed),
				ReachDown = new(2, PathCost.Legality.Allowed),
				SemiDiagonalReach = new(2, PathCost.Legality.Allowed),
				DropToFloor = new(10, PathCost.Legality.Allowed),
				DropToWater = new(10, PathCost.Legality.Unwanted),
				DropToClimb = new(10, PathCost.Legality.Unwanted),
				ShortCut = new(1.5f, PathCost.Legality.Allowed),
				NPCTransportation = new(3, PathCost.Legality.Allowed),
				OffScreenMovement = new(1, PathCost.Legality.Allowed),
				BetweenRooms = new(5, PathCost.Legality.Allowed),
				Slope = new(1.5f, PathCost.Legality.Allowed),
				CeilingSlope = new(1.5f, PathCost.Legality.Allowed),
				BigCreatureShortCutSqueeze = new(1, PathCost.Legality.Allowed)
			},
			HasAI = true,
			Pathing = PreBakedPathing.Ancestral(CreatureTemplate.Type.BlueLizard),
			DamageResistances =
			{
				Base = 2.2f,
			},
			StunResistances =
			{
				Base = 1.8f
			}
		}.IntoTemplate();

		// These assignments come after IntoTemplate, so they replace whatever values the formula
		// produced for the same fields.
		template.instantDeathDamageLimit = 1f;
		template.offScreenSpeed = 0.3f;
		template.abstractedLaziness = 30;
		template.requireAImap = true;
		template.bodySize = 1.5f;
		template.stowFoodInDen = true;
		template.shortcutSegments = 2;
		template.grasps = 1;
		template.visualRadius = 1300f;
		template.communityInfluence = 0.1f;
		template.dangerousToPlayer = 0.8f;
		template.waterRelationship = CreatureTemplate.WaterRelationship.AirAndSurface;
		template.waterPathingResistance = 3f;
		template.canSwim = true;
		template.meatPoints = 5;
		
		return template;
	}

	public override void EstablishRelationships()
	{
		// Calls on self up to the IgnoredBy block set this creature's attitude toward others.
		// Intensities run from 0 to 1, for example Slugcat eaten at 1 and Centipede at only 0.1.
		var self = new Relationships(Type);
		self.Eats(CreatureTemplate.Type.Slugcat, 1f);
		self.Eats(CreatureTemplate.Type.LizardTemplate, 0.4f);
		self.Eats(CreatureTemplate.Type.BlueLizard, 0.6f);
		self.Fears(CreatureTemplate.Type.GreenLizard, 0.3f);
		self.Fears(CreatureTemplate.Type.RedLizard, 0.4f);
		self.Ignores(CreatureTemplate.Type.Vulture);
		self.Eats(CreatureTemplate.Type.LanternMouse, 1f);
		self.Eats(CreatureTemplate.Type.Centipede, 0.1f);
		self.Eats(CreatureTemplate.Type.Centiwing, 0.5f);
		self.Eats(CreatureTemplate.Type.SmallCentipede, 0.3f);
		self.Eats(CreatureTemplate.Type.VultureGrub, 0.2f);
		self.Eats(CreatureTemplate.Type.Scavenger, 0.6f);
		self.Fears(CreatureTemplate.Type.TentaclePlant, 0.6f);
		self.Fears(CreatureTemplate.Type.PoleMimic, 0.3f);
		self.Eats(CreatureTemplate.Type.CicadaB, 0.6f);
		self.Eats(CreatureTemplate.Type.CicadaA, 0.6f);
		self.Fears(CreatureTemplate.Type.BigEel, 1f);
		self.Fears(CreatureTemplate.Type.MirosBird, 0.8f);
		self.Eats(CreatureTemplate.Type.BigNeedleWorm, 0.5f);
		self.Eats(CreatureTemplate.Type.SmallNeedleWorm, 0.2f);
		self.Eats(CreatureTemplate.Type.DropBug, 0.4f);
		self.Fears(CreatureTemplate.Type.RedCentipede, 0.8f);
		self.Ignores(Type);
		self.Ignores(CreatureTemplate.Type.BigSpider);
		
		// From here on, the calls set how other creatures react to this one rather than the
		// reverse.
		self.IgnoredBy(CreatureTemplate.Type.BigSpider);
		self.FearedBy(CreatureTemplate.Type.LanternMouse, 0.7f);
		self.IgnoredBy(CreatureTemplate.Type.Vulture);
		self.FearedBy(CreatureTemplate.Type.CicadaA, 0.6f);
		self.EatenBy(CreatureTemplate.Type.Leech, 0.1f);
		self.IgnoredBy(CreatureTemplate.Type.Spider);
		self.FearedBy(CreatureTemplate.Type.Slugcat, 0.7f);
		self.EatenBy(CreatureTemplate.Type.MirosBird, 0.4f);
		self.FearedBy(CreatureTemplate.Type.Scavenger, 0.6f);
		self.EatenBy(CreatureTemplate.Type.Centipede, 0.1f);
		self.FearedBy(CreatureTemplate.Type.LizardTemplate, 0.1f);
		self.EatenBy(CreatureTemplate.Type.GreenLizard, 0.3f);
		self.EatenBy(CreatureTemplate.Type.RedLizard, 0.3f);
		self.FearedBy(CreatureTemplate.Type.BlueLizard, 0.6f);
		self.FearedBy(CreatureTemplateType.Gecko, 0.5f);
	}

	/// <summary>
	/// The AI is a BigSpiderAI, while the body is the separate MaracaSpider class.
	/// </summary>
	public override ArtificialIntelligence CreateRealizedAI(AbstractCreature acrit) => new BigSpiderAI(acrit, acrit.world);

	public override Creature CreateRealizedCreature(AbstractCreature acrit) => new MaracaSpider(acrit, acrit.world);

	public override void LoadResources(RainWorld rainWorld) { }

	/// <summary>
	/// Sets paralyzing to true for every grasp, so any player this creature grabs is paralyzed.
	/// </summary>
	public override void GraspParalyzesPlayer(Creature.Grasp grasp, ref bool paralyzing) => paralyzing = true;
	
	/// <summary>
	/// Arena uses SpitterSpider in place of this type when a fallback is needed.
	/// </summary>
	public override CreatureTemplate.Type ArenaFallback() => CreatureTemplate.Type.SpitterSpider;

	AbstractWorldEntity ISandboxHandler.ParseFromSandbox(World world, EntitySaveData data, SandboxUnlock unlock)
	{
		// Appends the unlock data after a "SandboxData<cC>" marker and closes it with "<cB>".
		// Splitting on "<cB>" with RemoveEmptyEntries then hands the state loader one entry per
		// saved field, with no trailing empty entry.
		string encodedCreature = data.CustomData + "SandboxData<cC>" + unlock.Data + "<cB>";
		AbstractCreature critter = new AbstractCreature(world, StaticWorld.GetCreatureTemplate(data.Type.CritType), null, data.Pos, data.ID)
		{
			pos = data.Pos,
		};

		critter.state.LoadFromString(encodedCreature.Split(["<cB>"], System.StringSplitOptions.RemoveEmptyEntries));
		critter.setCustomFlags();

		// Saves Unity's global random state and seeds it from the creature ID, so the 10%
		// super-size roll is repeatable per ID. Restoring the state afterwards keeps other code's
		// random sequence unchanged.
		Random.State rndState = Random.state;
		Random.InitState(data.ID.RandomSeed);
		if (Random.value < 0.1f)
		{
			critter.superSizeMe = true;
		}
		Random.state = rndState;
		
		return critter;
	}
}
