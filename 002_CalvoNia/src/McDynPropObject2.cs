using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using System.Xml;
using Pelvira.Units;
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.CustomObjectBase;
using Pelvira.Constants;
using Pelvira.DataServices;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Graphics;
using Pelvira.NativeLineTypes;
using Pelvira.Painter;
using CalvoNia.Properties;
using LineTypes = Pelvira.NativeLineTypes.LineTypes;

namespace CalvoNia;

/// <summary>
/// Shared base of the connector, trace and equipment objects, which the type-code helpers map to
/// 820, 821 and 822. Much of the behaviour branches on `is` checks against those subclasses inside
/// these methods rather than through overrides, so each such branch decides what a subclass gets.
/// </summary>
public class McDynPropObject2 : McOverlappedBase, IMcDynamicProperties
{
    // a load that met wrong data or a cancelled placement; a load of data newer than this version reads
    internal const hresult ILLEGAL_INPUT_DATA = hresult.e_Fail;
    internal const hresult REFERENCED_DATA_IS_TOO_NEW = unchecked((hresult)(int)0x8004BA10);
    /// <summary>
    /// Operations that can be offered on a selected property. IsOperationReady decides which ones
    /// apply, and OperateDynProperty carries out the erase and relation ones. The two taker
    /// operations are only checked there, and their work is done by MakeTakerProperty and
    /// OffTakerProperty.
    /// </summary>
    public enum McPropOperation
    {
        op_undefined,
        op_eraseSel,
        op_setRelationNone,
        op_setRelationSingle,
        op_setRelationDouble,
        op_setValueTaker,
        op_offValueTaker
    }

    /// <summary>
    /// Two-way map between the system key names used in templates and their localized display
    /// strings. InitKeyDictionary builds both maps together, and the lookups rebuild them when
    /// either one is null.
    /// </summary>
    private static Dictionary<string, string> m_mapKeySys2User = null;
    private static Dictionary<string, string> m_mapKeyUser2Sys = null;

    /// <summary>
    /// Maps a property's system name to its sort tag. InitSystemTags fills it once. Names it does
    /// not list fall back, in UpdatePropertyTag, to the library's tag or to 1000000.
    /// </summary>
    private static Dictionary<string, long> m_mapSysTags = null;
    /// <summary>
    /// Names of every property seen with Internal dependency, shared by all instances.
    /// OffTakerProperty reads it to restore Internal instead of None. Nothing in this class removes
    /// names from it.
    /// </summary>
    internal static HashSet<string> m_hsetInternalPropNames = new HashSet<string>();


    /// <summary>
    /// Limits BinaryFormatter to two type names: the serialized EntityGeometry type and a generic
    /// List of it, both bound to the current EntityGeometry types. Any other name is logged and
    /// raises SerializationException. SetNewProperties catches that exception, logs it and drops
    /// the graphics.
    /// </summary>
    private class CrazyBinder : System.Runtime.Serialization.SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            if (typeName == "Multicad.Geometry.EntityGeometry")
            {
                return typeof(EntityGeometry);
            }
            // StartsWith is needed because the full name of a generic list adds assembly details
            // after the element type name.
            if (typeName.StartsWith("System.Collections.Generic.List`1[[Multicad.Geometry.EntityGeometry"))
            {
                return typeof(List<EntityGeometry>);
            }
            // The message carries both the type and assembly names, so the debug log shows what
            // was refused.
            String strMsg = string.Format(McContext.GetCulture(), "SerializationBinder:\r\nUnknownType = {0}\r\nAssemblyName = {1}", typeName, assemblyName);
            Main.ErrorDebugMessage(strMsg);
            throw new System.Runtime.Serialization.SerializationException(strMsg);
        }
    };


    private const Int32 _MajorObj = 2;  // major version of the serialized object
    private const Int32 _MinorObj = 1;  // minor version of the serialized object
    /// <summary>
    /// The template major and minor numbers are formatted into the root version attribute as the
    /// text "2.1". LoadFromXmlTemplate compares that attribute to exactly this text to choose the
    /// host serialization format for graphics.
    /// </summary>
    private const Int32 _MajorXml = 2;  // major version of the template xml
    private const Int32 _MinorXml = 1;  // minor version of the template xml

    /// <summary>
    /// Marker byte. When the first two bytes of a blob both equal it, NetDeserializeFromBytes reads
    /// the layout that holds a main object plus children.
    /// </summary>
    internal const Byte m_byteLabel = (Byte)'U';

    /// <summary>
    /// Handle of a hosting form, or IntPtr.Zero when there is none. A non-zero handle hides system
    /// properties in GetProperties, enables the TemplateCmd form check and ExistedLinks, and is
    /// resolved to a Form for dialogs and fonts.
    /// </summary>
    protected IntPtr m_Handle = IntPtr.Zero;
    /// <summary>
    /// When true, OnPlaceStart skips template loading and keeps the current properties as they are.
    /// </summary>
    protected bool m_InsertAsIs = false;

    protected uint m_ObjectNetId = 0; // unikum in the network object. Save as property.
    protected uint m_NetNetId = 0; // net it. Save as part the property.        
    /// <summary>
    /// Bit flags. The CustomName, CustomId and TemplateUId setters OR in 64, InitNetDefaultState
    /// ORs in 104, and serialization stores the whole value.
    /// </summary>
    protected uint m_ObjectNetState = 0;

    /// <summary>
    /// Template display name. OnBindTemplateCompleted sets it from the element name, and
    /// _ReadTemplateXml clears it to empty before applying a template.
    /// </summary>
    protected string m_sTemplateName = string.Empty;
    /// <summary>
    /// Database uid of the bound template, with 0 meaning none. OnPlaceStart, TemplateCmd and
    /// RegSaveTemplateAsLast all branch on the value 0.
    /// </summary>
    protected long m_uidTemplate = 0;
    /// <summary>
    /// Maps a property's system name to the property. The key always equals the property's Name,
    /// because AddProperty, InternalSetProperty and the loader all insert under Name.
    /// </summary>
    protected Dictionary<string, McDynPropertyImpl2> m_mapDynProperties = new Dictionary<string, McDynPropertyImpl2>();

    /// <summary>
    /// Take links. A source name maps to its cached boxed value and its set of client names, and
    /// the reverse map gives each client exactly one source name. MakeTakerProperty,
    /// OffTakerProperty, ClearTakeData and deserialization change both maps together.
    /// </summary>
    protected Dictionary<string, McTakeClientData> m_mapTakeSource2Client = new Dictionary<string, McTakeClientData>();
    protected Dictionary<string, string> m_mapTakeClient2Source = new Dictionary<string, string>();

    /// <summary>
    /// Table synchronisation. Each synchronised column name maps to its table name, and each table
    /// maps to its column list and current row index. AddProperty fills both, and
    /// OnUpdatePropertySyncColumn uses them to move sibling columns.
    /// </summary>
    protected Dictionary<string, string> m_mapSyncColumn2Table = new Dictionary<string, string>();
    protected Dictionary<string, McTableColumnSyncData> m_mapTableName2SyncColumns = new Dictionary<string, McTableColumnSyncData>();

    /// <summary>
    /// Written with DateTime.Now on every TryModify call, even when the base refuses the
    /// modification.
    /// </summary>
    protected DateTime m_timeLastModify;

    /// <summary>
    /// Maps a database uid to the drawing object that shows that marker. Entries read from a
    /// template hold McObjectId.Null until they are filled, and Save2Element prunes null entries
    /// whose uid no longer resolves.
    /// </summary>
    protected Dictionary<long, McObjectId> m_mapMarkers = new Dictionary<long, McObjectId>();

    [Browsable(false)]
    public IntPtr Handle
    {
        get { return m_Handle; }
        set { m_Handle = value; }
    }

    [Browsable(false)]
    internal Boolean InsertAsIs
    {
        get { return m_InsertAsIs; }
        set { m_InsertAsIs = value; }
    }

    /// <summary>
    /// Net id of this object. UpdateNetIDs assigns it and serialization restores it, and
    /// OnPlaceStart and template children copy it into CustomId.
    /// </summary>
    [Browsable(false)]
    public uint ObjNetId
    {
        get { return m_ObjectNetId; }
        internal set { m_ObjectNetId = value; }
    }

    [Browsable(false)]
    public uint NetNetId
    {
        get { return m_NetNetId; }
        internal set { m_NetNetId = value; }
    }

    [Browsable(false)]
    public uint ObjNetState
    {
        get { return m_ObjectNetState; }
        set { m_ObjectNetState = value; }
    }

    /// <summary>
    /// Reads and writes the value of the stored "CustomName" property. With no such property, the
    /// getter gives empty and the setter does nothing. The property exists only after
    /// InitNetCommonProperties or a load.
    /// </summary>
    public string CustomName
    {
        get
        {
            var prop = GetProperty("CustomName") as McDynPropertyImpl2;
            if (prop is null) { return string.Empty; }
            // The cast assumes that the stored value is a string, as InitNetCommonProperties
            // creates it.
            return (string)prop.Value;
        }
        set
        {
            var prop = GetProperty("CustomName") as McDynPropertyImpl2;
            if (prop is null) { return; }
            // An equal value returns early, so neither TryModify nor the state bit is touched by a
            // no-op assignment.
            if ((string)prop.Value == value) { return; }
            if (!TryModify()) { return; }
            prop.Value = value;
            m_ObjectNetState |= 64u;
        }
    }

    public UInt32 CustomId
    {
        get
        {
            var prop = GetProperty("CustomId") as McDynPropertyImpl2;
            if (prop is null)
            {
                return 0;
            }
            // The value is unboxed as UInt32, which matches the 1u default from
            // InitNetCommonProperties. A stored value of any other boxed type would throw here.
            return (UInt32)prop.Value;
        }
        set
        {
            var prop = GetProperty("CustomId") as McDynPropertyImpl2;
            if (prop is null) { return; }
            // The comparison unboxes the current value first, so the same UInt32 assumption
            // applies to the setter.
            if (value == (UInt32)(prop.Value)) { return; }
            if (!TryModify()) { return; }
            prop.Value = value;
            m_ObjectNetState |= 64u;
        }
    }

    [Browsable(false)]
    public string TemplateName
    {
        get
        {
            return m_sTemplateName;
        }
        set
        {
            // The same name returns early. Otherwise TryModify must allow the change before the
            // field and CustomName are updated.
            if (value == m_sTemplateName) { return; }
            if (!TryModify()) { return; }
            m_sTemplateName = value;
            // A non-empty template name is copied into CustomName. An empty one makes CustomName
            // fall back to the localized type name for ClassID, such as the connector resource
            // string on a connector.
            if (0 < m_sTemplateName.Length)
            {
                CustomName = value;
            }
            else
            {
                CustomName = GetObjectLocalName(this.ClassID);
            }
        }
    }

    [Browsable(false)]
    public Int64 TemplateUId
    {
        get { return m_uidTemplate; }
        // Only the uid changes here, and TemplateName is left alone. OnBindTemplateCompleted sets
        // both when a template is bound.
        set
        {
            if (m_uidTemplate == value) { return; }
            if (!TryModify()) { return; }
            m_uidTemplate = value;
            m_ObjectNetState |= 64u;
        }
    }

    /// <summary>
    /// Exposes the live dictionary. Callers that change it directly bypass TryModify and the checks
    /// in AddMarker and RemoveMarker.
    /// </summary>
    [Browsable(false)]
    public Dictionary<long, McObjectId> Markers
    {
        get { return m_mapMarkers; }
    }

    /// <summary>
    /// Starts with no form handle, zero net ids, no template and the default state bits. No dynamic
    /// properties are created here, so InitNetCommonProperties or a load must run before
    /// CustomName, CustomId or SetNewProperties do anything.
    /// </summary>
    public McDynPropObject2(Pelvira.Constants.ObjectOverlays.OverlayModeEnum mode)
        : base(mode)
    {
        m_Handle = IntPtr.Zero;
        m_NetNetId = 0;
        m_ObjectNetId = 0;
        InitNetDefaultState();
        m_uidTemplate = 0;
        m_sTemplateName = string.Empty;
    }

    public void InitNetDefaultState()
    {
        // The bits are ORed in rather than assigned, so any bits already set are kept.
        m_ObjectNetState |= 104u;
    }

    #region McSerializable Members

    /// <summary>
    /// Writes flat keys: the base object and version first, then for each property i keys prefixed
    /// "p{i}.", then markers, take links and sync tables, each group preceded by its count. For
    /// example, the third property's value is stored under "p2.Va" and its second list item under
    /// "p2.SV.1". Dictionary enumeration order decides each index, and OnMcDeserialization reads
    /// the same keys back by index.
    /// </summary>
    public override hresult OnMcSerialization(McSerializationInfo info)
    {
        /*Base class serialize*/
        info.Add("OverlappedBase", this, typeof(McDynPropObject2).BaseType);

        /*Save current object version*/
        info.Add("MajorObj", _MajorObj);
        info.Add("MinorObj", _MinorObj);
        info.Add("ObjNetId", m_ObjectNetId);
        info.Add("NetNetId", m_NetNetId);
        info.Add("ObjNetState", m_ObjectNetState);
        info.Add("TemplateName", m_sTemplateName);
        info.Add("uidTemplate", m_uidTemplate);


        // DPCount must equal the number of p-prefixed groups that follow, because the reader loops
        // exactly that many times and fails on the first missing key.
        info.Add("DPCount", m_mapDynProperties.Count);
        var propEnum = m_mapDynProperties.GetEnumerator();
        Int32 nCount0 = 0;
        while (propEnum.MoveNext())
        {
            string p = "p" + nCount0.ToString() + ".";
            var ddd = propEnum.Current;
            var val = ddd.Value;
            info.Add(p + "SsNm", val.Name);
            info.Add(p + "UsNm", val.DisplayName);
            info.Add(p + "Va", val.Value);
            info.Add(p + "RO", val.IsReadOnly);
            info.Add(p + "FL", val.IsFixedList);
            // A null list is written as count 0, so it loads back as null rather than as an empty
            // list.
            if (val.SubValuesList is null)
            {
                info.Add(p + "SVC", 0);
            }
            else
            {
                info.Add(p + "SVC", val.SubValuesList.Count);
                for (Int32 nLoop = 0; nLoop < val.SubValuesList.Count; nLoop++)
                {
                    string k = "SV." + nLoop.ToString();
                    Object o = val.SubValuesList[nLoop];
                    info.Add(p + k, o);
                }
            }
            // A null optional value is written as the bool false, so that every key is always
            // present. The reader discards any bool found under MinV, MaxV, DDC and SVMC.
            if (val.MinValue is not null)
            {
                info.Add(p + "MinV", val.MinValue);
            }
            else
            {
                info.Add(p + "MinV", false);
            }
            if (val.MaxValue is not null)
            {
                info.Add(p + "MaxV", val.MaxValue);
            }
            else
            {
                info.Add(p + "MaxV", false);
            }
            if (val.DecDigitCount is not null)
            {
                info.Add(p + "DDC", val.DecDigitCount);
            }
            else
            {
                info.Add(p + "DDC", false);
            }
            if (val.SubValuesMaxCount is not null)
            {
                info.Add(p + "SVMC", val.SubValuesMaxCount);
            }
            else
            {
                info.Add(p + "SVMC", false);
            }
            info.Add(p + "Dpnd", val.Depend);
            info.Add(p + "Cat", val.Category);
            info.Add(p + "UnCt", val.UnitCategory);
            info.Add(p + "UnNm", val.UnitName);
            nCount0++;
        }
        // Each marker is written as "marker{i}.Key" (the uid) and "marker{i}.Value" (the object
        // id).
        info.Add("Markers.Count", m_mapMarkers.Count);
        var markerEnum = m_mapMarkers.GetEnumerator();
        Int32 nCount1 = 0;
        while (markerEnum.MoveNext())
        {
            string p = "marker" + nCount1.ToString() + ".";
            info.Add(p + "Key", markerEnum.Current.Key);
            info.Add(p + "Value", markerEnum.Current.Value);
            nCount1++;
        }

        info.Add("Take.Count", m_mapTakeSource2Client.Count);
        var takerEnum = m_mapTakeSource2Client.GetEnumerator();
        Int32 nCount2 = 0;
        while (takerEnum.MoveNext())
        {
            string p = "take" + nCount2.ToString() + ".";
            // Only the source's cached value and client names are written. Client values are
            // restored from that cache after loading, through UpdatePropertyTakeClient.
            Object valsrc = takerEnum.Current.Value.GetBoxValue();
            string namesrc = takerEnum.Current.Key;
            info.Add(p + "srcName", namesrc);
            info.Add(p + "srcVal", valsrc);
            info.Add(p + "clientCount", takerEnum.Current.Value.ClientNames.Count);
            Int32 nCount20 = 0;
            foreach (var namecln in takerEnum.Current.Value.ClientNames)
            {
                // For example, the first client of the second source is written under
                // "take1.clientName.0".
                info.Add(p + "clientName." + nCount20.ToString(), namecln);
                nCount20++;
            }
            nCount2++;
        }
        // Each table is written under "table{i}." with its name, current sync index, column count
        // and column names. The reader rebuilds the column-to-table map from these entries.
        info.Add("SyncTab.Count", m_mapTableName2SyncColumns.Count);
        {
            var synEnum = m_mapTableName2SyncColumns.GetEnumerator();
            Int32 nCount3 = 0;
            while (synEnum.MoveNext())
            {
                string p = "table" + nCount3.ToString() + ".";
                var tablesync = synEnum.Current.Value;
                info.Add(p + "name", tablesync.NameTable);
                info.Add(p + "syncIdx", tablesync.SyncIndex);
                info.Add(p + "colCount", tablesync.ColumnNames.Count);
                for (Int32 nCount30 = 0; nCount30 < tablesync.ColumnNames.Count; nCount30++)
                {
                    info.Add(p + "colName." + nCount30.ToString(), tablesync.ColumnNames[nCount30]);
                }
                nCount3++;
            }
        }
        return hresult.s_Ok;
    }


    //-------------------------------------------------------------------------------
    public override hresult OnMcDeserialization(McSerializationInfo info)
    {
        /*Base class deserialize*/
        info.GetObject("OverlappedBase", this, typeof(McDynPropObject2).BaseType);

        /*Try to deserialize current object version*/
        Int32 nMajor = -1;
        Int32 nMinor = -1;
        // Every key is required, and the first missing one returns e_Fail with the maps already
        // partly refilled. A stored major version above 2 returns REFERENCED_DATA_IS_TOO_NEW, and
        // one below 2 reaches the e_Fail branch. The minor number must be present but is not
        // compared.
        if (!info.GetValue("MajorObj", out nMajor))
        {
            return hresult.e_Fail;
        }
        if (!info.GetValue("MinorObj", out nMinor))
        {
            return hresult.e_Fail;
        }
        if (nMajor > _MajorObj)
        {
            return REFERENCED_DATA_IS_TOO_NEW;
        }

        #region current version
        if (_MajorObj == nMajor)
        {
            if (!info.GetValue("ObjNetId", out m_ObjectNetId))
            {
                return hresult.e_Fail;
            }
            if (!info.GetValue("NetNetId", out m_NetNetId))
            {
                return hresult.e_Fail;
            }
            if (!info.GetValue("ObjNetState", out m_ObjectNetState))
            {
                return hresult.e_Fail;
            }
            if (!info.GetValue("TemplateName", out m_sTemplateName))
            {
                return hresult.e_Fail;
            }
            if (!info.GetValue("uidTemplate", out m_uidTemplate))
            {
                return hresult.e_Fail;
            }
            // Each map is cleared or created before its entries are read, so a load replaces the
            // earlier properties, markers, take links and sync tables instead of merging with
            // them.
            if (m_mapDynProperties is null)
            {
                m_mapDynProperties = new Dictionary<string, McDynPropertyImpl2>();
            }
            else
            {
                m_mapDynProperties.Clear();
            }
            int nCountDP = 0;
            if (!info.GetValue("DPCount", out nCountDP))
            {
                return hresult.e_Fail;
            }
            for (int nCount0 = 0; nCount0 < nCountDP; nCount0++)
            {
                string p = "p" + nCount0.ToString() + ".";
                string Cat = null;
                if (!info.GetValue(p + "Cat", out Cat)) { return hresult.e_Fail; }
                string SsNm = null;
                if (!info.GetValue(p + "SsNm", out SsNm)) { return hresult.e_Fail; }
                string UsNm = null;
                if (!info.GetValue(p + "UsNm", out UsNm)) { return hresult.e_Fail; }
                Object Va = null;
                if (!info.GetValue(p + "Va", out Va)) { return hresult.e_Fail; }
                Boolean RO = false;
                if (!info.GetValue(p + "RO", out RO)) { return hresult.e_Fail; }
                // The constructor takes the category, names, value and read-only flag. The list,
                // dependency, unit and range data are applied through setters afterwards.
                McDynPropertyImpl2 vprop = new McDynPropertyImpl2(this, Cat, SsNm, UsNm, Va, RO);
                Boolean FL = false;
                if (!info.GetValue(p + "FL", out FL)) { return hresult.e_Fail; }
                vprop.IsFixedList = FL;
                Int32 nListCount = 0;
                if (!info.GetValue(p + "SVC", out nListCount)) { return hresult.e_Fail; }
                // A count of 0 leaves SubValuesList null, which matches the way the writer records
                // a null list.
                if (0 < nListCount)
                {
                    vprop.SubValuesList = new List<Object>();
                    for (int nLoop = 0; nLoop < nListCount; nLoop++)
                    {
                        Object o = null;
                        string s = "SV." + nLoop.ToString();
                        if (!info.GetValue(p + s, out o)) { return hresult.e_Fail; }
                        vprop.SubValuesList.Add(o);
                    }
                }
                Int32 unitcat;
                Int32 unitname;
                Int32 nDepend;
                if (!info.GetValue(p + "UnCt", out unitcat)) { return hresult.e_Fail; }
                if (!info.GetValue(p + "UnNm", out unitname)) { return hresult.e_Fail; }
                if (!info.GetValue(p + "Dpnd", out nDepend)) { return hresult.e_Fail; }
                // The stored integers are cast back to the dependency and unit enums without any
                // range check.
                vprop.Depend = (McDynPropertyImpl2.DependTypes)nDepend;
                vprop.SetUnitCategory((MeasureCategory)unitcat);
                vprop.SetUnitName((Pelvira.Units.Name)unitname);
                Object o1 = null;
                if (!info.GetValue(p + "MinV", out o1)) { return hresult.e_Fail; }
                // A bool here is the writer's placeholder for a missing value, so the property
                // keeps its constructor default.
                if (o1 is not null)
                {
                    if (o1 is not bool)
                    {
                        vprop.MinValue = o1;
                    }
                }
                Object o2 = null;
                if (!info.GetValue(p + "MaxV", out o2)) { return hresult.e_Fail; }
                if (o2 is not null)
                {
                    if (o2 is not bool)
                    {
                        vprop.MaxValue = o2;
                    }
                }
                Object o3 = null;
                if (!info.GetValue(p + "DDC", out o3)) { return hresult.e_Fail; }
                if (o3 is not null)
                {
                    if (o3 is not bool)
                    {
                        vprop.DecDigitCount = o3;
                    }
                }
                Object o4 = null;
                if (!info.GetValue(p + "SVMC", out o4)) { return hresult.e_Fail; }
                if (o4 is not null)
                {
                    if (o4 is not bool)
                    {
                        vprop.SubValuesMaxCount = o4;
                    }
                }
                // Assignment through the indexer means that when two entries share a system name,
                // the later one wins.
                m_mapDynProperties[SsNm] = vprop;
            }
            if (m_mapMarkers is null)
            {
                m_mapMarkers = new Dictionary<long, McObjectId>();
            }
            else
            {
                m_mapMarkers.Clear();
            }
            int nCountMk = 0;
            if (!info.GetValue("Markers.Count", out nCountMk))
            {
                return hresult.e_Fail;
            }
            for (int i = 0; i < nCountMk; i++)
            {
                string p = "marker" + i.ToString() + ".";
                Int64 keyid = 0;
                if (!info.GetValue(p + "Key", out keyid)) { return hresult.e_Fail; }
                McObjectId valueid = McObjectId.Null;
                if (!info.GetValue(p + "Value", out valueid)) { return hresult.e_Fail; }
                // Markers load with whatever ids were saved. Ids that no longer resolve are
                // filtered only later, by PrepareMarkers4Rebuild.
                m_mapMarkers[keyid] = valueid;
            }

            if (m_mapTakeSource2Client is null)
            {
                m_mapTakeSource2Client = new Dictionary<string, McTakeClientData>();
            }
            else
            {
                m_mapTakeSource2Client.Clear();
            }
            if (m_mapTakeClient2Source is null)
            {
                m_mapTakeClient2Source = new Dictionary<string, string>();
            }
            else
            {
                m_mapTakeClient2Source.Clear();
            }
            int nCountTaker = 0;
            if (!info.GetValue("Take.Count", out nCountTaker))
            {
                return hresult.e_Fail;
            }
            for (int i = 0; i < nCountTaker; i++)
            {
                string p = "take" + i.ToString() + ".";
                string srcName = null;
                if (!info.GetValue(p + "srcName", out srcName))
                {
                    return hresult.e_Fail;
                }
                Object srcValue = null;
                if (!info.GetValue(p + "srcVal", out srcValue))
                {
                    return hresult.e_Fail;
                }

                McTakeClientData takeData = new McTakeClientData(srcValue);
                Int32 nClientCount = 0;
                if (!info.GetValue(p + "clientCount", out nClientCount))
                {
                    return hresult.e_Fail;
                }
                for (int j = 0; j < nClientCount; j++)
                {
                    string clnName = null;
                    if (!info.GetValue(p + "clientName." + j.ToString(), out clnName))
                    {
                        return hresult.e_Fail;
                    }
                    takeData.ClientNames.Add(clnName);
                    // The client-to-source map is not stored. It is rebuilt from each source's
                    // client list, and a client listed under two sources ends up pointing at the
                    // later one.
                    m_mapTakeClient2Source[clnName] = srcName;
                }
                m_mapTakeSource2Client[srcName] = takeData;
            }

            if (m_mapSyncColumn2Table is null)
            {
                m_mapSyncColumn2Table = new Dictionary<string, string>();
            }
            else
            {
                m_mapSyncColumn2Table.Clear();
            }
            if (m_mapTableName2SyncColumns is null)
            {
                m_mapTableName2SyncColumns = new Dictionary<string, McTableColumnSyncData>();
            }
            else
            {
                m_mapTableName2SyncColumns.Clear();
            }
            int nTableCount = 0;
            if (!info.GetValue("SyncTab.Count", out nTableCount))
            {
                return hresult.e_Fail;
            }
            for (int nTC0 = 0; nTC0 < nTableCount; nTC0++)
            {
                string prf = "table" + nTC0.ToString() + ".";
                var tablesync = new McTableColumnSyncData();
                string tblnm = null;
                if (!info.GetValue(prf + "name", out tblnm))
                {
                    return hresult.e_Fail;
                }
                tablesync.NameTable = tblnm;
                Int32 nAssociatorCount = 0;
                if (!info.GetValue(prf + "syncIdx", out nAssociatorCount))
                {
                    return hresult.e_Fail;
                }
                tablesync.SyncIndex = nAssociatorCount;
                Int32 nColCount = 0;
                if (!info.GetValue(prf + "colCount", out nColCount))
                {
                    return hresult.e_Fail;
                }
                for (int iCol = 0; iCol < nColCount; iCol++)
                {
                    string colname = null;
                    if (!info.GetValue(prf + "colName." + iCol.ToString(), out colname))
                    {
                        return hresult.e_Fail;
                    }
                    tablesync.ColumnNames.Add(colname);
                    // The column-to-table map is likewise rebuilt from each table's column list.
                    m_mapSyncColumn2Table[colname] = tablesync.NameTable;
                }
                m_mapTableName2SyncColumns[tablesync.NameTable] = tablesync;
            }
        }
        else
        {
            return hresult.e_Fail;
        }
        #endregion


        // This second pass runs only after all maps are loaded, because UpdatePropertyTakeClient
        // needs the take maps. It sets each property's owner, tag, editor, converter,
        // internal-name entry and take-client state, and pushes system values to the entity.
        List<string> keys = m_mapDynProperties.Keys.ToList();
        foreach (string key in keys)
        {
            McDynPropertyImpl2 prop = null;
            if (m_mapDynProperties.TryGetValue(key, out prop))
            {
                prop.Owner = this;
                // A tag below 1 means unset, and UpdatePropertyTag then assigns one from the tag
                // tables.
                if (prop.Tag < 1)
                {
                    UpdatePropertyTag(prop);
                }
                SetPropertyEditor(prop);
                SetPropertyConverter(prop);
                if (McDynPropertyImpl2.DependTypes.Internal == prop.Depend)
                {
                    StoreInternalName(prop.Name);
                }
                UpdatePropertyTakeClient(prop);
                // UpdateEntityProperty copies a loaded layer, color, lineweight, linetype or order
                // value onto the entity. For other names it does nothing.
                UpdateEntityProperty(prop);
            }
        }
        /*All is OK*/
        return hresult.s_Ok;
    }

    #endregion


    /// <summary>
    /// Overload that discards the child list.
    /// </summary>
    internal static McDynPropObject2 NetDeserializeFromBytes(byte[] bytes)
    {
        List<McDynPropObject2> childrenObjects;
        return NetDeserializeFromBytes(bytes, out childrenObjects);
    }

    /// <summary>
    /// Accepts two layouts. If the first two bytes are 'U','U', bytes 2 to 5 hold the main blob
    /// size n, the blob starts at offset 6, an Int32 child count sits at offset 6+n, and each child
    /// follows as an Int32 size plus that many bytes. Otherwise the whole array is one blob. Blobs
    /// hold McDynPropObject graphs and are turned into McDynPropObject2 through
    /// ConvertToNewVersion. Any SystemException, including reads past the end, gives null.
    /// </summary>
    internal static McDynPropObject2 NetDeserializeFromBytes(byte[] bytes, out List<McDynPropObject2> childrenObjects)
    {
        childrenObjects = null;
        // Null or empty input returns null before any parsing. The child list stays null unless
        // the labelled layout is found.
        if (bytes is null || bytes.Length == 0) { return null; }
        object o = null;
        McDynPropObject2 newObj = null;
        try
        {
            if (bytes[0] == m_byteLabel && bytes[1] == m_byteLabel)
            {
                childrenObjects = new List<McDynPropObject2>();
                var nOffset = 2;
                // With a main blob of 100 bytes, for example, the child count is read at offset
                // 106 and the first child's size at offset 110.
                Int32 nSize = BitConverter.ToInt32(bytes, nOffset);
                nOffset += 4;
                var binFormat = new BinaryFormatter();
                var streamMem = new MemoryStream(bytes, nOffset, nSize);
                o = binFormat.Deserialize(streamMem);
                nOffset += nSize;
                Int32 nChildCount = BitConverter.ToInt32(bytes, nOffset);
                nOffset += 4;
                for (var i = 0; i < nChildCount; i++)
                {
                    nSize = BitConverter.ToInt32(bytes, nOffset);
                    nOffset += 4;
                    var childFormat = new BinaryFormatter();
                    var childStreamMem = new MemoryStream(bytes, nOffset, nSize);
                    var child0 = childFormat.Deserialize(childStreamMem);
                    // A child that is not a McConnectorObj is skipped by its size and not added to
                    // the list.
                    var mcDynProp = child0 as McDynPropObject;
                    if (mcDynProp is not null && mcDynProp is McConnectorObj)
                    {
                        childrenObjects.Add((mcDynProp as McConnectorObj).ConvertToNewVersion() as McDynPropObject2);
                    }
                    nOffset += nSize;
                }
            }
            else
            {
                var newFormat = new BinaryFormatter();
                var streamMem = new MemoryStream(bytes);
                o = newFormat.Deserialize(streamMem);
            }
            // A main object that is not a connector, trace or equipment leaves the result null
            // even when deserialization succeeded.
            if (o is not null)
            {
                var obj = o as McDynPropObject;
                if (obj is McConnectorObj)
                {
                    newObj = (obj as McConnectorObj).ConvertToNewVersion() as McDynPropObject2;
                }
                else if (obj is McTraceObj)
                {
                    newObj = (obj as McTraceObj).ConvertToNewVersion() as McDynPropObject2;
                }
                else if (obj is McEquipmentObj)
                {
                    newObj = (obj as McEquipmentObj).ConvertToNewVersion() as McDynPropObject2;
                }
            }
        }
        catch (SystemException e)
        {
            McContext.DebugOutputMessage(e);
            newObj = null;
        }
        return newObj;
    }

    internal DateTime LastModifyTime { get { return m_timeLastModify; } }

    /// <summary>
    /// The modify time is stamped before the base is asked, so a refused modification still moves
    /// LastModifyTime.
    /// </summary>
    public override bool TryModify()
    {
        m_timeLastModify = DateTime.Now;
        return base.TryModify();
    }

    /// <summary>
    /// Adds the built-in Internal properties to an object that has none. It returns false when any
    /// property already exists, or when the type has no local name because ClassType2DataType gave
    /// -1. Every type gets CustomName, CustomId and ConnectType. Connectors also get HasDirection,
    /// and connectors and equipment get ExistedLinks and AttachToTrace.
    /// </summary>
    protected bool InitNetCommonProperties()
    {
        if (m_mapDynProperties.Count > 0) { return false; }
        //object name property
        string sType = GetObjectLocalName(this.GetType());
        if (sType.Length == 0) { return false; }
        string objGroup = Resources.IDS_OBJECT_PARAMETERS;
        // CustomName starts as the localized type name and CustomId starts as 1u. OnPlaceStart
        // later replaces CustomId with the net id.
        var propCustomName = new McDynPropertyImpl2(this, objGroup, "CustomName", Resources.IDS_NAME, sType);
        propCustomName.Depend = McDynPropertyImpl2.DependTypes.Internal;
        AddProperty(propCustomName);

        //object number property
        var propCustomId = new McDynPropertyImpl2(this, objGroup, "CustomId", Resources.IDS_NUMBER, 1u);
        propCustomId.Depend = McDynPropertyImpl2.DependTypes.Internal;
        AddProperty(propCustomId);

        //object direction
        if (this is McConnectorObj2)
        {
            McDynPropertyImpl2 propCustomDir = new McDynPropertyImpl2(this, objGroup, "HasDirection", Resources.IDS_CONNECTOR_DIRECTION, false);
            propCustomDir.Depend = McDynPropertyImpl2.DependTypes.Internal;
            AddProperty(propCustomDir);
        }

        //object ConnectType
        var vConnType = String.Empty;
        // ConnectType defaults to the first item of the "ConnectType" XRecords entry, converted to
        // text. A missing record, an empty list or a record of another type leaves it empty.
        var lvector = (Main.XRecords.GetRecord("ConnectType") as List<string>);
        if (lvector is not null)
        {
            object o = lvector.FirstOrDefault();
            if (o is not null)
            {
                vConnType = Util.ObjectToString(o);
            }
        }
        McDynPropertyImpl2 propConnectType = new McDynPropertyImpl2(this, objGroup, "ConnectType", Resources.IDS_CONNECT_TYPE, vConnType);
        propConnectType.Depend = McDynPropertyImpl2.DependTypes.Internal;
        AddProperty(propConnectType);
        //object LiveLinks
        if (this is McConnectorObj2 || this is McEquipmentObj2)
        {
            McDynPropertyImpl2 propLiveLinks = new McDynPropertyImpl2(this, objGroup, "ExistedLinks", Resources.IDS_EXISTED_LINKS, string.Empty);
            propLiveLinks.Depend = McDynPropertyImpl2.DependTypes.Internal;
            AddProperty(propLiveLinks);

            //object AttachToTrace
            McDynPropertyImpl2 propAttachToTrace = new McDynPropertyImpl2(this, objGroup, "AttachToTrace", Resources.IDS_ATTACHMENT_TO_TRACE, AttachToTraceTypes.None);
            propAttachToTrace.Depend = McDynPropertyImpl2.DependTypes.Internal;
            // AttachToTrace holds an AttachToTraceTypes enum and needs this converter to turn it
            // into and out of text.
            propAttachToTrace.SetConverter(new McAttachToTraceTypeConverter());
            AddProperty(propAttachToTrace);
        }

        return true;
    }


    private static void InitKeyDictionary()
    {
        // Builds both maps on the first call. The reverse map is filled from the forward map, so
        // if two keys shared one display string, Dictionary.Add would throw for the second one.
        if (m_mapKeySys2User is not null && m_mapKeyUser2Sys is not null) { return; }
        m_mapKeySys2User = new Dictionary<string, string>();
        m_mapKeyUser2Sys = new Dictionary<string, string>();

        m_mapKeySys2User.Add("sysName", Resources.IDS_SYSTEM_NAME);
        m_mapKeySys2User.Add("userName", Resources.IDS_DISPLAY_NAME);
        m_mapKeySys2User.Add("ctrlType", Resources.IDS_CONTROL_TYPE);
        m_mapKeySys2User.Add("dataType", Resources.IDS_DATA_TYPE);
        m_mapKeySys2User.Add("value", Resources.IDS_VALUE);
        m_mapKeySys2User.Add("ListItems", Resources.IDS_LISTITEMS);
        m_mapKeySys2User.Add("table", Resources.IDS_TABLEITEMS);
        m_mapKeySys2User.Add("fixed", Resources.IDS_FIXED_LIST);
        m_mapKeySys2User.Add("maxCount", Resources.IDS_MAX_LIST_COUNT);
        m_mapKeySys2User.Add("min", Resources.IDS_MIN_VALUE);
        m_mapKeySys2User.Add("max", Resources.IDS_MAX_VALUE);
        m_mapKeySys2User.Add("EditBox", Resources.IDS_EDITBOX);
        m_mapKeySys2User.Add("CheckBox", Resources.IDS_CHECKBOX);
        m_mapKeySys2User.Add("ComboBox", Resources.IDS_DROPDOWN_LIST);
        m_mapKeySys2User.Add("SystemComboBox", Resources.IDS_SYSTEM_DROPDOWN_LIST);
        m_mapKeySys2User.Add("string", Resources.IDS_STRING);
        m_mapKeySys2User.Add("int", Resources.IDS_INTEGER_NUMBER);
        m_mapKeySys2User.Add("real", Resources.IDS_REAL_NUMBER);
        m_mapKeySys2User.Add("bool", Resources.IDS_BOOLEAN);
        m_mapKeySys2User.Add("layer", Resources.IDS_LAYER);
        m_mapKeySys2User.Add("color", Resources.IDS_COLOR);
        m_mapKeySys2User.Add("linetype", Resources.IDS_LINETYPE);
        m_mapKeySys2User.Add("lineweight", Resources.IDS_LINEWEIGHT);
        m_mapKeySys2User.Add("ByLayer", Resources.IDS_BYLAYER);
        m_mapKeySys2User.Add("measureCategory", Resources.IDS_MEASURE_CATEGORY);
        m_mapKeySys2User.Add("measureUnit", Resources.IDS_MEASURE_UNITS);
        // The measure category keys are the enum names, so UserName2SystemKey on a localized
        // category label gives back a name such as "Linear", which GetProperties compares with
        // MeasureCategory.Undefined.ToString().
        m_mapKeySys2User.Add(MeasureCategory.Undefined.ToString(), Resources.IDS_UNITSLESS_VALUE);
        m_mapKeySys2User.Add(MeasureCategory.Linear.ToString(), Resources.IDS_LINEAR_VALUE);
        m_mapKeySys2User.Add(MeasureCategory.Areal.ToString(), Resources.IDS_AREA_VALUE);
        m_mapKeySys2User.Add(MeasureCategory.Volumetric.ToString(), Resources.IDS_VOLUME_VALUE);
        m_mapKeySys2User.Add(MeasureCategory.Angular.ToString(), Resources.IDS_ANGULAR_VALUE);

        var eVal = m_mapKeySys2User.GetEnumerator();
        while (eVal.MoveNext())
        {
            m_mapKeyUser2Sys.Add(eVal.Current.Value, eVal.Current.Key);
        }
    }

    /// <summary>
    /// Returns the localized display string for a system key, or empty for a null or unknown key.
    /// </summary>
    public static string SystemKey2UserName(string sKey)
    {
        if (m_mapKeySys2User is null || m_mapKeyUser2Sys is null)
        {
            InitKeyDictionary();
        }
        if (sKey is null) { return string.Empty; }
        string sVal = null;
        if (m_mapKeySys2User.TryGetValue(sKey, out sVal))
        {
            return sVal;
        }
        return string.Empty;
    }

    /// <summary>
    /// Inverse lookup. GetProperties uses it to turn the displayed values of ctrlType, dataType and
    /// measureCategory back into keys before comparing them.
    /// </summary>
    public static string UserName2SystemKey(string sName)
    {
        if (m_mapKeySys2User is null || m_mapKeyUser2Sys is null)
        {
            InitKeyDictionary();
        }
        if (sName is null) { return string.Empty; }
        string sVal = null;
        if (m_mapKeyUser2Sys.TryGetValue(sName, out sVal))
        {
            return sVal;
        }
        return string.Empty;
    }


    /// <summary>
    /// Assigns tags in bands. Template-editing keys run from sysName 1 to measureUnit 12, Network
    /// is 101, object properties run from CustomName 201 and CustomId 202 to AttachToTrace 211, and
    /// net ids run from ObjNetId 901 to ObjID 904. Sorting by tag therefore lists the bands in that
    /// order, and each band keeps its listed sequence.
    /// </summary>
    private static void InitSystemTags()
    {
        if (m_mapSysTags is not null)
        {
            return;
        }
        m_mapSysTags = new Dictionary<string, long>();
        long nextTag = 1L;
        m_mapSysTags["sysName"] = nextTag++;
        m_mapSysTags["userName"] = nextTag++;
        m_mapSysTags["ctrlType"] = nextTag++;
        m_mapSysTags["dataType"] = nextTag++;
        m_mapSysTags["value"] = nextTag++;
        m_mapSysTags["ListItems"] = nextTag++;
        m_mapSysTags["fixed"] = nextTag++;
        m_mapSysTags["maxCount"] = nextTag++;
        m_mapSysTags["min"] = nextTag++;
        m_mapSysTags["max"] = nextTag++;
        m_mapSysTags["measureCategory"] = nextTag++;
        m_mapSysTags["measureUnit"] = nextTag++;
        // Resetting nextTag starts a new band. Inserting a name inside a band shifts only the tags
        // after it in that band.
        nextTag = 101L;
        m_mapSysTags["Network"] = nextTag++;
        nextTag = 201L;
        m_mapSysTags["CustomName"] = nextTag++;
        m_mapSysTags["CustomId"] = nextTag++;
        m_mapSysTags["HasDirection"] = nextTag++;
        m_mapSysTags["ConnectType"] = nextTag++;
        m_mapSysTags["ExistedLinks"] = nextTag++;
        m_mapSysTags["Length"] = nextTag++;
        m_mapSysTags["OffsetStep"] = nextTag++;
        m_mapSysTags["Directional"] = nextTag++;
        m_mapSysTags["TemplateCmd"] = nextTag++;
        m_mapSysTags["TemplateTrace"] = nextTag++;
        m_mapSysTags["AttachToTrace"] = nextTag++;
        nextTag = 901L;
        m_mapSysTags["ObjNetId"] = nextTag++;
        m_mapSysTags["NetNetId"] = nextTag++;
        m_mapSysTags["NetState"] = nextTag++;
        m_mapSysTags["ObjID"] = nextTag++;
    }

    internal static void StoreInternalName(string name)
    {
        // HashSet.Add ignores a name that is already present, so repeated calls leave a single
        // entry.
        m_hsetInternalPropNames.Add(name);
    }

    internal static bool IsInternalName(string name)
    {
        return m_hsetInternalPropNames.Contains(name);
    }

    /// <summary>
    /// Always recomputes the tag. It starts at 0, then takes the fixed table's tag, then the
    /// library's tag for the system name when the table has none, and finally 1000000. For example,
    /// "ConnectType" gets 204, and a name unknown to both sources gets 1000000. Returns false only
    /// for null.
    /// </summary>
    public bool UpdatePropertyTag(McDynPropertyImpl2 prop)
    {
        if (prop is null) { return false; }
        prop.Tag = 0;
        if (m_mapSysTags is null)
        {
            InitSystemTags();
        }
        if (m_mapSysTags is not null)
        {
            Int64 idTag = 0L;
            if (m_mapSysTags.TryGetValue(prop.Name, out idTag))
            {
                prop.Tag = idTag;
            }
        }
        if (prop.Tag < 1 && Main.XLibrary is not null)
        {
            prop.Tag = Main.XLibrary.GetPropertyTag4SystemName(prop.Name);
        }
        if (prop.Tag < 1)
        {
            prop.Tag = 1000000L;
        }
        return true;
    }


    /// <summary>
    /// Spreads a source property's new value. The cached box value is updated first, then every
    /// client is set from it: stored clients directly, and names not stored by matching an entry in
    /// a volatile list built once, on the first such client. Returns false when prop is not a
    /// registered take source.
    /// </summary>
    public bool OnUpdatePropertyTakeSource(McDynPropertyImpl2 prop)
    {
        if (prop is null) { return false; }
        McTakeClientData takeData = null;
        if (!m_mapTakeSource2Client.TryGetValue(prop.Name, out takeData))
        {
            return false;
        }
        List<McDynamicProperty> volatiles = null;
        takeData.SetBoxValue(prop.Value);
        foreach (string cliName in takeData.ClientNames)
        {
            McDynPropertyImpl2 cliprop = null;
            if (m_mapDynProperties.TryGetValue(cliName, out cliprop))
            {
                cliprop.Value = takeData.GetBoxValue();
            }
            else
            {
                //volatile properties
                if (volatiles is null)
                {
                    volatiles = MakeVolatileProperties();
                }
                // The scan stops at the first volatile property whose name matches the client.
                for (Int32 n = volatiles.Count, iVol = 0; iVol < n; iVol++)
                {
                    var volprop = volatiles[iVol];
                    if (volprop.Name == cliName)
                    {
                        volprop.SetValue(takeData.GetBoxValue());
                        break;
                    }
                }
            }
        }

        return true;
    }

    /// <summary>
    /// For a registered client, copies the source's cached value, marks the property as Taker and
    /// makes it read-only. The indexer relies on the source entry existing, which holds as long as
    /// both take maps are changed together.
    /// </summary>
    public bool UpdatePropertyTakeClient(McDynPropertyImpl2 prop)
    {
        if (prop is null) { return false; }
        string sSourceName = null;
        if (!m_mapTakeClient2Source.TryGetValue(prop.Name, out sSourceName))
        {
            return false;
        }
        prop.Value = m_mapTakeSource2Client[sSourceName].GetBoxValue();
        prop.Depend = McDynPropertyImpl2.DependTypes.Taker;
        prop.SetReadOnly(true);
        return true;
    }

    /// <summary>
    /// Only a SyncColumn property with a list takes part. Its current value is found in its own
    /// list at index idx, idx becomes the table's sync index, and every other SyncColumn column of
    /// that table whose list is long enough takes its item at idx. For example, a size list
    /// [10,20,30] set to 20 gives idx 1, so a sibling [A,B,C] becomes B. A value missing from the
    /// list, or any missing map entry, returns false with nothing changed.
    /// </summary>
    public bool OnUpdatePropertySyncColumn(McDynPropertyImpl2 prop)
    {
        if (prop is null || prop.SubValuesList is null || prop.Depend != McDynPropertyImpl2.DependTypes.SyncColumn)
        {
            return false;
        }
        string sTableName = null;
        if (!m_mapSyncColumn2Table.TryGetValue(prop.Name, out sTableName))
        {
            return false;
        }
        McTableColumnSyncData tablesync = null;
        if (!m_mapTableName2SyncColumns.TryGetValue(sTableName, out tablesync))
        {
            return false;
        }
        // List.IndexOf compares with Equals, so boxed numbers and strings match by value and not
        // by reference.
        int idx = prop.SubValuesList.IndexOf(prop.Value);
        if (idx == -1)
        {
            return false;
        }
        tablesync.SyncIndex = idx;
        foreach (string col in tablesync.ColumnNames)
        {
            if (col == prop.Name)
            {
                continue;
            }
            McDynPropertyImpl2 colprop = null;
            if (m_mapDynProperties.TryGetValue(col, out colprop))
            {
                if (colprop.Depend == McDynPropertyImpl2.DependTypes.SyncColumn && colprop.SubValuesList is not null && idx < colprop.SubValuesList.Count)
                {
                    colprop.Value = colprop.SubValuesList[idx];
                }
            }
        }
        return true;
    }


    /// <summary>
    /// Comparison delegate for List.Sort. Arguments that are not McDynPropertyImpl2 arrive as null
    /// and compare as equal to anything.
    /// </summary>
    public int ComparePropertiesByTag(McDynamicProperty prop1, McDynamicProperty prop2)
    {
        return ComparePropertiesByTag(prop1 as McDynPropertyImpl2, prop2 as McDynPropertyImpl2);
    }

    public int ComparePropertiesByTag(McDynPropertyImpl2 prop1, McDynPropertyImpl2 prop2)
    {
        if (prop1 is null || prop2 is null) { return 0; }
        return prop1.Tag.CompareTo(prop2.Tag);
    }

    /// <summary>
    /// Maps type code 820 to a new connector, 821 to a new trace with Directional set, and 822 to
    /// new equipment. Any other code gives null.
    /// </summary>
    public static McDynPropObject2 CreateObject4DataType(int DbType)
    {
        McDynPropObject2 pObj = null;
        if (DbType == 820)
        {
            pObj = new McConnectorObj2();
        }
        else if (DbType == 821)
        {
            pObj = new McTraceObj2();
            (pObj as McTraceObj2).Directional = true;
        }
        else if (DbType == 822)
        {
            pObj = new McEquipmentObj2();
        }
        return pObj;
    }

    /// <summary>
    /// Maps a class id to its type code, the inverse of CreateObject4DataType. Any other id gives
    /// -1.
    /// </summary>
    public static int ClassID2DataType(Guid g)
    {
        int ret = -1;
        if (McConnectorObj2.TypeID == g)
        {
            ret = 820;
        }
        else if (McTraceObj2.TypeID == g)
        {
            ret = 821;
        }
        else if (McEquipmentObj2.TypeID == g)
        {
            ret = 822;
        }
        return ret;
    }

    /// <summary>
    /// Same mapping by exact Type equality, so a class derived from one of the three still gives
    /// -1.
    /// </summary>
    public static int ClassType2DataType(Type typeObject)
    {
        int ret = -1;
        if (typeof(McConnectorObj2) == typeObject)
        {
            ret = 820;
        }
        else if (typeof(McTraceObj2) == typeObject)
        {
            ret = 821;
        }
        else if (typeof(McEquipmentObj2) == typeObject)
        {
            ret = 822;
        }
        return ret;
    }

    public static string GetObjectLocalName(Type typeObject)
    {
        int nType = ClassType2DataType(typeObject);
        return GetObjectLocalName(nType);
    }

    public static string GetObjectLocalName(Guid g)
    {
        int nType = ClassID2DataType(g);
        return GetObjectLocalName(nType);
    }

    /// <summary>
    /// Localized type name for a code, or empty for any other code. InitNetCommonProperties treats
    /// that empty result as failure.
    /// </summary>
    public static string GetObjectLocalName(int DbType)
    {
        string ret = string.Empty;
        if (DbType == 820) { ret = Resources.IDS_CONNECTOR; }
        else if (DbType == 821) { ret = Resources.IDS_TRACE; }
        else if (DbType == 822) { ret = Resources.IDS_EQUIPMENT; }
        return ret;
    }

    /// <summary>
    /// Image index for each of the three type codes, or -1 for any other code.
    /// </summary>
    public static int GetObjectImageIndex(int DbType)
    {
        if (820 == DbType) { return 625; }
        if (821 == DbType) { return 626; }
        if (822 == DbType) { return 624; }
        return -1;
    }

    /// <summary>
    /// Both objects need a ConnectType property with a non-null value. The result is true when
    /// their trace-template uids match, or when either connect type text is empty, or when both
    /// texts are equal. Connectors and equipment supply TraceTemplateUId and traces their own
    /// TemplateUId. For example, types "A" and "B" with uids 5 and 5 give true, while 5 and 7 give
    /// false. Objects of other subclasses keep uid 0, so two of them always pass the uid test.
    /// </summary>
    public static bool IsEnableConnectionTo(McDynPropObject2 obj1, McDynPropObject2 obj2)
    {
        if (obj1 is null || obj2 is null) { return false; }
        var prop1 = obj1.GetProperty("ConnectType");
        var prop2 = obj2.GetProperty("ConnectType");
        if (prop1 is null || prop2 is null) { return false; }
        var varone1 = prop1.GetValue();
        var varone2 = prop2.GetValue();
        if (varone1 is null || varone2 is null) { return false; }
        string sone1 = Util.ObjectToString(varone1);
        string sone2 = Util.ObjectToString(varone2);

        long tempLink1 = 0L;
        long tempLink2 = 0L;
        if (obj1 is McConnectorObj2)
        {
            tempLink1 = (obj1 as McConnectorObj2).TraceTemplateUId;
        }
        else if (obj1 is McEquipmentObj2)
        {
            tempLink1 = (obj1 as McEquipmentObj2).TraceTemplateUId;
        }
        else if (obj1 is McTraceObj2)
        {
            tempLink1 = obj1.TemplateUId;
        }
        if (obj2 is McConnectorObj2)
        {
            tempLink2 = (obj2 as McConnectorObj2).TraceTemplateUId;
        }
        else if (obj2 is McEquipmentObj2)
        {
            tempLink2 = (obj2 as McEquipmentObj2).TraceTemplateUId;
        }
        else if (obj2 is McTraceObj2)
        {
            tempLink2 = obj2.TemplateUId;
        }
        var bret = false;
        if (tempLink1 == tempLink2)
        {
            bret = true;
        }
        if ((sone1 == string.Empty) || (sone2 == string.Empty) || sone1 == sone2)
        {
            bret = true;
        }
        return bret;
    }

    #region IMcDynamicProperties Members

    /// <summary>
    /// Builds the list for the property grid. It takes the stored properties minus hidden ones,
    /// adds the volatile set, gives each item its editor, converter and tag, records internal
    /// names, refreshes take clients, and sorts by tag. For McLibPropertySource, options that do
    /// not apply to the chosen control and data type are hidden. The list is new on each call, but
    /// its stored items are the live property objects.
    /// </summary>
    public ICollection<McDynamicProperty> GetProperties()
    {
        List<McDynamicProperty> array = new List<McDynamicProperty>();
        var prefix = "SystemComboBox_";
        HashSet<string> hidden = null;
        if (this is McLibPropertySource)
        {
            //hide all not supported options
            hidden = new HashSet<string>();
            McDynPropertyImpl2 propCtrlType = null;
            if (m_mapDynProperties.TryGetValue("ctrlType", out propCtrlType))
            {
                // The comparison goes through the system key, because these properties hold
                // localized display strings.
                string valCtrlType = UserName2SystemKey((string)propCtrlType.Value);
                // For example, ctrlType "EditBox" hides ListItems, fixed and maxCount, and a
                // ComboBox marked fixed hides maxCount, min and max.
                if (valCtrlType != "ComboBox")
                {
                    hidden.Add("ListItems");
                    hidden.Add("fixed");
                    hidden.Add("maxCount");
                }
                else
                {
                    McDynPropertyImpl2 propIsFixed = null;
                    if (m_mapDynProperties.TryGetValue("fixed", out propIsFixed))
                    {
                        if ((bool)propIsFixed.Value)
                        {
                            hidden.Add("maxCount");
                            hidden.Add("min");
                            hidden.Add("max");
                        }
                    }
                }
            }
            McDynPropertyImpl2 propDataType = null;
            if (m_mapDynProperties.TryGetValue("dataType", out propDataType))
            {
                string valDataType = UserName2SystemKey((string)propDataType.Value);
                // For example, dataType "int" keeps min and max but hides both measure keys, while
                // "real" with category Undefined hides only measureUnit.
                if (valDataType != "int" && valDataType != "real")
                {
                    hidden.Add("min");
                    hidden.Add("max");
                }
                if (valDataType != "real")
                {
                    hidden.Add("measureCategory");
                    hidden.Add("measureUnit");
                }
                else
                {
                    McDynPropertyImpl2 propMeasureCat = null;
                    if (m_mapDynProperties.TryGetValue("measureCategory", out propMeasureCat))
                    {
                        string valMeasureCat = UserName2SystemKey((string)propMeasureCat.Value);
                        if (valMeasureCat == MeasureCategory.Undefined.ToString())
                        {
                            hidden.Add("measureUnit");
                        }
                    }
                }
            }
        }
        //with ready properties
        foreach (var info in m_mapDynProperties.Values)
        {
            if (hidden is not null && hidden.Contains(info.Name)) { continue; }
            // CustomName is always left out of this list. GetProperty("Name") reaches it instead.
            if (info.Name == "CustomName")
            {
                continue;
            }
            //hide system properties when shown in a form
            if (IntPtr.Zero != m_Handle && (info.Name.StartsWith(prefix) || info.Name == "SystemEditBox_order"))
            {
                continue;
            }
            //hide ConnectType for equipment with children
            if (info.Name == "ConnectType")
            {
                if (this is not McTraceObj2)
                {
                    if (this is McEquipmentObj2)
                    {
                        if (DbEntity.ChildrenIds.Count > 0)
                        {
                            continue;
                        }
                    }
                }
            }
            //show ExistedLinks only if project is opened
            if (info.Name == "ExistedLinks")
            {
                // ExistedLinks is dropped outside a project, on traces, on equipment with
                // children, without an active network manager or form handle, and when the
                // scheme's link data is not valid.
                if (DbEntity.ProjectNode is null || this is McTraceObj2 || this is McEquipmentObj2 && DbEntity.ChildrenIds.Count != 0)
                {
                    continue;
                }
                var netMgr = Main.NetSwitcher.ActiveManager;
                if (netMgr is null || IntPtr.Zero == m_Handle || !netMgr.MgrScheme.adIsValidLinksData)
                {
                    continue;
                }
            }
            //show AttachToTrace by user only
            if (info.Name == ("AttachToTrace"))
            {
                // The stored AttachToTrace is dropped here. MakeVolatileProperties adds a text
                // copy with a choice list for equipment and unparented connectors.
                continue;
            }
            array.Add(info);
        }
        var dynAdds = MakeVolatileProperties();
        array.AddRange(dynAdds);
        // The foreach cast requires every item to be a McDynPropertyImpl2, which holds for both
        // stored and volatile properties. UpdatePropertyTag recomputes tags here, so a tag passed
        // to AddProperty does not survive into the sort order.
        foreach (McDynPropertyImpl2 info in array)
        {
            //set editor
            SetPropertyEditor(info);
            //set converter
            SetPropertyConverter(info);
            //update tag
            UpdatePropertyTag(info);
            //store internal
            if (McDynPropertyImpl2.DependTypes.Internal == info.Depend)
            {
                StoreInternalName(info.Name);
            }
            //update taked destination
            UpdatePropertyTakeClient(info);
        }
        // List.Sort is not stable, so properties with equal tags, such as several at 1000000, can
        // come out in any order.
        array.Sort(ComparePropertiesByTag);
        return array;
    }

    /// <summary>
    /// Creates fresh, unsaved properties on each call. For traces it adds the linetype list, one
    /// property per linetype parameter, read-only Length, OffsetStep and Directional. It adds
    /// TemplateCmd when that is shown, TemplateTrace for connectors and childless equipment, and an
    /// AttachToTrace choice list modelled on the stored one. All of them end up Internal and
    /// Volatile, and GetVolatileValue supplies their live values by name.
    /// </summary>
    internal List<McDynamicProperty> MakeVolatileProperties()
    {
        List<McDynamicProperty> array = new List<McDynamicProperty>();
        string objGroup = Resources.IDS_OBJECT_PARAMETERS;
        if (this is McTraceObj2)
        {
            //specific properties
            McTraceObj2 objTrace = this as McTraceObj2;
            //line type
            string sLenUnit = string.Empty;
            // With a measure linetype, the drawing's default linear unit string is appended to
            // linear parameter labels, as in the parameter name followed by ", " and the unit.
            if (objTrace.IsMeasureLinetype())
            {
                var eCat = MeasureCategory.Linear;
                var eName = new DocumentDefaultsImpl().getUnitName(eCat);
                sLenUnit = UnitUtils.GetUnitString(eCat, eName);
            }
            string sCatLT = objGroup;
            string sNmLT = Resources.IDS_LINETYPE;
            // When a library node exists for "SystemComboBox_linetype", its display and group
            // names are used for CustomLT, so the trace linetype is labelled like the system
            // linetype property.
            long prId = Main.XLibrary.GetPropertyTag4SystemName("SystemComboBox_linetype");
            if (-1 != prId)
            {
                var xnode = Main.XLibrary.GetLibraryNode(prId);
                if (xnode is not null)
                {
                    sNmLT = xnode.DisplayName;
                    sCatLT = xnode.GroupName;
                }
            }
            // CustomLT starts from the assist's linetype code with an empty list.
            // SetPropertyConverter then gives it the linetype list converter.
            McDynPropertyImpl2 prop1 = new McDynPropertyImpl2(this, sCatLT, "CustomLT", sNmLT, objTrace.Assist.Linetype, false, new List<object>().ToArray());
            prop1.IsFixedList = true;
            array.Add(prop1);

            var paramList = objTrace.Assist.Parameters;
            if (paramList.Count > 0)
            {
                string category = Resources.IDS_LINETYPE_PARAMETERS;
                for (var i = 0; i < paramList.Count; i++)
                {
                    LinetypeParameter param = paramList[i];
                    string sSysParamName = objTrace.Assist.GetParamSystemName(param.typeParam);
                    string sUsrParamName = objTrace.Assist.GetParamLocalName(param.typeParam);
                    McDynPropertyImpl2 propPrm = new McDynPropertyImpl2(this, category, sSysParamName, sUsrParamName, param.Value, false);
                    if (MeasureParameterTypes.Color == param.typeMeasure)
                    {
                        propPrm.IsFixedList = true;
                        propPrm.SetConverter(new Pelvira.ComponentModel.ColorConverter());
                    }
                    else if (MeasureParameterTypes.LineWeight == param.typeMeasure)
                    {
                        propPrm.IsFixedList = true;
                        propPrm.SetConverter(new Pelvira.ComponentModel.LineWeightConverter());
                    }
                    else if (MeasureParameterTypes.TextStyle == param.typeMeasure)
                    {
                        propPrm.SubValuesList = new List<object>();
                        List<string> stylesnames = McObjectManager.CurrentStyle.GetTextStyles();
                        foreach (string name in stylesnames)
                        {
                            propPrm.SubValuesList.Add(name);
                        }
                        propPrm.IsFixedList = true;
                    }
                    else if (MeasureParameterTypes.TextVertAlign == param.typeMeasure)
                    {
                        var converter = new McVertTextAlignTypeConverter();
                        propPrm.Value = converter.ConvertTo(null, System.Globalization.CultureInfo.InvariantCulture, param.Value, typeof(string));
                        propPrm.SubValuesList = new List<object>();
                        propPrm.SubValuesList.Add(Resources.IDS_TOP);
                        propPrm.SubValuesList.Add(Resources.IDS_CENTER);
                        propPrm.SubValuesList.Add(Resources.IDS_BOTTOM);
                        propPrm.SetConverter(converter);
                        propPrm.IsFixedList = true;
                    }
                    else if (MeasureParameterTypes.TextHorzAlign == param.typeMeasure)
                    {
                        var converter = new McHorzTextAlignTypeConverter();
                        propPrm.Value = converter.ConvertTo(null, System.Globalization.CultureInfo.InvariantCulture, param.Value, typeof(string));
                        propPrm.SubValuesList = new List<object>();
                        propPrm.SubValuesList.Add(Resources.IDS_LEFT);
                        propPrm.SubValuesList.Add(Resources.IDS_CENTER);
                        propPrm.SubValuesList.Add(Resources.IDS_RIGHT);
                        propPrm.SetConverter(converter);
                        propPrm.IsFixedList = true;
                    }
                    else if (MeasureParameterTypes.Linear_Measure == param.typeMeasure)
                    {
                        // Linear parameter values are shown divided by DScale. For example, 50
                        // with DScale 100 shows 0.5.
                        propPrm.Value = (double)propPrm.Value / DbEntity.DScale;
                        if (sLenUnit != string.Empty)
                        {
                            propPrm.SetDisplayName(sUsrParamName + ", " + sLenUnit);
                        }
                    }
                    array.Add(propPrm);
                }
            }
            //length
            McDynPropertyImpl2 propLen = new McDynPropertyImpl2(this, objGroup, "Length", Resources.IDS_LENGTH, 0.0, true);
            propLen.SetUnitCategory(MeasureCategory.Linear);
            propLen.SetUnitName(Pelvira.Units.Name.Default);
            array.Add(propLen);
            //offset
            string offsetUnit = Resources.IDS_OFFSET_STEP;
            McDynPropertyImpl2 propOffset = new McDynPropertyImpl2(this, objGroup, "OffsetStep", offsetUnit, 0.0, false);
            array.Add(propOffset);
            //directional
            McDynPropertyImpl2 propAssocEdge = new McDynPropertyImpl2(this, objGroup, "Directional", Resources.IDS_DIRECTIONAL_TRACE, objTrace.Directional);
            array.Add(propAssocEdge);
        }

        //update template properties list
        bool bShowFlag = IntPtr.Zero == m_Handle || !this.DbEntity.ParentId.IsNull;
        if (!bShowFlag && IntPtr.Zero != m_Handle)
        {
            var control = Control.FromHandle(m_Handle) as UniversalObjectTemplateForm;
            if (control is not null)
            {
                if (UniversalObjectTemplateForm.TaskModes.EditObjects == control.TaskMode)
                {
                    bShowFlag = true;
                }
            }
        }
        //don't send 'TemplateCmd' property to librarian
        if (bShowFlag && this is McLibPropertySource)
        {
            bShowFlag = false;
        }
        if (bShowFlag)
        {
            McDynamicProperty prop = new McDynPropertyImpl2(this, objGroup, "TemplateCmd", Resources.IDS_TEMPLATE, string.Empty, false);
            ((McDynPropertyImpl2)prop).IsFixedList = true;
            array.Add(prop);
        }

        // TemplateTrace is offered on every connector, and on equipment only while it has no
        // children.
        if ((this is McConnectorObj2) || (this is McEquipmentObj2 && DbEntity.ChildrenIds.Count == 0))
        {
            McDynPropertyImpl2 propTrace = new McDynPropertyImpl2(this, objGroup, "TemplateTrace", Resources.IDS_TRACE_TEMPLATE, string.Empty, false);
            propTrace.IsFixedList = true;
            array.Add(propTrace);
        }
        if (this is McEquipmentObj2 || (this is McConnectorObj2 && DbEntity.ParentId.IsNull))
        {
            McDynPropertyImpl2 propFromMem = null;
            if (m_mapDynProperties.TryGetValue("AttachToTrace", out propFromMem))
            {
                // The copy keeps the stored property's category, names and converter, but it
                // starts as an empty string with three localized choices, so the grid edits it as
                // text. The enum value stays in the stored property.
                McDynPropertyImpl2 propAttachToTrace = new McDynPropertyImpl2(this, propFromMem.Category, propFromMem.Name, propFromMem.DisplayName, string.Empty, false);
                propAttachToTrace.SubValuesList = new List<object>();
                propAttachToTrace.SubValuesList.Add(Resources.IDS_NO);
                propAttachToTrace.SubValuesList.Add(Resources.IDS_AXIS);
                propAttachToTrace.SubValuesList.Add(Resources.IDS_EDGE);
                propAttachToTrace.IsFixedList = true;
                propAttachToTrace.SetConverter(propFromMem.Converter);
                array.Add(propAttachToTrace);
            }
        }

        // Every created property is marked Internal and Volatile. GetVolatileValue returns 0 for
        // any property that lacks the Volatile flag.
        foreach (McDynPropertyImpl2 prop in array)
        {
            prop.Depend = McDynPropertyImpl2.DependTypes.Internal;
            prop.Volatile = true;
        }

        return array;
    }

    /// <summary>
    /// Computes the live value of a volatile property by name, from the entity, the trace or the
    /// stored properties. Null or non-volatile input gives 0, and a name that matches nothing gives
    /// an empty string.
    /// </summary>
    internal object GetVolatileValue(McDynPropertyImpl2 prop)
    {
        if (prop is null || !prop.Volatile)
        {
            return 0;
        }
        if (prop.Name == "CustomLT")
        {

            // CustomLT holds either a linetype name or a LineTypes code. A string value, or the
            // code -1, means a named linetype, and the entity's LineTypeName is returned. Any
            // other code is mapped to a name by McTraceObj2.GetLinetypeName.
            if (prop.Value is string)
            {
                return DbEntity.LineTypeName;
            }
            if (prop.Value is int || prop.Value is LineTypes)
            {
                // Unboxing to int also works for a boxed LineTypes, because the runtime allows an
                // enum box to be unboxed as its underlying integer type.
                LineTypes clt = (LineTypes)((int)prop.Value);
                if (-1 == ((int)clt))
                {
                    return DbEntity.LineTypeName;
                }
                return McTraceObj2.GetLinetypeName(clt);
            }
        }
        else if (prop.Name == "SystemComboBox_layer")
        {
            return DbEntity.Layer;
        }
        else if (prop.Name == "SystemComboBox_color")
        {
            return DbEntity.Color;
        }
        else if (prop.Name == "SystemComboBox_lineweight")
        {
            return DbEntity.LineWeight;
        }
        else if (prop.Name == "SystemComboBox_linetype")
        {
            return DbEntity.LineTypeName;
        }
        else if (prop.Name == "SystemEditBox_order")
        {
            return (int)ZOrder;
        }
        else if (prop.Name == "ExistedLinks")
        {
            RebuildLiveLinksValue(prop);
            return prop.Value;
        }
        else if (prop.Name == "Length")
        {
            if (this is McTraceObj2)
            {
                return (this as McTraceObj2).Assist.Polyline.Length;
            }
        }
        else if (prop.Name == "OffsetStep")
        {
            if (this is McTraceObj2)
            {
                // The stored step is converted for display: multiplied by DScale for measure
                // linetypes, otherwise divided by Scale. For example, step 2 with DScale 100 shows
                // 200, and step 2 with Scale 4 shows 0.5.
                double dVal = (this as McTraceObj2).OffsetStep;
                if ((this as McTraceObj2).IsMeasureLinetype())
                {
                    dVal = dVal * DbEntity.DScale;
                }
                else
                {
                    dVal = dVal / DbEntity.Scale;
                }
                return dVal;
            }
        }
        else if (prop.Name == "Directional")
        {
            if (this is McTraceObj2)
            {
                return (this as McTraceObj2).Directional;
            }
        }
        else if (prop.Name == "TemplateCmd")
        {
            // When only the uid is known, the name is looked up among the cached templates of the
            // default class filter and assigned through TemplateName, which also renames
            // CustomName. A match at index 0 is not used here.
            if (TemplateName == string.Empty && TemplateUId != 0)
            {
                DbTypeTemplates info = null;
                if (Main.mapDbTemplates.TryGetValue(GetDefaultClassFilter(), out info))
                {
                    var indTpl = info.ListTemplateUIDs.IndexOf(TemplateUId);
                    if (indTpl > 0)
                    {
                        TemplateName = info.ListTemplateNames[indTpl];
                    }
                }
            }
            string sShowed = TemplateName;
            if (sShowed == string.Empty)
            {
                // With no template name, the localized "no template" text is shown instead of an
                // empty cell.
                sShowed = Resources.IDS_NO_TEMPLATE;
            }
            return sShowed;
        }
        else if (prop.Name == "TemplateTrace")
        {
            string sShowed = string.Empty;
            if (this is McConnectorObj2) { sShowed = (this as McConnectorObj2).TraceTemplateName; }
            else if (this is McEquipmentObj2) { sShowed = (this as McEquipmentObj2).TraceTemplateName; }
            if (sShowed == string.Empty)
            {
                sShowed = Resources.IDS_NO_TEMPLATE;
            }
            return sShowed;
        }
        else if (prop.Name == "AttachToTrace")
        {
            McDynPropertyImpl2 pAttach = null;
            // The stored enum is returned as its text through the converter. With no stored
            // property or no converter, the method falls through to the empty string.
            if (m_mapDynProperties.TryGetValue("AttachToTrace", out pAttach))
            {
                if (pAttach.Converter is not null)
                {
                    return pAttach.Converter.ConvertTo(null, System.Globalization.CultureInfo.InvariantCulture, pAttach.Value, typeof(string));
                }
            }
        }
        else if (this is McTraceObj2)
        {
            //specific properties
            McTraceObj2 objTrace = this as McTraceObj2;
            //parameters
            var paramList = objTrace.Assist.Parameters;
            if (paramList.Count > 0)
            {
                for (var i = 0; i < paramList.Count; i++)
                {
                    LinetypeParameter param = paramList[i];
                    string sSysParamName = objTrace.Assist.GetParamSystemName(param.typeParam);
                    if (prop.Name == sSysParamName)
                    {
                        if (MeasureParameterTypes.TextVertAlign == param.typeMeasure)
                        {
                            var converter = new McVertTextAlignTypeConverter();
                            return converter.ConvertTo(null, System.Globalization.CultureInfo.InvariantCulture, param.Value, typeof(string));
                        }
                        if (MeasureParameterTypes.TextHorzAlign == param.typeMeasure)
                        {
                            var converter = new McHorzTextAlignTypeConverter();
                            return converter.ConvertTo(null, System.Globalization.CultureInfo.InvariantCulture, param.Value, typeof(string));
                        }
                        if (MeasureParameterTypes.Linear_Measure == param.typeMeasure)
                        {
                            return (double)param.Value / DbEntity.DScale;
                        }
                        return param.Value;
                    }
                }
            }
        }
        return string.Empty;
    }

    public ICollection<McDynamicProperty> GetProperties(out bool exclusive)
    {
        // Sets exclusive to true on every call, then returns the full GetProperties list.
        exclusive = true;
        return GetProperties();
    }


    /// <summary>
    /// Looks up stored properties only, so volatile names are not found here. If no stored property
    /// is called "Name", that name returns the CustomName property after its value is overwritten
    /// with the template name or, when that is empty, the localized type name. The lookup therefore
    /// changes CustomName as a side effect.
    /// </summary>
    public McDynamicProperty GetProperty(string name)
    {
        McDynPropertyImpl2 prop = null;
        if (m_mapDynProperties.TryGetValue(name, out prop))
        {
            return prop;
        }
        if (name == "Name")
        {
            if (m_mapDynProperties.TryGetValue("CustomName", out prop))
            {
                if (TemplateName != string.Empty)
                {
                    prop.Value = TemplateName;
                }
                else
                {
                    prop.Value = GetObjectLocalName(this.ClassID);
                }
                return prop;
            }
        }
        return null;
    }

    /// <summary>
    /// Falls back to a freshly built volatile list, so a volatile name returns a new instance on
    /// every call.
    /// </summary>
    internal McDynamicProperty GetProperty(PropertyDescriptor propDescr)
    {
        if (propDescr is null) { return null; }
        McDynamicProperty prop = GetProperty(propDescr.Name);
        if (prop is not null) { return prop; }
        List<McDynamicProperty> volatiles = MakeVolatileProperties();
        foreach (var p in volatiles)
        {
            if (p.Name == propDescr.Name) { return p; }
        }
        return null;
    }


    /// <summary>
    /// Keeps any existing editor. Otherwise, editable points and vectors get a button editor, and
    /// the string properties ExistedLinks, ListItems and table get button, list-items and
    /// table-items editors. Returns whether an editor is now set. property.Value must be non-null,
    /// because its runtime type is read.
    /// </summary>
    private bool SetPropertyEditor(McDynPropertyImpl2 property)
    {
        if (property.GetEditor() is not null)
        {
            return true;
        }
        var t = property.Value.GetType();
        if (t == typeof(Point3d))
        {
            if (!property.IsReadOnly)
            {
                property.SetEditor(new McDynButtonEditor());
            }
        }
        else if (t == typeof(Vector3d))
        {
            if (!property.IsReadOnly)
            {
                property.SetEditor(new McDynButtonEditor());
            }
        }
        else if (t == typeof(String))
        {
            if (property.Name == "ExistedLinks")
            {
                property.SetEditor(new McDynButtonEditor());
            }
            else if (property.Name == "ListItems")
            {
                property.SetEditor(new McDynListItemsEditor());
            }
            else if (property.Name == "table")
            {
                property.SetEditor(new McDynTableItemsEditor());
            }
        }
        return null != property.GetEditor();
    }

    /// <summary>
    /// Keeps any existing converter. Otherwise it picks one by value type (point or vector), then
    /// by name: CustomLT with a list, the four system comboboxes, and AttachToTrace. Later checks
    /// overwrite earlier ones, so a Point3d value named AttachToTrace ends up with the attach
    /// converter. Value must be non-null.
    /// </summary>
    private bool SetPropertyConverter(McDynPropertyImpl2 property)
    {
        if (property.Converter is not null)
        {
            return true;
        }
        var t = property.Value.GetType();
        if (t == typeof(Point3d))
        {
            property.SetConverter(new McDynPoint3dTypeConverter());
        }
        else if (t == typeof(Vector3d))
        {
            property.SetConverter(new McDynVector3dTypeConverter());
        }
        if (property.SubValuesList is not null && "CustomLT" == property.Name)
        {
            property.SetConverter(new McDynLinetypeListTypeConverter());
        }
        var prefix = "SystemComboBox_";
        if (property.Name.StartsWith(prefix))
        {
            if (property.Name == ("SystemComboBox_layer"))
            {
                property.SetConverter(new Pelvira.ComponentModel.LayerConverter());
            }
            else if (property.Name == ("SystemComboBox_color"))
            {
                property.SetConverter(new Pelvira.ComponentModel.ColorConverter());
            }
            else if (property.Name == ("SystemComboBox_lineweight"))
            {
                property.SetConverter(new Pelvira.ComponentModel.LineWeightConverter());
            }
            else if (property.Name == ("SystemComboBox_linetype"))
            {
                property.SetConverter(new Pelvira.ComponentModel.LineTypeConverter());
            }
        }
        if ("AttachToTrace" == property.Name)
        {
            property.SetConverter(new McAttachToTraceTypeConverter());
        }
        return null != property.Converter;
    }

    virtual public bool AddProperty(McDynPropertyImpl2 propNew)
    {
        // Tag 0 lets UpdatePropertyTag choose the tag.
        return AddProperty(propNew, 0);
    }

    /// <summary>
    /// Rejects null, the linetype combobox on traces, the order property on connectors that have a
    /// parent, and duplicate names, and then needs TryModify. An Internal name joins the shared
    /// name set before any rejection is checked. A property with a sub-value list, a table name and
    /// an index of 0 or more becomes a sync column: its table entry is created with that index or
    /// extended, and its dependency is forced to SyncColumn. Returns true only when the property is
    /// added.
    /// </summary>
    virtual public bool AddProperty(McDynPropertyImpl2 propNew, Int64 Tag)
    {
        if (propNew is null) { return false; }
        if (McDynPropertyImpl2.DependTypes.Internal == propNew.Depend)
        {
            StoreInternalName(propNew.Name);
        }
        if (this is McTraceObj2)
        {
            if ((propNew.Name == "SystemComboBox_linetype"))
            {
                return false;
            }
        }
        else if (this is McConnectorObj2)
        {
            if (!DbEntity.ParentId.IsNull)
            {
                if ((propNew.Name == "SystemEditBox_order"))
                {
                    return false;
                }
            }
        }
        if (m_mapDynProperties.ContainsKey(propNew.Name))
        {
            return false;
        }
        if (!TryModify()) { return false; }
        propNew.Owner = this;
        propNew.Tag = Tag;
        // An explicit tag of 1 or more is kept, and anything lower is replaced from the tag
        // tables.
        if (propNew.Tag < 1)
        {
            UpdatePropertyTag(propNew);
        }

        if ((propNew.SubValuesList is not null) && (propNew.TableName is not null) && (0 <= propNew.TableSyncIndex))
        {
            m_mapSyncColumn2Table[propNew.Name] = propNew.TableName;
            McTableColumnSyncData tablesync = null;
            if (m_mapTableName2SyncColumns.TryGetValue(propNew.TableName, out tablesync))
            {
                // A column name already listed for the table is not added a second time, and an
                // existing table keeps its earlier sync index.
                if (-1 == tablesync.ColumnNames.IndexOf(propNew.Name))
                {
                    tablesync.ColumnNames.Add(propNew.Name);
                }
            }
            else
            {
                McTableColumnSyncData tablesyncnew = new McTableColumnSyncData();
                tablesyncnew.NameTable = propNew.TableName;
                //for taker's clients synchronization by external index
                tablesyncnew.SyncIndex = propNew.TableSyncIndex;
                tablesyncnew.ColumnNames.Add(propNew.Name);
                m_mapTableName2SyncColumns[propNew.TableName] = tablesyncnew;
            }
            propNew.Depend = McDynPropertyImpl2.DependTypes.SyncColumn;
        }

        m_mapDynProperties.Add(propNew.Name, propNew);
        return true;
    }

    /// <summary>
    /// Replaces or adds by name with no TryModify, no tag and no sync or internal-name bookkeeping.
    /// </summary>
    internal bool InternalSetProperty(McDynPropertyImpl2 prop)
    {
        if (prop is null) { return false; }
        m_mapDynProperties[prop.Name] = prop;
        return true;
    }

    /// <summary>
    /// Removes by name after TryModify. The take and sync maps are not touched, so a removed source
    /// or column stays listed there.
    /// </summary>
    virtual public bool RemoveProperty(string name)
    {
        McDynPropertyImpl2 prop = null;
        if (!m_mapDynProperties.TryGetValue(name, out prop))
        {
            return false;
        }
        if (!TryModify()) { return false; }
        prop = null;
        m_mapDynProperties.Remove(name);
        return true;
    }

    /// <summary>
    /// Removes the five system properties, clears the entity's layer name, sets color, lineweight
    /// and linetype to ByLayer, and sets ZOrder to 5001.0. Returns false only when TryModify
    /// refuses.
    /// </summary>
    virtual public bool RemoveSystemProperties()
    {
        if (!TryModify()) { return false; }
        RemoveProperty("SystemComboBox_layer");
        RemoveProperty("SystemComboBox_color");
        RemoveProperty("SystemComboBox_lineweight");
        RemoveProperty("SystemComboBox_linetype");
        RemoveProperty("SystemEditBox_order");
        DbEntity.Layer = String.Empty;
        DbEntity.Color = Pelvira.Constants.Colors.ByLayer;
        DbEntity.LineWeight = Pelvira.Constants.LineWeights.ByLayer;
        DbEntity.LineType = Pelvira.Constants.LineTypes.ByLayer;
        ZOrder = 5001.0;
        return true;
    }

    /// <summary>
    /// Removes every property whose dependency is not Internal, which includes Taker and SyncColumn
    /// properties. The keys are collected first because a Dictionary cannot be changed while it is
    /// enumerated. The return value is the number of keys collected.
    /// </summary>
    virtual public int RemoveCustomProperties()
    {
        if (!TryModify()) { return 0; }
        List<string> lKeys = new List<string>();
        var eDP = m_mapDynProperties.GetEnumerator();
        while (eDP.MoveNext())
        {
            if (McDynPropertyImpl2.DependTypes.Internal != eDP.Current.Value.Depend)
            {
                lKeys.Add(eDP.Current.Key);
            }
        }
        foreach (var key in lKeys)
        {
            RemoveProperty(key);
        }
        return lKeys.Count;
    }

    /// <summary>
    /// Forgets every take link. Client properties keep their read-only flag and Taker dependency
    /// until they are changed some other way.
    /// </summary>
    virtual public bool ClearTakeData()
    {
        if (!TryModify()) { return false; }
        m_mapTakeClient2Source.Clear();
        m_mapTakeSource2Client.Clear();
        return true;
    }

    /// <summary>
    /// A category counts as custom unless it is the network or the object parameter group. Null
    /// does not count as custom.
    /// </summary>
    protected bool IsCustomProperty(string sCategoryName)
    {
        if (sCategoryName is null) { return false; }
        return (sCategoryName != Resources.IDS_NETWORK_PARAMETERS && sCategoryName != Resources.IDS_OBJECT_PARAMETERS);
    }

    /// <summary>
    /// Only custom-category properties other than CustomLT qualify. Erase always applies. A
    /// relation change needs a stored property that is not Internal. Setting a taker needs at least
    /// one possible source, and removing one needs an existing take link.
    /// </summary>
    public bool IsOperationReady(PropertyDescriptor propDescr, McPropOperation typeOp)
    {
        if (propDescr is null) { return false; }
        if (!IsCustomProperty(propDescr.Category)) { return false; }
        if ("CustomLT" == propDescr.Name) { return false; }
        if (McPropOperation.op_eraseSel == typeOp) { return true; }
        if (McPropOperation.op_setRelationNone == typeOp ||
            McPropOperation.op_setRelationSingle == typeOp ||
            McPropOperation.op_setRelationDouble == typeOp)
        {
            var propMem = GetProperty(propDescr.Name) as McDynPropertyImpl2;
            if (propMem is null) { return false; }
            if (McDynPropertyImpl2.DependTypes.Internal == propMem.Depend) { return false; }
            return true;
        }
        if (McPropOperation.op_setValueTaker == typeOp)
        {
            List<McDynamicProperty> listVols = null;
            List<McDynamicProperty> listSrcs = null;
            return IsPropertyPossibleTaker(propDescr, out listVols, out listSrcs);
        }
        if (McPropOperation.op_offValueTaker == typeOp)
        {
            return IsPropertyTakeClient(propDescr.Name);
        }
        return false;
    }

    /// <summary>
    /// Applies erase and relation operations to a stored property after TryModify. Taker operations
    /// return false here, since MakeTakerProperty and OffTakerProperty do that work. Erase removes
    /// the name only from the property dictionary, not from the take or sync maps.
    /// </summary>
    public bool OperateDynProperty(PropertyDescriptor propDescr, McPropOperation typeOp)
    {
        if (propDescr is null) { return false; }
        var propMem = GetProperty(propDescr.Name) as McDynPropertyImpl2;
        if (propMem is null) { return false; }
        if (!TryModify()) { return false; }
        if (McPropOperation.op_eraseSel == typeOp)
        {
            m_mapDynProperties.Remove(propDescr.Name);
        }
        else if (McPropOperation.op_setRelationNone == typeOp)
        {
            propMem.Depend = McDynPropertyImpl2.DependTypes.None;
        }
        else if (McPropOperation.op_setRelationSingle == typeOp)
        {
            propMem.Depend = McDynPropertyImpl2.DependTypes.Double;
        }
        else if (McPropOperation.op_setRelationDouble == typeOp)
        {
            propMem.Depend = McDynPropertyImpl2.DependTypes.Double;
        }
        else
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// A source must not be a Taker or a registered take client, and it must have the same
    /// PropertyType as the client.
    /// </summary>
    private bool IsPropertyPossibleTakeSource(McDynPropertyImpl2 propSource, McDynPropertyImpl2 propClient)
    {
        if (propSource is null || propClient is null)
        {
            return false;
        }
        if (McDynPropertyImpl2.DependTypes.Taker == propSource.Depend)
        {
            return false;
        }
        if (propSource.PropertyType != propClient.PropertyType)
        {
            return false;
        }
        if (IsPropertyTakeClient(propSource.Name))
        {
            return false;
        }
        return true;
    }

    public bool IsPropertyTakeSource(string nameSource)
    {
        if (m_mapTakeSource2Client.ContainsKey(nameSource))
        {
            return true;
        }
        return false;
    }

    public bool IsPropertyTakeClient(string nameClient)
    {
        if (m_mapTakeClient2Source.ContainsKey(nameClient))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the client's source name, or empty when the name is not a client.
    /// </summary>
    public string GetPropertyTakeSource(string nameClient)
    {
        string value = null;
        if (m_mapTakeClient2Source.TryGetValue(nameClient, out value))
        {
            return value;
        }
        return string.Empty;
    }

    /// <summary>
    /// The descriptor must be writable and of a type McSimpleTypeBox supports. The target property
    /// is found among stored or volatile properties and must have no converter and a standard value
    /// type other than None. Every stored property except CustomName, and every volatile one, is
    /// then tested as a source. Returns true when any candidate was found, with the candidates in
    /// listTakeSourceProps and the volatile list in listVolatileProps.
    /// </summary>
    public bool IsPropertyPossibleTaker(PropertyDescriptor propDescr, out List<McDynamicProperty> listVolatileProps, out List<McDynamicProperty> listTakeSourceProps)
    {
        listVolatileProps = null;
        listTakeSourceProps = null;
        if (propDescr is null) { return false; }
        if (propDescr.IsReadOnly) { return false; }
        if (!McSimpleTypeBox.IsSupportedType(propDescr.PropertyType)) { return false; }
        McDynPropertyImpl2 prop = null;
        if (!m_mapDynProperties.TryGetValue(propDescr.Name, out prop))
        {
            if (listTakeSourceProps is null)
            {
                listVolatileProps = MakeVolatileProperties();
            }
            for (Int32 n = listVolatileProps.Count, iVol = 0; iVol < n; iVol++)
            {
                if (listVolatileProps[iVol].Name == propDescr.Name)
                {
                    prop = listVolatileProps[iVol] as McDynPropertyImpl2;
                    break;
                }
            }
        }
        if (prop is null)
        {
            return false;
        }
        if (prop.Converter is not null ||
            McDynamicProperty.StandardValueTypeEnum.None == prop.GetStandardValueType()
            )
        {
            return false;
        }
        var eProp = m_mapDynProperties.GetEnumerator();
        while (eProp.MoveNext())
        {
            if (eProp.Current.Value.Name == "CustomName")
            {
                continue;
            }
            if (IsPropertyPossibleTakeSource(eProp.Current.Value, prop))
            {
                if (listTakeSourceProps is null)
                {
                    listTakeSourceProps = new List<McDynamicProperty>();
                }
                listTakeSourceProps.Add(eProp.Current.Value);
            }
        }
        if (listVolatileProps is null)
        {
            listVolatileProps = MakeVolatileProperties();
        }
        for (Int32 n = listVolatileProps.Count, iVol = 0; iVol < n; iVol++)
        {
            var pvol = listVolatileProps[iVol];
            if (IsPropertyPossibleTakeSource(pvol as McDynPropertyImpl2, prop))
            {
                if (listTakeSourceProps is null)
                {
                    listTakeSourceProps = new List<McDynamicProperty>();
                }
                listTakeSourceProps.Add(pvol);
            }
        }
        return null != listTakeSourceProps;
    }

    /// <summary>
    /// Registers the link and copies the source's current value into the client through
    /// McSimpleTypeBox, then locks the client as a read-only Taker. A source that is already
    /// registered keeps its earlier cached value, and only its client set grows.
    /// </summary>
    public bool MakeTakerProperty(McDynPropertyImpl2 propClient, McDynPropertyImpl2 propSource)
    {
        if (propClient is null || propSource is null)
        {
            return false;
        }
        Object boxValue = propSource.GetValue();
        if (!m_mapTakeSource2Client.ContainsKey(propSource.Name))
        {
            m_mapTakeSource2Client[propSource.Name] = new McTakeClientData(boxValue);
        }
        m_mapTakeSource2Client[propSource.Name].ClientNames.Add(propClient.Name);
        m_mapTakeClient2Source[propClient.Name] = propSource.Name;
        propClient.SetValue(new McSimpleTypeBox(boxValue).GetBoxValue());
        propClient.SetReadOnly(true);
        propClient.Depend = McDynPropertyImpl2.DependTypes.Taker;
        return true;
    }

    /// <summary>
    /// Removes the client from both maps and drops the source entry when its last client goes. The
    /// client becomes writable again, with Internal dependency if its name is in the internal set
    /// and None otherwise.
    /// </summary>
    public bool OffTakerProperty(McDynPropertyImpl2 propClient)
    {
        if (propClient is null)
        {
            return false;
        }
        string sName = null;
        if (!m_mapTakeClient2Source.TryGetValue(propClient.Name, out sName))
        {
            return false;
        }
        if (m_mapTakeSource2Client.ContainsKey(sName))
        {
            HashSet<string> setClients = m_mapTakeSource2Client[sName].ClientNames;
            setClients.Remove(propClient.Name);
            if (setClients.Count == 0)
            {
                m_mapTakeSource2Client.Remove(sName);
            }
        }
        m_mapTakeClient2Source.Remove(propClient.Name);
        propClient.SetReadOnly(false);
        if (IsInternalName(propClient.Name))
        {
            propClient.Depend = McDynPropertyImpl2.DependTypes.Internal;
        }
        else
        {
            propClient.Depend = McDynPropertyImpl2.DependTypes.None;
        }
        return true;
    }

    public bool IsPropertySyncColumn(string nameProp)
    {
        if (m_mapSyncColumn2Table.ContainsKey(nameProp))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Applies template properties. After TryModify, every non-Internal property is removed. Each
    /// incoming property is then consumed by a subclass member, converted into an existing Internal
    /// property, skipped as untemplated, added, or copied into the existing property of that name.
    /// Subclass members include graphics, insert point, association and trace-template data on
    /// connectors and equipment, and linetype, offset, direction and parameters on traces. Returns
    /// how many were applied. An empty list, or an object with no properties yet, returns 0 with
    /// nothing done.
    /// </summary>
    virtual public int SetNewProperties(List<McDynPropertyImpl2> listNewProperties, bool bMcSerial)
    {
        if (listNewProperties is null || m_mapDynProperties is null) { return 0; }

        if (0 == listNewProperties.Count || 0 == m_mapDynProperties.Count) { return 0; }

        if (!TryModify()) { return 0; }
        RemoveCustomProperties();
        HashSet<String> setExludeNames = GetUntemplatedProperties();
        Int32 nCountSuccess = 0;
        for (int ip = 0; ip < listNewProperties.Count; ip++)
        {
            McDynPropertyImpl2 newProp = listNewProperties[ip];
            // TemplateGraphics arrives as Base64 text. bMcSerial selects the host's McEntity
            // format, otherwise BinaryFormatter restricted by CrazyBinder is used. A decode
            // failure is logged, and the property is still consumed without being counted.
            if (this is McEquipmentObj2)
            {
                if (newProp.Name == ("TemplateGraphics"))
                {
                    if (newProp.Value is string)
                    {
                        try
                        {
                            List<EntityGeometry> listGraphics = null;
                            if (bMcSerial)
                            {
                                object o = McEntity.DeserializeNewFromBase64String((string)newProp.Value);
                                var mcGraphics = o as McGraphicsObj;
                                if (mcGraphics is not null)
                                {
                                    listGraphics = mcGraphics.Graphics;
                                }
                            }
                            else
                            {
                                var binary = Convert.FromBase64String((string)newProp.Value);
                                var format = new BinaryFormatter();
                                format.Binder = new CrazyBinder();
                                var streamMem = new MemoryStream(binary);
                                listGraphics = (List<EntityGeometry>)format.Deserialize(streamMem);
                            }
                            if (listGraphics is not null)
                            {
                                (this as McEquipmentObj2).TemplateGraphics.Clear();
                                (this as McEquipmentObj2).TemplateGraphics = listGraphics;
                                nCountSuccess++;
                            }
                        }
                        catch (Exception e)
                        {
                            McContext.DebugOutputMessage(e);
                        }
                        continue;
                    }
                }
                else if (newProp.Name == ("InsertPoint"))
                {
                    if (newProp.Value is Point3d)
                    {
                        (this as McEquipmentObj2).InsertPoint = (Point3d)newProp.Value;
                        nCountSuccess++;
                        continue;
                    }
                }
                else if (newProp.Name == ("TemplateTrace"))
                {
                    // The trace template name is looked up among the cached templates of type 821.
                    // The uid is stored and counted even when no matching name is found.
                    if (newProp.Value is long)
                    {
                        (this as McEquipmentObj2).TraceTemplateUId = (Int64)newProp.Value;
                        {
                            Int32 nTraceType = 821;
                            DbTypeTemplates info = null;
                            if (Main.mapDbTemplates.TryGetValue(nTraceType, out info))
                            {
                                var nIndex = info.ListTemplateUIDs.IndexOf((Int64)newProp.Value);
                                if (nIndex > -1)
                                {
                                    (this as McEquipmentObj2).TraceTemplateName = info.ListTemplateNames[nIndex];
                                }
                            }
                            nCountSuccess++;
                            continue;
                        }
                    }
                }
            }
            else if (this is McConnectorObj2)
            {
                if (newProp.Name == ("TemplateGraphics"))
                {
                    if (newProp.Value is string)
                    {
                        try
                        {
                            List<EntityGeometry> listGraphics = null;
                            if (bMcSerial)
                            {
                                object o = McEntity.DeserializeNewFromBase64String((string)newProp.Value);
                                var mcGraphics = o as McGraphicsObj;
                                if (mcGraphics is not null)
                                {
                                    listGraphics = mcGraphics.Graphics;
                                }
                            }
                            else
                            {
                                var binary = Convert.FromBase64String((string)newProp.Value);
                                var format = new BinaryFormatter();
                                format.Binder = new CrazyBinder();
                                var streamMem = new MemoryStream(binary);
                                listGraphics = (List<EntityGeometry>)format.Deserialize(streamMem);
                            }
                            if (listGraphics is not null)
                            {
                                (this as McConnectorObj2).TemplateGraphics.Clear();
                                (this as McConnectorObj2).TemplateGraphics = listGraphics;
                                nCountSuccess++;
                            }
                        }
                        catch (Exception e)
                        {
                            McContext.DebugOutputMessage(e);
                        }
                        continue;
                    }
                }
                else if (newProp.Name == ("InsertPoint"))
                {
                    if (newProp.Value is Point3d)
                    {
                        (this as McConnectorObj2).InsertPoint = (Point3d)newProp.Value;
                        nCountSuccess++;
                        continue;
                    }
                }
                else if (newProp.Name == ("AssocParam"))
                {
                    if (newProp.Value is double)
                    {
                        McGeomParam gp = (this as McConnectorObj2).Param;
                        gp.Param = (double)newProp.Value;
                        (this as McConnectorObj2).Param = gp;
                        nCountSuccess++;
                        continue;
                    }
                }
                else if (newProp.Name == ("AssocGSMarker"))
                {
                    if (newProp.Value is Int32)
                    {
                        McGeomParam gp = (this as McConnectorObj2).Param;
                        gp.GSMarker = (Int32)newProp.Value;
                        (this as McConnectorObj2).Param = gp;
                        nCountSuccess++;
                        continue;
                    }
                }
                else if (newProp.Name == ("AssocData"))
                {
                    if (newProp.Value is long)
                    {
                        McGeomParam gp = (this as McConnectorObj2).Param;
                        gp.Data = (Int64)newProp.Value;
                        (this as McConnectorObj2).Param = gp;
                        nCountSuccess++;
                        continue;
                    }
                }
                else if (newProp.Name == ("AssocFreeXAngle"))
                {
                    if (newProp.Value is double)
                    {
                        (this as McConnectorObj2).AssocFreeXAngle = (double)newProp.Value;
                        nCountSuccess++;
                        continue;
                    }
                }
                else if (newProp.Name == ("AssocFreeNAngle"))
                {
                    if (newProp.Value is double)
                    {
                        (this as McConnectorObj2).AssocFreeNormalAngle = (double)newProp.Value;
                        nCountSuccess++;
                        continue;
                    }
                }
                else if (newProp.Name == ("TemplateTrace"))
                {
                    if (newProp.Value is long)
                    {
                        (this as McConnectorObj2).TraceTemplateUId = (Int64)newProp.Value;
                        {
                            Int32 nTraceType = 821;
                            DbTypeTemplates info = null;
                            if (Main.mapDbTemplates.TryGetValue(nTraceType, out info))
                            {
                                var nIndex = info.ListTemplateUIDs.IndexOf((Int64)newProp.Value);
                                if (nIndex > -1)
                                {
                                    (this as McConnectorObj2).TraceTemplateName = info.ListTemplateNames[nIndex];
                                }
                            }
                            nCountSuccess++;
                            continue;
                        }
                    }
                }
                else if (newProp.Name == ("TemplateUId"))
                {
                    if (newProp.Value is long)
                    {
                        // TemplateUId is counted before the name lookup, and the property is
                        // consumed whether or not the lookup finds a name.
                        TemplateUId = (Int64)newProp.Value;
                        nCountSuccess++;
                        {
                            Int32 nDefaultClass = GetDefaultClassFilter();
                            DbTypeTemplates info = null;
                            if (Main.mapDbTemplates.TryGetValue(nDefaultClass, out info))
                            {
                                var nIndex = info.ListTemplateUIDs.IndexOf((Int64)newProp.Value);
                                if (nIndex > -1)
                                {
                                    TemplateName = info.ListTemplateNames[nIndex];
                                }
                            }
                            continue;
                        }
                    }
                }
            }
            else if (this is McTraceObj2)
            {
                McTraceObj2 trace = this as McTraceObj2;
                if (newProp.Name == ("CustomLT"))
                {
                    // An integer or LineTypes value sets the linetype code. A string means a named
                    // linetype, stored as code -1 plus the entity's LineTypeName. Values of other
                    // types still count as applied.
                    if (newProp.Value is Int32 || newProp.Value is LineTypes)
                    {
                        trace.Assist.Linetype = (LineTypes)(int)newProp.Value;
                    }
                    else if (newProp.Value is string)
                    {
                        trace.Assist.Linetype = (LineTypes)(-1);
                        DbEntity.LineTypeName = (string)newProp.Value;
                    }
                    nCountSuccess++;
                    continue;
                }
                else if (newProp.Name == ("OffsetStep"))
                {
                    if (newProp.Value is double)
                    {
                        trace.OffsetStep = (double)newProp.Value;
                        nCountSuccess++;
                        continue;
                    }
                }
                else if (newProp.Name == ("Directional"))
                {
                    if (newProp.Value is bool)
                    {
                        trace.Directional = (bool)newProp.Value;
                        nCountSuccess++;
                        continue;
                    }
                }
                else if (newProp.Name.StartsWith("NLParam_"))
                {
                    LinetypeParameterTypes param = trace.Assist.GetParamType(newProp.Name);
                    var listPrm = trace.Assist.Parameters;
                    if (listPrm.Count > 0)
                    {
                        for (var nP = 0; nP < listPrm.Count; nP++)
                        {
                            LinetypeParameter lpParam = listPrm[nP];
                            if (lpParam.typeParam == param)
                            {
                                TypeCode codePrm = System.Type.GetTypeCode(lpParam.Value.GetType());
                                TypeCode codeMem = System.Type.GetTypeCode(newProp.Value.GetType());
                                if (codePrm == codeMem)
                                {
                                    lpParam.Value = newProp.Value;
                                }
                                else
                                {
                                    if (MeasureParameterTypes.TextVertAlign == lpParam.typeMeasure)
                                    {
                                        var converter = new McVertTextAlignTypeConverter();
                                        lpParam.Value = converter.ConvertFrom(null, System.Globalization.CultureInfo.InvariantCulture, newProp.Value);
                                    }
                                    else if (MeasureParameterTypes.TextHorzAlign == lpParam.typeMeasure)
                                    {
                                        var converter = new McHorzTextAlignTypeConverter();
                                        lpParam.Value = converter.ConvertFrom(null, System.Globalization.CultureInfo.InvariantCulture, newProp.Value);
                                    }
                                    else
                                    {
                                        continue;
                                    }
                                }
                                nCountSuccess++;
                                trace.Assist.Parameters = listPrm;
                                break;
                            }
                        }
                    }
                    continue;
                }
            }
            // An Int32 order value is applied to ZOrder here, and the same property then goes on
            // through the steps below.
            if (newProp.Name == ("SystemEditBox_order"))
            {
                if (newProp.Value is Int32)
                {
                    this.ZOrder = (Int32)newProp.Value;
                }
            }
            //convert string values through the existing property's converter
            if (newProp.Value is string && (McDynPropertyImpl2.DependTypes.Internal == newProp.Depend))
            {
                // For example, the AttachToTrace text written by _CreateTemplateNode becomes the
                // enum again through the stored property's converter, and the property is not
                // added a second time.
                McDynPropertyImpl2 propMen = GetProperty(newProp.Name) as McDynPropertyImpl2;
                if (propMen is not null)
                {
                    if (propMen.Converter is not null)
                    {
                        if (propMen.Converter.CanConvertFrom(typeof(string)))
                        {
                            propMen.Value = propMen.Converter.ConvertFrom(null, System.Globalization.CultureInfo.InvariantCulture, newProp.Value);
                            nCountSuccess++;
                            continue;
                        }
                    }
                }
            }

            // Names from GetUntemplatedProperties, such as the net ids, are never applied from a
            // template.
            if (setExludeNames is not null)
            {
                if (setExludeNames.Contains(newProp.Name))
                {
                    continue;
                }
            }
            // When AddProperty refuses, because the name exists, it is rejected or TryModify
            // failed, the value is copied into the existing property of that name instead and is
            // not counted.
            if (!AddProperty(newProp))
            {
                McDynPropertyImpl2 propMen = GetProperty(newProp.Name) as McDynPropertyImpl2;
                if (propMen is not null)
                {
                    propMen.Value = newProp.Value;
                }
            }
            else
            {
                if (newProp.Name.StartsWith("SystemComboBox_"))
                {
                    // A newly added system combobox is pushed to the entity through
                    // OnSetNewPropertyValue.
                    OnSetNewPropertyValue(newProp);
                }
                nCountSuccess++;
            }
        }
        // For connectors and equipment linked to a trace template, ConnectType is forced to that
        // template's connect type and made read-only. With no link, or an empty type, it becomes
        // editable. For example, linked uid 7 whose trace template lists "X" turns a local "Y"
        // into a read-only "X".
        McDynPropertyImpl2 propConnType = GetProperty("ConnectType") as McDynPropertyImpl2;
        if (propConnType is not null)
        {
            if (this is McConnectorObj2 || this is McEquipmentObj2)
            {
                string sConnType = Util.ObjectToString(propConnType.Value);
                long nLingTmpID = 0L;
                if (this is McConnectorObj2)
                {
                    nLingTmpID = (this as McConnectorObj2).TraceTemplateUId;
                }
                else if (this is McEquipmentObj2)
                {
                    nLingTmpID = (this as McEquipmentObj2).TraceTemplateUId;
                }
                if (0L != nLingTmpID)
                {
                    DbTypeTemplates traceTpls = null;
                    if (Main.mapDbTemplates.TryGetValue(821, out traceTpls))
                    {
                        Int32 nIndex = traceTpls.ListTemplateUIDs.IndexOf(nLingTmpID);
                        if (nIndex > -1)
                        {
                            string sTraceConnType = traceTpls.ListConnectTypes[nIndex];
                            if (sTraceConnType != sConnType)
                            {
                                propConnType.Value = sConnType = sTraceConnType;
                            }
                        }
                    }
                }
                propConnType.SetReadOnly(sConnType != string.Empty && 0L != nLingTmpID);
            }
        }
        return nCountSuccess;
    }
    /// <summary>
    /// Names that are never written into templates and never applied from them. A new set is
    /// returned on each call, and subclasses can override the method.
    /// </summary>
    virtual public HashSet<string> GetUntemplatedProperties()
    {
        return new HashSet<string> { "Network", "NetNetId", "ObjNetId", "ObjID" };
    }

    /// <summary>
    /// Writes the five system properties to the entity. The values are cast directly, so color must
    /// hold a Color and lineweight and order must hold an Int32. Returns false for any other name.
    /// </summary>
    public bool UpdateEntityProperty(McDynPropertyImpl2 propSeted)
    {
        if (propSeted.Name == ("SystemComboBox_layer"))
        {
            this.DbEntity.Layer = Util.ObjectToString(propSeted.Value);
        }
        else if (propSeted.Name == ("SystemComboBox_color"))
        {
            this.DbEntity.Color = (Color)propSeted.Value;
        }
        else if (propSeted.Name == ("SystemComboBox_lineweight"))
        {
            this.DbEntity.LineWeight = (Int32)propSeted.Value;
        }
        else if (propSeted.Name == ("SystemComboBox_linetype"))
        {
            this.DbEntity.LineTypeName = Util.ObjectToString(propSeted.Value);
        }
        else if (propSeted.Name == ("SystemEditBox_order"))
        {
            this.ZOrder = (Int32)propSeted.Value;
        }
        else
        {
            return false;
        }
        return true;
    }


    /// <summary>
    /// After the entity sync, a TemplateCmd value picks a template by display name in the default
    /// class's cached list. Uid 0 resets the object: template cleared, graphics emptied, custom and
    /// system properties and take links removed, children erased. Any other uid loads that
    /// template, and for a top-level object also records it as last used, rebuilds sub-objects and
    /// moves to the profiled layer when in a document. All objects are then updated.
    /// </summary>
    virtual public void OnSetNewPropertyValue(McDynPropertyImpl2 propSeted)
    {
        if (UpdateEntityProperty(propSeted)) { return; }
        if (propSeted.Name == ("TemplateCmd"))
        {
            DbTypeTemplates info = null;
            if (Main.mapDbTemplates.TryGetValue(GetDefaultClassFilter(), out info))
            {
                var nIndex = info.ListTemplateNames.IndexOf((string)propSeted.Value);
                if (nIndex > -1)
                {
                    var uid = info.ListTemplateUIDs[nIndex];
                    if (0 == uid)
                    {
                        TemplateUId = 0L;
                        TemplateName = string.Empty;
                        if (this is McConnectorObj2)
                        {
                            (this as McConnectorObj2).TemplateGraphics = new List<EntityGeometry>();
                        }
                        else if (this is McEquipmentObj2)
                        {
                            (this as McEquipmentObj2).TemplateGraphics = new List<EntityGeometry>();
                        }
                        RemoveCustomProperties();
                        RemoveSystemProperties();
                        ClearTakeData();
                        //erase all children dynpropobjects
                        EraseChildrenDynPropObjects();
                    }
                    else
                    {
                        Connection con = new Connection();
                        Element elemTemplate = con.GetElement(uid);
                        if (LoadFromXmlTemplate(elemTemplate))
                        {
                            if (this.DbEntity.ParentId.IsNull)
                            {
                                RegSaveTemplateAsLast();
                                RebuildSubObjects();
                                string layerOld = DbEntity.Layer;
                                string layerNew = McParamManager.GetProfiledLayerName(layerOld);
                                if (layerOld.CompareTo(layerNew) != 0)
                                {
                                    if (!DbEntity.DocumentID.IsNull)
                                    {
                                        DbEntity.Layer = layerNew;
                                    }
                                }
                            }
                        }
                    }
                    McObjectManager.UpdateAll();
                }
            }
        }
    }

    /// <summary>
    /// Type code whose cached template list is used for TemplateCmd and placement. It is 0 here,
    /// and subclasses can override it.
    /// </summary>
    virtual public Int32 GetDefaultClassFilter()
    {
        return 0;
    }

    /// <summary>
    /// Data types passed to the template browse dialog filter. It is null here, and subclasses can
    /// override it.
    /// </summary>
    virtual public List<Int32> GetClassFilterList()
    {
        return null;
    }

    /// <summary>
    /// Takes the net id and a free object id from the active physical manager. For a child object,
    /// the id is increased past every child temp id already in use and then recorded. For example,
    /// free id 40 with 40 and 41 already taken gives 42. Returns false when either id is 0.
    /// </summary>
    public bool UpdateNetIDs()
    {
        if (!TryModify()) { return false; }
        var mgrPhys = Main.NetSwitcher.ActiveManager.MgrPhys;
        m_NetNetId = mgrPhys.GetNetId();
        m_ObjectNetId = mgrPhys.GetFreeObjectId();
        if (!DbEntity.ParentId.IsNull)
        {
            while (mgrPhys.IsExistChildTempId(m_ObjectNetId))
            {
                m_ObjectNetId++;
            }
            mgrPhys.AddChildTempId(m_ObjectNetId);
        }
        return 0 != m_NetNetId && 0 != m_ObjectNetId;
    }

    /// <summary>
    /// Assigns net ids, then, unless InsertAsIs is set, loads a template: the bound uid, or else
    /// the registry's last template, or else the second entry (index 1) of the default class's
    /// cached list. LoadFromXmlTemplate returns false for a null element, so finding no template
    /// changes nothing. CustomId then takes ObjNetId. Always returns true.
    /// </summary>
    public bool OnPlaceStart()
    {
        UpdateNetIDs();
        if (!InsertAsIs)
        {
            Element elemTemplate = null;
            if (0 == TemplateUId)
            {
                elemTemplate = GetRegistryLastTemplate();
                if (elemTemplate is null)
                {
                    DbTypeTemplates info = null;
                    if (Main.mapDbTemplates.TryGetValue(GetDefaultClassFilter(), out info))
                    {
                        if (1 < info.ListTemplateUIDs.Count)
                        {
                            Int64 uid = info.ListTemplateUIDs[1];
                            Connection con = new Connection();
                            elemTemplate = con.GetElement(uid);
                        }
                    }
                }
            }
            else
            {
                Connection con = new Connection();
                elemTemplate = con.GetElement(TemplateUId);
            }
            LoadFromXmlTemplate(elemTemplate);
        }
        CustomId = ObjNetId;
        return true;
    }

    /// <summary>
    /// Needs an editable element that checks out. Null markers whose uid no longer names an element
    /// are dropped first. The template XML is written to a temp file and read back as text, falling
    /// back to InnerXml if reading fails, then stored in the element's "Template" document, which
    /// is created if missing. The element is renamed to a non-empty TemplateName, bound, given a
    /// painter preview and updated, and optionally its folder is recorded. Errors are logged and
    /// give false, and the element is checked in unless the user is SysAdmin.
    /// </summary>
    virtual public bool Save2Element(Connection connection, Element elemTemplate, bool bSaveFolderPathRegistry)
    {
        if (elemTemplate is null || connection is null)
        {
            return false;
        }
        if (!elemTemplate.IsEditable()) { return false; }
        if (!elemTemplate.CheckOut()) { return false; }
        bool bRes = false;
        List<long> tempIds = new List<long>();
        var mitor = m_mapMarkers.GetEnumerator();
        while (mitor.MoveNext())
        {
            if (mitor.Current.Value.IsNull)
            {
                //check exists child object
                Element eChild = connection.GetElement(mitor.Current.Key);
                if (eChild is null)
                {
                    tempIds.Add(mitor.Current.Key);
                }
            }
        }
        if (tempIds.Count > 0)
        {
            foreach (long uid in tempIds)
            {
                m_mapMarkers.Remove(uid);
            }
        }
        try
        {
            XmlDocument xDoc = _CreateTemplateXml();
            if (xDoc is null)
            {
                throw new Exception();
            }
            string sData = string.Empty;
            var pathTmp = Path.GetTempFileName();
            xDoc.Save(pathTmp);
            try
            {
                using (TextReader reader = File.OpenText(pathTmp))
                {
                    sData = reader.ReadToEnd();
                }
            }
            catch (Exception e)
            {
                McContext.DebugOutputMessage(e);
                sData = xDoc.InnerXml;
            }
            File.Delete(pathTmp);
            xDoc = null;
            Document docTemplate = _SelectTemplateDocument(elemTemplate);
            if (docTemplate is null)
            {
                docTemplate = elemTemplate.CreateDocument("Template", Document.DocType.Text);
            }
            if (docTemplate is null)
            {
                throw new Exception();
            }

            docTemplate.Text = sData;
            docTemplate.Update();

            if (elemTemplate.Name != TemplateName)
            {
                if (TemplateName != string.Empty)
                {
                    elemTemplate.Name = TemplateName;
                }
            }
            OnBindTemplateCompleted(elemTemplate);
            var hanPlacer = new DbBrowserTemplatePlacer();
            hanPlacer.SetElementInfo(elemTemplate);
            McPainter pPainter = new McPainter();
            if (pPainter is not null)
            {
                pPainter.AddObject(this.ID);
                McCxImage pImage = pPainter.GetImage();
                if (pImage is not null)
                {
                    elemTemplate.SetPreview(pImage);
                }
                pPainter.RemoveAll();
                pPainter.Dispose();
            }
            elemTemplate.Update();
            bRes = true;
            if (bSaveFolderPathRegistry)
            {
                try
                {
                    //save recent folder to registry
                    var regKey = Main.RegGetModuleKey(true);
                    var sSaveFolder = connection.GetFullPath(elemTemplate.FolderID);
                    Main.RegPutKeyValue(regKey, GetRegFolderKeyName(), sSaveFolder);
                    Main.RegCloseKey(regKey);
                }
                catch (Exception e)
                {
                    McContext.DebugOutputMessage(e);
                }
            }
        }
        catch (Exception e)
        {
            McContext.DebugOutputMessage(e);
        }
        // A SysAdmin connection leaves the element checked out, while every other role checks it
        // back in, even after an error.
        if (connection.GetUserRole() != Connection.UserRoleType.SysAdmin)
        {
            elemTemplate.CheckIn();
        }
        return bRes;
    }

    /// <summary>
    /// For each McDynPropObject2 child, its temp id is released, then the child is erased if it is
    /// in a document, or only removed from the container if not. Children of other types are left
    /// alone. Returns the number handled.
    /// </summary>
    virtual public int EraseChildrenDynPropObjects()
    {
        var childrenIds = DbEntity.ChildrenIds;
        int nEraseCount = 0;
        foreach (var c in childrenIds)
        {
            McDynPropObject2 dpChild = c.GetObject() as McDynPropObject2;
            if (dpChild is not null)
            {
                Main.NetSwitcher.ActiveManager.MgrPhys.RemoveChildTempId(dpChild.ObjNetId);
                if (!dpChild.DbEntity.DocumentID.IsNull)
                {
                    McObjectManager.Erase(c);
                }
                else
                {
                    // object is not in a document yet, only detach it from the container
                    McObjectManager.RemoveFromContainer(c);
                }
                nEraseCount++;
            }
        }
        return nEraseCount;
    }

    /// <summary>
    /// Loads only a template whose data type matches this object's own type code. Children are
    /// erased before parsing, so a template that then fails to parse still leaves the object
    /// without them. Root version "2.1" selects host serialization for graphics, and the main
    /// Template node must yield at least one property. Each child Template naming a connector type
    /// becomes a new McConnectorObj2 under this object with fresh net ids. Other child types are
    /// logged and skipped.
    /// </summary>
    virtual public bool LoadFromXmlTemplate(Element elemTemplate)
    {
        if (elemTemplate is null)
        {
            return false;
        }
        int nNewType = elemTemplate.DataType;
        if (IsCoincidentDataType(nNewType))
        {
            EraseChildrenDynPropObjects();
        }
        else
        {
            return false;
        }
        try
        {
            Document docTemplate = _SelectTemplateDocument(elemTemplate);
            if (docTemplate is null)
            {
                throw new Exception();
            }
            XmlDocument xDoc = new XmlDocument();
            // With XmlResolver set to null, Load does not fetch external entities or DTDs.
            xDoc.XmlResolver = null;
            xDoc.Load(new StringReader(docTemplate.Text));
            XmlNode xRoot = xDoc.SelectSingleNode("root");
            XmlNode xRootVersion = xRoot.Attributes.GetNamedItem("version");
            if (xRootVersion is null)
            {
                throw new Exception();
            }
            bool bMcSerial = (xRootVersion.Value == "2.1");
            XmlNode xTemplates = xRoot.SelectSingleNode("Templates");
            XmlNode xMain = xTemplates.SelectSingleNode("Template");
            if (_ReadTemplateXml(xMain, false, bMcSerial) == 0)
            {
                throw new Exception();
            }
            //===========children
            XmlNodeList xChildren = xMain.SelectNodes("Template");
            if (xChildren is not null)
            {
                foreach (XmlNode xChild in xChildren)
                {
                    XmlNode xType = xChild.Attributes.GetNamedItem("object");
                    if (xType is null)
                    {

                        string strMsg = string.Format(McContext.GetCulture(), "Absent attribute <{0}>!", "object");
                        McContext.DebugOutputMessage(strMsg, McContext.DebugMessageTypeEnum.Warning);
                        continue;
                    }
                    McDynPropObject2 dynObj = null;
                    string s = xType.Value;
                    if (s == typeof(McConnectorObj2).ToString() || s == typeof(McConnectorObj).ToString())
                    {
                        dynObj = new McConnectorObj2();
                    }

                    if (dynObj is null)
                    {
                        string strMsg = string.Format(McContext.GetCulture(), " Unsupported object's type <{0}>", s);
                        McContext.DebugOutputMessage(strMsg, McContext.DebugMessageTypeEnum.Warning);
                        continue;
                    }
                    if (0 < dynObj._ReadTemplateXml(xChild, true, bMcSerial))
                    {

                        var mgrPhys = Main.NetSwitcher.ActiveManager.MgrPhys;
                        // The manager's current free id is recorded as a child temp id before the
                        // child takes its own ids.
                        mgrPhys.AddChildTempId(mgrPhys.GetFreeObjectId());

                        // If the parent id is still null after the child is added, this object is
                        // added to the container and the parent id is set again.
                        McObjectManager.Add2Container(dynObj); dynObj.DbEntity.ParentId = ID;
                        if (dynObj.DbEntity.ParentId.IsNull)
                        {
                            McObjectManager.Add2Container(this); dynObj.DbEntity.ParentId = ID;
                        }
                        if (dynObj is McConnectorObj2)
                        {
                            var conObj = dynObj as McConnectorObj2;
                            var param = conObj.Param;
                            // The connector's association parameter is re-pointed at this object
                            // when it names a different id.
                            if (param.ID != ID)
                            {
                                param.ID = ID;
                                conObj.Param = param;
                            }
                        }
                        dynObj.UpdateNetIDs();
                        dynObj.CustomId = dynObj.ObjNetId;
                        mgrPhys.AddChildTempId(dynObj.ObjNetId);
                    }
                }
            }
            OnBindTemplateCompleted(elemTemplate);

        }
        catch (Exception e)
        {
            McContext.DebugOutputMessage(e);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Lets the user pick a template in a dialog filtered by GetClassFilterList, then loads it.
    /// bShowMessage stays true for every failure except a cancelled or empty pick.
    /// </summary>
    virtual public bool LoadFromXmlTemplate(ref bool bShowMessage)
    {
        bShowMessage = true;
        try
        {
            List<Int32> l = GetClassFilterList();
            Element elemTemplate = _SelectExistedTemplateElement(l);
            if (elemTemplate is null)
            {
                bShowMessage = false;
                throw new Exception();
            }
            if (!LoadFromXmlTemplate(elemTemplate))
            {
                throw new Exception();
            }
            return true;
        }
        catch (Exception e)
        {
            McContext.DebugOutputMessage(e);

        }
        return false;
    }

    /// <summary>
    /// Binds the element by copying its id into TemplateUId and its name into TemplateName. Through
    /// TemplateName, this also renames CustomName.
    /// </summary>
    protected bool OnBindTemplateCompleted(Element e)
    {
        if (e is null)
        {
            return false;
        }
        TemplateUId = e.ID;
        TemplateName = e.Name;
        return true;
    }

    /// <summary>
    /// True only when the code matches this object's own kind: 820 for connectors, 821 for traces,
    /// 822 for equipment.
    /// </summary>
    public bool IsCoincidentDataType(int DbType)
    {
        if ((this is McConnectorObj2 && DbType == 820) ||
                (this is McTraceObj2 && DbType == 821) ||
                (this is McEquipmentObj2 && DbType == 822))
        {
            return true;
        }
        return false;
    }


    //-------------------------------------
    // creates the xml node of the object template
    protected XmlNode _CreateTemplateNode(XmlDocument xDoc)
    {
        try
        {
            // Data that subclasses do not keep in the dictionary is gathered first as Internal
            // properties in list. All stored properties are then written sorted by tag, and each
            // run of equal category forms one group. The list is written at the start of the first
            // group whose category is the object-parameters group, and is not written when no
            // stored property has that category. Untemplated names are skipped, then markers are
            // appended.
            XmlNode xTemplate = xDoc.CreateElement("Template");
            XTool.AddCreateAttribute(xTemplate, "object", this.GetType().ToString());
            #region----------------------------------------
            XmlNode xGroup = null;
            string prevGroup = String.Empty;
            var setExcludeNames = GetUntemplatedProperties();
            string objGroup = Resources.IDS_OBJECT_PARAMETERS;

            List<McDynPropertyImpl2> list = new List<McDynPropertyImpl2>();
            if (this is McEquipmentObj2)
            {
                var equipment = this as McEquipmentObj2;
                //McGraphics
                var gl = equipment.TemplateGraphics;
                // Graphics are saved only when there is at least one geometry and the first one
                // has a positive GSMarker. The insert point is saved together with them.
                if (gl.Count > 0 && gl[0].GSMarker > 0)
                {
                    var graphObj = new McGraphicsObj();
                    graphObj.Graphics = gl;
                    var sGeom64 = graphObj.SerializeToBase64String();
                    list.Add(new McDynPropertyImpl2(this, objGroup, "TemplateGraphics", "TemplateGraphics", sGeom64));

                    //insert point
                    list.Add(new McDynPropertyImpl2(this, objGroup, "InsertPoint", "InsertPoint", equipment.InsertPoint));
                }
                //trace template name
                list.Add(new McDynPropertyImpl2(this, objGroup, "TemplateTrace", Resources.IDS_TRACE_TEMPLATE, equipment.TraceTemplateUId));
                //attach to trace
                var propAttach = GetProperty("AttachToTrace") as McDynPropertyImpl2;
                if (propAttach is not null)
                {
                    // The attach setting is stored as text through its converter, and
                    // SetNewProperties turns it back into the enum.
                    object vTmp = propAttach.Converter.ConvertTo(null, System.Globalization.CultureInfo.InvariantCulture, propAttach.Value, typeof(string));
                    list.Add(new McDynPropertyImpl2(this, objGroup, "AttachToTrace", Resources.IDS_ATTACHMENT_TO_TRACE, vTmp));
                }
            }
            else if (this is McConnectorObj2)
            {

                var connector = this as McConnectorObj2;
                //McGeometry, assosiation params
                var gl = connector.TemplateGraphics;
                if (gl.Count > 0 && gl[0].GSMarker > 0)
                {
                    var graphObj = new McGraphicsObj();
                    graphObj.Graphics = gl;
                    var sGeom64 = graphObj.SerializeToBase64String();

                    list.Add(new McDynPropertyImpl2(this, objGroup, "TemplateGraphics", "TemplateGraphics", sGeom64));

                    //insert point
                    list.Add(new McDynPropertyImpl2(this, objGroup, "InsertPoint", "InsertPoint", connector.InsertPoint));
                }

                McGeomParam p = connector.Param;
                if (!p.IsNull)
                {
                    list.Add(new McDynPropertyImpl2(this, objGroup, "AssocParam", "AssocParam", connector.Param.Param));
                    list.Add(new McDynPropertyImpl2(this, objGroup, "AssocGSMarker", "AssocGSMarker", connector.Param.GSMarker));
                    list.Add(new McDynPropertyImpl2(this, objGroup, "AssocData", "AssocData", connector.Param.Data));
                    // The free angles are written only for an association without data, and only
                    // when they differ from 0 by more than 0.0001.
                    if (0 == connector.Param.Data)
                    {
                        if (Util.FNE(0.0, connector.AssocFreeXAngle, 0.0001))
                        {
                            list.Add(new McDynPropertyImpl2(this, objGroup, "AssocFreeXAngle", "AssocFreeXAngle", connector.AssocFreeXAngle));
                        }
                        if (Util.FNE(0.0, connector.AssocFreeNormalAngle, 0.0001))
                        {
                            list.Add(new McDynPropertyImpl2(this, objGroup, "AssocFreeNAngle", "AssocFreeNAngle", connector.AssocFreeNormalAngle));
                        }
                    }
                }
                //trace template name
                list.Add(new McDynPropertyImpl2(this, objGroup, "TemplateTrace", Resources.IDS_TRACE_TEMPLATE, connector.TraceTemplateUId));
                //template id
                if (!this.DbEntity.ParentId.IsNull)
                {
                    list.Add(new McDynPropertyImpl2(this, objGroup, "TemplateUId", "TemplateUId", connector.TemplateUId));
                }
                else
                {
                    //attach to trace
                    var propAttach = GetProperty("AttachToTrace") as McDynPropertyImpl2;
                    if (propAttach is not null)
                    {
                        object vTmp = propAttach.Converter.ConvertTo(null, System.Globalization.CultureInfo.InvariantCulture, propAttach.Value, typeof(string));
                        list.Add(new McDynPropertyImpl2(this, objGroup, "AttachToTrace", Resources.IDS_ATTACHMENT_TO_TRACE, vTmp));
                    }
                }
            }
            else if (this is McTraceObj2)
            {
                var trace = this as McTraceObj2;
                var clt = trace.Assist.Linetype;
                object clt0 = (int)clt;
                // Code -1 means a named linetype, so the entity's linetype name is saved instead
                // of the code.
                if (-1 == ((int)clt))
                {
                    clt0 = DbEntity.LineTypeName;
                }
                McDynPropertyImpl2 prop1 = new McDynPropertyImpl2(this, objGroup, "CustomLT", Resources.IDS_LINETYPE, clt0, false, new List<object>().ToArray());
                prop1.IsFixedList = true;
                list.Add(prop1);
                //parameters
                var paramList = trace.Assist.Parameters;
                if (paramList.Count > 0)
                {
                    string category = Resources.IDS_LINETYPE_PARAMETERS;
                    for (var i = 0; i < paramList.Count; i++)
                    {
                        LinetypeParameter param = paramList[i];
                        string sSysParamName = trace.Assist.GetParamSystemName(param.typeParam);
                        string sUsrParamName = trace.Assist.GetParamLocalName(param.typeParam);
                        McDynPropertyImpl2 propPrm = new McDynPropertyImpl2(this, category, sSysParamName, sUsrParamName, param.Value, false);
                        if (MeasureParameterTypes.TextVertAlign == param.typeMeasure)
                        {
                            var converter = new McVertTextAlignTypeConverter();
                            propPrm.Value = converter.ConvertTo(null, System.Globalization.CultureInfo.InvariantCulture, param.Value, typeof(string));
                        }
                        else if (MeasureParameterTypes.TextHorzAlign == param.typeMeasure)
                        {
                            var converter = new McHorzTextAlignTypeConverter();
                            propPrm.Value = converter.ConvertTo(null, System.Globalization.CultureInfo.InvariantCulture, param.Value, typeof(string));
                        }
                        else if (MeasureParameterTypes.Linear_Measure == param.typeMeasure)
                        {
                            propPrm.Value = (double)propPrm.Value / DbEntity.DScale;
                        }
                        propPrm.Depend = McDynPropertyImpl2.DependTypes.Internal;
                        list.Add(propPrm);
                    }
                }
                //offset params
                list.Add(new McDynPropertyImpl2(this, objGroup, "OffsetStep", "OffsetStep", trace.OffsetStep));
                //bind edge bounds
                list.Add(new McDynPropertyImpl2(this, objGroup, "Directional", "Directional", trace.Directional));
            }
            foreach (var prop in list)
            {
                prop.Depend = McDynPropertyImpl2.DependTypes.Internal;
                // Every gathered property is Internal unless its name is registered as a take
                // client, in which case it becomes Taker.
                if (IsPropertyTakeClient(prop.Name))
                {
                    prop.Depend = McDynPropertyImpl2.DependTypes.Taker;
                }
            }

            var listDynProps = m_mapDynProperties.Values.ToList();
            listDynProps.Sort(ComparePropertiesByTag);
            foreach (McDynPropertyImpl2 p in listDynProps)
            {
                string sCat = p.Category;
                // A new group starts when the category changes. The finished group is appended
                // first, so every group element holds one consecutive run of categories.
                if (sCat != prevGroup || null == xGroup)
                {
                    if (null != xGroup)
                    {
                        xTemplate.AppendChild(xGroup);
                        xGroup = null;
                    }
                    xGroup = xDoc.CreateElement("group");
                    XTool.AddCreateAttribute(xGroup, "userName", sCat);
                    prevGroup = sCat;
                }
                if (objGroup == sCat && list is not null)
                {
                    foreach (McDynPropertyImpl2 p0 in list)
                    {
                        var xProp0 = _CreatePropertyNode(xDoc, p0);
                        if (xProp0 is not null)
                        {
                            xGroup.AppendChild(xProp0);
                        }
                    }
                    list.Clear();
                    list = null;
                }
                if (setExcludeNames is not null)
                {
                    if (setExcludeNames.Contains(p.Name))
                    {
                        continue;
                    }
                }
                XmlNode xProp = _CreatePropertyNode(xDoc, p);
                if (xProp is not null)
                {
                    xGroup.AppendChild(xProp);
                }
            }
            xTemplate.AppendChild(xGroup);
            xGroup = null;
            try
            {
                XmlNode xMarkers = xDoc.CreateElement("Markers");
                var keys = Markers.Keys;
                foreach (long uid in keys)
                {
                    XmlNode xMarker = xDoc.CreateElement("Marker");
                    // Marker uids are written in hex, so uid 255 becomes "FF", which
                    // _ReadTemplateXml parses back with AllowHexSpecifier.
                    xMarker.InnerText = string.Format(McContext.GetCulture(), "{0:X}", uid);
                    xMarkers.AppendChild(xMarker);
                }
                xTemplate.AppendChild(xMarkers);
            }
            catch (Exception e)
            {
                McContext.DebugOutputMessage(e);
            }
            #endregion------------------------------------
            return xTemplate;
        }
        catch (Exception e)
        {
            McContext.DebugOutputMessage(e);
        }
        return null;
    }

    // creates the xml node of a property
    protected XmlNode _CreatePropertyNode(XmlDocument xDoc, McDynPropertyImpl2 prop)
    {
        if (xDoc is null || prop is null)
        {
            return null;
        }
        try
        {
            XmlNode xRet = xDoc.CreateElement("prop");
            XTool.AddCreateAttribute(xRet, "sysName", prop.Name);
            XTool.AddCreateAttribute(xRet, "userName", prop.DisplayName);

            string sCtrlType = string.Empty;
            if (prop.Name.StartsWith("SystemComboBox_"))
            {
                sCtrlType = "SystemComboBox";
            }
            else if (prop.SubValuesList is not null)
            {
                sCtrlType = "ComboBox";
            }
            else if (prop.Value is Boolean)
            {
                sCtrlType = "CheckBox";
            }
            else if (prop.Value is Int32 || prop.Value is UInt32 || prop.Value is Int64 || prop.Value is UInt64 || prop.Value is Double || prop.Value is String)
            {
                sCtrlType = "EditBox";
            }
            else if (prop.Value is Guid || prop.Value is McObjectId || prop.Value is Point3d || prop.Value is Vector3d)
            {
                sCtrlType = "StaticBox";
            }
            else
            {
                sCtrlType = "unknown";
            }
            XTool.AddCreateAttribute(xRet, "ctrlType", sCtrlType);

            string sDataType = string.Empty;
            if ("SystemComboBox" == sCtrlType)
            {
                if (prop.Name.EndsWith("layer"))
                {
                    sDataType = "layer";
                }
                else if (prop.Name.EndsWith("color"))
                {
                    sDataType = "color";
                }
                else if (prop.Name.EndsWith("lineweight"))
                {
                    sDataType = "lineweight";
                }
                else if (prop.Name.EndsWith("linetype"))
                {
                    sDataType = "linetype";
                }
            }
            else if (prop.Value is Boolean)
            {
                sDataType = "bool";
            }
            else if (prop.Value is String)
            {
                sDataType = "string";
            }
            else if (prop.Value is Double)
            {
                sDataType = "real";
            }
            else if (prop.Value is Int32)
            {
                sDataType = "int";
            }
            else if (prop.Value is UInt32)
            {
                sDataType = "uint";
            }
            else if (prop.Value is Int64)
            {
                sDataType = "int64";
            }
            else if (prop.Value is UInt64)
            {
                sDataType = "uint64";
            }
            else if (prop.Value is Guid || prop.Value is McObjectId)
            {
                sDataType = "guid";
            }
            else if (prop.Value is Point3d)
            {
                sDataType = "point3d";
            }
            else if (prop.Value is Vector3d)
            {
                sDataType = "vector3d";
            }
            else
            {
                sDataType = "unknown";
            }
            XTool.AddCreateAttribute(xRet, "dataType", sDataType);
            if ("SystemComboBox" == sCtrlType)
            {
                string sValue = Util.ObjectToString(prop.Value);
                if (prop.Name.EndsWith("color"))
                {
                    // Colors are saved as ByLayer, ByBlock, ByObject or RGB(r,g,b), so pure red
                    // becomes "RGB(255,0,0)". XTool.MakeColorValue turns this text back into a
                    // Color on load.
                    Color c1 = (Color)prop.Value;
                    if (Colors.ByLayer == c1)
                    {
                        sValue = "ByLayer";
                    }
                    else if (Colors.ByBlock == c1)
                    {
                        sValue = "ByBlock";
                    }
                    else if (Colors.ByObject == c1)
                    {
                        sValue = "ByObject";
                    }
                    else
                    {
                        sValue = string.Format(McContext.GetCulture(), "RGB({0},{1},{2})", c1.R, c1.G, c1.B);
                    }
                }
                else if (prop.Name.EndsWith("lineweight"))
                {
                    // The special lineweights are saved as names. Any other weight keeps the text
                    // from Util.ObjectToString.
                    int nLw = (int)prop.Value;
                    if (LineWeights.ByLayer == nLw)
                    {
                        sValue = "ByLayer";
                    }
                    else if (LineWeights.ByBlock == nLw)
                    {
                        sValue = "ByBlock";
                    }
                    else if (LineWeights.ByObject == nLw)
                    {
                        sValue = "ByObject";
                    }
                }
                XTool.AddCreateAttribute(xRet, "value", sValue);
            }
            else
            {
                XTool.AddCreateAttribute(xRet, "value", Util.ObjectToString(prop.Value));
            }
            XTool.AddCreateAttribute(xRet, "depend", prop.Depend.ToString());
            // A Taker records its source name and, as a side effect of saving, the live property
            // is forced read-only.
            if (McDynPropertyImpl2.DependTypes.Taker == prop.Depend)
            {
                string sSourceName = prop.Owner.GetPropertyTakeSource(prop.Name);
                if (sSourceName is not null)
                {
                    XTool.AddCreateAttribute(xRet, "takeSource", sSourceName);
                }
                if (!prop.IsReadOnly)
                {
                    prop.SetReadOnly(true);
                }
            }
            XTool.AddCreateAttribute(xRet, "readonly", prop.IsReadOnly.ToString(McContext.GetCulture()));
            if (prop.MinValue is not null)
            {
                XTool.AddCreateAttribute(xRet, "min", Util.ObjectToString(prop.MinValue));
            }
            if (prop.MaxValue is not null)
            {
                XTool.AddCreateAttribute(xRet, "max", Util.ObjectToString(prop.MaxValue));
            }
            if (prop.UnitCategory != MeasureCategory.Undefined)
            {
                XTool.AddCreateAttribute(xRet, "measureCategory", prop.UnitCategory.ToString());
                XTool.AddCreateAttribute(xRet, "measureUnit", prop.UnitName.ToString());
            }
            if (prop.SubValuesList is not null)
            {
                // "fixed" is written only with a list. On reading, a missing fixed attribute
                // counts as fixed.
                XTool.AddCreateAttribute(xRet, "fixed", prop.IsFixedList.ToString(McContext.GetCulture()));
                if (prop.SubValuesMaxCount is not null)
                {
                    XTool.AddCreateAttribute(xRet, "maxCount", Util.ObjectToString(prop.SubValuesMaxCount));
                }
                XmlNode xListValues = xDoc.CreateElement("ListItems");
                for (int iit = 0; iit < prop.SubValuesList.Count; iit++)
                {
                    XmlNode xItem = xDoc.CreateElement("item");
                    xItem.InnerText = Util.ObjectToString(prop.SubValuesList[iit]);
                    xListValues.AppendChild(xItem);
                }
                xRet.AppendChild(xListValues);
            }
            return xRet;
        }
        catch (Exception e)
        {
            McContext.DebugOutputMessage(e);
        }
        return null;
    }


    // creates the template xml document
    protected XmlDocument _CreateTemplateXml()
    {
        // Builds root, Templates and the main Template, with each McDynPropObject2 child's
        // Template nested inside the main one. Any error gives null.
        try
        {
            //xml with the root node
            XmlDocument xDoc = new XmlDocument();
            string sRoot0 = string.Format(McContext.GetCulture(), "<?xml {0}='1.0' encoding='utf-8' standalone='yes'?>", "version");
            // The root version attribute is formatted from _MajorXml and _MinorXml.
            string sRoot1 = string.Format(McContext.GetCulture(), "<{0} {1}='{2}.{3}'></{4}>", "root", "version", _MajorXml, _MinorXml, "root");
            xDoc.Load(new StringReader(sRoot0 + sRoot1));
            //xRoot - root node
            XmlNode xRoot = xDoc.SelectSingleNode("root");
            //Templates node
            XmlNode xTemplates = xDoc.CreateElement("Templates");

            //----------------------------------
            XmlNode xMain = _CreateTemplateNode(xDoc);
            {
                var eos = DbEntity.ChildrenIds;
                foreach (var mit in eos)
                {
                    var dpchild = mit.GetObject() as McDynPropObject2;
                    if (dpchild is not null)
                    {
                        XmlNode xChild = dpchild._CreateTemplateNode(xDoc);
                        if (xChild is not null)
                        {
                            xMain.AppendChild(xChild);
                        }
                    }
                }
            }
            xTemplates.AppendChild(xMain);

            //----------------------------------
            xRoot.AppendChild(xTemplates);

            return xDoc;
        }
        catch (Exception e)
        {
            McContext.DebugOutputMessage(e);
        }
        return null;
    }

    // fills the object data from the template node
    protected int _ReadTemplateXml(XmlNode xTemplate, bool bAsChildObject, bool bMcSerial)
    {
        if (xTemplate is null)
        {
            return 0;
        }
        int nCount = 0;
        XmlNodeList xGroupList = xTemplate.SelectNodes("group");
        if (xGroupList is null)
        {
            return 0;
        }
        if (0 == xGroupList.Count)
        {
            return 0;
        }
        var mapTakeClients = new Dictionary<string, string>();
        var arraySystems = new List<McDynPropertyImpl2>();
        for (int i = 0; i < xGroupList.Count; i++)
        {
            XmlNode xGroup = xGroupList.Item(i);
            string sCategory = XTool.GetAttributeValue(xGroup, "userName");

            #region property list

            XmlNodeList xPropList = xGroup.SelectNodes("prop");
            if (xPropList is not null)
            {
                for (int j = 0; j < xPropList.Count; j++)
                {
                    XmlNode xProp = xPropList.Item(j);
                    string sSysName = XTool.GetAttributeValue(xProp, "sysName");
                    if (!bAsChildObject)
                    {
                        // The main object ignores stored template ids, while a child keeps them so
                        // SetNewProperties can bind it.
                        if (sSysName == "TemplateUId" || sSysName == "TemplateName")
                        {
                            continue;
                        }
                    }
                    // Created with empty names and a null value, then filled from the attributes
                    // and completed with CreateFinalize before it is collected.
                    McDynPropertyImpl2 prop = new McDynPropertyImpl2(this, sCategory, string.Empty, string.Empty, null);
                    prop.SetSystemName(sSysName);
                    prop.SetDisplayName(XTool.GetAttributeValue(xProp, "userName"));
                    string sCtrlType = XTool.GetAttributeValue(xProp, "ctrlType");
                    string sDataType = XTool.GetAttributeValue(xProp, "dataType");
                    string sDataVal = XTool.GetAttributeValue(xProp, "value");

                    #region value
                    // A number that cannot be parsed is logged and replaced by zero. An unknown
                    // data type keeps the raw attribute text as a string.
                    if ("int" == sDataType)
                    {
                        try { prop.Value = Convert.ToInt32(sDataVal); }
                        catch (Exception e)
                        {
                            McContext.DebugOutputMessage(e);
                            prop.Value = 0;
                        }
                    }
                    else if ("uint" == sDataType)
                    {
                        try { prop.Value = System.Convert.ToUInt32(sDataVal); }
                        catch (Exception e)
                        {
                            McContext.DebugOutputMessage(e);
                            prop.Value = 0;
                        }
                    }
                    else if ("int64" == sDataType)
                    {
                        try { prop.Value = System.Convert.ToInt64(sDataVal); }
                        catch (Exception e)
                        {
                            McContext.DebugOutputMessage(e);
                            prop.Value = 0;
                        }
                    }
                    else if ("uint64" == sDataType)
                    {
                        try { prop.Value = System.Convert.ToUInt64(sDataVal); }
                        catch (Exception e)
                        {
                            McContext.DebugOutputMessage(e);
                            prop.Value = 0;
                        }
                    }
                    else if ("real" == sDataType)
                    {
                        try { prop.Value = Util.ToDoubleEx(sDataVal); }
                        catch (Exception e)
                        {
                            McContext.DebugOutputMessage(e);
                            prop.Value = 0.0;
                        }
                    }
                    else if ("bool" == sDataType)
                    {
                        try { prop.Value = System.Convert.ToBoolean(sDataVal); }
                        catch (Exception e)
                        {
                            McContext.DebugOutputMessage(e);
                            prop.Value = false;
                        }
                    }
                    else if ("guid" == sDataType)
                    {
                        try { prop.Value = new Guid(sDataVal); }
                        catch (Exception e)
                        {
                            McContext.DebugOutputMessage(e);
                            prop.Value = Guid.Empty;
                        }
                    }
                    else if ("point3d" == sDataType)
                    {
                        McDynPoint3dTypeConverter converter = new McDynPoint3dTypeConverter();
                        try { prop.Value = converter.ConvertFrom(null, System.Globalization.CultureInfo.InvariantCulture, sDataVal); }
                        catch (Exception e)
                        {
                            McContext.DebugOutputMessage(e);
                            prop.Value = new Point3d();
                        }
                    }
                    else if ("vector3d" == sDataType)
                    {
                        McDynVector3dTypeConverter converter = new McDynVector3dTypeConverter();
                        try { prop.Value = converter.ConvertFrom(null, System.Globalization.CultureInfo.InvariantCulture, sDataVal); }
                        catch (Exception e)
                        {
                            McContext.DebugOutputMessage(e);
                            prop.Value = new Vector3d();
                        }
                    }
                    else
                    {
                        prop.Value = sDataVal;
                    }
                    #endregion

                    #region Depend

                    // Dependency defaults to None. Both "Single" and "Double" are read as Double,
                    // and Taker records its source name so the link can be made after
                    // SetNewProperties.
                    prop.Depend = McDynPropertyImpl2.DependTypes.None;
                    string sDepend = XTool.GetAttributeValue(xProp, "depend");
                    if (sDepend != string.Empty)
                    {
                        if (sDepend == McDynPropertyImpl2.DependTypes.Internal.ToString())
                        {
                            prop.Depend = McDynPropertyImpl2.DependTypes.Internal;
                        }
                        else if (sDepend == McDynPropertyImpl2.DependTypes.Single.ToString())
                        {
                            prop.Depend = McDynPropertyImpl2.DependTypes.Double;
                        }
                        else if (sDepend == McDynPropertyImpl2.DependTypes.Double.ToString())
                        {
                            prop.Depend = McDynPropertyImpl2.DependTypes.Double;
                        }
                        else if (sDepend == McDynPropertyImpl2.DependTypes.Taker.ToString())
                        {
                            prop.Depend = McDynPropertyImpl2.DependTypes.Taker;
                            string sTakeSource = XTool.GetAttributeValue(xProp, "takeSource");
                            if (sTakeSource != string.Empty)
                            {
                                mapTakeClients[prop.Name] = sTakeSource;
                            }
                        }
                    }
                    #endregion

                    #region ReadOnly

                    string sReadOnly = XTool.GetAttributeValue(xProp, "readonly");
                    if (sReadOnly != string.Empty)
                    {
                        try { prop.SetReadOnly(System.Convert.ToBoolean(sReadOnly)); }
                        catch (Exception e)
                        {
                            McContext.DebugOutputMessage(e);
                            prop.SetReadOnly(false);
                        }
                    }
                    // Min and max are read only for int and real data, and measure category and
                    // unit only for real data.
                    if (sDataType == "int")
                    {
                        string sMinValue = XTool.GetAttributeValue(xProp, "min");
                        if (sMinValue != string.Empty)
                        {
                            try { prop.MinValue = System.Convert.ToInt32(sMinValue); }
                            catch (Exception e)
                            {
                                McContext.DebugOutputMessage(e);
                            }
                        }
                        string sMaxValue = XTool.GetAttributeValue(xProp, "max");
                        if (sMaxValue != string.Empty)
                        {
                            try { prop.MaxValue = System.Convert.ToInt32(sMaxValue); }
                            catch (Exception e)
                            {
                                McContext.DebugOutputMessage(e);
                            }
                        }
                    }
                    if (sDataType == "real")
                    {
                        string sMinValue = XTool.GetAttributeValue(xProp, "min");
                        if (sMinValue != string.Empty)
                        {
                            try { prop.MinValue = Util.ToDoubleEx(sMinValue); }
                            catch (Exception e)
                            {
                                McContext.DebugOutputMessage(e);
                            }
                        }
                        string sMaxValue = XTool.GetAttributeValue(xProp, "max");
                        if (sMaxValue != string.Empty)
                        {
                            try { prop.MaxValue = Util.ToDoubleEx(sMaxValue); }
                            catch (Exception e)
                            {
                                McContext.DebugOutputMessage(e);
                            }
                        }
                        string sUnitCategory = XTool.GetAttributeValue(xProp, "measureCategory");
                        if (sUnitCategory != string.Empty)
                        {
                            try
                            {
                                MeasureCategory unitCategory = XTool.GetMeasureCategoryFromString(sUnitCategory);
                                prop.SetUnitCategory(unitCategory);
                            }
                            catch (Exception e)
                            {
                                McContext.DebugOutputMessage(e);
                            }
                        }
                        string sUnitName = XTool.GetAttributeValue(xProp, "measureUnit");
                        if (sUnitName != string.Empty)
                        {
                            try
                            {
                                // The unit name is matched against the units of the category read
                                // just before, so the measureCategory attribute must be valid for
                                // measureUnit to apply.
                                List<Pelvira.Units.Name> names = XTool.GetMeasureCategoryUnitsList(prop.UnitCategory);
                                foreach (Pelvira.Units.Name nm in names)
                                {
                                    if (sUnitName == nm.ToString())
                                    {
                                        prop.SetUnitName(nm);
                                        break;
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                McContext.DebugOutputMessage(e);
                            }
                        }
                    }
                    #endregion

                    #region ComboBox
                    if (sCtrlType == "ComboBox")
                    {
                        prop.SubValuesList = new List<object>();
                        XmlNode xItems = xProp.SelectSingleNode("ListItems");
                        if (xItems is not null)
                        {
                            XmlNodeList xItemList = xItems.SelectNodes("item");
                            if (xItemList is not null)
                            {
                                for (int k = 0; k < xItemList.Count; k++)
                                {
                                    try
                                    {
                                        XmlNode xItem = xItemList.Item(k);
                                        string sItem = xItem.InnerText;
                                        if ("int" == sDataType)
                                        {
                                            prop.SubValuesList.Add(Convert.ToInt32(sItem));
                                        }
                                        else if ("real" == sDataType)
                                        {
                                            prop.SubValuesList.Add(Util.ToDoubleEx(sItem));
                                        }
                                        else
                                        {
                                            prop.SubValuesList.Add(sItem);
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        McContext.DebugOutputMessage(e);
                                    }
                                }
                            }
                        }
                        string sIsFixed = XTool.GetAttributeValue(xProp, "fixed");
                        // Case is ignored: "True" or a missing attribute makes the list fixed, and
                        // "false" makes it free.
                        prop.IsFixedList = ("true" == sIsFixed.ToLower() || string.Empty == sIsFixed);
                        string sMaxCount = XTool.GetAttributeValue(xProp, "maxCount");
                        if (sMaxCount != string.Empty)
                        {
                            try { prop.SubValuesMaxCount = System.Convert.ToInt32(sMaxCount); }
                            catch (Exception e)
                            {
                                McContext.DebugOutputMessage(e);
                            }
                        }
                    }
                    #endregion

                    //fix system comboboxes
                    if (prop.Name.StartsWith("SystemComboBox_"))
                    {
                        // System color and lineweight text is turned back into values by XTool,
                        // reversing the names and RGB form written by _CreatePropertyNode.
                        if ("color" == sDataType)
                        {
                            prop.Value = XTool.MakeColorValue(sDataVal);
                        }
                        else if ("lineweight" == sDataType)
                        {
                            prop.Value = XTool.MakeLineweightValue(sDataVal);
                        }
                    }

                    //store the read property
                    prop.CreateFinalize();
                    arraySystems.Add(prop);
                    nCount++;

                }
            }

            #endregion property list
        }

        // reset system properties
        RemoveSystemProperties();
        //remove all exist takers
        ClearTakeData();
        //remove prev prop template from custom props
        TemplateUId = 0;
        // Setting an empty TemplateName also resets CustomName to the localized type name, before
        // the template's own values are applied.
        TemplateName = string.Empty;

        // reset template data of connectors and equipment
        if (this is McConnectorObj2)
        {
            (this as McConnectorObj2).TemplateGraphics.Clear();
            (this as McConnectorObj2).TraceTemplateUId = 0L;
            (this as McConnectorObj2).TraceTemplateName = string.Empty;
        }
        else if (this is McEquipmentObj2)
        {
            (this as McEquipmentObj2).TemplateGraphics.Clear();
            (this as McEquipmentObj2).TraceTemplateUId = 0L;
            (this as McEquipmentObj2).TraceTemplateName = string.Empty;
        }

        // apply the new properties
        if (0 < arraySystems.Count)
        {
            // The count returned by SetNewProperties is not used. Take links are restored by
            // matching names in the GetProperties list, which includes the volatile properties.
            SetNewProperties(arraySystems, bMcSerial);
            if (0 < mapTakeClients.Count)
            {
                List<McDynamicProperty> array = (GetProperties() as List<McDynamicProperty>);
                var keys = mapTakeClients.Keys.ToList();
                foreach (var key in keys)
                {
                    McDynamicProperty tmpPropClient = null;
                    McDynamicProperty tmpPropSource = null;
                    foreach (var p in array)
                    {
                        if (p.Name == key)
                        {
                            tmpPropClient = p;
                        }
                        else if (p.Name == mapTakeClients[key])
                        {
                            tmpPropSource = p;
                        }
                        if (tmpPropClient is not null && tmpPropSource is not null)
                        {
                            break;
                        }
                    }
                    if (tmpPropClient is not null && tmpPropSource is not null)
                    {
                        MakeTakerProperty(tmpPropClient as McDynPropertyImpl2, tmpPropSource as McDynPropertyImpl2);
                    }
                }
            }
        }

        //
        // read markers
        //
        List<long> lMarkerIds = new List<long>();
        // Marker ids that fail to parse as hex are logged and skipped.
        XmlNode xMarkers = xTemplate.SelectSingleNode("Markers");
        if (xMarkers is not null)
        {
            XmlNodeList xMarker = xMarkers.SelectNodes("Marker");
            if (xMarker is not null)
            {
                foreach (XmlNode xItem in xMarker)
                {
                    try
                    {
                        long id = long.Parse(xItem.InnerText, System.Globalization.NumberStyles.AllowHexSpecifier);
                        lMarkerIds.Add(id);
                    }
                    catch (Exception e)
                    {
                        McContext.DebugOutputMessage(e);
                    }
                }
            }
        }

        //attach markers
        if (TryModify())
        {
            // The markers are replaced only when modification is allowed, and each loaded uid
            // starts with a null id until its drawing object is attached.
            m_mapMarkers.Clear();
            foreach (long id in lMarkerIds)
            {

                m_mapMarkers[id] = McObjectId.Null;
            }
        }
        return nCount;
    }



    //
    // selects a folder and returns the template element with the given name in it
    //
    // NameTemplate  template element name
    // DbType        element data type
    // sFolderPath   initial folder path, receives the selected path
    protected Element _SelectTemplateFolderElement(string NameTemplate, Int32 DbType, ref string sFolderPath)
    {
        // Shows a folder dialog. In the chosen folder, an element of the requested type and name
        // is reused if the user agrees to overwrite it, and refusing returns null. Otherwise a new
        // element is created with an empty "Template" text document. A DbType of 0 or less
        // disables both the type filter and the type assignment.
        Connection con = new Connection();
        if (con is null)
        {
            return null;
        }
        string sInitPath = null;
        if (string.Empty != sFolderPath)
        {
            sInitPath = sFolderPath;
        }
        Folder folder = con.ShowFolderBrowseDialog(null, sInitPath, Control.FromHandle(Handle) as Form);
        if (folder is null)
        {
            return null;
        }
        if (!folder.IsValid())
        {
            return null;
        }
        sFolderPath = con.GetFullPath(folder.ID);
        var eColElement = folder.GetElements();
        if (eColElement is null)
        {
            return null;
        }
        Element elemExisted = null;
        foreach (Element e in eColElement)
        {
            if (DbType > 0)
            {
                if (e.DataType != DbType) { continue; }
            }
            if (e.Name == NameTemplate)
            {
                if (DialogResult.Yes == MessageBox.Show(Resources.IDS_OVERWRITE_EXISTING_ELEMENT, McContext.ApplicationName(), MessageBoxButtons.YesNo))
                {
                    elemExisted = e; break;
                }
                else
                {
                    return null;
                }
            }
        }

        if (null == elemExisted)
        {
            Element eNew = folder.CreateElement(NameTemplate);
            if (DbType > 0)
            {
                eNew.DataType = DbType;
            }
            eNew.Update();
            Document d = eNew.CreateDocument("Template", Document.DocType.Text);
            d.Update();
            eNew.Update();
            return eNew;
        }
        return elemExisted;
    }

    //
    // lets the user select an existing template element of the given types
    //
    // listDbTypes element data types
    protected Element _SelectExistedTemplateElement(List<Int32> listDbTypes)
    {
        // Returns the first element picked in the browse dialog, or null when the dialog is
        // cancelled or returns nothing.
        Connection con = new Connection();
        if (con is null)
        {
            return null;
        }
        ElementFilter filter = new ElementFilter();
        filter.SetDataTypes(listDbTypes);
        var elements = con.ShowElementBrowseDialog(filter, Control.FromHandle(Handle) as Form);
        if (elements is null)
        {
            return null;
        }
        if (elements.Count < 1)
        {
            return null;
        }
        Element elem0 = null;
        foreach (var e in elements)
        {
            elem0 = e;
            break;
        }
        if (elem0 is null)
        {
            return null;
        }
        return elem0;
    }

    //
    // returns the template document of the element
    //
    protected Document _SelectTemplateDocument(Element elemTemplate)
    {
        // Returns the first text document whose system name is "Template", or null when there is
        // none.
        if (elemTemplate is null) { return null; }
        var eDocs = elemTemplate.GetDocuments(Document.DocType.Text, 0);
        foreach (Document d in eDocs)
        {
            var sName = d.SysName;
            if (sName == "Template")
            {
                return d;
            }
        }
        return null;
    }


    //
    // registry key name of the last used template
    //
    private string GetRegTemplateKeyName()
    {
        // Registry value name per concrete type: "Template." followed by the type's system name.
        return "Template." + Main.GetSystemTypeName(this);
    }
    //
    // registry key name of the last used folder
    //
    private string GetRegFolderKeyName()
    {
        return "Folder." + Main.GetSystemTypeName(this);
    }

    /// <summary>
    /// Returns the folder string parameter configured for the type code, or empty for any other
    /// code.
    /// </summary>
    public static string GetDbFolder4Template(Int32 DbType)
    {
        string ret = string.Empty;
        if (DbType == 820)
        {
            ret = McParamManager.GetStringParam(32001);
        }
        else if (DbType == 821)
        {
            ret = McParamManager.GetStringParam(32002);
        }
        else if (DbType == 822)
        {
            ret = McParamManager.GetStringParam(32003);
        }
        return ret;
    }

    /// <summary>
    /// Reads the hex uid written by RegSaveTemplateAsLast. A non-string or unparseable value gives
    /// null.
    /// </summary>
    virtual public Element GetRegistryLastTemplate()
    {
        var key = Main.RegGetModuleKey(false);
        var value = Main.RegGetKeyValue(key, GetRegTemplateKeyName());
        Main.RegCloseKey(key);
        if (value is not string)
        {
            return null;
        }
        long uid = 0L;
        try { uid = long.Parse((string)value, System.Globalization.NumberStyles.AllowHexSpecifier); }
        catch (Exception e)
        {
            McContext.DebugOutputMessage(e);
            return null;
        }
        Connection con = new Connection();
        if (con is null) { return null; }
        Element el = con.GetElement(uid);
        return el;
    }

    /// <summary>
    /// A zero uid is not saved. Otherwise the uid is written in hex, so 4660 is stored as "1234".
    /// </summary>
    virtual public bool RegSaveTemplateAsLast()
    {
        if (0 == TemplateUId) { return false; }
        string sValue = string.Format(McContext.GetCulture(), "{0:X}", TemplateUId);
        var key = Main.RegGetModuleKey(true);
        bool res = Main.RegPutKeyValue(key, GetRegTemplateKeyName(), sValue);
        Main.RegCloseKey(key);
        return res;
    }

    /// <summary>
    /// Queues every marker object for deferred erase, then queues each reactor that is a
    /// McDynPropObject2 for erase and delayed link updates, except when both this object and the
    /// reactor are traces. The marker map is cleared, and this object is queued for a link update.
    /// </summary>
    public override void OnErase()
    {
        var eMap = m_mapMarkers.GetEnumerator();
        while (eMap.MoveNext())
        {
            Main.Objects4Erase.Add(eMap.Current.Value);
        }
        m_mapMarkers.Clear();
        var listReactors = this.DbEntity.GetReactors();
        foreach (var r in listReactors)
        {
            var onetwo = r.GetObject() as McDynPropObject2;
            if (onetwo is not null)
            {
                if (!(this is McTraceObj2) || !(onetwo is McTraceObj2))
                {
                    Main.Objects4Erase.Add(r);
                    Main.AddNetObject4DelayLinksUpdate(onetwo);
                }
            }
        }
        Main.AddNetObject4DelayLinksUpdate(this);
    }

    /// <summary>
    /// Returns s_Ok when at least one related property value was copied, otherwise
    /// e_NotImplemented.
    /// </summary>
    override public hresult OnUpdate()
    {
        int nCountUpss = UpdateInteractObjects();
        if (0 < nCountUpss)
        {
            return hresult.s_Ok;
        }
        return hresult.e_NotImplemented;
    }

    /// <summary>
    /// Copies each Double-relation value of this object into the same-named Double-relation
    /// property of every reactor object. TryModify on a target is asked before its first change; if
    /// refused, that property is skipped and the next difference asks again. Returns the number of
    /// values copied.
    /// </summary>
    public int UpdateInteractObjects()
    {
        var mapInteracts = GetInteractObjects();
        if (mapInteracts.Count == 0) { return 0; }

        var mapMemRels = GetRelationProperties();
        if (0 == mapMemRels.Count) { return 0; }

        int nUpdateCount = 0;
        foreach (var objInt in mapInteracts)
        {
            var mapIntRels = objInt.GetRelationProperties();
            if (0 == mapIntRels.Count) { continue; }
            bool flagModify = false;
            var eMem = mapMemRels.GetEnumerator();
            while (eMem.MoveNext())
            {
                var prpMem = eMem.Current.Value;
                McDynPropertyImpl2 prpInt = null;
                if (mapIntRels.TryGetValue(eMem.Current.Value.Name, out prpInt))
                {
                    if (prpInt.Value != prpMem.Value)
                    {
                        if (!flagModify)
                        {
                            if (!objInt.TryModify()) { continue; }
                            flagModify = true;
                        }
                        prpInt.Value = prpMem.Value;
                        nUpdateCount++;
                    }
                }
            }
        }
        return nUpdateCount;
    }

    /// <summary>
    /// Returns a new map holding only the properties with Double dependency.
    /// </summary>
    public virtual Dictionary<string, McDynPropertyImpl2> GetRelationProperties()
    {
        Dictionary<string, McDynPropertyImpl2> mapRet = new Dictionary<string, McDynPropertyImpl2>();
        var eMem = m_mapDynProperties.GetEnumerator();
        while (eMem.MoveNext())
        {
            if (eMem.Current.Value.Depend == McDynPropertyImpl2.DependTypes.Double)
            {
                mapRet.Add(eMem.Current.Key, eMem.Current.Value);
            }
        }
        return mapRet;
    }

    /// <summary>
    /// Collects the McDynPropObject2 objects among this entity's reactors, without duplicates.
    /// </summary>
    public virtual HashSet<McDynPropObject2> GetInteractObjects()
    {
        HashSet<McDynPropObject2> hsetRet = new HashSet<McDynPropObject2>();
        var listReactors = this.DbEntity.GetReactors();
        foreach (var r in listReactors)
        {
            var onetwo = r.GetObject() as McDynPropObject2;
            if (onetwo is not null)
            {
                hsetRet.Add(onetwo);
            }
        }
        return hsetRet;
    }


    /// <summary>
    /// Works in the other direction from UpdateInteractObjects: it pulls Double-relation values
    /// from objFrom into this object and, after each change, spreads it to take clients through
    /// OnUpdatePropertyTakeSource. Returns the number of values changed.
    /// </summary>
    public int UpdateRelationPropertiesFrom(McDynPropObject2 objFrom)
    {
        if (objFrom is null) { return 0; }
        var mapIntRels = GetRelationProperties();
        if (0 == mapIntRels.Count) { return 0; }
        int nUpdateCount = 0;
        var mapMemRels = objFrom.GetRelationProperties();
        if (0 == mapMemRels.Count) { return 0; }
        bool flagModify = false;
        var eMem = mapIntRels.GetEnumerator();
        while (eMem.MoveNext())
        {
            var prpInt = eMem.Current.Value;
            McDynPropertyImpl2 prpMem = null;
            if (mapMemRels.TryGetValue(eMem.Current.Value.Name, out prpMem))
            {
                if (prpMem.Value != prpInt.Value)
                {
                    if (!flagModify)
                    {
                        if (!TryModify()) { continue; }
                        flagModify = true;
                    }
                    prpInt.Value = prpMem.Value;
                    OnUpdatePropertyTakeSource(prpInt);
                    nUpdateCount++;
                }
            }
        }
        return nUpdateCount;
    }

    /// <summary>
    /// Adds only a uid that is not already present, so an existing entry is never replaced here.
    /// </summary>
    public bool AddMarker(long uidDb, McObjectId idObj)
    {
        if (m_mapMarkers.ContainsKey(uidDb)) { return false; }
        if (!TryModify()) { return false; }
        m_mapMarkers[uidDb] = idObj;
        return true;
    }

    internal bool ClearMarkers()
    {
        if (!TryModify()) { return false; }
        m_mapMarkers.Clear();
        return true;
    }

    /// <summary>
    /// Erases the marker's entity when its id resolves, then removes the entry. An unknown uid
    /// returns false without TryModify.
    /// </summary>
    public bool RemoveMarker(long uid)
    {
        McObjectId idMarker = McObjectId.Null;
        if (!m_mapMarkers.TryGetValue(uid, out idMarker)) { return false; }
        if (!TryModify()) { return false; }
        var obj = idMarker.GetObject();
        {
            if (obj is not null)
            {
                var ent = obj.Cast<McDbEntity>();
                ent?.Erase();
            }
        }
        m_mapMarkers.Remove(uid);
        return true;
    }


    /// <summary>
    /// Outside a document it returns false with a null list. Otherwise it copies the markers whose
    /// id is null or still resolves to an object, and leaves out stale ids.
    /// </summary>
    public bool PrepareMarkers4Rebuild(out List<KeyValuePair<long, McObjectId>> tmarkers)
    {
        tmarkers = null;
        if (DbEntity.DocumentID.IsNull) { return false; }
        tmarkers = new List<KeyValuePair<long, McObjectId>>();
        var eMark = m_mapMarkers.GetEnumerator();
        while (eMark.MoveNext())
        {
            var cur0 = eMark.Current.Value;
            if (!cur0.IsNull)
            {
                var obj = cur0.GetObject();
                if (obj is null)
                {
                    continue;
                }
            }
            tmarkers.Add(new KeyValuePair<long, McObjectId>(eMark.Current.Key, eMark.Current.Value));
        }
        return true;
    }

    /// <summary>
    /// Works only for equipment in a document. Each McDynPropObject2 child is re-pointed at this
    /// object, linked as a reactor, added to the current document at the current style scale if it
    /// is not already there, queued for marker rebuild, and registered with the physical manager
    /// when it has no project node.
    /// </summary>
    public virtual bool RebuildSubObjects()
    {
        var dbMngr = DbEntity.DocumentID;
        if (dbMngr.IsNull){            return false;}
        if (!(this is McEquipmentObj2)) { return false; }
        var childIds = DbEntity.ChildrenIds;
        foreach (var oneId in childIds)
        {
            var conObj = oneId.GetObject() as McDynPropObject2;
            if (conObj is not null)
            {
                if (conObj is McConnectorObj2)
                {
                    var con = (conObj as McConnectorObj2);
                    var param = con.Param;
                    if (param.ID != ID)
                    {
                        param.ID = ID;
                        con.Param = param;
                    }
                }


                // The TryModify result is not checked, so the reactor is added either way.
                TryModify();
                DbEntity.AddReactor(oneId, true);
                if (conObj.DbEntity.DocumentID.IsNull)
                {
                    /*set the current scale*/
                    conObj.DbEntity.Scale = McObjectManager.CurrentStyle.Scale;
                    conObj.DbEntity.AddToCurrentDocument();
                    conObj.OnPersistentReactor(DbEntity, false);
                }

                Main.Objects4RebuildMarkers.Add(conObj.ID);
                if (conObj.DbEntity.ProjectNode is null)
                {
                    Main.NetSwitcher.ActiveManager.MgrPhys.AddObject(conObj);
                }
            }
        }
        return true;
    }

 

    /// <summary>
    /// Projects the bounding box base point and opposite corner onto the UCS x line through the
    /// grip base. When a projection lies ahead along x, the offset is 1.5 times its distance, but
    /// never less than rScreenScaleOffset. For example, a forward distance of 4 with screen offset
    /// 2 gives 6. The zero-length branch uses half the length of a nonzero projection. Objects that
    /// are neither connectors nor equipment give 0.
    /// </summary>
    protected double GetTurnGripOffset(double rScreenScaleOffset)
    {
        Point3d pntGripBase;
        Vector3d vecGripBaseDir;
        var con = this as McConnectorObj2;
        var eqp = this as McEquipmentObj2;
        if (con is not null)
        {
            pntGripBase = con.ucsOrigin;
            vecGripBaseDir = con.ucsX;
        }
        else if (eqp is not null)
        {
            pntGripBase = eqp.ucsOrigin;
            vecGripBaseDir = eqp.ucsX;
        }
        else
        {
            return 0.0;
        }
        Line3d ln = new Line3d(pntGripBase, vecGripBaseDir);
        Point3d pntMinExtents = ln.ClosestPointTo(DbEntity.BoundingBox.BasePoint);
        Point3d pntMinMax = ln.ClosestPointTo(DbEntity.BoundingBox.BasePoint + DbEntity.BoundingBox.Direction1 + DbEntity.BoundingBox.Direction2);
        Vector3d vecMin = pntMinExtents - pntGripBase;
        Vector3d vecMax = pntMinMax - pntGripBase;
        Vector3d vecAlign = Vector3d.Identity;
        if (!vecMin.IsZeroLength(Main.tol) && vecMin.IsCodirectionalTo(vecGripBaseDir, Main.tol))
        {
            vecAlign = vecMin;
        }
        else if (!vecMax.IsZeroLength(Main.tol) && vecMax.IsCodirectionalTo(vecGripBaseDir, Main.tol))
        {
            vecAlign = vecMax;
        }
        double rOffset = Util.Max(vecAlign.Length * 1.5, rScreenScaleOffset);
        if (vecAlign.IsZeroLength(Main.tol))
        {
            if (!vecMin.IsZeroLength(Main.tol))
            {
                vecAlign = vecMin;
            }
            else if (!vecMax.IsZeroLength(Main.tol))
            {
                vecAlign = vecMax;
            }
            rOffset = Util.Max(vecAlign.Length * 0.5, rScreenScaleOffset);
        }
        return rOffset;
    }


    /// <summary>
    /// When aligned to a trace, re-reads the parameter at the moved grip point. If the point is off
    /// the trace, the reactor link is removed and the parameter purged. With no id, objects in the
    /// bounding box extended to the point are searched, and the first other trace giving a
    /// parameter at its nearest point becomes the new alignment, after its relation values are
    /// pulled and a reactor is added. Returns true unless grip or param is null.
    /// </summary>
    virtual internal bool UpdateAlignParamState(McBaseGrip grip, Vector3d offset, ref McGeomParam paramAlign)
    {
        if (grip is null || paramAlign is null) { return false; }
        var idOld = paramAlign.ID;
        var objCurAlign = paramAlign.ID.GetObject() as McEntity;
        if (objCurAlign is McTraceObj2)
        {
            var objTraceCur = (objCurAlign as McTraceObj2);
            var paramMove = objTraceCur.DbEntity.GetParamAtPoint(grip.Position + offset);
            if (paramMove is null)
            {
                objTraceCur.TryModify();
                objTraceCur.DbEntity.RemoveReactor(ID);
                paramAlign.Purge();
            }
            else
            {
                paramAlign = paramMove;
            }
        }
        if (paramAlign.ID.IsNull)
        {
            ObjectFilter eFilter = new ObjectFilter();
            eFilter.Bound = DbEntity.BoundingBox;
            eFilter.Bound.ExtendTo(grip.Position + offset);
            eFilter.AddDoc(McDocumentsManager.GetActiveDoc());
            var eSel = McObjectManager.SelectObjects(eFilter);
            foreach (McObjectId id in eSel)
            {
                if (id == ID || id == idOld)
                {
                    continue;
                }
                var objCurNew = id.GetObject() as McDynPropObject2;
                if (objCurNew is not null)
                {
                    McGeomParam paramNew = null;
                    if (objCurNew is McTraceObj2)
                    {
                        var objTrace = (objCurNew as McTraceObj2);
                        var curvTrace = objTrace.Trace;
                        var pntNearest = curvTrace.ClosestPointTo(grip.Position + offset);
                        paramNew = objCurNew.DbEntity.GetParamAtPoint(pntNearest);
                    }
                    if (paramNew is not null)
                    {
                        UpdateRelationPropertiesFrom(objCurNew);
                        objCurNew.TryModify();
                        objCurNew.DbEntity.AddReactor(ID, true);
                        paramAlign = paramNew;
                        break;
                    }
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Returns true for any non-null property, and subclasses can override it.
    /// </summary>
    virtual public bool OnDynButtonClick(McDynPropertyImpl2 prop)
    {
        if (prop is null) { return false; }
        return true;
    }

    /// <summary>
    /// Builds an RTF list of the CustomIds of linked connectors, each followed by a space. A good
    /// link is colored Main.ColorLinkGood and any other black, in the form's font when a form is
    /// found. When the object has no entry in the link map, the value becomes "_". Returns false
    /// when there is no manager or the link data is not valid.
    /// </summary>
    public bool RebuildLiveLinksValue(McDynPropertyImpl2 propLiveLinks)
    {
        if (propLiveLinks is null) { return false; }
        var netMgr = Main.NetSwitcher.ActiveManager;
        if (netMgr is null)
        {
            return false;
        }
        if (!netMgr.MgrScheme.adIsValidLinksData)
        {
            return false;
        }
        Pelvira.WinForms.Controls.RichEdit.RTFDocument doc = new Pelvira.WinForms.Controls.RichEdit.RTFDocument();
        Font font0 = null;
        var form0 = Control.FromHandle(m_Handle) as Form;
        if (form0 is not null)
        {
            font0 = Renlelia.GUI.FontCacher.GetFont(new Renlelia.GUI.FontDescriptor(form0.Font));
        }
        string sValUpdated = string.Empty;
        List<uint> lCons = null;
        if (netMgr.MgrScheme.adIdLinks.TryGetValue(ObjNetId, out lCons))
        {
            List<Color> vcolor = new List<Color>();
            foreach (uint ciduint in lCons)
            {
                McNetCustomInfo pCustomInfo = null;
                if (netMgr.MgrScheme.adConnectors.TryGetValue(ciduint, out pCustomInfo))
                {
                    bool bGood = false;
                    // The link state is looked up under the key (this, connector) and then under
                    // (connector, this). When both are missing, bGood stays false.
                    ulong ulLinkKey = Main.MakeUInt64(ObjNetId, ciduint);
                    if (!netMgr.MgrScheme.adLinkStates.TryGetValue(ulLinkKey, out bGood))
                    {
                        ulong ulkey2 = Main.MakeUInt64(ciduint, ObjNetId);
                        netMgr.MgrScheme.adLinkStates.TryGetValue(ulkey2, out bGood);
                    }

                    if (bGood)
                    {
                        vcolor.Add(Main.ColorLinkGood);
                    }
                    else
                    {
                        vcolor.Add(Color.Black);
                    }
                    var ptext = new Pelvira.WinForms.Controls.RichEdit.PrintText(doc);
                    ptext.Text = pCustomInfo.CustomId.ToString(McContext.GetCulture()) + " ";
                    ptext.TextProperties.Brush = bGood ? new SolidBrush(Main.ColorLinkGood) : Brushes.Black as SolidBrush;
                    if (font0 is not null)
                    {
                        ptext.TextProperties.Font = font0;
                    }
                    doc.Elements.Add(ptext);
                }
            }
            sValUpdated = doc.Rtf;
        }
        if (string.Empty == sValUpdated)
        {
            sValUpdated = "_";
        }
        propLiveLinks.Value = sValUpdated;
        return true;
    }


    //align to the axis or the edge of the trace
    public bool UpdateAttachTracePosition(McTraceObj2 objTrace)
    {
        if (objTrace is null) { return false; }
        var con = this as McConnectorObj2;
        var eqp = this as McEquipmentObj2;
        if (con is null && eqp is null)
        {
            return false;
        }
        double val0 = 0.0;
        int nType0 = 1;
        if (objTrace.IsMeasureLinetype())
        {
            val0 = objTrace.Assist.Maker.Thickness;
            var paramList = objTrace.Assist.Parameters;
            foreach (LinetypeParameter lp in paramList)
            {
                if (lp.typeMeasure == MeasureParameterTypes.TextHorzAlign)
                {
                    nType0 = (int)lp.Value;
                    break;
                }
            }
        }
        // Non-measure linetypes keep val0 at 0.0, and that fails this test, so only measure
        // linetypes are attached.
        if (nType0 < 0 || Util.FLE(val0, 0.0, 0.0001))
        {
            return false;
        }
        var propMember = GetProperty("AttachToTrace") as McDynPropertyImpl2;
        if (propMember is null) { return false; }
        var vTypeAttach = (AttachToTraceTypes)propMember.GetValue();
        if (vTypeAttach == AttachToTraceTypes.None)
        {
            return false;
        }
        var pTrace = objTrace.Trace;
        if (nType0 == 0)
        {
            var showCoef = -1.0;
            var lTmpTrace = pTrace.GetTrimmedOffset(showCoef * val0 / 2.0);
            if (lTmpTrace.Count > 0)
            {
                pTrace = lTmpTrace[0];
            }
        }
        else if (nType0 == 2)
        {
            var showCoef = 1.0;
            var lTmpTrace = pTrace.GetTrimmedOffset(showCoef * val0 / 2.0);
            if (lTmpTrace.Count > 0)
            {
                pTrace = lTmpTrace[0];
            }
        }
        Point3d ucsBase = Point3d.Origin;
        Vector3d ucsX = Vector3d.Identity;
        Vector3d ucsY = Vector3d.Identity;
        if (con is not null)
        {
            ucsBase = con.ucsOrigin;
            ucsX = con.ucsX;
            ucsY = con.ucsY;
        }
        else if (eqp is not null)
        {
            ucsBase = eqp.ucsOrigin;
            ucsX = eqp.ucsX;
            ucsY = eqp.ucsY;
        }
        var pntNearestAxis = pTrace.ClosestPointTo(ucsBase);
        var pntNearestPlus = pntNearestAxis + (ucsY * val0 / 2.0);
        var pntNearestMinus = pntNearestAxis - (ucsY * val0 / 2.0);
        var vecNearest = pntNearestMinus - pntNearestPlus;
        if (vTypeAttach == AttachToTraceTypes.Axis)
        {
            if (con is not null)
            {
                con.ucsOrigin = pntNearestAxis;
            }
            else if (eqp is not null)
            {
                eqp.ucsOrigin = pntNearestAxis;
            }
        }
        else if (vTypeAttach == AttachToTraceTypes.Edge)
        {
            if (ucsY.IsCodirectionalTo(vecNearest, Main.tol))
            {
                if (con is not null)
                {
                    con.ucsOrigin = pntNearestMinus;
                }
                else if (eqp is not null)
                {
                    eqp.ucsOrigin = pntNearestMinus;
                }
            }
            else
            {
                if (con is not null)
                {
                    con.ucsOrigin = pntNearestPlus;
                }
                else if (eqp is not null)
                {
                    eqp.ucsOrigin = pntNearestPlus;
                }
            }
        }
        return true;
    }
    #endregion 

    #region Static Tools

    /// <summary>
    /// Returns a flat sysName-to-value-text map of every prop in the main template's groups,
    /// ignoring children. A duplicate name keeps the last value. A missing "Template" document or
    /// any parse error is logged and leaves the map empty or partly filled.
    /// </summary>
    public static Dictionary<string, string> GetTemplateProperties(Element elemTemplate)
    {
        var dRet = new Dictionary<string, string>();
        try
        {
            Document docProp = null;
            var docs = elemTemplate.GetDocuments(Document.DocType.Text, 0);
            foreach (Document d in docs)
            {
                var sName = d.SysName;
                if (sName == "Template")
                {
                    docProp = d;
                    break;
                }
            }
            XmlDocument xDoc = new XmlDocument();
            xDoc.XmlResolver = null;
            xDoc.Load(new StringReader(docProp.Text));
            XmlNode xRoot = xDoc.SelectSingleNode("root");
            XmlNode xTemplates = xRoot.SelectSingleNode("Templates");
            XmlNode xMain = xTemplates.SelectSingleNode("Template");
            XmlNodeList xGroupList = xMain.SelectNodes("group");
            for (int i = 0; i < xGroupList.Count; i++)
            {
                XmlNode xGroup = xGroupList.Item(i);
                string sCategory = XTool.GetAttributeValue(xGroup, "userName");
                if (xGroup is not null)
                {
                    XmlNodeList xPropList = xGroup.SelectNodes("prop");
                    if (xPropList is not null)
                    {
                        for (int j = 0; j < xPropList.Count; j++)
                        {
                            XmlNode xProp = xPropList.Item(j);
                            string sSysName = XTool.GetAttributeValue(xProp, "sysName");
                            string sDataValue = XTool.GetAttributeValue(xProp, "value");
                            dRet[sSysName] = sDataValue;
                        }
                    }
                }
            }
        }
        catch (Exception e)
        {
            McContext.DebugOutputMessage(e);
        }
        return dRet;
    }
    #endregion
    /// <summary>
    /// Only the exact UCS origin of a connector or equipment, within Main.tol, yields a parameter,
    /// tagged with GSMarker 29999. OnGetPointAtParam turns that marker back into the origin.
    /// </summary>
    public override McGeomParam OnGetParamAtPoint(Point3d pnt)
    {
        Point3d p;
        if (this is McConnectorObj2) { p = (this as McConnectorObj2).ucsOrigin; } else if (this is McEquipmentObj2) { p = (this as McEquipmentObj2).ucsOrigin; } else { return null; }
        if (p.IsEqualTo(pnt, Main.tol))
        {
            return new McGeomParam { ID = ID, GSMarker = 29999, Data = 0L };
        }
        return null;
    }

    /// <summary>
    /// Resolves only the 29999 marker to the UCS origin of a connector or equipment. Other markers
    /// and other subclasses give e_NotImplemented, and a null parameter gives e_InvalidArg.
    /// </summary>
    public override hresult OnGetPointAtParam(ref Point3d pnt, McGeomParam param, ref EntityGeometry geom)
    {
        if (param is null) return hresult.e_InvalidArg;
        if (param.GSMarker == 29999)
        {
            if (this is McConnectorObj2) { pnt = (this as McConnectorObj2).ucsOrigin; return hresult.s_Ok; } else if (this is McEquipmentObj2) { pnt = (this as McEquipmentObj2).ucsOrigin; return hresult.s_Ok; }
        };
        return hresult.e_NotImplemented;
    }
}
