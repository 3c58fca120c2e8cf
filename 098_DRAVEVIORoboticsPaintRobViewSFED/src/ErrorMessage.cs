/*
 * Carries one error report, with identifier, message, line, column and level all set once in the
 * constructor behind private setters.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents
{
    public class ErrorMessage
    {
        /// <summary>
        /// The initializer is always overwritten by the constructor, whose level parameter also
        /// defaults to 1.
        /// </summary>
        public int Level { get; private set; } = 1;
        public ErrorMessage(string errorId, string message, int line, int column, int level = 1)
        {
            ErrorId = errorId;
            Message = message;
            Level = level;
            Line = line;
            Column = column;
        }
        public string ErrorId { get; private set; }
        public string Message { get; private set; }
        public int Line { get; private set; }
        public int Column { get; private set; }
    }
}
