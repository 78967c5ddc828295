/*
 * Defines a drawing entity for a frame of reinforcement bars. The frame holds an ordered list of
 * ranges, each a run of equal steps with a margin, plus a placement transform and a link to a host
 * view. Creation runs PlaceObject: it adds the entity to the document, lets the user drag it
 * through a nested placement mode, registers it in the project's working group and then attaches
 * it to the view found at its origin. The range, step, length and margin setters call TryModify
 * before changing state and then raise the GeometryChanged flag. Flags, transform and ranges are
 * written and read as one versioned stream block, with each range in its own nested block.
 */
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Runtime;
using System;
using System.Collections.Generic;
using System.Linq;
using static Pelvira.DatabaseServices.InputJig;
using static Pelvira.Util;

using MyResources = McKM.Resources.Strings;

namespace McKM
{
  /// <summary>Объект "Фрейм арматурных стержней".</summary>
  [CustomEntity("{3E303B2B-4427-47D5-BC97-322E9F0FB09E}", "RfFrameInstance", "McKM.Resources.Strings.resources/RfFrameClsName")]
  public class RfFrameInstance : McOverlappedBase, IMcDynamicProperties, IRfGenericObjInst
  {
    /// <summary>
    /// Ranges in order. A range's position in this list defines its IsFirst, IsLast, Index and
    /// neighbours, and the constructor starts the list with one range.
    /// </summary>
    private readonly List<RfRange> m_listRanges = new List<RfRange>();
    /// <summary>
    /// Placement transform built up by OnTransform. GetECS applies scaling by DScale on top of it.
    /// </summary>
    private Matrix3d m_tfm = Matrix3d.Identity;
    /// <summary>
    /// Cached id of the host view. It stays null until SetHostView stores an id or HostViewInst
    /// finds one in the project.
    /// </summary>
    private McObjectId m_IdHostView = McObjectId.Null;
    /// <summary>
    /// Bar template created in the constructor with direct overlay mode. It is not part of the
    /// stream written by write.
    /// </summary>
    private RfBarInstance m_rfBarTemplate;
    /// <summary>
    /// State bits saved by write. Setters OR in GeometryChanged.
    /// </summary>
    private RfStateFlags m_StateFlags;
    /// <summary>
    /// True only while PlaceObject runs.
    /// </summary>
    private bool m__bInPlaceMode;

    public bool InPlaceMode => m__bInPlaceMode;
    /// <summary>
    /// Setting the count goes through SetRangesCount, so values below 1 or equal to the current
    /// count are ignored.
    /// </summary>
    public int RangesCount { get => m_listRanges.Count; set => SetRangesCount(value); }

    /// <summary>Родительская группа</summary>
    public KmGroup HostGroup => null;

    /// <summary>Родительский вид</summary>
    public KmViewInstance HostViewInst
    {
      get
      {
        // Lazy lookup: the project is searched only when no id is cached and the entity already
        // has an ID. A found id is then cached.
        if (m_IdHostView.IsNull)
        {
          var viewId = this.ID;
          if (!viewId.IsNull)
          {
            if (RfUtil.TryGetProjectHostView(DbEntity, out var hostViewId))
            {
              m_IdHostView = hostViewId;
            }
          }
        }
        // Yields null when the id is null or the object is not a view instance.
        return m_IdHostView.GetObject() as McEntity as KmViewInstance;
      }
    }

    public RfFrameInstance() : this(CreateObjectFlags.None, Pelvira.Constants.ObjectOverlays.OverlayModeEnum.Overlayed2D) { }
    public RfFrameInstance(CreateObjectFlags flags) : this(flags, Pelvira.Constants.ObjectOverlays.OverlayModeEnum.Overlayed2D) { }
    /// <summary>
    /// Both shorter constructors delegate here, using 2D overlay mode.
    /// </summary>
    public RfFrameInstance(CreateObjectFlags flags, Pelvira.Constants.ObjectOverlays.OverlayModeEnum mode) : base(mode)
    {
      m_rfBarTemplate = new RfBarInstance(CreateObjectFlags.FlagCreateNonDefault, Pelvira.Constants.ObjectOverlays.OverlayModeEnum.Direct);
      // Starts with one range of 10 steps. This works because the list is still empty, so 1
      // differs from RangesCount 0.
      SetRangesCount(1);

      // Default creation copies the scale and measure scale from the current style. Non-default
      // creation keeps the entity's own values.
      if ((flags & CreateObjectFlags.FlagCreateNonDefault) == 0)
      {
        DbEntity.Scale = McObjectManager.CurrentStyle.Scale;
        DbEntity.DScale = McObjectManager.CurrentStyle.MeasureScale;
      }
    }

    /// <summary>
    /// Attaches the frame to a view. A null view detaches only while the object is being copied;
    /// otherwise it returns false. If the frame already sits in the same view, nothing changes.
    /// Otherwise the frame is removed from the old view's list, the new id is stored, and the frame
    /// is added to the new view's list.
    /// </summary>
    public bool SetHostView(KmViewInstance viewInst)
    {
      if (viewInst == null)
      {
        if (!KmMain.IsObjectInCopyProcessing(ID))
        {
          return false;
        }
        //------------------------------------------------------
        TryModify();
        m_IdHostView = McObjectId.Null;
        return true;
      }

      KmViewInstance oldViewInst = HostViewInst;
      KmView viewNew = viewInst.KmV;

      if (oldViewInst != null && oldViewInst.ID == viewInst.ID)
      {
        // The frame counts as already registered when the view has no KmV, or when KmV reports the
        // project node as contained.
        if (viewNew == null || viewNew != null && viewNew.ContainsInsertion(DbEntity.ProjectNode) > 0)
        {
          return true;
        }
      }

      if (!TryModify())
      {
        return false;
      }

      //------------------------------------------------------
      if (oldViewInst != null)
      {
        oldViewInst.KmV?.RemoveKmObjectById(ID, oldViewInst);
      }

      m_IdHostView = viewInst.ID;
      viewNew?.AddKmObjectById(ID);

      return true;
    }

    /// <summary>
    /// Grows or shrinks the list from its end. Example: setting 3 ranges to 1 removes index 2 and
    /// then index 1, calling OnErase on each. Setting 1 to 3 appends two ranges of 10 steps.
    /// </summary>
    public bool SetRangesCount(int value)
    {
      if (value < 1 || value == RangesCount)
      {
        return false;
      }

      if (!TryModify())
      {
        return false;
      }

      var newRanges = new List<RfRange>();
      if (value < RangesCount)
      {
        var delta = RangesCount - value;
        for (int i = 0; i < delta; i++)
        {
          // Recomputed on each pass, because the list shrinks by one per iteration.
          int last = m_listRanges.Count - 1;
          RfRange rng = m_listRanges[last];
          m_listRanges.RemoveAt(last);

          rng.OnErase();
        }
      }
      else
      {
        var delta = value - RangesCount;
        for (int i = 0; i < delta; i++)
        {
          var newRange = new RfRange(this);
          newRange.StepsCount = 10;

          m_listRanges.Add(newRange);
          newRanges.Add(newRange);
        }
      }
      m_StateFlags |= RfStateFlags.GeometryChanged;
      return true;
    }

    /// <summary>
    /// Returns the placement transform with a uniform scale of 1/DScale applied after it, about its
    /// own origin. Example: with DScale 2, local lengths are halved while the origin stays fixed.
    /// </summary>
    public override bool GetECS(out Matrix3d tfm)
    {
      tfm = m_tfm;

      Point3d o = default;
      Vector3d vx = default, vy = default, vz = default;
      m_tfm.GetCoordinateSystem(ref o, ref vx, ref vy, ref vz);

      var objScaleMatrix = Matrix3d.Scaling(1.0 / DbEntity.DScale, o);
      tfm = tfm.PreMultiplyBy(objScaleMatrix);

      return true;
    }

    /// <summary>
    /// Keeps InPlaceMode true for the whole placement run.
    /// </summary>
    public override hresult PlaceObject()
    {
      m__bInPlaceMode = true;

      hresult retVal = _PlaceObject();

      m__bInPlaceMode = false;

      return retVal;
    }

    /// <summary>
    /// The entity must be in the document before the mode drags it. The mode erases it on cancel,
    /// and a null DocumentID afterwards is returned as failure. Only after that is the entity
    /// inserted into the RF working group and linked to a view.
    /// </summary>
    private hresult _PlaceObject()
    {
      if (!McObjectManager.Add2Document(DbEntity))
      {
        return hresult.e_Fail;
      }

      PropertyInpector.SetSource(this);

      var modeCreate = new FramePlacementMode(this);
      modeCreate.RunMode();

      if (DbEntity.DocumentID.IsNull)
      {
        return hresult.e_Fail;
      }

      var prj = KmProject.GetCurrent();
      var grp = prj.GetWorkingGroup(true, prj.CorrectProjType(KmProject.PrjType.RF));
      grp?.CreateRfObjInsertion(DbEntity);

      // обработка вида
      GetECS(out var tfm);
      // The frame's local origin, mapped to world space, picks the host view.
      var viewInst = RfUtil.OnEndSelectView(Point3d.Origin.TransformBy(tfm));
      SetHostView(viewInst);

      return hresult.s_Ok;
    }

    /// <summary>
    /// Every setter here checks this result. Because it returns true, those setters go ahead
    /// whenever their own value checks pass.
    /// </summary>
    public bool TryModify()
    {
      TryModify(0);
      return true;
    }

    public override hresult OnUpdate()
    {
      return base.OnUpdate();
    }

    /// <summary>
    /// Rebuilds the display from scratch: it clears the builder and contours, then draws each
    /// geometry with its own style, passing its 1-based position. The list holds one circle of
    /// radius 100 at the local origin in the XY plane.
    /// </summary>
    public override void OnDraw(GeometryBuilder dc)
    {
      if (dc == null)
      {
        return;
      }

      dc.Clear();
      this.Contours.Clear();

      dc.Is3d = false;
      var list = new List<EntityGeometry>();
      list.Add(new EntityGeometry(new CircArc3d(Point3d.Origin, Vector3d.ZAxis, 100)));
      if (list != null)
      {
        for (int j = 0; j < list.Count; j++)
        {
          var geom = list[j];
          dc.Color = geom.Color;
          dc.LineWidth = geom.Weight;
          dc.LineType = geom.LineType;
          dc.StrLineType = geom.LineTypeName;
          dc.LineTypeScale = geom.LineTypeScale;

          dc.DrawGeometry(geom, j + 1);
        }
      }
    }

    public override void OnTransform(Matrix3d tfm)
    {
      // Identity transforms are ignored, so they raise no modify request and no flag. Other
      // transforms are composed onto the stored one.
      if (!tfm.IsIdentity())
      {
        this.TryModify();
        m_tfm = m_tfm.PreMultiplyBy(tfm);

        // The geometry flag is set only for an entity that already has an ID.
        if (!ID.IsNull)
        {
          m_StateFlags |= RfStateFlags.GeometryChanged;
        }
      }
    }

    /// <summary>Диапазон</summary>
    public class RfRange : IMcStreamSerializable
    {
      /// <summary>Число шагов в диапазоне</summary>
      private int m_iStepsCount = 10;

      /// <summary>Длина шага</summary>
      private double m_rStepLength = 100;

      /// <summary>Отступ</summary>
      private double m_rMargin = 100;


      /// <summary>Общая длина диапазона</summary>
      public double Length => m_iStepsCount * m_rStepLength;
      /// <summary>
      /// True for the first range or any range with a non-zero margin. Such a range has one more
      /// element than steps; for example, 10 steps give 11 elements.
      /// </summary>
      public bool IsFirstOrHaveMargin => IsFirst || !FEQ(m_rMargin, 0);
      public int ElementsCount
      {
        get
        {
          int cnt = m_iStepsCount;
          if (IsFirstOrHaveMargin) cnt++;
          return cnt;
        }
      }

      /// <summary>Число шагов в диапазоне</summary>
      public int StepsCount { get => m_iStepsCount; set => SetStepsCount(value); }

      /// <summary>Длина шага</summary>
      public double StepLength { get => m_rStepLength; set => SetStepLength(value); }

      /// <summary>Отступ диапазона</summary>
      public double Margin { get => m_rMargin; set => SetMargin(value); }

      /// <summary>Первый ли диапазон в группе</summary>
      public bool IsFirst => m__frame.m_listRanges.IndexOf(this) == 0;

      /// <summary>Последний ли диапазон в группе</summary>
      public bool IsLast => m__frame.m_listRanges.IndexOf(this) == m__frame.m_listRanges.Count - 1;

      /// <summary>
      /// Neighbour found by list index, or null past either end.
      /// </summary>
      public RfRange NextDiapason
      {
        get
        {
          var id = Index + 1;
          if (id >= m__frame.m_listRanges.Count) return null;
          return m__frame.m_listRanges[id];
        }
      }

      public RfRange PreviousDiapason
      {
        get
        {
          var id = Index - 1;
          if (id < 0) return null;
          return m__frame.m_listRanges[id];
        }
      }

      /// <summary>
      /// Linear search. Returns -1 if the range is no longer in the frame's list.
      /// </summary>
      public int Index => m__frame.m_listRanges.IndexOf(this);

      private RfFrameInstance m__frame;

      internal RfRange(RfFrameInstance frame)
      {
        if (frame == null)
        {
          KmUtil.DbgErrMsg("frame is null");
        }
        m__frame = frame;
      }

      /// <summary>
      /// Inverse of ElementsCount: subtracts the extra element for a first or margined range.
      /// Example: a first range set to 11 elements gets 10 steps. Setting such a range to 0
      /// elements gives -1 steps, which SetStepsCount rejects.
      /// </summary>
      public bool SetElementsCount(int value)
      {
        if (value < 0 || value == ElementsCount)
        {
          return false;
        }

        var newStepsCount = value;
        if (IsFirstOrHaveMargin)
        {
          newStepsCount--;
        }

        return SetStepsCount(newStepsCount);
      }

      /// <summary>
      /// Zero steps is accepted. Negative or unchanged values return false without touching the
      /// frame.
      /// </summary>
      public bool SetStepsCount(int value)
      {
        if (value < 0 || value == m_iStepsCount)
        {
          return false;
        }

        if (!m__frame.TryModify())
        {
          return false;
        }

        m_iStepsCount = value;
        m__frame.m_StateFlags |= RfStateFlags.GeometryChanged;

        return true;
      }

      public bool SetStepLength(double value)
      {
        // Step length must be strictly positive. The comparisons use the tolerant FLE and FEQ
        // helpers.
        if (FLE(value, 0) || FEQ(value, m_rStepLength))
        {
          return false;
        }

        if (!m__frame.TryModify())
        {
          return false;
        }

        m_rStepLength = value;
        m__frame.m_StateFlags |= RfStateFlags.GeometryChanged;

        return true;
      }

      public bool SetMargin(double value)
      {
        // Margin may be zero, which takes the extra element away from a non-first range.
        if (FLT(value, 0) || FEQ(value, m_rMargin))
        {
          return false;
        }

        if (!m__frame.TryModify())
        {
          return false;
        }

        m_rMargin = value;
        m__frame.m_StateFlags |= RfStateFlags.GeometryChanged;

        return true;
      }

      /// <summary>
      /// Reads the fields in the same order write puts them. Only block version 1 is accepted.
      /// </summary>
      public hresult read(McStream S)
      {
        // Чтение версии
        short tmpVer, objVer;
        if (!S.GetVersion(out tmpVer, out objVer))
        {
          return hresult.e_Fail;
        }

        // Проверка версии
        if (tmpVer != 1)
        {
          return hresult.e_Fail;
        }

        S.GetInt(out m_iStepsCount);
        S.GetDouble(out m_rStepLength);
        S.GetDouble(out m_rMargin);

        // тестирование чтения 
        S.ReadVersionBlockEnd();

        return hresult.s_Ok;
      }

      public hresult write(McStream S)
      {
        // Writes block version 1, sub-version 0, then steps, step length and margin.
        S.PutVersion(1, 0);

        S.PutInt(m_iStepsCount);
        S.PutDouble(m_rStepLength);
        S.PutDouble(m_rMargin);

        S.WriteVersionBlockEnd();

        return hresult.s_Ok;
      }

      public bool SupportMcStreamSerialization()
      {
        return true;
      }

      internal void OnErase()
      {
      }
    }

    //Режим создания нового изделия
    private class FramePlacementMode
    {
      private RfFrameInstance m_frame;
      private InputJig m_jig;

      public FramePlacementMode(RfFrameInstance frame)
      {
        m_frame = frame;
        m_jig = new InputJig();
      }

      public void RunMode()
      {
        _RunMode();
      }

      /// <summary>
      /// Excludes the frame itself from the jig's picking, then prompts for a point while
      /// OnMouseMove drags the frame. Cancel erases the entity, which makes _PlaceObject return
      /// failure.
      /// </summary>
      private void _RunMode()
      {
        List<McObjectId> list = new List<McObjectId>();
        list.Add(m_frame.ID);
        m_jig.ExcludeObjects(list);
        m_jig.OnCommand = null;
        m_jig.MouseMove = OnMouseMove;

        InputResult res = m_jig.GetPoint(MyResources.SpecifyFirstPoint);

        if (res.Result == InputResult.ResultCode.Cancel)
        {
          m_frame.DbEntity.Erase();
          return;
        }
        else if (res.Result == InputResult.ResultCode.Normal)
        {
          // По каким то причинам не был скопирован поток ввода, будем вручную удалять объект
          m_frame.DbEntity.Erase();
          return;
        }
      }

      /// <summary>
      /// Moves the frame so that its origin follows the cursor. The displacement is the cursor
      /// point minus the current origin, and the entity is redrawn after each move.
      /// </summary>
      private void OnMouseMove(Object sender, InputEventArgs e)
      {
        Matrix3d ecs;
        m_frame.GetECS(out ecs);
        Point3d o = default;
        Vector3d vx = default, vy = default, vz = default;
        ecs.GetCoordinateSystem(ref o, ref vx, ref vy, ref vz);

        Vector3d vec = e.Point - o;

        m_frame.DbEntity.Transform(Matrix3d.Displacement(vec));
        m_frame.DbEntity.Update();
      }
    }

    #region IMcStreamSerializable

    /// <summary>
    /// Restores flags, transform and ranges in the order write uses. The range list is cleared and
    /// rebuilt from the stream count, replacing the range made by the constructor.
    /// </summary>
    public override hresult read(McStream S)
    {
      // Чтение версии
      short tmpVer, objVer;
      if (!S.GetVersion(out tmpVer, out objVer))
      {
        return hresult.e_Fail;
      }

      // Проверка версии
      if (tmpVer != 1)
      {
        return hresult.e_Fail;
      }

      uint flags;
      S.GetUInt32(out flags);
      m_StateFlags = (RfStateFlags)flags;

      S.GetMatrix(ref m_tfm);

      int count;
      S.GetInt(out count);
      m_listRanges.Clear();
      for (int i = 0; i < count; i++)
      {
        var rng = new RfRange(this);
        rng.read(S);
        m_listRanges.Add(rng);
      }

      // тестирование чтения 
      S.ReadVersionBlockEnd();

      return hresult.s_Ok;
    }

    public override hresult write(McStream S)
    {
      // Block version 1: flags as uint, the transform, the range count, then one nested block per
      // range.
      S.PutVersion(1, 0);

      S.PutUInt32((uint)m_StateFlags);

      S.PutMatrix(m_tfm);

      S.PutInt(m_listRanges.Count);
      for (int i = 0; i < m_listRanges.Count; i++)
      {
        m_listRanges[i].write(S);
      }

      S.WriteVersionBlockEnd();

      return hresult.s_Ok;
    }

    public override bool SupportMcStreamSerialization()
    {
      return true;
    }

    #endregion IMcStreamSerializable

    #region IRfGenericObjInst

    /// <summary>
    /// Interface members: no meta object is returned, and view changes are refused.
    /// </summary>
    public RfMetaObject GetRfMetaObj() => null;
    public bool ChangeView(KmViewInstance viewInst) => false;

    // derived from McEntity
    public McDbEntity GetDbEntity() => DbEntity;

    #endregion IRfGenericObjInst

    #region IMcDynamicProperties
    /// <summary>
    /// Reports an empty property list and sets exclusive to true.
    /// </summary>
    public ICollection<McDynamicProperty> GetProperties(out bool exclusive)
    {
      exclusive = true;
      return new List<McDynamicProperty>();
    }

    public McDynamicProperty GetProperty(string name)
    {
      return null;
    }
    #endregion IMcDynamicProperties
  }
}
