/*
 * Represents one named calibration on an IPS device and runs it through text commands sent with
 * the device's user command client. The first StateChanged handler makes the device subscribe this
 * calibration, and removing the last one unsubscribes it. The device side reports states through
 * SetCalibrationState, which raises the event only on a real change. Parameters are read lazily
 * with a "cal ic 1" query on the short name and parsed one line per parameter. Start sends a "cal"
 * command built from the parameters' current values in list order, and Stop sends "cal abort".
 */
using System;

namespace DRAVEVIO.Robotics.Paint.IPS.Base
{
	public class Calibration
  {
    private Device m_IPSDevice;
    public Device IPSDevice
    {
      get { return m_IPSDevice; }
    }

    private event ChangedEventHandler<Calibration> m_StateChanged;
    public event ChangedEventHandler<Calibration> StateChanged
    {
      add
      {
        // A null delegate means no handlers yet, so the device subscription is made exactly once,
        // before the first handler is stored.
        if (m_StateChanged == null)
          m_IPSDevice.SubscribeCalibration(this);

        m_StateChanged += value;
      }
      remove
      {
        m_StateChanged -= value;

        // Once the last handler is gone the device is told to stop reporting, even if the removed
        // handler was never added.
        if (m_StateChanged == null)
          m_IPSDevice.UnsubscribeCalibration(this);
      }
    }

    internal Calibration(Device ipsdevice, string long_name, string short_name)
    {
      m_IPSDevice = ipsdevice;
      m_LongName = long_name;
      m_ShortName = short_name;
      // Stays Unknown until the device reports a state.
      m_State = CalibrationState.Unknown;
    }

    public override string ToString()
    {
      return Name;
    }

    private string m_LongName;

    public string Name
    {
      get { return m_LongName; }
    }

    private string m_ShortName;

    private CalibrationState m_State;

    public CalibrationState State
    {
      get { return m_State; }
    }

    internal void SetCalibrationState(CalibrationState state)
    {
      // Setting the same state again raises no event.
      if (m_State != state)
      {
        m_State = state;

        if (m_StateChanged != null)
          m_StateChanged(this);
      }

    }

    public string [] Report
    {
      get 
      {
        // Each read runs a fresh command. A trailing newline in the reply yields a trailing empty
        // element after the split.
        string result = m_IPSDevice.IPS.UserCommandClient.ExecuteCommand("ips " + m_IPSDevice.Name + " cal report");
        
        if (result == null)
          return null;

        return result.Split('\n');
      }
    }

    KeyList<Parameter> m_Parameters;

    public KeyList<Parameter> Parameters
    {
      get
      {
        if (m_Parameters == null)
          m_Parameters = new KeyList<Parameter>();

        // An empty list, whether from a null reply or from no valid lines, makes the query run
        // again on the next read.
        if (m_Parameters.Count == 0)
        {
          string result = m_IPSDevice.IPS.UserCommandClient.ExecuteCommand
            ("ips " + m_IPSDevice.Name + " cal ic 1 " + m_ShortName);

          if (result != null)
          {
            string[] lines = result.Split('\n');
            foreach (string line in lines)
            {
              // Only lines with exactly one colon are used. Lines with no colon or with several
              // colons are skipped.
              string[] items = line.Split(':');
              if (items.Length == 2)
              {
                items[0] = items[0].Trim(' ');
                items[1] = items[1].Trim(' ');

                // Splits on single spaces, so extra spacing changes the count and the line is
                // skipped. For example, "Gain: 0 10 5 3" gives minimum 0, maximum 10, default 5
                // and unit 3.
                string[] items2 = items[1].Split(' ');

                if (items2.Length == 4) // Valid parameters have four values
                {
                  string name = items[0];

                  // Throws if the fourth field is not an integer.
                  int unit = int.Parse(items2[3]);

                  object dflt = UnitTranslater.FromString(unit, items2[2]);
                  object minimum = UnitTranslater.FromString(unit, items2[0]);
                  object maximum = UnitTranslater.FromString(unit, items2[1]);

                  Parameter parameter;
                  parameter = new CalibrationParameter(name, unit, dflt, minimum, maximum);

                  m_Parameters.Add(parameter);
                }
              }
            }
          }
        }

        // Returns a new KeyList built from the cached list rather than the cache object itself.
        return new KeyList<Parameter>(m_Parameters);
      }
    }

    private string generate_calcmd()
    {
      // Generate a string with all values
      string parstr = "ips " + m_IPSDevice.Name + " cal " + m_ShortName;

      foreach (Parameter parameter in Parameters)
      {
        parstr += " " + parameter.Value.ToString();
      }

      return parstr;
    }

    public bool Start()
    {
      string parstr = generate_calcmd();

      // True only for Success; any other result counts as failure.
      return m_IPSDevice.IPS.UserCommandClient.SendCommand(parstr) == CommandClient.UserCommandClient.CmdResult.Success;
    }

    public bool Stop()
    {
      string parstr = "ips " + m_IPSDevice.Name + " cal abort";

      return m_IPSDevice.IPS.UserCommandClient.SendCommand(parstr) == CommandClient.UserCommandClient.CmdResult.Success;
    }
  }
}
