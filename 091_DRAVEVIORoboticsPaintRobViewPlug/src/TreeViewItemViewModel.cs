/*
 * Base view model for the nodes of a WPF tree, holding a parent, a DrawableController, selected,
 * expanded and hidden flags, and child nodes. Children live in an ObservableCollection that is
 * exposed only through a DispatchingCollection tied to ModuleTreeViewViewModel.GuiDispatcher. Only
 * IsSelected raises PropertyChanged here. Subclasses override the selection, double-click and
 * delete hooks, which do nothing in this class, and ShowContextMenu, which stops clicks in the
 * graphical view while a context menu holds the mouse.
 */
#region References

using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Input;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Util;
using DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents;

#endregion

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor
{
    /// <summary>
    /// Base class for all ViewModel classes displayed by TreeViewItems.  
    /// This acts as an adapter between a raw data object and a TreeViewItem.
    /// </summary>
    public class TreeViewItemViewModel : INotifyPropertyChanged
    {
        #region Data

        DrawableController _drawableController;
        bool _isSelected;
        bool _isHidden;

        /// <summary>
        /// Created over _children in the constructor; Children returns this wrapper and never the
        /// raw collection.
        /// </summary>
        readonly DispatchingCollection<ObservableCollection<TreeViewItemViewModel>, TreeViewItemViewModel> _childrenDispatcher;
        private readonly TreeViewItemViewModel _parent;

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        private readonly ObservableCollection<TreeViewItemViewModel> _children = new ObservableCollection<TreeViewItemViewModel>();
        /// <summary>
        /// Nodes start expanded; the IsExpanded and IsHidden setters raise no change notice, so
        /// bound views see new values only when they read them again.
        /// </summary>
        private bool _isExpanded = true;

        #region Constructor

        protected TreeViewItemViewModel(TreeViewItemViewModel parent, DrawableController drawableController)
        {
            _parent = parent;
            _drawableController = drawableController;
            _childrenDispatcher = new DispatchingCollection<ObservableCollection<TreeViewItemViewModel>, TreeViewItemViewModel>(_children, ModuleTreeViewViewModel.GuiDispatcher);
        }

        #endregion // Constructor

        #region Presentation Members

        public DrawableController Controller
        {
            get { return _drawableController; }
        }

        /// <summary>
        /// Gets/sets whether the TreeViewItem 
        /// associated with this object is expanded.
        /// </summary>
        public virtual bool IsExpanded
        {
            get { return _isExpanded; }
            set { _isExpanded = value; }
        }

        /// <summary>
        /// Gets/sets whether the TreeViewItem 
        /// associated with this object is selected.
        /// </summary>
        public virtual bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // Notifying only on a real change stops a two-way binding from bouncing the same
                // value back and forth.
                if (value != _isSelected)
                {
                    _isSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }

        /// <summary>
        /// Raises an IsSelected notice for the whole subtree, children before the parent, without
        /// changing any value, so views re-read it when an overriding getter depends on state that
        /// changed outside the setter.
        /// </summary>
        public void RefreshSelected()
        {
            foreach (TreeViewItemViewModel child in Children)
            {
                child.RefreshSelected();
            }
            OnPropertyChanged("IsSelected");
        }

        /// <summary>
        /// Gets/sets whether the TreeViewItem 
        /// associated with this object is hidden.
        /// </summary>
        public virtual bool IsHidden
        {
            get { return _isHidden; }
            set 
            { 
                _isHidden = value;
            }
        }

        /// <summary>
        /// Returns the logical parent of this object.
        /// </summary>
        public TreeViewItemViewModel Parent
        {
            get { return _parent; }
        }

        /// <summary>
        /// Returns the collection of child items of this object.
        /// </summary>
        public DispatchingCollection<ObservableCollection<TreeViewItemViewModel>, TreeViewItemViewModel> Children
        {
            get { return _childrenDispatcher; }
        }

        #endregion // Presentation Members

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Raised when a property on this object has a new value.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));

        }

        #endregion // INotifyPropertyChanged Members

        public virtual void ShowContextMenu(TreeViewItem item)
        {
            // The item must already have a ContextMenu. While the menu holds mouse capture, the
            // controller's GraphicalViewClickAllowed is false, and losing capture sets it back to
            // true.
            item.ContextMenu.GotMouseCapture += ContextMenu_GotMouseCapture;
            item.ContextMenu.LostMouseCapture += ContextMenu_LostMouseCapture;
        }

        /// <summary>
        /// Half opacity on the item and its icon marks it disabled, and SetShowOnDisabled keeps the
        /// tooltip visible, since WPF otherwise hides tooltips on disabled elements.
        /// </summary>
        protected void DisableMenuItem(MenuItem menuItem, Image menuItemImage, string toolTipText = null)
        {
            menuItem.IsEnabled = false;
            menuItem.Opacity = .5;
            menuItem.ToolTip = toolTipText;
            ToolTipService.SetShowOnDisabled(menuItem, true);
            menuItemImage.Opacity = .5;
        }

        private void ContextMenu_GotMouseCapture(object sender, MouseEventArgs e)
        {
            Controller.GraphicalViewClickAllowed = false;
        }

        private void ContextMenu_LostMouseCapture(object sender, MouseEventArgs e)
        {
            Controller.GraphicalViewClickAllowed = true;
        }

        public virtual void SelectItem()
        {

        }

        public virtual void CtrlSelectItem()
        {

        }

        public virtual void ShiftSelectItem()
        {

        }

        public virtual void DoubleClickAction()
        {

        }

        public virtual void DeleteItem()
        {

        }
    }
}
