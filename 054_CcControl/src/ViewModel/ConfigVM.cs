/*
 * Holds the editable list of signal configurations and the list of available signal names for
 * editing. The constructor adds one new entry when it is given none. EndEdit stores each entry's
 * list position in its Order. IsValid rejects the list when a name is blank, when two names differ
 * only in letter case, or when a name contains a space.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Util;

namespace CcControl.ViewModel
{
    public class ConfigVM : BindableBase
    {
        private ObservableCollection<ConfigSignalVM> _configSignals = new ObservableCollection<ConfigSignalVM>();
        private List<string> _signals = new List<string>();

        public ConfigVM(IEnumerable<ConfigSignalVM> configSignals)
        {
            foreach (var configSignal in configSignals)
            {
                _configSignals.Add(configSignal);
            }
            // Always need at least one
            if (_configSignals.Count == 0)
            {
                AddSignal();
            }
        }

        public IEnumerable<String> Signals { get { return _signals; } }

        public ObservableCollection<ConfigSignalVM> ConfigSignals
        {
            get { return _configSignals; }
        }

        public bool AddSignal()
        {
            _configSignals.Add(new ConfigSignalVM());

            // The result tells whether any entry has a blank name after the add, not whether the
            // add succeeded.
            return _configSignals.Any(x => String.IsNullOrWhiteSpace(x.Name));
        }

        public void RemoveSignal(ConfigSignalVM configSignalVM)
        {
            _configSignals.Remove(configSignalVM);
        }

        public void SetSignalList(IEnumerable<string> signals)
        {
            _signals.Clear();
            _signals.AddRange(signals);
        }

        internal void EndEdit()
        {
            foreach (var signal in _configSignals)
            {
                // Order becomes the zero-based position; e.g. the third entry gets 2.
                signal.Order = _configSignals.IndexOf(signal);
            }
        }

        internal bool IsValid()
        {
            if (_configSignals.Any(x => String.IsNullOrWhiteSpace(x.Name)))
            {
                return false;
            }
            // Names are lower-cased before grouping, so "Pump" and "pump" count as duplicates. The
            // blank check above has already ruled out null names at this point.
            if (_configSignals.GroupBy(x => x.Name.ToLower()).Any(d => d.Count() > 1))
            {
                return false;
            }
            if (_configSignals.Any(x => x.Name.Contains(' ')))
            {
                return false;
            }

            return true;
        }
    }
}
