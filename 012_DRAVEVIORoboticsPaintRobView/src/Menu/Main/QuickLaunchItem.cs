using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using Graphics = System.Drawing.Graphics;
using Color = System.Windows.Media.Color;
using Brush = System.Windows.Media.Brush;
using Brushes = System.Windows.Media.Brushes;
using Point = System.Windows.Point;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.GUI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;
using System.Drawing.Imaging;

namespace DRAVEVIO.Robotics.Paint.RobView.Menu.Main
{
    /// <summary>
    /// Menu-bar item built from a WPF Canvas holding one Image. Members that touch WPF elements can
    /// be called from any thread: off the element's dispatcher thread they queue themselves with
    /// BeginInvoke, so the change lands later, not before the call returns.
    /// </summary>
    internal class QuickLaunchItem : IQuickLaunchItem
    {
        #region Fields

        // Gui item variables
        private QuickLaunchMenu _parent;

        private System.Windows.Controls.Canvas _canvas;
        private System.Windows.Controls.Image _image;
        private QuickLaunchItemSeverityAnimation _animation;

        protected delegate void InvokeMethodDelegate();

        private object _tag;
        private DropShadowEffect _mouseOverItemEffect;
        private string _text;

        private string _pluginToStart;

        // GUI item variables
        private ContextMenuStrip _contextMenu;

        private TaskListBaseForm _taskListForm;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Method invoked by a delegate that sets the Image property
        /// </summary>
        /// <param name="image">New image</param>
        protected delegate void SetImageDelegate(System.Drawing.Image image);

        /// <summary>
        /// Method invoked by a delegate that sets the ToolTip text
        /// </summary>
        /// <param name="text">New tooltip text</param>
        protected delegate void SetToolTipDelegate(string text);

        /// <summary>
        /// Method invoked by a delegate that sets the visibility of the item
        /// </summary>
        /// <param name="visible">True if the item should be displayed</param>
        protected delegate void SetVisibilityDelegate(bool visible);

        /// <summary>
        /// Initializes a new instance of the <see cref="QuickLaunchItem" /> class
        /// </summary>
        /// <param name="image">Image</param>
        /// <param name="toolTipText">Tool tip text</param>
        /// <param name="text">Text</param>
        /// <param name="parent">Parent</param>
        public QuickLaunchItem(System.Drawing.Image image, string toolTipText, string text, QuickLaunchMenu parent)
        {
            // Order matters: _image must exist before SetToolTipText, which uses its dispatcher,
            // and before the container, which adds it as a child.
            _parent = parent;
            _image = this.CreateItemImage(image, toolTipText);
            this.SetToolTipText(toolTipText);
            _canvas = this.CreateItemContainer(_image);
            _text = text;
            _animation = new QuickLaunchItemSeverityAnimation(this);
            _mouseOverItemEffect = MainForm.CreateMouseOverItemEffect();
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Creates an image for the item
        /// </summary>
        /// <param name="itemImage">Image source</param>
        /// <param name="toolTipText">ToolTip text</param>
        /// <returns>
        /// New item image
        /// </returns>
        private System.Windows.Controls.Image CreateItemImage(System.Drawing.Image itemImage, string toolTipText)
        {
            // The 35x35 image is larger than the 32x34 canvas; a Canvas does not clip its
            // children, so the overflow is still drawn.
            System.Windows.Controls.Image image = new System.Windows.Controls.Image()
            {
                Source = this.ConvertToBitmapImage(itemImage),
                Height = 35,
                Width = 35,
            };

            return image;
        }

        /// <summary>
        /// Sets the tool tip text of the main image        
        /// </summary>
        /// <param name="toolTipText"></param>
        private void SetToolTipText(string toolTipText)
        {
            // Off the UI thread the call is queued and this method runs again on the dispatcher
            // thread, where CheckAccess is true.
            if (!_image.Dispatcher.CheckAccess())
            {
                _image.Dispatcher.BeginInvoke(new SetToolTipDelegate(SetToolTipText), toolTipText);
            }
            else
            {
                _image.ToolTip = toolTipText;
            }
        }

        /// <summary>
        /// Creates a container for the item
        /// </summary>
        /// <param name="image">Main image</param>
        /// <returns>
        /// Container
        /// </returns>
        private System.Windows.Controls.Canvas CreateItemContainer(System.Windows.Controls.Image image)
        {
            System.Windows.Controls.Canvas item = new System.Windows.Controls.Canvas();
            item.Height = 32;
            item.Width = 34;
            // Hover handling sits on the canvas, so the whole item, image included, reacts to the
            // mouse.
            item.Children.Add(image);
            item.MouseEnter += new System.Windows.Input.MouseEventHandler(item_MouseEnter);
            item.MouseLeave += new System.Windows.Input.MouseEventHandler(item_MouseLeave);
            // A transparent brush, unlike no background, makes empty canvas areas hit-testable, so
            // MouseEnter and MouseLeave fire over the full item.
            item.Background = Brushes.Transparent;

            return item;
        }

        /// <summary>
        /// Converts a Drawingl.Image to a BitmapImage
        /// </summary>
        /// <param name="inputImage">Image to convert</param>
        /// <returns>
        /// BitmapImage
        /// </returns>
        private BitmapImage ConvertToBitmapImage(System.Drawing.Image inputImage)
        {
            BitmapImage image = new BitmapImage();
            image.BeginInit();
            MemoryStream stream = new MemoryStream();
            // PNG keeps the source image's alpha channel, so transparent icon areas stay
            // transparent in WPF.
            inputImage.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
            // Save leaves the stream at its end; the decoder reads from the current position, so
            // it must be rewound first.
            stream.Seek(0, SeekOrigin.Begin);
            image.StreamSource = stream;
            image.EndInit();

            return image;
        }

        /// <summary>
        /// Event handler which is run when the mouse enters the menu item
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void item_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            System.Windows.Controls.Canvas item = sender as System.Windows.Controls.Canvas;
            this.SetTransform(item);
            // Z-index 2 draws the enlarged item over its neighbours; MouseLeave puts it back to 0.
            _parent.SetItemZIndex(item, 2);
            _parent.MakeEntireItemVisible(item);
            // Marks the event handled so parent elements do not process this mouse event as well.
            e.Handled = true;
        }

        /// <summary>
        /// Event handler which is run when the mouse leaves the menu item
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void item_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            System.Windows.Controls.Canvas item = sender as System.Windows.Controls.Canvas;
            this.RemoveTransform(item);
            _parent.SetItemZIndex(item, 0);
            _parent.UpdateMenuPosition();
            e.Handled = true;
        }

        /// <summary>
        /// Sets the transform properties (scale) of the item on mouse enter
        /// </summary>
        /// <param name="item"></param>
        private void SetTransform(System.Windows.Controls.Canvas item)
        {
            // Grows the item by 10% while its bottom-right corner stays put. Children apply in
            // order, translate first. For a 34x32 canvas the shift is -34/11 = -3.09 and -32/11 =
            // -2.91; scaled by 1.1 these become -3.4 and -3.2, which is exactly the growth. So
            // x=34 maps to (34-3.09)*1.1 = 34 and the item grows up and left.
            TransformGroup group = new TransformGroup();
            ScaleTransform scaleTransform = new ScaleTransform(1.1, 1.1);

            // ActualWidth and ActualHeight are 0 before the first layout pass, so the shift is
            // then 0 and the item grows right and down instead.
            TranslateTransform translateTransform = new TranslateTransform(-(item.ActualWidth) / (scaleTransform.ScaleX * 10), -(item.ActualHeight) / (scaleTransform.ScaleY * 10));
            group.Children.Add(translateTransform);
            group.Children.Add(scaleTransform);

            item.RenderTransform = group;
        }

        /// <summary>
        /// Removes the transform properties (scale) of the item on mouse leave
        /// </summary>
        /// <param name="item"></param>
        private void RemoveTransform(System.Windows.Controls.Canvas item)
        {
            item.RenderTransform = null;
        }

        /// <summary>
        /// Sets the effect of the item
        /// </summary>
        /// <param name="item"></param>
        /// <param name="effect"></param>
        private void SetItemEffect(System.Windows.Controls.Canvas item, System.Windows.Media.Effects.Effect effect)
        {
            item.Effect = effect;
        }

        /// <summary>
        /// Sets the visibility of the item
        /// </summary>
        /// <param name="visible">True if the item should be displayed</param>
        private void SetVisibility(bool visible)
        {
            if (!_canvas.Dispatcher.CheckAccess())
            {
                _canvas.Dispatcher.BeginInvoke(new SetVisibilityDelegate(SetVisibility), visible);
            }
            else
            {
                // Collapsed, not Hidden, so a hidden item frees its space in the menu layout.
                if (visible)
                {
                    _canvas.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    _canvas.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
        }

        #endregion Methods

        #region Properties

        public System.Windows.Controls.Image Image
        {
            get { return _image; }
            set { _image = value; }
        }

        public System.Windows.Controls.Image AnimationImage
        {
            get { return _animation.Image; }
        }

        public System.Windows.Controls.Canvas Canvas
        {
            get { return _canvas; }
            set { _canvas = value; }
        }

        /// <summary>
        /// Sets the image of the item
        /// </summary>
        /// <param name="image">New image</param>
        public void SetImage(System.Drawing.Image image)
        {
            if (!_image.Dispatcher.CheckAccess())
            {
                _image.Dispatcher.BeginInvoke(new SetImageDelegate(SetImage), image);
            }
            else
            {
                // A null image is ignored and the current picture stays.
                if (image != null)
                {
                    _image.Source = this.ConvertToBitmapImage(image);
                }
            }
        }

        /// <summary>
        /// Gets or sets the tool tip text
        /// </summary>
        public string ToolTipText
        {
            // Returns null if the tooltip holds anything other than a string. Right after a set
            // from another thread it may still return the old text.
            get { return _image.Dispatcher.CheckAccess() ? _image.ToolTip as string : _image.Dispatcher.Invoke(new Func<string>(() => _image.ToolTip as string)) as string; }
            set { SetToolTipText(value); }
        }

        public string Text
        {
            get { return _text; }
            set { _text = value; }
        }

        /// <summary>
        /// Gets or sets the user-definable data
        /// </summary>
        public object Tag
        {
            get { return _tag; }
            set { _tag = value; }
        }

        /// <summary>
        /// Gets or sets the visibility of the item
        /// </summary>
        public bool Visible
        {
            // IsVisible is also false while the item is not yet shown or an ancestor is hidden, so
            // it can differ from the last value set.
            get { return _canvas.Dispatcher.CheckAccess() ? _canvas.IsVisible : _canvas.Dispatcher.Invoke(new Func<bool>(() => _canvas.IsVisible)); }
            set { this.SetVisibility(value); }
        }

        /// <summary>
        /// Gets or sets the popup active status (true if the pop-up menu in open)
        /// </summary>
        public bool PopupActive { get; set; }

        /// <summary>
        /// Set or gets the name of the plugin to start when the item is clicked
        /// </summary>
        public String PluginToStart
        {
            get
            {
                return _pluginToStart;
            }
            set
            {
                _pluginToStart = value;
            }
        }

        /// <summary>
        /// Gets or sets the pop-up menu
        /// </summary>
        public ContextMenuStrip ContextMenu
        {
            get
            {
                return _contextMenu;
            }
            set
            {
                _contextMenu = value;
                if (_contextMenu != null)
                {
                    _contextMenu.Font = new System.Drawing.Font("Arial", 12f, System.Drawing.FontStyle.Regular, GraphicsUnit.Point, ((System.Byte)(0)));
                    _contextMenu.Opened += new EventHandler(this._contextMenu_Opened);
                    _contextMenu.Closed += new ToolStripDropDownClosedEventHandler(this._contextMenu_Closed);
                }
            }
        }

        /// <summary>
        /// Gets or sets the task list
        /// </summary>
        public TaskListBaseForm TaskList
        {
            get
            {
                return _taskListForm;
            }
            set
            {
                _taskListForm = value;
            }
        }

        #endregion Properties

        #region QuickLaunchMenu methods

        /// <summary>
        /// Sets the severity and tool tip text of the item, sets the corresponding color of the drop shadow
        /// </summary>
        /// <param name="severity"></param>
        /// <param name="message"></param>
        /// <param name="mode">Animation type</param>
        public void SetSeverity(Severity severity, string message, AnimationType mode = AnimationType.BlinkAndPersist)
        {
            // The message replaces the tooltip text; ClearSeverity does not change the tooltip, so
            // this message stays.
            _animation.SetSeverity(severity, mode);
            this.ToolTipText = message;
        }

        /// <summary>
        /// Clears the severity of the item, sets the transparent colour of the drop shadow
        /// </summary>
        public void ClearSeverity()
        {
            _animation.ClearSeverity();
        }
   
        /// <summary>
        /// Activates the plugin to start for the item
        /// </summary>
        public void Click()
        {
                PluginAPI.RobView.API.Plugins.ActivatePlugin(_pluginToStart , null);
        }

        /// <summary>
        /// Shows the task list if one is set
        /// </summary>
        public void ShowTaskList()
        {
            // InvokeMethodDelegate takes no arguments, hence the null argument list.
            if (!_canvas.Dispatcher.CheckAccess())
            {
                _canvas.Dispatcher.BeginInvoke(new InvokeMethodDelegate(ShowTaskList), null);
            }
            else
            {
                // A form set through TaskList takes priority. Otherwise a default list is built
                // for the plugin named in PluginToStart. If no such plugin exists, or it is not a
                // RobViewPluginBase, nothing is shown.
                if (_taskListForm != null)
                {
                    // The item's offset inside the fixed quick-launch canvas is added to the
                    // window and host positions to get screen coordinates. Example: window Left
                    // 100, host Left 8, pos.X 70.6 gives Left 178, the fraction cut off by the int
                    // cast.
                    var pos = _canvas.TranslatePoint(new Point(0, 0), _parent.fixedQuickLaunchCanvas);
                    _taskListForm.Left = MainForm.theApp.Left + MainForm.theApp.QuickMenuHost.Left + (int)pos.X;
                    // The form's bottom edge is placed on the host's top edge, so the list opens
                    // directly above the menu bar. Example: window Top 50, host Top 600, form
                    // Height 200 gives Top 450.
                    _taskListForm.Top = MainForm.theApp.Top + MainForm.theApp.QuickMenuHost.Top - _taskListForm.Height;
                    _taskListForm.VisibleChanged += form_VisibleChanged;
                    _taskListForm.Show();
                }
                else
                {
                    RobViewPluginBase plugin = PluginAPI.RobView.API.Plugins.GetPluginByName(_pluginToStart) as RobViewPluginBase;

                    if (plugin != null)
                    {
                        // A new form is created on every call and is not stored in _taskListForm.
                        GUI.DefaultTaskListForm taskList = new GUI.DefaultTaskListForm();
                        taskList.Databind(plugin);
                        var pos = _canvas.TranslatePoint(new Point(0, 0), _parent.fixedQuickLaunchCanvas);
                        taskList.Left = MainForm.theApp.Left + MainForm.theApp.QuickMenuHost.Left + (int)pos.X;
                        taskList.Top = MainForm.theApp.Top + MainForm.theApp.QuickMenuHost.Top - taskList.Height;
                        taskList.VisibleChanged += form_VisibleChanged;
                        taskList.Show();
                    }
                }
            }
        }

        /// <summary>
        /// Event handler run when the task list is opened/closed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void form_VisibleChanged(object sender, EventArgs e)
        {
            var form = sender as Form;

            if (form != null)
            {
                form.FormClosed -= form_VisibleChanged;
                // PopupActive follows the form's Visible value: true when it is shown, false when
                // it is hidden.
                this.PopupActive = form.Visible;
            }
        }

        /// <summary>
        /// Event handler run when the context menu is opened
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _contextMenu_Opened(object sender, EventArgs e)
        {
            _contextMenu.Opened -= new EventHandler(this._contextMenu_Opened);
            // The handler detaches itself, so only the first opening of this menu runs it.
            this.PopupActive = true;
        }

        /// <summary>
        /// Event handler run when the context menu is closed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _contextMenu_Closed(object sender, ToolStripDropDownClosedEventArgs e)
        {
            // Like the Opened handler, this runs only for the first close of this menu.
            _contextMenu.Closed -= new ToolStripDropDownClosedEventHandler(this._contextMenu_Closed);
            this.PopupActive = false;
        }        

        #endregion QuickLaunchMenu methods
    }
}
