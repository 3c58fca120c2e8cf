/*
 * Reads production log files from the machine's replicated controller files, parses them into
 * entries, and exports entries as a CSV text file or an Excel workbook. The constructor builds a
 * ProductionDataConfig from the machine and a ProductionDataParser that shares it, so parsing and
 * export rows use the same column layout. Both export methods cast each list element to
 * ProductionDataEntry and write one row per entry. Failures while writing the file are logged to
 * the operator log rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Util;
using static DRAVEVIO.Robotics.Paint.RobView.PluginAPI.RobView;
using System.IO;
using System.Data;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ProductionControl.Rw6
{
  internal class ProductionDataExtractor : IProductionDataExtractor
  {
    ProductionDataConfig _config;
    /// <summary>
    /// 10 * 1024 * 1024 = 10485760 bytes; BuildExcel writes the file only when at least this much
    /// space is free.
    /// </summary>
    const long MinFreeDiskSpace = 10485760; //10Mb
    IMachine _machine;
    ProductionDataParser _parser;
    internal ProductionDataConfig Config
    {
      get
      {
        return _config; 
      }
      private set
      {
        _config = value;
      }
    }
    public ProductionDataExtractor(IMachine machine)
    {
      this._machine = machine;
      // Built once here and passed to the parser; the exports format their rows with this same
      // instance.
      Config = GetConfig();
      _parser = new ProductionDataParser(Config);
    }

    public void BuildCSV(string fileName, List<object> productionData)
    {
      var dataToString = new StringBuilder();
      // The header line comes from a newly built config that queries the machine again, while the
      // rows below are formatted with the config stored at construction.
      dataToString.AppendLine(GetConfig().GetDataHeaders());
      // The foreach casts each element, so an element that is not a ProductionDataEntry throws
      // InvalidCastException here, outside the try.
      foreach (ProductionDataEntry entry in productionData)
      {
        dataToString.AppendLine(entry.ToString(_config));
      }
      try
      {
        File.WriteAllText(fileName, dataToString.ToString());
      }
      catch (Exception ex)
      {
        // The whole text is built in memory before this single write; a failure is reported to the
        // operator with the exception message and not rethrown.
        Logger.Operator.LogErrorMessage(Translation.GetString("PluginName.Production Data"), Translation.GetString("ExportWriteToFileFailed", "Failed to export data to file: ") + ex.Message);
      }
    }

    public void BuildExcel(string filepath, List<object> productionData)
    {     
      //Create Dataset Object
      var dataTable = new System.Data.DataTable("Production Data");    
      //Create Header
      this.SetDataHeadersForExcel(_config, dataTable);
      //User Information
      Logger.Operator.LogInformationMessage(true, Translation.GetString("PluginName.Production Data"), Translation.GetString("ExportStarted", "Export to file started......"));
      var columns = _config.GetColumns();
      //Insert ProductionData 
      foreach (ProductionDataEntry dataDictorary in productionData)
      {
        DataRow row = dataTable.NewRow();
        foreach (var column in columns)
        {
          // Cells are addressed by the same Type name that SetDataHeadersForExcel used for the
          // column headers, so each config column fills its own cell.
          row[column.Type.ToString()] = dataDictorary.GetValueOf(column.Type);
        }
        dataTable.Rows.Add(row);
      }

      try
      {
        // The disk check and the export share one try, so an error from DriveInfo is logged and
        // reported in the same way as a failed write.
        if (GetFreeDiskSpace(filepath) >= MinFreeDiskSpace)
        {
          //export to excel file      
          CreateExcelFile.CreateExcelDocument(dataTable, filepath);
          Logger.Operator.LogInformationMessage(Translation.GetString("PluginName.Production Data"), Translation.GetString("ExportSuccessful", "Successfully exported data to file: ") + filepath);
        }
        else
        {
          Logger.Operator.LogWarningMessage(true,Translation.GetString("PluginName.Production Data"), Translation.GetString("ExportFailed", "The export of production log to file failed. There is not enough space on the disk"));
        }
      }
      catch (Exception ex)
      {
        Logger.Internal.LogException(ex);
        Logger.Operator.LogWarningMessage(true, Translation.GetString("PluginName.Production Data"),Translation.GetString("SaveErrorOccurred", "Error occurred while trying to save production log. See internal log for more details"));
      }
    }

    private static long GetFreeDiskSpace(string path)
    {
      // A path without ':', such as a relative or network path, returns exactly the minimum, so
      // the check in BuildExcel passes without querying a drive.
      if (path.IndexOf(':') == -1)
      {
        return MinFreeDiskSpace;
      }
      // The first character is taken as the drive name, e.g. "D:\exports\log.xlsx" gives drive D.
      var driveToAnalyze = new DriveInfo(path.Substring(0,1));
      return driveToAnalyze.AvailableFreeSpace;
    }
    /// <summary>
    /// The parameter shadows the field of the same name; BuildExcel passes that field in.
    /// </summary>
    private void SetDataHeadersForExcel(ProductionDataConfig _config, System.Data.DataTable dataTable)
    {   
      var columns = _config.GetColumns();
      foreach (var column in columns)
      {
        dataTable.Columns.Add(column.Type.ToString());
      }
    }

    public List<object> GetProductionData()
    {
      var productionData = new List<object>();
      try
      {
        // Without a machine or controller, an empty list is returned.
        if (_machine != null && _machine.Controller != null)
        {
          // Reads only files matching prodlog* in the logs folder; a file that fails to read or parse
          // is logged and skipped, and the remaining files are still read.
          var logFiles = _machine.Controller.Replica.GetFiles("logs", "prodlog*", false);
          foreach (var logFile in logFiles)
          {
            try
            {
              var content = logFile.ReadToEnd();
              productionData.AddRange(_parser.Parse(content));
            }
            catch (Exception ex)
            {
              Logger.Internal.LogException(ex);
            }
          }
        }
      }
      catch (Exception ex)
      {
        // An error outside the per-file loop, such as failing to list the files, is logged at
        // debug level, and entries parsed before it are still returned.
        Logger.Internal.LogExceptionAsDebug(ex);
      }
      return productionData;
    }   
    /// <summary>
    /// Each call creates a new config and reads the format from the machine again, falling back to
    /// the default as the config constructor does.
    /// </summary>
    ProductionDataConfig GetConfig()
    {
      return new ProductionDataConfig(_machine);
    }
  }
}
