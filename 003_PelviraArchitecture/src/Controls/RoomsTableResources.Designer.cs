namespace Pelvira.Architecture.Controls {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class RoomsTableResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal RoomsTableResources() {
        }
        
        /// <summary>
        ///   Возврат кэшированного экземпляра ResourceManager, использованного этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Multicad.Architecture.Controls.Rooms_Table_Dialog.RoomsTableResources", typeof(RoomsTableResources).Assembly);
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
        ///   Ищет локализованную строку, похожую на Площадь, м.
        /// </summary>
        internal static string Area_m {
            get {
                return ResourceManager.GetString("Area_m", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Редактирование конфигурации таблицы.
        /// </summary>
        internal static string EditTableConfiguration {
            get {
                return ResourceManager.GetString("EditTableConfiguration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на #Этаж&gt;.
        /// </summary>
        internal static string Floor {
            get {
                return ResourceManager.GetString("Floor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Длина, м.
        /// </summary>
        internal static string Lenght_m {
            get {
                return ResourceManager.GetString("Lenght_m", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не выбран ни один элемент отделки для расчета..
        /// </summary>
        internal static string Message_NoSelectedFinishingItems {
            get {
                return ResourceManager.GetString("Message_NoSelectedFinishingItems", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Имя помещения.
        /// </summary>
        internal static string NamesOfRooms {
            get {
                return ResourceManager.GetString("NamesOfRooms", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Плинтус, м.
        /// </summary>
        internal static string Plinths {
            get {
                return ResourceManager.GetString("Plinths", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Номер помещения.
        /// </summary>
        internal static string RoomNumber {
            get {
                return ResourceManager.GetString("RoomNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Номер и имя помещения.
        /// </summary>
        internal static string RoomNumberAndName {
            get {
                return ResourceManager.GetString("RoomNumberAndName", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Выберите таблицу.
        /// </summary>
        internal static string SelectTable_Prompt {
            get {
                return ResourceManager.GetString("SelectTable_Prompt", resourceCulture);
            }
        }
    }
}
