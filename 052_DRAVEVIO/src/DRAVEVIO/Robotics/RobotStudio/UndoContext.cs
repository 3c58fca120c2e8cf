using RobotStudio.API.Core;
using RobotStudio.API.Internal;
using API = RobotStudio.API.Core;
using System;
using DRAVEVIO.Robotics.RobotStudio.Diagnostics;

namespace DRAVEVIO.Robotics.RobotStudio
{
    /// <summary>
    /// Defines how to cancel an undo step.
    /// </summary>
    public enum CancelUndoStepType
    {
        /// <summary>
        /// Cancel and remove the undo step.
        /// </summary>
        Clear = 0,

        /// <summary>
        /// Cancel and rollback the undo step.
        /// </summary>
        Rollback = 1
    }

    /// <summary>
    /// Provides undo services.
    /// </summary>
    public sealed class UndoContext
    {
        /// <summary>
        /// Forwards the four undo manager events as this context's own events with this instance as
        /// sender. The handlers are never removed, so each instance stays subscribed for the life
        /// of the undo manager.
        /// </summary>
        internal UndoContext()
        {
            API.UndoManager.OnBeforeUndo += (sender, e) =>
                {
                    if (Undoing != null)
                        Undoing(this, EventArgs.Empty);
                };
            API.UndoManager.OnAfterUndo += (sender, e) =>
                {
                    if (Undone != null)
                        Undone(this, EventArgs.Empty);
                };
            API.UndoManager.OnBeforeRedo += (sender, e) =>
                {
                    if (Redoing != null)
                        Redoing(this, EventArgs.Empty);
                };
            API.UndoManager.OnAfterRedo += (sender, e) =>
                {
                    if (Redone != null)
                        Redone(this, EventArgs.Empty);
                };
        }

        /// <summary>
        /// Indicates whether there are available undo steps.
        /// </summary>
        public Boolean CanUndo => API.UndoManager.CanUndo;

        /// <summary>
        /// Indicates whether there are available redo steps.
        /// </summary>
        public Boolean CanRedo => API.UndoManager.CanRedo;

        /// <summary>
        /// Indicates the number of undo steps.
        /// </summary>
        public Int32 NumUndoSteps => API.UndoManager.NumUndoSteps;

        /// <summary>
        /// Indicates the number of redo steps.
        /// </summary>
        public Int32 NumRedoSteps => API.UndoManager.NumRedoSteps;

        /// <summary>
        /// Indicates whether application is currently running an undo step.
        /// </summary>	
        public Boolean IsInUndoStep => API.UndoManager.State != UndoManagerState.None;

        /// <summary>
        /// The maximum number of undo logs stored in RobotStudio.
        /// </summary>
        public Int32 QueueSize
        {
            get
            {
                return API.UndoManager.QueueSize;
            }
            set
            {
                // Zero is accepted; only negative sizes are rejected.
                if (value < 0)
                {
                    throw new ArgumentException("QueueSize must be larger than or equal to 0");
                }
                API.UndoManager.QueueSize = value;
            }
        }

        /// <summary>
        /// The name of current undo log.
        /// </summary>
        public string CurrentUndoStepName
        {
            get
            {
                return API.UndoManager.CurrentDeltaStateDescription;
            }
            set
            {
                API.UndoManager.CurrentDeltaStateDescription = value;
            }
        }

        /// <summary>
        /// Return true if current undo step is appending.
        /// </summary>
        public Boolean IsAppending => API.UndoManager.IsAppendingDeltaState;


        /// <summary>
        /// Raised after a redo has taken place.
        /// </summary>
        public event EventHandler Redone;

        /// <summary>
        /// Raised before a redo is about to be performed.
        /// </summary>
        public event EventHandler Redoing;

        /// <summary>
        /// Raised after an undo has taken place.
        /// </summary>
        public event EventHandler Undone;

        /// <summary>
        /// Raised before an undo is about to be performed.
        /// </summary>
        public event EventHandler Undoing;

        /// <summary>
        /// Clear all undo and redo steps from stack.
        /// </summary>
        public void Clear()
        {
            API.UndoManager.Clear();
        }

        /// <summary>
        /// Perform one undo step.
        /// </summary>
        public void Undo()
        {
            // Selection is cleared first so the selection never refers to objects the undo step
            // removes or replaces.
            Selection.SelectedObjects.Clear();

            API.UndoManager.Undo();
        }

        /// <summary>
        /// Perform one redo step.
        /// </summary>
        public void Redo()
        {
            // Cleared for the same reason as in Undo, since a redo can also remove objects.
            Selection.SelectedObjects.Clear();

            API.UndoManager.Redo();
        }

        /// <summary>
        /// Mark the beginning of an undo step.
        /// </summary>
        public void BeginUndoStep()
        {
            UndoManager.BeginDeltaState(null);
        }

        /// <summary>
        /// Mark the beginning of an undo step with a given name.
        /// </summary>
        public void BeginUndoStep(string name)
        {
            UndoManager.BeginDeltaState(name);
        }

        /// <summary>
        /// Append to current undo step with the given name.
        /// </summary>
        public void AppendToUndoStep(string name)
        {
            // Passes true as the second argument, which is the same as calling the two-argument
            // overload with forceAppend false.
            UndoManager.AppendDeltaState(name, true);
        }

        /// <summary>
        /// Append to current undo step with the given name.
        /// </summary>
        /// <param name="name"/>
        /// <param name="forceAppend">Forces the undo names to appear to the user if true.</param>
        public void AppendToUndoStep(string name, bool forceAppend)
        {
            if (String.IsNullOrEmpty(name))
                throw new ArgumentException("name must not be empty");
            // forceAppend is inverted here, so the underlying flag means the opposite. Unlike the
            // one-argument overload, an empty or null name is rejected.
            UndoManager.AppendDeltaState(name, !forceAppend);
        }

        /// <summary>
        /// Mark the ending of an undo step.
        /// </summary>
        public void EndUndoStep()
        {
            UndoManager.EndDeltaState();
        }

        /// <summary>
        /// Cancel the current undo step.
        /// </summary>
        /// <param name="cancelType">Inform the API how to cancel the current undo step.
        /// Clear - Clear the broken undo step.
        /// Rollback - Rollback from error and perform an actual undo, this undo step will 
        /// be kept in undo stack.
        /// </param>
        public void CancelUndoStep(CancelUndoStepType cancelType)
        {
            // Any value other than Clear, including Rollback, asks for a rollback.
            Boolean isClear = cancelType == CancelUndoStepType.Clear;
            UndoManager.AbortDeltaState(isClear);
        }

        /// <summary>
        /// Execute an undo step with minimal boilerplate and error handling
        /// </summary>
        /// <param name="undoStepName">The name of the undo step.</param>
        /// <param name="action">The action to execute, for example a series of modifications.</param>
        /// <returns>True on successful execution of the undo step, otherwise false</returns>
        public bool ExecuteUndoStep(string undoStepName, Action action)
        {
            // The default handler rolls the step back before logging, so a failed action leaves no
            // partial change behind.
            return ExecuteUndoStep(undoStepName, action, ex =>
            {
                CancelUndoStep(CancelUndoStepType.Rollback);
                ApplicationLogger.LogException(ex);
            });
        }

        /// <summary>
        /// Execute an undo step with minimal boilerplate with custom error handling
        /// </summary>
        /// <param name="undoStepName">The name of the undo step.</param>
        /// <param name="action">The action to execute, for example a series of modifications.</param>
        /// <param name="errorHandler">An error handler that is called if the action throws an exception.</param>
        /// <returns>True on successful execution of the undo step, otherwise false</returns>
        public bool ExecuteUndoStep(string undoStepName, Action action, Action<Exception> errorHandler)
        {
            // BeginUndoStep sits outside the try, so if it throws, EndUndoStep is not called and
            // the error handler does not run.
            BeginUndoStep(undoStepName);
            try
            {
                action();
            }
            catch (Exception ex)
            {
                // A null handler swallows the exception, and false is still returned.
                errorHandler?.Invoke(ex);
                return false;
            }
            finally
            {
                // Always closes the step, after the error handler has run, so a handler that
                // cancels the step does so while it is still open.
                EndUndoStep();
            }

            return true;
        }

        /// <summary>
        /// Return a list of undo names.
        ///  </summary>
        public String[] GetUndoNames()
        {
            return API.UndoManager.GetUndoDescriptions();
        }

        /// <summary>
        /// Return a list of redo names.
        ///  </summary>
        public String[] GetRedoNames()
        {
            return API.UndoManager.GetRedoDescriptions();
        }

        /// <summary>
        /// Adds a new generic change handler to undo list. Can be used to provide custom
        /// undo/redo implementation. 
        /// </summary>
        /// <param name="change">An IChange instance that provide undo/redo for a user change.</param>
        public void AddChange(IChange change)
        {
            // Checked before wrapping so a null change is not queued in the undo manager.
            APIAssert.IsNotNull(change);
            UndoChangeWrapper w = new UndoChangeWrapper(change);
            API.UndoManager.AddChange(w);
        }

        /// <summary>
        /// Suspends undo step.
        /// A suspended undo step record changes but does not put them in the undo queue until
        /// ResumeUndoStep is called.
        /// </summary>
        public void SuspendUndoStep()
        {
            API.UndoManager.SuspendDeltaState();
        }

        /// <summary>
        /// Resumes a suspended undo step.
        /// This commits all changes that has been
        /// recorded since SuspendUndoStep() was called.
        /// </summary>
        public void ResumeUndoStep()
        {
            API.UndoManager.ResumeDeltaState();
        }
    }

    /// <summary>
    /// Adapts the public IChange to the internal IUndoChange. The delta-state callbacks have no
    /// IChange equivalent, so they do nothing.
    /// </summary>
    internal class UndoChangeWrapper : IUndoChange
    {
        private IChange _innerChange;

        public UndoChangeWrapper(IChange innerChange)
        {
            _innerChange = innerChange;
        }

        public void Undo()
        {
            _innerChange.Undo();
        }

        public void Redo()
        {
            _innerChange.Redo();
        }

        public void OnCloseDeltaState()
        {
        }

        public void OnReopenDeltaState()
        {
        }
    }
}
