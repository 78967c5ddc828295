/*
 * Represents an electric heater as an electrical flow element, either wrapping an existing IFC
 * flow terminal or creating a new native object placed in a parent zone from an ElectricHeaterType
 * template.
 */
using LorreVan.Internal;
using Xbim.Ifc2x3.ElectricalDomain;
using Xbim.Ifc2x3.SharedBldgServiceElements;
using Xbim.Ifc2x3.SharedComponentElements;

namespace LorreVan.Technological
{
    public class ElectricHeater : ElectricalFlowElement
    {
        internal ElectricHeater(Model model, IfcFlowTerminal ifc) : base(model, ifc)
        {
        }

        /// <summary>
        /// Create instance.
        /// </summary>        
        /// <param name="model">Model.</param>
        /// <param name="parentZone">Parent zone.</param>
        /// <param name="template">Pattern.</param>
        /// <param name="location">Location.</param>
        public ElectricHeater(Model model, SpatialZoneObject parentZone, ElectricHeaterType template, Location location)
            : base(model, typeof (IfcEnergyConversionDevice), location, parentZone, template)
        {
            try
            {
            }
            finally
            {
                // Placed in finally, so the object change is finished even if the try block
                // throws; the try block itself holds no steps.
                FinishObjectChange();
            }
        }


        internal new IfcFlowTerminal Native
        {
            get { return m_NativeIfcObject as IfcFlowTerminal; }
        }

        /// <summary>
        /// Returns null when the base template is not an IfcElectricHeaterType.
        /// </summary>
        public new IfcElectricHeaterType Template
        {
            get { return base.Template as IfcElectricHeaterType; }
        }
    }
}
