using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.GUILibrary.FileTree.FileSystemTree;
using DRAVEVIO.Robotics.Paint.RobView.GUILibrary.FileTree.Common.Commands;
using DRAVEVIO.Robotics.Paint.RobView.GUILibrary.FileTree.FileSystemTree.Commands;

namespace DRAVEVIO.Robotics.Paint.RobView.GUILibrary.FileTree.Common
{
  /// <summary>
  /// The parent class of the Tree class
  /// </summary>
  public abstract class TreeModelView : INotifyPropertyChanged
  {
    /// <summary>
    /// Occurs when Root has changed, used for MachinesTree where root can change dynamically.
    /// </summary>
    public event EventHandler<RootChangeEventArgs> RootChanged;

    /// <summary>
    /// Occurs when Enabled has changed.
    /// </summary>
    public event EventHandler<EnabledChangeEventArgs> EnabledChanged;

    /// <summary>
    /// Occurs when new Message should be displayed.
    /// </summary>
    public event EventHandler<NewMessageEventArgs> OnNewMessage;

    private bool _enabled = true;

    private ObservableCollection<TreeItemModelView> _root = new ObservableCollection<TreeItemModelView>();

    //To remember current tree state after refresh.
    private List<string> _expandedNodes = new List<string>();

    private RefreshCommand _refreshCommand;

    /// <summary>
    /// Create a new Tree and sets the root
    /// </summary>
    /// <param name="root"></param>
    public TreeModelView(object root)
    {
      // SetRoot is virtual and runs from this base constructor, before any subclass constructor
      // body. RootChanged cannot have subscribers yet, so the base version raises nothing here.
      SetRoot(root);
    }

    /// <summary>
    /// Abstract method which refreshes the whole tree
    /// </summary>
    public abstract void Refresh();

    /// <summary>
    /// Sets Root. This is a virtual method which allows subclasses to implements different methods of finding the root.
    /// </summary>
    /// <param name="root">The root.</param>
    public virtual void SetRoot( object root )
    {
      if (RootChanged != null)
        RootChanged(this, new RootChangeEventArgs( root ));
    }

    /// <summary>
    /// Gets RefreshCommand.
    /// </summary>
    /// <value>The command.</value>
    public RefreshCommand RefreshCommand
    {
      get
      {
        if (_refreshCommand == null) _refreshCommand = new RefreshCommand(this);
        return _refreshCommand;
      }
    }

    /// <summary>
    /// Gets or sets the root.
    /// </summary>
    /// <value>The root.</value>
    public ObservableCollection<TreeItemModelView> Root
    {
      get { return _root; }
      set
      {
        _root = value;
        // State storing and restoring walk _root, so after a replacement they use the new
        // collection.
        FirePropertyChanged("Root");
      }
    }

    //Enabled property indicates if the GUI process is running or not.
    public bool Enabled {
      get {  return _enabled; }
      set {
        if (_enabled != value) {
          _enabled = value;
          FirePropertyChanged("Enabled");
          // EnabledChanged is raised only on an actual change, after PropertyChanged.
          if (EnabledChanged != null)
            EnabledChanged(this, new EnabledChangeEventArgs(_enabled));
        }
      }
    }

    /// <summary>
    /// Fire the OnNewMessage event.
    /// </summary>
    /// <param name="title"></param>
    /// <param name="message"></param>
    protected void FireNewMessage(string title, string message)
    {
      if (OnNewMessage != null)
        OnNewMessage(this, new NewMessageEventArgs( title,  message));
    }

    /// <summary>
    /// Stores the current tree state
    /// </summary>
    protected void StoreTreeState()
    {
      // Cleared first so the list holds only nodes expanded at this moment, not leftovers from an
      // earlier store.
      _expandedNodes.Clear();
      foreach (TreeItemModelView item in _root)
        CheckNodeExpanded( item );
    }

    private void CheckNodeExpanded(TreeItemModelView item)
    {
      // Top-level items (no parent) are never recorded. Their expansion is not part of the saved
      // state.
      if ((item.Parent != null) && item.IsExpanded)
        AddItemToExpandedList( item );

      foreach (TreeItemModelView child in item.Children)
        CheckNodeExpanded( child );
    }
    
    /// <summary>
    /// Restore the tree state previously stored
    /// </summary>
    protected void LoadTreeState()
    {
      foreach (TreeItemModelView item in _root)
        NodeExpanded( item );
    }

    private void NodeExpanded(TreeItemModelView item)
    {
      // Top-level items are skipped here as well. Setting IsExpanded may load children and expand
      // ancestors.
      if ( item.Parent != null && ItemInExpandedList( item ))
        item.IsExpanded = true;

      // Children is read after the expand above, so children loaded by that expand are visited and
      // restored too.
      foreach (TreeItemModelView child in item.Children)
        NodeExpanded( child );      
    }

    //Check if item is in the list of nodes that were expanded
    private bool ItemInExpandedList(TreeItemModelView item)
    {
      // Machine items are keyed by their chain of names, others by Path. List.Contains compares
      // keys case-sensitively.
      if (item is MachineTreeItemModelView)
        return _expandedNodes.Contains( CreateFullPath( item ) );

      return _expandedNodes.Contains( item.Path );
    }

    //Add a node to the list of expanded nodes
    private void AddItemToExpandedList(TreeItemModelView item)
    {
      if (item is MachineTreeItemModelView)
        _expandedNodes.Add( CreateFullPath( item ) );
      else
        _expandedNodes.Add(item.Path);
    }

    private string CreateFullPath( TreeItemModelView item )
    {
      return AddParent( item );
    }

    private string AddParent( TreeItemModelView item )
    {
      if (item != null)
        return AddParent( item.Parent ) + @"\" + item.Name;

      return string.Empty;
    }   

    /// <summary>
    /// Raised when a property on this object has a new value.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;

    #region Private Helpers
    /// <summary>
    /// Used to fire the PropertyChanged event of the INotifyPropertyChanged interface.
    /// </summary>
    /// <param name="propName">Name of the property.</param>
    private void FirePropertyChanged(string propName)
    {
      if (this.PropertyChanged != null)
        this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
    }
    #endregion
  }
}
