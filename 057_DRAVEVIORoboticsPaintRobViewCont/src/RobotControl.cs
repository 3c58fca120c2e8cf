/*
 * Shows one robot model in a 3D scene and drives its pose from a controller position signal. At
 * runtime the control binds to a machine either through a global machine selector or by the name
 * in MachineName, opens a data server group holding one position tag, and copies each tag update
 * into the robot component. Camera distance is derived from the robot's radius and Zoom, and the
 * robot is then shifted by a translation that depends on the camera view and Offset, so those two
 * steps are recomputed together whenever an input to them changes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.DrawableComponents;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Designer.TypeConverters;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.License;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure.Selectors;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Trigger;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Trigger.Attribute;
using DRAVEVIO.Robotics.Paint.RobView.Scene;
using Microsoft.Xna.Framework;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls.Robot
{
    using Robot = DRAVEVIO.Robotics.Paint.RobView.DrawableComponents.Robot;

    [ControlInfo("Robot", "Controller Related", "DRAVEVIO AS, Robotics")]
    [ToolboxBitmap(typeof(RobotControl), "Robot580.png")]
    public partial class RobotControl : ControlBase, IMachineTypeConverterUser
    {
        private const string ROBOT_POSITION_TAGNAME = "System.Motion.RobotPosition";

        IMachine _machine;
        string _machineName;
        /// <summary>
        /// Starts as None, so until RobotType is set the camera distance stays at the 2000
        /// fallback.
        /// </summary>
        Robot.RobotType _robotType = Robot.RobotType.None;
        Size _offset = new Size();
        /// <summary>
        /// Percentage; 100 adds no extra camera distance beyond the robot's bounding sphere, lower
        /// values move the camera out and higher values move it in.
        /// </summary>
        float _zoom = 100;
        IMachineSelector _machineSelector;
        bool _useGlobalMachineSelector = false;

        IDataServerGroup _signalGroup;
        IDataServerTag _robotPositionTag;
        Robot _robotComponent;

        public RobotControl():base()
        {
            InitializeComponent();
            // Must follow InitializeComponent, because scene1 only exists once that method has
            // run.
            _robotComponent = new Robot(scene1);
            _robotComponent.Visible = true;
            scene1.AddDrawableComponent(_robotComponent);
            // Overrides the ShowGrid value of true set in InitializeComponent.
            scene1.ShowGrid = false;
        }
      
        protected override void OnInitControl()
        {
            base.OnInitControl();

            // Machine binding and scene updates happen only at runtime. With the selector the
            // machine comes from the selection; otherwise SetupSignals uses whatever SetMachine
            // found from MachineName, and does nothing if no machine was found.
            if (!DesignMode)
            {
                if (_useGlobalMachineSelector)
                {
                    SetupMachineSelector();
                }
                else
                {
                    SetupSignals();
                }
                scene1.StartUpdates();
            }
        }

        #region Control Properties

        [TypeConverter(typeof(IMachineTypeConverter))]
        [DesignerVisible(true)]
        public string MachineName
        {
            get { return _machineName; }
            set {
                _machineName = value;
                // Looks the machine up by name straight away; signals are not connected here, only
                // in OnInitControl or on a selector change.
                SetMachine();
            }
        }

        [DesignerVisible(true)]
        public Robot.RobotType RobotType
        {
            get { return _robotType; }
            set 
            { 
                _robotType = value;

                // Loads the model first, because CalculateDistanceFromCenter reads its radius and
                // SetRobotOffset then reads the new distance.
                _robotComponent.Load(_robotType);

                scene1.DistanceFromCenter = CalculateDistanceFromCenter();

                SetRobotOffset();
            }
        }

        [DesignerVisible(true)]
        public Size Offset
        {
            get { return _offset; }
            set { _offset = value; SetRobotOffset(); }
        }

        [DesignerVisible(true)]
        public Vector3 Rotation
        {
            get { return _robotComponent.Rotation; }
            set 
            {
                _robotComponent.Rotation = value;
                scene1.Invalidate();
            }
        }

        [DesignerVisible(true)]
        public bool EnableMouseInteraction
        {
            get 
            { 
                return scene1.EnableMouseInteraction; 
            }
            set
            {
                scene1.EnableMouseInteraction = value;
            }
        }

        [DesignerVisible(true)]
        public float Zoom
        {
            get { return _zoom; }
            set
            {
                _zoom = value;
                // Zoom only feeds the distance, and the offset is refreshed afterwards because its
                // depth term is a third of that distance.
                scene1.DistanceFromCenter = CalculateDistanceFromCenter();
                SetRobotOffset();
            }
        }

        [DesignerVisible(true)]
        public CameraView CurrentCameraView
        {
            // The view decides which axes SetRobotOffset writes, so the translation is rebuilt
            // after the view changes.
            set { scene1.CurrentCameraView = value; SetRobotOffset(); }
            get { return scene1.CurrentCameraView; }
        }

        [Description("Set this to True if it should be possible to change machine using the machine selector.\n"
            + "If set to False, it is not possible to change machine in runmode, and the machine is then set by the MachineName property.")]
        [DesignerVisible(true)]
        public bool UseGlobalMachineSelector
        {
            get { return _useGlobalMachineSelector; }
            // Read only in OnInitControl and SetupMachineSelector, so changing it after
            // initialisation does not rebind the machine.
            set { _useGlobalMachineSelector = value; }
        }

        [ChangePropertyAction("Change background color of the control")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("Appearance")]
        [DesignerVisible(true)]
        public override System.Drawing.Color BackColor
        {
            get
            {
                return base.BackColor;
            }
            set
            {
                base.BackColor = value;
                scene1.BackColor = value;
            }
        }

        #endregion

        #region Signal and machine Connetion

        public IPlantStructure PlantStructure
        {
            get { return this.API.PlantStructure; }
        }

        private void SetupMachineSelector()
        {
            if (!DesignMode && _useGlobalMachineSelector)
            {
                // The handler is subscribed before the manual call below, and that call connects
                // whatever machine is already selected instead of waiting for the first change.
                _machineSelector = API.PlantStructure.Selector.ShowMachineSelector(this);
                _machineSelector.SelectedChangedEvent += new EventHandler<MachineSelectorEventArgs>(_machineSelector_SelectedChangedEvent);
                _machineSelector_SelectedChangedEvent(this, new MachineSelectorEventArgs(_machineSelector.Selected));
            }
        }

        private void SetMachine()
        {
            if (DesignMode)
                return;

            try
            {
                if (this.API.PlantStructure != null)
                {
                    // Linear search that takes the first machine with a matching name; if none
                    // matches, _machine keeps its previous value.
                    foreach (IMachine machine in this.API.PlantStructure.GetAllElements<IMachine>())
                    {
                        if (machine.Name == _machineName)
                        {
                            this._machine = machine;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A failing lookup is logged and swallowed, leaving _machine unchanged.
                Logger.Internal.LogException(ex);
            }
        }

        private void SetupSignals()
        {
            if (_machine != null && _machine.Controller != null)
            {
                // The group name carries the machine name, giving each machine its own group.
                _signalGroup = _machine.Controller.DataServer.AddServerGroup("3DRobot Signals (MC)@" + _machine.Name);
                _robotPositionTag = _signalGroup.AddTag(ROBOT_POSITION_TAGNAME);
                _signalGroup.UpdateRate = 20;
                _signalGroup.OnGroupUpdate += new GroupUpdateCallback(_signalGroup_OnGroupUpdate);
                // Activated last, after the tag and the callback are in place, so every group
                // update finds both.
                _signalGroup.Active = true;

                if (_robotComponent != null)
                    _robotComponent.Name = _machine.Name;

                SetBaseFrame();
            }
        }

        private void RemoveSignals()
        {
            if (_signalGroup != null)
            {
                _signalGroup.RemoveAllTags();
                // Removing with a new delegate works because delegate equality compares target and
                // method.
                _signalGroup.OnGroupUpdate -= new GroupUpdateCallback(_signalGroup_OnGroupUpdate);
                if (_machine != null && _machine.Controller != null && _machine.Controller.DataServer != null)
                {
                    _machine.Controller.DataServer.RemoveServerGroup(_signalGroup);
                }
                // Clearing the field makes a second call a no-op, which matters since Dispose also
                // calls this.
                _signalGroup = null;
            }
        }

        void _signalGroup_OnGroupUpdate(IDataServerGroup group)
        {
            // The cast with as yields null when the tag value is not a double array, and that null
            // is passed on to the robot.
            _robotComponent.RobotPosition = _robotPositionTag.Value as double[];
        }

        void _machineSelector_SelectedChangedEvent(object sender, MachineSelectorEventArgs e)
        {
            // The old group is removed while _machine still points at the previous machine, whose
            // data server owns that group.
            RemoveSignals();
            _machine = e.Machine;
            SetupSignals();
        }

        private void SetBaseFrame()
        {
            if (_machine != null && _machine.Controller != null)
            {
                // The base frame is read once per connection, in SetupSignals.
                Transformation baseFrame = _machine.Controller.BaseFrame;
                if (_robotComponent != null)
                {
                    _robotComponent.SetBaseFrame(baseFrame, true);
                }
            }
        }
        #endregion Signal and machine Connection

        #region Overrides

        protected override void Dispose(bool disposing)
        {
            if (_machineSelector != null)
            {
                _machineSelector.SelectedChangedEvent -= new EventHandler<MachineSelectorEventArgs>(_machineSelector_SelectedChangedEvent);
            }

            RemoveSignals();
            // The scene is disposed whether or not disposing is true.
            scene1.Dispose();

            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion Overrides

        #region Positioneing in scene

        float CalculateDistanceFromCenter()
        {
            // Fallback distance used when there is no component, no radius, or the computed value
            // is not a finite positive number.
            float distance = 2000;

            if (_robotComponent != null)
            {
                float? radius = null;

                // The None type never asks for a radius, so its distance is always 2000.
                if (_robotType != Robot.RobotType.None)
                {
                    radius = _robotComponent.Radius;
                }

                if (radius != null)
                {
                    Vector3 minValue = scene1.Center - new Vector3((float)radius);
                    Vector3 maxValue = scene1.Center + new Vector3((float)radius);

                    // The sphere around a cube of half-width r has radius r times the square root
                    // of 3. Example: r = 1000 gives about 1732.
                    BoundingSphere bs = BoundingSphere.CreateFromBoundingBox(new BoundingBox(minValue, maxValue));
                    distance = bs.Radius;

                    // Example with radius about 1732: zoom 100 keeps 1732, zoom 50 gives 1732 +
                    // 866 = 2598, and zoom 0 gives 3464.
                    distance += bs.Radius * ((100 - _zoom) / 100);

                    // Zoom 200 or more makes the distance zero or negative, and it falls back to
                    // 2000.
                    if (float.IsInfinity(distance) || float.IsNaN(distance) || distance <= 0)
                    {
                        distance = 2000;
                    }
                }
            }
            return distance;
        }

        void SetRobotOffset()
        {
            Vector3 offsetVector = Vector3.Zero;

            switch (scene1.CurrentCameraView)
            {
                case CameraView.Front:
                    // Depth term is a third of the camera distance plus Offset.Height. Example:
                    // distance 2000 and height 100 give Z = -(666.67 + 100) = -766.67.
                    offsetVector.Z = -((scene1.DistanceFromCenter / 3) + _offset.Height);
                    offsetVector.X = -_offset.Width;
                    break;
                case CameraView.Back:
                    offsetVector.Z = -((scene1.DistanceFromCenter / 3) + _offset.Height);
                    // Back mirrors Front, so the width offset has the opposite sign to keep the
                    // robot shifting the same way on screen.
                    offsetVector.X = _offset.Width;
                    break;
                case CameraView.Left:
                    offsetVector.Z = -((scene1.DistanceFromCenter / 3) + _offset.Height);
                    offsetVector.Y = -_offset.Width;
                    break;
                case CameraView.Right:
                    offsetVector.Z = -((scene1.DistanceFromCenter / 3) + _offset.Height);
                    offsetVector.Y = _offset.Width;
                    break;
                case CameraView.Top:
                    // For Top and Bottom the depth term moves from Z to Y.
                    offsetVector.Y = -((scene1.DistanceFromCenter / 3) + _offset.Height);
                    offsetVector.X = _offset.Width;
                    break;
                case CameraView.Bottom:
                    offsetVector.Y = -((scene1.DistanceFromCenter / 3) + _offset.Height);
                    offsetVector.X = -_offset.Width;
                    break;
            }
            
            // Any view not listed in the switch leaves the translation at zero.
            _robotComponent.Translation = offsetVector;
            this.scene1.Invalidate();
        }
        #endregion Positioneing in scene
    }
}
