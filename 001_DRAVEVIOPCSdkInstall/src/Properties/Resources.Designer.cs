namespace DRAVEVIO.PCSdk.Install.Properties
{
    /// <summary>
    /// The texts of the installers (Resources.resx): the performance counter category and the
    /// counters the PC SDK (DRAVEVIO.Robotics.PCounter) opens by these names.
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("DRAVEVIO.PCSdk.Install.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        internal static string Category => ResourceManager.GetString("Category", Culture);

        internal static string CategoryHelp => ResourceManager.GetString("CategoryHelp", Culture);
    }
}
