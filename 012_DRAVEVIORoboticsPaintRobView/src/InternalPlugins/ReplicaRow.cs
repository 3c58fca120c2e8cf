/*
 * Holds one row of replica or cache activity: the time, a cache id, the operation name, a size and
 * a path.
 */
using System;

namespace DRAVEVIO.Robotics.Paint.RobView.InternalPlugins
{
    /// <summary>
    /// Plain data holder: the constructor takes every value and each property can be read and
    /// replaced later, with no checks for null strings or negative sizes.
    /// </summary>
    internal class ReplicaRow
    {
        #region [   Constructors    ]
        public ReplicaRow(DateTime now, string cahceId, string operation, long size, string path)
        {
            _time = now;
            _cahceId = cahceId;
            _operation = operation;
            _size = size;
            _path = path;
        }
        #endregion [   Constructors    ]

        #region [   Properties    ]
        public DateTime Time
        {
                    get { return _time; }
                    set { _time = value; }
        }

        public string CahceId
        {
                    get { return _cahceId; }
                    set { _cahceId = value; }
        }

        public string Operation
        {
                    get { return _operation; }
                    set { _operation = value; }
        }

        public long Size
        {
                    get { return _size; }
                    set { _size = value; }
        }

        public string Path
        {
                    get { return _path; }
                    set { _path = value; }
        }

 
        #endregion [   Properties    ]

        /// <summary>
        /// Backing fields; only the constructor and the property setters write them.
        /// </summary>
        private DateTime _time;
        private string _cahceId;
        private string _operation;
        private long _size;
        private string _path;



    }
}
