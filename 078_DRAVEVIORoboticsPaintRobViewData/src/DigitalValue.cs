/*
 * Maps one stored on/off sample in the SignalLog5Model entity model to an Entity Framework entity
 * object that holds a signal id, a timestamp and a Boolean state. It mirrors the analog sample
 * type apart from the value's type and the relationship name. SignalId and Timestamp form a
 * composite entity key. Setters report each change to the tracking ObjectContext, and the owning
 * Signal is resolved through the relationship manager over FK_DigitalValue_Signal.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.Database.SignalLog
{
    /// <summary>
    /// The attribute ties the class to the DigitalValue type in SignalLog5Model. IsReference=true
    /// on the data contract keeps object identity when a graph is serialized, so one Signal shared
    /// by many samples is written once.
    /// </summary>
    [global::System.Data.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="SignalLog5Model", Name="DigitalValue")]
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [global::System.Serializable()]
    public class DigitalValue : global::System.Data.Objects.DataClasses.EntityObject
    {
        #region Factory Method
        
        /// <summary>
        /// Create a new DigitalValue object.
        /// </summary>
        /// <param name="signalId">Initial value of the SignalId property.</param>
        /// <param name="timestamp">Initial value of the Timestamp property.</param>
        /// <param name="value">Initial value of the Value property.</param>
        public static DigitalValue CreateDigitalValue(global::System.Int32 signalId, global::System.Int64 timestamp, global::System.Boolean value)
        {
            // Each field is set through its property setter, which raises change notifications.
            // The long argument widens to the nullable Timestamp.
            DigitalValue digitalValue = new DigitalValue();
            digitalValue.SignalId = signalId;
            digitalValue.Timestamp = timestamp;
            digitalValue.Value = value;
            return digitalValue;
        }
        #endregion
        #region Primitive Properties
        
        /// <summary>
        /// Marked as a key property together with Timestamp; one signal can hold a single state per
        /// timestamp under this key.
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
                // Assigning the value already held does nothing, so no changing or changed events
                // fire.
                if (_SignalId != value)
                {
                    ReportPropertyChanging("SignalId");
                    _SignalId = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("SignalId");
                }
            }
        }
        private global::System.Int32 _SignalId;
        
        /// <summary>
        /// Second half of the composite key; declared as Nullable&lt;Int64&gt; while the factory
        /// always supplies a number.
        /// </summary>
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
                // Lifted comparison on the nullable: null against null counts as equal, null
                // against a number counts as a change.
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
        public global::System.Boolean Value
        {
            get
            {
                return _Value;
            }
            set
            {
                // With no equality check, writing the same state again is still reported to change
                // tracking.
                ReportPropertyChanging("Value");
                _Value = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Value");
            }
        }
        private global::System.Boolean _Value;

        #endregion
        #region Navigation Properties
        
        /// <summary>
        /// Follows the FK_DigitalValue_Signal relationship and returns the EntityReference's Value,
        /// which stays null while the Signal is neither loaded nor attached.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmRelationshipNavigationPropertyAttribute("SignalLog5Model", "FK_DigitalValue_Signal", "Signal")]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Xml.Serialization.SoapIgnoreAttribute()]
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        public Signal Signal
        {
            get
            {
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Signal>("SignalLog5Model.FK_DigitalValue_Signal", "Signal").Value;
            }
            set
            {
                ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Signal>("SignalLog5Model.FK_DigitalValue_Signal", "Signal").Value = value;
            }
        }
        
        /// <summary>
        /// Returns the underlying EntityReference, used to load the Signal or read its key; it is
        /// kept out of property grids by Browsable(false).
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public global::System.Data.Objects.DataClasses.EntityReference<Signal> SignalReference
        {
            get
            {
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Signal>("SignalLog5Model.FK_DigitalValue_Signal", "Signal");
            }
            set
            {
                // Null is skipped here, leaving any existing reference untouched.
                if ((value != null))
                {
                    ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Signal>("SignalLog5Model.FK_DigitalValue_Signal", "Signal", value);
                }
            }
        }
        #endregion

    }
}
