/*
 * Event arguments for TPReadNum. The prompt text is parsed on first read, and the number is
 * answered under TPAnswer.
 */
namespace DRAVEVIO.Robotics.Controllers.RapidDomain
{
    using DRAVEVIO.Robotics.Controllers.Internal;
    using System.Collections.Generic;
    using System.Globalization;

    public class UITPReadNumEventArgs : UIInstructionEventArgs
    {
        private UIPararameters _uiparams;

        internal UITPReadNumEventArgs(Controller controller, UIInstructionChangedInternalEventArgs e) : base(controller, e)
        {
            base.InstructionType = UIInstructionType.TPReadNum;
            this._uiparams = new UIPararameters();
        }

        public void SendAnswer(double value)
        {
            List<UIInstructionParameters> pars;
            pars = new List<UIInstructionParameters>();
            // Invariant culture fixes the decimal separator as a period, so 0.25 is sent as
            // "0.25".
            UIInstructionParameters item = new UIInstructionParameters("TPAnswer", value.ToString(CultureInfo.InvariantCulture));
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
                return this._uiparams._message;
            }
        }
    }
}
