using System;
using System.Collections;
using DRAVEVIO.Robotics.Controllers.Internal;


#region RapidData Interfaces 

namespace DRAVEVIO.Robotics.Controllers.RapidDomain
{
    /// <summary>
    /// IRapidData
    /// </summary>
    public interface IRapidData
    {
        /// <summary>
        /// Redeclared so every IRapidData implementer must provide its own string form, which
        /// FillFromString and Fill(string) read back.
        /// </summary>
        string ToString();

        void FillFromString(string newValue);

        /// <summary>
        /// Fills the value from a structured node tree, the inverse of ToStructure.
        /// </summary>
        void Fill(DataNode root);

        void Fill(string value);

        DataNode ToStructure();
    }


 
}


#endregion RapidData Interfaces

#region Misc interfaces

namespace DRAVEVIO.Robotics.Controllers.RapidDomain {


    /// <summary>
    /// Visitor for IRapidData Datanode enumeration.
    /// </summary>
    public interface IDataNodeVisitor
    {
        /// <summary>
        /// Called for each node in the enumeration.
        /// </summary>
        void OnNode(DataNode node);
    }
}


#endregion Misc interfaces #

#region Interal Interface

namespace DRAVEVIO.Robotics.Controllers.RapidDomain {

    /// <summary>
    /// In-Process base interface for RAPID array wrappers.
    /// </summary>
    internal interface IRapidArray : IDisposable, IEnumerable
    {
        /// <summary>
        /// One-dimensional access; use only when Rank is 1.
        /// </summary>
        IRapidData this[int index]
        {
            get; set;
        }

        /// <summary>
        /// Two-dimensional access with the outer index first (y, x).
        /// </summary>
        IRapidData this[int y, int x]
        {
            get; set;
        }

        /// <summary>
        /// Three-dimensional access, outer to inner as z, y, x.
        /// </summary>
        IRapidData this[int z, int y, int x]
        {
            get; set;
        }

        /// <summary>
        /// Total element count across all dimensions; a 2 by 3 array gives 6.
        /// </summary>
        int Length
        {
            get;
        }

        int Rank
        {
            get;
        }

        /// <summary>
        /// The element count of one dimension; dimension must be less than Rank.
        /// </summary>
        int GetLength(int dimension);

        /// <summary>
        /// Replaces the array contents with the values read from the string.
        /// </summary>
        void Parse(string value);

        string ToString();
    }
}

#endregion Interal Interface #


#region RapidSymbol interfaces

namespace DRAVEVIO.Robotics.Controllers.RapidDomain
{
    /// <summary>
    /// Common interface for queries through rallocated symbols in RAPID. 
    /// </summary>
    public interface IRapidSymbol
    {
        /// <summary>
        /// Gets the name of the current IRAPIDSymbol.
        /// </summary>
        string Name { get; }
        /// <summary>
        /// Gets the symboltype of the current IRAPIDSymbol.
        /// </summary>
        SymbolTypes Type { get; }

        /// <summary>
        /// Recursive search for RAPID symbol through modules, tasks and system.
        /// </summary>
        /// <param name="searchProperties">
        ///member of enumeration RapidSymbolSearchProperties; i.e Visible or Local.
        /// </param>
        /// <param name="dataType">
        /// A data type.
        /// </param>
        /// <param name="searchExpression">
        /// A search expression.
        /// </param>
        /// <returns>
        /// An array of found RAPID symbols.
        /// </returns>
        RapidSymbol[] SearchRapidSymbol(RapidSymbolSearchProperties searchProperties, string dataType, string searchExpression);
    }
}


#endregion RapidSymbol interfaces
