/*
 * Custom entity that marks a rectangular zone of a storey plan and carries the plan and storey
 * names. The rectangle is stored as two corners plus a direction vector for one side.
 * CreateRectangle builds it from these for drawing and for the IAreaObject area. Property setters,
 * transforms and grips call TryModify before they change data. Serialization writes a versioned
 * record, which deserialization reads back only for major version 1. PlaceObject takes both
 * corners from two interactive picks and erases the entity if either pick is cancelled.
 */
using System;
using System.Drawing;

using Pelvira;
using Pelvira.Geometry;

using Pelvira.Runtime;
using Pelvira.DatabaseServices;
using Pelvira.Symbols;
using Pelvira.CustomObjectBase;

using Pelvira.DataServices;
using Pelvira.Architecture.Properties;

namespace Pelvira.Architecture
{

	[CustomEntityAttribute( "31083E40-AAAB-43BF-A764-E3D113FB8451", "StoreyZoneEntity", "Зона поэтажного плана" )]
	//-----------------------------------------------------------------------------
	//Пользовательский объект
	internal class StoreyZoneEntity : McCustomBase, IAreaObject
	{
		//-----------------------------------------------------------------------------
		// Номера версий (MajorVersion, MinorVersion) пользовательского объекта

		private const int _MajorVersion = 1;
		/// <summary>
		/// Both numbers are written into every record. On reading, only Major is checked: a record
		/// is rejected if its Major is above _MajorVersion.
		/// </summary>
		private const int _MinorVersion = 1;

		//-----------------------------------------------------------------------------
		//Уникальный идентификатор пользовательского объекта
		public static Guid TypeID
		{
			get { return McCustomBase.GetTypeID( typeof( StoreyZoneEntity ) ); }
		}
		//-----------------------------------------------------------------------------
		// Данные объекта
		private Point3d _pntStart = new Point3d( 50, 50, 0 );
		/// <summary>
		/// Both corners start at the same point, so a new entity is a zero-size rectangle until it
		/// is placed.
		/// </summary>
		private Point3d _pntEnd = new Point3d( 50, 50, 0 );
		/// <summary>
		/// X axis by default, which gives a rectangle aligned with the world axes.
		/// </summary>
		private Vector3d _vecDirection = Vector3d.XAxis;
		private string _storeyPlanName = "";
		private string _storeyName = "";
		//конец: данные объекта

		public string StoreyPlanName
		{
			get { return _storeyPlanName; }
			set
			{
				// If TryModify returns false, the new value is ignored without any error; the
				// other setters follow the same rule.
				if( !TryModify() ) return;
				_storeyPlanName = value;
			}
		}

		public string StoreyName
		{
			get { return _storeyName; }
			set
			{
				if( !TryModify() ) return;
				_storeyName = value;
			}
		}

		// Конструктор
		public StoreyZoneEntity()
		{
			onCreate( CreateObjectFlags.None );
		}

		public StoreyZoneEntity( CreateObjectFlags flags )
		{
			onCreate( flags );
		}




		//	Данные объекта
		public Point3d Position
		{
			// Position is the start corner, which is also the origin of the drawn direction axes.
			get { return _pntStart; }
			set
			{
				if( !TryModify() ) return;
				_pntStart = value;
			}
		}

		public Vector3d Direction
		{
			get { return _vecDirection; }
			set
			{
				if( !TryModify() ) return;
				_vecDirection = value;
			}
		}

		public Point3d End
		{
			get { return _pntEnd; }
			set
			{
				if( !TryModify() ) return;
				_pntEnd = value;
			}
		}
		//конец: Данные объекта



		//-----------------------------------------------------------------------------
		//Запись данных пользовательского объекта
		public override hresult OnMcSerialization( McSerializationInfo info )
		{
			// The base-class state is written first under its own key, then the version and the
			// data. These keys must match the ones read in OnMcDeserialization.
			info.Add( "McCustomBase", this, typeof( StoreyZoneEntity ).BaseType );
			info.Add( "Major", _MajorVersion );
			info.Add( "Minor", _MinorVersion );

			//Данные объекта
			info.Add( "Start", _pntStart );
			info.Add( "End", _pntEnd );
			info.Add( "Dir", _vecDirection );
			info.Add( "StoreyPlanName", _storeyPlanName );
			info.Add( "StoreyName", _storeyName );

			return hresult.s_Ok;
		}

		//-----------------------------------------------------------------------------
		//Дополнительное чтение/преобразование данных при открытии файла
		public override hresult OnMcDeserialization( McSerializationInfo info )
		{
			info.GetObject( "McCustomBase", this, typeof( StoreyZoneEntity ).BaseType );

			// Версия пользовательского объекта
			int lMajor = 0;
			int lMinor = 0;
			// A record without version fields fails to load.
			if( !info.GetValue( "Major", out lMajor ) ) return hresult.e_Fail;
			if( !info.GetValue( "Minor", out lMinor ) ) return hresult.e_Fail;

			// Версия новее, чем используемая, и не может быть прочитана.
			if( lMajor > _MajorVersion ) return hresult.e_Fail;

			// Первая версия пользовательского объекта
			if( lMajor == 1 )
			{
				//Данные объекта
				info.GetValue( "Start", out _pntStart );
				info.GetValue( "End", out _pntEnd );
				info.GetValue( "Dir", out _vecDirection );
				info.GetValue( "StoreyPlanName", out _storeyPlanName );
				// A record with Major below 1 skips this block, so the fields keep their initial
				// values and loading still returns s_Ok.
				info.GetValue( "StoreyName", out _storeyName );
			}

			return hresult.s_Ok;
		}

		//-----------------------------------------------------------------------------
		//Отрисовка в графической системе PelviRa.
		public override void OnDraw( GeometryBuilder dc )
		{
			//3D геометрия
			dc.Clear();

			Polyline3d poly = CreateRectangle( _pntStart, _pntEnd, _vecDirection );
			dc.DrawPolyline( poly );

			//Ось направления
			dc.Color = Color.Blue;
			double dScale = DbEntity.DScale;
			// yAxis is Z crossed with the direction, which is the direction turned 90°
			// counter-clockwise in the XY plane. For example, Direction (1,0,0) gives yAxis
			// (0,1,0).
			Vector3d xAxis = _vecDirection.GetNormal(), yAxis = Vector3d.ZAxis.CrossProduct( xAxis );
			// Axis lines, along Direction and square to it, are 1000 drawing units times DScale,
			// and arrows are 100 times DScale. For example, DScale 0.5 gives 500-long axes.
			dc.DrawLine( _pntStart, _pntStart + xAxis * 1000 * dScale );
			dc.DrawArrow( _pntStart + xAxis * 1000 * dScale, -xAxis, Arrows.Open90, 100 * dScale );
			dc.Color = Color.Red;
			dc.DrawLine( _pntStart, _pntStart + yAxis * 1000 * DbEntity.DScale );
			dc.DrawArrow( _pntStart + yAxis * 1000 * dScale, -yAxis, Arrows.Open90, 100 * dScale );
		}

		/// <summary>
		/// The rectangle between the two corners, its sides along direction and square to it (for
		/// McFloorBorder too).
		/// </summary>
		internal static Polyline3d CreateRectangle( Point3d start, Point3d end, Vector3d direction )
		{
			// The rotation angle runs from the X axis to direction, measured about Z, and the
			// pivot is start. Direction (0,1,0) gives 90°.
			Matrix3d toZone = Matrix3d.Rotation( Vector3d.XAxis.GetAngleTo( direction, Vector3d.ZAxis ), Vector3d.ZAxis, start );
			// The end corner is mapped back into the unrotated frame so that an axis-aligned
			// rectangle can be built, and that rectangle is then rotated back. Example: start
			// (0,0), end (-5,10), Y direction: the inverse rotation gives (10,5), and rotating the
			// rectangle back gives corners (0,0), (0,10), (-5,10), (-5,0).
			Polyline3d poly = Polyline3d.CreateRectangle( start, end.TransformBy( toZone.Inverse() ) );
			poly.TransformBy( toZone );
			return poly;
		}

		//-----------------------------------------------------------------------------
		//Трансформирование пользовательского объекта
		public override void OnTransform( Matrix3d tfm )
		{
			// The rectangle is stored as two corners and Direction, its side, so all three are
			// transformed.
			if( !TryModify() ) return;
			//Трансформирование данных пользовательского объекта
			_pntStart = _pntStart.TransformBy( tfm );
			_pntEnd = _pntEnd.TransformBy( tfm );
			// As a vector, the direction is rotated or scaled by the transform but not moved by
			// its translation.
			_vecDirection = _vecDirection.TransformBy( tfm );
		}

		protected void TransformObjects( Matrix3d tfm )
		{

		}

		//-----------------------------------------------------------------------------
		//Smart-грипы
		public override bool GetGripPoints( GripPointsInfo info )
		{
			// The start grip moves both corners by the same offset, which shifts the zone without
			// resizing it. TransformObjects also runs when ID is non-null.
			info.AppendGrip( new McSmartGrip<StoreyZoneEntity>( _pntStart, ( StoreyZoneEntity obj, McBaseGrip grip, Vector3d offset ) =>
			{
				obj.TryModify();
				obj._pntStart += offset;
				obj._pntEnd += offset;
				if( !ID.IsNull )
					obj.TransformObjects( Pelvira.Geometry.Matrix3d.Displacement( offset ) );
			}
			) );

			// The end grip moves only the end corner, which resizes and reshapes the zone.
			info.AppendGrip( new McSmartGrip<StoreyZoneEntity>( _pntEnd, ( StoreyZoneEntity obj, McBaseGrip grip, Vector3d offset ) =>
			{
				obj.TryModify();
				obj._pntEnd += offset;
			}
			) );

			return true;
		}


		//-----------------------------------------------------------------------------
		//Функция вызывается при создании/редактировании объекта.
		//Используется видом McCustomEntityView
		public override hresult PlaceObject( PlaceFlags lInsertType )
		{

			// An entity that is not yet in a document is placed on the style's default unplotted
			// layer.
			if( DbEntity.DocumentID.IsNull )
				DbEntity.Layer = McObjectManager.CurrentStyle.DefUnplottedLayerName;

			InputJig jig = new InputJig();
			// The entity is added before picking so that it can be previewed, and it is excluded
			// from the jig's own input.
			DbEntity.AddToCurrentDocument( );
			jig.ExcludeObject( ID );


			jig.MouseMove = delegate( object s, InputEventArgs a )
			{
				TryModify();
				// During the first pick, both corners follow the cursor, so the preview stays a
				// single point.
				_pntEnd = _pntStart = a.Point;
				DbEntity.Update();
			};
			InputResult inpRes = jig.GetPoint( Resources.SelectFirstPoint );

			if( inpRes.Result != InputResult.ResultCode.Normal )
			{
				// Cancelling erases the entity that was already added and reports failure; the
				// second pick below does the same.
				DbEntity.Erase();
				return hresult.e_Fail;
			}

			jig.MouseMove = delegate( object s, InputEventArgs a )
			{
				TryModify();
				// The start corner is now fixed, and the rectangle stretches to the cursor.
				_pntEnd = a.Point;
				DbEntity.Update();
			};
			inpRes = jig.GetPoint( Resources.SelectSecondPoint );

			if( inpRes.Result != InputResult.ResultCode.Normal )
			{
				DbEntity.Erase();
				return hresult.e_Fail;
			}

			return hresult.s_Ok;
		}

		//-----------------------------------------------------------------------------
		//Функция вызывается при редактировании объекта
		public override hresult OnEdit( Point3d pnt, McEntity.EditFlags lInsertType )
		{


			// Editing through this entry point changes nothing and reports success.
			return hresult.s_Ok;
		}

		private void onCreate( CreateObjectFlags flags )
		{
			// When the Undo flag is set, the scale and layer defaults are not applied.
			if( ( flags & CreateObjectFlags.Undo ) == 0 )
			{
				DbEntity.Scale = McObjectManager.CurrentStyle.Scale;
				DbEntity.DScale = McObjectManager.CurrentStyle.MeasureScale;
				DbEntity.Layer = "";
			}
		}

		#region IAreaObject Members

		/// <summary>
		/// The area is always a single rectangle between the two corners, its sides along
		/// Direction.
		/// </summary>
		public System.Collections.Generic.List<Polyline3d> GetArea()
		{
			return new System.Collections.Generic.List<Polyline3d> { CreateRectangle( _pntStart, _pntEnd, _vecDirection ) };
		}

		public System.Collections.Generic.List<McObjectId> GetInsideObjects()
		{
			return null;
		}

		public bool Cut( Polyline3d contour )
		{
			return false;
		}

		#endregion
	}

}
