/*
 * Builds the property descriptors a property grid shows, either from a drawing entity's property
 * set or from a node storage's project properties. For entities, the entity's runtime type picks
 * one of the name lists below, and each kept property becomes a proxy that carries the cached
 * properties owner; GetPropertyOwner later returns that owner so grid edits go through the whole
 * set. For node storage, a fixed set of internal names is skipped and TryCreateCommandProperty
 * builds the rest, giving names of the form "Ifc.Set.Property" a read-only IFC descriptor.
 * SortProperties can be called afterwards to move descriptors whose names start with "Ifc" behind
 * the others.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Pelvira;
using Pelvira.Architecture.Persistance;
using Pelvira.Architecture.Models;
using Pelvira.Architecture.Tools;
using Pelvira.Architecture.Properties;
using Pelvira.DatabaseServices;
using Pelvira.Symbols;

using Resources = Pelvira.Architecture.Properties.Resources;

namespace Pelvira.Architecture.ComponentModel
{
    /// <summary>
    /// Mapi does not support editing of property sets but only of singular
    /// properties from Property Grid. <p />
    /// With this class we cache the property owner to enable setting values for Property Grid.
    /// </summary>
    class ArchEditableTypeDescriptor : EditableTypeDescriptor
    {
        /// <summary>
        /// Replaced on every AddPropertiesFrom(McDbEntity) call with a non-null entity, so after
        /// several calls it holds the set of the last entity added.
        /// </summary>
        private McProperties _propertiesOwner;

        private void SetPropertiesOwner(McProperties propertiesOwner)
        {
            _propertiesOwner = propertiesOwner;
        }

        /// <summary>
        /// Per-type name lists used by AddPropertiesFrom(McDbEntity); names are compared with
        /// List.Contains, so the match is exact and case-sensitive against McProperty.Name.
        /// </summary>
        static List<string> FormatProperties = new List<string> {
            "Add.subject", "Author", "Author(date)", "ComplexName", "Control", "Control(date)", "Designation",
            "Drawing type", "DrawingName1", "Enterprise", "Sheet", "SheetCount", "Stage", "Name 1", "Name 2", "Name 3",
            "Name 4", "Name 5", "Name 6", "Role1", "Role2", "PageNumber" };

        static List<string> DoorProperties = new List<string> { "Template",
        "sFloor",
        "wallOpeningMark",
        "rLength",
        "H1",
        "rDisp",
        "sDesignation",
        "rS",
        "sNote",
        "Facade",
        "sPosition",
        "sFillType",
        "sStandart",
        "massa",
        "rHfloor",
        "Elevation",
        "Label"
        };

        static List<string> ColumnProperties = new List<string> { "Template",
       "rColumnRadius",
       "rHeight",
       "sDesignation",
       "sPosition",
       "sStandart",
       "sNote",
       "massa",
       "Elevation",
       "Label"
       };

        static List<string> RoofProperties = new List<string> {
       "sDesignation",
       "Elevation",
       "sNote",
       "sPosition",
       "Label",
       "Perimeter",
       "NetArea",
       "GrossArea",
       "NetVolume",
       "GrossVolume",
       "Floor",};

        static List<string> WidnowProperties = new List<string>{
        "Template",
        "kateg",
        "sFloor",
        "rLength",
        "H1",
        "wallOpeningMark",
        "sPosition",
        "sFillType",
        "rDisp",
        "rS",
        "sDesignation",
        "sNote",
        "Facade",
        "sStandart",
        "massa",
        "rHfloor",
        "Elevation",
        "Label"};

        static List<string> SlabProperties = new List<string>{
        "sDesignation",
        "Elevation",
        "sNote",
        "sPosition",
        "sStandart",
        "Label",
        "SlabType",
        "Thickness",
        "Perimeter",
        "NetArea",
        "GrossArea",
        "NetVolume",
        "GrossVolume",
        "Floor",
        };

        static List<string> WallProperties = new List<string>{
        "Template",
        "Type",
        "Floor",
        "Width",
        "Height",
        "Length",
        "Elevation",
        };

        static List<string> AxisProperties = new List<string>{
        "Axis name",
        };

        static List<string> RoomProperties = new List<string>{
        "description",
        "number",
        "category",
        "group",
        "Floor",
        "appartment_type",
        "label_flooring",
        "height",
        "mc_area",
        "mc_perimeter",
        "capacity"
        };

        /// <summary>
        /// A null entity adds nothing and leaves the cached owner untouched;
        /// bUpdateAllOnPropertySetValue is passed unchanged to every proxy created here.
        /// </summary>
        public void AddPropertiesFrom(McDbEntity dbEntity, bool bUpdateAllOnPropertySetValue)
        {
            if (dbEntity != null)
            {
                // The set is cached before filtering so every proxy and GetPropertyOwner refer to
                // this same instance.
                McProperties properties = dbEntity.GetProperties(McProperties.PropertyType.All);
                SetPropertiesOwner(properties);

                McEntity entity = dbEntity.Entity;

                List<string> allowedProperties = null;
                // The type tests run in this order and the first match wins; an entity matching
                // none leaves allowedProperties null, which lets every property through. Example:
                // a McPTWall with "Width" and "Color" adds only "Width".
                if (entity is McFormat)
                {
                    allowedProperties = FormatProperties;
                }
                else if (entity is McPTDoor)
                {
                    allowedProperties = DoorProperties;
                }
                else if (entity is McPTColumn)
                {
                    allowedProperties = ColumnProperties;
                }
                else if (entity is McRoof)
                {
                    allowedProperties = RoofProperties;
                }
                else if (entity is McPTWindow)
                {
                    allowedProperties = WidnowProperties;
                }
                else if (entity is McSlab)
                {
                    allowedProperties = SlabProperties;
                }
                else if (entity is McPTWall)
                {
                    allowedProperties = WallProperties;
                }
                else if (entity is McAxisEntity)
                {
                    allowedProperties = AxisProperties;
                }
                else if (entity is McRoom)
                {
                    allowedProperties = RoomProperties;
                }

                foreach (McProperty prop in properties.OfType<McProperty>())
                {
                    // Scale, DimScale and Name are dropped even when allowed; none of the lists
                    // above contains them, so this only matters for entities that matched no type.
                    if ((allowedProperties == null) || allowedProperties.Contains(prop.Name))
                        switch (prop.Name)
                        {
                            case "Scale":
                            case "DimScale":
                            case "Name":
                                break;
                            default:
                                AddProperty(new McPropertyCommandProxy(prop, _propertiesOwner, bUpdateAllOnPropertySetValue));
                                break;
                        }
                }
            }
        }

        /// <summary>
        /// Properties for which TryCreateCommandProperty returns null, such as those whose stored
        /// value is null, are silently left out.
        /// </summary>
        public void AddPropertiesFrom(INodeStorage nodeStorage)
        {
            if (nodeStorage == null)
                return;

            // NOTE: Not all properties contained in nodeStorage should be entered in the property grid.
            foreach (var propertyName in nodeStorage.GetPrjPropertyNames())
            {
                // These names are internal bookkeeping in the storage and never reach the grid.
                switch (propertyName)
                {
                    case "IsInitialized":
                    case "NeedToInitializeNewObject":
                    case "style_id":
                    case "pos_id":
                    case "template_id":
                    case "loops":
                    case "MajorVersion":
                    case "MinorVersion":
                    case "IfcFileLastModificationDate":
                    case "elevations":
                    case "FloorRW":
                        break;
                    default:
                        var d = TryCreateCommandProperty(propertyName, nodeStorage);
                        if (d != null)
                            AddProperty(d);
                        break;
                }
            }
        }

        /// <summary>
        /// Returns null when the storage is null, has no PropertyDescriptor for the name, or holds
        /// a null value; otherwise the result is always wrapped in
        /// ArchNodeCommandAccessPropertyDescriptorDecorator.
        /// </summary>
        public PropertyDescriptor TryCreateCommandProperty(string propertyName, INodeStorage nodeStorage)
        {
            if (nodeStorage == null)
                return null;

            var propertyDescriptor = nodeStorage.GetPrjPropertyDescriptor(propertyName) as PropertyDescriptor;
            if (propertyDescriptor != null)
            {
                // The value's runtime type becomes the descriptor's property type, which is why a
                // null value yields no descriptor.
                var value = nodeStorage.GetPrjProperty(propertyName);
                if (value != null)
                {
                    PropertyDescriptor result;
                    ArchNodePropertyDescriptor pd;
                    
                    // IFC-style names take category and display name from their name segments and
                    // are always read-only; none of the storage descriptor's settings are copied
                    // for them.
                    if (ArchNodeIfcPropertyDescriptor.IsIfcPropertyName(propertyName))
                    {
                        pd = new ArchNodeIfcPropertyDescriptor(nodeStorage, propertyName, value.GetType());
                        pd.SetIsReadOnly(true);
                    }
                    else
                    {
                        // A storey's "LongName" gets a descriptor that also clears the
                        // application's cached storey long names after each set.
                        if (nodeStorage.ArchNode is StandardStoreyNode && (propertyName == "LongName"))
                        {
                            pd = new StoreyLongNamePropertyDescriptor(nodeStorage, propertyName, value.GetType());
                        }
                        else
                        {
                            pd = new ArchNodePropertyDescriptor(nodeStorage, propertyName, value.GetType());
                        }

                        // Non-IFC descriptors copy display name, read-only and browsable state
                        // from the storage's descriptor, but always go in the Project category.
                        pd.SetDisplayName(propertyDescriptor.DisplayName);
                        pd.SetIsReadOnly(propertyDescriptor.IsReadOnly);
                        pd.SetCategory(Resources.Project);
                        pd.SetIsBrowsable(propertyDescriptor.IsBrowsable);
                    }

                    result = new ArchNodeCommandAccessPropertyDescriptorDecorator(pd);
                    return result;
                }
            }
            return null;
        }

        /// <summary>
        /// While an entity's set is cached, every descriptor found in _Items, including ones added
        /// from node storage, reports that set as its owner; otherwise the base class decides.
        /// </summary>
        public override object GetPropertyOwner(PropertyDescriptor pd)
        {
            if (_propertiesOwner != null && _Items.Values.Contains(pd))
                return _propertiesOwner;

            return base.GetPropertyOwner(pd);
        }

        /// <summary>
        /// Project properties "IfcEntityType" and more have empty names. We want the IfcProperties to be put at the end of mcad properties in McAec Project Properties tab
        /// </summary>
        public void SortProperties()
        {
            // Splits descriptors in two by name: names starting with "Ifc" (case-sensitive) go
            // last, and null or empty names stay with the first group. Within each group the order
            // in which _Items is enumerated is kept.
            var ifcPropertyDescriptors = new List<PropertyDescriptor>();
            var mcPropertyDescriptors = new List<PropertyDescriptor>();
            foreach (var entry in _Items)
            {
                var name = entry.Value.Name;
                if (!string.IsNullOrEmpty(name) && name.StartsWith("Ifc"))
                {
                    ifcPropertyDescriptors.Add(entry.Value);
                }
                else
                {
                    mcPropertyDescriptors.Add(entry.Value);
                }
            }

            // Rebuilds _Items by re-adding through base.AddProperty, so both groups must be
            // captured before this clear.
            _Items.Clear();
            foreach (var entry in mcPropertyDescriptors)
            {
                base.AddProperty(entry);
            }
            foreach (var entry in ifcPropertyDescriptors)
            {
                base.AddProperty(entry);
            }
        }
    }
}
