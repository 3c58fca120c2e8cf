/*
 * Parses source with an Irony parser built on RapidGrammar. ParseModule parses only the text from
 * the first "proc" to the last "endproc". It turns the rest of the module into a composite format
 * string, with that routine replaced by {0}. ParseRoutine parses text without any module template.
 */
using System;
using System.Collections.Generic;
using Irony.Parsing;

namespace Parsers.Irc5Cc
{
    public class Parser
    {
        private readonly Irony.Parsing.Parser _parser;

        public Parser()
        {
            _parser = new Irony.Parsing.Parser(new LanguageData(new RapidGrammar()));
        }

        public Ast.Module ParseModule(string sourceText)
        {
            var begin = sourceText.IndexOf("proc", 0, StringComparison.OrdinalIgnoreCase);
            var end = sourceText.LastIndexOf("endproc", StringComparison.OrdinalIgnoreCase) + "endproc".Length;
            // LastIndexOf returns -1 when endproc is missing, which makes end 6, less than the
            // keyword's length of 7.
            if (begin == -1 || end < "endproc".Length)
            {
                throw new ParserException("Could not find proc and endproc inside module");
            }

            var routine = sourceText.Substring(begin, end - begin);

            // The marker is put in before braces are doubled, so the {0} added afterwards stays a
            // single placeholder. Doubling lets literal braces in the module survive string
            // formatting.
            var text = sourceText.Replace(routine, "1tempName2");
            text = text.Replace("{", "{{");
            text = text.Replace("}", "}}");
            text = text.Replace("1tempName2", "{0}");
            var tree = _parser.Parse(routine);

            return new Ast.Module(tree, text);
        }

        public Ast.Module ParseRoutine(string ccSeq)
        {
            var tree = _parser.Parse(ccSeq);
            return new Ast.Module(tree, null);
        }

        public IEnumerable<ParserMessage> ParseForErrors(string sourceText)
        {
            var tree = _parser.Parse(sourceText);
            var res = new List<ParserMessage>();
            foreach (var item in tree.ParserMessages)
            {
                res.Add(new ParserMessage(item));
            }
            return res;
        }

    }
}
