using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.Engine;
using Pelvira.Geometry;

namespace Pelvira.NativeLineTypes
{
    /// <summary>The parameters of a line type, in the type's order.</summary>
    [Serializable]
    public class LinetypeParameterCollection : Collection<LinetypeParameter>
    {
    }

    public partial class SimpleLongObjectAssistant
    {
        private void Init(McEntity @object)
        {
            m_object = @object;
        }

        private unsafe void _mcs_dispose()
        {
            m_pMaker = null;
            m_pAssist = null;
        }
    }

    // The line type maker of an assistant: the settings of the lines it makes.
    public partial class McNativeLineTypeMaker
    {
        internal unsafe McNativeLineTypeMaker(IMcObject* native)
        {
            m_pPtr = native;
        }

        private unsafe NativeLineTypeMaker Native
        {
            get { return (NativeLineTypeMaker)EngineObject.FromNative(GetImpObj()); }
        }

        /// <summary>The angle of the chamfers at the corners, in degrees.</summary>
        public double ChamferAngle
        {
            get { return Native.ChamferAngle; }
            set { Native.ChamferAngle = value; }
        }

        /// <summary>The width of the lines drawn (0 for thin lines).</summary>
        public double Thickness
        {
            get { return Native.Thickness; }
            set { Native.Thickness = value; }
        }
    }

    // The members of the assistant that a long object hands its path, drawing, grips, snaps and
    // placement to; the engine's assistant holds the path, the line type and its parameters.
    public partial class McLongObjectAssistant
    {
        public unsafe McLongObjectAssistant()
        {
            m_pPtr = (IMcObject*)new NativeLongObjectAssistant().Native;
        }

        protected McLongObjectAssistant(SerializationInfo info, StreamingContext context)
            : this()
        {
            Linetype = (LineTypes)info.GetInt32("Linetype");
            Polyline = (Polyline3d)info.GetValue("Polyline3d", typeof(Polyline3d));
            Parameters = (LinetypeParameterCollection)info.GetValue("Parameters", typeof(LinetypeParameterCollection));
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Linetype", (int)Linetype);
            info.AddValue("Polyline3d", Polyline);
            info.AddValue("Parameters", Parameters);
        }

        private unsafe NativeLongObjectAssistant Native
        {
            get { return (NativeLongObjectAssistant)EngineObject.FromNative(GetImpObj()); }
        }

        protected override unsafe void Dispose(bool disposing)
        {
            NativeLongObjectAssistant native = EngineObject.FromNative(m_pPtr) as NativeLongObjectAssistant;
            if (native != null)
                NativeObjects.Release((void*)native.Maker.Native);
            NativeObjects.Release(m_pPtr);
            m_pPtr = null;
            base.Dispose(disposing);
        }

        public void SetLongObject(McCdEntity longObject)
        {
            Native.LongObject = longObject;
        }

        public McCdEntity GetLongObject()
        {
            return Native.LongObject;
        }

        /// <summary>The line type; setting it starts its parameters from their defaults.</summary>
        public LineTypes Linetype
        {
            get { return Native.Linetype; }
            set { Native.SetLinetype(value); }
        }

        public string LinetypeName
        {
            get { return LinetypeStyles.Words(Linetype); }
        }

        public McNativeLineTypeMaker Maker
        {
            get { unsafe { return new McNativeLineTypeMaker((IMcObject*)Native.Maker.Native); } }
        }

        /// <summary>A copy of the path; setting it sets the path.</summary>
        public Polyline3d Polyline
        {
            get { return (Polyline3d)Native.Path.Clone(); }
            set { Native.Path = value == null ? new Polyline3d() : (Polyline3d)value.Clone(); }
        }

        /// <summary>The parameters of the line type as the engine hands them; setting them sets the values of those the type has.</summary>
        public unsafe LinetypeParameterCollection Parameters
        {
            get
            {
                LinetypeParameterCollection parameters = new LinetypeParameterCollection();
                foreach (KeyValuePair<LinetypeParameterTypes, object> value in Native.Values)
                {
                    using (NativeLinetypeParam native = new NativeLinetypeParam(value.Key, value.Value))
                        parameters.Add(LinetypeParameter.convert((McNativeParam*)native.Native));
                }
                return parameters;
            }
            set
            {
                if (value == null)
                    return;
                foreach (LinetypeParameter parameter in value)
                {
                    if (Native.Values.ContainsKey(parameter.typeParam))
                        Native.Values[parameter.typeParam] = parameter.Value;
                }
            }
        }

        public string GetParamSystemName(LinetypeParameterTypes type)
        {
            return type.ToString();
        }

        public string GetParamLocalName(LinetypeParameterTypes type)
        {
            return LinetypeStyles.Words(type);
        }

        public LinetypeParameterTypes GetParamType(string systemName)
        {
            LinetypeParameterTypes type;
            return Enum.TryParse(systemName, out type) ? type : LinetypeParameterTypes.UNDEFINED_MIN;
        }

        public void OnDraw(GeometryBuilder builder)
        {
            LinetypeStyles.Draw(Native, builder);
        }

        public void OnTransform(Matrix3d tfm)
        {
            Native.Path.TransformBy(tfm);
        }

        public hresult OnEvent(McEntity.Events ev, object param)
        {
            return hresult.s_Ok;
        }

        /// <summary>The vertices of the path.</summary>
        public List<Point3d> OnGetGripPoints()
        {
            return new List<Point3d>(Native.Path.Points);
        }

        public void OnMoveGripPoints(List<int> indexes, Vector3d offset, bool Stretch)
        {
            Native.Path.Points.MoveGripPointsAt(indexes.ToArray(), offset, Stretch);
        }

        /// <summary>The snap points of the path: its vertices, the middles of its segments, the nearest point to the pick or the foot of the perpendicular from the last point.</summary>
        public bool OnGetOsnapPoints(OsnapMode osnapMode, Point3d pickPoint, Point3d lastPoint, List<Point3d> osnapPoints)
        {
            Polyline3d path = Native.Path;
            if (path.Points.Count == 0)
                return false;
            switch (osnapMode)
            {
                case OsnapMode.EndPoint:
                    osnapPoints.AddRange(path.Points);
                    break;
                case OsnapMode.MiddlePoint:
                    GePline pline = (GePline)path.Crv;
                    for (int i = 0; i < pline.SegmentCount; i++)
                    {
                        GeCurve segment = pline.Segment(i);
                        osnapPoints.Add(segment.Eval(LinetypeStyles.ParamAt(segment, segment.Length / 2)));
                    }
                    break;
                case OsnapMode.Near:
                    osnapPoints.Add(path.ClosestPointTo(pickPoint));
                    break;
                case OsnapMode.Perp:
                    osnapPoints.Add(path.ClosestPointTo(lastPoint));
                    break;
            }
            return osnapPoints.Count > 0;
        }

        public McGeomParam OnGetParamAtPoint(Point3d pnt)
        {
            Polyline3d path = Native.Path;
            if (path.Points.Count == 0)
                return null;
            McGeomParam param = new McGeomParam();
            param.ID = Native.LongObject == null ? McObjectId.Null : Native.LongObject.ID;
            param.Param = path.ParamOf(path.ClosestPointTo(pnt));
            return param;
        }

        public hresult OnGetPointAtParam(ref Point3d pnt, McGeomParam param, ref EntityGeometry geom)
        {
            Polyline3d path = Native.Path;
            if (param == null || path.Points.Count == 0)
                return hresult.e_Fail;
            pnt = path.EvalPoint(param.Param);
            geom = new EntityGeometry(Polyline);
            return hresult.s_Ok;
        }

        public void OnPersistentReactor(McDbObject ent, bool Erased)
        {
        }

        /// <summary>Takes the curve of a geometry as the path.</summary>
        public bool SetAsPrimitive(EntityGeometry ent, List<McObjectId> idsOnPrimitive)
        {
            Curve3d curve = ent.AsCurve();
            if (curve == null)
                return false;
            Polyline = curve as Polyline3d ?? new Polyline3d(curve);
            return true;
        }

        public EntityGeometry GetAsPrimitive()
        {
            return new EntityGeometry(Polyline);
        }

        /// <summary>
        /// Places the long object by the points of its path, asked with the jig until Enter (a
        /// click handler may stop it with StopJig). While placing, the path ends in a moving
        /// vertex, the end that the jig drags: a click fixes it where clicked and a new one starts
        /// there ("ExtendObject" comes with the path's last point repeated as its moving end), and
        /// it goes when placing ends. The object goes into the drawing with its first point.
        /// Cancel, or fewer than two points, fails.
        /// </summary>
        public unsafe hresult PlaceObject(McEntity.PlaceFlags lInsertType, List<ExValue> AdditionalParameters, CustomJig jig)
        {
            NativeLongObjectAssistant native = Native;
            InputJig input = jig ?? new InputJig();
            while (true)
            {
                bool first = native.Path.Points.Count == 0;
                InputResult result = input.GetPoint(first ? "Specify start point" : "Specify next point", first ? Point3d.Origin : native.Path.Points.LastPoint);
                if (result.Result == InputResult.ResultCode.Cancel)
                    return hresult.e_Fail;
                if (result.Result != InputResult.ResultCode.Normal)
                    break;
                Polyline3d path = native.Path;
                if (path.Points.Count == 0)
                    path.Points.Add(result.Point);
                else
                    path.Points[path.Points.Count - 1] = result.Point;
                path.Points.Add(result.Point);
                McCdEntity longObject = native.LongObject;
                if (longObject != null && longObject.ID.IsNull)
                    longObject.DbEntity.AddToCurrentDocument();
                if (jig != null)
                {
                    EM_Entity info = new EM_Entity { Point = result.Point, RawPoint = result.RawPoint };
                    jig.FireMouseClick(&info);
                    if (jig.StopJig)
                        break;
                }
            }
            Polyline3d placed = native.Path;
            if (placed.Points.Count > 0)
                placed.Vertices.RemoveVertexAt((uint)(placed.Points.Count - 1));
            return placed.Points.Count < 2 ? hresult.e_Fail : hresult.s_Ok;
        }

        public override hresult OnMcSerialization(McSerializationInfo info)
        {
            info.Add("Major", _MajorVersion);
            info.Add("Minor", _MinorVersion);
            info.Add("Linetype", (int)Linetype);
            using (McStream stream = new McStream())
            {
                Native.Path.write(stream);
                info.Add("Polyline", stream.ToByteArray());
            }
            foreach (KeyValuePair<LinetypeParameterTypes, object> value in Native.Values)
                info.Add(value.Key.ToString(), value.Value);
            return hresult.s_Ok;
        }

        public override hresult OnMcDeserialization(McSerializationInfo info)
        {
            int major, linetype;
            if (!info.GetValue("Major", out major) || major > _MajorVersion || !info.GetValue("Linetype", out linetype))
                return hresult.e_Fail;
            Linetype = (LineTypes)linetype;
            byte[] data;
            Polyline3d path = new Polyline3d();
            if (!info.GetValue("Polyline", out data))
                return hresult.e_Fail;
            using (McStream stream = McStream.FromByteArray(data))
            {
                if (path.read(stream) != hresult.s_Ok)
                    return hresult.e_Fail;
            }
            Native.Path = path;
            foreach (LinetypeParameterTypes type in new List<LinetypeParameterTypes>(Native.Values.Keys))
            {
                object value;
                if (info.GetValue(type.ToString(), out value))
                    Native.Values[type] = value;
            }
            return hresult.s_Ok;
        }
    }
}
