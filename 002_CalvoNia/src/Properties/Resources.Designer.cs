namespace CalvoNia.Properties {
    /// <summary>
    ///  Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///  Возвращает кэшированный экземпляр ResourceManager, используемый этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("CalvoNia.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///  Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///  обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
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
        ///  Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        internal static global::System.Drawing.Bitmap ascent {
            get {
                object obj = ResourceManager.GetObject("ascent", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///  Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        internal static global::System.Drawing.Bitmap descent {
            get {
                object obj = ResourceManager.GetObject("descent", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string IDS_ADDITIONAL_PARAMETERS {
            get {
                return ResourceManager.GetString("IDS_ADDITIONAL_PARAMETERS", resourceCulture);
            }
        }
        
        internal static string IDS_ALIGNMENT {
            get {
                return ResourceManager.GetString("IDS_ALIGNMENT", resourceCulture);
            }
        }
        
        internal static string IDS_ALL {
            get {
                return ResourceManager.GetString("IDS_ALL", resourceCulture);
            }
        }
        
        internal static string IDS_ANGULAR_VALUE {
            get {
                return ResourceManager.GetString("IDS_ANGULAR_VALUE", resourceCulture);
            }
        }
        
        internal static string IDS_APPLY {
            get {
                return ResourceManager.GetString("IDS_APPLY", resourceCulture);
            }
        }
        
        internal static string IDS_AREA_VALUE {
            get {
                return ResourceManager.GetString("IDS_AREA_VALUE", resourceCulture);
            }
        }
        
        internal static string IDS_AT_CENTER {
            get {
                return ResourceManager.GetString("IDS_AT_CENTER", resourceCulture);
            }
        }
        
        internal static string IDS_AT_LEFT {
            get {
                return ResourceManager.GetString("IDS_AT_LEFT", resourceCulture);
            }
        }
        
        internal static string IDS_AT_RIGHT {
            get {
                return ResourceManager.GetString("IDS_AT_RIGHT", resourceCulture);
            }
        }
        
        internal static string IDS_ATTACHMENT_TO_TRACE {
            get {
                return ResourceManager.GetString("IDS_ATTACHMENT_TO_TRACE", resourceCulture);
            }
        }
        
        internal static string IDS_ATTRIBUTE_LIBRARY_EDITOR {
            get {
                return ResourceManager.GetString("IDS_ATTRIBUTE_LIBRARY_EDITOR", resourceCulture);
            }
        }
        
        internal static string IDS_ATTRIBUTES {
            get {
                return ResourceManager.GetString("IDS_ATTRIBUTES", resourceCulture);
            }
        }
        
        internal static string IDS_AXIS {
            get {
                return ResourceManager.GetString("IDS_AXIS", resourceCulture);
            }
        }
        
        internal static string IDS_BASE_POINT {
            get {
                return ResourceManager.GetString("IDS_BASE_POINT", resourceCulture);
            }
        }
        
        internal static string IDS_BOOLEAN {
            get {
                return ResourceManager.GetString("IDS_BOOLEAN", resourceCulture);
            }
        }
        
        internal static string IDS_BOTTOM {
            get {
                return ResourceManager.GetString("IDS_BOTTOM", resourceCulture);
            }
        }
        
        internal static string IDS_BYLAYER {
            get {
                return ResourceManager.GetString("IDS_BYLAYER", resourceCulture);
            }
        }
        
        internal static string IDS_CATEGORY {
            get {
                return ResourceManager.GetString("IDS_CATEGORY", resourceCulture);
            }
        }
        
        internal static string IDS_CENTER {
            get {
                return ResourceManager.GetString("IDS_CENTER", resourceCulture);
            }
        }
        
        internal static string IDS_CHECK_ALL {
            get {
                return ResourceManager.GetString("IDS_CHECK_ALL", resourceCulture);
            }
        }
        
        internal static string IDS_CHECKBOX {
            get {
                return ResourceManager.GetString("IDS_CHECKBOX", resourceCulture);
            }
        }
        
        internal static string IDS_CHECKBOXES {
            get {
                return ResourceManager.GetString("IDS_CHECKBOXES", resourceCulture);
            }
        }
        
        internal static string IDS_CLEAR_FILTER {
            get {
                return ResourceManager.GetString("IDS_CLEAR_FILTER", resourceCulture);
            }
        }
        
        internal static string IDS_CMD_DIALOG {
            get {
                return ResourceManager.GetString("IDS_CMD_DIALOG", resourceCulture);
            }
        }
        
        internal static string IDS_COLOR {
            get {
                return ResourceManager.GetString("IDS_COLOR", resourceCulture);
            }
        }
        
        internal static string IDS_COMBOBOX {
            get {
                return ResourceManager.GetString("IDS_COMBOBOX", resourceCulture);
            }
        }
        
        internal static string IDS_COMBOBOXES {
            get {
                return ResourceManager.GetString("IDS_COMBOBOXES", resourceCulture);
            }
        }
        
        internal static string IDS_COMMON_ATTRIBUTES {
            get {
                return ResourceManager.GetString("IDS_COMMON_ATTRIBUTES", resourceCulture);
            }
        }
        
        internal static string IDS_CONNECT_TYPE {
            get {
                return ResourceManager.GetString("IDS_CONNECT_TYPE", resourceCulture);
            }
        }
        
        internal static string IDS_CONNECT_TYPES {
            get {
                return ResourceManager.GetString("IDS_CONNECT_TYPES", resourceCulture);
            }
        }
        
        internal static string IDS_CONNECT_TYPES_OF_OBJECTS_ARE_DIFFERENT {
            get {
                return ResourceManager.GetString("IDS_CONNECT_TYPES_OF_OBJECTS_ARE_DIFFERENT", resourceCulture);
            }
        }
        
        internal static string IDS_CONNECTIONS {
            get {
                return ResourceManager.GetString("IDS_CONNECTIONS", resourceCulture);
            }
        }
        
        internal static string IDS_CONNECTOR {
            get {
                return ResourceManager.GetString("IDS_CONNECTOR", resourceCulture);
            }
        }
        
        internal static string IDS_CONNECTOR_BASE_POINT {
            get {
                return ResourceManager.GetString("IDS_CONNECTOR_BASE_POINT", resourceCulture);
            }
        }
        
        internal static string IDS_CONNECTOR_DIRECTION {
            get {
                return ResourceManager.GetString("IDS_CONNECTOR_DIRECTION", resourceCulture);
            }
        }
        
        internal static string IDS_CONNECTOR_TYPE {
            get {
                return ResourceManager.GetString("IDS_CONNECTOR_TYPE", resourceCulture);
            }
        }
        
        internal static string IDS_CONNECTORS {
            get {
                return ResourceManager.GetString("IDS_CONNECTORS", resourceCulture);
            }
        }
        
        internal static string IDS_CONTROL_TYPE {
            get {
                return ResourceManager.GetString("IDS_CONTROL_TYPE", resourceCulture);
            }
        }
        
        internal static string IDS_CREATE_NEW_NETWORK {
            get {
                return ResourceManager.GetString("IDS_CREATE_NEW_NETWORK", resourceCulture);
            }
        }
        
        internal static string IDS_CTRL_TYPES {
            get {
                return ResourceManager.GetString("IDS_CTRL_TYPES", resourceCulture);
            }
        }
        
        internal static string IDS_DATA_TYPE {
            get {
                return ResourceManager.GetString("IDS_DATA_TYPE", resourceCulture);
            }
        }
        
        internal static string IDS_DATA_TYPES {
            get {
                return ResourceManager.GetString("IDS_DATA_TYPES", resourceCulture);
            }
        }
        
        internal static string IDS_DATE {
            get {
                return ResourceManager.GetString("IDS_DATE", resourceCulture);
            }
        }
        
        internal static string IDS_DEFAULT {
            get {
                return ResourceManager.GetString("IDS_DEFAULT", resourceCulture);
            }
        }
        
        internal static string IDS_DIALOG {
            get {
                return ResourceManager.GetString("IDS_DIALOG", resourceCulture);
            }
        }
        
        internal static string IDS_DIGIT_ATTRIBUTES {
            get {
                return ResourceManager.GetString("IDS_DIGIT_ATTRIBUTES", resourceCulture);
            }
        }
        
        internal static string IDS_DIRECTION_VECTOR {
            get {
                return ResourceManager.GetString("IDS_DIRECTION_VECTOR", resourceCulture);
            }
        }
        
        internal static string IDS_DIRECTIONAL_TRACE {
            get {
                return ResourceManager.GetString("IDS_DIRECTIONAL_TRACE", resourceCulture);
            }
        }
        
        internal static string IDS_DISPLAY_NAME {
            get {
                return ResourceManager.GetString("IDS_DISPLAY_NAME", resourceCulture);
            }
        }
        
        internal static string IDS_DROPDOWN_LIST {
            get {
                return ResourceManager.GetString("IDS_DROPDOWN_LIST", resourceCulture);
            }
        }
        
        internal static string IDS_DYNAMIC_PROPERTIES {
            get {
                return ResourceManager.GetString("IDS_DYNAMIC_PROPERTIES", resourceCulture);
            }
        }
        
        internal static string IDS_EDGE {
            get {
                return ResourceManager.GetString("IDS_EDGE", resourceCulture);
            }
        }
        
        internal static string IDS_EDIT_CHECKED_OBJECTD {
            get {
                return ResourceManager.GetString("IDS_EDIT_CHECKED_OBJECTD", resourceCulture);
            }
        }
        
        internal static string IDS_EDITABLE_LIST {
            get {
                return ResourceManager.GetString("IDS_EDITABLE_LIST", resourceCulture);
            }
        }
        
        internal static string IDS_EDITBOX {
            get {
                return ResourceManager.GetString("IDS_EDITBOX", resourceCulture);
            }
        }
        
        internal static string IDS_EDITBOXES {
            get {
                return ResourceManager.GetString("IDS_EDITBOXES", resourceCulture);
            }
        }
        
        internal static string IDS_EQUIPMENT {
            get {
                return ResourceManager.GetString("IDS_EQUIPMENT", resourceCulture);
            }
        }
        
        internal static string IDS_ERASE_ATTRIBUTE {
            get {
                return ResourceManager.GetString("IDS_ERASE_ATTRIBUTE", resourceCulture);
            }
        }
        
        internal static string IDS_EXISTED_LINKS {
            get {
                return ResourceManager.GetString("IDS_EXISTED_LINKS", resourceCulture);
            }
        }
        
        internal static string IDS_EXTEND_TRACE {
            get {
                return ResourceManager.GetString("IDS_EXTEND_TRACE", resourceCulture);
            }
        }
        
        internal static string IDS_FIGURE {
            get {
                return ResourceManager.GetString("IDS_FIGURE", resourceCulture);
            }
        }
        
        internal static string IDS_FIXED_LIST {
            get {
                return ResourceManager.GetString("IDS_FIXED_LIST", resourceCulture);
            }
        }
        
        internal static string IDS_FROM {
            get {
                return ResourceManager.GetString("IDS_FROM", resourceCulture);
            }
        }
        
        internal static string IDS_IGNORE_CASE {
            get {
                return ResourceManager.GetString("IDS_IGNORE_CASE", resourceCulture);
            }
        }
        
        internal static string IDS_INGENEER_NETWORKS_ATTRIBUTES {
            get {
                return ResourceManager.GetString("IDS_INGENEER_NETWORKS_ATTRIBUTES", resourceCulture);
            }
        }
        
        internal static string IDS_INPUT_TEXT {
            get {
                return ResourceManager.GetString("IDS_INPUT_TEXT", resourceCulture);
            }
        }
        
        internal static string IDS_INSERT_POINT {
            get {
                return ResourceManager.GetString("IDS_INSERT_POINT", resourceCulture);
            }
        }
        
        internal static string IDS_INTEGER_NUMBER {
            get {
                return ResourceManager.GetString("IDS_INTEGER_NUMBER", resourceCulture);
            }
        }
        
        internal static string IDS_LAYER {
            get {
                return ResourceManager.GetString("IDS_LAYER", resourceCulture);
            }
        }
        
        internal static string IDS_LEFT {
            get {
                return ResourceManager.GetString("IDS_LEFT", resourceCulture);
            }
        }
        
        internal static string IDS_LENGTH {
            get {
                return ResourceManager.GetString("IDS_LENGTH", resourceCulture);
            }
        }
        
        internal static string IDS_LINEAR_VALUE {
            get {
                return ResourceManager.GetString("IDS_LINEAR_VALUE", resourceCulture);
            }
        }
        
        internal static string IDS_LINETYPE {
            get {
                return ResourceManager.GetString("IDS_LINETYPE", resourceCulture);
            }
        }
        
        internal static string IDS_LINETYPE_PARAMETERS {
            get {
                return ResourceManager.GetString("IDS_LINETYPE_PARAMETERS", resourceCulture);
            }
        }
        
        internal static string IDS_LINEWEIGHT {
            get {
                return ResourceManager.GetString("IDS_LINEWEIGHT", resourceCulture);
            }
        }
        
        internal static string IDS_LIST_ATTRIBUTES {
            get {
                return ResourceManager.GetString("IDS_LIST_ATTRIBUTES", resourceCulture);
            }
        }
        
        internal static string IDS_LISTITEMS {
            get {
                return ResourceManager.GetString("IDS_LISTITEMS", resourceCulture);
            }
        }
        
        internal static string IDS_LISTITEMS_COLLECTION {
            get {
                return ResourceManager.GetString("IDS_LISTITEMS_COLLECTION", resourceCulture);
            }
        }
        
        internal static string IDS_MAIN_PARAMETERS {
            get {
                return ResourceManager.GetString("IDS_MAIN_PARAMETERS", resourceCulture);
            }
        }
        
        internal static string IDS_MAKE_TRACING {
            get {
                return ResourceManager.GetString("IDS_MAKE_TRACING", resourceCulture);
            }
        }
        
        internal static string IDS_MAKE_TRACING_AT_WHOLE_NETWORK {
            get {
                return ResourceManager.GetString("IDS_MAKE_TRACING_AT_WHOLE_NETWORK", resourceCulture);
            }
        }
        
        internal static string IDS_MAX_LIST_COUNT {
            get {
                return ResourceManager.GetString("IDS_MAX_LIST_COUNT", resourceCulture);
            }
        }
        
        internal static string IDS_MAX_VALUE {
            get {
                return ResourceManager.GetString("IDS_MAX_VALUE", resourceCulture);
            }
        }
        
        internal static string IDS_MEASURE_CATEGORY {
            get {
                return ResourceManager.GetString("IDS_MEASURE_CATEGORY", resourceCulture);
            }
        }
        
        internal static string IDS_MEASURE_UNITS {
            get {
                return ResourceManager.GetString("IDS_MEASURE_UNITS", resourceCulture);
            }
        }
        
        internal static string IDS_MIN_VALUE {
            get {
                return ResourceManager.GetString("IDS_MIN_VALUE", resourceCulture);
            }
        }
        
        internal static string IDS_NAME {
            get {
                return ResourceManager.GetString("IDS_NAME", resourceCulture);
            }
        }
        
        internal static string IDS_NETWORK {
            get {
                return ResourceManager.GetString("IDS_NETWORK", resourceCulture);
            }
        }
        
        internal static string IDS_NETWORK_PARAMETERS {
            get {
                return ResourceManager.GetString("IDS_NETWORK_PARAMETERS", resourceCulture);
            }
        }
        
        internal static string IDS_NO {
            get {
                return ResourceManager.GetString("IDS_NO", resourceCulture);
            }
        }
        
        internal static string IDS_NO_TEMPLATE {
            get {
                return ResourceManager.GetString("IDS_NO_TEMPLATE", resourceCulture);
            }
        }
        
        internal static string IDS_NOT_SELECTED_OBJECTS_FROM_ACTIVE_NETWORK {
            get {
                return ResourceManager.GetString("IDS_NOT_SELECTED_OBJECTS_FROM_ACTIVE_NETWORK", resourceCulture);
            }
        }
        
        internal static string IDS_NUMBER {
            get {
                return ResourceManager.GetString("IDS_NUMBER", resourceCulture);
            }
        }
        
        internal static string IDS_OBJECT_EDITION {
            get {
                return ResourceManager.GetString("IDS_OBJECT_EDITION", resourceCulture);
            }
        }
        
        internal static string IDS_OBJECT_PARAMETERS {
            get {
                return ResourceManager.GetString("IDS_OBJECT_PARAMETERS", resourceCulture);
            }
        }
        
        internal static string IDS_OBJECTS_EDITION {
            get {
                return ResourceManager.GetString("IDS_OBJECTS_EDITION", resourceCulture);
            }
        }
        
        internal static string IDS_OFFSET_STEP {
            get {
                return ResourceManager.GetString("IDS_OFFSET_STEP", resourceCulture);
            }
        }
        
        internal static string IDS_ORTOGONAL_VECTOR {
            get {
                return ResourceManager.GetString("IDS_ORTOGONAL_VECTOR", resourceCulture);
            }
        }
        
        internal static string IDS_OVERWRITE_EXISTING_ELEMENT {
            get {
                return ResourceManager.GetString("IDS_OVERWRITE_EXISTING_ELEMENT", resourceCulture);
            }
        }
        
        internal static string IDS_PARAMETERS {
            get {
                return ResourceManager.GetString("IDS_PARAMETERS", resourceCulture);
            }
        }
        
        internal static string IDS_PROPERTIES {
            get {
                return ResourceManager.GetString("IDS_PROPERTIES", resourceCulture);
            }
        }
        
        internal static string IDS_REAL_ATTRIBUTES {
            get {
                return ResourceManager.GetString("IDS_REAL_ATTRIBUTES", resourceCulture);
            }
        }
        
        internal static string IDS_REAL_NUMBER {
            get {
                return ResourceManager.GetString("IDS_REAL_NUMBER", resourceCulture);
            }
        }
        
        internal static string IDS_REFRESH {
            get {
                return ResourceManager.GetString("IDS_REFRESH", resourceCulture);
            }
        }
        
        internal static string IDS_RIGHT {
            get {
                return ResourceManager.GetString("IDS_RIGHT", resourceCulture);
            }
        }
        
        internal static string IDS_SCHEMATIC_LINKS {
            get {
                return ResourceManager.GetString("IDS_SCHEMATIC_LINKS", resourceCulture);
            }
        }
        
        internal static string IDS_SELECT_BASE_POINT {
            get {
                return ResourceManager.GetString("IDS_SELECT_BASE_POINT", resourceCulture);
            }
        }
        
        internal static string IDS_SELECT_CONNECTOR {
            get {
                return ResourceManager.GetString("IDS_SELECT_CONNECTOR", resourceCulture);
            }
        }
        
        internal static string IDS_SELECT_CONNECTORS_ON_DRAWING {
            get {
                return ResourceManager.GetString("IDS_SELECT_CONNECTORS_ON_DRAWING", resourceCulture);
            }
        }
        
        internal static string IDS_SELECT_DIRECTION {
            get {
                return ResourceManager.GetString("IDS_SELECT_DIRECTION", resourceCulture);
            }
        }
        
        internal static string IDS_SELECT_ENGINEERING_NETWORK_OBJECT {
            get {
                return ResourceManager.GetString("IDS_SELECT_ENGINEERING_NETWORK_OBJECT", resourceCulture);
            }
        }
        
        internal static string IDS_SELECT_EQIPMENT_AND_DIRECTIONAL_TRACES {
            get {
                return ResourceManager.GetString("IDS_SELECT_EQIPMENT_AND_DIRECTIONAL_TRACES", resourceCulture);
            }
        }
        
        internal static string IDS_SELECT_GRAPHICS_FOR_OBJECT {
            get {
                return ResourceManager.GetString("IDS_SELECT_GRAPHICS_FOR_OBJECT", resourceCulture);
            }
        }
        
        internal static string IDS_SELECT_NEXT_POINT {
            get {
                return ResourceManager.GetString("IDS_SELECT_NEXT_POINT", resourceCulture);
            }
        }
        
        internal static string IDS_SELECT_REFERENCE_POINT {
            get {
                return ResourceManager.GetString("IDS_SELECT_REFERENCE_POINT", resourceCulture);
            }
        }
        
        internal static string IDS_SELECT_TRACE_TO_EXTEND {
            get {
                return ResourceManager.GetString("IDS_SELECT_TRACE_TO_EXTEND", resourceCulture);
            }
        }
        
        internal static string IDS_SHORT_SYSTEM_NAME {
            get {
                return ResourceManager.GetString("IDS_SHORT_SYSTEM_NAME", resourceCulture);
            }
        }
        
        internal static string IDS_SHORT_USER_NAME {
            get {
                return ResourceManager.GetString("IDS_SHORT_USER_NAME", resourceCulture);
            }
        }
        
        internal static string IDS_SPECIFY_INSERT_POINT {
            get {
                return ResourceManager.GetString("IDS_SPECIFY_INSERT_POINT", resourceCulture);
            }
        }
        
        internal static string IDS_STRING {
            get {
                return ResourceManager.GetString("IDS_STRING", resourceCulture);
            }
        }
        
        internal static string IDS_SYSTEM_DROPDOWN_LIST {
            get {
                return ResourceManager.GetString("IDS_SYSTEM_DROPDOWN_LIST", resourceCulture);
            }
        }
        
        internal static string IDS_SYSTEM_NAME {
            get {
                return ResourceManager.GetString("IDS_SYSTEM_NAME", resourceCulture);
            }
        }
        
        internal static string IDS_SYSTEM_PROPERTIES {
            get {
                return ResourceManager.GetString("IDS_SYSTEM_PROPERTIES", resourceCulture);
            }
        }
        
        internal static string IDS_SYSTEM_RECORDS {
            get {
                return ResourceManager.GetString("IDS_SYSTEM_RECORDS", resourceCulture);
            }
        }
        
        internal static string IDS_TABLE {
            get {
                return ResourceManager.GetString("IDS_TABLE", resourceCulture);
            }
        }
        
        internal static string IDS_TABLE_EDITOR {
            get {
                return ResourceManager.GetString("IDS_TABLE_EDITOR", resourceCulture);
            }
        }
        
        internal static string IDS_TABLEITEMS {
            get {
                return ResourceManager.GetString("IDS_TABLEITEMS", resourceCulture);
            }
        }
        
        internal static string IDS_TAKE_VALUE_FROM {
            get {
                return ResourceManager.GetString("IDS_TAKE_VALUE_FROM", resourceCulture);
            }
        }
        
        internal static string IDS_TEMPLATE {
            get {
                return ResourceManager.GetString("IDS_TEMPLATE", resourceCulture);
            }
        }
        
        internal static string IDS_TEMPLATE_CREATION {
            get {
                return ResourceManager.GetString("IDS_TEMPLATE_CREATION", resourceCulture);
            }
        }
        
        internal static string IDS_TEMPLATE_LOADED_SUCCESSFULLY {
            get {
                return ResourceManager.GetString("IDS_TEMPLATE_LOADED_SUCCESSFULLY", resourceCulture);
            }
        }
        
        internal static string IDS_TEMPLATE_LOADIND_FAILED {
            get {
                return ResourceManager.GetString("IDS_TEMPLATE_LOADIND_FAILED", resourceCulture);
            }
        }
        
        internal static string IDS_TEMPLATE_SAVED_SUCCESSFULLY {
            get {
                return ResourceManager.GetString("IDS_TEMPLATE_SAVED_SUCCESSFULLY", resourceCulture);
            }
        }
        
        internal static string IDS_TEMPLATE_SAVING_FAILED {
            get {
                return ResourceManager.GetString("IDS_TEMPLATE_SAVING_FAILED", resourceCulture);
            }
        }
        
        internal static string IDS_TEMPLATED_GRAPHICS_AND_PROPERTIES_CANCELED {
            get {
                return ResourceManager.GetString("IDS_TEMPLATED_GRAPHICS_AND_PROPERTIES_CANCELED", resourceCulture);
            }
        }
        
        internal static string IDS_TEMPLATES_EDITION {
            get {
                return ResourceManager.GetString("IDS_TEMPLATES_EDITION", resourceCulture);
            }
        }
        
        internal static string IDS_TOLERANCE {
            get {
                return ResourceManager.GetString("IDS_TOLERANCE", resourceCulture);
            }
        }
        
        internal static string IDS_TOP {
            get {
                return ResourceManager.GetString("IDS_TOP", resourceCulture);
            }
        }
        
        internal static string IDS_TRACE {
            get {
                return ResourceManager.GetString("IDS_TRACE", resourceCulture);
            }
        }
        
        internal static string IDS_TRACE_OFFSET_PROMPT {
            get {
                return ResourceManager.GetString("IDS_TRACE_OFFSET_PROMPT", resourceCulture);
            }
        }
        
        internal static string IDS_TRACE_TEMPLATE {
            get {
                return ResourceManager.GetString("IDS_TRACE_TEMPLATE", resourceCulture);
            }
        }
        
        internal static string IDS_TRACE_TEMPLATES_OF_OBJECTS_ARE_DIFFERENT {
            get {
                return ResourceManager.GetString("IDS_TRACE_TEMPLATES_OF_OBJECTS_ARE_DIFFERENT", resourceCulture);
            }
        }
        
        internal static string IDS_TRACES {
            get {
                return ResourceManager.GetString("IDS_TRACES", resourceCulture);
            }
        }
        
        internal static string IDS_TYPE_ELECTICAL_CONNECTOR {
            get {
                return ResourceManager.GetString("IDS_TYPE_ELECTICAL_CONNECTOR", resourceCulture);
            }
        }
        
        internal static string IDS_TYPE_HYDRAULIC_CONNECTOR {
            get {
                return ResourceManager.GetString("IDS_TYPE_HYDRAULIC_CONNECTOR", resourceCulture);
            }
        }
        
        internal static string IDS_TYPE_UNKNOWN_CONNECTOR {
            get {
                return ResourceManager.GetString("IDS_TYPE_UNKNOWN_CONNECTOR", resourceCulture);
            }
        }
        
        internal static string IDS_UNABLE_TO_EXTEND_FIXED_TRACE {
            get {
                return ResourceManager.GetString("IDS_UNABLE_TO_EXTEND_FIXED_TRACE", resourceCulture);
            }
        }
        
        internal static string IDS_UNCHECK_ALL {
            get {
                return ResourceManager.GetString("IDS_UNCHECK_ALL", resourceCulture);
            }
        }
        
        internal static string IDS_UNDEFINED_TYPE {
            get {
                return ResourceManager.GetString("IDS_UNDEFINED_TYPE", resourceCulture);
            }
        }
        
        internal static string IDS_UNITSLESS_VALUE {
            get {
                return ResourceManager.GetString("IDS_UNITSLESS_VALUE", resourceCulture);
            }
        }
        
        internal static string IDS_USER_PROPERTIES {
            get {
                return ResourceManager.GetString("IDS_USER_PROPERTIES", resourceCulture);
            }
        }
        
        internal static string IDS_VALUE {
            get {
                return ResourceManager.GetString("IDS_VALUE", resourceCulture);
            }
        }
        
        internal static string IDS_VOLUME_VALUE {
            get {
                return ResourceManager.GetString("IDS_VOLUME_VALUE", resourceCulture);
            }
        }
        
        internal static string IDS_YES {
            get {
                return ResourceManager.GetString("IDS_YES", resourceCulture);
            }
        }
    }
}
