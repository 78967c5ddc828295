/*
 * Draws a plate in a drawing and handles its editing and its links to other objects. OnDraw picks
 * one of three paths: colours on the solid body in 3D, an exact projection of the 3D model, or the
 * plate's own 2D geometry. A 2D plate is placed through GetECS, whose matrix comes from m_tfm
 * scaled by 1/DbEntity.DScale; OnDraw, ModifyContour, the grip methods and the param/point methods
 * all convert through it. OnGetParamAtPoint and OnGetPointAtParam share one encoding of snap
 * params. OnEdit runs the edit dialog inside an undo point and rolls back when the result is
 * invalid or escaped. OnUpdate, OnErase and OnTransform keep the host view, the meta plate and the
 * mark note in step.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Pelvira;
using Pelvira.Geometry;
using McUnits;
using System.Windows;
using System.Windows.Controls;
using McKM.UI.ViewModels;
using McKM.UI.Views;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.Mc3D;
using Multicad.ApplicationServices;
using Pelvira.Services;
using static Pelvira.Mc3D.KmMarkGenerator;
using Renlelia.GUI.Controls.McsPropertyGrid.Secondary;
using static Pelvira.ApplicationServices.McContext;
using Pelvira.Symbols;
using static McKM.KmPlate;
using static McKM.KmPlateInstance;
using Pelvira.DataServices;

namespace McKM
{
  using MIRes = McKM.Resources.Strings;
  using MIConstValues = McKM.Resources.Strings.ConstValues;

  using static RfUtil;
  using static CommonConstValues;

  public partial class KmPlateInstance : McOverlappedBase, I3dQueryable, IMcDynamicProperties, IAreaObject,
                                        IKmGenericObjInst, IGenericObjInst, IKmObjectWithSolidBody, IMcParameterRedefinitions, IKmPlate
  {
    /// <summary>
    /// Fills the geometry builder from the 3D model's projection, then records the outer contour of
    /// that projection so overlap logic can use it.
    /// </summary>
    void OnDrawExactProjection(GeometryBuilder dc)
    {
      int igs = 0;
      // 1d - gross geometry outer border.
      List<EntityGeometry> entGeoms = null;
      // Each projected entity keeps its own colour, line type and weight and gets the next
      // consecutive marker from igs.
      Get2dProjectionFrom3dModel(out entGeoms);
      foreach (var geom in entGeoms)
      {
        dc.Color = geom.Color;
        dc.LineType = geom.LineType;
        dc.LineWidth = geom.Weight;
        dc.DrawGeometry(geom, igs++);
      }

      // 2d - contour for overlapping
      entGeoms = HostViewInst.Get2dProjectionFrom3dModel(ID, true);
      // Outer contour of the projection that the host view returns for this plate's ID, found with
      // tolerance KmUtil.dTol; a null result just means no overlap contour is stored.
      var plCont = new ContourBuilder().GetOuterContour(entGeoms, KmUtil.dTol);
      if (plCont != null)
      {
        GetECS(out var mtxEcs);
        // The ECS inverse takes the world contour into the plate's local system before it is
        // stored in Contours.
        plCont = plCont.TransformBy(mtxEcs.Inverse()) as Polyline3d;
        Contours.Add(plCont); // Выставить в  McOverlappedBase                   
      }
    }

    public override void OnDraw(GeometryBuilder dc)
    {
      // A plate that is neither an in-place object nor hosted by a view draws nothing.
      if (!m__bInPlaceObject && HostViewInst == null) // проверка на принадлежность листу
        return;

      // Contours is rebuilt on every draw because OnDrawExactProjection appends to it; clearing
      // first keeps repeated draws from piling up stale contours.
      Contours.Clear(); //  Иногда почему-то сюда заходит неконсистентная копия пластины, которая потом приводит к зависанию в McPickContextSnapHook.SelectPointCaptured (в PickContext.SetContourProjections..)

      dc.Clear();
      dc.Is3d = Is3d;

      // ByObject defaults are set before any branch, so the 3D and projection paths start from the
      // same builder state.
      dc.Color = Constants.Colors.ByObject;
      dc.LineType = Constants.LineTypes.ByObject;
      dc.LineWidth = Constants.LineWeights.ByObject;

      if (Is3d)
      {
        ApplyColorsTo3dSolidBody(GetSolidBody());
        return;
      }

      if (Is2dExactProjection)
      {
        OnDrawExactProjection(dc);
        return;
      }

      // сheck shematic present type for assembly dspec view
      if (IsShematicPresentTypeInProj)
        return;

      int igs = 0;
      // Only a TwoArcsRadius plate seen from the top or bottom takes the curved top/bottom path;
      // every other combination goes through the start/end line branch below.
      bool bTopBottomView = m_contourType == KmContourType.TwoArcsRadius &&
              (m_viewSide == KmPlate.OrientationType.Bottom || m_viewSide == KmPlate.OrientationType.Top);
      List<EntityGeometry> geometries = MakePlateGeometry(true, !bTopBottomView);
      if (bTopBottomView)
      {
        // idxBound is the index of the central axes geometry in the list from MakePlateGeometry;
        // if the list is no longer than idxBound there are no axes to draw or remove.
        GetIdxPline4CurvedTopBottomPlate(out var idxBound, out var idx, out var ftag);
        bool bCentralAxesAllowed = geometries.Count > idxBound;

        // 1. Две взаимно перпендикулярные осевые через центр пластины. 
        // Выводим если есть флаг m_bMainCentralAxes
        if (m_bMainCentralAxes & bCentralAxesAllowed)
        {
          // The builder's line type, width, scale and colour are switched for the axes and
          // restored afterwards, so the loop below starts from the same state.
          var curColor = dc.Color;
          dc.LineType = 4;
          dc.Color = Constants.Colors.ByLineType;
          dc.LineTypeScale = DbEntity.Scale;
          dc.LineWidth = Constants.LineWeights.ByLineType;
          dc.DrawGeometry(geometries[idxBound], igs++);

          dc.LineWidth = Constants.LineWeights.ByObject;
          dc.LineType = 0;
          dc.LineTypeScale = 0.0;
          dc.Color = curColor;
        }

        // Извлекаем этот штрих-пунктирный контур из рассмотрения.
        if (bCentralAxesAllowed)
          geometries.RemoveAt(idxBound);

        // 2. Зелёный квадрат в точке разделения, выводим только для замкнутых криволинейных пластин.
        if (m_curvedType == CurvedType.PrimitiveClosed && m_commandID > 3)
        {
          var colorGreen = McEntityComboBox.ColorGreen;
          GetECS(out var mtxEcs);
          var curColor = dc.Color;
          dc.Color = colorGreen;
          // The marker square is 1.2 times the plate thickness; with m_rThickness = 10 its size
          // argument is 12, placed at m_splitPoint through the ECS.
          dc.DrawGeometry(SquareGeom(m_splitPoint, m_rThickness * 1.2, mtxEcs, colorGreen, true, true));
          dc.Color = curColor;
        }
      }
      else // This is not about draw of top/bottom plate!
      {
        // Uses geometries[0].Polyline, so this branch expects MakePlateGeometry to return at least
        // one entry with a polyline first.
        foreach (var geom in GetStartEndLinesForCurvedPlate(geometries[0].Polyline, m_viewSide))
        {
          dc.LineType = geom.LineType;
          dc.DrawGeometry(geom, igs++);
        }
        dc.LineType = 0;
      }

      // Hatches get the fixed marker 2000 and leave igs alone, so contour markers stay
      // consecutive; other geometry consumes igs in list order.
      foreach (var geom in geometries)
      {
        if (geom.GeometryType == EntityType.HATCH)
        {
          dc.LineWidth = 40;
          dc.Color = geom.Color;
          dc.LineWidth = geom.Weight;
          dc.LineType = geom.LineType;
          dc.LineTypeScale = geom.LineTypeScale;
          int igsTmp = 2000;
          dc.DrawGeometry(geom, igsTmp);

          // Builder properties return to ByObject after each hatch so the hatch's style does not
          // carry over to the next contour.
          dc.LineWidth = Constants.LineWeights.ByObject;
          dc.Color = Constants.Colors.ByObject;
          dc.LineType = Constants.LineTypes.ByObject;
        }
        else
        {
          dc.LineType = geom.LineType;
          dc.LineTypeScale = geom.LineTypeScale;
          dc.DrawGeometry(geom, igs++);
        }
      }
    }

    /// <summary>
    /// Collects the base dependencies, then lets the cutting service (when present) and the 3D
    /// implementation append their own to the same list.
    /// </summary>
    public override List<McObjectId> GetDependsOn(bool AutoReplaceSubentIdByParentId, bool RigidGeomDependsOnly)
    {
      List<McObjectId> depends = base.GetDependsOn(AutoReplaceSubentIdByParentId, RigidGeomDependsOnly);
      if (m_3dCuttingService != null) m_3dCuttingService.GetDependsOn(ref depends);
      m_3dImpl.AppendDependsOn(ref depends, AutoReplaceSubentIdByParentId, RigidGeomDependsOnly);
      return depends;
    }
    public override List<McObjectId> GetDependent()
    {
      List<McObjectId> dd = base.GetDependent();
      m_3dImpl.AppendDependent(ref dd);
      return dd;
    }

    //===============================
    // OnPersistentReactor
    //===============================
    public override void OnPersistentReactor(McDbObject ent, bool Erased)
    {
      // Base handling runs first; the cutting service only gets the event when the plate is in 3D
      // mode.
      base.OnPersistentReactor(ent, Erased);
      if (Is3d)
      {
        if (m_3dCuttingService != null)
          m_3dCuttingService.OnReactor(ent, Erased);
      }
      // Erasing the plate's mark note clears the note type and ID, inside a TryModify, so the
      // plate stops pointing at a deleted object.
      if (ent.ID == m_MarkNoteID && Erased)
      {
        TryModify(0u);
        MarkNoteType = KmObject.KmMarkNoteType.kNone;
        m_MarkNoteID = McObjectId.Null;
      }
    }

    //===============================
    // OnUpdate
    //===============================       
    public override hresult OnUpdate()
    {
      // The string form of the ID is cached once, the first time the object has a real ID.
      if (!ID.IsNull &&
        m__strID == null)
      {
        m__strID = ID.ToString();
      }

      m__bDumbObject = false;

      if (!ID.IsNull)
      {
        var hostView = HostViewInst;
        // The host view is redrawn after each update unless that host is a joint instance.
        if (hostView != null && !(hostView is KmJointInstance))
        {
          hostView.Redraw(false);
        }
      }

      hresult res = HRESULT.S_OK;
      if (Is3d)
      {
        // A pending rectangular contour recalculation runs in both modes, and its flag is cleared
        // so it runs once per request.
        if (m_bNeedRecalcRectContour)
        {
          MakeContourAsRect(false);
          m_bNeedRecalcRectContour = false;
        }
        // In 3D a geometry change rebuilds the solid body when one exists; the meta plate's cached
        // area is reset so it gets recomputed.
        if (m_bGeomChanged)
        {
          var body = GetSolidBody();
          if (body != null)
          {
            BuildSolidBody(body);
          }
          if (!ID.IsNull)
          {
            KmMetaPlate metaPlate = MetaPlate;
            if (metaPlate != null)
              metaPlate.ResetArea();
          }
        }
        res = HRESULT.S_OK;  // пусть будет, даже если данных о 3д плате еще нет - м.б. придется пересоздать            
      }
      else
      {
        if (m_bNeedRecalcRectContour)
        {
          MakeContourAsRect(false);
          m_bNeedRecalcRectContour = false;
        }
        res = HRESULT.S_OK;
      }

      // The area is reset on any geometry change, then m_bGeomChanged is cleared so the next
      // update does not repeat the rebuild.
      if (m_bGeomChanged)
      {
        if (!ID.IsNull)
        {
          KmMetaPlate metaPlate = MetaPlate;
          if (metaPlate != null)
            metaPlate.ResetArea();
        }
      }
      m_bGeomChanged = false;

      // Синхронизируем содержимое mark-note символа
      if ((DbEntity.ChangesMask & 0x100) != 0)
      {
        // Mark-note content is synchronised only when bit 0x100 of the entity's change mask is
        // set.
        SetMarkNoteContent();
      }
      // The 3D extension, if there is one, gets its update after the plate's own state is settled.
      m_3dImpl.Extension3d?.OnUpdate();

      return res;
    }

    internal bool IsCycleInsertion
    {
      get
      {
        return m__IsCycleInsertion;
      }
      set
      {
        m__IsCycleInsertion = value;
      }
    }

    internal bool IsMultipleInsertion
    {
      get
      {
        return m__IsMultipleInsertion;
      }
      set
      {
        m__IsMultipleInsertion = value;
      }
    }

    /// <summary>
    /// Set by OnEdit: true when the database check fails or the dialog ends without Enter and
    /// without a Default result.
    /// </summary>
    internal bool IsEditDlgClosedByEscape
    {
      get
      {
        return m__IsEditDlgClosedByEscape;
      }
      set
      {
        m__IsEditDlgClosedByEscape = value;
      }
    }
    //===============================
    //
    //===============================
    public override List<ContextMenuItem> GetContextMenu()
    {
      // Item IDs 0 to 4 are passed with each entry; chamfer and fillet (3 and 4) are left out for
      // TwoArcsRadius plates.
      List<ContextMenuItem> menuItems = new List<ContextMenuItem>();

      // Добавляем пунктов в контекстном меню
      menuItems.Add(new ContextMenuItem(MIRes.ReassingView, "stChangeView", 0, false, false));
      menuItems.Add(new ContextMenuItem(MIRes.CreateAssemblyOccurrence, "stMakeAsmOccFromObjs", 1, true, false));
      menuItems.Add(new ContextMenuItem(MIRes.RemoveHole, "stRemoveHole", 2, true, false));
      if (m_contourType != KmContourType.TwoArcsRadius)
      {
        menuItems.Add(new ContextMenuItem(MIRes.CreateChamfer, "stCreateChamfer", 3, true, false));
        menuItems.Add(new ContextMenuItem(MIRes.MakeFilletAtPlate, "stMakeFilletAtPlate", 4, true, false));
      }

      return menuItems;
    }

    //================================
    // OnEdit
    //================================
    public override hresult OnEdit(Point3d pnt, EditFlags lFlag)
    {
      // Editing is refused inside MechPro, while an external editor is active or without a
      // licence.
      if (KmMain.IsKmInMechPro)
        return HRESULT.E_ACCESSDENIED;

      if (McNativeGate.IsExternalEditorActive())
        return HRESULT.E_ACCESSDENIED;

      if (!KmMain.IsKmLicensed(true))
      {
        return HRESULT.E_ACCESSDENIED;
      }

      // Пластины проекта могут редактироваться только внутри проекта (!) 
      if (DbEntity.ProjectNode != null &&
        KmProject.ProjectFromNode(DbEntity.ProjectNode) == null)
        return HRESULT.E_FAIL;

      // Осуществить проверку таблицы соответствий профилей и базами данных                 
      bool res = true;
      long stdPartUID = this.StdPartUID;
      // A positive StdPartUID checks that standard part in the database; otherwise only the
      // profiles folder is checked.
      if (stdPartUID > 0)
        res = KmUtil.CheckObjInDB(stdPartUID, m_sName, null, true);
      else
        res = KmUtil.CheckFolderInDB("DB\\Profiles\\", true);
      if (!res)
      {
        m__IsEditDlgClosedByEscape = true;
        // A failed check counts as an escaped dialog and returns S_FALSE before any undo point is
        // opened.
        return HRESULT.S_FALSE; // Loading database is not OK
      }

      // The note type and content type from before the dialog are kept so a change can be detected
      // afterwards.
      var markNoteType = MarkNoteType;
      var markContentType = MarkContentType;

      using (McUndoPoint up = new McUndoPoint())
      {
        up.Start();
        KmMetaPlate metaPlateInitial = null;
        // During the initial edit the current meta plate is remembered, so it can be deleted if
        // the dialog ends with a different one.
        if (m__bInInitialEdit)
        {
          metaPlateInitial = this.MetaPlate;
        }

        var viewModel = new PlateEditDialog_ViewModel(this, metaPlateInitial, m__bInInitialEdit);
        using (var dialog = new PlateEditDialog(McContext.MainWindow().Handle, viewModel))
        {
          InputJig jig = new InputJig();

          // Closing the dialog terminates the jig, which ends the GetPoint loop below even if no
          // key is pressed.
          System.EventHandler oclose = (object o, EventArgs eventArgs) =>
          {
            m__IsEditDialogClosed = true;
            jig?.Terminate();
          };
          dialog.Closed += oclose;

          // The property inspector is pointed at this plate before the dialog shows, and the state
          // flags are reset for this session.
          InputJig.PropertyInpector.SetSource(this);
          InputJig.PropertyInpector.UpdateProperties();
          m__IsEditDialogClosed = false;
          m__IsEditDlgClosedByEscape = false;

          m__IsCycleInsertion = false;
          m__IsMultipleInsertion = false;

          dialog.Show();

          InputResult result;
          // The loop ignores every input result until Enter, Return or Default arrives; the dialog
          // is modeless, so the user works in it meanwhile.
          do
          {
            result = jig.GetPoint();
          } while (result.Result != InputResult.ResultCode.Enter && result.Result != InputResult.ResultCode.Return && result.Result != InputResult.ResultCode.Default);
          // Escape is assumed unless the dialog reports it closed on Enter or the jig returned
          // Default.
          this.IsEditDlgClosedByEscape = !dialog.IsClosedOnEnter && result.Result != InputResult.ResultCode.Default;

          // The handler is detached after the dialog is closed here when it is still open, so a
          // later close does not touch the disposed jig.
          if (!this.m__IsEditDialogClosed)
            dialog.Close();
          dialog.Closed -= oclose;

          jig.Dispose();
          jig = null;

          // The edit counts only when the view model reports valid data and the dialog was not
          // escaped; otherwise the undo point is rolled back below.
          bool success = viewModel.DataIsValid && !m__IsEditDlgClosedByEscape;

          KmMetaPlate metaPlateNew = MetaPlate;
          if (metaPlateNew != null)
          {
            if (m__bInInitialEdit)
            {
              // When the initial edit ended with a different meta plate, the original one is
              // deleted.
              if (metaPlateInitial != null && metaPlateNew.ID != metaPlateInitial.ID)
              {
                metaPlateInitial.Delete();
              }
            }
            if (success)
            {
              metaPlateNew.UpdateByTemplate(this, true);
            }
          }

          if (success)
          {
            viewModel.AddSelectedStdItemToHistory();

            if (!m__bInInitialEdit)
            {
              var mn = this.MarkNoteType;
              var mc = this.MarkContentType;
              // For an existing plate the mark note is rebuilt only if the note or content type
              // changed in the dialog.
              if (mn != markNoteType || mc != markContentType)
              {
                this.RebuildMarkNote();
              }
            }

            m__IsCycleInsertion = viewModel.IsLoopInsert;
            m__IsMultipleInsertion = viewModel.MultipleInsert;

            if (success)
              if (Is3d)
              {
                // In 3D the PM parameter 33211 decides whether TryModify(false) is called; in 2D
                // the colour comes from PM parameter 33005, defaulting to ByObject.
                if (RfUtil.GetPMInt32ParamOrDefault(33211, 0) > 0) // Возможные значения соотв.параметра ПМ
                  this.TryModify(false);
              }
              else
              {
                // Поставить цвет 2д пластины по параметру ПМ
                this.DbEntity.Color = RfUtil.GetPMColorParamOrDefault(33005, Constants.Colors.ByObject);
              }
          }
          if (!success)
          {
            up.Undo();
          }

          // S_OK for a kept edit, S_FALSE when it was rolled back.
          return success ? HRESULT.S_OK : HRESULT.S_FALSE;
        }
      }
    }

    //================================
    // ModifyContour
    //================================
    public hresult ModifyContour(KmContourOperationType operation, bool bCycle)
    {
      // The last used build method is kept in the registry under this key, so each run starts with
      // the method chosen before.
      string aConstBuildMode = "ContourBuilderLastMethod";
      // With bCycle the user can apply several contours one after another; a failed or cancelled
      // build breaks out of the loop.
      do
      {
        ContourBuildMethod lastBuildMethod = ContourBuildMethod.AutoSearch;
        object oLastAutoMethod = KmUtil.RegGetValue("plateobj", aConstBuildMode);

        if (oLastAutoMethod is int)
        {
          lastBuildMethod = (ContourBuildMethod)(int)oLastAutoMethod;
        }

        GetContourBuildModes(out var modesList, out var navigationList);

        McContourBuilder cb = new McContourBuilder();

        // Open contours and tangent coincidence are always denied; holes are included only for 3D
        // plates.
        var flags = ContourBuildFlag.ReplaceBuildMethod
          | ContourBuildFlag.DenyOpenContour | ContourBuildFlag.DenyTangentCoincidence;
        if (Is3d)
        {
          flags |= ContourBuildFlag.IncludeHoles;
        }
        cb.InitFlags(flags);

        cb.SetEnabledBuildModes(modesList, navigationList);

        GetECS(out var tfm_world_from_dcs);

        // ОДНОКРАТНО, создаём плоскость построения и помещаем в неё известный ecs объект.
        m_polyExternalContour_xy.IsPlanar(out var planeMaster);
        // The plane of the local external contour is taken to world coordinates; in 3D it is moved
        // along its normal by the plate thickness.
        planeMaster = planeMaster.TransformBy(tfm_world_from_dcs) as Plane3d;
        if (Is3d)
        {
          planeMaster = planeMaster.TransformBy(Matrix3d.Displacement(planeMaster.Normal * m_rThickness)) as Plane3d;
        }

        cb.WorkPlane = planeMaster;
        var work = cb.BuildContour(lastBuildMethod);
        lastBuildMethod = cb.GetLastMethod();
        // The method actually used is stored even when the build then fails or is cancelled.
        KmUtil.RegPutValue("plateobj", aConstBuildMode, (int)lastBuildMethod);

        if (work == null)
          break;
        // ...(2) Новый внешний контур в плоскости построения 
        var outer = work.External;
        if (null == outer || outer.Points.Count == 0) // Не получилось создать новый внешний контур         
          break;

        // ...(3) Редактируем контуры поверхности в координатах модели 
        Matrix3d tfm_dcs_from_world = tfm_world_from_dcs.Inverse();
        // The picked outer contour goes back into the plate's own system, where the existing loops
        // live.
        outer.TransformBy(tfm_dcs_from_world); // из 3д СК в СК ПЛАСТИНЫ       

        Vector3d offset = GetAlignOffset();
        // The align offset is removed before cutting and added back to the result, so the
        // operation runs in unshifted loop coordinates.
        if (!offset.IsZeroLength())
          outer.TransformBy(Matrix3d.Displacement(-offset));

        var allLoops = new List<LocationLoops>();
        allLoops.Add(GetLoopForCurrentView());

        Vector3d centerOffset = default;

        // ...(4) Режем/добавляем контур (в 3д СК пластины)
        bool isClockWise = allLoops[0].External.IsClockWise(ref centerOffset);
        McHoledAreaCutter hac = new McHoledAreaCutter();
        IEnumerable<LocationLoops> newLoops = null;
        if (operation == KmContourOperationType.kJoin)
        {
          newLoops = hac.Join(allLoops, outer);
        }
        else if (operation == KmContourOperationType.kCut)
        {
          newLoops = hac.Cut(allLoops, outer);
        }

        // A missing or empty result, or a failed TryModify, stops the loop without changing the
        // plate.
        if (newLoops == null || newLoops.Count() == 0 || !TryModify(true))
          break;

        // Only the first loop of the result is kept.
        LocationLoops newLoop = newLoops.First();
        // Ensure if hole has the same direction as outer contour
        if (newLoop.External.IsClockWise(ref centerOffset) != isClockWise)
          newLoop.External.ReverseParam();

        if (!offset.IsZeroLength())
        {
          var tfm = Matrix3d.Displacement(offset);
          newLoop.External.TransformBy(tfm);
          foreach (var plNew in newLoop.Internal)
            plNew.TransformBy(tfm);
        }
        // Curved plates take the loops through SetLoopsForCurvedPlate; others assign Loops_xy
        // directly, then the entity is updated.
        if (m_contourType == KmContourType.TwoArcsRadius)
          SetLoopsForCurvedPlate(newLoop, true);
        else
          Loops_xy = newLoop;
        DbEntity.Update();

      } while (bCycle);

      // S_OK is returned even when the loop ended without a change.
      return HRESULT.S_OK;
    }
    //===============================
    //  OnErase
    //===============================
    public override void OnErase()
    {
      // Nothing is done when the project check fails; otherwise the plate is registered as erased
      // before anything else.
      if (!IsProjectOk)
        return;

      KmMain.RegErasedKmObjInst(this);

      // During undo only that registration happens; area, view and note are left alone.
      if ((McObjectManager.CurrentCommandMode & McObjectManager.CommandMode.Undo) != 0)
        return;

      // Сбрасываем площадь
      var metaPlate = this.MetaPlate;
      if (metaPlate != null)
        metaPlate.ResetArea();

      // View
      KmViewInstance curView = HostViewInst;
      if (null != curView)
      {
        curView.Redraw(false);
        var v = curView.KmV;
        if (v != null)
        {
          // The plate is removed from the view's object list, and the view is redrawn.
          v.RemoveKmObjectById(ID, curView);
        }
      }

      // Надпись в списке под обозначение
      if (!m_MarkNoteID.IsNull)
      {
        // Если одновременное удаление, не трогайте нотэ
        if (!McObjectManager.IsInGroupOperation(m_MarkNoteID))
        {
          var ent = m_MarkNoteID.GetObject() as McEntity;
          ent?.DbEntity.Erase();
        }
        m_MarkNoteID = McObjectId.Null;
      }
    }
    //=================================
    // OnGetParamAtPoint
    //=================================
    public override McGeomParam OnGetParamAtPoint(Point3d pnt)
    {
      // 3D plates return an empty param, so no snap binding is made.
      if (this.Is3d)
      {
        return new McGeomParam();
      }

      // Точки в локальной системе (возможное масштабирование не играет роли)
      this.GetECS(out var matrix);
      var invMatrix = matrix.Inverse();

      // The pick point goes into the plate's local system, where note point and contours are
      // compared.
      Point3d npnt = pnt.TransformBy(invMatrix);

      McGeomParam param = new McGeomParam();
      // Проверяем привязку к "нотэ"
      Point3d ptNote = GetMarkNotePoint_dcs().TransformBy(invMatrix);

      // A hit on the note point gives Param 1.0, Data 0, GSMarker -1; OnGetPointAtParam decodes
      // the same values back to the note.
      if (KmUtil.Equ(npnt, ptNote))
      {
        param.ID = this.ID;
        param.Param = 1.0; // Привязка к ноте
        param.Data = 0;
        param.GSMarker = -1;
      }

      if (param.ID.IsNull)
      {
        // Далее проверяем контуры
        var geomList = MakePlateGeometry(true, true);

        // For a contour hit, Data holds the geometry index plus m__iContourStartTag and Param the
        // curve parameter; a hit on index 2 stores Data = 2 + m__iContourStartTag and GSMarker 2.
        for (int i = 0; i < geomList.Count; ++i)
        {
          if (geomList[i].GeometryType != EntityType.POLYLINE)
            continue;

          double curParam = 0;
          if (geomList[i].GetParamAtPoint(npnt, out curParam))
          {
            param.ID = ID;
            param.Param = curParam;
            param.Data = i + m__iContourStartTag;
            param.GSMarker = i;
            break;
          }
        }
      }

      if (param.ID.IsNull)
      {
        // With no other hit, a plate hosted by a joint instance still gets a binding with Param
        // 2.0 and Data 0.
        var jointIns = HostViewInst as KmJointInstance;
        if (jointIns != null)
        {
          param.ID = this.ID;
          param.Param = 2.0;
          param.Data = 0;
          param.GSMarker = -1;
        }
      }

      return param;
    }

    //===============================
    // OnGetPointAtParam
    //===============================
    public override hresult OnGetPointAtParam(ref Point3d pnt, McGeomParam param, ref EntityGeometry geom)
    {
      if (Is3d)
        return HRESULT.E_NOTIMPL;
      if (param.ID != this.ID)
        return HRESULT.E_INVALIDARG;

      this.GetECS(out var mat);
      var geomList = this.MakePlateGeometry(true, true);

      Point3d ptNote = GetMarkNotePoint_dcs();

      // The joint-view note point comes from GetPoint4NoteInJointIns_dcs and falls back to the
      // ordinary note point.
      if (param.Data == 0 && param.Param == 2.0 && HostViewInst is KmJointInstance) // Ноте на основном виде проекционной платы
      {
        if (!GetPoint4NoteInJointIns_dcs(out pnt))
          pnt = ptNote;
        if (null != geom)
          geom.Set(pnt);
      }
      else if (param.Data == 0 && param.Param == 1.0 && param.GSMarker == -1) // Ноте
      {
        pnt = ptNote;
        if (null != geom)
          geom.Set(pnt);
      }
      else if (param.Data >= m__iContourStartTag && param.Data < (geomList.Count + m__iContourStartTag)) // Контур
      {
        // Data is turned back into a geometry index: Data = 5 with m__iContourStartTag = 3 gives
        // contour 2.
        int contourIdx = (int)param.Data - m__iContourStartTag;
        if (contourIdx < 0 || contourIdx >= geomList.Count)
          return HRESULT.E_FAIL;

        if (geomList[contourIdx].GeometryType != EntityType.POLYLINE)
          return HRESULT.E_FAIL;

        Point3d tpnt = default;
        if (!geomList[contourIdx].GetPointAtParam(param.Param, ref tpnt))
          return HRESULT.E_FAIL;

        // The local point goes to world through the ECS; when geom is supplied it is replaced by a
        // world copy of the segment that holds the parameter.
        pnt = tpnt.TransformBy(mat);
        if (null != geom)
        {
          var contour_dcs = geomList[contourIdx].Polyline;
          int[] s_idx = null;
          contour_dcs.Segments.GlobalToLocalParam(new double[] { param.Param }, ref s_idx);
          if (s_idx != null && s_idx.Length > 0)
          {
            var segi = s_idx[0];
            var seg = contour_dcs.Segments[segi] as Pelvira.Geometry.Curve3d;
            if (null != seg)
            {
              geom = new EntityGeometry(seg.Clone() as Pelvira.Geometry.Curve3d);
              geom.TransformBy(mat);
            }
          }
        }

      }
      else
        return HRESULT.E_FAIL;

      return HRESULT.S_OK;
    }

    private bool _GetTfm(out Matrix3d tfm)
    {
      // In 3D the ECS is m_tfm itself; in 2D it is also scaled by 1/DScale about the origin of
      // m_tfm, so DScale = 4 gives a factor of 0.25.
      tfm = m_tfm;
      Point3d orig = Point3d.Undefined;
      Vector3d vx = Vector3d.Undefined, vy = Vector3d.Undefined, vz = Vector3d.Undefined;
      if (!Is3d)
      {
        m_tfm.GetCoordinateSystem(ref orig, ref vx, ref vy, ref vz);
        Matrix3d tmp = Matrix3d.Scaling(1.0 / DbEntity.DScale, orig);
        tfm = tfm.PreMultiplyBy(tmp);
      }
      return true;
    }

    public override bool GetECS(out Matrix3d tfm)
    {
      _GetTfm(out tfm);
      return true;
    }

    //===============================
    // OnTransform
    //===============================
    public override void OnTransform(Matrix3d tfm_arg)
    {
      if (!IsProjectOk)
        return;
      var tfm = tfm_arg;

      try
      {

        // Identity transforms change nothing; transforms that are not uniscaled orthogonal are
        // replaced by identity, so the plate is never skewed or stretched.
        if (!tfm.IsIdentity(KmUtil.Tol))
        {
          if (!tfm.IsUniscaledOrtho(KmUtil.Tol))
            tfm = Matrix3d.Identity;
          else
          {
            TryModify(0x04);

            m_3dImpl.Extension3d?.OnTransform(tfm);
            // The transform is applied to m_tfm after the 3D extension receives it.
            m_tfm = m_tfm.PreMultiplyBy(tfm);

            // Надпись в списке под обозначение
            var view = HostViewInst;
            // A text-only mark note moves with the plate unless the view or the note is in the
            // same group operation, which would move it anyway.
            if (!ID.IsNull && view != null &&
              !McObjectManager.IsInGroupOperation(view.ID) &&
              this.MarkNoteType == KmObject.KmMarkNoteType.kOnlyTextNote &&
              !m_MarkNoteID.IsNull && !McObjectManager.IsInGroupOperation(m_MarkNoteID))
            {
              var pln = m_MarkNoteID.GetObjectOfType<McDbEntity>();
              if (pln != null)
              {
                pln.Transform(tfm);
              }
            }
          }
        }
      }
      catch { }
      KmMain.ReportNewTfmForCopiedObject(this.ID, ref tfm); // Сообщить тиражу об этом трансформе тиражируемого объекта
    }

    /// <summary>
    /// Returns a world copy of the local external contour, or null when the clone is not a
    /// Polyline3d.
    /// </summary>
    public override EntityGeometry GetAsPrimitive()
    {
      Polyline3d outerClone = m_polyExternalContour_xy.Clone() as Polyline3d;
      if (null != outerClone)
      {
        Matrix3d tfm_world_from_dcs;
        GetECS(out tfm_world_from_dcs);
        outerClone.TransformBy(tfm_world_from_dcs);
        return outerClone;
      }
      return null;
    }

    //===============================
    // OnGetOsnapPoints
    //===============================
    public override bool OnGetOsnapPoints(OsnapMode osnapMode, Point3d pickPoint, Point3d lastPoint, List<Point3d> osnapPoints)
    {
      // Reports no object snap points and adds nothing to the list.
      return false;
    }

    //===============================
    // OnGetGripPoints
    //===============================
    public override List<Point3d> OnGetGripPoints()
    {
      // Grips exist only for 2D plates with Arbitrary or TwoArcsRadius contours; all other cases
      // return null.
      if (Is3d)
        return null;

      List<Point3d> gripList = null;
      if (m_contourType == KmContourType.Arbitrary || m_contourType == KmContourType.TwoArcsRadius)
      {
        Matrix3d tfm_world_from_dcs;
        this.GetECS(out tfm_world_from_dcs);
        gripList = new List<Point3d>();

        List<Point3d> pts;
        if (m_polyExternalContour_xy.Points.GetGripPoints(out pts) && pts != null)
        {
          for (int i = 0; i < pts.Count; ++i)
          {
            gripList.Add(pts[i].TransformBy(tfm_world_from_dcs));
          }
        }
      }
      return gripList;
    }

    //===============================
    // OnMoveGripPoints
    //===============================
    public override void OnMoveGripPoints(List<int> indices, Vector3d offset, bool bStretch)
    {
      // Only stretching is handled, and only in 2D; a rigid move or a 3D plate returns at once.
      if (!bStretch) // We have no ability to move rigid object
        return;

      if (Is3d) // We can't edit 3d model (not exact 2d projection now)
        return;


      if (m_contourType == KmContourType.Arbitrary || m_contourType == KmContourType.TwoArcsRadius)
      {
        if (!TryModify(true))
          return;
        Matrix3d tfm_dcs_from_world;
        GetECS(out tfm_dcs_from_world);
        // Grips move on a copy, which is put through the ECS matrix, edited and mapped back with
        // its inverse; the copy then replaces the external contour and sizes are recalculated.
        var ptsClone = (Polyline3d)m_polyExternalContour_xy.Clone();
        ptsClone.TransformBy(tfm_dcs_from_world);
        ptsClone.Points.MoveGripPointsAt(indices.ToArray<int>(), offset, bStretch);
        ptsClone.TransformBy(tfm_dcs_from_world.Inverse());
        m_polyExternalContour_xy = ptsClone;
        CalcSizes();
        DbEntity.Update();
      }
      // Whether or not the contour was edited, a plate with an ID updates all its instances.
      if (!ID.IsNull)
        UpdateAllInstances();
    }

    /// <summary>
    /// Direction vector of a segment: a line's direction, or for an arc the first derivative at its
    /// end point; any other curve gives Vector3d.Identity.
    /// </summary>
    private Pelvira.Geometry.Vector3d GetVectorSegments(Pelvira.Geometry.Curve3d seg)
    {
      var vec = Vector3d.Identity;

      if (seg is LineSeg3d)
      {
        var p = seg as LineSeg3d;
        vec = p.Direction;
      }
      else if (seg is CircArc3d)
      {
        var a = seg as CircArc3d;
        double t = seg.ParamOf(a.EndPoint, KmUtil.Tol);
        seg.EvalPoint(t, 1, out var vecTmp);
        vec = vecTmp[0];
      }

      return vec;
    }
  }
}
