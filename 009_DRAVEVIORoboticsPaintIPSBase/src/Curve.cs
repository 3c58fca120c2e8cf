/*
 * Holds one device curve chosen by its signal's integer value and caches two point sets as raw
 * text: calibration points on curve Channel and dynamic points on curve Channel + 32. The
 * constructor reads the curve's point count and X range from "ips ic 6". Update fetches both sets
 * with "ips ic 7" and, when the text differs, rereads the range and raises CurveChanged. As with
 * Calibration, the first handler subscribes the curve on the device and the last removal
 * unsubscribes it. CalPoints and DynPoints parse the cached text on every read.
 */
using System;
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.Paint.IPS.Base
{
  public class Curve
  {
    private Signal m_Signal;

    private Device m_IPSDevice;
    public Device IPSDevice
    {
      get { return m_IPSDevice; }
    }

    private event ChangedEventHandler<Curve> m_CurveChanged;
    public event ChangedEventHandler<Curve> CurveChanged
    {
      add
      {
        if (m_CurveChanged == null)
          m_IPSDevice.SubscribeCurve(this);

        m_CurveChanged += value;
      }
      remove
      {
        m_CurveChanged -= value;

        if (m_CurveChanged == null)
          m_IPSDevice.UnsubscribeCurve(this);
      }
    }

    internal Curve(Device ipsDevice, Signal signal)
    {
      m_IPSDevice = ipsDevice;
      m_Signal = signal;
      // Empty start values make the first non-null reply count as a change and fire the event.
      m_CalPoints = m_DynPoints = "";
      ReadMinMax();
    }

    private void ReadMinMax()
    {
      string res;
      res = m_IPSDevice.IPS.UserCommandClient.ExecuteCommand(
        "ips ic 6 " + m_IPSDevice.Name); 

      if (res != null)
      {
        string[] lines = res.Split('\n');
        foreach (string line in lines)
        {
          // Each line holds curve number, point count, coded minimum X and coded maximum X, in
          // that order.
          string[] items = line.Split(' ');
          
          if (items.Length > 0)
          {
            int curveno = int.Parse(items[0]);
            // A null Signal.Value counts as curve 0; a value that is not a boxed int makes the cast throw.
            if (curveno == ((m_Signal.Value != null) ? (int)m_Signal.Value : 0))
            {
              m_CurveNo = curveno;
              m_MinX = UnitTranslater.FromCodedString(items[2]);
              m_MaxX = UnitTranslater.FromCodedString(items[3]);
              m_Points = int.Parse(items[1]);
              // For example, a minimum of 0, a maximum of 100 and 11 points give a step of 10.
              m_Step = (m_MaxX - m_MinX) / (m_Points - 1);
            }
          }
        }
      }
    }

    internal void Update()
    {
      int Channel = (m_Signal.Value != null) ? (int)m_Signal.Value : 0;
      Update(Channel, ref m_CalPoints);
      // For signal value 3, curve 3 is read as the calibration points and curve 35 as the dynamic
      // points.
      Update(Channel + 32, ref m_DynPoints);
    }

    private void Update(int curveNo, ref string points)
    {
      string result = m_IPSDevice.IPS.UserCommandClient.ExecuteCommand
        ("ips ic 7 " + m_IPSDevice.Name + " " + curveNo.ToString());

      // A null reply or identical text leaves the cache untouched and raises no event.
      if (result != null && points != result)
      {
        // The range is reread before storing, so handlers see MinX, MaxX and Step that match the
        // new points.
        ReadMinMax();

        points = result;
        FireCurveChanged();
      }
    }

    private void FireCurveChanged()
    {
      if (m_CurveChanged != null)
        m_CurveChanged(this);
    }        

    private float m_MinX;
    public float MinX
    {
      get { return m_MinX; }
    }

    private float m_MaxX;
    public float MaxX
    {
      get { return m_MaxX; }
    }

    private float m_Step;
    public float Step
    {
      get { return m_Step; }
    }

    private int m_CurveNo;
    public int CurveNo
    {
      get { return m_CurveNo; }
    }

    private int m_Points;
    public int Points
    {
      get { return m_Points; }
    }

    private IList<float> MakeList(string points)
    {
      List<float> list = new List<float>();

      // Empty text yields an empty list instead of one entry parsed from an empty string.
      if (points.Length < 1)
        return list;

      string[] Values = points.Split('\n');
      for (int ix = 0; ix < Values.Length; ix++)
        list.Add(UnitTranslater.FromCodedString(Values[ix]));

      return list;
    }

    private string m_CalPoints;
    public IList<float> CalPoints
    {
      get { return MakeList(m_CalPoints); }
    }

    private string m_DynPoints;
    public IList<float> DynPoints
    {
      get { return MakeList(m_DynPoints); }
    }
  }
}
