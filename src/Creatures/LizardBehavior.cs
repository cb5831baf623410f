/*
 * Adds a HuntItem lizard behaviour value, registered when the class initialises. UnregisterValues
 * releases it once and nulls the field.
 */
using System.Diagnostics.CodeAnalysis;

namespace ShroudedAssembly.Creatures;

public static class LizardBehavior
{
    public static void UnregisterValues()
    {
        if (HuntItem != null)
        {
            HuntItem.Unregister();
            HuntItem = null;
        }
    }

    [AllowNull]
    public static LizardAI.Behavior HuntItem = new LizardAI.Behavior("HuntItem", true);
}
