/*
 * Wraps one IFC entity as a tree node. The constructor subscribes to the entity's Selected event
 * and copies its visibility, and Dispose removes that subscription again. Name is built once on
 * first read from the entity's Name and LongName attributes, or from its IFC type and id when
 * those give no result. Properties converts the entity's IFC properties into a property
 * descriptor. Visibility set on the node is written back to the entity only when it differs.
 */
using Pelvira.Architecture.Properties;
using Pelvira.Architecture.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Pelvira.Architecture.Ifc
{
    internal class IfcArchNode : IfcArchNodeBase, IArchNodeWithProperties, IArchNode, IDisposable
    {
        private IMcIfcEntity _ifcObject;
        private string _name;

        /// <summary>
        /// The entity's Selected event now holds a reference to this node until Dispose detaches
        /// the handler.
        /// </summary>
        public IfcArchNode(IMcIfcEntity ifcObject, IfcArchNodeBase parent) : base(ifcObject.Id, parent)
        {
            _ifcObject = ifcObject;
            _ifcObject.Selected += Entity_Selected;
            Visible = ifcObject.Visible;
        }

        public IMcIfcEntity IfcObject
        {
            get { return _ifcObject; }
        }

        public sealed override string Name
        {
            // The generated name is cached in _name, so later attribute changes on the entity are
            // not reflected; the setter always throws.
            get { return _name ?? (_name = GenerateName()); }
            set { throw new NotSupportedException(); }
        }

        public override ICustomTypeDescriptor Properties
        {
            get
            {
                // Returns null when the entity does not implement IMcDynamicProperties; otherwise
                // a new descriptor is built on every read from GetIfcProperties, not from the cast
                // object itself.
                var dynamicProperties = IfcObject as IMcDynamicProperties;
                if (dynamicProperties != null)
                    return McPropertySource.GetPropertySource(new IfcProperties(McIfcEntity.ConvertToMcDynamicProperties(IfcObject.GetIfcProperties(), false))).ObjectProperties;

                return null;
            }
        }

        protected sealed override void SetOwnVisibilityCore(bool value)
        {
            // Writes to the entity only on a real change, and does nothing once there is no
            // entity.
            if (_ifcObject != null && _ifcObject.Visible != value)
                _ifcObject.Visible = value;
        }

        public event EventHandler Selected;

        protected virtual void OnIsSelected()
        {
            // Copying the delegate to a local first keeps the null check and the call on the same
            // delegate if a handler is removed in between.
            var handler = Selected;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Re-raises the entity's selection with this node as the sender.
        /// </summary>
        private void Entity_Selected(object sender, EventArgs e)
        {
            OnIsSelected();
        }

        /// <summary>
        /// A missing or empty attribute becomes an empty string before formatting. Only when
        /// FormatDoubleName returns null is the type/id fallback used, and IsUsingFallbackName is
        /// set so callers can tell.
        /// </summary>
        protected virtual string GenerateName()
        {
            string name;
            if (!TryGetNonEmptyAttributeValueString("Name", out name))
                name = string.Empty;

            string longName;
            if (!TryGetNonEmptyAttributeValueString("LongName", out longName))
                longName = string.Empty;

            var result = McArchProjectTreeViewModelBuilder.FormatDoubleName(name, longName);

            if (result == null)
            {
                result = McArchProjectTreeViewModelBuilder.FormatFallbackName(_ifcObject.IfcType, _ifcObject.IfcId);
                IsUsingFallbackName = true;
            }

            return result;
        }

        /// <summary>
        /// Reads the attribute from the attributes category. Returns true only for a present value
        /// whose text is non-empty; value ends as null when the attribute is absent and as an empty
        /// string when its text is empty.
        /// </summary>
        protected bool TryGetNonEmptyAttributeValueString(string attributeName, out string value)
        {
            var nameValue = IfcObject.GetPropertyValueOrNull(attributeName, Resources.McIfcEntity_Attributes_PropertyCategoryName);

            value = null;
            if (nameValue != null)
            {
                value = nameValue.ToString();
                if (value != string.Empty)
                    return true;
            }

            return false;
        }

        public void Dispose()
        {
            // Only detaches the handler; the entity reference is kept, so a second call just
            // removes the handler again.
            if (_ifcObject != null)
                _ifcObject.Selected -= Entity_Selected;
        }

        /// <summary>
        /// Presents a fixed property collection as dynamic properties: exclusive is always false,
        /// and GetProperty returns the first exact name match or null.
        /// </summary>
        private class IfcProperties : IMcDynamicProperties
        {
            private readonly ICollection<McDynamicProperty> _properties;

            public IfcProperties(ICollection<McDynamicProperty> properties)
            {
                _properties = properties;
            }

            public ICollection<McDynamicProperty> GetProperties(out bool exclusive)
            {
                exclusive = false;
                return _properties;
            }

            public McDynamicProperty GetProperty(string name)
            {
                return _properties.FirstOrDefault(p => p.Name == name);
            }
        }
    }
}
