/*
 * Event arguments for a numeric entry prompt. Limits, initial value and display settings are
 * parsed on first read, and the entered number is sent back. The answer is written with the
 * invariant culture, so its decimal separator does not depend on the local machine.
 */
namespace DRAVEVIO.Robotics.Controllers.RapidDomain
{
    using DRAVEVIO.Robotics.Controllers.Internal;
    using System.Collections.Generic;
    using System.Globalization;

    public class UINumEntryEventArgs : UIInstructionEventArgs
    {
        /// <summary>
        /// Parsed prompt settings, filled by the first GetArguments call.
        /// </summary>
        private UIPararameters _uiparams;

        internal UINumEntryEventArgs(Controller controller, UIInstructionChangedInternalEventArgs e) : base(controller, e)
        {
            base.InstructionType = UIInstructionType.UINumEntry;
            this._uiparams = new UIPararameters();
        }

        /// <summary>
        /// Fetches and parses once; every later call returns at the flag check.
        /// </summary>
        internal void GetArguments()
        {
            if (base.ArgumentRead)
            {
                return;
            }
            List<UIInstructionParameters> pars = base.GetAllArguments();
            base.ParseUIParameters(pars, ref this._uiparams);
            base.ArgumentRead = true;
        }

        public void SendAnswer(double value)
        {
            List<UIInstructionParameters> pars;
            pars = new List<UIInstructionParameters>();
            // InvariantCulture keeps the text independent of the machine's locale: 2.5 becomes
            // "2.5" even where the local format would be "2,5".
            UIInstructionParameters item = new UIInstructionParameters("Result", value.ToString(CultureInfo.InvariantCulture));
            pars.Add(item);
            base.SendResponse(pars);
        }

        public string Header
        {
            get
            {
                this.GetArguments();
                return this._uiparams._header;
            }
        }

        public string Message
        {
            get
            {
                this.GetArguments();
                return this._uiparams._message;
            }
        }

        public System.Collections.Generic.List<string> MsgArray
        {
            get
            {
                this.GetArguments();
                return this._uiparams._msgArry;
            }
        }

        public bool Wrap
        {
            get
            {
                this.GetArguments();
                return this._uiparams._wrap;
            }
        }

        public UIIcon Icon
        {
            get
            {
                this.GetArguments();
                return this._uiparams._icons;
            }
        }

        public double InitValue
        {
            get
            {
                this.GetArguments();
                return this._uiparams._initValue;
            }
        }

        /// <summary>
        /// InitString is a separate parsed field beside InitValue; both are filled in the same
        /// parse pass.
        /// </summary>
        public string InitString
        {
            get
            {
                this.GetArguments();
                return this._uiparams._initString;
            }
        }

        public double MaxValue
        {
            get
            {
                this.GetArguments();
                return this._uiparams._maxValue;
            }
        }

        public double MinValue
        {
            get
            {
                this.GetArguments();
                return this._uiparams._minValue;
            }
        }

        /// <summary>
        /// Only reports the prompt's setting; SendAnswer neither rounds value nor checks it against
        /// MinValue and MaxValue.
        /// </summary>
        public bool AsInteger
        {
            get
            {
                this.GetArguments();
                return this._uiparams._asInteger;
            }
        }
    }
}
