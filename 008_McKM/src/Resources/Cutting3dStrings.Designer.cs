namespace McKM.Resources {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс создан с помощью такого средства, как StronglyTypedResourceBuilder
    // класс с помощью таких средств, как ResGen или Visual Studio.
    // Для добавления или удаления члена измените файл .ResX, а затем перезапустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Cutting3dStrings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Cutting3dStrings() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, используемый этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("McKM.Resources.Cutting3dStrings", typeof(Cutting3dStrings).Assembly);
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
        ///   Ищет локализованную строку, похожую на Part.
        /// </summary>
        public static string Cut_ByPart {
            get {
                return ResourceManager.GetString("Cut_ByPart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Plane.
        /// </summary>
        public static string Cut_ByPlane {
            get {
                return ResourceManager.GetString("Cut_ByPlane", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Sketch.
        /// </summary>
        public static string Cut_BySketch {
            get {
                return ResourceManager.GetString("Cut_BySketch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Angle.
        /// </summary>
        public static string Cut_Cmd_Angle {
            get {
                return ResourceManager.GetString("Cut_Cmd_Angle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Between2PointsMinus.
        /// </summary>
        public static string Cut_Cmd_Between2PointsMinus {
            get {
                return ResourceManager.GetString("Cut_Cmd_Between2PointsMinus", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Between2PointsPlus.
        /// </summary>
        public static string Cut_Cmd_Between2PointsPlus {
            get {
                return ResourceManager.GetString("Cut_Cmd_Between2PointsPlus", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Between2Vectors.
        /// </summary>
        public static string Cut_Cmd_Between2Vectors {
            get {
                return ResourceManager.GetString("Cut_Cmd_Between2Vectors", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ByValue.
        /// </summary>
        public static string Cut_Cmd_ByValue {
            get {
                return ResourceManager.GetString("Cut_Cmd_ByValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Finish.
        /// </summary>
        public static string Cut_Cmd_Finish {
            get {
                return ResourceManager.GetString("Cut_Cmd_Finish", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на FirstDepth.
        /// </summary>
        public static string Cut_Cmd_FirstDepth {
            get {
                return ResourceManager.GetString("Cut_Cmd_FirstDepth", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Offset.
        /// </summary>
        public static string Cut_Cmd_Offset {
            get {
                return ResourceManager.GetString("Cut_Cmd_Offset", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Plane.
        /// </summary>
        public static string Cut_Cmd_Plane {
            get {
                return ResourceManager.GetString("Cut_Cmd_Plane", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Rotation.
        /// </summary>
        public static string Cut_Cmd_Rotation {
            get {
                return ResourceManager.GetString("Cut_Cmd_Rotation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на SecondDepth.
        /// </summary>
        public static string Cut_Cmd_SecondDepth {
            get {
                return ResourceManager.GetString("Cut_Cmd_SecondDepth", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Срезать под углом.
        /// </summary>
        public static string Cut_CutAngle_PropertyName {
            get {
                return ResourceManager.GetString("Cut_CutAngle_PropertyName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отрезать часть с конца.
        /// </summary>
        public static string Cut_CutFromEnd_PropertyName {
            get {
                return ResourceManager.GetString("Cut_CutFromEnd_PropertyName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Cutting.
        /// </summary>
        public static string Cut_Cutting {
            get {
                return ResourceManager.GetString("Cut_Cutting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Глубина обреза.
        /// </summary>
        public static string Cut_Depth_PropertyName {
            get {
                return ResourceManager.GetString("Cut_Depth_PropertyName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Первая глубина обреза.
        /// </summary>
        public static string Cut_FirstDepth_PropertyName {
            get {
                return ResourceManager.GetString("Cut_FirstDepth_PropertyName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на From end.
        /// </summary>
        public static string Cut_FromEnd_Cmd {
            get {
                return ResourceManager.GetString("Cut_FromEnd_Cmd", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на From object.
        /// </summary>
        public static string Cut_FromObject_Cmd {
            get {
                return ResourceManager.GetString("Cut_FromObject_Cmd", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на From plane.
        /// </summary>
        public static string Cut_FromPlane_Cmd {
            get {
                return ResourceManager.GetString("Cut_FromPlane_Cmd", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Cutting by part.
        /// </summary>
        public static string Cut_Name_CuttingByPart {
            get {
                return ResourceManager.GetString("Cut_Name_CuttingByPart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Cutting by plane.
        /// </summary>
        public static string Cut_Name_CuttingByPlane {
            get {
                return ResourceManager.GetString("Cut_Name_CuttingByPlane", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Cutting by sketch.
        /// </summary>
        public static string Cut_Name_CuttingBySketch {
            get {
                return ResourceManager.GetString("Cut_Name_CuttingBySketch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Смещение от плоскости.
        /// </summary>
        public static string Cut_Offset_PropertyName {
            get {
                return ResourceManager.GetString("Cut_Offset_PropertyName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Rotation.
        /// </summary>
        public static string Cut_RotationAngle_Cmd {
            get {
                return ResourceManager.GetString("Cut_RotationAngle_Cmd", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Угол поворота.
        /// </summary>
        public static string Cut_RotationAngle_PropertyName {
            get {
                return ResourceManager.GetString("Cut_RotationAngle_PropertyName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Вторая глубина обреза.
        /// </summary>
        public static string Cut_SecondDepth_PropertyName {
            get {
                return ResourceManager.GetString("Cut_SecondDepth_PropertyName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выделите объект резки.
        /// </summary>
        public static string Cut_SelectCuttingObject_Prompt {
            get {
                return ResourceManager.GetString("Cut_SelectCuttingObject_Prompt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выделите обрезаемую часть.
        /// </summary>
        public static string Cut_SelectObject_Prompt {
            get {
                return ResourceManager.GetString("Cut_SelectObject_Prompt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выделите объект от которого производить обрез..
        /// </summary>
        public static string Cut_SelectObjectEnd_Prompt {
            get {
                return ResourceManager.GetString("Cut_SelectObjectEnd_Prompt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выделите объект резки или параметры расширения ..
        /// </summary>
        public static string Cut_SelectObjectToCutOrExt_Prompt {
            get {
                return ResourceManager.GetString("Cut_SelectObjectToCutOrExt_Prompt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Показывать ручки элементов.
        /// </summary>
        public static string Cut_ShowGrips_PropertyName {
            get {
                return ResourceManager.GetString("Cut_ShowGrips_PropertyName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выберите объект резки.
        /// </summary>
        public static string Cut_SpecifyCSObject_Prompt {
            get {
                return ResourceManager.GetString("Cut_SpecifyCSObject_Prompt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Укажите глубину обреза..
        /// </summary>
        public static string Cut_SpecifyDepthOfCut_Prompt {
            get {
                return ResourceManager.GetString("Cut_SpecifyDepthOfCut_Prompt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Укажите первую глубину обреза..
        /// </summary>
        public static string Cut_SpecifyFirstDepth_Prompt {
            get {
                return ResourceManager.GetString("Cut_SpecifyFirstDepth_Prompt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Укажите смещение от детали или параметры (&lt;0).
        /// </summary>
        public static string Cut_SpecifyOffsetFromPart_Prompt {
            get {
                return ResourceManager.GetString("Cut_SpecifyOffsetFromPart_Prompt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Укажите смещение от плоскости или параметры (&lt;0).
        /// </summary>
        public static string Cut_SpecifyOffsetFromPlane_Prompt {
            get {
                return ResourceManager.GetString("Cut_SpecifyOffsetFromPlane_Prompt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Укажите смещение от эскиза или параметры (&lt;0).
        /// </summary>
        public static string Cut_SpecifyOffsetFromSketch_Prompt {
            get {
                return ResourceManager.GetString("Cut_SpecifyOffsetFromSketch_Prompt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Укажите плоскую грань или параметры .
        /// </summary>
        public static string Cut_SpecifyPlanarFace_Prompt {
            get {
                return ResourceManager.GetString("Cut_SpecifyPlanarFace_Prompt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Укажите плоскую грань, уклон или параметры.
        /// </summary>
        public static string Cut_SpecifyPlanarFaceOrDirection_Prompt {
            get {
                return ResourceManager.GetString("Cut_SpecifyPlanarFaceOrDirection_Prompt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Укажите угол поворота или параметры .
        /// </summary>
        public static string Cut_SpecifyRotationAngle_Prompt {
            get {
                return ResourceManager.GetString("Cut_SpecifyRotationAngle_Prompt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Укажите вторую глубину обреза.
        /// </summary>
        public static string Cut_SpecifySecondDepth_Prompt {
            get {
                return ResourceManager.GetString("Cut_SpecifySecondDepth_Prompt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Укажите угол резки или параметры (90°).
        /// </summary>
        public static string Cut_SpecifyTiltAngle_Prompt {
            get {
                return ResourceManager.GetString("Cut_SpecifyTiltAngle_Prompt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на This object.
        /// </summary>
        public static string Cut_ThisObject_Cmd {
            get {
                return ResourceManager.GetString("Cut_ThisObject_Cmd", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Указать точку на окне или нажать ENTER.
        /// </summary>
        public static string Cut_WaitForMouseClickOrEnter_Prompt {
            get {
                return ResourceManager.GetString("Cut_WaitForMouseClickOrEnter_Prompt", resourceCulture);
            }
        }
    }
}
