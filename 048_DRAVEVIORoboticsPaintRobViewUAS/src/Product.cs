using System.Collections.Generic;
using System.Linq;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.UAS;

namespace DRAVEVIO.Robotics.Paint.RobView.UAS
{
    /// <summary>
    /// Class that identifies a single Product within the UAS.
    /// Handles and maintains a list of WareFunction classes.
    /// </summary>
    public class Product
    {
        #region private data

        private string m_strName;
        private string m_strDescription;
        /// <summary>
        /// Created with the product, so Functions is never null.
        /// </summary>
        private FunctionList mFunctionList = new FunctionList();

        #endregion
        #region public properties
        /// <summary>
        /// Readonly property for name
        /// </summary>
        public string Name
        {
            get
            {
                return m_strName;
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="Description"/>.
        /// </summary>
        public string Description
        {
            get
            {
                return m_strDescription;
            }
            set
            {
                m_strDescription = value;
            }
        }

        /// <summary>
        /// Gets the <see cref="Functions"/> property which represents the 
        /// list of functions in this Product.
        /// </summary>
        public FunctionList Functions
        {
            get
            {
                return mFunctionList;
            }
        }
        #endregion

        /// <summary>
        /// Default Constructor for Product
        /// </summary>
        /// <param name="ProductName"></param>
        /// <param name="Description"></param>
        public Product(string ProductName, string Description)
        {
            m_strName = ProductName;
            m_strDescription = Description;
        }

        /// <summary>
        /// Adds a WareFunction to this Product.
        /// </summary>
        /// <param name="FunctionName">Function name.</param>
        /// <param name="Description">FunctionDescription.</param>
        /// <param name="functionType">Function type.</param>
        /// <returns>Function object.</returns>
        public Function AddFunction(string FunctionName, string Description, FunctionType functionType)
        {
            // Adding an existing name returns the existing Function unchanged, and the new
            // description and type are ignored.
            Function f = mFunctionList.FindFunctionByName(FunctionName);
            if (f != null) { return f; }
            // The new function is tied to this product, so its FullName starts with this product's
            // name.
            f = new Function(this, FunctionName, Description, functionType);
            mFunctionList.Add(f);
            return f;
        }

        /// <summary>
        /// Removes the function from the list of functions managed by this Product.
        /// </summary>
        /// <param name="Function">Function object to remove.</param>
        public void RemoveFunction(Function Function)
        {
            if (Function == null) { return; }
            // Removes only this product's list entry, and access entries that still reference the
            // function are left as they are.
            mFunctionList.Remove(Function);
        }

        /// <summary>
        /// Finds a Function by name in this List.
        /// </summary>
        /// <param name="FunctionName">FunctionName to find.</param>
        /// <returns>Function object or null.</returns>
        public Function FindFunctionByName(string FunctionName)
        {
            // Delegates to the list search, with the same first-match, case-sensitive rules.
            return mFunctionList.FindFunctionByName(FunctionName);
        }
    }
}
