/*
 * Checks an attribute value against a limit by converting both to the attribute's TypeCode.
 * Instance.CheckSet calls CompareObjects with MaxValue and MinValue, and rejects a value that
 * compares above the first or below the second.
 */
using System;
using System.Collections;

namespace DRAVEVIO.Robotics.Controllers.ConfigurationDomain
{
  internal class ValueComparer : IComparer
  {
    [Obsolete]
    public int Compare(object x, object y)
    {
      int result = 0;
      // Compares the string's text with y's text.
      if (x is string)
      {
        // A string x is compared with the text of y, so "10" sorts before "9".
        result = ((string)x).CompareTo(Convert.ToString(y));
      }
      else if (x is IComparable)
      {
        result = ((IComparable)x).CompareTo(y);
      }
      return result;
    }

    /// <summary>
    /// Returns the sign of x relative to y after both are converted. For example, with Int16 the
    /// input "40000" overflows during conversion and comes back as the reworded OverflowException.
    /// </summary>
    public int CompareObjects(Attribute objAttribute, object x, object y)
    {
      try
      {
        if (objAttribute.TypeCode == TypeCode.Int16)
        {
          short temp = Convert.ToInt16(x);
          return temp.CompareTo(Convert.ToInt16(y));
        }
        else if (objAttribute.TypeCode == TypeCode.Int32)
        {
          return (Convert.ToInt32(x)).CompareTo(Convert.ToInt32(y));
        }
        else if (objAttribute.TypeCode == TypeCode.Single)
        {
          return Convert.ToSingle(x).CompareTo(Convert.ToSingle(y));
        }
        else if (objAttribute.TypeCode == TypeCode.Boolean)
        {
          return Convert.ToBoolean(x).CompareTo(Convert.ToBoolean(y));
        }
      }
      catch (OverflowException)
      {
        throw new OverflowException(string.Format("Value '{0}' cannot be set to the attribute. " +
            "Value was either too large or too small.", x));
      }
      catch (FormatException)
      {
        throw new FormatException(string.Format("Value '{0}' cannot be set to the attribute. " +
            "Value was not recognized as a valid data type", x));
      }
      catch (Exception)
      {
        // Any other conversion failure, such as an InvalidCastException, is rethrown as a plain
        // Exception.
        throw new Exception(string.Format("Value '{0}' cannot be set to the attribute. " +
            "Value was either too large or too small or not recognized as a valid data type", x));
      }
      // Type codes other than Int16, Int32, Single and Boolean give 0, so CheckSet does no range
      // check on them.
      return 0;
    }
  }
}
