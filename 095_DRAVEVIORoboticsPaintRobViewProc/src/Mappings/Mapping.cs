/*
 * Keeps an integer-to-text lookup table in step with a two-column CSV file. The constructor
 * subscribes to the file's change event and then loads the file. Load clears the dictionary and
 * refills it row by row through ReadCSV, and Save writes the current entries back to the file.
 * When the file reports a change, the table is reloaded and MappingChanged is raised. Save raises
 * the same event on a thread-pool task, so listeners may run on another thread. Load and Save each
 * build a fresh CSV in m_CSV and use it only during that call.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.IO;
using DRAVEVIO.Robotics.Paint.IO.File;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;

namespace DRAVEVIO.Robotics.Paint.RobView.Process.Paint.Mappings
{
  public class Mapping : Dictionary<int, string>, IMapping
  {
    public event MappingChangedDelegate MappingChanged;
    private CSV m_CSV;
    private IFile m_mappingFile;
    private string m_type;
    private string m_filePath;
    
    internal Mapping(string type, IFile mappingFile, string filePath)
    {
      m_filePath = filePath;
      m_type = type;
      m_mappingFile = mappingFile;
      // Subscribing before the first Load means that any later edit to the file reloads the table
      // through m_mappingFile_FileChanged.
      m_mappingFile.FileChanged += new EventHandler<FileChangedEventArgs>(m_mappingFile_FileChanged);

      Load();
    }

    void m_mappingFile_FileChanged(object sender, FileChangedEventArgs e)
    {
      Refresh();
      FireMappingChanged();
    }

    private void FireMappingChanged()
    {
      if (MappingChanged != null)
        MappingChanged(this);
    }

    public string Type
    {
      get { return m_type; }
    }
    
    /// <summary>
    /// A missing key reads as an empty string instead of throwing, and assigning to a missing key
    /// is silently ignored. This indexer therefore never adds entries; new keys only come from the
    /// file through Add in ReadCSV. Calls made through a Dictionary&lt;int, string&gt; reference
    /// use the base indexer instead.
    /// </summary>
    public string this[int index]
    {
      get {
        if (ContainsKey(index))
          return base[index];
        return "";
      }
      set {
        if (ContainsKey(index))
          base[index] = value;
      }
    }

    public string FilePath { get { return m_filePath; } }
    
    public void Refresh()
    {
      Load();
    }

    public void Load()
    {
      Stream stream = null;
      try
      {
        // The clear and refill run under a lock on the instance, so two Loads cannot interleave
        // and leave a mix of rows from two reads.
        lock (this)
        {
          Clear();
          if (m_mappingFile != null)
          {
            m_CSV = new CSV();
            stream = m_mappingFile.GetReadStream();
            m_CSV.Load(stream);
            ReadCSV();
          }
        }
      }
      catch (Exception ex)
      {
        Internal.LogException(ex);
      }
      finally
      {
        try
        {
          // The stream is closed even when parsing failed, and a failure while closing is logged
          // on its own and not rethrown.
          if (stream != null) stream.Close();
        }
        catch (Exception ex)
        {
          Internal.LogException(ex);
        }
      }
    }

    public void Save()
    {
      Stream stream = null;
      try
      {
        if (m_mappingFile != null)
        {
          m_CSV = new CSV();
          m_CSV.Clear();

          foreach (KeyValuePair<int, string> entry in this)
          {
            // Each entry becomes one row, with the key as decimal text in column 0 and the value
            // in column 1; the value returned by AddRow, less one, is used as the row to fill.
            int row = m_CSV.AddRow(2) - 1;
            m_CSV.Set(0, row, entry.Key.ToString());
            m_CSV.Set(1, row, entry.Value);
          }

          stream = m_mappingFile.GetWriteStream();
          m_CSV.Save(stream);
          Task.Run(() => FireMappingChanged());
        }
      }
      catch (Exception ex)
      {
        Internal.LogException(ex);
      }
      finally
      {
        try
        {
          if (stream != null) stream.Close();
        }
        catch (Exception ex)
        {
          Internal.LogException(ex);
        }
      }
    }

    private void ReadCSV()
    {
      try
      {
        for (int i = 0; i < m_CSV.RowCount; i++)
        {
          try
          {
            // A first column that doesn't convert to Int32 throws here; the inner catch logs it
            // and the loop goes on with the next row.
            int iIndex = Convert.ToInt32(m_CSV.Get(0, i));

            // The first occurrence wins: for rows "3,Red" then "3,Blue", key 3 keeps "Red" and a
            // warning is logged for the second row.
            if (ContainsKey(iIndex)) {
                Internal.LogWarningMessage("RobView", "Duplicate index in mapping file named {0}", m_mappingFile.Path);
                continue;
            }

            string sValue = m_CSV.Get(1, i);

            Add(iIndex, sValue);
          }
          catch (Exception ex)
          {
            Internal.LogException(ex);
          }
        }
      }
      catch (Exception ex)
      {
        Internal.LogException(ex);
      }
    }

    public override string ToString()
    {
      return this.Type;
    }
  }
}
