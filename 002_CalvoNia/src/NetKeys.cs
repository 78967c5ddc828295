/*
 * String keys and names for network data: containers and lists (connectors, traces, equipment,
 * links, registry), object and net ids, state, geometry and segment fields, and template and
 * custom settings. Every member is a compile-time constant, so its text is copied into each place
 * that uses it. The last five are query fragments rather than keys: a type filter, two joiners and
 * two attribute filters with {0}/{1} placeholders for string.Format.
 */
namespace CalvoNia
{
    public static class NetKeys
    {
        public const string Connection = "Connection";
        public const string Network = "Network";
        public const string System = "System";
        public const string ConnectorList = "ConnectorList";
        public const string TraceList = "TraceList";
        public const string ConLinkList = "ConLinkList";
        public const string RegistryList = "RegistryList";
        public const string Connector = "Connector";
        public const string Trace = "Trace";
        public const string Equipment = "Equipment";
        public const string EquipmentList = "EquipmentList";
        public const string ObjID = "ObjID";
        public const string ObjNetId = "ObjNetId";
        public const string StartNetId = "StartNetId";
        public const string EndNetId = "EndNetId";
        public const string ParentNetId = "ParentNetId";
        public const string NetNetId = "NetNetId";
        public const string NetType = "NetType";
        public const string Name = "Name";
        public const string FreeId = "FreeId";
        public const string State = "State";
        public const string Geometry = "Geometry";
        public const string HasDirection = "HasDirection";
        public const string ucsOrigin = "ucsOrigin";
        public const string ucsX = "ucsX";
        public const string ucsY = "ucsY";
        public const string InsertPoint = "InsertPoint";
        public const string AssocParam = "AssocParam";
        public const string AssocGSMarker = "AssocGSMarker";
        public const string AssocData = "AssocData";
        public const string AssocFreeXAngle = "AssocFreeXAngle";
        public const string AssocFreeNAngle = "AssocFreeNAngle";
        public const string Segment = "Segment";
        public const string SegType = "SegType";
        public const string Count = "Count";
        /// <summary>
        /// Member names and stored text differ here: PtStart holds "Start" and PtEnd holds "End".
        /// </summary>
        public const string PtStart = "Start";
        public const string PtEnd = "End";
        public const string Center = "Center";
        public const string Normal = "Normal";
        public const string ArcAngle = "ArcAngle";
        public const string Order = "Order";
        public const string CustomId = "CustomId";
        public const string CustomName = "CustomName";
        /// <summary>
        /// CustomLinetype holds the shorter text "CustomLT".
        /// </summary>
        public const string CustomLinetype = "CustomLT";
        public const string TemplateName = "TemplateName";
        public const string TemplateUId = "TemplateUId";
        public const string TemplateGraphics = "TemplateGraphics";
        public const string TemplateCmd = "TemplateCmd";
        public const string TemplateTrace = "TemplateTrace";
        public const string TemplateTraceUId = "TemplateTraceUid";
        public const string ExistedLinks = "ExistedLinks";
        public const string ConLink = "ConLink";
        public const string RegItem = "RegItem";
        public const string ActiveNetwork = "ActiveNetwork";
        /// <summary>
        /// Unlike the other keys this one ends in a colon, so docId + id yields "docId:" followed
        /// directly by the id.
        /// </summary>
        public const string docId = "docId:";
        public const string IdFrom = "IdFrom";
        public const string IdTo = "IdTo";
        public const string Flags = "Flags";
        public const string Debug = "Debug";
        public const string NetState = "NetState";
        public const string Length = "Length";
        public const string LinksObject = "LinksObject";
        public const string OffsetStep = "OffsetStep";
        public const string ConnectType = "ConnectType";
        public const string ChildrenCount = "ChildrenCount";
        public const string CheckType = "CheckType";
        public const string CheckTemplate = "CheckTemplate";
        public const string Directional = "Directional";
        public const string AttachToTrace = "AttachToTrace";
        /// <summary>
        /// QueryType wraps a type name, e.g. string.Format(QueryType, Trace) gives
        /// [node-type="Trace"]; QueryAnd and QueryOr carry their own surrounding spaces, so
        /// conditions are concatenated around them without adding spaces.
        /// </summary>
        public const string QueryType = "[node-type=\"{0}\"]";
        public const string QueryAnd = " and ";
        public const string QueryOr = " or ";
        /// <summary>
        /// QueryAttrTValue leaves the value bare, QueryAttrSValue quotes it:
        /// string.Format(QueryAttrTValue, Flags, 8) gives [Flags=8], while
        /// string.Format(QueryAttrSValue, Name, "A") gives [Name="A"].
        /// </summary>
        public const string QueryAttrTValue = "[{0}={1}]";
        public const string QueryAttrSValue = "[{0}=\"{1}\"]";
    }
}
