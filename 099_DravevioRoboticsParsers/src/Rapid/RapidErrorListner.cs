/*
 * Turns ANTLR syntax errors into ErrorMessage objects, keeping them in its own list while
 * ErrorMessageFactory also forwards each one to the shared listener, if one is set. Lexer errors,
 * whose offending symbol is an int, become R900. For parser errors, when token type 75 is among
 * those expected in the current rule and the exception carries a rule context, the error is
 * rewritten as R901 "expecting ';'" and placed at the end of that rule's last token. Every other
 * parser error is reported as R902 with ANTLR's own message and position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Antlr4.Runtime;
using System.IO;
namespace Dravevio.Robotics.Parsers.Rapid
{
    class RapidErrorListner : IAntlrErrorListener<int>, IAntlrErrorListener<IToken>
    {
        List<ErrorMessage> _error = new List<ErrorMessage>();
        public IEnumerable<ErrorMessage> GetErrors()
        {
            return _error;
        }
        public void SyntaxError(TextWriter output, IRecognizer recognizer, int offendingSymbol, int line, int charPositionInLine, string msg, RecognitionException e)
        {
            _error.Add(ErrorMessageFactory.Create("R900", msg, line, charPositionInLine, Severity.Error));
        }

        public void SyntaxError(TextWriter output, IRecognizer recognizer, IToken offendingSymbol, int line, int charPositionInLine, string msg, RecognitionException e)
        {
            // The token overload is only called for parser errors, so the recognizer is cast to
            // Parser to query the expected tokens.
            Parser parser = (Parser) recognizer;
            var stack = parser.GetRuleInvocationStack();

            var expectedTokens = parser.GetExpectedTokensWithinCurrentRule();
            if (expectedTokens.Contains(75))
            {
                ParserRuleContext context = null;
                // e can be null, and then no context is available and the error falls through to
                // R902.
                if (e != null)
                {
                    context = e.Context as ParserRuleContext;
                }
                if (context != null)
                {
                    if(context.Stop!=null)
                    {
                        // The column of the last character of the rule's stop token.
                        _error.Add(ErrorMessageFactory.Create("R901",
                            $"mismatched input '{offendingSymbol.Text}' expecting ';'",
                            context.Stop.Line, context.Stop.Column + context.Stop.StopIndex - context.Stop.StartIndex));
                    }
                    else
                    {
                        // Stop is null when the rule has not been completed, so the start token is
                        // used instead; for example, a start token at column 4 spanning StartIndex
                        // 10 to StopIndex 12 puts the error at column 6.
                        _error.Add(ErrorMessageFactory.Create("R901",
                            $"mismatched input '{offendingSymbol.Text}' expecting ';'",
                            context.Start.Line, context.Start.Column + context.Start.StopIndex - context.Start.StartIndex));
                    }
                    
                }
                else
                {
                    _error.Add(ErrorMessageFactory.Create("R902",
                        msg, line, charPositionInLine));
                }
            }
            else
            {
                // Uses ANTLR's message and position unchanged, with the factory's default severity
                // of Error.
                _error.Add(ErrorMessageFactory.Create("R902", 
                    msg, line, charPositionInLine));
            }
        }
    }
}
