using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Controllers.RapidDomain;

namespace Internal
{
    /// <summary>
    /// Defines a struct holding information about a rapid symbol.
    /// </summary>
    public struct RapidSymbolData
    {
        /// <summary>
        /// The name of the symbol.
        /// </summary>
        public string Name;

        /// <summary>
        /// The type of the symbol.
        /// </summary>
        public SymbolTypes Type;
        
        /// <summary>
        /// The URL for the type of the symbol.
        /// </summary>
        public BlockUrl TypeUrl;
        
        /// <summary>
        /// The URL of the symbol.
        /// </summary>
        public Url Url;
        
        /// <summary>
        /// A list of dimmensions.
        /// </summary>
        public int[] Dim;
        
        /// <summary>
        /// The URL of the aliased type.
        /// </summary>
        public BlockUrl AliasedTypeUrl;

        /// <summary>
        /// The symbol properties.
        /// </summary>
        public SymbolProperties SymbolProperties;
    }
}
