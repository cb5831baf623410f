/*
 * Draws a full-screen sprite on the HUD container of the first camera for one player, re-centred,
 * rescaled and shown on each Update while _delete is false. The owner keeps calling Update and
 * sets _delete to tear the sprite down; the next Update then hides it, detaches it and drops the
 * reference. If the reference is null and the player is not slated for deletion, Update first
 * builds and attaches a fresh sprite.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

namespace ShroudedAssembly.Items;

public sealed class InvGulchHUD
{
    private FSprite _effectSprite;
    internal Player _player;
    internal bool _delete;

    public InvGulchHUD(Player player)
    {
        _effectSprite = new FSprite("FULCHBESTPLAYEDONXBOX")
        {
            anchorX = 0.5f,
            anchorY = 0.5f
        };
        player.room?.game?.cameras[0].ReturnFContainer("HUD").AddChild(_effectSprite);
        _player = player;
    }

    internal void Update()
    {
        if(!_delete)
        {
            if(_player?.slatedForDeletetion == false && _effectSprite == null)
            {
                _effectSprite = new FSprite("FULCHBESTPLAYEDONXBOX")
                {
                    anchorX = 0.5f,
                    anchorY = 0.5f
                };
                _player.room?.game?.cameras[0].ReturnFContainer("HUD").AddChild(_effectSprite);
            }
            _effectSprite.MoveToFront();
            // Re-centres on the screen every tick, so the sprite follows any change in screen size
            // or origin.
            _effectSprite.x = Futile.screen.originX + Futile.screen.pixelWidth / 2;
            _effectSprite.y = Futile.screen.originY + Futile.screen.pixelHeight / 2;
            _effectSprite.scaleX = 0.9785714f;
            _effectSprite.scaleY = 0.9625f;
            _effectSprite.isVisible = true;
        }
        else if(_effectSprite != null)
        {
            // A second Update after deletion finds the sprite already gone and does nothing.
            _effectSprite.isVisible = false;
            _effectSprite.RemoveFromContainer();
            _effectSprite = null;
        }
    }
}
