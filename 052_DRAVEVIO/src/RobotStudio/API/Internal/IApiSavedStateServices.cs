using System.Threading.Tasks;
using System.Xml.Linq;
using DRAVEVIO.Robotics.RobotStudio;

namespace RobotStudio.API.Internal
{
    /// <summary>
    /// An Api-internal interface contract for RobotStudio to facilitate restoring of previously saved states.
    /// </summary>
    public interface IApiSavedStateServices
    {
      /// <summary>
      /// An asynchronous contract; states from doc are restored onto rootObj, and callers should
      /// await the task before relying on them.
      /// </summary>
      Task RestoreStates(ProjectObject rootObj, XDocument doc);
    }
}
