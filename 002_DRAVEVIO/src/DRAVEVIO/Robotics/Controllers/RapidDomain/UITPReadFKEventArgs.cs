/*
 * Event arguments for TPReadFK. The prompt text and five function key labels are parsed on first
 * read, and the chosen key is sent back. The labels reuse the message line fields of the shared
 * parse result, so TPFK1 reads the same field that MsgLine1 reads in the message box arguments.
 */
namespace DRAVEVIO.Robotics.Controllers.RapidDomain
{
    using DRAVEVIO.Robotics.Controllers.Internal;
    using System;
    using System.Collections.Generic;

    public class UITPReadFKEventArgs : UIInstructionEventArgs
    {
        /// <summary>
        /// Parsed prompt settings, filled by the first GetArguments call.
        /// </summary>
        private UIPararameters _uiparams;

        internal UITPReadFKEventArgs(Controller controller, UIInstructionChangedInternalEventArgs e) : base(controller, e)
        {
            base.InstructionType = UIInstructionType.TPReadFK;
            this._uiparams = new UIPararameters();
        }

        /// <summary>
        /// Unlike the box prompts, the answer goes under the name TPAnswer, as the key enum's
        /// integer value in text.
        /// </summary>
        public void SendAnswer(DRAVEVIO.Robotics.Controllers.RapidDomain.UITPFunctionKey value)
        {
            List<UIInstructionParameters> pars;
            pars = new List<UIInstructionParameters>();
            UIInstructionParameters item = new UIInstructionParameters("TPAnswer", System.Convert.ToInt32(value).ToString());
            pars.Add(item);
            base.SendResponse(pars);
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

        public string TPText
        {
            get
            {
                this.GetArguments();
                // The prompt text is read from the parsed message field.
                return this._uiparams._message;
            }
        }

        public string TPFK1
        {
            get
            {
                this.GetArguments();
                return this._uiparams._msgLine1;
            }
        }

        public string TPFK2
        {
            get
            {
                this.GetArguments();
                return this._uiparams._msgLine2;
            }
        }

        public string TPFK3
        {
            get
            {
                this.GetArguments();
                return this._uiparams._msgLine3;
            }
        }

        public string TPFK4
        {
            get
            {
                this.GetArguments();
                return this._uiparams._msgLine4;
            }
        }

        public string TPFK5
        {
            get
            {
                this.GetArguments();
                return this._uiparams._msgLine5;
            }
        }
    }
}
