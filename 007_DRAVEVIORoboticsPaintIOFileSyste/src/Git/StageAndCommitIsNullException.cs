/*
 * Internal exception that carries only a message, passed unchanged to Exception.
 */
using System;

namespace DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache.Git
{
    class StageAndCommitIsNullException : Exception
    {
        public StageAndCommitIsNullException(string message)
            :base(message)
        { }
    }
}
