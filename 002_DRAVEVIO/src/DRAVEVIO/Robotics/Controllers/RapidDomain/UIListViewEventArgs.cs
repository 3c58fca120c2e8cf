/*
 * Event arguments for a list view prompt. Header, list items, buttons, icon and default index are
 * parsed on first read, and the answer reports the chosen item together with the pressed button.
 * Parsing follows the same lazy pattern as the other prompt arguments and is guarded by the base's
 * ArgumentRead flag.
 */
namespace DRAVEVIO.Robotics.Controllers.RapidDomain
{
    using DRAVEVIO.Robotics.Controllers.Internal;
    using System;
    using System.Collections.Generic;

    public class UIListViewEventArgs : UIInstructionEventArgs
    {
        /// <summary>
        /// Parsed prompt settings, filled by the first GetArguments call.
        /// </summary>
        private UIPararameters _uiparams;

        internal UIListViewEventArgs(Controller controller, UIInstructionChangedInternalEventArgs e) : base(controller, e)
        {
            base.InstructionType = UIInstructionType.UIListView;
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

        /// <summary>
        /// Sends two parameters: ResultIndex, with the item index as decimal text (index 2 gives
        /// "2"), and Result, with the button value.
        /// </summary>
        public void SendAnswer(int listItemIdx, UIButtonResult btnRes)
        {
            List<UIInstructionParameters> pars;
            pars = new List<UIInstructionParameters>();
            UIInstructionParameters item = new UIInstructionParameters("ResultIndex", listItemIdx.ToString());
            pars.Add(item);
            // Convert.ToInt32 turns the enum into its underlying integer, which is then sent as
            // text.
            item = new UIInstructionParameters("Result", System.Convert.ToInt32(btnRes).ToString());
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

        public System.Collections.Generic.List<UIListItem> ListItems
        {
            get
            {
                this.GetArguments();
                return this._uiparams._lstItem;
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

        public UIIcon Icon
        {
            get
            {
                this.GetArguments();
                return this._uiparams._icons;
            }
        }

        public int DefaultIndex
        {
            get
            {
                this.GetArguments();
                return this._uiparams._defaultIndex;
            }
        }
    }
}
