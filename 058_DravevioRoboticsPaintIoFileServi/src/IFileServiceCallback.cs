/*
 * Calls the file service makes back on the client, since IFileServiceService names this interface
 * as its callback contract.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace Dravevio.Robotics.Paint.Io.FileServiceShared
{
    [ServiceContract]
    public interface IFileServiceCallback
    {
        [OperationContract]
        void FileChanged(Int32 fileServiceId, List<FileChangeObject> files);
        [OperationContract]
        void CacheUpdateComplete(Int32 fileServiceId);
    }
}
