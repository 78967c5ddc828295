namespace Pelvira.Architecture.Controls {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс был автоматически создан классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class OpeningsSpecificationResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal OpeningsSpecificationResources() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Multicad.Architecture.Controls.Openings_Specification.OpeningsSpecifi" +
                            "cationResources", typeof(OpeningsSpecificationResources).Assembly);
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
        ///   Ищет локализованную строку, похожую на По этажам.
        /// </summary>
        internal static string CountByFloors {
            get {
                return ResourceManager.GetString("CountByFloors", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на По фасадам.
        /// </summary>
        internal static string CountByFronts {
            get {
                return ResourceManager.GetString("CountByFronts", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на к проемам.
        /// </summary>
        internal static string EditTableConfiguration {
            get {
                return ResourceManager.GetString("EditTableConfiguration", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Перечень заполнений проемов.
        /// </summary>
        internal static string ListOpeningsName {
            get {
                return ResourceManager.GetString("ListOpeningsName", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Перечень дверей.
        /// </summary>
        internal static string ListOpeningsNameDoors {
            get {
                return ResourceManager.GetString("ListOpeningsNameDoors", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Перечень окон.
        /// </summary>
        internal static string ListOpeningsNameWindows {
            get {
                return ResourceManager.GetString("ListOpeningsNameWindows", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Объекты не найдены.
        /// </summary>
        internal static string Message_ObjectsNotFound {
            get {
                return ResourceManager.GetString("Message_ObjectsNotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Не обнаружен шаблон для формирования перечня заполнений проемов..
        /// </summary>
        internal static string Message_TableTempateNotFound_Format {
            get {
                return ResourceManager.GetString("Message_TableTempateNotFound_Format", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на В названии группы &apos;{0}&apos; обнаружены обе отметки, верхняя и нижняя. Количество будет посчитано для всех промежуточных этажей..
        /// </summary>
        internal static string Message_WrongMultifloor_Format {
            get {
                return ResourceManager.GetString("Message_WrongMultifloor_Format", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на [н/у].
        /// </summary>
        internal static string NotDefined {
            get {
                return ResourceManager.GetString("NotDefined", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Выберите проемы, создайте перечень:.
        /// </summary>
        internal static string SelectOpening_Prompt {
            get {
                return ResourceManager.GetString("SelectOpening_Prompt", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Выберите таблицу перечня проемов:.
        /// </summary>
        internal static string SelectTable_Prompt {
            get {
                return ResourceManager.GetString("SelectTable_Prompt", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Перечень проемов.
        /// </summary>
        internal static string SpecifyOpeningsToolButton_ToolTip {
            get {
                return ResourceManager.GetString("SpecifyOpeningsToolButton_ToolTip", resourceCulture);
            }
        }
    }
}
