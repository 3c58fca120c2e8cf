using System;
using System.IO;
using DRAVEVIO.Robotics.RobotStudio;
using RobotStudio.API.Core;
using RobotStudio.API.Persistence;

namespace RobotStudio.API.Internal
{
    /// <summary>
    /// Data consisting of serialized data. 
    /// This is a container of binary data used by CAD and SmartComponents.
    /// </summary>
    /// 
    /// This class is persisted using PersistentStream attribute. A file named BlobStream.bin will
    /// be created in the project folder upon persistence.
    /// Example:
    ///    cad.Assets["CADData"] = new AssetData();
    /// The key of Assets is used as filename for persistence.
    /// The File "CADData.bin" will be created in the project folder upon persistence.
    [PersistentStream("BlobStream", ".bin", 0)]
    public class AssetData : IStreamedObject
    {
        /// <summary>
        /// Blob container persisted as its own stream; Load and Save write the raw bytes with no
        /// header.
        /// </summary>
        private bool _isDirty;
        private byte[] _data = new byte[0];

        /// <summary>
        /// Constructor.
        /// </summary>
        public AssetData()
        {
        }

        /// <summary>
        /// Loads stream from Project Item Memory
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="stream"></param>
        /// <param name="length"> Length of stream</param>
        /// <param name="progress">progress UI during load</param>
        /// <param name="progressStart">lower-end progress (0 to 100)</param>
        /// <param name="progressEnd">upper-end progress (0 to 100)</param>
        public void Load(PimDocument doc, Stream stream, long length, ProgressNotification progress, double progressStart, double progressEnd)
        {
            // Compatibility with RobotStudio older than 6.0.3
            if (doc.CompatibilityVersion < 2)
            {
                // Length of data, 4 bytes in little endian.
                byte[] len = new byte[4];
                stream.Read(len, 0, 4);
                length = len[0] | (len[1] << 8) | (len[2] << 16) | (len[3] << 24);
            }

            _data = new byte[length];
            if (length > 0)
            {
                int offset = 0;
                while (offset < length)
                {
                    int n = stream.Read(_data, offset, (int)length - offset); // Read data
                    if (n <= 0)
                        break;
                    offset += n;
                }
            }
            _isDirty = false;
        }

        /// <summary>
        /// Saves stream into file.
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="clearDirty"></param>
        public void Save(Stream stream, bool clearDirty)
        {
            // Empty or null data writes nothing.
            if (_data != null && _data.Length > 0)
            {
                stream.Write(_data, 0, _data.Length);       // Blob
            }

            if (clearDirty)
                _isDirty = false;
        }

        #region IStreamedObject

        public bool IsDirty
        {
            get { return _isDirty; }
        }

        public bool CanDelaySave
        {
            // Only objects with data can have their save delayed.
            get { return _data != null && _data.Length > 0; }
        }

        public bool DisposeIfUnused
        {
            get { return true; }
        }
        #endregion IStreamedObject

        /// <summary>
        /// Get or set the data
        /// </summary>
        public byte[] Data
        {
            get
            {
                return _data;
            }
            set
            {
                // Stores the caller's array, not a copy, so later changes to that array are saved
                // too.
                _data = value;
                _isDirty = true;
            }
        }

        /// <summary>
        /// Clone the Asset
        /// </summary>
        /// <returns></returns>
        internal AssetData Clone() 
        {
            AssetData data = new AssetData();
            data._data = new byte[_data.Length];
            _data.CopyTo(data._data, 0);
            // The clone is marked dirty so that it gets saved as a new asset.
            data._isDirty = true;
            return data;
        }
    }
}
