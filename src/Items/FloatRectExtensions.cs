using System.Runtime.CompilerServices;

namespace ShroudedAssembly.Items;

/// <summary>
/// Size and comparison helpers for the game's FloatRect, used by the heat area and its editor
/// view.
/// </summary>
internal static class FloatRectExtensions
{
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    internal static float Width(this FloatRect rect) => rect.right - rect.left;

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    internal static float Height(this FloatRect rect) => rect.top - rect.bottom;

    internal static bool EqualsFloatRect(this FloatRect rect, FloatRect other)
        => rect.left == other.left && rect.bottom == other.bottom && rect.right == other.right && rect.top == other.top;

    internal static bool InsideRect(this Vector2 point, FloatRect rect)
        => point.x >= rect.left && point.x <= rect.right && point.y >= rect.bottom && point.y <= rect.top;
}
