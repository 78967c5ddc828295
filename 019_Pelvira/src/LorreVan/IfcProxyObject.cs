/*
 * Wraps an IFC product of any express type as a measurable object with element-style coordinates;
 * new instances take their IFC type from the static ExpressType, and instances read from a model
 * wrap an existing IIfcProduct.
 */
using LorreVan.Internal;
using System;
using Xbim.Ifc4.Interfaces;
using Xbim.Common;

using Xbim.Common.Metadata;

namespace LorreVan
{
    /// <summary>
    /// Объект Ifc.
    /// </summary>
    public class IfcProxyObject : MeasurableObject
    {
        /// <summary>
        /// Static, so one value is shared by every proxy; CreateIfcEntity returns null while it is
        /// unset and otherwise creates a new entity of ExpressType.Type in the model's instances.
        /// </summary>
        public static Xbim.Common.Metadata.ExpressType ExpressType;
        internal IfcProxyObject(Model model, BaseObject parent) : base(model, Location.Identity, parent)
        {
            // The try block is empty, so the only effect is that FinishObjectChange runs after the
            // base constructor has finished.
            try {}
            finally { FinishObjectChange(); }
        }

        internal IfcProxyObject(Model model, IIfcProduct ifc) : base(model, ifc) {}

        protected override IPersistEntity CreateIfcEntity(Create factory)
        {
            if(ExpressType == null)
                return null;
            else
                return Model.XBimModel.Instances.New(ExpressType.Type);
        }

        public override CoordinateAccessor Coordinates => new ElementCoordinateAccessor(this);
    }
}
