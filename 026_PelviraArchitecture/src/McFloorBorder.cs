/*
 * Marks a floor-plan zone as a rectangle spanned by two corner points, with a direction vector
 * giving its sides, and carries a floor plan name and a storey name. Property setters call
 * TryModify and drop the change when it fails. Fields are saved with a version pair and read back
 * only when the major version matches. PlaceObject adds the entity and lets the user pick both
 * corners with a jig. Grips move the whole zone or its far corner, and drawing and GetArea build
 * the same rectangle from the corners and direction.
 */
using System.Drawing;
using System.Collections.Generic;
using System;
using System.Runtime.InteropServices;

using Pelvira.Runtime;
using Pelvira.Geometry;
using Pelvira.DatabaseServices;
using Pelvira.CustomObjectBase;

using Pelvira.Architecture.Properties;

namespace Pelvira.Architecture
{
	[CustomEntity("31083E40-AAAB-43BF-A764-E3D113FB8451", "McFloorBorder", "Зона поэтажного плана")]
    class McFloorBorder : McCustomBase, Pelvira.DataServices.IAreaObject
	{
		#region Serialization Version
		private const int _MajorVersion = 1;
		private const int _MinorVersion = 1;
		#endregion

		/// <summary>
		/// Both corners start at the same point, so a new border is a zero-size rectangle until it
		/// is placed or edited.
		/// </summary>
		Point3d _pntStart = new Point3d(50, 50);
		Point3d _pntEnd = new Point3d(50, 50);

		Vector3d _vecDirection = Vector3d.XAxis;
		string _floorPlanName = string.Empty;
		string _storeyName = string.Empty;

		public McFloorBorder()
		{
			onCreate(0);
		}
		public McFloorBorder(CreateObjectFlags flags)
		{
			onCreate(flags);
		}

		/// <summary>
		///	 Идентификатор типа данного класса
		/// </summary>
		public static Guid TypeID
		{
			get { return McCustomBase.GetTypeID(typeof(McFloorBorder)); }
		}


        public string FloorPlanName
        {
            get { return _floorPlanName;}
            set 
            {
                if (!TryModify()) 
                    return;
                _floorPlanName = value;
            }
        }

        public string StoreyName
        {
            get { return _storeyName; }
            set
            {
                if (!TryModify())
                    return;
                _storeyName = value;
            }
        }

        public Point3d Position
        {
            get { return _pntStart; }
            set 
            { 
				if (!TryModify())
					return;
                _pntStart = value; 
            }
        }
        public Vector3d Direction
        {
            get { return _vecDirection; }
            set
            {
				if (!TryModify())
					return;
                _vecDirection = value;
            }
        }
 
        public Point3d End
        {
            get { return _pntEnd; }
            set 
            {
				if (!TryModify())
					return;
                _pntEnd = value; 
            }
        }

        public override hresult OnMcSerialization(McSerializationInfo info)
		{
			// Base-class state goes first, then the version pair, then the fields; the keys must
			// match those read in OnMcDeserialization.
			info.Add("McCustomBase", this, typeof(McFloorBorder).BaseType);
			info.Add("Major", _MajorVersion);
			info.Add("Minor", _MinorVersion);

			info.Add("Start", _pntStart);
			info.Add("End", _pntEnd);
			info.Add("Dir", _vecDirection);
			info.Add("FloorPlanName", _floorPlanName);
			info.Add("StoreyName", _storeyName);

			return hresult.s_Ok;
		}

		public override hresult OnMcDeserialization(McSerializationInfo info)
		{
			info.GetObject("McCustomBase", this, typeof(McFloorBorder).BaseType);

			int nMajorVersion = 0, nMinorVersion = 0;
			if (!info.GetValue("Major", out nMajorVersion))
				return hresult.e_Fail;
			if (!info.GetValue("Minor", out nMinorVersion))
				return hresult.e_Fail;

			// A newer major version is refused. An older one, for example 0, skips the field reads
			// and returns s_Ok, leaving corners, direction and names at their defaults.
			if (nMajorVersion > _MajorVersion)
				return (hresult)(-2147173872); // Старая версия

			if (nMajorVersion == _MajorVersion) 
			{
				info.GetValue("Start", out _pntStart);
				info.GetValue("End", out _pntEnd);
				info.GetValue("Dir", out _vecDirection);
				info.GetValue("FloorPlanName", out _floorPlanName);
				info.GetValue("StoreyName", out _storeyName);
			}

			return hresult.s_Ok;
		}
		public override void OnDraw(GeometryBuilder dc)
		{
			// Clearing first keeps each redraw from adding geometry on top of the previous frame.
			dc.Clear();

            Polyline3d pl = StoreyZoneEntity.CreateRectangle(_pntStart, _pntEnd, _vecDirection);
			dc.DrawPolyline(pl);

			dc.Color = Color.Blue;
			double sc = DbEntity.DScale;
			// yAxis is the direction turned 90 degrees counter-clockwise about Z: a direction of
			// (1,0,0) gives (0,1,0); normalizing makes the marker length independent of the stored
			// vector's length.
			Vector3d xAxis = _vecDirection.GetNormal(), yAxis = Vector3d.ZAxis.CrossProduct(xAxis);
			// The axis markers, along the direction and square to it, are scaled by DScale, so
			// their on-screen length follows the measure scale set in onCreate; with DScale 1 each
			// axis line is 1000 units long and its arrowhead 100.
			dc.DrawLine(_pntStart, _pntStart + xAxis * 1000 * sc);
			dc.DrawArrow(_pntStart + xAxis * 1000 * sc, -xAxis, Arrows.Open, 100*sc);

			dc.Color = Color.Red;
			dc.DrawLine(_pntStart, _pntStart + yAxis * 1000 * DbEntity.DScale);
			dc.DrawArrow(_pntStart + yAxis * 1000 * sc, -yAxis, Arrows.Open, 100 * sc);
		}
		
		/// <summary>
		/// The two corners and the direction, the rectangle's side, are transformed.
		/// </summary>
		public override void OnTransform(Matrix3d tfm)
        {
			if (!TryModify())
				return;

			// Трансформируем угловые точки
			_pntStart = _pntStart.TransformBy(tfm);
			_pntEnd = _pntEnd.TransformBy(tfm);
			// As a vector, the direction ignores the matrix's translation, so a pure move leaves
			// it unchanged while a rotation turns it with the corners.
			_vecDirection = _vecDirection.TransformBy(tfm);
		}		
		protected void TransformObjects(Matrix3d tfm)
		{
		}

		
		/// <summary>
		/// Характерные точки для управления мышью
		/// </summary>
		public override bool GetGripPoints(GripPointsInfo info)
		{
			/// Первая точка
			info.AppendGrip(new McSmartGrip<McFloorBorder>(_pntStart,
				(floorBorder, grip, offset) =>
				{
					// The start grip shifts both corners by the same offset, moving the zone
					// without resizing it: start (0,0) and end (100,50) with offset (10,0) become
					// (10,0) and (110,50).
					floorBorder.TryModify();
					floorBorder._pntStart += offset;
					floorBorder._pntEnd += offset;

                    if (!ID.IsNull)
						floorBorder.TransformObjects(Matrix3d.Displacement(offset));
				}));

			/// Вторая точка
			info.AppendGrip(new McSmartGrip<McFloorBorder>(_pntEnd,
				(floorBorder, grip, offset) =>
				{
					floorBorder.TryModify();
					// The end grip moves only the far corner, so dragging it resizes the rectangle
					// and leaves the start fixed.
					floorBorder._pntEnd += offset;
				}));
			return true;
		}


		public override hresult PlaceObject(McEntity.PlaceFlags lInsertType)
		{
			// No Document - no worries - Get New Created
			if (DbEntity.DocumentID.IsNull)
				DbEntity.Layer = McObjectManager.CurrentStyle.DefUnplottedLayerName;

			InputJig jig = new InputJig();
			// Adding the entity before the picks lets DbEntity.Update show it live in the jig, and
			// excluding it keeps the picks from snapping to the entity itself.
			DbEntity.AddToCurrentDocument();
			jig.ExcludeObject(ID);

			// Первая точка
			jig.MouseMove = (sender, e) => // Анонимный обработчик событий
			{
				TryModify();
                // During the first pick both corners follow the cursor, so the zone stays a point
                // until the second pick starts.
                _pntEnd = _pntStart = e.Point;
				DbEntity.Update();
			};
			InputResult res = jig.GetPoint(Pelvira.Architecture.Properties.Resources.SelectFirstPoint);
			if (res.Result != InputResult.ResultCode.Normal)
			{
				// Any result other than a normal pick erases the half-placed entity and reports
				// failure.
				DbEntity.Erase();
				return hresult.e_Fail;
			}

			// Вторая точка
			jig.MouseMove = (sender, e) => // Анонимный обработчик событий
			{
				TryModify();
				_pntEnd = e.Point;
				DbEntity.Update();
			};
			res = jig.GetPoint(Pelvira.Architecture.Properties.Resources.SelectSecondPoint);
			if (res.Result != InputResult.ResultCode.Normal)
			{
				DbEntity.Erase();
				return hresult.e_Fail;
			}

			return hresult.s_Ok;
		}

		public override hresult OnEdit(Point3d pnt, McEntity.EditFlags lInsertType)
		{
			// Editing accepts the request without changing anything.
			return hresult.s_Ok;
		}

        /// <summary>
        /// The zone area is always a single rectangle spanned by the two corners, its sides along
        /// the direction.
        /// </summary>
        public List<Polyline3d> GetArea()
        {
            return new List<Polyline3d> { StoreyZoneEntity.CreateRectangle(_pntStart, _pntEnd, _vecDirection) };
        }

        public List<McObjectId> GetInsideObjects()
        {
            // Returns null rather than an empty list, so callers must handle null.
            return null;
        }

        public bool Cut(Polyline3d contour, bool bInside)
        {
            // Always reports no cut and leaves the zone untouched.
            return false;
        }

        private void onCreate(CreateObjectFlags flags)
		{
			// Only new objects take scale and measure scale from the current style; while loading
			// these values are left as they are. DScale then sizes the axis markers in OnDraw.
			if ((flags & CreateObjectFlags.eLoading) == 0)
			{
				DbEntity.Scale = McObjectManager.CurrentStyle.Scale;
				DbEntity.DScale = McObjectManager.CurrentStyle.MeasureScale;
				DbEntity.Layer = string.Empty;
			}
		}
	}
}
