/*
 * Hooks the game's lizard code so that two added breeds, the Gecko and BabyCroaker creature types,
 * get their own templates, colors, cosmetics, voices, tongue, combat and AI behavior, while other
 * creatures keep what the hooked methods gave. Apply registers all On and IL hooks and the Fisobs
 * critobs. Most hooks call orig first and then check the creature type before changing anything.
 * Geckos are steered toward carrying a RockFruit home: AI hooks force ReturnPrey and den trips,
 * carrying code skips the random drop, and entering a den destroys what they grip. The two
 * constructor hooks reseed UnityEngine.Random from the creature's ID and then restore the global
 * state.
 */
global using RealizedRockFruit = ShroudedAssembly.Items.RealizedRockFruit;
using System;
using System.Collections.Generic;
using System.Linq;
using BepInEx;
using Mono.Cecil.Cil;
using MonoMod.Cil;
using MonoMod.RuntimeDetour;
using RWCustom;
using UnityEngine;
using static ShroudedAssembly.ShroudedAssemblyModBase;

namespace ShroudedAssembly.Creatures;

/// <summary>
/// Holds only static hook handlers plus the AttemptBiteItem extension; the class has no fields of
/// its own.
/// </summary>
static class HookManager
{
    /// <summary>
    /// Every handler is attached with +=, so each call of Apply adds another copy of every hook,
    /// and each would then run more than once per game call.
    /// </summary>
    internal static void Apply()
    {
        On.SoundLoader.LoadSounds += (orig, self) =>
        {
            // Reading a static field of NewSoundID forces that class's static initialization to
            // run here, before the original LoadSounds, rather than at some later first use.
            _ = NewSoundID.Gecko_Blast;
            orig(self);
        };
        On.AbstractCreature.IsEnteringDen += On_AbstractCreature_IsEnteringDen;
        // If the lizard has a rock, don't allow it to try and give it away.
        On.FriendTracker.ItemOffered += On_FriendTracker_ItemOffered;
        On.Lizard.ctor += On_Lizard_ctor;
        IL.Lizard.ActAnimation += IL_Lizard_ActAnimation;
        IL.Lizard.CarryObject += IL_Lizard_CarryObject;
        On.LizardAI.DetermineBehavior += On_LizardAI_DetermineBehavior;
        IL.LizardAI.GiftRecieved += IL_LizardAI_GiftRecieved;
        On.LizardAI.LizardSpitTracker.SpitFromPosScore += On_LizardSpitTracker_SpitFromPosScore;
        On.LizardBreeds.BreedTemplate_Type_CreatureTemplate_CreatureTemplate_CreatureTemplate_CreatureTemplate += On_LizardBreeds_BreedTemplate;
        On.LizardCosmetics.BumpHawk.DrawSprites += On_BumpHawk_DrawSprites;
        On.LizardCosmetics.LongBodyScales.DrawSprites += On_LongBodyScales_DrawSprites;
        On.LizardCosmetics.TailFin.DrawSprites += On_TailFin_DrawSprites;
        On.LizardCosmetics.SpineSpikes.DrawSprites += On_SpineSpikes_DrawSprites;
        On.LizardCosmetics.WingScales.DrawSprites += On_WingScales_DrawSprites;
        On.LizardGraphics.ctor += On_LizardGraphics_Ctor;
        On.LizardGraphics.DrawSprites += On_LizardGraphics_DrawSprites;
        On.LizardGraphics.HeadColor += On_LizardGraphics_HeadColor;
        On.LizardTongue.ctor += On_LizardTongue_Ctor;
        On.LizardVoice.GetMyVoiceTrigger += On_LizardVoice_GetMyVoiceTrigger;
        IL.AbstractCreature.OpportunityToEnterDen += IL_AbstractCreature_OpportunityToEnterDen;
        IL.AbstractCreatureAI.AbstractBehavior += IL_AbstractCreatureAI_AbstractBehavior;
        MaracaHooks.Apply();
        Fisobs.Core.Content.Register(new MaracaCritob(), new GeckoCritob(), new BabyCroakerCritob());
    }

    /// <summary>
    /// Patches the den check so that a Gecko gripping a RockFruit reads its flag as true. The loop
    /// keeps the last Boolean local it sees, so with several bools the highest-indexed one is used,
    /// and with none the index stays 0. After the first load of that local, `this` is pushed and
    /// the delegate consumes both values and pushes a bool back, so the stack the following code
    /// expects is unchanged; for non-Geckos the loaded value passes through as it was.
    /// </summary>
    static void IL_AbstractCreature_OpportunityToEnterDen(ILContext il)
    {
        ILCursor c = new(il);
        var vars = il.Body.Variables;
        int foundIndex = 0;
        for (int i = 0; i < vars.Count; i++)
        {
            if (vars[i].VariableType.Name.Contains("Boolean"))
            {
                foundIndex = i;
            }
        }
        // MoveType.After leaves the cursor just past the ldloc, with the loaded bool on the stack
        // for the delegate's first parameter.
        if (c.TryGotoNext(MoveType.After,
            x => x.MatchLdloc(foundIndex)))
        {
            c.Emit(OpCodes.Ldarg_0).EmitDelegate((bool flag, AbstractCreature self) =>
            {
                if (self.creatureTemplate.type == CreatureTemplateType.Gecko)
                {
                    var objs = self.stuckObjects;
                    for (int i = 0; i < objs.Count; i++)
                    {
                        if (objs[i] is AbstractPhysicalObject.CreatureGripStick stick)
                        {
                            // Only sticks where the Gecko itself is side A count, so it must be
                            // the holder rather than the one held; a null B makes the ?.
                            // comparison false.
                            if (stick.A == self && stick.B?.type == ShroudedAssembly.Items.AbstractObjectType.RockFruit)
                            {
                                flag = true;
                            }
                        }
                    }
                }
                return flag;
            });
        }
        else
        {
            // On a failed match the method stays unpatched and only this log entry records it.
            s_logger.LogError("Couldn't ILHook AbstractCreature.OpportunityToEnterDen!");
        }
    }

    /// <summary>
    /// Patches the first local store in AbstractBehavior: right after the stloc, the stored value
    /// is loaded again along with `this`, passed through the delegate, and written back by the
    /// final Stloc. A Gecko whose den is known and not already its destination, and which has a
    /// RockFruit among its stuck objects, is sent home with GoToDen and the local becomes true;
    /// other creatures get the value back unchanged.
    /// </summary>
    static void IL_AbstractCreatureAI_AbstractBehavior(ILContext il)
    {
        ILCursor c = new(il);
        int foundIndex = 0;
        if (c.TryGotoNext(MoveType.After,
            x => x.MatchStloc(out foundIndex)))
        {
            // The delegate takes this local as a bool, so the first stloc in the target has to
            // store a Boolean for the emitted IL to be valid.
            var localVar = il.Body.Variables[foundIndex];
        c.Emit(OpCodes.Ldarg_0).Emit(OpCodes.Ldloc, localVar).EmitDelegate(static (AbstractCreatureAI self, bool flag) =>
            {
                if (self.parent.creatureTemplate.type == CreatureTemplateType.Gecko)
                {
                    // denPosition is nullable, so the pattern matches only when a den is set;
                    // comparing with destination keeps GoToDen from being called again while
                    // already heading there.
                    if (self.denPosition is WorldCoordinate den && self.destination != den)
                    {
                        var objs = self.parent.stuckObjects;
                        for (int i = 0; i < objs.Count; i++)
                        {
                            if (objs[i].B?.type == ShroudedAssembly.Items.AbstractObjectType.RockFruit)
                            {
                                self.GoToDen();
                                flag = true;
                            }
                        }
                    }
                }
                return flag;
            });
c.Emit(OpCodes.Stloc, localVar);

        }
        else
        {
            s_logger.LogError("Couldn't ILHook AbstractCreature.AbstractBehavior!");
        }
    }

    /// <summary>
    /// Runs the original decision first and, for GeckoAI only, reworks it in a fixed order where
    /// each later step can overwrite the earlier ones. For example, with FoodItemTracker on top at
    /// utility 0.03, the result is first HuntItem, then Idle at 0.05. A held RockFruit turns
    /// anything but Flee into ReturnPrey at utility 1, and a pending spit position in the same room
    /// overrides everything, Flee included.
    /// </summary>
    static LizardAI.Behavior On_LizardAI_DetermineBehavior(On.LizardAI.orig_DetermineBehavior orig, LizardAI self)
    {
        var behavior = orig(self);
        if (self is GeckoAI)
        {
            var highestModule = self.utilityComparer.HighestUtilityModule();
            // currentUtility is overwritten with the comparer's top value, so the thresholds below
            // compare against that value.
            self.currentUtility = self.utilityComparer.HighestUtility();
            if (highestModule is FoodItemTracker)
            {
                behavior = LizardBehavior.HuntItem;
            }
            if (self.currentUtility < 0.05f)
            {
                self.currentUtility = 0.05f;
                behavior = LizardAI.Behavior.Idle;
            }
            if (behavior != LizardAI.Behavior.Flee)
            {
                var gecko = self.lizard;
                if (gecko.grasps[0] is Creature.Grasp g && g.grabbed is RealizedRockFruit)
                {
                    behavior = LizardAI.Behavior.ReturnPrey;
                    self.currentUtility = 1f;
                }
            }
            // A HuntItem below TravelUtility becomes Travelling at TravelUtility; if TravelUtility
            // were 0.5, HuntItem at 0.3 would leave as Travelling at 0.5. ReturnPrey set above
            // never matches here, so this step cannot cancel it.
            if (behavior == LizardBehavior.HuntItem && self.currentUtility < self.TravelUtility)
            {
                self.currentUtility = self.TravelUtility;
                behavior = LizardAI.Behavior.Travelling;
            }
            var redSpitTracker = self.redSpitAI;
            // With no redSpitAI the ?. comparison is false, so only Geckos with a spit tracker and
            // a pending spit position reach GoToSpitPos.
            if (redSpitTracker?.goToSpitPosCounter > 0 && redSpitTracker.spitFromPos.room == self.creature.pos.room)
            {
                behavior = LizardAI.Behavior.GoToSpitPos;
            }
        }
        return behavior;
    }

    /// <summary>
    /// Before the den entry runs, a Gecko gets rid of each object it grips: the food tracker
    /// forgets it, its abstract and realized forms are destroyed, its stay counter may be raised,
    /// and the grasp is released. orig runs last, so it sees the Gecko already empty-handed.
    /// </summary>
    static void On_AbstractCreature_IsEnteringDen(On.AbstractCreature.orig_IsEnteringDen orig, AbstractCreature self, WorldCoordinate den)
    {
        if (self.creatureTemplate.type == CreatureTemplateType.Gecko)
        {
            var objects = self.stuckObjects;
            if (objects != null)
            {
                // The loop walks backward and rechecks the bound each step, so entries leaving
                // stuckObjects during destroy or drop don't shift unvisited ones or leave i past
                // the end.
                for (int i = objects.Count - 1; i >= 0; i--)
                {
                    if (i < objects.Count && objects[i] is AbstractPhysicalObject.CreatureGripStick stick && stick.A == self)
                    {
                        if (stick.B is AbstractPhysicalObject b)
                        {
                            if ((self.abstractAI?.RealAI as GeckoAI)?.FoodItemTracker is FoodItemTracker foodTracker)
                            {
                                foodTracker.ForgetItem(b);
                            }
#pragma warning disable CS0618
                            b.Destroy();
                            b.realizedObject?.Destroy();
#pragma warning restore CS0618
                            // Only a counter in 0..199 is raised to 200; -1, values of 200 or
                            // more, and Geckos that want to stay until the cycle ends keep their
                            // counter.
                            if (self.remainInDenCounter > -1 && self.remainInDenCounter < 200 && !self.WantToStayInDenUntilEndOfCycle())
                            {
                                self.remainInDenCounter = 200;
                            }
                            // != false lets both true and null through, so the object is dropped
                            // also when the creature has no abstract AI.
                            if (self.abstractAI?.DoIwantToDropThisItemInDen(b) != false)
                            {
                                self.DropCarriedObject(stick.grasp);
                            }
                        }
                    }
                }
            }
        }
        orig(self, den);
    }

    /// <summary>
    /// For a Gecko offered a RockFruit that is in a room, the hook only records ownership of that
    /// item as the offered gift and returns without calling orig, so none of the original's offer
    /// handling runs; every other case goes to orig.
    /// </summary>
    static void On_FriendTracker_ItemOffered(On.FriendTracker.orig_ItemOffered orig, FriendTracker self, Tracker.CreatureRepresentation subjectRep, PhysicalObject involvedItem)
    {
        if (self.AI is GeckoAI && involvedItem is RealizedRockFruit f && f.room is Room room)
        {
            self.giftOfferedToMe = room.socialEventRecognizer.ItemOwnership(involvedItem);
            return;
        }
        orig(self, subjectRep, involvedItem);
    }

    /// <summary>
    /// Each call does one step of a bite at obj: nothing while grasp 0 is taken or the lizard is
    /// unconscious, otherwise the jaw opens by 0.1 per call until it reaches 0.6, so a closed jaw
    /// needs several calls before any reach check. Then the first of obj's chunks within reach is
    /// bitten, unless the tongue is out, in which case it is retracted instead. Last, if the legs
    /// grip, a bite shakes the whole body and a miss lunges the head toward obj.
    /// </summary>
    internal static void AttemptBiteItem(this Lizard self, PhysicalObject obj)
    {
        if (self.grasps[0] != null || !self.Consious)
        {
            return;
        }
        if (self.JawOpen < 0.6f)
        {
            self.JawOpen += 0.1f;
            return;
        }
        var chunks = self.bodyChunks;
        var head = self.mainBodyChunk;
        bool slap = false;
        foreach (var otherChunk in obj.bodyChunks)
        {
            // Reach is measured from a point biteInFront ahead of the head, along the line from
            // chunk 1 to the head, and counts a chunk whose center lies within its radius plus
            // biteRadBonus.
            if (Custom.DistLess(head.pos + Custom.DirVec(chunks[1].pos, head.pos) * self.lizardParams.biteInFront, otherChunk.pos, otherChunk.rad + self.lizardParams.biteRadBonus))
            {
                var tongue = self.tongue;
                if (tongue != null && tongue.Out)
                {
                    // A tongue stuck in terrain is left out, and either way the method returns, so
                    // no bite or movement happens on this call.
                    if (tongue.state != LizardTongue.State.StuckInTerrain)
                    {
                        tongue.Retract();
                    }
                    return;
                }
                else
                {
                    slap = true;
                    self.Bite(otherChunk);
                    break;
                }
            }
        }
        // With LegsGripping at 0 or below, a bite already made stands but no velocity is added.
        if (self.LegsGripping <= 0)
        {
            return;
        }
        if (slap)
        {
            for (int i = 0; i < chunks.Length; i++)
            {
                var chunk = chunks[i];
                // Each chunk gets a push of speed 7 in its own random direction.
                chunk.vel += Custom.DegToVec(UnityEngine.Random.value * 360f) * 7f;
            }

        } else if (self.tongue == null || !self.tongue.Out)
        {
            // The head gets three times the homing speed toward obj's first chunk while chunks 1
            // and 2 each get it once backward; with biteHomingSpeed 2 that is +6 on the head and
            // -2 on each of the others along that line.
            var homing = Custom.DirVec(head.pos, obj.firstChunk.pos) * self.lizardParams.biteHomingSpeed;
            head.vel += homing * 3f;
            chunks[1].vel -= homing;
            chunks[2].vel -= homing;
        }
    }

    /// <summary>
    /// The matched bge.un jumps to the label when Random.value is 0.025 or more, so the
    /// fall-through, taken about 2.5% of the time, is the code the label skips. The cursor sits
    /// before the Random call, and the emitted Brtrue jumps straight to that label for a Gecko
    /// whose grasp 0 holds a RockFruit, so for it the roll never runs at all.
    /// </summary>
    static void IL_Lizard_CarryObject(ILContext il)
    {
        ILCursor c = new(il);
        ILLabel? label = null;
        if (c.TryGotoNext(
            i => i.MatchCall(typeof(UnityEngine.Random).GetMethod("get_value")),
            i => i.MatchLdcR4(0.025f),
            i => i.MatchBgeUn(out label)) && label is ILLabel skipDrop)
        {
            c.Emit(OpCodes.Ldarg_0);
            c.EmitDelegate((Lizard self) => (self.Template.type == CreatureTemplateType.Gecko && self.grasps[0].grabbed is ShroudedAssembly.Items.RealizedRockFruit));
            c.Emit(OpCodes.Brtrue, skipDrop);
        }
        else
        {
            s_logger.LogError("Couldn't ILHook Lizard.CarryObject!");
        }
    }

    /// <summary>
    /// Finds the check of a relationship's like against -0.9 and inserts code before it that
    /// rewrites the method's first Boolean local: for a Gecko given a RockFruit, the prey tracker
    /// forgets all prey and the bool becomes true; otherwise it keeps its value. Ldarg_0, Ldloc and
    /// Ldarg_1 match the delegate's parameters in order, and the Stloc writes the result back,
    /// leaving the stack as it was before the matched instructions.
    /// </summary>
    static void IL_LizardAI_GiftRecieved(ILContext il)
    {
        ILCursor c = new(il);

        if (c.TryGotoNext(i => i.MatchLdloc(out _),
            i => i.MatchLdfld<SocialMemory.Relationship>("like"),
            i => i.MatchLdcR4(-0.9f),
            i => i.MatchBleUn(out _)))
        {
            // First throws if the method has no Boolean local, so the patch depends on one
            // existing; with several, the lowest-indexed one is used.
            Mono.Cecil.Cil.VariableDefinition boolVar = il.Body.Variables.First(x => x.VariableType == il.Module.TypeSystem.Boolean);
            c.Emit(OpCodes.Ldarg_0);
            c.Emit(OpCodes.Ldloc, boolVar);
            c.Emit(OpCodes.Ldarg_1);
            c.EmitDelegate((LizardAI self, bool flag, SocialEventRecognizer.OwnedItemOnGround giftOfferedToMe) =>
            {
                var doForget = self is GeckoAI && giftOfferedToMe.item is ShroudedAssembly.Items.RealizedRockFruit;
                if (doForget)
                {
                    // preyTracker may be null, in which case nothing is forgotten but the flag is
                    // still set.
                    self.preyTracker?.ForgetAllPrey();
                }
                return doForget || flag;
            });
            c.Emit(OpCodes.Stloc, boolVar);
        }
        else
        {
            s_logger.LogError("Couldn't ILHook LizardAI.GiftRecieved!");
        }
    }

    /// <summary>
    /// Right after a LizardSpit is constructed, the new object on the stack is swapped for the
    /// delegate's return, so the code that uses it next gets a GeckoProjectile for Geckos and the
    /// same spit for others. The projectile takes the spit's position and lizard and half its
    /// velocity, so a velocity of (10, 4) becomes (5, 2). The return type is UpdatableAndDeletable
    /// so both kinds fit the same stack slot.
    /// </summary>
    static void IL_Lizard_ActAnimation(ILContext il)
    {
        ILCursor c = new(il);
        if (c.TryGotoNext(MoveType.After, i => i.MatchNewobj<LizardSpit>()))
        {
            c.Emit(OpCodes.Ldarg_0);
            c.EmitDelegate(UpdatableAndDeletable (LizardSpit spit, Lizard self) =>
            {
                if (self.Template.type != CreatureTemplateType.Gecko)
                {
                    return spit;
                }
                return new GeckoProjectile(spit.pos, spit.vel * 0.5f, spit.lizard);
            });
        }
        else
        {
            s_logger.LogError("Couldn't ILHook Lizard.ActAnimation!");
        }
    }

    /// <summary>
    /// For Geckos, any candidate whose tile is 160 or more tiles from the target tile scores
    /// float.MinValue, ranking it below every finite score; for instance tiles (0, 0) and (100,
    /// 130) are about 164 apart and get that score.
    /// </summary>
    static float On_LizardSpitTracker_SpitFromPosScore(On.LizardAI.LizardSpitTracker.orig_SpitFromPosScore orig, LizardAI.LizardSpitTracker self, WorldCoordinate testPos)
    {
        float result = orig(self, testPos);
        if (self.lizardAI is GeckoAI)
        {
            if (testPos.Tile.FloatDist(self.wantToSpitAtPos.Tile) >= 160f)
            {
                result = float.MinValue;
            }
        }
        return result;
    }

    /// <summary>
    /// Geckos pick randomly among the pink lizard voice triggers A to E that exist and are loaded,
    /// BabyCroakers use their single custom voice, and other lizards keep the original trigger;
    /// with no usable candidate the result is SoundID.None.
    /// </summary>
    static SoundID On_LizardVoice_GetMyVoiceTrigger(On.LizardVoice.orig_GetMyVoiceTrigger orig, LizardVoice self)
    {
        SoundID result = orig(self);
        if (self.lizard is { } lizard)
        {
            var type = lizard.Template.type;
            if (type == CreatureTemplateType.Gecko)
            {
                var voiceIDs = new[] { "A", "B", "C", "D", "E" };
                List<SoundID> voices = new(voiceIDs.Length);
                for (int i = 0; i < voiceIDs.Length; i++)
                {
                    SoundID sound = SoundID.None;
                    string voiceName = "Lizard_Voice_Pink_" + voiceIDs[i]; // oh yeah a gecko using a pink lizard's voice. fucking unimaginable
                    // Only names already present in the SoundID table are constructed, so a
                    // missing name is skipped and stays SoundID.None.
                    if (ExtEnum<SoundID>.values.entries.Contains(voiceName))
                    {
                        sound = new(voiceName, false);
                    }
                    // A trigger counts only when it has a valid index and this game's sound loader
                    // marks it in workingTriggers.
                    if (sound != SoundID.None && sound.Index != -1 && lizard.abstractPhysicalObject.world.game.soundLoader.workingTriggers[sound.Index])
                    {
                        voices.Add(sound);
                    }
                }
                // Random.Range with ints excludes the upper bound, so the index falls in
                // 0..Count-1.
                result = voices.Count == 0 ? SoundID.None : voices[UnityEngine.Random.Range(0, voices.Count)];
            }
            else if (type == CreatureTemplateType.BabyCroaker)
            {
                SoundID voice = NewSoundID.Lizard_Voice_Baby_Croaker_A;
                if (voice.Index != -1 && lizard.abstractPhysicalObject.world.game.soundLoader.workingTriggers[voice.Index])
                {
                    result = voice;
                }
                else
                {
                    result = SoundID.None;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Adds the breed's extra cosmetics after the original constructor, seeding UnityEngine.Random
    /// with the creature's ID so a given creature gets the same set each time, then restoring the
    /// saved global state. Each AddCosmetic returns the next free sprite index, starting after the
    /// original extra sprites. The draws happen in a fixed order, so inserting or reordering a
    /// check changes which cosmetics existing creatures receive.
    /// </summary>
    static void On_LizardGraphics_Ctor(On.LizardGraphics.orig_ctor orig, LizardGraphics self, PhysicalObject ow)
    {
        orig(self, ow);
        var randState = UnityEngine.Random.state;
        UnityEngine.Random.InitState(self.lizard.abstractPhysicalObject.ID.RandomSeed);
        int spriteIndex = self.startOfExtraSprites + self.extraSprites;
        var type = self.lizard.Template.type;
        if (type == CreatureTemplateType.Gecko)
        {
            spriteIndex = self.AddCosmetic(spriteIndex, new LizardCosmetics.TailFin(self, spriteIndex));
            spriteIndex = self.AddCosmetic(spriteIndex, new LizardCosmetics.TailGeckoScales(self, spriteIndex));
            // value > 0.9 is about a 10% chance; the later thresholds 0.7, 0.2, 0.5 and 0.3 give
            // about 30%, 80%, 50% and 70%.
            if (UnityEngine.Random.value > 0.9f)
            {
                spriteIndex = self.AddCosmetic(spriteIndex, new LizardCosmetics.WingScales(self, spriteIndex));
            }
            if (UnityEngine.Random.value > 0.7f)
            {
                spriteIndex = self.AddCosmetic(spriteIndex, new LizardCosmetics.TailTuft(self, spriteIndex));
            }
            if (UnityEngine.Random.value > 0.2f)
            {
                spriteIndex = self.AddCosmetic(spriteIndex, new LizardCosmetics.BumpHawk(self, spriteIndex));
            }
            if (UnityEngine.Random.value > 0.7f)
            {
                spriteIndex = self.AddCosmetic(spriteIndex, new LizardCosmetics.BodyScales(self, spriteIndex));
            }
            if (UnityEngine.Random.value > 0.5f)
            {
                spriteIndex = self.AddCosmetic(spriteIndex, new LizardCosmetics.SpineSpikes(self, spriteIndex));
            }
            if (UnityEngine.Random.value > 0.3f)
            {
                spriteIndex = self.AddCosmetic(spriteIndex, new LizardCosmetics.LongHeadScales(self, spriteIndex));
            }
            if (UnityEngine.Random.value > 0.7f)
            {
                // The returned index isn't kept because no cosmetic is added after this one.
                self.AddCosmetic(spriteIndex, new LizardCosmetics.ShortBodyScales(self, spriteIndex));
            }
        }
        else if (type == CreatureTemplateType.BabyCroaker)
        {
            spriteIndex = self.AddCosmetic(spriteIndex, new LizardCosmetics.AxolotlGills(self, spriteIndex)); // gills always =D
            if (UnityEngine.Random.value > 0.9f)
            {
                spriteIndex = self.AddCosmetic(spriteIndex, new LizardCosmetics.BumpHawk(self, spriteIndex));
            }
            if (UnityEngine.Random.value > 0.9f)
            {
                spriteIndex = self.AddCosmetic(spriteIndex, new LizardCosmetics.LongShoulderScales(self, spriteIndex));
            }
            if (UnityEngine.Random.value > 0.8f)
            {
                self.AddCosmetic(spriteIndex, new LizardCosmetics.ShortBodyScales(self, spriteIndex));
            }
        }

        UnityEngine.Random.state = randState;
    }

    /// <summary>
    /// After the original constructor, effectColor is rolled from the creature's ID seed, so it
    /// repeats for the same ID, and the global Random state is restored afterwards. Geckos get full
    /// saturation with a hue varied from 0.71, then blue is scaled by 0.9 and red by 1.1; for
    /// example (0.4, 0.2, 0.8) becomes (0.44, 0.2, 0.72). BabyCroakers get a hue varied from 0.11
    /// at saturation 0.33.
    /// </summary>
    static void On_Lizard_ctor(On.Lizard.orig_ctor orig, Lizard self, AbstractCreature abstractcreature, World world)
    {
        orig(self, abstractcreature, world);
        var randState = UnityEngine.Random.state;
        UnityEngine.Random.InitState(abstractcreature.ID.RandomSeed);
        var type = abstractcreature.creatureTemplate.type;
        if (type == CreatureTemplateType.Gecko)
        {
            var hue = Custom.WrappedRandomVariation(0.71f, 0.027f, 0.6f);
            self.effectColor = Custom.HSL2RGB(hue, 1f, Custom.ClampedRandomVariation(0.5f, 0.1f, 0.1f));
            {
                var color = self.effectColor;
                color.b *= 0.9f;
                color.r *= 1.1f;
                self.effectColor = color;
            }
        }
        else if (type == CreatureTemplateType.BabyCroaker)
        {
            self.effectColor = Custom.HSL2RGB(
                Custom.WrappedRandomVariation(0.11f, 0.027f, 0.6f),
                0.33f,
                Custom.ClampedRandomVariation(0.66f, 0.1f, 0.1f));
        }
        UnityEngine.Random.state = randState;
    }

    /// <summary>
    /// Every breed first goes through the original; for Gecko and BabyCroaker that result is
    /// replaced by a fresh template built as a WhiteLizard or BlueLizard, whose parameters are then
    /// overwritten. Setting type and name makes the template report as the new breed, while
    /// preBakedPathingAncestor points at the base breed's template in StaticWorld, which has to be
    /// registered before this runs.
    /// </summary>
    static CreatureTemplate On_LizardBreeds_BreedTemplate(On.LizardBreeds.orig_BreedTemplate_Type_CreatureTemplate_CreatureTemplate_CreatureTemplate_CreatureTemplate orig, CreatureTemplate.Type type, CreatureTemplate lizardAncestor, CreatureTemplate pinkTemplate, CreatureTemplate blueTemplate, CreatureTemplate greenTemplate)
    {
        CreatureTemplate template = orig(type, lizardAncestor, pinkTemplate, blueTemplate, greenTemplate);
        if (type == CreatureTemplateType.Gecko)
        {
            var geckoTemplate = template = orig(CreatureTemplate.Type.WhiteLizard, lizardAncestor, pinkTemplate, blueTemplate, greenTemplate);
            LizardBreedParams p = (LizardBreedParams)geckoTemplate.breedParameters;

            p.template = type;
            p.standardColor = new Color(r: 0.251f, g: 0f, b: 1f);

            p.biteChance = 0.9f; p.tailSegments = 5;
            p.tailStiffness = 250; p.tailStiffnessDecline = 0.2f;
            p.tailLengthFactor = 1.2f;
            p.bodySizeFac = 1.25f;
            p.biteDamage = 2;
            p.tamingDifficulty = 1.1f;
            var terrainSpeeds = p.terrainSpeeds;
            // Only terrain slots 1 to 3 are replaced; the other slots keep the WhiteLizard values.
            terrainSpeeds[1] = new LizardBreedParams.SpeedMultiplier(1f, 1f, 1f, 1f);
            terrainSpeeds[2] = new LizardBreedParams.SpeedMultiplier(1.2f, 1f, 0.8f, 1f);
            terrainSpeeds[3] = new LizardBreedParams.SpeedMultiplier(0.5f, 1f, 0.75f, 1f);
            geckoTemplate.waterPathingResistance = 3f;
            p.baseSpeed = 4.1f;
            p.wiggleSpeed = 0.5f;
            p.wiggleDelay = 15;
            p.swimSpeed = 0.2f;
            p.loungeSpeed = 1.9f;
            p.noGripSpeed = 0.1f;
            p.limbSpeed = 5f;
            p.limbQuickness = 0.5f;
            p.limbGripDelay = 1;

            geckoTemplate.type = CreatureTemplateType.Gecko;
            geckoTemplate.name = "Gecko";
            geckoTemplate.doPreBakedPathing = false;
            geckoTemplate.requireAImap = true;
            geckoTemplate.preBakedPathingAncestor = StaticWorld.GetCreatureTemplate(CreatureTemplate.Type.WhiteLizard);
        }
        else if (type == CreatureTemplateType.BabyCroaker)
        {
            var babyCroakerTemplate = template = orig(CreatureTemplate.Type.BlueLizard, lizardAncestor, pinkTemplate, blueTemplate, greenTemplate);
            LizardBreedParams p = (LizardBreedParams)babyCroakerTemplate.breedParameters;
            p.template = type;
            p.standardColor = new Color(r: 0.863f, g: 0.824f, b: 0.725f);
            p.biteChance = 0.2f;
            p.biteDamage = 0.5f;
            p.attemptBiteRadius = 70f;
            p.toughness = 0.4f;
            p.bodyMass = 0.8f;
            p.stunToughness = 0.5f;
            p.bodySizeFac = 0.5f;
            p.baseSpeed = 3.6f;
            // The chained assignment sets both the template's dangerousToPlayer and the breed's
            // danger to 0.
            babyCroakerTemplate.dangerousToPlayer = p.danger = 0f;
            p.loungeDistance = 50f;
            p.limbSize = 0.5f;
            p.stepLength = 0.2f;
            p.tailLengthFactor = 0.5f;
            p.tamingDifficulty = 1f;
            p.headSize = 0.7f;
            var terrainSpeeds = p.terrainSpeeds;
            // Only terrain slot 5 is changed; the rest keep the BlueLizard values.
            terrainSpeeds[5] = new LizardBreedParams.SpeedMultiplier(0.7f, 1f, 1f, 1f);
            p.tongue = true;
            p.tongueChance = 0.8f;
            p.tamingDifficulty = 0.5f;
            babyCroakerTemplate.meatPoints = 3;
            babyCroakerTemplate.type = CreatureTemplateType.BabyCroaker;
            babyCroakerTemplate.name = "BabyCroaker";
            babyCroakerTemplate.doPreBakedPathing = false;
            babyCroakerTemplate.requireAImap = true;
            babyCroakerTemplate.preBakedPathingAncestor = StaticWorld.GetCreatureTemplate(CreatureTemplate.Type.BlueLizard);
        }

        return template;
    }

    /// <summary>
    /// After the original drawing, a BabyCroaker's hawk bumps are recolored: colored ones fade from
    /// head color at the first sprite to the fixed tint at the last, others take the tint. With
    /// five sprites, t runs 0, 0.25, 0.5, 0.75 and 1. HeadColor is hooked to return effectColor for
    /// BabyCroakers, so the fade starts at that color.
    /// </summary>
    static void On_BumpHawk_DrawSprites(On.LizardCosmetics.BumpHawk.orig_DrawSprites orig, LizardCosmetics.BumpHawk self, RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
    {
        orig(self, sLeaser, rCam, timeStacker, camPos);
        LizardGraphics g = self.lGraphics;
        if (g != null)
        {
            if (g.lizard?.Template.type == CreatureTemplateType.BabyCroaker)
            {
                var sprites = sLeaser.sprites;
                for (int i = self.startSprite + self.numberOfSprites - 1; i >= self.startSprite; i--)
                {
                    float t = Mathf.InverseLerp(self.startSprite, self.startSprite + self.numberOfSprites - 1, i);
                    if (self.coloredHawk)
                    {
                        sprites[i].color = Color.Lerp(g.HeadColor(timeStacker), new Color(0.8627451f, 0.8235294f, 0.7254902f), t);
                    }
                    else
                    {
                        sprites[i].color = new Color(0.8627451f, 0.8235294f, 0.7254902f);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Every scale sprite, one per entry of scalesPositions from startSprite, takes the fixed tint,
    /// overwriting the colors the original just set.
    /// </summary>
    static void On_LongBodyScales_DrawSprites(On.LizardCosmetics.LongBodyScales.orig_DrawSprites orig, LizardCosmetics.LongBodyScales self, RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
    {
        orig(self, sLeaser, rCam, timeStacker, camPos);
        if (self.lGraphics?.lizard?.Template.type == CreatureTemplateType.BabyCroaker)
        {
            var sprites = sLeaser.sprites;
            for (int i = self.startSprite + self.scalesPositions.Length - 1; i >= self.startSprite; i--)
            {
                sprites[i].color = new Color(0.8627451f, 0.8235294f, 0.7254902f);
            }
        }
    }

    /// <summary>
    /// The first bumps sprites take the fixed tint; when colored is 2, the matching sprites one
    /// bumps further on fade from head color toward the tint by the square root of t, so a quarter
    /// of the way along the blend is already half done.
    /// </summary>
    static void On_SpineSpikes_DrawSprites(On.LizardCosmetics.SpineSpikes.orig_DrawSprites orig, LizardCosmetics.SpineSpikes self, RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
    {
        orig(self, sLeaser, rCam, timeStacker, camPos);
        LizardGraphics g = self.lGraphics;
        if (g != null)
        {
            if (g.lizard?.Template.type == CreatureTemplateType.BabyCroaker)
            {
                var sprites = sLeaser.sprites;
                for (int i = self.startSprite; i < self.startSprite + self.bumps; i++)
                {
                    sprites[i].color = new Color(0.8627451f, 0.8235294f, 0.7254902f);
                    if (self.colored == 2)
                    {
                        float t = Mathf.InverseLerp(self.startSprite, self.startSprite + self.bumps - 1, i);
                        sprites[i + self.bumps].color = Color.Lerp(g.HeadColor(timeStacker), new Color(0.8627451f, 0.8235294f, 0.7254902f), Mathf.Pow(t, 0.5f));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Recolors two rows of bumps sprites. The second row starts bumps sprites on, or bumps * 2
    /// when colored, which skips a colored fin's extra row; with 6 bumps and colored, start to
    /// start+5 and start+12 to start+17 are tinted while start+6 to start+11 keep their drawn
    /// color.
    /// </summary>
    static void On_TailFin_DrawSprites(On.LizardCosmetics.TailFin.orig_DrawSprites orig, LizardCosmetics.TailFin self, RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
    {
        orig(self, sLeaser, rCam, timeStacker, camPos);
        if (self.lGraphics?.lizard?.Template.type == CreatureTemplateType.BabyCroaker)
        {
            var sprites = sLeaser.sprites;
            for (int i = 0; i < 2; i++)
            {
                var indexPlus = i * (!self.colored ? self.bumps : self.bumps * 2);
                for (int j = self.startSprite; j < self.startSprite + self.bumps; j++)
                {
                    var index = j + indexPlus;
                    sprites[index].color = new Color(0.8627451f, 0.8235294f, 0.7254902f);
                }
            }
        }
    }

    /// <summary>
    /// All numberOfSprites sprites from startSprite take the fixed tint.
    /// </summary>
    static void On_WingScales_DrawSprites(On.LizardCosmetics.WingScales.orig_DrawSprites orig, LizardCosmetics.WingScales self, RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
    {
        orig(self, sLeaser, rCam, timeStacker, camPos);
        if (self.lGraphics?.lizard?.Template.type == CreatureTemplateType.BabyCroaker)
        {
            var sprites = sLeaser.sprites;
            for (int i = 0; i < self.numberOfSprites; i++)
            {
                sprites[self.startSprite + i].color = new Color(0.8627451f, 0.8235294f, 0.7254902f);
            }
        }
    }

    /// <summary>
    /// Body sprites take the fixed tint through ColorBody after the original drawing, and sprite 15
    /// is set to the palette black afterwards, so that assignment wins over any color ColorBody
    /// gave it.
    /// </summary>
    static void On_LizardGraphics_DrawSprites(On.LizardGraphics.orig_DrawSprites orig, LizardGraphics self, RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
    {
        orig(self, sLeaser, rCam, timeStacker, camPos);
        if (self.lizard?.Template.type == CreatureTemplateType.BabyCroaker)
        {
            self.ColorBody(sLeaser, new Color(0.8627451f, 0.8235294f, 0.7254902f));
            sLeaser.sprites[15].color = rCam.currentPalette.blackColor;
        }
    }

    /// <summary>
    /// Tongue values are overwritten after the original constructor; totR comes last because it is
    /// derived from the new range, giving 130 * 1.1 = 143.
    /// </summary>
    static void On_LizardTongue_Ctor(On.LizardTongue.orig_ctor orig, LizardTongue self, Lizard lizard)
    {
        orig(self, lizard);
        if (lizard.Template.type == CreatureTemplateType.BabyCroaker)
        {
            self.range = 130f;
            self.lashOutSpeed = 16f;
            self.reelInSpeed = 0.000625f;
            self.dragElasticity = 0.1f;
            self.emptyElasticity = 0.8f;
            self.involuntaryReleaseChance = 0.0025f;
            self.voluntaryReleaseChance = 0.4f;
            self.terrainDrag = 0.01f;
            self.chunkDrag = 0.01f;
            self.elasticRange = 0.55f;
            self.totR = self.range * 1.1f;
        }
    }

    /// <summary>
    /// For BabyCroakers, the original relationship is replaced by rules checked in order:
    /// Mosquito-named types and flies are eaten at full intensity, scavenger descendants and other
    /// BabyCroakers are ignored, and everything else is feared with intensity at least 0.4. A
    /// slugcat's intensity is halved after that floor, so 0.3 becomes 0.4 then 0.2, and it is
    /// feared while LikeOfPlayer is below 0.75 and ignored otherwise.
    /// </summary>
    internal static CreatureTemplate.Relationship On_LizardAI_IUseARelationshipTracker_UpdateDynamicRelationship(On.LizardAI.orig_IUseARelationshipTracker_UpdateDynamicRelationship orig, LizardAI self, RelationshipTracker.DynamicRelationship dRelation)
    {
        CreatureTemplate.Relationship result = orig(self, dRelation);
        if (self.creature!.creatureTemplate.type == CreatureTemplateType.BabyCroaker)
        {
            var rep = dRelation.trackerRep;
            if (rep != null && rep.representedCreature?.creatureTemplate is CreatureTemplate subT)
            {
                // Matching on the type's value catches any creature type whose name contains
                // Mosquito.
                if (subT.type?.value?.Contains("Mosquito") == true)
                {
                    result.type = CreatureTemplate.Relationship.Type.Eats;
                    result.intensity = 1f;
                    // This writes to the shared StaticWorld table, so every creature of that
                    // mosquito type becomes afraid of BabyCroakers; the check keeps an entry that
                    // is already Afraid from being rewritten.
                    if (StaticWorld.GetCreatureTemplate(subT.type).relationships[(int)CreatureTemplateType.BabyCroaker].type != CreatureTemplate.Relationship.Type.Afraid)
                    {
                        StaticWorld.EstablishRelationship(subT.type, CreatureTemplateType.BabyCroaker, new CreatureTemplate.Relationship(CreatureTemplate.Relationship.Type.Afraid, 1f));
                    }
                }
                else
                {
                    if (subT.type == CreatureTemplate.Type.Fly)
                    {
                        result.type = CreatureTemplate.Relationship.Type.Eats;
                        result.intensity = 1f;
                    }
                    else if (subT.TopAncestor().type == CreatureTemplate.Type.Scavenger || subT.type == CreatureTemplateType.BabyCroaker)
                    {
                        result.type = CreatureTemplate.Relationship.Type.Ignores;
                        result.intensity = 0f;
                    }
                    else
                    {
                        if (result.intensity < 0.4f)
                        {
                            result.intensity = 0.4f;
                        }
                        if (subT.type == CreatureTemplate.Type.Slugcat)
                        {
                            result.intensity *= 0.5f;
                            if (self.LikeOfPlayer(rep) < 0.75f)
                            {
                                result.type = CreatureTemplate.Relationship.Type.Afraid;
                            }
                            else
                            {
                                result.type = CreatureTemplate.Relationship.Type.Ignores;
                                result.intensity = 0f;
                            }
                        }
                        else
                        {
                            result.type = CreatureTemplate.Relationship.Type.Afraid;
                        }
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// BabyCroaker heads use effectColor, set in the Lizard constructor hook, so the cosmetic fades
    /// that start from HeadColor start from that color too.
    /// </summary>
    static Color On_LizardGraphics_HeadColor(On.LizardGraphics.orig_HeadColor orig, LizardGraphics self, float timeStacker)
    {
        var result = orig(self, timeStacker);
        var lizard = self.lizard;
        if (lizard != null && lizard.Template.type == CreatureTemplateType.BabyCroaker)
        {
            result = lizard.effectColor;
        }
        return result;
    }
}
