/*
 * List view models that RfidTableVm exposes through its Data property: one for last-seen or
 * tracking rows, one for raw rows and one for usage periods. Each keeps one ObservableCollection
 * and refills it in place with UpdateData, so the view can stay bound to the same collection
 * across loads. The entry and usage lists hold no selection of their own. They pass SelectedItem
 * through to the shared table view model, whose setter raises Updated.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Util;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.Rfid
{
    class RfidEntryListVm : BindableBase
    {
        private ObservableCollection<RfidEntryVm> _items = new ObservableCollection<RfidEntryVm>();
        private RfidTableVm _tableVm;

        public RfidEntryListVm(RfidTableVm tableVm)
        {
            _tableVm = tableVm;

        }
        /// <summary>
        /// The setter swaps the collection without raising PropertyChanged, so a bound view keeps
        /// showing the old collection.
        /// </summary>
        public ObservableCollection<RfidEntryVm> Items
        {
            get
            {
                return _items;
            }
            set
            {
                _items = value;
            }
        }

        public RfidEntryVm SelectedItem
        {
            get
            {
                return _tableVm.SelectedItem;
            }
            set
            {
                _tableVm.SelectedItem = value;
            }
        }

        /// <summary>
        /// Clear followed by Add raises one reset and one add notification per row, so it has to
        /// run on the thread that owns the collection; a null list throws after the clear.
        /// </summary>
        public void UpdateData(List<RfidEntryVm> data)
        {
            Items.Clear();
            foreach (var vm in data)
            {
                Items.Add(vm);
            }
        }
    }
    class RawEntryListVm : BindableBase
    {
        private ObservableCollection<RawEntryVm> _items = new ObservableCollection<RawEntryVm>();
        private RfidTableVm _tableVm;

        public RawEntryListVm(RfidTableVm tableVm)
        {
            _tableVm = tableVm;

        }
        public ObservableCollection<RawEntryVm> Items
        {
            get
            {
                return _items;
            }
            set
            {
                _items = value;
            }
        }

        public void UpdateData(List<RawEntryVm> data)
        {
            Items.Clear();
            foreach (var vm in data)
            {
                Items.Add(vm);
            }
        }
    }
    /// <summary>
    /// Carries no data; handlers read the new selection from the sender's SelectedItem.
    /// </summary>
    public class RfidTableVmUpdatedEventArgs : EventArgs
    {
        public RfidTableVmUpdatedEventArgs() { }
    }
    class RfidUsageListVm : BindableBase
    {
        private ObservableCollection<RfidUsageVm> _items = new ObservableCollection<RfidUsageVm>();
        private RfidTableVm _tableVm;

        public RfidUsageListVm(RfidTableVm tableVm)
        {
            _tableVm = tableVm;

        }
        public ObservableCollection<RfidUsageVm> Items
        {
            get
            {
                return _items;
            }
            set
            {
                _items = value;
            }
        }

        public RfidEntryVm SelectedItem
        {
            get
            {
                return _tableVm.SelectedItem;
            }
            set
            {
                _tableVm.SelectedItem = value;
            }
        }

        /// <summary>
        /// Same in-place refill as the other lists.
        /// </summary>
        public void UpdateData(List<RfidUsageVm> data)
        {
            Items.Clear();
            foreach (var vm in data)
            {
                Items.Add(vm);
            }
        }
    }
}
