/*
 * Declares the object context that connects to the SignalLog5Model store and hands out one query
 * root per entity set. The assembly attributes register the four relationships whose names the
 * entities' navigation properties look up. Signal has many AnalogValue and DigitalValue rows and
 * at most one SignalMetaData row, while Log and Signal link many-to-many. Each set property
 * creates its ObjectSet on first use and caches it for the life of the context. The AddTo methods
 * queue new entities for insertion on the next save.
 */
using System.Data.Objects;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using System.Xml.Serialization;
using System.Data.Metadata.Edm;
using System.Data.Objects.DataClasses;
using DRAVEVIO.Robotics.Paint.RobView.Database.SignalLog;

// The entity classes' model and its relationships, as the entities' own attributes name them.
[assembly: EdmSchema]
[assembly: EdmRelationship("SignalLog5Model", "FK_AnalogValue_Signal", "Signal", RelationshipMultiplicity.One, typeof(Signal), "AnalogValue", RelationshipMultiplicity.Many, typeof(AnalogValue), true)]
[assembly: EdmRelationship("SignalLog5Model", "FK_DigitalValue_Signal", "Signal", RelationshipMultiplicity.One, typeof(Signal), "DigitalValue", RelationshipMultiplicity.Many, typeof(DigitalValue), true)]
[assembly: EdmRelationship("SignalLog5Model", "LogSignal", "Log", RelationshipMultiplicity.Many, typeof(Log), "Signal", RelationshipMultiplicity.Many, typeof(Signal))]
[assembly: EdmRelationship("SignalLog5Model", "FK_SignalMetaData_Signal", "Signal", RelationshipMultiplicity.One, typeof(Signal), "SignalMetaData", RelationshipMultiplicity.ZeroOrOne, typeof(SignalMetaData), true)]

namespace DRAVEVIO.Robotics.Paint.RobView.Database.SignalLog
{
    /// <summary>
    /// Each constructor passes "SignalLog5Entities" as the default container name, so the bare
    /// entity set names used below resolve against it.
    /// </summary>
    public class SignalLog5Entities : ObjectContext
    {
        private ObjectSet<AnalogValue> _AnalogValue;
        private ObjectSet<DigitalValue> _DigitalValue;
        private ObjectSet<Log> _Log;
        private ObjectSet<Signal> _Signal;
        private ObjectSet<SignalMetaData> _SignalMetaData;

        /// <summary>
        /// Reads the connection string named SignalLog5Entities from the application configuration.
        /// </summary>
        public SignalLog5Entities()
            : base("name=SignalLog5Entities", "SignalLog5Entities")
        {
        }


        /// <summary>
        /// Accepts either a full entity connection string or a "name=..." reference to a configured
        /// one.
        /// </summary>
        public SignalLog5Entities(string connectionString)
            : base(connectionString, "SignalLog5Entities")
        {
        }

        /// <summary>
        /// Reuses an existing EntityConnection instead of building one from a string.
        /// </summary>
        public SignalLog5Entities(System.Data.EntityClient.EntityConnection connection)
            : base(connection, "SignalLog5Entities")
        {

        }

        public ObjectSet<AnalogValue> AnalogValue
        {
            get
            {
                // Built on first access and reused afterwards; the same cached pattern repeats for
                // every set below.
                if (_AnalogValue == null)
                {
                    _AnalogValue = base.CreateObjectSet<AnalogValue>("AnalogValue");
                }
                return _AnalogValue;
            }
        }

        public ObjectSet<DigitalValue> DigitalValue
        {
            get
            {
                if (_DigitalValue == null)
                {
                    _DigitalValue = base.CreateObjectSet<DigitalValue>("DigitalValue");
                }
                return _DigitalValue;
            }
        }

        public ObjectSet<Log> Log
        {
            get
            {
                if (_Log == null)
                {
                    _Log = base.CreateObjectSet<Log>("Log");
                }
                return _Log;
            }
        }

        public ObjectSet<Signal> Signal
        {
            get
            {
                if (_Signal == null)
                {
                    _Signal = base.CreateObjectSet<Signal>("Signal");
                }
                return _Signal;
            }
        }

        public ObjectSet<SignalMetaData> SignalMetaData
        {
            get
            {
                if (_SignalMetaData == null)
                {
                    _SignalMetaData = base.CreateObjectSet<SignalMetaData>("SignalMetaData");
                }
                return _SignalMetaData;
            }
        }

        /// <summary>
        /// AddObject puts the entity in the Added state under the named set; nothing reaches the
        /// store until SaveChanges runs.
        /// </summary>
        public void AddToAnalogValue(AnalogValue analogValue)
        {
            base.AddObject("AnalogValue", analogValue);
        }

        public void AddToDigitalValue(DigitalValue digitalValue)
        {
            base.AddObject("DigitalValue", digitalValue);
        }

        public void AddToLog(Log log)
        {
            base.AddObject("Log", log);
        }

        public void AddToSignal(Signal signal)
        {
            base.AddObject("Signal", signal);
        }

        public void AddToSignalMetaData(SignalMetaData signalMetaData)
        {
            base.AddObject("SignalMetaData", signalMetaData);
        }
    }
}
