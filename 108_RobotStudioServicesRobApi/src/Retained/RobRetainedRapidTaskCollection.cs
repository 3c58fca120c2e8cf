/*
 * Gives read-only access to the retained RAPID tasks, while only code in the same assembly can
 * append to it. Enumeration follows insertion order.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace RobotStudio.Services.RobApi.Retained {
    public class RobRetainedRapidTaskCollection : IReadOnlyCollection<RobRetainedRapidTask> {
        List<RobRetainedRapidTask> _list = new List<RobRetainedRapidTask>();

        public int Count {
            get {
                return _list.Count;
            }
        }

        internal void Add(RobRetainedRapidTask task) {
            _list.Add(task);
        }

        /// <summary>
        /// Does a linear, case-sensitive search that returns the first task with the given name, or
        /// null if no task matches.
        /// </summary>
        public RobRetainedRapidTask this[string taskName] {
            get {
                return _list.FirstOrDefault(t => t.Name == taskName);
            }
        }

        public IEnumerator<RobRetainedRapidTask> GetEnumerator() {
            return _list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() {
            return _list.GetEnumerator();
        }
    }
}
