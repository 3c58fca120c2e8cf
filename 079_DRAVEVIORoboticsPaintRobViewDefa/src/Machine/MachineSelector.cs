/*
 * Keeps the selected machine in one lazily created instance and notifies subscribers on
 * thread-pool threads. The selection and the handler list share one lock. SetSelected writes under
 * that lock, then queues a notification. Each queued notification copies the handler list and
 * reads the current selection again for every handler. If the selection changes before a queued
 * notification runs, it reports the newer machine. InitSelector selects the only machine of the
 * active cell when nothing is selected yet, then passes the plant structure to the lazily built
 * control.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure.Selectors;
using System.Windows.Forms;
using System.Drawing;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
using System.Threading;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using DRAVEVIO.Robotics.Paint.RobView.DefaultSelectors.Properties;


namespace DRAVEVIO.Robotics.Paint.RobView.DefaultSelectors.Machine
{
    public class MachineSelector : IBaseGUISelector, IMachineSelector
    {
        static MachineSelector m_current;
        /// <summary>
        /// The private constructor leaves this getter as the only way to get an instance, created
        /// on first read.
        /// </summary>
        public static MachineSelector Current
        {
            get
            {
                if (m_current == null)
                    m_current = new MachineSelector();
                return m_current;
            }
        }

        private IMachine m_selected;
        private Object lockObject = new Object();
        /// <summary>
        /// Used in place of a field-backed event so that adding, removing and copying handlers all
        /// take lockObject.
        /// </summary>
        private List<EventHandler<MachineSelectorEventArgs>> m_selectorDelegates = new List<EventHandler<MachineSelectorEventArgs>>();

        MachineSelectorControl machineControl;
        private MachineSelector() { /* NOP */ }

        #region IMachineSelector Implementation

        /// <summary>
        /// The selector control
        /// </summary>
        public Control SelectorControl
        {
            get
            {
                // Built on first access; InitSelector forces this through its cast.
                if (machineControl == null)
                {
                    machineControl = new MachineSelectorControl(this);
                }
                return machineControl;
            }
        }

        /// <summary>
        /// The button image
        /// </summary>
        public Image ButtonImage
        {
            get
            {
                // Returns null with no selection; an exception from the machine's Image is logged
                // and also gives null.
                try
                {
                    if (Selected != null)
                    {
                        return Selected.Image;
                    }
                    return null;
                }
                catch (Exception e)
                {
                    Logger.Internal.LogException(e);
                }
                return null;
            }            
        }

        /// <summary>
        /// The tool tip text for the selector
        /// </summary>
        public string ToopTipText
        {
            get { return "Machine selector"; }
        }

        /// <summary>
        /// Initialise the default selector implementation
        /// </summary>
        /// <param name="plantStructure">The plantStructure object</param>
        public void InitSelector(IPlantStructure plantStructure)
        {
            // Auto-selection fires the change notification before the control is initialised.
            if (Selected == null && Only1MachineInCell(plantStructure))
            {
                    SetSelected(plantStructure.ActiveCell.Machines[0]);
            }
            ((MachineSelectorControl)SelectorControl).InitSelector(plantStructure);
        }

        /// <summary>
        /// If there's only 1 machine in cell, it will be returned true
        /// </summary>
        /// <param name="plantStructure">Plant Structure</param>
        /// <returns>True if yes, otherwise false</returns>
        private bool Only1MachineInCell(IPlantStructure plantStructure)
        {
            // Any null along the chain, or a machine count other than one, gives false.
            return plantStructure != null 
                && plantStructure.ActiveCell != null 
                && plantStructure.ActiveCell.Machines != null
                && plantStructure.ActiveCell.Machines.Count == 1;
        }

        /// <summary>
        /// Indicates if no machine has been selected
        /// </summary>
        /// <returns>True if empty otherwise false</returns>
        public bool EmptySelection()
        {
            return (Selected == null);
        }

        /// <summary>
        /// An event which is raised when the machine selection has changed.
        /// </summary>
        public event EventHandler<MachineSelectorEventArgs> SelectedChangedEvent
        {
            add
            {
                lock (lockObject)
                {
                    m_selectorDelegates.Add(value);
                }
            }

            remove
            {
                lock (lockObject)
                {
                    // List.Remove drops only the first matching handler, so one added twice must
                    // be removed twice.
                    m_selectorDelegates.Remove(value);
                }
            }
        }

        /// <summary>
        /// Gets the currently selected machine
        /// </summary>
        public IMachine Selected
        {
            get
            {
                lock(lockObject)
                {
                    return m_selected;
                }
            }
        }

        /// <summary>
        /// Sets the currently selected machine
        /// </summary>
        /// <param name="machine">machine</param>
        public void SetSelected(IMachine machine)
        {
            lock(lockObject)
            {
                m_selected = machine;
            }            
            FireSelectedChanged();
        }

        /// <summary>
        /// Fires the selected changed event
        /// </summary>
        private void FireSelectedChanged()
        {
            // Handlers run on a pool thread, not the UI thread, so subscribers that touch controls
            // must marshal the call themselves.
            ThreadPool.QueueUserWorkItem((obj) =>
                {
                    EventHandler<MachineSelectorEventArgs>[] invList;
                    lock (lockObject)
                    {
                        // The copy lets handlers subscribe or unsubscribe during the loop without
                        // changing this list.
                        invList = m_selectorDelegates.ToArray();
                    }

                    foreach (EventHandler<MachineSelectorEventArgs> eventDelegate in invList)
                    {
                        // Each handler is wrapped on its own, so one that throws is logged and the
                        // rest still run.
                        try
                        {
                            IMachine localSelected = null;
                            lock (lockObject)
                            {
                                localSelected = m_selected;
                            }
                            eventDelegate(this, new MachineSelectorEventArgs(localSelected));                            
                        }
                        catch (Exception e)
                        {
                            Logger.Internal.LogException(e);
                        }
                    }
            });
        }
        #endregion IMachineSelector Implementation
    }

}
