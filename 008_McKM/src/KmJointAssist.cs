/*
 * Runs a two-step interactive pick that marks out a square joint area and gathers the drawing
 * objects inside it. SelectObjects drives an InputJig: the first point fixes the base point, then
 * OnJigMouseMove turns each cursor move into a half-size and redraws a preview square through
 * RebuildSelectionContour until the second point is taken. The square then bounds an object
 * filter. Objects of the recognised kinds that have a host view, plus loose objects not claimed as
 * marks of those, end up in OriginObjIds, and the first host view met becomes ViewInstance. The
 * step field gates the mouse handler, so the order of these calls matters.
 */
using System;
using System.Collections.Generic;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Geometry;
using Pelvira.Symbols;

namespace McKM
{
    public class KmJointAssist
    {
        /// <summary>
        /// Current input stage; OnJigMouseMove resizes the preview only while this is
        /// getRadiusAtView.
        /// </summary>
        private Steps m_step;
        /// <summary>
        /// Replaced by a new jig on every SelectObjects call.
        /// </summary>
        private InputJig? m_jig;

        /// <summary>
        /// Preview square shown during the size pick; it is created on the first rebuild, added to
        /// the document once, and erased after the second point.
        /// </summary>
        private DbPolyline? m_objSelContour;

        /// <summary>
        /// Picked in step one; it is the centre of both the preview square and the search box.
        /// </summary>
        private Point3d m_ptBase_dcs;

        /// <summary>
        /// Half the side of the square, not its full width: the square spans twice this value along
        /// X and along Y.
        /// </summary>
        private double m_rBoundSize;

        /// <summary>
        /// SelectObjects sets this back to 1 at the end of each successful run.
        /// </summary>
        private double m_rScale;

        private List<KmObjectInstance> m_objInstances;

        private List<KmPlateInstance> m_plateInstances;

        /// <summary>
        /// Filled by SelectObjects with objects that have a host view, followed by the remaining
        /// loose objects that pass IsCorrectObj.
        /// </summary>
        private List<McObjectId> m_originObjIds;

        /// <summary>
        /// First host view met while scanning; it stays null when no scanned object has one.
        /// </summary>
        private KmViewInstance? m_viewInst;


        /// <summary>
        /// UCS origin and axes keep world defaults until InitUcs copies the active document's
        /// coordinate system into them.
        /// </summary>
        private Point3d m_ptUcs;

        private Vector3d m_vUcs1;

        private Vector3d m_vUcs2;

        private Vector3d m_vUcs3;

        private double m_rAngleUcs;

        /// <summary>
        /// Lines along UCS axes 1 and 2; SelectObjects moves them onto the base point, and the
        /// mouse handler projects the cursor onto them.
        /// </summary>
        private Line3d m_lineUcs1;

        private Line3d m_lineUcs2;

        #region Свойства
        /// <summary>
        /// Базовая точка соединения
        /// </summary>
        public Point3d BasePoint_dcs
        {
            get { return m_ptBase_dcs; }
        }

        /// <summary>
        /// Размер соединения
        /// </summary>
        public double BoundSize
        {
            get { return m_rBoundSize; }
        }
        /// <summary>
        /// Коэффициент масштаба для прозрачности
        /// </summary>
        public double Scale
        {
            get { return m_rScale; }
        }

        public List<KmObjectInstance> ObjectInstances
        {
            get { return m_objInstances; }
        }

        public List<KmPlateInstance> PlateInstances
        {
            get { return m_plateInstances; }
        }

        public KmViewInstance? ViewInstance
        {
            get { return m_viewInst; }
        }

        /// <summary>
        /// Looked up from the current project on every read rather than stored.
        /// </summary>
        public KmGroup? ActiveGroup
        {
            get { return KmProject.GetCurrent().GetActiveGroup(); }
        }

        public List<McObjectId> OriginObjIds
        {
            get { return m_originObjIds; }
        }

        #endregion

        #region Конструкторы
        public KmJointAssist()
        {
            // Starts at the base-point step with a zero size and a unit scale.
            m_step = Steps.getBasePointAtView;
            m_jig = null;
            m_objSelContour = null;
            m_ptBase_dcs = Point3d.Origin;
            m_rBoundSize = 0;
            m_rScale = 1;
            m_objInstances = new List<KmObjectInstance>();
            m_plateInstances = new List<KmPlateInstance>();
            m_originObjIds = new List<McObjectId>();
            m_viewInst = null;
            m_ptUcs = Point3d.Origin;
            m_vUcs1 = Vector3d.XAxis;
            m_vUcs2 = Vector3d.YAxis;
            m_vUcs3 = Vector3d.ZAxis;
            m_rAngleUcs = 0;
            m_lineUcs1 = new Line3d(m_ptUcs, m_vUcs1);
            m_lineUcs2 = new Line3d(m_ptUcs, m_vUcs2);
        }
        #endregion

        #region Методы
        /// <summary>
        /// Инициализация данных о текущей системе координаты
        /// </summary>
        /// <returns></returns>
        private bool InitUcs()
        {
            // With no active document the method returns false and the stored UCS values stay as
            // they were.
            McDocument? doc = McDocumentsManager.GetActiveDoc();
			if (null == doc)
            {
                return false;
            }

            doc.UCS.GetCoordinateSystem(ref m_ptUcs, ref m_vUcs1, ref m_vUcs2, ref m_vUcs3);
            // Angle from world X to UCS axis 1, measured about UCS axis 3.
            m_rAngleUcs = Vector3d.XAxis.GetAngleTo(m_vUcs1, m_vUcs3);

            return true;
        }

        private void OnJigMouseMove(object? sender, InputEventArgs args)
        {
            McObjectId objId = args.ObjectId;
            if (objId.IsNull)
            {
                if (!args.SnapedObjectId.IsNull)
                {
                    objId = args.SnapedObjectId;
                }
            }
            // Size is the larger distance from the base point to the cursor's projections on the
            // two UCS lines. With base (0,0), world axes and cursor (3,7), the projections are
            // (3,0) and (0,7), the distances are 3 and 7, and the half-size becomes 7.
            if (m_step == Steps.getRadiusAtView)
            {
                Point3d ptOnUcs1 = m_lineUcs1.ClosestPointTo(args.Point);
                Point3d ptOnUcs2 = m_lineUcs2.ClosestPointTo(args.Point);
                double size1 = m_ptBase_dcs.DistanceTo(ptOnUcs1);
                double size2 = m_ptBase_dcs.DistanceTo(ptOnUcs2);
                m_rBoundSize = (size1 > size2) ? size1 : size2;
                RebuildSelectionContour();
            }
        }

        /// <summary>
        /// Draws an axis-aligned square centred on the base point with half-side m_rBoundSize,
        /// reusing one polyline entity across calls so that moving the mouse updates a single
        /// preview instead of adding new ones.
        /// </summary>
        private bool RebuildSelectionContour()
        {
            if (null == m_objSelContour)
            {
                m_objSelContour = new DbPolyline();
            }

            double len = m_rBoundSize;
            // A zero or tiny size would collapse the square to a point, so when Util.FLE(len,
            // 0.001) holds the half-side is raised to 0.001.
            if (Util.FLE(len, 0.001))
            {
                len = 0.001;
            }
            Vector3d moveDir1 = Vector3d.XAxis;
            Vector3d moveDir2 = Vector3d.YAxis;
            // With base (5,5) and len 2 the corners are (3,3), (7,3), (7,7) and (3,7), visited
            // counter-clockwise and closed.
            Point3d startPt = m_ptBase_dcs - moveDir1 * len - moveDir2 * len;
            Point3d ptInterim2 = startPt + moveDir1 * len * 2.0;
            Point3d ptInterim3 = ptInterim2 + moveDir2 * len * 2.0;
            Point3d ptInterim4 = ptInterim3 - moveDir1 * len * 2.0;
            
            Polyline3d polyline = new Polyline3d();
            polyline.Points.Add(startPt);
            polyline.Points.Add(ptInterim2);
            polyline.Points.Add(ptInterim3);
            polyline.Points.Add(ptInterim4);
            polyline.SetClosed(true);
            m_objSelContour.DbEntity.Entity.TryModify();
            m_objSelContour.Polyline = polyline;

            // An id that is still null means the entity has not been placed yet, so it is added
            // only on the first rebuild and only updated afterwards.
            if (m_objSelContour.DbEntity.DocumentID.IsNull)
            {
                if (!m_objSelContour.DbEntity.AddToCurrentDocument())
                {
                    return false;
                }
            }
            m_objSelContour.DbEntity.Update();
            return true;
        }

        /// <summary>
        /// Выделить объекты
        /// </summary>
        /// <returns></returns>
        public bool SelectObjects()
        {
            if (null != m_jig)
            {
                m_jig = null;
            }
            // A new jig is subscribed here, so each call listens for mouse moves on its own jig.
            m_jig = new InputJig();
            m_jig.MouseMove += OnJigMouseMove;

            // The step must be set before each GetPoint, because the mouse handler reads it to
            // decide whether to resize the preview.
            m_step = Steps.getBasePointAtView;
            m_jig.AutoHighlight = true;
            //1. Выделяем базовую точку соединения
            InputResult jigRes = m_jig.GetPoint(McKM.Resources.Strings.SpecifyJointBasePoint);
            if (jigRes.Result == InputResult.ResultCode.Cancel)
            {
                return false;
            }
            m_ptBase_dcs = jigRes.Point;
            // Starting size for the preview before the first mouse move, scaled by the current
            // style.
            m_rBoundSize = 0.001 * McObjectManager.CurrentStyle.Scale;
            // Only the origin of the two lines changes here; their directions stay the stored UCS
            // axes.
            m_lineUcs1.Set(m_ptBase_dcs, m_vUcs1);
            m_lineUcs2.Set(m_ptBase_dcs, m_vUcs2);

            //2. Выделяем границу соединения
            m_step = Steps.getRadiusAtView;
            // The preview must exist before the jig is told to ignore it; otherwise the cursor
            // could snap to or highlight the square itself.
            RebuildSelectionContour();
            m_jig.ExcludeObject(m_objSelContour!.ID);
            m_jig.AutoHighlight = false;
            jigRes = m_jig.GetPoint(McKM.Resources.Strings.SpecifyJointAreaSize);
            // The preview is erased whether the second pick succeeded or was cancelled.
            m_objSelContour.DbEntity.Erase();

            if (jigRes.Result == InputResult.ResultCode.Cancel)
            {
                return false;
            }

            ObjectFilter filter = new ObjectFilter(true);
            // Shrinks the box on the far sides only. With base (0,0) and half-size 10, the box
            // starts at (-10,-10) with extents of 19, so it reaches (9,9) rather than (10,10).
            double boundIndent = 1.0;
            BoundBlock bound = new BoundBlock();
            bound.Set(m_ptBase_dcs - Vector3d.XAxis * m_rBoundSize - Vector3d.YAxis * m_rBoundSize,
                Vector3d.XAxis * (m_rBoundSize * 2.0 - boundIndent),
                Vector3d.YAxis * (m_rBoundSize * 2.0 - boundIndent));
            filter.Bound = bound;
            filter.AddType(typeof(McEntity));
            filter.AddType(typeof(DbGeometry));
            List<McObjectId> allObjIds = filter.GetObjects();
            // An empty area ends the pick with false, and the earlier view and origin list are
            // left untouched.
            if (null == allObjIds || allObjIds.Count == 0)
            {
                return false;
            }

            // Candidate loose objects: every entity found that is not a view or one of the
            // structural or reinforcement kinds handled in the next loop. Marks and other
            // annotations land here.
            List<McObjectId> preCollisionMarkIds = new List<McObjectId>();
            foreach (McObjectId objId in allObjIds)
            {
                McEntity? ent = objId.GetObjectOfType<McEntity>();
                if (null != ent
                    && !(ent is KmViewInstance)
                    && !(ent is IKmGenericObjInst)
                    && !(ent is RfBarInstance)
                    && !(ent is RfGridInstance)
                    && !(ent is RfAreaInstance)
                    && !(ent is RfDistributionInstance))
                {
                    preCollisionMarkIds.Add(objId);
                }
            }

            // Candidates that turn out to be marks owned by a scanned object; these are removed
            // from the loose set later.
            List<McObjectId> collisionMarkIds = new List<McObjectId>();

            // The results are reset before the scan so that a repeated call does not keep objects
            // from an earlier area.
            m_viewInst = null;
            m_originObjIds.Clear();
            HashSet<McObjectId> viewInstIds = new HashSet<McObjectId>();
            foreach (McObjectId objId in allObjIds)
            {
                //Проверяем объекты
                IKmGenericObjInst? genericObj = objId.GetObject() as IKmGenericObjInst;
                if (genericObj is not null)
                {
                    // For a pile, its text mark is checked only when its note mark is not among
                    // the candidates.
                    if (preCollisionMarkIds.Contains(genericObj.MarkNoteID))
                    {
                        collisionMarkIds.Add(genericObj.MarkNoteID);
                    }
                    else if (genericObj is McKM.KmPileInst pile)
                    {
                        if (preCollisionMarkIds.Contains(pile.MarkTextID))
                        {
                            collisionMarkIds.Add(pile.MarkTextID);
                        }
                    }

                    // Every branch below follows the same rule: an object with a host view is
                    // recorded, and the first host view met becomes m_viewInst.
                    KmViewInstance? hostView = genericObj.HostViewInst;
                    if (null != hostView)
                    {
                        if (null == m_viewInst)
                        {
                            m_viewInst = hostView;
                        }
                        m_originObjIds.Add(objId);
                        viewInstIds.Add(hostView.ID);
                    }
                }
                else
                {
                    KmAsmOccInst? asmInst = objId.GetObject() as KmAsmOccInst;
                    if (null != asmInst)
                    {
                        // An assembly can own several marks, so each candidate is tested against
                        // it.
                        foreach (McObjectId markId in preCollisionMarkIds)
                        {
                            if (asmInst.ContainsMarkNoteID(markId))
                            {
                                collisionMarkIds.Add(markId);
                            }
                        }

                        KmViewInstance? hostView = asmInst.HostViewInst;
                        if (null != hostView)
                        {
                            if (null == m_viewInst)
                            {
                                m_viewInst = hostView;
                            }
                            m_originObjIds.Add(objId);
                            viewInstIds.Add(hostView.ID);
                        }
                    }
                    else
                    {
                        RfBarInstance? rfBarInst = objId.GetObjectOfType<RfBarInstance>();
                        if (null != rfBarInst)
                        {
                            if(preCollisionMarkIds.Contains(rfBarInst.MarkNoteID))
                            {
                                collisionMarkIds.Add(rfBarInst.MarkNoteID);
                            }

                            KmViewInstance? hostView = rfBarInst.HostViewInst;
                            if (null != hostView)
                            {
                                if (null == m_viewInst)
                                {
                                    m_viewInst = hostView;
                                }
                                m_originObjIds.Add(objId);
                                viewInstIds.Add(hostView.ID);
                            }
                        }
                        else
                        {
                            RfGridInstance? rfGridInst = objId.GetObjectOfType<RfGridInstance>();
                            if (null != rfGridInst)
                            {
                                // A grid carries two distributions, each with its own note mark
                                // plus linear dimension marks; all of them are checked.
                                if(preCollisionMarkIds.Contains(rfGridInst.VerticalDistribution.MarkNoteID))
                                {
                                    collisionMarkIds.Add(rfGridInst.VerticalDistribution.MarkNoteID);
                                }
                                if (preCollisionMarkIds.Contains(rfGridInst.HorizontalDistribution.MarkNoteID))
                                {
                                    collisionMarkIds.Add(rfGridInst.HorizontalDistribution.MarkNoteID);
                                }
                                // DimensionsIds gives a copy, so adding the horizontal ids to it
                                // leaves the vertical distribution's own list as it is.
                                List<McObjectId> linearMarkIds = rfGridInst.VerticalDistribution.DimensionsIds;
                                linearMarkIds.AddRange(rfGridInst.HorizontalDistribution.DimensionsIds);
                                foreach (McObjectId markId in linearMarkIds)
                                {
                                    if (preCollisionMarkIds.Contains(markId))
                                    {
                                        collisionMarkIds.Add(markId);
                                    }
                                }

                                KmViewInstance? hostView = rfGridInst.HostViewInst;
                                if (null != hostView)
                                {
                                    if (null == m_viewInst)
                                    {
                                        m_viewInst = hostView;
                                    }
                                    m_originObjIds.Add(objId);
                                    viewInstIds.Add(hostView.ID);
                                }
                            }
                            else
                            {
                                RfAreaInstance? rfAreaInst = objId.GetObjectOfType<RfAreaInstance>();
                                if (null != rfAreaInst)
                                {
                                    // An area checks the note marks of both of its distributions
                                    // but not their dimension marks.
                                    if (preCollisionMarkIds.Contains(rfAreaInst.VerticalDistrib.MarkNoteID))
                                    {
                                        collisionMarkIds.Add(rfAreaInst.VerticalDistrib.MarkNoteID);
                                    }
                                    if (preCollisionMarkIds.Contains(rfAreaInst.HorizontalDistrib.MarkNoteID))
                                    {
                                        collisionMarkIds.Add(rfAreaInst.HorizontalDistrib.MarkNoteID);
                                    }

                                    KmViewInstance? hostView = rfAreaInst.HostViewInst;
                                    if (null != hostView)
                                    {
                                        if (null == m_viewInst)
                                        {
                                            m_viewInst = hostView;
                                        }
                                        m_originObjIds.Add(objId);
                                        viewInstIds.Add(hostView.ID);
                                    }
                                }
                                else
                                {
                                    RfDistributionInstance? rfDistribInst = objId.GetObjectOfType<RfDistributionInstance>();
                                    if (null != rfDistribInst)
                                    {
                                        // A distribution can have several ranges, each with its
                                        // own note mark.
                                        foreach (RfDistributionInstance.RfRange range in rfDistribInst.Ranges)
                                        {
                                            if (preCollisionMarkIds.Contains(range.MarkNoteID))
                                            {
                                                collisionMarkIds.Add(range.MarkNoteID);
                                            }
                                        }

                                        KmViewInstance? hostView = rfDistribInst.HostViewInst;
                                        if (null != hostView)
                                        {
                                            if (null == m_viewInst)
                                            {
                                                m_viewInst = hostView;
                                            }
                                            m_originObjIds.Add(objId);
                                            viewInstIds.Add(hostView.ID);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            //Удаляем все марки, которые нашли
            foreach (McObjectId idToRemove in collisionMarkIds)
            {
                // List.Remove drops one occurrence and returns false when it finds none, so a mark
                // claimed by two objects is harmless here.
                preCollisionMarkIds.Remove(idToRemove);
            }

            //На конец если осталось отметки, то привязываем
            foreach (McObjectId absObjId in preCollisionMarkIds)
            {
                // Loose objects that survive are added only when IsCorrectObj accepts them and
                // they are not already in the list.
                if (IsCorrectObj(absObjId))
                {
                    if (!m_originObjIds.Contains(absObjId) && !collisionMarkIds.Contains(absObjId))
                    {
                        m_originObjIds.Add(absObjId);
                    }
                }
            }

            m_rScale = 1.0;
            return true;
        }

        /// <summary>
        /// Rejects objects that cannot take part in a joint: ids that do not resolve, formats,
        /// construction lines, rays, and unattached multileaders. Everything else passes.
        /// </summary>
        private bool IsCorrectObj(McObjectId id)
        {
            McObject? absObj = id.GetObject();
            if (null == absObj)
            {
                return false;
            }

            //Объекты, которые не могут соединятся
            if (absObj is Pelvira.Symbols.McFormat)
            {
                return false;
            }

            if (absObj is DbXLine)
            {
                return false;
            }

            if (absObj is DbRay)
            {
                return false;
            }
            // Any geometry kind other than an unattached multileader is accepted.
            DbGeometry? dbGeometry = id.GetObjectOfType<DbGeometry>();
            if (dbGeometry is not null)
            {
                if (dbGeometry.Geometry.GeometryType == EntityGeomType.UnattachedMlead)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Both GetPoint calls in SelectObjects follow these steps in order, and only the second
        /// step resizes the preview.
        /// </summary>
        private enum Steps
        {
            /// <summary>
            /// Шаг 1. Выделение базовой точки
            /// </summary>
            getBasePointAtView,

            /// <summary>
            /// Шаг 2. Выделение размера
            /// </summary>
            getRadiusAtView
        }

        #endregion 

    }
}
