/*
 * Turns the internal controller's UI instruction notifications into typed public events. The
 * internal handler is attached only while subscribers are present: add and remove keep a count
 * under _locker. OnEvent is attached on the first add and detached when the count falls back to
 * zero. OnEvent picks an event arguments class from the instruction name and invokes the stored
 * handlers with it while still holding the lock.
 */
namespace DRAVEVIO.Robotics.Controllers.RapidDomain
{
    using DRAVEVIO.Robotics.Controllers.Internal;
    using System;

    public class UIInstruction : SDKControllerBoundBase
    {
        /// <summary>
        /// Guards the subscriber count, the handler delegate and the dispatch in OnEvent.
        /// </summary>
        private object _locker = new object();
        /// <summary>
        /// Number of adds minus removes, clamped at zero.
        /// </summary>
        private int _subscriberCount;
        private UIInstructionInternal _uiInstructionInternal;
        private UIInstructionEventHandler UIInstructionEventStorage;

        internal UIInstruction(Controller controller) : base(controller)
        {
            this._uiInstructionInternal = controller.InternalController.Rapid.UIInstructionInternal;
        }

        /// <summary>
        /// Detaches at exactly 0 and only then clamps. A remove with no earlier add goes from 0 to
        /// -1, skips the detach and is reset to 0, so a later add still attaches.
        /// </summary>
        private void DecrementSubscriberCount()
        {
            this._subscriberCount--;
            if (this._subscriberCount == 0)
            {
                this._uiInstructionInternal.UIInstructionChanged -= new EventHandler<UIInstructionChangedInternalEventArgs>(this.OnEvent);
            }
            if (this._subscriberCount < 0)
            {
                this._subscriberCount = 0;
            }
        }

        /// <summary>
        /// Attaches before incrementing, so only the add that finds the count at 0 hooks the
        /// internal event; adds 2, 3 and onward only count.
        /// </summary>
        private void IncrementSubscriberCount()
        {
            if (this._subscriberCount == 0)
            {
                this._uiInstructionInternal.UIInstructionChanged += new EventHandler<UIInstructionChangedInternalEventArgs>(this.OnEvent);
            }
            this._subscriberCount++;
        }

        /// <summary>
        /// Runs the handlers while holding _locker, so an add or remove on another thread waits
        /// until they return. When no handler is stored, no arguments are built.
        /// </summary>
        internal void OnEvent(object sender, UIInstructionChangedInternalEventArgs evArgs)
        {
            lock (this._locker)
            {
                if (this.UIInstructionEventStorage != null)
                {
                    // UIShow and TPShow, and any name not listed, raise nothing; each handled case
                    // passes the original sender through.
                    switch (evArgs.Instruction)
                    {
                        case "UIShow":
                            break;

                        case "IMsgBox":
                        {
                            UIMsgBoxEventArgs args;
                            args = new UIMsgBoxEventArgs(this._controller, evArgs);
                            this.UIInstructionEventStorage(sender, args);
                            break;
                        }
                        case "INumEntry":
                        {
                            UINumEntryEventArgs args2;
                            args2 = new UINumEntryEventArgs(this._controller, evArgs);
                            this.UIInstructionEventStorage(sender, args2);
                            break;
                        }
                        case "INumTune":
                        {
                            UINumTuneEventArgs args3;
                            args3 = new UINumTuneEventArgs(this._controller, evArgs);
                            this.UIInstructionEventStorage(sender, args3);
                            break;
                        }
                        case "IAlphaEntry":
                        {
                            UIAlphaEntryEventArgs args4;
                            args4 = new UIAlphaEntryEventArgs(this._controller, evArgs);
                            this.UIInstructionEventStorage(sender, args4);
                            break;
                        }
                        case "IListView":
                        {
                            UIListViewEventArgs args5;
                            args5 = new UIListViewEventArgs(this._controller, evArgs);
                            this.UIInstructionEventStorage(sender, args5);
                            break;
                        }
                        case "IMessageBox":
                        {
                            UIMessageBoxEventArgs args6;
                            args6 = new UIMessageBoxEventArgs(this._controller, evArgs);
                            this.UIInstructionEventStorage(sender, args6);
                            break;
                        }
                        case "TPErase":
                        {
                            UITPEraseEventArgs args7;
                            args7 = new UITPEraseEventArgs(this._controller, evArgs);
                            this.UIInstructionEventStorage(sender, args7);
                            break;
                        }
                        case "TPPrint":
                        {
                            // TPPrint is reported with the TPWrite arguments class.
                            UITPWriteEventArgs args8;
                            args8 = new UITPWriteEventArgs(this._controller, evArgs);
                            this.UIInstructionEventStorage(sender, args8);
                            break;
                        }
                        case "TPReadNum":
                        {
                            UITPReadNumEventArgs args9;
                            args9 = new UITPReadNumEventArgs(this._controller, evArgs);
                            this.UIInstructionEventStorage(sender, args9);
                            break;
                        }
                        case "TPReadFK":
                        {
                            UITPReadFKEventArgs args10;
                            args10 = new UITPReadFKEventArgs(this._controller, evArgs);
                            this.UIInstructionEventStorage(sender, args10);
                            break;
                        }
                        case "TPShow":
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Both accessors change the count and the delegate under one lock, so attaching and
        /// detaching stay in step with the handler list.
        /// </summary>
        public event UIInstructionEventHandler UIInstructionEvent
        {
            add
            {
                lock (this._locker)
                {
                    this.IncrementSubscriberCount();
                    this.UIInstructionEventStorage += value;
                }
            }
            remove
            {
                lock (this._locker)
                {
                    this.DecrementSubscriberCount();
                    this.UIInstructionEventStorage -= value;
                }
            }
        }
    }
}
