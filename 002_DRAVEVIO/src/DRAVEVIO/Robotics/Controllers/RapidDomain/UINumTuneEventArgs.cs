/*
 * Event arguments for a numeric tune prompt. Initial value, limits, step and display settings are
 * parsed on first read, and the tuned number is sent back. The answer is written with the
 * invariant culture, so its decimal separator does not depend on the local machine.
 */
namespace DRAVEVIO.Robotics.Controllers.RapidDomain
{
    using DRAVEVIO.Robotics.Controllers.Internal;
    using System.Collections.Generic;
    using System.Globalization;

    public class UINumTuneEventArgs : UIInstructionEventArgs
    {
        /// <summary>
        /// Parsed prompt settings, filled by the first GetArguments call.
        /// </summary>
        private UIPararameters _uiparams;

        internal UINumTuneEventArgs(Controller controller, UIInstructionChangedInternalEventArgs e) : base(controller, e)
        {
            base.InstructionType = UIInstructionType.UINumTune;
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
            // Invariant formatting sends 0.5 as "0.5" whatever the local culture.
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
        /// Step size parsed with the other settings; SendAnswer does not check value against it or
        /// against the limits.
        /// </summary>
        public double Increment
        {
            get
            {
                this.GetArguments();
                return this._uiparams._increment;
            }
        }
    }
}
