/*
 * Asks a node whether its safety or purge feature exists by sending one command with a byte
 * selector of 0 or 1, and maps the reply to Existing.
 */
using DRAVEVIO.Robotics.Paint.Logging;

namespace ici.ips
{
    public static class Safety
    {
        internal static Existing IsSafetyExisting(IciNode host)
        {
            return ToExisting(cmd.execute(host, 0x108, (byte)0));
        }
        internal static Existing IsPurgeExisting(IciNode host)
        {
            return ToExisting(cmd.execute(host, 0x108, (byte)1));
        }
        /// <summary>
        /// A null reply gives True, the exact text "false returned" gives False, and any other
        /// reply is logged and gives Unknown.
        /// </summary>
        private static Existing ToExisting(string result)
        {
            if (result == null)
                return Existing.True;
            if (result == "false returned")
                return Existing.False;

            Log.Msg(Log.Severity.Error, "Safety:  264.x : 'get .. existing' failed!");
            return Existing.Unknown;
        }

    }
}
