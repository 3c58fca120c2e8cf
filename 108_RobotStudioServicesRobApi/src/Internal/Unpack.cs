using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace RobotStudio.Services.RobApi.Internal
{
    /// <summary>
    /// Parsers for the replies of RobApi1 commands. A reply is a property string such as
    /// "-Uid 1 -Name \"Default User\"" (also Name="Value"), a list of rows separated by tabs and
    /// fields separated by ';', or a RAPID value.
    /// </summary>
    internal static class Unpack
    {
        private static readonly Regex _number = new Regex(@"[-+]?(\d+(\.\d*)?|\.\d+)([eE][-+]?\d+)?", RegexOptions.Compiled);

        /// <summary>
        /// Keys and values of a property string. "-Key value" runs to the next " -Key"; a value in
        /// double quotes is taken without them. Key=Value pairs are read as well. Keys are matched
        /// without regard to case.
        /// </summary>
        internal static Dictionary<string, string> UnpackProperties(string s)
        {
            var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (string.IsNullOrEmpty(s))
                return result;
            s = s.TrimEnd('\0');
            int i = 0;
            while (i < s.Length)
            {
                while (i < s.Length && char.IsWhiteSpace(s[i]))
                    i++;
                if (i >= s.Length)
                    break;
                if (s[i] == '-' && i + 1 < s.Length && IsKeyStart(s[i + 1]))
                {
                    int keyStart = i + 1;
                    int keyEnd = keyStart;
                    while (keyEnd < s.Length && !char.IsWhiteSpace(s[keyEnd]))
                        keyEnd++;
                    string key = s.Substring(keyStart, keyEnd - keyStart);
                    i = keyEnd;
                    while (i < s.Length && (s[i] == ' ' || s[i] == '\t'))
                        i++;
                    result[key] = ReadValue(s, ref i, true);
                }
                else
                {
                    int start = i;
                    while (i < s.Length && !char.IsWhiteSpace(s[i]) && s[i] != '=')
                        i++;
                    string key = s.Substring(start, i - start);
                    if (i < s.Length && s[i] == '=')
                    {
                        i++;
                        result[key] = ReadValue(s, ref i, false);
                    }
                    else if (key.Length > 0)
                    {
                        result[key] = string.Empty;
                    }
                }
            }
            return result;
        }

        private static bool IsKeyStart(char c)
        {
            return char.IsLetter(c) || c == '_';
        }

        private static string ReadValue(string s, ref int i, bool dashForm)
        {
            if (i < s.Length && s[i] == '"')
            {
                int end = s.IndexOf('"', i + 1);
                if (end < 0)
                    end = s.Length;
                string quoted = s.Substring(i + 1, end - i - 1);
                i = Math.Min(end + 1, s.Length);
                return quoted;
            }
            int start = i;
            if (dashForm)
            {
                // The value runs to the next " -Key".
                while (i < s.Length && !(char.IsWhiteSpace(s[i]) && i + 2 < s.Length && s[i + 1] == '-' && IsKeyStart(s[i + 2])))
                    i++;
                return s.Substring(start, i - start).Trim();
            }
            while (i < s.Length && !char.IsWhiteSpace(s[i]))
                i++;
            return s.Substring(start, i - start);
        }

        /// <summary>
        /// The integer value of key in a property string.
        /// </summary>
        internal static int ExtractInt(string s, string key)
        {
            return int.Parse(UnpackProperties(s)[key], CultureInfo.InvariantCulture);
        }

        internal static Func<string, int> ExtractInt(string key)
        {
            return s => ExtractInt(s, key);
        }

        internal static int ParseInt(string s, int defaultValue)
        {
            return int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out int value) ? value : defaultValue;
        }

        /// <summary>
        /// "line,column" as a RobPos.
        /// </summary>
        internal static RobPos ParseRobPos(string s)
        {
            var parts = s.Split(',');
            return new RobPos(int.Parse(parts[0].Trim(), CultureInfo.InvariantCulture), int.Parse(parts[1].Trim(), CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// The groups of the first match of pattern in s (index 0 is the whole match), or null
        /// when it does not match.
        /// </summary>
        internal static string[] ParseRegex(string s, string pattern)
        {
            var m = Regex.Match(s ?? string.Empty, pattern, RegexOptions.Singleline);
            if (!m.Success)
                return null;
            return m.Groups.Cast<Group>().Select(g => g.Value).ToArray();
        }

        /// <summary>
        /// s without a leading header such as "-V ".
        /// </summary>
        internal static string SkipHeader(string s, string header)
        {
            return s.StartsWith(header, StringComparison.Ordinal) ? s.Substring(header.Length) : s;
        }

        private static float[] Numbers(string s, bool hasHeader)
        {
            if (hasHeader)
            {
                s = s.TrimStart();
                if (s.StartsWith("-"))
                {
                    int space = s.IndexOf(' ');
                    s = space < 0 ? string.Empty : s.Substring(space + 1);
                }
            }
            return _number.Matches(s).Cast<Match>().Select(m => float.Parse(m.Value, CultureInfo.InvariantCulture)).ToArray();
        }

        /// <summary>
        /// A pose "[[x,y,z],[q1,q2,q3,q4]]" (or its seven numbers), after a "-Key " header when
        /// hasHeader is set.
        /// </summary>
        internal static RobTypePose ParsePose(string s, bool hasHeader)
        {
            var n = Numbers(s, hasHeader);
            if (n.Length < 7)
                throw new FormatException("Not a pose: " + s);
            return new RobTypePose
            {
                trans = new RobTypePos { x = n[0], y = n[1], z = n[2] },
                rot = new RobTypeOrient { q1 = n[3], q2 = n[4], q3 = n[5], q4 = n[6] }
            };
        }

        /// <summary>
        /// A robtarget "[[x,y,z],[q1,q2,q3,q4],[cf1,cf4,cf6,cfx],[eax_a,...,eax_f]]", after a
        /// "-Key " header when hasHeader is set.
        /// </summary>
        internal static RobTarget ParseTarget(string s, bool hasHeader)
        {
            var n = Numbers(s, hasHeader);
            if (n.Length < 17)
                throw new FormatException("Not a robtarget: " + s);
            return new RobTarget
            {
                trans = new RobTypePos { x = n[0], y = n[1], z = n[2] },
                rot = new RobTypeOrient { q1 = n[3], q2 = n[4], q3 = n[5], q4 = n[6] },
                robconf = new RobTypeConfData { cf1 = (int)n[7], cf4 = (int)n[8], cf6 = (int)n[9], cfx = (int)n[10] },
                extax = new RobTypeExtJoint { eax_a = n[11], eax_b = n[12], eax_c = n[13], eax_d = n[14], eax_e = n[15], eax_f = n[16] }
            };
        }

        /// <summary>
        /// Rows separated by tabs or newlines, fields by ';': name;type;readonly;enabled[;show].
        /// A first row "-noelts n" is a header.
        /// </summary>
        internal static RobStorageDevice[] UnpackStorageDevices(string s)
        {
            var rows = s.Split(new[] { '\t', '\n', '\r', '\0' }, StringSplitOptions.RemoveEmptyEntries)
                        .Where(r => !r.StartsWith("-"));
            var result = new List<RobStorageDevice>();
            foreach (var row in rows)
            {
                var f = row.Split(';');
                result.Add(new RobStorageDevice
                {
                    DeviceName = f[0],
                    DeviceType = f.Length > 1 && int.TryParse(f[1], out int t) ? (RobStorageDeviceType)t : RobStorageDeviceType.Unknown,
                    ReadOnly = f.Length > 2 && f[2] == "1",
                    Enabled = f.Length <= 3 || f[3] != "0",
                    ShowDevice = f.Length <= 4 || f[4] != "0"
                });
            }
            return result.ToArray();
        }

        private static readonly Encoding _latin1 = Encoding.GetEncoding("iso-8859-1");

        /// <summary>
        /// The text of a configuration file as the controller sends it: UTF-8 when it starts with
        /// a byte order mark, otherwise ISO-8859-1.
        /// </summary>
        internal static string DecodeCfg(byte[] data)
        {
            if (data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF)
                return Encoding.UTF8.GetString(data, 3, data.Length - 3);
            return _latin1.GetString(data);
        }

        /// <summary>
        /// UAS XML travels with its line breaks as "\n" escapes and quotes as "\q" escapes, so it
        /// fits in one reply.
        /// </summary>
        internal static string DecodeUasXml(string s)
        {
            var sb = new StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    char c = s[++i];
                    sb.Append(c == 'n' ? '\n' : c == 'q' ? '"' : c);
                }
                else
                {
                    sb.Append(s[i]);
                }
            }
            return sb.ToString();
        }

        internal static string EncodeUasXml(string xml)
        {
            return xml.Replace("\\", "\\\\").Replace("\r", "").Replace("\n", "\\n").Replace("\"", "\\q");
        }
    }
}
