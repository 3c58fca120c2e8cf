/*
 * Recognises settmSignal procedure calls in the parse tree and holds their parsed arguments:
 * signal name, numeric value, dt time and optional reset and wait flags. Create is the entry
 * point. It returns a SetTmStatment for a plain call, a ComplexSetTmStatment for an if statement
 * holding exactly one such call, and null for any other statement. It throws ParserException for
 * calls with missing or unsupported arguments. Numbers are parsed with a shared culture fixed to a
 * dot decimal separator, and the dt argument's source span is kept so the if template can replace
 * it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Irony.Parsing;
using System.Linq;

namespace Parsers.Irc5Cc.Ast
{
    public class SetTmStatment : ISetTmStatment
    {
        private readonly List<string> _code = new List<string>();
        private double _value = double.NaN;
        private double _dtTime = double.NaN;
        private string _signalName;
        private bool _signalNameIsVariable;
        private static System.Globalization.CultureInfo _enculture;
        private string _valueString;
        private string _dtTimeString;
        private bool _reset;
        private bool _wait;
        private TokenList _comments;
        private SourceSpan _locationOfDtTime;

        /// <summary>
        /// The culture is built once for all instances. Fixing "." as the decimal separator makes
        /// "0.5" parse the same whatever the machine's culture.
        /// </summary>
        static SetTmStatment()
        {
            _enculture = System.Globalization.CultureInfo.CreateSpecificCulture("EN");
            _enculture.NumberFormat.NumberDecimalSeparator = ".";
            _enculture.NumberFormat.NumberGroupSeparator = ",";
        }

        internal SetTmStatment(string signalName, bool signalNameIsVariable, string value, string dtTime, bool reset, bool wait, TokenList tokenList, SourceSpan locationOfDtTime)
        {
            _signalNameIsVariable = signalNameIsVariable;
            _locationOfDtTime = locationOfDtTime;
            _signalName = signalName;
            _valueString = value;
            _dtTimeString = dtTime;
            // double.TryParse stores 0 when the text does not parse, so a value or dt that fails
            // to parse reads as 0 rather than NaN.
            double.TryParse(value, NumberStyles.Number, _enculture, out _value);
            double.TryParse(dtTime, NumberStyles.Number, _enculture, out _dtTime);
            _reset = reset;
            _wait = wait;
            _comments = tokenList;
        }

        internal SourceSpan LocationOfDtTime
        {
            get { return _locationOfDtTime; }
        }

        public bool WaitFlag
        {
            get { return _wait; }
        }

        public bool ResetFlag
        {
            get { return _reset; }
        }

        public double Value
        {
            get { return _value;}
        }

        public double DtTime
        {
            get { return _dtTime; }
        }

        public string SignalName
        {
            get { return _signalName; }
        }

        internal static ISetTmStatment Create(
            ParseTree tree,
            ParseTreeNode node, bool insideModule)
        {
            // An if statement is searched recursively through the statement list in its fourth
            // child. Matching results are collected, and only a single one is accepted.
            if (node.ChildNodes[0].Term.Name == "compoundStatement" &&
                node.ChildNodes[0].ChildNodes[0].Term.Name == "ifStatement")
            {
                var ifStatment = node.ChildNodes[0].ChildNodes[0];
                var compoundStatment = ifStatment.ChildNodes[3]; // Stat List
                var statments = new List<ISetTmStatment>();
                foreach (var exprChildNode in compoundStatment.ChildNodes)
                {
                    var res = Create(tree, exprChildNode, insideModule);
                    if (res != null)
                    {
                        statments.Add(res);
                    }
                }

                // The whole if statement text, with its comments and span, goes to the wrapper,
                // which turns it into a template.
                if (statments.Count == 1)
                {
                    var statment = tree.SourceText.Substring(node.Span.Location.Position, node.Span.Length);

                    return new ComplexSetTmStatment(statments.FirstOrDefault(), statment, insideModule, node.Comments.Select(x => x.Text), node.Span);
                }
                // With no settmSignal inside, the if falls through to the check below, which does
                // not match a compound statement, so null is returned.
                if (statments.Count > 1)
                {
                    throw new ParserException("Do not support multiple setTmSignal inside if", node.Span.Location);
                }
            }


            if (node.ChildNodes[0].Term.Name == "simpleStatement" &&
        node.ChildNodes[0].ChildNodes[0].Term.Name == "procedureCall")
            {

                var procedureCall = node.ChildNodes[0].ChildNodes[0];
                // Any other procedure name falls through to return null, leaving the statement to
                // be kept as plain code.
                if (procedureCall.ChildNodes[0].Token.Text.Equals("settmSignal", StringComparison.OrdinalIgnoreCase))
                {
                    var actParList = procedureCall.ChildNodes[1];
                    if (actParList.ChildNodes.Count == 0)
                    {
                        throw new ParserException(string.Format("SetTmSignal is missing arguments, Text:{0}", tree.SourceText.Substring(node.Span.Location.Position,
                                            node.Span.Length)), node.Span.Location);
                    }
                    var signalName = tree.SourceText.Substring(actParList.ChildNodes[0].Span.Location.Position,
                            actParList.ChildNodes[0].Span.Length);

                    // May rewrite signalName by stripping its quotes.
                    bool signalNameIsVariable = CheckSignalName(node, ref signalName);

                    var expList = actParList.ChildNodes[1];
                    // At least the value and dt arguments must follow the signal name; fewer
                    // arguments throw.
                    if (expList.ChildNodes.Count < 2)
                    {
                        throw new ParserException(string.Format("SetTmSignal is missing arguments, Text:{0}", tree.SourceText.Substring(node.Span.Location.Position,
                                            node.Span.Length)), node.Span.Location);
                    }

                    var valueText = expList.ChildNodes[0].FindTokenAndGetText();
                    // A leading minus is kept by reading the argument from the source text. Its
                    // span starts at the comma before it, so reading starts one character later,
                    // e.g. ", -5" gives " -5".
                    if (valueText.First() == '-')
                    {
                        valueText = tree.SourceText.Substring(expList.ChildNodes[0].Span.Location.Position + 1,
                            expList.ChildNodes[0].Span.Length - 1);
                    }
                    else if (!Char.IsDigit(valueText.First()))
                    {
                        throw new ParserException(string.Format("SetTmSignal has wrong arguments, Text:{0}", tree.SourceText.Substring(node.Span.Location.Position,
                                            node.Span.Length)), node.Span.Location);
                    }

                    // Unlike the value, dt must start with a digit, so a negative dt is rejected.
                    var dtTimeText = expList.ChildNodes[1].FindTokenAndGetText();
                    if (!Char.IsDigit(dtTimeText.First()))
                    {
                        throw new ParserException(string.Format("SetTmSignal has wrong arguments, Text:{0}", tree.SourceText.Substring(node.Span.Location.Position,
                                            node.Span.Length)), node.Span.Location);
                    }
                    // The dt span is stored so the if template and Location can point at it.
                    var locationOfDtTime = expList.ChildNodes[1].Span;
                    var reset = false;
                    var wait = false;
                    if (expList.ChildNodes.Count > 2)
                    {
                        // Each extra argument must be reset or wait, compared case-insensitively.
                        // Repeating one just sets the flag again, and anything else throws. The
                        // word is read from one of two node shapes. A FuncArgAfterComma node with
                        // a single child leaves the word empty, which also throws.
                        for (int i = 2; i < expList.ChildNodes.Count; i++)
                        {
                            var statement = string.Empty;
                            if (expList.ChildNodes[i].ChildNodes[0].Term.Name == "FuncArgAfterComma")
                            {
                                if (expList.ChildNodes[i].ChildNodes[0].ChildNodes[0].ChildNodes.Count > 1)
                                {

                                    statement = expList.ChildNodes[i].ChildNodes[0].ChildNodes[0].ChildNodes[1].FindTokenAndGetText();
                                }
                            }
                            else
                            {
                                statement = expList.ChildNodes[i].ChildNodes[0].ChildNodes[1].FindTokenAndGetText();
                            }

                            if (statement.Equals("reset", StringComparison.OrdinalIgnoreCase))
                            {
                                reset = true;
                                continue;
                            }

                            if (statement.Equals("wait", StringComparison.OrdinalIgnoreCase))
                            {
                                wait = true;
                                continue;
                            }

                            throw new ParserException(string.Format("SetTmSignal has wrong arguments, Text:{0}", tree.SourceText.Substring(node.Span.Location.Position,
                                            node.Span.Length)), node.Span.Location);
                        }
                    }

                    return new SetTmStatment(signalName, signalNameIsVariable, valueText, dtTimeText, reset, wait, node.Comments, locationOfDtTime);

                }
            }

            return null;
        }

        /// <summary>
        /// Returns whether the name is a variable. A quoted literal has its first and last
        /// characters removed, so "do1" in quotes becomes do1. An unquoted name is a variable and
        /// must start with a letter. A quote left after stripping means an expression such as "a" +
        /// "b" and throws, as does an empty or whitespace name.
        /// </summary>
        private static bool CheckSignalName(ParseTreeNode node, ref string signalName)
        {
            var isVariable = false;
            if (!signalName.StartsWith("\""))
                isVariable = true;
            else
            {

                signalName = signalName.Substring(1, signalName.Length - 2);
            }
            if (signalName.Contains('"'))
            {
                throw new ParserException(
                    string.Format("Do not support expressions in signalName. Found {0}", signalName),
                    node.Span.Location);
            }
            if (string.IsNullOrWhiteSpace(signalName) || (isVariable && !Char.IsLetter(signalName.FirstOrDefault())))
            {
                throw new ParserException(string.Format("Signal name is not supported. found {0}", signalName),
                    node.Span.Location);
            }
            return isVariable;
        }

        public IEnumerable<string> GetComments()
        {
            // Drops the first character of each comment text.
            return _comments.Select(x => x.Text.Substring(1));
        }

        public void AddCodeText(string codeText)
        {
            _code.Add(codeText);

        }

        public IEnumerable<string> GetCodeLines()
        {
            return _code;
        }


        public bool SignalNameIsVariable
        {
            get { return _signalNameIsVariable; }
        }


        public Location Location
        {
            // The statement's location is the start of its dt argument, not of the call.
            get { return new Location(_locationOfDtTime.Location); }
        }

    }
}
