/*
 * Represents one dispense instruction as a node in the shop floor tree and passes user actions on
 * it to the DrawableController. Selection clicks go to the controller's SelectionComponent as
 * plain, Ctrl or Shift selection of the wrapped instruction. IsSelected reads back the
 * instruction's own Selected flag, so selection state lives in the model rather than in this node.
 * The context menu is rebuilt on each request with a delete entry and a clear selection entry, and
 * both delete paths end in the controller's DeleteDispenseInstructions.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

using DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents;

using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor
{
    /// <summary>
    /// dispense instruction view model
    /// </summary>
    public class DispenseInstructionViewModel : TreeViewItemViewModel
    {
        #region declaration

        private DispenseInstruction _dispenseInstruction;
        /// <summary>
        /// Pack URI prefix for images compiled into the ShopFloorEditor assembly; the icon's file
        /// name is appended to it.
        /// </summary>
        private const string _path = @"pack://application:,,,/DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor;component/Resources/";

        #endregion

        #region constructor

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="controller"></param>
        /// <param name="dispenseInstruction"></param>
        internal DispenseInstructionViewModel(TreeViewItemViewModel parent, DrawableController controller, DispenseInstruction dispenseInstruction)
            : base(parent, controller)
        {
            _dispenseInstruction = dispenseInstruction;
        }

        #endregion

        #region TreeView UI interface

        /// <summary>
        /// handle IsSelected
        /// </summary>
        public override bool IsSelected
        {
            // Reading goes to the instruction's Selected flag, so the tree shows whatever the
            // selection component has set on it.
            get { return _dispenseInstruction.Selected; }
            set
            {
                // PropertyChanged is raised only when the requested value differs from the
                // instruction's flag, which makes the bound view read the flag again.
                if (value != _dispenseInstruction.Selected)
                {
                    this.OnPropertyChanged("IsSelected");
                }
            }
        }

        public override void SelectItem()
        {
            Controller.SelectionComponent.DispenseInstructionSelectCommand(_dispenseInstruction, SelectionComponent.SelectCommand.Select);
        }

        public override void CtrlSelectItem()
        {
            Controller.SelectionComponent.DispenseInstructionSelectCommand(_dispenseInstruction, SelectionComponent.SelectCommand.CtrlSelect);
        }

        public override void ShiftSelectItem()
        {
            Controller.SelectionComponent.DispenseInstructionSelectCommand(_dispenseInstruction, SelectionComponent.SelectCommand.ShiftSelect);
        }

        #endregion

        #region public interface

        public DispenseInstruction DispenseInstruction
        {
            get { return _dispenseInstruction; }
        }


        /// <summary>
        /// Gets the name
        /// </summary>
        public string Instruction
        {
            // string.Format turns a null Name into an empty string, so bindings to Instruction get
            // an empty string rather than null.
            get { return string.Format("{0}", Name); }
        }

        /// <summary>
        /// Gets the name
        /// </summary>
        public string Name
        {
            get { return _dispenseInstruction.Instruction.Name; }
        }

        #endregion

        #region ContextMenu

        public override void ShowContextMenu(TreeViewItem item)
        {
            // A new menu is made and attached to the tree item on every call, so its entries and
            // their enabled state match the selection at the moment of the right-click.
            ContextMenu contextMenu = new ContextMenu();
            item.ContextMenu = contextMenu;

            BitmapImage bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            bitmapImage.UriSource = new Uri(_path + "delete.png", UriKind.Absolute);
            bitmapImage.EndInit();
            Image image = new Image();
            image.Source = bitmapImage;
            image.MaxWidth = 20;

            MenuItem mnuRoutineDelete = new MenuItem();

            // The singular header is used only when exactly one dispense instruction is selected;
            // zero or several give the plural text.
            if (Controller.SelectedStatus.SelectedDispenseInstructions.Count == 1)
            {
                mnuRoutineDelete.Header = Translation.GetString("contextMenuRightClick.mnuDeleteDispenseInstructionOne.contextMenuStripItem");
            }
            else
            {
                mnuRoutineDelete.Header = Translation.GetString("contextMenuRightClick.mnuDeleteDispenseInstructionMany.contextMenuStripItem");
            }

            mnuRoutineDelete.Click += new System.Windows.RoutedEventHandler(this.itemDeleteDispenseInstruction_Click);
            mnuRoutineDelete.Icon = image;

            // The entry is still added when deletion is not allowed, but it is disabled together
            // with its icon.
            if (Controller.DeleteDispenseInstructionAllowed() == false)
            {
                DisableMenuItem(mnuRoutineDelete, image);
            }

            contextMenu.Items.Add(mnuRoutineDelete);

            BitmapImage bitmapImageClearSelection = new BitmapImage();
            bitmapImageClearSelection.BeginInit();
            bitmapImageClearSelection.UriSource = new Uri(_path + "clearSelection32.png", UriKind.Absolute);
            bitmapImageClearSelection.EndInit();
            Image imageClearSelection = new Image();
            imageClearSelection.Source = bitmapImageClearSelection;
            imageClearSelection.MaxWidth = 20;

            MenuItem mnuClearSelection = new MenuItem();
            mnuClearSelection.Header = Translation.GetString("contextMenuRightClick.mnuClearSelection.contextMenuStripItem");
            mnuClearSelection.Click += new System.Windows.RoutedEventHandler(this.itemClearSelection_Click);
            mnuClearSelection.Icon = imageClearSelection;

            contextMenu.Items.Add(mnuClearSelection);
            // The base implementation gets the item after both entries are in place, and only then
            // is the menu opened.
            base.ShowContextMenu(item);

            contextMenu.IsOpen = true;
        }

        public override void DeleteItem()
        {
            DeleteInstruction();
        }

        private void itemDeleteDispenseInstruction_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            DeleteInstruction();
        }

        private void DeleteInstruction()
        {
            // No instruction is passed, so what gets deleted is decided by the controller's own
            // state rather than by this node; DeleteItem and the menu entry behave the same.
            Controller.DeleteDispenseInstructions();
        }

        private void itemClearSelection_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Controller.ClearSelectedObject();
        }

        #endregion
    }
}
