/*
 * A placed rectangle that draws a heat-distortion sprite over its area. Its strength follows a
 * heating coil inside it. Each update re-reads the rect from the object's FloatRectData and, until
 * a coil is found, searches the room for the first HeatingCoil whose rect center lies inside. With
 * a coil, _power ramps toward 1 or 0 by the coil's step; with none it stays at 1. The sprite's
 * alpha is _power. InsideHeatAreas lets creature code test body chunks against every heat area in
 * the room.
 */
using RWCustom;
using UnityEngine;

namespace ShroudedAssembly.Items;

public sealed class HeatArea : UpdatableAndDeletable, IDrawable
{
    private readonly PlacedObject _pObj;
    internal FloatRect _rect;
    internal Vector2 _pos;
    private HeatingCoil? _coilSync;
    internal float _power;

    public HeatArea(PlacedObject pObj, Room room)
    {
        this.room = room;
        _pObj = pObj;
        // The rect is captured here and refreshed in Update, so moving the object or its handle
        // takes effect while running.
        _rect = (pObj.data as FloatRectData)!.Rect;
    }

    public override void Update(bool eu)
    {
        base.Update(eu);

        FloatRect rect = (_pObj.data as FloatRectData)!.Rect;

        if (!_rect.EqualsFloatRect(rect))
        {
            _rect = rect;
        }

        _pos = _rect.Center;

        // The search runs each update until a coil is found. After that the coil is kept even if
        // the rect moves away from it.
        if (_coilSync == null)
        {
            var updateList = room?.updateList;

            if (updateList != null)
            {
                for (int i = 0; i < updateList.Count; i++)
                {
                    if (updateList[i] is HeatingCoil coil && coil.FRect.Center.InsideRect(_rect))
                    {
                        _coilSync = coil;
                        break;
                    }
                }
            }
        }

        if (_coilSync is HeatingCoil c)
        {
            // This is (power > 0.5) XOR Inverted, so an inverted coil heats the area when its
            // power is 0.5 or less. Example: power 0.8 raises _power on a normal coil and lowers
            // it on an inverted one.
            if (c._power > 0.5f ^ c.Inverted)
            {
                // Example: with a step of 0.1 and _power at 0.95, the result is clamped to 1.
                _power = Mathf.Min(_power + c._alphaStep, 1f);
            }
            else
            {
                _power = Mathf.Max(_power - c._alphaStep, 0f);
            }
        }
        else
        {
            _power = 1f;
        }
    }

    #region IDrawable

    void IDrawable.InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam)
    {
        sLeaser.sprites = new[] {
            new FSprite("Futile_White", true) {
                shader = rCam.game.rainWorld.Shaders["HeatDistortion"],
            }
        };
        AddToContainer(sLeaser, rCam);
    }

    void IDrawable.DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
    {
        var sprite = sLeaser.sprites[0];
        sprite.x = _pos.x - camPos.x;
        // Scale is the rect size divided by 8. A 160-wide area gives scaleX 20.
        sprite.scaleX = _rect.Width() / 8;
        sprite.y = _pos.y - camPos.y;
        sprite.scaleY = _rect.Height() / 8;

        sprite.alpha = _power;

        // Sprites are dropped once the area is deleted or the camera shows another room.
        if (slatedForDeletetion || rCam.room != room)
        {
            sLeaser.CleanSpritesAndRemove();
        }
    }

    void IDrawable.ApplyPalette(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, RoomPalette palette)
    {
    }

    public void AddToContainer(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, FContainer? newContatiner = null)
    {
        // The sprite is removed before it is added, so it is never parented twice. Whatever
        // container is passed, it always ends up in GrabShaders.
        sLeaser.sprites[0].RemoveFromContainer();

        // Use heat distortion shader
        rCam.ReturnFContainer("GrabShaders").AddChild(sLeaser.sprites[0]);
    }

    #endregion IDrawable
}

internal static class HeatAreaExtensions
{
    /// <summary>
    /// True when any of the creature's body chunks lies in the rect of a heat area in its room.
    /// </summary>
    internal static bool InsideHeatAreas(this Creature creature)
    {
        // A creature outside any room is never inside a heat area.
        if (creature.room is not Room room)
        {
            return false;
        }
        foreach (UpdatableAndDeletable obj in room.updateList)
        {
            if (obj is HeatArea area)
            {
                foreach (BodyChunk chunk in creature.bodyChunks)
                {
                    if (chunk.pos.InsideRect(area._rect))
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }
}
