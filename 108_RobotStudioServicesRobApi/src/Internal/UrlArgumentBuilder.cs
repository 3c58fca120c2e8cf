/*
 * Builds query strings of key=value pairs joined by &, formatting each value with the invariant
 * culture and URL-encoding the value but not its key.
 */
namespace RobotStudio.Services.RobApi.Internal
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Globalization;
    using System.Net;

    internal class UrlArgumentBuilder
    {
        List<string> _args;

        public UrlArgumentBuilder()
        {
            _args = new List<string>();
        }

        public UrlArgumentBuilder Add(string key, string format, params object[] args)
        {
            // E.g. Add("a","{0}",1.5).Add("b","{0}","x y") gives a=1.5&b=x+y; returning this
            // allows chaining.
            _args.Add(key + "=" + WebUtility.UrlEncode(string.Format(CultureInfo.InvariantCulture, format, args)));
            return this;
        }

        public static string Encode(string key, string format, params object[] args)
        {
            return key + "=" + WebUtility.UrlEncode(string.Format(CultureInfo.InvariantCulture, format, args));
        }

        public override string ToString()
        {
            // With no Add calls this yields an empty string.
            return string.Join("&", _args);
        }
    }
}
