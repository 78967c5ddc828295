// TEMPORARY, until the geometry (issue 3) builds 001 EntityGeometry.cs: the type that custom
// objects (CustomObjectBase.cs) and input jigs (McInputJig.cs) name in their signatures. 001's
// EntityGeometry is partial, so this empty part joins it when that file is built; delete it then.
namespace Pelvira.Geometry
{
	public partial class EntityGeometry
	{
	}
}
