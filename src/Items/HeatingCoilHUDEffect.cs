/*
 * Draws a full-screen overlay in the HUD container that fades from clear yellow to red as the
 * player's heat rises. The heat comes from the HeatEffectOnCreature entry stored for the player in
 * HeatingCoil.s_heatEffects. Each Update rebuilds the sprite if needed, sizes it to the screen and
 * colours it from the gradient. The sprite is removed once the player is null or slated for
 * deletion.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

namespace ShroudedAssembly.Items
{
    public sealed class HeatingCoilHUDEffect
    {
        /// <summary>
        /// At heat 0 the overlay is fully clear. It reaches alpha 0.05 orange at 0.5 and alpha 0.2
        /// red at 1.
        /// </summary>
        [AllowNull] private static Gradient s_gradient = new()
        {
            colorKeys =
            [
                new() { color = Color.yellow, time = 0f },
                new() { color = new(1f, 0.5f, 0f), time = 0.5f },
                new() { color = Color.red, time = 0.9f }
            ],

            alphaKeys =
            [
                new() { alpha = 0f, time = 0f },
                new() { alpha = 0.0005f, time = 0.1f },
                new() { alpha = 0.05f, time = 0.5f },
                new() { alpha = 0.2f, time = 1f }
            ]
        };

        private FSprite _effectSprite;
        internal Player _player;

        public HeatingCoilHUDEffect(Player player)
        {
            _effectSprite = new("Futile_White")
            {
                shader = player.room?.game?.rainWorld.Shaders["EdgeFade"]
            };
            player.room?.game?.cameras[0].ReturnFContainer("HUD").AddChild(_effectSprite);
            _player = player;
        }

        internal void Update()
        {
            // Comparing with false holds only when the player exists and is not slated for
            // deletion.
            if (_player?.slatedForDeletetion == false)
            {
                if (_effectSprite == null)
                {
                    // A sprite made here has no shader yet. The ??= on the next line gives it one
                    // once the room and game are reachable.
                    _effectSprite = new("Futile_White");
                    _player.room?.game?.cameras[0].ReturnFContainer("HUD").AddChild(_effectSprite);
                }
                _effectSprite.shader ??= _player?.room?.game?.rainWorld.Shaders["EdgeFade"];
                _effectSprite.height = Futile.screen.pixelHeight;
                _effectSprite.width = Futile.screen.pixelWidth;
                _effectSprite.x = Futile.screen.originX + Futile.screen.pixelWidth / 2;
                _effectSprite.y = Futile.screen.originY + Futile.screen.pixelHeight / 2;
                // A player with no heat entry counts as heat 0, which is transparent.
                float heatPercent = GetPlayerHeatEffect(out HeatEffectOnCreature heatEffect) ? heatEffect._heatPercent : 0;
                _effectSprite.color = s_gradient.Evaluate(heatPercent);
                int playersCount = _player?.room?.game?.AlivePlayers?.Count ?? 0;
                if (playersCount > 0)
                {
                    // Alpha is divided by twice the number of living players. With two players at
                    // full heat, 0.2 / 4 = 0.05. Even a single player halves it, to 0.1.
                    _effectSprite.color = _effectSprite.color.CloneWithNewAlpha(_effectSprite.color.a / (playersCount * 2));
                }
            }
            else if (_effectSprite != null && _player?.slatedForDeletetion is null or true)
            {
                _effectSprite.isVisible = false;
                _effectSprite.RemoveFromContainer();
                _effectSprite = null;
            }
        }

        private bool GetPlayerHeatEffect(out HeatEffectOnCreature heatEffectOnCreature)
        {
            heatEffectOnCreature = null;
            return _player != null && HeatingCoil.s_heatEffects.TryGetValue(_player, out heatEffectOnCreature);
        }

        internal static void DisposeStatic()
        {
            // Update evaluates s_gradient, so this should only run when no more Update calls will
            // follow.
            s_gradient = null;
        }
    }
}
