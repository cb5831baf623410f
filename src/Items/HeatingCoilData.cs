/*
 * Persisted settings of a heating coil, adding the invert flag and the dev panel's position to the
 * grid rect data as one tilde-separated string. FromString reads handle x, handle y, invert ("1"
 * means true), panel x and panel y in that order. Any later fields are kept as unrecognized
 * attributes so that ToString writes them back.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;

namespace ShroudedAssembly.Items;

internal sealed class HeatingCoilData : PlacedObject.GridRectObjectData
{
    internal Vector2 _panelPos;
    internal bool _invert;

    public HeatingCoilData(PlacedObject owner) : base(owner)
    {
    }

    public override void FromString(string s)
    {
        var split = Regex.Split(s, "~");
        // With fewer than five fields nothing is read, and every value stays as it was.
        if (split.Length >= 5)
        {
            // Invariant culture keeps '.' as the decimal separator whatever the system locale. A
            // field that fails to parse leaves 0.
            _ = float.TryParse(split[0], NumberStyles.Any, CultureInfo.InvariantCulture, out handlePos.x);
            _ = float.TryParse(split[1], NumberStyles.Any, CultureInfo.InvariantCulture, out handlePos.y);
            _invert = split[2] == "1";
            _ = float.TryParse(split[3], NumberStyles.Any, CultureInfo.InvariantCulture, out _panelPos.x);
            _ = float.TryParse(split[4], NumberStyles.Any, CultureInfo.InvariantCulture, out _panelPos.y);
            unrecognizedAttributes = SaveUtils.PopulateUnrecognizedStringAttrs(split, 5);
        }
    }

    public override string ToString()
    {
        return SaveUtils.AppendUnrecognizedStringAttrs(
            FormattableString.Invariant($"{BaseSaveString()}~{(_invert ? 1 : 0)}~{_panelPos.x}~{_panelPos.y}"), "~", unrecognizedAttributes);
    }
}
