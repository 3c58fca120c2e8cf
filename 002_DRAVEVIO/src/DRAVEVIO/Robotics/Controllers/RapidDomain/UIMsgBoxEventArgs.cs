/*
 * Event arguments for a message box prompt with five fixed message line properties instead of a
 * list. It uses the same lazy parse as the other prompt arguments: the first property read fetches
 * and parses every argument. SendAnswer returns the pressed button as an integer under the name
 * Result.
 */
namespace DRAVEVIO.Robotics.Controllers.RapidDomain
{
    using DRAVEVIO.Robotics.Controllers.Internal;
    using System;
    using System.Collections.Generic;

    public class UIMsgBoxEventArgs : UIInstructionEventArgs
    {
        /// <summary>
        /// Parsed prompt settings, filled by the first GetArguments call.
        /// </summary>
        private UIPararameters _uiparams;

        internal UIMsgBoxEventArgs(Controller controller, UIInstructionChangedInternalEventArgs e) : base(controller, e)
        {
            base.InstructionType = UIInstructionType.UIMsgBox;
            this._uiparams = new UIPararameters();
        }

        /// <summary>
        /// The button enum is converted to its integer and sent as text; this is the only
        /// parameter.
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
        /// MsgLine1 to MsgLine5 map one to one onto the parsed line fields; a line missing from the
        /// arguments returns whatever ParseUIParameters left in that field.
        /// </summary>
        public string MsgLine1
        {
            get
            {
                this.GetArguments();
                return this._uiparams._msgLine1;
            }
        }

        public string MsgLine2
        {
            get
            {
                this.GetArguments();
                return this._uiparams._msgLine2;
            }
        }

        public string MsgLine3
        {
            get
            {
                this.GetArguments();
                return this._uiparams._msgLine3;
            }
        }

        public string MsgLine4
        {
            get
            {
                this.GetArguments();
                return this._uiparams._msgLine4;
            }
        }

        public string MsgLine5
        {
            get
            {
                this.GetArguments();
                return this._uiparams._msgLine5;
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
