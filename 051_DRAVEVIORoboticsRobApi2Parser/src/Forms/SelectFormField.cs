/*
 * A select-list form field that keeps its options in the order they were added. Choosing a value
 * first checks it against the option values, then marks each option whose value equals it as
 * selected and clears every other one. Reading the selection returns the value of the first
 * selected option, or null when none is selected.
 */
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.RobApi2.Parser.Forms
{
    public class SelectFormField : FormField
    {
        /// <summary>
        /// Private, so options reach this field only through AddOption.
        /// </summary>
        private List<Option> _options = new List<Option>();
        public bool Multiple { get; set; }

        public SelectFormField(string name) : base(name)
        {
            FieldType = FormFieldType.SELECT;
        }

        public void AddOption(Option option)
        {
            _options.Add(option);
        }

        public List<string> GetAvailableOptions()
        {
            var ol = new List<string>();
            foreach (var option in _options)
            {
                ol.Add(option.Value);
            }

            return ol;
        }

        public void SetSelectedOption(string value)
        {
            // Rejects a value that is not offered, such as 'c' when the options are 'a' and 'b',
            // before any flag changes. A rejected call therefore leaves the previous selection
            // intact.
            if (!GetAvailableOptions().Contains(value))
            {
                throw new InvalidOptionException(value + " not allowed");
            }

            foreach (var option in _options)
            {
                if (option.Value.Equals(value))
                {
                    option.SetSelected(true);
                }
                else
                {
                    option.SetSelected(false);
                }
            }
        }

        public string GetSelectedOption()
        {
            foreach (var option in _options)
            {
                if (option.IsSelected())
                {
                    return option.Value;
                }
            }

            return null;
        }
    }
}
