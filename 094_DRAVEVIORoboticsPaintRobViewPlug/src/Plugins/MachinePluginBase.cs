using System;
using System.ComponentModel;

using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Designer;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure.Selectors;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins
{
	/// <summary>
	/// 	Base class for a Machine plugin, machine based.
	/// </summary>
	[TypeDescriptionProvider(typeof(ConcreteClassProvider<MachinePluginBase, ConcreteForm>))]
	public abstract class MachinePluginBase : PluginBase
	{
		#region Private fields

		private IMachineSelector m_machineSelector;
		private IMachine m_machine;

		#endregion

		/// <summary>
		///     Called when a different machine has been selected. Used to implement any functionality that needs to be changed when the machine is changed.
		/// </summary>
		/// <example>
		/// This code example demonstrates how MachineChanged method.
		/// <code language="CS">
		/// protected override void MachineChanged()
		/// {
		/// 	// Enable or disable a menu button dependent on if machine is a fanuc or not
		/// }
		/// </code>
		/// </example>
		protected abstract void MachineChanged();

		/// <summary>
		/// Setting a new machine first calls RemoveOldMachineEvents, so overrides can detach while
		/// the old machine is still referenced.
		/// </summary>
		protected IMachine Machine
		{
			get { return m_machine; }
			set
			{
				RemoveOldMachineEvents();
				m_machine = value;
			}
		}

		protected IMachineSelector MachineSelector
		{
			get { return m_machineSelector; }
			set
			{
				// Detaches from the previous selector before replacing it. SetupMachineSelector
				// writes the field directly, so it does not go through this step.
				RemoveMachineSelectorEvent();
				m_machineSelector = value;
			}
		}

		protected override void Dispose(bool disposing)
		{
			// Runs after base disposal, which has already removed the login and language handlers.
			base.Dispose(disposing);

			RemoveMachineSelectorEvent();
		}

		private void RemoveMachineSelectorEvent()
		{
			if (m_machineSelector != null)
			{
				m_machineSelector.SelectedChangedEvent -= SelectedMachineChanged;
			}
		}

		/// <summary>
		/// 	Initialization for the plugin.
		/// </summary>
		/// <example>
		/// 	<code language="CS">
		/// protected override void OnPluginInit()
		/// {
		/// 	// Called after API is available
		/// 
		/// 	// The following line creates a machine selector, a system defined GUI component for selecting and controlling machine. 
		/// 	this.MachineSelector = API.PlantStructure.Selector.ShowMachineSelector(this);
		/// 	this.MachineSelector.SelectedChangedEvent += this.SelectedMachineChanged;
		/// 	// Set the current machine
		/// 	this.SelectedMachineChanged(this, new MachineSelectorEventArgs(this.MachineSelector.Selected));
		/// 
		/// 	// Add any other code here
		/// }
		/// </code>
		/// </example>
		protected override void OnPluginInit()
		{
			base.OnPluginInit();

			// Base init comes first. The selector setup then runs on the init worker thread.
			SetupMachineSelector();
		}

		/// <summary>
		/// 	Method to setup the machine selector and show machine connection status.
		/// </summary>
		/// <remarks>Override this in a derived class to build a differently looking machine selector.</remarks>
		/// <example>
		/// This code example demonstrates how to implement an override for SetupMachineSelector, then add another custom machine selector.
		/// <code language="CS">
		/// protected override void SetupMachineSelector()
		/// {
		///     // Add a custom connection status
		///     customConnectionStatus = CustomStatusControl.Show(API.PlantStructure.Selector.SelectedMachine.MachineController.Robot.ConnectionStatus);
		///
		///     // This is the machine selector costume GUI component
		///     Panel machineSelector = MachineSelector.Tool;
		///     this.Controls.Add(machineSelector);
		/// }
		/// </code>
		/// </example>
		protected virtual void SetupMachineSelector()
		{
			// The following line shows a system defined GUI component for selecting and
			// controlling machine. 
			m_machineSelector = API.PlantStructure.Selector.ShowMachineSelector(this);


			// Attached before the first manual call, so later selection changes are not missed.
			m_machineSelector.SelectedChangedEvent += SelectedMachineChanged;

			// Set the current machine for the form before translation so we can
			// use malinfo in translation
			SelectedMachineChanged(this, new MachineSelectorEventArgs(m_machineSelector.Selected));
		}

		/// <summary>
		///     Called when a different machine has been selected. Method collects machine related information from other machines.
		/// </summary>
		/// <param name="sender">void value.</param>
		/// <param name="e">void value.</param>
		protected virtual void SelectedMachineChanged(object sender, MachineSelectorEventArgs e)
		{
			try
			{
				// Order is: before hook, detach, assign, MachineChanged, attach.
				// RemoveOldMachineEvents runs twice per change, because the Machine setter calls
				// it again, so overrides must tolerate repeated calls.
				BeforeMachineChanged();

				RemoveOldMachineEvents();
                
                Machine = e.Machine;
				MachineChanged();

				SetupNewMachineEvents();
			}
			catch (Exception ex)
			{
				// Errors are logged and not rethrown, so a failure can leave the machine only
				// partly switched.
				Logger.Internal.LogException(ex);
			}
		}

		protected virtual void BeforeMachineChanged()
		{
		}

		protected virtual void SetupNewMachineEvents()
		{
		}

		protected virtual void RemoveOldMachineEvents()
		{
		}
	}

	public class ConcreteForm : MachinePluginBase
	{
		#region Overrides of PluginGUI

		protected override void MachineChanged()
		{
		}

		#endregion
	}
}
