/*
 * Drives a virtual controller the way a panel would: it changes the operating mode, requests state
 * changes and sets the enable device. Attach is the only way to create one, and it rejects
 * controllers that are not virtual. A mode change runs as the controller's task exposed through
 * Begin/End, and ChangeMode waits on its handle and then calls EndChangeOperatingMode so failures
 * surface. A state change returns a VirtualPanelAsyncResult that watches StateChanged.
 */
using System;
using System.Threading.Tasks;
using Adapters;
using DRAVEVIO.Robotics.Controllers.Internal;
using DRAVEVIO.Robotics.Controllers.Properties;

namespace DRAVEVIO.Robotics.Controllers
{
    public sealed class VirtualPanel : MarshalByRefObject, IDisposable
    {
        #region Constructor

        private VirtualPanel(Controller controller)
        {
            _controller = controller;

            ControllerInternal internalContrller = controller.InternalController;
            _adapter = internalContrller.ControllerAdapter;
        }

        /// <summary>
        /// The finalizer passes false, so it only clears the acknowledge flag and never touches the
        /// adapter or the controller.
        /// </summary>
        ~VirtualPanel()
        {
            Dispose(false);
        }

        #endregion

        #region Attach

        public static VirtualPanel Attach(Controller controller)
        {
            if (!controller.IsVirtual)
            {
                throw new VirtualPanelAttachFailedException(Resources.VirtualPanelControllerIsNotVirtual);
            }

            return new VirtualPanel(controller);
        }

        #endregion

        #region AcknowledgeModeChanges

        [Obsolete("VirtualPanel.ChangeMode() always acknowledges mode changes automatically.")]
        public bool AcknowledgeModeChanges
        {
            get { return _ack; }
            set { _ack = value; }
        }

        #endregion

        #region BeginChangeOperatingMode

        public IAsyncResult BeginChangeOperatingMode(ControllerOperatingMode newMode, AsyncCallback callback,
                                                     object state)
        {
            ControllerOperatingMode opmode = _controller.OperatingMode;

            // Cannot switch between Auto and ManualFullSpeed directly.
            if ((opmode == ControllerOperatingMode.Auto && newMode == ControllerOperatingMode.ManualFullSpeed) ||
                (opmode == ControllerOperatingMode.ManualFullSpeed && newMode == ControllerOperatingMode.Auto))
            {
                throw new InvalidOperationException(string.Format(Resources.VirtualPanelBadControllerMode, opmode,
                                                                  newMode));
            }

            // The mode check runs before the task starts, so a rejected Auto/ManualFullSpeed
            // request throws synchronously rather than through the returned result.
            var task = _controller.ChangeModeAsync(newMode);

            return task.AsApm(callback, state);
        }

        #endregion

        #region BeginChangeState

        public IAsyncResult BeginChangeState(ControllerState newState, AsyncCallback callback)
        {
            ControllerState controllerstate = _controller.State;

            // The result is built first so that its StateChanged handler is attached before the
            // controller begins the change; otherwise a state report raised quickly could be
            // missed. No caller state object is accepted, so AsyncState is null.
            var result = new VirtualPanelAsyncResult(_controller, callback, newState);
            _controller.BeginChangeState(newState);

            return result;
        }

        #endregion

        #region ChangeMode

        public void ChangeMode(ControllerOperatingMode newMode)
        {
            // The default wait is 60000 ms, which is 60 seconds.
            ChangeMode(newMode, 60000);
        }

        public void ChangeMode(ControllerOperatingMode newMode, int timeout)
        {
            IAsyncResult result = BeginChangeOperatingMode(newMode, null, null);

            // On timeout a TimeoutException is thrown, and this code does not cancel the pending
            // mode change. A timeout of -1 waits without limit.
            if (!result.AsyncWaitHandle.WaitOne(timeout, false))
            {
                throw new TimeoutException();
            }

            EndChangeOperatingMode(result);
        }

        public void ChangeMode(ControllerOperatingMode newMode, TimeSpan timeout)
        {
            // The TimeSpan is converted to whole milliseconds; for example, 2.5 seconds becomes
            // 2500.
            ChangeMode(newMode, (int)timeout.TotalMilliseconds);
        }

        #endregion

        #region EndChangeOperatingMode

        /// <summary>
        /// Accepts only results from BeginChangeOperatingMode, which are tasks; anything else
        /// throws ArgumentException. It waits for completion and rethrows any failure of the task.
        /// </summary>
        public void EndChangeOperatingMode(IAsyncResult result)
        {
            var task = result as Task;
            if(task == null)
            {
                throw new ArgumentException(Resources.InvalidIAsyncObject, "result");
            }

            task.GetAwaiter().GetResult();
        }

        #endregion

        #region EnableDevice

        public void EnableDevice(ControllerEnableState state)
        {
            _controller.EnableDevice(state);
        }

        #endregion

        #region IDisposable

        public void Dispose()
        {
            // Suppressing finalization means the finalizer will not run Dispose(false) after this
            // explicit disposal.
            GC.SuppressFinalize(this);
            Dispose(true);
        }

        #endregion

        #region Protected flow

        private void Dispose(bool disposing)
        {
            if (_ack)
            {
                _ack = false;
            }

            // Only explicit disposal drops the controller reference and disposes the adapter.
            if (disposing)
            {
                _controller = null;
                _adapter.Dispose();
                _adapter = null;
            }
        }

        #endregion

        #region Members

        private bool _ack;
        private ControllerAdapter _adapter;
        private Controller _controller;
        
        #endregion
    }
}
