namespace DRAVEVIO.Robotics.Paint.RobView.GUILibrary.Properties {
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
                    resourceMan = new global::System.Resources.ResourceManager("DRAVEVIO.Robotics.Paint.RobView.GUILibrary.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Drawing.Bitmap loading {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("loading")));
            }
        }
        
        internal static global::System.Drawing.Bitmap navigate_minus {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("navigate_minus")));
            }
        }
        
        internal static global::System.Drawing.Bitmap navigate_plus {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("navigate_plus")));
            }
        }
        
        internal static global::System.Drawing.Bitmap error_48 {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("error_48")));
            }
        }
    }
}
