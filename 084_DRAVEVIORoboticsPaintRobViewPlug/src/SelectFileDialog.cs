namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.AddAColorEditor
{
    using System;
    using System.Windows.Forms;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;

    /// <summary>
    /// Picks the clean or fill sequence number (grade) a material uses in a cavity. SelectedGrade
    /// is the chosen number, or -2 when the user asks for a new sequence, which the form then
    /// creates in the colour change sequence editor.
    /// </summary>
    public class SelectFileDialog : Form
    {
        private readonly NumericUpDown _grade;
        private readonly Label _caption;

        public SelectFileDialog()
        {
            Text = Translation.GetString("Select sequence", "Select sequence");
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ClientSize = new System.Drawing.Size(300, 110);

            _caption = new Label { Left = 10, Top = 12, Width = 280 };
            _grade = new NumericUpDown { Left = 10, Top = 38, Width = 120, Minimum = 1, Maximum = 999 };
            var ok = new Button { Text = "OK", Left = 130, Top = 75, DialogResult = DialogResult.OK };
            var newSequence = new Button { Text = Translation.GetString("New sequence", "New sequence"), Left = 10, Top = 75, Width = 110 };
            var cancel = new Button { Text = Translation.GetString("Cancel", "Cancel"), Left = 210, Top = 75, DialogResult = DialogResult.Cancel };
            ok.Click += (s, e) => SelectedGrade = (int)_grade.Value;
            newSequence.Click += (s, e) =>
            {
                SelectedGrade = -2;
                DialogResult = DialogResult.OK;
            };
            Controls.AddRange(new Control[] { _caption, _grade, ok, newSequence, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        /// <summary>The chosen sequence number, -2 for a new sequence, 0 when nothing was chosen.</summary>
        public int SelectedGrade { get; private set; }

        public void Databind(IMachine machine, CavityAndMap cavityAndMap)
        {
            _caption.Text = string.Format("{0}: {1} {2}", machine.Name, cavityAndMap.cavity.Name,
                AddAColorTableFactory.GetMaterialMapType(cavityAndMap.cavityMaterialMapType));
        }

        public void Databind(IMachine machine, int cavity)
        {
            _caption.Text = string.Format("{0}: C{1}", machine.Name, cavity);
        }
    }
}
