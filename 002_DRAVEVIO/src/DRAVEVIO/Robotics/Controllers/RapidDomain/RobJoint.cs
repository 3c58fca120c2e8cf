using System;
using System.Globalization;

namespace DRAVEVIO.Robotics.Controllers.RapidDomain
{
	/// <summary>
	/// Corresponds to the RAPID type 'robjoint'.
	/// Position of the various joints (axes) of the robot.
	/// Position of the individual axes. That is to say in relation to the mechanical zero positions.
	/// </summary>
	[Serializable]
	public struct RobJoint : IRapidData
	{
		/// <summary>
		/// Six robot axis values in the order of the axes; single-precision storage rounds parsed
		/// text.
		/// </summary>
		private float _rax_1;
		private float _rax_2;
		private float _rax_3;
		private float _rax_4;
		private float _rax_5;
		private float _rax_6;

		/// <summary>
		/// Initializes a new instance of the <see cref="RobJoint"/> structure.
		/// </summary>
		/// <param name="joints">The joints as an array.</param>
		internal RobJoint(float[] joints)
		{
			// Needs at least six elements; extra elements are ignored and a shorter array throws
			// from the indexer.
			_rax_1 = joints[0];
			_rax_2 = joints[1];
			_rax_3 = joints[2];
			_rax_4 = joints[3];
			_rax_5 = joints[4];
			_rax_6 = joints[5];
		}

		public float Rax_1
		{
			get { return _rax_1; }
			set { _rax_1 = value; }
		}

		public float Rax_2
		{
			get { return _rax_2; }
			set { _rax_2 = value; }
		}

		public float Rax_3
		{
			get { return _rax_3; }
			set { _rax_3 = value; }
		}

		public float Rax_4
		{
			get { return _rax_4; }
			set { _rax_4 = value; }
		}

		public float Rax_5
		{
			get { return _rax_5; }
			set { _rax_5 = value; }
		}

		public float Rax_6
		{
			get { return _rax_6; }
			set { _rax_6 = value; }
		}

		/// <summary>
		/// Gets an empty instance of the structure.
		/// </summary>
		public static RobJoint Empty
		{
			get
			{
				// All axes zero, which is also what TryParse returns on failure.
				RobJoint value;
				value._rax_1 = 0;
				value._rax_2 = 0;
				value._rax_3 = 0;
				value._rax_4 = 0;
				value._rax_5 = 0;
				value._rax_6 = 0;
				return value;
			}
		}

		/// <summary>
		/// Gets the RapidDataType used for declaring RAPID data.
		/// </summary>
		/// <param name="controller">the controller to get the data type for</param>
		/// <returns>The Rapid data type.</returns>
		public static RapidDataType GetDataType(Controller controller)
		{
			return controller.Rapid.GetRapidDataType(BlockUrl.Create(@"RAPID/robjoint"));
		}

		/// <summary>
		/// Parses the string and creates an instance.
		/// </summary>
		/// <param name="value">The data.</param>
		/// <returns>The robjoint instance.</returns>
		public static RobJoint Parse(string value)
		{
			RobJoint result;
			result = new RobJoint();
			result.Fill2(value);
			return result;
		}

		/// <summary>
		/// Tries to parse the string.
		/// </summary>
		/// <param name="value">The data.</param>
		/// <param name="result">The robjoint instance.</param>
		/// <returns><c>true</c> if the string could be parsed, otherwise <c>false</c>.</returns>
		public static bool TryParse(string value, out RobJoint result)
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
		/// Returns a string that represents the current object.
		/// </summary>
		/// <returns>
		/// A string that represents the current object.
		/// </returns>
		public override string ToString()
		{
			return TextHelper.CreateValues(
			_rax_1.ToString(CultureInfo.InvariantCulture),
			_rax_2.ToString(CultureInfo.InvariantCulture),
			_rax_3.ToString(CultureInfo.InvariantCulture),
			_rax_4.ToString(CultureInfo.InvariantCulture),
			_rax_5.ToString(CultureInfo.InvariantCulture),
			_rax_6.ToString(CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// Do not use. Use <see cref="FillFromString2">FillFromString2</see> instead.
		/// Fills a robjoint structure from a string representation.
		/// </summary>
		/// <param name="newValue">The new value from a string.</param>
		[Obsolete("Use FillFromString2 instead.", false)]
		public void FillFromString(string newValue)
		{
			Fill(newValue);
		}

		/// <summary>
		/// Do not use. Use <see cref="Fill2(DataNode)">Fill2(DataNode)</see> instead.
		/// Fills a robjoint structure from XML.
		/// </summary>
		/// <param name="root">The root.</param>.
		[Obsolete("Use Fill2(DataNode) instead.", false)]
		public void Fill(DataNode root)
		{
			CultureInfo ci = CultureInfo.InvariantCulture;

			System.Collections.Generic.List<DataNode> n = root.Children;
			// All six values are parsed before any field changes, so a failure leaves this
			// instance untouched.
			float rax_1 = Single.Parse(n[0].Value, ci);
			float rax_2 = Single.Parse(n[1].Value, ci);
			float rax_3 = Single.Parse(n[2].Value, ci);
			float rax_4 = Single.Parse(n[3].Value, ci);
			float rax_5 = Single.Parse(n[4].Value, ci);
			float rax_6 = Single.Parse(n[5].Value, ci);
			_rax_1 = rax_1;
			_rax_2 = rax_2;
			_rax_3 = rax_3;
			_rax_4 = rax_4;
			_rax_5 = rax_5;
			_rax_6 = rax_6;
		}

		/// <summary>
		/// Do not use. Use <see cref="Fill2(string)">Fill2(string)</see> instead.
		/// Fills a robjoint structure from a string representation.
		/// </summary>
		/// <param name="value">The string from where the data is resolved.</param>
		[Obsolete("Use Fill2(string) instead.", false)]
		public void Fill(string value)
		{
			DataParser parser = new DataParser(value);
			Fill(parser.Parse());
		}

		/// <summary>
		/// Fills a robjoint structure from a string representation.
		/// </summary>
		/// <param name="newValue">The new value from a string.</param>
		public void FillFromString2(string newValue)
		{
			Fill2(newValue);
		}

		/// <summary>
		/// Fills a robjoint structure from XML.
		/// </summary>
		/// <param name="root">The root.</param>.
		public void Fill2(DataNode root)
		{
			try
			{
				// Exactly six values are required: more is rejected here, fewer fails at the
				// indexer and is rewrapped below.
				if(root.Children.Count > 6)
				{
					throw new RapidDataFormatException("String was not recognized as a valid RobJoint");
				}

				CultureInfo ci = CultureInfo.InvariantCulture;

				System.Collections.Generic.List<DataNode> n = root.Children;
				// Parsing into locals first keeps the instance unchanged when any value fails.
				float rax_1 = Single.Parse(n[0].Value, ci);
				float rax_2 = Single.Parse(n[1].Value, ci);
				float rax_3 = Single.Parse(n[2].Value, ci);
				float rax_4 = Single.Parse(n[3].Value, ci);
				float rax_5 = Single.Parse(n[4].Value, ci);
				float rax_6 = Single.Parse(n[5].Value, ci);
				_rax_1 = rax_1;
				_rax_2 = rax_2;
				_rax_3 = rax_3;
				_rax_4 = rax_4;
				_rax_5 = rax_5;
				_rax_6 = rax_6;
			}
			catch (FormatException egg)
			{
				// Only the inner exception is chained, so the original parse message is not kept.
				throw new RapidDataFormatException("String was not recognized as a valid RobJoint", egg.InnerException);
			}
			catch (ArgumentOutOfRangeException egg)
			{
				throw new RapidDataFormatException("String was not recognized as a valid RobJoint", egg.InnerException);
			}
			catch (System.Exception)
			{
				// Other exceptions, including the count rejection above, pass through unchanged.
				throw;
			}
		}

		/// <summary>
		/// Fills a robjoint structure from a string representation.
		/// </summary>
		/// <param name="value">The string from where the data is resolved.</param>
		public void Fill2(string value)
		{
			try
			{
				DataParser parser = new DataParser(value);
				Fill2(parser.Parse());
			}
			catch (FormatException ex)
			{
				throw new RapidDataFormatException("String was not recognized as a valid RobJoint", ex.InnerException);
			}
			catch (NullReferenceException ex)
			{
				throw new RapidDataFormatException("String was not recognized as a valid RobJoint", ex.InnerException);
			}
			catch (ArgumentNullException ex)
			{
				throw new RapidDataFormatException("String was not recognized as a valid RobJoint", ex.InnerException);
			}
			catch (ArgumentOutOfRangeException ex)
			{
				throw new RapidDataFormatException("String was not recognized as a valid RobJoint", ex.InnerException);
			}
			catch (System.Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Creates a DataNode structure from an instance.
		/// </summary>
		/// <returns>The data node root.</returns>
		public DataNode ToStructure()
		{
			CultureInfo ci = CultureInfo.InvariantCulture;

			// Child order follows axis order and must match what Fill2 reads.
			DataNode dn = new DataNode(new System.Collections.Generic.List<DataNode>(6));
			dn.Children.Add(new DataNode(this._rax_1.ToString(ci)));
			dn.Children.Add(new DataNode(this._rax_2.ToString(ci)));
			dn.Children.Add(new DataNode(this._rax_3.ToString(ci)));
			dn.Children.Add(new DataNode(this._rax_4.ToString(ci)));
			dn.Children.Add(new DataNode(this._rax_5.ToString(ci)));
			dn.Children.Add(new DataNode(this._rax_6.ToString(ci)));
			return dn;
		}
	}
}
