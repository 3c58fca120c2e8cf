namespace DRAVEVIO.Robotics.Controllers.Configuration
{
    using System;
    using System.Globalization;

    /// <summary>Represents a type in configuration document</summary>
    public class TypeNode : Collection<InstanceNode>, INode
    {
        string _alias = String.Empty;
        string _text = String.Empty;

        /// <summary>Initializes a new instance of the TypeNode class</summary>
        public TypeNode(string text)
        {
            _text = text;
        }

        /// <summary>Gets or sets the document type alias (shorter name)</summary>
        public string Alias
        {
            get { return _alias; }
            set { _alias = value; }
        }

        /// <summary>Gets or sets the document type</summary>
        public string Text
        {
            get { return _text; }
            set { _text = value; }
        }

        /// <summary>
        /// Indicates whether the type is equal to another type.
        /// </summary>
        /// <param name="type">
        /// Another type to compare to.
        /// </param>
        /// <returns>
        /// true if the objects are equal; otherwise, false.
        /// </returns>
        public bool Equals(TypeNode type)
        {
            bool ret = false;
            // Alias takes part in equality, but ToString shows text and alias only for display.
            if (type._text == _text && type._alias == _alias && type.Count == Count)
            {
                for (int n = 0; n < Count; n++)
                {
                    if (!this[n].Equals(type[n]))
                    {
                        return false;
                    }
                }
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// Converts the type to its equivalent string representation.
        /// </summary>
        /// <returns>A string representing the type.</returns>
        public override string ToString()
        {
            // Uses the same "-text alias" layout as AttributeNode, and with an empty alias the
            // trailing space is trimmed.
            return String.Format(CultureInfo.CurrentCulture, "-{0} {1}", _text, _alias).Trim();
        }
    }
} // namespace DRAVEVIO.Robotics.Controllers.Configuration
