/*
 * Encodes bitmaps taken from a shared blocking queue into a video file, using a media foundation
 * encoder that is started in the constructor. Encode runs on a consumer thread and blocks until
 * the producer calls CompleteAdding and the queue is drained. Dispose stops the encoder, so it
 * belongs after Encode has returned.
 */
using RobotStudio.API.Internal;
using DRAVEVIO.Robotics.RobotStudio.Diagnostics;
using System;
using System.Collections.Concurrent;
using System.Drawing;

namespace DRAVEVIO.Robotics.RobotStudio
{
    class ScreenRecorderEncoder : IDisposable
    {
        private readonly EncoderBase _encoder;
        private readonly BlockingCollection<Bitmap> _queue;
        public ScreenRecorderEncoder(BlockingCollection<Bitmap> queue, string filename, Size targetSize, string compression, int frameRate)
        {
            _encoder = new MediaFoundationEncoder();
            _encoder.Start(filename, targetSize, compression, frameRate);
            _queue = queue;
        }

        public void Dispose()
        {
            _encoder.Stop();
        }

        public void Encode()
        {
            ApplicationLogger.LogThread("ScreenRecorder::EncoderThread", true);

            // Each dequeued bitmap is disposed after encoding, even if EncodeFrame throws, but
            // such an exception still ends the loop and skips the closing LogThread call.
            foreach (var bitmap in _queue.GetConsumingEnumerable())
            {
                try
                {
                    _encoder.EncodeFrame(bitmap);
                }
                finally
                {
                    bitmap.Dispose();
                }
            }

            ApplicationLogger.LogThread("ScreenRecorder::EncoderThread", false);
        }
    }
}
