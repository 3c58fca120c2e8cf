/*
 * List and string helpers that take ranges as start and count or as start and exclusive end.
 */
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Util
{
    internal static class CompatibilityExtensions
    {
        /// <summary>
        /// Example: with [a,b,c,d], Splice(1,2,x) returns [b,c] and leaves [a,x,d].
        /// </summary>
        public static List<T> Splice<T>(this List<T> input, int start, int count, params T[] objects)
        {
            var result = input.GetRange(start, count);
            input.RemoveRange(start, count);
            input.InsertRange(start, objects);
            return result;
        }
        /// <summary>
        /// end is exclusive: "robot".JavaSubstring(1,3) gives "ob".
        /// </summary>
        public static string JavaSubstring(this string s, int begin, int end)
        {
            return s.Substring(begin, end - begin);
        }

    }
}
