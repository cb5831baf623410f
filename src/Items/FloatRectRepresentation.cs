/*
 * Dev-tool view of a placed rectangle. It has one draggable handle, whose position is copied into
 * the object's data, and five one-pixel sprites stretched into a rectangle outline and a faint
 * fill. Refresh stores the handle position, then lays the sprites out in camera space from the
 * data's rectangle.
 */
using System.Runtime.CompilerServices;
using DevInterface;
using UnityEngine;

namespace ShroudedAssembly.Items;

internal sealed class FloatRectRepresentation : PlacedObjectRepresentation
{
    private FloatRectData Data
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get => pObj.data as FloatRectData;
    }

    internal FloatRectRepresentation(DevUI owner, string IDstring, DevUINode parentNode,
        PlacedObject pObj, string name) : base(
        owner, IDstring, parentNode, pObj, name)
    {
        subNodes.Add(new Handle(owner, "Float_Rect_Handle", this, new Vector2(80f, 80f)) { pos = Data._handlePos });

        for (int i = 0; i < 5; i++)
        {
            fSprites.Add(new FSprite("pixel", true)
            {
                anchorX = 0f,
                anchorY = 0f
            });
            // One sprite is already in fSprites before this loop, so these five sit at indices 1
            // to 5, which Refresh addresses directly.
            owner.placedObjectsContainer.AddChild(fSprites[1 + i]);
        }

        // Index 5 is the fill, and its low alpha keeps it see-through behind the four edges.
        fSprites[5].alpha = 0.05f;
    }

    public override void Refresh()
    {
        base.Refresh();

        Vector2 camPos = owner.room.game.cameras[0].pos;

        MoveSprite(1, absPos);
        Data._handlePos = (subNodes[0] as Handle).pos;

        FloatRect rect = Data.Rect;
        // Sprites 1 to 4 are the left, bottom, right and top edges, each anchored at its
        // lower-left corner. Pushing right and top out by one pixel, together with the +1 on every
        // scale, lets the edges meet at the corners.
        rect.right += 1f;
        rect.top += 1f;
        MoveSprite(1, new Vector2(rect.left, rect.bottom) - camPos);
        fSprites[1].scaleY = rect.Height() + 1f;
        MoveSprite(2, new Vector2(rect.left, rect.bottom) - camPos);
        fSprites[2].scaleX = rect.Width() + 1f;
        MoveSprite(3, new Vector2(rect.right, rect.bottom) - camPos);
        fSprites[3].scaleY = rect.Height() + 1f;
        MoveSprite(4, new Vector2(rect.left, rect.top) - camPos);
        fSprites[4].scaleX = rect.Width() + 1f;
        MoveSprite(5, new Vector2(rect.left, rect.bottom) - camPos);
        fSprites[5].scaleX = rect.Width() + 1f;
        fSprites[5].scaleY = rect.Height() + 1f;
    }
}
