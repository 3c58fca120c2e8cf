/*
 * Helpers for talking to the native ici library: converting between .NET strings and
 * null-terminated byte strings, logging or throwing the error text that native calls return, and
 * passing managed objects through native code as opaque cookie pointers. NodePath holds a
 * zero-terminated byte path of node ids. node_util builds port and client lists in three steps: it
 * hands a managed List to a native enumeration as a cookie, lets a static callback append one
 * entry per call, then releases the cookie and logs any error text before returning the collected
 * array.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using DRAVEVIO.Robotics.Paint.Logging;

// ReSharper disable InconsistentNaming
namespace ici {
    internal class util {
        /// <summary>
        /// Wraps a string so a native char pointer, a .NET string and a null-terminated sbyte array
        /// convert into one another implicitly; a null string stays null in every direction.
        /// </summary>
        internal class cstr {
            // implicit conversion from native byte array(sbyte[]) or pointer (IntPtr) to .net string 
            readonly string m_str;
            cstr(string str) { m_str = str; }

            public static implicit operator string(cstr cstr) {
                return cstr.m_str;
            }

            public static implicit operator cstr(string str) {
                return new cstr(str);
            }

            /// <summary>
            /// A null pointer gives a null string; otherwise bytes are read up to the first zero
            /// byte.
            /// </summary>
            public static unsafe implicit operator cstr(IntPtr cptr) {
                var pnt = (sbyte*)cptr;
                return new cstr(pnt != null ? new string(pnt) : null);
            }

            /// <summary>
            /// Encodes as ASCII, which yields one byte per char, so the string Length is also the
            /// byte count; for example "ab" becomes {97, 98, 0}, with the extra slot holding the
            /// terminator.
            /// </summary>
            public static implicit operator sbyte[](cstr cstr) {
                sbyte[] vt = null;
                if (cstr.m_str != null) {
                    var len = cstr.m_str.Length;
                    vt = new sbyte[len + 1];
                    Buffer.BlockCopy(Encoding.ASCII.GetBytes(cstr.m_str), 0, vt, 0, len);
                    vt[len] = 0;
                }
                return vt;
            }
        }

        /// <summary>
        /// A null message means the native call succeeded, so nothing is thrown; any other text is
        /// logged first and then raised as IciException.
        /// </summary>
        internal static void ThrowIciRes(string message) {
            LogIciRes(message);
            if (message != null) {
                throw new IciException(message);
            }
        }

        internal static void LogIciRes(string message) {
            if (message != null) {
                LogMessage.Send(Log.Severity.Error, "** ici err ** : " + message);
            }
        }

        /// <summary>
        /// Reads a native error string; a null pointer converts to a null string, so nothing is
        /// logged.
        /// </summary>
        internal static void LogIciRes(IntPtr cstr) {
            LogIciRes((string)(util.cstr)cstr); // implicit conversion to string
        }

        /// <summary>
        /// MakePtr hands out a COM IUnknown pointer for a managed object so native code can carry
        /// it as a void* cookie, and GetObject turns that pointer back into the same object; each
        /// MakePtr must be paired with one FreePtr to drop the reference it holds.
        /// </summary>
        internal class cookie_marshal {
            public static IntPtr MakePtr(Object obj) {
                return Marshal.GetIUnknownForObject(obj);
            }

            public static Object GetObject(IntPtr obj) {
                return Marshal.GetObjectForIUnknown(obj);
            }

            public static void FreePtr(IntPtr obj) {
                Marshal.Release(obj);
            }
        }

        /// <summary>
        /// Always logs the exception; it breaks into the debugger only when DbgBreak is set and a
        /// debugger is attached.
        /// </summary>
        internal static void LogException(Exception ex, bool DbgBreak) {
            Log.Exception(ex);
            if (DbgBreak && Debugger.IsAttached) {
                Debugger.Break();
            }
        }
    }





    /// <summary>
    /// The path always ends with a 0 terminator, so Local {0} holds no ids and Undef is {0xFF, 0}.
    /// </summary>
    class NodePath {
        public static readonly NodePath Local = new byte[1];
        public static readonly NodePath Undef = new byte[] { 0xFF, 0x00 };
        readonly byte[] m_path;

        public static implicit operator byte[](NodePath node) {
            return node.m_path;
        }

        public static bool operator ==(NodePath a, NodePath b) {
            return Equals(a, b);
        }

        public static bool operator !=(NodePath a, NodePath b) {
            return !Equals(a, b);
        }

        /// <summary>
        /// Hashes every byte, terminator included, so paths that Equals treats as equal hash alike;
        /// for example {1, 0} gives (17*31+1)*31+0 = 16368.
        /// </summary>
        public override int GetHashCode() {
            if (m_path == null) return 0;
            unchecked {
                int hash = 17;
                foreach (var b in m_path) hash = hash * 31 + b;
                return hash;
            }
        }

        /// <summary>
        /// Two paths are equal only when they have the same length and the same bytes.
        /// </summary>
        public override bool Equals(Object obj) {
            NodePath path = obj as NodePath;
            bool eql = path != null && m_path.Length == path.m_path.Length;
            for (int i = 0; eql && i < m_path.Length; i++) {
                eql = m_path[i] == path.m_path[i];
            }
            return eql;
        }

        /// <summary>
        /// Copies the old path, terminator included, then overwrites the old terminator with b,
        /// leaving the new last slot at its default 0; for example {1, 2, 0} + 5 gives {1, 2, 5,
        /// 0}.
        /// </summary>
        public static NodePath operator +(NodePath n, byte b) {
            byte[] arr = new byte[n.m_path.Length + 1];
            for (int i = 0; i < n.m_path.Length; i++) {
                arr[i] = n.m_path[i];
            }
            arr[arr.Length - 2] = b;
            return arr;
        }

        /// <summary>
        /// The array length counts the terminator, so native bytes 1, 2, 0 give the three-byte path
        /// {1, 2, 0}.
        /// </summary>
        public static unsafe implicit operator NodePath(IntPtr ptr) {
            var p = (byte*)ptr;
            int len = 0;
            while (p[len] != 0) ++len;
            var pn = new byte[++len];
            for (int i = 0; i < len; i++) {
                pn[i] = p[i];
            }
            return pn;
        }

        public static implicit operator NodePath(byte[] p) {
            return new NodePath(p);
        }

        public byte RootId {
            get { return m_path[0]; }
        }

        /// <summary>
        /// The leaf is the byte just before the terminator, so the path must hold at least one id.
        /// </summary>
        public byte LeafId {
            get { return m_path[m_path.Length - 2]; }
        }

        /// <summary>
        /// True when node's ids, up to its terminator, are a prefix of this path; for example {1,
        /// 2, 3, 0} belongs to {1, 2, 0}. Local {0} ends the loop at once, so every path belongs to
        /// it.
        /// </summary>
        public bool BelongsTo(NodePath node) {
            // check that all branches in node is the same in this node. 
            for (var index = 0;
                node.m_path[index] != 0; 
                index++) {
                if (m_path[index] != node.m_path[index]) {
                    return false;
                }
            }
            return true;
        }

        public NodePath Parent {
            /*1, 2, 3, 0 :: 1, 2, 0 :: 0, 0
            0, 0      :: 0        :: (empty)
            1, 0      :: 0        :: (empty)
            1, 255, 0 :: 1, 255   :: 1, 0
            0, 255, 0 :: 0, 255   :: 0, 0*/
            get {
                // Any path shorter than two bytes has no parent, so Undef is returned.
                if (m_path.Length < 2) {
                    return Undef;
                }
                // Drops the last id: the new array is one byte shorter, its last slot becomes the
                // terminator, and the bytes before it are copied over.
                var index = m_path.Length - 1;
                var node = new byte[index];
                node[--index] = 0;
                while (--index >= 0) {
                    node[index] = m_path[index];
                }
                return node;
            }
        }

        NodePath(byte[] path) {
            m_path = path;
        }

        /// <summary>
        /// Every byte, terminator included, is written followed by a dot, so {1, 2, 0} prints as
        /// "1.2.0.".
        /// </summary>
        public override string ToString() {
            if (m_path == null) return String.Empty;
            var sb = new StringBuilder();
            foreach (var n in m_path) {
                sb.Append(n);
                sb.Append(".");
            }

            return sb.ToString();
        }
    }

    class node_util {
        public struct port_entry {
            internal readonly string network_name;
            internal readonly string host_portname;
            internal readonly string host_address;

            internal readonly string server_address;

            internal port_entry(util.cstr network_name, util.cstr host_portname, util.cstr host_address, util.cstr server_address) {
                this.network_name = network_name;
                this.host_portname = host_portname;
                this.host_address = host_address;
                this.server_address = server_address;
            }
        }
        public static port_entry[] PortList(IciNode host, bool doWho) {
            var pl = new System.Collections.Generic.List<port_entry>();
            var cookie = util.cookie_marshal.MakePtr(pl);
            var cb = new native.port_list_cbd(port_list_cb);
            // The callback runs once per port; every call must come before this call returns,
            // because the cookie is released straight after it.
            var res = native.ici_port_list(host, doWho, cb, cookie);
            // Only a function pointer reaches native code, so the delegate has to be kept
            // reachable until the native call is done.
            GC.KeepAlive(cb);
            util.cookie_marshal.FreePtr(cookie);
            util.LogIciRes(res);
            return pl.ToArray();
        }

        static void port_list_cb(IntPtr network_name, IntPtr host_portname, IntPtr host_address, IntPtr server_address, IntPtr cookie) {
            System.Collections.Generic.List<port_entry> pl = null;
            try {
                // Each IntPtr argument turns into a string through cstr's implicit conversions.
                pl = util.cookie_marshal.GetObject(cookie) as System.Collections.Generic.List<port_entry>;
                pl.Add(new port_entry(network_name, host_portname, host_address, server_address));
            }
            catch (OutOfMemoryException) {
                // The count is -1 when the list was never recovered from the cookie; the exception
                // is then raised again.
                Log.Msg(Log.Severity.Warning, "port_list_cb", "Memory Exception: List size = {0}", pl == null ? -1 : pl.Count);
                throw;
            }
        }

        public struct client_entry {
            internal readonly byte connection_id;
            internal readonly bool connected;
            internal readonly string host_portname;
            internal readonly string server_address;

            internal client_entry(byte connection_id, bool connected, util.cstr host_portname, util.cstr server_address) {
                this.connection_id = connection_id;
                this.connected = connected;
                this.host_portname = host_portname;
                this.server_address = server_address;
            }
        }

        public static client_entry[] ClientList(IciNode host) {
            var cl = new System.Collections.Generic.List<client_entry>();
            var cookie = util.cookie_marshal.MakePtr(cl);
            var cb = new native.client_list_cbd(client_list_cb);
            var res = native.ici_client_list(host, cb, cookie);
            GC.KeepAlive(cb);
            util.cookie_marshal.FreePtr(cookie);
            util.LogIciRes(res);
            return cl.ToArray();
        }

        /// <summary>
        /// connection_up_duration is received but not stored in the entry.
        /// </summary>
        static void client_list_cb(byte connection_id, uint connection_up_duration, IntPtr host_portname, IntPtr server_address, bool connected, IntPtr cookie) {
            System.Collections.Generic.List<client_entry> cl = null;
            try {
                cl = util.cookie_marshal.GetObject(cookie) as System.Collections.Generic.List<client_entry>;
                cl.Add(new client_entry(connection_id, connected, host_portname, server_address));
            }
            catch (OutOfMemoryException) {
                Log.Msg(Log.Severity.Warning, "client_list_cb", "Memory Exception: List size = {0}", cl == null ? -1 : cl.Count);
                throw;
            }
        }
    }

}
// ReSharper restore InconsistentNaming
