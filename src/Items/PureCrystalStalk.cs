/*
 * Grows a stalk that holds a crystal fruit above the ground. It simulates the stalk as a chain of
 * points, lets it sway and coil, and draws it as a tapered mesh plus thin threads. The constructor
 * seeds the random generator from the crystal's ID, so the same crystal always gets the same
 * shape. It then searches downward for ground, sometimes sharing another stalk's anchor, and
 * builds the segments and threads. Each Update applies forces, runs the distance constraints in
 * both directions before and after moving the points, and drifts the coil parameters. Update also
 * lets go of the crystal once it is carried away or out of reach. DrawSprites interpolates between
 * each point's previous and current positions.
 */
using System;
using System.Linq;
using UnityEngine;

namespace ShroudedAssembly.Items;

public sealed class PureCrystalStalk : UpdatableAndDeletable, IDrawable
{
    private RealizedPureCrystal _pureCrystal;
    private readonly float _stalkLength;
    private Vector2 _stuckPos;
    private Vector2 _fruitPos;
    private Vector2 _stalkDirVec;
    private Vector2 _baseDirVec;

    private readonly float _sinSide;
    private readonly float _sinCycles;
    private readonly float _connRad;
    private float _coil;
    private float _coilGoal;
    private float _coilGoalGoal;
    private float _coilSin;
    private float _coilSinMode;
    private float _coilSinModeGoal;
    private float _coilSinSpeed;

    /// <summary>
    /// Each entry is one point: [0] is the current position, [1] the position at the start of the
    /// tick (used for drawing interpolation), and [2] the velocity.
    /// </summary>
    private readonly Vector2[][] _segs;
    /// <summary>
    /// Each entry is one thread: [0] is a 0–1 fraction along the stalk where the thread starts.
    /// When [2] is -1, [1] is a second fraction along the stalk. Otherwise [1] and [2] are a fixed
    /// world x and y.
    /// </summary>
    private readonly float[][] _stickies;

    public PureCrystalStalk(
        RealizedPureCrystal pureCrystal,
        Room room,
        Vector2 fruitPos)
    {
        _pureCrystal = pureCrystal;
        _fruitPos = fruitPos;
        _pureCrystal.firstChunk.HardSetPosition(fruitPos);

        // The caller's random state is saved here and restored after the seeded generation, so the
        // shared random sequence is left undisturbed. The coil values after the restore are
        // deliberately unseeded.
        var randomState = UnityEngine.Random.state;

        UnityEngine.Random.InitState(_pureCrystal.abstractPhysicalObject.ID.RandomSeed);

        _stalkDirVec = RWCustom.Custom.DegToVec(
            Mathf.Lerp(30f, 110f, UnityEngine.Random.value)
            * (UnityEngine.Random.value >= 0.5f ? 1f : -1f));
        _sinSide = UnityEngine.Random.value >= 0.5f ? 1f : -1f;
        _stuckPos.x = fruitPos.x;
        // -1 marks "no ground found". Only the grounded path overwrites it.
        _stalkLength = -1f;

        var otherStalks = new System.Collections.Generic.List<PureCrystalStalk>();
        var updateList = room.updateList;

        for (var i = 0; i < updateList.Count; i++)
        {
            if (updateList[i] is not RealizedPureCrystal testCrystal)
                continue;

            if (testCrystal._stalk == null || testCrystal._stalk == this)
                continue;

            otherStalks.Add(testCrystal._stalk);
        }

        var tilePosition = room.GetTilePosition(fruitPos);
        var startX = tilePosition.x;

        // Scans straight down from the fruit's tile to the first solid tile; if the column reaches
        // row 0 without one, the length keeps its -1 mark and Update removes the stalk.
        var grounded = false;
        for (var y = tilePosition.y; y >= 0; y--)
        {
            if (!room.GetTile(startX, y).Solid)
                continue;

            grounded = true;

            var anchored = false;

            if (otherStalks.Count > 0)
            {
                // Tries the left side (px = -1) before the right. While the neighbouring tile in
                // that direction is solid with air above, it checks whether another stalk is
                // anchored on the tile (startX, y). If one is, this stalk reuses that exact anchor
                // point; if not, it steps one tile over.
                for (var px = -1; px < 2 && !anchored; px += 2)
                {
                    startX = tilePosition.x;
                    for (var step = Mathf.Min(20, Mathf.Abs(tilePosition.y - y)); step >= 0; step--)
                    {
                        if (!room.GetTile(startX + px, y).Solid
                            || room.GetTile(startX + px, y + 1).Solid)
                            continue;

                        foreach (var stalk in otherStalks.Where(stalk =>
                            room.GetTilePosition(stalk._stuckPos)
                            == new RWCustom.IntVector2(startX, y)))
                        {
                            anchored = true;
                            _stuckPos = stalk._stuckPos;
                            break;
                        }

                        if (anchored)
                            break;

                        startX += px;
                    }
                }
            }

            if (anchored)
                break;

            // Fallback anchor: for a random number of iterations, up to min(20, drop height), it
            // steps one tile toward _sinSide whenever that tile is floor with air above. The
            // anchor therefore wanders sideways along flat ground.
            var sideX = room.GetTilePosition(fruitPos).x;

            for (var offset = UnityEngine.Random.Range(
                     0,
                     Mathf.Min(20, Mathf.Abs(room.GetTilePosition(fruitPos).y - y)));
                 offset >= 0;
                 offset--)
            {
                if (room.GetTile(sideX + (int)_sinSide, y).Solid
                    && !room.GetTile(sideX + (int)_sinSide, y + 1).Solid)
                    sideX += (int)_sinSide;
            }

            _stuckPos = room.MiddleOfTile(sideX, y)
                        + new Vector2(
                            Mathf.Lerp(-5f, 5f, UnityEngine.Random.value),
                            5f);
            break;
        }

        // Example: an anchor 200 units below the fruit gives 200 * 1.1 + 30 = 250. That yields 31
        // segments, a link radius of about 250 / 31^1.1 ≈ 5.7, and a base wave count of 6.25.
        if (grounded)
            _stalkLength = (Mathf.Abs(_stuckPos.y - fruitPos.y) * 1.1f) + 30f;
        _baseDirVec = RWCustom.Custom.DirVec(_stuckPos, fruitPos);

        // Max(1, …) guarantees at least one segment, so later indexing of the last segment is
        // valid even when the length is -1.
        _segs = new Vector2[Mathf.Max(1, (int)(_stalkLength / 8f))][];

        for (var i = 0; i < _segs.Length; i++)
        {
            _segs[i] = new Vector2[3];
            var t = i / (_segs.Length - 1f);

            _segs[i][0] = Vector2.Lerp(_stuckPos, fruitPos, t);
            _segs[i][1] = _segs[i][0];
        }

        _connRad = _stalkLength / Mathf.Pow(_segs.Length, 1.1f);
        _sinCycles = (_stalkLength / 40f)
                     * Mathf.Lerp(0.75f, 1.25f, UnityEngine.Random.value);
        // The upper bound of the integer Range is exclusive. With 31 segments this gives between
        // 10 and 40 threads.
        _stickies = new float[
            UnityEngine.Random.Range(_segs.Length / 3, (int)(_segs.Length / 0.75f))][];

        for (var i = 0; i < _stickies.Length; i++)
        {
            _stickies[i] = new float[3];
            // Raising the value to the 1.5 power biases thread start points toward the base of the
            // stalk.
            _stickies[i][0] = Mathf.Pow(UnityEngine.Random.value, 1.5f);
            _stickies[i][1] = UnityEngine.Random.value;
            _stickies[i][2] = -1f;

            // A thread stays stalk-to-stalk 20% of the time, and also with a chance that rises
            // from 0 at fraction 0.1 to 1 at fraction 0.5. As a result, mostly the low threads get
            // tied down to the ground.
            if (UnityEngine.Random.value <= 0.2f
                || UnityEngine.Random.value
                <= Mathf.Pow(
                    Mathf.InverseLerp(0.1f, 0.5f, _stickies[i][0]),
                    1.5f))
                continue;

            var tilePos = room.GetTilePosition(_stuckPos);
            var side = UnityEngine.Random.value >= 0.5f ? 1 : -1;
            var steps = UnityEngine.Random.Range(
                0,
                UnityEngine.Random.Range(2, 6));

            // Runs steps + 1 times, with steps in 0–4. Each pass climbs diagonally into a solid
            // tile if there is one, otherwise slides sideways onto a solid tile. It stops when the
            // side tile is open.
            while (steps-- >= 0)
            {
                if (room.GetTile(tilePos + new RWCustom.IntVector2(side, 1)).Solid)
                {
                    tilePos += new RWCustom.IntVector2(side, 1);
                    continue;
                }

                if (!room.GetTile(tilePos + new RWCustom.IntVector2(side, 0)).Solid)
                    break;

                tilePos += new RWCustom.IntVector2(side, 0);
            }

            var center = room.MiddleOfTile(tilePos);
            _stickies[i][1] = center.x + Mathf.Lerp(-10f, 10f, UnityEngine.Random.value);
            _stickies[i][2] = center.y + 10f;
        }

        UnityEngine.Random.state = randomState;

        _coilGoalGoal = UnityEngine.Random.value;
        _coilGoal = _coilGoalGoal;
        _coilSinSpeed = UnityEngine.Random.value;
        _coilSinModeGoal = UnityEngine.Random.value;
        _coilSinMode = _coilSinModeGoal;
    }

    public override void Update(bool eu)
    {
        base.Update(eu);

        // The -1 length mark means the constructor found no ground below the fruit.
        if (_stalkLength == -1f)
        {
            Destroy();
            return;
        }

        if (_pureCrystal != null)
        {
            // While the crystal is held, its velocity is damped by 0.8 and pulled back toward
            // _fruitPos by 1/30 of the offset. For example, being 30 units to the right adds -1 to
            // vel.x. A steady upward push is balanced by a downward push on the tip segment.
            _pureCrystal.firstChunk.vel.y += _pureCrystal.gravity;
            _pureCrystal.firstChunk.vel *= 0.8f;
            _pureCrystal.firstChunk.vel -=
                (_pureCrystal.firstChunk.pos - _fruitPos) / 30f;
            _pureCrystal.firstChunk.vel.y += 1.05f;
            _segs[_segs.Length - 1][2].y -= 1.95f;
        }
        else
        {
            // With no crystal, the tip is pushed back against the stalk's growth directions and
            // pulled toward where the fruit was, so the empty stalk curls back.
            _segs[_segs.Length - 1][2] -= (_baseDirVec + _stalkDirVec) * 2f;
            _segs[_segs.Length - 1][2] -= (_segs[_segs.Length - 1][0] - _fruitPos) / 30f;
        }

        // Copies are taken before any constraint or velocity moves the points, so DrawSprites can
        // interpolate from the start of the tick.
        for (var i = 0; i < _segs.Length; i++)
            _segs[i][1] = _segs[i][0];

        ConnectSegments(true);
        ConnectSegments(false);

        var sinAxis = RWCustom.Custom.PerpendicularVector(_baseDirVec) * _sinSide;

        for (var i = 0; i < _segs.Length; i++)
        {
            var segment = _segs[i];
            var t = i / (_segs.Length - 1f);
            // The coil is stronger at the base than at the tip. With _coil = 0.5, localCoil is
            // about 0.71 at t = 0 and about 0.09 at t = 1.
            var localCoil = Mathf.Pow(_coil, Mathf.Lerp(0.5f, 3.5f, t));

            segment[0] += segment[2];
            segment[2] *= 0.94f;
            // The lift is (1 - sin(πt))³, which is 1 at both ends and 0 in the middle. It weakens
            // as the stalk coils.
            segment[2].y += 3.6f
                            * Mathf.Pow(
                                Mathf.Clamp(
                                    1f - Mathf.Sin(t * Mathf.PI),
                                    0f,
                                    1f),
                                3f)
                            * (1f - localCoil);
            // This pushes points away from the anchor when localCoil is below about 0.42, and
            // pulls them toward it when coiling is stronger. The effect grows toward the tip.
            segment[2] += RWCustom.Custom.DirVec(segment[0], _stuckPos)
                          * Mathf.Lerp(-0.5f, 0.7f, localCoil)
                          * t;
            // A sideways wave along the perpendicular axis. Its sin(√t·π) envelope keeps both ends
            // still.
            segment[2] += Mathf.Sin(t * Mathf.PI
                                     * Mathf.Lerp(1.25f, 0.75f, localCoil)
                                     * _sinCycles)
                          * sinAxis
                          * Mathf.Lerp(3f, 5f, localCoil)
                          * Mathf.Sin(Mathf.Pow(t, 0.5f) * Mathf.PI);
            // Only the top quarter of the stalk is pushed back against the base-to-fruit
            // direction, up to 1.5 at the tip.
            segment[2] -= _baseDirVec
                          * Mathf.Pow(Mathf.InverseLerp(0.75f, 1f, t), 0.5f)
                          * 1.5f;
            // Points within a quarter of the stalk length above the anchor get up to 5 of lift, at
            // full strength at the anchor's height. This keeps the stalk from lying along the
            // ground.
            segment[2].y += Mathf.InverseLerp(
                                _stuckPos.y + (_stalkLength / 4f),
                                _stuckPos.y,
                                segment[0].y)
                            * 5f;

            if (i <= 1)
                continue;

            // Pushing point i and point i-2 apart by equal amounts resists sharp folds at i-1,
            // giving the stalk stiffness.
            var dir = RWCustom.Custom.DirVec(
                segment[0],
                _segs[i - 2][0]);

            segment[2] -= dir * 0.6f;
            _segs[i - 2][2] += dir * 0.6f;
        }

        // The tick step is 1 / lerp(length, 40, 0.75). For a 250-long stalk that is 1 / 92.5 ≈
        // 0.011 per tick, so longer stalks coil more slowly.
        _coil = RWCustom.Custom.LerpAndTick(
            _coil,
            Mathf.Lerp(
                _coilGoal,
                0.5f + (0.5f * Mathf.Sin(_coilSin)),
                RWCustom.Custom.SCurve(_coilSinMode, 0.2f)),
            0.06f,
            1f / Mathf.Lerp(_stalkLength, 40f, 0.75f));
        _coilSin += Mathf.Lerp(0.007f, 0.013f, _coilSinSpeed);
        _coilGoal = RWCustom.Custom.LerpAndTick(_coilGoal, _coilGoalGoal, 0.001f, 0.008333334f);
        _coilSinMode = RWCustom.Custom.LerpAndTick(
            _coilSinMode,
            _coilSinModeGoal,
            0.001f,
            0.0013888889f);

        // Each of the three goals is re-rolled with a chance of about 1 in 300 per tick. Without a
        // crystal they are forced to full coil with no oscillation, so the empty stalk settles
        // into a curl.
        if (UnityEngine.Random.value < 0.0033333334f)
            _coilGoalGoal = _pureCrystal == null ? 1f : UnityEngine.Random.value;

        if (UnityEngine.Random.value < 0.0033333334f)
            _coilSinSpeed = _pureCrystal == null ? 0f : UnityEngine.Random.value;

        if (UnityEngine.Random.value < 0.0033333334f)
            _coilSinModeGoal = _pureCrystal == null ? 0f : UnityEngine.Random.value;

        // The constraints run again in reverse order after the points have moved, so the final
        // positions respect the link lengths from both ends.
        ConnectSegments(false);
        ConnectSegments(true);

        if (_pureCrystal == null)
            return;

        _pureCrystal.setRotation = RWCustom.Custom.DirVec(
            _segs[_segs.Length - 1][0],
            _pureCrystal.firstChunk.pos);

        // The crystal stays attached only if all of these hold: it is within 1.4 × length + 10 of
        // the anchor (360 for a 250-long stalk), not grabbed, not slated for deletion, in this
        // room, and visible from just above the anchor. Failing any one consumes it and detaches
        // it for good.
        if (RWCustom.Custom.DistLess(
                _pureCrystal.firstChunk.pos,
                _stuckPos,
                _stalkLength * 1.4f + 10f)
            && _pureCrystal.grabbedBy.Count <= 0
            && !_pureCrystal.slatedForDeletetion
            && _pureCrystal.room == room
            && room.VisualContact(
                _stuckPos + new Vector2(0f, 10f),
                _pureCrystal.firstChunk.pos))
            return;

        _pureCrystal.AbstractCrystal.Consume();
        _pureCrystal = null;
    }

    /// <summary>
    /// Relaxes link lengths in one pass. true walks from the base to the tip, false from the tip to
    /// the base. Each correction moves both the position and the velocity, so the change carries
    /// into the next integration step.
    /// </summary>
    private void ConnectSegments(bool dir)
    {
        var i = dir ? 0 : _segs.Length - 1;
        var done = false;

        while (!done)
        {
            var segment = _segs[i];

            if (i == 0)
            {
                // The anchor cannot move, so segment 0 takes the whole correction when it is
                // farther than _connRad from the anchor.
                if (!RWCustom.Custom.DistLess(segment[0], _stuckPos, _connRad))
                {
                    var diff = RWCustom.Custom.DirVec(segment[0], _stuckPos)
                               * (Vector2.Distance(segment[0], _stuckPos) - _connRad);
                    segment[0] += diff;
                    segment[2] += diff;
                }
            }
            else
            {
                // Inner links only pull when stretched beyond _connRad, and each side takes half
                // the excess. Links closer than _connRad are left alone.
                if (!RWCustom.Custom.DistLess(segment[0], _segs[i - 1][0], _connRad))
                {
                    var diff = RWCustom.Custom.DirVec(
                        segment[0],
                        _segs[i - 1][0])
                               * (Vector2.Distance(segment[0], _segs[i - 1][0]) - _connRad);
                    segment[0] += diff * 0.5f;
                    segment[2] += diff * 0.5f;
                    _segs[i - 1][0] -= diff * 0.5f;
                    _segs[i - 1][2] -= diff * 0.5f;
                }

                // The tip is held exactly 12 from the crystal in both directions, so it also
                // pushes when too close. The tip moves 65% of the error. The crystal takes 35%
                // through its velocity only, never its position.
                if (i == _segs.Length - 1 && _pureCrystal != null)
                {
                    var diffP = RWCustom.Custom.DirVec(
                        segment[0],
                        _pureCrystal.firstChunk.pos)
                                * (Vector2.Distance(
                                              segment[0],
                                              _pureCrystal.firstChunk.pos)
                                          - 12f);
                    segment[0] += diffP * 0.65f;
                    segment[2] += diffP * 0.65f;
                    _pureCrystal.firstChunk.vel -= diffP * 0.35f;
                }
            }

            i += dir ? 1 : -1;

            if (dir && i >= _segs.Length)
                done = true;
            else if (!dir && i < 0)
                done = true;
        }
    }

    void IDrawable.InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam)
    {
        // Sprite 0 is the stalk mesh with four vertices per segment, matching the i * 4 indexing
        // in DrawSprites. Sprites 1 onward are one per thread, in the same order as _stickies.
        sLeaser.sprites = new FSprite[1 + _stickies.Length];
        sLeaser.sprites[0] = TriangleMesh.MakeLongMesh(_segs.Length, false, true);

        for (var i = 0; i < _stickies.Length; i++)
        {
            // anchorY 0 lets each one-pixel sprite grow from its start point when scaleY is set to
            // the thread length.
            sLeaser.sprites[i + 1] = new FSprite("pixel", true)
                                     {
                                         anchorY = 0f
                                     };
        }

        AddToContainer(sLeaser, rCam, null);
    }

    void IDrawable.DrawSprites(
        RoomCamera.SpriteLeaser sLeaser,
        RoomCamera rCam,
        float timeStacker,
        Vector2 camPos)
    {
        // Each segment draws a quad from the previous point and width to its own, starting at the
        // anchor with width 1.5.
        var prevPos = _stuckPos;
        var prevW = 1.5f;

        for (var i = 0; i < _segs.Length; i++)
        {
            var t = i / (_segs.Length - 1f);
            // The width blends from a wide base (4 at i ≤ 1, narrowing to 1 by i = 5) toward the
            // average of length/40 and 3 in the middle, then returns to the base term at the tip,
            // where the sine reaches 0.
            var segmentWidth = Mathf.Lerp(
                                   RWCustom.Custom.LerpMap(i, 1f, 5f, 4f, 1f),
                                   Mathf.Lerp(_stalkLength / 40f, 3f, 0.5f),
                                   Mathf.Sin(Mathf.Pow(t, Mathf.Lerp(3f / _segs.Length, 0.125f, 0.5f)) * Mathf.PI));
            var pos = Vector2.Lerp(
                _segs[i][1],
                _segs[i][0],
                timeStacker);

            if (i == _segs.Length - 1 && _pureCrystal != null)
            {
                // The tip is drawn 6 units back from the crystal along its rotation, so it tucks
                // into the fruit.
                pos = Vector2.Lerp(
                          _pureCrystal.firstChunk.lastPos,
                          _pureCrystal.firstChunk.pos,
                          timeStacker)
                      - (_pureCrystal.GetRotat(timeStacker) * 6f);
            }

            // The normal is taken before the position is snapped to pixel centres, so rounding
            // does not tilt the quad edges.
            var normal = RWCustom.Custom.PerpendicularVector(
                             (prevPos - pos).normalized);
            pos = new Vector2(
                Mathf.Floor(pos.x) + 0.5f,
                Mathf.Floor(pos.y) + 0.5f);

            var mesh = (TriangleMesh)sLeaser.sprites[0];
            mesh.MoveVertice(
                i * 4,
                prevPos - (normal * prevW) - camPos);
            mesh.MoveVertice(
                i * 4 + 1,
                prevPos + (normal * prevW) - camPos);
            mesh.MoveVertice(
                i * 4 + 2,
                pos - (normal * segmentWidth) - camPos);
            mesh.MoveVertice(
                i * 4 + 3,
                pos + (normal * segmentWidth) - camPos);

            prevPos = pos;
            prevW = segmentWidth;
        }

        for (var i = 0; i < _stickies.Length; i++)
        {
            var start = OnStalkPos(_stickies[i][0], timeStacker);
            // A -1 y value marks a thread whose far end lies on the stalk. Any other value is a
            // fixed ground point.
            var end = _stickies[i][2] <= -1f
                          ? OnStalkPos(_stickies[i][1], timeStacker)
                          : new Vector2(_stickies[i][1], _stickies[i][2]);

            var spr = sLeaser.sprites[i + 1];
            spr.x = start.x - camPos.x;
            spr.y = start.y - camPos.y;
            spr.scaleY = Vector2.Distance(start, end);
            spr.rotation = RWCustom.Custom.AimFromOneVectorToAnother(
                start,
                end);
        }

        // Sprites are removed once the stalk is slated for deletion or the camera shows a
        // different room.
        if (!slatedForDeletetion && room == rCam.room)
            return;

        sLeaser.CleanSpritesAndRemove();
    }

    /// <summary>
    /// Maps a 0–1 fraction to the interpolated stalk position. With 31 segments, f = 0.5 gives
    /// index 15 blended toward 16 by 0. At f = 1 both indices clamp to 30, and Unity's InverseLerp
    /// returns 0 when its ends are equal.
    /// </summary>
    private Vector2 OnStalkPos(float f, float timeStacker)
    {
        f *= _segs.Length - 1;
        var index = OnStalkIndex(f);
        var nextIndex = RWCustom.Custom.IntClamp(index + 1, 0, _segs.Length - 1);

        return Vector2.Lerp(
            Vector2.Lerp(
                _segs[index][1],
                _segs[index][0],
                timeStacker),
            Vector2.Lerp(
                _segs[nextIndex][1],
                _segs[nextIndex][0],
                timeStacker),
            Mathf.InverseLerp(index, nextIndex, f));
    }

    private int OnStalkIndex(float f)
    {
        return RWCustom.Custom.IntClamp(
            Mathf.FloorToInt(f),
            0,
            _segs.Length - 1);
    }

    void IDrawable.ApplyPalette(
        RoomCamera.SpriteLeaser sLeaser,
        RoomCamera rCam,
        RoomPalette palette)
    {
        // Every sprite, the mesh and all threads, uses the palette's black.
        for (var i = 0; i < sLeaser.sprites.Length; i++)
            sLeaser.sprites[i].color = palette.blackColor;
    }

    public void AddToContainer(
        RoomCamera.SpriteLeaser sLeaser,
        RoomCamera rCam,
        FContainer newContatiner)
    {
        // The container argument is ignored. Sprites always go into the "Background" layer.
        foreach (var spr in sLeaser.sprites)
        {
            spr.RemoveFromContainer();
            rCam.ReturnFContainer("Background").AddChild(spr);
        }
    }
}
