namespace DRAVEVIO.Robotics.Paint.RobView.Controls.ProtoTypes
{
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;

    /// <summary>
    /// Integer tag whose writes are stored through the owning cell group whenever a machine was
    /// given at construction.
    /// </summary>
    internal class CellTag : ServerTagBase
    {
        /// <summary>
        /// The _internal value.
        /// </summary>
        private int _internalValue;
        private string tag;
        private IMachine _machine;
        private CellGroup _cellGroup;

        #region Constructors and Destructors
        
        /// <summary>
        /// Initializes a new instance of the <see cref="CellTag"/> class.
        /// </summary>
        /// <param name="name">
        /// The name.
        /// </param>
        public CellTag(string name, CellGroup cellGroup)
            : base(name)
        {
            _cellGroup = cellGroup;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CellTag"/> class.
        /// </summary>
        /// <param name="name">
        /// The name.
        /// </param>
        public CellTag(string name, IMachine machine, CellGroup cellGroup)
            : this(name, cellGroup)
        {
            _machine = machine;
        }

        #endregion

        #region Public Properties
        
        public IMachine Machine { get { return _machine; } }
        /// <summary>
        /// Gets or sets Value.
        /// </summary>
        public override object Value
        {
            get
            {
                return this.InternalValue;
            }

            set
            {
                // A value that does not parse as an integer is ignored, leaving the previous value
                // in place.
                int result = 0;

                if (int.TryParse(value.ToString(), out result))
                {
                    this.InternalValue = result;
                }
            }
        }
        #endregion

        /// <summary>
        /// Gets or sets InternalValue.
        /// </summary>
        public virtual int InternalValue
        {
            get
            {
                return _internalValue;
            }

            set
            {
                // SetValue already fires DataChanged, so each write through this property raises
                // the event twice.
                this.SetValue(value);
                this.FireDataChanged();
                // Only the machine-bound constructor sets the machine, so tags built without one
                // never call SaveTagValues.
                if (this.Machine != null) 
                {
                    _cellGroup.SaveTagValues();
                }
            }
        }
        
        #region Public Methods and Operators
        
        /// <summary>
        /// Updates the private field and the base _value together so both readers see the same
        /// number.
        /// </summary>
        internal virtual void SetValue(int value)
        {
            _internalValue = value;
            _value = value;
            this.FireDataChanged();
        }

        /// <summary>
        /// The unit.
        /// </summary>
        public override string Unit
        {
            get
            {
                return "Cell Group Tag";
            }
        }

        /// <summary>
        /// Gets Quality.
        /// </summary>
        public override TagQuality Quality
        {
            get
            {
                return TagQuality.Good;
            }
        }

        /// <summary>
        /// Sets the Value but does not create a log entry.
        /// </summary>
        /// <param name="value">
        /// The value.
        /// </param>
        public override void SetValueNoChangeLogEntry(object value)
        {
            // Routes through Value, so the same integer parsing and cell-group saving apply here
            // too.
            this.Value = value;
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>
        /// A string that represents the current object.
        /// </returns>
        public override string ToString()
        {
            return this.InternalValue.ToString();
        }

        #endregion
    }
}
