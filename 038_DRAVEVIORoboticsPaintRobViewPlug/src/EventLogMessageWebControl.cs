/*
 * Shows an event log message's description in an embedded browser. Each description is first
 * checked for a custom error text stored under the message number. If one exists, a <Custom>
 * element is inserted directly after the body's closing </Description> tag. The string overload of
 * ShowDescription then turns the XML into XHTML with XmlHelper. It writes the result into the
 * browser on the browser's UI thread.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Diagnostics.Contracts;
using System.Drawing;
using System.Linq;
using System.Text;

using DRAVEVIO.Robotics.Paint.RobView.Database.EventLog;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using System.Reflection;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.EventLogGridView
{
    public class EventLogMessageWebControl : UserControl
    {
        private IEventLogMessage m_message;
        /// <summary>
        /// Only written here; the display path uses the errorNumber argument directly.
        /// </summary>
        private int m_errorNumber;
        private IEventLogMessageBroker m_broker;
        private IContainer components;
        private WebBrowser webControl;

        public EventLogMessageWebControl()
        {
            InitializeComponent();

            m_broker = EventLogBrokerFactory.Current.GetEventLogMessageBroker();
        }

        /// <summary>
        /// Takes a raw body and error number rather than a message object, so it does not track the
        /// last message shown.
        /// </summary>
        internal void ShowDescription(string body, int errorNumber)
        {
            try
            {
                m_errorNumber = errorNumber;
                ICustomError customError = CheckForCustomError(errorNumber);

                if (customError != null)
                {
                    StringBuilder customResultText = new StringBuilder("<Custom>");
                    // Custom text with '<' or '>' could break the XML, so a fixed notice is shown
                    // in its place.
                    if (!customError.CustomBody.Contains(">") && !customError.CustomBody.Contains("<"))
                    {
                        customResultText.Append(customError.CustomBody);
                    }
                    else
                    {
                        customResultText.Append("Illegal xml char in custom text");
                    }

                    customResultText.Append("</Custom>");
                    // 14 is the length of "</Description>", so the custom element follows that
                    // tag. For example, "<E><Description>x</Description></E>" becomes
                    // "<E><Description>x</Description><Custom>t</Custom></E>".
                    this.ShowDescription(body.Insert(body.IndexOf("</Description>") + 14, customResultText.ToString()));
                }
                else
                {
                    this.ShowDescription(body);
                }
            }
            catch (Exception ex)
            {
                // On any failure the exception is logged and the view is left unchanged.
                Internal.LogException(ex);
            }
        }

        public void ShowDescription(IEventLogMessage eventLogMessage)
        {
            try
            {
                // Check if same message
                if (m_message != null && m_message == eventLogMessage)
                {
                    ShowDescription("");
                    return;
                }

                m_message = eventLogMessage;

                ICustomError customError = CheckForCustomError(eventLogMessage.Number);


                if (customError != null)
                {
                    StringBuilder customResultText = new StringBuilder("<Custom>");
                    // The custom body is appended as stored, with no check for angle brackets.
                    customResultText.Append(customError.CustomBody);
                    customResultText.Append("</Custom>");
                    this.ShowDescription(eventLogMessage.Body.Insert(eventLogMessage.Body.IndexOf("</Description>") + 14, customResultText.ToString()));
                }
                else
                {
                    this.ShowDescription(eventLogMessage.Body);
                }
            }
            catch (Exception ex)
            {
                Internal.LogException(ex);
            }
        }

        public void ShowDescription(string description)
        {
            // While hidden, nothing is drawn and the description is not kept, so it must be passed
            // again once the control is visible.
            if (!this.Visible)
            {
                return;
            }

            // BeginInvoke lets callers on any thread post this work; it runs later on the
            // browser's UI thread.
            webControl.BeginInvoke((MethodInvoker)delegate()
            {
                try
                {
                    string view = "";
                    // An empty description skips the transform and blanks the page.
                    if (description != "")
                    {
                        view = XmlHelper.Current.TransformErrorDescriptionToXHTML(description);
                    }

                    if (!webControl.IsDisposed)
                    {
                        // The page is cleared first. If a document already exists, the view is
                        // written through a new document and also assigned to DocumentText.
                        webControl.DocumentText = "";

                        if (webControl.Document != null)
                        {
                            HtmlDocument docx = webControl.Document.OpenNew(true);
                            docx.Write(view);
                            webControl.DocumentText = view;
                        }
                        else
                        {
                            webControl.DocumentText = view;
                        }
                    }

                    webControl.Invalidate();
                }
                catch (Exception ex)
                {
                    Internal.LogException(ex);
                }

            });
        }

        /// <summary>
        /// With no broker this returns null, which callers treat as no custom error.
        /// </summary>
        private ICustomError CheckForCustomError(int errorNumber)
        {
            if (m_broker != null)
            {
                return m_broker.GetCustomErrorByErrorNumber(errorNumber);
            }
            return null;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.webControl = new WebBrowser();
            this.SuspendLayout();
            // 
            // webControl
            // 
            this.webControl.AllowNavigation = false;
            this.webControl.Dock = DockStyle.Fill;
            this.webControl.Location = new Point(0, 0);
            this.webControl.MinimumSize = new Size(20, 20);
            this.webControl.Name = "webControl";
            this.webControl.Size = new Size(284, 713);
            this.webControl.TabIndex = 0;
            this.webControl.WebBrowserShortcutsEnabled = false;
            // 
            // EventLogMessageWebControl
            // 
            this.Controls.Add(this.webControl);
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Name = "EventLogMessageWebControl";
            this.Size = new Size(327, 771);
            this.ResumeLayout(false);
        }
    }
}
