/*
 * Wraps a UI-instruction notification from the controller, then reads, parses and answers that
 * instruction's arguments. The base class passes the internal event's fields straight through.
 * GetAllArguments fetches raw name/value pairs under a controller context, and ParseUIParameters
 * maps them by name into a UIPararameters, using small character-by-character parsers for RAPID
 * array and list literals. SendResponse writes name/value pairs back to the same task and stack
 * URL. UIAlphaEntryEventArgs reads lazily: its first property access runs GetArguments, and
 * ArgumentRead then makes later accesses reuse the parsed values.
 */
using System;
using System.Text;
using System.Globalization;
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.Controllers.RapidDomain
{
    /// <summary>
    /// Provides event data for the events <see cref="Controller.UIMessageBox">UIMessageBox</see>,
    /// <see cref="Controller.UIListView">UIListView</see>, etc.
    /// </summary>
    public class UIInstructionEventArgs : EventArgs
    {
        /// <summary>
        /// Set by a derived GetArguments after a successful parse, so that the controller is read
        /// at most once for each event args object.
        /// </summary>
        bool _argumentsRead;
        /// <summary>
        /// Starts as Undefined; each derived constructor sets the concrete type through the
        /// protected setter.
        /// </summary>
        UIInstructionType _instructionType;
        private Controller _controller;
        private DRAVEVIO.Robotics.Controllers.Internal.UIInstructionChangedInternalEventArgs _eventArgs;

        internal bool ArgumentRead
        {
            get
            {
                return _argumentsRead;
            }
            set
            {
                _argumentsRead = value;
            }
        }
        /// <summary>
        /// Reads nothing from the controller here; arguments are fetched only when a derived class
        /// first needs them.
        /// </summary>
        internal UIInstructionEventArgs(Controller controller, DRAVEVIO.Robotics.Controllers.Internal.UIInstructionChangedInternalEventArgs e)
        {
            _controller = controller;
            _instructionType = UIInstructionType.Undefined;
            this._eventArgs = e;
            _argumentsRead = false;
        }

        /// <summary>
        /// Represents the name of the instruction.
        /// </summary>
        public string Instruction
        {
            get
            {
                return this._eventArgs.Instruction;
            }
        }

        /// <summary>
        /// Stack URL of the instruction.
        /// </summary>
        public string StackUrl
        {
            get
            {
                return this._eventArgs.StackUrl;
            }
        }

        /// <summary>
        /// Name of the task that executes the instruction.
        /// </summary>
        public string TaskName
        {
            get
            {
                return this._eventArgs.TaskName;
            }
        }

        /// <summary>
        /// Execution level, tells the execution level of the instruction.
        /// </summary>
        public ExecutionLevel ExecutionLevel
        {
            get
            {
                return this._eventArgs.ExecLevel;
            }
        }

        /// <summary>
        /// An event message can contain an error message.
        /// </summary>
        public string EventMessage
        {
            get
            {
                return this._eventArgs.Message;
            }
        }
        /// <summary>
        /// Instruction event type.
        /// </summary>
        public UIInstructionEventType InstructionEventType
        {
            get
            {
                return this._eventArgs.EventType;
            }
        }


        /// <summary>
        /// Represents the type of UI instruction.
        /// </summary>
        public UIInstructionType InstructionType
        {
            get
            {
                return _instructionType;
            }
            protected set
            {
                _instructionType = value;
            }
        }

        /// <summary>
        /// Send response for message box instructions
        /// </summary>
        /// <param name="rspData"></param>
        internal void SendResponse(List<DRAVEVIO.Robotics.Controllers.Internal.UIInstructionParameters> rspData)
        {
            // The context is opened only so that the write runs inside it. TaskName and StackUrl
            // address the response to the exact instruction instance that raised the event.
            using(DRAVEVIO.Robotics.Controllers.SDKCtrlContext c = SDKBase.GetContext(this._controller.InternalController))
            {
                this._controller.InternalController.Rapid.UIInstructionInternal.WriteUIInstruction(this.TaskName, this.StackUrl, rspData);
            }
        }

        /// <summary>
        /// Get all arguments messages
        /// </summary>
        internal List<DRAVEVIO.Robotics.Controllers.Internal.UIInstructionParameters> GetAllArguments()
        {
            // Every call goes to the controller. Derived classes guard it with ArgumentRead so
            // that repeated property reads do not fetch again.
            using (DRAVEVIO.Robotics.Controllers.SDKCtrlContext c = SDKBase.GetContext(this._controller.InternalController))
            {
                return this._controller.InternalController.Rapid.UIInstructionInternal.ReadUIInstruction(this.TaskName, this.StackUrl, this.Instruction);
            }
        }

        #region parser

        /// <summary>
        /// Trace of [["i1","A"],["","B"]]. The first '[' sets grpState to 1. The next '[' sets
        /// grpState 2 and itemState 1, so "i1" goes to img. The ',' switches to txt for "A", and
        /// the ']' adds (i1, A) and returns to grpState 1. The second item yields ("", B). Items
        /// are appended to the list passed in, so repeated calls add to the same list.
        /// </summary>
        internal void ParsListItem(ref List<UIListItem> lstItem, string value)
        {
            // 0 Nothing of interest
            // 1 In group  "( "..."  
            // 2 In item within group "( [[], []]"
            int grpState = 0;
            // 1 Image "["
            // 2 Text ","
            int itemState = 0;
            //values
            StringBuilder img = new StringBuilder(string.Empty);
            StringBuilder txt = new StringBuilder(string.Empty);

            // Spaces, double quotes and semicolons are dropped everywhere, including inside text,
            // so "Text one" is stored as "Textone". Bracket and comma characters only change state
            // and are never stored.
            foreach (char c in value)
            {
                switch (c)
                {
                    case ' ': continue;
                    case '\"': continue;
                    case ';': continue;
                    case '[':
                        {
                            if (grpState == 0)
                            {
                                grpState = 1;
                            }
                            else if (grpState == 1)
                            {
                                grpState = 2;
                                itemState = 1;
                            }
                            continue;
                        }
                    case ']':
                        {
                            if (itemState == 2)
                            {
                                lstItem.Add(new UIListItem(img.ToString(), txt.ToString()));
                                img.Length = 0;
                                txt.Length = 0;
                                itemState = 0;
                            }
                            if (grpState == 2)
                            {
                                grpState = 1;
                            }
                            continue;
                        }
                    // Any comma sets text mode, including the comma between two items. The '['
                    // that follows it sets itemState back to 1.
                    case ',':
                        {
                            itemState = 2;
                            continue;
                        }
                }
                // In state 1 a character goes to the image, in state 2 to the text, and in state
                // 0, outside an item, it is discarded.
                switch (itemState)
                {
                    case 1:
                        {
                            img.Append(c);
                            break;
                        }
                    case 2:
                        {
                            txt.Append(c);
                            break;
                        }
                }
            }
            // Input that ends inside an item throws. For example, "[[a,b" leaves grpState at 2. An
            // item with no comma, such as "[[a]]", never reaches itemState 2, so it is never added
            // and itemState stays 1.
            if (grpState > 1 || itemState != 0)
            {
                throw new ArgumentException("Invalid list item string " + value);
            }
        }

        /// <summary>
        /// Quote tracking lets a comma inside a string stay in the value. Trace of ["Line one","a,
        /// b"]: the first comma is outside quotes and emits "Line one", and the closing ']' emits
        /// "a, b". Spaces are kept and each entry is trimmed. "[]" yields one empty entry, and an
        /// empty input yields none.
        /// </summary>
        internal void ParsMsgArray(ref List<string> mArray, string value)
        {
            StringBuilder strVal = new StringBuilder(string.Empty);
            bool isQuote = false;
            foreach (char c in value)
            {
                switch (c)
                {
                    case '[': continue;
                    // The closing bracket emits the pending value but does not clear the buffer.
                    case ']':
                        {
                            mArray.Add(strVal.ToString().Trim());
                            continue;
                        }
                    case ',':
                        {
                            if (isQuote)
                            {
                                strVal.Append(c);
                            }
                            else
                            {
                                mArray.Add(strVal.ToString().Trim());
                                strVal.Length = 0;
                            }
                            continue;
                        }
                    case '\"':
                        {
                            if (isQuote)
                            {
                                isQuote = false;
                            }
                            else
                            {
                                isQuote = true;
                            }
                            continue;
                        }
                }
                strVal.Append(c);
            }
        }

        /// <summary>
        /// No quote tracking here. Quotes are only removed, so every comma splits, even one inside
        /// a label: ["OK","Cancel"] gives OK and Cancel, but "A,B" gives A and B.
        /// </summary>
        internal void ParsBtnArray(ref List<string> btnLst, string value)
        {
            StringBuilder strVal = new StringBuilder(string.Empty);
            foreach (char c in value)
            {
                switch (c)
                {
                    case '\"':
                        continue;
                    
                    case '[':
                        continue;
                    case ']':
                        {
                            btnLst.Add(strVal.ToString().Trim());
                            continue;
                        }
                    case ',':
                        {
                            btnLst.Add(strVal.ToString().Trim());
                            strVal.Length = 0;
                            continue;
                        }
                }
                strVal.Append(c);
            }
        }
        
        /// <summary>
        /// Removes one leading '[' or '"', plus a '"' right after it, and does the same at the end.
        /// "\"Hello\"" gives Hello, and "[\"Hi\"]" gives Hi. For "\"\"", begin becomes 2 and end
        /// becomes 0; the clamp raises end to 2, so the result is an empty string. Empty input
        /// returns an empty string.
        /// </summary>
        private string RapidStringToString(string rapidString)
        {
            int begin = 0;
            int end = rapidString.Length;

            if (rapidString.Length > 0)
            {
                if (rapidString[0] == '[' || rapidString[0] == '\"')
                {
                    begin++;
                    if (rapidString[1] == '\"')
                    {
                        begin++;
                    }
                }
                if (rapidString[rapidString.Length - 1] == ']' || rapidString[rapidString.Length - 1] == '\"')
                {
                    end--;
                    if (rapidString[rapidString.Length - 2] == '\"')
                    {
                        end--;
                    }
                    if (end < begin)
                    {
                        end = begin;
                    }
                }
            }
            
            return rapidString.Substring(begin, end - begin);
        }

        /// <summary>
        /// Sets OK first, so a message box with no Buttons parameter gets an OK button. Names are
        /// matched case-insensitively, and unknown names are ignored unless they start with
        /// LISTITEMS{. A later parameter overwrites an earlier one that writes the same field.
        /// </summary>
        internal void ParseUIParameters(List<DRAVEVIO.Robotics.Controllers.Internal.UIInstructionParameters> inputParams, ref UIPararameters uiParams)
        {
            uiParams._buttons = UIButton.OK;
            for (int i = 0; i < inputParams.Count; i++)
            {
                switch (inputParams[i].name.ToUpperInvariant())
                {
                    case "HEADER":
                        {
                            uiParams._header = this.RapidStringToString(inputParams[i].value);
                            break;
                        }
                    case "MESSAGE":
                        {
                            uiParams._message = this.RapidStringToString(inputParams[i].value);
                            break;
                        }
                    case "MSGARRAY":
                        {
                            this.ParsMsgArray(ref uiParams._msgArry, inputParams[i].value);
                            break;
                        }
                    case "WRAP":
                        {
                            // Only the exact text FALSE turns wrapping off; any other value,
                            // including lower-case false, turns it on.
                            if (inputParams[i].value == "FALSE")
                            {
                                uiParams._wrap = false;
                            }
                            else
                            {
                                uiParams._wrap = true;
                            }
                            break;
                        }
                    case "ICON":
                        {
                            // Parsed with the current culture. A non-integer value throws
                            // FormatException, and the number is cast to the enum without a range
                            // check.
                            uiParams._icons = (UIIcon)int.Parse(inputParams[i].value);
                            break;
                        }
                    case "IMAGE":
                        {
                            uiParams._image = this.RapidStringToString(inputParams[i].value);
                            break;
                        }
                    case "BUTTONS":
                        {
                            uiParams._buttons = (UIButton)int.Parse(inputParams[i].value);
                            break;
                        }                    
                    case "DEFAULTBTN":
                        {
                            // Parsed as an invariant-culture double and then cast to the enum, so
                            // "2" becomes button result 2 and a fraction such as 2.7 is truncated
                            // to 2.
                            uiParams._defaultButton = (UIButtonResult)double.Parse(inputParams[i].value, CultureInfo.InvariantCulture);
                            break;
                        }
                    case "DEFAULTINDEX":
                        {
                            uiParams._defaultIndex = int.Parse(inputParams[i].value);
                            break;
                        }
                    case "BTNARRAY":
                        {
                            this.ParsBtnArray(ref uiParams._btnArray, inputParams[i].value);
                            // Custom button labels replace the standard button set. A BUTTONS
                            // parameter that comes later in the list sets it again.
                            uiParams._buttons = UIButton.None;
                            break;
                        }
                    case "LISTITEMS":
                        {
                            this.ParsListItem(ref uiParams._lstItem, inputParams[i].value);
                            break;
                        }
                    case "RESULT":
                        {
                            uiParams._resultAsString = this.RapidStringToString(inputParams[i].value);
                            break;
                        }
                    case "MSGLINE1":
                        {
                            uiParams._msgLine1 = this.RapidStringToString(inputParams[i].value);
                            break;
                        }
                    case "MSGLINE2":
                        {
                            uiParams._msgLine2 = this.RapidStringToString(inputParams[i].value);
                            break;
                        }
                    case "MSGLINE3":
                        {
                            uiParams._msgLine3 = this.RapidStringToString(inputParams[i].value);
                            break;
                        }
                    case "MSGLINE4":
                        {
                            uiParams._msgLine4 = this.RapidStringToString(inputParams[i].value);
                            break;
                        }
                    case "MSGLINE5":
                        {
                            uiParams._msgLine5 = this.RapidStringToString(inputParams[i].value);
                            break;
                        }
                    case "INITSTRING":
                        {
                            uiParams._initString = this.RapidStringToString(inputParams[i].value);
                            break;
                        }
                    case "INITVALUE":
                        {
                            uiParams._initValue = double.Parse(inputParams[i].value, CultureInfo.InvariantCulture);
                            break;
                        }
                    case "MAXVALUE":
                        {
                            uiParams._maxValue = double.Parse(inputParams[i].value, CultureInfo.InvariantCulture);
                            break;
                        }
                    case "MINVALUE":
                        {
                            uiParams._minValue = double.Parse(inputParams[i].value, CultureInfo.InvariantCulture);
                            break;
                        }
                    case "ASINTEGER":
                        {
                            // bool.Parse accepts True or False in any letter case; any other text
                            // throws FormatException.
                            uiParams._asInteger = bool.Parse(inputParams[i].value);
                            break;
                        }
                    case "INCREMENT":
                        {
                            uiParams._increment = double.Parse(inputParams[i].value, CultureInfo.InvariantCulture);
                            break;
                        }
                    // These names fill the same message and line fields as MESSAGE and MSGLINE1 to
                    // MSGLINE5, so consumers read one set of fields whichever instruction supplied
                    // them.
                    case "TPTEXT":
                        {
                            uiParams._message = this.RapidStringToString(inputParams[i].value);
                            break;
                        }
                    case "TPFK1":
                        {
                            uiParams._msgLine1 = this.RapidStringToString(inputParams[i].value);
                            break;
                        }
                    case "TPFK2":
                        {
                            uiParams._msgLine2 = this.RapidStringToString(inputParams[i].value);
                            break;
                        }
                    case "TPFK3":
                        {
                            uiParams._msgLine3 = this.RapidStringToString(inputParams[i].value);
                            break;
                        }
                    case "TPFK4":
                        {
                            uiParams._msgLine4 = this.RapidStringToString(inputParams[i].value);
                            break;
                        }
                    case "TPFK5":
                        {
                            uiParams._msgLine5 = this.RapidStringToString(inputParams[i].value);
                            break;
                        }
                    default:
                        {
                            // Indexed list-item parameters are parsed into the same list as
                            // LISTITEMS, so their items accumulate in arrival order.
                            if (inputParams[i].name.ToUpperInvariant().StartsWith("LISTITEMS{"))
                            {
                                this.ParsListItem(ref uiParams._lstItem, inputParams[i].value);
                            }
                            break;
                        }
                }
            }
            // A one-element message array becomes the message when none was given. With two or
            // more elements, the message stays empty.
            if (uiParams._msgArry.Count == 1 && string.IsNullOrEmpty(uiParams._message))
            {
                uiParams._message = uiParams._msgArry[0];
            }
        }
        #endregion
    }

    /// <summary>
    /// Alpha entry event
    /// </summary>
    public class UIAlphaEntryEventArgs : UIInstructionEventArgs
    {
        /// <summary>
        /// Created empty in the constructor and filled by the first GetArguments call.
        /// </summary>
        private UIPararameters _uiparams;

        /// <summary>
        /// Represents the dialog's title field string. The RAPID string
        /// provided to the instruction.
        /// </summary>
        public string Header
        {
            get
            {
                // Each getter calls GetArguments before reading, so the first property touched
                // triggers the controller read and parse.
                this.GetArguments();
                return this._uiparams._header;
            }
        }

        /// <summary>
        /// Represents the dialog's message field in an array format.
        /// </summary>
        public List<string> MsgArray
        {
            get
            {
                this.GetArguments();
                return this._uiparams._msgArry;
            }
        }
        /// <summary>
        /// Represents the dialog's message field.
        /// </summary>
        public string Message
        {
            get
            {
                this.GetArguments();
                return this._uiparams._message;
            }
        }

        /// <summary>
        /// Hint to the presentation system of how it should handle
        /// possible linefeed '\' characters in the text parameter.
        /// </summary>
        public bool Wrap
        {
            get
            {
                this.GetArguments();
                return this._uiparams._wrap;
            }
        }

        /// <summary>
        /// Dialog icon attribute to display in focus.
        /// </summary>
        public UIIcon Icon
        {
            get
            {
                this.GetArguments();
                return this._uiparams._icons;
            }
        }

        /// <summary>
        /// Initial string to be show in the entry field.
        /// </summary>
        public string InitString
        {
            get
            {
                this.GetArguments();
                return this._uiparams._initString;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="controller"></param>
        /// <param name="e"></param>
        internal UIAlphaEntryEventArgs(Controller controller, DRAVEVIO.Robotics.Controllers.Internal.UIInstructionChangedInternalEventArgs e)
            : base(controller, e)
        {
            this.InstructionType = UIInstructionType.UIAlphaEntry;
            this._uiparams = new UIPararameters();
        }

        /// <summary>
        /// Gets all parameters using SDK and parses the parameters and stores
        /// them in locat _uiparams;
        /// </summary>
        internal void GetArguments()
        {
            // Returns at once once the arguments have been read, so the later getters cost no
            // controller call.
            if (ArgumentRead == true)
            {
                return;
            }
            List<DRAVEVIO.Robotics.Controllers.Internal.UIInstructionParameters> inputParams = GetAllArguments();
            this.ParseUIParameters(inputParams, ref this._uiparams);
            // Set only after parsing succeeds. If the read or parse throws, the flag stays false
            // and the next property access tries again.
            ArgumentRead = true;
        }

        /// <summary>
        /// Sends answer to system
        /// </summary>
        public void SendAnswer(string inputString)
        {
            // Needs only TaskName and StackUrl, so it does not read the arguments first. The input
            // is wrapped in double quotes to form a RAPID string value; abc is sent as "abc" under
            // the name Result.
            List<DRAVEVIO.Robotics.Controllers.Internal.UIInstructionParameters> rspData = new List<DRAVEVIO.Robotics.Controllers.Internal.UIInstructionParameters>();
            rspData.Add(new DRAVEVIO.Robotics.Controllers.Internal.UIInstructionParameters("Result", "\"" + inputString + "\""));
            SendResponse(rspData);
        }
    }
}
