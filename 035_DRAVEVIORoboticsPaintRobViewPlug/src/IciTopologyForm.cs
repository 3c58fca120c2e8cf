/*
 * Hosts the ICI topology plugin view: a graph explorer on the left of a split panel and a WPF
 * version panel on the right. When the host reports a machine change, MachineChanged rebuilds
 * MainViewModel from the machine's IPS node, gives the explorer a DotStructure to draw and binds
 * the version panel to the new model. With no IPS node it shows the "No ICI on IPS" label instead
 * and drops the model. Click and hover events from the explorer are resolved by device name
 * through the model, either to select a node or to show a tooltip.
 */
using System;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.Plugin.CommStatus.IciTopology.dot;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using DRAVEVIO.Robotics.Paint.RobView.Plugin.CommStatus.IciTopology.ModelView;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.CommStatus.IciTopology
{
	[PluginInfo("Ici Topology", "Diagnostics", "Node.png", "first_aid_box32.png")]
	public class IciTopologyForm : MachinePluginBase
	{
		/// <summary>
		/// Rebuilt on every machine change and set to null when there is no machine or no IPS node;
		/// the click and tooltip handlers read it.
		/// </summary>
		private MainViewModel _mainViewModel;

		VersionInfo _versionInfoControl;

		private System.ComponentModel.IContainer components = null;
		private IpsExplorerControl m_IpsExplorerControl1;
		private SplitContainer splitContainer;
		private ToolTip toolTip1;
		private Label lblNoIci;

		public IciTopologyForm()
		{
			InitializeComponent();

			this.MouseMove += IciTopologyForm_MouseMove;
			
			// The version panel is a WPF control, so it is wrapped in an ElementHost to sit inside
			// the WinForms split panel; its DataContext is set later in MachineChanged.
			_versionInfoControl = new VersionInfo();
			var host = new System.Windows.Forms.Integration.ElementHost();
			host.Dock = DockStyle.Fill;
			host.Child = _versionInfoControl;
			splitContainer.Panel2.Controls.Add(host);
			if (m_IpsExplorerControl1 != null)
			{
				m_IpsExplorerControl1.ShowToolTip += m_IpsExplorerControl1_ShowToolTip;
				m_IpsExplorerControl1.DotObjectClicked += m_IpsExplorerControl1_DotObjectClicked;
			}
		}

		void IciTopologyForm_MouseMove(object sender, MouseEventArgs e)
		{
			// Any mouse movement over the form itself hides the tooltip shown by the explorer
			// hover handler.
			toolTip1.Hide(this);
		}

		void m_IpsExplorerControl1_DotObjectClicked(object sender, DotEventArgs e)
		{
			_mainViewModel.SetSelectedNode(e.DeviceName);
		}

		void m_IpsExplorerControl1_ShowToolTip(object sender, DotEventArgs e)
		{
			// The name is tried first as a node address path and then as a port key, each shown
			// for 3000 ms; if both match, the port's tooltip is shown last and replaces the
			// node's.
			var node = _mainViewModel.FindNode(e.DeviceName);
			if (node != null)
			{
				toolTip1.Show(node.State, this, e.ClickPoint, 3000);
			}

			var port = _mainViewModel.FindPort(e.DeviceName);
			if (port != null)
			{
				toolTip1.Show(port.NetworkType, this, e.ClickPoint, 3000);
			}
		}

		protected override void OnPluginInit()
		{
			base.OnPluginInit();

			// Hands the explorer's own tool strip to the host as this plugin's menu, so the
			// explorer must already exist from InitializeComponent.
			Plugin.Menu = m_IpsExplorerControl1.toolStrip1;
		}

		protected override void MachineChanged()
		{
			try
			{
				// A disposed explorer means there is nothing left to update, so the change is
				// ignored.
				if (m_IpsExplorerControl1.IsDisposed)
				{
					return;
				}

				if (Machine != null)
				{
					// No node on the IPS: show the label, clear the graph and drop the model, and
					// rebind the version panel before returning.
					if (Machine.IPS.Node == null)
					{
						ShowMissingICI();
						m_IpsExplorerControl1.SetDotCreator(null);
						_mainViewModel = null;
						this.BeginInvokeCheckDisposed(() =>
						{
							_versionInfoControl.DataContext = _mainViewModel;
							m_IpsExplorerControl1.Enabled = Machine != null;
						});
						return;
					}

					//Ensure that when the machine is connected we show the ips explorer 
					this.BeginInvokeCheckDisposed(() => 
                    {
						m_IpsExplorerControl1.Visible = true;
						lblNoIci.Visible = false;
					});


					// A new model tree is built from the IPS node on each change, so selection and
					// expand state from the previous machine are not carried over.
					_mainViewModel = new MainViewModel(Machine.IPS.Node);
					m_IpsExplorerControl1.SetDotCreator(new DotStructure(Machine));
					// If the node tree reports a load problem, a warning box with translated texts
					// is queued; the graph and model are still set up.
					if (!Machine.IPS.Node.ConfigLoadedCorrectlyCheckChildren())
					{
						this.BeginInvokeCheckDisposed(() => 
						{
							System.Windows.Forms.MessageBox.Show(
								this,
								TranslationGetString("textId1"),
								TranslationGetString("textId2"),
								MessageBoxButtons.OK,
								MessageBoxIcon.Warning);
						});
					}
				}
				else
				{
					m_IpsExplorerControl1.SetDotCreator(null);
					_mainViewModel = null;
				}
				// Reached with a built model or with null; binds the version panel to it and
				// enables the explorer only while a machine is set.
				this.BeginInvokeCheckDisposed(() =>
				{
					_versionInfoControl.DataContext = _mainViewModel;
					m_IpsExplorerControl1.Enabled = Machine != null;
				});
			}
			catch (Exception ex)
			{
				// Exceptions are logged and not rethrown, so a failed change leaves the view in
				// whatever state it had reached.
				Logger.Internal.LogException(ex);
			}
		}

		private string TranslationGetString(string id)
		{
			return Translation.GetString(id);
		}

		/// <summary>
		/// The IPS has no ICI node, show the text "No ICI on IPS".
		/// </summary>
		private void ShowMissingICI()
		{
			this.BeginInvokeCheckDisposed(() =>
            {
				// Centres the label over the explorer with integer division: width 467 and label
				// 180 give Left 233 - 90 = 143, height 454 and label 31 give Top 227 - 15 = 212.
				lblNoIci.Left = (m_IpsExplorerControl1.Width / 2) - (lblNoIci.Width / 2);
				lblNoIci.Top = (m_IpsExplorerControl1.Height / 2) - (lblNoIci.Height / 2);
				lblNoIci.Visible = true;
				m_IpsExplorerControl1.Visible = false;
			});
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Trigger.TriggerList triggerList1 = new DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Trigger.TriggerList();
			this.m_IpsExplorerControl1 = new IpsExplorerControl();
			this.splitContainer = new System.Windows.Forms.SplitContainer();
			this.lblNoIci = new System.Windows.Forms.Label();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			((System.ComponentModel.ISupportInitialize)(this.splitContainer)).BeginInit();
			this.splitContainer.Panel1.SuspendLayout();
			this.splitContainer.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_IpsExplorerControl1
			// 
			this.m_IpsExplorerControl1.Active = true;
			this.m_IpsExplorerControl1.BackColor = System.Drawing.Color.Gainsboro;
			this.m_IpsExplorerControl1.Cursor = System.Windows.Forms.Cursors.Default;
			this.m_IpsExplorerControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_IpsExplorerControl1.Enabled = false;
			this.m_IpsExplorerControl1.GraphGenToolAlgo = DotProcess.GraphGenTool.dot;
			this.m_IpsExplorerControl1.GraphicType = DotProcess.GraphPicType.gif;
			this.m_IpsExplorerControl1.Location = new System.Drawing.Point(0, 0);
			this.m_IpsExplorerControl1.Margin = new System.Windows.Forms.Padding(0);
			this.m_IpsExplorerControl1.Name = "m_IpsExplorerControl1";
			this.m_IpsExplorerControl1.Size = new System.Drawing.Size(467, 454);
			this.m_IpsExplorerControl1.TabIndex = 0;
			triggerList1.DataSource = null;
			this.m_IpsExplorerControl1.Triggers = triggerList1;
			// 
			// splitContainer
			// 
			this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainer.Location = new System.Drawing.Point(0, 0);
			this.splitContainer.Name = "splitContainer";
			// 
			// splitContainer.Panel1
			// 
			this.splitContainer.Panel1.Controls.Add(this.lblNoIci);
			this.splitContainer.Panel1.Controls.Add(this.m_IpsExplorerControl1);
			this.splitContainer.Size = new System.Drawing.Size(655, 454);
			this.splitContainer.SplitterDistance = 467;
			this.splitContainer.TabIndex = 1;
			// 
			// lblNoIci
			// 
			this.lblNoIci.AutoSize = true;
			this.lblNoIci.Font = new System.Drawing.Font("Microsoft Sans Serif", 20.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblNoIci.Location = new System.Drawing.Point(158, 200);
			this.lblNoIci.Name = "lblNoIci";
			this.lblNoIci.Size = new System.Drawing.Size(180, 31);
			this.lblNoIci.TabIndex = 1;
			this.lblNoIci.Text = "No ICI on IPS";
			this.lblNoIci.Visible = false;
			// 
			// toolTip1
			// 
			this.toolTip1.AutoPopDelay = 2000;
			this.toolTip1.InitialDelay = 1000;
			this.toolTip1.ReshowDelay = 100;
			this.toolTip1.ShowAlways = true;
			// 
			// IciTopologyForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(655, 454);
			this.Controls.Add(this.splitContainer);
			this.Name = "IciTopologyForm";
			this.Text = "IciTopologyForm";
			this.splitContainer.Panel1.ResumeLayout(false);
			this.splitContainer.Panel1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.splitContainer)).EndInit();
			this.splitContainer.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
