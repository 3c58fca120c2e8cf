/*
 * Keeps a live local copy of a group of controller tags for a cartridge handling station, raises
 * change events when those values move, and turns handler commands into paint command calls.
 * Nothing is subscribed at construction: the first read of BasePlate, Cartridges or IFSes calls
 * SetupSignals, which builds the data server group, and Dispose tears it down again. The group
 * update handler copies scalar tags into fields and sets flags, then raises the arm, data and
 * state events. The state event also derives SemiAutomaticOperation from the handler state and the
 * material selection tags. The cartridge and IFS tags carry node lists, which are parsed into
 * objects kept in two lists, and each action method sends integer codes through SendPCPCommand.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint.Options.CBS;

namespace DRAVEVIO.Robotics.Paint.RobView.Process.Paint.Options.CBS
{
	internal class CBS : ICBS
	{
        /// <summary>
        /// Tag paths registered with the data server group. The update handler matches incoming
        /// tags against these exact strings, so a path changed here must still match the one the
        /// controller publishes, or that value stops updating silently.
        /// </summary>
        private const string HANDLER_STATE_TAGNAME = @"Rapid.mctask1.cbsglob.nHandlerState";
		private const string CARTRIDGES_TAGNAME = @"Rapid.mctask1.cbsdata.Cartridge";
		private const string IFSES_TAGNAME = @"Rapid.mctask1.cbsdata.IFS";
		private const string ARM_DISTANCE_TAGNAME = @"IO.Analog.H1PosXAct";
		private const string ARM_ANGLE_TAGNAME = @"IO.Analog.H1AngleAct";
		private const string GRIP_UPSENSOR_TAGNAME = @"IO.Digital.H1UpGripS";
		private const string GRIP_DOWNSENSOR_TAGNAME = @"IO.Digital.H1DownGripS";
		private const string GRIP_LEFTOPENSENSOR_TAGNAME = @"IO.Digital.H1OpenGripLeftS";
		private const string GRIP_LEFTCLOSEDSENSOR_TAGNAME = @"IO.Digital.H1ClsGripLeftS";
		private const string GRIP_RIGHTOPENSENSOR_TAGNAME = @"IO.Digital.H1OpenGripRightS";
		private const string GRIP_RIGHTCLOSEDSENSOR_TAGNAME = @"IO.Digital.H1ClsGripRightS";
        private const string GRIP_RIGHTCARTRIDGESENSOR_TAGNAME = @"IO.Digital.H1CartRightS";
        private const string GRIP_LEFTCARTRIDGESENSOR_TAGNAME = @"IO.Digital.H1CartLeftS";
		private const string SERVOENABLE_TAGNAME = @"IO.Digital.H1Enable";
		private const string BRAKE_TAGNAME = @"IO.Digital.H1Brake";
		private const string CALIBRATED_TAGNAME = @"IO.Digital.H1CalStatus";
        private const string VACUUM_TAGNAME = @"IO.Digital.A1Vacuum";
        private const string VACUUMPS_TAGNAME = @"IO.Digital.A1VacuumPS";
        private const string REMOVEAIR_TAGNAME = @"IO.Digital.A1Remove";
        private const string H1UNLOCKIFS102_TAGNAME = @"IO.Digital.H1UnlockIFS102";
        private const string H1UNLOCKIFS103_TAGNAME = @"IO.Digital.H1UnlockIFS103";
        private const string H1UNLOCKIFS104_TAGNAME = @"IO.Digital.H1UnlockIFS104";
        private const string H1UNLOCKIFS105_TAGNAME = @"IO.Digital.H1UnlockIFS105";
        private const string H1UNLOCKIFS106_TAGNAME = @"IO.Digital.H1UnlockIFS106";
		private const string H1UNLOCKIFS107_TAGNAME = @"IO.Digital.H1UnlockIFS107";
        /// <summary>
        /// The selected material tags are subscribed but not matched in the update loop;
        /// FireStateChanged reads their current Value directly when it derives the semi-automatic
        /// operation.
        /// </summary>
        private const string SELECTEDMATERIALINDEX_TAGNAME = @"Rapid.mctask1.mcglobal.nSelMtrlIndex";
        private const string SELECTEDMATERIALOPTION1_TAGNAME = @"Rapid.mctask1.mcglobal.nSelMtrlOption1";
		private const string SELECTEDMATERIALOPTION2_TAGNAME = @"Rapid.mctask1.mcglobal.nSelMtrlOption2";

        /// <summary>
        /// Each event's add accessor calls the new handler once with the current object before
        /// subscribing it, so a subscriber sees the present state at once. If that first call
        /// throws, the exception leaves the add and the handler is not subscribed.
        /// </summary>
        public event ChangedDelegate OnArmChanged
        {
            add
            {
                value(this);
                m_OnArmChanged += value;
            }
            remove
            {
     		    m_OnArmChanged -= value;
            }
        }

        public event ChangedDelegate OnCBSDataChanged
        {
            add
            {
                value(this);
                m_OnCBSDataChanged += value;
            }
            remove
            {
     		    m_OnCBSDataChanged -= value;
            }
        }

        public event ChangedDelegate OnStateChanged
        {
            add
            {
                value(this);
                m_OnStateChanged += value;
            }
            remove
            {
     		    m_OnStateChanged -= value;
            }
        }

        public event ChangedDelegate OnCartridgeChanged
        {
            add
            {
                value(this);
                m_OnCartridgeChanged += value;
            }
            remove
            {
     		    m_OnCartridgeChanged -= value;
            }
        }

        public event ChangedDelegate OnIFSChanged
        {
            add
            {
                value(this);
                m_OnIFSChanged += value;
            }
            remove
            {
     		    m_OnIFSChanged -= value;
            }
        }

        public event ChangedDelegate OnSemiAutomaticOperationChanged
        {
            add
            {
                value(this);
                m_OnSemiAutomaticOperationChanged += value;
            }
            remove
            {
     		    m_OnSemiAutomaticOperationChanged -= value;
            }
        }

        /// <summary>
        /// Holds the last handler state read from the state tag; it is HANDLER_IDLE until the first
        /// group update arrives.
        /// </summary>
        public HandlerState State
        {
            get
            {
                return m_State;
            }
        }

		/// <summary>
		/// Only stores references; no tags are created here. The number format uses '.' as the
		/// decimal separator, so cartridge and IFS text values such as "12.5" parse the same
		/// whatever the current culture.
		/// </summary>
		internal CBS(PluginAPI.PlantStructure.IMachine machine, Paint paint)
		{
			m_FormatProvider = new NumberFormatInfo();
			m_FormatProvider.NumberDecimalSeparator = ".";
			m_Machine = machine;
			m_Paint = paint;
		}

		/// <summary>
		/// Runs only while a machine and controller exist and no group has been built yet, so
		/// repeated lazy calls from the getters add no duplicate groups. After DisposeSignals
		/// clears the group, a later getter call can build it again.
		/// </summary>
		private void SetupSignals()
		{
			if (m_Machine != null && m_Machine.Controller != null && m_CBSGroup == null)
			{
				m_CBSGroup = m_Machine.Controller.DataServer.AddServerGroup("CBS Signals");
				// One group-level callback handles all scalar tags; the cartridge and IFS tags get
				// their own per-tag DataChanged callbacks below, because their values are node
				// lists rather than single values.
				m_CBSGroup.OnGroupUpdate += new PluginAPI.Servers.GroupUpdateCallback(m_CBSGroup_OnDataUpdate);
				m_HandlerStateTag = m_CBSGroup.AddTag(HANDLER_STATE_TAGNAME);
				m_ArmDistanceTag = m_CBSGroup.AddTag(ARM_DISTANCE_TAGNAME);
				m_ArmAngleTag = m_CBSGroup.AddTag(ARM_ANGLE_TAGNAME);
				m_GripUpSensorTag = m_CBSGroup.AddTag(GRIP_UPSENSOR_TAGNAME);
				m_GripDownSensorTag = m_CBSGroup.AddTag(GRIP_DOWNSENSOR_TAGNAME);
				m_GripLeftOpenSensorTag = m_CBSGroup.AddTag(GRIP_LEFTOPENSENSOR_TAGNAME);
				m_GripLeftClosedSensorTag = m_CBSGroup.AddTag(GRIP_LEFTCLOSEDSENSOR_TAGNAME);
				m_GripRightOpenSensorTag = m_CBSGroup.AddTag(GRIP_RIGHTOPENSENSOR_TAGNAME);
				m_GripRightClosedSensorTag = m_CBSGroup.AddTag(GRIP_RIGHTCLOSEDSENSOR_TAGNAME);
                m_GripRightCartridgeSensorTag = m_CBSGroup.AddTag(GRIP_RIGHTCARTRIDGESENSOR_TAGNAME);
                m_GripLeftCartridgeSensorTag = m_CBSGroup.AddTag(GRIP_LEFTCARTRIDGESENSOR_TAGNAME);
				m_ServoEnableTag = m_CBSGroup.AddTag(SERVOENABLE_TAGNAME);
				m_BrakeTag = m_CBSGroup.AddTag(BRAKE_TAGNAME);
				m_CalibratedTag = m_CBSGroup.AddTag(CALIBRATED_TAGNAME);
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
                m_CartridgesTag = m_CBSGroup.AddTag(CARTRIDGES_TAGNAME);
                m_CartridgesTag.OnDataChanged += new PluginAPI.Servers.DataChangeCallback(m_CartridgesTag_OnDataUpdate);

                m_IFSesTag = m_CBSGroup.AddTag(IFSES_TAGNAME);
                m_IFSesTag.OnDataChanged += new PluginAPI.Servers.DataChangeCallback(m_IFSesTag_OnDataUpdate);

				// The group is activated only after every tag and callback is registered, so the
				// first update already covers the full tag list.
				m_CBSGroup.Active = true;
				// The base plate is created last and is given this object; the BasePlate getter
				// uses its null-ness to decide whether setup still has to run.
				m_BasePlate = new BasePlate(this);
			}
		}

        public CBSType CBSType
        {
            get
            {
                return _cbsType;
            }
        }

		public double ArmDistance 
		{ 
			get 
			{ 
				return m_ArmDistance; 
			} 
		}

		public double ArmAnglePosition 
		{ 
			get 
			{ 
				return m_ArmAngle; 
			} 
		}

		/// <summary>
		/// No tag backs this value; it always returns -1.
		/// </summary>
		public double ArmVerticalPosition 
		{
			get 
			{
				return -1;
			}
		}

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
            get { return m_GripRightCartridgeSensor; }
        }

        public bool GripLeftCartridgeSensor
        {
            get { return m_GripLeftCartridgeSensor; }
        }

		public bool ServoEnable 
		{
			get 
			{
				return m_ServoEnable;
			}
		}
		
		public bool BrakeAngleAxis 
		{ 
			get 
			{ 
				return m_Brake;
			} 
		}

		/// <summary>
		/// Both brake properties read the same single brake signal, so the angle and vertical axes
		/// always report the same value.
		/// </summary>
		public bool BrakeVerticalAxis 
		{
			get 
			{ 
				return m_Brake;
			} 
		}

		public bool Calibrated 
		{
			get 
			{
				return m_Calibrated;
			}
		}

        public bool Vacuum
        {
            get { return m_Vacuum; }
        }

		public bool VacuumPS
        {
            get { return m_VacuumPS; }
        }

        public bool RemoveAir
        {
            get { return m_RemoveAir; }
        }

		public PluginAPI.Servers.IDataServerGroup CBS_DataServerGroup
		{
			get
			{
				return m_CBSGroup;
			}
		}

        /// <summary>
        /// The private setter raises OnSemiAutomaticOperationChanged only when the value actually
        /// differs, so setting the same operation again in FireStateChanged sends no event.
        /// </summary>
        public SemiAutomaticOperation SemiAutomaticOperation
        {
            get { return m_SemiAutomaticOperation; }
            private set 
            {
                if (m_SemiAutomaticOperation != value)
                {
                    m_SemiAutomaticOperation = value;
                    FireSemiAutomaticOperationChanged();
                }
            }
        }

        #region Member variables

        /// <summary>
        /// Shared by every cartridge and IFS parse; built once in the constructor.
        /// </summary>
        private NumberFormatInfo m_FormatProvider;

        private PluginAPI.Servers.IDataServerTag m_HandlerStateTag;
        private PluginAPI.Process.Paint.Options.CBS.HandlerState m_State = PluginAPI.Process.Paint.Options.CBS.HandlerState.HANDLER_IDLE;
        
        private PluginAPI.Servers.IDataServerTag m_CartridgesTag;
        private PluginAPI.Servers.IDataServerTag m_IFSesTag;

        private PluginAPI.Servers.IDataServerTag m_ArmDistanceTag;
        private PluginAPI.Servers.IDataServerTag m_ArmAngleTag;
        private PluginAPI.Servers.IDataServerTag m_GripUpSensorTag;
        private PluginAPI.Servers.IDataServerTag m_GripDownSensorTag;
        private PluginAPI.Servers.IDataServerTag m_GripLeftOpenSensorTag;
        private PluginAPI.Servers.IDataServerTag m_GripLeftClosedSensorTag;
        private PluginAPI.Servers.IDataServerTag m_GripRightOpenSensorTag;
        private PluginAPI.Servers.IDataServerTag m_GripRightClosedSensorTag;
        private PluginAPI.Servers.IDataServerTag m_GripRightCartridgeSensorTag;
        private PluginAPI.Servers.IDataServerTag m_GripLeftCartridgeSensorTag;
        private PluginAPI.Servers.IDataServerTag m_ServoEnableTag;
        private PluginAPI.Servers.IDataServerTag m_BrakeTag;
        private PluginAPI.Servers.IDataServerTag m_CalibratedTag;
        private PluginAPI.Servers.IDataServerTag m_VacuumTag;
        private PluginAPI.Servers.IDataServerTag m_VacuumPSTag;
        private PluginAPI.Servers.IDataServerTag m_RemoveAirTag;
        private PluginAPI.Servers.IDataServerTag m_H1UnlockIFS102Tag;
        private PluginAPI.Servers.IDataServerTag m_H1UnlockIFS103Tag;
        private PluginAPI.Servers.IDataServerTag m_H1UnlockIFS104Tag;
        private PluginAPI.Servers.IDataServerTag m_H1UnlockIFS105Tag;
        private PluginAPI.Servers.IDataServerTag m_H1UnlockIFS106Tag;
        private PluginAPI.Servers.IDataServerTag m_H1UnlockIFS107Tag;
        private PluginAPI.Servers.IDataServerTag m_SelectedMaterialIndexTag;
        private PluginAPI.Servers.IDataServerTag m_SelectedMaterialOption1Tag;
        private PluginAPI.Servers.IDataServerTag m_SelectedMaterialOption2Tag;

        private event ChangedDelegate m_OnArmChanged;
        private event ChangedDelegate m_OnCBSDataChanged;
        private event ChangedDelegate m_OnStateChanged;
        private event ChangedDelegate m_OnCartridgeChanged;
        private event ChangedDelegate m_OnIFSChanged;
        private event ChangedDelegate m_OnSemiAutomaticOperationChanged;

        private PluginAPI.PlantStructure.IMachine m_Machine;

        private Paint m_Paint;

        private PluginAPI.Servers.IDataServerGroup m_CBSGroup;
        private BasePlate m_BasePlate;

        /// <summary>
        /// Null until the first update that yields a node list; after that it is updated in place
        /// by index and also serves as the lock object for those updates.
        /// </summary>
        private List<PluginAPI.Process.Paint.Options.CBS.ICartridge> m_Cartridges;
        
		/// <summary>
		/// Same life cycle as m_Cartridges: null until first parsed, then updated in place and used
		/// as its own lock.
		/// </summary>
		private List<PluginAPI.Process.Paint.Options.CBS.IIFS> m_IFSes;

        private double m_ArmDistance;
        private double m_ArmAngle;
        private bool m_GripUpSensor;
        private bool m_GripDownSensor;
        private bool m_GripLeftOpenSensor;
        private bool m_GripLeftClosedSensor;
        private bool m_GripRightOpenSensor;
        private bool m_GripRightClosedSensor;
        private bool m_GripRightCartridgeSensor;
        private bool m_GripLeftCartridgeSensor;
        private bool m_ServoEnable;
        private bool m_Brake;
        private bool m_Calibrated;
        private bool m_Vacuum;
        private bool m_VacuumPS;
        private bool m_RemoveAir;
        /// <summary>
        /// Unlock flags for stations 102 to 107; StationLockState reports a station as locked when
        /// its flag is false, which is the case before any update arrives.
        /// </summary>
        private bool m_H1UnlockIFS102;
        private bool m_H1UnlockIFS103;
        private bool m_H1UnlockIFS104;
        private bool m_H1UnlockIFS105;
        private bool m_H1UnlockIFS106;
        private bool m_H1UnlockIFS107;

        private SemiAutomaticOperation m_SemiAutomaticOperation = SemiAutomaticOperation.MainMenu;
        private CBSType _cbsType;

        #endregion

        #region Event management

        /// <summary>
        /// Walks every tag in the group on each update, not only the ones that changed, and
        /// compares each value with its cached field. Arm distance, angle, servo, brake,
        /// calibration, vacuum and unlock changes set the data flag, the gripper and cartridge
        /// sensors set the arm flag, and the handler state sets the state flag. The events are
        /// raised once each after the loop, in the order arm, data, state. If any conversion
        /// throws, the rest of the loop is skipped: fields already written keep their new values,
        /// no events are raised, and the exception is logged.
        /// </summary>
        private void m_CBSGroup_OnDataUpdate(PluginAPI.Servers.IDataServerGroup group)
        {
            try
            {
                bool firePropertyChanged = false;
                bool fireArmChanged = false;
                bool fireStateChanged = false;
                foreach (PluginAPI.Servers.IDataServerTag tag in group.TagList)
                {
                    // Arm position and angle changes count as data changes here, not arm changes;
                    // only the gripper and cartridge sensors raise OnArmChanged.
                    if (tag.Name == ARM_DISTANCE_TAGNAME)
                    {
                        double value = Convert.ToDouble(tag.Value);
                        if (value != m_ArmDistance)
                        {
                            firePropertyChanged = true;
                        }
                        m_ArmDistance = value;
                    }
                    else if (tag.Name == ARM_ANGLE_TAGNAME)
                    {
                        double value = Convert.ToDouble(tag.Value);
                        if (value != m_ArmAngle)
                        {
                            firePropertyChanged = true;
                        }
                        m_ArmAngle = value;
                    }
                    else if (tag.Name == GRIP_UPSENSOR_TAGNAME)
                    {
                        bool value = Convert.ToBoolean(tag.Value);
                        if (value != m_GripUpSensor)
                        {
                            fireArmChanged = true;
                        }
                        m_GripUpSensor = value;
                    }
                    else if (tag.Name == GRIP_DOWNSENSOR_TAGNAME)
                    {
                        bool value = Convert.ToBoolean(tag.Value);
                        if (value != m_GripDownSensor)
                        {
                            fireArmChanged = true;
                        }
                        m_GripDownSensor = value;
                    }
                    else if (tag.Name == GRIP_LEFTOPENSENSOR_TAGNAME)
                    {
                        bool value = Convert.ToBoolean(tag.Value);
                        if (value != m_GripLeftOpenSensor)
                        {
                            fireArmChanged = true;
                        }
                        m_GripLeftOpenSensor = value;
                    }
                    else if (tag.Name == GRIP_LEFTCLOSEDSENSOR_TAGNAME)
                    {
                        bool value = Convert.ToBoolean(tag.Value);
                        if (value != m_GripLeftClosedSensor)
                        {
                            fireArmChanged = true;
                        }
                        m_GripLeftClosedSensor = value;
                    }
                    else if (tag.Name == GRIP_RIGHTOPENSENSOR_TAGNAME)
                    {
                        bool value = Convert.ToBoolean(tag.Value);
                        if (value != m_GripRightOpenSensor)
                        {
                            fireArmChanged = true;
                        }
                        m_GripRightOpenSensor = value;
                    }
                    else if (tag.Name == GRIP_RIGHTCLOSEDSENSOR_TAGNAME)
                    {
                        bool value = Convert.ToBoolean(tag.Value);
                        if (value != m_GripRightClosedSensor)
                        {
                            fireArmChanged = true;
                        }
                        m_GripRightClosedSensor = value;
                    }
                    else if (tag.Name == GRIP_RIGHTCARTRIDGESENSOR_TAGNAME)
                    {
                        bool value = Convert.ToBoolean(tag.Value);
                        if (value != m_GripRightCartridgeSensor)
                        {
                            fireArmChanged = true;
                        }
                        m_GripRightCartridgeSensor = value;
                    }
                    else if (tag.Name == GRIP_LEFTCARTRIDGESENSOR_TAGNAME)
                    {
                        bool value = Convert.ToBoolean(tag.Value);
                        if (value != m_GripLeftCartridgeSensor)
                        {
                            fireArmChanged = true;
                        }
                        m_GripLeftCartridgeSensor = value;
                    }
                    else if (tag.Name == SERVOENABLE_TAGNAME)
                    {
                        bool value = Convert.ToBoolean(tag.Value);
                        if (value != m_ServoEnable)
                        {
                            firePropertyChanged = true;
                        }
                        m_ServoEnable = value;
                    }
                    else if (tag.Name == BRAKE_TAGNAME)
                    {
                        bool value = Convert.ToBoolean(tag.Value);
                        if (value != m_Brake)
                        {
                            firePropertyChanged = true;
                        }
                        m_Brake = value;
                    }
                    else if (tag.Name == CALIBRATED_TAGNAME)
                    {
                        // The calibration status is read as a number, and only the value 2 counts
                        // as calibrated; for example 1 or 0 both give false.
                        double value = Convert.ToDouble(tag.Value);
                        bool tempCalibrated = value == 2;
                        if (tempCalibrated != m_Calibrated)
                        {
                            firePropertyChanged = true;
                        }
                        m_Calibrated = tempCalibrated;
                    }
                    else if (tag.Name == HANDLER_STATE_TAGNAME)
                    {
                        // The raw integer is cast to the enum unchecked, so a value outside the
                        // enum's defined members is still stored and compared as a number.
                        int tempHandlerStateValue = Convert.ToInt32(tag.Value);
                        if (tempHandlerStateValue != (int)m_State)
                        {
                            fireStateChanged = true;
                        }
                        m_State = (PluginAPI.Process.Paint.Options.CBS.HandlerState)tempHandlerStateValue;
                    }
                    else if (tag.Name == VACUUM_TAGNAME)
                    {
                        bool value = Convert.ToBoolean(tag.Value);
                        if (value != m_Vacuum)
                        {
                            firePropertyChanged = true;
                        }
                        m_Vacuum = value;
                    }
                    else if (tag.Name == VACUUMPS_TAGNAME)
                    {
                        bool value = Convert.ToBoolean(tag.Value);
                        if (value != m_VacuumPS)
                        {
                            firePropertyChanged = true;
                        }
                        m_VacuumPS = value;
                    }
                    else if (tag.Name == REMOVEAIR_TAGNAME)
                    {
                        bool value = Convert.ToBoolean(tag.Value);
                        if (value != m_RemoveAir)
                        {
                            firePropertyChanged = true;
                        }
                        m_RemoveAir = value;
                    }
                    else if (tag.Name == H1UNLOCKIFS102_TAGNAME)
                    {
                        bool value = Convert.ToBoolean(tag.Value);
                        if (value != m_H1UnlockIFS102)
                        {
                            firePropertyChanged = true;
                        }
                        m_H1UnlockIFS102 = value;
                    }
                    else if (tag.Name == H1UNLOCKIFS103_TAGNAME)
                    {
                        bool value = Convert.ToBoolean(tag.Value);
                        if (value != m_H1UnlockIFS103)
                        {
                            firePropertyChanged = true;
                        }
                        m_H1UnlockIFS103 = value;
                    }
                    else if (tag.Name == H1UNLOCKIFS104_TAGNAME)
                    {
                        bool value = Convert.ToBoolean(tag.Value);
                        if (value != m_H1UnlockIFS104)
                        {
                            firePropertyChanged = true;
                        }
                        m_H1UnlockIFS104 = value;
                    }
                    else if (tag.Name == H1UNLOCKIFS105_TAGNAME)
                    {
                        bool value = Convert.ToBoolean(tag.Value);
                        if (value != m_H1UnlockIFS105)
                        {
                            firePropertyChanged = true;
                        }
                        m_H1UnlockIFS105 = value;
                    }
                    else if (tag.Name == H1UNLOCKIFS106_TAGNAME)
                    {
                        bool value = Convert.ToBoolean(tag.Value);
                        if (value != m_H1UnlockIFS106)
                        {
                            firePropertyChanged = true;
                        }
                        m_H1UnlockIFS106 = value;
                    }
                    else if (tag.Name == H1UNLOCKIFS107_TAGNAME)
                    {
                        bool value = Convert.ToBoolean(tag.Value);
                        if (value != m_H1UnlockIFS107)
                        {
                            firePropertyChanged = true;
                        }
                        m_H1UnlockIFS107 = value;
					}
				}
				// Raising the events after the loop means subscribers see every field from this
				// update already written, whichever tag triggered it.
				if (fireArmChanged)
				{
					FireArmChanged();
				}
				if (firePropertyChanged)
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
				PluginAPI.Logger.Internal.LogException(ex);
			}
		}

		/// <summary>
		/// Exceptions from arm subscribers are logged here, so one failing handler stops the
		/// remaining handlers on that delegate but does not abort the update handler.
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
				PluginAPI.Logger.Internal.LogException(ex);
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
				PluginAPI.Logger.Internal.LogException(ex);
			}
		}

		/// <summary>
		/// After notifying subscribers, derives the semi-automatic operation. Idle maps to MainMenu
		/// and start to Run; any other state looks at the selected material index: 1001 gives
		/// Remove, 1003 gives Clean, and 1002 picks by option 2 (1 MaterialFill, 2 Inspection, 3
		/// CartridgePositioning). For example a state other than idle or start, index 1002 and
		/// option 2 equal to 2 give Inspection. Any other combination, such as index 1002 with
		/// option 4, leaves the operation unchanged. This mapping runs outside the try block, so a
		/// conversion error reaches the update handler's catch.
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
				PluginAPI.Logger.Internal.LogException(ex);
			}

			if (m_State == PluginAPI.Process.Paint.Options.CBS.HandlerState.HANDLER_IDLE)
			{
				SemiAutomaticOperation = SemiAutomaticOperation.MainMenu;
			}
			else if (m_State == PluginAPI.Process.Paint.Options.CBS.HandlerState.HANDLER_START)
			{
				SemiAutomaticOperation = SemiAutomaticOperation.Run;
			}
            else if (Convert.ToInt32(m_SelectedMaterialIndexTag.Value) == 1001)
			{
				SemiAutomaticOperation = SemiAutomaticOperation.Remove;
			}
			else if (Convert.ToInt32(m_SelectedMaterialIndexTag.Value) == 1002)
			{
				if (Convert.ToInt32(m_SelectedMaterialOption2Tag.Value) == 1)
				{
					SemiAutomaticOperation = SemiAutomaticOperation.MaterialFill;
				}
				if (Convert.ToInt32(m_SelectedMaterialOption2Tag.Value) == 2)
				{
					SemiAutomaticOperation = SemiAutomaticOperation.Inspection;
				}
				if (Convert.ToInt32(m_SelectedMaterialOption2Tag.Value) == 3)
				{
					SemiAutomaticOperation = SemiAutomaticOperation.CartridgePositioning;
				}
			}
			else if (Convert.ToInt32(m_SelectedMaterialIndexTag.Value) == 1003)
			{
				SemiAutomaticOperation = SemiAutomaticOperation.Clean;
			}
		}

        /// <summary>
        /// Unlike the arm, data and state events, this event and the two below have no catch of
        /// their own; a subscriber exception propagates to the caller, which logs it.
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

        private void FireSemiAutomaticOperationChanged()
        {
			if (m_OnSemiAutomaticOperationChanged != null)
			{
                m_OnSemiAutomaticOperationChanged(this);
            }
        }

		/// <summary>
		/// Entry point for the IFS tag's DataChanged callback; it forwards the tag to UpdateIFSes
		/// and logs anything that escapes.
		/// </summary>
		private void m_IFSesTag_OnDataUpdate(PluginAPI.Servers.IDataServerTag tag)
		{
			try
			{
				UpdateIFSes(tag);
			}
			catch (Exception ex)
			{
				PluginAPI.Logger.Internal.LogException(ex);
			}
		}
        /// <summary>
        /// Entry point for the cartridge tag's DataChanged callback; it forwards the tag to
        /// UpdateCartridges and logs anything that escapes.
        /// </summary>
        private void m_CartridgesTag_OnDataUpdate(PluginAPI.Servers.IDataServerTag tag)
        {
            try
            {
                UpdateCartridges(tag);
            }
            catch (Exception ex)
            {
                PluginAPI.Logger.Internal.LogException(ex);
            }
        }

		/// <summary>
		/// Does nothing when the tag has no value or the value is not a node list. On the first
		/// successful call it builds the list in node order; later calls update the stored
		/// cartridge at the same position. If a later node list is longer than the stored list, the
		/// indexer throws, the exception is logged and OnCartridgeChanged is not raised.
		/// </summary>
		private void UpdateCartridges(PluginAPI.Servers.IDataServerTag tag)
        {
			try
			{
				if (tag.Value == null)
				{
					return;
				}
				List<PluginAPI.Data.IDataNode> dataNodeArray = tag.Value as List<PluginAPI.Data.IDataNode>;
				if (dataNodeArray != null) 
				{
					bool firstCreate = false;
					if (m_Cartridges == null) 
					{
						firstCreate = true;
						m_Cartridges = new List<PluginAPI.Process.Paint.Options.CBS.ICartridge>();
					}
					lock(m_Cartridges) 
					{
						foreach (PluginAPI.Data.IDataNode cartREce in dataNodeArray)
						{
							// The position comes from IndexOf on the node list, so it is the first
							// index at which the list holds a node equal to this one.
							int index = dataNodeArray.IndexOf(cartREce);
							if (firstCreate)
							{
								// If parsing fails, CreateOrUpdateCartridge returns null and that
								// null is stored, which keeps the list positions aligned with the
								// nodes.
								m_Cartridges.Add(CreateOrUpdateCartridge(index, null, cartREce));
							} 
							else 
							{
								// The return value is not stored on this path; the update relies
								// on the existing Cartridge being changed in place. If the stored
								// entry is null or not a Cartridge, a new object is built and then
								// dropped.
								CreateOrUpdateCartridge(index, m_Cartridges[index] as Cartridge, cartREce);
							}
						}
					}
					// Raised once per node list, after the lock is released, even when no field
					// actually changed.
					FireCartridgeChanged();
				}
			}
			catch (Exception ex)
			{
				PluginAPI.Logger.Internal.LogException(ex);
			}
        }

        /// <summary>
        /// Same flow as UpdateCartridges for the IFS node list: nothing happens when the value is
        /// null or not a node list, the list is built on the first call, and existing entries are
        /// updated in place by position after that.
        /// </summary>
        private void UpdateIFSes(PluginAPI.Servers.IDataServerTag tag)
        {
			try
			{
				if (tag.Value == null)
				{
					return;
				}
				List<PluginAPI.Data.IDataNode> dataNodeArray = tag.Value as List<PluginAPI.Data.IDataNode>;
				if (dataNodeArray != null) 
				{
					bool firstCreate = false;
					if (m_IFSes == null) 
					{
						firstCreate = true;
						m_IFSes = new List<PluginAPI.Process.Paint.Options.CBS.IIFS>();
					}
					lock(m_IFSes) 
					{
						foreach (PluginAPI.Data.IDataNode ifsDataNode in dataNodeArray)
						{
							int index = dataNodeArray.IndexOf(ifsDataNode);
							if (firstCreate)
							{
								m_IFSes.Add(CreateOrUpdateIFS(null, ifsDataNode));
							} 
							else 
							{
								// As with cartridges, a null or non-IFS stored entry leads to a
								// new object that is not kept.
								CreateOrUpdateIFS(m_IFSes[index] as IFS, ifsDataNode);
							}
						}
					}
					FireIFSChanged();
				}
			}
			catch (Exception ex)
			{
				PluginAPI.Logger.Internal.LogException(ex);
			}
        }

        /// <summary>
        /// Expects the node's children in a fixed order: material, volume, last fill time,
        /// continuous use, times filled, times cleaned, times FT cleaned, global ID. Every child is
        /// parsed before anything is assigned, so a bad child (for example "abc" where an integer
        /// is expected) leaves an existing cartridge untouched; the error is logged and null is
        /// returned. The index is used only when a new cartridge is constructed.
        /// </summary>
        private Cartridge CreateOrUpdateCartridge(int index, Cartridge cart, PluginAPI.Data.IDataNode dataNode)
        {
            try
            {
                int material = Convert.ToInt32(dataNode.Children[0].ToString(), m_FormatProvider);
                double volume = Convert.ToDouble(dataNode.Children[1].ToString(), m_FormatProvider);
                int lastFillTime = Convert.ToInt32(dataNode.Children[2].ToString(), m_FormatProvider);
                double continousUse = Convert.ToDouble(dataNode.Children[3].ToString(), m_FormatProvider);
                int timesFilled = Convert.ToInt32(dataNode.Children[4].ToString(), m_FormatProvider);
                int timesCleaned = Convert.ToInt32(dataNode.Children[5].ToString(), m_FormatProvider);
                int timesFTCleaned = Convert.ToInt32(dataNode.Children[6].ToString(), m_FormatProvider);
                int globalID = Convert.ToInt32(dataNode.Children[7].ToString(), m_FormatProvider);
                if (cart == null)
                {
                    return new Cartridge(index, material, volume, lastFillTime, continousUse,
                        timesFilled, timesCleaned, timesFTCleaned, globalID);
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
                    cart.GlobalID = globalID;
                    return cart;
                }
            }
            catch (Exception ex)
            {
                PluginAPI.Logger.Internal.LogException(ex);
            }
            return null;
        }

        /// <summary>
        /// Expects seven children: location, material, last fill time, continuous use, times
        /// filled, times cleaned, times FT cleaned. The location becomes the IFS AddressIndex, and
        /// like cartridges, all fields are parsed before any is assigned, so a failed parse returns
        /// null and leaves an existing IFS unchanged.
        /// </summary>
        private IFS CreateOrUpdateIFS(IFS ifs, PluginAPI.Data.IDataNode dataNode)
        {
            try
            {
                int ifsLocation = Convert.ToInt32(dataNode.Children[0].ToString(), m_FormatProvider);
                int material = Convert.ToInt32(dataNode.Children[1].ToString(), m_FormatProvider);
				int lastFillTime = Convert.ToInt32(dataNode.Children[2].ToString(), m_FormatProvider);
				double continousUse = Convert.ToDouble(dataNode.Children[3].ToString(), m_FormatProvider);
				int timesFilled = Convert.ToInt32(dataNode.Children[4].ToString(), m_FormatProvider);
				int timesCleaned = Convert.ToInt32(dataNode.Children[5].ToString(), m_FormatProvider);
				int timesFTCleaned = Convert.ToInt32(dataNode.Children[6].ToString(), m_FormatProvider);
				if (ifs == null)
				{
					return new IFS(ifsLocation, material, lastFillTime, continousUse, 
						timesFilled, timesCleaned, timesFTCleaned); 
				}
				else
				{
					ifs.AddressIndex = ifsLocation;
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
                PluginAPI.Logger.Internal.LogException(ex);
            }
            return null;
        }

		/// <summary>
		/// Does nothing when no group exists, so a second Dispose call has no effect. Tags and
		/// callbacks are removed before the group is taken off the data server, and the group and
		/// base plate are set to null last, so a later getter call sets everything up again. The
		/// cached cartridge and IFS lists are kept.
		/// </summary>
		private void DisposeSignals()
		{
			if (m_CBSGroup != null)
			{
				m_CBSGroup.RemoveAllTags();
				m_CBSGroup.OnGroupUpdate -= new PluginAPI.Servers.GroupUpdateCallback(m_CBSGroup_OnDataUpdate);
                m_CartridgesTag.OnDataChanged -= new PluginAPI.Servers.DataChangeCallback(m_CartridgesTag_OnDataUpdate);
				if (m_Machine != null && m_Machine.Controller != null &&
					m_Machine.Controller.DataServer != null)
				{
					m_Machine.Controller.DataServer.RemoveServerGroup(m_CBSGroup);
				}
				m_BasePlate.Dispose();
				m_BasePlate = null;
				m_CBSGroup = null;
			}
		}

		#endregion

		#region ICBS Members

        /// <summary>
        /// Reading this property is one of the triggers for lazy setup; it still returns null when
        /// no machine or controller is available.
        /// </summary>
        public PluginAPI.Process.Paint.Options.CBS.IBasePlate BasePlate
        {
            get
            {
                if (m_BasePlate == null)
                {
                    SetupSignals();
                }
                return m_BasePlate;
            }
        }

        /// <summary>
        /// When the list has not been built yet, this sets up signals and pulls the tag's current
        /// value at once instead of waiting for a DataChanged callback. It returns a read-only
        /// wrapper over the live list, so callers see later in-place updates, and null when no node
        /// list could be read.
        /// </summary>
        public System.Collections.Generic.IList<PluginAPI.Process.Paint.Options.CBS.ICartridge> Cartridges
        {
            get 
            {
                if (m_Cartridges == null)
                {
                    SetupSignals();
					UpdateCartridges(m_CartridgesTag);
                }
                if (m_Cartridges != null)
                {
                    return m_Cartridges.AsReadOnly();
                }
                else
                {
                    return null;
                }
            }
        }

		/// <summary>
		/// Same lazy pattern as Cartridges: it sets up signals, reads the IFS tag's current value,
		/// and returns a read-only view of the live list, or null.
		/// </summary>
		public System.Collections.Generic.IList<PluginAPI.Process.Paint.Options.CBS.IIFS> IFSes
		{
			get
			{
				if (m_IFSes == null)
				{
					SetupSignals();
					UpdateIFSes(m_IFSesTag);
				}
				if (m_IFSes != null)
				{
					return m_IFSes.AsReadOnly();
				}
				else
				{
					return null;
				}
			}
		}
        #endregion

        #region Actions

        /// <summary>
        /// Returns -1 cast to PaintCommandResult when there is no machine or no paint object;
        /// otherwise it returns the Result of the executed command.
        /// </summary>
        private PaintCommandResult SendPCPCommand(PaintCommandIds cmdID, int[] args, bool requireMaster)
        {
            PaintCommandResult result = (PaintCommandResult)(-1);
            if (m_Machine != null && m_Paint != null)
            {
                return m_Paint.PaintCommands.ExecutePCPCommand(cmdID, args).Result;
            }
            return result;
        }

		public PaintCommandResult SetServo(bool enable)
		{
			// Sends 0 when enable is true and 1 when it is false.
			return SendPCPCommand(PaintCommandIds.CBSServoEnable, new int[] { enable ? 0 : 1 }, false);
		}

		public PaintCommandResult SetBrake(bool release)
		{
			// Code 1 when release is true, 2 otherwise.
			return SendPCPCommand(PaintCommandIds.CBSServoBrake, new int[] { release ? 1 : 2 }, false);
		}

		public PaintCommandResult ResetData()
		{
			return SendPCPCommand(PaintCommandIds.CbsResetStatesAndRereadData, null, false);
		}

		public PaintCommandResult MoveVerticalArm(ArmDirection direction)
		{
			// Code 1 for Up; any other direction sends 2.
			return SendPCPCommand(PaintCommandIds.CBSArmVerticalOp, new int[] { direction == ArmDirection.Up ? 1 : 2 }, false);
		}

		public PaintCommandResult SetGripper(Gripper gripper, GripperAction action)
		{
			// Sends the gripper code first and the action code second, each 1 or 2; for example
			// the right gripper closing sends {2, 2}.
			return SendPCPCommand(PaintCommandIds.CbsGripperOp,
				new int[] { gripper == Gripper.LeftGripper ? 1 : 2, action == GripperAction.Open ? 1 : 2 }, false);
		}

		public PaintCommandResult MoveCartridge(IAddress source, IAddress destination)
		{
			// The first argument 1 selects the move operation of the shared CBSMove command;
			// ProcessCartridge, FillCartridge and Check use 2, 3 and 4. A null source or
			// destination throws when its AddressIndex is read.
			return SendPCPCommand(PaintCommandIds.CBSMove, new int[] { 1, source.AddressIndex, destination.AddressIndex }, false);
		}

		public PaintCommandResult ProcessCartridge(ICartridge cartridge, CartridgeAction action)
		{
			// The action code defaults to 1, so any action other than the three listed is sent
			// with the same code as Clean.
			int cbsAction = 1;
			switch (action)
			{
				case CartridgeAction.Clean:
					{
						cbsAction = 1;
						break;
					}
				case CartridgeAction.FillAir:
					{
						cbsAction = 2;
						break;
					}
				case CartridgeAction.FillSolvent:
					{
						cbsAction = 3;
						break;
					}
			}
			// A null cartridge is sent as index 0.
			return SendPCPCommand(PaintCommandIds.CBSMove, new int[] { 2, cartridge != null ? cartridge.Index : 0, cbsAction }, false);
		}

		public PaintCommandResult FillCartridge(ICartridge cartridge, int material)
		{
			// Sub-operation 3 with the cartridge index (0 when null) and the raw material number.
			return SendPCPCommand(PaintCommandIds.CBSMove, new int[] { 3, cartridge != null ? cartridge.Index : 0, material }, false);
		}

		public PaintCommandResult Check()
		{
			// Sub-operation 4 takes no further arguments.
			return SendPCPCommand(PaintCommandIds.CBSMove, new int[] { 4 }, false);
		}

		public PaintCommandResult EmptyApplicator()
		{
			return SendPCPCommand(PaintCommandIds.CBSEmptyApplicator, new int[] { 0 }, false);
		}

		public PaintCommandResult MoveServo(Gripper gripper, IAddress destination)
		{
			// Sends the destination address first and the gripper enum's underlying integer
			// second.
			return SendPCPCommand(PaintCommandIds.CBSServoMove, new int[] { destination.AddressIndex, (int) gripper }, false);
		}

		public PaintCommandResult StationLocking(IAddress address, bool stationLock)
		{
			// Code 1 locks the station and 2 unlocks it; the address must not be null.
			return SendPCPCommand(PaintCommandIds.CBSStationLocking, new int[] { address.AddressIndex, stationLock ? 1 : 2 }, false);
		}

		public PaintCommandResult ApplicatorControl(ApplicatorAction action)
		{
            // Sends the enum's underlying integer unchanged.
            return SendPCPCommand(PaintCommandIds.CBSApplicatorControl, new int[] { (int)action }, false);
        }
        #endregion
        #region IOption Members

        public string Name
        {
            get { return "CBS"; }
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
			DisposeSignals();
        }

        #endregion
		/// <summary>
		/// Maps addresses 102 to 107 onto their cached unlock signals and inverts them; for example
		/// an address of 104 with its unlock signal true reports false. Any other address reports
		/// false. The values come from the last group update, not from a fresh read.
		/// </summary>
		public bool StationLockState(IAddress address)
		{
			switch (address.AddressIndex)
			{
				case 102:
					{
						return !m_H1UnlockIFS102;
					}
				case 103:
					{
						return !m_H1UnlockIFS103;
					}
				case 104:
					{
						return !m_H1UnlockIFS104;
					}
				case 105:
					{
						return !m_H1UnlockIFS105;
					}
				case 106:
					{
						return !m_H1UnlockIFS106;
					}
				case 107:
					{
						return !m_H1UnlockIFS107;
					}
				default:
					return false;
			}
		}
	}
}
