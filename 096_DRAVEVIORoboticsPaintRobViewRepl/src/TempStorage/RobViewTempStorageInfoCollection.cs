/*
 * Persists a list of temp-storage infos as XML at a fixed path and reads it back. Load returns an
 * empty collection when the file does not exist, and GetByMachineName returns the entries of one
 * machine that still need notification.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;

namespace DRAVEVIO.Robotics.Paint.RobView.Replica.TempStorage
{
    public class RobViewTempStorageInfoCollection : List<RobViewTempStorageInfo>
    {
        internal List<RobViewTempStorageInfo> GetByMachineName(string machineName)
        {
            List<RobViewTempStorageInfo> result = new List<RobViewTempStorageInfo>();

            foreach (RobViewTempStorageInfo info in this)
            {
                // Machine names are compared exactly and case-sensitively; entries with
                // NeedToNotify false are left out.
                if (info.MachineName == machineName && info.NeedToNotify)
                {
                    result.Add(info);
                }
            }

            return result;
        }

        internal void Save()
        {
            // Locking the collection keeps concurrent Save calls on one instance from writing the
            // file at the same time; Load takes no lock.
            lock (this)
            {
                XmlSerializer XmlSerializer = new XmlSerializer(typeof(RobViewTempStorageInfoCollection));
                FileStream fileout = null;
                try
                {
                    // File.Create replaces any existing file, so each save writes the whole
                    // collection.
                    fileout = System.IO.File.Create(GetFilePath());
                    XmlSerializer.Serialize(fileout, this);
                }
                finally
                {
                    if (fileout != null)
                    {
                        // Closing in finally releases the file even if serialization throws,
                        // though the file may then be only partly written.
                        fileout.Close();
                    }
                }
            }
        }

        internal static RobViewTempStorageInfoCollection Load()
        {
            RobViewTempStorageInfoCollection result = new RobViewTempStorageInfoCollection();
            XmlSerializer XmlSerializer = new XmlSerializer(typeof(RobViewTempStorageInfoCollection));
            FileStream fileout = null;
            try
            {
                // A missing file gives an empty collection rather than an error.
                if (System.IO.File.Exists(GetFilePath()))
                {
                    fileout = System.IO.File.Open(GetFilePath(), FileMode.Open);
                    result = XmlSerializer.Deserialize(fileout) as RobViewTempStorageInfoCollection;
                }
            }
            finally
            {
                if (fileout != null)
                {
                    fileout.Close();
                }
            }

            return result;
        }

        private static string GetFilePath()
        {
            // Save and Load both use this fixed path.
            return @"C:\tmp\robviewtempStorage.xml";
        }
    }
}
