/*
 * Turns a printf-like production log format string into an ordered list of column descriptors. The
 * format comes from the machine's paint process configuration when it can be read, or from the
 * string constructor; otherwise the built-in default is used. Both constructors store the format
 * with SetConfig and then call ParseProdLogFormat, which fills _columns once. GetColumns, Columns,
 * GetColumnTypeFromIndex and GetDataHeaders only read that list afterwards.
 */
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;
using static DRAVEVIO.Robotics.Paint.RobView.PluginAPI.RobView;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ProductionControl.Rw6
{
  internal class ProductionDataConfig
  {
    /// <summary>
    /// Filled once by ParseProdLogFormat in token order, so each entry's Index equals its position
    /// in the list.
    /// </summary>
    List<ProductionLogColumn> _columns = new List<ProductionLogColumn>();
    string _config = "%D,Prog:%P,Mtrl:%M,Brush:%B,Usage:%C,CycleTime:%T";  
    /// <summary>
    /// Lazily matches any text up to the first '%' plus the single character after it, so each
    /// match is one literal prefix followed by one token.
    /// </summary>
    Regex printFRegex = new System.Text.RegularExpressions.Regex(@".*?%.");
    public ProductionDataConfig(IMachine machine)
    {
      string configFromMachine = null;
      try
      {
        configFromMachine = GetConfigFromMachine(machine);
      }
      catch (Exception ex)
      {
        // A failed read is only logged at debug level and is then handled like a missing
        // configuration by the null check below.
        Logger.Internal.LogExceptionAsDebug(ex);
      }
      if (configFromMachine == null)
      {
        Logger.Operator.LogWarningMessage(Translation.GetString("PluginName.Production Data"), Translation.GetString("textId19")); //"Controller is not running current version. Fallback to default logfile format"
        configFromMachine = _config;
      }
      SetConfig(configFromMachine);
      ParseProdLogFormat();
    }

    public ProductionDataConfig(string config)
    {
      SetConfig(config);
      ParseProdLogFormat();
    }

    void SetConfig(string config)
    {
      // Null or blank input leaves _config at its default, so an empty format from the machine
      // falls back to the default without the warning the machine constructor logs for null.
      if (!string.IsNullOrWhiteSpace(config))
      {
        _config = config;
      }
    }

    public IEnumerable<ProductionLogColumn> GetColumns()
    {
      return _columns;
    }
    public int Columns
    {
      get
      {
        return _columns.Count;
      }
    }
    internal ProductionLogColumn GetColumnTypeFromIndex(int index)
    {
      // Returns the type's default when no column has this index, e.g. index 6 with the six
      // default columns (indexes 0 to 5).
      return _columns.FirstOrDefault(x => x.Index == index);
    }
    internal string GetDataHeaders()
    {
      // The separator is the export culture's list separator, so the header fields are split the
      // way that culture expects.
      var delimiter = API.ExportCultureInfo.TextInfo.ListSeparator;
      var strBuilder = new StringBuilder();
      // Last throws InvalidOperationException when the format produced no columns.
      var lastColumn = _columns.Last();
      foreach (var column in _columns)
      {
        strBuilder.Append(column.Type.ToString());
        if (lastColumn != column)
        {
          strBuilder.Append(delimiter);
        }
      }
      return strBuilder.ToString();
    }

    private string GetConfigFromMachine(IMachine machine)
    {
      // A missing machine, controller, paint process or process configuration yields null, which
      // the constructor turns into the default format.
      if (machine != null &&
        machine.Controller != null)
      {
        var api = machine.GetProcess<IPaint>();
        if (api != null)
        {
          var config = api.ProcessConfig;
          if (config != null)
          {
            return config.ProductionLogFormat;
          }
        }
      }
      return null;
    }

    /// <summary>
    /// This function Parses the production log format string.
    /// The Format is represented by the config field. Expected string should be like the following one:
    /// "%D,Prog:%P,Mtrl:%M,Brush:%B,Spe:%S,CycleTime:%T,UsageTime:%C"
    ///       DATE    PROGRAM MATERIAL BRUSH  Speed CycleTime UsageTime
    /// </summary>
    private void ParseProdLogFormat()
    {
      // With the default format the matches are "%D", ",Prog:%P", ",Mtrl:%M", ",Brush:%B",
      // ",Usage:%C" and ",CycleTime:%T"; any text after the last token never matches and is not
      // kept.
      MatchCollection tokens = printFRegex.Matches(_config);
      int i = 0;
      foreach (Match match in tokens)
      {
        string prefix = match.Value;
        int index = prefix.IndexOf("%");
        // Takes the '%' and the character after it, e.g. "%P" from ",Prog:%P".
        string token = prefix.Substring(index, 2);
        ProductionLogColumnType type = ProductionLogColumn.GetType(token);
        // What remains is the literal text in front of the token, e.g. ",Prog:" for the column
        // with Index 1.
        string toRemove = prefix.Replace(token, "");        
        _columns.Add(new ProductionLogColumn() { Index = i, Remove = toRemove, Type = type });
        i++;
      }
    }
  }
}
