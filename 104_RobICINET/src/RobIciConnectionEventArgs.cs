/*
 * Reports which transport an event concerns and whether it was connected when the arguments were
 * built.
 */
using RobICI.NET.Transport;
using System;

namespace RobICI.NET
{
    public class RobIciConnectionEventArgs : EventArgs
    {
        public RobIciConnectionEventArgs(Connection connection, bool connected)
        {
            Connection = connection;
            Connected = connected;
        }

        public Connection Connection { get; private set; }
        public bool Connected { get; private set;}
    }
}
