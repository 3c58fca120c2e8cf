namespace DRAVEVIO.Robotics.Controllers.RapidDomain
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;

    /// <summary>
    /// A RAPID robot arm configuration made of four integers, cf1, cf4, cf6 and cfx, kept in that
    /// order.
    /// </summary>
    [Serializable]
    public struct ConfData : IRapidData
    {
        private int _cf1;
        private int _cf4;
        private int _cf6;
        private int _cfx;

        /// <summary>
        /// All four fields are zero, the value TryParse assigns on failure.
        /// </summary>
        public static ConfData Empty
        {
            get
            {
                ConfData data2;
                data2._cf1 = 0;
                data2._cf4 = 0;
                data2._cf6 = 0;
                data2._cfx = 0;
                return data2;
            }
        }

        public int Cf1
        {
            get
            {
                return this._cf1;
            }
            set
            {
                this._cf1 = value;
            }
        }

        public int Cf4
        {
            get
            {
                return this._cf4;
            }
            set
            {
                this._cf4 = value;
            }
        }

        public int Cf6
        {
            get
            {
                return this._cf6;
            }
            set
            {
                this._cf6 = value;
            }
        }

        public int Cfx
        {
            get
            {
                return this._cfx;
            }
            set
            {
                this._cfx = value;
            }
        }

        public static RapidDataType GetDataType(Controller controller)
        {
            return controller.Rapid.GetRapidDataType(BlockUrl.Create("RAPID/confdata"));
        }
        /// <summary>
        /// Converts the string representation of a ConfData variable to its instance representation.
        /// </summary>
        /// <param name="value">The string representation of a ConfData.</param>
        /// <returns>An instance of the ConfData.</returns>
        /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.RapidDataFormatException">
        /// <paramref name="value"/> is invalid.</exception>
        public static ConfData Parse(string value)
        {
            var temp = default(ConfData);
            temp.Fill2(value);
            return temp;
        }
                /// <summary>
        /// Converts the string representation of a ConfData to its instance representation.
        /// A return value indicates whether the conversion succeeded or failed.
        /// </summary>
        /// <param name="value">
        /// The string representation of a ConfData to be converted.
        /// </param>
        /// <param name="result">
        /// Specifies the instance of the ConfData that corresponds to the 
        /// value contained in string if the string can be converted. 
        /// If null or invalid string, the Empty value will be assigned.
        /// </param>
        /// <returns>
        /// True if conversion success. False if conversion failed.        
        /// </returns>
        /// <remarks>
        /// This method attempts to convert the string representation of
        /// the ConfData to its instance representation and returns success or failure.
        /// </remarks>
        public static bool TryParse(string value, out ConfData result)
        {
            // Any failure, null input included, gives false and Empty instead of throwing.
            try
            {
                result = ConfData.Parse(value);
                return true;
            }
            catch
            {
                result = ConfData.Empty;
                return false;
            }
        }

        public override string ToString()
        {
            // Writes the fields in the same order that Fill2 reads them, so output can be parsed
            // back.
            return TextHelper.CreateValues(new string[]
            {
                this._cf1.ToString(CultureInfo.InvariantCulture),
                this._cf4.ToString(CultureInfo.InvariantCulture),
                this._cf6.ToString(CultureInfo.InvariantCulture),
                this._cfx.ToString(CultureInfo.InvariantCulture)
            });
        }

        [Obsolete("Use FillFromString2 instead.")]
        public void FillFromString(string newValue)
        {
            this.Fill(newValue);
        }

        [Obsolete("Use Fill2(DataNode) instead.")]
        public void Fill(DataNode root)
        {
            // The obsolete path checks no counts, and bad input throws raw framework exceptions.
            CultureInfo invariantCulture = CultureInfo.InvariantCulture;

            List<DataNode> children = root.Children;
            this._cf1 = int.Parse(children[0].Value, invariantCulture);
            this._cf4 = int.Parse(children[1].Value, invariantCulture);
            this._cf6 = int.Parse(children[2].Value, invariantCulture);
            this._cfx = int.Parse(children[3].Value, invariantCulture);
        }
        [Obsolete("Use Fill2(string) instead.")]
        public void Fill(string value)
        {
            DataParser parser = new DataParser(value);
            this.Fill(parser.Parse());
        }

        /// <summary>
        /// Updates the current state of the instance
        /// of a ConfData using the string representation 
        /// containing a ConfData.
        /// </summary>
        /// <param name="newValue">The string representation of 
        /// a RAPID confdata.</param>
        /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.RapidDataFormatException">
        /// <paramref name="newValue"/> has incorrect format.</exception>
        public void FillFromString2(string newValue)
        {
            this.Fill2(newValue);
        }
        public void Fill2(DataNode root)
        {
            try
            {
                // More than four items are rejected; fewer fail at indexing and are wrapped by the
                // ArgumentOutOfRangeException handler.
                if (root.Children.Count > 4)
                {
                    throw new RapidDataFormatException("String was not recognized as a valid ConfData");
                }
                // Invariant culture keeps number parsing the same on every machine; values outside
                // the int range escape as OverflowException.
                CultureInfo invariantCulture = CultureInfo.InvariantCulture;
                List<DataNode> children = root.Children;
                this._cf1 = int.Parse(children[0].Value, invariantCulture);
                this._cf4 = int.Parse(children[1].Value, invariantCulture);
                this._cf6 = int.Parse(children[2].Value, invariantCulture);
                this._cfx = int.Parse(children[3].Value, invariantCulture);
            }
            catch (FormatException exc)
            {
                throw new RapidDataFormatException("String was not recognized as a valid ConfData", exc.InnerException);
            }
            catch (ArgumentOutOfRangeException exc)
            {
                throw new RapidDataFormatException("String was not recognized as a valid ConfData", exc.InnerException);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void Fill2(string value)
        {
            try
            {
                DataParser parser = new DataParser(value);
                this.Fill2(parser.Parse());
            }
            catch (Exception exc)
            {
                // Wraps parser and null-root errors, for example an atom such as "5" whose
                // Children list is null.
                if (exc is FormatException || exc is NullReferenceException ||
                    exc is ArgumentNullException || exc is ArgumentOutOfRangeException)
                {
                    throw new RapidDataFormatException("String was not recognized as a valid ConfData", exc.InnerException);
                }
                else
                    throw;
            }
        }

        public DataNode ToStructure()
        {
            CultureInfo invariantCulture = CultureInfo.InvariantCulture;
            // Capacity four matches the fixed field count, giving a node shaped like "[0,0,0,0]"
            // for Empty.
            DataNode node = new DataNode(new List<DataNode>(4));

            node.Children.Add(new DataNode(this._cf1.ToString(invariantCulture)));
            node.Children.Add(new DataNode(this._cf4.ToString(invariantCulture)));
            node.Children.Add(new DataNode(this._cf6.ToString(invariantCulture)));
            node.Children.Add(new DataNode(this._cfx.ToString(invariantCulture)));
            return node;
        }
    }
}
