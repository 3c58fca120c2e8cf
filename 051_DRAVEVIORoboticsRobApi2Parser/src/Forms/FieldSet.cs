using System;

namespace DRAVEVIO.Robotics.RobApi2.Parser.Forms
{
    /// <summary>
    /// Class that represents a fieldset form element.
    /// </summary>
    public class FieldSet : FormFieldCollection
    {

        public String Name { get; set; }

        /// <summary>
        /// The name may be null. Form.AddFieldSet ignores fieldsets without a name.
        /// </summary>
        public FieldSet(String name)
        {
            Name = name;
        }

    }
}
