// Stand-in for the class ids of the engine's kinds of objects that jigs and filters name (the
// objects a trace can be laid along by offset): a standard polyline's is that of DbPolyline; the
// engine's area, contour and long objects have no managed class here. Compiled into the core.
using System;

namespace Pelvira.DatabaseServices
{
	public static class ObjectTypes
	{
		public static readonly Guid McPolyline = StdObjectClassIds.Polyline;
		public static readonly Guid McAreaEntity = new Guid("6B2D5E10-7C41-4A8E-9F13-2D5A8C7E1B40");
		public static readonly Guid McContourEntity = new Guid("6B2D5E11-7C41-4A8E-9F13-2D5A8C7E1B40");
		public static readonly Guid McNativeLongObject = new Guid("6B2D5E12-7C41-4A8E-9F13-2D5A8C7E1B40");
	}
}
