using System.Drawing;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Paint.RobView.InternalPlugins.DatabaseAdmin
{
    /// <summary>
    /// The event log box of the database admin page (layout only).
    /// </summary>
    public class UpdateEventLogControl : UserControl
    {
        private Label lblTitle;

        public UpdateEventLogControl()
        {
            this.lblTitle = new Label();
            this.SuspendLayout();
            this.lblTitle.Location = new Point(8, 8);
            this.lblTitle.Size = new Size(380, 20);
            this.lblTitle.Text = "Event log";
            this.Controls.Add(this.lblTitle);
            this.Name = "UpdateEventLogControl";
            this.Size = new Size(406, 127);
            this.ResumeLayout(false);
        }
    }
}
