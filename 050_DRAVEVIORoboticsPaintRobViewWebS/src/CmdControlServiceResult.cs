/*
 * Carries a numeric status and a text log back to the caller. SendOperation uses 0 for success and
 * negative values for failures.
 */
using System;

namespace DRAVEVIO.Robotics.Paint.RobView.WebServices
{
    public class CmdControlServiceResult
    {
        public CmdControlServiceResult()
        { }

        public CmdControlServiceResult(int result,string message)
        {
            Result = result;
            Message = message;
        }

        public int Result { get; set; }
        public String Message { get; set; }

    }
}
