/*
 * Implements an abstract base for slab objects: a flat body outlined by an outer loop with holes,
 * plus embedded elements, material layers, a pivot axis for sloping slabs, and the dynamic
 * properties shown in the property inspector. Property setters go through TryModify, capture the
 * old and new values in DynamicPropertyChangedEventArgs and raise DynamicPropertyChanged. Contour,
 * thickness, material and embedded-element changes clear bits in one shared validation-flag field
 * and raise GeometryPropertiesChanged. The area, volume and perimeter getters recompute from the
 * contour, thickness and embedded elements whenever their bits are not set. Contour grips turn
 * drags into point edits and then assign a new LocationLoops, so the BodyContour setter
 * resynchronises embedded elements. Persistence writes a versioned record and reads it back in the
 * same key order, setting fields directly rather than through the setters.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;

using McUnits;


using Renlelia.Settings;

using Pelvira;
using Pelvira.Architecture.DynamicProperties;
using Pelvira.Architecture.Materials;
using Pelvira.Architecture.Persistance;
using Pelvira.Architecture.Properties;
using Pelvira.Architecture.Tools;
using Pelvira.Constants;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.DataServices;
using Pelvira.Geometry;
using Pelvira.Objects;
using Pelvira.Services;
using Pelvira.Symbols;
using Pelvira.Units;

using Util = Pelvira.Util;

namespace Pelvira.Architecture
{
	/// <summary>
	/// Определяет свойства, общие для перекрытий верхнего строения.
	/// </summary>
	/// <remarks>
	/// Свойства соответствуют группе свойств «Геометрия», перечисленных в справке по перекрытиям.
	/// </remarks>
	public abstract class McSlabBase : McOverlappedBase, IAreaObject, IMcDynamicProperties, IMaterialLayersObject
	{
		#region Constants

		/// <summary>
		/// Slope angles are in degrees. The SlopeAngle setter clamps values to this 0..90 range,
		/// while SlopeAngleDynamicProperty rejects values outside it.
		/// </summary>
		public const double MinSlopeAngle = 0;
		public const double MaxSlopeAngle = 90.0;

		/// <summary>
		/// Edge angles run from -90 to 90 degrees, measured from the slab normal. EdgeAngle clamps
		/// values to this range, while EdgeAngleDynamicProperty rejects values outside it.
		/// </summary>
		public const double MinEdgeAngle = -90.0;
		public const double MaxEdgeAngle = 90.0;

		/// <summary>
		/// These names have three uses: they are the key that GetProperty matches in
		/// DynamicProperties, the name carried in DynamicPropertyChangedEventArgs, and several of
		/// the keys written and read by the serialization methods. Renaming one therefore also
		/// changes a stored data key.
		/// </summary>
		public const string AxisAlignmentPropertyName = "AxisAlignment";
		public const string DesignationPropertyName = "sDesignation";
		public const string EdgeAnglePropertyName = "EdgeAngle";
		public const string EdgeTypePropertyName = "EdgeType";
		public const string ElevationPropertyName = "Elevation";
		public const string MarkPropertyName = "Label";
		public const string NotePropertyName = "sNote";
		public const string OffsetFromAxisPropertyName = "OffsetFromAxis";
		public const string PartNumberPropertyName = "sStandart";
		public const string PivotAxisIsVisiblePropertyName = "PivotAxisIsVisible";
		public const string RefNoPropertyName = "sPosition";
		public const string SlopeAnglePropertyName = "SlopeAngle";
		public const string ThicknessPropertyName = "Thickness";

		#endregion

		#region Fields
		/// <summary>
		/// Minimum pivot-axis length; both pivot-point setters stretch a shorter axis to this
		/// length. The same value also serves as the default hatch spacing and as the side of the
		/// square contour used for silent placement.
		/// </summary>
		private const double PivotAxisMinLength = 100;
		/// <summary>
		/// Written by OnMcSerialization. On reading, a larger major version makes the object a
		/// proxy, any major version other than 1 fails, and minor version 1 or higher adds the
		/// ComponentsAreReversed field.
		/// </summary>
		private const int MajorVersion = 1;
		private const int MinorVersion = 1;

		/// <summary>
		/// The default Bottom alignment gives OffsetFromAxis 0.
		/// </summary>
		private SlabAxisAlignment _axisAlignment = SlabAxisAlignment.Bottom;
		private SlabEdgeType _edgeType = SlabEdgeType.Perpendicular;
		/// <summary>
		/// Thickness in millimetres, used only while Materials is empty. Once layers exist,
		/// Thickness is the sum of their widths and this field is ignored.
		/// </summary>
		private double _thickness = 150;
		private LocationLoops _contour;
		private double _elevation;
		private double _edgeAngle;
		/// <summary>
		/// Cached geometric values. Each one is recomputed from the contour unless its bit is set
		/// in _geometricValuesValidationFlags.
		/// </summary>
		private double _grossArea;
		private double _grossVolume;
		private double _netArea;
		private double _netVolume;

		private double _offsetFromAxis;
		private double _perimeter;
		/// <summary>
		/// Both pivot points start at the origin. The BodyContour setter treats two points that are
		/// both at the origin as having no axis yet, and places a default axis.
		/// </summary>
		private Point3d _pivotAxisEndPoint = Point3d.Origin;
		private Point3d _pivotAxisStartPoint = Point3d.Origin;
		private bool _pivotAxisVisible;
		private double _slopeAngle;

		/// <summary>
		/// Маркер выполнения операции с геометрическими параметрами.
		/// </summary>
		private GeometricValues _geometricValuesValidationFlags;

		/// <summary>
		/// Built on first access by CreateDynamicProperties, so derived classes shape its contents
		/// through IsSloping, LocalizedDesignation and MarksDbPath.
		/// </summary>
		private List<McDynamicProperty> _dynamicProperties;

		/// <summary>
		/// Created lazily with a GeometryPropertiesChanged subscription. During deserialization it
		/// is replaced by a freshly filled collection that gets the same subscription.
		/// </summary>
		private SlabEmbeddedElementCollection _embeddedElements;
		private EntityGeometry _hatchGeomEntity;
		private MaterialLayerCollection _materials;
		private bool _componentsAreReversed;

		#endregion

		#region Constructor

		/// <summary>
		/// The base is always given overlay mode New; the flags argument is not passed on.
		/// </summary>
		protected McSlabBase(CreateObjectFlags flags)
			: base(Pelvira.Constants.ObjectOverlays.OverlayModeEnum.New)
		{}

		#endregion

		/// <summary>
		/// Идентификатор объекта типа "Сплошное перекрытия верхнего строения".
		/// </summary>
		public static Guid TypeID => McCustomBase.GetTypeID(typeof(McSlabBase));

		/// <summary>
		/// Возвращает набор контуров образмеривания объекта. Наследники класса <see cref="McOverlappedBase"/>
		/// могут возвращать пустой набор контуров образмеривания.
		/// </summary>
		public override OverlayContoursList Contours
		{
			get
			{
				// The base list is reused and cleared first, so contents never pile up across
				// reads. An invalid contour yields an empty list; otherwise the outer loop comes
				// first, then the holes, then the contours of embedded elements.
				var contours = base.Contours;

				contours.Clear();

				if (ContourIsValid)
				{
					contours.Add(BodyContour.External);

					foreach (var contour in BodyContour.Internal)
						contours.Add(contour);

					foreach (var contour in GetEmbeddedElemntsContours())
						contours.Add(contour);
				}

				return contours;
			}
		}

		/// <summary>
		/// A contour is usable only when it has a non-null outer polyline with at least three
		/// points and a non-null hole list. When this check fails, most area, volume, drawing and
		/// grip routines fall back to zero, nothing or false.
		/// </summary>
		private bool ContourIsValid =>
			_contour != null &&
			_contour.External != null &&
			_contour.External.Points.Count >= 3 &&
			_contour.Internal != null;

		#region Events

		/// <summary>
		/// Backing delegates for the public events below. The On... methods copy them to a local
		/// before invoking, so a handler removed between the null check and the call cannot cause a
		/// null invocation.
		/// </summary>
		private event DynamicPropertyChangedEventHandler _dynamicPropertyChanged;

		private event EventHandler _geometryPropertiesChanged;

		public event DynamicPropertyChangedEventHandler DynamicPropertyChanged
		{
			add { _dynamicPropertyChanged += value; }
			remove { _dynamicPropertyChanged -= value; }
		}

		public event EventHandler GeometryPropertiesChanged
		{
			add { _geometryPropertiesChanged += value; }
			remove { _geometryPropertiesChanged -= value; }
		}

		#endregion

		#region Properties

		/// <summary>
		/// Абстрактное свойство, определяющее необходимость отображения элементов для склоновых перекрытий.
		/// </summary>
		protected abstract bool IsSloping { get; }

		/// <summary>
		/// Абстрактное свойство, возвращающее локализованное имя (обозначение) класса перекрытия.
		/// </summary>
		protected abstract string LocalizedDesignation { get; }

		/// <summary>
		/// Абстрактное свойство, возвращающее путь к папке с шаблонами отметок.
		/// </summary>
		protected abstract string MarksDbPath { get; }

		/// <summary>
		/// Контур перекрытия.
		/// </summary>
		/// <remarks>
		/// Элементы контура лежат в плоскости XY собственной системы координат.
		/// </remarks>
		public LocationLoops BodyContour
		{
			get
			{
				// Never returns null: on first read, an empty LocationLoops around a new
				// Polyline3d is stored directly in the field, bypassing the setter.
				return _contour ?? (_contour = new LocationLoops(new Polyline3d()));
			}
			set
			{
				// Nothing happens if the value equals the current contour or if TryModify fails.
				// This is why the grip handlers assign a new LocationLoops after editing points.
				if (_contour != value)
				{
					if (!this.TryModify())
						return;

					_contour = value;

					// A null outer loop is replaced by an empty polyline so that later code can
					// read External.Points. Such a contour still fails ContourIsValid.
					if (_contour.External == null)
						_contour.External = new Polyline3d();

					if (ContourIsValid)
					{
						// Stairs and parametric objects inside the outer loop are collected, and
						// the embedded-element list is made to match them. Moving the outline can
						// therefore gain or lose embedded elements. Elements to remove are
						// gathered first and removed in a second loop, so the collection is not
						// changed while it is being enumerated.
						var filter = ObjectFilter.Create(true).AddType<McPTStair>().AddType<McParametricObject>();
						var externalContoursGeom = new EntityGeometry(_contour.External);
						var embeddedElements = new McCutter().GetEntitiesInsideContour(externalContoursGeom, filter, false);

						var elementsForRemove = new List<SlabEmbeddedElement>();
						foreach (var element in EmbeddedElements)
							if (!embeddedElements.Contains(element.ElementId))
								elementsForRemove.Add(element);

						foreach (var elementForEmbed in elementsForRemove)
							EmbeddedElements.Remove(elementForEmbed.ElementId);

						foreach (var embeddedElement in embeddedElements)
							if (!EmbeddedElements.Contains(embeddedElement))
								EmbeddedElements.Add(embeddedElement);

						// Default pivot axis when none has been set: a vertical segment through
						// the centre of the outer loop's bounding box, reaching a tenth of the box
						// height past each edge. For a box with X 0..1000 and Y 0..2000, the axis
						// runs from (500, -200) to (500, 2200).
						if (PivotAxisStartPoint == Point3d.Origin && PivotAxisEndPoint == Point3d.Origin)
						{
							var bb = _contour.External.boundBlock();
							var x = bb.Center.X;
							var dy = bb.SizeByY / 10.0;
							var ymn = bb.GetMinimumPoint().Y - dy;
							var ymx = bb.GetMaximumPoint().Y + dy;

							PivotAxisStartPoint = new Point3d(x, ymn, 0);
							PivotAxisEndPoint = new Point3d(x, ymx, 0);
						}
					}

					// Every cached value is cleared and GeometryPropertiesChanged is raised, even
					// when the new contour is invalid.
					InvalidateGeometricValues(GeometricValues.All);
					OnGeometryPropertiesChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Представляет коллекцию объектов, встроенных в перекрытие.
		/// </summary>
		public SlabEmbeddedElementCollection EmbeddedElements
		{
			get
			{
				if (_embeddedElements == null)
				{
					// With this subscription, any geometry change of an embedded element clears
					// the net area and volume and is re-raised as GeometryPropertiesChanged from
					// the slab.
					_embeddedElements = new SlabEmbeddedElementCollection(this);
					_embeddedElements.GeometryPropertiesChanged += EmbeddedGeometryChangedHandler;
				}

				return _embeddedElements;
			}
		}

		/// <summary>
		/// Хэтч перекрытия.
		/// </summary>
		public EntityGeometry HatchGeomEntity
		{
			get
			{
				// Created lazily and hidden. HatchIsVisible reads the field directly, so it
				// reports false until this getter or the HatchIsVisible setter has created the
				// hatch.
				if (_hatchGeomEntity == null)
				{
					var hatch = new Hatch();
					hatch.Spacing = PivotAxisMinLength;

					_hatchGeomEntity = new EntityGeometry(hatch);
					_hatchGeomEntity.LineType = -1;
					_hatchGeomEntity.Weight = -1;
					_hatchGeomEntity.Visible = false;
				}

				return _hatchGeomEntity;
			}
			set
			{
				// Replaces the hatch object without raising an event or clearing any cached value.
				if (_hatchGeomEntity != value && TryModify())
					_hatchGeomEntity = value;
			}
		}

		/// <summary>
		/// Задает значение, указывающее, будет ли отображаться хэтч перекрытия.
		/// </summary>
		public bool HatchIsVisible
		{
			get => _hatchGeomEntity != null && _hatchGeomEntity.Visible;
			set
			{
				if (HatchIsVisible != value)
				{
					if (!TryModify())
						return;

					// Setting the value goes through HatchGeomEntity, which creates the default
					// hatch if none exists yet.
					HatchGeomEntity.Visible = value;
				}
			}
		}

		/// <summary>
		/// Задает или возвращает способ выравнивания перекрытия по базовой поверхности.
		/// </summary>
		public SlabAxisAlignment AxisAlignment
		{
			get => _axisAlignment;
			set
			{
				if (_axisAlignment != value && TryModify())
				{
					// The event arguments are built before the field changes, so they carry the
					// previous alignment as the old value. A new alignment changes OffsetFromAxis
					// and GetTopSideElevation, but no cached geometric value.
					var args = new DynamicPropertyChangedEventArgs(AxisAlignmentPropertyName, _axisAlignment, value);

					_axisAlignment = value;

					OnDynamicPropertyChanged(args);
				}
			}
		}

		/// <summary>
		/// Задает или возвращает угол наклона боковых рёбер перекрытия, расположенных в направлении наименьшего ската перекрытия.
		/// </summary>
		/// <remarks>
		/// Угол наклона боковых рёбер задается относительно нормали к поверхности перекрытия. Значению угла наклона 
		/// 0 градусов соответствует перпендикулярная ориентация рёбер относительно базовой поверхности.
		/// </remarks>
		public double EdgeAngle
		{
			get
			{
				// Only the Custom edge type uses the stored angle. Perpendicular edges are at 0
				// degrees to the normal, and Vertical edges follow the slope, so a 30-degree slope
				// gives a 30-degree edge angle.
				switch (EdgeType)
				{
					case SlabEdgeType.Custom:
						return _edgeAngle;
					case SlabEdgeType.Perpendicular:
						return 0;
					case SlabEdgeType.Vertical:
						return SlopeAngle;
				}

				return 0;
			}
			set
			{
				// Ignored unless EdgeType is Custom, so EdgeType must be set first. The value is
				// then clamped: 120 is stored as 90, and -95 as -90.
				if (EdgeType == SlabEdgeType.Custom && Util.FNE(_edgeAngle, value) && TryModify())
				{
					var args = new DynamicPropertyChangedEventArgs(EdgeAnglePropertyName, _edgeAngle, value);

					if (Util.FGE(value, MaxEdgeAngle))
						value = MaxEdgeAngle;
					else if (Util.FLE(value, MinEdgeAngle))
						value = MinEdgeAngle;

					_edgeAngle = value;

					OnDynamicPropertyChanged(args);
				}
			}
		}

		/// <summary>
		/// Задает или возвращает тип угла наклона боковых рёбер перекрытия.
		/// </summary>
		public SlabEdgeType EdgeType
		{
			get => _edgeType;
			set
			{
				if (_edgeType != value && TryModify())
				{
					var args = new DynamicPropertyChangedEventArgs(EdgeTypePropertyName, _edgeType, value);

					_edgeType = value;

					OnDynamicPropertyChanged(args);
				}
			}
		}

		/// <summary>
		/// Отметка перекрытия.
		/// </summary>
		public double Elevation
		{
			get => _elevation;
			set
			{
				// Elevation changes raise only DynamicPropertyChanged, because no cached area or
				// volume depends on elevation.
				if (!Util.FEQ(_elevation, value) && TryModify())
				{
					var args = new DynamicPropertyChangedEventArgs(ElevationPropertyName, _elevation, value);

					_elevation = value;

					OnDynamicPropertyChanged(args);
				}
			}
		}

		/// <summary>
		/// Возвращает полную площадь перекрытия (в квадратных метрах) в проекции на горизонтальную плоскость.
		/// </summary>
		public double GrossArea
		{
			get
			{
				// Computed from the whole LocationLoops through its GetArea.
				// GrossAreaDynamicProperty converts the result from square millimetres to square
				// metres for display.
				if (!IsGeometricValuesValid(GeometricValues.GrossArea))
					_grossArea = ContourIsValid ? BodyContour.GetArea() : 0.0;

				return _grossArea;
			}
		}

		/// <summary>
		/// Возвращает полный объем перекрытия (в кубических метрах).
		/// </summary>
		public double GrossVolume
		{
			get
			{
				// Gross volume is gross area times Thickness, and Thickness includes the layer
				// widths whenever Materials is not empty.
				if (!IsGeometricValuesValid(GeometricValues.GrossArea))
					_grossVolume = ContourIsValid ? GrossArea * Thickness : 0.0;

				return _grossVolume;
			}
		}

		/// <summary>
		/// Возвращает чистую площадь перекрытия (в квадратных метрах) в проекции на горизонтальную плоскость.
		/// </summary>
		public double NetArea
		{
			get
			{
				if (!IsGeometricValuesValid(GeometricValues.NetArea))
				{
					if (ContourIsValid)
					{
						// Net area starts from the gross area and subtracts the area of each
						// embedded element of type Opening; convex and concave elements leave it
						// unchanged. A 20 m² slab with one 2 m² opening gives 18 m².
						_netArea = GrossArea;

						foreach (var embeddedElement in EmbeddedElements)
							if (embeddedElement.EmbeddingType == SlabElementEmbeddingType.Opening)
								_netArea -= embeddedElement.Area;
					}
					else
						_netArea = 0.0;
				}

				return _netArea;
			}
		}

		/// <summary>
		/// Возвращает чистый объем перекрытия (в кубических метрах).
		/// </summary>
		public double NetVolume
		{
			get
			{
				if (!IsGeometricValuesValid(GeometricValues.NetVolume))
				{
					if (ContourIsValid)
					{
						_netVolume = GrossVolume;

						foreach (var element in EmbeddedElements)
						{
							// Each element contributes its area times its height. Convex elements
							// add it, Concave and Opening elements subtract it, and any other type
							// is ignored. A 3 m³ slab with a 0.5 m³ convex element and a 0.2 m³
							// opening gives 3.3 m³.
							var volume = element.Area * element.Height;

							switch (element.EmbeddingType)
							{
								case SlabElementEmbeddingType.Convex:
									_netVolume += volume;
									break;
								case SlabElementEmbeddingType.Concave:
								case SlabElementEmbeddingType.Opening:
									_netVolume -= volume;
									break;
							}
						}
					}
					else
						_netVolume = 0.0;
				}

				return _netVolume;
			}
		}

		/// <summary>
		/// Задаёт или возвращает отступ перекрытия от базовой поверхности по нормали к ней.
		/// </summary>
		public double OffsetFromAxis
		{
			get
			{
				// The offset follows from the alignment. With Thickness 200, Top gives -200,
				// Center gives -100 and Bottom gives 0; only Custom returns the stored
				// _offsetFromAxis.
				switch (AxisAlignment)
				{
					case SlabAxisAlignment.Top:
						return -Thickness;
					case SlabAxisAlignment.Center:
						return -Thickness / 2.0;
					case SlabAxisAlignment.Bottom:
						return 0;
				}

				return _offsetFromAxis;
			}
			set
			{
				// Writes are ignored unless AxisAlignment is Custom, which matches
				// OffsetFromAxisDynamicProperty being read-only in the other modes.
				if (AxisAlignment == SlabAxisAlignment.Custom && _offsetFromAxis != value && TryModify())
				{
					var args = new DynamicPropertyChangedEventArgs(OffsetFromAxisPropertyName, _offsetFromAxis, value);

					_offsetFromAxis = value;

					OnDynamicPropertyChanged(args);
				}
			}
		}

		/// <summary>
		/// Возвращает периметр (в метрах) внешней грани перекрытия в плане.
		/// </summary>
		public double Perimeter
		{
			get
			{
				// Perimeter is the length of the outer loop only; the edges of holes are not
				// added.
				if (!IsGeometricValuesValid(GeometricValues.Perimeter))
					_perimeter = ContourIsValid ? BodyContour.External.Length : 0.0;

				return _perimeter;
			}
		}

		/// <summary>
		/// Задает или возвращает значение, которое определяет видимость оси наклона перекрытия.
		/// </summary>
		public bool PivotAxisIsVisible
		{
			get => _pivotAxisVisible;
			set
			{
				if (_pivotAxisVisible != value && TryModify())
				{
					var args = new DynamicPropertyChangedEventArgs(PivotAxisIsVisiblePropertyName, _pivotAxisVisible, value);

					_pivotAxisVisible = value;

					OnDynamicPropertyChanged(args);
				}
			}
		}

		/// <summary>
		/// Задает или возвращает угол наклона плоскости перекрытия в градусах.
		/// </summary>
		public double SlopeAngle
		{
			get => _slopeAngle;
			set
			{
				if (Util.FNE(_slopeAngle, value) && TryModify())
				{
					var args = new DynamicPropertyChangedEventArgs(SlopeAnglePropertyName, _slopeAngle, value);

					if (Util.FGE(value, MaxSlopeAngle))
						value = MaxSlopeAngle;
					else if (Util.FLE(value, MinSlopeAngle))
						value = MinSlopeAngle;

					_slopeAngle = value;

					OnDynamicPropertyChanged(args);
				}
			}
		}

		/// <summary>
		/// Задает или возвращает толщину перекрытия (в миллиметрах).
		/// </summary>
		public double Thickness
		{
			// With material layers present, Thickness is the sum of their Width values; layers of
			// 20, 150 and 30 give 200.
			get => Materials.Any()
				? Materials.Aggregate(0d, (total, m) => total += m.Width)
				: _thickness;
			set
			{
				// The change is rejected while layers exist, for negative values, or when the
				// value is unchanged. An accepted change clears cached volumes, raises both events
				// and tells each embedded element that its Height property changed.
				if (!Materials.Any() && !Util.FEQ(Thickness, value) && value >= 0 && TryModify())
				{
					var args = new DynamicPropertyChangedEventArgs(ThicknessPropertyName, _thickness, value);

					_thickness = value;

					InvalidateGeometricValues(GeometricValues.Volumes);
					OnDynamicPropertyChanged(args);
					OnGeometryPropertiesChanged(EventArgs.Empty);
					NotifyEmbeddedElements(ChangedSlabProperty.Thickness);
				}
			}
		}

		/// <summary>
		/// Задает или возвращает отвечающие за структуру перекрытия конструктивные слои.
		/// </summary>
		public MaterialLayerCollectionBase Materials
		{
			get
			{
				if (_materials == null)
				{
					_materials = new MaterialLayerCollection();
					SubscribeToMaterialEvents();
				}

				return _materials;
			}
			set
			{
				if (!ReferenceEquals(value, _materials) && TryModify())
				{
					// Handlers come off the old collection and its layers before the field is
					// swapped, so the old layers stop invalidating this slab. A value that is not
					// a MaterialLayerCollection, including null, is replaced by a new empty
					// collection.
					UnsubscribeFromMaterialEvents();

					_materials = value as MaterialLayerCollection ?? new MaterialLayerCollection();
					SubscribeToMaterialEvents();

					InvalidateGeometricValues(GeometricValues.Volumes);
					OnGeometryPropertiesChanged(EventArgs.Empty);
					NotifyEmbeddedElements(ChangedSlabProperty.Thickness);
				}
			}
		}

		/// <summary>
		/// Задает или возвращает значение, определяющее порядок слоев перекрытия. Смена значения меняет порядок
		/// слоёв. False - слои отчитываются от верхней границы перекрытия, True - от нижней.
		/// </summary>
		public bool ComponentsAreReversed
		{
			get => _componentsAreReversed;
			set
			{
				// Only the flag changes; no event is raised and no cached value is cleared.
				if (_componentsAreReversed != value && TryModify())
					_componentsAreReversed = value;
			}
		}

		/// <summary>
		/// Динамические свойства перекрытия.
		/// </summary>
		public ICollection<McDynamicProperty> DynamicProperties
		{
			get
			{
				if (_dynamicProperties == null)
					_dynamicProperties = CreateDynamicProperties();

				return _dynamicProperties;
			}
		}

		/// <summary>
		/// Точка на оси наклона в конечной точке.
		/// </summary>
		public Point3d PivotAxisEndPoint
		{
			get => _pivotAxisEndPoint;
			set
			{
				if (_pivotAxisEndPoint != value && TryModify())
				{
					_pivotAxisEndPoint = value;

					// The new end point is kept. If the axis is now shorter than
					// PivotAxisMinLength, the start point is moved back along the axis direction.
					// With start (0,0,0) and end set to (30,40,0), the 50-long axis becomes
					// (0.6,0.8) times 100, so start moves to (-30,-40,0).
					var axisVector = PivotAxisVector;
					if (axisVector.Length < PivotAxisMinLength)
					{
						axisVector = axisVector.GetNormal() * PivotAxisMinLength;
						_pivotAxisStartPoint = _pivotAxisEndPoint - axisVector;
					}
				}
			}
		}

		/// <summary>
		/// Точка на оси наклона в начальной точке.
		/// </summary>
		public Point3d PivotAxisStartPoint
		{
			get => _pivotAxisStartPoint;
			set
			{
				if (_pivotAxisStartPoint != value && TryModify())
				{
					_pivotAxisStartPoint = value;

					// Mirror of the end-point setter: the new start point is kept and a short axis
					// is stretched by moving the end point. With end (30,40,0) and start set to
					// (0,0,0), end moves to (60,80,0).
					var axisVector = PivotAxisVector;
					if (axisVector.Length < PivotAxisMinLength)
					{
						axisVector = axisVector.GetNormal() * PivotAxisMinLength;
						_pivotAxisEndPoint = _pivotAxisStartPoint + axisVector;
					}
				}
			}
		}

		/// <summary>
		/// Ось наклона перекрытия.
		/// </summary>
		private Vector3d PivotAxisVector => PivotAxisEndPoint - PivotAxisStartPoint;

		/// <summary>
		/// Tip of the slope-direction arrow, which is drawn from the axis midpoint; the direction
		/// grip is placed here.
		/// </summary>
		private Point3d SlopeDirectionEndPoint => SlopeDirectionStartPoint + SlopeDirectionVector;

		/// <summary>
		/// Midpoint of the pivot axis.
		/// </summary>
		private Point3d SlopeDirectionStartPoint => PivotAxisStartPoint + PivotAxisVector / 2;

		/// <summary>
		/// Возвращает вектор в направлении наименьшего ската перекрытия.
		/// </summary>
		public Vector3d SlopeDirectionVector
		{
			get
			{
				var vector = PivotAxisVector;
				// The slope direction is the axis direction turned 90 degrees clockwise about Z,
				// scaled to a third of the axis length. An axis from (0,0,0) to (0,300,0) gives
				// (100,0,0), so the arrow runs from (0,150,0) to (100,150,0). Swapping the axis
				// ends reverses the arrow.
				return vector.GetNormal().RotateBy(-Math.PI / 2, Vector3d.ZAxis) * SlopeDirectionVectorLength;
			}
		}

		/// <summary>
		/// Возвращает длину вектора в направлении наименьшего ската перекрытия.
		/// </summary>
		private double SlopeDirectionVectorLength => PivotAxisVector.Length / 3;
		#endregion

		/// <summary>
		/// Called from OnEvent once the object has been added to the database.
		/// </summary>
		protected abstract void InitDefaultParameters();

		/// <summary>
		/// Command entry point. It asks for a slab, returns silently on cancel or when the
		/// selection is not a slab, and otherwise places a new cross-section object bound to that
		/// slab.
		/// </summary>
		public static void CreateCrossSectionCmd()
		{
			var id = McObjectManager.SelectObject("Select cross sectioned slab:");
			if (id.IsNull)
				return;

			var slab = id.GetObjectOfType<McSlabBase>();
			if (slab == null)
				return;

			new McSlabBaseCrossSection { Slab = slab }.PlaceObject();
		}

		/// <summary>
		/// Draws the outer loop first and then each hole, each as its own polyline.
		/// </summary>
		private static void DrawHoledArea(LocationLoops holedArea, GeometryBuilder dc)
		{
			dc.DrawPolyline(holedArea.External);

			foreach (var internalPolyline in holedArea.Internal)
				dc.DrawPolyline(internalPolyline);
		}

		public void ConstructBodyContour()
		{
			// The contour build method is remembered per slab class between commands. A missing or
			// unknown stored value falls back to Polyline.
			const string BuildMethodKey = "ContourBuildMethod";

			var storage = new McRegStorage(Resources.SlabClassName);
			ContourBuildMethod method;
			object stored;
			storage.TryGetValue(BuildMethodKey, out stored);
			var stringFound = false;
			var str = stored as string;
			if (str != null)
				if (Enum.IsDefined(typeof(ContourBuildMethod), str))
					stringFound = true;
			if (stringFound)
			{
				method = (ContourBuildMethod) Enum.Parse(typeof(ContourBuildMethod), str);
			}
			else
				method = ContourBuildMethod.Polyline;

			var builder = new McContourBuilder();

			// Assigning through the BodyContour setter syncs the embedded elements and places the
			// default pivot axis.
			BodyContour = builder.BuildContour(method);

			// The method the builder reports as last used is stored under the same key, so the
			// next call starts from it.
			storage[BuildMethodKey] = builder.GetLastMethod();
		}

		/// <summary>
		/// Distance from the base surface at Elevation up to the slab top: Thickness plus
		/// OffsetFromAxis. With Thickness 150, Bottom gives 150, Center gives 75 and Top gives 0.
		/// </summary>
		private double DistFromTop(SlabAxisAlignment axisAlignment)
		{
			var height = Thickness;

			var dist = height + OffsetFromAxis;
			return dist;
		}

		private IEnumerable<ContourGrip> GenerateGripsToContourLine(Polyline3d contourLine, int holedAreaIndex)
		{
			return GenerateGripsToContourLine(contourLine, holedAreaIndex, -1);
		}

		/// <summary>
		/// Builds one grip for each vertex and one for each segment midpoint of a single loop. A
		/// holeIndex of -1 marks the outer loop, and each grip's handler looks the loop up again by
		/// that index when dragged.
		/// </summary>
		private IEnumerable<ContourGrip> GenerateGripsToContourLine(Polyline3d contourLine, int holedAreaIndex, int holeIndex)
		{
			var grips = new List<ContourGrip>();

			for (var i = 0; i < contourLine.Points.Count; i++)
			{
				var position = contourLine.Points[i];
				grips.Add(
					new ContourGrip(
						position, 
						holedAreaIndex,
						holeIndex,
						ContourGrip.GripType.PointGrip,
						i,
						(obj, grip, offset) =>
						{
							obj.TryModify();

							// The handler reads the loop from the slab passed in at drag time
							// rather than using the polyline in hand when the grips were built,
							// and moves its points in place.
							var contour = grip.IsOuterContourGrip 
								? obj.BodyContour.External 
								: obj.BodyContour.Internal[grip.HoleIndex];

							contour.Points[grip.ItemIndex] += offset;
						}));
			}

			for (var i = 0; i < contourLine.Segments.Count; i++)
			{
				Point3d startPoint = default(Point3d), endPoint = default(Point3d);
				if (contourLine.Segments[i].HasStartPoint(ref startPoint) && contourLine.Segments[i].HasEndPoint(ref endPoint))
				{
					double startParam = 0, endParam = 0;
					contourLine.GetDistAtPoint(startPoint, ref startParam);
					contourLine.GetDistAtPoint(endPoint, ref endParam);
					
					// On a closed loop, the last segment ends at the first vertex, whose distance
					// along the loop is 0. Using the full length instead keeps the midpoint on
					// that closing segment: for a 4000-long square whose last segment starts at
					// 3000, the grip lands at 3500.
					if (endParam == .0 && i != 0)
						endParam = contourLine.Length;

					var midPoint = default(Point3d);
					contourLine.GetPointAtDist(startParam + (endParam - startParam) * 0.5 , ref midPoint);

					var segmentGrip = new ContourGrip(
						midPoint,
						holedAreaIndex,
						holeIndex,
						ContourGrip.GripType.SegmentGrip, 
						i,
						(obj, grip, offset) =>
						{
							obj.TryModify();

							var contour = grip.IsOuterContourGrip
								? obj.BodyContour.External
								: obj.BodyContour.Internal[grip.HoleIndex];

							contour.Points[grip.ItemIndex] += offset;
							// A segment grip moves both end vertices of its segment; the modulo
							// wraps the closing segment back to vertex 0.
							contour.Points[(grip.ItemIndex + 1) % contour.Points.Count] += offset;
						})
					{
						Appearance = McBaseGrip.GripAppearance.Rectangle,
						Direction = endPoint - startPoint
					};

					grips.Add(segmentGrip);
				}
			}

			return grips;
		}

		/// <summary>
		/// Возвращает контура отверстий, образованные встроенными в перекрытие элементами.
		/// </summary>
		/// <returns>Набор 3D полилиний контуров отверстий.</returns>
		private IEnumerable<Polyline3d> GetEmbeddedElemntsContours()
		{
			// Flattens the contours of every embedded element, in collection order.
			return EmbeddedElements.SelectMany(a => a.Contours);
		}

		/// <summary>
		/// Возвращает отметку верха перекрытия.
		/// </summary>
		/// <returns>Возвращает отметку верха перекрытия в миллиметрах.</returns>
		public double GetTopSideElevation()
		{
			// Top elevation is Elevation plus DistFromTop. At Elevation 3000 with Thickness 200
			// and Center alignment, it is 3000 + 200 - 100 = 3100.
			return Elevation + DistFromTop(AxisAlignment);
		}

		private void InvalidateGeometricValues(GeometricValues values)
		{
			// Clears the given bits, so the matching getters recompute on their next read.
			_geometricValuesValidationFlags &= ~values;
		}

		private bool IsGeometricValuesValid(GeometricValues values)
		{
			// True only when every requested bit is set, so a combined value such as Volumes needs
			// both of its bits.
			return (_geometricValuesValidationFlags & values) == values;
		}

		/// <summary>
		/// Maps a slab change to the embedded-element property it affects. Only Thickness is
		/// mapped, to Height; any other value does nothing.
		/// </summary>
		private void NotifyEmbeddedElements(ChangedSlabProperty property)
		{
			string elementPropertyName = null;
			switch (property)
			{
				case ChangedSlabProperty.Thickness:
					elementPropertyName = nameof(SlabEmbeddedElement.Height);
					break;
			}

			if (elementPropertyName != null && EmbeddedElements != null)
				foreach (var embeddedElement in EmbeddedElements)
					embeddedElement.OnPropertyChanged(elementPropertyName);
		}

		/// <summary>
		/// Each requested part is handled on its own: Slab updates the entity after TryModify, and
		/// SlabCrossSections redraws every cross-section found among the entity's reactors. A
		/// failed TryModify returns before any cross-section is redrawn.
		/// </summary>
		internal void Redraw(RedrawOptions options)
		{
			if ((options & RedrawOptions.Slab) == RedrawOptions.Slab)
			{
				if (!TryModify())
					return;

				DbEntity.Update();
			}

			if ((options & RedrawOptions.SlabCrossSections) != 0)
			{
				foreach (var reactorId in DbEntity.GetReactors())
				{
					var crossSection = reactorId.GetObjectOfType<McSlabBaseCrossSection>();
					if (crossSection != null)
						crossSection.Redraw();
				}
			}
		}

		/// <summary>
		/// Subscribes to the collection and to each current layer; layers added later are hooked in
		/// Materials_CollectionChanged. Before the collection is replaced,
		/// UnsubscribeFromMaterialEvents must run, or the old layers keep notifying this slab.
		/// </summary>
		private void SubscribeToMaterialEvents()
		{
			if (Materials == null)
				return;

			Materials.MemberChanging += Materials_MemberChanging;
			Materials.CollectionChanged += Materials_CollectionChanged;

			foreach (var layer in Materials)
			{
				layer.MemberChanging += Materials_MemberChanging;
				layer.PropertyChanged += MaterialLayer_PropertyChanged;
			}
		}

		private void UnsubscribeFromMaterialEvents()
		{
			if (Materials == null)
				return;

			Materials.MemberChanging -= Materials_MemberChanging;
			Materials.CollectionChanged -= Materials_CollectionChanged;

			foreach (var layer in Materials)
			{
				layer.MemberChanging -= Materials_MemberChanging;
				layer.PropertyChanged -= MaterialLayer_PropertyChanged;
			}
		}

		/// <summary>
		/// Shows the edit dialog of the slab's view model; e_Abort when it is cancelled. The view
		/// model lets go of the slab afterwards, even if the dialog throws.
		/// </summary>
		private protected hresult OnEditCore(ViewModels.SlabBaseEditDialogViewModel viewModel, Point3d pnt, EditFlags editFlags)
		{
			hresult result = hresult.s_Ok;
			try
			{
				if (!ViewModels.DialogManager.Instance.ShowDialog<Controls.SlabEditDialog>(AplicationServices.McContext.MainWindow().Handle, viewModel))
					result = hresult.e_Abort;
			}
			finally
			{
				viewModel.Slab = null;
			}
			return result;
		}

		#region Grips

		/// <summary>
		/// Returns false and adds nothing when the contour is invalid. Otherwise it appends the
		/// outer-loop grips with contour index -1, then one set per hole with the hole's index and
		/// the current grip count as the starting index. Sloping slabs also get start, end and
		/// direction grips for the pivot axis.
		/// </summary>
		public override bool GetGripPoints(GripPointsInfo info)
		{
			if (!ContourIsValid)
				return false;

			var externalGrips = McContourSmartGrip<McSlabBase>.GetGrips4Contour(BodyContour.External, -1, 0, MoveContourGrip);
			foreach (var grip in externalGrips)
				info.AppendGrip(grip);

			for (var i = 0; i < BodyContour.Internal.Count; i++)
			{
				var contour = BodyContour.Internal[i];
				var firstGripIndex = info.Grips.Count;

				var internalGrips = McContourSmartGrip<McSlabBase>.GetGrips4Contour(contour, i, firstGripIndex, MoveContourGrip);
				foreach (var grip in internalGrips)
					info.AppendGrip(grip);
			}

			if (IsSloping)
			{
				info.AppendGrip(SlabPlaneGrip.CreateAxisStartGrip(PivotAxisStartPoint, SlabPlaneGrip_Move));
				info.AppendGrip(SlabPlaneGrip.CreateAxisEndGrip(PivotAxisEndPoint, SlabPlaneGrip_Move));
				// The direction grip sits at the arrow tip and points back toward the axis.
				// Clicking it runs SlabPlaneGrip_Command, which swaps the axis ends.
				info.AppendGrip(SlabPlaneGrip.CreateDirectionGrip(SlopeDirectionEndPoint, SlopeDirectionVector * -1, SlabPlaneGrip_Command));
			}

			return true;
		}

		/// <summary>
		/// Handler shared by all contour grips. It resolves the loop from the grip's contour index
		/// (-1 for the outer loop, otherwise a hole), ignores out-of-range indices and grips of
		/// other types, and lets the grip apply the offset.
		/// </summary>
		private void MoveContourGrip(McSlabBase slab, McBaseGrip grip, Vector3d offset)
		{
			var contourGrip = grip as McContourSmartGrip<McSlabBase>;
			if (contourGrip == null)
				return;

			var contourIndex = contourGrip.IndexContour;
			var loops = slab.BodyContour;
			Polyline3d contour;

			if (contourIndex == -1)
				contour = loops.External;
			else if (contourIndex >= 0 && contourIndex < loops.Internal.Count)
				contour = loops.Internal[contourIndex];
			else
				return;

			// When the grip reports no change, the contour is not reassigned.
			if (!contourGrip.SmartMouseMove(slab, contour, offset))
				return;

			// Assigning a new LocationLoops makes the BodyContour setter run its embedded-element
			// sync, default-axis check and cache clearing after the edit.
			slab.BodyContour = new LocationLoops(loops);
		}

		/// <summary>
		/// Points are listed flat: the outer-loop vertices first, then each hole's vertices in
		/// order. OnMoveGripPoints relies on this same numbering.
		/// </summary>
		public override List<Point3d> OnGetGripPoints()
		{
			if (!ContourIsValid)
				return null;

			var points = new List<Point3d>();

			for (var i = 0; i < BodyContour.External.Points.Count; i++)
				points.Add(BodyContour.External.Points[i]);

			for (var i = 0; i < BodyContour.Internal.Count; i++)
			{
				var contour = BodyContour.Internal[i];
				for (var j = 0; j < contour.Points.Count; j++)
					points.Add(contour.Points[j]);
			}

			return points;
		}

		public override void OnMoveGripPoints(List<int> indexes, Vector3d offset, bool bStretch)
		{
			// Only stretching moves points; a plain move is ignored here.
			if (!bStretch)
				return;

			var external = BodyContour.External;
			var internals = BodyContour.Internal;

			foreach (var index in indexes)
			{
				if (index >= 0 && index < external.Points.Count)
				{
					external.Points[index] += offset;
				}
				else
				{
					// Indices past the outer loop are mapped onto holes by running offsets. With 4
					// outer points and holes of 3 and 5 points, index 5 is hole 0 point 1 and
					// index 8 is hole 1 point 1. An index beyond all loops is ignored.
					var firstIndex = external.Points.Count;
					for (var i = 0; i < internals.Count; i++)
					{
						var contour = internals[i];
						var nextIndex = firstIndex + contour.Points.Count;

						if (index >= firstIndex && index < nextIndex)
						{
							contour.Points[index - firstIndex] += offset;
							break;
						}

						firstIndex = nextIndex;
					}
				}
			}

			// Rebuilding the LocationLoops from the edited polylines sends the change through the
			// BodyContour setter.
			BodyContour = new LocationLoops(external, internals);
		}

		#endregion

		#region Overrides

		/// <summary>
		/// The outline and the embedded contours are drawn with by-object colour, line type and
		/// weight. When the hatch is visible, it fills the loops with positive area plus the
		/// embedded contours, using its own colour and weight.
		/// </summary>
		public override void OnDraw(GeometryBuilder dc)
		{
			dc.Clear();

			if (!ContourIsValid)
				return;

			dc.Color = Colors.ByObject;
			dc.LineType = LineTypes.ByObject;
			dc.LineWidth = LineWeights.ByObject;

			DrawHoledArea(BodyContour, dc);

			var embeddedContours = GetEmbeddedElemntsContours().ToList();
			foreach (var contour in embeddedContours)
				dc.DrawPolyline(contour);

			if (HatchIsVisible)
			{
				// Loops whose area is zero or negative are left out of the hatch boundary.
				var hatchContours = BodyContour.GetAllContours().Where(c => c.GetArea() > 0).ToList();
				hatchContours.AddRange(embeddedContours);

				// Contours and scale are set on the object returned by Clone, not on the stored
				// hatch. Spacing and pattern scale are multiplied by the entity scale, so a
				// spacing of 100 at scale 2 is drawn as 200.
				var hatch = (Hatch) _hatchGeomEntity.HatchGeom.Clone();
				hatch.Contours = hatchContours;
				hatch.Spacing *= DbEntity.Scale;
				hatch.PatternScale *= DbEntity.Scale;

				dc.Color = _hatchGeomEntity.Color;
				dc.LineWidth = _hatchGeomEntity.Weight;
				dc.DrawGeometry((EntityGeometry) hatch, 1);
			}
		}

		public override void OnErase()
		{
			// Erases the entities referenced by mark properties before the slab itself is erased;
			// marks that are missing or are not entities are skipped.
			foreach (var markProperty in DynamicProperties.OfType<MarkDynamicProperty>())
			{
				var markObject = markProperty.MarkId.GetObject();
				if (markObject != null)
				{
					var markEntity = markObject.Cast<McDbEntity>();
					if (markEntity != null)
						markEntity.Erase();
				}
			}

			base.OnErase();
		}

		public override hresult OnEvent(McEntity.Events ev, object param)
		{
			// Only AfterAdd triggers InitDefaultParameters; every event, including that one,
			// returns s_Ok.
			if (ev == McEntity.Events.AfterAdd)
				InitDefaultParameters();

			return hresult.s_Ok;
		}

		public override hresult OnMcDeserialization(McSerializationInfo info)
		{
			// Reads the base part first, then the version, then the fields in the order
			// OnMcSerialization writes them. Any missing key returns e_Fail, and fields already
			// read keep their new values.
			info.GetObject("McOverlappedBase", this, typeof(McOverlappedBase));

			int majorVersion, minorVersion;
			if (!Tools.Extensions.GetVersion(info, out majorVersion, out minorVersion))
				return hresult.e_Fail;

			// A newer major version is kept as a proxy instead of being read.
			if (majorVersion > MajorVersion)
				return hresult.e_MakeMeProxy;

			if (majorVersion != 1)
				return hresult.e_Fail;

			string name;
			if (!info.GetValue("Name", out name))
				return hresult.e_Fail;
			// The text values go through SetPropertyValue, which builds DynamicProperties on first
			// use, so the derived class's IsSloping and LocalizedDesignation are consulted at this
			// point.
			SetPropertyValue(DesignationPropertyName, name);

			string note;
			if (!info.GetValue("Note", out note))
				return hresult.e_Fail;
			SetPropertyValue(NotePropertyName, note);

			string refNo;
			if (!info.GetValue("RefNo", out refNo))
				return hresult.e_Fail;
			SetPropertyValue(RefNoPropertyName, refNo);

			string partNumber;
			if (!info.GetValue("PartNumber", out partNumber))
				return hresult.e_Fail;
			SetPropertyValue(PartNumberPropertyName, partNumber);

			string markTemplateName;
			if (!info.GetValue("MarkTemplateName", out markTemplateName))
				return hresult.e_Fail;

			var markTemplateId = default(McObjectId);
			if (!info.GetValue("MarkTemplateId", out markTemplateId))
				return hresult.e_Fail;

			// Both mark values are read even when the slab has no mark property, in which case
			// they are dropped.
			var markProperty = GetProperty(MarkPropertyName) as MarkDynamicProperty;
			if (markProperty != null)
			{
				markProperty.MarkId = markTemplateId;
				markProperty.SetValue(markTemplateName);
			}

			object axisAlignment = null;
			if (!info.GetValue(AxisAlignmentPropertyName, out axisAlignment))
				return hresult.e_Fail;
			// The fields below are assigned directly, bypassing the setters, so loading runs no
			// TryModify, clamping, pivot-length adjustment or events.
			_axisAlignment = (SlabAxisAlignment) axisAlignment;

			if (!info.GetValue(ElevationPropertyName, out _elevation))
				return hresult.e_Fail;

			object edgeType = null;
			if (!info.GetValue(EdgeTypePropertyName, out edgeType))
				return hresult.e_Fail;
			_edgeType = (SlabEdgeType) edgeType;

			if (!info.GetValue(EdgeAnglePropertyName, out _edgeAngle))
				return hresult.e_Fail;

			if (!info.GetValue(OffsetFromAxisPropertyName, out _offsetFromAxis))
				return hresult.e_Fail;

			if (!info.GetValue(PivotAxisIsVisiblePropertyName, out _pivotAxisVisible))
				return hresult.e_Fail;

			if (!info.GetValue("PivotAxisPoint1", out _pivotAxisStartPoint))
				return hresult.e_Fail;

			if (!info.GetValue("PivotAxisPoint2", out _pivotAxisEndPoint))
				return hresult.e_Fail;

			if (!info.GetValue(SlopeAnglePropertyName, out _slopeAngle))
				return hresult.e_Fail;

			if (!info.GetValue(ThicknessPropertyName, out _thickness))
				return hresult.e_Fail;

			// The hatch, contour polylines, embedded elements and materials are each created first
			// and then filled from the stream.
			_hatchGeomEntity = new EntityGeometry();
			if (!info.GetObject("HatchGeometry", _hatchGeomEntity))
				return hresult.e_Fail;

			var outerContour = new Polyline3d();
			if (!info.GetObject("OuterContour", outerContour))
				return hresult.e_Fail;

			int innerContourCount;
			if (!info.GetValue("InnerContourCount", out innerContourCount))
				return hresult.e_Fail;

			var innerContours = new List<Polyline3d>();
			for (var i = 0; i < innerContourCount; i++)
			{
				var innerContour = new Polyline3d();
				if (!info.GetObject("InnerContour" + i, innerContour))
					return hresult.e_Fail;

				innerContours.Add(innerContour);
			}

			// The contour goes straight into the field, so the embedded-element sync and
			// default-axis logic of the BodyContour setter do not run on load.
			_contour = new LocationLoops(outerContour, innerContours);

			_embeddedElements = new SlabEmbeddedElementCollection(this);
			if (!info.GetObject("EmbeddedElements", _embeddedElements))
				return hresult.e_Fail;
			// The subscription is added after the collection is filled, matching what the lazy
			// getter sets up.
			_embeddedElements.GeometryPropertiesChanged += EmbeddedGeometryChangedHandler;

			_materials = new MaterialLayerCollection();
			if (!info.GetObject("Materials", _materials))
				return hresult.e_Fail;
			// Layer handlers are attached after filling, so every loaded layer is covered.
			SubscribeToMaterialEvents();

			// Records with minor version 0 lack this field and keep the default false.
			if (minorVersion >= 1 && !info.GetValue("ComponentsAreReversed", out _componentsAreReversed))
				return hresult.e_Fail;

			// All cached values are cleared so they are recomputed from the loaded data.
			InvalidateGeometricValues(GeometricValues.All);

			return hresult.s_Ok;
		}

		public override hresult OnMcSerialization(McSerializationInfo info)
		{
			// Writes the base part, then the version, then the fields. Key names and order must
			// stay in step with OnMcDeserialization.
			info.Add("McOverlappedBase", this, typeof(McOverlappedBase));
			Tools.Extensions.AddVersion(info, MajorVersion, MinorVersion);

			info.Add("Name", GetPropertyValue(DesignationPropertyName));
			info.Add("Note", GetPropertyValue(NotePropertyName));
			info.Add("RefNo", GetPropertyValue(RefNoPropertyName));
			info.Add("PartNumber", GetPropertyValue(PartNumberPropertyName));

			// The mark keys are written only when a mark property exists.
			var markProperty = GetProperty(MarkPropertyName) as MarkDynamicProperty;
			if (markProperty != null)
			{
				info.Add("MarkTemplateId", markProperty.MarkId);
				info.Add("MarkTemplateName", markProperty.GetValue());
			}

			info.Add(AxisAlignmentPropertyName, _axisAlignment);
			info.Add(ElevationPropertyName, _elevation);
			info.Add(EdgeTypePropertyName, _edgeType);
			info.Add(EdgeAnglePropertyName, _edgeAngle);
			info.Add(OffsetFromAxisPropertyName, _offsetFromAxis);
			info.Add(PivotAxisIsVisiblePropertyName, _pivotAxisVisible);
			info.Add("PivotAxisPoint1", _pivotAxisStartPoint);
			info.Add("PivotAxisPoint2", _pivotAxisEndPoint);
			info.Add(SlopeAnglePropertyName, _slopeAngle);
			info.Add(ThicknessPropertyName, _thickness);
			info.Add("HatchGeometry", HatchGeomEntity);
			info.Add("OuterContour", BodyContour.External);
			// Holes are stored as a count followed by the keys InnerContour0, InnerContour1 and so
			// on.
			info.Add("InnerContourCount", BodyContour.Internal.Count);

			for (var i = 0; i < BodyContour.Internal.Count; i++)
				info.Add("InnerContour" + i, BodyContour.Internal[i]);

			info.Add("EmbeddedElements", EmbeddedElements);
			info.Add("Materials", Materials);
			info.Add("ComponentsAreReversed", _componentsAreReversed);

			return hresult.s_Ok;
		}

		public override void OnPersistentReactor(McDbObject ent, bool erased)
		{
			// Reacts only to objects registered as embedded elements. When one is erased, it is
			// removed from the list, this slab's reactor is taken off it, and the net values are
			// cleared.
			if (!EmbeddedElements.Contains(ent.ID))
				return;

			if (!TryModify())
				return;

			if (erased)
			{
				EmbeddedElements.Remove(ent.ID);
				ent.RemoveReactor(ID);
				InvalidateGeometricValues(GeometricValues.NetArea | GeometricValues.NetVolume);
			}
		}

		public override void OnTransform(Matrix3d tfm)
		{
			// Ignored for objects not yet in the database. Otherwise it transforms the contour,
			// then each embedded element and mark not already in the current group operation, then
			// the pivot axis.
			if (ID.IsNull)
				return;

			if (!TryModify())
				return;

			if (_contour != null)
				_contour = _contour.TransformBy(tfm);

			foreach (var element in EmbeddedElements)
			{
				// Elements already taking part in the group operation are left to that operation.
				if (McObjectManager.IsInGroupOperation(element.ElementId))
					continue;

				var elementObject = element.ElementId.GetObject();
				if (elementObject != null)
				{
					var elementEntity = elementObject.Cast<McDbEntity>();
					if (elementEntity != null)
						elementEntity.Transform(tfm);
				}
			}

			foreach (var markProperty in DynamicProperties.OfType<MarkDynamicProperty>())
			{
				if (McObjectManager.IsInGroupOperation(markProperty.MarkId))
					continue;

				var markObject = markProperty.MarkId.GetObject();

				// Markers are transformed as whole entities; for annotations, only the text
				// position is moved.
				var marker = markObject as McUMarker;
				if (marker != null)
				{
					marker.DbEntity.Transform(tfm);
				}
				else
				{
					var annotation = markObject as McAnnotation;
					if (annotation != null)
						annotation.TextPosition = annotation.TextPosition.TransformBy(tfm);
				}
			}

			// Both pivot points are transformed before either is stored. The end point goes
			// through its setter, so the minimum axis length is enforced after the transform as well.
			var pivotStart = _pivotAxisStartPoint.TransformBy(tfm);
			var pivotEnd = _pivotAxisEndPoint.TransformBy(tfm);
			_pivotAxisStartPoint = pivotStart;
			PivotAxisEndPoint = pivotEnd;
		}

		public override hresult PlaceObject()
		{
			// Defaults to Normal placement.
			return PlaceObject(McEntity.PlaceFlags.Normal);
		}

		public override hresult PlaceObject(McEntity.PlaceFlags lInsertType)
		{
			// The style that the placing of a styled slab set is taken by this slab only: it is
			// cleared before use, as arch_place_style clears it.
			var style = Commands.ArchPlaceStyleCommand.StyleForNewObject;
			Commands.ArchPlaceStyleCommand.StyleForNewObject = null;

			// The slab is added to the document before its contour exists, so a failed contour
			// input erases it again below.
			if (!DbEntity.AddToCurrentDocument())
				return hresult.e_Fail;

			InputJig.PropertyInpector.SetSource(this);
			InputJig.PropertyInpector.UpdateProperties();

			// Normal placement asks for a contour through ConstructBodyContour, and Silent uses a
			// 100 by 100 square at the origin; any other flag leaves the contour as it is.
			switch (lInsertType)
			{
				case McEntity.PlaceFlags.Normal:
					ConstructBodyContour();
					break;
				case McEntity.PlaceFlags.Silent:
					var rectangle = Polyline3d.CreateRectangle(default(Point3d), new Point3d(PivotAxisMinLength, PivotAxisMinLength, 0));
					BodyContour = new LocationLoops(rectangle);
					break;
			}

			if (!ContourIsValid)
			{
				DbEntity.Erase();
				return hresult.e_Fail;
			}

			// The first mark property gets its first valid value once the contour is in place.
			var markProperty = DynamicProperties.OfType<MarkDynamicProperty>().FirstOrDefault();
			if (markProperty != null)
				markProperty.SetFirstValidValue();

			// The style is applied only when a transaction is returned for it.
			using (var transaction = NodeStorageTransaction.BeginWith(style, TransactionTypes.ReadWrite))
			{
				if (transaction != null)
				{
					using (var styledObject = new StyledObject(DbEntity, transaction))
						styledObject.SetStyle(style);
				}
			}

			DbEntity.Update();

			return hresult.s_Ok;
		}

		#endregion

		#region IAreaObject

		public List<Polyline3d> GetArea()
		{
			// Returns all loops of the contour without checking ContourIsValid.
			return BodyContour.GetAllContours().ToList();
		}

		public bool Cut(Polyline3d contour)
		{
			// Always returns false and leaves the slab unchanged.
			return false;
		}

		public List<McObjectId> GetInsideObjects()
		{
			return null;
		}

		#endregion

		#region IMcDynamicProperties

		public ICollection<McDynamicProperty> GetProperties(out bool exclusive)
		{
			// exclusive is always true, and the collection is built on the first call.
			exclusive = true;
			return DynamicProperties;
		}

		public McDynamicProperty GetProperty(string name)
		{
			if (DynamicProperties == null)
				return null;

			// Matches the exact name with a case-sensitive comparison; the first match wins.
			return DynamicProperties.FirstOrDefault(p => p.Name == name);
		}

		#endregion

		protected virtual List<McDynamicProperty> CreateDynamicProperties()
		{
			// This order is the order GetProperties returns. The slope-related properties are
			// added only for sloping slabs, so on other slabs GetProperty returns null for their
			// names.
			var properties = new List<McDynamicProperty>
			{
				new DesignationDynamicProperty(this, LocalizedDesignation),
				new ThicknessDynamicProperty(this),
				new AxisAlignmentDynamicProperty(this),
				new ElevationDynamicProperty(this),
				new NoteDynamicProperty(this, string.Empty),
				new RefNoDynamicProperty(this, Resources.Slab_RefNoProperty_DefaultValue),
				new PartNumberDynamicProperty(this, string.Empty),
				new MarkDynamicProperty(this, MarksDbPath, MarkDynamicProperty.NoMarkTemplateName, McObjectId.Null),
				new HatchIsVisibleDynamicProperty(this)
			};

			if (IsSloping)
			{
				properties.Add(new PivotAxisIsVisibleDynamicProperty(this));
				properties.Add(new EdgeTypeDynamicProperty(this));
				properties.Add(new EdgeAngleDynamicProperty(this));
				properties.Add(new SlopeAngleDynamicProperty(this));
			}

			properties.Add(new OffsetFromAxisDynamicProperty(this));
			properties.Add(new PerimeterDynamicProperty(this));
			properties.Add(new NetAreaDynamicProperty(this));
			properties.Add(new GrossAreaDynamicProperty(this));
			properties.Add(new NetVolumeDynamicProperty(this));
			properties.Add(new GrossVolumeDynamicProperty(this));

			return properties;
		}

		public object GetPropertyValue(string propertyName)
		{
			// An unknown name gives null rather than an exception, and SetPropertyValue likewise
			// does nothing for it.
			var property = GetProperty(propertyName);
			return property != null ? property.GetValue() : null;
		}

		public void SetPropertyValue(string propertyName, object value)
		{
			var property = GetProperty(propertyName);
			if (property != null)
				property.SetValue(value);
		}

		protected virtual void OnDynamicPropertyChanged(DynamicPropertyChangedEventArgs e)
		{
			var handler = _dynamicPropertyChanged;
			if (handler != null)
				handler(this, e);
		}

		protected virtual void OnGeometryPropertiesChanged(EventArgs e)
		{
			var handler = _geometryPropertiesChanged;
			if (handler != null)
				handler(this, e);
		}

		#region Events Handlers

		private void Materials_CollectionChanged(object sender, CollectionChangedEventArgs<MaterialLayer> e)
		{
			// если добавлен элемент, устанавливаем обработчик на событие изменения свойства
			if (e.ChangeAction == CollectionChangedAction.Add)
				foreach (var layer in e.ChangedItems)
				{
					layer.MemberChanging += Materials_MemberChanging;
					layer.PropertyChanged += MaterialLayer_PropertyChanged;
				}
			else if (e.ChangeAction == CollectionChangedAction.Remove)
				foreach (var layer in e.ChangedItems)
				{
					layer.MemberChanging -= Materials_MemberChanging;
					layer.PropertyChanged -= MaterialLayer_PropertyChanged;
				}

			// Any add, remove or other change clears cached volumes and raises
			// GeometryPropertiesChanged.
			InvalidateGeometricValues(GeometricValues.Volumes);
			OnGeometryPropertiesChanged(EventArgs.Empty);
		}

		private void EmbeddedGeometryChangedHandler(object sender, EventArgs e)
		{
			// Raised by the embedded-element collection; only the net values depend on embedded
			// elements.
			InvalidateGeometricValues(GeometricValues.NetArea | GeometricValues.NetVolume);
			OnGeometryPropertiesChanged(EventArgs.Empty);
		}

		private void MaterialLayer_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only width-related layer changes affect thickness, so changes to any other property
			// are ignored.
			switch (e.PropertyName)
			{
				case nameof(MaterialLayer.Width):
				case nameof(MaterialLayer.WidthIsRelative):
					InvalidateGeometricValues(GeometricValues.Volumes);
					OnGeometryPropertiesChanged(EventArgs.Empty);
					break;
			}
		}

		private void Materials_MemberChanging(object sender, TryModifyCancelEventArgs e)
		{
			// Vetoes a layer change when the slab cannot be opened for modification; otherwise the
			// cached volumes are cleared before the change happens.
			if (TryModify())
				InvalidateGeometricValues(GeometricValues.Volumes);
			else
				e.Cancel = true;
		}

		private void SlabPlaneGrip_Command(McSlabBase obj, SlabPlaneGrip grip)
		{
			if (obj.ID.IsNull)
				return;

			// Swaps the axis ends, which reverses the slope direction. The first assignment makes
			// start equal to end, so the minimum-length rule may move the end point; the second
			// assignment then replaces it with the old start.
			var startPoint = PivotAxisStartPoint;
			PivotAxisStartPoint = PivotAxisEndPoint;
			PivotAxisEndPoint = startPoint;
		}

		private void SlabPlaneGrip_Move(McSlabBase obj, SlabPlaneGrip grip, Vector3d offset)
		{
			if (obj.ID.IsNull)
				return;

			// Axis grips set their point to the grip position plus the drag offset through the
			// setters, so the minimum axis length still applies. The Direction target is handled
			// by the command instead.
			switch (grip.Target)
			{
				case SlabPlaneGrip.GripTarget.AxisStart:
					PivotAxisStartPoint = grip.Position + offset;
					break;
				case SlabPlaneGrip.GripTarget.AxisEnd:
					PivotAxisEndPoint = grip.Position + offset;
					break;
			}
		}
		#endregion

		#region Nested Classes

		/// <summary>
		/// Exposes AxisAlignment in the inspector. SetValueBase reports success even when the
		/// setter ignored the value.
		/// </summary>
		internal class AxisAlignmentDynamicProperty : EnumDynamicProperty<McSlabBase, SlabAxisAlignment>
		{
			public const string PropertyName = "AxisAlignment";

			public AxisAlignmentDynamicProperty(McSlabBase owner)
				: base(
					owner,
					PropertyName,
					Resources.Slab_AxisAlignmentProperty_DisplayName,
					Resources.Slab_AxisAlignmentProperty_Description,
					Resources.PropertyCategory_Geometry)
			{}

			public override ExAttributesProperties ExtendedAtributes => ExAttributesProperties.Inherit | ExAttributesProperties.ReadOnly;

			protected override SlabAxisAlignment GetValueBase()
			{
				return Owner.AxisAlignment;
			}

			protected override bool SetValueBase(SlabAxisAlignment value)
			{
				Owner.AxisAlignment = value;
				return true;
			}
		}

		/// <summary>
		/// Reports read-only unless EdgeType is Custom. SetValue rejects non-double values and
		/// values outside -90..90 instead of clamping them.
		/// </summary>
		internal class EdgeAngleDynamicProperty : TypedDynamicProperty<McSlabBase>
		{
			public const string PropertyName = "EdgeAngle";

			public EdgeAngleDynamicProperty(McSlabBase owner)
				: base(owner, PropertyName,
					Resources.Slab_EdgeAngleProperty_DisplayName, 
					Resources.Slab_EdgeAngleProperty_Description, 
					Resources.PropertyCategory_Geometry)
			{}

			public override ExAttributesProperties ExtendedAtributes => ExAttributesProperties.ReadOnly;

			public override bool IsReadOnly => Owner.EdgeType != SlabEdgeType.Custom;

			public override Type PropertyType => typeof(double);

			public override MeasureCategory UnitCategory => MeasureCategory.Angle;

			public override Name UnitName => Pelvira.Units.Name.Degrees;

			public override object GetValue()
			{
				return Owner.EdgeAngle;
			}

			public override bool SetValue(object value)
			{
				if (!(value is double))
					return false;

				var newAngle = (double) value;
				if (Util.FGT(newAngle, MaxEdgeAngle) || Util.FLT(newAngle, MinEdgeAngle))
					return false;

				Owner.EdgeAngle = newAngle;

				return true;
			}
		}

		internal class EdgeTypeDynamicProperty : EnumDynamicProperty<McSlabBase, SlabEdgeType>
		{
			public const string PropertyName = "EdgeType";

			public EdgeTypeDynamicProperty(McSlabBase owner)
				: base(
					owner,
					PropertyName,
					Resources.Slab_EdgeTypeProperty_DisplayName,
					Resources.Slab_EdgeTypeProperty_Description,
					Resources.PropertyCategory_Geometry)
			{}

			public override ExAttributesProperties ExtendedAtributes => ExAttributesProperties.Inherit | ExAttributesProperties.ReadOnly;

			protected override SlabEdgeType GetValueBase()
			{
				return Owner.EdgeType;
			}

			protected override bool SetValueBase(SlabEdgeType value)
			{
				Owner.EdgeType = value;
				return true;
			}
		}

		/// <summary>
		/// Elevation editor. SetValue returns false when the slab cannot be modified, and otherwise
		/// casts the value to double.
		/// </summary>
		internal class ElevationDynamicProperty : TypedDynamicProperty<McSlabBase>
		{
			public const string PropertyName = "Elevation";

			public ElevationDynamicProperty(McSlabBase owner)
				: base(
					owner,
					PropertyName,
					Resources.ElevationProperty_DisplayName,
					Resources.Slab_ElevationProperty_Description, 
					string.Empty)
			{}

			public override ExAttributesProperties ExtendedAtributes => ExAttributesProperties.Inherit | ExAttributesProperties.ReadOnly;

			public override bool IsReadOnly => false;

			public override Type PropertyType => typeof(double);

			public override MeasureCategory UnitCategory => MeasureCategory.Length;

			public override object GetValue()
			{
				return Owner.Elevation;
			}

			public override bool SetValue(object value)
			{
				if (!Owner.TryModify())
					return false;

				Owner.Elevation = (double) value;

				return true;
			}
		}

		/// <summary>
		/// Read-only display of GrossArea, multiplied by the area factor from millimetres to
		/// metres.
		/// </summary>
		internal class GrossAreaDynamicProperty : TypedDynamicProperty<McSlabBase>
		{
			public const string PropertyName = "GrossArea";

			public GrossAreaDynamicProperty(McSlabBase owner)
				: base(
					owner,
					PropertyName,
					Resources.Slab_GrossAreaProperty_DisplayName,
					Resources.Slab_GrossAreaProperty_Description, 
					Resources.PropertyCategory_Geometry)
			{}

			public override bool IsReadOnly => true;

			public override Type PropertyType => typeof(double);

			public override MeasureCategory UnitCategory => MeasureCategory.Area;

			public override Name UnitName => Pelvira.Units.Name.Meters;

			public override object GetValue()
			{
				var factor = UnitUtils.GetUnitFactor(MeasureCategory.Area, Pelvira.Units.Name.Millimeters, Pelvira.Units.Name.Meters);
				return factor*Owner.GrossArea;
			}
		}

		/// <summary>
		/// Read-only display of GrossVolume, multiplied by the volume factor from millimetres to
		/// metres.
		/// </summary>
		internal class GrossVolumeDynamicProperty : TypedDynamicProperty<McSlabBase>
		{
			public const string PropertyName = "GrossVolume";

			public GrossVolumeDynamicProperty(McSlabBase owner)
				: base(
					owner,
					PropertyName,
					Resources.Slab_GrossVolumeProperty_DisplayName,
					Resources.Slab_GrossVolumeProperty_Description, 
					Resources.PropertyCategory_Geometry)
			{}

			public override bool IsReadOnly => true;

			public override Type PropertyType => typeof(double);

			public override MeasureCategory UnitCategory => MeasureCategory.Volume;

			public override Name UnitName => Pelvira.Units.Name.Meters;

			public override object GetValue()
			{
				var factor = UnitUtils.GetUnitFactor(MeasureCategory.Volume, Pelvira.Units.Name.Millimeters, Pelvira.Units.Name.Meters);
				return factor*Owner.GrossVolume;
			}
		}

		/// <summary>
		/// HatchIsVisible editor. SetValue returns false when TryModify fails, and otherwise casts
		/// the value to bool.
		/// </summary>
		internal class HatchIsVisibleDynamicProperty : TypedDynamicProperty<McSlabBase>
		{
			public const string PropertyName = "HatchIsVisible";

			public HatchIsVisibleDynamicProperty(McSlabBase owner)
				: base(
					owner,
					PropertyName,
					Resources.HatchIsVisibleProperty_DisplayName,
					Resources.HatchIsVisibleProperty_Description,
					string.Empty)
			{}

			public override ExAttributesProperties ExtendedAtributes => ExAttributesProperties.Inherit | ExAttributesProperties.ReadOnly;

			public override bool IsReadOnly => false;

			public override Type PropertyType => typeof(bool);

			public override object GetValue()
			{
				return Owner.HatchIsVisible;
			}

			public override bool SetValue(object value)
			{
				var dbEnt = Owner.TryModify();
				if (dbEnt == false)
					return false;

				Owner.HatchIsVisible = (bool) value;

				return true;
			}
		}

		/// <summary>
		/// Read-only display of NetArea in metres, using the same conversion as the gross area.
		/// </summary>
		internal class NetAreaDynamicProperty : TypedDynamicProperty<McSlabBase>
		{
			public const string PropertyName = "NetArea";

			public NetAreaDynamicProperty(McSlabBase owner)
				: base(
					owner,
					PropertyName,
					Resources.Slab_NetAreaProperty_DisplayName,
					Resources.Slab_NetAreaProperty_Description, 
					Resources.PropertyCategory_Geometry)
			{}

			public override bool IsReadOnly => true;

			public override Type PropertyType => typeof(double);

			public override MeasureCategory UnitCategory => MeasureCategory.Area;

			public override Name UnitName => Pelvira.Units.Name.Meters;

			public override object GetValue()
			{
				var factor = UnitUtils.GetUnitFactor(MeasureCategory.Area, Pelvira.Units.Name.Millimeters, Pelvira.Units.Name.Meters);
				return factor*Owner.NetArea;
			}
		}

		/// <summary>
		/// Read-only display of NetVolume in metres, using the same conversion as the gross volume.
		/// </summary>
		internal class NetVolumeDynamicProperty : TypedDynamicProperty<McSlabBase>
		{
			public const string PropertyName = "NetVolume";

			public NetVolumeDynamicProperty(McSlabBase owner)
				: base(
					owner,
					PropertyName,
					Resources.Slab_NetVolumeProperty_DisplayName,
					Resources.Slab_NetVolumeProperty_Description, 
					Resources.PropertyCategory_Geometry)
			{}

			public override bool IsReadOnly => true;

			public override Type PropertyType => typeof(double);

			public override MeasureCategory UnitCategory => MeasureCategory.Volume;

			public override Name UnitName => Pelvira.Units.Name.Meters;

			public override object GetValue()
			{
				var factor = UnitUtils.GetUnitFactor(MeasureCategory.Volume, Pelvira.Units.Name.Millimeters, Pelvira.Units.Name.Meters);
				return factor*Owner.NetVolume;
			}
		}

		internal class OffsetFromAxisDynamicProperty : TypedDynamicProperty<McSlabBase>
		{
			public const string PropertyName = "OffsetFromAxis";

			public OffsetFromAxisDynamicProperty(McSlabBase owner)
				: base(
					owner,
					PropertyName,
					Resources.OffsetFromAxisProperty_DisplayName,
					Resources.OffsetFromAxisProperty_Description,
					Resources.PropertyCategory_Geometry)
			{}

			/// <summary>
			/// Read-only unless AxisAlignment is Custom; in the other modes, the OffsetFromAxis
			/// setter ignores writes as well.
			/// </summary>
			public override bool IsReadOnly => Owner.AxisAlignment != SlabAxisAlignment.Custom;

			public override Type PropertyType => typeof(double);

			public override MeasureCategory UnitCategory => MeasureCategory.Length;

			public override object GetValue()
			{
				return Owner.OffsetFromAxis;
			}
			public override bool SetValue(object value)
			{
				var dbEnt = Owner.TryModify();
				if (!dbEnt)
					return false;

				Owner.OffsetFromAxis = (double) value;

				return true;
			}
		}

		/// <summary>
		/// Read-only display of the outer-loop length, converted from millimetres to metres.
		/// </summary>
		internal class PerimeterDynamicProperty : TypedDynamicProperty<McSlabBase>
		{
			public const string PropertyName = "Perimeter";

			public PerimeterDynamicProperty(McSlabBase owner)
				: base(
					owner,
					PropertyName,
					Resources.Slab_PerimeterProperty_DisplayName,
					Resources.Slab_PerimeterProperty_DisplayName, 
					Resources.PropertyCategory_Geometry)
			{}

			public override bool IsReadOnly => true;

			public override Type PropertyType => typeof(double);

			public override MeasureCategory UnitCategory => MeasureCategory.Length;

			public override Name UnitName => Pelvira.Units.Name.Meters;

			public override object GetValue()
			{
				var factor = UnitUtils.GetUnitFactor(MeasureCategory.Length, Pelvira.Units.Name.Millimeters, Pelvira.Units.Name.Meters);
				return factor*Owner.Perimeter;
			}
		}

		internal class PivotAxisIsVisibleDynamicProperty : TypedDynamicProperty<McSlabBase>
		{
			public const string PropertyName = "PivotAxisIsVisible";

			public PivotAxisIsVisibleDynamicProperty(McSlabBase owner)
				: base(
					owner,
					PropertyName,
					Resources.Slab_PivotAxisIsVisibleProperty_DisplayName,
					Resources.Slab_PivotAxisIsVisibleProperty_Description,
					string.Empty)
			{}

			public override ExAttributesProperties ExtendedAtributes => ExAttributesProperties.ReadOnly;

			public override Type PropertyType => typeof(bool);

			public override MeasureCategory UnitCategory => MeasureCategory.Undefined;

			public override object GetValue()
			{
				return Owner.PivotAxisIsVisible;
			}

			/// <summary>
			/// Non-bool values are rejected.
			/// </summary>
			public override bool SetValue(object value)
			{
				if (!(value is bool))
					return false;

				Owner.PivotAxisIsVisible = (bool) value;

				return true;
			}
		}

		internal class SlopeAngleDynamicProperty : TypedDynamicProperty<McSlabBase>
		{
			public const string PropertyName = "SlopeAngle";

			public SlopeAngleDynamicProperty(McSlabBase owner)
				: base(
					owner,
					PropertyName,
					Resources.Slab_SlopeAngleProperty_DisplayName,
					Resources.Slab_SlopeAngleProperty_Description, 
					Resources.PropertyCategory_Geometry)
			{}

			public override ExAttributesProperties ExtendedAtributes => ExAttributesProperties.ReadOnly;

			public override Type PropertyType => typeof(double);

			public override MeasureCategory UnitCategory => MeasureCategory.Angle;

			public override Name UnitName => Pelvira.Units.Name.Degrees;

			public override object GetValue()
			{
				return Owner.SlopeAngle;
			}

			/// <summary>
			/// Values outside 0..90 are rejected here, whereas the SlopeAngle setter clamps them.
			/// </summary>
			public override bool SetValue(object value)
			{
				if (!(value is double))
					return false;

				var newAngle = (double) value;
				if (Util.FGT(newAngle, MaxSlopeAngle) || Util.FLT(newAngle, MinSlopeAngle))
					return false;

				Owner.SlopeAngle = newAngle;

				return true;
			}
		}

		internal class ThicknessDynamicProperty : TypedDynamicProperty<McSlabBase>
		{
			public const string PropertyName = "Thickness";

			public ThicknessDynamicProperty(McSlabBase owner)
				: base(
					owner,
					PropertyName,
					Resources.ThicknessProperty_DisplayName,
					null,
					Resources.PropertyCategory_Geometry)
			{}

			public override ExAttributesProperties ExtendedAtributes => ExAttributesProperties.Inherit | ExAttributesProperties.ReadOnly;

			/// <summary>
			/// Read-only while material layers exist, because Thickness is then the sum of their
			/// widths.
			/// </summary>
			public override bool IsReadOnly => Owner.Materials.Any();

			public override Type PropertyType => typeof(double);

			public override MeasureCategory UnitCategory => MeasureCategory.Length;

			public override object GetValue()
			{
				return Owner.Thickness;
			}

			public override bool SetValue(object value)
			{
				var dbEnt = Owner.TryModify();
				if (!dbEnt)
					return false;

				Owner.Thickness = (double) value;

				return true;
			}
		}

		#endregion

		/// <summary>
		/// Grip for one vertex or segment of a single loop. Its move delegate is wrapped so the
		/// base MoveGrip callback receives the grip cast back to ContourGrip.
		/// </summary>
		private class ContourGrip : McSmartGrip<McSlabBase>
		{
			public enum GripType
			{
				PointGrip,
				SegmentGrip
			}

			public delegate void MoveDelegate(McSlabBase obj, ContourGrip grip, Vector3d offset);

			public int HoledAreaIndex { get; private set; }

			public int HoleIndex { get; private set; }

			public int ItemIndex { get; private set; }

			public GripType ItemType { get; private set; }

			public bool IsOuterContourGrip { get; private set; }

			public ContourGrip(Point3d position, int holedAreaIndex, int holeIndex, GripType itemType, int itemIndex, MoveDelegate moveDelegate)
				: base(position)
			{
				HoledAreaIndex = holedAreaIndex;
				HoleIndex = holeIndex;
				ItemType = itemType;
				ItemIndex = itemIndex;
				// A holeIndex of -1 marks the outer loop.
				IsOuterContourGrip = holeIndex == -1;
				MoveGrip = (obj, grip, offset) => moveDelegate(obj, grip as ContourGrip, offset);
			}

			/// <summary>
			/// Shortcut for the outer loop: passes holeIndex -1.
			/// </summary>
			public ContourGrip(Point3d position, int holedAreaIndex, GripType itemType, int itemIndex, MoveDelegate moveDelegate)
				: this(position, holedAreaIndex, -1, itemType, itemIndex, moveDelegate)
			{
				IsOuterContourGrip = true;
			}
		}

		/// <summary>
		/// Grips for the pivot axis: the start and end grips move points, and the direction grip
		/// runs a command. Instances are created only through the factory methods.
		/// </summary>
		private sealed class SlabPlaneGrip : McSmartGrip<McSlabBase>
		{
			public enum GripTarget
			{
				AxisStart,
				AxisEnd,
				Direction
			}

			public delegate void CommandDelegate(McSlabBase obj, SlabPlaneGrip grip);

			public delegate void MoveDelegate(McSlabBase obj, SlabPlaneGrip grip, Vector3d offset);

			public GripTarget Target { get; private set; }

			private SlabPlaneGrip(Point3d position, GripTarget target)
				: base(position)
			{
				Target = target;
			}

			public static SlabPlaneGrip CreateAxisStartGrip(Point3d position, MoveDelegate moveDelegate)
			{
				var grip = new SlabPlaneGrip(position, GripTarget.AxisStart)
				{
					Color = Color.LightBlue,
					MoveGrip = (obj, grip2, offset) => moveDelegate(obj, grip2 as SlabPlaneGrip, offset)
				};

				return grip;
			}

			public static SlabPlaneGrip CreateAxisEndGrip(Point3d position, MoveDelegate moveDelegate)
			{
				var grip = new SlabPlaneGrip(position, GripTarget.AxisEnd)
				{
					Color = Color.LightBlue,
					MoveGrip = (obj, grip2, offset) => moveDelegate(obj, grip2 as SlabPlaneGrip, offset)
				};

				return grip;
			}

			public static SlabPlaneGrip CreateDirectionGrip(Point3d position, Vector3d direction, CommandDelegate commandDelegate)
			{
				var grip = new SlabPlaneGrip(position, GripTarget.Direction)
				{
					Type = GripType.Simple,
					Appearance = GripAppearance.Circle,
					Direction = direction,
					Color = Color.LightBlue,
					OnCommand = (obj, cmdId, grip2) => commandDelegate(obj, grip2 as SlabPlaneGrip)
				};

				return grip;
			}
		}

		private enum ChangedSlabProperty
		{
			Thickness
		}

		#region Nested Types

		/// <summary>
		/// Bits of _geometricValuesValidationFlags, one per cached value. Areas, Volumes and All
		/// are unions used for clearing several values at once.
		/// </summary>
		[Flags]
		public enum GeometricValues
		{
			Perimeter	= 0x01,
			GrossArea	= 0x02,
			GrossVolume	= 0x04,
			NetArea		= 0x08,
			NetVolume	= 0x10,

			Areas = GrossArea | NetArea,
			Volumes = GrossVolume | NetVolume,

			All = Perimeter | Areas | Volumes
		}

		/// <summary>
		/// Bits read by Redraw; All combines Slab and SlabCrossSections.
		/// </summary>
		[Flags]
		public enum RedrawOptions
		{
			None		= 0x00,
			Slab		= 0x01,
			SlabCrossSections = 0x02,
			All			= 0x03
		}

		#endregion
	}
}
