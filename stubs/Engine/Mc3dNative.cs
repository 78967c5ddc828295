// Stand-in for the native side of the 3D model's history behind Pelvira.Mc3D: the native
// interfaces of solids, sketches and features (opaque; in the engine stand-in every interface of
// an object is the object's own pointer) and their handles, and the engine's part of each: a
// history item (a sketch, a feature) is an entity of the drawing whose parameters the native
// entity holds; a feature made in a solid names its solid, which keeps its features in order and
// its body (stubs/Engine/SolidsBody.cs). The modeller stand-in makes no faces, edges or 3D
// constraints, reports no errors of its items and moves no item on its own. Compiled into the core.
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Mc3D;

internal struct IMc3dAlienSolid { }
internal struct IMc3dArrFeatureType { }
internal struct IMc3dBooleanFeature { }
internal struct IMc3dChamferFeature { }
internal struct IMc3dCircPatFeature { }
internal struct IMc3dConstraint { }
internal struct IMc3dDocHistory { }
internal struct IMc3dDrawingView { }
internal struct IMc3dEdgeFeatureType { }
internal struct IMc3dExtrudeFeature { }
internal struct IMc3dFilletFeature { }
internal struct IMc3dLoftFeature { }
internal struct IMc3dMirrorFeature { }
internal struct IMc3dRectPatFeature { }
internal struct IMc3dRevolveFeature { }
internal struct IMc3dSection { }
internal struct IMc3dSolid { }
internal struct IMc3dSweepFeature { }
internal struct IMc3dThreadFeature { }
internal struct IMcFeatureEntity { }
internal struct IMcNet3dFeatureEntity { }
internal struct IMcPlanarSketch { }
internal struct IMcProjSketchEnt { }
internal struct IMcSketchProfile { }
internal struct IMc3dHistoryItem { }
internal struct IMc3dCoordSysObject { }
internal struct IMc3dWorkAxis { }
internal struct IMc3dWorkPlane { }
internal struct IMc3dWorkPoint { }
internal struct IMc3dHole { }
internal struct Mc3dHistItemErroInfo { }

/// <summary>The native index of an element of an array feature.</summary>
internal struct mc3dArrIndex { public int Index1; public int Index2; }

internal partial class HistoryItemHandle
{
	internal unsafe HistoryItemHandle(IUnknown* unknown) { Pointer = (IMc3dHistoryItem*)unknown; }
	private unsafe void ReleaseUnmanaged() { Pointer = null; }
}

internal partial class PlanarSketchHandle
{
	internal unsafe PlanarSketchHandle(IUnknown* unknown) { NativePointer = (IMcPlanarSketch*)unknown; }
	private unsafe void ReleaseNative() { NativePointer = null; }
}

internal partial class ProjectionSketchEntHandle
{
	internal unsafe ProjectionSketchEntHandle(IUnknown* unknown) { NativePointer = (IMcProjSketchEnt*)unknown; }
	private unsafe void ReleaseNative() { NativePointer = null; }
}

internal partial class SketchProfileHandle
{
	internal unsafe SketchProfileHandle(IUnknown* unknown) { NativePointer = (IMcSketchProfile*)unknown; }
	private unsafe void ReleaseNative() { NativePointer = null; }
}

internal partial class FeatureEntityHandle
{
	internal unsafe FeatureEntityHandle(IUnknown* unknown) { NativePointer = (IMcFeatureEntity*)unknown; }
	private unsafe void ReleaseNative() { NativePointer = null; }
}

internal partial class ExtrudeFeatureHandle
{
	internal unsafe ExtrudeFeatureHandle(IUnknown* unknown) { NativePointer = (IMc3dExtrudeFeature*)unknown; }
	private unsafe void ReleaseNative() { NativePointer = null; }
}

internal partial class RevolveFeatureHandle
{
	internal unsafe RevolveFeatureHandle(IUnknown* unknown) { NativePointer = (IMc3dRevolveFeature*)unknown; }
	private unsafe void ReleaseNative() { NativePointer = null; }
}

internal partial class SweepFeatureHandle
{
	internal unsafe SweepFeatureHandle(IUnknown* unknown) { NativePointer = (IMc3dSweepFeature*)unknown; }
	private unsafe void ReleaseNative() { NativePointer = null; }
}

internal partial class LoftFeatureHandle
{
	internal unsafe LoftFeatureHandle(IUnknown* unknown) { NativePointer = (IMc3dLoftFeature*)unknown; }
	private unsafe void ReleaseNative() { NativePointer = null; }
}

internal partial class ArrayFeatureHandle
{
	internal unsafe ArrayFeatureHandle(IUnknown* unknown) { NativePointer = (IMc3dArrFeatureType*)unknown; }
	private unsafe void ReleaseNative() { NativePointer = null; }
}

internal partial class CircularPatternHandle
{
	internal unsafe CircularPatternHandle(IUnknown* unknown) { NativePointer = (IMc3dCircPatFeature*)unknown; }
	private unsafe void ReleaseNative() { NativePointer = null; }
}

internal partial class RectangularPatternHandle
{
	internal unsafe RectangularPatternHandle(IUnknown* unknown) { NativePointer = (IMc3dRectPatFeature*)unknown; }
	private unsafe void ReleaseNative() { NativePointer = null; }
}

internal partial class MirrorFeatureHandle
{
	internal unsafe MirrorFeatureHandle(IUnknown* unknown) { NativePointer = (IMc3dMirrorFeature*)unknown; }
	private unsafe void ReleaseNative() { NativePointer = null; }
}

internal partial class EdgeFeatureHandle
{
	internal unsafe EdgeFeatureHandle(IUnknown* unknown) { NativePointer = (IMc3dEdgeFeatureType*)unknown; }
	private unsafe void ReleaseNative() { NativePointer = null; }
}

internal partial class ChamferFeatureHandle
{
	internal unsafe ChamferFeatureHandle(IUnknown* unknown) { NativePointer = (IMc3dChamferFeature*)unknown; }
	private unsafe void ReleaseNative() { NativePointer = null; }
}

internal partial class FilletFeatureHandle
{
	internal unsafe FilletFeatureHandle(IUnknown* unknown) { FilletFeaturePointer = (IMc3dFilletFeature*)unknown; }
	private unsafe void Release() { FilletFeaturePointer = null; }
}

internal partial class ThreadFeatureHandle
{
	internal unsafe ThreadFeatureHandle(IUnknown* unknown) { ThreadFeaturePointer = (IMc3dThreadFeature*)unknown; }
	private unsafe void Release() { ThreadFeaturePointer = null; }
}

internal partial class BooleanFeatureHandle
{
	internal unsafe BooleanFeatureHandle(IUnknown* unknown) { BooleanFeaturePointer = (IMc3dBooleanFeature*)unknown; }
	private unsafe void Release() { BooleanFeaturePointer = null; }
}

internal partial class Mc3dConstraintHandle
{
	internal unsafe Mc3dConstraintHandle(IUnknown* unknown) { Mc3dConstraintPointer = (IMc3dConstraint*)unknown; }
	private unsafe void Release() { Mc3dConstraintPointer = null; }
}

internal partial class Mc3dSolidHandle
{
	internal unsafe Mc3dSolidHandle(IUnknown* unknown) { Mc3dSolidPointer = (IMc3dSolid*)unknown; }
	private unsafe void Release() { Mc3dSolidPointer = null; }
}

internal partial class Mc3dAlienSolidHandle
{
	internal unsafe Mc3dAlienSolidHandle(IUnknown* unknown) { Mc3dAlienSolidPointer = (IMc3dAlienSolid*)unknown; }
	private unsafe void Release() { Mc3dAlienSolidPointer = null; }
}

internal partial class SectionHandle
{
	internal unsafe SectionHandle(IUnknown* unknown) { SectionPointer = (IMc3dSection*)unknown; }
	private unsafe void Release() { SectionPointer = null; }
}

internal partial class DrawingViewHandle
{
	internal unsafe DrawingViewHandle(IUnknown* unknown) { DrawingViewPointer = (IMc3dDrawingView*)unknown; }
	private unsafe void Release() { DrawingViewPointer = null; }
}

internal partial class DocHistoryHandle
{
	internal unsafe DocHistoryHandle(IUnknown* unknown) { DocHistoryPointer = (IMc3dDocHistory*)unknown; }
	private unsafe void Release() { DocHistoryPointer = null; }
}

internal partial class NetFeatureEntityHandle
{
	internal unsafe NetFeatureEntityHandle(IUnknown* unknown) { NetFeatureEntityPointer = (IMcNet3dFeatureEntity*)unknown; }
	private unsafe void Release() { NetFeatureEntityPointer = null; }
}

internal partial class CoordSysObjectHandle
{
	internal unsafe CoordSysObjectHandle(IUnknown* unknown) { Pointer = (IMc3dCoordSysObject*)unknown; }
	private unsafe void ReleaseUnmanaged() { Pointer = null; }
}

internal partial class WorkAxisHandle
{
	internal unsafe WorkAxisHandle(IUnknown* unknown) { Pointer = (IMc3dWorkAxis*)unknown; }
	private unsafe void ReleaseUnmanaged() { Pointer = null; }
}

internal partial class WorkPlaneHandle
{
	internal unsafe WorkPlaneHandle(IUnknown* unknown) { Pointer = (IMc3dWorkPlane*)unknown; }
	private unsafe void ReleaseUnmanaged() { Pointer = null; }
}

internal partial class WorkPointHandle
{
	internal unsafe WorkPointHandle(IUnknown* unknown) { Pointer = (IMc3dWorkPoint*)unknown; }
	private unsafe void ReleaseUnmanaged() { Pointer = null; }
}

internal partial class Module1
{
	/// <summary>The number of records of a history item's error info: the modeller stand-in reports none.</summary>
	internal static unsafe int vwk(Mc3dHistItemErroInfo* info) { return 0; }
}

internal static unsafe partial class NativeMethods
{
	internal static void InitArrIndex(mc3dArrIndex* index, int index1, int index2)
	{
		index->Index1 = index1;
		index->Index2 = index2;
	}
}

namespace Pelvira.Mc3D
{
	public partial class HistoryItem
	{
		/// <summary>A new item of the class: a new native entity, not yet in a document.</summary>
		public unsafe HistoryItem()
			: base((IMcEntity*)null)
		{
		}

		/// <summary>Whether the item takes a transformation on its own (the stand-in moves whole bodies only).</summary>
		public bool CanAcceptTransform(bool bSetAccepted)
		{
			return false;
		}

		/// <summary>The solid whose history holds the item (null id for none).</summary>
		public McObjectId HostSolidID
		{
			get { return NativeGet("HostSolid", McObjectId.Null); }
			internal set { NativeSet("HostSolid", value); }
		}

		public Mc3dSolid HostSolid
		{
			get { return HostSolidID.GetObjectOfType<Mc3dSolid>(); }
		}

		internal T Param<T>(string name, T byDefault) { return NativeGet(name, byDefault); }
		internal void SetParam(string name, object value) { NativeSet(name, value); }

		/// <summary>A list that the native item keeps under the name (made empty the first time).</summary>
		internal List<T> ParamList<T>(string name)
		{
			List<T> list = NativeGet<List<T>>(name, null);
			if (list == null)
				NativeSet(name, list = new List<T>());
			return list;
		}

		/// <summary>The faces, edges or vertices of the item's volume: the modeller stand-in makes none.</summary>
		internal static List<McObjectId> NoSubentities(EntityGeomType type) { return new List<McObjectId>(); }

		public partial class StatusInfoData
		{
			public partial class InfoRecord
			{
				internal unsafe InfoRecord(Mc3dHistItemErroInfo* nativeInfo, int index)
					: this(ErrorSeverity.Error)
				{
				}
			}
		}
	}

	public partial class FeatureEntity
	{
		public List<McObjectId> GetFEV(EntityGeomType type) { return NoSubentities(type); }
	}

	public partial class Mc3dSolid
	{
		public static readonly Guid TypeID = new Guid("6D3C0A10-4E2B-4C51-9A37-2B1F0E8D7C01");

		public override Guid ClassID { get { return TypeID; } }

		/// <summary>The features of the solid's history, in the order they were made.</summary>
		internal List<McObjectId> Features
		{
			get { return ParamList<McObjectId>("Features"); }
		}

		/// <summary>A new feature of the solid's history, in the solid's document when it has one.</summary>
		internal T CreateFeatureInSolid<T>() where T : FeatureEntity, new()
		{
			T feature = new T();
			feature.HostSolidID = ID;
			McDocument doc = DbEntity.Document;
			if (doc != null && !McObjectManager.Add2Document(feature.Cast<McDbObject>(), doc))
				return null;
			Features.Add(feature.ID);
			return feature;
		}

		/// <summary>The body of the solid, which its features and the callers build.</summary>
		public SolidBody GetSolidBody()
		{
			if (m__pCachedSolidBody == null)
				m__pCachedSolidBody = new SolidBody(true);
			return m__pCachedSolidBody;
		}

		/// <summary>Set when the geometry the solid was built from changed, so that the solid is rebuilt.</summary>
		public bool GeomChanged
		{
			get { return NativeGet("GeomChanged", false); }
			set { NativeSet("GeomChanged", value); }
		}

		public List<Mc3dConstraint> GetAttached3dConstraints() { return new List<Mc3dConstraint>(); }

		public bool CanBeConstrainted { get { return false; } }
	}

	public partial class PlanarSketch
	{
		public Plane3d Plane
		{
			get { return Param<Plane3d>("Plane", null) ?? new Plane3d(); }
		}

		public bool SetPlane(Plane3d newBasePlane, bool bRecomputeSketchEdges)
		{
			if (newBasePlane == null)
				return false;
			SetParam("Plane", newBasePlane);
			return true;
		}

		public Matrix3d GetWorldToSketchTransform(bool bCacheResult)
		{
			return Matrix3d.WorldToPlane(Plane);
		}

		public bool ExitEditMode(bool bHealObjects)
		{
			return true;
		}

		/// <summary>The objects of the sketch.</summary>
		public List<McObjectId> GetContainingObjects(bool bNoHistory, bool bAll)
		{
			return new List<McObjectId>(Objects);
		}

		/// <summary>Makes the object a part of the sketch; with bReplace it takes the place of an object there already.</summary>
		public bool AddObject(McObjectId id, bool bReplace)
		{
			if (id.IsNull)
				return false;
			if (!Objects.Contains(id))
				Objects.Add(id);
			return true;
		}

		public bool AddObjects(IEnumerable<McObjectId> ids, bool bReplace)
		{
			return ids != null && ids.All(id => AddObject(id, bReplace));
		}

		/// <summary>The projection of an object onto the sketch: the modeller stand-in makes none.</summary>
		public ProjectionSketchEnt ProjectObject(McGeomParam objectExRef, bool bAll) { return null; }

		public ProjectionSketchEnt ProjectObject(McObjectId idObject, bool bAll) { return null; }

		private List<McObjectId> Objects
		{
			get { return ParamList<McObjectId>("Objects"); }
		}
	}

	public partial class ExtrudeFeature
	{
		public McObjectId ProfileID { get { return Param("Profile", McObjectId.Null); } set { SetParam("Profile", value); } }
		public double Distance { get { return Param("Distance", 0.0); } set { SetParam("Distance", value); } }
		public double Angle { get { return Param("Angle", 0.0); } set { SetParam("Angle", value); } }
		public FeatureExtentDirection Direction { get { return Param("Direction", FeatureExtentDirection.Positive); } set { SetParam("Direction", value); } }
		public List<McObjectId> GetStartFEV(EntityGeomType type) { return NoSubentities(type); }
		public List<McObjectId> GetEndFEV(EntityGeomType type) { return NoSubentities(type); }
		public List<McObjectId> GetSideFEV(EntityGeomType type) { return NoSubentities(type); }
	}

	public partial class RevolveFeature
	{
		public McObjectId ProfileID { get { return Param("Profile", McObjectId.Null); } set { SetParam("Profile", value); } }
		public McGeomParam Axis { get { return Param<McGeomParam>("Axis", null); } set { SetParam("Axis", value); } }
		public double Angle { get { return Param("Angle", 0.0); } set { SetParam("Angle", value); } }
		public List<McObjectId> GetStartFEV(EntityGeomType type) { return NoSubentities(type); }
		public List<McObjectId> GetEndFEV(EntityGeomType type) { return NoSubentities(type); }
		public List<McObjectId> GetSideFEV(EntityGeomType type) { return NoSubentities(type); }
	}

	public partial class ExtrudeAlongPathFeature
	{
		public McObjectId ProfileID { get { return Param("Profile", McObjectId.Null); } set { SetParam("Profile", value); } }
		public void SetPath(ICollection<McGeomParam> path) { SetParam("Path", path == null ? new List<McGeomParam>() : path.ToList()); }
		public List<McObjectId> GetStartFEV(EntityGeomType type) { return NoSubentities(type); }
		public List<McObjectId> GetEndFEV(EntityGeomType type) { return NoSubentities(type); }
		public List<McObjectId> GetSideFEV(EntityGeomType type) { return NoSubentities(type); }
	}

	public partial class LoftFeature
	{
		public McObjectId ProfileID { get { return Param("Profile", McObjectId.Null); } set { SetParam("Profile", value); } }

		/// <summary>Adds a section after the base profile and the sections added before.</summary>
		public void AddSection(ICollection<McGeomParam> section) { ParamList<List<McGeomParam>>("Sections").Add(section == null ? new List<McGeomParam>() : section.ToList()); }

		/// <summary>Sets the guide rail at the index (-1 adds one at the end); an empty rail removes the one there.</summary>
		public bool SetGuideRailsParams(int index, ICollection<McGeomParam> paramsRails)
		{
			List<List<McGeomParam>> rails = ParamList<List<McGeomParam>>("Rails");
			List<McGeomParam> rail = paramsRails == null ? new List<McGeomParam>() : paramsRails.ToList();
			if (index == -1)
			{
				if (rail.Count == 0)
					return false;
				rails.Add(rail);
				return true;
			}
			if (index < 0 || index >= rails.Count)
				return false;
			if (rail.Count == 0)
				rails.RemoveAt(index);
			else
				rails[index] = rail;
			return true;
		}

		public List<McObjectId> GetStartFEV(EntityGeomType type) { return NoSubentities(type); }
		public List<McObjectId> GetEndFEV(EntityGeomType type) { return NoSubentities(type); }
		public List<McObjectId> GetSideFEV(EntityGeomType type) { return NoSubentities(type); }
	}

	public partial class ArrayFeature
	{
		/// <summary>Adds an object that the array repeats (once only).</summary>
		public void AddObject(McObjectId id, bool bAsSubentity)
		{
			List<McObjectId> objects = ParamList<McObjectId>("Objects");
			if (!id.IsNull && !objects.Contains(id))
				objects.Add(id);
		}
	}

	public partial class CircularPatternFeature
	{
		public void SetAxis(McGeomParam axis) { SetParam("Axis", axis); }
		public int Size { get { return Param("Size", 1); } set { SetParam("Size", value); } }
		public double Angle { get { return Param("Angle", 0.0); } set { SetParam("Angle", value); } }
	}

	public partial class RectangularPatternFeature
	{
		/// <summary>The direction of the array's rows (0) or columns (1).</summary>
		internal bool SetDirection(int index, McGeomParam direction)
		{
			if (direction == null || direction.IsNull)
				return false;
			SetParam("Direction" + index, direction);
			return true;
		}

		public int SizeX { get { return Param("SizeX", 1); } set { SetParam("SizeX", value); } }
		public int SizeY { get { return Param("SizeY", 1); } set { SetParam("SizeY", value); } }
		public double DistancesX { get { return Param("DistancesX", 0.0); } set { SetParam("DistancesX", value); } }
		public double DistancesY { get { return Param("DistancesY", 0.0); } set { SetParam("DistancesY", value); } }
	}

	public partial class MirrorFeature
	{
		public void SetPlane(McObjectId planeId) { SetParam("Plane", planeId); }
	}

	public partial class EdgeFeature
	{
		public void SetEdges(IEnumerable<McObjectId> edgesIds) { SetParam("Edges", edgesIds == null ? new List<McObjectId>() : edgesIds.ToList()); }
	}

	public partial class ChamferFeature
	{
		public ChamferType ChamferType { get { return Param("ChamferType", ChamferType.Distance); } set { SetParam("ChamferType", value); } }
		public ChamferSetbackType ChamferSetbackType { get { return Param("SetbackType", ChamferSetbackType.None); } set { SetParam("SetbackType", value); } }
		public double Distance { get { return Param("Distance", 0.0); } set { SetParam("Distance", value); } }
		public double Distance2 { get { return Param("Distance2", 0.0); } set { SetParam("Distance2", value); } }
		public double Angle { get { return Param("Angle", 0.0); } set { SetParam("Angle", value); } }
	}

	public partial class BooleanFeature
	{
		/// <summary>The other bodies that the operation joins, cuts or intersects.</summary>
		internal List<McObjectId> GetOtherItems() { return new List<McObjectId>(ParamList<McObjectId>("OtherItems")); }
	}

	public partial class SketchProfile
	{
		/// <summary>Adds or removes the region of the sketch that the line crosses: the modeller stand-in finds no regions.</summary>
		internal bool AddOrRemoveRegionByLine(Line3d line) { return false; }
	}

	public partial class CoordSysObject
	{
		public List<Mc3dConstraint> GetAttached3dConstraints() { return new List<Mc3dConstraint>(); }

		public bool CanBeConstrainted { get { return false; } }
	}

	public partial class DrawingView
	{
		/// <summary>A child view is aligned on its parent view.</summary>
		public bool AlignOnParent { get { return Param("AlignOnParent", false); } set { SetParam("AlignOnParent", value); } }
		public McObjectId SectionID { get { return Param("Section", McObjectId.Null); } set { SetParam("Section", value); } }
		public McObjectId ParentViewID { get { return Param("ParentView", McObjectId.Null); } set { SetParam("ParentView", value); } }
		public ViewDirectionType DirectionType { get { return Param("Direction", ViewDirectionType.kViewNone); } set { SetParam("Direction", value); } }
		public Plane3d ViewPlane { get { return Param<Plane3d>("ViewPlane", null); } set { SetParam("ViewPlane", value); } }
		public Plane3d ProjPlane { get { return Param<Plane3d>("ProjPlane", null); } set { SetParam("ProjPlane", value); } }
		public bool ShowHiddenLines { get { return Param("ShowHiddenLines", false); } set { SetParam("ShowHiddenLines", value); } }
		public bool GeomChanged { get { return Param("GeomChanged", false); } set { SetParam("GeomChanged", value); } }

		/// <summary>Whether the view is a section (a slice of its objects by its section).</summary>
		public bool IsSlice { get { return Param("IsSlice", false); } }

		public void SetIsSection(bool isSection) { SetParam("IsSlice", isSection); }

		/// <summary>The 3D objects that the view shows.</summary>
		public List<McObjectId> Get3dEntitiesInView() { return new List<McObjectId>(ParamList<McObjectId>("Objects")); }

		/// <summary>Sets the 3D objects that the view shows (replacing those it showed, or adding to them).</summary>
		public void Set3dEntsIds(IEnumerable<McObjectId> ids, bool replace = true)
		{
			List<McObjectId> objects = ParamList<McObjectId>("Objects");
			if (replace)
				objects.Clear();
			objects.AddRange(ids.Where(id => !objects.Contains(id)));
		}

		/// <summary>Registers a view made from this one.</summary>
		internal void AppendChild(McObjectId childId) { ParamList<McObjectId>("Children").Add(childId); }
	}

	public partial class FilletFeature
	{
		public double Radius { get { return Param("Radius", 0.0); } set { SetParam("Radius", value); } }
	}
}
