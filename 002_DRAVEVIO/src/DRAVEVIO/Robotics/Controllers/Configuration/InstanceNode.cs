namespace DRAVEVIO.Robotics.Controllers.Configuration
{
    using System;

    /// <summary>Represents an instance in configuration document</summary>
    public class InstanceNode : Collection<AttributeNode>, INode
    {
        /// <summary>Initializes a new instance of the InstanceNode class</summary>
        public InstanceNode() : this(String.Empty)
        { }

        /// <summary>
        /// Initializes a new instance of the InstanceNode class with given text.
        /// </summary>
        /// <param name="text">Instance text</param>
        public InstanceNode(string text)
        {
            // Adds a "Name" attribute only for non-empty text, so the parameterless constructor
            // leaves the instance with no attributes.
            if (text.Length > 0)
            {
                Text = text;
            }
        }

        /// <summary>Gets name of the instance</summary>
        /// <remarks>
        /// Both set and get checks for an attribute that is ordered Name, name or NAME (in that order)
        /// </remarks>
        public string Text
        {
            get
            {
                AttributeNode attribute = FindNameNode();
                // An instance with no name attribute reports empty text, and Collection then does
                // not index it.
                return attribute != null ? attribute.Value : String.Empty;
            }
            set
            {
                AttributeNode attribute = FindNameNode();
                if (attribute == null)
                {
                    Add(new AttributeNode("Name", value)); // Add new name node
                }
                else
                {
                    attribute.Value = value; // Set new name on existing node
                }
            }
        }


        /// <summary>
        /// Indicates whether the instance is equal to another instance.
        /// </summary>
        /// <param name="instance">
        /// Another instance to compare to.
        /// </param>
        /// <returns>
        /// true if the objects are equal; otherwise, false.
        /// </returns>
        public bool Equals(InstanceNode instance)
        {
            bool ret = false;
            if (instance.Text == Text && instance.Count == Count)
            {
                for (int n = 0; n < Count; n++)
                {
                    if (!this[n].Equals(instance[n]))
                    {
                        return false;
                    }
                }
                ret = true;
            }
            return ret;
        }


        AttributeNode FindNameNode()
        {
            // The lookup goes through the text index, so only exact-case "Name", "name" or "NAME"
            // is found, and it is tried in that order.
            return this["Name"] ?? this["name"] ?? this["NAME"];
        }

        /// <summary>
        /// Converts the instance to its equivalent string representation.
        /// </summary>
        /// <returns>A string representing the instance.</returns>
        public override string ToString()
        {
            return Text;
        }
    }
} // namespace DRAVEVIO.Robotics.Controllers.Configuration
