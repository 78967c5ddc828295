/*
 * Wraps an IFC energy conversion device and serves as the base for Motor and Transformer, which
 * inherit its entity creation. One constructor adopts an existing IFC entity. The other places a
 * new device from a template at a location inside a spatial parent and then finishes the object
 * change.
 */
using LorreVan.Internal;
using Xbim.Ifc4;
using Xbim.Ifc4.Interfaces;
using Xbim.Common;

namespace LorreVan.Technological
{
    /// <summary>
    /// Преобразователь электрической энергии.
    /// Трансформатор, выключатель, электродвигатель.
    /// </summary>
    public class ElectricEnergyConversionDevice : ElectricalFlowElement
    {
        #region Construction
        internal ElectricEnergyConversionDevice(Model model, IIfcEnergyConversionDevice ifc)
              : base(model, ifc)
        { }

        internal ElectricEnergyConversionDevice(Model model, Location location, SpatialZoneObject parent,
            ElectricEnergyConversionDeviceType template)
        : base(model, location, parent, template)
        {
            try
            {
            }
            finally
            {
                // The try is empty, so nothing can fail before the object change is closed here.
                FinishObjectChange();
            }
        }

        #endregion

        #region IFC wrappers

        internal IIfcEnergyConversionDevice Native
        {
            get { return _NativeIfcObject as IIfcEnergyConversionDevice; }
        }

        protected IIfcEnergyConversionDeviceType Template
        {
            // Null when the element's template is not an IfcEnergyConversionDeviceType.
            get { return base.Template as IIfcEnergyConversionDeviceType; }
        }

        #endregion IFC wrappers

        protected override IPersistEntity CreateIfcEntity(Create factory)
        {
            return factory.EnergyConversionDevice((ifc) => { });
        }
    }
}
