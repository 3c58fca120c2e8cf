/*
 * Shows the current material and program of a paint process in two labels. Databind wires two
 * sources: JobQueueStateChanged on the paint's process status and MtrlIndexChanged on the first
 * material-change cavity. Both end in UpdateGUI, which reads the status on a thread-pool thread
 * and posts the label text back through BeginInvokeCheckDisposed. RemoveEvent undoes both
 * subscriptions, so it must run against the old paint before a new one is stored.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure.Selectors;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls.ProcessStatus
{
    public partial class JobQueueStatusControl : UserControl
    {
        public JobQueueStatusControl()
        {
            InitializeComponent();
        }

        public void Databind( IMachine machine, IPaint paint )
        {
            // This runs first because RemoveEvent finds the old status and cavity through the
            // fields that the next lines overwrite.
            RemoveEvent();
            m_processStatus = paint.ProcessStatus;
            this._paint = paint;
            ConnectCavityEvents();
            this.m_machine = machine;
            if ( m_processStatus != null )
            {
                m_processStatus.JobQueueStateChanged += new EventHandler<ProcessStatusEventArgs>( m_processStatus_StateChanged );
                UpdateGUI(null);
            }
        }

        private void ConnectCavityEvents()
        {
            if ( _paint != null && _paint.MaterialChange != null)
            {
                // Only the first cavity is watched; if there are no cavities, nothing is
                // subscribed.
                var cavity = _paint.MaterialChange.Cavities.FirstOrDefault();
                if (cavity != null)
                {
                    cavity.MtrlIndexChanged += cavity_MtrlIndexChanged;
                }
            }
        }

        private void m_processStatus_StateChanged( object sender, ProcessStatusEventArgs e )
        {
            UpdateGUI(null);
        }

        private void UpdateGUI(string materialName)
        {
            // The status is read on a pool thread so the UI thread does not wait on it. Any
            // exception is logged and swallowed so it does not escape the pool thread.
            ThreadPool.QueueUserWorkItem((obj) =>
            {
                try
                {
                    // When the cavity is not READY, the material label shows the cavity state name
                    // instead of a material. A name passed in from the cavity event takes
                    // precedence over the status's Material only in the READY case.
                    if (m_processStatus.CavityState == CavityState.READY)
                    {
                        if (!string.IsNullOrWhiteSpace(materialName))
                        {
                            SetMaterialLabel(materialName);
                        }
                        else
                        {
                            SetMaterialLabel(m_processStatus.Material != null ?
                            m_processStatus.Material.ToString() :
                            "N/A");
                        }
                    }
                    else
                    {
                        SetMaterialLabel(m_processStatus.CavityState.ToString());
                    }

                    SetProgramLabel(
                        m_processStatus.Program != null ?
                        m_processStatus.Program.ToString() :
                        "N/A");
                }
                catch (Exception ex)
                {
                    PluginAPI.Logger.Internal.LogException(ex);
                }

            });


        }

        void SetMaterialLabel(string text)
        {
            this.BeginInvokeCheckDisposed(() =>
            {
                lblMaterial.Text = text;
            });
        }

        void SetProgramLabel(string text)
        {
            this.BeginInvokeCheckDisposed(() =>
            {
                lblProgram.Text = text;
            });
        }

        private void RemoveEvent()
        {
            if ( m_processStatus != null )
            {
                m_processStatus.JobQueueStateChanged -= new EventHandler<ProcessStatusEventArgs>( m_processStatus_StateChanged );
            }

            if (_paint != null && _paint.MaterialChange != null)
            {
                var cavity = _paint.MaterialChange.Cavities.FirstOrDefault();
                if (cavity != null)
                {
                    cavity.MtrlIndexChanged -= cavity_MtrlIndexChanged;
                }
            }
        }

        private void cavity_MtrlIndexChanged(PluginAPI.Process.Paint.ICavity sender, int value)
        {
            // An index of 0 or below means no material, and so does a null entry; both fall back
            // to UpdateGUI(null), which shows the status's Material or "N/A". For value 3 with an
            // entry present, that entry's Alias is shown, provided the cavity is READY.
            if (value > 0)
            {
                var material = _paint.Materials[value];
                if (material != null)
                {
                    UpdateGUI(material.Alias);
                    return;
                }
            }

            UpdateGUI(null);
        }

        private void picJobQueueControl_DoubleClick(object sender, EventArgs e)
        {
            // Marks the bound machine as selected, then activates the plugin named JobQueue.
            IMachineSelector select = PluginAPI.RobView.API.PlantStructure.Selector.GetMachineSelector();
            select.SetSelected( m_machine );
            PluginAPI.RobView.API.Plugins.ActivatePlugin( "JobQueue", null );
        }

        private IProcessStatus m_processStatus;
        private IMachine m_machine;
        private IPaint _paint;
    }
}
