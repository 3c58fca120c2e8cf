/*
 * Specialises a file entry for a storage device. The constructor rebuilds the base from the given
 * entry's transport and resource, then reads the device type and the free and total space from the
 * resource properties, keeping them as unparsed strings.
 */
namespace DRAVEVIO.Robotics.RobApi2.Paint.FileServices
{
    public class FsDevice : FileInfo
    {        
        /// <summary>
        /// Constructor overide to transform the type
        /// </summary>
        internal FsDevice(FileInfo fileInfo) : base(fileInfo.Transport, fileInfo.Resource)
        {
            this.DeviceType = Resource.GetResourceProperty("fs-device-type").Value;
            this.FreeSpace = Resource.GetResourceProperty("fs-free-space").Value;
            this.TotalSpace = Resource.GetResourceProperty("fs-total-space").Value;        
        }

        public string DeviceType { get; }
        public string FreeSpace { get; }
        public string TotalSpace { get; }

        public override string ToString()
        {
            return $"{this.TypeName}, {this.Name}, {this.DeviceType}, {this.FreeSpace}, {this.TotalSpace}";
        }
    }
}
