/*
 * Lets callers subscribe to UI instruction change events and read or write UI instruction
 * parameters through the controller's RAPID adapter. Each added handler is wrapped and subscribed
 * on the adapter, and its subscription ids are kept in a dictionary keyed by the handler so that
 * remove can unsubscribe them. Read and write convert between the adapter's UIParams and
 * UIInstructionParameters and turn a MethodAccessException into UIInstructionNotActiveException
 * for the task.
 */
using System;
using System.Collections.Generic;
using DRAVEVIO.Robotics.Controllers.RapidDomain;

namespace Internal
{
    class UIInstruction : ControllerBoundObject
    {
        /// <summary>
        /// Maps each added handler to its adapter subscription ids, one per add, in the order
        /// added; delegates that are equal share one entry.
        /// </summary>
        Dictionary<EventHandler<UIInstructionInternalChangedEventArgs>, List<uint>> listUIInstructionChanged = new Dictionary<EventHandler<UIInstructionInternalChangedEventArgs>, List<uint>>();
        internal UIInstruction(ControllerInternal controller)
            : base(controller)
        {
        }

        internal event EventHandler<UIInstructionInternalChangedEventArgs> UIInstructionChanged
        {
            add
            {
                // Wrapper given to the adapter: on each event it builds fresh args, fills them
                // from the RAPID adapter and calls the subscriber's handler.
                EventHandler hdlr = delegate(object sender, EventArgs e)
                {
                    UIInstructionInternalChangedEventArgs args = new UIInstructionInternalChangedEventArgs();

                    args.Unpack(this.Controller.Rapid.RapidAdapter);

                    value(sender, args);
                };

                uint subscriptionId = this.Controller.Rapid.RapidAdapter.Subscribe(Adapters.EventId.UIInstructionChanged, this, hdlr, false);

                List<uint> subscriptionIds = new List<uint>();

                // TryGetValue sets the list to null when the handler is absent, which the null
                // test below handles; adding the same handler twice appends a second id instead of
                // skipping it.
                listUIInstructionChanged.TryGetValue(value, out subscriptionIds);

                if (subscriptionIds == null || subscriptionIds.Count == 0)
                {
                    subscriptionIds = new List<uint>();

                    subscriptionIds.Add(subscriptionId);

                    listUIInstructionChanged.Add(value, subscriptionIds);
                }
                else
                {
                    listUIInstructionChanged[value].Add(subscriptionId);
                }
            }
            remove
            {
                List<uint> subscriptionIds = new List<uint>();
                
                listUIInstructionChanged.TryGetValue(value, out subscriptionIds);
                
                if (subscriptionIds == null || subscriptionIds.Count == 0)
                    return;

                // Unsubscribes one subscription per call, the earliest; a handler added twice
                // needs two removes, and removing an unknown handler does nothing.
                this.Controller.Rapid.RapidAdapter.Unsubscribe(subscriptionIds[0]);
                
                if (subscriptionIds.Count > 1)
                {
                    listUIInstructionChanged[value].Remove(subscriptionIds[0]);
                }
                else
                    listUIInstructionChanged.Remove(value);
            }
        }

        internal List<UIInstructionParameters> ReadUIInstruction(string taskName, string stackUrl, string instruction)
        {
            try
            {
                List<UIInstructionParameters> lstInput = new List<UIInstructionParameters>();

                List<Adapters.UIParams> inputLst = this.Controller.Rapid.RapidAdapter.ReadUIInstruction(taskName, stackUrl, instruction);

                foreach (Adapters.UIParams uiParams in inputLst)
                {
                    lstInput.Add(new UIInstructionParameters(uiParams._name, uiParams._value));
                }

                return lstInput;
            }
            catch (System.MethodAccessException mae)
            {
                // The adapter's MethodAccessException is rethrown as
                // UIInstructionNotActiveException with the task name, the original passed along.
                throw new UIInstructionNotActiveException(taskName, mae);
            }
        }

        internal void WriteUIInstruction(string taskName, string stackUrl, List<UIInstructionParameters> outputLst)
        {
            try
            {
                List<Adapters.UIParams> lstParams = new List<Adapters.UIParams>();

                foreach (UIInstructionParameters param in outputLst)
                {
                    lstParams.Add(new Adapters.UIParams(param.name, param.value));
                }

                // The parameter count goes alongside the list; an empty outputLst sends 0.
                this.Controller.Rapid.RapidAdapter.WriteUIInstruction(taskName, stackUrl, lstParams, (lstParams.Count));
            }
            catch (System.MethodAccessException mae)
            {
                throw new UIInstructionNotActiveException(taskName, mae);
            }
        }
    }
}
