/*
 * Creates the name label and value text box and hooks their click, focus, key and resize events to
 * the handlers that switch between showing and typing a value.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Runtime.CompilerServices;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls.SignalSetter
{
	using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls;

    /// <summary>
    /// Designer part of this control
    /// </summary>
    partial class SignalSetter
    {
		/// <summary>
		/// Shows the tag value; pressing Return writes its text to the tag.
		/// </summary>
		private System.Windows.Forms.TextBox txtValue;
		private System.Windows.Forms.Label lblDisplayName;
		private System.ComponentModel.IContainer components = null;

		private delegate void InitDelegate();

        private void InitializeComponent()
		{
			txtValue = new System.Windows.Forms.TextBox();
			lblDisplayName = new System.Windows.Forms.Label();
			SuspendLayout();
			// 
			// txtValue
			// 
			txtValue.Anchor = System.Windows.Forms.AnchorStyles.Right;
			txtValue.Location = new System.Drawing.Point(72, 3);
			txtValue.Margin = new System.Windows.Forms.Padding(0);
			txtValue.Name = "txtValue";
			txtValue.Size = new System.Drawing.Size(34, 20);
			txtValue.TabIndex = 0;
			txtValue.WordWrap = false;
			txtValue.Click += new System.EventHandler(txtValue_Click);
			txtValue.Enter += new System.EventHandler(txtValue_Enter);
			txtValue.KeyDown += new System.Windows.Forms.KeyEventHandler(txtValue_KeyDown);
			txtValue.Leave += new System.EventHandler(txtValue_Leave);
			// 
			// lblDisplayName
			// 
			lblDisplayName.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left);
			lblDisplayName.Location = new System.Drawing.Point(0, 0);
			lblDisplayName.Margin = new System.Windows.Forms.Padding(0);
			lblDisplayName.Name = "lblDisplayName";
			lblDisplayName.Size = new System.Drawing.Size(69, 26);
			lblDisplayName.TabIndex = 1;
			lblDisplayName.Text = "DisplayName";
			lblDisplayName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			lblDisplayName.SizeChanged += new System.EventHandler(lblDisplayName_SizeChanged);
			// 
			// SignalSetter
			// 
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.BackColor = System.Drawing.Color.Transparent;
			Controls.Add(lblDisplayName);
			Controls.Add(txtValue);
			Name = "SignalSetter";
			Size = new System.Drawing.Size(106, 26);
			FontChanged += new System.EventHandler(this.SignalSetter_FontChanged);
			SizeChanged += new System.EventHandler(this.SignalSetter_SizeChanged);
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
