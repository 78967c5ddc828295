/*
 * Defines a drawing entity for a connector: a small symbol placed in the drawing by a local frame
 * (ucsOrigin, ucsX, ucsY) and an insertion point in its own template space. OnDraw builds the
 * symbol in template space, either from cached EntityGeometry or, when the cache is empty, from a
 * filled placeholder circle that it then caches, plus an optional direction arrow. GetECS maps
 * template space into the drawing, and grips, osnaps and OnTransform all work on the same frame.
 * Through m_geomParam the connector can be linked to another object; OnPersistentReactor moves and
 * turns it when that object changes. State is saved through the keyed serialization methods and
 * wrapped by getDataString/setDataString; setters call TryModify before writing and OR change bits
 * into m_ObjectNetState.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Constants;
using Pelvira.Geometry;
using Pelvira.Runtime;
using Pelvira.CustomObjectBase;
using Pelvira.AplicationServices;
using Pelvira.DataServices;
using Pelvira.Objects;

namespace CalvoNia
{
    /// <summary>
    /// The class derives from McDynPropObject2, so HasDirection, ConnectType, TemplateTrace and
    /// AttachToTrace are dynamic properties looked up by name through GetProperty, not fields of
    /// this class.
    /// </summary>
    [CustomEntity(625, "27B6929F-070C-4A90-AE48-4698239D81E9", "McConnector2", "CalvoNia.Properties.Resources.resources/IDS_CONNECTOR")]
    public class McConnectorObj2 : McDynPropObject2, IWizSymbol, IPointEntity
    {
        /// <summary>
        /// Written by OnMcSerialization; OnMcDeserialization rejects a stored major above this and
        /// reads data only for major 2. The minor number is written but never checked.
        /// </summary>
        private const int _MajorVer = 2;
        private const int _MinorVer = 1;
        /// <summary>
        /// Bit OR'ed into m_ObjectNetState when the frame, the cached graphics or HasDirection
        /// change.
        /// </summary>
        private const uint NetStatePropChanged = 32u;
        /// <summary>
        /// Bit OR'ed into m_ObjectNetState only by the TraceTemplateUId setter.
        /// </summary>
        private const uint NetStateDataChanged = 64u;
        public static Guid TypeID 
        { 
            get 
            { 
                return McCustomBase.GetTypeID(typeof(McConnectorObj2)); 
            } 
        }

        public bool HasDirection
        {
            // When the dynamic property is absent the getter reports true and the setter does
            // nothing.
            get
            {
                McDynPropertyImpl2 prop = GetProperty("HasDirection") as McDynPropertyImpl2;
                if (null == prop)
                    return true;
                return (bool)prop.Value;
            }
            set
            {
                McDynPropertyImpl2 prop = GetProperty("HasDirection") as McDynPropertyImpl2;
                if (null == prop)
                    return;
                // Equal values, or a failed TryModify, leave the property and the cache untouched.
                if (value == (bool)prop.Value)
                    return;
                if (!TryModify())
                    return;
                prop.Value = value;
                // A first cached item with marker 0 is how OnDraw's placeholder starts
                // (PointNotPrinted with 0). Clearing the cache makes the next OnDraw rebuild it.
                if (m_arrGraphics.Count > 0 && m_arrGraphics[0].GSMarker == 0)
                    m_arrGraphics.Clear();
                m_ObjectNetState |= NetStatePropChanged;
            }
        }

        [System.ComponentModel.Browsable(false)]
        public Vector3d Direction
        {
            // Zero vector when the connector has no direction; otherwise ucsX exactly as stored.
            get
            {
                if (!HasDirection)
                    return Point3d.Origin.GetAsVector();
                return m_ucsX;
            }
        }

        protected Point3d m_ucsOrigin = new Point3d();
        [System.ComponentModel.Browsable(false)]
        public Point3d ucsOrigin
        {
            get { return m_ucsOrigin; }
            set
            {
                // Changes within Main.tol are ignored, so small noise neither calls TryModify nor
                // flags the net state.
                if (m_ucsOrigin.IsEqualTo(value, Main.tol))
                    return;
                if (!TryModify())
                    return;
                m_ucsOrigin = value;
                m_ObjectNetState |= NetStatePropChanged;
            }
        }

        /// <summary>
        /// ucsX and ucsY span the symbol plane; ucsX × ucsY is the normal used by GetECS, the
        /// rotation grip and setPoints.
        /// </summary>
        protected Vector3d m_ucsX = new Vector3d();
        [System.ComponentModel.Browsable(false)]
        public Vector3d ucsX
        {
            get { return m_ucsX; }
            set
            {
                if (m_ucsX.IsEqualTo(value, Main.tol))
                    return;
                if (!TryModify())
                    return;
                m_ucsX = value;
                m_ObjectNetState |= NetStatePropChanged;
            }
        }

        protected Vector3d m_ucsY = new Vector3d();
        [System.ComponentModel.Browsable(false)]
        public Vector3d ucsY
        {
            get { return m_ucsY; }
            set
            {
                if (m_ucsY.IsEqualTo(value, Main.tol))
                    return;
                if (!TryModify())
                    return;
                m_ucsY = value;
                m_ObjectNetState |= NetStatePropChanged;
            }
        }

        /// <summary>
        /// Template-space point that GetECS maps onto ucsOrigin. Unlike the frame setters, this one
        /// sets no net state bit.
        /// </summary>
        protected Point3d m_ptInsert = new Point3d();
        [System.ComponentModel.Browsable(false)]
        public Point3d InsertPoint
        {
            get { return m_ptInsert; }
            set
            {
                if (m_ptInsert.IsEqualTo(value, Main.tol))
                    return;
                if (!TryModify())
                    return;
                m_ptInsert = value;
            }
        }

        /// <summary>
        /// Template-space geometry drawn by OnDraw. An empty list makes OnDraw build and store the
        /// placeholder, so after any draw it holds at least one item.
        /// </summary>
        private List<EntityGeometry> m_arrGraphics = new List<EntityGeometry>();
        [System.ComponentModel.Browsable(false)]
        public List<EntityGeometry> TemplateGraphics
        {
            get { return m_arrGraphics; }
            set
            {
                if (!TryModify()) return;
                m_arrGraphics = value;
                m_ObjectNetState |= NetStatePropChanged;
            }
        }

        /// <summary>
        /// Association to another object: its ID names the object watched by OnPersistentReactor,
        /// and its Data is also read there as a Main.GeomDirectionModes value.
        /// </summary>
        protected McGeomParam m_geomParam = new McGeomParam();
        [System.ComponentModel.Browsable(false)]
        public McGeomParam Param
        {
            get { return m_geomParam; }
            set
            {
                if (!TryModify())
                    return;
                m_geomParam = value;
            }
        }

        /// <summary>
        /// Angle used in FromEquipment mode to turn the equipment's ucsX about the equipment
        /// normal.
        /// </summary>
        protected double m_AssocFreeXAngle = 0;
        [System.ComponentModel.Browsable(false)]
        public double AssocFreeXAngle
        {
            get { return m_AssocFreeXAngle; }
            set
            {
                if (!TryModify())
                    return;
                m_AssocFreeXAngle = value;
            }
        }

        /// <summary>
        /// Extra tilt used in FromEquipment mode; it is applied only when its value is not about
        /// zero.
        /// </summary>
        protected double m_AssocFreeNormalAngle = 0;
        [System.ComponentModel.Browsable(false)]
        public double AssocFreeNormalAngle
        {
            get { return m_AssocFreeNormalAngle; }
            set
            {
                if (!TryModify())
                    return;
                m_AssocFreeNormalAngle = value;
            }
        }

        /// <summary>
        /// Set together with TraceTemplateUId from the TemplateTrace dynamic property in
        /// OnSetNewPropertyValue.
        /// </summary>
        protected string m_sTraceTemplateName = string.Empty;
        [System.ComponentModel.Browsable(false)]
        public string TraceTemplateName
        {
            get
            {
                return m_sTraceTemplateName;
            }
            set
            {
                if (value == m_sTraceTemplateName)
                    return;
                if (!TryModify())
                    return;
                m_sTraceTemplateName = value;
            }
        }

        protected long m_uidTraceTemplate = 0;
        [System.ComponentModel.Browsable(false)]
        public long TraceTemplateUId
        {
            get
            {
                return m_uidTraceTemplate;
            }
            set
            {
                if (m_uidTraceTemplate == value)
                    return;
                if (!TryModify())
                    return;
                m_uidTraceTemplate = value;
                m_ObjectNetState |= NetStateDataChanged;
            }
        }

        /// <summary>
        /// The point given out as IPointEntity is the frame origin, not the template insert point.
        /// </summary>
        public Point3d GetEntityPoint()
        {
            return m_ucsOrigin;
        }

    	public McConnectorObj2()
    		: base(Pelvira.Constants.ObjectOverlays.OverlayModeEnum.kNone)
    	{
    		// Flags 0 leaves bit 0 clear, so onCreate copies the scale settings from the current
    		// style.
    		this.onCreate(0);
    	}
    	
    	public McConnectorObj2(Pelvira.DatabaseServices.CreateObjectFlags flags)
    		: base(Pelvira.Constants.ObjectOverlays.OverlayModeEnum.kNone)
    
    	{
    		this.onCreate(flags);
    	}
    	
        /// <summary>
        /// Resets every stored field to defaults: origin at the world origin, world X/Y axes, no
        /// association, no trace template. Only when bit 0 of flags is clear are scale and measure
        /// scale taken from McObjectManager.CurrentStyle and the layer set to empty; otherwise
        /// DbEntity keeps its values.
        /// </summary>
        private void onCreate(Pelvira.DatabaseServices.CreateObjectFlags flags)
        {
            InitNetCommonProperties();
            ZOrder = 5001.0;
            m_ucsOrigin = Point3d.Origin;
            m_ucsX = Vector3d.XAxis;
            m_ucsY = Vector3d.YAxis;
            m_ptInsert = Point3d.Origin;
            m_geomParam = new McGeomParam();
            m_AssocFreeXAngle = 0;
            m_AssocFreeNormalAngle = 0;
            m_uidTraceTemplate = 0;
            m_sTraceTemplateName = String.Empty;
            if ((( (int)flags & 1 ) == 0))
            {
                base.DbEntity.Scale = McObjectManager.CurrentStyle.Scale;
                base.DbEntity.DScale = McObjectManager.CurrentStyle.MeasureScale;
                base.DbEntity.Layer = string.Empty;
            }
        }

        /// <summary>
        /// Writes the base object under "DynPropObject", then the version and fields under fixed
        /// keys. OnMcDeserialization reads the same keys, so renaming a key breaks stored data. The
        /// cache is written as "GCount" followed by "geom0" … "geom{GCount-1}".
        /// </summary>
        public override hresult OnMcSerialization(Pelvira.McSerializationInfo info)          
        {
            info.Add("DynPropObject", this, typeof(McConnectorObj2).BaseType);
            info.Add("Major", _MajorVer);
            info.Add("Minor", _MinorVer);
            info.Add("ucsO", m_ucsOrigin);
            info.Add("ucsX", m_ucsX);
            info.Add("ucsY", m_ucsY);
            info.Add("Insert", m_ptInsert);
            info.Add("param", m_geomParam);
            info.Add("AssocXAngle", m_AssocFreeXAngle);
            info.Add("AssocNAngle", m_AssocFreeNormalAngle);
            info.Add("uidTT", m_uidTraceTemplate);
            info.Add("sTTName", m_sTraceTemplateName);

            info.Add("GCount", m_arrGraphics.Count);
            for (int i = 0; i < m_arrGraphics.Count; i++)
                info.Add("geom" + i.ToString(), m_arrGraphics[i]);

            return hresult.s_Ok;
        }

        /// <summary>
        /// Restores what OnMcSerialization writes. Any missing key returns e_InvalidArg at once.
        /// Fields read before that point stay overwritten.
        /// </summary>
        public override hresult OnMcDeserialization(Pelvira.McSerializationInfo info)        
        {
            bool bRes = info.GetObject("DynPropObject", this, typeof(McConnectorObj2).BaseType);
            int iMajor = -1;
            int iMinor = -1;
            if (false == info.GetValue("Major", out iMajor)) return hresult.e_InvalidArg;
            if (false == info.GetValue("Minor", out iMinor)) return hresult.e_InvalidArg;
            // Data from a newer major returns REFERENCED_DATA_IS_TOO_NEW. Older majors fall
            // through to e_InvalidArg at the end.
            if (iMajor > _MajorVer) return REFERENCED_DATA_IS_TOO_NEW;

            if (iMajor == 2)
            {
                if (false == info.GetValue("ucsO", out m_ucsOrigin)) return hresult.e_InvalidArg;
                if (false == info.GetValue("ucsX", out m_ucsX)) return hresult.e_InvalidArg;
                if (false == info.GetValue("ucsY", out m_ucsY)) return hresult.e_InvalidArg;
                if (false == info.GetValue("Insert", out m_ptInsert)) return hresult.e_InvalidArg;
                if (false == info.GetObject("param", m_geomParam)) return hresult.e_InvalidArg;

                if (false == info.GetValue("AssocXAngle", out m_AssocFreeXAngle)) return hresult.e_InvalidArg;
                if (false == info.GetValue("AssocNAngle", out m_AssocFreeNormalAngle)) return hresult.e_InvalidArg;
                if (false == info.GetValue("uidTT", out m_uidTraceTemplate)) return hresult.e_InvalidArg;
                if (false == info.GetValue("sTTName", out m_sTraceTemplateName)) return hresult.e_InvalidArg;

                // Cleared first so that loading into an existing object replaces its cache instead
                // of appending to it.
                m_arrGraphics.Clear();
                int iGCount = 0;
                if (false == info.GetValue("GCount", out iGCount)) return hresult.e_InvalidArg;
                for (int i = 0; i < iGCount; i++)
                {
                    EntityGeometry geom = new EntityGeometry();
                    if (false == info.GetObject("geom" + i.ToString(), geom)) return hresult.e_InvalidArg;
                    m_arrGraphics.Add(geom);
                }

                return hresult.s_Ok;
                
            }
            return hresult.e_InvalidArg;
        }

        /// <summary>
        /// Template-space sizes (placeholder radius 0.5, arrow line length 10, arrow size 2).
        /// GetECS scales all of them by DbEntity.Scale in the drawing.
        /// </summary>
        public double GetRadius()
        {
            return 0.5;
        }

        public double GetLength()
        {
            return 10.0;
        }

        public double GetArrowSize()
        {
            return 2.0;
        }

        /// <summary>
        /// Base handling runs first, then the property name selects the extra work. Names other
        /// than the three below get only the base handling.
        /// </summary>
        public override void OnSetNewPropertyValue(McDynPropertyImpl2 propSeted)
        {
            base.OnSetNewPropertyValue(propSeted);

            if (propSeted.Name == "HasDirection")
            {
                if (m_arrGraphics.Count > 0 && 0 == m_arrGraphics[0].GSMarker) // фигура шаблонная
                {
                    m_arrGraphics.Clear();
                }
            }
            else if (propSeted.Name == "TemplateTrace")
            {
                DbTypeTemplates traceTemplates = null;
                // Templates stored under key 821 keep three lists (ListTemplateNames,
                // ListTemplateUIDs, ListConnectTypes) that share one index. An unknown name, or a
                // missing entry in the map, changes nothing.
                if (Main.mapDbTemplates.TryGetValue(821, out traceTemplates))
                {
                    int iTT = traceTemplates.ListTemplateNames.IndexOf((string)propSeted.Value);
                    if (iTT > -1)   // если в списке имеется трасса с таким именем 
                    {
                        this.TraceTemplateName = traceTemplates.ListTemplateNames[iTT];
                        this.TraceTemplateUId = traceTemplates.ListTemplateUIDs[iTT];
                        // A template with uid 0 leaves the name empty, so name and uid stay
                        // consistent.
                        if (0L == this.TraceTemplateUId)
                            this.TraceTemplateName = string.Empty;

                        McDynPropertyImpl2 prop = this.GetProperty("ConnectType") as McDynPropertyImpl2;
                        if (null != prop)
                        {
                            string controlType = traceTemplates.ListConnectTypes[iTT];
                            prop.Value = controlType;
                            // ConnectType is locked only when the template gives a non-empty type
                            // and a real uid. For example, type "" with uid 7 stays editable, and
                            // so does type "X" with uid 0.
                            prop.SetReadOnly((string.Empty != controlType) && (0L != this.TraceTemplateUId));
                        }
                    }
                }
            }
            else if (propSeted.Name == "AttachToTrace")
            {
                // A string value is turned into the property's own type through its TypeConverter
                // with the invariant culture. Values that are not strings, or properties without a
                // string-capable converter, are left as set.
                McDynPropertyImpl2 prop = GetProperty(propSeted.Name) as McDynPropertyImpl2;
                if (null != prop && null != prop.Converter && propSeted.Value is string && prop.Converter.CanConvertFrom(typeof(string)))
                {
                    prop.Value = prop.Converter.ConvertFrom(null, System.Globalization.CultureInfo.InvariantCulture, propSeted.Value);
                }
            }
        }

        /// <summary>
        /// The class filter list holds only this default value.
        /// </summary>
        public override int GetDefaultClassFilter()
        {
            return 820;
        }

        public override List<int> GetClassFilterList()
        {
            return new List<int> { GetDefaultClassFilter() };
        }

        /// <summary>
        /// Events are accepted and ignored.
        /// </summary>
        public override hresult OnEvent(McEntity.Events ev, object param)
        {
            return hresult.s_Ok;
        }

        /// <summary>
        /// Draws in template space; GetECS later places the result. Labels count up from 1, so the
        /// placeholder hatch gets 1, its outline 2 and the arrow the next free value.
        /// </summary>
        public override void OnDraw(GeometryBuilder Builder)
        {
            int iLabel = 1;
            Builder.Clear();
            this.Contours.Clear();

            Builder.Is3d = true;
            Builder.Color = Colors.ByObject;
            Builder.LineType = LineTypes.ByObject;
            Builder.LineWidth = LineWeights.ByObject;

            double dbRadius = GetRadius();
            double dbLenght = GetLength();
            double arrowSize = GetArrowSize();

            // Placeholder: a closed circle of radius 0.5 built from two half arcs, from (-0.5,0)
            // through (0,-0.5) to (0.5,0) and back through (0,0.5). It is hatched and outlined.
            if (0 == m_arrGraphics.Count)    // отрисовка заглушки
            {
                Builder.PointNotPrinted(Point3d.Origin, 0);
                Polyline3d ply = new Polyline3d();

                ply = new Polyline3d();
                ply.AddGeometry(new CircArc3d(Point3d.Origin - dbRadius * Vector3d.XAxis,
                                              Point3d.Origin - dbRadius * Vector3d.YAxis,
                                              Point3d.Origin + dbRadius * Vector3d.XAxis));
                ply.AddGeometry(new CircArc3d(Point3d.Origin + dbRadius * Vector3d.XAxis,
                                              Point3d.Origin + dbRadius * Vector3d.YAxis,
                                              Point3d.Origin - dbRadius * Vector3d.XAxis));
                ply.SetClosed(true);
                Builder.Hatch(ply, 0, 0, false, iLabel++);
                Builder.DrawPolyline(ply, iLabel++);

                // Only what the Builder holds at this point (point, hatch, outline) is cached. The
                // arrow is drawn later on every call, so toggling HasDirection does not need the
                // placeholder rebuilt.
                m_arrGraphics.AddRange(Builder.GetContainer());
                m_ptInsert = Point3d.Origin;
            }
            else
            {
                // Cached items are replayed with their own colour, line type, weight and marker,
                // overriding the ByObject defaults set above.
                for (int i = 0; i < m_arrGraphics.Count; i++)
                {
                    EntityGeometry geom = m_arrGraphics[i];
                    Builder.Color = geom.Color;
                    Builder.LineType = geom.LineType;
                    Builder.LineWidth = geom.Weight;
                    Builder.DrawGeometry(geom, geom.GSMarker);
                }
    
            }
                
            if (HasDirection)
            {
                // Index 0 always exists here because both branches leave the cache non-empty. The
                // arrow belongs to the placeholder only: with radius 0.5 and length 10, a line
                // runs from (0.5,0) to (10,0) and the arrow is drawn at (10,0) with -X as its
                // direction argument.
                if (0 == m_arrGraphics[0].GSMarker)
                {
                    Point3d pnt = Point3d.Origin + dbLenght * Vector3d.XAxis;
                    Builder.DrawLine(Point3d.Origin + dbRadius * Vector3d.XAxis, pnt);
                    Builder.DrawArrow(pnt, -Vector3d.XAxis, Arrows.Arrow, arrowSize, iLabel++);
                }
            }
        }

        /// <summary>
        /// Maps the template frame (m_ptInsert with world axes) onto the connector frame, then
        /// scales about ucsOrigin. Example: insert at origin, ucsOrigin (100,50,0), ucsX (0,1,0),
        /// ucsY (-1,0,0), scale 2; template (10,0,0) goes to (100,60,0), then to (100,70,0). It
        /// always returns true.
        /// </summary>
        public override bool GetECS(out Matrix3d tfm)
        {
            tfm = Matrix3d.AlignCoordinateSystem( m_ptInsert, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis,
                                                            m_ucsOrigin, m_ucsX, m_ucsY, m_ucsX.CrossProduct(m_ucsY));

            var tfmSc = Matrix3d.Scaling(this.DbEntity.Scale, m_ucsOrigin );
            tfm = tfm.PreMultiplyBy( tfmSc );

            return true;
        }

        /// <summary>
        /// Moves the origin and turns the axes. The axes are renormalized, so a scaling transform
        /// does not stretch them. The insert point and the cache stay in template space unchanged.
        /// </summary>
        public override void OnTransform(Matrix3d tfm)
        {
            if (!TryModify())
                return;
            m_ucsOrigin = m_ucsOrigin.TransformBy(tfm);
            m_ucsX = m_ucsX.TransformBy(tfm).GetNormal();
            m_ucsY = m_ucsY.TransformBy(tfm).GetNormal();
            m_ObjectNetState |= NetStatePropChanged;
        }

        /// <summary>
        /// m_ptInsert maps through the ECS exactly onto ucsOrigin, so this single grip sits at the
        /// connector origin.
        /// </summary>
        public override List<Point3d> OnGetGripPoints()
        {
            List<Point3d> point3ds = new List<Point3d>();

            Matrix3d ecsTfm;
            GetECS(out ecsTfm);

            point3ds.Add(m_ptInsert.TransformBy(ecsTfm));

            return point3ds;
        }

        public override void OnMoveGripPoints(List<int> indexes, Vector3d offset, bool isStretch)
        {
            // Stretch moves are ignored. Only a move of grip 0 on its own shifts the origin.
            if (isStretch) return;
            if (!TryModify())
                return;
            if (indexes.Count == 1 && indexes[0] == 0)
            {
                m_ucsOrigin = m_ucsOrigin + offset;
            }
        }

        /// <summary>
        /// Adds an insert grip and, when HasDirection is set, a rotation grip. Both edit the object
        /// passed to the lambda through OnTransform.
        /// </summary>
        public override bool GetGripPoints(GripPointsInfo info)
        {
            Matrix3d ecsTfm;
            GetECS(out ecsTfm);

            McSmartGrip<McConnectorObj2> gripIns = new McSmartGrip<McConnectorObj2>(m_ptInsert.TransformBy(ecsTfm),
                                                                        McBaseGrip.GripAppearance.BigSquare,
                                                                        0.0,
                                                                        CalvoNia.Properties.Resources.IDS_INSERT_POINT,
                                                                        Main.ColorGripSimple);
            gripIns.AlignCamera = true;
            gripIns.MoveGrip =
            (obj, grip, offset) =>
            {
                obj.TryModify();

                Matrix3d tfm = Matrix3d.Displacement(offset);
                obj.OnTransform(tfm);

                // Only an object already in the database has its association parameter updated;
                // UpdateAlignParamState reports whether Param should be replaced.
                if (!obj.ID.IsNull)
                {
                    McGeomParam geomParam = obj.Param;
                    if (this.UpdateAlignParamState(gripIns, offset, ref geomParam))
                        obj.Param = geomParam;
                }
            };
            info.AppendGrip(gripIns);

            if (this.HasDirection)
            {
                // The rotation grip sits along ucsX at a distance taken from the grid step, and
                // AltPosition keeps the origin as the pivot.
                double offsetDir = GetTurnGripOffset(info.GripGridStep);
                McSmartGrip<McConnectorObj2> grip = new McSmartGrip<McConnectorObj2>(m_ucsOrigin + m_ucsX * offsetDir,
                                                                        McBaseGrip.GripAppearance.Rotate,
                                                                        0.0,
                                                                        CalvoNia.Properties.Resources.IDS_DIRECTION_VECTOR,
                                                                        Main.ColorGripIntel);
                grip.AlignCamera = true;
                grip.AltPosition = m_ucsOrigin;
                grip.DrawRubber = true;
                grip.MoveGrip =
                (obj, g, offset) =>
                {
                    if (!offset.IsZeroLength(Main.tol))
                    {
                        Point3d pCenter = g.AltPosition;
                        Point3d pNew = g.Position;
                        // This simplifies to pCenter + offset, so vec equals the drag offset.
                        // Example: ucsX (1,0,0), normal Z, offset (0,3,0) gives a 90 degree turn
                        // about Z through the origin, and ucsX becomes (0,1,0).
                        pNew = pNew + offset + (pCenter - pNew);

                        Vector3d vec = pNew - pCenter;
                        double ang = obj.ucsX.GetAngleTo(vec, obj.ucsX.CrossProduct(obj.ucsY));
                        Matrix3d tfm = Matrix3d.Rotation(ang, obj.ucsX.CrossProduct(obj.ucsY), pCenter);
                        obj.OnTransform(tfm);
                    }
                };
                info.AppendGrip(grip);
            }
            return true;
        }

        public override bool OnGetOsnapPoints(OsnapMode osnapMode, Point3d pickPoint, Point3d lastPoint, List<Point3d> osnapPoints)
        {
            // Snapping works only for graphics whose first item has marker 0. Otherwise false is
            // returned and osnapPoints is left untouched.
            if (m_arrGraphics.Count == 0)
                return false;
            if (m_arrGraphics[0].GSMarker != 0) // фигура шаблонная
                return false;
            osnapPoints.Clear();
            switch (osnapMode)
            {
                case OsnapMode.EndPoint:
                case OsnapMode.Node:
                case OsnapMode.Insertion:
                    {
                        osnapPoints.Add(this.ucsOrigin);
                    }
                    break;
                // Near also offers the arrow tip: the origin plus Direction × 10 × scale, for
                // example 20 units along ucsX at scale 2. Modes not listed add nothing, and the
                // method then returns false.
                case OsnapMode.Near:
                    {
                        osnapPoints.Add(this.ucsOrigin);
                        if (this.HasDirection)
                        {
                            double length = this.GetLength();
                            Point3d endPnt = this.ucsOrigin + this.Direction * length * this.DbEntity.Scale;
                            osnapPoints.Add(endPnt);
                        }
                    }
                    break;
            }

            return osnapPoints.Count > 0;
        }

        public override hresult PlaceObject(McEntity.PlaceFlags lInsertType)
        {
            // A result of e_Fail from the placer erases the entity. Any other result is treated as
            // placed: the object is registered with the physical manager and queued for marker
            // rebuild.
            OnPlaceStart();

            McConnectorPlacer placer = new McConnectorPlacer(this);
            hresult res = placer.PlaceObject(lInsertType);
            if (hresult.e_Fail == res)
            {
                DbEntity.Erase();
                return res;
            }

            Main.NetSwitcher.ActiveManager.MgrPhys.AddObject(this);
            Main.Objects4RebuildMarkers.Add(this.ID);

            return hresult.s_Ok;
        }

        public override hresult OnEdit(Point3d pnt, McEntity.EditFlags lInsertType)
        {
            // Opens the template form in edit mode for this object alone. A failed init or a
            // dialog result other than OK returns s_False.
            UniversalObjectTemplateForm wnd = new UniversalObjectTemplateForm();
            if (!wnd.InitTask(UniversalObjectTemplateForm.TaskModes.EditObjects, new[] { this.ID } ))
                return hresult.s_False;
            var res = wnd.ShowDialog(McContext.MainWindow());
            if (DialogResult.OK != res)
                return hresult.s_False;

            return hresult.s_Ok;
        }

        public override void OnPersistentReactor(McDbObject ent, bool Erased)
        {
            // Reacts only when the changed object is the associated one named by m_geomParam.ID,
            // and only if it can be cast to McDbEntity.
            if (null == ent)
                return;
            if (ent.ID == m_geomParam.ID)
            {
                McObject geomObj = m_geomParam.ID.GetObject();
                McDbEntity entity = geomObj.Cast<McDbEntity>();
                if (entity == null) return;

                bool bModif = false;
                long lastParam = m_geomParam.Data;
                // Data here stands for both a point mode (0 = point on curve, nonzero = whole
                // object) and the direction mode read below. It is set to 1 only for
                // GetPointAtParam and then restored, so the direction mode survives.
                bool isEntity = (0 != m_geomParam.Data); // (0 == точка на кривой); (1 == объект целиком)
                if( isEntity )
                    m_geomParam.Data = 1;
                Point3d ptNew = entity.GetPointAtParam(m_geomParam);
                if( isEntity )
                    m_geomParam.Data = lastParam;

                if (!ucsOrigin.IsEqualTo(ptNew, Main.tol))
                {
                    // The property setter is used so TryModify runs and the net state bit is set.
                    ucsOrigin = ptNew;
                    bModif = true;
                }

                Main.GeomDirectionModes geomDirMode = (Main.GeomDirectionModes)m_geomParam.Data;
                Vector3d dir = Main.GetGeomParamDirection(m_geomParam.GetGeometry(), ptNew, geomDirMode);
                // In FromEquipment mode the direction comes from the equipment's own frame: its
                // ucsX turned by AssocFreeXAngle about its normal, then tilted by
                // AssocFreeNormalAngle about the normal of a plane built from that direction and
                // the equipment normal.
                if (Main.GeomDirectionModes.FromEquipment == geomDirMode)
                {
                    McEquipmentObj2 prnObj = entity.Entity as McEquipmentObj2;
                    if (null != prnObj)
                    {
                        Vector3d nrm = prnObj.ucsX.CrossProduct(prnObj.ucsY);
                        dir = prnObj.ucsX.RotateBy(AssocFreeXAngle, nrm);
                        if (Util.FNE(0, AssocFreeNormalAngle, 0.0001))
                        {
                            Plane3d pl = new Plane3d(ucsOrigin, dir, nrm);
                            dir = dir.RotateBy(AssocFreeNormalAngle, pl.Normal);
                        }
                    }
                }
                // On a trace in a parallel mode, ucsX follows the tangent at the new point and
                // ucsY a vector perpendicular to it; both are negated for Parallel_Backward. The
                // trace position is refreshed and the object counts as modified even when no
                // tangent is found.
                if (entity.Entity is McTraceObj2 &&
                    (Main.GeomDirectionModes.Parallel_Forward == geomDirMode ||
                     Main.GeomDirectionModes.Parallel_Backward == geomDirMode))
                {
                    McTraceObj2 prnObj = entity.Entity as McTraceObj2;
                    Vector3d vD = Vector3d.Identity;
                    if (prnObj.Trace.GetFirstDeriv(ptNew, ref vD))
                    {
                        Vector3d vDnew = vD.GetPerpendicularVector();
                        if (Main.GeomDirectionModes.Parallel_Backward == geomDirMode)
                        {
                            vD = -vD;
                            vDnew = -vDnew;
                        }
                        ucsX = vD.GetNormal();
                        ucsY = vDnew.GetNormal();
                    }
                    UpdateAttachTracePosition(prnObj);
                    bModif = true;
                }
                else if (HasDirection)
                {
                    // Direction is rewritten only when it differs from the computed one and the
                    // computed one is not zero, so a failed direction lookup keeps the old frame.
                    if (!Direction.IsEqualTo(dir, Main.tol) && !dir.IsZeroLength(Main.tol))
                    {
                        Vector3d vX = this.ucsX;
                        Vector3d normal = vX.CrossProduct(ucsY);
                        ucsX = dir.GetNormal();
                        // ucsY is rebuilt as the old normal crossed with the new ucsX: square to
                        // ucsX even when ucsX is tilted out of the old plane, and on the same side.
                        ucsY = normal.CrossProduct(ucsX).GetNormal();
                        bModif = true;
                    }
                }

                // DbEntity.Update runs only when origin or frame changed, so an unchanged parent
                // causes no redraw.
                if ( bModif)
                    DbEntity.Update();
            }
        }

        /// <summary>
        /// Returns the base names (a null base set is allowed) plus the frame and AttachToTrace
        /// names.
        /// </summary>
        public override HashSet<string> GetUntemplatedProperties()
        {
            HashSet<string> hash = new HashSet<string>();
            HashSet<string> obList = base.GetUntemplatedProperties();
            if( null != obList)
                foreach (string str in obList )
                    hash.Add(str);

            hash.Add("ucsOrigin");
            hash.Add("ucsX");
            hash.Add("ucsY");
            hash.Add("AttachToTrace");
            return hash;
        }

        public override HashSet<McDynPropObject2> GetInteractObjects()
        {
            // The associated object is added only when its ID is set and resolves to a
            // McDynPropObject2.
            HashSet<McDynPropObject2> list = base.GetInteractObjects();

            McDynPropObject2 obj;
            McObjectId id = this.m_geomParam.ID;
            if (!id.IsNull)
            {
                obj = m_geomParam.ID.GetObject() as McDynPropObject2;
                if (null != obj)
                {
                    list.Add(obj);
                }
            }
            return list;

        }

        /// <summary>
        /// Builds "&lt;version&gt;;&lt;base64&gt;" with version() formatted in the current culture,
        /// for example "1;" followed by the serialized object.
        /// </summary>
        public string getDataString()
        {
            StringBuilder builder = new StringBuilder();

            builder.Append(version().ToString(McContext.GetCulture()));
            builder.Append(";");

            String str = SerializeToBase64String();
            builder.Append(str);

            return builder.ToString();
        }

        /// <summary>
        /// Accepts only strings that start with the same version prefix. The remainder is decoded
        /// into a new temporary object, whose fields are then serialized and deserialized into this
        /// instance.
        /// </summary>
        public bool setDataString(string sData)
        {
            if (sData.StartsWith(version().ToString(McContext.GetCulture()) + ";"))
            {

                McConnectorObj2 p = DeserializeNewFromBase64String(sData.Substring(version().ToString(McContext.GetCulture()).Length + 1)) as McConnectorObj2;
                if (p != null)
                {
                    McSerializationInfo serInfo = new McSerializationInfo(typeof(McConnectorObj2), null);
                    p.OnMcSerialization(serInfo);

                    // Десериализация
                    hresult res = OnMcDeserialization(serInfo);

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the origin and the point one ucsX length beyond it; setPoints reads the same
        /// two-point form back.
        /// </summary>
        public ICollection<Point3d> getPoints()
        {
            List<Point3d> pnt = new List<Point3d>();
            pnt.Add(m_ucsOrigin);
            pnt.Add(m_ucsOrigin + m_ucsX);
            return pnt;
        }

        /// <summary>
        /// Needs at least two points, and the first two must differ by more than Main.tol; any
        /// further points are ignored.
        /// </summary>
        public bool setPoints(ICollection<Point3d> points)
        {
            if (points == null)
            {
                return false;
            }

            if (2 > points.Count)
            {
                return false;
            }

            Vector3d vDir = points.ElementAt(1) - points.ElementAt(0);
            if (vDir.IsZeroLength(Main.tol))
                return false;

            TryModify();

            m_ucsOrigin = points.ElementAt(0);
            // The old plane normal is kept. Example: points (0,0,0) and (0,5,0) with normal Z give
            // ucsX (0,1,0) and ucsY (-1,0,0).
            Vector3d normal = this.m_ucsX.CrossProduct(this.m_ucsY);
            this.m_ucsX = vDir.GetNormal();
            this.m_ucsY = this.m_ucsX.RotateBy(Util.AtoR(90.0), normal);

            return true;
        }

        /// <summary>
        /// No variables are exposed; setVariables always returns false.
        /// </summary>
        public ICollection<string> getVariables()
        {
            List<string> var = new List<string>();

            return var;
        }

        public bool setVariables(ICollection<string> vars)
        {
            return false;
        }

        /// <summary>
        /// Version of the getDataString format, separate from the serialization major of 2.
        /// </summary>
        public ushort version()
        {
            return 1;
        }

        /// <summary>
        /// True only for an exact match with version().
        /// </summary>
        public bool checkVersion(ushort ver)
        {
            if (version() != ver)
                return false;
            return true;
        }
    }
}
