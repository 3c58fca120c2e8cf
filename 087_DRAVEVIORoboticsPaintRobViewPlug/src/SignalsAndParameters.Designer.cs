using DRAVEVIO.Robotics.Paint.RobView.Controls.DataServerGroup;
using DRAVEVIO.Robotics.Paint.RobView.Controls.UserScreen;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.IpsExplorer
{
	public class SignalsAndParameters : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		private DRAVEVIO.Robotics.Paint.RobView.Controls.UserScreen.SignalEditViewControl m_SignalEdit;
		private DRAVEVIO.Robotics.Paint.RobView.Controls.UserScreen.SignalEditViewControl m_ParamEdit;
		private DRAVEVIO.Robotics.Paint.RobView.Controls.DataServerGroup.DataServerGroup m_DataServerGroupSignals;
		private DRAVEVIO.Robotics.Paint.RobView.Controls.DataServerGroup.DataServerGroup m_DataServerGroupParams;
		public SignalsAndParameters()
		{
			//
			// The InitializeComponent() call is required for Windows Forms designer support.
			//
			InitializeComponent();
		}
		System.Collections.Generic.List<string> GetTags(DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS.IIPS ips, string deviceName, bool getParams)
		{
			DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS.IDevice device = ips != null ? ips.FindDeviceByName(deviceName) : null;
			System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
			if (ips != null && device != null)
			{
				if (getParams == false)
				{
					foreach (DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS.ISignal simSignal in device.Signals)
						list.Add("ObjectModel." + deviceName + ".Signal." + ((DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS.IIPSSignal)simSignal).Name + "@" + ((DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure.IMachineElement)ips).Name);
				}
				else
				{
					foreach (DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS.IParameter simParam in device.Parameters)
						list.Add("ObjectModel." + deviceName + ".Param." + ((DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS.IIPSSignal)simParam).Name + "@" + ((DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure.IMachineElement)ips).Name);
				}
			}
			return list;
		}
		public void Show(DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS.IIPS ips, string deviceName)
		{
			if(this.Visible == true)
			{
			((DRAVEVIO.Robotics.Paint.RobView.Controls.DataServerGroup.DataServerGroup)m_SignalEdit.DataSource).Dispose();
			((DRAVEVIO.Robotics.Paint.RobView.Controls.DataServerGroup.DataServerGroup)m_ParamEdit.DataSource).Dispose();
			}
			
			//Signals
			m_DataServerGroupSignals.GroupDescriptor = new DRAVEVIO.Robotics.Paint.RobView.Controls.DataServerGroup.GroupDescriptor(50, GetTags(ips, deviceName,false));
			m_SignalEdit.DataSource = (DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Data.IDataSource)m_DataServerGroupSignals;
			m_SignalEdit.Init();
			//Params
			m_DataServerGroupParams.GroupDescriptor = new DRAVEVIO.Robotics.Paint.RobView.Controls.DataServerGroup.GroupDescriptor(1000, GetTags(ips, deviceName, true));
			m_ParamEdit.DataSource = (DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Data.IDataSource)m_DataServerGroupParams;
			m_ParamEdit.Init();
			//The form itself
			base.Show();
		}
		public void HideEx()
		{
			//If allready Hidden do nothing!
			if(this.Visible == true)
			{
			((DRAVEVIO.Robotics.Paint.RobView.Controls.DataServerGroup.DataServerGroup)m_SignalEdit.DataSource).Dispose();
			((DRAVEVIO.Robotics.Paint.RobView.Controls.DataServerGroup.DataServerGroup)m_ParamEdit.DataSource).Dispose();
			this.Hide();
			}
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();

			this.m_SignalEdit = new DRAVEVIO.Robotics.Paint.RobView.Controls.UserScreen.SignalEditViewControl();
			this.m_DataServerGroupSignals = new DRAVEVIO.Robotics.Paint.RobView.Controls.DataServerGroup.DataServerGroup(this.components);
			this.m_ParamEdit = new DRAVEVIO.Robotics.Paint.RobView.Controls.UserScreen.SignalEditViewControl();
			this.m_DataServerGroupParams = new DRAVEVIO.Robotics.Paint.RobView.Controls.DataServerGroup.DataServerGroup(this.components);
			this.SuspendLayout();
			// 
			// m_SignalEdit
			// 
			this.m_SignalEdit.AutoScroll = true;
			this.m_SignalEdit.DataSource = this.m_DataServerGroupSignals;
			this.m_SignalEdit.GUID = "f6b50b2d-f7e0-4326-a162-19a0a9be5e2b";
			this.m_SignalEdit.Location = new System.Drawing.Point(0, 0);
			this.m_SignalEdit.Margin = new System.Windows.Forms.Padding(0);
			this.m_SignalEdit.Name = "m_SignalEdit";
			this.m_SignalEdit.ShowFullName = false;
			this.m_SignalEdit.Size = new System.Drawing.Size(394, 221);
			this.m_SignalEdit.TabIndex = 0;
			this.m_SignalEdit.TrendSetup = null;
			this.m_SignalEdit.UseAsParamEdit = false;
			// 
			// m_DataServerGroupSignals
			// 
			this.m_DataServerGroupSignals.AlwaysActive = true;
			this.m_DataServerGroupSignals.GroupDescriptor = null;
			this.m_DataServerGroupSignals.Name = "m_DataServerGroupSignals";
			// 
			// m_ParamEdit
			// 
			this.m_ParamEdit.AutoScroll = true;
			this.m_ParamEdit.DataSource = this.m_DataServerGroupParams;
			this.m_ParamEdit.GUID = "2d617176-0359-4056-b2fa-eed387751956";
			this.m_ParamEdit.Location = new System.Drawing.Point(0, 229);
			this.m_ParamEdit.Margin = new System.Windows.Forms.Padding(0);
			this.m_ParamEdit.Name = "m_ParamEdit";
			this.m_ParamEdit.ShowFullName = false;
			this.m_ParamEdit.Size = new System.Drawing.Size(394, 221);
			this.m_ParamEdit.TabIndex = 1;
			this.m_ParamEdit.TrendSetup = null;
			this.m_ParamEdit.UseAsParamEdit = true;
			// 
			// m_DataServerGroupParams
			// 
			this.m_DataServerGroupParams.AlwaysActive = true;
			this.m_DataServerGroupParams.GroupDescriptor = null;
			this.m_DataServerGroupParams.Name = "m_DataServerGroupParams";
			// 
			// SignalsAndParameters
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.AutoSize = true;
			this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.ClientSize = new System.Drawing.Size(386, 416);
			this.Size = new System.Drawing.Size(410, 488);
			this.Controls.Add(this.m_ParamEdit);
			this.Controls.Add(this.m_SignalEdit);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SignalsAndParameters";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.TopMost = true;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SignalsAndParameters_FormClosing);
			this.ResumeLayout(false);
		}
		void SignalsAndParameters_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
					e.Cancel = true;
					HideEx();
		}


	}
}
