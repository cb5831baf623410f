/*
 * Large data pearl drawn with gold graphics. It swaps its own atlas elements into the body and
 * gradient sprites, and recolours them on every frame after the base pearl has drawn.
 */
using RWCustom;
using UnityEngine;

namespace ShroudedAssembly.Items;

internal sealed class RealizedBigGoldenPearl : DataPearl
{
    internal RealizedBigGoldenPearl(AbstractPhysicalObject abstractPhysicalObject, World world) : base(abstractPhysicalObject, world)
    {
        // Radius 10, mass 0.1 and loudness 4 set the larger pearl's own physics and noise level.
        firstChunk.rad = 10f;
        firstChunk.mass = 0.1f;
        firstChunk.loudness = 4f;
    }

    public override void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam)
    {
        base.InitiateSprites(sLeaser, rCam);
        ((FFacetElementNode)sLeaser.sprites[0]).element = Futile.atlasManager.GetElementWithName("BigGoldenPearlGraf");
        ((FFacetElementNode)sLeaser.sprites[1]).element = Futile.atlasManager.GetElementWithName("BigGoldenPearlGrad");
    }
    public override void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
    {
        base.DrawSprites(sLeaser, rCam, timeStacker, camPos);
        // A deleted pearl, or one outside the camera's room, keeps whatever the base drawing set
        // and skips the recolouring.
        if (slatedForDeletetion || room != rCam.room)
        {
            return;
        }
        float glimmerAmount = Mathf.Lerp(lastGlimmer, glimmer, timeStacker);
        if (AbstractPearl.hidden)
        {
            glimmerAmount *= 1.2f;
        }
        // These fixed colours overwrite any colour set elsewhere, on every frame.
        color = new Color(0.9f, 0.6f, 0.1f);
        highlightColor = new Color(1f, 1f, 0f);
        sLeaser.sprites[2].scale *= 2.5f;
        sLeaser.sprites[1].SetPosition(sLeaser.sprites[0].GetPosition());
        // The gold dims to 20% as darkness rises and whitens with glimmer; at darkness 1 and
        // glimmer 0 it is 0.18, 0.12, 0.02.
        sLeaser.sprites[0].color = Color.Lerp(Custom.RGB2RGBA(color * Mathf.Lerp(1f, 0.2f, darkness), 1f), Color.white, glimmerAmount);
        Color glimmerColor = Color.Lerp(highlightColor.Value, Color.white, glimmerAmount);
        sLeaser.sprites[2].color = glimmerColor;
        sLeaser.sprites[1].color = Color.Lerp(Custom.RGB2RGBA(highlightColor.Value * Mathf.Lerp(1f, 0.5f, darkness), 1f), glimmerColor, glimmerAmount);
        // At strong glimmer while fully underwater, both body sprites switch to one fixed
        // near-black colour.
        if (glimmerAmount > 0.9f && firstChunk.submersion == 1f)
        {
            sLeaser.sprites[1].color = (sLeaser.sprites[0].color = new Color(0f, 0.003921569f, 0f));
        }
    }
}
