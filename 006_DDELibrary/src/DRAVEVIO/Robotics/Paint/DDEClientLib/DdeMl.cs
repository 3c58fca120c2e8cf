using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using DDELibrary;

namespace DRAVEVIO.Robotics.Paint.DDEClientLib
{
    /// <summary>
    /// The process' one DDEML client instance. DDEML calls and callbacks belong to the thread that
    /// initialized the instance, so that thread runs a message loop with a hidden window, and every
    /// call is passed to it. Where DDEML is missing (not Windows) the instance stays unavailable
    /// and every conversation reads as not connected.
    /// </summary>
    internal static class DdeMl
    {
        internal delegate IntPtr DdeCallback(uint uType, uint uFmt, IntPtr hConv, IntPtr hsz1, IntPtr hsz2, IntPtr hData, IntPtr dwData1, IntPtr dwData2);

        private const uint APPCMD_CLIENTONLY = 0x10;
        private const int CP_WINUNICODE = 1200;
        internal const uint Timeout = 5000;
        private const uint QID_SYNC = 0xFFFFFFFF;

        [DllImport("user32.dll")]
        private static extern uint DdeInitialize(ref uint pidInst, DdeCallback pfnCallback, uint afCmd, uint ulRes);
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr DdeCreateStringHandle(uint idInst, string psz, int iCodePage);
        [DllImport("user32.dll")]
        private static extern bool DdeFreeStringHandle(uint idInst, IntPtr hsz);
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern uint DdeQueryString(uint idInst, IntPtr hsz, StringBuilder psz, uint cchMax, int iCodePage);
        [DllImport("user32.dll")]
        private static extern IntPtr DdeConnect(uint idInst, IntPtr hszService, IntPtr hszTopic, IntPtr pCC);
        [DllImport("user32.dll")]
        internal static extern bool DdeDisconnect(IntPtr hConv);
        [DllImport("user32.dll")]
        private static extern IntPtr DdeConnectList(uint idInst, IntPtr hszService, IntPtr hszTopic, IntPtr hConvList, IntPtr pCC);
        [DllImport("user32.dll")]
        private static extern IntPtr DdeQueryNextServer(IntPtr hConvList, IntPtr hConvPrev);
        [DllImport("user32.dll")]
        private static extern bool DdeDisconnectList(IntPtr hConvList);
        [DllImport("user32.dll")]
        private static extern uint DdeQueryConvInfo(IntPtr hConv, uint idTransaction, ref CONVINFO pConvInfo);
        [DllImport("user32.dll")]
        private static extern IntPtr DdeClientTransaction(byte[] pData, uint cbData, IntPtr hConv, IntPtr hszItem, uint wFmt, uint wType, uint dwTimeout, out uint pdwResult);
        [DllImport("user32.dll")]
        private static extern uint DdeGetData(IntPtr hData, byte[] pDst, uint cbMax, uint cbOff);
        [DllImport("user32.dll")]
        private static extern bool DdeFreeDataHandle(IntPtr hData);

        [StructLayout(LayoutKind.Sequential)]
        private struct CONVINFO
        {
            public uint cb;
            public IntPtr hUser;
            public IntPtr hConvPartner;
            public IntPtr hszSvcPartner;
            public IntPtr hszServiceReq;
            public IntPtr hszTopic;
            public IntPtr hszItem;
            public uint wFmt;
            public uint wType;
            public uint wStatus;
            public uint wConvst;
            public uint wLastError;
            public IntPtr hConvList;
            public uint ccCb, ccFlags, ccCountryID;
            public int ccCodePage;
            public uint ccLangID, ccSecurity, qosLength;
            public int qosImpersonationLevel;
            public byte qosContextTracking, qosEffectiveOnly;
            public IntPtr hwnd;
            public IntPtr hwndPartner;
        }

        private static readonly object _lock = new object();
        private static uint _instance;
        private static Control _window;
        private static DdeCallback _callback;
        private static bool _started;

        /// <summary>Data arriving for an advise loop: conversation, item name and text.</summary>
        internal static event Action<IntPtr, string, string> AdviseData;

        /// <summary>A conversation the server ended.</summary>
        internal static event Action<IntPtr> Disconnected;

        internal static bool Available
        {
            get
            {
                Start();
                return _window != null;
            }
        }

        private static void Start()
        {
            lock (_lock)
            {
                if (_started)
                {
                    return;
                }
                _started = true;
                using (ManualResetEvent ready = new ManualResetEvent(false))
                {
                    Thread thread = new Thread(() => Run(ready)) { IsBackground = true, Name = "DDE client" };
                    thread.SetApartmentState(ApartmentState.STA);
                    thread.Start();
                    ready.WaitOne();
                }
            }
        }

        private static void Run(ManualResetEvent ready)
        {
            try
            {
                _callback = Callback;
                uint instance = 0;
                if (DdeInitialize(ref instance, _callback, APPCMD_CLIENTONLY, 0) != (uint)DDEErrors.NOERROR)
                {
                    return;
                }
                _instance = instance;
                Control window = new Control();
                window.CreateControl();
                _window = window;
            }
            catch (Exception)
            {
                // No DDEML on this system: the instance stays unavailable.
                return;
            }
            finally
            {
                ready.Set();
            }
            Application.Run();
        }

        private static T Call<T>(Func<T> call)
        {
            return (T)_window.Invoke(call);
        }

        private static IntPtr Callback(uint uType, uint uFmt, IntPtr hConv, IntPtr hsz1, IntPtr hsz2, IntPtr hData, IntPtr dwData1, IntPtr dwData2)
        {
            if (uType == (uint)TransactionType.XTYP_ADVDATA)
            {
                Action<IntPtr, string, string> handler = AdviseData;
                if (handler != null)
                {
                    handler(hConv, QueryString(hsz2), ReadText(hData));
                }
                return new IntPtr((int)DDEReturnStatus.FACK);
            }
            if (uType == (uint)TransactionType.XTYP_DISCONNECT)
            {
                Action<IntPtr> handler = Disconnected;
                if (handler != null)
                {
                    handler(hConv);
                }
            }
            return IntPtr.Zero;
        }

        private static string QueryString(IntPtr hsz)
        {
            StringBuilder text = new StringBuilder(256);
            DdeQueryString(_instance, hsz, text, (uint)text.Capacity, CP_WINUNICODE);
            return text.ToString();
        }

        private static string ReadText(IntPtr hData)
        {
            if (hData == IntPtr.Zero)
            {
                return null;
            }
            uint size = DdeGetData(hData, null, 0, 0);
            byte[] data = new byte[size];
            DdeGetData(hData, data, size, 0);
            return Encoding.Default.GetString(data).TrimEnd('\0');
        }

        /// <summary>Opens a conversation with service and topic; zero when the server does not answer.</summary>
        internal static IntPtr Connect(string service, string topic)
        {
            if (!Available)
            {
                return IntPtr.Zero;
            }
            return Call(() =>
            {
                IntPtr hszService = DdeCreateStringHandle(_instance, service, CP_WINUNICODE);
                IntPtr hszTopic = DdeCreateStringHandle(_instance, topic, CP_WINUNICODE);
                IntPtr conv = DdeConnect(_instance, hszService, hszTopic, IntPtr.Zero);
                DdeFreeStringHandle(_instance, hszService);
                DdeFreeStringHandle(_instance, hszTopic);
                return conv;
            });
        }

        internal static void Disconnect(IntPtr conv)
        {
            if (conv != IntPtr.Zero && Available)
            {
                Call(() => DdeDisconnect(conv));
            }
        }

        /// <summary>
        /// A text transaction on an item: a request gives the text (null on failure), a poke sends
        /// value, advise start and stop give null.
        /// </summary>
        internal static string Transaction(IntPtr conv, string item, TransactionType type, string value, out bool ok)
        {
            bool done = false;
            string result = null;
            if (conv != IntPtr.Zero && Available)
            {
                result = Call(() =>
                {
                    IntPtr hszItem = DdeCreateStringHandle(_instance, item, CP_WINUNICODE);
                    byte[] data = value == null ? null : Encoding.Default.GetBytes(value + "\0");
                    uint status;
                    IntPtr hData = DdeClientTransaction(data, data == null ? 0 : (uint)data.Length, conv, hszItem, (uint)ClipboardFormats.CF_TEXT, (uint)type, Timeout, out status);
                    DdeFreeStringHandle(_instance, hszItem);
                    done = hData != IntPtr.Zero;
                    string text = null;
                    if (done && type == TransactionType.XTYP_REQUEST)
                    {
                        text = ReadText(hData);
                        DdeFreeDataHandle(hData);
                    }
                    return text;
                });
            }
            ok = done;
            return result;
        }

        /// <summary>Service and topic of every DDE server that answers on this machine.</summary>
        internal static DDEClientLocation[] EnumerateServers()
        {
            if (!Available)
            {
                return new DDEClientLocation[0];
            }
            return Call(() =>
            {
                System.Collections.Generic.List<DDEClientLocation> servers = new System.Collections.Generic.List<DDEClientLocation>();
                IntPtr list = DdeConnectList(_instance, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
                IntPtr conv = IntPtr.Zero;
                while ((conv = DdeQueryNextServer(list, conv)) != IntPtr.Zero)
                {
                    CONVINFO info = new CONVINFO();
                    info.cb = (uint)Marshal.SizeOf(typeof(CONVINFO));
                    if (DdeQueryConvInfo(conv, QID_SYNC, ref info) != 0)
                    {
                        servers.Add(new DDEClientLocation(QueryString(info.hszSvcPartner), QueryString(info.hszTopic)));
                    }
                }
                DdeDisconnectList(list);
                return servers.ToArray();
            });
        }
    }
}
