/*
 * Maps one stored analog sample in the SignalLog5Model entity model to an Entity Framework entity
 * object that carries a signal id, a timestamp and a double reading. SignalId and Timestamp
 * together form the entity key. Every property write goes through ReportPropertyChanging and
 * ReportPropertyChanged, so an ObjectContext tracking the object records the change. The owning
 * Signal is reached through the relationship manager rather than through a stored field.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.Database.SignalLog
{
    /// <summary>
    /// The EdmEntityType attribute binds the class to the AnalogValue type of SignalLog5Model.
    /// DataContract with IsReference=true serializes a shared object once and refers back to it, so
    /// a Signal reached from several samples is not duplicated.
    /// </summary>
    [global::System.Data.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="SignalLog5Model", Name="AnalogValue")]
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [global::System.Serializable()]
    public class AnalogValue : global::System.Data.Objects.DataClasses.EntityObject
    {
        #region Factory Method
        
        /// <summary>
        /// Create a new AnalogValue object.
        /// </summary>
        /// <param name="signalId">Initial value of the SignalId property.</param>
        /// <param name="timestamp">Initial value of the Timestamp property.</param>
        /// <param name="value">Initial value of the Value property.</param>
        public static AnalogValue CreateAnalogValue(global::System.Int32 signalId, global::System.Int64 timestamp, global::System.Double value)
        {
            // Values are assigned through the public setters, so each one passes through change
            // reporting. The long timestamp converts implicitly to the nullable Timestamp
            // property.
            AnalogValue analogValue = new AnalogValue();
            analogValue.SignalId = signalId;
            analogValue.Timestamp = timestamp;
            analogValue.Value = value;
            return analogValue;
        }
        #endregion
        #region Primitive Properties
        
        /// <summary>
        /// SignalId and Timestamp are both marked as key properties, so a sample is identified by
        /// the pair; two readings of one signal at the same timestamp share one key.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty = true, IsNullable = false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Int32 SignalId
        {
            get
            {
                return _SignalId;
            }
            set
            {
                // The equality guard makes assigning the current id a no-op, with no change
                // notifications raised.
                if (_SignalId != value)
                {
                    ReportPropertyChanging("SignalId");
                    _SignalId = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("SignalId");
                }
            }
        }
        private global::System.Int32 _SignalId;
        
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty = true, IsNullable = false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Nullable<global::System.Int64> Timestamp
        {
            get
            {
                return _Timestamp;
            }
            set
            {
                // The nullable comparison treats two nulls as equal and a null against a number as
                // different, so only a real change is reported.
                if (_Timestamp != value)
                {
                    ReportPropertyChanging("Timestamp");
                    _Timestamp = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("Timestamp");
                }
            }
        }
        private global::System.Nullable<global::System.Int64> _Timestamp;
        
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Double Value
        {
            get
            {
                return _Value;
            }
            set
            {
                // Value has no equality guard, so every assignment, even of the same reading, is
                // reported to change tracking.
                ReportPropertyChanging("Value");
                _Value = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Value");
            }
        }
        private global::System.Double _Value;

        #endregion
        #region Navigation Properties
        
        /// <summary>
        /// Reads the related Signal through the FK_AnalogValue_Signal relationship; the result is
        /// null when that Signal is not loaded or attached.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmRelationshipNavigationPropertyAttribute("SignalLog5Model", "FK_AnalogValue_Signal", "Signal")]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Xml.Serialization.SoapIgnoreAttribute()]
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public Signal Signal
        {
            get
            {
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Signal>("SignalLog5Model.FK_AnalogValue_Signal", "Signal").Value;
            }
            set
            {
                ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Signal>("SignalLog5Model.FK_AnalogValue_Signal", "Signal").Value = value;
            }
        }
        
        /// <summary>
        /// Exposes the relationship's EntityReference itself, which callers use to load the Signal
        /// or read its key; Browsable(false) hides it from property grids.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public global::System.Data.Objects.DataClasses.EntityReference<Signal> SignalReference
        {
            get
            {
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Signal>("SignalLog5Model.FK_AnalogValue_Signal", "Signal");
            }
            set
            {
                // A null assignment is ignored, so the existing reference stays in place.
                if ((value != null))
                {
                    ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Signal>("SignalLog5Model.FK_AnalogValue_Signal", "Signal", value);
                }
            }
        }
        #endregion

    }
}
