/*
 * Wraps an IFC energy conversion device as an electric motor created from a MotorType template in
 * a spatial zone. It has no entity factory of its own, so the base class creates a new motor as a
 * plain IfcEnergyConversionDevice.
 */
using LorreVan.Internal;
using Xbim.Ifc4;
using Xbim.Ifc4.Interfaces;
using Xbim.Common;

namespace LorreVan.Technological
{
    /// <summary>
    /// Электродвигатель
    /// </summary>
    public class Motor : ElectricEnergyConversionDevice
    {
        #region Construction
        internal Motor(Model model, IIfcEnergyConversionDevice ifc)
            : base(model, ifc)
        { }


        public Motor(Model model, SpatialZoneObject parentZone, MotorType template, Location location)
            : base(model, location, parentZone, template)
        {
            try
            {

            }
            finally
            {
                FinishObjectChange();
            }
        }

        #endregion

        #region IFC wrappers

        public IIfcElectricMotorType Template
        {
            // Null when the attached type is not an electric motor type.
            get { return base.Template as IIfcElectricMotorType; }
        }

        internal IIfcEnergyConversionDevice Native
        {
            get { return _NativeIfcObject as IIfcEnergyConversionDevice; }
        }

        #endregion IFC wrappers
    }
}
