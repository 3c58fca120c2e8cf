/*
 * Parse-tree listener that turns each visited error node into an ErrorMessage at the offending
 * token's line and column, returned by GetErrors.
 */
using System.Collections.Generic;
using Antlr4.Runtime.Misc;
using Antlr4.Runtime.Tree;


namespace Dravevio.Robotics.Parsers.ips {
  public class IpsSyntaxWalker : IpsParserBaseListener {

    private List<ErrorMessage> _error = new List<ErrorMessage>();

    public override void VisitErrorNode([NotNull] IErrorNode node) {
      this._error.Add(ErrorMessageFactory.Create(node.GetText(), node.Symbol.Line, node.Symbol.Column, 1));
    }


    public IEnumerable<ErrorMessage> GetErrors() {
      return this._error;
    }

  }
}
