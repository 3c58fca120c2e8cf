/*
 * Builds IRapidData values for RAPID symbols from value text or a parsed DataNode tree.
 * Create(string) parses through DataParser and hands off to Create(DataNode). That method tries
 * the built-in switch in CreateBuiltIn first, then Resolve handlers, then the data type from
 * RapidInternal, and finally a UserDefined value. Built-in values are filled inside CreateData;
 * other results are filled from the same tree in Create.
 */
namespace DRAVEVIO.Robotics.Controllers.RapidDomain
{
    using System;
    using DRAVEVIO.Robotics.Controllers.Internal;
    using DRAVEVIO.Robotics.Controllers.Internal;

    internal sealed class RapidDataFactory
    {
        private DRAVEVIO.Robotics.Controllers.Internal.RapidInternal _rapid;

        /// <summary>
        /// Position of the type-name segment in a type URL, matched against forms like "/num" in
        /// CreateBuiltIn.
        /// </summary>
        private const int TypeIndex = 1;

        public RapidDataFactory(DRAVEVIO.Robotics.Controllers.Internal.RapidInternal rapid)
        {
            _rapid = rapid;
        }

        public IRapidData CreateBuiltIn(RapidSymbol symbol, Url symbolUrl, DataNode value)
        {
            // Only the listed names are built in; any other segment returns null, so Create falls
            // back to the other sources.
            switch (symbolUrl[TypeIndex])
            {
                case "/bool":
                    {
                        return CreateData<Bool>(value);
                    }
                case "/confdata":
                    {
                        return CreateData<ConfData>(value);
                    }
                case "/extjoint":
                    {
                        return CreateData<ExtJoint>(value);
                    }
                case "/jointtarget":
                    {
                        return CreateData<JointTarget>(value);
                    }
                case "/loaddata":
                    {
                        return CreateData<LoadData>(value);
                    }
                case "/num":
                    {
                        return CreateData<Num>(value);
                    }
                case "/orient":
                    {
                        return CreateData<Orient>(value);
                    }
                case "/pos":
                    {
                        return CreateData<Pos>(value);
                    }
                case "/pose":
                    {
                        return CreateData<Pose>(value);
                    }
                case "/robjoint":
                    {
                        return CreateData<RobJoint>(value);
                    }
                case "/robtarget":
                    {
                        return CreateData<RobTarget>(value);
                    }
                case "/string":
                    {
                        return CreateData<String>(value);
                    }
                case "/tooldata":
                    {
                        return CreateData<ToolData>(value);
                    }
                case "/wobjdata":
                    {
                        return CreateData<WobjData>(value);
                    }
                case "/dnum":
                    {
                        return CreateData<Dnum>(value);
                    }
                default:
                    {
                        return null;
                    }
            }
        }

        public IRapidData CreateBuiltIn(RapidSymbol symbol, DataNode value)
        {
            return this.CreateBuiltIn(symbol, symbol.TypeBlockUrl, value);
        }

        public IRapidData Create(RapidSymbol symbol, string value)
        {
            return Create(symbol, ParseValue(value));
        }

        public IRapidData Create(RapidSymbol symbol, DataNode value)
        {
            IRapidData data = this.CreateBuiltIn(symbol, value);
            if (data == null)
            {
                data = this.TryExternalResolve(symbol.TypeBlockUrl.ToString());
                if (data == null)
                {
                    RapidDataType rapidDataType = _rapid.GetDataType(symbol);
                    // An empty type URL skips the type-based Create and leads straight to
                    // UserDefined.
                    if (rapidDataType.TypeBlockUrl.Length != 0)
                    {
                        data = this.Create(rapidDataType, value);
                    }
                    if (data == null)
                    {
                        data = new UserDefined(rapidDataType);
                    }
                }
                // Runs for resolver, type-based and UserDefined results alike, so a Fill failure
                // here reaches the caller.
                data.Fill(value);
            }
            return data;
        }

        /// <summary>
        /// Each string is parsed and created on its own; the first failure throws, and no partial
        /// array is returned.
        /// </summary>
        public IRapidData[] Create(RapidSymbol symbol, string[] values)
        {
            IRapidData[] dataArray = new IRapidData[values.Length];
            for (int i = 0; i < values.Length; i++)
            {
                dataArray[i] = this.Create(symbol, values[i]);
            }
            return dataArray;
        }

        /// <summary>
        /// Handlers get the type name and return a value or null, and TryExternalResolve takes the
        /// first non-null result.
        /// </summary>
        public event RapidDataResolveEventHandler Resolve;

        /// <summary>
        /// Fill is called on the local T before it is returned as IRapidData, so for struct types
        /// the filled copy is the one that gets boxed and returned.
        /// </summary>
        private static IRapidData CreateData<T>(DataNode value) where T : IRapidData, new()
        {
            T data = new T();
            data.Fill(value);
            return data;
        }

        private static DataNode ParseValue(string value)
        {
            DataParser parser = new DataParser(value);
            return parser.Parse();
        }

        private IRapidData TryExternalResolve(string type)
        {
            if (this.Resolve != null)
            {
                // The name passed to handlers starts at the first '/', e.g. "RAPID/mytype" gives
                // "/mytype".
                int startIndex = type.IndexOf('/');
                ResolveEventArgs args = new ResolveEventArgs(type.Substring(startIndex));
                // Handlers are called one at a time rather than through the multicast delegate, so
                // the first non-null result wins, and a handler that throws is traced and skipped
                // instead of stopping the rest.
                Delegate[] invocationList = this.Resolve.GetInvocationList();
                for (int i = 0; i < invocationList.Length; i++)
                {
                    try
                    {
                        RapidDataResolveEventHandler handler = invocationList[i] as RapidDataResolveEventHandler;
                        if (handler != null)
                        {
                            IRapidData data = handler(this, args);
                            if (data != null)
                            {
                                return data;
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        CapiDebug.TraceException(exc, "RapidDataFactory.OnResolve()");
                    }
                }
            }
            return null;
        }
    }
}
