/*
 * Plain data holders for one parsed API response: a status with message and code, the parsed
 * state, a title, the base URL the response came from and an arrival time in ticks. Callers such
 * as the symbol, task and variable domains read State and BaseUrl from it. The exception types let
 * callers tell parse failures, missing resources and invalid resources apart.
 */
using DRAVEVIO.Robotics.RobApi2.Parser;

namespace DRAVEVIO.Robotics.RobApi2.Parser
{
    using System;

    /// <summary>
    /// Filled in by the parser and passed to subscription callbacks and domain readers; State is
    /// cast by callers to the concrete state they expect.
    /// </summary>
    public class AppState
    {
        /// <summary>
        /// Status of the AppState, when an error occurs, 
        /// the status should instantiated with message,
        /// and code.
        /// </summary>
        public AppStateStatus Status { get; set; }
        public State State { get; set; }
        public string Title { get; set; }
        public string BaseUrl { get; set; }
        public long ArrivalTimeTicks { get; set; }
    }

    /// <summary>
    /// Internal, so only parser code can raise it; the inner-exception overload keeps the original
    /// cause.
    /// </summary>
    internal class AppStateParserException : Exception
    {
        public AppStateParserException(string message) : base(message) { }
        public AppStateParserException(string message, Exception inner) : base(message, inner) { }
    }

    public class AppStateStatus
    {
        public string Message { get; set; }
        public int Code { get; set; }
    }


    public class ResourceNotFoundException : Exception
    {
        public ResourceNotFoundException(string message) : base(message) { }

        public ResourceNotFoundException(string message, Exception inner) : base(message, inner) { }
    }

    public class InvalidResourceException : Exception
    {
        public InvalidResourceException(string message) : base(message) { }

        public InvalidResourceException(string message, Exception inner) : base(message, inner) { }
    }
}
