/*
 * Runs a dialog that collects a trigger's name, signal, condition and value, checks them on every
 * edit and turns them into a TriggerViewModel. The constructor reads the existing triggers and
 * signals from the TriggerEngineViewModel, fills the combo boxes and validates once. Every input
 * event calls ValidateAllUserInputs, which enables OK only when both the name and the value pass.
 * FillWithTriggerData puts the form in edit mode by recording _originalName, so the edited trigger
 * may keep its own name. MakeTrigger reads the controls back and builds an AnalogTrigger or
 * DigitalTrigger to match the selected signal's type.
 */
using DRAVEVIO.Robotics.Paint.RobView.Database.SignalLog;
using DRAVEVIO.Robotics.Paint.RobView.Plugin.SignalAnalyzer.Logger.Model;
using DRAVEVIO.Robotics.Paint.RobView.Plugin.SignalAnalyzer.Logger.Model.Triggers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.SignalAnalyzer.Logger.GUI
{
    public partial class TriggerConfigForm : Form
    {
        private PluginAPI.Util.DispatchingCollection<ObservableCollection<Model.SignalViewModel>, SignalViewModel> _signalViewModels;
        /// <summary>
        /// Read once in the constructor; used for the duplicate-name check and to number the
        /// default name.
        /// </summary>
        private IEnumerable<Trigger> _existingTriggers;
        private TriggerEngineViewModel _triggerEngineViewModel;
        /// <summary>
        /// Until FillWithTriggerData sets this, only a blank name matches it, and blank names fail
        /// CheckIfNameIsValid, so a new trigger must use an unused name.
        /// </summary>
        private string _originalName = "";

        internal TriggerConfigForm(Model.TriggerEngineViewModel triggerEngineViewModel)
        {
            _triggerEngineViewModel = triggerEngineViewModel;
            _existingTriggers = _triggerEngineViewModel.GetTriggers();
            _signalViewModels = _triggerEngineViewModel.LoggerViewModel.Signals;

            // The fields above must be set first, and the controls exist only after this call.
            InitializeComponent();

            //Translation get text parameter
            string defaultTriggerName = Translation.GetString("triggerConfig.defaultTriggerName");
            // Example: with 2 existing triggers, the suggested name is the translated default text
            // followed by "3"; if that name is already taken, validation flags it.
            textBoxTriggerName.Text = defaultTriggerName + (_existingTriggers.Count() + 1).ToString();

            //setup suggestion input
            this.comboBoxAvailableSignals.DisplayMember = "Name";
            // ToList binds the combo box to a list of the signals as they are now; DisplayMember
            // makes each entry show its Name.
            this.comboBoxAvailableSignals.DataSource = _signalViewModels.ToList<SignalViewModel>();

            this.comboBoxConditions.DataSource = Enum.GetNames(typeof(SimpleTriggerOperators));

            ValidateAllUserInputs();
            // Called directly so the condition list and the enabled state of the value box match
            // the type of the signal selected at start; the handler validates again.
            this.comboBoxAvailableSignals_SelectedIndexChanged(this, new EventArgs());
        }

        /// <summary>
        /// Creates a trigger from the trigger config form.
        /// </summary>
        /// <returns></returns>
        /// <exception cref="Exception">If there is invalid configuration of trigger or signal then
        /// an exception will be thrown.</exception>
        internal TriggerViewModel MakeTrigger()
        {
            // Relies on the inputs having passed validation: with no selected signal, an
            // unparsable value or an operator not in the expected list, the getters below throw.
            TriggerViewModel resultTrigger =
                new TriggerViewModel(_triggerEngineViewModel);

            Signal signal = GetSelectedSignal();
            string triggerName = GetTriggerName();

            bool triggerHasBeenSet = false;
            
            Trigger trigger = null;
            // A signal type other than Analog or Digital leaves trigger null and triggerHasBeenSet
            // false, so the error box is shown.
            switch (signal.SignalType)
            {
                case SignalType.Analog:

                    SimpleTriggerOperators op = GetConditionalOperator();

                    // An analog trigger compares the signal against the parsed value with the
                    // chosen operator; it is built as a stand-alone trigger with no composite
                    // operator.
                    trigger = new AnalogTrigger(
                        GetAnalogValue(),
                        triggerName, op, signal, CompositeTriggerOperators.Unspecified);
                    trigger.Name = triggerName;

                    triggerHasBeenSet = resultTrigger.SetTrigger(trigger);
                    break;

                case SignalType.Digital:

                    // A digital trigger takes the True/False choice from the condition box and
                    // ignores the value box.
                    trigger = new DigitalTrigger(
                        GetBooleanOperator(), signal, CompositeTriggerOperators.Unspecified);
                    trigger.Name = triggerName;

                    triggerHasBeenSet = resultTrigger.SetTrigger(trigger);
                    break;
            }
            // On failure the user sees the error, but resultTrigger is still returned without a
            // trigger set by SetTrigger.
            if (!triggerHasBeenSet)
                MessageBox.Show("Error adding trigger", "Invalid Trigger", MessageBoxButtons.OK, MessageBoxIcon.Error);



            return resultTrigger;
        }

        /// <summary>
        /// Checks if the trigger name is valid and does not exist among other trigger names.
        /// </summary>
        /// <param name="triggerNameString"></param>
        private bool ValidateName(string triggerNameString)
        {
            //Get conditions.
            bool validTriggerName = CheckIfNameIsValid(triggerNameString);
            // Example: while editing "Trig1", typing "trig1" is not available because that trigger
            // exists, but it matches _originalName, so the second branch accepts it.
            bool nameAvailable = CheckIfNameIsAvailable(triggerNameString);
            bool triggerIsBeingEdited = CheckIfTriggerIsEdited(triggerNameString);

            //--New trigger!
            if (CanCreateNewTriggerName(nameAvailable, validTriggerName))
            {
                SetNameError(false, "");
                return true;
            }

            //--Edited trigger!!
            else if (CanEditCurrentTriggerName(validTriggerName, triggerIsBeingEdited))
            {
                SetNameError(false, "");
                return true;
            }

            //Feedback to user
            if (!validTriggerName)
            {
                SetNameError(true, "Trigger name contains invalid characters!");
                return false;
            }
            // Reached only with a valid name that another trigger already uses.
            if (!CanEditCurrentTriggerName(validTriggerName, triggerIsBeingEdited))
            {
                SetNameError(true, "Can not create new trigger with existing name!");
                return false;
            }


            return false;
        }

        private static bool CanEditCurrentTriggerName(bool validTriggerName, bool triggerIsBeingEdited)
        {
            return validTriggerName && triggerIsBeingEdited;
        }

        private static bool CanCreateNewTriggerName(bool nameAvailable, bool validTriggerName)
        {
            return validTriggerName && nameAvailable;
        }

        private bool CheckIfTriggerIsEdited(string triggerNameString)
        {
            // Case-insensitive, like CheckIfNameIsAvailable, so the two checks agree on what
            // counts as the same name.
            return _originalName.Equals(triggerNameString, StringComparison.InvariantCultureIgnoreCase);
        }

        private bool CheckIfNameIsValid(string triggerNameString)
        {
            // Rejects any character that Path.GetInvalidFileNameChars lists, and the next line
            // rejects empty or whitespace-only names.
            var valid = triggerNameString.IndexOfAny(Path.GetInvalidFileNameChars()) == -1;
            var emptystring = !string.IsNullOrWhiteSpace(triggerNameString);
            return valid && emptystring;
        }

        private bool CheckIfNameIsAvailable(string triggerNameString)
        {
            // The trigger being edited is also in this list, which is why ValidateName separately
            // allows its original name.
            if (_existingTriggers.Any(x => (x.Name.Equals(triggerNameString, StringComparison.InvariantCultureIgnoreCase))))
            {
                return false;
            }
            return true;
        }

        private bool ValidateValue(string triggerValueString)
        {
            var selectedSignal = (SignalViewModel)comboBoxAvailableSignals.SelectedItem;

            // A digital trigger has no value and its box is disabled, so the value check passes.
            if(selectedSignal != null && selectedSignal.SignalType == SignalType.Digital)
            {
                SetValueError(false, "no error");
                return true;
            }
            if (selectedSignal != null && triggerValueString != null)
            {
                double val;
                // double.TryParse uses the current culture, as does Double.Parse in
                // GetAnalogValue, so any text accepted here parses there.
                bool validtrigger = double.TryParse(triggerValueString, out val);
                if (validtrigger)
                {
                    SetValueError(false, "no error");
                    return validtrigger;
                }
                else
                {
                    SetValueError(true, Translation.GetString("InvalidValue", "Invalid value entered!"));
                    return validtrigger;
                }
            }
            // With no signal selected the value is rejected, which keeps OK disabled.
            return false;
        }

        private void ValidateAllUserInputs()
        {
            // OK is disabled first and re-enabled only when both checks pass; both checks always
            // run, so both error icons are updated on every edit.
            btnOK.Enabled = false;
            string triggerNameString = textBoxTriggerName.Text.ToString();
            string triggerValueString = textBoxTriggerValue.Text;
            bool validName = ValidateName(triggerNameString);
            bool validValue = ValidateValue(triggerValueString);
            
            if(validName && validValue)
            {
                btnOK.Enabled = true;
            }

        }

        /// <summary>
        /// Fills the trigger config form with data from a trigger. When the trigger config formis shown.
        /// </summary>
        /// <param name="triggerToEdit">Takes a Trigger as an object</param>
        internal void FillWithTriggerData(dynamic triggerToEdit)
        {
            // The argument is dynamic, so Name, Signal.Name, GetTriggerSetValue and GetOperator
            // are bound at run time, and a missing member throws then.
            _originalName = triggerToEdit.Name;
            // _originalName is set first, because this assignment raises TextChanged and the name
            // must already count as the edited one when it is validated.
            textBoxTriggerName.Text = triggerToEdit.Name;
            // FindStringExact returns -1 if the signal is not in the list. That clears the
            // selection, so OK stays disabled until a signal is chosen.
            comboBoxAvailableSignals.SelectedIndex =
                comboBoxAvailableSignals.FindStringExact(triggerToEdit.Signal.Name);

            // Changing the signal index above runs the signal handler, which resets the condition
            // list; the list is set again here so the operator lookup works even when the signal
            // was not found.
            if (triggerToEdit is AnalogTrigger)
            {
                this.comboBoxConditions.DataSource = Enum.GetNames(typeof(SimpleTriggerOperators));
                this.textBoxTriggerValue.Enabled = true;

                // ToString uses the current culture, matching how ValidateValue and GetAnalogValue
                // parse the text.
                this.textBoxTriggerValue.Text = triggerToEdit.GetTriggerSetValue().ToString();
                this.comboBoxConditions.SelectedIndex = 
                    this.comboBoxConditions.FindStringExact(triggerToEdit.GetOperator().ToString());

            }
            if (triggerToEdit is DigitalTrigger)
            {
                // The digital list holds bools, so FindStringExact matches the operator against
                // "True" or "False".
                this.comboBoxConditions.DataSource = new List<bool>() { true, false };
                this.textBoxTriggerValue.Enabled = false;

                this.comboBoxConditions.SelectedIndex =
                    this.comboBoxConditions.FindStringExact(triggerToEdit.GetOperator().ToString());
            }
            ValidateAllUserInputs();
        }

        private bool GetBooleanOperator()
        {
            // Throws when nothing is selected; the text is compared case-insensitively with "True"
            // and "False", and anything else throws.
            string conditionString = this.comboBoxConditions.SelectedItem.ToString();

            if(conditionString.Equals(true.ToString(), StringComparison.InvariantCultureIgnoreCase))
            {
                return true;
            }
            if (conditionString.Equals(false.ToString(), StringComparison.InvariantCultureIgnoreCase))
            {
                return false;
            }
            throw new Exception();
        }

        internal Signal GetSelectedSignal()
        {
            return ((SignalViewModel)this.comboBoxAvailableSignals.SelectedItem).Signal;
        }

        internal SimpleTriggerOperators GetConditionalOperator()
        {
            // Parses the selected operator name; applied to the True/False list used for digital
            // signals, this throws.
            return (SimpleTriggerOperators)
                    Enum.Parse(typeof(SimpleTriggerOperators), this.comboBoxConditions.SelectedItem.ToString());
        }

        internal string GetTriggerName()
        {
            return this.textBoxTriggerName.Text;
        }

        internal double GetAnalogValue()
        {
            // Throws FormatException on text that ValidateValue would reject.
            return Double.Parse(this.textBoxTriggerValue.Text);
        }
        
        /// <summary>
        /// Alters the name error provider for inputing the name of the trigger.
        /// </summary>
        /// <param name="error">true or false (true adds an error, false removes it)</param>
        /// <param name="message">the message to be displayed to the user</param>
        private void SetNameError(bool error, string message)
        {
            // Each input has its own provider, so clearing the name error leaves a value error in
            // place.
            if (error) this.errorProviderName.SetError(this.textBoxTriggerName, message);
            else this.errorProviderName.Clear();
        }

        /// <summary>
        /// Alters the value error provider for inputing the trigger value.
        /// </summary>
        /// <param name="error">true or false (true adds an error, false removes it)</param>
        /// <param name="message">the message to be displayed to the user</param>
        private void SetValueError(bool error, string message)
        {
            if (error) this.errorProviderValue.SetError(this.textBoxTriggerValue, message);
            else this.errorProviderValue.Clear();
        }

        #region Event Delegates
        /// <summary>
        /// Each text and selection handler only revalidates, so the OK button and error icons track
        /// every edit.
        /// </summary>
        private void textBoxTriggerName_TextChanged(object sender, EventArgs e)
        {
            ValidateAllUserInputs();
        }


        /// <summary>
        /// Event delegate for selecteditem from all available signals.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void comboBoxAvailableSignals_SelectedIndexChanged(object sender, EventArgs e)
        {
            // With no selection the null-conditional gives null, no case matches and the lists
            // stay as they are. Otherwise the condition list is replaced, which resets the chosen
            // condition to the first entry.
            switch (((SignalViewModel)this.comboBoxAvailableSignals.SelectedItem)?.Signal.SignalType)
            {
                case SignalType.Analog:
                    this.comboBoxConditions.DataSource = Enum.GetNames(typeof(SimpleTriggerOperators));
                    this.textBoxTriggerValue.Enabled = true;
                    break;
                case SignalType.Digital:
                    this.comboBoxConditions.DataSource = new List<bool>() { true, false };
                    this.textBoxTriggerValue.Enabled = false;
                    break;
            }
            ValidateAllUserInputs();
        }

        /// <summary>
        /// Event delegate fired when value the textbox is changed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void textBoxTriggerValue_TextChanged(object sender, EventArgs e)
        {
            ValidateAllUserInputs();
        }

        private void comboBoxConditions_SelectedIndexChanged(object sender, EventArgs e)
        {
            ValidateAllUserInputs();
        }
        #endregion
    }
}
