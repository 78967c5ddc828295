namespace Pelvira.WinForms.Controls {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class RichEditResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal RichEditResources() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Pelvira.WinForms.Pelvira.WinForms.Controls.RichEdit.RichEditResources", typeof(RichEditResources).Assembly);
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
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выровнять на нижней вершине.
        /// </summary>
        internal static string AlignGeomBottom {
            get {
                return ResourceManager.GetString("AlignGeomBottom", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выровнять по центру геометрии.
        /// </summary>
        internal static string AlignGeomCenter {
            get {
                return ResourceManager.GetString("AlignGeomCenter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выровнять на верхней вершине.
        /// </summary>
        internal static string AlignGeomTop {
            get {
                return ResourceManager.GetString("AlignGeomTop", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на )|.
        /// </summary>
        internal static string CloseBracket {
            get {
                return ResourceManager.GetString("CloseBracket", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Копировать.
        /// </summary>
        internal static string Copy {
            get {
                return ResourceManager.GetString("Copy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Создать ссылку на объект..
        /// </summary>
        internal static string CreateHyperlink {
            get {
                return ResourceManager.GetString("CreateHyperlink", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Вырезать.
        /// </summary>
        internal static string Cut {
            get {
                return ResourceManager.GetString("Cut", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ┬░.
        /// </summary>
        internal static string Degree {
            get {
                return ResourceManager.GetString("Degree", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Удалить.
        /// </summary>
        internal static string Delete {
            get {
                return ResourceManager.GetString("Delete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Удалить вставку.
        /// </summary>
        internal static string DeleteEmbd {
            get {
                return ResourceManager.GetString("DeleteEmbd", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Зависимый допуск.
        /// </summary>
        internal static string DependentTolerance {
            get {
                return ResourceManager.GetString("DependentTolerance", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ø.
        /// </summary>
        internal static string Diameter {
            get {
                return ResourceManager.GetString("Diameter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Редактировать объект....
        /// </summary>
        internal static string EditObject {
            get {
                return ResourceManager.GetString("EditObject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Диапазон расширенного допуска.
        /// </summary>
        internal static string ExtendedToleranceRange {
            get {
                return ResourceManager.GetString("ExtendedToleranceRange", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Извлечь объект....
        /// </summary>
        internal static string ExtractObject {
            get {
                return ResourceManager.GetString("ExtractObject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Уместить по строке.
        /// </summary>
        internal static string FitInRow {
            get {
                return ResourceManager.GetString("FitInRow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Basic размер.
        /// </summary>
        internal static string FractionSizeBasic {
            get {
                return ResourceManager.GetString("FractionSizeBasic", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Размер по умолчанию.
        /// </summary>
        internal static string FractionSizeDefault {
            get {
                return ResourceManager.GetString("FractionSizeDefault", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на На один шаг меньше.
        /// </summary>
        internal static string FractionSizeOneStepLess {
            get {
                return ResourceManager.GetString("FractionSizeOneStepLess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Размер дробной части.
        /// </summary>
        internal static string FractionTextSize {
            get {
                return ResourceManager.GetString("FractionTextSize", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Редактировать геометрию....
        /// </summary>
        internal static string Geometry {
            get {
                return ResourceManager.GetString("Geometry", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Вставить большие скобки.
        /// </summary>
        internal static string InsertBigBrackets {
            get {
                return ResourceManager.GetString("InsertBigBrackets", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ╧ü.
        /// </summary>
        internal static string LeftInclination {
            get {
                return ResourceManager.GetString("LeftInclination", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Θê½.
        /// </summary>
        internal static string LeftTaper {
            get {
                return ResourceManager.GetString("LeftTaper", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Поиск обозначений НормаСС....
        /// </summary>
        internal static string NormaCSSearch {
            get {
                return ResourceManager.GetString("NormaCSSearch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Поиск обозначений НормаСС выделенных символов....
        /// </summary>
        internal static string NormaCSSymbolSearchProcess {
            get {
                return ResourceManager.GetString("NormaCSSymbolSearchProcess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Поиск обозначений НормаСС по символам....
        /// </summary>
        internal static string NormaCSSymbolsSearch {
            get {
                return ResourceManager.GetString("NormaCSSymbolsSearch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Поиск обозначений НормаСС по тексту.
        /// </summary>
        internal static string NormaCSTextSeacrch {
            get {
                return ResourceManager.GetString("NormaCSTextSeacrch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Поиск обозначений НормаСС выделенного текста....
        /// </summary>
        internal static string NormaCSTextSearchProcess {
            get {
                return ResourceManager.GetString("NormaCSTextSearchProcess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Поиск обозначений НормаСС по заголовкам....
        /// </summary>
        internal static string NormaCSTitlesSearch {
            get {
                return ResourceManager.GetString("NormaCSTitlesSearch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Поиск обозначений НормаСС выделенного заголовка....
        /// </summary>
        internal static string NormaCSTitlesSearchProcess {
            get {
                return ResourceManager.GetString("NormaCSTitlesSearchProcess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на N°.
        /// </summary>
        internal static string Number {
            get {
                return ResourceManager.GetString("Number", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отметка объекта....
        /// </summary>
        internal static string ObjectSelection {
            get {
                return ResourceManager.GetString("ObjectSelection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на |(.
        /// </summary>
        internal static string OpenBrackets {
            get {
                return ResourceManager.GetString("OpenBrackets", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Абзац.
        /// </summary>
        internal static string Paragraph {
            get {
                return ResourceManager.GetString("Paragraph", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Вставить.
        /// </summary>
        internal static string Paste {
            get {
                return ResourceManager.GetString("Paste", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ╞Æ.
        /// </summary>
        internal static string PlusMinus {
            get {
                return ResourceManager.GetString("PlusMinus", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ╧ü.
        /// </summary>
        internal static string RightInclination {
            get {
                return ResourceManager.GetString("RightInclination", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Θê½.
        /// </summary>
        internal static string RightTaper {
            get {
                return ResourceManager.GetString("RightTaper", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выделить все.
        /// </summary>
        internal static string SelectAll {
            get {
                return ResourceManager.GetString("SelectAll", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Символ.
        /// </summary>
        internal static string Symbol {
            get {
                return ResourceManager.GetString("Symbol", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Таблица символов....
        /// </summary>
        internal static string SymbolsTable {
            get {
                return ResourceManager.GetString("SymbolsTable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Использовать стиль оригинальной геометрии.
        /// </summary>
        internal static string UseOriginalGeomStyle {
            get {
                return ResourceManager.GetString("UseOriginalGeomStyle", resourceCulture);
            }
        }
    }
}
