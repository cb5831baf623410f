/*
 * Saves and loads the upstream water settings as one '~'-separated string: handle x, handle y,
 * force, panel x, panel y, then any unrecognized attributes. Invariant culture keeps decimal
 * separators the same on every locale.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;

namespace ShroudedAssembly.Items;

internal sealed class UpstreamWaterData : PlacedObject.GridRectObjectData
{
	internal Vector2 _panelPos;
	internal float _force = 0.5f;

	public UpstreamWaterData(PlacedObject owner) : base(owner)
	{
	}
	public override void FromString(string s)
	{
		var fields = Regex.Split(s, "~");
		// A field that fails to parse leaves 0 in its target, because TryParse writes 0 on
		// failure.
		float.TryParse(fields[0], NumberStyles.Any, CultureInfo.InvariantCulture, out handlePos.x);
		float.TryParse(fields[1], NumberStyles.Any, CultureInfo.InvariantCulture, out handlePos.y);
		float.TryParse(fields[2], NumberStyles.Any, CultureInfo.InvariantCulture, out _force);
		float.TryParse(fields[3], NumberStyles.Any, CultureInfo.InvariantCulture, out _panelPos.x);
		float.TryParse(fields[4], NumberStyles.Any, CultureInfo.InvariantCulture, out _panelPos.y);
		unrecognizedAttributes = SaveUtils.PopulateUnrecognizedStringAttrs(fields, 5);
	}

	public override string ToString()
	{
		// BaseSaveString supplies the two leading fields that FromString reads as the handle
		// position, so the field order matches on reload.
		return SaveUtils.AppendUnrecognizedStringAttrs(string.Format(CultureInfo.InvariantCulture, "{0}~{1}~{2}~{3}", BaseSaveString(), _force, _panelPos.x, _panelPos.y), "~", unrecognizedAttributes);
	}
}
