/*
 * Adds the paint material and a paint-domain error flag to the base process data. Position,
 * program, module and accuracy go straight to the base constructor, and the two extra values are
 * only stored and exposed.
 */
using Microsoft.Xna.Framework;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;


namespace DRAVEVIO.Robotics.Paint.RobView.DrawableComponents
{
    public class PaintProcessData : ProcessData
    {
        private IMaterial _material;
        private bool _paintDomainError; // Paint process domain signalled an error, most probable cause is lack of paint code/material

        /// <summary>
        /// The material is stored as given, so it may be null when the domain error flag is set.
        /// </summary>
        public PaintProcessData(IMaterial material, Vector3 position, IProgram program, IModule module, bool paintDomainError, bool accurateData):
            base(position, program, module, accurateData)
        {
            _material = material;
            _paintDomainError = paintDomainError;
        }

        public IMaterial Material
        {
            get { return _material; }
        }

        public bool IsPaintDomainError
        {
            get { return _paintDomainError; }
        }
    }
}
