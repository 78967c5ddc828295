using Xbim.Ifc4.ElectricalDomain;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.Kernel;

namespace LorreVan.Technological
{
    /// <summary>
    /// Объект (нестроительная конструкция), представляющий собой одиночный кабель.
    /// </summary>
    public class CableSegment : FlowSegment
    {
        internal CableSegment(Model model, IIfcFlowSegment ifc)
            : base(model, ifc)
        { }

        /// <summary>
        /// Тип этого кабеля.
        /// </summary>
        protected IIfcCableSegmentType Template
        {
            // This is null when the element's type is not a cable segment type.
            get { return base.Template as IIfcCableSegmentType; }
        }
    }
}
