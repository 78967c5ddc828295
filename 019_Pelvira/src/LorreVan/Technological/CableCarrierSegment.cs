/*
 * Wraps an IFC flow segment as a cable carrier segment and narrows its element type.
 */
using Pelvira.Geometry;
using LorreVan.Internal;
using Xbim.Ifc4.ElectricalDomain;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.MeasureResource;
using Xbim.Ifc4.Kernel;
using Xbim.Ifc4.ProductExtension;
using LorreVan.Units;

namespace LorreVan.Technological
{
    /// <summary>
    /// Объект (нестроительная конструкция), представляющий собой участок лотка.
    /// </summary>
    public class CableCarrierSegment : FlowSegment
    {
        internal CableCarrierSegment(Model model, IIfcFlowSegment ifc)
            : base(model, ifc)
        { }

        /// <summary>
        /// Тип этого сегмента.
        /// </summary>
        protected IIfcCableCarrierSegmentType Template
        {
            // The as-cast gives null when the base element type is not a cable carrier segment
            // type.
            get { return base.Template as IIfcCableCarrierSegmentType; }
        }
    }
}
