/*
 * Identifies editable view properties by where their value comes from: a projection view
 * direction, a spec type within that view, or one object of that type. Each source builds the
 * PropertyID entries it exposes through GetPropIDList, and each PropertyID keeps a reference back
 * to its source. Two ids therefore match only when both the property kind and the source match.
 * Equals and GetHashCode are overridden at every level, so separately built ids for the same
 * source and kind compare equal. BoltConnCompPropertyID narrows a bolted-connection property to
 * one component and adds that component's name to its label.
 */
using System;
using System.Collections.Generic;

using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Mc3D;

using McKM.Resources;

namespace McKM.UI.ViewModels
{
    /// <summary>
    /// Base for every property source; it holds only the source kind and leaves the property list,
    /// the typed equality and the view direction to subclasses.
    /// </summary>
    public abstract class PropertySourceID : IEquatable<PropertySourceID>
    {
        /// <summary>
        /// Neither subclass constructor below passes None; ProjectionSourceID sets Projection, and
        /// the two SpecTypeSourceID constructors set ObjectType and Object.
        /// </summary>
        public enum ePropertySource
        {
            None,
            Projection,
            ObjectType,
            Object
        }

        protected ePropertySource m_PropertySource;

        public PropertySourceID(ePropertySource propSource)
        {
            m_PropertySource = propSource;
        }

        public ePropertySource PropertySource
        {
            get
            {
                return m_PropertySource;
            }
        }

        /// <summary>
        /// Routes to the abstract typed overload; a non-PropertySourceID argument arrives there as
        /// null, which both subclass overloads treat as unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            return Equals(obj as PropertySourceID);
        }

        /// <summary>
        /// Hashes only the source kind, and subclasses add their own fields on top; equal sources
        /// always share a kind, so this part never splits them.
        /// </summary>
        public override int GetHashCode()
        {
            return PropertySource.GetHashCode();
        }

        public abstract List<PropertyID> GetPropIDList();
        public abstract bool Equals(PropertySourceID other);

        /// <summary>
        /// Every source resolves to a view direction: a projection source returns its own, a spec
        /// type source returns its projection's.
        /// </summary>
        public abstract ViewDirection GetProjectionViewDirection();
    }

    /// <summary>
    /// Source for properties that belong to a whole projection view, identified by its view
    /// direction alone.
    /// </summary>
    public class ProjectionSourceID : PropertySourceID
    {
        private ViewDirection m_ViewDirection;

        public ProjectionSourceID(ViewDirection viewDirection) : base(ePropertySource.Projection)
        {
            m_ViewDirection = viewDirection;
        }

        public ViewDirection ViewDirection
        {
            get
            {
                return m_ViewDirection;
            }
        }

        /// <summary>
        /// Returns a new list of the same nineteen projection property ids on every call, in a
        /// fixed order, each pointing back to this source; callers may change the list without
        /// affecting later calls.
        /// </summary>
        public override List<PropertyID> GetPropIDList()
        {
            return new List<PropertyID> {
                        new PropertyID(this, PropertyID.eProperty.Projection_ShowHeaderText),
                        new PropertyID(this, PropertyID.eProperty.Projection_Designation),
                        new PropertyID(this, PropertyID.eProperty.Projection_NameType),
                        new PropertyID(this, PropertyID.eProperty.Projection_NameFormat),
                        new PropertyID(this, PropertyID.eProperty.Projection_UserName),
                        new PropertyID(this, PropertyID.eProperty.Projection_FullName),
                        new PropertyID(this, PropertyID.eProperty.Projection_ShowScaleInHeaderText),
                        new PropertyID(this, PropertyID.eProperty.Projection_TextHeight),
                        new PropertyID(this, PropertyID.eProperty.Projection_TextStyle),

                        new PropertyID(this, PropertyID.eProperty.Projection_ShowHiddenLines),
                        new PropertyID(this, PropertyID.eProperty.Projection_HiddenLinesScaleSource),
                        new PropertyID(this, PropertyID.eProperty.Projection_HiddenLinesScale),                        

                        new PropertyID(this, PropertyID.eProperty.Projection_ShowWelds),
                        new PropertyID(this, PropertyID.eProperty.Projection_WeldsPresentType),
                        new PropertyID(this, PropertyID.eProperty.Projection_MarkNoteType_Welds),
                        new PropertyID(this, PropertyID.eProperty.Projection_MarkContentType_Welds),
                        new PropertyID(this, PropertyID.eProperty.Projection_PresentType),
                        new PropertyID(this, PropertyID.eProperty.Projection_AutoUpdate),
                        new PropertyID(this, PropertyID.eProperty.Projection_ShowAxisGrid)
            };
        }

        /// <summary>
        /// Two projection sources are equal when both are ProjectionSourceID with the same view
        /// direction; the kind check always passes here because the constructor fixes it to
        /// Projection.
        /// </summary>
        public override bool Equals(PropertySourceID other)
        {
            var projSourceId = other as ProjectionSourceID;
            if (projSourceId is null)
            {
                return false;
            }

            if (PropertySource != projSourceId.PropertySource)
            {
                return false;
            }
            if (ViewDirection != projSourceId.ViewDirection)
            {
                return false;
            }
            return true;
        }

        public override int GetHashCode()
        {
            // Kind hash plus direction hash, so sources with the same direction always produce the
            // same value.
            return base.GetHashCode() + ViewDirection.GetHashCode();
        }

        public override ViewDirection GetProjectionViewDirection()
        {
            return ViewDirection;
        }
    }

    /// <summary>
    /// Source for properties tied to a spec type within one projection; the two-argument
    /// constructor makes a type-wide source and the three-argument one a source for a single object
    /// of that type.
    /// </summary>
    public class SpecTypeSourceID : PropertySourceID
    {
        private ProjectionSourceID m_ProjSourceID;
        private SpecTypeID m_SettingsID;
        /// <summary>
        /// McObjectId.Null for type-level sources; only the object-level constructor sets a real
        /// object id.
        /// </summary>
        private McObjectId m_ObjectID;

        public SpecTypeSourceID(ProjectionSourceID projSourceId, SpecTypeID id) : base(ePropertySource.ObjectType)
        {
            m_ProjSourceID = projSourceId;
            m_SettingsID = id;
            m_ObjectID = McObjectId.Null;
        }

        public SpecTypeSourceID(ProjectionSourceID projSourceId, SpecTypeID settingsId, McObjectId objectId) : base(ePropertySource.Object)
        {
            m_ProjSourceID = projSourceId;
            m_SettingsID = settingsId;
            m_ObjectID = objectId;
        }

        public ProjectionSourceID ProjSourceID
        {
            get
            {
                return m_ProjSourceID;
            }
        }

        public SpecTypeID SettingsID
        {
            get
            {
                return m_SettingsID;
            }
        }

        public McObjectId ObjectID
        {
            get
            {
                return m_ObjectID;
            }
        }

        /// <summary>
        /// Builds the list from scratch on each call by asking SpecTypeSettings which property
        /// groups this spec type needs, adding ids only for the required groups; the result can be
        /// empty.
        /// </summary>
        public override List<PropertyID> GetPropIDList()
        {
            List<PropertyID> propIDList = new List<PropertyID>();

            PropertyID prop_id;

            if (SpecTypeSettings.ArePresentTypeRequired(m_SettingsID))
            {
                prop_id = new PropertyID(this, PropertyID.eProperty.SpecType_PresentType);
                propIDList.Add(prop_id);
            }

            if (SpecTypeSettings.AreBoltedConnectionPresentTypeRequired(m_SettingsID))
            {
                prop_id = new PropertyID(this, PropertyID.eProperty.SpecType_PresentType_BoltedConnection);
                propIDList.Add(prop_id);
            }
            
            if (SpecTypeSettings.AreSectionHatchRequired(m_SettingsID))
            {
                prop_id = new PropertyID(this, PropertyID.eProperty.SpecType_ShowSectionHatch);
                propIDList.Add(prop_id);
            }
            if (SpecTypeSettings.AreShowHolesRequired(m_SettingsID))
            {
                prop_id = new PropertyID(this, PropertyID.eProperty.SpecType_ShowHoles);
                propIDList.Add(prop_id);
            }
            if (SpecTypeSettings.AreMarkNoteTypeRequired(m_SettingsID))
            {
                // Note placement has separate beam, column and plate variants chosen by the
                // SubtypeRef prefix; for example, a SubtypeRef starting with "Column" gets the
                // column variant, and one matching no prefix gets no entry for this group.
                if(m_SettingsID.SubtypeRef.StartsWith("Profile"))
                {
                    prop_id = new PropertyID(this, PropertyID.eProperty.SpecType_MarkNoteType_Beam);
                    propIDList.Add(prop_id);
                }
                else if (m_SettingsID.SubtypeRef.StartsWith("Column"))
                {
                    prop_id = new PropertyID(this, PropertyID.eProperty.SpecType_MarkNoteType_Column);
                    propIDList.Add(prop_id);
                }
                else if (m_SettingsID.SubtypeRef.StartsWith("Plate"))
                {
                    prop_id = new PropertyID(this, PropertyID.eProperty.SpecType_MarkNoteType_Plate);
                    propIDList.Add(prop_id);
                }
            }
            if (SpecTypeSettings.AreMarkContentTypeRequired(m_SettingsID))
            {
                // Same prefix choice as for note placement, applied to the mark content variants.
                if (m_SettingsID.SubtypeRef.StartsWith("Profile"))
                {
                    prop_id = new PropertyID(this, PropertyID.eProperty.SpecType_MarkContentType_Beam);
                    propIDList.Add(prop_id);
                }
                else if (m_SettingsID.SubtypeRef.StartsWith("Column"))
                {
                    prop_id = new PropertyID(this, PropertyID.eProperty.SpecType_MarkContentType_Column);
                    propIDList.Add(prop_id);
                }
                else if (m_SettingsID.SubtypeRef.StartsWith("Plate"))
                {
                    prop_id = new PropertyID(this, PropertyID.eProperty.SpecType_MarkContentType_Plate);
                    propIDList.Add(prop_id);
                }
            }

            // для соединения на болтах
            if (SpecTypeSettings.AreBoltedConnectionMarkNoteTypeRequired(m_SettingsID))
            {
                // Note placement for bolted connections is a single entry with no split by
                // component.
                propIDList.Add(new PropertyID(this, PropertyID.eProperty.SpecType_MarkNoteType_BoltedConnection));
            }

            if (SpecTypeSettings.AreBoltedConnectionMarkContentTypeRequired(m_SettingsID))
            {
                // For a single object, the components are read from the object itself; if the id
                // does not resolve to a KmBoltedConnectionInstance, nothing is added for this
                // group.
                if (PropertySource == ePropertySource.Object)
                {
                    var object_ptr = McObjectManager.GetObject(m_ObjectID);
                    if (object_ptr is KmBoltedConnectionInstance)
                    {
                        var boltedConnection = (object_ptr as KmBoltedConnectionInstance).BoltedConnection;
                        foreach(var component in boltedConnection.GetComponents())
                        {                            
                            // Each component id pairs the object id with the component's order and
                            // type, so two components of the same type stay distinct; the
                            // component's description becomes the label suffix.
                            propIDList.Add(new BoltConnCompPropertyID(this, PropertyID.eProperty.SpecType_MarkContentType_BoltedConnection, new BoltedConnectionCompID(this.ObjectID, component.GetOrder(), component.GetComponentType()), component.GetDescription()));
                        }
                    }
                }
                else
                {
                    // A type-wide source has no object to inspect, so it adds one id per component
                    // type, five in all, each labeled with a fixed resource string.
                    propIDList.Add(new BoltConnCompPropertyID(this, PropertyID.eProperty.SpecType_MarkContentType_BoltedConnection, BoltedConnectionCompID.GetIdForComponentType(KmBoltedConnectionInstance.ComponentType.Bolt), Strings.Bolt));
                    propIDList.Add(new BoltConnCompPropertyID(this, PropertyID.eProperty.SpecType_MarkContentType_BoltedConnection, BoltedConnectionCompID.GetIdForComponentType(KmBoltedConnectionInstance.ComponentType.TieStud), Strings.Stud));
                    propIDList.Add(new BoltConnCompPropertyID(this, PropertyID.eProperty.SpecType_MarkContentType_BoltedConnection, BoltedConnectionCompID.GetIdForComponentType(KmBoltedConnectionInstance.ComponentType.Nut), Strings.Nut));
                    propIDList.Add(new BoltConnCompPropertyID(this, PropertyID.eProperty.SpecType_MarkContentType_BoltedConnection, BoltedConnectionCompID.GetIdForComponentType(KmBoltedConnectionInstance.ComponentType.Washer), Strings.Washer));
                    propIDList.Add(new BoltConnCompPropertyID(this, PropertyID.eProperty.SpecType_MarkContentType_BoltedConnection, BoltedConnectionCompID.GetIdForComponentType(KmBoltedConnectionInstance.ComponentType.Rivet), Strings.Rivet));
                }
            }
            return propIDList;
        }

        /// <summary>
        /// Equal only to another spec type source with the same kind, settings id and view
        /// direction. The object id is compared only at object level, because type-level sources
        /// all hold McObjectId.Null.
        /// </summary>
        public override bool Equals(PropertySourceID other)
        {
            var specTypesrcId = other as SpecTypeSourceID;
            if (specTypesrcId is null)
            {
                return false;
            }

            if (PropertySource != specTypesrcId.PropertySource)
            {
                return false;
            }

            if (!SettingsID.Equals(specTypesrcId.SettingsID))
            {
                return false;
            }

            if (GetProjectionViewDirection() != specTypesrcId.GetProjectionViewDirection())
            {
                return false;
            }

            if (PropertySource == ePropertySource.Object)
            {
                var object_id = ObjectID;
                if (object_id != specTypesrcId.ObjectID)
                {
                    return false;
                }
            }
            return true;
        }

        public override int GetHashCode()
        {
            // Sums the hashes of the kind, settings id and object id, leaving out the view
            // direction; Equals compares all of these fields and more, so equal sources still hash
            // alike.
            int id = base.GetHashCode() + SettingsID.GetHashCode();

            var object_id = ObjectID;
            return id + ObjectID.GetHashCode();
        }

        /// <summary>
        /// Reads the direction through the owning projection source instead of keeping its own
        /// copy.
        /// </summary>
        public override ViewDirection GetProjectionViewDirection()
        {
            return ProjSourceID.ViewDirection;
        }
    }

    /// <summary>
    /// Names one editable property as a pair of property kind and owning source; the source may be
    /// null.
    /// </summary>
    public class PropertyID : IEquatable<PropertyID>
    {
        /// <summary>
        /// ProjectionSourceID lists every Projection_ value, while SpecTypeSourceID lists the
        /// SpecType_ values that the spec type's settings require.
        /// </summary>
        public enum eProperty
        {
            None,
            // параметры, определяемые свойствами проекции
            Projection_ShowHeaderText,  // Показать заголовок
            Projection_Designation,     // Пометка вида
            Projection_NameType,        // использовать пользовательти или полное наименование
            Projection_NameFormat,      // Формат заголовка.
            Projection_UserName,        // Пользовательские символы.
            Projection_FullName,        // Использовать пользовательские символы.
            Projection_ShowScaleInHeaderText,       // Показать масштаб.
            Projection_TextHeight,      // Высота текста.
            Projection_TextStyle,       // Текстовый стиль
            
            Projection_ShowHiddenLines, // Скрытые линии
            Projection_HiddenLinesScaleSource, // масштаб для отображения скрытых линий - из проекции или пользовательский
            Projection_HiddenLinesScale, // масштаб для отображения скрытых линий
            
            Projection_ShowWelds,       // Показать швы
            Projection_WeldsPresentType, // Способ представления
            Projection_MarkNoteType_Welds,
            Projection_MarkContentType_Welds,                      
            Projection_PresentType,     // Способ представления объектов
            Projection_AutoUpdate,      // Автоматическое обновление вида
            Projection_ShowAxisGrid,    // Показывать оси

            // параметры, привязанные к типоразмерам
            SpecType_PresentType,       // Способ представления     (Гейты)
            SpecType_ShowSectionHatch,  // Штриховка сечений        (ProjectionOptsSections)
            SpecType_ShowHoles,         // Виствить отверстия       (ProjectionOptsHoles)
            SpecType_MarkNoteType_Beam, // Размещение выносок       (MarkNoteTypeBeam)
            SpecType_MarkNoteType_Column, // Размещение выносок     (MarkNoteTypeColumn)
            SpecType_MarkNoteType_Plate, // Размещение выносок      (MarkNoteTypePlate)
            SpecType_MarkContentType_Beam, // Наличие           (MarkContentTypeBeam)
            SpecType_MarkContentType_Column, // Наличие         (MarkContentTypeColumn)
            SpecType_MarkContentType_Plate, // Наличие          (MarkContentTypePlate)
            
            SpecType_MarkNoteType_BoltedConnection, // Размещение выносок
            SpecType_MarkContentType_BoltedConnection, // Наличие
            SpecType_PresentType_BoltedConnection //Способ представления
        }

        private eProperty m_Property;
        private PropertySourceID m_PropSourceID;

        /// <summary>
        /// Static lookup from property kind to display label, filled once when the type initializes
        /// and shared by all instances. Several kinds share one label: the beam, column, plate and
        /// bolted-connection note types all use NoteType. One entry is a literal string rather than
        /// a resource.
        /// </summary>
        private static Dictionary<eProperty, string> m_PropLocalNameDict = new Dictionary<eProperty, string>
        {
            {eProperty.None, string.Empty },
            {eProperty.Projection_ShowHeaderText, Resources.Strings.PVShowHeaderText },
            {eProperty.Projection_Designation, Resources.Strings.Designation },
            {eProperty.Projection_NameType, Resources.Strings.PVNameType },
            {eProperty.Projection_NameFormat, Resources.Strings.PVNameFormat },
            {eProperty.Projection_UserName, Resources.Strings.StrName },
            {eProperty.Projection_FullName, Resources.Strings.PVFullName },
            {eProperty.Projection_ShowScaleInHeaderText, Resources.Strings.ShowScale },
            {eProperty.Projection_TextHeight, Resources.Strings.PVTextHeight },
            {eProperty.Projection_TextStyle, Resources.Strings.TextStyle },
            {eProperty.Projection_ShowHiddenLines, Resources.Strings.PVShowHiddenLines },
            {eProperty.Projection_HiddenLinesScaleSource,"Выбор масштаба" },
            {eProperty.Projection_HiddenLinesScale, Resources.Strings.Scale },
            {eProperty.Projection_ShowWelds, Resources.Strings.PVShowWeldedSeam },
            {eProperty.Projection_WeldsPresentType, Resources.Strings.PresentType },
            {eProperty.Projection_MarkNoteType_Welds, Resources.Strings.ShowNote },
            {eProperty.Projection_MarkContentType_Welds, Resources.Strings.MarkContent },
            {eProperty.Projection_PresentType, Resources.Strings.PresentType },
            {eProperty.Projection_AutoUpdate, Resources.Strings.AutoUpdate },
            {eProperty.Projection_ShowAxisGrid, Resources.Strings.PVShowAxisGrids },

            {eProperty.SpecType_PresentType, Resources.Strings.PresentType },
            {eProperty.SpecType_ShowSectionHatch, Resources.Strings.Hatch },
            {eProperty.SpecType_ShowHoles, Resources.Strings.ShowHoles },
            {eProperty.SpecType_MarkNoteType_Beam, Resources.Strings.NoteType },
            {eProperty.SpecType_MarkNoteType_Column, Resources.Strings.NoteType },
            {eProperty.SpecType_MarkNoteType_Plate, Resources.Strings.NoteType },
            {eProperty.SpecType_MarkContentType_Beam, Resources.Strings.MarkContent },
            {eProperty.SpecType_MarkContentType_Column, Resources.Strings.MarkContent },
            {eProperty.SpecType_MarkContentType_Plate, Resources.Strings.MarkContent },            
            {eProperty.SpecType_MarkNoteType_BoltedConnection, Resources.Strings.NoteType },
            {eProperty.SpecType_MarkContentType_BoltedConnection, Resources.Strings.MarkContent },
            {eProperty.SpecType_PresentType_BoltedConnection, Resources.Strings.PresentType},
        };

        public PropertyID(PropertySourceID propSourceID, eProperty property)
        {
            m_PropSourceID = propSourceID;
            m_Property = property;
        }

        public eProperty Property
        {
            get
            {
                return m_Property;
            }
        }

        public PropertySourceID PropSourceID
        {
            get
            {
                return m_PropSourceID;
            }
        }

        /// <summary>
        /// Returns the label for this kind; a kind missing from the dictionary yields an empty
        /// string instead of throwing. BoltConnCompPropertyID overrides this to append a component
        /// name.
        /// </summary>
        public virtual string GetLocalName()
        {
            if (m_PropLocalNameDict.TryGetValue(Property, out string localName))
            {
                return localName;
            }
            else
            {
                return string.Empty;
            }
        }
        public override bool Equals(object obj)
        {
            return Equals(obj as PropertyID);
        }
        /// <summary>
        /// Compares sources first, then kinds. When this id has no source, the other id's source is
        /// not checked, so only the kinds decide. When this id has a source and the other has none,
        /// the source's Equals receives null and returns false.
        /// </summary>
        public virtual bool Equals(PropertyID other)
        {
            if (other is null)
            {
                return false;
            }

            if (PropSourceID is not null)
            {
                if (!this.PropSourceID.Equals(other.PropSourceID))
                {
                    return false;
                }
            }

            if (Property != other.Property)
            {
                return false;
            }
            return true;
        }

        public override int GetHashCode()
        {
            // A missing source contributes 0, so the hash is then the kind's hash alone.
            int srcId = (m_PropSourceID is null) ? 0 : m_PropSourceID.GetHashCode();
            return  srcId + Property.GetHashCode();
        }
    }

    /// <summary>
    /// Bolted-connection mark content property narrowed to one component; the constructor accepts
    /// only a SpecTypeSourceID as the source.
    /// </summary>
    public class BoltConnCompPropertyID : PropertyID
    {
        private BoltedConnectionCompID m_BoltedConnectionCompID;
        /// <summary>
        /// Overwritten by the constructor; an empty name leaves the base label unchanged.
        /// </summary>
        private string m_Name = string.Empty;

        public BoltConnCompPropertyID(SpecTypeSourceID propSourceID, eProperty property, BoltedConnectionCompID boltedConnectionCompID, string name) : base(propSourceID, property)
        {
            m_BoltedConnectionCompID = boltedConnectionCompID;
            m_Name = name;
        }

        public BoltedConnectionCompID BoltedConnectionCompID
        {
            get
            {
                return m_BoltedConnectionCompID;
            }
        }

        /// <summary>
        /// When Util.IsEmpty reports the name as non-empty, the label is the base mark-content
        /// label, a space, then the component description; otherwise it is the base label alone.
        /// </summary>
        public override string GetLocalName()
        {            
            if (!Util.IsEmpty(m_Name))
            {
                return base.GetLocalName() + " " + m_Name;
            }
            return base.GetLocalName();
        }

        /// <summary>
        /// Goes through the virtual PropertyID overload so that the component-aware comparison
        /// below runs.
        /// </summary>
        public override bool Equals(object obj)
        {
            return Equals(obj as PropertyID);
        }

        /// <summary>
        /// Works like the base comparison but requires the other id to be a BoltConnCompPropertyID
        /// and also compares component ids with object.Equals, which treats two nulls as equal. So
        /// bolt and nut entries of the same object, which differ only in component, are distinct.
        /// </summary>
        public override bool Equals(PropertyID other)
        {
            var bcPropId = other as BoltConnCompPropertyID;
            if(bcPropId is null)
            {
                return false;
            }

            if (PropSourceID is not null)
            {
                if (!PropSourceID.Equals(bcPropId.PropSourceID))
                {
                    return false;
                }
            }

            if (Property != bcPropId.Property)
            {
                return false;
            }
            if (!object.Equals(m_BoltedConnectionCompID, bcPropId.BoltedConnectionCompID))
            {
                return false;
            }
            return true;
        }
        public override int GetHashCode()
        {
            int srcId = (PropSourceID is null) ? 0 : PropSourceID.GetHashCode();
            // Adds the component id's hash to the same source-plus-kind sum the base class uses.
            return srcId + Property.GetHashCode() + m_BoltedConnectionCompID.GetHashCode();
        }

    }
}
