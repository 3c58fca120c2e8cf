/*
 * Holds one parser diagnostic: an id, the file path, the message text, a level and a position. The
 * position comes either from an ANTLR token, read afresh on each Line access, or from an explicit
 * line and column. The token constructors never set Column, so it stays 0 for them. Level is 1
 * unless a constructor passes another value.
 */
using Antlr4.Runtime;

namespace Dravevio.Robotics.Parsers
{
    public class ErrorMessage
    {
        private int _line;
        private IToken start;

        public int Level { get; private set; } = 1;

        public ErrorMessage(string errorId, string filePath, string message, IToken start)
        {
            ErrorId = errorId;
            FilePath = filePath;
            Message = message;
            this.start = start;
        }
        public ErrorMessage(string errorId, string filePath, string message, int line, int column, int level = 1)
        {
            FilePath = filePath;
            ErrorId = errorId;
            Level = level;
            Message = message;
            _line = line;
            Column = column;
        }
        public ErrorMessage(string errorId, string filePath, string message, IToken start, int level)
        {
            ErrorId = errorId;
            FilePath = filePath;
            Level = level;
            Message = message;
            this.start = start;
        }

        public int Line
        {
            get
            {
                if (start != null)
                {
                    return start.Line;
                }
                else
                    return _line;
            }
        }

        public string Message { get; private set; }

        public int Column { get; private set; }

        public string FilePath { get; set; }

        public string ErrorId { get; private set; }
    }


}
