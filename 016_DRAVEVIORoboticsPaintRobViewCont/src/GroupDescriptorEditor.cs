using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls.GUI;
using System.Drawing.Design;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls.DataServerGroup
{
    /// <summary>
    /// A custom GroupDescriptor editor to make life easier for the user.
    /// </summary>
    public class GroupDescriptorEditor : ExpandingObjectEditor<GroupDescriptor>
    {
        public GroupDescriptorEditor()
        {
            // The first viewer has an empty title and property name, unlike the two named viewers
            // that follow.
            AddCategoryViewer("", "");
            AddCategoryViewer(new TagContainerEditor(), "Active Tags", "ActiveTags");
            AddCategoryViewer(new RuntimeOverrideTagContainerEditor(), "RuntimeOverride Tags", "RuntimeOverrideTags");
        }
    }
}
