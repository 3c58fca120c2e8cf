namespace DRAVEVIO.Robotics.RobApi2.Paint.FileServices
{
    #region 

    using DRAVEVIO.Robotics.RobApi2.Parser;
    using System;

    #endregion

    /// <summary>
    /// Built from one file service resource. With a null resource every property keeps its default
    /// and IsDirectory is false.
    /// </summary>
    public class FileInfo : IFileInfo
    {
        internal FileInfo(RwsTransport transport, Resource resource)
        {
            _transport = transport;
            _resource = resource;
            if (resource != null)
            {
                Name = resource.InstanceName;
                TypeName = resource.TypeName;
                Href = resource.Self.Href;
                // Only "fs-dir" counts as a directory. Devices and files both give false.
                IsDirectory = TypeName.Equals("fs-dir", StringComparison.OrdinalIgnoreCase);
                Parent = resource.Parent.Href;
            }
        }

        private Resource _resource;
        private readonly RwsTransport _transport;

        public string Name { get; }
        public string Href { get; }
        
        /// <summary>
        /// can be {fs-device | fs-dir | fs-file}
        /// </summary>
        public string TypeName { get; }
        
        public bool IsDirectory { get; }
        
        /// <summary>
        /// Gets the parent url.
        /// </summary>
        /// <value>href url to the directory containing this file system object. Only valid if not a drive.</value>
        public string Parent { get; }

        internal Resource Resource { get { return _resource; } }

        internal RwsTransport Transport { get { return _transport; } }

        public override string ToString()
        {
            return $"{Name}, {TypeName}, {Href}";
        }
    }

}
