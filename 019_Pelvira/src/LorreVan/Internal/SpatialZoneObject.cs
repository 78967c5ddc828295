/*
 * Serves as the base for spatial-structure objects, giving typed access to their IFC element, a
 * factory for walls inside them, and properties mapped onto IFC attributes. Number is stored in
 * the IFC Name and Name in the LongName, both through the Properties store, which receives the
 * native value as its fallback. Deletion first detaches the object from each system that services
 * it, then runs the base deletion.
 */
using McUnits;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using LorreVan.Architecture;
using LorreVan.Internal;
using LorreVan.Tools;
using Xbim.Ifc4.Interfaces;

namespace LorreVan.Internal
{
    public abstract class SpatialZoneObject : MeasurableObject
    {
        protected SpatialZoneObject(Model model, IIfcSpatialStructureElement ifc) : base(model, ifc) { }

        protected SpatialZoneObject(Model model, Location location, BaseObject parent) : base(model, location, parent) { }

        internal SpatialZoneObject(Model model)
            : base(model)
        { }

        internal IIfcSpatialStructureElement Native => _NativeIfcObject as IIfcSpatialStructureElement;

        public LineWall AddWall(MaterialLayerSet materials, double height, Point3d startPoint, Point3d endPoint, MaterialJustify wallJustify = MaterialJustify.Center)
        {
            return new LineWall(this, materials, height, startPoint, endPoint, wallJustify);
        }

        public Xbim.Ifc4.Interfaces.IfcElementCompositionEnum? CompositionType
        {
            get
            {
                return this.Native.CompositionType;
            }
            set
            {
                StartObjectChange(nameof(CompositionType));
                // The finally block ends the change notification even when the IFC assignment
                // throws.
                try
                {
                    this.Native.CompositionType = value;
                }
                finally
                {
                    FinishObjectChange();
                }
            }
        }

        public string Number
        {
            get
            {
                var number = Native.Name;
                // An unset IFC Name is passed as null, so the Properties store falls back to null.
                return Properties[nameof(Number)].GetValue<string>(number.HasValue ? (string)number.Value : null);
            }
            // The callback skips the write when both the stored and new values are null or empty,
            // so an unset Name is not replaced by an empty string.
            set => Properties[nameof(Number)].SetValue<string>(value, x =>
            {
                var number = Native.Name;
                if (string.IsNullOrEmpty(number.HasValue ? (string)number.Value : null) && string.IsNullOrEmpty(value))
                    return;
                Native.Name = x;
            });
        }

        public override string Name
        {
            get
            {
                var longName = Native.LongName;
                return Properties[nameof(Name)].GetValue<string>(longName.HasValue ? (string)longName.Value : null);
            }
            set => Properties[nameof(Name)].SetValue<string>(value, x =>
            {
                var longName = Native.LongName;
                if (string.IsNullOrEmpty(longName.HasValue ? (string)longName.Value : null) && string.IsNullOrEmpty(value))
                    return;
                Native.LongName = x;
            });
        }

        protected override void DeleteCore()
        {
            foreach (var item in Native.ServicedBySystems)
            {
                // Each servicing-system relation is wrapped in an adapter so the relation helper
                // can remove this element from it before the base deletion runs.
                this.Model.RelationHelper.RemoveFromRel<IIfcSpatialElement>(new RelServicesBuildingsAdapter(item), Native);
            }
            base.DeleteCore();
        }
    }
}
