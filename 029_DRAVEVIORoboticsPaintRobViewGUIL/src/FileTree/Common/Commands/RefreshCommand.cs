using System;
using System.Windows.Input;

namespace DRAVEVIO.Robotics.Paint.RobView.GUILibrary.FileTree.Common.Commands
{
  /// <summary>
  /// A command that refreshes the whole tree.
  /// </summary>
  public class RefreshCommand : ICommand
  {
    private readonly TreeModelView _fileTree;

    /// <summary>
    /// Creates a refresh command
    /// </summary>
    /// <param name="fileTree">The treemodelview</param>
    public RefreshCommand( TreeModelView fileTree)
    {
      _fileTree = fileTree;
    }

    public bool CanExecute( object parameter )
    {
      // Always executable. CanExecuteChanged is never raised, so the command never disables
      // itself.
      return true;
    }

    public event EventHandler CanExecuteChanged;
    
    public void Execute( object value )
    {
      // What a refresh does depends entirely on the concrete tree's Refresh override.
      _fileTree.Refresh();
    }
  }
}
