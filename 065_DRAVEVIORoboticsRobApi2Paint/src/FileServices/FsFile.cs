namespace DRAVEVIO.Robotics.RobApi2.Paint.FileServices
{
    #region 

    using DRAVEVIO.Robotics.RobApi2.Parser;
    using System;
    using System.IO;
    using System.Threading.Tasks;

    #endregion

    public class FsFile : FileInfo
    {        
        /// <summary>
        /// Needs a FileInfo built with a non-null resource; the fs-cdate, fs-size and fs-readonly
        /// properties are read from it.
        /// </summary>
        public FsFile(FileInfo fileInfo) : base(fileInfo.Transport, fileInfo.Resource)
        {
            this.CDate = Resource.GetResourceProperty("fs-cdate").Value;
            this.Size = Resource.GetResourceProperty("fs-size").Value;
            // Only the text "true", in any letter case, makes the file read-only.
            this.IsReadOnly = Resource.GetResourceProperty("fs-readonly").Value.Equals("true", StringComparison.OrdinalIgnoreCase);
        }

        public string Size { get; }
        public string CDate { get; }
        public bool IsReadOnly { get; }

        /// <summary>
        /// returns the content of the file as string. Only valid for text files.
        /// </summary>
        /// <returns><![CDATA[null]]> when an error occurs</returns>
        public async Task<string> ContentReadAsStringAsync()
        {
            // Any non-success status gives null instead of an exception.
            using (var res = await this.Transport.GetAsync(this.Href))
            {
                if (res.IsSuccessStatusCode)
                {
                    return await res.ReadContentAsync();
                }
            }
            return null;
        }

        /// <summary>
        /// Gets the content of the file as <see cref="Stream"/>
        /// </summary>
        /// <returns>The content of the file as stream or null, when an error occurs</returns>
        public async Task<Stream> GetContentAsync()
        {
            using (var res = await this.Transport.GetAsync(this.Href))
            {
                if (res.IsSuccessStatusCode)
                {
                    // The body is copied into memory because the response is disposed when this
                    // method returns. The stream is rewound so the caller can read from the start,
                    // and the caller owns it.
                    var ms = new MemoryStream();
                    await res.HttpResponseMessage.Content.CopyToAsync(ms);
                    ms.Seek(0, SeekOrigin.Begin);
                    return ms;
                }
            }
            return null;
        }
        public override string ToString()
        {
            return $"{this.TypeName}, {this.Name}, {this.CDate}, {this.Size}, {this.IsReadOnly}";
        }
    }
}
