/*
 * Wraps a RAPID array value behind an IRapidArray, either a SnapshotArray or a DynamicArray built
 * from the same RapidData, with the kind picked by Mode. Indexers shift caller indices by
 * BaseIndex before reaching the backing array. Reads from arrays of 70 or more elements switch to
 * Dynamic mode only for the read. Enumeration, ToString and FillFromString switch to Dynamic mode
 * and stay there when the data is an array. Fill walks a parsed DataNode tree and fills each
 * element in place.
 */
namespace DRAVEVIO.Robotics.Controllers.RapidDomain
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using DRAVEVIO.Robotics.Controllers.Internal;

    [Serializable]
    public class ArrayData : IRapidData, IEnumerable
    {
        /// <summary>
        /// Current backing view of the elements; a Mode change replaces it, so reads, writes, Rank
        /// and Length all go through whichever array was swapped in last.
        /// </summary>
        private volatile IRapidArray _array;
        private int _baseIndex;
        private RapidData _data;
        private ArrayModes _mode;
        /// <summary>
        /// Holds the mode to restore after the temporary switch in GetArrayValueInDynamicMode.
        /// </summary>
        private ArrayModes _prevMode;

        /// <summary>
        /// _mode is still at its enum default here, so the first backing array is whatever
        /// CreateArray picks for that value.
        /// </summary>
        internal ArrayData(RapidData data)
        {
            _data = data;
            _array = this.CreateArray(_mode);
        }

        /// <summary>
        /// Setting a different mode disposes the current backing array and builds a new one;
        /// setting the same mode does nothing.
        /// </summary>
        public ArrayModes Mode
        {
            get
            {
                return _mode;
            }
            set
            {
                this.ChangeMode(value);
            }
        }

        public int BaseIndex
        {
            get
            {
                return _baseIndex;
            }
            set
            {
                // Only 0 or 1 pass. With 1, a caller's index 1 reaches the backing array as 0.
                if ((value >= 0) && (value <= 1))
                {
                    _baseIndex = value;
                }
                else
                {
                    throw new ArgumentException();
                }
            }
        }

        public IRapidData this[int index]
        {
            get
            {
                // Arrays with fewer than 70 elements are read from the current backing array;
                // larger ones go through a temporary switch to Dynamic mode. The setter always
                // writes to the current array, whatever the length.
                if (Length < 70)
                    return _array[this.TransformIndex(index)];
                else
                    return GetArrayValueInDynamicMode(index);
            }
            set
            {
                _array[this.TransformIndex(index)] = value;
            }
        }

        public IRapidData this[int y, int x]
        {
            get
            {
                if (Length < 70)
                    return _array[this.TransformIndex(y), this.TransformIndex(x)];
                else
                    return GetArrayValueInDynamicMode(y, x);
            }
            set
            {
                _array[this.TransformIndex(y), this.TransformIndex(x)] = value;
            }
        }

        public IRapidData this[int z, int y, int x]
        {
            get
            {
                if (Length < 70)
                    return _array[this.TransformIndex(z), this.TransformIndex(y), this.TransformIndex(x)];
                else
                    return GetArrayValueInDynamicMode(z, y, x);
            }
            set
            {
                _array[this.TransformIndex(z), this.TransformIndex(y), this.TransformIndex(x)] = value;
            }
        }

        /// <summary>
        /// Indices left at -1 count as absent. Two non-negative trailing indices give a three-index
        /// read, index2 alone gives a two-index read, and neither gives a one-index read.
        /// </summary>
        private IRapidData GetArrayValueInDynamicMode(int index1, int index2 = -1, int index3 = -1)
        {
            _prevMode = this.Mode;
            // Going through Mode makes ChangeMode dispose the current array and build a
            // DynamicArray, and the restore below does the same in reverse; when the mode is
            // already Dynamic, both steps are no-ops.
            this.Mode = ArrayModes.Dynamic;
            IRapidData rv;
            if ((index3 > -1) && (index2 > -1))
            {
                rv = _array[this.TransformIndex(index1), this.TransformIndex(index2), this.TransformIndex(index3)];
            }
            else if (index2 > -1)
            {
                rv = _array[this.TransformIndex(index1), this.TransformIndex(index2)];
            }
            else
            {
                rv = _array[this.TransformIndex(index1)];
            }
            this.Mode = _prevMode;
            return rv;
        }

        public int Rank
        {
            get { return _array.Rank; }
        }

        public int Length
        {
            get
            {
                return _array.Length;
            }
        }


        public IEnumerator GetEnumerator()
        {
            // When the data is an array, the switch to Dynamic is kept rather than undone, so
            // later reads use the dynamic view.
            if (_data.IsArray)
                Mode = ArrayModes.Dynamic;
            return _array.GetEnumerator();
        }

        public int GetLength(int dimension)
        {
            return _array.GetLength(dimension);
        }

        public override string ToString()
        {
            if (_data.IsArray)
                Mode = ArrayModes.Dynamic;
            return _array.ToString();
        }

        public void FillFromString(string newValue)
        {
            if (_data.IsArray)
                Mode = ArrayModes.Dynamic;
            _data.StringValue = newValue;
        }

        /// <summary>
        /// Walks the tree by shape. When the rank is above 2 and grandchildren exist, leaves go to
        /// [i, j, k]; when the rank is above 1 and children have lists, they go to [0, i, j];
        /// otherwise each top-level child goes to [0, 0, i].
        /// </summary>
        public void Fill(DataNode root)
        {
            try
            {
                List<DataNode> children = root.Children;
                for (var i = 0; i < children.Count; i++)
                {
                    List<DataNode> l2 = children[i].Children;

                    if (_array.Rank > 1 && l2 != null)
                    {
                        for (var j = 0; j < l2.Count; j++)
                        {
                            List<DataNode> l3 = l2[j].Children;

                            if (_array.Rank > 2 && l3 != null)
                            {
                                for (var k = 0; k < l3.Count; k++)
                                {
                                    // An element whose runtime type is named UserDefined is first
                                    // replaced by a new UserDefined. It is built from the first
                                    // Record symbol found for this data's RAPID type, in the task
                                    // named by the first scope entry. An empty search result ends
                                    // in the IndexOutOfRangeException wrapped below.
                                    if (_array[i, j, k].GetType().Name == "UserDefined")
                                    {
                                        RapidSymbolSearchProperties properties = RapidSymbolSearchProperties.CreateDefaultForData(true);
                                        properties.Types = SymbolTypes.Record;
                                        RapidSymbol[] dataSymbols = _data.Controller.Rapid.GetTask(_data.Symbol.Scope[0]).SearchRapidSymbol(properties, _data.RapidType);
                                        _array[i, j, k] = new UserDefined(new RapidDataType(dataSymbols[0]));
                                    }
                                    _array[i, j, k].Fill(l3[k]);
                                }
                            }
                            else
                            {
                                if (_array[0, i, j].GetType().Name == "UserDefined")
                                {
                                    RapidSymbolSearchProperties properties = RapidSymbolSearchProperties.CreateDefaultForData(true);
                                    properties.Types = SymbolTypes.Record;
                                    RapidSymbol[] dataSymbols = _data.Controller.Rapid.GetTask(_data.Symbol.Scope[0]).SearchRapidSymbol(properties, _data.RapidType);
                                    _array[0, i, j] = new UserDefined(new RapidDataType(dataSymbols[0]));
                                }
                                _array[0, i, j].Fill(l2[j]);
                            }
                        }
                    }
                    else
                    {
                        if (_array[0, 0, i].GetType().Name == "UserDefined")
                        {
                            RapidSymbolSearchProperties properties = RapidSymbolSearchProperties.CreateDefaultForData(true);
                            properties.Types = SymbolTypes.Record;
                            RapidSymbol[] dataSymbols = _data.Controller.Rapid.GetTask(_data.Symbol.Scope[0]).SearchRapidSymbol(properties, _data.RapidType);
                            _array[0, 0, i] = new UserDefined(new RapidDataType(dataSymbols[0]));
                        }
                        _array[0, 0, i].Fill(children[i]);
                    }

                }
            }
            catch (Exception exc)
            {
                // The listed exception kinds become a RapidDataFormatException that carries the
                // caught exception's InnerException; any other exception passes through unchanged.
                if (exc is RapidDataFormatException || exc is FormatException || exc is NullReferenceException ||
                    exc is ArgumentNullException || exc is ArgumentOutOfRangeException || exc is IndexOutOfRangeException)
                {
                    throw new RapidDataFormatException("String was not recognized as a valid ArrayData", exc.InnerException);
                }
                else
                    throw;
            }
        }

        public void Fill(string value)
        {
            try
            {
                // A null value fails inside the DataParser constructor with a
                // NullReferenceException, which the catch below turns into a
                // RapidDataFormatException.
                DataParser parser = new DataParser(value);
                this.Fill(parser.Parse());
            }
            catch (Exception exc)
            {
                if (exc is RapidDataFormatException || exc is FormatException || exc is NullReferenceException ||
                    exc is ArgumentNullException || exc is ArgumentOutOfRangeException)
                {
                    throw new RapidDataFormatException("String was not recognized as a valid ArrayData", exc.InnerException);
                }
                else
                    throw;
            }
        }

        public DataNode ToStructure()
        {
            throw new NotImplementedException();
        }

        private int TransformIndex(int index)
        {
            return index - _baseIndex;
        }

        private void ChangeMode(ArrayModes newMode)
        {
            if (newMode != _mode)
            {
                // The new array is created before the old one is disposed, so if creation throws,
                // the instance keeps its previous array and mode.
                IRapidArray array = this.CreateArray(newMode);
                _array.Dispose();
                _array = array;
                _mode = newMode;
            }
        }

        private IRapidArray CreateArray(ArrayModes mode)
        {
            // Any mode with the Dynamic flag set gives a DynamicArray; every other value gives a
            // SnapshotArray.
            if ((mode & ArrayModes.Dynamic) == ArrayModes.Dynamic)
                return new DynamicArray(_data);
            else
                return new SnapshotArray(_data);
        }
    }
}
