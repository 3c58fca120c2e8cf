using System;

namespace DRAVEVIO.Robotics.RobApi2.Rapid.Symbol
{
    /// <summary>
    /// A program task from the tasks listing; every property returns an empty string when the reply
    /// lacks that field.
    /// </summary>
    public class RobTask : RobSymbol
    {
        private TaskDomain _taskDomain;
        private string _taskRef = string.Empty;

        internal RobTask(TaskDomain taskDomain, RwsTransport transport, Parser.Resource resource, string baseUrl)
             : base(transport, resource, baseUrl)
        {
            _taskDomain = taskDomain;
            // A task named "T_ROB1" gets the reference "RAPID/T_ROB1", which is the block URL the
            // symbol search expects.
            _taskRef = "RAPID/" + resource.InstanceName;
        }

        /// <summary>
        /// Searches the shared symbol cache and only asks the controller for this task's symbols
        /// when nothing matches.
        /// </summary>
        public async System.Threading.Tasks.Task<RobSymbol> GetTaskSymbolAsync(string name, string symbolType)
        {
            return await _taskDomain.Rapid.Symbols.GetSymbolAsync(name, symbolType, _taskRef);
        }

        /// <summary>
        /// Lower-case names follow the field names in the controller's reply.
        /// </summary>
        public string taskRef
        {
            get { return _taskRef; }
        }
        public string taskstate
        {
            get
            {
                Parser.ResourceProperty property = GetResourceProperty("taskstate");
                if (property != null)
                {
                    return property.Value;
                }
                return string.Empty;
            }
        }
        public string excstate
        {
            get
            {
                Parser.ResourceProperty property = GetResourceProperty("excstate");
                if (property != null)
                {
                    return property.Value;
                }
                return string.Empty;
            }
        }
        public string active
        {
            get
            {
                Parser.ResourceProperty property = GetResourceProperty("active");
                if (property != null)
                {
                    return property.Value;
                }
                return string.Empty;
            }
        }
        public string motiontask
        {
            get
            {
                Parser.ResourceProperty property = GetResourceProperty("motiontask");
                if (property != null)
                {
                    return property.Value;
                }
                return string.Empty;
            }
        }
        public string tasktype
        {
            get
            {
                Parser.ResourceProperty property = GetResourceProperty("tasktype");
                if (property != null)
                {
                    return property.Value;
                }
                return string.Empty;
            }
        }
        public string trust
        {
            get
            {
                Parser.ResourceProperty property = GetResourceProperty("trust");
                if (property != null)
                {
                    return property.Value;
                }
                return string.Empty;
            }
        }
        public string taskID
        {
            get
            {
                Parser.ResourceProperty property = GetResourceProperty("taskID");
                if (property != null)
                {
                    return property.Value;
                }
                return string.Empty;
            }
        }
        public string execmode
        {
            get
            {
                Parser.ResourceProperty property = GetResourceProperty("execmode");
                if (property != null)
                {
                    return property.Value;
                }
                return string.Empty;
            }
        }
        public string exectype
        {
            get
            {
                Parser.ResourceProperty property = GetResourceProperty("exectype");
                if (property != null)
                {
                    return property.Value;
                }
                return string.Empty;
            }
        }
        public string prodentrypt
        {
            get
            {
                Parser.ResourceProperty property = GetResourceProperty("prodentrypt");
                if (property != null)
                {
                    return property.Value;
                }
                return string.Empty;
            }
        }
        public string bind_ref
        {
            get
            {
                Parser.ResourceProperty property = GetResourceProperty("bind_ref");
                if (property != null)
                {
                    return property.Value;
                }
                return string.Empty;
            }
        }
        public string task_in_forgnd
        {
            get
            {
                Parser.ResourceProperty property = GetResourceProperty("task_in_forgnd");
                if (property != null)
                {
                    return property.Value;
                }
                return string.Empty;
            }
        }
    }
}
