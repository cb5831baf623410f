/*
 * Placed-object data for a rectangle spanned by the owner's position and a handle offset that
 * defaults to (80, 80). It is saved as "x~y" with any trailing unknown fields kept and written
 * back.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;

namespace ShroudedAssembly.Items;

internal sealed class FloatRectData : PlacedObject.Data
{
    internal Vector2 _handlePos = new Vector2(80f, 80f);

    public FloatRectData(PlacedObject owner) : base(owner)
    {
    }

    /// <summary>
    /// Min and Max normalize the corners, so a negative handle still gives a valid rect. Example:
    /// owner at (100,100) with handle (-80,20) gives left 20, bottom 100, right 100, top 120.
    /// </summary>
    internal FloatRect Rect => new(Mathf.Min(owner.pos.x, owner.pos.x + _handlePos.x),
                                   Mathf.Min(owner.pos.y, owner.pos.y + _handlePos.y),
                                   Mathf.Max(owner.pos.x, owner.pos.x + _handlePos.x),
                                   Mathf.Max(owner.pos.y, owner.pos.y + _handlePos.y));

    public override void FromString(string s)
    {
        string[] fields = Regex.Split(s, "~");
        // If a field fails to parse, TryParse sets that component to 0.
        float.TryParse(fields[0], NumberStyles.Any, CultureInfo.InvariantCulture, out _handlePos.x);
        float.TryParse(fields[1], NumberStyles.Any, CultureInfo.InvariantCulture, out _handlePos.y);
        // Fields from index 2 on are kept, so ToString writes them back after the two handle
        // values.
        unrecognizedAttributes = SaveUtils.PopulateUnrecognizedStringAttrs(fields, 2);
    }

    public override string ToString()
    {
        return SaveUtils.AppendUnrecognizedStringAttrs(string.Format(CultureInfo.InvariantCulture, "{0}~{1}", _handlePos.x, _handlePos.y), "~", unrecognizedAttributes);
    }
}
