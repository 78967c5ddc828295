/*
 * Registers a command class whose static methods create and edit structural objects of the KM
 * project: profiles (columns, beams, angles), plates, bolted connections, fences, piles, joints,
 * welds, cuts, projection views, report tables and joint-number lists. Most commands follow one
 * pattern: a license check, then work inside an McUndoPoint that is stopped to keep the result or
 * undone on failure or cancel. The repeated-insertion commands loop. Each pass clones the previous
 * instance when that object reported multiple insertion, and otherwise creates a fresh one; the
 * cycle and multiple flags are read only from freshly created objects. Profile insertion keeps its
 * mode and last object in static fields that the list-returning wrapper and the per-object worker
 * share. The nested Plate3D_Insert class runs jigs that pick a mounting face on a profile of the
 * joint being edited, build a working plane from it and position the plate before binding it into
 * the joint's component tree.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Drawing;

using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Objects;
using Pelvira.Services;
using Pelvira.AplicationServices;
using Pelvira.Symbols;
using Pelvira.Projects;
using Pelvira.Mc3D;

using McUnits;

using McKM.Resources;
using Pelvira.Runtime;
using McKM.Tests;

[assembly: CommandClass(typeof(McKM.KMCommands))]
namespace McKM
{
  /// <summary>
  /// Static command host. The public cmd_ methods are command entry points and button-state
  /// queries. The internal Insert* methods return the IDs of created objects to callers in the same
  /// assembly.
  /// </summary>
  class KMCommands
  {
    #region runCommand

    /// <summary>
    /// The list-returning wrapper sets this before its loop. The first worker call then clears the
    /// mode flags and the last object, so state from an earlier command run cannot reach a new one.
    /// </summary>
    private static bool m_cmd_ins_bFirstObject = true;
    /// <summary>
    /// Cycle mode comes from the first object's edit dialog. While it is on and multiple mode is
    /// off, every worker call opens the dialog again for a fresh object.
    /// </summary>
    static bool m_cmd_ins_bCycleMode = false;
    /// <summary>
    /// Set from the first object when it asks for multiple insertion and was not created by
    /// primitive. Later objects skip the dialog and copy their properties from m_cmd_ins_LastKmObj.
    /// </summary>
    static bool m_cmd_ins_bMultipleMode = false;
    /// <summary>
    /// The last placed instance, source of the profile type and properties for the next object. The
    /// wrapper sets it back to null when its loop ends.
    /// </summary>
    static KmObjectInstance m_cmd_ins_LastKmObj = null;
    /// <summary>
    /// The first object's length-set flag, replayed onto each multiple-mode copy.
    /// </summary>
    static bool m_cmd_ins_bIsLengthSet = false;
    /// <summary>
    /// Start level taken from the first object in multiple mode, so each copy is created at the
    /// same level.
    /// </summary>
    static double m_cmd_ins_dBtmLevel = 0.0;

    /// <summary>
    /// True only while the profile insertion loop in the list-returning wrapper runs. It is public
    /// so other code can tell that a profile insertion command is active.
    /// </summary>
    public static bool IsAssocBindAxisOfProfileCommand = false;

    /// <summary>
    /// True when the next worker call will copy the previous object instead of opening the edit
    /// dialog.
    /// </summary>
    internal static bool IsInsertNextMultipleObject()
    {
      return m_cmd_ins_bMultipleMode && null != m_cmd_ins_LastKmObj;
    }

    /// <summary>
    /// Core KM (column, beam) insertion command execute method.
    /// </summary>
    /// <param name="objectType">Type of KM object: "beam", "column"</param>
    /// <returns>Continue insertion or not</returns>
    private static bool _cmd_insKmObject(string objectType, out McObjectId objectId)
    {
      // Stays Null on every failure path; it is set only at the end of a successful placement.
      objectId = McObjectId.Null;
      if (m_cmd_ins_bFirstObject)
      {
        // Only the first call of a run resets the per-run state; later calls in the same run keep
        // it.
        m_cmd_ins_bFirstObject = false;
        m_cmd_ins_bCycleMode = false;
        m_cmd_ins_bMultipleMode = false;
        m_cmd_ins_LastKmObj = null;
        m_cmd_ins_bIsLengthSet = false;
      }

      // Without a current project nothing is created and the caller's loop stops.
      KmProject thePrj = KmProject.GetCurrent();
      if (thePrj == null)
      {
        return false;
      }

      // Command echo is switched off only in 3D mode and only if it was on. The saved value is
      // written back after the undo block, whatever happens inside.
      bool bSetCmdEcho = (bool)McNativeGate.GetSystemVariable(SystemVariable.CMDECHO);
      if (thePrj.Is3dMode && bSetCmdEcho)
      {
        McNativeGate.SetSystemVariable(SystemVariable.CMDECHO, false);
      }

      // Only the exact string column counts. The strings beam, endAngle and sideAngle all take the
      // non-column path, including the stBeam command name set below.
      bool isColumn = (objectType == "column");
      bool bContinueInsertion = true;

      // All changes for one object go into one undo point, which the catch rolls back.
      using (McUndoPoint undoPoint = new McUndoPoint())
      {
        undoPoint.Start();
        // Every failure check inside the try throws this one exception object. The catch handles
        // any exception the same way, so its type carries no meaning.
        Exception ex = new InvalidOperationException(); //Перехват ошибок метода
        try
        {
          // Finds or creates the view that will own the new object, in 3D or 2D according to the
          // project mode.
          KmViewInstance vipCurrent = thePrj.GetOrCreateWorkingViewInstance(null, Point3d.Origin, thePrj.Is3dMode, true, null, thePrj.CorrectProjType(KmProject.PrjType.KM));

          // On the first object this stays null. Later objects pass the previous object's type ID,
          // so all copies share one profile type.
          string profileTypeID = null;
          if (m_cmd_ins_LastKmObj != null)
          {
            profileTypeID = m_cmd_ins_LastKmObj.ObjTypeID;
          }

          // Для вновь создаваемых колонн и балок вид является "хозяином"  (передаем классу экземпляров)
          KmObject KmObj = KmProject.GetCurrent().CreateObjectInGroup(vipCurrent.HostKmGroup, isColumn, profileTypeID);

          // Создаем новый Km-объект и возвращаем указатель на него
          KmObjectInstance instKmObj = vipCurrent.CreateObjectInstance(KmObj, !vipCurrent.Is3d);
          // The created instance's own IsColumn, not the string test above, decides the view side
          // and the mark style.
          if (instKmObj.IsColumn)
            instKmObj.ViewSide = McParametricObject.ViewType.Right;
          if (isColumn)
            instKmObj.ActiveCommandName = "stColumn";
          else
            instKmObj.ActiveCommandName = "stBeam";

          if (instKmObj.IsColumn) // Для колонн и свай видимость знака позиции в начале вставки
          {
            instKmObj.MarkNoteType = KmObject.KmMarkNoteType.kPositionNote;
            instKmObj.MarkContentType = KmObject.KmMarkContentType.kPosition;
          }
          else // А для балок и лестниц - всегда Mark вставлявшейся детали, причем (для декартовой системы) только в 1 точку, иначе на конце надпись ставить не умеем
          {
            instKmObj.MarkNoteType = KmObject.KmMarkNoteType.kLinearMarkNote;
            instKmObj.MarkContentType = KmObject.KmMarkContentType.kPosition;
          }

          // Созданный объект сразу вносим в чертеж, чтобы иметь возможность
          // набрать его НСК до вычисления координат точек вставки
          if (!instKmObj.DbEntity.AddToCurrentDocument())
            throw ex;

          // Zero means success. The multiple-mode branch leaves it at zero, so placement always
          // follows a copy.
          hresult hr = 0;
          // Multiple mode: color, layer, line settings and values are matched from the previous
          // object while the initial-edit flag is raised. The end is then set equal to the start
          // and the standard item lengths are recomputed before placement.
          if (m_cmd_ins_bMultipleMode && null != m_cmd_ins_LastKmObj)
          {
            instKmObj.m__bInInitialEdit = true;
            instKmObj.DbEntity.MatchProperties(m_cmd_ins_LastKmObj.DbEntity, (MatchPropEnum.Color | MatchPropEnum.Layer | MatchPropEnum.LineType | MatchPropEnum.LineTypeScale | MatchPropEnum.Lineweight | MatchPropEnum.Values));
            instKmObj.m__bInInitialEdit = false;
            // И плюс к тому загнать свойства предыдущего объекта из m_cmd_ins_LastKmObj
            instKmObj.IsLengthSet = m_cmd_ins_bIsLengthSet;
            Point3d ptStart = instKmObj.GetStart();
            instKmObj.SetEnd(ptStart, true, true);
            instKmObj.UpdateStdItemsLength_ForDimType(false);
            KmObj.SetStartLevel(m_cmd_ins_dBtmLevel); // Новый объект на том же уровне
          }
          else
          {
            // The edit dialog fixes the insertion modes for the whole run. Escape in the dialog
            // turns into an abort, so placement is skipped and the catch undoes the object.
            hr = instKmObj.initialEdit();
            m_cmd_ins_bCycleMode = instKmObj.IsCycleInsertion;
            m_cmd_ins_bMultipleMode = instKmObj.IsMultipleInsertion && !instKmObj.CreateByPrimitive;
            m_cmd_ins_bIsLengthSet = instKmObj.IsLengthSet;
            if (instKmObj.IsEditDlgClosedByEscape)
            {
              hr = hresult.e_Abort;
            }
            // From the previous object only the invisible-contour-lines setting is carried into a
            // dialog-created object. dummy only receives the setter's extra output.
            if (null != m_cmd_ins_LastKmObj) // для того чтобы подхватывалось с 1-го объекта
            {
              // Сбросить параметр невидимые контурные линии
              McDynamicProperty dpInvisibleLines = m_cmd_ins_LastKmObj.GetProperty("prtInvisContourLines");
              if (null != dpInvisibleLines)
              {
                Object dummy = null;
                instKmObj.SetPropertyValue("prtInvisContourLines", dpInvisibleLines.GetValue(), ref dummy);
              }
            }
            // Records the first object's level as the shared level for the copies that follow.
            if (m_cmd_ins_bMultipleMode) // для того, чтобы подхватывалось с 1-го объекта
            {
              m_cmd_ins_dBtmLevel = instKmObj.KmObj.GetStartLevel();
            }
          }

          // Ориентация последующих команд ПМ по объекту
          instKmObj.ActiveCommandName = "";

          // Placement runs only after a successful dialog or copy.
          if (hr == 0)
          {
            hr = instKmObj.PlaceObject();
          }

          // Placement can attach the object to a different view, so the host view is read again.
          vipCurrent = instKmObj.HostViewInst;

          // A failed or aborted placement, or an object without a host view, ends the run through
          // the catch.
          if (hr != 0 || vipCurrent == null)
          {
            throw ex;
          }

          if ((int)hr >= 0)
          {
            vipCurrent.Redraw(true);
          }

          // Итоговый признак продолжения вставки
          if (!m_cmd_ins_bCycleMode && !m_cmd_ins_bMultipleMode)
          {
            // With neither cycle nor multiple mode this was a single insertion, so the wrapper
            // loop stops after it.
            bContinueInsertion = false;
          }

          // Saved before the joint step so that the next call can copy from it.
          m_cmd_ins_LastKmObj = instKmObj;

          //Привязка к вставленной узловой детали, если в режиме сборки
          if (instKmObj.Is3d)
          {
            // In 3D, an object created while a joint is being edited is added to that joint.
            McObjectId JointId = KmJoint3dInstance.JointIdInEdit;
            if (!JointId.IsNull)
            {
              KmJoint3dInstance sourceJoint = JointId.GetObjectOfType<KmJoint3dInstance>();
              sourceJoint.IncludeKmObject(instKmObj.ID);
            }

          }

          objectId = instKmObj.ID;
        }
        catch (System.Exception)
        {
          // Any failure rolls back this object and ends the run; objectId stays Null.
          undoPoint.Undo();
          bContinueInsertion = false;
        }
      }

      McNativeGate.SetSystemVariable(SystemVariable.CMDECHO, bSetCmdEcho);

      // In multiple mode the accumulated total length of the last object's meta object is reset
      // after each call.
      if (m_cmd_ins_bMultipleMode && m_cmd_ins_LastKmObj != null)
      {
        var mo = m_cmd_ins_LastKmObj.MetaObject;
        if (mo != null) { mo.ResetTotalLen(); }
      }

      return bContinueInsertion; // true - продолжать вставку; false - завершить
    }

    /// <summary>
    /// Core KM (column, beam) insertion multiple command execute method
    /// </summary>
    /// <param name="objectType">Type of KM object: "beam", "column"</param>
    private static List<McObjectId> _cmd_insKmObject(string objectType)
    {
      // Without a license the command returns an empty list and leaves the static state untouched.
      if (!KmMain.IsKmLicensed(true))
      {
        return new List<McObjectId>();
      }

      List<McObjectId> objectIds = new List<McObjectId>();

      // The association flag and the first-object flag are set before the loop, and the last
      // object is cleared after it, so the static state covers exactly one run.
      IsAssocBindAxisOfProfileCommand = true;
      m_cmd_ins_bFirstObject = true;
      McObjectId objectId;
      // Only IDs from calls that return true are collected; the ID set by the final call, which
      // returns false, is not added.
      while (_cmd_insKmObject(objectType, out objectId))
      {
        objectIds.Add(objectId);
      }
      m_cmd_ins_LastKmObj = null; //Освобождено
      IsAssocBindAxisOfProfileCommand = false;

      return objectIds;
    }

    /// <summary>
    /// Used as the enabled check for commands: they are disabled while the native side reports that
    /// an external reference editor is active.
    /// </summary>
    public static bool cmd_isEnabled()
    {
      // Проверка редактирования внешней ссылки
      if (McNativeGate.IsExternalEditorActive())
        return false; // Блокируем команды
      return true;
    }

    internal static List<McObjectId> InsertColumn()
    {
      return _cmd_insKmObject("column");
    }

    // Команда вставки новой колонны
    public static void cmd_CmColumn()
    {
      InsertColumn();
    }

    internal static List<McObjectId> InsertBeam()
    {
      return _cmd_insKmObject("beam");
    }

    // Команда вставки новой балки
    public static void cmd_CmBeam()
    {
      InsertBeam();
    }

    /// <summary>
    /// Присоедениться к параллельной проекции базового 3Д вида для всех 2Д видов,
    /// созданных командой добавления ортогонального прямоугольничного вида на лист
    /// </summary>
    /// Ищет внешние подвиды и ссылается на 3Д куб
    public static bool cmd_CmAdd2DProjectionView(List<ProjectionSettings> selectedProjParamsList, Km3dViewCube viewCube, McObjectId selectedSheetId, KmView.KmViewType viewType, string strScale)
    {
      // Returns false only for a missing cube, sheet or list, or a sheet whose document cannot be
      // found. After that it returns true even if the loop stops early.
      if (viewCube == null || selectedSheetId.IsNull || selectedProjParamsList == null) { return false; }

      // Проверяем наличие листа и его загруженность
      McDocument mcDoc = McDocument.GetDocument(selectedSheetId);
      if (mcDoc == null) { return false; }

      //Перевключаемся в документ листа
      mcDoc.Activate();
      //

      double samplingScale = -1;
      bool isScaleNotFinded = true;
      KmViewInstance parentView = null;
      // Creates one exact-projection view per checked setting on the sheet's document, all sharing
      // one scale.
      foreach (ProjectionSettings settings in selectedProjParamsList)
      {
        //Подключаем 2Д вид проекции к 3Д кубу
        KmViewInstance sampleView = KmProject.GetCurrent().CreateView(null, viewType, Plane3d.XYPlane, mcDoc, KmProject.PrjType.KM);

        // The scale string is parsed at most once. On success its value is applied to this view
        // and every later one before linking.
        if (isScaleNotFinded && sampleView.TryGetScaleFromString(strScale, out samplingScale))
        {
          isScaleNotFinded = false;
        }

        sampleView.SetProjSettings(settings);

        if (!isScaleNotFinded)
          sampleView.DbEntity.DScale = samplingScale;

        // Links the view to the cube. When no scale was parsed, the third argument is true, and
        // the scale the first linked view ends up with is copied to the rest. For example, if that
        // view gets a DScale of 0.01, every later view is set to 0.01 before its own link.
        if (sampleView.Set3dViewCube(viewCube.ID, true, isScaleNotFinded))
        {
          if (isScaleNotFinded)
          {
            samplingScale = sampleView.DbEntity.DScale;
            isScaleNotFinded = false;
          }

          //Разблокируем как в Set3dViewCube
          bool isLocked = sampleView.IsLocked;
          // The lock state is saved, cleared for the update and placement, then restored.
          if (sampleView.IsLocked)
          {
            sampleView.IsLocked = false;
          }

          //Сохраняем изменения
          sampleView.DbEntity.Update();

          //Размещаем 2Д вид
          if (sampleView.Place2DSimpleProjwithoutParentView(parentView) != hresult.s_Ok)
          {
            // A failed placement erases this view and stops; views placed before it remain.
            sampleView.DbEntity.Erase();
            break;
          }
          //

          //Блокируем как было, если не было другое
          sampleView.IsLocked = isLocked;

          McObjectManager.UpdateObjects(sampleView.IdObjInViewCubeForCloneObj.Values);
          sampleView.Redraw(true);

          // Only a view whose direction is IsoBottomRight becomes the parent for views placed
          // after it. Until such a view appears, parentView stays null.
          if (sampleView.ViewDir == ViewDirection.IsoBottomRight)
          {
            parentView = sampleView;
          }
        }
        else//Не создан параллельный вид, если не создан 3Д куб
        {
          // A failed cube link erases the view and stops creating further views.
          sampleView.DbEntity.Erase();
          break;
        }
      }
      return true;
    }

    /// <summary>
    /// Добавить конструкторскую документацию в выделенный лист
    /// </summary>
    /// Ищет внешние подвиды и ссылается на 3Д куб
    public static void cmd_CmAdd2DProjectionView()
    {
      if (!KmMain.IsKmLicensed(true))
      {
        return;
      }

      try
      {
        // The first selected Km3dViewCube, if there is one, is preselected in the dialog.
        ICollection<McObjectId> selectedObjects = McObjectManager.SelectionSet.CurrentSelection;

        Km3dViewCube viewCube = null;
        if (selectedObjects != null && selectedObjects.Count > 0)
        {
          foreach (McObjectId objId in selectedObjects)
          {
            if (!objId.IsNull)
            {
              viewCube = objId.GetObjectOfType<Km3dViewCube>();
              if (viewCube != null) { break; }
            }
          }
        }

        McDocument mcDoc = Pelvira.DatabaseServices.McDocument.ActiveDocument;

        //запрашиваем елемент на листе для вставки
        InputJig inputJig = new InputJig();

        var viewModel = new McKM.UI.ViewModels.CreateProjectionViews_DialogViewModel(mcDoc);
        viewModel.SelectViewCube(viewCube);


        var view = new McKM.UI.Views.ViewProjectionDialog(
          McContext.MainWindowHandle, viewModel);

        bool isEditDialogClosed = false;
        // The dialog is modeless. Its Closed handler records the closure and calls Terminate on
        // the jig that the loop below waits in.
        view.Closed += (a, b) =>
        {
          isEditDialogClosed = true;
          if (inputJig != null)
          {
            inputJig.Terminate();
          }
        };
        view.Show();

        InputResult entInfo;
        do
        {
          entInfo = inputJig.GetPoint();
        }
        // Point input keeps the command alive while the dialog is open. Only Cancel, a command
        // keyword or Enter ends the wait.
        while ((int)entInfo.Result != (int)InputResult.ResultCode.Cancel
                && ((int)entInfo.Result != (int)InputResult.ResultCode.Command
                && (int)entInfo.Result != (int)InputResult.ResultCode.Enter));

        // Counted as cancelled unless the dialog was closed by its Enter action or the jig
        // returned Enter.
        bool dialogWasCanceled = !view.IsClosedOnEnter && !((int)entInfo.Result == (int)InputResult.ResultCode.Enter);
        // Closes the dialog when the wait ended from the command line rather than from the dialog.
        if (!isEditDialogClosed)
        {
          view.Close();
        }

        inputJig.Dispose();
        inputJig = null;
        //

        viewModel.WriteToRegistry();
        // Dialog settings and templates are saved before any validity or cancel check, so they
        // persist even when nothing is created.
        viewModel.WriteProjectionsSetupTemplates();

        if (!viewModel.DataIsValid) { return; }
        if (dialogWasCanceled) { return; }

        Km3dViewCube baseViewCube = null;
        if (viewModel.SelectedViewCube != null) { baseViewCube = viewModel.SelectedViewCube.ViewCube3D; }
        if (baseViewCube == null) { return; }

        McObjectId sheetId = McObjectId.Null;
        if (viewModel.SelectedSheet != null) { sheetId = viewModel.SelectedSheet.ID; }
        if (sheetId.IsNull) { return; }

        string strScale = viewModel.SelectedScale;

        KmView.KmViewType vtype = KmView.KmViewType.k2dExactProj;

        List<ProjectionSettings> selectedProjParamsList = viewModel.CheckedProjParamsList;
        if (selectedProjParamsList == null) { return; }
        if (selectedProjParamsList.Count == 0) { return; }

        // Unless projections are placed relative to the front view, the independent placement
        // overload does the work. The chained placement below runs only when relative mode is on
        // or when that overload returns false.
        if (!viewModel.InsertProjectionsRelativeToFrontProj && cmd_CmAdd2DProjectionView(selectedProjParamsList, viewModel.SelectedViewCube.ViewCube3D, sheetId, vtype, strScale))
        {
          return;
        }

        McObjectId parentViewId = McObjectId.Null;
        KmViewInstance parentView = null;
        double samplingScale = -1;
        bool isScaleNotFinded = true;
        // The chosen sheet's document must be found; it is activated so that the new views land in
        // it.
        McDocument mcSourceDoc = McDocument.GetDocument(viewModel.SelectedSheet.ID);

        if (mcSourceDoc == null)
        {
          return;
        }

        mcSourceDoc.Activate();
        if (baseViewCube != null)
        {
          // Each pass creates and places one view. The loop has no count: it ends only when
          // linking or placement fails, or when an exception reaches the empty catch.
          while (true)
          {
            //Подключаем 2Д вид проекции к 3Д кубу
            KmViewInstance sampleView = KmProject.GetCurrent().CreateView(null, vtype, Plane3d.XYPlane, mcSourceDoc, KmProject.PrjType.KM);

            // Same scale rule as the overload: a parsed scale is applied before linking, otherwise
            // the first linked view's scale is reused for the rest.
            if (isScaleNotFinded && sampleView.TryGetScaleFromString(strScale, out samplingScale))
            {
              isScaleNotFinded = false;
            }

            if (!isScaleNotFinded)
              sampleView.DbEntity.DScale = samplingScale;

            if (sampleView.Set3dViewCube(baseViewCube.ID, true, isScaleNotFinded))
            {
              if (isScaleNotFinded)
              {
                samplingScale = sampleView.DbEntity.DScale;
                isScaleNotFinded = false;
              }

              //Присоединяем к первому виду параллельные оставшиеся
              if (parentViewId.IsNull)
              {
                // The first linked view becomes the parent. Each later view records it as parent
                // and is added to the parent's children.
                parentView = sampleView;
                parentViewId = sampleView.ID;
              }
              else
              {
                sampleView.SetParentID(parentViewId);
                parentView.AddChildId(sampleView.ID);
              }
              //

              //Разблокируем как в Set3dViewCube
              bool isLocked = sampleView.IsLocked;
              if (sampleView.IsLocked)
              {
                sampleView.IsLocked = false;
              }

              //Сохраняем изменения
              sampleView.DbEntity.Update();

              //Размещаем 2Д вид
              if (sampleView.Place2DSimpleProj(parentViewId != sampleView.ID, selectedProjParamsList) != hresult.s_Ok)
              {
                // Place2DSimpleProj gets false only for the parent view itself. A failed placement
                // erases this view and ends the loop.
                sampleView.DbEntity.Erase();
                break;
              }
              //

              //Блокируем как было, если не было другое
              sampleView.IsLocked = isLocked;

              // Refreshes the objects listed in IdObjInViewCubeForCloneObj for this view, then
              // redraws it.
              McObjectManager.UpdateObjects(sampleView.IdObjInViewCubeForCloneObj.Values);
              sampleView.Redraw(true);
            }
            else//Не создан параллельный вид, если не создан 3Д куб
            {
              sampleView.DbEntity.Erase();
              break;
            }
          }
        }
      }
      catch
      {
      }
    }

    /// <summary>
    /// Добавить вид схемы для существующего объекта
    /// </summary>
    public static void cmd_CmAddSchematicView()
    {
      if (!KmMain.IsKmLicensed(true))
      {
        return;
      }

      try
      {
        // Any exception, including one from a missing project, is swallowed and the command simply
        // ends.
        KmViewInstance sampleView = KmProject.GetCurrent().CreateView(null, KmView.KmViewType.k2dSchematic, Plane3d.XYPlane, null, KmProject.PrjType.KM);
        sampleView.PlaceObject();
      }
      catch
      {
      }
    }

    /// <summary>
    /// Добавить 3d вид для существующего объекта
    /// </summary>
    public static void cmd_CmAdd3dView()
    {
      if (!KmMain.IsKmLicensed(true))
      {
        return;
      }

      try
      {
        KmViewInstance sampleView = KmProject.GetCurrent().CreateView(null, KmView.KmViewType.k3d, Plane3d.XYPlane, null, KmProject.PrjType.KM);
        sampleView.PlaceObject();
      }
      catch
      {
      }
    }

    /// <summary>
    /// Добавить 3d куб вид
    /// </summary>
    public static void cmd_CmKm3dViewCube()
    {
      if (!KmMain.IsKmLicensed(true))
      {
        return;
      }

      try
      {
        // A new cube is placed interactively; errors are swallowed.
        Km3dViewCube viewCube = new Km3dViewCube();
        viewCube.PlaceObject();
      }
      catch
      {
      }
    }

    /// <summary>
    /// Переключение режима работы KM Modeling из KM 2D в KM 3D и обратно
    /// </summary>
    public static void cmd_CmKmUse3dModels()
    {
      if (!KmMain.IsKmLicensed(true))
      {
        return;
      }

      var prj = KmProject.GetCurrent();
      if (prj != null)
      {
        // Toggles the project mode, then writes it to application parameter 1051 only when the two
        // differ.
        prj.Is3dMode = !prj.Is3dMode;
        bool is3dmode = McParamManager.GetBoolParam(1051);
        // Зеркалирование
        if (is3dmode != prj.Is3dMode)
          McParamManager.SetParam(prj.Is3dMode, 1051);
      }

    }

    /// <summary>
    /// Обработка состояния кнопки (вкл. или  выкл. режим 3D Models в КМ)
    /// </summary>
    public static bool cmd_IsChecked_Use3dModels()
    {
      if (!KmMain.IsKmLicensed(true))
      {
        return false;
      }

      // A missing license or project shows the button unchecked.
      KmProject prj = KmProject.GetCurrent();
      return prj != null && prj.Is3dMode;
    }

    /// <summary>
    /// Команда вставки болтового соединения в 3d режиме (KM.NET)
    /// </summary>
    public static void cmd_CmKmBoltedConnection()
    {
      if (!KmMain.IsKmLicensed(true))
      {
        return;
      }

      // The previously placed connection and its multiple flag decide whether later passes clone.
      var prevBoltedConnectionInstance = (KmBoltedConnectionInstance)null;
      bool isMultipleInsertion = false;

      // Each pass places one connection in its own undo point. The loop ends on a failed
      // placement, a failed clone, or when a fresh object asks for neither cycle nor multiple
      // insertion.
      while (true)
      {
        using (McUndoPoint undoPoint = new McUndoPoint())
        {
          undoPoint.Start();
          var flags = McEntity.PlaceFlags.kNone;
          KmBoltedConnectionInstance boltedConnectionInstance = null;


          // Multiple mode: the previous connection is cloned and bound to a new project portion
          // inside a temporary undo point. That undo point is stopped only when binding succeeds.
          if (prevBoltedConnectionInstance != null && isMultipleInsertion)
          {
            var isBoltedConnectionInstanceCreated = false;

            using (McUndoPoint tempUndo = new McUndoPoint(true))
            {

              try
              {
                // The clone is reached through McDbObject to get its Entity. A failed cast leaves
                // null, and the next member access throws into the empty catch.
                boltedConnectionInstance =
                  ((McDbObject)(prevBoltedConnectionInstance.DbEntity.Clone() as McDbEntity))?.Entity as KmBoltedConnectionInstance;

                //создаем Km-объекты

                //центр
                var hostGroup = prevBoltedConnectionInstance.HostGroup;
                var prj = hostGroup.Project;

                var metaBoltedConnection = prevBoltedConnectionInstance.MetaBoltedConnection;
                if (metaBoltedConnection != null)
                {
                  var portion = prj.CreateBoltedConnectionInGroup(hostGroup);
                  if (portion != null)
                  {
                    //вносим в чертеж
                    boltedConnectionInstance.DbEntity.AddToCurrentDocument();

                    //связываем
                    var prjNodeDesignation = "pri";
                    // Links the clone's entity into the project tree under the new portion with
                    // the fixed designation pri.
                    var insPrj = portion.PrjNode.CreateInsertion(boltedConnectionInstance.DbEntity.Document, prjNodeDesignation);
                    if (insPrj != null && insPrj.SetObject(boltedConnectionInstance.DbEntity))
                    {
                      KmGenericObjects.BindKmObject(metaBoltedConnection, portion, false);
                      boltedConnectionInstance.SetIncludeInSpecification(prevBoltedConnectionInstance.IncludeInSpecification);
                      // The mark note is cleared on the copy, as the plate and pile commands
                      // also do for the new instance.
                      boltedConnectionInstance.MarkNoteID = McObjectId.Null;
                      // The flag tells PlaceObject that this is a copy, and it also makes the mode
                      // check below skip this pass.
                      flags = McEntity.PlaceFlags.kMultipleInsertion;
                      tempUndo.Stop();
                      isBoltedConnectionInstanceCreated = true;
                    }
                  }
                }

              }
              catch
              { }
            }
            // Any failure on the clone path ends the command; this pass's undo point is disposed
            // without Stop.
            if (!isBoltedConnectionInstanceCreated)
            {
              break;
            }
          }

          // First pass, or cycle mode without multiple: a fresh instance in the project's current
          // 2D or 3D mode, defaulting to 2D when there is no project.
          if (boltedConnectionInstance == null)
          {
            var prj = KmProject.GetCurrent();
            var bIs3d = false;
            if (prj != null)
            {
              bIs3d = prj.Is3dMode;
            }
            boltedConnectionInstance = new KmBoltedConnectionInstance(bIs3d);
          }

          // A failed or cancelled placement undoes only this pass and ends the loop; earlier
          // passes keep their stopped undo points.
          if (boltedConnectionInstance.PlaceObject(flags) != hresult.s_Ok)
          {
            undoPoint.Undo();
            break;
          }

          KmViewInstance viProduced = boltedConnectionInstance.HostViewInst;
          if (viProduced != null)
          {
            viProduced.Redraw(true);
          }
          // Modes are read only from freshly created instances; clones run under the mode of the
          // object they came from.
          if (flags != McEntity.PlaceFlags.kMultipleInsertion)
          {
            bool isCycleInsertion = boltedConnectionInstance.IsCycleInsertion;
            isMultipleInsertion = boltedConnectionInstance.IsMultipleInsertion;
            if (!isCycleInsertion && !isMultipleInsertion)
            {
              undoPoint.Stop();
              break;
            }
          }

          boltedConnectionInstance.DbEntity.Update();

          prevBoltedConnectionInstance = boltedConnectionInstance;

          undoPoint.Stop();
        }
      }
    }

    /// <summary>
    /// Команда вставки 2d узла фермы
    /// </summary>
    public static void cmd_CmIns2dJoint()
    {
      if (!KmMain.IsKmLicensed(true))
      {
        return;
      }

      var jointAssist = new KmJointAssist();

      // The assist collects the source objects, base point, bounds and scale; the command ends if
      // SelectObjects returns false.
      if (!jointAssist.SelectObjects())
        return;

      using (var undoPoint = new McUndoPoint())
      {
        undoPoint.Start();

        hresult hr = hresult.s_Ok;
        try
        {
          KmJointInstance theJoint = KmProject.GetCurrent().CreateJoint(jointAssist.ActiveGroup, jointAssist.OriginObjIds,
                         jointAssist.BasePoint_dcs, jointAssist.BoundSize, jointAssist.Scale, null, null);
          if (theJoint != null)
            hr = theJoint.PlaceObject(McEntity.PlaceFlags.kNone);
        }
        catch (System.Exception)
        {
          hr = hresult.e_Fail;
        }
        // s_False counts as success too; only failure codes and exceptions undo the joint.
        if (hr == hresult.s_Ok || hr == hresult.s_False)
        {
          undoPoint.Stop();
          return;
        }
        undoPoint.Undo();
      }
    }
    /// <summary> 
    /// Команда вставки накладки
    /// </summary> 
    public static void cmd_CmInsPlate()
    {
      // Collects the IDs of placed plates for this run; the list stays local.
      var vLastMultiInsertedObjsIds = new List<McObjectId>();

      if (!KmMain.IsKmLicensed(true))
      {
        return;
      }

      KmPlateInstance prevPlateInstance = null;
      bool isFirstInsertion = true;
      bool isMultipleInsertion = false;

      // Same clone-or-create loop as the bolted connection command, but failures throw. The catch
      // undoes the pass and returns, and the finally restores command echo on every pass.
      while (true)
      {
        using (var undoPoint = new McUndoPoint())
        {
          // Echo is read and switched off for each pass. The finally restores it before the next
          // pass reads it, so each pass starts from the user's setting.
          bool bSetCmdEcho = (bool)McNativeGate.GetSystemVariable(SystemVariable.CMDECHO);
          if (bSetCmdEcho)
          {
            McNativeGate.SetSystemVariable(SystemVariable.CMDECHO, false);
          }
          try
          {
            undoPoint.Start();

            KmPlateInstance where = null;
            var flags = McEntity.PlaceFlags.kNone;

            if (prevPlateInstance != null && isMultipleInsertion) // если режим непрерывной вставки
            {
              bool bSuccess = false;
              where = ((McDbObject)(prevPlateInstance.DbEntity.Clone() as McDbEntity))?.Entity as KmPlateInstance;
              // A clone that is not a KmPlateInstance ends the command through the catch.
              if (where == null) { throw new InvalidOperationException(); }

              //создаем Km-объекты
              var hostGroup = prevPlateInstance.HostGroup;
              var prj = hostGroup.Project;

              var metaPlate = prevPlateInstance.MetaPlate;
              if (metaPlate != null)
              {
                var portion = prj.CreatePlateInGroup(hostGroup);
                if (portion != null)
                {//вносим в чертеж
                  where.DbEntity.AddToCurrentDocument();

                  //связываем
                  var prjNodeDesignation = "pri";
                  var insPrj = portion.PrjNode.CreateInsertion(where.DbEntity.Document, prjNodeDesignation);
                  if (insPrj != null && insPrj.SetObject(where.DbEntity))
                  {
                    KmGenericObjects.BindKmObject(metaPlate, portion, false);
                    where.SetIncludeInSpecification(prevPlateInstance.IncludeInSpecification);
                    where.MarkNoteID = McObjectId.Null;
                    // Marks the pass as a copy; the bitwise test below uses this to skip the mode
                    // check.
                    flags |= McEntity.PlaceFlags.kMultipleInsertion;
                    bSuccess = true;
                  }
                }
              }
              // Any broken step of the cloning leaves bSuccess false and undoes the pass.
              if (!bSuccess) { throw new InvalidOperationException(); }
            }
            else
            {
              KmProject projKM = KmProject.GetCurrent();
              var where_vi = projKM.GetOrCreateWorkingViewInstance(null, Point3d.Origin, projKM.Is3dMode, true, null, projKM.CorrectProjType(KmProject.PrjType.KM));
              // The working view decides whether the new plate is created as 3D.
              if (where_vi == null) { throw new InvalidOperationException(); }
              where = new KmPlateInstance(where_vi.Is3d);
            }

            // A failed or cancelled placement is thrown as OperationCanceledException, so it is
            // undone as well.
            if (where.PlaceObject(flags) != hresult.s_Ok) { throw new OperationCanceledException(); }
            vLastMultiInsertedObjsIds.Add(where.ID);
            KmViewInstance where_ = where.HostViewInst; // Получим другое - начальной вставки не всегда хозяин!
            if (where_ != null) { where_.Redraw(true); }

            if (((int)flags & (int)McEntity.PlaceFlags.kMultipleInsertion) == 0)
            {//если первоначальная вставка
              bool isCycleInsertion = where.IsCycleInsertion;
              isMultipleInsertion = where.IsMultipleInsertion;
              if (!isCycleInsertion && !isMultipleInsertion)
              {
                break;
              }
            }
            where.DbEntity.Update();

            if (isFirstInsertion)
            {
              isFirstInsertion = false;
            }
            prevPlateInstance = where;
            continue;
          }
          catch
          {
            undoPoint.Undo();
            return;
          }
          finally
          {
            McNativeGate.SetSystemVariable(SystemVariable.CMDECHO, bSetCmdEcho);
          }
        }
      }
    }

    #endregion 

    #region runCommandA

    /// <summary>
    /// Команда вставки торцевого 3d узла фермы
    /// </summary>
    internal static List<McObjectId> InsertEndAngle3d()
    {
      // Goes through the profile worker with a non-column type string, so angles follow the beam
      // path there.
      return _cmd_insKmObject("endAngle");
    }

    internal static List<McObjectId> InsertSideAngle3d()
    {
      return _cmd_insKmObject("sideAngle");
    }

    public static void cmd_CmInsertEnd3dAngle()
    {
      InsertEndAngle3d();
    }

    public static void cmd_CmInsertSide3dAngle()
    {
      InsertSideAngle3d();
    }

    /// <summary>
    /// Shared flow of the simple cut commands. It creates a cutting tool of the given type and lets
    /// the supplied function, or the tool's own Edit, drive input. The undo point is kept only when
    /// editing reports true.
    /// </summary>
    private static void InsertCutting(Km3dCuttingTool.CutType cuttingType, Func<Km3dCuttingTool, bool> cuttingEditFunction)
    {
      if (!KmMain.IsKmLicensed(true))
      {
        return;
      }

      var undoPoint = new McUndoPoint(true);
      Km3dCuttingTool cutting = Km3dCuttingTool.CreateByType(cuttingType);
      if (cutting != null)
      {
        // A null function means the tool's default editor. Callers passing ByPlane cast the tool
        // to Km3dCuttingByPlane to reach plane-based or object-based input.
        bool bEdited = (cuttingEditFunction != null) ? cuttingEditFunction(cutting) : cutting.Edit();
        if (bEdited)
        {
          undoPoint.Stop();
          return;
        }
      }
      // A null tool or a false edit result rolls back everything created.
      undoPoint.Undo();
    }

    // Врезка по плоскости
    public static void cmd_CmCutByPlane()
    {
      InsertCutting(Km3dCuttingTool.CutType.ByPlane,
        (c) => ((Km3dCuttingByPlane)c).Edit_Plane());
    }

    // Врезка по профилям
    public static void cmd_CmCutProfiles()
    {
      if (!KmMain.IsKmLicensed(true))
      {
        return;
      }

      // Option IDs of 1 and above are menu keywords; the negative values are loop outcomes.
      // SelectGeometry returns a non-negative ID for a chosen keyword and -1 for an accepted face.
      const int optOnePoint = 1;
      const int optTwoPoints = 2;
      const int optThreePoints = 3;
      const int optFace = 4;
      const int optAccepted = -1; //плоскость задана
      const int optCanceled = -3; //ввод прерван

      List<McObjectId> profIDs = new List<McObjectId>();
      // The selection filter accepts only KmObjectInstance profiles.
      var inputJigSelect = new InputJig { For3d = true };
      inputJigSelect.SelectionAddFilter += (s, e) =>
      {
        e.Result = e.ObjectId.IdentifiesObjectOfTypeID(KmObjectInstance.TypeID);
      };

      // Repeats until at least one profile is chosen. Cancel with an empty selection ends the
      // command; any other empty result asks again.
      while (true)
      {
        InputResult.ResultCode result = inputJigSelect.SelectObjects(Resources.Strings.SelectProfilesToCutOrExtend, ref profIDs);
        if (profIDs.Count <= 0)
        {
          if (result == InputResult.ResultCode.Cancel)
          {
            return;
          }
          continue;
        }
        break;
      }
      //
      int nProfilesToCut = profIDs.Count;
      // Three parallel arrays indexed like profIDs; an ID that does not resolve to a profile
      // leaves null entries in all three.
      KmObjectInstance[] profiles = new KmObjectInstance[nProfilesToCut];
      Km3dUtil.KmObjectInfo[] profileInfos = new Km3dUtil.KmObjectInfo[nProfilesToCut];
      Km3dCuttingService[] cuttingServices = new Km3dCuttingService[nProfilesToCut];

      for (int i = 0; i < nProfilesToCut; i++)
      {
        var profile = profIDs[i].GetObjectOfType<KmObjectInstance>();
        if (profile != null)
        {
          profiles[i] = profile;
          profileInfos[i] = Km3dUtil.KmObjectInfo.FromObject(profile);
          cuttingServices[i] = profile.CuttingService;
        }
      }

      // Preview graphics are drawn under the keys Cuttings and Lines and cleared when input ends.
      var tg = new Km3dUtil.TransientGraphicsEx();

      Func<Point3d, Point3d, Point3d, Point3d, Polyline3d[]> funcCreatePolygones = (pt1, pt2, pt3, pt4) =>
      {
        Polyline3d[] polylines = null;
        if ((pt3.Z < pt2.Z && pt4.Z > pt1.Z) || (pt3.Z > pt2.Z && pt4.Z < pt1.Z))
        {
          //линия1-2 пересекается с линией 3-4
          var line1 = new Line3d(pt1, pt2);
          var line2 = new Line3d(pt3, pt4);
          Point3d ptIntersection;
          line1.IntersectWith(line2, out ptIntersection);

          //создаем 2 полилинии1 (pt1, pt4, ptIntersection) и 2 (pt2, pt3, ptIntersection)
          polylines = new Polyline3d[]
          {
            new Polyline3d(new Point3d[]{pt1, pt4, ptIntersection}),
            new Polyline3d(new Point3d[]{pt2, pt3, ptIntersection})
          };
        }
        else
        {
          //полигон 1(pt1, pt2, pt3, pt4)
          polylines = new Polyline3d[]
          {
            new Polyline3d(new Point3d[]{pt1, pt2, pt3, pt4})
          };
        }
        return polylines;
      };

      // Draws the preview for a candidate plane; null hides it. For each profile the plane is
      // moved into the profile's local frame, where Z runs along the profile. A plane parallel to
      // the profile axis draws nothing for that profile.
      Action<Plane3d> funcShowGraphics = (p) =>
      {
        if (p == null)
        {
          tg.Hide("Cuttings");
          return;
        }

        var entGeoms = new List<EntityGeometry>();
        for (int i = 0; i < nProfilesToCut; i++)
        {
          Km3dUtil.KmObjectInfo ldi = profileInfos[i];

          Plane3d plane = (Plane3d)((Plane3d)p.Clone()).TransformBy(ldi.TfmInversed);

          if (!plane.Normal.IsPerpendicularTo(Vector3d.ZAxis, KmUtil.Tol))
          {
            //раздвигаем сечение на 20 процентов
            var boundsLocal = ldi.SectionBoundsLocal;
            double dbWidth = boundsLocal.SizeByX;
            double dbHeight = boundsLocal.SizeByY;
            // The margin is 20 percent of the larger section size. For a 200 by 100 section koef
            // is 40, so the outline grows by 40 on every side.
            double koef = Math.Max(dbWidth, dbHeight) * 0.2;
            Vector3d ptLocalMin = boundsLocal.MinPoint.GetAsVector() - new Vector3d(koef, koef, 0.0);
            Vector3d ptLocalMax = boundsLocal.MaxPoint.GetAsVector() + new Vector3d(koef, koef, 0.0);


            //вычисляем проекции поперечных точек сечения пионерного профиля на режущую плоскость
            Point3d pt1 = new Point3d(ptLocalMin.X, ptLocalMin.Y, 0.0).Project(plane, Vector3d.ZAxis);
            Point3d pt2 = new Point3d(ptLocalMin.X, ptLocalMax.Y, 0.0).Project(plane, Vector3d.ZAxis);
            Point3d pt3 = new Point3d(ptLocalMax.X, ptLocalMax.Y, 0.0).Project(plane, Vector3d.ZAxis);
            Point3d pt4 = new Point3d(ptLocalMax.X, ptLocalMin.Y, 0.0).Project(plane, Vector3d.ZAxis);

            //полигон1 контура по сечению 
            var polylineCS = new Polyline3d(new Point3d[]{pt1, pt2, pt3, pt4});
            // The enlarged section rectangle, projected along the profile axis onto the plane, is
            // mapped back to world space and drawn as the light cut outline.
            polylineCS.SetClosed(true);
            polylineCS.TransformBy(ldi.Tfm);

            entGeoms.Add(new EntityGeometry(new Hatch(polylineCS, 0.0, 0.0, false))
            { Color = Color.FromArgb(255, 241, 196), Transparency = 0.8 });
            entGeoms.Add(new EntityGeometry(polylineCS)
            { Color = Color.FromArgb(255, 241, 196), Weight = 50, Transparency = 0.7 });

            // Profile extensions at the start and the end; both stay zero when the profile has no
            // cutting service.
            double extendStart = 0.0;
            double extendEnd = 0.0;
            //получаем расширения начала и конца профиля
            Km3dCuttingService cuttingService = cuttingServices[i];
            if (cuttingService != null)
            {
              cuttingService.GetExtendings(out extendStart, out extendEnd);
            }
            //

            //проверяем расположен ли начало плоскости ближе к началу или концу профиля
            Point3d ptClosestEnd = ldi.StartMidPointLocal.Project(plane, Vector3d.ZAxis);
            // True when the plane, measured at the projection of the start midpoint, lies nearer
            // the profile end. The removed body is then drawn from the end face, otherwise from
            // the start face.
            bool bPlaneIsCloseToEnd = Pelvira.Util.FLT(ptClosestEnd.DistanceTo(ldi.EndMidPointLocal),
              ptClosestEnd.DistanceTo(ldi.StartMidPointLocal), KmUtil.dTol);
            //

            //расширяем сечения профиля для поиска контуров его сечений   
            var koef2 = 0.01;
            // A 0.01 margin keeps the drawn body just outside the section. Its base sits at Z =
            // Length + extendEnd near the end, or at -extendStart near the start.
            ptLocalMin = boundsLocal.MinPoint.GetAsVector() - new Vector3d(koef2, koef2, 0.0);
            ptLocalMax = boundsLocal.MaxPoint.GetAsVector() + new Vector3d(koef2, koef2, 0.0);

            Point3d ptLocal1 = new Point3d(ptLocalMin.X, ptLocalMin.Y,
              (bPlaneIsCloseToEnd ? ldi.Length + extendEnd : -extendStart));
            Point3d ptLocal2 = new Point3d(ptLocalMin.X, ptLocalMax.Y,
              (bPlaneIsCloseToEnd ? ldi.Length + extendEnd : -extendStart));
            Point3d ptLocal3 = new Point3d(ptLocalMax.X, ptLocalMax.Y,
              (bPlaneIsCloseToEnd ? ldi.Length + extendEnd : -extendStart));
            Point3d ptLocal4 = new Point3d(ptLocalMax.X, ptLocalMin.Y,
              (bPlaneIsCloseToEnd ? ldi.Length + extendEnd : -extendStart));

            //поиск точек проекции pt1...pt4 на плоскость сечения
            Point3d pt11 = ptLocal1.Project(plane, Vector3d.ZAxis);
            Point3d pt21 = ptLocal2.Project(plane, Vector3d.ZAxis);
            Point3d pt31 = ptLocal3.Project(plane, Vector3d.ZAxis);
            Point3d pt41 = ptLocal4.Project(plane, Vector3d.ZAxis);

            // The base rectangle, its projection on the plane and four side faces joining matching
            // edges make up the magenta body between the profile face and the plane.
            var polylines = new List<Polyline3d>();

            //полигон1(pt1, pt2, pt3, pt4)
            polylines.Add(new Polyline3d(new Point3d[]{ptLocal1, ptLocal2, ptLocal3, ptLocal4}));
            //полигон2(pt11, pt21, pt31, pt41)
            polylines.Add(new Polyline3d(new Point3d[] { pt11, pt21, pt31, pt41 }));

            polylines.AddRange(funcCreatePolygones(ptLocal1, ptLocal2, pt21, pt11));
            polylines.AddRange(funcCreatePolygones(ptLocal2, ptLocal3, pt31, pt21));
            polylines.AddRange(funcCreatePolygones(ptLocal3, ptLocal4, pt41, pt31));
            polylines.AddRange(funcCreatePolygones(ptLocal4, ptLocal1, pt11, pt41));
            //

            foreach (var pl in polylines)
            {
              pl.SetClosed(true);
              pl.TransformBy(ldi.Tfm);

              entGeoms.Add(new EntityGeometry(new Hatch(pl, 0.0, 0.0, false))
              { Color = Color.Magenta, Transparency = 0.8 });
              entGeoms.Add(new EntityGeometry(pl)
              { Color = Color.Magenta, Weight = 50, Transparency = 0.7 });
            }
          }
        }

        // With nothing to draw, any earlier preview is hidden.
        if (entGeoms.Count > 0)
        {
          tg.Show("Cuttings", entGeoms);
        }
        else
        {
          tg.Hide("Cuttings");
        }
      };

      // The one-point and two-point options build the plane from profiles[0], so they are offered
      // only when one profile is selected.
      InputJig.CommandBuilder cmdBuilder = new InputJig.CommandBuilder();
      if (nProfilesToCut == 1)
      {
        cmdBuilder.Add(optOnePoint, Resources.Strings.OnePoint_Option);
        cmdBuilder.Add(optTwoPoints, Resources.Strings.TwoPoints);
      }
      cmdBuilder.Add(optThreePoints, Resources.Strings.ThreePoints_Option);
      cmdBuilder.Add(optFace, Resources.Strings.InputOption_SelectPlane_PlanarFace);

      InputJig inputJig = null;
      InputJig inputJigFace = null;

      // Input starts in face-picking mode.
      int iOption = optFace;
      // Holds up to three picked points; iPoint is the index currently being asked for.
      Point3d[] points = new Point3d[3];
      int iPoint = 0;
      Plane3d cuttingPlane = null;

      for (; ; )
      {
        // Face mode uses a second jig with snapping limited to object centers. It picks a planar
        // face, ignores the selected profiles and previews the face's plane on mouse move.
        if (iOption == optFace)
        {
          // The last plane previewed, so the preview is redrawn only when the hovered plane
          // changes beyond tolerance, appears or disappears.
          var cachedCuttingPlane = (Plane3d)null; //отработанная режущая плоскость
          if (inputJigFace == null)
          {
            inputJigFace = new InputJig { For3d = true };
            inputJigFace.AutoSnap = AutoSnapMode.Off;
            inputJigFace.SnapMode = OsnapModeMask.None;
            inputJigFace.SnapOverrideMode = InputJig.OsnapOverrideMode.Add;
            inputJigFace.SnapMode3D = Osnap3dModeMask.None;
            inputJigFace.Snap3dOverrideMode = InputJig.Osnap3dOverrideMode.ObjectCenter;
            inputJigFace.ExcludeObjects(profIDs);
            inputJigFace.SetCommands(cmdBuilder.State(-1, iOption).ToString());

            inputJigFace.MouseMove += (s, e) =>
            {
              cuttingPlane = e?.Geometry?.Plane;
              // When both planes exist they are compared within tolerance; otherwise any switch
              // between null and non-null counts as a change.
              if ((cuttingPlane != null && cachedCuttingPlane != null)
                ? !cuttingPlane.IsEqualTo(cachedCuttingPlane, KmUtil.Tol)
                : cuttingPlane != cachedCuttingPlane)
              {
                cachedCuttingPlane = cuttingPlane;
                funcShowGraphics(cuttingPlane);
              }
            };
          }

          InputResult inputFace;
          EntityGeometry entGeom;
          iOption = Km3dUtil.SelectGeometry(inputJigFace, Resources.Strings.SpecifyPlanarFace_Prompt,
            null, EntityGeomType.kPlaneSegment, Input3dOptions.None, out entGeom, out inputFace);
          // A keyword switches the option and restarts the loop. An accepted face takes its plane.
          // Any other result keeps iOption as returned and ends input.
          if (iOption >= 0)
          {
            continue;//выбрана опция
          }
          if (iOption == optAccepted)
          {
            cuttingPlane = ((InputEventArgs)inputFace)?.Geometry?.Plane;
          }
          break;
        }

        // Builds a plane from the points gathered so far for the current option; it returns null
        // until enough distinct points exist.
        Func<Plane3d> funcCreateCuttingPlane = () =>
        {
          //пытаемся создать режущую плоскость из точек
          Plane3d cuttingPlane1 = null;
          switch (iOption)
          {
            // One point: the plane through the point's closest point on the profile axis, with the
            // axis direction as its normal.
            case optOnePoint:
              {
                var line = new Line3d(profiles[0].GetStart(), profiles[0].GetEnd());
                cuttingPlane1 = new Plane3d(line.ClosestPointTo(points[0]), line.Direction);
              }
              break;
            case optTwoPoints:
              {
                // Two points: defined only once the second point differs from the first. The
                // direction is taken into profile coordinates, and no plane is made if it runs
                // along the profile axis. The plane contains that direction and the profile's
                // local X, or local Y when the direction's XY part is roughly parallel to X.
                if (iPoint == 1 && !points[0].IsEqualTo(points[1], KmUtil.Tol))
                {
                  Vector3d zAxisRotated = (points[1] - points[0]).GetNormal();
                  Matrix3d tfmProfile;
                  profiles[0].GetECS(out tfmProfile);
                  zAxisRotated = tfmProfile.Inverse() * zAxisRotated;

                  if (!zAxisRotated.IsParallelTo(Vector3d.ZAxis, KmUtil.Tol))
                  {
                    Vector3d xAxisRotated = Vector3d.XAxis;
                    if (KmUtil.IsRoughParallelTo(new Vector3d(zAxisRotated.X, zAxisRotated.Y, 0.0), Vector3d.XAxis))
                    {
                      xAxisRotated = Vector3d.YAxis;
                    }
                    cuttingPlane1 = new Plane3d(points[0], tfmProfile * xAxisRotated, tfmProfile * zAxisRotated);
                  }
                }
              }
              break;
            case optThreePoints:
              {
                // Three points: defined only when all three are pairwise distinct; points[1] is
                // passed first.
                if (iPoint == 2)
                {
                  if (!points[0].IsEqualTo(points[1], KmUtil.Tol) && !points[0].IsEqualTo(points[2], KmUtil.Tol) &&
                    !points[1].IsEqualTo(points[2], KmUtil.Tol))
                  {
                    cuttingPlane1 = new Plane3d(points[1], points[0], points[2]);
                  }
                }
              }
              break;
          }
          return cuttingPlane1;
        };

        //продолжаем отслеживать точки
        if (inputJig == null)
        {
          // Point jig: each mouse move writes the hovered point into the current slot, so the
          // preview plane follows the cursor. It also draws the polyline through the points picked
          // so far.
          inputJig = new InputJig { For3d = true };
          inputJig.MouseMove += (s, e) =>
          {
            points[iPoint] = e.Point;

            //попытка создания режущей плоскости из точек
            cuttingPlane = funcCreateCuttingPlane();
            funcShowGraphics(cuttingPlane);
            //

            //рисование точек
            Polyline3d polyline = null;
            if (iPoint == 1) //отрисовка первой отрезка
            {
              polyline = new Polyline3d(new Point3d[] { points[0], points[1] });
            }
            else if (iPoint == 2)//2-ух отрезков
            {
              polyline = new Polyline3d(new Point3d[] { points[0], points[1], points[2] });
            }

            if (polyline != null)
            {
              polyline.SetClosed(true);
              tg.Show("Lines", new EntityGeometry(polyline) { Weight = 25, Color = Color.White });
            }
            //
          };
        }

        // The menu state marks the current option.
        inputJig.SetCommands(cmdBuilder.State(-1, iOption).ToString());

        string strPromptPoint = string.Empty;
        // The prompt depends on the point index; one-point mode asks for the plane position
        // instead.
        if (iPoint == 0)
        {
          strPromptPoint = (iOption == optOnePoint)
            ? Resources.Strings.SetCuttingPlanePosition_Prompt
            : Resources.Strings.Specify1stPoint_Prompt;
        }
        else if (iPoint == 1)
        {
          strPromptPoint = Resources.Strings.Specify2ndPoint_Prompt;
        }
        else if (iPoint == 2)
        {
          strPromptPoint = Resources.Strings.Specify3rdPoint_Prompt;
        }

        InputResult input = inputJig.GetPoint(strPromptPoint);
        if (input.Result == InputResult.ResultCode.Normal)
        {
          points[iPoint] = input.Point;

          //проверяем, чтобы не было повторений в отслеживаемых точках
          bool bDifferentPoints = true;
          // In two-point and three-point modes, a point equal to an earlier one is rejected and
          // the same index is asked for again.
          if (iOption == optTwoPoints || iOption == optThreePoints)
          {
            Point3d ptCur = points[iPoint];
            for (int i = iPoint - 1; i >= 0; --i)
            {
              bDifferentPoints = !ptCur.IsEqualTo(points[i]);
              if (!bDifferentPoints)
              {
                //есть повторение
                break;
              }
            }
          }
          //

          if (bDifferentPoints)
          {
            // The last needed point fixes the plane and leaves the loop with iOption set to
            // accepted; cuttingPlane can still be null if the points give no plane.
            if (iOption == optOnePoint && iPoint == 0 ||
                (iOption == optTwoPoints && iPoint == 1) ||
                (iOption == optThreePoints && iPoint == 2))
            {
              cuttingPlane = funcCreateCuttingPlane();
              iOption = optAccepted;
              break;
            }

            iPoint++;
          }
        }
        else if (input.Result == InputResult.ResultCode.Cancel)
        {
          iOption = optCanceled;
          break;
        }
        else if (input.Result == InputResult.ResultCode.Command)
        { //Биться до корректного ввода!
          // A keyword switches the option and restarts point collection from the first point.
          iOption = inputJig.GetCommand().CommandID;
          iPoint = 0;
          tg.Clear();
        }
      }
      // The preview is cleared on every exit from input.
      tg.Clear();

      //подправляем режущие плоскости профилей
      if (iOption == optAccepted && cuttingPlane != null)
      {
        McUndoPoint tempUndo = null;

        for (int i = 0; i < nProfilesToCut; ++i)
        {
          Km3dUtil.KmObjectInfo ldi = profileInfos[i];

          //проверяем нормаль плоскости относительно оси Z профиля
          var profileDirection = ldi.EndPointWorld - ldi.StartPointWorld;
          // Profiles parallel to the plane are skipped, since the plane does not cross their axis.
          if (!cuttingPlane.Normal.IsPerpendicularTo(profileDirection, KmUtil.Tol))
          {
            //создаем и добавляем в список новую режущую плоскость
            Km3dCuttingService cuttingService = cuttingServices[i];

            if (cuttingService != null)
            {
              // One temporary undo point, opened on the first cut, covers the cuts added to all
              // profiles.
              if (tempUndo == null) //та же транзакция
              {
                tempUndo = new McUndoPoint(true);
              }

              var cutting = new Km3dCuttingByPlane();

              //добавление новой резки
              bool bAddCutting = cuttingService.AddCuttingTool(cutting, true);

              //Задание параметров резки
              if (bAddCutting)
              {
                // The plane is set only when the service accepted the new tool.
                cutting.SetCuttingPlane(cuttingPlane);
              }
            }
          }
        }

        if (tempUndo != null)
        {
          tempUndo.Stop();
        }
      }
    }

    /// <summary>
    /// Enabled while at least one document is open.
    /// </summary>
    public static bool IsCmCutProfilesEnabled()
    {
      List<McDocument> docs = McDocumentsManager.GetDocuments();

      if (docs == null || docs.Count == 0)
      {
        return false;
      }
      return true;
    }

    //Врезка по объекту
    public static void cmd_CmCutByObject()
    {
      InsertCutting(Km3dCuttingTool.CutType.ByPlane,
        (c) => ((Km3dCuttingByPlane)c).Edit_Object());
    }

    //Врезка по изделию
    public static void cmd_CmCutByPart()
    {
      InsertCutting(Km3dCuttingTool.CutType.ByPart, null);
    }

    //Врезка по эскизу
    public static void cmd_CmCutBySketch()
    {
      InsertCutting(Km3dCuttingTool.CutType.BySketch, null);
    }

    // Вставка 3d узла фермы
    public static void cmd_Ins3dJoint()
    {
      if (!KmMain.IsKmLicensed(true))
      {
        return;
      }

      // Созданный объект сразу вносим в чертеж, чтобы иметь возможность
      // набрать его НСК до вычисления координат точек вставки

      var undoPoint = new McUndoPoint(true);
      KmJoint3dInstance boltedJoint = new KmJoint3dInstance();
      // Successful placement keeps the joint; any other result undoes the undo point opened above.
      if (boltedJoint.PlaceObject() == hresult.s_Ok)
      {
        undoPoint.Stop();

        return;
      }
      undoPoint.Undo();
    }

    //Вставка 3d узла фермы из шаблона
    public static void cmd_Ins3dJointFromTemplate()
    {
      if (!KmMain.IsKmLicensed(true))
      {
        return;
      }

      var undoPoint = new McUndoPoint(true);
      var prompt = "Выберите существующий или постройте новый узел";
      // A selected existing joint is left as it is. Otherwise a new joint is placed in
      // multiple-insertion mode, and a failed placement is undone.
      var selectedObjectsInput = McObjectManager.SelectObject(prompt, KmJoint3dInstance.TypeID);

      if (selectedObjectsInput.GetObjectOfType<KmJoint3dInstance>() == null)
      {
        if (new KmJoint3dInstance().PlaceObject(McEntity.PlaceFlags.kMultipleInsertion).IsFailure())
        {
          undoPoint.Undo();
          return;
        }
      }
      undoPoint.Stop();
    }

    #endregion

    #region runCommand2

    /// <summary>
    /// Нарезать резьбу
    /// </summary>
    public static void cmd_ThreadedFastening()
    {
      if (!KmMain.IsKmLicensed(true))
      {
        return;
      }

      // Places the fastening first, then opens its edit dialog; a failed placement undoes and
      // returns.
      using (var undoPoint = new McUndoPoint(true))
      {
        undoPoint.Start();

        var where = new KmThreadedFasteningInstance();

        //Размещение объекта
        if (where.PlaceObject() != hresult.s_Ok)
        {
          undoPoint.Undo();
          return;
        }

        //Диалог
        if (where.OnEdit() != hresult.s_Ok)
        {
          undoPoint.Undo();
        }

        undoPoint.Stop();
      }
    }

    /// <summary>
    /// Вставка 3d узла фермы
    /// </summary>
    public static void cmd_CreateJoint()
    {
      if (!KmMain.IsKmLicensed(true))
      {
        return;
      }

      var undoPoint = new McUndoPoint(true);
      var where = new KmJoint3dInstance();

      // Созданный объект сразу вносим в чертеж, чтобы иметь возможность
      // набрать его НСК до вычисления координат точек вставки
      if (where.PlaceObject() == hresult.s_Ok)
      {
        undoPoint.Stop();

        return;
      }
      undoPoint.Undo();
    }



    public static void cmd_Cm3dWeld()
    {
      if (!KmMain.IsKmLicensed(true))
      {
        return;
      }

      var tmpWeld = new KmWeldInst();
      // Uses the current selection when there is one, otherwise asks for objects; the selection is
      // cleared afterwards.
      ICollection<McObjectId> selidsTwoSolidsIdsIC =
      (McObjectManager.SelectionSet.CurrentSelection.Count == 0) ? McObjectManager.SelectObjects(Resources.Strings.SelectObjects) : McObjectManager.SelectionSet.CurrentSelection;
      McObjectManager.SelectionSet.ClearSelection();

      WeldData tmpWeldData = new WeldData(1.0);
      // The selection service edits tmpWeldData for the chosen objects.
      new WeldDataSelectionService(selidsTwoSolidsIdsIC).Edit(tmpWeldData);

      // Exactly two objects give one weld from the edited data; a failed placement erases it.
      if (selidsTwoSolidsIdsIC.Count == 2)
      {
        tmpWeld.WeldData = tmpWeldData;
        if (tmpWeld.PlaceObject(McEntity.PlaceFlags.kNone) == hresult.e_Fail)
        {
          tmpWeld.DbEntity.Erase();
          return;
        }
      }
      else
      {
        var solidsIdsPairsConformity = new Dictionary<PairId, WeldData>();
        var weldEntitiesList = new List<KmWeldInst>();
        // With any other count, every unordered pair is taken once. For three IDs A, B and C the
        // pairs are (A,B), (A,C) and (B,C); (B,A) is skipped because (A,B) already exists.
        foreach (var id1 in selidsTwoSolidsIdsIC)
        { //составляем пары, без повторения в обратном порядке
          foreach (var id2 in selidsTwoSolidsIdsIC)
          {
            if (!(id1.Equals(id2)) &&
                (!solidsIdsPairsConformity.ContainsKey(new PairId(id1, id2)) &&
                    !solidsIdsPairsConformity.ContainsKey(new PairId(id2, id1))))
              solidsIdsPairsConformity.Add(new PairId(id1, id2), new WeldData(1.0));
          }
        }
        //распихиваем по парам ИД и их свойства
        foreach (var pairSolids in solidsIdsPairsConformity)
        {
          // Each edited weld whose two solid IDs match the pair, in either order, goes into that
          // pair's data, keyed by its ParentsId.
          foreach (var pair in tmpWeldData.mWelds.Where(pair =>
              (pairSolids.Key.id1.Equals(pair.Key.SolidId1) || pairSolids.Key.id1.Equals(pair.Key.SolidId2)) &&
              (pairSolids.Key.id2.Equals(pair.Key.SolidId1) || pairSolids.Key.id2.Equals(pair.Key.SolidId2))))// свариваем два ИД
            pairSolids.Value.mWelds.Add(pair.Value.ParentsId, pair.Value);

        }
        //создаем сварки по wireInst-ам
        foreach (var eachPair in solidsIdsPairsConformity)
        {
          // A weld instance is created for every pair, but only pairs that received welds get data
          // and are placed.
          weldEntitiesList.Add(new KmWeldInst());
          if (eachPair.Value.mWelds.Count != 0)
          {
            weldEntitiesList.Last().WeldData = new WeldData(eachPair.Value.mWelds, 1.0);
            if (weldEntitiesList.Last().PlaceObject(McEntity.PlaceFlags.kNone) ==
                hresult.e_Fail)
              tmpWeld.DbEntity.Erase();
          }
        }

      }
    }

    /// <summary>
    /// Спецификация всего чертежа
    /// </summary>
    public static void cmd_CmWeldSpecification()
    {
      if (!KmMain.IsKmLicensed(true))
      {
        return;
      }

      // Only the KmWeldSpecification constructor runs; the instance is not used afterwards.
      var res = new KmWeldSpecification();

    }

    #endregion

    #region runCommand3

    public static void cmd_cmProjectManagerExecuteCommand()
    {
      UI.KmPMHelper.ExecuteCommand();
    }

    /// <summary>
    /// Обновить/создать спецификацию
    /// </summary>
    public static void cmd_CmCreateSpecification()
    {

      if (!KmMain.IsKmLicensed(true))
      {
        return;
      }

      // The table is created before the project check, then filled from the active group of the
      // current project.
      var repTable = new KmSpecTable();

      KmProject theProject = KmProject.TryGetCurrent();
      if (theProject == null)
      {
        return;
      }
      repTable.ShowUpdatedTable(theProject.GetActiveGroup(), null, false);

    }


    /// <summary>
    /// Обновить/создать ведомость элементов конструкции
    /// </summary>
    public static void cmd_CmUpdateElementsReport()
    {
      if (!KmMain.IsKmLicensed(true))
      {
        return;
      }

      var repTable = new KmElemReportTable();

      KmProject theProject = KmProject.TryGetCurrent();
      if (theProject == null)
      {
        return;
      }
      repTable.ShowUpdatedTable(theProject.GetActiveGroup(), null, false);
    }

    /// <summary>
    /// Освободить номера узлов перешедших из QT в xProject
    /// </summary>
    public static void cmd_FreeJointNumbers()
    {
      if (!KmMain.IsKmLicensed(true))
      {
        return;
      }

      KmProject theProject = KmProject.TryGetCurrent();
      if (theProject == null) { return; }

      McPrjNode prjJointNode = theProject.GetRootJointsDataNode();
      if (prjJointNode == null) { return; }
      //
      var freeIndices = (List<int>)prjJointNode.ObjectProperties.GetValueEx("FreeIndices", new List<int>());
      var usedIndices = (List<int>)prjJointNode.ObjectProperties.GetValueEx("UsedIndices", new List<int>());

      StringBuilder sb = new StringBuilder("Свободные номера узлов: ");
      foreach (int index in freeIndices)
      {
        sb.Append(index);
        sb.Append(";");
      }

      //окно с индексами
      McContext.ShowNotification(sb.ToString());
      InputJig inputJig = new InputJig();


      // Null or empty input leaves both lists unchanged.
      string input = inputJig.GetText("Новый список номеров, разделенный точкой с запятой:");
      if (input == null || input.Length == 0) { return; }

      string[] nums = input.Split(';');
      if (nums != null)
      {
        // All free numbers move to used, then the typed numbers become the new free list. Example:
        // free [3,5], used [1,2], input 2;7;x. Used becomes [1,2,3,5], then 2 moves to free and 7
        // is added, giving free [2,7] and used [1,3,5]; x and empty parts are ignored.
        foreach (int track_mark_num in freeIndices)
        {
          usedIndices.Add(track_mark_num);
        }
        freeIndices.Clear();

        foreach (var strNum in nums)
        {
          int newNum;
          if (Int32.TryParse(strNum, out newNum))
          {
            freeIndices.Add(newNum);
            usedIndices.Remove(newNum);
          }
        }

        if (freeIndices.Count > 1)
        {
          freeIndices.Sort();
        }
        if (usedIndices.Count > 1)
        {
          usedIndices.Sort();
        }

        prjJointNode.ObjectProperties["FreeIndices"] = freeIndices;
        prjJointNode.ObjectProperties["UsedIndices"] = usedIndices;
      }
    }

    /// <summary>
    /// Получить использованные номера узлов перешедших из QT в xProject
    /// </summary>
    public static void cmd_UsedJointNumbers()
    {
      if (!KmMain.IsKmLicensed(true))
      {
        return;
      }

      KmProject theProject = KmProject.TryGetCurrent();
      if (theProject == null) { return; }

      McPrjNode prjJointNode = theProject.GetRootJointsDataNode();
      if (prjJointNode == null) { return; }
      //
      var freeIndices = (List<int>)prjJointNode.ObjectProperties.GetValueEx("FreeIndices", new List<int>());
      var usedIndices = (List<int>)prjJointNode.ObjectProperties.GetValueEx("UsedIndices", new List<int>());

      StringBuilder sb = new StringBuilder("Использованные номера узлов: ");
      foreach (int index in usedIndices)
      {
        sb.Append(index);
        sb.Append(";");
      }

      //окно с индексами
      McContext.ShowNotification(sb.ToString());
      InputJig inputJig = new InputJig();


      string input = inputJig.GetText("Новый список номеров, разделенный точкой с запятой:");
      if (input == null || input.Length == 0) { return; }

      string[] nums = input.Split(';');
      if (nums != null)
      {
        // Mirror of the free-number command: all used numbers return to free, and each typed
        // number becomes used and is removed from free.
        foreach (int track_mark_num in usedIndices)
        {
          freeIndices.Add(track_mark_num);
        }
        usedIndices.Clear();

        foreach (var strNum in nums)
        {
          int newNum;
          if (Int32.TryParse(strNum, out newNum))
          {
            usedIndices.Add(newNum);
            freeIndices.Remove(newNum);
          }
        }

        if (freeIndices.Count > 1)
        {
          freeIndices.Sort();
        }
        if (usedIndices.Count > 1)
        {
          usedIndices.Sort();
        }

        prjJointNode.ObjectProperties["FreeIndices"] = freeIndices;
        prjJointNode.ObjectProperties["UsedIndices"] = usedIndices;
      }
    }
    #endregion

    #region runCommand2nd

    /// <summary>
    /// Вставка ограждения
    /// </summary>
    public static void cmd_CmFence()
    {
      if (!KmMain.IsKmLicensed(true))
      {
        return;
      }

      KmFenceInst prevFenceInstance = null;
      bool isMultipleInsertion = false;

      while (true)
      {
        using (var undoPoint = new McUndoPoint())
        {
          undoPoint.Start();

          McEntity.PlaceFlags flags = McEntity.PlaceFlags.kNone;
          KmFenceInst fenceInstance = null;
          Matrix3d tfmToWorld = Matrix3d.Identity;

          // A copy starts from a clone of the previous fence. It is moved by that fence's ECS
          // before being added to the drawing and is flagged for multiple insertion.
          if (prevFenceInstance != null && isMultipleInsertion)
          {
            prevFenceInstance.GetECS(out tfmToWorld);

            var isFenceCreated = false;

            using (McUndoPoint tempUndo = new McUndoPoint(true))
            {
              try
              {
                fenceInstance = ((McDbObject)(prevFenceInstance.DbEntity.Clone() as McDbEntity))?.Entity as KmFenceInst;

                //создаем Km-объекты
                var hostGroup = prevFenceInstance.HostGroup;
                var prj = hostGroup.Project;

                var metaFence = prevFenceInstance.MetaFence;
                if (metaFence != null)
                {
                  var portion = prj.CreateFenceInGroup(hostGroup);
                  if (portion != null)
                  {//вносим в чертеж
                    fenceInstance.DbEntity.Transform(tfmToWorld);
                    fenceInstance.DbEntity.AddToCurrentDocument();
                    fenceInstance.IsMultipleInsertion = true;

                    //связываем
                    var prjNodeDesignation = "pri";
                    var insPrj = portion.PrjNode.CreateInsertion(fenceInstance.DbEntity.Document, prjNodeDesignation);

                    if (insPrj != null && insPrj.SetObject(fenceInstance.DbEntity))
                    {
                      KmGenericObjects.BindKmObject(metaFence, portion, false);
                      fenceInstance.SetIncludeInSpecification(prevFenceInstance.IncludeInSpecification);
                      prevFenceInstance.MarkNoteID = McObjectId.Null;
                      flags = McEntity.PlaceFlags.kMultipleInsertion;
                      tempUndo.Stop();
                      isFenceCreated = true;
                    }
                  }
                }

              }
              catch
              { }
            }
            if (!isFenceCreated)
            {
              break;
            }
          }

          if (fenceInstance == null)
          {
            fenceInstance = new KmFenceInst();
          }

          if (fenceInstance.PlaceObject(flags) != hresult.s_Ok)
          {
            undoPoint.Undo();
            break;
          }
          var viProduced = fenceInstance.HostViewInst;
          if (viProduced != null)
          {
            viProduced.Redraw(true);
          }
          if (flags != McEntity.PlaceFlags.kMultipleInsertion)
          {
            bool isCycleInsertion = fenceInstance.IsCycleInsertion;
            isMultipleInsertion = fenceInstance.IsMultipleInsertion;
            if (!isCycleInsertion && !isMultipleInsertion)
            {
              undoPoint.Stop();
              break;
            }
          }

          fenceInstance.DbEntity.Update();

          prevFenceInstance = fenceInstance;

          undoPoint.Stop();
        }
      }
    }

    /// <summary>
    /// Вставка сваи
    /// </summary>
    public static void cmd_CmPile()
    {
      // Piles are checked against the Rf license, unlike the KM license used by the other commands
      // in this class.
      if (!KmMain.IsRfLicensed(true))
      {
        return;
      }

      KmPileInst prevPileInstance = null;
      bool isMultipleInsertion = false;

      while (true)
      {
        using (var undoPoint = new McUndoPoint())
        {
          undoPoint.Start();

          McEntity.PlaceFlags flags = McEntity.PlaceFlags.kNone;
          KmPileInst pileInstance = null;

          // Same clone-and-bind loop as the bolted connection command.
          if (prevPileInstance != null && isMultipleInsertion)
          {
            var isPileCreated = false;

            using (McUndoPoint tempUndo = new McUndoPoint(true))
            {
              try
              {
                pileInstance = ((McDbObject)(prevPileInstance.DbEntity.Clone() as McDbEntity))?.Entity as KmPileInst;

                //создаем Km-объекты
                var hostGroup = prevPileInstance.HostGroup;
                var prj = hostGroup.Project;

                var metaPile = prevPileInstance.MetaPile;
                if (metaPile != null)
                {
                  var portion = prj.CreatePileInGroup(hostGroup);
                  if (portion != null)
                  {//вносим в чертеж
                    pileInstance.DbEntity.AddToCurrentDocument();

                    //связываем
                    var prjNodeDesignation = "pri";
                    var insPrj = portion.PrjNode.CreateInsertion(pileInstance.DbEntity.Document, prjNodeDesignation);

                    if (insPrj != null && insPrj.SetObject(pileInstance.DbEntity))
                    {
                      KmGenericObjects.BindKmObject(metaPile, portion, false);
                      pileInstance.SetIncludeInSpecification(prevPileInstance.IncludeInSpecification);
                      pileInstance.MarkNoteID = McObjectId.Null;
                      flags = McEntity.PlaceFlags.kMultipleInsertion;
                      tempUndo.Stop();
                      isPileCreated = true;
                    }
                  }
                }

              }
              catch
              { }
            }
            if (!isPileCreated)
            {
              break;
            }
          }

          if (pileInstance == null)
          {
            pileInstance = new KmPileInst();
          }

          if (pileInstance.PlaceObject(flags) != hresult.s_Ok)
          {
            undoPoint.Undo();
            break;
          }
          var viProduced = pileInstance.HostViewInst;
          if (viProduced != null)
          {
            viProduced.Redraw(true);
          }
          if (flags != McEntity.PlaceFlags.kMultipleInsertion)
          {
            bool isCycleInsertion = pileInstance.IsCycleInsertion;
            isMultipleInsertion = pileInstance.IsMultipleInsertion;
            if (!isCycleInsertion && !isMultipleInsertion)
            {
              undoPoint.Stop();
              break;
            }
          }

          pileInstance.DbEntity.Update();

          prevPileInstance = pileInstance;

          undoPoint.Stop();
        }
      }
    }

    /// <summary>
    /// Вытащить 3D модель конструктива из сборки
    /// </summary>
    public static void cmd_CmAsmOcc()
    {
      if (!KmMain.IsKmLicensed(true))
      {
        return;
      }

      // Takes the first sub-group under the KM root node and the first view in it, and places an
      // assembly occurrence from that view.
      using (var undoPoint = new McUndoPoint())
      {
        undoPoint.Start();

        //проверка наличия гуппы
        var RootNode = KmProject.GetCurrent().GetRootNodeForPrjType(KmProject.PrjType.KM);
        if (RootNode == null)
          return;

        var groups = KmGroup.GetSubGroups(RootNode, null, true);
        if (groups.Count < 1)
          return;

        //получение вида
        var views = groups[0].GetViewsInstances(false, false);
        if (views == null || views.Count < 1)
          return;

        //размещение сборки
        views[0].CreateAndPlaceAsmOcc();

        undoPoint.Stop();
        return;
      }
    }

    public static void cmd_RotateProfile()
    {
      if (!KmMain.IsKmLicensed(true))
      {
        return;
      }

      bool bSuccess = true;

      using (var undoPoint = new McUndoPoint())
      {
        undoPoint.Start();
        try
        {
          var selectionSet = McObjectManager.SelectionSet.CurrentSelection;
          // Needs exactly one selected object, and the first one that resolves to a profile is
          // rotated. Any failed check or exception undoes the change.
          if (selectionSet == null || selectionSet.Count != 1)
          {
            bSuccess = false;
          }

          KmObjectInstance selectedObject = null;
          foreach (var id in selectionSet)
          {
            selectedObject = id.GetObjectOfType<KmObjectInstance>();
            if (selectedObject != null)
            {
              break;
            }
          }

          if (selectedObject == null)
          {
            bSuccess = false;
          }
          else if (!selectedObject.RotateProfile())
          {
            bSuccess = false;
          }
        }
        catch
        {
          bSuccess = false;
        }

        if (!bSuccess)
        {
          undoPoint.Undo();
          return;
        }
      }
    }

    public static void cmd_ChangeView()
    {
      if (!KmMain.IsKmLicensed(true))
      {
        return;
      }

      // Objects come from the current selection or, when it is empty, from a prompt.
      var selectionSet = McObjectManager.SelectionSet.CurrentSelection;
      var inputJig = new InputJig();

      var mas = new MakeAsmNames();
      if (selectionSet == null || selectionSet.Count < 1)
      {
        selectionSet = inputJig.SelectObjects(Resources.Strings.SelectObjectsToView);
        if (selectionSet == null || selectionSet.Count < 1)
        {
          return;
        }
      }

      KmViewInstance currentView = null;
      KmViewInstance newView = null;
      KmProject prj = KmProject.TryGetCurrent();
      if (prj == null) { return; }

      var allViews = KmViewInstance.GetViewsInstancesByDoc(null, false, false);
      // While the user points, the view under the cursor is found among the document's views and
      // highlighted, and the previous one is unhighlighted.
      inputJig.MouseMove += (s, a) =>
      {
        newView = prj.GetOrCreateWorkingViewInstance(null, a.Point, prj.Is3dMode, false, allViews, prj.CorrectProjType(KmProject.PrjType.KM));
        if (newView == null)
        {
          return;
        }
        if (currentView != newView)
        {
          newView.DbEntity.Highlight(true);
          if (currentView != null) { currentView.DbEntity.Highlight(false); }
          currentView = newView;
        }
      };
      if (inputJig.GetPoint(Resources.Strings.Rf_SelectViewType).Result != InputResult.ResultCode.Normal)
      {
        return;
      }

      // One map is passed to every object's view change.
      var symInfo = new Dictionary<McObjectId, McObjectId>();
      foreach (var selectedID in selectionSet)
      {
        if (selectedID.IsNull)
        { continue; }
        var obj = selectedID.GetObjectOfType<McEntity>();
        if (obj != null)
        {
          // KM objects go through the static tool set, objects of the other interface change their
          // view themselves, and anything else is skipped.
          if (obj is IKmGenericObjInst)
          {
            staticToolSet.ChangeViewForObject((IKmGenericObjInst)obj, newView, symInfo);
          }
          else if (obj is IRfGenericObjInst)
          {
            ((IRfGenericObjInst)obj).ChangeViewForObject(newView, symInfo);
          }
        }
      }
    }

    public static void cmd_MakeAsmFromObjs()
    {
      CommandMakeAsm.cmd_MakeAsmFromObj(false);
    }

    public static void cmd_MakeAsmOccFromObjs()
    {
      CommandMakeAsm.cmd_MakeAsmFromObj(true);
    }

    /// <summary>
    /// Установить длину объекта по длине профиля разметки
    /// </summary>
    public static void cmd_GetLegthFromObject()
    {

      if (!KmMain.IsKmLicensed(true))
      {
        return;
      }

      // Uses the current selection, or one prompted object. The first profile found supplies the
      // meta object.
      var selection = McObjectManager.SelectionSet.CurrentSelection;
      if (selection == null || selection.Count == 0)
      {
        var id = McObjectManager.SelectObject(Resources.Strings.SelectMarksProfile);
        if (!id.IsNull)
        {
          if (selection == null)
          {
            selection = new List<McObjectId>();
          }
          selection.Add(id);
        }
      }

      if (selection != null && selection.Count > 0)
      {
        foreach (var id in selection)
        {
          if (!id.IsNull)
          {
            KmObjectInstance selectedObject = McObjectManager.GetObject(id) as KmObjectInstance;
            if (selectedObject != null)
            {
              UI.KmPMHelper._GetLegthFromObject(selectedObject.MetaObject);
              break;
            }
          }
        }
      }
    }

    /// <summary>
    /// Вставка метизов (3D-модели/Условные знаки/Спецификация)
    /// </summary>
    public static void cmd_FasteningSymbol()
    {
      if (!KmMain.IsKmLicensed(true))
      {
        return;
      }

      McContext.ExecuteCommand("stdselected 465E55F159AFEE70");
    }

    /// <summary>
    /// Обновить спецификацию элементов комплекта поставки
    /// </summary>
    public static void cmd_UpdateSendingElementsSpecTable()
    {

      if (!KmMain.IsKmLicensed(true))
      {
        return;
      }

      var repTable = new KmSendingElementsSpecTable();

      KmProject theProject = KmProject.TryGetCurrent();
      if (theProject == null)
      {
        return;
      }
      repTable.ShowUpdatedTable(theProject.GetActiveGroup(), null);
    }

    /// <summary>
    /// Обновить ведомость крепежных изделий
    /// </summary>
    public static void cmd_UpdateFastenersReportTable()
    {
      if (!KmMain.IsKmLicensed(true))
      {
        return;
      }

      var repTable = new KmFastenersReportTable();

      KmProject theProject = KmProject.TryGetCurrent();
      if (theProject == null)
      {
        return;
      }
      repTable.ShowUpdatedTable(theProject.GetActiveGroup(), null);

    }

    /// <summary>
    /// Обновить ведомость комплекта поставки
    /// </summary>
    public static void cmd_SendingElementsReportTable()
    {

      if (!KmMain.IsKmLicensed(true))
      {
        return;
      }

      var repTable = new KmSendingElementsReportTable();

      KmProject theProject = KmProject.TryGetCurrent();
      if (theProject == null)
      {
        return;
      }
      repTable.ShowUpdatedTable(theProject.GetActiveGroup(), null);
    }

    /// <summary>
    /// Interactive placement of a plate into the joint being edited. One instance per command run
    /// holds the frame, plane and angle that the jig callbacks share.
    /// </summary>
    internal class Plate3D_Insert
    {
      /// <summary>
      /// Decides which base point the joint transformation anchors the plate to, and whether the
      /// start frame is turned vertical.
      /// </summary>
      private enum PlateType { EndPlate, RibPlate, CoverPlate, ConnectionPlate };

      /// <summary>
      /// The second byte of each value is its menu level. Entries 257 to 261 (0x101 to 0x105) are
      /// main-menu keywords at level 1; entries from 513 (0x201) up are sub-options at level 2.
      /// </summary>
      private enum CmdOption
      {
        None = 0,
        Location = 257,
        InsertionPoint = 258,
        Orientation = 259,
        Size = 260,
        Finish = 261,
        X = 513,
        Y = 514,
        Z = 515,
        XY = 516,
        ZX = 517,
        YZ = 518,
        XYZ = 519,
        Angle45 = 520,
        Angle90 = 521,
        AngleCustom = 522,
        SecondPoint = 523,
        Length = 524,
        Width = 525,
      }

      /// <summary>
      /// Transient preview graphics, cleared at the end of each pass.
      /// </summary>
      private Km3dUtil.TransientGraphicsEx _tg;

      /// <summary>
      /// Start frames: identity for flat plates, and a quarter turn about X for rib plates.
      /// </summary>
      private static Matrix3d _tfmHorizontalPlate;
      private static Matrix3d _tfmVerticalPlate;

      private PlateType _plateType;
      private McObjectId _jointId;

      /// <summary>
      /// Profile ECS captured when the cursor is over a profile, later used to map between profile
      /// and world coordinates.
      /// </summary>
      private Matrix3d _tfmObjectOcsToWcs;
      /// <summary>
      /// Start orientation of the plate, combined with the working plane in later transforms.
      /// </summary>
      private Matrix3d _tfmPlateOrigin;

      private KmPlateInstance _plateInstance;
      private McDbEntity _plateDbEntity;
      private KmViewInstance _hostViewInstance;

      /// <summary>
      /// True when the hovered point is nearer the profile end than its start; it flips the origin
      /// frame and the direction in which the angle is measured.
      /// </summary>
      private bool _bPlaceNearEnd;
      /// <summary>
      /// Rotation around the profile, passed to the joint transformation and reset to zero for each
      /// surface pick.
      /// </summary>
      private double _rRotationAngle;
      /// <summary>
      /// Set by AdoptWorkingPlane, by the cylinder angle jig and by the location step.
      /// </summary>
      private Point3d _insertionPoint;

      static Plate3D_Insert()
      {
        _tfmHorizontalPlate = Matrix3d.Identity;
        _tfmVerticalPlate = Matrix3d.Rotation(Math.PI * 0.5, Vector3d.XAxis, Point3d.Origin);
      }

      private Plate3D_Insert(PlateType plateType)
      {
        _tg = new Km3dUtil.TransientGraphicsEx();
        _plateType = plateType;
      }

      /// <summary>
      /// Menu level of an ID from its second byte: Location 257 (0x101) gives 1, and X 513 (0x201)
      /// gives 2.
      /// </summary>
      private static int GetOptionLevel(int iOption)
      {
        return (iOption & 0xFF00) >> 8;
      }

      /// <summary>
      /// Origin frame at the chosen profile end. OZ points from that end toward the other end, and
      /// OX is flipped at the start.
      /// </summary>
      private Point3d _ptOrigin = Point3d.Origin;
      private Vector3d _vOriginOX = Vector3d.XAxis;
      private Vector3d _vOriginOY = Vector3d.YAxis;
      private Vector3d _vOriginOZ = Vector3d.ZAxis;

      /// <summary>
      /// Runs one plate command. Passes repeat while the first plate asked for cycle or multiple
      /// insertion. Each pass creates or clones a plate, places it hidden and runs its dialog, then
      /// picks the mounting surface and position and binds the plate into the joint.
      /// </summary>
      private List<McObjectId> InsertPlate3d()
      {
        List<McObjectId> vLastMultiInsertedObjsIds = new List<McObjectId>();

        if (!KmMain.IsKmLicensed(true))
        {
          return vLastMultiInsertedObjsIds;
        }

        // Requires a joint being edited; without one nothing is created and the empty list is
        // returned.
        _jointId = KmJoint3dInstance.JointIdInEdit;
        KmJoint3dInstance jointInstance = _jointId.GetObjectOfType<KmJoint3dInstance>();
        if (jointInstance == null)
        {
          return vLastMultiInsertedObjsIds;
        }

        KmPlateInstance prevPlateInstance = null;
        bool isMultipleInsertion = false;

        while (true)
        {
          using (var undoPoint = new McUndoPoint())
          {
            bool bSetCmdEcho = (bool)McNativeGate.GetSystemVariable(SystemVariable.CMDECHO);
            if (bSetCmdEcho)
            {
              McNativeGate.SetSystemVariable(SystemVariable.CMDECHO, false);
            }
            try
            {
              undoPoint.Start();

              // Cleared at the start of each pass so that callbacks never see the previous pass's
              // plate.
              _plateInstance = null;

              if (prevPlateInstance != null && isMultipleInsertion) // если режим непрерывной вставки
              {
                bool bSuccess = false;
                var clonedDbObject = ((McDbObject)prevPlateInstance.DbEntity.Clone()) as McDbEntity;
                if (clonedDbObject == null) { throw new InvalidOperationException(); }
                _plateInstance = clonedDbObject.Entity as KmPlateInstance;
                if (_plateInstance == null) { throw new InvalidOperationException(); }
                //создаем Km-объекты
                var hostGroup = prevPlateInstance.HostGroup;
                var prj = hostGroup.Project;

                var metaPlate = prevPlateInstance.MetaPlate;
                if (metaPlate != null)
                {
                  var portion = prj.CreatePlateInGroup(hostGroup);

                  if (portion != null)
                  {//вносим в чертеж
                    _plateInstance.DbEntity.AddToCurrentDocument();

                    //связываем
                    var prjNodeDesignation = "pri";
                    var insPrj = portion.PrjNode.CreateInsertion(_plateInstance.DbEntity.Document, prjNodeDesignation);
                    if (insPrj != null && insPrj.SetObject(_plateInstance.DbEntity))
                    {
                      KmGenericObjects.BindKmObject(metaPlate, portion, false);
                      _plateInstance.SetIncludeInSpecification(prevPlateInstance.IncludeInSpecification);
                      _plateInstance.MarkNoteID = McObjectId.Null;
                      bSuccess = true;
                    }
                  }
                }
                if (!bSuccess) { throw new InvalidOperationException(); }
              }
              else
              {
                KmProject projKM = KmProject.GetCurrent();
                var where_vi = projKM.GetOrCreateWorkingViewInstance(null, Point3d.Origin, projKM.Is3dMode, true, null, projKM.CorrectProjType(KmProject.PrjType.KM));
                if (where_vi == null) { throw new InvalidOperationException(); }
                _plateInstance = new KmPlateInstance(where_vi.Is3d);
              }

              McEntity.PlaceFlags flags = McEntity.PlaceFlags.kNone;
              // The flags ask for 3D solid selection, no submitted solid and editor mode.
              // kMultipleInsertion is never added here, so the mode check below runs on every
              // pass.
              flags |= McEntity.PlaceFlags.kSelect_3D_Solid |
                       McEntity.PlaceFlags.kNotSubmitSolid |
                       McEntity.PlaceFlags.kEditor;

              if (_plateInstance.PlaceObject(flags) != hresult.s_Ok) { throw new OperationCanceledException(); }

              _plateDbEntity = _plateInstance.DbEntity;
              // The plate stays hidden until the surface jig finds a valid spot. It is shown at
              // half visibility while hovering and fully once bound.
              _plateDbEntity.Visibility = 0.0;

              // A dialog abort or Escape cancels the pass through the catch, which undoes it.
              if (_plateInstance.initialEdit() == hresult.e_Abort ||
                _plateInstance.IsEditDlgClosedByEscape)
              {
                throw new OperationCanceledException();
              }

              if (!_plateInstance.MakeContourAsRect(false)) { throw new InvalidOperationException(); }

              //сборка
              IKmJoint3dComponentTree componentsTree = jointInstance.ComponentTree;
              var contextIDs = new List<McObjectId>();
              // Only the joint's frame and joint profiles are offered as mounting surfaces.
              componentsTree.GetComponentIds(new HashSet<KmJoint3dComponentClass>()
              {
                KmJoint3dComponentClass.FrameProfile,
                KmJoint3dComponentClass.JointProfile
              }, contextIDs);

              InputEventArgs inputArgs = SpecifySurface(contextIDs);
              // If the surface jig set a host view, the plate takes it as its view.
              if (_hostViewInstance != null)
              {
                _plateInstance.SetHostView(_hostViewInstance);
              }

              McObjectId hSnapedObject = inputArgs.SnapedObjectId;

              Plane3d workingPlane = null;
              EntityGeometry geometry = inputArgs.Geometry;
              if (geometry == null)
              {
                throw new InvalidOperationException();
              }
              // A planar face is used directly, and a cylindrical face goes through the angle jig.
              // Any other geometry cancels the pass.
              switch (inputArgs.Geometry.GeometryType)
              {
                case Pelvira.Geometry.EntityGeomType.kPlaneSegment:
                  workingPlane = geometry.Plane;
                  break;
                case Pelvira.Geometry.EntityGeomType.kCylinderSegment:
                  workingPlane = GetWorkingPlane(geometry.CylinderSurf);
                  break;
                default:
                  throw new InvalidOperationException();
              }

              // Derives the final plane and the insertion point from the stored origin frame.
              workingPlane = AdoptWorkingPlane(workingPlane);

              SpecifyInsertionPointOnPlain(workingPlane);

              // Once included, the plate's transformation extension is anchored according to the
              // plate type, related to the snapped profile and given the rotation angle. If
              // inclusion or any lookup fails, the pass is undone.
              if (jointInstance.IncludePlate(_plateInstance.ID))
              {
                IKmJoint3dComponent plateComponent = componentsTree.GetComponent(_plateInstance.ID);
                if (plateComponent == null) { throw new InvalidOperationException(); }
                var tfmExtension = plateComponent.GetExtension<KmJoint3dComponentTransformation>();
                if (tfmExtension == null) { throw new InvalidOperationException(); }
                switch (_plateType)
                {
                  case PlateType.EndPlate:
                    tfmExtension.BasePoint = KmJoint3dComponentTransformationBase.ProfileClosestEnd;
                    break;
                  case PlateType.RibPlate:
                    tfmExtension.BasePoint = KmJoint3dComponentTransformationBase.ProfileClosestEdge;
                    break;
                  case PlateType.CoverPlate:
                    tfmExtension.BasePoint = KmJoint3dComponentTransformationBase.ProfileClosestEdge;
                    break;
                  case PlateType.ConnectionPlate:
                    tfmExtension.BasePoint = KmJoint3dComponentTransformationBase.ParentBasePoint;
                    break;


                }
                IKmJoint3dComponent profileComponent = componentsTree.GetComponent(hSnapedObject);
                if (profileComponent == null) { throw new InvalidOperationException(); }
                tfmExtension.SetRelation(0, profileComponent.Qualifier);
                tfmExtension.RotationAngleInRadians = _rRotationAngle;
                tfmExtension.Initialize();
                //обновление
                jointInstance.DbEntity.Update();

                _plateDbEntity.Update();
              }
              else
              {
                throw new InvalidOperationException();
              }
              // Если с вставкой все в порядке, то
              vLastMultiInsertedObjsIds.Add(_plateInstance.ID); // это запомним в списке созданных объектов
              KmViewInstance where_ = _plateInstance.HostViewInst; // Получим другое - начальной вставки не всегда хозяин!
              if (where_ != null)
                where_.Redraw(true);  // и поставим на перерисовку

              // The plate becomes fully visible after each successful pass, before the loop ends
              // or continues.
              _plateDbEntity.Visibility = 1.0;
              _plateDbEntity.Update();

              if (((int)flags & (int)McEntity.PlaceFlags.kMultipleInsertion) == 0)   // если первоначальная вставка
              {
                bool isCycleInsertion = _plateInstance.IsCycleInsertion;
                isMultipleInsertion = _plateInstance.IsMultipleInsertion;
                if (!isCycleInsertion && !isMultipleInsertion) 
                {
                  break;
                }
              }

              prevPlateInstance = _plateInstance;

              continue;
            }
            catch
            {
              // Any exception, including a cancel, undoes the current pass and returns the IDs
              // collected so far.
              undoPoint.Undo();
              return vLastMultiInsertedObjsIds;
            }
            finally
            {
              _tg.Clear();
              McNativeGate.SetSystemVariable(SystemVariable.CMDECHO, bSetCmdEcho);
            }
          }
        }

        return vLastMultiInsertedObjsIds;
      }

      /// <summary>
      /// Picks the mounting face. The mouse-move handler accepts only profile faces that yield a
      /// plane, computes the plate frame for that face and moves the hidden plate there as a
      /// preview.
      /// </summary>
      private InputResult SpecifySurface(object objectIds)
      {
        // Reset for each pick so that a view or angle from an earlier pass is not reused.
        _hostViewInstance = null;
        _rRotationAngle = 0.0;
        var inputJig = new InputJig { For3d = true };

        //якорная точка на плоскости вычисляется не по центру исходного профиля с осью, занкнутой по X,
        //а соответственно опоре плиты - конца или габарита по X/Y сечения профиля в зависимости от того как он построен
        //снапы
        inputJig.AutoSnap = Pelvira.DatabaseServices.AutoSnapMode.Off;
        inputJig.SnapMode = OsnapModeMask.None;
        inputJig.SnapOverrideMode = InputJig.OsnapOverrideMode.Add;
        inputJig.SnapMode3D = Osnap3dModeMask.None;
        inputJig.Snap3dOverrideMode = InputJig.Osnap3dOverrideMode.ObjectCenter;
        inputJig.MouseMove +=
          (s, e) =>
          {
            // Rejected by default; only a profile face that produces overridedPlane sets Accept.
            e.Accept = false;

            Matrix3d tfmReference = Matrix3d.Identity;
            Plane3d workingPlane = null;

            McObjectId snapedObjectId = e.SnapedObjectId;
            if (snapedObjectId.IdentifiesObjectOfTypeID(KmObjectInstance.TypeID))
            {
              var profile = snapedObjectId.GetObjectOfType<KmObjectInstance>();
              if (profile != null)
              {
                _hostViewInstance = profile.HostViewInst;
                profile.GetECS(out _tfmObjectOcsToWcs);
                //определяем Z для отрезка
                Point3d ptInput = e.Point;
                Point3d ptStart = profile.GetStart(); //0.0
                Point3d ptEnd = profile.GetEnd();

                //поворачиваем опорную плиту вертикальной плоскостью
                if (_plateType == PlateType.RibPlate)
                {
                  tfmReference = _tfmVerticalPlate * tfmReference;
                }
                // Ties go to the start.
                _bPlaceNearEnd = ptEnd.DistanceTo(ptInput) < ptStart.DistanceTo(ptInput);
                if (_bPlaceNearEnd)
                {
                  _ptOrigin = ptEnd;

                  _vOriginOX = _tfmObjectOcsToWcs * Vector3d.XAxis;
                  _vOriginOY = _tfmObjectOcsToWcs * Vector3d.YAxis;
                  _vOriginOZ = _tfmObjectOcsToWcs * -Vector3d.ZAxis;
                }
                else
                {
                  _ptOrigin = ptStart;

                  _vOriginOX = _tfmObjectOcsToWcs * -Vector3d.XAxis;
                  _vOriginOY = _tfmObjectOcsToWcs * Vector3d.YAxis;
                  _vOriginOZ = _tfmObjectOcsToWcs * Vector3d.ZAxis;
                }
                _tfmPlateOrigin = tfmReference;

                Plane3d overridedPlane = null;
                Matrix3d wcsToProfileOcs = _tfmObjectOcsToWcs.Inverse();
                Point3d ptInputOcs = wcsToProfileOcs * ptInput;

                // For a planar face the origin moves to the section's geometric center at the
                // chosen end; that end's local Z is the instance length or zero. Oblique faces
                // produce no plane and are rejected.
                if (e.Geometry.GeometryType == Pelvira.Geometry.EntityGeomType.kPlaneSegment)
                {
                  KmObjectInstance.KmDrawInstData drawData;
                  profile.MakeInstance2DGeometry(profile.PresentType, McParametricObject.ViewType.Right, profile.SectionType,
                    false, out drawData, null, null);

                  Point3d ptGeomCenter = drawData.m_ptGeomCenter;
                  if (_bPlaceNearEnd)
                  {
                    _ptOrigin = _tfmObjectOcsToWcs * (ptGeomCenter + new Vector3d(0.0, 0.0, profile.GetLengthOfThisInstance(false)));
                  }
                  else
                  {
                    _ptOrigin = _tfmObjectOcsToWcs * ptGeomCenter;
                  }

                  Vector3d vPlaneNormal = ((Plane3d)((Plane3d)e.Geometry.Plane.Clone()).TransformBy(wcsToProfileOcs)).Normal;
                  // End face, with its normal along the profile axis: no rotation, and the plane's
                  // first axis is local Y.
                  if (vPlaneNormal.IsParallelTo(Vector3d.ZAxis, KmUtil.Tol))
                  {
                    _rRotationAngle = 0.0;
                    Vector3d vector = Vector3d.YAxis;
                    Vector3d workingPlaneNormal = vPlaneNormal.CrossProduct(vector).GetNormal();
                    overridedPlane = new Plane3d(ptInputOcs, vector, workingPlaneNormal);
                  }
                  else if (Util.FEQ(vPlaneNormal.Z, 0.0))
                  {
                    // Side face, with no axial part in its normal. The rotation is the angle from
                    // local X to the face normal about +Z at the end, or from -X about -Z at the
                    // start. The plane's first axis runs along the profile toward the other end.
                    if (_bPlaceNearEnd)
                    {
                      _rRotationAngle = Vector3d.XAxis.GetAngleTo(vPlaneNormal, Vector3d.ZAxis);
                    }
                    else
                    {
                      _rRotationAngle = (-Vector3d.XAxis).GetAngleTo(vPlaneNormal, -Vector3d.ZAxis);
                    }

                    Vector3d vector = _bPlaceNearEnd ? -Vector3d.ZAxis : Vector3d.ZAxis;
                    Vector3d workingPlaneNormal = vPlaneNormal.CrossProduct(vector).GetNormal();
                    overridedPlane = new Plane3d(ptInputOcs, vector, workingPlaneNormal);
                  }
                }
                else if (e.Geometry.GeometryType == Pelvira.Geometry.EntityGeomType.kCylinderSegment)
                {
                  // Cylindrical faces count only on circular sections; the plane is built from the
                  // radial direction at the cursor, in profile coordinates.
                  if (profile.SectionType == KmObject.KmCompositeSectionType.k1Circular)
                  {
                    var cylinder = e.Geometry.CylinderSurf;
                    Point3d ptOnCylinderAxis = new Line3d(cylinder.BasePnt, cylinder.Axis).ClosestPointTo(ptInput);
                    Vector3d vRadius = wcsToProfileOcs * (ptInput - ptOnCylinderAxis).GetNormal();
                    Vector3d vector = _bPlaceNearEnd ? -Vector3d.ZAxis : Vector3d.ZAxis;
                    Vector3d workingPlaneNormal = vRadius.CrossProduct(vector).GetNormal();
                    overridedPlane = new Plane3d(ptInputOcs, vector, workingPlaneNormal);
                  }
                }

                if (overridedPlane != null)
                {
                  // The plane built in profile coordinates is moved to world space. The target
                  // frame is the plane-to-world matrix applied over the start frame, followed by
                  // the profile ECS.
                  workingPlane = AdoptWorkingPlane((Plane3d)((Plane3d)overridedPlane.Clone()).TransformBy(_tfmObjectOcsToWcs));
                  tfmReference = Matrix3d.PlaneToWorld(overridedPlane) * tfmReference;
                  tfmReference = _tfmObjectOcsToWcs * tfmReference;

                  e.Accept = true;
                }
              }
            }

            if (e.Accept)
            {
              _tg.ShowCSAxis("BaseCS", Matrix3d.PlaneToWorld(workingPlane), true, true);
              if (_plateDbEntity.Visibility <= 0)
              {
                _plateDbEntity.Visibility = 0.5;
              }

              Matrix3d tfmPlateEcs;
              _plateInstance.GetECS(out tfmPlateEcs);
              // Multiplying by the inverse of the plate's current ECS makes the move relative to
              // where the plate is now, so repeated mouse moves do not add up.
              tfmReference = tfmReference * tfmPlateEcs.Inverse();
              _plateDbEntity.Transform(tfmReference);
              _plateDbEntity.Update();
            }
            else
            {
              _tg.Clear();
              _hostViewInstance = null;

              if (_plateDbEntity.Visibility > 0)
              {
                _plateDbEntity.Visibility = 0;
                _plateDbEntity.Update();
              }
            }
          };

        //окружающее свойство
        InputJig.PropertyInpector.SetSource(_plateInstance);
        InputJig.PropertyInpector.UpdateProperties();

        EntityGeomType geomType = EntityGeomType.kPlaneSegment | EntityGeomType.kCylinderSegment;
        InputResult input;
        EntityGeometry entGeom;
        var cmdOption = Km3dUtil.SelectGeometry(inputJig, Resources.Strings.SpecifyMountingSurface_Prompt,
          objectIds, geomType, Input3dOptions.None, out entGeom, out input);
        // Anything other than an accepted geometry (-1) cancels the pass.
        if (cmdOption != -1)
        {
          throw new OperationCanceledException();
        }
        return input;
      }


      /// <summary>
      /// Positions the plate on the working plane through a menu loop. Location mode moves the
      /// plate with the cursor or with typed offsets. The loop ends only when the main-menu Finish
      /// keyword is chosen, or throws on Cancel.
      /// </summary>
      private void SpecifyInsertionPointOnPlain(Plane3d plane)
      {
        if (plane == null) { throw new InvalidOperationException(); }
        Vector3d vTranslation = plane.Origin.GetAsVector();

        var inputJig = new InputJig { For3d = true };
        inputJig.ExcludeDims = true;
        inputJig.ExcludeObjects(new List<McObjectId>() { _plateInstance.ID, _jointId });
        var cb = inputJig.BuildCommand();

        InputJig.PropertyInpector.SetSource(_plateInstance);
        InputJig.PropertyInpector.UpdateProperties();
        // Moves the plate so that its ECS origin lands on pt, keeping its orientation.
        Action<Point3d> funcSetObjectPosition = (pt) =>
        {
          Matrix3d mObjectEcs;
          _plateInstance.GetECS(out mObjectEcs);
          Matrix3d mTransform = Matrix3d.MakeTranslation(pt.GetAsVector() - mObjectEcs.Translation);
          _plateDbEntity.Transform(mTransform);
          _plateDbEntity.Update();
        };

        // The menu starts in Location with direction XY.
        CmdOption cmdOption = CmdOption.Location;
        CmdOption ocmDirection = CmdOption.XY;
        CmdOption currentCommand = CmdOption.None;
        // The Location branch reads points and keywords. The other menu branches only rebuild the
        // command list and then read a keyword of the main menu; any other answer asks again.
        while (cmdOption != CmdOption.Finish)
        {
          cb.Reset();
          if (cmdOption != CmdOption.Location)
          {
            cb.Add((int)CmdOption.Location, "Расположение", "Location");
          }
          if (cmdOption != CmdOption.InsertionPoint)
          {
            cb.Add((int)CmdOption.InsertionPoint, "Точка вставки", "Insertion point");
          }
          if (cmdOption != CmdOption.Orientation)
          {
            cb.Add((int)CmdOption.Orientation, "Ориентация", "Orientation");
          }
          if (cmdOption != CmdOption.Size)
          {
            cb.Add((int)CmdOption.Size, "рАзмеры", "Size");
          }
          cb.Add((int)CmdOption.Finish, "Завершить", "Finish");

          if (cmdOption == CmdOption.Location)
          {
            #region определение направления
            cb.Insert(0, (int)CmdOption.X, "X", "X");
            cb.Insert(1, (int)CmdOption.Y, "Y", "Y");
            cb.Insert(2, (int)CmdOption.Z, "Z", "Z");
            cb.Insert(3, (int)CmdOption.XY, "XY", "XY");
            cb.Insert(4, (int)CmdOption.ZX, "ZX", "ZX");
            cb.Insert(5, (int)CmdOption.YZ, "YZ", "YZ");
            cb.Insert(6, (int)CmdOption.XYZ, "XYZ", "XYZ");
            cb.State(-1, (int)ocmDirection);
            cb.Complete();
            //запрашиваем Location
            while (true) //Location
            {
              // The direction keyword sets which axes may move and how many values typed input
              // needs: 1 for X, Y or Z, 2 for XY, ZX or YZ, and 3 for XYZ.
              bool bAllowX = (ocmDirection == CmdOption.X || ocmDirection == CmdOption.XY || ocmDirection == CmdOption.ZX || ocmDirection == CmdOption.XYZ);
              bool bAllowY = (ocmDirection == CmdOption.Y || ocmDirection == CmdOption.XY || ocmDirection == CmdOption.YZ || ocmDirection == CmdOption.XYZ);
              bool bAllowZ = (ocmDirection == CmdOption.Z || ocmDirection == CmdOption.ZX || ocmDirection == CmdOption.YZ || ocmDirection == CmdOption.XYZ);
              int getDimension = 1;
              if (ocmDirection == CmdOption.XY || ocmDirection == CmdOption.ZX || ocmDirection == CmdOption.YZ)
              {
                getDimension = 2;
              }
              else if (ocmDirection == CmdOption.XYZ)
              {
                getDimension = 3;
              }
              Point3d ptOrigin = plane.Origin;
              Point3d ptIns = ptOrigin;
              Line3d workingAxis = null;
              Plane3d workingPlane = null;
              // One axis gives a line through the plane origin along DirU, DirV or the normal. Two
              // axes give a plane through the origin spanned by the matching pair.
              if (getDimension == 1)
              {
                Vector3d axis;
                if (ocmDirection == CmdOption.X)
                {
                  axis = plane.DirU;
                  vTranslation.X = 0.0;
                }
                else if (ocmDirection == CmdOption.Y)
                {
                  axis = plane.DirV;
                  vTranslation.Y = 0.0;
                }
                else
                {
                  axis = plane.Normal;
                  vTranslation.Z = 0.0;
                }
                workingAxis = new Line3d(ptOrigin, axis);
              }
              else if (getDimension == 2)
              {
                Vector3d vector1, vector2;
                if (ocmDirection == CmdOption.XY)
                {
                  vector1 = plane.DirU;
                  vector2 = plane.DirV;
                  vTranslation.X = 0.0;
                  vTranslation.Y = 0.0;
                }
                else if (ocmDirection == CmdOption.ZX)
                {
                  vector1 = plane.Normal;
                  vector2 = plane.DirU;
                  vTranslation.X = 0.0;
                  vTranslation.Z = 0.0;
                }
                else
                {
                  vector1 = plane.DirV;
                  vector2 = plane.Normal;
                  vTranslation.Y = 0.0;
                  vTranslation.Z = 0.0;
                }
                workingPlane = new Plane3d(ptOrigin, vector1, vector2);
              }
              else
              {
                vTranslation = Vector3d.Zero;
              }

              //запрос точки
              ptIns = ptOrigin;
              // Without a snap, the cursor ray along the view normal is intersected with the axis
              // or plane. With a snap, the snapped point is projected onto it. A parallel ray, a
              // missed plane, or XYZ without a snap leaves the point at the origin.
              Action<object, InputEventArgs> funcMouseMove = (i_s, i_e) =>
                {
                  ptIns = ptOrigin;
                  if (i_e.SnapedObjectId.IsNull)
                  {
                    var line = new Line3d(i_e.Point, i_e.ViewPlane.Normal);
                    if (getDimension == 1)
                    {
                      if (!line.IsParallelTo(workingAxis))
                      {
                        line.ClosestPointTo(workingAxis, out ptIns);
                      }
                    }
                    else if (getDimension == 2)
                    {
                      if (!workingPlane.IntersectWith(line, out ptIns))
                      {
                        ptIns = ptOrigin;
                      }
                    }
                  }
                  else //snap
                  {
                    if (getDimension == 1)
                    {
                      ptIns = workingAxis.ClosestPointTo(i_e.Point);
                    }
                    else if (getDimension == 2)
                    {
                      ptIns = workingPlane.ClosestPointTo(i_e.Point);
                    }
                    else
                    {
                      ptIns = i_e.Point;
                    }
                  }
                  funcSetObjectPosition(ptIns);
                  _tg.ShowDimensions("Dims", Matrix3d.PlaneToWorld(plane), ptIns, bAllowX, bAllowY, bAllowZ);
                };

              // Assigning replaces the previous handler rather than adding to it, so only the
              // current direction's handler runs.
              inputJig.MouseMove = new EventHandler<InputEventArgs>(funcMouseMove);

              InputResult entInfo = inputJig.GetPoint(Resources.Strings.PlateSpecifyInsertPoint);
              _tg.Hide("Dims");

              InputResult.ResultCode nRes = entInfo.Result;
              if (nRes == InputResult.ResultCode.Normal)
              {
                // Typed text is read as comma-separated offsets whose count must match the
                // dimension; a wrong count or an unparsable part asks again.
                string inputOk = inputJig.GetCommand().UserInput;
                if (!string.IsNullOrEmpty(inputOk))
                {
                  string[] tts = inputOk.Split(',');
                  if (tts.Length != getDimension) { continue; }
                  double[] dbVal = new double[getDimension];
                  for (int i = 0; i < getDimension; i++)
                  {
                    if (!Util.ToDoubleEx(tts[i], out dbVal[i]))
                    {
                      dbVal = null;
                      break;
                    }
                  }
                  if (dbVal == null) { continue; }
                  //
                  ptIns = ptOrigin;
                  // Offsets are added to the world coordinates of the plane origin in the order
                  // the option names them. For XY with 10,20 the point is origin + (10, 20, 0);
                  // for ZX with 5,7 it is Z + 5 and X + 7.
                  for (int i = 0; i < getDimension; i++)
                  {
                    switch (i)
                    {
                      case 0:
                        if (ocmDirection == CmdOption.X || ocmDirection == CmdOption.XY || ocmDirection == CmdOption.XYZ)
                        {
                          ptIns.X += dbVal[i];
                        }
                        else if (ocmDirection == CmdOption.Y)
                        {
                          ptIns.Y += dbVal[i];
                        }
                        else if (ocmDirection == CmdOption.Z)
                        {
                          ptIns.Z += dbVal[i];
                        }
                        else if (ocmDirection == CmdOption.ZX)
                        {
                          ptIns.Z += dbVal[i];
                        }
                        else if (ocmDirection == CmdOption.YZ)
                        {
                          ptIns.Y += dbVal[i];
                        }
                        break;
                      case 1:
                        if (ocmDirection == CmdOption.XY || ocmDirection == CmdOption.XYZ)
                        {
                          ptIns.Y += dbVal[i];
                        }
                        else if (ocmDirection == CmdOption.ZX)
                        {
                          ptIns.X += dbVal[i];
                        }
                        else if (ocmDirection == CmdOption.YZ)
                        {
                          ptIns.Z += dbVal[i];
                        }
                        break;
                      case 2:
                        ptIns.Z += dbVal[i];
                        break;
                    }
                  }
                }
                _insertionPoint = ptIns;
                break;
              }
              else if (nRes == InputResult.ResultCode.Cancel)
              {
                throw new OperationCanceledException();
              }
              else if (nRes == InputResult.ResultCode.Enter)
              {
                // Enter keeps the last stored point. Like a picked point, it returns to the outer
                // loop, which stays in Location.
                break;
              }
              else if (nRes == InputResult.ResultCode.Command)
              {
                // A main-menu keyword leaves Location; a direction keyword only changes the
                // direction for the next prompt.
                int nOption = inputJig.GetCommand().CommandID;
                if (GetOptionLevel(nOption) == 1) //в основное меню
                {
                  cmdOption = (CmdOption)nOption;
                  break; //биться
                }
                ocmDirection = (CmdOption)nOption;
              }
            }
            #endregion
          }
          else if (cmdOption == CmdOption.InsertionPoint)
          {
            cb.State(-1, -1);
            cb.Complete();
          }
          else if (cmdOption == CmdOption.Orientation)
          {
            int nOptions = 0;
            cb.Insert(nOptions++, (int)CmdOption.X, "X", "X");
            cb.Insert(nOptions++, (int)CmdOption.Y, "Y", "Y");
            cb.Insert(nOptions++, (int)CmdOption.Z, "Z", "Z");
            if (currentCommand != CmdOption.Angle45)
            {
              cb.Insert(nOptions++, (int)CmdOption.Angle45, "45", "45");
            }
            if (currentCommand != CmdOption.Angle90)
            {
              cb.Insert(nOptions++, (int)CmdOption.Angle90, "90", "90");
            }
            if (currentCommand != CmdOption.AngleCustom)
            {
              cb.Insert(nOptions++, (int)CmdOption.AngleCustom, Resources.Strings.CustomAngle, "Custom angle");
            }

            cb.State(-1, (int)ocmDirection);
            cb.Complete();
          }
          else if (cmdOption == CmdOption.Size)
          {
            int nOptions = 0;
            cb.Insert(nOptions++, (int)CmdOption.SecondPoint, "Вторая точка", "Second point");
            cb.Insert(nOptions++, (int)CmdOption.Length, "Длина", "Length");
            cb.Insert(nOptions++, (int)CmdOption.Width, "Ширина", "Width");
            cb.State(-1, -1);
            cb.Complete();
          }
          if (cmdOption != CmdOption.Location)
          {
            InputResult.ResultCode nRes = inputJig.GetPoint(Resources.Strings.PlateSpecifyInsertPoint).Result;
            if (nRes == InputResult.ResultCode.Cancel)
            {
              throw new OperationCanceledException();
            }
            else if (nRes == InputResult.ResultCode.Command && GetOptionLevel(inputJig.GetCommand().CommandID) == 1)
            {
              cmdOption = (CmdOption)inputJig.GetCommand().CommandID;
            }
          }
        }
      }
      /// <summary>
      /// Angle jig for a cylindrical face. The plate moves around the cylinder in 90 or 45 degree
      /// steps, or freely, and the tangent plane at the final angle is returned.
      /// </summary>
      private Plane3d GetWorkingPlane(Cylinder cylinder)
      {
        _tg.Clear();

        if (cylinder == null)
        {
          throw new InvalidOperationException();
        }
        Plane3d workingPlane = null;

        #region определение плоскости установки

        var inputJig = new InputJig { For3d = true };
        inputJig.ExcludeDims = true;
        inputJig.ExcludeObjects(new List<McObjectId>() { _plateInstance.ID, _jointId });
        var cb = inputJig.BuildCommand();

        const int optAngle90 = 1;
        const int optAngle45 = 2;
        const int optAngleCustom = 3;

        cb.Add(optAngle90, "90", "90");
        cb.Add(optAngle45, "45", "45");
        cb.Add(optAngleCustom, Resources.Strings.CustomAngle, "Custom angle");

        int iOption = optAngle90;  // с этого варианта начинаем

        Matrix3d mTfmWcsToProfileOcs = _tfmObjectOcsToWcs.Inverse();

        inputJig.MouseMove +=
          (s, e) =>
          {

            Point3d ptInput = e.Point;

            // The axis and the start direction are flipped when the plate is near the profile end.
            Vector3d cylinderAxis = _bPlaceNearEnd ? -cylinder.Axis : cylinder.Axis;
            Vector3d _vOriginOS = _tfmObjectOcsToWcs * (_bPlaceNearEnd ? -Vector3d.XAxis : Vector3d.XAxis);

            Point3d ptOnCylinderAxis = new Line3d(cylinder.BasePnt, cylinderAxis).ClosestPointTo(ptInput);
            Vector3d vRadius = (ptInput - ptOnCylinderAxis).GetNormal();

            // The angle runs from the start direction to the cursor's radial direction about the
            // axis, then is rounded to the step. Example: 1.0 rad with the 90 step gives pi/2.
            // With the 45 step, 1.0 leaves 0.215 after pi/4, which is below half a step, so the
            // result is pi/4.
            _rRotationAngle = _vOriginOS.GetAngleTo(vRadius, cylinderAxis);
            switch (iOption)
            {
              case optAngle90:
                _rRotationAngle = Round(_rRotationAngle, Math.PI / 2.0);
                break;
              case optAngle45:
                _rRotationAngle = Round(_rRotationAngle, Math.PI / 4.0);
                break;
              default:
                break;
            }
            vRadius = _vOriginOS.RotateBy(_rRotationAngle, cylinderAxis);

            // The insertion point lies on the cylinder surface at the rounded angle, and the plane
            // is tangent there.
            _insertionPoint = ptOnCylinderAxis + (vRadius * cylinder.Radius);

            _vOriginOS = vRadius.CrossProduct(cylinderAxis).GetNormal();
            workingPlane = AdoptWorkingPlane(new Plane3d(_insertionPoint, cylinderAxis, _vOriginOS));
            Matrix3d tfmReference = Matrix3d.PlaneToWorld(workingPlane) * _tfmPlateOrigin;
            Matrix3d tfmPlateEcs;
            _plateInstance.GetECS(out tfmPlateEcs);
            tfmReference = tfmReference * tfmPlateEcs.Inverse();
            _plateDbEntity.Transform(tfmReference);
            _plateDbEntity.Update();
            
            _tg.ShowCSAxis("BaseCS", Matrix3d.PlaneToWorld(workingPlane), true, true);
          };


        bool bUseHotkeys = true;
        #region блок запроса плоскости установки
        InputJig.PropertyInpector.SetSource(_plateInstance);
        for (; ; )
        {
          //обновим окружающее свойство
          {
            InputJig.PropertyInpector.UpdateProperties();

            cb.State(-1, iOption);
            cb.Complete();
          }

          if (bUseHotkeys)
          {
            inputJig.SnapOverrideMode = InputJig.OsnapOverrideMode.Add;
            inputJig.SnapMode = OsnapModeMask.Perpendicular;
            inputJig.Snap3dOverrideMode = InputJig.Osnap3dOverrideMode.ObjectCenter;
            inputJig.SnapMode3D = Osnap3dModeMask.None;
          }

          // Only a picked point ends the loop. A keyword changes the step and asks again; Cancel
          // cancels the pass.
          var cmdOption = inputJig.GetPoint(Resources.Strings.SpecifyRotationAngle).Result;
          if (cmdOption == InputResult.ResultCode.Cancel)
          {
            throw new OperationCanceledException();
          }
          else if (cmdOption == InputResult.ResultCode.Command)//Биться до корректного ввода!
          {
            iOption = inputJig.GetCommand().CommandID;
            bUseHotkeys = true;
            continue;
          }
          else if (cmdOption == InputResult.ResultCode.Normal)
          {
            break;
          }
        }
        #endregion
        #endregion

        return workingPlane;
      }


      private void SpecifyPlateSize()
      {
        InputJig.CommandBuilder cmdBuilder;

        Matrix3d mPlateToWorld;
        _plateInstance.GetECS(out mPlateToWorld);
        var vDirectionX = mPlateToWorld * Vector3d.XAxis;
        var vDirectionY = mPlateToWorld * Vector3d.YAxis;
        var insertionPlane = new Plane3d(_insertionPoint, vDirectionX, vDirectionY);
        var mPlateToPlane = Matrix3d.WorldToPlane(insertionPlane);
        var mPlaneToPlate = Matrix3d.PlaneToWorld(insertionPlane);

        //запрос размеров
        var inputJig = new InputJig { For3d = true, ExcludeDims = true };
        inputJig.ExcludeObjects(new List<McObjectId>() { _plateInstance.ID, _jointId });
        cmdBuilder = inputJig.BuildCommand();
        int cmdOption = 1;

        #region переход к ручному вводу комманд
        cmdBuilder.Reset();
        cmdBuilder.Add(1, "Направление", "Direction");
        cmdBuilder.Add(2, "Длина", "Length");
        cmdBuilder.Add(3, "Ширина", "Width");
        cmdBuilder.State(-1, cmdOption);
        cmdBuilder.Complete();
        #endregion
      }

      /// <summary>
      /// Turns any plane into the working plane. The origin point is projected onto it along its
      /// normal to give the insertion point. The first axis is the origin frame's OZ projected into
      /// the plane, or OX when OZ is normal to the plane. The second axis is the first turned 90
      /// degrees about the normal.
      /// </summary>
      private Plane3d AdoptWorkingPlane(Plane3d plane)
      {
        Vector3d vWorkingPlaneNormal = plane.Normal;

        _insertionPoint = _ptOrigin.Project(plane, vWorkingPlaneNormal);
        Vector3d vNormal = _vOriginOZ.ProjectTo(vWorkingPlaneNormal, vWorkingPlaneNormal);
        Vector3d vector1 = Vector3d.YAxis;
        if (vNormal.IsZeroLength(KmUtil.Tol))
        {
          vNormal = _vOriginOX.ProjectTo(vWorkingPlaneNormal, vWorkingPlaneNormal).GetNormal();
        }
        else
        {
          vNormal = vNormal.GetNormal();
        }
        vector1 = vNormal.RotateBy(Math.PI * 0.5, vWorkingPlaneNormal);
        return new Plane3d(_insertionPoint, vNormal, vector1);
      }

      /// <summary>
      /// Rounds to the nearest multiple of mod, with halves going up: with mod pi/2, 1.0 gives pi/2
      /// and 0.5 gives 0. For negative input the remainder is negative, so the value is cut toward
      /// zero; -1.0 gives 0.
      /// </summary>
      private static double Round(double rValue, double mod)
      {
        double roundedValue = (rValue % mod);
        return (rValue - roundedValue) + ((roundedValue >= (mod * 0.5)) ? mod : 0.0);
      }

      #region Commands

      /// <summary>
      /// Each plate command builds a fresh inserter of its type and runs it.
      /// </summary>
      internal static List<McObjectId> InsertEndPlate3d()
      {
        Plate3D_Insert plate = new Plate3D_Insert(PlateType.EndPlate);
        return plate.InsertPlate3d();
      }

      // Формирование торцевой опорной пластины узла
      public static void cmd_CmCreateEnd3dPlate()
      {
        InsertEndPlate3d();
      }

      internal static List<McObjectId> InsertRibPlate3d()
      {
        Plate3D_Insert plate = new Plate3D_Insert(PlateType.RibPlate);
        return plate.InsertPlate3d();
      }

      // Формирование опорной пластины ребра (ребро которое одной опорной  плоскостью примыкает к пояснице , а другой к торцевой пластине)
      public static void cmd_CmCreateRib3dPlate()
      {
        InsertRibPlate3d();
      }

      internal static List<McObjectId> InsertCoverPlate3d()
      {
        Plate3D_Insert plate = new Plate3D_Insert(PlateType.CoverPlate);
        return plate.InsertPlate3d();
      }

      // Формирование составной опорной пластины узла. Примыкает другой опорной стороной к поясу.
      public static void cmd_CmCreateCover3dPlate()
      {
        InsertCoverPlate3d();
      }

      internal static List<McObjectId> InsertConnectionPlate3d()
      {
        Plate3D_Insert plate = new Plate3D_Insert(PlateType.ConnectionPlate);
        return plate.InsertPlate3d();
      }

      // Формирование соединительной опорной пластины узла
      public static void cmd_CmCreateConnection3dPlate()
      {
        InsertConnectionPlate3d();
      }
      #endregion
    }
    #endregion
  }

}
