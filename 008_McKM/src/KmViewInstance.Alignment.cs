/*
 * Keeps child projection views of KmViewInstance lined up with their parent view, and answers the
 * area-object queries. A child's direction (Left, Right, Up, Down) is turned into a vector along
 * the parent ECS X or Y axis. Placement points and transforms for an aligned child are snapped
 * onto a line through the parent along that vector, so the child can move only along its
 * projection axis. A 2D simple-projection parent walks its child ids and has each aligned child
 * rebuild its transform from its base frame m_Tfm. The area methods return the frame and contained
 * objects only for projection views.
 */
namespace McKM
{
    using System.Windows;
    using System.Collections.Generic;
    using System.Windows.Media;
    using Pelvira.DatabaseServices;
    using Pelvira.DatabaseServices.StandardObjects;
    using Pelvira.Geometry;
    using Pelvira.Runtime;
    using Pelvira;
    using AcGe = Pelvira.Geometry;
    using System.Xml.Linq;
    using Pelvira.CustomObjectBase;
    using Pelvira.Mc3D;
    using Pelvira.Controls;
    using Pelvira.Services;
    using System.Windows.Documents;
    using static System.Windows.MessageBoxImage;
    using System.Windows.Controls;

    public partial class KmViewInstance : Pelvira.CustomObjectBase.McOverlappedBase, IMcDynamicProperties, IMcStreamSerializable, Pelvira.DataServices.IAreaObject
    {
        /// <summary>
        /// Returns -X, X, Y or -Y of the parent's ECS for Left, Right, Up or Down. Any other
        /// direction, or a missing parent, returns Vector3d.Identity unchanged.
        /// </summary>
        Vector3d GetVec4ChildView(ViewDirection viewDir)
        {
            Vector3d retVec = Vector3d.Identity;

            KmViewInstance parentView = m_parentId.GetObjectOfType<KmViewInstance>();
            if (parentView == null)
                return retVec;
            // Вычислим вектор
            Matrix3d mtxParentECS;
            parentView.GetECS(out mtxParentECS);
            Point3d Origin = new(); Vector3d X = new(), Y = new(), Z = new();
            mtxParentECS.GetCoordinateSystem(ref Origin, ref X, ref Y, ref Z);
            switch (viewDir)
            {
                case ViewDirection.Left:
                    retVec = -X;
                    break;
                case ViewDirection.Right:
                    retVec = X;
                    break;
                case ViewDirection.Up:
                    retVec = Y;
                    break;
                case ViewDirection.Down:
                    retVec = -Y;
                    break;
            }
            return retVec;
        }

        /// <summary>
        /// Snaps a cursor point for an aligned child in two steps. First it drops the point onto
        /// the parent's ECS XY plane. Then it takes the nearest point on a line through the centre
        /// of the parent frame, along the direction from GetVec4ChildView. With alignment off or no
        /// parent, the point is returned as given.
        /// </summary>
        Point3d GetAlignPnt4ChildView(Point3d pnt_dcs, ViewDirection viewDir)
        {
            Point3d retPnt = pnt_dcs;
            if (!m_bAlignView)
                return retPnt;
            KmViewInstance parentView = m_parentId.GetObjectOfType<KmViewInstance>();
            if (parentView == null)
                return retPnt;
            // Вычислим плоскость
            Matrix3d mtxParentECS;
            parentView.GetECS(out mtxParentECS);
            Point3d Origin = new(); Vector3d X = new(), Y = new(), Z = new();
            mtxParentECS.GetCoordinateSystem(ref Origin, ref X, ref Y, ref Z);
            Plane3d pln = new(Origin, X, Y);
            // Слегка подвинем точку на плоскость
            retPnt = pnt_dcs.OrthoProject(pln);
            // Вычислим проекционный луч
            Point3d parentCntr = (parentView.Get2DSimpleProjFrame().TransformBy(mtxParentECS) as Polyline3d).OrthoBoundBlock().Center;
            Vector3d vec = GetVec4ChildView(viewDir);
            retPnt = new Line3d(parentCntr, vec).ClosestPointTo(retPnt, KmUtil.Tol);
            return retPnt;
        }

        #region smart points and op
        /// <summary>
        /// Returns false only for a direction outside the nine listed. In that case strDirType
        /// still holds the Front string assigned first.
        /// </summary>
        public static bool ViewDirection2String(ViewDirection viewDir, out string strDirType)
        {
            // Строковое представление направления
            strDirType = Resources.Strings.ViewDirFront;
            if (viewDir == ViewDirection.Front)
                ;
            else if (viewDir == ViewDirection.Left)
                strDirType = Resources.Strings.ViewDirLeft;
            else if (viewDir == ViewDirection.Right)
                strDirType = Resources.Strings.ViewDirRight;
            else if (viewDir == ViewDirection.Up)
                strDirType = Resources.Strings.ViewDirTop;
            else if (viewDir == ViewDirection.Down)
                strDirType = Resources.Strings.ViewDirBottom;
            else if (viewDir == ViewDirection.IsoTopLeft)
                strDirType = Resources.Strings.PVTopLeftIsometric;
            else if (viewDir == ViewDirection.IsoBottomLeft)
                strDirType = Resources.Strings.PVBottomLeftIsometric;
            else if (viewDir == ViewDirection.IsoTopRight)
                strDirType = Resources.Strings.PVTopRightIsometric;
            else if (viewDir == ViewDirection.IsoBottomRight)
                strDirType = Resources.Strings.PVBottomRightIsometric;
            else
                return false;
            return true;
        }

        /// <summary>
        /// Works out which side of the parent a point lies on, from the vector between the parent
        /// frame centre and the point. For example, (30,0,0) gives Right and (0,-20,0) gives Down.
        /// A diagonal vector that KmUtil does not treat as parallel to X or Y keeps Front, as does
        /// a view with no parent.
        /// </summary>
        private ViewDirection GetViewDirection(Point3d pnt_dcs)
        {
            ViewDirection viewDir = ViewDirection.Front;

            if (m_parentId.IsNull)
                return viewDir;
            // Родительский вид
            KmViewInstance parentView = m_parentId.GetObjectOfType<KmViewInstance>();
            if (parentView == null)
                return viewDir;
            // ГСК центра родительского вида
            Point3d ctrWcs = (parentView.Get2DSimpleProjFrame()).OrthoBoundBlock().Center;
            Matrix3d tfm;
            parentView.GetECS(out tfm);
            ctrWcs = ctrWcs.TransformBy(tfm);
            // Направление дочернего вида
            Vector3d vec = pnt_dcs - ctrWcs;
            if (KmUtil.IsRoughParallelTo(vec, Vector3d.XAxis))
            {
                if (vec.X > 0)
                    viewDir = ViewDirection.Right;
                else
                    viewDir = ViewDirection.Left;
            }
            else if (KmUtil.IsRoughParallelTo(vec, Vector3d.YAxis))
            {
                if (vec.Y > 0)
                    viewDir = ViewDirection.Up;
                else
                    viewDir = ViewDirection.Down;
            }
            return viewDir;
        }

        /// <summary>
        /// Applies the alignment transform to the entity in place. IsLocked is cleared for the
        /// transform and then put back to its saved value, whether or not the view was locked.
        /// </summary>
        public void AlignOnParentView()
        {
            if (AlignView && IsChildView)
            {
                bool bSaveLockState = IsLocked;
                IsLocked = false;
                Matrix3d tfm = GetAlignTransformOnParentView(Matrix3d.Identity);
                DbEntity.Transform(tfm);
                IsLocked = bSaveLockState;
            }
        }

        /// <summary>
        /// Builds the transform that puts this child on its parent's projection line. The view ECS
        /// is displaced by dispTfm, and its origin gives the new centre. That centre is projected
        /// onto a line through the parent ECS origin along the child's direction. The result maps
        /// the frame stored in m_Tfm onto a frame at that projected point with the parent's axes.
        /// So dispTfm only shapes the position, not the orientation. If the view is not an aligned
        /// child or the parent is missing, dispTfm is returned as is.
        /// </summary>
        public Matrix3d GetAlignTransformOnParentView(Matrix3d dispTfm)
        {
            Matrix3d retTfm = dispTfm;
            if (!IsChildView || !AlignView)
                return retTfm;
            KmViewInstance parentView = m_parentId.GetObjectOfType<KmViewInstance>();
            if (parentView == null)
                return retTfm;

            //Матрица локальной СК вида 
            Matrix3d viewEcs;
            GetECS(out viewEcs);
            Matrix3d retViewEcs = viewEcs.PreMultiplyBy(dispTfm);
            //Центр вида в новых координтах
            Point3d drisplCntrPnt = Point3d.Origin.TransformBy(retViewEcs);
            //ЛСК родателя
            Matrix3d parentEcs;
            parentView.GetECS(out parentEcs);
            Point3d ox = new(); Vector3d oy = new(), oz = new(), ow = new();
            // Despite their names, ox receives the parent origin and oy, oz, ow receive its X, Y
            // and Z axes, in the order AlignCoordinateSystem expects below.
            parentEcs.GetCoordinateSystem(ref ox, ref oy, ref oz, ref ow);
            //Луч 
            Vector3d vec = GetVec4ChildView(m_viewDir);
            Point3d pointOnLine = new Line3d(ox, vec).ClosestPointTo(drisplCntrPnt, KmUtil.Tol);
            // СК базового вида 
            Point3d baseViewOX = new(); Vector3d baseViewOY = new(), baseViewOZ = new(), baseViewOW = new();
            m_Tfm.GetCoordinateSystem(ref baseViewOX, ref baseViewOY, ref baseViewOZ, ref baseViewOW);

            retTfm = Matrix3d.AlignCoordinateSystem(baseViewOX, baseViewOY, baseViewOZ, baseViewOW, pointOnLine,
                oy, oz, ow);

            return retTfm;
        }

        /// <summary>
        /// Runs only on a 2D simple-projection main view that has a child list. Each aligned child
        /// is re-aligned against this view's current position. Children that are part of a group
        /// operation are skipped.
        /// </summary>
        private void AlignChildViews(Matrix3d tfm)
        {
            if (Is3d)
                return;
            //обязательно дочерние с точки зрения главного
            if (IsChildView)
                return;
            if (m__viewType != KmView.KmViewType.k2dSimpleProj)
                return;
            if (m_childsIds == null)
                return;
            // Выравняем дочерние виды

            foreach (McObjectId idChild in m_childsIds)
            {
                if (!McObjectManager.IsInGroupOperation(idChild))
                {
                    KmViewInstance childView = idChild.GetObjectOfType<KmViewInstance>();
                    if (childView == null)
                        continue;
                    if (!childView.AlignView)
                        continue;
                    childView.AlignOnParentView();
                }
            }
        }
        #endregion

        /// <summary>
        /// Gives the projection frame as the object's single area contour, or an empty list if this
        /// is not a projection view.
        /// </summary>
        public List<Polyline3d> GetArea()
        {
            List<Polyline3d> retVal = new List<Polyline3d>();
            if (IsProjectionView)
                retVal.Add(Get2DSimpleProjFrame());
            return retVal;
        }

        /// <summary>
        /// For non-projection views the list stays empty. Otherwise the freshly created list is
        /// replaced by the one from GetAllContainedObjIds.
        /// </summary>
        public List<McObjectId> GetInsideObjects()
        {
            List<McObjectId> retVal = new List<McObjectId>();
            if (IsProjectionView)
                retVal = GetAllContainedObjIds();
            return retVal;
        }

        /// <summary>
        /// Always reports that nothing was cut, whatever contour or side is passed.
        /// </summary>
        public bool Cut(Polyline3d contour, bool bInside)
        {
            return false;
        }
        public struct DesignObjInfo
        {
            public int useCount;
            public int id;
        }
        public enum GraphicType
        {
            CordSystem,
            Parallelepiped,
        }

    }
}
