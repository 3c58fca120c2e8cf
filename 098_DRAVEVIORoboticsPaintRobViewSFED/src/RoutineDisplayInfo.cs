/*
 * Holds the display state of one routine: its name, whether it is hidden, whether it is expanded,
 * and the state of each of its seams, created on demand by name.
 */
using System.Collections.Generic;
using System.Linq;

namespace DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents
{
    public class RoutineDisplayInfo
    {
        private string _name;
        private bool _isHidden;
        /// <summary>
        /// Routines start out expanded and not hidden.
        /// </summary>
        private bool _isExpanded = true;

        public RoutineDisplayInfo(string name)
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

        public bool IsHidden
        {
            get { return _isHidden; }
            set { _isHidden = value; }
        }

        /// <summary>
        /// One entry per distinct seam name, kept in the order the names were first requested.
        /// </summary>
        private readonly List<SeamDisplayInfo> _seams = new List<SeamDisplayInfo>();

        /// <summary>The seam's display state by name, made on first use.</summary>
        public SeamDisplayInfo FindOrCreateSeam(string name)
        {
            // Uses a linear search with exact, case-sensitive name matching, so "Seam1" and
            // "seam1" get separate entries.
            SeamDisplayInfo seam = _seams.FirstOrDefault(s => s.Name == name);
            if (seam == null)
            {
                seam = new SeamDisplayInfo(name);
                _seams.Add(seam);
            }
            return seam;
        }
    }
}
