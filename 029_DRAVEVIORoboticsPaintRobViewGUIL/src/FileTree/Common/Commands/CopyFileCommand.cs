using System;
using System.Windows.Input;

namespace DRAVEVIO.Robotics.Paint.RobView.GUILibrary.FileTree.Common.Commands
{
    /// <summary>
    /// Represents a command to copy an item from the file tree.
    /// </summary>
    public class CopyFileCommand : ICommand
    {
        /// <summary>
        /// The source item is fixed at construction; only the target varies per execution.
        /// </summary>
        private readonly TreeItemModelView _fileTreeItem;

        public CopyFileCommand(TreeItemModelView fileTreeItem)
        {
            _fileTreeItem = fileTreeItem;
        }

        /// <summary>
        /// Always executable, which is why CanExecuteChanged is never raised.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Executes the Copy method of the FileTransfer class.
        /// Copies a file or files from this file tree item to the file 
        /// tree item given by the target parameter.
        /// </summary>
        /// <param name="target">Target file tree item where the copied
        ///                      tree item needs to be saved</param>
        public void Execute(Object target)
        {
            // target must be a TreeItemModelView; null or any other type makes the as cast yield
            // null and the File access throws NullReferenceException.
            FileTransfer.Copy(this._fileTreeItem.File, (target as TreeItemModelView).File);
        }

        public event EventHandler CanExecuteChanged;
    }
}
