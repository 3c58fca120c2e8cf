/*
 * Wraps one command outcome: either a result resource reported by the controller or a result code
 * produced locally, such as NotMaster or CommandFailed. Instances backed by a resource read their
 * serial, result and data properties on each access, while instances built from a code report only
 * that code.
 */
using DRAVEVIO.Robotics.RobApi2.Parser;

namespace DRAVEVIO.Robotics.RobApi2.Paint
{
    public class CommandResult
    {
        private Resource _resource;
        private CommandResultCode _commandResultCode;

        /// <summary>
        /// Used for controller results; Serial, Data and HaveData read from this resource.
        /// </summary>
        public CommandResult(Resource resource)
        {
            _resource = resource;
        }
        /// <summary>
        /// Used for locally decided outcomes. Serial and Data need a resource, so only Result,
        /// Success, HaveData and ToString apply to such instances.
        /// </summary>
        public CommandResult(CommandResultCode commandResultCode)
        {
            _commandResultCode = commandResultCode;
        }

        public string Serial
        {
            get
            {
                ResourceProperty resourceProperty = _resource.GetResourceProperty("serial");
                if (resourceProperty != null)
                {
                    return resourceProperty.Value;
                }

                return string.Empty;
            }
        }

        public CommandResultCode Result
        {
            get
            {
                if(_resource == null)
                {
                    return _commandResultCode;
                }

                // The "result" text is parsed as an integer and cast to the enum; int.Parse throws
                // FormatException on non-numeric text. A missing property gives
                // ResourceUnavailable.
                ResourceProperty resourceProperty = _resource.GetResourceProperty("result");
                if (resourceProperty != null)
                {
                    return (CommandResultCode)int.Parse(resourceProperty.Value);
                }

                return CommandResultCode.ResourceUnavailable;
            }
        }

        public string Data
        {
            get
            {
                ResourceProperty resourceProperty = _resource.GetResourceProperty("data");
                if (resourceProperty != null)
                {
                    return resourceProperty.Value;
                }

                return string.Empty;
            }
        }

        public override string ToString()
        {
            return string.Format("result:[ serial:{0}, result:{1}, data:{2} ]", _resource != null ? this.Serial : string.Empty, this.Result, _resource != null ? this.Data : string.Empty);
        }
        
        /// <summary>
        /// Both branches are true only for Ok.
        /// </summary>
        public bool Success
        {
            get
            {
                if(_resource != null)
                {
                    return Result == CommandResultCode.Ok;
                }

                return _commandResultCode == CommandResultCode.Ok;
            }
        }

        public bool HaveData
        {
            get
            {
                if(_resource != null && _resource.HasResourceProperty("data"))
                {
                    return true;
                }
                
                return false;
            }
        }
    }
}
