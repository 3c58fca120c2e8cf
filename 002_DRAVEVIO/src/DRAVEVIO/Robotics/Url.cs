using System;
using System.ComponentModel;
using System.Text;

namespace DRAVEVIO.Robotics
{
    /// <summary>
    /// The address of an object in a controller: '/'-separated parts, the first of which names
    /// the controller (its system id or host), e.g. /{GUID}/RAPID/T_ROB1/MainModule. Two Urls
    /// with the same parts are equal.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class Url
    {
        private string[] _parts;
        private int _length;
        private bool _rooted = true;

        /// <summary>
        /// The parts of url, with room for reserve more. A text without its leading '/' (such
        /// as a block "RAPID/T_ROB1/MainModule") stays so in ToString.
        /// </summary>
        protected Url(string url, int reserve, bool block)
        {
            _rooted = url == null || url.Length == 0 || url[0] == '/';
            string[] parts = Split(url);
            _parts = new string[parts.Length + Math.Max(reserve, 0)];
            Array.Copy(parts, _parts, parts.Length);
            _length = parts.Length;
        }

        private Url(string[] parts, int length)
        {
            _parts = parts;
            _length = length;
        }

        private static string[] Split(string url)
        {
            return (url ?? string.Empty).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
        }

        public static Url Create(string url)
        {
            return new Url(url, 0, false);
        }

        public static Url CreateEmpty()
        {
            return CreateEmpty(0);
        }

        /// <summary>
        /// An empty Url with room for capacity parts, to be filled through GetInternalParts.
        /// </summary>
        public static Url CreateEmpty(int capacity)
        {
            return new Url(new string[capacity], 0);
        }

        /// <summary>
        /// A copy of parent that can be extended without changing parent.
        /// </summary>
        public static Url CreateChild(Url parent)
        {
            string[] parts = new string[parent._length];
            Array.Copy(parent._parts, parts, parent._length);
            return new Url(parts, parent._length) { _rooted = parent._rooted };
        }

        /// <summary>
        /// url followed by the parts of path; name says that path is a name without its
        /// leading '/'.
        /// </summary>
        public static Url Append(Url url, string path, bool name)
        {
            string[] add = Split(path);
            string[] parts = new string[url._length + add.Length];
            Array.Copy(url._parts, parts, url._length);
            Array.Copy(add, 0, parts, url._length, add.Length);
            return new Url(parts, parts.Length) { _rooted = url._rooted };
        }

        public static Url Append(Url url, string path)
        {
            return Append(url, path, false);
        }

        public static Url Append(Url url, string path1, string path2, bool name)
        {
            return Append(Append(url, path1, name), path2, name);
        }

        public static Url Append(Url url, string path1, string path2)
        {
            return Append(url, path1, path2, false);
        }

        public static Url Append(Url url, string path1, string path2, string path3, bool name)
        {
            return Append(Append(url, path1, path2, name), path3, name);
        }

        public static Url Append(Url url, string path1, string path2, string path3)
        {
            return Append(url, path1, path2, path3, false);
        }

        public static Url Append(Url url, string path1, string path2, string path3, string path4, bool name)
        {
            return Append(Append(url, path1, path2, path3, name), path4, name);
        }

        /// <summary>
        /// url followed by the names in path, e.g. { "T_ROB1", "MainModule", "reg1" }.
        /// </summary>
        public static Url Append(Url url, string[] path)
        {
            Url result = url;
            foreach (string name in path)
                result = Append(result, name, true);
            return result;
        }

        public static Url operator +(Url url, string path)
        {
            return Append(url, path);
        }

        public static implicit operator string(Url url)
        {
            return url?.ToString();
        }

        /// <summary>
        /// The number of parts.
        /// </summary>
        public int Length
        {
            get { return _length; }
        }

        /// <summary>
        /// Part index with its leading '/', e.g. "/num" of /RAPID/num (as the data factory reads it).
        /// </summary>
        public string this[int index]
        {
            get
            {
                if (index < 0 || index >= _length)
                    throw new IndexOutOfRangeException();
                return "/" + _parts[index];
            }
        }

        /// <summary>
        /// The array that holds the parts (it may be longer than Length).
        /// </summary>
        public string[] GetInternalParts()
        {
            return _parts;
        }

        /// <summary>
        /// Sets the number of parts in use, after they were written through GetInternalParts.
        /// </summary>
        public int InternalInsertAt
        {
            set { _length = value; }
        }

        /// <summary>
        /// The last part with its '/', e.g. "/bool".
        /// </summary>
        public string LastPart
        {
            get { return "/" + LastPartAsName; }
        }

        /// <summary>
        /// The last part, e.g. "bool".
        /// </summary>
        public string LastPartAsName
        {
            get { return _length == 0 ? string.Empty : _parts[_length - 1]; }
        }

        /// <summary>
        /// The controller part: the system id (a braced id given as a plain Guid) or the host.
        /// </summary>
        public string Root
        {
            get
            {
                if (_length == 0)
                    return string.Empty;
                Guid id;
                return Guid.TryParse(_parts[0], out id) ? id.ToString() : _parts[0];
            }
        }

        /// <summary>
        /// The path below the controller part, e.g. "/RAPID/T_ROB1/MainModule".
        /// </summary>
        public string RelativeSystemId
        {
            get { return Join(1); }
        }

        private string Join(int from)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = from; i < _length; i++)
                sb.Append('/').Append(_parts[i]);
            return sb.ToString();
        }

        public override string ToString()
        {
            string text = Join(0);
            return _rooted ? text : text.TrimStart('/');
        }

        public override bool Equals(object obj)
        {
            Url other = obj as Url;
            if (other == null || other._length != _length)
                return false;
            for (int i = 0; i < _length; i++)
            {
                if (!string.Equals(_parts[i], other._parts[i], StringComparison.OrdinalIgnoreCase))
                    return false;
            }
            return true;
        }

        public override int GetHashCode()
        {
            return StringComparer.OrdinalIgnoreCase.GetHashCode(ToString());
        }
    }
}
