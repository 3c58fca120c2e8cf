/*
 * Maps the "state" property of one mcenginestate resource to McEngineStateId on every read,
 * without caching, and formats it for ToString.
 */
using DRAVEVIO.Robotics.RobApi2.Parser;

namespace DRAVEVIO.Robotics.RobApi2.Paint
{
    public class McEngineStateItem
    {
        private Resource _resource;

        public McEngineStateItem(Resource resource)
        {
            _resource = resource;
        }

        public McEngineStateId State
        {
            get
            {
                // Stays Uninitialized when the property is missing or its text matches no case.
                McEngineStateId state = McEngineStateId.Uninitialized;

                ResourceProperty resourceProperty = _resource.GetResourceProperty("state");
                if (resourceProperty != null)
                {
                    // Controller texts map to members with different names, for example "sync"
                    // gives WaitingForRobot and "param" gives SettingParameters.
                    switch (resourceProperty.Value)
                    {
                        case ("idle"):
                            return McEngineStateId.Idle;
                        case ("suspend"):
                            return McEngineStateId.Suspended;
                        case ("prepare"):
                            return McEngineStateId.Preparing;
                        case ("change"):
                            return McEngineStateId.Changing;
                        case ("decide"):
                            return McEngineStateId.Deciding;
                        case ("sync"):
                            return McEngineStateId.WaitingForRobot;
                        case ("cancel"):
                            return McEngineStateId.Cancelling;
                        case ("param"):
                            return McEngineStateId.SettingParameters;
                        case ("post"):
                            return McEngineStateId.Post;
                        default:
                            // An unrecognized value is logged as an error, then execution leaves
                            // the switch and Uninitialized is returned.
                            Logger.LogMessage(
                                Severity.Error, 
                                this.GetType().Name, 
                                "Illegal state value: {0}", 
                                new object[]{resourceProperty.Value, null});
                            break;
                    }
                }

                return state;
            }
        }

        /// <summary>
        /// Reads State on each call, so an unrecognized value is logged again every time the item
        /// is formatted.
        /// </summary>
        public override string ToString()
        {
            return string.Format("state: {0}", this.State.ToString());
        }
    }
}
