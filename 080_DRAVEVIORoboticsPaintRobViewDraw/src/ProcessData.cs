/*
 * Immutable record of where a process event happened: a position, the program and module involved,
 * and whether the data came from the program database. Values are set only by the constructor.
 * ProgramEvent reads AccurateData to decide whether an event counts as a process event.
 */
using Microsoft.Xna.Framework;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;


namespace DRAVEVIO.Robotics.Paint.RobView.DrawableComponents
{
    public class ProcessData
    {
        private Vector3 _position;
        private IProgram _program;
        private bool _accurateData; // All data is retrieved from program database, this is accurate data
        private IModule _module;

        public Vector3 Position
        {
            get { return _position; }
        }

        public IProgram Program
        {
            get { return _program; }
        }

        public IModule Module
        {
            get { return _module; }
        }

        public bool AccurateData
        {
            get { return _accurateData; }
        }

        /// <summary>
        /// References are stored without checks, so program or module may be null.
        /// </summary>
        public ProcessData(Vector3 position, IProgram program, IModule module, bool accurateData)
        {
            _position = position;
            _program = program;
            _module = module;
            _accurateData = accurateData;
        }
    }
}
