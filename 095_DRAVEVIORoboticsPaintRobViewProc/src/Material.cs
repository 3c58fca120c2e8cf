using System;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;

namespace DRAVEVIO.Robotics.Paint.RobView.Process.Paint
{
  /// <summary>
  /// Material class
  /// </summary>
  public class Material : IMaterial, IComparable
  {
    /// <summary>
    /// Material Prefix
    /// </summary>
    public static string MaterialPrefix
    {
      get { return s_prefix; }
      set { s_prefix = value; }
    }
    /// <summary>
    /// Index Number
    /// </summary>
    protected int _index;
    
    /// <summary>
    /// Material Alias
    /// </summary>
    protected string _alias;

    private static string s_prefix = "M";

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="index">Index</param>
    /// <param name="alias">Alias</param>
    public Material(int index, string alias)
    {
      _index = index;
      _alias = alias;
    }

    /// <summary>
    /// Index Number
    /// </summary>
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

    /// <summary>
    /// Alias
    /// </summary>
    public string Alias
    {
      get
      {
        return _alias;
      }
      set
      {
        _alias = value;
      }
    }

    /// <summary>
    /// Converts to String
    /// </summary>
    /// <returns>Material as a string</returns>
    public override string ToString()
    {
      // An empty alias falls back to the prefix plus the number, for example "M7"; number 0 with
      // no alias gives an empty string.
      if (Alias != "")
        return string.Format("{0} - {1}", Index, Alias);
      else
        if (_index != 0)
          return MaterialPrefix + _index.ToString();
      return "";
    }

    /// <summary>
    /// Equality check
    /// </summary>
    /// <param name="obj">Object to compare to</param>
    /// <returns>True if equal, else false.</returns>
    public override bool Equals(object obj)
    {
      return CompareTo(obj) == 0;
    }

    /// <summary>
    /// Returns the hashcode
    /// </summary>
    /// <returns></returns>
    public override int GetHashCode()
    {
      return _index.GetHashCode();
    }

    /// <summary>
    /// CompareTo
    /// </summary>
    /// <param name="obj">Object to compare to</param>
    /// <returns>0 if equal, -1 if smaller and 1 if larger</returns>
    public int CompareTo(object obj)
    {
      if (obj is Material)
      {
        Material other = (Material)obj;

        if (this._index > other._index)
          return 1;
        else
          if (this._index < other._index)
            return -1;
          else
            return 0;
      }
      return -1;
    }
  }
}
