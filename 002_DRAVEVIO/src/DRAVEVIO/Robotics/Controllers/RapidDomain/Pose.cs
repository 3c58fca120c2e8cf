using System;

namespace DRAVEVIO.Robotics.Controllers.RapidDomain
{
	/// <summary>
	/// Corresponds to the RAPID type 'pose'.
	/// Pose are defined by 2 elements, translation and rotation.
	/// Typical usage of components 'transl' and 'rot' are in frames.
	/// This is a structure with components 'trans' and 'rot'.
	/// </summary>
	[Serializable]
	public struct Pose : IRapidData
	{
		/// <summary>
		/// Position, translation of coordinate system (x, y and z).
		/// </summary>
		public Pos Trans;
		/// <summary>
		/// Quaternion is used to represent the orientation of coordinate system (rotation).
		/// </summary>
		public Orient Rot;

		/// <summary>
		/// Gets an empty instance of the structure.
		/// </summary>
		public static Pose Empty
		{
			get
			{
				Pose value;
				value.Trans = Pos.Empty;
				value.Rot = Orient.Empty;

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
			return controller.Rapid.GetRapidDataType(BlockUrl.Create(@"RAPID/pose"));
		}

		/// <summary>
		/// Parses the string and creates an instance.
		/// </summary>
		/// <param name="value">The data.</param>
		/// <returns>The pose instance.</returns>
		public static Pose Parse(string value)
		{
			Pose result;
			result = new Pose();
			result.Fill2(value);
			return result;
		}

		/// <summary>
		/// Tries to parse the string.
		/// </summary>
		/// <param name="value">The data.</param>
		/// <param name="result">The pose instance.</param>
		/// <returns><c>true</c> if the string could be parsed, otherwise <c>false</c>.</returns>
		public static bool TryParse(string value, out Pose result)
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
			// Each part formats itself, so the result nests the position and orientation groups.
			return TextHelper.CreateValues(
				Trans.ToString(),
				Rot.ToString());
		}

		/// <summary>
		/// Do not use. Use <see cref="FillFromString2">FillFromString2</see> instead.
		/// Fills a pose structure from a string representation.
		/// </summary>
		/// <param name="newValue">The new value from a string.</param>
		[Obsolete("Use FillFromString2 instead.", false)]
		public void FillFromString(string newValue)
		{
			Fill(newValue);
		}

		/// <summary>
		/// Do not use. Use <see cref="Fill2(DataNode)">Fill2(DataNode)</see> instead.
		/// Fills a pose structure from XML.
		/// </summary>
		/// <param name="root">The root.</param>.
		[Obsolete("Use Fill2(DataNode) instead.", false)]
		public void Fill(DataNode root)
		{
			Pos trans;
			trans = new Pos();
			// Uses the obsolete fills, which do no count checks; a short tree throws
			// ArgumentOutOfRangeException directly.
			trans.Fill(root.Children[0]);
			Orient rot;
			rot = new Orient();
			rot.Fill(root.Children[1]);
			Trans = trans;
			Rot = rot;
		}

		/// <summary>
		/// Do not use. Use <see cref="Fill2(string)">Fill2(string)</see> instead.
		/// Fills a pose structure from a string representation.
		/// </summary>
		/// <param name="value">The string from where the data is resolved.</param>
		[Obsolete("Use Fill2(string) instead.", false)]
		public void Fill(string value)
		{
			DataParser parser = new DataParser(value);
			Fill(parser.Parse());
		}

		/// <summary>
		/// Fills a pose structure from a string representation.
		/// </summary>
		/// <param name="newValue">The new value from a string.</param>
		public void FillFromString2(string newValue)
		{
			Fill2(newValue);
		}

		/// <summary>
		/// Fills a pose structure from XML.
		/// </summary>
		/// <param name="root">The root.</param>.
		public void Fill2(DataNode root)
		{
			try
			{
				// Exactly two children are expected; more is rejected here, fewer fails at the
				// indexer below.
				if(root.Children.Count > 2)
				{
					throw new RapidDataFormatException("String was not recognized as a valid Pose");
				}

				// Parts fill into locals and are only assigned after both succeed, so a failure
				// leaves this pose unchanged.
				Pos trans;
				trans = new Pos();
				trans.Fill2(root.Children[0]);
				Orient rot;
				rot = new Orient();
				rot.Fill2(root.Children[1]);
				Trans = trans;
				Rot = rot;
			}
			catch (FormatException egg)
			{
				throw new RapidDataFormatException("String was not recognized as a valid Pose", egg.InnerException);
			}
			catch (ArgumentOutOfRangeException egg)
			{
				throw new RapidDataFormatException("String was not recognized as a valid Pose", egg.InnerException);
			}
			catch (RapidDataFormatException egg)
			{
				throw new RapidDataFormatException("String was not recognized as a valid Pose", egg.InnerException);
			}
			catch (System.Exception)
			{
				// Other exceptions pass through unchanged.
				throw;
			}
		}

		/// <summary>
		/// Fills a pose structure from a string representation.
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
				throw new RapidDataFormatException("String was not recognized as a valid Pose", ex.InnerException);
			}
			catch (NullReferenceException ex)
			{
				throw new RapidDataFormatException("String was not recognized as a valid Pose", ex.InnerException);
			}
			catch (ArgumentNullException ex)
			{
				throw new RapidDataFormatException("String was not recognized as a valid Pose", ex.InnerException);
			}
			catch (ArgumentOutOfRangeException ex)
			{
				throw new RapidDataFormatException("String was not recognized as a valid Pose", ex.InnerException);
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
			// Child order translation then rotation must match what Fill2 reads.
			DataNode dn = new DataNode(new System.Collections.Generic.List<DataNode>(2));
			dn.Children.Add(this.Trans.ToStructure());
			dn.Children.Add(this.Rot.ToStructure());
			return dn;
		}
	}
}
