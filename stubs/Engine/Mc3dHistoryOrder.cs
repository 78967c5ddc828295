// Stand-in for the modeller's part history as 008's in-host test commands ask it: the items of a
// solid in their order (the solid's "Features"), the item each is placed after, the end of the
// part, the names of items; threads, work planes, booleans, alien solids and 3D constraints with
// the values the native objects keep. The stand-in builds no bodies, so a thread has no points
// and no constraint is ever attached. Compiled into the core.
using System.Collections.Generic;
using Pelvira.Geometry;

namespace Pelvira.Mc3D
{
	public partial class HistoryItem
	{
		/// <summary>The name the item is shown under in the history (its class's name unless set).</summary>
		public string Name
		{
			get { return Param<string>("Name", null) ?? GetType().Name; }
			set { SetParam("Name", value); }
		}

		/// <summary>The item this one is placed after in its solid's history (null id for none set).</summary>
		public McObjectId GetOrderObjBefore()
		{
			return Param("OrderObjBefore", McObjectId.Null);
		}

		/// <summary>
		/// Places the item after another of its solid's history (a null id clears the setting and
		/// leaves the order); false when the other is not in the same history.
		/// </summary>
		public bool SetOrderObjBefore(McObjectId objBefore, bool bRecompute)
		{
			Mc3dSolid solid = HostSolid;
			if (!objBefore.IsNull)
			{
				if (solid == null || objBefore == ID || !solid.Features.Contains(objBefore) || !solid.Features.Contains(ID))
					return false;
				solid.Features.Remove(ID);
				solid.Features.Insert(solid.Features.IndexOf(objBefore) + 1, ID);
			}
			SetParam("OrderObjBefore", objBefore);
			return true;
		}

		/// <summary>
		/// Makes the item the last one of its solid's part; false when it is in no solid. The
		/// stand-in's body is made of all the solid's items: none after it is left out.
		/// </summary>
		public bool SetAsLastPartItem(bool bRecompute)
		{
			return HostSolid != null;
		}
	}

	public partial class Mc3dSolid
	{
		/// <summary>The items of the solid's part in their order (a copy the caller may change).</summary>
		public ICollection<McObjectId> GetPartContents(bool bAll)
		{
			return new List<McObjectId>(Features);
		}
	}

	public partial class Mc3dAlienSolid
	{
		/// <summary>The flatten feature of the sheet-metal part the alien solid stands in (null id for none).</summary>
		public McObjectId HostSmFlattenFeature
		{
			get { return Param("HostSmFlattenFeature", McObjectId.Null); }
		}
	}

	public partial class ThreadFeature
	{
		/// <summary>The face the thread is cut on.</summary>
		public McObjectId ThreadFaceId
		{
			get { return Param("ThreadFace", McObjectId.Null); }
			set { SetParam("ThreadFace", value); }
		}

		/// <summary>Whether the thread runs the whole length of its face.</summary>
		public bool IsFullLength
		{
			get { return Param("IsFullLength", true); }
		}

		/// <summary>The length of the thread.</summary>
		public double Length
		{
			get { return Param("Length", 0.0); }
		}

		/// <summary>Whether the thread belongs to a standard part.</summary>
		public bool RelatesToStdPart
		{
			get { return Param("RelatesToStdPart", false); }
		}

		/// <summary>The points where the thread starts (on its face's edge): none, as the stand-in builds no faces.</summary>
		public IList<Point3d> GetStartPoint(bool bWorld)
		{
			return new List<Point3d>();
		}

		/// <summary>The points where the thread ends: none, as the stand-in builds no faces.</summary>
		public IList<Point3d> GetEndPoint(bool bWorld)
		{
			return new List<Point3d>();
		}
	}

	public partial class WorkPlane
	{
		/// <summary>The geometry the plane is defined by (faces, edges, points).</summary>
		public List<McGeomParam> DefinitionParams
		{
			get { return ParamList<McGeomParam>("DefinitionParams"); }
		}
	}

	public partial class BooleanFeature
	{
		/// <summary>The item the others are joined to, cut from or intersected with.</summary>
		public McObjectId FirstItem
		{
			get { return Param("FirstItem", McObjectId.Null); }
		}
	}

	public partial class Mc3dConstraint
	{
		/// <summary>The value of a dimensional constraint (a distance or an angle).</summary>
		public double Value { get; set; }

		/// <summary>The geometry the constraint binds first.</summary>
		public McGeomParam FirstGeometry { get; set; }

		/// <summary>The geometry the constraint binds second.</summary>
		public McGeomParam SecondGeometry { get; set; }
	}
}
