using System.Linq;
using DRAVEVIO.Robotics.RobApi2.Parser;

namespace DRAVEVIO.Robotics.RobApi2.Paint
{
    /// <summary>
    /// Data type used for command listening.
    /// </summary>
    public class CommandResult
    {
        /// <summary>
        /// Create a command result object.
        /// </summary>
        /// <param name="resource">Resource response from server.</param>
        public CommandResult(Resource resource)
        {
            // Every getter reads from this resource on each call, so a null resource fails only
            // when a property is read.
            _resource = resource;
        }

        private Resource _resource = null;

        /// <summary>
        /// Gets the serial number of the command.
        /// </summary>
        public string Serial
        {
            get
            {
                ResourceProperty rp = _resource.GetResourceProperty("serial");
                if (rp != null)
                {
                    return rp.Value;
                }
                // A missing serial gives an empty string rather than null.
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the result of the command.
        /// </summary>
        public CommandResultCode Result
        {
            get
            {
                ResourceProperty rp = _resource.GetResourceProperty("result");
                if (rp != null)
                {
                    // A non-numeric value throws FormatException, and an int with no matching name
                    // still casts without error.
                    return (CommandResultCode)int.Parse(rp.Value);
                }
                // A missing result property is reported as ResourceUnavailable, so Success is
                // false.
                return CommandResultCode.ResourceUnavailable;
            }
        }

        /// <summary>
        /// Gets the called command.
        /// </summary>
        public string Data
        {
            get
            {
                ResourceProperty rp = _resource.GetResourceProperty("data");
                if (rp!=null)
                {
                    return rp.Value;
                }
                return string.Empty;
            }
        }

        public override string ToString()
        {
            // Reads each property once here, so a bad result value makes ToString throw too.
            return string.Format("result:[ serial:{0}, result:{1}, data:{2} ]", Serial,  Result,  Data);
        }

        /// <summary>
        /// True if the result is Ok, otherwise false.
        /// </summary>
        public bool Success
        {
            get
            {
                return (Result == CommandResultCode.Ok);
            }
        }
    }
}
