/*
 * Mirrors a cartridge handling system's controller signals into cached fields and forwards
 * operator commands to the controller as paint commands. The first read of BasePlate, Cartridges
 * or IFSes registers one data server group of tags and activates it. After that, group polls
 * update the scalar fields, and separate tag callbacks rebuild or refresh the cartridge and IFS
 * lists. Changes are reported through six events, and each of them calls a new subscriber once at
 * once with the current object. The handler state also drives a derived SemiAutomaticOperation
 * value, which is only recomputed after a state change.
 */
using System;
using System.Collections.Generic;

using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Data;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint.Options;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint.Options.CBS;
using System.Globalization;

namespace DRAVEVIO.Robotics.Paint.RobView.Process.Paint.Options.CBS {
    // This class does the CBS process.
    // It is responsible of getting the data from the controller and also sending commands to the controller.
    internal class GlobalCBS : ICBS {
        /// <summary>
        /// Tag names are compared by exact string equality in m_CBSGroup_OnDataUpdate, so renaming
        /// one constant changes both the registration and the dispatch branch that reads its value.
        /// </summary>
        const string HANDLER_STATE_TAGNAME = @"Rapid.mctask1.cbsglob.nHandlerState";
        const string CARTRIDGES_TAGNAME = @"Rapid.mctask1.cbsdata.Cartridge";
        const string IFSES_TAGNAME = @"Rapid.mctask1.cbsdata.IFS";
        const string ARM_DISTANCE_TAGNAME = @"IO.Analog.H1PosXAct";
        const string ARM_ANGLEAXIS_TAGNAME = @"IO.Analog.H1AngleAxisActPos";
        const string ARM_VERTICALAXIS_TAGNAME = @"IO.Analog.H1VertAxisActPos";
        const string GRIP_LEFTOPENSENSOR_TAGNAME = @"IO.Digital.H1OpenGripLeftS";
        const string GRIP_LEFTCLOSEDSENSOR_TAGNAME = @"IO.Digital.H1ClsGripLeftS";
        const string GRIP_RIGHTOPENSENSOR_TAGNAME = @"IO.Digital.H1OpenGripRightS";
        const string GRIP_RIGHTCLOSEDSENSOR_TAGNAME = @"IO.Digital.H1ClsGripRightS";
        const string GRIP_RIGHTCARTRIDGESENSOR_TAGNAME = @"IO.Digital.H1CartRightS";
        const string GRIP_LEFTCARTRIDGESENSOR_TAGNAME = @"IO.Digital.H1CartLeftS";
        const string SERVOENABLE_ANGLEAXIS_TAGNAME = @"IO.Digital.H1AngleAxisEn";
        const string SERVOENABLE_VERTICALAXIS_TAGNAME = @"IO.Digital.H1VertAxisEn";
        const string BRAKE_ANGLEAXIS_TAGNAME = @"IO.Digital.H1AngleAxisBrake";
        const string BRAKE_VERTICALAXIS_TAGNAME = @"IO.Digital.H1VertAxisBrake";
        const string VACUUM_TAGNAME = @"IO.Digital.A1Vacuum";
        const string VACUUMPS_TAGNAME = @"IO.Digital.A1VacuumPS";
        const string REMOVEAIR_TAGNAME = @"IO.Digital.A1Remove";
        const string H1UNLOCKIFS102_TAGNAME = @"IO.Digital.H1UnlockIFS102";
        const string H1UNLOCKIFS103_TAGNAME = @"IO.Digital.H1UnlockIFS103";
        const string H1UNLOCKIFS104_TAGNAME = @"IO.Digital.H1UnlockIFS104";
        const string H1UNLOCKIFS105_TAGNAME = @"IO.Digital.H1UnlockIFS105";
        const string H1UNLOCKIFS106_TAGNAME = @"IO.Digital.H1UnlockIFS106";
        const string H1UNLOCKIFS107_TAGNAME = @"IO.Digital.H1UnlockIFS107";
        const string SELECTEDMATERIALINDEX_TAGNAME = @"Rapid.mctask1.mcglobal.nSelMtrlIndex";
        const string SELECTEDMATERIALOPTION1_TAGNAME = @"Rapid.mctask1.mcglobal.nSelMtrlOption1";
        const string SELECTEDMATERIALOPTION2_TAGNAME = @"Rapid.mctask1.mcglobal.nSelMtrlOption2";
        /// <summary>
        /// Thresholds on the vertical axis position used by GripUpSensor and GripDownSensor; any
        /// position from 5 to 495 inclusive makes both of them report false.
        /// </summary>
        const double VERTICAL_ARM_UP_VALUE = 495;
        const double VERTICAL_ARM_DOWN_VALUE = 5;

        /// <summary>
        /// Given "." as the decimal separator in the constructor, so cartridge and IFS fields parse
        /// the same under any thread culture, e.g. "12.5" becomes 12.5.
        /// </summary>
        private NumberFormatInfo m_FormatProvider;

        /// <summary>
        /// Each add accessor below invokes the new handler once with this before subscribing it, so
        /// a subscriber gets the current values at once without waiting for the next change.
        /// </summary>
        private event ChangedDelegate m_OnArmChanged = null;
        public event ChangedDelegate OnArmChanged {
            add {
                value(this);
                this.m_OnArmChanged += value;
            }
            remove { this.m_OnArmChanged -= value; }
        }

        /// <summary>
        /// Raised after a poll in which arm distance, a servo enable, a brake, a vacuum, remove-air
        /// or a station unlock signal changed.
        /// </summary>
        private event ChangedDelegate m_OnCBSDataChanged = null;
        public event ChangedDelegate OnCBSDataChanged {
            add {
                value(this);
                this.m_OnCBSDataChanged += value;
            }
            remove { this.m_OnCBSDataChanged -= value; }
        }

        /// <summary>
        /// Raised only when the polled handler state number differs from m_State; FireStateChanged
        /// also recomputes SemiAutomaticOperation afterwards.
        /// </summary>
        private event ChangedDelegate m_OnStateChanged = null;
        public event ChangedDelegate OnStateChanged {
            add {
                value(this);
                this.m_OnStateChanged += value;
            }
            remove { this.m_OnStateChanged -= value; }
        }

        /// <summary>
        /// Raised after each cartridge tag update that reached the list-building step, even when no
        /// field value differed.
        /// </summary>
        private event ChangedDelegate m_OnCartridgeChanged = null;
        public event ChangedDelegate OnCartridgeChanged {
            add {
                value(this);
                this.m_OnCartridgeChanged += value;
            }
            remove { this.m_OnCartridgeChanged -= value; }
        }

        /// <summary>
        /// Raised after each IFS tag update that reached the list-building step, even when no field
        /// value differed.
        /// </summary>
        private event ChangedDelegate m_OnIFSChanged = null;
        public event ChangedDelegate OnIFSChanged {
            add {
                value(this);
                this.m_OnIFSChanged += value;
            }
            remove { this.m_OnIFSChanged -= value; }
        }

        /// <summary>
        /// Raised only by the SemiAutomaticOperation setter, and only when the assigned value
        /// differs from the current one.
        /// </summary>
        private event ChangedDelegate m_OnSemiAutomaticOperationChanged = null;
        public event ChangedDelegate OnSemiAutomaticOperationChanged {
            add {
                value(this);
                this.m_OnSemiAutomaticOperationChanged += value;
            }
            remove { this.m_OnSemiAutomaticOperationChanged -= value; }
        }

        /// <summary>
        /// Starts as HANDLER_IDLE and is then overwritten by casting the raw integer from the
        /// handler state tag, so it may hold values outside the named members.
        /// </summary>
        HandlerState m_State = HandlerState.HANDLER_IDLE;
        public HandlerState State { get { return m_State; } }

        CBSType _cbsType = CBSType.GlobalCBS;

        /// <summary>
        /// Only stores its references; no tags are registered here, so the object stays passive
        /// until BasePlate, Cartridges or IFSes is first read.
        /// </summary>
        internal GlobalCBS(IMachine machine, Paint paint) {
            m_FormatProvider = new NumberFormatInfo();
            m_FormatProvider.NumberDecimalSeparator = ".";

            m_Machine = machine;
            m_Paint = paint;
        }

        /// <summary>
        /// Builds up necessary data servers required to manage the control of a CBS
        /// </summary>
        void SetupSignals() {
            // The m_CBSGroup null check keeps repeated calls from adding a second group; if there
            // is no machine or controller, nothing is set up and m_BasePlate stays null.
            if ((m_Machine != null) && (m_Machine.Controller != null) && (m_CBSGroup == null)) { // RV44 to check validity of m_Machine.Controller

                m_CBSGroup = m_Machine.Controller.DataServer.AddServerGroup("CBS Signals");

                // One group callback reads every scalar tag per update; only the cartridge and IFS
                // tags get their own per-tag callbacks below.
                m_CBSGroup.OnGroupUpdate += new GroupUpdateCallback(m_CBSGroup_OnDataUpdate);

                m_HandlerStateTag = m_CBSGroup.AddTag(HANDLER_STATE_TAGNAME);

                m_ArmDistanceTag = m_CBSGroup.AddTag(ARM_DISTANCE_TAGNAME);
                m_ArmAngleAxisTag = m_CBSGroup.AddTag(ARM_ANGLEAXIS_TAGNAME);
                m_ArmVerticalAxisTag = m_CBSGroup.AddTag(ARM_VERTICALAXIS_TAGNAME);

                m_GripLeftOpenSensorTag = m_CBSGroup.AddTag(GRIP_LEFTOPENSENSOR_TAGNAME);
                m_GripLeftClosedSensorTag = m_CBSGroup.AddTag(GRIP_LEFTCLOSEDSENSOR_TAGNAME);
                m_GripRightOpenSensorTag = m_CBSGroup.AddTag(GRIP_RIGHTOPENSENSOR_TAGNAME);
                m_GripRightClosedSensorTag = m_CBSGroup.AddTag(GRIP_RIGHTCLOSEDSENSOR_TAGNAME);
                m_GripRightCartridgeSensorTag = m_CBSGroup.AddTag(GRIP_RIGHTCARTRIDGESENSOR_TAGNAME);
                m_GripLeftCartridgeSensorTag = m_CBSGroup.AddTag(GRIP_LEFTCARTRIDGESENSOR_TAGNAME);

                m_ServoEnable_AngleAxis_Tag = m_CBSGroup.AddTag(SERVOENABLE_ANGLEAXIS_TAGNAME);
                m_ServoEnable_VerticalAxis_Tag = m_CBSGroup.AddTag(SERVOENABLE_VERTICALAXIS_TAGNAME);

                m_Brake_AngleAxis_Tag = m_CBSGroup.AddTag(BRAKE_ANGLEAXIS_TAGNAME);
                m_Brake_VerticalAxis_Tag = m_CBSGroup.AddTag(BRAKE_VERTICALAXIS_TAGNAME);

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

                // The cartridge and IFS tags carry structured data, so they go through
                // UpdateCartridges and UpdateIFSes instead of the polling loop.
                m_CartridgesTag = m_CBSGroup.AddTag(CARTRIDGES_TAGNAME);
                m_CartridgesTag.OnDataChanged += new DataChangeCallback(m_CartridgesTag_OnDataUpdate);

                m_IFSesTag = m_CBSGroup.AddTag(IFSES_TAGNAME);
                m_IFSesTag.OnDataChanged += new DataChangeCallback(m_IFSesTag_OnDataUpdate);

                // Activation comes after every tag and callback is registered, so the first update
                // already sees the full tag list.
                m_CBSGroup.Active = true;
                // BasePlate is created last; its non-null value is what the BasePlate getter uses
                // to skip setup on later reads.
                m_BasePlate = new BasePlate(this);
            }
        }

        public CBSType CBSType { get { return _cbsType; } }

        public double ArmDistance { get { return m_ArmDistance; } }

        public double ArmAnglePosition { get { return m_ArmAngleAxisPos; } }

        public double ArmVerticalPosition { get { return m_ArmVerticalAxisPos; } }

        /// <summary>
        /// Derived from the analog vertical position rather than a digital sensor, e.g. 496 gives
        /// true and 495 gives false.
        /// </summary>
        public bool GripUpSensor { get { return VERTICAL_ARM_UP_VALUE < m_ArmVerticalAxisPos; } }

        /// <summary>
        /// True only strictly below 5, e.g. 4.9 gives true and 5 gives false.
        /// </summary>
        public bool GripDownSensor { get { return m_ArmVerticalAxisPos < VERTICAL_ARM_DOWN_VALUE; } }

        public bool GripLeftOpenSensor { get { return m_GripLeftOpenSensor; } }

        public bool GripLeftClosedSensor { get { return m_GripLeftClosedSensor; } }

        public bool GripRightOpenSensor { get { return m_GripRightOpenSensor; } }

        public bool GripRightClosedSensor { get { return m_GripRightClosedSensor; } }

        public bool GripRightCartridgeSensor { get { return m_GripRightCartridgeSensor; } }

        public bool GripLeftCartridgeSensor { get { return m_GripLeftCartridgeSensor; } }

        /// <summary>
        /// Reports true only when both the angle axis and the vertical axis enable signals are set.
        /// </summary>
        public bool ServoEnable { get { return m_ServoEnable_AngleAxis && m_ServoEnable_VerticalAxis; } }

        public bool BrakeAngleAxis { get { return m_Brake_AngleAxis; } }

        public bool BrakeVerticalAxis { get { return m_Brake_VerticalAxis; } }

        public bool Calibrated { get { return m_Calibrated; } }

        public bool Vacuum { get { return m_Vacuum; } }

        public bool VacuumPS { get { return m_VacuumPS; } }

        public bool RemoveAir { get { return m_RemoveAir; } }

        public IDataServerGroup CBS_DataServerGroup { get { return m_CBSGroup; } }

        /// <summary>
        /// The private setter fires the change event only on a real change, so FireStateChanged can
        /// assign the same value again without notifying anyone.
        /// </summary>
        public SemiAutomaticOperation SemiAutomaticOperation {
            get { return m_SemiAutomaticOperation; }
            private set {
                if (m_SemiAutomaticOperation != value) {
                    m_SemiAutomaticOperation = value;
                    FireSemiAutomaticOperationChanged();
                }
            }
        }

        IMachine m_Machine;
        Paint m_Paint;
        IDataServerGroup m_CBSGroup;

        IDataServerTag m_HandlerStateTag;

        IDataServerTag m_CartridgesTag;
        IDataServerTag m_IFSesTag;
        IDataServerTag m_ArmDistanceTag;
        IDataServerTag m_ArmAngleAxisTag;
        IDataServerTag m_ArmVerticalAxisTag;
        IDataServerTag m_GripLeftOpenSensorTag;
        IDataServerTag m_GripLeftClosedSensorTag;
        IDataServerTag m_GripRightOpenSensorTag;
        IDataServerTag m_GripRightClosedSensorTag;
        IDataServerTag m_GripRightCartridgeSensorTag;
        IDataServerTag m_GripLeftCartridgeSensorTag;
        IDataServerTag m_ServoEnable_AngleAxis_Tag;
        IDataServerTag m_ServoEnable_VerticalAxis_Tag;
        IDataServerTag m_Brake_AngleAxis_Tag;
        IDataServerTag m_Brake_VerticalAxis_Tag;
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

        BasePlate m_BasePlate = null;
        List<ICartridge> m_Cartridges;
        List<IIFS> m_IFSes;

        double m_ArmDistance;
        double m_ArmAngleAxisPos;
        double m_ArmVerticalAxisPos;
        bool m_GripLeftOpenSensor;
        bool m_GripLeftClosedSensor;
        bool m_GripRightOpenSensor;
        bool m_GripRightClosedSensor;
        bool m_GripRightCartridgeSensor;
        bool m_GripLeftCartridgeSensor;
        bool m_ServoEnable_AngleAxis;
        bool m_ServoEnable_VerticalAxis;
        bool m_Brake_AngleAxis;
        bool m_Brake_VerticalAxis;
        bool m_Calibrated;
        bool m_Vacuum;
        bool m_VacuumPS;
        bool m_RemoveAir;

        bool m_H1UnlockIFS102;
        bool m_H1UnlockIFS103;
        bool m_H1UnlockIFS104;
        bool m_H1UnlockIFS105;
        bool m_H1UnlockIFS106;
        bool m_H1UnlockIFS107;

        SemiAutomaticOperation m_SemiAutomaticOperation;

        /// <summary>
        /// Walks every tag in the group, stores each converted value and sets one of three change
        /// flags. A conversion exception stops the remaining tags for this poll, skips all events,
        /// and is only logged.
        /// </summary>
        void m_CBSGroup_OnDataUpdate(IDataServerGroup group) {
            try {
                bool changed_state = false;
                bool changed_arm = false;
                bool changed_CBSData = false; // indicates whethers sensor data was updated during this poll

                foreach (IDataServerTag tag in group.TagList) {
                    // Arm distance changes set the CBS data flag, while the angle, vertical
                    // position and gripper sensors set the arm flag.
                    if ( tag.Name == ARM_DISTANCE_TAGNAME  ) {
                        double arm_distance = Convert.ToDouble(tag.Value);
                        if (arm_distance != this.m_ArmDistance) changed_CBSData = true;
                        this.m_ArmDistance = arm_distance;

                    } else if (tag.Name == ARM_ANGLEAXIS_TAGNAME) {
                        double armAngleAxisPos = Convert.ToDouble(tag.Value);
                        if (armAngleAxisPos != this.m_ArmAngleAxisPos) changed_arm = true;
                        this.m_ArmAngleAxisPos = armAngleAxisPos;

                    } else if (tag.Name == ARM_VERTICALAXIS_TAGNAME) {
                        double armVerticalAxisPos = Convert.ToDouble(tag.Value);
                        if (armVerticalAxisPos != this.m_ArmVerticalAxisPos) changed_arm = true;
                        this.m_ArmVerticalAxisPos = armVerticalAxisPos;

                    } else if (tag.Name == GRIP_LEFTOPENSENSOR_TAGNAME) {
                        bool gripLeftOpenSensor = Convert.ToBoolean(tag.Value);
                        if (gripLeftOpenSensor != this.m_GripLeftOpenSensor) changed_arm = true;
                        this.m_GripLeftOpenSensor = gripLeftOpenSensor;

                    } else if (tag.Name == GRIP_LEFTCLOSEDSENSOR_TAGNAME) {
                        bool gripLeftClosedSensor = Convert.ToBoolean(tag.Value);
                        if (gripLeftClosedSensor != this.m_GripLeftClosedSensor) changed_arm = true;
                        this.m_GripLeftClosedSensor = gripLeftClosedSensor;

                    } else if (tag.Name == GRIP_RIGHTOPENSENSOR_TAGNAME) {
                        bool gripRightOpenSensor = Convert.ToBoolean(tag.Value);
                        if (gripRightOpenSensor != this.m_GripRightOpenSensor) changed_arm = true;
                        this.m_GripRightOpenSensor = gripRightOpenSensor;

                    } else if (tag.Name == GRIP_RIGHTCLOSEDSENSOR_TAGNAME) {
                        bool gripRightClosedSensor = Convert.ToBoolean(tag.Value);
                        if (gripRightClosedSensor != this.m_GripRightClosedSensor) changed_arm = true;
                        this.m_GripRightClosedSensor = gripRightClosedSensor;

                    } else if (tag.Name == GRIP_RIGHTCARTRIDGESENSOR_TAGNAME) {
                        bool gripRightCartridgeSensor = Convert.ToBoolean(tag.Value);
                        if (gripRightCartridgeSensor != this.m_GripRightCartridgeSensor) changed_arm = true;
                        this.m_GripRightCartridgeSensor = gripRightCartridgeSensor;

                    } else if (tag.Name == GRIP_LEFTCARTRIDGESENSOR_TAGNAME) {
                        bool gripLeftCartridgeSensor = Convert.ToBoolean(tag.Value);
                        if (gripLeftCartridgeSensor != this.m_GripLeftCartridgeSensor) changed_arm = true;
                        this.m_GripLeftCartridgeSensor = gripLeftCartridgeSensor;

                    } else if (tag.Name == SERVOENABLE_ANGLEAXIS_TAGNAME) {
                        bool servoEnable_AngleAxis = Convert.ToBoolean(tag.Value);
                        if (servoEnable_AngleAxis != this.m_ServoEnable_AngleAxis) changed_CBSData = true;
                        this.m_ServoEnable_AngleAxis = servoEnable_AngleAxis;

                    } else if (tag.Name == SERVOENABLE_VERTICALAXIS_TAGNAME) {
                        bool servoEnable_VerticalAxis = Convert.ToBoolean(tag.Value);
                        if (servoEnable_VerticalAxis != this.m_ServoEnable_VerticalAxis) changed_CBSData = true;
                        this.m_ServoEnable_VerticalAxis = servoEnable_VerticalAxis;

                    } else if (tag.Name == BRAKE_ANGLEAXIS_TAGNAME) {
                        bool brake_AngleAxis = Convert.ToBoolean(tag.Value);
                        if (brake_AngleAxis != this.m_Brake_AngleAxis) changed_CBSData = true;
                        this.m_Brake_AngleAxis = brake_AngleAxis;

                    } else if (tag.Name == BRAKE_VERTICALAXIS_TAGNAME) {
                        bool brake_VerticalAxis = Convert.ToBoolean(tag.Value);
                        if (brake_VerticalAxis != this.m_Brake_VerticalAxis) changed_CBSData = true;
                        this.m_Brake_VerticalAxis = brake_VerticalAxis;

                    } else if (tag.Name == HANDLER_STATE_TAGNAME) {
                        // The comparison uses the integer form of the stored state, so any numeric
                        // change counts, including values with no named HandlerState member.
                        Int32 state = Convert.ToInt32(tag.Value);
                        if (state != (Int32)m_State) changed_state = true;
                        m_State = (HandlerState)state;

                    } else if (tag.Name == VACUUM_TAGNAME) {
                        bool vacuum = Convert.ToBoolean(tag.Value);
                        if (vacuum != m_Vacuum)
                            changed_CBSData = true;
                        m_Vacuum = vacuum;

                    } else if (tag.Name == VACUUMPS_TAGNAME) {
                        bool vacuumPS = Convert.ToBoolean(tag.Value);
                        if (vacuumPS != m_VacuumPS)
                            changed_CBSData = true;
                        m_VacuumPS = vacuumPS;

                    } else if (tag.Name == REMOVEAIR_TAGNAME) {
                        bool removeAir = Convert.ToBoolean(tag.Value);
                        if (removeAir != m_RemoveAir)
                            changed_CBSData = true;
                        m_RemoveAir = removeAir;

                    } else if (tag.Name == H1UNLOCKIFS102_TAGNAME) {
                        bool unlocked = Convert.ToBoolean(tag.Value);
                        if (unlocked != m_H1UnlockIFS102)
                            changed_CBSData = true;
                        m_H1UnlockIFS102 = unlocked;

                    } else if (tag.Name == H1UNLOCKIFS103_TAGNAME) {
                        bool unlocked = Convert.ToBoolean(tag.Value);
                        if (unlocked != m_H1UnlockIFS103)
                            changed_CBSData = true;
                        m_H1UnlockIFS103 = unlocked;

                    } else if (tag.Name == H1UNLOCKIFS104_TAGNAME) {
                        bool unlocked = Convert.ToBoolean(tag.Value);
                        if (unlocked != m_H1UnlockIFS104)
                            changed_CBSData = true;
                        m_H1UnlockIFS104 = unlocked;

                    } else if (tag.Name == H1UNLOCKIFS105_TAGNAME) {
                        bool unlocked = Convert.ToBoolean(tag.Value);
                        if (unlocked != m_H1UnlockIFS105)
                            changed_CBSData = true;
                        m_H1UnlockIFS105 = unlocked;

                    } else if (tag.Name == H1UNLOCKIFS106_TAGNAME) {
                        bool unlocked = Convert.ToBoolean(tag.Value);
                        if (unlocked != m_H1UnlockIFS106)
                            changed_CBSData = true;
                        m_H1UnlockIFS106 = unlocked;

                    } else if (tag.Name == H1UNLOCKIFS107_TAGNAME) {
                        bool unlocked = Convert.ToBoolean(tag.Value);
                        if (unlocked != m_H1UnlockIFS107)
                            changed_CBSData = true;
                        m_H1UnlockIFS107 = unlocked;

                    }
                }

                // Events fire in a fixed order after the whole list has been read: arm, then CBS
                // data, then state. Handlers therefore always see fully updated fields.
                if (changed_arm) {
                    FireArmChanged();
                }
                if (changed_CBSData) {
                    FireCBSDataChanged();
                }
                if (changed_state) {
                    FireStateChanged();
                }
            } catch (Exception ex) {
                Internal.LogException(ex);
            }
        }

        #region events

        /// <summary>
        /// Exceptions thrown by arm subscribers are logged here, so they never reach the polling
        /// loop.
        /// </summary>
        private void FireArmChanged() {
            try {
                if (m_OnArmChanged != null) {
                    m_OnArmChanged(this);
                }
            } catch (Exception ex) {
                Internal.LogException(ex);
            }
        }

        private void FireCBSDataChanged() {
            try {
                if (m_OnCBSDataChanged != null) {
                    m_OnCBSDataChanged(this);
                }
            } catch (Exception ex) {
                Internal.LogException(ex);
            }
        }

        /// <summary>
        /// Notifies state subscribers first, then maps the state onto SemiAutomaticOperation. That
        /// mapping runs outside the try, so an exception in it or in a SemiAutomaticOperation
        /// subscriber reaches the catch in m_CBSGroup_OnDataUpdate.
        /// </summary>
        private void FireStateChanged() {
            try {
                if (m_OnStateChanged != null) {
                    m_OnStateChanged(this);
                }
            } catch (Exception ex) {
                Internal.LogException(ex);
            }

            // Idle and Error map directly; every other state is classified by the selected
            // material tags instead.
            if (m_State == HandlerState.HANDLER_IDLE) {
                // reset static operation
                SemiAutomaticOperation = SemiAutomaticOperation.Idle;
            } else if (m_State == HandlerState.Error) {
                SemiAutomaticOperation = SemiAutomaticOperation.Error;
            } else {
                // Reads the tag values live instead of cached fields, because the material index
                // and options are never copied into fields in the polling loop.
                if (Convert.ToInt32(m_SelectedMaterialIndexTag.Value) == 1001) {
                    SemiAutomaticOperation = SemiAutomaticOperation.GunClean;
                } else if (Convert.ToInt32(m_SelectedMaterialIndexTag.Value) == 1002) {
                    // With index 1002, option 2 picks the operation: 1, 2 and 3 give COFpurge,
                    // RackCOFpurge and PaintTransport. Any other option, or an index outside 1001
                    // to 1003, leaves the previous operation in place.
                    if (Convert.ToInt32(m_SelectedMaterialOption2Tag.Value) == 1) { // Constant Out Flow
                        SemiAutomaticOperation = SemiAutomaticOperation.COFpurge; 
                    }

                    if (Convert.ToInt32(m_SelectedMaterialOption2Tag.Value) == 2) { // Extended Constant Out Flow
                        SemiAutomaticOperation = SemiAutomaticOperation.RackCOFpurge; 
                    }

                    if (Convert.ToInt32(m_SelectedMaterialOption2Tag.Value) == 3) { // Fill
                        SemiAutomaticOperation = SemiAutomaticOperation.PaintTransport;
                    }


                } else if (Convert.ToInt32(m_SelectedMaterialIndexTag.Value) == 1003) {
                     SemiAutomaticOperation = SemiAutomaticOperation.CompVentilate;
                }

            }

        }


        /// <summary>
        /// Unlike the three events above, this and the next two raisers have no try, so subscriber
        /// exceptions propagate to the caller's handler and are logged there.
        /// </summary>
        private void FireCartridgeChanged() {
            if (m_OnCartridgeChanged != null) {
                m_OnCartridgeChanged(this);
            }
        }

        private void FireIFSChanged() {
            if (m_OnIFSChanged != null) {
                m_OnIFSChanged(this);
            }
        }

        private void FireSemiAutomaticOperationChanged() {
            if (m_OnSemiAutomaticOperationChanged != null) {
                m_OnSemiAutomaticOperationChanged(this);
            }
        }

        #endregion

        void m_IFSesTag_OnDataUpdate(IDataServerTag tag) {
            try {
                this.UpdateIFSes(tag);
            } catch (Exception ex) {
                Internal.LogException(ex);
            }
        }

        void m_CartridgesTag_OnDataUpdate(IDataServerTag tag) {
            try {
                this.UpdateCartridges(tag);
            } catch (Exception ex) {
                Internal.LogException(ex);
            }
        }

        /// <summary>
        /// Builds m_Cartridges on its first successful call and later refreshes its entries in
        /// place by position. A null value or one that is not a List&lt;IDataNode&gt; returns
        /// before the event fires.
        /// </summary>
        private void UpdateCartridges(IDataServerTag tag) {
            try {
                if (tag.Value == null)
                    return;

                List<IDataNode> dn = tag.Value as List<IDataNode>;
                if (dn == null)
                    return;

                // Initialization is decided once per call. The first call appends one entry per
                // node; later calls never add or remove entries and update them by position.
                bool needsInitialization = false;
                if (m_Cartridges == null) {
                    needsInitialization = true;
                    m_Cartridges = new List<ICartridge>();
                }

                int i;
                // The lock is taken on the list itself, which is also the object wrapped by the
                // read-only view returned from Cartridges.
                lock (m_Cartridges) {
                    foreach (IDataNode node in dn) {
                        // The index is the node's position in the tag's list and is passed to the
                        // new Cartridge, so cartridge Index follows data order: the first node
                        // gets 0.
                        i = dn.IndexOf(node);
                        if (needsInitialization) {
                            // If a node fails to parse, CreateOrUpdateCartridge logs and returns
                            // null, and that null is what gets appended at this position.
                            m_Cartridges.Add(this.CreateOrUpdateCartridge(i, null, node));
                        } else {
                            // The in-place update ignores the return value; it relies on the
                            // existing object at position i being a Cartridge that gets mutated.
                            this.CreateOrUpdateCartridge(i, m_Cartridges[i] as Cartridge, node);
                        }
                    }
                } // lock ...
                FireCartridgeChanged();
            } catch (Exception ex) {
                Internal.LogException(ex);
            }
        }

        /// <summary>
        /// Same two-phase scheme as UpdateCartridges, except that each IFS takes its index from the
        /// node's first child, not from its list position.
        /// </summary>
        private void UpdateIFSes(IDataServerTag tag) {
            try {
                if (tag.Value == null)
                    return;

                List<IDataNode> dn = tag.Value as List<IDataNode>;
                if (dn == null)
                    return;

                bool needsInitialization = false;
                if (m_IFSes == null) {
                    needsInitialization = true;
                    m_IFSes = new List<IIFS>();
                }

                int i;
                lock (m_IFSes) {
                    foreach (IDataNode node in dn) {
                        i = dn.IndexOf(node);
                        if (needsInitialization) {
                            // New IFS objects get their address index from the data, so list
                            // position and AddressIndex are independent.
                            m_IFSes.Add(this.CreateOrUpdateIFS(null, node));

                        } else {
                            this.CreateOrUpdateIFS(m_IFSes[i] as IFS, node);
                        }
                    }
                } // lock ...
                // Fires after the lock is released, so subscribers reading IFSes do not run inside
                // it.
                FireIFSChanged();
            } catch (Exception ex) {
                Internal.LogException(ex);
            }
        }

        /// <summary>
        /// Parses eight children in fixed positions: material, volume, last fill time, continuous
        /// use, times filled, times cleaned, times FT cleaned and global id. It then either builds
        /// a new Cartridge or writes them into the given one.
        /// </summary>
        private Cartridge CreateOrUpdateCartridge(int index, Cartridge cart, IDataNode dataNode) {
            try {
                // Each child is turned into a string and parsed with the "." separator provider; a
                // missing child or bad text throws and ends in the catch below.
                Int32 nMaterial = Convert.ToInt32(dataNode.Children[0].ToString(), m_FormatProvider);
                double Volume = Convert.ToDouble(dataNode.Children[1].ToString(), m_FormatProvider);
                Int32 nLastFillTime = Convert.ToInt32(dataNode.Children[2].ToString(), m_FormatProvider);
                double fContinousUse = Convert.ToDouble(dataNode.Children[3].ToString(), m_FormatProvider);
                Int32 nTimesFilled = Convert.ToInt32(dataNode.Children[4].ToString(), m_FormatProvider);
                Int32 nTimesCleaned = Convert.ToInt32(dataNode.Children[5].ToString(), m_FormatProvider);
                Int32 nTimesFTCleaned = Convert.ToInt32(dataNode.Children[6].ToString(), m_FormatProvider);
                Int32 nGlobalID = Convert.ToInt32(dataNode.Children[7].ToString(), m_FormatProvider);

                // The index argument is only used when creating; an existing cartridge keeps its
                // index and has only its data fields overwritten.
                if (cart == null)
                    return new Cartridge(index, nMaterial, Volume, nLastFillTime, fContinousUse, nTimesFilled, nTimesCleaned,
                        nTimesFTCleaned, nGlobalID);
                cart.Material = nMaterial;
                cart.Volume = Volume;
                cart.LastFillTime = nLastFillTime;
                cart.ContinousUse = fContinousUse;
                cart.TimesFilled = nTimesFilled;
                cart.TimesCleaned = nTimesCleaned;
                cart.TimesFTCleaned = nTimesFTCleaned;
                cart.GlobalID = nGlobalID;
                return cart;

            } catch (Exception ex) {
                // On any parse failure nothing is assigned, because all values are parsed before
                // the first assignment, and the method returns null.
                Internal.LogException(ex);
            }
            return null;
        }

        /// <summary>
        /// Parses seven children in fixed positions: address index, material, last fill time,
        /// continuous use, times filled, times cleaned and times FT cleaned. There is no volume or
        /// global id here.
        /// </summary>
        private IFS CreateOrUpdateIFS(IFS ifs, IDataNode dataNode) {
            try {
                Int32 nIndex = Convert.ToInt32(dataNode.Children[0].ToString(), m_FormatProvider);
                Int32 nMaterial = Convert.ToInt32(dataNode.Children[1].ToString(), m_FormatProvider);
                Int32 nLastFillTime = Convert.ToInt32(dataNode.Children[2].ToString(), m_FormatProvider);
                double fContinousUse = Convert.ToDouble(dataNode.Children[3].ToString(), m_FormatProvider);
                Int32 nTimesFilled = Convert.ToInt32(dataNode.Children[4].ToString(), m_FormatProvider);
                Int32 nTimesCleaned = Convert.ToInt32(dataNode.Children[5].ToString(), m_FormatProvider);
                Int32 nTimesFTCleaned = Convert.ToInt32(dataNode.Children[6].ToString(), m_FormatProvider);
                if (ifs == null)
                    return new IFS(nIndex, nMaterial, nLastFillTime, fContinousUse, nTimesFilled, nTimesCleaned, nTimesFTCleaned);
                // On update the address index is overwritten as well, so an existing IFS object
                // can take on a different station number from new data.
                ifs.AddressIndex = nIndex;
                ifs.Material = nMaterial;
                ifs.LastFillTime = nLastFillTime;
                ifs.ContinousUse = fContinousUse;
                ifs.TimesFilled = nTimesFilled;
                ifs.TimesCleaned = nTimesCleaned;
                ifs.TimesFTCleaned = nTimesFTCleaned;
                return ifs;
            } catch (Exception ex) {
                Internal.LogException(ex);
            }
            return null;
        }

        /// <summary>
        /// Undoes SetupSignals when a group exists. Setting m_CBSGroup and m_BasePlate to null lets
        /// a later BasePlate read register everything again.
        /// </summary>
        void DisposeSignals() {
            if (m_CBSGroup != null) {
                // Tags are removed before the callbacks are detached and the group is dropped from
                // the data server.
                m_CBSGroup.RemoveAllTags();
                m_CBSGroup.OnGroupUpdate -= new GroupUpdateCallback(m_CBSGroup_OnDataUpdate);
                m_CartridgesTag.OnDataChanged -= new DataChangeCallback(m_CartridgesTag_OnDataUpdate);
                // The data server removal is skipped when the machine or controller is gone; local
                // cleanup still runs.
                if ((m_Machine != null) && (m_Machine.Controller != null) && (m_Machine.Controller.DataServer != null)) {
                    m_Machine.Controller.DataServer.RemoveServerGroup(m_CBSGroup);
                }
                // m_BasePlate is always non-null here, because SetupSignals assigns it in the same
                // block that creates m_CBSGroup.
                m_BasePlate.Dispose();
                m_BasePlate = null;
                // do not null m_Machine
                // do not null m_Paint
                m_CBSGroup = null;
            }
        }

        #region Private methods

        /// <summary>
        /// Reading this property is what sets up signals lazily; it can still return null when
        /// there is no machine or controller.
        /// </summary>
        public IBasePlate BasePlate {
            get {
                if (m_BasePlate == null) {
                    SetupSignals();
                }
                return m_BasePlate;
            }
        }

        /// <summary>
        /// On the first read, sets up signals and reads the cartridge tag once synchronously. The
        /// list is not reset in DisposeSignals, so once filled, this getter does not trigger setup
        /// again.
        /// </summary>
        public IList<ICartridge> Cartridges {
            get {
                if (m_Cartridges == null) {
                    SetupSignals();
                    // With no controller, m_CartridgesTag is null; the resulting exception is
                    // logged inside UpdateCartridges, and the check below then returns null.
                    UpdateCartridges(m_CartridgesTag);
                }
                // The list can still be null if the tag has no value yet or holds something other
                // than a List<IDataNode>.
                if (m_Cartridges == null) {
                    return null;
                }
                // Callers get a read-only wrapper over the live list, so later in-place updates
                // show through it.
                return m_Cartridges.AsReadOnly();
            }
        }

        /// <summary>
        /// Same lazy pattern as Cartridges, using the IFS tag and UpdateIFSes.
        /// </summary>
        public IList<IIFS> IFSes {
            get {
                if (m_IFSes == null) {
                    SetupSignals();
                    UpdateIFSes(m_IFSesTag);
                }
                if (m_IFSes == null) {
                    return null;
                }
                return m_IFSes.AsReadOnly();
            }
        }

        /// <summary>
        /// Sends a PCP command.
        /// </summary>
        /// <param name="cmdID">Command id..</param>
        /// <param name="args">Command arguments.</param>
        /// <param name="requireMaster">Is master required.</param>
        private PaintCommandResult SendPCPCommand(PaintCommandIds cmdID, int[] args, bool requireMaster) {
            // The value -1 is returned only when the machine or the paint reference is missing;
            // otherwise the result comes from the paint command response.
            PaintCommandResult result = (PaintCommandResult)(-1);

            if ((m_Machine != null) && (m_Paint != null)) {
                // Every command in this class goes through this call with a command id and an
                // integer argument array, which may be null as in ResetData.
                IPcpResponse response = m_Paint.PaintCommands.ExecutePCPCommand(cmdID, args);
                return response.Result;
            }

            return result;
        }

        /// <summary>
        /// Sends a command which rises the servo power off or on.
        /// </summary>
        /// <param name="enable">Enables or disables Servo power.</param>
        /// <returns>PCP reply.</returns>
        public PaintCommandResult SetServo(bool enable) {
            // The argument is inverted relative to the flag: enable sends 0 and disable sends 1.
            return SendPCPCommand(PaintCommandIds.CBSServoEnable, new int[] { (enable) ? 0 : 1 }, false);
        }

        /// <summary>
        /// Sends a command which releases or engages the brake control (for operation and awithout Servo power unit via software only).
        /// </summary>
        /// <param name="release">Releases or engages the brake control.</param>
        /// <returns>PCP reply.</returns>
        public PaintCommandResult SetBrake(bool release) {
            return PaintCommandResult.Success;
        }

        /// <summary>
        /// Sends a command which resets the internal CBS data (e.g. accumulated times after Maintenance work. Use this function carefully !).
        /// </summary>
        /// <returns>PCP reply.</returns>
        public PaintCommandResult ResetData() {
            // Sends no arguments at all, only the command id.
            return SendPCPCommand(PaintCommandIds.CbsResetStatesAndRereadData, null, false);
        }

        /// <summary>
        /// Sends a command which moves the vertical arm up or down.
        /// </summary>
        /// <param name="direction">Move up or down.</param>
        /// <returns>PCP reply.</returns>
        public PaintCommandResult MoveVerticalArm(ArmDirection direction) {
            // Up sends 1; any other direction sends 2.
            return SendPCPCommand(PaintCommandIds.CBSArmVerticalOp, new int[] {(direction == ArmDirection.Up) ? 1 : 2},false);
        }

        /// <summary>
        /// Sends a command which releases or grips an IFS or a cartridge.
        /// </summary>
        /// <param name="gripper">Gripper to be released or gripped.</param>
        /// <param name="action">Action to perform. GRIP or RELEASE.</param>
        /// <returns>PCP reply.</returns>
        public PaintCommandResult SetGripper(Gripper gripper, GripperAction action) {
            // Two arguments: gripper 1 for left and 2 otherwise, then action 1 for Close and 2
            // otherwise; e.g. right gripper open sends {2, 2}.
            return SendPCPCommand(PaintCommandIds.CbsGripperOp, new int[] {
                (gripper == Gripper.LeftGripper) ? 1 : 2, 
                (action == GripperAction.Close) ? 1 : 2
            }, false);
        }

        /// <summary>
        /// Sends a command which moves a cartridge from source to destination.
        /// </summary>
        /// <param name="source">The source address.</param>
        /// <param name="destination">The destination address.</param>
        /// <returns>PCP reply.</returns>
        public PaintCommandResult MoveCartridge(IAddress source, IAddress destination) {
            // CBSMove is shared by several methods, and the first argument selects the
            // sub-operation: 1 for a move, 2 for process, 3 for fill and 4 for check. Here source
            // and destination follow as station address indexes.
            return SendPCPCommand(PaintCommandIds.CBSMove,
                new int[] { 1, source.AddressIndex, destination.AddressIndex }, false);
        }

        /// <summary>
        /// Sends a command to the robot with what to do with the cartridge.
        /// </summary>
        /// <param name="cartridge">Chosen cartridge.</param>
        /// <param name="action">Fill, clean or inspect cartridge.</param>
        /// <returns>PCP reply.</returns>
        public PaintCommandResult ProcessCartridge(ICartridge cartridge, CartridgeAction action) {
            // Fill, Clean and Inspect map to 1, 2 and 3. Any other action keeps the default 1, so
            // it is sent the same as Fill.
            int actionCode = 1;
            switch (action) {
                case CartridgeAction.Fill:
                    actionCode = 1;
                    break;
                case CartridgeAction.Clean:
                    actionCode = 2;
                    break;
                case CartridgeAction.Inspect:
                    actionCode = 3;
                    break;
            }
            // A null cartridge is sent as index 0 rather than raising an error.
            return SendPCPCommand(PaintCommandIds.CBSMove,
                new int[] { 2, (cartridge != null) ? cartridge.Index : 0, actionCode }, false);
        }

        /// <summary>
        /// Sends a command to the robot to fill a cartridge with a specific material.
        /// </summary>
        /// <param name="cartridge">Chosen cartridge.</param>
        /// <param name="material">Material to fill the cartridge with.</param>
        /// <returns>PCP reply.</returns>
        public PaintCommandResult FillCartridge(ICartridge cartridge, int material) {
            // Sub-operation 3 with the cartridge index, 0 when null, and the raw material number,
            // e.g. cartridge 4 and material 12 send {3, 4, 12}.
            return SendPCPCommand(PaintCommandIds.CBSMove,
                new int[] { 3, (cartridge != null) ? cartridge.Index : 0, material }, false);
        }

        /// <summary>
        /// Sends a check command to the robot. OEM specific command.
        /// </summary>
        /// <returns>PCP reply.</returns>
        public PaintCommandResult Check() {
            // Sends only the sub-operation selector 4, with no further arguments.
            return SendPCPCommand(PaintCommandIds.CBSMove, new int[] { 4 }, false);
        }

        /// <summary>
        /// Sends a command to empty the applicator accumulator, OEM specific.
        /// </summary>
        /// <returns>PCP reply.</returns>
        public PaintCommandResult EmptyApplicator() {
            // Always sends the single argument 0.
            return SendPCPCommand(PaintCommandIds.CBSEmptyApplicator, new int[] { 0 }, false);
        }

        /// <summary>
        /// Sends a command for the robot to move to a station.
        /// </summary>
        /// <param name="gripper">Which gripperhead should be used.</param>
        /// <param name="destination">The target station address.</param>
        /// <returns>PCP reply.</returns>
        public PaintCommandResult MoveServo(Gripper gripper, IAddress destination) {
            // The destination index comes first and the gripper enum's numeric value second, so
            // the order of that enum's members sets the wire value.
            return SendPCPCommand(PaintCommandIds.CBSServoMove, new int[] { destination.AddressIndex, (int)gripper }, false);
        }

        /// <summary>
        /// Changes the stationlock state.
        /// </summary>
        /// <param name="address">The target address.</param>
        /// <param name="stationLock">The target stationlock state.</param>
        /// <returns>PCP reply.</returns>
        public PaintCommandResult StationLocking(IAddress address, bool stationLock) {
            // Lock sends 2 as the second argument? No: lock sends 1 and unlock sends 2, after the
            // station's address index.
            return SendPCPCommand(PaintCommandIds.CBSStationLocking, new int[] { address.AddressIndex, 
                (stationLock) ? 1 : 2
            }, false);
        }

        /// <summary>
        /// Sends a command for the applicator.
        /// </summary>
        /// <param name="action">Action.</param>
        /// <returns>PCP reply.</returns>
        public PaintCommandResult ApplicatorControl(ApplicatorAction action) {
            // Passes the action enum's numeric value unchanged as the only argument.
            return SendPCPCommand(PaintCommandIds.CBSApplicatorControl, new int[] { (int)action }, false);
        }
        #endregion

        /// <summary>
        /// Fixed display name; it does not depend on the CBS type.
        /// </summary>
        public string Name { get { return "CBS"; } }

        /// <summary>
        /// Releases only the signal registrations; the cached cartridge and IFS lists and the
        /// machine and paint references stay in place.
        /// </summary>
        public void Dispose() {
            DisposeSignals();
        }

        /// <summary>
        /// Gets the lock state of a station.
        /// </summary>
        /// <param name="address">The station address.</param>
        /// <returns>
        /// true if station is locked
        /// false if station is unlocked or unknown
        /// </returns>
        public Boolean StationLockState(IAddress address) {
            // Only stations 102 to 107 have unlock signals. Locked means the cached unlock signal
            // is false, so before the first poll those stations report locked, and every other
            // address reports false.
            switch(address.AddressIndex) {
                case 102:
                    return !m_H1UnlockIFS102;
                case 103:
                    return !m_H1UnlockIFS103;
                case 104:
                    return !m_H1UnlockIFS104;
                case 105:
                    return !m_H1UnlockIFS105;
                case 106:
                    return !m_H1UnlockIFS106;
                case 107:
                    return !m_H1UnlockIFS107;
                default:
                    return false;
            }    
        }

    }
}
