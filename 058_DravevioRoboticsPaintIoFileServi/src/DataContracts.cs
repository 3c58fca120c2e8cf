using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Dravevio.Robotics.Paint.Io.FileServiceShared
{
    /// <summary>
    /// A file or directory of a file service listing.
    /// </summary>
    [DataContract]
    public class FileSystemInfo
    {
        [DataMember]
        public long Size { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Path { get; set; }

        [DataMember]
        public DateTime LastModified { get; set; }

        [DataMember]
        public bool IsDirectory { get; set; }
    }

    /// <summary>
    /// One file to write, with the user and comment the version log records.
    /// </summary>
    [DataContract]
    public class PutStreamObject
    {
        [DataMember]
        public int FileServiceId { get; set; }

        [DataMember]
        public string Path { get; set; }

        [DataMember]
        public byte[] Content { get; set; }

        [DataMember]
        public string UserName { get; set; }

        [DataMember]
        public string UserComment { get; set; }
    }

    /// <summary>
    /// A file that changed on a file service.
    /// </summary>
    [DataContract]
    public class FileChangeObject
    {
        [DataMember]
        public string Path { get; set; }

        [DataMember]
        public string ChangeType { get; set; }

        [DataMember]
        public long Size { get; set; }
    }

    /// <summary>
    /// A machine (robot controller) and the file service that reaches it.
    /// </summary>
    [DataContract]
    public class Machine
    {
        [DataMember]
        public string Ip { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public int FileServiceId { get; set; }
    }

    /// <summary>
    /// The state of one file service of the factory.
    /// </summary>
    [DataContract]
    public class FileServiceStatus
    {
        [DataMember]
        public int FileServiceId { get; set; }

        [DataMember]
        public string Ip { get; set; }

        [DataMember]
        public State State { get; set; }

        [DataMember]
        public bool Connected { get; set; }
    }

    /// <summary>
    /// The files of a special folder that belong to one distribution of a machine.
    /// </summary>
    [DataContract]
    public class DistributionSet
    {
        [DataMember]
        public string MachineId { get; set; }

        [DataMember]
        public string FolderName { get; set; }

        [DataMember]
        public List<string> FilePaths { get; set; }
    }

    /// <summary>
    /// Whether a file service can be reached.
    /// </summary>
    [DataContract]
    public enum FileServiceState
    {
        [EnumMember]
        Online,
        [EnumMember]
        Offline,
        [EnumMember]
        Connected,
        [EnumMember]
        Reset,
        [EnumMember]
        Disabled
    }
}
