/*
 * Connects UI instruction handling to the controller's Rapid adapter. Subscribing to the changed
 * event registers the handler with the event server, reads turn the adapter's parameters into
 * name/value pairs, and writes turn such pairs back into adapter parameters. A
 * MethodAccessException from the adapter is rethrown as UIInstructionNotActiveException carrying
 * the task name.
 */
using System;
using Adapters;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
    /// <summary>
    /// Name/value pair passed between callers and the adapter's UIParams.
    /// </summary>
    internal struct UIInstructionParameters
    {
        internal string name;
        internal string value;

        internal UIInstructionParameters(string name, string value)
        {
            this.name = name;
            this.value = value;
        }
    }

    /// <summary>
    /// Internal Controller representation of a physical UI instruction manager.
    /// </summary>
    internal class UIInstructionInternal : ControllerBoundObject
    {
        internal event EventHandler<UIInstructionChangedInternalEventArgs> UIInstructionChanged
        {
            // Subscribing passes this object along with the handler, while unsubscribing passes
            // only the handler.
            add { ControllerInternal.EventServer.SubscribeUIInstructionEvent(this, value); }
            remove { ControllerInternal.EventServer.UnsubscribeUIInstructionEvent(value); }
        }

        internal UIInstructionInternal(ControllerInternal controller) : base(controller)
        {
        }

        internal List<UIInstructionParameters> ReadUIInstruction(string taskName, string stackUrl, string instruction)
        {
            try
            {
                List<UIInstructionParameters> returnValue = new List<UIInstructionParameters>();
                var input = ControllerInternal.Rapid.RapidAdapter.ReadUIInstruction(taskName, stackUrl, instruction);
                foreach (UIParams parameter in input)
                {
                    returnValue.Add(new UIInstructionParameters(parameter.Name, parameter.Value));
                }

                return returnValue;
            }
            catch (MethodAccessException ex)
            {
                // Only MethodAccessException is translated; other exceptions pass through
                // unchanged.
                throw new UIInstructionNotActiveException(taskName, ex);
            }
        }
        /// <summary>
        /// taskName is used only for the exception; the adapter is addressed by stack url and
        /// receives the parameter count alongside the list.
        /// </summary>
        internal void WriteUIInstruction(string taskName, string stackUrl, List<UIInstructionParameters> outputLst)
        {
            try
            {
                List<UIParams> parameters = new List<UIParams>();
                foreach (UIInstructionParameters output in outputLst)
                {
                    parameters.Add(new UIParams(output.name, output.value));
                }

                ControllerInternal.Rapid.RapidAdapter.WriteUIInstruction(stackUrl, parameters, parameters.Count);
            }
            catch (MethodAccessException ex)
            {
                throw new UIInstructionNotActiveException(taskName, ex);
            }
        }
    }
}
