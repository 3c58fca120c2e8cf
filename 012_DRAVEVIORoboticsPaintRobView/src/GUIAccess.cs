/*
 * Gives plugins access to the main window: it adds and removes quick-launch items and top-bar
 * icons, shows progress, writes operator log entries, shows message boxes and controls window
 * placement and exit. Calls arriving on worker threads are moved onto the main form's thread with
 * Invoke or BeginInvoke. Some adding methods re-invoke themselves through the private delegates at
 * the end of the class, so the second pass runs the UI branch. Images are looked up in the
 * caller's assembly resources, and every failure falls back to a default icon. The IntegrationMode
 * setting switches between two sets of behaviour: quick-launch and status-icon adding turn off,
 * and window sizing and exit turn on.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Media.Imaging;
using DRAVEVIO.Robotics.Paint.Logging;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
using DRAVEVIO.Robotics.Paint.RobView.Menu.MenuBars;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.GUI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Internals;
using System.Threading.Tasks;
using Image = System.Drawing.Image;

namespace DRAVEVIO.Robotics.Paint.RobView
{
    internal class GUIAccess : IGUI, IGUIInternal
    {
        /// <summary>
        /// Captured once at construction; tasks started with this scheduler run on the
        /// synchronization context of the thread that built this object.
        /// </summary>
        private TaskScheduler _guiScheduler;

        public GUIAccess()
        {
            // FromCurrentSynchronizationContext throws InvalidOperationException when the current
            // thread has no synchronization context, so this object must be built on the UI thread
            // once its context exists.
            _guiScheduler = TaskScheduler.FromCurrentSynchronizationContext();
        }

        public TaskScheduler GuiTaskScheduler
        {
            get { return _guiScheduler; }
        }

        #region IGUI
        /// <summary>
        /// Adds a quicklaunch item to RobView's quicklaunch area.
        /// When the item is clicked, RobView opens the plugin with the specified name.
        /// </summary>
        /// <param name="itemText">Text below Quicklaunch Icon</param>
        /// <param name="ToolTipText">Tooltip text for mouseover</param>
        /// <param name="itemImage">Image used for Icon</param>
        /// <param name="pluginToStart">Pluginname to be opened when this quicklaunchitem is clicked</param>
        /// <returns>An IQuickLaunchItem, which can be used to remove the Quicklaunchitem later.</returns>
        public IQuickLaunchItem AddQuickLaunchItem(string itemText, string ToolTipText, Image itemImage, string pluginToStart)
        {
            // In integration mode no item is created and callers receive null, so they must handle
            // a null result.
            if (Properties.Settings.Default.IntegrationMode)
            {
                return null;
            }

            // From a worker thread, Invoke blocks until the main form's thread runs this same
            // method, which then takes the else branch and returns the real item.
            if (MainForm.theApp.InvokeRequired)
                return MainForm.theApp.Invoke(new AddQuickLaunchItemDelegate(AddQuickLaunchItem), new object[] { itemText, ToolTipText, itemImage, pluginToStart }) as IQuickLaunchItem;
            else //we are already on the GUI thread
                return MainForm.theApp.AddQuickLaunchItem(itemImage, ToolTipText, itemText, pluginToStart);
        }

        /// <summary>
        /// Unlike the adding method, this forwards on the calling thread without marshalling.
        /// </summary>
        public void RemoveQuickLaunchItem(IQuickLaunchItem item)
        {
            MainForm.theApp.RemoveQuickLaunchItem(item);
        }

        /// <summary>
        /// Forwards on the calling thread; the null control and the -1 percent defaults are passed
        /// on unchanged for the progress control to interpret.
        /// </summary>
        public void ShowProgress(string message, IPlugin plugin, Control control = null, int percent = -1)
        {
            MainForm.theApp.progressControl1.ShowProgressIndicator(message, plugin, control, percent);
        }

        public void HideProgress(IPlugin plugin)
        {
            MainForm.theApp.progressControl1.HideProgressIndicator(plugin);
        }

        public ITopBarStatusIcon AddTopBarStatusIcon(string iconName, string toolTip, BitmapImage defaultImage, int index)
        {
            // Integration mode shows no top-bar icons, so null is returned.
            if (Properties.Settings.Default.IntegrationMode)
            {
                return null;
            }

            //Note that this check is not a guarantee since it is not thread safe. However it will protect us at startup. 
            if (MainForm.theApp.InvokeRequired)
                return MainForm.theApp.Invoke(new AddTopBarStatusIconDelegate(AddTopBarStatusIcon), new object[] { iconName, toolTip, defaultImage, index }) as ITopBarStatusIcon;
            else
            {
                //See if there is an item with the same name. 
                foreach (var i in MainForm.theApp.TopBar.Icons.Keys)
                {
                    // Names are compared case-sensitively, and a match returns the existing icon
                    // unchanged, ignoring the new tooltip, image and index; adding "Net" twice
                    // yields the first instance both times.
                    if (i.Name == iconName)
                        return i; //Bail out early
                }

                //No Icon found so create a new 
                var icon = new TopBarStatusIcon(iconName, toolTip, defaultImage);
                // The position is decided by TopBar from index; the same object is returned so the
                // caller can later pass it to RemoveTopBarStatusIcon.
                MainForm.theApp.TopBar.AddStatusIcon(icon, index);
                return icon;
            }

        }

        public void RemoveTopBarStatusIcon(ITopBarStatusIcon icon)
        {
            MainForm.theApp.TopBar.RemoveStatusIcon(icon);
        }

        /// <summary>
        /// Resolution order: an empty name gives the default icon, then the first manifest resource
        /// whose name contains the given name, then the name used as a file path; any exception
        /// logs and falls back to the default.
        /// </summary>
        public Image LoadEmbeddedImage(string embeddedImageName, Type type)
        {
            if (string.IsNullOrEmpty(embeddedImageName))
            {
                return LoadDefaultImage(type);
            }

            Image newImage = null;
            try
            {
                //load from resources
                var names = type.Assembly.GetManifestResourceNames();
                foreach (string name in names)
                {
                    // Case-insensitive substring match, so "note24.png" matches a resource ending
                    // in ".Resources.Bitmap.note24.png", and a short name picks whichever matching
                    // resource GetManifestResourceNames lists first.
                    if (name.ToLower().Contains(embeddedImageName.ToLower()))
                    {
                        var stream = type.Assembly.GetManifestResourceStream(name);
                        newImage = Image.FromStream(stream);
                        break;
                    }
                }

                //load from file
                if (newImage == null)
                {
                    // The Bitmap path constructor throws for a missing or unreadable file, which
                    // lands in the catch below.
                    newImage = new Bitmap(embeddedImageName);
                }
            }
            catch (Exception e)
            {
                Log.Msg(Log.Severity.Error, type.Name,
                    "Failed to load Image named '{0}' - Using default. - {1}", embeddedImageName, e.Message);
                // The fallback can itself be null if the default icon cannot be loaded.
                newImage = LoadDefaultImage(type);
            }

            return newImage;
        }

        /// <summary>
        /// Unlike LoadEmbeddedImage there is no file-path fallback: a name that matches no resource
        /// yields the default icon.
        /// </summary>
        BitmapImage IGUI.LoadEmbeddedBitmapImage(string embeddedImageName, Type type)
        {
            if (string.IsNullOrEmpty(embeddedImageName))
            {
                return LoadDefaultBitmapImage(type);
            }

            BitmapImage newImage = null;
            try
            {
                //load from resources
                var names = type.Assembly.GetManifestResourceNames();
                foreach (string name in names)
                {
                    if (name.ToLower().Contains(embeddedImageName.ToLower()))
                    {
                        var stream = type.Assembly.GetManifestResourceStream(name);
                        var img = Image.FromStream(stream);
                        // The GDI+ image is converted on the main form's thread; see
                        // ConvertToBitmapImage.
                        newImage = ConvertToBitmapImage(img);
                        break;
                    }
                }

                if (newImage == null)
                {
                    newImage = LoadDefaultBitmapImage(type);
                }
            }
            catch (Exception e)
            {
                Log.Msg(Log.Severity.Error, type.Name,
                    "Failed to load Image named '{0}' - Using default. - {1}", embeddedImageName, e.Message);
                newImage = LoadDefaultBitmapImage(type);
            }

            return newImage;
        }

        delegate BitmapImage ConvertToBitmapImageDelegate(Image image);
        private BitmapImage ConvertToBitmapImage(Image image)
        {
            // The WPF image is always built on the main form's thread, so the returned object
            // belongs to that thread's dispatcher.
            if (MainForm.theApp.InvokeRequired)
                return MainForm.theApp.Invoke(new ConvertToBitmapImageDelegate(ConvertToBitmapImage), new object[] { image }) as BitmapImage;
            else
            {
                var bitmapImage = new BitmapImage();
                var memoryStream = new System.IO.MemoryStream();
                //save the Image to a temp memoryStream
                image.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Png);
                // Saving leaves the position at the end, so without the rewind the BitmapImage
                // would find no data to decode.
                memoryStream.Position = 0;

                //create the BitmapImage          
                bitmapImage.BeginInit();
                bitmapImage.StreamSource = memoryStream;
                bitmapImage.EndInit();

                return bitmapImage;
            }
        }

        private BitmapImage LoadDefaultBitmapImage(Type type)
        {
            BitmapImage newImage = null;
            Image img = null;
            try
            {
                // Bitmap(Type, string) resolves the resource name relative to RobViewPluginBase's
                // namespace, so the default icon comes from that type's assembly, not from the
                // caller's.
                img = new Bitmap(typeof(RobViewPluginBase), "Resources.Bitmap.DefaultPluginIcon.ico");
                newImage = ConvertToBitmapImage(img);
            }
            catch (Exception e)
            {
                // The failure is logged under the caller's type name, and null is returned.
                Log.Msg(Log.Severity.Error, type.Name,
                   "Unable to load default Image - {0}", e.Message);
            }
            return newImage;
        }

        private static Image LoadDefaultImage(Type type)
        {
            Image newImage = null;
            try
            {
                newImage = new Bitmap(typeof(RobViewPluginBase), "Resources.Bitmap.DefaultPluginIcon.ico");
            }
            catch (Exception e)
            {
                Log.Msg(Log.Severity.Error, type.Name,
                    "Unable to load default Image - {0}", e.Message);
            }

            return newImage;
        }

        public void LogOperatorMessage(Severity severity, string source, string message, params object[] args)
        {
            // Same as the overload below, with forceShow set to false.
            MainForm.theRobView._operatorLog.LogMessage(false, severity, source, message, args);
        }

        public void LogOperatorMessage(bool forceShow, Severity severity, string source, string message, params object[] args)
        {
            MainForm.theRobView._operatorLog.LogMessage(forceShow, severity, source, message, args);
        }

        private void DrawTransparentImage(Graphics g, Rectangle rc, Image image, float opacity)
        {
            // An identity colour matrix except for the alpha scale: opacity 0.25 turns a pixel
            // alpha of 255 into about 64, and RGB stays unchanged.
            System.Drawing.Imaging.ColorMatrix cm = new System.Drawing.Imaging.ColorMatrix(new float[][] 
	        {
		        new float[]{1, 0, 0, 0, 0},
		        new float[]{0, 1, 0, 0, 0},
		        new float[]{0, 0, 1, 0, 0},
		        new float[]{0, 0, 0, opacity, 0},
		        new float[]{0, 0, 0, 0, 1},
	        });
            System.Drawing.Imaging.ImageAttributes ia = new System.Drawing.Imaging.ImageAttributes();
            ia.SetColorMatrix(cm);
            // The whole source image, in pixels, is scaled into rc.
            g.DrawImage(image, rc, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, ia);
        }

        /// <summary>
        /// Gets the Mainwindow of the application
        /// </summary>
        public Form MainWindow
        {
            get
            {
                // Returns the static main form instance; every window operation in this class goes
                // through it.
                return MainForm.theApp;
            }
        }

        /// <summary>
        /// Gets or sets if the window should be shown on top to other windows
        /// </summary>
        public bool TopMost
        {
            // The getter reads immediately, but the setter only queues its work, so a read right
            // after a set can still return the old value.
            get { return MainWindow.TopMost; }
            set
            {
                // BeginInvoke returns at once; the Z-order change happens later on the UI thread.
                MainWindow.BeginInvoke(
                     new Action(() =>
                     {
                         MainWindow.TopMost = value;
                         if (value)
                         {
                             MainWindow.BringToFront();
                         }
                         else
                         {
                             MainWindow.SendToBack();
                         }
                     }));
            }
        }

        public string PathToGraphVizDot
        {
            // The folder of the executing assembly's manifest module, followed by "graphviz" and a
            // trailing backslash, so callers can append a file name directly.
            get { return System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().ManifestModule.FullyQualifiedName) + "\\graphviz\\"; }
        }

        public void SetSizeAndLocation(Size size, Point point)
        {
            // Only integration mode honours this; otherwise the call does nothing. The change is
            // queued asynchronously on the UI thread.
            if (Properties.Settings.Default.IntegrationMode)
            {
                MainForm.theApp.BeginInvoke(new MethodInvoker(delegate
                {
                    MainForm.theApp.Size = size;
                    MainForm.theApp.Location = point;
                }));
            }
        }

        public void Exit()
        {
            if (Properties.Settings.Default.IntegrationMode)
            {
                // Exit is likewise limited to integration mode and is ignored otherwise.
                Application.Exit();
            }
        }

        public DialogResult ShowMessageBox(string text, string title, MessageBoxButtons messageBoxButtons, MessageBoxIcon messageBoxIcon, MessageBoxDefaultButton messageBoxDefaultButton = MessageBoxDefaultButton.Button1)
        {
            // Invoke blocks the caller until the user closes the box, which is owned by the main
            // form; if the caller is already on the UI thread, the delegate runs directly.
            return (DialogResult)MainForm.theApp.Invoke(new Func<DialogResult>(() => MessageBox.Show(MainForm.theApp, text, title, messageBoxButtons, messageBoxIcon, messageBoxDefaultButton)));

        }
        #endregion

        /// <summary>
        /// Used only by the Invoke self-calls above; the signatures must match the public methods
        /// they re-enter.
        /// </summary>
        private delegate IQuickLaunchItem AddQuickLaunchItemDelegate(string IconText, string ToolTipText, Image IconImage, string pluginToStart);
        private delegate ITopBarStatusIcon AddTopBarStatusIconDelegate(string iconName, string toolTip, BitmapImage defaultImage, int index);
    }
}
