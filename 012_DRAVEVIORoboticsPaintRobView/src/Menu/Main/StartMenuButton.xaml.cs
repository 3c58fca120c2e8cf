/*
 * A WPF user control that acts as the start menu button. It shows a drop shadow while the mouse is
 * over it and opens the start menu through the main form on a left click. Its label can be set
 * from any thread, because calls from other threads are moved onto the control's dispatcher.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Effects;

namespace DRAVEVIO.Robotics.Paint.RobView.Menu.Main
{
    public partial class StartMenuButton : UserControl
    {

        #region delegates
        private delegate void ShowMenuDelegate(bool show); 

        private delegate void InvokeMethodDelegate(string text);
        #endregion

        #region fields

        DropShadowEffect _dropShadowEffect;

        #endregion

        #region construction

        public StartMenuButton()
        {
            InitializeComponent();
            // The shadow effect is created once here and reused on every mouse enter, so it is not
            // rebuilt on each hover.
            _dropShadowEffect = MainForm.CreateMouseOverItemEffect();
        }

        public void SetButtonText(string text)
        {
            // When called off the UI thread, the method queues itself with the same text on the
            // dispatcher and returns at once, so the label changes later.
            if (!this.startMenuButton.Dispatcher.CheckAccess())
            {
                this.startMenuButton.Dispatcher.BeginInvoke(new InvokeMethodDelegate(SetButtonText), text);
                return;
            }

            tbStart.Text = text;
        }
        #endregion

        #region events

        #region EventsMouse

        private void startMenuButton_MouseEnter(object sender, MouseEventArgs e)
        {
            startMenuButton.Effect = _dropShadowEffect;
        }

        private void startMenuButton_MouseLeave(object sender, MouseEventArgs e)
        {
            startMenuButton.Effect = null;
        }

        private void startMenuButtonBorder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            MainForm.theApp.ShowStartMenu(true);
        }

        #endregion

        #endregion
    }
}
