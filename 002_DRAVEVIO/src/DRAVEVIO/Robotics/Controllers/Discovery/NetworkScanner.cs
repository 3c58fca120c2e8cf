/*
 * Finds controllers on the network by asking a shared internal scanner for its current list and
 * copying that list into a per-object collection on each Scan. GetControllers filters that
 * snapshot into real and virtual controllers. Find and TryFind repeat the scan, with an optional
 * delay between attempts, until a controller with the wanted system id appears. LocalVCFilter is a
 * lazy filter over any sequence that drops virtual controllers lacking a base directory.
 */
namespace DRAVEVIO.Robotics.Controllers.Discovery
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Net;
    using System.Net.Sockets;
    using DRAVEVIO.Robotics.Controllers.Internal;
    using System.Globalization;
    using DRAVEVIO.Robotics.Controllers.Properties;
    using System.Threading.Tasks;

    /// <summary>
    /// Filters while enumerating, not at construction, so the wrapped collection is read as each
    /// enumerator advances.
    /// </summary>
    internal class LocalVCFilter : IEnumerable, IEnumerable<ControllerInfo>
    {
        private IEnumerable _col;

        public LocalVCFilter(IEnumerable collection)
        {
            this._col = collection;
        }

        public IEnumerator GetEnumerator()
        {
            return new Enumerator(this._col.GetEnumerator());
        }

        IEnumerator<ControllerInfo> IEnumerable<ControllerInfo>.GetEnumerator()
        {
            return new Enumerator(this._col.GetEnumerator());
        }

        private class Enumerator : IEnumerator, IEnumerator<ControllerInfo>
        {
            private IEnumerator _enum;
            private object _current;

            public Enumerator(IEnumerator @enum)
            {
                this._enum = @enum;
            }

            public void Reset()
            {
                this._enum.Reset();
            }

            public object Current
            {
                get
                {
                    return this._current;
                }
            }

            ControllerInfo IEnumerator<ControllerInfo>.Current
            {
                get
                {
                    return (ControllerInfo)this._current;
                }
            }

            public void Dispose()
            {
            }

            /// <summary>
            /// Skips items that are not ControllerInfo, and virtual controllers whose BaseDirectory
            /// is null; real controllers always pass. Current is null before the first successful
            /// call and keeps the last accepted item once MoveNext returns false.
            /// </summary>
            public bool MoveNext()
            {
                while (this._enum.MoveNext())
                {
                    ControllerInfo info = this._enum.Current as ControllerInfo;
                    if (info != null)
                    {
                        if (!info.IsVirtual || info.BaseDirectory != null)
                        {
                            this._current = info;
                            return true;
                        }
                    }
                }
                return false;
            }
        }
    }

    public sealed class NetworkScanner
    {
        private ControllerInfoCollection _controllers = new ControllerInfoCollection();

        /// <summary>
        /// Runs once per application domain, before the first instance is created or any static
        /// member is used, so the desktop layer and debug support are initialised before any scan.
        /// </summary>
        static NetworkScanner()
        {
            RobotStudio.Services.RobApi.Desktop.RobApiDesktopInit.Initialize();
            CapiDebug.Init();
        }

        public NetworkScanner()
        {
        }

        public static void AddRemoteController(IPAddress address)
        {
            if (address != null)
            {
                NetworkScannerInternal.Instance.AddRemoteController(address);
            }
            else
            {
                throw new ArgumentNullException("address");
            }
        }

        /// <summary>
        /// IPAddress.Parse throws FormatException for text that is not a valid IP address.
        /// </summary>
        public static void AddRemoteController(string address)
        {
            if (address != null)
            {
                AddRemoteController(IPAddress.Parse(address));
            }
            else
            {
                throw new ArgumentNullException("address");
            }
        }

        public ControllerInfo Find(Guid systemId)
        {
            return Find(systemId, 0, 0);
        }

        /// <summary>
        /// The int cast cuts the TimeSpan to whole milliseconds; for example, 1.5 seconds becomes
        /// 1500.
        /// </summary>
        public ControllerInfo Find(Guid systemId, TimeSpan waitTime, int retries)
        {
            return Find(systemId, (int)waitTime.TotalMilliseconds, retries);
        }

        /// <summary>
        /// Blocks the caller until the async search completes. Unlike TryFind, a miss throws
        /// ControllerNotFoundException with the system id formatted into the message.
        /// </summary>
        public ControllerInfo Find(Guid systemId, int waitTime, int retries)
        {
            if (waitTime >= 0 && retries >= 0)
            {
                var info = FindInternal(systemId, waitTime, retries).Result;
                if (info != null)
                {
                    return info;
                }
                else
                {
                    string tmp = Resources.UnableToFindController;
                    throw new ControllerNotFoundException(string.Format(CultureInfo.InvariantCulture, tmp, systemId.ToString()));
                }
            }
            throw new ArgumentOutOfRangeException();
        }

        public ControllerInfo[] GetControllers()
        {
            return GetControllers(NetworkScannerSearchCriterias.Real | NetworkScannerSearchCriterias.Virtual);
        }

        /// <summary>
        /// Criteria with neither of the two lowest bits set are rejected before any scan; after
        /// that, filtering looks only at the Virtual and Real flags.
        /// </summary>
        public ControllerInfo[] GetControllers(NetworkScannerSearchCriterias criterias)
        {
            if ((3 & (int)criterias) == 0)
            {
                throw new ArgumentException(Resources.UnknownSearchCriteria, "criterias");
            }
            // Rescans on every call, so the result reflects the network at call time and also
            // refreshes Controllers.
            Scan();
            bool includeVirtual = (criterias & NetworkScannerSearchCriterias.Virtual) == NetworkScannerSearchCriterias.Virtual;
            bool includeReal = (criterias & NetworkScannerSearchCriterias.Real) == NetworkScannerSearchCriterias.Real;
            ControllerInfoCollection controllers = new ControllerInfoCollection();
            for (int i = 0; i < this._controllers.Count; i++)
            {
                bool matches = false;
                ControllerInfo info = this._controllers[i];
                if (includeVirtual && info.IsVirtual)
                {
                    matches = true;
                }
                if (includeReal && !info.IsVirtual)
                {
                    matches = true;
                }
                if (matches)
                {
                    controllers.Add(info);
                }
            }
            return controllers.ToArray();
        }

        /// <summary>
        /// Clears and refills the same collection object, so anyone holding the Controllers
        /// reference sees the new contents.
        /// </summary>
        public void Scan()
        {
            List<ControllerInfo> tmp = NetworkScannerInternal.Instance.GetControllers();
            this._controllers.Clear();
            this._controllers.AddRange(tmp);
        }

        public bool TryFind(Guid systemId, out ControllerInfo info)
        {
            return TryFind(systemId, 0, 0, out info);
        }

        public bool TryFind(Guid systemId, TimeSpan waitTime, int retries, out ControllerInfo info)
        {
            return TryFind(systemId, (int)waitTime.TotalMilliseconds, retries, out info);
        }

        /// <summary>
        /// Negative waitTime or retries throw ArgumentOutOfRangeException; on a miss, info is null
        /// and the method returns false.
        /// </summary>
        public bool TryFind(Guid systemId, int waitTime, int retries, out ControllerInfo info)
        {
            info = null;
            if (waitTime >= 0 && retries >= 0)
            {
                info = FindInternal(systemId, waitTime, retries).Result;
                return info != null;
            }
            throw new ArgumentOutOfRangeException();
        }

        /// <summary>
        /// Scans retries + 1 times. A delay follows every failed scan, including the last one, but
        /// only when both waitTime and retries are positive. For example, retries 2 with waitTime
        /// 500 gives three scans and up to 1500 ms of waiting, while retries 0 gives one scan and
        /// no wait, whatever waitTime is.
        /// </summary>
        private async Task<ControllerInfo> FindInternal(Guid systemId, int waitTime, int retries)
        {
            for (int i = 0; i < retries + 1; i++)
            {
                this.Scan();
                foreach (ControllerInfo info in this.Controllers)
                {
                    if (info.SystemId == systemId)
                    {
                        return info;
                    }
                }
                if (waitTime > 0 && retries > 0)
                {
                    await Task.Delay(waitTime).ConfigureAwait(false);
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the same collection object that Scan clears and refills, not a copy.
        /// </summary>
        public ControllerInfoCollection Controllers
        {
            get
            {
                return this._controllers;
            }
        }
    }
}
