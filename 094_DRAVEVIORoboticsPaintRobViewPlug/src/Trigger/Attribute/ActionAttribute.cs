using System.Reflection;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Trigger.Attribute
{
    /// <summary>
    /// Marks a control property as a target of trigger actions; <see cref="Action"/> is the
    /// EmptyAction type that the trigger editor creates for it.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Property, AllowMultiple = true, Inherited = true)]
    public abstract class ActionAttribute : System.Attribute
    {
        protected ActionAttribute(System.Type action)
        {
            Action = action;
        }

        public System.Type Action { get; private set; }

        public string GetTypeName()
        {
            return GetType().Name;
        }

        /// <summary>The name the trigger editor shows for this action on the given property.</summary>
        public virtual string GetName(PropertyInfo propertyInfo)
        {
            return propertyInfo != null ? propertyInfo.Name : string.Empty;
        }
    }

    /// <summary>
    /// A trigger may set the marked property to a chosen value.
    /// </summary>
    public class ChangePropertyActionAttribute : ActionAttribute
    {
        public ChangePropertyActionAttribute()
            : this(string.Empty)
        {
        }

        public ChangePropertyActionAttribute(string description)
            : base(typeof(Action.ChangePropertyAction))
        {
            Description = description;
        }

        public string Description { get; private set; }

        public override string GetName(PropertyInfo propertyInfo)
        {
            return "Change " + base.GetName(propertyInfo);
        }
    }
}
