using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using DRAVEVIO.Robotics.Paint.IPS.Base;
namespace DRAVEVIO.Robotics.Paint.IPS.Base
{
    /// <summary>
    /// A filter object. A filter represents a filter-system that exist on some signals.
    /// </summary>
    public class Filter
    {
        private Signal m_Signal;
        private string m_Name;
        private bool m_bFactorsInitiated;
        List<Factor> m_Factors;

        #region Properties
        /// <summary>
        /// Gets the signal
        /// </summary>
        public Signal Signal
        {
            get { return m_Signal; }
        }
        #endregion

        #region Constructor
        internal Filter(Signal signal, string name)
        {
            m_Signal = signal;
            m_Name = name;
            m_Factors = new List<Factor>();
        }
        #region ToString methods
        /// <summary>
        /// Returns the name of the Filter
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return this.Name;
        }
        /// <summary>
        /// Returns the name of the Filter
        /// </summary>
        public string Name
        {
            get { return m_Name; }
        }
        #endregion
        /// <summary>
        /// The kth element correspond to the filter-factor for the kth
        /// recorded sample back in time.
        /// </summary>
        public IList<Factor> Factors
        {
            // Loaded once under lock from two "ic 17" queries, one for names and one for values,
            // paired by position. If either query fails, the loading is retried on the next
            // access. A values reply shorter than the names reply throws.
            get
            {
                lock (m_Factors)
                {
                    if (!m_bFactorsInitiated)
                    {
                        string userparams = m_Signal.Owner.IPS.UserCommandClient.ExecuteCommand("ips ic 17 " + m_Name + " names");
                        if (userparams != null)
                        {
                            string[] names = userparams.Split(' ');
                            userparams = m_Signal.Owner.IPS.UserCommandClient.ExecuteCommand("ips ic 17 " + m_Name);
                            if (userparams != null)
                            {
                                string[] values = userparams.Split(' ');
                                for (int n = 0; n < names.Length; n++)
                                {
                                    m_Factors.Add(new Factor(this, names[n], UnitTranslater.FromString(values[n])));
                                }
                                m_bFactorsInitiated = true;
                            }
                        }
                    }
                    return m_Factors.AsReadOnly();
                }
            }
        }
        #endregion
        /// <summary>
        /// True only when the device answers Ok. The caller keeps the old value otherwise.
        /// </summary>
        internal bool SetFactor(Factor source, float value)
        {
            string CommandString = BuildString(source, value);
            return this.m_Signal.Owner.IPS.UserCommandClient.SendCommand(CommandString) == CommandClient.UserCommandClient.CmdResult.Success;

        }
        /// <summary>
        /// Build the command string
        /// </summary>
        /// <param name="source"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        private string BuildString(Factor source, float value)
        {
            StringBuilder CommandString = new StringBuilder("ips ic 18 ");
            CommandString.Append(this.Name );
           foreach (Factor factor in this.Factors)
           {
               CommandString.Append(' ');
                if (factor == source)
                {
                    // Formatted with the invariant culture, so decimal separators do not follow the local
                    // settings.
                    CommandString.Append(value.ToString(CultureInfo.InvariantCulture));
                    //When the value has been replaced we can quit
                    break;
                }
                else
                {
                    CommandString.Append(Convert.ToString(factor.Value, CultureInfo.InvariantCulture));
                }
            }
            return CommandString.ToString();
        }
    }
}
