namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.BrushEditor.Properties {
    /// <summary>
    ///   A strongly-typed resource class for the images this assembly reads (Resources.resx).
    /// </summary>
    internal class Resources {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("DRAVEVIO.Robotics.Paint.RobView.Plugin.BrushEditor.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static global::System.Drawing.Bitmap brushEditor24 {
            get {
                object obj = ResourceManager.GetObject("brushEditor24", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap brushEditor32 {
            get {
                object obj = ResourceManager.GetObject("brushEditor32", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap brushTableNew24 {
            get {
                object obj = ResourceManager.GetObject("brushTableNew24", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap brushTableNew32 {
            get {
                object obj = ResourceManager.GetObject("brushTableNew32", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap brushTableRemove32 {
            get {
                object obj = ResourceManager.GetObject("brushTableRemove32", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap floppy_disk32 {
            get {
                object obj = ResourceManager.GetObject("floppy_disk32", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap masks24 {
            get {
                object obj = ResourceManager.GetObject("masks24", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap open {
            get {
                object obj = ResourceManager.GetObject("open", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap save_as {
            get {
                object obj = ResourceManager.GetObject("save_as", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap saveAsRobot {
            get {
                object obj = ResourceManager.GetObject("saveAsRobot", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
    }
}
