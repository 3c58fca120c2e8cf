/*
 * Represents a numbered option code whose alias takes part in a list that tracks change states.
 * Setting Alias saves the original value once and marks an unchanged item as changed. Restore puts
 * the saved value back, and SetState with Unchanged accepts the current alias as the new baseline.
 * Equality, hashing and ordering use only the index.
 */
using DRAVEVIO.Robotics.Paint.RobView.Process.Paint.Collection;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;
using System;
using System.Linq;

namespace DRAVEVIO.Robotics.Paint.RobView.Process.Paint
{
  public class OptionCode : IOptionCode, IListWithStateObject
  {
    private int _index;
    private string _alias;
    private ListWithStateObjectStates _state;
    private string _oldAlias;

    public OptionCode(int index, string alias)
      : this(index, alias, ListWithStateObjectStates.Unchanged)
    {

    }

    public OptionCode(int index, string alias, ListWithStateObjectStates state)
    {
      _state = state;
      _index = index;
      _alias = alias;
    }

    public int Index
    {
      get
      {
        return _index;
      }
      set
      {
        _index = value;
      }
    }

    public string Alias
    {
      get
      {
        return _alias;
      }
      set
      {
        // Only the first edit since the last reset saves the old alias, so after "A" → "B" → "C"
        // the saved value is still "A". States other than Unchanged stay as they are.
        if (_oldAlias == null)
          _oldAlias = _alias;
        //State machine 
        if (_state == ListWithStateObjectStates.Unchanged)
          _state = ListWithStateObjectStates.Changed;
        _alias = value;
      }
    }

    public override string ToString()
    {
      // Index 3 with alias "Red" gives "3 - Red", index 5 with an empty alias gives "OptionCode5",
      // and index 0 with an empty alias gives an empty string.
      if (Alias != "")
        return string.Format("{0} - {1}", Index, Alias);
      else
        if (_index != 0)
          return "OptionCode" + _index.ToString();
      return "";
    }


    public override bool Equals(object obj)
    {
      return CompareTo(obj) == 0;
    }

    public override int GetHashCode()
    {
      return _index.GetHashCode();
    }

    public int CompareTo(object obj)
    {
      if (obj is OptionCode)
      {
        OptionCode other = (OptionCode)obj;

        if (this._index > other.Index)
          return 1;
        else
          if (this._index < other.Index)
            return -1;
          else
            return 0;
      }
      // Any object that isn't an OptionCode compares as larger than this one, so Equals is false
      // for every other type.
      return -1;
    }


    #region IListWithState
    /// <summary>
    /// Only OptionCode values can match; passing any other type always gives false.
    /// </summary>
    public bool CompareValues(IListWithStateObject value)
    {
      OptionCode o = value as OptionCode;
      return (o != null && o.Alias.Equals(Alias));
    }

    public void Restore()
    {
      // Restore leaves State unchanged; callers set it separately through SetState.
      _alias = _oldAlias;
    }

    public void SetState(ListWithStateObjectStates state)
    {
      _state = state;
      if (state == ListWithStateObjectStates.Unchanged)
        _oldAlias = null;
    }

    /// <summary>
    /// Values that are not OptionCode are ignored, and the state is left as it is.
    /// </summary>
    public void SetValue(IListWithStateObject value)
    {
      OptionCode o = value as OptionCode;
      if (o != null)
      {
        // Only the alias is copied; the saved old alias stays as it was.
        _alias = o.Alias;
      }
    }

    public ListWithStateObjectStates State
    {
      get { return _state; }
    }

    public object StateObjectKey
    {
      get { return Index; }
    }
    #endregion
  }
}
