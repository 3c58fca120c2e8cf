using System;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls.JobQueueControl
{
  /// <summary>
  /// Control for selecting a controller from a drop down list
  /// </summary>
  public class ControllerComboBox : ComboBox
  {

    private delegate void RemoveMethodDelegate(int index);
    private delegate void AddItemDelegate(IController controller);

    /// <summary>
    /// Gets the selected controller
    /// </summary>
    public IController SelectedController
    {
      get
      {
        if (SelectedItem != null && SelectedItem is IController)
        {
          return (IController)SelectedItem;
        }

        return null;
      }
    }

    /// <summary>
    /// Call this when the control has been instanciated
    /// </summary>
    public void OnInitControl()
    {
      FindAllMachines();
      ConnectToPlantStructureEvents();
    }

    #region internal

    /// <summary>
    /// Releases resources
    /// </summary>
    /// <param name="disposing"></param>
    protected override void Dispose(bool disposing)
    {
      base.Dispose(disposing);

      // Unsubscribing after base.Dispose; these handlers are on long-lived plant-structure objects
      // that would otherwise keep this control alive.
      PluginAPI.RobView.API.PlantStructure.ElementCreated -= PlantStructure_MachineCreated;
      PluginAPI.RobView.API.PlantStructure.ElementRemoved -= PlantStructure_MachineRemoved;

      // Unsubscribe on machines
      foreach (IMachine machine in PluginAPI.RobView.API.PlantStructure.GetAllElements<IMachine>())
      {
        machine.ControllerCreated -= machine_ControllerCreated;
        machine.ControllerRemoved -= machine_ControllerRemoved;

        if (machine.Controller != null)
        {
          machine.Controller.ConnectionChanged -= Controller_ConnectionChanged;
        }
      }
    }

    /// <summary>
    /// Look for all machines
    /// </summary>
    private void FindAllMachines()
    {
      //
      // Search for machines in the plantstructure, when a machine has been
      // found for the first time, add its controller to the list
      //
      foreach (IMachine machine in PluginAPI.RobView.API.PlantStructure.GetAllElements<IMachine>())
      {
        machine.ControllerCreated += machine_ControllerCreated;
        machine.ControllerRemoved += machine_ControllerRemoved;

        if (machine.Controller != null)
        {
          // ConnectionChanged is watched even while disconnected, so the controller is added as
          // soon as it connects.
          machine.Controller.ConnectionChanged += Controller_ConnectionChanged;

          if (machine.Controller.Connected)
          {
            AddItem(machine.Controller);
          }
        }
      }
    }

    /// <summary>
    /// Connect to events in the plantstructure
    /// </summary>
    private void ConnectToPlantStructureEvents()
    {
      // Runs after FindAllMachines, so a machine created between the two calls gets no handlers.
      PluginAPI.RobView.API.PlantStructure.ElementCreated += PlantStructure_MachineCreated;
      PluginAPI.RobView.API.PlantStructure.ElementRemoved += PlantStructure_MachineRemoved;
    }

    /// <summary>
    /// New machine added
    /// </summary>
    /// <param name="element"></param>
    private void PlantStructure_MachineCreated(IElement element)
    {
      IMachine machine = element as IMachine;

      // ElementCreated fires for every element type; only machines are of interest. Any controller
      // the new machine already has is not added here, only ones created later.
      if (machine != null)
      {
        machine.ControllerCreated += machine_ControllerCreated;
        machine.ControllerRemoved += machine_ControllerRemoved;
      }
    }

    /// <summary>
    /// Machine removed
    /// </summary>
    /// <param name="element"></param>
    private void PlantStructure_MachineRemoved(IElement element)
    {
      IMachine machine = element as IMachine;

      if (machine != null)
      {
        machine.ControllerCreated -= machine_ControllerCreated;
        machine.ControllerRemoved -= machine_ControllerRemoved;
      }
    }

    /// <summary>
    /// Remove the controller from this list when ControllerRemoved
    /// is raised on the machine element
    /// </summary>
    /// <param name="element">The machine that the controller belongs to</param>
    /// <param name="content">The controller element</param>
    void machine_ControllerRemoved(IMachine element, IController content)
    {
      if (this.InvokeRequired)
      {
        this.Invoke(new MethodInvoker(delegate { machine_ControllerRemoved(element, content); }));
        return;
      }

      if (content != null)
      {
        int index = Exist(content);

        // Selection is cleared before removal so SelectedController never returns a controller
        // that has gone.
        if (content == this.SelectedItem)
        {
          this.SelectedItem = null;
        }

        if (index != -1)
        {
          RemoveItem(index);
        }
      }
    }

    /// <summary>
    /// Add this controller to this list when ControllerCreated is raised
    /// on the machine element
    /// </summary>
    /// <param name="element">The machine that the controller belongs to</param>
    /// <param name="content">The controller element</param>
    private void machine_ControllerCreated(IMachine element, IController content)
    {
      if (content != null)
      {
        content.ConnectionChanged += Controller_ConnectionChanged;

        if (content.Connected)
        {
          AddItem(content);
        }
      }
    }

    /// <summary>
    /// Controller gets connected or loses connection
    /// </summary>
    /// <param name="controller">The controller that changed</param>
    /// <param name="connected">If this parameter is true the controller is connected</param>
    private void Controller_ConnectionChanged(IController controller, bool connected)
    {
      if (controller != null)
      {
        if (connected)
        {
          // The duplicate check stops a controller reported connected twice from being listed
          // twice.
          if (Exist(controller) == -1)
          {
            AddItem(controller);
          }
        }
        else  //disconnected
        {
          int index = Exist(controller);

          if (index != -1)
          {
            RemoveItem(index);
          }
        }
      }
    }
    /// <summary>
    /// Remove an item at index
    /// </summary>
    /// <param name="index"></param>
    private void RemoveItem(int index)
    {
      // Plant events can arrive on other threads; list changes are marshalled to the UI thread
      // with a blocking Invoke, so the handle must already exist.
      if (this.InvokeRequired)
      {
        this.Invoke(new RemoveMethodDelegate(RemoveItem), index);
        return;
      }

      this.Items.RemoveAt(index);

      // RefreshItems re-reads each item's display text after the list changes.
      RefreshItems();
    }
  
    /// <summary>
    /// Insert a new controller to this list
    /// </summary>
    /// <param name="controller">The controller to add</param>
    private void AddItem(IController controller)
    {
      if (this.InvokeRequired)
      {
        this.Invoke(new AddItemDelegate(AddItem), controller);
        return;
      }

      // No duplicate check here; callers that can repeat use Exist first.
      this.Items.Add(controller);

      RefreshItems();
    }

    /// <summary>
    /// Determine if controller exist in the list, if it exist return index 
    /// else return -1
    /// </summary>
    /// <param name="controller">The controller to find</param>
    /// <returns>Index of the found controller, otherwise -1</returns>
    private int Exist(IController controller)
    {
      for (int i = 0; i < Items.Count; i++)
      {
        IController comboController = Items[i] as IController;

        // Controllers are matched by Name, not by reference, so two distinct controllers with the
        // same name are treated as one.
        if (comboController != null && comboController.Name == controller.Name)
        {
          return i;
        }
      }
      return -1;
    }
    #endregion
  }
}
