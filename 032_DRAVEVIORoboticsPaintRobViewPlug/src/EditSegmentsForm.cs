using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin
{
    /// <summary>
    /// Picks the segments of one program: the machine's programs (index and alias) are listed
    /// with those already in the segment list checked. Segments is the checked program indexes,
    /// comma separated, in list order.
    /// </summary>
    public class EditSegmentsForm : Form
    {
        private readonly CheckedListBox _programs = new CheckedListBox();
        private readonly List<int> _indexes = new List<int>();

        public EditSegmentsForm(string programList, IMachine machine)
        {
            Text = "Edit Segments";
            Width = 320;
            Height = 400;
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            StartPosition = FormStartPosition.CenterParent;

            HashSet<int> current = ParseSegments(programList);
            IPaint paint = machine != null ? machine.GetProcess<IPaint>() : null;
            if (paint != null && paint.Programs != null)
            {
                foreach (IProgram program in paint.Programs)
                {
                    _indexes.Add(program.Index);
                    _programs.Items.Add(program.Index + " - " + program.Alias, current.Remove(program.Index));
                }
            }
            // Segments naming programs the machine does not list are kept.
            foreach (int index in current)
            {
                _indexes.Add(index);
                _programs.Items.Add(index.ToString(), true);
            }

            _programs.CheckOnClick = true;
            _programs.Dock = DockStyle.Fill;
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            AcceptButton = ok;
            CancelButton = cancel;
            Controls.Add(_programs);
            Controls.Add(buttons);
        }

        /// <summary>The checked program indexes, comma separated.</summary>
        public string Segments
        {
            get
            {
                List<string> checkedIndexes = new List<string>();
                for (int i = 0; i < _programs.Items.Count; i++)
                {
                    if (_programs.GetItemChecked(i))
                        checkedIndexes.Add(_indexes[i].ToString());
                }
                return string.Join(",", checkedIndexes);
            }
        }

        private static HashSet<int> ParseSegments(string programList)
        {
            HashSet<int> indexes = new HashSet<int>();
            if (string.IsNullOrEmpty(programList))
                return indexes;
            foreach (string part in programList.Split(new[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int index;
                if (int.TryParse(part.Trim(), out index))
                    indexes.Add(index);
            }
            return indexes;
        }
    }
}
