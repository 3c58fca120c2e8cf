/*
 * Publishes a counter object through .NET Remoting. InitializeRemoting registers a TCP channel on
 * port 7070 and the Remote type as a singleton under the URI "Remote", so client calls to Test
 * reach one shared instance whose count starts at 100.
 */
#pragma warning disable 1591

using static DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Remote.Remote;
using System;
using System.Collections;
using System.Runtime.Serialization.Formatters;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.Remoting;

namespace DRAVEVIO.Robotics.Paint.RobView
{
    public class Remote : MarshalByRefObject, IRemote  
    {
        private int count;

        public Remote()
        {
            count = 100;
        }

        public int Test()
        {
            // Post-increment returns the old value, so the first call gives 100 and the next gives
            // 101.
            return count++;
        }

        public void InitializeRemoting()
        {
            IDictionary channelProperties = new Hashtable();
            channelProperties["port"] = 7070;
            // Limits the channel to connections from the local machine.
            channelProperties["rejectRemoteRequests"] = true;
            System.Runtime.Remoting.Channels.BinaryServerFormatterSinkProvider serverProvider = new System.Runtime.Remoting.Channels.BinaryServerFormatterSinkProvider();
            serverProvider.TypeFilterLevel = TypeFilterLevel.Low;
            System.Runtime.Remoting.Channels.Tcp.TcpChannel _tcpChannel = new System.Runtime.Remoting.Channels.Tcp.TcpChannel(channelProperties, null, serverProvider);
            System.Runtime.Remoting.Channels.ChannelServices.RegisterChannel(_tcpChannel, false);
            // In singleton mode one server instance holds count for all clients.
            RemotingConfiguration.RegisterWellKnownServiceType(Type.GetType("DRAVEVIO.Robotics.Paint.RobView.Remote"), "Remote", WellKnownObjectMode.Singleton);
        }

    }

}

#pragma warning restore 1591
