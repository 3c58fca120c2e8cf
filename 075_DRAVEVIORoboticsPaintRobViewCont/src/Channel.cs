/*
 * Drives one channel of a bar indicator: a row of thin rectangles on a canvas, one per segment
 * between a minimum and a maximum signal, plus six text blocks for the actual value, the setpoint
 * and their low/high marks. SetSignalGroup creates and subscribes a data-server group, and the
 * four signal setters add tags to it, so the group must be set first. Each group update routes
 * tags by name: min and max rebuild the segment edges, while actual and setpoint colour their
 * segment and record recent indexes to mark the lowest and highest. Every rectangle not claimed
 * during the update is then greyed out, and UI work is queued onto the dispatcher when updates
 * arrive on another thread.
 */
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls.ProcessControls
{
  public class Channel
  {

    #region Fields (17) 

    /// <summary>
    /// Fill for segments not claimed in the current update; it goes with opacity 0.1 in
    /// CreateRectangle and ResetUnusedRectangles.
    /// </summary>
    private SolidColorBrush _initialRectangleColor = Brushes.WhiteSmoke;
    private SolidColorBrush _actualValueColor = Brushes.Blue;
    private SolidColorBrush _actualValueLowColor = Brushes.CornflowerBlue;
    private SolidColorBrush _actualValueHighColor = Brushes.CornflowerBlue;
    private SolidColorBrush _setpointValueColor = Brushes.Red;
    private SolidColorBrush _setpointValueLowColor = Brushes.LightCoral;
    private SolidColorBrush _setpointValueHighColor = Brushes.LightCoral;

    /// <summary>
    /// Opacity of the low/high marks, between the faint idle segments (0.1) and the full-strength
    /// current values (1).
    /// </summary>
    private double _highLowIndicatorOpacity = 0.5;
    /// <summary>
    /// One rectangle per segment, left to right; rectangle i matches edge i in _valueMapping, since
    /// both lists hold resolution entries.
    /// </summary>
    private List<Rectangle> _valueIndicatorRectangles = new List<Rectangle>();

    private string _name;
    private Canvas _canvas;
    private TextBlock _actualValueTextblock;
    private TextBlock _actualValueLowTextBlock;
    private TextBlock _actualValueHighTextBlock;
    private TextBlock _setpointValueTextblock;
    private TextBlock _setpointValueLowTextBlock;
    private TextBlock _setpointValueHighTextBlock;

    /// <summary>
    /// Recent segment indexes of actual values, oldest first; trimmed in UpdateActualValueHighLow.
    /// </summary>
    private List<int> _actualValueIndexHistory = new List<int>();

    private List<int> _setpointValueIndexHistory = new List<int>();

    private int _indexHistoryLength;
    private int _indicatorResolution;

    /// <summary>
    /// Segment indexes already painted in the current update. Cleared only when an actual value
    /// arrives. Whatever paints an index first keeps it, later painting skips it, and
    /// ResetUnusedRectangles greys every index not listed.
    /// </summary>
    private List<int> _usedIndexes = new List<int>();

    /// <summary>
    /// Lower edge of each segment, ascending when the maximum exceeds the minimum. It stays empty
    /// until both limits are known, and while it is empty no rectangle is coloured.
    /// </summary>
    private List<double> _valueMapping = new List<double>();

    private IDataServerGroup _signalGroup;
    private string _valueSignal;
    private string _setpointSignal;
    private string _minValueSignal;
    private string _maxValueSignal;

    /// <summary>
    /// NaN means not yet received; UpdateValueMapping waits until both limits are numbers.
    /// </summary>
    private float _minimumValue = float.NaN;
    private float _maximumValue = float.NaN;

    private IMachine _machine;
    #endregion 

    #region Constructors (1) 

    public Channel(string name, Canvas canvas, int index, int historyLength, int resolution)
    {
      _name = name;
      _canvas = canvas;
      _indexHistoryLength = historyLength;
      _indicatorResolution = resolution;
      // Text blocks must be found before their colours are set; their names end in the channel
      // number, such as ActualValue1 for channel 1, and all six must exist on the canvas.
      GetTextblocksFromCanvas(index);
      InitializeTextColors();
      CreateValueIndicatorRectangles();
    }

    #endregion 

    #region Private Functions (11) 

    private void GetTextblocksFromCanvas(int index)
    {
      _actualValueTextblock = _canvas.FindName("ActualValue" + index) as TextBlock;
      _actualValueLowTextBlock = _canvas.FindName("ActualValueLow" + index) as TextBlock;
      _actualValueHighTextBlock = _canvas.FindName("ActualValueHigh" + index) as TextBlock;
      _setpointValueTextblock = _canvas.FindName("SetpointValue" + index) as TextBlock;
      _setpointValueLowTextBlock = _canvas.FindName("SetpointValueLow" + index) as TextBlock;
      _setpointValueHighTextBlock = _canvas.FindName("SetpointValueHigh" + index) as TextBlock;
    }

    private void InitializeTextColors()
    {
      _actualValueTextblock.Foreground = _actualValueColor;
      _actualValueLowTextBlock.Foreground = _actualValueLowColor;
      _actualValueHighTextBlock.Foreground = _actualValueHighColor;

      _setpointValueTextblock.Foreground = _setpointValueColor;
      _setpointValueLowTextBlock.Foreground = _setpointValueLowColor;
      _setpointValueHighTextBlock.Foreground = _setpointValueHighColor;
    }

    private void CreateValueIndicatorRectangles()
    {
      Rectangle rectangle;
      // Despite its name, this variable holds each rectangle's width: the canvas width split into
      // resolution equal parts, so a canvas 300 wide at resolution 100 gives 3 each. ActualWidth
      // is read now, so the canvas must already be laid out.
      double height = _canvas.ActualWidth / _indicatorResolution;

      for (int i = 0; i < _indicatorResolution; i++)
      {
        rectangle = CreateRectangle(_canvas.ActualHeight, height, i);
        _valueIndicatorRectangles.Add(rectangle);
        _canvas.Children.Add(rectangle);
      }
    }

    private Rectangle CreateRectangle(double height, double width, int i)
    {
      var indicator = new Rectangle();
      indicator.Fill = _initialRectangleColor;
      indicator.Width = width;
      indicator.Height = height;
      // Rectangles sit side by side: rectangle i starts at i times the width.
      Canvas.SetLeft(indicator, i * indicator.Width);
      indicator.Opacity = 0.1;
      return indicator;
    }

    public void SetSignalGroup(IMachine machine, string groupName)
    {
      // The group name is the given name followed by the machine name. Without a machine or its
      // IPS no group is made, and the later signal setters then only store names.
      if (machine != null && machine.IPS != null)
      {
        _machine = machine;
        _signalGroup = machine.IPS.DataServer.AddServerGroup(groupName + machine.Name);
        _signalGroup.UpdateRate = 50;
        _signalGroup.Active = true;
        _signalGroup.OnGroupUpdate += _signalGroup_OnGroupUpdate;
      }
    }

    public void SetActualValueSignalName(string signalName)
    {
      _valueSignal = signalName;

      if (_signalGroup != null)
      {
        _signalGroup.AddTag(_valueSignal);
      }
    }

    public void SetSetpointSignal(string signalName)
    {
      _setpointSignal = signalName;

      if (_signalGroup != null)
      {
        _signalGroup.AddTag(_setpointSignal);
      }
    }

    public void SetMinimumValueSignal(string signalName)
    {
      _minValueSignal = signalName;

      if (_signalGroup != null)
      {
        _signalGroup.AddTag(_minValueSignal);
      }
    }

    public void SetMaximumValueSignal(string signalName)
    {
      _maxValueSignal = signalName;

      if (_signalGroup != null)
      {
        _signalGroup.AddTag(_maxValueSignal);
      }
    }

    private void _signalGroup_OnGroupUpdate(IDataServerGroup group)
    {
      // Tags are matched in TagList order through an else-if chain, so a tag whose name equals
      // several configured names reaches only the first matching handler. The min and max handlers
      // run here on the update thread; the actual and setpoint handlers may be queued to the
      // dispatcher.
      foreach (var tag in group.TagList)
      {
        if (tag.Name == _valueSignal)
        {
          _valueSignal_OnDataChanged(tag);
        }
        else if (tag.Name == _setpointSignal)
        {
          _setpointSignal_OnDataChanged(tag);
        }
        else if (tag.Name == _minValueSignal)
        {
          _minValueSignal_OnDataChanged(tag);
        }
        else if (tag.Name == _maxValueSignal)
        {
          _maxValueSignal_OnDataChanged(tag);
        }
      }
      // Runs after the tag loop; when it must be queued, it lands behind the actual and setpoint
      // updates queued during the loop, so it greys only segments they did not claim.
      ResetUnusedRectangles();
    }

    private delegate void SignalUpdateDelegate(IDataServerTag tag);

    private void _valueSignal_OnDataChanged(IDataServerTag tag)
    {
      if (!_actualValueTextblock.Dispatcher.CheckAccess())
      {
        _actualValueTextblock.Dispatcher.BeginInvoke(new SignalUpdateDelegate(_valueSignal_OnDataChanged), tag);
        return;
      }
      try
      {
        if (tag != null && tag.Value != null)
        {
          // The tag value must be a boxed float; any other type makes the unboxing cast throw,
          // which is caught and logged below.
          float actualValue = (float)tag.Value;
          _actualValueTextblock.Text = "Actual: " + actualValue.ToString("N3");
          if (_valueMapping.Count > 0)
          {
            // Starting a fresh set of claimed segments here makes the actual value the first owner
            // of its segment in this update.
            _usedIndexes.Clear();
            // A value below the first edge falls back to the first edge; one above the last edge
            // maps to the last segment.
            // Example: min 0, max 10, resolution 100, value 2.345 gives edge 2.3 at index 23.
            var value = _valueMapping.Where(x => x <= actualValue).DefaultIfEmpty(_valueMapping[0]).Last();
            var index = _valueMapping.IndexOf(value);
            var rectangle = _valueIndicatorRectangles.ElementAtOrDefault(index);
            if (rectangle != null)
            {
              rectangle.Opacity = 1;
              rectangle.Fill = _actualValueColor;
              _usedIndexes.Add(index);
            }
            // Runs after the current segment is claimed, so a low or high mark never overwrites
            // it.
            UpdateActualValueHighLow(actualValue);
            if (tag.Unit != null)
            {
              _actualValueTextblock.Text = _actualValueTextblock.Text + " [" + tag.Unit + "]";
            }
          }
        }
      }
      catch (Exception _ex)
      {
        Logger.Internal.LogException(_ex);
      }
    }

    private void _setpointSignal_OnDataChanged(IDataServerTag tag)
    {
      if (!_setpointValueTextblock.Dispatcher.CheckAccess())
      {
        _setpointValueTextblock.Dispatcher.BeginInvoke(new SignalUpdateDelegate(_setpointSignal_OnDataChanged), tag);
        return;
      }
      try
      {
        if (tag != null && tag.Value != null)
        {
          float setPointValue = (float)tag.Value;
          _setpointValueTextblock.Text = "Setpoint: " + setPointValue.ToString("N3");
          if (_valueMapping.Count > 0)
          {
            // Same lookup as for the actual value: with edges 0, 0.1 … 9.9, a setpoint of 5.07
            // lands on index 50.
            var value = _valueMapping.Where(x => x <= setPointValue).DefaultIfEmpty(_valueMapping[0]).Last();
            var index = _valueMapping.IndexOf(value);
            // If the actual value or its marks already hold this segment, the setpoint is not
            // drawn there.
            if (!_usedIndexes.Contains(index))
            {
              var rectangle = _valueIndicatorRectangles.ElementAtOrDefault(index);
              if (rectangle != null)
              {
                rectangle.Opacity = 1;
                rectangle.Fill = _setpointValueColor;
                _usedIndexes.Add(index);
              }
            }
            UpdateSetpointValueHighLow(setPointValue);
            if (tag.Unit != null)
            {
              _setpointValueTextblock.Text = _setpointValueTextblock.Text + " [" + tag.Unit + "]";
            }
          }
        }
      }
      catch (Exception _ex)
      {
        Logger.Internal.LogException(_ex);
      }
    }

    private void _minValueSignal_OnDataChanged(IDataServerTag tag)
    {
      if (tag != null && tag.Value != null)
      {
        // The mapping is rebuilt only when the limit actually changes, not on every update that
        // repeats the same value.
        if (_minimumValue != (float)tag.Value)
        {
          _minimumValue = (float)tag.Value;
          UpdateValueMapping();
        }
      }
    }

    private void _maxValueSignal_OnDataChanged(IDataServerTag tag)
    {
      if (tag != null && tag.Value != null)
      {
        if (_maximumValue != (float)tag.Value)
        {
          _maximumValue = (float)tag.Value;
          UpdateValueMapping();
        }
      }
    }

    private void UpdateActualValueHighLow(float newValue)
    {
      if (_valueMapping.Count > 0)
      {
        // The list is trimmed before adding, so with length 100 it grows to 101 entries and then
        // drops the oldest for each new one. The window therefore holds historyLength + 1 indexes.
        if (_actualValueIndexHistory.Count > _indexHistoryLength)
        {
          _actualValueIndexHistory.RemoveAt(0);
        }
        var value = _valueMapping.Where(x => x <= newValue).DefaultIfEmpty(_valueMapping[0]).Last();
        // Stored indexes are not recomputed when the mapping is rebuilt, so after a limit change
        // they point at the new edges.
        var index = _valueMapping.IndexOf(value);
        _actualValueIndexHistory.Add(index);
        // A sorted copy leaves the history in arrival order for trimming.
        var sortedList = new List<int>();
        sortedList.AddRange(_actualValueIndexHistory);
        sortedList.Sort();

        // Lowest and highest indexes seen in the window; out-of-range values count as the end
        // segments.
        var lowestIndex = sortedList[0];
        var highestIndex = sortedList[sortedList.Count - 1];

        // The texts show the lower edge of the extreme segments, not the raw values: with edges 0,
        // 0.1 … 9.9 and history {23, 40, 12}, they read Low 1.200 and High 4.000.
        UpdateActualValueHighLowText(lowestIndex, highestIndex);

        // A mark goes only on a segment not yet claimed; when low and high share an index, the low
        // mark takes it.
        if (!_usedIndexes.Contains(lowestIndex))
        {
          UpdateVisualActualValueLow(lowestIndex);
          _usedIndexes.Add(lowestIndex);
        }
        if (!_usedIndexes.Contains(highestIndex))
        {
          UpdateVisualActualValueHigh(highestIndex);
          _usedIndexes.Add(highestIndex);
        }
      }
    }

    private void UpdateActualValueHighLowText(int lowIndex, int highIndex)
    {
      var lowValue = _valueMapping[lowIndex];
      _actualValueLowTextBlock.Text = "Low: " + lowValue.ToString("N3");

      var highValue = _valueMapping[highIndex];
      _actualValueHighTextBlock.Text = "High: " + highValue.ToString("N3");
    }

    private void UpdateSetpointValueHighLow(float newValue)
    {
      if (_valueMapping.Count > 0)
      {
        // Same window rule as for actual values: historyLength + 1 entries at most.
        if (_setpointValueIndexHistory.Count > _indexHistoryLength)
        {
          _setpointValueIndexHistory.RemoveAt(0);
        }
        var value = _valueMapping.Where(x => x <= newValue).DefaultIfEmpty(_valueMapping[0]).Last();
        var index = _valueMapping.IndexOf(value);
        _setpointValueIndexHistory.Add(index);
        var sortedList = new List<int>();
        sortedList.AddRange(_setpointValueIndexHistory);
        sortedList.Sort();

        var lowestIndex = sortedList[0];
        var highestIndex = sortedList[sortedList.Count - 1];

        UpdateSetpointValueHighLowText(lowestIndex, highestIndex);

        // Claims follow the order in which handlers run, so in a shared segment the marks of
        // whichever handler ran first win.
        if (!_usedIndexes.Contains(lowestIndex))
        {
          UpdateVisualSetpointValueLow(lowestIndex);
          _usedIndexes.Add(lowestIndex);
        }
        if (!_usedIndexes.Contains(highestIndex))
        {
          UpdateVisualSetpointValueHigh(highestIndex);
          _usedIndexes.Add(highestIndex);
        }
      }
    }

    private void UpdateSetpointValueHighLowText(int lowIndex, int highIndex)
    {
      var lowValue = _valueMapping[lowIndex];
      _setpointValueLowTextBlock.Text = "Low: " + lowValue.ToString("N3");

      var highValue = _valueMapping[highIndex];
      _setpointValueHighTextBlock.Text = "High: " + highValue.ToString("N3");
    }

    private void UpdateVisualActualValueLow(int index)
    {
      // ElementAt throws for an index outside the list; indexes come from the mapping, which has
      // as many entries as there are rectangles.
      var rect = _valueIndicatorRectangles.ElementAt(index);
      rect.Opacity = _highLowIndicatorOpacity;
      rect.Fill = _actualValueLowColor;
    }

    private void UpdateVisualActualValueHigh(int index)
    {
      var rect = _valueIndicatorRectangles.ElementAt(index);
      rect.Opacity = _highLowIndicatorOpacity;
      rect.Fill = _actualValueHighColor;
    }

    private void UpdateVisualSetpointValueLow(int index)
    {
      var rect = _valueIndicatorRectangles.ElementAt(index);
      rect.Opacity = _highLowIndicatorOpacity;
      rect.Fill = _setpointValueLowColor;
    }

    private void UpdateVisualSetpointValueHigh(int index)
    {
      var rect = _valueIndicatorRectangles.ElementAt(index);
      rect.Opacity = _highLowIndicatorOpacity;
      rect.Fill = _setpointValueHighColor;
    }

    private void UpdateValueMapping()
    {
      if (!float.IsNaN(_minimumValue) && !float.IsNaN(_minimumValue) &&
          !float.IsNaN(_maximumValue) && !float.IsNaN(_maximumValue))
      {
        // Example: minimum 10, maximum 20, resolution 100 gives a step of 0.1 and edges 10.0 to
        // 19.9; the maximum itself has no edge, so values above 19.9 fall in the last segment.
        double diff = _maximumValue - _minimumValue;
        double mapping = diff / _indicatorResolution;

        // The old edges are replaced in full, so a change of either limit shifts every edge.
        _valueMapping.Clear();
        for (int index = 0; index < _indicatorResolution; index++)
        {
          _valueMapping.Add(_minimumValue + (index * mapping));
        }
      }
    }

    private void ResetUnusedRectangles()
    {
      // With no rectangles there is nothing to reset and no element whose dispatcher could be
      // used.
      if (_valueIndicatorRectangles.Count > 0)
      {
        // All rectangles were created together in the constructor, so the first one's dispatcher
        // decides whether to queue.
        if (!_valueIndicatorRectangles[0].Dispatcher.CheckAccess())
        {
          _valueIndicatorRectangles[0].Dispatcher.BeginInvoke(new IndicatorResetDelegate(ResetUnusedRectangles));
          return;
        }
        try
        {
          for (int index = 0; index < _valueIndicatorRectangles.Count; index++)
          {
            if (!_usedIndexes.Contains(index))
            {
              _valueIndicatorRectangles[index].Fill = _initialRectangleColor;
              _valueIndicatorRectangles[index].Opacity = 0.1;
            }
          }
        }
        catch (Exception _ex)
        {
          Logger.Internal.LogException(_ex);
        }
      }
    }

    private delegate void IndicatorResetDelegate();

    /// <summary>
    /// Tags are removed and the handler unhooked before the group leaves the data server; a second
    /// call finds no group and does nothing. The rectangles stay on the canvas.
    /// </summary>
    public void Dispose()
    {
      if (_signalGroup != null)
      {
        _signalGroup.RemoveAllTags();
        _signalGroup.OnGroupUpdate -= _signalGroup_OnGroupUpdate;

        if (_machine != null)
        {
          if (_machine.IPS != null)
          {
            if (_machine.IPS.DataServer != null)
            {
              _machine.IPS.DataServer.RemoveServerGroup(_signalGroup);
              // _machine is cleared only when the group was removed from a reachable data server;
              // _signalGroup is cleared in any case below.
              _machine = null;
            }
          }
        }
        _signalGroup = null;
      }
    }

    #endregion 
  }
}
