using System;
using System.Reflection;
using System.Runtime.Remoting;
using System.Text;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Trigger.Action;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Trigger
{

	/// <summary>
	/// The trigger that handles the event and the related action.
	/// </summary>
	public class Event
	{
		DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Trigger.Action.EmptyAction _action;
		EventList _eventList;
		Control _control;
		string _eventName;

    /// <summary>
    /// The constructor.
    /// </summary>
    public Event()
    {
    }

		/// <summary>
		/// A trigger.
		/// </summary>
		/// <param name="action">The action to excecute when the event occurs.</param>
		/// <param name="eventName">The name of the event.</param>
		public Event(Action.EmptyAction action, string eventName)
		{
			_eventName = eventName;
			Action = action;
		}

    /// <summary>
    /// Gets or sets the event name.
    /// </summary>
    public string EventName
    {
      get { return this._eventName; }
      internal set { this._eventName = value; }
    }

    /// <summary>
    /// Gets or sets the action for the trigger.
    /// </summary>
    public Action.EmptyAction Action
    {
      get { return this._action; }
      protected set { this._action = value; }
    }

    /// <summary>
    /// Binds the control.
    /// </summary>
    /// <param name="control">The control.</param>
    /// <param name="eventList">The eventlist.</param>
    public void Databind(Control control, EventList eventList)
    {
      _eventList = eventList;
      _control = control;

      if (this.Action != null)
      {
        this.Action.Databind(control);
      }

      if (eventList != null)
      {
        SetupTriggers();
      }
    }

    /// <summary>
    /// Setups the event handler.
    /// </summary>
    private void SetupTriggers()
    {
      // Without an event name no handler is attached, and the action never runs from a click.
      if (string.IsNullOrEmpty(_eventName))
      {
        return;
      }

      // Subscribes on the UI thread. Each call adds another handler, so binding twice runs the
      // action twice per click.
      _control.BeginInvokeCheckDisposed(() =>
      {
        switch (_eventName)
        {
          case "CLICK":
            _control.Click += ClickHandler;
            break;
          case "DOUBLECLICK":
            _control.DoubleClick += ClickHandler;
            break;
          default:
            break;
        }
      });
    }

    /// <summary>
    /// Clickhandler.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The eventargs.</param>
    private void ClickHandler(object sender, EventArgs e)
    {
      if (this.Action != null)
      {
        this.Action.Excecute(new TriggerEventArgs(e));
      }
    }

		/// <summary>
		/// Returns a string that represent the trigger.
		/// </summary>
		/// <param name="trigger">The trigger to save.</param>
		/// <returns>The string that represents the trigger.</returns>
		internal static string Save(Event trigger)
		{
			StringBuilder builder = new StringBuilder();

			// Format: ";Action:<assembly>;<type>;<action data>;EVENTNAME:<name>". With no action
			// the two separators keep the fields empty.
			builder.Append(";Action:");
			if (trigger.Action != null)
			{
				// Appends the Assembly object's ToString, which gives its full name, so
				// Assembly.Load can read it back.
				builder.Append(trigger.Action.GetType().Assembly);
				builder.Append(";");
				builder.Append(trigger.Action.GetType().FullName);
				builder.Append(";");
				builder.Append(trigger.Action.SaveToString());
			}
			else
			{
				builder.Append(";");
				builder.Append(";");
			}

      builder.Append(";EVENTNAME:");
      builder.Append(trigger.EventName);

			return builder.ToString();
		}

		/// <summary>
		/// Loads a trigger from a string.
		/// </summary>
		/// <param name="triggerString">The string to load.</param>
		/// <returns>The loaded trigger.</returns>
    internal static Event LoadFromString(string triggerString)
		{
      Event trigger = new Event();

			triggerString = triggerString.Substring(triggerString.IndexOf(";Action:") + ";Action:".Length);
			// The assembly and type names are split at the first ';', so neither may contain one.
			string assemblyName = triggerString.Substring(0, triggerString.IndexOf(";"));
			triggerString = triggerString.Substring(triggerString.IndexOf(";") + 1);
			string typeName = triggerString.Substring(0, triggerString.IndexOf(";"));
			triggerString = triggerString.Substring(triggerString.IndexOf(";") + 1);
			// Cuts at the first ";EVENTNAME:", so action data containing that text would be cut
			// short.
			string actionString = triggerString.Substring(0, triggerString.IndexOf(";EVENTNAME:"));


			if (assemblyName != "" && typeName != "")
			{
				// Throws when the type is missing. A non-EmptyAction or abstract type is skipped
				// silently, leaving Action null.
				System.Type actionType = Assembly.Load(assemblyName).GetType(typeName, true);
				if (typeof(DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Trigger.Action.EmptyAction).IsAssignableFrom(actionType) && !actionType.IsAbstract)
				{
					trigger.Action = Activator.CreateInstance(actionType) as DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Trigger.Action.EmptyAction;
					if (trigger.Action != null)
					{
						trigger.Action.LoadFromString(actionString);
					}
				}
			}
      // Everything after the marker becomes the event name.
      trigger.EventName = triggerString.Substring(triggerString.IndexOf(";EVENTNAME:") + ";EVENTNAME:".Length);

			return trigger;		
		}
	}
}
