/*
 * Shows a list of ErrorMessageVm rows and raises ErrorSelected with the row that was
 * double-clicked. The caller binds the rows through SetDataSource and sets localized column
 * headers through Translate. Each time the list loads or is resized, the description column is
 * stretched to fill the width the other columns leave.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Input;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;


namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.GenericFileEditor
{
    public partial class ErrorListUserControl : UserControl
    {
        public event EventHandler<ErrorListClickEventArgs> ErrorSelected;

        public ErrorListUserControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Fires only when the selected item is an ErrorMessageVm and a handler is attached; a
        /// double-click with nothing selected does nothing.
        /// </summary>
        private void lstError_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ErrorMessageVm item = this.lstError.SelectedItem as ErrorMessageVm;
            
            if (item != null)
            {
                if (this.ErrorSelected != null)
                {
                    this.ErrorSelected(this, new ErrorListClickEventArgs(item));
                }
            }
        }

        /// <summary>
        /// The list tracks the bound collection, so later adds and removes show up without calling
        /// this again.
        /// </summary>
        public void SetDataSource(ObservableCollection<ErrorMessageVm> errorListVm)
        {
            this.lstError.ItemsSource = errorListVm;
        }

        public void Translate()
        {
            this.colSeverity.Header = Translation.GetString("colSeverity", "Severity");
            this.colCode.Header = Translation.GetString("colCode", "Code");
            this.colDescription.Header = Translation.GetString("colDescription", "Description");
            this.colLine.Header = Translation.GetString("colLine", "Line");
            this.colColumn.Header = Translation.GetString("colColumn", "Column");
        }

        private void lstError_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            ListView listView = sender as ListView;
            this.UpdateColumnsWidth(listView);
        }

        private void lstError_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            ListView listView = sender as ListView;
            this.UpdateColumnsWidth(listView);
        }

        /// <summary>
        /// Requires a GridView that contains colDescription, since the found index is used
        /// directly.
        /// </summary>
        private void UpdateColumnsWidth(ListView listView)
        {
            int indexOfDescriptionColumn = (listView.View as GridView).Columns.IndexOf(this.colDescription);

            if (listView.ActualWidth == Double.NaN)
            {
                listView.Measure(new System.Windows.Size(Double.PositiveInfinity, Double.PositiveInfinity));
            }

            // Keeps 30 units off the list width, then subtracts the other columns' widths; a
            // 600-wide list with other columns totalling 250 gives the description 320, and a
            // negative result becomes 0.
            double newColumnWidth = listView.ActualWidth - 30;

            //ignore description column
            for (int i = 0; i < (listView.View as GridView).Columns.Count; i++)
            {
                if (i != indexOfDescriptionColumn)
                {
                    newColumnWidth -= (listView.View as GridView).Columns[i].ActualWidth;
                }
            }

            (listView.View as GridView).Columns[indexOfDescriptionColumn].Width = newColumnWidth >= 0 ? newColumnWidth : 0;
        }
    }
}
