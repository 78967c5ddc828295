/*
 * Wraps an IFC energy conversion device as a transformer created from a TransformerType template
 * in a spatial zone. With no factory override, the base class creates new transformers as plain
 * IfcEnergyConversionDevice entities.
 */
using LorreVan.Internal;
using Xbim.Ifc4;
using Xbim.Ifc4.Interfaces;
using Xbim.Common;

namespace LorreVan.Technological
{
    /// <summary>
    /// Трансформатор
    /// </summary>
    public class Transformer : ElectricEnergyConversionDevice
    {
        #region Construction
        internal Transformer(Model model, IIfcEnergyConversionDevice ifc)
            : base(model, ifc)
        { }


        public Transformer(Model model, SpatialZoneObject parentZone, TransformerType template, Location location)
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

        internal IIfcEnergyConversionDevice Native
        {
            get { return _NativeIfcObject as IIfcEnergyConversionDevice; }
        }

        public IIfcTransformerType Template
        {
            // Null when the attached type is not a transformer type.
            get { return base.Template as IIfcTransformerType; }
        }
        #endregion IFC wrappers
    }
}
