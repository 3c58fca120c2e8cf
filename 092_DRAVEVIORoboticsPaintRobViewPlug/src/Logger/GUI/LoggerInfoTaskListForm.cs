/*
 * Shows logger status in a WinForms task-list form by hosting the WPF LoggerInfoTaskListControl
 * through an ElementHost. Databind must be called before the form reacts to the model: it sets the
 * data context and subscribes to PropertyChanged. Any property change resizes the form according
 * to Running. A change in Running itself also hides the form.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Integration;

using DRAVEVIO.Robotics.Paint.RobView.Plugin.SignalAnalyzer.Logger.GUI;
using DRAVEVIO.Robotics.Paint.RobView.Plugin.SignalAnalyzer.Logger.Model;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.SignalAnalyzer.Logger.GUI
{
    public class LoggerInfoTaskListForm :TaskListBaseForm
    {
        LoggerInfoTaskListControl _infoControl;
        LoggerViewModel _loggerViewModel;
        /// <summary>
        /// Starts false, so if the model is already running when Databind is first called, the
        /// initial handler call counts as a change and hides the form.
        /// </summary>
        bool _oldRunningValue = false;

        public LoggerInfoTaskListForm()
        {
            InitializeComponent();
            
            _infoControl = new LoggerInfoTaskListControl();
            ElementHost host = new ElementHost();
            host.Dock = DockStyle.Fill;
            host.Child = _infoControl;
            this.Controls.Add(host);
            this.Size = new Size(420, 160);
            
        }

        

        /// <summary>
        /// Databind LoggerInfoWindow
        /// </summary>
        /// <param name="loggerViewModel">LoggerViewModel</param>
        public void Databind(LoggerViewModel loggerViewModel)
        {
            _loggerViewModel = loggerViewModel;
            _infoControl.DataContext = _loggerViewModel;
            _loggerViewModel.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(_loggerViewModel_PropertyChanged);
            // Applies the current state at once instead of waiting for the first change event; the
            // handler never reads its event arguments, so passing null is accepted.
            this._loggerViewModel_PropertyChanged(this, null);
            
        }

        /// <summary>
        /// This runs for every property name, not only Running: the height is 200 while running and
        /// 160 otherwise.
        /// </summary>
        void _loggerViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (_loggerViewModel.Running)
            {
                this.Height = 200;
            }
            else
            {
                this.Height = 160;
            }

            if (_oldRunningValue !=_loggerViewModel.Running)
            {
                // The hide is queued through BeginInvokeCheckDisposed rather than called directly.
                this.BeginInvokeCheckDisposed(() => { this.Hide(); });
                _oldRunningValue = _loggerViewModel.Running;
            }
        }
        #region Form
        /// <summary>
        /// Disposes the designer component container before handing off to the base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components = null;


        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Text = "LoggerInfoTaskListForm";
        }

        #endregion
    }
}
