namespace LorreVan.Internal
{
	using Xbim.Presentation;
	using Xbim.IO;
	using Xbim.Ifc2x3.SharedBldgElements;
	using Xbim.Ifc2x3.MeasureResource;
	using Xbim.Ifc2x3.PropertyResource;
	using Xbim.Ifc2x3.Extensions;
	using Xbim.Ifc2x3.ExternalReferenceResource;

	/// <summary>
	/// Represents unit which needs to be shifted relative to base-units (i.e. Temperature units).
	/// </summary>
	internal class ShiftedUnit : Unit
	{
		/// <summary>
		/// Получает сдвиг единицы измерения относительно единицы SI.
		/// </summary>
		public double SiUnitShift { 
			get
			{
				// The offset is taken from the unit info that the base Unit was built with.
				return m_UnitInfo.SiRelativeShift;
			}
		}
		internal ShiftedUnit(Model model, IfcUnit ifc)
			:base(model, ifc)
		{

		}
		internal ShiftedUnit(Model model, string unitString)
			: base(model, unitString)
		{

		}
		internal ShiftedUnit(Model model, UnitName unitName, int dimensionality = 1)
			: base(model, unitName, dimensionality)
		{

		}
	}
}
