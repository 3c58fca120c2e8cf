using RobotStudio.API.Core;
using RobotStudio.API.Internal;
using RobotStudio.API.Persistence;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace DRAVEVIO.Robotics.RobotStudio
{
  /// <summary>
  /// Provides base support for all types of project objects in RobotStudio.
  /// </summary>
  [DebuggerDisplay("Name = {Name}")]
  public abstract class ProjectObject : IUndoableObject
  {
    private AttributeCollection _attributesCollection;

    [Persistent("Name")]
    [Undoable]
    private string _name;

    [Persistent("Attributes")]
    private CmMap<string, object> _attributes;

    [Persistent("Parent")]
    [Undoable]
    private ProjectObject _internalParent;

    [Undoable]
    [Persistent("UniqueId")]
    private string _uniqueId;

    private CmList<ProjectObject> _internalChildren;

    private uint _changeFlags;

    [Undoable]
    private Project _project;

    private bool _isDead;

    /// <summary>
    /// Subscribes to change notifications for all project objects.
    /// </summary>
    static ProjectObject()
    {
      // Registered once per process in the static constructor; the shared handler raises the
      // static ProjectObjectChanged event for every queued change.
      ChangeNotificationManager.Subscribe(SubscriptionScope.All, null, RaiseProjectObjectChanged);
    }

    /// <summary>
    /// used be application to clear all event references.
    /// </summary>
    internal static void Shutdown()
    {
      // Static events keep their subscribers alive for the life of the process, so this drops them
      // all at application shutdown.
      ProjectObjectChanged = null;
    }

    [Undoable]
    [Persistent("UIVisible")]
    private bool _uiVisible = true;

    [Undoable]
    private int _pimId = -1;

    private bool _isNew = true;

    /// <summary>
    /// Creates a new project object (constructor)
    /// </summary>
    protected ProjectObject()
    {
      APIAssert.Initialized();
      _uiVisible = true;
      _name = string.Empty;
      OnCreatingObject();
    }

    /// <summary>
    /// Creates a project object that is loaded from a document.
    /// </summary>
    protected ProjectObject(PimDocument doc)
    {
      // Loaded objects get their parent and project later in AfterLoadInternal; only the
      // containers are created here.
      OnCreatingObject();
      // Marked as not new so edits made after loading are recorded for undo and raise change
      // notifications.
      IsNew = false;
    }

    /// <summary>
    /// Called when creating a new object.
    /// </summary>
    protected virtual void OnCreatingObject()
    {
      _attributes = new CmMap<string, object>(this, ProjectObjectChangeType.Other);
      _internalChildren = new CmList<ProjectObject>(this, false);
      // A project is its own root, so its _project points to itself.
      if (this is Project)
      {
        _project = (Project)(object)this;
      }
    }

    /// <summary>
    /// defines what ahppens when a projecobject is removed from the owner tree
    /// </summary>
    protected internal virtual void OnDelete()
    {
      // Marked dead first so any Backup during the rest of teardown throws instead of recording
      // undo data for a removed object.
      _isDead = true;
      Selection.SelectedObjects.Remove(this);
      RaiseInternalEvent(InternalEventType.Deleted);
      // Children are torn down before the child list is dropped, so the whole subtree is dead.
      foreach (ProjectObject child in InternalChildren)
      {
        child.OnDelete();
      }
      _attributes = null;
      _internalChildren = null;
      _internalParent = null;
      _project = null;
    }

    /// <summary>
    /// Gets or sets the name of this project object.
    /// </summary>
    public virtual string Name
    {
      get => _name;

      set
      {
        // Names may be empty but never null.
        APIAssert.IsNotNull(value);
        if (_name != value)
        {
          Backup();
          _name = value;
          // Two notifications are raised: Name for listeners that track names, and Other for
          // general change listeners.
          NotifyChange(ProjectObjectChangeType.Name);
          NotifyChange(ProjectObjectChangeType.Other);
        }
      }
    }

    /// <summary>
    /// the name of the object as displayed in various dialogs.
    /// </summary>
    public virtual string DisplayName => Name;

    /// <summary>
    /// The parent of this project object. Note that the value is <c>null</c> if
    /// this project object is a root node in the app.
    /// </summary>
    public virtual ProjectObject Parent
    {
      get
      {
        ProjectObject parent = InternalParent;
        // Internal objects are hidden from the public tree, so the public parent is the nearest
        // ancestor that is not internal.
        while (parent != null && parent.IsInternal)
        {
          parent = parent.InternalParent;
        }
        return parent;
      }
    }

    /// <summary>
    /// Gets the project this project object belongs to.
    /// </summary>
    public Project ContainingProject => this is Project ? (Project)this : _project;

    /// <summary>
    /// Gets the attributes collection of this project object.
    /// </summary>
    public AttributeCollection Attributes
    {
      get
      {
        if (_attributesCollection == null)
        {
          // Created lazily and cached; it wraps the live attribute map, so it always shows current
          // values.
          _attributesCollection = new AttributeCollection(_attributes);
        }
        return _attributesCollection;
      }
    }

    /// <summary>
    /// determines if the project item should be visible in the app. You can set this value to false
    /// and select the object(s) in an add-in (using selection manager) to hide this objects in the user
    /// interface of the  app (can  be used to implement custom link objects for instance). This
    /// object is persisted with the project and will be hidden even after closing and reopening
    /// the project.
    /// </summary>
    public bool UIVisible
    {
      get => _uiVisible;

      set
      {
        if (_uiVisible != value)
        {
          Backup();
          _uiVisible = value;
          NotifyChange(ProjectObjectChangeType.Other);
          NotifyChange(ProjectObjectChangeType.UIVisible);
        }
      }
    }

    /// <summary>
    /// the unlocalized type name of this project item (this is a good way to
    /// determine which type of object this is). This is the same string as given
    /// by the DisplayNameAttribute attribute for the p.o class.
    /// </summary>
    public string TypeDisplayName => APIHelper.GetTypeDisplayName(this);

    /// <summary>
    /// gets a unique identifier for this project item (this will create a unique
    /// identifier if one does not exist).
    /// </summary>
    public string UniqueId
    {
      get
      {
        // create a unique identifier if it does not exist - we need to create one in case
        // some other project references it later on (the project must keep track of all references)
        if (string.IsNullOrEmpty(_uniqueId))
        {
          Guid guid = Guid.NewGuid();
          // The "B" format gives a braced GUID such as {xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx}.
          _uniqueId = guid.ToString("B");
          if (_project != null)
          {
            // Registering as soon as the id exists lets other objects resolve it; the project is
            // marked dirty so the new id gets saved.
            _project.RegisterProjectObject(_uniqueId, this);
            _project.IsDirty = true;
          }
        }
        return _uniqueId;
      }
    }

    /// <summary>
    /// gets the pim document for this project
    /// </summary>
    [Obsolete("No longer supported")]
    public object NativeObject => throw new NotSupportedException();

    internal int PimId { get => _pimId; set => _pimId = value; }

    /// <summary>
    /// yes if this object was just created and not loaded from file.
    /// </summary>
    internal bool IsNew
    {
      get => _isNew;
      set
      {
        // Objects can only move from new to not new, never back.
        if (value) throw new ArgumentException();
        _isNew = false;
        // update children too    
        foreach (ProjectObject child in InternalChildren)
        {
          // A whole subtree becomes not new together, so undo and notification behave the same
          // across it.
          child.IsNew = false;
        }
      }
    }

    internal bool IsDead => _isDead;

    internal uint ChangeFlags { get => _changeFlags; set => _changeFlags = value; }

    internal virtual bool IsInternal => false;

    /// <summary>
    /// gets the internal child objects of this object.
    /// </summary>
    protected internal CmList<ProjectObject> InternalChildren => _internalChildren;

    /// <summary>
    /// gets or sets the internal parent of this object.
    /// </summary>
    protected internal ProjectObject InternalParent
    {
      get => _internalParent;
      set
      {
        if (_internalParent != value)
        {
          // Backup runs before any link changes so undo restores the old parent.
          Backup();
          ProjectObject oldParent = _internalParent;
          if (_internalParent != null)
          {
            // Unlinks from the old parent's child list before the new link, so the object is never
            // listed under two parents.
            _internalParent.InternalChildren.Remove(this);
          }
          _internalParent = value;
          if (_internalParent != null)
          {
            _internalParent.InternalChildren.Add(this);
            // An object attached under an existing (not new) parent takes part in undo and
            // notifications from then on.
            if (!_internalParent.IsNew)
            {
              IsNew = false;
            }
          }
          Project newProject = _internalParent != null ? _internalParent._project : null;
          // Reference comparison, so any equality overload on Project plays no part.
          if ((object)newProject != (object)_project)
          {
            if (_project != null)
            {
              // The old project is told of the removal before SetProject changes the project and
              // its id registration.
              ChangeNotificationManager.ProjectObjectRemoved(_project, this);
            }
            SetProject(newProject);
          }
          RaiseInternalEvent(InternalEventType.Parent, oldParent);
          NotifyChange(ProjectObjectChangeType.Parent);
        }
      }
    }

    /// <summary>
    /// returns the project name and id and displayname.
    /// </summary>
    /// <returns>the string represenatation</returns>
    public override string ToString()
    {
      string desc = DisplayName;
      if (string.IsNullOrEmpty(desc))
      {
        // Unnamed objects are shown as "(Type) - NearestNamedAncestor", or just "(Type)" when no
        // ancestor has a name.
        desc = "(" + TypeDisplayName + ")";
        ProjectObject parent = Parent;

        while (parent != null)
        {
          if (!string.IsNullOrEmpty(parent.DisplayName))
          {
            desc += " - " + parent.DisplayName;
            break;
          }
          parent = parent.Parent;
        }
      }
      return desc;
    }

    private void SetProject(Project newProj)
    {
      Backup();
      Project oldProject = _project;
      // A unique id belongs to one project registry at a time, so it moves from the old project to
      // the new one.
      if (_project != null && _uniqueId != null)
      {
        _project.UnregisterProjectObject(_uniqueId);
      }
      _project = newProj;
      // The pim id only holds within one project, so it is reset when the project changes.
      _pimId = -1;
      if (_project != null && _uniqueId != null)
      {
        _project.RegisterProjectObject(_uniqueId, this);
      }
      RaiseInternalEvent(InternalEventType.Project, oldProject);
      // The new project is applied to the whole subtree.
      foreach (ProjectObject child in InternalChildren)
      {
        child.SetProject(newProj);
      }
    }

    protected void Backup()
    {
      APIAssert.Initialized();
      // Dead objects have been removed from the tree and must not be changed.
      if (_isDead)
      {
        throw new InvalidOperationException("Object is dead");
      }
      if (_project != null)
      {
        // Every change goes through Backup, so a read-only project blocks all edits here, before
        // any field is written.
        if (_project.ModelReadOnly)
        {
          throw new UnauthorizedAccessException("Access Denied. Project is read-only.");
        }
        else
        {
          _project.IsDirty = true;
        }
      }
      // At most one snapshot is taken per undo delta state: the first change in a step saves the
      // full pre-change state and later changes in the same step add none. New objects and
      // suspended undo take no snapshot.
      if (!IsNew && (_curUndoDeltaState != UndoManager.DeltaStateNum) && !UndoManager.IsSuspended)
      {
        // A shallow copy holds the field values from before the change; referenced collections are
        // shared, not copied.
        object obj = MemberwiseClone();
        UndoableObjectBackup change = new UndoableObjectBackup(this, obj);
        UndoManager.AddChange(change);
        _curUndoDeltaState = UndoManager.DeltaStateNum;
      }
    }

    protected internal void NotifyChange()
    {
      NotifyChange(ProjectObjectChangeType.Other);
    }

    protected internal void NotifyChange(ProjectObjectChangeType chType)
    {
      if (!IsNew)
      {
        if (!RobotStudioAPI.EnableProjectObjectChangedEvents)
        {
          return;
        }
        // One bit per change type: a type value of 3 sets bit 0x8.
        uint bitMask = (1U << (int)chType);
        // The object is queued with the manager only on the first change since the flags were last
        // cleared; later changes just add bits.
        if (_changeFlags == 0)
        {
          ChangeNotificationManager.NotifyChange(this);
        }
        _changeFlags |= bitMask;
      }
    }

    [CLSCompliant(false)]
    protected int _curUndoDeltaState = -1;

    /// <summary>
    /// called when the object is about to be added to a project file. Can by used by the implementor
    /// to set some internal stuff in the project object if needed before serialization (also recursive).
    /// </summary>
    protected internal virtual void BeforeSave(PimDocument doc)
    {
    }

    internal void AfterLoadInternal(PimDocument doc)
    {
      if (_internalParent != null)
      {
        _internalParent.InternalChildren.Add(this);
        // find the root object, which holds the project
        ProjectObject po;
        // Walks up to the root; only a root that is a Project sets _project, otherwise it stays
        // null.
        for (po = _internalParent; po._internalParent != null; po = po._internalParent)
        {
        }
        _project = po as Project;
      }

      // A stored empty id is treated as none, so UniqueId will create a fresh one when asked.
      if ((_uniqueId == ""))
      {
        _uniqueId = null;
      }

      if (_project != null && !string.IsNullOrEmpty(_uniqueId))
        _project.RegisterProjectObject(_uniqueId, this);
    }

    /// <summary>
    /// called when the object has been loaded from disk.
    /// </summary>
    /// <param name="doc"></param>
    protected internal virtual void AfterLoad(PimDocument doc)
    {
    }

    internal virtual ProjectObject InternalClone()
    {
      // The clone keeps scalar fields such as name and flags; links, ids and change state are
      // reset below so it is detached and unregistered.
      ProjectObject theClone = (ProjectObject)MemberwiseClone();
      theClone._internalParent = null;
      // Attributes are copied into a new map owned by the clone, so edits do not reach the source.
      theClone._attributes = _attributes.Clone(theClone);
      theClone._attributesCollection = null;
      theClone._curUndoDeltaState = -1;
      theClone._changeFlags = 0u;
      theClone._internalChildren = new CmList<ProjectObject>(theClone, false);
      theClone._internalParent = null;
      theClone._pimId = -1;
      theClone._project = theClone is Project ? (Project)theClone : null;
      theClone._uniqueId = null;
      // A detached clone counts as new (no undo, no notifications) until it is attached; a cloned
      // Project counts as not new.
      theClone._isNew = theClone._project == null;
      CloneSupport.PostProcessClone(theClone);
      return theClone;
    }

    /// <summary>
    /// Removes internal children from parents etc.
    /// </summary>
    /// <param name="project"></param>
    protected internal virtual void OnRemove(Project project)
    {
    }

    void IUndoableObject.OnUndoRedo()
    {
      // Undo or redo may have changed any field, so listeners are told with the Any type.
      NotifyChange(ProjectObjectChangeType.Any);
      RaiseInternalEvent(InternalEventType.UndoRedo);
      OnUndoRedo();
    }

    protected virtual void OnUndoRedo()
    {
    }

    /// <summary>
    /// Raised when an "internal event" occurs in a ProjectObject. This can be utilized by
    /// other HOST classes.
    /// </summary>
    public static event Action<ProjectObject, InternalEventType, object> InternalEvent;

    internal void RaiseInternalEvent(InternalEventType type, object data = null) => InternalEvent?.Invoke(this, type, data);

    /// <summary>
    /// gets a list enumrator for all child items in this object. This does not recurse into
    /// the children.
    /// </summary>
    public IEnumerable<ProjectObject> Children
    {
      get
      {
        foreach (ProjectObject child in InternalChildren)
        {
          if (child.IsInternal)
          {
            // Internal children are skipped but their own children are shown, which lifts them
            // into the public tree.
            foreach (var c in child.Children)
            {
              yield return c;
            }
          }
          else
          {
            yield return child;
          }
        }
      }
    }

    /// <summary>
    /// gets a flat enumeration of child objects.
    /// </summary>
    /// <param name="filter">if specified defines a predicate for including objects in the resulting list</param>
    /// <param name="recurse">if specified defines a predicate to determine if recursion should take place for an object.</param>
    /// <returns></returns>
    public IEnumerable<ProjectObject> FindObjects(Predicate<ProjectObject> filter, Predicate<ProjectObject> recurse)
    {
      // Breadth first: objects come out level by level. Both predicates are required, and
      // recursion follows public Children only.
      Queue<ProjectObject> q = new Queue<ProjectObject>();
      q.Enqueue(this);
      while (q.Count > 0)
      {
        ProjectObject obj = q.Dequeue();
        if (filter(obj))
        {
          yield return obj;
        }
        if (recurse(obj))
        {
          foreach (ProjectObject child in obj.Children)
          {
            q.Enqueue(child);
          }
        }
      }
    }

    /// <summary>
    /// This is not supported by RobotStudio.
    /// </summary>
    [Obsolete("Not supported")]
#pragma warning disable 67
    public static event ProjectObjectPropertyChangedEventHandler DisplayNameChanged;
#pragma warning restore 67

    /// <summary>
    /// called when something is about to change in a project in any way.
    /// </summary>
    public static event ProjectObjectChangedEventHandler ProjectObjectChanged;

    private static void RaiseProjectObjectChanged(ProjectObject obj, ProjectObjectChangeType chType)
    {
      if (ProjectObjectChanged != null)
      {
        ProjectObjectChangedEventArgs eventArgs = new ProjectObjectChangedEventArgs(obj, chType);
        // Raised with a null sender; the changed object is in the event args.
        ProjectObjectChanged(null, eventArgs);
      }
    }
  }

  /// <summary>
  /// a base class for all collections of project objects in RobotStudio. All project objects will return
  /// such collections to be consistent throughout the applicatio API.
  /// </summary>
  public abstract class ProjectObjectCollection : System.Collections.ICollection, IEnumerable<ProjectObject>
  {
    /// <summary>
    /// Creates a project object collection.
    /// </summary>
    public ProjectObjectCollection()
    {
    }

    #region ICollection interface

    /// <summary>
    /// gets a value boolean indicating if the collection is synchronized. you must lock this collection for all operations (apart from
    /// iterating) for this to take effect.
    /// </summary>
    public virtual bool IsSynchronized => false;

    /// <summary>
    /// gets a root object that can used for locking this collection. This object is the collection itself.
    /// </summary>
    public virtual object SyncRoot => this;

    #endregion ICollection interface

    /// <summary>
    /// gets a reference to a ProjectObject at the specified index .
    /// </summary>
    public abstract ProjectObject this[int index] { get; }

    /// <summary>
    /// the number of projects in this collection.
    /// </summary>
    public abstract int Count { get; }

    /// <summary>
    /// determines if this project collection contains a reference to the specified object.
    /// </summary>
    /// <param name="projectObject">object to find</param>
    /// <returns><c>true</c> if the collection contains the object a reference for; <c>false</c>
    /// otherwise</returns>
    public virtual bool Contains(ProjectObject projectObject)
    {
      return Enumerable.Contains(this, projectObject);
    }

    /// <summary>
    /// Adds a ProjectObject to the current collection.
    /// </summary>
    /// <param name="projectObject">object to add to the collection.</param>
    public abstract void Add(ProjectObject projectObject);

    /// <summary>
    /// Removes a ProjectObject from the current collection
    /// </summary>
    /// <param name="projectObject">object to remove from the collection.</param>
    public abstract void Remove(ProjectObject projectObject);

    /// <summary>
    /// returns an enumerator that can be used to iterate over all object in this collection.
    /// </summary>
    /// <returns>the enumerator.</returns>
    public abstract System.Collections.IEnumerator GetEnumerator();

    /// <summary>
    /// copies the content of the collection to the specified array.
    /// </summary>
    /// <param name="targetArray">the array into which the collection should be copied</param>
    /// <param name="index">the index in the array at which to start writing items to.</param>
    public virtual void CopyTo(Array targetArray, int index)
    {
      // Copies through a temporary list so derived classes only have to supply enumeration.
      var projectObject = this.ToList();
      ((System.Collections.ICollection)projectObject).CopyTo(targetArray, index);
    }

    /// <summary>
    /// gets the collection as an array.
    /// </summary>
    /// <returns>the collection as an array.</returns>
    [Obsolete("Use Linq instead")]
    public abstract object[] ToArray();

    IEnumerator<ProjectObject> IEnumerable<ProjectObject>.GetEnumerator()
    {
      foreach (ProjectObject po in this)
      {
        yield return po;
      }
    }
  }
}
