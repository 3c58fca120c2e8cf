/*
 * Mirrors the state of a two-cartridge applicator setup by polling two data-server tag groups and
 * caching each value in a field that the getters return. One group sits on the machine's
 * controller and holds digital sensor inputs. The other sits on its IPS and holds fluid, atomizer,
 * shape, high-voltage, pressure, DCU and selected-cartridge values. Adding the first
 * OnSensorChanged listener builds both groups and hooks the paint process's cavity changes, and
 * removing the last one tears them down again. Each group update compares incoming values with the
 * cache and raises at most one event per category. Cartridge, DSF, sensor-bypass and material
 * requests are sent to the paint process as commands with integer arguments.
 */
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint.Options.FlexShield;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint.PaintCmdTargets;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace DRAVEVIO.Robotics.Paint.RobView.Process.Paint.Options.FlexShield
{
    /// <summary>
    /// The class runs no threads of its own. Every cached field is written from the two
    /// group-update callbacks, and a getter returns whatever the last update stored. That means
    /// zero, false or "N/A" until the first update arrives.
    /// </summary>
    internal class FlexShield : IFlexShield
    {
        /// <summary>
        /// Digital input names read through the controller group. Each constant is both the tag
        /// name passed to AddTag in SetupSignals and the key compared with tag.Name in
        /// m_FlexShieldGroup_OnDataUpdate, so changing a string here changes both sides together.
        /// </summary>
        private const string CARTRIDGE1_DSFS = "IO.Digital.A1C1DSFS";
        private const string CARTRIDGE1_DSDS = "IO.Digital.A1C1DSDS";
        private const string CARTRIDGE1_HOMES = "IO.Digital.A1C1HomeS";
        private const string CARTRIDGE2_DSFS = "IO.Digital.A1C2DSFS";
        private const string CARTRIDGE2_DSDS = "IO.Digital.A1C2DSDS";
        private const string CARTRIDGE2_HOMES = "IO.Digital.A1C2HomeS";
        private const string DSF_CARTRIDGE1_SENSOR = "IO.Digital.A1DSFC1S";
        private const string DSF_CARTRIDGE2_SENSOR = "IO.Digital.A1DSFC2S";
        /// <summary>
        /// Object-model names read through the IPS group, used the same way: added in SetupSignals
        /// and matched by name in m_FlexShieldGroupIPS_OnGroupUpdate. A tag whose name matches none
        /// of these constants is ignored by the handler.
        /// </summary>
        private const string DCU_CARTRIDGE1 = "ObjectModel.A1Fluid1.Signal.Accu";
        private const string DCU_CARTRIDGE2 = "ObjectModel.A1Fluid2.Signal.Accu";
        private const string SELECTED_CARTRIDGE = "ObjectModel.A1Fluid.Signal.DeviceNo";
        private const string A1FLUID_ACTUAL = "ObjectModel.A1Fluid.Signal.Actual";
        private const string A1FLUID_SETPOINT = "ObjectModel.A1Fluid.Signal.SetPoint";
        private const string A1FLUID_MIN = "ObjectModel.A1Fluid.Param.MinVal";
        private const string A1FLUID_MAX = "ObjectModel.A1Fluid.Param.MaxVal";
        private const string A1FLUID1_SETPOINT = "ObjectModel.A1Fluid1.Signal.SetPoint";
        private const string A1FLUID1_MIN = "ObjectModel.A1Fluid1.Param.MinVal";
        private const string A1FLUID1_MAX = "ObjectModel.A1Fluid1.Param.MaxVal";
        private const string A1FLUID2_SETPOINT = "ObjectModel.A1Fluid2.Signal.SetPoint";
        private const string A1FLUID2_MIN = "ObjectModel.A1Fluid2.Param.MinVal";
        private const string A1FLUID2_MAX = "ObjectModel.A1Fluid2.Param.MaxVal";
        private const string A1ATOM_ACTUAL = "ObjectModel.A1Atom.Signal.Actual";
        private const string A1ATOM_SETPOINT = "ObjectModel.A1Atom.Signal.SetPoint";
        private const string A1ATOM_MIN = "ObjectModel.A1Atom.Param.MinVal";
        private const string A1ATOM_MAX = "ObjectModel.A1Atom.Param.MaxVal";
        private const string A1SHAPE1_ACTUAL = "ObjectModel.A1Shape1.Signal.Actual";
        private const string A1SHAPE1_SETPOINT = "ObjectModel.A1Shape1.Signal.SetPoint";
        private const string A1SHAPE1_MIN = "ObjectModel.A1Shape1.Param.MinVal";
        private const string A1SHAPE1_MAX = "ObjectModel.A1Shape1.Param.MaxVal";
        private const string A1SHAPE2_ACTUAL = "ObjectModel.A1Shape2.Signal.Actual";
        private const string A1SHAPE2_SETPOINT = "ObjectModel.A1Shape2.Signal.SetPoint";
        private const string A1SHAPE2_MIN = "ObjectModel.A1Shape2.Param.MinVal";
        private const string A1SHAPE2_MAX = "ObjectModel.A1Shape2.Param.MaxVal";
        private const string A1HV_ACTUAL = "ObjectModel.Mac18/A1HV.Signal.Actual";
        private const string A1HV_SETPOINT = "ObjectModel.Mac18/A1HV.Signal.SetPoint";
        private const string A1HV_MIN = "ObjectModel.Mac18/A1HV.Param.MinVal";
        private const string A1HV_MAX = "ObjectModel.Mac18/A1HV.Param.MaxVal";
        private const string A1HV_CURRENT = "ObjectModel.Mac18/A1HV.Signal.Current";
        private const string A1HV_CURRENT_LIMIT90 = "ObjectModel.Mac18/A1HV.Param.CurLimit90";
        /// <summary>
        /// Pressure readings for the first DCU. Only its value tag supplies the PressureUnit
        /// string.
        /// </summary>
        private const string A1DCLDCU1PS_VALUE = "ObjectModel.A1DclDCU1PS.Signal.Value";
        private const string A1DCLDCU1PS_MIN = "ObjectModel.A1DclDCU1PS.Param.MinVal";
        private const string A1DCLDCU1PS_MAX = "ObjectModel.A1DclDCU1PS.Param.MaxVal";

        /// <summary>
        /// Pressure readings for the second DCU. They are cached and raise the applicator event
        /// like the others, but they never change PressureUnit.
        /// </summary>
        private const string A1DCLDCU2PS_VALUE = "ObjectModel.A1DclDCU2PS.Signal.Value";
        private const string A1DCLDCU2PS_MIN = "ObjectModel.A1DclDCU2PS.Param.MinVal";
        private const string A1DCLDCU2PS_MAX = "ObjectModel.A1DclDCU2PS.Param.MaxVal";

        /// <summary>
        /// Tag handles returned by AddTag. The update handlers match tags by name, but several
        /// branches read Unit through these stored handles to capture the engineering unit of the
        /// value just received.
        /// </summary>
        private IDataServerTag m_A1FluidActualTag;
        private IDataServerTag m_A1FluidSetPointTag;
        private IDataServerTag m_A1FluidMinTag;
        private IDataServerTag m_A1FluidMaxTag;

        private IDataServerTag m_A1Fluid1SetPointTag;
        private IDataServerTag m_A1Fluid1MinTag;
        private IDataServerTag m_A1Fluid1MaxTag;

        private IDataServerTag m_A1Fluid2SetPointTag;
        private IDataServerTag m_A1Fluid2MinTag;
        private IDataServerTag m_A1Fluid2MaxTag;

        private IDataServerTag m_A1AtomActualTag;
        private IDataServerTag m_A1AtomSetPointTag;
        private IDataServerTag m_A1AtomMinTag;
        private IDataServerTag m_A1AtomMaxTag;

        private IDataServerTag m_A1Shape1ActualTag;
        private IDataServerTag m_A1Shape1SetPointTag;
        private IDataServerTag m_A1Shape1MinTag;
        private IDataServerTag m_A1Shape1MaxTag;

        private IDataServerTag m_A1Shape2ActualTag;
        private IDataServerTag m_A1Shape2SetPointTag;
        private IDataServerTag m_A1Shape2MinTag;
        private IDataServerTag m_A1Shape2MaxTag;

        private IDataServerTag m_A1HVActualTag;
        private IDataServerTag m_A1HVSetPointTag;
        private IDataServerTag m_A1HVMinTag;
        private IDataServerTag m_A1HVMaxTag;
        private IDataServerTag m_A1HVCurrentTag;
        private IDataServerTag m_A1HVCurrentLimit90Tag;

        private IDataServerTag _A1DclDCU1PSValueTag;
        private IDataServerTag _A1DclDCU1PSMinTag;
        private IDataServerTag _A1DclDCU1PSMaxTag;

        private IDataServerTag _A1DclDCU2PSValueTag;
        private IDataServerTag _A1DclDCU2PSMinTag;
        private IDataServerTag _A1DclDCU2PSMaxTag;

        private IDataServerTag m_Cartridge1DSFSTag;
        private IDataServerTag m_Cartridge1DSDSTag;
        private IDataServerTag m_Cartridge1HomeSTag;
        private IDataServerTag m_Cartridge2DSFSTag;
        private IDataServerTag m_Cartridge2DSDSTag;
        private IDataServerTag m_Cartridge2HomeSTag;
        private IDataServerTag m_DSFCartridge1STag;
        private IDataServerTag m_DSFCartridge2STag;
        private IDataServerTag m_DCUCartridge1Tag;
        private IDataServerTag m_DCUCartridge2Tag;
        private IDataServerTag m_SelectedCartridgeTag;

        /// <summary>
        /// Cached values, written only by the IPS update callback. Min and max entries go through
        /// Convert.ToInt32 before being stored in these double fields. When the tag delivers a
        /// floating-point number it is rounded to the nearest integer, with halves going to the
        /// even one: 12.5 becomes 12 and 13.5 becomes 14.
        /// </summary>
        private double m_A1FluidActual;
        private double m_A1FluidSetPoint;
        private double m_A1FluidMin;
        private double m_A1FluidMax;

        private double m_A1Fluid1SetPoint;
        private double m_A1Fluid1Min;
        private double m_A1Fluid1Max;

        private double m_A1Fluid2SetPoint;
        private double m_A1Fluid2Min;
        private double m_A1Fluid2Max;

        private double m_A1AtomActual;
        private double m_A1AtomSetPoint;
        private double m_A1AtomMin;
        private double m_A1AtomMax;

        private double m_A1Shape1Actual;
        private double m_A1Shape1SetPoint;
        private double m_A1Shape1Min;
        private double m_A1Shape1Max;

        private double m_A1Shape2Actual;
        private double m_A1Shape2SetPoint;
        private double m_A1Shape2Min;
        private double m_A1Shape2Max;

        private double m_A1HVActual;
        private double m_A1HVSetPoint;
        private double m_A1HVMin;
        private double m_A1HVMax;
        private double _A1HVCurrent;
        private double _A1HVCurrentLimit90;

        private double _A1DclDCU1PSValue;
        private double _A1DclDCU1PSMin;
        private double _A1DclDCU1PSMax;

        private double _A1DclDCU2PSValue;
        private double _A1DclDCU2PSMin;
        private double _A1DclDCU2PSMax;

        /// <summary>
        /// Eight sensor states from the controller group, plus the DCU volumes and selected
        /// cartridge from the IPS group. DCU and cartridge changes raise their own events, not the
        /// sensor event.
        /// </summary>
        private bool m_Cartridge1DSFS;
        private bool m_Cartridge1DSDS;
        private bool m_Cartridge1HomeS;
        private bool m_Cartridge2DSFS;
        private bool m_Cartridge2DSDS;
        private bool m_Cartridge2HomeS;
        private bool m_DSFCartridge1S;
        private bool m_DSFCartridge2S;
        private double m_DCUCartridge1;
        private double m_DCUCartridge2;
        private int m_SelectedCartridge;

        /// <summary>
        /// Backing delegate for sensor listeners. Whether it is empty decides whether the tag
        /// groups and paint subscriptions stay alive.
        /// </summary>
        private event ChangedDelegate m_OnSensorChanged;
        public event ChangedDelegate OnSensorChanged
        {
            add
            {
                // The new listener is called once with the current cached state before it is
                // stored. It sees values at once, all zero or false if no update has arrived yet.
                value(this);
                m_OnSensorChanged += value;
                // SetupSignals runs on every add. The tag groups are guarded by their null check,
                // and the paint subscriptions are detached before being attached again.
                SetupSignals();
            }
            remove
            {
                m_OnSensorChanged -= value;
                // Removing the last delegate leaves the field null, which tears down both groups
                // and every paint subscription. This happens even if listeners remain on the other
                // four events.
                if (m_OnSensorChanged == null || m_OnSensorChanged.GetInvocationList().Length == 0)
                {
                    DisposeSignals();
                }
            }
        }

        /// <summary>
        /// Unlike OnSensorChanged, adding or removing listeners here and on the three events below
        /// neither builds nor removes the tag groups. Apart from the immediate call on add, these
        /// listeners are reached only after a sensor listener has run SetupSignals, and only until
        /// the last sensor listener leaves.
        /// </summary>
        private event ChangedDelegate m_OnDCUChanged;
        public event ChangedDelegate OnDCUChanged
        {
            add
            {
                value(this);
                m_OnDCUChanged += value;
            }
            remove
            {
                m_OnDCUChanged -= value;
            }
        }


        private event ChangedDelegate m_OnSelectedCartridgeChanged;
        public event ChangedDelegate OnSelectedCartridgeChanged
        {
            add
            {
                value(this);
                m_OnSelectedCartridgeChanged += value;
            }
            remove
            {
                m_OnSelectedCartridgeChanged -= value;
            }
        }

        private event ChangedDelegate m_OnApplicatorChanged;
        public event ChangedDelegate OnApplicatorChanged
        {
            add
            {
                value(this);
                m_OnApplicatorChanged += value;
            }
            remove
            {
                m_OnApplicatorChanged -= value;
            }
        }

        private event ChangedDelegate m_OnCavityChanged;
        public event ChangedDelegate OnCavityChanged
        {
            add
            {
                // For the cavity event, the immediate call lets the subscriber read Cavities
                // straight away. That property returns null while no paint process with a material
                // change is known.
                value(this);
                m_OnCavityChanged += value;
            }
            remove
            {
                m_OnCavityChanged -= value;
            }
        }

        /// <summary>
        /// Unit strings start as "N/A" and are replaced by a tag's Unit each time the matching
        /// value is handled in an IPS update. Nothing resets them, not even DisposeSignals.
        /// </summary>
        private string m_FluidSetPointUnit = "N/A";
        public string FluidSetPointUnit
        {
            get { return m_FluidSetPointUnit; }
        }

        private string m_AtomSetPointUnit = "N/A";
        public string AtomSetPointUnit
        {
            get { return m_AtomSetPointUnit; }
        }

        /// <summary>
        /// Written by both the Shape1 and Shape2 setpoint branches. It holds the unit of whichever
        /// of the two appeared later in the last update's tag list.
        /// </summary>
        private string m_ShapeSetPointUnit = "N/A";
        public string ShapeSetPointUnit
        {
            get { return m_ShapeSetPointUnit; }
        }

        private string m_HVSetPointUnit = "N/A";
        public string HVSetPointUnit
        {
            get { return m_HVSetPointUnit; }
        }

        /// <summary>
        /// Taken from the cartridge 1 DCU tag only. A cartridge 2 DCU update leaves it unchanged.
        /// </summary>
        private string m_FluidVolumeUnit = "N/A";
        public string FluidVolumeUnit
        {
            get { return m_FluidVolumeUnit; }
        }

        private string _currentUnit = "N/A";
        public string CurrentUnit
        {
            get { return _currentUnit; }
        }

        private string _pressureUnit = "N/A";
        public string PressureUnit
        {
            get { return _pressureUnit; }
        }
    
        /// <summary>
        /// The getters below return cached fields without contacting the data server. They cost
        /// nothing but are only as current as the last group update.
        /// </summary>
        public double A1FluidActual
        {
            get { return m_A1FluidActual; }
        }

        public double A1FluidSetPoint
        {
            get { return m_A1FluidSetPoint; }
        }

        public double A1FluidMax
        {
            get { return m_A1FluidMax; }
        }

        public double A1FluidMin
        {
            get { return m_A1FluidMin; }
        }

        public double A1Fluid1SetPoint
        {
            get { return m_A1Fluid1SetPoint; }
        }

        public double A1Fluid1Max
        {
            get { return m_A1Fluid1Max; }
        }

        public double A1Fluid1Min
        {
            get { return m_A1Fluid1Min; }
        }

        public double A1Fluid2SetPoint
        {
            get { return m_A1Fluid2SetPoint; }
        }

        public double A1Fluid2Max
        {
            get { return m_A1Fluid2Max; }
        }

        public double A1Fluid2Min
        {
            get { return m_A1Fluid2Min; }
        }

        public double A1AtomActual
        {
            get { return m_A1AtomActual; }
        }

        public double A1AtomSetPoint
        {
            get { return m_A1AtomSetPoint; }
        }

        public double A1AtomMax
        {
            get { return m_A1AtomMax; }
        }

        public double A1AtomMin
        {
            get { return m_A1AtomMin; }
        }

        public double A1Shape1Actual
        {
            get { return m_A1Shape1Actual; }
        }

        public double A1Shape1SetPoint
        {
            get { return m_A1Shape1SetPoint; }
        }

        public double A1Shape1Max
        {
            get { return m_A1Shape1Max; }
        }

        public double A1Shape1Min
        {
            get { return m_A1Shape1Min; }
        }

        public double A1Shape2Actual
        {
            get { return m_A1Shape2Actual; }
        }

        public double A1Shape2SetPoint
        {
            get { return m_A1Shape2SetPoint; }
        }

        public double A1Shape2Max
        {
            get { return m_A1Shape2Max; }
        }

        public double A1Shape2Min
        {
            get { return m_A1Shape2Min; }
        }

        public double A1HVActual
        {
            get { return m_A1HVActual; }
        }

        public double A1HVSetPoint
        {
            get { return m_A1HVSetPoint; }
        }

        public double A1HVMax
        {
            get { return m_A1HVMax; }
        }

        public double A1HVMin
        {
            get { return m_A1HVMin; }
        }

        public double A1HVCurrent
        {
            get { return _A1HVCurrent; }
        }

        public double A1HVCurrentLimit90
        {
            get { return _A1HVCurrentLimit90; }
        }

        public double A1DclDCU1PSValue
        {
            get { return _A1DclDCU1PSValue; }
        }

        public double A1DclDCU1PSMin
        {
            get { return _A1DclDCU1PSMin; }
        }

        public double A1DclDCU1PSMax
        {
            get { return _A1DclDCU1PSMax; }
        }

        public double A1DclDCU2PSValue
        {
            get { return _A1DclDCU2PSValue; }
        }

        public double A1DclDCU2PSMin
        {
            get { return _A1DclDCU2PSMin; }
        }

        public double A1DclDCU2PSMax
        {
            get { return _A1DclDCU2PSMax; }
        }

        public bool Cartridge1DSFS
        {
            get { return m_Cartridge1DSFS; }
        }

        public bool Cartridge1DSDS
        {
            get { return m_Cartridge1DSDS; }
        }

        public bool Cartridge1HomeS
        {
            get { return m_Cartridge1HomeS; }
        }

        public bool Cartridge2DSFS
        {
            get { return m_Cartridge2DSFS; }
        }

        public bool Cartridge2DSDS
        {
            get { return m_Cartridge2DSDS; }
        }

        public bool Cartridge2HomeS
        {
            get { return m_Cartridge2HomeS; }
        }

        public bool DSFCartridge1S
        {
            get { return m_DSFCartridge1S; }
        }

        public bool DSFCartridge2S
        {
            get { return m_DSFCartridge2S; }
        }

        public double DCUCartridge1
        {
            get { return m_DCUCartridge1; }
        }

        public double DCUCartridge2
        {
            get { return m_DCUCartridge2; }
        }

        /// <summary>
        /// Stored as received through Convert.ToInt32. No check limits it to the two cartridges the
        /// other members describe.
        /// </summary>
        public int SelectedCartridge
        {
            get { return m_SelectedCartridge; }
        }

        /// <summary>
        /// Number format with "." as decimal separator, built in the constructor and independent of
        /// the current culture.
        /// </summary>
        private NumberFormatInfo m_FormatProvider;
        /// <summary>
        /// The controller group carries the digital sensors and the IPS group carries the process
        /// values. Both are created together in SetupSignals and set back to null in
        /// DisposeSignals. A null controller group is the condition that lets SetupSignals build
        /// them again.
        /// </summary>
        private IDataServerGroup m_FlexShieldGroup;
        private IDataServerGroup m_FlexShieldGroupIPS;
        private IMachine m_Machine;
        /// <summary>
        /// May be null at construction. In that case the first Paint process the machine reports
        /// through ProcessCreated is adopted.
        /// </summary>
        private Paint m_Paint;

        /// <summary>
        /// Only stores its inputs. No tags exist and no subscriptions are made until the first
        /// OnSensorChanged listener is added.
        /// </summary>
        internal FlexShield(IMachine machine, Paint paint)
        {
            m_FormatProvider = new NumberFormatInfo();
            m_FormatProvider.NumberDecimalSeparator = ".";
            m_Machine = machine;
            m_Paint = paint;
        }

        /// <summary>
        /// Runs on each sensor subscription. Event hooks are removed before being added so that
        /// each stays single, and the tag groups are built only while the controller group field is
        /// still null.
        /// </summary>
        private void SetupSignals()
        {
            if (m_Paint != null)
            {
                // With a paint process already known, cavity changes are hooked now or deferred
                // until that process reports it is initialized.
                SetupPaint();
            }
            else
            {
                // Without a paint process, waits for the machine to create one. Detaching before
                // attaching keeps a single handler however often this runs.
                m_Machine.ProcessCreated -= new ContentChange<IMachine, DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.IProcess>(m_Machine_ProcessCreated);
                m_Machine.ProcessCreated += new ContentChange<IMachine, DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.IProcess>(m_Machine_ProcessCreated);
            }
            // Both groups need the controller and the IPS to exist. If either is missing nothing
            // is built now, and only a later OnSensorChanged subscription tries again, since no
            // other code here calls SetupSignals.
            if (m_Machine != null && m_Machine.Controller != null && m_Machine.IPS != null && m_FlexShieldGroup == null)
            {
                // MC
                m_FlexShieldGroup = m_Machine.Controller.DataServer.AddServerGroup("FlexShield Signals (MC)@" + m_Machine.Name);
                // The group name joins a fixed prefix with the machine name, so each machine gets
                // its own group. The update handler is attached before any tag is added or the
                // group is activated.
                m_FlexShieldGroup.OnGroupUpdate += new GroupUpdateCallback(m_FlexShieldGroup_OnDataUpdate);

                // Each handle is kept so DisposeSignals and the unit lookups can reach it. The
                // update handler itself identifies tags by name, not by handle.
                m_Cartridge1DSFSTag =   m_FlexShieldGroup.AddTag(CARTRIDGE1_DSFS);
                m_Cartridge1DSDSTag =   m_FlexShieldGroup.AddTag(CARTRIDGE1_DSDS);
                m_Cartridge1HomeSTag =  m_FlexShieldGroup.AddTag(CARTRIDGE1_HOMES);
                m_Cartridge2DSFSTag =   m_FlexShieldGroup.AddTag(CARTRIDGE2_DSFS);
                m_Cartridge2DSDSTag =   m_FlexShieldGroup.AddTag(CARTRIDGE2_DSDS);
                m_Cartridge2HomeSTag =  m_FlexShieldGroup.AddTag(CARTRIDGE2_HOMES);
                m_DSFCartridge1STag =   m_FlexShieldGroup.AddTag(DSF_CARTRIDGE1_SENSOR);
                m_DSFCartridge2STag =   m_FlexShieldGroup.AddTag(DSF_CARTRIDGE2_SENSOR);
                
                // Activation is the last step, after every tag is registered, so the group starts
                // updating with its full tag list.
                m_FlexShieldGroup.Active = true;

                // IPS
                m_FlexShieldGroupIPS = m_Machine.IPS.DataServer.AddServerGroup("FlexShield Signals (IPS)@" + m_Machine.Name);
                // The IPS group follows the same pattern: machine-specific name, handler attached
                // first, tags added, then activation.
                m_FlexShieldGroupIPS.OnGroupUpdate += new GroupUpdateCallback(m_FlexShieldGroupIPS_OnGroupUpdate);

                m_DCUCartridge1Tag =    m_FlexShieldGroupIPS.AddTag(DCU_CARTRIDGE1);
                m_DCUCartridge2Tag =    m_FlexShieldGroupIPS.AddTag(DCU_CARTRIDGE2);
                m_SelectedCartridgeTag = m_FlexShieldGroupIPS.AddTag(SELECTED_CARTRIDGE);

                m_A1FluidActualTag = m_FlexShieldGroupIPS.AddTag(A1FLUID_ACTUAL);
                m_A1FluidSetPointTag = m_FlexShieldGroupIPS.AddTag(A1FLUID_SETPOINT);
                m_A1FluidMinTag = m_FlexShieldGroupIPS.AddTag(A1FLUID_MIN);
                m_A1FluidMaxTag = m_FlexShieldGroupIPS.AddTag(A1FLUID_MAX);

                m_A1Fluid1SetPointTag = m_FlexShieldGroupIPS.AddTag(A1FLUID1_SETPOINT);
                m_A1Fluid1MinTag = m_FlexShieldGroupIPS.AddTag(A1FLUID1_MIN);
                m_A1Fluid1MaxTag = m_FlexShieldGroupIPS.AddTag(A1FLUID1_MAX);

                m_A1Fluid2SetPointTag = m_FlexShieldGroupIPS.AddTag(A1FLUID2_SETPOINT);
                m_A1Fluid2MinTag = m_FlexShieldGroupIPS.AddTag(A1FLUID2_MIN);
                m_A1Fluid2MaxTag = m_FlexShieldGroupIPS.AddTag(A1FLUID2_MAX);

                m_A1AtomActualTag = m_FlexShieldGroupIPS.AddTag(A1ATOM_ACTUAL);
                m_A1AtomSetPointTag = m_FlexShieldGroupIPS.AddTag(A1ATOM_SETPOINT);
                m_A1AtomMinTag = m_FlexShieldGroupIPS.AddTag(A1ATOM_MIN);
                m_A1AtomMaxTag = m_FlexShieldGroupIPS.AddTag(A1ATOM_MAX);

                m_A1Shape1ActualTag = m_FlexShieldGroupIPS.AddTag(A1SHAPE1_ACTUAL);
                m_A1Shape1SetPointTag = m_FlexShieldGroupIPS.AddTag(A1SHAPE1_SETPOINT);
                m_A1Shape1MinTag = m_FlexShieldGroupIPS.AddTag(A1SHAPE1_MIN);
                m_A1Shape1MaxTag = m_FlexShieldGroupIPS.AddTag(A1SHAPE1_MAX);

                m_A1Shape2ActualTag = m_FlexShieldGroupIPS.AddTag(A1SHAPE2_ACTUAL);
                m_A1Shape2SetPointTag = m_FlexShieldGroupIPS.AddTag(A1SHAPE2_SETPOINT);
                m_A1Shape2MinTag = m_FlexShieldGroupIPS.AddTag(A1SHAPE2_MIN);
                m_A1Shape2MaxTag = m_FlexShieldGroupIPS.AddTag(A1SHAPE2_MAX);

                m_A1HVActualTag = m_FlexShieldGroupIPS.AddTag(A1HV_ACTUAL);
                m_A1HVSetPointTag = m_FlexShieldGroupIPS.AddTag(A1HV_SETPOINT);
                m_A1HVMinTag = m_FlexShieldGroupIPS.AddTag(A1HV_MIN);
                m_A1HVMaxTag = m_FlexShieldGroupIPS.AddTag(A1HV_MAX);
                m_A1HVCurrentTag = m_FlexShieldGroupIPS.AddTag(A1HV_CURRENT);
                m_A1HVCurrentLimit90Tag = m_FlexShieldGroupIPS.AddTag(A1HV_CURRENT_LIMIT90);

                _A1DclDCU1PSValueTag = m_FlexShieldGroupIPS.AddTag(A1DCLDCU1PS_VALUE);
                _A1DclDCU1PSMinTag = m_FlexShieldGroupIPS.AddTag(A1DCLDCU1PS_MIN);
                _A1DclDCU1PSMaxTag = m_FlexShieldGroupIPS.AddTag(A1DCLDCU1PS_MAX);

                _A1DclDCU2PSValueTag = m_FlexShieldGroupIPS.AddTag(A1DCLDCU2PS_VALUE);
                _A1DclDCU2PSMinTag = m_FlexShieldGroupIPS.AddTag(A1DCLDCU2PS_MIN);
                _A1DclDCU2PSMaxTag = m_FlexShieldGroupIPS.AddTag(A1DCLDCU2PS_MAX);

                m_FlexShieldGroupIPS.Active = true;
            }
        }

        /// <summary>
        /// Cavity changes are hooked only once the paint process is initialized. Before that, this
        /// subscribes to PaintProcessInitialized, whose handler completes the hookup.
        /// </summary>
        private void SetupPaint()
        {
            if (!m_Paint.Initialized)
            {
                m_Paint.PaintProcessInitialized -= new PaintProcessInializedDelegate(m_Paint_PaintProcessInitialized);
                m_Paint.PaintProcessInitialized += new PaintProcessInializedDelegate(m_Paint_PaintProcessInitialized);
            }
            else
            {
                SetupCavityInfo();
            }
        }

        /// <summary>
        /// Adopts the first created process that is a Paint when none was given. A non-Paint
        /// process leaves m_Paint null, and the next creation is tried. Once m_Paint is set, every
        /// later creation re-runs SetupPaint, whose detach-then-attach pattern avoids duplicate
        /// handlers.
        /// </summary>
        private void m_Machine_ProcessCreated(IMachine element, DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.IProcess content)
        {
            if (m_Paint == null)
            {
                m_Paint = content as Paint;
            }
            if (m_Paint != null)
            {
                SetupPaint();
            }
        }

        private void SetupCavityInfo()
        {
            // Detaching first means repeated calls from SetupPaint and from the initialization
            // handler leave exactly one CavityChanged handler.
            m_Paint.MaterialChange.CavityChanged -= new ChangedEventHandler<IMaterialChange>(MaterialChange_CavityChanged);
            m_Paint.MaterialChange.CavityChanged += new ChangedEventHandler<IMaterialChange>(MaterialChange_CavityChanged);
        }

        private void MaterialChange_CavityChanged(IMaterialChange sender)
        {
            // Forwards without inspecting the sender. Listeners read Cavities for the new state.
            FireCavityChanged();
        }

        private void m_Paint_PaintProcessInitialized(DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint.IPaint paint)
        {
            // The passed paint is ignored in favour of m_Paint, which is the instance this handler
            // was registered on in SetupPaint.
            SetupCavityInfo();
        }

        /// <summary>
        /// Walks every tag in the group's list, not just changed ones. Each recognised name is
        /// converted, compared with its cached field to set one of three flags, and stored. Events
        /// follow the loop in the order DCU, selected cartridge, applicator, each at most once per
        /// update. For example, if both DCU volumes and the HV actual value change together,
        /// OnDCUChanged fires once and OnApplicatorChanged fires once.
        /// </summary>
        private void m_FlexShieldGroupIPS_OnGroupUpdate(IDataServerGroup group)
        {
            try
            {
                bool needSelectedCartridgeUpdate = false;
                bool needDCUUpdate = false;
                bool needApplicatorUpdate = false;

                // Names matching no branch fall through the whole chain and are skipped without
                // error.
                foreach (IDataServerTag tag in group.TagList)
                {
                    if (tag.Name == DCU_CARTRIDGE1)
                    {
                        double val = Convert.ToDouble(tag.Value);
                        if (val != m_DCUCartridge1)
                        {
                            needDCUUpdate = true;
                        }
                        // The unit is read through the stored handle for this same tag before the
                        // new value replaces the cached one.
                        m_FluidVolumeUnit = m_DCUCartridge1Tag.Unit;
                        m_DCUCartridge1 = val;
                    }
                    else if (tag.Name == DCU_CARTRIDGE2)
                    {
                        double val = Convert.ToDouble(tag.Value);
                        if (val != m_DCUCartridge2)
                        {
                            needDCUUpdate = true;
                        }
                        m_DCUCartridge2 = val;
                    }
                    else if (tag.Name == SELECTED_CARTRIDGE)
                    {
                        // Any change raises OnSelectedCartridgeChanged, whatever the new number
                        // is.
                        int val = Convert.ToInt32(tag.Value);
                        if (val != m_SelectedCartridge)
                        {
                            needSelectedCartridgeUpdate = true;
                        }
                        m_SelectedCartridge = val;
                    }
                    else if (tag.Name == A1FLUID_ACTUAL)
                    {
                        double val = Convert.ToDouble(tag.Value);
                        if (val != m_A1FluidActual)
                        {
                            needApplicatorUpdate = true;
                        }
                        m_A1FluidActual = val;
                    }
                    else if (tag.Name == A1FLUID_SETPOINT)
                    {
                        double val = Convert.ToDouble(tag.Value);
                        if (val != m_A1FluidSetPoint)
                        {
                            needApplicatorUpdate = true;
                        }
                        m_FluidSetPointUnit = m_A1Fluid1SetPointTag.Unit;
                        m_A1FluidSetPoint = val;
                    }
                    else if (tag.Name == A1FLUID_MIN)
                    {
                        // The limit is rounded by Convert.ToInt32 and then compared with the
                        // double cache. If the cache holds 7 and the tag now reads 7.4, the
                        // rounded 7 counts as no change, so no event fires.
                        int val = Convert.ToInt32(tag.Value);
                        if (val != m_A1FluidMin)
                        {
                            needApplicatorUpdate = true;
                        }
                        m_A1FluidMin = val;
                    }
                    else if (tag.Name == A1FLUID_MAX)
                    {
                        int val = Convert.ToInt32(tag.Value);
                        if (val != m_A1FluidMax)
                        {
                            needApplicatorUpdate = true;
                        }
                        m_A1FluidMax = val;
                    }
                    else if (tag.Name == A1FLUID1_SETPOINT)
                    {
                        double val = Convert.ToDouble(tag.Value);
                        if (val != m_A1Fluid1SetPoint)
                        {
                            needApplicatorUpdate = true;
                        }
                        m_A1Fluid1SetPoint = val;
                    }
                    else if (tag.Name == A1FLUID1_MIN)
                    {
                        int val = Convert.ToInt32(tag.Value);
                        if (val != m_A1Fluid1Min)
                        {
                            needApplicatorUpdate = true;
                        }
                        m_A1Fluid1Min = val;
                    }
                    else if (tag.Name == A1FLUID1_MAX)
                    {
                        int val = Convert.ToInt32(tag.Value);
                        if (val != m_A1Fluid1Max)
                        {
                            needApplicatorUpdate = true;
                        }
                        m_A1Fluid1Max = val;
                    }
                    else if (tag.Name == A1FLUID2_SETPOINT)
                    {
                        double val = Convert.ToDouble(tag.Value);
                        if (val != m_A1Fluid2SetPoint)
                        {
                            needApplicatorUpdate = true;
                        }
                        m_A1Fluid2SetPoint = val;
                    }
                    else if (tag.Name == A1FLUID2_MIN)
                    {
                        int val = Convert.ToInt32(tag.Value);
                        if (val != m_A1Fluid2Min)
                        {
                            needApplicatorUpdate = true;
                        }
                        m_A1Fluid2Min = val;
                    }
                    else if (tag.Name == A1FLUID2_MAX)
                    {
                        int val = Convert.ToInt32(tag.Value);
                        if (val != m_A1Fluid2Max)
                        {
                            needApplicatorUpdate = true;
                        }
                        m_A1Fluid2Max = val;
                    }
                    else if (tag.Name == A1ATOM_ACTUAL)
                    {
                        double val = Convert.ToDouble(tag.Value);
                        if (val != m_A1AtomActual)
                        {
                            needApplicatorUpdate = true;
                        }
                        m_A1AtomActual = val;
                    }
                    else if (tag.Name == A1ATOM_SETPOINT)
                    {
                        double val = Convert.ToDouble(tag.Value);
                        if (val != m_A1AtomSetPoint)
                        {
                            needApplicatorUpdate = true;
                        }
                        m_AtomSetPointUnit = m_A1AtomSetPointTag.Unit;
                        m_A1AtomSetPoint = val;
                    }
                    else if (tag.Name == A1ATOM_MIN)
                    {
                        int val = Convert.ToInt32(tag.Value);
                        if (val != m_A1AtomMin)
                        {
                            needApplicatorUpdate = true;
                        }
                        m_A1AtomMin = val;
                    }
                    else if (tag.Name == A1ATOM_MAX)
                    {
                        int val = Convert.ToInt32(tag.Value);
                        if (val != m_A1AtomMax)
                        {
                            needApplicatorUpdate = true;
                        }
                        m_A1AtomMax = val;
                    }
                    else if (tag.Name == A1SHAPE1_ACTUAL)
                    {
                        double val = Convert.ToDouble(tag.Value);
                        if (val != m_A1Shape1Actual)
                        {
                            needApplicatorUpdate = true;
                        }
                        m_A1Shape1Actual = val;
                    }
                    else if (tag.Name == A1SHAPE1_SETPOINT)
                    {
                        double val = Convert.ToDouble(tag.Value);
                        if (val != m_A1Shape1SetPoint)
                        {
                            needApplicatorUpdate = true;
                        }
                        m_ShapeSetPointUnit = m_A1Shape1SetPointTag.Unit;
                        m_A1Shape1SetPoint = val;
                    }
                    else if (tag.Name == A1SHAPE1_MIN)
                    {
                        int val = Convert.ToInt32(tag.Value);
                        if (val != m_A1Shape1Min)
                        {
                            needApplicatorUpdate = true;
                        }
                        m_A1Shape1Min = val;
                    }
                    else if (tag.Name == A1SHAPE1_MAX)
                    {
                        int val = Convert.ToInt32(tag.Value);
                        if (val != m_A1Shape1Max)
                        {
                            needApplicatorUpdate = true;
                        }
                        m_A1Shape1Max = val;
                    }
                    else if (tag.Name == A1SHAPE2_ACTUAL)
                    {
                        double val = Convert.ToDouble(tag.Value);
                        if (val != m_A1Shape2Actual)
                        {
                            needApplicatorUpdate = true;
                        }
                        m_A1Shape2Actual = val;
                    }
                    else if (tag.Name == A1SHAPE2_SETPOINT)
                    {
                        double val = Convert.ToDouble(tag.Value);
                        if (val != m_A1Shape2SetPoint)
                        {
                            needApplicatorUpdate = true;
                        }
                        m_ShapeSetPointUnit = m_A1Shape2SetPointTag.Unit;
                        m_A1Shape2SetPoint = val;
                    }
                    else if (tag.Name == A1SHAPE2_MIN)
                    {
                        int val = Convert.ToInt32(tag.Value);
                        if (val != m_A1Shape2Min)
                        {
                            needApplicatorUpdate = true;
                        }
                        m_A1Shape2Min = val;
                    }
                    else if (tag.Name == A1SHAPE2_MAX)
                    {
                        int val = Convert.ToInt32(tag.Value);
                        if (val != m_A1Shape2Max)
                        {
                            needApplicatorUpdate = true;
                        }
                        m_A1Shape2Max = val;
                    }
                    else if (tag.Name == A1HV_ACTUAL)
                    {
                        double val = Convert.ToDouble(tag.Value);
                        if (val != m_A1HVActual)
                        {
                            needApplicatorUpdate = true;
                        }
                        m_A1HVActual = val;
                    }
                    else if (tag.Name == A1HV_SETPOINT)
                    {
                        double val = Convert.ToDouble(tag.Value);
                        if (val != m_A1HVSetPoint)
                        {
                            needApplicatorUpdate = true;
                        }
                        m_HVSetPointUnit = m_A1HVSetPointTag.Unit;
                        m_A1HVSetPoint = val;
                    }
                    else if (tag.Name == A1HV_MIN)
                    {
                        int val = Convert.ToInt32(tag.Value);
                        if (val != m_A1HVMin)
                        {
                            needApplicatorUpdate = true;
                        }
                        m_A1HVMin = val;
                    }
                    else if (tag.Name == A1HV_MAX)
                    {
                        int val = Convert.ToInt32(tag.Value);
                        if (val != m_A1HVMax)
                        {
                            needApplicatorUpdate = true;
                        }
                        m_A1HVMax = val;
                    }
                    else if (tag.Name == A1HV_CURRENT)
                    {
                        double val = Convert.ToDouble(tag.Value);
                        if (val != _A1HVCurrent)
                        {
                            needApplicatorUpdate = true;
                        }
                        _currentUnit = m_A1HVCurrentTag.Unit;
                        _A1HVCurrent = val;
                    }
                    else if (tag.Name == A1HV_CURRENT_LIMIT90)
                    {
                        int val = Convert.ToInt32(tag.Value);
                        // Uses the same integer rounding as the min and max limits, so a
                        // fractional limit is never stored.
                        if (val != _A1HVCurrentLimit90)
                        {
                            needApplicatorUpdate = true;
                        }
                        _A1HVCurrentLimit90 = val;
                    }
                    else if (tag.Name == A1DCLDCU1PS_VALUE)
                    {
                        double val = Convert.ToDouble(tag.Value);
                        if (val != _A1DclDCU1PSValue)
                        {
                            needApplicatorUpdate = true;
                        }
                        // Here the value is stored before the unit, the reverse of the other
                        // unit-carrying branches. Nothing reads either field in between.
                        _A1DclDCU1PSValue = val;                                                    

                        this._pressureUnit = this._A1DclDCU1PSValueTag.Unit;
                    }
                    else if (tag.Name == A1DCLDCU1PS_MIN)
                    {
                        int val = Convert.ToInt32(tag.Value);
                        if (val != _A1DclDCU1PSMin)
                        {
                            needApplicatorUpdate = true;
                        }
                        _A1DclDCU1PSMin = val;

                    }
                    else if (tag.Name == A1DCLDCU1PS_MAX)
                    {
                        int val = Convert.ToInt32(tag.Value);
                        if (val != _A1DclDCU1PSMax)
                        {
                            needApplicatorUpdate = true;
                        }
                        _A1DclDCU1PSMax = val;
                    }
                    else if (tag.Name == A1DCLDCU2PS_VALUE)
                    {
                        double val = Convert.ToDouble(tag.Value);
                        if (val != _A1DclDCU2PSValue)
                        {
                            needApplicatorUpdate = true;
                        }
                        _A1DclDCU2PSValue = val;
                    }
                    else if (tag.Name == A1DCLDCU2PS_MIN)
                    {
                        int val = Convert.ToInt32(tag.Value);
                        if (val != _A1DclDCU2PSMin)
                        {
                            needApplicatorUpdate = true;
                        }
                        _A1DclDCU2PSMin = val;

                    }
                    else if (tag.Name == A1DCLDCU2PS_MAX)
                    {
                        int val = Convert.ToInt32(tag.Value);
                        if (val != _A1DclDCU2PSMax)
                        {
                            needApplicatorUpdate = true;
                        }
                        _A1DclDCU2PSMax = val;
                    }
                }
                // Flags are checked only after the whole list has been stored. Listeners therefore
                // see every value from this update, not a half-applied set.
                if (needDCUUpdate)
                {
                    FireDCUChanged();
                }
                if (needSelectedCartridgeUpdate)
                {
                    FireSelectedCartridgeChanged();
                }
                if (needApplicatorUpdate)
                {
                    FireApplicatorChanged();
                }
            } 
            catch (Exception e)
            {
                // A conversion failure ends the loop. Values stored before it are kept, later tags
                // in the list keep their old values, and no event fires for this update, even for
                // changes already recorded.
                Logger.Internal.LogException(e);
            }
        }

        /// <summary>
        /// Applies the same compare-and-store pattern to the eight digital inputs, folded into a
        /// single sensor event. Convert.ToBoolean treats a null value as false and any non-zero
        /// number as true.
        /// </summary>
        private void m_FlexShieldGroup_OnDataUpdate(IDataServerGroup group)
        {
            try
            {
                bool needSensorUpdate = false;
                foreach (IDataServerTag tag in group.TagList)
                {
                    if (tag.Name == CARTRIDGE1_DSFS)
                    {
                        bool val = Convert.ToBoolean(tag.Value);
                        if (val != m_Cartridge1DSFS)
                        {
                            needSensorUpdate = true;
                        }
                        m_Cartridge1DSFS = val;
                    }
                    else if (tag.Name == CARTRIDGE1_DSDS)
                    {
                        bool val = Convert.ToBoolean(tag.Value);
                        if (val != m_Cartridge1DSDS)
                        {
                            needSensorUpdate = true;
                        }
                        m_Cartridge1DSDS = val;
                    }
                    else if (tag.Name == CARTRIDGE1_HOMES)
                    {
                        bool val = Convert.ToBoolean(tag.Value);
                        if (val != m_Cartridge1HomeS)
                        {
                            needSensorUpdate = true;
                        }
                        m_Cartridge1HomeS = val;
                    }
                    else if (tag.Name == CARTRIDGE2_DSFS)
                    {
                        bool val = Convert.ToBoolean(tag.Value);
                        if (val != m_Cartridge2DSFS)
                        {
                            needSensorUpdate = true;
                        }
                        m_Cartridge2DSFS = val;
                    }
                    else if (tag.Name == CARTRIDGE2_DSDS)
                    {
                        bool val = Convert.ToBoolean(tag.Value);
                        if (val != m_Cartridge2DSDS)
                        {
                            needSensorUpdate = true;
                        }
                        m_Cartridge2DSDS = val;
                    }
                    else if (tag.Name == CARTRIDGE2_HOMES)
                    {
                        bool val = Convert.ToBoolean(tag.Value);
                        if (val != m_Cartridge2HomeS)
                        {
                            needSensorUpdate = true;
                        }
                        m_Cartridge2HomeS = val;
                    }
                    else if (tag.Name == DSF_CARTRIDGE1_SENSOR)
                    {
                        bool val = Convert.ToBoolean(tag.Value);
                        if (val != m_DSFCartridge1S)
                        {
                            needSensorUpdate = true;
                        }
                        m_DSFCartridge1S = val;
                    }
                    else if (tag.Name == DSF_CARTRIDGE2_SENSOR)
                    {
                        bool val = Convert.ToBoolean(tag.Value);
                        if (val != m_DSFCartridge2S)
                        {
                            needSensorUpdate = true;
                        }
                        m_DSFCartridge2S = val;
                    }
                }
                // One OnSensorChanged call per update, however many inputs toggled. If
                // Cartridge1HomeS and DSFCartridge1S both flip in one update, listeners get a
                // single call and read both getters.
                if (needSensorUpdate)
                {
                    FireSensorChanged();
                }
            }
            catch (Exception e)
            {
                Logger.Internal.LogException(e);
            }
        }

        /// <summary>
        /// Each Fire method invokes its multicast delegate inside a try, so a throwing listener is
        /// logged instead of escaping into the data-server callback. Listeners after the failing
        /// one in the invocation list are not called for that event.
        /// </summary>
        private void FireSensorChanged()
        {
            try
            {
                if (m_OnSensorChanged != null)
                {
                    m_OnSensorChanged(this);
                }
            }
            catch (Exception e)
            {
                Logger.Internal.LogException(e);
            }
        }

        private void FireDCUChanged()
        {
            try
            {
                if (m_OnDCUChanged != null)
                {
                    m_OnDCUChanged(this);
                }
            }
            catch (Exception e)
            {
                Logger.Internal.LogException(e);
            }
        }

        private void FireSelectedCartridgeChanged()
        {
            try
            {
                if (m_OnSelectedCartridgeChanged != null)
                {
                    m_OnSelectedCartridgeChanged(this);
                }
            }
            catch (Exception e)
            {
                Logger.Internal.LogException(e);
            }
        }

        private void FireApplicatorChanged()
        {
            try
            {
                if (m_OnApplicatorChanged != null)
                {
                    m_OnApplicatorChanged(this);
                }
            }
            catch (Exception e)
            {
                Logger.Internal.LogException(e);
            }
        }

        private void FireCavityChanged()
        {
            try
            {
                if (m_OnCavityChanged != null)
                {
                    m_OnCavityChanged(this);
                }
            }
            catch (Exception e)
            {
                Logger.Internal.LogException(e);
            }
        }

        /// <summary>
        /// Returns (PaintCommandResult)(-1) without sending anything when the machine or paint
        /// process is unknown, for instance before a Paint process has been adopted. Otherwise it
        /// returns the Result of ExecutePCPCommand.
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

        
        public PaintCommandResult MoveCartridge(CartridgeSelect cartridge, CartridgePosition position, bool force)
        {
            // The machine command id is cast into the paint command id type. The force flag is
            // packed into the position argument by adding 100: a position value of 2 is sent as
            // 102 with force and as 2 without.
            return SendPCPCommand((PaintCommandIds)MachineCmdId.MOVE_CARTRIDGE, new int[2] { (int)cartridge, (int)position + (force ? 100 : 0) }, false);
        }

        public PaintCommandResult MoveDSF(CartridgeSelect position, bool force)
        {
            // Takes a CartridgeSelect value as the target position and packs force the same way,
            // so value 1 with force is sent as 101.
            return SendPCPCommand((PaintCommandIds)MachineCmdId.MOVE_DSF, new int[1] { (int)position + (force ?100:0)}, false);
        }

        public PaintCommandResult BypassSensor(Sensor sensor, bool enable)
        {
            // Sends a pair of integers: the sensor's enum value, then 1 to enable or 0 to disable.
            return SendPCPCommand((PaintCommandIds)MachineCmdId.BYPASS_SENSOR, new int[2] { (int)sensor, enable?1:0 }, false);
        }

        public PaintCommandResult LoadMaterial(int material)
        {
            // Uses a global command id rather than a machine one. The material number is passed
            // through unchanged as the only argument.
            return SendPCPCommand((PaintCommandIds)GlobalCmdId.LOAD_MATERIAL, new int[1] { material }, false);
        }

        public PaintCommandResult AppendMaterial(int material)
        {
            // Sends a leading 0 before the material number, unlike the single argument of
            // LoadMaterial.
            return SendPCPCommand((PaintCommandIds)GlobalCmdId.APPEND_MATERIAL, new int[2] { 0, material }, false);
        }

        /// <summary>
        /// Undoes everything SetupSignals, SetupPaint and SetupCavityInfo can register. Each step
        /// checks for null first, so running it with nothing set up, or a second time, just unhooks
        /// nothing. Cached values and unit strings are not cleared, and the getters keep returning
        /// the last readings.
        /// </summary>
        private void DisposeSignals()
        {
            if (m_Paint != null)
            {
                m_Paint.PaintProcessInitialized -= new PaintProcessInializedDelegate(m_Paint_PaintProcessInitialized);
            }
            if (m_Machine != null)
            {
                m_Machine.ProcessCreated -= new ContentChange<IMachine, DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.IProcess>(m_Machine_ProcessCreated);
            }
            if (m_Paint != null && m_Paint.MaterialChange != null)
            {
                m_Paint.MaterialChange.CavityChanged -= new ChangedEventHandler<IMaterialChange>(MaterialChange_CavityChanged);
            }
            if (m_FlexShieldGroup != null)
            {
                // Tags are removed and the handler detached before the group leaves its server.
                // Setting the field to null afterwards lets the next SetupSignals build a fresh
                // group.
                m_FlexShieldGroup.RemoveAllTags();
                m_FlexShieldGroup.OnGroupUpdate -= new GroupUpdateCallback(m_FlexShieldGroup_OnDataUpdate);
                if (m_Machine != null && m_Machine.Controller != null && m_Machine.Controller.DataServer != null)
                {
                    m_Machine.Controller.DataServer.RemoveServerGroup(m_FlexShieldGroup);
                }
                m_FlexShieldGroup = null;
            }
            // The IPS group is torn down in the same order. Its server is reached through the IPS,
            // which may already be gone, in which case only the local cleanup runs.
            if (m_FlexShieldGroupIPS != null)
            {
                m_FlexShieldGroupIPS.RemoveAllTags();
                m_FlexShieldGroupIPS.OnGroupUpdate -= new GroupUpdateCallback(m_FlexShieldGroupIPS_OnGroupUpdate);
                if (m_Machine != null && m_Machine.IPS != null && m_Machine.IPS.DataServer != null)
                {
                    m_Machine.IPS.DataServer.RemoveServerGroup(m_FlexShieldGroupIPS);
                }
                m_FlexShieldGroupIPS = null;
            }
        }

        public string Name { get { return "FlexShield"; } }

        public void Dispose()
        {
            // Runs the same teardown as losing the last sensor listener, but leaves all event
            // delegates attached. A later OnSensorChanged subscription would rebuild the groups.
            DisposeSignals();
        }

        /// <summary>
        /// Passes through the paint process's cavity list. Returns null rather than an empty list
        /// when no paint process or material change is available.
        /// </summary>
        public IList<ICavity> Cavities
        {
            get 
            {
                if (m_Paint != null && m_Paint.MaterialChange != null)
                {
                    return m_Paint.MaterialChange.Cavities;
                }
                else
                {
                    return null;
                }
            }
        }
    }
}
