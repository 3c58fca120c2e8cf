using System;

namespace DRAVEVIO.Robotics.RobApi2.Rapid.Symbol
{
    /// <summary>
    /// Representing a symbol in the Rapid program
    /// </summary>
    public class RobSymbol : IComparable
    {
        private string _baseUrl;
        private Parser.Resource _symbolResource;
        private RwsTransport _transport;

        internal RobSymbol(RwsTransport transport, Parser.Resource resource, string baseUrl)
        {
            _transport = transport;
            _symbolResource = resource;
            _baseUrl = baseUrl;
        }

        /// <summary>
        /// Name of symbol
        /// </summary>
        public string Name
        {
            get
            {
                Parser.ResourceProperty property = _symbolResource.GetResourceProperty("name");
                if (property != null)
                {
                    return property.Value;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Type of symbol (constant, variable or persistent)
        /// </summary>
        public string SymbolType
        {
            get
            {
                Parser.ResourceProperty property = _symbolResource.GetResourceProperty("symtyp");
                if (property != null)
                {
                    return property.Value;
                }
                return string.Empty;
            }
        }

        public string Named
        {
            get
            {
                Parser.ResourceProperty property = _symbolResource.GetResourceProperty("named");
                if (property != null)
                {
                    return property.Value;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// What type of value is stored
        /// </summary>
        public string DataType
        {
            get
            {
                Parser.ResourceProperty property = _symbolResource.GetResourceProperty("dattyp");
                if (property != null)
                {
                    return property.Value;
                }
                return string.Empty;
            }
        }

        public string NDim
        {
            get
            {
                Parser.ResourceProperty property = _symbolResource.GetResourceProperty("ndim");
                if (property != null)
                {
                    return property.Value;
                }
                return string.Empty;
            }
        }

        public string Local
        {
            get
            {
                Parser.ResourceProperty property = _symbolResource.GetResourceProperty("local");
                if (property != null)
                {
                    return property.Value;
                }
                return string.Empty;
            }
        }

        public string TypUrl
        {
            get
            {
                Parser.ResourceProperty property = _symbolResource.GetResourceProperty("typurl");
                if (property != null)
                {
                    return property.Value;
                }
                return string.Empty;
            }
        }

        public string SymbUrl
        {
            get
            {
                Parser.ResourceProperty property = _symbolResource.GetResourceProperty("symburl");
                if (property != null)
                {
                    return property.Value;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Reads the same "typurl" field as TypUrl.
        /// </summary>
        public string DataTypeUrl
        {
            get
            {
                Parser.ResourceProperty property = _symbolResource.GetResourceProperty("typurl");
                if (property != null)
                {
                    return property.Value;
                }
                return string.Empty;
            }
        }

        public string HREF
        {
            get
            {
                return _symbolResource.Self.Href;
            }
        }

        public string ClassName
        {
            get
            {
                return _symbolResource.Self.ClassName;
            }
        }

        internal Parser.ResourceProperty GetResourceProperty(string name)
        {
            return _symbolResource.GetResourceProperty(name);
        }

        /// <summary>
        /// Only the three storage kinds are mapped; any other code, or a missing field, gives
        /// NoSymbol.
        /// </summary>
        public RobSymbolType GetRobSymbolType()
        {
            switch (SymbolType)
            {
                case "con":
                    return RobSymbolType.Constant;
                case "var":
                    return RobSymbolType.Variable;
                case "per":
                    return RobSymbolType.Persistent;
                default:
                    return RobSymbolType.NoSymbol;
            }
        }

        /// <summary>
        /// Returns the name, value pair of the symbol
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Prints the name and the type URL, not the value.
            return string.Format("{0}, {1}", Name, DataTypeUrl);
        }

        /// <summary>
        /// Orders by Href using culture-sensitive string comparison; comparing with a non-symbol
        /// throws ArgumentException.
        /// </summary>
        int IComparable.CompareTo(object obj)
        {
            if (obj is RobSymbol)
            {
                return HREF.CompareTo((obj as RobSymbol).HREF);
            }
            throw new ArgumentException("Object is not a " + this.GetType().Name);
        }
    }
}
