namespace DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents
{
    /// <summary>
    /// Contains a pointer to a specific instruction in the path.
    /// </summary>
    public class ModuleLocation
    {
        string _routineName;
        int _moveInstructionNumber;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="routineName">The name of the routine containing the instruction.</param>
        /// <param name="moveInstructionNumber">The index of the instruction in the routine.</param>
        public ModuleLocation(
            string routineName,
            int moveInstructionNumber)
        {
            _routineName = routineName;
            _moveInstructionNumber = moveInstructionNumber;
        }

        public string RoutineName
        {
            get { return _routineName; }
        }

        /// <summary>
        /// The setter is internal so that index renumbering stays within this assembly.
        /// </summary>
        public int MoveInstructionNumber
        {
            get { return _moveInstructionNumber; }
            internal set { _moveInstructionNumber = value; }
        }

        public override string ToString()
        {
            // For example, routine "main" and number 3 format as "main [#3]".
            return string.Format("{0} [#{1}]", _routineName, _moveInstructionNumber);
        }
    }
}
