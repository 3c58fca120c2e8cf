/*
 * Hosts a horizontally scrollable strip of quick-launch items and keeps two parallel orderings in
 * step: the _items list and the Canvas children of quickLaunchPanel. Items are added and removed
 * through the internal methods, and their order can be saved to or restored from an XML file next
 * to the assembly. Panning works through panelTranslator: left-button drags, marker clicks and
 * resize events all go through MoveMenu, which clamps the offset and toggles the edge markers.
 * Left-button presses click an item unless the pointer moved, while right-button presses open its
 * context menu or task list. ShowMenu fades the control in or out and marshals itself onto the
 * dispatcher thread first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Xml.Linq;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.GUI;
using DRAVEVIO.Robotics.Paint.RobView.Replica;

namespace DRAVEVIO.Robotics.Paint.RobView.Menu.Main
{
    public partial class QuickLaunchMenu : UserControl
    {
        #region Class members

        /// <summary>
        /// True only between a left-button press on the panel and its release; stackPanel_MouseMove
        /// pans only while this is set.
        /// </summary>
        private bool _panning;
        private Point previousMousePosition;
        private bool _animatingFadeOut;
        private bool _animationStopped;
        /// <summary>
        /// Set on left-button press and cleared by any nonzero pan movement, so a release counts as
        /// a click only if the pointer did not move horizontally.
        /// </summary>
        private bool _click;
        /// <summary>
        /// The Image being dragged for reordering, captured on an Alt+right-button press.
        /// </summary>
        private Image _selectedItem;
        private Point _selectedItemStartPosition;
        private readonly string RootElement = "QuickLaunch";
        private readonly string ItemElement = "Item";
        private readonly string NameAttribute = "Name";
        private readonly string IndexAttribute = "Index";
        private List<IQuickLaunchItem> _items = new List<IQuickLaunchItem>();
        private readonly bool _dragDropEnabled;
        /// <summary>
        /// Relative to the directory of the assembly's manifest module, not to the working
        /// directory.
        /// </summary>
        private readonly string _itemOrderFileName = "Resources\\Settings\\QuickLaunch.xml";
        /// <summary>
        /// Gap in device-independent units that MakeEntireItemVisible leaves between an item and
        /// the canvas edge.
        /// </summary>
        private double _visibleMargin = 5;
        #endregion
        /// <summary>
        /// Used with Dispatcher.BeginInvoke to re-enter the marker and layout methods on the UI
        /// thread.
        /// </summary>
        private delegate void InvokeMethodDelegate();
        private delegate void ShowMenuDelegate(bool show);

        #region Constructor

        public QuickLaunchMenu()
        {
            InitializeComponent();
            this.Loaded += QuickLaunchMenu_Loaded;
        }
        #endregion

        public bool AnimatingFadeOut
        {
            get
            {
                return _animatingFadeOut;
            }
            set
            {
                _animatingFadeOut = value;
            }
        }

        #region Properties

        /// <summary>
        /// A read-only wrapper over the live list, so callers see later changes but cannot reorder
        /// it.
        /// </summary>
        internal System.Collections.ObjectModel.ReadOnlyCollection<IQuickLaunchItem> Items
        {
            get
            {
                return this._items.AsReadOnly();
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Converts the border's desired height from device-independent units to device pixels and
        /// rounds up. At 144 DPI the transform scales by 1.5, so a height of 33 becomes 49.5 and
        /// returns 50. If the control is not yet in a visual tree, a temporary HwndSource supplies
        /// the transform and is disposed right after.
        /// </summary>
        public int GetElementPixelHeight()
        {
            System.Windows.Media.Matrix m;

            var source = PresentationSource.FromVisual(this.topGridBorder);

            if (source != null)
            {
                m = source.CompositionTarget.TransformToDevice;
            }
            else
            {
                using (var SourceDummie = new System.Windows.Interop.HwndSource(new System.Windows.Interop.HwndSourceParameters()))
                    m = SourceDummie.CompositionTarget.TransformToDevice;            
            }

            topGridBorder.Measure(new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity));
            System.Windows.Size transformedSize = (System.Windows.Size)m.Transform((Vector)topGridBorder.DesiredSize);
            int resultHeight = (int)Math.Ceiling(transformedSize.Height);
            return resultHeight;
        }

        /// <summary>
        /// Runs MoveMenu(0) once layout exists, so the offset and marker states match the initial
        /// sizes.
        /// </summary>
        private void QuickLaunchMenu_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateMenuPosition();
        }

        /// <summary>
        /// Appends to both the list and the panel so their indices stay aligned, which
        /// InsertSelectedItemBefore and OrganizeVisualItems depend on.
        /// </summary>
        internal void AddQuickLaunchItem(IQuickLaunchItem item)
        {
            _items.Add(item);
            this.quickLaunchPanel.Children.Add(item.Canvas);
        }

        internal void RemoveQuickLaunchItem(IQuickLaunchItem item)
        {
            _items.Remove(item);
            this.quickLaunchPanel.Children.Remove(item.Canvas);
        }

        internal void SaveItemOrder()
        {
            // Resolves the settings file next to the assembly; the Resources\Settings directory
            // must already exist for File.Create to succeed.
            string path = System.IO.Path.GetDirectoryName(this.GetType().Assembly.ManifestModule.FullyQualifiedName);
            string filePath = Path.Combine(path, _itemOrderFileName);

            //Create file
            if (!File.Exists(filePath))
            {
                FileStream fs = null;// Fortify Scan/PSR-11: Resource leak: Stream
                try
                {
                    fs = File.Create(filePath);
                }
                finally
                {
                    if (fs != null)
                        fs.Close();
                }
            }

            // The StreamWriter in SaveItemOrderToFile replaces whatever the file holds with the
            // current order.
            this.SaveItemOrderToFile(filePath);
        }

        internal void LoadOrder()
        {
            string path = System.IO.Path.GetDirectoryName(this.GetType().Assembly.ManifestModule.FullyQualifiedName);
            string filePath = Path.Combine(path, _itemOrderFileName);

            // With no saved file, the current order in _items is kept as it is.
            if (File.Exists(filePath))
            {
                this.LoadItemOrderFromFile(filePath);
            }
        }

        /// <summary>
        /// Reads the whole document and closes the reader even if parsing throws; the exception
        /// still propagates to the caller.
        /// </summary>
        private XDocument LoadFile(string filePath)
        {
            XDocument xDoc = null;
            TextReader textReader = null;
            try
            {
                textReader = new StreamReader(filePath);
                xDoc = System.Xml.Linq.XDocument.Load(textReader);
            }
            finally
            {
                if (textReader != null)
                    textReader.Close();
            }
            return xDoc;
        }

        private void SaveItemOrderToFile(string filePath)
        {
#pragma warning disable CS0168
            XDocument xDoc = null;
#pragma warning restore CS0168
            XElement root = null;
            TextWriter fileWriter = null;
            try
            {
                xDoc = new XDocument();
                // The declaration marks the document as standalone.
                xDoc.Declaration = new System.Xml.Linq.XDeclaration("1.0", System.Text.Encoding.UTF8.EncodingName, "no");

                root = new XElement(RootElement);
                foreach (IQuickLaunchItem item in _items)
                {
                    // Each item is written as its Text plus its position, so restoring matches
                    // items by display text alone.
                    XElement xeGraph = new XElement(ItemElement, new XAttribute(NameAttribute, item.Text),
                        new XAttribute(IndexAttribute, _items.IndexOf(item)));
                    root.Add(xeGraph);
                }

                xDoc.Add(root);

                fileWriter = new StreamWriter(filePath);
                xDoc.Save(fileWriter, System.Xml.Linq.SaveOptions.None);
            }
            finally
            {
                if (fileWriter != null)
                {
                    fileWriter.Close();
                }
            }
        }

        /// <summary>
        /// Applies saved entries in file order, moving each matching item to its stored index;
        /// names not present in _items are skipped, and unmentioned items keep their relative
        /// order. Example: with A,B,C, an entry C at index 0 gives C,A,B, then A at index 1 leaves
        /// C,A,B. A non-numeric Index makes Int32.Parse throw.
        /// </summary>
        private void LoadItemOrderFromFile(string filePath)
        {
            XDocument xDoc;
            xDoc = LoadFile(filePath);
            XElement root = xDoc.Descendants(RootElement).FirstOrDefault();
            IEnumerable<XElement> childElements = root.Descendants(ItemElement);
            int index;
            XAttribute name;
            IQuickLaunchItem quickLaunchItem;
            foreach (XElement xe in childElements)
            {
                name = xe.Attribute(NameAttribute);
                index = Int32.Parse(xe.Attribute(IndexAttribute).Value);
                quickLaunchItem = _items.Where(x => x.Text == name.Value).FirstOrDefault();
                if (quickLaunchItem != null)
                {
                    // The clamp runs while the item is still in the list, so the bound is Count-1
                    // before removal, which equals the new Count after removal and keeps Insert in
                    // range.
                    index = EnsureValidIndex(index);
                    _items.Remove(quickLaunchItem);
                    _items.Insert(index, quickLaunchItem);
                }
            }

            // Only _items was reordered above, so the panel children are rebuilt to match it.
            OrganizeVisualItems();
        }

        /// <summary>
        /// Clamps into 0..Count-1; with four items, 7 becomes 3 and -2 becomes 0.
        /// </summary>
        private int EnsureValidIndex(int index)
        {
            if (index < 0)
            {
                index = 0;
            }

            if (_items.Count - 1 < index)
            {
                index = _items.Count - 1;
            }
            return index;
        }

        /// <summary>
        /// Clears the panel and re-adds every item Canvas in list order; when called off the UI
        /// thread it reschedules itself there and returns without waiting.
        /// </summary>
        private void OrganizeVisualItems()
        {
            if (!quickLaunchPanel.Dispatcher.CheckAccess())
            {
                quickLaunchPanel.Dispatcher.BeginInvoke(new InvokeMethodDelegate(this.OrganizeVisualItems));
                return;
            }
            this.quickLaunchPanel.Children.Clear();
            foreach (IQuickLaunchItem item in _items)
            {
                this.quickLaunchPanel.Children.Add(item.Canvas);
            }
        }

        /// <summary>
        /// Available width is the host width minus the start button and twice the combined left and
        /// right border thickness, floored at 0. With host 800, button 60 and borders 1 and 1, the
        /// width is 800 - 60 - 4 = 736.
        /// </summary>
        internal void UpdateMenuSize(int hostWidth)
        {
            // The handler detaches itself after the first resize, so each call re-clamps the pan
            // offset exactly once against the new width.
            this.fixedQuickLaunchCanvas.SizeChanged += new SizeChangedEventHandler(outerCanvas_SizeChanged);

            double width;
            width = hostWidth - this.startMenuButton.Width - (((this.topGridBorder.BorderThickness.Left + this.topGridBorder.BorderThickness.Right) * 2));
            if (width < 0)
            {
                width = 0;
            }
            this.fixedQuickLaunchCanvas.Width = width;
        }

        internal void ShowMenu(bool show)
        {
            if (!topGridBorder.Dispatcher.CheckAccess())
            {
                topGridBorder.Dispatcher.BeginInvoke(new ShowMenuDelegate(this.ShowMenu), show);
                return;
            }
            // Fading in only starts when the control is not visible; fading out also requires the
            // control to be visible and AllowFadeOut to permit it.
            if (show && this.Visibility != Visibility.Visible)
            {
                AnimateFadeIn();
            }
            else if (!show && this.Visibility == Visibility.Visible && AllowFadeOut())
            {
                AnimateFadeOut();
            }
        }

        /// <summary>
        /// Any item showing its context menu or task list blocks the fade-out, so the menu cannot
        /// vanish underneath an open popup.
        /// </summary>
        private bool AllowFadeOut()
        {
            bool result = true;

            foreach (var item in _items)
            {
                if (item.ContextMenu != null && item.ContextMenu.Visible || item.TaskList != null && item.TaskList.Visible)
                {
                    result = false;
                    break;
                }
            }

            return result;
        }

        // The storyboards are keyed resources of the XAML; x:Name there makes no field.
        private System.Windows.Media.Animation.Storyboard FormFadeIn { get { return (System.Windows.Media.Animation.Storyboard)FindResource("FormFadeIn"); } }
        private System.Windows.Media.Animation.Storyboard FormFadeOut { get { return (System.Windows.Media.Animation.Storyboard)FindResource("FormFadeOut"); } }

        /// <summary>
        /// Clearing _animationStopped here lets FormFadeOut_Completed collapse the control unless
        /// StopAnimatingFadeOut intervenes first.
        /// </summary>
        private void AnimateFadeOut()
        {
            this._animationStopped = false;
            this._animatingFadeOut = true;
            FormFadeOut.Begin();
        }

        private void AnimateFadeIn()
        {
            // Must be visible before the storyboard starts, otherwise the fade-in would animate an
            // element that is not shown.
            this.Visibility = Visibility.Visible;
            FormFadeIn.Begin();
        }
        /// <summary>
        /// Collapses the control only when the fade was not stopped, so a fade that was stopped and
        /// then completed leaves the menu shown.
        /// </summary>
        private void FormFadeOut_Completed(object sender, EventArgs e)
        {
            if (!_animationStopped)
            {
                this.Visibility = Visibility.Collapsed;
                _animatingFadeOut = false;
            }
        }
        private void FormFadeIn_Completed(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Cancels a running fade-out, restores full opacity on the border and sets the flag that
        /// makes the completion handler do nothing.
        /// </summary>
        internal void StopAnimatingFadeOut()
        {
            FormFadeOut.Stop();
            topGridBorder.Opacity = 1;
            _animatingFadeOut = false;
            _animationStopped = true;
        }

        /// <summary>
        /// Pans the strip so the item's scaled extent lies inside the canvas with _visibleMargin to
        /// spare. The item's RenderTransform must be a TransformGroup whose second child is a
        /// ScaleTransform. Example: left at -12 gives distLeft -17 and shifts the strip by +17, so
        /// the item starts at 5; right at 520 in a 500-wide canvas gives distRight 25 and shifts it
        /// by -25, so the item ends at 495.
        /// </summary>
        internal void MakeEntireItemVisible(Canvas item)
        {
            TransformGroup scaleGroup = item.RenderTransform as TransformGroup;
            ScaleTransform zoom = scaleGroup.Children[1] as ScaleTransform;
            double left;
            double right;
            double distLeft;
            double distRight;
            left = item.TranslatePoint(new Point(0, 0), fixedQuickLaunchCanvas).X;
            right = item.TranslatePoint(new Point(item.ActualWidth * zoom.ScaleX, 0), fixedQuickLaunchCanvas).X;
            if (left <= 0)
            {
                distLeft = left - this._visibleMargin;
                if (distLeft < 0)
                {
                    this.panelTranslator.X -= distLeft;
                }
                HideLeftMarker();
            }
            if (fixedQuickLaunchCanvas.ActualWidth < right)
            {
                distRight = right - fixedQuickLaunchCanvas.ActualWidth + this._visibleMargin;
                if (0 < distRight)
                {
                    this.panelTranslator.X -= distRight;
                }
                HideRightMarker();
            }
        }

        internal void UpdateMenuPosition()
        {
            this.MoveMenu(0);
        }

        /// <summary>
        /// Adds the movement, then clamps the offset between the minimum and 0. With a 500 canvas,
        /// an 800 panel and left 0, the minimum is -300. If the panel is narrower, for example 400,
        /// the minimum is +100; the first clamp raises X to 100 and the second resets it to 0, so
        /// the strip is pinned left and both markers hide.
        /// </summary>
        private void MoveMenu(double movement)
        {
            this.panelTranslator.X += movement;

            if (this.panelTranslator.X <= this.fixedQuickLaunchCanvas.ActualWidth - this.quickLaunchPanel.ActualWidth - Canvas.GetLeft(this.quickLaunchPanel))
            {
                this.panelTranslator.X = this.fixedQuickLaunchCanvas.ActualWidth - this.quickLaunchPanel.ActualWidth - Canvas.GetLeft(this.quickLaunchPanel);
                this.HideRightMarker();
            }
            else
            {
                this.ShowRightMarker();
            }

            // This check runs after the right-edge clamp, so it wins when the two bounds conflict.
            if (0 <= this.panelTranslator.X)
            {
                this.panelTranslator.X = 0;
                this.HideLeftMarker();
            }
            else
            {
                this.ShowLeftMarker();
            }
        }

        private void ShowRightMarker()
        {
            if (!rightMarker.Dispatcher.CheckAccess())
            {
                rightMarker.Dispatcher.BeginInvoke(new InvokeMethodDelegate(this.ShowRightMarker));
                return;
            }
            // Shows the marker only if content still extends past the right edge, and raises it
            // above the items.
            if (this.fixedQuickLaunchCanvas.ActualWidth - this.quickLaunchPanel.ActualWidth - Canvas.GetLeft(this.quickLaunchPanel) < this.panelTranslator.X)
            {
                this.rightMarker.Visibility = Visibility.Visible;
                Panel.SetZIndex(this.rightMarker, 1);
            }
        }

        private void HideRightMarker()
        {
            if (!rightMarker.Dispatcher.CheckAccess())
            {
                rightMarker.Dispatcher.BeginInvoke(new InvokeMethodDelegate(this.HideRightMarker));
                return;
            }
            // Lowering the z-order as well as hiding keeps the marker behind the items.
            Panel.SetZIndex(this.rightMarker, -1);
            this.rightMarker.Visibility = Visibility.Hidden;
        }

        private void ShowLeftMarker()
        {
            if (!leftMarker.Dispatcher.CheckAccess())
            {
                leftMarker.Dispatcher.BeginInvoke(new InvokeMethodDelegate(this.ShowLeftMarker));
                return;
            }
            // A negative offset means content is hidden off the left edge.
            if (this.panelTranslator.X < 0)
            {
                this.leftMarker.Visibility = Visibility.Visible;
                Panel.SetZIndex(this.leftMarker, 1);
            }
        }

        private void HideLeftMarker()
        {
            if (!leftMarker.Dispatcher.CheckAccess())
            {
                leftMarker.Dispatcher.BeginInvoke(new InvokeMethodDelegate(this.HideLeftMarker));
                return;
            }
            Panel.SetZIndex(this.leftMarker, -1);
            this.leftMarker.Visibility = Visibility.Hidden;
        }

        #region Events

        private void quickLaunchPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Capturing keeps move and up events arriving at the panel even when the pointer
            // leaves it during a pan.
            this.quickLaunchPanel.CaptureMouse();
            previousMousePosition = e.GetPosition(fixedQuickLaunchCanvas);
            _panning = true;
            _click = true;
        }

        private void quickLaunchPanel_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            quickLaunchPanel.ReleaseMouseCapture();
            _panning = false;
            if (_click)
            {
                ClickItem(e);
            }
            _click = false;
        }

        private void quickLaunchPanel_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Reordering requires _dragDropEnabled and either Alt key held; otherwise the right
            // button opens the hit item's context menu or, if it has none, its task list.
            if (_dragDropEnabled && (Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt)))
            {
                var hitTestPoint = e.GetPosition(quickLaunchPanel);
                _selectedItem = quickLaunchPanel.InputHitTest(hitTestPoint) as Image;
                if (_selectedItem != null)
                {
                    _selectedItem.CaptureMouse();
                    // A fresh TranslateTransform replaces the image's transform so that
                    // selectedItem_MouseMove can offset it horizontally.
                    _selectedItem.RenderTransform = new TranslateTransform();
                    _selectedItemStartPosition = e.GetPosition(quickLaunchPanel);
                    _selectedItem.MouseMove += new MouseEventHandler(selectedItem_MouseMove);
                }
            }
            else
            {
                Point point = e.GetPosition(quickLaunchPanel);
                Image clickedImage = quickLaunchPanel.InputHitTest(point) as Image;
                if (clickedImage != null)
                {
                    // Both the static and the animation image map back to the same item.
                    IQuickLaunchItem item = _items.Where(x => x.Image == clickedImage || x.AnimationImage == clickedImage).FirstOrDefault();
                    if (item != null)
                    {
                        if (item.ContextMenu != null)
                        {
                            Point screenPoint = quickLaunchPanel.PointToScreen(point);
                            // Screen coordinates are truncated to integers for the System.Drawing
                            // point that the context menu expects.
                            System.Drawing.Point drawingPoint = new System.Drawing.Point((int)screenPoint.X,
                                (int)(quickLaunchPanel.PointToScreen(point)).Y);
                            item.ContextMenu.Show(drawingPoint);
                        }
                        else
                        {
                            item.ShowTaskList();
                        }
                    }
                }
            }
        }

        private void selectedItem_MouseMove(object sender, MouseEventArgs e)
        {
            if (_selectedItem != null)
            {
                // Only the horizontal offset from the press position is applied, so the image
                // slides along the strip.
                var deltaX = e.GetPosition(quickLaunchPanel).X - _selectedItemStartPosition.X;
                var translateTransform = _selectedItem.RenderTransform as TranslateTransform;
                translateTransform.X = deltaX;
            }
        }

        private void quickLaunchPanel_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_dragDropEnabled && (Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt)))
            {
                // Drops the dragged item before the first Canvas whose left edge lies to the right
                // of the dragged image's left edge; if there is none, it goes to the end.
                var selectedItemLocation = _selectedItem.TranslatePoint(new Point(0, 0), quickLaunchPanel);
                bool itemInserted = false;
                foreach (object canvas in quickLaunchPanel.Children)
                {
                    var item = canvas as Canvas;
                    if (item != null)
                    {
                        var location = item.TranslatePoint(new Point(0, 0), quickLaunchPanel);
                        if (location.X > selectedItemLocation.X)
                        {
                            InsertSelectedItemBefore(item);
                            itemInserted = true;
                            break;
                        }
                    }
                }

                if (!itemInserted)
                {
                    InsertSelectedItemBefore(null);
                }

                // Ends the drag by releasing capture and detaching the move handler.
                _selectedItem.ReleaseMouseCapture();
                _selectedItem.MouseMove -= new MouseEventHandler(selectedItem_MouseMove);
            }
        }

        private void InsertSelectedItemBefore(Canvas canvas)
        {
            Canvas itemCanvas = _selectedItem.Parent as Canvas;
            if (itemCanvas != null)
            {
                // Removes the drag offset so the item sits at its new slot with no leftover shift.
                _selectedItem.RenderTransform = null;

                var quickLaunchItem = _items.Where(x => x.Canvas == itemCanvas).FirstOrDefault();
                if (quickLaunchItem != null)
                {
                    _items.Remove(quickLaunchItem);
                    quickLaunchPanel.Children.Remove(itemCanvas);

                    // The index is read from the panel after the removal, and _items gets the same
                    // index, which assumes both collections held the same order beforehand.
                    var index = GetIndex(canvas);

                    quickLaunchPanel.Children.Insert(index, itemCanvas);
                    _items.Insert(index, quickLaunchItem);
                }
            }
        }

        /// <summary>
        /// A null target means append, so the current child count is returned.
        /// </summary>
        private int GetIndex(Canvas canvas)
        {
            if (canvas != null)
            {
                return quickLaunchPanel.Children.IndexOf(canvas);
            }
            return quickLaunchPanel.Children.Count;
        }

        private void ClickItem(MouseButtonEventArgs e)
        {
            Point point = e.GetPosition(quickLaunchPanel);
            Image clickedImage = quickLaunchPanel.InputHitTest(point) as Image;
            if (clickedImage != null)
            {
                IQuickLaunchItem item = _items.Where(x => x.Image == clickedImage || x.AnimationImage == clickedImage).FirstOrDefault();
                if (item != null)
                {
                    item.Click();

                }
            }
        }

        /// <summary>
        /// Each move shifts the strip by the horizontal change since the last event and then
        /// records the new position. Events are always marked handled, even when not panning.
        /// </summary>
        private void stackPanel_MouseMove(object sender, MouseEventArgs e)
        {
            if (_panning)
            {
                if (this.quickLaunchPanel.IsMouseCaptured)
                {
                    double deltaX;
                    deltaX = (e.GetPosition(this.fixedQuickLaunchCanvas).X) - (previousMousePosition.X);
                    this.MoveMenu(deltaX);
                    previousMousePosition = e.GetPosition(this.fixedQuickLaunchCanvas);
                    if (deltaX != 0)
                    {
                        _click = false;
                    }
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// One-shot handler attached by UpdateMenuSize: re-clamps the offset to the new canvas
        /// width, then detaches.
        /// </summary>
        private void outerCanvas_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.MoveMenu(0);
            this.fixedQuickLaunchCanvas.SizeChanged -= new SizeChangedEventHandler(outerCanvas_SizeChanged);
        }
        #endregion

        internal void SetItemZIndex(Canvas item, int index)
        {
            Panel.SetZIndex(item, index);
        }

        /// <summary>
        /// True as soon as any item reports an active popup; false for an empty list.
        /// </summary>
        internal bool MenuItemPopupVisible()
        {
            bool itemPopupVisible = false;
            foreach (IQuickLaunchItem item in _items)
            {
                if (item.PopupActive)
                {
                    itemPopupVisible = true;
                    break;
                }
            }
            return itemPopupVisible;
        }

        #endregion

        /// <summary>
        /// Each marker click scrolls 25 units, with the usual clamping in MoveMenu.
        /// </summary>
        private void leftMarker_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            MoveMenu(25);
        }

        private void rightMarker_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            MoveMenu(-25);
        }
    }

}
