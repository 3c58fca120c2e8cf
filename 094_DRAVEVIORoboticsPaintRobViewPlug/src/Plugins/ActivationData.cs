namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins
{
    /// <summary>
    /// Contains additional data that can be passed from client plugin to server plugin on activation.
    /// </summary>
    public class ActivationData
    {
        /// <summary>
        /// Carries any object from the client plugin to the server plugin; the receiver has to cast
        /// it.
        /// </summary>
        public object UserData
        {
            get { return m_UserData; }
            set { m_UserData = value; }
        }
        /// <summary>
        /// The default constructor does nothing: client plugin should derive a class from this class 
        /// and implement ISendServerActivationData interface with a new implementation of the SendNavigationData method
        /// to pass additional data to derived server plugin class implementation of ISendClientActivationData.
        /// </summary>
        public ActivationData()
        {

        }

        /// <summary>
        /// Null until it is set.
        /// </summary>
        private object m_UserData;
    }
}
