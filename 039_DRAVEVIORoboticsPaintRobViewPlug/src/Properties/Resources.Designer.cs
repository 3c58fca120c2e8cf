namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.EventLogHistogram.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up the images in Resources.resx.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("DRAVEVIO.Robotics.Paint.RobView.Plugin.EventLogHistogram.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Drawing.Bitmap undo32 {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("undo32")));
            }
        }
        
        internal static global::System.Drawing.Bitmap chart_line32 {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("chart_line32")));
            }
        }
        
        internal static global::System.Drawing.Bitmap preferences32 {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("preferences32")));
            }
        }
    }
}
