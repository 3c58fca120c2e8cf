/*
 * Compares two items by the start of their Range, returning -1, 1 or 0, so sorting with it puts a
 * list in text order; both arguments are cast to RapidItem.
 */
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.Paint.Rapid.Internal
{
  internal class RapidItemComparer<T>  : IComparer<T>
  {
    #region IComparer<T> Members

    int IComparer<T>.Compare(T x, T y)
    {
      RapidItem rapidX = x as RapidItem;
      RapidItem rapidY = y as RapidItem;

      if (rapidX.Range.Start < rapidY.Range.Start)
      {
        return -1;
      }
      else if (rapidX.Range.Start > rapidY.Range.Start)
      {
        return 1;
      }
      return 0;
    }

    #endregion

  }
}
