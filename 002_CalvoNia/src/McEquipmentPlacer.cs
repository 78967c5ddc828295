/*
 * Places an equipment object interactively through an input jig, first at a base point and then,
 * if needed, along a direction. PlaceObject sets up the jig and adds the object to the current
 * document, hidden, if it is not in one yet. It then loops on point requests, while OnJigMouseMove
 * moves the object's origin and axes on every mouse move and can attach it to a trace under the
 * cursor. OnJigCommand stops input on command 100 so PlaceObject can open the object's editor and
 * ask again. After input, PlaceObject links the object to its parametric object by a reactor and
 * updates its child dynamic objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.AplicationServices;
using Pelvira.CustomObjectBase;
using Pelvira.Runtime;
using System.Drawing;
using System.Drawing.Design;

namespace CalvoNia
{
  /// <summary>
  /// Помощник интерактивного размещения оборудования.
  /// </summary>
  public class McEquipmentPlacer
  {
    /// <summary>
    /// Chooses which branch of OnJigMouseMove runs: PlaceObject sets getStartPoint before the base
    /// point request and getDirection before the direction request.
    /// </summary>
    private enum Steps
    {
      getStartPoint = 0,
      getDirection = 1
    }

    #region Поля
    McEquipmentObj2 m_object; // Размещаемый объект.
    private Steps m_step = Steps.getStartPoint; // Шаг помощника.
    private InputJig m_jig = null; // Помошник интерактивного получения точек.
    /// <summary>
    /// Set when the direction came from the geometry under the cursor because the parameter gave
    /// none; PlaceObject then skips the separate direction request.
    /// </summary>
    bool m_dirOk = false; // Флаг явного указания направления объекта.
    /// <summary>
    /// Флаг указывает на прерывания размещения объекта командой
    /// </summary>
    bool m_bStopByCommand = false;
    #endregion

    #region Конструирование
    /// <summary>
    /// Создает нового помощника для размещения оборудования.
    /// </summary>
    /// <param name="obj">Устанавливаемый объект.</param>
    public McEquipmentPlacer(McEquipmentObj2 obj)
    {
      m_object = obj;
    }
    #endregion

    #region Жюг

    /// <summary>
    /// Обработчик событий жюга.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="args">Аргументы события.</param>
    private void OnJigMouseMove(object sender, InputEventArgs args)
    {
      // When nothing lies directly under the cursor, the snapped object is used instead, so
      // snapping to a trace counts as hovering it.
      McObjectId objId = args.ObjectId; // Идентификатор объекта под мышью.
      if (objId.IsNull)
      {
        McObjectId snapObjId = args.SnapedObjectId;
        if (!snapObjId.IsNull)
          objId = args.SnapedObjectId;
      }

      if (m_step == Steps.getStartPoint)
      {
        //Проверка, не изменился ли подходящий параметриеский объект
        if (m_object.Param.ID != objId)
        {
          // When the hovered object changes, the old parameter object loses its highlight and the
          // parameter is cleared, so no stale attachment survives.
          Main.HighlightObject(m_object.Param.ID, false);
          m_object.Param.Purge();
        }
        //Собираем базовую информацию
        m_object.TryModify();
        m_object.ucsOrigin = args.Point;
        // PlaceObject adds a new object with Visibility 0; the first mouse move makes it visible.
        if (m_object.DbEntity.Visibility == 0)
          m_object.DbEntity.Visibility = Math.Max(m_object.DbEntity.Visibility, 1);

        McTraceObj2 pTrace = null;
        Polyline3d curve = null;
        bool dynOk = true;
        if (!objId.IsNull)
        {
          McDbEntity dbObj = Main.Id2DbEnity(objId);
          if (dbObj != null)
          {
            //Подсвечиваем найденный объект
            m_object.Param.Purge();
            if (!m_object.Param.ID.IsNull)
              dbObj.Highlight(true, Main.ColorHL);
            //Проверка трассы на подачу оборудования
            if (dbObj.Entity is McTraceObj2)
            {
              pTrace = dbObj.Entity as McTraceObj2;
              curve = pTrace.Trace;
              //Собираем данные привязки
              if (McDynPropObject2.IsEnableConnectionTo(m_object, pTrace))
              {
                dynOk = true;
                // The attachment parameter is taken at the trace point nearest the current origin;
                // if none is found, the purged parameter stays.
                McGeomParam param = pTrace.OnGetParamAtPoint(curve.ClosestPointTo(m_object.ucsOrigin));
                if (param != null)
                  m_object.Param = param;
              }
            }
          }
        }
        //Установка ориентации объекта
        m_dirOk = false;
        // Data is the direction mode passed to GetGeomParamDirection; it starts at 1 and becomes 2
        // below when the direction is reversed.
        m_object.Param.Data = 1;
        if (!m_object.Param.ID.IsNull || (!objId.IsNull && args.Geometry != null))
        {
          EntityGeometry geom = m_object.Param.GetGeometry();
          if (geom == null || geom.GeometryType == EntityGeomType.kNull)
          {
            geom = args.Geometry;
            m_dirOk = true; // Явное указание направления
          }
          Vector3d dir = Main.GetGeomParamDirection(geom, m_object.ucsOrigin, (Main.GeomDirectionModes)m_object.Param.Data);
          Vector3d n = Vector3d.Identity;
          if (null != curve)
          {
            Point3d pnt = curve.ClosestPointTo(args.RawPoint);
            // n is the offset of the raw cursor from the line through the nearest curve point
            // along dir, so it decides which side the object's Y axis faces.
            n = args.RawPoint - (new Line3d(pnt, dir)).ClosestPointTo(args.RawPoint);
          }
          else
            n = n = args.RawPoint - (new Line3d(args.Point, dir)).ClosestPointTo(args.RawPoint);
          // Both vectors must be nonzero to be normalised; otherwise the axes keep their previous
          // values.
          if (!dir.IsZeroLength(Main.tol) && !n.IsZeroLength(Main.tol))
          {
            Vector3d nN = n.GetNormal();
            Vector3d dirN = dir.GetNormal();
            Vector3d y = dirN.CrossProduct(nN);
            double angY = m_object.ucsY.GetAngleTo(nN, y);
            double angX = m_object.ucsX.GetAngleTo(dirN, y);
            // Both angles are measured about y; if they differ by π (for example angY 0.5 and angX
            // 0.5+π), X is reversed and mode 2 is recorded.
            if (Util.FEQ(Math.Abs(angY - angX), Math.PI))
            {
              m_object.Param.Data = 2;
              dirN = -dirN;
            }
            m_object.ucsX = dirN;
            m_object.ucsY = nN;
            if (dynOk) m_object.UpdateAttachTracePosition(pTrace);
          }
        }
      }
      else if (Steps.getDirection == m_step)
      {
        //Устанавливаем ориентацию объекта
        Vector3d dirNew = args.Point - m_object.ucsOrigin;
        // X points from the origin to the cursor; a cursor on the origin gives a zero vector and
        // leaves the axes unchanged.
        Vector3d xNew = dirNew.GetNormal();
        if (!xNew.IsZeroLength(Main.tol))
        {
          m_object.TryModify();
          Vector3d z = m_object.ucsX.CrossProduct(m_object.ucsY);
          m_object.ucsX = xNew.GetNormal();
          // Y is the new X turned 90° about the old normal z, so the object stays in its plane and
          // only rotates.
          m_object.ucsY = m_object.ucsX.RotateBy(Util.AtoR(90), z);
        }
      }

      // Redraws the preview after every mouse move in either step.
      m_object.DbEntity.Update();
    }

    /// <summary>
    /// Обработчик команд жюга.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e">Аргументы события.</param>
    private void OnJigCommand(object sender, CommandEventArgs e)
    {
      // 100 is the dialog command placed in the jig's command string by PlaceObject; terminating
      // the jig makes GetPoint return so the loop there handles it.
      if (e.CommandID == 100)
      {
        m_bStopByCommand = true;
        m_jig.Terminate();
      }
    }
    #endregion

    #region Методы
    /// <summary>
    /// Выполняет интерактивное размещение оборудования.
    /// </summary>
    /// <param name="lInsertType">Тип вставки.</param>
    /// <returns>Код завершения.</returns>
    public hresult PlaceObject(McEntity.PlaceFlags lInsertType)
    {
      if (m_object == null)
        return hresult.e_Fail;
      // A fresh jig is created for each call.
      if (m_jig != null)
        m_jig = null;
      m_jig = new InputJig();

      InputJig.PropertyInpector.SetSource(m_object);
      InputJig.PropertyInpector.UpdateProperties();
      m_jig.MouseMove += OnJigMouseMove;
      m_jig.OnCommand += OnJigCommand;

      m_step = Steps.getStartPoint;
      m_object.TryModify();
      // An object not yet in a document is put on its profiled layer and added hidden until the
      // first mouse move.
      if (m_object.DbEntity.DocumentID.IsNull)
      {
        //Добавление объекта в документ на профильном слое
        m_object.DbEntity.Layer = McParamManager.GetProfiledLayerName(m_object.DbEntity.Layer);
        m_object.DbEntity.Visibility = 0; // Скрываем объект
        m_object.DbEntity.AddToCurrentDocument();
      }
      m_object.RebuildSubObjects();
      // Excluding the object stops the jig from picking the object being placed.
      m_jig.ExcludeObject(m_object.ID);
      string strRedirect = string.Format(McContext.GetCulture(), Properties.Resources.IDS_CMD_DIALOG, 100);
      string strCommands = "2;-1;-1" + strRedirect;
      m_jig.SetCommands(strCommands);
      m_jig.AutoHighlight = true;

      InputResult input = null;
      // The base point request repeats after each command; command 100 opens the object's editor
      // first. The flag is reset on each pass because OnJigCommand sets it.
      do
      {
        m_bStopByCommand = false;
        input = m_jig.GetPoint(Properties.Resources.IDS_SELECT_BASE_POINT);
        if (InputResult.ResultCode.Command == input.Result || m_bStopByCommand)
        {
          CommandEventArgs args = m_jig.GetCommand();
          if (args.CommandID == 100)
            m_object.OnEdit();
        }
      } while (InputResult.ResultCode.Command == input.Result || m_bStopByCommand);

      // Cancel or Enter at the base point ends placement with e_Fail.
      if (InputResult.ResultCode.Cancel == input.Result || InputResult.ResultCode.Enter == input.Result)
        return hresult.e_Fail;

      // Снятие подсветки и обновление свойств связей по параметрическому объекту
      if (!m_object.Param.ID.IsNull)
      {
        Main.HighlightObject(m_object.Param.ID, false);
        m_object.UpdateRelationPropertiesFrom(m_object.Param.ID.GetObject() as McDynPropObject2);
      }

      // Указание направления "явным" образом
      m_jig.AutoHighlight = true;
      if (InputResult.ResultCode.Normal == input.Result)
      {
        // A direction is asked for only when there is no attachment parameter and no direction
        // taken from geometry.
        if (m_object.Param.ID.IsNull && !m_dirOk)
        {
          m_step = Steps.getDirection;
          do
          {
            input = m_jig.GetPoint(Properties.Resources.IDS_SELECT_DIRECTION, m_object.ucsOrigin);
            if (InputResult.ResultCode.Command == input.Result)
            {
              CommandEventArgs args = m_jig.GetCommand();
              if (args.CommandID == 100)
                m_object.OnEdit();
            }
          } while (InputResult.ResultCode.Command == input.Result);

          // Only Cancel aborts here; any other result keeps the direction set by the last mouse
          // move.
          if (InputResult.ResultCode.Cancel == input.Result)
            return hresult.e_Fail;
        }
      }

      // Добавление соединения со связанным объектом, перевод оборудования в состояние "подключено"
      if (!m_object.Param.ID.IsNull)
      {
        McDbEntity dbEntity = Main.Id2DbEnity(m_object.Param.ID);
        if (dbEntity != null)
        {
          (dbEntity.Entity as McCustomBase)?.TryModify();
          // A reactor from the parametric object to the equipment connects the two.
          dbEntity.AddReactor(m_object.ID, true);
        }
      }
      // Each child that is a dynamic property object gets bits 96 set in ObjNetState and is
      // notified of the equipment entity through its persistent reactor.
      IEnumerator<McObjectId> it = m_object.DbEntity.ChildrenIds.GetEnumerator();
      while (it.MoveNext())
      {
        if (it.Current.GetObject() is McDynPropObject2)
        {
          McDynPropObject2 odynp = it.Current.GetObject() as McDynPropObject2;
          odynp.TryModify();
          odynp.ObjNetState |= 96u;
          odynp.OnPersistentReactor(m_object.DbEntity, false);
        }
      }

      // All objects are refreshed once after the connections are made, then success is returned.
      McObjectManager.UpdateAll();
      return hresult.s_Ok;
    }
    #endregion
  }
}
