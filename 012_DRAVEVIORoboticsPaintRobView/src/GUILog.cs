/*
 * Sends log messages to the internal log page, dropping Debug messages unless
 * Config.ShowDebugMessages is set. While the page or its list box does not exist yet, messages are
 * buffered. The buffer is flushed in arrival order before the next message that can be shown.
 */
using DRAVEVIO.Robotics.Paint.Logging;
using DRAVEVIO.Robotics.Paint.RobView.Configuration;
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.Paint.RobView
{
    public class GUILog : Log
    {
        public GUILog()
        { }

        private MessageList m_Buffer = new MessageList();

        public override void Show(List<MsgType> messages)
        {
            foreach (MsgType msg in messages)
            {
                if ((Config.ShowDebugMessages == true) || (msg.severity != Log.Severity.Debug))
                {
                    if ((MainForm.theRobView._logPage == null) || (MainForm.theRobView._logPage.lstLogView == null))
                    {
                        // Buffered messages have already passed the Debug filter, so the flush
                        // adds them without checking again.
                        m_Buffer.Add(msg);
                        continue;
                    }
                    else if (m_Buffer.Count > 0)
                    {
                        foreach (MsgType m in m_Buffer)
                        {
                            MainForm.theRobView._logPage.AddMessage(m);
                        }
                        m_Buffer.Clear();
                    }

                    MainForm.theRobView._logPage.AddMessage(msg);
                }
            }
        }
    }
}
