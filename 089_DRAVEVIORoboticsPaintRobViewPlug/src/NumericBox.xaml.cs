/*
 * Integer spin box: the text box accepts only an optional minus sign followed by digits, typed
 * values are clamped to Minimum..Maximum, and the Up/Down keys and the two buttons step by one and
 * wrap to the opposite bound. The Value dependency property and the text are kept in step from
 * both sides: setting Value rewrites the text, and a text change parses the text back into Value
 * and raises ValueChanged. SkipZero makes stepping jump over 0.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Media;
using System.Windows.Input;
using System.Text.RegularExpressions;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ProductionControl
{
    /// <summary>
    /// Interaction logic for NumericBox.xaml
    /// </summary>
    public partial class NumericBox : UserControl
    {
        /// <summary>
        /// Default bounds are the full Int32 range, Int32.MinValue..Int32.MaxValue.
        /// </summary>
        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register("Maximum", typeof(int),
                typeof(NumericBox), new UIPropertyMetadata(Int32.MaxValue));
        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register("Minimum", typeof(int),
                typeof(NumericBox), new UIPropertyMetadata(Int32.MinValue));
        /// <summary>
        /// Defaults to 0; OnValuePropertyChanged copies every new value into the text, including
        /// values set through bindings that bypass the CLR setter.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(int),
                typeof(NumericBox), 
                new PropertyMetadata(0, OnValuePropertyChanged));

        private Regex _numMatch;
       
        public NumericBox()
        {
            InitializeComponent();
            // Limits typed text to 10 characters, the digit count of Int32.MaxValue; a leading
            // minus sign counts toward that limit.
            numericValue.MaxLength = Int32.MaxValue.ToString().Length;
            // Whole-string match: an optional leading minus and one or more digits, so "", "-" and
            // "1.5" all fail.
            _numMatch = new Regex("^-?\\d+$");
        }

        /// <summary>
        /// Plain property rather than a dependency property, so it cannot be the target of a
        /// binding.
        /// </summary>
        private bool _skipZero;
        public bool SkipZero
        {
            get
            {
                return _skipZero;
            }
            set
            {
                _skipZero = value;
            }
        }

        public int Maximum
        {
            get { return (int)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public int Minimum
        {
            get { return (int)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public int Value
        {
            get { return (int)GetValue(ValueProperty); }
            // Writes the text first and then the dependency property, whose change callback writes
            // the same text again.
            set
            {
                numericValue.Text = value.ToString();
                SetValue(ValueProperty, value);
            }
        }

        private static void OnValuePropertyChanged(DependencyObject target,
            DependencyPropertyChangedEventArgs e)
        {
            NumericBox n = target as NumericBox;
            n.numericValue.Text = e.NewValue.ToString();
        }

        public event RoutedEventHandler ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }
        static readonly RoutedEvent ValueChangedEvent =
            EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble,
                typeof(RoutedEventHandler), typeof(NumericBox));

        public event RoutedEventHandler IncreaseClicked
        {
            add { AddHandler(IncreaseClickedEvent, value); }
            remove { RemoveHandler(IncreaseClickedEvent, value); }
        }
        static readonly RoutedEvent IncreaseClickedEvent =
            EventManager.RegisterRoutedEvent("IncreaseClicked", RoutingStrategy.Bubble,
                typeof(RoutedEventHandler), typeof(NumericBox));

        public event RoutedEventHandler DecreaseClicked
        {
            add { AddHandler(DecreaseClickedEvent, value); }
            remove { RemoveHandler(DecreaseClickedEvent, value); }
        }
        static readonly RoutedEvent DecreaseClickedEvent =
            EventManager.RegisterRoutedEvent("DecreaseClicked", RoutingStrategy.Bubble,
                typeof(RoutedEventHandler), typeof(NumericBox));

        /// <summary>
        /// decrease the Value of the numeric box by 1, factoring in skipZero
        /// </summary>
        private void DecreaseValue()
        {
            // With SkipZero on, 1 steps to 0 and then on to -1; IncreaseValue mirrors this,
            // stepping -1 to 1.
            Value -= 1;
            if (Value == 0 && SkipZero)
            {
                Value -= 1;
            }
        }

        /// <summary>
        /// increase the value of the numeric box by 1, factoring in skipZero
        /// </summary>
        private void IncreaseValue()
        {
            Value += 1;
            if (Value == 0 && SkipZero)
            {
                Value += 1;
            }
        }

        /// <summary>
        /// Tests the text as it would read after inserting the typed characters at the caret and
        /// swallows the input if it fails; for example, typing "-" between the digits of "12" gives
        /// "1-2" and is rejected.
        /// </summary>
        private void numericValue_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            TextBox textBox = (TextBox)sender;
            String toCheck = textBox.Text.Insert(textBox.CaretIndex, e.Text);
            e.Handled = !_numMatch.IsMatch(toCheck);
        }
        /// <summary>
        /// Text that fails the pattern, for example an empty box after deleting, is first reset;
        /// then it is parsed, clamped and reported through ValueChanged. A value beyond the Int32
        /// range, such as "9999999999", makes the conversion throw, and the exception is only
        /// logged.
        /// </summary>
        private void numericValue_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // _numMatch is still null while InitializeComponent runs, because the constructor
                // creates it afterwards, so text changes during that time are ignored.
                if (_numMatch != null)
                {
                    TextBox textBox = (TextBox)sender;
                    if (!_numMatch.IsMatch(textBox.Text))
                    {
                        ResetText(textBox);
                    }
                    Value = Convert.ToInt32(textBox.Text);
                    if (Value < Minimum)
                        Value = Minimum;
                    if (Value > Maximum)
                        Value = Maximum;
                    RaiseEvent(new RoutedEventArgs(ValueChangedEvent));
                }
            }
            catch (Exception ex)
            {
                Logger.Internal.LogException(ex);
            }
        }

        private void ResetText(TextBox tb)
        {
            // Falls back to Minimum when Minimum is positive, otherwise to "0"; for example
            // Minimum 1 gives "1" and Minimum -5 gives "0". Selecting everything lets the next
            // keystroke replace the text.
            tb.Text = (0 < Minimum) ? Minimum.ToString() : "0";
            tb.SelectAll();
        }

        /// <summary>
        /// Up at Maximum wraps to Minimum and Down at Minimum wraps to Maximum; the matching event
        /// is raised in both cases, and the key is not marked handled.
        /// </summary>
        private void numericValue_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.IsDown)
            {
                if (e.Key == Key.Up)
                {
                    if (Value < Maximum)
                    {
                        IncreaseValue();
                        RaiseEvent(new RoutedEventArgs(IncreaseClickedEvent));
                    }
                    else
                    {
                        Value = Minimum;
                        RaiseEvent(new RoutedEventArgs(IncreaseClickedEvent));
                    }
                }
                else if (e.Key == Key.Down)
                {
                    if (Value > Minimum)
                    {
                        DecreaseValue();
                        RaiseEvent(new RoutedEventArgs(DecreaseClickedEvent));
                    }
                    else
                    {
                        Value = Maximum;
                        RaiseEvent(new RoutedEventArgs(DecreaseClickedEvent));
                    }
                }
            }
        }

        /// <summary>
        /// Repaints the "content" polygon in the button's template: the MouseOver brush while the
        /// pointer is over it, and on leave the brush for that button's name, or gray for any other
        /// name.
        /// </summary>
        private void Button_MouseOver(object sender, MouseEventArgs e)
        {
            Button s = sender as Button;
            if (s != null)
            {
                if (s.IsMouseOver)
                {
                    Polygon button = s.Template.FindName("content", s) as Polygon;
                    if (button != null)
                    {
                        button.Fill = FindResource("MouseOver") as LinearGradientBrush;
                    }
                }
                else
                {
                    Brush b = Brushes.Gray;
                    if (s.Name == "increaseButton")
                    {
                        b = FindResource("ButtonUpBackground") as LinearGradientBrush;
                    }
                    else if (s.Name == "decreaseButton")
                    {
                        b = FindResource("ButtonDownBackground") as LinearGradientBrush;
                    }

                    Polygon button = s.Template.FindName("content", s) as Polygon;
                    if (button != null)
                    {
                        button.Fill = b;
                    }
                }
            }
        }

        /// <summary>
        /// Same step and wrap as the Up key: at Maximum the value jumps to Minimum, and
        /// IncreaseClicked is raised either way.
        /// </summary>
        private void increaseButton_Click(object sender, RoutedEventArgs e)
        {
            if (Value < Maximum)
            {
                IncreaseValue();
                RaiseEvent(new RoutedEventArgs(IncreaseClickedEvent));
            }
            else
            {
                Value = Minimum;
                RaiseEvent(new RoutedEventArgs(IncreaseClickedEvent));
            }
        }

        /// <summary>
        /// Mirror of increaseButton_Click: at Minimum the value jumps to Maximum, and
        /// DecreaseClicked is raised either way.
        /// </summary>
        private void decreaseButton_Click(object sender, RoutedEventArgs e)
        {
            if (Value > Minimum)
            {
                DecreaseValue();
                RaiseEvent(new RoutedEventArgs(DecreaseClickedEvent));
            }
            else
            {
                Value = Maximum;
                RaiseEvent(new RoutedEventArgs(DecreaseClickedEvent));
            }
        }
    }
}
