namespace RobotStudio.Services.RobApi
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Sampled info streams (logsrv) of the controller. The public members of RobInfoStream, which implements it.
    /// </summary>
    public interface IRobInfoStream
    {
        RobControllerConnection Connection { get; }
        Task<uint> DefineMoc(int channel, RobInfoStreamMocSignalType signal, string unit, int axis, int sampleRate, int logPeriod);
        Task<RobInfoStreamDefineMocResult> DefineMoc2(int channel, RobInfoStreamMocSignalType signal, string unit, int axis, int sampleRate, int logPeriod);
        Task<uint> DefineEio(string signalName, RobInfoStreamEioSigType signalType, double deltaValue = 0);
        Task<uint> DefineEvent(RobInfoStreamEventType type);
        Task UndefineStream(uint streamId);
        Task UndefineAll();
        Task Connect(int timeOut);
        Task Disconnect();
        Task Start();
        Task Stop();
        Task SetProtocol(RobInfoStreamProtocol protocol);
        Task<uint> Subscribe(Action<IEnumerable<IRobInfoStreamData>> callback, SynchronizationContext ctx);
        Task SetLatency(uint latency);
        Task DisconnectServer(int clientType);
    }
}
