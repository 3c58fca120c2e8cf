/*
 * Holds a placeholder tree item that carries only a name and an element type. It has no children,
 * size, path or image, and it always reports itself as loaded and loaded successfully. Instances
 * come only from the static Create factory, because the constructor is private.
 */
using System.Collections.Generic;
using System.IO;

namespace DRAVEVIO.Robotics.Paint.RobView.GUILibrary.FileTree.Common
{
    /// <summary>
    /// We need at least one item in a Directory to be able to see a branch expander
    /// </summary>
    class DummyItem : IFileItem
    {
        /// <summary>
        /// The type defaults to File, so passing just a name gives a file placeholder.
        /// </summary>
        static public DummyItem Create(string name, ElementType type = ElementType.File)
        {
            return new DummyItem(name, type);
        }

        ElementType _type = ElementType.File;
        string _name;
        DummyItem(string name, ElementType type)
        {
            _name = name;
            _type = type;
        }

        #region IFileItem Members

        public List<IFileItem> Children
        {
            // A new empty list is returned on each get, so anything added to it is lost.
            get { return new List<IFileItem>(); }
        }

        public bool Loaded
        {
            get { return true; }
        }

        public string Name
        {
            get { return _name; }
        }

        public string Size
        {
            get { return ""; }
        }

        public string Path
        {
            get { return ""; }
        }

        public string DisplayPath
        {
            get { return ""; }
        }

        public ElementType Element
        {
            get { return _type; }
        }
        public System.Drawing.Image Image
        {
            get { return null; }
        }

        /// <summary>
        /// Copying and loading children do nothing for a placeholder.
        /// </summary>
        public void CopyToPath(string path)
        {

        }

        public void RefreshChildren()
        {

        }

        public void GetChildren()
        {

        }

        public bool HasChild(string path)
        {
            // Returns true for any path, including null or empty.
            return true;
        }

        /// <summary>
        /// ChildrenLoaded is the only state that can change after creation, and it starts false.
        /// </summary>
        bool _childrenLoaded;
        public bool ChildrenLoaded
        {
            get { return _childrenLoaded; }
            set { _childrenLoaded = value; }
        }

        public bool LoadedSuccessfully
        {
            get { return true; }
        }

        #endregion
    }
}
