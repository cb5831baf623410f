/*
 * These tests cover the gecko, a lizard creature type, from its static template through its AI to
 * its effects. They check its breed values and relationships and its AI classes. They check that
 * it tracks rock fruit and that its looks are repeatable. Further tests cover hunting fruit and
 * taking it to the den, a player's dropped fruit as a gift, shockwave bursts, voice choice, and a
 * tracker edge case. Fruit and Hold are shared helpers; most tests build their own room and spawn
 * creatures at given positions.
 */
using System.Collections.Generic;
using System.Linq;
using RWCustom;
using ShroudedAssembly.Creatures;
using UnityEngine;
using Xunit;
using Items = ShroudedAssembly.Items;

/// <summary>The gecko: a lizard built from the white one that hunts rock fruit, carries it home and spits bursts.</summary>
public class GeckoTests
{
    /// <summary>
    /// Fruit spawns a realized rock fruit at position x in the given room.
    /// </summary>
    static Items.RealizedRockFruit Fruit(Room room, int x) => TestGame.Spawn<Items.RealizedRockFruit>(room, Items.AbstractObjectType.RockFruit, x);

    /// <summary>
    /// Hold puts the item in the lizard's grasp 0 on chunk 0, so gecko tests that read grasps[0]
    /// see it there.
    /// </summary>
    static void Hold(Lizard lizard, PhysicalObject item) => lizard.Grab(item, 0, 0, Creature.Grasp.Shareability.CanOnlyShareWithNonExclusive, 1f, true, false);

    [Fact]
    public void TemplateIsTheWhiteLizardsWithTheGeckoValuesAndRelationships()
    {
        TestGame.Start();
        // TestGame.Start comes first, because the static world must be set up before the template
        // lookup.
        CreatureTemplate t = StaticWorld.GetCreatureTemplate(CreatureTemplateType.Gecko);
        LizardBreedParams p = (LizardBreedParams)t.breedParameters;

        Assert.Equal(CreatureTemplateType.Gecko, t.type);
        Assert.Equal("Gecko", t.name);
        Assert.True(p.tongue);
        Assert.Equal(0.3f, p.tongueChance);
        Assert.Equal(6, t.meatPoints);
        Assert.Equal(2f, p.biteDamage);
        Assert.Equal(1.25f, p.bodySizeFac);
        Assert.Equal(4.1f, p.baseSpeed);
        // Only the terrain speed entry at index 3 is checked, as one tuple of its four values.
        Assert.Equal((0.5f, 1f, 0.75f, 1f), (p.terrainSpeeds[3].speed, p.terrainSpeeds[3].horizontal, p.terrainSpeeds[3].up, p.terrainSpeeds[3].down));

        // Rel reads a's relationship toward b by b's Index, so the order of the arguments sets the
        // direction.
        CreatureTemplate.Relationship Rel(CreatureTemplate.Type a, CreatureTemplate.Type b) => StaticWorld.GetCreatureTemplate(a).relationships[b.Index];
        // The gecko fears red lizards at intensity 0.5, runs in packs with its own kind and eats
        // slugcats. Egg bugs, in turn, fear the gecko.
        Assert.Equal((CreatureTemplate.Relationship.Type.Afraid, 0.5f), (Rel(CreatureTemplateType.Gecko, CreatureTemplate.Type.RedLizard).type, Rel(CreatureTemplateType.Gecko, CreatureTemplate.Type.RedLizard).intensity));
        Assert.Equal(CreatureTemplate.Relationship.Type.Pack, Rel(CreatureTemplateType.Gecko, CreatureTemplateType.Gecko).type);
        Assert.Equal(CreatureTemplate.Relationship.Type.Eats, Rel(CreatureTemplateType.Gecko, CreatureTemplate.Type.Slugcat).type);
        Assert.Equal(CreatureTemplate.Relationship.Type.Afraid, Rel(CreatureTemplate.Type.EggBug, CreatureTemplateType.Gecko).type);
    }

    [Fact]
    public void RealizedGeckoIsALizardWithGeckoAIThatKnowsTheRoomsRockFruitAndLooksSeededByItsID()
    {
        Room room = TestGame.Room();
        Items.RealizedRockFruit fruit = Fruit(room, 30);
        Lizard gecko = TestGame.Spawn<Lizard>(room, CreatureTemplateType.Gecko, 10);
        Lizard other = TestGame.Spawn<Lizard>(room, CreatureTemplateType.Gecko, 20);

        Assert.IsType<GeckoAI>(gecko.AI);
        // The fruit spawns before the gecko, and right after spawning its food tracker already
        // ranks that fruit most attractive.
        Assert.Same(fruit.abstractPhysicalObject, ((GeckoAI)gecko.AI).FoodItemTracker.MostAttractiveItem.RepresentedItem);
        Assert.IsType<GeckoAbstractAI>(gecko.abstractCreature.abstractAI);
        // The abstract AI's RealAI is the realized gecko's own AI instance.
        Assert.Same(gecko.AI, gecko.abstractCreature.abstractAI.RealAI);
        Assert.IsType<LizardState>(gecko.State);

        // A second Lizard built on the same abstract creature gets the same effect color, while a
        // gecko with another ID gets a different one.
        Assert.Equal(gecko.effectColor, new Lizard(gecko.abstractCreature, room.world).effectColor);
        Assert.NotEqual(gecko.effectColor, other.effectColor);

        // Looks builds fresh graphics on each call. The cosmetics must start with TailFin then
        // TailGeckoScales, and repeating the call must give the same list.
        List<System.Type> Looks(Lizard l) => new LizardGraphics(l).cosmetics.Select(c => c.GetType()).ToList();
        List<System.Type> looks = Looks(gecko);
        Assert.Equal(new[] { typeof(LizardCosmetics.TailFin), typeof(LizardCosmetics.TailGeckoScales) }, looks.Take(2));
        Assert.Equal(looks, Looks(gecko));
    }

    [Fact]
    public void GeckoSpotsRockFruitHuntsItBitesItAndTakesItHomeWhereItIsConsumed()
    {
        Room room = TestGame.Room();
        Lizard gecko = TestGame.Spawn<Lizard>(room, CreatureTemplateType.Gecko, 20);
        Lizard blue = TestGame.Spawn<Lizard>(room, CreatureTemplate.Type.BlueLizard, 35);
        // The blue lizard holds a fruit at 35, leaving the free fruit at 30 as the gecko's target.
        Items.RealizedRockFruit fruit = Fruit(room, 30), blueFruit = Fruit(room, 35);
        Hold(blue, blueFruit);
        GeckoAI ai = (GeckoAI)gecko.AI;
        // The gecko's den is set at tile (14, 2), and the blue lizard's at (35, 2).
        WorldCoordinate den = room.GetWorldCoordinate(new IntVector2(14, 2));
        gecko.abstractCreature.abstractAI.denPosition = den;
        blue.abstractCreature.abstractAI.denPosition = room.GetWorldCoordinate(new IntVector2(35, 2));

        // One update is enough for the gecko to rank the free fruit first, enter PreySpotted and
        // be Travelling.
        room.game.Update();
        Assert.Same(fruit.abstractPhysicalObject, ai.FoodItemTracker.MostAttractiveItem.RepresentedItem);
        Assert.Equal(Lizard.Animation.PreySpotted, gecko.animation);
        Assert.Equal(LizardAI.Behavior.Travelling, ai.behavior);

        List<LizardAI.Behavior> seen = new List<LizardAI.Behavior>();
        // Up to 1200 updates run until grasp 0 holds something, and every behavior seen is
        // recorded so the hunt can be checked.
        for (int i = 0; i < 1200 && gecko.grasps[0] == null; i++)
        {
            room.game.Update();
            seen.Add(ai.behavior);
        }
        Assert.Contains(LizardBehavior.HuntItem, seen);
        Assert.Same(fruit, gecko.grasps[0].grabbed);

        // One update after the grab the AI switches to ReturnPrey at utility 1. The den wait
        // counter becomes 200 and the destination becomes the den.
        room.game.Update();
        Assert.Equal(LizardAI.Behavior.ReturnPrey, ai.behavior);
        Assert.Equal(1f, ai.currentUtility);
        Assert.Equal(200, gecko.abstractCreature.remainInDenCounter);
        Assert.Equal(den, gecko.abstractCreature.abstractAI.destination);

        // Up to 600 updates run until the gecko is in its den. On arrival the fruit is deleted and
        // the grasp emptied, while the blue lizard never reaches its den.
        for (int i = 0; i < 600 && !gecko.abstractCreature.InDen; i++) room.game.Update();
        Assert.True(gecko.abstractCreature.InDen);
        Assert.True(fruit.abstractPhysicalObject.slatedForDeletion && fruit.slatedForDeletetion);
        Assert.Null(gecko.grasps[0]);
        Assert.False(blue.abstractCreature.InDen);
    }

    [Fact]
    public void RockFruitAPlayerPutsDownIsAGiftTheGeckoTakesAndClearsItsPrey()
    {
        Room room = TestGame.Room();
        Player player = TestGame.Spawn<Player>(room, CreatureTemplate.Type.Slugcat, 12);
        Items.RealizedRockFruit fruit = Fruit(room, 12);
        player.PickUp(fruit);
        // The player holds the fruit at 12, between the gecko at 10 and the blue lizard at 16.
        LizardAI gecko = TestGame.Spawn<Lizard>(room, CreatureTemplateType.Gecko, 10).AI, blue = TestGame.Spawn<Lizard>(room, CreatureTemplate.Type.BlueLizard, 16).AI;
        room.game.Update();
        // Both AIs are given the player as prey, so the test can see whether the gift clears it.
        foreach (LizardAI ai in new[] { gecko, blue }) ai.preyTracker.prey.Add(ai.tracker.RepresentationForCreature(player.abstractCreature, false));
        float Like(LizardAI ai) => ai.creature.state.socialMemory.GetLike(player.abstractCreature.ID);

        player.ReleaseGrasp(0);
        // After the player drops the fruit, up to 200 updates run until the gecko's like for the
        // player changes from zero.
        for (int i = 0; i < 200 && Like(gecko) == 0f; i++) room.game.Update();

        Assert.Same(fruit, gecko.lizard.grasps[0].grabbed);
        // Taking the gift raises the gecko's like to 0.3 and empties its prey list. The blue
        // lizard sees no gift offered, keeps like 0 and still has its one prey.
        Assert.Equal((0.3f, 0), (Like(gecko), gecko.preyTracker.prey.Count));
        Assert.Null(blue.friendTracker.giftOfferedToMe);
        Assert.Equal((0f, 1), (Like(blue), blue.preyTracker.prey.Count));
    }

    [Fact]
    public void GeckoSpitsHalfSpeedBurstsThatStunAllButGeckos()
    {
        Room room = TestGame.Room();
        Lizard gecko = TestGame.Spawn<Lizard>(room, CreatureTemplateType.Gecko, 10);
        Lizard prey = TestGame.Spawn<Lizard>(room, CreatureTemplate.Type.BlueLizard, 40);
        Lizard victim = TestGame.Spawn<Lizard>(room, CreatureTemplate.Type.BlueLizard, 30);
        Lizard friend = TestGame.Spawn<Lizard>(room, CreatureTemplateType.Gecko, 31);
        // Thirty warm-up updates come before the prey is added and the bodies are placed.
        for (int i = 0; i < 30; i++) room.game.Update();
        LizardAI ai = gecko.AI;
        ai.preyTracker.prey.Add(ai.tracker.RepresentationForCreature(prey.abstractCreature, true));
        Vector2 mouth = gecko.mainBodyChunk.pos;
        // All chunks of the victim are placed 70 right and 30 up from the gecko's main chunk, and
        // the friendly gecko's 50 right and 30 up.
        foreach (BodyChunk c in victim.bodyChunks) c.HardSetPosition(mouth + new Vector2(70f, 30f));
        foreach (BodyChunk c in friend.bodyChunks) c.HardSetPosition(mouth + new Vector2(50f, 30f));
        int sounds = room.game.soundLog.Count;

        for (int i = 0; i < 3; i++) room.game.Update();

        // Three updates produce three ShockWave bursts and three Gecko_Blast sounds, and no
        // LizardSpit at all.
        Assert.DoesNotContain(room.updateList, o => o is LizardSpit);
        List<Vector2> bursts = room.updateList.OfType<ShockWave>().Select(s => s.pos).ToList();
        Assert.Equal(3, bursts.Count);
        Assert.Equal(3, room.game.soundLog.Skip(sounds).Count(s => s.id == NewSoundID.Gecko_Blast));
        // The first two bursts are 20 units apart, compared to three decimal places.
        Assert.Equal(20f, Vector2.Distance(bursts[0], bursts[1]), 3);
        // A blue lizard in range is stunned, but the gecko placed closer is not.
        Assert.True(victim.stun > 0);
        Assert.Equal(0f, friend.stun);

        LizardAI.LizardSpitTracker spit = ai.redSpitAI;
        WorldCoordinate target = spit.wantToSpitAtPos;
        // With the x offset from the spit target as d, the score is -d up to 159. At 160 it is
        // float.MinValue, which rules that spot out.
        Assert.Equal(float.MinValue, spit.SpitFromPosScore(new WorldCoordinate(target.room, target.x + 160, target.y, -1)));
        Assert.Equal(-159f, spit.SpitFromPosScore(new WorldCoordinate(target.room, target.x + 159, target.y, -1)));
    }

    [Fact]
    public void GeckoSpeaksOnlyWithWorkingPinkVoices()
    {
        Room room = TestGame.Room();
        Lizard gecko = TestGame.Spawn<Lizard>(room, CreatureTemplateType.Gecko, 10);
        bool[] working = room.game.soundLoader.workingTriggers;
        // Only the Pink_A trigger is switched off at first.
        working[SoundID.Lizard_Voice_Pink_A.Index] = false;

        HashSet<SoundID> voices = new HashSet<SoundID>();
        // A hundred draws yield only Pink_B and Pink_C, so a trigger that doesn't work is never
        // chosen.
        for (int i = 0; i < 100; i++) voices.Add(gecko.voice.GetMyVoiceTrigger());
        Assert.Equal(new[] { "Lizard_Voice_Pink_B", "Lizard_Voice_Pink_C" }, voices.Select(v => v.value).OrderBy(v => v));

        // Once every trigger is off, MakeSound leaves lastSound at None and adds nothing to the
        // sound log.
        for (int i = 0; i < working.Length; i++) working[i] = false;
        int sounds = room.game.soundLog.Count;
        gecko.voice.MakeSound(LizardVoice.Emotion.BloodLust);
        Assert.Equal(SoundID.None, gecko.voice.lastSound);
        Assert.Equal(sounds, room.game.soundLog.Count);
    }

    [Fact]
    public void ForgettingAnItemTheTrackerNeverHadChangesNothing()
    {
        Room room = TestGame.Room();
        GeckoAI ai = (GeckoAI)TestGame.Spawn<Lizard>(room, CreatureTemplateType.Gecko, 10).AI;
        Items.RealizedRockFruit fruit = Fruit(room, 12), stranger = Fruit(room, 14);
        // The tracker holds only the first fruit. Forgetting the second one, which it never had,
        // leaves the same top representation object.
        ai.FoodItemTracker.AddItem(ai.CreateTrackerRepresentationForItem(fruit.abstractPhysicalObject));
        FoodItemRepresentation before = ai.FoodItemTracker.MostAttractiveItem;

        ai.FoodItemTracker.ForgetItem(stranger.abstractPhysicalObject);

        Assert.Same(before, ai.FoodItemTracker.MostAttractiveItem);
        Assert.Same(fruit.abstractPhysicalObject, before.RepresentedItem);
    }
}
