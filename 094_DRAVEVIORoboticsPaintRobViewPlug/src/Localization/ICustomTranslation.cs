namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization
{
    /// <summary>
    /// Indicates the control has custom translation to perform after the base one.
    /// </summary>
    public interface ICustomTranslation
    {
        /// <summary>
        /// Need to be thread-safe -
        /// When Invoke is called instead of ProcessComponentTree, called from model thread
        /// </summary>
        void OnTranslation(string language);
    }
}
