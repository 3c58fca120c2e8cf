/*
 * Loads and caches localized event-log texts for one controller connection. Load reads a registry
 * XML once. It fills domain names and, unless IgnoreTitleFiles is set, titles from title files,
 * and it turns each registry entry into an ElogTextFile that maps a domain and number range to a
 * message file. Message files are read lazily: GetMessageText finds the file covering a number,
 * keeps its load in LoadingTask, and caches every message it parses in _texts and _titles under
 * one combined key. XML markup becomes .NET composite format strings, and the public getters fill
 * the placeholders from message arguments through SafeFormat.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace RobotStudio.Services.RobApi.Retained
{
    /// <summary>
    /// Sections of one message; a section is null when its element was missing from the message
    /// file.
    /// </summary>
    public class RobElogMessageText
    {
        public string Title;
        public string Description;
        public string Consequences;
        public string Causes;
        public string Actions;

        internal RobElogMessageText() { }

        /// <summary>
        /// Field-by-field copy, used by GetMessageBody so formatting never writes into the cached
        /// instance.
        /// </summary>
        internal RobElogMessageText(RobElogMessageText text)
        {
            Title = text.Title;
            Description = text.Description;
            Consequences = text.Consequences;
            Causes = text.Causes;
            Actions = text.Actions;
        }
    }

    /// <summary>
    /// One registry entry; GetMessageText treats MinNumber and MaxNumber as inclusive bounds within
    /// Domain.
    /// </summary>
    internal class ElogTextFile
    {
        public int Domain;
        public int MinNumber;
        public int MaxNumber;
        public string PrePath;
        public string PostPath;
        internal Task LoadingTask;
    }

    public class RobElogTexts
    {
        /// <summary>
        /// Written only during Load, so a plain Dictionary is used, unlike the two caches below
        /// that loading tasks and lookups both write.
        /// </summary>
        private Dictionary<int, string> _domainNames = new Dictionary<int, string>();
        private ConcurrentDictionary<int, string> _titles = new ConcurrentDictionary<int, string>();
        private ConcurrentDictionary<int, RobElogMessageText> _texts = new ConcurrentDictionary<int, RobElogMessageText>();
        /// <summary>
        /// Filled only in Load; GetMessageText only searches it.
        /// </summary>
        private List<ElogTextFile> _textFiles = new List<ElogTextFile>();
        private RobLocalizedTexts _parent;
        /// <summary>
        /// Static, so it applies to every instance; when set, titles come only from the message
        /// files or from later lookups.
        /// </summary>
        internal static bool IgnoreTitleFiles { get; set; }

        /// <summary>
        /// Returns an empty instance when internal file access is missing or the registry can't be
        /// read, so every lookup then falls back (number as domain name, empty message). A registry
        /// that fails to parse throws out of this method.
        /// </summary>
        internal static async Task<RobElogTexts> Load(RobLocalizedTexts parent)
        {
            var ret = new RobElogTexts { _parent = parent };
            if (!await parent.CheckInternalFileAccess().ConfigureAwait(false))
            {
                return ret;
            }

            string regXml;

            try
            {
                regXml = await parent.GetText("(INTERNAL$)/elogtext_registry.xml").ConfigureAwait(false);
            }
            catch (System.Exception e)
            {
                RobHostServices.OnInternalException(e);
                return ret;
            }

            XDocument regdoc = XDocument.Parse(regXml);
            XNamespace nsr = "urn:dravevio-robotics-registry-elog-text";

            foreach (var domain in regdoc.Descendants(nsr + "domains"))
            {
                try
                {
                    // Each domains file has its own try, so one failing file is logged and skipped
                    // while the rest still load.
                    var str = await parent.LoadFile(domain.Attribute("prepath").Value, domain.Attribute("postpath").Value).ConfigureAwait(false);

                    var doc = XDocument.Parse(str);
                    XNamespace ns = "urn:dravevio-robotics-elog-domains";

                    foreach (var elem in doc.Descendants(ns + "domain"))
                    {
                        // A domain number seen again overwrites the earlier name.
                        ret._domainNames[int.Parse(elem.Attribute("domain_no").Value)] = elem.Value;
                    }
                }
                catch (System.Exception e) { RobHostServices.OnInternalException(e); continue; }
            }

            if (!IgnoreTitleFiles)
            {
                foreach (var titlePath in regdoc.Descendants(nsr + "titles"))
                {
                    try
                    {
                        var str = await parent.LoadFile(titlePath.Attribute("prepath").Value, titlePath.Attribute("postpath").Value).ConfigureAwait(false);

                        var titleDoc = XDocument.Parse(str);

                        // Title elements are matched without a namespace, unlike Message elements
                        // in the message files.
                        foreach (var title in titleDoc.Descendants("Title"))
                        {
                            int domain = int.Parse(title.Attribute("domain").Value);
                            int number = int.Parse(title.Attribute("number").Value);
                            string titleText = ConvertElogArgs(title);

                            ret._titles[GetMsgNumber(domain, number)] = titleText;
                        }
                    }
                    catch (System.Exception e) { RobHostServices.OnInternalException(e); continue; }
                }
            }

            // Entries are only recorded here; their files are read on the first lookup that falls
            // in their range.
            foreach (var entry in regdoc.Descendants(nsr + "entry"))
            {
                var te = new ElogTextFile()
                {
                    Domain = int.Parse(entry.Attribute("domain_no").Value),
                    MinNumber = int.Parse(entry.Attribute("min").Value),
                    MaxNumber = int.Parse(entry.Attribute("max").Value),
                    PrePath = entry.Attribute("prepath").Value,
                    PostPath = entry.Attribute("postpath").Value,
                };

                ret._textFiles.Add(te);
            }

            return ret;
        }

        /// <summary>
        /// Empty when Load returned early.
        /// </summary>
        public IEnumerable<int> GetEnabledDomains()
        {
            return _domainNames.Keys;
        }

        /// <summary>
        /// An unknown domain yields its number as text, e.g. 7 gives "7".
        /// </summary>
        public string GetDomainName(int domain)
        {
            string result;
            _domainNames.TryGetValue(domain, out result);
            return result ?? domain.ToString();
        }

        [System.Obsolete("Use GetMessageTitleAsync() instead")]
        public string GetMessageTitle(int domain, int message)
        {
            // Blocks on the async call through .Result.
            return GetMessageTitleAsync(domain, message).Result;
        }

        public async Task<string> GetMessageTitleAsync(int domain, int message)
        {
            // Same combined key that Load and LoadTextFile use, so titles from title files are
            // found without loading a message file.
            int msgNumber = GetMsgNumber(domain, message);

            string title;
            // A missing title loads the whole message text; null titles get cached as well, but
            // only with their text, so an offline miss is tried again when connected.
            if (!_titles.TryGetValue(msgNumber, out title))
            {
                title = (await GetMessageText(domain, message).ConfigureAwait(false)).Title;
                if (_texts.ContainsKey(msgNumber))
                {
                    _titles[msgNumber] = title;
                }
            }
            return title;
        }

        [System.Obsolete("Use GetMessageTitleAsync() instead")]
        public string GetMessageTitle(RobEventLogMessage msg)
        {
            return GetMessageTitleAsync(msg).Result;
        }

        public async Task<string> GetMessageTitleAsync(RobEventLogMessage msg)
        {
            var title = await GetMessageTitleAsync(msg.Domain, msg.Number).ConfigureAwait(false);

            try
            {
                // If SafeFormat throws, the assignment is skipped and the unformatted title is
                // returned.
                if (title != null && msg.Arguments != null)
                {
                    title = SafeFormat(title, msg.Arguments);
                }
            }
            catch { }

            return title;
        }

        /// <summary>
        /// Uses throwIfNotConnected false, so while offline LoadFile can return null and nothing is
        /// parsed or cached.
        /// </summary>
        private async Task LoadTextFile(ElogTextFile textFile)
        {
            var msgText = await _parent.LoadFile(textFile.PrePath, textFile.PostPath, true, false).ConfigureAwait(false);

            if (msgText != null)
            {
                XDocument doc = XDocument.Parse(msgText);
                XNamespace ns = "urn:dravevio-robotics-elog-text";

                foreach (var element in doc.Descendants(ns + "Message"))
                {
                    RobElogMessageText mt = new RobElogMessageText();

                    int number = int.Parse(element.Attribute("number").Value);

                    mt.Title = ConvertElogArgs(element.Element(ns + "Title"));
                    mt.Description = ConvertElogArgs(element.Element(ns + "Description"));
                    mt.Consequences = ConvertElogArgs(element.Element(ns + "Consequences"));
                    mt.Causes = ConvertElogArgs(element.Element(ns + "Causes"));
                    mt.Actions = ConvertElogArgs(element.Element(ns + "Actions"));

                    int msgNumber = GetMsgNumber(textFile.Domain, number);
                    _texts[msgNumber] = mt;
                    // Overwrites any title taken from a title file with the one in the message
                    // file.
                    _titles[msgNumber] = mt.Title;
                }
            }
        }

        /// <summary>
        /// Checks the cache first. On a miss it finds the registry file whose range holds the
        /// number and awaits its LoadingTask, starting it if none is stored. It then checks the
        /// cache again, and if the message is still missing it returns an empty message whose
        /// sections are all null.
        /// </summary>
        private async Task<RobElogMessageText> GetMessageText(int domain, int number)
        {
            int msgNumber = GetMsgNumber(domain, number);

            RobElogMessageText message;
            if (!_texts.TryGetValue(msgNumber, out message))
            {
                // If ranges overlap, the first registered entry wins.
                var textFile = _textFiles.FirstOrDefault(
                    t => domain == t.Domain && number >= t.MinNumber && number <= t.MaxNumber);

                if (textFile != null)
                {
                    // A stored task is awaited again instead of reloading the file; an awaited
                    // task that failed rethrows here on each call.
                    if (textFile.LoadingTask == null)
                    {
                        textFile.LoadingTask = LoadTextFile(textFile);
                    }
                    await textFile.LoadingTask.ConfigureAwait(false);
                }
                
                // The message can still be missing when the file lacks that number or LoadFile
                // returned null offline.
                if (!_texts.TryGetValue(msgNumber, out message))
                {
                    message = new RobElogMessageText();

                    // Cache the dummy only when connected.
                    // When we are not connected (for example in RobotStudio offline mode)
                    // we want to try again while we are connected to a real controller.
                    if (_parent.Connection.IsConnected)
                    {
                        _texts[msgNumber] = message;
                    }
                    else if (textFile != null)
                    {
                        // Clearing the stored task makes the next lookup in this file's range
                        // start a new load.
                        textFile.LoadingTask = null;
                    }
                }
            }
            return message;
        }

        /// <summary>
        /// When Arguments is null, the cached instance itself is returned, so changes to it alter
        /// the cache.
        /// </summary>
        public async Task<RobElogMessageText> GetMessageBody(RobEventLogMessage msg)
        {
            var message = await GetMessageText(msg.Domain, msg.Number).ConfigureAwait(false);

            // An exception from SafeFormat leaves the copy partly done: sections before the
            // failing one are formatted, the rest keep their placeholders.
            try
            {
                // Apply formatting.
                if (msg.Arguments != null)
                {
                    // The copy keeps the cached text's placeholders intact for later messages.
                    message = new RobElogMessageText(message);
                    if (!string.IsNullOrEmpty(message.Title))
                    {
                        message.Title = SafeFormat(message.Title, msg.Arguments);
                    }

                    if (!string.IsNullOrEmpty(message.Description))
                    {
                        message.Description = SafeFormat(message.Description, msg.Arguments);
                    }

                    if (!string.IsNullOrEmpty(message.Consequences))
                    {
                        message.Consequences = SafeFormat(message.Consequences, msg.Arguments);
                    }

                    if (!string.IsNullOrEmpty(message.Causes))
                    {
                        message.Causes = SafeFormat(message.Causes, msg.Arguments);
                    }

                    if (!string.IsNullOrEmpty(message.Actions))
                    {
                        message.Actions = SafeFormat(message.Actions, msg.Arguments);
                    }
                }
            }
            catch { }

            return message;
        }

        /// <summary>
        /// Combines domain and number into one key, e.g. domain 10, message 20 gives 1000020; a
        /// number of 100000 or more would reach the next domain's keys.
        /// </summary>
        private static int GetMsgNumber(int domain, int message)
        {
            return 100000 * domain + message;
        }

        private static string ConvertElogArgs(XElement elem)
        {
            // A missing element gives a null section rather than an empty string.
            if (elem == null) return null;

            var sb = new StringBuilder();
            ConvertElogArgs(elem, sb);
            return sb.ToString();
        }

        /// <summary>
        /// Walks the node tree depth first, appending text and turning markup elements into line
        /// breaks, list prefixes or format placeholders.
        /// </summary>
        internal static void ConvertElogArgs(XNode node, StringBuilder sb)
        {
            if (node is XText)
            {
                // Only line feeds at the ends of each text node are trimmed; spaces and tabs stay.
                sb.Append(((XText)node).Value.Trim('\n'));
            }
            else if (node is XElement)
            {
                XElement el = (XElement)node;
                // A p element becomes a line break, and any content inside it is skipped.
                if (el.Name.LocalName == "p")
                {
                    sb.AppendLine();
                    return;
                }
                else if (el.Name.LocalName == "arg")
                {
                    // Ordinals in the XML start at 1 and placeholders at 0, so ordinal 2 with
                    // format "%.2f" becomes "{1:f2}".
                    int ordinal = int.Parse(el.Attribute("ordinal").Value) - 1;
                    string format = ConvertFormatSpecifier(el.Attribute("format")?.Value);
                    sb.Append($"{{{ordinal}{format}}}");
                }
                else if (el.Name.LocalName == "List")
                {
                    // The type attribute is required here; "numbered" gives "1. ", "2. " and so
                    // on, any other value gives bullets.
                    bool ordered = el.Attribute("type").Value == "numbered";
                    int orderNumber = 1;

                    // A line break goes before the list only when text precedes it, so a list at
                    // the start adds no leading blank line.
                    if (sb.Length > 0)
                    {
                        sb.AppendLine();
                    }

                    foreach (var list in el.Elements())
                    {
                        sb.Append(' ');
                        sb.Append(ordered ? orderNumber++ + ". " : "• ");
                        ConvertElogArgs(list, sb);
                        sb.AppendLine();
                    }
                }
                else
                {
                    // Any other element, such as the section wrappers, contributes only its
                    // children.
                    foreach (var child in el.Nodes())
                    {
                        ConvertElogArgs(child, sb);
                    }
                }
            }
        }

        /// <summary>
        /// Maps a C printf-style specifier to a .NET format suffix. For example "%d" gives ":D",
        /// "%5d" gives ":D5", "%.3f" gives ":f3" and "%08x" gives ":x8". Flags and the l length are
        /// matched but dropped, and anything unmatched gives an empty suffix so the argument uses
        /// default formatting.
        /// </summary>
        internal static string ConvertFormatSpecifier(string cpFmt)
        {
            if (string.IsNullOrEmpty(cpFmt)) return string.Empty;

            var args = Regex.Match(cpFmt, @"^%(?<flags>[\+\-#0]+)?(?<width>[0-9]+)?(?<prec>\.[0-9]*)?(?<len>l)?(?<type>[diueEfFgGxX])$");

            if (args.Success)
            {
                string width = args.Groups["width"].Value;
                // A bare "." with no digits gives an empty precision.
                string precision = args.Groups["prec"].Success ? args.Groups["prec"].Value.Substring(1) : string.Empty;
                string type = args.Groups["type"].Value;

                switch (type)
                {
                    case "d": case "i": case "u":
                        // Width becomes a minimum digit count, so "%5d" with 42 prints "00042",
                        // padded with zeros, not spaces.
                        return ":D" + width;
                    case "e": case "E": case "f": case "F": case "g": case "G":
                        return ":" + type + precision;
                    case "x": case "X":
                        return ":" + type + width;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// For each argument index i, it reads the type letter of the first "{i:Xnn}" placeholder
        /// and converts the string argument to match. For example "{0:D3}" with ["7"] turns "7"
        /// into 7L, which formats as "007". args must not be null; both callers check this first.
        /// </summary>
        public static string SafeFormat(string formatStr, string[] args)
        {
            try
            {
                var typedArgs = Enumerable.Range(0, args.Length).Select(i =>
                {
                    var arg = args[i];
                    var type = Regex.Match(formatStr, $@"{{{i}:(\w)\d*}}");
                    return type.Success ? TryConvertArgType(arg, type.Groups[1].Value) : arg;
                }).ToArray();

                // Invariant culture keeps the decimal separator '.' whatever the thread culture.
                return string.Format(CultureInfo.InvariantCulture, formatStr, typedArgs);
            }
            catch (System.FormatException ex)
            {
                RobHostServices.OnInternalException(ex);
                // Try again using string type for all arguments.
                formatStr = Regex.Replace(formatStr, @"{(\d+):\w+}", m => $"{{{m.Groups[1].Value}}}");
                return string.Format(CultureInfo.InvariantCulture, formatStr, args);
            }
        }

        /// <summary>
        /// Returns a long for d, D, x or X and a double for e, E, f, F, g or G when the text
        /// parses. Otherwise it returns the string, e.g. "12.5" with "D" stays "12.5".
        /// </summary>
        private static object TryConvertArgType(string arg, string formatLetter)
        {
            long l;
            if ("dDxX".Contains(formatLetter) && long.TryParse(arg, out l))
            {
                return l;
            }
            double d;
            // NumberStyles.Number also accepts thousands separators, so "1,234.5" parses as
            // 1234.5.
            if ("eEfFgG".Contains(formatLetter) && double.TryParse(arg, NumberStyles.Number, CultureInfo.InvariantCulture, out d))
            {
                return d;
            }
            return arg;
        }
    }
}
