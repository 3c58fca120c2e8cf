namespace RobotStudio.Services.RobApi
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Signals, buses and units of the controller IO system. The public members of RobIO, which implements it.
    /// </summary>
    public interface IRobIO
    {
        RobControllerConnection Connection { get; }
        Task<string> DcpExecuteSetCommand(string busName, string logicalDeviceName, string command, string value);
        Task<string> AddRuntimeDevice(string busName, string identification);
        Task<Dictionary<string, string>> GetReadRecordDataForDevice(string deviceId, string slotNumber, string subSlotNumber, string index, string dataLength, string cmdType);
        Task<Dictionary<string, string>> GetReadRecordDataForDeviceImplicit(string ipAddress, string slotNumber, string subSlotNumber, string index, string dataLength, string vendorId, string deviceId, string cmdType);
        Task<RobIOAlarmData[]> GetAlarmsForDevice(string busName, string deviceId);
        Task<bool> ClearAlarmsForDevice(string busName, string deviceId);
        Task<uint> SubscribeOnAlarmStateForDevice(string busName, string deviceId, Action callback);
        Task<RobIOUnitNetStatData> GetNetworkStatisticsForDevice(string busName, string ipAddress);
        Task<RobIOUnitTopologyData> GetTopologyForDevice(string busName, string ipAddress);
        Task<bool> RequestBusScan(string busName);
        Task<RobIOUnit[]> GetBusScanResults(string busName);
        Task<string[]> GetIOBuses();
        Task<string[]> GetIOUnits(string busName);
        Task<string[]> TryGetIOUnits(string busName);
        Task<RobIOBusProperties> GetIOBusProperties(string busName);
        Task<RobIOBusProperties> TryGetIOBusProperties(string busName);
        Task SetIOBusLogicalState(string busName, RobIOBusLogicalState state);
        Task<RobIOUnitProperties> GetIOUnitProperties(string busName, string unitName);
        Task<RobIOUnitProperties> TryGetIOUnitProperties(string busName, string unitName);
        Task<string> TryGetIOUnitConfigurationXml(string busName, string unitName, RobIOConfigurationType type);
        Task<RobIOSignalConfiguration> GetIOSignalConfiguration(string signal, RobIOConfigurationType type);
        Task<RobIOFirmwareUpgradeInfo> TryGetIOUnitStatusXml(string busName, string unitName);
        Task SetIOUnitLogicalState(string busName, string unitName, RobIOUnitLogicalState state);
        Task SetIOSignalLogicalState(string signalName, RobIOSignalLogicalState state);
        Task<uint> SubscribeOnIOSystemState(Action callback);
        Task<uint> SubscribeOnIOBusState(string busName, Action<RobIOBusProperties> callback);
        Task<uint> SubscribeOnIOUnitState(string busName, string unitName, bool highPriority, Action<RobIOUnitProperties> callback);
        Task<uint> SubscribeOnIOUnitStateAndBitValues(string busName, string unitName, bool highPriority, Action<RobIOUnitProperties> callback);
        Task<uint> SubscribeOnIOSignal(string signalName, bool highPriority, Action<string, RobIOSignalValue, RobIOSignalLogicalState> callback);
        Task<RobIOSignalObject[]> SearchIOSignals(RobIOSignalSearchProperties props);
        Task<RobIOSignalObject[]> SearchIOSignals(RobIOSignalSearchProperties props1, RobIOSignalSearchProperties props2);
        Task<RobIOSignalProperties> GetIOSignalProperties(string signalName);
        Task WriteIOSignal(string signalName, RobIOSignalWriteMode mode, RobIOSignalValue value, RobIOSignalWriteArguments arguments);
        Task WriteIOSignal(string signalName, RobIOSignalWriteMode mode, RobIOSignalValue value, RobIOSignalWriteArguments arguments, bool inputAsPhysical = false, bool log = false);
        Task<RobApiResult> TryWriteIOSignal(string signalName, RobIOSignalWriteMode mode, RobIOSignalValue value, RobIOSignalWriteArguments arguments, bool inputAsPhysical = false, bool log = false);
        Task WriteInputData(string bus, string unit, int startByte, uint signalData, uint dataMask);
        Task WriteInputData(string unitUrl, int startByte, uint signalData, uint dataMask);
        Task WriteOutputData(string bus, string unit, int startByte, uint signalData, uint dataMask);
        Task WriteOutputData(string unitUrl, int startByte, uint signalData, uint dataMask);
        Task WriteInputData(string unitUrl, RobIOUnitData[] unitDatas);
        Task WriteInputData(string bus, string unit, RobIOUnitData[] unitDatas);
        Task WriteInputData(string unitUrl, RobIOAddressedUnitData[] addressedUnitDatas);
        Task WriteInputData(string bus, string unit, RobIOAddressedUnitData[] addressedUnitDatas);
        Task WriteOutputData(string unitUrl, RobIOUnitData[] unitDatas);
        Task WriteOutputData(string bus, string unit, RobIOUnitData[] unitDatas);
        Task WriteOutputData(string unitUrl, RobIOAddressedUnitData[] addressedUnitDatas);
        Task WriteOutputData(string bus, string unit, RobIOAddressedUnitData[] addressedUnitDatas);
        Task<RobIOUnitData[]> ReadInputData(string bus, string unit);
        Task<RobIOUnitData[]> ReadInputData(string unitUrl);
        Task<RobIOUnitData[]> ReadOutputData(string bus, string unit);
        Task<RobIOUnitData[]> ReadOutputData(string unitUrl);
        Task<RobIOBusAutoConfigurationResult> AutoConfigureIOBus(string busName, RobIOBusAutoConfigurationType configType);
        Task RecoverIOBus(string busName);
    }
}
