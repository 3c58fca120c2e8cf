using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
#if WIN64
	using uint_ptr = System.UInt64;
	using int_ptr = System.Int64;
#else
using uint_ptr = System.UInt32;
using int_ptr = System.Int32;
#endif



namespace RobotStudio.API.Persistence
{
    internal class PimStorage : IDisposable
    {
        private static STGM PI_STG_READ_ROOTSTG = STGM.STG_TRANSACTED | STGM.STG_SHARE_DENY_NONE;
        private static STGM PI_STG_READ_SUBSTREAM = STGM.STG_SHARE_EXCLUSIVE;
        private static STGM PI_STG_READ_SUBSTG = STGM.STG_TRANSACTED | STGM.STG_SHARE_EXCLUSIVE;

        private IStorage _storage;
        private IStorage _autoSaveStorage;
        private string _fileName;

        private long _totalStreamSize;
        private long _pimStreamSize;

        public void Open(string fileName)
        {
            _fileName = fileName;

            var mode = PI_STG_READ_ROOTSTG;
            var guid = Marshal.GenerateGuidForType(typeof(IStorage));
            object obj;
            var hr = Ole32.StgOpenStorageEx(fileName, mode, STGFMT.STGFMT_DOCFILE, 0, IntPtr.Zero, IntPtr.Zero, ref guid, out obj);

            if (hr < 0)
            {
                switch ((uint)hr)
                {
                    case 0x80030002:
                        throw new FileNotFoundException();
                    case 0x80030003:
                        throw new DirectoryNotFoundException();
                    case 0x80030005:
                        throw new UnauthorizedAccessException();
                    case 0x80030109:
                    case 0x80030050:
                        throw new IOException();
                }
                Marshal.ThrowExceptionForHR(hr);
            }

            _storage = (IStorage)obj;

            IEnumSTATSTG enumStreams;
            _storage.EnumElements(0, IntPtr.Zero, 0, out enumStreams);

            STATSTG[] ss = new STATSTG[1];
            UInt32 fetched;

            while (enumStreams.Next(1, ss, out fetched) == 0)
            {
                var name = ss[0].pwcsName;
                int num = 0;
                if (int.TryParse(ss[0].pwcsName, out num))
                {
                    // a numbered stream
                    long size = ss[0].cbSize;
                    _totalStreamSize += size;
                }
                else
                {
                    if (name == "PIM.xml")
                    {
                        _pimStreamSize = ss[0].cbSize;
                        _totalStreamSize += _pimStreamSize;
                    }
                    else if (name == "PimAutoSave")
                    {
                        mode = PI_STG_READ_SUBSTG;
                        _storage.OpenStorage("PimAutoSave", null, mode, IntPtr.Zero, 0, out _autoSaveStorage);
                    }
                }
            }

            Marshal.FinalReleaseComObject(enumStreams);
        }

        public PimStream OpenSubStream(string streamName)
        {
            IComStream pointer;
            _storage.OpenStream(streamName, IntPtr.Zero, PI_STG_READ_SUBSTREAM, 0, out pointer);
            return new PimStream(pointer);
        }

        public IStorage RootStorage
        {
            get
            {
                return _storage;
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            if (_storage != null)
            {
                Marshal.FinalReleaseComObject(_storage);

            }
            if (_autoSaveStorage != null)
            {
                Marshal.FinalReleaseComObject(_autoSaveStorage);
            }

            _storage = null;
            _autoSaveStorage = null;
            _fileName = null;
        }
        #endregion
    }
}
