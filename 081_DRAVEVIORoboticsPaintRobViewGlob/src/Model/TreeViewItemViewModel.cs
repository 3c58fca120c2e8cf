/*
 * Base for every node in the signal tree: it holds the parent link, the expanded and selected
 * state, and a child list wrapped with the shared GUI dispatcher. Nodes built for lazy loading
 * start with one shared placeholder child. The first expand removes that placeholder and calls the
 * overridable LoadChildren, which ServerViewModel uses to start its browse.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Util;
using System.Windows.Threading;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;

namespace DRAVEVIO.Robotics.Paint.RobView.GlobalDataServerGroup.Model
{
    public class TreeViewItemViewModel : INotifyPropertyChanged
    {
        private bool _isExpanded;
        private bool _isSelected;

        private readonly DispatchingCollection<ObservableCollection<TreeViewItemViewModel>, TreeViewItemViewModel>  _childrenDispatcher;

        private readonly TreeViewItemViewModel _parent;

        public event PropertyChangedEventHandler PropertyChanged;

        #region Constructor

        protected TreeViewItemViewModel(TreeViewItemViewModel parent)
            : this(parent,false)
        {
        }


        private readonly ObservableCollection<TreeViewItemViewModel> _children = new ObservableCollection<TreeViewItemViewModel>();
        
        protected TreeViewItemViewModel(TreeViewItemViewModel parent, bool lazyLoadChildren)
        {
            _parent = parent;
            // Reads the static dispatcher, so a SignalTreeViewViewModel must already exist.
            _childrenDispatcher = new DispatchingCollection<ObservableCollection<TreeViewItemViewModel>, TreeViewItemViewModel>(_children, SignalTreeViewViewModel.GuiDispatcher);
            // The placeholder gives the tree an expander before real children exist.
            if (lazyLoadChildren) _childrenDispatcher.Add(DummyChild);
        }

        #endregion // Constructor

        #region Presentation Members
        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                if (value != _isExpanded)
                {
                    _isExpanded = value;
                    OnPropertyChanged("IsExpanded");
                }

                // Expand all the way up to the root.
                if (_isExpanded && _parent != null)
                    _parent.IsExpanded = true;
                // Runs on every set, including a collapse, while the placeholder is the only
                // child. Removing it first makes HasDummyChild false, so LoadChildren starts only
                // once until the children are reset.
                if (HasDummyChild)
                {
                    Children.Remove(DummyChild);

                    LoadChildren();

                }
            }
        } 
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (value != _isSelected)
                {
                    _isSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }
        #endregion // Presentation Members

        #region Data

        /// <summary>
        /// One static instance shared by all nodes as the placeholder, compared by reference.
        /// </summary>
        static readonly TreeViewItemViewModel DummyChild = new TreeViewItemViewModel(null);
        public bool HasDummyChild
        {
            // Reads the unwrapped list directly; true only when the placeholder is the sole child.
            get { return this.Children.Count == 1 && _children[0] == TreeViewItemViewModel.DummyChild; }
        }

        #endregion // Data

        #region Presentation Members

        public TreeViewItemViewModel Parent
        {
            get { return _parent; }
        }

        public DispatchingCollection<ObservableCollection<TreeViewItemViewModel>, TreeViewItemViewModel> Children
        {
            get
            {
                return _childrenDispatcher;
            }

        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Called by the IsExpanded setter after the placeholder is removed; the base does nothing.
        /// </summary>
        protected virtual void LoadChildren()
        {
            
        }
        #endregion // Presentation Members



        /// <summary>
        /// No-op here; MachineViewModel overrides it to detach its event handlers.
        /// </summary>
        public virtual void Dispose()
        {
        }
    }
}
