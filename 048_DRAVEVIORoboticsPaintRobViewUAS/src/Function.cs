using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.UAS;

namespace DRAVEVIO.Robotics.Paint.RobView.UAS
{
    /// <summary>
    /// Class that identifies a single function within the UAS matrix.
    /// Identification is performed by a product name and a function name.
    /// </summary>
    public class Function
    {
        #region private data

        private string m_strName;
        private string m_strDescription;
        private Product mProduct;
        private FunctionType m_FunctionType;

        #endregion

        #region readonly public properties

        // This property is readonly.
        /// <summary>
        /// Gets the <see cref="FunctionType"/> value.
        /// </summary>
        public FunctionType FunctionType
        {
            get { return m_FunctionType; }
        }


        /// <summary>
        /// Gets the <see cref="Name"/> value.
        /// </summary>
        public string Name
        {
            get { return m_strName; }
        }

        /// <summary>
        /// Gets the <see cref="Description"/> value.
        /// </summary>
        public string Description
        {
            get { return m_strDescription; }
        }

        /// <summary>
        /// Gets the <see cref="FullName"/> consisting of the
        /// Product name\ Name.
        /// </summary>
        public string FullName
        {
            get
            {
                // Throws if the function was built with a null product, because the product name
                // is read with no check.
                return mProduct.Name + @"\" + m_strName;
            }
        }

        /// <summary>
        /// Gets the <see cref="Product"/> object.
        /// </summary>
        public Product Product
        {
            get
            {
                return mProduct;
            }
        }

        #endregion


        /// <summary>
        /// Constructor for Function
        /// </summary>
        /// <param name="Product">Product that this Function belongs to</param>
        /// <param name="FunctionName">Function Name</param>
        /// <param name="Description">Function description</param>
        /// <param name="functionType">Function type</param>
        public Function(Product Product, string FunctionName, string Description, FunctionType functionType)
        {
            // The owning product is kept by reference and is never changed, so renaming or
            // removing the product elsewhere does not update it.
            mProduct = Product;
            m_strName = FunctionName;
            m_strDescription = Description;
            m_FunctionType = functionType;
        }
    }
}
