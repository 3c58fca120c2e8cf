/*
 * Parses and writes one configuration line made of a "Brushtable CFG:" marker followed by
 * Alias=[..], ChannelMax0=[..]… and Comment0=[..]… arguments. The parsing constructor keeps the
 * text before the marker and reads the alias. It then reads the numbered channel maxima and
 * comments until the first index that is absent. The other constructor builds the line from
 * values, with a "  ! " prefix and line number -1. Channel and brush counts come from the list
 * sizes. ToString writes the same argument layout back, using invariant-culture numbers.
 */
using System;
using System.Text;
using System.Globalization;
using System.Collections.Generic;
namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.BrushEditor
{
  class BrushTableS4pCfg
  {
    internal BrushTableS4pCfg(string brushTableCfgLine, int lineNumber)
    {
      _lineNumber = lineNumber;
      // If the marker is absent, IndexOf returns -1 and Substring throws.
      _lineStart = brushTableCfgLine.Substring(0, brushTableCfgLine.IndexOf(BrushtableCFG));
      _alias = FindArgumentValueText(brushTableCfgLine, Alias);
      // Indices are read upward from 0 and stop at the first gap, so ChannelMax0 and ChannelMax2
      // without ChannelMax1 yield a single channel.
      for (int i = 0; ; i++)
      {
        string channelMax = FindArgumentValueText(brushTableCfgLine, ChannelMax + i);
        if (channelMax != null)
          _channelsMax.Add(Double.Parse(channelMax, CultureInfo.InvariantCulture));
        else
          break;
      }
      for (int i = 0; ; i++)
      {
        string comment = FindArgumentValueText(brushTableCfgLine, Comment + i);
        if (comment != null)
          _comments.Add(comment);
        else
          break;
      }
    }

    internal BrushTableS4pCfg(String alias, List<double> channelsMax, List<String> comments)
    {
      _lineNumber = -1;
      _lineStart = "  ! ";
      _alias = alias;
      // The lists are stored by reference, not copied, so later changes the caller makes to them
      // show up here.
      _channelsMax = channelsMax;
      _comments = comments;
    }

    private string FindArgumentValueText(string brushTableCfgLine, string argument)
    {
      // Appending "=[" keeps a search for "ChannelMax1" from matching "ChannelMax10=[". The value
      // is the text up to the next ']'; for example, "Alias=[b1]" yields "b1".
      argument = argument + "=[";
      int i = brushTableCfgLine.IndexOf(argument);
      if (i > 0)
      {
        i = i + argument.Length;
        int length = brushTableCfgLine.IndexOf(']', i) - i;
        return brushTableCfgLine.Substring(i, length);
      }
      return null;
    }

    public int LineNumber
    {
      get { return _lineNumber; }
    }
    public int NumberOfChannels
    {
      get { return ChannelsMax.Count; }
    }
    public int NumberOfBrushes
    {
      // The brush count is the number of comments, one per brush.
      get { return Comments.Count; }
    }
    public List<double> ChannelsMax
    {
      get { return _channelsMax; }
    }
    public List<string> Comments
    {
      get { return _comments; }
      set { _comments = value; }
    }

    public override string ToString()
    {
      StringBuilder sb = new StringBuilder();
      sb.Append(_lineStart);
      sb.Append(BrushtableCFG);
      sb.Append(" ");

      sb.Append(Alias);
      sb.Append("=[");
      sb.Append(_alias);
      sb.Append("]");
      // j numbers the arguments from 0 to match the parsing indices; for example, maxima {1000,
      // 500} are written as " ChannelMax0=[1000] ChannelMax1=[500]".
      int j = 0;
      foreach (double channelMax in _channelsMax)
      {
        sb.Append(" ");
        sb.Append(ChannelMax);
        sb.Append(j++);
        sb.Append("=[");
        sb.Append(channelMax.ToString(CultureInfo.InvariantCulture));
        sb.Append("]");
      }
      j = 0;
      foreach (string comment in _comments)
      {
        sb.Append(" ");
        sb.Append(Comment);
        sb.Append(j++);
        sb.Append("=[");
        sb.Append(comment);
        sb.Append("]");        
      }
      return sb.ToString();
    }

    const string BrushtableCFG = "Brushtable CFG:";
    const string Alias = "Alias";
    const string ChannelMax = "ChannelMax";
    const string Comment = "Comment";

    int _lineNumber;
    string _lineStart;
    string _alias;
    List<double> _channelsMax = new List<double>();
    List<string> _comments = new List<string>();
  }
}
