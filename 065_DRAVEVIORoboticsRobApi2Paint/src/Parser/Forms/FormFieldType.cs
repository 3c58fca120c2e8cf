/*
 * Kinds of form input field, numbered from 0 in the order listed.
 */
namespace DRAVEVIO.Robotics.RobApi2.Paint.Parser.Forms
{
    public enum FormFieldType
    {
        TEXT = 0,
        SELECT = 1,
        BUTTON = 2,
        SUBMIT = 3,
        PASSWORD = 4,
        FILE = 5,
        HIDDEN = 6,
        RADIO = 7,
        CHECKBOX = 8
    };
}
