namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.Lcm.Properties {
    /// <summary>
    ///   En strongly-typed resursklass för organisering av strängar mm. osv.
    /// </summary>
    // Den här klassen har genererats automatiskt av klassen StronglyTypedResourceBuilder
    // med hjälp av ett verktyg som StronglyTypedResourceBuilderär. Om du vill lägga till eller ta bort
    // en medlem, redigerar du .ResX-filen och kompilerar sedan igen. (Kör inte detta verktyg
    //  med alternativet /str för att få VB- eller C#-kod).
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Returnerar den cachelagrade ResourceManager-instans som används av den här klassen.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("DRAVEVIO.Robotics.Paint.RobView.Plugin.Lcm.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Åsidosätter den aktuella trådens CurrentUICulture-egenskap för alla
        ///   resursuppslagningar med hjälp av den här starkt typade resursklassen.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Söker efter en lokaliserad resurs av typen System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap data_refresh {
            get {
                object obj = ResourceManager.GetObject("data_refresh", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Söker efter en lokaliserad resurs av typen System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap funnel {
            get {
                object obj = ResourceManager.GetObject("funnel", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Söker efter en lokaliserad resurs av typen System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap funnel_edit {
            get {
                object obj = ResourceManager.GetObject("funnel_edit", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Söker efter en lokaliserad resurs av typen System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap funneltick {
            get {
                object obj = ResourceManager.GetObject("funneltick", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Söker efter en lokaliserad resurs av typen System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap table_row_delete {
            get {
                object obj = ResourceManager.GetObject("table_row_delete", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Söker efter en lokaliserad resurs av typen System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap table_row_edit {
            get {
                object obj = ResourceManager.GetObject("table_row_edit", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Söker efter en lokaliserad resurs av typen System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap tables {
            get {
                object obj = ResourceManager.GetObject("tables", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
    }
}
