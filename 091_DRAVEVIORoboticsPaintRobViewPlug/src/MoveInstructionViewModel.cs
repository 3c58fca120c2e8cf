using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents;
using System;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor
{
    /// <summary>
    /// Represents MoveInstruction or MoveJInstruction to be shown within a TreeView.
    /// </summary>
    public class MoveInstructionViewModel : TreeViewItemViewModel
    {
        private MoveInstruction _moveInstruction = null;
        /// <summary>
        /// This is the base pack URI of the icon images in this assembly's Resources folder. Icon
        /// file names are appended to it.
        /// </summary>
        private const string _path = "pack://application:,,,/DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor;component/Resources/";

        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="MoveInstructionViewModel"/> class.
        /// </summary>
        /// <param name="parent">The parent TreeViewItemViewModel.</param>
        /// <param name="controller">The DrawableController that "owns" the scene of this DrawableComponent</param>
        /// <param name="moveInstruction">The MoveInstruction or MoveJInstruction that is display within TreeView.</param>
        internal MoveInstructionViewModel(TreeViewItemViewModel parent,
            DrawableController controller,
            MoveInstruction moveInstruction)
            : base(parent, controller)
        {
            // The instruction is held for the lifetime of this view model and all display values
            // are read from it on every access, so they are never cached.
            _moveInstruction = moveInstruction;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether this instance is selected.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is selected; otherwise, <c>false</c>.
        /// </value>
        public override bool IsSelected
        {
            get
            {
                // The selection state is owned by the MoveInstruction, not by this view model, so
                // the tree and the scene always report the same state.
                return _moveInstruction.Selected;
            }
            set
            {
                // The setter never writes the selection back to the MoveInstruction. Selection
                // changes go only through the select commands below. The setter only raises a
                // change notification when the requested value differs from the stored one, so the
                // tree can re-read the getter.
                if (value != _moveInstruction.Selected)
                {
                    OnPropertyChanged("IsSelected");
                }
            }
        }

        /// <summary>
        /// Selects the item.
        /// </summary>
        public override void SelectItem()
        {
            Controller.SelectionComponent.MoveInstructionSelectCommand(_moveInstruction, SelectionComponent.SelectCommand.Select);
        }

        /// <summary>
        /// Selects the item by CTRL.
        /// </summary>
        public override void CtrlSelectItem()
        {
            Controller.SelectionComponent.MoveInstructionSelectCommand(_moveInstruction, SelectionComponent.SelectCommand.CtrlSelect);
        }

        /// <summary>
        /// Selects the item by shift.
        /// </summary>
        public override void ShiftSelectItem()
        {
            Controller.SelectionComponent.MoveInstructionSelectCommand(_moveInstruction, SelectionComponent.SelectCommand.ShiftSelect);
        }

        /// <summary>
        /// Gets the MoveInstruction or MoveJInstructions that that is displayed within TreeView.
        /// </summary>
        /// <value>
        /// The MoveInstruction or MoveJInstructions .
        /// </value>
        public MoveInstruction MoveInstruction
        {
            get { return _moveInstruction; }
        }

        /// <summary>
        /// Gets the displayed Instruction name, e.g. &#8220;MoveL ToPoint1, \ON, v200, spraygun1;&#8221;
        /// </summary>
        /// <value>
        /// The display Instruction name, e.g. &#8220;MoveL ToPoint1, \ON, v200, spraygun1;&#8221;.
        /// </value>
        public string Instruction
        {
            get
            {
                // This reads argument 0 with no count check, so every instruction shown here must
                // carry at least one argument.
                string instructionArgument1 = _moveInstruction.Instruction.GetArgument(0).Name.ToString();
                // Only an On or Off first argument appears in the summary, written with a leading
                // backslash as a switch (" \On"); any other first argument is dropped, so it adds
                // nothing between the name and the points.
                if (instructionArgument1.Equals("On", StringComparison.OrdinalIgnoreCase) || instructionArgument1.Equals("Off", StringComparison.OrdinalIgnoreCase))
                {
                    instructionArgument1 = " \\" + instructionArgument1;
                }
                else
                {
                    instructionArgument1 = string.Empty;
                }
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                RobTarget[] RobTargets = _moveInstruction.GetRobtargets();
                foreach (RobTarget robTarget in RobTargets)
                {
                    string pointName = robTarget.Name;
                    // Unnamed points keep the default names CirPoint or ToPoint and are shown as
                    // "*". For example, a circular move with an unnamed CirPoint and a ToPoint
                    // named P10 reads "* P10".
                    if (pointName.Equals("CirPoint", StringComparison.OrdinalIgnoreCase) || pointName.Equals("ToPoint", StringComparison.OrdinalIgnoreCase))
                    {
                        pointName = "*";
                    }
                    // Each point after the first is separated by a single space, so there is no
                    // leading space before the first point.
                    sb.Append(sb.Length > 0 ? " " : "").Append(pointName);
                }

                // The result has the form "name switch points", for example "MoveC \On * P10".
                // With no switch and no points it still ends in one trailing space.
                return string.Format("{0}{1} {2}", Name, instructionArgument1, sb.ToString());
            }
        }

        /// <summary>
        /// Gets the name but without any argument.
        /// </summary>
        /// <value>
        /// The name but without any argument.
        /// </value>
        public string Name
        {
            get
            {
                return _moveInstruction.Instruction.Name;
            }
        }

        /// <summary>
        /// Builds a note naming the points of this instruction that are flagged read-only.
        /// </summary>
        public string Comment
        {
            get
            {
                string comment = string.Empty;
                // CirPoint can be null for instructions without a circle point, so it is checked
                // before being read. ToPoint is read without a check, so it must always be
                // present.
                if (_moveInstruction.CirPoint != null && _moveInstruction.CirPoint.ReadOnly)
                {
                    comment = "CirPoint ";
                }
                if (_moveInstruction.ToPoint.ReadOnly)
                {
                    comment += "ToPoint ";
                }
                // The comment is empty when no point is read-only. Otherwise it lists the
                // read-only points followed by the translated "not defined" text, for example
                // "CirPoint ToPoint not defined or unknown value".
                return !comment.Equals(string.Empty) ?
                         comment + Translation.GetString("NotDefined", "not defined or unknown value") : comment;
            }
        }

        #endregion

        #region ContextMenu

        /// <summary>
        /// Show context menu.
        /// </summary>
        public override void ShowContextMenu(TreeViewItem item)
        {
            ContextMenu contextMenu = new ContextMenu();
            // The menu is created afresh on every request, so its enabled states and labels
            // reflect the selection at the moment it opens.
            item.ContextMenu = contextMenu;

            BitmapImage bmp;
            Image image;

            // insert SetBrush Instruction
            bmp = new BitmapImage();
            bmp.BeginInit();
            // A new BitmapImage must be created for each entry because one Image element can only
            // be the icon of one menu item. UriSource is set between BeginInit and EndInit so the
            // image loads once with the final source.
            bmp.UriSource = new Uri(_path + "add.png", UriKind.RelativeOrAbsolute);
            bmp.EndInit(); 
            image = new Image();
            image.Source = bmp;
            // Caps the icons at 20 units wide so the larger resource images fit the menu row.
            image.MaxWidth = 20;

            MenuItem menuInsertBrushInstruction = new MenuItem() { 
                Header = Translation.GetString("contextMenuRightClick.mnuInsertBrushEvent.contextMenuStripItem"),
                Icon = image };
            menuInsertBrushInstruction.Click += new System.Windows.RoutedEventHandler(itemInsertSetBrushInstruction_Click);
            // Each insert and delete entry is still added when not allowed, only disabled, so the
            // menu layout stays the same in every state.
            if (!Controller.InsertSetBrushInstructionBeforeAllowed())
            {
                DisableMenuItem(menuInsertBrushInstruction, image);
            }
            contextMenu.Items.Add(menuInsertBrushInstruction);

            // set instruction robot tool to center viewport
            bmp = new BitmapImage();
            bmp.BeginInit();
            bmp.UriSource = new Uri(_path + "setCenterBlue32.png", UriKind.RelativeOrAbsolute);
            bmp.EndInit();
            image = new Image();
            image.Source = bmp;
            image.MaxWidth = 20;

            MenuItem menuSetCenter = new MenuItem()
            {
                Header = Translation.GetString("contextMenuRightClick.mnuSetCenter.contextMenuStripItem"),
                Icon = image
            };
            menuSetCenter.Click += new System.Windows.RoutedEventHandler(itemSetCenter_Click);
            contextMenu.Items.Add(menuSetCenter);

            // clear selection
            bmp = new BitmapImage();
            bmp.BeginInit();
            bmp.UriSource = new Uri(_path + "clearSelection32.png", UriKind.RelativeOrAbsolute);
            bmp.EndInit();
            image = new Image();
            image.Source = bmp;
            image.MaxWidth = 20;

            MenuItem menuClearSelection = new MenuItem() { 
                Header = Translation.GetString("contextMenuRightClick.mnuClearSelection.contextMenuStripItem"),
                Icon = image };
            menuClearSelection.Click += new System.Windows.RoutedEventHandler(itemClearSelection_Click);
            contextMenu.Items.Add(menuClearSelection);


            // insert MoveInstruction before
            bmp = new BitmapImage();
            bmp.BeginInit();
            bmp.UriSource = new Uri(_path + "add.png", UriKind.RelativeOrAbsolute);
            bmp.EndInit();
            image = new Image();
            image.Source = bmp;
            image.MaxWidth = 20;

            MenuItem menuInsertMoveInstructionBefore = new MenuItem()
            {
                Header = Translation.GetString("contextMenuRightClick.mnuInsertMoveInstructionBefore.contextMenuStripItem"),
                Icon = image
            };
            menuInsertMoveInstructionBefore.Click += new System.Windows.RoutedEventHandler(itemInsertMoveInstructionBefore_Click);
            if (!Controller.InsertMoveInstructionBeforeAllowed())
            {
                DisableMenuItem(menuInsertMoveInstructionBefore, image);
            }
            contextMenu.Items.Add(menuInsertMoveInstructionBefore);


            // insert MoveInstruction after
            bmp = new BitmapImage();
            bmp.BeginInit();
            bmp.UriSource = new Uri(_path + "add.png", UriKind.RelativeOrAbsolute);
            bmp.EndInit();
            image = new Image();
            image.Source = bmp;
            image.MaxWidth = 20;

            MenuItem menuInsertMoveInstructionAfter = new MenuItem()
            {
                Header = Translation.GetString("contextMenuRightClick.mnuInsertMoveInstructionAfter.contextMenuStripItem"),
                Icon = image
            };
            menuInsertMoveInstructionAfter.Click += new System.Windows.RoutedEventHandler(itemInsertMoveInstructionAfter_Click);
            if (!Controller.InsertMoveInstructionAfterAllowed())
            {
                DisableMenuItem(menuInsertMoveInstructionAfter, image);
            }
            contextMenu.Items.Add(menuInsertMoveInstructionAfter);


            //delete MoveInstruction
            bmp = new BitmapImage();
            bmp.BeginInit();
            bmp.UriSource = new Uri(_path + "delete.png", UriKind.RelativeOrAbsolute);
            bmp.EndInit();
            image = new Image();
            image.Source = bmp;
            image.MaxWidth = 20;

            MenuItem menuDeleteMoveInstruction = new MenuItem();
            // The delete label depends on the selection size: exactly one selected instruction
            // uses the singular text, and zero or several use the plural text. This is because
            // deletion acts on the whole selection, not only on this item.
            if (Controller.SelectedStatus.SelectedMoveInstructions.Count == 1)
            {
                menuDeleteMoveInstruction.Header = Translation.GetString("contextMenuRightClick.mnuDeleteMoveInstructionOne.contextMenuStripItem");
            }
            else
            {
                menuDeleteMoveInstruction.Header = Translation.GetString("contextMenuRightClick.mnuDeleteMoveInstructionMany.contextMenuStripItem");
            }

            menuDeleteMoveInstruction.Click += new System.Windows.RoutedEventHandler(itemDeleteMoveInstruction_Click);
            menuDeleteMoveInstruction.Icon = image;
            if (!Controller.DeleteMoveInstructionAllowed())
            {
                DisableMenuItem(menuDeleteMoveInstruction, image);
            }
            contextMenu.Items.Add(menuDeleteMoveInstruction);

            // Menu is ready, accept.
            base.ShowContextMenu(item);
            // The menu is opened explicitly only after the base class has handled the item.
            contextMenu.IsOpen = true;
        }

        /// <summary>
        /// Shows the the selected MoveInstruction center in viewport.
        /// </summary>
        /// <param name="sender">The Object that raised the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void itemSetCenter_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            SetCenter();
        }

        /// <summary>
        /// Actions on the Double Click mouse event
        /// </summary>
        public override void DoubleClickAction()
        {
            // A double click does the same as the "set center" menu entry.
            SetCenter();
        }

        private void SetCenter()
        {
            // Centers the view on the target point of the instruction, not on its circle point.
            Controller.SetCenter(MoveInstruction.ToPoint.Position);
        }

        /// <summary>
        /// Clears the selection.
        /// </summary>
        /// <param name="sender">The Object that raised the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void itemClearSelection_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Controller.ClearSelectedObject();
        }

        /// <summary>
        /// Inserts set brush instruction before.
        /// </summary>
        /// <param name="sender">The Object that raised the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void itemInsertSetBrushInstruction_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // This inserts a brush event at the current position. Whether that is allowed is
            // checked only when the menu is built.
            Controller.InsertBrushEvent();
        }

        /// <summary>
        /// Inserts a MoveInstruction before event handler of the context menu
        /// </summary>
        /// <param name="sender">The Object that raised the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void itemInsertMoveInstructionBefore_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // true inserts the new move instruction before the current position and false inserts
            // it after.
            Controller.InsertMoveInstruction(true);
        }

        /// <summary>
        /// Inserts a MoveInstruction after event handler of the context menu
        /// </summary>
        /// <param name="sender">The Object that raised the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void itemInsertMoveInstructionAfter_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Controller.InsertMoveInstruction(false);
        }

        /// <summary>
        /// Delete the instruction.
        /// </summary>
        public override void DeleteItem()
        {
            DeleteInstruction();
        }

        /// <summary>
        /// Delete the MoveInstruction event handler of the context menu.
        /// </summary>
        /// <param name="sender">The Object that raised the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void itemDeleteMoveInstruction_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            DeleteInstruction();
        }

        private void DeleteInstruction()
        {
            // This deletes all currently selected move instructions, not only the one this item
            // shows.
            Controller.DeleteMoveInstructions();
        }
        #endregion
    }
}
