/*
 * Draws the base plate as a ring of AddressControl children inside panel1, one for each column of
 * row 0 of the active CBS base plate, each placed on a circle at its address angle. The control
 * holds the selection mode and the selected cartridge or address. Setting any of these makes every
 * child redraw, and the two selection setters then raise their event. SetActiveCBS fills the
 * panel, first disposing any children from a previous CBS. Clicking empty panel space clears the
 * selection for the current mode.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint.Options.CBS;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.CBS.BasePlate
{
	public class BasePlateControl : UserControl
	{
		private delegate void AddControlDelegate(AddressControl control);

		private System.ComponentModel.IContainer components;
		private Panel panel1;

		private ICBS m_CBS;

		public delegate void SelectionChangedDelegate(ICartridge cartridge);
		public event SelectionChangedDelegate OnCartridgeSelection;

		public delegate void SelectionAddressChangedDelegate(IAddress address);
		public event SelectionAddressChangedDelegate OnAddressSelection;

		private SelectionMode m_SelectionMode;
		internal SelectionMode SelectionMode
		{
			get { return m_SelectionMode; }
			set {
				m_SelectionMode = value;
				RefreshGUI();
			}
		}

		private ICartridge m_SelectedCartridge;
        internal ICartridge SelectedCartridge
		{
			get { return m_SelectedCartridge; }
			set {
				m_SelectedCartridge = value;
				RefreshGUI();
				if ( OnCartridgeSelection != null )
				{
					OnCartridgeSelection( m_SelectedCartridge );
				}
			}
		}

		internal ICBS ActiveCBS
		{
			get { return m_CBS; }
		}

		private void RefreshGUI()
		{
			// Each child is cast to AddressControl, so panel1 must hold only controls added
			// through AddControl.
			foreach(AddressControl addressControl in panel1.Controls )
			{
				addressControl.RefreshGUI();
			}
		}

		private IAddress m_SelectedAddress;
        internal IAddress SelectedAddress
		{
			get { return m_SelectedAddress; }
			set {
				m_SelectedAddress = value;
				RefreshGUI();
				if ( OnAddressSelection != null )
				{
					OnAddressSelection( m_SelectedAddress );
				}
			}
		}

		public BasePlateControl()
		{
			InitializeComponent();
		}

		public void SetActiveCBS( ICBS cbs )
		{
			if ( m_CBS != null )
			{
				// Old children are removed only when a previous CBS was set; passing null just
				// empties the panel.
				ClearControls();
			}
			m_CBS = cbs;
			if ( ( m_CBS != null ) && ( m_CBS.BasePlate != null ) )
			{
				LayoutAddressGUIControls();
			}
		}

		private void LayoutAddressGUIControls()
		{
			try
			{
				// Calculate center of control
				int r = Math.Min( panel1.Width / 2, panel1.Height / 2 );
				// The center is (r, r), so on a non-square panel the ring sits in the top-left
				// square.
				Point center = new Point( r, r );

				// For a 300x300 panel, r is 150 and boxRadius is 100; an angle of 90 gives posX
				// 150 and posY 250.
				int boxRadius = r-50;

				for (int j = 0; j < m_CBS.BasePlate.Columns; j++)
				{
					IAddress address = m_CBS.BasePlate.GetAddress( 0, j );

					if ( address != null )
					{
						Logger.Internal.LogDebugMessage( "BasePlateControl-LayoutAddressGUIControls", "Address " + j
							+ ": " + address.Angle );
						// Calculate position
						int posX = ((int)(boxRadius * Math.Cos(Math.PI/180 * address.Angle))+center.X );
						int posY = ((int)(boxRadius * Math.Sin(Math.PI/180 * address.Angle))+center.Y );

						// Create control
						AddressControl addressControl = new AddressControl( this, address );

						// Shifts by half the control size so the control is centered on the
						// computed point.
						addressControl.Location = new Point( posX-addressControl.Width/2, posY-addressControl.Height/2 );

						// Add control
						AddControl( addressControl );
					}
					else
					{
						address = m_CBS.BasePlate.GetAddress( 0, j );
					}
				}
			}
			catch ( Exception e )
			{
				// Errors are logged and swallowed, so controls already added stay on the panel.
				Logger.Internal.LogException( e );
			}
		}
		private void AddControl( AddressControl control )
		{
			if ( panel1.InvokeRequired )
			{
				// Off the UI thread, the add is queued with BeginInvoke and happens later, not
				// before this call returns.
				panel1.BeginInvoke(new AddControlDelegate(AddControl),control);
			}
			else
			{
				panel1.Controls.Add(control);
			}
		}

		private void ClearControls()
		{
			if ( panel1.InvokeRequired )
			{
				panel1.BeginInvoke(new MethodInvoker(ClearControls));
				return;
			}
			// Disposing a child removes it from panel1.Controls, so iterating a copy avoids
			// changing the collection during the loop.
			Control[] controls = new Control[panel1.Controls.Count];
			panel1.Controls.CopyTo(controls, 0);
			foreach(Control control in controls)
			{
				control.Dispose();
			}
			panel1.Controls.Clear();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
		}

		private void panel1_Click(object sender, EventArgs e)
		{
			if ( m_SelectionMode == SelectionMode.Cartridge  )
			{
				// In cartridge mode the select-all checkbox is also unchecked.
				CBS.theCBSPlugin.chkSelectAll.Checked = false;
				SelectedCartridge = null;
			}
			else
			{
				SelectedAddress = null;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if ( disposing && ( components != null ) )
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.panel1 = new Panel();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.panel1.Dock = DockStyle.Fill;
			this.panel1.Location = new Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new Size(300, 300);
			this.panel1.TabIndex = 0;
			this.panel1.Click += new EventHandler(this.panel1_Click);
			// 
			// BasePlateControl
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.panel1);
			this.Name = "BasePlateControl";
			this.Size = new Size(300, 300);
			this.ResumeLayout(false);
		}
	}
}
