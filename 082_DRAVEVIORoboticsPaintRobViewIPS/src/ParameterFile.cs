using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DRAVEVIO.Robotics.Paint.IO.FileSystem;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;

namespace DRAVEVIO.Robotics.Paint.RobView.IPS
{
  /// <summary>
  /// One controller parameter file held in memory, reloaded when the file changes on disk unless
  /// the change came from Save.
  /// </summary>
  internal class ParameterFile : IParameterFile, IDisposable
  {
    #region OnParameterFileChanged

    public event ParameterFileChangeDelegate OnParameterFileChanged;

    #endregion

    private IPS m_IPS;
    private string m_Name;
    private IFile m_File;
    private bool m_SavedByMe;
    internal IFile File { get { return m_File; } }

    private List<IParameter> m_Parameters = new List<IParameter>();

    internal ParameterFile(IPS ips, IFile file)
    {
      m_IPS = ips;
      m_File = file;
      //strip the ending .par
      m_Name = m_File.Name;
      // A name "spray.par" becomes "spray"; other extensions are kept unchanged.
      if (m_Name.EndsWith(".par", StringComparison.Ordinal))
        m_Name = m_Name.Substring(0, m_Name.Length - 4);
      Load();
      m_File.FileChanged += m_File_FileChanged;
    }

    void m_File_FileChanged(object sender, FileChangedEventArgs e)
    {
      Logger.Operator.LogInformationMessage(m_IPS.Name, "Parameter file named '{0}' has been changed", Name);
      // Skips reloading after our own Save, since the in-memory list already matches; the flag
      // clears after one change event.
      if (!m_SavedByMe) Load();
      m_SavedByMe = false;
      if (OnParameterFileChanged != null)
        OnParameterFileChanged(m_IPS, this);
    }

    public string Name
    {
      get
      {
        return m_Name;
      }
    }

    public IList<IParameter> Parameters
    {
      get
      {
        if (m_Parameters == null) return null;
        return m_Parameters.AsReadOnly();
      }
    }

    /// <summary>
    /// Returns the token after the first case-insensitive match and sets foundAtIndex to that
    /// token's position, or returns null with index -1.
    /// </summary>
    private string FindNextToken(string[] tokens, out int foundAtIndex, params string[] searchFor)
    {
      foundAtIndex = -1;
      for (int i = 0; i < tokens.Length; i++)
      {
        if (searchFor.Select(x => x.ToLower()).Contains(tokens[i].ToLower()) && i + 1 < tokens.Length)
        {
          foundAtIndex = i + 1;
          // A keyword in the last position is not matched, since no token follows it.
          return tokens[foundAtIndex];
        }
      }
      return null;
    }

    internal void Load()
    {
      Stream s = null;
      StreamReader sr = null;
      try
      {
        s = m_File.GetReadStream();
        sr = new StreamReader(s);

        int i = 0;
        while (!sr.EndOfStream)
        {
          string line = sr.ReadLine();

          // Standard format of a line in the parameter file:
          // node X ips devicename wp,ws parametername parametervalue - for a bucket or rotator
          // ips devicename wp,ws parametername parametervalue - for a gun

          if (!String.IsNullOrEmpty(line) && !line.StartsWith("#"))
          {
            // Tokens are split on single spaces, so repeated spaces produce empty tokens that
            // shift positions.
            string[] tokens = line.Split(' ');
            
            if (tokens.Length >= 5)
            {
              int whereAreWe = -1;
              int macid = -1;
              // The node part is optional: gun lines have no macid and keep -1.
              string sMacid = FindNextToken(tokens, out whereAreWe, "node");
              if (sMacid != null)
                macid = Int32.Parse(sMacid);
              string deviceName = FindNextToken(tokens, out whereAreWe, "ips");
              string wpOrWs = FindNextToken(tokens, out whereAreWe, "wp", "ws", "cff");
              string keyword = wpOrWs != null ? tokens[whereAreWe - 1] : null;
              //next token!!!!
              string parameterValue = whereAreWe + 1 < tokens.Length ? tokens[whereAreWe + 1] : null;

              if (deviceName == null || wpOrWs == null)
              {
                Logger.Internal.LogWarningMessage(m_IPS.Name, "Parameter file parsing error: '{0}' in '{1}'. Check the file syntax.", line, Name);
              }
              // Reloading matches entries by position: the entry there keeps its place and takes the
              // new value when it is for the line's node, device, keyword and parameter, and is replaced
              // by the line's entry otherwise. Entries past the last line read are dropped below.
              if (m_Parameters.Count > i && m_Parameters[i].MacID == macid && m_Parameters[i].DeviceName == deviceName && ((ConfigParameter)m_Parameters[i]).Keyword == keyword && m_Parameters[i].Name == wpOrWs)
              {
                m_Parameters[i].Value = parameterValue;
              }
              else
              {
                if (m_Parameters.Count > i)
                  m_Parameters.RemoveAt(i);
                m_Parameters.Insert(i, new ConfigParameter(m_IPS, macid, deviceName, keyword, wpOrWs, parameterValue));
              }
              // Counts only the lines that give an entry, so a rejected line takes no position.
              i++;
            }
            else
            {
              Logger.Internal.LogWarningMessage(m_IPS.Name, "Unable to parse entry '{0}' in '{1}'. Check the file syntax.", line, Name);
            }
          }
          
        }
        if (m_Parameters.Count > i)
          m_Parameters.RemoveRange(i, m_Parameters.Count - i);
      }
      catch (Exception exc)
      {
        Logger.Internal.LogException(exc);
      }
      finally
      {
        if (sr != null)
        {
          sr.Close();
        }
      }
    }



    public bool Save()
    {
      Stream s = null;
      StreamWriter sw = null;
      try
      {
        //get the stream, clear it and set the position to 0
        s = m_File.GetWriteStream();
        sw = new StreamWriter(s);
        // Truncates before writing so a shorter file leaves no leftover tail of the old contents.
        s.SetLength(0);
        foreach (Parameter p in m_Parameters)
        {
          // Writes each line with the keyword it was loaded with.
          sw.WriteLine((p.MacID != -1 ? "node " + p.MacID + " " : "") + "ips " + p.DeviceName + " " + ((ConfigParameter)p).Keyword + " " + p.Name + " " + p.Value);
        }
        sw.Flush();
        sw.Close();
        // Set only after a complete write, so the change event this causes does not trigger a
        // reload.
        m_SavedByMe = true;
        return true;
      }
      catch (Exception exc)
      {
         Logger.Internal.LogException(exc);
      }
      return false;
    }

    public bool Activate()
    {
      // Leading slashes are removed so the controller receives a relative path in the call
      // command.
      string fullPath = m_File.Path.TrimStart(new char[] { '/', '\\' });
      string results = "";
      return m_IPS.SendCommand("call " + fullPath, out results);
    }

    public override string ToString()
    {
      return Name;
    }

    public void Dispose()
    {
      m_File.FileChanged -= m_File_FileChanged;
      return;
    }

  }
}
