/*
 * Talks to a license distribution server through a lazily created distributor context. It reports
 * and changes the server address, probes whether the server port answers, and checks feature pools
 * out for offline use and back in. Checkout and Checkin keep the expiry time and the chosen pool
 * name in the RobotStudio options, so the expiry can be shown later and the same pool's features
 * can be reacquired on check-in. Both end by having LicenseValidator refresh floating licenses.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using DRAVEVIO.Robotics.RobotStudio;

using Slps.Distributor.Client.Context;
using System.Linq;
using Slps.Distributor.Client.Context.Checkout;
using System.Net.Sockets;
using System.Threading;
using System.Reflection;
using System.Configuration;
using System.Xml.Linq;
namespace RobotStudio.API.Internal
{
    public class Distributor
    {
        private IDistributorContext _ctx;
        /// <summary>
        /// Created on first access for the executing assembly, then reused by every checkout call
        /// on this instance.
        /// </summary>
        private IDistributorContext Context {
            get
            {
                if (_ctx == null)
                    _ctx = DistributorContext.Factory.CreateForProtectedAssembly(Assembly.GetExecutingAssembly());
                return _ctx;
            }
        }

        /// <summary>
        /// Returns the configured base URI, or an empty string when the key is absent.
        /// </summary>
        public string ServerUrl {
            get
            {
                return ConfigurationManager.AppSettings["Slps.Distributor.Service.BaseUri"] ?? string.Empty;
            }
            // Applies the address by running RobotStudio.Installer.exe SetServer from the 32-bit
            // bin folder and waiting for it to exit. When the exit code is non-zero, the tool's
            // log from a temp file becomes the exception message.
            set
            {
                var tempFile = Path.GetTempFileName();
                // Quotes are removed and trailing backslashes trimmed because the value is wrapped
                // in double quotes on the command line. A stray quote, or a backslash before the
                // closing quote, would change how that argument is parsed.
                var server = (value ?? string.Empty).Replace("\"", string.Empty).TrimEnd('\\');
                var startInfo = new ProcessStartInfo("RobotStudio.Installer.exe", "SetServer \"" + server + "\" -log \"" + tempFile + "\"");
                startInfo.WorkingDirectory = ApiConfiguration.Bin32Directory;
                var p = Process.Start(startInfo);
                p.WaitForExit();
                string msg = null;
                // Reading and deleting the log is best effort; if it fails, msg stays null and the
                // exit code is reported instead.
                try
                {
                    msg = File.ReadAllText(tempFile);
                    File.Delete(tempFile);
                }
                catch
                {
                }
                if (p.ExitCode != 0)
                {
                    throw new ApplicationException(msg ?? string.Format("SetServer returned {0}", p.ExitCode));
                }
            }
        }

        public string ServerName {
            get
            {
                var url = ServerUrl;
                if (url.StartsWith("http://"))
                    url = url.Substring(7);
                if (url.EndsWith(":8731"))
                    url = url.Substring(0, url.Length - 5);
                return url;
            }
        }

        /// <summary>
        /// Starts an asynchronous TCP connect to ServerName on port 8731 and races it against a
        /// task that sleeps for timeout milliseconds. Whichever finishes first sets the result,
        /// since TrySetResult ignores later calls. A failed connect reports false at once, and a
        /// server that does not answer in time also gives false.
        /// </summary>
        public Task<bool> GetConnectionState(int timeout)
        {
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
            var client = new TcpClient();
            client.BeginConnect(ServerName, 8731, (ar) =>
            {
                tcs.TrySetResult(client.Connected);
                if (client.Connected)
                    client.EndConnect(ar);
            }, null);
            Task.Factory.StartNew(() => { Thread.Sleep(timeout); tcs.TrySetResult(false); });

            return tcs.Task;
        }

        public bool IsCheckedout {
            get
            {
                return Context.Checkout.IsCheckedOutNow();
            }
        }

        /// <summary>
        /// When checked out, returns the stored expiry. Otherwise it estimates the expiry as now
        /// plus the longest checkout time of a pool that includes the Premium feature, or returns
        /// null when no such pool exists.
        /// </summary>
        public DateTime? GetCurrentExpirationDate()
        {
            if (IsCheckedout)
            {
                return GetCheckoutExpirationDate();
            }
            else
            {
                var t = GetAvailableCheckoutTime("Premium");
                if (t != null)
                {
                    // The addition throws if it would exceed DateTime.MaxValue; that case also
                    // yields null.
                    try
                    {
                        return DateTime.Now + t;
                    }
                    catch
                    {
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// The date when the checkout will expire or null if not checked out.
        /// </summary>
        public DateTime? GetCheckoutExpirationDate()
        {
            // The value was stored with DateTime.ToBinary in Checkout; anything other than a long,
            // including a missing key, gives null.
            var obj = Options.GetValue("RobotStudio", "License.CommuterExpires");
            if (obj is long expires)
            {
                return DateTime.FromBinary(expires);
            }
            return null;
        }

        /// <summary>
        /// The longest checkout time available for a pool with the required features, or null if there is none.
        /// </summary>
        public TimeSpan? GetAvailableCheckoutTime(params string[] requiredFeatures)
        {
            var pool = FindPool(requiredFeatures);

            if (pool == null)
                return null;
            return pool.AvailableTimeSpan;
        }

        public void Checkout(TimeSpan time, params string[] requiredFeatures)
        {
            // The expiry is computed before the request, and the options are written only after
            // AttemptCheckoutFromPool returns, so a throwing request leaves the stored state
            // unchanged.
            var dt = DateTime.Now + time;

            var pool = FindPool(requiredFeatures);
            if (pool == null)
                throw new ApplicationException(string.Format("No pool with checkout available for {0}!", string.Join(",", requiredFeatures)));

            this.Context.Checkout.AttemptCheckoutFromPool(pool.PoolId, time);

            // Sequence may match several pools, we need to remember the pool when checking back in, as multiple strings could otherwise match against different pools
            Options.SetValue("RobotStudio", "License.CommuterExpires", dt.ToBinary());
            // The pool name is a colon-separated feature list that Checkin splits to reacquire the
            // features.
            Options.SetValue("RobotStudio", "License.CommuterFeatures", pool.PoolId.Name);
            Options.Save();

            DRAVEVIO.Robotics.RobotStudio.LicenseValidator.UpdateFloatingLicenses();
        }

        /// <summary>
        /// The stored keys are removed and saved before CheckinPool is called, so they are cleared
        /// even if the check-in call throws. Afterwards, the features of the remembered pool, if
        /// any, are acquired again.
        /// </summary>
        public void Checkin()
        {
            Options.RemoveKey("RobotStudio", "License.CommuterExpires");
            var pool = Options.GetValue("RobotStudio", "License.CommuterFeatures") as string;
            Options.RemoveKey("RobotStudio", "License.CommuterFeatures");
            Options.Save();

            Context.Checkout.CheckinPool();

            if(pool != null)
            {
                var features = pool.Split(':');
                LicenseValidator.AcquireFeatures(features);
            }
            LicenseValidator.UpdateFloatingLicenses();
        }

        /// <summary>
        /// A pool matches when every required feature appears among the colon-separated parts of
        /// its name, so with no required features every pool matches. Of the matches, the one with
        /// the longest available time is returned. For "Premium", pools named "Premium:X" and
        /// "Premium" match, while "PremiumX" does not. Any exception while listing pools is
        /// swallowed and gives null, the same as no match.
        /// </summary>
        private PoolWithCheckoutAvailable FindPool(params string[] reqFeatures)
        {
            try
            {
                var found = Context.Checkout.ListPoolsWithCheckoutsAvailableNow().Where(pool =>
                    {
                        var features = pool.PoolId.Name.Split(':');
                        return reqFeatures.All(f => features.Contains(f));
                    }).OrderByDescending(pool => pool.AvailableTimeSpan).FirstOrDefault();

                return found;
            }
            catch
            {
            }
            return null;
        }

        private void GetDistributorLicenses()
        {
            Task.Run(() =>
            {
                try
                {
                    string html;
                    // Fetch the xhtml page
                    using (var wc = new WebClient())
                        html = wc.DownloadString(string.Format("http://{0}:2468/Web/Product/For/RobotStudio/5.x", ServerName));

                    var lastdiv = html.LastIndexOf("</div>");
                    html = html.Substring(0, lastdiv) + html.Substring(lastdiv + 6);

                    var ns = (XNamespace)"http://www.w3.org/1999/xhtml";

                    // Load it as xml
                    var doc = XDocument.Parse(html);
                    var licensediv = doc.Root.Element(ns + "body").Element(ns + "div").Elements(ns + "div").FirstOrDefault(e => e.Attribute("id") != null && e.Attribute("id").Value == "expander_licensediv");

                    var licensetable = licensediv.Element(ns + "table");

                    var rows = licensetable.Elements(ns + "tr").ToArray();
                    for (int i = 0; i < rows.Count(); i += 2)
                    {
                        var row = rows[i];
                        var cells = row.Elements(ns + "td").Select(e => e.Value.Trim('\n', ' ')).ToArray();


                        DateTime expiration;
                        DateTime.TryParse(cells[2], out expiration);

                        var type = cells[3];
                        var usecount = cells[4];

                        var openrow = rows[i + 1];
                        var innertable = openrow.Element(ns + "td").Element(ns + "table");

                        var usage = innertable.Elements(ns + "tr").Select(r => r.Element(ns + "td").Value.Trim('\n', ' ')).ToArray();


                    }

                }
                catch
                {
                }
            });
        }

    }
}
