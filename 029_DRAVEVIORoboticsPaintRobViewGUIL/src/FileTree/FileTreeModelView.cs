/*
 * Shows a file-system tree whose items are rebuilt on a thread-pool thread whenever the root is
 * set or refreshed. SetRoot stores the path and queues the rebuild, and Refresh queues it again
 * with the stored path. Each rebuild disables the view, saves the tree state, builds new top-level
 * items, assigns them to Root, then restores the state and enables the view. An empty path lists
 * the logical drives, and a null path gives an empty tree.
 */
using DRAVEVIO.Robotics.Paint.RobView.GUILibrary.FileTree.Common;
using DRAVEVIO.Robotics.Paint.RobView.GUILibrary.FileTree.FileSystemTree.Commands;
using System.Collections.ObjectModel;

namespace DRAVEVIO.Robotics.Paint.RobView.GUILibrary.FileTree
{
    public class FileTreeModelView : TreeModelView
    {
        #region Member Variables
        private string _rootPath;

        private SetRootCommand _setRootCommand;

        #endregion

        #region Constructors
        public FileTreeModelView(string root)
            : base(root)
        {
        }
        #endregion

        #region Public Properties
        public SetRootCommand SetRootCommand
        {
            get
            {
                // Created on first read, so every later read returns the same command instance.
                if (_setRootCommand == null)
                {
                    _setRootCommand = new SetRootCommand(this);
                }

                return _setRootCommand;
            }
        }

        public string RootPath
        {
            get { return _rootPath; }
        }
        #endregion

        #region Public Methods

        public override void SetRoot(object root)
        {
            // A root that is not a string leaves the path null, so the rebuild produces an empty
            // tree.
            _rootPath = root as string;

            BuildTreeContent(_rootPath);
            // The queued rebuild returns at once, so this base call can run before Root has been
            // replaced.
            base.SetRoot(root);
        }

        public override void Refresh()
        {
            BuildTreeContent(_rootPath);
        }

        #endregion

        #region Private Methods

        private void BuildTreeContent(string rootPath)
        {
            System.Threading.ThreadPool.QueueUserWorkItem(delegate 
            {
                Enabled = false;

                StoreTreeState();

                ObservableCollection<TreeItemModelView> newItemModels = new ObservableCollection<TreeItemModelView>();

                if (rootPath != null)
                {
                    // An empty string means no folder was chosen, so every drive that loads
                    // becomes a top-level item.
                    if (rootPath == string.Empty)
                    {
                        // Get logical drives
                        string[] logicalDrives = System.Environment.GetLogicalDrives();
                        FileItem fileItem;

                        foreach (string drive in logicalDrives)
                        {
                            fileItem = new FileItem(drive);
                            // Drives that fail to load are left out without any message.
                            if (fileItem.LoadedSuccessfully)
                            {
                                newItemModels.Add(new FileTreeItemModelView(fileItem, false));
                            }
                        }
                    }
                    else
                    {
                        FileItem file = new FileItem(rootPath);

                        if (file.LoadedSuccessfully)
                        {
                            newItemModels.Add(new FileTreeItemModelView(file, true));
                        }
                        else
                        {
                            // The message is raised and Root is still replaced, here with an empty
                            // collection.
                            FireNewMessage("No access", string.Format("Unable to access root '{0}'.\r\nPlease select a different root.", rootPath));
                        }
                    }
                }

                // The new items are assigned only after they are fully built, so LoadTreeState
                // restores the saved state onto them.
                Root = newItemModels;
                
                LoadTreeState();

                Enabled = true;    
            });
                        

        }

        #endregion
    }
}
