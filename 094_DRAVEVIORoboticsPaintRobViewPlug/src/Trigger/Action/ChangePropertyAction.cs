using System;
using System.ComponentModel;
using System.Reflection;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Trigger.UI;
using System.Windows.Forms;
using System.Text;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Trigger.Action
{

	/// <summary>
	/// An action that changes the the value of a property of a control.
	/// </summary>
  public class ChangePropertyAction : EmptyAction
	{
		object _actionValue;
    object _defaultValue;
    bool _defaultCaptured;


    /// <summary>
    /// Constructor.
    /// </summary>
    public ChangePropertyAction()
    {
      Name = "Change";
    }

    /// <summary>
    /// Gets or sets the action value.
    /// </summary>
    public object ActionValue
    {
      get { return this._actionValue; }
      internal set { this._actionValue = value; }
    }

    /// <summary>
    /// Excecute the ChangePropertyAction.
    /// </summary>
    /// <param name="triggerEventArgs"> The eventargs that are passed up from procdure that started the Action</param>
    public override void Excecute(TriggerEventArgs triggerEventArgs)
    {
        Control.BeginInvokeCheckDisposed(() =>
        {
            if (PropertyInfo != null)
            {
                if (!_defaultCaptured)
                {
                    _defaultValue = PropertyInfo.GetValue(Control, null);
                    _defaultCaptured = true;
                }
                // The value is set through reflection on the UI thread, so its type must match the
                // property type.
                PropertyInfo.SetValue(Control, ActionValue, null);
            }
        });
    }

    /// <summary>
    /// Restore the Action.
    /// </summary>
    public override void Restore()
    {
        Control.BeginInvokeCheckDisposed(() =>
        {
            if (PropertyInfo != null)
            {
                // Restores the value captured before the first change; does nothing if none was captured.
                if (_defaultCaptured)
                    PropertyInfo.SetValue(Control, _defaultValue, null);
            }
        });
    }

    /// <summary>
    /// Databind the ChangePropertyAction.
    /// </summary>
    /// <param name="control">The Control that is assiciated with the ChangePropertyAction.</param>
    public override void Databind(Control control)
    {
      base.Databind(control);

      // The original value is read asynchronously, so a Restore queued before this delegate runs
      // still sees the old default.
      Control.BeginInvokeCheckDisposed(() => {
        if (PropertyInfo != null)
        {
          _defaultValue = PropertyInfo.GetValue(Control, null);
          _defaultCaptured = true;
        }
      });
    }

    /// <summary>
    /// Clones the action.
    /// </summary>
    /// <returns>The cloned action.</returns>
    protected override EmptyAction CloneData()
    {
      ChangePropertyAction emptyAction = new ChangePropertyAction();
      
      // The clone keeps the captured default value.
      emptyAction.ActionValue = ActionValue;
      emptyAction._defaultValue = _defaultValue;
      emptyAction._defaultCaptured = _defaultCaptured;
      return emptyAction;
    }

    /// <summary>
    /// Gets the controls for editing this class.
    /// </summary>
    /// <returns>The controls for editing this class.</returns>
    public override Control GetActionEditControl()
    {
      ChangePropertyActionControl control = new ChangePropertyActionControl();
      control.Databind(this);

      return control;
    }

    protected override string SaveDataToString()
    {
      StringBuilder builder = new StringBuilder();

      // Format: "ActionValueTypeConverter:<type>ActionValue:<value>"; a null value leaves both
      // parts empty.
      builder.Append("ActionValueTypeConverter:");
      if(ActionValue != null)
        builder.Append(new TypeTypeConverter().ConvertToString(ActionValue.GetType()));

      builder.Append("ActionValue:");
      if (ActionValue != null)
        builder.Append(TypeDescriptor.GetConverter(ActionValue.GetType()).ConvertToString(ActionValue));


      return builder.ToString();
    }

    protected override void LoadDataFromString(string actionString)
    {
      // "ActionValue:" is searched only after the converter prefix has been cut off; otherwise it
      // would match inside "ActionValueTypeConverter:".
      actionString = actionString.Substring(actionString.IndexOf("ActionValueTypeConverter:") + "ActionValueTypeConverter:".Length);
      string actionValueTypeConverter = actionString.Substring(0, actionString.IndexOf("ActionValue:"));
      actionString = actionString.Substring(actionString.IndexOf("ActionValue:") + "ActionValue:".Length);

      // An empty type or value leaves ActionValue unchanged, so a saved empty string does not
      // round-trip.
      if (actionValueTypeConverter != "" && actionString != "")
      {        
        System.Type actionValueType = new TypeTypeConverter().ConvertFromString(actionValueTypeConverter) as System.Type;
        ActionValue = TypeDescriptor.GetConverter(actionValueType).ConvertFromString(actionString);
      }
    }

  }
}
