/*
 * Abstract base for electrical type objects built on IFC energy conversion device types; both
 * constructors only pass through to the flow element base, one wrapping an existing entity and one
 * for new objects.
 */
using Xbim.Ifc4.Interfaces;

namespace LorreVan.Technological
{
    /// <summary>
    /// Элемент распределения потока электричества
    /// </summary>
    public abstract class ElectricEnergyConversionDeviceType : ElectricalFlowElementType
    {
        #region construction
        internal ElectricEnergyConversionDeviceType(Model model, IIfcEnergyConversionDeviceType ifc)
            : base(model, ifc)
        {
        }
        internal ElectricEnergyConversionDeviceType(Model model)
            : base(model)
        {
        }
        #endregion  construction
    }
}
