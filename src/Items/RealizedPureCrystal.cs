/*
 * Throwable, edible crystal weapon. A player can bite it three times, and the last bite eats it.
 * When thrown, any hit on an object or wall replaces it with a PureCrystalWave, sized by the bites
 * left and by whether it is under water, and then destroys it. Placing it in a room either fixes
 * it to a PureCrystalStalk or leaves it loose with a random rotation. Sprites 0 and 1 are the body
 * and outline, which share position and rotation, and sprite 2 is a triangle trail shown only in
 * flight.
 */
using RWCustom;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace ShroudedAssembly.Items;

public sealed class RealizedPureCrystal : Weapon, IPlayerEdible
{
    internal PureCrystalStalk _stalk;

    public override bool HeavyWeapon => true;

    private const int K_BITES_MAX = 3;

    private int _bites;

    internal AbstractConsumable AbstractCrystal
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get => abstractPhysicalObject as AbstractConsumable;
    }

    int IPlayerEdible.BitesLeft => _bites;

    int IPlayerEdible.FoodPoints => K_BITES_MAX - 1;

    bool IPlayerEdible.Edible => true;

    bool IPlayerEdible.AutomaticPickUp => false;

    /// <summary>
    /// Any submersion at all raises the wave's base size from 5 to 100.
    /// </summary>
    private float LightRadius
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get => Submersion <= 0f ? 5f : 100f;
    }

    public RealizedPureCrystal(AbstractPhysicalObject abstractPhysicalObject, World world) : base(abstractPhysicalObject, world)
    {
        _bites = K_BITES_MAX;
        bodyChunks = new BodyChunk[1] { new(this, 0, default, 5f, 0.07f) };
        bodyChunkConnections = [];
        airFriction = 0.999f;
        gravity = 0.9f;
        bounce = 0.4f;
        surfaceFriction = 0.4f;
        collisionLayer = 2;
        waterFriction = 0.98f;
        buoyancy = 0.4f;
        firstChunk.loudness = 9f;
        tailPos = firstChunk.pos;
        soundLoop = new ChunkDynamicSoundLoop(firstChunk);
        // Hue varies around 0.4194 and lightness around 0.56 for each crystal; the same colour
        // tints the wave it leaves.
        color = Custom.HSL2RGB(Custom.WrappedRandomVariation(0.4194f, 0.0472f, 0.6f), 0.82f, Custom.ClampedRandomVariation(0.56f, 0.11f, 0.1f));
    }

    void IPlayerEdible.BitByPlayer(Creature.Grasp grasp, bool eu)
    {
        // Bites count down from 3: the first two play the bite sound and return early, and the
        // third plays the eat sound, feeds the grabber, releases the grasp and destroys the
        // crystal.
        _bites--;
        room.PlaySound(_bites != 0 ? SoundID.Slugcat_Bite_Dangle_Fruit : SoundID.Slugcat_Eat_Dangle_Fruit, firstChunk.pos);
        firstChunk.MoveFromOutsideMyUpdate(eu, grasp.grabber.mainBodyChunk.pos);
        if (_bites >= 1)
        {
            return;
        }
        ((Player)grasp.grabber).ObjectEaten(this);
        grasp.Release();
        Destroy();
    }

    void IPlayerEdible.ThrowByPlayer()
    {
    }

    public override void Update(bool eu)
    {
        base.Update(eu);
        // Reset every tick, so a crystal moving at speed 5 or less is silent.
        soundLoop.sound = SoundID.None;
        if (firstChunk.vel.magnitude > 5f)
        {
            if (firstChunk.ContactPoint.y < 0)
            {
                soundLoop.sound = SoundID.Rock_Skidding_On_Ground_LOOP;
            }
            else
            {
                soundLoop.sound = SoundID.Rock_Through_Air_LOOP;
            }
            // Volume ramps with speed: 5 gives 0, 10 gives 0.5, and 15 or more gives 1.
            soundLoop.Volume = Mathf.InverseLerp(5f, 15f, firstChunk.vel.magnitude);
        }
        soundLoop.Update();
        if (firstChunk.ContactPoint.y != 0)
        {
            // While touching floor or ceiling, spin blends toward horizontal speed: an old value
            // of 3 with vel.x 2 gives (6 + 10) / 3 = 5.33.
            rotationSpeed = (rotationSpeed * 2f + firstChunk.vel.x * 5f) / 3f;
        }
    }

    public override void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam)
    {
        sLeaser.sprites = new FSprite[]
        {
            new("PureCrystal", true),
            new("PureCrystalOutline", true),
            new TriangleMesh("Futile_White", new TriangleMesh.Triangle[]
            {
                new TriangleMesh.Triangle(0, 1, 2),
            }, false)
        };
        AddToContainer(sLeaser, rCam, null);
    }

    public override void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
    {
        Vector2 drawPos = Vector2.Lerp(firstChunk.lastPos, firstChunk.pos, timeStacker);
        if (vibrate > 0)
        {
            // Vibration jitters the drawn position by up to 2 units in a random direction without
            // moving the chunk.
            drawPos += Custom.DegToVec(Random.value * 360f) * 2f * Random.value;
        }
        sLeaser.sprites[1].x = drawPos.x - camPos.x;
        sLeaser.sprites[0].x = drawPos.x - camPos.x;
        sLeaser.sprites[1].y = drawPos.y - camPos.y;
        sLeaser.sprites[0].y = drawPos.y - camPos.y;
        Vector2 aim = Vector3.Slerp(lastRotation, rotation, timeStacker);
        sLeaser.sprites[1].rotation = (sLeaser.sprites[0].rotation = Custom.AimFromOneVectorToAnother(Vector2.zero, aim));
        if (mode == Mode.Thrown)
        {
            sLeaser.sprites[2].isVisible = true;
            Vector2 tailDrawPos = Vector2.Lerp(tailPos, firstChunk.lastPos, timeStacker);
            Vector2 normalized = (drawPos - tailDrawPos).normalized;
            Vector2 perpendicular = Custom.PerpendicularVector(normalized);
            TriangleMesh triangleMesh = (TriangleMesh)sLeaser.sprites[2];
            // Two vertices sit 3 units to either side of the head and the third at the
            // interpolated tail, which makes a narrow wedge behind the crystal.
            triangleMesh.MoveVertice(0, drawPos + perpendicular * 3f - camPos);
            triangleMesh.MoveVertice(1, drawPos - perpendicular * 3f - camPos);
            triangleMesh.MoveVertice(2, tailDrawPos - camPos);
        }
        else
        {
            sLeaser.sprites[2].isVisible = false;
        }
        sLeaser.sprites[2].color = rCam.currentPalette.blackColor;
        // While blinking, each frame has an even chance of drawing both sprites in the blink
        // colour, so the crystal flickers.
        if (blink > 0 && Random.value < 0.5f)
        {
            sLeaser.sprites[0].color = (sLeaser.sprites[1].color = blinkColor);
        }
        else
        {
            sLeaser.sprites[1].color = rCam.currentPalette.blackColor;
            sLeaser.sprites[0].color = color;
        }
        if (slatedForDeletetion || room != rCam.room)
        {
            // Sprites are released once the crystal is deleted or the camera's room is no longer
            // its room.
            sLeaser.CleanSpritesAndRemove();
        }
    }

    public override void ApplyPalette(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, RoomPalette palette)
    {
    }

    /// <summary>
    /// Any collision with an object counts as shattering, without running the base weapon hit
    /// logic; a result with no object reports no hit.
    /// </summary>
    public override bool HitSomething(SharedPhysics.CollisionResult result, bool eu)
    {
        if (result.obj == null)
        {
            return false;
        }
        HitWall();
        return true;
    }

    public override void HitWall()
    {
        // The size is LightRadius times a lerp weighted by bites/3. A full crystal gives t = 1 and
        // a factor of 1.5, so 7.5 in air or 150 under water; with fewer bites, the random 0.33 to
        // 1.33 term gains weight.
        room.AddObject(new PureCrystalWave(LightRadius * Mathf.Lerp(0.33f + Random.value, _bites / 2f, _bites / 3f), firstChunk.pos, color));
        Destroy();
    }

    public override void Thrown(Creature thrownBy, Vector2 thrownPos, Vector2? firstFrameTraceFromPos, IntVector2 throwDir, float frc, bool eu)
    {
        base.Thrown(thrownBy, thrownPos, firstFrameTraceFromPos, throwDir, frc, eu);
        room.PlaySound(SoundID.Slugcat_Throw_Rock, firstChunk);
    }

    public override void PickedUp(Creature upPicker)
    {
        room.PlaySound(SoundID.Slugcat_Pick_Up_Rock, firstChunk);
    }

    internal Vector2 GetRotat(float timeStacker)
        => Vector3.Slerp(lastRotation, rotation, timeStacker);

    public override void PlaceInRoom(Room placeRoom)
    {
        base.PlaceInRoom(placeRoom);
        // In arena rounds with stems enabled, or in challenge sessions, a crystal placed within
        // the first 10 counter ticks is attached to a stalk at the middle of its tile.
        if (ModManager.MMF && room.game.IsArenaSession && (MoreSlugcats.MMF.cfgSandboxItemStems.Value || room.game.GetArenaGameSession.chMeta != null) && room.game.GetArenaGameSession.counter < 10)
        {
            firstChunk.HardSetPosition(placeRoom.MiddleOfTile(abstractPhysicalObject.pos));
            _stalk = new PureCrystalStalk(this, placeRoom, firstChunk.pos);
            placeRoom.AddObject(_stalk);
            return;
        }
        // Otherwise, an unconsumed crystal whose index is inside the room's placed-object list is
        // moved to that object and given a stalk; the range check keeps the lookup in bounds.
        if (!AbstractCrystal.isConsumed && AbstractCrystal.placedObjectIndex >= 0 && AbstractCrystal.placedObjectIndex < placeRoom.roomSettings.placedObjects.Count)
        {
            firstChunk.HardSetPosition(placeRoom.roomSettings.placedObjects[AbstractCrystal.placedObjectIndex].pos);
            _stalk = new PureCrystalStalk(this, placeRoom, firstChunk.pos);
            placeRoom.AddObject(_stalk);
            return;
        }
        // A loose crystal takes a random rotation, copied to lastRotation so the first frame does
        // not interpolate from a stale value.
        firstChunk.HardSetPosition(placeRoom.MiddleOfTile(abstractPhysicalObject.pos));
        rotation = Custom.RNV();
        lastRotation = rotation;
    }
}
