using Pelvira.Geometry;
using LorreVan.Internal;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.MeasureResource;
using Xbim.Ifc4.Kernel;
using Xbim.Ifc4.ProductExtension;
using LorreVan.Units;

namespace LorreVan.Technological
{
    /// <summary>
    /// Объект (нестроительная конструкция), представляющий собой технологический штатный элемент лотка.
    /// </summary>
    public class CableCarrierFitting : FlowFitting
    {
        /// <summary>
        /// A fitting of a cable carrier run. Its Template is null when the element's type is not a
        /// cable carrier fitting type.
        /// </summary>
        internal CableCarrierFitting(Model model, IIfcFlowFitting ifc)
            : base(model, ifc)
        { }

        /// <summary>
        /// Тип этого фитинга.
        /// </summary>
        protected IIfcCableCarrierFittingType Template
        {
            get { return base.Template as IIfcCableCarrierFittingType; }
        }
    }
}
