using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls;
using Attributes = DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls.Attributes;
using System.ComponentModel;

namespace DRAVEVIO.Robotics.Paint.RobView
{
  /// <summary>
  /// Describes a plugin control
  /// </summary>
  public sealed class RobViewControlType : IControl
  {
    #region private
    private readonly Type m_type; // the type.
    private Form m_Window;
    private readonly string m_strCategory = "";
    private readonly string m_strControlCaption = "";
    private readonly Image m_image = null;
    private readonly string m_strPath = "";
    private readonly string m_strVendor = "";
    private readonly string m_strVersion = "";
    #endregion

    #region public
    /// <summary>
    /// Initializes a new instance of the <seealso cref="RobViewControlType"/> class.
    /// </summary>
    /// <param name="type">The type of the control</param>
    public RobViewControlType(Type type)
    {
      m_type = type;
      // A null type fails here with a NullReferenceException. The module path is also where the
      // file version is read from below.
      m_strPath = type.Module.FullyQualifiedName;

      // get the control information from the attributes
      object[] attributes = type.GetCustomAttributes(typeof(Attributes.ControlInfo), true);
      // ControlInfo inherited from base classes counts too. A type with none is rejected, and only
      // the first attribute found is read.
      if (attributes == null || attributes.Length == 0)
      {
        throw new Exception("RobViewControlType constructor failed to get control attributes");
      }
      m_strControlCaption = ((Attributes.ControlInfo)attributes[0]).ControlName;
      m_strCategory = ((Attributes.ControlInfo)attributes[0]).Category;
      // A null or empty category becomes "Uncategorized", so Category is never empty. Vendor gets
      // no such default and may be null.
      if (string.IsNullOrEmpty(m_strCategory))
      {
        m_strCategory = "Uncategorized";
      }
      m_strVendor = ((Attributes.ControlInfo)attributes[0]).Vendor;

      // get the toolbox image from the toolbox bitmap attribute
      ToolboxBitmapAttribute image = TypeDescriptor.GetAttributes(type)[typeof(ToolboxBitmapAttribute)] as ToolboxBitmapAttribute;
      // Without a ToolboxBitmap attribute, Image stays null, so callers must handle a missing
      // image.
      if (image != null)
      {
        // The cast fails construction with an InvalidCastException if GetImage returns an Image
        // that is not a Bitmap.
        m_image = (Bitmap)image.GetImage(type);
      }

      // get version of the control file
      FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(m_strPath);
      // The version is read once here and not refreshed. FileVersion is null when the file has no
      // version resource.
      m_strVersion = fileVersionInfo.FileVersion;
    }

    // create an instance of the control (through the Activator)
    public object CreateInstance()
    {
      // Any failure is logged and turns into a null result, including a missing public
      // parameterless constructor or an exception from InitPlugin. Callers must check for null.
      try
      {
        object theControl = Activator.CreateInstance(ControlType);
        // InitPlugin runs only for ControlBase or ComponentBase instances; any other type is
        // returned without it.
        if (theControl is ControlBase)
        {
          ((ControlBase)theControl).InitPlugin();
        }
        else if (theControl is ComponentBase)
        {
          ((ComponentBase)theControl).InitPlugin();
        }
        return theControl;
      }
      catch (Exception e)
      {
        Logging.Log.Msg(Logging.Log.Severity.Error, "RobView5", "Failed to create control named {0} - {1}", ControlCaption, e.Message);
        return null;
      }
    }
    #endregion

    #region Properties
    /// <summary>
    /// Gets the name of the control type. This is the same as the caption.
    /// </summary>
    public string Name
    {
      get
      {
        return this.ControlCaption;
      }
    }

    /// <summary>
    /// Gets the caption of the control as defined in the <seealso>Attributes.ControlInfo</seealso> attribute.
    /// </summary>
    public string ControlCaption
    {
      get
      {
        return m_strControlCaption;
      }
    }

    /// <summary>
    /// Gets a description of the control category. Attribute value <seealso>Attributes.ControlInfo.Category</seealso>.
    /// </summary>
    public string Category
    {
      get
      {
        return m_strCategory;
      }
    }

    /// <summary>
    /// Gets the type for this control
    /// </summary>
    public Type ControlType
    {
      get
      {
        return m_type;
      }
    }

    /// <summary>
    /// Gets the file system path for this controlCache
    /// </summary>
    public string Path
    {
      get
      {
        return m_strPath;
      }
    }

    /// <summary>
    /// Gets the vendor name for this controlCache
    /// </summary>
    public string Vendor
    {
      get
      {
        return m_strVendor;
      }
    }

    /// <summary>
    /// Gets the version of the controlCache
    /// </summary>
    public string Version
    {
      get
      {
        return m_strVersion;
      }
    }

    /// <summary>
    /// Gets or sets the Form used to wrap the control.
    /// </summary>
    public Form Form
    {
      get
      {
        return m_Window;
      }
      set
      {
        // The wrapping Form is assigned from outside and is neither created nor disposed by this
        // class.
        m_Window = value;
      }
    }

    /// <summary>
    /// Gets the toolbox image for the controlCache
    /// </summary>
    /// <value>The image.</value>
    public Image Image
    {
      get
      {
        return m_image;
      }
    }
    #endregion
  }
}
