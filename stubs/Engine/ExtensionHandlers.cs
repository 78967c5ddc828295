// Stand-in for the engine's extension classes as McCustomNativeBase hands them an object's
// handlers (drawing, events, editing, placing, erasing, exploding, reactors, coordinate system,
// bounds, primitives, snaps, grips, menus, parameters, update level, matched properties), its
// properties, and the lock that keeps a handler from being re-entered. The stand-in's extension
// objects (a solid, a table) run none of these handlers themselves: each gives what a custom
// object gives by default, placing adds the object to the active document, the coordinate system
// is the extension object's. Compiled into the core.
using System.Collections.Generic;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;

namespace Pelvira.Objects
{
	public partial class McEntityExtension
	{
		private readonly HashSet<string> m_lockedMethods = new HashSet<string>();

		/// <summary>Keeps the extension's handler of a name from running until unlocked; false when it is locked already.</summary>
		public bool LockMethodInExtention(string methodName)
		{
			return m_lockedMethods.Add(methodName);
		}

		public bool UnlockMethodInExtention(string methodName)
		{
			return m_lockedMethods.Remove(methodName);
		}

		/// <summary>The properties of the extension object (null while unbound).</summary>
		public McProperties ObjectProperties
		{
			get { return m_Extension?.DbEntity.ObjectProperties; }
		}

		public McProperty GetProperty(string name)
		{
			return ObjectProperties?.GetProperty(name);
		}

		public void OnDraw(GeometryBuilder dc) { }

		public hresult OnEvent(McEntity.Events ev, object param) { return hresult.s_Ok; }

		public hresult OnEventEx(McEntity.EventsEx evEx, object param1, object param2) { return hresult.s_Ok; }

		public hresult OnEdit(Point3d pnt, McEntity.EditFlags lFlag) { return hresult.s_Ok; }

		/// <summary>Places the bound object in the active document.</summary>
		public hresult PlaceObject(McEntity.PlaceFlags lInsertType)
		{
			return m_BoundEntity != null && m_BoundEntity.DbEntity.AddToCurrentDocument() ? hresult.s_Ok : hresult.e_Fail;
		}

		public void OnErase() { }

		/// <summary>Null: the object is exploded as a custom object is by default.</summary>
		public List<McDbEntity> OnExplode() { return null; }

		public List<EntityGeometry> OnGetExplodedGeometry() { return null; }

		public void OnPersistentReactor(McDbObject ent, bool erased) { }

		/// <summary>The coordinate system of the extension object (none while unbound).</summary>
		public bool GetECS(out Matrix3d tfm)
		{
			tfm = Matrix3d.Identity;
			return m_Extension != null && m_Extension.GetECS(out tfm);
		}

		public string GetProperyNameByGSMarker(int iGSMarker) { return null; }

		/// <summary>An empty box: the extension object's bounds come from its drawing.</summary>
		public BoundBlock GetBound() { return new BoundBlock(); }

		public bool SetAsPrimitive(EntityGeometry ent, List<McObjectId> idsOnPrimitive) { return false; }

		public bool OnGetOsnapPoints(OsnapMode osnapMode, Point3d pickPoint, Point3d lastPoint, List<Point3d> osnapPoints) { return false; }

		public EntityGeometry GetAsPrimitive() { return null; }

		public List<McObjectId> GetObjectsOnPrimitive() { return new List<McObjectId>(); }

		public bool GetGripPoints(GripPointsInfo info) { return false; }

		public List<Point3d> OnGetGripPoints() { return new List<Point3d>(); }

		public void OnMoveGripPoints(List<int> indices, Vector3d offset, bool isStretchMode) { }

		public List<ContextMenuItem> GetContextMenu() { return new List<ContextMenuItem>(); }

		public McGeomParam OnGetParamAtPoint(Point3d pnt) { return null; }

		public hresult OnGetPointAtParam(ref Point3d pnt, McGeomParam param, ref EntityGeometry geom) { return hresult.e_Fail; }

		public McCustomBase.UpdateLevel QueryUpdateLevel() { return McCustomBase.UpdateLevel.kNormal; }

		/// <summary>False: MATCHPROP copies the attributes as it does by default.</summary>
		public bool OnMatchProperties(McEntity entFrom, MatchPropEnum matchPropFlags) { return false; }
	}
}
