/*
 * Extension that reports whether an abstract room's name starts with "FO".
 */
namespace ShroudedAssembly.Utils
{
    public static class MapUtils
    {
        public static bool IsFogGulch(this AbstractRoom room)
        {
            return room.name.StartsWith("FO");
        }
    }
}
