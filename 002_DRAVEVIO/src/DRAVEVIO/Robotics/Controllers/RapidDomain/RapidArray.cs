using System;
using System.Collections;
using ControllerAPIInternal = DRAVEVIO.Robotics.Controllers.Internal;

namespace DRAVEVIO.Robotics.Controllers.RapidDomain
{
    #region array data

        /// <summary>
        /// This class shall be used when reading RAPID arrays. 
        /// </summary>
        internal abstract class RapidArray : IRapidArray, IDisposable, IEnumerable
        {
            #region fields

            /// <summary>
            /// Data object reference.
            /// </summary>
            private RapidData _data;
            /// <summary>
            /// Rapid reference.
            /// </summary>
            private RapidSymbol _symbol;
            private ToStringDelegate[] _toString;

            #endregion

            #region abstract

            #region hide IRapidArray
            void IDisposable.Dispose()
            {
                this.Dispose(true);
            }
            #endregion

            /// <summary>
            /// Gets/sets the value of the specified array element. Index starts at 0.
            /// </summary>
            /// <param name="z">0-based index of array element</param>
            /// <param name="y">0-based index of array element</param>
            /// <param name="x">0-based index of array element</param>
            /// <returns>RapidData that is the value of the specified index in the array</returns>
            public abstract IRapidData this[int z, int y, int x] { get; set; }

            /// <summary>
            /// Returns reference to iterator.
            /// </summary>
            /// <returns>IEnumerator</returns>
            public abstract IEnumerator GetEnumerator();

            #endregion

            #region ctors

            /// <summary>
            /// Initializes a new instance of the <see cref="RapidArray"/> class.
            /// </summary>
            /// <param name="data">Dependency data.</param>
            protected RapidArray(RapidData data)
            {
                // The symbol is captured once here; later dimension queries use this copy even if
                // the data object's symbol changes.
                _data = data;
                _symbol = data.Symbol;
                // Indexed by Rank - 1 in ToString: entry 0 handles rank 1, entry 1 rank 2 and
                // entry 2 rank 3. Keep this order.
                _toString = new ToStringDelegate[]
                {
                    new ToStringDelegate(this.ToStringX),
                    new ToStringDelegate(this.ToStringXY),
                    new ToStringDelegate(this.ToStringXYZ),
                };
            }

            #endregion

            #region properties

            /// <summary>
            /// Gets/sets the value of the specified array element.
            /// 
            /// Index starts at 0.
            /// </summary>
            /// <param name="index">0-based index of array element</param>
            /// <returns>RapidData that is the value of the specified index in the array</returns>
            public IRapidData this[int index]
            {
                // A one-index access reads along the last dimension with the other indexes at 0.
                get { return this[0, 0, index]; }
                set { this[0, 0, index] = value; }
            }

            /// <summary>
            /// Gets/sets the value of the specified array element.
            /// Index starts at 0.
            /// </summary>
            /// <param name="y">0-based index of array element</param>
            /// <param name="x">0-based index of array element</param>
            /// <returns>RapidData that is the value of the specified index in the array</returns>
            public IRapidData this[int y, int x]
            {
                get { return this[0, y, x]; }
                set { this[0, y, x] = value; }
            }

            /// <summary>
            /// Gets the number of elements of the first dimension.
            /// </summary>
            public virtual int Length
            {
                // Length covers only the first dimension; for a 2 by 3 array it is 2, not 6.
                get { return _symbol.GetArrayDimensions()[0]; }
            }

            /// <summary>
            /// Gets the number of dimensions of the array.
            /// </summary>
            public virtual int Rank
            {
                get { return _symbol.GetArrayDimensions().Length; }
            }

            #endregion

            #region methods
            /// <summary>
            /// Gets the number of elements of the specified dimension.  Values for <paramref name="dimension"/> include 0, 1, and 2.
            /// </summary>
            /// <param name="dimension">dimension to retrieve size for</param>
            /// <returns>int value representing size</returns>
            public virtual int GetLength(int dimension)
            {
                // Dimensions outside 0 to Rank - 1 throw IndexOutOfRangeException from the
                // dimension array.
                return _symbol.GetArrayDimensions()[dimension];
            }
            /// <summary>
            /// Parse RAPID literal.
            /// </summary>
            /// <param name="value">RAPID literal string</param>
            public void Parse(string value)
            {
                // Only ranks 1 to 3 are handled; any other rank throws InvalidOperationException.
                switch (this.Rank)
                {
                    case 1:
                        this.ParseX(value);
                        break;
                    case 2:
                        this.ParseXY(value);
                        break;
                    case 3:
                        this.ParseXYZ(value);
                        break;
                    default:
                        throw new System.InvalidOperationException();
                }
            }

            /// <summary>
            /// Override for ToString().
            /// </summary>
            /// <returns>String</returns>
            public override string ToString()
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                // Ranks above 3 fall outside the delegate table and throw
                // IndexOutOfRangeException.
                this._toString[this.Rank - 1](sb);
                return sb.ToString();
            }
            #endregion

            #region properties

            /// <summary>
            /// RAPID data as non virtual property.
            /// </summary>
            protected RapidData Data
            {
                get { return this._data; }
            }

            /// <summary>
            /// RAPID rapid as non virtual property.
            /// </summary>
            protected RapidSymbol Symbol
            {
                get { return this._symbol; }
            }

            /// <summary>
            /// Reference to Rapid-object as non virtual property.
            /// </summary>
            protected ControllerAPIInternal.RapidInternal Rapid
            {
                get { return this._symbol.Rapid; }
            }

            #endregion

            #region private methods

            /// <summary>
            /// Dispose.
            /// </summary>
            /// <param name="disposing">Disposing flag</param>
            protected virtual void Dispose(bool disposing)
            {
            }
            /// <summary>
            /// Handles a one-dimensional RAPID array literal.
            /// </summary>
            /// <param name="value">The RAPID array literal.</param>
            private void ParseX(string value)
            {
            }

            /// <summary>
            /// Handles a two-dimensional RAPID array literal.
            /// </summary>
            private void ParseXY(string value)
            {
            }

            /// <summary>
            /// Handles a three-dimensional RAPID array literal.
            /// </summary>
            private void ParseXYZ(string value)
            {
            }

            private void ToStringX(System.Text.StringBuilder sb)
            {
                // For rank 1 the elements lie along dimension 0 but are reached through the x
                // index, with z and y fixed at 0.
                this.ToStringX(sb, 0, 0, this.GetLength(0));
            }
            private void ToStringX(System.Text.StringBuilder sb, int z, int y, int xmax)
            {
                this.AppendStart(sb);
                // x is increased in the separator check, so commas go only between elements: 3
                // elements give "[a,b,c]", and 0 elements give "[]".
                for (int x = 0; x < xmax;)
                {
                    sb.Append(this[z, y, x].ToString());
                    if (++x < xmax)
                    {
                        this.AppendSeparator(sb);
                    }
                }
                this.AppendEnd(sb);
            }
            private void ToStringXY(System.Text.StringBuilder sb)
            {
                // Dimension 0 gives the row count and dimension 1 the columns. A 2 by 3 array
                // prints as "[[a,b,c],[d,e,f]]".
                this.ToStringXY(sb, 0, this.GetLength(0), this.GetLength(1));
            }
            private void ToStringXY(System.Text.StringBuilder sb, int z, int ymax, int xmax)
            {
                this.AppendStart(sb);
                for (int y = 0; y < ymax;)
                {
                    this.ToStringX(sb, z, y, xmax);
                    if (++y < ymax)
                    {
                        this.AppendSeparator(sb);
                    }
                }
                this.AppendEnd(sb);
            }
            private void ToStringXYZ(System.Text.StringBuilder sb)
            {
                this.AppendStart(sb);
                // Dimension 0 is the outer z loop and dimension 2 the innermost x, matching the
                // this[z, y, x] indexer.
                int ymax = this.GetLength(1);
                int xmax = this.GetLength(2);
                int zmax = this.GetLength(0);
                for (int z = 0; z < zmax;)
                {
                    this.ToStringXY(sb, z, ymax, xmax);
                    if (++z < zmax)
                    {
                        this.AppendSeparator(sb);
                    }
                }
                this.AppendEnd(sb);
            }
            private void AppendSeparator(System.Text.StringBuilder sb)
            {
                sb.Append(',');
            }
            private void AppendStart(System.Text.StringBuilder sb)
            {
                sb.Append('[');
            }
            private void AppendEnd(System.Text.StringBuilder sb)
            {
                sb.Append(']');
            }
            #endregion
        }


        #endregion
}
