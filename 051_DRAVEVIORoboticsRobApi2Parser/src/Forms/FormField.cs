using System;

namespace DRAVEVIO.Robotics.RobApi2.Parser.Forms
{
    /// <summary>
    /// Abstract super class for form fields, such as input, 
    /// select, and option.
    /// </summary>
    public abstract class FormField
    {
        /// <summary>
        /// Subclasses set this. Checkbox fields fix it in their constructor.
        /// </summary>
        public FormFieldType FieldType { get; set; }
        public String ClassName { get; set; }
        public String Name { get; set; }

        protected FormField(String name)
        {
            Name = name;
        }
    }
}
