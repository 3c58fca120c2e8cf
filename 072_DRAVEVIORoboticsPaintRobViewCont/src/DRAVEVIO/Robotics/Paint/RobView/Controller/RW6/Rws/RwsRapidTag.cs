/*
 * Exposes one RAPID persistent variable as a server tag. Its dotted name carries a type, a task
 * and a symbol, plus an optional element index. Construction parses the name and starts a
 * background lookup. The lookup reads the variable, subscribes to its change event and processes
 * the current value once. Each change stores either the whole value or one parsed element, raises
 * a data change and queues a timestamped entry. The queue is flushed as a bulk update on the tenth
 * entry or after more than a second, and FireDataBulkIfNeeded lets an outside poll trigger the
 * time check. Writes are rejected, and Dispose unsubscribes.
 */
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using DRAVEVIO.Robotics.RobApi2.IoSystem;
using DRAVEVIO.Robotics.RobApi2.Rapid;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DRAVEVIO.Robotics.Paint.RobView.Controller.RW6.Rws
{
    class RwsRapidTag : RwsServerTag
    {
        private RobApi2.Rapid.Persistent _persistent;
        int m_exceptionCount = 0;
        private string _symbolName;
        private string _signalType;
        private bool disposed = false;
        private int _bulkCount;
        private string _taskName;
        List<DataChange> _bulkList = new List<DataChange>();
        private DateTime _lastBulkUpdate = DateTime.Now;
        private int _index = -1;

        internal RwsRapidTag(RwsServer server, string tagName) : base(tagName, server)
        {
            // For example, "A.B.T1.sym" gives type "B", task "T1" and symbol "sym", and
            // "A.B.T1.sym.2" also sets index 2. Fewer than four parts leave all of them unset.
            // With six or more parts, no index is taken.
            var splitString = tagName.Split('.');
            if (splitString.Length >= 4)
            {
                _signalType = splitString[1];
                _taskName = splitString[2];
                _symbolName = splitString[3];
                if(splitString.Length == 5)
                {
                    _index = int.Parse(splitString[4]);
                }
            }
            CreateTag(null);
        }

        protected override void OnCreateTag()
        {
            // The task is not awaited, so the lookup runs in the background. Its exceptions are
            // caught inside CreateRapidTag, and Quality stays Disconnected until it succeeds.
            var task = CreateRapidTag();
        }

        public override object Value
        {
            get
            {
                return _value;
            }
            set
            {
                // The setter throws to the caller, while SetValueNoChangeLogEntry only logs the
                // same exception.
                throw new NotImplementedException("This is not supported in RWS");
            }
        }

        public override void SetValueNoChangeLogEntry(object value)
        {
            try
            {
                throw new NotImplementedException("This is not supported in RWS");
            }
            catch(Exception e)
            {
                Logger.Internal.LogException(e);
                //Exceptions can't be handled here since this can be called from the UI thread which is blocking and we could get a deadlock
            }
        }

        public override string Unit
        {
            get
            {
                return "N/A";
            }
        }

        public override TagQuality Quality
        {
            get
            {
                // Quality depends only on whether the persistent has been obtained. It returns to
                // Disconnected after Dispose clears the persistent.
                return (_persistent == null) ? TagQuality.Disconnected : TagQuality.Good;
            }
        }

        public override TagType Type
        {
            get
            {
                // The reported type is fixed, whatever the variable holds.
                return TagType.ByteArray;
            }
        }

        /// <summary>
        /// Signal types starting with "D", such as "DI" or "DO", map to Boolean. A null type or any
        /// other prefix maps to Double.
        /// </summary>
        public static TagType GetSignalType(IoSignal signal)
        {
            if (signal.Type != null && signal.Type.StartsWith("D"))
            {
                return TagType.Boolean;
            }
            else return TagType.Double;
        }

        private async Task CreateRapidTag()
        {
            try
            {
                // Once a persistent is held, further calls do nothing.
                if (_persistent == null)
                {
                    var rapidSymbol = await _server.Connection.Rapid.Symbols.GetSymbolAsync(_symbolName, type: "per", rapidTaskName: "RAPID/" + _taskName);

                    // A missing symbol is only logged; execution still goes on to
                    // GetPersistentAsync with the null symbol.
                    if (rapidSymbol == null)
                    {
                        Logger.Internal.LogDebugMessage("RWSRapidTag", "symbol not found! (" + _symbolName + ")");
                    }

                    _persistent = await _server.Connection.Rapid.GetPersistentAsync(rapidSymbol);
                    if (_persistent != null)
                    {
                       // The initial value is read before subscribing. The handler is then called
                       // directly with null arguments, so the first value reaches listeners and
                       // the bulk queue even if no change ever arrives.
                       _value = await _persistent.GetValueAsync();
                       await _persistent.AddHandlerToChangedEvent(persistent_Changed);
                       persistent_Changed(this, null);//force a first time change to get values.
                    }
                }
            }
            catch (Exception e)
            {
                // The counter is post-incremented and shared with persistent_Changed, so only
                // failures 1, 1001, 2001 and so on are logged.
                if(m_exceptionCount++ % 1000 == 0)
                {
                    Logger.Internal.LogException(e);
                }
            }
        }

        private void persistent_Changed(object sender, ValueChangedEventArgs e)
        {
            try
            {
                if (_index >= 0)
                {
                    try
                    {
                        // Element extraction drops the first and last characters and splits on
                        // commas. For example, "[1.5,2,3]" with index 1 gives 2.0. A bad index or
                        // a non-numeric element is logged as debug and leaves _value unchanged.
                        var valueParts = _persistent.Value.Substring(1, _persistent.Value.Length - 2).Split(',');
                        _value = double.Parse(valueParts[_index]);
                    }
                    catch (Exception ex)
                    {
                        Logger.Internal.LogExceptionAsDebug(ex);
                    }
                }
                else
                {
                    // Without an index, the whole value string is passed through unchanged.
                    _value = _persistent.Value;
                }
                // This runs even when element parsing failed, so the previous value is queued and
                // announced again.
                AddToBulk(_value);
                FireDataChanged();
            }
            catch (Exception ex)
            {
                if(m_exceptionCount++ % 1000 == 0)
                {
                    Logger.Internal.LogException(ex);
                }
            }
        }
        private void AddToBulk(object value)
        {
            lock (_bulkList)
            {
                // Entries carry the local receive time, not a controller timestamp.
                _bulkList.Add(new DataChange(DateTime.Now, value));
            }
            _bulkCount++;
            FireBulk();
        }

        private void FireBulk()
        {
            var sendList = false;
            DataChange[] bulkListCopy = null;
            lock (_bulkList)
            {
                // The flush rule is the same as in RwsMocSignalTag: exactly 10 pending entries, or
                // more than 1000 ms since the last flush.
                if (_bulkCount == 10 || (DateTime.Now - _lastBulkUpdate).TotalMilliseconds > 1000)
                {
                    sendList = true;
                    _lastBulkUpdate = DateTime.Now;
                    _bulkCount = 0;
                    bulkListCopy = _bulkList.ToArray();
                    _bulkList.Clear();
                }
            }
            if (sendList)
                FireDataBulkChanged(bulkListCopy);

        }

        protected override void Dispose(bool disposing)
        {
            // A second Dispose returns here, so the unsubscribe and base.Dispose run only once.
            // The persistent is released only when disposing is true.
            if (disposed) return;
            if (disposing)
            {
                if (_persistent != null)
                {
                    _persistent.RemoveHandlerToChangedEvent(persistent_Changed);
                    _persistent = null;
                }
            }
            this.disposed = true;

            base.Dispose(disposing);
        }

        internal void FireDataBulkIfNeeded()
        {
            // This lets a poller flush entries left pending when changes stop. FireBulk re-checks
            // under the lock. If nothing is pending, it still raises an empty batch and resets the
            // timer.
            if((DateTime.Now - _lastBulkUpdate).TotalMilliseconds > 1000)
            {
                FireBulk();
            }
        }
    }
}
