/*
 * Wraps a procedure that failed to parse so it can still be reported through IRoutine. It keeps
 * the exception and the procedure's raw source with one indent level removed per line, flags
 * itself as erroneous, and exposes no arguments, statements or comments.
 */
using System;
using System.Collections.Generic;
using Irony.Ast;
using Irony.Parsing;
using Irony.Interpreter;

namespace Parsers.Irc5Cc.Ast
{
	class ErrorRoutine : IRoutine
	{
		private string _name;
		private ParseTree _tree;
		private ParseTreeNode _procNode;
		private Module _module;
		private string _procText;
		private ParserException _ex;
		
		public ErrorRoutine(ParseTree tree, ParseTreeNode procNode, Module module, ParserException ex)
		{
			_ex = ex;
			_module = module;
			_tree = tree;
			_procNode = procNode;
			bool inside = module != null ? true : false;
			// Cuts the procedure's exact span from the full source, then trims trailing
			// whitespace.
			string text = tree.SourceText.Substring(procNode.Span.Location.Position, procNode.Span.Length).TrimEnd();
			_procText = RemoveTabs(text, inside);
			
			// Takes the name from the third child's token; a node with fewer children throws here.
			_name = procNode.ChildNodes[2].Token.Text;
		}
		
		private string RemoveTabs(string text,bool insideModule)
		{
			if(insideModule)
			{
				// Only tabs following a CRLF are removed, so the first line and LF-only text keep
				// their indentation.
				return text.Replace("\r\n\t\t","\r\n");
			}
			return text.Replace("\r\n\t","\r\n");
		}
		
		public string Name
		{
			get { return _name; }
		}
		
		public string Args
		{
			get { return ""; }
		}

		public IEnumerable<ISetTmStatment> Statments
		{
			get { return new List<ISetTmStatment>(); }
		}
		
		public bool IsLocal
		{
			get { return false; }
		}
		
		public bool HasArgs
		{
			get { return false; }
		}
		
		public bool HaveErrors
		{
			get { return true; }
		}
		
		public IEnumerable<string> GetCodeAtEnd()
		{
			return new List<string>();
		}
		
		public IEnumerable<string> GetCodeAtStart()
		{
			List<string> ret = new List<string>();
			// The whole procedure text goes out as one string.
			ret.Add(_procText);
			return ret;
		}
		
		public IEnumerable<string> GetComments()
		{
			return new List<string>();
		}
		
		public ParserException GetError()
		{
			return _ex;
		}
	}
}
