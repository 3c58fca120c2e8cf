/*
 * Reads and writes one RAPID data symbol on a controller by getting data adapters for URLs built
 * from the symbol's full URL, and exchanges every value as text. A small value goes through one
 * adapter Get or Set. A large value is split and moved per array element and per record component,
 * each with its own URL such as symbol{row,component}; this happens when the text reaches 1024
 * characters, when the type's computed size does, or when the controller reports a buffer
 * overflow. GetRapidDataSize recomputes the shared _size and _col fields, so it must run before
 * any per-component reader or writer that loops over _col. Index arguments use -1 for unused
 * dimensions, are shifted by BaseIndex and then become 1-based URL indices.
 */
using DRAVEVIO.Robotics.Controllers.Discovery;
using DRAVEVIO.Robotics.Controllers.Messaging;
using DRAVEVIO.Robotics.Controllers.Internal;
using DRAVEVIO.Robotics.Controllers.EventLogDomain;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace DRAVEVIO.Robotics.Controllers.RapidDomain
{
    /// <summary>
    /// Represents a rapid data object in the RAPID program.
    /// </summary>
    public sealed class RapidData : SDKControllerBoundBase
    {
        #region fields
        /// <summary>
        /// Offset subtracted from non-negative caller indices before they become URL indices; only
        /// 0 or 1, and 0 until set.
        /// </summary>
        private int _baseIndex;
        private RapidInternal _rapid;
        private RapidSymbol _symbol;
        /// <summary>
        /// Rapid domain URL joined with the symbol URL; every adapter URL in this class starts from
        /// it, with brace-enclosed indices appended.
        /// </summary>
        private Url _fullSymbolUrl;
        /// <summary>
        /// Sum of ComputeSize over the type's atomic components, rebuilt by each GetRapidDataSize
        /// call; a record of num, num and string gives 4 + 4 + 82 = 90.
        /// </summary>
        private int _size;
        /// <summary>
        /// Number of top-level components of the symbol's type, set by GetRapidDataSize and 0 for
        /// atomic types; the large-value readers and writers make one adapter call per component.
        /// </summary>
        private int _col;
        #endregion

        /// <summary>
        /// Constructs a rapidData object
        /// </summary>
        public RapidData(Controller controller, RapidSymbol symbol)
            : base(controller, symbol.Name)
        {
            _rapid = InternalController.Rapid;
            _symbol = symbol;
            _fullSymbolUrl = BlockUrl.AppendBlock(_rapid.Url, _symbol.Url);
        }

        public int BaseIndex
        {
            get { return _baseIndex; }
            set
            {
                // Any other value throws ArgumentException and leaves the previous base unchanged.
                if (value == 0 || value == 1)
                    _baseIndex = value;
                else
                    throw new ArgumentException();
            }
        }

        /// <summary>
        /// Handle a large set of data. 
        /// Use when data is const int8 [3][3] [[1,2,3],[4,5,6],[7,8,9]]
        /// </summary>
        /// <returns></returns>
        private IRapidData ProcessLargeData()
        {
            string strGetValue = "";
            try
            {
                strGetValue += "[";
                // Reads each top-level component from symbol{n}, with n from 1 to _col, and joins
                // the results; with _col = 3 the text is '[' + c1 + ',' + c2 + ',' + c3 + ']'.
                // _col must already be set by GetRapidDataSize.
                for (int i = 0; i < _col; i++)
                {
                    //Accessing const int8 [3][3] [[1,2,3],[4,5,6],[7,8,9]]
                    //var.stInt8{1,1}
                    Url url = Url.Create(_fullSymbolUrl.ToString() + "{" + string.Format("{0}", (i + 1).ToString()) + "}");
                    using (CurrentContext)
                    {
                        IDataAdapter rapidDataAdapter = GetDataAdapter(url);
                        strGetValue = strGetValue + rapidDataAdapter.Get();
                        strGetValue = strGetValue + ",";
                    }
                }
                // Drops the trailing comma left by the last component.
                strGetValue = strGetValue.Remove(strGetValue.Length - 1);
                strGetValue += "]";
                // The joined text is parsed by the data factory against the whole symbol, so it
                // has to match the symbol's type layout.
                return _rapid.DataFactory.Create(_symbol, strGetValue);
            }
            catch (Exception)
            {
                // Rethrows the exception unchanged, keeping its original stack trace.
                throw;
            }
        }

        /// <summary>
        /// Handle a large set of data. 
        /// Used when the data type is array
        /// </summary>
        /// <returns></returns>
        private IRapidData ProcessLargeDataWithArray(int z, int y, int x)
        {
            string strGetValue = "";
            // The item URL is used only to recover the symbol URL before its last '{'; the element
            // position comes from GetRowInfo, which makes the indices 1-based.
            string baseUrl = (string)FormatItemUrl(z, y, x);
            string indexofrowNCol = GetRowInfo(z, y, x);

            try
            {
                strGetValue += "[";
                for (int i = 0; i < _col; i++)
                {
                    //Getting value from array:    var.StInt8{1}{1,1}
                    //var.StInt8{1}{column}{1 for single dimension -array only}
                                        // {1} {1} {i}
                    string url1 = baseUrl.Remove(baseUrl.LastIndexOf('{'));
                    // Element position and component number share one brace group: for x = 1 (the
                    // second element) and _col = 2, the reads are symbol{2,1} and symbol{2,2},
                    // joined as '[v1,v2]'. These indices are used as given, with no BaseIndex
                    // shift.
                    string newInfo = string.Format("{0},{1}", indexofrowNCol, (i + 1).ToString());
                    newInfo = "{" + newInfo + "}";
                    newInfo = url1 + newInfo;
                    Url url = Url.Create(newInfo);
                    IDataAdapter rapidDataAdapter = GetDataAdapter(url);
                    strGetValue = strGetValue + rapidDataAdapter.Get();
                    strGetValue = strGetValue + ",";
                }
                strGetValue = strGetValue.Remove(strGetValue.Length - 1);
                strGetValue += "]";
                return _rapid.DataFactory.Create(_symbol, strGetValue);
            }
            catch (Exception)
            {
                throw;
            }
        }

        #region Properties

        /// <summary>
        /// Gets or sets the value of this <see cref="RapidData"/> with a string representation
        /// </summary>
        public string StringValue
        {
            get
            {
                // A single read is tried first. Only ControllerBufferOverflowException leads to
                // the per-element path; every other exception propagates to the caller.
                try
                {
                    using (CurrentContext)
                        return GetDataAdapter().Get();//throws exception if too big one but we need to help it, so we catch the exception
                }
                catch (ControllerBufferOverflowException)
                {
                    // Called for its side effect of setting _col, which ProcessLargeDataWithArray
                    // and ProcessLargeData loop over.
                    var result = this.GetRapidDataSize(_symbol.TypeBlockUrl.ToString());
                    var arrayDimensions = _symbol.GetArrayDimensions();
                    if (arrayDimensions != null)
                    {
                        if (arrayDimensions.Length != 0)
                        {
                            foreach (int dimen in arrayDimensions)
                            {
                                result *= dimen;
                            }

                            var strValue = "[";
                            switch (arrayDimensions.Length)
                            {
                                case 1:
                                    for (int i = 0; i < arrayDimensions[0]; i++)
                                    {
                                        // Each element is read component by component, and its
                                        // IRapidData result is appended as its ToString text.
                                        strValue += ProcessLargeDataWithArray(-1, -1, i);
                                        if ((i + 1) != arrayDimensions[0])
                                            strValue += ",";
                                    }
                                    strValue += "]";
                                    return strValue;

                                // The two- and three-dimensional cases nest each row in its own
                                // brackets, with rows and elements separated by commas.
                                case 2:
                                    // For dimensions [2,3] this builds
                                    // '[[e00,e01,e02],[e10,e11,e12]]'. The first element of each
                                    // row opens a bracket, with a comma before it after the first
                                    // row, and the last element of the row closes it.
                                    for (int j = 0; j < arrayDimensions[0]; j++)
                                        for (int k = 0; k < arrayDimensions[1]; k++)
                                        {
                                            strValue += (k == 0 ? (j == 0 ? "[" : ",[") : ",");
                                            strValue += ProcessLargeDataWithArray(-1, j, k);
                                            if ((k + 1) == arrayDimensions[1])
                                                strValue += "]";
                                        }
                                    strValue += "]";
                                    return strValue;

                                case 3:
                                    // For dimensions [2,1,2] this builds
                                    // '[[[e000,e001]],[[e100,e101]]]'. A new plane opens an extra
                                    // bracket at j = 0, k = 0, and one more bracket closes when
                                    // both k and j reach their last value.
                                    for (int i = 0; i < arrayDimensions[0]; i++)
                                        for (int j = 0; j < arrayDimensions[1]; j++)
                                            for (int k = 0; k < arrayDimensions[2]; k++)
                                            {
                                                if (k == 0 && j == 0)
                                                    strValue += (i == 0 ? "[" : ",[");
                                                strValue += (k == 0 ? (j == 0 ? "[" : ",[") : ",");
                                                strValue += ProcessLargeDataWithArray(i, j, k);
                                                if ((k + 1) == arrayDimensions[2])
                                                    strValue += "]";
                                                if ((k + 1) == arrayDimensions[2] && (j + 1) == arrayDimensions[1])
                                                    strValue += "]";
                                            }
                                    strValue += "]";
                                    return strValue;

                                // Ranks above three read nothing and return '[]'.
                                default:
                                    strValue += "]";
                                    return strValue;
                            }
                        }
                        else
                        {
                            // A null or empty dimension array means a non-array value, which is
                            // read component by component.
                            return this.ProcessLargeData().ToString();
                        }
                    }
                    else
                    {
                        return this.ProcessLargeData().ToString();
                    }
                }
            }
            set
            {
                // Text shorter than 1024 characters is written in one Set call, with Log passed to
                // the adapter. A null value throws NullReferenceException at the Length check.
                if (value.Length < 1024)
                {
                    using (CurrentContext)
                        GetDataAdapter().Set(value, Log);
                }
                else
                {
                    // Run for its side effect of setting _col before the per-component writers use
                    // it.
                    var result = this.GetRapidDataSize(_symbol.TypeBlockUrl.ToString());
                    var arrayDimensions = _symbol.GetArrayDimensions();
                    if (arrayDimensions != null && arrayDimensions.Length != 0)
                        ProcessLargeArrayWrite(value, arrayDimensions);
                    else
                        ProcessLargeRapidDataWrite(value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the value of this <see cref="RapidData"/>
        /// </summary>
        public IRapidData Value
        {
            get
            {
                using (CurrentContext)
                {
                    IDataAdapter rapidDataAdapter = GetDataAdapter();
                    // Arrays are not read here; instead an ArrayData wrapper over this object is
                    // returned.
                    if (this.IsArray == true)
                        return this.CreateArray();                       

                    // Any exception in this block, including one from the size calculation, is
                    // swallowed, and the getter returns null.
                    try
                    {
                        // Here the threshold is the computed byte size of the type, not the text
                        // length. The call also sets _col for ProcessLargeData.
                        int result = GetRapidDataSize(_symbol.TypeBlockUrl.ToString());
                        if ( result < 1024)
                        {
                            string strGetValue = rapidDataAdapter.Get();
                            return _rapid.DataFactory.Create(_symbol, strGetValue);
                        }
                        else
                        {
                            //data len>1024 but type<2048
                            return this.ProcessLargeData();
                        }
                    }
                    catch
                    {
                        //check if the boundary is too small for the value we request for
                        return null;
                    }
                }
            }
            set
            {
                // Sets _col as a side effect; ProcessLargeRapidDataWrite needs it below.
                int rapidDataSize = GetRapidDataSize(_symbol.TypeBlockUrl.ToString());
                if (value.ToString().Length < 1024)
                {
                    using (CurrentContext)
                        GetDataAdapter().Set(value.ToString(), Log);
                }
                else
                {
                    //Case where controller buffer is limitted to read/write data higher than the controller type
                    //Solution is to write data at an element level
                    int[] arrayDimensions = _symbol.GetArrayDimensions();

                    // Ranks above three match no case, so nothing is written.
                    switch (arrayDimensions.Length)
                    {
                        case 0:
                            ProcessLargeRapidDataWrite(value.ToString());
                            break;
                        case 1:
                            // GetElementText cuts the element text with 0-based indices, while
                            // GetRowInfo supplies the 1-based URL position; i = 0 writes the first
                            // top-level item of the value to symbol{1,...}.
                            for (int i = 0; i < arrayDimensions[0]; i++)
                            {
                                // Each element is written from its own slice of the value string.
                                ProcessLargeRapidDataWrite(GetElementText(value.ToString(), -1, -1, i), GetRowInfo(-1, -1, i));
                            }
                            break;
                        case 2:
                            for (int i = 0; i < arrayDimensions[0]; i++)
                                for (int j = 0; j < arrayDimensions[1]; j++)
                                {

                                    ProcessLargeRapidDataWrite(GetElementText(value.ToString(), -1, i, j), GetRowInfo(-1, i, j));
                                }
                            break;
                        case 3:
                            for (int i = 0; i < arrayDimensions[0]; i++)
                                for (int j = 0; j < arrayDimensions[1]; j++)
                                    for (int k = 0; k < arrayDimensions[2]; k++)
                                    {
                                        var value1 = GetElementText(value.ToString(), i, j, k);
                                        ProcessLargeRapidDataWrite(value1, GetRowInfo(i, j, k));
                                    }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Checks if this <see cref="RapidData"/> is array type
        /// </summary>
        public bool IsArray
        {
            get
            {
                using (CurrentContext)
                {
                    // False when the dimension array is null or empty.
                    bool isArray = false;
                    int[] arrayDimensions = _symbol.GetArrayDimensions();
                    if (arrayDimensions != null)
                        isArray = arrayDimensions.Length != 0;
                    return isArray;
                }
            }
        }

        /// <summary>
        /// Checks if this <see cref="RapidData"/> is persistent and task persistent
        /// </summary>
        public bool IsTaskPers
        {
            get
            {
                using (CurrentContext)
                {
                    bool isTaskPersistent = false;
                    SymbolProperties symbolProperties = _symbol.SymbolData.SymbolProperties;
                    // Only persistent symbols carry this flag; every other property kind reports
                    // false.
                    if (symbolProperties is PersistentProperties)
                    {
                        isTaskPersistent = ((PersistentProperties)symbolProperties).TaskPers;
                    }
                    return isTaskPersistent;
                }
            }
        }

        /// <summary>
        /// Gets if the this RapidData is defined in a local scope (routine) or not (module or system).
        /// </summary>
        public bool IsLocal
        {
            get
            {
                using (CurrentContext)
                {
                    bool isLocal = false;
                    SymbolProperties symbolProperties = _symbol.SymbolData.SymbolProperties;
                    // Five property kinds carry a Local flag; any other kind reports false.
                    if (symbolProperties is RecordProperties)
                    {
                        isLocal = ((RecordProperties)symbolProperties).Local;
                    }
                    else if (symbolProperties is AliasProperties)
                    {
                        isLocal = ((AliasProperties)symbolProperties).Local;
                    }
                    else if (symbolProperties is ConstantProperties)
                    {
                        isLocal = ((ConstantProperties)symbolProperties).Local;
                    }
                    else if (symbolProperties is VariableProperties)
                    {
                        isLocal = ((VariableProperties)symbolProperties).Local;
                    }
                    else if (symbolProperties is PersistentProperties)
                    {
                        isLocal = ((PersistentProperties)symbolProperties).Local;
                    }
                    return isLocal;
                }
            }
        }

        /// <summary>
        /// Gets the url to the RAPID type for this <see cref="RapidData"/>
        /// </summary>
        public string TypeUrl
        {
            get
            {
                using (CurrentContext)
                {
                    string typeUrl = String.Empty;
                    SymbolProperties symbolProperties = _symbol.SymbolData.SymbolProperties;
                    // Seven property kinds are checked in order; an unmatched kind yields an empty
                    // string.
                    if (symbolProperties is AtomicProperties)
                    {
                        typeUrl = ((AtomicProperties)symbolProperties).TypeUrl;
                    }
                    else if (symbolProperties is AliasProperties)
                    {
                        typeUrl = ((AliasProperties)symbolProperties).TypeUrl;
                    }
                    else if (symbolProperties is RecordComponentProperties)
                    {
                        typeUrl = ((RecordComponentProperties)symbolProperties).TypeUrl;
                    }
                    else if (symbolProperties is ConstantProperties)
                    {
                        typeUrl = ((ConstantProperties)symbolProperties).TypeUrl;
                    }
                    else if (symbolProperties is VariableProperties)
                    {
                        typeUrl = ((VariableProperties)symbolProperties).TypeUrl;
                    }
                    else if (symbolProperties is PersistentProperties)
                    {
                        typeUrl = ((PersistentProperties)symbolProperties).TypeUrl;
                    }
                    else if (symbolProperties is ParameterProperties)
                    {
                        typeUrl = ((ParameterProperties)symbolProperties).TypeUrl;
                    }
                    return typeUrl;
                }
            }
        }

        /// <summary>
        /// Gets the defined RAPID type for this <see cref="RapidData"/> e.g. "num[]".
        /// </summary>
        public string RapidType
        {
            get
            {
                using (CurrentContext)
                {
                    string rapidType = string.Empty;
                    SymbolProperties symbolProperties = _symbol.SymbolData.SymbolProperties;
                    // Checks the same seven property kinds as TypeUrl; an unmatched kind yields an
                    // empty string.
                    if (symbolProperties is AtomicProperties)
                    {
                        rapidType = ((AtomicProperties)symbolProperties).DataType;
                    }
                    else if (symbolProperties is AliasProperties)
                    {
                        rapidType = ((AliasProperties)symbolProperties).DataType;
                    }
                    else if (symbolProperties is RecordComponentProperties)
                    {
                        rapidType = ((RecordComponentProperties)symbolProperties).DataType;
                    }
                    else if (symbolProperties is ConstantProperties)
                    {
                        rapidType = ((ConstantProperties)symbolProperties).DataType;
                    }
                    else if (symbolProperties is VariableProperties)
                    {
                        rapidType = ((VariableProperties)symbolProperties).DataType;
                    }
                    else if (symbolProperties is PersistentProperties)
                    {
                        rapidType = ((PersistentProperties)symbolProperties).DataType;
                    }
                    else if (symbolProperties is ParameterProperties)
                    {
                        rapidType = ((ParameterProperties)symbolProperties).DataType;
                    }
                    return rapidType;
                }
            }
        }

        /// <summary>
        /// Get or set whether writes to and reads from this <see cref="RapidData"/> should be logged to the event log.
        /// Default is false
        /// </summary>
        public bool Log { get; set; }


        #endregion

        #region Events

        /// <summary>
        /// This event is thrown when value in controller is changed. 
        /// Returns a new object of <see cref="IRapidData"/>. 
        /// For arrays and rows an array is returned.
        /// </summary>
        public event EventHandler<DataValueChangedEventArgs> ValueChanged
        {
            // Handlers added through the event always get normal priority; call Subscribe directly
            // to choose another priority.
            add { Subscribe(value, EventPriority.Normal); }
            remove { Unsubscribe(value); }
        }
        #endregion

        #region Methods
        /// <summary>
        /// x is the only dimension used; -1 marks y and z as unused.
        /// </summary>
        public IRapidData ReadItem(int x)
        {
            return this.ReadItem(-1, -1, x);
        }

        /// <summary>
        /// -1 marks z as unused.
        /// </summary>
        public IRapidData ReadItem(int y, int x)
        {
            return this.ReadItem(-1, y, x);
        }

        /// <summary>
        /// Walks record components depth first, adding the fixed size of each known atomic type to
        /// _size and recursing into nested records; a component of any other type adds nothing. A
        /// record holding a num and a nested record of bool and dnum adds 4 + 1 + 8 = 13.
        /// </summary>
        private void SearchRecordComponents(RapidSymbol[] rsCol)
        {
            foreach (RapidSymbol rs in rsCol)
            {
                var computedSize = ComputeSize(rs.TypeBlockUrl.LastPartAsName);

                if (computedSize > 0)
                {
                    _size += computedSize;
                }
                else
                {
                    RapidDataType rdt = RapidDataType.GetDataType(rs);

                    if (rdt.IsRecord)
                    {
                        RapidSymbol[] rds = rdt.GetComponents();
                        SearchRecordComponents(rds);
                    }
                    else
                    {
                        SymbolTypes st = rdt.Type;
                    }
                }
            }
        }
        /// <summary>
        /// Fixed sizes for five atomic type names. Any other name returns 0, which
        /// SearchRecordComponents takes as the cue to look at the type further.
        /// </summary>
        public static int ComputeSize(string strDataType)
        {
            int totalSize = 0;
            switch (strDataType)
            {
                case "bool":
                    totalSize += 1;
                    break;
                case "num":
                    totalSize += 4;
                    break;
                case "string":
                    totalSize += 82;
                    break;
                case "dnum":
                    totalSize += 8;
                    break;
                case "byte":
                    totalSize += 1;
                    break;
            }
            return totalSize;
        }

        /// <summary>
        /// Get the size of the data. This is used for record and arrays.
        /// Zero will be returned if url is not valid
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        private int GetRapidDataSize(string url)
        {
            string[] urlSplitted = url.Split(new char[] { '/' });
            RapidSymbolSearchProperties rssp = RapidSymbolSearchProperties.CreateDefaultForData(true);
            rssp.SearchMethod = SymbolSearchMethod.Block;
            rssp.LocalSymbols = true;
            // The size comes from the data type of _symbol. An atomic type returns 0, so in the
            // readers it always takes the single-call path.
            RapidDataType rdt = RapidDataType.GetDataType(_symbol);
            // Both fields are reset on every call, so the latest call decides what the large-value
            // methods loop over.
            _size = 0;
            _col = 0;
            if (rdt.IsAtomic)
            {
                //Atomic;
                _size = 0;
                _col = 0;
            }
            else
            {
                // Only top-level components count toward _col, while _size also includes members
                // of nested records.
                RapidSymbol[] rs = rdt.GetComponents();
                _col = rs.Length;
                this.SearchRecordComponents(rs);
            }
            return _size;
        }

        /// <summary>
        /// This row info is often used for large data sets. return empty string if x,y is not provided 
        /// 
        /// </summary>
        /// <param name="z"></param>
        /// <param name="y"></param>
        /// <param name="x"></param>
        /// <returns></returns>
        private string GetRowInfo(int z, int y, int x)
        {
            //const int8  103[[1,2,3],[2,3,4],[4,5,6], [10,11,12]] 
            //to get value at 10    → VAR.stInt8{4,3,3} 
            //[ 1,               2,                         3 ]
            //[[1             , 2                             , 3], [2, 3, 4], [4, 5, 6], [10, 11, 12]]
            //[[Array i       , Array j Curent rows           , Array Cols]]
            int i = 0, j = 0, k = 0;
            string newInfo = "";
            string newIndexString = string.Empty;
            // The first non-negative index, checked z then y, decides how many numbers are
            // produced: z set gives three, y set gives two, otherwise only x. Each becomes
            // 1-based, so (-1, 3, 2) gives '4,3'.
            if (z >= 0) //const int8 [3][3][3]
            {
                i = ++z;
                j = ++y;
                k = ++x;
                newInfo = string.Format("{0},{1},{2}", i.ToString(), j.ToString(), k.ToString());

            }
            else if (y >= 0)//const int8 [3][3]
            {
                j = ++y;
                k = ++x;
                newInfo = string.Format("{0},{1}", j.ToString(), k.ToString());
            }
            else//const int8 [3]=[1,2,3]
            {
                k = ++x;
                newInfo = string.Format("{0}", k.ToString());
            }
            return newInfo;
        }

        public IRapidData ReadItem(int z, int y, int x)
        {
            
            // Sets _col and chooses the path by the type's computed byte size, not by the text
            // length.
            int length = GetRapidDataSize(_symbol.TypeBlockUrl.ToString());
            if (length < 1024)
            {
                //Normal case to read the data
                using (CurrentContext)
                {
                    //transform idicies according to currentDisplay setting
                    this.TransformIndicies(ref z, ref y, ref x);
                    // With BaseIndex 1, ReadItem(3) becomes x = 2 and reads symbol{3}; with
                    // BaseIndex 0 it reads symbol{4}.
                    IDataAdapter rapidDataAdapter = GetDataAdapter(this.FormatItemUrl(z, y, x));
                    string result = rapidDataAdapter.Get();
                    return _rapid.DataFactory.Create(_symbol, result);
                }
            }
            else
            {

                //Handle for length > 1024
                //Getting def
                //VAR ArrayFrRecord stArrFrRecord var.StInt8{1}
                //Reading 
                //Array
                //var.StInt8{1}

                //Readig Array element

                //Getting def
                //CONST int8 stInt8[3][3]:=[[0, 0, 0], [0, 0, 0], [0, 0, 0]]
                //Reading data
                string strGetValue = "";
                // After the shift the indices are 0-based, and GetRowInfo makes them 1-based again
                // for the URL.
                this.TransformIndicies(ref z, ref y, ref x);
                var strBaseURL = (string)this.FormatItemUrl(z, y, x);

                string strColPath = this.GetRowInfo(z, y, x);

                //Getting value from array:    var.StInt8{1}{1,1}
                //var.StInt8{1}{column}{1 for single dimension -array only}
                try
                {

                    // {1} {1} {i}
                    strGetValue += "[";
                    for (int count = 0; count < _col; count++)
                    {

                        string url1 = strBaseURL.Remove(strBaseURL.LastIndexOf('{'));
                        // For the element at row '3' of a record array with three components, the
                        // reads are symbol{3,1}, symbol{3,2} and symbol{3,3}, joined as
                        // '[v1,v2,v3]'.
                        string newInfo = string.Format("{0},{1}", strColPath, (count + 1).ToString());
                        newInfo = "{" + newInfo + "}";
                        newInfo = url1 + newInfo;
                        Url url = Url.Create(newInfo);
                        IDataAdapter rapidDataAdapter = GetDataAdapter(url);
                        strGetValue = strGetValue + rapidDataAdapter.Get();
                        strGetValue = strGetValue + ",";
                    }
                    strGetValue = strGetValue.Remove(strGetValue.Length - 1);
                    strGetValue += "]";
                    return _rapid.DataFactory.Create(_symbol, strGetValue);
                }
                catch (Exception)
                {
                    throw;
                }

            }
        }

        /// <summary>
        /// Method used to read out values from a 3 dimensional rapidData-array
        /// </summary>
        /// <param name="index">Index where index.Length == 3</param>
        /// <returns>Retrieved RapidData object</returns>
        public IRapidData ReadItem(params int[] index)
        {
            // An empty index list throws ArgumentException; with more than three indices only the
            // first three are used.
            switch (index.Length)
            {
                case 0:
                    throw new ArgumentException();
                case 1:
                    return ReadItem(index[0]);
                case 2:
                    return ReadItem(index[0], index[1]);
                case 3:
                default:       //More index elements than we need is not fatal. 
                    return ReadItem(index[0], index[1], index[2]);
            }
        }

        public void WriteItem(IRapidData newValue, int x)
        {
            this.WriteItem(newValue, -1, -1, x);
        }

        public void WriteItem(IRapidData newValue, int y, int x)
        {
            this.WriteItem(newValue, -1, y, x);
        }

        private void ProcessLargeRapidDataWrite(string data, string row = null)
        {
            Url url = null;
            // An array element of an atomic type has no components, so it is written whole.
            if (_col == 0 && row != null)
            {
                using (CurrentContext)
                    GetDataAdapter(Url.Create(this._fullSymbolUrl.ToString() + "{" + row + "}")).Set(data, Log);
                return;
            }
            //write data
            var finalStr = data.Remove(data.LastIndexOf("]"), 1);
            finalStr = finalStr.Remove(finalStr.IndexOf("["), 1);
            finalStr += ",";
            int startLength = 0;
            var arrayData = new string[_col];
            int k, j;
            for (k = 0; k < _col; k++)
            {
                // Component URLs are 1-based; with a row they become symbol{row,k}, so row '2'
                // gives symbol{2,1}, symbol{2,2} and so on.
                url = Url.Create(this._fullSymbolUrl.ToString() + "{" + string.Format("{0}", (k + 1).ToString()) + "}");
                //for 2-d array
                if (row != null)
                {
                    //VAR.stInt32[4][2]
                    url = Url.Create(this._fullSymbolUrl.ToString() + "{" + string.Format("{0},{1}", row, (k + 1).ToString()) + "}");
                }
                IDataAdapter rapidDataAdapter = GetDataAdapter(url);
                j = 0;
                // The component's current controller value decides how many comma-separated tokens
                // it spans: '[0,0,0]' gives 3 and a scalar gives 1. The new text is cut to that
                // same token count, so its layout must match the current value.
                int totalLength = (rapidDataAdapter.Get() + ",").Split(',').Length - 1;
                // Removes the text taken by the previous component, including its closing comma.
                finalStr = finalStr.Remove(0, startLength);
                startLength = 0;
                foreach (var item in finalStr)
                {
                    startLength++;
                    if (item == ',')
                    {
                        j++;
                        if (totalLength == j)
                        {
                            // Continuing the example with three components: the first takes '5',
                            // the second '[1,2,3]' and the third '"ab"'.
                            arrayData[k] = finalStr.Substring(0, startLength - 1);
                            break;
                        }
                    }
                }
            }

            //write all the data
            for (int l = 0; l < _col; l++)
            {
                url = Url.Create(this._fullSymbolUrl.ToString() + "{" + string.Format("{0}", (l + 1).ToString()) + "}");
                //for 2-d array
                if (row != null)
                {
                    url = Url.Create(this._fullSymbolUrl.ToString() + "{" + string.Format("{0},{1}", row, (l + 1).ToString()) + "}");
                }
                //var.stInt32{7}{2,2}
                IDataAdapter rapidDataAdapter = GetDataAdapter(url);
                // All components are split before any write, and each write goes to the same URL
                // the split step read.
                rapidDataAdapter.Set(arrayData[l], Log);
            }
        }

        /// <summary>
        /// Returns the text of one element of a "[...]" array value. Unused indices are -1.
        /// </summary>
        private static string GetElementText(string data, int z, int y, int x)
        {
            // Indices are applied outermost first and are 0-based; each step keeps only the chosen
            // item as the input for the next. With '[[1,2],[3,4]]', y = 1 and x = 0 give '[3,4]'
            // and then '3'. If every index is negative, the input comes back unchanged.
            foreach (int index in new[] { z, y, x })
            {
                if (index < 0)
                    continue;
                int open = data.IndexOf('[');
                string inner = data.Substring(open + 1, data.LastIndexOf(']') - open - 1);
                int level = 0, start = 0, count = 0;
                data = null;
                for (int n = 0; n <= inner.Length && data == null; n++)
                {
                    // A virtual comma after the end closes the last item, so the last item can be
                    // selected too.
                    char c = n < inner.Length ? inner[n] : ',';
                    // Depth tracking skips commas inside nested brackets.
                    if (c == '[')
                        level++;
                    else if (c == ']')
                        level--;
                    else if (c == ',' && level == 0)
                    {
                        // If the index is beyond the item count, data stays null.
                        if (count++ == index)
                            data = inner.Substring(start, n - start);
                        start = n + 1;
                    }
                }
            }
            return data;
        }

        /// <summary>
        /// Writes a large array value element by element.
        /// </summary>
        private void ProcessLargeArrayWrite(string data, int[] dims)
        {
            int rank = dims.Length;
            // The loop bounds follow the rank: for rank 1 only k runs, over dims[0]; for rank 2, j
            // runs over dims[0] and k over dims[1]; rank 3 uses all three. _col must already be
            // set through GetRapidDataSize.
            for (int i = 0; i < (rank == 3 ? dims[0] : 1); i++)
                for (int j = 0; j < (rank >= 2 ? dims[rank - 2] : 1); j++)
                    for (int k = 0; k < dims[rank - 1]; k++)
                    {
                        // Unused dimensions are passed as -1, matching GetElementText and
                        // GetRowInfo.
                        int z = rank == 3 ? i : -1, y = rank >= 2 ? j : -1;
                        ProcessLargeRapidDataWrite(GetElementText(data, z, y, k), GetRowInfo(z, y, k));
                    }
        }

        public void WriteItem(IRapidData newValue, int z, int y, int x)
        {
            // Sets _col for the large path; the path itself is chosen by the text length of the
            // new value.
            int length = GetRapidDataSize(_symbol.TypeBlockUrl.ToString());
            //Check controller buffer to see if the new data size is different
            var dataLen = newValue.ToString().Length;
            //length the controller can handle
            if (dataLen < 1024)
            {
                //let the controller handle the writing 
                using (CurrentContext)
                {
                    //transform idicies according to currentDisplay setting
                    this.TransformIndicies(ref z, ref y, ref x);
                    // Same index handling as ReadItem: shift by BaseIndex, then build a 1-based
                    // URL.
                    IDataAdapter rapidDataAdapter = GetDataAdapter(this.FormatItemUrl(z, y, x));
                    rapidDataAdapter.Set(newValue.ToString(), Log);
                }
            }
            else
            {
                //Write data row by row
                this.TransformIndicies(ref z, ref y, ref x);
                // The value of this one element is split over its components, so row '2' writes
                // symbol{2,1}, symbol{2,2} and so on.
                ProcessLargeRapidDataWrite(newValue.ToString(), GetRowInfo(z, y, x));
            }
        }

        /// <summary>
        /// Same dispatch as the params overload of ReadItem.
        /// </summary>
        public void WriteItem(IRapidData newValue, params int[] index)
        {
            switch (index.Length)
            {
                case 0:
                    throw new ArgumentException();
                case 1:
                    WriteItem(newValue, index[0]);
                    break;
                case 2:
                    WriteItem(newValue, index[0], index[1]);
                    break;
                case 3:
                default:
                    WriteItem(newValue, index[0], index[1], index[2]);
                    break;
            }
        }


        public void Subscribe(EventHandler<DataValueChangedEventArgs> eventHandler, EventPriority priority)
        {
            // The registration is keyed by the symbol's relative system id, and this object is
            // passed along with the handler.
            using (CurrentContext)
                InternalController.EventServer.SubscribeDataValueChanged(this, _fullSymbolUrl.RelativeSystemId, eventHandler, priority);
        }

        public void Unsubscribe(EventHandler<DataValueChangedEventArgs> eventHandler)
        {
            // Removal uses the same id that Subscribe registered under.
            using (CurrentContext)
                InternalController.EventServer.UnsubscribeDataValueChanged(_fullSymbolUrl.RelativeSystemId, eventHandler);
        }

        public RapidSymbol Symbol
        {
            get { return _symbol; }
        }
        #endregion

        #region Internal methods

        internal IDataAdapter GetDataAdapter()
        {
            return GetDataAdapter(_fullSymbolUrl);
        }

        /// <summary>
        /// Every read and write in this class goes through the controller's data object for the
        /// given URL.
        /// </summary>
        internal IDataAdapter GetDataAdapter(Url dataUrl)
        {
            return _controller.InternalController.GetDataObject(dataUrl);
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Format a url to data with compliance for arrayed data
        /// </summary>
        /// <param name="z">3D position, -1 if not used</param>
        /// <param name="y">2D position, -1 if not used</param>
        /// <param name="x">1D position, -1 if not used</param>
        /// <returns></returns>
        private Url FormatItemUrl(int z, int y, int x)
        {
            string newUrl = "";
            // Literal braces are doubled in the format strings, and unused format arguments are
            // ignored. All indices become 1-based: (-1, 0, 2) gives symbol{1,3}.
            if (z >= 0)
            {
                newUrl = "{0}{{{1},{2},{3}}}";
                z++;
                y++;
                x++;
            }
            else if (y >= 0)
            {
                newUrl = "{0}{{{2},{3}}}";
                y++;
                x++;
            }
            else
            {
                newUrl = "{0}{{{3}}}";
                x++;
            }

            // InvariantCulture keeps the index numbers free of culture-specific formatting.
            return Url.Create(string.Format(CultureInfo.InvariantCulture,
                                    newUrl,
                                    new object[] { _fullSymbolUrl.ToString(), z, y, x }));
        }

        private ArrayData CreateArray()
        {
            return new ArrayData(this);
        }

        /// <summary>
        /// Transform indicies according to currentDisplay setting. 
        /// 0 = array starts at index 0 for all controller tools (PC SDK, WAN etc.)
        /// 1 = array starts at index 1 for Pc SDK
        /// </summary>
        /// <param name="z"></param>
        /// <param name="y"></param>
        /// <param name="x"></param>
        private void TransformIndicies(ref int z, ref int y, ref int x)
        {
            // Only non-negative indices shift, so -1 stays the marker for an unused dimension.
            // With BaseIndex 1, an index of 0 becomes -1 and is then treated as unused.
            z = z >= 0 ? z - _baseIndex : z;
            y = y >= 0 ? y - _baseIndex : y;
            x = x >= 0 ? x - _baseIndex : x;
        }
        #endregion
    }
}
