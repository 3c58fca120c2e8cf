/*
 * Configuration-database enums: filter conditions and operands, instance and user visibility,
 * parameter modify options, and the physical quantity, value type and unit of a parameter, plus
 * RobCliType for RAPID symbol data types.
 */
namespace RobotStudio.Services.RobApi.Retained
{
    /// <summary>
    /// RobCfgCondition and RobCfgOperand, below, both default to their first member, And and Equal
    /// respectively.
    /// </summary>
    public enum RobCfgCondition
    {
        And = 0,
        Or = 1
    }

    public enum RobCfgInstanceVisibility
    {
        ShowAll = 0,
        NoShow = 1
    }

    public enum RobCfgOperand
    {
        Equal = 0,
        NotEqual = 1
    }

    /// <summary>
    /// ReadOnly is 0, so a default field reads as read-only rather than WriteEnabled (3).
    /// </summary>
    public enum RobCfgParameterModifyOptions
    {
        ReadOnly = 0,
        RestartProgram = 1,
        RestartWarm = 2,
        WriteEnabled = 3
    }

    /// <summary>
    /// Quantity and unit are separate enums with no mapping between them here. Both number without
    /// gaps from None (0), Quantity up to 26 and Unit up to 44, so a value outside those ranges
    /// casts to no member.
    /// </summary>
    public enum RobCfgParameterQuantity
    {
        None = 0,
        Acceleration = 1,
        AngularAcceleration = 2,
        AngularVelocity = 3,
        Area = 4,
        Capacitance = 5,
        ElectricalFieldStrength = 6,
        ElectricalPotentialDifference = 7,
        ElectricalResistance = 8,
        ElectricCurrent = 9,
        Energy = 10,
        Force = 11,
        Frequency = 12,
        Inductance = 13,
        IPAddress = 14,
        Length = 15,
        Mass = 16,
        MomentOfInertia = 17,
        MotorInducedVoltage = 18,
        PlaneAngle = 19,
        Power = 20,
        Speed = 21,
        ThermodynamicTemperature = 22,
        Time = 23,
        Torque = 24,
        Velocity = 25,
        Work = 26
    }

    public enum RobCfgParameterType
    {
        Boolean = 0,
        Integer = 1,
        Float = 2,
        StringNormal = 3,
        StringRAPID = 4,
        StringFile = 5
    }

    public enum RobCfgParameterUnit
    {
        None = 0,
        Ampere = 1,
        CentimeterPerMinute = 2,
        Degree = 3,
        DegreeCelcius = 4,
        DegreeFarenheit = 5,
        DegreePerSecond = 6,
        DotFormat = 7,
        Farad = 8,
        Foot = 9,
        Henry = 10,
        Hertz = 11,
        Hex = 12,
        Inch = 13,
        InchPerMinute = 14,
        Joule = 15,
        Kelvin = 16,
        Kilogram = 17,
        KilogramMeterSquared = 18,
        Meter = 19,
        MeterPerMinute = 20,
        MeterPerSecond = 21,
        MeterPerSecondSquared = 22,
        Millihenry = 23,
        Millimeter = 24,
        Millisecond = 25,
        Minute = 26,
        Newton = 27,
        NewtonMeter = 28,
        Ohm = 29,
        Picofarad = 30,
        PoundForce = 31,
        PoundForceFoot = 32,
        PoundMass = 33,
        Radian = 34,
        RadianPerSecond = 35,
        RadianPerSecondSquared = 36,
        RevolutionPerMinute = 37,
        Second = 38,
        Slug = 39,
        SquareMeter = 40,
        Volt = 41,
        VoltPerMeter = 42,
        VoltPerRadianPerSecond = 43,
        Watt = 44
    }

    public enum RobCfgParameterUserInput
    {
        Default = 0,
        Required = 1
    }

    /// <summary>
    /// A default field is Visible (0); Password (2) is a third state beside Hidden.
    /// </summary>
    public enum RobCfgUserVisibility
    {
        Visible = 0,
        Hidden = 1,
        Password = 2
    }

    // aka RAPIDSYMBOL_DATA_TYPE_xxx
    public enum RobCliType
    {
        /// <summary>
        /// Unknown is -1, so default(RobCliType) is CLI_CHAR (0), not Unknown; a field that should
        /// read as unknown must be set explicitly.
        /// </summary>
        Unknown = -1,

        CLI_CHAR = 0,
        CLI_STRING = 1,
        CLI_SHORT = 2,
        CLI_LONG = 3,
        CLI_FLOAT = 4,
        CLI_BOOL = 5,
        CLI_BYTE = 6,
        CLI_WORD = 7,
        CLI_ULONG = 8,
        CLI_USHORT = 9,
        /// <summary>
        /// CLI_C99_BOOL (10) is a separate value from CLI_BOOL (5).
        /// </summary>
        CLI_C99_BOOL = 10
    }
}
