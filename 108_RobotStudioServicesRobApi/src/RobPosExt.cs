/*
 * Span from a start to an end position, each a line and column, with equality based on those four
 * numbers.
 */
namespace RobotStudio.Services.RobApi
{
  public struct RobPosExt
  {
    public RobPos StartPos;
    public RobPos EndPos;

    public RobPosExt(RobPos startPos, RobPos endPos)
    {
      StartPos = startPos;
      EndPos = endPos;
    }

    /// <summary>
    /// The formatted texts match only when all four line and column numbers are equal.
    /// </summary>
    public static bool operator == (RobPosExt c1, RobPosExt c2)
    {
      bool b = false;
      if (c1.ToString() == c2.ToString())
      {
        b = true;
      }
      return b;
    }

    public static bool operator != (RobPosExt c1, RobPosExt c2)
    {
      bool b = true;
      if (c1.ToString() == c2.ToString())
      {
        b = false;
      }
      return b;
    }

    public override bool Equals(object obj)
    {
      // A null or a different type gives false.
      return obj is RobPosExt pos && this == pos;
    }

    public override int GetHashCode()
    {
      return StartPos.GetHashCode() ^ EndPos.GetHashCode();
    }

    public override string ToString()
    {
      return string.Format("({0},{1})-({2},{3})",
        StartPos.Line, StartPos.Column, EndPos.Line, EndPos.Column);
    }
  }
}
