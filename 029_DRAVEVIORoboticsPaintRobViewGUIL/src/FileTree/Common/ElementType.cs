/*
 * Kinds of file-tree node, from machine down to file, plus denied access.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.GUILibrary.FileTree.Common
{
    public enum ElementType
    {
        Machine,
        Controller,
        IPS,
        Server,
        Drive,
        Directory,
        File,
        AccessDenied
    }
}
