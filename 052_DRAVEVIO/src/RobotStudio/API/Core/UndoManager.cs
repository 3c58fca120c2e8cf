using System;
using System.Collections.Generic;
using DRAVEVIO.Robotics.RobotStudio.Diagnostics;

namespace RobotStudio.API.Core
{
    /// <summary>
    /// Used for atomically recording changes to the UI state.
    /// </summary>
    public static class UndoManager
    {
        /// <summary>
        /// Undo history holds at most ten steps until QueueSize is changed.
        /// </summary>
        static UndoManager()
        {
            _depth = 0;
            _currentDeltaState = null;
            _isRedoing = false;
            _isUndoing = false;
            _abort = false;
            _maxSize = 10;
            _abortAndClear = false;

            _abort = false;
            _shutdown = false;

            _redoList = new LinkedList<UndoDeltaState>();
            _undoList = new LinkedList<UndoDeltaState>();
        }

        /// <summary>
        /// Notification event that a delta state have been opened.
        /// </summary>
        static public event EventHandler OnBeginDeltaState;

        /// <summary>
        /// Notification event that a delta state have been closed.
        /// </summary>
        static public event EventHandler OnEndDeltaState;

        /// <summary>
        /// Notification event that a undo step is about to be performed.
        /// </summary>
        static public event EventHandler OnBeforeUndo;

        /// <summary>
        /// Notification event that a undo step have been performed.
        /// </summary>
        static public event EventHandler OnAfterUndo;

        /// <summary>
        /// Notification event that a redo step is about to be performed.
        /// </summary>
        static public event EventHandler OnBeforeRedo;

        /// <summary>
        /// Notification event that a redo step have been performed.
        /// </summary>
        static public event EventHandler OnAfterRedo;

        /// <summary>
        /// Returns <i>true</i> if the undo manager is currently performing an undo step.
        /// </summary>
        static public bool IsUndoing
        {
            get
            {
                return _isUndoing;
            }
        }

        /// <summary>
        /// Returns <i>true</i> if the undo manager is currently performing a redo step.
        /// </summary>
        static public bool IsRedoing
        {
            get
            {
                return _isRedoing;
            }
        }

        /// <summary>
        /// A unique number for the current delta state. Used for syncing delta states.
        /// </summary>
        /// <remarks>
        /// <para>
        /// This number increments when a new top level delta state is being opened, independent of
        /// if any changes are being made or not.
        /// </para>
        /// <para>
        /// This should <b>only</b> be used for syncing undo/redo states with the simulation,
        /// since it does not represent a physical state.
        /// </para>
        /// </remarks>
        static public int DeltaStateNum
        {
            get
            {
                return _curDeltaStateNum;
            }
        }

        /// <summary>
        /// Clears the UI state queues.
        /// </summary>
        /// <remarks>
        /// Aborting a Redo, or an Undo step while the methods are being executed can have unwanted consequences.
        /// Try to call this after a Redo, or an Undo step have completed.
        /// </remarks>
        static public void Clear()
        {
            // With a step open the queues are not cleared here; the step is marked to abort and
            // clear, and the clearing happens when the outermost EndDeltaState runs.
            if( _currentDeltaState == null )
            {
                ClearRedoQueue();
                ClearUndoQueue();
            }
            else
            {
                AbortDeltaState( true );
            }
        }

        /// <summary>
        /// Disposes the newest entries first, since the first node of each list is the most recent
        /// step.
        /// </summary>
        static private void ClearRedoQueue()
        {
            LinkedListNode<UndoDeltaState> node = _redoList.Last;

            while( node != null )
            {
                node.Value.Dispose();
                node = node.Previous;
            }

            _redoList.Clear();
        }

        static private void ClearUndoQueue()
        {
            LinkedListNode<UndoDeltaState> node = _undoList.Last;

            while( node != null )
            {
                node.Value.Dispose();
                node = node.Previous;
            }

            _undoList.Clear();
        }

        /// <summary>
        /// Redoes the last undoed UI change.
        /// Must be called till CanRedo returns false to restore UI state.
        /// </summary>
        static public void Redo()
        {
            // Redo and Undo refuse to run while a step is open, because the open step would be
            // recorded on top of a state they are changing.
            if( _currentDeltaState != null )
                throw new ApplicationException( "UndoStep cannot be open" );

            if( _redoList.Count == 0 )
                throw new ApplicationException( "RedoStack is empty" );

            if( OnBeforeRedo != null )
                OnBeforeRedo( null, EventArgs.Empty );

            _isRedoing = true;
            // The step goes to the front of the undo list only after its changes have been redone.
            // If a redo throws, the process exits before the lists change.
            _redoList.First.Value.Redo();
            _undoList.AddFirst( _redoList.First.Value );
            _redoList.RemoveFirst();
            _isRedoing = false;

            if( OnAfterRedo != null )
                OnAfterRedo( null, EventArgs.Empty );
        }

        /// <summary>
        /// Undoes the last step. 
        /// Must be called until CanUndo returns false to restore UI state.
        /// </summary>
        static public void Undo()
        {
            if( _currentDeltaState != null )
                throw new ApplicationException( "UndoStep cannot be open" );

            if( _undoList.Count == 0 )
                throw new ApplicationException( "UndoStack is empty" );

            if( OnBeforeUndo != null )
                OnBeforeUndo( null, EventArgs.Empty );

            // The flag is set while the step runs so that AddChange rejects changes raised by the
            // undo itself.
            _isUndoing = true;
            _undoList.First.Value.Undo();
            _redoList.AddFirst( _undoList.First.Value );
            _undoList.RemoveFirst();
            _isUndoing = false;

            if( OnAfterUndo != null )
                OnAfterUndo( null, EventArgs.Empty );
        }

        /// <summary>
        /// This function marks the beginning of an undo/redo delta state.
        /// The function must be followed by a call to 'EndDeltastate'.
        /// Several calls to BeginDeltaState could be needed in a UI session, 
        /// every call must be followed by a call to EndDeltaState.
        /// Those DeltaState calls embedded in each other will all be 
        /// handled as one delta state. The opening call will contain 
        /// an essential tip of the batch.
        /// </summary>
        /// <param name="description"></param>
        static public void BeginDeltaState( string description )
        {
            if( _shutdown )
                return;

            // If stacked calls we already got a delta state open.
            if( _depth++ == 0 )
            {
                _isAppending = false;
                _curDeltaStateNum++;
                _currentDeltaState = new UndoDeltaState( description, _curDeltaStateNum );

                if( OnBeginDeltaState != null )
                    OnBeginDeltaState( null, EventArgs.Empty );
            }
            else
            {
                // The check for null covers the case where the manager has been shut down since
                // the step was opened.
                if( _currentDeltaState != null && string.IsNullOrEmpty( _currentDeltaState.Description ) )
                {
                    _currentDeltaState.Description = description;
                }
            }
        }

        /// <summary>
        /// Begin appending possible changes to a previously created delta state.
        /// Calling AppendCurrentDeltaState without a previous delta state will
        /// make this function behave like a BeginDeltaState call.
        /// </summary>
        static public void AppendDeltaState( string description, bool mustMatch = true )
        {
            // When a step is already open, appending turns into plain nesting under that step.
            if( _depth > 0 )
            {
                // Already appended something
                BeginDeltaState( null );
                return;
            }

            _isAppending = true;
            _hasAppendedChanges = false;

            // If the newest undo step has a different description, a new step is started instead.
            // For example, appending "Move" while the top step is "Rotate" begins a fresh "Move"
            // step.
            if( mustMatch && description != null && _undoList.Count > 0 )
            {
                UndoDeltaState topState = _undoList.First.Value;

                if( topState.Description != description )
                {
                    BeginDeltaState( description );
                    return;
                }
            }

            _depth++;

            if( _undoList.Count > 0 )
            {
                // The top step is taken off the undo list while it is open. EndDeltaState puts it
                // back at the front, or disposes it if it ends up empty.
                _currentDeltaState = _undoList.First.Value;
                _undoList.RemoveFirst();
                _currentDeltaState.Reopen();
            }
            else
            {
                _curDeltaStateNum++;
                _currentDeltaState = new UndoDeltaState( description, _curDeltaStateNum );

                // A null description with no history to append to marks the new step to abort and
                // clear, so it is never recorded.
                if( description == null )
                {
                    AbortDeltaState( true );
                }
            }

            if( OnBeginDeltaState != null )
                OnBeginDeltaState( null, EventArgs.Empty );
        }

        /// <summary>
        /// This function marks the end of an undo/redo delta state.
        /// This call must match one earlier call to 'BeginDeltastate'.
        /// </summary>
        static public void EndDeltaState()
        {
            if( _shutdown )
                return;

            if( _depth <= 0 )
                throw new ApplicationException( "DeltaState is not open" );

            // The end event fires only for the outermost call, and before the step is closed, so
            // handlers still see it open.
            if( _depth == 1 && OnEndDeltaState != null )
                OnEndDeltaState( null, EventArgs.Empty );

            _depth--;

            if( _depth > 0 )
                return;

            bool raiseUndo = false;

            // return if nothing was changed.
            if( _currentDeltaState.Changes.Count == 0 )
            {
                DeleteDeltaState( _currentDeltaState );
                _currentDeltaState = null;

                _abort = false;
                _abortAndClear = false;

                return;
            }
            else if( _abort )
            {
                // Abort with clear throws away the step without undoing it, then empties both
                // queues.
                if( _abortAndClear )
                {
                    CloseDeltaState( _currentDeltaState );
                    DeleteDeltaState( _currentDeltaState );
                    _currentDeltaState = null;

                    Clear();
                }
                else
                {
                    // A rollback abort undoes the step's changes at once and discards the step,
                    // with the same events as a normal Undo.
                    CloseDeltaState( _currentDeltaState );

                    if( OnBeforeUndo != null )
                        OnBeforeUndo( null, EventArgs.Empty );

                    _isUndoing = true;
                    _currentDeltaState.Undo();
                    _isUndoing = false;
                    DeleteDeltaState( _currentDeltaState );
                    _currentDeltaState = null;

                    raiseUndo = true;
                }
            }
            else
            {
                CloseDeltaState( _currentDeltaState );
                PushFrontUndoQueue( _currentDeltaState );
            }

            _currentDeltaState = null;

            // An append that added no new changes keeps the redo list. Any other new step makes
            // the redo list invalid.
            if( !_isAppending || _hasAppendedChanges )
                ClearRedoQueue();

            _abort = false;
            _abortAndClear = false;
            _isAppending = false;

            // Raise this (ugly) after internal state is updated
            if( raiseUndo && OnAfterUndo != null )
                OnAfterUndo( null, EventArgs.Empty );
        }

        /// <summary>
        /// Abort a DeltaState at endtime by calling this method in between the adjoining 
        /// BeginDeltaState and EndDeltaState calls.
        /// </summary>
        static public void AbortDeltaState( bool clear )
        {
            // Only valid between Begin and End. Once clear has been requested it stays set until
            // the step ends.
            if( _currentDeltaState == null )
                throw new ApplicationException( "DeltaState not open" );

            _abort = true;

            if( !_abortAndClear )
                _abortAndClear = clear;
        }

        /// <summary>
        /// Add a undo change to an open DeltaState.
        /// </summary>
        static public void AddChange( IUndoChange change )
        {
            if( change == null )
                throw new ArgumentNullException( "change" );

            if( _isRedoing || _isUndoing )
                throw new InvalidOperationException( "Tried to add change while undoing/redoing" );

            // With no history kept, or while suspended, the change is closed and disposed at once
            // instead of being stored.
            if( _maxSize == 0 || _suspendCount > 0 )
            {
                //Must call OnCloseDeltaState for interested classes to free attributes.
                change.OnCloseDeltaState();

                if( change is IDisposable )
                    ((IDisposable)change).Dispose();

                return;
            }

            bool autoEvaluate = false;

            if( _currentDeltaState == null )
            {
                // A change made outside any step with an empty history cannot be undone. It only
                // bumps the step number and invalidates redo.
                if( _undoList.Count == 0 )
                {
                    _curDeltaStateNum++;

                    // Clear redo queue
                    ClearRedoQueue();

                    if( change is IDisposable )
                        ((IDisposable)change).Dispose();
                    return;
                }

                // A change made outside any step is appended to the newest undo step and committed
                // straight away.
                autoEvaluate = true;
                AppendDeltaState( null );
            }

            _currentDeltaState.AddChange( change );
            _hasAppendedChanges = true;

            if( autoEvaluate )
            {
                EndDeltaState();
            }
        }

        static private void DeleteDeltaState( UndoDeltaState deltaState )
        {
            deltaState.Dispose();
        }

        static private void CloseDeltaState( UndoDeltaState deltaState )
        {
            deltaState.Close();
        }

        /// <summary>
        /// When the history is full the oldest step is dropped and disposed before the new one goes
        /// in front. A size of zero disposes the step instead.
        /// </summary>
        static private void PushFrontUndoQueue( UndoDeltaState deltaState )
        {
            if( _maxSize > 0 )
            {
                if( _undoList.Count == _maxSize )
                    PopBackUndoQueue();

                _undoList.AddFirst( deltaState );
            }
            else
            {
                deltaState.Dispose();
            }
        }

        static private void PopBackUndoQueue()
        {
            UndoDeltaState deltaState = _undoList.Last.Value;
            _undoList.RemoveLast();
            DeleteDeltaState( deltaState );
        }

        /// <summary>
        /// Clear the undo and redo queue from any expensive cached data
        /// This is called when the UndoManager is expected to never be used again, when the Station is about to be closed
        /// </summary>
        static public void Shutdown()
        {
            // Shutdown is ignored while a step is open, so it can be called again later.
            if( _currentDeltaState != null )
                return;

            Clear();
            //Mark as shut down so no delta states will be handled in the future
            _shutdown = true;
        }

        static public int NumUndoSteps
        {
            get
            {
                return _undoList.Count;
            }
        }

        static public int NumRedoSteps
        {
            get
            {
                return _redoList.Count;
            }
        }

        static public bool CanUndo
        {
            get
            {
                if( _currentDeltaState != null )
                    return false;

                return _undoList.Count > 0;
            }
        }

        static public bool CanRedo
        {
            get
            {
                if( _currentDeltaState != null )
                    return false;

                return _redoList.Count > 0;
            }
        }

        /// <summary>
        /// Abort with clear takes precedence over a plain rollback abort when reporting the state.
        /// </summary>
        static public UndoManagerState State
        {
            get
            {
                if( _currentDeltaState == null )
                    return UndoManagerState.None;

                if( _abortAndClear )
                    return UndoManagerState.AbortedClear;

                if( _abort )
                    return UndoManagerState.AbortedRollback;

                return UndoManagerState.Active;
            }
        }

        /// <summary>
        /// Descriptions are listed newest first.
        /// </summary>
        static public string[] GetUndoDescriptions()
        {
            string[] descriptions = new string[_undoList.Count];
            int i = 0;

            foreach( UndoDeltaState deltaState in _undoList )
            {
                descriptions[ i ] = deltaState.Description;
                i++;
            }

            return descriptions;
        }

        /// <summary>
        /// Descriptions are listed in the order the steps would be redone.
        /// </summary>
        static public string[] GetRedoDescriptions()
        {
            string[] descriptions = new string[_redoList.Count];
            int i = 0;

            foreach( UndoDeltaState deltaState in _redoList )
            {
                descriptions[ i ] = deltaState.Description;
                i++;
            }

            return descriptions;
        }

        /// <summary>
        /// Gets or sets the number of undo steps available.
        /// Setting the value to 0 makes a difference in lead times for sytems it is expected that no undo steps are needed.
        /// </summary>
        /// <remarks>
        /// <para>
        /// Will clear the undo and redo queues, see <see cref="Clear"/>.
        /// </para>
        /// </remarks>
        static public int QueueSize
        {
            get
            {
                return _maxSize;
            }
            set
            {
                // The size can only be changed when no step is open. A change in size clears both
                // queues, so old steps are not trimmed.
                if( _currentDeltaState != null )
                    throw new ApplicationException( "DeltaState is open" );

                if( value < 0 )
                    throw new ArgumentException( "queueSize" );

                if( value != _maxSize )
                {
                    Clear();
                    _maxSize = value;
                }
            }
        }

        static public string CurrentDeltaStateDescription
        {
            get
            {
                if( _currentDeltaState == null )
                    throw new ApplicationException( "DeltaState not open" );

                return _currentDeltaState.Description;
            }
            set
            {
                if( _currentDeltaState == null )
                    throw new ApplicationException( "DeltaState not open" );

                _currentDeltaState.Description = value;
            }
        }

        /// <summary>
        /// Returns <code>true</code> if the current deltastate is appending to
        /// a deltastate on the UndoStack, otherwise <code>false</code>.
        /// </summary>
        static public bool IsAppendingDeltaState
        {
            get
            {
                return _isAppending;
            }
        }

        static public bool IsSuspended
        {
            get
            {
                return _suspendCount > 0;
            }
        }

        /// <summary>
        /// Calls are counted, so each suspend needs a matching resume. Both are ignored after
        /// shutdown.
        /// </summary>
        static public void SuspendDeltaState()
        {
            if( _shutdown )
                return;

            _suspendCount++;
        }

        static public void ResumeDeltaState()
        {
            if( _shutdown )
                return;

            _suspendCount--;
        }

        static private int _depth;
        static private LinkedList<UndoDeltaState> _redoList;
        static private LinkedList<UndoDeltaState> _undoList;
        static private int _maxSize;
        static private UndoDeltaState _currentDeltaState;
        static private bool _isRedoing;
        static private bool _isUndoing;
        static private bool _abort;
        static private bool _abortAndClear;
        static private bool _shutdown;
        static private bool _isAppending;
        static private int _suspendCount;

        static private int _curDeltaStateNum;

        static private bool _hasAppendedChanges;
    }
}
