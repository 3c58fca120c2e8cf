/*
 * Provides an HTTP request body that copies its input stream into the transport stream on a
 * thread-pool task through FileUtils.CopyStream, passing along the progress callback,
 * synchronization context and cancellation token given at construction.
 */
namespace RobotStudio.Services.RobApi.Transport.RWS
{
    using System;
    using System.IO;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;

    internal class StreamContentProgress : StreamContent
    {
        private Stream inputStream;
        private SynchronizationContext syncCtx;
        private Action<long> progressAction;
        private CancellationToken cancelToken;

        public StreamContentProgress(Stream input, Action<long> progress, SynchronizationContext s,
            CancellationToken ct) : base(input)
        {
            inputStream = input;
            syncCtx = s;
            progressAction = progress;
            cancelToken = ct;
        }

        /// <summary>
        /// Task.Run keeps the blocking copy off the calling thread.
        /// </summary>
        protected override Task SerializeToStreamAsync(Stream stream, System.Net.TransportContext context)
        {
            return System.Threading.Tasks.Task.Run(() =>
            {
                Internal.FileUtils.CopyStream(inputStream, stream, progressAction, syncCtx, cancelToken);
            });
        }
    }
}
