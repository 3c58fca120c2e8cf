/*
 * Builds a map from program index to program name out of the controller's file replica. UpdateList
 * clears the map and reloads it, using the programs/segments.ndx index file when it exists and
 * otherwise deriving entries from m*.mod file names; the constructor runs it once. With no
 * controller the map stays empty. After a ReplicaException it keeps whatever was loaded before the
 * failure.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.AddAColorEditor.Process
{
    internal class ProgramSegments
    {
        /// <summary>
        /// The value is the name from the index file, or the module file name without its
        /// extension.
        /// </summary>
        private Dictionary<int, string> _data = new Dictionary<int, string>();


        //Constructor
        public ProgramSegments(IMachine machine)
        {
            UpdateList(machine);
        }


        //Methods
        public void UpdateList(IMachine machine)
        {
            _data.Clear();
            // update from controller if connected
            if (machine.Controller != null)
            {
                // A ReplicaException ends the load quietly; entries already added stay in the map.
                try
                {
                    // The index file, when present, is the only source; module files are scanned
                    // only when it is missing.
                    if (machine.Controller.Replica.FileExists(@"programs/segments.ndx"))
                    {
                        IFile file = machine.Controller.Replica.GetFile(@"programs/segments.ndx");
                        if (file != null)
                        {
                            LoadFile(file);
                        }                        
                    }
                    else
                    {
                        IList<IFile> files = machine.Controller.Replica.GetFiles("programs/", "m*.mod", true);
                        if (files!= null)
                        {
                            FindPrograms(files);    
                        }                        
                    }
                }
                catch (ReplicaException)
                {
                }                
            }
        }

        private void LoadFile(IFile file)
        {
            // Each line is "index,name"; blank or unparsable lines are skipped, and a repeated
            // index keeps the first name.
            string[] lines = file.ReadToEnd().Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);
            foreach (string line in lines)
            {
                if (!string.IsNullOrWhiteSpace(line))
                {
                    try
                    {
                        var parts = line.Split(',');
                        var key = Int32.Parse(parts[0]);
                        _data.Add(key, parts[1]);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        private void FindPrograms(IList<IFile> files)
        {
            foreach (IFile file in files)
            {
                string fileName = Path.GetFileNameWithoutExtension(file.Name);
                int value;
                // The first character is dropped and the rest must parse as an int, e.g. "M12"
                // gives 12. A file name that repeats a number is skipped; the first one is kept.
                if (int.TryParse(fileName.Remove(0, 1), out value) && !_data.ContainsKey(value)) //removes the 'M'
                {
                    _data.Add(value, fileName);
                }
            }
        }
  
        /// <summary>
        /// Throws KeyNotFoundException for an unknown index.
        /// </summary>
        public string this[int programIndex] => _data[programIndex];

        public List<int> KeyList()
        {
            return _data.Keys.ToList();
        }

        public List<string> ValueList()
        {
            return _data.Values.ToList();
        }
    }
}
