using System.Collections.Generic;

namespace DRAVEVIO.Robotics.Paint.RobView.UAS
{
    /// <summary>
    /// List of Products sorted by name
    /// </summary>
    public class ProductList : List<Product>
    {
        /// <summary>
        /// Default Constructor for ProductList
        /// </summary>
        public ProductList() : base()
        { }

        /// <summary>
        /// This function searches the list of Products for a Product
        /// with the specified name.
        /// </summary>
        /// <param name="ProductName">Name of Product to find.</param>
        /// <returns>Product object or null if no object exists.</returns>
        public Product FindProductByName(string ProductName)
        {
            // Linear, first-match, case-sensitive search that returns null when no product has the
            // name.
            foreach (Product p in this)
            {
                if (p.Name == ProductName) { return p; }
            }
            return null;
        }
    }
}
