/*
 * Custom entity for a rectangular floor-plan zone, defined by a start corner, an end corner and a
 * direction for its sides. It also stores a floor-plan name and a storey name. Every setter, the
 * transform and the grips go through TryModify before changing state. The fields are saved with a
 * major and minor version, and data with a newer major version is rejected on load. The zone is
 * placed with two picked points, drawn as the rectangle plus two axis arrows, and offered to other
 * code as an area through IAreaObject.
 */
using System;
using System.Collections.Generic;
using Pelvira;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Multicad.DotNetTools;
using Pelvira.Geometry;
using Pelvira.Runtime;

using System.Drawing;

using Pelvira.AplicationServices;
using Pelvira.Architecture.Properties;

using Pelvira.DataServices;

namespace Pelvira.Architecture
{
	/// <summary>
	/// The GUID identifies this entity type when it is registered and serialized.
	/// </summary>
	[CustomEntity("31083E40-AAAB-43BF-A764-E3D113FB8451", "McFloorBorder", "Зона поэтажного плана")]
	internal class McFloorBorder : McCustomBase, IAreaObject
	{
		//--------------------------------------------------------------
		#region Построение и настройка
		//--------------------------------------------------------------

		private const int _MajorVersion = 1;
		/// <summary>
		/// The minor version is written when saving, but loading does not compare it.
		/// </summary>
		private const int _MinorVersion = 1;

		/// <summary>
		/// Both corners start at the same point, so until placement the rectangle has zero size.
		/// </summary>
		private Point3d _pntStart = new Point3d(50, 50);
		private Point3d _pntEnd = new Point3d(50, 50);
		/// <summary>
		/// Serialized and exposed as Direction: the side of the rectangle, turned with it.
		/// </summary>
		private Vector3d _vecDirection = Vector3d.XAxis;

		private string _floorPlanName = string.Empty;
		private string _storeyName = string.Empty;

		/// <summary>
		/// Конструктор
		/// </summary>
		public McFloorBorder() : base()
		{
			onCreate(CreateObjectFlags.None);
		}

		/// <summary>
		/// Конструктор для создания  
		/// </summary>
		/// <param name="flags">Способ создания объекта</param>
		public McFloorBorder(CreateObjectFlags flags) : base()
		{
			onCreate(flags);
		}

		/// <summary>
		/// Уникальный идентификатор типа объекта
		/// </summary>
		public static Guid TypeID
		{
			get
			{
				return McCustomBase.GetTypeID(typeof(McFloorBorder));
			}
		}

		#endregion

		//--------------------------------------------------------------
		#region Изменяемые свойства
		//--------------------------------------------------------------

		public string FloorPlanName
		{
			get => _floorPlanName;
			// If TryModify fails, the assignment is ignored and the old value is kept.
			set { if (!TryModify()) return; _floorPlanName = value; }
		}

		public string StoreyName
		{
			get => _storeyName;
			set { if (!TryModify()) return; _storeyName = value; }
		}

		public Point3d Position
		{
			get => _pntStart;
			set { if (!TryModify()) return; _pntStart = value; }
		}

		public Vector3d Direction
		{
			get => _vecDirection;
			set { if (!TryModify()) return; _vecDirection = value; }
		}

		public Point3d End
		{
			get => _pntEnd;
			set { if (!TryModify()) return; _pntEnd = value; }
		}
		#endregion

		//--------------------------------------------------------------
		#region  Сериализация объекта
		//--------------------------------------------------------------
		/// <summary>
		/// Сохранение параметров объекта в Serialization info
		/// </summary>
		/// <param name="info"> Класс для сериализации </param>
		public override hresult OnMcSerialization(McSerializationInfo info)
		{
			// The base class state is saved under its own key. Loading restores it in the same way
			// before reading this class's fields.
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
		/// <summary>
		/// Загрузка параметров объекта
		/// </summary>
		/// <param name="info"> Класс для десериализации </param>
		public override hresult OnMcDeserialization(McSerializationInfo info)
		{
			info.GetObject("McCustomBase", this, typeof(McFloorBorder).BaseType);

			int iMajor = 0;
			int iMinor = 0;

			if (!info.GetValue("Major", out iMajor)) return hresult.e_Fail;
			if (!info.GetValue("Minor", out iMinor)) return hresult.e_Fail;
			// Data from a newer major version is refused. A major version lower than 1 passes this
			// check but skips the field reads, so the defaults stay in place.
			if (_MajorVersion < iMajor) return unchecked(hresult.e_INVALID_STORAGEDATA);

			if (iMajor == 1)
			{
				info.GetValue("Start", ref _pntStart);
				info.GetValue("End", ref _pntEnd);
				info.GetValue("Dir", ref _vecDirection);

				info.GetValue("FloorPlanName", out _floorPlanName);
				info.GetValue("StoreyName", out _storeyName);
			}

			return hresult.s_Ok;
		}
		#endregion

		//--------------------------------------------------------------
		#region  Изменение и отрисовка объекта
		//--------------------------------------------------------------

		/// <summary>
		/// Отрисовка объекта в системе координат объекта
		/// </summary>
		/// <param name="dc">Рисователь</param>

		public override void OnDraw(GeometryBuilder dc)
		{
			dc.Clear();

			// The zone is the rectangle spanned by the two corners, its sides along Direction.
			Polyline3d pl3d = StoreyZoneEntity.CreateRectangle(_pntStart, _pntEnd, _vecDirection);
			dc.DrawPolyline(pl3d);
			dc.Color = Color.Blue;
			// Axis markers, along Direction and square to it, scale with the measure scale: with
			// DScale 2 the lines are 2000 units long with 200-unit arrowheads.
			double dScale = DbEntity.DScale;
			// yAxis is Direction turned 90 degrees counterclockwise about Z. For Direction
			// (1,0,0), yAxis is (0,1,0).
			Vector3d xAxis = _vecDirection.GetNormal(), yAxis = Vector3d.ZAxis.CrossProduct(xAxis);
			dc.DrawLine(_pntStart, _pntStart +1000*dScale* xAxis);
			dc.DrawArrow(_pntStart+1000*dScale*xAxis, -xAxis, Arrows.End, 100*dScale);

			dc.Color = Color.Red;
			dc.DrawLine(_pntStart, _pntStart +1000*DbEntity.DScale*yAxis);
			dc.DrawArrow(_pntStart+1000*dScale*yAxis, -yAxis, Arrows.End, 100*dScale);
		}
		#endregion



		//--------------------------------------------------------------
		#region Преобразование объекта
		//--------------------------------------------------------------

		public override void OnTransform(Matrix3d tfm)
		{
			// Both corners and Direction, the rectangle's side, are transformed, so a rotated
			// rectangle keeps its shape.
			if (!TryModify())
				return;
			_pntStart = _pntStart.TransformBy(tfm);
			_pntEnd = _pntEnd.TransformBy(tfm);
			_vecDirection = _vecDirection.TransformBy(tfm);
		}

		/// <summary>
		/// Функция-утилита: применить трансформацию ко всем дочерним объектов
		/// </summary>
		/// <param name="tfm"></param>
		protected void TransformObjects(Matrix3d tfm)
		{
        }
		#endregion




		//--------------------------------------------------------------
		#region  Пользовательский ввод
		//--------------------------------------------------------------
		public override bool GetGripPoints(GripPointsInfo info)
		{
			// The start grip moves both corners by the same offset. This moves the whole rectangle
			// without resizing it.
			info.AppendGrip(new McSmartGrip<McFloorBorder>(_pntStart,
				(floorBorder, grip, offset) =>
				{
					floorBorder.TryModify();
					floorBorder._pntStart += offset;
					floorBorder._pntEnd += offset;
					if (!ID.IsNull)
						floorBorder.TransformObjects(Matrix3d.Displacement(offset));
				}));
			// The end grip moves only the end corner, so it resizes the rectangle while the start
			// corner stays fixed.
			info.AppendGrip(new McSmartGrip<McFloorBorder>(_pntEnd,
				(floorBorder, grip, offset) =>
				{
					floorBorder.TryModify();
					floorBorder._pntEnd += offset;
				}));
			return true;
		}
		#endregion

		//--------------------------------------------------------------
		#region  Вставка объекта
		//--------------------------------------------------------------
		public override hresult PlaceObject(PlaceFlags lInsertType)
		{
			//----------------------------
			if (DbEntity.DocumentID.IsNull)
				DbEntity.Layer = McObjectManager.CurrentStyle.DefUnplottedLayerName;

			//----------------------------
			Pelvira.DatabaseServices.InputJig jig = new Pelvira.DatabaseServices.InputJig();
			// The entity is added to the document before the input begins. This way it is drawn
			// while the mouse moves, and it can be erased if the user cancels.
			DbEntity.AddToCurrentDocument();

			// The zone under construction is excluded from the jig so that it does not interfere
			// with picking its own points.
			jig.ExcludeObject(ID);

			jig.MouseMove = (sender, e) =>
			{
				TryModify();
				// Before the first click, both corners follow the cursor, so the preview is a
				// single point.
				_pntEnd = _pntStart = e.Point;
				DbEntity.Update();
			};
			

			// A cancelled or failed pick erases the entity that was already added and reports
			// failure. The second pick does the same.
			if (jig.GetPoint(Resources.SelectFirstPoint).Result != InputResult.ResultCode.Ok)
			{
				DbEntity.Erase();
				return hresult.e_Fail;
			}

			// After the first click, only the end corner follows the cursor, and the start stays
			// where it was picked.
			jig.MouseMove = (sender, e) =>
			 {
				 TryModify();
				 _pntEnd = e.Point;
				 DbEntity.Update();
			 };
			if (jig.GetPoint(Resources.SelectSecondPoint).Result != InputResult.ResultCode.Ok)
			{
				DbEntity.Erase();
				return hresult.e_Fail;
			}
			//------------------------------
			return hresult.s_Ok;
		}
		#endregion

		//--------------------------------------------------------------
		#region  Редактирование объекта
		//--------------------------------------------------------------
		public override hresult OnEdit(Point3d pnt, McEntity.EditFlags lInsertType)
		{
			return hresult.s_Ok;

		}


		#endregion

		public List<Polyline3d> GetArea()
		{
			// The area is the same single rectangle that OnDraw draws, built from the current
			// corners and direction.
			return new List<Polyline3d> { StoreyZoneEntity.CreateRectangle(_pntStart, _pntEnd, _vecDirection) };
		}

		public List<McObjectId> GetInsideObjects()
		{
			return null;
		}

		public bool Cut(Polyline3d contour, bool bInside)
		{
			return false;
		}

		private void onCreate(CreateObjectFlags flags)
		{
			// Scale and measure scale are taken from the current style unless NoInitAttributes is
			// set. DScale sets the length of the axis arrows in OnDraw.
			if ((flags & CreateObjectFlags.NoInitAttributes) == CreateObjectFlags.None)
			{
				DbEntity.Scale = McObjectManager.CurrentStyle.Scale;
				DbEntity.DScale = McObjectManager.CurrentStyle.MeasureScale;
				DbEntity.Layer = string.Empty;
			}
		}
	}
}
