/*
 * Holds six external-axis positions, a to f, as floats and converts them between text,
 * DataParser's node tree and the controller's type description. Parse and TryParse go through
 * Fill2(string), which runs DataParser and hands the root to Fill2(DataNode). Fill2(DataNode)
 * reads six child values in order with invariant culture and turns format errors and missing-child
 * errors into RapidDataFormatException. ToString and ToStructure write the axes back in the same
 * a–f order, passing each through EaxFloatToString. The obsolete Fill pair reads the same way but
 * has no count check and wraps no errors.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace DRAVEVIO.Robotics.Controllers.RapidDomain
{
    [Serializable]
    public struct ExtJoint : IRapidData
    {
        private float _eax_a;
        private float _eax_b;
        private float _eax_c;
        private float _eax_d;
        private float _eax_e;
        private float _eax_f;

        /// <summary>
        /// Copies the first six entries by position; a shorter array throws
        /// IndexOutOfRangeException, and entries past the sixth are ignored.
        /// </summary>
        internal ExtJoint(float[] joints)
        {
            this._eax_a = joints[0];
            this._eax_b = joints[1];
            this._eax_c = joints[2];
            this._eax_d = joints[3];
            this._eax_e = joints[4];
            this._eax_f = joints[5];
        }

        public float Eax_a
        {
            get { return _eax_a; }
            set { _eax_a = value; }
        }

        public float Eax_b
        {
            get { return _eax_b; }
            set { _eax_b = value; }
        }

        public float Eax_c
        {
            get { return _eax_c; }
            set { _eax_c = value; }
        }

        public float Eax_d
        {
            get { return _eax_d; }
            set { _eax_d = value; }
        }

        public float Eax_e
        {
            get { return _eax_e; }
            set { _eax_e = value; }
        }

        public float Eax_f
        {
            get { return _eax_f; }
            set { _eax_f = value; }
        }

        /// <summary>
        /// Zeroes each axis explicitly, which gives the same result as default(ExtJoint); a new
        /// value is built on each get.
        /// </summary>
        public static ExtJoint Empty
        {
            get
            {
                ExtJoint j = new ExtJoint();
                j._eax_a = 0;
                j._eax_b = 0;
                j._eax_c = 0;
                j._eax_d = 0;
                j._eax_e = 0;
                j._eax_f = 0;

                return j;
            }
        }

        public static RapidDataType GetDataType(Controller controller)
        {
            return controller.Rapid.GetRapidDataType(BlockUrl.Create("RAPID/extjoint"));
        }

        /// <summary>
        /// Starts from a zeroed struct and fills it through Fill2, so malformed text throws
        /// RapidDataFormatException, or any other exception that Fill2(string) rethrows unchanged.
        /// </summary>
        public static ExtJoint Parse(string value)
        {
            ExtJoint j = new ExtJoint();
            j.Fill2(value);
            return j;
        }

        /// <summary>
        /// Swallows any exception and reports false with Empty, so all six axes read 0 after a
        /// failure.
        /// </summary>
        public static bool TryParse(string value, out ExtJoint result)
        {
            try
            {
                result = ExtJoint.Parse(value);
                return true;
            }
            catch
            {
                result = Empty;
                return false;
            }
        }

        /// <summary>
        /// Axis texts are passed to TextHelper.CreateValues in the same a–f order that Fill2 reads
        /// them, each formatted by EaxFloatToString.
        /// </summary>
        public override string ToString()
        {
            return TextHelper.CreateValues(
                    EaxFloatToString(_eax_a),
                    EaxFloatToString(_eax_b),
                    EaxFloatToString(_eax_c),
                    EaxFloatToString(_eax_d),
                    EaxFloatToString(_eax_e),
                    EaxFloatToString(_eax_f));
        }

        /// <summary>
        /// A float cannot hold 9E9 exactly; the nearest float is 8999999488, so a value read from
        /// "9E9" would otherwise print in float's own exponent form. Any value strictly inside
        /// about ±900000 of 9E9 is printed as "9E9", and all other values use invariant-culture
        /// ToString. Values near -9E9 do not match this band.
        /// </summary>
        private string EaxFloatToString(float f)
        {
            if (f > 8.9991000000625E+09 && f < 9.0008999999375E+09)
                return "9E9";
            else
                return f.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Forwards to the obsolete Fill(string), so it keeps that overload's unwrapped exceptions.
        /// </summary>
        [Obsolete("Use FillFromString2 instead.")]
        public void FillFromString(string newValue)
        {
            Fill(newValue);
        }

        [Obsolete("Use Fill2(DataNode) instead.")]
        public void Fill(DataNode root)
        {
            CultureInfo culture = CultureInfo.InvariantCulture;
            List<DataNode> dataList = root.Children;
            _eax_a = float.Parse(dataList[0].Value, culture);
            _eax_b = float.Parse(dataList[1].Value, culture);
            _eax_c = float.Parse(dataList[2].Value, culture);
            _eax_d = float.Parse(dataList[3].Value, culture);
            _eax_e = float.Parse(dataList[4].Value, culture);
            _eax_f = float.Parse(dataList[5].Value, culture);
        }

        [Obsolete("Use Fill2(string) instead.")]
        public void Fill(string value)
        {
            DataParser dataParser = new DataParser(value);

            this.Fill(dataParser.Parse());
        }

        public void FillFromString2(string newValue)
        {
            Fill2(newValue);
        }

        /// <summary>
        /// More than six children is rejected at the start. Fewer children fail when the missing
        /// index is read, and the ArgumentOutOfRangeException handler wraps that error. Axes are
        /// written one at a time, so an error on a later child leaves the earlier axes already
        /// changed.
        /// </summary>
        public void Fill2(DataNode root)
        {
            try
            {
                if (root.Children.Count > 6)
                    throw new RapidDataFormatException("String was not recognized as a valid ExtJoint");

                CultureInfo culture = CultureInfo.InvariantCulture;
                List<DataNode> dataList = root.Children;
                _eax_a = float.Parse(dataList[0].Value, culture);
                _eax_b = float.Parse(dataList[1].Value, culture);
                _eax_c = float.Parse(dataList[2].Value, culture);
                _eax_d = float.Parse(dataList[3].Value, culture);
                _eax_e = float.Parse(dataList[4].Value, culture);
                _eax_f = float.Parse(dataList[5].Value, culture);
            }
            catch (FormatException e)
            {
                throw new RapidDataFormatException("String was not recognized as a valid ExtJoint", e.InnerException);
            }
            catch (ArgumentOutOfRangeException e)
            {
                throw new RapidDataFormatException("String was not recognized as a valid ExtJoint", e.InnerException);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Turns four exception types raised by DataParser or the node overload into
        /// RapidDataFormatException. A RapidDataFormatException already raised by Fill2(DataNode)
        /// does not pass the filter and is rethrown as is.
        /// </summary>
        public void Fill2(string value)
        {
            try
            {
                DataParser dataParser = new DataParser(value);

                this.Fill2(dataParser.Parse());
            }
            catch (Exception e)
            {
                if (e is FormatException || e is NullReferenceException || e is ArgumentNullException || e is ArgumentOutOfRangeException)
                    throw new RapidDataFormatException("String was not recognized as a valid ExtJoint", e.InnerException);
                throw;
            }
        }

        /// <summary>
        /// Builds a root with six leaf children in a–f order, which is the shape Fill2(DataNode)
        /// reads; the children use the same 9E9 formatting as ToString.
        /// </summary>
        public DataNode ToStructure()
        {
            DataNode root = new DataNode(new List<DataNode>(6));

            root.Children.Add(new DataNode(EaxFloatToString(_eax_a)));
            root.Children.Add(new DataNode(EaxFloatToString(_eax_b)));
            root.Children.Add(new DataNode(EaxFloatToString(_eax_c)));
            root.Children.Add(new DataNode(EaxFloatToString(_eax_d)));
            root.Children.Add(new DataNode(EaxFloatToString(_eax_e)));
            root.Children.Add(new DataNode(EaxFloatToString(_eax_f)));

            return root;
        }
    }
}
