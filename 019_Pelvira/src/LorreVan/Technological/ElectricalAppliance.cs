/*
 * Wraps a generic IFC distribution flow element as an electrical appliance, placed in a spatial
 * zone from an ElectricalApplianceType template. The stored entity is a plain
 * IfcDistributionFlowElement, while the template is read as an IfcElectricApplianceType.
 */
using Xbim.Ifc4;
using Xbim.Ifc4.Interfaces;
using LorreVan.Collections;
using LorreVan.Internal;
using Xbim.Common;

namespace LorreVan.Technological
{
    /// <summary>
    /// IFC Entity - IfcDistributionFlowElement.
    /// </summary>
    public class ElectricalAppliance : ElectricalFlowElement
    {
        #region Construction

        internal ElectricalAppliance(Model model, IIfcDistributionFlowElement ifc)
           : base(model, ifc)
        { }


        public ElectricalAppliance(Model model, SpatialZoneObject parentZone, ElectricalApplianceType template, Location location)
            : base(model, location, parentZone, template)
        {
            try
            {
            }
            finally
            {
                // The try holds no steps, so this only finishes the object change.
                FinishObjectChange();
            }
        }

        #endregion

        #region IFC wrappers

        internal IIfcDistributionFlowElement Native
        {
            get { return _NativeIfcObject as IIfcDistributionFlowElement; }
        }

        public IIfcElectricApplianceType Template
        {
            // Null when the attached type is not an electric appliance type.
            get { return base.Template as IIfcElectricApplianceType; }
        }

        #endregion IFC wrappers

        protected override IPersistEntity CreateIfcEntity(Create factory)
        {
            // Creates a generic distribution flow element rather than an appliance-specific
            // entity.
            return factory.DistributionFlowElement((ifc) => { });
        }
    }
}
