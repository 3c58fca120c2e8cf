/*
 * Maps the state text of an mcenginestate resource to a McEngineStateId each time State is read,
 * without caching the result. A missing state property gives Uninitialized. Unrecognized text also
 * gives Uninitialized after a warning is logged.
 */
using DRAVEVIO.Robotics.RobApi2.Parser;

namespace DRAVEVIO.Robotics.RobApi2.Paint
{
    /// <summary>
    /// Represents the resource data of mcenginestate.
    /// </summary>
    public class McEngineStateItem
    {
        /// <summary>
        /// An object to manage the state of a Paint McEngine.
        /// </summary>
        /// <param name="resource">An RWS resource of type mcenginestate</param>
        public McEngineStateItem(Resource resource)
        {
            _resource = resource;
        }

        private Resource _resource;

        /// <summary>
        /// Gets the current state of the Axis Computer program. 
        /// </summary>
        public McEngineStateId State
        {
            get
            {
                // Result used when the property is missing or its text is not recognized.
                McEngineStateId mceId = McEngineStateId.Uninitialized;
                ResourceProperty rp = _resource.GetResourceProperty("state");
                if (rp != null)
                {
                    string s = rp.Value;
                    // Text is matched exactly and is case sensitive; for example "sync" gives
                    // WaitingForRobot and "param" gives SettingParameters.
                    switch (s)
                    {
                        case "cancel":
                            return McEngineStateId.Cancelling;
                        case "change":
                            return McEngineStateId.Changing;
                        case "decide":
                            return McEngineStateId.Deciding;
                        case "idle":
                            return McEngineStateId.Idle;
                        case "param":
                            return McEngineStateId.SettingParameters;
                        case "post":
                            return McEngineStateId.Post;
                        case "prepare":
                            return McEngineStateId.Preparing;
                        case "suspend":
                            return McEngineStateId.Suspended;
                        case "sync":
                            return McEngineStateId.WaitingForRobot;
                        default:
                            // Logged on every read of an unrecognized value, then control breaks
                            // out to return Uninitialized.
                            Logger.LogMessage(Severity.Warning, this.GetType().Name, "Illegal state value: {0}", rp.Value);
                            break;
                    }
                }
                return mceId;
            }
        }

        public override string ToString()
        {
            // Goes through State, so an unrecognized value logs a warning here as well.
            return string.Format("state: {0}", State.ToString());
        }
    }
}
