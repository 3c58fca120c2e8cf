/*
 * Event arguments for an alpha entry prompt: the prompt's settings are read on demand, and the
 * typed text is sent back as the answer. The first property read fetches every argument from the
 * base, parses them into _uiparams and sets the base's ArgumentRead flag. Later reads return the
 * parsed values without fetching again.
 */
namespace DRAVEVIO.Robotics.Controllers.RapidDomain
{
    using DRAVEVIO.Robotics.Controllers.Internal;
    using System.Collections.Generic;

    public class UIAlphaEntryEventArgs : UIInstructionEventArgs
    {
        /// <summary>
        /// Parsed prompt settings; they hold only default values until GetArguments has run.
        /// </summary>
        private UIPararameters _uiparams;

        internal UIAlphaEntryEventArgs(Controller controller, UIInstructionChangedInternalEventArgs e) : base(controller, e)
        {
            base.InstructionType = UIInstructionType.UIAlphaEntry;
            this._uiparams = new UIPararameters();
        }

        /// <summary>
        /// The flag lives on the base, so whichever property is read first does the fetch and
        /// parse. ParseUIParameters takes _uiparams by ref and may replace the instance.
        /// </summary>
        private void GetArguments()
        {
            if (base.ArgumentRead)
            {
                return;
            }
            List<UIInstructionParameters> pars = base.GetAllArguments();
            base.ParseUIParameters(pars, ref this._uiparams);
            base.ArgumentRead = true;
        }

        /// <summary>
        /// Sends a single parameter named Result that holds value as given, without any conversion.
        /// </summary>
        public void SendAnswer(string value)
        {
            List<UIInstructionParameters> pars;
            pars = new List<UIInstructionParameters>();
            UIInstructionParameters item = new UIInstructionParameters("Result", value);
            pars.Add(item);
            base.SendResponse(pars);
        }

        public string Header
        {
            get
            {
                this.GetArguments();
                // Each getter calls GetArguments first, so reading any one property fills all of
                // them.
                return this._uiparams._header;
            }
        }

        public List<string> MsgArray
        {
            get
            {
                this.GetArguments();
                return this._uiparams._msgArry;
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

        public int MaxTime
        {
            get
            {
                this.GetArguments();
                return this._uiparams._maxTime;
            }
        }

        public int DNumber
        {
            get
            {
                this.GetArguments();
                return this._uiparams._dNumber;
            }
        }

        public bool HideInput
        {
            get
            {
                this.GetArguments();
                return this._uiparams._hideInput;
            }
        }

        public bool UcaseMode
        {
            get
            {
                this.GetArguments();
                return this._uiparams._ucase;
            }
        }
    }
}
