/*
 * Factory signature that builds a ProjectObject for a document from one XML element and its
 * namespace.
 */
using System.Xml.Linq;
using DRAVEVIO.Robotics.RobotStudio;

namespace RobotStudio.API.Persistence
{
    public delegate ProjectObject PimObjectCreate(PimDocument doc,
                                                  XElement elem,
                                                  XNamespace ns);
}
