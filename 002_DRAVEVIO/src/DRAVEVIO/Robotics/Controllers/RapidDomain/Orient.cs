using System;
using System.Globalization;

namespace DRAVEVIO.Robotics.Controllers.RapidDomain
{
	/// <summary>
	/// Orientation stored as a unit quaternion in the order q1..q4, where q1 is the scalar part;
	/// the Euler conversions below treat angles as degrees about X, Y and Z.
	/// </summary>
	[Serializable]
	public struct Orient : IRapidData
	{
		/// <summary>
		/// Quaternion.U0
		/// </summary>
		private double _q1;
		/// <summary>
		/// Quaternion.U1
		/// </summary>
		private double _q2;
		/// <summary>
		/// Quaternion.U2
		/// </summary>
		private double _q3;
		/// <summary>
		/// Quaternion.U3
		/// </summary>
		private double _q4;

		/// <summary>
		/// Empty structure.
		/// </summary>
		public static Orient Empty
		{
			get
			{
				// All four components are zero, which is not a unit quaternion; converting Empty
				// to Euler angles yields a zero rotation matrix rather than the identity.
				Orient value;
				value._q1 = 0;
				value._q2 = 0;
				value._q3 = 0;
				value._q4 = 0;
				return value;
			}
		}

		/// <summary>
		/// Properties.
		/// </summary>
		public double Q1
		{
			get { return _q1; }
			set { _q1 = value; }
		}

		/// <summary>
		/// Properties.
		/// </summary>
		public double Q2
		{
			get { return _q2; }
			set { _q2 = value; }
		}

		/// <summary>
		/// Properties.
		/// </summary>
		public double Q3
		{
			get { return _q3; }
			set { _q3 = value; }
		}

		/// <summary>
		/// Properties.
		/// </summary>
		public double Q4
		{
			get { return _q4; }
			set { _q4 = value; }
		}

		/// <summary>
		/// Fills a orient structure from euler angles.
		/// </summary>
		/// <param name="x">The euler angle X.</param>
		/// <param name="y">The euler angle Y.</param>
		/// <param name="z">The euler angle Z.</param>
		public void FillFromEulerAngles(double x, double y, double z)
		{
			Quaternion quaternion;
			euler_zyx_to_quaternion(x, y, z, out quaternion);
			_q1 = quaternion.u0;
			_q2 = quaternion.u1;
			_q3 = quaternion.u2;
			_q4 = quaternion.u3;
		}

		/// <summary>
		/// Convert orient to euler angles.
		/// </summary>
		/// <param name="x">x = The euler angle X.</param>
		/// <param name="y">y = The euler angle Y.</param>
		/// <param name="z">z = The euler angle Z.</param>
		public void ToEulerAngles(out double x, out double y, out double z)
		{
			// Copies the fields into the helper quaternion without normalising, so a non-unit
			// orient gives a scaled matrix and the Euler angles come out distorted.
			Quaternion quaternion;
			quaternion = new Quaternion();
			quaternion.u0 = _q1;
			quaternion.u1 = _q2;
			quaternion.u2 = _q3;
			quaternion.u3 = _q4;
			quaternion_to_euler_zyx(ref quaternion, out x, out y, out z);
		}

		/// <summary>
		/// Gets the RapidDataType used for declaring RAPID data.
		/// </summary>
		/// <param name="controller">the controller to get the data type for</param>
		/// <returns></returns>
		public static RapidDataType GetDataType(Controller controller)
		{
			// Needs a connected controller; the type is looked up by name under the RAPID task
			// scope on every call.
			return controller.Rapid.GetRapidDataType(BlockUrl.Create(@"RAPID/orient"));
		}

		/// <summary>
		/// Parses the string and creates an instance.
		/// </summary>
		/// <param name="value">The data.</param>
		/// <returns>The orient instance.</returns>
		public static Orient Parse(string value)
		{
			Orient result;
			result = new Orient();
			result.Fill2(value);
			return result;
		}

		/// <summary>
		/// Tries to parse the string.
		/// </summary>
		/// <param name="value">The data.</param>
		/// <param name="result">The orient instance.</param>
		/// <returns><c>true</c> if the string could be parsed, otherwise <c>false</c>.</returns>
		public static bool TryParse(string value, out Orient result)
		{
			// Any failure, including a null string, becomes false with Empty, which is all-zero
			// and not a valid rotation.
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
		/// Standard unit-quaternion to rotation matrix expansion; products are pre-doubled, so for
		/// the identity (1,0,0,0) every term but the diagonal is zero and the diagonal is 1.
		/// </summary>
		static Rot_matrix quaternion_to_rot_matrix(ref Quaternion q)
		{
			double aa;
			double bb;
			double cc;
			double dd;
			double ee;
			double ff;
			double gg;
			double hh;
			double mm;
			double rr;
			double ss;
			double tt = 0;
			Rot_matrix r = new Rot_matrix(0);
			aa = q.u1 * 2;
			bb = q.u2 * 2;
			cc = q.u3 * 2;
			dd = q.u0 * aa;
			ee = q.u0 * bb;
			ff = q.u0 * cc;
			gg = q.u1 * aa;
			hh = q.u1 * bb;
			mm = q.u1 * cc;
			rr = q.u2 * bb;
			ss = q.u2 * cc;
			tt = q.u3 * cc;
			r.a[0, 0] = 1 - (rr + tt);
			r.a[0, 1] = hh - ff;
			r.a[0, 2] = mm + ee;
			r.a[1, 0] = hh + ff;
			r.a[1, 1] = 1 - (gg + tt);
			r.a[1, 2] = ss - dd;
			r.a[2, 0] = mm - ee;
			r.a[2, 1] = ss + dd;
			r.a[2, 2] = 1 - (gg + rr);
			return r;
		}

		/// <summary>
		/// Returns the index of the first largest element, or -1 for an empty array; ties keep the
		/// earlier index because the comparison is strict.
		/// </summary>
		static int math_lib_arr_max(double[] arr)
		{
			int lib_return = -1;
			int i;
			double tmp_value;
			if (arr.Length > 0)
			{
				lib_return = 0;
				tmp_value = arr[0];
				for (i = 1; i < arr.Length; i++)
				{
					if (tmp_value < arr[i])
					{
						lib_return = i;
						tmp_value = arr[lib_return];
					}
				}
			}
			return lib_return;
		}

		static Quaternion rot_matrix_to_quaternion(Rot_matrix m)
		{
			Quaternion q;
			q = new Quaternion();
			double tmp_value;
			double[] tmp = new double[3];
			// The trace is 4*u0*u0 - 1 for a unit quaternion, so u0 = sqrt(trace + 1) / 2; for the
			// identity the trace is 3 and u0 is 1.
			tmp_value = m.a[0, 0] + m.a[1, 1] + m.a[2, 2];
			q.u0 = Math.Sqrt(tmp_value + 1) / 2;
			// Near a half-turn u0 approaches zero and the signs taken from off-diagonal
			// differences become unreliable, so the other branch is used.
			if ((Math.Abs(q.u0) > 3.0000000000000004e-05))
			{
				// Magnitudes come from the diagonal and signs from the antisymmetric part; Abs
				// guards small negative values from rounding.
				q.u1 = Math.Sqrt(Math.Abs(1 + 2 * m.a[0, 0] - tmp_value)) / 2;
				if (m.a[2, 1] < m.a[1, 2])
				{
					q.u1 = -q.u1;
				}
				q.u2 = Math.Sqrt(Math.Abs(1 + 2 * m.a[1, 1] - tmp_value)) / 2;
				if (m.a[0, 2] < m.a[2, 0])
				{
					q.u2 = -q.u2;
				}
				q.u3 = Math.Sqrt(Math.Abs(1 + 2 * m.a[2, 2] - tmp_value)) / 2;
				if (m.a[1, 0] < m.a[0, 1])
				{
					q.u3 = -q.u3;
				}
			}
			else
			{
				// For a 180-degree rotation u0 is set to exactly zero and the largest remaining
				// component is taken from the diagonal so the divisions below stay away from zero.
				q.u0 = 0;
				tmp[0] = Math.Sqrt(Math.Abs(m.a[0, 0] + 1) / 2);
				tmp[1] = Math.Sqrt(Math.Abs(m.a[1, 1] + 1) / 2);
				tmp[2] = Math.Sqrt(Math.Abs(m.a[2, 2] + 1) / 2);
				// The result is always 0, 1 or 2 here because the array has three elements, so one
				// case always runs.
				switch (math_lib_arr_max(new double[] { tmp[0], tmp[1], tmp[2] }))
				{
					case 0:
						q.u1 = tmp[0];
						q.u2 = m.a[1, 0] / (2 * tmp[0]);
						q.u3 = m.a[2, 0] / (2 * tmp[0]);
						break;

					case 1:
						q.u2 = tmp[1];
						q.u1 = m.a[0, 1] / (2 * tmp[1]);
						q.u3 = m.a[2, 1] / (2 * tmp[1]);
						break;

					case 2:
						q.u3 = tmp[2];
						q.u1 = m.a[0, 2] / (2 * tmp[2]);
						q.u2 = m.a[1, 2] / (2 * tmp[2]);
						break;
				}
			}
			return q;
		}

		static void quaternion_to_euler_zyx(ref Quaternion q, out double x, out double y, out double z)
		{
			double rz;
			Rot_matrix rot = quaternion_to_rot_matrix(ref q);
			// cos(y) is never negative from this square root, so y is kept within -90 to +90
			// degrees.
			rz = Math.Sqrt(rot.a[0, 0] * rot.a[0, 0] + rot.a[1, 0] * rot.a[1, 0]);
			y = Math.Atan2(-rot.a[2, 0], rz);
			// Within 0.0001 rad of gimbal lock z and x cannot be separated, so z is fixed at zero
			// and all of the rotation about that axis goes into x.
			if ((Math.Abs(y - (Math.PI / 2)) <= 0.0001))
			{
				z = 0;
				x = Math.Atan2(rot.a[0, 1], rot.a[1, 1]);
			}
			else
			{
				if ((Math.Abs(y + (Math.PI / 2)) <= 0.0001))
				{
					z = 0;
					x = -Math.Atan2(rot.a[0, 1], rot.a[1, 1]);
				}
				else
				{
					z = Math.Atan2(rot.a[1, 0], rot.a[0, 0]);
					x = Math.Atan2(rot.a[2, 1], rot.a[2, 2]);
				}
			}
			// Results leave in degrees; inputs to euler_zyx_to_quaternion are also degrees.
			x = x * 180 / Math.PI;
			y = y * 180 / Math.PI;
			z = z * 180 / Math.PI;
		}

		/// <summary>
		/// Builds R = Rz * Ry * Rx from degrees, then converts; for x = 90, y = 0, z = 0 the result
		/// is about (0.7071, 0.7071, 0, 0).
		/// </summary>
		static void euler_zyx_to_quaternion(double x, double y, double z, out Quaternion q)
		{
			Rot_matrix m = new Rot_matrix(0);
			x = x * Math.PI / 180;
			y = y * Math.PI / 180;
			z = z * Math.PI / 180;
			double cz;
			double sz;
			double cy;
			double sy;
			double cx;
			double sx;
			cz = Math.Cos(z);
			sz = Math.Sin(z);
			cy = Math.Cos(y);
			sy = Math.Sin(y);
			cx = Math.Cos(x);
			sx = Math.Sin(x);
			m.a[0, 0] = cz * cy;
			m.a[0, 1] = cz * sy * sx - sz * cx;
			m.a[0, 2] = cz * sy * cx + sz * sx;
			m.a[1, 0] = sz * cy;
			m.a[1, 1] = sz * sy * sx + cz * cx;
			m.a[1, 2] = sz * sy * cx - cz * sx;
			m.a[2, 0] = -sy;
			m.a[2, 1] = cy * sx;
			m.a[2, 2] = cy * cx;
			q = rot_matrix_to_quaternion(m);
		}

		/// <summary>
		/// Returns a string that represents the current object.
		/// </summary>
		/// <returns>
		/// A string that represents the current object.
		/// </returns>
		public override string ToString()
		{
			// Invariant culture keeps the decimal point a dot regardless of the machine's locale,
			// as the RAPID text form requires.
			return TextHelper.CreateValues(
			_q1.ToString(CultureInfo.InvariantCulture),
			_q2.ToString(CultureInfo.InvariantCulture),
			_q3.ToString(CultureInfo.InvariantCulture),
			_q4.ToString(CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// Do not use. Use <see cref="FillFromString2"/> instead.
		/// Fills a orient structure from a string representation.
		/// </summary>
		/// <param name="newValue">The new value from a string.</param>
		[Obsolete("Use FillFromString2 instead.", false)]
		public void FillFromString(string newValue)
		{
			Fill(newValue);
		}

		/// <summary>
		/// Do not use. Use <see cref="Fill2(DataNode)"/> instead.
		/// Fills a orient structure from XML.
		/// </summary>
		/// <param name="root">The root.</param>.
		[Obsolete("Use Fill2(DataNode) instead.", false)]
		public void Fill(DataNode root)
		{
			CultureInfo ci = CultureInfo.InvariantCulture;

			System.Collections.Generic.List<DataNode> lst = root.Children;
			_q1 = Double.Parse(lst[0].Value, ci);
			_q2 = Double.Parse(lst[1].Value, ci);
			_q3 = Double.Parse(lst[2].Value, ci);
			_q4 = Double.Parse(lst[3].Value, ci);
		}

		/// <summary>
		/// Do not use. Use <see cref="Fill2(string)"/> instead.
		/// Fills a orient structure from a string representation.
		/// </summary>
		/// <param name="value">The string from where the data is resolved.</param>
		[Obsolete("Use Fill2(string) instead.", false)]
		public void Fill(string value)
		{
			DataParser parser = new DataParser(value);
			Fill(parser.Parse());
		}

		/// <summary>
		/// Fills a orient structure from a string representation.
		/// </summary>
		/// <param name="newValue">The new value from a string.</param>
		public void FillFromString2(string newValue)
		{
			Fill2(newValue);
		}

		/// <summary>
		/// Fills a orient structure from XML.
		/// </summary>
		/// <param name="root">The root.</param>.
		public void Fill2(DataNode root)
		{
			try
			{
				// More than four children is rejected here; fewer surfaces as
				// ArgumentOutOfRangeException from the list indexer and is rewrapped below.
				if(root.Children.Count > 4)
				{
					throw new RapidDataFormatException("String was not recognized as a valid Orient");
				}

				CultureInfo ci = CultureInfo.InvariantCulture;

				System.Collections.Generic.List<DataNode> lst = root.Children;
				// Fields are assigned one by one, so a parse failure partway leaves this instance
				// partly updated.
				_q1 = Double.Parse(lst[0].Value, ci);
				_q2 = Double.Parse(lst[1].Value, ci);
				_q3 = Double.Parse(lst[2].Value, ci);
				_q4 = Double.Parse(lst[3].Value, ci);
			}
			catch (FormatException egg)
			{
				// Only the inner exception of the caught one is kept, so the original parse
				// message itself is not chained.
				throw new RapidDataFormatException("String was not recognized as a valid Orient", egg.InnerException);
			}
			catch (ArgumentOutOfRangeException egg)
			{
				throw new RapidDataFormatException("String was not recognized as a valid Orient", egg.InnerException);
			}
			catch (System.Exception)
			{
				// Other exceptions, including RapidDataFormatException raised above, pass through
				// unchanged.
				throw;
			}
		}

		/// <summary>
		/// Fills a orient structure from a string representation.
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
				throw new RapidDataFormatException("String was not recognized as a valid Orient", ex.InnerException);
			}
			catch (NullReferenceException ex)
			{
				throw new RapidDataFormatException("String was not recognized as a valid Orient", ex.InnerException);
			}
			catch (ArgumentNullException ex)
			{
				throw new RapidDataFormatException("String was not recognized as a valid Orient", ex.InnerException);
			}
			catch (ArgumentOutOfRangeException ex)
			{
				throw new RapidDataFormatException("String was not recognized as a valid Orient", ex.InnerException);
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

			DataNode dn = new DataNode(new System.Collections.Generic.List<DataNode>(4));
			dn.Children.Add(new DataNode(this._q1.ToString(ci)));
			dn.Children.Add(new DataNode(this._q2.ToString(ci)));
			dn.Children.Add(new DataNode(this._q3.ToString(ci)));
			dn.Children.Add(new DataNode(this._q4.ToString(ci)));
			return dn;
		}
		/// <summary>
		/// Plain 3x3 matrix holder; the constructor argument is ignored and only forces the array
		/// to be allocated, since a default struct leaves it null.
		/// </summary>
		struct Rot_matrix
		{
			public double[,] a;

			/// <summary>
			/// Initializes a new instance of the <see cref="Rot_matrix"/> structure.
			/// </summary>
			/// <param name="def">for compatibility.</param>
			public Rot_matrix(double def)
			{
				a = new double[3, 3];
			}
		};

		struct Quaternion
		{
			public double u0;
			public double u1;
			public double u2;
			public double u3;
		}

	}

}
