/*
 * Keeps copies of stream contents in a per-controller folder under the system temp path, mapping
 * each caller key to a randomly named file there. Add copies the data in and records the key only
 * once the copy has finished. GetToTemp hands out a fresh copy, so callers never touch the cached
 * original. Invalidate empties the map and deletes the folder's files, and losing the controller
 * connection triggers it. The map is the only shared state and is guarded by locking on itself.
 */
using System;
using System.Collections.Generic;
using System.IO;

using DRAVEVIO.Robotics.Controllers;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
    internal class FileCacheInternal : ControllerBoundObject
    {
        /// <summary>
        /// Chunk size in bytes that CopyStream uses for every copy into and out of the cache.
        /// </summary>
        const int DefaultFileBufferSize = 512;

//> Construction

        public FileCacheInternal(ControllerInternal ctrl) : base(ctrl)
        {
            string baseDir = Path.Combine(Path.GetTempPath(), "PCSDK");
            // The folder name is the controller's SystemId as 32 hex digits with no hyphens, so
            // each controller gets its own folder beneath PCSDK.
            _root = Path.Combine(baseDir, GuidToString(ctrl.Info.SystemId));
            // Files left from an earlier run are removed and any error is ignored. If deletion
            // fails, CreateDirectory leaves the existing folder in place and old files stay until
            // Invalidate.
            if(Directory.Exists(_root))
            {
                try
                {
                    Directory.Delete(_root, true);
                }
                catch
                {
                }
            }
            Directory.CreateDirectory(_root);
        }

//> Public Members

        public void Add(string key, FileInfo file)
        {
            using(FileStream strm = file.OpenRead())
            {
                Add(key, strm);
            }
        }

        public void Add(string key, Stream stream)
        {
            // Each entry gets a new GUID file name, so two adds never write the same file, even
            // for the same key.
            using (FileStream strm = File.OpenWrite(Path.Combine(_root, GuidToString(Guid.NewGuid()))))
            {
                CopyStream(stream, strm);
                // The key is recorded only after the whole copy succeeds. A key already present
                // makes Dictionary.Add throw ArgumentException, and the written file then stays on
                // disk with no entry until Invalidate deletes it.
                lock (_map)
                {
                    _map.Add(key, strm.Name);
                }
            }
        }

        public FileInfo GetToTemp(string key)
        {
            String src = null;
            // Only the lookup runs under the lock; the copy runs outside it, so a slow copy does
            // not block other adds. An unknown key returns null.
            lock (_map)
            {
                if (_map.ContainsKey(key))
                {
                    src = _map[key];
                }
            }
            return src == null ? null : CopyToTemp(src);
        }

        public void Invalidate()
        {
            lock (_map)
            {
                _map.Clear();
                // A failed folder listing is swallowed. A single failed delete is traced and the
                // loop moves on to the next file.
                try
                {
                    foreach (String s in Directory.GetFiles(_root))
                    {
                        TryDeleteFile(s);
                    }
                }
                catch
                {
                }
            }
        }

//< Public Members

//> Overrides

        public override void HandleConnectionChanged(bool connected)
        {
            base.HandleConnectionChanged(connected);
            if (!connected)
            {
                Invalidate();
            }
        }

//< Overrides

//> Helpers

        static bool TryDeleteFile(String path)
        {
            bool deleted = false;
            try
            {
                File.Delete(path);
                deleted = true;
            }
            catch (Exception ex)
            {
                CapiDebug.TraceException(ex, "[FileCache.TryDelete()]");
            }
            return deleted;
        }

        static FileInfo CopyToTemp(String path)
        {
            using (FileStream src = File.OpenRead(path))
            {
                using (FileStream dst = File.OpenWrite(TempFileNameHelper.GetTempFileName()))
                {
                    CopyStream(src, dst);
                    return new FileInfo(dst.Name);
                }
            }
        }

        static string GuidToString(Guid id)
        {
            return id.ToString("N");
        }

        static void CopyStream(Stream source, Stream destination)
        {
            Byte[] data = new Byte[DefaultFileBufferSize];
            // Read may return fewer bytes than asked, so only nRead bytes are written. A return of
            // 0 ends the copy, which starts at the source's current position.
            int nRead = source.Read(data, 0, data.Length);
            while (nRead > 0)
            {
                destination.Write(data, 0, nRead);
                nRead = source.Read(data, 0, data.Length);
            }
            destination.Flush();
        }

//< Helpers

        string _root;

        /// <summary>
        /// Maps each key to the full path of its cache file; lock this dictionary before touching
        /// it.
        /// </summary>
        Dictionary<string, string> _map = new Dictionary<string, string>();
    }
}
