namespace Jalmenex.ExternalInterfaces.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Jalmenex.ExternalInterfaces.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to AddressRangeExhaused.
        /// </summary>
        public static string AddressRangeExhaused {
            get {
                return ResourceManager.GetString("AddressRangeExhaused", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Device.
        /// </summary>
        public static string Device {
            get {
                return ResourceManager.GetString("Device", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DiscoverSomeSeparators.
        /// </summary>
        public static string DiscoverSomeSeparators {
            get {
                return ResourceManager.GetString("DiscoverSomeSeparators", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to EmptyVariable.
        /// </summary>
        public static string EmptyVariable {
            get {
                return ResourceManager.GetString("EmptyVariable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to InterfaceNotImplement.
        /// </summary>
        public static string InterfaceNotImplement {
            get {
                return ResourceManager.GetString("InterfaceNotImplement", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to InvalidParams.
        /// </summary>
        public static string InvalidParams {
            get {
                return ResourceManager.GetString("InvalidParams", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MainView.
        /// </summary>
        public static string MainView {
            get {
                return ResourceManager.GetString("MainView", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MinusMustBeAtFirst.
        /// </summary>
        public static string MinusMustBeAtFirst {
            get {
                return ResourceManager.GetString("MinusMustBeAtFirst", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ModuleDescriptionNotFound.
        /// </summary>
        public static string ModuleDescriptionNotFound {
            get {
                return ResourceManager.GetString("ModuleDescriptionNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ReadFromParameterError.
        /// </summary>
        public static string ReadFromParameterError {
            get {
                return ResourceManager.GetString("ReadFromParameterError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ReadFunc.
        /// </summary>
        public static string ReadFunc {
            get {
                return ResourceManager.GetString("ReadFunc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ReadWriteFuncError.
        /// </summary>
        public static string ReadWriteFuncError {
            get {
                return ResourceManager.GetString("ReadWriteFuncError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to RemoveSelectedReferences.
        /// </summary>
        public static string RemoveSelectedReferences {
            get {
                return ResourceManager.GetString("RemoveSelectedReferences", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ReplaceInterface.
        /// </summary>
        public static string ReplaceInterface {
            get {
                return ResourceManager.GetString("ReplaceInterface", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ServiceNotFound.
        /// </summary>
        public static string ServiceNotFound {
            get {
                return ResourceManager.GetString("ServiceNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ShouldRemoveAllReferences.
        /// </summary>
        public static string ShouldRemoveAllReferences {
            get {
                return ResourceManager.GetString("ShouldRemoveAllReferences", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to String4.
        /// </summary>
        public static string String4 {
            get {
                return ResourceManager.GetString("String4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to String5.
        /// </summary>
        public static string String5 {
            get {
                return ResourceManager.GetString("String5", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to String6.
        /// </summary>
        public static string String6 {
            get {
                return ResourceManager.GetString("String6", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to TitleSlotTemplate.
        /// </summary>
        public static string TitleSlotTemplate {
            get {
                return ResourceManager.GetString("TitleSlotTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to VariableAddressError.
        /// </summary>
        public static string VariableAddressError {
            get {
                return ResourceManager.GetString("VariableAddressError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to VariableDefaultName.
        /// </summary>
        public static string VariableDefaultName {
            get {
                return ResourceManager.GetString("VariableDefaultName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to WriteFunc.
        /// </summary>
        public static string WriteFunc {
            get {
                return ResourceManager.GetString("WriteFunc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to WrongSymbols.
        /// </summary>
        public static string WrongSymbols {
            get {
                return ResourceManager.GetString("WrongSymbols", resourceCulture);
            }
        }
        
        public static global::System.Drawing.Bitmap AddVar_16 {
            get {
                object obj = ResourceManager.GetObject("AddVar_16", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        public static global::System.Drawing.Bitmap Clone_16 {
            get {
                object obj = ResourceManager.GetObject("Clone_16", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        public static global::System.Drawing.Bitmap Delete_16 {
            get {
                object obj = ResourceManager.GetObject("Delete_16", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        public static global::System.Drawing.Bitmap remove_device {
            get {
                object obj = ResourceManager.GetObject("remove_device", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        public static global::System.Drawing.Bitmap replace {
            get {
                object obj = ResourceManager.GetObject("replace", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DrawingDataObject.
        /// </summary>
        public static string DrawingDataObject {
            get {
                return ResourceManager.GetString("DrawingDataObject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DocumentReferenceNotFound.
        /// </summary>
        public static string DocumentReferenceNotFound {
            get {
                return ResourceManager.GetString("DocumentReferenceNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Remove.
        /// </summary>
        public static string Remove {
            get {
                return ResourceManager.GetString("Remove", resourceCulture);
            }
        }
    }
}
