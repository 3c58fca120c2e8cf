/*
 * Asks for a new routine name and enables OK only while the name passes validation against the
 * list of existing names. Every text change runs the checks again, and those checks also set the
 * error image and its tooltip. OK runs them once more before closing with true.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Util;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor
{
    public partial class RoutineNameDialog : Window
    {
        private List<string> _routineNames;

        public RoutineNameDialog(List<string> routineNames)
        {
            this.InitializeComponent();
            // The handler is attached after InitializeComponent, and the list is stored before the
            // first check because the uniqueness test reads _routineNames.
            this.tbRoutineName.TextChanged += new TextChangedEventHandler(this.tbRoutineName_TextChanged);
            _routineNames = routineNames;
            this.SetEnableOKButton();

        }

        public string RoutineName
        {
            get { return tbRoutineName.Text; }
        }

        public void Translate()
        {
            BindableBase.BeginInvoke(() =>
            {
                this.Title = Translation.GetString("wRoutineNameCaption", "Routine Name");
                this.lbNewRoutineName.Content = Translation.GetString("lbNewRoutineName", "New routine name");
                this.btnOK.Content = Translation.GetString("btnOK");
                this.btnCancel.Content = Translation.GetString("btnCancel");
            });
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if (this.IsValidRoutineName() == true)
            {
                this.DialogResult = true;
            }
        }

        private void SetEnableOKButton()
        {
            if (this.IsValidRoutineName() == true)
            {
                this.btnOK.IsEnabled = true;
            }
            else
            {
                this.btnOK.IsEnabled = false;
            }
        }

        private void tbRoutineName_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.SetEnableOKButton();
        }

        private bool IsValidRoutineName()
        {
            // The image is hidden first so that a name passing every check clears a message left
            // by an earlier keystroke; the checks stop at the first failure, so only one reason is
            // shown.
            this.imageError.Visibility = Visibility.Hidden;

            if (string.IsNullOrWhiteSpace(this.tbRoutineName.Text) == true)
            {
                this.imageError.ToolTip = Translation.GetString("NoName", "No name is given!");
                this.imageError.Visibility = Visibility.Visible;
                return false;
            }

            // char.IsLetter accepts any Unicode letter, so a name starting with ä passes while
            // 1Path or _path fails.
            if (char.IsLetter(this.tbRoutineName.Text[0]) == false)
            {
                this.imageError.ToolTip = Translation.GetString("LetterFirst", "First character is not a letter!");
                this.imageError.Visibility = Visibility.Visible;
                return false;
            }

            foreach (char ch in this.tbRoutineName.Text)
            {
                // Letters, digits, underscores and control characters pass; a space or a hyphen,
                // as in my-path, fails.
                if (char.IsLetterOrDigit(ch) == false && char.IsControl(ch) == false && ch != '_')
                {
                    this.imageError.ToolTip = Translation.GetString("InvalidName", "Invalid name!");
                    this.imageError.Visibility = Visibility.Visible;
                    return false;
                }
            }

            if (this.CheckUniqueRoutineName(tbRoutineName.Text) == false)
            {
                this.imageError.ToolTip = Translation.GetString("NameAlready", "Name is already in use!");
                this.imageError.Visibility = Visibility.Visible;
                return false;
            }

            return true;
        }

        private bool CheckUniqueRoutineName(string name)
        {
            bool returnvalue = true;

            foreach (string routineName in _routineNames)
            {
                // The comparison is ordinal and case sensitive, so Main is accepted when the list
                // holds main; the loop goes through the full list even after a match.
                if (routineName == name)
                {
                    returnvalue = false;
                }
            }
            return returnvalue;
        }
    }
}
