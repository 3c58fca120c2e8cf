/*
 * Copies a UI instruction event from the controller into event args, translating its event type
 * and taking the task name from the stack url.
 */
using System;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using RobotStudio.Services.RobApi;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
    /// <summary>
    /// Event args for UI instruction event.
    /// </summary>
    internal class UIInstructionChangedInternalEventArgs : ControllerEventArgs
    {
        string _stackUrl;
        string _instruction;
        UIInstructionEventType _eventType;
        RobExecutionLevel _execlevel;
        string _message;
        string _task;

        /// <summary>
        /// Default ctor.
        /// </summary>
        public UIInstructionChangedInternalEventArgs() { }

        internal UIInstructionChangedInternalEventArgs(RobUIInstructionEvent uiEvent)
        {
            _instruction = uiEvent.Instruction;
            // Takes the second '/'-separated segment: "/A/B" gives "A" and "x/y/z" gives "y"; a
            // url with no '/' throws IndexOutOfRangeException.
            _task = uiEvent.StackUrl.Split('/')[1];
            _stackUrl = uiEvent.StackUrl;
            _execlevel = uiEvent.ExecutionLevel;
            _message = uiEvent.Message;

            switch (uiEvent.EventType)
            {
                case RobUIInstructionEventType.Send: _eventType = UIInstructionEventType.Send; break;
                case RobUIInstructionEventType.Post: _eventType = UIInstructionEventType.Post; break;
                case RobUIInstructionEventType.Abort: _eventType = UIInstructionEventType.Abort; break;
                // Any event type other than Send, Post and Abort becomes Undefined.
                default: _eventType = UIInstructionEventType.Undefined; break;
            }
        }

        internal string Instruction => _instruction;

        internal string TaskName => _task;

        internal string StackUrl => _stackUrl;

        internal UIInstructionEventType EventType => _eventType;

        /// <summary>
        /// A plain numeric cast, so the two enums must keep matching underlying values.
        /// </summary>
        internal ExecutionLevel ExecLevel => (ExecutionLevel)_execlevel;

        internal string Message => _message;
    }
}
