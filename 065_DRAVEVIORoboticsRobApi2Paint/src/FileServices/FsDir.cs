/*
 * A directory entry that rebuilds its base from an existing entry's transport and resource and
 * adds the fs-cdate property as a string.
 */
namespace DRAVEVIO.Robotics.RobApi2.Paint.FileServices
{
    public class FsDir : FileInfo
    {        
        internal FsDir(FileInfo fileInfo) : base(fileInfo.Transport, fileInfo.Resource)
        {
            this.CDate = Resource.GetResourceProperty("fs-cdate").Value;
        }

        public string CDate { get; }

        public override string ToString()
        {
            return $"{this.TypeName}, {this.Name}, {this.CDate}";
        }
    }
}
