/*
 * Checks, as the user types, that the robtarget name parts entered in this control form a valid
 * name. It shows the message of the first rule that fails in an error grid, or hides the grid when
 * every rule passes. Key-up in a text box and focus on the control both rerun the same validation.
 * Translate fills the labels with localized text and falls back to English defaults.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using Rsx = DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization.Translation;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor
{

    /// <summary>
    /// Interaction logic for RobtargetNameFormatView.xaml
    /// </summary>
    public partial class RobtargetNameFormatView : UserControl
    {
        public RobtargetNameFormatView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Translates all texts.
        /// </summary>
        public void Translate()
        {
            lblRobtargetNameFormatParPrefix1.Content = Rsx.GetString("lblRobtargetNameFormatParPrefix1.Content", "Prefix 1");
            lblRobtargetNameFormatParPrefix2.Content = Rsx.GetString("lblRobtargetNameFormatParPrefix2.Content", "Prefix 2");
            lblRobtargetNameFormatParPostfix.Content = Rsx.GetString("lblRobtargetNameFormatParPostfix.Content", "Postfix");
            lblRobtargetNameFormatParRoutine.Content = Rsx.GetString("lblRobtargetNameFormatParRoutine.Content", "&lt;Routine&gt;");
            lblRobtargetNameFormatParNumber.Content = Rsx.GetString("lblRobtargetNameFormatParNumber.Content", "&lt;Number&gt;");

            lblRobtargetNameFormatParSample.Content = Rsx.GetString("lblRobtargetNameFormatParSample.Content", "Sample:");
            tbRobtargetNameFormatParMyRoutine.Text = Rsx.GetString("tbRobtargetNameFormatParMyRoutine.Text", "MyRoutine");
        }

        #region Methods

        /// <summary>
        /// Validates the robtarget name.
        /// </summary>
        private void ValidateRobtargetName()
        {
            //Prefix must have an entry, RAPID routine name may be empty, Prefix2 and Postfix may be empty. 
            if (string.IsNullOrWhiteSpace(tbxPrefix1.Text))
            {
                // The emptiness check has to run before the first-letter check, which reads
                // Text[0] and would throw on an empty string; a prefix of only whitespace, such as
                // two spaces, also stops here.
                lblErrorText.Content = Rsx.GetString("NoPrefix1", "Prefix 1 can not be empty!");
                gridError.Visibility = Visibility.Visible;
                return;
            }

            //First character must be letter.
            if (!Char.IsLetter(tbxPrefix1.Text[0]))
            {
                lblErrorText.Content = Rsx.GetString("LetterFirst", "First character is not a letter!");
                gridError.Visibility = Visibility.Visible;
                return;
            }

            //All characters must either be letter, digit or _. Nbsp may not be allowed.
            string s = tbxPrefix1.Text + tbxPrefix2.Text + tbxPostfix.Text;
            // The three parts are checked as one string, so a fault in any of them gives the same
            // message; for example Prefix1 p, Prefix2 1 and Postfix a b join to p1a b, and the
            // space fails. Letters, digits, underscores and control characters pass.
            for (int i = 0; i < s.Length; i++)
            {
                var c = s[i];
                if (!(Char.IsLetterOrDigit(c) || Char.IsControl(c) || c == '_'))
                {
                    lblErrorText.Content = Rsx.GetString("InvalidName", "Invalid name!");
                    gridError.Visibility = Visibility.Visible;
                    return;
                }
            }

            // Reached only when no rule failed, so the error grid is hidden and the message is
            // cleared.
            gridError.Visibility = Visibility.Collapsed;
            lblErrorText.Content = "";
        }
        #endregion

        #region EventHandling

        private void TextBox_OnKeyUp(object sender, KeyEventArgs e)
        {
            ValidateRobtargetName();
        }

        private void RobtargetNameFormatView_OnGotFocus(object sender, RoutedEventArgs e)
        {
            ValidateRobtargetName();
        }

        #endregion
    }
}
