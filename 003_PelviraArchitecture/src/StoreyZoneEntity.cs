/*
 * A custom drawing entity that marks a rectangular zone on a storey plan and stores its plan and
 * storey names as text. Two corner points and a direction vector define the rectangle, whose sides
 * run along and square to that direction. The user places the zone with two point picks and can
 * move or resize it with grips. The entity serializes its fields under a major/minor version
 * check. As an area object it reports the rectangle as its only contour, returns null for inside
 * objects and rejects every cut.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq.Expressions;
using Pelvira;
using Pelvira.Geometry;
using Pelvira.DatabaseServices;
using Pelvira.CustomObjectBase;

using MulticadRuntime = Pelvira.Runtime;
using MulticadObjects = Pelvira.DataServices;
using ArchitectureResources = Pelvira.Architecture.Properties.Resources;

namespace Pelvira.Architecture
{
	using DataServices;

	[Pelvira.Runtime.CustomEntity(
		"31083E40-AAAB-43BF-A764-E3D113FB8451",
		"StoreyZoneEntity",
		"Зона поэтажного плана")]
	class StoreyZoneEntity : Pelvira.CustomObjectBase.McCustomBase, Pelvira.DataServices.IAreaObject
	{
		/// <summary>
		/// On load, a stored major version above this one is rejected, and the fields are read only
		/// when the stored major version equals this one.
		/// </summary>
		const int _MajorVersion = 1;
		const int _MinorVersion = 1;
		public static Guid TypeID => GetTypeID(typeof(StoreyZoneEntity));

		public override hresult OnMcSerialization(McSerializationInfo info)
		{
			// The keys written here must match the keys read back in OnMcDeserialization.
			info.Add("McCustomBase", this, typeof(StoreyZoneEntity).BaseType);

			info.Add("Major", _MajorVersion);
			info.Add("Minor", _MinorVersion);

			info.Add("Start", _pntStart);
			info.Add("End", _pntEnd);
			info.Add("Dir", _vecDirection);
			info.Add("StoreyPlanName", _storeyPlanName);
			info.Add("StoreyName", _storeyName);

			return hresult.S_OK;
		}
		public override hresult OnMcDeserialization(McSerializationInfo info)
		{
			info.GetObject("McCustomBase", this, typeof(StoreyZoneEntity).BaseType);

			int iMajor = 0, iMinor = 0;
			if (!info.GetValue("Major", out iMajor))
				return hresult.E_INVALIDARG;
			if (!info.GetValue("Minor", out iMinor))
				return hresult.E_INVALIDARG;

			// запрещаем новый формат
			if (iMajor > _MajorVersion)
				return hresult.E_MC_INVALID_VERSION;

			// With an older major version the fields keep their initial values, and the load still
			// returns S_OK.
			if (iMajor == _MajorVersion)
			{
				info.GetValue("Start", ref _pntStart);
				info.GetValue("End", ref _pntEnd);
				info.GetValue("Dir", ref _vecDirection);
				info.GetValue("StoreyPlanName", out _storeyPlanName);
				info.GetValue("StoreyName", out _storeyName);
			}

			return hresult.S_OK;
		}

		/// <summary>
		/// Both corners start at the same point, so the rectangle has no area until PlaceObject or
		/// a grip moves them.
		/// </summary>
		Point3d _pntStart = new Point3d(50, 50, 0);
		Point3d _pntEnd = new Point3d(50, 50, 0);
		Vector3d _vecDirection = Vector3d.XAxis;
		string _storeyPlanName = string.Empty;
		string _storeyName = string.Empty;

		public StoreyZoneEntity() { onCreate(DatabaseServices.CreateObjectFlags.None); }
		public StoreyZoneEntity(DatabaseServices.CreateObjectFlags flags)
		{ onCreate(flags); }

		void onCreate(CreateObjectFlags flags)
		{
			// Scale, measure scale and an empty layer are applied from the current style unless
			// the NoDefaults flag is set.
			if ((flags & CreateObjectFlags.NoDefaults) != CreateObjectFlags.NoDefaults)
			{
				DbEntity.Scale = McObjectManager.CurrentStyle.Scale;
				DbEntity.DScale = McObjectManager.CurrentStyle.MeasureScale;
				DbEntity.Layer = string.Empty;
			}
		}

		[Brilelio.ComponentModel.LocalizedDisplayName("Multicad.Architecture.Properties.Resources.StoreyPlan")]
		public string StoreyPlanName
		{
			get { return _storeyPlanName; }
			// When TryModify fails the value is dropped; the setters below and OnTransform follow
			// the same guard.
			set { if (!TryModify()) { return; } _storeyPlanName = value; }
		}

		[Brilelio.ComponentModel.LocalizedDisplayName("Multicad.Architecture.Properties.Resources.Storey")]
		public string StoreyName
		{
			get { return _storeyName; }
			set { if (!TryModify()) { return; }; _storeyName = value; }
		}

		public Point3d Position
		{
			get { return _pntStart; }
			set { if (!TryModify()) { return; }; _pntStart = value; }
		}

		public Vector3d Direction
		{
			get { return _vecDirection; }
			set { if (!TryModify()) { return; }; _vecDirection = value; }
		}

		public Point3d End
		{
			get { return _pntEnd; }
			set { if (!TryModify()) { return; }; _pntEnd = value; }
		}

		public override void OnDraw(GeometryBuilder dc)
		{
			// The zone is drawn as the rectangle spanned by the two corners, plus axis markers
			// along Direction and square to it at the start point.
			dc.Clear();

			var solid = CreateRectangle(_pntStart, _pntEnd, _vecDirection);
			dc.DrawPolyline(solid);

			dc.Color = Color.Blue;
			// Axis markers are 1000 units long with 100-unit arrowheads, both multiplied by
			// DScale, so DScale 2 gives 2000-unit lines. yAxis is Direction turned 90°
			// counterclockwise about Z.
			double scale = DbEntity.DScale;
			Vector3d xAxis = _vecDirection.GetNormal(), yAxis = Vector3d.ZAxis.CrossProduct(xAxis);
			dc.DrawLine(_pntStart, _pntStart + xAxis * 1000 * scale);
			dc.DrawArrow(_pntStart + xAxis * 1000 * scale, -xAxis, Arrows.CLOSED, 100 * scale);

			dc.Color = Color.Red;
			dc.DrawLine(_pntStart, _pntStart + yAxis * 1000 * DbEntity.DScale);
			dc.DrawArrow(_pntStart + yAxis * 1000 * scale, -yAxis, Arrows.CLOSED, 100 * scale);
		}

		/// <summary>
		/// The rectangle between the two corners, its sides along direction and square to it (for
		/// McFloorBorder too).
		/// </summary>
		internal static Polyline3d CreateRectangle(Point3d start, Point3d end, Vector3d direction)
		{
			// The rectangle is built in the zone's own frame and then turned back. First, end is
			// rotated about start by minus the angle from X to direction. Next, an axis-aligned
			// rectangle is made from start to that point. Finally, the rectangle is rotated
			// forward. Example: direction along Y (90°), start (0,0), end (-5,10). The end maps to
			// (10,5), and the rectangle corners end up at (0,0), (0,10), (-5,10) and (-5,0).
			Matrix3d toZone = Matrix3d.Rotation(Vector3d.XAxis.GetAngleTo(direction, Vector3d.ZAxis), Vector3d.ZAxis, start);
			Polyline3d rectangle = Polyline3d.CreateRectangle(start, end.TransformBy(toZone.Inverse()));
			rectangle.TransformBy(toZone);
			return rectangle;
		}

		/// <summary>
		/// The two corners and the direction vector, the rectangle's side, are transformed.
		/// </summary>
		public override void OnTransform(Matrix3d tfm)
		{
			// Direction is transformed as a vector, so translation leaves it unchanged. Only its
			// angle matters to CreateRectangle.
			if (!TryModify()) { return; }

			_pntStart = _pntStart.TransformBy(tfm);
			_pntEnd = _pntEnd.TransformBy(tfm);
			_vecDirection = _vecDirection.TransformBy(tfm);
		}

		/// <summary>
		/// GetInsideObjects returns null rather than an empty list, so callers must handle null.
		/// </summary>
		public List<Polyline3d> GetArea() => new List<Polyline3d>() { CreateRectangle(_pntStart, _pntEnd, _vecDirection) };
		public List<McObjectId> GetInsideObjects() => null;
		public bool Cut(Polyline3d contour) => false;

		protected void TransformObjects(Matrix3d tfm)
		{

		}

		/// <summary>
		/// The start grip shifts both corners and moves the whole zone; the end grip moves only the
		/// far corner and resizes the zone. TransformObjects is called only from the start grip,
		/// and only when the entity has a database id.
		/// </summary>
		public override bool GetGripPoints(GripPointsInfo info)
		{
			info.AppendGrip(new McSmartGrip<StoreyZoneEntity>(_pntStart, (obj, grip, offset) =>
			{
				obj.TryModify();
				obj._pntStart += offset;
				obj._pntEnd += offset;

				if (this.ID.IsNull == false)
					obj.TransformObjects(Matrix3d.Displacement(offset));
			}));

			info.AppendGrip(new McSmartGrip<StoreyZoneEntity>(_pntEnd, (obj, grip, offset) =>
			{
				obj.TryModify();
				obj._pntEnd += offset;
			}));

			return true;
		}

		public override hresult PlaceObject(DatabaseServices.McEntity.PlaceFlags lInsertType)
		{
			// An entity not yet in a document goes on the current style's default unplotted layer.
			if (DbEntity.DocumentID.IsNull)
				DbEntity.Layer = McObjectManager.CurrentStyle.DefUnplottedLayerName;

			DatabaseServices.InputJig jig = new DatabaseServices.InputJig();
			// The entity is added before the picks so the jig can preview it, and is excluded from
			// the jig. During the first pick both corners follow the cursor; during the second
			// only the end corner does.
			DbEntity.AddToCurrentDocument();
			jig.ExcludeObject(ID);

			jig.MouseMove = (s, a) =>
			{
				TryModify();
				_pntEnd = _pntStart = a.Point;
				DbEntity.Update();
			};

			var result = jig.GetPoint(ArchitectureResources.SelectFirstPoint);
			// Cancelling either pick erases the already-added entity and returns E_FAIL.
			if (result.Result != InputResult.ResultCode.OK)
			{
				DbEntity.Erase();
				return hresult.E_FAIL;
			}

			jig.MouseMove = (s, a) =>
			{
				TryModify();
				_pntEnd = a.Point;
				DbEntity.Update();
			};

			result = jig.GetPoint(ArchitectureResources.SelectSecondPoint);
			if (result.Result != InputResult.ResultCode.OK)
			{
				DbEntity.Erase();
				return hresult.E_FAIL;
			}

			return hresult.S_OK;
		}

		public override hresult OnEdit(Point3d pnt, McEntity.EditFlags lInsertType)
		{
			return hresult.S_OK;
		}
	}

}
