/*
 * Creates IPS error messages, each with code "IPS001", tagged with the file name last passed to
 * SetFile. That name is static, so it is shared by all callers, and it starts as "N/a".
 */
namespace Dravevio.Robotics.Parsers.ips
{
    internal class ErrorMessageFactory
    {
        private static string _currentFile = "N/a";

        public static ErrorMessage Create(string message, Antlr4.Runtime.IToken start)
        {
            return new ErrorMessage("IPS001", _currentFile, message, start);
        }
        /// <summary>
        /// The level defaults to 1 when not given.
        /// </summary>
        public static ErrorMessage Create(string message, int line, int column, int level = 1)
        {
            return new ErrorMessage("IPS001", _currentFile, message, line, column, level);
        }

        public static ErrorMessage Create(string message, Antlr4.Runtime.IToken start, int level)
        {
            return new ErrorMessage("IPS001", _currentFile, message, start, level);
        }

        internal static void SetFile(string file)
        {
            _currentFile = file;
        }
    }
}
