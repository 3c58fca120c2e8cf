/*
 * Gives one controller access to the Rapid adapter's UI instruction services. These are an event
 * for UI instruction changes, plus reading and writing a UI instruction's parameters for a task
 * and stack URL. Each event subscription is tracked per handler so it can be undone with the
 * adapter's cookie. Read and write both turn the adapter's MethodAccessException into
 * UIInstructionNotActiveException.
 */
namespace DRAVEVIO.Robotics.Controllers.Internal
{
    using DRAVEVIO.Robotics.Controllers;
    using DRAVEVIO.Robotics.Controllers.RapidDomain;
    using System;
    using System.Collections.Generic;

    internal class UIInstruction : ControllerBoundObject
    {
        /// <summary>
        /// Maps each added handler to the cookies of its adapter subscriptions, oldest first. A
        /// handler added twice holds two cookies.
        /// </summary>
        private Dictionary<EventHandler<UIInstructionInternalChangedEventArgs>, List<uint>> listUIInstructionChanged = new Dictionary<EventHandler<UIInstructionInternalChangedEventArgs>, List<uint>>();

        internal UIInstruction(DRAVEVIO.Robotics.Controllers.Internal.Controller controller) : base(controller)
        {
        }

        internal event EventHandler<UIInstructionInternalChangedEventArgs> UIInstructionChanged
        {
            add
            {
                // The adapter raises a plain EventHandler. This wrapper unpacks the event data
                // from the Rapid adapter during the callback and forwards typed args, with the
                // original sender, to the caller's handler.
                EventHandler handler2 = delegate (object sender, EventArgs e) {
                    UIInstructionInternalChangedEventArgs args = new UIInstructionInternalChangedEventArgs();
                    args.Unpack(this.Controller.Rapid.RapidAdapter);
                    value(sender, args);
                };
                // Subscribes before the bookkeeping, so every add creates a new adapter
                // subscription, even for a handler already present.
                uint item = base.Controller.Rapid.RapidAdapter.Subscribe(Adapters.EventId.UIInstructionChanged, this, handler2, false);
                List<uint> list = new List<uint>();
                this.listUIInstructionChanged.TryGetValue(value, out list);
                // TryGetValue leaves list null for an unknown handler, so this branch runs only
                // for a handler that already has cookies.
                if ((list != null) && (list.Count != 0))
                {
                    this.listUIInstructionChanged[value].Add(item);
                }
                else
                {
                    list = new List<uint>();
                    list.Add(item);
                    this.listUIInstructionChanged.Add(value, list);
                }
            }
            remove
            {
                List<uint> list = new List<uint>();
                this.listUIInstructionChanged.TryGetValue(value, out list);
                // Removing a handler that was never added, or is already fully removed, does
                // nothing.
                if ((list != null) && (list.Count != 0))
                {
                    // The oldest cookie is cancelled first. After two adds, the first remove
                    // leaves one cookie and the second deletes the dictionary entry.
                    base.Controller.Rapid.RapidAdapter.Unsubscribe(list[0]);
                    if (list.Count > 1)
                    {
                        this.listUIInstructionChanged[value].Remove(list[0]);
                    }
                    else
                    {
                        this.listUIInstructionChanged.Remove(value);
                    }
                }
            }
        }

        internal List<UIInstructionParameters> ReadUIInstruction(string taskName, string stackUrl, string instruction)
        {
            List<UIInstructionParameters> list;
            try
            {
                list = new List<UIInstructionParameters>();
                // Copies each adapter parameter's name and value in the order the adapter returns
                // them.
                List<Adapters.UIParams> list2 = base.Controller.Rapid.RapidAdapter.ReadUIInstruction(taskName, stackUrl, instruction);
                foreach (Adapters.UIParams params2 in list2)
                {
                    list.Add(new UIInstructionParameters(params2._name, params2._value));
                }
            }
            catch (MethodAccessException exception)
            {
                // Reported as not active for this task, with the adapter's exception kept as the
                // inner cause.
                throw new UIInstructionNotActiveException(taskName, exception);
            }
            return list;
        }

        internal void WriteUIInstruction(string taskName, string stackUrl, List<UIInstructionParameters> outputLst)
        {
            try
            {
                List<Adapters.UIParams> list = new List<Adapters.UIParams>();
                foreach (UIInstructionParameters parameters in outputLst)
                {
                    list.Add(new Adapters.UIParams(parameters.name, parameters.value));
                }
                // The count passed equals outputLst.Count, since every input parameter is
                // converted.
                base.Controller.Rapid.RapidAdapter.WriteUIInstruction(taskName, stackUrl, list, list.Count);
            }
            catch (MethodAccessException exception)
            {
                throw new UIInstructionNotActiveException(taskName, exception);
            }
        }
    }
}
