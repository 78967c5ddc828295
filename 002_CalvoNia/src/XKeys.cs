/*
 * String constants for the attribute library: names for library sections, items and properties,
 * control kinds, data-type words, value words such as true, false, ByLayer and RGB, help topic
 * identifiers and a file name. Each is a compile-time constant, and ordinal comparison against
 * them is exact, so case matters. Several values differ from their member names, so any text that
 * is stored or parsed follows the value.
 */
namespace CalvoNia
{
    public static class XKeys
    {
        public const string Library = "Library";
        /// <summary>
        /// Case varies between keys (Library, root, version); XKeys.Name is "name" while
        /// NetKeys.Name is "Name", so the two classes do not match each other under case-sensitive
        /// comparison.
        /// </summary>
        public const string Root = "root";
        public const string Version = "version";
        public const string CtrlTypes = "CtrlTypes";
        public const string DataTypes = "DataTypes";
        /// <summary>
        /// Values differ from member names here: SysProps holds "SystemProperties" and AttrCommon
        /// holds "CommonAttributes", with the words reversed.
        /// </summary>
        public const string SysProps = "SystemProperties";
        public const string UserProps = "UserProperties";
        public const string ListItems = "ListItems";
        public const string Item = "item";
        public const string Type = "type";
        public const string Prop = "prop";
        public const string Group = "group";
        public const string Table = "table";
        public const string Column = "column";
        public const string Attr = "attr";
        public const string Attributes = "Attributes";
        public const string AttrCommon = "CommonAttributes";
        public const string AttrList = "ListAttributes";
        public const string AttrDigit = "DigitAttributes";
        public const string AttrReal = "RealAttributes";
        public const string Templates = "Templates";
        public const string Template = "Template";
        public const string Markers = "Markers";
        public const string Marker = "Marker";
        /// <summary>
        /// UID ("uid") and UniqueId ("UniqueId") are separate keys with different text.
        /// </summary>
        public const string UID = "uid";
        public const string Folder = "Folder";
        public const string SysRecords = "SysRecords";
        public const string Record = "record";
        public const string ConnectType = "ConnectType";
        public const string SyncIndex = "syncIndex";
        public const string RowCount = "rowCount";
        public const string EditBoxes = "EditBoxes";
        public const string CheckBoxes = "CheckBoxes";
        public const string ComboBoxes = "ComboBoxes";
        public const string EditBox = "EditBox";
        public const string CheckBox = "CheckBox";
        public const string ComboBox = "ComboBox";
        public const string StaticBox = "StaticBox";
        public const string SysComboBox = "SystemComboBox";
        public const string SysEditBox = "SystemEditBox";
        /// <summary>
        /// SysCBoxStart is the shared prefix of the four SysCombo* values below, so
        /// StartsWith(SysCBoxStart) matches each of them but not SysComboBox itself, which lacks
        /// the underscore, nor SysEditOrder.
        /// </summary>
        public const string SysCBoxStart = "SystemComboBox_";
        public const string SysComboLayer = "SystemComboBox_layer";
        public const string SysComboColor = "SystemComboBox_color";
        public const string SysComboLineweight = "SystemComboBox_lineweight";
        public const string SysComboLinetype = "SystemComboBox_linetype";
        public const string SysEditOrder = "SystemEditBox_order";
        /// <summary>
        /// Lower-case data-type words; "int" and "int64", "uint" and "uint64" are distinct, so an
        /// exact match on one never selects the other.
        /// </summary>
        public const string Int = "int";
        public const string UInt = "uint";
        public const string Int64 = "int64";
        public const string UInt64 = "uint64";
        public const string Real = "real";
        public const string String = "string";
        public const string Bool = "bool";
        public const string Guid = "guid";
        public const string Point3d = "point3d";
        public const string Vector3d = "vector3d";
        public const string Layer = "layer";
        public const string Color = "color";
        public const string Lineweight = "lineweight";
        public const string Linetype = "linetype";
        public const string Order = "order";
        public const string Object = "object";
        public const string CtrlType = "ctrlType";
        public const string DataType = "dataType";
        public const string Name = "name";
        public const string Min = "min";
        public const string Max = "max";
        public const string SysName = "sysName";
        public const string UserName = "userName";
        public const string Fixed = "fixed";
        public const string MaxCount = "maxCount";
        public const string Depend = "depend";
        public const string MeasureCat = "measureCategory";
        public const string MeasureUnit = "measureUnit";
        public const string UniqueId = "UniqueId";
        public const string TakeSource = "takeSource";
        /// <summary>
        /// bool.Parse accepts these regardless of case, whereas bool.ToString() yields the
        /// capitalised "True" and "False".
        /// </summary>
        public const string True = "true";
        public const string False = "false";
        public const string User = "user";
        public const string Value = "value";
        public const string ReadOnly = "readonly";
        public const string Unknown = "unknown";
        public const string ByLayer = "ByLayer";
        public const string ByBlock = "ByBlock";
        public const string ByObject = "ByObject";
        public const string RGB = "RGB";
        /// <summary>
        /// Help topic identifiers; all eight share one prefix and differ only in their suffix.
        /// </summary>
        public const string HELP_CREATE_TEMPLATE = "MCS_HELP_ENGINEER_NETS_CREATE_TEMPLATE";
        public const string HELP_EDIT_OBJECTS = "MCS_HELP_ENGINEER_NETS_EDIT_OBJECTS";
        public const string HELP_EDIT_TEMPLATES = "MCS_HELP_ENGINEER_NETS_EDIT_TEMPLATES";
        public const string HELP_EDIT_ATTRIBUTES = "MCS_HELP_ENGINEER_NETS_EDIT_ATTRIBUTES";
        public const string HELP_DYNLIST_STRINGS = "MCS_HELP_ENGINEER_NETS_DYNLIST_STRINGS";
        public const string HELP_CONNECT_TABLE = "MCS_HELP_ENGINEER_NETS_CONNECT_TABLE";
        public const string HELP_CONNECT_TYPES = "MCS_HELP_ENGINEER_NETS_CONNECT_TYPES";
        public const string HELP_DYNTABLE_VALUES = "MCS_HELP_ENGINEER_NETS_DYNTABLE_VALUES";
        /// <summary>
        /// A file name, including its .xml extension, rather than a key.
        /// </summary>
        public const string EngineerNetsAttributes = "Attributes of engineering networks.xml";
    }
}
