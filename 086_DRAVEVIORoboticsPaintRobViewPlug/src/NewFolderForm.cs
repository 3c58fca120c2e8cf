using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.GenericFileEditor
{
    /// <summary>
    /// Asks for the name of a new folder in folderPath; the name is checked as the rename dialog
    /// checks a file name, and GetFullPath gives the folder's path.
    /// </summary>
    public class NewFolderForm : RenameDialog
    {
        public NewFolderForm(IReplica replica, string folderPath) : base(replica, folderPath, "New folder")
        {
            Name = "NewFolderForm";
            Text = "New folder" + (folderPath != null ? string.Format(" (@ {0})", folderPath) : string.Empty);
        }
    }
}
