/*
 * Holds one brush data declaration as a list of value strings and can write it back as one
 * declaration line. The first constructor copies the declaration keyword, data type, name, start
 * column and start line from a parsed Variable. The second builds a new PERS declaration whose
 * entries are all zeros. ToString rebuilds the text and adds the array size and outer brackets
 * only when it holds more than one value.
 */
using System;
using System.Text;
using System.Collections.Generic;
using Dravevio.Robotics.Parsers.Rapid.Dom;
namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.BrushEditor
{
  class BrushDataS4pVariable
  {
    public List<string> BrushValues
    {
      get { return _brushValues; }
    }
    public int LineNumber
    {
      get { return _lineNumber; }
    }

    internal BrushDataS4pVariable(Variable brushDataVariable)
    {
      _indent = brushDataVariable.TextRange.Start.Column;
      _declarationType = brushDataVariable.DeclarationType;
      _dataType = brushDataVariable.DataType;
      _name = brushDataVariable.Name;
      RapidValue rv = brushDataVariable.Value;
      if (rv != null)
      {
        // An array value's type text contains "{}". Each of its children becomes one entry, while
        // any other value is kept as a single entry.
        if (rv.CurrentType.ToString().Contains("{}"))
        {
          foreach (RapidValue v in rv.Children)
          {
            _brushValues.Add(v.ToString());
          }
        }
        else
        {
          _brushValues.Add(rv.ToString());
        }        
      }      
      _lineNumber = brushDataVariable.TextRange.Start.Line;
    }    

    /// <summary>
    /// Builds numberOfBrushes entries, each holding numberOfChannels zeros; for example, 3 channels
    /// and 2 brushes give "[0,0,0]" twice. The type is "brushdata5" only for exactly 5 channels,
    /// and LineNumber stays -1.
    /// </summary>
    internal BrushDataS4pVariable(String name, int numberOfChannels, int numberOfBrushes)
    {
      _indent = 2;
      _declarationType = "PERS";
      if (numberOfChannels == 5)
        _dataType = "brushdata5";
      else
        _dataType = "brushdata";
      _name = name;
      for (int i = 0; i < numberOfBrushes; i++)
      {
        StringBuilder sb = new StringBuilder();
        sb.Append("[");
        for (int j = 0; j < numberOfChannels; j++)
        {
          sb.Append("0");
          if (j < numberOfChannels - 1)
            sb.Append(",");
        }
        sb.Append("]");
        _brushValues.Add(sb.ToString());
      }
    }

    public override string ToString()
    {
      StringBuilder sb = new StringBuilder();
      for (int i = 0; i < _indent; i++)
        sb.Append(" ");
      sb.Append(_declarationType);
      sb.Append(" ");
      sb.Append(_dataType);
      sb.Append(" ");
      sb.Append(_name);
      // For example, name b, indent 2 and two "[0,0,0]" entries give "  PERS brushdata
      // b{2}:=[[0,0,0],[0,0,0]];". With one entry, neither the size nor the outer brackets are
      // written.
      if (_brushValues.Count > 1)
      {
        sb.Append("{");
        sb.Append(_brushValues.Count);
        sb.Append("}");
      }
      sb.Append(":=");
      if (_brushValues.Count > 1)
        sb.Append("[");
      for (int i = 0; i < _brushValues.Count; i++)
      {
        sb.Append(_brushValues[i]);
        if (i < _brushValues.Count - 1)
          sb.Append(",");
      }
      if (_brushValues.Count > 1)
        sb.Append("]");
      sb.Append(";");
      return sb.ToString();
    }

    int _indent;
    string _declarationType;
    string _dataType;
    string _name;
    List<string> _brushValues = new List<string>();
    /// <summary>
    /// -1 marks an instance that was not read from source text.
    /// </summary>
    int _lineNumber = -1;
  }
}
