namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.EventLogCommon.Properties {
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
                    resourceMan = new global::System.Resources.ResourceManager("DRAVEVIO.Robotics.Paint.RobView.Plugin.EventLogCommon.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Drawing.Bitmap error16 {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("error16")));
            }
        }
        
        internal static global::System.Drawing.Bitmap information16 {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("information16")));
            }
        }
        
        internal static global::System.Drawing.Bitmap warning16 {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("warning16")));
            }
        }
    }
}
