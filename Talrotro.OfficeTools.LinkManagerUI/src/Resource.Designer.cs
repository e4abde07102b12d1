namespace Talrotro.OfficeTools.LinkManagerUI {
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resource {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resource() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Talrotro.OfficeTools.LinkManagerUI.Resources.Resource", typeof(Resource).Assembly);
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap (a new one on each read).
        /// </summary>
        internal static System.Drawing.Bitmap WaitingIcon {
            get {
                object obj = ResourceManager.GetObject("WaitingIcon", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap (a new one on each read).
        /// </summary>
        internal static System.Drawing.Bitmap NoPreviewShape {
            get {
                object obj = ResourceManager.GetObject("NoPreviewShape", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
    }
}
