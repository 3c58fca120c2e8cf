/*
 * Code-behind for a WPF control that edits five name lists (speed, zone, tool, wobj and bead data)
 * held by the UserMotionDataViewModel in DataContext. Each list has a combo box, a text box and
 * Add, Delete, Delete all and Add-from-robot buttons. The handlers call shared static helpers that
 * change the ObservableCollection, keep it in NaturalComparer order and move the combo selection.
 * Each handler then recomputes the matching IsAny… flag from the collection. Typed input is
 * limited to letters, digits, control characters and underscore, and each Add button is enabled
 * only while its text box is not empty.
 */
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Util;
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor
{
    /// <summary>
    /// Interaction logic for UserMotionDataView.xaml
    /// </summary>
    public partial class UserMotionDataView : UserControl
    {
        public UserMotionDataView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This method is called at startup and whenever the language is changed in RobView.
        /// </summary>
        public void Translate()
        {
            // Set UserMotionData labels
            this.lblUserMotionDataParSpeedData.Content = Translation.GetString("lblUserMotionDataParSpeedData.Content", "Speeddata list:");
            this.lblUserMotionDataParZoneData.Content = Translation.GetString("lblUserMotionDataParZoneData.Content", "Zonedata list:");
            this.lblUserMotionDataParToolData.Content = Translation.GetString("lblUserMotionDataParToolData.Content", "Tooldata list:");
            this.lblUserMotionDataParWobjData.Content = Translation.GetString("lblUserMotionDataParWobjData.Content", "Wobjdata list:");
            this.lblUserMotionDataParBeadData.Content = Translation.GetString("lblUserMotionDataParBeadData.Content", "Beaddata list:");
        }

        /// <summary>
        /// Empty combo boxes keep SelectedIndex -1. Each time Loaded fires, whatever the user typed
        /// in the text boxes is replaced by these default names.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Initialize simple defaults
            if (cbUserMotionDataParSpeedData.Items.Count > 0)
                cbUserMotionDataParSpeedData.SelectedIndex = 0;
            if (cbUserMotionDataParZoneData.Items.Count > 0)
                cbUserMotionDataParZoneData.SelectedIndex = 0;
            if (cbUserMotionDataParToolData.Items.Count > 0)
                cbUserMotionDataParToolData.SelectedIndex = 0;
            if (cbUserMotionDataParWobjData.Items.Count > 0)
                cbUserMotionDataParWobjData.SelectedIndex = 0;
            if (cbUserMotionDataParBeadData.Items.Count > 0)
                cbUserMotionDataParBeadData.SelectedIndex = 0;

            // Each textbox not filled with at least one character will disable its add button
            // This is the same as setting the property whenever TextChanged is triggered
            tbUserMotionDataParSpeedData.Text = "vNew";
            tbUserMotionDataParZoneData.Text = "zNew";
            tbUserMotionDataParToolData.Text = "tNew";
            tbUserMotionDataParWobjData.Text = "wNew";
            tbUserMotionDataParBeadData.Text = "bNew";
        }

        /// <summary>
        /// Removes the entry at the combo box's selected index, which assumes the combo box lists
        /// dataList in the same order. With nothing selected (-1), nothing happens.
        /// </summary>
        private static void DeleteDataItem<T>(ObservableCollection<T> dataList, ComboBox combobox)
        {
            var index = combobox.SelectedIndex;
            if (index > -1)
            {
                dataList.RemoveAt(index);
                // Items.Count is read after the removal, so it already shows the smaller list.
                // Example: with 3 items and index 2 removed, Min(2, 1) selects the new last item.
                // Removing the only item gives Min(0, -1) = -1, which clears the selection.
                combobox.SelectedIndex = Math.Min(index, combobox.Items.Count - 1);
            }

        }

        /// <summary>
        /// Ignores null, empty or whitespace-only names and exact, case-sensitive duplicates.
        /// Otherwise it adds the name, re-sorts the list and selects the new entry.
        /// </summary>
        private static void AddOneDataItem(string newItem, ObservableCollection<string> dataList, ComboBox combobox)
        {
            if (!string.IsNullOrWhiteSpace(newItem)
                && !dataList.Where((string x) => x == newItem).Any())
            {
                dataList.Add(newItem);
                SortDataList(dataList);
                // Selects by value rather than by index, because sorting may have moved the new
                // entry.
                combobox.SelectedItem = newItem;
            }
        }

        /// <summary>
        /// Adds every new, non-blank name from newItemList, sorts once and selects the last name
        /// added. Since candidates are visited in NaturalComparer order, that is the greatest newly
        /// added name in that order.
        /// </summary>
        private static void AddMultipleDataItems(List<string> newItemList, ObservableCollection<string> dataList, ComboBox combobox)
        {
            string newItemToSelect = null;
            foreach (var newItem in newItemList.OrderBy((string x) => x, new NaturalComparer<string>((string x) => x)))
            {
                // The duplicate check sees names added earlier in this loop, so a name repeated in
                // newItemList is added only once.
                if (!string.IsNullOrWhiteSpace(newItem)
                        && !dataList.Where((string x) => x == newItem).Any())
                {
                    dataList.Add(newItem);
                    newItemToSelect = newItem;
                }
            }
            // Stays null when nothing new was added, so the list and the selection are left
            // unchanged.
            if (newItemToSelect != null)
            {
                SortDataList(dataList);
                combobox.SelectedItem = newItemToSelect;
            }
        }

        /// <summary>
        /// Reorders in place by clearing and re-adding, so the same collection instance stays
        /// bound. Clearing drops the combo selection, which is why callers set SelectedItem after
        /// sorting.
        /// </summary>
        private static void SortDataList(ObservableCollection<string> dataList)
        {
            // ToList materializes the sorted order before Clear. The lazy OrderBy would otherwise
            // read a source that is already empty.
            List<string> tempSortedList = dataList.OrderBy(x => x, new NaturalComparer<string>(x => x)).ToList();
            dataList.Clear();
            foreach (var item in tempSortedList)
            {
                dataList.Add(item);
            }
        }

        /// <summary>
        /// Every Delete, Add, Delete all and Add-from-robot handler follows the same pattern:
        /// change the list, then set the IsAny… flag from the list's current contents.
        /// </summary>
        private void btnUserMotionDataParSpeedDataDelete_Click(object sender, RoutedEventArgs e)
        {
            var user = DataContext as UserMotionDataViewModel;
            DeleteDataItem(user.SpeedData, cbUserMotionDataParSpeedData);
            user.IsAnySpeedData = user.SpeedData.Any();
        }

        private void btnUserMotionDataParZoneDataDelete_Click(object sender, RoutedEventArgs e)
        {
            var user = DataContext as UserMotionDataViewModel;
            DeleteDataItem(user.ZoneData, cbUserMotionDataParZoneData);
            user.IsAnyZoneData = user.ZoneData.Any();
        }

        private void btnUserMotionDataParToolDataDelete_Click(object sender, RoutedEventArgs e)
        {
            var user = DataContext as UserMotionDataViewModel;
            DeleteDataItem(user.ToolData, cbUserMotionDataParToolData);
            user.IsAnyToolData = user.ToolData.Any();
        }

        private void btnUserMotionDataParWobjDataDelete_Click(object sender, RoutedEventArgs e)
        {
            var user = DataContext as UserMotionDataViewModel;
            DeleteDataItem(user.WobjData, cbUserMotionDataParWobjData);
            user.IsAnyWobjData = user.WobjData.Any();
        }

        private void btnUserMotionDataParBeadDataDelete_Click(object sender, RoutedEventArgs e)
        {
            var user = DataContext as UserMotionDataViewModel;
            DeleteDataItem(user.BeadData, cbUserMotionDataParBeadData);
            user.IsAnyBeadData = user.BeadData.Any();
        }

        /// <summary>
        /// Any non-empty text enables Add, including whitespace only, which AddOneDataItem then
        /// ignores.
        /// </summary>
        private void tbUserMotionDataParSpeedData_TextChanged(object sender, TextChangedEventArgs e)
        {
            btnUserMotionDataParSpeedDataAdd.IsEnabled = tbUserMotionDataParSpeedData.Text.Length > 0;
        }

        private void tbUserMotionDataParZoneData_TextChanged(object sender, TextChangedEventArgs e)
        {
            btnUserMotionDataParZoneDataAdd.IsEnabled = tbUserMotionDataParZoneData.Text.Length > 0;
        }

        private void tbUserMotionDataParToolData_TextChanged(object sender, TextChangedEventArgs e)
        {
            btnUserMotionDataParToolDataAdd.IsEnabled = tbUserMotionDataParToolData.Text.Length > 0;
        }

        private void tbUserMotionDataParWobjData_TextChanged(object sender, TextChangedEventArgs e)
        {
            btnUserMotionDataParWobjDataAdd.IsEnabled = tbUserMotionDataParWobjData.Text.Length > 0;
        }

        private void tbUserMotionDataParBeadData_TextChanged(object sender, TextChangedEventArgs e)
        {
            btnUserMotionDataParBeadDataAdd.IsEnabled = tbUserMotionDataParBeadData.Text.Length > 0;
        }

        /// <summary>
        /// Shared by the text boxes. Only single-character input is checked; longer input text
        /// passes unchanged.
        /// </summary>
        private void tbUserMotionDataPar_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            var text = e.Text;
            // Only let the user type in characters that would be allowed in a valid name
            if (text.Length == 1)
            {
                var c = text[0];
                // Marking the event handled drops the character. For example, "_" and "7" pass,
                // "-" and a space are blocked, and non-ASCII letters pass because IsLetterOrDigit
                // accepts them.
                if (!Char.IsLetterOrDigit(c) && !Char.IsControl(c) && c != '_')
                {
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// The typed name is added only if it is not blank and not already in the list; in either
        /// case the flag is recomputed.
        /// </summary>
        private void btnUserMotionDataParSpeedDataAdd_Click(object sender, RoutedEventArgs e)
        {
            var user = DataContext as UserMotionDataViewModel;
            AddOneDataItem(tbUserMotionDataParSpeedData.Text, user.SpeedData, cbUserMotionDataParSpeedData);
            user.IsAnySpeedData = user.SpeedData.Any();
        }

        private void btnUserMotionDataParZoneDataAdd_Click(object sender, RoutedEventArgs e)
        {
            var user = DataContext as UserMotionDataViewModel;
            AddOneDataItem(tbUserMotionDataParZoneData.Text, user.ZoneData, cbUserMotionDataParZoneData);
            user.IsAnyZoneData = user.ZoneData.Any();
        }

        private void btnUserMotionDataParToolDataAdd_Click(object sender, RoutedEventArgs e)
        {
            var user = DataContext as UserMotionDataViewModel;
            AddOneDataItem(tbUserMotionDataParToolData.Text, user.ToolData, cbUserMotionDataParToolData);
            user.IsAnyToolData = user.ToolData.Any();
        }

        private void btnUserMotionDataParWobjDataAdd_Click(object sender, RoutedEventArgs e)
        {
            var user = DataContext as UserMotionDataViewModel;
            AddOneDataItem(tbUserMotionDataParWobjData.Text, user.WobjData, cbUserMotionDataParWobjData);
            user.IsAnyWobjData = user.WobjData.Any();
        }

        private void btnUserMotionDataParBeadDataAdd_Click(object sender, RoutedEventArgs e)
        {
            var user = DataContext as UserMotionDataViewModel;
            AddOneDataItem(tbUserMotionDataParBeadData.Text, user.BeadData, cbUserMotionDataParBeadData);
            user.IsAnyBeadData = user.BeadData.Any();
        }

        /// <summary>
        /// Clear empties the collection in one step, so IsAnySpeedData always ends false here.
        /// </summary>
        private void btnUserMotionDataParSpeedDataDeleteAll_Click(object sender, RoutedEventArgs e)
        {
            var user = DataContext as UserMotionDataViewModel;
            user.SpeedData.Clear();
            user.IsAnySpeedData = user.SpeedData.Any();
        }

        private void btnUserMotionDataParZoneDataDeleteAll_Click(object sender, RoutedEventArgs e)
        {
            var user = DataContext as UserMotionDataViewModel;
            user.ZoneData.Clear();
            user.IsAnyZoneData = user.ZoneData.Any();
        }

        private void btnUserMotionDataParToolDataDeleteAll_Click(object sender, RoutedEventArgs e)
        {
            var user = DataContext as UserMotionDataViewModel;
            user.ToolData.Clear();
            user.IsAnyToolData = user.ToolData.Any();
        }

        private void btnUserMotionDataParWobjDataDeleteAll_Click(object sender, RoutedEventArgs e)
        {
            var user = DataContext as UserMotionDataViewModel;
            user.WobjData.Clear();
            user.IsAnyWobjData = user.WobjData.Any();
        }

        private void btnUserMotionDataParBeadDataDeleteAll_Click(object sender, RoutedEventArgs e)
        {
            var user = DataContext as UserMotionDataViewModel;
            user.BeadData.Clear();
            user.IsAnyBeadData = user.BeadData.Any();
        }

        /// <summary>
        /// Copies names from the robot's own speed data list, adding only those not already in the
        /// user's list.
        /// </summary>
        private void btnUserMotionDataParSpeedDataAddFromRobot_Click(object sender, RoutedEventArgs e)
        {
            var user = DataContext as UserMotionDataViewModel;
            AddMultipleDataItems(user.RobotMotionData.SpeedData, user.SpeedData, cbUserMotionDataParSpeedData);
            user.IsAnySpeedData = user.SpeedData.Any();
        }

        private void btnUserMotionDataParZoneDataAddFromRobot_Click(object sender, RoutedEventArgs e)
        {
            var user = DataContext as UserMotionDataViewModel;
            AddMultipleDataItems(user.RobotMotionData.ZoneData, user.ZoneData, cbUserMotionDataParZoneData);
            user.IsAnyZoneData = user.ZoneData.Any();
        }

        private void btnUserMotionDataParToolDataAddFromRobot_Click(object sender, RoutedEventArgs e)
        {
            var user = DataContext as UserMotionDataViewModel;
            AddMultipleDataItems(user.RobotMotionData.ToolData, user.ToolData, cbUserMotionDataParToolData);
            user.IsAnyToolData = user.ToolData.Any();
        }

        private void btnUserMotionDataParWobjDataAddFromRobot_Click(object sender, RoutedEventArgs e)
        {
            var user = DataContext as UserMotionDataViewModel;
            AddMultipleDataItems(user.RobotMotionData.WobjData, user.WobjData, cbUserMotionDataParWobjData);
            user.IsAnyWobjData = user.WobjData.Any();
        }

        private void btnUserMotionDataParBeadDataAddFromRobot_Click(object sender, RoutedEventArgs e)
        {
            var user = DataContext as UserMotionDataViewModel;
            AddMultipleDataItems(user.RobotMotionData.BeadData, user.BeadData, cbUserMotionDataParBeadData);
            user.IsAnyBeadData = user.BeadData.Any();
        }
    }
}
