/*
 * Turns configuration text into a CfgParsedDocument. The constructor keeps trimmed, non-empty
 * lines that do not start with #, NextLine joins backslash-continued lines, and Parse takes the
 * first logical line as the header and then reads types until the input runs out. A type header
 * ends with a colon, and each following line up to the next header becomes one instance.
 * ParseInstance masks quote characters inside quoted values, splits the line into tokens with a
 * regex, and pairs each -name with the token after it unless that token is itself an attribute
 * name.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace RobotStudio.Services.RobApi.Internal
{
    public class CfgParser
    {
        private static Regex _regex = new Regex("'(.*?)'|\\s+");

        /// <summary>
        /// These placeholders stand in for characters inside quoted values while the line is
        /// tokenized, and are turned back after splitting.
        /// </summary>
        private static String _apostrophe = "<<a>>";
        private static String _16whiteSpaces = "                ";
        private static String _22whiteSpaces = "                      ";
        private static String _32whiteSpaces = "                                ";
        private static String _54whiteSpaces = "                                                      ";
        private static String _doublequotes = "<<q>>";
        private static String _empty = "<<e>>";

        private List<string> _lines;
        private int _nextLine;
        private bool _isTypeDefs;

        public CfgParser(String text, bool isTypeDefs = false)
        {
            _isTypeDefs = isTypeDefs;

            // Splitting on '\n' and then trimming also removes the '\r' of CRLF text.
            _lines = text.Split('\n')
                .Select(s => s.Trim())
                .Where(s => !string.IsNullOrEmpty(s) && !s.StartsWith("#"))
                .ToList();
        }

        public CfgParser(IEnumerable<String> lines)
        {
            _lines = lines.Select(s => s.Trim())
                .Where(s => !string.IsNullOrEmpty(s) && !s.StartsWith("#"))
                .ToList();
        }

        private string NextLine()
        {
            if (_nextLine >= _lines.Count)
            {
                return null;
            }

            var l = _lines[_nextLine++];

            // A trailing backslash continues the logical line: it becomes a space and the next
            // line is appended, recursively. So "-a 1 \" followed by "-b 2" reads as "-a 1  -b 2".
            if (l.EndsWith("\\"))
            {
                l = l.Substring(0, l.Length - 1) + ' ';
                return l + NextLine();
            }

            return l;
        }

        public CfgParsedDocument Parse()
        {
            var doc = new CfgParsedDocument(NextLine());

            while (true)
            {
                var type = ReadType();

                if (type == null)
                {
                    break;
                }

                doc.Types.Add(type);
            }

            return doc;
        }

        private CfgParsedType ReadType()
        {
            var line = NextLine();
            if (line == null)
            {
                return null;
            }

            line = line.Substring(0, line.Length - 1);
            var result = new CfgParsedType
            {
                Name = line
            };

            if (line.Contains("="))
            {
                var pieces = line.Split('=');
                result.Name = pieces[0].Trim();
                result.TypeName = pieces[1].Trim();
            }

            CfgParsedInstance inst = null;
            while (true)
            {
                // Remembers the position before the read, so a line that turns out to be the next
                // type's header can be pushed back.
                var pos = _nextLine;

                line = NextLine();
                // Checked before the colon test below, so this line is skipped rather than taken
                // for a new type header.
                if (line == "END_OF_TYPE:")
                {
                    continue;
                }

                if (line == null)
                {
                    break;
                }

                if (line.EndsWith(":"))
                {
                    _nextLine = pos;
                    break;
                }

                // Sets the id of the instance read just before. The rest of the line is parsed as
                // hex with surrounding spaces allowed, so "-_public_id_ 1A" gives 26. The line is
                // ignored if no instance precedes it or the parse fails.
                if (line.StartsWith("-_public_id_"))
                {
                    if (inst != null)
                    {
                        if (ulong.TryParse(line.Substring("-_public_id_".Length), NumberStyles.HexNumber,
                            CultureInfo.InvariantCulture, out var id))
                        {
                            inst.InstanceId = id;
                        }
                    }

                    continue;
                }

                inst = ParseInstance(line);

                // In type-definition mode, instances named END_OF_ATTRIBUTE are parsed but not
                // kept.
                if (_isTypeDefs)
                {
                    if (inst.Data.TryGetValue("name", out var nameAttr))
                    {
                        if (nameAttr == "END_OF_ATTRIBUTE")
                            continue;
                    }
                }

                result.Instances.Add(inst);
            }

            return result;
        }

        private CfgParsedInstance ParseInstance(string line)
        {
            var instance = new CfgParsedInstance(line);
            // Masking must come first, because every double quote is then turned into an
            // apostrophe for the regex. Without it, an apostrophe inside a value would end the
            // quoted match early.
            line = ReplaceLiteralQuotes(line);

            // Regex.Split keeps the captured group, so each quoted value becomes one token and
            // whitespace separates the rest. Whitespace-only pieces are dropped unless they are
            // exactly 16, 22, 32 or 54 spaces long.
            var q = new Queue<String>(_regex.Split(line.Replace('"', '\''))
                .Where(s => !string.IsNullOrWhiteSpace(s) ||
                            s == _16whiteSpaces ||
                            s == _22whiteSpaces ||
                            s == _32whiteSpaces ||
                            s == _54whiteSpaces)
            );

            while (q.Any())
            {
                var name = q.Dequeue();
                // "-X" counts as an attribute name, so a name at the end of the line gets a null
                // value. For example, the tokens -Name, DO1, -Invert give Name=DO1 and
                // Invert=null.
                var value = q.Any() ? q.Peek() : "-X";

                if (IsAttributeName(value))
                {
                    value = null;
                }
                else
                {
                    if (q.Any())
                    {
                        q.Dequeue();
                    }
                }

                if (value != null)
                {
                    value = value.Replace(_doublequotes, "\"");
                    value = value.Replace(_apostrophe, "'");
                    value = value.Replace(_empty, string.Empty);
                }

                var attributeName = name.Substring(1);
                // Data.Add throws if an attribute name repeats in one line, compared
                // case-insensitively.
                instance.Data.Add(attributeName, value);
            }

            return instance;
        }

        /// <summary>
        /// Inside a quoted value, a doubled quote becomes &lt;&lt;q&gt;&gt;, an apostrophe becomes
        /// &lt;&lt;a&gt;&gt;, and an empty value "" becomes "&lt;&lt;e&gt;&gt;". Text outside
        /// quotes is copied unchanged.
        /// </summary>
        private string ReplaceLiteralQuotes(string line)
        {
            var result = new System.Text.StringBuilder();
            bool insideString = false;
            int length = line.Length;
            for (var i = 0; i < length; i++)
            {
                if (insideString == true)
                {
                    if (line[i] == '"')
                    {
                        if (i < length - 1 && line[i + 1] == '"')
                        {
                            result.Append(_doublequotes);
                            i++;
                            continue;
                        }

                        if (line[i - 1] == '"')
                        {
                            result.Append(_empty);
                            insideString = false;
                        }
                        else
                        {
                            insideString = false;
                        }
                    }
                    else if (line[i] == '\'')
                    {
                        result.Append(_apostrophe);
                        continue;
                    }
                }
                else
                {
                    if (line[i] == '"')
                    {
                        insideString = true;
                    }
                }

                result.Append(line[i]);
            }

            return result.ToString();
        }

        /// <summary>
        /// Requires '-', then a letter, then only letters, digits or underscores, so values such as
        /// -1 or -0.5 are not taken for attribute names.
        /// </summary>
        private bool IsAttributeName(string s)
        {
            if (String.IsNullOrEmpty(s))
            {
                return false;
            }

            if (s.Length < 2)
            {
                return false;
            }

            if (s[0] != '-')
            {
                return false;
            }

            if (!Char.IsLetter(s[1]))
            {
                return false;
            }

            for (var i = 2; i < s.Length; i++)
            {
                if (!Char.IsLetterOrDigit(s[i]) && s[i] != '_')
                {
                    return false;
                }
            }

            return true;
        }
    }
}
