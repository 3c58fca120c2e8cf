/*
 * Mirrors the state of an Upgrade cartridge station on a paint controller and sends it commands. A
 * data-server group is created lazily, the first time BasePlate, Cartridges or IFSes is read. Its
 * group callback copies each Rapid and IO tag into a cached field and then raises the arm, data
 * and state events. The cartridge and IFS array tags have their own callbacks, which build or
 * refresh Cartridge and IFS objects in place. A state change also recomputes
 * SemiAutomaticOperation from the handler state and the selected-material tags. Commands are
 * packed into small integer arrays and passed through SendPCPCommand, and Dispose tears the group
 * down again.
 */
using System;
using System.Collections.Generic;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint.Options.CBS;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Data;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
using System.Globalization;


namespace DRAVEVIO.Robotics.Paint.RobView.Process.Paint.Options.CBS
{
    class CBSUpgrade : ICBS
    {
        /// <summary>
        /// Each name here is both passed to AddTag in SetupSignals and compared with tag.Name in
        /// m_CBSGroup_OnDataUpdate. The constant is the only link between a controller tag and the
        /// cached field it updates, so renaming one silently stops that field from updating.
        /// </summary>
        const string HANDLER_STATE_TAGNAME = "Rapid.mctask1.cbsglob.nHandlerState";
        const string CARTRIDGES_TAGNAME = "Rapid.mctask1.cbsdata.Cartridge";
        const string IFSES_TAGNAME = "Rapid.mctask1.cbsdata.IFS";
        const string ARM_DISTANCE_TAGNAME = "IO.Analog.H1PosXAct";
        const string ARM_ANGLEAXIS_TAGNAME = "IO.Analog.H1AngleAxisActPos";
        const string GRIP_UPSENSOR_TAGNAME = "IO.Digital.H1UpGripS";
        const string GRIP_DOWNSENSOR_TAGNAME = "IO.Digital.H1DownGripS";
        const string GRIP_LEFTOPENSENSOR_TAGNAME = "IO.Digital.H1OpenGripLeftS";
        const string GRIP_LEFTCLOSEDSENSOR_TAGNAME = "IO.Digital.H1ClsGripLeftS";
        const string GRIP_RIGHTOPENSENSOR_TAGNAME = "IO.Digital.H1OpenGripRightS";
        const string GRIP_RIGHTCLOSEDSENSOR_TAGNAME = "IO.Digital.H1ClsGripRightS";
        const string GRIP_RIGHTCARTRIDGESENSOR_TAGNAME = "IO.Digital.H1CartRightS";
        const string GRIP_LEFTCARTRIDGESENSOR_TAGNAME = "IO.Digital.H1CartLeftS";
        const string SERVOENABLE_ANGLEAXIS_TAGNAME = "IO.Digital.H1AngleAxisEn";
        const string BRAKE_ANGLEAXIS_TAGNAME = "IO.Digital.H1AngleAxisBrake";
        const string VACUUM_TAGNAME = "IO.Digital.A1Vacuum";
        const string VACUUMPS_TAGNAME = "IO.Digital.A1VacuumPS";
        const string REMOVEAIR_TAGNAME = "IO.Digital.A1Remove";
        /// <summary>
        /// The six unlock flags are the only inputs to StationLockState, and they cover addresses
        /// 102 to 107.
        /// </summary>
        const string H1UNLOCKIFS102_TAGNAME = "IO.Digital.H1UnlockIFS102";
        const string H1UNLOCKIFS103_TAGNAME = "IO.Digital.H1UnlockIFS103";
        const string H1UNLOCKIFS104_TAGNAME = "IO.Digital.H1UnlockIFS104";
        const string H1UNLOCKIFS105_TAGNAME = "IO.Digital.H1UnlockIFS105";
        const string H1UNLOCKIFS106_TAGNAME = "IO.Digital.H1UnlockIFS106";
        const string H1UNLOCKIFS107_TAGNAME = "IO.Digital.H1UnlockIFS107";
        /// <summary>
        /// These three tags are added to the group but have no branch in the group update loop.
        /// FireStateChanged reads their Value directly when it derives the operation mode.
        /// </summary>
        const string SELECTEDMATERIALINDEX_TAGNAME = "Rapid.mctask1.mcglobal.nSelMtrlIndex";
        const string SELECTEDMATERIALOPTION1_TAGNAME = "Rapid.mctask1.mcglobal.nSelMtrlOption1";
        const string SELECTEDMATERIALOPTION2_TAGNAME = "Rapid.mctask1.mcglobal.nSelMtrlOption2";
        /// <summary>
        /// Tag handles stay null until SetupSignals runs, and DisposeSignals does not reset them.
        /// </summary>
        IDataServerTag m_HandlerStateTag;
        // cartridges in CBS is an array of records
        // each record has an integer (material), a float number (cartridge volume), 
        // an integer (last fill time), another float number used for 
        // calculating remaining volume in the cartridge, other integer fields include 
        // number of times of filling, cleaning, ft cleaning etc.
        IDataServerTag m_CartridgesTag;

        // Like cartridgesTag, IFSTag is an array of records
        IDataServerTag m_IFSesTag;

        IDataServerTag m_ArmDistanceTag;
        IDataServerTag m_ArmAngleAxisTag;
        IDataServerTag m_GripUpSensorTag;
        IDataServerTag m_GripDownSensorTag;
        IDataServerTag m_GripLeftOpenSensorTag;
        IDataServerTag m_GripLeftClosedSensorTag;
        IDataServerTag m_GripRightOpenSensorTag;
        IDataServerTag m_GripRightClosedSensorTag;
        IDataServerTag m_GripRightCartridgeSensorTag;
        IDataServerTag m_GripLeftCartridgeSensorTag;
        IDataServerTag m_ServoEnable_AngleAxis_Tag;
        IDataServerTag m_Brake_AngleAxis_Tag;
        
        IDataServerTag m_VacuumTag;
        IDataServerTag m_VacuumPSTag;
        
        IDataServerTag m_RemoveAirTag;
        IDataServerTag m_H1UnlockIFS102Tag;
        IDataServerTag m_H1UnlockIFS103Tag;
        IDataServerTag m_H1UnlockIFS104Tag;
        IDataServerTag m_H1UnlockIFS105Tag;
        IDataServerTag m_H1UnlockIFS106Tag;
        IDataServerTag m_H1UnlockIFS107Tag;
        IDataServerTag m_SelectedMaterialIndexTag;
        IDataServerTag m_SelectedMaterialOption1Tag;
        IDataServerTag m_SelectedMaterialOption2Tag;
        /// <summary>
        /// Either m_Machine or its Controller may be null. SetupSignals then creates nothing, and
        /// SendPCPCommand returns NoCommand without sending.
        /// </summary>
        IMachine m_Machine;
        
        Paint m_Paint;
        IDataServerGroup m_CBSGroup;

        private event ChangedDelegate m_OnArmChanged;
        /// <summary>
        /// Every public event in this class uses the same custom add accessor. The new handler is
        /// invoked once, synchronously, with this instance before it is stored, so a subscriber
        /// reads current values without waiting for the next change.
        /// </summary>
        public event ChangedDelegate OnArmChanged
        {
            // If that first call throws, the exception reaches the subscriber and the += below
            // never runs, so the handler is not added.
            add
            {
                // Call event to get inital value
                value(this);
                m_OnArmChanged += value;
            }
            remove
            {
                // Removing a handler that was never added leaves the delegate unchanged, because
                // that is how delegate subtraction behaves.
                m_OnArmChanged -= value;
            }
        }

        /// <summary>
        /// Raised from the group update when arm distance, servo enable, either brake flag, vacuum,
        /// vacuum PS, remove-air or any of the six unlock flags changes.
        /// </summary>
        private event ChangedDelegate m_OnCBSDataChanged;
        public event ChangedDelegate OnCBSDataChanged
        {
            add
            {
                // Call event to get inital value
                value(this);
                m_OnCBSDataChanged += value;
            }
            remove
            {
                m_OnCBSDataChanged -= value;
            }
        }

        /// <summary>
        /// Raised only when the handler state tag changes. Its raiser also recomputes
        /// SemiAutomaticOperation.
        /// </summary>
        private event ChangedDelegate m_OnStateChanged;
        public event ChangedDelegate OnStateChanged
        {
            add
            {
                // Call event to get inital value
                value(this);
                m_OnStateChanged += value;
            }
            remove
            {
                m_OnStateChanged -= value;
            }
        }

        /// <summary>
        /// Event fires when data for cartridges state changes
        /// </summary>
        private event ChangedDelegate m_OnCartridgeChanged;
        /// <summary>
        /// Raised after every successful cartridge array update, even when no field of any
        /// cartridge actually changed.
        /// </summary>
        public event ChangedDelegate OnCartridgeChanged
        {
            add
            {
                // Call event to get inital value
                value(this);
                m_OnCartridgeChanged += value;
            }
            remove
            {
                m_OnCartridgeChanged -= value;
            }
        }

        /// <summary>
        /// Raised after every successful IFS array update, under the same rule as the cartridge
        /// event.
        /// </summary>
        private event ChangedDelegate m_OnIFSChanged;
        /// <summary>
        /// Event fires when data for IFSes state changes
        /// </summary>
        public event ChangedDelegate OnIFSChanged
        {
            add
            {
                // Call event to get inital value
                value(this);
                m_OnIFSChanged += value;
            }
            remove
            {
                m_OnIFSChanged -= value;
            }
        }

        /// <summary>
        /// Raised by the SemiAutomaticOperation setter, and only when the derived value differs
        /// from the previous one.
        /// </summary>
        private event ChangedDelegate m_OnSemiAutomaticOperationChanged;
        /// <summary>
        /// Event fires when data for SemiAutomaticOperation state changes
        /// </summary>
        public event ChangedDelegate OnSemiAutomaticOperationChanged
        {
            add
            {
                // Call event to get inital value
                value(this);
                m_OnSemiAutomaticOperationChanged += value;
            }
            remove
            {
                m_OnSemiAutomaticOperationChanged -= value;
            }
        }

        /// <summary>
        /// Starts as idle and is written only by the group update. There the integer from the
        /// controller is cast directly, so a number with no matching enum member is stored as it
        /// is.
        /// </summary>
        private HandlerState m_State = HandlerState.HANDLER_IDLE;
        public HandlerState State
        {
            get
            {
                return m_State;
            }
        }

        /// <summary>
        /// Fixed for this class, and read back through the CBSType property.
        /// </summary>
        CBSType _cbsType = CBSType.Upgrade;

        /// <summary>
        /// Class for communicating with Upgrade CBS
        /// </summary>
        /// <param name="machine">The machine to which this CBS is attached</param>
        internal CBSUpgrade(IMachine machine, Paint paint)
        {
            // The decimal separator is fixed to "." so that record fields such as "12.5" parse as
            // 12.5 whatever the thread culture is. The constructor does not touch the data server,
            // because signals are set up later on first property access.
            m_FormatProvider = new NumberFormatInfo();
            m_FormatProvider.NumberDecimalSeparator = ".";

            m_Machine = machine;
            m_Paint = paint;
        }

        /// <summary>
        /// Sets up data signals needed for the class
        /// </summary>
        private void SetupSignals()
        {
            // The m_CBSGroup == null check makes this run only once per group lifetime. It runs
            // again only after DisposeSignals has cleared the group.
            if (m_Machine != null && m_Machine.Controller != null && m_CBSGroup == null)
            {
                m_CBSGroup = m_Machine.Controller.DataServer.AddServerGroup("CBS Signals");
                // The group callback is attached before any tag is added, and the group is
                // activated only at the end of this block.
                m_CBSGroup.OnGroupUpdate += new GroupUpdateCallback(m_CBSGroup_OnDataUpdate);

                m_HandlerStateTag = m_CBSGroup.AddTag(HANDLER_STATE_TAGNAME);
                m_ArmDistanceTag = m_CBSGroup.AddTag(ARM_DISTANCE_TAGNAME);
                m_ArmAngleAxisTag = m_CBSGroup.AddTag(ARM_ANGLEAXIS_TAGNAME);
                m_GripUpSensorTag = m_CBSGroup.AddTag(GRIP_UPSENSOR_TAGNAME);
                m_GripDownSensorTag = m_CBSGroup.AddTag(GRIP_DOWNSENSOR_TAGNAME);
                m_GripLeftOpenSensorTag = m_CBSGroup.AddTag(GRIP_LEFTOPENSENSOR_TAGNAME);
                m_GripLeftClosedSensorTag = m_CBSGroup.AddTag(GRIP_LEFTCLOSEDSENSOR_TAGNAME);
                m_GripRightOpenSensorTag = m_CBSGroup.AddTag(GRIP_RIGHTOPENSENSOR_TAGNAME);
                m_GripRightClosedSensorTag = m_CBSGroup.AddTag(GRIP_RIGHTCLOSEDSENSOR_TAGNAME);
                m_GripRightCartridgeSensorTag = m_CBSGroup.AddTag(GRIP_RIGHTCARTRIDGESENSOR_TAGNAME);
                m_GripLeftCartridgeSensorTag = m_CBSGroup.AddTag(GRIP_LEFTCARTRIDGESENSOR_TAGNAME);
                m_ServoEnable_AngleAxis_Tag = m_CBSGroup.AddTag(SERVOENABLE_ANGLEAXIS_TAGNAME);
                m_Brake_AngleAxis_Tag = m_CBSGroup.AddTag(BRAKE_ANGLEAXIS_TAGNAME);
                m_VacuumTag = m_CBSGroup.AddTag(VACUUM_TAGNAME);
                m_VacuumPSTag = m_CBSGroup.AddTag(VACUUMPS_TAGNAME);
                m_RemoveAirTag = m_CBSGroup.AddTag(REMOVEAIR_TAGNAME);
                m_H1UnlockIFS102Tag = m_CBSGroup.AddTag(H1UNLOCKIFS102_TAGNAME);
                m_H1UnlockIFS103Tag = m_CBSGroup.AddTag(H1UNLOCKIFS103_TAGNAME);
                m_H1UnlockIFS104Tag = m_CBSGroup.AddTag(H1UNLOCKIFS104_TAGNAME);
                m_H1UnlockIFS105Tag = m_CBSGroup.AddTag(H1UNLOCKIFS105_TAGNAME);
                m_H1UnlockIFS106Tag = m_CBSGroup.AddTag(H1UNLOCKIFS106_TAGNAME);
                m_H1UnlockIFS107Tag = m_CBSGroup.AddTag(H1UNLOCKIFS107_TAGNAME);
                m_SelectedMaterialIndexTag = m_CBSGroup.AddTag(SELECTEDMATERIALINDEX_TAGNAME);
                m_SelectedMaterialOption1Tag = m_CBSGroup.AddTag(SELECTEDMATERIALOPTION1_TAGNAME);
                m_SelectedMaterialOption2Tag = m_CBSGroup.AddTag(SELECTEDMATERIALOPTION2_TAGNAME);


                // The cartridge and IFS array tags get their own per-tag callbacks. The group loop
                // has no branch for their names and ignores them.
                m_CartridgesTag = m_CBSGroup.AddTag(CARTRIDGES_TAGNAME);
                m_CartridgesTag.OnDataChanged += new DataChangeCallback(m_CartridgesTag_OnDataUpdate);

                m_IFSesTag = m_CBSGroup.AddTag(IFSES_TAGNAME);
                m_IFSesTag.OnDataChanged += new DataChangeCallback(m_IFSesTag_OnDataUpdate);

                // The group is activated only after every tag and callback is in place, so the
                // first update already sees the full tag set.
                m_CBSGroup.Active = true;

                // BasePlate receives this instance. The BasePlate getter uses whether m_BasePlate
                // is null to decide if setup is still needed.
                m_BasePlate = new BasePlate(this);
            }
        }

        #region ICBS Members

        /// <summary>
        /// Always Upgrade, because _cbsType is never reassigned.
        /// </summary>
        public CBSType CBSType
        {
            get
            {
                return _cbsType;
            }
        }

        /// <summary>
        /// Holds the last value converted from the arm distance analog tag. Until the first group
        /// update it is 0.
        /// </summary>
        double m_ArmDistance;
        /// <summary>
        /// The distance of the arm in the CBS (counter distance from turntable)
        /// </summary>
        public double ArmDistance
        {
            get
            {
                return m_ArmDistance;
            }
        }

        /// <summary>
        /// Holds the last value converted from the angle-axis analog tag. A change to it raises
        /// OnArmChanged.
        /// </summary>
        double m_ArmAngleAxisPos = 0.0;
        /// <summary>
        /// The arm position in the CBS (0 to 2*PI radians)
        /// </summary>
        public double ArmAnglePosition
        {
            get
            {
                return m_ArmAngleAxisPos;
            }
        }

        const double VERTICAL_ARM_UP_VALUE = 495;
        const double VERTICAL_ARM_DOWN_VALUE = 5;
        public double ArmVerticalPosition
        {
            get
            {
                return -1;
            }
        }

        /// <summary>
        /// All of these cached flags start false and are written only by m_CBSGroup_OnDataUpdate.
        /// Before the first update, every sensor reads false and every station from 102 to 107
        /// reports as locked.
        /// </summary>
        bool m_GripUpSensor = false;
        bool m_GripDownSensor = false;
        bool m_GripLeftOpenSensor = false;
        bool m_GripLeftClosedSensor = false;
        bool m_GripRightOpenSensor = false;
        bool m_GripRightClosedSensor = false;
        bool m_GripRightCartridgeSensor = false;
        bool m_GripLeftCartridgeSensor = false;
        bool m_ServoEnable_AngleAxis = false;
        bool m_Brake_AngleAxis = false;
        bool m_Vacuum = false;
        bool m_VacuumPS = false;
        bool m_RemoveAir = false;
        bool m_H1UnlockIFS102 = false;
        bool m_H1UnlockIFS103 = false;
        bool m_H1UnlockIFS104 = false;
        bool m_H1UnlockIFS105 = false;
        bool m_H1UnlockIFS106 = false;
        bool m_H1UnlockIFS107 = false;
        public bool GripUpSensor
        {
            get
            {
                return m_GripUpSensor;
            }
        }

        public bool GripDownSensor
        {
            get
            {
                return m_GripDownSensor;
            }
        }
        public bool GripLeftOpenSensor
        {
            get
            {
                return m_GripLeftOpenSensor;
            }
        }
        public bool GripLeftClosedSensor
        {
            get
            {
                return m_GripLeftClosedSensor;
            }
        }
        public bool GripRightOpenSensor
        {
            get
            {
                return m_GripRightOpenSensor;
            }
        }
        public bool GripRightClosedSensor
        {
            get
            {
                return m_GripRightClosedSensor;
            }
        }
        public bool GripRightCartridgeSensor
        {
            get
            {
                return m_GripRightCartridgeSensor;
            }
        }
        public bool GripLeftCartridgeSensor
        {
            get
            {
                return m_GripLeftCartridgeSensor;
            }
        }
        public bool ServoEnable
        {
            get
            {
                return m_ServoEnable_AngleAxis;
            }
        }

        public bool BrakeAngleAxis
        {
            get
            {
                return m_Brake_AngleAxis;
            }
        }

        public bool BrakeVerticalAxis
        {
            get
            {
                return false;
            }
        }

        public bool Calibrated
        {
            get
            {
                return false;
            }
        }

        public bool Vacuum
        {
            get
            {
                return m_Vacuum;
            }
        }

        public bool VacuumPS
        {
            get
            {
                return m_VacuumPS;
            }
        }

        public bool RemoveAir
        {
            get
            {
                return m_RemoveAir;
            }
        }

        /// <summary>
        /// The data server group holding the CBS signals
        /// </summary>
        public IDataServerGroup CBS_DataServerGroup
        {
            // Returns null until SetupSignals has created the group, and again after Dispose.
            get
            {
                return m_CBSGroup;
            }
        }

        /// <summary>
        /// This value is derived, not read from a tag. It is updated only through the private
        /// setter, from FireStateChanged.
        /// </summary>
        private SemiAutomaticOperation m_SemiAutomaticOperation;
        public SemiAutomaticOperation SemiAutomaticOperation
        {
            get { return m_SemiAutomaticOperation; }
            // The event fires only on a real change, so repeated state updates that map to the
            // same operation raise nothing.
            private set
            {
                if (m_SemiAutomaticOperation != value)
                {
                    m_SemiAutomaticOperation = value;
                    FireSemiAutomaticOperationChanged();
                }
            }
        }

        #endregion

        /// <summary>
        /// Runs for every group update. It walks all tags, converts each one it recognises, stores
        /// the new value and records which of three events is due, then raises each due event once
        /// after the loop.
        /// </summary>
        void m_CBSGroup_OnDataUpdate(IDataServerGroup group)
        {
            try
            {
                // The flags collect changes so that each event fires at most once per update. They
                // fire only after every tag has been stored, so handlers see a consistent
                // snapshot.
                bool fireArmChanged = false;
                bool fireDataChanged = false;
                bool fireStateChanged = false;

                // handle changes in state, e.g. station locked go from true to false:
                foreach (IDataServerTag tag in group.TagList)
                {
                    // Arm distance changes raise OnCBSDataChanged, not OnArmChanged. The angle
                    // axis and the eight grip sensors below are the inputs that raise
                    // OnArmChanged.
                    if (tag.Name == ARM_DISTANCE_TAGNAME)
                    {
                        double newArmDistance = Convert.ToDouble(tag.Value);

                        if (newArmDistance != m_ArmDistance)
                        {
                            fireDataChanged = true;
                        }

                        m_ArmDistance = newArmDistance;
                    }
                    else if (tag.Name == ARM_ANGLEAXIS_TAGNAME)
                    {
                        double newArmAngleAxisPos= Convert.ToDouble(tag.Value);

                        if (newArmAngleAxisPos != m_ArmAngleAxisPos)
                        {
                            fireArmChanged = true;
                        }

                        m_ArmAngleAxisPos = newArmAngleAxisPos;
                    }
                    else if (tag.Name == GRIP_UPSENSOR_TAGNAME)
                    {
                        // Each grip sensor branch follows one pattern: convert, compare with the
                        // cached flag, mark an arm change if it differs, then store the new value.
                        // For example, a value going from false to true sets fireArmChanged, and
                        // true to true sets nothing.
                        bool newGripUpSensor= Convert.ToBoolean(tag.Value);

                        if (newGripUpSensor != m_GripUpSensor)
                        {
                            fireArmChanged = true;
                        }

                        m_GripUpSensor = newGripUpSensor;
                    }
                    else if (tag.Name == GRIP_DOWNSENSOR_TAGNAME)
                    {
                        bool newGripDownSensor= Convert.ToBoolean(tag.Value);

                        if (newGripDownSensor != m_GripDownSensor)
                        {
                            fireArmChanged = true;
                        }

                        m_GripDownSensor = newGripDownSensor;
                    }
                    else if (tag.Name == GRIP_LEFTOPENSENSOR_TAGNAME)
                    {
                        bool newGripLeftOpenSensor= Convert.ToBoolean(tag.Value);

                        if (newGripLeftOpenSensor != m_GripLeftOpenSensor)
                        {
                            fireArmChanged = true;
                        }

                        m_GripLeftOpenSensor = newGripLeftOpenSensor;
                    }
                    else if (tag.Name == GRIP_LEFTCLOSEDSENSOR_TAGNAME)
                    {
                        bool newGripLeftClosedSensor= Convert.ToBoolean(tag.Value);

                        if (newGripLeftClosedSensor != m_GripLeftClosedSensor)
                        {
                            fireArmChanged = true;
                        }

                        m_GripLeftClosedSensor = newGripLeftClosedSensor;
                    }
                    else if (tag.Name == GRIP_RIGHTOPENSENSOR_TAGNAME)
                    {
                        bool newGripRightOpenSensor= Convert.ToBoolean(tag.Value);

                        if (newGripRightOpenSensor != m_GripRightOpenSensor)
                        {
                            fireArmChanged = true;
                        }

                        m_GripRightOpenSensor = newGripRightOpenSensor;
                    }
                    else if (tag.Name == GRIP_RIGHTCLOSEDSENSOR_TAGNAME)
                    {
                        bool newGripRightClosedSensor= Convert.ToBoolean(tag.Value);

                        if (newGripRightClosedSensor != m_GripRightClosedSensor)
                        {
                            fireArmChanged = true;
                        }

                        m_GripRightClosedSensor = newGripRightClosedSensor;
                    }
                    else if (tag.Name == GRIP_RIGHTCARTRIDGESENSOR_TAGNAME)
                    {
                        bool newGripRightCartridgeSensor= Convert.ToBoolean(tag.Value);

                        if (newGripRightCartridgeSensor != m_GripRightCartridgeSensor)
                        {
                            fireArmChanged = true;
                        }

                        m_GripRightCartridgeSensor = newGripRightCartridgeSensor;
                    }
                    else if (tag.Name == GRIP_LEFTCARTRIDGESENSOR_TAGNAME)
                    {
                        bool newGripLeftCartridgeSensor= Convert.ToBoolean(tag.Value);

                        if (newGripLeftCartridgeSensor != m_GripLeftCartridgeSensor)
                        {
                            fireArmChanged = true;
                        }

                        m_GripLeftCartridgeSensor = newGripLeftCartridgeSensor;
                    }
                    else if (tag.Name == SERVOENABLE_ANGLEAXIS_TAGNAME)
                    {
                        // Servo enable and the angle-axis brake feed the general data event, not
                        // the arm event.
                        bool newServoEnable = Convert.ToBoolean(tag.Value);

                        if (newServoEnable != m_ServoEnable_AngleAxis)
                        {
                            fireDataChanged = true;
                        }

                        m_ServoEnable_AngleAxis = newServoEnable;
                    }
                    else if (tag.Name == BRAKE_ANGLEAXIS_TAGNAME)
                    {
                        bool newBrakeAngleAxis = Convert.ToBoolean(tag.Value);

                        if (newBrakeAngleAxis != m_Brake_AngleAxis)
                        {
                            fireDataChanged = true;
                        }

                        m_Brake_AngleAxis = newBrakeAngleAxis;
                    }
                    else if (tag.Name == HANDLER_STATE_TAGNAME)
                    {
                        // The comparison is made on the integer before the cast, so every distinct
                        // controller number counts as a change.
                        int newState = Convert.ToInt32(tag.Value);

                        if (newState != (int)m_State)
                        {
                            fireStateChanged = true;
                        }

                        m_State = (HandlerState)newState;
                    }
                    else if (tag.Name == VACUUM_TAGNAME)
                    {
                        // Vacuum, vacuum PS and remove-air follow the same compare-then-store
                        // pattern and raise OnCBSDataChanged.
                        bool newVacuum = Convert.ToBoolean(tag.Value);

                        if (newVacuum != m_Vacuum)
                        {
                            fireDataChanged = true;
                        }

                        m_Vacuum = newVacuum;
                    }
                    else if (tag.Name == VACUUMPS_TAGNAME)
                    {
                        bool newVacuumPS = Convert.ToBoolean(tag.Value);

                        if (newVacuumPS != m_VacuumPS)
                        {
                            fireDataChanged = true;
                        }

                        m_VacuumPS = newVacuumPS;
                    }
                    else if (tag.Name == REMOVEAIR_TAGNAME)
                    {
                        bool newRemoveAir = Convert.ToBoolean(tag.Value);

                        if (newRemoveAir != m_RemoveAir)
                        {
                            fireDataChanged = true;
                        }

                        m_RemoveAir = newRemoveAir;
                    }
                    else if (tag.Name == H1UNLOCKIFS102_TAGNAME)
                    {
                        // Each unlock flag is stored raw. StationLockState inverts it when
                        // answering lock queries.
                        bool newH1UnlockIFS102 = Convert.ToBoolean(tag.Value);

                        if (newH1UnlockIFS102 != m_H1UnlockIFS102)
                        {
                            fireDataChanged = true;
                        }

                        m_H1UnlockIFS102 = newH1UnlockIFS102;
                    }
                    else if (tag.Name == H1UNLOCKIFS103_TAGNAME)
                    {
                        bool newH1UnlockIFS103 = Convert.ToBoolean(tag.Value);

                        if (newH1UnlockIFS103 != m_H1UnlockIFS103)
                        {
                            fireDataChanged = true;
                        }

                        m_H1UnlockIFS103 = newH1UnlockIFS103;
                    }
                    else if (tag.Name == H1UNLOCKIFS104_TAGNAME)
                    {
                        bool newH1UnlockIFS104 = Convert.ToBoolean(tag.Value);

                        if (newH1UnlockIFS104 != m_H1UnlockIFS104)
                        {
                            fireDataChanged = true;
                        }

                        m_H1UnlockIFS104 = newH1UnlockIFS104;
                    }
                    else if (tag.Name == H1UNLOCKIFS105_TAGNAME)
                    {
                        bool newH1UnlockIFS105 = Convert.ToBoolean(tag.Value);

                        if (newH1UnlockIFS105 != m_H1UnlockIFS105)
                        {
                            fireDataChanged = true;
                        }

                        m_H1UnlockIFS105 = newH1UnlockIFS105;
                    }
                    else if (tag.Name == H1UNLOCKIFS106_TAGNAME)
                    {
                        bool newH1UnlockIFS106 = Convert.ToBoolean(tag.Value);

                        if(newH1UnlockIFS106 != m_H1UnlockIFS106)
                        {
                            fireDataChanged = true;
                        }

                        m_H1UnlockIFS106 = newH1UnlockIFS106;
                    }
                    else if (tag.Name == H1UNLOCKIFS107_TAGNAME)
                    {
                        bool newH1UnlockIFS107 = Convert.ToBoolean(tag.Value);

                        if(newH1UnlockIFS107 != m_H1UnlockIFS107)
                        {
                            fireDataChanged = true;
                        }

                        m_H1UnlockIFS107 = newH1UnlockIFS107;
                    }
                }
                // fire event such as arm chaged ...
                if (fireArmChanged)
                {
                    // Events are raised in a fixed order: arm, then data, then state. State goes
                    // last, so the semi-automatic recomputation it triggers runs after all other
                    // caches are already current.
                    FireArmChanged();
                }

                if (fireDataChanged)
                {
                    FireCBSDataChanged();
                }

                if (fireStateChanged)
                {
                    FireStateChanged();
                }
                
            }
            catch (Exception ex)
            {
                // If one tag fails to convert, the rest of the loop is skipped and no event fires
                // for this update. Fields already processed earlier in the same loop keep their
                // new values.
                Internal.LogException(ex);
            }
        }

        /// <summary>
        /// Handler exceptions are logged here instead of reaching the data server callback. Because
        /// the delegate is multicast, a throwing handler still stops the handlers after it from
        /// running.
        /// </summary>
        private void FireArmChanged()
        {
            try
            {
                if (m_OnArmChanged != null)
                {
                    m_OnArmChanged(this);
                }
            }
            catch (Exception ex)
            {
                Internal.LogException(ex);
            }
        }

        private void FireCBSDataChanged()
        {
            try
            {
                if (m_OnCBSDataChanged != null)
                {
                    m_OnCBSDataChanged(this);
                }
            }
            catch (Exception ex)
            {
                Internal.LogException(ex);
            }
        }

        /// <summary>
        /// After notifying state subscribers, this maps the state onto an operation. Idle gives
        /// None and MOVE_ARM_HOME gives RemoteReseting. Otherwise the selected material index is
        /// read: 1001 gives ManualFill, 1002 defers to option 2, and 1003 gives ThinnerPurging. Any
        /// other index leaves the previous operation in place. For example, a non-idle state with
        /// index 1002 and option 2 equal to 2 gives ColorChange.
        /// </summary>
        private void FireStateChanged()
        {
            try
            {
                if (m_OnStateChanged != null)
                {
                    m_OnStateChanged(this);
                }
            }
            catch (Exception ex)
            {
                Internal.LogException(ex);
            }
            //Also try to determine the operation mode of CBS
            if (m_State == HandlerState.HANDLER_IDLE)
            {
                SemiAutomaticOperation = SemiAutomaticOperation.None;
            }
            else if (m_State == HandlerState.MOVE_ARM_HOME)
            {
                SemiAutomaticOperation = SemiAutomaticOperation.RemoteReseting;
            }
            else if (Convert.ToInt32(m_SelectedMaterialIndexTag.Value) == 1001)
            {
                SemiAutomaticOperation = SemiAutomaticOperation.ManualFill;
            }
            else if (Convert.ToInt32(m_SelectedMaterialIndexTag.Value) == 1002) // 1002 -> color change
            {
                // Under index 1002, option 2 values 1, 2 and 3 select ColorPurging, ColorChange
                // and MaterialReturn. Any other option value leaves SemiAutomaticOperation
                // unchanged.
                if (Convert.ToInt32(m_SelectedMaterialOption2Tag.Value) == 1)
                {
                    SemiAutomaticOperation = SemiAutomaticOperation.ColorPurging;
                }
                if (Convert.ToInt32(m_SelectedMaterialOption2Tag.Value) == 2)
                {
                    SemiAutomaticOperation = SemiAutomaticOperation.ColorChange;
                }
                if (Convert.ToInt32(m_SelectedMaterialOption2Tag.Value) == 3)
                {  
                    SemiAutomaticOperation = SemiAutomaticOperation.MaterialReturn;
                }
            }
            else if (Convert.ToInt32(m_SelectedMaterialIndexTag.Value) == 1003)
            {
                SemiAutomaticOperation = SemiAutomaticOperation.ThinnerPurging;
            }
        }

        /// <summary>
        /// This raiser has no try/catch of its own. A handler exception propagates to the catch in
        /// UpdateCartridges and is logged there.
        /// </summary>
        private void FireCartridgeChanged()
        {
            if (m_OnCartridgeChanged != null)
            {
                m_OnCartridgeChanged(this);
            }
        }

        private void FireIFSChanged()
        {
            if (m_OnIFSChanged != null)
            {
                m_OnIFSChanged(this);
            }
        }

        /// <summary>
        /// This runs from the setter, which is called outside the try in FireStateChanged. A
        /// handler exception here therefore travels up to the catch in m_CBSGroup_OnDataUpdate.
        /// </summary>
        private void FireSemiAutomaticOperationChanged()
        {
            if (m_OnSemiAutomaticOperationChanged != null)
            {
                m_OnSemiAutomaticOperationChanged(this);
            }
        }

        /// <summary>
        /// The per-tag callback for the IFS array. It delegates to UpdateIFSes and logs anything
        /// that escapes.
        /// </summary>
        void m_IFSesTag_OnDataUpdate(IDataServerTag tag)
        {
            try
            {
                UpdateIFSes(tag);
            }
            catch (Exception ex)
            {
                Internal.LogException(ex);
            }
        }

        /// <summary>
        /// Created in the constructor and shared by both record parsers.
        /// </summary>
        NumberFormatInfo m_FormatProvider;
        /// <summary>
        /// The per-tag callback for the cartridge array. It is also reached indirectly, because the
        /// Cartridges getter calls UpdateCartridges directly the first time.
        /// </summary>
        void m_CartridgesTag_OnDataUpdate(IDataServerTag tag)
        {
            try
            {
                UpdateCartridges(tag);
            }
            catch (Exception ex)
            {
                Internal.LogException(ex);
            }
        }

        /// <summary>
        /// Turns the controller's array of cartridge records into ICartridge objects. The first
        /// successful call builds the list and later calls update the same objects in place, so
        /// references handed out earlier stay live.
        /// </summary>
        private void UpdateCartridges(IDataServerTag tag)
        {
            try
            {
                // A null value, for example before the controller has delivered data, leaves the
                // cached list as it is and raises no event.
                if (tag.Value == null)
                {
                    return;
                }

                // Any value that is not a List<IDataNode> yields null here, so nothing is updated
                // and no event fires.
                List<IDataNode> data = tag.Value as List<IDataNode>;

                if (data != null)
                {
                    bool firstTime = false;
                    // The list is created only once. Its length is fixed by the first array
                    // received, and later updates index into it by position.
                    if (m_Cartridges == null)
                    {
                        firstTime = true;
                        m_Cartridges = new List<ICartridge>();
                    }

                    // The list object itself is used as the lock. The read-only wrapper from the
                    // Cartridges getter does not take this lock.
                    lock (m_Cartridges)
                    {

                        foreach (IDataNode dataNode in data)
                        {
                            // The position comes from IndexOf on the incoming list and is then
                            // used as the cartridge's index.
                            int i = data.IndexOf(dataNode);

                            if (firstTime)
                            {
                                // On the first pass each new Cartridge is appended, so list
                                // position and cartridge index line up.
                                m_Cartridges.Add(CreateOrUpdateCartridge(i, null, dataNode));
                            }
                            else
                            {
                                // Later passes overwrite fields on the existing object at the same
                                // position. The returned reference is ignored because it is that
                                // same object.
                                CreateOrUpdateCartridge(i, m_Cartridges[i] as Cartridge, dataNode);
                            }
                        }
                    }

                    // Raised after the lock is released, whenever a list was received, whether or
                    // not any value changed.
                    FireCartridgeChanged();
                }
            }
            catch (Exception ex)
            {
                Internal.LogException(ex);
            }
        }

        /// <summary>
        /// Mirrors UpdateCartridges for the IFS array: the first call builds the list, and later
        /// calls update the same IFS objects in place by list position.
        /// </summary>
        private void UpdateIFSes(IDataServerTag tag)
        {
            try
            {
                if (tag.Value == null)
                {
                    return;
                }

                List<IDataNode> data = tag.Value as List<IDataNode>;

                if (data != null)
                {
                    bool firstTime = false;
                    if (m_IFSes == null)
                    {
                        firstTime = true;
                        m_IFSes = new List<IIFS>();
                    }

                    lock (m_IFSes)
                    {
                        foreach (IDataNode dataNode in data)
                        {
                            int i = data.IndexOf(dataNode);

                            if (firstTime)
                            {
                                // Unlike the cartridge path, no position is passed here; each IFS
                                // takes its address from field 0 of its own record.
                                m_IFSes.Add(CreateOrUpdateIFS(null, dataNode));
                            }
                            else
                            {
                                CreateOrUpdateIFS(m_IFSes[i] as IFS, dataNode);
                            }
                        }
                    }

                    FireIFSChanged();
                }
            }
            catch (Exception ex)
            {
                Internal.LogException(ex);
            }
        }

        /// <summary>
        /// Parses one record by fixed child position: 0 material, 1 volume, 2 last fill time, 3
        /// continuous use, 4 times filled, 5 times cleaned, 6 times FT cleaned, 7 cartridge number.
        /// Each child is turned into a string and parsed with the "." decimal format. The index
        /// argument is used only when a new object is built.
        /// </summary>
        private Cartridge CreateOrUpdateCartridge(int index, Cartridge cart, IDataNode dataNode)
        {
            try
            {
                int material = Convert.ToInt32(dataNode.Children[0].ToString(), m_FormatProvider);
                double volume = Convert.ToDouble(dataNode.Children[1].ToString(), m_FormatProvider);
                int lastFillTime = Convert.ToInt32(dataNode.Children[2].ToString(), m_FormatProvider);
                double continousUse  = Convert.ToDouble(dataNode.Children[3].ToString(), m_FormatProvider);
                int timesFilled = Convert.ToInt32(dataNode.Children[4].ToString(), m_FormatProvider);
                int timesCleaned = Convert.ToInt32(dataNode.Children[5].ToString(), m_FormatProvider);
                int timesFTCleaned = Convert.ToInt32(dataNode.Children[6].ToString(), m_FormatProvider);
                int cartNum = Convert.ToInt32(dataNode.Children[7].ToString(), m_FormatProvider);

                // A null cart means the first pass, so a new object is built. Otherwise the
                // existing one is updated and returned.
                if (cart == null)
                {
                    return new Cartridge(index, material, volume, lastFillTime, continousUse,
                        timesFilled, timesCleaned, timesFTCleaned, cartNum);
                }
                else
                {
                    cart.Material = material;
                    cart.Volume = volume;
                    cart.LastFillTime = lastFillTime;
                    cart.ContinousUse = continousUse;
                    cart.TimesFilled = timesFilled;
                    cart.TimesCleaned = timesCleaned;
                    cart.TimesFTCleaned = timesFTCleaned;
                    cart.GlobalID = cartNum;
                    return cart;
                }
            }
            catch (Exception ex)
            {
                Internal.LogException(ex);
            }

            // Reached only after a parse or child-index failure has been logged. Callers receive
            // null instead of an exception.
            return null;
        }

        /// <summary>
        /// Parses one IFS record by position: 0 address index, 1 material, 2 last fill time, 3
        /// continuous use, 4 times filled, 5 times cleaned, 6 times FT cleaned. Unlike cartridges
        /// there is no volume field, and the index comes from the record itself.
        /// </summary>
        private IFS CreateOrUpdateIFS(IFS ifs, IDataNode dataNode)
        {
            try
            {
                int index = Convert.ToInt32(dataNode.Children[0].ToString(), m_FormatProvider);
                int material = Convert.ToInt32(dataNode.Children[1].ToString(), m_FormatProvider);
                int lastFillTime = Convert.ToInt32(dataNode.Children[2].ToString(), m_FormatProvider);
                double continousUse = Convert.ToDouble(dataNode.Children[3].ToString(), m_FormatProvider);
                int timesFilled = Convert.ToInt32(dataNode.Children[4].ToString(), m_FormatProvider);
                int timesCleaned = Convert.ToInt32(dataNode.Children[5].ToString(), m_FormatProvider);
                int timesFTCleaned = Convert.ToInt32(dataNode.Children[6].ToString(), m_FormatProvider);

                if (ifs == null)
                {
                    return new IFS(index, material, lastFillTime, continousUse, 
                            timesFilled, timesCleaned, timesFTCleaned);
                }
                else
                {
                    // AddressIndex is rewritten on every update, so the IFS at a given list
                    // position takes whatever address its record now carries.
                    ifs.AddressIndex = index;
                    ifs.Material = material;
                    ifs.LastFillTime = lastFillTime;
                    ifs.ContinousUse = continousUse;
                    ifs.TimesFilled = timesFilled;
                    ifs.TimesCleaned = timesCleaned;
                    ifs.TimesFTCleaned = timesFTCleaned;
                    return ifs;
                }
            }
            catch (Exception ex)
            {
                Internal.LogException(ex);
            }

            // As with cartridges, null is returned only after a failure has been logged.
            return null;
        }

        /// <summary>
        /// Undoes SetupSignals when a group exists: tags are removed, handlers detached, the group
        /// is removed from the data server, and the base plate is released. Without a group it does
        /// nothing, so calling Dispose twice is harmless.
        /// </summary>
        private void DisposeSignals()
        {
            if (m_CBSGroup != null)
            {
                // Tags are removed before the group itself is removed from the data server.
                m_CBSGroup.RemoveAllTags();
                m_CBSGroup.OnGroupUpdate -= new GroupUpdateCallback(m_CBSGroup_OnDataUpdate);
                m_CartridgesTag.OnDataChanged -= new DataChangeCallback(m_CartridgesTag_OnDataUpdate);

                // The group is handed back to the data server only if the machine chain still
                // reaches one. Otherwise the local reference is simply dropped.
                if (m_Machine != null && m_Machine.Controller != null &&
                        m_Machine.Controller.DataServer != null)
                {
                    m_Machine.Controller.DataServer.RemoveServerGroup(m_CBSGroup);
                }

                // Release base plate
                m_BasePlate.Dispose();
                m_BasePlate = null;

                // Clearing the group lets a later access to BasePlate, Cartridges or IFSes run
                // SetupSignals again.
                m_CBSGroup = null;
            }
        }

        #region ICBS Members

        /// <summary>
        /// Created by SetupSignals and cleared by DisposeSignals. The BasePlate getter uses it as
        /// the marker for whether setup has happened.
        /// </summary>
        BasePlate m_BasePlate;

        /// <summary>
        /// Represents the Baseplate in the CBS
        /// </summary>
        public IBasePlate BasePlate
        {
            // The first read triggers SetupSignals. If the machine or controller is missing, setup
            // creates nothing and this returns null.
            get 
            {
                if (m_BasePlate == null)
                {
                    SetupSignals();
                }

                return m_BasePlate;
            }
        }

        List<ICartridge> m_Cartridges;

        /// <summary>
        /// List containing the Cartridges in the CBS
        /// </summary>
        public IList<ICartridge> Cartridges
        {
            // The first read sets up signals and then pulls the current array right away, instead
            // of waiting for a change notification. If setup could not run, m_CartridgesTag is
            // null and the resulting exception is logged inside UpdateCartridges, so the getter
            // returns null.
            get 
            {
                if (m_Cartridges == null)
                {
                    SetupSignals();
                    UpdateCartridges(m_CartridgesTag);
                }

                if (m_Cartridges == null)
                {
                    return null;
                }
                // The wrapper stops callers from adding or removing entries. The Cartridge objects
                // inside are still the live ones that later updates modify.
                return m_Cartridges.AsReadOnly();
            }
        }

        List<IIFS> m_IFSes;

        /// <summary>
        /// List containing the IFSes in the CBS
        /// </summary>
        public IList<IIFS> IFSes
        {
            // Same lazy pattern as Cartridges. Setup runs and the current IFS array is pulled
            // once, and the getter returns null if no list could be built.
            get 
            {
                if (m_IFSes == null)
                {
                    SetupSignals();
                    UpdateIFSes(m_IFSesTag);
                }

                if (m_IFSes == null)
                {
                    return null;
                }
                return m_IFSes.AsReadOnly();
            }
        }

        /// <summary>
        /// Every command below goes through here. It returns NoCommand when the machine or paint
        /// object is missing; otherwise it returns the Result of ExecutePCPCommand for the given id
        /// and argument array.
        /// </summary>
        private PaintCommandResult SendPCPCommand(PaintCommandIds cmdID, int[] args, bool requireMaster)
        {
            PaintCommandResult result = PaintCommandResult.NoCommand;

            if (m_Machine != null && m_Paint != null)
            {
                return m_Paint.PaintCommands.ExecutePCPCommand(cmdID, args).Result;
            }
            
            return result;
        }
       
        /// <summary>
        /// Enables/Disables the Servo
        /// </summary>
        /// <param name="enable">Enable is TRUE</param>
        /// <returns>The command result</returns>
        public PaintCommandResult SetServo(bool enable)
        {
            // Enable sends 0 and disable sends 1.
            return SendPCPCommand(PaintCommandIds.CBSServoEnable, new int[] 
                { (enable ? 0 : 1) }, false);
        }
        
        /// <summary>
        /// Set the Breaks
        /// </summary>
        /// <param name="release"></param>
        /// <returns></returns>
        public PaintCommandResult SetBrake(bool release)
        {
            return PaintCommandResult.Success;
        }

        /// <summary>
        /// Erases all the data in the CBS
        /// </summary>
        /// <returns>The command result</returns>
        public PaintCommandResult ResetData()
        {
            // Sends no arguments, only the command id.
            return SendPCPCommand(PaintCommandIds.CbsResetStatesAndRereadData, null, false);
        }

        /// <summary>
        /// Moves the cartridge arm vertically
        /// </summary>
        /// <param name="direction">The direction</param>
        /// <returns>The command result</returns>
        public PaintCommandResult MoveVerticalArm(ArmDirection direction)
        {
            // Up sends 1 and any other direction sends 2.
            return SendPCPCommand(PaintCommandIds.CBSArmVerticalOp, new int[] 
                { 
                    (direction == ArmDirection.Up ? 1 : 2) // Up = 1
                }, false);
        }

        /// <summary>
        /// Controls the open and close actions of left and right gripper
        /// </summary>
        /// <param name="gripper">The gripper (left/right)</param>
        /// <param name="action">The gripper action (open/close)</param>
        /// <returns>The command result</returns>
        public PaintCommandResult SetGripper(Gripper gripper, GripperAction action)
        {
            // Two arguments: the gripper (left 1, otherwise 2), then the action (open 1, otherwise
            // 2). For example, closing the right gripper sends {2, 2}.
            return SendPCPCommand(PaintCommandIds.CbsGripperOp, new int[] 
                { 
                    (gripper == Gripper.LeftGripper ? 1 : 2),  // left = 1
                    (action == GripperAction.Open ? 1 : 2)  // open = 1
                }, false);
        }

        /// <summary>
        /// Issues a command making the CBS to move a cartridge
        /// </summary>
        /// <param name="source">The cartridge address to move it from</param>
        /// <param name="destination">The cartridge address to move it to</param>
        /// <returns>The command result</returns>
        public PaintCommandResult MoveCartridge(IAddress source, IAddress destination)
        {
            // The first element selects the operation of the shared CBSMove command, and 1 means
            // move. Source and destination are read through AddressIndex, so a null address throws
            // here.
            return SendPCPCommand(PaintCommandIds.CBSMove, new int[] 
                { 
                    1, //1 for MOVE
                    source.AddressIndex,
                    destination.AddressIndex
                }, false);
        }

        /// <summary>
        /// Issues the command making the CBS to do a operation to a cartridge
        /// </summary>
        /// <param name="cartridge">The cartridge to operate on</param>
        /// <param name="action">The action to do</param>
        /// <returns>The command result</returns>
        public PaintCommandResult ProcessCartridge(ICartridge cartridge, CartridgeAction action)
        {
            // Starts at 1, so any action not listed in the switch is sent as if it were Clean.
            int actionint = 1;
            switch(action)
            {
                //clean or ftclean
                case CartridgeAction.Clean:
                    actionint = 1;
                    break;
                case CartridgeAction.FTClean:
                    actionint = 2;
                    break;
                case CartridgeAction.FTDispose:
                    actionint = 3;
                    break;
            }
            // For example, FTClean on a cartridge with Index 4 sends {2, 4, 2}. A null cartridge
            // sends index 0.
            return SendPCPCommand(PaintCommandIds.CBSMove, new int[] 
                { 
                    2, //2 for clean/ft cleaning/ft dispose process
                    (cartridge != null ? cartridge.Index : 0),
                    actionint // 1 for clean, 2 for FTClean, 3 for FTDispose
                }, false);
            
        }
        /// <summary>
        /// Fill a cartridge with given material
        /// </summary>
        /// <param name="cartridge">The cartridge to fill</param>
        /// <param name="material">The material to use</param>
        /// <returns>The command result</returns>
        public PaintCommandResult FillCartridge(ICartridge cartridge, int material)
        {
            // Operation 3 of CBSMove. The material number is passed through as is, and a null
            // cartridge again sends index 0.
            return SendPCPCommand(PaintCommandIds.CBSMove, new int[] 
                { 
                    3,  // 3 for FILL process
                    (cartridge != null ? cartridge.Index : 0),
                    material
                }, false);
        }

        /// <summary>
        /// Check with material changes
        /// </summary>
        /// <returns>The command result</returns>
        public PaintCommandResult Check()
        {
            // Operation 4 of CBSMove, sent with no further arguments.
            return SendPCPCommand(PaintCommandIds.CBSMove, new int[] 
                {
                    4 //4 for CHECK process
                }, false);
        }

        /// <summary>
        /// Issues the command making the CBS empty the applicator.
        /// </summary>
        public PaintCommandResult EmptyApplicator()
        {
            // Sends a single 0 argument.
            return SendPCPCommand(PaintCommandIds.CBSEmptyApplicator, new int[] 
                {
                    0
                }, false);
        }
        
        /// <summary>
        /// Issues the command making the CBS move the servo arm forward or backward
        /// </summary>
        /// <param name="destination">The destination of the servo arm</param>
        /// <returns>The command result</returns>
        public PaintCommandResult MoveServo(Gripper gripper, IAddress destination)
        {
            // The destination address comes first, then the gripper's underlying enum value.
            return SendPCPCommand(PaintCommandIds.CBSServoMove, new int[] 
                {
                    destination.AddressIndex,
                    (int)gripper
                }, false);
        }


        /// <summary>
        /// Issues the command making the CBS lock or unlock the station
        /// </summary>
        /// <param name="address">Which station to lock</param>
        /// <returns>The command result</returns>
        public PaintCommandResult StationLocking(IAddress address, bool stationLock)
        {
            // Lock sends 1 and unlock sends 2, following the address index.
            return SendPCPCommand(PaintCommandIds.CBSStationLocking, new int[] 
                { 
                    address.AddressIndex,
                    (stationLock == true ? 1 : 2) // 1 is lock, 2 is unlock
                }, false);
        }

        /// <summary>
        /// Controls the applicator actions
        /// </summary>
        /// <param name="action">action need to control</param>
        /// <returns>The command result</returns>
        public PaintCommandResult ApplicatorControl(ApplicatorAction action)
        {
            // The action is sent as its underlying enum value.
            return SendPCPCommand(PaintCommandIds.CBSApplicatorControl, new int[] {
                (int)action
            }, false);
        }

        #endregion

        #region IOption Members

        public string Name
        {
            // Always returns "CBS".
            get { return "CBS"; }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Delegates to DisposeSignals. The cached cartridge and IFS lists and all scalar caches
        /// keep their last values.
        /// </summary>
        public void Dispose()
        {
            DisposeSignals();
        }

        #endregion

        /// <summary>
        /// Seek locks by address, true means locked, false means unlocked
        /// </summary>
        /// <param name="address">locks' address</param>
        public bool StationLockState(IAddress address)
        {
            // Answers from the cached unlock flags and does not query the controller. A station
            // counts as locked when its unlock flag is false. For example, address 104 with the
            // H1UnlockIFS104 flag true returns false.
            switch (address.AddressIndex)
            { 
                case(102): return !m_H1UnlockIFS102;
                case(103): return !m_H1UnlockIFS103;
                case(104): return !m_H1UnlockIFS104;
                case(105): return !m_H1UnlockIFS105;
                case(106): return !m_H1UnlockIFS106;
                case(107): return !m_H1UnlockIFS107;
                // Any address outside 102 to 107 reports unlocked.
                default: return false;
            }
        }
    }
}
