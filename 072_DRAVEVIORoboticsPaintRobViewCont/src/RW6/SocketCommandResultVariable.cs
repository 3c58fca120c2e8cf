/*
 * A string-typed system variable named System.Controller.SocketCommandResult, the name under which
 * socket command outcomes are looked up and published.
 */
using DRAVEVIO.Robotics.Paint.RobView.Controller.IRC5.Server;

namespace DRAVEVIO.Robotics.Paint.RobView.Controller.IRC5.RW6
{
    internal class SocketCommandResultVariable:SystemVariable
    {
        internal SocketCommandResultVariable(RABServer server)
            : base(server, "System.Controller.SocketCommandResult")
        {
        }
        public override string Unit
        {
            get { return "string"; }
        }
    }
}
