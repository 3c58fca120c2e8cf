/*
 * Loads a two-column table of integer pairs from the IPS replica file index\A1BTab.ndx and exposes
 * an indexer that translates an index to its paired value, or returns the index unchanged when no
 * row matches. The constructor runs LoadFile, which finds the file and subscribes to its change
 * event, and then CreateMappingList, which reads the file as CSV and rebuilds the list. A later
 * Changed notification on the file rebuilds the list from the same file. Errors at each step are
 * caught and logged, and a missing file leaves the list empty, so every lookup returns its input.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;
using DRAVEVIO.Robotics.Paint.IO.File;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS;

namespace DRAVEVIO.Robotics.Paint.RobView.Process.Paint
{
    public class BrushTableIndexMapping : IBrushTableIndexMapping
    {
        /// <summary>
        /// Stays null when the replica has no such file; LoadCSVFile then leaves _csv as it was,
        /// and CreateMappingList only logs a warning.
        /// </summary>
        private IFile _file = null;
        private IIPS _ips = null;
        private CSV _csv = null;
        /// <summary>
        /// Kept in CSV row order; the indexer scans it linearly and the first matching Index wins,
        /// so a later row with a duplicate Index is never returned.
        /// </summary>
        private List<IndexMap> _mapping = new List<IndexMap>();

        internal BrushTableIndexMapping(IIPS ips)
        {
            _ips = ips;
            LoadIndexMapping();
        }

        private struct IndexMap
        {
            public int Index;
            public int MapsTo;

            public IndexMap(int idx, int mapsTo)
            {
                Index = idx;
                MapsTo = mapsTo;
            }
        }

        /// <summary>
        /// Example: with rows "3,7" and "5,2", this[3] gives 7 and this[4] gives 4, because no row
        /// has Index 4.
        /// </summary>
        public int this[int index]
        {
            get
            {
                foreach (IndexMap im in _mapping)
                {
                    if (im.Index == index)
                    {
                        return im.MapsTo;
                    }
                }
                return index;
            }
        }

        private void LoadIndexMapping()
        {
            try
            {
                // LoadFile must run first because CreateMappingList reads _file through
                // LoadCSVFile.
                LoadFile();
                CreateMappingList();
            }
            catch (Exception ex)
            {
                Internal.LogException(ex);
            }
        }

        private void CreateMappingList()
        {
            LoadCSVFile();

            // The early return comes before Clear, so if a reload fails to read the CSV, the
            // previous mapping stays in use.
            if (_csv == null)
            {
                Internal.LogWarningMessage(_ips.Name, "Unable to create BrushTable Index Mappiing");
                return;
            }
            try
            {
                _mapping.Clear();

                for (int row = 0; row < _csv.RowCount; row++)
                {
                    try
                    {
                        // Column 0 is the source index and column 1 the target; a row that fails
                        // to convert is logged and skipped, and the remaining rows still load.
                        _mapping.Add(new IndexMap(Convert.ToInt32(_csv.Get(0, row)), Convert.ToInt32(_csv.Get(1, row))));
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


        /// <summary>
        /// Replaces _csv only when a file is present. After a failed Load, _csv is set to null
        /// rather than holding a partly filled CSV.
        /// </summary>
        private CSV LoadCSVFile()
        {
            Stream s = null;

            try
            {
                if (_file != null)
                {
                    _csv = new CSV();
                    s = _file.GetReadStream();
                    _csv.Load(s);
                }
            }
            catch (Exception ex)
            {
                _csv = null;
                Internal.LogException(ex);
            }
            finally
            {
                try
                {
                    if (s != null)
                    {
                        // Closing in finally releases the stream even when Load throws.
                        s.Close();
                    }
                }
                catch (Exception ex)
                {
                    Internal.LogException(ex);
                }
            }
            return _csv;
        }


        private void LoadFile()
        {
            try
            {
                if (_ips.Replica.FileExists("index\\A1BTab.ndx"))
                {
                    _file = _ips.Replica.GetFile("index\\A1BTab.ndx");

                    if (_file != null)
                    {
                        _file.FileChanged += new EventHandler<FileChangedEventArgs>(_file_FileChanged);
                    }
                    else
                    {
                        Internal.LogWarningMessage(_ips.Name, "Unable to find index\\A1BTab.ndx");
                    }
                }
                else
                {
                    Internal.LogWarningMessage(_ips.Name, "Unable to find index\\A1BTab.ndx");
                }
            }
            catch (Exception ex)
            {
                Internal.LogException(ex);
            }
        }

        private void _file_FileChanged(object sender, FileChangedEventArgs e)
        {
            try
            {
                // Only Changed rebuilds the list; other change types are ignored, and the same
                // _file object is read again.
                if (e.FileChangeType == FileChangedType.Changed)
                {
                    CreateMappingList();
                }
            }
            catch (Exception ex)
            {
                Internal.LogException(ex);
            }
        }
    }
}
