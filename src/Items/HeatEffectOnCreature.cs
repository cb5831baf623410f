/*
 * Accumulates heat for one creature. Per-update changes are buffered, and once the buffer holds
 * _updateCap entries only the largest is added to _heatPercent and the buffer is cleared. With
 * roughly one entry per coil per tick, a single heating coil outweighs the decrements from the
 * others. The constructor counts as the first increment.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Menu;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace ShroudedAssembly.Items;

public sealed class HeatEffectOnCreature
{
    private readonly List<float> _updates = [];
    private readonly int _updateCap;
    private readonly bool _hardMode;

    internal float _heatPercent;
    private const float K_INCREMENT_VALUE = 0.025f;
    private const float K_HARD_MODE_INCREMENT_VALUE = 0.033f;
    private const float K_DECREMENT_VALUE = 0.01f;

    public HeatEffectOnCreature(int updateCap, bool hardMode = false)
    {
        _updateCap = updateCap;
        _hardMode = hardMode;
        AddIncrementUpdate();
    }

    private void AddUpdate(float updateValue)
    {
        _updates.Add(updateValue);
        if (_updates.Count < _updateCap) return;
        // The list is never empty here because an entry was just added. With a cap of 0 or 1,
        // every update applies at once.
        _heatPercent += _updates.Max();
        _updates.Clear();
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    internal void AddIncrementUpdate() => AddUpdate(_hardMode ? K_HARD_MODE_INCREMENT_VALUE : K_INCREMENT_VALUE);

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    internal void AddDecrementUpdate() => AddUpdate(-K_DECREMENT_VALUE);
}
