/*
 * Declares the callback type that is handed an AppState value when raised.
 */
using DRAVEVIO.Robotics.RobApi2.Parser;
using System.Xml.Serialization;

namespace DRAVEVIO.Robotics.RobApi2
{
    internal delegate void HtmlEventHandler(AppState data);
}
