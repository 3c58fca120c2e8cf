/*
 * Holds optional descriptive data for one signal: value limits, a unit and a display name, all of
 * which may be null. Its key SignalId has the same value as the owning Signal's key.
 * FK_SignalMetaData_Signal links the two as one to zero-or-one, so a signal can lack metadata but
 * metadata always belongs to a signal. Either side reaches the other through the relationship
 * manager. Every scalar setter brackets its assignment with change notifications so that the
 * object context records the edit.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.Database.SignalLog
{
    using System;
    using System.Data.Objects.DataClasses;
    using System.ComponentModel;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;

    /// <summary>
    /// IsReference preserves object identity, so the Signal back-pointer does not recurse during
    /// data contract serialization.
    /// </summary>
    [Serializable()]
    [DataContractAttribute(IsReference = true)]
    [EdmEntityTypeAttribute(NamespaceName="SignalLog5Model", Name="SignalMetaData")]
    public class SignalMetaData : EntityObject
    {
        /// <summary>
        /// The key is shared with Signal; the limits, unit and display name may all stay null.
        /// </summary>
        private int _SignalId;
        private Nullable<double> _MaxValue;
        private Nullable<double> _MinValue;
        private string _Unit;
        private string _DisplayName;

        /// <summary>
        /// Create a new SignalMetaData object.
        /// </summary>
        /// <param name="signalId">Initial value of the SignalId property.</param>
        public static SignalMetaData CreateSignalMetaData(int signalId)
        {
            // Only the key is set, so every optional column starts as null.
            return new SignalMetaData() { SignalId = signalId };
        }

        [DataMemberAttribute()]
        [EdmScalarPropertyAttribute(EntityKeyProperty = true, IsNullable = false)]
        public int SignalId
        {
            get { return _SignalId; }
            set
            {
                // Assigning the current key again is a no-op and reports nothing.
                if (_SignalId != value)
                {
                    ReportPropertyChanging("SignalId");
                    _SignalId = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("SignalId");
                }
            }
        }

        /// <summary>
        /// No check ties MaxValue to MinValue, so either may be null and the two may be set in any
        /// order.
        /// </summary>
        [DataMemberAttribute()]
        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = true)]
        public Nullable<double> MaxValue
        {
            get { return _MaxValue; }
            set
            {
                ReportPropertyChanging("MaxValue");
                _MaxValue = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("MaxValue");
            }
        }

        [DataMemberAttribute()]
        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = true)]
        public Nullable<double> MinValue
        {
            get { return _MinValue; }
            set
            {
                ReportPropertyChanging("MinValue");
                _MinValue = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("MinValue");
            }
        }

        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = true)]
        [DataMemberAttribute()]
        public string Unit
        {
            get { return _Unit; }
            set
            {
                ReportPropertyChanging("Unit");
                // Passing true lets SetValidValue accept null, matching IsNullable = true.
                _Unit = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Unit");
            }
        }

        [DataMemberAttribute()]
        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = true)]
        public string DisplayName
        {
            get { return _DisplayName; }
            set
            {
                ReportPropertyChanging("DisplayName");
                _DisplayName = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("DisplayName");
            }
        }

        /// <summary>
        /// Assigning null detaches this metadata from its signal, whereas the Reference setter
        /// below ignores null.
        /// </summary>
        [XmlIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("SignalLog5Model", "FK_SignalMetaData_Signal", "Signal")]
        [SoapIgnoreAttribute()]
        public Signal Signal
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Signal>("SignalLog5Model.FK_SignalMetaData_Signal", "Signal").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Signal>("SignalLog5Model.FK_SignalMetaData_Signal", "Signal").Value = value;
            }
        }

        /// <summary>
        /// Gives access to the reference itself, for example to load the signal or read its key; it
        /// is hidden from designers.
        /// </summary>
        [DataMemberAttribute()]
        [BrowsableAttribute(false)]
        public EntityReference<Signal> SignalReference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Signal>("SignalLog5Model.FK_SignalMetaData_Signal", "Signal");
            }
            set
            {
                if (value != null)
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Signal>("SignalLog5Model.FK_SignalMetaData_Signal", "Signal", value);
                }
            }
        }
    }
}
