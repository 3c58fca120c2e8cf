using System;
using System.Text;
using System.Threading;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;

namespace DRAVEVIO.Robotics.Paint.RobView.Controller.IRC5.RW5
{
    /// <summary>
    /// Shared by commands and responses: the command id, client id, parameters and master-required
    /// flag.
    /// </summary>
    public abstract class PCPMessageBase
    {
        #region Attributes

        protected int m_commandId;
        protected int m_clientId;
        protected object[] m_parameters;
        protected bool m_pcpMasterRequiered;
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets if PCP Master are required.
        /// </summary>
        public bool PCPMasterRequiered
        {
            get
            {
                return m_pcpMasterRequiered;
            }
            set
            {
                m_pcpMasterRequiered = value;
            }
        }


        /// <summary>
        /// Gets or sets the commands parameters.
        /// </summary>
        public virtual object[] Parameters
        {
            get
            {
                return m_parameters;
            }
            set
            {
                m_parameters = value;
            }
        }
        #endregion
    }

    public class PCPCommand : PCPMessageBase
    {
        #region Properties

        protected bool m_response;
        private string _command;
        /// <summary>
        /// Default timeout in milliseconds, used unless a caller sets Timeout.
        /// </summary>
        protected int timeout = 10000;
        #endregion

        #region Constructors

        /// <summary>
        /// A null parameters array is allowed and means the command has no arguments.
        /// </summary>
        public PCPCommand(PaintCommandIds commandId, bool response, object[] parameters)
        {
            CommandId = commandId;
            m_response = response;
            m_parameters = parameters;
        }
        #endregion

        #region Public Properties

        public int Timeout
        {
            get
            {
                return timeout;
            }

            set
            {
                timeout = value;
            }
        }

        /// <summary>
        /// Gets if a response is expected from the command.
        /// </summary>
        public bool Response
        {
            get
            {
                return m_response;
            }
        }


        /// <summary>
        /// Get or set the command id.
        /// </summary>
        public PaintCommandIds CommandId
        {
            get
            {
                return (PaintCommandIds)(m_commandId);
            }

            set
            {
                m_commandId = (int)value;
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Builds a PCP command.
        /// </summary>
        /// <param name="serNo">The serial number for the message. 1-99.</param>
        /// <param name="clientId">The client id.</param>
        /// <returns>Returns the PCP command as a string.</returns>
        internal string BuildCommand(int serNo, ClientID clientId)
        {
            //PRN_4 347 1 101
            //PRN_4 373 2 501 5

            try
            {
                //Command: timeout 10, loading alot
                //Command: message 3__PRN_4 328 2 501 5__
                //Response: message 3__PRN_4 2 2 200 8__
                StringBuilder sb = new StringBuilder();
                // The wire format is space-separated: command id, client id, serial number, then
                // each parameter, for example "328 2 5 501 5".
                sb.AppendFormat("{0} {1} {2}",
                                             m_commandId.ToString(), (int)clientId, serNo.ToString());

                if (Parameters != null && Parameters.Length > 0)
                {
                    foreach (object par in Parameters)
                    {
                        sb.Append(" ");
                        // Parameters are written with ToString and no separator escaping, so a
                        // string containing a space splits into several fields on the controller.
                        sb.Append(par.ToString());
                    }
                }
                _command = sb.ToString();
            }
            catch (Exception ex)
            {
                Logger.Internal.LogException(ex);
                // Any failure yields an empty command string, which ToString also returns
                // afterwards.
                _command = "";
            }
            return _command;
        }

        #endregion
        /// <summary>
        /// Returns this command in string format.
        /// </summary>
        /// <returns>Return as a command string.</returns>
        public override string ToString()
        {
            // Null until BuildCommand has run.
            return _command;
        }
    }

    public class PCPCommandExecuteResult
    {
        private bool m_success;
        private PCPResponse m_pcpResponse;

        /// <summary>
        /// Without a response object PcpResponse stays null, so callers must check Success before
        /// reading it.
        /// </summary>
        internal PCPCommandExecuteResult(bool result)
        {
            m_success = result;
        }
        internal PCPCommandExecuteResult(bool result, PCPResponse pcpResponse)
        {
            m_success = result;
            m_pcpResponse = pcpResponse;
            
        }

        /// <summary>
        /// Result as success = true or fail = false.
        /// </summary>
        public bool Success
        {
            get
            {
                return m_success;
            }
        }

        /// <summary>
        /// Object with detailed information about the result.
        /// </summary>
        public PCPResponse PcpResponse
        {
            get
            {
                return m_pcpResponse;
            }
        }

    }

    public class PCPResponse : PCPMessageBase, IPcpResponse
    {
        #region Attributes
        int returnCode;
        private PaintCommandResult m_PCPResult;
        private string m_resultString;
        #endregion

        #region Constructors

        /// <summary>
        /// Builds a local response that was never sent; ReturnCode stays 0 whatever result is
        /// given.
        /// </summary>
        internal PCPResponse(PaintCommandResult result)
        {
            m_PCPResult = result;
        }
        internal PCPResponse()
        {
        }
        internal PCPResponse(string resultString)
            : this()
        {
            BuildResult(resultString);
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Get the PCP result.
        /// </summary>
        public PaintCommandResult Result
        {
            get
            {
                return m_PCPResult;
            }
        }

        /// <summary>
        /// Gets the return code as an integer.
        /// </summary>
        public int ReturnCode
        {
            get
            {
                return returnCode;
            }
            protected set
            {
                returnCode = value;
            }
        }

        public string[] ReturnParameters
        {
            // Only a parsed reply with more than four fields has parameters; otherwise this is
            // null.
            get { return (string[])Parameters; }

        }

        public string ResultString
        {
            get
            {
                return m_resultString;
            }
            protected set
            {
                m_resultString = value;
            }
        }
        #endregion

        /// <summary>
        /// Builds the message result.
        /// </summary>
        public void BuildResult(string resultString)
        {
            m_resultString = resultString;

            try
            {
                //PRN_4 2 2 200 8  (200 = result code or 700 for eventtype ack)
                //PRN_4 2 3 700 7  test with return 7 input to rw4 vpc.

                string[] parts = resultString.Split(' ');
                // Fewer than four fields leaves ReturnCode at 0 and Result at its default, with
                // only an error logged.
                if (parts.Length < 4)
                {
                    Logger.Internal.LogMessage(Severity.Error, "PCPResponse", "Response from Paint Command Protocol not valid - {0}", resultString);
                    return;
                }

                // The fourth field is the result code, for example "PRN_4 2 2 200 8" gives 200; a
                // non-numeric field throws and is logged, leaving the defaults.
                returnCode = int.Parse(parts[3]);
                m_PCPResult = (PaintCommandResult)returnCode;

                if (parts.Length > 4)
                {
                    // Fields from the fifth onward are the return parameters, held as strings, for
                    // example "8" above.
                    m_parameters = new string[parts.Length - 4]; // First four items are response id and result and result id, the rest is parameters.
                    for (int i = 4; i < parts.Length; ++i)
                    {
                        m_parameters[i - 4] = parts[i];
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Internal.LogException(ex);
            }
        }

    }
}
