/*
 * Feeds three tags, named X, Y and Z, from the controller's info stream. The first GetTag call
 * subscribes to the stream and starts logging three signals. Each incoming sample is routed to one
 * tag by a substring of its signal name. That tag multiplies the value by 1000 and raises a
 * single-value change. It also queues a timestamped entry and raises the batch as a bulk update on
 * the tenth entry, or on the first entry after more than a second.
 */
extern alias paint065;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using paint065::DRAVEVIO.Robotics.RobApi2.Paint.InfoStream;
using System;
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.Paint.RobView.Controller.RW6.Rws
{
    class RwsMocServer
    {
        private paint065::DRAVEVIO.Robotics.RobApi2.Paint.RobApi2Connection robApi2Connection;
        private bool _running;
        private RwsMocSignalTag _x;
        private RwsMocSignalTag _y;
        private RwsMocSignalTag _z;
        private RwsServer rwsServer;

        public RwsMocServer(RwsServer rwsServer, paint065::DRAVEVIO.Robotics.RobApi2.Paint.RobApi2Connection robApi2Connection)
        {
            this.rwsServer = rwsServer;
            this.robApi2Connection = robApi2Connection;
            _x = new RwsMocSignalTag("X", rwsServer);
            _y = new RwsMocSignalTag("Y", rwsServer);
            _z = new RwsMocSignalTag("Z", rwsServer);
        }

        internal ServerTagBase GetTag(string name)
        {
            // The stream is set up lazily and only once: _running is set here and never cleared,
            // so later calls do not subscribe again. The setup happens even when the requested
            // name matches no tag.
            if (!_running)
            {
                _running = true;
                SetupInfoStream();
            }

            // Matching is a case-insensitive substring test in X, Y, Z order. A name such as "xy"
            // gets the X tag, and a name with none of the three letters gets null.
            if (name.ToLower().Contains("x"))
            {
                return _x;
            }
            else if (name.ToLower().Contains("y"))
            {
                return _y;
            }
            else if (name.ToLower().Contains("z"))
            {
                return _z;
            }
            return null;
        }

        private void SetupInfoStream()
        {
            robApi2Connection.InfoStream.InfoStreamData += InfoStream_InfoStreamData;
            // The handler tells these three names apart only by their "516", "517" and "518"
            // substrings.
            var list = new List<string> { "ROB_1.1.516", "ROB_1.1.517", "ROB_1.1.518" };
            robApi2Connection.InfoStream.StartLog(list);
        }

        private void InfoStream_InfoStreamData(object sender, InfoStreamDataEventArgs e)
        {
            // Samples without a usable signal name are dropped before any tag is touched.
            if (string.IsNullOrWhiteSpace(e.RobInfoStreamData.SignalName)) return;

            // These are separate ifs, not else-ifs, so a name containing more than one of the
            // substrings updates every matching tag.
            if(e.RobInfoStreamData.SignalName.Contains("516"))
            {
                _x.NewData(e.RobInfoStreamData);
            }
            if (e.RobInfoStreamData.SignalName.Contains("517"))
            {
                _y.NewData(e.RobInfoStreamData);
            }
            if (e.RobInfoStreamData.SignalName.Contains("518"))
            {
                _z.NewData(e.RobInfoStreamData);
            }
        }

    }

    /// <summary>
    /// Holds the latest value of one stream signal and batches samples for bulk listeners. Its
    /// counter, list and timer are used only through NewData.
    /// </summary>
    internal class RwsMocSignalTag : ServerTagBase
    {
        RwsServer rwsServer;
        private string name;
        private int _bulkCount;
        private List<DataChange> _bulkList = new List<DataChange>();
        private DateTime _lastBulkUpdate = DateTime.Now;

        public RwsMocSignalTag(string name, RwsServer rwsServer) : base(name, rwsServer)
        {
            this.rwsServer = rwsServer;
            this.name = name;
        }

        public override string Unit
        {
            get
            {
                // The unit is fixed; NewData multiplies every incoming value by 1000 before
                // storing it.
                return "mm";
            }
        }

        public override object Value
        {
            get; set;
        }

        public override TagQuality Quality
        {
            get
            {
                return TagQuality.Good;
            }
        }

        public override void SetValueNoChangeLogEntry(object value)
        {
            throw new NotImplementedException();
        }

        internal void NewData(paint065::DRAVEVIO.Robotics.RobApi2.Paint.InfoStream.RobInfoStreamData robInfoStreamData)
        {
            // Value is set before the events are raised so listeners read the new value. For
            // example, a sample of 0.25 is stored as 250.
            Value = robInfoStreamData.Value*1000;
            AddToBulk(robInfoStreamData);
            FireDataChanged();
        }

        private void AddToBulk(paint065::DRAVEVIO.Robotics.RobApi2.Paint.InfoStream.RobInfoStreamData value)
        {
            //Bug fix for a bug in the DateTime copy-constructor in the .net framework. http://connect.microsoft.com/VisualStudio/feedback/details/635238/datetime-copy-constructor-returns-datetime-with-an-invalid-datetime-kind/
            var fileTime = value.TimeStampSynced.ToFileTime() | 0x0001;

            // The lock is needed because FireBulk copies and clears the same list under this lock.
            lock (_bulkList)
            {
                // The timestamp is the synced stream time with its lowest file-time bit forced to
                // 1. The value is scaled the same way as Value.
                _bulkList.Add(new DataChange(DateTime.FromFileTime(fileTime), value.Value * 1000));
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
                // A flush happens on exactly the 10th pending entry, or when more than 1000 ms
                // have passed since the last flush. With samples every 100 ms, the 10th sample
                // flushes. A lone sample arriving 1.5 s after the last flush is sent alone. The
                // check runs only when a sample arrives.
                if (_bulkCount == 10 || (DateTime.Now - _lastBulkUpdate).TotalMilliseconds > 1000)
                {
                    sendList = true;
                    _lastBulkUpdate = DateTime.Now;
                    _bulkCount = 0;
                    // The batch is copied and cleared inside the lock, and the event is raised
                    // after the lock is released.
                    bulkListCopy = _bulkList.ToArray();
                    _bulkList.Clear();
                }
            }
            if (sendList)
                FireDataBulkChanged(bulkListCopy);
        }
    }
}
