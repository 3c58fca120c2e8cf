/*
 * Configures and drives the controller's info stream at /INFOSTREAM. The Define methods register
 * motion, I/O or event signals and return the stream id parsed from the reply. Connect, Start,
 * Stop and Disconnect control the stream. Subscribe decodes mirror-change notifications with the
 * decoder chosen by _protocol. _protocol is stored by SetProtocol and read again on every
 * callback, so a later SetProtocol changes how subsequent data is decoded.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Globalization;
using RobotStudio.Services.RobApi.Internal;
using System.Threading;

namespace RobotStudio.Services.RobApi.RobApi1
{
  public class RobInfoStream : IRobInfoStream
  {
    /// <summary>
    /// Holds the enum's default value until SetProtocol is called.
    /// </summary>
    RobInfoStreamProtocol _protocol;
    const string _urlPart = "/INFOSTREAM";
    readonly RobControllerConnectionRobApi1 _conn;

    internal RobInfoStream(RobControllerConnectionRobApi1 conn)
    {
      _conn = conn;
    }

    public RobControllerConnection Connection
    {
      get { return _conn; }
    }

    public Task<uint> DefineMoc(int channel, RobInfoStreamMocSignalType signal, string unit, int axis, int sampleRate, int logPeriod)
    {
      // The signal goes out as its numeric value, and logPeriod is sent as -Latency.
      string args = $"-Channel {channel} -Signal {(uint)signal} -MechUnit {unit} -Axis {axis} -SampleRate {sampleRate} -Latency {logPeriod}";
      return _conn.SendCommand<uint>("Get", _urlPart, "StreamDefine", args, UnpackStreamId);
    }

    public Task<RobInfoStreamDefineMocResult> DefineMoc2(int channel, RobInfoStreamMocSignalType signal, string unit, int axis, int sampleRate, int logPeriod)
    {
      // This method is not async, so the version failure throws at the call rather than faulting
      // the returned task.
      if (!_conn.CheckVersion(6, 9, 0))
      {
        throw new InvalidOperationException("Only supported for RW 6.09 and higher");
      }
      
      // Differs from DefineMoc by adding -MinSampleRate 1 and parsing the reply's SampleTime as
      // well.
      string args = $"-Channel {channel} -Signal {(uint)signal} -MechUnit {unit} -Axis {axis} -MinSampleRate {1} -SampleRate {sampleRate} -Latency {logPeriod}";
      return _conn.SendCommand<RobInfoStreamDefineMocResult>("Get", _urlPart, "StreamDefine", args, UnpackStreamIdAndSampleTime);
    }

    public Task<uint> DefineEio(string signalName, RobInfoStreamEioSigType signalType, double deltaValue = 0)
    {
      string args = "-Signal " + signalName;
      if ( signalType == RobInfoStreamEioSigType.Binary)
      {
        args += " -Type Binary";
      }
      else
        args += " -Type Analog -TValue " + deltaValue.ToString(CultureInfo.InvariantCulture);
      return _conn.SendCommand<uint>("Get", _urlPart, "EioStreamDefine", args, UnpackStreamId);
    }

    public Task<uint> DefineEvent(RobInfoStreamEventType type)
    {
      // The enum is interpolated by name here, not by number as in DefineMoc.
      string args = $"-Type {type}";
      return _conn.SendCommand<uint>("Get", _urlPart, "EventStreamDefine", args, UnpackStreamId);
    }

    /// <summary>
    /// Shared reply parser for the Define methods. A reply without StreamId throws from the
    /// dictionary lookup.
    /// </summary>
    uint UnpackStreamId(string response)
    {
      var dict = Unpack.UnpackProperties(response);
      var streamid = uint.Parse(dict["StreamId"]);
      return streamid;
    }

    RobInfoStreamDefineMocResult UnpackStreamIdAndSampleTime(string response)
    {
      var dict = Unpack.UnpackProperties(response);
      var streamId = uint.Parse(dict["StreamId"]);
      double sampleTime = double.Parse(dict["SampleTime"], CultureInfo.InvariantCulture);
      return new RobInfoStreamDefineMocResult
      {
        StreamId = streamId,
        SampleTime = sampleTime
      };
    }

    public Task UndefineStream(uint streamId)
    {
      return _conn.SendCommand("Set", _urlPart, "StreamUndefine", "-StreamId " + streamId.ToString());
    }

    public Task UndefineAll()
    {
      return _conn.SendCommand("Set", _urlPart, "StreamUndefineAll", "");
    }

    public Task Connect(int timeOut)
    {
      return _conn.SendCommand("Set", _urlPart, "StreamConnect", "-Timeout " + timeOut.ToString());
    }

    public Task Disconnect()
    {
      return _conn.SendCommand("Set", _urlPart, "StreamDisconnect", "");
    }

    public Task Start()
    {
      return _conn.SendCommand("Set", _urlPart, "StartStream", "");
    }

    public Task Stop()
    {
      return _conn.SendCommand("Set", _urlPart, "StopStream", "");
    }
    
    public async Task SetProtocol(RobInfoStreamProtocol protocol)
    {
      // On RobotWare 6.4 and later the protocol is sent before it is stored, so a failed send
      // leaves _protocol unchanged. Older controllers get no command; they reject Protobuf and
      // otherwise just record the value locally.
      if (_conn.CheckVersion(6, 4, 0))
      {
        await _conn.SendCommand("Set", _urlPart, "SetProtocol", $"-Value {(int)protocol}").ConfigureAwait(false);
      }
      else if (protocol == RobInfoStreamProtocol.Protobuf)
        throw new Exception("Protobuf requires RobotWare 6.04 or higher");
      _protocol = protocol;
    }

    public async Task<uint> Subscribe(Action<IEnumerable<IRobInfoStreamData>> callback, SynchronizationContext ctx)
    {
      return await _conn.Subscribe(_urlPart, 0, 0,
        "", "", ROBCTRL_EVENT_FILTER.REF_EVENT_ON_MIRROR_CHANGE, RobContainData.Data, ctx, 
        delegate (RobEventData data)
        {
          // String mode uses the configurable RobApiSetup string decoder; any other protocol goes
          // through ProtobufStringDecoder.
          var vals = (_protocol == RobInfoStreamProtocol.String) ? RobApiSetup.InfoStreamStringDecoder(data.Data) : ProtobufStringDecoder(data.Data);
          // When tracing is on, each decoded value is logged with the controller name before the
          // callback receives the sequence.
          if (RobApiSettings.TraceInfoStream)
          {
            foreach (var v in vals)
            {
              InternalLoggerHelper.AddToRobApiLog($"{_conn.ControllerInfo.Name} InfoStream {v.TimeStamp}/{v.Channel}/{v.ObjValue}");
            }
          }
          callback(vals);
        }).ConfigureAwait(false);
    }

    /// <summary>
    /// Reinterprets the string's UTF-16 code units as raw bytes, two per char in memory order, with
    /// no text encoding step. The result is passed to the configured protobuf decoder.
    /// </summary>
    static IEnumerable<IRobInfoStreamData> ProtobufStringDecoder(string str)
    {
      byte[] bytes = new byte[str.Length * sizeof(char)];
      Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);
      return RobApiSetup.InfoStreamProtobufDecoder(bytes);
    }

    public Task SetLatency(uint latency)
    {
      // The version check runs before anything is sent: SetLatency needs 6.4.0, and
      // DisconnectServer below needs 6.2.0.
      _conn.VerifyVersionThrow(6, 4, 0);
      return _conn.SendCommand("Set", _urlPart, "SetLatency", "-Value " + latency.ToString());
    }

    public Task DisconnectServer(int clientType)
    {
      _conn.VerifyVersionThrow(6, 2, 0);
      return _conn.SendCommand("Set", _urlPart, "ServerDisconnect", "-ClientType " + clientType.ToString());
    }
  }
}
