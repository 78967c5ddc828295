/*
 * Holds the editable state of a distribution that repeats one source object, usually a bar, along
 * a trajectory curve split into one or more ranges, and derives element counts, masses and
 * per-element positions from it. Most setters follow the same path: they return false when the
 * value is unchanged, ask TryModify for permission, store the value, and OR GeometryChanged or
 * MarkNoteChanged into m_StateFlags. Some then also call SyncGeometry. The trajectory is stored in
 * the object's own coordinate system through the inverse ECS, and TrajectoryCurve converts a clone
 * back through the ECS. Exploded source geometry and bar contours are cached, and GeomCacheIsOld
 * marks the cache as stale.
 */
using System;
using System.Collections.Generic;

using Pelvira;
using Pelvira.Constants;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Geometry;
using Pelvira.Runtime;

using McKM.Resources;
using ObjectOverlays = Pelvira.Constants.ObjectOverlays;

namespace McKM
{
   //-------------------------------------
   // runtime class name
   [CustomEntity("{61134F6B-330F-49C5-813A-59DBB914D49B}", "RfDistributionInstance", "McKM.Resources.Strings.resources/RfDistrClassName")]
   public partial class RfDistributionInstance : McOverlappedBase, IMcDynamicProperties, IRfGenericObjInst, IRfDependedObjectsUpdater
   {
#region class parameters
      // внутренний идентификатор (наше)
      string m__strID;

      /// <summary>
      /// Change bits collected by the setters. This part only ORs bits in; WasGeomChanged tests the
      /// GeometryChanged bit.
      /// </summary>
      private RfStateFlags m_StateFlags;

      // кеш состояния. ли драг-мод?
      private bool m__bInPlaceMode;

      // кеш состояния. Кеш геометрии устарел ? 
      bool m_bGeomCacheIsOld;

      // Вид с которого производится рассмотрение конструкции(плоскости)
      private RfProjectionView m_projection;

      // В случае триады для некоторых объектов нужно 
      // их центр масс рисовать в центре конс системы 
      private bool m_bProjFromCenter;
      // Для линейного распределения
      // Траектория начинается с конца исх объекта(кривой)
      private bool m_bReverseTrajectory;

      // вид отображения распределения в плоскости 
      private RfPresentationMode m_presentationMode;

      // дополнительный шаг в распределении
      private double m_rAdditionalStep;

      // отступ в начале
      private double m_rStartOffset;

      // отступ в конце
      private double m_rEndOffset;

      // В случае схемы - вертикальный сдвиг
      private double m_rVerticalDisplacement;

      // Флаг "размеры"
      private bool m_bShowDimensions;

      // Марка - флаги
      private RfDistributionMarkFlags m_markFlags;

      // Марка - нотат
      // солитер/комб
      private RfDistributionMarkType m_markNoteType;

      //для обработки старых распределений, представленных браузерами
      internal bool m__bNeedCreateObjectNode;

      private int m__iCopySession = -1;

      // ID объект, размножаемый вдоль траектории
      private McObjectId m_sourceObjId = McObjectId.Null;

      // кеш состояния. это геометрия объектов в распределении
      // геом объектов-элем, получ при разложении соурс объекта
      private readonly List<EntityGeometry> m_listSourceObjectGeometries = new List<EntityGeometry>();

      // контуры объектов-элементов
      private readonly List<Polyline3d> m_listSourceObjectsContours = new List<Polyline3d>();

      // траектория распределения
      private EntityGeometry m_distributionTrajectoryGeom = new EntityGeometry();
      private McObjectId m_distributionTrajectoryGeomId = McObjectId.Null;

      // список диапазонов
      private readonly List<RfRange> m_listRanges = new List<RfRange>();

      // Кол-во кратных элементов
      private int m_iCountMultiplier = 1;

      // Флаг "повернуть перпендикулярно траектории"(только для прямолин.)
      private bool m_bRotatePerpendicularly = true;

      // показывать границы схемы
      private bool m_bShowSchematicBorders = true;

      // local tfm to move object from section to distribution
      protected Matrix3d m_tfm = Matrix3d.Identity;

      // tfm to move section to canvas
      protected Matrix3d m_projTfm = Matrix3d.Identity;

      #endregion
      // --------------------------------------

      #region props
      public double VerticalDisplacement
      {
         get
         {
            return m_rVerticalDisplacement;
         }

         set
         {
            SetVerticalDisplacement(value);
         }
      }

      public bool GeomCacheIsOld
      {
         get
         {
            return m_bGeomCacheIsOld;
         }

         // An actual change goes through TryModify and also raises GeometryChanged.
         // RefreshSourceObjectsGeometries clears the field directly, so clearing the cache that
         // way raises no flag.
         set
         {
            if (value == m_bGeomCacheIsOld)
               return;

            if (!TryModify())
               return;

            m_bGeomCacheIsOld = value;
            m_StateFlags |= RfStateFlags.GeometryChanged;
         }
      }

      public int CountMultiplier
      {
         get
         {
            return m_iCountMultiplier;
         }
      }

      public RfStateFlags StateFlags
      {
         get
         {
            return m_StateFlags;
         }
      }

      public bool WasGeomChanged
      {
         get
         {
            // True while the GeometryChanged bit is set in m_StateFlags, whichever setter raised
            // it.
            return ((m_StateFlags & RfStateFlags.GeometryChanged) != RfStateFlags.None);
         }
      }

      public bool ShowDimensions
      {
         get
         {
            return m_bShowDimensions;
         }

         set
         {
            SetShowDimensions(value);
         }
      }

      public bool ShowSchematicBorders
      {
         get
         {
            return m_bShowSchematicBorders;
         }

         set
         {
            SetShowSchematicBorders(value);
         }
      }

      public RfDistributionMarkFlags MarkFlags
      {
         get
         {
            return m_markFlags;
         }

         set
         {
            SetMarkFlags(value);
         }
      }

      public RfDistributionMarkType TypeOfMarkNote
      {
         get
         {
            return m_markNoteType;
         }

         set
         {
            SetMarkNoteType(value);
         }
      }

      public double AdditionalStep
      {
         get
         {
            return m_rAdditionalStep;
         }

         set
         {
            SetAdditionalStep(value);
         }
      }

      public double StartOffset
      {
         get
         {
            return m_rStartOffset;
         }

         set
         {
            // Passes false, so setting the property never moves the source bar's snap point; only
            // a direct SetStartOffset call with true does.
            SetStartOffset(value, false);
         }
      }

      public double EndOffset
      {
         get
         {
            return m_rEndOffset;
         }

         set
         {
            SetEndOffset(value);
         }
      }

      public bool RotatePerpendiculary
      {
         get
         {
            return m_bRotatePerpendicularly;
         }

         set
         {
            SetRotatePerpendiculary(value);
         }
      }

      public McDbEntity SourceDbEntity
      {
         get
         {
            // The id is resolved again on each access. The callers below treat a null result as
            // "no usable source".
            return m_sourceObjId.GetObjectOfType<McDbEntity>();
         }
      }

      public RfBarInstance SourceRfBar
      {
         get
         {
            return m_sourceObjId.GetObjectOfType<RfBarInstance>();
         }
      }

      public McObjectId SourceObjectId
      {
         get
         {
            return m_sourceObjId;
         }
      }

      public bool InPlaceMode
      {
         get
         {
            return m__bInPlaceMode;
         }
      }

      public RfPresentationMode Presentation
      {
         get
         {
            return m_presentationMode;
         }

         set
         {
            SetPresentationMode(value);
         }
      }

      public RfProjectionView Projection
      {
         get
         {
            return m_projection;
         }

         set
         {
            SetProjection(value);
         }
      }

      public int RangesCount
      {
         get
         {
            return m_listRanges.Count;
         }

         set
         {
            SetRangesCount(value);
         }
      }

      public Curve3d TrajectoryCurve
      {
         // The stored curve is cloned before the ECS transform, so the cached geometry stays in
         // local coordinates and callers get an independent world-space copy. Returns null when
         // the stored geometry yields no curve.
         get
         {
            // convert trajectory to current wcs
            Curve3d trCurve = m_distributionTrajectoryGeom.AsCurve();
            if (trCurve == null)
               return null;

            Curve3d res = (Curve3d)trCurve.Clone();


            Matrix3d tfm;
            GetECS(out tfm);

            res.TransformBy(tfm);

            return res;
         }

         set
         {
            SetTrajectoryGeometry(value);
         }
      }

      public bool ReverseTrajectory
      {
         get
         {
            return m_bReverseTrajectory;
         }

         set
         {
            SetReverseTrajectroy(value);
         }
      }

      public RfRange[] Ranges
      {
         get
         {
            // Returns a new array, so adding or removing entries in it leaves the range list
            // unchanged.
            return m_listRanges.ToArray();
         }
      }

      public RfRange FirstDiapason
      {
         get
         {
            // Reads index 0 without a check. SetRangesCount rejects counts below one, so once the
            // constructor has added a range this read has an element.
            return m_listRanges[0];
         }
      }

      public static Guid TypeID
      {
         get
         {
            // Reads the type id registered for this class rather than for an instance.
            return (McCustomBase.GetTypeID(typeof(RfDistributionInstance)));
         }
      }

      public KmViewInstance HostViewInst
      {
         get
         {
            // The host view and host group (below) come only from the source bar; a distribution
            // whose source is not a bar reports null.
            RfBarInstance rfBar = SourceRfBar;
            if (rfBar == null)
               return null;

            return rfBar.HostViewInst;
         }
      }

      public KmGroup HostGroup
      {
         get
         {
            RfBarInstance rfBar = SourceRfBar;
            if (rfBar == null)
               return null;

            return rfBar.HostGroup;
         }
      }

      #endregion
      // ----------------------------------

      public RfDistributionInstance()
         : this(CreateObjectFlags.None, ObjectOverlays.OverlayModeEnum.Outside)
      {
      }

      public RfDistributionInstance(CreateObjectFlags flags)
         : this(flags, ObjectOverlays.OverlayModeEnum.Outside)
      {
      }

      //----------------------------------------------------
      public RfDistributionInstance(CreateObjectFlags flags,
                                    ObjectOverlays.OverlayModeEnum mode)
                                    : base(mode)
      {
         // Starts with one range of 10 steps. Going through SetRangesCount gives that range its
         // mark note and range object, the same as for ranges added later.
         SetRangesCount(1);
      }
      //----------------------------------------------------
      public McDbEntity GetDbEntity()
      {
         return (DbEntity);
      }
      //----------------------------------------------------
      public RfMetaObject GetRfMetaObj()
      {
         RfBarInstance rfBar = SourceRfBar;
         if (rfBar == null)
            return null;

         return rfBar.RfMetaObj;
      }
      //-------------------------------------------
      private bool InitTfmByCurve(Curve3d curve)
      {
         if (curve == null)
            return false;

         if (!TryModify())
            return false;

         Point3d ptOrigin = Point3d.Origin;
         // A curve without a start point places the frame at the world origin.
         if (!curve.HasStartPoint(ref ptOrigin))
            ptOrigin = Point3d.Origin;

         List<Vector3d> deriv = default;
         curve.EvalPoint(curve.GetInterval().Lower, 1, ref deriv);

         Vector3d vZ = Vector3d.YAxis;
         // The Y axis is the fallback tangent when no derivative is returned or it is shorter than
         // KmUtil.Tol.
         if (deriv.Count > 0 && !deriv[0].IsZeroLength(KmUtil.Tol))
            vZ = deriv[0].GetNormal();

         Vector3d vX = -vZ.GetPerpendicularVector();
         // vY is taken from vX before the snap flip below, so the flip changes only the first
         // axis.
         Vector3d vY = vZ.CrossProduct(vX).GetNormal();

         RfBarInstance rfBar = SourceRfBar;
         if (rfBar != null)
         {
            RfBarSnapParameter snapParam = rfBar.SnapParameter;
            if (!snapParam.IsNull)
            {
               // The sign depends on direction and snap side. Not reversed on the right gives -1
               // and on the left +1. Reversed on the right gives +1 and on the left -1.
               double rDirect = m_bReverseTrajectory ? 1 : -1;
               if (snapParam.m_side == RfBarSnapParameter.ShapSide.Left)
                  rDirect = -rDirect;

               vX *= rDirect;
            }
         }

         m_tfm = Matrix3d.SetCoordinateSystem(ptOrigin, vX, vZ, vY);

         return true;
      }
      //-------------------------------------------
      public string GetName()
      {
         // Without a source bar the name falls back to the localized distribution string.
         RfBarInstance rfBar = SourceRfBar;
         if (rfBar != null)
            return rfBar.GetName();

         return Strings.Distribution;
      }
      //-------------------------------------------
      public double GetMassByCalcMode()
      {
         RfBarInstance rfBar = SourceRfBar;
         if (rfBar == null)
            return 0.0;

         // In BySeparatePosition mode the result is the total mass of all elements. In any other
         // mode it is the bar's mass per unit, so it does not depend on the element count.
         if (rfBar.CalculationMode == RfCalculationMode.BySeparatePosition)
            return GetMass();

         return rfBar.MassPerUnit;
      }
      //-------------------------------------------
      public double GetMass()
      {
         RfBarInstance rfBar = SourceRfBar;
         if (rfBar == null)
            return 0.0;

         // Uses the full count from GetElementsCount, which includes the additional-step element
         // and the multiplier.
         return GetElementsCount() * rfBar.Mass;
      }
      //-------------------------------------------
      public double GetElementsCountByCalcMode()
      {
         int elenmentsCount = GetElementsCount();
         RfBarInstance rfBar = SourceRfBar;
         if (rfBar == null || rfBar.CalculationMode == RfCalculationMode.BySeparatePosition)
            return elenmentsCount;

         // In the other mode the count becomes length times count divided by 1000. For example, a
         // bar length of 1500 and 4 elements give 6.0. With no bar the plain count is returned.
         return rfBar.Length * elenmentsCount / 1000.0;
      }
      //-------------------------------------------
      public int GetElementsCount()
      {
         // количество самих элементов
         int iCountOfElements = 0;
         // Sums the ranges, adds one element when an additional step is set, and then applies the
         // multiplier. For example, ranges of 5 and 3 with a nonzero step give 9, and a multiplier
         // of 2 gives 18.
         foreach (RfRange rfR in m_listRanges)
            iCountOfElements += rfR.ElementsCount;

         if (!Util.FEQ(m_rAdditionalStep, 0.0))
            iCountOfElements++;

         if (m_iCountMultiplier > 1)
            iCountOfElements *= m_iCountMultiplier;

         return iCountOfElements;
      }
      //--------------------------------------
      private bool RefreshSnapParameters(out Curve3d segm, out Vector3d vNormal)
      {
         segm = null;
         vNormal = Vector3d.Identity;

         RfBarInstance rfBar = SourceRfBar;
         if (rfBar == null || !rfBar.IsSection)
            return false;

         RfBarSnapParameter sp = rfBar.SnapParameter;

         if (sp.IsNull)
            return false;

         Point3d ptSnapStart;

         if (!sp.CalculatePoint(out ptSnapStart, out vNormal, out segm))
            return false;

         Interval trInterval = segm.GetInterval();
         // When reversed, the bounds are swapped, so "Lower" is the end the distribution starts
         // from.
         if (m_bReverseTrajectory)
            trInterval.Set(trInterval.Upper, trInterval.Lower);

         // pathLength runs from the snap point to the far end, and the start offset runs from the
         // near end to the snap point.
         double paramIP = segm.GetClosestPointTo(ptSnapStart, KmUtil.Tol).Parameter;
         double pathLength = Math.Abs(segm.Length(trInterval.Upper, paramIP));

         // Uses the property, so the value is rounded and SyncGeometry runs, but the snap is not
         // moved. Moving it would feed back into the snap point this value came from.
         StartOffset = Math.Abs(segm.Length(trInterval.Lower, paramIP));

         // For example, a segment of 1000 with the snap at 200 and a step of 150 gives a
         // pathLength of 800, a StartOffset of 200 and floor(800/150) = 5 steps.
         int stepsCountOnPath = (int)Math.Floor(pathLength / FirstDiapason.StepLength);

         // An in-place bar takes exactly the number of steps that fit. Otherwise the count is only
         // lowered, never raised, when it would overrun the path.
         if (rfBar.InPlaceMode)
            FirstDiapason.StepsCount = stepsCountOnPath;
         else if (stepsCountOnPath < FirstDiapason.StepsCount)
            FirstDiapason.StepsCount = stepsCountOnPath;

         double diapLength = GetDiapasonsLength();
         // The end offset is what is left of pathLength after GetDiapasonsLength, clamped at zero
         // when the ranges overrun.
         EndOffset = Math.Max(pathLength - diapLength, 0.0);
         return true;
      }
      //--------------------------------------
      private void RefreshSourceObjectsGeometries()
      {
         if (!TryModify())
            return;

         m_listSourceObjectGeometries.Clear();

         McDbEntity dbEnt = SourceDbEntity;
         if (dbEnt != null)
         {
            if (!dbEnt.DocumentID.IsNull)
            {
               m_listSourceObjectGeometries.AddRange(dbEnt.Explode());

               Matrix3d m;
               GetECS(out m);
               Matrix3d scaling = Matrix3d.Scaling(DbEntity.DScale,
                                                   Point3d.Origin.TransformBy(m));
               m = m.PreMultiplyBy(scaling);
               Matrix3d tfm = m.Inverse();

               foreach (var g in m_listSourceObjectGeometries)
               {
                  g.TransformBy(tfm);
               }
            }
         }

         // cache elements contours
         m_listSourceObjectsContours.Clear();
         m_listSourceObjectsContours.AddRange(GetSourceOverlapContours());

         m_bGeomCacheIsOld = false;
      }
      //--------------------------------------
      private List<Polyline3d> GetSourceOverlapContours()
      {
         List<Polyline3d> resultContours = new List<Polyline3d>();

         RfBarInstance rfBar = SourceRfBar;
         if (rfBar == null)
            return resultContours;

         Matrix3d inversedTfm;
         GetInversedECS(out inversedTfm);

         Matrix3d barTfm;
         rfBar.GetECS(out barTfm);

         Matrix3d finalTfm = barTfm.PreMultiplyBy(inversedTfm);

         foreach (var cont in rfBar.Contours)
         {
            if (cont == null)
               continue;

            Polyline3d newCont = (Polyline3d)cont.Clone();

            // transform copy geometry to my wcs
            newCont.TransformBy(finalTfm);

            resultContours.Add(newCont);
         }

         return resultContours;
      }

      //-------------------------------------------
      public RfCalculationMode GetCalcMode()
      {
         RfBarInstance sourceBar = SourceRfBar;
         // With no bar the default is BySeparatePosition, the same mode GetElementsCountByCalcMode
         // uses when the bar is missing.
         if (sourceBar == null)
            return RfCalculationMode.BySeparatePosition;

         return sourceBar.GetCalculationMode();
      }
      //-------------------------------------------
      public bool GetUseInSpec()
      {
         RfBarInstance sourceBar = SourceRfBar;
         if (sourceBar == null)
            return false;

         return sourceBar.GetUseInSpecification();
      }
      //-------------------------------------------
      public string GetPartPosition()
      {
         RfBarInstance sourceBar = SourceRfBar;
         // Returns an empty string without a bar, while GetMarkName below returns a single space
         // for both a missing bar and an empty position.
         if (sourceBar == null)
            return "";

         return sourceBar.GetPartPosition();
      }
      //-------------------------------------------
      public string GetMarkName()
      {
         RfBarInstance bar = SourceRfBar;
         if (bar == null)
            return " ";

         string pos = bar.GetPartPosition();
         if (string.IsNullOrEmpty(pos))
            pos = " ";

         return pos;
      }
      //-------------------------------------------
      public int GetClosestBarIndexForCurrentProjection(Point3d point)
      {
         RfBarInstance rfBar = SourceRfBar;
         if (rfBar == null)
            return -1;

         Matrix3d tfm;
         GetECS(out tfm);

         Matrix3d tfmInversed = tfm.Inverse();

         // 0 - nan; 1 - section in axonometry; 2 - line orthogonal to section
         int idx = 0;

         if (rfBar.Projection == RfProjectionView.Section && Projection == RfProjectionView.Axonometry)
            idx = 1;
         else if (IsTrajectoryLinearAndPerpendicular())
         {
            Plane3d projPlane = GetPlaneForProjection(Projection);
            if (projPlane == null)
               return -1;

            LineSeg3d lineAlongTrajectory = (LineSeg3d)m_distributionTrajectoryGeom.LineSeg.Clone();
            lineAlongTrajectory.TransformBy(tfm);

            // A trajectory that crosses the projection plane has no usable in-plane layout, so
            // nothing is picked.
            if (!projPlane.IsParallelTo(lineAlongTrajectory))
               return -1;

            idx = 2;
         }

         if (idx == 0)
            return -1;

         // transform everything to TES
         Point3d sectionCenter = rfBar.GetSectionCenterWithTrimmedOffsetECS();
         List<Matrix3d> cnvMatrics = GetTrajectoryDistributionMatrices(false);

         // in TES
         Point3d pt = point.TransformBy(tfmInversed);
         Point3d center = sectionCenter.TransformBy(tfmInversed);
         // In the line case the center's local X is set to zero before the matrices place it along
         // the trajectory.
         if (idx == 2)
            center = new Point3d(0.0, center.Y, center.Z);

         int iClosestBarIndex = -1;
         double currLength = double.MaxValue;
         for (int i = 0; i < cnvMatrics.Count; i++)
         {
            Point3d n = center.TransformBy(cnvMatrics[i]);
            double currDist = n.DistanceTo(pt);

            if (currDist < currLength)
            {
               iClosestBarIndex = i;
               currLength = currDist;
            }
         }

         return iClosestBarIndex;
      }
      //-------------------------------------------
      public bool GetBarParametersForCurrentProjection(int idx, out Point3d center, out double radius)
      {
         center = Point3d.Origin;
         radius = 0.0;

         if (idx < 0)
            return false;

         RfBarInstance rfBar = SourceRfBar;
         if (rfBar == null)
            return false;

         Matrix3d tfm;
         GetECS(out tfm);

         Matrix3d tfmInversed = tfm.Inverse();


         // 0 - nan; 1 - section in axonometry; 2 - line orthogonal to section
         int op = 0;

         if (rfBar.Projection == RfProjectionView.Section && Projection == RfProjectionView.Axonometry)
            op = 1;
         else if (IsTrajectoryLinearAndPerpendicular())
         {
            Plane3d projPlane = GetPlaneForProjection(Projection);
            if (projPlane == null)
               return false;

            LineSeg3d lineAlongTrajectory = (LineSeg3d)m_distributionTrajectoryGeom.LineSeg.Clone();
            lineAlongTrajectory.TransformBy(tfm);

            if (!projPlane.IsParallelTo(lineAlongTrajectory))
               return false;

            op = 2;
         }

         if (op == 0)
            return false;


         radius = rfBar.Radius;

         List<Matrix3d> cnvMatrics = GetTrajectoryDistributionMatrices(false);
         if (cnvMatrics.Count == 0)
            return false;

         Point3d sectionCenter = rfBar.GetSectionCenterWithTrimmedOffsetECS();
         // in TES
         Point3d sc = sectionCenter.TransformBy(tfmInversed);
         if (op == 2)
            sc = new Point3d(0.0, sc.Y, sc.Z);

         // An index past the end is clamped to the last element. For example, idx 7 with 5
         // matrices uses index 4.
         idx = Math.Min(idx, cnvMatrics.Count - 1);

         center = sc.TransformBy(cnvMatrics[idx]);
         // The center is computed in trajectory space and taken back to world space through the
         // ECS.
         center = center.TransformBy(tfm);

         return true;
      }
      //-------------------------------------------
      public bool SetReverseTrajectroy(bool value)
      {
         if (value == m_bReverseTrajectory)
            return false;

         if (!TryModify())
            return false;

         m_bReverseTrajectory = value;
         // The property setter also raises GeometryChanged.
         GeomCacheIsOld = true;

         if (ContainsSnapSection() == false)
         {
            Curve3d distributionTrajectory = TrajectoryCurve;
            if (distributionTrajectory != null)
               distributionTrajectory.ReverseParam();

            if (SetTrajectoryGeometry(distributionTrajectory, true))
            {
               // Одиночная деталь по траектории
               Vector3d vect = distributionTrajectory.StartPoint - distributionTrajectory.EndPoint;

               // Фоновый объект нужно верить преобразовать
               // В случае с сечением обработка идет через привязку.
               McDbEntity dbObjInDistr = SourceDbEntity;
               if (dbObjInDistr != null)
                  dbObjInDistr.Transform(Matrix3d.Displacement(vect));


               UpdateVisibleTrajectoryGeometry();
            }
         }

         return true;
      }
      //-------------------------------------------
      public bool SetUseInSpec(bool val)
      {
         RfBarInstance sourceBar = SourceRfBar;
         if (sourceBar == null)
            return false;

         return sourceBar.SetUseInSpecification(val);
      }
      //-------------------------------------------
      public bool SetCalcMode(RfCalculationMode val)
      {
         RfBarInstance sourceBar = SourceRfBar;
         if (sourceBar == null)
            return false;

         return sourceBar.SetCalculationMode(val);
      }
      //-------------------------------------------
      public bool SetPartPosition(string val)
      {
         RfBarInstance sourceBar = SourceRfBar;
         if (sourceBar == null)
            return false;

         return sourceBar.SetPartPosition(val);
      }
      //---------------------------------------
      public bool SetVerticalDisplacement(double value)
      {
         // Comparison uses Util.FEQ, so changes within its tolerance are ignored.
         if (Util.FEQ(m_rVerticalDisplacement, value))
            return false;

         if (!TryModify())
            return false;

         m_rVerticalDisplacement = value;

         // если сдвиг в схеме!=0, схема не отображается
         if (Util.FNE(m_rVerticalDisplacement, 0.0) && m_presentationMode == RfPresentationMode.Schematic)
            SetPresentationMode(RfPresentationMode.FullView);

         m_StateFlags |= RfStateFlags.GeometryChanged;
         return true;
      }
      //---------------------------------------
      public bool SetTrajectoryByType(RfDistributionTrajectoryType trajectoryType)
      {
         // Installs an empty line or polyline of the chosen kind. Any other type returns false
         // without changes.
         if (trajectoryType == RfDistributionTrajectoryType.Line)
            return SetTrajectoryGeometry(new LineSeg3d());
         else if (trajectoryType == RfDistributionTrajectoryType.Polyline)
            return SetTrajectoryGeometry(new Polyline3d());

         return false;
      }
      //---------------------------------------
      public bool SetTrajectoryGeometry(Curve3d curve)
      {
         return SetTrajectoryGeometry(curve, false);
      }
      //---------------------------------------
      public bool SetTrajectoryGeometry(Curve3d curve, bool bForceUpdateTfm)
      {
         if (curve == null)
            return false;

         Curve3d distributionTrajectory = TrajectoryCurve;

         bool bEquals = false;
         if (distributionTrajectory != null)
            bEquals = distributionTrajectory.IsEqualTo(curve);

         if (bForceUpdateTfm || !bEquals)
            InitTfmByCurve(curve);

         if (bEquals)
            return false;

         if (!TryModify())
            return false;

         Matrix3d tfmInversed;
         GetInversedECS(out tfmInversed);

         m_distributionTrajectoryGeom.Set(curve);
         m_distributionTrajectoryGeom.TransformBy(tfmInversed);

         GeomCacheIsOld = true;
         m_StateFlags |= RfStateFlags.GeometryChanged;
         return true;
      }
      //-------------------------------------------
      public bool SetObjectToDistribution(McObjectId id)
      {
         // Rejects ids that IsAcceptableObject refuses and the id already in use. source is
         // dereferenced without a null check, so acceptance has to guarantee an entity.
         if (!IsAcceptableObject(id) || m_sourceObjId == id)
            return false;

         if (!TryModify())
            return false;

         McDbEntity source = id.GetObjectOfType<McDbEntity>();
         source.AddReactor(this.ID, true);
         // The source stays visible only in SourceObject presentation and is hidden in every other
         // mode.
         source.Visibility = (m_presentationMode == RfPresentationMode.SourceObject) ? 1.0 : 0.0;
         m_sourceObjId = id;

         // The distribution copies the source's layer, color, line weight and line type.
         DbEntity.Layer = source.Layer;
         DbEntity.Color = source.Color;
         DbEntity.LineWeight = source.LineWeight;
         DbEntity.LineTypeName = source.LineTypeName;

         RefreshSourceObjectsGeometries();

         AttachObjectNodeToSourceBarInsertion(false);

         KmViewInstance viewInst = HostViewInst;
         // Passes a changes flag to the host view's entity.
         if (viewInst != null)
            viewInst.DbEntity.AddChangesFlags(256u);

         return true;
      }
      //-------------------------------------------
      public bool SetCountMultiplier(int value)
      {
         // Values below one and repeats are refused. Unlike the other setters, this one raises no
         // state flag.
         if (value < 1)
            return false;

         if (value == m_iCountMultiplier)
            return false;

         if (!TryModify())
            return false;

         m_iCountMultiplier = value;

         return true;
      }
      //-------------------------------------------
      public bool SetRangesCount(int value)
      {
         if (value < 1 || value == RangesCount)
            return false;

         if (!TryModify())
            return false;

         List<RfRange> newRangesList = new List<RfRange>();

         ResetMarkNoteSegments();

         if (value < RangesCount)
         {
            int delta = RangesCount - value;

            for (int i = 0; i < delta; i++)
            {
               int idxLast = m_listRanges.Count - 1;

               RfRange curRange = m_listRanges[idxLast];
               m_listRanges.RemoveAt(idxLast);

               curRange.OnErase();
            }
         }
         else
         {
            int delta = value - RangesCount;

            for (int i = 0; i < delta; i++)
            {
               RfRange curRange = new RfRange(this);
               curRange.StepsCount = 10;

               m_listRanges.Add(curRange);
               newRangesList.Add(curRange);
            }
         }

         foreach (var range in newRangesList)
         {
            range.RebuildMarkNote();
            range.RebuildRangeObject();
         }

         m_StateFlags |= RfStateFlags.GeometryChanged;
         SyncGeometry();
         return true;
      }
      //-------------------------------------------
      public bool SetPresentationMode(RfPresentationMode value)
      {
         if (value == m_presentationMode)
            return false;

         // Schematic is allowed only for a straight perpendicular trajectory with zero vertical
         // shift; otherwise the call returns false with nothing changed.
         if (value == RfPresentationMode.Schematic)
         {
            if (!IsTrajectoryLinearAndPerpendicular())
               return false;

            if (Util.FNE(VerticalDisplacement, 0.0))
               return false;
         }

         if (!TryModify())
            return false;

         m_presentationMode = value;
         RebuildVisibleTrajectoryGeometry();

         // Every range rebuilds its object for the new mode, not only the ranges that were added.
         foreach (var dia in m_listRanges)
            dia.RebuildRangeObject();

         ResetMarkNoteSegments();

         // After the segment reset, only a Comb note is flagged for rebuilding.
         if (m_markNoteType == RfDistributionMarkType.Comb)
            m_StateFlags |= RfStateFlags.MarkNoteChanged;

         m_StateFlags |= RfStateFlags.GeometryChanged;

         return true;
      }
      //----------------------------------------
      public bool SetAdditionalStep(double value)
      {
         if (Util.FEQ(value, m_rAdditionalStep))
            return false;

         if (!TryModify())
            return false;

         m_rAdditionalStep = value;
         m_StateFlags |= RfStateFlags.GeometryChanged;

         SyncGeometry();
         return true;
      }
      //-------------------------------------------
      public bool SetStartOffset(double value, bool bApplyToSnap)
      {
         // Rounding to two decimals happens before both checks; for example, 12.3456 becomes
         // 12.35. A negative value or one equal to the stored value within tolerance returns
         // false.
         value = Math.Round(value, 2);

         if (Util.FLT(value, 0.0))
            return false;

         if (Util.FEQ(value, m_rStartOffset))
            return false;

         if (!TryModify())
            return false;

         if (bApplyToSnap)
         {
            RfBarInstance rfBar = SourceRfBar;
            if (rfBar != null)
            {
               double offset = value;
               // The snap distance is signed by direction, so a reversed trajectory gets the
               // negated offset.
               if (m_bReverseTrajectory)
                  offset = -value;

               rfBar.SetSnapDistance(offset);
            }
         }

         m_rStartOffset = value;
         m_StateFlags |= RfStateFlags.GeometryChanged;

         SyncGeometry();
         return true;
      }
      //---------------------------------------
      public bool SetEndOffset(double value)
      {
         // Uses the same rounding and checks as SetStartOffset but never touches the snap.
         value = Math.Round(value, 2);

         if (Util.FLT(value, 0.0))
            return false;

         if (Util.FEQ(value, m_rEndOffset))
            return false;

         if (!TryModify())
            return false;

         m_rEndOffset = value;
         m_StateFlags |= RfStateFlags.GeometryChanged;

         SyncGeometry();
         return true;
      }
      //---------------------------------------
      public bool SetRotatePerpendiculary(bool value)
      {
         if (m_bRotatePerpendicularly == value)
            return false;

         if (!TryModify())
            return false;

         m_bRotatePerpendicularly = value;
         m_StateFlags |= RfStateFlags.GeometryChanged;
         return true;
      }
      //-------------------------------------
      private void SetSourceObjectVisibility(double rVisibility)
      {
         McDbEntity ent = SourceDbEntity;
         if (ent == null)
            return;

         // Writes the entity only when the visibility differs within tolerance.
         if (Util.FEQ(ent.Visibility, rVisibility))
            return;

         ent.Visibility = rVisibility;
      }
      //-------------------------------------
      public bool SetShowDimensions(bool value)
      {
         if (value == m_bShowDimensions)
            return false;

         if (!TryModify())
            return false;

         m_bShowDimensions = value;
         m_StateFlags |= RfStateFlags.GeometryChanged;
         return true;
      }
      //---------------------------------------
      public bool SetShowSchematicBorders(bool value)
      {
         if (value == m_bShowSchematicBorders)
            return false;

         if (!TryModify())
            return false;

         m_bShowSchematicBorders = value;

         // тут никаких флагов о перестроении не надо, тк возможно сама отрисовка
         // должна перестроиться, а геометрия осталась без изменений

         return true;
      }
      //-------------------------------------
      public bool SetMarkFlags(RfDistributionMarkFlags value)
      {
         // Mark flags and the note type (below) raise only MarkNoteChanged and leave the geometry
         // flag alone.
         if (value == m_markFlags)
            return false;

         if (!TryModify())
            return false;

         m_markFlags = value;

         m_StateFlags |= RfStateFlags.MarkNoteChanged;
         return true;
      }
      public bool SetMarkNoteType(RfDistributionMarkType value)
      {
         if (value == m_markNoteType)
            return false;

         if (!TryModify())
            return false;

         m_markNoteType = value;

         m_StateFlags |= RfStateFlags.MarkNoteChanged;
         return true;
      }
      //---------------------------------------
      public bool SetParametersFromOldDistrib(Pelvira.ReinforcementsObsolete.McOrfDistribution oldDistr)
      {
         if (oldDistr == null)
            return false;

         RfUtil.CopyDbEntity(oldDistr.DbEntity, this.DbEntity);
         // фиксим масштаб в 1, тк он становится не нужен
         // поэтому и сама схема не должна его знать
         this.DbEntity.DScale = 1.0;

         Polyline3d oldTrajectory = null;
         // A zero-length trajectory is replaced by its part from 0 to DistributionLength.
         if (Util.FLE(oldDistr.Trajectory.Length, 0.0))
            oldTrajectory = oldDistr.Trajectory.GetPartOfTrajectory(0.0, oldDistr.DistributionLength);
         else
            oldTrajectory = oldDistr.Trajectory.Trajectory;

         if (!oldDistr.IsForwardTrajectoryDirection)
            oldTrajectory.ReverseParam();

         // A one-segment polyline is stored as that segment, so checks that need a straight
         // trajectory can accept it.
         if (oldTrajectory.Segments.Count == 1)
            SetTrajectoryGeometry(oldTrajectory.Segments[0]);
         else
            SetTrajectoryGeometry(oldTrajectory);

         RotatePerpendiculary = oldDistr.IsObjectsPerpToTraj;
         StartOffset = oldDistr.LeftIndent;
         EndOffset = oldDistr.RightIndent;

         SetRangesCount(oldDistr.RangeCount);

         SetAdditionalStep(oldDistr.ReducedInterval);

         Presentation = oldDistr.ViewMode.ToPresentationMode();
         ShowSchematicBorders = oldDistr.IsSketchBordersEnabled;

         for (int i = 0; i < m_listRanges.Count; i++)
         {
            RfRange dist = m_listRanges[i];
            dist.SetElementsCount(oldDistr.GetCount(i));
            dist.SetStepLength(oldDistr.GetInterval(i));
            // The first range gets no margin, since its start is governed by StartOffset.
            if (i > 0)
               dist.SetMargin(oldDistr.GetIndent(i));
         }

         SetShowDimensions(oldDistr.IsDimsEnabled);

         SetMarkFlags(oldDistr.MarkType.ToMarkFlags());
         SetMarkNoteType(oldDistr.NoteType.ToMarkType());

         return true;
      }
      //-------------------------------------
      public bool ChangeView(KmViewInstance viewInst)
      {
         // Delegates to SetHostView and returns its result.
         return SetHostView(viewInst);
      }
   }
}
