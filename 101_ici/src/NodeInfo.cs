namespace ici
{
    using System;

    public class NodeInfo
    {
        /// <summary>
        /// The node reports its execution time in seconds as a uint.
        /// </summary>
        public static TimeSpan GetUptime(IciNode node)
        {
            object reply = typeof(uint);
            util.ThrowIciRes(cmd.execute(node, (int)IciService.ICI_CMD_THIS_NODE, (byte)this_info.execution_time, ref reply));

            return TimeSpan.FromSeconds((uint)reply);
        }

        // Return true if startup is complete/incomplete, complete&success is valid only if return value is true
        // A return value of false indicates an connection error. Check node state!
        public static bool GetStartupComplete(IciNode node, out bool complete, out bool success)
        {
            object reply = typeof(int);
            complete = false; // Init value in case the call fils
            success = false;

            util.ThrowIciRes(cmd.execute(node, (int)IciService.ICI_CMD_THIS_NODE, (byte)this_info.startup_complete, ref reply));

            int retVal = Convert.ToInt32(reply);

            complete = (retVal & (int)this_info.MaskComplete) != 0;
            success = (retVal & (int)this_info.MaskSuccess) != 0;

            // -1 from the node marks a connection error. Check this before trusting complete or
            // success.
            return retVal != -1;
        }

        public static DateTime GetStartupTime(IciNode node)
        {
            // Uses local time, so the result depends on this machine's clock and not the node's.
            return DateTime.Now - GetUptime(node);
        }
    }
}
