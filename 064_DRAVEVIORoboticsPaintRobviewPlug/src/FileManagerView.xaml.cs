/*
 * Code-behind for a control holding a local file system tree and a machine tree, letting the user
 * copy files between them by drag and drop. Both trees feed the same press, move, drag-over, drop
 * and expand handlers: a left press records the file in _draggedFile, a move past the system drag
 * distance starts the drag, and the drop target resolves to a folder, asks for confirmation and
 * runs the item's copy command. Only the file system tree gets a context menu, error messages and
 * root-change notifications, which go to the parent plugin for saving.
 */
using DRAVEVIO.Robotics.Paint.RobView.GUILibrary;
using DRAVEVIO.Robotics.Paint.RobView.GUILibrary.FileTree.Common;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MessageBox = DRAVEVIO.Robotics.Paint.RobView.GUILibrary.MessageBox;

namespace DRAVEVIO.Robotics.Paint.Robview.Plugin.FileManager
{
  public partial class FileManagerView : UserControl
  {
    /// <summary>
    /// Press point relative to the root element (GetPosition(null)), used to measure drag distance.
    /// </summary>
    private Point _dragStartPosition;
    /// <summary>
    /// Source of the current drag, set on left press; null when the pressed item is not a file,
    /// which blocks drag start and makes every drop do nothing.
    /// </summary>
    private TreeItemModelView _draggedFile;

    public FileManagerView()
    {
      InitializeComponent();

      // Only the file system tree reports root changes, messages and right clicks; machineTree
      // shares just the drag, drop and expand handlers.
      fileSystemTree.RootChanged += new EventHandler<RootChangeEventArgs>(fileSystemTree_RootChanged);
      fileSystemTree.EnabledChanged += new EventHandler<EnabledChangeEventArgs>(fileSystemTree_EnabledChanged);
      fileSystemTree.OnNewMessage += new EventHandler<NewMessageEventArgs>(fileSystemTree_OnNewMessage);
      fileSystemTree.TreeItem_LeftMouseButtonDown += TreeItem_LeftMouseButtonDown;
      fileSystemTree.TreeItem_RightMouseButtonDown += TreeItem_RightMouseButtonDown;
      fileSystemTree.TreeItem_MouseMove += TreeItem_MouseMove;
      fileSystemTree.TreeItem_DragOver += TreeItem_DragOver;
      fileSystemTree.TreeItem_Drop += TreeItem_Drop;
      fileSystemTree.TreeItem_Expanded += TreeItem_Expanded;

      machineTree.TreeItem_LeftMouseButtonDown += TreeItem_LeftMouseButtonDown;
      machineTree.TreeItem_MouseMove += TreeItem_MouseMove;
      machineTree.TreeItem_DragOver += TreeItem_DragOver;
      machineTree.TreeItem_Drop += TreeItem_Drop;
      machineTree.TreeItem_Expanded += TreeItem_Expanded;
    }

    public FileManager ParentPlugin { get; set; }

    private void fileSystemTree_RootChanged(object sender, RootChangeEventArgs e)
    {
      if (ParentPlugin != null)
      {
        // A root that is not a string is saved as null.
        ParentPlugin.SaveRootPathToSettings(e.Root as string);
      }
    }

    private void fileSystemTree_EnabledChanged(object sender, EnabledChangeEventArgs e)
    {
    }

    private void fileSystemTree_OnNewMessage(object sender, NewMessageEventArgs e)
    {
      ShowMessageBox(e.Title, e.Message);
    }

    /// <summary>
    /// When raised off the UI thread, the call is re-posted to the dispatcher and the popup is
    /// shown there.
    /// </summary>
    private void ShowMessageBox(string title, string message)
    {
      if (!Dispatcher.CheckAccess())
      {
        mainGrid.Dispatcher.BeginInvoke(new Action(() => ShowMessageBox(title, message)));
        return;
      }

      MessageBoxPopup.Show(title, message, MessageBox.Button.OK, MessageBox.Image.Error);
    }

    /// <summary>
    /// The machine becomes the remote tree's root through its SetRootCommand.
    /// </summary>
    internal void SetMachine(DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure.IMachine machine)
    {
      machineTree.SetRootCommand.Execute(machine);
    }

    internal void SetRootPath(string path)
    {
      fileSystemTree.SetRootCommand.Execute(path);
    }

    internal void RefreshFileSystemTree()
    {
      fileSystemTree.RefreshCommand.Execute(null);
    }

    internal void RefreshMachineTree()
    {
      machineTree.RefreshCommand.Execute(null);
    }

    /// <summary>
    /// Reuses the shared context menu from resources; its first item is the set-root entry, enabled
    /// only for directories when the user has full access, and its Tag carries the clicked item for
    /// contextMenuItemSetRoot_Click. Handled stops the event bubbling to ancestor tree items.
    /// </summary>
    private void TreeItem_RightMouseButtonDown(object sender, MouseButtonEventArgs e)
    {
      var treeViewItem = sender as TreeViewItem;

      if (treeViewItem != null)
      {
        var contextMenu = this.Resources["contextMenu"] as ContextMenu;
        if (contextMenu != null)
        {
          var treeItemModelView = treeViewItem.Header as TreeItemModelView;
          if (treeItemModelView != null)
          {
            MenuItem mnuItemSetRoot = contextMenu.Items[0] as MenuItem;
            mnuItemSetRoot.IsEnabled = ParentPlugin.SetRootAccess() && treeItemModelView.IsDirectory;

            mnuItemSetRoot.Tag = treeItemModelView;
            treeViewItem.ContextMenu = contextMenu;
          }
        }
      }

      e.Handled = true;
    }

    private void TreeItem_LeftMouseButtonDown(object sender, MouseButtonEventArgs e)
    {
      // Only files can be dragged; any other element type clears the source so no drag starts.
      _draggedFile = sender as TreeItemModelView;
      if (_draggedFile.Element != ElementType.File)
      {
        _draggedFile = null;
      }
      _dragStartPosition = e.GetPosition(null);
    }

    private void TreeItem_MouseMove(object sender, MouseEventArgs e)
    {
      Point mousePos = e.GetPosition(null);
      Vector mouseMovement = _dragStartPosition - mousePos;

      // A drag starts only while the left button is still held and the pointer has moved far
      // enough from the press point.
      if ((_draggedFile != null) && (_draggedFile.Element == ElementType.File) && (e.LeftButton == MouseButtonState.Pressed) && MouseMovementExceedsThreshold(mouseMovement))
      {
        var treeViewItem = sender as TreeViewItem;

        if (treeViewItem != null)
        {
          // The payload object carries nothing; the drop handler reads the source from
          // _draggedFile.
          object dragData = new object();
          DragDrop.DoDragDrop(treeViewItem, dragData, DragDropEffects.Copy);
        }
      }
    }

    private void TreeItem_DragOver(object sender, DragEventArgs e)
    {
      var treeItemModelView = sender as TreeItemModelView;

      if (treeItemModelView != null)
      {
        // Refuses the drop with no source, over the source itself, over a file in the source's
        // folder, over the source's own folder, or over a machine node. Example: dragging a.txt
        // from folder X over sibling b.txt or over X shows no-drop; over folder Y the default
        // effect stays.
        if ((_draggedFile == null) || (treeItemModelView == _draggedFile) || 
          ((!treeItemModelView.IsDirectory) && (treeItemModelView.Parent == _draggedFile.Parent)) ||
          (((treeItemModelView.IsDirectory) && (treeItemModelView == _draggedFile.Parent)) || (treeItemModelView.Element == ElementType.Machine))
          )
        {
          e.Effects = DragDropEffects.None;
        }
      }

      e.Handled = true;
    }

    private void TreeItem_Drop(object sender, DragEventArgs e)
    {
      // Reports no effect back to DoDragDrop; the copy is carried out here instead.
      e.Effects = DragDropEffects.None;
      e.Handled = true;

      var treeItemModelView = sender as TreeItemModelView;

      if (treeItemModelView != null)
      {
        TreeItemModelView newParent;

        // Dropping on a file targets its containing folder, so dropping onto c.txt in folder Y
        // copies into Y.
        if (treeItemModelView.IsDirectory)
        {
          newParent = treeItemModelView;
        }
        else
        {
          newParent = treeItemModelView.Parent;
        }

        // Skips drops back into the source's own folder, which would copy a file onto itself.
        if ((_draggedFile != null) && (newParent != null) && (_draggedFile != treeItemModelView) && (_draggedFile.Parent != newParent))
        {
          // A name clash asks whether to overwrite, otherwise a plain copy confirmation is shown;
          // either way the copy runs only on Yes.
          if (newParent.File.HasChild(_draggedFile.Name))
          {
            MessageBox.Result result = MessageBoxPopup.Show(
              "File already exists",
              string.Format("File '{0}' already exists in path '{1}'.\r\nDo you want to overwrite this file?", _draggedFile.Name, newParent.DisplayPath),
              MessageBox.Button.YesNo,
              MessageBox.Image.Question);

            CheckResultPerformCopy(newParent, result);
          }
          else
          {
            MessageBox.Result result = MessageBoxPopup.Show(
              "Copy file?",
              string.Format("Copy file '{0}' to '{1}'?", _draggedFile.Name, newParent.DisplayPath),
              MessageBox.Button.YesNo,
              MessageBox.Image.Ok);

            CheckResultPerformCopy(newParent, result);
          }
        }
      }
    }

    private void CheckResultPerformCopy(TreeItemModelView newParent, MessageBox.Result result)
    {
      if (result == MessageBox.Result.Yes)
      {
        PerformCopy(newParent);
      }
    }

    /// <summary>
    /// Children load lazily on first expansion; ChildrenLoaded prevents reloading on later
    /// expansions.
    /// </summary>
    private void TreeItem_Expanded(object sender, RoutedEventArgs e)
    {
      var treeItemModelView = sender as TreeItemModelView;

      if (treeItemModelView != null)
      {
        if (!treeItemModelView.ChildrenLoaded)
        {
          treeItemModelView.GetChildren();
        }
      }
    }

    /// <summary>
    /// Reloads the target's children after the copy so the new file appears in the tree.
    /// </summary>
    private void PerformCopy(TreeItemModelView newParent)
    {
      _draggedFile.CopyCommand.Execute(newParent);
      newParent.GetChildren();
    }

    /// <summary>
    /// Either axis alone can start the drag. Example: with a 4-pixel threshold, a move of (5, 0)
    /// starts a drag while (3, 3) does not.
    /// </summary>
    private bool MouseMovementExceedsThreshold(Vector mouseMovement)
    {
      return Math.Abs(mouseMovement.X) > SystemParameters.MinimumHorizontalDragDistance ||
      Math.Abs(mouseMovement.Y) > SystemParameters.MinimumVerticalDragDistance;
    }

    /// <summary>
    /// Setting the root on a file uses its parent folder, and a file without a parent is ignored;
    /// the wait cursor is cleared in finally even if the root change throws.
    /// </summary>
    private void contextMenuItemSetRoot_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        Mouse.OverrideCursor = Cursors.Wait;

        MenuItem item = sender as MenuItem;
        if (item != null)
        {
          TreeItemModelView treeItemModelView = item.Tag as TreeItemModelView;
          if (treeItemModelView != null)
          {
            if (treeItemModelView.IsDirectory)
            {
              SetRootPath(treeItemModelView.Path);
            }
            else if (treeItemModelView.Parent != null)
            {
              SetRootPath(treeItemModelView.Parent.Path);
            }
          }
        }
      }
      finally
      {
        Mouse.OverrideCursor = null;
      }
    }
  }
}
