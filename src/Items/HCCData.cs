/*
 * Stores the settings of a heating coil controller placed in a room and turns them to and from a
 * "~"-separated save string. FromString and ToString keep the same field order: handle x and y,
 * wave type, frequency, panel x and y, then any extra fields kept as they were.
 */
using RWCustom;
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;
using static PlacedObject;

namespace ShroudedAssembly.Items
{
    internal sealed class HCCData : ResizableObjectData
    {
        internal HeatingCoilController.WaveType _waveType;
        internal int _frequency = 1;
        internal Vector2 _panelPos;

        public HCCData(PlacedObject owner) : base(owner)
        {
        }

        public override void FromString(string s)
        {
            // There must be at least six fields, because indexes 0 to 5 are read without a length
            // check. Numbers use the invariant culture so that saves read the same under every
            // locale.
            string[] vals = Regex.Split(s, "~");
            float.TryParse(vals[0], NumberStyles.Any, CultureInfo.InvariantCulture, out handlePos.x);
            float.TryParse(vals[1], NumberStyles.Any, CultureInfo.InvariantCulture, out handlePos.y);
            Enum.TryParse(vals[2], out _waveType);
            // When a parse fails, TryParse writes the type's default into the field. A bad
            // frequency therefore becomes 0, not the initial 1.
            int.TryParse(vals[3], NumberStyles.Any, CultureInfo.InvariantCulture, out _frequency);
            float.TryParse(vals[4], NumberStyles.Any, CultureInfo.InvariantCulture, out _panelPos.x);
            float.TryParse(vals[5], NumberStyles.Any, CultureInfo.InvariantCulture, out _panelPos.y);
            unrecognizedAttributes = SaveUtils.PopulateUnrecognizedStringAttrs(vals, 6);
        }

        public override string ToString()
        {
            // FromString reads the handle from the first two fields, so the base save string has
            // to fill exactly those two for the wave type to land at index 2.
            return SaveUtils.AppendUnrecognizedStringAttrs(string.Format(CultureInfo.InvariantCulture,
                "{0}~{1}~{2}~{3}~{4}",
                BaseSaveString(),
                _waveType,
                _frequency,
                _panelPos.x,
                _panelPos.y),
                "~",
                unrecognizedAttributes);
        }
    }
}
