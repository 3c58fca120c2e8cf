using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using DRAVEVIO.Robotics.Paint.RobView.Communication.RobICI;
using RobICI.NET.Transport;
using Xunit;

namespace Communication.Tests
{
    /// <summary>The RobICI node stand-in started on its own, as the README starts it.</summary>
    public class RobIciNodeMainTests
    {
        [Fact]
        public void RobIciServerScan_FindsANodeStartedInTheBackground()
        {
            UdpConnection.EnableInterface(IPAddress.Loopback);
            var start = new ProcessStartInfo("mono", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RobIciNode.exe"))
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            using (Process node = Process.Start(start))
            {
                // In the background there is no console input.
                node.StandardInput.Close();
                try
                {
                    Wait.Until(() => new RobIciServerScan().Scan(IPAddress.Loopback).Any(s => s.HostMachine == "127.0.0.1"));
                    Assert.False(node.HasExited);
                }
                finally
                {
                    if (!node.HasExited) node.Kill();
                    node.WaitForExit(5000);
                }
            }
        }
    }
}
