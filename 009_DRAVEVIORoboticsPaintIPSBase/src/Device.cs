/*
 * Wraps one named device of an IPS and reads all of its state by sending text commands through
 * m_IPS.UserCommandClient and parsing the replies. Path, signals, parameters, calibrations, curve
 * and parent/child links are fetched on first access and cached in fields; a lookup that gets a
 * null reply leaves its cache unset, so the next access retries. Live values come from polling:
 * subscribing signals, parameters, ProblemChanged handlers, calibrations or the curve registers
 * PollItems, PollCalibrations or PollCurves as poll handlers, and the last unsubscribe removes
 * them. Each signal or parameter poll asks for every due value in one command, selected by a
 * bitmask of indices. Alarm state is pushed in through UpdateAlarm and clears itself 5 seconds
 * after the last non-clear update.
 */
using DRAVEVIO.Robotics.Paint.IPS.CommandClient;
using System;
using System.Collections.Generic;
using DRAVEVIO.Robotics.Paint.Logging;
using System.Threading;
namespace DRAVEVIO.Robotics.Paint.IPS.Base
{
    public class Device
    {
        /// <summary>
        /// Becomes true only after a calibration query whose result is not Offline, so an offline
        /// device is queried again on the next access to Calibrations.
        /// </summary>
        private bool m_bCalibrationsInitiated;
        private IPS m_IPS;
        private readonly int mMacId;
        private string m_Path;
        private string m_Name;
        /// <summary>
        /// Stays empty until BuildSignalsAndParams runs; Signals and Parameters take a combined
        /// count of zero as the sign that the device has not been queried yet.
        /// </summary>
        private KeyList<Signal> m_Signals;
        private KeyList<Parameter> m_Parameters;
        private Curve m_Curve;
        private KeyList<Calibration> m_Calibrations;
        private Device m_Parent;
        /// <summary>
        /// Null means the parent/child query has not succeeded yet; Parent and Children build it on
        /// demand and retry while it stays null.
        /// </summary>
        private KeyList<ChildConnection> m_Children;
        private List<Curve> m_SubscriberCurveList;
        private List<Calibration> m_SubscriberCalibrationList;
        #region private fields
        /// <summary>
        /// Starts as Offline; UpdateProblem raises ProblemChanged only when a newly parsed code
        /// differs from this value.
        /// </summary>
        private ProblemCode m_problem = ProblemCode.Offline;
        private event ChangedEventHandler<Device> m_ProblemChanged;
        private event ChangedEventHandler<Device> m_AlarmChanged;
        private string mAlarmDescription;
        private Log.Severity mAlarmState;
        /// <summary>
        /// One-shot timer that clears the alarm; it is re-armed by each non-clear UpdateAlarm and
        /// reset to null when it fires.
        /// </summary>
        private System.Threading.Timer mAlarmTimer;
        /// <summary>
        /// While either subscriber list is non-empty or a ProblemChanged handler exists,
        /// Subscribed() is true and PollItems stays registered.
        /// </summary>
        private List<Signal> m_SubscriberSignalList;
        private List<Parameter> m_SubscriberParameterList;
        #endregion
        public IPS IPS
        {
            get { return m_IPS; }
        }
        #region ctor
        /// <summary>
        /// Only stores the identity; every collection starts empty and is filled lazily by the
        /// properties below.
        /// </summary>
        internal Device(IPS ips, string name, int signals, int parameters, int mac_id)
        {
            m_Name = name;
            mMacId = mac_id;
            m_IPS = ips;
            m_Signals = new KeyList<Signal>();
            m_Parameters = new KeyList<Parameter>();
            m_Calibrations = new KeyList<Calibration>();
            m_SubscriberParameterList = new List<Parameter>();
            m_SubscriberSignalList = new List<Signal>();
            m_SubscriberCalibrationList = new List<Calibration>();
            m_SubscriberCurveList = new List<Curve>();
            m_bCalibrationsInitiated = false;
        }
        #endregion

        #region basic properties
        /// <summary>
        /// Returns the name of the device
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return this.Name;
        }
        /// <summary>
        /// This is a unique id of the device, across all Devices/IPSs/Cells in the
        /// system (across all cells)
        /// The upper 6 bits are the Computer_ID, and the remaining 26 bits are the
        /// local Mac ID on that computer.
        /// This can be used to serialize devices
        /// </summary>
        public int MacId
        {
            get { return this.mMacId; }
        }
        /// <summary>
        /// Returns the name of the device used by IPS
        /// </summary>
        public string Name
        {
            get { return this.m_Name; }
        }
        /// <summary>
        /// Gets a text describing the problem of the device
        /// </summary>
        public string ProblemText
        {
            get
            {
                // Not cached: each read sends a new "why" command, and a null or empty reply is
                // reported as "Communication failure".
                string problem = m_IPS.UserCommandClient.ExecuteCommand("ips " + m_Name + " why");
                if (string.IsNullOrEmpty(problem))
                {
                    problem = "Communication failure";
                }
                return problem;
            }
        }
        /// <summary>
        /// Maps the first line of the "why" reply to a ProblemCode by keyword, then raises
        /// ProblemChanged if the code changed. A null reply, or a line matching no keyword, yields
        /// Offline.
        /// </summary>
        private void UpdateProblem()
        {
            ProblemCode problem = ProblemCode.Offline;
            string txt = m_IPS.UserCommandClient.ExecuteCommand("ips " + m_Name + " why");
            if (txt != null)
            {
                // Keeps only the text before the first newline; a newline at position 0 leaves the
                // whole reply in place, because the check is i > 0.
                int i = txt.IndexOf('\n');
                if (i > 0)
                {
                    txt = txt.Substring(0, i);
                }
                // Keywords are tested in this order and the first hit wins, so a line holding both
                // "locked" and "alarm" gives Locked. Each test needs the keyword after position 0;
                // for example, "dev1: no problem" gives NoProblem.
                if (txt.IndexOf("locked") > 0)
                {
                    problem = ProblemCode.Locked;
                }
                else if (txt.IndexOf("no problem") > 0)
                {
                    problem = ProblemCode.NoProblem;
                }
                else if (txt.IndexOf("not connected") > 0)
                {
                    problem = ProblemCode.Disconnected;
                }
                else if (txt.IndexOf("disabled") > 0)
                {
                    problem = ProblemCode.Disabled;
                }
                else if (txt.IndexOf("unable") > 0)
                {
                    problem = ProblemCode.StoppedByChild;
                }
                else if (txt.IndexOf("alarm") > 0)
                {
                    problem = ProblemCode.StoppedByAlarm;
                }
            }
            // Raising the event only on change keeps each poll from notifying subscribers when
            // nothing changed.
            if (problem != m_problem)
            {
                m_problem = problem;
                if (m_ProblemChanged != null)
                {
                    m_ProblemChanged(this);
                }
            }
        }
        /// <summary>
        /// Gets a number identifying the problem of the Device
        /// </summary>
        public ProblemCode Problem
        {
            get
            {
                // With handlers attached, PollItems keeps m_problem current, so the getter returns
                // the cached code; without handlers, every read sends a "why" command.
                if (m_ProblemChanged == null)
                {
                    UpdateProblem();
                }
                return m_problem;
            }
        }
        /// <summary>
        /// The path is a number of Device-names separated with slashes '/',
        /// identifying the Device in ips-tree on the application-control-pc
        /// </summary>
        public string Path
        {
            get
            {
                // Cached once the reply is non-null; a null reply leaves m_Path null, so the next
                // read queries again.
                if (m_Path == null)
                {
                    string path = m_IPS.UserCommandClient.ExecuteCommand("ips ic 20 " + m_Name);
                    m_Path = path;
                }
                return m_Path;
            }
        }
        /// <summary>
        /// The signal named "Enable", or null if it does not exist
        /// </summary>
        /// 
        public Signal Enable
        {
            get
            {
                // Index 0 counts only when that signal is really named "Enable"; any other name
                // there gives null.
                return get_by_index(0, "Enable");
            }
        }
        /// <summary>
        /// The signal named "Connect", or null if it does not exist
        /// </summary>
        public Signal Connect
        {
            get
            {
                return get_by_index(1, "Connect");
            }
        }
        /// <summary>
        /// The signal with index 2, or null if index 2 does not exist
        /// </summary>
        public Signal Value
        {
            get
            {
                return get_by_index(2);
            }
        }
        private Signal get_by_index(int index, string name)
        {
            // Falls back to null when the signal at the index has a different name, so a device
            // with a different layout does not expose the wrong signal.
            Signal s = get_by_index(index);
            if (s != null && s.Name != name)
            {
                s = null;
            }
            return s;
        }
        
        /// <summary>
        /// Linear scan that stops at the first larger Index; this relies on Signals being in
        /// ascending Index order, the order in which BuildSignalsAndParams adds them.
        /// </summary>
        private Signal get_by_index(int index)
        {
            foreach (Signal s in this.Signals)
            {
                if (s.Index == index)
                    return s;
                if (s.Index > index)
                    break;
            }
            return null;
        }
        #endregion
        /// <summary>
        /// Gets a list of signals. Its index is the signal.Index.
        /// Please note, that this list may not be equivalent to the (used)
        /// Signal.Index values on the device.
        /// </summary>
        public KeyList<Signal> Signals
        {
            get
            {
                // A device that reports no signals and no parameters at all is queried again on
                // every access, because the combined count stays zero.
                if (m_Signals.Count + m_Parameters.Count == 0)
                {
                    this.BuildSignalsAndParams();
                }
                // Callers get a new KeyList built from the cached list rather than the field
                // itself.
                return new KeyList<Signal>(m_Signals);
            }
        }
        /// <summary>
        /// Gets a list of parameters, which is a subset of the signal-list
        /// that was found when querying the device.
        /// </summary>
        public KeyList<Parameter> Parameters
        {
            get
            {
                if (m_Signals.Count + m_Parameters.Count == 0)
                {
                    this.BuildSignalsAndParams();
                }
                return new KeyList<Parameter>(m_Parameters);
            }
        }
        /// <summary>
        /// Returns the parameter with a given name, or null if no match
        /// </summary>
        /// <param name="name">Name to search for, case-insensitive</param>
        /// <returns>Parameter or null</returns>
        public Parameter FindParameterByName(string name)
        {
            foreach (Parameter p in Parameters)
            {
                // The match ignores case through ToLower on both sides; if there is any parameter,
                // a null name throws NullReferenceException.
                if (name.ToLower() == p.Name.ToLower()) return p;
            }
            return null;
        }

        #region details about device
        /// <summary>
        /// Trim also removes a trailing '\r'. Replace collapses each double space only once, so "a
        /// b" (three spaces) becomes "a  b" and Split() then returns three fields, the middle one
        /// empty.
        /// </summary>
        private string[] mySplit(string line)
        {
            line = line.Trim();
            line = line.Replace("  ", " ");
            return line.Split();
        }
        /// <summary>
        /// Queries the device for its signals and parameters.
        /// </summary>
        private void BuildSignalsAndParams()
        {
            string sig_info;
            // Each reply line is either a signal (name, unit) or a parameter (name, unit, default,
            // min, max); the field count tells them apart. A name of "-" marks an unused slot.
            sig_info = m_IPS.UserCommandClient.ExecuteCommand("ips ic 1 " + m_Name);
            if (sig_info != null)
            {
                int sig_index = 0;
                int par_index = 0;
                foreach (string sig_line in sig_info.Split(new char[] { '\n' }))
                {
                    // A non-numeric unit field makes Int32.Parse throw, and nothing in this method
                    // catches it.
                    string[] fields = mySplit(sig_line);
                    // For example, the lines "Enable 0", "- 0" and "Value 3" give Enable at index
                    // 0 and Value at index 2; no signal is created for index 1.
                    if(fields.Length == 2)
                    {
                        //signal
                        if(fields[0] != "-")
                            m_Signals.Add(new Signal(this, fields[0], Int32.Parse(fields[1]), sig_index));
                        // The index advances even for "-" slots, so Index stays equal to the
                        // device's own position, which the bitmask queries in SignalValues and
                        // ParameterValues use.
                        ++sig_index;
                        continue;
                    }
                    if(fields.Length == 5)
                    {
                        // parameter
                        int unit     = Int32.Parse(fields[1]);
                        // The default, min and max are decoded with the parameter's unit code
                        // before the name is checked, so even a "-" slot must hold parseable
                        // values.
                        object dflt  = UnitTranslater.FromCodedString(unit, fields[2]);
                        object min   = UnitTranslater.FromCodedString(unit, fields[3]);
                        object max   = UnitTranslater.FromCodedString(unit, fields[4]);

                        if(fields[0] != "-")
                        {
                            m_Parameters.Add(new DeviceParameter(this, fields[0], unit, dflt, min, max, par_index));
                        }
                        ++par_index;
                        continue;
                    }
                    // syntax error, ignore them...
               }
            }
        }
        #endregion

        #region curves
        /// <summary>
        /// Gets a curve owned by this device
        /// </summary>
        public Curve Curve
        {
            get
            {
                if (m_Curve == null)
                {
                    // The curve is bound to the signal named "CurveNo"; if that lookup gives null,
                    // no curve is built and the next access tries again.
                    Signal CurveNo = Signals["CurveNo"];
                    if (CurveNo != null)
                    {
                        m_Curve = new Curve(this, CurveNo);
                    }
                }
                return m_Curve;
            }
        }
        #endregion
        #region calibrations
        /// <summary>
        /// Gets the calibrations owned by this Device
        /// </summary>
        public KeyList<Calibration> Calibrations
        {
            get
            {
                // The lock serializes the first-time query, so concurrent callers cannot add the
                // same calibrations twice.
                lock (m_Calibrations)
                {
                    if (!m_bCalibrationsInitiated)
                    {
                        string txt;
                        UserCommandClient.CmdResult iterated = m_IPS.UserCommandClient.ExecuteCommand("ips " + Name + " cal ic 0", out txt);
                        // Any result other than Offline marks the list as built, even when txt is
                        // null or no line parses, so such a device is not queried again.
                        if (iterated != UserCommandClient.CmdResult.Offline)
                        {
                            m_bCalibrationsInitiated = true;
                            if (txt != null)
                                foreach (string line in txt.Split(new char[] { '\n' }))
                                {
                                    // Only lines of the form "name:value" with exactly one colon
                                    // become Calibration objects; lines with no colon or with more
                                    // than one are dropped.
                                    string[] name_value = line.Split(new char[] { ':' });
                                    if (name_value.Length == 2)
                                        m_Calibrations.Add(new Calibration(this, name_value[0], name_value[1]));
                                }
                        }
                    }
                    return new KeyList<Calibration>(m_Calibrations);
                }
            }
        }
        #endregion

        #region parent/child
        /// <summary>
        /// Gets the parent of this device, or null if this is a root
        /// </summary>
        public Device Parent
        {
            get
            {
                // Parent shares the "m_Children == null" marker with Children, so a failed query
                // leaves m_Parent null and is retried later.
                if (m_Children == null)
                {
                    this.BuildParentChildRelationship();
                }
                return m_Parent;
            }
        }
        private void BuildParentChildRelationship()
        {
            // Reply lines with a single non-empty word name the parent, and if there are several
            // such lines the last one wins. Lines of two or more words give a connection name, a
            // child device name and an optional signal name.
            string parent_child = m_IPS.UserCommandClient.ExecuteCommand("ips ic 19 " + this.Name);

            if (null != parent_child)
            {
                m_Children = new KeyList<ChildConnection>();
                foreach (string info in parent_child.Split(new char[] { '\n' }))
                {
                    string[] words = info.Split(new char[] { ' ' });
                    
                    // An empty line splits to one empty word and is skipped by the length check.
                    if ((words.Length == 1) && (words[0].Length > 0))
                    {
                        string parentName = words[0];
                        m_Parent = m_IPS.Devices[parentName];
					
                        continue;
                    }
                    else if(words.Length > 1)
                    {
                        string childName = words[1];
                        // For example, "Output pump1 Value" links "Output" to pump1's "Value"
                        // signal, while "Output pump1" looks up an empty signal name and so links
                        // to the device itself.
                        string sigName   = (words.Length > 2) ? words[2] : string.Empty;
                        // Children whose names are not found in m_IPS.Devices get no connection.
                        Device child = m_IPS.Devices[childName];

                        if (null != child)
                        {
                            // Reading child.Signals makes the child run its own signal query if it
                            // has not run yet.
                            Signal childsig = child.Signals[sigName];
                            if (childsig != null)
                            {
                                ChildConnection childConnection = new ChildConnection(words[0], childsig);
                                m_Children.Add(childConnection);
                            }
                            else
                            {
                                ChildConnection childConnection = new ChildConnection(words[0], child);
                                m_Children.Add(childConnection);
                            }
                        }
                    }
                }

                #region Multi-part fix
                // For a device that has a "DeviceNo" signal, other devices whose name is this name
                // followed by an integer are added as extra "Output" connections to their Value
                // signal.
                if (this.Signals["DeviceNo"] != null)
                {
                    Device c = (Device)m_Children["Output"];
                    foreach (Device d in this.IPS.Devices)
                    {
                        // The existing "Output" child is converted to a Device through
                        // ChildConnection's implicit operator and excluded here, as is the device
                        // itself.
                        if (!ReferenceEquals(d, this) && !ReferenceEquals(d, c) && d.Name.StartsWith(this.Name))
                        {
                            // Replace removes every occurrence of this name, not just the prefix.
                            // For a device named "gun", "gun12" leaves "12" and is added, while
                            // "gunA" leaves "A", fails TryParse and is skipped.
                            string baseName = d.Name.Replace(this.Name, string.Empty);
                            int nr;
                            if (int.TryParse(baseName, out nr))
                            {
                                ChildConnection childConnection = new ChildConnection("Output", d.Value);
                                m_Children.Add(childConnection);
                            }
                        }

                    }
                }
                #endregion

                
            }
        }
        /// <summary>
        /// Returns a list of child connection.
        /// If the ParentChildConnection is lost, no members exist.
        /// </summary>
        public KeyList<ChildConnection> Children
        {
            get
            {
                if (m_Children == null)
                {
                    this.BuildParentChildRelationship();
                }
                // Returns null rather than an empty list when the parent/child query returned
                // nothing.
                if (m_Children == null)
                {
                    return null;
                }
                return new KeyList<ChildConnection>(m_Children);
            }
        }
        #endregion
        #region cyclic
        internal void SubscribeCurve(Curve curve)
        {
            // PollCurves is registered only when the first curve subscribes; a curve already in
            // the list is not added again.
            if (m_SubscriberCurveList.Count == 0)
            {
                m_IPS.UserCommandClient.AddPollHandler(PollCurves);
            }
            if (!m_SubscriberCurveList.Contains(curve))
            {
                m_SubscriberCurveList.Add(curve);
            }
        }
        /// <summary>
        /// The poll handler is removed once the list is empty, including when it was already empty
        /// before this call.
        /// </summary>
        internal void UnsubscribeCurve(Curve curve)
        {
            if (m_SubscriberCurveList.Contains(curve))
            {
                m_SubscriberCurveList.Remove(curve);
            }
            if (m_SubscriberCurveList.Count == 0)
            {
                m_IPS.UserCommandClient.RemovePollHandler(PollCurves);
            }
        }
        /// <summary>
        /// Same scheme as for curves: PollCalibrations is registered on the first subscriber and
        /// removed when the list becomes empty.
        /// </summary>
        internal void SubscribeCalibration(Calibration calibration)
        {
            if (m_SubscriberCalibrationList.Count == 0)
            {
                m_IPS.UserCommandClient.AddPollHandler(PollCalibrations);
            }
            if (!m_SubscriberCalibrationList.Contains(calibration))
            {
                m_SubscriberCalibrationList.Add(calibration);
            }
        }
        internal void UnsubscribeCalibration(Calibration calibration)
        {
            if (m_SubscriberCalibrationList.Contains(calibration))
            {
                m_SubscriberCalibrationList.Remove(calibration);
            }
            if (m_SubscriberCalibrationList.Count == 0)
            {
                m_IPS.UserCommandClient.RemovePollHandler(PollCalibrations);
            }
        }
        /// <summary>
        /// Called on every signal, parameter or problem subscription. UnsubscribePoll only removes
        /// PollItems once Subscribed() reports that nothing is left.
        /// </summary>
        private void SubscribePoll()
        {
            m_IPS.UserCommandClient.AddPollHandler(PollItems);
        }
        private void UnsubscribePoll()
        {
            if (!Subscribed())
            {
                m_IPS.UserCommandClient.RemovePollHandler(PollItems);
            }
        }
        public event ChangedEventHandler<Device> ProblemChanged
        {
            add
            {
                // Polling is registered before the handler is stored, and the new handler is then
                // called once right away with the current, possibly still Offline, state.
                SubscribePoll();
                m_ProblemChanged += value;
                value(this);
            }
            remove
            {
                // The handler is removed before UnsubscribePoll so that Subscribed() sees the
                // updated handler list.
                m_ProblemChanged -= value;
                UnsubscribePoll();
            }
        }
        internal bool Subscribed()
        {
            return m_SubscriberSignalList.Count > 0 || m_SubscriberParameterList.Count > 0 || m_ProblemChanged != null;
        }
        public event ChangedEventHandler<Device> AlarmChanged
        {
            add
            {
                m_AlarmChanged += value;
                // Invokes the whole delegate list, so every existing AlarmChanged handler is
                // called again, not just the newly added one.
                m_AlarmChanged(this);
            }
            remove
            {
                m_AlarmChanged -= value;
            }
        }
        public Log.Severity AlarmState
        {
            get
            {
                return mAlarmState;
            }
        }
        public string AlarmDescription
        {
            get
            {
                return mAlarmDescription;
            }
        }
        /// <summary>
        /// Stores the severity and text, notifies handlers, and for any non-Clear severity starts
        /// or restarts a 5000 ms one-shot timer. Alarms at t=0 s and t=3 s therefore clear at t=8
        /// s.
        /// </summary>
        internal void UpdateAlarm(Log.Severity severity, uint code, string sig_name, string err_text)
        {
            mAlarmState = severity;
            mAlarmDescription = err_text;
            if(m_AlarmChanged != null)
            {
                m_AlarmChanged(this);
            }
            if(severity != Log.Severity.Clear)
            {
                if(mAlarmTimer == null)
                    mAlarmTimer = new Timer(alarmTimerCallback, null, 5000, Timeout.Infinite);

                // Change restarts the countdown, so each new alarm update pushes the automatic
                // clear back by 5 s.
                mAlarmTimer.Change(5000, Timeout.Infinite);
            }
        }
        void alarmTimerCallback(object state)
        {
            // Runs on a thread-pool thread. Nulling the field makes the next alarm create a fresh
            // timer, and the Clear update that follows does not arm a timer.
            mAlarmTimer = null;
            UpdateAlarm(Log.Severity.Clear, 0, string.Empty, string.Empty);
        }
        /// <summary>
        /// The list ignores duplicates; PollItems is registered on every call.
        /// </summary>
        internal void SubscribeSignal(Signal signal)
        {
			if (!m_SubscriberSignalList.Contains(signal))
			{
                m_SubscriberSignalList.Add(signal);
			}
            this.SubscribePoll();
        }
        internal void UnsubscribeSignal(Signal signal)
        {
			if (m_SubscriberSignalList.Contains(signal))
			{
                m_SubscriberSignalList.Remove(signal);
			}
            this.UnsubscribePoll();
        }
        
        internal void SubscribeParameter(Parameter parameter)
        {
            if (!m_SubscriberParameterList.Contains(parameter))
            {
                this.m_SubscriberParameterList.Add(parameter);
            }
            this.SubscribePoll();

        }
        internal void UnsubscribeParameter(Parameter parameter)
        {
            if (this.m_SubscriberParameterList.Contains(parameter))
            {
                this.m_SubscriberParameterList.Remove(parameter);
            }
            this.UnsubscribePoll();
        }

        /// <summary>
        /// Builds a bitmask of the indices of signals whose NeedUpdate is true, plus the index of
        /// source, and fetches all of them with one "ips ic 2" query. Any exception, for example a
        /// reply with too few values, is logged and swallowed.
        /// </summary>
        internal void UpdateSignals(Signal source)
        {
            try
            {
                int mask = 0;
                foreach (Signal s in Signals)
                {
                    if (s.NeedUpdate)
                    {
                        // The mask is an int, so only indices 0–31 get distinct bits; C# masks int
                        // shift counts to five bits, so a higher index would alias a lower bit.
                        mask |= (1 << s.Index);
                    }
                }
                if (source != null)
                {
                    mask |= (1 << source.Index);
                }
                if (mask != 0)
                {
                    // For example, if signals with indices 0 and 2 are due, the mask is 0b101, the
                    // command ends in "0x5", and the reply "a b" goes to index 0, then to index 2.
                    string[] values = SignalValues(mask);
                    if (values != null)
                    {
                        int n = 0;
                        // Reply values are used in Signals order, which must match the device's
                        // ascending order of bits.
                        foreach (Signal s in Signals)
                        {
                            if ((mask & (1 << s.Index)) != 0)
                            {
                                s.UpdateValue(UnitTranslater.FromCodedString(s._unit, values[n++]));
                            }
                        }
                    }
                    else
                    {
                        // A null reply sets every signal's value to null, not just the masked
                        // ones.
                        foreach (Signal s in Signals)
                        {
                            s.UpdateValue(null);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Log.Exception(ex);
            }
        }
        /// <summary>
        /// Works like UpdateSignals, but for parameters through "ips ic 4"; each Parameter is cast
        /// to DeviceParameter, the type BuildSignalsAndParams creates.
        /// </summary>
        internal void UpdateParams(DeviceParameter source)
        {
            try
            {
                int mask = 0;
                foreach (DeviceParameter p in Parameters)
                {
                    if (p.NeedUpdate)
                    {
                        mask |= 1 << p.Index;
                    }
                }
                if (source != null)
                {
                    mask |= 1 << source.Index;
                }
                if (mask != 0)
                {
                    string[] values = ParameterValues(mask);
                    if (values != null)
                    {
                        int i = 0;
                        foreach (DeviceParameter p in Parameters)
                        {
                            if ((mask & (1 << p.Index)) != 0)
                            {
                                p.UpdateValue(UnitTranslater.FromCodedString(p._unit, values[i++]));
                            }
                        }
                    }
                    else
                    {
                        foreach (Parameter p in Parameters)
                        {
                            p.UpdateValue(null);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
            }
        }
        /// <summary>
        /// Called on each poll cycle of the command client. Each step runs only when that kind has
        /// subscribers, and per-item expiry decides which values are actually requested.
        /// </summary>
        internal void PollItems()
        {
            if (m_ProblemChanged != null)
            {
                UpdateProblem();
            }
            if (m_SubscriberParameterList.Count > 0)
            {
                this.UpdateParams(null);
            }
            if (m_SubscriberSignalList.Count > 0)
            {
                this.UpdateSignals(null);
            }
        }
        /// <summary>
        /// One status query is made per poll, and the same state is applied to every calibration;
        /// reading Calibrations here may also trigger the first calibration query.
        /// </summary>
        internal void PollCalibrations()
        {
            CalibrationState c = GetCalibrationState();
            foreach (Calibration cal in Calibrations)
            {
                cal.SetCalibrationState(c);
            }
        }
        /// <summary>
        /// Reading Curve builds the curve on first use if it has not been created yet.
        /// </summary>
        internal void PollCurves()
        {
            Curve.Update();
        }
        /// <summary>
        /// The mask is sent as lowercase hex with a "0x" prefix, and the reply is split on single
        /// spaces into values in ascending index order.
        /// </summary>
        private string[] ParameterValues(int mask)
        {
            string ret = m_IPS.UserCommandClient.ExecuteCommand("ips ic 4 " + this.Name + " 0x" + mask.ToString("x"));
            if (ret == null)
            {
                return null;
            }
            return ret.Split(new char[] { ' ' });
        }
        private string[] SignalValues(int mask)
        {
            string ret = m_IPS.UserCommandClient.ExecuteCommand("ips ic 2 " + this.Name + " 0x" + mask.ToString("x"));
            if (ret == null)
            {
                return null;
            }
            return ret.Split(new char[] { ' ' });
        }

        private CalibrationState GetCalibrationState()
        {
            string txt = m_IPS.UserCommandClient.ExecuteCommand("ips " + this.Name + " cal status");

            if (txt != null)
            {
                // The reply must equal one of the three words exactly, ignoring case; any other
                // text, including trailing whitespace, gives Unknown.
                switch (txt.ToLower())
                {
                    case "calibrating": return CalibrationState.Calibrating;
                    case "error": return CalibrationState.Error;
                    case "idle": return CalibrationState.Idle;
                }
            }
            return CalibrationState.Unknown;
        }
        #endregion
        /// <summary>
        /// Offline is both the initial code and the result when the "why" reply is missing or
        /// matches no keyword.
        /// </summary>
        public enum ProblemCode
        {
            NoProblem = 0,
            Locked = 1,
            Disabled = 2,
            Disconnected = 3,
            StoppedByChild = 4,
            StoppedByAlarm = 5,
            Offline = 6,
        }
        /// <summary>
        /// Holds either a Signal or a Device in one object field; Signal gives null when a device
        /// is held.
        /// </summary>
        public class ChildConnection
        {
            private object mObject;
            public readonly string Name;
            public Signal Signal
            {
                get
                {
                    return mObject as Signal;
                }
            }
            /// <summary>
            /// Converts to the owner of the held signal, or to the held device, so either kind of
            /// connection can be used as a Device.
            /// </summary>
            public static implicit operator Device(ChildConnection child)
            {
                if (child != null)
                {
                    return child.Signal != null ? child.Signal.Owner : child.mObject as Device;
                }
                return null;
            }
            /// <summary>
            /// Returns the name
            /// </summary>
            /// <returns></returns>
            public override string ToString()
            {
                return this.Name;
            }
            internal ChildConnection(string name, Signal signal)
            {
                this.Name = name;
                this.mObject = signal;
            }
            /// <summary>
            /// Despite its parameter name, it is used for child connections that have no matching
            /// signal, and stores the device itself.
            /// </summary>
            internal ChildConnection(string name, Device parent)
            {
                this.Name = name;
                this.mObject = parent;
            }
        }
    }
}
