namespace DRAVEVIO.Robotics.Controllers.Configuration
{
    using System;
    using System.Globalization;

    /// <summary>Represents an attribute in configuration document</summary>
    public class AttributeNode : INode
    {
        string _text = String.Empty;
        string _value = String.Empty;

        /// <summary>Initializes a new instance of the AttributeNode class</summary>
        public AttributeNode(string text, string value)
        {
            _text = text;
            _value = value;
        }

        /// <summary>Gets or sets the attribute text</summary>
        public string Text
        {
            get { return _text; }
            set { _text = value; }
        }

        /// <summary>Gets or sets the attribute value</summary>
        public string Value
        {
            get { return _value; }
            set { _value = value; }
        }

        /// <summary>
        /// Indicates whether the attribute is equal to another attribute.
        /// </summary>
        /// <param name="attribute">
        /// Another attribute to compare to.
        /// </param>
        /// <returns>
        /// true if the objects are equal; otherwise, false.
        /// </returns>
        public bool Equals(AttributeNode attribute)
        {
            // Compares text and value with ordinal string equality; a null argument throws
            // NullReferenceException rather than returning false.
            return attribute._text == _text && attribute._value == _value;
        }

        /// <summary>
        /// Converts the attribute to its equivalent string representation.
        /// </summary>
        /// <returns>A string representing the attribute.</returns>
        public override string ToString()
        {
            // Trim drops the trailing space when the value is empty, so an attribute named X with
            // no value prints as "-X".
            return String.Format(CultureInfo.CurrentCulture, "-{0} {1}", _text, _value).Trim();
        }
    }
} // namespace DRAVEVIO.Robotics.Controllers.Configuration
