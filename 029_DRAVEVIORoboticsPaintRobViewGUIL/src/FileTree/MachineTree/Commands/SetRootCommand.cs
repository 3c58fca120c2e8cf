/*
 * Implements a WPF command that hands its command parameter to the machine tree model view's
 * SetRoot, so a bound control can change the tree's root.
 */
using System;
using System.Windows.Input;

namespace DRAVEVIO.Robotics.Paint.RobView.GUILibrary.FileTree.MachineTree.Commands
{
    public class SetRootCommand : ICommand
    {
        private readonly MachineTreeModelView _fileTree;
        
        public SetRootCommand(MachineTreeModelView fileTree)
        {
            _fileTree = fileTree;
        }

        public bool CanExecute(object parameter)
        {
            // Always true, so controls bound to this command are never disabled by it.
            return true;
        }

        public void Execute(object value)
        {
            _fileTree.SetRoot(value);
        }

        public event EventHandler CanExecuteChanged;
    
    }
}
