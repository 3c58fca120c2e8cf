/*
 * Holds the attributes of one symbol record, each kept as a string, including counts, dimensions,
 * flags and URLs. Only code in this assembly can set them.
 */
using Antlr4.Runtime;
using System;

namespace Dravevio.Robotics.Parsers.Rapid.RobApi2
{
    internal class SymbolData
    {
		public SymbolData()
		{ }
		public String Altnum
		{
			get;
			internal set;
		}
		public String ComNum
		{
			get;
			internal set;
		}
		public String DatTyp
		{
			get;
			internal set;
		}
		public String Dim
		{
			get;
			internal set;
		}
		public String Linked
		{
			get;
			internal set;
		}
		public String Local
		{
			get;
			internal set;
		}
		public String Mode
		{
			get;
			internal set;
		}
		public String Name
		{
			get;
			internal set;
		}
		public String Named
		{
			get;
			internal set;
		}
		public String Ncom
		{
			get;
			internal set;
		}
		public String Ndim
		{
			get;
			internal set;
		}
		public String Npar
		{
			get;
			internal set;
		}
		public String Parnum
		{
			get;
			internal set;
		}
		public String Rdonly
		{
			get;
			internal set;
		}
		public String Required
		{
			get;
			internal set;
		}
		public String Size
		{
			get;
			internal set;
		}
		public String SymbUrl
		{
			get;
			internal set;
		}
		public String SymTyp
		{
			get;
			internal set;
		}
		public String Taskpers
		{
			get;
			internal set;
		}
		public String Taskvar
		{
			get;
			internal set;
		}
		public String TypUrl
		{
			get;
			internal set;
		}
		public String ValTyp
		{
			get;
			internal set;
		}
	}
}
