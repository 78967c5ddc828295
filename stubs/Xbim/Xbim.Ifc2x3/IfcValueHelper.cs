// Stand-in for Xbim.Ifc4.Interfaces.IfcValueHelper (not served): an IFC2x3 value as the IFC4 value of its name.
namespace Xbim.Ifc4.Interfaces
{
	public static class IfcValueHelper
	{
		public static IIfcValue ToIfc4(Xbim.Ifc2x3.MeasureResource.IfcValue value) => Xbim.Ifc2x3.Cross.To<IIfcValue>(value);
	}
}
