/*
 * Lets the operator pick a program, material, option and quantity for one queue job and hands the
 * result back through OnButtonClicked. DataBind stores the paint process, job, queue index and
 * edit type, then refills Programs (with a NoProgram entry first) and Materials and preselects
 * items; RefreshLists repeats this with the stored values. On OK, CreateJob either builds a new
 * job through the queue or writes the selections into the given job, and the event carries that
 * job out. The selection setters marshal themselves onto the UI thread when called from another
 * thread.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint.JobQueue;
using DRAVEVIO.Robotics.Paint.RobView.Plugin.ProductionControl.Controls;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ProductionControl
{
    /// <summary>
    /// Interaction logic for JobQueueEditor.xaml
    /// </summary>
    public partial class JobQueueEditor : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// A handler that is already subscribed is not added again, so subscribing twice still gets
        /// one call per click.
        /// </summary>
        public event EventHandler<JobQueueEditorEventArgs> OnButtonClicked
        {
            add
            {
                if (_onButtonClicked == null || !(_onButtonClicked.GetInvocationList().Contains(value)))
                    _onButtonClicked += value;
            }
            remove
            {
                _onButtonClicked -= value;
            }
        }
        public enum ClickedButton
        {
            OK,
            Cancel
        }
        /// <summary>
        /// Stays null until the first subscription; FireOnButtonClicked checks for that before
        /// raising.
        /// </summary>
        private EventHandler<JobQueueEditorEventArgs> _onButtonClicked;

        //prop/field implemented INotifyPropertyChanged
        private IPaint _paintProcess;
        private IJobData _job;
        /// <summary>
        /// The job last built or edited on OK; it survives rebinding, so the next New or Insert
        /// opens with that job's program, material, option and quantity preselected.
        /// </summary>
        private IJobData _lastJob;
        private ObservableCollection<IProgram> _programs;
        private ObservableCollection<IMaterial> _materials;
        /// <summary>
        /// Queue position given to DataBind; it is used only as the Position of a job created for
        /// Insert.
        /// </summary>
        private int _jobIndex;
        private EditType _editType;
        public ObservableCollection<IProgram> Programs 
        {
            get
            {
                return _programs;
            }
            set
            {
                _programs = value;
                // Raised only when the collection object is replaced; Clear and Add on the same
                // collection are reported by the ObservableCollection itself.
                FirePropertyChanged("Programs");
            }
        }
        public ObservableCollection<IMaterial> Materials 
        {
            get
            {
                return _materials;
            }
            set
            {
                _materials = value;
                FirePropertyChanged("Materials");
            }
        }

        //constructor
        public JobQueueEditor()
        {
            InitializeComponent();
        }

        internal void DataBind(IPaint paintProcess, IJobData job, int index, EditType editType)
        {
            _paintProcess = paintProcess;
            _editType = editType;
            _job = job;
            _jobIndex = index;
            
            // With a null paint process the arguments are still stored, but the lists keep their
            // old contents and nothing is reselected.
            if (paintProcess != null)
            {
                // init programs collection
                if (Programs == null)
                    Programs = new ObservableCollection<IProgram>();
                else
                    Programs.Clear();
                
                //add "no program" to the top of the list
                Programs.Insert(0, new NoProgram());

                // populate program collection from paint process 
                foreach (IProgram prog in paintProcess.Programs)
                    Programs.Add(prog);

                // init materials collection
                if (Materials == null)
                    Materials = new ObservableCollection<IMaterial>();
                else
                    Materials.Clear();

                // populate material collection from paint process 
                foreach (IMaterial mat in paintProcess.Materials)
                    Materials.Add(mat);

                //Select item in list if we are passed an appropriate IJobData
                SetSelectedItems();
            }
        }

        /// <summary>
        /// Preference order: an Edit job shows its own values; otherwise the last saved job;
        /// otherwise any job passed in; otherwise the first entries, which for programs is the
        /// NoProgram placeholder.
        /// </summary>
        private void SetSelectedItems()
        {
            //if we have a job, select it
            if (_job != null && _editType == EditType.Edit)
            {
                SetSelectedFromJob(_job);
            }
            else if (_lastJob != null)
            {
                SetSelectedFromJob(_lastJob);
            }
            else
            {
                if (_job != null)
                {
                    SetSelectedFromJob(_job);
                }
                else
                {
                    SelectFirst();
                }
            }
        }

        private void SelectFirst()
        {
            SetSelectedProgram(Programs.FirstOrDefault());
            SetSelectedMaterial(Materials.FirstOrDefault());
        }

        /// <summary>
        /// Program and material are reselected only when the job resolves them; option and quantity
        /// are always copied into the boxes.
        /// </summary>
        private void SetSelectedFromJob(IJobData job)
        {
            IProgram program = job.GetProgram();
            if (program != null)
            {
                SetSelectedProgram(program);
            }
            IMaterial material = job.GetMaterial();
            if (material != null)
            {
                SetSelectedMaterial(material);
            }
            SetSelectedValues(job.Option, job.Quantity);
        }

        private void SetSelectedMaterial(IMaterial material)
        {
            // When called off the UI thread, the same call is queued on the list's dispatcher with
            // BeginInvoke, so the selection happens after this method returns.
            if (!lstViewMaterials.Dispatcher.CheckAccess())
            {
                lstViewMaterials.Dispatcher.BeginInvoke(new SetSelectedMaterialDelegate(SetSelectedMaterial), material);
            }
            else
            {
                if (material != null)
                {
                    // Matches by Index rather than by reference, since the job's material may be
                    // another object than the list entry; with no match, IndexOf(null) gives -1
                    // and the selection is cleared. Example: a material with Index 3 at list
                    // position 2 yields SelectedIndex 2.
                    lstViewMaterials.SelectedIndex =
                        Materials.IndexOf(Materials.Where(x => x.Index == material.Index).FirstOrDefault());
                    lstViewMaterials.ScrollIntoView(lstViewMaterials.SelectedItem);
                }
            }
        }

        private void SetSelectedProgram(IProgram program)
        {
            if (!lstViewPrograms.Dispatcher.CheckAccess())
            {
                lstViewPrograms.Dispatcher.BeginInvoke(new SetSelectedProgramDelegate(SetSelectedProgram), program);
            }
            else
            {
                if (program != null)
                {
                    // Because NoProgram sits at position 0 with Index 0, a job whose program has
                    // Index 0 selects the placeholder, which is found before any later entry with
                    // the same Index.
                    lstViewPrograms.SelectedIndex =
                        Programs.IndexOf(Programs.Where(x => x.Index == program.Index).FirstOrDefault());
                    lstViewPrograms.ScrollIntoView(lstViewPrograms.SelectedItem);
                }
            }
        }

        private void SetSelectedValues(int option, int quantity)
        {
            if (!mainBorder.Dispatcher.CheckAccess())
            {
                mainBorder.Dispatcher.BeginInvoke(new SetSelectedValuesDelegate(SetSelectedValues), option, quantity);
            }
            else
            {
                optionBox.Value = option;
                quantityBox.Value = quantity;
            }
        }

        /// <summary>
        /// Expects both lists to have a selection (btnOK_Click checks this first), since the Index
        /// of each is read; choosing NoProgram stores program index 0.
        /// </summary>
        private void CreateJob()
        {
            IProgram program = lstViewPrograms.SelectedItem as IProgram;
            IMaterial material = lstViewMaterials.SelectedItem as IMaterial;
            int option = optionBox.Value;
            int quantity = quantityBox.Value;

            // if we have a JobData then we changed it, else create a new one
            if (_job == null || _editType != EditType.Edit)
            {
                // New and Insert, and Edit without a job, always get a fresh job from the queue;
                // only Insert gives it a position, the queue slot passed to DataBind.
                _job = _paintProcess.JobQueue.CreateJobData(program.Index, material.Index, option, quantity);
                if (_editType == EditType.Insert)
                {
                    _job.Position = _jobIndex;
                }
            }
            else
            {
                // Edit changes the job object that was passed in, so the caller's reference
                // already holds the new values before the event fires.
                _job.Program = program.Index;
                _job.Material = material.Index;
                _job.Option = option;
                _job.Quantity = quantity;
            }

            _lastJob = _job;
        }

        internal void RefreshLists()
        {
            // Rebinds with the stored arguments; after an OK, _job is the job CreateJob produced,
            // not the one originally passed in.
            DataBind(_paintProcess, _job, _jobIndex, _editType);
        }

        #region Event Handling
        /// <summary>
        /// Both a program and a material must be selected; otherwise a warning is logged and no
        /// event is raised.
        /// </summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if (ProgramAndMaterialSelected())
            {
                CreateJob();
                FireOnButtonClicked(ClickedButton.OK, _job, _editType);
            }
            else
            {
                Logger.Operator.LogWarningMessage("JobQueueEditor", "Program or Material missing, unable to perform operation");
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel always reports a null job with EditType.New, whatever the edit type was.
            FireOnButtonClicked(ClickedButton.Cancel, null, EditType.New);
        }

        private void FireOnButtonClicked(ClickedButton button, IJobData job, EditType editType)
        {
            if (_onButtonClicked != null)
            {
                _onButtonClicked(this, new JobQueueEditorEventArgs(button, job, editType));
            }
        }

        private bool ProgramAndMaterialSelected()
        {
            IProgram program = lstViewPrograms.SelectedItem as IProgram;
            IMaterial material = lstViewMaterials.SelectedItem as IMaterial;
            return program != null && material != null;
        }
        #endregion Event Handling

        #region INotifyPropertyChanged Members

        /// <summary>
        /// For NotifiyPropertyChanged pattern impl
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// for NotifiyPropertyChanged pattern impl
        /// </summary>
        /// <param name="propName"></param>
        private void FirePropertyChanged(string propName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }

        #endregion

        private delegate void SetSelectedMaterialDelegate(IMaterial material);
        private delegate void SetSelectedProgramDelegate(IProgram program);
        private delegate void SetSelectedValuesDelegate(int option, int quantity);
        private delegate void InvokeMethodDelegate();
    }

    /// <summary>
    /// Immutable result of a button click: which button, the job (null on Cancel) and the edit type
    /// to apply.
    /// </summary>
    public class JobQueueEditorEventArgs : EventArgs
    {
        public JobQueueEditorEventArgs(JobQueueEditor.ClickedButton button, IJobData job, EditType editType)
        {
            _button = button;
            _job = job;
            _type = editType;
        }

        public JobQueueEditor.ClickedButton Button
        {
            get { return _button; }
        }
        private JobQueueEditor.ClickedButton _button;

        public IJobData Job
        {
            get { return _job; }
        }
        private IJobData _job;

        public EditType Type
        {
            get { return _type; }
        }
        private EditType _type;
    }
}
