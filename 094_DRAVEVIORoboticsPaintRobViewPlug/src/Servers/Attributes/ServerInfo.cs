/*
 * Attribute that tags a class with a type name and vendor string, both fixed at construction and
 * readable only.
 */
using System;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers.Attributes
{
  /// <summary>
  /// Only classes may carry it, and each at most once.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
  public class ServerInfo : Attribute
  {
    string m_strTypeName;
    string m_strVendor;

    #region Constructors

    public ServerInfo(string strTypeName, string strVendor)
    {
      m_strTypeName = strTypeName;
      m_strVendor = strVendor;
    }

    #endregion

    public string TypeName
    {
      get { return this.m_strTypeName; }
    }

    public string Vendor
    {
      get { return this.m_strVendor; }
    }
  }
}
