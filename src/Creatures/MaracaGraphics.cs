/*
 * Draws a rattling spider variant by extending the big spider visuals with extra tail scales that
 * have a seeded, per-creature shape. The constructor builds the scale rows and gives every segment
 * a running index, and that index decides which pair of sprites the segment owns. InitiateSprites
 * then sizes the sprite array from that index, DrawSprites chains each row's segments from an
 * anchor near the rear, and ApplyPalette colours each pair. The mandibles are redrawn over the
 * base version, and they jitter and brighten with the charge.
 */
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
            // Saves the global Random state so that seeding below does not disturb random draws
            // made elsewhere after construction.
            Random.State rndInst = Random.state;
            // Seeding from the creature ID gives the same creature the same scale layout each time
            // it is built.
            Random.InitState(this.bug.abstractPhysicalObject.ID.RandomSeed);
            tailEnd = new GenericBodyPart(this, 5f, 0.5f, 0.99f, bug.bodyChunks[1]);
            legLength = 86.66667f;
            legsThickness = Mathf.Lerp(0.7f, 1.1f, Random.value) * 1.3333334f;
            bodyThickness = Mathf.Lerp(2.5f, 3f, Random.value) + 1.8f;
            // Random.Range with ints excludes the upper bound, so there are 36 to 39 rows.
            scales = new Vector2[20 + Random.Range(16, 20)][,];
            scaleStuckPositions = new Vector2[scales.Length];
            scaleSpecs = new Vector2[scales.Length, 2];
            int offsetCount = 0;
            for (int i = 0; i < scales.Length; i++)
            {
                scaleSpecs[i, 0] = new Vector2((0.5f + 0.5f * Random.value), Mathf.Lerp(3f, 11f, Random.value));
                scaleSpecs[i, 1] = Custom.RNV();
                // Rows near the start get more segments. With 36 rows, row 0 gets 1 + 36/13 = 3
                // segments, plus 0 or 1 at random. The last row gets 1 or 2.
                Vector2[,] row = scales[i] = new Vector2[1 + (scales.Length - i) / 13 + Random.Range(0, 2), 4];
                int segmentCount = row.GetLength(0);
                totalScales += segmentCount;
                for (int j = 0; j < segmentCount; j++)
                {
                    // Column 3's x holds a global segment index, counting from 0 across all rows.
                    // Sprite lookups use it as an offset to the segment's two sprites.
                    row[j, 3].x = (offsetCount++);
                }
                // y is averaged between a random value and the row's normalized position, so later
                // rows tend to attach further along. x is a side offset in [-0.5, 0.5].
                scaleStuckPositions[i] = new Vector2(Mathf.Lerp(-0.5f, 0.5f, Random.value), Mathf.Lerp(Random.value, Mathf.InverseLerp(0f, scales.Length - 1, i), 0.5f));
            }
            // Restores the saved state so that only this constructor's draws used the creature
            // seed.
            Random.state = rndInst;
        }

        public override void Update()
        {
            base.Update();
            if (this.soundLoop != null)
            {
                // This runs after base.Update each frame, so the loop always plays the rattle
                // sound while the loop exists.
                this.soundLoop.sound = NewSoundID.Maraca_Spider_Rattle;
            }
        }
        public override void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam)
        {
            base.InitiateSprites(sLeaser, rCam);
            Vector2[,] lastRow = scales[scales.Length - 1];
            // The last segment's index is the highest one, so this gives exactly two sprites per
            // segment after FirstScaleSprite.
            Array.Resize(ref sLeaser.sprites, this.FirstScaleSprite + ((int)lastRow[lastRow.GetLength(0) - 1, 3].x) * 2 + 2);
            FSprite[] spriteArray = sLeaser.sprites;
            // Any sprite already in this range is hidden and detached before it is replaced, so no
            // stale sprite stays in a container.
            for (int i = this.FirstScaleSprite; i < spriteArray.Length; i++)
            {
                FSprite oldSprite = spriteArray[i];
                if (oldSprite != null)
                {
                    oldSprite.isVisible = false;
                    oldSprite.RemoveFromContainer();
                }
                // The shape or gradient choice follows the parity of the absolute sprite index, so
                // the pair's order depends on whether FirstScaleSprite is even.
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
            if (this.culled)
            {
                return;
            }
            // All positions are interpolated between the last and the current physics frame by
            // timeStacker for smooth drawing.
            Vector2 bodyPos = Vector2.Lerp(this.bug.mainBodyChunk.lastPos, this.bug.mainBodyChunk.pos, timeStacker);
            float charge = Mathf.Lerp(this.lastMandiblesCharge, this.mandiblesCharge, timeStacker);
            // The rear point jitters by up to 3.5 units scaled by the charge. At zero charge it is
            // steady.
            Vector2 rearPos = Vector2.Lerp(bug.bodyChunks[1].lastPos, bug.bodyChunks[1].pos, timeStacker) + Custom.RNV() * Random.value * 3.5f * charge;
            Vector2 dir = Custom.DirVec(rearPos, bodyPos);
            Vector2 perpendicular = Custom.PerpendicularVector(dir);
            float flipAmount = Mathf.Lerp(this.lastFlip, this.flip, timeStacker);
            for (int side = 0; side < 2; side++)
            {
                // At flip 0 the mandibles keep their own sides (+1 and -1). As |flip| nears 1 both
                // converge to flip, and the weight is squared, so the change is slow near the
                // centre.
                float mandibleFlip = Mathf.Lerp((side == 0) ? 1f : -1f, flipAmount, Mathf.Pow(Mathf.Abs(flipAmount), 2f));
                Vector2 mandibleRoot = bodyPos + dir * 4f + perpendicular * mandibleFlip * -3f;
                Vector2 mandibleTip = Vector2.Lerp(mandibles[side].lastPos, mandibles[side].pos, timeStacker) + Custom.RNV() * Random.value * 4f * charge;
                // This solves a two-bone limb with lengths 23 and 12 to find the joint between the
                // root and the jittered tip.
                Vector2 mandibleJoint = Custom.InverseKinematic(mandibleRoot, mandibleTip, 23f, 12f, mandibleFlip);
                FSprite mandibleSprite = sLeaser.sprites[this.MandibleSprite(side, 0)];
                mandibleSprite.x = mandibleRoot.x - camPos.x;
                mandibleSprite.y = mandibleRoot.y - camPos.y;
                mandibleSprite.anchorY = 0f;
                mandibleSprite.rotation = Custom.AimFromOneVectorToAnother(mandibleRoot, mandibleJoint);
                mandibleSprite.scaleY = Vector2.Distance(mandibleRoot, mandibleJoint) / mandibleSprite.element.sourcePixelSize.y;
                mandibleSprite.scaleX = -Mathf.Sign(mandibleFlip);
                Vector2 tipPerpendicular = Custom.PerpendicularVector(mandibleJoint, mandibleTip);
                // This is the half-width at the tip. Its sign follows the side, so the quad's
                // winding stays consistent when mirrored.
                float width = 4.6f * Mathf.Sign(mandibleFlip) * Mathf.Lerp(0.5f, 1f, Mathf.Abs(mandibleFlip)) * 2f;
                CustomFSprite customFSprite = sLeaser.sprites[this.MandibleSprite(side, 1)] as CustomFSprite;
                customFSprite.MoveVertice(0, mandibleTip + tipPerpendicular * width - camPos);
                customFSprite.MoveVertice(1, mandibleTip - tipPerpendicular * width - camPos);
                // At the joint the width is moved halfway toward 2.5. A 9.2 tip width becomes
                // 5.85.
                width = Mathf.Lerp(width, 2.5f * Mathf.Sign(mandibleFlip), 0.5f);
                customFSprite.MoveVertice(2, mandibleJoint - tipPerpendicular * width - camPos);
                customFSprite.MoveVertice(3, mandibleJoint + tipPerpendicular * width - camPos);
                customFSprite.verticeColors[2] = (customFSprite.verticeColors[3] = blackColor);
                // The joint end is black. The tip moves toward black by 0.4 × (1 − charge) + 0.4 ×
                // darkness, so it is full yellow only when fully charged in light.
                customFSprite.verticeColors[0] = (customFSprite.verticeColors[1] = Color.Lerp(yellowCol, blackColor, 0.4f * (1f - charge) + 0.4f * darkness));
            }
            Vector2[][,] scales = this.scales;
            for (int k = 0; k < scales.Length; k++)
            {
                Vector2[,] row = scales[k];
                // Each row's chain starts on the line from tailEnd to the rear point, at the row's
                // stuck y.
                Vector2 segmentStart = Vector2.Lerp(Vector2.Lerp(tailEnd.lastPos, tailEnd.pos, timeStacker), rearPos, scaleStuckPositions[k].y);
                for (int i = 0, segmentCount = row.GetLength(0); i < segmentCount; i++)
                {
                    // Column 1 acts as the last position and column 0 as the current one, so each
                    // segment ends at its interpolated point.
                    Vector2 segmentEnd = Vector2.Lerp(row[i, 1], row[i, 0], timeStacker);
                    float t = Mathf.InverseLerp(0f, segmentCount - 1, i);
                    int spriteIndex = this.FirstScaleSprite + (int)row[i, 3].x * 2;
                    FSprite spriteA = sLeaser.sprites[spriteIndex];
                    FSprite spriteB = sLeaser.sprites[spriteIndex + 1];
                    spriteA.x = (spriteB.x = segmentStart.x - camPos.x);
                    spriteA.y = (spriteB.y = segmentStart.y - camPos.y);
                    spriteA.rotation = (spriteB.rotation = Custom.AimFromOneVectorToAnother(segmentStart, segmentEnd));
                    // The extra 0.67 lengthens each sprite so that consecutive segments overlap.
                    spriteA.scaleY = (spriteB.scaleY = Vector2.Distance(segmentEnd, segmentStart) / spriteA.element.sourcePixelSize.y + 0.67f);
                    // Width tapers from 1.5 at the root to 1 at the tip. With spec x in [0.5, 1],
                    // the second factor falls between 0.725 and 0.95.
                    spriteA.scaleX = (spriteB.scaleX = Mathf.Lerp(1.5f, 1f, t) * Mathf.Lerp(0.5f, 1f, scaleSpecs[k, 0].x * 0.9f));
                    segmentStart = segmentEnd;
                }
            }
            return;
        }

        public override void ApplyPalette(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, RoomPalette palette)
        {
            base.ApplyPalette(sLeaser, rCam, palette);
            Vector2[][,] scales = this.scales;
            for (int k = 0; k < scales.Length; k++)
            {
                Vector2[,] row = scales[k];
                for (int i = 0, segmentCount = row.GetLength(0); i < segmentCount; i++)
                {
                    // The gradient factor can exceed 1. For example, with segmentCount=4 and i=3 it
                    // is (1 + 0.6) / 1.5 * 1.2 = 1.28. Color.Lerp clamps it, so later segments saturate at
                    // full yellow.
                    float gradient = (Mathf.InverseLerp(0f, segmentCount - 1, i) + Mathf.InverseLerp(0f, 5f, i)) / 1.5f * 1.2f;
                    // The first sprite of each pair is black, and the second blends toward yellow
                    // and fades with darkness.
                    int spriteIndex = this.FirstScaleSprite + (int)row[i, 3].x * 2;
                    sLeaser.sprites[spriteIndex].color = blackColor;
                    sLeaser.sprites[spriteIndex + 1].color = Color.Lerp(blackColor, yellowCol, gradient * Mathf.Lerp(0.5f, 1f, scaleSpecs[k, 0].x) * (1f - darkness));
                }

            }
        }
    }
}
