using System;
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.Paint.RobView.Replica.TempStorage
{
  /// <summary>
  /// This class defines the event arguments when the temp storage is notified for updates.
  /// </summary>
  public class TempStorageNotifyEventArgs : EventArgs
  {
    /// <summary>
    /// The list is held by reference, not copied, so handlers see any later changes the sender
    /// makes to it.
    /// </summary>
    private List<RobViewTempStorageInfo> m_robViewTempStorageInfo = null;
    /// <summary>
    /// Constructor a TempStorageNotifyEventArgs object
    /// </summary>
    /// <param name="robViewTempStorageInfo">A list of temp storage info</param>
    public TempStorageNotifyEventArgs(List<RobViewTempStorageInfo> robViewTempStorageInfo)
    {
      this.m_robViewTempStorageInfo = robViewTempStorageInfo;
    }

    /// <summary>
    /// Get temp storage info
    /// </summary>
    public List<RobViewTempStorageInfo> RobViewTempStorageInfo
    {
      get
      {
        return this.m_robViewTempStorageInfo;
      }
    }
  }
}
