/*
 * Wraps an IFC entity as a node of the viewer tree, giving it a display name, a property
 * descriptor and the entity's visibility and selection. The name is built from the entity's "Name"
 * and "LongName" attributes, or from its type and id when those yield nothing, and is rebuilt with
 * a DisplayNameChanged event when "NameIFC" or "LongNameIFC" changes. Child nodes come from the
 * entity's children, each converted by the shared adapter with this node as parent. The entity's
 * Selected event is re-raised as the node's own until Dispose unhooks it. The subclasses add no
 * members and only give sites, buildings, storeys and contained elements distinct node types.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Pelvira.Wpf.Controls.TreeDataGrid;
using Pelvira.Architecture;
using Pelvira.Architecture.ComponentModel;
using Pelvira.Architecture.ViewModels;
using Pelvira.Ifc.IfcViewer.Tools;

namespace Pelvira.Ifc.IfcViewer
{
    /// <summary>
    /// The wrapped entity may be null, but only the constructor, SetOwnVisibilityCore, Properties
    /// and Dispose check for that.
    /// </summary>
    internal class IfcNode : IfcNodeBase, IModelObjectWithProperties, IModelObject, IDisposable
    {
        private IMcIfcEntity _ifcObject;
        private string _name;
        private LorreVanProjectAdapter _adapter;

        /// <summary>
        /// With a null entity the base receives Guid.Empty as id and true as visibility, and no
        /// Selected handler is attached.
        /// </summary>
        public IfcNode(IMcIfcEntity ifcObject, IfcNodeBase parent, LorreVanProjectAdapter adapter)
            : base(ifcObject != null ? ifcObject.Id : Guid.Empty, parent, ifcObject != null ? ifcObject.IsVisible : true)
        {
            _ifcObject = ifcObject;
            // This handler lets the entity reference the node, so Dispose must remove it once the
            // node leaves the tree.
            if (_ifcObject != null)
                _ifcObject.Selected += Entity_Selected;

            _adapter = adapter;
        }

        /// <summary>
        /// The same set is shared by every node and grows through SetPropertyValue; nothing in this
        /// class removes names from it.
        /// </summary>
        public static HashSet<string> SystemPropertyNames => _systemPropertyNames;

        protected LorreVanProjectAdapter Adapter
        {
            get { return _adapter; }
        }

        public IMcIfcEntity IfcObject
        {
            get
            {
                return _ifcObject;
            }
        }
        protected override AdvancedObservableCollection<IfcNodeBase> InitChildren()
        {
            AdvancedObservableCollection<IfcNodeBase> children = new AdvancedObservableCollection<IfcNodeBase>();
            // Inserting at index 0 into the new, empty collection keeps the entity's child order;
            // this requires a non-null entity and adapter.
            children.InsertRange(0, IfcObject.GetChildren().Select(n => Adapter.Convert(n, this)));
            return children;
        }

        public sealed override string Name
        {
            get
            {
                // A null field means the name was never built, so the first read builds it without
                // raising DisplayNameChanged.
                if (_name == null)
                {
                    UpdateName(false);
                }

                return _name;
            }

            set
            {
                // The name always comes from the entity's attributes, so assigning it directly is
                // rejected.
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Обновляет значение свойства <see cref="Name"/>, используя информацию о атрибутах IFC-объекта
        /// </summary>
        public void UpdateName(Boolean bNofityNameChanged)
        {
            Boolean isFallbackName;
            String name = GenerateName(out isFallbackName);
            // When the rebuilt name equals the stored one, nothing changes: IsUsingFallbackName
            // keeps its value and no event is raised.
            if (!String.Equals(_name, name))
            {
                _name = name;
                IsUsingFallbackName = isFallbackName;
                if (bNofityNameChanged)
                {
                    NotifyDisplayNameChanged();
                }
            }
        }

        #region Дополнительные свойства

        /// <summary>
        /// Builds a new descriptor on every read, of the IFC properties of the entity.
        /// </summary>
        public override ICustomTypeDescriptor Properties
        {
            get
            {
                // A node without an entity has no properties to show, so callers must handle a
                // null descriptor.
                if (IfcObject == null)
                {
                    return null;
                }

                EditableTypeDescriptor descriptor = new EditableTypeDescriptor();

                // The IFC properties of the entity (its attributes and property sets), read-only as
                // the entity keeps them; those it hides are left out.
                McIfcEntity ifcEntity = IfcObject as McIfcEntity;
                // Entities that are not McIfcEntity give an empty descriptor rather than null.
                if (ifcEntity != null)
                {
                    foreach (McDynamicProperty property in ifcEntity.GetProperties(out _))
                    {
                        // Properties marked as not browsable are skipped, so the grid shows only
                        // those the entity exposes.
                        if (property.IsBrowsable)
                        {
                            descriptor.AddProperty(new SimplePropertyDescriptor(property.Name, property.Category, property.DisplayName, true, property.GetValue()));
                        }
                    }
                }

                return descriptor;
            }
        }

        #endregion

        protected sealed override void SetOwnVisibilityCore(bool value)
        {
            // The entity is written only when its visibility actually differs, and a null entity
            // is ignored.
            if (_ifcObject != null && _ifcObject.IsVisible != value)
                _ifcObject.IsVisible = value;
        }

        /// <summary>
        /// Является ли элемент выделенным
        /// </summary>
        public event EventHandler Selected;

        protected virtual void OnIsSelected()
        {
            if (Selected != null)
            {
                Selected(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Re-raises the entity's selection with this node as sender, so subscribers see the tree
        /// node rather than the entity.
        /// </summary>
        private void Entity_Selected(object sender, EventArgs e)
        {
            OnIsSelected();
        }

        /// <summary>
        /// Missing or empty attributes become empty strings before formatting; only a null result
        /// from FormatDoubleName switches to the type-and-id name and sets the fallback flag.
        /// </summary>
        protected virtual String GenerateName(out Boolean isFallbackName)
        {
            String name;
            if (!TryGetNonEmptyAttributeValueString("Name", out name))
            {
                name = String.Empty;
            }

            String longName;
            if (!TryGetNonEmptyAttributeValueString("LongName", out longName))
            {
                longName = String.Empty;
            }

            String doubleName = TreeBuilderBase.FormatDoubleName(name, longName);

            if (doubleName == null)
            {
                doubleName = TreeBuilderBase.FormatFallbackName(_ifcObject.IfcType, _ifcObject.IfcId);
                isFallbackName = true;
            }
            else
            {
                isFallbackName = false;
            }

            return doubleName;
        }

        /// <summary>
        /// For example, an attribute holding the integer 0 gives "0" and true, while one holding an
        /// empty string leaves value as "" and returns false; a missing attribute leaves value
        /// null.
        /// </summary>
        protected Boolean TryGetNonEmptyAttributeValueString(String attributeName, out String value)
        {
            Object attributeVal = GetPropertyValue(attributeName);

            value = null;
            if (attributeVal != null)
            {
                value = attributeVal.ToString();
                if (value != String.Empty)
                {
                    return true;
                }
            }
            return false;
        }
        protected Object GetPropertyValue(String propertyName)
        {
            // Attributes are the properties of no property set (the empty category).
            return IfcObject.GetPropertyValueOrNull(propertyName, IfcPropertyProvider.AttributeCategoryName);
        }

        protected void SetPropertyValue(String propertyName, Object value)
        {
            // The name is recorded in the shared set before the property is added; adding a name
            // already present leaves the set unchanged.
            _systemPropertyNames.Add(propertyName);
            // The property is added with an empty category, the -1 argument and the given value;
            // no name rebuild follows here.
            IfcObject.AddProperty(new IfcProperty(propertyName, String.Empty, -1, value));
        }

        /// <summary>
        /// Свойство <see cref="Name"/> изменилось
        /// </summary>
        public event EventHandler<EventArgs> DisplayNameChanged;
        protected void NotifyDisplayNameChanged()
        {
            if (DisplayNameChanged != null)
            {
                DisplayNameChanged(this, new EventArgs());
            }
        }

        internal override void OnIfcPropertyChanged(String propertyName)
        {
            base.OnIfcPropertyChanged(propertyName);
            // The base handler runs first; the comparison is ordinal, so only these exact names
            // trigger a rebuild with notification.
            if (String.Equals(propertyName, "NameIFC", StringComparison.Ordinal) ||
                String.Equals(propertyName, "LongNameIFC", StringComparison.Ordinal))
            {
                UpdateName(true);
            }
        }

        public void Dispose()
        {
            // Only the entity's Selected handler is removed; child nodes are not disposed here.
            if (_ifcObject != null)
                _ifcObject.Selected -= Entity_Selected;
        }

        private static HashSet<String> _systemPropertyNames = new HashSet<String>();
    }

    /// <summary>
    /// Common base for the spatial containers (site, building, storey); it only passes its
    /// arguments to IfcNode.
    /// </summary>
    internal abstract class IfcSpatialHierarhyNodeBase : IfcNode
    {
        protected IfcSpatialHierarhyNodeBase(IMcIfcEntity spatialHieraryObject, IfcNodeBase parent, LorreVanProjectAdapter adapter)
            : base(spatialHieraryObject, parent, adapter)
        {
        }
    }

    internal class IfcSiteNode : IfcSpatialHierarhyNodeBase
    {
        public IfcSiteNode(IMcIfcEntity site, IfcNodeBase parent, LorreVanProjectAdapter adapter)
            : base(site, parent, adapter)
        {
        }
    }

    internal class IfcBuildingNode : IfcSpatialHierarhyNodeBase
    {
        public IfcBuildingNode(IMcIfcEntity building, IfcNodeBase parent, LorreVanProjectAdapter adapter)
            : base(building, parent, adapter)
        {
        }
    }

    internal class IfcStoreyNode : IfcSpatialHierarhyNodeBase
    {
        public IfcStoreyNode(IMcIfcEntity storey, IfcNodeBase parent, LorreVanProjectAdapter adapter)
            : base(storey, parent, adapter)
        { }
    }

    /// <summary>
    /// Common base for elements placed inside the spatial structure, such as walls, windows and
    /// slabs.
    /// </summary>
    internal class IfcContainedObjectNode : IfcNode
    {
        public IfcContainedObjectNode(IMcIfcEntity containedObject, IfcNodeBase parent, LorreVanProjectAdapter adapter)
            : base(containedObject, parent, adapter)
        {
        }
    }

    internal class IfcWallNode : IfcContainedObjectNode
    {
        public IfcWallNode(IMcIfcEntity value, IfcNodeBase parent, LorreVanProjectAdapter adapter)
            : base(value, parent, adapter)
        {

        }
    }

    internal class IfcWindowNode : IfcContainedObjectNode
    {
        public IfcWindowNode(IMcIfcEntity value, IfcNodeBase parent, LorreVanProjectAdapter adapter)
            : base(value, parent, adapter)
        {
        }
    }

    internal class IfcDoorNode : IfcContainedObjectNode
    {
        public IfcDoorNode(IMcIfcEntity value, IfcNodeBase parent, LorreVanProjectAdapter adapter)
            : base(value, parent, adapter)
        {
        }
    }

    internal class IfcColumnNode : IfcContainedObjectNode
    {
        public IfcColumnNode(IMcIfcEntity value, IfcNodeBase parent, LorreVanProjectAdapter adapter)
            : base(value, parent, adapter)
        {
        }
    }

    internal class IfcStairNode : IfcContainedObjectNode
    {
        public IfcStairNode(IMcIfcEntity value, IfcNodeBase parent, LorreVanProjectAdapter adapter)
            : base(value, parent, adapter)
        {
        }
    }

    internal class IfcSlabNode : IfcContainedObjectNode
    {
        public IfcSlabNode(IMcIfcEntity value, IfcNodeBase parent, LorreVanProjectAdapter adapter)
            : base(value, parent, adapter)
        {
        }
    }

    internal class IfcRoofNode : IfcContainedObjectNode
    {
        public IfcRoofNode(IMcIfcEntity value, IfcNodeBase parent, LorreVanProjectAdapter adapter)
            : base(value, parent, adapter)
        {
        }
    }
}
