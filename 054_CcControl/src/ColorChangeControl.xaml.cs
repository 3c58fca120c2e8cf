/*
 * Shows a routine from a `CcRoutineVM` DataContext either as a graphical signal grid or as RW5
 * text in a hosted FastColoredTextBox, and also offers a settings view for editing the signal
 * list. Text mode fills the editor from `ToRwString`. Going back to the grid compiles the text
 * through `Facade`, writes problems into `ParserMessages`, and pushes the parsed model into the
 * routine only if compilation succeeds. Mouse handlers on the grid's scroller turn presses, moves
 * and releases into click, drag and context-menu commands on the routine view model, all in the
 * coordinate space of the signal items control. Settings mode swaps the content template to "Rows"
 * and builds a `ConfigVM`; OK and cancel swap back to "ccGrid" and raise `ConfigUpdated` and
 * `ControlUpdate` for the parent.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Forms.Integration;
using System.Windows.Input;
using System.Windows.Media;
using CcControl.ViewModel;
using CcControl.ViewModel.Commands;
using FastColoredTextBoxNS;
using Parsers;
using CcControl.Model;

namespace CcControl
{
    /// <summary>
    /// Interaction logic for ColorChangeControl.xaml
    /// </summary>
    public partial class ColorChangeControl : UserControl, IDisposable
    {
        /// <summary>
        /// True from `GoToSettingsMode` until `ToGraphicalMode` runs, which happens on OK, cancel
        /// or `ClearOldData`.
        /// </summary>
        private bool _settingsMode;

        /// <summary>
        /// Windows Forms editor created in `SetupTextControl`, hosted in wfhCode, and released in
        /// `Dispose`.
        /// </summary>
        private FastColoredTextBox _fastTextBox;
        /// <summary>
        /// Starts true; only `GoToTextMode` sets it false, and `GoToGraphicalMode` or
        /// `ClearOldData` set it back.
        /// </summary>
        private bool _inGraphicalMode = true;

        /// <summary>
        /// Shared by all instances; `Rw5Coloring` clears and reapplies these four styles on every
        /// text change.
        /// </summary>
        private static TextStyle BlueStyle = new TextStyle(System.Drawing.Brushes.Blue, null, System.Drawing.FontStyle.Regular);
        private static TextStyle MagentaStyle = new TextStyle(System.Drawing.Brushes.Magenta, null, System.Drawing.FontStyle.Regular);
        private static TextStyle GreenStyle = new TextStyle(System.Drawing.Brushes.Green, null, System.Drawing.FontStyle.Italic);
        private static TextStyle BrownStyle = new TextStyle(System.Drawing.Brushes.Brown, null, System.Drawing.FontStyle.Italic);
        private bool _allowTextView = true;
        /// <summary>
        /// Time per grid block; `UpdateTimeLineEnd` multiplies the number of visible blocks by it.
        /// </summary>
        private double _blockSize = 0.5;
        /// <summary>
        /// Null outside settings mode; built by `CreateConfigVm`, dropped by `CancelSettingsMode`
        /// and `ClearOldData`, but kept after OK.
        /// </summary>
        private ConfigVM _configVm;

        private Facade _facade = new Facade();

        /// <summary>
        /// Cleared at the start of every compile; if the setter replaces it, later compiles write
        /// into the new collection.
        /// </summary>
        private ObservableCollection<ParserMessage> _parserMessages = new ObservableCollection<ParserMessage>();

        public event EventHandler ControlUpdate;

        /// <summary>Fire when user has changed setting.</summary>
        public event EventHandler<ConfigEventArgs> ConfigUpdated;
        /// <summary>
        /// Recorded on right press relative to the signal items control, so context-menu commands
        /// target the signal under that point.
        /// </summary>
        private Point _posWhenRightClick;

        /// <summary>
        /// `SetupTextControl` must follow `InitializeComponent` because it assigns into wfhCode,
        /// which the XAML creates.
        /// </summary>
        public ColorChangeControl()
        {
            InitializeComponent();
            SetupTextControl();
            DataContextChanged += ColorChangeControl_DataContextChanged;
            _timeLineVm = new TimeLineVm(this);
        }

        public bool InSettingsMode
        {
            get { return _settingsMode; }
        }

        /// <summary>
        /// Only `GoToTextMode` reads this; turning it off does not leave text mode if already
        /// there.
        /// </summary>
        public bool AllowTextView
        {
            get { return _allowTextView; }
            set { _allowTextView = value; }
        }

        public ObservableCollection<ParserMessage> ParserMessages
        {
            get { return _parserMessages; }
            set { _parserMessages = value; }
        }

        public bool InGraphicalMode
        {
            get { return _inGraphicalMode; }
        }

        /// <summary>
        /// Setting pushes the value to the routine (if any) and the timeline, then recomputes the
        /// timeline end so the visible range matches the new block size.
        /// </summary>
        public double BlockSize
        {
            get { return _blockSize; }
            set
            {
                _blockSize = value;
                if (CcRoutine != null)
                {
                    CcRoutine.BlockSize = _blockSize;
                }
                _timeLineVm.BlockSize = _blockSize;
                UpdateTimeLineEnd();
            }
        }

        public TimeLineVm TimeLine
        {
            get { return _timeLineVm; }
        }

        /// <summary>
        /// Null whenever DataContext is not a `CcRoutineVM`; most handlers return early in that
        /// case.
        /// </summary>
        public CcRoutineVM CcRoutine
        {
            get { return DataContext as CcRoutineVM; }
        }

        /// <summary>
        /// Holds whatever the editor last received or the user typed; graphical edits do not
        /// refresh it.
        /// </summary>
        public string CurrentRoutineText
        {
            get { return _fastTextBox.Text; }
        }

        public ConfigVM ConfigVm
        {
            get { return _configVm; }
        }


        	#region mode transitions
		/// <summary>
		/// Returns false without any change when there is no routine, text view is disallowed, or
		/// text mode is already active. Clearing undo stops the user from undoing back into earlier
		/// text. Compiling immediately fills `ParserMessages` before any typing.
		/// </summary>
		public bool GoToTextMode()
        {
            if (CcRoutine == null || !_allowTextView || !_inGraphicalMode)
            {
                return false;
            }

            _inGraphicalMode = false;

            if (CcRoutine != null)
            {
                _fastTextBox.Text = CcRoutine.ToRwString();
                _fastTextBox.ClearUndo();
                CompileTextAndBuildModel(); // to get autocorrection and syntax check running on startup
            }
            contentControlGrid.Visibility = Visibility.Hidden;
            contentTextView.Visibility = Visibility.Visible;
            return true;
        }

		/// <summary>
		/// Compiles before touching the model; on failure it stays in text mode, returns false and
		/// leaves the errors in `ParserMessages`. On success `UpdateModel` reparses the text into
		/// the routine, and the parent is notified before the grid is shown again.
		/// </summary>
		public bool GoToGraphicalMode()
        {
            if (_inGraphicalMode)
            {
                return false;
            }

            // need to compile before setting mode, otherwise CcRoutine.Mode would 
            // raise error inside  compile when switching from rw5 to lua, because the parsed routine 
            // is of type rw5
            if (CcRoutine != null)
            {
                if (!CompileTextAndBuildModel())
                {
                    // Keeps the control in text mode so the user can fix the reported errors.
                    _inGraphicalMode = false;
                    return false;
                }
                UpdateModel();
                FireControlUpdate();
                contentControlGrid.Visibility = Visibility.Visible;
                contentTextView.Visibility = Visibility.Hidden;
            }

            _inGraphicalMode = true;
            return true;

        }

        #endregion

        	#region settings
		
		/// <summary>
		/// Does nothing without a routine. The `ConfigVM` is built from the routine's current
		/// signals, and the optional list feeds `SetSignalList`. Swapping the template to "Rows"
		/// replaces the grid, so grid-only lookups such as `GetItemsControl` find nothing while
		/// settings are shown.
		/// </summary>
		public void GoToSettingsMode(IEnumerable<string> availableSignals)
        {
            if (CcRoutine == null)
            {
                return;
            }

            _settingsMode = true;

            CreateConfigVm();
            if (availableSignals != null)
            {
                ConfigVm.SetSignalList(availableSignals);
            }

            contentControlGrid.ContentTemplate = Resources["Rows"] as DataTemplate;
        }

        public void GoToSettingsMode()
        {
            GoToSettingsMode(null);
        }

        /// <summary>
        /// Setting DataContext to null raises `DataContextChanged`, which recomputes the timeline
        /// end with no routine. The control then returns to an empty grid view with the settings
        /// template removed.
        /// </summary>
        public void ClearOldData()
        {
            DataContext = null;
            _configVm = null;
            _fastTextBox.Text = string.Empty;

            _inGraphicalMode = true;
            contentControlGrid.Visibility = Visibility.Visible;
            contentTextView.Visibility = Visibility.Hidden;
            ToGraphicalMode();
        }

        private void CreateConfigVm()
        {
            _configVm = new ConfigVM(GetConfigSignalVMs());
        }

        /// <summary>
        /// Wraps each routine signal in a `ConfigSignalVM`, keeping the routine's order; callers
        /// ensure `CcRoutine` is not null.
        /// </summary>
        private IEnumerable<ConfigSignalVM> GetConfigSignalVMs()
        {
            var availableSignals = new List<ConfigSignalVM>();

            foreach (SignalVM signal in CcRoutine.Signals)
            {
                availableSignals.Add(new ConfigSignalVM(signal));
            }

            return availableSignals;
        }

        /// <summary>
        /// Dropping `ConfigVM` without calling `EndEdit` discards the settings edits.
        /// </summary>
        public void CancelSettingsMode()
        {
            ToGraphicalMode();
            _configVm = null;
        }

        #endregion

        /// <summary>
        /// Affects only the settings/grid template choice; it leaves `_inGraphicalMode` and the
        /// text/grid visibility alone.
        /// </summary>
        private void ToGraphicalMode()
        {
            _settingsMode = false;
            contentControlGrid.ContentTemplate = Resources["ccGrid"] as DataTemplate;
        }

        
        /// <summary>
        /// Each run of four spaces becomes one tab before parsing, e.g. eight leading spaces become
        /// two tabs. Only RW5 routines are updated; other modes leave the model untouched.
        /// </summary>
        private void UpdateModel()
        {
            string rwText = _fastTextBox.Text;
            rwText = rwText.Replace("    ", "\t");
            if (CcRoutine.Mode == RwMode.RW5)
            {
                CcControl.Model.CcRoutine routineModel = _facade.ParseRoutineText(rwText, ccSequenceType.RW5);


                CcRoutine.UpdateModel(routineModel);
            }
        }

        /// <summary>
        /// Two stages. First, `ParseForErrors` checks syntax. If that is clean, a full parse
        /// follows, and any auto-correct errors left unsolved fail the compile. Returns true only
        /// when both stages are clean, adding a "No syntax error" entry at location 0. Non-RW5
        /// modes return false with an empty message list. Callers must check `CcRoutine` first.
        /// </summary>
        public bool CompileTextAndBuildModel()
        {
            _parserMessages.Clear();
            string rwText = _fastTextBox.Text;
            if (CcRoutine.Mode == RwMode.RW5)
            {
                IEnumerable<ParserMessage> problems = _facade.ParseForErrors(rwText);
                // `problems` is enumerated here and again below when copying it into the message
                // list.
                if (problems.Count() == 0)
                {
                    CcControl.Model.CcRoutine routineModel = _facade.ParseRoutineText(rwText, ccSequenceType.RW5);
                    // Errors the parser already auto-corrected do not block; only unsolved ones
                    // are reported, with their locations.
                    if (routineModel.ErrorList.Any(e => !e.Solved))
                    {
                        foreach (AutoCorrectError error in routineModel.ErrorList.Where(e => !e.Solved))
                        {
                            _parserMessages.Add(new ParserMessage(error.Message, error.ParserLocation));
                        }
                        return false;
                    }

                    _parserMessages.Add(new ParserMessage("No syntax error", new Parsers.Location(0, 0, 0)));
                    return true;
                }

                foreach (ParserMessage parserMessage in problems)
                {
                    _parserMessages.Add(parserMessage);
                }
            }
            return false;
        }

        private void ColorChangeControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UpdateTimeLineEnd();
        }

        /// <summary>
        /// Returns silently when the template has no `ContentPresenter` yet or no element named
        /// "Scroller"; otherwise it uses the scroller's current width.
        /// </summary>
        private void UpdateTimeLineEnd()
        {
            ContentPresenter contentPresenter = FindVisualChild<ContentPresenter>(contentControlGrid);
            if (contentPresenter == null)
            {
                return;
            }
            var scroller = contentControlGrid.ContentTemplate.FindName("Scroller", contentPresenter) as ScrollViewer;
            if (scroller != null)
            {
                UpdateTimeLineEnd(scroller.ActualWidth);
            }
        }

        /// <summary>
        /// Presses within `SystemParameters.ScrollWidth` of the right or bottom edge land on a
        /// scrollbar and are ignored. For example, with a width of 500 and a ScrollWidth of 17, any
        /// X above 483 is skipped. The start point is taken relative to the items control so it
        /// matches the coordinates used by `ClickAt`, `StartDrag` and `UpdateDrag`.
        /// </summary>
        private void Scroller_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (CcRoutine == null)
            {
                return;
            }

            var scroller = sender as ScrollViewer;
            // dont check length on scroller to get the real data, because it might get changed after the drag.
            Point posInScroller = e.GetPosition(scroller);
            if (posInScroller.Y > scroller.ActualHeight - SystemParameters.ScrollWidth || posInScroller.X > scroller.ActualWidth - SystemParameters.ScrollWidth)
            {
                // clicked on a scrollbar so ignore
                return;
            }
            _inDragMode = true;

            ItemsControl signalListControl = GetItemsControl();
            _startPoint = e.GetPosition(signalListControl);
        }

        /// <summary>
        /// A release less than 5 units from the press counts as a click at the press point. For
        /// example, a press at (100,40) and a release at (103,43) are about 4.24 apart, so this is
        /// a click. Longer moves finish a drag if one is under way. Drag mode is always cleared.
        /// </summary>
        private void Scroller_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (CcRoutine == null)
            {
                return;
            }

            ItemsControl signalListControl = GetItemsControl();
            Point endPoint = e.GetPosition(signalListControl);

            if (Point.Subtract(endPoint, _startPoint).Length < 5)
            {
                CcRoutine.ClickAt(_startPoint);
            }
            else if (_inDragMode && CcRoutine.InDrag)
            {
                // see if we are in the middle of a drag command
                CcRoutine.FinishDrag();
            }

            _inDragMode = false;
        }

        /// <summary>
        /// Without a pressed button, this only switches the cursor to `SizeWE` where a drag could
        /// start. `Mouse.OverrideCursor` applies to the whole application. While pressed, the first
        /// move tries `StartDrag` at the press point; if that fails, later moves try again, and
        /// once started each move calls `UpdateDrag`.
        /// </summary>
        private void Scroller_MouseMove(object sender, MouseEventArgs e)
        {
            if (CcRoutine == null)
            {
                return;
            }

            if (!_inDragMode)
            {
                ItemsControl signalListControl = GetItemsControl();
                Point scrollerPos = e.GetPosition(signalListControl);
                // wasn't dragging so check if there is a drag command to display
                if (CcRoutine.IsDragAllowed(scrollerPos))
                {
                    Mouse.OverrideCursor = Cursors.SizeWE;
                }
                else
                {
                    Mouse.OverrideCursor = Cursors.Arrow;
                }

                return;
            }

            ItemsControl signalListControl_ = GetItemsControl();
            Point posInScroller = e.GetPosition(signalListControl_);

            if (CcRoutine.InDrag)
            {
                CcRoutine.UpdateDrag(posInScroller);
            }
            else
            {
                if (CcRoutine.StartDrag(_startPoint))
                {
                    CcRoutine.UpdateDrag(posInScroller);
                }
            }
        }

        /// <summary>
        /// Leaving the canvas cancels a drag both here and in the routine, so a release outside
        /// cannot finish it.
        /// </summary>
        private void selectionCanvas_MouseLeave(object sender, MouseEventArgs e)
        {
            if (CcRoutine == null)
            {
                return;
            }

            CancelDrag();
        }

        private void CancelDrag()
        {
            _inDragMode = false;
            CcRoutine.CancelDrag();
        }


        /// <summary>
        /// Returns null if the current template has no "itemsControlSignal".
        /// </summary>
        private ItemsControl GetItemsControl()
        {
            ContentPresenter contentPresenter = FindVisualChild<ContentPresenter>(contentControlGrid);
            return contentControlGrid.ContentTemplate.FindName("itemsControlSignal", contentPresenter) as ItemsControl;
        }


        /// <summary>
        /// Depth-first search that checks each child before descending into it, returning the first
        /// descendant of the requested type, or null if none exists.
        /// </summary>
        private childItem FindVisualChild<childItem>(DependencyObject obj)
            where childItem : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                if (child != null)
                {
                    var item = child as childItem;
                    if (item != null)
                    {
                        return item;
                    }
                }
                childItem childOfChild = FindVisualChild<childItem>(child);
                if (childOfChild != null)
                {
                    return childOfChild;
                }
            }
            return null;
        }

        private TimeLineVm _timeLineVm;
        /// <summary>
        /// True between a left press outside the scrollbars and the release or a cancel.
        /// </summary>
        private bool _inDragMode;
        /// <summary>
        /// Press position in items-control coordinates, reused by release and move.
        /// </summary>
        private Point _startPoint;

        /// <summary>
        /// Keeps the header scrollers in line with the main grid: the signal names follow the
        /// vertical offset and the timeline follows the horizontal offset. Both named elements must
        /// exist in the current template.
        /// </summary>
        private void Scroller_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            ScrollViewer scroller = sender as ScrollViewer;
            ContentPresenter contentPresenter = FindVisualChild<ContentPresenter>(contentControlGrid);
            var scrollerSignals = contentControlGrid.ContentTemplate.FindName("scrollSignal", contentPresenter) as ScrollViewer;
            var scrollerTimeLine = contentControlGrid.ContentTemplate.FindName("scrollTimeLine", contentPresenter) as ScrollViewer;

            scrollerSignals.ScrollToVerticalOffset(scroller.VerticalOffset);
            scrollerTimeLine.ScrollToHorizontalOffset(scroller.HorizontalOffset);
        }

        private void Scroller_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            double controlWidth = e.NewSize.Width;
            UpdateTimeLineEnd(controlWidth);
        }

        /// <summary>
        /// The end is the larger of what fills the visible width and the sequence end plus 5.
        /// Example: a width of 500 at 25 per block gives 20 blocks × 0.5 = 10; a sequence end of 12
        /// gives 17, so 17 is used. Without a routine model, the visible-width value is used.
        /// </summary>
        private void UpdateTimeLineEnd(double controlWidth)
        {
            const double TimeRectWidth = 25;
            double endByCursor = 0;
            if (CcRoutine != null && CcRoutine.Model != null)
            {
                endByCursor = CcRoutine.SequenceEndTime + 5;
            }

            double endByWindowSize = controlWidth / TimeRectWidth * BlockSize; // = the amount of blocks visible * size per block

            _timeLineVm.TimeLineEnd = endByWindowSize > endByCursor ? endByWindowSize : endByCursor;
        }

        #region text view methods

        private void SetupTextControl()
        {
            _fastTextBox = new FastColoredTextBox();
            _fastTextBox.TextChanged += _fastTextBox_TextChanged;
            wfhCode.Child = _fastTextBox;
        }

        /// <summary>
        /// Only RW5 routines get highlighting; other modes leave the text unstyled.
        /// </summary>
        private void _fastTextBox_TextChanged(object sender, FastColoredTextBoxNS.TextChangedEventArgs e)
        {
            if (CcRoutine != null && CcRoutine.Mode == RwMode.RW5)
            {
                Rw5Coloring(e);
            }
        }

        /// <summary>
        /// Bracket matching is limited to parentheses, and '\x0' switches off the second bracket
        /// pair. Styles are cleared only in the changed range, then comments (from '!' to end of
        /// line), strings, numbers (decimal, exponent, suffix or hex) and case-insensitive keywords
        /// are reapplied there.
        /// </summary>
        private void Rw5Coloring(FastColoredTextBoxNS.TextChangedEventArgs e)
        {
            _fastTextBox.LeftBracket = '(';
            _fastTextBox.RightBracket = ')';
            _fastTextBox.LeftBracket2 = '\x0';
            _fastTextBox.RightBracket2 = '\x0';

            e.ChangedRange.ClearStyle(BlueStyle, MagentaStyle, GreenStyle, BrownStyle);

            //comment highlighting
            e.ChangedRange.SetStyle(GreenStyle, "!.*$", RegexOptions.Multiline);

            //string highlighting
            e.ChangedRange.SetStyle(BrownStyle, @"""""|@""""|''|@"".*?""|(?<!@)(?<range>"".*?[^\\]"")|'.*?[^\\]'");

            //number highlighting
            e.ChangedRange.SetStyle(MagentaStyle, @"\b\d+[\.]?\d*([eE]\-?\d+)?[lLdDfF]?\b|\b0x[a-fA-F\d]+\b");

            //keyword highlighting
            e.ChangedRange.SetStyle(BlueStyle, @"\b(TASK|LOCAL|PERS|CONST|VAR|INOUT|ALIAS|GOTO|RETURN|RAISE|EXIT|RETRY|TRYNEXT|CONNECT|WITH|IF|THEN|ELSEIF|ELSE|ENDIF|FOR|FROM|TO|STEP|DO|ENDFOR|WHILE|ENDWHILE|TEST|CASE|DEFAULT|ENDTEST|BACKWARD|ERROR|UNDO|MODULE|ENDMODULE|PROC|ENDPROC|RECORD|ENDRECORD|FUNC|ENDFUNC|TRAP|ENDTRAP)", RegexOptions.IgnoreCase);
        }

        #endregion

        #region context menu methods

        private ScrollViewer GetScroller()
        {
            ContentPresenter contentPresenter = FindVisualChild<ContentPresenter>(contentControlGrid);
            return contentControlGrid.ContentTemplate.FindName("Scroller", contentPresenter) as ScrollViewer;
        }

        /// <summary>
        /// Searches only the scroller context menu's top-level items by `Name`, skipping entries
        /// that are not `MenuItem`s; returns null if none matches.
        /// </summary>
        private MenuItem GetMenuItem(string name)
        {
            ScrollViewer scroller = GetScroller();
            foreach (object item in scroller.ContextMenu.Items)
            {
                var menuItem = item as MenuItem;
                if (menuItem != null && menuItem.Name.Equals(name))
                {
                    return menuItem;
                }
            }
            return null;
        }

        /// <summary>
        /// Makes the item checkable before ticking it; a null item is ignored.
        /// </summary>
        private void AddTickToMenu(MenuItem item)
        {
            if (item != null)
            {
                item.IsCheckable = true;
                item.IsChecked = true;
            }
        }

        private void RemoveTickOnMenu(MenuItem item)
        {
            item.IsChecked = false;
        }

        /// <summary>
        /// Each menu command targets the signal under the right-click point and runs through
        /// `CcRoutine.Execute` with a command from `CommandFactory`.
        /// </summary>
        private void mnuDelete_Click(object sender, RoutedEventArgs e)
        {
            SetTmSignalVm setTmSignal = GetSetTmAtRightClick();
            var deleteCommand = CommandFactory.GetDeleteCommand(setTmSignal);
            CcRoutine.Execute(deleteCommand);
        }

        private void mnuWait_Click(object sender, RoutedEventArgs e)
        {
            SetTmSignalVm setTmSignal = GetSetTmAtRightClick();
            // Passes the negation of the current `Wait` flag, so each click toggles it.
            var waitCommand = CommandFactory.GetWaitCommand(setTmSignal, !setTmSignal.Wait);
            CcRoutine.Execute(waitCommand);
        }

        private void mnuReset_Click(object sender, RoutedEventArgs e)
        {
            SetTmSignalVm setTmSignal = GetSetTmAtRightClick();
            // Toggles `Reset` the same way the wait item toggles `Wait`.
            var resetCommand = CommandFactory.GetResetCommand(setTmSignal, !setTmSignal.Reset);
            CcRoutine.Execute(resetCommand);
        }

        /// <summary>
        /// Opens a modal dialog bound to the target signal; only an explicit true result issues a
        /// change command, while cancel or close leaves the signal as it was.
        /// </summary>
        private void mnuSetValue_Click(object sender, RoutedEventArgs e)
        {
            var window = new SetValueWindow();
            SetTmSignalVm setTmSignal = GetSetTmAtRightClick();
            window.DataContext = setTmSignal;
            bool? result = window.ShowDialog();
            if (result.HasValue && result.Value)
            {
                var changeCommand = CommandFactory.GetChangeValueCommand(setTmSignal, window.NewValue);
                CcRoutine.Execute(changeCommand);
            }
        }

        /// <summary>
        /// Uses the same items-control coordinates as the left-button handlers. Focusing the
        /// scroller lets it receive keyboard input.
        /// </summary>
        private void Scroller_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            ItemsControl signalListControl = GetItemsControl();
            _posWhenRightClick = Mouse.GetPosition(signalListControl);

            // need to focus the scroller so that we can check for keyboard actions
            var scroller = sender as ScrollViewer;
            scroller.Focus();
        }

        /// <summary>
        /// Marking the event handled suppresses the menu when there is no routine or no signal
        /// under the click. Otherwise the Wait and Reset ticks are synced to that signal before the
        /// menu shows.
        /// </summary>
        private void ContextMenu_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            if (CcRoutine == null)
            {
                e.Handled = true;
                return;
            }
            SetTmSignalVm signalVm = GetSetTmAtRightClick();

            if (signalVm != null)
            {
                if (signalVm.Wait)
                    AddTickToMenu(GetMenuItem("mnuWait"));
                else
                    RemoveTickOnMenu(GetMenuItem("mnuWait"));

                if (signalVm.Reset)
                    AddTickToMenu(GetMenuItem("mnuReset"));
                else
                    RemoveTickOnMenu(GetMenuItem("mnuReset"));
            }
            e.Handled = signalVm == null;
        }

        /// <summary>
        /// Can return null; the menu only opens, and so its handlers only run, after a non-null
        /// result here.
        /// </summary>
        private SetTmSignalVm GetSetTmAtRightClick()
        {
            return CcRoutine.GetSetTmSignalAt(_posWhenRightClick);
        }
        #endregion

        #region Dispose
        /// <summary>
        /// Detaches the text-change handler and disposes the hosted editor; there is no finalizer.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _fastTextBox.TextChanged -= _fastTextBox_TextChanged;
                _fastTextBox.Dispose();
            }
        }
        #endregion

        #region setting methods

        /// <summary>
        /// Invalid names keep the user in settings with a message. Otherwise the edits are
        /// committed with `EndEdit` and `ConfigUpdated` carries the `ConfigVm`. Either way, the
        /// grid returns and the parent gets `ControlUpdate`.
        /// </summary>
        private void btnSettingOk_Click(object sender, RoutedEventArgs e)
        {
            if (ConfigVm != null)
            {
                if(!ConfigVm.IsValid())
                {
                    MessageBox.Show("All signals need to have a non empty unique name", "Check signal names");
                    return;
                }
                ConfigVm.EndEdit();
                FireConfigUpdate();
            }
            
            ToGraphicalMode();
            FireControlUpdate();
        }

        /// <summary>
        /// Discards the edits, returns to the grid and still notifies the parent.
        /// </summary>
        private void btnSettingCancel_Click(object sender, RoutedEventArgs e)
        {
            CancelSettingsMode();
            FireControlUpdate();
        }

        private void btnSettingsAdd_Click(object sender, RoutedEventArgs e)
        {
            if (ConfigVm != null)
            {
                ConfigVm.AddSignal();
            }
        }

        private void ComboBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
        }

        /// <summary>
        /// The signal to remove comes from the button's Tag, which must hold a `ConfigSignalVM`.
        /// </summary>
        private void DeleteSignalClick(object sender, RoutedEventArgs e)
        {
            if (ConfigVm != null)
            {
                Button btnSender = sender as Button;
                if(btnSender != null)
                {
                    ConfigVm.RemoveSignal(btnSender.Tag as ConfigSignalVM);
                }
            }
        }
        #endregion

        #region Update-Broadcast methods

        /// <summary>
        ///     Fires an event when the configuration was updated.
        /// </summary>
        private void FireConfigUpdate()
        {
            // Without subscribers nothing is raised; the event carries the committed `ConfigVm`.
            if (ConfigUpdated != null)
            {
                ConfigUpdated(this, new ConfigEventArgs(ConfigVm));
            }
        }

        /// <summary>
        ///     Notify parent about control update.
        /// </summary>
        private void FireControlUpdate()
        {
            // Raised after leaving settings and after a successful return from text mode.
            if (ControlUpdate != null)
            {
                ControlUpdate(this, new EventArgs());
            }
        }

        #endregion

    }
}
