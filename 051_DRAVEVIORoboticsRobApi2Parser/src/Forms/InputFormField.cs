/*
 * A form field that holds a string value. Its type is TEXT unless the second constructor is given
 * a different type.
 */
namespace DRAVEVIO.Robotics.RobApi2.Parser.Forms
{
    public class InputFormField : FormField
    {
        public string Value { get; set; }

        public InputFormField(string name) : base(name)
        {
            FieldType = FormFieldType.TEXT;
        }

        public InputFormField(string name, FormFieldType type) : base(name)
        {
            FieldType = type;
        }
    }
}
