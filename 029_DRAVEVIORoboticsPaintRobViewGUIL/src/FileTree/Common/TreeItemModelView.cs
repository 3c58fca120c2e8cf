using System.Linq;
using System.ComponentModel;
using System.Collections.ObjectModel;
using DRAVEVIO.Robotics.Paint.RobView.GUILibrary.FileTree.Common.Commands;

namespace DRAVEVIO.Robotics.Paint.RobView.GUILibrary.FileTree.Common
{
  /// <summary>
  /// This is a base class for all presentation layer view models.
  /// </summary>
  public abstract class TreeItemModelView : INotifyPropertyChanged
  {
    /// <summary>
    /// Stores the community file item.
    /// </summary>
    protected IFileItem _file;

    private TreeItemModelView _parent;

    /// <summary>
    /// The child views.
    /// </summary>
    protected ObservableCollection<TreeItemModelView> _children;

    private bool _selected = false;

    private bool _expanded = false;

    private bool _online = true;

    private CopyFileCommand _copyCommand;

    /// <summary>
    /// Create a new viewmodel for the tree item
    /// </summary>
    /// <param name="fileItem"></param>
    /// <param name="parent">The parent</param>
    public TreeItemModelView(IFileItem fileItem, TreeItemModelView parent)
    {
      _file = fileItem;
      _parent = parent;
      // AddChildren is abstract and runs from this base constructor, before any subclass
      // constructor body. An override can rely only on _file and _parent, which are set just
      // above.
      AddChildren();
    }

    /// <summary>
    /// Abstract method which needs implementing, allows the sub class View to provide
    /// different classes that inherit from TreeItemModelView and conatain different logic.
    /// </summary>
    public abstract void AddChildren();

    /// <summary>
    /// Gets the file.
    /// </summary>
    /// <value>The file.</value>
    public IFileItem File
    {
      get { return _file; }
    }

    /// <summary>
    /// Gets the parent.
    /// </summary>
    /// <value>The parent.</value>
    public TreeItemModelView Parent
    {
      get { return _parent; }
    }

    /// <summary>
    /// Gets the children.
    /// </summary>
    /// <value>The children.</value>
    public ObservableCollection<TreeItemModelView> Children
    {
      get { return _children; }
    }

    /// <summary>
    /// Whether the children have been requested or loaded in from the community.
    /// </summary>
    public bool ChildrenLoaded
    {
      get
      {
        return _file.ChildrenLoaded;
      }
    }

    /// <summary>
    /// Gets the name.
    /// </summary>
    /// <value>The name.</value>
    public string Name
    {
      get { return _file.Name; }
    }

    /// <summary>
    /// Gets the path.
    /// </summary>
    /// <value>The path.</value>
    public string Path
    {
      get { return _file.Path; }
    }

    /// <summary>
    /// For MachineTreeItem this path is different from the Path property. 
    /// </summary>
    public string DisplayPath
    {
      get { return _file.DisplayPath; }
    }

    /// <summary>
    /// Returns true if the TreeItem contains sub items, e.g. a programfile contains unutputs etc.
    /// </summary>
    public bool IsDirectory
    {
      // AccessDenied entries count as non-directories, like files, so they are never treated as
      // holding sub items.
      get { return _file.Element != ElementType.File && _file.Element != ElementType.AccessDenied; }
    }

    /// <summary>
    /// Is the element a folder or file
    /// </summary>
    public ElementType Element
    {
      get { return _file.Element; }
    }

    /// <summary>
    /// Gets CopyCommand.
    /// </summary>
    /// <value>The command.</value>
    public CopyFileCommand CopyCommand
    {
      get
      {
        // Created on first access and reused afterwards, so bindings always get the same command
        // instance.
        if (_copyCommand == null) _copyCommand = new CopyFileCommand(this);
        return _copyCommand;
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is expanded.
    /// If the tree item is expanded it gets the file children.
    /// </summary>
    public bool IsExpanded
    {
      get { return _expanded; }
      set
      {
        if (value != _expanded)
        {
          _expanded = value;
          FirePropertyChanged("IsExpanded");
        }
        // This check runs on every set, not only on a change. Setting true again while
        // ChildrenLoaded is still false retries the load.
        if (_expanded && !ChildrenLoaded)
          GetChildren();
          
        // Expanding a node expands every ancestor up to the top, so a deep node becomes visible.
        // Collapsing never propagates upward.
        if (_expanded && _parent != null)
          _parent.IsExpanded = true;
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this
    /// instance is selected.
    /// </summary>
    public bool IsSelected
    {
      get { return _selected; }
      set
      {
        if (value != _selected)
        {
          _selected = value;
          FirePropertyChanged("IsSelected");
        }
      }
    }

    /// <summary>
    /// Is the Root where this file comes from online. Disk any switched off USB Key is offline.
    /// </summary>
    public bool Online
    {
      get
      {
        return _online;
      }
      set
      {
        if (value != _online)
        {
          _online = value;
          FirePropertyChanged("Online");
        }
      }
    }

    /// <summary>
    /// forces the refresh of the image, when online status changes. 
    /// </summary>
    public void RefreshImage()
    {
      // Raising "File" makes bindings that read File, such as the image, re-evaluate even though
      // the file object is unchanged.
      FirePropertyChanged("File");
    }

    /// <summary>
    /// Collect all children of this property from disk or community.
    /// </summary>
    public void GetChildren()
    {
      // With no file nothing is loaded and no change is raised.
      if (_file != null)
      {
        _file.GetChildren();
        // The file fetches its children first, then AddChildren rebuilds the view list from them;
        // the reverse order would build from stale data.
        AddChildren();
        FirePropertyChanged("Children");
      }
    }

    /// <summary>
    /// Raised when a property on this treeitemview changes.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Used to fire the PropertyChanged event of the INotifyPropertyChanged interface.
    /// </summary>
    /// <param name="propName">Name of the property.</param>
    private void FirePropertyChanged(string propName)
    {
      if (this.PropertyChanged != null)
        this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
    }
  }
}
