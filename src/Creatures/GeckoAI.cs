/*
 * Drives a lizard body toward rock fruit and other food items while keeping the base lizard AI in
 * charge of everything else, and controls when it spits. The constructor adds a spit tracker and a
 * food item tracker, and enters the food tracker into the utility comparer so food can compete in
 * behavior choice. NewArea feeds the tracker every rock fruit in the room. Update cancels spits
 * that cannot go ahead before the base update runs. It then hunts or picks a casual bite target,
 * and starts the spit animation last. AggressiveBehaviorWithItem is the per-frame hunting step
 * used while behavior is HuntItem.
 */
using ShroudedAssembly.Items;

namespace ShroudedAssembly.Creatures;

public sealed class GeckoAI : LizardAI
{
    public FoodItemTracker FoodItemTracker;

    /// <summary>
    /// Item chosen for opportunistic biting outside full hunting; a new candidate replaces it only
    /// when visible and closer, and AggressiveBehaviorWithItem clears it.
    /// </summary>
    public FoodItemRepresentation? CasualItemAggressionTarget;

    public PhysicalObject? MostInterestingItem;

    public GeckoAI(AbstractCreature creature, World world) : base(creature, world)
    {
        // Registers this object as the realized AI of the abstract creature.
        creature.abstractAI.RealAI = this;

        // Creates a spit tracker only if the base constructor left none, so no second spit module
        // is added.
        if (redSpitAI == null)
        {
            AddModule(redSpitAI = new LizardSpitTracker(this));
        }

        AddModule(FoodItemTracker = new FoodItemTracker(this, 5, 2f, 3f, 70f));
        // The tracker is added as a module first, then weighted by the comparer with a lerp
        // tweener that eases its utility by 0.15 per step.
        utilityComparer.AddComparedModule(
            FoodItemTracker,
            new FloatTweener.FloatTweenBasic(FloatTweener.TweenType.Lerp, 0.15f),
            0.7f,
            1f
        );
    }

    public override void NewArea(bool strandedFromExits)
    {
        base.NewArea(strandedFromExits);
        // Only entities of the RockFruit object type are added; other food items reach the tracker
        // only through other paths.
        foreach (AbstractWorldEntity worldEntity in creature.Room.entities)
        {
            if (worldEntity is AbstractPhysicalObject abstractObject && abstractObject.type == Items.AbstractObjectType.RockFruit)
            {
                FoodItemTracker.AddItem(AIExtensions.CreateTrackerRepresentationForItem(this, abstractObject));
            }
        }
    }

    public override void Update()
    {
        if (redSpitAI is { } spitTracker)
        {
            // Runs before base.Update: a pending spit is cancelled when its target tile is 160 or
            // more tiles away, or when the mouth grasp already holds something.
            if (spitTracker.wantToSpitAtPos.Tile.FloatDist(spitTracker.AI.creature.pos.Tile) >= 160f || lizard.grasps[0] != null)
            {
                spitTracker.wantToSpit = false;
                spitTracker.spitting = false;
            }
        }

        base.Update();

        // Everything below needs the realized lizard body.
        if (lizard is not {} gecko)
        {
            return;
        }

        if (behavior == LizardBehavior.HuntItem)
        {
            if (!gecko.safariControlled)
            {
                // Safari-controlled geckos skip autonomous hunting.
                if (FoodItemTracker.MostAttractiveItem is { } target)
                {
                    AggressiveBehaviorWithItem(target, 1f);
                }

                // runSpeed eases 10% toward hunger, with hunger floored at 0.3; runSpeed 0.2 with
                // hunger 0.1 becomes 0.2 + 0.1 × (0.3 − 0.2) = 0.21.
                runSpeed = Mathf.Lerp(runSpeed, Mathf.Max(hunger, 0.3f), 0.1f);
                if (Random.value < 0.0125f)
                {
                    gecko.voice.MakeSound(LizardVoice.Emotion.BloodLust);
                }
            }
        }

        // Being stuck can raise runSpeed, but it never lowers it.
        runSpeed = Mathf.Max(runSpeed, stuckTracker.Utility());
        // A faster gecko hears worse: runSpeed 0 gives hearing 1.3, 0.6 gives 0.6, and 0.3 gives
        // 0.95.
        noiseTracker.hearingSkill = Custom.LerpMap(runSpeed, 0f, 0.6f, 1.3f, 0.6f);

        // In these calm, travelling or hunting behaviors the gecko may also bite items casually.
        if (behavior == Behavior.Idle
            || behavior == Behavior.FollowFriend
            || behavior == Behavior.ActingOutMission
            || behavior == Behavior.Flee
            || behavior == Behavior.Travelling
            || behavior == Behavior.InvestigateSound
            || behavior == LizardBehavior.HuntItem)
        {
            // A new casual target is only chosen while the mouth grasp is empty.
            if (gecko.grasps[0] == null)
            {
                if (FoodItemTracker?.MostAttractiveItem is { } target)
                {
                    // A damaged gecko may target any item: with health 0.4 the extra chance is 0.6
                    // × 0.05 = 3% per frame.
                    if (DoIWantToBiteThisItem(target)
                        || (Random.value > gecko.LizardState.health && Random.value < 0.05f))
                    {
                        if (target.VisualContact
                            && (CasualItemAggressionTarget?.RepresentedItem.realizedObject is not { } current
                                || Vector2.Distance(gecko.mainBodyChunk.pos, target.RepresentedItem.realizedObject.firstChunk.pos)
                                < Vector2.Distance(
                                    gecko.mainBodyChunk.pos,
                                    current.firstChunk.pos
                                )))
                        {
                            CasualItemAggressionTarget = target;
                        }
                    }
                }
            }

            if (CasualItemAggressionTarget != null)
            {
                // Bites on about half of frames when autonomous, or when the player presses pickup
                // under safari control; the target must be visible and within attemptBiteRadius.
                if (((!gecko.safariControlled && Random.value < 0.5f) || gecko.inputWithDiagonals?.pckp == true)
                    && CasualItemAggressionTarget.VisualContact
                    && Custom.DistLess(
                        CasualItemAggressionTarget.RepresentedItem.realizedObject.firstChunk.pos,
                        gecko.mainBodyChunk.pos,
                        gecko.lizardParams.attemptBiteRadius
                    ))
                {
                    HookManager.AttemptBiteItem(gecko, CasualItemAggressionTarget.RepresentedItem.realizedObject);
                }
            }
        }

        // Each frame a rock fruit is held in the mouth, the den counter is set back to 200.
        if (gecko.grasps[0]?.grabbed is { } grabbed && grabbed is RealizedRockFruit)
        {
            creature.remainInDenCounter = 200;
        }
        // Starts the spit only when the tracker wants it, the gecko is not already spitting and
        // the mouth is empty; delay is reset and bubble effects are set for the animation.
        if (redSpitAI is { spitting: true } && gecko.animation != Lizard.Animation.Spit && gecko.grasps[0] == null)
        {
            redSpitAI.delay = 0;
            gecko.voice.MakeSound(LizardVoice.Emotion.BloodLust);
            gecko.EnterAnimation(Lizard.Animation.Spit, false);
            gecko.bubble = 10;
            gecko.bubbleIntensity = 1f;
        }
    }

    /// <summary>
    /// Always true for rock fruit. For other items it has a 10% chance times the chance of a draw
    /// exceeding health, so health 0.5 gives 5%, and full health (1) never passes.
    /// </summary>
    public bool DoIWantToBiteThisItem(FoodItemRepresentation item)
        => (Random.value < 0.1f && Random.value > lizard.LizardState.health) || item.RepresentedItem?.type == Items.AbstractObjectType.RockFruit;

    /// <summary>
    /// Clears the casual target so only this hunting path steers the bite, then sets the travel
    /// destination to the item's best-guessed position.
    /// </summary>
    public void AggressiveBehaviorWithItem(FoodItemRepresentation target, float tongueChance)
    {
        CasualItemAggressionTarget = null;
        creature.abstractAI.SetDestination(target.BestGuessForPosition());
        if (lizard.animation == Lizard.Animation.PrepareToLounge)
        {
            lizard.JawOpen = Mathf.Lerp(lizard.JawOpen, 0.2f, 0.2f);
        }
        else if (lizard.animation == Lizard.Animation.Lounge)
        {
            lizard.JawOpen += 0.2f;
        }
        else if (lizard.animation == Lizard.Animation.ShootTongue)
        {
            if (lizard.tongue.Out)
            {
                lizard.JawOpen += 0.1f;
            }
            else
            {
                lizard.JawOpen = Mathf.Lerp(lizard.JawOpen, Random.value, 0.2f);
            }
        }
        else
        {
            if (target.VisualContact)
            {
                // The jaw opens with nearness: with biteInFront 10, a distance of 250 gives (400 −
                // 250) / (400 − 100) = 0.5.
                lizard.JawOpen = Mathf.InverseLerp(
                    400f,
                    90f + lizard.lizardParams.biteInFront,
                    Vector2.Distance(lizard.mainBodyChunk.pos, target.RepresentedItem.realizedObject!.firstChunk.pos)
                );
            }
            else
            {
                // An unseen item sets the jaw by hunger: hunger 0.9 gives 0.81, mapped to 0.7,
                // times 0.7 = 0.49.
                lizard.JawOpen = Mathf.Lerp(
                    lizard.JawOpen,
                    Mathf.InverseLerp(0.6f, 0.9f, hunger * hunger) * 0.7f,
                    0.2f
                );
            }
        }

        // A lounge needs an expired lounge delay, a tendency roll, and no fall risk here or at the
        // item. The item must be within loungeDistance, neither tile may be narrow, and more than
        // two legs must grip.
        if (lizard.loungeDelay < 1
            && Random.value < lizard.lizardParams.loungeTendensy
            && !UnpleasantFallRisk(creature.pos.Tile)
            && !FallRisk(creature.pos.Tile)
            && !UnpleasantFallRisk(target.RepresentedItem.pos.Tile)
            && Custom.DistLess(
                lizard.mainBodyChunk.pos,
                target.RepresentedItem.realizedObject.firstChunk.pos,
                lizard.lizardParams.loungeDistance
            )
            && !lizard.room.aimap.getAItile(target.RepresentedItem.pos.Tile).narrowSpace
            && !lizard.room.aimap.getAItile(creature.pos).narrowSpace
            && lizard.LegsGripping > 2)
        {
            lizard.EnterAnimation(Lizard.Animation.PrepareToLounge, false);
        }
        else
        {
            // The tongue fires only beyond 20% of the way from bite radius to tongue range. With
            // radius 40 and range 140, items 60 to 140 away qualify. The chance is scaled by
            // tongueChance, which Update passes as 1.
            if (lizard.tongue is {Ready: true}
                && lizard.grasps[0] == null
                && Custom.DistLess(
                    lizard.mainBodyChunk.pos,
                    target.RepresentedItem.realizedObject.firstChunk.pos,
                    lizard.lizardParams.tongueAttackRange
                )
                && !Custom.DistLess(
                    lizard.mainBodyChunk.pos,
                    target.RepresentedItem.realizedObject.firstChunk.pos,
                    Mathf.Lerp(lizard.lizardParams.attemptBiteRadius, lizard.lizardParams.tongueAttackRange, 0.2f))
                      && (lizard.Submersion < 0.5f
                      || target.RepresentedItem.realizedObject.Submersion < 0.5f)
                      && Random.value < (lizard.lizardParams.tongueChance * tongueChance))
            {
                lizard.EnterAnimation(Lizard.Animation.ShootTongue, false);
            }
        }

        // After the item has been tracked more than 120 frames with the jaw ready, bite frames are
        // counted. Both returns skip the reset, so the count keeps growing while the jaw stays
        // ready.
        if (target.Age > 120 && lizard.JawReadyForBite)
        {
            attemptBiteFrames++;
            foreach (var chunk in target.RepresentedItem.realizedObject.bodyChunks)
            {
                if (Custom.DistLess(
                        chunk.pos,
                        lizard.mainBodyChunk.pos,
                        lizard.lizardParams.attemptBiteRadius
                    ))
                {
                    HookManager.AttemptBiteItem(lizard, target.RepresentedItem.realizedObject);
                    return;
                }
            }

            return;
        }
        else if (attemptBiteFrames > 5)
        {
            // Once the jaw is no longer ready after more than five bite frames, the jaws snap shut
            // at the item before the count resets.
            lizard.JawsSnapShut(target.RepresentedItem.realizedObject.firstChunk.pos);
        }

        attemptBiteFrames = 0;
    }
}
