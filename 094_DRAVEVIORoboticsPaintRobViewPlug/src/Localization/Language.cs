/*
 * Holds one available language, with ID and display text set directly through the internal fields,
 * and formats it as "Text - (ID)", for example "English - (en)".
 */
namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization
{
    internal class Language : ILanguage
    {
        internal string m_strID;
        internal string m_strText;

        #region ILanguage Members

        public string ID
        {
            get { return m_strID; }
        }

        public string Text
        {
            get { return m_strText; }
        }

        #endregion

        #region Overrides

        public override string ToString()
        {
            return Text + " - (" + ID + ")";
        }

        #endregion
    }
}
