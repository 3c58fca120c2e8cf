/*
 * Kinds of form field; the state parser drops SUBMIT and BUTTON fields.
 */
namespace DRAVEVIO.Robotics.RobApi2.Parser.Forms
{
    public enum FormFieldType
    {
        TEXT,
        SELECT,
        BUTTON,
        SUBMIT,
        PASSWORD,
        FILE,
        HIDDEN,
        RADIO,
        CHECKBOX
    }
}
