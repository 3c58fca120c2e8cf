/*
 * Wraps an IFile for display: ToString casts the file to IFileServiceInfo and returns its Name,
 * which a cast failure turns into InvalidCastException.
 */
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.BrushEditor
{
    internal class FileVm
    {
        private IFile _file;

        public FileVm(IFile file)
        {
            _file = file;
        }

        public IFile File { get { return _file; } }

        public override string ToString()
        {
            return ((IFileServiceInfo)_file).Name;
        }
    }
}
