/*
 * Gives the pure crystal fixed item behaviour: throwable, held in one hand and not lethal, with
 * scavenger scores for collecting it, picking it up and using it as a weapon.
 */
using Fisobs.Properties;

namespace ShroudedAssembly.Items;

internal sealed class PureCrystalProperties : ItemProperties
{
    public override void Throwable(Player player, ref bool throwable)
        => throwable = true;

    public override void ScavCollectScore(Scavenger scavenger, ref int score)
        => score = 7;

    public override void Grabability(Player player, ref Player.ObjectGrabability grabability)
        => grabability = Player.ObjectGrabability.OneHand;

    public override void LethalWeapon(Scavenger scav, ref bool isLethal)
        => isLethal = false;

    public override void ScavWeaponPickupScore(Scavenger scav, ref int score)
        => score = 2;

    /// <summary>
    /// Scavengers rate it higher for milder violence: non-lethal or playful use scores 3, a warning
    /// 2, lethal use 1, and any other type 0.
    /// </summary>
    public override void ScavWeaponUseScore(Scavenger scav, ref int score)
    {
        // The type is null when the scavenger has no AI, which also scores 0.
        ScavengerAI.ViolenceType violenceType = scav.AI?.currentViolenceType;
        if (violenceType == null)
        {
            score = 0;
        }
        else if (violenceType == ScavengerAI.ViolenceType.NonLethal || violenceType == ScavengerAI.ViolenceType.ForFun)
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
}
