using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Data;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Designer;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Designer.TypeEditors;
using SWF=System.Windows.Forms;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls.ProcessControls.Mixer
{
    partial class Mixer
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;
        private System.Windows.Forms.Integration.ElementHost elementHost1;
        private MixerSymbol mixerSymbol1;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
            if (disposing)
            {
                elementHost1.Dispose();
            }
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.elementHost1 = new System.Windows.Forms.Integration.ElementHost();
            this.mixerSymbol1 = new DRAVEVIO.Robotics.Paint.RobView.Controls.ProcessControls.Mixer.MixerSymbol();
            this.SuspendLayout();
            // 
            // elementHost1
            // 
            this.elementHost1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.elementHost1.Location = new System.Drawing.Point(0, 0);
            this.elementHost1.Name = "elementHost1";
            this.elementHost1.Size = new System.Drawing.Size(75, 20);
            this.elementHost1.TabIndex = 0;
            this.elementHost1.Text = "elementHost1";
            this.elementHost1.Child = this.mixerSymbol1;
            // 
            // Mixer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.elementHost1);
            this.Size = this.elementHost1.Size;
            this.Name = "Mixer";
            this.ResumeLayout(false);

        }

        #endregion

        [DesignerVisible(true), Category("Data")]
        public IDataSource DataSource
        {
            get
            {
                return this._dataSource;
            }
            set
            {
                this._dataSource = value;
            }
        }


        [DesignerVisible(true), Category("Data")]
        [Editor(typeof(SignalEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string StatusSignal
        {
            get
            {
                return this._statusSignalName;
            }
            set
            {
                this._statusSignalName = value;
            }
        }
        private IDataSource _dataSource = null;
        private string _statusSignalName = string.Empty;
    }
}
