using System;
using System.Linq;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;

namespace DRAVEVIO.Robotics.Paint.RobView.Controller.IRC5.RW5
{
  /// <summary>
  /// Summary description for Program.
  /// </summary>
  class Program : IProgram, IComparable
  {
    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="index">The program index.</param>
    internal Program(int index, IMapping aliasMapping)
    {
      _aliasMapping = aliasMapping;
      _index = index;
    }


    /// <summary>
    /// Get the index of the program.
    /// </summary>
    public int Index
    {
      get
      {
        return _index;
      }
    }


    /// <summary>
    /// Get the alias text of the program
    /// </summary>
    public string Alias
    {
      get
      {      
          // The alias is looked up on every read, so a mapping changed after construction shows up
          // at once.
          return _aliasMapping[Index];        
      }
    }


    /// <summary>
    /// ToString method.
    /// </summary>
    /// <returns>the program name.</returns>
    public override string ToString()
    {
      // An empty alias falls through to the numbered name, so index 7 with no alias gives
      // "Program7" and with alias "Blue" gives "7 - Blue".
      if (Alias != null && Alias.Length > 0)
      {
        return String.Format("{0} - {1}", this.Index, Alias);
      }
      else if (_index != 0)
      {
        return "Program" + _index.ToString();
      }

      // Index 0 without an alias yields an empty string rather than "Program0".
      return "";
    }

    /// <summary>
    /// CompareTo is used to the programs can be sorted.
    /// </summary>
    /// <param name="obj">Program that should be compared with this Program</param>
    /// <returns>1 if this Program after obj. -1 if this Program should be in front of obj and 0 if they are the same.</returns>
    public int CompareTo(object obj)
    {
      // Any IProgram can be compared, not only this class, ordering is by Index alone, so two
      // programs with equal index but different aliases compare as 0.
      IProgram prog = obj as IProgram;

      if (prog != null)
      {
        if (this.Index > prog.Index)
        {
          return 1;
        }

        if (this.Index < prog.Index)
        {
          return -1;
        }
        return 0;        
      }
      
      // Null and non-program objects both end here, so sorting a list holding null throws.
      throw new ArgumentException("object is not a Program");
    }

    /// <summary>
    /// Constant defining the prefix
    /// </summary>
    public static string ProgramPrefix
    {
      get
      {
        return m_ProgramPrefix;
      }
    }


    /// <summary>
    /// Member variable for storing the paint program name prefix.
    /// </summary>
    private static string m_ProgramPrefix = "M";
    
    /// <summary>
    /// Member variable for storing the Index of the program
    /// </summary>
    private int _index;

    /// <summary>
    /// Member variable for storing the mapping of aliases
    /// </summary>
    private IMapping _aliasMapping;
    
  }
}
