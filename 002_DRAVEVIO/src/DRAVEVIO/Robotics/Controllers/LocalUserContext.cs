/*
 * Scoped logon of the controller's current user, for use in a using block. The constructor logs on
 * through the cached Uas adapter, saves ControllerContext.Current.UserId and then sets it to 0.
 * Dispose logs off and restores the saved value.
 */
namespace DRAVEVIO.Robotics.Controllers
{
    using DRAVEVIO.Robotics.Controllers.Internal;
    using System;

    internal struct LocalUserContext : IDisposable
    {
        private int _prev;
        private Controllers.Internal.Controller _ctrl;
        public LocalUserContext(Controllers.Internal.Controller controller)
        {
            this._ctrl = controller;
            Controllers.Internal.Uas controllerObject = controller.Uas;
            // Without a current user there is nothing to log on with, so construction throws
            // InvalidOperationException before any logon.
            if (controllerObject.CurrentUser == null)
            {
                throw new InvalidOperationException();
            }
            Adapters.Uas uasAdapter = controller.AdapterCache.UasAdapter;
            ControllerUserInfo currentUser = controllerObject.CurrentUser;
            uasAdapter.Logon(currentUser.Name, currentUser.GetHiddenPassword(), true, currentUser.Application);
            // The previous id is read only after Logon returns, so a failed logon leaves the
            // context unchanged.
            this._prev = ControllerContext.Current.UserId;
            ControllerContext.Current.UserId = 0;
        }

        /// <summary>
        /// Explicit implementation, so Dispose is reached only through a using statement or an
        /// IDisposable cast.
        /// </summary>
        void IDisposable.Dispose()
        {
            // Runs only when the saved id was nonzero. If it was 0, or the struct was
            // default-constructed with no controller, Dispose does nothing and Logoff is not
            // called.
            if (this._prev != 0)
            {
                Adapters.Uas uasAdapter = this._ctrl.AdapterCache.UasAdapter;
                uasAdapter.Logoff();
                ControllerContext.Current.UserId = this._prev;
            }
        }
    }
}
