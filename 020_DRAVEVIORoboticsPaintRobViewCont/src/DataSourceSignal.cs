/*
 * Turns data-source updates into trend samples for one tag. The constructors subscribe
 * DataSource_ValueChanged to the source's OnDataUpdate. Each update picks the tag at
 * m_DataSourceIndex, converts its value with GetValue and adds it, stamped with the current time,
 * through AddSampleAndResetTimer. UpdateSignalFromTimer is called from outside and re-adds
 * CurrentValue while updates are absent. Both paths share timerTimouts, which every added sample
 * resets.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Design;

using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Data;
using DRAVEVIO.Robotics.Paint.RobView.Settings;
using System.Collections;
using System.Xml.Serialization;
using System.Collections.Generic;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using DRAVEVIO.Robotics.Paint.Controls.Trend;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls
{
  public class DataSourceSignal : AnalogSignal
  {
    /// <summary>
    /// ALL_DATA_SOURCES is used for indicating that all data sources should be used.
    /// </summary>
    readonly int ALL_DATA_SOURCES = -1;
    /// <summary>
    /// Timer ticks tolerated without a data update; with 1, the third tick in a row is the one that
    /// adds a sample.
    /// </summary>
    readonly int MAX_TIMEOUTS = 1;

    private IDataSource m_DataSource = null;
    private int m_DataSourceIndex = -1;
    /// <summary>
    /// Ticks counted since the last sample, reset to 0 by every sample from either path.
    /// </summary>
    int timerTimouts = 0;

    public DataSourceSignal(IDataSource dataSource, int dataSourceIndex)
    {
      m_DataSource = dataSource;
      m_DataSourceIndex = dataSourceIndex;
      // Names the signal after its tag; an index outside the tag array leaves the name unset.
      Array tags = dataSource.Tags;
      if (tags != null && m_DataSourceIndex >= 0 && m_DataSourceIndex < tags.Length)
      {
        IDataServerTag tag = tags.GetValue(m_DataSourceIndex) as IDataServerTag;
        if (tag != null)
        {
          this.Name = tag.Name;
        }
      }
      SetupDataSourceEvent();
    }

    /// <summary>
    /// Unlike the other constructor, this one leaves Name unset and hands the axis to the base
    /// class.
    /// </summary>
    public DataSourceSignal(IDataSource dataSource, int dataSourceIndex, AnalogAxis axis)
      : base(axis)
    {
      m_DataSource = dataSource;
      m_DataSourceIndex = dataSourceIndex;
      SetupDataSourceEvent();
    }

    protected void SetupDataSourceEvent()
    {
      try
      {
        if (m_DataSource != null)
        {
          m_DataSource.OnDataUpdate += new DataUpdateEventHandler(DataSource_ValueChanged);
        }
      }
      catch (Exception e)
      {
        Logger.Internal.LogException(e);
      }
    }


    private void DataSource_ValueChanged(object sender, object newValue)
    {
      // With index -1 this signal takes no samples from updates, so only the timer adds them.
      if (m_DataSourceIndex == ALL_DATA_SOURCES)
        return;

      Double sampleVal = 0.0;

      try
      {
        // An update may carry an array, a list or a single tag. An index past the end leaves
        // sampleVal at 0.0, and a single tag is used whatever the index.
        if (newValue is Array)
        {
          Array tags = newValue as Array;
          if (m_DataSourceIndex < tags.Length)             
          {
              IDataServerTag serverTag = tags.GetValue(m_DataSourceIndex) as IDataServerTag;
            sampleVal = GetValue(serverTag);
          }
        }
        else if (newValue is IList)
        {
          IList tags = newValue as IList;
          if (m_DataSourceIndex < tags.Count)
          {
            IDataServerTag serverTag = tags[m_DataSourceIndex] as IDataServerTag;
            sampleVal = GetValue(serverTag);
          }
        }
        else if (newValue != null)
        {
          IDataServerTag serverTag = newValue as IDataServerTag;
          sampleVal = GetValue(serverTag);
        }
        else
        {
          sampleVal = 0.0;
        }
      }
      catch (Exception e)
      {
        sampleVal = 0;
        Logger.Internal.LogException(e);
      }
      finally
      {
        // This runs after an exception too, so every update not skipped above adds exactly one
        // sample, 0 on failure.
        AddSampleAndResetTimer(sampleVal);
      }
    }

    /// <summary>
    /// Booleans map to 1.0 or 0.0. Anything else goes through its string form, so "12.5" gives
    /// 12.5, while non-numeric text or a null tag gives 0.0.
    /// </summary>
    private Double GetValue(IDataServerTag serverTag)
    {
      if (serverTag != null && serverTag.Value != null)
      {
        try
        {
          Double sampleVal;
          if (serverTag.Value is System.Boolean)
          {
            bool val = (Boolean)serverTag.Value;
            if (val)
            {
              sampleVal = 1.0;
            }
            else
            {
              sampleVal = 0.0;
            }
          }
          else
          {
            sampleVal = Double.Parse(serverTag.Value.ToString());
          }
          return sampleVal;
        }
        catch (Exception)
        {

          return 0.0;
        }
      }
      else
      {
        return 0.0;
      }
    }

    public void UpdateSignalFromTimer()
    {
      // With MAX_TIMEOUTS 1, the first two ticks see the counter at 0 and 1 and only increment it.
      // The third sees 2, re-adds CurrentValue and resets. Hidden signals never count.
      if (Show)
      {
        if (timerTimouts > MAX_TIMEOUTS)
        {
          AddSampleAndResetTimer(CurrentValue);
        }
        else
        {
          timerTimouts++;
        }
      }
    }

    private void AddSampleAndResetTimer(double value)
    {
      base.AddSample(value, DateTime.Now);
      timerTimouts = 0;
    }
  }
}
