/*
 * Keeps named snapshots of a project object's state as string attributes on that object: each
 * snapshot's XML text sits under "SavedState." plus its name, and a semicolon-joined name list
 * sits under "SavedStates". SavedStateCollection reads and writes those attributes and lazily
 * builds and caches a SavedState per requested name. SavedState exposes the name, description and
 * date from the XML root and hands the stored document back for restoring.
 */
namespace DRAVEVIO.Robotics.RobotStudio
{
  using global::RobotStudio.API.Internal;
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Linq;
  using System.Xml;
  using System.Xml.Linq;

  public class SavedState
  {
    ProjectObject _owner;
    XDocument _doc;

    internal SavedState(ProjectObject owner, string name, XDocument doc)
    {
      _owner = owner;
      Name = name;
      Update(doc);
    }

    /// <summary>
    /// The root element must carry both description and date attributes; the date is parsed keeping
    /// the time zone kind it was written with.
    /// </summary>
    internal void Update(XDocument doc)
    {
      _doc = doc;
      Description = _doc.Root.Attribute("description").Value;
      Time = XmlConvert.ToDateTime(_doc.Root.Attribute("date").Value, XmlDateTimeSerializationMode.RoundtripKind);
    }

    /// <summary>
    /// Restores the state of the station and all its objects.
    /// </summary>
    /// <returns>A <see cref="Task"/> task representing the restore process.</returns>
    public System.Threading.Tasks.Task RestoreAsync()
    {
      // Without the restore service, the failure comes back as a faulted task instead of being
      // thrown.
      if (CoreApiServices.SavedState != null)
        return CoreApiServices.SavedState.RestoreStates(_owner, _doc);
      else
        return System.Threading.Tasks.Task.FromException(new InvalidOperationException("Service not loaded"));
    }

    public string Name { get; private set; }

    public string Description { get; private set; }

    public DateTime Time { get; private set; }

    public override string ToString()
    {
      return Name;
    }
  }

  public class SavedStateCollection : IEnumerable<SavedState>
  {
    static Guid _guid = new Guid("815B341D-1754-4668-A08F-30FE79A7EBF7");

    ProjectObject _parent;
    Dictionary<string, SavedState> _dict = new Dictionary<string, SavedState>();

    internal SavedStateCollection(ProjectObject parent)
    {
      _parent = parent;
    }

    public IEnumerator<SavedState> GetEnumerator()
    {
      foreach (string stateName in GetStateNames())
        yield return this[stateName];
    }

    public SavedState this[string name]
    {
      get
      {
        SavedState state = null;
        string stateString;

        // A name that is neither cached nor stored yields null; otherwise its XML is parsed once
        // and cached.
        if (!_dict.TryGetValue(name, out state) && this._parent.Attributes.TryGetValue<string>("SavedState." + name, out stateString))
          _dict[name] = state = new SavedState(_parent, name, XDocument.Parse(stateString));

        return state;
      }
    }

    public void Add(string name, XDocument doc)
    {
      // Union drops duplicates, so adding an existing name overwrites its XML but leaves the name
      // list unchanged.
      var names = GetStateNames().Union(new[] { name });
      _parent.Attributes.Add(_guid, "SavedState." + name, doc.ToString());
      _parent.Attributes.Add(_guid, "SavedStates", string.Join(";", names));

      SavedState state = null;

      // Only an already cached state is refreshed, with a copy of the document; uncached states
      // parse the new text on next access.
      if (_dict.TryGetValue(name, out state))
        state.Update(new XDocument(doc));
    }

    public void Remove(SavedState state)
    {
      Remove(state.Name);
    }

    public void Remove(string name)
    {
      _parent.Attributes.Remove(_guid, "SavedState." + name);
      _parent.Attributes.Add(_guid, "SavedStates", string.Join(";", GetStateNames().Where(s => s != name)));
      _dict.Remove(name);
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }

    private string[] GetStateNames()
    {
      string statesString;
      // Empty entries are dropped, so an empty list string gives no names.
      if (_parent.Attributes.TryGetValue<string>("SavedStates", out statesString))
        return statesString.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

      return new string[] { };
    }
  }
}
