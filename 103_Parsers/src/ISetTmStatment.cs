/*
 * Declares what a parsed statement exposes: signal name, value, time step, flags, source location,
 * comment texts, code lines and code-text input.
 */
using System.Collections.Generic;

namespace Parsers
{
    public interface ISetTmStatment
    {
        IEnumerable<string> GetComments();

        bool SignalNameIsVariable { get; }
        string SignalName { get; }
        double DtTime { get; }
        double Value { get; }
        bool WaitFlag { get; }
        bool ResetFlag { get; }
        Location Location { get; }
        void AddCodeText(string codeText);

        IEnumerable<string> GetCodeLines();
    }
}
