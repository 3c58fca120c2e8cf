using System;

namespace DRAVEVIO.Robotics.Controllers.RapidDomain
{
	/// <summary>
	/// A robtarget is a position and orientation comprising cartesian coordinates and the arm angle, together
	/// with the corresponding settings for robot axes 1 to 6 and any additional servo operated axes required
	/// for the motion.
	/// Furthermore, robtarget is a time-continous structure. Each use of the structure can have different values
	/// depending upon the resolved time. A robtarget could, for instance, be affected by the conveyor
	/// tracking offset.
	/// </summary>
	[Serializable]
	public struct RobTarget : IRapidData
	{
		/// <summary>
		/// Position.
		/// </summary>
		public Pos Trans;
		/// <summary>
		/// Orientation.
		/// </summary>
		public Orient Rot;
		/// <summary>
		/// Robot configuration.
		/// </summary>
		public ConfData Robconf;
		/// <summary>
		/// External axis configuration.
		/// </summary>
		public ExtJoint Extax;

		/// <summary>
		/// Gets an empty instance of the structure.
		/// </summary>
		public static RobTarget Empty
		{
			// Every part is set from its own Empty, so the default is all zeros across
			// translation, orientation, configuration and external axes.
			get
			{
				RobTarget value;
				value.Trans = Pos.Empty;
				value.Rot = Orient.Empty;
				value.Robconf = ConfData.Empty;
				value.Extax = ExtJoint.Empty;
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
			return controller.Rapid.GetRapidDataType(BlockUrl.Create(@"RAPID/robtarget"));
		}

		/// <summary>
		/// Parses the string and creates an instance.
		/// </summary>
		/// <param name="value">The data.</param>
		/// <returns>The robtarget instance.</returns>
		public static RobTarget Parse(string value)
		{
			RobTarget result;
			result = new RobTarget();
			result.Fill2(value);
			return result;
		}

		/// <summary>
		/// Tries to parse the string.
		/// </summary>
		/// <param name="value">The data.</param>
		/// <param name="result">The robtarget instance.</param>
		/// <returns><c>true</c> if the string could be parsed, otherwise <c>false</c>.</returns>
		public static bool TryParse(string value, out RobTarget result)
		{
			// Any failure, including a null string, gives false with Empty.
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
			// Four nested groups in fixed order: translation, orientation, configuration, external
			// axes.
			return TextHelper.CreateValues(
				Trans.ToString(),
				Rot.ToString(),
				Robconf.ToString(),
				Extax.ToString());
		}

		/// <summary>
		/// Do not use. Use <see cref="FillFromString2">FillFromString2</see> instead.
		/// Fills a robtarget structure from a string representation.
		/// </summary>
		/// <param name="newValue">The new value from a string.</param>
		[Obsolete("Use FillFromString2 instead.", false)]
		public void FillFromString(string newValue)
		{
			Fill(newValue);
		}

		/// <summary>
		/// Do not use. Use <see cref="Fill2(DataNode)">Fill2(DataNode)</see> instead.
		/// Fills a robtarget structure from XML.
		/// </summary>
		/// <param name="root">The root.</param>.
		[Obsolete("Use Fill2(DataNode) instead.", false)]
		public void Fill(DataNode root)
		{
			// Fills the fields in place, so a failure on a later part leaves earlier parts already
			// changed.
			System.Collections.Generic.List<DataNode> n = root.Children;
			Trans.Fill(n[0]);
			Rot.Fill(n[1]);
			Robconf.Fill(n[2]);
			Extax.Fill(n[3]);
		}

		/// <summary>
		/// Do not use. Use <see cref="Fill2(string)">Fill2(string)</see> instead.
		/// Fills a robtarget structure from a string representation.
		/// </summary>
		/// <param name="value">The string from where the data is resolved.</param>
		[Obsolete("Use Fill2(string) instead.", false)]
		public void Fill(string value)
		{
			DataParser parser = new DataParser(value);
			Fill(parser.Parse());
		}

		/// <summary>
		/// Fills a robtarget structure from a string representation.
		/// </summary>
		/// <param name="newValue">The new value from a string.</param>
		public void FillFromString2(string newValue)
		{
			Fill2(newValue);
		}

		/// <summary>
		/// Fills a robtarget structure from XML.
		/// </summary>
		/// <param name="root">The root.</param>.
		public void Fill2(DataNode root)
		{
			try
			{
				// Exactly four groups are expected; more is rejected here, fewer fails at the
				// indexer.
				if(root.Children.Count > 4)
				{
					throw new RapidDataFormatException("String was not recognized as a valid RobTarget");
				}

				System.Collections.Generic.List<DataNode> n = root.Children;
				// Unlike Pose, parts fill the fields directly, so an error in a later part leaves
				// earlier parts of this target changed.
				Trans.Fill2(n[0]);
				Rot.Fill2(n[1]);
				Robconf.Fill2(n[2]);
				Extax.Fill2(n[3]);
			}
			catch (FormatException egg)
			{
				throw new RapidDataFormatException("String was not recognized as a valid RobTarget", egg.InnerException);
			}
			catch (ArgumentOutOfRangeException egg)
			{
				throw new RapidDataFormatException("String was not recognized as a valid RobTarget", egg.InnerException);
			}
			catch (RapidDataFormatException egg)
			{
				throw new RapidDataFormatException("String was not recognized as a valid RobTarget", egg.InnerException);
			}
			catch (System.Exception)
			{
				// Other exceptions pass through unchanged.
				throw;
			}
		}

		/// <summary>
		/// Fills a robtarget structure from a string representation.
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
				throw new RapidDataFormatException("String was not recognized as a valid RobTarget", ex.InnerException);
			}
			catch (NullReferenceException ex)
			{
				throw new RapidDataFormatException("String was not recognized as a valid RobTarget", ex.InnerException);
			}
			catch (ArgumentNullException ex)
			{
				throw new RapidDataFormatException("String was not recognized as a valid RobTarget", ex.InnerException);
			}
			catch (ArgumentOutOfRangeException ex)
			{
				throw new RapidDataFormatException("String was not recognized as a valid RobTarget", ex.InnerException);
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
			// Child order must match the field order Fill2 reads.
			DataNode dn = new DataNode(new System.Collections.Generic.List<DataNode>(4));
			dn.Children.Add(this.Trans.ToStructure());
			dn.Children.Add(this.Rot.ToStructure());
			dn.Children.Add(this.Robconf.ToStructure());
			dn.Children.Add(this.Extax.ToStructure());
			return dn;
		}
	}
}
