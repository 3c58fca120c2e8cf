using System.Drawing;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;

namespace DRAVEVIO.Robotics.Paint.RobView.DefaultSelectors
{
    /// <summary>
    /// A selector the main window can show in its selector area: the control to pop up, the image
    /// and tooltip of its menu button, and whether anything is selected.
    /// </summary>
    public interface IBaseGUISelector
    {
        Control SelectorControl { get; }
        Image ButtonImage { get; }
        string ToopTipText { get; }
        void InitSelector(IPlantStructure plantStructure);
        bool EmptySelection();
    }
}
