/*
 * One choice of a select field: a value plus a selection flag that starts false unless the
 * constructor is told otherwise and can be changed later.
 */
namespace DRAVEVIO.Robotics.RobApi2.Parser.Forms
{
    public class Option
    {
        public string Value { get; set; }
        /// <summary>
        /// SelectFormField.SetSelectedOption uses SetSelected to mark one option and clear the
        /// rest.
        /// </summary>
        private bool _selected;

        public Option(string value)
        {
            Value = value;
            _selected = false;
        }

        public Option(string value, bool selected)
        {
            Value = value;
            _selected = selected;
        }

        public bool IsSelected()
        {
            return _selected;
        }

        public void SetSelected(bool selected)
        {
            _selected = selected;
        }
    }
}
