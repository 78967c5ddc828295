/*
 * Wraps an IFC electric distribution point as an electrical flow element, and re-exposes its
 * native object and type template under narrower IFC types.
 */
using Xbim.Ifc2x3.ElectricalDomain;
using Xbim.Ifc2x3.SharedBldgServiceElements;

namespace LorreVan.Technological
{
    public class ElectricDistributionPoint : ElectricalFlowElement
    {
        internal ElectricDistributionPoint(Model model, IfcElectricDistributionPoint ifc) :
            base(model, ifc)
        {
        }

        internal new IfcElectricDistributionPoint Native
        {
            get { return _NativeIfcObject as IfcElectricDistributionPoint; }
        }

        /// <summary>
        /// The as-cast gives null rather than throwing when the base template is not an
        /// IfcFlowControllerType.
        /// </summary>
        internal new IfcFlowControllerType Template
        {
            get { return base.Template as IfcFlowControllerType; }
        }
    }
}
