/*
 * A named motion path holding robot targets and brush path entries. Assigning RobTargets also
 * rebuilds PointVertices, one black vertex per target in the same order. Until that setter runs,
 * PointVertices is null.
 */
using DRAVEVIO.Robotics.Paint.Rapid;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.Paint.RobView.DrawableComponents
{
    public class MotionPath
    {
        private string _name;
        private VertexPositionColor[] _pointVertices;
        /// <summary>
        /// Starts empty and can be replaced as a whole through BrushPaths.
        /// </summary>
        List<BrushPathInfo> _brushPaths = new List<BrushPathInfo>();
        List<RobTarget> _robTargets = new List<RobTarget>();

        public MotionPath()
        {
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public VertexPositionColor[] PointVertices
        {
            get { return _pointVertices; }
        }

        public List<BrushPathInfo> BrushPaths
        {
            get { return _brushPaths; }
            set { _brushPaths = value; }
        }

        public List<RobTarget> RobTargets
        {
            get { return _robTargets; }
            set 
            {
                _robTargets = value;
                // Vertices are rebuilt only on assignment, so adding to or editing the returned
                // list leaves PointVertices unchanged.
                _pointVertices = new VertexPositionColor[_robTargets.Count];
                for(int i = 0; i < _robTargets.Count; i++)
                {
                    _pointVertices[i] = new VertexPositionColor(_robTargets[i].Position, Color.Black);
                }
            }
        }
    }
}
