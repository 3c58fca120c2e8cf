/*
 * Keeps the colour states of eight LEDs in step with one data-server tag. Databind adds the named
 * tag to a group, subscribes to its changes and decodes the current value at once. Each later
 * change is decoded again by the callback, and the indexer reads the result. All LEDs start
 * extinguished, and Dispose unsubscribes.
 */
using System;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;


namespace DRAVEVIO.Robotics.Paint.RobView.Controls.ALEDPanel
{
    enum LEDStatus : int
    {
        Extinguished,
        LightsGreen,
        LightsRed,
        FlashGreen,
        FlashRed
    }


    class SignalStatus : IDisposable
    {

        #region Constructor
        public SignalStatus(string serverTagName)
        {
            m_serverTagName = serverTagName;
            SetLedStatus();
        }
        #endregion

        #region private member
        IDataServerTag m_serverTag;
        string m_serverTagName;
        LEDStatus[] m_LedStatus =  new LEDStatus[8];
        #endregion

        #region public method

        public void Databind(IDataServerGroup serverGroup)
        {
            // Unhooking the previous tag first means a second Databind call leaves no handler
            // behind that would keep writing states from the old tag.
            RemoveOldEvent();
            m_serverTag = serverGroup.AddTag(m_serverTagName);
            m_serverTag.OnDataChanged +=
             new DataChangeCallback(m_serverTag_OnDataUpdate);

            // Decoding right away makes the LEDs show the current value without waiting for the
            // first change.
            m_serverTag_OnDataUpdate(m_serverTag);
        }
        #endregion

        #region Private Method
        /// <summary>
        /// Removes the old event handler, if any.
        /// </summary>
        private void RemoveOldEvent()
        {
            if (m_serverTag != null)
            {
                m_serverTag.OnDataChanged -=
               new DataChangeCallback(m_serverTag_OnDataUpdate);
            }
        }
        #endregion

        #region public indexer

        public LEDStatus this[int index]
        {
            // Valid indexes are 0 to 7, and any other index throws IndexOutOfRangeException.
            get { return m_LedStatus[index]; }
        }
        #endregion

        #region Private Method
        private void SetLedStatus()
        {
            ///Extinguished
            for (int i = 0; i < m_LedStatus.Length ; i++)
            {
                m_LedStatus[i] = LEDStatus.Extinguished;
            }
        }
        #endregion

        #region Data Callback
        void m_serverTag_OnDataUpdate(IDataServerTag tag)
        {        

                if (tag != null && tag.Value != null)
                {
                    // The value must be a boxed Int32 for this unboxing cast to succeed.
                    Int32 value = (Int32)tag.Value;
                    for (int i = 0; i < m_LedStatus.Length; i++)
                    {
                        m_LedStatus[i] = LEDStatus.Extinguished;
                        // Bit i lights LED i green and bit i+8 lights it red, with green winning
                        // when both are set. For 0x0102, bit 1 makes LED 1 green, bit 8 makes LED
                        // 0 red, and the rest stay off.
                        if ((value & (1 << i)) > 0)
                        {
                            m_LedStatus[i] = LEDStatus.LightsGreen;
                        }
                        else if ((value & (1 <<(i+8))) > 0)
                        {
                            m_LedStatus[i] = LEDStatus.LightsRed;
                        }

                    }                  
                }

                // A null value switches every LED off.
                if (tag.Value == null)
                {
                    for (int i = 0; i < m_LedStatus.Length; i++)
                    {
                        m_LedStatus[i] = LEDStatus.Extinguished;
                    }
                }
           
           
        }
        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            RemoveOldEvent();
        }

        #endregion
    }
}
