namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.IpsExplorer.Properties {
    /// <summary>
    ///   A strongly-typed resource class for the images this assembly reads (Resources.resx).
    /// </summary>
    internal class Resources {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("DRAVEVIO.Robotics.Paint.RobView.Plugin.IpsExplorer.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static global::System.Drawing.Bitmap find24 {
            get {
                object obj = ResourceManager.GetObject("find24", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap fit_to_size24 {
            get {
                object obj = ResourceManager.GetObject("fit_to_size24", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap funnel_preferences24 {
            get {
                object obj = ResourceManager.GetObject("funnel_preferences24", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap nodeClusterAdd2_24 {
            get {
                object obj = ResourceManager.GetObject("nodeClusterAdd2_24", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap nodeClusterRemove24 {
            get {
                object obj = ResourceManager.GetObject("nodeClusterRemove24", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap printer24 {
            get {
                object obj = ResourceManager.GetObject("printer24", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap refresh24 {
            get {
                object obj = ResourceManager.GetObject("refresh24", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap save {
            get {
                object obj = ResourceManager.GetObject("save", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap zoom_in24 {
            get {
                object obj = ResourceManager.GetObject("zoom_in24", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap zoom_out24 {
            get {
                object obj = ResourceManager.GetObject("zoom_out24", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
    }
}
