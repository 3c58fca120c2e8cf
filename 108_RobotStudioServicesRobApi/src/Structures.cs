/*
 * Plain public data structs for IO network statistics, unit data, joint and Cartesian targets,
 * manual-mode privileges, mechanical units, modules, operating mode, remote login, Scorch
 * configuration info, symbol properties and tasks. They hold no logic. Because they are value
 * types, assigning one copies every field, while string and array fields copy only the reference.
 */
using System;

namespace RobotStudio.Services.RobApi
{
    public struct RobIOInterfaceNetStatData
    {
        public string Description;
        public ulong IfSpeed;
        public ulong IfOutOctets;
        public ulong IfOutErrors;
        public ulong IfOutDiscards;
        public ulong IfInOctets;
        public ulong IfInErrors;
        public ulong IfInDiscards;
    }

    public struct RobIOUnitData
    {
        public byte Mask;
        public byte Data;
    };

    /// <summary>
    /// RobJointSolution is RobJointTarget plus the configuration data in conf.
    /// </summary>
    public struct RobJointSolution
    {
        public RobTypeJoint robax;
        public RobTypeExtJoint extax;
        public RobTypeConfData conf;
    };

    public struct RobJointTarget
    {
        public RobTypeJoint robax;
        public RobTypeExtJoint extax;
    };

    public struct RobManualModePrivilegesInfo
    {
        public RobManualModePrivilegesState State;
        public RobLoginInfo User;
        public bool ThisIsMe;
        /// <summary>
        /// Uid is internal, so only code in this assembly sees it; callers elsewhere get State,
        /// User and ThisIsMe.
        /// </summary>
        internal uint Uid;
    }

    public struct RobManualModePrivilegesRequestEvent
    {
        public RobManualModePrivileges Privileges;
        public RobLoginInfo User;
        public uint Uid;
    }

    public struct RobMechUnitData
    {
        public string name;
        public int driveModule;
        public RobMechUnitMode mode;
    };

    public struct RobMechUnitNameAndMode
    {
        public string Name;
        public RobMechUnitMode Mode;
    }

    public struct RobModuleInfo
    {
        public string Name;
        public bool IsSystemModule;
    }

    /// <summary>
    /// Copying a RobOperatingMode2 copies the AutoConditions reference, so both copies share one
    /// array; in a default instance the array is null.
    /// </summary>
    public struct RobOperatingMode2
    {
        public RobControllerOperatingMode Mode;
        public RobAutoCondition2[] AutoConditions;
        public int Cycle;
    }

    public struct RobRemoteLoginStateAndChangeCount
    {
        public RobRemoteLoginState State;
        public uint ChangeCount;
    }

    public struct RobScorchChecksum
    {
        /// <summary>
        /// The length constant is not applied to csum in this struct, so csum can hold a string of
        /// any length.
        /// </summary>
        public const int RobScorchChecksumLength = 32;
        public string csum;
    }

    /// <summary>
    /// Nullable dates let a missing creation, lock or validation date be null rather than
    /// DateTime.MinValue.
    /// </summary>
    public struct RobScorchConfigCreationInfo
    {
        public DateTime? creationDate;
        public string createdBy;
        public string configurationName;
    }

    /// <summary>
    /// The nested structs are stored by value, so assigning lockInfo to a local gives a copy;
    /// changing that copy leaves the outer struct unchanged.
    /// </summary>
    public struct RobScorchConfigInfo
    {
        public RobScorchConfigVersion configVersion;
        public RobScorchConfigCreationInfo creationInfo;
        public RobScorchConfigValidationInfo validationInfo;
        public RobScorchConfigLockInfo lockInfo;
        public RobScorchChecksum checksum;
    }

    public struct RobScorchConfigLockInfo
    {
        public bool isLocked;
        public DateTime? lockDate;
        public string lockedBy;
    }

    public struct RobScorchConfigValidationInfo
    {
        public bool isValidated;
        public DateTime? validationDate;
        public string validatedBy;
    }

    public struct RobScorchConfigVersion
    {
        public int majorVersion;
        public int minorVersion;
    }

    public struct RobSymbolAndMode
    {
        public string Symbol;
        public RobSymbolTransferMode Mode;
    }

    public struct RobSymbolExtendedProperties
    {
        public RobDataType BaseType;
        public string FullTypeName;
        /// <summary>
        /// IsRecords, IsTableType and Used are int fields, not bool.
        /// </summary>
        public int IsRecords;
        public int IsTableType;
        public string Location;
        public string Module;
        public string ModuleLocation;
        public string Name;
        public string Owner;
        public string RefUrl;
        public string Scope;
        public int Size;
        public RobSymbolStorage Storage;
        public string Task;
        /// <summary>
        /// Type is the [Flags] RobSymbolType, so one value can carry several bits; for example,
        /// DataDeclaration is 0x70.
        /// </summary>
        public RobSymbolType Type;
        public string TypeUrl;
        public int Used;
        public string Value;
        public RobSymbolValueType ValueType;
        public string Flags;
    }

    public struct RobTarget
    {
        public RobTypePos trans;
        public RobTypeOrient rot;
        public RobTypeConfData robconf;
        public RobTypeExtJoint extax;
    }

    public struct RobTaskInfo
    {
        public string Name;
        public bool IsMotionTask;
        public RobTaskType Type;
    }

    public struct RobTypeConfData
    {
        public int cf1;
        public int cf4;
        public int cf6;
        public int cfx;
    }

    /// <summary>
    /// Six float axis values; a float keeps about seven significant digits.
    /// </summary>
    public struct RobTypeJoint
    {
        public float rax_1;
        public float rax_2;
        public float rax_3;
        public float rax_4;
        public float rax_5;
        public float rax_6;
    }

    public struct RobTypePos
    {
        public float x;
        public float y;
        public float z;
    }

}
