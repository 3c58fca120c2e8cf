/*
 * Presents one brush event of the scene as a tree view item and hands selection, deletion and
 * centering to the shared drawable controller. IsSelected reads the brush event's own selection
 * state, and the three select methods send Select, CtrlSelect or ShiftSelect commands for this
 * event to the controller's selection component. Instruction builds display text from the brush
 * instruction name, the event number and an optional trigger. ShowContextMenu builds a right-click
 * menu whose delete and center entries call the same private methods as DeleteItem and
 * DoubleClickAction, and whose clear-selection entry calls the controller.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Rsx = DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization.Translation;
using DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents;
using DRAVEVIO.Robotics.Paint.RobView.SFE_Scene;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor
{
    public class SetBrushInstructionViewModel : TreeViewItemViewModel
    {
        private BrushEventComponent _brushEvent;

        /// <summary>
        /// Base of the absolute pack URIs for the menu icons; each icon file name is appended to it
        /// in ShowContextMenu.
        /// </summary>
        private const string _path = "pack://application:,,,/DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor;component/Resources/";

        internal SetBrushInstructionViewModel(TreeViewItemViewModel parent, DrawableController controller, BrushEventComponent brushEvent) : base(parent, controller)
        {
            _brushEvent = brushEvent;
        }

        public override bool IsSelected
        {
            get
            {
                // The state comes from the brush event, so the tree shows whatever selection the
                // scene holds; the setter stores no value and only raises a change notice when the
                // value it is given differs from that state.
                return _brushEvent.Selected;
            }
            set
            {
                if(value != _brushEvent.Selected)
                {
                    OnPropertyChanged("IsSelected");
                }
            }
        }

        public override void SelectItem()
        {
            Controller.SelectionComponent.SetBrushSelectCommand(_brushEvent, SelectionComponent.SelectCommand.Select);
        }

        public override void CtrlSelectItem()
        {
            Controller.SelectionComponent.SetBrushSelectCommand(_brushEvent, SelectionComponent.SelectCommand.CtrlSelect);
        }

        public override void ShiftSelectItem()
        {
            Controller.SelectionComponent.SetBrushSelectCommand(_brushEvent, SelectionComponent.SelectCommand.ShiftSelect);
        }

        #region properties

        public BrushEventComponent SetBrushInstruction
        {
            get { return _brushEvent; }
        }

        public string Instruction
        {
            get
            {
                // For name SetBrush, number 3 and an axis member named X with TrigValue 12.346,
                // this gives SetBrush 3\X:=12.35, with the decimal separator taken from
                // RapidProgram.NumberFormatInfo; with Axis.None only SetBrush 3 is returned.
                string s = string.Format("{0} {1}", Name, _brushEvent.Number);
                if (_brushEvent.TrigAxis != Axis.None)
                {
                    s = string.Format(@"{0}\{1}:={2}", s, _brushEvent.TrigAxis, Math.Round(_brushEvent.TrigValue, 2).ToString(RapidProgram.NumberFormatInfo));

                }
                return s;
            }
        }

        public string Name
        {
            get
            {
                return _brushEvent.BrushInstruction.Name;
            }
        }
        #endregion


        public override void ShowContextMenu(TreeViewItem item)
        {
            // Create a ContextMenu item
            ContextMenu cm = new ContextMenu();

            // Assign it to the treeView item's context menu
            item.ContextMenu = cm;


            //===DeleteSetBrushInstruction
            //-Delete-

            BitmapImage bitMapInfoSceneDeleteImage = new BitmapImage();
            // BeginInit and EndInit bracket the UriSource assignment so the bitmap loads with its
            // source already set; the same pattern repeats for each icon.
            bitMapInfoSceneDeleteImage.BeginInit();
            bitMapInfoSceneDeleteImage.UriSource = new Uri(_path + "delete.png", UriKind.Absolute);
            bitMapInfoSceneDeleteImage.EndInit();

            Image infoSceneDeleteIcon = new Image();
            infoSceneDeleteIcon.Source = bitMapInfoSceneDeleteImage;
            infoSceneDeleteIcon.MaxWidth = 20;

            MenuItem inmfDeleteSetBrushInstruction = new MenuItem();

            // The header text depends on how many brush events are selected, one or any other
            // count, and not on this item alone, since the delete call passes no brush event to
            // the controller.
            if (Controller.SelectedStatus.SelectedBrushEvents.Count == 1)
            {
                inmfDeleteSetBrushInstruction.Header = Rsx.GetString("contextMenuRightClick.mnuDeleteBrushEventOne.contextMenuStripItem");
            }
            else
            {
                inmfDeleteSetBrushInstruction.Header = Rsx.GetString("contextMenuRightClick.mnuDeleteBrushEventMany.contextMenuStripItem");
            }

            inmfDeleteSetBrushInstruction.Click += new System.Windows.RoutedEventHandler(itemDeleteSetBrushInstruction_Click);
            inmfDeleteSetBrushInstruction.Icon = infoSceneDeleteIcon;

            //Disable DeleteSetBrushInstruction when deleting brush events is not allowed.
            if (!Controller.DeleteBrushEventAllowed())
            {
                // When the controller forbids deleting brush events, the entry is still added but
                // is disabled, together with its icon, through DisableMenuItem.
                DisableMenuItem(inmfDeleteSetBrushInstruction, infoSceneDeleteIcon);
            }
            cm.Items.Add(inmfDeleteSetBrushInstruction);

            //===SetCenterMoveInstruction

            BitmapImage bitMapSceneInfoCenterImage = new BitmapImage();
            bitMapSceneInfoCenterImage.BeginInit();
            bitMapSceneInfoCenterImage.UriSource = new Uri(_path + "setCenterBlue32.png", UriKind.Absolute);
            bitMapSceneInfoCenterImage.EndInit();

            Image sceneCenterIcon = new Image();
            sceneCenterIcon.Source = bitMapSceneInfoCenterImage;
            sceneCenterIcon.MaxWidth = 20;

            MenuItem inmfSetCenter = new MenuItem();
            inmfSetCenter.Header = Rsx.GetString("contextMenuRightClick.mnuSetCenter.contextMenuStripItem");

            inmfSetCenter.Click += new System.Windows.RoutedEventHandler(itemSetCenter_Click);
            inmfSetCenter.Icon = sceneCenterIcon;

            cm.Items.Add(inmfSetCenter);

            //===ClearSelection
            BitmapImage bitMapInfoSceneCancelImage = new BitmapImage();
            bitMapInfoSceneCancelImage.BeginInit();
            bitMapInfoSceneCancelImage.UriSource = new Uri(_path + "clearSelection32.png", UriKind.Absolute);
            bitMapInfoSceneCancelImage.EndInit();

            Image infoSceneCancelIcon = new Image();
            infoSceneCancelIcon.Source = bitMapInfoSceneCancelImage;
            infoSceneCancelIcon.MaxWidth = 20;

            MenuItem inmfClearSelection = new MenuItem();
            inmfClearSelection.Header = Rsx.GetString("contextMenuRightClick.mnuClearSelection.contextMenuStripItem");
            inmfClearSelection.Click += new System.Windows.RoutedEventHandler(itemClearSelection_Click);
            inmfClearSelection.Icon = infoSceneCancelIcon;

            cm.Items.Add(inmfClearSelection);

            // The base call runs after all three entries are added and before the menu is opened,
            // and setting IsOpen shows the menu right away.
            base.ShowContextMenu(item);

            cm.IsOpen = true;
        }

        public override void DeleteItem()
        {
            DeleteInstruction();
        }

        private void itemDeleteSetBrushInstruction_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            DeleteInstruction();
        }

        /// <summary>
        /// Both DeleteItem and the menu click come here; no brush event is passed, so the
        /// controller decides which events are removed.
        /// </summary>
        private void DeleteInstruction()
        {
            Controller.DeleteBrushEvents();
        }

        private void itemSetCenter_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            SetCenter();
        }

        public override void DoubleClickAction()
        {
            SetCenter();
        }

        /// <summary>
        /// Shared by the menu entry and a double click; the view is centered on this brush event's
        /// position.
        /// </summary>
        private void SetCenter()
        {
            Controller.SetCenter(_brushEvent.Position);
        }

        private void itemClearSelection_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Hands clearing of the selection to the controller; this brush event is not
            // referenced.
            Controller.ClearSelectedObject();
        }
    }
}
