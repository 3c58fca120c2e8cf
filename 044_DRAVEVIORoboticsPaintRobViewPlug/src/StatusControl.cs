/*
 * Composes a status strip from a machine status panel, a replica image and a temporary storage
 * info panel. Each Databind overload binds some panels and decides which are visible. Binding a
 * machine hides both other panels, and binding a replica shows the image. Binding storage info
 * finds the replica by id through RobViewReplicaFactory and shows all three panels. A null info
 * hides only the info panel.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;
using DRAVEVIO.Robotics.Paint.RobView.Replica.TempStorage;
using DRAVEVIO.Robotics.Paint.RobView.Replica;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.TemporaryStorageSyncTool
{
    /// <summary>
    /// This is the status control showing the machine, the replica and
    /// temporary storage information.
    /// </summary>
    public class StatusControl : UserControl
    {
        private System.ComponentModel.IContainer components = null;
        private InfoControl infoControl;
        private ReplicaImageControl replicaImageControl;
        private MachineStatusControl machineStatusControl;

        /// <summary>
        /// Constructor.
        /// </summary>
        public StatusControl() : base()
        {
            InitializeComponent();
        }

        internal void Databind(IMachine machine)
        {
            machineStatusControl.Databind(machine);
            // Hidden here because no replica or storage info applies to a bare machine.
            replicaImageControl.Visible = false;
            infoControl.Visible = false;
        }

        internal void Databind(IReplica replica)
        {
            machineStatusControl.Databind(replica.Machine);
            replicaImageControl.Databind(replica);
            replicaImageControl.Visible = true;
            infoControl.Visible = false;
        }

        internal void Databind(RobViewTempStorageInfo info)
        {
            if (info != null)
            {
                // GetMachine and GetReplica each query the factory, so the replica is looked up
                // twice; an unknown id passes null to both child controls.
                machineStatusControl.Databind(GetMachine(info.ReplicaId));
                replicaImageControl.Databind(GetReplica(info.ReplicaId));
                infoControl.Databind(info);
                replicaImageControl.Visible = true;
                infoControl.Visible = true;
            }
            else
            {
                // The machine panel and the image keep their earlier binding and visibility.
                infoControl.Visible = false;
            }
        }

        private IMachine GetMachine(string replicaId)
        {
            IReplica replica = GetReplica(replicaId);

            if (replica != null)
            {
                return replica.Machine;
            }

            // No replica for the id means no machine.
            return null;
        }

        private IReplica GetReplica(string replicaId)
        {
            return RobViewReplicaFactory.GetReplica(replicaId);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Controls are docked in reverse order of adding, so the two Left panels take their widths
        /// first and infoControl fills what remains.
        /// </summary>
        private void InitializeComponent()
        {
            this.infoControl = new InfoControl();
            this.replicaImageControl = new ReplicaImageControl();
            this.machineStatusControl = new MachineStatusControl();
            this.SuspendLayout();
            // 
            // infoControl
            // 
            this.infoControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.infoControl.Location = new System.Drawing.Point(142, 0);
            this.infoControl.Name = "infoControl";
            this.infoControl.Size = new System.Drawing.Size(506, 100);
            this.infoControl.TabIndex = 3;
            // 
            // replicaImageControl
            // 
            this.replicaImageControl.Dock = System.Windows.Forms.DockStyle.Left;
            this.replicaImageControl.Location = new System.Drawing.Point(97, 0);
            this.replicaImageControl.Name = "replicaImageControl";
            this.replicaImageControl.Size = new System.Drawing.Size(45, 100);
            this.replicaImageControl.TabIndex = 5;
            // 
            // machineStatusControl
            // 
            this.machineStatusControl.Dock = System.Windows.Forms.DockStyle.Left;
            this.machineStatusControl.Location = new System.Drawing.Point(0, 0);
            this.machineStatusControl.Name = "machineStatusControl";
            this.machineStatusControl.Size = new System.Drawing.Size(97, 100);
            this.machineStatusControl.TabIndex = 4;
            // 
            // StatusControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.infoControl);
            this.Controls.Add(this.replicaImageControl);
            this.Controls.Add(this.machineStatusControl);
            this.Name = "StatusControl";
            this.Size = new System.Drawing.Size(648, 100);
            this.ResumeLayout(false);
        }
    }
}
