using System;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Attributes;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls.Attributes
{
    /// <summary>
    /// Marks a class as a user-screen control: its toolbox name, category and vendor.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class ControlInfo : Attribute
    {
        public ControlInfo(string controlName, string category)
            : this(controlName, category, (string)null)
        {
        }

        public ControlInfo(string controlName, string category, string vendor)
        {
            ControlName = controlName;
            Category = category;
            Vendor = vendor;
        }

        public ControlInfo(string controlName, string category, Vendors vendor)
            : this(controlName, category, vendor.ToString())
        {
        }

        public string ControlName { get; private set; }

        public string Category { get; private set; }

        public string Vendor { get; private set; }
    }

    /// <summary>
    /// Shows (true) or hides (false) a property in the user-screen designer; a property without
    /// it counts as hidden.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Event, AllowMultiple = false, Inherited = true)]
    public class DesignerVisible : Attribute
    {
        public static readonly DesignerVisible Default = new DesignerVisible(false);

        public DesignerVisible(bool visible)
        {
            Visible = visible;
        }

        public bool Visible { get; private set; }

        public override bool Equals(object obj)
        {
            DesignerVisible other = obj as DesignerVisible;
            return other != null && other.Visible == Visible;
        }

        public override int GetHashCode()
        {
            return Visible.GetHashCode();
        }

        public override bool IsDefaultAttribute()
        {
            return Equals(Default);
        }
    }

    /// <summary>
    /// Marks a control or component that is not saved with the user screen.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class DoNotPersist : Attribute
    {
    }
}
