using RWCustom;
using UnityEngine;
using System;
using Random = UnityEngine.Random;
namespace ShroudedAssembly.Creatures
{
    public sealed class MaracaGraphics : BigSpiderGraphics
    {
        public MaracaGraphics(PhysicalObject ow) : base(ow)
        {
            // The global Random state is saved and seeded from the creature's ID, so each
            // individual gets the same proportions every time it is built. It is restored at the
            // end so the shared random stream is left as it was.
            Random.State rndInst = Random.state;
            Random.InitState(this.bug.abstractPhysicalObject.ID.RandomSeed);
            tailEnd = new GenericBodyPart(this, 5f, 0.5f, 0.99f, ((PhysicalObject)bug).bodyChunks[1]);
            legLength = 86.66667f;
            legsThickness = Mathf.Lerp(0.7f, 1.1f, Random.value) * 1.3333334f;
            bodyThickness = Mathf.Lerp(2.5f, 3f, Random.value) + 1.8f;
            // The row count is 20 plus 16 to 19, so there are 36 to 39 scale rows.
            scales = new Vector2[0x14 + Random.Range(0x10, 0x14)][,];
            scaleStuckPositions = new Vector2[scales.Length];
            scaleSpecs = new Vector2[scales.Length, 2];
            int offsetCount = 0;
            for (int i = 0; i < scales.Length; i++)
            {
                scaleSpecs[i, 0] = new Vector2((0.5f + 0.5f * Random.value), Mathf.Lerp(3f, 11f, Random.value));
                scaleSpecs[i, 1] = Custom.RNV();
                // Rows near the front get longer chains. With 36 rows, row 0 has 1 + 36/13 = 3
                // segments, plus 0 or 1. The last row has 1, or 2.
                Vector2[,] l = scales[i] = new Vector2[1 + (scales.Length - i) / 13 + Random.Range(0, 2), 4];
                int ll = l.GetLength(0);
                totalScales += ll;
                for (int j = 0; j < ll; j++)
                {
                    // Slot [j,3].x holds a running index that is unique across all rows. Drawing
                    // and palette code turn it into a sprite pair at FirstScaleSprite + index*2.
                    l[j, 3].x = (offsetCount++);
                }
                scaleStuckPositions[i] = new Vector2(Mathf.Lerp(-0.5f, 0.5f, Random.value), Mathf.Lerp(Random.value, Mathf.InverseLerp(0f, (float)(scales.Length - 1), (float)i), 0.5f));
            }
            Random.state = rndInst;
        }

        public override void Update()
        {
            base.Update();
            if (this.soundLoop != null)
            {
                // This is set every frame after the base update, so the rattle replaces whatever
                // sound the base assigned.
                this.soundLoop.sound = NewSoundID.Maraca_Spider_Rattle;
            }
        }
        public override void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam)
        {
            base.InitiateSprites(sLeaser, rCam);
            Vector2[,] l = scales[scales.Length - 1];
            // The last segment of the last row carries the highest running index. Index + 1
            // segments, times two sprites each, gives the array length past FirstScaleSprite.
            Array.Resize(ref sLeaser.sprites, this.FirstScaleSprite + ((int)l[l.GetLength(0) - 1, 3].x) * 2 + 2);
            FSprite[] spriteArray = sLeaser.sprites;
            for (int i = this.FirstScaleSprite; i < spriteArray.Length; i++)
            {
                FSprite spriteItem = spriteArray[i];
                if (spriteItem != null)
                {
                    spriteItem.isVisible = false;
                    // Sprites the base may already have put at these indexes are hidden and
                    // detached before they are replaced, so none stay orphaned in a container.
                    spriteItem.RemoveFromContainer();
                }
                // Each segment uses a shape sprite and a gradient sprite, chosen by whether the
                // absolute sprite index is even or odd.
                spriteArray[i] = new FSprite((i % 2 == 0 ? "MaracaScaleShape" : "MaracaScaleGradient"), true)
                {
                    anchorY = 0f
                };
            }
            spriteArray[base.HeadSprite].scale *= 1.5f;
            this.AddToContainer(sLeaser, rCam, null!);
        }

        public override void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
        {
            base.DrawSprites(sLeaser, rCam, timeStacker, camPos);
            // A culled creature draws no mandibles or scales this frame.
            if (this.culled)
            {
                return;
            }
            Vector2 m = Vector2.Lerp(this.bug.mainBodyChunk.lastPos, this.bug.mainBodyChunk.pos, timeStacker);
            float b = Mathf.Lerp(this.lastMandiblesCharge, this.mandiblesCharge, timeStacker);
            Vector2 n = Vector2.Lerp(((PhysicalObject)bug).bodyChunks[1].lastPos, ((PhysicalObject)bug).bodyChunks[1].pos, timeStacker) + Custom.RNV() * Random.value * 3.5f * b;
            Vector2 d = Custom.DirVec(n, m);
            Vector2 p = Custom.PerpendicularVector(d);
            float e = Mathf.Lerp(this.lastFlip, this.flip, timeStacker);
            for (int qq = 0; qq < 2; qq++)
            {
                // At flip 0 the two mandibles sit at +1 and -1. As |flip| grows, both move toward
                // the flip value.
                float num3 = Mathf.Lerp((qq == 0) ? 1f : -1f, e, Mathf.Pow(Mathf.Abs(e), 2f));
                Vector2 q = m + d * 4f + p * num3 * -3f;
                Vector2 r = Vector2.Lerp(mandibles[qq].lastPos, mandibles[qq].pos, timeStacker) + Custom.RNV() * Random.value * 4f * b;
                Vector2 s = Custom.InverseKinematic(q, r, 23f, 12f, num3);
                FSprite spriteMan0 = sLeaser.sprites[this.MandibleSprite(qq, 0)];
                spriteMan0.x = q.x - camPos.x;
                spriteMan0.y = q.y - camPos.y;
                spriteMan0.anchorY = 0f;
                spriteMan0.rotation = Custom.AimFromOneVectorToAnother(q, s);
                spriteMan0.scaleY = Vector2.Distance(q, s) / spriteMan0.element.sourcePixelSize.y;
                spriteMan0.scaleX = -Mathf.Sign(num3);
                Vector2 vector5 = Custom.PerpendicularVector(s, r);
                float width = 4.6f * Mathf.Sign(num3) * Mathf.Lerp(0.5f, 1f, Mathf.Abs(num3)) * 2f;
                CustomFSprite customFSprite = sLeaser.sprites[this.MandibleSprite(qq, 1)] as CustomFSprite;
                customFSprite.MoveVertice(0, r + vector5 * width - camPos);
                customFSprite.MoveVertice(1, r - vector5 * width - camPos);
                width = Mathf.Lerp(width, 2.5f * Mathf.Sign(num3), 0.5f);
                customFSprite.MoveVertice(2, s - vector5 * width - camPos);
                customFSprite.MoveVertice(3, s + vector5 * width - camPos);
                customFSprite.verticeColors[2] = (customFSprite.verticeColors[3] = blackColor);
                customFSprite.verticeColors[0] = (customFSprite.verticeColors[1] = Color.Lerp(yellowCol, blackColor, 0.4f * (1f - b) + 0.4f * darkness));
            }
            Vector2[][,] scales = this.scales;
            for (int k = 0; k < scales.Length; k++)
            {
                Vector2[,] ll = scales[k];
                // Each row is rooted partway between the tail end and the rear chunk, based on its
                // stuck y. Each later segment starts where the previous one ended.
                Vector2 dd = Vector2.Lerp(Vector2.Lerp(tailEnd.lastPos, tailEnd.pos, timeStacker), n, scaleStuckPositions[k].y);
                for (int i = 0, res = ll.GetLength(0); i < res; i++)
                {
                    Vector2 ee = Vector2.Lerp(ll[i, 1], ll[i, 0], timeStacker);
                    float f = Mathf.InverseLerp(0f, (float)(res - 1), (float)i);
                    int num = this.FirstScaleSprite + (int)ll[i, 3].x * 2;
                    FSprite spriteA = sLeaser.sprites[num];
                    FSprite spriteB = sLeaser.sprites[num + 1];
                    spriteA.x = (spriteB.x = dd.x - camPos.x);
                    spriteA.y = (spriteB.y = dd.y - camPos.y);
                    spriteA.rotation = (spriteB.rotation = Custom.AimFromOneVectorToAnother(dd, ee));
                    // The extra 0.67 makes consecutive segments overlap, so no gaps show at the
                    // joints.
                    spriteA.scaleY = (spriteB.scaleY = Vector2.Distance(ee, dd) / spriteA.element.sourcePixelSize.y + 0.67f);
                    // Width shrinks from 1.5 at the first segment to 1 at the last, scaled by the
                    // row's size spec.
                    spriteA.scaleX = (spriteB.scaleX = Mathf.Lerp(1.5f, 1f, f) * Mathf.Lerp(0.5f, 1f, scaleSpecs[k, 0].x * 0.9f));
                    dd = ee;
                }
            }
            return;
        }

        public override void ApplyPalette(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, RoomPalette palette)
        {
            base.ApplyPalette(sLeaser, rCam, palette);
            Vector2[][,] scales = this.scales;
            for (int n = 0; n < scales.Length; n++)
            {
                Vector2[,] l = scales[n];
                for (int i = 0, ll = l.GetLength(0); i < ll; i++)
                {
                    // The gradient factor can exceed 1. For example, with ll=4 and i=3 it is (1 +
                    // 0.6) / 1.5 * 1.2 = 1.28. Color.Lerp clamps it, so later segments saturate at
                    // full yellow.
                    float num5 = (Mathf.InverseLerp(0f, (float)(ll - 1), (float)i) + Mathf.InverseLerp(0f, 5f, (float)i)) / 1.5f * 1.2f;
                    int num= this.FirstScaleSprite + (int)l[i, 3].x * 2;
                    sLeaser.sprites[num].color = blackColor;
                    sLeaser.sprites[num + 1].color = Color.Lerp(blackColor, yellowCol, num5 * Mathf.Lerp(0.5f, 1f, scaleSpecs[n, 0].x) * (1f - darkness));
                }

            }
        }
    }
}
