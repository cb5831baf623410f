/*
 * Drives the power of nearby heating coils from a waveform. Each update collects the HeatingCoil
 * objects whose placed position lies within Radius of this controller and samples the selected
 * wave once. It writes that sample into every such coil's _power, along with an _alphaStep suited
 * to the wave's sharpness. The wave's clock advances only on updates where at least one coil is in
 * range.
 */
using System.Linq;
using System.Runtime.CompilerServices;
using RWCustom;
using UnityEngine;

namespace ShroudedAssembly.Items;

public sealed class HeatingCoilController : UpdatableAndDeletable
{
    public enum WaveType
    {
        Square,
        Sinusoid,
        PerlinWind,
        SmoothSquare
    }

    private float _currentTick;
    private float _tick;

    private HCCData Data
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get => _pObj.data as HCCData;
    }

    private WaveType Wave
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get => Data._waveType;
    }

    private int Frequency
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get => Data._frequency;
    }

    private float Radius
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get => Data.Rad;
    }

    private readonly PlacedObject _pObj;

    public HeatingCoilController(PlacedObject pObj, Room room)
    {
        _pObj = pObj;
        this.room = room;
    }

    public override void Update(bool eu)
    {
        base.Update(eu);
        if (room is null || _pObj?.data is not { } data) return;

        var coilsInRange =
            room.updateList.Where(
                u => u is HeatingCoil k && k._pObj is { } p && Custom.DistLess(p.pos, _pObj.pos, Radius)).ToArray();

        if (coilsInRange.Length is 0) return;

        // -1 marks "not yet sampled". Samples always fall between 0 and 1, so the marker cannot
        // collide with one, and the wave is evaluated once per update however many coils share it.
        _currentTick = -1f;

        for (var i = 0; i < coilsInRange.Length; i++)
        {
            if (coilsInRange[i] is not HeatingCoil coil) continue;

            if (_currentTick == -1f) _currentTick = EvaluateCurrentTick(Wave);

            coil._power = _currentTick;
            // Sharper waves get larger alpha steps so the glow keeps pace: Square snaps in one
            // frame, while SmoothSquare fades over ten.
            coil._alphaStep = Wave switch
            {
                WaveType.Square => 1f,
                WaveType.SmoothSquare => 0.1f,
                WaveType.PerlinWind => 0.25f,
                _ => 0.05f
            };
        }
    }

    private float EvaluateCurrentTick(WaveType evaluationFunction)
    {
        // Post-increment means this call uses the old value, so the first sample is taken at time
        // 0.
        var time = _tick++;
        var frequency = Frequency / 40f;
        float currentTick = 0f;
        switch (evaluationFunction)
        {
            case WaveType.Square or WaveType.Sinusoid:
            {
                // Period is 1600 / Frequency ticks, e.g. 40 gives 40 ticks. Square differs from
                // Sinusoid only through the 0.5 on/off threshold and the faster _alphaStep.
                var sinusoid = time / 40 * 2 * Mathf.PI * frequency;
                currentTick = Mathf.InverseLerp(-1, 1, Mathf.Sin(sinusoid));
                break;
            }
            case WaveType.PerlinWind:
            {
                // Walks a unit circle through Perlin noise, so the output loops with a period of
                // 40 / Frequency ticks.
                var modifiedSinusoid = frequency * 2 * Mathf.PI * time;
                currentTick =
                    Mathf.Clamp01(
                        Mathf.PerlinNoise(Mathf.Cos(modifiedSinusoid), Mathf.Sin(modifiedSinusoid)));
                break;
            }
            case WaveType.SmoothSquare:
            {
                //https://en.wikipedia.org/wiki/Square_wave
                var sinusoid = Mathf.Atan(Mathf.Sin(Mathf.PI * frequency * time / 40f) / 0.4f);
                // atan(1 / 0.4) is about 1.19029, the largest value the flattened sine can reach,
                // so this maps the output onto 0 to 1. The period is 3200 / Frequency ticks, twice
                // that of Sinusoid.
                currentTick = Mathf.InverseLerp(-1.19029f, 1.19029f, sinusoid);
                break;
            }
        }

        return currentTick;
    }
}
