using System;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using Adapters;

namespace Internal
{
    internal class UIInstructionInternalChangedEventArgs : ControllerEventArgs
    {
        #region Private fields

        private String _url;

        private UIInstructionEventType _eventType;
        private ExecutionLevel _execlevel;
        private String _message;
        private String _instruction;
        private String _task;

        #endregion

        #region Constructors

        public UIInstructionInternalChangedEventArgs()
        {
        }

        #endregion

        #region Internal members

        internal String Instruction
        {
            get
            {
                return _instruction;
            }
        }

        internal String TaskName
        {
            get
            {
                return _task;
            }
        }

        internal String StackUrl
        {
            get
            {
                return _url;
            }
        }

        internal UIInstructionEventType EventType
        {
            get
            {
                return _eventType;
            }
        }

        internal ExecutionLevel ExecLevel
        {
            get
            {
                return _execlevel;
            }
        }

        internal String Message
        {
            get
            {
                return _message;
            }
        }

        internal void Unpack(Rapid adapter)
        {
            // This must be called while handling a UI instruction event, because it reads that
            // event's data from the adapter.
            UIInstructionEventData data = adapter.UnpackUIInstructionEvent();
            _url = data._stackUrl;
            // The raw event and level codes are cast straight to enums, so values the enums do not
            // define pass through unchecked.
            _eventType = (UIInstructionEventType)data._eventMsg;
            _message = data._message;
            _execlevel = (ExecutionLevel)data._execLevel;
            _instruction = data._instruction;
            _task = data._task;
        }

        #endregion
    }
}
