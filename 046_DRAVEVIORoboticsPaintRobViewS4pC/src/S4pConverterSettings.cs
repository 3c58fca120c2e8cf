/*
 * Holds the names used to place output: the target subfolder, the ';'-separated search patterns
 * and the brush table subfolder. Each has a default and can be changed.
 */
using System.IO;

namespace DRAVEVIO.Robotics.Paint.RobView.S4pConverter
{
    public class S4pConverterSettings
    {

        #region Members
            string m_convertToFolderName = "s4pConverted";
            string m_searchPattern = "*.mod;*.prg;*.sys";
            string m_brushDataFolderName = "BrushTables";
        #endregion Members

        #region Construction
        #endregion Construction
        #region Public members

        #region Properties
        public string BrushDataFolderName
        {
            get { return m_brushDataFolderName; }
            set { m_brushDataFolderName = value; }
        }

        public string SearchPattern
        {
            get { return m_searchPattern; }
            set { m_searchPattern = value; }
        }

        public string ConvertToFolderName
        {
            get { return m_convertToFolderName; }
            set { m_convertToFolderName = value; }
        }

        #endregion Properties
        #endregion Public members

        #region Private members

        /// <summary>
        /// The brush folder is nested inside the target folder in the file's own directory. For a
        /// file in src with the default names, that is src, then s4pConverted, then BrushTables.
        /// </summary>
        internal string GetBrushFolder(string fileName)
        {
            return Path.Combine(Path.Combine(Path.GetDirectoryName(fileName), ConvertToFolderName), BrushDataFolderName);
        }

        #endregion Private members

    }
}
