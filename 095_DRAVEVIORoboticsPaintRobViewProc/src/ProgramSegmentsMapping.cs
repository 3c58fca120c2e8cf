/*
 * Keeps an in-memory list of entries that pair a program index with its segments text, loaded at
 * construction from a comma-separated file in the controller replica and written back only by
 * Save. When that file exists at load time, its change event triggers a full re-read followed by
 * MappingChanged. Reading clears the list, parses each line as an integer, a comma and the rest of
 * the line, and keeps the first entry for a repeated index. Read and save errors are logged, not
 * thrown.
 */
using System;
using System.Collections.Generic;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using System.IO;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;

namespace DRAVEVIO.Robotics.Paint.RobView.Process.Paint
{
    public class ProgramSegmentsMapping : IProgramSegmentsMapping
    {
        /// <summary>
        /// Used both to look up the file at load and to create it on the first Save.
        /// </summary>
        const string SEGMENTS_PATH = "programs\\segments.ndx";
        public event EventHandler MappingChanged;
        /// <summary>
        /// Kept in file order; Get returns the first match, so order decides which entry wins for a
        /// repeated index.
        /// </summary>
        private List<IProgramSegments> programSegments
                    = new List<IProgramSegments>();

        private IMachine m_machine;
        /// <summary>
        /// Null when the replica or file was missing at construction; Save then creates it.
        /// </summary>
        private IFile m_segmentsMappingFile;

        internal ProgramSegmentsMapping(IMachine machine)
        {
            m_machine = machine;
            Load();
        }

        private void Load()
        {

            if (CheckReplicaExist())
            {
                m_segmentsMappingFile = m_machine.Controller.Replica.GetFile(SEGMENTS_PATH);
                if (m_segmentsMappingFile != null)
                {
                    m_segmentsMappingFile.FileChanged +=
                        new EventHandler<FileChangedEventArgs>(m_segmentsMappingFile_FileChanged);
                    ReadFile();
                }
            }
        }

        private void ReadFile()
        {
            StreamReader stream = null;
            try
            {
                // If opening or reading throws, ReadCSV is not reached and the previous list is
                // kept.
                stream = new StreamReader(m_segmentsMappingFile.GetReadStream());
                ReadCSV(stream.ReadToEnd());
            }
            catch (Exception ex)
            {
                Internal.LogException(ex);
            }
            finally
            {
                // Closing is guarded on its own so a failed close is logged without throwing.
                try
                {
                    if (stream != null)
                        stream.Close();
                }
                catch (Exception ex)
                {
                    Internal.LogException(ex);
                }
            }
        }

        /// <summary>
        /// Re-reads before raising MappingChanged, so listeners see the new entries.
        /// </summary>
        void m_segmentsMappingFile_FileChanged(object sender, FileChangedEventArgs e)
        {
            ReadFile();
            if (MappingChanged != null)
            {
                MappingChanged(this, new EventArgs());
            }

        }

        private void ReadCSV(string csvString)
        {
            try
            {
                string[] lines =  csvString.Split('\n');
                if (lines.Length == 0)
                {
                    return;
                }

                // A reload replaces every entry rather than merging with the earlier list.
                programSegments.Clear();
                for (int i = 0; i < lines.Length; i++)
                {
                    // Skips blank lines, including the empty piece after a trailing newline.
                    if(lines[i].Length == 0 || lines[i].Trim().Length == 0 )
                        continue;
                    try
                    {
                        // Example: "12,xyz\r" has its comma at 2, giving index 12 and value "xyz"
                        // once the carriage return of a \r\n line end is trimmed. A line with no
                        // comma or a non-numeric index throws, is logged by the inner catch and
                        // skipped, while later lines still load.
                        int programIndex = Convert.ToInt32(lines[i].Substring(0, lines[i].IndexOf(',')));
                        string value = lines[i].Substring(lines[i].IndexOf(',') + 1).TrimEnd('\r');

                        // A repeated index keeps the entry read first; the later line is dropped
                        // and warnings go to both logs.
                        if (Exist(programIndex))
                        {
                            //Mapping already existing
                            Operator.LogWarningMessage("Segments mapping", "A index file had incorect format, see internal log for more info");
                            Internal.LogWarningMessage("ProgramSegmentsMapping",
                                      "There was multiple entries on the same index, only first will be used. Found in file: " + m_segmentsMappingFile.Name);

                        }
                        else
                        {
                            programSegments.Add(new ProgramSegments(programIndex, value));
                        }

                    }
                    catch (Exception e)
                    {
                        Internal.LogException(e);
                    }
                }
            }
            catch (Exception e)
            {
                Internal.LogException(e);
            }
        }
        private bool CheckReplicaExist()
        {
            return m_machine != null && m_machine.Controller != null && m_machine.Controller.Replica != null;
        }
        #region IProgramSegmentsMapping Members
        /// <summary>
        /// Only the in-memory list is emptied; the file changes on the next Save.
        /// </summary>
        public void Clear()
        {
            programSegments.Clear();
        }
        public void Save()
        {
            StreamWriter machineSegmentsMapping = null;
            try
            {
                // Creates the file object on first save when none existed at load time.
                if (m_segmentsMappingFile == null)
                {

                    m_segmentsMappingFile = m_machine.Controller.Replica.CreateFileObject(SEGMENTS_PATH);
                }
                if (m_segmentsMappingFile != null)
                {
                    machineSegmentsMapping = new StreamWriter(m_segmentsMappingFile.GetWriteStream());
                    // One "index,segments" line per entry in list order, the format ReadCSV parses
                    // back.
                    foreach (ProgramSegments programSegment in programSegments)
                    {
                        machineSegmentsMapping.Write(programSegment.Index);
                        machineSegmentsMapping.Write(",");
                        machineSegmentsMapping.WriteLine(programSegment.Segments);
                    }
                    machineSegmentsMapping.Flush();

                }
                else
                {
                    Operator.LogWarningMessage("RobView", "Unable to save program segments mapping file ({0})", SEGMENTS_PATH);
                }
            }
            catch (Exception e)
            {
                Internal.LogException(e);
            }
            finally
            {
                try
                {
                    if (machineSegmentsMapping != null)
                        machineSegmentsMapping.Close();
                }
                catch (Exception e)
                {
                    Internal.LogException(e);
                }
            }

        }


        /// <summary>
        /// No check for an existing index is made; if one exists, Get and the indexer keep
        /// returning the earlier entry.
        /// </summary>
        public IProgramSegments New(int programIndex)
        {
            ProgramSegments pg = new ProgramSegments(programIndex, "");
            programSegments.Add(pg);

            return pg;
        }
        public bool Exist(int programIndex)
        {
            return Get(programIndex) != null;
        }
        /// <summary>
        /// Linear search for the first entry with the index; null when none matches.
        /// </summary>
        public ProgramSegments Get(int programIndex)
        {
            foreach (ProgramSegments pg in programSegments)
            {
                if (pg.Index == programIndex)
                {
                    return pg;
                }
            }
            return null;
        }
        public IProgramSegments this[int programIndex]
        {
            get
            {
                if (Exist(programIndex))
                {
                    return Get(programIndex);
                }
                else
                {
                    return null;
                }
            }
        }
        public int Count
        {
            get { return programSegments.Count; }
        }


        #endregion

        #region IEnumerable<IProgramSegments> Members

        /// <summary>
        /// Enumerates the live list, so a reload or New during enumeration makes the enumerator
        /// throw.
        /// </summary>
        public IEnumerator<IProgramSegments> GetEnumerator()
        {
            return this.programSegments.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.programSegments.GetEnumerator();
        }

        #endregion
    }
}
