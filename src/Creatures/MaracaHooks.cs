/*
 * Changes how the game's big-spider code treats the MaracaSpider creature type, using MonoMod On
 * hooks that wrap whole methods and IL hooks that splice checks into method bodies. Apply
 * registers the hooks it lists; each hook then checks whether the spider, its AI or a tracked
 * creature is a MaracaSpider and otherwise falls back to the original behaviour. Most IL patches
 * follow one pattern: stop where the game pushes a value, push the spider or AI, and run a
 * delegate that returns either a replacement value or a branch decision. Spitting is redirected so
 * a MaracaSpider fires a realized MaracaDart, and the Realize, item-symbol and explosion hooks
 * give that dart a body, an icon and a way past MaracaSpiders in the explosion loop. Where an IL
 * match fails, the hook logs an error and leaves that game method unchanged.
 */
using BepInEx;
using MonoMod.Cil;
using MonoMod.RuntimeDetour;
using Mono.Cecil.Cil;
using RWCustom;
using System;
using System.Reflection;
using UnityEngine;

namespace ShroudedAssembly.Creatures;

static class MaracaHooks
{
    /// <summary>
    /// Marker written into an icon's intData for super-sized MaracaSpiders; SymbolDataFromCreature
    /// sets it and ColorOfCreature reads it, so both hooks must use this same value.
    /// </summary>
    const int M4R_DATA_NUMBER = 319;

    /// <summary>
    /// The two Hook objects below are not stored anywhere, so nothing in this class can undo them
    /// once created.
    /// </summary>
    internal static void Apply()
    {
        IL.ScavengerAI.IUseARelationshipTracker_UpdateDynamicRelationship += IL_ScavengerAI_IUseARelationshipTracker_UpdateDynamicRelationship;

        On.BigSpiderAI.ctor += On_BigSpiderAI_ctor;
        On.BigSpiderAI.Update += On_BigSpiderAI_Update;
        IL.BigSpiderAI.Update += IL_BigSpiderAI_Update;
        IL.BigSpiderAI.SpiderSpitModule.SpitPosScore += IL_SpiderSpitModule_SpitPosScore;
        On.BigSpiderAI.SpiderSpitModule.Update += On_SpiderSpitModule_Update;

        // The getter is targeted by its compiled name "get_CanJump"; the static target takes the
        // original getter as a Func, matching what a MonoMod Hook passes to its replacement.
        new Hook(typeof(BigSpider).GetMethod("get_CanJump", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance), typeof(MaracaHooks).GetMethod(nameof(On_BigSpider_get_CanJump), BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static));
        new Hook(typeof(BigSpiderAI).GetMethod("get_ShyFromLight", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance), typeof(MaracaHooks).GetMethod(nameof(On_BigSpiderAI_get_ShyFromLight), BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static));

        IL.BigSpider.FlyingWeapon += IL_BigSpider_FlyingWeapon;
        On.BodyPart.ConnectToPoint += On_BodyPart_ConnectToPoint;
        IL.BigSpider.Spit += IL_BigSpider_Spit;
        On.BigSpider.TryInitiateSpit += On_BigSpider_TryInitiateSpit;

        On.ItemSymbol.ColorForItem += On_ItemSymbol_ColorForItem;
        On.ItemSymbol.SpriteNameForItem += On_ItemSymbol_SpriteNameForItem;

        IL.BigSpiderAI.IUseARelationshipTracker_UpdateDynamicRelationship += IL_BigSpiderAI_IUseARelationshipTracker_UpdateDynamicRelationship;
        On.BigSpiderAI.ReactToNoise += On_BigSpiderAI_ReactToNoise;
        On.BigSpiderAI.SpiderSpitModule.CanSpit += On_SpiderSpitModule_CanSpit;

        On.AbstractPhysicalObject.Realize += On_AbstractPhysicalObject_Realize;
        IL.Explosion.Update += IL_Explosion_Update;

        IL.BigSpider.Update += IL_BigSpider_Update;
    }

    /// <summary>
    /// Both checks are needed: the marker alone could collide with another creature's intData. A
    /// match returns the fixed colour (220, 95, 65) scaled to 0–1, for example 220/255 ≈ 0.863 red;
    /// anything else goes to the original.
    /// </summary>
    internal static Color On_CreatureSymbol_ColorOfCreature(On.CreatureSymbol.orig_ColorOfCreature orig, IconSymbol.IconSymbolData iconData)
    {
        if (iconData.intData == M4R_DATA_NUMBER && iconData.critType == CreatureTemplateType.MaracaSpider)
            return new Color(220/255f, 95/255f, 65/255f);
        return orig(iconData);
    }

    /// <summary>
    /// Runs the original first and then overwrites intData only for a super-sized MaracaSpider, so
    /// ordinary MaracaSpiders keep whatever the original produced.
    /// </summary>
    internal static IconSymbol.IconSymbolData On_CreatureSymbol_SymbolDataFromCreature(On.CreatureSymbol.orig_SymbolDataFromCreature orig, AbstractCreature creature)
    {
        IconSymbol.IconSymbolData iconSymbolData = orig(creature);
        if (creature.creatureTemplate.type == CreatureTemplateType.MaracaSpider && creature.superSizeMe)
            iconSymbolData.intData = M4R_DATA_NUMBER;
        return iconSymbolData;
    }

    #region Jump

    /// <summary>
    /// Only the first load of this float constant is patched. The cursor stops after the push, so
    /// the stack holds the float and then the spider; the delegate takes both and leaves 0.0004 for
    /// a MaracaSpider or the original value for any other spider.
    /// </summary>
    private static void IL_BigSpider_Update(ILContext il)
    {
        ILCursor c = new(il);
        if (c.TryGotoNext(MoveType.After, x => x.MatchLdcR4(0.0014705883f)))
        {
            c.Emit(OpCodes.Ldarg_0).EmitDelegate<Func<float, BigSpider, float>>((val, self) => 
            {
                return self is MaracaSpider ? 0.0004f : val;
            });
        }
        else
        {
            ShroudedAssemblyModBase.s_logger.LogError("Couldn't ILHook BigSpider.Update!");
        }
    }

    /// <summary>
    /// A MaracaSpider can jump when it has at least 0.1 jump stamina and nothing in its first
    /// grasp; for example, 0.05 stamina blocks the jump even with an empty grasp.
    /// </summary>
    static bool On_BigSpider_get_CanJump(Func<BigSpider, bool> orig, BigSpider self)
    {
        if (self is not MaracaSpider)
            return orig(self);
        return self.jumpStamina >= 0.1f && self.grasps[0] == null;
    }

    #endregion Jump

    #region Shy

    /// <summary>
    /// A MaracaSpider AI always reports zero shyness from light; the Update hook below also clears
    /// the related light-cycle state after each tick.
    /// </summary>
    static float On_BigSpiderAI_get_ShyFromLight(Func<BigSpiderAI, float> orig, BigSpiderAI self)
    {
        if (self.creature.creatureTemplate.type != CreatureTemplateType.MaracaSpider)
            return orig(self);
        return 0f;
    }

    /// <summary>
    /// Makes two patches in order, sharing one cursor: part 1 makes tracked MaracaSpiders follow
    /// the same branch as tracked BigSpiders, and part 2 stops a MaracaSpider AI from acting as a
    /// spitter in the code after the hearing-skill assignment. If part 1 fails, the cursor stays
    /// put and part 2 searches from the start.
    /// </summary>
    private static void IL_BigSpiderAI_Update(ILContext il)
    {
        ILCursor c = new(il);

        ILLabel? label = null;
        // Index of the local that holds the tracked creature's representation, captured during the
        // match so the emitted code can load that same local.
        int loc = -1;
        if (c.TryGotoNext(
            x => x.MatchLdloc(out loc),
            x => x.MatchLdfld<Tracker.CreatureRepresentation>(nameof(Tracker.CreatureRepresentation.representedCreature)),
            x => x.MatchLdfld<AbstractCreature>(nameof(AbstractCreature.creatureTemplate)),
            x => x.MatchLdfld<CreatureTemplate>(nameof(CreatureTemplate.type)),
            x => x.MatchLdsfld<CreatureTemplate.Type>(nameof(CreatureTemplate.Type.BigSpider)),
            x => x.MatchCall(out _),
            x => x.MatchBrtrue(out label)) && label is not null)
        {
            // With the default move type the cursor sits before the matched ldloc, so this extra
            // test runs ahead of the BigSpider comparison and jumps to the same target when the
            // tracked creature is a MaracaSpider.
            c.Emit(OpCodes.Ldloc, il.Body.Variables[loc]);
            c.EmitDelegate<Func<Tracker.CreatureRepresentation, bool>>(rep =>
            {
                return (rep.representedCreature?.creatureTemplate.type == CreatureTemplateType.MaracaSpider);
            });
            c.Emit(OpCodes.Brtrue, label);
        }
        else
        {
            ShroudedAssemblyModBase.s_logger.LogError("Couldn't ILHook BigSpiderAI.Update! (part 1)");
        }

        if (c.TryGotoNext(MoveType.After,
            x => x.MatchStfld<NoiseTracker>(nameof(NoiseTracker.hearingSkill)),
            x => x.MatchLdarg(0),
            x => x.MatchLdfld<BigSpiderAI>(nameof(BigSpiderAI.bug)),
            x => x.MatchLdfld<BigSpider>(nameof(BigSpider.spitter))))
        {
            c.Emit(OpCodes.Ldarg_0);
            // Replaces the loaded spitter flag with false when this AI's creature is a
            // MaracaSpider; other spiders keep their own flag.
            c.EmitDelegate<Func<bool, BigSpiderAI, bool>>((spitter, self) =>
            {
                return self.creature.creatureTemplate.type != CreatureTemplateType.MaracaSpider && spitter;
            });
        }
        else
        {
            ShroudedAssemblyModBase.s_logger.LogError("Couldn't ILHook BigSpiderAI.Update! (part 2)");
        }
    }

    #endregion Shy

    #region Spit
    /// <summary>
    /// Right after the SpitterSpider type is pushed, a MaracaSpider module swaps in its own type,
    /// so the comparison that follows treats MaracaSpider where the original code expects
    /// SpitterSpider. A null AI makes the null-conditional comparison differ, so the original type
    /// is kept.
    /// </summary>
    private static void IL_SpiderSpitModule_SpitPosScore(ILContext il)
    {
        ILCursor c = new(il);

        if (c.TryGotoNext(MoveType.After,
            x => x.MatchLdsfld<CreatureTemplate.Type>(nameof(CreatureTemplate.Type.SpitterSpider))))
        {
            c.Emit(OpCodes.Ldarg_0);
            c.EmitDelegate<Func<CreatureTemplate.Type, BigSpiderAI.SpiderSpitModule, CreatureTemplate.Type>>((type, self) =>
            {
                if (self.AI?.creature.creatureTemplate.type != CreatureTemplateType.MaracaSpider)
                    return type;
                return CreatureTemplateType.MaracaSpider;
            });
        }
        else
        {
            ShroudedAssemblyModBase.s_logger.LogError("Couldn't ILHook BigSpiderAI.SpiderSpitModule.SpitPosScore!");
        }
    }

    /// <summary>
    /// Before the original runs, a MaracaSpider not under safari control drops a spit target that
    /// is another spider kind; MotherSpider only counts when ModManager.MSC is on. Any null link in
    /// the safariControlled chain gives a result that is not false, so the clearing is skipped.
    /// </summary>
    private static void On_SpiderSpitModule_Update(On.BigSpiderAI.SpiderSpitModule.orig_Update orig, BigSpiderAI.SpiderSpitModule self)
    {
        bool isM4R = self.AI?.creature.creatureTemplate.type == CreatureTemplateType.MaracaSpider;
        if(self.AI?.creature?.realizedCreature?.safariControlled == false && isM4R)
        {
            var spitType = self.spitAtCrit?.representedCreature?.creatureTemplate.type;
            if (spitType is not null && (spitType == CreatureTemplateType.MaracaSpider ||
                            spitType == CreatureTemplate.Type.BigSpider ||
                            spitType == CreatureTemplate.Type.SpitterSpider ||
                            (ModManager.MSC && spitType == MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.MotherSpider)))
            {
                self.spitAtCrit = null;
            }
        }

        orig(self);

        if (isM4R)
        {
            // Under safari control the ammo is refilled to 8 every tick, and the delay and ammo
            // tweaks below are skipped.
            if(self.AI?.creature?.realizedCreature?.safariControlled == true)
            {
                self.ammo = 8;
                return;
            }

            if (self.randomCritSpitDelay > 0)
            {
                // This runs on top of whatever the original already did this tick, so a delay of 1
                // can end up at -1.
                self.randomCritSpitDelay -= 2; //faster but not as fast as Debug Maraca Storm
            }

            // Ammo is topped up only when it is exactly 6. For example, 6 becomes 8, while 5 or 7
            // stays as it is.
            if (self.ammo == 6)
                self.ammo = 8;
        }
    }

    /// <summary>
    /// Part 1 makes a MaracaSpider report itself as a non-spitter at the first spitter load. Part 2
    /// scales the first 0.3 constant that follows: for a MaracaSpider, 0.3 × 0.25 = 0.075, and any
    /// other spider keeps 0.3.
    /// </summary>
    private static void IL_BigSpider_FlyingWeapon(ILContext il)
    {
        ILCursor c = new(il);

        if (c.TryGotoNext(MoveType.After,
            x => x.MatchLdarg(0),
            x => x.MatchLdfld<BigSpider>(nameof(BigSpider.spitter))))
        {
            c.Emit(OpCodes.Ldarg_0);
            c.EmitDelegate<Func<bool, BigSpider, bool>>((spitter, self) =>
            {
                return self is not MaracaSpider && spitter;
            });
        }
        else
        {
            ShroudedAssemblyModBase.s_logger.LogError("Couldn't ILHook BigSpider.FlyingWeapon! (part 1)");
        }

        if (c.TryGotoNext(MoveType.After, x => x.MatchLdcR4(0.3f)))
        {
            c.Emit(OpCodes.Ldarg_0);
            c.EmitDelegate<Func<float, BigSpider, float>>((stam, self) =>
            {
                return self is MaracaSpider ? stam * 0.25f : stam;
            });
        }
        else
        {
            ShroudedAssemblyModBase.s_logger.LogError("Couldn't ILHook BigSpider.FlyingWeapon! (part 2)");
        }
    }

    /// <summary>
    /// Only connections with a radius of exactly 12 on a MaracaSpider's graphics are redirected.
    /// They target a point 30 units past the rear chunk along the front-to-rear line, shifted 10
    /// units sideways by the flip sign, with the radius widened to 32. For example, with the front
    /// at (0,0) and the rear at (0,-10), the base point is (0,-40) before the sideways shift.
    /// </summary>
    private static void On_BodyPart_ConnectToPoint(On.BodyPart.orig_ConnectToPoint orig, BodyPart self, Vector2 pnt, float connectionRad, bool push, float elasticMovement, Vector2 hostVel, float adaptVel, float exaggerateVel)
    {
        if (self.owner is MaracaGraphics m4RGraphics && m4RGraphics.bug is MaracaSpider m4R && connectionRad == 12f)
        {
            var frontPos = m4R.bodyChunks[0].pos;
            var rearPos = m4R.bodyChunks[1].pos;
            Vector2 behindRear = rearPos + Custom.DirVec(frontPos, rearPos) * 30f;
            orig(self, behindRear + Custom.PerpendicularVector(frontPos, rearPos) * m4RGraphics.flip * 10f, 32f, push, elasticMovement, hostVel, adaptVel, exaggerateVel);
            return;
        }
        orig(self, pnt, connectionRad, push, elasticMovement, hostVel, adaptVel, exaggerateVel);
    }

    /// <summary>
    /// After the velocity store at the matched pattern, a MaracaSpider fires a MaracaDart from its
    /// main body chunk along the aim-direction local, plays the spit sound, tells its spit module
    /// it has spat and, when not safari-controlled, adds 0.2 to charging. A true result jumps
    /// straight to the method's last instruction, skipping the rest of the original spit.
    /// </summary>
    private static void IL_BigSpider_Spit(ILContext il)
    {
        ILCursor c = new(il);

        int loc = -1;
        if (c.TryGotoNext(MoveType.After,
            x => x.MatchLdloc(out loc),
            x => x.MatchLdcR4(2),
            x => x.MatchCall<Vector2>("op_Multiply"),
            x => x.MatchCall<Vector2>("op_Addition"),
            x => x.MatchStfld<BodyChunk>("vel")))
        {
            ILLabel label = il.DefineLabel();
            // The label is fixed to the current last instruction before anything is emitted; the
            // new code goes into the middle of the body, so that instruction stays last.
            label.Target = il.Instrs[il.Instrs.Count - 1];

            c.Emit(OpCodes.Ldarg_0);
            c.Emit(OpCodes.Ldloc, il.Body.Variables[loc]);
            c.EmitDelegate<Func<BigSpider, Vector2, bool>>((self, aimDir) =>
            {
                if (self is MaracaSpider)
                {
                    AbstractPhysicalObject abstractM4RDart = new(self.room.world, AbstractObjectType.MaracaDart, null, self.abstractCreature.pos, self.room.game.GetNewID());
                    abstractM4RDart.RealizeInRoom();
                    (abstractM4RDart.realizedObject as MaracaDart)!.Shot(self.mainBodyChunk.pos, aimDir, self);
                    self.room.PlaySound(SoundID.Big_Spider_Spit, self.mainBodyChunk);
                    self.AI.spitModule.SpiderHasSpit();
                    if (!self.safariControlled)
                        self.charging += 0.2f;
                    return true;
                }
                return false;
            });

            c.Emit(OpCodes.Brtrue, label);
        }
        else
        {
            ShroudedAssemblyModBase.s_logger.LogError("Couldn't ILHook BigSpider.Spit!");
        }
    }

    /// <summary>
    /// A MaracaSpider not under safari control will not start a spit when it has no target or when
    /// the target is another spider kind, which matches the target clearing in the spit module's
    /// Update.
    /// </summary>
    private static void On_BigSpider_TryInitiateSpit(On.BigSpider.orig_TryInitiateSpit orig, BigSpider self)
    {
        if (!self.safariControlled && self is MaracaSpider)
        {
            var crit = self.AI?.spitModule?.spitAtCrit;
            if (crit == null || crit.representedCreature.creatureTemplate.type == CreatureTemplateType.MaracaSpider
                || crit.representedCreature.creatureTemplate.type == CreatureTemplate.Type.SpitterSpider 
                || crit.representedCreature.creatureTemplate.type == CreatureTemplate.Type.BigSpider 
                || (ModManager.MSC && crit.representedCreature.creatureTemplate.type == MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.MotherSpider))
            {
                return;
            }
        }
        orig(self);
    }

    #endregion Spit

    #region Connecting

    /// <summary>
    /// Dart icons reuse the MaracaSpider body colour; intData is ignored for this type.
    /// </summary>
    private static Color On_ItemSymbol_ColorForItem(On.ItemSymbol.orig_ColorForItem orig, AbstractPhysicalObject.AbstractObjectType itemType, int intData)
    {
        if (itemType == AbstractObjectType.MaracaDart)
            return MaracaCritob.BugCol;
        return orig(itemType, intData);
    }

    /// <summary>
    /// Dart icons borrow an existing sprite name; every other item type goes to the original.
    /// </summary>
    private static string? On_ItemSymbol_SpriteNameForItem(On.ItemSymbol.orig_SpriteNameForItem orig, AbstractPhysicalObject.AbstractObjectType itemType, int intData)
    {
        if (itemType == AbstractObjectType.MaracaDart)
            return "Symbol_PureCrystal";
        return orig(itemType, intData);
    }
    #endregion Connecting

    #region AI

    /// <summary>
    /// Patches every spitter field load in the method, not just the first one. The loop reads the
    /// instruction count on each pass, so it walks over the newly inserted instructions as well;
    /// they contain no spitter load, so each original load is wrapped exactly once.
    /// </summary>
    private static void IL_BigSpiderAI_IUseARelationshipTracker_UpdateDynamicRelationship(ILContext il)
    {
        ILCursor c = new(il);

        for (int i = 0; i < il.Instrs.Count; i++)
        {
            var instruction = il.Instrs[i];
            if (instruction.MatchLdfld<BigSpider>(nameof(BigSpider.spitter)))
            {
                c.Goto(instruction, MoveType.After, false);
                c.Emit(OpCodes.Ldarg_0);
                c.EmitDelegate<Func<bool, BigSpiderAI, bool>>((spitter, self) =>
                {
                    return self.creature.creatureTemplate.type != CreatureTemplateType.MaracaSpider && spitter;
                });
            }
        }
    }

    /// <summary>
    /// The original sets the reaction delay first, and this hook then overwrites it with 2 for
    /// MaracaSpiders.
    /// </summary>
    private static void On_BigSpiderAI_ReactToNoise(On.BigSpiderAI.orig_ReactToNoise orig, BigSpiderAI self, NoiseTracker.TheorizedSource source, Noise.InGameNoise noise)
    {
        orig(self, source, noise);
        if (self.creature.creatureTemplate.type == CreatureTemplateType.MaracaSpider)
        {
            self.noiseRectionDelay = 2;
        }
    }

    /// <summary>
    /// Because of short-circuiting, the original is called only when the first test passes. That
    /// test is true for a living target (dead false, so !false equals true) or under safari
    /// control; with no target the chain yields null and the result is false.
    /// </summary>
    private static bool On_SpiderSpitModule_CanSpit(On.BigSpiderAI.SpiderSpitModule.orig_CanSpit orig, BigSpiderAI.SpiderSpitModule self)
    {
        if (self.bug is not MaracaSpider m4R)
            return orig(self);

        return (!self.spitAtCrit?.representedCreature?.state?.dead == true || m4R.safariControlled) && orig(self);
    }

    /// <summary>
    /// Runs after the original each tick, so whatever the original set for stayAway and
    /// shyLightCycle is reset for MaracaSpiders.
    /// </summary>
    private static void On_BigSpiderAI_Update(On.BigSpiderAI.orig_Update orig, BigSpiderAI self)
    {
        orig(self);

        if (self.creature.creatureTemplate.type == CreatureTemplateType.MaracaSpider)
        {
            self.stayAway = false;
            self.shyLightCycle = 0f;
        }
    }

    /// <summary>
    /// Gives a MaracaDart its realized object only when the original left it empty; Spit's cast to
    /// MaracaDart depends on a realized dart being present.
    /// </summary>
    private static void On_AbstractPhysicalObject_Realize(On.AbstractPhysicalObject.orig_Realize orig, AbstractPhysicalObject self)
    {
        orig(self);
        if (self.realizedObject == null && self.type == AbstractObjectType.MaracaDart)
            self.realizedObject = new MaracaDart(self);
    }

    /// <summary>
    /// Applies after the original constructor has built the spit module and prey tracker, so both
    /// are checked for null before being changed.
    /// </summary>
    private static void On_BigSpiderAI_ctor(On.BigSpiderAI.orig_ctor orig, BigSpiderAI self, AbstractCreature creature, World world)
    {
        orig(self, creature, world);

        if (creature.creatureTemplate.type == CreatureTemplateType.MaracaSpider)
        {
            if (self.spitModule is not null)
                self.spitModule.ammo = 8;

            var m4RTracker = self.preyTracker;
            if (m4RTracker is not null)
            {
                //m4R is good at shooting things (he's a hitscanner)
                m4RTracker.frustrationSpeed /= 3f;
                m4RTracker.giveUpOnUnreachablePrey = 1000;
                m4RTracker.persistanceBias *= 1.5f;
            } 
        }
    }

    /// <summary>
    /// The cursor stops after the branch taken for PoleMimic, so this extra test runs only for
    /// other creatures and sends tracked MaracaSpiders to the same PoleMimic target.
    /// </summary>
    private static void IL_ScavengerAI_IUseARelationshipTracker_UpdateDynamicRelationship(ILContext il)
    {
        ILCursor c = new(il);

        ILLabel? label = null;
        if (c.TryGotoNext(MoveType.After,
            x => x.MatchLdarg(1),
            x => x.MatchLdfld<RelationshipTracker.DynamicRelationship>(nameof(RelationshipTracker.DynamicRelationship.trackerRep)),
            x => x.MatchLdfld<Tracker.CreatureRepresentation>(nameof(Tracker.CreatureRepresentation.representedCreature)),
            x => x.MatchLdfld<AbstractCreature>(nameof(AbstractCreature.creatureTemplate)),
            x => x.MatchLdfld<CreatureTemplate>(nameof(CreatureTemplate.type)),
            x => x.MatchLdsfld<CreatureTemplate.Type>(nameof(CreatureTemplate.Type.PoleMimic)),
            x => x.MatchCall(out _), // op_Equality
            x => x.MatchBrtrue(out label)) && label is not null)
        {
            c.Emit(OpCodes.Ldarg_1).EmitDelegate<Func<RelationshipTracker.DynamicRelationship, bool>>(dRelation =>
            {
                return dRelation.trackerRep?.representedCreature?.creatureTemplate.type == CreatureTemplateType.MaracaSpider;
            });
            c.Emit(OpCodes.Brtrue, label);
        }
        else
        {
            ShroudedAssemblyModBase.s_logger.LogError("Couldn't ILHook ScavengerAI.IUseARelationshipTracker.UpdateDynamicRelationship!");
        }
    }

    /// <summary>
    /// The matched code skips the object that is the explosion's own source by branching to the end
    /// of the loop body. The inserted test reuses both loop indices and takes the same branch when
    /// a MaracaDart's explosion reaches a MaracaSpider.
    /// </summary>
    private static void IL_Explosion_Update(ILContext il)
    {
        ILCursor c = new(il);

        // Both values are overwritten by the ldloc matches with the indices of the layer and
        // object loop locals.
        int layerLoc = 0, objectLoc = 0; // iterators
        ILLabel? label = null;
        if (c.TryGotoNext(MoveType.After,
            x => x.MatchLdarg(0),
            x => x.MatchLdfld<Explosion>(nameof(Explosion.sourceObject)),
            x => x.MatchLdarg(0),
            x => x.MatchLdfld<UpdatableAndDeletable>(nameof(UpdatableAndDeletable.room)),
            x => x.MatchLdfld<Room>(nameof(Room.physicalObjects)),
            x => x.MatchLdloc(out layerLoc),
            x => x.MatchLdelemRef(),
            x => x.MatchLdloc(out objectLoc),
            x => x.MatchCallOrCallvirt(out _), // op_Equality
            x => x.MatchBeq(out label)) && label is not null)
        {
            c.Emit(OpCodes.Ldarg_0)
             .Emit(OpCodes.Ldloc, il.Body.Variables[layerLoc])
             .Emit(OpCodes.Ldloc, il.Body.Variables[objectLoc])
             .EmitDelegate<Func<Explosion, int, int, bool>>((self, j, k) =>
            {
                return self.sourceObject is MaracaDart && self.room.physicalObjects[j][k] is MaracaSpider;
            });
            c.Emit(OpCodes.Brtrue, label);
        }
        else
        {
            ShroudedAssemblyModBase.s_logger.LogError("Couldn't ILHook Explosion.Update!");
        }
    }

    #endregion
}
