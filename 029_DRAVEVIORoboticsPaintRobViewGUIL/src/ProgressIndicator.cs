using System.Windows;
using System.Windows.Controls;

namespace DRAVEVIO.Robotics.Paint.RobView.GUILibrary
{
    /// <summary>
    /// The percentage bar of the LoadingScreen: a progress bar with the percentage written on it.
    /// </summary>
    public class ProgressIndicator : UserControl
    {
        private readonly ProgressBar _bar = new ProgressBar { Minimum = 0, Maximum = 100, Height = 14 };
        private readonly TextBlock _text = new TextBlock { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };

        public ProgressIndicator()
        {
            Grid grid = new Grid();
            grid.Children.Add(_bar);
            grid.Children.Add(_text);
            Content = grid;
            Visibility = Visibility.Hidden;
        }

        public void UpdateProgress(int percent)
        {
            int value = percent < 0 ? 0 : (percent > 100 ? 100 : percent);
            _bar.Value = value;
            _text.Text = value + " %";
        }

        public void ResetProgress()
        {
            _bar.Value = 0;
            _text.Text = "";
        }
    }
}
