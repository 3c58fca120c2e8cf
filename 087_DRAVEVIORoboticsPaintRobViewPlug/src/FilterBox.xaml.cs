/*
 * A WPF user control that lets the user tick three fixed exclusion strings and enter extra
 * comma-separated ones, then publishes the resulting list through OnFilterButtonClicked. The field
 * _currentExcludeList holds the list last applied, and an empty list means no filter is active.
 * Each tick or text change compares the ticked selection with that list to decide whether Apply is
 * enabled. Methods that touch controls check the dispatcher first; when called from another thread
 * they queue themselves with BeginInvoke and return before the change is made.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.IpsExplorer
{
    /// <summary>
    /// Interaction logic for FilterBox.xaml
    /// </summary>
    public partial class FilterBox : UserControl
    {
        private readonly string _safetyText = "Safety";

        private readonly string _spiText = "Spi";

        private readonly string _safText = "Saf";

        /// <summary>
        /// The list last sent through the event or set by GetDefaultExcludeList; an empty list
        /// means no filter is applied, and ToggleFilter relies on that.
        /// </summary>
        private List<string> _currentExcludeList = new List<string>();

        /// <summary>
        /// Creates a new instance of the <see cref="FilterBox"/> class.
        /// </summary>
        public FilterBox()
        {
            InitializeComponent();
        }

        internal delegate void FilterButtonClicked(List<string> excludeList);

        /// <summary>
        /// Apply sends the ticked list and Remove sends a new empty list, so handlers clear
        /// filtering when they receive no entries.
        /// </summary>
        internal event FilterButtonClicked OnFilterButtonClicked;

        private delegate void InvokeMethodDelegate();

        /// <summary>
        /// Gets the Safety string to filter out.
        /// </summary>
        public string SafetyText
        {
            get { return _safetyText; }
        }

        /// <summary>
        /// Gets the SPI string to filter out.
        /// </summary>
        public string SpiText
        {
            get { return _spiText; }
        }

        /// <summary>
        /// Gets the SAF string to filter out.
        /// </summary>
        public string SafText
        {
            get { return _safText; }
        }

        internal void SetDefaultFilter()
        {
            if (!mainGrid.Dispatcher.CheckAccess())
            {
                // The call returns at once and the boxes are ticked later on the control's thread,
                // so callers cannot rely on the new state right after this returns.
                var method = new InvokeMethodDelegate(SetDefaultFilter);
                mainGrid.Dispatcher.BeginInvoke(method);
                return;
            }

            safetyChkBx.IsChecked = true;
            spiChkBx.IsChecked = true;
            safChkBx.IsChecked = true;
            customChkBx.IsChecked = false;
        }

        /// <summary>
        /// Records the three fixed strings as already applied without ticking any box or raising
        /// the event, so Apply later compares the ticked selection against this list.
        /// </summary>
        internal List<string> GetDefaultExcludeList()
        {
            List<string> filter = new List<string>();
            filter.Add(SafetyText);
            filter.Add(SpiText);
            filter.Add(SafText);
            _currentExcludeList = filter;
            return filter;
        }

        /// <summary>
        /// Entries follow a fixed order: Safety, Spi, Saf, then the custom pieces. The split does
        /// not trim, so "A, B" yields "A" and " B", and "a,,b" includes an empty entry.
        /// </summary>
        private List<string> GetExcludeList()
        {
            List<string> filter = new List<string>();
            if (safetyChkBx.IsChecked == true)
                filter.Add(SafetyText);
            if (spiChkBx.IsChecked == true)
                filter.Add(SpiText);
            if (safChkBx.IsChecked == true)
                filter.Add(SafText);
            if (customChkBx.IsChecked == true && string.IsNullOrEmpty(customText.Text) == false)
            {
                filter.AddRange(customText.Text.Split(','));
            }

            return filter;
        }

        /// <summary>
        /// Removes the applied filter, or applies the ticked one when none is applied (Ctrl+U).
        /// </summary>
        internal void ToggleFilter()
        {
            // The click handlers ignore their arguments, so passing null event args is harmless
            // here.
            if (_currentExcludeList.Count > 0)
                removeButton_Click(this, null);
            else
                applyButton_Click(this, null);
        }

        /// <summary>
        /// Translates the button captions; from another thread the work is queued on the box's own.
        /// </summary>
        internal void Translate()
        {
            if (!mainGrid.Dispatcher.CheckAccess())
            {
                mainGrid.Dispatcher.BeginInvoke(new InvokeMethodDelegate(Translate));
                return;
            }
            applyButton.Content = Translation.GetString("Apply", "Apply");
            removeButton.Content = Translation.GetString("Remove", "Remove");
        }

        private void applyButton_Click(object sender, RoutedEventArgs e)
        {
            _currentExcludeList = GetExcludeList();
            if (OnFilterButtonClicked != null)
            {
                OnFilterButtonClicked(_currentExcludeList);
            }
            SetApplyButtonState(false);
            SetRemoveButtonState(true);
        }

        private void removeButton_Click(object sender, RoutedEventArgs e)
        {
            _currentExcludeList = new List<string>();
            if (OnFilterButtonClicked != null)
            {
                OnFilterButtonClicked(_currentExcludeList);
            }
            SetRemoveButtonState(false);
            SetApplyButtonState(true);
        }

        private void customText_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Ticks the custom box whenever text is present and unticks it when the text is
            // cleared, so the box always follows the text.
            if (customText.Text != string.Empty)
            {
                customChkBx.IsChecked = true;
            }
            else
            {
                customChkBx.IsChecked = false;
            }
            UpdateApplyButtonState();
        }

        private void checkBox_Changed(object sender, RoutedEventArgs e)
        {
            UpdateApplyButtonState();
        }

        private void UpdateApplyButtonState()
        {
            List<string> newExcludelist = GetExcludeList();
            // Apply is enabled only when the ticked selection differs from the applied list; for
            // example, unticking Spi after the default three were applied enables it.
            bool enabled = ListElementsIdentical(_currentExcludeList, newExcludelist) == false;
            SetApplyButtonState(enabled);
        }

        private delegate void ButtonStateChangeDelegate(bool enabled);

        private void SetApplyButtonState(bool enabled)
        {
            if (!applyButton.Dispatcher.CheckAccess())
            {
                // The enabled value is passed through BeginInvoke so the queued call applies the
                // same state.
                applyButton.Dispatcher.BeginInvoke(new ButtonStateChangeDelegate(SetApplyButtonState), enabled);
                return;
            }
            applyButton.IsEnabled = enabled;
            if (enabled == true)
                applyButton.ToolTip = "Apply filter";
            else
                applyButton.ToolTip = "Filter already applied";
        }

        private void SetRemoveButtonState(bool enabled)
        {
            if (!removeButton.Dispatcher.CheckAccess())
            {
                removeButton.Dispatcher.BeginInvoke(new ButtonStateChangeDelegate(SetRemoveButtonState), enabled);
                return;
            }
            removeButton.IsEnabled = enabled;
            if (enabled == true)
                removeButton.ToolTip = "Remove filter";
            else
                removeButton.ToolTip = "No filter applied";
        }

        /// <summary>
        /// Exactly one button is enabled, depending on whether the list is empty;
        /// _currentExcludeList itself is not changed.
        /// </summary>
        internal void SetButtonsState(List<string> excludeList)
        {
            SetRemoveButtonState(excludeList.Count > 0);
            SetApplyButtonState(excludeList.Count == 0);
        }

        /// <summary>
        /// Lists match when they have equal length and every element of each list occurs in the
        /// other, regardless of order. For example, ["Spi","Saf"] and ["Saf","Spi"] match, and so
        /// do ["a","a","b"] and ["a","b","b"].
        /// </summary>
        private bool ListElementsIdentical(List<string> list1, List<string> list2)
        {
            if (list1.Count != list2.Count)
                return false;
            for (int i = 0; i < list1.Count; i++)
            {
                // The non-short-circuit | evaluates both Contains calls before the result is
                // tested.
                if (list2.Contains(list1[i]) == false | list1.Contains(list2[i]) == false)
                    return false;
            }
            return true;
        }
    }
}
