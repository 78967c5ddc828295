// Stand-in for Xbim.Ifc2x3 (not served): a GlobalId as a GUID and back.
using System;
using Xbim.Common;

namespace Xbim.Ifc2x3.UtilityResource
{
	public partial struct IfcGloballyUniqueId
	{
		public static implicit operator IfcGloballyUniqueId(Guid guid) => new IfcGloballyUniqueId(IfcGuidText.FromGuid(guid));
		public static explicit operator Guid(IfcGloballyUniqueId id) => IfcGuidText.ToGuid(id._value);
	}
}
