namespace Internal
{
    /// <summary>
    /// Structur to describe attribute of a configruation instance.
    /// </summary>
    public struct CfgAttributeInfo
    {
        /// <summary>
        /// Mandatory or not.
        /// </summary>
        public bool Mandatory;

        /// <summary>
        /// SIze of the attribute value.
        /// </summary>
        public int Size;

        /// <summary>
        /// Initial value of the attribute.
        /// </summary>
        public object Initial;

        /// <summary>
        /// Maximum value of the attribute.
        /// </summary>
        public object Max;

        /// <summary>
        /// Minimum value of the attribute.
        /// </summary>
        public object Min;

        /// <summary>
        /// Unit of the attribute.
        /// </summary>
        public object Unit;
    }
}
