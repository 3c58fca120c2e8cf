using System;
using System.Configuration;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using DRAVEVIO.Robotics.Paint.RobView.WebServices;
using Xunit;

namespace MainProgram.Tests
{
    /// <summary>
    /// The home page's update check against a stand-in version service on 127.0.0.1.
    /// </summary>
    public class VersionCheckTests
    {
        private const string UrlSetting = "DRAVEVIO_Robotics_Paint_RobView_WebServices_RobViewComVersion_RobViewService";

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static void PointServiceAt(string url)
        {
            var settings = (ApplicationSettingsBase)typeof(RobViewVersionChecker).Assembly
                .GetType("DRAVEVIO.Robotics.Paint.RobView.WebServices.Properties.Settings")
                .GetProperty("Default").GetValue(null);
            settings[UrlSetting] = url;
        }

        // Home page job: the latest version the service names ("v5.2.1_b") becomes 5.2.1.0, and an
        // unreachable service gives no version instead of an error.
        [Fact]
        public void UpdateCheckReadsTheLatestVersionFromTheService()
        {
            int port = FreePort();
            string answer = "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>" +
                            "<GetLatestVersionResponse xmlns=\"http://tempuri.org/\"><GetLatestVersionResult>v5.2.1_b</GetLatestVersionResult></GetLatestVersionResponse>" +
                            "</soap:Body></soap:Envelope>";
            string action = null;
            using (var server = new HttpListener())
            {
                server.Prefixes.Add("http://127.0.0.1:" + port + "/");
                server.Start();
                ThreadPool.QueueUserWorkItem(o =>
                {
                    HttpListenerContext context = server.GetContext();
                    action = context.Request.Headers["SOAPAction"];
                    byte[] body = Encoding.UTF8.GetBytes(answer);
                    context.Response.ContentType = "text/xml; charset=utf-8";
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                });

                PointServiceAt("http://127.0.0.1:" + port + "/RobViewService.asmx");
                Assert.Equal(new Version(5, 2, 1, 0), RobViewVersionChecker.Current.GetLatestRobViewVersion());
                Assert.Equal("\"http://tempuri.org/GetLatestVersion\"", action);
            }

            PointServiceAt("http://127.0.0.1:" + FreePort() + "/RobViewService.asmx");
            Assert.Null(RobViewVersionChecker.Current.GetLatestRobViewVersion());
            Assert.Equal("N/A", RobViewVersionChecker.Current.GetLatestAvailableVersionName());
        }
    }
}
