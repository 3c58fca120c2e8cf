/*
 * Maps one row of the Signal entity set to an object whose scalar setters report each change to
 * the object context, and adds helpers that read its recorded samples. The integer Type decides
 * whether GetAllValues and GetValues query the related AnalogValue rows or the DigitalValue rows.
 * Both build a store query from the navigation collection, so the owning context must still be
 * open when they run. Name is split around '@' into tag and server parts, and around its last '.'
 * for display. Navigation properties resolve through the relationship manager, using the
 * relationship names declared at assembly level.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.Database.SignalLog
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Data.Objects.DataClasses;
	using System.Linq;
	using System.Runtime.Serialization;
	using System.Xml.Serialization;

	/// <summary>
	/// Entity type bound to the SignalLog5Model conceptual model; IsReference keeps object identity
	/// and handles cycles, such as Signal to SignalMetaData and back, during data contract
	/// serialization.
	/// </summary>
	[Serializable()]
	[DataContractAttribute(IsReference = true)]
	[EdmEntityTypeAttribute(NamespaceName="SignalLog5Model", Name="Signal")]
	public class Signal : EntityObject
	{
        /// <summary>
        /// Backing fields for the persisted columns; change them only through the properties so
        /// that the context's change tracking sees each edit.
        /// </summary>
        private int _SignalId;
        private string _Name;
        private int _Type;

        public Signal()
        {
        }

        /// <summary>
        /// Copies only the name, writing the field directly so no change is reported; the key, the
        /// type and all relationships keep their defaults.
        /// </summary>
        public Signal(Signal signal)
        {
            this._Name = signal.Name;
        }

        public SignalType SignalType
        {
            // The cast has no range check, so an integer with no matching member comes back as an
            // unnamed SignalType value.
            get { return (SignalType)this.Type; }
            set { this.Type = (int)value; }
        }

        public string GetDisplayName()
        {
            // For "Robot1.Speed", LastIndexOf finds the dot at index 6 and the result is ".Speed",
            // dot included; a name without a dot is returned whole, and a null Name throws here.
            if (this.Name.Contains("."))
            {
                return this.Name.Substring(this.Name.LastIndexOf("."));
            }
            else
            {
                return Name;
            }
        }

        public List<TimeAndValue> GetAllValues(Log log)
        {
            // Any type other than Analog takes the digital branch, not just Digital.
            if (this.SignalType == SignalType.Analog)
            {
                // CreateSourceQuery builds a query against the store instead of loading the whole
                // collection, and only samples stamped strictly after the log's Start are
                // returned.
                var query = from i in this.AnalogValue.CreateSourceQuery() where i.Timestamp > log.Start select new TimeAndValue() { Value = i.Value, Ticks = i.Timestamp.Value };

                return query.ToList();
            }
            else
            {
                // Digital samples become 1 for true and 0 for false, so both kinds share the same
                // TimeAndValue shape.
                var query = from i in this.DigitalValue.CreateSourceQuery() where i.Timestamp > log.Start select new TimeAndValue() { Value = i.Value ? 1 : 0, Ticks = i.Timestamp.Value };

                return query.ToList();
            }
        }

        /// <summary>
        /// Both bounds are inclusive and are compared as DateTime ticks against the stored
        /// timestamp, so a start of 10:00 and an end of 10:05 keep a sample stamped exactly 10:05.
        /// </summary>
        public List<TimeAndValue> GetValues(Log log, DateTime start, DateTime end)
        {
            if (this.SignalType == SignalType.Analog)
            {
                var query = from i in this.AnalogValue.CreateSourceQuery() where i.Timestamp >= start.Ticks && i.Timestamp <= end.Ticks select new TimeAndValue() { Value = i.Value, Ticks = i.Timestamp.Value };

                return query.ToList();
            }
            else
            {
                var query = from i in this.DigitalValue.CreateSourceQuery() where i.Timestamp >= start.Ticks && i.Timestamp <= end.Ticks select new TimeAndValue() { Value = i.Value ? 1 : 0, Ticks = i.Timestamp.Value };

                return query.ToList();
            }
        }


        public override string ToString()
        {
            return this.Name;
        }

        /// <summary>
        /// For "Spray@Server1", IndexOf returns 5 and the tag is "Spray"; with no '@', IndexOf
        /// returns -1 and Substring throws ArgumentOutOfRangeException.
        /// </summary>
        public string GetTagName()
        {
            return this.Name.Substring(0, this.Name.IndexOf("@"));
        }

        /// <summary>
        /// Takes everything after the first '@', so "Spray@Server1" yields "Server1"; with no '@'
        /// the start index becomes 0 and the whole name is returned.
        /// </summary>
        public string GetServerName()
        {
            return this.Name.Substring(this.Name.IndexOf("@") + 1);
        }

        /// <summary>
        /// Goes through the property setters, so each value is validated and reported like any
        /// other change.
        /// </summary>
        public static Signal CreateSignal(int signalId, string name, int type)
        {
            return new Signal() { SignalId = signalId, Name = name, Type = type };
        }

        [DataMemberAttribute()]
        [EdmScalarPropertyAttribute(EntityKeyProperty = true, IsNullable = false)]
        public int SignalId
        {
            get { return this._SignalId; }
            set
            {
                // Only a real change is reported, unlike Name and Type, which report on every
                // assignment.
                if (this._SignalId != value)
                {
                    this.ReportPropertyChanging("SignalId");
                    this._SignalId = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("SignalId");
                }
            }
        }

        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = false)]
        [DataMemberAttribute()]
        public string Name
        {
            get { return this._Name; }
            set
            {
                this.ReportPropertyChanging("Name");
                // Passing false makes SetValidValue reject null, matching IsNullable = false on
                // this column.
                this._Name = StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("Name");
            }
        }

        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = false)]
        [DataMemberAttribute()]
        public int Type
        {
            get { return this._Type; }
            set
            {
                this.ReportPropertyChanging("Type");
                this._Type = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("Type");
            }
        }

        /// <summary>
        /// The getter returns the context-tracked collection for this end of FK_AnalogValue_Signal;
        /// the setter only attaches a supplied collection through InitializeRelatedCollection and
        /// ignores null.
        /// </summary>
        [SoapIgnoreAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("SignalLog5Model", "FK_AnalogValue_Signal", "AnalogValue")]
        [XmlIgnoreAttribute()]
        [DataMemberAttribute()]
        public EntityCollection<AnalogValue> AnalogValue
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<AnalogValue>("SignalLog5Model.FK_AnalogValue_Signal", "AnalogValue");
            }
            set
            {
                if (value != null)
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<AnalogValue>("SignalLog5Model.FK_AnalogValue_Signal", "AnalogValue", value);
                }
            }
        }

        [SoapIgnoreAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("SignalLog5Model", "FK_DigitalValue_Signal", "DigitalValue")]
        [XmlIgnoreAttribute()]
        [DataMemberAttribute()]
        public EntityCollection<DigitalValue> DigitalValue
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<DigitalValue>("SignalLog5Model.FK_DigitalValue_Signal", "DigitalValue");
            }
            set
            {
                if (value != null)
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<DigitalValue>("SignalLog5Model.FK_DigitalValue_Signal", "DigitalValue", value);
                }
            }
        }

        /// <summary>
        /// LogSignal is many-to-many, so one signal can appear in several logs and each log holds
        /// many signals.
        /// </summary>
        [XmlIgnoreAttribute()]
        [DataMemberAttribute()]
        [SoapIgnoreAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("SignalLog5Model", "LogSignal", "Log")]
        public EntityCollection<Log> Log
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<Log>("SignalLog5Model.LogSignal", "Log");
            }
            set
            {
                if (value != null)
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<Log>("SignalLog5Model.LogSignal", "Log", value);
                }
            }
        }

        [EdmRelationshipNavigationPropertyAttribute("SignalLog5Model", "FK_SignalMetaData_Signal", "SignalMetaData")]
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        public SignalMetaData SignalMetaData
        {
            get
            {
                // This setter has no null guard, so assigning null unlinks the metadata row; the
                // Reference setter below ignores null instead.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<SignalMetaData>("SignalLog5Model.FK_SignalMetaData_Signal", "SignalMetaData").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<SignalMetaData>("SignalLog5Model.FK_SignalMetaData_Signal", "SignalMetaData").Value = value;
            }
        }

        /// <summary>
        /// Exposes the reference object itself, for example to load the metadata or read its key
        /// without loading it; it is hidden from property grids.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<SignalMetaData> SignalMetaDataReference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<SignalMetaData>("SignalLog5Model.FK_SignalMetaData_Signal", "SignalMetaData");
            }
            set
            {
                if (value != null)
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<SignalMetaData>("SignalLog5Model.FK_SignalMetaData_Signal", "SignalMetaData", value);
                }
            }
        }
    }
}
