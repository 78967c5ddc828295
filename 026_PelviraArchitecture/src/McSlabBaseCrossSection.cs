/*
 * A 2D cross-section of a slab, drawn along the segment from StartPoint to EndPoint. The section
 * stores only the slab's id, the two points and a representation mode. Thickness, offset, material
 * layers and hatches are read from the referenced McSlabBase each time the section is drawn or its
 * properties are listed. The section registers itself as a persistent reactor on the slab, so
 * erasing the slab erases the section. A Duplicated event copies the slab's layer, colour, weight
 * and line type onto the section. The property list is a filtered subset of the slab's dynamic
 * properties plus the section's own Length and Representation, rebuilt on every request. Placement
 * takes two points from an interactive jig.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira.Architecture.DynamicProperties;
using Pelvira.Architecture.Properties;
using Pelvira.Architecture.Tools;
using Pelvira.Constants;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.DataServices;
using Pelvira.Geometry;
using Pelvira.Runtime;
using Pelvira.Units;

using Hatch = Pelvira.Geometry.Hatch;

namespace Pelvira.Architecture
{
	/// <summary>
	/// McSlabBaseCrossSection
	/// </summary>
	[CustomEntity("C6E46465-E0A9-40ac-8937-DD6E25EA81D0", "SlabCrossSection", "Multicad.Architecture.Properties.Resources.resources/SlabCrossSectionClassName")]
	internal class McSlabBaseCrossSection : McOverlappedBase, IAreaObject, IMcDynamicProperties, IMaterialLayersObject
	{
		/// <summary>
		/// Exposes Length as an editable length-unit property; setting it goes through the Length
		/// setter, which moves EndPoint and keeps StartPoint fixed.
		/// </summary>
		internal class LengthDynamicProperty : TypedDynamicProperty<McSlabBaseCrossSection, double>
		{
			public const string PropertyName = "Length";

			public LengthDynamicProperty(McSlabBaseCrossSection owner)
				: base(owner, PropertyName, Resources.SlabCrossSection_LengthProperty_DisplayName, Resources.SlabCrossSection_LengthProperty_Description, Resources.PropertyCategory_Geometry)
			{
			}

			public override ExAttributesProperties ExtendedAtributes
			{
				get
				{
					return ExAttributesProperties.Length;
				}
			}

			public override bool IsReadOnly
			{
				get
				{
					return false;
				}
			}

			public override MeasureCategory UnitCategory
			{
				get
				{
					return MeasureCategory.Length;
				}
			}

			protected override double GetValueBase()
			{
				return Owner.Length;
			}

			protected override bool SetValueBase(double value)
			{
				Owner.Length = value;
				return true;
			}
		}

		/// <summary>
		/// Exposes the Representation enum, which OnDraw checks to choose between drawing material
		/// layers and drawing a single outline.
		/// </summary>
		internal class RepresentationDynamicProperty : EnumDynamicProperty<McSlabBaseCrossSection, SlabCrossSectionRepresentation>
		{
			public const string PropertyName = "Representation";

			public RepresentationDynamicProperty(McSlabBaseCrossSection owner)
				: base(owner, PropertyName, Resources.RepresentationProperty_DisplayName)
			{
			}

			protected override SlabCrossSectionRepresentation GetValueBase()
			{
				return Owner.Representation;
			}

			protected override bool SetValueBase(SlabCrossSectionRepresentation value)
			{
				Owner.Representation = value;
				return true;
			}
		}

		private const int MajorVersion = 1;
		private const int MinorVersion = 0;

		/// <summary>
		/// Only the slab's id is kept; Slab resolves it on each access, so a slab that can no
		/// longer be resolved makes most members fall back to doing nothing.
		/// </summary>
		McObjectId _slabId;
		Point3d _startPoint;
		Point3d _endPoint;
		/// <summary>
		/// Rebuilt by GetProperties on every call; set to an empty list when the slab is detached.
		/// </summary>
		List<McDynamicProperty> _dynamicProperties;
		SlabCrossSectionRepresentation _representation;

		/// <summary>
		/// Default contructor
		/// </summary>
		public McSlabBaseCrossSection()
			: base(Pelvira.Constants.ObjectOverlays.OverlayModeEnum.Overlayed2D)
		{
			onCreate(CreateObjectFlags.None);
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="flags"></param>
		public McSlabBaseCrossSection(CreateObjectFlags flags)
			: base(Pelvira.Constants.ObjectOverlays.OverlayModeEnum.Overlayed2D)
		{
			onCreate(flags);
		}

		private void onCreate(CreateObjectFlags flags)
		{
			// Style scale and an empty layer are applied only to newly created objects; objects
			// read from the database keep their stored values.
			if (((int)flags & (int)CreateObjectFlags.ReadingFromDataBase) == 0)
			{
				DbEntity.Scale = McObjectManager.CurrentStyle.Scale;
				DbEntity.DScale = McObjectManager.CurrentStyle.MeasureScale;
				DbEntity.Layer = String.Empty;
			}
		}

		/// <summary>
		/// Slab
		/// </summary>
		public McSlabBase Slab
		{
			get
			{
				return _slabId.GetObjectOfType<McSlabBase>();
			}
			set
			{
				// Detaching acts only while a slab still resolves: it unsubscribes from that
				// slab's reactor list, clears the id and empties the cached properties.
				if (value == null)
				{
					if (Slab != null)
					{
						if (!TryModify())
						{
							return;
						}
						Slab.DbEntity.RemoveReactor(this.ID);
						_slabId = McObjectId.Null;
						_dynamicProperties = new List<McDynamicProperty>();
					}
				}
				else if (_slabId != value.ID)
				{
					if (!TryModify())
					{
						return;
					}
					var prvSlab = Slab;
					if (prvSlab != null)
					{
						prvSlab.DbEntity.RemoveReactor(this.ID);
					}
					value.DbEntity.AddReactor(this.ID, true);
					_slabId = value.ID;
				}
			}
		}

		/// <summary>
		/// StartPoint
		/// </summary>
		public Point3d StartPoint
		{
			get
			{
				return _startPoint;
			}
			set
			{
				if (_startPoint != value)
				{
					if (!TryModify())
					{
						return;
					}
					_startPoint = value;
				}
			}
		}

		/// <summary>
		/// EndPoint
		/// </summary>
		public Point3d EndPoint
		{
			get
			{
				return _endPoint;
			}
			set
			{
				if (_endPoint != value)
				{
					if (!TryModify())
					{
						return;
					}
					_endPoint = value;
				}
			}
		}

		/// <summary>
		/// TopDirection
		/// </summary>
		public Vector3d TopDirection
		{
			get
			{
				// Perpendicular to the start-to-end direction, normalized; layers and offsets are
				// laid out along this vector.
				var lenDir = GetLengthDir();
				return lenDir.GetPerpendicularVector().GetNormal();
			}
		}

		/// <summary>
		/// Lenght
		/// </summary>
		public double Length
		{
			get
			{
				// Length is not stored; it is always the current distance between the two points.
				return _startPoint.DistanceTo(_endPoint);
			}
			set
			{
				// Negative values and values equal to the current length within FEQ tolerance are
				// ignored. Example: start (0,0,0), end (2,0,0), set 5 gives end (5,0,0); with
				// coincident points the direction defaults to +X, so setting 3 gives start plus
				// (3,0,0).
				if (value >= 0 && !Util.FEQ(value, Length))
				{
					if (!TryModify())
					{
						return;
					}
					var lenDir = GetLengthDir();
					_endPoint = _startPoint + lenDir * value;
				}
			}
		}

		/// <summary>
		/// RepresentationType
		/// </summary>
		public SlabCrossSectionRepresentation Representation
		{
			get
			{
				return _representation;
			}
			set
			{
				if (_representation != value)
				{
					if (!TryModify())
					{
						return;
					}
					_representation = value;
				}
			}
		}

		/// <summary>
		/// Materials
		/// </summary>
		public MaterialLayerCollectionBase Materials
		{
			// Materials and ComponentsAreReversed pass through to the slab; with no slab they
			// return null or false, and their setters do nothing.
			get
			{
				var slab = Slab;
				if (slab == null) return null;
				return slab.Materials;
			}
			set
			{
				var slab = Slab;
				if (slab != null)
				{
					slab.Materials = value;
				}
			}
		}

		/// <summary>
		/// ComponentsAreReversed
		/// </summary>
		public bool ComponentsAreReversed
		{
			get
			{
				var slab = Slab;
				if (slab == null)
				{
					return false;
				}
				return slab.ComponentsAreReversed;
			}
			set
			{
				var slab = Slab;
				if (slab != null)
				{
					slab.ComponentsAreReversed = value;
				}
			}
		}

		/// <summary>
		/// OnDraw
		/// </summary>
		/// <param name="dc"></param>
		public override void OnDraw(GeometryBuilder dc)
		{
			// The builder is cleared first, so an unresolved slab leaves nothing drawn.
			dc.Clear();

			var slab = Slab;
			if (slab == null) return;

			// A slab with zero thickness, within FEQ tolerance, is drawn as a bare line between
			// the two points.
			if (Util.FEQ(slab.Thickness, 0))
			{
				dc.Color = Colors.ByObject;
				dc.LineType = LineTypes.ByObject;
				dc.LineWidth = LineWeights.ByObject;
				dc.DrawLine(_startPoint, _endPoint);
				return;
			}

			var botLeftCorner = GetCrossSectionBottomLeftCorner(slab);
			// A single full-thickness outline is drawn when the slab has no material layers or the
			// representation asks for none.
			bool showMaterialLayers = slab.Materials.Any() && Representation != SlabCrossSectionRepresentation.WithoutMaterialLayers;
			if (!showMaterialLayers)
			{
				dc.Color = Colors.ByObject;
				dc.LineType = LineTypes.ByObject;
				dc.LineWidth = LineWeights.ByObject;
				dc.DrawPolyline(GetLayerRect(botLeftCorner, slab.Thickness));
				return;
			}

			// Layers stack from the bottom corner along TopDirection, each shifted by the widths
			// before it. Example: widths 100 then 50 give rectangles spanning 0–100 and 100–150
			// from the bottom corner.
			var layerBotLeftCorner = botLeftCorner;
			int nLayer = 0;
			foreach (var mtl in slab.Materials)
			{
				dc.Color = Colors.ByObject;
				dc.LineType = LineTypes.ByObject;
				dc.LineWidth = LineWeights.ByObject;
				var rect = GetLayerRect(layerBotLeftCorner, mtl.Width);
				// nLayer rises once per outline and once per visible hatch, so each drawn item
				// gets its own consecutive index.
				dc.DrawPolyline(rect, nLayer ++);

				var geom = mtl.Hatch;
				if (geom == null)
				{
					// A layer with no hatch of its own uses the slab's hatch.
					geom = slab.HatchGeomEntity;
				}
				
				if (geom.Visible)
				{
					// The object returned by Clone gets this layer's rectangle as its only
					// contour, and its spacing and pattern scale are multiplied by the entity's
					// Scale.
					var hatchGeom = (Hatch)geom.HatchGeom.Clone();
					hatchGeom.Contours = new List<Polyline3d>() { rect };
					hatchGeom.Spacing *= DbEntity.Scale;
					hatchGeom.PatternScale *= DbEntity.Scale;

					dc.Color = geom.Color;
					dc.LineWidth = geom.Weight;
					dc.LineType = geom.LineType;

					dc.DrawGeometry(new EntityGeometry(hatchGeom), nLayer ++);
				}

				layerBotLeftCorner = layerBotLeftCorner + (TopDirection * mtl.Width);
			}
		}

		/// <summary>
		/// OnTransform
		/// </summary>
		/// <param name="tfm"></param>
		public override void OnTransform(Matrix3d tfm)
		{
			// Both points are transformed only after TryModify succeeds; otherwise the transform
			// is ignored.
			if (!TryModify())
			{
				return;
			}

			_startPoint = _startPoint.TransformBy(tfm);
			_endPoint = _endPoint.TransformBy(tfm);
		}

		/// <summary>
		/// OnEvent
		/// </summary>
		/// <param name="ev"></param>
		/// <param name="param"></param>
		/// <returns></returns>
		public override hresult OnEvent(DatabaseServices.McEntity.Events ev, object param)
		{
			switch (ev)
			{
				// при переносе в другие данные параметры слоя, цвета и т.д. перепишутся значениями из слоя, в который вставили.
				// нужно выровнять их.
				case DatabaseServices.McEntity.Events.Duplicated:
					{
						// With no resolved slab, the section keeps whatever layer and colour
						// values the duplicate received.
						var slab = Slab;
						if (slab != null)
						{
							DbEntity.Color = slab.DbEntity.Color;
							DbEntity.LineWeight = slab.DbEntity.LineWeight;
							DbEntity.Layer = slab.DbEntity.Layer;
							DbEntity.LineTypeName = slab.DbEntity.LineTypeName;
						}
					}
					break;
			}

			return hresult.s_Ok;
		}

		/// <summary>
		/// OnEdit
		/// </summary>
		/// <param name="pnt"></param>
		/// <param name="lInsertType"></param>
		/// <returns></returns>
		public override hresult OnEdit(Point3d pnt, DatabaseServices.McEntity.EditFlags lInsertType)
		{
			// Editing a section opens the slab's own edit; it returns e_Fail without a slab or
			// when the section cannot be modified.
			var slab = Slab;
			if (slab == null)
			{
				return hresult.e_Fail;
			}
			if (!TryModify())
			{
				return hresult.e_Fail;
			}
			return slab.OnEdit();
		}

		/// <summary>
		/// OnMcDeserialization
		/// </summary>
		/// <param name="info"></param>
		/// <returns></returns>
		public override hresult OnMcDeserialization(McSerializationInfo info)
		{
			int majorVersion, minorVersion;
			if(!info.GetVersion(out majorVersion, out minorVersion))
			{
				return hresult.e_Fail;
			}
			// Only major version 1 is read; any other major, lower or higher, returns
			// e_NotImplemented.
			if (majorVersion == 1)
			{
				McObjectId slabId;
				if (!info.GetValue("SlabId", out slabId))
				{
					return hresult.e_Fail;
				}
				// The stored id is kept only if it still resolves to a McSlabBase; otherwise
				// _slabId keeps its initial value.
				var slab = slabId.GetObjectOfType<McSlabBase>();
				if (slab != null)
				{
					_slabId = slab.ID;
				}

				// Keys and order match OnMcSerialization; any missing value ends loading with
				// e_Fail, leaving earlier fields already set.
				if (!info.GetValue("StartPoint", out _startPoint))
				{
					return hresult.e_Fail;
				}
				if (!info.GetValue("EndPoint", out _endPoint))
				{
					return hresult.e_Fail;
				}

				object repr;
				if (!info.GetValue("RepresentationType", out repr))
				{
					return hresult.e_Fail;
				}
				// The stored value comes back as object and is cast to the representation enum.
				_representation = (SlabCrossSectionRepresentation)repr;
			}
			else
			{
				return hresult.e_NotImplemented;
			}

			return hresult.s_Ok;
		}

		/// <summary>
		/// OnMcSerialization
		/// </summary>
		/// <param name="info"></param>
		/// <returns></returns>
		public override hresult OnMcSerialization(McSerializationInfo info)
		{
			info.AddVersion(MajorVersion, MinorVersion);
			info.Add("SlabId", _slabId);
			info.Add("StartPoint", _startPoint);
			info.Add("EndPoint", _endPoint);
			info.Add("RepresentationType", _representation);

			return hresult.s_Ok;
		}

		/// <summary>
		/// OnPersistentReactor
		/// </summary>
		/// <param name="ent"></param>
		/// <param name="isErased"></param>
		public override void OnPersistentReactor(McDbObject ent, bool isErased)
		{
			// Only notifications from the referenced slab matter here; of those, only an erase
			// acts, by erasing this section.
			if (ent.ID == _slabId)
			{
				if (!TryModify())
				{
					return;
				}

				if (isErased)
				{
					DbEntity.Erase();
				}
			}
		}

		/// <summary>
		/// GetGripPoints
		/// </summary>
		/// <param name="info"></param>
		/// <returns></returns>
		public override bool GetGripPoints(GripPointsInfo info)
		{
			// Each end gets a grip, and dragging it moves that point by the offset through its
			// property setter.
			info.AppendGrip(new McSmartGrip<McSlabBaseCrossSection>(_startPoint,
				(slabCrossSection, grip, offset) =>
				{
					slabCrossSection.TryModify();
					slabCrossSection.StartPoint += offset;
				}));
			info.AppendGrip(new McSmartGrip<McSlabBaseCrossSection>(_endPoint,
				(slabCrossSection, grip, offset) =>
				{
					slabCrossSection.TryModify();
					slabCrossSection.EndPoint += offset;
				}));

			return true;
		}

		/// <summary>
		/// PlaceObject
		/// </summary>
		/// <returns></returns>
		public override hresult PlaceObject()
		{
			return PlaceObject(DatabaseServices.McEntity.PlaceFlags.Normal);
		}

		/// <summary>
		/// PlaceObject
		/// </summary>
		/// <param name="lInsertType"></param>
		/// <returns></returns>
		public override hresult PlaceObject(DatabaseServices.McEntity.PlaceFlags lInsertType)
		{
			// Only Normal placement is handled; any other flag returns e_Fail.
			switch (lInsertType)
			{
			case DatabaseServices.McEntity.PlaceFlags.Normal:
				{
					// First point, then adding to the document, then a live preview through
					// MouseMove, then the second point. Cancelling the second point erases the
					// section that was already added.
					var inputJig = new InputJig();
					inputJig.SetInputOptions(InputJig.InputReturnMode.Other);
					inputJig.ForceInputNumbers = true;

					InputJig.PropertyInpector.SetSource(this);

					var result = inputJig.GetPoint("Select first point:");
					if (result.Result != InputResult.ResultCode.Normal)
					{
						return hresult.e_Fail;
					}

					StartPoint = result.Point;

					// The section is added before the second point is picked so the preview can be
					// drawn. ExcludeObject stops the jig picking up this same object.
					DbEntity.AddToCurrentDocument();
					inputJig.ExcludeObject(ID);

					inputJig.MouseMove = (sender, e) =>
						{
							TryModify();

							EndPoint = e.Point;

							DbEntity.Update();

							InputJig.PropertyInpector.UpdateProperties();
						};

					result = inputJig.GetPoint("Select second point:");
					if (result.Result != InputResult.ResultCode.Normal)
					{
						DbEntity.Erase();
						return hresult.e_Fail;
					}

					EndPoint = result.Point;

					InputJig.PropertyInpector.SetSource(null);

					return hresult.s_Ok;
				}
			}

			return hresult.e_Fail;
		}

		/// <summary>
		/// GetArea
		/// </summary>
		/// <returns></returns>
		public List<Polyline3d> GetArea()
		{
			// Returns one full-thickness rectangle, ignoring material layers, or an empty list
			// when no slab resolves; a zero thickness gives a rectangle of zero height.
			var area = new List<Polyline3d>();

			var slab = Slab;
			if (slab != null)
			{
				var botLeftCorner = GetCrossSectionBottomLeftCorner(slab);
				area.Add(GetLayerRect(botLeftCorner, slab.Thickness));
			}

			return area;
		}

		/// <summary>
		/// GetInsideObjects
		/// </summary>
		/// <returns></returns>
		public List<McObjectId> GetInsideObjects()
		{
			return null;
		}

		/// <summary>
		/// Cut
		/// </summary>
		/// <param name="contour"></param>
		/// <param name="bInside"></param>
		/// <returns></returns>
		public bool Cut(Polyline3d contour, bool bInside)
		{
			return false;
		}

		/// <summary>
		/// GetProperties
		/// </summary>
		/// <param name="isExclusive"></param>
		/// <returns></returns>
		public ICollection<McDynamicProperty> GetProperties(out bool isExclusive)
		{
			// The list is rebuilt from the current slab on every call, so it always reflects the
			// slab currently referenced.
			isExclusive = true;

			InitSlabDynamicProperties(Slab);

			return _dynamicProperties;
		}

		/// <summary>
		/// GetProperty
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		public McDynamicProperty GetProperty(string name)
		{
			bool isExclusive;
			// Matches by exact name and returns null when nothing matches; each lookup rebuilds
			// the whole list.
			return GetProperties(out isExclusive).FirstOrDefault(prop => prop.Name == name);
		}

		/// <summary>
		/// Refreshes the drawing only when the section can be modified.
		/// </summary>
		internal void Redraw()
		{
			if (!TryModify())
			{
				return;
			}

			DbEntity.Update();
		}

		private void InitSlabDynamicProperties(McSlabBase slab)
		{
			_dynamicProperties = new List<McDynamicProperty>();

			if (slab != null)
			{
				bool isExclusive;
				var props = slab.GetProperties(out isExclusive);
				foreach (var prop in props)
				{
					// Only these property types from the slab are shown on the section. The McSlab
					// type property appears only when the referenced slab is a McSlab.
					if (prop is NoteDynamicProperty
						 || prop is RefNoDynamicProperty
						 || prop is DesignationDynamicProperty
						 || prop is PartNumberDynamicProperty
						 || prop is McSlabBase.ThicknessDynamicProperty
						 || prop is McSlabBase.AxisAlignmentDynamicProperty
						 || prop is McSlabBase.ElevationDynamicProperty
						 || prop is McSlabBase.OffsetFromAxisDynamicProperty
						 || prop is McSlab.TypeDynamicProperty)
					{
						_dynamicProperties.Add(prop);
					}
				}
			}

			// The section's own two properties are always appended last, even when no slab
			// resolves.
			_dynamicProperties.Add(new LengthDynamicProperty(this));
			_dynamicProperties.Add(new RepresentationDynamicProperty(this));
		}

		private Vector3d GetLengthDir()
		{
			// Coincident points would give a zero vector, so the direction falls back to +X.
			if (!_startPoint.IsEqualTo(_endPoint))
			{
				return _startPoint.GetVectorTo(_endPoint).GetNormal();
			}
			return new Vector3d(1, 0, 0);
		}

		/// <summary>
		/// Corners run bottom-left, top-left, top-right, bottom-right and the polyline is closed.
		/// Example: start (0,0,0), end (4,0,0), thickness 2 and a TopDirection of (0,1,0) give
		/// (0,0), (0,2), (4,2), (4,0).
		/// </summary>
		private Polyline3d GetLayerRect(Point3d bottomLeftCorner, double thickness)
		{
			var lenDir = GetLengthDir();
			var topLeftCorner = bottomLeftCorner + (TopDirection * thickness);
			var topRightCorner = topLeftCorner + (lenDir * Length);
			var botRightCorner = bottomLeftCorner + (lenDir * Length);

			var rect = new Polyline3d(new Point3d[] { bottomLeftCorner, topLeftCorner, topRightCorner, botRightCorner });
			rect.SetClosed(true);

			return rect;
		}

		private Point3d GetCrossSectionBottomLeftCorner(McSlabBase slab)
		{
			// The slab's offset from its axis shifts the section along TopDirection; a negative
			// offset shifts it the other way.
			return _startPoint + (TopDirection * slab.OffsetFromAxis);
		}
	}
}
