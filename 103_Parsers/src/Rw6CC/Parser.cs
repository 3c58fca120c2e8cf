/*
 * Creates one Irony parser for the Rw6CC grammar and reuses it to wrap each source string's parse
 * tree in a Routine.
 */
using Irony.Parsing;
using Parsers.Rw6CC.ASt;

namespace Parsers.Rw6CC
{
    public class Parser
    {
        Irony.Parsing.Parser _parser;

        public Parser()
        {
           _parser = new Irony.Parsing.Parser(new LanguageData(new Rw6CCGrammar()));
        }

        public Routine ParseRoutine(string ccSeq)
        {
            var parseTree =  _parser.Parse(ccSeq);
            return new Routine(parseTree);
        }
    }
}
