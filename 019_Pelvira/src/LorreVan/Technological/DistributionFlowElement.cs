/*
 * Models an element of a distribution system and manages the ports attached to it. Ports are not
 * held in fields; they are found through IfcRelConnectsPortToElement relations in the model, and
 * InsertPort adds such a relation. Creating an element from a type template copies each template
 * port. The size properties read named property values, with a fallback derived from the element's
 * local extents.
 */
using Pelvira.Geometry;
using LorreVan.Internal;
using LorreVan.Units;
using System.Collections.Generic;
using System.Linq;
using Xbim.Common;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.Kernel;
using Xbim.Ifc4.MeasureResource;
using Xbim.Ifc4.ProductExtension;

namespace LorreVan.Technological
{
    public class DistributionFlowElement : MaterialElement, IDistributionPortParent
    {
        internal DistributionFlowElement(Model model, IIfcDistributionFlowElement ifc)
            : base(model, ifc)
        { }

        /// <summary>
        /// The empty try still ensures FinishObjectChange runs, so the object change is finished
        /// even though this constructor does nothing else.
        /// </summary>
        internal DistributionFlowElement(Model model, Location location, MeasurableObject parent)
            : base(model, location, parent)
        {
            try
            {
            }
            finally
            {
                FinishObjectChange();
            }
        }

        internal DistributionFlowElement(Model model, Location location, MeasurableObject parent, DistributionFlowElementType template)
            : base(model, location, parent, template)
        {
            try
            {
                // Each template port is recreated on this element with the same local position,
                // flow vector, direction, name and description. If any copy fails, the change is
                // cancelled before rethrowing, and FinishObjectChange still runs.
                foreach (var port in template.Ports)
                    DistributionPort.Create(this, port);
            }
            catch
            {
                CancelObjectChange();
                throw;
            }
            finally
            {
                FinishObjectChange();
            }
        }

        /// <summary>
        /// Нативный объект участка стонструкции.
        /// </summary>
        internal IIfcDistributionFlowElement Native
        {
            get { return _NativeIfcObject as IIfcDistributionFlowElement; }
        }

        /// <summary>
        /// Тип этого участка конструкции.
        /// </summary>
        protected IIfcDistributionFlowElementType Template
        {
            get { return base.Template as IIfcDistributionFlowElementType; }
        }

        #region AbstractObject override
        protected override IPersistEntity CreateIfcEntity(Create factory)
        {
            return factory.DistributionFlowElement(ifc =>
            {
            });
        }
        #endregion

        #region Свойства

        public double Width
        {
            get
            {
                Property p = this.Properties["Width"];
                // Width falls back to the local Y extent, Height to Z and Length to X, each
                // converted from the project's default length unit into the property's unit. For
                // example, a 0.6 m extent becomes 600 for a millimetre property.
                return p.GetValue<double>(() => UnitConverter.ConvertValue(this.LocalSize.Y, Model.Project.DefaultUnits.DefaultLengthUnit, p.Unit));
            }
        }

        public double Height
        {
            get
            {
                Property p = this.Properties["Height"];
                return p.GetValue<double>(() => UnitConverter.ConvertValue(this.LocalSize.Z, Model.Project.DefaultUnits.DefaultLengthUnit, p.Unit));
            }
        }

        public double Length
        {
            get
            {
                Property p = this.Properties["Length"];
                return p.GetValue<double>(() => UnitConverter.ConvertValue(this.LocalSize.X, Model.Project.DefaultUnits.DefaultLengthUnit, p.Unit));
            }
        }

        #endregion

        #region Порты

        public IEnumerable<DistributionPort> Ports
        {
            get
            {
                // Collects the ports whose relation names this element as RelatedElement; an
                // element with no such relation yields an empty sequence.
                var ports = Model.RelationHelper.GetRelationsByType<IIfcRelConnectsPortToElement>()
                    .Where(a => a.RelatedElement == this.Native);
                return Model.Objects<DistributionPort>(ports.Select(a => a.RelatingPort));
            }
        }

        bool IDistributionPortParent.InsertPort(DistributionPort port)
        {
            if (port == null)
                return false;

            // A port is refused if it is null, part of a decomposition or already attached to any
            // element, so this method attaches each port to at most one element.
            if (Model.RelationHelper.IsDecomposition(port))
                return false;

            var existing = Model.RelationHelper.GetRelationsByType<IIfcRelConnectsPortToElement>()
                .FirstOrDefault(a => a.RelatingPort == port.Native);
            if (existing != null)
                return false;

            Model.New(f =>
            {
                return f.RelConnectsPortToElement(ifc =>
                {
                    ifc.RelatedElement = this.Native;
                    ifc.RelatingPort = port.Native;
                });
            });

            return true;
        }
        #endregion
    }
}
