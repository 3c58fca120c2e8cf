/*
 * Carries one UI instruction change event. Unpack copies the stack URL, event type, message,
 * execution level, instruction and task name from the Rapid adapter's unpacked event data. The
 * numeric event and level codes are cast straight to UIInstructionEventType and ExecutionLevel
 * without range checks. Before Unpack runs, every string is null.
 */
namespace DRAVEVIO.Robotics.Controllers.Internal
{
    using DRAVEVIO.Robotics.Controllers;
    using DRAVEVIO.Robotics.Controllers.RapidDomain;

    internal class UIInstructionInternalChangedEventArgs : ControllerEventArgs
    {
        private string _instruction;
        private string _message;
        private ExecutionLevel _execlevel;
        private string _task;
        private string _url;
        private UIInstructionEventType _eventType;

        public UIInstructionInternalChangedEventArgs()
        {
        }

        /// <summary>
        /// UIInstruction's subscription wrapper calls this during the adapter callback, before it
        /// invokes the caller's handler.
        /// </summary>
        internal void Unpack(Adapters.Rapid adapter)
        {
            Adapters.UIInstructionEventData data = adapter.UnpackUIInstructionEvent();
            this._url = data._stackUrl;
            this._eventType = (UIInstructionEventType) data._eventMsg;
            this._message = data._message;
            this._execlevel = (ExecutionLevel) data._execLevel;
            this._instruction = data._instruction;
            this._task = data._task;
        }

        internal string Instruction
        {
            get
            {
                return this._instruction;
            }
        }

        internal string TaskName
        {
            get
            {
                return this._task;
            }
        }

        internal string StackUrl
        {
            get
            {
                return this._url;
            }
        }

        internal UIInstructionEventType EventType
        {
            get
            {
                return this._eventType;
            }
        }

        internal ExecutionLevel ExecLevel
        {
            get
            {
                return this._execlevel;
            }
        }

        internal string Message
        {
            get
            {
                return this._message;
            }
        }
    }
}
