/*
 * Reads and controls the virtual clock of a controller over RWS. Getters issue requests under
 * /ctrl/virtualtime and parse a single named field, while setters post a name=value body, all with
 * version "2.0". Modes are mapped to and from the same four state strings, VTSTOP, VTFREERUN,
 * VTRUNSLICE and VTNEXTEVENT, in both directions. Counter, slice and speed values use uint.Parse,
 * which throws for negative, fractional or too-large text.
 */
using System;
using System.Threading.Tasks;

namespace RobotStudio.Services.RobApi.RWS
{
    internal class RobVirtualTimeRWS : IRobVirtualTime
    {
        RobControllerConnectionRWS _conn;

        public RobVirtualTimeRWS(RobControllerConnectionRWS conn)
        {
            _conn = conn;
        }

        /// <summary>
        /// Posts with a null body; the endpoint path alone carries the request.
        /// </summary>
        public Task Run()
        {
            return _conn.RwsClient.PostAsync("/ctrl/virtualtime/vtrun", null, "2.0");
        }

        public async Task<uint> GetTime()
        {
            var r = await _conn.RwsClient.GetSingleAsync("/ctrl/virtualtime/vttime", "2.0").ConfigureAwait(false);
            return uint.Parse(r["vtcounter"]);
        }

        public async Task<uint> GetTimeSlice()
        {
            var r = await _conn.RwsClient.GetSingleAsync("/ctrl/virtualtime/vttimeslice", "2.0").ConfigureAwait(false);
            return uint.Parse(r["vttimeslice"]);
        }

        public async Task<RobVirtualTimeMode> GetVirtualTimeMode()
        {
            var r = await _conn.RwsClient.GetSingleAsync("/ctrl/virtualtime/vtstate", "2.0").ConfigureAwait(false);
            // A state outside the four known strings throws a plain Exception with no message.
            switch (r["vtcurrstate"])
            {
                case "VTSTOP":
                    return RobVirtualTimeMode.Stop;

                case "VTFREERUN":
                    return RobVirtualTimeMode.FreeRun;

                case "VTRUNSLICE":
                    return RobVirtualTimeMode.RunSlice;

                case "VTNEXTEVENT":
                    return RobVirtualTimeMode.NextEvent;

                default:
                    throw new Exception();
            }
        }

        public async Task<uint> GetVirtualTimeSpeed()
        {
            var r = await _conn.RwsClient.GetSingleAsync("/ctrl/virtualtime/vtspeed", "2.0").ConfigureAwait(false);
            return uint.Parse(r["vtcurrspeed"]);
        }

        public Task SetTimeSlice(uint time)
        {
            // The body is built by interpolation, so SetTimeSlice(250) posts vttimeslice=250.
            return _conn.RwsClient.PostAsync("/ctrl/virtualtime/vttimeslice", $"vttimeslice={time}", "2.0");
        }

        public async Task SetVirtualTimeMode(RobVirtualTimeMode mode)
        {
            string modeStr;
            switch (mode)
            {
                case RobVirtualTimeMode.Stop:
                    modeStr = "VTSTOP";
                    break;

                case RobVirtualTimeMode.FreeRun:
                    modeStr = "VTFREERUN";
                    break;

                case RobVirtualTimeMode.RunSlice:
                    modeStr = "VTRUNSLICE";
                    break;

                case RobVirtualTimeMode.NextEvent:
                    modeStr = "VTNEXTEVENT";
                    break;

                // A mode outside the four handled cases throws before any request is sent.
                default:
                    throw new ArgumentException("mode");
            }

            await _conn.RwsClient.PostAsync("/ctrl/virtualtime/vtstate", $"vtstate={modeStr}", "2.0").ConfigureAwait(false);
        }

        public Task SetVirtualTimeSpeed(uint speed)
        {
            return _conn.RwsClient.PostAsync("/ctrl/virtualtime/vtspeed", $"vtspeed={speed}", "2.0");
        }
    }
}
