/*
 * Event arguments for a message box prompt with header, message text, buttons, default button,
 * icon and image. Properties parse the instruction's arguments on first read and reuse them
 * afterwards. SendAnswer reports the pressed button as its integer value under the name Result.
 */
namespace DRAVEVIO.Robotics.Controllers.RapidDomain
{
    using DRAVEVIO.Robotics.Controllers.Internal;
    using System;
    using System.Collections.Generic;

    public class UIMessageBoxEventArgs : UIInstructionEventArgs
    {
        /// <summary>
        /// Parsed prompt settings, filled by the first GetArguments call.
        /// </summary>
        private UIPararameters _uiparams;

        internal UIMessageBoxEventArgs(Controller controller, UIInstructionChangedInternalEventArgs e) : base(controller, e)
        {
            base.InstructionType = UIInstructionType.UIMessageBox;
            this._uiparams = new UIPararameters();
        }

        /// <summary>
        /// The enum is converted to its integer and then to text; no other parameter is sent.
        /// </summary>
        public void SendAnswer(DRAVEVIO.Robotics.Controllers.RapidDomain.UIButtonResult uiButton)
        {
            List<UIInstructionParameters> pars;
            pars = new List<UIInstructionParameters>();
            UIInstructionParameters item = new UIInstructionParameters("Result", System.Convert.ToInt32(uiButton).ToString());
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

        public string Header
        {
            get
            {
                this.GetArguments();
                return this._uiparams._header;
            }
        }

        /// <summary>
        /// MsgArray and Message come from separate parsed fields, filled in the same parse pass.
        /// </summary>
        public System.Collections.Generic.List<string> MsgArray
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

        public DRAVEVIO.Robotics.Controllers.RapidDomain.UIButton Buttons
        {
            get
            {
                this.GetArguments();
                return this._uiparams._buttons;
            }
        }

        public System.Collections.Generic.List<string> BtnArray
        {
            get
            {
                this.GetArguments();
                return this._uiparams._btnArray;
            }
        }

        /// <summary>
        /// Nullable, so a prompt with no default button can be told apart from one that has a
        /// default; the value is whatever ParseUIParameters set.
        /// </summary>
        public UIButtonResult? DefaultButton
        {
            get
            {
                this.GetArguments();
                return this._uiparams._defaultButton;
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

        public string Image
        {
            get
            {
                this.GetArguments();
                return this._uiparams._image;
            }
        }
    }
}
