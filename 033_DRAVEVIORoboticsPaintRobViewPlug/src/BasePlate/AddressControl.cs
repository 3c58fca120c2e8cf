/*
 * Draws one base-plate address as an image picked from the address type, whether it holds a
 * cartridge, and the owning BasePlateControl's selection state, and lets the user select or drag
 * cartridges. It is built from a BasePlateControl and an IAddress. The constructor subscribes to
 * the address's content-changed event, so each change redraws through RefreshGUI, and Dispose
 * removes that subscription. Clicks write the selection back into the base plate. A drag starts
 * from a control holding a cartridge and is dropped on another control, which asks the base
 * plate's ActiveCBS to move the cartridge.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint.Options.CBS;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.CBS.BasePlate
{
  public partial class AddressControl : UserControl
  {
    private IAddress m_Address = null;
    public IAddress Address
    {
      get { return m_Address; }
    }

    private string m_AddressInfo = "";

    private BasePlateControl m_BasePlate = null;

    /// <summary>
    /// Leaves m_BasePlate and m_Address null, yet RefreshGUI, the click handler and the drag
    /// handlers all dereference them.
    /// </summary>
    public AddressControl()
    {
      InitializeComponent();
    }

    public AddressControl(BasePlateControl basePlate, IAddress address)
    {
      m_BasePlate = basePlate;
      m_Address = address;

      // Must run before RefreshGUI, because RefreshGUI sets panel1.BackgroundImage and panel1 is
      // created here.
      InitializeComponent();

      // Dispose removes this subscription again.
      m_Address.OnAddressContentChanged += new AddressContentChangedDelegate(m_Address_OnAddressContentChanged);

      RefreshGUI();
    }

    internal void RefreshGUI()
    {
      // When called from a thread other than the control's, BeginInvoke queues the same method on
      // the UI thread and returns without waiting.
      if (InvokeRequired)
      {
        BeginInvoke(new MethodInvoker(RefreshGUI));
        return;
      }

      try
      {
        // In cartridge mode, an address holding a cartridge shows the selected image if the
        // plugin's select-all box is checked or its cartridge is the base plate's
        // SelectedCartridge. An empty address shows its plain type image, and QuickClean reuses
        // the Parking image. Any other address type keeps its current image.
        if (m_BasePlate.SelectionMode == SelectionMode.Cartridge)
        {
          if (m_Address.Type == AddressType.Hole)
          {
            if (m_Address.Cartridge != null)
              panel1.BackgroundImage = ((CBS.theCBSPlugin.chkSelectAll.Checked || m_Address.Cartridge == m_BasePlate.SelectedCartridge) ? Properties.Resources.CartridgeSelected : Properties.Resources.Cartridge);
            else
              panel1.BackgroundImage = Properties.Resources.Hole;
          }
          else if (m_Address.Type == AddressType.Parking)
          {
            if (m_Address.Cartridge != null)
              panel1.BackgroundImage = ((CBS.theCBSPlugin.chkSelectAll.Checked || m_Address.Cartridge == m_BasePlate.SelectedCartridge) ? Properties.Resources.CartridgeSelected : Properties.Resources.Cartridge);
            else
              panel1.BackgroundImage = Properties.Resources.Parking;
          }
          else if (m_Address.Type == AddressType.QuickClean)
          {
            if (m_Address.Cartridge != null)
              panel1.BackgroundImage = ((CBS.theCBSPlugin.chkSelectAll.Checked || m_Address.Cartridge == m_BasePlate.SelectedCartridge) ? Properties.Resources.CartridgeSelected : Properties.Resources.Cartridge);
            else
              panel1.BackgroundImage = Properties.Resources.Parking;
          }
        }
        else
        {
          // In address mode, the highlight follows the base plate's SelectedAddress. A selected
          // address holding a cartridge shows AddressSelected_Cartridge whatever its type, and an
          // empty selected QuickClean address uses the Parking variant.
          if (m_Address.Type == AddressType.Hole)
          {
            if (m_BasePlate.SelectedAddress != null && m_Address == m_BasePlate.SelectedAddress)
            {
              if (m_Address.Cartridge != null)
                panel1.BackgroundImage = Properties.Resources.AddressSelected_Cartridge;
              else
                panel1.BackgroundImage = Properties.Resources.AddressSelected_Hole;
            }
            else
            {
              if (m_Address.Cartridge != null)
                panel1.BackgroundImage = Properties.Resources.Cartridge;
              else
                panel1.BackgroundImage = Properties.Resources.Hole;
            }
          }
          else if (m_Address.Type == AddressType.Parking)
          {
            if (m_BasePlate.SelectedAddress != null && m_Address == m_BasePlate.SelectedAddress)
            {
              if (m_Address.Cartridge != null)
                panel1.BackgroundImage = Properties.Resources.AddressSelected_Cartridge;
              else
                panel1.BackgroundImage = Properties.Resources.AddressSelected_Parking;
            }
            else
            {
              if (m_Address.Cartridge != null)
                panel1.BackgroundImage = Properties.Resources.Cartridge;
              else
                panel1.BackgroundImage = Properties.Resources.Parking;
            }
          }
          else if (m_Address.Type == AddressType.QuickClean)
          {
            if (m_BasePlate.SelectedAddress != null && m_Address == m_BasePlate.SelectedAddress)
            {
              if (m_Address.Cartridge != null)
                panel1.BackgroundImage = Properties.Resources.AddressSelected_Cartridge;
              else
                panel1.BackgroundImage = Properties.Resources.AddressSelected_Parking;
            }
            else
            {
              if (m_Address.Cartridge != null)
                panel1.BackgroundImage = Properties.Resources.Cartridge;
              else
                panel1.BackgroundImage = Properties.Resources.Parking;
            }
          }
        }
      }
      catch (Exception exc)
      {
        // Any exception while choosing an image is logged and swallowed, so the previous image
        // stays.
        Logger.Internal.LogException(exc);
      }
    }

    /// <summary>
    /// Builds newline-separated text from the type and access, adds the cartridge statistics when a
    /// cartridge is present, and also keeps the result in m_AddressInfo.
    /// </summary>
    internal string GetAddressInfo()
    {
      m_AddressInfo = "Type: " + m_Address.Type.ToString() +
        "\nAccess: " + m_Address.Access.ToString();

      if (m_Address.Cartridge != null)
      {
        string addressInfo =
          "Material: " + m_Address.Cartridge.Material.ToString() +
          "\nVolume: " + m_Address.Cartridge.Volume.ToString() +
          "\nLast Fill Time: " + m_Address.Cartridge.LastFillTime.ToString() +
          "\nTimes Cleaned: " + m_Address.Cartridge.TimesCleaned.ToString() +
          "\nTimes Filled: " + m_Address.Cartridge.TimesFilled.ToString() +
          "\nTimes FT Cleaned: " + m_Address.Cartridge.TimesFTCleaned.ToString();

        m_AddressInfo += "\n" + addressInfo;
      }

      return m_AddressInfo;
    }

    private void m_Address_OnAddressContentChanged(IAddress address)
    {
      RefreshGUI();
    }

    /// <summary>
    /// In cartridge mode, a click on an empty address does nothing. In address mode, any address
    /// becomes selected, empty or not.
    /// </summary>
    private void panel1_Click(object sender, EventArgs e)
    {
      if (m_BasePlate.SelectionMode == SelectionMode.Cartridge)
      {
        if (m_Address.Cartridge != null)
          m_BasePlate.SelectedCartridge = m_Address.Cartridge;
      }
      else
      {
        m_BasePlate.SelectedAddress = m_Address;
      }
    }

    private void panel1_DragDrop(object sender, DragEventArgs e)
    {
      // The payload is the source AddressControl that MouseMove passes to DoDragDrop, and drops of
      // other data are ignored.
      AddressControl ac = e.Data.GetData(typeof(AddressControl)) as AddressControl;
      if (ac != null)
      {
        if (m_Address.Cartridge != null)
        {
          MessageBox.Show("You cannot move a cartridge to an address already containing a cartridge", "Illegal cartridge user movement", MessageBoxButtons.OK, MessageBoxIcon.Warning);
          return;
        }

        // Together with the check above, a cartridge moves only to an empty address that is not a
        // Hole.
        if (m_Address.Type == AddressType.Hole)
        {
          MessageBox.Show("You cannot move a cartridge to a hole in the baseplate", "Illegal cartridge user movement", MessageBoxButtons.OK, MessageBoxIcon.Warning);
          return;
        }

        m_BasePlate.ActiveCBS.MoveCartridge(ac.m_Address, m_Address);
      }
    }

    private void panel1_DragEnter(object sender, DragEventArgs e)
    {
      // Each drag accepts Move whatever it carries, and DragDrop does the filtering.
      e.Effect = DragDropEffects.Move;
    }

    private void panel1_MouseMove(object sender, MouseEventArgs e)
    {
      // A drag starts only while the left button is held on a cartridge and the pointer has left
      // the client rectangle. Movement inside the control starts no drag, so simple clicks still
      // select.
      Region r = new Region(this.ClientRectangle);
      if (m_Address.Cartridge != null && e.Button == MouseButtons.Left && !r.IsVisible(e.Location))
      {
        // The control itself is the drag data, read back with GetData(typeof(AddressControl)).
        DoDragDrop(this, DragDropEffects.Move);
      }
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }

      // Runs whether or not disposing is true. It unsubscribes and drops the reference, so the
      // address's event no longer holds this control.
      if (m_Address != null)
      {
        m_Address.OnAddressContentChanged -= new AddressContentChangedDelegate(m_Address_OnAddressContentChanged);
        m_Address = null;
      }

      base.Dispose(disposing);
    }
  }
}
