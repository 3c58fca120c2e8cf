/*
 * Shows production log entries in a WPF DataGrid fed through the cvsData CollectionViewSource, and
 * swaps the grid for a text label when there is nothing to show. RefreshData hands a
 * ProductionData set to the view and fills five filter combo boxes from its distinct values.
 * Choosing a value in one combo makes that combo the single active filter, and the view's Filter
 * handler then keeps only entries whose matching field equals the selection. Column sorting is
 * built on a thread-pool thread, and ApplySorting swaps the view source back on the dispatcher,
 * inside the parent form's busy state. Bindable properties raise PropertyChanged so the XAML
 * follows visibility, label and filter-box state.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ProductionControl
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Media;
    using DRAVEVIO.Robotics.Paint.RobView.GUILibrary;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
    using DRAVEVIO.Robotics.Paint.RobView.Plugin.ProductionControl.Rw5;
    public partial class ProductionLogView : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Column header captions, translated once when the class is first used; SetGridHeaders
        /// copies them into the header TextBlocks and the filter handler uses them to name the
        /// filtered column.
        /// </summary>
        public static string DateString = Translation.GetString("Time Stamp", "Time Stamp");
        public static string ProgramString = Translation.GetString("Program", "Program");
        public static string ProgramSegmentsString = Translation.GetString("Program Segment", "Program Segment");
        public static string BrushTableString = Translation.GetString("Brush Table", "Brush Table");
        public static string MaterialString = Translation.GetString("Material", "Material");
        public static string MaterialUsageString = Translation.GetString("Material Usage", "Material Usage");
        public static string StartTimeString = Translation.GetString("Start Time", "Start Time");
        public static string CycleTimeString = Translation.GetString("Cycle Time", "Cycle Time");

        private string _sortString;
        private string _filterString;
        private string _noFilterString;
        private string _clearFilterString;
        private string _activatedString;
        private string _deactivatedString;
        private string _defaultLabel;
        private string _infoLabel;
        private string _machineName;
        private string _loggingActive;
        private string _logTimeStamp;
        /// <summary>
        /// The combo box whose selection is the active filter, or null for no filter; only one
        /// combo filters at a time, and choosing another replaces it.
        /// </summary>
        private ComboBox _filter;
        private bool _filterBoxEnabled;
        private Visibility _labelVisibility;
        private Visibility _detailsVisibility;
        /// <summary>
        /// Shared by all columns and flipped on every sort, so the next click sorts the other way
        /// even when a different column is clicked; None is only the initial state.
        /// </summary>
        private SortingDirection _sortDirection;
        private ProductionData _productionData;
        /// <summary>
        /// Built on a worker thread by SortData and then used by ApplySorting on the UI thread as
        /// the new view source.
        /// </summary>
        private List<ProductionDataEntry> _sortedData;

        private string _labelText = "";
        private string _currentSortText = "";
        private string _currentFilterText = "";
        private double _filterBoxOpacity = 0.4;
        private Visibility _filterBoxVisibility = Visibility.Collapsed;
        private Visibility _dataGridVisibility = Visibility.Collapsed;
        private SolidColorBrush _backgroundColor = Brushes.White;
        public enum SortingDirection { None, Ascending, Descending };

        /// <summary>
        /// GetTranslatedStrings must run before ClearDataView and the sort text, because both read
        /// the translated fields it fills.
        /// </summary>
        public ProductionLogView()
        {
            this.InitializeComponent();

            // Gives the grid the export culture, so the grid's own formatting of bound values
            // follows that culture and not the thread default.
            this.dataGrid.Language = System.Windows.Markup.XmlLanguage.GetLanguage(DRAVEVIO.Robotics.Paint.RobView.PluginAPI.RobView.API.ExportCultureInfo.IetfLanguageTag);

            this.GetTranslatedStrings();
            this.ClearDataView();
            this.CurrentSortText = this._sortString;
        }

        public ProductionDataForm ParentForm
        {
            get;
            set;
        }

        public Visibility LabelVisibility
        {
            get => this._labelVisibility;
            set
            {
                this._labelVisibility = value;
                this.FirePropertyChanged("LabelVisibility");
            }
        }

        public Visibility DataGridVisibility
        {
            get => this._dataGridVisibility;
            set
            {
                this._dataGridVisibility = value;
                this.FirePropertyChanged("DataGridVisibility");
            }
        }

        public string LabelText
        {
            get => this._labelText;
            set
            {
                this._labelText = value;
                this.FirePropertyChanged("LabelText");
            }
        }

        public string CurrentSortText
        {
            get => this._currentSortText;
            set
            {
                this._currentSortText = value;
                this.FirePropertyChanged("CurrentSortText");
            }
        }

        public string CurrentFilterText
        {
            get => this._currentFilterText;
            set
            {
                this._currentFilterText = value;
                this.FirePropertyChanged("CurrentFilterText");
            }
        }

        public double FilterBoxOpacity
        {
            get => this._filterBoxOpacity;
            set
            {
                this._filterBoxOpacity = value;
                this.FirePropertyChanged("FilterBoxOpacity");
            }
        }

        public bool FilterBoxEnabled
        {
            get => this._filterBoxEnabled;
            set
            {
                this._filterBoxEnabled = value;
                this.FirePropertyChanged("FilterBoxEnabled");
            }
        }

        public Visibility FilterBoxVisibility
        {
            get => this._filterBoxVisibility;
            set
            {
                this._filterBoxVisibility = value;
                this.FirePropertyChanged("FilterBoxVisibility");
            }
        }

        public SolidColorBrush BackgroundColor
        {
            get => this._backgroundColor;
            set
            {
                this._backgroundColor = value;
                this.FirePropertyChanged("BackgroundColor");
            }
        }

        public string ClearFilterString
        {
            get => this._clearFilterString;
            set
            {
                this._clearFilterString = value;
                this.FirePropertyChanged("ClearFilterString");
            }
        }

        public string MachineName
        {
            get => this._machineName;
            set
            {
                // Stores the value behind a fixed "Machine: " prefix, so the getter never returns
                // the bare name; an empty name yields just the prefix.
                this._machineName = "Machine: " + value;
                this.FirePropertyChanged("MachineName");
            }
        }

        public Visibility DetailsVisibility
        {
            get => this._detailsVisibility;
            set
            {
                this._detailsVisibility = value;
                this.FirePropertyChanged("DetailsVisibility");
            }
        }

        public string InfoLabel
        {
            get => this._infoLabel;
            set
            {
                this._infoLabel = value;
                this.FirePropertyChanged("InfoLabel");
            }
        }

        public string LoggingActive
        {
            get => this._loggingActive;
            set
            {
                // Matches "true" and "false" case-insensitively and shows the translated activated
                // or deactivated text; any other value is shown unchanged. The value must not be
                // null, since ToLower is called on it.
                if (value.ToLower() == "true")
                {
                    this._loggingActive = this._activatedString;
                }
                else if (value.ToLower() == "false")
                {
                    this._loggingActive = this._deactivatedString;
                }
                else
                {
                    this._loggingActive = value;
                }
                this.FirePropertyChanged("LoggingActive");
            }
        }

        public string LogTimeStamp
        {
            get => this._logTimeStamp;
            set
            {
                // The newline puts the timestamp on its own line below the caption.
                this._logTimeStamp = "Last data update:\n" + value;
                this.FirePropertyChanged("LogTimeStamp");
            }
        }

        internal void GetTranslatedStrings()
        {
            this.InfoLabel = Translation.GetString("Information", "Information");
            this.ClearFilterString = Translation.GetString("Clear filter", "Clear filter");
            this._defaultLabel = Translation.GetString("No production data", "No production data");
            this._filterString = Translation.GetString("Filter: ", "Filter: ");
            this._noFilterString = Translation.GetString("No filter applied", "No filter applied");
            this._sortString = Translation.GetString("Sorting: ", "Sorting: ");
            this._activatedString = Translation.GetString("Data logging activated", "Data logging activated");
            this._deactivatedString = Translation.GetString("Data logging deactivated", "Data logging deactivated");
        }

        /// <summary>
        /// Lets RefreshData queue itself onto the dispatcher with the same argument when called
        /// from another thread.
        /// </summary>
        private delegate void RefreshDataDelegate(ProductionData productionData);

        /// <summary>
        /// Can be called from any thread; off the UI thread it queues itself with BeginInvoke and
        /// returns before the view has changed.
        /// </summary>
        internal void RefreshData(ProductionData productionData)
        {
            if (!this.dataGrid.Dispatcher.CheckAccess())
            {
                this.dataGrid.Dispatcher.BeginInvoke(new RefreshDataDelegate(this.RefreshData), productionData);
                return;
            }

            this._productionData = productionData;

            CollectionViewSource cvsData = this.Resources["cvsData"] as CollectionViewSource;
            // Replacing the source rebuilds the view and runs the filter handler again, using
            // whatever combo is still stored in _filter.
            cvsData.Source = this._productionData;

            // A null or empty set goes to the label view; otherwise the grid and details are shown
            // and the sort caption is reset to its plain prefix.
            if (this._productionData != null && this._productionData.Count > 0)
            {
                this.LabelVisibility = Visibility.Collapsed;
                this.DataGridVisibility = Visibility.Visible;
                this.DetailsVisibility = Visibility.Visible;
                this.BackgroundColor = Brushes.White;
                this.CurrentSortText = this._sortString;

                var programFilterList = this._productionData.DistinctPrograms;
                this.cmbProgramFilter.ItemsSource = programFilterList;
                // A combo is enabled only with at least two distinct values; with one value, for
                // example a single program, there is nothing to choose between.
                this.cmbProgramFilter.IsEnabled = programFilterList.Count > 1;

                var programSegmentsFilterList = this._productionData.DistinctProgramSegments;
                this.cmbProgramSegmentsFilter.ItemsSource = programSegmentsFilterList;
                this.cmbProgramSegmentsFilter.IsEnabled = programSegmentsFilterList.Count > 1;

                var brushTableFilterList = this._productionData.DistinctBrushTables;
                this.cmbBrushTableFilter.ItemsSource = brushTableFilterList;
                this.cmbBrushTableFilter.IsEnabled = brushTableFilterList.Count > 1;

                var materialFilterList = this._productionData.DistinctMaterials;
                this.cmbMaterialFilter.ItemsSource = materialFilterList;
                this.cmbMaterialFilter.IsEnabled = materialFilterList.Count > 1;

                var materialUsageFilterList = this._productionData.DistinctMaterialUsage;
                this.cmbMaterialUsageFilter.ItemsSource = materialUsageFilterList;
                this.cmbMaterialUsageFilter.IsEnabled = materialUsageFilterList.Count > 1;
            }
            else
            {
                this.ClearDataView();
            }
        }

        /// <summary>
        /// Used by SetGridHeaders to re-run itself on the dispatcher thread.
        /// </summary>
        private delegate void UpdateViewDelegate();

        /// <summary>
        /// Sets the details panel from the machine name and logging state; the state goes through
        /// the LoggingActive mapping.
        /// </summary>
        internal void SetupMachineDetails(string machineName, string loggingActive)
        {
            this.MachineName = machineName;
            this.LoggingActive = loggingActive;
        }

        internal void ClearMachineDetails()
        {
            this.MachineName = "";
            this.LoggingActive = "";
            this.LogTimeStamp = "";
        }

        /// <summary>
        /// Safe to call from any thread for the same reason as RefreshData: it re-queues itself on
        /// the dispatcher and returns.
        /// </summary>
        internal void SetGridHeaders()
        {
            if (!this.dataGrid.Dispatcher.CheckAccess())
            {
                this.dataGrid.Dispatcher.BeginInvoke(new UpdateViewDelegate(this.SetGridHeaders));
                return;
            }

            this.tbTimeStampHeader.Text = DateString;
            this.tbStartTimeHeader.Text = StartTimeString;
            this.tbProgramHeader.Text = ProgramString;
            this.tbProgramSegmentsHeader.Text = ProgramSegmentsString;
            this.tbBrushTableHeader.Text = BrushTableString;
            this.tbMaterialHeader.Text = MaterialString;
            this.tbMaterialUsageHeader.Text = MaterialUsageString;
            this.tbCycleTimeHeader.Text = CycleTimeString;
        }

        /// <summary>
        /// Dropping the filter means the next data set shown starts unfiltered, although the combo
        /// boxes keep their last selection.
        /// </summary>
        internal void ClearDataView()
        {
            this.ShowLabel(this._defaultLabel);
            this._filter = null;
        }

        /// <summary>
        /// Also hides the machine details panel, which ClearDataView leaves as it is.
        /// </summary>
        internal void ClearAll()
        {
            this.ClearDataView();
            this.DetailsVisibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Hides the filter box too, because the filter handler is what makes it visible again, and
        /// it runs only when the view has entries.
        /// </summary>
        internal void ShowLabel(string text)
        {
            this.BackgroundColor = Brushes.WhiteSmoke;
            this.DataGridVisibility = Visibility.Collapsed;
            this.FilterBoxVisibility = Visibility.Collapsed;
            this.LabelVisibility = Visibility.Visible;
            this.LabelText = text;
        }

        /// <summary>
        /// Called for each entry whenever the view is built or refreshed. FilterEventArgs.Accepted
        /// starts as true, so with no active filter every entry is shown.
        /// </summary>
        private void CollectionViewSource_Filter(object sender, FilterEventArgs e)
        {
            var entry = e.Item as ProductionDataEntry;

            if (this._filter != null && this._filter.SelectedItem != null && entry != null)
            {
                string selectedItem = "";
                string columnName = "";

                // Picks the entry field that belongs to the active combo and the caption used in
                // the filter text.
                if (this._filter == this.cmbProgramFilter)
                {
                    selectedItem = entry.ProgramIndex;
                    columnName = ProgramString;
                }
                else if (this._filter == this.cmbProgramSegmentsFilter)
                {
                    selectedItem = entry.ProgramSegments;
                    columnName = ProgramSegmentsString;
                }
                else if (this._filter == this.cmbBrushTableFilter)
                {
                    selectedItem = entry.BrushTableIndex;
                    columnName = BrushTableString;
                }
                else if (this._filter == this.cmbMaterialFilter)
                {
                    selectedItem = entry.MaterialIndex;
                    columnName = MaterialString;
                }
                else if (this._filter == this.cmbMaterialUsageFilter)
                {
                    selectedItem = entry.MaterialUsage;
                    columnName = MaterialUsageString;
                }

                // Compares text: for example, with "3" selected in the material combo, only
                // entries whose MaterialIndex is "3" are kept, and the box reads "Filter: Material
                // = 3".
                e.Accepted = (selectedItem == this._filter.SelectedItem.ToString());
                this.CurrentFilterText = this._filterString + columnName + " = " + this._filter.SelectedItem.ToString();
                // These state properties are set again for every entry, with the same values each
                // time.
                this.FilterBoxEnabled = true;
                this.FilterBoxOpacity = 1.0;
                this.FilterBoxVisibility = Visibility.Visible;
            }
            else
            {
                // With no filter the box stays visible but is disabled and dimmed, showing that
                // there is nothing to clear.
                this.CurrentFilterText = _noFilterString;
                this.FilterBoxEnabled = false;
                this.FilterBoxOpacity = 0.5;
                this.FilterBoxVisibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Shared by all five filter combos; the sender becomes the only active filter, and Refresh
        /// re-runs the filter handler over every entry.
        /// </summary>
        private void FilterBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var cmbFilter = sender as ComboBox;

            if (cmbFilter != null)
            {
                this._filter = cmbFilter;
                CollectionViewSource.GetDefaultView(this.dataGrid.ItemsSource).Refresh();
            }
        }

        private void btnClearFilter_Click(object sender, RoutedEventArgs e)
        {
            // Clears only the stored filter; the combo keeps its selection, so the Refresh falls
            // into the no-filter branch of the handler.
            if (this._filter != null)
            {
                this._filter = null;
                CollectionViewSource.GetDefaultView(this.dataGrid.ItemsSource).Refresh();
            }
        }

        /// <summary>
        /// Serves both entering and leaving the border, since it checks IsMouseOver to choose
        /// between the hover brush and transparent.
        /// </summary>
        private void btnClearFilter_MouseOver(object sender, MouseEventArgs e)
        {
            var filterButton = sender as Border;

            if (filterButton != null)
            {
                if (filterButton.IsMouseOver)
                {
                    filterButton.Background = this.FindResource("MouseOverButtonFill") as LinearGradientBrush;
                }
                else
                {
                    filterButton.Background = Brushes.Transparent;
                }
            }
        }

        /// <summary>
        /// Marks the parent form busy and sorts on a thread-pool thread; ApplySorting calls
        /// UnsetBusy when the new source is in place.
        /// </summary>
        private void dataGrid_Sorting(object sender, DataGridSortingEventArgs e)
        {
            if (e.Column != null)
            {
                this.ParentForm.SetBusy("Sorting");
                ThreadPool.QueueUserWorkItem(_ => { this.SortData(e.Column); });
            }
        }

        /// <summary>
        /// Runs off the UI thread and reads _productionData, so RefreshData must have set it.
        /// Ascending follows None or Descending; Descending follows Ascending.
        /// </summary>
        private void SortData(DataGridColumn column)
        {
            var fieldSelector = this.GetSortSelector(column);

            switch (this._sortDirection)
            {
                case SortingDirection.None:
                case SortingDirection.Descending:
                    // Enumerable.OrderBy is stable and ToList builds a new list, so entries with
                    // equal keys keep their order and _productionData itself is not reordered.
                    this._sortedData = Enumerable.OrderBy(this._productionData, fieldSelector).ToList();
                    this._sortDirection = SortingDirection.Ascending;
                    break;
                case SortingDirection.Ascending:
                    this._sortedData = Enumerable.OrderByDescending(this._productionData, fieldSelector).ToList();
                    this._sortDirection = SortingDirection.Descending;
                    break;
            }

            this.ApplySorting(column);
        }

        /// <summary>
        /// Maps a grid column to the entry property it sorts by; any column not listed here, the
        /// cycle time column included, sorts by CycleTime.
        /// </summary>
        private Func<ProductionDataEntry, object> GetSortSelector(DataGridColumn column)
        {
            Func<ProductionDataEntry, object> fieldSelector;

            if (column == this.DateColumn)
            {
                fieldSelector = x => x.Date;
            }
            else if (column == this.StartTimeColumn)
            {
                fieldSelector = x => x.StartTime;
            }
            else if (column == this.ProgramColumn)
            {
                fieldSelector = x => x.ProgramIndex;
            }
            else if (column == this.ProgramSegmentsColumn)
            {
                fieldSelector = x => x.ProgramSegments;
            }
            else if (column == this.BrushTableColumn)
            {
                fieldSelector = x => x.BrushTableIndex;
            }
            else if (column == this.MaterialColumn)
            {
                fieldSelector = x => x.MaterialIndex;
            }
            else if (column == this.MaterialUsageColumn)
            {
                fieldSelector = x => x.MaterialUsage;
            }
            else
            {
                fieldSelector = x => x.CycleTime;
            }

            return fieldSelector;
        }

        /// <summary>
        /// Lets ApplySorting move itself from the worker thread to the dispatcher with the column
        /// as argument.
        /// </summary>
        private delegate void DataSortDelegate(DataGridColumn column);

        /// <summary>
        /// Reached from the worker thread, so it normally re-queues itself and does its work on the
        /// UI thread.
        /// </summary>
        private void ApplySorting(DataGridColumn column)
        {
            if (!this.dataGrid.Dispatcher.CheckAccess())
            {
                this.dataGrid.Dispatcher.BeginInvoke(new DataSortDelegate(this.ApplySorting), column);
                return;
            }

            CollectionViewSource cvsData = this.Resources["cvsData"] as CollectionViewSource;
            // Setting Source rebuilds the view from the sorted copy of _productionData, which also
            // re-runs CollectionViewSource_Filter.
            cvsData.Source = this._sortedData;

            string headerText = "";

            // A header may be a plain TextBlock or a StackPanel; for a StackPanel the caption is
            // taken from its first child, which must exist.
            if (column.Header is TextBlock)
            {
                var hb = column.Header as TextBlock;
                headerText = hb.Text;
            }
            else if (column.Header is StackPanel)
            {
                var panel = column.Header as StackPanel;

                var textBlock = panel.Children[0] as TextBlock;
                if (textBlock != null)
                {
                    headerText = textBlock.Text;
                }
            }

            // The caption shows the header text and, on the next line, the direction's enum name,
            // for example "Sorting: Program" then "Ascending"; the enum name is not translated.
            this.CurrentSortText = this._sortString + headerText + "\n" + this._sortDirection;
            this.ParentForm.UnsetBusy();
        }
        
        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Does nothing when no binding or other listener has subscribed.
        /// </summary>
        private void FirePropertyChanged(string propName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }

        #endregion
    }
}
