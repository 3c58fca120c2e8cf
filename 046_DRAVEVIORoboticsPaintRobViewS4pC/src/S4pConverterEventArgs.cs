/*
 * Event payload for ConverterProgress. It carries the file name, without its folder, of the source
 * file about to be converted; the value is set once in the constructor.
 */
using System;

namespace DRAVEVIO.Robotics.Paint.RobView.S4pConverter
{
    public class S4pConverterEventArgs : EventArgs
    {

        #region Members
            private string m_fileName;
        #endregion Members

        #region Construction

            public S4pConverterEventArgs(string fileName)
            {
                m_fileName = fileName;
            }

        #endregion

        #region Public members

            public string FileName
            {
                get { return m_fileName; }
            }
        #endregion 

    }
}
