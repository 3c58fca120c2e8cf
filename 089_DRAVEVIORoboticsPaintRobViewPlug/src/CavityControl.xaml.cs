using System;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ProductionControl
{
    /// <summary>
    /// The cavities of the paint process's material change, with the material, state and
    /// sequence of each.
    /// </summary>
    public partial class CavityControl : UserControl
    {
        private IMaterialChange _materialChange;

        public CavityControl()
        {
            InitializeComponent();
        }

        public ObservableCollection<ICavity> Cavities { get; } = new ObservableCollection<ICavity>();

        /// <summary>Follows the cavities of the paint process; null lets go of them.</summary>
        internal void Databind(IPaint paintProcess)
        {
            if (_materialChange != null)
            {
                _materialChange.CavityChanged -= MaterialChange_CavityChanged;
            }
            _materialChange = paintProcess != null ? paintProcess.MaterialChange : null;
            if (_materialChange != null)
            {
                _materialChange.CavityChanged += MaterialChange_CavityChanged;
            }
            ShowCavities();
        }

        private void MaterialChange_CavityChanged(IMaterialChange sender)
        {
            Dispatcher.BeginInvoke(new Action(ShowCavities));
        }

        private void ShowCavities()
        {
            Cavities.Clear();
            if (_materialChange != null && _materialChange.Cavities != null)
            {
                foreach (ICavity cavity in _materialChange.Cavities)
                {
                    Cavities.Add(cavity);
                }
            }
            lstCavities.Items.Refresh();
        }
    }
}
