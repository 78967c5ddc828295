/*
 * Identifies the properties shown for a projection view and for specification settings, so they
 * can serve as keys in equality-based collections. A PropertySourceID says where a property's data
 * comes from: a projection, identified by its view direction, or an object type or a single
 * object, each tied to a specification settings module. Each source lists its PropertyID keys
 * through GetPropIDList. The projection list is fixed, while the specification list depends on
 * which settings SpecTypeSettings reports as required and, for bolted connections, on the
 * components of the referenced object. PropertyID pairs a property enum value with its source and
 * supplies a localized display name, and BoltConnCompPropertyID also tells bolted-connection
 * components apart.
 */
using System.Collections.Generic;

using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Mc3D;


namespace McKM.UI.ViewModels
{
    /// <summary>Описывает источник свойства обзорного вида</summary>
    public abstract class PropertySourceID : System.IEquatable<PropertySourceID>
    {
        /// <summary>Источник данных</summary>
        public enum ePropertySource
        {
            /// <summary>
            /// The kind takes part in every shown source's equality and hash, so an object-type
            /// source and an object source with the same settings never compare equal.
            /// </summary>
            None = 0,       // - нет данных
            Projection,     // - проекция
            ObjectType,     // - тип объекта
            Object,         // - объект
        };

        /// <summary>
        /// Источник данных
        /// </summary>
        protected ePropertySource m_PropertySource;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="propSource">Источник данных</param>
        public PropertySourceID(ePropertySource propSource)
        {
            // The shown subclasses pass a fixed kind: ProjectionSourceID passes Projection, and
            // SpecTypeSourceID passes ObjectType or Object depending on which constructor is used.
            m_PropertySource = propSource;
        }

        /// <summary>
        /// Метод, предоставляющий список идентифаторов свойств, к которым имеет отношение текущий идентификатор
        /// </summary>
        /// <returns>Список идентификаторов</returns>
        public abstract List<PropertyID> GetPropIDList();

        /// <summary>
        /// Проверка того, что this и other имеют одинаковые Property
        /// </summary>
        /// <param name="other">Сравниваемый объект</param>
        /// <returns> Равны или нет</returns>
        public abstract bool Equals(PropertySourceID other);

        /// <summary>
        /// Метод получения направеления проекции
        /// </summary>
        /// <returns>Направление проекции</returns>
        public abstract ViewDirection GetProjectionViewDirection();

        /// <summary>Источник данных</summary>
        public ePropertySource PropertySource { get { return m_PropertySource; } }

        //--------------------------------------------------------------------------------
        public override bool Equals(object obj)
        {
            // An argument of an unrelated type becomes null here, and both shown typed overrides
            // return false for null, so the comparison yields false.
            return Equals(obj as PropertySourceID);
        }

        //--------------------------------------------------------------------------------
        public override int GetHashCode()
        {
            // Only the kind is hashed here; subclasses add the hashes of fields they compare, so
            // equal sources still get equal hashes.
            return PropertySource.GetHashCode();
        }
    }

    /// <summary>Описывает запрос свойств, относящихся к проекции
    /// Свойства:
    ///     Projection_ShowHeaderText
    ///     Projection_Designation
    ///     Projection_NameType
    ///     Projection_NameFormat
    ///     Projection_UserName
    ///     Projection_FullName
    ///     Projection_ShowScaleInHeaderText
    ///     Projection_TextHeight
    ///     Projection_TextStyle
    ///     Projection_ShowHiddenLines
    ///     Projection_HiddenLinesScaleSource
    ///     Projection_HiddenLinesScale
    ///     Projection_ShowWelds
    ///     Projection_WeldsPresentType
    ///     Projection_PresentType
    ///     Projection_AutoUpdate
    ///     Projection_ShowAxisGrid
    /// </summary>
    public class ProjectionSourceID : PropertySourceID
    {
        /// <summary>
        /// Направление проекции
        /// </summary>
        private ViewDirection m_ViewDirection;

        /// <summary>Конструктор</summary>
        /// <param name="viewDirection">Направление проекции</param>
        public ProjectionSourceID(ViewDirection viewDirection) : base(ePropertySource.Projection) { m_ViewDirection = viewDirection; }

        /// <summary>Направление проекции</summary>
        public ViewDirection ViewDirection { get { return m_ViewDirection; } }

        //--------------------------------------------------------------------------------
        public override List<PropertyID> GetPropIDList()
        {
            // A new list is built on every call, holding all seventeen projection properties, each
            // pointing back to this source.
            return new List<PropertyID>()
            {
                new PropertyID(this,PropertyID.eProperty.Projection_ShowHeaderText)
                ,new PropertyID(this,PropertyID.eProperty.Projection_Designation)
                ,new PropertyID(this,PropertyID.eProperty.Projection_NameType)
                ,new PropertyID(this,PropertyID.eProperty.Projection_NameFormat)
                ,new PropertyID(this,PropertyID.eProperty.Projection_UserName)
                ,new PropertyID(this,PropertyID.eProperty.Projection_FullName)
                ,new PropertyID(this,PropertyID.eProperty.Projection_ShowScaleInHeaderText)
                ,new PropertyID(this,PropertyID.eProperty.Projection_TextHeight)
                ,new PropertyID(this,PropertyID.eProperty.Projection_TextStyle)
                ,new PropertyID(this,PropertyID.eProperty.Projection_ShowHiddenLines)
                ,new PropertyID(this,PropertyID.eProperty.Projection_HiddenLinesScaleSource)
                ,new PropertyID(this,PropertyID.eProperty.Projection_HiddenLinesScale)
                ,new PropertyID(this,PropertyID.eProperty.Projection_ShowWelds)
                ,new PropertyID(this,PropertyID.eProperty.Projection_WeldsPresentType)
                ,new PropertyID(this,PropertyID.eProperty.Projection_PresentType)
                ,new PropertyID(this,PropertyID.eProperty.Projection_AutoUpdate)
                ,new PropertyID(this,PropertyID.eProperty.Projection_ShowAxisGrid)
            };
        }

        //--------------------------------------------------------------------------------
        public override bool Equals(PropertySourceID other)
        {
            // Equality rests on the runtime type and the view direction, so two sources built for
            // the same direction are interchangeable as dictionary keys.
            ProjectionSourceID projSourceID = other as ProjectionSourceID;
            if (projSourceID == null) return false;
            if (PropertySource != projSourceID.PropertySource) return false;
            if (ViewDirection != projSourceID.ViewDirection) return false;

            return true;
        }

        //--------------------------------------------------------------------------------
        public override int GetHashCode()
        {
            // The hash is the kind hash plus the direction hash; both parts come from fields that
            // Equals compares, so equal sources hash alike.
            return base.GetHashCode() + ViewDirection.GetHashCode();
        }
        
        //--------------------------------------------------------------------------------
        public override ViewDirection GetProjectionViewDirection()
        {
            return ViewDirection;
        }
    }

    /// <summary>
    /// Описывает запрос свойств, относящихся к спецификации заказа.
    /// Данное свойства могут быть запрошены для: Проекции, Типа объекта или Объекта
    /// - в зависимости от значения PropertySource
    /// Свойства:
    ///     SpecType_PresentType   
    ///     SpecType_ShowSectionHatch   
    ///     SpecType_ShowHoles  
    ///     SpecType_MarkNoteType_Beam
    ///     SpecType_MarkNoteType_Column
    ///     SpecType_MarkNoteType_Plate
    ///     SpecType_MarkContentType_Beam
    ///     SpecType_MarkContentType_Column
    ///     SpecType_MarkContentType_Plate
    ///     SpecType_MarkNoteType_BoltedConnection
    ///     SpecType_MarkContentType_BoltedConnection
    ///     SpecType_PresentType_BoltedConnection
    /// </summary>
    public class SpecTypeSourceID : PropertySourceID
    {
        /// <summary>Идентификатор источника обзорного вида</summary>
        private ProjectionSourceID m_ProjSourceID;

        /// <summary>Идентификатор модуля настроек для спецификации</summary>
        private SpecTypeID m_SettingsID;

        /// <summary>Идентификатор объекта</summary>
        private McObjectId m_ObjectID;

        /// <summary>Конструктор 1</summary>
        /// <param name="projSourceId">Идентификатор источника обзорного вида</param>
        /// <param name="id">Идентификатор модуля настроек для спецификации</param>
        public SpecTypeSourceID(ProjectionSourceID projSourceId, SpecTypeID id) : base(ePropertySource.ObjectType)
        {
            // An object-type source refers to no particular object, so ObjectID is
            // McObjectId.Null, and Equals ignores it for this kind.
            m_ProjSourceID = projSourceId;
            m_SettingsID = id;
            m_ObjectID = McObjectId.Null;
        }

        /// <summary>Конструктор 2</summary>
        /// <param name="projSourceId">Идентификатор источника обзорного вида</param>
        /// <param name="settingsId">Идентификатор модуля настроек для спецификации</param>
        /// <param name="objectId">Идентификатор объекта</param>
        public SpecTypeSourceID(ProjectionSourceID projSourceId, SpecTypeID settingsId, McObjectId objectId) : base(ePropertySource.Object)
        {
            // An object source applies the settings to one object, whose ID takes part in equality
            // and selects the bolted-connection components in GetPropIDList.
            m_ProjSourceID = projSourceId;
            m_SettingsID = settingsId;
            m_ObjectID = objectId;
        }

        /// <summary>Идентификатор источника обзорного вида</summary>
        public ProjectionSourceID ProjSourceID { get { return m_ProjSourceID; } }

        /// <summary>Идентификатор модуля настроек для спецификации</summary>
        public SpecTypeID SettingsID { get { return m_SettingsID; } }

        /// <summary>Идентификатор объекта</summary>
        public McObjectId ObjectID { get { return m_ObjectID; } }

        /// <summary>
        /// Метод, предоставляющий список идентифаторов свойств, к которым имеет отношение текущий идентификатор
        /// </summary>
        /// <returns>Список идентификаторов</returns>
        public override List<PropertyID> GetPropIDList()
        {
            // Entries are added only for the settings that SpecTypeSettings reports as required
            // for this module, in the order of the checks below, so the list may be empty.
            List<PropertyID> propIdList = new List<PropertyID>();

            //-------------------------------- Профили --------------------------------
            if (SpecTypeSettings.ArePresentTypeRequired(m_SettingsID))
                propIdList.Add(new PropertyID(this, PropertyID.eProperty.SpecType_PresentType));
            
            // The bolted-connection present type does not depend on the subtype prefix that
            // decides the mark entries further down.
            if (SpecTypeSettings.AreBoltedConnectionPresentTypeRequired(m_SettingsID))
                propIdList.Add(new PropertyID(this, PropertyID.eProperty.SpecType_PresentType_BoltedConnection));

            if (SpecTypeSettings.AreSectionHatchRequired(m_SettingsID))
                propIdList.Add(new PropertyID(this, PropertyID.eProperty.SpecType_ShowSectionHatch));

            if (SpecTypeSettings.AreShowHolesRequired(m_SettingsID))
                propIdList.Add(new PropertyID(this, PropertyID.eProperty.SpecType_ShowHoles));

            if (SpecTypeSettings.AreMarkNoteTypeRequired(m_SettingsID))
            {
                // The SubtypeRef prefix picks at most one entry: "Profile" gives Beam, and the
                // others give Column or Plate. Any other prefix adds nothing, even when mark notes
                // are required.
                if (m_SettingsID.SubtypeRef.StartsWith("Profile"))
                    propIdList.Add(new PropertyID(this, PropertyID.eProperty.SpecType_MarkNoteType_Beam));
                else if (m_SettingsID.SubtypeRef.StartsWith("Column"))
                    propIdList.Add(new PropertyID(this, PropertyID.eProperty.SpecType_MarkNoteType_Column));
                else if (m_SettingsID.SubtypeRef.StartsWith("Plate"))
                    propIdList.Add(new PropertyID(this, PropertyID.eProperty.SpecType_MarkNoteType_Plate));
            }

            if (SpecTypeSettings.AreMarkContentTypeRequired(m_SettingsID))
            {
                // The same prefix rule applies to mark content, independently of the mark-note
                // check above.
                if (m_SettingsID.SubtypeRef.StartsWith("Profile"))
                    propIdList.Add(new PropertyID(this, PropertyID.eProperty.SpecType_MarkContentType_Beam));
                else if (m_SettingsID.SubtypeRef.StartsWith("Column"))
                    propIdList.Add(new PropertyID(this, PropertyID.eProperty.SpecType_MarkContentType_Column));
                else if (m_SettingsID.SubtypeRef.StartsWith("Plate"))
                    propIdList.Add(new PropertyID(this, PropertyID.eProperty.SpecType_MarkContentType_Plate));
            }

            // The bolted mark-note type is always a single entry, unlike bolted mark content
            // below, which can expand per component.
            if (SpecTypeSettings.AreBoltedConnectionMarkNoteTypeRequired(m_SettingsID))
                propIdList.Add(new PropertyID(this, PropertyID.eProperty.SpecType_MarkNoteType_BoltedConnection));

            if (SpecTypeSettings.AreBoltedConnectionMarkContentTypeRequired(m_SettingsID))
            {
                // An object source expands into one entry per connection component. An object-type
                // source gets a single entry keyed by BoltedConnectionCompID.ObjTypeID, with no
                // name.
                if (PropertySource == ePropertySource.Object)
                {
                    // If the ID does not resolve to a KmBoltedConnectionInstance, no bolted
                    // mark-content entry is added at all.
                    KmBoltedConnectionInstance boltedConnectionInstance = McObjectManager.GetObject(m_ObjectID) as KmBoltedConnectionInstance;
                    if (boltedConnectionInstance != null)
                    {
                        KmBoltedConnectionInstance.BoltedConnectionData conn = boltedConnectionInstance.BoltedConnection;

                        foreach (var item in conn.GetComponents())
                        {
                            // Each component is keyed by the object ID and its order, and its
                            // description becomes the name suffix in GetLocalName. For example, a
                            // connection with three components yields three entries whose keys
                            // differ only by order.
                            propIdList.Add(new BoltConnCompPropertyID(this, PropertyID.eProperty.SpecType_MarkContentType_BoltedConnection,
                                        new BoltedConnectionCompID(ObjectID, item.GetOrder()), item.GetDescription()));
                        }
                    }
                }
                else propIdList.Add(new BoltConnCompPropertyID(this, PropertyID.eProperty.SpecType_MarkContentType_BoltedConnection,
                                        BoltedConnectionCompID.ObjTypeID));
            }

            //-------------------------------------------------------------------------

            return propIdList;
        }

        //--------------------------------------------------------------------------------
        public override bool Equals(PropertySourceID other)
        {
            // Equal sources need the same kind, an equal settings module and the same view
            // direction. The wrapped projection sources are compared only through their
            // directions.
            SpecTypeSourceID specTypeSourceID = other as SpecTypeSourceID;
            if (specTypeSourceID == null) return false;
            if (PropertySource != specTypeSourceID.PropertySource) return false;
            if (!SettingsID.Equals(specTypeSourceID.SettingsID)) return false;
            if (GetProjectionViewDirection() != specTypeSourceID.GetProjectionViewDirection()) return false;

            McObjectId objId = ObjectID;
            McObjectId specTypeSourceID_objId = specTypeSourceID.ObjectID;

            // ObjectID matters only for object sources; for object-type sources both IDs are
            // McObjectId.Null from the first constructor.
            if (PropertySource == ePropertySource.Object)
                if (objId != specTypeSourceID_objId) return false;

            return true;
        }

        //--------------------------------------------------------------------------------
        public override int GetHashCode()
        {
            // Direction is left out of the sum. Every summed part is compared in Equals, and
            // ObjectID is Null for type-level sources, so equal sources hash alike.
            return base.GetHashCode() + SettingsID.GetHashCode() + ObjectID.GetHashCode();
        }

        //--------------------------------------------------------------------------------
        public override ViewDirection GetProjectionViewDirection()
        {
            // The projection source passed to the constructor must be non-null, because the
            // direction is read from it here and, through this method, in Equals.
            return ProjSourceID.ViewDirection;
        }
    }

    /// <summary>Описывает идентификатор свойства обзорного вида + источник данных для свойства</summary>
    public class PropertyID : System.IEquatable<PropertyID>
    {
        /// <summary>Свойства обзорного вида</summary>
        public enum eProperty
        {
            /// <summary>
            /// None is the zero default and maps to an empty local name. Projection_ members are
            /// produced by ProjectionSourceID lists, and SpecType_ members by SpecTypeSourceID
            /// lists.
            /// </summary>
            None = 0
            , Projection_ShowHeaderText
            , Projection_Designation
            , Projection_NameType
            , Projection_NameFormat
            , Projection_UserName
            , Projection_FullName
            , Projection_ShowScaleInHeaderText
            , Projection_TextHeight
            , Projection_TextStyle
            , Projection_ShowHiddenLines
            , Projection_HiddenLinesScaleSource
            , Projection_HiddenLinesScale
            , Projection_ShowWelds
            , Projection_WeldsPresentType
            , Projection_PresentType
            , Projection_AutoUpdate
            , Projection_ShowAxisGrid
            , SpecType_PresentType
            , SpecType_ShowSectionHatch
            , SpecType_ShowHoles
            , SpecType_MarkNoteType_Beam
            , SpecType_MarkNoteType_Column
            , SpecType_MarkNoteType_Plate
            , SpecType_MarkContentType_Beam
            , SpecType_MarkContentType_Column
            , SpecType_MarkContentType_Plate
            , SpecType_MarkNoteType_BoltedConnection
            , SpecType_MarkContentType_BoltedConnection
            , SpecType_PresentType_BoltedConnection
        };

        /// <summary>Свойство обзорного вида</summary>
        private eProperty m_Property;

        /// <summary>Источник данных для свойства</summary>
        private PropertySourceID m_PropSourceID;

        /// <summary>Конструктор</summary>
        /// <param name="propSourceID">Идентификатор источника обзорного вида</param>
        /// <param name="property">Свойство</param>
        public PropertyID(PropertySourceID propSourceID, eProperty property)
        {
            // The source may be null; Equals and GetHashCode then fall back to the property value
            // alone.
            m_PropSourceID = propSourceID;
            m_Property = property;
        }

        /// <summary>Свойства обзорного вида</summary>
        public eProperty Property { get { return m_Property; } }

        /// <summary>Идентификатор источника обзорного вида</summary>
        public PropertySourceID PropSourceID { get { return m_PropSourceID; } }

        /// <summary>Локальные имена свойств</summary>
        private static Dictionary<eProperty, string> m_PropLocalNameDict = new Dictionary<eProperty, string>()
        {
            { eProperty.None, string.Empty },
            { eProperty.Projection_ShowHeaderText, Resources.Strings.PVShowHeaderText },
            { eProperty.Projection_Designation,  Resources.Strings.Designation },
            { eProperty.Projection_NameType, Resources.Strings.PVNameType },
            { eProperty.Projection_NameFormat,  Resources.Strings.PVNameFormat },
            { eProperty.Projection_UserName, Resources.Strings.StrName },
            { eProperty.Projection_FullName, Resources.Strings.PVFullName },
            { eProperty.Projection_ShowScaleInHeaderText, Resources.Strings.Scale },
            { eProperty.Projection_TextHeight, Resources.Strings.PVTextHeight },
            { eProperty.Projection_TextStyle, Resources.Strings.TextStyle },
            { eProperty.Projection_ShowHiddenLines, Resources.Strings.PVShowHiddenLines },
            { eProperty.Projection_HiddenLinesScaleSource, "Выбор масштаба" },
            { eProperty.Projection_HiddenLinesScale, Resources.Strings.Scale },
            { eProperty.Projection_ShowWelds, Resources.Strings.PVShowWeldedSeam },
            { eProperty.Projection_WeldsPresentType, Resources.Strings.PresentType },
            { eProperty.Projection_PresentType, Resources.Strings.PresentType },
            { eProperty.Projection_AutoUpdate, Resources.Strings.AutoUpdate },
            { eProperty.Projection_ShowAxisGrid, Resources.Strings.PVShowAxisGrids },
            { eProperty.SpecType_PresentType, Resources.Strings.PresentType },
            { eProperty.SpecType_ShowSectionHatch, Resources.Strings.Hatch },
            { eProperty.SpecType_ShowHoles, Resources.Strings.ShowHoles },
            { eProperty.SpecType_MarkNoteType_Beam, Resources.Strings.NoteType},
            { eProperty.SpecType_MarkNoteType_Column, Resources.Strings.NoteType},
            { eProperty.SpecType_MarkNoteType_Plate, Resources.Strings.NoteType},
            { eProperty.SpecType_MarkContentType_Beam, Resources.Strings.MarkContent },
            { eProperty.SpecType_MarkContentType_Column, Resources.Strings.MarkContent },
            { eProperty.SpecType_MarkContentType_Plate, Resources.Strings.MarkContent },
            { eProperty.SpecType_MarkNoteType_BoltedConnection, Resources.Strings.NoteType },
            { eProperty.SpecType_MarkContentType_BoltedConnection, Resources.Strings.MarkContent },
            { eProperty.SpecType_PresentType_BoltedConnection, Resources.Strings.PresentType }
        };

        /// <summary>Метод. Локальное имя свойства</summary>
        /// <returns>Локальное имя свойства</returns>
        public virtual string GetLocalName()
        {
            // The display name comes from the static table. Several enum values share one string,
            // for example the mark-content variants, so a name alone does not identify a property.
            // A value missing from the table yields an empty string.
            string s;
            if (m_PropLocalNameDict.TryGetValue(Property, out s))
                return s;
            else
                return string.Empty;
        }

        /// <summary> Переопределение штатного метода</summary>
        /// <param name="obj">Сравниваемый объект</param>
        /// <returns>Результат сравнения</returns>
        public override bool Equals(object obj)
        {
            // This delegates to the virtual typed Equals, so a derived instance such as
            // BoltConnCompPropertyID applies its own rules.
            PropertyID propID = obj as PropertyID;
            if (propID == null) return false;
            return Equals(propID);
        }

        /// <summary>Проверяет что this и other имеют одинаковые Property</summary>
        /// <param name="other">Параметр для сравнения</param>
        /// <returns>Результат сравннения</returns>
        public virtual bool Equals(PropertyID other)
        {
            // When this instance has no source, only Property is compared. Otherwise the source's
            // own Equals decides, for example by view direction for projection sources.
            if (other == null) return false;

            if (PropSourceID != null)
                if (!PropSourceID.Equals(other.PropSourceID)) return false;

            if (Property != other.Property) return false;

            return true;
        }

        /// <summary> Переопределение штатного метода</summary>
        /// <returns>Хеш код</returns>
        public override int GetHashCode()
        {
            // A null source contributes the hash of eProperty.None; otherwise the source hash and
            // the property hash are summed.
            return ((m_PropSourceID == null) ? eProperty.None.GetHashCode() : m_PropSourceID.GetHashCode()) + Property.GetHashCode();
        }
    }

    /// <summary>Идентификатор свойства имени профиля для соединений
    /// Идентификатор может состоять из : 
    /// 1).BoltedConnectionCompID - тип компонента соединения, SpecTypeSourceID - Spec источник,  PropertyID.eProperty.SpecType_MarkContentType_BoltedConnection
    /// 2) BoltedConnectionCompID - компонент соединения,  SpecTypeSourceID-ObjID - Spec для объекта, PropertyID.eProperty.SpecType_MarkContentType_BoltedConnection
    /// </summary>
    public class BoltConnCompPropertyID : PropertyID
    {
        /// <summary>Компонент болтового соединения</summary>
        private BoltedConnectionCompID m_BoltedConnectionCompID = BoltedConnectionCompID.ObjTypeID;

        /// <summary>Имя объекта</summary>
        private string m_Name = string.Empty;

        /// <summary>Конструктор</summary>
        /// <param name="propSourceID">Индентификатор источника</param>
        /// <param name="property">Свойство</param>
        /// <param name="boltedConnectionCompID">компонент болтового соединения</param>
        /// <param name="name">Имя компонента болтового соединения</param>
        public BoltConnCompPropertyID(SpecTypeSourceID propSourceID, eProperty property, BoltedConnectionCompID boltedConnectionCompID, string name) : base(propSourceID, property)
        {
            // The name is only used for display and takes no part in equality or hashing.
            m_BoltedConnectionCompID = boltedConnectionCompID;
            m_Name = name;
        }

        /// <summary>Конструктор</summary>
        /// <param name="propSourceID">Индентификатор источника</param>
        /// <param name="property">Свойство</param>
        /// <param name="boltedConnectionCompID">компонент болтового соединения</param>
        public BoltConnCompPropertyID(SpecTypeSourceID propSourceID, eProperty property, BoltedConnectionCompID boltedConnectionCompID) : base(propSourceID, property)
        {
            // Without a name, GetLocalName returns only the base property text, as for the
            // type-level entry built in SpecTypeSourceID.
            m_BoltedConnectionCompID = boltedConnectionCompID;
        }

        /// <summary>компонент болтового соединения</summary>
        public BoltedConnectionCompID BoltedConnectionCompID { get { return m_BoltedConnectionCompID; } }

        /// <summary>Переопределение штатного метода</summary>
        /// <returns>Локаольное имя</returns>
        public override string GetLocalName()
        {
            // A component name is appended after a single space to the shared mark-content text,
            // so the component entries of one connection read differently in the UI.
            if (Pelvira.Util.IsEmpty(m_Name))
                return base.GetLocalName();
            else
                return base.GetLocalName() + " " + m_Name;
        }

        /// <summary>Переопределение штатного метода</summary>
        /// <param name="obj">Сравниваемый объект</param>
        /// <returns>Результат сравнения</returns>
        public override bool Equals(object obj)
        {
            PropertyID propID = obj as PropertyID;
            if (propID == null) return false;
            return Equals(propID);
        }

        /// <summary>Проверяет что this и other имеют одинаковые Property</summary>
        /// <param name="other">Параметр для сравнения</param>
        /// <returns>Результат сравннения</returns>
        public override bool Equals(PropertyID other)
        {
            // Only another BoltConnCompPropertyID can be equal. Besides source and property, the
            // component key must also match, which keeps the per-component entries of one
            // connection distinct.
            BoltConnCompPropertyID boltConnCompPropertyID = other as BoltConnCompPropertyID;
            if (boltConnCompPropertyID == null) return false;

            if (PropSourceID != null)
                if (!PropSourceID.Equals(boltConnCompPropertyID.PropSourceID)) return false;

            if (Property != boltConnCompPropertyID.Property) return false;

            // object.Equals handles a null key on either side and otherwise uses the key's own
            // Equals.
            if (!object.Equals(m_BoltedConnectionCompID, boltConnCompPropertyID.m_BoltedConnectionCompID)) return false;

            return true;
        }

        /// <summary>Переопределение штатного метода</summary>
        /// <returns>Хеш код</returns>
        public override int GetHashCode()
        {
            // The component key's hash is added to the same sum the base computes. Equal IDs share
            // source, property and key, so they hash alike.
            return ((PropSourceID == null) ? eProperty.None.GetHashCode() : PropSourceID.GetHashCode()) + Property.GetHashCode() + m_BoltedConnectionCompID.GetHashCode();
        }
    }
}
