using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;
using System.Resources;

using DRAVEVIO.PCSdk.Install.Properties;

namespace DRAVEVIO.PCSdk.Install
{
    /// <summary>
    /// A custom installer used when installing the Performance Counter Category for the PC SDK.
    /// </summary>
    [RunInstaller(true)]
    public class PCounterInstaller : Installer
    {
        private ResourceManager     _rmgr;
        private CounterCreationDataCollection _counters = new CounterCreationDataCollection();

        /// <summary>
        /// Create a new instance of the <see cref="PCounterInstaller"/> class.
        /// </summary>
        public PCounterInstaller()
        {
            _rmgr = Resources.ResourceManager;
            InitializeCounterCreationData();
        }

        /// <summary>
        /// Performs the installation.
        /// </summary>
        /// <param name="stateSaver">An IDictionary used to save any information needed to perform a commit, rollback, or uninstall operation.</param>
        public override void Install(IDictionary stateSaver)
        {
            base.Install(stateSaver);
            // Install leaves an existing category untouched, so counters added to the list later
            // only reach machines where the category was removed first.
            if (!PerformanceCounterCategory.Exists(Resources.Category))
            {
                // The category is created once with every counter in the collection. Counters
                // can't be added to a category that already exists.
                PerformanceCounterCategory.Create(Resources.Category, Resources.CategoryHelp, PerformanceCounterCategoryType.MultiInstance, _counters);
            }
        }

        /// <summary>
        /// Performs the uninstallation.
        /// </summary>
        /// <param name="savedState">An IDictionary that contains the contextual information associated with the installation. This IDictionary is shared among each installer in the Installers collection, including custom actions.</param>
        public override void Uninstall(IDictionary savedState)
        {
            base.Uninstall(savedState);
            // The existence check lets uninstall run on a machine where install never created the
            // category, or where it was removed already.
            if (PerformanceCounterCategory.Exists(Resources.Category))
            {
                PerformanceCounterCategory.Delete(Resources.Category);
            }
        }

        private void InitializeCounterCreationData()
        {
            // The counter names are resource keys, not display names. Each key needs a matching
            // string and a "Help" entry in the resources.
            _counters.AddRange(new[] {
                NewCounterCreationData("ControllerRequests", PerformanceCounterType.RateOfCountsPerSecond32),
                NewCounterCreationData("ControllerEvents", PerformanceCounterType.RateOfCountsPerSecond32),
                NewCounterCreationData("ConnectedControllers", PerformanceCounterType.NumberOfItems32),
            });
        }

        private CounterCreationData NewCounterCreationData(string name, PerformanceCounterType type)
        {
            // The help text key is the counter key plus "Help", e.g. "ControllerEvents" reads
            // "ControllerEventsHelp".
            return new CounterCreationData(_rmgr.GetString(name), _rmgr.GetString(name + "Help"), type);
        }
    }
}
