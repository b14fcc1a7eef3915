namespace PhotoSpeedy.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("PhotoSpeedy.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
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
        ///   Looks up a localized string similar to Vorheriges Verzeichnis anzeigen..
        /// </summary>
        public static string BackwardButtonTooltip {
            get {
                return ResourceManager.GetString("BackwardButtonTooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Abbrechen.
        /// </summary>
        public static string CancelButtonContent {
            get {
                return ResourceManager.GetString("CancelButtonContent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Schließen.
        /// </summary>
        public static string CloseButtonContent {
            get {
                return ResourceManager.GetString("CloseButtonContent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ausgewählte Bilder in den Papierkorb verschieben..
        /// </summary>
        public static string DeleteButtonTooltip {
            get {
                return ResourceManager.GetString("DeleteButtonTooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Exportieren.
        /// </summary>
        public static string ExportButtonContent {
            get {
                return ResourceManager.GetString("ExportButtonContent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Benutzerdefiniert:.
        /// </summary>
        public static string ExportCustomSizeLabel {
            get {
                return ResourceManager.GetString("ExportCustomSizeLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ordnerbezeichnung:.
        /// </summary>
        public static string ExportFolderNameLabel {
            get {
                return ResourceManager.GetString("ExportFolderNameLabel", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Destination folder.
        /// </summary>
        public static string ExportOpenFolderToolTip
        {
            get
            {
                return ResourceManager.GetString("ExportOpenFolderToolTip", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Originale Breite:.
        /// </summary>
        public static string ExportOriginalSizeLabel {
            get {
                return ResourceManager.GetString("ExportOriginalSizeLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Durchsuchen....
        /// </summary>
        public static string ExportPathButtonContent {
            get {
                return ResourceManager.GetString("ExportPathButtonContent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pfad des Exportordners auswählen.
        /// </summary>
        public static string ExportPathDialogTitle {
            get {
                return ResourceManager.GetString("ExportPathDialogTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Exportordner:.
        /// </summary>
        public static string ExportPathLabel {
            get {
                return ResourceManager.GetString("ExportPathLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pixel.
        /// </summary>
        public static string ExportPixelLabel {
            get {
                return ResourceManager.GetString("ExportPixelLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fortschritt.
        /// </summary>
        public static string ExportProgressHeader {
            get {
                return ResourceManager.GetString("ExportProgressHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Qualität.
        /// </summary>
        public static string ExportQualityHeader {
            get {
                return ResourceManager.GetString("ExportQualityHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hoch.
        /// </summary>
        public static string ExportQualityHigh {
            get {
                return ResourceManager.GetString("ExportQualityHigh", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Niedrig.
        /// </summary>
        public static string ExportQualityLow {
            get {
                return ResourceManager.GetString("ExportQualityLow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Mittel.
        /// </summary>
        public static string ExportQualityMedium {
            get {
                return ResourceManager.GetString("ExportQualityMedium", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sehr hoch.
        /// </summary>
        public static string ExportQualityVeryHigh {
            get {
                return ResourceManager.GetString("ExportQualityVeryHigh", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Größenangabe.
        /// </summary>
        public static string ExportSizeHeader {
            get {
                return ResourceManager.GetString("ExportSizeHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Exportierte Bilder im gleichen Ordner belassen.
        /// </summary>
        public static string ExportTargetHeader {
            get {
                return ResourceManager.GetString("ExportTargetHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Bild-Export.
        /// </summary>
        public static string ExportTitle {
            get {
                return ResourceManager.GetString("ExportTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Nächstes Verzeichnis anzeigen..
        /// </summary>
        public static string ForwardButtonTooltip {
            get {
                return ResourceManager.GetString("ForwardButtonTooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Infos zur Bedienung anzeigen..
        /// </summary>
        public static string HelpButtonTooltip {
            get {
                return ResourceManager.GetString("HelpButtonTooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Information zu Tastenkürzeln - PhotoSpeedy.
        /// </summary>
        public static string HelpText {
            get {
                return ResourceManager.GetString("HelpText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ausgewählte Bilder drehen..
        /// </summary>
        public static string RotateButtonTooltip {
            get {
                return ResourceManager.GetString("RotateButtonTooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Letzte Aktion rückgängig machen..
        /// </summary>
        public static string UndoButtonTooltip {
            get {
                return ResourceManager.GetString("UndoButtonTooltip", resourceCulture);
            }
        }
    }
}
