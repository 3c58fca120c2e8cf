/*
 * Dialog that asks for a whole number: keystrokes that are not numeric characters are blocked, and
 * OK closes it with a true result only when the text parses as an int. The parsed value is then
 * read through NewValue.
 */
using System.Windows;

namespace CcControl
{
    /// <summary>
    /// Interaction logic for SetValueWindow.xaml
    /// </summary>
    public partial class SetValueWindow : Window
    {
        /// <summary>
        /// Stays -1 until OK succeeds, so -1 means no value was accepted.
        /// </summary>
        private int _newValue = -1;

        public SetValueWindow()
        {
            InitializeComponent();
        }

        public int NewValue { get { return _newValue; } }

        private void OkClick(object sender, RoutedEventArgs e)
        {
            int value;
            if (!int.TryParse(txtNumber.Text, out value))
            {
                // Text that does not parse, such as an empty box or a number too large for int,
                // leaves the dialog open.
                return;
            }
            _newValue = value;
            this.DialogResult = true;
        }

        private void TextBox_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            e.Handled = !AreAllValidNumericChars(e.Text);
            base.OnPreviewTextInput(e);
        }

        private bool AreAllValidNumericChars(string str)
        {
            foreach (char c in str)
            {
                if (!System.Char.IsNumber(c))
                    return false;
            }

            return true;
        }
    }
}
