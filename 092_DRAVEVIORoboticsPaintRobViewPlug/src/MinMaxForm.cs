using System;
using System.Globalization;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.SignalAnalyzer
{
    /// <summary>
    /// Asks for the range of the XY plot's colour axis. OK closes it only when both numbers parse.
    /// </summary>
    public class MinMaxForm : Form
    {
        private readonly TextBox txtMin = new TextBox();
        private readonly TextBox txtMax = new TextBox();

        public MinMaxForm()
        {
            Text = "Z - Min/Max";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ClientSize = new System.Drawing.Size(220, 100);

            Label lblMin = new Label { Text = "Min", Location = new System.Drawing.Point(10, 12), AutoSize = true };
            Label lblMax = new Label { Text = "Max", Location = new System.Drawing.Point(10, 40), AutoSize = true };
            txtMin.Location = new System.Drawing.Point(60, 10);
            txtMax.Location = new System.Drawing.Point(60, 38);
            txtMin.Width = txtMax.Width = 150;

            Button btnOk = new Button { Text = "OK", Location = new System.Drawing.Point(54, 68) };
            Button btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new System.Drawing.Point(135, 68) };
            btnOk.Click += btnOk_Click;
            AcceptButton = btnOk;
            CancelButton = btnCancel;
            Controls.AddRange(new Control[] { lblMin, txtMin, lblMax, txtMax, btnOk, btnCancel });
        }

        public double Min
        {
            get { return double.Parse(txtMin.Text, CultureInfo.CurrentCulture); }
            set { txtMin.Text = value.ToString(CultureInfo.CurrentCulture); }
        }

        public double Max
        {
            get { return double.Parse(txtMax.Text, CultureInfo.CurrentCulture); }
            set { txtMax.Text = value.ToString(CultureInfo.CurrentCulture); }
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            double value;
            if (double.TryParse(txtMin.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out value)
                && double.TryParse(txtMax.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out value))
            {
                DialogResult = DialogResult.OK;
            }
        }
    }
}
