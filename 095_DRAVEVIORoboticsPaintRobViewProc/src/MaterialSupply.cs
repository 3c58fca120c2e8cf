/*
 * Watches two digital I/O signals on a machine's controller, the material supply enable bit and
 * error bit, and exposes them as bool properties and change events. Enable and Disable send the
 * matching commands through the Paint object's PaintCommands. The constructor creates an active
 * data server group, adds both tags to it and hooks their data-change callbacks. The callbacks and
 * the Enabled and Error getters convert values the same way. A bool value is used as is, anything
 * else goes through Convert.ToBoolean, and a failed conversion is logged and read as false.
 */
using DRAVEVIO.Robotics.Paint.RobView.Process.Paint.Mappings;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using System;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;

namespace DRAVEVIO.Robotics.Paint.RobView.Process.Paint
{
  internal class MaterialSupply : IMaterialSupply
  {
    const string IO_MATERIALSUPPLY_PREFIX = "IO.Digital.";
    const string IO_MATERIALSUPPLY_ENABLE = "IO.Digital.MtrlSupplyEna";
    const string IO_MATERIALSUPPLY_ERROR = "IO.Digital.MtrlSupplyError";

    IDataServerGroup m_MaterialSupplyServerGroup;
    IDataServerTag m_MaterialSupplyEnableTag;
    IDataServerTag m_MaterialSupplyErrorTag;
    IMachine m_Machine;
    Paint m_paint;

    internal MaterialSupply(IMachine machine, Paint paint)
    {
      m_paint = paint;

      m_Machine = machine;
      m_MaterialSupplyServerGroup = m_Machine.Controller.DataServer.AddServerGroup("MaterialSupply");
      m_MaterialSupplyServerGroup.UpdateRate = 250;
      m_MaterialSupplyServerGroup.Active = true;
      m_MaterialSupplyEnableTag = m_MaterialSupplyServerGroup.AddTag(IO_MATERIALSUPPLY_ENABLE);
      m_MaterialSupplyErrorTag = m_MaterialSupplyServerGroup.AddTag(IO_MATERIALSUPPLY_ERROR);

      m_MaterialSupplyEnableTag.OnDataChanged += new DataChangeCallback(m_MaterialSupplyEnableTag_OnDataUpdate);
      m_MaterialSupplyErrorTag.OnDataChanged += new DataChangeCallback(m_MaterialSupplyErrorTag_OnDataUpdate);
    }

    void m_MaterialSupplyErrorTag_OnDataUpdate(IDataServerTag tag)
    {
      // The value is converted only when someone is subscribed, and the event is raised with a
      // null sender. For example, an integer 1 becomes true and the string "True" becomes true,
      // while the string "1" fails Convert.ToBoolean and is reported as false.
      if (ErrorChanged != null)
      {
        bool value = false;
        if (tag.Value is bool)
          value = (bool)tag.Value;
        else
        {
          try
          {
            value = Convert.ToBoolean(m_MaterialSupplyErrorTag.Value);
          }
          catch (Exception ex)
          {
            Internal.LogException(ex);
            value = false;
          }
        }
        ErrorChanged(null, value);
      }
    }

    void m_MaterialSupplyEnableTag_OnDataUpdate(IDataServerTag tag)
    {
      // Follows the same conversion and null-sender rule as the error handler, for the enable tag.
      if (EnabledChanged != null)
      {
        bool value = false;
        if (tag.Value is bool)
          value = (bool)tag.Value;
        else
        {
          try
          {
            value = Convert.ToBoolean(m_MaterialSupplyEnableTag.Value);
          }
          catch (Exception ex)
          {
            Internal.LogException(ex);
            value = false;
          }
        }
        EnabledChanged(null, value);
      }
    }

    public event ChangedEventHandler<object, bool> EnabledChanged;
    public event ChangedEventHandler<object, bool> ErrorChanged;

    /// <summary>
    /// The tag value is read on every access rather than taken from the last event, so this works
    /// even when no one has subscribed to ErrorChanged.
    /// </summary>
    public bool Error
    {
      get 
      {
        if (m_MaterialSupplyErrorTag.Value is bool)
          return (bool)m_MaterialSupplyErrorTag.Value;
        else
        {
          try
          {
            return Convert.ToBoolean(m_MaterialSupplyErrorTag.Value);
          }
          catch (Exception ex)
          {
            Internal.LogException(ex);
            return false;
          }
        }
      }
    }

    public bool Enabled
    {
      get
      {
        if (m_MaterialSupplyEnableTag.Value is bool)
          return (bool)m_MaterialSupplyEnableTag.Value;
        else
        {
          try
          {
            return Convert.ToBoolean(m_MaterialSupplyEnableTag.Value);
          }
          catch (Exception ex)
          {
            Internal.LogException(ex);
            return false;
          }
        }
      }
    }

    public void Enable()
    {
      // When the tag is missing, a new exception is logged and thrown, so the caller always gets
      // an exception rather than a silent no-op.
      if (m_MaterialSupplyEnableTag != null)
      {
        try
        {
          m_paint.PaintCommands.Execute(PaintCommandIds.MaterialSupplyEnable, new int[0]);
        }
        catch (Exception ex)
        {
          Internal.LogException(ex);
          // A failed command is logged and then rethrown with a bare throw, which keeps the
          // original stack trace for the caller.
          throw;
        }
      }
      else
      {
        Exception ex = new Exception("ExecuteCommand MaterialSupplyEnable failed");
        Internal.LogException(ex);
        throw ex;
      }
    }

    public void Disable()
    {
      if (m_MaterialSupplyEnableTag != null)
      {
        try
        {
          // Disable goes through ExecutePCPCommand with a null argument, whereas Enable uses
          // Execute with an empty int array.
          m_paint.PaintCommands.ExecutePCPCommand(PaintCommandIds.MaterialSupplyDisable, null);
        }
        catch(Exception ex)
        {
          Internal.LogException(ex);
          throw;
        }
      }
      else
      {
        Exception ex = new Exception("ExecuteCommand MaterialSupplyDisable failed");
        Internal.LogException(ex);
        throw ex;
      }
    }
  }
}
