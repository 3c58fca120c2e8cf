/*
 * Collects syntax errors from ANTLR into a list of ErrorMessage records that callers read through
 * GetErrors. Errors whose offending symbol is an int keep ANTLR's own message. Errors whose
 * offending symbol is a token are reworded using the parser's rule invocation stack and the tokens
 * it expects next, and keep ANTLR's message when no case matches.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Dravevio.Robotics.Parsers.ips.Table;
using Antlr4.Runtime;


namespace Dravevio.Robotics.Parsers.ips {

  public class IpsErrorListner : IAntlrErrorListener<int>, IAntlrErrorListener<IToken> {

    /// <summary>
    /// Both SyntaxError overloads append here, so errors stay in the order they were reported.
    /// </summary>
    private List<ErrorMessage> _error = new List<ErrorMessage>();

    public void SyntaxError(TextWriter output, IRecognizer recognizer, int offendingSymbol, int line, int charPositionInLine, string msg, RecognitionException e) {
      this._error.Add(ErrorMessageFactory.Create(msg, line, charPositionInLine, 1));
    }


    /// <summary>
    /// Hands back the list itself, not a copy, so errors reported later still show up in it.
    /// </summary>
    public IEnumerable<ErrorMessage> GetErrors() {
      return this._error;
    }


    public void SyntaxError(TextWriter output, IRecognizer recognizer, IToken offendingSymbol, int line, int charPositionInLine, string msg, RecognitionException e) {
      // The cast requires the recognizer to be a Parser; entry 0 of the stack is the innermost
      // rule.
      var currentRule = ((Parser)recognizer).GetRuleInvocationStack();
      var possibleTokens = ((Parser)recognizer).GetExpectedTokensWithinCurrentRule();

      // One entry means only the outermost rule is running; ANTLR's message then picks between the
      // header hint and the device-section hint.
      if (currentRule.Count == 1) {
        if (msg.Contains("IPSCFG")) {
          this._error.Add(ErrorMessageFactory.Create(
            string.Format("Unexpected input '{0}'. Expected to find 'IPS:CFG_2.0::' at start of file.", offendingSymbol.Text),
            line, charPositionInLine, 1));
        }
        else {
          this._error.Add(ErrorMessageFactory.Create(
            string.Format("Unexpected input '{0}'. Expected to find a device section. Is a ':' missing at end or is keyword misspelled", offendingSymbol.Text),
            line, charPositionInLine, 1));

        }
      }
      else if (currentRule[0].EndsWith("Section") || (currentRule.Count > 2 && currentRule[1].EndsWith("Section"))) {
        // Reached when the innermost rule is a ...Section rule, or when its caller is one and the
        // stack has more than two entries.
        this._error.Add(ErrorMessageFactory.Create(
          string.Format("Unexpected input '{0}'. Expected to find an argument for a device e.g '-name'.", offendingSymbol.Text),
          line, charPositionInLine, 1));
      }
      else if (currentRule[0].StartsWith("devName")) {
        // Inside a devName rule, expected token type 97 gives the missing-string message;
        // otherwise the offending symbol is reported as an illegal character.
        if (possibleTokens.Contains(97)) {
          this._error.Add(ErrorMessageFactory.Create(
            string.Format("Unexpected input '{0}'. Expected to find a string '\"<devName>\"'", offendingSymbol.Text),
            line, charPositionInLine, 1));
        }
        else {
          this._error.Add(ErrorMessageFactory.Create(
            string.Format("Unexpected input '{0}' inside <devName>. <devName> can only contain alphanumeric chars, '/', ':', '(x-x)'", offendingSymbol.Text),
            line, charPositionInLine, 1));
        }
      }
      else if (possibleTokens.Contains(95)) {
        // Only checked when no rule-based case matched, and 95 is tested before 97.
        this._error.Add(ErrorMessageFactory.Create(
          string.Format("Unexpected input '{0}'. Expected to find a number", offendingSymbol.Text),
          line, charPositionInLine, 1));
      }
      else if (possibleTokens.Contains(97)) {
        this._error.Add(ErrorMessageFactory.Create(
          string.Format("Unexpected input '{0}'. Expected to find a string '\"<devName>\"'", offendingSymbol.Text),
          line, charPositionInLine, 1));
      }
      else {
        this._error.Add(ErrorMessageFactory.Create(msg, line, charPositionInLine, 1));
      }
    }
  }
}
