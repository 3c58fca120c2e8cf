/*
 * Discovers other RobView instances on the local network over UDP, tracks them, and watches how
 * many network adapters are up. Discovery owns a static MessageSource and MessageSink, which it
 * creates on a thread-pool thread once Start is called; replies and leave notices from them are
 * added to or removed from a shared MessageList. Message is the wire record: '^'-separated fields
 * whose Text holds "mode;path". MessageReceive runs a background UDP loop that splits incoming
 * ASCII into ";\r\n"-terminated frames and raises one event per parsed Message.
 * MessageSourceSinkBase gives sources and sinks their mode, path and a way to choose the local
 * address that best fits a sender.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Diagnostics;


namespace DRAVEVIO.Robotics.Paint.RobView.Discovery
{
    public class Discovery : IDisposable,PluginAPI.Discovery.IDiscovery
    {
        public bool SearchForOtherRobViewInstances
        {
            get { return m_bSearchForOtherRobViewInstances; }
            set { m_bSearchForOtherRobViewInstances = value; }
        }

        public int NetWorkCommunicationOK
        {
            get { return m_nNetWorkCommunicationOK; }
        }

        public bool AllNetWorkCommunicationDown
        {
            get { return (m_nNetWorkCommunicationOK == 0); }
        }

        public string SyncronizedIPAddress
        {
            get 
            {
                if (m_syncronizedMessage != null)
                {
                    return m_syncronizedMessage.SenderIPAddress;
                }
                else return "";
            }
        }

        public string SyncronizedIPAddressConfig
        {
            get { return m_strSyncronizedIPAddressConfig; }
            set { m_strSyncronizedIPAddressConfig = value; }
        }

        /// <summary>
        /// Returns a new list each time, so callers can iterate or change it without touching
        /// m_lstOtherRobViews; the items are the same Message objects.
        /// </summary>
        public List<PluginAPI.Discovery.IMessage> OtherRobViews
        {
            get 
            {
                List<PluginAPI.Discovery.IMessage> CopyOtherRobViews = new List<PluginAPI.Discovery.IMessage>();
                foreach (PluginAPI.Discovery.IMessage item in m_lstOtherRobViews)
                {
                    CopyOtherRobViews.Add(item);
                }
                return CopyOtherRobViews; 
            }
        }

        /// <summary>
        /// Static, so these are shared by every Discovery instance; a second instance's
        /// Internal_Init replaces them.
        /// </summary>
        private static MessageSource m_messageSource;
        private static MessageSink m_messageSink;
        private PluginAPI.Discovery.IMessage m_syncronizedMessage;
        
        /// <summary>
        /// Guards timerTick against overlapping runs when a check lasts longer than the timer
        /// period.
        /// </summary>
        private bool m_bRunning = false;
        /// <summary>
        /// Number of non-loopback adapters that are up, as counted by CheckNetWorkCommunication;
        /// zero means all communication is down.
        /// </summary>
        private int m_nNetWorkCommunicationOK;
        private Timer m_timer;
        /// <summary>
        /// Timer period in milliseconds for the adapter check.
        /// </summary>
        private int m_nCheckIntervall = 5000;

        public event PluginAPI.Discovery.NetWorkCommunicationChangeOccured OnNetWorkCommunicationChangeOccured;
        public event PluginAPI.Discovery.NewLogMessage OnNewLogMessage;
        public event PluginAPI.Discovery.InitializedFinished OnInitializedFinished;
        public event PluginAPI.Discovery.FileChanged OnFileChanged;

        private string m_strVersion = "";
        private int m_InPort = 6556;    //remote read
        private int m_OutPort = 6557;   // local read
        private bool m_bSearchForOtherRobViewInstances = true;
        private MessageList m_lstOtherRobViews = new MessageList();
        private string m_strSyncronizedPath = "";
        private string m_strSyncronizedIPAddressConfig = "";

        /// <summary>
        /// Takes the first adapter count here, so NetWorkCommunicationOK is valid before Start is
        /// called.
        /// </summary>
        public Discovery(string version)
        {
            m_strVersion = version;
            m_nNetWorkCommunicationOK = CheckNetWorkCommunication();
        }

        public void Start()
        {
            // Setup opens sockets and runs discovery, so it is queued off the caller's thread;
            // Start returns before discovery has finished.
            ThreadPool.QueueUserWorkItem(Internal_Init);
        }

        /// <summary>
        /// Recounts the active adapters and raises OnNetWorkCommunicationChangeOccured only when
        /// the count differs from the stored one. For example, going from two adapters up to one
        /// sets the field to 1 and fires once; later ticks that still count 1 stay silent.
        /// </summary>
        private void timerTick(object state)
        {
            if (m_bRunning == true)
            {
                return;
            }
            m_bRunning = true;
            int nNetWorkCommunicationOK = CheckNetWorkCommunication();
            if (nNetWorkCommunicationOK != NetWorkCommunicationOK)
            {
                m_nNetWorkCommunicationOK = nNetWorkCommunicationOK;
                if (OnNetWorkCommunicationChangeOccured != null)
                    OnNetWorkCommunicationChangeOccured(this);
            }
            m_bRunning = false;
        }

        /// <summary>
        /// Builds the sink and source, wires their reply events, runs one discovery pass, and then
        /// hooks the leave and file-change events. The sink listens on m_OutPort; the source is
        /// given both ports and the shared list.
        /// </summary>
        private void Internal_Init(Object obj)
        {
            try
            {
                m_messageSink = new MessageSink(m_strVersion, m_OutPort, "main", "");
                m_messageSource = new MessageSource(m_strVersion, m_InPort, m_OutPort, "main", "", m_lstOtherRobViews);

                m_messageSink.OnMessageReceived += new MessageSink.MessageReceived(OnMessageReceived);
                m_messageSource.OnMessageReceived += new MessageSource.MessageReceived(OnMessageReceived);
               
                
                DoDiscovery();


                // These handlers are attached only after DoDiscovery, so leave or file-change
                // messages that arrive during the first pass raise nothing.
                m_messageSink.OnLeavingNetWork += MessageSink_OnLeavingNetWork;
                m_messageSink.OnFileChanged += MessageSink_OnFileChanged;
            }
            catch (Exception error)
            {
                DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.Internal.LogMessage(PluginAPI.Severity.Error, "RobView", "Discovery() has thrown an exception {0}", error.Message);
            }
           

            // Created after the try block, so adapter checks start even when setup threw; due time
            // 0 runs the first check at once, then every m_nCheckIntervall ms.
            m_timer = new Timer(timerTick, null, 0, m_nCheckIntervall);

        }

        void MessageSink_OnFileChanged(Message message)
        {
            if (OnFileChanged != null)
            {
                OnFileChanged(message);
            }
        }

        /// <summary>
        /// Drops the leaving sender from the list by its IP address and logs the removal; a sender
        /// that is not in the list is ignored without a log.
        /// </summary>
        void MessageSink_OnLeavingNetWork(Message message)
        {
            if (m_lstOtherRobViews.Find(message.SenderIPAddress) != null)
            {
                m_lstOtherRobViews.Remove(message.SenderIPAddress);
                if (OnNewLogMessage != null)
                {
                    string strLogMessage = String.Format("Removed RobView Instance: Computer {0}, User {1}, version {2}", message.SenderIPAddress, message.SenderUser, message.SenderVersion);
                    OnNewLogMessage(strLogMessage);
                }
            }
           
        }

        /// <summary>
        /// Only InformationReply and WhoIsThereReply are stored; any other type is ignored. The
        /// entry that Find returns for the sender's IP is removed before the new message is added,
        /// so a repeated reply replaces the older one instead of adding a second.
        /// </summary>
        private void OnMessageReceived(Message message)
        {

            if (message.Type == PluginAPI.Discovery.MessageType.InformationReply || message.Type == PluginAPI.Discovery.MessageType.WhoIsThereReply)
            {
                if (message.Type == PluginAPI.Discovery.MessageType.InformationReply || message.Type == PluginAPI.Discovery.MessageType.WhoIsThereReply)
                {
                    if (OnNewLogMessage != null)
                    {
                        string strLogMessage = String.Format("Detected RobView Instance: Computer {0}, User {1}, version {2}", message.SenderIPAddress, message.SenderUser, message.SenderVersion);
                        OnNewLogMessage(strLogMessage);
                    }
                }
                //remove old object
                Message tMessage = m_lstOtherRobViews.Find(message.SenderIPAddress);
                if (tMessage != null)
                {
                    m_lstOtherRobViews.Remove(tMessage);
                }
                m_lstOtherRobViews.Add(message);
            } 
        }

        public bool SetSyncronizedInformation(PluginAPI.Discovery.IMessage messageSyncronized)
        {
            bool retVal = false;
            if (messageSyncronized != null)
            {
                messageSyncronized.GetPath(ref m_strSyncronizedPath);
                m_strSyncronizedPath = @"\\" + messageSyncronized.SenderIPAddress + @"\" + m_strSyncronizedPath;
               
                // The cast requires the argument to be this assembly's Message type; any other
                // IMessage implementation throws here.
                m_syncronizedMessage = (Message)messageSyncronized;

                SyncronizedIPAddressConfig = messageSyncronized.SenderIPAddress;
                
                retVal = true;
            }
            return retVal;
        }

        /// <summary>
        /// Depends on m_messageSource, so it can only run once Internal_Init has created it. It
        /// broadcasts a who-is-there query, merges the replies into the list, and adopts a
        /// configured synchronization address if none is set yet. It returns the number of entries
        /// FindMains reports.
        /// </summary>
        public int DoDiscovery()
        {
            Message MainMessage = null;

            //Collect all RobView instances
            MessageList lstMessageList = m_messageSource.DoWhoIsThereMessage();
            // and add them to the list of other RobViews
            m_lstOtherRobViews.AddMessages(PluginAPI.Discovery.MessageType.WhoIsThereReply, lstMessageList);

            // An empty configured address skips matching, and once a synchronized message exists,
            // later passes never replace it.
            if (SyncronizedIPAddressConfig.Length > 0 && m_syncronizedMessage == null)
            {
                foreach(Message message in m_lstOtherRobViews)
                {
                    if (message.SenderIPAddress.CompareTo(SyncronizedIPAddressConfig) == 0)
                    {
                        SetSyncronizedInformation(message);
                        MainMessage = message;
                        break;
                    }
                }
            }

            // Fires only when this pass found and adopted the configured instance; otherwise no
            // initialization event is raised.
            if (OnInitializedFinished != null && MainMessage != null)
            {
                OnInitializedFinished(MainMessage);
            }

            return m_lstOtherRobViews.FindMains().Count;
        }

        /// <summary>
        /// Counts every adapter that is not loopback and reports OperationalStatus.Up. For example,
        /// Ethernet up, Wi-Fi down plus loopback gives 1.
        /// </summary>
        private int CheckNetWorkCommunication()
        {
            int nRetVal = 0;

            //NetworkInterface the list network communication adapter on the computer and their state
            foreach (System.Net.NetworkInformation.NetworkInterface adapter in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
            {
                if (adapter.NetworkInterfaceType != System.Net.NetworkInformation.NetworkInterfaceType.Loopback)
                {
                    //check the state
                    if (adapter.OperationalStatus == System.Net.NetworkInformation.OperationalStatus.Up)
                    {
                         nRetVal ++;
                    }
                }
            }
            return nRetVal;
        }

        /// <summary>
        /// The timer is disposed first so no check runs during teardown. The source sends its
        /// leaving message before it is disposed, so other instances can remove this one while the
        /// socket still exists.
        /// </summary>
        public void Dispose()
        {
            if (m_timer != null)
            {
                m_timer.Dispose();
            }

            if (m_messageSource != null)
            {
                m_messageSource.DoLeavingNetWorkMessage();
                m_messageSource.Dispose();
            }

            if (m_messageSink != null)
            {
                m_messageSink.Dispose();
            }
        }
    }

    /// <summary>
    /// A single discovery record. Its string form is Type^User^Version^InPort^Text^Time, and
    /// AnalyzeMessage reads the same layout back.
    /// </summary>
    public class Message : PluginAPI.Discovery.IMessage
    {
        public PluginAPI.Discovery.MessageType Type
        {
            get { return m_Type; }
            set { m_Type = value; }
        }

        /// <summary>
        /// Set by the receiver from the UDP endpoint after parsing, not taken from the text.
        /// </summary>
        public string SenderIPAddress
        {
            get { return m_strSenderIPAddress; }
            set { m_strSenderIPAddress = value; }
        }

        public string SenderUser
        {
            get { return m_strSenderUser; }
        }

        public string SenderVersion
        {
            get { return m_strSenderVersion; }
        }

        public int SenderInPort
        {
            get { return m_nSenderInPort; }
            set { m_nSenderInPort = value ; }
        }

        public string Text
        {
            get { return m_strText; }
            set { m_strText = value; }
        }

        public DateTime TimeStamp
        {
            get { return m_dtTimeStamp; }
        }

        private PluginAPI.Discovery.MessageType m_Type = PluginAPI.Discovery.MessageType.Unknown;
        private string m_strSenderIPAddress = "";
        private string m_strSenderUser = "";
        private string m_strSenderVersion = "";
        private int m_nSenderInPort = -1;
        private string m_strText = "";
        private DateTime m_dtTimeStamp = DateTime.MinValue;

        internal Message(PluginAPI.Discovery.MessageType messageType, string strSenderUser, string strSenderVersion, int senderInPort, string message, DateTime dtTimeStamp)
        {
            m_Type = messageType;
            m_strSenderUser = strSenderUser;
            m_strSenderVersion = strSenderVersion;
            m_nSenderInPort = senderInPort;
            m_strText = message;
            m_dtTimeStamp = dtTimeStamp;
        }

        /// <summary>
        /// Splits Text on ';' into mode and path, for example "main;C:\Data" gives mode "main" and
        /// path "C:\Data". It only works for WhoIsThereReply and needs at least two parts;
        /// otherwise the ref arguments are left as they were and it returns false.
        /// </summary>
        public bool DecodeWhoIsThereReply(ref string mode, ref string path)
        {
            bool retVal = false;
            if (Type == PluginAPI.Discovery.MessageType.WhoIsThereReply)
            {
                string[] lstresult = Text.Split(new char[1] { ';' });
                if (lstresult.Length >= 2)
                {
                    mode = lstresult[0];
                    path = lstresult[1];
                    retVal = true;
                }
            }
            return retVal;
        }

        /// <summary>
        /// True when the first ';' field of a reply's Text is "main" in any letter case, for
        /// example "Main;X". It needs at least two fields, so Text "main" alone gives false.
        /// </summary>
        public bool IsMain()
        {
            bool retVal = false;

            if (Type == PluginAPI.Discovery.MessageType.InformationReply || Type == PluginAPI.Discovery.MessageType.WhoIsThereReply)
            {
                string[] lstresult = Text.Split(new char[1] { ';' });
                if (lstresult.Length >= 2)
                {
                    retVal = (lstresult[0].ToLower().CompareTo("main") == 0);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Like DecodeWhoIsThereReply, but it also accepts InformationReply and returns only the
        /// second field.
        /// </summary>
        public bool GetPath(ref string path)
        {
            bool retVal = false;
            if (Type == PluginAPI.Discovery.MessageType.InformationReply || Type == PluginAPI.Discovery.MessageType.WhoIsThereReply)
            {
                string[] lstresult = Text.Split(new char[1] { ';' });
                if (lstresult.Length >= 2)
                {
                    path = lstresult[1];
                    retVal = true;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Parses one frame with the '^' separator. It returns null when there are fewer than six
        /// fields or the port field is not an integer. A type name it does not recognize leaves the
        /// type as Unknown.
        /// </summary>
        public static Message AnalyzeMessage(string text)
        {
            Message retVal = null;

            PluginAPI.Discovery.MessageType messageType = PluginAPI.Discovery.MessageType.Unknown;
            string strSenderUser = "";
            string strSenderVersion = "";
            int nSenderInPort = -1;
            string message = "";
            DateTime dtTimeStamp = DateTime.MinValue;

            string[] lstresult = text.Split(new char[1] { '^' });
            if (lstresult.Length < 6)
            {
                return retVal;
            }

            string helpStr = lstresult[0];

            if (helpStr == PluginAPI.Discovery.MessageType.InformationReply.ToString())
            {
                messageType = PluginAPI.Discovery.MessageType.InformationReply;
            }
            else if (helpStr == PluginAPI.Discovery.MessageType.WhoIsThereReply.ToString())
            {
                messageType = PluginAPI.Discovery.MessageType.WhoIsThereReply;
            }
            else if (helpStr == PluginAPI.Discovery.MessageType.InformationRequest.ToString())
            {
                messageType = PluginAPI.Discovery.MessageType.InformationRequest;
            }
            else if (helpStr == PluginAPI.Discovery.MessageType.WhoIsThere.ToString())
            {
                messageType = PluginAPI.Discovery.MessageType.WhoIsThere;
            }
            else if (helpStr == PluginAPI.Discovery.MessageType.Unknown.ToString())
            {
                messageType = PluginAPI.Discovery.MessageType.Unknown;
            }

            strSenderUser = lstresult[1];
            strSenderVersion = lstresult[2];
            // TryParse fails on text such as "abc" or an empty field, which rejects the whole
            // frame.
            if (!Int32.TryParse(lstresult[3], out nSenderInPort))
            {
                return retVal;
            }
            message = lstresult[4];
            // A timestamp that cannot be parsed keeps DateTime.MinValue instead of rejecting the
            // message.
            try
            {
                if (lstresult.Length > 5)
                {
                    dtTimeStamp = DateTime.Parse(lstresult[5]);
                }
                else
                {
                    dtTimeStamp = DateTime.MinValue;
                }
            }
            catch (Exception)
            { }


            retVal = new Message(messageType, strSenderUser, strSenderVersion, nSenderInPort, message, dtTimeStamp);
            return retVal;
        }

        public override string ToString()
        {
            string retVal = "";
            // Only the time of day is written for the timestamp, so parsing it back gives a time
            // without the original date.
            retVal = m_Type.ToString() + "^" + m_strSenderUser + "^" + m_strSenderVersion + "^" + Convert.ToString(m_nSenderInPort) +
                            "^" + m_strText + "^" + m_dtTimeStamp.ToLongTimeString();
            return retVal;
        }
    }

    /// <summary>
    /// Owns one background UDP listener thread for a port and raises OnReceiveMessage on that
    /// thread for each complete frame.
    /// </summary>
    internal class MessageReceive : IDisposable
    {
        public delegate void ReceiveMessage(Message msg);
        public event ReceiveMessage OnReceiveMessage;

        private int m_Port;
        private Thread m_Thread;
        private bool m_bDoJob;
        private ASCIIEncoding m_EndocerAscii;
        /// <summary>
        /// Holds received text that does not yet end with the ";\r\n" terminator, kept for the next
        /// datagram.
        /// </summary>
        private string m_strData;


        internal MessageReceive(int port)
        {
            m_Port = port;
            m_EndocerAscii = new System.Text.ASCIIEncoding();
            m_strData = "";
            m_bDoJob = true;

            m_Thread = new Thread(DoJob);
            // A background thread does not keep the process alive at exit, and lowest priority
            // keeps polling from competing with other work.
            m_Thread.Priority = ThreadPriority.Lowest;
            m_Thread.IsBackground = true;
            m_Thread.Name = "Discovery.MessageReceive";
            m_Thread.Start();

        }

        /// <summary>
        /// Binds the port, then polls: it reads a datagram when one is available and sleeps one
        /// second otherwise. If binding fails, udpClient stays null and the loop only sleeps until
        /// Dispose.
        /// </summary>
        private void DoJob()
        {
            byte[] Data = null;
            System.Net.IPEndPoint endPoint = null;
            System.Net.Sockets.UdpClient udpClient = null;

            try
            {
                endPoint = new System.Net.IPEndPoint(System.Net.IPAddress.Any, m_Port);
                udpClient = new UdpClient(m_Port);
                // A 2000 ms receive timeout limits how long a Receive call can block.
                udpClient.Client.SetSocketOption(SocketOptionLevel.Socket,SocketOptionName.ReceiveTimeout,2000);
            }
            catch(Exception ex)
            {
                DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.Internal.LogMessage(PluginAPI.Severity.Error, "RobView", "Discovery.MessageReceieve.DoJob() - SetSocketOption - Port = {0} Ex: {1}", m_Port, ex.Message);
                if (Debugger.IsAttached == true)
                {
                    Debugger.Break();
                }
            }

            try
            {
                while (m_bDoJob)
                {
                    try
                    {
                        Data = null;

                        if (udpClient != null && udpClient.Available > 0)
                        {
                            Data = udpClient.Receive(ref endPoint);
                        }
                    }
                    catch (ThreadAbortException ex)
                    {
                        DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.Internal.LogMessage(PluginAPI.Severity.Error, "RobView", "Discovery.MessageReceieve.DoJob() - Receive - {0}", ex.Message);
                        // Rethrown so the outer handler logs it and the finally block closes the
                        // socket when Dispose aborts the thread.
                        throw ex;
                    }
                    catch (Exception ex)
                    {
                        DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.Internal.LogMessage(PluginAPI.Severity.Error, "RobView", "Discovery.MessageReceieve.DoJob() - Receive - {0}", ex.Message);
                    }

                    if (Data != null && Data.Length > 0)
                    {
                        Received(ref Data, ref endPoint);
                    }
                    else
                    {
                        Thread.Sleep(1000);
                    }
                }
            }
            catch (Exception ex)
            {
                DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.Internal.LogMessage(PluginAPI.Severity.Error, "RobView", "Discovery.MessageReceieve.DoJob() - while - {0}", ex.Message);
            }
            finally
            {
                if (udpClient != null)
                {
                    udpClient.Close();
                }
                udpClient = null;
                endPoint = null;
            }

        }

        /// <summary>
        /// Appends the datagram as ASCII and handles every complete ";\r\n" frame in the buffer.
        /// For example, "A;\r\nB" handles "A" and keeps "B" until more data arrives. A frame that
        /// does not parse is still removed from the buffer.
        /// </summary>
        internal void Received(ref byte[] data, ref IPEndPoint endPoint)
        {
            m_strData += m_EndocerAscii.GetString(data, 0, data.Length);
            try
            {
                int index;
                while ((index = m_strData.IndexOf(";\r\n")) != -1)
                {
                    Message message = Message.AnalyzeMessage(m_strData.Substring(0, index));
                    if (message != null)
                    {
                        // Every message takes the datagram's source address as its sender IP.
                        message.SenderIPAddress = endPoint.Address.ToString();
                        try
                        {
                            if (OnReceiveMessage != null)
                            {
                                // A handler exception is caught per message, so one failing
                                // subscriber does not stop the remaining frames from being
                                // handled.
                                OnReceiveMessage(message);
                            }
                        }
                        catch (Exception e)
                        {
                            DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.Internal.LogMessage(PluginAPI.Severity.Error, "RobView", "Discovery.MessageReceieve.Received() - OnReceiveMessage - {0}", e.Message);
                        }
                    }
                    m_strData = m_strData.Substring(index + ";\r\n".Length);
                }
            }
            catch (Exception ex)
            {
                DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.Internal.LogMessage(PluginAPI.Severity.Error, "RobView", "Discovery.MessageReceieve.Received() - while - {0}", ex.Message);
            }
        }


        /// <summary>
        /// Clears the loop flag and aborts the thread; the socket is closed in DoJob's finally
        /// block.
        /// </summary>
        public void Dispose()
        {
            m_bDoJob = false;
            if (m_Thread != null)
            {
                m_Thread.Abort();
                m_Thread = null;
            }
        }
    }

    /// <summary>
    /// Common state for message sources and sinks: operating mode, shared path, creation time and
    /// the user and version they send.
    /// </summary>
    public abstract class MessageSourceSinkBase : IDisposable
    {
        public string Mode
        {
            get { return m_strMode; }
            set { m_strMode = value; }
        }

        public string Path
        {
            get { return m_strPath; }
            set { m_strPath = value; }
        }

        public DateTime Created
        {
            get { return m_dtCreated; }
        }

        protected string m_strIPAddress = "";
        protected string m_strSenderUser = "";
        protected string m_strSenderVersion = "";
        protected string m_strMode = "";
        protected string m_strPath = "";
        /// <summary>
        /// Set once, when the object is constructed.
        /// </summary>
        private DateTime m_dtCreated = DateTime.Now;

        /// <summary>
        /// When the host has several addresses and a sender is given, it returns the local address
        /// whose combined value XORs smallest with the sender's. Each address's first four bytes
        /// are folded with weights of 255 into one number. Identical addresses give 0 and always
        /// win. Otherwise it returns the host's first address.
        /// </summary>
        protected string FindThisIPAddress(string senderIPAddress)
        {
            string sThisIPAdress ="";
            int nBestMatch = -1;
            UInt64 numMatchBit = UInt64.MaxValue;

            System.Net.IPAddress[] IPAddressList = System.Net.Dns.GetHostAddresses(System.Net.Dns.GetHostName());
            if (IPAddressList.Length > 1 && senderIPAddress != null && senderIPAddress.Length > 0)
            {
                byte[] senderIP = IPAddress.Parse(senderIPAddress).GetAddressBytes();
                UInt64 senderAddress = ((UInt64)(senderIP[0])) * 255 * 255 * 255;
                senderAddress += ((UInt64)(senderIP[1])) * 255 * 255;
                senderAddress += ((UInt64)(senderIP[2])) * 255;
                senderAddress += ((UInt64)(senderIP[3]));

                for (int i = 0; i < IPAddressList.Length; i++)
                {
                    byte[] thisIP = IPAddressList[i].GetAddressBytes();
                    UInt64 myAddress = ((UInt64)(thisIP[0])) * 255 * 255 * 255;
                    myAddress += ((UInt64)(thisIP[1])) * 255 * 255;
                    myAddress += ((UInt64)(thisIP[2])) * 255;
                    myAddress += ((UInt64)(thisIP[3]));

                    UInt64 matchBit = (senderAddress ^ myAddress);
                    // The MaxValue check makes the first candidate always accepted as the starting
                    // best match.
                    if (matchBit < numMatchBit || numMatchBit == UInt64.MaxValue)
                    {
                        numMatchBit = matchBit;
                        nBestMatch = i;
                    }
                }
                sThisIPAdress = IPAddressList[nBestMatch].ToString();
            }
            else
            {
                sThisIPAdress = IPAddressList[0].ToString();
            }
            return sThisIPAdress;
        }

        public abstract void Dispose();

    }
}
