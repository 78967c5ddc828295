using System;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.MeasureResource;

namespace Pelvira.Ifc.IfcViewer.Tools
{
	internal partial class McIfcEntityHierarchyToIfcFileExporter
	{
		/// <summary>
		/// The IFC value of a property's value: a truth value, a whole number, a real number or a
		/// label (any other value by its text); null for no value.
		/// </summary>
		static IIfcValue GetIfcValue(object value)
		{
			switch (value)
			{
				case null:
					return null;
				case IIfcValue ifcValue:
					return ifcValue;
				case bool b:
					return new IfcBoolean(b);
				case int i:
					return new IfcInteger(i);
				case long l:
					return new IfcInteger(l);
				case short sh:
					return new IfcInteger(sh);
				case double d:
					return new IfcReal(d);
				case float f:
					return new IfcReal(f);
				case decimal m:
					return new IfcReal((double)m);
				default:
					return new IfcLabel(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
			}
		}
	}
}
