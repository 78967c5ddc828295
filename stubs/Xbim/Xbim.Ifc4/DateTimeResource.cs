// Generated stand-in for Xbim.Ifc4 (not served): the schema's entities, defined types, enumerations and selects of DateTimeResource with the attributes in the order the schema declares them.
using System;
using System.Collections.Generic;
using System.Linq;
using Xbim.Common;
using Xbim.Ifc4.Interfaces;

namespace Xbim.Ifc4.DateTimeResource
{
	[ExpressType("IfcTimeStamp")]
	public partial struct IfcTimeStamp : IExpressValueType, Xbim.Ifc4.MeasureResource.IfcSimpleValue
	{
		private readonly long _value;
		public IfcTimeStamp(long value) { _value = value; }
		public object Value => _value;
		public Type UnderlyingSystemType => typeof(long);
		public static implicit operator IfcTimeStamp(long value) => new IfcTimeStamp(value);
		public static implicit operator long(IfcTimeStamp value) => value._value;
		public override string ToString() => _value.ToString();
	}
}
