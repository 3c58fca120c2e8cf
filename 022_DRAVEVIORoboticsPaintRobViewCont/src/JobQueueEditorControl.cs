/*
 * Edits one queued paint job, or prepares a new one for appending or inserting. DataBind hands the
 * entry and mode to a thread-pool worker. The worker reaches the controls only by posting
 * ClearAllControls, UpdateComboBoxs and UpdateControlWithEntry back to the UI thread, where they
 * run in that order. The two combo boxes are filled only when clicked, from the paint process
 * taken in the Machine setter. The command button checks the selections, builds or updates the
 * IJobData and raises CommandButtonPressedEvent with it and the mode. The last program, material,
 * option and quantity used are kept in static fields, so they carry over between all instances.
 */
using System;
using System.Threading;
using System.Windows.Forms;

using DRAVEVIO.Robotics.Paint.RobView.GUILibrary;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint.JobQueue;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls.JobQueueControl
{
    public partial class JobQueueEditorControl : ControlBase
    {
        /// <summary>
        /// Used with BeginInvoke so UpdateControlWithEntry can call itself again on the UI thread
        /// with the same mode.
        /// </summary>
        private delegate void UpdateControlWithEntryDelegate(EditType editType);
        private delegate void UpdateControlsDelegate();

        /// <summary>
        /// Static, so every editor instance shares these remembered values. Null means nothing is
        /// remembered yet; for program and material, null is also what choosing the placeholder
        /// stores. A new job then shows the placeholder, or keeps the defaults set by
        /// ClearAllControls.
        /// </summary>
        private static IMaterial m_lastUsedMaterial = null;
        private static IProgram m_lastProgramUsed = null;
        private static int? m_lastOptionUsed = null;
        private static int? m_lastQuantityUsed = null;
        /// <summary>
        /// Placeholder items put into the combo boxes. IsProgramSelected and IsMaterialSelected
        /// accept them by comparing ToString with these strings. CreateJobQueueEntry turns them
        /// into index 0 because they are not IProgram or IMaterial.
        /// </summary>
        private readonly string NO_MATERIAL_STRING = "No Material";
        private readonly string NO_PROGRAM_STRING = "No Program";

        /// <summary>
        /// Raised only after both selections pass the checks, with the created or edited job and
        /// the mode that was bound.
        /// </summary>
        internal event CommandButtonPressedDelegate CommandButtonPressedEvent;
        public event EventHandler CancelButtonPressedEvent;

        /// <summary>
        /// Paint process of the machine; null until Machine is set. While it is null the combo
        /// boxes are never filled and the command button cannot create a job.
        /// </summary>
        IPaint m_Paint;
        private IMachine m_Machine;
        /// <summary>
        /// Job being edited. It is null in the new-job modes, which makes CreateJobQueueEntry
        /// create a new one.
        /// </summary>
        IJobData m_job;
        EditType m_editType;

        /// <summary>
        /// Constructor
        /// </summary>
        public JobQueueEditorControl()
        {
            InitializeComponent();
        }

        #region Public methods

        /// <summary>
        /// Machine the data model resides under.
        /// </summary>
        public IMachine Machine
        {
            get
            {
                return m_Machine;
            }

            set
            {
                // Setting the machine resets the fields at once on the caller's thread; the
                // helpers post to the UI thread themselves when needed.
                m_Machine = value;
                m_Paint = m_Machine.GetProcess<IPaint>();
                UpdateControls();
            }
        }

        #endregion

        /// <summary>
        /// Stores the entry and mode at once, then does the control refresh on the thread pool so
        /// the caller returns without waiting. UpdateControlWithEntry sets m_job back to null for
        /// every mode except Edit.
        /// </summary>
        internal void DataBind(IJobData entry, EditType type)
        {
            m_job = entry;
            m_editType = type;
            //Don't want to block anything.
            ThreadPool.QueueUserWorkItem(new WaitCallback(DataBindThread), type);
        }

        private void DataBindThread(object obj)
        {
            EditType type = (EditType)obj;
            // Each step posts its own work with BeginInvoke, so clearing, prompt text and filling
            // from the entry are queued in this order. Because of that order, the clear does not
            // wipe the values filled in from the entry.
            UpdateControls();
            UpdateControlWithEntry(type);
        }

        private void UpdateControlWithEntry(EditType editType)
        {
            // When called from the worker this only queues itself on the UI thread and returns;
            // the else branch does the real work.
            if (btnCommandButton.InvokeRequired)
            {
                //Invoke back onto the main UI(Thread safe)
                btnCommandButton.BeginInvoke(new UpdateControlWithEntryDelegate(UpdateControlWithEntry), new object[] { editType });
            }
            else
            {
                //Update the main UI with new data
                lblPosition.Visible = false;
                // Starts from the compact layout (height 172, buttons at 134) with the position
                // field hidden. Only the Insert branch below brings back the taller layout (186,
                // 180, buttons at 151).
                numPosition.Visible = false;
                this.Size = new System.Drawing.Size(this.Width, 172);
                grbNewJob.Size = new System.Drawing.Size(grbNewJob.Width, 163);
                btnCancel.Location = new System.Drawing.Point(btnCancel.Left, 134);
                btnCommandButton.Location = new System.Drawing.Point(btnCommandButton.Left, 134);

                switch (editType)
                {
                    // Each combo gets the job's own program or material as its only item, so index
                    // 0 selects it; the full list appears only when the user clicks the box.
                    // Setting Value throws ArgumentOutOfRangeException if the job's option or
                    // quantity lies outside that control's Minimum and Maximum.
                    case EditType.Edit:

                        //If we are in edit mode fill in the values with those of the selected entry.
                        cmbQueueProgram.Items.Add(m_job.GetProgram());
                        cmbQueueProgram.SelectedIndex = 0;
                        cmbQueueProgram.Text = m_job.GetProgram().ToString();
                        cmbMaterial.Items.Add(m_job.GetMaterial());
                        cmbMaterial.SelectedIndex = 0;
                        cmbMaterial.Text = m_job.GetMaterial().ToString();
                        numericUpDownOption.Value = m_job.Option;
                        numericUpDownQuantity.Value = m_job.Quantity;
                        btnCommandButton.Text = "Ok";
                        grbNewJob.Text = "Edit job";
                        toolTip.SetToolTip(btnCommandButton, Translation.GetString("Press to accept changes to job"));
                        break;
                    // Append and Insert both start a new job and fill in the remembered values.
                    // For example, after appending with option 5 and quantity 3, the next new job
                    // opens with 5 and 3.
                    default:
                        m_job = null;
                        // Display the last value set or blank.
                        if (m_lastUsedMaterial != null)
                        {
                            cmbMaterial.Items.Add(m_lastUsedMaterial);
                            cmbMaterial.SelectedIndex = 0;
                            cmbMaterial.Text = m_lastUsedMaterial.ToString();
                        }
                        else
                        {// use a constant for the string
                            cmbMaterial.Items.Add(NO_MATERIAL_STRING);
                            cmbMaterial.SelectedIndex = 0;
                            cmbMaterial.Text = NO_MATERIAL_STRING;
                        }
                        if (m_lastProgramUsed != null)
                        {
                            cmbQueueProgram.Items.Add(m_lastProgramUsed);
                            cmbQueueProgram.SelectedIndex = 0;
                            cmbQueueProgram.Text = m_lastProgramUsed.ToString();
                        }
                        else
                        {// use a constant for the string
                            cmbQueueProgram.Items.Add(NO_PROGRAM_STRING);
                            cmbQueueProgram.SelectedIndex = 0;
                            cmbQueueProgram.Text = NO_PROGRAM_STRING;
                        }
                        if (m_lastQuantityUsed != null)
                        {
                            numericUpDownQuantity.Value = (decimal)m_lastQuantityUsed;
                        }
                        if (m_lastOptionUsed != null)
                        {
                            numericUpDownOption.Value = (decimal)m_lastOptionUsed;
                        }

                        // Every mode that reaches this point other than Append gets the taller
                        // layout and shows numPosition. Its value becomes the new job's position
                        // only when the mode is Insert.
                        if (editType == EditType.Append)
                        {
                            m_job = null;
                            btnCommandButton.Text = Translation.GetString("Append");
                            grbNewJob.Text = Translation.GetString("New Job");
                            toolTip.SetToolTip(btnCommandButton, Translation.GetString("Press to add job to queue"));
                        }
                        else
                        {
                            lblPosition.Visible = true;
                            numPosition.Visible = true;
                            this.Size = new System.Drawing.Size(this.Width, 186);
                            grbNewJob.Size = new System.Drawing.Size(grbNewJob.Width, 180);
                            btnCancel.Location = new System.Drawing.Point(btnCancel.Left, 151);
                            btnCommandButton.Location = new System.Drawing.Point(btnCommandButton.Left, 151);
                            btnCommandButton.Text = Translation.GetString("Insert");
                            grbNewJob.Text = Translation.GetString("New Job");

                            toolTip.SetToolTip(btnCommandButton, Translation.GetString("Press to insert job to queue"));
                        }
                        break;
                }
            }
        }
        #region Programmer's methods

        private void UpdateControls()
        {
            // Clearing always happens; the prompt text is set only when a paint process is known.
            ClearAllControls();
            if (m_Paint != null)
            {
                Initialize();
            }
        }

        /// <summary>
        /// In order to thread the updating of the UI we need to be able to clear the data on the other thread.
        /// </summary>
        private void ClearAllControls()
        {
            if (cmbQueueProgram.InvokeRequired)
            {
                //Need to invoke onto this main thread
                cmbQueueProgram.BeginInvoke(new UpdateControlsDelegate(ClearAllControls));
            }
            else
            {
                cmbQueueProgram.Items.Clear();
                cmbQueueProgram.Text = "";
                cmbMaterial.Items.Clear();
                cmbMaterial.Text = "";
                // Option 0 and quantity 1 match the designer defaults, so a new job with nothing
                // remembered starts from them.
                numericUpDownOption.Value = 0;
                numericUpDownQuantity.Value = 1;
            }
        }

        private void Initialize()
        {
            try
            {
                UpdateComboBoxs();
            }
            catch (Exception e)
            {
                Logger.Internal.LogMessage(Severity.Error, "JobQueueControl", "::Initialize{...}" + e.Message, null);
            }

        }

        private void UpdateComboBoxs()
        {
            try
            {
                if (cmbQueueProgram.InvokeRequired)
                {
                    cmbQueueProgram.BeginInvoke(new UpdateControlsDelegate(UpdateComboBoxs));
                }
                else
                {
                    // Sets a prompt only when nothing is selected. ClearAllControls has already
                    // emptied the boxes by this point.
                    if (cmbQueueProgram.SelectedItem == null)
                    {
                        cmbQueueProgram.Text = Translation.GetString("Please select a program");
                    }
                    if (cmbMaterial.SelectedItem == null)
                    {
                        cmbMaterial.Text = Translation.GetString("Please select a Material");
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Internal.LogMessage(Severity.Error, "JobQueueEditorControl", "::AppendProgramToComboBox{...} " + e.ToString(), null);
            }
        }
        #endregion

        /// <summary>
        /// Checks the program before the material, so at most one error icon shows at a time. A
        /// passing program check stores the program into the static last-used field even when the
        /// material check then fails.
        /// </summary>
        private void btnCommandButton_Click(object sender, EventArgs e)
        {
            try
            {
                errorProvider.Clear();
                if (!IsProgramSelected())
                {
                    errorProvider.SetError(cmbQueueProgram, Translation.GetString("Please select a program"));
                }
                else if (!IsMaterialSelected())
                {
                    errorProvider.SetError(cmbMaterial, Translation.GetString("Please select a material"));
                }
                else
                {
                    // CreateJobQueueEntry sets m_job before the event is raised, so subscribers
                    // receive the job built or edited here.
                    CreateJobQueueEntry();
                    if (CommandButtonPressedEvent != null)
                    {
                        CommandButtonPressedEvent(m_job, m_editType);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Internal.LogMessage(Severity.Error, "jobQueueEditorControl",
                    "::btnJobQueueAppend_Click{...}" + ex.ToString(), null);
            }
        }

        /// <summary>
        /// Verify the program name. If no program has been specify it will set the program name to
        /// no program in lastly used program name.
        /// </summary>
        /// <returns>True if ok otherwise false</returns>
        private bool IsProgramSelected()
        {
            // Returns true for a real program or for the placeholder, and false when nothing or
            // any other item is selected. For example, choosing the placeholder stores null, so
            // the next new job shows the placeholder again.
            if (cmbQueueProgram.SelectedItem == null)
            {
                return false;
            }
            else if (cmbQueueProgram.SelectedItem is IProgram)
            {
                m_lastProgramUsed = cmbQueueProgram.SelectedItem as IProgram;
                return true;
            }
            else if (cmbQueueProgram.SelectedItem.ToString() == NO_PROGRAM_STRING)
            {
                m_lastProgramUsed = null;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Verify the material. If no material has been specify it will set the
        /// lastly used material to no material.
        /// </summary>
        /// <returns>True if ok otherwise false</returns>
        private bool IsMaterialSelected()
        {
            // Same rules as IsProgramSelected, applied to the material box and m_lastUsedMaterial.
            if (cmbMaterial.SelectedItem == null)
            {
                return false;
            }
            else if (cmbMaterial.SelectedItem is IMaterial)
            {
                m_lastUsedMaterial = cmbMaterial.SelectedItem as IMaterial;
                return true;
            }
            else if (cmbMaterial.SelectedItem.ToString() == NO_MATERIAL_STRING)
            {
                m_lastUsedMaterial = null;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Creates/Edits Jobqueeue data based on type of user control.
        /// </summary>
        private void CreateJobQueueEntry()
        {
            // A placeholder string fails these casts, leaving program or material null, which maps
            // to index 0. For example, program 7 with the material placeholder gives a job with
            // indexes 7 and 0.
            IProgram program = cmbQueueProgram.SelectedItem as IProgram;
            IMaterial material = cmbMaterial.SelectedItem as IMaterial;
            int option = (int)numericUpDownOption.Value;
            int quantity = (int)numericUpDownQuantity.Value;
            int materialIndex = 0;
            int programIndex = 0;
            if (material != null)
            {
                materialIndex = material.Index;
            }

            if (program != null)
            {
                programIndex = program.Index;
            }

            // Option and quantity are remembered on every accepted press, edits included.
            m_lastOptionUsed = option;
            m_lastQuantityUsed = quantity;
            // Null means a new-job mode, so a fresh job data object comes from the process queue.
            // Otherwise the edited job is changed in place, and that same object is passed with
            // the event.
            if (m_job == null)
            {
                m_job = m_Paint.JobQueue.CreateJobData(programIndex, materialIndex, option, quantity);
                if (m_editType == EditType.Insert)
                {
                    // Only Insert uses the position field (1–99); in Append the job keeps the
                    // position CreateJobData gave it.
                    m_job.Position = (int)numPosition.Value;
                }
            }
            else
            {
                m_job.Program = programIndex;
                m_job.Material = materialIndex;
                m_job.Option = option;
                m_job.Quantity = quantity;
            }
        }

        private void cmbMaterial_Click(object sender, EventArgs e)
        {
            errorProvider.Clear();
            if (m_Paint != null)
            {
                // Skips the rebuild when the list holds exactly the process's materials, which
                // keeps the current selection. A rebuild clears Items and, with them, the
                // selection.
                if (MaterialEquals())
                {
                    return;
                }
                cmbMaterial.Items.Clear();
                foreach (IMaterial material in m_Paint.Materials)
                {
                    try
                    {
                        cmbMaterial.Items.Add(material);
                    }
                    catch (Exception ex)
                    {
                        Logger.Internal.LogMessage(Severity.Error, "JobQueueEditorControl", "::cmbMaterial_Click{...} " + ex.ToString(), null);
                    }
                }
                //Ensure that no material is always listed as an option
                if (NeedToAddNoMaterial())
                {
                    // Placed at index 0 so the placeholder is the first choice. It is skipped only
                    // when a material's Alias already equals the placeholder text.
                    cmbMaterial.Items.Insert(0, NO_MATERIAL_STRING);
                }
            }
        }

        private bool NeedToAddNoMaterial()
        {
            // Runs right after the list is rebuilt from the process materials, when every item is
            // an IMaterial.
            foreach (IMaterial mat in cmbMaterial.Items)
            {
                if (mat.Alias == NO_MATERIAL_STRING)
                {
                    return false;
                }
            }
            return true;
        }

        private bool MaterialEquals()
        {
            // Every item must be an IMaterial of the process. Any other item, such as the
            // placeholder, means the list does not match.
            if (m_Paint.Materials.Count != cmbMaterial.Items.Count)
            {
                return false;
            }
            for (int i = 0; i < cmbMaterial.Items.Count; i++)
            {
                IMaterial mat = cmbMaterial.Items[i] as IMaterial;
                if (mat == null || !m_Paint.Materials.Contains(mat))
                {
                    return false;
                }
            }
            return true;
        }

        private void cbQueueProgram_Click(object sender, EventArgs e)
        {
            errorProvider.Clear();
            if (m_Paint != null)
            {
                // Unlike the material list, this one is rebuilt on every click, so an earlier
                // selection is cleared. With no programs, only the placeholder remains.
                cmbQueueProgram.Items.Clear();
                if (m_Paint.Programs != null)
                {
                    foreach (IProgram program in m_Paint.Programs)
                    {
                        try
                        {
                            cmbQueueProgram.Items.Add(program);
                        }
                        catch (Exception ex)
                        {
                            Logger.Internal.LogMessage(Severity.Error, "JobQueueEditorControl", "::cbQueueProgram_Click{...} " + ex.ToString(), null);
                        }
                    }
                }
                // Ensure that no program is always listed as an option
                cmbQueueProgram.Items.Insert(0, NO_PROGRAM_STRING);
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            if (CancelButtonPressedEvent != null)
            {
                // Listeners are told before the control hides itself, and they get null event
                // args.
                CancelButtonPressedEvent(this, null);
            }
            Hide();
        }

        private void grbNewJob_Enter(object sender, EventArgs e)
        {

        }
    }
}
