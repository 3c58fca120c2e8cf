/*
 * Reads the RFID_ARTICLES persistent string array from a RAPID module file, shows its three
 * entries as "3HS"-prefixed article numbers and writes edited entries back into the file. The
 * constructor parses the file once to fill BellCup, Hub and SaNozzle. SaveToFile reads and parses
 * the file text again before splicing in a new declaration, so text around the replaced range is
 * kept as it is now on disk. The storage format is taken from the first array element and is
 * shared through _variable: decimal if it contains a dash, hex if not. Failures are logged rather
 * than thrown.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Util;
using Dravevio.Robotics.Parsers.Rapid;
using Dravevio.Robotics.Parsers.Rapid.Dom;


namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.Rfid.GUI {
  public class RobotRfidConfigVm : BindableBase {
    private IController _controller;
    private IFile _rfidFile;
    private Variable _variable;

    private string _bellCup;
    private string _hub;
    private string _saNozzle;

    public RobotRfidConfigVm(IController item, IFile rfidFile) {
      _controller = item;
      _rfidFile = rfidFile;

      ParseData();
      Translate();
    }

    private void Translate() {

      SystemNameText = Translation.GetString("SystemNameText", "SystemName:");
      SerialNumberText = Translation.GetString("SerialNumberText", "Serial Number:");
      BellCupText = Translation.GetString("BellCupText", "Bell Cup");
      AirMotorText = Translation.GetString("AirMotorText", "Air Motor");
      SaNozzleText = Translation.GetString("SaNozzleText", "SaNozzle");
    }

    private void ParseData() {
      try {
        // The module name and third argument do not affect which variable is found; lookup is by
        // name alone.
        Module dom = AntlrRapidParser.GetDom(_rfidFile.ReadToEnd(), "N/a", null);
        _variable = dom.Variables.Where(x => x.Name == "RFID_ARTICLES").FirstOrDefault();
        if (_variable != null) {
          // Entries map by position: first to BellCup, second to Hub, third to SaNozzle. Each raw
          // element text still carries its quotes, which ConvertTo3HS strips.
          BellCup = ConvertTo3HS(_variable.Value.Children.FirstOrDefault().ToString());
          Hub = ConvertTo3HS(_variable.Value.Children.Skip(1).FirstOrDefault().ToString());
          SaNozzle = ConvertTo3HS(_variable.Value.Children.Skip(2).FirstOrDefault().ToString());
        }
      }
      catch (Exception ex) {
        Logger.Internal.LogException(ex);
      }
    }

    internal bool SaveToFile() {
      try {
        var sb = new StringBuilder();
        var fileContent = _rfidFile.ReadToEnd();
        var dom = AntlrRapidParser.GetDom(fileContent, "N/a", null);
        _variable = dom.Variables.Where(x => x.Name == "RFID_ARTICLES").FirstOrDefault();
        if (_variable != null) {  
          // The new declaration replaces exactly the old declaration's text range, with everything
          // before and after copied unchanged.
          sb.Append(fileContent.Substring(0, _variable.TextRange.Start.Index));
          sb.Append("pers string RFID_ARTICLES{3} := ");
          var value = string.Empty;
          // The file's current first element decides the output format, so saving keeps whichever
          // format the controller file already uses.
          if (_variable.Value.Children.FirstOrDefault().ToString().Contains('-') == true) {
            value = $"[\"{ConvertToDec(BellCup)}\", \"{ConvertToDec(Hub)}\", \"{ConvertToDec(SaNozzle)}\"];"; //in DEC format
          }
          else {
            value = $"[\"{ConvertToHex(BellCup)}\", \"{ConvertToHex(Hub)}\", \"{ConvertToHex(SaNozzle)}\"];"; //in HEX Format
          }
          sb.Append(value);
          sb.Append(fileContent.Substring(_variable.TextRange.End.Index));
        }
        else {
          // With no existing declaration, one is inserted in decimal format just before the first
          // routine, on its own line.
          var routine = dom.Routines.FirstOrDefault();
          sb.Append(fileContent.Substring(0, routine.TextRange.Start.Index));
          sb.AppendLine();
          sb.Append("pers string RFID_ARTICLES{3} := ");
          string value = $"[\"{ConvertToDec(BellCup)}\", \"{ConvertToDec(Hub)}\", \"{ConvertToDec(SaNozzle)}\"];";  //in DEC format
          sb.Append(value);
          sb.Append(fileContent.Substring(routine.TextRange.Start.Index));
        }

        // The whole file is rewritten as UTF-8 bytes.
        _rfidFile.Write(new MemoryStream(Encoding.UTF8.GetBytes(sb.ToString())));
        return true;
      }
      catch (Exception ex) {
        PluginAPI.Logger.Internal.LogException(ex);
        PluginAPI.Logger.Operator.LogErrorMessage(true, _controller.Name, "Failed to save file - {0}", _rfidFile.Path);
      }
      return false;
    }

    #region ConvartArticleNumber
    private string ConvertTo3HS(string number) {
      //Article numbers containing '-' are stored in "0xxxx-xx" format i.e., DEC Format
      //Otherwise they are stored in "xxxxx" format i.e., HEX Format

      var isDecFormat = false;

      // The format is decided once from the first element and applied to whichever entry is being
      // converted.
      if (_variable.Value.Children.FirstOrDefault().ToString().Contains('-') == true) {
        isDecFormat = true;
      }

      number = number.Replace("\"", "");
      if (isDecFormat) {
        // in DEC Format
        return $"{"3HS"}{(number).Substring(1)}";
      }
      else {
        // in HEX Format
        var part1 = Convert.ToInt32(number.Substring(0, 4), 16);
        // Hex example: "04D2A" gives part1 0x04D2 = 1234 and part2 0xA = 10, so the result is
        // "3HS1234-10".
        var part2 = Convert.ToInt32(number.Substring(4, 1), 16);
        var article = $"{"3HS"}{part1.ToString("D" + 4)}-{part2.ToString("D" + 2)}";

        return article;
      }
    }

    private string ConvertToHex(string article) {
      //Article num in HEX Format
      article = article.ToUpper();
      article = article.Replace("3HS", "");
      // Example: "3HS1234-10" becomes "1234-10", so part1 is 1234 and part2 is 10.
      var part1 = int.Parse(article.Substring(0, article.IndexOf("-")));
      var part2 = int.Parse(article.Substring(article.IndexOf("-") + 1));
      // Continuing the example, 1234 becomes "04D2" and 10 becomes "A", giving "04D2A", which is
      // the inverse of the hex branch of ConvertTo3HS.
      return part1.ToString("X" + 4) + part2.ToString("X" + 1);
    }

    private string ConvertToDec(string article) {
      //Article num in DEC Format
      article = article.ToUpper();
      article = article.Replace("3HS", "");
      // Example: "3hs1234-56" becomes "1234-56", then "01234-56", which is the inverse of the
      // decimal branch of ConvertTo3HS.
      return $"{"0"}{article}";
    }
    #endregion
    #region properties

    public string Value {
      get
      {
        if (_variable != null) {
          // Returns the whole parsed array text, or an empty string when the variable was not
          // found.
          return _variable.Value.ToString();
        }
        return "";
      }
    }

    public string SystemName {
      get {
        if (!_controller.Connected) {
          // When offline, the parent machine's element name is shown instead of the controller's
          // system name.
          return ((IElement)_controller.ParentMachine).Name;
        }
        return _controller.SystemName;
      }
    }

    public string RobotSerialNum {
      get {
        if (!_controller.Connected) {
          return "Offline";
        }
        return _controller.GetProperty("RobotSerial").ToString();
      }
    }

    public bool ValidateArticleNumber(string article) {
      // Accepts the prefix in any letter case, for example "3hs1234-56", but requires exactly four
      // digits, a dash and two digits.
      var regex = new Regex(@"^(?i)3HS\d{4}-\d{2}$");
      return regex.IsMatch(article);
    }

    /// <summary>
    /// Plain backing fields: the setters raise no change notification.
    /// </summary>
    public string BellCup {
      get { return _bellCup; }
      set { _bellCup = value; }
    }

    public string Hub {
      get { return _hub; }
      set { _hub = value; }
    }

    public string SaNozzle {
      get { return _saNozzle; }
      set { _saNozzle = value; }
    }

    #region ControlText
    public string SystemNameText { get; set; }

    public string SerialNumberText { get; set; }

    public string BellCupText { get; set; }

    public string AirMotorText { get; set; }

    public string SaNozzleText { get; set; }
    #endregion
    #endregion
  }
}
