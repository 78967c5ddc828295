/*
 * Unit of measure that also exposes its shift relative to the SI unit, taken from the base unit
 * info, and offers the same three constructors as its base.
 */
using Xbim.Ifc4.Interfaces;

namespace LorreVan.Units
{
    internal class ShiftedUnit : UnitOfMeasure
    {
        public double SiUnitShift
        {
            // Read from _UnitInfo on every access, so it follows the info the base class holds.
            get { return _UnitInfo.SiRelativeShift; }
        }

        internal ShiftedUnit(Model model, IIfcUnit ifc) : base(model, ifc)
        {
        }

        internal ShiftedUnit(Model model, string unitString) : base(model, unitString)
        {
        }

        internal ShiftedUnit(Model model, UnitName unitName, int dimensionality = 1) : base(model, unitName, dimensionality)
        {
        }
    }
}
