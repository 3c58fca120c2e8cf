/*
 * Represents one RAPID program module as a tree node. It creates one RoutineViewModel child for
 * each motion path of the program and offers a right-click menu of module-wide edits. Selecting
 * the node makes its program the controller's active program. Mirror, offset and work object
 * exchange show a modal dialog while graphical view clicks are switched off, then pass the edit to
 * the controller. Robtarget conversions and deletions are built as command objects and run through
 * the controller's Execute, and some actions then log operator warnings about targets the edit
 * could not handle.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Imaging;

    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
    using DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents;
    using DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.Commands;

    /// <summary>
    /// Tree view item representing a module of a rapid program.
    /// </summary>
    public class ModuleViewModel : TreeViewItemViewModel
    {
        /// <summary>
        /// Pack URI prefix for the menu icons in this assembly's Resources folder; each menu entry
        /// appends a file name and builds an absolute Uri from it.
        /// </summary>
        private const string _path = "pack://application:,,,/DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor;component/Resources/";
        /// <summary>
        /// Program this node shows; every handler reads or edits it, and each child routine node
        /// gets the same instance.
        /// </summary>
        private RapidProgram _rapidProgram;
        /// <summary>
        /// Passed on to every child routine and read for the robtarget name format when converting
        /// to named targets.
        /// </summary>
        private ShopFloorEditorSettings _shopFloorEditorSettings;

        #region Construction and Initialization

        /// <summary>
        /// Initializes a new instance of the <see cref="ModuleViewModel" /> class.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <param name="controller">The controller.</param>
        /// <param name="rapidProgram">The rapid program.</param>
        /// <param name="shopFloorEditorSettings">The shop floor editor settings.</param>
        public ModuleViewModel(TreeViewItemViewModel parent, DrawableController controller, RapidProgram rapidProgram, ShopFloorEditorSettings shopFloorEditorSettings)
            : base(parent, controller)
        {
            // Starts expanded so the routine children are visible as soon as the node appears.
            this.IsExpanded = true;
            _rapidProgram = rapidProgram;
            _shopFloorEditorSettings = shopFloorEditorSettings;

            // Within this class the children are built only here, so the routine list reflects the
            // program's motion paths at construction time.
            BuildModule();
        }

        /// <summary>
        /// Builds the module.
        /// </summary>
        private void BuildModule()
        {            
            foreach (MotionPath routine in _rapidProgram.MotionPaths)
            {
                // Display info is looked up by routine name in the module's display info, so each
                // child carries the entry stored for its own routine.
                RoutineDisplayInfo displayInfo = _rapidProgram.ModuleDisplayInfo.FindRoutine(routine.Name);
                this.Children.Add(new RoutineViewModel(this, this.Controller, _rapidProgram, routine, displayInfo, _shopFloorEditorSettings));
            }
        }

        #endregion

        #region Properties

        public override void SelectItem()
        {
            // Reference comparison: the controller is asked to switch programs only when this
            // node's program is not already the active one, so reselecting inside the same program
            // skips reactivation.
            if (!object.ReferenceEquals(_rapidProgram, this.Controller.RapidProgram))
            {
                this.Controller.ActivateRapidProgram(_rapidProgram);
            }
            this.IsSelected = true;
        }
        
        public string Name
        {
            // The name comes from the first module of the program's document; LINQ First throws
            // InvalidOperationException if the document has no modules.
            get { return _rapidProgram.Document.Modules.First().Name; }
        }
        
        #endregion

        #region Right mouse clicks

        public override void ShowContextMenu(TreeViewItem item)
        {
            // A new menu is built on every right click and attached to the clicked item, so
            // enabled states below reflect the program as it is at that moment.
            ContextMenu contextMenu = new ContextMenu();
            item.ContextMenu = contextMenu;

            BitmapImage bitmapImage;
            Image image;

            bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            // Each icon is loaded from the pack resource between BeginInit and EndInit and capped
            // at 20 pixels wide so the 32-pixel images fit the menu.
            bitmapImage.UriSource = new Uri(_path + "tree_collapse_grey32.png", UriKind.Absolute);
            bitmapImage.EndInit();
            image = new Image();
            image.Source = bitmapImage;
            image.MaxWidth = 20;
            MenuItem itemCollapsAll = new MenuItem();
            itemCollapsAll.Header = Translation.GetString("CollapseAll");
            itemCollapsAll.Click += new RoutedEventHandler(this.itemCollapsAll_Click);
            itemCollapsAll.Icon = image;
            contextMenu.Items.Add(itemCollapsAll);

            bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            bitmapImage.UriSource = new Uri(_path + "tree_expand_grey32.png", UriKind.Absolute);
            bitmapImage.EndInit();
            image = new Image();
            image.Source = bitmapImage;
            image.MaxWidth = 20;
            MenuItem itemExpandAll = new MenuItem();
            itemExpandAll.Header = Translation.GetString("ExpandAll");
            itemExpandAll.Click += new RoutedEventHandler(this.itemExpandAll_Click);
            itemExpandAll.Icon = image;
            contextMenu.Items.Add(itemExpandAll);

            bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            bitmapImage.UriSource = new Uri(_path + "tree_hide32.png", UriKind.Absolute);
            bitmapImage.EndInit();
            image = new Image();
            image.Source = bitmapImage;
            image.MaxWidth = 20;
            MenuItem itemHideAll = new MenuItem();
            itemHideAll.Header = Translation.GetString("HideAll");
            itemHideAll.Click += new RoutedEventHandler(this.itemHideAll_Click);
            itemHideAll.Icon = image;
            contextMenu.Items.Add(itemHideAll);

            bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            bitmapImage.UriSource = new Uri(_path + "tree_show32.png", UriKind.Absolute);
            bitmapImage.EndInit();
            image = new Image();
            image.Source = bitmapImage;
            image.MaxWidth = 20;
            MenuItem itemShowAll = new MenuItem();
            itemShowAll.Header = Translation.GetString("ShowAll");
            itemShowAll.Click += new RoutedEventHandler(this.itemShowAll_Click);
            itemShowAll.Icon = image;
            contextMenu.Items.Add(itemShowAll);

            bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            bitmapImage.UriSource = new Uri(_path + "mirror32.png", UriKind.Absolute);
            bitmapImage.EndInit();
            image = new Image();
            image.Source = bitmapImage;
            image.MaxWidth = 20;
            MenuItem itemMirror = new MenuItem();
            itemMirror.Header = Translation.GetString("Mirror");
            itemMirror.Click += new RoutedEventHandler(this.itemMirror_Click);
            itemMirror.Icon = image;
            contextMenu.Items.Add(itemMirror);

            bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            bitmapImage.UriSource = new Uri(_path + "offset32.png", UriKind.Absolute);
            bitmapImage.EndInit();
            image = new Image();
            image.Source = bitmapImage;
            image.MaxWidth = 20;
            MenuItem itemOffset = new MenuItem();
            itemOffset.Header = Translation.GetString("Offset");
            itemOffset.Click += new RoutedEventHandler(this.itemOffset_Click);
            itemOffset.Icon = image;
            contextMenu.Items.Add(itemOffset);

            bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            bitmapImage.UriSource = new Uri(_path + "workobject32.png", UriKind.Absolute);
            bitmapImage.EndInit();
            image = new Image();
            image.Source = bitmapImage;
            image.MaxWidth = 20;
            MenuItem itemExchangeWorkObject = new MenuItem();
            itemExchangeWorkObject.Header = Translation.GetString("ExchangeWorkObject");
            itemExchangeWorkObject.Click += new RoutedEventHandler(this.itemExchangeWorkObject_Click);
            itemExchangeWorkObject.Icon = image;
            contextMenu.Items.Add(itemExchangeWorkObject);

            bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            bitmapImage.UriSource = new Uri(_path + "Convert2InlineTarget32.png", UriKind.Absolute);
            bitmapImage.EndInit();
            image = new Image();
            image.Source = bitmapImage;
            image.MaxWidth = 20;
            MenuItem itemConvert2Inline = new MenuItem();
            itemConvert2Inline.Header = Translation.GetString("Convert2Inline");
            itemConvert2Inline.Click += new RoutedEventHandler(this.itemConvert2Inline_Click);
            itemConvert2Inline.Icon = image;
            // The check returns true when no named (non-inline) robtarget is referenced by any
            // move instruction, and in that case the item is disabled with the explanatory tooltip
            // text.
            if (CheckIfNamedRobtargetsUsedInModule())
            {
                DisableMenuItem(itemConvert2Inline, image, Translation.GetString("Convert2InlineRobtargetsDisabled1", "No named robtargets to convert"));
            }
            contextMenu.Items.Add(itemConvert2Inline);

            bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            bitmapImage.UriSource = new Uri(_path + "Convert2NamedTarget32.png", UriKind.Absolute);
            bitmapImage.EndInit();
            image = new Image();
            image.Source = bitmapImage;
            image.MaxWidth = 20;
            MenuItem itemConvert2Named = new MenuItem();
            itemConvert2Named.Header = Translation.GetString("Convert2Named");
            itemConvert2Named.Click += new RoutedEventHandler(this.itemConvert2Named_Click);
            itemConvert2Named.Icon = image;
            contextMenu.Items.Add(itemConvert2Named);

            bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            bitmapImage.UriSource = new Uri(_path + "DeleteUnusedTargets32.png", UriKind.Absolute);
            bitmapImage.EndInit();
            image = new Image();
            image.Source = bitmapImage;
            image.MaxWidth = 20;
            MenuItem itemDeleteUnused = new MenuItem();
            itemDeleteUnused.Header = Translation.GetString("DeleteUnused");
            itemDeleteUnused.Click += new RoutedEventHandler(this.itemDeleteUnused_Click);
            itemDeleteUnused.Icon = image;
            // Delete-unused is disabled when the module has no robtarget without move
            // instructions; the list is computed again when the item is clicked.
            if (!FindUnusedRobtargets().Any())
            {
                DisableMenuItem(itemDeleteUnused, image, Translation.GetString("DeleteUnusedRobtargetsDisabled1", "No unused robtargets exist"));
            }
            contextMenu.Items.Add(itemDeleteUnused);

            // The base handling runs after all module items have been added and before the menu is
            // opened.
            base.ShowContextMenu(item);

            // The menu is opened in code because it was created during the click rather than
            // declared on the item.
            contextMenu.IsOpen = true;
        }

        private void itemExpandAll_Click(object sender, RoutedEventArgs e)
        {
            foreach (TreeViewItemViewModel child in this.Children)
            {
                // Only the direct routine children are expanded; deeper levels keep their own
                // state.
                child.IsExpanded = true;
            }
        }
        
        private void itemCollapsAll_Click(object sender, RoutedEventArgs e)
        {
            foreach (TreeViewItemViewModel child in this.Children)
            {
                child.IsExpanded = false;
            }
        }
        private void itemHideAll_Click(object sender, RoutedEventArgs e)
        {
            foreach (TreeViewItemViewModel child in this.Children)
            {
                child.IsHidden = true;                
            }
            // After the hidden flags change on every routine, the program document is refreshed.
            this.RefreshModule();
        }
        
        private void itemShowAll_Click(object sender, RoutedEventArgs e)
        {            
            foreach (TreeViewItemViewModel child in this.Children)
            {
                child.IsHidden = false;                
            }
            this.RefreshModule();
        }

        private void itemMirror_Click(object sender, RoutedEventArgs e)
        {
            MirrorDialog dlg = new MirrorDialog();
            dlg.Translate();
            
            // Graphical view clicks are blocked while the modal dialog is open and switched back
            // on afterwards whether the dialog was accepted or cancelled.
            this.Controller.GraphicalViewClickAllowed = false;
            if (dlg.ShowDialog() == true)
            {
                // The mirror works on the whole first module: its text range and the text inside
                // it are passed together with the chosen plane.
                Rapid.TextRange textRange = _rapidProgram.Document.Modules.First().Range;
                string text = _rapidProgram.GetText(textRange);
                this.Controller.MirrorProgram(_rapidProgram, text, textRange, dlg.Plane);
            }
            this.Controller.GraphicalViewClickAllowed = true;
            // Only a YZ mirror leads to the jointtarget check; other planes log no warning.
            if (dlg.Plane == MirrorPlane.YZ)
            {
                GiveWarningIfJointTargets(String.Format(Translation.GetString("ModuleMirrorJointtargetWarning", "Move instructions with jointtargets exist in module {0}. Mirror of jointtargets in YZ plane can not be performed in Mirror command"), _rapidProgram.Name, this.Name));
            }
        }

        private void itemOffset_Click(object sender, RoutedEventArgs e)
        {
            OffsetDialog dlg = new OffsetDialog();
            dlg.Translate();

            this.Controller.GraphicalViewClickAllowed = false;
            if (dlg.ShowDialog() == true)
            {
                // The three values from the dialog are the X, Y and Z offsets applied to the
                // module.
                this.Controller.OffsetModule(_rapidProgram, dlg.OffsetValueX, dlg.OffsetValueY, dlg.OffsetValueZ);                
            }
            this.Controller.GraphicalViewClickAllowed = true;
            // Both checks run after the dialog closes: read-only robtargets and jointtargets each
            // produce at most one warning.
            GiveWarningIfNotDefinedRobtargets(String.Format(Translation.GetString("ModuleOffsetNotDefinedRobtargetWarning", "Move instructions with robtargets not defined in module {0} exist. Offset of not defined robtargets can not be performed in Offset command"), _rapidProgram.Name));
            GiveWarningIfJointTargets(String.Format(Translation.GetString("ModuleOffsetJointtargetWarning", "Move instructions with jointtargets exist in module {0}. Offset of jointtargets can not be performed in Offset command"), _rapidProgram.Name));
        }

        private void itemExchangeWorkObject_Click(object sender, RoutedEventArgs e)
        {
            // Open exchange work object dialog
            ExchangeWorkObjectDialog dlg = new ExchangeWorkObjectDialog(_rapidProgram.WobjData);

            dlg.Translate();

            this.Controller.GraphicalViewClickAllowed = false;
            // Make exchange on all positions if dialog was confirmed with OK
            if (dlg.ShowDialog() == true)
            {
                // When old and new work object are equal there is nothing to exchange, so the
                // controller is not called.
                if (!dlg.OldWorkObject.Equals(dlg.NewWorkObject))
                {
                    this.Controller.ExchangeWorkObjectModule(dlg.OldWorkObject, dlg.NewWorkObject);
                }
            }
            this.Controller.GraphicalViewClickAllowed = true;
        }

        private void itemConvert2Inline_Click(object sender, RoutedEventArgs e)
        {
            this.Convert2Inline();
        }

        private void itemConvert2Named_Click(object sender, RoutedEventArgs e)
        {
            // All named robtargets are made inline first, so the move instructions collected next
            // already hold inline targets that the named command then names again from the current
            // format.
            this.Convert2Inline();                             // Start by making all robtargets inline
            List<MoveInstruction> moveInstructions = _rapidProgram.GetMoveInstructions().ToList();
            RobtargetNameFormat robtargetNameFormat = _shopFloorEditorSettings.LoadRobtargetNameFormat();
            // The name format is loaded from the settings on each click, so changes to the stored
            // format apply to the next conversion.
            RobtargetNameFormatInfo robtargetNameFormatInfo = new RobtargetNameFormatInfo(robtargetNameFormat.Prefix1, robtargetNameFormat.RoutineFlag, robtargetNameFormat.Prefix2, robtargetNameFormat.Postfix);
            this.Controller.Execute(new Convert2NamedRobtargetCommand(moveInstructions, _rapidProgram, robtargetNameFormatInfo));    //Make all inline robtargets named with correct name
        }

        private void Convert2Inline()
        {
            // Gather definitions (RobTarget class) where 'Inline' is set to 'False'.
            // Those definitions will be removed and moved instructions updated.
            // Instructions with named robtargets will then be converted to inline robtargets.
            List<RobTarget> namedRobtarget = _rapidProgram.AllRobTargets.Where(x => x.Inline == false).ToList();
            // With no named robtargets there is nothing to convert and no command is run.
            if (namedRobtarget.Any())
            {
                List<Command> commands = new List<Command>();
                List<MoveInstruction> moveInstructions = _rapidProgram.GetMoveInstructions().ToList();
                if (moveInstructions.Any())
                {
                    // Inserting at index 0 twice leaves the delete command first and this convert
                    // command second in the list handed to the compound command.
                    commands.Insert(0, new Convert2InlineRobtargetCommand(moveInstructions, _rapidProgram));      // Convert all moveinstructions with named robtargets refering to the same point to inline robtargets
                }
                commands.Insert(0, new DeleteNamedRobtargetCommand(namedRobtarget, _rapidProgram));             // Remove named robtarget definitions
                // Both steps go to the controller as one compound command in a single Execute
                // call.
                this.Controller.Execute(new CompoundCommand(commands));                                      // Make all named robtargets inline
            }
        }
        private void itemDeleteUnused_Click(object sender, RoutedEventArgs e)
        {
            // The unused list is gathered again at click time, so it matches the program when the
            // command is built.
            this.Controller.Execute(new DeleteNamedRobtargetCommand(FindUnusedRobtargets(), _rapidProgram));
        }

        private List<RobTarget> FindUnusedRobtargets()
        {
            // Any robtarget, inline or named, that no move instruction refers to counts as unused;
            // for example a definition with zero move instructions is returned, one used by two
            // moves is not.
            return _rapidProgram.AllRobTargets.Where(x => !x.MoveInstructions.Any()).ToList();

        }

        /// <summary>
        /// Read-only robtargets are treated as targets that the offset cannot change, and a single
        /// warning is logged however many exist.
        /// </summary>
        private void GiveWarningIfNotDefinedRobtargets(string message)
        {
            // Perform check if 'Readonly' exist from robtarget defined in external rapidprogram inside workcell (not own station).
            if (_rapidProgram.AllRobTargets.Where(x => x.ReadOnly == true).Any())
            {
                Logger.Operator.LogWarningMessage(Translation.GetString("ShopFloorEditor", "ShopFloor Editor"), message);
            }
        }

        /// <summary>
        /// Logs the warning once if any instruction in any routine of the document has an argument
        /// of type jointtarget.
        /// </summary>
        private void GiveWarningIfJointTargets(string message)
        {
            // Perform check if 'Jointtargets' exist in instruction
            if (RapidFacade.GetRoutines(_rapidProgram.Document).Where(x => x.Instructions.Where(y => y.GetArgumentType("jointtarget") != null).Any()).Any())
            {
                Logger.Operator.LogWarningMessage(Translation.GetString("ShopFloorEditor", "ShopFloor Editor"), message);
            }
        }

        /// <summary>
        /// Returns false as soon as any named robtarget is used by at least one move instruction;
        /// e.g. two named targets with no moves and only inline targets in use give true.
        /// </summary>
        private bool CheckIfNamedRobtargetsUsedInModule()
        {
            if (_rapidProgram.AllRobTargets.Where(x => x.Inline == false && x.MoveInstructions.Any()).Any())
            {
                return false;
            }
            return true;
        }
        
        /// <summary>
        /// Refreshes the program's document after bulk visibility changes on the routines.
        /// </summary>
        private void RefreshModule()
        {

            _rapidProgram.RefreshDoc();
        }

        #endregion
    }
}
