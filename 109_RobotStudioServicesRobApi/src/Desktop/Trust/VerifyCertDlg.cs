/*
 * Modal prompt asking the user whether to trust a controller's certificate that failed TLS
 * validation. The constructor adds one link per failing certificate, storing the certificate in
 * the link's Tag so one shared click handler can display it. It then picks an icon and header text
 * from the combined errors. Each command link sets Response and closes the form, so callers read
 * Response after the dialog closes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using RobotStudio.Service.RobApi.Desktop;

namespace RobotStudio.Services.RobApi.Desktop.Trust
{
	public class VerifyCertDlg : Form
	{
		private IContainer components;

		private CommandLink commandLinkYes;

		private FlowLayoutPanel flowLayoutPanel1;

		private Label labelHeader;

		private Label label2;

		private CommandLink commandLinkYesRemember;

		private CommandLink commandLinkNo;

		private LinkLabel linkLabelViewCert;

		private Panel panel1;

		private PictureBox pictureBox1;

		private FlowLayoutPanel flowLayoutPanel2;

		/// <summary>
		/// Set only by the three command-link handlers; until one runs it holds the enum's default
		/// value.
		/// </summary>
		public ServerCertificateValidationResponse Response { get; private set; }

		public VerifyCertDlg()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// The designer's link serves the first error and a new link is added for each further one,
		/// so two errors give two links. Header checks run in order: all factory-default
		/// certificates, then any chain error, then any name mismatch; if none match, the designer
		/// header stays. An empty array makes All true, so the default-certificate message shows.
		/// </summary>
		public VerifyCertDlg(IRobNetscanController ctrl, CertificateErrorInfo[] errors) : this()
		{
			// Captured before the loop because the first pass overwrites this link's text, and
			// later links would otherwise repeat the suffix.
			string text = this.linkLabelViewCert.Text;
			LinkLabel linkLabel = this.linkLabelViewCert;
			for (int i = 0; i < errors.Length; i++)
			{
				if (i > 0)
				{
					LinkLabel linkLabel2 = new LinkLabel();
					linkLabel2.Margin = linkLabel.Margin;
					linkLabel2.AutoSize = true;
					linkLabel2.LinkClicked += this.LinkLabelViewCert_LinkClicked;
					this.flowLayoutPanel2.Controls.Add(linkLabel2);
					linkLabel = linkLabel2;
				}
				linkLabel.Tag = errors[i].Certificate;
				linkLabel.Text = text + " (" + errors[i].Protocol + ")";
			}
			if (errors.All((CertificateErrorInfo e) => VerifyCertDlg.IsFactoryDefaultCert(e.Certificate)))
			{
				this.pictureBox1.Image = Resources.Info;
				this.labelHeader.Text = string.Format(Resources.DefaultCertWarning, new object[]
				{
					ctrl.IPAddress
				});
				return;
			}
			if (errors.Any((CertificateErrorInfo e) => e.PolicyErrors.HasFlag(SslPolicyErrors.RemoteCertificateChainErrors)))
			{
				this.pictureBox1.Image = Resources.Warning;
				// Appends the first non-empty chain error text among all errors, or nothing if
				// none has one.
				this.labelHeader.Text = string.Format(Resources.CertTrustError, new object[]
				{
					ctrl.IPAddress
				}) + " " + errors.Select((CertificateErrorInfo e) => e.ChainError).FirstOrDefault((string s) => !string.IsNullOrEmpty(s));
				return;
			}
			if (errors.Any((CertificateErrorInfo e) => e.PolicyErrors.HasFlag(SslPolicyErrors.RemoteCertificateNameMismatch)))
			{
				this.pictureBox1.Image = Resources.Warning;
				this.labelHeader.Text = string.Format(Resources.CertTrustError, new object[]
				{
					ctrl.IPAddress
				}) + " " + Resources.CertMismatch;
			}
		}

		/// <summary>
		/// True only for a self-signed certificate (issuer equals subject) whose issuer contains
		/// both fixed organisation substrings.
		/// </summary>
		private static bool IsFactoryDefaultCert(X509Certificate cert)
		{
			return cert.Issuer == cert.Subject && cert.Issuer.Contains("O=DRAVEVIO") && cert.Issuer.Contains("OU=Robotics");
		}

		private void LinkLabelViewCert_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			// The as cast yields null when Tag is not an X509Certificate2.
			X509Certificate2UI.DisplayCertificate(((LinkLabel)sender).Tag as X509Certificate2, base.Handle);
		}

		private void CommandLinkYes_Click(object sender, EventArgs e)
		{
			this.Response = ServerCertificateValidationResponse.AcceptOnce;
			base.Close();
		}

		private void CommandLinkYesRemember_Click(object sender, EventArgs e)
		{
			// Unlike AcceptOnce, this matches this link's note promising no further prompt for the
			// same certificate.
			this.Response = ServerCertificateValidationResponse.WhiteList;
			base.Close();
		}

		private void CommandLinkNo_Click(object sender, EventArgs e)
		{
			this.Response = ServerCertificateValidationResponse.Reject;
			base.Close();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(VerifyCertDlg));
			this.commandLinkYes = new CommandLink();
			this.flowLayoutPanel1 = new FlowLayoutPanel();
			this.label2 = new Label();
			this.panel1 = new Panel();
			this.labelHeader = new Label();
			this.pictureBox1 = new PictureBox();
			this.linkLabelViewCert = new LinkLabel();
			this.commandLinkYesRemember = new CommandLink();
			this.commandLinkNo = new CommandLink();
			this.flowLayoutPanel2 = new FlowLayoutPanel();
			this.flowLayoutPanel1.SuspendLayout();
			this.panel1.SuspendLayout();
			((ISupportInitialize)this.pictureBox1).BeginInit();
			this.flowLayoutPanel2.SuspendLayout();
			base.SuspendLayout();
			resources.ApplyResources(this.commandLinkYes, "commandLinkYes");
			this.commandLinkYes.Name = "commandLinkYes";
			this.commandLinkYes.UseVisualStyleBackColor = true;
			this.commandLinkYes.Click += this.CommandLinkYes_Click;
			this.flowLayoutPanel1.Controls.Add(this.label2);
			this.flowLayoutPanel1.Controls.Add(this.panel1);
			this.flowLayoutPanel1.Controls.Add(this.flowLayoutPanel2);
			this.flowLayoutPanel1.Controls.Add(this.commandLinkYes);
			this.flowLayoutPanel1.Controls.Add(this.commandLinkYesRemember);
			this.flowLayoutPanel1.Controls.Add(this.commandLinkNo);
			resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
			this.flowLayoutPanel1.Name = "flowLayoutPanel1";
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			this.panel1.Controls.Add(this.labelHeader);
			this.panel1.Controls.Add(this.pictureBox1);
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Name = "panel1";
			resources.ApplyResources(this.labelHeader, "labelHeader");
			this.labelHeader.Name = "labelHeader";
			resources.ApplyResources(this.pictureBox1, "pictureBox1");
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.TabStop = false;
			resources.ApplyResources(this.linkLabelViewCert, "linkLabelViewCert");
			this.linkLabelViewCert.Name = "linkLabelViewCert";
			this.linkLabelViewCert.TabStop = true;
			this.linkLabelViewCert.LinkClicked += this.LinkLabelViewCert_LinkClicked;
			resources.ApplyResources(this.commandLinkYesRemember, "commandLinkYesRemember");
			this.commandLinkYesRemember.Name = "commandLinkYesRemember";
			this.commandLinkYesRemember.Note = "You will not be asked again when connecting to a controller with this certificate.";
			this.commandLinkYesRemember.UseVisualStyleBackColor = true;
			this.commandLinkYesRemember.Click += this.CommandLinkYesRemember_Click;
			resources.ApplyResources(this.commandLinkNo, "commandLinkNo");
			this.commandLinkNo.Name = "commandLinkNo";
			this.commandLinkNo.UseVisualStyleBackColor = true;
			this.commandLinkNo.Click += this.CommandLinkNo_Click;
			resources.ApplyResources(this.flowLayoutPanel2, "flowLayoutPanel2");
			this.flowLayoutPanel2.Controls.Add(this.linkLabelViewCert);
			this.flowLayoutPanel2.Name = "flowLayoutPanel2";
			resources.ApplyResources(this, "$this");
			base.AutoScaleMode = AutoScaleMode.Font;
			base.ControlBox = false;
			base.Controls.Add(this.flowLayoutPanel1);
			base.FormBorderStyle = FormBorderStyle.FixedDialog;
			base.Name = "VerifyCertDlg";
			base.ShowInTaskbar = false;
			this.flowLayoutPanel1.ResumeLayout(false);
			this.flowLayoutPanel1.PerformLayout();
			this.panel1.ResumeLayout(false);
			((ISupportInitialize)this.pictureBox1).EndInit();
			this.flowLayoutPanel2.ResumeLayout(false);
			this.flowLayoutPanel2.PerformLayout();
			base.ResumeLayout(false);
		}
	}
}
