// Stand-in for the game's lizard graphics: body sprites, colours and the LizardCosmetics add-ons
using System;
using System.Collections.Generic;
using MonoMod.RuntimeDetour;
using RWCustom;
using UnityEngine;

public class LizardGraphics : GraphicsModule
{
    public Lizard lizard;
    public int startOfExtraSprites = 16, extraSprites;
    public List<LizardCosmetics.Template> cosmetics = new List<LizardCosmetics.Template>();
    public GenericBodyPart head;
    public Vector2[,] drawPositions = new Vector2[3, 2];
    public float headDepthRotation, lastHeadDepthRotation, voiceVisualization, lastVoiceVisualization, voiceVisualizationIntensity, lastVoiceVisualizationIntensity;
    public int whiteFlicker;

    public LizardGraphics(PhysicalObject ow) : base(ow, false) => HookEndpoint<On.LizardGraphics.orig_ctor>.Chain(this, ow);
    /// <summary>
    /// Builds only the head part and adds no cosmetics, so cosmetics stays empty unless AddCosmetic
    /// is called; the game's constructor adds cosmetics itself by lizard type.
    /// </summary>
    private void orig_ctor(PhysicalObject ow)
    {
        lizard = ow as Lizard;
        head = new GenericBodyPart(this, 5f, 0.5f, 0.9f, lizard.mainBodyChunk);
    }

    public float BubbleIntensity => lizard.bubbleIntensity;
    public int TotalSprites => startOfExtraSprites + extraSprites;

    public int AddCosmetic(int spriteIndex, LizardCosmetics.Template cosmetic)
    {
        cosmetics.Add(cosmetic);
        extraSprites += cosmetic.numberOfSprites;
        return spriteIndex + cosmetic.numberOfSprites;
    }

    public override void Update()
    {
        base.Update();
        for (int i = 0; i < lizard.bodyChunks.Length; i++) { drawPositions[i, 1] = drawPositions[i, 0]; drawPositions[i, 0] = lizard.bodyChunks[i].pos; }
        head.pos = lizard.mainBodyChunk.pos;
    }

    public override void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam)
    {
        sLeaser.sprites = new FSprite[TotalSprites];
        // Every base sprite is a plain pixel sprite in this stub; the game uses shaped body, head
        // and limb sprites.
        for (int i = 0; i < startOfExtraSprites; i++) sLeaser.sprites[i] = new FSprite("pixel");
        foreach (LizardCosmetics.Template c in cosmetics) c.InitiateSprites(sLeaser, rCam);
        AddToContainer(sLeaser, rCam, null);
    }

    public override void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos) => HookEndpoint<On.LizardGraphics.orig_DrawSprites>.Chain(this, sLeaser, rCam, timeStacker, camPos);
    private void orig_DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
    {
        for (int i = 0; i < lizard.bodyChunks.Length; i++)
        {
            Vector2 p = Vector2.Lerp(lizard.bodyChunks[i].lastPos, lizard.bodyChunks[i].pos, timeStacker);
            sLeaser.sprites[i].x = p.x - camPos.x;
            sLeaser.sprites[i].y = p.y - camPos.y;
        }
        ColorBody(sLeaser, rCam.currentPalette.blackColor);
        sLeaser.sprites[15].color = HeadColor(timeStacker);
        foreach (LizardCosmetics.Template c in cosmetics) c.DrawSprites(sLeaser, rCam, timeStacker, camPos);
        base.DrawSprites(sLeaser, rCam, timeStacker, camPos);
    }

    public void ColorBody(RoomCamera.SpriteLeaser sLeaser, Color col)
    {
        for (int i = 0; i < startOfExtraSprites - 1; i++) sLeaser.sprites[i].color = col;
    }

    public Color HeadColor(float timeStacker) => HookEndpoint<On.LizardGraphics.orig_HeadColor>.Chain(this, timeStacker);
    /// <summary>
    /// Only tints effectColor toward white as the jaw opens; the game's head colour depends on more
    /// graphics state than this.
    /// </summary>
    private Color orig_HeadColor(float timeStacker) => Color.Lerp(lizard.effectColor, Color.white, lizard.JawOpen * 0.1f);
}

namespace LizardCosmetics
{
    public abstract class Template
    {
        public LizardGraphics lGraphics;
        public int startSprite, numberOfSprites;

        protected Template(LizardGraphics lGraphics, int startSprite) { this.lGraphics = lGraphics; this.startSprite = startSprite; }

        public virtual void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam)
        {
            // Base cosmetics in this stub make pixel sprites and tint them effectColor; in the
            // game each cosmetic builds and draws its own shapes.
            for (int i = startSprite; i < startSprite + numberOfSprites; i++) sLeaser.sprites[i] = new FSprite("pixel");
        }

        public virtual void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
        {
            for (int i = startSprite; i < startSprite + numberOfSprites; i++) sLeaser.sprites[i].color = lGraphics.lizard.effectColor;
        }
    }

    /// <summary>A cosmetic made of a row of bumps, optionally with a coloured second row.</summary>
    public abstract class BumpRow : Template
    {
        public int bumps;
        protected BumpRow(LizardGraphics lGraphics, int startSprite, int bumps, int rows) : base(lGraphics, startSprite) { this.bumps = bumps; numberOfSprites = bumps * rows; }
    }

    public class BumpHawk : Template
    {
        public bool coloredHawk;
        public BumpHawk(LizardGraphics lGraphics, int startSprite) : base(lGraphics, startSprite) { numberOfSprites = 8; coloredHawk = UnityEngine.Random.value < 0.5f; }
        public override void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos) => HookEndpoint<On.LizardCosmetics.BumpHawk.orig_DrawSprites>.Chain(this, sLeaser, rCam, timeStacker, camPos);
        private void orig_DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos) => base.DrawSprites(sLeaser, rCam, timeStacker, camPos);
    }

    public class LongBodyScales : Template
    {
        public Vector2[] scalesPositions;
        public LongBodyScales(LizardGraphics lGraphics, int startSprite) : base(lGraphics, startSprite) { scalesPositions = new Vector2[6]; numberOfSprites = scalesPositions.Length; }
        public override void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos) => HookEndpoint<On.LizardCosmetics.LongBodyScales.orig_DrawSprites>.Chain(this, sLeaser, rCam, timeStacker, camPos);
        private void orig_DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos) => base.DrawSprites(sLeaser, rCam, timeStacker, camPos);
    }

    public class TailFin : BumpRow
    {
        public bool colored;
        public TailFin(LizardGraphics lGraphics, int startSprite) : this(lGraphics, startSprite, UnityEngine.Random.value < 0.5f) { }
        /// <summary>
        /// Sprite counts are fixed in these stubs, such as 5 bumps per row here; the game's
        /// cosmetics size themselves from random rolls.
        /// </summary>
        TailFin(LizardGraphics lGraphics, int startSprite, bool colored) : base(lGraphics, startSprite, 5, colored ? 4 : 2) { this.colored = colored; }
        public override void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos) => HookEndpoint<On.LizardCosmetics.TailFin.orig_DrawSprites>.Chain(this, sLeaser, rCam, timeStacker, camPos);
        private void orig_DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos) => base.DrawSprites(sLeaser, rCam, timeStacker, camPos);
    }

    public class SpineSpikes : BumpRow
    {
        public int colored;
        public SpineSpikes(LizardGraphics lGraphics, int startSprite) : this(lGraphics, startSprite, UnityEngine.Random.Range(0, 3)) { }
        SpineSpikes(LizardGraphics lGraphics, int startSprite, int colored) : base(lGraphics, startSprite, 6, colored == 0 ? 1 : 2) { this.colored = colored; }
        public override void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos) => HookEndpoint<On.LizardCosmetics.SpineSpikes.orig_DrawSprites>.Chain(this, sLeaser, rCam, timeStacker, camPos);
        private void orig_DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos) => base.DrawSprites(sLeaser, rCam, timeStacker, camPos);
    }

    public class WingScales : Template
    {
        public WingScales(LizardGraphics lGraphics, int startSprite) : base(lGraphics, startSprite) { numberOfSprites = 4; }
        public override void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos) => HookEndpoint<On.LizardCosmetics.WingScales.orig_DrawSprites>.Chain(this, sLeaser, rCam, timeStacker, camPos);
        private void orig_DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos) => base.DrawSprites(sLeaser, rCam, timeStacker, camPos);
    }

    public class TailGeckoScales : Template { public TailGeckoScales(LizardGraphics lGraphics, int startSprite) : base(lGraphics, startSprite) { numberOfSprites = 10; } }
    public class TailTuft : Template { public TailTuft(LizardGraphics lGraphics, int startSprite) : base(lGraphics, startSprite) { numberOfSprites = 6; } }
    public class BodyScales : Template { public BodyScales(LizardGraphics lGraphics, int startSprite) : base(lGraphics, startSprite) { numberOfSprites = 8; } }
    public class LongHeadScales : Template { public LongHeadScales(LizardGraphics lGraphics, int startSprite) : base(lGraphics, startSprite) { numberOfSprites = 2; } }
    public class ShortBodyScales : Template { public ShortBodyScales(LizardGraphics lGraphics, int startSprite) : base(lGraphics, startSprite) { numberOfSprites = 12; } }
    public class AxolotlGills : Template { public AxolotlGills(LizardGraphics lGraphics, int startSprite) : base(lGraphics, startSprite) { numberOfSprites = 6; } }
    public class LongShoulderScales : Template { public LongShoulderScales(LizardGraphics lGraphics, int startSprite) : base(lGraphics, startSprite) { numberOfSprites = 4; } }
}
