/*
 * A placed heating coil that draws a glowing triangle strip and a heat-distortion sprite over a
 * tile rectangle. While it is on, each update heats the creatures touching it, tracking
 * per-creature heat in a shared weak table and killing a creature once its heat reaches 1. It is
 * on when _power is above 0.5, with Inverted swapping that test; HeatingCoilController writes
 * _power and _alphaStep from outside. It also runs a looping steam sound that fades over 30
 * updates after contact ends. _coilCount, filled once the room is ready, sets how many buffered
 * updates a heat effect collects before applying one.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using BepInEx.Logging;
using DevInterface;
using MoreSlugcats;
using RWCustom;
using ShroudedAssembly.Creatures;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace ShroudedAssembly.Items;

public sealed class HeatingCoil : CosmeticSprite, INotifyWhenRoomIsReady
{
    internal float _power = 1f;
    [AllowNull]
    internal static ConditionalWeakTable<Creature, HeatEffectOnCreature> s_heatEffects = new();
    [AllowNull]
    internal static ConditionalWeakTable<Player, HeatingCoilHUDEffect> s_hudEffect = new();

    internal readonly PlacedObject _pObj;
    
    private RectSoundEmitter _rectSoundEmitter;
    /// <summary>
    /// Counts down from 30 once nothing is on the coil, and serves as the numerator of the sound
    /// volume.
    /// </summary>
    private int _fadeTimer = 30;
    private readonly float _pitchVariation;
    private int _coilCount;
    internal float _alphaStep = 0.05f;
    /// <summary>
    /// Maps the 30-tick fade timer to a volume between 0 and 1.
    /// </summary>
    private const float K_FADE_TO_VOLUME_MULTIPLIER = 1.0f / 30f;


    internal bool Inverted
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get => Data._invert;
    }

    private IntRect Rect
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get => Data.Rect;
    }

    private HeatingCoilData Data
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get => _pObj.data as HeatingCoilData;
    }

    /// <summary>
    /// Converts tile coordinates to pixels at 20 per tile, with right and top pushed to the far
    /// side of their tiles. For example, a rect from tile 2 to tile 4 spans 40 to 100.
    /// </summary>
    internal FloatRect FRect
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get
        {
            var rect = Rect;
            return new FloatRect(left: rect.left * 20f, bottom: rect.bottom * 20f, right: rect.right * 20f + 20f,
                top: rect.top * 20f + 20f);
        }
    }


    public HeatingCoil(PlacedObject pObj, Room room)
    {
        _pObj = pObj;
        this.room = room;
        _pitchVariation = Random.Range(-0.3f, 0.3f);
    }

    public override void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam)
    {
        // The eight vertices sit in two columns forming a strip. Triangle i uses vertices i, i+1
        // and i+2, so six triangles cover vertices 0 to 7.
        TriangleMesh.Triangle[] tris = new TriangleMesh.Triangle[6];
        for (int i = 0; i < 6; i++)
        {
            tris[i] = new TriangleMesh.Triangle(i, i + 1, i + 2);
        }

        TriangleMesh coilTriangles = new TriangleMesh("Futile_White", tris, false, false)
        {
            color = new Color(1f, 0.5f, 0f),
            shader = rCam.game.rainWorld.Shaders["FlareBomb"]
        };

        // Texture V runs 0, 0.4, 0.6, 1 down the strip's four rows, matching the 0.4 and 0.6
        // positions the middle vertices get in DrawSprites.
        var edgeFraction = 0.4f;
        coilTriangles.UVvertices[0] = default;
        coilTriangles.UVvertices[1] = new Vector2(1f, 0f);
        coilTriangles.UVvertices[2] = new Vector2(0f, edgeFraction);
        coilTriangles.UVvertices[3] = new Vector2(1f, edgeFraction);
        coilTriangles.UVvertices[4] = new Vector2(0f, 1f - edgeFraction);
        coilTriangles.UVvertices[5] = new Vector2(1f, 1f - edgeFraction);
        coilTriangles.UVvertices[6] = new Vector2(0f, 1f);
        coilTriangles.UVvertices[7] = Vector2.one;

        sLeaser.sprites = [coilTriangles, new FSprite("Futile_White")
        {
            shader = rCam.game.rainWorld.Shaders["HeatDistortion"]
        }];

        AddToContainer(sLeaser, rCam, null);
    }

    public override void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
    {
        TriangleMesh coilTriangles = (TriangleMesh)sLeaser.sprites[0];
        FSprite distortionSprite = sLeaser.sprites[1];
        // The color follows effective power (flipped when inverted) plus up to ±0.1 random jitter,
        // so the glow flickers each frame.
        coilTriangles.color = Color.Lerp(new Color(1f, 0.7f, 0f), new Color(1f, 0.3f, 0.1f),
            (Inverted ? 1f - _power : _power) + Mathf.Lerp(-0.1f, 0.1f, Random.value));
        // Uses the same on test as Update: alpha rises by _alphaStep while on and falls while off.
        // A Square wave (step 1) snaps, while the default step of 0.05 fades over 20 frames.
        if ((_power > 0.5f) ^ Inverted)
        {
            coilTriangles.alpha = Mathf.Min(coilTriangles.alpha + _alphaStep, 1f);
            distortionSprite.alpha = Mathf.Min(distortionSprite.alpha + _alphaStep, 1f);
        }
        else
        {
            coilTriangles.alpha = Mathf.Max(coilTriangles.alpha - _alphaStep, 0f);
            distortionSprite.alpha = Mathf.Max(distortionSprite.alpha - _alphaStep, 0f);
        }

        // At full effective power the sides bulge out by 5 px and the ends by 30 px; at zero they
        // pull in by 5 and 10.
        var sideOffset = 10f * (Inverted ? 1f - _power : _power) - 5f;
        var endOffset = 40f * (Inverted ? 1f - _power : _power) - 10f;

        // Wider coils extend their ends sideways, while taller or square ones extend them up and
        // down.
        if (Rect.Width > Rect.Height)
        {
            coilTriangles.MoveVertice(0,
                new Vector2(FRect.left - endOffset, FRect.top + sideOffset) - camPos);
            coilTriangles.MoveVertice(1, new Vector2(FRect.right + endOffset, FRect.top + sideOffset) - camPos);
            coilTriangles.MoveVertice(2,
                new Vector2(FRect.left - sideOffset, Mathf.Lerp(FRect.top, FRect.bottom, 0.4f)) - camPos);
            coilTriangles.MoveVertice(3,
                new Vector2(FRect.right + sideOffset, Mathf.Lerp(FRect.top, FRect.bottom, 0.4f)) - camPos);
            coilTriangles.MoveVertice(4,
                new Vector2(FRect.left - sideOffset, Mathf.Lerp(FRect.top, FRect.bottom, 0.6f)) - camPos);
            coilTriangles.MoveVertice(5,
                new Vector2(FRect.right + sideOffset, Mathf.Lerp(FRect.top, FRect.bottom, 0.6f)) - camPos);
            coilTriangles.MoveVertice(6, new Vector2(FRect.left - endOffset, FRect.bottom - sideOffset) - camPos);
            coilTriangles.MoveVertice(7, new Vector2(FRect.right + endOffset, FRect.bottom - sideOffset) - camPos);
        }
        else
        {
            coilTriangles.MoveVertice(0,
                new Vector2(FRect.left - sideOffset, FRect.top + endOffset) - camPos);
            coilTriangles.MoveVertice(1, new Vector2(FRect.right + sideOffset, FRect.top + endOffset) - camPos);
            coilTriangles.MoveVertice(2,
                new Vector2(FRect.left - sideOffset, Mathf.Lerp(FRect.top, FRect.bottom, 0.4f)) - camPos);
            coilTriangles.MoveVertice(3,
                new Vector2(FRect.right + sideOffset, Mathf.Lerp(FRect.top, FRect.bottom, 0.4f)) - camPos);
            coilTriangles.MoveVertice(4,
                new Vector2(FRect.left - sideOffset, Mathf.Lerp(FRect.top, FRect.bottom, 0.6f)) - camPos);
            coilTriangles.MoveVertice(5,
                new Vector2(FRect.right + sideOffset, Mathf.Lerp(FRect.top, FRect.bottom, 0.6f)) - camPos);
            coilTriangles.MoveVertice(6, new Vector2(FRect.left - sideOffset, FRect.bottom - endOffset) - camPos);
            coilTriangles.MoveVertice(7, new Vector2(FRect.right + sideOffset, FRect.bottom - endOffset) - camPos);
        }

        distortionSprite.x = FRect.Center.x - camPos.x;
        distortionSprite.y = FRect.Center.y - camPos.y;
        distortionSprite.width = Mathf.Abs(FRect.left - FRect.right) + 10f;
        distortionSprite.height = Mathf.Abs(FRect.top - FRect.bottom) + 10f;
        // The sprites are kept unless the coil is being deleted or the camera has moved to another
        // room.
        if (!slatedForDeletetion && room == rCam.room) return;
        sLeaser.CleanSpritesAndRemove();
    }

    public override void AddToContainer(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, FContainer newContainer)
    {
        if (newContainer == null)
            newContainer = rCam.ReturnFContainer("Foreground");
        newContainer.AddChild(sLeaser.sprites[0]);
        // The distortion sprite goes into the grab-shader layer, while the mesh goes into the
        // given container, which is Foreground by default.
        rCam.ReturnFContainer("GrabShaders").AddChild(sLeaser.sprites[1]);
    }

    public override void Update(bool eu)
    {
        if (room is null) return;

        bool currentlyOn = false;
        bool deadCreatureFound = false;
        // Every coil checks every creature in the room, even ones far from it. So each tracked
        // creature's heat effect gets a decrement from each coil per tick.
        var creatures = room.physicalObjects?.SelectMany(pl => pl).Where(obj => obj is Creature).ToArray();
        for (var i = 0; i < creatures?.Length; i++)
        {
            var creature = creatures[i] as Creature;
            var rect = FRect;
            // Adds one tile of margin around the coil; a chunk centre or tube-worm tongue anchor
            // inside it counts as contact.
            FloatRect grRect = new(rect.left - 20f, rect.bottom - 20f, rect.right + 20f, rect.top + 20f);
            // The comparison binds tighter than ^, so this reads as (power above 0.5) XOR
            // Inverted, matching DrawSprites.
            if (_power > 0.5f ^ Inverted)
            {
                if (creature is TubeWorm worm && worm.tongues.Any(tongue => tongue.Attached && grRect.Vector2Inside(tongue.AttachedPos)))
                {
                    if (!s_heatEffects.TryGetValue(worm, out var effect))
                    {
                        s_heatEffects.Add(worm, new(_coilCount));
                    }
                    else effect.AddIncrementUpdate();

                    worm.Hypothermia = Mathf.Lerp(worm.Hypothermia, 0f, 0.05f);
                }
                else if (!(creature.Template.type?.value == "FatFireFly" || creature is Centipede or Overseer
                                                                       or Inspector ||
                           (creature as Lizard)?.Template.type == CreatureTemplateType.BabyCroaker))
                {
                    // Reaching here means the creature is not one of the kinds excluded above.
                    // Only the first chunk in contact is used.
                    for (var j = 0; j < creature.bodyChunks.Length; j++)
                    {
                        var chunk = creature.bodyChunks[j];
                        var contactDir = chunk.ContactPoint.ToVector2();
                        // A chunk touches when it presses against the coil's long face (a floor or
                        // ceiling contact for a wide coil, a wall contact for a tall one) and the
                        // point rad+10 px along that contact lies inside the coil.
                        bool touchesCoil = (Rect.Width > Rect.Height && contactDir.y != 0f ||
                                            Rect.Width <= Rect.Height && contactDir.x != 0f) &&
                                           rect.Vector2Inside(chunk.pos + contactDir * (chunk.rad + 10f));
                        if (!touchesCoil && !grRect.Vector2Inside(chunk.pos)) continue;

                        // Overseers can be heated, but they do not start the steam sound.
                        if (creature is not Overseer)
                        {
                            currentlyOn = true;
                        }

                        // A dead body starts the sound, which is quieted later, but it is not
                        // heated any further.
                        if (creature.dead)
                        {
                            deadCreatureFound = true;
                            break;
                        }

                        // First contact creates the effect, whose constructor already adds one
                        // increment; each later contact adds another.
                        if (!s_heatEffects.TryGetValue(creature, out var effect))
                        {
                            s_heatEffects.Add(creature, new(_coilCount));
                        }
                        else effect.AddIncrementUpdate();

                        // Each heated tick pulls hypothermia 5% of the way toward zero.
                        creature.Hypothermia = Mathf.Lerp(creature.Hypothermia, 0f, 0.05f);
                        break;
                    }
                }

                // This runs for any non-NPC player in the room while the coil is on, whether or
                // not they touch it.
                if (creature is Player { isNPC: false } player && !s_hudEffect.TryGetValue(player, out _))
                    s_hudEffect.Add(player, new(player));
            }

            if (!s_heatEffects.TryGetValue(creature, out var heatEffect)) continue;
            // Example with one coil, where _coilCount is 1 and every entry applies at once. The
            // first contact tick gives 0.025 - 0.01 = 0.015, and each further contact tick adds
            // 0.015, so heat reaches 1 after about 66 more ticks. Off the coil, heat drops by 0.01
            // per tick.
            heatEffect.AddDecrementUpdate();
            if (heatEffect._heatPercent >= 1)
            {
                s_heatEffects.Remove(creature);
                creature.Die();
            }
            else if (heatEffect._heatPercent < 0)
            {
                // Heat below zero means the creature has fully cooled, so its effect is dropped
                // and the next contact starts fresh.
                s_heatEffects.Remove(creature);
            }
        }

        if (currentlyOn)
        {
            // Contact holds the volume at full and restarts the loop if the previous emitter was
            // destroyed.
            _fadeTimer = 30;
            if (_rectSoundEmitter is null || _rectSoundEmitter.slatedForDeletetion)
                _rectSoundEmitter = room.PlayRectSound(SoundID.Gate_Water_Steam_LOOP, FRect, false, 0.5f, 1f + _pitchVariation);
        }
        else if (_fadeTimer > 0)
            --_fadeTimer;
        
        if (_rectSoundEmitter is null) return;
        
        _rectSoundEmitter.volume = _fadeTimer * K_FADE_TO_VOLUME_MULTIPLIER;

        // A dead creature cuts the volume to a third.
        if (deadCreatureFound) _rectSoundEmitter.volume /= 3f;
        
        // Without contact the volume falls by 1/30 per tick, and the emitter is destroyed once the
        // timer reaches 1 (volume about 0.033).
        if (_rectSoundEmitter.volume < 0.05f) 
            _rectSoundEmitter.Destroy();
    }

    void INotifyWhenRoomIsReady.ShortcutsReady()
    {
        // Counts every HeatingCoil in the room, this one included. Before this runs the count is
        // 0, which the heat buffer treats like 1.
        for (var i = 0; i < room.updateList.Count; i++)
        {
            if (room.updateList[i] is HeatingCoil)
                _coilCount++;
        }
    }

    void INotifyWhenRoomIsReady.AIMapReady()
    {
    }

    internal static void DisposeStatic()
    {
        // Drops both shared tables so their entries can be collected.
        s_heatEffects = null;
        s_hudEffect = null;
    }
}
