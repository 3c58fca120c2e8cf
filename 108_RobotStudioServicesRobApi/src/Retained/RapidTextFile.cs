/*
 * A plain record for one text file: a resource name, a number range, a path prefix and suffix, and
 * the task that loads it.
 */
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace RobotStudio.Services.RobApi.Retained
{
    internal class RapidTextFile
    {
        public string Resource;
        public int MinNumber;
        public int MaxNumber;
        public string PrePath;
        public string PostPath;

        internal Task LoadingTask;
    }
}
