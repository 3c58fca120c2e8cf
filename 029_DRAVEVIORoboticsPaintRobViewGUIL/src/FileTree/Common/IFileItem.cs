/*
 * Describes a file-tree node by name, size, path, display path, kind, image and child list, with
 * calls to fetch its children and to test for a child by path.
 */
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.Paint.RobView.GUILibrary.FileTree.Common
{
    public interface IFileItem
    {
        List<IFileItem> Children { get; }
        bool ChildrenLoaded { get; }
        bool LoadedSuccessfully { get; }
        string Name { get; }
        string Size { get; }
        string Path { get; }
        string DisplayPath { get;}
        ElementType Element { get; }
        System.Drawing.Image Image { get; }

        bool HasChild(string path);
        void GetChildren();
    }
}
