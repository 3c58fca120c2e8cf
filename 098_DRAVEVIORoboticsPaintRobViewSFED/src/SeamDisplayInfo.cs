/*
 * Keeps a mutable name and expanded state for one display item; a new instance starts expanded
 * because _isExpanded is initialized to true.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents
{
    public class SeamDisplayInfo
    {
        private string _name;
        private bool _isExpanded = true;
        public SeamDisplayInfo(string name)
        {
            _name = name;
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        public bool IsExpanded
        {
            get { return _isExpanded; }
            set { _isExpanded = value; }
        }
    }
}
