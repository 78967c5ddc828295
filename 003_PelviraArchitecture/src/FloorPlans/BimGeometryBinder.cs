/*
 * Limits binary deserialization of geometry data to EntityGeometry, Polyline3d and their list
 * forms. It matches each incoming type name by prefix and uses the assembly name only in messages.
 * Any other name is logged and rejected with a SerializationException.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Pelvira.AplicationServices;
using Pelvira.Geometry;

namespace Pelvira.Architecture.FloorPlans
{
	internal class BimGeometryBinder : SerializationBinder
	{
		public override Type BindToType(string assemblyName, string typeName)
		{
			if (typeName.StartsWith("Pelvira.Geometry.EntityGeometry"))
				return typeof(EntityGeometry);

			// Generic list names must be checked in full here: the plain "Pelvira.Geometry..."
			// prefixes above cannot match them, because they start with "System.Collections".
			if (typeName.StartsWith("System.Collections.Generic.List`1[[Pelvira.Geometry.EntityGeometry"))
				return typeof(List<EntityGeometry>);

			if (typeName.StartsWith("Pelvira.Geometry.Polyline3d"))
				return typeof(Polyline3d);

			if (typeName.StartsWith("System.Collections.Generic.List`1[[Pelvira.Geometry.Polyline3d"))
				return typeof(List<Polyline3d>);

			// The nested list name starts with an inner List`1, so the single-list check above
			// cannot match it, and the order of these two checks does not matter.
			if (typeName.StartsWith("System.Collections.Generic.List`1[[System.Collections.Generic.List`1[[Pelvira.Geometry.Polyline3d"))
				return typeof(List<List<Polyline3d>>);

			// Logged before throwing, so the rejected name and assembly appear in debug output.
			McContext.DebugOutputMessage(string.Format(McContext.GetCulture(), "BimGeometryBinder:\r\nUnknown TypeName = {0}\r\nAssemblyName = {1}", typeName, assemblyName), McContext.DebugMessageTypeEnum.System);
			throw new SerializationException(string.Format(McContext.GetCulture(), "BimGeometryBinder: type '{0}' from assembly '{1}' is not expected in geometry data.", typeName, assemblyName));
		}
	}
}
