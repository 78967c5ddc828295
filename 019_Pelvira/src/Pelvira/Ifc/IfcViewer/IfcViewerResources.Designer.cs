#pragma warning disable 1591

namespace Pelvira.Ifc.IfcViewer {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и перезапустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class IfcViewerResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal IfcViewerResources() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("LorreVan.Multicad.Ifc.IfcViewer.IfcViewerResources", typeof(IfcViewerResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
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
        ///   Ищет локализованную строку, похожую на Пользовательский вид иерархии.
        /// </summary>
        public static string Custom_IfcTreeMode_Caption {
            get {
                return ResourceManager.GetString("Custom_IfcTreeMode_Caption", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Иерархия проекта.
        /// </summary>
        public static string Default_IfcTreeMode_Caption {
            get {
                return ResourceManager.GetString("Default_IfcTreeMode_Caption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на IFC Graphics.
        /// </summary>
        public static string DefaultLayerName {
            get {
                return ResourceManager.GetString("DefaultLayerName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Failed to import the graphics of the object.
        /// </summary>
        public static string FailedToImportTheGraphicsOfTheObject {
            get {
                return ResourceManager.GetString("FailedToImportTheGraphicsOfTheObject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на .ifc.
        /// </summary>
        public static string FileDialog_SupportedFileFormats_FilterName {
            get {
                return ResourceManager.GetString("FileDialog_SupportedFileFormats_FilterName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на File name.
        /// </summary>
        public static string FileName {
            get {
                return ResourceManager.GetString("FileName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Grouping.
        /// </summary>
        public static string Grouping_DialogCaption {
            get {
                return ResourceManager.GetString("Grouping_DialogCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Generating geometry for IFC entity.
        /// </summary>
        public static string IfcViewer_IfcEntityGeometryGeneration_CommandStateCaption {
            get {
                return ResourceManager.GetString("IfcViewer_IfcEntityGeometryGeneration_CommandStateCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Processing IFC file.
        /// </summary>
        public static string IfcViewer_IfcFileParsing_CommandStateCaption {
            get {
                return ResourceManager.GetString("IfcViewer_IfcFileParsing_CommandStateCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Generating objects for IFC file.
        /// </summary>
        public static string IfcViewer_McObjectsInitialization_CommandStateCaption {
            get {
                return ResourceManager.GetString("IfcViewer_McObjectsInitialization_CommandStateCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на There is no IFC project in the file.
        /// </summary>
        public static string IfcViewer_NoIfcProject_ErrorMessage {
            get {
                return ResourceManager.GetString("IfcViewer_NoIfcProject_ErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Select an IFC file to be visualized.
        /// </summary>
        public static string IfcViewer_SelectIfcFileToView_UserPrompt {
            get {
                return ResourceManager.GetString("IfcViewer_SelectIfcFileToView_UserPrompt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на По слоям.
        /// </summary>
        public static string Layer_IfcTreeMode_Caption {
            get {
                return ResourceManager.GetString("Layer_IfcTreeMode_Caption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Attributes.
        /// </summary>
        public static string McIfcEntity_Attributes_PropertyCategoryName {
            get {
                return ResourceManager.GetString("McIfcEntity_Attributes_PropertyCategoryName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на IFC Entity.
        /// </summary>
        public static string McIfcEntityClassName {
            get {
                return ResourceManager.GetString("McIfcEntityClassName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Remove.
        /// </summary>
        public static string Remove {
            get {
                return ResourceManager.GetString("Remove", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на LORREVAN: Сохранение решения.
        /// </summary>
        public static string SaveIfcSolution_CommandCaption {
            get {
                return ResourceManager.GetString("SaveIfcSolution_CommandCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на По этажам.
        /// </summary>
        public static string Storey_IfcTreeMode_Caption {
            get {
                return ResourceManager.GetString("Storey_IfcTreeMode_Caption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на IFC: Вид дерева.
        /// </summary>
        public static string TreeMode_CommandCaption {
            get {
                return ResourceManager.GetString("TreeMode_CommandCaption", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на По типам.
        /// </summary>
        public static string Type_IfcTreeMode_Caption {
            get {
                return ResourceManager.GetString("Type_IfcTreeMode_Caption", resourceCulture);
            }
        }
    }
}
