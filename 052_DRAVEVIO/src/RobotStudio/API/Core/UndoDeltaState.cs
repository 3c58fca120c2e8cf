/*
 * Groups the changes of one undo step in an ordered list and replays them as a unit. Undo walks
 * the list from last to first and Redo from first to last. The _canUndo flag records which of the
 * two ran last, and Dispose uses it to pick its order. Close and Reopen pass the delta-state
 * notifications on to each change.
 */
using System;
using System.Collections.Generic;
using DRAVEVIO.Robotics.RobotStudio.Diagnostics;

namespace RobotStudio.API.Core
{
    /// <summary>
    /// Class representing an atomic undo step that may
    /// contain multiple changes
    /// </summary>
    internal class UndoDeltaState
    {
        /// <summary>
        /// A new step counts as applied (_canUndo true) and starts with no changes.
        /// </summary>
        internal UndoDeltaState( string description, int deltaStateNum )
        {
            _description = description;
            _canUndo = true;
            _listChanges = new List<IUndoChange>();

            _deltaStateNum = deltaStateNum;
        }

        internal int DeltaStateNum
        {
            get
            {
                return _deltaStateNum;
            }
        }

        /// <summary>
        /// Only changes that implement IDisposable are disposed. With changes A, B, C, an applied
        /// step disposes A, B, C, and an undone step disposes C, B, A.
        /// </summary>
        internal void Dispose()
        {
            //Changes may have to be removed from data structures that are not undone by the undo manager.
            //Therefore the changes have to be dismissed top down.
            if( _canUndo )
            {
                for( int i = 0; i < _listChanges.Count; i++ )
                {
                    if( _listChanges[ i ] is IDisposable )
                        ((IDisposable)_listChanges[ i ]).Dispose();
                }
            }
            else
            {
                for( int i = _listChanges.Count - 1; i >= 0; i-- )
                {
                    if( _listChanges[ i ] is IDisposable )
                        ((IDisposable)_listChanges[ i ]).Dispose();
                }
            }
        }

        internal string Description
        {
            get
            {
                return _description;
            }
            set
            {
                _description = value;
            }
        }

        internal void AddChange( IUndoChange change )
        {
            _listChanges.Add( change );
        }

        internal List<IUndoChange> Changes
        {
            get
            {
                return _listChanges;
            }
        }

        internal void Redo()
        {
            try
            {
                // Any exception from a change is logged and the process exits with -1, so _canUndo
                // is set only when every change has redone.
                for( int i = 0; i < _listChanges.Count; i++ )
                    _listChanges[ i ].Redo();
            }
            catch( Exception e )
            {
                ApplicationLogger.LogException( e );
                Environment.Exit( -1 );
            }

            _canUndo = true;
        }

        internal void Undo()
        {
            try
            {
                // Reverse order reverts the changes opposite to the order in which they were added
                // and redone.
                for( int i = _listChanges.Count - 1; i >= 0; i-- )
                    _listChanges[ i ].Undo();
            }
            catch( Exception e )
            {
                ApplicationLogger.LogException( e );
                Environment.Exit( -1 );
            }

            _canUndo = false;
        }

        internal void Close()
        {
            // Each change gets this notification in insertion order; Reopen does the same for
            // reopening.
            for( int i = 0; i < _listChanges.Count; i++ )
                _listChanges[ i ].OnCloseDeltaState();
        }

        internal void Reopen()
        {
            for( int i = 0; i < _listChanges.Count; i++ )
                _listChanges[ i ].OnReopenDeltaState();
        }

        private string _description;
        private List<IUndoChange> _listChanges;
        /// <summary>
        /// True after construction or Redo and false after Undo; only Dispose reads it.
        /// </summary>
        private bool _canUndo;
        private int _deltaStateNum;
    }
}
