/*
 * A radio-button form field with a value and a checked flag. The constructor sets its type to
 * RADIO.
 */
namespace DRAVEVIO.Robotics.RobApi2.Parser.Forms
{
    public class RadioFormField : FormField
    {
        public string Value { get; set; }
        public bool Checked { get; set; }

        public RadioFormField(string name) : base(name)
        {
            FieldType = FormFieldType.RADIO;
        }
    }
}
