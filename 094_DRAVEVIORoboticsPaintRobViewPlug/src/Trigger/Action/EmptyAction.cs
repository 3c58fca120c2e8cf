/*
 * Links control properties marked with ActionAttribute to actions, and gives every action a shared
 * save, load, bind and clone path. ActionInfoFactory scans a control type once and caches the
 * resulting ActionInfo list. EmptyAction keeps a name that identifies its ActionInfo and writes it
 * in a text header before the subclass data. After loading, Databind(Control) must run to turn
 * that name back into an ActionInfo through the factory. Subclasses override the data and clone
 * hooks.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Trigger.Action
{
  internal class ActionInfoFactory
  {
    /// <summary>
    /// Keyed by the control type's simple Name, so two types with the same Name share one entry.
    /// </summary>
    static Dictionary<string, ActionInfoFactory> _actionInfoFactories = new Dictionary<string, ActionInfoFactory>();

    List<ActionInfo> _actionInfos = new List<ActionInfo>();

    private readonly System.Type _controlType;

    /// <summary>
    /// Builds a factory the first time a type name is seen and reuses it after that, so each type
    /// name is scanned only once.
    /// </summary>
    public static ActionInfoFactory GetFactory(Control control)
    {
      if (!_actionInfoFactories.ContainsKey(control.GetType().Name))
      {
        _actionInfoFactories.Add(control.GetType().Name, new ActionInfoFactory(control.GetType()));
      }

      return _actionInfoFactories[control.GetType().Name];
    }

    private ActionInfoFactory(System.Type controlType)
    {
      _controlType = controlType;
      FindTriggerAttributes();
    }

    /// <summary>
    /// Adds one ActionInfo for each ActionAttribute on each public property, so a property with two
    /// attributes gives two entries. Every entry of that property gets the property's first
    /// DescriptionAttribute.
    /// </summary>
    private void FindTriggerAttributes()
    {
      _actionInfos.Clear();

      PropertyInfo[] propertyInfos = _controlType.GetProperties();
      foreach (PropertyInfo propertyInfo in propertyInfos)
      {
        object[] descriptions = propertyInfo.GetCustomAttributes(typeof(DescriptionAttribute), true);
        object[] attributes = propertyInfo.GetCustomAttributes(typeof(DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Trigger.Attribute.ActionAttribute), true);

        foreach (DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Trigger.Attribute.ActionAttribute attribute in attributes)
        {
          ActionInfo info = new ActionInfo(attribute, propertyInfo);
          _actionInfos.Add(info);

          if (descriptions != null && descriptions.Length > 0)
          {
            info.DescriptionAttribute = descriptions[0] as DescriptionAttribute;
          }
        }
      }
    }

    /// <summary>
    /// Linear search by unique name (property name, ";Attribute:", attribute type name); returns
    /// null when nothing matches.
    /// </summary>
    internal ActionInfo GetActionInfo(string actionInfoName)
    {
      foreach (ActionInfo actionInfo in _actionInfos)
      {
        if (actionInfo.GetUniqueName() == actionInfoName)
        {
          return actionInfo;
        }
      }
      return null;
    }

    /// <summary>
    /// Distinct action names in scan order; null names are skipped and repeats are kept once.
    /// </summary>
    internal List<string> GetActionNames()
    {
      List<string> actionTypeNames = new List<string>();

      foreach (ActionInfo actionInfo in _actionInfos)
      {
        string name = actionInfo.GetActionName();
        if (name != null && !actionTypeNames.Contains(name))
        {
          actionTypeNames.Add(name);
        }
      }

      return actionTypeNames;
    }

    /// <summary>
    /// Each entry whose action name matches is instantiated and bound, and the last match is
    /// returned. Returns null when nothing matches or the action type is not an EmptyAction.
    /// </summary>
    internal EmptyAction CreateAction(string actionName, DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls.ControlBase control)
    {
      EmptyAction emptyAction = null;

      foreach (ActionInfo actionInfo in _actionInfos)
      {        
        if (actionInfo.GetActionName() == actionName)
        {
          emptyAction = Activator.CreateInstance(actionInfo.GetAction()) as EmptyAction;
          if (emptyAction != null)
          {
            emptyAction.Databind(control, actionInfo);
          }
        }
      }

      return emptyAction;
    }
  }

  /// <summary>
  /// An empty action.
  /// </summary>
  public class EmptyAction : ICloneable
  {
    #region Members

    private ActionInfo _actionInfo;
    private Control _control;
    private string _name;
    private string _actionInfoName;

    /// <summary>
    /// These exact markers frame the saved text, and LoadFromString looks for them.
    /// </summary>
    readonly string _ACTIONPROPERTYNAME = "ActionPropertyName:";
    readonly string _DATA = ";DATA:";

    #endregion

    protected EmptyAction()
    {
    }

    public Control Control
    {
      get { return _control; }
      protected set { _control = value; }
    }

    public string Name
    {
      get { return _name; }
      protected set { _name = value; }
    }

    /// <summary>
    /// Gets or sets the name of the trigger.
    /// </summary>
    /// <remarks>
    /// Note that the name could be empty if the trigger is not set.
    /// </remarks>
    protected string ActionInfoName
    {
      get { return _actionInfoName; }
      set { _actionInfoName = value; }
    }

    /// <summary>
    /// Gets the action info.
    /// </summary>
    /// <returns>
    /// Returns an ActionInfo object or null.
    /// </returns>
    public virtual ActionInfo ActionInfo
    {
      get { return _actionInfo; }
      // Keeps ActionInfoName in step so SaveToString writes the unique name; null sets an empty
      // name.
      set
      {
        _actionInfo = value;
        if (_actionInfo != null)
        {
          ActionInfoName = _actionInfo.GetUniqueName();
        }
        else
        {
          ActionInfoName = string.Empty;
        }
      }
    }

    public PropertyInfo PropertyInfo
    {
      get
      {
        if (ActionInfo != null)
        {
          return ActionInfo.PropertyInfo;
        }
        return null;
      }
    }

    public virtual void Excecute(TriggerEventArgs triggerEventArgs)
    {
    }

    public virtual void Restore()
    {
    }

    public virtual Control GetActionEditControl()
    {
      return null;
    }

    /// <summary>
    /// A ChangePictureAction with no image gives "ActionPropertyName:" + unique name +
    /// ";DATA:Image:". Null subclass data adds nothing after the marker.
    /// </summary>
    public virtual string SaveToString()
    {
      StringBuilder builder = new StringBuilder();

      builder.Append(_ACTIONPROPERTYNAME);
      builder.Append(ActionInfoName);

      builder.Append(_DATA);
      string data = SaveDataToString();
      if (data != null)
      {
        builder.Append(data);
      }

      return builder.ToString();
    }
    
    /// <summary>
    /// Expects the header at the start and a ";DATA:" marker, otherwise Substring throws. Only the
    /// name is restored, and ActionInfo stays null until Databind(Control) runs.
    /// </summary>
    public virtual void LoadFromString(string actionString)
    {
      //Remove constant header
      actionString = actionString.Substring(_ACTIONPROPERTYNAME.Length);
      ActionInfoName = actionString.Substring(0, actionString.IndexOf(_DATA));

      actionString = actionString.Substring(actionString.IndexOf(_DATA) + _DATA.Length);

      LoadDataFromString(actionString);
    }
    
    /// <summary>
    /// Writes the field directly rather than through the setter, so the stored name survives even
    /// when the factory finds no match and returns null.
    /// </summary>
    public virtual void Databind(Control control)
    {
      Control = control;

      if (_actionInfoName != null)
      {
        //Find the attribute that had the name
        _actionInfo = ActionInfoFactory.GetFactory(control).GetActionInfo(_actionInfoName);
      }
    }

    /// <summary>
    /// Used by the factory for new actions; going through the setter also fills ActionInfoName.
    /// </summary>
    internal void Databind(DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls.ControlBase control, ActionInfo actionInfo)
    {
      Control = control;
      ActionInfo = actionInfo;
    }
    
    protected virtual string SaveDataToString()
    {
      return null;
    }
    
    protected virtual void LoadDataFromString(string actionString)
    {
    }

    public override string ToString()
    {
      return this.GetType().Name;
    }

    /// <summary>
    /// CloneData supplies the subclass copy, then the base fields are copied onto it, so overrides
    /// only copy their own data. The Control and ActionInfo references are shared. The ActionInfo
    /// setter runs last, so if the source has a null ActionInfo, the clone's ActionInfoName is
    /// empty.
    /// </summary>
    public virtual object Clone()
    {
      EmptyAction emptyAction = CloneData();

      if (emptyAction == null)
      {
        emptyAction = new EmptyAction();
      }

      emptyAction.ActionInfoName = ActionInfoName;
      emptyAction.ActionInfo = ActionInfo;
      emptyAction.Control = Control;

      return emptyAction;
    }

    protected virtual EmptyAction CloneData()
    {
      return null;
    }
  }
}
