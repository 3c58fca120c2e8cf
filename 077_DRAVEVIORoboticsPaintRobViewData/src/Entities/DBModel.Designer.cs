namespace DRAVEVIO.Robotics.Paint.RobView.Database.EventLog.Entities
{
    #region Contexts
    
    public partial class DRAVEVIO_Robotics_Paint_RobView_DBEntities1 : global::System.Data.Objects.ObjectContext
    {
        #region Constructors
    
        /// <summary>
        /// Initializes a new DRAVEVIO_Robotics_Paint_RobView_DBEntities1 object using the connection string found in the 'DRAVEVIO_Robotics_Paint_RobView_DBEntities1' section of the application configuration file.
        /// </summary>
        public DRAVEVIO_Robotics_Paint_RobView_DBEntities1() : 
                base("name=DRAVEVIO_Robotics_Paint_RobView_DBEntities1", "DRAVEVIO_Robotics_Paint_RobView_DBEntities1")
        {
        }
    
        /// <summary>
        /// Initialize a new DRAVEVIO_Robotics_Paint_RobView_DBEntities1 object.
        /// </summary>
        public DRAVEVIO_Robotics_Paint_RobView_DBEntities1(string connectionString) : 
                base(connectionString, "DRAVEVIO_Robotics_Paint_RobView_DBEntities1")
        {
        }
    
        /// <summary>
        /// Initialize a new DRAVEVIO_Robotics_Paint_RobView_DBEntities1 object.
        /// </summary>
        public DRAVEVIO_Robotics_Paint_RobView_DBEntities1(global::System.Data.EntityClient.EntityConnection connection) : 
                base(connection, "DRAVEVIO_Robotics_Paint_RobView_DBEntities1")
        {
        }
        #endregion

        #region ObjectSet Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public global::System.Data.Objects.ObjectSet<CustomError> CustomError
        {
            get
            {
                if ((_CustomError == null))
                {
                    _CustomError = base.CreateObjectSet<CustomError>("CustomError");
                }
                return _CustomError;
            }
        }
        private global::System.Data.Objects.ObjectSet<CustomError> _CustomError;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public global::System.Data.Objects.ObjectSet<EventLogMessage> EventLogMessage
        {
            get
            {
                if ((_EventLogMessage == null))
                {
                    _EventLogMessage = base.CreateObjectSet<EventLogMessage>("EventLogMessage");
                }
                return _EventLogMessage;
            }
        }
        private global::System.Data.Objects.ObjectSet<EventLogMessage> _EventLogMessage;

        #endregion
        #region AddTo Methods
    
        /// <summary>
        /// Deprecated Method for adding a new object to the CustomError EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToCustomError(CustomError customError)
        {
            base.AddObject("CustomError", customError);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the EventLogMessage EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToEventLogMessage(EventLogMessage eventLogMessage)
        {
            base.AddObject("EventLogMessage", eventLogMessage);
        }

        #endregion
    }

    #endregion

    #region Entities
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [global::System.Data.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="EventLogModel", Name="CustomError")]
    [global::System.Serializable()]
    public partial class CustomError : global::System.Data.Objects.DataClasses.EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new CustomError object.
        /// </summary>
        /// <param name="customErrorId">Initial value of the CustomErrorId property.</param>
        /// <param name="errorNumber">Initial value of the ErrorNumber property.</param>
        /// <param name="customBody">Initial value of the CustomBody property.</param>
        /// <param name="type">Initial value of the Type property.</param>
        public static CustomError CreateCustomError(global::System.Int32 customErrorId, global::System.Int32 errorNumber, global::System.String customBody, global::System.Int32 type)
        {
            CustomError customError = new CustomError();
            customError.CustomErrorId = customErrorId;
            customError.ErrorNumber = errorNumber;
            customError.CustomBody = customBody;
            customError.Type = type;
            return customError;
        }

        #endregion

        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        public global::System.Int32 CustomErrorId
        {
            get
            {
                return _CustomErrorId;
            }
            set
            {
                if (_CustomErrorId != value)
                {
                    this.ReportPropertyChanging("CustomErrorId");
                    _CustomErrorId = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("CustomErrorId");
                }
            }
        }
        private global::System.Int32 _CustomErrorId;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        public global::System.Int32 ErrorNumber
        {
            get
            {
                return _ErrorNumber;
            }
            set
            {
                this.ReportPropertyChanging("ErrorNumber");
                _ErrorNumber = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("ErrorNumber");
            }
        }
        private global::System.Int32 _ErrorNumber;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        public global::System.String CustomBody
        {
            get
            {
                return _CustomBody;
            }
            set
            {
                this.ReportPropertyChanging("CustomBody");
                _CustomBody = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("CustomBody");
            }
        }
        private global::System.String _CustomBody;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        public global::System.Int32 Type
        {
            get
            {
                return _Type;
            }
            set
            {
                this.ReportPropertyChanging("Type");
                _Type = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("Type");
            }
        }
        private global::System.Int32 _Type;

        #endregion

    }
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [global::System.Data.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="EventLogModel", Name="EventLogMessage")]
    [global::System.Serializable()]
    public partial class EventLogMessage : global::System.Data.Objects.DataClasses.EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new EventLogMessage object.
        /// </summary>
        /// <param name="eventLogMessageId">Initial value of the EventLogMessageId property.</param>
        /// <param name="timeStamp">Initial value of the TimeStamp property.</param>
        /// <param name="source">Initial value of the Source property.</param>
        /// <param name="title">Initial value of the Title property.</param>
        /// <param name="number">Initial value of the Number property.</param>
        /// <param name="category">Initial value of the Category property.</param>
        /// <param name="severity">Initial value of the Severity property.</param>
        /// <param name="body">Initial value of the Body property.</param>
        /// <param name="status">Initial value of the Status property.</param>
        public static EventLogMessage CreateEventLogMessage(global::System.Int32 eventLogMessageId, global::System.DateTime timeStamp, global::System.String source, global::System.String title, global::System.Int32 number, global::System.Int32 category, global::System.Int32 severity, global::System.String body, global::System.Int32 status)
        {
            EventLogMessage eventLogMessage = new EventLogMessage();
            eventLogMessage.EventLogMessageId = eventLogMessageId;
            eventLogMessage.TimeStamp = timeStamp;
            eventLogMessage.Source = source;
            eventLogMessage.Title = title;
            eventLogMessage.Number = number;
            eventLogMessage.Category = category;
            eventLogMessage.Severity = severity;
            eventLogMessage.Body = body;
            eventLogMessage.Status = status;
            return eventLogMessage;
        }

        #endregion

        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        public global::System.Int32 EventLogMessageId
        {
            get
            {
                return _EventLogMessageId;
            }
            set
            {
                if (_EventLogMessageId != value)
                {
                    this.ReportPropertyChanging("EventLogMessageId");
                    _EventLogMessageId = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("EventLogMessageId");
                }
            }
        }
        private global::System.Int32 _EventLogMessageId;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        public global::System.DateTime TimeStamp
        {
            get
            {
                return _TimeStamp;
            }
            set
            {
                this.ReportPropertyChanging("TimeStamp");
                _TimeStamp = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("TimeStamp");
            }
        }
        private global::System.DateTime _TimeStamp;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        public global::System.String Source
        {
            get
            {
                return _Source;
            }
            set
            {
                this.ReportPropertyChanging("Source");
                _Source = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("Source");
            }
        }
        private global::System.String _Source;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        public global::System.String Title
        {
            get
            {
                return _Title;
            }
            set
            {
                this.ReportPropertyChanging("Title");
                _Title = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("Title");
            }
        }
        private global::System.String _Title;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        public global::System.Int32 Number
        {
            get
            {
                return _Number;
            }
            set
            {
                this.ReportPropertyChanging("Number");
                _Number = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("Number");
            }
        }
        private global::System.Int32 _Number;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        public global::System.Int32 Category
        {
            get
            {
                return _Category;
            }
            set
            {
                this.ReportPropertyChanging("Category");
                _Category = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("Category");
            }
        }
        private global::System.Int32 _Category;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        public global::System.Int32 Severity
        {
            get
            {
                return _Severity;
            }
            set
            {
                this.ReportPropertyChanging("Severity");
                _Severity = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("Severity");
            }
        }
        private global::System.Int32 _Severity;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        public global::System.String Body
        {
            get
            {
                return _Body;
            }
            set
            {
                this.ReportPropertyChanging("Body");
                _Body = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("Body");
            }
        }
        private global::System.String _Body;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        public global::System.Int32 Status
        {
            get
            {
                return _Status;
            }
            set
            {
                this.ReportPropertyChanging("Status");
                _Status = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("Status");
            }
        }
        private global::System.Int32 _Status;

        #endregion

    }

    #endregion

    
}
