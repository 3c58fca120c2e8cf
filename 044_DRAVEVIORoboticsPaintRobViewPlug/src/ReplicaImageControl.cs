/*
 * Shows one picture for a replica, chosen by the replica's role on its machine. Databind stores
 * the replica and sets the picture at once; until it is called, the designer's default IPS picture
 * stays.
 */
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.TemporaryStorageSyncTool
{
    public partial class ReplicaImageControl : UserControl
    {
        IReplica m_replica;

        public ReplicaImageControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Data bind the control
        /// </summary>
        public void Databind(IReplica replica)
        {  
            this.m_replica = replica;
            this.SetReplicaImage();
        }

        /// <summary>
        /// Sets the image of the replica
        /// </summary>
        private void SetReplicaImage()
        {
            // Uses the same name comparison as the tree: the controller replica gets the robot
            // picture, the IPS replica gets the IPS picture, and any other replica gets the data
            // picture.
            if (this.m_replica.Machine.Controller.Replica.Name == this.m_replica.Name)
            {
                this.picReplicaType.BackgroundImage = Properties.Resources.robot64_sync;
            }
            else if (this.m_replica.Machine.IPS.Replica.Name == this.m_replica.Name)
            {
                this.picReplicaType.BackgroundImage = Properties.Resources.Ips64_sync;
            }
            else
            {
                this.picReplicaType.BackgroundImage = Properties.Resources.data64_sync;
            }
        }

    }
}
