/*
 * Extension methods on ArtificialIntelligence. One makes a gecko's lizard body play a spotting
 * animation when its AI sees a food item. The other wraps an abstract object as a food-item
 * representation in the AI's tracker.
 */
using System.Runtime.CompilerServices;
using Colour = UnityEngine.Color;

namespace ShroudedAssembly.Creatures;

public static class AIExtensions
{
    public static void FoodItemSpotted(this ArtificialIntelligence self, bool firstSpot, FoodItemRepresentation item)
    {
        if (self is GeckoAI geckoAI)
        {
            // Geckos don't react to spotting on their chosen item
            Lizard? lizard = geckoAI.lizard;
            if (lizard is not null)
            {
                // If the lizard has no grasps array, the null-conditional gives null, which counts
                // as holding nothing.
                Creature.Grasp? grasp = lizard.grasps?[0];
                if (grasp is null || grasp.grabbed.abstractPhysicalObject != item.RepresentedItem)
                {
                    // A first sighting plays PreySpotted and later sightings play PreyReSpotted.
                    lizard.EnterAnimation(firstSpot ? Lizard.Animation.PreySpotted : Lizard.Animation.PreyReSpotted, false);
                }
            }
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static FoodItemRepresentation CreateTrackerRepresentationForItem(this ArtificialIntelligence self, AbstractPhysicalObject item)
    {
        // The representation is built from the AI's own tracker, so the AI must have a tracker
        // before this is called.
        return new FoodItemRepresentation(self.tracker, item, 0f, true);
    }
}
