/*
 * Builds the tree node for one robot routine in a shop-floor editor, along with the actions on its
 * right-click menu. The constructor walks the routine's move instructions once. It adds brush and
 * dispense children, groups runs of dispense moves into named seam nodes, and adds every other
 * move as its own node. Expanded and hidden state are kept in a RoutineDisplayInfo object rather
 * than in this class, so both are read from and written to that object. The menu is rebuilt on
 * each right-click, and each item is enabled or disabled by a check on the routine's robtargets,
 * the clipboard or the name-format settings. Click handlers either send a command to the
 * controller or call one of its editing methods, and graphical-view clicks are blocked while a
 * modal dialog is open.
 */
using DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents;
using DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DRAVEVIO.Robotics.Paint.Rapid;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor
{
    /// <summary>
    /// Each instance is tied to one program and one routine. Most menu actions look the routine up
    /// again in the program document by Name, so Name must match a routine in that document.
    /// </summary>
    public class RoutineViewModel : TreeViewItemViewModel
    {
        private RapidProgram _rapidProgram;
        /// <summary>
        /// The parsed routine. Its move instructions, robtargets and name drive child building, the
        /// menu checks, Offset and both conversions.
        /// </summary>
        private MotionPath _routine;
        /// <summary>
        /// Per-routine view state. IsExpanded and IsHidden read and write it directly, and EndSeam
        /// gets each seam's display info from it by seam name.
        /// </summary>
        private RoutineDisplayInfo _routineDisplayInfo;
        /// <summary>
        /// Source of the robtarget name format, which is loaded again each time the menu opens and
        /// each time Convert2Named runs.
        /// </summary>
        private ShopFloorEditorSettings _shopFloorEditorSettings;
        /// <summary>
        /// Pack URI folder of the plugin's embedded resources. Only the hide/show icon is built
        /// from it, by appending the file name.
        /// </summary>
        private const string _path = "pack://application:,,,/DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor;component/Resources/";

        /// <summary>
        /// The base constructor runs first with parent and controller. The rest stores the
        /// arguments and, unless the routine is hidden, fills Children in program order.
        /// </summary>
        public RoutineViewModel(TreeViewItemViewModel parent, DrawableController controller, RapidProgram rapidProgram, MotionPath routine, RoutineDisplayInfo routineDisplayInfo, ShopFloorEditorSettings shopFloorEditorSettings)
            : base(parent, controller)
        {
            _rapidProgram = rapidProgram;
            _routine = routine;
            _routineDisplayInfo = routineDisplayInfo;
            _shopFloorEditorSettings = shopFloorEditorSettings;

            // Through the overrides below, these assignments write the display info's own values
            // back to it, so IsExpanded raises no change notification here.
            IsExpanded = _routineDisplayInfo.IsExpanded;
            IsHidden = _routineDisplayInfo.IsHidden;
            // A hidden routine gets no child nodes at all.
            if (!IsHidden)
            {
                // seam collects the dispense moves of the open seam, and oldBead holds that seam's
                // bead name. seamNumber is the 1-based number the next finished seam will get.
                List<MoveInstruction> seam = new List<MoveInstruction>();
                string oldBead = string.Empty;
                int seamNumber = 1;

                // Trace for routine Main: DispL with bead b1, DispL with b1, DispL with b2, then
                // MoveL. This gives seam "Main_1 b1" holding two moves, seam "Main_2 b2" holding
                // one, then the MoveL node.
                foreach (MoveInstruction moveInst in _routine.MoveInstructions)
                {
                    // Brush and dispense children are added before their move is placed. If the
                    // move joins an open seam, these children therefore come before that seam's
                    // node, which is added only when the seam ends.
                    foreach (BrushEventComponent brushEvent in moveInst.BrushEventComponents)
                    {
                        Children.Add(new SetBrushInstructionViewModel(this, Controller, brushEvent));
                    }
                    foreach (DispenseInstruction dispense in moveInst.DispenseInstructions)
                    {
                        Children.Add(new DispenseInstructionViewModel(this, Controller, dispense));
                    }

                    // Group move instructions in seams.
                    if (moveInst.Instruction.InstructionType.Name.Equals("DispL") || moveInst.Instruction.InstructionType.Name.Equals("DispC"))
                    {
                        // Bead name of this move, compared with oldBead to decide whether it
                        // continues the open seam.
                        string currentBead = moveInst.BeadData.Name;
                        // An empty seam means this move opens one. Its own first argument is not
                        // tested for Off, so a seam holds at least this move.
                        if (!seam.Any())
                        {
                            // Start seam
                            StartSeam(seam, moveInst, ref oldBead, currentBead);
                        }
                        else if (moveInst.Instruction.GetArgument(0).Name.ToString().Equals("Off", StringComparison.OrdinalIgnoreCase))
                        {
                            // Add current move instruction and end seam
                            seam.Add(moveInst);
                            // The Off check compares the first argument's name without regard to
                            // case. After EndSeam the list is empty, so the next dispense move
                            // starts a new seam.
                            EndSeam(seam, ref seamNumber, oldBead);
                        }
                        else if (currentBead.Equals(oldBead))
                        {
                            // Add to current seam
                            seam.Add(moveInst);
                        }
                        else
                        {
                            // Bead has changed, end current seam and start new
                            EndSeam(seam, ref seamNumber, oldBead);
                            // The move that changed the bead becomes the first member of the new
                            // seam, and oldBead is updated to its bead.
                            StartSeam(seam, moveInst, ref oldBead, currentBead);
                        }
                    }
                    // A non DispL or DispC instruction
                    else
                    {
                        // Any other instruction type splits seams, so dispense moves on either
                        // side of it never share a seam, even when they have the same bead.
                        if (seam.Any()) // end largest seam before non DispL/C instruction.
                        {
                            EndSeam(seam, ref seamNumber, oldBead);
                        }

                        // Add it on its own.
                        Children.Add(new MoveInstructionViewModel(this, Controller, moveInst));
                    }
                }
                // A seam still open after the last move is closed here so that its moves are
                // included in Children.
                if (seam.Any())
                {
                    EndSeam(seam, ref seamNumber, oldBead);
                }
            }
        }

        /// <summary>
        /// Adds the opening move and records its bead through ref, so the constructor's loop sees
        /// the new oldBead.
        /// </summary>
        private void StartSeam(List<MoveInstruction> seam, MoveInstruction moveInst, ref string oldBead, string currentBead)
        {
            seam.Add(moveInst);
            oldBead = currentBead;
        }

        /// <summary>
        /// Names the seam "&lt;routine&gt;_&lt;number&gt; &lt;bead&gt;": for example, routine Main,
        /// number 3 and bead b2 give "Main_3 b2". It post-increments the caller's counter through
        /// ref, so the next seam gets 4.
        /// </summary>
        private void EndSeam(List<MoveInstruction> seam, ref int seamNumber, string bead)
        {
            // End seam!
            string name = string.Format("{0}_{1} {2}", _routine.Name, seamNumber++, bead);
            // Display info is looked up by the generated name, so the number and bead in the name
            // decide which stored entry a seam gets.
            SeamDisplayInfo seamDisplayInfo = _routineDisplayInfo.FindOrCreateSeam(name);
            Children.Add(new SeamViewModel(this, Controller, seam, name, seamDisplayInfo));
            // Clearing empties the list the constructor keeps using, and its seam.Any() checks
            // depend on this to know that no seam is open.
            seam.Clear();
        }

        /// <summary>
        /// Reads and writes the display info directly, and raises IsExpanded only when the value
        /// actually changes.
        /// </summary>
        public override bool IsExpanded
        {
            get
            {
                return _routineDisplayInfo.IsExpanded;
            }
            set
            {
                if (_routineDisplayInfo.IsExpanded != value)
                {
                    _routineDisplayInfo.IsExpanded = value;
                    OnPropertyChanged("IsExpanded");
                }
            }
        }

        /// <summary>
        /// Writes straight through to the display info. After setting it, itemHide_Click refreshes
        /// the program document.
        /// </summary>
        public override bool IsHidden
        {
          get
          {
            return _routineDisplayInfo.IsHidden;
          }
          set
          {
            _routineDisplayInfo.IsHidden = value;
          }
        }

        /// <summary>
        /// Selecting the node switches the controller to this routine's program only when a
        /// different program is active.
        /// </summary>
        public override void SelectItem()
        {
          // select module if not the active module
          if (_rapidProgram != Controller.RapidProgram)
            Controller.ActivateRapidProgram(_rapidProgram);
        }

        /// <summary>
        /// Routine name, which the menu handlers pass to RapidFacade.GetRoutine to find the routine
        /// and its text range.
        /// </summary>
        public string Name
        {
            get { return _routine.Name; }
        }

        /// <summary>
        /// Builds a new context menu on each call and assigns it to the clicked item before opening
        /// it. Paste, Mirror, Offset, Convert2Inline and Convert2Named are disabled through
        /// DisableMenuItem, with a translated reason, when their check fails. Mirror is enabled
        /// only when every robtarget is inline, and Convert2Inline only when at least one is named,
        /// so exactly one of the two is usable.
        /// </summary>
        public override void ShowContextMenu(TreeViewItem item)
        {
            ContextMenu contextMenu = new ContextMenu();
            item.ContextMenu = contextMenu;

            // Hide
            BitmapImage hideImage = new BitmapImage();
            // A hidden routine offers Show with the show icon, and a visible one offers Hide with
            // the hide icon.
            string hideImageName = _routineDisplayInfo.IsHidden ? "tree_show32.png" : "tree_hide32.png";
            hideImage.BeginInit();
            hideImage.UriSource = new Uri(_path + hideImageName, UriKind.Absolute);
            hideImage.EndInit();
            Image hideImg = new Image();
            hideImg.Source = hideImage;
            hideImg.MaxWidth = 20;
            MenuItem itemHide = new MenuItem();
            itemHide.Header = _routineDisplayInfo.IsHidden ? Translation.GetString("Show") : Translation.GetString("Hide");
            itemHide.Click += new RoutedEventHandler(itemHide_Click);
            itemHide.Icon = hideImg;
            contextMenu.Items.Add(itemHide);

            // Copy
            BitmapImage copyImage = new BitmapImage();
            copyImage.BeginInit();
            copyImage.UriSource = new Uri("pack://application:,,,/DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor;component/Resources/copy32.png", UriKind.Absolute);
            copyImage.EndInit();
            Image copyImg = new Image();
            copyImg.Source = copyImage;
            copyImg.MaxWidth = 20;
            MenuItem itemCopy = new MenuItem();
            itemCopy.Header = Translation.GetString("Copy");
            itemCopy.Click += new RoutedEventHandler(itemCopy_Click);
            itemCopy.Icon = copyImg;
            contextMenu.Items.Add(itemCopy);

            // Paste
            BitmapImage pasteImage = new BitmapImage();
            pasteImage.BeginInit();
            pasteImage.UriSource = new Uri("pack://application:,,,/DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor;component/Resources/paste32.png", UriKind.Absolute);
            pasteImage.EndInit();
            Image pasteImg = new Image();
            pasteImg.Source = pasteImage;
            pasteImg.MaxWidth = 20;
            MenuItem itemPaste = new MenuItem();
            itemPaste.Header = Translation.GetString("Paste");
            itemPaste.Click += new RoutedEventHandler(itemPaste_Click);
            itemPaste.Icon = pasteImg;
            // Paste needs clipboard text that starts and ends like a whole routine.
            if (!CheckIfRoutineInClipboard())
            {
                string reason = Translation.GetString("PasteDisabled1", "No valid routine text in clipboard");
                DisableMenuItem(itemPaste, pasteImg, reason);
            }
            contextMenu.Items.Add(itemPaste);

            // Duplicate
            BitmapImage duplicateImage = new BitmapImage();
            duplicateImage.BeginInit();
            duplicateImage.UriSource = new Uri("pack://application:,,,/DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor;component/Resources/duplicate32.png", UriKind.Absolute);
            duplicateImage.EndInit();
            Image duplicateImg = new Image();
            duplicateImg.Source = duplicateImage;
            duplicateImg.MaxWidth = 20;
            MenuItem itemDuplicate = new MenuItem();
            itemDuplicate.Header = Translation.GetString("Duplicate");
            itemDuplicate.Click += new RoutedEventHandler(itemDuplicate_Click);
            itemDuplicate.Icon = duplicateImg;
            contextMenu.Items.Add(itemDuplicate);

            // Mirror
            BitmapImage mirrorImage = new BitmapImage();
            mirrorImage.BeginInit();
            mirrorImage.UriSource = new Uri("pack://application:,,,/DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor;component/Resources/mirror32.png", UriKind.Absolute);
            mirrorImage.EndInit();
            Image mirrorImg = new Image();
            mirrorImg.Source = mirrorImage;
            mirrorImg.MaxWidth = 20;
            MenuItem itemMirror = new MenuItem();
            itemMirror.Header = Translation.GetString("Mirror");
            itemMirror.Click += new RoutedEventHandler(itemMirror_Click);
            itemMirror.Icon = mirrorImg;
            // The check returns true only when the routine has no named (non-inline) robtargets.
            if (!CheckIfNamedRobtargetsInRoutine())
            {
                string reason = Translation.GetString("MirrorDisabled1", "Does not support mirror of routine when one or more robtargets are named");
                DisableMenuItem(itemMirror, mirrorImg, reason);
            }
            contextMenu.Items.Add(itemMirror);

            // Offset
            BitmapImage offsetImage = new BitmapImage();
            offsetImage.BeginInit();
            offsetImage.UriSource = new Uri("pack://application:,,,/DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor;component/Resources/offset32.png", UriKind.Absolute);
            offsetImage.EndInit();
            Image offsetImg = new Image();
            offsetImg.Source = offsetImage;
            offsetImg.MaxWidth = 20;
            MenuItem itemOffset = new MenuItem();
            itemOffset.Header = Translation.GetString("Offset");
            itemOffset.Click += new RoutedEventHandler(itemOffset_Click);
            itemOffset.Icon = offsetImg;
            // Offset is blocked when any robtarget of this routine is also used by a move in
            // another routine.
            if (!CheckIfRobtargetUsedInOtherRoutines())
            {
                string reason = Translation.GetString("OffsetDisabled1", "Cannot do offset of routine when one or more robtargets are used in other routines");
                DisableMenuItem(itemOffset, offsetImg, reason);
            }
            contextMenu.Items.Add(itemOffset);

            // ExchangeWorkObject
            BitmapImage exchangeWorkObjectImage = new BitmapImage();
            exchangeWorkObjectImage.BeginInit();
            exchangeWorkObjectImage.UriSource = new Uri("pack://application:,,,/DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor;component/Resources/workobject32.png", UriKind.Absolute);
            exchangeWorkObjectImage.EndInit();
            Image exchangeWorkObjectImg = new Image();
            exchangeWorkObjectImg.Source = exchangeWorkObjectImage;
            exchangeWorkObjectImg.MaxWidth = 20;
            MenuItem itemExchangeWorkObject = new MenuItem();
            itemExchangeWorkObject.Header = Translation.GetString("ExchangeWorkObject");
            itemExchangeWorkObject.Click += new RoutedEventHandler(itemExchangeWorkObject_Click);
            itemExchangeWorkObject.Icon = exchangeWorkObjectImg;
            contextMenu.Items.Add(itemExchangeWorkObject);

            // Convert2Inline
            BitmapImage convert2InlineImage = new BitmapImage();
            convert2InlineImage.BeginInit();
            convert2InlineImage.UriSource = new Uri("pack://application:,,,/DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor;component/Resources/Convert2InlineTarget32.png", UriKind.Absolute);
            convert2InlineImage.EndInit();
            Image convert2InlineImg = new Image();
            convert2InlineImg.Source = convert2InlineImage;
            convert2InlineImg.MaxWidth = 20;
            MenuItem itemConvert2Inline = new MenuItem();
            itemConvert2Inline.Header = Translation.GetString("Convert2Inline");
            itemConvert2Inline.Click += new RoutedEventHandler(itemConvert2Inline_Click);
            itemConvert2Inline.Icon = convert2InlineImg;
            // Same check as Mirror but inverted: a routine with only inline robtargets has nothing
            // to convert.
            if (CheckIfNamedRobtargetsInRoutine())
            {
                string reason = Translation.GetString("Convert2InlineRobtargetsDisabled1", "No named robtargets to convert");
                DisableMenuItem(itemConvert2Inline, convert2InlineImg, reason); 
            }
            contextMenu.Items.Add(itemConvert2Inline);

            // Convert2Named
            BitmapImage convert2NamedImage = new BitmapImage();
            convert2NamedImage.BeginInit();
            convert2NamedImage.UriSource = new Uri("pack://application:,,,/DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor;component/Resources/Convert2NamedTarget32.png", UriKind.Absolute);
            convert2NamedImage.EndInit();
            Image convert2NamedImg = new Image();
            convert2NamedImg.Source = convert2NamedImage;
            convert2NamedImg.MaxWidth = 20;
            MenuItem itemConvert2Named = new MenuItem();
            itemConvert2Named.Header = Translation.GetString("Convert2Named");
            itemConvert2Named.Click += new RoutedEventHandler(itemConvert2Named_Click);
            itemConvert2Named.Icon = convert2NamedImg;

            // Settings are loaded on each menu open, so a changed name format shows up the next
            // time the menu is built.
            RobtargetNameFormat rnf = _shopFloorEditorSettings.LoadRobtargetNameFormat();
            if (!rnf.RoutineFlag)
            {
                string reason = Translation.GetString("Convert2NamedRobtargetsDisabled1", "Cannot do convert to named robtargets of a routine when routine flag is not set in Robtarget Name Format");
                DisableMenuItem(itemConvert2Named, convert2NamedImg, reason);
            }
            else if (!CheckIfRobtargetNamesUsedInOtherRoutines(rnf))
            {
                // The prefix tested is Prefix1 plus the routine name plus Prefix2, as built by
                // BuildNameString.
                string reason = Translation.GetString("Convert2NamedRobtargetsDisabled2", "Cannot do convert to named robtargets of a routine when one or more robtargets in other routines starts with same name");
                DisableMenuItem(itemConvert2Named, convert2NamedImg, reason);
            }
            contextMenu.Items.Add(itemConvert2Named);

            // The base class is called after this class's items are added and before the menu is
            // opened.
            base.ShowContextMenu(item);

            // Setting IsOpen shows the menu directly rather than waiting for another click.
            contextMenu.IsOpen = true;
        }

        /// <summary>
        /// Showing a hidden routine also expands it, while hiding leaves IsExpanded unchanged. In
        /// both cases the document is then refreshed and the selection cleared.
        /// </summary>
        private void itemHide_Click(object sender, RoutedEventArgs e)
        {
          if(IsHidden)
          {
            IsHidden = false;
            IsExpanded = true;
          }
          else
          {
            IsHidden = true;
          }

          _rapidProgram.RefreshDoc();
          Controller.ClearSelectedObject();
        }

        private void itemCopy_Click(object sender, RoutedEventArgs e)
        {
            Routine routine = RapidFacade.GetRoutine(_rapidProgram.Document, Name);
            TextRange text = routine.Range;
            // Copies the routine's full text as given by its range. CheckIfRoutineInClipboard
            // later requires this text to start with PROC or LOCAL PROC and end with ENDPROC.
            System.Windows.Forms.Clipboard.SetText(_rapidProgram.GetText(text));
        }

        private void itemPaste_Click(object sender, RoutedEventArgs e)
        {
            // The dialog is given every routine name already in the document.
            RoutineNameDialog routineNameDialog = new RoutineNameDialog(RapidFacade.GetRoutines(_rapidProgram.Document).Select(x => x.Name).ToList());
            routineNameDialog.Translate();
            // Graphical-view clicks are blocked while the modal dialog is open, and re-enabled
            // afterwards whether it was confirmed or cancelled.
            Controller.GraphicalViewClickAllowed = false;
            if (routineNameDialog.ShowDialog() == true)
            {
                Routine routine = RapidFacade.GetRoutine(_rapidProgram.Document, Name);
                TextRange range = routine.Range;

                string pasteRoutine = System.Windows.Forms.Clipboard.GetText();
                // The +5 skips PROC and one following space, and length runs up to the first "("
                // in the text. For example, "LOCAL PROC Main()" puts PROC at 6, so startIndex is
                // 11; "(" is at 15, so length is 4 and "Main" is replaced.
                int startIndex = pasteRoutine.IndexOf("PROC", StringComparison.OrdinalIgnoreCase) + 5;
                int length = pasteRoutine.IndexOf("(") - startIndex;
                // Only the routine name in the PROC header is replaced.
                pasteRoutine = pasteRoutine.Remove(startIndex, length).Insert(startIndex, routineNameDialog.RoutineName);

                // The edited text is run as an InsertRoutineCommand through Controller.Execute,
                // with the end of this routine's range as the insert position.
                Controller.Execute(new InsertRoutineCommand(_rapidProgram, pasteRoutine, range.End));
            }
            Controller.GraphicalViewClickAllowed = true;
        }

        private void itemDuplicate_Click(object sender, RoutedEventArgs e)
        {
            RoutineNameDialog routineNameDialog = new RoutineNameDialog(RapidFacade.GetRoutines(_rapidProgram.Document).Select(x => x.Name).ToList());
            routineNameDialog.Translate();
            Controller.GraphicalViewClickAllowed = false;
            if (routineNameDialog.ShowDialog() == true)
            {
                Routine routine = RapidFacade.GetRoutine(_rapidProgram.Document, Name);
                TextRange range = routine.Range;
                string routineString = _rapidProgram.GetText(range);
                // Only the routine name in the PROC header is replaced in the copied text.
                int nameIndex = routineString.IndexOf(Name, routineString.IndexOf("PROC", StringComparison.OrdinalIgnoreCase) + 5, StringComparison.Ordinal);
                routineString = routineString.Remove(nameIndex, Name.Length).Insert(nameIndex, routineNameDialog.RoutineName);

                Controller.Execute(new InsertRoutineCommand(_rapidProgram, routineString, range.End));
            }
            Controller.GraphicalViewClickAllowed = true;
        }

        private void itemMirror_Click(object sender, RoutedEventArgs e)
        {
            MirrorDialog mirrorDialog = new MirrorDialog();
            mirrorDialog.Translate();
            Controller.GraphicalViewClickAllowed = false;
            if (mirrorDialog.ShowDialog() == true)
            {
                Routine routine = RapidFacade.GetRoutine(_rapidProgram.Document, Name);
                TextRange range = routine.Range;
                string routineString = _rapidProgram.GetText(range);
                // Mirroring is given the routine's current text and range plus the chosen plane.
                Controller.MirrorProgram(_rapidProgram, routineString, range, mirrorDialog.Plane);
            }
            Controller.GraphicalViewClickAllowed = true;
            // The warning depends on the plane the dialog holds when it closes, checked whether or
            // not it was confirmed. XZ warns only about named jointtargets, and YZ about any
            // jointtarget.
            if (mirrorDialog.Plane == MirrorPlane.XZ)
            {
                GiveWarningIfJointTargets(string.Format(Translation.GetString("RoutineMirrorJointtargetXZWarning", "Move instructions with named jointtargets exist in module {0} routine {1}. Mirror of named jointtargets in XZ plane is not performed in routine Mirror command"), _rapidProgram.Name, Name), true);
            }
            else if (mirrorDialog.Plane == MirrorPlane.YZ)
            {
                GiveWarningIfJointTargets(string.Format(Translation.GetString("RoutineMirrorJointtargetYZWarning", "Move instructions with jointtargets exist in module {0} routine {1}. Mirror of jointtargets in YZ plane can not be performed in Mirror command"), _rapidProgram.Name, Name));
            }
        }

        private void itemOffset_Click(object sender, RoutedEventArgs e)
        {
            OffsetDialog offsetDialog = new OffsetDialog();
            offsetDialog.Translate();
            Controller.GraphicalViewClickAllowed = false;
            if (offsetDialog.ShowDialog() == true)
            {
                // The offset is applied to the parsed routine with the three values from the
                // dialog.
                Controller.OffsetMotionPath(_routine, offsetDialog.OffsetValueX, offsetDialog.OffsetValueY, offsetDialog.OffsetValueZ);
            }
            Controller.GraphicalViewClickAllowed = true;
            // Both warnings are checked after the dialog closes. The first fires when any
            // robtarget of the routine is ReadOnly, and the second when any instruction has a
            // jointtarget argument.
            GiveWarningIfNotDefinedRobtargets(string.Format(Translation.GetString("RoutineOffsetNotDefinedRobtargetWarning", "Move instructions with robtargets not defined in module {0} exist in routine {1}. Offset of not defined robtargets can not be performed in Offset command"), _rapidProgram.Name, Name));
            GiveWarningIfJointTargets(string.Format(Translation.GetString("RoutineOffsetJointtargetWarning", "Move instructions with jointtargets exist in module {0} routine {1}. Offset of jointtargets can not be performed in Offset command"), _rapidProgram.Name, Name));
        }

        private void itemExchangeWorkObject_Click(object sender, RoutedEventArgs e)
        {
            // The dialog is given the program's work object list.
            List<string> wobj = _rapidProgram.WobjData;
            ExchangeWorkObjectDialog exchangeWorkObjectDialog = new ExchangeWorkObjectDialog(wobj);
            exchangeWorkObjectDialog.Translate();
            Controller.GraphicalViewClickAllowed = false;
            if (exchangeWorkObjectDialog.ShowDialog() == true)
            {
                // Choosing the same work object as both old and new does nothing.
                if (!exchangeWorkObjectDialog.OldWorkObject.Equals(exchangeWorkObjectDialog.NewWorkObject))
                {
                    Controller.ExchangeWorkObjectRoutine(_routine, exchangeWorkObjectDialog.OldWorkObject, exchangeWorkObjectDialog.NewWorkObject);
                }
            }
            Controller.GraphicalViewClickAllowed = true;
        }

        private void itemConvert2Inline_Click(object sender, RoutedEventArgs e)
        {
            Convert2Inline();
        }

        private void itemConvert2Named_Click(object sender, RoutedEventArgs e)
        {
            // Loads the format and forces the second RobtargetNameFormatInfo argument to true. It
            // then inlines every named robtarget first, and reads the routine's move instructions
            // back from the program so the conversion works on the state after inlining.
            RobtargetNameFormat robtargetNameFormat = _shopFloorEditorSettings.LoadRobtargetNameFormat();
            RobtargetNameFormatInfo rnfi = new RobtargetNameFormatInfo(robtargetNameFormat.Prefix1, true, robtargetNameFormat.Prefix2, robtargetNameFormat.Postfix);

            // Make sure all robtargets are placed inline in module text document before converting to named targets.
            Convert2Inline();

            List<MoveInstruction> moveInstructions = _rapidProgram.GetMoveInstructions(_routine.Name);
            // With no move instructions, no command is executed.
            if (moveInstructions.Any())
            {
                Controller.Execute(new Convert2NamedRobtargetCommand(moveInstructions, _rapidProgram, rnfi));
            }
        }

        /// <summary>
        /// Does nothing when all robtargets are inline. Otherwise it builds one CompoundCommand, so
        /// both steps run through a single Controller.Execute.
        /// </summary>
        private void Convert2Inline()
        {
            // Only named robtargets are collected, and Distinct drops repeated entries.
            List<RobTarget> robtargets = _routine.RobTargets.Where(x => !x.Inline).Distinct().ToList();
            if (robtargets.Any())
            {
                List<Command> commands = new List<Command>();
                // Position move instructions first
                List<MoveInstruction> moveInstructions = _routine.MoveInstructions;
                if (moveInstructions.Any())
                {
                    commands.Insert(0, new Convert2InlineRobtargetCommand(moveInstructions, _rapidProgram));
                }

                // Skip robtargets that are used in other than this routine
                robtargets = RobtargetsInThisRoutineOnly(robtargets);
                // Both commands are inserted at index 0, so the list ends up with the delete
                // first, then the conversion of the move instructions.
                commands.Insert(0, new DeleteNamedRobtargetCommand(robtargets, _rapidProgram));

                Controller.Execute(new CompoundCommand(commands));
            }
        }

        /// <summary>
        /// Keeps a robtarget only if every move instruction using it belongs to this routine,
        /// compared by routine name. A robtarget with no move instructions is kept.
        /// </summary>
        private List<RobTarget> RobtargetsInThisRoutineOnly(List<RobTarget> robtargets)
        {
            List<RobTarget> ret = new List<RobTarget>();
            foreach (RobTarget robTarget in robtargets)
            {
                bool use = true;
                foreach (MoveInstruction moveInstruction in robTarget.MoveInstructions)
                {
                    if (!moveInstruction.ModuleLocation.RoutineName.Equals(_routine.Name))
                    {
                        use = false;
                    }
                }
                if (use)
                {
                    ret.Add(robTarget);
                }
            }

            return ret;
        }

        private void GiveWarningIfNotDefinedRobtargets(string message)
        {
            // Robtargets with ReadOnly set count as not defined in the module for this warning.
            if (_routine.RobTargets.Where(x => x.ReadOnly).Any())
            {
                Logger.Operator.LogWarningMessage(Translation.GetString("ShopFloorEditor", "ShopFloor Editor"), message);
            }
        }

        /// <summary>
        /// Collects the routine's instructions that have a jointtarget argument, and with namedOnly
        /// keeps only those whose jointtarget value is not inline. One warning is logged if any
        /// remain, not one per instruction.
        /// </summary>
        private void GiveWarningIfJointTargets(string message, bool namedOnly = false)
        {
            List<Rapid.Instruction> jointTargetList = (from x in RapidFacade.GetRoutine(_rapidProgram.Document, Name).Instructions where x.GetArgumentType("jointtarget") != null 
                                                      select x).ToList();
            if (namedOnly)
            {
                jointTargetList = (from x in jointTargetList where !x.GetArgumentType("jointtarget").Value.Inline select x).ToList();
            }
            if (jointTargetList.Any())
            {
                Logger.Operator.LogWarningMessage(Translation.GetString("ShopFloorEditor", "ShopFloor Editor"), message);
            }
        }

        private bool CheckIfRoutineInClipboard()
        {
            string pasteRoutine = System.Windows.Forms.Clipboard.GetText();
            // Both the start and end tests ignore case. Text with anything after ENDPROC, such as
            // a trailing newline, does not pass.
            return ((pasteRoutine.StartsWith("PROC", StringComparison.OrdinalIgnoreCase) || pasteRoutine.StartsWith("LOCAL PROC", StringComparison.OrdinalIgnoreCase)) && pasteRoutine.EndsWith("ENDPROC", StringComparison.OrdinalIgnoreCase));
        }

        private bool CheckIfRobtargetUsedInOtherRoutines()
        {
            // Only robtargets with more than one move instruction can be shared, so only those are
            // scanned. The first use found in another routine returns false.
            List<RobTarget> moreUsesRobtargets = (from x in _routine.RobTargets where x.MoveInstructions.Count > 1 select x).ToList();
            foreach (RobTarget moreUsesRobtarget in moreUsesRobtargets)
            {
                List<MoveInstruction> moveInstructions = (from x in moreUsesRobtarget.MoveInstructions where x.ModuleLocation.RoutineName != _routine.Name select x).ToList();
                if (moveInstructions.Any())
                {
                    return false;
                }
            }
            return true;
        }

        private bool CheckIfNamedRobtargetsInRoutine()
        {
            // Returns false as soon as a non-inline robtarget exists, so a routine with no
            // robtargets returns true.
            List<RobTarget> namedRobtargets = (from x in _routine.RobTargets where !x.Inline select x).ToList();
            if (namedRobtargets.Any())
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns false if any other routine, compared by name, has a robtarget whose name starts
        /// with the prefix this routine's names would get. For example, Prefix1 "p", routine Main
        /// and Prefix2 "_" give "pMain_", so pMain_10 in another routine blocks Convert2Named.
        /// </summary>
        private bool CheckIfRobtargetNamesUsedInOtherRoutines(RobtargetNameFormat robtargetNameFormat)
        {
            string prefix = BuildNameString(robtargetNameFormat);
            List<MotionPath> otherMotionPaths = (from x in _rapidProgram.MotionPaths where x.Name != _routine.Name select x).ToList();
            foreach (MotionPath otherMotionPath in otherMotionPaths)
            {
                List<RobTarget> otherRobtargets = (from x in otherMotionPath.RobTargets where x.Name.StartsWith(prefix) select x).ToList();
                if (otherRobtargets.Any())
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Joins Prefix1, the routine name and Prefix2 with no separators; Postfix is not included.
        /// </summary>
        string BuildNameString(RobtargetNameFormat _nameFormat)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(_nameFormat.Prefix1);
            sb.Append(_routine.Name);
            sb.Append(_nameFormat.Prefix2);
            return sb.ToString();
        }

        /// <summary>
        /// A new BitmapImage is created on every read, and hidden routines get the hidden-procedure
        /// icon.
        /// </summary>
        public ImageSource RoutineImage
        {
            get
            {
                // Status icon should show hidden procedure icon
                if (IsHidden)
                    return new BitmapImage(new Uri(@"pack://application:,,,/DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor;component/Resources/HiddenProcedure.png"));

                return new BitmapImage(new Uri(@"pack://application:,,,/DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor;component/Resources/Procedure.png"));
            }
        }

        /// <summary>
        /// Returns 0.5 for hidden routines so the icon is drawn half transparent, and 1 otherwise.
        /// </summary>
        public double RoutineImageOpacity
        {
            get
            {
                // Fade the hidden icon
                return IsHidden ? 0.5 : 1;
            }
        }
    }
}
