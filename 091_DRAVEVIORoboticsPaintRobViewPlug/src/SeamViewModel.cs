/*
 * Groups the move instructions of one seam under a single tree node, with one
 * MoveInstructionViewModel child per instruction in list order. Expansion state is kept in the
 * SeamDisplayInfo passed in. Selecting the node becomes a selection of its move instructions
 * through the controller's SelectionComponent. The context menu override is empty and does not
 * call the base, so right-clicking a seam builds no menu.
 */
using System.Collections.Generic;
using System.Linq;

using DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents;

using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor
{
    /// <summary>
    /// seam view model
    /// </summary>
    public class SeamViewModel : TreeViewItemViewModel
    {
        #region declaration

        private string _seamName;
        private SeamDisplayInfo _seamDisplayInfo;
        private const string _path = @"pack://application:,,,/DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor;component/Resources/";

        #endregion

        #region constructor

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="controller"></param>
        /// <param name="seam"></param>
        /// <param name="seamName"></param>
        /// <param name="seamDisplayInfo"></param>
        public SeamViewModel(TreeViewItemViewModel parent, DrawableController controller, List<MoveInstruction> seam, string seamName, SeamDisplayInfo seamDisplayInfo)
            : base(parent, controller)
        {
            _seamName = seamName;
            _seamDisplayInfo = seamDisplayInfo;
            // The property reads and writes the same SeamDisplayInfo, so this assignment changes
            // nothing and raises no PropertyChanged.
            this.IsExpanded = _seamDisplayInfo.IsExpanded;

            foreach (MoveInstruction moveInstruction in seam)
            {
                Children.Add(new MoveInstructionViewModel(this, Controller, moveInstruction));
            }
        }

        #endregion

        #region TreeView UI interface

        /// <summary>
        /// handle IsExpanded in new viewmodel
        /// </summary>
        public override bool IsExpanded
        {
            get { return _seamDisplayInfo.IsExpanded; }
            set
            {
                // Writing through to SeamDisplayInfo lets whoever holds that object see and keep
                // the expansion state; PropertyChanged fires only when the value really changes.
                if (_seamDisplayInfo.IsExpanded != value)
                {
                    _seamDisplayInfo.IsExpanded = value;
                    OnPropertyChanged("IsExpanded");
                }
            }
        }

        public override void SelectItem()
        {
            // The first child is selected plainly and, when there are two or more, the last is
            // Shift-selected so the selection spans the seam's instructions; a seam with one
            // instruction gets only the plain selection.
            MoveInstructionViewModel selectedMovInst = this.Children.First() as MoveInstructionViewModel;

            Controller.SelectionComponent.MoveInstructionSelectCommand(selectedMovInst.MoveInstruction, SelectionComponent.SelectCommand.Select);
            if (Children.Count > 1)
            {
                selectedMovInst = this.Children.Last() as MoveInstructionViewModel;
                Controller.SelectionComponent.MoveInstructionSelectCommand(selectedMovInst.MoveInstruction, SelectionComponent.SelectCommand.ShiftSelect);
            }
            IsSelected = true;
        }

        #endregion

        #region public interface

        /// <summary>
        /// Gets the name
        /// </summary>
        public string Name
        {
            get { return _seamName; }
        }

        #endregion

        #region ContextMenu

        /// <summary>
        /// interface ContextMenu
        /// </summary>
        public override void ShowContextMenu(System.Windows.Controls.TreeViewItem item)
        {
        }

        #endregion
    }
}
