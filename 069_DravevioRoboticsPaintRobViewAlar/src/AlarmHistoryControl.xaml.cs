/*
 * Code-behind for the WPF history grid. It translates the column headers and replaces the grid's
 * default sorting for the three time columns with a ResultSort comparer, which it applies to the
 * collection view over the bound AlarmManagerHistoryVm's AlarmEvents.
 */
using Dravevio.Robotics.Paint.RobView.AlarmCenterPlugin.Vm;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Util;
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Data;

namespace Dravevio.Robotics.Paint.RobView.AlarmCenterPlugin
{
    /// <summary>
    /// Interaction logic for AlarmHistoryControl.xaml
    /// </summary>
    public partial class AlarmHistoryControl : UserControl
    {       
        public AlarmHistoryControl()
        {
            InitializeComponent();                                 
        }
            
        internal void OnTranslation(string language)
        {
            BindableBase.BeginInvoke(() =>
            {
                colAckTime.Header = Translation.GetString("textId19");
                colName.Header = Translation.GetString("textId20");
                colSource.Header = Translation.GetString("textId21");
                colTitle.Header = Translation.GetString("textId22");
                colClearedTime.Header = Translation.GetString("textId23");
                colRecTime.Header = Translation.GetString("textId24");
                colDuration.Header = Translation.GetString("textId33");                
            });
        }
        
        private void DataGrid_Sorting(object sender, DataGridSortingEventArgs e)
        {
            // Without a bound view model there is no view to sort, so the event is left unhandled.
            if (DataContext == null)
            {
                return;
            }

            try
            {
                DataGridColumn dataGridColumn = e.Column;
                // Only the acknowledge, cleared and received time columns get a kind. Any other
                // column keeps it empty and falls through to the grid's built-in sort, because
                // e.Handled stays false.
                String columnKind = String.Empty;
                if (dataGridColumn == colAckTime)
                {
                    columnKind = "AckCol";
                }
                if (dataGridColumn == colClearedTime)
                {
                    columnKind = "ClearCol";
                }
                if (dataGridColumn == colRecTime)
                {
                    columnKind = "RecCol";
                }

                if (!String.IsNullOrWhiteSpace(columnKind))
                {
                    ListSortDirection listSortDirection;
                    IComparer ResultSort = null;
                    // Toggles the direction on each click: unsorted (null) or Descending becomes
                    // Ascending, and Ascending becomes Descending.
                    dataGridColumn.SortDirection = (dataGridColumn.SortDirection == ListSortDirection.Ascending) ? ListSortDirection.Descending : ListSortDirection.Ascending;
                    listSortDirection = (ListSortDirection)dataGridColumn.SortDirection;

                    ListCollectionView listCollectionView = GetListCollectionView();

                    if (listCollectionView == null)
                    {
                        return;
                    }

                    ResultSort = new ResultSort(listSortDirection, columnKind);
                    // Setting CustomSort makes the view re-sort with the comparer, and e.Handled
                    // stops the grid from applying its own sort on top.
                    listCollectionView.CustomSort = ResultSort;

                    e.Handled = true;
                }
            }
            catch (Exception exc)
            {
                // A DataContext that is not an AlarmManagerHistoryVm, or a default view that is
                // not a ListCollectionView, makes the cast in GetListCollectionView throw and ends
                // here as a logged exception.
                Logger.Internal.LogException(exc);
            }            

        }

        private ListCollectionView GetListCollectionView()
        {            
            return (ListCollectionView)CollectionViewSource.GetDefaultView(((AlarmManagerHistoryVm)DataContext).AlarmEvents);
        }
    }
}
