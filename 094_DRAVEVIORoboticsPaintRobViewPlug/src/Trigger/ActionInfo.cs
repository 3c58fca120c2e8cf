using System.ComponentModel;
using System.Reflection;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Trigger.Attribute;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Trigger
{
  public class ActionInfo
  {
    /// <summary>
    /// Separator between the property name and the attribute type name in the unique name.
    /// </summary>
    private const string _Attribute = ";Attribute:";

    /// <summary>
    /// The description attribute of the property, if any.
    /// </summary>
    private DescriptionAttribute _descriptionAttribute;

    private DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Trigger.Attribute.ActionAttribute _attribute;

    /// <summary>
    /// The propertyInfo belonging to the attribute.
    /// </summary>
    private PropertyInfo _propertyInfo;

    protected ActionInfo()
    {
    }

    public ActionInfo(
      DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Trigger.Attribute.ActionAttribute attribute, 
      PropertyInfo propertyInfo)
    {
      Attribute = attribute;
      PropertyInfo = propertyInfo;

    }

    public DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Trigger.Attribute.ActionAttribute Attribute
    {
      get
      {
        return this._attribute;
      }
      protected set
      {
        _attribute = value;
      }
    }

    public PropertyInfo PropertyInfo
    {
      get
      {
        return this._propertyInfo;
      }
      protected set
      {
        _propertyInfo = value;
      }
    }

    public DescriptionAttribute DescriptionAttribute
    {
      get
      {
        return _descriptionAttribute;
      }
      set
      {
        _descriptionAttribute = value;
      }
    }

    /// <summary>
    /// Returns the type of the action of the related attribute.
    /// </summary>
    /// <returns>The action type or null.</returns>
    public System.Type GetAction()
    {
      // A null Attribute gives a null action type rather than an exception.
      if (Attribute != null)
      {
        return Attribute.Action;
      }
      return null;
    }

    /// <summary>
    /// Returns the unique name of the attribute. 
    /// </summary>
    /// <returns>The unique name.</returns>
    /// <remarks>
    /// The unique name is the property name of the bound control property 
    /// and the attribute type name. The property name and the attribute type name 
    /// are divided by the constant value ";Attribute:".
    /// </remarks>
    public string GetUniqueName()
    {
      // Unlike the other getters, this throws if PropertyInfo or Attribute is null. For property
      // "Text" the result is "Text;Attribute:" followed by the attribute type name.
      return PropertyInfo.Name + _Attribute + Attribute.GetTypeName();
    }

    /// <summary>
    /// Returns the name of the attribute. 
    /// </summary>
    /// <returns>The name.</returns>
    /// <remarks>
    /// If the attribute is null then an empty string is returned.
    /// </remarks>
    public string GetActionName()
    {
      string name = "";

      if (Attribute != null)
      {
        // The name can depend on the bound property, so one attribute type can yield different
        // names.
        name = Attribute.GetName(PropertyInfo);
      }
      return name;
    }

    /// <summary>
    /// Returns the description of the currently selected action.
    /// </summary>
    /// <returns>The description or an emtpy string.</returns>
    internal string GetDescription()
    {
      //Some properties can have an DescriptionAttribute, this is for custom actions what is specified 
      //in the ActionAttribute
      if (DescriptionAttribute != null)
      {
        return DescriptionAttribute.Description;
      }

      // A ChangePropertyActionAttribute description is used only when the property itself has no
      // DescriptionAttribute.
      ChangePropertyActionAttribute changePropertyActionAttribute = Attribute as ChangePropertyActionAttribute;

      if (changePropertyActionAttribute != null)
      {
        return changePropertyActionAttribute.Description;
      }

      return string.Empty;
    }

    internal System.Type GetPropertyType()
    {
      return PropertyInfo.PropertyType;
    }

    internal string GetPropertyInfoName()
    {
      return PropertyInfo.Name;
    }
  }
}
