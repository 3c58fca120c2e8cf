/*
 * Shows one job-queue entry as a list view row with six named columns. The static placements fix
 * their positions: job number 0, program number 1, program name 2, material 3, options 4, quantity
 * 5. Each string property reads its cell by name and writes through SetListViewSubItem, which
 * replaces that cell. The constructor leaves the job number empty for the owner to set; setting it
 * also shades rows with even job numbers.
 */
using System.Drawing;
using System.Windows.Forms;

using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint.JobQueue;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls.JobQueueControl
{   
    /// <summary>
    /// Place is the index of the subitem
    /// </summary>
    internal struct SubItemPlacement
    {
        internal string name;
        internal int place;

        internal SubItemPlacement(string name, int place)
        {
            this.name = name;
            this.place = place;
        }
    }

    internal class JobQueueEntryListViewItem : ListViewItem
    {
        /// <summary>
        /// Shared by all rows. The name is the subitem key used for lookup, and the place is the
        /// index the cell is inserted at.
        /// </summary>
        private static SubItemPlacement m_jobNumber = new SubItemPlacement("Job Number", 0);
        private static SubItemPlacement m_programNumber = new SubItemPlacement("ProgramNumber", 1);
        private static SubItemPlacement m_programName = new SubItemPlacement("ProgramName", 2);
        private static SubItemPlacement m_material = new SubItemPlacement("Material", 3);
        private static SubItemPlacement m_options = new SubItemPlacement("Options", 4);
        private static SubItemPlacement m_quantity = new SubItemPlacement("Quantity", 5);

        private IJobData m_entry;

        internal JobQueueEntryListViewItem(IJobData entry)
        {
            // Cells are filled in rising place order, so each insert lands at its intended index.
            // The empty job number gives a white row.
            m_entry = entry;            
            JobNumber = "";
            ProgramNumber = entry.Program.ToString();
            ProgramName = entry.GetProgram().ToString();
            Material = entry.GetMaterial().ToString();
            Options = entry.Option.ToString();
            Quantity = entry.Quantity.ToString();            
        }

        public IJobData Entry
        {
            get { return m_entry; }
            set { m_entry = value; }
        }

        internal string JobNumber
        {
            get
            {
                return SubItems[m_jobNumber.name].Text;
            }
            set
            {
                SetListViewSubItem(value, m_jobNumber);
                // Even job numbers get WhiteSmoke and all others White, which stripes the list.
                // For example, "4" gives WhiteSmoke, while "3" or "" gives White. A value that is
                // not a number throws FormatException from int.Parse.
                if (value != null && value != "" && (int.Parse(value)) % 2 == 0)
                {
                    BackColor = Color.WhiteSmoke;
                }
                else
                {
                    BackColor = Color.White;
                }
            }
        }
        internal string ProgramNumber
        {
            get
            {
                return SubItems[m_programNumber.name].Text;
            }
            set
            {
                this.SetListViewSubItem(value, m_programNumber);
            }
        }
        internal string ProgramName
        {
            get
            {
                return SubItems[m_programName.name].Text;
            }
            set
            {
                this.SetListViewSubItem(value, m_programName);
            }
        }
        internal string Material
        {
            get
            {
                return SubItems[m_material.name].Text;
            }
            set
            {
                this.SetListViewSubItem(value, m_material);
            }
        }
        internal string Options
        {
            get
            {
                return SubItems[m_options.name].Text;
            }
            set
            {
                this.SetListViewSubItem(value, m_options);
            }
        }
        internal string Quantity
        {
            get
            {
                return SubItems[m_quantity.name].Text;
            }
            set
            {
                this.SetListViewSubItem(value, m_quantity);
            }
        }
        private void SetListViewSubItem(string value, SubItemPlacement subItemListKey)
        {
            // Removing the old cell by key before adding the new one keeps one cell per name. A
            // place past the end appends instead of inserting, since Insert needs an index within
            // the collection.
            ListViewSubItem subItem = SubItems[subItemListKey.name];
            if (subItem != null)
            {
                SubItems.Remove(subItem);
            }

            subItem = new ListViewSubItem();
            subItem.Name = subItemListKey.name;
            subItem.Text = value;
            if (subItemListKey.place >= SubItems.Count)
            {
                SubItems.Add(subItem);
            }
            else
            {
                SubItems.Insert(subItemListKey.place, subItem);
            }
        }
    }
}
