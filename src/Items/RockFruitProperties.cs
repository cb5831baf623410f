/*
 * Gives fixed answers to Fisobs item queries: players can throw the fruit and hold it one-handed,
 * scavengers treat it as non-lethal, and it has fixed collect and pickup scores. Only the
 * weapon-use score depends on the scavenger's current violence type.
 */
namespace ShroudedAssembly.Items;

internal sealed class RockFruitProperties : Fisobs.Properties.ItemProperties
{
	public override void Throwable(Player player, ref bool throwable)
	{
		throwable = true;
	}

	public override void ScavCollectScore(Scavenger scavenger, ref int score)
	{
		score = 3;
	}

	public override void Grabability(Player player, ref Player.ObjectGrabability grabability)
	{
		grabability = Player.ObjectGrabability.OneHand;
	}

	public override void LethalWeapon(Scavenger scav, ref bool isLethal)
	{
		isLethal = false;
	}

	public override void ScavWeaponPickupScore(Scavenger scav, ref int score)
	{
		score = 2;
	}

	public override void ScavWeaponUseScore(Scavenger scav, ref int score)
	{
		// A null AI or an unlisted type scores 0. Otherwise the fruit is preferred most for
		// non-lethal or playful fights (3), then warnings (2), then lethal fights (1).
		var violenceType = scav.AI?.currentViolenceType;
		if (violenceType is not null)
		{
			if (violenceType == ScavengerAI.ViolenceType.NonLethal || violenceType == ScavengerAI.ViolenceType.ForFun)
			{
				score = 3;
			}
			else if (violenceType == ScavengerAI.ViolenceType.Warning)
			{
				score = 2;
			}
			else if (violenceType == ScavengerAI.ViolenceType.Lethal)
			{
				score = 1;
			}
			else
			{
				score = 0;
			}
		}
		else
		{
			score = 0;
		}
	}
}
