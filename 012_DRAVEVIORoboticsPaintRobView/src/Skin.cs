/*
 * Supplies the skin's background shading, which is built from Gainsboro and WhiteSmoke by default
 * and can be replaced through the property.
 */
using System.Drawing;

namespace DRAVEVIO.Robotics.Paint.RobView
{
  class Skin : PluginAPI.GUI.ISkin
  {
    private PluginAPI.GUI.Shading m_BackGroundShading = new PluginAPI.GUI.Shading(Color.Gainsboro, Color.WhiteSmoke);
    public PluginAPI.GUI.Shading BackGroundShading
    {
      get { return m_BackGroundShading; }
      set { m_BackGroundShading = value; }
    }
  }
}
