using System;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization
{
    /// <summary>
    /// Event to trigger for each container on language change
    /// </summary>
    public delegate void LanguageChangedEventHandler(string strLanguage);

    /// <summary>
    /// Language Interface with size key and description that indicates the language
    /// </summary>
    public interface ILanguage
    {
        /// <summary>
        /// ID to the language, corresponding to the land coulture
        /// </summary>
        string ID { get; }

        /// <summary>
        /// Description to the language like English, Spanish, etc ...
        /// </summary>
        string Text { get; }
    }

    /// <summary>
    /// Delegate for indicating the translation of a control is complete
    /// </summary>
    /// <param name="control">The translated control</param>
    public delegate void TranslationCompleteDelegate(Control control);
}
