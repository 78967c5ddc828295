/*
 * Draws a cross-section of a linked slab as a strip between a start point and an end point. The
 * strip is shifted along a perpendicular "top" direction by the slab's offset from axis. It is
 * either one full-thickness rectangle or one stacked rectangle per material layer, each hatched.
 * The link is a stored object id plus a reactor registered on the slab, so erasing the slab erases
 * the section. On Save the section copies the slab's color, weight, layer and line type.
 * Materials, reversal and most edit properties are forwarded to the slab. The section keeps only
 * its geometry and representation, and places itself with a two-point input jig.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using McEntity = Pelvira.DatabaseServices.McEntity;
using Pelvira;
using Pelvira.Architecture.DynamicProperties;
using Pelvira.Architecture.Properties;
using Pelvira.Architecture.Tools;
using Pelvira.ComponentModel;
using Pelvira.Constants;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.DataServices;
using Multicad.DynamicProperties;
using Pelvira.Geometry;
using Pelvira.Runtime;
using Multicad.Serialization;
using Pelvira.Units;

namespace Pelvira.Architecture
{
    /// <summary> Сечение BIM-объекта плиты </summary>
    [CustomEntity(clsid = "C6E46465-E0A9-40ac-8937-DD6E25EA81D0",
        UIName = "SlabCrossSection",
        classCaption = "Multicad.Architecture.Properties.Resources.resources/SlabCrossSectionClassName")]
    internal class McSlabBaseCrossSection : McOverlappedBase, IAreaObject, IMcDynamicProperties, IMaterialLayersObject
    {
        private const int MajorVersion = 1;
        private const int MinorVersion = 0;

        /// <summary>
        /// Id of the linked slab, or McObjectId.Null when detached. Slab resolves it on every
        /// access and returns null when the id does not resolve to an McSlabBase.
        /// </summary>
        McObjectId _slabId;
        Point3d _startPoint;
        Point3d _endPoint;
        /// <summary>
        /// Rebuilt on every GetProperties call from the current slab. Detaching the slab also
        /// resets it to an empty list.
        /// </summary>
        private List<McDynamicProperty> _dynamicProperties;

        SlabCrossSectionRepresentation _representation;

        public McSlabBaseCrossSection()
            : base(Constants.ObjectOverlays.OverlayModeEnum.Divide)
        { onCreate(CreateObjectFlags.Undefined); }
        public McSlabBaseCrossSection(CreateObjectFlags flags)
            : base(Constants.ObjectOverlays.OverlayModeEnum.Divide)
        { onCreate(flags); }

        void onCreate(CreateObjectFlags flags)
        {
            // The style scales and the empty layer are applied only when the UndefinedPlace bit is
            // clear. Otherwise the base-class settings stay untouched.
            if ((flags & CreateObjectFlags.UndefinedPlace) == 0)
            {
                DbEntity.Scale = McObjectManager.CurrentStyle.Scale;
                DbEntity.DScale = McObjectManager.CurrentStyle.MeasureScale;
                // презентация размещается на слое плиты
                DbEntity.Layer = string.Empty;
            }
        }

        /// <summary> BIM-объект плиты </summary>
        public McSlabBase Slab
        {
            get
            {
                return _slabId.GetObjectOfType<McSlabBase>();
            }
            // Null detaches: if a slab is linked, its reactor to this object is removed and the id
            // and property list are cleared; with no slab nothing is modified. A different slab
            // moves the reactor from the previous slab to the new one before the id is stored. The
            // same slab is a no-op.
            set
            {
                if (value == null)
                {
                    McSlabBase currSlab = Slab;
                    if (currSlab != null)
                    {
                        if (!TryModify())
                            return;
                        currSlab.DbEntity.RemoveReactor(ID);
                        _slabId = McObjectId.Null;
                        _dynamicProperties = new List<McDynamicProperty>();
                    }
                    return;
                }

                if (_slabId == value.ID)
                    return;

                if (!TryModify())
                    return;

                McSlabBase prevSlab = Slab;
                if (prevSlab != null)
                {
                    prevSlab.DbEntity.RemoveReactor(ID);
                }

                value.DbEntity.AddReactor(ID);
                value.DbEntity.Update();

                _slabId = value.ID;
            }
        }

        /// <summary> Начальная точка </summary>
        public Point3d StartPoint
        {
            get { return _startPoint; }
            set
            {
                if (_startPoint != value)
                {
                    if (!TryModify())
                        return;
                    _startPoint = value;
                }
            }
        }

        /// <summary> Конечная точка </summary>
        public Point3d EndPoint
        {
            get { return _endPoint; }
            set
            {
                if (_endPoint != value)
                {
                    if (!TryModify())
                        return;
                    _endPoint = value;
                }
            }
        }

        /// <summary> Направление "вверх" </summary>
        public Vector3d TopDirection
        {
            // A unit vector perpendicular to the start-to-end direction; which perpendicular it is
            // depends on GetPerpendicularVector. With coincident points the length direction falls
            // back to the X axis, so the result is still defined.
            get
            {
                Vector3d lenDir = GetLengthDir();
                Vector3d topDir = lenDir.GetPerpendicularVector().GetNormal();
                return topDir;
            }
        }

        /// <summary> Длина </summary>
        public double Length
        {
            // Only the end point moves; the start point and direction stay fixed. Example: start
            // (0,0,0), end (3,4,0) gives length 5, and setting 10 puts the end at (6,8,0).
            // Negative values, and values equal to the current length within FEQ tolerance, are
            // ignored.
            get { return _startPoint.DistanceTo(_endPoint); }
            set
            {
                if (value >= 0 && !Util.FEQ(value, Length))
                {
                    if (!TryModify())
                        return;
                    Vector3d lenDir = GetLengthDir();
                    _endPoint = _startPoint + lenDir * value;
                }
            }
        }


        /// <summary> Отображение </summary>
        public SlabCrossSectionRepresentation Representation
        {
            get { return _representation; }
            set
            {
                if (_representation != value)
                {
                    if (!TryModify())
                        return;
                    _representation = value;
                }
            }
        }

        /// <summary> Набор слоев материала </summary>
        public MaterialLayerCollectionBase Materials
        {
            // Reads and writes the slab's own collection. Without a slab the getter returns null
            // and the setter does nothing.
            get
            {
                McSlabBase slab = Slab;
                if (slab == null)
                    return null;
                return slab.Materials;
            }
            set
            {
                McSlabBase slab = Slab;
                if (slab != null)
                    slab.Materials = value;
            }
        }

        public bool ComponentsAreReversed
        {
            // Returns false when no slab is linked; the setter likewise does nothing without a
            // slab.
            get
            {
                McSlabBase slab = Slab;
                if (slab == null)
                    return false;
                return slab.ComponentsAreReversed;
            }
            set
            {
                McSlabBase slab = Slab;
                if (slab != null)
                    slab.ComponentsAreReversed = value;
            }
        }

        public override void OnDraw(GeometryBuilder dc)
        {
            // The geometry is cleared first, so nothing from an earlier draw remains when the slab
            // can no longer be resolved.
            dc.Clear();

            McSlabBase slab = Slab;
            if (slab == null)
                return;

            // A zero-thickness slab, within FEQ tolerance, draws only the start-to-end line.
            if (Util.FEQ(slab.Thickness, 0))
            {
                dc.Color = Colors.ByObject;
                dc.LineType = LineTypes.ByObject;
                dc.LineWidth = LineWeights.ByObject;
                dc.DrawPolyline(_startPoint, _endPoint);
                return;
            }

            var layerBottomLeftCorner = GetCrossSectionBottomLeftCorner(slab);
            // With no material layers, or in the WithoutMaterialLayers representation, one
            // rectangle of the slab's full thickness is drawn.
            if (!slab.Materials.Any() || Representation == SlabCrossSectionRepresentation.WithoutMaterialLayers)
            {
                dc.Color = Colors.ByObject;
                dc.LineType = LineTypes.ByObject;
                dc.LineWidth = LineWeights.ByObject;
                dc.DrawPolyline(GetLayerRect(layerBottomLeftCorner, slab.Thickness));
                return;
            }

            Point3d currLayerBottomLeftCorner = layerBottomLeftCorner;
            // Numbers each drawn piece in turn: every layer rectangle and every visible hatch
            // takes the next id. Two layers with visible hatches use 0 to 3; without hatches they
            // use 0 and 1.
            int subEntId = 0;
            foreach (MaterialLayer layer in slab.Materials)
            {
                dc.Color = Colors.ByObject;
                dc.LineType = LineTypes.ByObject;
                dc.LineWidth = LineWeights.ByObject;
                var layerPolyline = GetLayerRect(currLayerBottomLeftCorner, layer.Width);
                dc.DrawPolyline(layerPolyline, subEntId++);

                // A layer's own hatch wins, with the slab's hatch as the fallback.
                EntityGeometry hatchGeomEntity = layer.Hatch ?? slab.HatchGeomEntity;
                if (hatchGeomEntity.Visible)
                {
                    // The clone lets the contour and scaling change without touching the stored
                    // hatch. Spacing and pattern scale are multiplied by the entity scale, so a
                    // spacing of 2 at scale 100 becomes 200.
                    Pelvira.Geometry.Hatch hatchTemplate = (Pelvira.Geometry.Hatch)hatchGeomEntity.HatchGeom.Clone();
                    hatchTemplate.Contours = new List<Polyline3d>() { layerPolyline };
                    hatchTemplate.Spacing *= DbEntity.Scale;
                    hatchTemplate.PatternScale *= DbEntity.Scale;

                    dc.Color = hatchGeomEntity.Color;
                    dc.LineWidth = hatchGeomEntity.Weight;
                    dc.LineType = hatchGeomEntity.LineType;
                    dc.DrawGeometry(new EntityGeometry(hatchTemplate), subEntId++);
                }
                // Layers stack in collection order along TopDirection. With widths 100 and 50, the
                // rectangles span 0–100 and 100–150 above the bottom corner. Their sum is not
                // checked against Thickness.
                currLayerBottomLeftCorner += TopDirection * layer.Width;
            }
        }

        /// <summary>
        /// Only the two end points are transformed; when TryModify refuses, neither moves.
        /// </summary>
        public override void OnTransform(Matrix3d tfm)
        {
            if (!TryModify())
                return;
            _startPoint = _startPoint.TransformBy(tfm);
            _endPoint = _endPoint.TransformBy(tfm);
        }

        public override hresult OnEvent(McEntity.Events ev, object param)
        {
            switch (ev)
            {
                // On Save the section takes the slab's color, line weight, layer and line type
                // name. Other events are ignored, and S_OK is always returned.
                case McEntity.Events.Save:
                    McSlabBase slab = Slab;
                    if (slab != null)
                    {
                        DbEntity.Color = slab.DbEntity.Color;
                        DbEntity.LineWeight = slab.DbEntity.LineWeight;
                        DbEntity.Layer = slab.DbEntity.Layer;
                        DbEntity.LineTypeName = slab.DbEntity.LineTypeName;
                    }
                    break;
            }

            return hresult.S_OK;
        }

        /// <summary>
        /// Editing is delegated to the slab's parameterless OnEdit. E_FAIL is returned when no slab
        /// is linked or modification is refused.
        /// </summary>
        public override hresult OnEdit(Point3d pnt, McEntity.EditFlags lInsertType)
        {
            McSlabBase slab = Slab;
            if (slab == null)
                return hresult.E_FAIL;
            if (!TryModify())
                return hresult.E_FAIL;
            return slab.OnEdit();
        }

        public override hresult OnMcDeserialization(McSerializationInfo info)
        {
            int majorVer, minorVer;
            if (!info.GetVersion(out majorVer, out minorVer))
                return hresult.E_FAIL;

            McObjectId slabId = new McObjectId();
            // Only major version 1 is readable; any other major version returns E_NOT_IMPLEMENTED.
            if (majorVer == 1)
            {
                if (!info.GetValue("SlabId", ref slabId))
                    return hresult.E_FAIL;
                // The stored id is kept only if it still resolves to an McSlabBase. Otherwise
                // _slabId keeps its earlier value.
                var slab = slabId.GetObjectOfType<McSlabBase>();
                if (slab != null)
                {
                    _slabId = slab.ID;
                }

                if (!info.GetValue("StartPoint", ref _startPoint))
                    return hresult.E_FAIL;
                if (!info.GetValue("EndPoint", ref _endPoint))
                    return hresult.E_FAIL;
                object representationObj;
                if (!info.GetValue("RepresentationType", out representationObj))
                    return hresult.E_FAIL;
                // An unboxing cast, so the stored value must be a boxed
                // SlabCrossSectionRepresentation.
                _representation = (SlabCrossSectionRepresentation)representationObj;
            }
            else
                return hresult.E_NOT_IMPLEMENTED;

            return hresult.S_OK;
        }

        public override hresult OnMcSerialization(McSerializationInfo info)
        {
            // The key names and their order must match OnMcDeserialization: version, SlabId,
            // StartPoint, EndPoint, RepresentationType.
            info.AddVersion(MajorVersion, MinorVersion);
            info.Add("SlabId", _slabId);
            info.Add("StartPoint", _startPoint);
            info.Add("EndPoint", _endPoint);
            info.Add("RepresentationType", _representation);
            return hresult.S_OK;
        }

        public override void OnPersistentReactor(McDbObject ent, bool erased)
        {
            // Only notifications from the linked slab are handled. An erase notification erases
            // this section, provided modification is allowed.
            if (ent.ID == _slabId)
            {
                if (!TryModify())
                    return;
                if (erased)
                    DbEntity.Erase();
            }
        }

        public override bool GetGripPoints(GripPointsInfo info)
        {
            // Two grips sit on the end points. Dragging one adds the offset to that point through
            // its setter, so the other end stays fixed.
            info.AppendGrip(new McSmartGrip<McSlabBaseCrossSection>(_startPoint,
                delegate(McSlabBaseCrossSection obj, McBaseGrip grip, Vector3d offset)
                {
                    obj.TryModify(); 
                    obj.StartPoint += offset;
                }));
            info.AppendGrip(new McSmartGrip<McSlabBaseCrossSection>(_endPoint,
                delegate(McSlabBaseCrossSection obj, McBaseGrip grip, Vector3d offset)
                {
                    obj.TryModify(); 
                    obj.EndPoint += offset;
                }));
            return true;
        }

        public override hresult PlaceObject()
        {
            return PlaceObject(McEntity.PlaceFlags.Undefined);
        }

        public override hresult PlaceObject(McEntity.PlaceFlags lInsertType)
        {
            // Only PlaceFlags.Undefined is supported; every other flag returns E_FAIL.
            switch (lInsertType)
            {
                case McEntity.PlaceFlags.Undefined:
                    InputJig jig = new InputJig();
                    jig.SetInputOptions(InputJig.InputReturnMode.ReturnWorld);
                    jig.ForceInputNumbers = true;
                    InputJig.PropertyInpector.SetSource(this);
                    var jigResult = jig.GetPoint("Select first point:");
                    if (jigResult.Result != InputResult.ResultCode.rSuccess)
                        return hresult.E_FAIL;
                    StartPoint = jigResult.Point;
                    // The section joins the document only after the first point succeeds, so
                    // cancelling that first pick leaves nothing behind. Cancelling the second pick
                    // erases the added entity.
                    DbEntity.AddToCurrentDocument();
                    // The section is excluded from the jig's input so it does not interfere with
                    // its own placement. Each mouse move then resets the end point, redraws, and
                    // refreshes the property inspector.
                    jig.ExcludeObject(ID);
                    jig.MouseMove = delegate(object s, InputEventArgs a)
                    {
                        TryModify();
                        EndPoint = a.Point;
                        DbEntity.Update();
                        InputJig.PropertyInpector.UpdateProperties();
                    };
                    jigResult = jig.GetPoint("Select second point:");
                    if (jigResult.Result != InputResult.ResultCode.rSuccess)
                    {
                        DbEntity.Erase();
                        return hresult.E_FAIL;
                    }
                    EndPoint = jigResult.Point;
                    InputJig.PropertyInpector.SetSource(null);
                    return hresult.S_OK;
                default:
                    return hresult.E_FAIL;
            }
        }

        /// <summary>
        /// Gives one closed rectangle of the slab's full thickness, whatever the layers or
        /// representation. Without a slab the list is empty.
        /// </summary>
        public List<Polyline3d> GetArea()
        {
            List<Polyline3d> area = new List<Polyline3d>();
            McSlabBase slab = Slab;
            if (slab != null)
            {
                var layerBottomLeftCorner = GetCrossSectionBottomLeftCorner(slab);
                area.Add(GetLayerRect(layerBottomLeftCorner, slab.Thickness));
            }
            return area;
        }

        public List<McObjectId> GetInsideObjects()
        {
            // плита не поддерживает вложенные в неё объекты
            return null;
        }

        /// <summary>
        /// Always returns false and ignores the contour.
        /// </summary>
        public bool Cut(Polyline3d contour)
        {
            return false;
        }

        /// <summary>
        /// Reports the list as exclusive. It is rebuilt from the current slab on every call, so it
        /// follows slab changes and relinking.
        /// </summary>
        public ICollection<McDynamicProperty> GetProperties(out bool exclusive)
        {
            exclusive = true;

            InitSlabDynamicProperties(Slab);

            return _dynamicProperties;
        }

        /// <summary>
        /// Returns the first property with a matching name, or null when none matches.
        /// </summary>
        public McDynamicProperty GetProperty(string name)
        {
            bool exclusive;
            return GetProperties(out exclusive).FirstOrDefault(p => p.Name == name);
        }

        /// <summary>
        /// Redraws only when modification is allowed; otherwise nothing happens.
        /// </summary>
        internal void Redraw()
        {
            if (!TryModify())
                return;
            DbEntity.Update();
        }

        /// <summary>
        /// Keeps the slab's own property objects of the listed types, so editing one through the
        /// section edits the slab. Only McSlab supplies the type property. The section's length and
        /// representation properties are always appended last, and without a slab they are the only
        /// two entries.
        /// </summary>
        void InitSlabDynamicProperties(McSlabBase slab)
        {
            _dynamicProperties = new List<McDynamicProperty>();

            if (slab != null)
            {
                bool exclusive;
                var slabProperties = slab.GetProperties(out exclusive);
                foreach (var property in slabProperties)
                {
                    if (property is NoteDynamicProperty ||
                        property is RefNoDynamicProperty ||
                        property is DesignationDynamicProperty ||
                        property is PartNumberDynamicProperty ||

                        property is McSlabBase.ThicknessDynamicProperty ||
                        property is McSlabBase.AxisAlignmentDynamicProperty ||
                        property is McSlabBase.ElevationDynamicProperty ||
                        property is McSlabBase.OffsetFromAxisDynamicProperty ||

                        property is McSlab.TypeDynamicProperty
                        )
                    {
                        _dynamicProperties.Add(property);
                    }
                }
            }
            _dynamicProperties.Add(new LengthDynamicProperty(this));

            _dynamicProperties.Add(new RepresentationDynamicProperty(this));
        }

        #region Утилиты

        private Vector3d GetLengthDir()
        {
            Vector3d lenDir;
            // Normalizing requires distinct points; coincident points fall back to the X axis
            // instead.
            if (!_startPoint.IsEqualTo(_endPoint))
            {
                lenDir = _startPoint.GetVectorTo(_endPoint).GetNormal();
            }
            else
            {
                lenDir = new Vector3d(1, 0, 0);
            }
            return lenDir;
        }

        /// <summary>
        /// Builds a closed rectangle with corners in the order bottom-left, top-left, top-right,
        /// bottom-right; its length is always the full start-to-end distance. Example: bottom-left
        /// (0,0,0), length direction X, length 10, thickness 2 and top direction T give (0,0,0),
        /// 2T, 2T+(10,0,0), (10,0,0).
        /// </summary>
        private Polyline3d GetLayerRect(Point3d bottomLeftCorner, double thickness)
        {
            Vector3d lenDir = GetLengthDir();
            Point3d leftTopCorner = bottomLeftCorner + TopDirection * thickness;
            Point3d rightTopCorner = leftTopCorner + lenDir * Length;
            Point3d rightBottomCorner = bottomLeftCorner + lenDir * Length;

            Polyline3d layerPolyline = new Polyline3d(new Point3d[] { bottomLeftCorner, leftTopCorner, rightTopCorner, rightBottomCorner });
            layerPolyline.SetClosed(true);
            return layerPolyline;
        }

        private Point3d GetCrossSectionBottomLeftCorner(McSlabBase slab)
        {
            // A negative OffsetFromAxis moves the bottom corner opposite to TopDirection. An
            // offset of -100 starts the strip 100 units on the other side of the start point.
            return _startPoint + TopDirection * slab.OffsetFromAxis;
        }

        #endregion

        #region Динамические свойства

        /// <summary>
        /// Exposes the section length as a linear double.
        /// </summary>
        internal class LengthDynamicProperty : TypedDynamicProperty<McSlabBaseCrossSection>
        {
            public const string PropertyName = "Length";

            public LengthDynamicProperty(McSlabBaseCrossSection owner)
                : base(owner, PropertyName, Resources.SlabCrossSection_LengthProperty_DisplayName, Resources.SlabCrossSection_LengthProperty_Description, Resources.PropertyCategory_Geometry)
            {}

            public override Pelvira.ExAttributesProperties ExtendedAtributes
            {
                get { return Pelvira.ExAttributesProperties.ReadOnlyInProperties; }
            }

            public override bool IsReadOnly
            {
                get { return false; }
            }

            public override Type PropertyType
            {
                get { return typeof(double); }
            }

            public override MeasureCategory UnitCategory
            {
                get { return MeasureCategory.Linear; }
            }


            public override object GetValue()
            {
                return Owner.Length;
            }

            public override bool SetValue(object value)
            {
                // Returns true once modification is allowed, even if Length then ignores a
                // negative or unchanged value. A boxed value that is not a double throws on the
                // cast.
                if (!Owner.TryModify())
                    return false;

                Owner.Length = (double)value;
                return true;
            }
        }

        /// <summary> Свойство отображения </summary>
        internal class RepresentationDynamicProperty : EnumDynamicProperty<McSlabBaseCrossSection, SlabCrossSectionRepresentation>
        {
            public const string PropertyName = "Representation";

            public RepresentationDynamicProperty(McSlabBaseCrossSection owner)
                : base(owner, PropertyName, Resources.RepresentationProperty_DisplayName)
            { }

            protected override SlabCrossSectionRepresentation GetValueBase()
            {
                return Owner.Representation;
            }

            protected override void SetValueBase(SlabCrossSectionRepresentation value)
            {
                Owner.Representation = value;
            }
        } 

        #endregion
    }
}
