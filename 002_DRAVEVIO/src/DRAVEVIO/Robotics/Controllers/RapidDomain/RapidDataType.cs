namespace DRAVEVIO.Robotics.Controllers.RapidDomain
{
	using System;
	using System.IO;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Text;
	using DRAVEVIO.Robotics;
	using DRAVEVIO.Robotics.Controllers;
	using DRAVEVIO.Robotics.Controllers.Properties;
	using DRAVEVIO.Robotics.Controllers.EventLogDomain;
	using DRAVEVIO.Robotics.Controllers.ConfigurationDomain;
	using DRAVEVIO.Robotics.Controllers.IOSystemDomain;
	using DRAVEVIO.Robotics.Controllers.FileSystemDomain;
	using DRAVEVIO.Robotics.Controllers.MotionDomain;
	#region RAPIDTYPES

	/// <summary>
	/// Represents a value of RAPID String type.
	/// </summary>
	/// <remarks>
	/// A <c>String</c> value includes an arbitrary character sequence which is delimited by 
	/// double quotation marks. Double quotation marks within the string are entered as two 
	/// successive double quotation marks.
	/// </remarks>
	[Serializable]
	public struct String : IRapidData, IConvertible
	{
		/// <summary>
		/// Creates a new instance of the String structure.
		/// </summary>
		/// <param name="value"></param>
		public String(string value)
		{
			// Assigned first because a struct constructor must set every field before calling an
			// instance method such as FillFromString.
			_value = string.Empty;
			FillFromString(value);
		}

		/// <summary>
		/// Gets an empty string.
		/// </summary>
		public static String Empty
		{
			get { return new String(string.Empty); }
		}
		/// <summary>
		/// Gets or sets the actual string.
		/// </summary>
		public string Value
		{
			get
			{
				// A default-constructed struct leaves _value null, so the getter maps that to an
				// empty string and never returns null.
				if (_value == null) return string.Empty;
				return _value;
			}
			set
			{
				_value = (value != null) ? value : string.Empty;
			}
		}

		/// <summary>
		/// Converts the string to a regular .NET string.
		/// </summary>
		/// <param name="f"></param>
		/// <returns></returns>
		public static implicit operator string(String f)
		{
			return f.Value;
		}

		/// <summary>
		/// Gets a RAPID string data type.
		/// </summary>
		/// <param name="controller"></param>
		/// <returns></returns>
		public static RapidDataType GetDataType(Controller controller)
		{
			return (controller.Rapid.GetRapidDataType(BlockUrl.Create("RAPID/string")));
		}
		/// <summary>
		/// Parses a string and returns the RAPID string value it includes.
		/// </summary>
		/// <param name="value">A valid string value.</param>
		/// <returns>String. RAPID string value.</returns>
		public static String Parse(string value)
		{
			// The parameterless struct constructor leaves _value null; Fill then sets it through
			// FillFromString.
			String s = new String();
			s.Fill(value);
			return s;
		}
		/// <summary>
		/// If any doublequotations are present inside the string, they are replaced back to single quotations.
		/// </summary>
		/// <param name="value">String that needs to be trimmed</param>
		/// <returns></returns>
		public static string Trim(string value)
		{
			// Only strips one pair of enclosing quotes. A single character '"' passes the test
			// with length 1, and Substring(1, -1) then throws.
			if (value.Length > 0 && value[0] == '"' && value[value.Length - 1] == '"')
			{
				return value.Substring(1, value.Length - 2);
			}
			return value;
		}
		/// <summary>
		/// Determines whether a string is a valid RAPID string.
		/// </summary>
		/// <param name="value">String to convert.</param>
		/// <param name="result">Contains a RAPID string value if the conversion operation succeeds.</param>
		/// <returns>Boolean. <c>true</c> upon success, otherwise <c>false</c>.</returns>
		public static bool TryParse(string value, out String result)
		{
			try
			{
				result = Parse(value);
				return true;
			}
			catch
			{
				result = String.Empty;
				return false;
			}
		}
		/// <summary>
		/// Converts the String instance to a string. 
		/// </summary>
		/// <returns>string. A string version of the String.</returns>
		public override string ToString()
		{
			// Doubled quotes are not re-escaped here, so a value that holds a quote does not
			// round-trip through Parse unchanged.
			return '\"' + Value + '\"';
		}
		#region Implementation

		/// <summary>
		/// Fills the string from a string of characters.
		/// </summary>
		/// <param name="newValue">A string with characters.</param>
		public void FillFromString(string newValue)
		{
			// A null newValue throws NullReferenceException here. TryParse catches it and reports
			// false.
			int length = newValue.Length;
			// A quoted form such as "\"abc\"" loses its outer quotes. A length of at least 2 keeps
			// the lone "\"" out of this branch.
			if (length >= 2 && newValue[0] == '"' && newValue[length - 1] == '"')
			{
				_value = (newValue.Substring(1, length - 2));
			}
			else 
			{
				int i = newValue.IndexOf('"');
				// Text with no quote, or with a quote anywhere but the first character, is stored
				// as given. Only a leading quote without a matching closing quote is rejected.
				if (i > 0 || i < 0) 
				{
					_value = (newValue);
				}
				else
				{
					// Cleared before the throw, so a failed fill leaves an empty value rather than
					// the old one.
					_value = string.Empty;
					throw new RapidDataFormatException(string.Format(CultureInfo.CurrentCulture, Resources.BadRapidStringFormat, newValue));

				}
			}
		}
		
		/// <summary>
		/// Fills the data value from a data node received from the controller.
		/// </summary>
		/// <param name="root">Data node from which to fill the data value.</param>
		public void Fill(DataNode root)
		{
			FillFromString(root.Value);
		}

		/// <summary>
		/// Fills the string from a string of characters.
		/// </summary>
		/// <param name="value">A string of characters.</param>
		public void Fill(string value)
		{
            // The text goes through DataParser first, so the node value passed on may already
            // differ from the raw input.
            DataParser dp = new DataParser(value);
			Fill(dp.Parse());
		}

		/// <summary>
		/// Converts the string to a DataNode.
		/// </summary>
		/// <returns>DataNode. Converted data.</returns>
		public DataNode ToStructure()
		{
			return new DataNode(ToString());
		}
		#endregion

        #region IConvertible Members

        /// <summary>
        /// The IConvertible members parse the unquoted _value. On a default struct _value is null,
        /// and these Parse calls then throw ArgumentNullException.
        /// </summary>
        ulong IConvertible.ToUInt64(System.IFormatProvider provider)
        {
            return UInt64.Parse(_value, provider);
        }

        sbyte IConvertible.ToSByte(System.IFormatProvider provider)
        {
            return SByte.Parse(_value, provider);
        }

        double IConvertible.ToDouble(System.IFormatProvider provider)
        {
            return Double.Parse(_value, provider);
        }

        DateTime IConvertible.ToDateTime(System.IFormatProvider provider)
        {
            return DateTime.Parse(_value, provider);
        }

        float IConvertible.ToSingle(System.IFormatProvider provider)
        {
            return Single.Parse(_value, provider);
        }

        bool IConvertible.ToBoolean(System.IFormatProvider provider)
        {
            return Boolean.Parse(_value);
        }

        int IConvertible.ToInt32(System.IFormatProvider provider)
        {
            return Int32.Parse(_value, provider);
        }

        ushort IConvertible.ToUInt16(System.IFormatProvider provider)
        {
            return UInt16.Parse(_value, provider);
        }

        short IConvertible.ToInt16(System.IFormatProvider provider)
        {
            return Int16.Parse(_value, provider);
        }

        string IConvertible.ToString(System.IFormatProvider provider)
        {
            return _value;
        }

        byte IConvertible.ToByte(System.IFormatProvider provider)
        {
            return byte.Parse(_value, provider);
        }

        char IConvertible.ToChar(System.IFormatProvider provider)
        {
            // Only a one-character value converts to char. Any other length, including empty, is
            // an InvalidCastException.
            if (_value.Length==1)
            {
                return _value[0];
            }
            else
            {
                throw new InvalidCastException();
            }
        }

        long IConvertible.ToInt64(System.IFormatProvider provider)
        {
            return Int64.Parse(_value, provider);
        }

        TypeCode IConvertible.GetTypeCode()
        {
            return TypeCode.String;
        }

        decimal IConvertible.ToDecimal(System.IFormatProvider provider)
        {
            return Decimal.Parse(_value, provider);
        }

        /// <summary>
        /// ToType is not supported, so Convert.ChangeType to types outside the members above fails.
        /// </summary>
        object IConvertible.ToType(System.Type conversionType, System.IFormatProvider provider)
        {
            throw new NotSupportedException();
        }

        uint IConvertible.ToUInt32(System.IFormatProvider provider)
        {
            return UInt32.Parse(_value, provider);
        }

        #endregion

        #region Fields

        string _value;

        #endregion
    }

	/// <summary>
	/// Represents a value of RAPID Tooldata type.
	/// </summary>
	/// <remarks>
	/// <para>In all robot tasks contained in a RAPID program, there is a tooldata item with the
	/// identity <c>tool0</c> defined. The tooldata item <c>tool0</c> is located at the robot mounting
	/// flange. When making a new installation, and when no tool data has been defined, the
	/// tooldata <c>tool0</c> is used to define the tool characteristics.
	/// In order to control the position of the robot arm when program execution is stopped, you
	/// must also define a TCP (Tool Center Point) for the current tool. This TCP is defined by one
	/// of the following:</para>
	/// <list type="bullet">
	/// <item><description>a point clocked in the robot program</description></item>
	/// <item><description>a value given for the tooldata component <c>tframe.trans</c></description></item>
	/// </list>
	/// </remarks>
	[Serializable]
	public struct ToolData : IRapidData
	{
		#region Util methods

		/// <summary>
		/// Gets an empty tool data value.
		/// </summary>
		public static ToolData Empty
		{
			get
			{
				// Every field is assigned explicitly, because a local struct read without full
				// assignment does not compile.
				ToolData td;
				td._robhold = false;
				td.Tframe = Pose.Empty;
				td.Tload = LoadData.Empty;
				return td;
			}
		}

        /// <summary>
        /// Gets or sets whether the tool is held by the robot
        /// </summary>
        public bool Robhold
        {
            get { return _robhold; }
            set { _robhold = value; }
        }

		/// <summary>
		/// Gets the RAPID Tooldata type.
		/// </summary>
		/// <param name="controller"></param>
		/// <returns></returns>
		public static RapidDataType GetDataType(Controller controller)
		{
			return (controller.Rapid.GetRapidDataType(BlockUrl.Create("RAPID/tooldata")));
		}
		/// <summary>
		/// Parses a string and returns the RAPID tool data it includes.
		/// </summary>
		/// <param name="value">A valid tool data string.</param>
		/// <returns>ToolData. RAPID tool data.</returns>
		public static ToolData Parse(string value)
		{
			ToolData td = new ToolData();
			td.Fill2(value);
			return td;
		}
		/// <summary>
		/// Determines whether a string is valid tool data.
		/// </summary>
		/// <param name="value">String to convert.</param>
		/// <param name="result">Contains a tool data value if the conversion operation succeeds.</param>
		/// <returns>Boolean. <c>true</c> upon success, otherwise <c>false</c>.</returns>
		public static bool TryParse(string value, out ToolData result)
		{
			try
			{
				result = Parse(value);
				return true;
			}
			catch
			{
				result = Empty;
				return false;
			}
		}
		/// <summary>
		/// Converts the ToolData instance to a string.
		/// </summary>
		/// <returns>string. A string version of the tool data.</returns>
		public override string ToString()
		{
			// RAPID writes booleans as TRUE/FALSE, so the invariant "True" is upper-cased. The
			// order robhold, tframe, tload must match the index order used in Fill2.
			return TextHelper.CreateValues
				(_robhold.ToString(CultureInfo.InvariantCulture).ToUpperInvariant(), Tframe.ToString(), Tload.ToString());
		}
		#endregion

		#region Fill methods

		/// <summary>
		/// Fills the data value from a string of characters.
		/// </summary>
		/// <param name="newValue">Values to use when filling the data item.</param>
		[Obsolete("Use FillFromString2 instead.")]
		public void FillFromString(string newValue)
		{
			Fill(newValue);
		}

		/// <summary>
		/// Fills the data value from a data node received from the controller.
		/// </summary>
		/// <param name="root">Data node from which to fill the data value.</param>
		[Obsolete("Use Fill2(DataNode) instead.")]
		public void Fill(DataNode root)
		{
			IFormatProvider ic = CultureInfo.InvariantCulture;
			// Boolean.Parse is case-insensitive, so TRUE and FALSE from the controller are
			// accepted.
			bool robhold = Boolean.Parse(root.Children[0].Value);
			Pose tframe = new Pose();
			tframe.Fill(root.Children[1]);
			LoadData tload = new LoadData();
			tload.Fill(root.Children[2]);
			// Fields are assigned only after all three children parse, so a failure part-way
			// leaves the previous value intact.
			_robhold = robhold;
			this.Tframe = tframe;
			this.Tload = tload;
		}

		/// <summary>
		/// Fills the data value from a string.
		/// </summary>
		/// <param name="value">A string from which to fill the data item.</param>
		[Obsolete("Use Fill2(string) instead.")]
		public void Fill(string value)
		{
            DataParser dp = new DataParser(value);
            Fill(dp.Parse());
        }

        /// <summary>
        /// Fills the data value from a string of characters.
        /// </summary>
        /// <param name="newValue">Values to use when filling the data item.</param>
        public void FillFromString2(string newValue)
        {
            Fill2(newValue);
        }

        /// <summary>
        /// Fills the data value from a data node received from the controller.
        /// </summary>
        /// <param name="root">Data node from which to fill the data value.</param>
        public void Fill2(DataNode root)
        {
            try
            {
                // More than three children is rejected here. Fewer than three fails on indexing,
                // with ArgumentOutOfRangeException, which is then wrapped below.
                if (root.Children.Count > 3)        // A ToolData variable should contain exactly three elements
                    throw new RapidDataFormatException("String was not recognized as a valid ToolData");
                IFormatProvider ic = CultureInfo.InvariantCulture;
                bool robhold = Boolean.Parse(root.Children[0].Value);
                Pose tframe = new Pose();
                tframe.Fill2(root.Children[1]);
                LoadData tload = new LoadData();
                tload.Fill2(root.Children[2]);
                _robhold = robhold;
                this.Tframe = tframe;
                this.Tload = tload;
            }
            catch (Exception ex)
            {
                if (ex is System.FormatException ||
                    ex is System.NullReferenceException ||
                    ex is System.ArgumentNullException ||
                    ex is System.ArgumentOutOfRangeException ||
                    ex is RapidDataFormatException)
                {
                    // Only ex.InnerException is passed on, not ex, so the direct cause is dropped
                    // from the new exception. It is often null.
                    throw new RapidDataFormatException("String was not recognized as a valid " +
                        "ToolData", ex.InnerException);
                }
                // Some unknown exception got thrown. Just rethrow the original exception.
                throw;
            }
        }

        /// <summary>
        /// Fills the data value from a string.
        /// </summary>
        /// <param name="value">A string from which to fill the data item.</param>
        public void Fill2(string value)
        {
            try
            {
                DataParser dp = new DataParser(value);
                Fill2(dp.Parse());
            }
            catch (Exception ex)
            {
                if (ex is System.FormatException ||
                    ex is System.NullReferenceException ||
                    ex is System.ArgumentNullException ||
                    ex is System.ArgumentOutOfRangeException ||
                    ex is RapidDataFormatException)
                {
                    // The same wrapping as Fill2(DataNode). An exception already wrapped there is
                    // wrapped again here.
                    throw new RapidDataFormatException("String was "
                        + "not recognized as a valid ToolData", ex.InnerException);
                }
                // Some unknown exception got thrown. Just rethrow the original exception.
                throw;
            }
        }
        #endregion

		/// <summary>
		/// Converts the ToolData to a DataNode.
		/// </summary>
		/// <returns>DataNode. Converted data.</returns>
		public DataNode ToStructure()
		{
			IFormatProvider ic = CultureInfo.InvariantCulture;
			DataNode root = new DataNode(new List<DataNode>(3));
			// The boolean is stored in .NET form ("True"), unlike ToString, which upper-cases it.
			root.Children.Add(new DataNode(_robhold.ToString(ic)));
			root.Children.Add(Tframe.ToStructure());
			root.Children.Add(Tload.ToStructure());
			return root;
		}
		#region Instance fields 

		bool _robhold;
        /// <summary>
        /// Tool center point position and orientation relative the mounting flange.
        /// </summary>
		public Pose Tframe;
        /// <summary>
        /// Tool load data.
        /// </summary>
		public LoadData Tload;

		#endregion
	}

	/// <summary>
	/// Represents a user defined data type.
	/// </summary>
	public struct UserDefined : IRapidData
	{
		#region Constructors

		/// <summary>
		///  Creates a new instance of the UserDefined structure.
		/// </summary>
		/// <param name="controllerID"></param>
		/// <param name="dataType"></param>
        [Obsolete("No longer supported", true)]
		public UserDefined(string controllerID, string dataType) 
		{
			_type = null;
			_components = null;
		}
		/// <summary>
		/// Creates a new instance of the UserDefined structure.
		/// </summary>
		/// <param name="type">Rapid data type</param>
		public UserDefined(RapidDataType type) 
		{
			_type = type;
			_components = null;
		}
		#endregion

		#region Util methods

		/// <summary>
		/// Gets all component collection.
        /// Initializes the component array with default value.
		/// </summary>
		public IRapidData[] Components 
		{
			get
			{
                
                // The default record value is built lazily on first access. A UserDefined made
                // with default(UserDefined) has a null _type and throws NullReferenceException
                // here.
                if (_components == null) //initialize if the array is empty
                {
                    if (_type.IsRecord)
                    {
                        RapidDataType rapidDataType = _type;
                        string fillDataValue = "[";//start with the record sign

                        // Builds text such as "[[0,0,0],[1,0,0,0],0,0]" and parses it through
                        // Fill2, so defaults take the same path as controller data.
                        GetComponentsAndAppendDefaultValue(rapidDataType, ref fillDataValue);

                        fillDataValue += "]";
                        Fill2(fillDataValue);
                    }
                    else
                    {
                        // A non-record type gets an empty array. ToString and ToStructure still
                        // index or size from this array.
                        _components = Array.Empty<IRapidData>();
                    }
                }
				return _components;
			}
		}

        /// <summary>  
        /// This function recursively fetches all components of a rapid data type  
        /// and creates default value of each component based on the RapidDataType and 
        /// sets as the ucomponent value of the user defined payload.  
        /// Sample fillDataValue = "[[0,0,0],[1,0,0,0],0,0]"  
        /// </summary>  
        /// <param name="objRapidDataType">RapidDataType object of the payload</param>  
        /// <param name="fillDataValue">Passing the value as ref to form the record sign value for the payload.</param>  
        private void GetComponentsAndAppendDefaultValue(RapidDataType objRapidDataType, ref string fillDataValue)
        {
            // Each component appends its default followed by ','. That leaves a trailing comma
            // before the closing ']', and DataParser must accept it.
            foreach (var rapidSymbol in objRapidDataType.GetComponents())
            {
                switch (rapidSymbol.TypeBlockUrl.LastPart)
                {
                    case "/bool":
                        // Bool.Empty.Value.ToString() gives "False", not the upper-case RAPID
                        // form.
                        fillDataValue += Bool.Empty.Value.ToString() + ",";
                        break;
                    case "/confdata":
                        fillDataValue += ConfData.Empty.ToString() + ",";
                        break;
                    case "/extjoint":
                        fillDataValue += ExtJoint.Empty.ToString() + ",";
                        break;
                    case "/jointtarget":
                        fillDataValue += JointTarget.Empty.ToString() + ",";
                        break;
                    case "/loaddata":
                        fillDataValue += LoadData.Empty.ToString() + ",";
                        break;
                    case "/num":
                        fillDataValue += Num.Empty.ToString() + ",";
                        break;
                    case "/orient":
                        fillDataValue += Orient.Empty.ToString() + ",";
                        break;
                    case "/pos":
                        fillDataValue += Pos.Empty.ToString() + ",";
                        break;
                    case "/pose":
                        fillDataValue += Pose.Empty.ToString() + ",";
                        break;
                    case "/robjoint":
                        fillDataValue += RobJoint.Empty.ToString() + ",";
                        break;
                    case "/robtarget":
                        fillDataValue += RobTarget.Empty.ToString() + ",";
                        break;
                    case "/string":
                        fillDataValue += String.Empty.ToString() + ",";
                        break;
                    case "/tooldata":
                        fillDataValue += ToolData.Empty.ToString() + ",";
                        break;
                    case "/wobjdata":
                        fillDataValue += WobjData.Empty.ToString() + ",";
                        break;
                    case "/dnum":
                        fillDataValue += Dnum.Empty.ToString() + ",";
                        break;
                    case "/byte":
                        fillDataValue += Byte.Empty.ToString() + ",";
                        break;
                    default:
                        // Any type not listed here is treated as a nested record and expanded
                        // recursively. A non-record alias of an atomic type would produce "[]" for
                        // that component.
                        RapidDataType objComponent =
                                rapidSymbol.Rapid.GetDataType(rapidSymbol.TypeBlockUrl);
                        fillDataValue += "[";

                        GetComponentsAndAppendDefaultValue(objComponent, ref fillDataValue);

                        // The nested closing bracket is followed by a comma, like every other
                        // component.
                        fillDataValue += "],";
                        break;
                }
            }
        }
        /// <summary>
		/// Converts the Userdefined instance to a string.
		/// </summary>
		/// <returns>string. A string version of the UserDefined.</returns>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append('[');
			// Writes the first Length-1 items each followed by a comma, then the last one without.
			// An empty _components throws IndexOutOfRangeException here, and a null one throws
			// NullReferenceException.
			for (int i = 0; i < _components.Length - 1; i++) 
			{
				sb.Append(_components[i].ToString());
				sb.Append(',');
			}
			sb.Append(_components[_components.Length - 1].ToString());
			sb.Append(']');
			return sb.ToString();
		}
		#endregion

		#region IRapidData Members
		/// <summary>
		/// Fills the controller data value from a string of characters.
		/// </summary>
		/// <param name="newValue">Values to use when filling the controller data item.</param>
		[Obsolete("Use FillFromString2 instead.")]
		public void FillFromString(string newValue)
		{
            //this request uses the same code as if we received data from the controller,
            //as we receive in that form
            Fill(newValue);
		}

		/// <summary>
		/// Fills the controller data value from a data node received from the controller.
		/// </summary>
		/// <param name="root">Data node that contains the data from the controller.</param>
		[Obsolete("Use Fill2(DataNode) instead.")]
		public void Fill(DataNode root)
		{
			RapidSymbol[] objSymbols = _type.GetComponents();
			// The child count must equal the number of components in the type, so a partial record
			// is rejected.
			if (root.Children != null && root.Children.Count > 0 && root.Children.Count == objSymbols.Length)
			{
				IRapidData[] objComponents =
					CreateComponents(_type.Rapid, objSymbols, root);
				_components = objComponents;
			}
			else
			{
				throw new System.FormatException();
			}
		}

		/// <summary>
		/// Fills the controller data value from a string.
		/// </summary>
		/// <param name="value">A string from which to fill the controller data value.</param>
		[Obsolete("Use Fill2(string) instead.")]
		public void Fill(string value)
		{
            DataParser dp = new DataParser(value);
            DataNode dn = dp.Parse();
            Fill(dn);
		}

        /// <summary>
        /// Fills the controller data value from a string of characters.
        /// </summary>
        /// <param name="newValue">Values to use when filling the controller data item.</param>
        public void FillFromString2(string newValue)
        {
            //this request uses the same code as if we received data from the controller,
            //as we receive in that form
            Fill2(newValue);
        }

        /// <summary>
        /// Fills the controller data value from a data node received from the controller.
        /// </summary>
        /// <param name="root">Data node that contains the data from the controller.</param>
        public void Fill2(DataNode root)
        {
            try
            {
                RapidSymbol[] objSymbols = _type.GetComponents();
                // The count must match exactly, and Children must be present and non-empty. Any
                // other shape becomes a RapidDataFormatException.
                if (root.Children != null && root.Children.Count > 0 && root.Children.Count == objSymbols.Length)
                {
                    IRapidData[] objComponents =
                        CreateComponents(_type.Rapid, objSymbols, root);
                    _components = objComponents;
                }
                else
                {
                    throw new RapidDataFormatException("String was not recognized as a valid " +
                        "UserDefined");
                }
            }
            catch (Exception ex)
            {
                // IndexOutOfRangeException is wrapped here but not in Fill2(string), which only
                // sees it already wrapped.
                if (ex is RapidDataFormatException ||
                    ex is System.FormatException ||
                    ex is System.NullReferenceException ||
                    ex is System.ArgumentNullException ||
                    ex is System.ArgumentOutOfRangeException ||
                    ex is System.IndexOutOfRangeException)
                {
                    throw new RapidDataFormatException("String was not recognized as a valid " +
                        "UserDefined", ex.InnerException);
                }
                // Some unknown exception got thrown. Just rethrow the original exception.
                throw;
            }
        }

        /// <summary>
        /// Fills the controller data value from a string.
        /// </summary>
        /// <param name="value">A string from which to fill the controller data value.</param>
        public void Fill2(string value)
        {
            try
            {
                DataParser dp = new DataParser(value);
                DataNode dn = dp.Parse();
                Fill2(dn);
            }
            catch (Exception ex)
            {
                if (ex is RapidDataFormatException ||
                    ex is System.FormatException ||
                    ex is System.NullReferenceException ||
                    ex is System.ArgumentNullException ||
                    ex is System.ArgumentOutOfRangeException)
                {
                    throw new RapidDataFormatException("String was not recognized as a valid " +
                        "UserDefined", ex.InnerException);
                }
                // Some unknown exception got thrown. Just rethrow the original exception.
                throw;
            }
        }

        /// <summary>
		/// Converts the UserDefined to a DataNode.
		/// </summary>
		/// <returns mfc="DataNode">Converted data.</returns>
		public DataNode ToStructure()
		{
			// Uses _components directly. It is not filled lazily the way Components is, so this
			// throws if no fill has happened yet.
			DataNode root = new DataNode(new List<DataNode>(_components.Length));
			foreach (IRapidData component in _components)
			{
				root.Children.Add(component.ToStructure());
			}
			return root;
		}
		#endregion
        #region Private methods

        /// <summary>
        /// Creates components of a user defined data type.
        /// </summary>
        /// <param name="rapid">RAPID domain object.</param>
        /// <param name="symbols">Symbols from the data type.</param>
        /// <param name="value">Data node containing the actual data.</param>
        /// <returns>Return the array of components of data type</returns>
        private IRapidData[] CreateComponents(DRAVEVIO.Robotics.Controllers.Internal.RapidInternal rapid, RapidSymbol[] symbols, DataNode value)
        {
            IRapidData[] components = new IRapidData[symbols.Length];
            RapidDataFactory factory = rapid.DataFactory;
            for (int i = 0; i < components.Length; i++)
            {
                // The factory picks each component's concrete type from its symbol. Symbols and
                // children are paired by index.
                components[i] = factory.Create(symbols[i], value.Children[i]);
            }
            return components;
        }
        #endregion

        #region Instance fields

        IRapidData[] _components;
        RapidDataType _type;

        #endregion
    }


	/// <summary>
	/// Represents a value of RAPID Wobjdata type.
	/// </summary>
	/// <remarks>
	/// A wobjdata determines the workobject to which the robot is to be position-related when the
	/// instructions MoveL, MoveJ, etc. are executed.
	/// When the robot and external axes are in the same workobject, the output of the robot signal
	/// WorkArea (group of 8 signals) is set to the number (index) of the user frame currently used.
	/// </remarks>
	[Serializable]
	public struct WobjData : IRapidData
	{
		#region Utility methods
		/// <summary>
		/// Gets an empty RAPID WobjData value.
		/// </summary>
		public static WobjData Empty
		{
			get
			{
				WobjData wd;
				wd._robhold = false;
				wd._ufprog = false;
				// String.Empty here is the RAPID String struct, converted implicitly to an empty
				// .NET string.
				wd._ufmec = String.Empty;
				wd.Oframe = Pose.Empty;
				wd.Uframe = Pose.Empty;
				return wd;
			}
		}

		/// <summary>
		/// Gets or sets whether the workobject is held by the robot.
		/// </summary>
		public bool Robhold
		{
			get {return _robhold;}
			set {_robhold = value;}
		}

		/// <summary>
		/// Gets or sets whether the user frame is programmed.
		/// </summary>
		public bool Ufprog
		{
			get { return _ufprog; }
			set { _ufprog = value; }
		}

		/// <summary>
		/// Gets or sets the mechanical unit, a robot or external axes, which holds the workobject.
		/// </summary>
		public string Ufmec
		{
			get { return _ufmec; }
			set { _ufmec = value; }
		}

		/// <summary>
		/// Gets the RAPID WobjData type.
		/// </summary>
		/// <param name="controller"></param>
		/// <returns></returns>
		public static RapidDataType GetDataType(Controller controller)
		{
			return controller.Rapid.GetRapidDataType(BlockUrl.Create("RAPID/wobjdata"));
		}

		/// <summary>
		/// Parses a string and returns the WobjData it includes.
		/// </summary>
		/// <param name="value">A valid WobjData string.</param>
		/// <returns>WobjData. RAPID WobjData value.</returns>
		public static WobjData Parse(string value)
		{
			WobjData wd = new WobjData();
			wd.Fill2(value);
			return wd;
		}

		/// <summary>
		/// Determines whether a string is valid WobjData.
		/// </summary>
		/// <param name="value">String to convert.</param>
		/// <param name="result">Contains a WobjData if the conversion operation succeeds.</param>
		/// <returns>Boolean. <c>true</c> upon success, otherwise <c>false</c>.</returns>
		public static bool TryParse(string value, out WobjData result)
		{
			try
			{
				result = Parse(value);
				return true;
			}
			catch
			{
				result = Empty;
				return false;
			}
		}

		/// <summary>
		/// Converts the WobjData instance to a string. 
		/// </summary>
		/// <returns>String. A string version of the WobjData.</returns>
		public override string ToString()
		{
			// Ufmec is wrapped in quotes without escaping. ToString has no culture argument for
			// the booleans, which is harmless because bool text does not depend on culture.
			string ufmecStr = string.Format(CultureInfo.InvariantCulture, "\"{0}\"", Ufmec);
			return TextHelper.CreateValues(Robhold.ToString().ToUpperInvariant(), Ufprog.ToString().ToUpperInvariant(),
				ufmecStr, Uframe.ToString(), Oframe.ToString());
		}
		#endregion

		#region Fill methods

		/// <summary>
		/// Fills the data value from a string of characters.
		/// </summary>
		/// <param name="newValue">Values to use when filling the data item.</param>
		[Obsolete("Use FillFromString2 instead.")]
		public void FillFromString(string newValue)
		{
			Fill(newValue);
		}

		/// <summary>
		/// Fills the data value from a data node received from the controller.
		/// </summary>
		/// <param name="root">Data node from which to fill the data value.</param>
		[Obsolete("Use Fill2(DataNode) instead.")]
		public void Fill(DataNode root)
		{
			IFormatProvider ic = CultureInfo.InvariantCulture;
			bool robhold = Boolean.Parse(root.Children[0].Value);
			bool ufprog = Boolean.Parse(root.Children[1].Value);
			// Children[2] carries the mechanical unit name in quotes, and Trim removes them.
			string ufmec = String.Trim(root.Children[2].Value);
			Pose uframe = new Pose();
			uframe.Fill(root.Children[3]);
			Pose oframe = new Pose();
			oframe.Fill(root.Children[4]);
			_robhold = robhold;
			_ufprog = ufprog;
			this.Ufmec = ufmec;
			this.Uframe = uframe;
			this.Oframe = oframe;
		}

		/// <summary>
		/// Fills the data value from a string.
		/// </summary>
		/// <param name="value">A string from which to fill the data item.</param>
		[Obsolete("Use Fill2(string) instead.")]
		public void Fill(string value)
		{
            DataParser dp = new DataParser(value);
			Fill(dp.Parse());
		}

        /// <summary>
        /// Fills the data value from a string of characters.
        /// </summary>
        /// <param name="newValue">Values to use when filling the data item.</param>
        public void FillFromString2(string newValue)
        {
            Fill2(newValue);
        }

        /// <summary>
        /// Fills the data value from a data node received from the controller.
        /// </summary>
        /// <param name="root">Data node from which to fill the data value.</param>
        public void Fill2(DataNode root)
        {
            try
            {
                // More than five children is rejected. Fewer than five fails on indexing and is
                // wrapped below.
                if (root.Children.Count > 5)        // A WobjData variable should contain exactly five elements
                    throw new RapidDataFormatException("String was not recognized as a valid WobjData");
                IFormatProvider ic = CultureInfo.InvariantCulture;
                bool robhold = Boolean.Parse(root.Children[0].Value);
                bool ufprog = Boolean.Parse(root.Children[1].Value);
                string ufmec = String.Trim(root.Children[2].Value);
                Pose uframe = new Pose();
                uframe.Fill2(root.Children[3]);
                Pose oframe = new Pose();
                oframe.Fill2(root.Children[4]);
                // Nothing is assigned until every child has parsed, so a failed fill keeps the old
                // value.
                _robhold = robhold;
                _ufprog = ufprog;
                Ufmec = ufmec;
                Uframe = uframe;
                Oframe = oframe;
            }
            catch (Exception ex)
            {
                if (ex is System.FormatException ||
                    ex is System.NullReferenceException ||
                    ex is System.ArgumentNullException ||
                    ex is System.ArgumentOutOfRangeException ||
                    ex is RapidDataFormatException)
                {
                    throw new RapidDataFormatException("String was not recognized as a valid " +
                        "WobjData", ex.InnerException);
                }
                // Some unknown exception got thrown. Just rethrow the original exception.
                throw;
            }
        }

        /// <summary>
        /// Fills the data value from a string.
        /// </summary>
        /// <param name="value">A string from which to fill the data item.</param>
        public void Fill2(string value)
        {
            try
            {
                DataParser dp = new DataParser(value);
                Fill2(dp.Parse());
            }
            catch (Exception ex)
            {
                if (ex is System.FormatException ||
                    ex is System.NullReferenceException ||
                    ex is System.ArgumentNullException ||
                    ex is System.ArgumentOutOfRangeException ||
                    ex is RapidDataFormatException)
                {
                    throw new RapidDataFormatException("String was not recognized as a valid " +
                        "WobjData", ex.InnerException);
                }
                // Some unknown exception got thrown. Just rethrow the original exception.
                throw;
            }
        }
        #endregion

        /// <summary>
        /// Converts the WobjData to a DataNode.
        /// </summary>
        /// <returns>DataNode. Converted data.</returns>
        public DataNode ToStructure()
		{
			IFormatProvider ic = CultureInfo.InvariantCulture;
			DataNode root = new DataNode(new List<DataNode>(5));
			root.Children.Add(new DataNode(_robhold.ToString(ic)));
			root.Children.Add(new DataNode(_ufprog.ToString(ic)));
			// A null _ufmec, as on a default struct, throws NullReferenceException here.
			root.Children.Add(new DataNode(_ufmec.ToString(ic)));
			root.Children.Add(Uframe.ToStructure());
			root.Children.Add(Oframe.ToStructure());
			return root;
		}

		#region Instance fields

		bool _robhold;
		bool _ufprog;
		string _ufmec;
        /// <summary>
        /// User frame position and rotation.
        /// </summary>
		public Pose Uframe;
        /// <summary>
        /// User object position and rotation relative the user frame.
        /// </summary>
        public Pose Oframe;

		#endregion
	}

	#endregion

    #region Utility types

	/// <summary>
	/// Represents a dynamic array.
	/// </summary>
	class DynamicArray : RapidArray
	{
		private DynamicArrayEnumerator _enum;

		/// <summary>
		/// Creates a new instance of the DynamicArray class.
		/// </summary>
		/// <param name="data"></param>
		public DynamicArray(RapidData data) : base(data) {}

		/// <summary>
		/// Gets the value of the array item specified by the indices.
		/// </summary>
		public override IRapidData this[int z, int y, int x]
		{
			get 
			{
				// For rank below 3 a zero z index is sent as -1, and likewise y for rank below 2.
				// The unused dimensions are passed as -1.
				int iRank = this.Rank;
				return this.Data.ReadItem(
					(z == 0 && iRank < 3) ? -1 : this.TransformIndex(z),
					(y == 0 && iRank < 2) ? -1 : this.TransformIndex(y),
					this.TransformIndex(x));
			}
			set
			{
				int iRank = this.Rank;
				this.Data.WriteItem(value,
					(z == 0 && iRank < 3) ? -1 : this.TransformIndex(z),
					(y == 0 && iRank < 2) ? -1 : this.TransformIndex(y),
					this.TransformIndex(x));
			}
		}

		/// <summary>
		/// Gets an enumerator for the array.
		/// </summary>
		/// <returns></returns>
		public override System.Collections.IEnumerator GetEnumerator()
		{
			// The enumerator is stored in _enum. CheckArrayState throws once that field is null.
			return _enum = new DynamicArrayEnumerator(this);
		}

		private int TransformIndex(int index)
		{
			// Callers index from zero. The controller's base index is added, for example 0 becomes
			// 1 when BaseIndex is 1.
			return index + this.Data.BaseIndex;
		}

		#region DynamicArrayEnumerator Class

		private class DynamicArrayEnumerator : System.Collections.IEnumerator
		{
			private DynamicArray _array;
			private int _x, _y, _z;

			public DynamicArrayEnumerator(DynamicArray array) 
			{
				_array = array;
				Reset();
			}

			#region IEnumerator Members

			public void Reset()
			{
				int iRank = _array.Rank;
				switch (iRank)
				{
					// Indices of unused dimensions stay -1. The innermost index starts at -1 so
					// the first MoveNext lands on 0.
					case 1: _z = _x = _y = -1; break;
					case 2: _y = 0; _z = _x = -1; break;
					default: _z = _y = 0; _x = -1; break;
				}
			}

			public object Current
			{
				get
				{
					this.CheckArrayState();
					return _array.Data.ReadItem(
						_z < 0 ? -1 : _array.TransformIndex(_z),
						_y < 0 ? -1 : _array.TransformIndex(_y),
						_array.TransformIndex(_x));
				}
			}

			public bool MoveNext()
			{
				this.CheckArrayState();
				switch (_array.Rank)
				{
					case 1:	return MoveNextX();
					case 2:	return MoveNextXY();
					default: return MoveNextXYZ();
				}
			}

			private void CheckArrayState()
			{
				if (_array._enum==null)
				{
					throw new InvalidOperationException();
				}
			}

			#endregion

			private bool IncrementOrRollover(ref int var, int max)
			{
				// The first call moves from -1 to 0 and returns true. After that, wrapping back to
				// 0 returns false, which lets the next outer index advance.
				bool fRollover = var < 0;
				int next = (var + 1 < max) ? var + 1 : 0;
				return (var = next) != 0 || fRollover;
			}

			private bool MoveNextX() 
			{
				int maxX = _array.GetLength(0);
				return MoveNextX(maxX);
			}

			private bool MoveNextX(int maxX)
			{
				return IncrementOrRollover(ref _x, maxX);
			}

			private bool MoveNextXY() 
			{
				int maxY = _array.GetLength(0);
				int maxX = _array.GetLength(1);
				return MoveNextXY(maxY, maxX);
			}

			private bool MoveNextXY(int maxY, int maxX)
			{
				// The outer index advances only when the inner one wraps. For example, with maxX 2
				// the values of (y,x) run (0,0), (0,1), (1,0).
				return MoveNextX(maxX) || IncrementOrRollover(ref _y, maxY);
			}

			private bool MoveNextXYZ() 
			{
				int maxZ = _array.GetLength(0);
				int maxY = _array.GetLength(1);
				int maxX = _array.GetLength(2);
				return MoveNextXY(maxY, maxX) || IncrementOrRollover(ref _z, maxZ);
			}
		}
		#endregion
	}



	/// <summary>
	/// User-friendly row/column location
	/// </summary>
	/// <remarks>
	/// Both row and column are zero-based
	/// </remarks>
	[Serializable]
	public struct Location
	{
        static Location _empty = new Location(0, 0);
		private int _column;
		private int _row;
		
		/// <summary>
		/// Creates a new instance of the Location class
		/// </summary>
		/// <param name="row">Row that is to be set</param>
		/// <param name="column">Column that is to be set</param>
		public Location(int row, int column)
		{
			_column = column;
			_row = row;
		}

		/// <summary>
		/// Column
		/// </summary>
		public int Column
		{
			get { return _column; }
		}

		/// <summary>
		/// Represents a location at the start of a programming code
		/// </summary>
		public static Location Empty
		{
			get { return _empty; }
		}

		/// <summary>
		/// Row
		/// </summary>
		public int Row
		{
			get { return _row; }
		}
				
		/// <summary>
		/// Determines whether the specified object is equal to the current object.
		/// </summary>
		/// <param name="obj">The object to compare with the current object.</param>
		/// <returns>Boolean. 
		/// <c>true</c> if the specified Object is equal to the current Object; otherwise, <c>false</c>.</returns>
		public bool Equals(Location obj)
		{
			return _row == obj._row && _column == obj._column;
		}

		/// <summary>
		/// Determines whether the specified object is equal to the current object.
		/// </summary>
		/// <param name="obj">Object that is to be checked</param>
		/// <returns>Boolean. </returns>
		public override bool Equals(object obj)
		{
			try
			{
				// An unboxing cast that fails, for a null or another type, is caught and reported
				// as not equal.
				return this.Equals((Location)obj);
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Serves as a hash function for the specified type.
		/// </summary>
		/// <returns>Int32. 
		/// A hash code for the current instance.</returns>
		public override int GetHashCode()
		{
			// For example, row 2 and column 5 give 2005. Columns of 1000 or more can collide with
			// the next row, which affects only hashing, not Equals.
			return (1000*_row + _column);
		}
	}


    #endregion
}
