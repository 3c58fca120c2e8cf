using System;
using System.Text;
using RobotStudio.Services.RobApi.Internal;
namespace RobotStudio.Services.RobApi
{
	/// <summary>
	/// Class for containining a common argument for data templates.
	/// </summary>
	public class RobDataTemplateArgument 
	{
		private string _argname;
		private string _argsym;
		private bool _local;
		private string _datvalue;
		private int _argno;
		private bool _required;
		private bool _decData;
		private string _dattype;
		private string _objtype;
		private string _ndim;

		/// <summary>
		/// Gets or sets the name of the argument.
		/// </summary>
		/// <value>A name</value>
		public string Name
		{
            get { return _argsym; }
            set { _argsym = value; }
		}

		/// <summary>
		/// Gets or sets a value indication if the argument is local.
		/// </summary>
		public bool Local
		{
			get { return _local; }
            set { _local = value; }
		}

		/// <summary>
		/// Gets or sets the argument value as a string.
		/// </summary>
		/// <value>A value in string format</value>
		public string Value
		{
            get { return _datvalue; }
            set { _datvalue = value; }
        }

		/// <summary>
		/// the type of the argument.
		/// </summary>
		public string DataType
		{
            get { return _dattype; }
		}

		internal RobDataTemplateArgument(string dataType, string template)
		{

			// Drops the first two and the last character, then splits on '{'; each of the nine
			// pieces must start with its field and end at a '}'.
			string[] argValues = template.Substring(2,template.Length-3).Split(new char[] {'{'});

			// Check the element count
			if (argValues.Length != 9)
			{
				throw new Exception(GetType().ToString() + "::DataTemplate(dataType, template='" + template + "': Wrong element count");
			}

			// Each field runs up to its first '}', so a field holding '}' is cut short there; a
			// missing '}' makes Substring throw.
			_argno = int.Parse(argValues[0].Substring(0,argValues[0].IndexOf('}')));
			_required = bool.Parse(argValues[1].Substring(0,argValues[1].IndexOf('}')).ToLower());
			_argname = argValues[2].Substring(0,argValues[2].IndexOf('}'));
			_decData = bool.Parse(argValues[3].Substring(0,argValues[3].IndexOf('}')).ToLower());
			_argsym = argValues[4].Substring(0,argValues[4].IndexOf('}'));
			_datvalue   = argValues[5].Substring(0,argValues[5].IndexOf('}'));
			_dattype = argValues[6].Substring(0,argValues[6].IndexOf('}'));
			_objtype = argValues[7].Substring(0,argValues[7].IndexOf('}'));
			// Any object type containing "local", in any case, marks the argument local; the text
			// can also carry "const", "pers" or "var".
			_local = (_objtype.ToLower().IndexOf("local") == -1) ? false : true;
			_ndim    = argValues[8].Substring(0,argValues[8].IndexOf('}'));
		}
		/// <summary>
		/// Gets or sets the type of class the argument is defined by. Variable, Persistent or Constant.
		/// </summary>
		public RobSymbolType SymbolType
		{
			get
			{
				// Checks run in this order, so a type containing both "const" and "var" reads as
				// Constant.
				if(_objtype.ToLower().IndexOf("const") != -1)
					return RobSymbolType.Constant;
				
				if(_objtype.ToLower().IndexOf("pers") != -1)
					return RobSymbolType.Persistent;

				if(_objtype.ToLower().IndexOf("var") != -1)
					return RobSymbolType.Variable;

				return RobSymbolType.NoSymbol;
			}
			set
			{
				switch(value)
				{
					case RobSymbolType.Constant:
						_objtype = "const";
						break;
					case RobSymbolType.Variable:
						_objtype = "var";
						break;
					case RobSymbolType.Persistent:
						_objtype = "pers";
						break;
					default:
						// NoSymbol cannot be set back, although the getter can return it.
						throw new Exception("Unsupported SymbolType. value = '" + value.ToString() + "'");

				}
			}
		}

		/// <summary>
		/// Converts the argument to a string.
		/// </summary>
		/// <returns>A string representing the argument.
		/// The string will look like e.g; "CONST num nAxis_num:=9"
		/// </returns>
		public override string ToString()
		{
			StringBuilder builder = new StringBuilder();
			if(_local)
			{
				builder.Append("LOCAL");
				builder.Append(" ");
			}
			// NoSymbol is printed as VAR, so an argument with no recognised object type still
			// prints as a declaration.
			switch(SymbolType)
			{
				case RobSymbolType.Constant:
					builder.Append("CONST");
					break;
				case RobSymbolType.Variable:
					builder.Append("VAR");
					break;
				case RobSymbolType.Persistent:
					builder.Append("PERS");
					break;
                case RobSymbolType.NoSymbol:
                    builder.Append("VAR");
                    break;

				default:
					throw new RobApiException(-1, "DataTemplateArgument(): Unsupported SymbolType ='" + SymbolType.ToString() + "'");

			}
			builder.Append(" ");
			builder.Append(DataType);
			builder.Append(" ");
			builder.Append(Name);
			// Throws if Value is null; an empty value prints the declaration without ":=".
			if(Value.Length > 0)
			{
				builder.Append(":=");
				builder.Append(Value);
			}
			return builder.ToString();
		}		
	}
}
