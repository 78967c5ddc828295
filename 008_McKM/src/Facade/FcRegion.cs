/*
 * Defines a facade region entity: an outer contour with inner contours as holes, a transform, a
 * name and a list of grid GUIDs. Interactive placement collects closed polylines from selected
 * geometry and contours from selected walls, adds the region to the document, takes the longest
 * contour as the outer one and the rest as holes, then erases the selected sources. Drawing emits
 * the outer contour and then each hole with consecutive indices, and transforms are stored by
 * composing them into the matrix rather than moving the contours. All state is written in one
 * version 1.0 block and read back in the same order.
 */
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Geometry;
using Pelvira.Architecture;
using Pelvira.CustomObjectBase;
using Pelvira.Constants;
using Pelvira.Runtime;

using System.Linq;
using System.Text;
using System.Collections.Generic;
using System;
using ObjectOverlays = Pelvira.Constants.ObjectOverlays;

namespace McKM.Facade
{
    [CustomEntity("{2999315C-8E90-45B9-BC19-BC11C2278412}", "FcRegion",
    "McKM.Resources.Strings.resources/FacadeRegionClsName")]
    public partial class FcRegion : McOverlappedBase, IMcDynamicProperties, IMcStreamSerializable
    {
        private string m_strRegionName = string.Empty;
        /// <summary>
        /// GUIDs saved with the region; within this class only read adds to the list.
        /// </summary>
        private List<Guid> m_gridGuids;
        /// <summary>
        /// Accumulated transform: OnTransform composes each incoming matrix into it, GetECS returns
        /// it, and write and read store it unchanged.
        /// </summary>
        private Matrix3d m_tfm;
        private Polyline3d m_externalContour_xy;
        /// <summary>
        /// Holes: every collected contour except the longest.
        /// </summary>
        private List<Polyline3d> m_internalContours;

        /// <summary>
        /// Both constructors call OnCreate so every field is non-null before draw, write or read
        /// touches it.
        /// </summary>
        public FcRegion() : base(ObjectOverlays.OverlayModeEnum.UnderlyingObjectDisplay)
        {
            OnCreate();
        }

        public FcRegion(CreateObjectFlags createFlags) : base(ObjectOverlays.OverlayModeEnum.UnderlyingObjectDisplay)
        {
            OnCreate();
        }

        public static Guid TypeID
        {
            get { return McCustomBase.GetTypeID(typeof(FcRegion)); }
        }
        public override hresult PlaceObject(PlaceFlags lInsertType)
        {
            InputJig jig = new();
            // A null or empty selection makes placement fail, which the calling command undoes.
            ICollection<McObjectId>? sel_objs = jig.SelectObjects("Выберите область");
            if (sel_objs == null || sel_objs.Count < 1)
                return hresult.e_Fail;

            bool bIfc = false;

            List<Polyline3d> contours = new();
            foreach (McObjectId id in sel_objs)
            {
                McObject? ent = id.GetObject();
                if (ent == null)
                    continue;
                // Only closed polylines of plain geometry count; open ones are skipped.
                if (ent is DbGeometry)
                {
                    Polyline3d? plExt = (ent as DbGeometry)!.Geometry.Polyline;
                    if (plExt != null && plExt.Closed)
                        contours.Add(plExt);
                }
                else if (ent is McPTWall wall)
                {
                    // A wall that yields contours adds all of them and sets bIfc, which later
                    // leads to PlaceContours being called.
                    if (GetContoursFromSPDSWall(wall, out List<Polyline3d>? spdsContours))
                    {
                        contours.AddRange(spdsContours);
                        bIfc = true;
                    }
                    else { } // контуры нет, или не получилось
                }
            }
            if (contours.Count < 1)
                return hresult.e_Fail;

            // The region joins the document before the outer contour is chosen, so a later e_Fail
            // relies on the caller's undo point to remove it.
            if (!McObjectManager.Add2Document(this.DbEntity))
                return hresult.e_Fail;

            List<BoundBlock> arrBBlocks = new();
            foreach (Polyline3d pline in contours)
            {
                arrBBlocks.Add(pline.OrthoBoundBlock());
            }

            double maxL = 0.0;
            int iEnvelopeRgn = -1;
            // Keeps the first contour of greatest length: lengths 40, 120, 120 give index 1. If
            // every length is zero the index stays -1 and placement fails below.
            for (int i = 0; i < contours.Count; i++)
            {
                if (contours[i].Length > maxL)
                {
                    iEnvelopeRgn = i;
                    maxL = contours[i].Length;
                }
            }
            this.TryModify(0);

            if (iEnvelopeRgn >= 0)  // выбрали внешний контур
            {
                // выстовить контура этажей
                if (bIfc)
                    PlaceContours(contours);

                m_externalContour_xy = contours[iEnvelopeRgn];
                // Removing the outer contour from the list leaves exactly the holes.
                contours.RemoveAt(iEnvelopeRgn);
            }
            else
                return hresult.e_Fail;

            if (m_internalContours != null)
                foreach (Polyline3d pline in contours)
                {
                    m_internalContours.Add(pline);
                }
            // Source objects are erased only after the contours are taken, so any earlier failure
            // leaves them in place.
            foreach (McObjectId id in sel_objs)
            {
                McDbEntity? dbent = id.GetObjectOfType<McDbEntity>();
                if (dbent != null)
                    dbent.Erase();
            }

            return hresult.s_Ok;
        }

        public override void OnDraw(GeometryBuilder dc)
        {
            // Clears earlier geometry and draws with the object's own color, line type and weight;
            // the outer contour gets index 0 and the holes 1, 2 and so on in list order.
            dc.Clear();

            dc.Color = Colors.ByObject;
            dc.LineType = LineTypes.ByObject;
            dc.LineWidth = LineWeights.ByObject;

            int iarg = 0;
            // внешний контур
            dc.DrawPolyline(m_externalContour_xy, iarg++);

            // внутренние контуры (отверстия)
            foreach (Polyline3d pline in m_internalContours)
            {
                dc.DrawPolyline(pline, iarg++);
            }
            base.OnDraw(dc);
        }

        public override bool GetECS(out Matrix3d tfm)
        {
            tfm = m_tfm;
            return true;
        }

        public override void OnErase()
        {
            base.OnErase();
        }

        public override void OnTransform(Matrix3d tfm)
        {
            // Only the matrix changes, the contours keep their points; PreMultiplyBy applies the
            // new transform after the accumulated one, so a move then a rotation gives rotation
            // times move.
            this.TryModify(4);
            m_tfm = m_tfm.PreMultiplyBy(tfm);
        }

        public override void TryModify(uint changesMask)
        {
            base.TryModify(changesMask);
        }

        public override hresult OnUpdate()
        {
            return base.OnUpdate();
        }

        /// <summary>
        /// Gives the collections and the outer contour empty instances and sets the identity
        /// transform, so a fresh region can be drawn and written without null checks.
        /// </summary>
        private void OnCreate()
        {
            m_gridGuids = new List<Guid>();
            m_externalContour_xy = new Polyline3d();
            m_internalContours = new List<Polyline3d>();
            m_tfm = Matrix3d.Identity;
        }

        // The wall of the IFC viewer (019's McIfcEntity, a McCustomBase) is in the architecture
        // plug-in, which McKM does not reference.
        private List<Polyline3d> GetContoursFromIFC(McCustomBase wall)
        {
            List<Polyline3d> plines = new List<Polyline3d>();
            return plines;
        }

        /// <summary>The outline of a wall (joined with the walls connected to it); false when it has none.</summary>
        private bool GetContoursFromSPDSWall(McPTWall wall, out List<Polyline3d>? contours)
        {
            // A null or empty result both mean no contour; contours may then be null, and the
            // caller uses it only when true is returned.
            contours = wall.GetConnectedContour();
            return contours != null && contours.Count > 0;
        }

        /// <summary>
        /// Returns false for a null or empty list and true otherwise.
        /// </summary>
        private bool PlaceContours(List<Polyline3d> plines)
        {
            if (plines == null || plines.Count < 1)
                return false;

            return true;
        }

        public ICollection<McDynamicProperty> GetProperties(out bool exclusive)
        {
            exclusive = true;
            return new List<McDynamicProperty>();
        }
        public McDynamicProperty GetProperty(string name)
        {
            return null;
        }

        public override bool SupportMcStreamSerialization()
        {
            return true;
        }

        /// <summary>
        /// Order of data: outer contour, hole count and holes, matrix, name, GUID count and GUIDs;
        /// read must follow exactly this order.
        /// </summary>
        public override hresult write(McStream stream)
        {// версия
            stream.WriteVersionBlockStart(1, 0); // main: 1, minor: 0 
            {
                // данные
                m_externalContour_xy.write(stream);
                stream.PutInt(m_internalContours.Count);
                foreach (Polyline3d pl in m_internalContours)
                {
                    pl.write(stream);
                }
                stream.PutMatrix(m_tfm);
                stream.PutString(m_strRegionName);

                stream.PutInt(m_gridGuids.Count);
                foreach (Guid guid in m_gridGuids)
                {
                    stream.PutGUID(guid);
                }
            }
            stream.WriteVersionBlockEnd();
            return hresult.s_Ok;
        }

        public override hresult read(McStream stream)
        {
            short mj = 0, mn = 0;
            if (!stream.ReadVersionBlockStart(out mj, out mn)) return hresult.e_Fail;
            if (mj != 1) return hresult.e_Fail;
            hresult res = hresult.s_Ok;
            {
                // Existing vertices and holes are cleared first, so reading into a used region
                // replaces its contents instead of mixing them.
                m_externalContour_xy.Vertices.Reset();
                if ((res = m_externalContour_xy.read(stream)).IsFailure()) return res;
                m_internalContours.Clear();
                int sz = 0;
                // Each count is read before its items; a stream that ends early fails at the first
                // missing value and leaves the region partly filled.
                if (!stream.GetInt(out sz)) return hresult.e_Fail;
                for (int i = 0; i < sz; i++)
                {
                    Polyline3d pl = new Polyline3d();
                    if ((res = pl.read(stream)).IsFailure()) return res;
                    m_internalContours.Add(pl);
                }
                if (!stream.GetMatrix(ref m_tfm)) return hresult.e_Fail;
                if (!stream.GetString(out m_strRegionName)) return hresult.e_Fail;

                m_gridGuids.Clear();
                if (!stream.GetInt(out sz)) return hresult.e_Fail;
                // One Guid variable is reused; as a value type, each Add stores its own copy.
                Guid guid = new();
                for (int i = 0; i < sz; i++)
                {
                    if (!stream.GetGUID(ref guid)) return hresult.e_Fail;
                    m_gridGuids.Add(guid);
                }
            }
            if (!stream.ReadVersionBlockEnd()) return hresult.e_Fail;
            return hresult.s_Ok;
        }
    }
}
