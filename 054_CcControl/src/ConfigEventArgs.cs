using System;
using CcControl.ViewModel;

namespace CcControl
{
    /// <summary>
    /// Carries the signal configuration the control has just changed (ColorChangeControl.ConfigUpdated).
    /// </summary>
    public class ConfigEventArgs : EventArgs
    {
        public ConfigEventArgs(ConfigVM configVm)
        {
            ConfigVm = configVm;
        }

        public ConfigVM ConfigVm { get; private set; }
    }
}
