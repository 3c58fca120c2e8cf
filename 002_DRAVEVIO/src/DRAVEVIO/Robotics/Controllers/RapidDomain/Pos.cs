using System;
using System.Globalization;

namespace DRAVEVIO.Robotics.Controllers.RapidDomain
{
	/// <summary>
	/// Corresponds to the RAPID type 'pos'.
	/// Cartesian coordinates with 3 degrees of freedom (x, y and z).
	/// Coordinates are stated in millimetres.
	/// </summary>
	[Serializable]
	public struct Pos : IRapidData
	{
		private float _x;
		private float _y;
		private float _z;

		/// <summary>
		/// Gets an empty instance of the structure.
		/// </summary>
		public static Pos Empty
		{
			get
			{
				Pos value;
				value._x = 0;
				value._y = 0;
				value._z = 0;
				return value;
			}
		}

		/// <summary>
		/// X.
		/// </summary>
		public float X
		{
			get { return _x; }
			set { _x = value; }
		}

		/// <summary>
		/// Y.
		/// </summary>
		public float Y
		{
			get { return _y; }
			set { _y = value; }
		}

		/// <summary>
		/// Z.
		/// </summary>
		public float Z
		{
			get { return _z; }
			set { _z = value; }
		}

		/// <summary>
		/// Gets the RapidDataType used for declaring RAPID data.
		/// </summary>
		/// <param name="controller">the controller to get the data type for</param>
		/// <returns>The Rapid data type.</returns>
		public static RapidDataType GetDataType(Controller controller)
		{
			return controller.Rapid.GetRapidDataType(BlockUrl.Create(@"RAPID/pos"));
		}

		/// <summary>
		/// Parses the string and creates an instance.
		/// </summary>
		/// <param name="value">The data.</param>
		/// <returns>The pos instance.</returns>
		public static Pos Parse(string value)
		{
			Pos result;
			result = new Pos();
			result.Fill2(value);
			return result;
		}

		/// <summary>
		/// Tries to parse the string.
		/// </summary>
		/// <param name="value">The data.</param>
		/// <param name="result">The pos instance.</param>
		/// <returns><c>true</c> if the string could be parsed, otherwise <c>false</c>.</returns>
		public static bool TryParse(string value, out Pos result)
		{
			try
			{
				result = Parse(value);
				return true;
			}
			catch
			{
				// Any exception, including a null input, yields false with an all-zero position.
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
			// Invariant culture keeps a dot as decimal separator, which the RAPID text form
			// expects on any locale.
			return TextHelper.CreateValues(
			_x.ToString(CultureInfo.InvariantCulture),
			_y.ToString(CultureInfo.InvariantCulture),
			_z.ToString(CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// Do not use. Use <see cref="FillFromString2">FillFromString2</see> instead.
		/// Fills a pos structure from a string representation.
		/// </summary>
		/// <param name="newValue">The new value from a string.</param>
		[Obsolete("Use FillFromString2 instead.", false)]
		public void FillFromString(string newValue)
		{
			Fill(newValue);
		}

		/// <summary>
		/// Do not use. Use <see cref="Fill2(DataNode)">Fill2(DataNode)</see> instead.
		/// Fills a pos structure from XML.
		/// </summary>
		/// <param name="root">The root.</param>.
		[Obsolete("Use Fill2(DataNode) instead.", false)]
		public void Fill(DataNode root)
		{
			CultureInfo ci = CultureInfo.InvariantCulture;

			System.Collections.Generic.List<DataNode> lst = root.Children;
			// Assigns fields one by one, so a failure on y or z leaves x already changed.
			_x = Single.Parse(lst[0].Value, ci);
			_y = Single.Parse(lst[1].Value, ci);
			_z = Single.Parse(lst[2].Value, ci);
		}

		/// <summary>
		/// Do not use. Use <see cref="Fill2(string)">Fill2(string)</see> instead.
		/// Fills a pos structure from a string representation.
		/// </summary>
		/// <param name="value">The string from where the data is resolved.</param>
		[Obsolete("Use Fill2(string) instead.", false)]
		public void Fill(string value)
		{
			DataParser parser = new DataParser(value);
			Fill(parser.Parse());
		}

		/// <summary>
		/// Fills a pos structure from a string representation.
		/// </summary>
		/// <param name="newValue">The new value from a string.</param>
		public void FillFromString2(string newValue)
		{
			Fill2(newValue);
		}

		/// <summary>
		/// Fills a pos structure from XML.
		/// </summary>
		/// <param name="root">The root.</param>.
		public void Fill2(DataNode root)
		{
			try
			{
				// Exactly three values are required: more is rejected here, fewer fails at the
				// indexer and is rewrapped as a format error.
				if(root.Children.Count > 3)
				{
					throw new RapidDataFormatException("String was not recognized as a valid Pos");
				}

				CultureInfo ci = CultureInfo.InvariantCulture;

				System.Collections.Generic.List<DataNode> lst = root.Children;
				// Values are parsed in invariant culture; a comma decimal separator would instead
				// split into separate elements in the text form.
				_x = Single.Parse(lst[0].Value, ci);
				_y = Single.Parse(lst[1].Value, ci);
				_z = Single.Parse(lst[2].Value, ci);
			}
			catch (FormatException egg)
			{
				// Only the inner exception is passed on, so the message of the original parse
				// error is dropped.
				throw new RapidDataFormatException("String was not recognized as a valid Pos", egg.InnerException);
			}
			catch (ArgumentOutOfRangeException egg)
			{
				throw new RapidDataFormatException("String was not recognized as a valid Pos", egg.InnerException);
			}
			catch (System.Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Fills a pos structure from a string representation.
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
				throw new RapidDataFormatException("String was not recognized as a valid Pos", ex.InnerException);
			}
			catch (NullReferenceException ex)
			{
				throw new RapidDataFormatException("String was not recognized as a valid Pos", ex.InnerException);
			}
			catch (ArgumentNullException ex)
			{
				throw new RapidDataFormatException("String was not recognized as a valid Pos", ex.InnerException);
			}
			catch (ArgumentOutOfRangeException ex)
			{
				throw new RapidDataFormatException("String was not recognized as a valid Pos", ex.InnerException);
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

			// Child order x, y, z must match the order Fill2 reads.
			DataNode dn = new DataNode(new System.Collections.Generic.List<DataNode>(3));
			dn.Children.Add(new DataNode(this._x.ToString(ci)));
			dn.Children.Add(new DataNode(this._y.ToString(ci)));
			dn.Children.Add(new DataNode(this._z.ToString(ci)));
			return dn;
		}
	}
}
