/*
 * A read-only description of a file system entry: its name, link, type name and directory flag.
 */
namespace DRAVEVIO.Robotics.RobApi2.Paint.FileServices
{
    #region

    using System.Net.Http;

    #endregion

    public interface IFileInfo
    {
        string Name { get; }
        string Href { get; }
        string TypeName { get; }
        bool IsDirectory { get; }
    }
}
