using System;

namespace DRAVEVIO.Robotics.RobApi2.Parser.Forms
{
    /// <summary>
    /// Form field for checkbox, input type="checkbox".
    /// </summary>
    public class CheckboxFormField : FormField
    {
        public String Value { get; set; }

        public Boolean Checked { get; set; }

        public CheckboxFormField(String name) : base(name)
        {
            // Fixes the type at construction, so the parser does not set it for checkboxes.
            FieldType = FormFieldType.CHECKBOX;
        }
    }
}
