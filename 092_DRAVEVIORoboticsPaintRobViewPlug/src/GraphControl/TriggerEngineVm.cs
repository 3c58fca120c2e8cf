/*
 * Lists the trigger events recorded for the current log and reports which one the user picks.
 * SetLogId passes the log on to the owned SearchVm, which loads signals for searching, and then
 * queues Refresh, which reloads TriggerEvents from the database. Setting Selected raises
 * SelectedTriggerChanged, using the same event argument type that SearchVm uses for its hits.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using DRAVEVIO.Robotics.Paint.RobView.Database.SignalLog;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Util;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.SignalAnalyzer.GraphControl
{
    public class TriggerEngineVm : BindableBase
    {
        public event EventHandler<SelectedTriggerChangedEventArgs> SelectedTriggerChanged;

        ObservableCollection<TriggerEventVm> _triggerEvents = new ObservableCollection<TriggerEventVm>();
        public ObservableCollection<TriggerEventVm> TriggerEvents { get { return _triggerEvents; } }

        SearchVm _searchVm = new SearchVm();

        /// <summary>
        /// Starts at 0, so a first SetLogId(0) counts as no change and loads nothing.
        /// </summary>
        private int _logid;

        private TriggerEventVm _selected;

        public TriggerEventVm Selected
        {
            get { return _selected; }

            set
            {
                SetProperty(ref _selected, value);
                // Clearing the selection raises no event, so listeners keep the last chosen time.
                if(value!=null)
                {
                    FireSelectedChanged();
                }
            }
        }
        
        void FireSelectedChanged()
        {
            if(SelectedTriggerChanged!=null)
            {
                SelectedTriggerChanged(this, new SelectedTriggerChangedEventArgs(_selected));
            }
        }

        public SearchVm SearchVm { get { return _searchVm; } }

        public void SetLogId(int logId)
        {
            // Repeating the current id skips both the signal reload and the trigger query.
            if (_logid != logId)
            {
                _logid = logId;
                _searchVm.SetLogId(logId);
                BeginInvoke(() => { Refresh(); });
            }
        }

        internal void Refresh()
        {
            try
            {
                // Cleared before the query, so a failed load leaves an empty list rather than
                // events from the previous log.
                TriggerEvents.Clear();
                using (SignalLogContext context = new SignalLogContext())
                {

                    var events = context.TriggerEvent.Where(d => d.LogId == _logid);
                    if (events != null)
                    {
                        foreach (var dbevent in events)
                        {
                            _triggerEvents.Add(new TriggerEventVm(dbevent));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A load failure is logged internally and also shown to the operator as a
                // translated warning under the plugin name.
                PluginAPI.Logger.Internal.LogException(ex);
                PluginAPI.Logger.Operator.LogWarningMessage(PluginAPI.Localization.Translation.GetString("PluginName.Signal Analyzer"), PluginAPI.Localization.Translation.GetString("TriggerEventsNotLoaded", "Could not load trigger events from database"));
            }
           
        }
    }
}
