/*
 * Holds the list of materials read from the CSV file named by the Paint object's "material" alias
 * mapping. Each row gives one Material, with the number in column 0 and the alias in column 1, and
 * the list is sorted by number. Loading runs LoadFile, which finds the mapping, resolves its file
 * and subscribes to both, and then CreateMaterialList, which reads the CSV and builds the list.
 * When the file changes, or the mapping is reloaded or saved, the list is rebuilt outside the
 * lock. Its contents are then swapped under a lock on _materials, and CollectionChangedEvent is
 * raised.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Xml.Serialization;
using DRAVEVIO.Robotics.Paint.IO.File;
using DRAVEVIO.Robotics.Paint.RobView.Process.Paint.Mappings;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;

namespace DRAVEVIO.Robotics.Paint.RobView.Process.Paint
{
  public class Materials : IMaterials
  {
    private IFile _file;
    private List<Material> _materials;
    private Paint _paint;

    internal Materials(Paint paint)
    {
      _paint = paint;
      LoadMaterials();
    }

    /// <summary>
    /// Get material from materials list by index.
    /// </summary>
    /// <param name="materialIndex">Index-number of the material</param>
    /// <returns>IMaterial</returns>
    public IMaterial this[int materialIndex]
    {
      get
      {
        return GetByIndex(materialIndex);
      }
    }

    /// <summary>
    /// Check if material collection contains the material.
    /// </summary>
    /// <param name="material">Material to check.</param>
    /// <returns>True if the collection contains material. Else false.</returns>
    public bool Contains(IMaterial material)
    {
      // Membership is decided by material number only, so a material with the same Index but a
      // different alias counts as contained.
      return _materials.Any(x => x.Index == material.Index);
    }

    /// <summary>
    /// Number of materials in the list
    /// </summary>
    public int Count
    {
      get
      {
        return _materials.Count;
      }
    }

    /// <summary>
    /// Get the lowest unused material number.
    /// </summary>
    /// <returns>Lowest unused material number as int.</returns>
    public int GetNextIndex()
    {
      // Slot i-1 records whether number i is taken. With n materials there are n+1 slots, so at
      // least one number in 1..n+1 is free. For example, numbers 1, 2 and 4 give four slots; slots
      // 0, 1 and 3 are set, and the loop returns 3. Numbers of zero or below, or above the slot
      // count, are skipped because they cannot occupy any number in 1..n+1.
      bool[] bArray = new bool[_materials.Count + 1];
      foreach (Material material in _materials) {
        if (material.Index <= bArray.Length && material.Index > 0)
          bArray[material.Index - 1] = true;
      }

      for (int i = 1; i <= bArray.Length; i++) {
        if (bArray[i - 1] == false)
          return i;
      }
      return (bArray.Length + 1);
    }

    /// <summary>
    /// Get material by its index value.
    /// </summary>
    /// <param name="materialIndex">Material index value.</param>
    /// <returns>Returns IMaterial of the wanted material or null.</returns>
    public IMaterial GetByIndex(int materialIndex)
    {
      // This is a linear search over the enumerator's copy of the sorted list. The first match is
      // returned, and null is returned when no material has that number.
      foreach (IMaterial mat in this) {
        if (mat.Index == materialIndex) {
          return mat;
        }
      }
      return null;
    }

    private void LoadMaterials()
    {
      try
      {
        LoadFile();
        _materials = CreateMaterialList();
      }
      catch (Exception ex)
      {
        Internal.LogException(ex);
      }
    }

    private List<Material> CreateMaterialList()
    {
      // LoadCSVFile returns null when no file has been resolved, and CreateMaterialListFromCSV
      // turns that into an empty list.
      CSV csv = LoadCSVFile();
      return CreateMaterialListFromCSV(csv);
    }

    private CSV LoadCSVFile()
    {
      CSV csv = null;
      System.IO.Stream sr = null;

      try
      {
        if (_file != null)
        {
          csv = new CSV();
          sr = _file.GetReadStream();
          csv.Load(sr);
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
          if (sr != null) sr.Close();
        }
        catch (Exception ex)
        {
          Internal.LogException(ex);
        }
      }
      return csv;
    }

    private List<Material> CreateMaterialListFromCSV(CSV csv)
    {
      List<Material> materialList = new List<Material>();
      if (csv == null) return materialList;

      try
      {
        for (int i = 0; i < csv.RowCount; i++)
        {
          try
          {
            // A row whose first column doesn't convert to Int32 is logged and skipped. Duplicate
            // numbers are all kept here, unlike in Mapping.ReadCSV.
            materialList.Add(new Material(Convert.ToInt32(csv.Get(0, i)), csv.Get(1, i)));
          }
          catch (Exception ex)
          {
            Internal.LogException(ex);
          }
        }
        // The sort uses Material.CompareTo, so the list ends up in ascending Index order.
        materialList.Sort();
      }
      catch (Exception ex)
      {
        Internal.LogException(ex);
      }

      return materialList;
    }

    private void LoadFile()
    {
      try
      {
        // If the "material" entry isn't a Mapping, no file is resolved, no handlers are attached
        // and the list stays empty.
        Mapping matMapping = _paint.AliasMapping["material"] as Mapping;
        if (matMapping != null)
        {
          matMapping.MappingChanged += matMapping_MappingChanged;
          _file = _paint.GetFile(matMapping.FilePath);
          if (_file != null)
          {
            _file.FileChanged += new EventHandler<FileChangedEventArgs>(m_file_FileChanged);
          }
        }
      }
      catch (Exception ex)
      {
        Internal.LogException(ex);
      }
    }

    void matMapping_MappingChanged(IMapping sender)
    {
      // The handler is removed from the old file before _file is replaced, so only the currently
      // mapped file can trigger reloads. Removing with a new delegate instance works because
      // delegates compare equal by target and method.
      if (_file != null) _file.FileChanged -= new EventHandler<FileChangedEventArgs>(m_file_FileChanged);
      Mapping matMapping = sender as Mapping;
      _file = matMapping != null ? _paint.GetFile(matMapping.FilePath) : null;
      if (_file != null) _file.FileChanged += new EventHandler<FileChangedEventArgs>(m_file_FileChanged);
      List<Material> list = CreateMaterialList();
      lock (_materials)
      {
        _materials.Clear();
        this._materials.AddRange(list);
      }
      FireCollectionChangedEvent();
    }

    void m_file_FileChanged(object sender, FileChangedEventArgs e)
    {
      try
      {
        // Only Changed notifications rebuild the list; every other change type is ignored.
        if (e.FileChangeType == FileChangedType.Changed)
        {
          List<Material> list = CreateMaterialList();
          lock (_materials)
          {
            _materials.Clear();
            this._materials.AddRange(list);
          }
          FireCollectionChangedEvent();
        }
      }
      catch (Exception ex)
      {
        Internal.LogException(ex);
      }
    }

    public event DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint.IMaterialsCollectionChangedDelegate CollectionChangedEvent;
    private void FireCollectionChangedEvent()
    {
      if (CollectionChangedEvent != null)
        CollectionChangedEvent(this, new EventArgs());
    }

    public IEnumerator GetEnumerator()
    {
      // ToList copies the list, so a reload that clears and refills _materials doesn't disturb an
      // enumeration that is already running.
      return _materials.ToList().GetEnumerator();
    }
  }
}
