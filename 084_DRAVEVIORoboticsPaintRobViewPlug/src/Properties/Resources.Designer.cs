namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.AddAColorEditor.Properties {
    /// <summary>
    ///   A strongly-typed resource class for the images this assembly reads (Resources.resx).
    /// </summary>
    internal class Resources {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("DRAVEVIO.Robotics.Paint.RobView.Plugin.AddAColorEditor.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static global::System.Drawing.Bitmap floppy_disk32 {
            get {
                object obj = ResourceManager.GetObject("floppy_disk32", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
    }
}
