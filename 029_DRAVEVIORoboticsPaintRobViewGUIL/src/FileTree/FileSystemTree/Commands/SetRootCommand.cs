/*
 * Command that changes a file tree's root, either to a path string passed as its parameter or to a
 * folder the user picks in a browse dialog.
 */
using System;
using System.Windows.Forms;
using System.Windows.Input;

namespace DRAVEVIO.Robotics.Paint.RobView.GUILibrary.FileTree.FileSystemTree.Commands
{
  public class SetRootCommand : ICommand
  {
    private readonly FileTreeModelView _fileTree;
    

    public SetRootCommand( FileTreeModelView fileTree )
    {
      _fileTree = fileTree;
    }

    public bool CanExecute( object parameter )
    {
      return true;
    }

    public event EventHandler CanExecuteChanged;

    public void Execute( object value )
    {
      // A string parameter becomes the root directly; null or any other value opens the folder
      // dialog instead.
      if (value != null && value is string)
      {
        _fileTree.SetRoot( value as string );
        return;
      }

      FolderBrowserDialog dlg = new FolderBrowserDialog();
      
      // Any result other than OK leaves the current root unchanged.
      if ( dlg.ShowDialog() == DialogResult.OK )
      {
        _fileTree.SetRoot( dlg.SelectedPath );
      }      
    }
  }
}
