/*
 * Expanding flash left where a pure crystal shatters. The radius eases out to its target and holds
 * there until the lifespan runs out, then eases back to zero, and the wave removes itself. While
 * it is active, creature body chunks in the inner square are deafened, blinded and pushed away
 * from the centre, and chunks in the wider square get a weaker push. A looping sine sound rises in
 * pitch with the radius, and the sprite's scale follows the diameter.
 */
using RWCustom;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace ShroudedAssembly.Items;

public sealed class PureCrystalWave : CosmeticSprite
{
    private readonly float _radius;
    private float _currentRadius;
    private Color _color;
    private bool _reduce;
    private int _lifespan;
    private RectSoundEmitter _soundEmitter;

    /// <summary>
    /// Inner square centred on pos, with a half-width equal to the current radius.
    /// </summary>
    private FloatRect FRect
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get => new(pos.x - _currentRadius, pos.y - _currentRadius, pos.x + _currentRadius, pos.y + _currentRadius);
    }

    /// <summary>
    /// The outer square, 2.5 radii around the impact; a chunk inside it but not the inner square
    /// gets a 150-unit push.
    /// </summary>
    private FloatRect FRect2
        => new(pos.x - (_currentRadius * 2.5f), pos.y - (_currentRadius * 2.5f), pos.x + (_currentRadius * 2.5f), pos.y + (_currentRadius * 2.5f));

    public PureCrystalWave(float radius, Vector2 pos, Color color)
    {
        this.pos = pos;
        _radius = radius;
        _color = color;
        // Counts Update ticks: the pre-decrement check first passes on the 251st tick, when
        // _lifespan reaches -1.
        _lifespan = 250;
    }

    public override void Update(bool eu)
    {
        base.Update(eu);
        if(room == null)
        {
            return;
        }
        if(--_lifespan < 0)
        {
            _reduce = true;
        }
        // The target is _radius while growing and 0 once shrinking, so the same call drives both
        // phases.
        _currentRadius = Custom.LerpAndTick(_currentRadius, _reduce ? 0f : _radius, 0.08f, 0.03f);
        if(_currentRadius < 1f && _reduce)
        {
            room.PlaySound(SoundID.Vulture_Grub_Red_Blink, pos, 1f, 2f);
            _soundEmitter?.Destroy();
            Destroy();
            return;
        }
        // Created once, on the first tick that gets here. Its pitch runs from 1 at zero radius to
        // 1.9 at full radius, so half the radius gives 1.45.
        _soundEmitter ??= room.PlayRectSound(SoundID.Deaf_Sine_LOOP, FRect, false, 1f, 1.9f);
        _soundEmitter.pitch = Mathf.Lerp(1f, 1.9f, _currentRadius / _radius);
        for(int i = 0; i < room.physicalObjects.Length; i++)
        {
            for(int j = 0; j < room.physicalObjects[i].Count; j++)
            {
                if(room.physicalObjects[i][j] is Creature creature)
                {
                    foreach(BodyChunk chunk in creature.bodyChunks)
                    {
                        // Checked per chunk, so a creature with several chunks inside is hit once
                        // per chunk, and again on every tick it stays inside.
                        if (FRect.Vector2Inside(chunk.pos))
                        {
                            creature.Deafen(creature is Player ? 80 : 200);
                            creature.Blind(400);
                            creature.Violence(null, Custom.DirVec(pos, chunk.pos) * 200f, chunk, null, Creature.DamageType.Explosion, 0f, 0f);
                        }
                        else if (FRect2.Vector2Inside(chunk.pos))
                        {
                            creature.Violence(null, Custom.DirVec(pos, chunk.pos) * 150f, chunk, null, Creature.DamageType.Explosion, 0f, 0f);
                        }
                    }
                }
            }
        }
    }

    public override void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam)
    {
        sLeaser.sprites = new FSprite[]
        {
            new("Futile_White", true) { shader = room.game.rainWorld.Shaders["FlareBomb"], color = _color, scale = _currentRadius * 2f + (Random.value - 0.5f) * 5f }
        };
        AddToContainer(sLeaser, rCam, rCam.ReturnFContainer("Foreground"));
    }

    public override void AddToContainer(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, FContainer newContatiner)
    {
        sLeaser.sprites[0].RemoveFromContainer();
        newContatiner.AddChild(sLeaser.sprites[0]);
    }

    public override void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
    {
        // Diameter plus random jitter of up to 2.5 either way, re-rolled every frame so the flash
        // flickers.
        sLeaser.sprites[0].scale = _currentRadius * 2f + (Random.value - 0.5f) * 5f;
        sLeaser.sprites[0].SetPosition(pos - camPos);
        base.DrawSprites(sLeaser, rCam, timeStacker, camPos);
    }
}
