namespace DRAVEVIO.Robotics.Paint.RobView.PlantStructureAccess
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Threading;
    using System.Windows.Forms;
    using IO.FileSystem.Cache.Local;
    using PluginAPI.Localization;
    using Properties;

    /// <summary>
    /// Provides a progress form that shows the Delete Machine progress.
    /// </summary>
    public class DeleteProgressForm : Form
    {
        #region Fields
        /// <summary>
        /// Describes a machine that will be deleted.
        /// </summary>
        private Machine _machine;

        /// <summary>
        /// The background worker deletes the machine in a separate thread.
        /// </summary>
        private BackgroundWorker _backGroundWorker = new BackgroundWorker();
        #endregion

        #region constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="DeleteProgressForm"/> class.
        /// </summary>
        public DeleteProgressForm()
        {
            this.InitializeComponent();

            this.lblPleaseWait.Text = Translation.GetString("textid1");
            this._backGroundWorker.DoWork += new DoWorkEventHandler(this.bW_DoWork);
            this._backGroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.bW_RunWorkerCompleted);
        }
        #endregion

        #region methods
        /// <summary>
        /// Shows the form and deletes machine.
        /// </summary>
        /// <param name="machine">The machine.</param>
        public void ShowFormAndDeleteMachine(Machine machine)
        {
            this._machine = machine;
            // The static event would keep this form reachable, so the handler is removed again
            // when the worker completes.
            LocalCache.LocalCacheDeletionPath += new EventHandler<LocalCacheDeletionPathEventArgs>(this.LocalCache_LocalCacheDeletionPath);
            // The worker starts after the machine is assigned.
            this._backGroundWorker.RunWorkerAsync();
            this.StartPosition = FormStartPosition.CenterScreen;
            // This blocks until bW_RunWorkerCompleted sets DialogResult.
            this.ShowDialog();
        }

        /// <summary>
        /// Shows the path that is currently being scanned or deleted.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache.Local.LocalCacheDeletionPathEventArgs" /> instance containing the event data.</param>
        private void LocalCache_LocalCacheDeletionPath(object sender, LocalCacheDeletionPathEventArgs e)
        {
            // Invoke needs a window handle. This waits 50 ms only once and does not check again.
            if (!this.IsHandleCreated)
            {
                Thread.Sleep(50);
            }

            if (e.Scanning)
            {
                // The event is raised on the deleting thread, so the label is updated through
                // Invoke on the UI thread.
                this.lblProgressInformation.Invoke(
                        (MethodInvoker)delegate
                                {
                                    // This strips the plant structure prefix so that only the
                                    // relative path is shown. For example, "C:\Plant" (8
                                    // characters) turns "C:\Plant\M1\a.xml" into "\M1\a.xml". The
                                    // path must be at least as long as the prefix, or Substring
                                    // throws.
                                    this.lblProgressInformation.Text = Translation.GetString("textid2") + e.Path.Substring(this._machine.PlantStructurePath.Length);
                                });
            }
            else
            {
                this.lblProgressInformation.Invoke(
                    (MethodInvoker)delegate
                            {
                                this.lblProgressInformation.Text = Translation.GetString("textid3") + e.Path.Substring(this._machine.PlantStructurePath.Length);
                            });
            }
        }

        /// <summary>
        /// Handles the RunWorkerCompleted event of the bW control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RunWorkerCompletedEventArgs"/> instance containing the event data.</param>
        private void bW_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            LocalCache.LocalCacheDeletionPath -= new EventHandler<LocalCacheDeletionPathEventArgs>(this.LocalCache_LocalCacheDeletionPath);
            // Setting DialogResult on the modal form closes it, and ShowDialog then returns OK,
            // or Abort if the deletion failed.
            DialogResult = e.Error != null ? System.Windows.Forms.DialogResult.Abort : System.Windows.Forms.DialogResult.OK;
        }

        /// <summary>
        /// Handles the DoWork event of the bW control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="DoWorkEventArgs"/> instance containing the event data.</param>
        private void bW_DoWork(object sender, DoWorkEventArgs e)
        {
            // The worker is started in ShowFormAndDeleteMachine after it sets the machine. If
            // unset, it waits 100 ms once; if the machine is still unset it returns without
            // deleting, and the completed handler still closes the dialog with OK.
            if (this._machine == null)
            {
                Thread.Sleep(100);
                if (this._machine == null)
                {
                    return;
                }
            }

            this._machine.DeleteMachine();
        }
        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">True if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Initializes the components.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblPleaseWait = new System.Windows.Forms.Label();
            this.lblProgressInformation = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();

            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();

            // 
            // lblPleaseWait
            // 
            this.lblPleaseWait.AutoSize = true;
            this.lblPleaseWait.Location = new Point(59, 12);
            this.lblPleaseWait.Name = "lblPleaseWait";
            this.lblPleaseWait.Size = new Size(375, 13);
            this.lblPleaseWait.TabIndex = 0;
            
            // 
            // lblProgressInformation
            // 
            this.lblProgressInformation.AutoSize = true;
            this.lblProgressInformation.Location = new Point(59, 38);
            this.lblProgressInformation.Name = "lblProgressInformation";
            this.lblProgressInformation.Size = new Size(0, 13);
            this.lblProgressInformation.TabIndex = 2;

            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = Resources.loading_circle;
            this.pictureBox1.Location = new Point(12, 12);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new Size(41, 39);
            this.pictureBox1.SizeMode = PictureBoxSizeMode.CenterImage;
            this.pictureBox1.TabIndex = 1;
            this.pictureBox1.TabStop = false;

            // 
            // DeleteProgressForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoSize = true;
            this.ClientSize = new Size(462, 68);
            this.ControlBox = false;
            this.Controls.Add(this.lblProgressInformation);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.lblPleaseWait);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DeleteProgressForm";
            this.Text = "Deleting...";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        #region Fields

        /// <summary>
        /// Field for the components.
        /// </summary>
        private IContainer components;

        /// <summary>
        /// A label containing the text 'please wait.'
        /// </summary>
        private Label lblPleaseWait;

        /// <summary>
        /// A picture box showing a image of a spinning wheel while the file delete is in progress.
        /// </summary>
        private PictureBox pictureBox1;

        /// <summary>
        /// A label containing the name of the operation running at the moment.
        /// </summary>
        private Label lblProgressInformation;
        #endregion
    }
}
