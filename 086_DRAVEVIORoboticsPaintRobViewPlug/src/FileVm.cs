/*
 * Wraps a replicator IFile so a list can hold it; ToString returns the file's Name for display,
 * and File returns the wrapped instance.
 */
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.GenericFileEditor
{
    class FileVm
    {
        private IFile _file;

        public FileVm(IFile file)
        {
            this._file = file;
        }

        public IFile File
        {
            get { return this._file; }
        }

        public override string ToString()
        {
            return this._file.Name;
        }
    }
}
