/*
 * Declares asynchronous access to controller configuration data addressed by domain, type,
 * instance and attribute, plus enums for file operations and domain flags. Instances are named
 * either by string or by a ulong id. Several read, write and delete methods come as a plain and a
 * Try pair, and the Try writes and deletes return RobApiResult.
 */
namespace RobotStudio.Services.RobApi
{
    using System;
    using RobotStudio.Services.RobApi;
    using System.Threading.Tasks;

    /// <summary>
    /// Interface for configuration.
    /// </summary>
    /// <remarks>
    /// This is an OMG Service Interface (OSI) that is shared between multiple providers.
    /// </remarks>
    public interface IRobConfiguration
    {
        RobControllerConnection Connection { get; }

        /// <summary>
        /// Returns a ulong, the same type taken by the instanceId overloads of DeleteInstance and
        /// SetAttributeValue.
        /// </summary>
        Task<ulong> CreateDefaultInstance(string cfgDomain, string type, string instanceName);

        Task DeleteInstance(string cfgDomain, string type, string instanceName);

        Task DeleteInstance(string cfgDomain, string type, ulong instanceId);

        Task<RobApiResult> TryDeleteInstance(string cfgDomain, string type, string instanceName);

        /// <summary>
        /// allowCache defaults to true, so a caller has to pass false explicitly to turn it off.
        /// </summary>
        Task<string> GetAttributeValue(string cfgDomain, string type, string instanceName, string attrib, bool allowCache = true);

        Task<T> GetAttributeValue<T>(string cfgDomain, string type, string instanceName, string attrib, bool allowCache = true);

        Task<string[]> GetConfigDomainNames();

        Task<string[]> GetConfigDomainTypeNames(string cfgDomain);

        Task LoadFromController(string ctrlFileName, RobCfgLoadMode loadMode);

        Task ResetCfgDomain(string domain);

        Task SetAttributeValue(string cfgDomain, string type, string instanceName, string attrib, object value);

        /// <summary>
        /// Unlike the other overloads, this one also takes an int number alongside the attribute
        /// name.
        /// </summary>
        Task SetAttributeValue(string cfgDomain, string type, ulong instanceId, string attrib, int number, object value);

        Task SetAttributeValue(string cfgDomain, string type, ulong instanceId, string attrib, object value);

        Task<uint> SubscribeOnChange(Action<RobControllerConnection> callback);

        Task<string> TryGetAttributeValue(string cfgDomain, string type, string instanceName, string attrib, bool allowCache = true);

        /// <summary>
        /// Takes a caller-supplied missingValue of type T, which the string overload above does not
        /// have.
        /// </summary>
        Task<T> TryGetAttributeValue<T>(string cfgDomain, string type, string instanceName, string attrib, T missingValue, bool allowCache = true);

        Task<RobApiResult> TrySetAttributeValue(string cfgDomain, string type, string instanceName, string attrib, object value);

        Task<RobApiResult> TrySetAttributeValue(string cfgDomain, string type, ulong instanceId, string attrib, int number, object value);

        Task<string> ValidateFileOnController(string ctrlFileName, RobCfgLoadMode loadMode);

        Task<RobApiResult> ValidateInstanceAdd(string domain, string type, string instanceName);

        Task<RobApiResult> ValidateInstanceDelete(string domain, string type, string instanceName);

        /// <summary>
        /// Checks several instance names in one call, with the operation chosen by
        /// RobValidateOperation.
        /// </summary>
        Task<RobApiResult> ValidateInstances(string domain, string type, string[] instanceNames, RobValidateOperation op);

        Task<string[]> GetInstanceNames(string domain, string type);

        Task<string[]> TryGetInstanceNames(string domain, string type);

        Task<RobCfgInstance[]> TryGetInstances(string domain, string type);

        Task<RobCfgAttribute[]> TryGetAttributes(string domain, string type);

        /// <summary>
        /// mode defaults to RobCfgSaveMode.Normal when omitted.
        /// </summary>
        Task SaveToController(string domain, string ctrlPath, RobCfgSaveMode mode = RobCfgSaveMode.Normal);
    }

    /// <summary>
    /// Defines the possible operations on instances.
    /// </summary>
    public enum ConfigFileOperation
    {
        /// <summary>
        /// Values are implicit, so None is 0 and Last is 7; inserting a member before Last shifts
        /// every later value.
        /// </summary>
        None,
        InstallGroup,
        InstallOptGroup,
        ReplaceFile,
        ValidateFile,
        ModifyDomain,
        MergeDomain,
        Last
    }

    /// <summary>
    /// Defines the configuration data domain.
    /// </summary>
    [Flags]
    public enum ConfigDomain
    {
        /// <summary>
        /// Each member is a distinct bit, so domains combine with bitwise OR, e.g. SIOS | CL gives
        /// 0x6; All is its own bit 0x1 rather than the union of the others.
        /// </summary>
        None = 0x00000000,
        All = 0x00000001,
        SIOS = 0x00000002,
        CL = 0x00000004,
        System = 0x00000008,
        Safety = 0x00000010,
        SIOSCSAFE = 0x00000020,
        SIOSPSAFE = 0x00000040,
        SIOSESAFE = 0x00000080,
        Last = 0x00000100,
    }
}
