/*
 * Implements IPC messaging slots over a controller connection. Slot queries, connect and
 * disconnect go through SendCommand, which builds a URL from the controller's system id and turns
 * the asynchronous COM completion into a Task, while Send pushes message bodies through the comm
 * server's IPC message call. Connect registers this object as the event sink and records a
 * RobIPCQueue and the controller's proxy id for each slot id, in two maps guarded by _lock.
 * Incoming messages arrive through OnMessage and are pushed to the slot's queue, and Receive hands
 * them out one at a time. Fill levels go back to the controller as QueueStatus commands, and a
 * remote disconnect or a Disconnect reply removes the slot's entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RobotStudio.Services.RobApi.Interop;
using RobotStudio.Services.RobApi.Internal;
using RobotStudio.Services.RobApi.RobApi1;

namespace RobotStudio.Services.RobApi.Desktop.Transport.DCom
{
    /// <summary>
    /// Holds received messages for one slot and hands them to at most one waiting receiver; Push
    /// and WaitForMsg change the queue and the waiter under _lock.
    /// </summary>
    class RobIPCQueue
    {
        readonly short _queueSize;
        
        internal RobIPCQueue(short queueSize)
        {
            _queueSize = queueSize;
        }

        public int Size => _queue.Count;
        public int MaxSize => _queueSize;
        /// <summary>
        /// Set and cleared by RobIPCCOM.OnMessage to remember that a QFull status was sent, so a
        /// later message can report the lower level.
        /// </summary>
        public bool IsFull { get; set; }

        public bool Push(RobIPCOutParams p)
        {
            lock(_lock)
            {
                // Refuses only when the count already exceeds a limit, so with a queue size of 10
                // a push at 10 queued messages still succeeds and the next one at 11 is refused;
                // the other limit is the fixed 200.
                if (_queue.Count > RobIPCCOM.ROBAPI_MAXMSGS_IPCQUEUE || _queue.Count > _queueSize)
                {
                    return false;
                }
                // A pending receiver gets the message directly, so the queue stays empty while
                // someone is waiting.
                if (_tcs != null)
                {
                    _tcs.TrySetResult(p);
                    _tcs = null;
                }
                else
                {
                    _queue.Enqueue(p);
                }
                return true;
            }
        }

        public Task<RobIPCOutParams> WaitForMsg()
        {
            var tcs = new TaskCompletionSource<RobIPCOutParams>();
            lock(_lock)
            {
                if(_queue.Count > 0)
                {
                    tcs.SetResult(_queue.Dequeue());
                }
                else
                {
                    // Only one receiver can wait at a time: an earlier pending WaitForMsg task is
                    // cancelled and replaced by the new one.
                    _tcs?.TrySetCanceled();
                    _tcs = tcs;
                }
            }

            return tcs.Task;
        }

        private TaskCompletionSource<RobIPCOutParams> _tcs;
                
        private object _lock = new object();

        private Queue<RobIPCOutParams> _queue = new Queue<RobIPCOutParams>();
    }

	public class RobIPCCOM : _IRobIPCMessages
    {
        internal RobIPCCOM(RobControllerConnectionRobApi1 conn, IRobCommServer commServer)
        {
            _conn = conn;
            _commServer = commServer;
        }

        public Task<RobIPCMaxProperties> GetMaxProperties()
        {
            var eventParams = new RobEventParams
            {
                riid = Guids.IUnknown,
                subscriptionType = 4,
            };
            return SendCommand(eventParams, "QSEND", "IPCMaxProperties", 
                "-CmdType 0", (s, _) => 
            {
                // A missing key or a non-numeric value throws here and faults the task through
                // SendCommand's catch around the unpacker.
                var props = Unpack.UnpackProperties(s);
                return new RobIPCMaxProperties
                {
                    MaxMessageSize = Int32.Parse(props["MaxMsgSize"]),
                    MaxPackageSize = Int32.Parse(props["MaxPackageSize"]),
                    MaxBodySize = Int32.Parse(props["MaxBodySize"])
                };
            });
        }

        public Task<RobIPCSlot[]> GetSlotInformation()
        {
            var eventParams = new RobEventParams
            {
                riid = Guids.IUnknown,
                subscriptionType = 1,
            };
            return SendCommand(eventParams, "Get", "SlotInfo", "", (s, _) => 
            {
                // The reply is split on tabs with empty entries dropped and the first entry
                // skipped; each remaining entry holds five NUL-separated fields: name, remote flag
                // ("1" means accessible), slot id, queue size and max message size. An entry with
                // fewer fields throws and faults the whole task.
                return s.Split(new []{'\t'}, StringSplitOptions.RemoveEmptyEntries)
                    .Skip(1)
                    .Select(t =>
                    {
                        var p = t.Split('\0');
                        return new RobIPCSlot
                        {
                            SlotName = p[0],
                            RemoteAccessible = p[1] == "1",
                            SlotId = Int16.Parse(p[2]),
                            QueueSize = Int16.Parse(p[3]),
                            MaxMessageSize = Int32.Parse(p[4])
                        };
                    }).ToArray();
            });
        }

        public Task<string> GetSlotName(short slotId)
        {
            var eventParams = new RobEventParams
            {
                riid = Guids.IUnknown,
                subscriptionType = 1,
            };
            var args = $"-SlotId {slotId}";

            // The reply is unpacked as properties and its SlotName value returned; a reply without
            // that key faults the task.
            return SendCommand(eventParams, "Get", "SlotName", args, (s, _) => Unpack.UnpackProperties(s)["SlotName"]);
        }

        public Task<short> GetSlotId(string slotName)
        {
            var eventParams = new RobEventParams
            {
                riid = Guids.IUnknown,
                subscriptionType = 1,
            };
            var args = $"-Name {slotName}";

            return SendCommand(eventParams, "Get", "SlotId", args, (s, _) => Int16.Parse(Unpack.UnpackProperties(s)["SlotId"]));
        }

        internal const int ROBAPI_MAXMSGS_IPCQUEUE = 200;
        internal const int IPC_PROXY_ID_UNKOWN = -2;

        public Task<short> Connect(string name, short queueSize, short maxMessageSize)
        {
            // These checks run before any request and are reported as a failed task rather than
            // thrown: a queueSize above 200, a null or empty name, or a name with any character
            // above 255.
            if(queueSize > ROBAPI_MAXMSGS_IPCQUEUE)
            {
                return TaskUtils.Fail<short>(new RobApiException(RobHResult.SYS_CTRL_E_INVALIDSIZE, 
                    "Cannot create queues that large", null));
            }
            if(String.IsNullOrEmpty(name))
            {
                return TaskUtils.Fail<short>(new ArgumentException("name"));
            }
            if(name.Any(c => c > 255))
            {
                return TaskUtils.Fail<short>(new RobApiException(RobHResult.SYS_CTRL_E_INVALIDARG,
                    "name", null));
            }                        

            var eventParams = new RobEventParams
            {
                riid = Guids.IRobIPCMessages,
                subscriptionType = 2,
                pSink = this
            };

            // For example, name "A", queueSize 10 and maxMessageSize 100 give "-Name A -MaxMsg 10
            // -MaxSize 100 -SlotId -1".
            var ipcArgs = $"-Name {name} -MaxMsg {queueSize} -MaxSize {maxMessageSize} -SlotId -1";
            return SendCommand(eventParams, "QSEND", "Connect", ipcArgs, (s, proxyId) =>
            {
                var props = Unpack.UnpackProperties(s);
                var hid = Int32.Parse(props["ProxySlotId"]);
                // proxyId is the variable SendCommand passes by ref to SendIPCCommand, so it holds
                // whatever the comm server wrote there; a reply whose ProxySlotId differs faults
                // the task and registers nothing.
                if(hid != proxyId)
                {
                    throw new ArgumentException("Invalid proxy Id");
                }
                var slotId = Int16.Parse(props["SlotId"]);

                lock(_lock)
                {
                    // The local queue is sized from MaxMsg in the reply, not from the requested
                    // queueSize, and any entry already held for the slot id is replaced.
                    _slotQueueMap[slotId] = new RobIPCQueue(Int16.Parse(props["MaxMsg"]));
                    _slotProxyMap[slotId] = hid;
                }
                return slotId;
            });
        }
        public Task Disconnect(short slotId)
        {
            var eventParams = new RobEventParams
            {
                riid = Guids.IUnknown,
                subscriptionType = 3
            };
            var args = $"-slotid {slotId}";
            int proxyId = 0;
            lock(_lock)
            {
                _slotProxyMap.TryGetValue(slotId, out proxyId);
            }
            // A slot with no recorded proxy, or one at or below zero, is disconnected with
            // IPC_PROXY_ID_UNKOWN (-2).
            if(proxyId <= 0)
            {
                proxyId = IPC_PROXY_ID_UNKOWN;
            }
            return SendCommand(eventParams, "QSEND", "Disconnect", args, (s, _) => 
            {
                // The reply goes through the same removal as a remote disconnect: the slot's
                // entries are dropped unless its ProxySlotId is the unknown marker.
                UnpackDisconnect(s);
                return (object)null;
            }, proxyId);
        }

        public Task Send(RobIPCParams ipcParams, byte[] data)
        {
            var tcs = new TaskCompletionSource<object>();

            var ipcHdr = new RobIPCHeaderInternal
            {
                ipcParams = ipcParams,                
                service = RobIPCServices.RobIPCServiceSend,
                bodySize = data.Length,
                uasUid = _conn.Uid
            };
            // Maps the completion: a timeout becomes TimeoutException, a negative status a
            // RobApiException carrying the reply data, and anything else success with a null
            // result.
            Action<RobApiResult> completeAction = (res) =>
            {
                if (res.Timeout)
                {
                    tcs.TrySetException(new TimeoutException());
                }
                else if (res.Status < 0)
                {
                    tcs.TrySetException(new RobApiException((RobHResult)res.Status, res.Data));
                }
                else
                {
                    tcs.SetResult(null);
                }
            };
            try
            {                
                _commServer.SendIPCMessage(_conn.Uid, ref ipcHdr, data, completeAction );
            }
            catch(Exception e)
            {
                // A synchronous failure while sending is returned as a faulted task rather than
                // thrown.
                tcs.TrySetException(e);
            }
            return tcs.Task;
        }

        public Task<RobIPCOutParams> Receive(short slotId)
        {
            // This dictionary is read under _lock, like the other accesses to it.
            RobIPCQueue queue;
            bool found;
            lock (_lock)
            {
                found = _slotQueueMap.TryGetValue(slotId, out queue);
            }
            if (!found)
            {
                return TaskUtils.Fail<RobIPCOutParams>(new RobApiException(RobHResult.SYS_CTRL_E_INVALIDSLOTID,"Invalid slot id", null));
            }
            // The policy is to send an update to subscribers when the queue size reaches by one.
            // In this case this would mean reaching MaxSize - 1
            if (queue.Size == queue.MaxSize - 1)
            {
                // For example, with MaxSize 10 a status with level 9 is sent when a receive starts
                // with 9 messages queued; Receive does not wait for that command.
                SendInternalQCmd(slotId, queue.Size, false);
            }
            // If nothing is queued, the task completes when OnMessage next pushes for this slot,
            // or is cancelled if another Receive for the slot starts first.
            return queue.WaitForMsg();
        }

        void SendInternalQCmd(short slotId, int queuedMsgs, bool queueFull)
        {
            var args = $"-SlotId {slotId} -Level {queuedMsgs}";
            if (queueFull)
            {
                // For example, slot 3 with 10 queued messages and queueFull set gives "-SlotId 3
                // -Level 10 -QFull".
                args += " -QFull";
            }
            var evtParams = new RobEventParams
            {
                riid = Guids.IUnknown,
                subscriptionType = 1
            };
            // Don't wait for response, fire and forget as the qstatus is in most cases
            // just a best effort warning to avoid a full queue scenario.
            SendCommand(evtParams, "QSEND", "QueueStatus", args, (Func<string, int, object>)null,
                0, true);
        }

        public void OnMessage(ref RobIPCHeaderInternal ipcHdr, byte[] pdata, int size)
        {
            // A disconnect notice is recognised by the disconnect service together with an empty
            // body and a zero size.
            if(ipcHdr.service == RobIPCServices.RobIPCServiceDisconnect && ipcHdr.bodySize == 0 && size == 0)
            {
                // A remote side disconnected
                var proxy = ipcHdr.ipcParams.did;

                short slotId = -1;
                lock(_lock)
                {
                    // Looks for the slot whose recorded proxy equals the header's did; with no
                    // match slotId stays -1 and nothing is removed.
                    if(_slotProxyMap.Any(kvp => kvp.Value == proxy))
                    {
                        var slotProxy = _slotProxyMap.FirstOrDefault(kvp => kvp.Value == proxy);
                        slotId = slotProxy.Key;
                    }
                }
                if(slotId >= 0)
                {
                    // Builds a property string in the same form as a Disconnect reply, so the
                    // removal is shared with Disconnect through UnpackDisconnect.
                    UnpackDisconnect($"-SlotId {slotId} -ProxySlotId {ipcHdr.ipcParams.did}");
                }
                return;
            }
            RobIPCQueue queue;
            lock(_lock)
            {
                // For ordinary messages did is used as the slot id; a message for a slot with no
                // queue throws ArgumentException back to the caller of OnMessage.
                if (!_slotQueueMap.TryGetValue(ipcHdr.ipcParams.did, out queue))
                {
                    throw new ArgumentException();
                }
            }
            // Traced with MaxSize 10: a message arriving with 10 queued sends a QFull status and
            // sets IsFull, and Push still accepts it (11 queued); one arriving with 11 queued
            // sends QFull again and Push refuses, throwing QUEUEFULL. The first message that
            // arrives with fewer than 10 queued sends a plain status with the current level and
            // clears IsFull.
            if (queue.Size >= queue.MaxSize)
            {
                SendInternalQCmd(ipcHdr.ipcParams.did, queue.Size, true);
                queue.IsFull = true;
            }
            else if (queue.IsFull)
            {
                // send an update now that we have reduced the number of queued messages
                SendInternalQCmd(ipcHdr.ipcParams.did, queue.Size, false);
                queue.IsFull = false;
            }
            if (!queue.Push(new RobIPCOutParams
            {
                Params = ipcHdr.ipcParams,
                Data = pdata
            }))
            {
                // Clients should never send misbehaving packets (i.e. too many messages)
                throw new RobApiException(RobHResult.SYS_CTRL_E_QUEUEFULL, "Queue is full", null);
            }
        }

        /// <summary>
        /// Every IPC command goes through here: the send runs on the thread pool so the caller is
        /// not blocked, and the completion action maps the result onto the returned task. With
        /// ignoreErrors set, timeouts, failure statuses and exceptions leave the task uncompleted;
        /// SendInternalQCmd is the only caller that sets it, and it does not keep the task.
        /// </summary>
        private Task<T> SendCommand<T>(RobEventParams rep, 
            string cmd, string prop, string propArg, Func<string, int, T> unpacker,
            int proxyId = 0, bool ignoreErrors = false)
        {
            // The URL is the controller's system id between slashes, e.g. "/abc/" for system id
            // "abc".
            var url = $"/{((RobControllerConnection)_conn).ControllerInfo.SystemId}/";
            var tcs = new TaskCompletionSource<T>();
            Action<RobApiResult> completeAction = (res) =>
            {
                if (res.Timeout)
                {
                    if (!ignoreErrors)
                    {
                        tcs.TrySetException(new TimeoutException());
                    }
                }
                else
                {
                    if (res.Status < 0)
                    {
                        if (!ignoreErrors)
                        {
                            tcs.TrySetException(new RobApiException((RobHResult)res.Status, res.Data));
                        }
                    }
                    else if (unpacker != null)
                    {
                        try
                        {
                            // The unpacker gets the raw reply data and the proxyId written through
                            // the ref argument; a parse exception faults the task unless errors
                            // are ignored, and with no unpacker the task gets default(T).
                            tcs.SetResult(unpacker(res.Data, proxyId));
                        }
                        catch (Exception e)
                        {
                            if (!ignoreErrors)
                            {
                                tcs.TrySetException(e);
                            }
                        }
                    }
                    else
                    {
                        tcs.SetResult(default(T));
                    }
                }
            };

            Task.Run(() =>
            {
                try
                {
                    _commServer.SendIPCCommand(_conn.Uid, ref rep, completeAction,
                        cmd, url, prop, propArg, ref proxyId);
                }
                catch (Exception e)
                {
                    if (!ignoreErrors)
                    {
                        tcs.TrySetException(e);
                    }
                }
            });
            return tcs.Task;
        }

        /// <summary>
        /// Parses SlotId and ProxySlotId from a property string; the maps are left untouched when
        /// ProxySlotId is the unknown marker, for the reason given below.
        /// </summary>
        void UnpackDisconnect(string s)
        {
            var props = Unpack.UnpackProperties(s);
            var slotId = Int16.Parse(props["SlotId"]);
            var proxySlotId = Int32.Parse(props["ProxySlotId"]);
            if (proxySlotId != IPC_PROXY_ID_UNKOWN)
            {
                lock (_lock)
                {
                    // it is important NOT to release the proxy provided by the back-end
                    // for unknown slots as there can be an issue if two processes compete
                    // for that slot, e.g.
                    //  1-connect SLOTNAME
                    //  2-connect SLOTNAME
                    //  1-close
                    // The close would then release the proxy id positively acquired by client 2
                    // unuseable from then on.
                    _slotProxyMap.Remove(slotId);
                    _slotQueueMap.Remove(slotId);
                }
            }
        }

        readonly Dictionary<short, int> _slotProxyMap = new Dictionary<short, int>();
        readonly Dictionary<short, RobIPCQueue> _slotQueueMap = new Dictionary<short, RobIPCQueue>();
        private object _lock = new object();
        readonly IRobCommServer _commServer;
        readonly RobControllerConnectionRobApi1 _conn;
    }
}
