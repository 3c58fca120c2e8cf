/*
 * Carries the ErrorMessageVm of a double-clicked error list row to ErrorSelected handlers through
 * a read-only property.
 */
using System;


namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.GenericFileEditor
{
    public class ErrorListClickEventArgs : EventArgs
    {
        private ErrorMessageVm error;

        public ErrorListClickEventArgs(ErrorMessageVm error)
        {
            this.error = error;
        }

        public ErrorMessageVm Error
        {
            get { return this.error; }
        }
    }
}
