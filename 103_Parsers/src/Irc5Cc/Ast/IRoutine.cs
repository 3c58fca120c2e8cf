/*
 * Describes a parsed routine: name, arguments, converted statements, scope and error state, plus
 * code to emit before and after it and its comments.
 */
using System.Collections.Generic;
using Irony.Ast;
using Irony.Parsing;
using Irony.Interpreter;

namespace Parsers.Irc5Cc.Ast
{
	public interface IRoutine
	{
		string Name { get; }
		string Args { get; }
		IEnumerable<ISetTmStatment> Statments { get; }
		bool HaveErrors { get; }
		bool IsLocal { get; }
		bool HasArgs { get; }
		IEnumerable<string> GetCodeAtEnd();
		IEnumerable<string> GetCodeAtStart();
		IEnumerable<string> GetComments();
		ParserException GetError();
	}
}
