using System;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Media.Imaging;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.GUI
{
    /// <summary>
    /// How a status bar icon displays a severity
    /// </summary>
    public enum AnimationMode
    {
        /// <summary>
        /// Used by IStatusBarIcon.SetSeverity. It is a separate type from AnimationType, so the
        /// values cannot be passed across without conversion.
        /// </summary>
        BlinkForever,
        BlinkAndPersist,
        BlinkAndHide,
        BlinkSmallAndHide,
        Balloon
    }

    /// <summary>
    /// How a quick launch item displays a severity
    /// </summary>
    public enum AnimationType
    {
        /// <summary>
        /// Used by IQuickLaunchItem.SetSeverity, where BlinkAndPersist is the default.
        /// </summary>
        BlinkForever,
        BlinkAndPersist,
        BlinkAndHide
    }

    /// <summary>
    /// Number of flashes used by ITopBarStatusIcon.Activate. Default lets the icon pick its own
    /// behavior.
    /// </summary>
    public enum Flashing
    {
        None,
        Short,
        Medium,
        Long,
        Continuous,
        Default
    }

    /// <summary>
    /// Describes the most basic functions of the the RobView GUI
    /// </summary>
    public interface IGUI
    {
        /// <summary>
        /// Add a quick launch image to the UI
        /// </summary>
        /// <param name="IconText">The text below the IconImage</param>
        /// <param name="ToolTipText">The Tooltip text when mouse hover</param>
        /// <param name="IconImage">The image (Icon)</param>
        /// <param name="pluginToStart">The plugin program to start</param>
        /// <returns></returns>
        IQuickLaunchItem AddQuickLaunchItem(
            string IconText, string ToolTipText, Image IconImage, string pluginToStart);

        /// <summary>
        /// Remove a quick lunch item from the UI
        /// </summary>
        /// <param name="item">The item to remove</param>
        void RemoveQuickLaunchItem(IQuickLaunchItem item);


        /// <summary>
        /// Add a status icon to the top bar
        /// </summary>
        /// <param name="iconName">The name of the icon and also to the unique Id for the icon</param>
        /// <param name="toolTip">The ToolTip to show</param>
        /// <param name="defaultImage">The default image to show at startup</param>
        /// <param name="index">The index in the bar (0 to the left, larger values to the right, 
        /// if index is equal to an existing value the icon will be added before with same index) </param>
        /// <returns>A new status icon</returns>
        ITopBarStatusIcon AddTopBarStatusIcon(
            string iconName, string toolTip, BitmapImage defaultImage, int index);

        /// <summary>
        /// Removes the status icon from the top bar
        /// </summary>
        /// <param name="icon">The icon to remove</param>
        void RemoveTopBarStatusIcon(ITopBarStatusIcon icon);

        /// <summary>
        /// Loads an image that is embedded in a plugin DLL and returns it as a Drawing.Image
        /// Use this function for images instead of Image.FromFile since this function works 
        /// with single file installations and in deployment folders.
        /// Preferably place images under folder /Resources/Icons/ in Visual Studio project.
        /// Notice that Visual Studio add an extra '.' to the path, see example below.
        /// </summary>
        /// <param name="embeddedImageName">The embedded image file, example: MyPlugin.Resources.Icons.Flow.png</param>
        /// /// <param name="type">The type, for example MyPlugin.MyClass, 
        /// Type.GetType() normally used to locate assembly</param>
        /// <returns>An image</returns>
        Image LoadEmbeddedImage(string embeddedImageName, Type type);

        /// <summary>
        /// Loads an image that is embedded in a plugin DLL and returns it as a BitmapImage
        /// Use this function for images instead of Image.FromFile since this function works 
        /// with single file installations and in deployment folders.
        /// Preferably place images under folder /Resources/Icons/ in Visual Studio project.
        /// Notice that Visual Studio add an extra '.' to the path, see example below.
        /// </summary>
        /// <param name="embeddedImageName">The embedded image file, example: MyPlugin.Resources.Icons.Flow.png</param>
        /// /// <param name="type">The type, for example MyPlugin.MyClass, 
        /// Type.GetType() normally used to locate assembly</param>
        /// <returns>An image</returns>
        BitmapImage LoadEmbeddedBitmapImage(string embeddedImageName, Type type);

        /// <summary>
        /// Shows progress information in the top bar in RobView.
        /// Only two controls supported and they must be WPF controls and inherit from IPAPControl!
        /// </summary>
        /// <param name="message">Message to show</param>
        /// <param name="plugin">Set current plugin</param>
        /// <param name="control">Optional parameter to show a graphical control besides the message</param>
        /// <param name="percent">Optional parameter to show a progress bar with percent done</param>
        void ShowProgress(string message, IPlugin plugin, Control control = null, int percent = -1);

        /// <summary>
        /// Hides progress from RobView top status bar.
        /// </summary>
        /// <param name="plugin">Set current plugin</param>
        void HideProgress(IPlugin plugin);

        /// <summary>
        /// IRobView's current GUI Task Scheduler, this will be either in RobView or some library dll
        /// when initializing which means libraries must require to use this property and wait for the
        /// current TaskScheduler before updating the GUI in van IPlugin OnInitialize()
        /// </summary>
        TaskScheduler GuiTaskScheduler { get; }

        /// <summary>
        /// Bring the app to the front, like Always on top but temporary
        /// </summary>
        bool TopMost { get; set; }

        /// <summary>
        /// Remove this method, no replacement, use TopMost
        /// </summary>
        void SetSizeAndLocation(System.Drawing.Size size, System.Drawing.Point point);

        /// <summary>
        /// Removed it will be dead when .NET 3.5
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        void Exit();

        /// <summary>
        /// Path to the visualization program that allows PAP system diagram
        /// </summary>
        string PathToGraphVizDot { get; }

        /// <summary>
        /// Shows a ANSI/ISO Stadard smaller MessageBox regardless of KPI settings 
        /// </summary>
        /// <param name="text">The text to show</param>
        /// <param name="title">The MessageBox header</param>
        /// <param name="messageBoxIcon">The MessageBoxIcon, see MessageBoxIcon</param>
        /// <param name="messageBoxButtons">The MessageBoxButtons, see MessageBoxButtons</param>
        /// <param name="messageBoxDefaultButton">The MessageBoxDefaultButton, see MessageBoxDefaultButton</param>
        /// <returns>The DialogResult return when user has pressed a button, see DialogResult</returns>
        DialogResult ShowMessageBox(
            string text, string title,
            MessageBoxButtons messageBoxButtons,
            MessageBoxIcon messageBoxIcon,
            MessageBoxDefaultButton messageBoxDefaultButton = MessageBoxDefaultButton.Button1);
    }
}
