using System.Collections.Generic;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint.Options.CBS
{
    /// <summary>
    /// What the semi-automatic maintenance of a cartridge system is doing.
    /// </summary>
    public enum SemiAutomaticOperation
    {
        None,
        Idle,
        MainMenu,
        Run,
        Remove,
        Check,
        FillSolvent,
        FillPaint,
        FillAir,
        Clean,
        CartridgePositioning,
        Inspection,
        MaterialFill,
        CompVentilate,
        PaintTransport,
        RackCOFpurge,
        COFpurge,
        GunClean,
        RemoteReseting,
        ManualFill,
        ColorPurging,
        ColorChange,
        MaterialReturn,
        ThinnerPurging,
        Error
    }

    /// <summary>
    /// A paint cartridge of the cartridge system.
    /// </summary>
    public interface ICartridge
    {
        int Index { get; }
        int GlobalID { get; }
        int Material { get; }
        double Volume { get; }
        int LastFillTime { get; }
        double ContinousUse { get; }
        int TimesFilled { get; }
        int TimesCleaned { get; }
        int TimesFTCleaned { get; }
    }

    /// <summary>
    /// An IFS station of the cartridge system.
    /// </summary>
    public interface IIFS
    {
        int AddressIndex { get; }
        int Material { get; }
        int LastFillTime { get; }
        double ContinousUse { get; }
        int TimesFilled { get; }
        int TimesCleaned { get; }
        int TimesFTCleaned { get; }
    }

    /// <summary>
    /// The cartridge system (CBS) option of a paint process: the handler arm, its sensors, the
    /// base plate with the cartridges and the commands to the process controller.
    /// </summary>
    public interface ICBS : IOption
    {
        event ChangedDelegate OnArmChanged;
        event ChangedDelegate OnCBSDataChanged;
        event ChangedDelegate OnStateChanged;
        event ChangedDelegate OnCartridgeChanged;
        event ChangedDelegate OnIFSChanged;
        event ChangedDelegate OnSemiAutomaticOperationChanged;

        HandlerState State { get; }
        CBSType CBSType { get; }
        double ArmDistance { get; }
        double ArmAnglePosition { get; }
        double ArmVerticalPosition { get; }
        bool GripUpSensor { get; }
        bool GripDownSensor { get; }
        bool GripLeftOpenSensor { get; }
        bool GripLeftClosedSensor { get; }
        bool GripRightOpenSensor { get; }
        bool GripRightClosedSensor { get; }
        bool GripRightCartridgeSensor { get; }
        bool GripLeftCartridgeSensor { get; }
        bool ServoEnable { get; }
        bool BrakeAngleAxis { get; }
        bool BrakeVerticalAxis { get; }
        bool Calibrated { get; }
        bool Vacuum { get; }
        bool VacuumPS { get; }
        bool RemoveAir { get; }
        IDataServerGroup CBS_DataServerGroup { get; }
        SemiAutomaticOperation SemiAutomaticOperation { get; }
        IBasePlate BasePlate { get; }
        IList<ICartridge> Cartridges { get; }
        IList<IIFS> IFSes { get; }

        PaintCommandResult SetServo(bool enable);
        PaintCommandResult SetBrake(bool release);
        PaintCommandResult ResetData();
        PaintCommandResult MoveVerticalArm(ArmDirection direction);
        PaintCommandResult SetGripper(Gripper gripper, GripperAction action);
        PaintCommandResult MoveCartridge(IAddress source, IAddress destination);
        PaintCommandResult ProcessCartridge(ICartridge cartridge, CartridgeAction action);
        PaintCommandResult FillCartridge(ICartridge cartridge, int material);
        PaintCommandResult Check();
        PaintCommandResult EmptyApplicator();
        PaintCommandResult MoveServo(Gripper gripper, IAddress destination);
        PaintCommandResult StationLocking(IAddress address, bool stationLock);
        PaintCommandResult ApplicatorControl(ApplicatorAction action);
        bool StationLockState(IAddress address);
    }
}

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint.Options.FlexShield
{
    public delegate void ChangedDelegate(IFlexShield flexShield);

    /// <summary>
    /// The sensors of the FlexShield that can be bypassed.
    /// </summary>
    public enum Sensor
    {
        Cartridge1DSFS = 1,
        Cartridge1DSDS = 2,
        Cartridge1HomeS = 3,
        Cartridge2DSFS = 4,
        Cartridge2DSDS = 5,
        Cartridge2HomeS = 6,
        DSFCartridge1S = 7,
        DSFCartridge2S = 8
    }

    /// <summary>
    /// One of the two FlexShield cartridges.
    /// </summary>
    public enum CartridgeSelect
    {
        Cartridge1 = 1,
        Cartridge2 = 2
    }

    /// <summary>
    /// The positions a FlexShield cartridge moves between.
    /// </summary>
    public enum CartridgePosition
    {
        Home = 0,
        DSF = 1,
        DS = 2
    }

    /// <summary>
    /// The FlexShield option of a paint process.
    /// </summary>
    public interface IFlexShield : IOption
    {
        event ChangedDelegate OnSensorChanged;
        event ChangedDelegate OnDCUChanged;
        event ChangedDelegate OnSelectedCartridgeChanged;
        event ChangedDelegate OnApplicatorChanged;
        event ChangedDelegate OnCavityChanged;

        string FluidSetPointUnit { get; }
        string AtomSetPointUnit { get; }
        string ShapeSetPointUnit { get; }
        string HVSetPointUnit { get; }
        string FluidVolumeUnit { get; }
        string CurrentUnit { get; }
        string PressureUnit { get; }
        double A1FluidActual { get; }
        double A1FluidSetPoint { get; }
        double A1FluidMax { get; }
        double A1FluidMin { get; }
        double A1Fluid1SetPoint { get; }
        double A1Fluid1Max { get; }
        double A1Fluid1Min { get; }
        double A1Fluid2SetPoint { get; }
        double A1Fluid2Max { get; }
        double A1Fluid2Min { get; }
        double A1AtomActual { get; }
        double A1AtomSetPoint { get; }
        double A1AtomMax { get; }
        double A1AtomMin { get; }
        double A1Shape1Actual { get; }
        double A1Shape1SetPoint { get; }
        double A1Shape1Max { get; }
        double A1Shape1Min { get; }
        double A1Shape2Actual { get; }
        double A1Shape2SetPoint { get; }
        double A1Shape2Max { get; }
        double A1Shape2Min { get; }
        double A1HVActual { get; }
        double A1HVSetPoint { get; }
        double A1HVMax { get; }
        double A1HVMin { get; }
        double A1HVCurrent { get; }
        double A1HVCurrentLimit90 { get; }
        double A1DclDCU1PSValue { get; }
        double A1DclDCU1PSMin { get; }
        double A1DclDCU1PSMax { get; }
        double A1DclDCU2PSValue { get; }
        double A1DclDCU2PSMin { get; }
        double A1DclDCU2PSMax { get; }
        bool Cartridge1DSFS { get; }
        bool Cartridge1DSDS { get; }
        bool Cartridge1HomeS { get; }
        bool Cartridge2DSFS { get; }
        bool Cartridge2DSDS { get; }
        bool Cartridge2HomeS { get; }
        bool DSFCartridge1S { get; }
        bool DSFCartridge2S { get; }
        double DCUCartridge1 { get; }
        double DCUCartridge2 { get; }
        int SelectedCartridge { get; }

        IList<ICavity> Cavities { get; }

        PaintCommandResult MoveCartridge(CartridgeSelect cartridge, CartridgePosition position, bool force);
        PaintCommandResult MoveDSF(CartridgeSelect position, bool force);
        PaintCommandResult BypassSensor(Sensor sensor, bool enable);
        PaintCommandResult LoadMaterial(int material);
        PaintCommandResult AppendMaterial(int material);
    }
}

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint.PaintCmdTargets
{
    /// <summary>
    /// Process-wide commands, numbered as in <see cref="PaintCommandIds"/>.
    /// </summary>
    public enum GlobalCmdId
    {
        LOAD_MATERIAL = PaintCommandIds.MaterialLoad,
        APPEND_MATERIAL = PaintCommandIds.JobQueueAppend
    }

    /// <summary>
    /// Commands to one machine's option, numbered as in <see cref="PaintCommandIds"/>.
    /// </summary>
    public enum MachineCmdId
    {
        MOVE_CARTRIDGE = PaintCommandIds.FlexShieldMoveCartridge,
        MOVE_DSF = PaintCommandIds.FlexShieldMoveDSF,
        BYPASS_SENSOR = PaintCommandIds.FlexShieldSensorBypass
    }
}
