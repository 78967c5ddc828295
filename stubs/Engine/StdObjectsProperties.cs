// Stand-in for the properties that the engine shows for a standard object's geometry, in the
// object's property group beside the geometry and set with it: a line's ends, their differences,
// its length and angle (in the XY plane, in radians); a circle's or arc's centre and radius.
// Compiled into the core.
using System;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;

internal partial class Module1
{
	internal static void SetGeometryProperties(McEntity entity, EntityGeometry geometry)
	{
		if (geometry == null)
			return;
		if (geometry.GeometryType == EntityGeomType.kLine)
		{
			Point3d start = geometry.LineSeg.StartPoint, end = geometry.LineSeg.EndPoint;
			entity.NativeSet("Start X", start.X);
			entity.NativeSet("Start Y", start.Y);
			entity.NativeSet("End X", end.X);
			entity.NativeSet("End Y", end.Y);
			entity.NativeSet("Delta Y", end.Y - start.Y);
			entity.NativeSet("Delta Z", end.Z - start.Z);
			entity.NativeSet("Length", start.DistanceTo(end));
			entity.NativeSet("Angle", Math.Atan2(end.Y - start.Y, end.X - start.X));
		}
		else if (geometry.GeometryType == EntityGeomType.kCircArc)
		{
			CircArc3d arc = geometry.CircArc;
			entity.NativeSet("Center X", arc.Center.X);
			entity.NativeSet("Center Y", arc.Center.Y);
			entity.NativeSet("Center Z", arc.Center.Z);
			entity.NativeSet("Radius", arc.Radius);
		}
	}
}
