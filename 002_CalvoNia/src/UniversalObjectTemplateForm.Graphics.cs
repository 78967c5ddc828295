/*
 * Builds template graphics from drawing objects the user picks and assigns them to the checked
 * equipment and connector objects, draws previews of template and marker geometry in
 * painter-backed labels, keeps the marker tree's checks in step with the objects' markers, and
 * saves the template tree state to the registry. SelectGraphics is the main path. It finds the
 * targets, asks for a drawing selection, clones nested sub-objects into m_listVirtualSubObjects,
 * explodes the remaining graphics, moves and scales them, and assigns them. m_TaskMode decides
 * whether checked objects or checked templates are the targets. m_hsetCheckedMarkerNodes and
 * m_bLockMarkerAfterCheckHandler link the marker tree handlers to UpdateMarkerTreeView.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.Constants;
using Pelvira.DataServices;
using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Geometry;
using Pelvira.Painter;
using CalvoNia.Properties;

namespace CalvoNia
{
    /// <summary>
    /// Форма вызова диалога настройки параметров объектов с библиотеками графики и обозначений (законченный вид)
    /// </summary>
    public partial class UniversalObjectTemplateForm : Form
    {

        #region    Handlers

        /// <summary>
        /// Обработчик команды замены типовой графики у выбранных объектов.
        /// </summary>
        /// <param name="bSelectSucceded">Объекты в чертеже выбирались пользователем.</param>
        /// <returns>Истина в случае выполнения.</returns>
        private bool SelectGraphics(out bool bSelectSucceded)
        {
            // Returns true only when the picked objects yield at least one graphic element and it
            // has been assigned to the targets. bSelectSucceded is false on ESC or when there are
            // no targets, so a caller can tell a cancelled pick from one that produced no
            // graphics. The steps run in a fixed order: resolve targets, pick, add helper
            // polylines, clone sub-objects, explode, normalize, scale, ask for a base point,
            // assign graphics and children, then restore params and delete helpers.
            bSelectSucceded = false;

            List<McDynPropObject2> listCheckedObjects = null;   // Выделенные в дереве объекты.

            // Определить выборку объектов на обработку.
            if (this.m_TaskMode == UniversalObjectTemplateForm.TaskModes.EditObjects)
            {   // В этом случае выбираются объекты, выделенные в дереве контрола форм.
                listCheckedObjects = GetCheckedObjects();
            }
            else
            {   // В этом случае выбираются шаблоны, выделенные в дереве контрола форм.
                listCheckedObjects = GetCheckedTemplates();
            }
            // In CreateTemplate mode, with no owner form and nothing checked in the tree, the
            // form's input objects are copied into a new list so the tree's data is not changed.
            if (listCheckedObjects == null || listCheckedObjects.Count == 0)
            {   // Если в дереве ничего не выбрано, то при создании шаблона без владельца используется список входных объектов.
                if (this.m_TaskMode == TaskModes.CreateTemplate && this.Owner == null)
                {
                    listCheckedObjects = new List<McDynPropObject2>();
                    listCheckedObjects.AddRange(m_listInputObjects);
                }
            }
            // If there are still no targets, the method returns before any drawing selection is
            // requested, so bSelectSucceded stays false.
            if (listCheckedObjects == null || listCheckedObjects.Count == 0)
            {
                return false;
            }

            // Both scales are read before the selection. The UCS scale is used as its reciprocal
            // for non-equipment graphics, and the document measure scale is used as it is for
            // equipment.
            double measureScaleAtUcs    = McObjectManager.CurrentStyle.Scale;
            double measureScaleAtDoc    = McObjectManager.CurrentStyle.MeasureScale;
            bool   bScanSubObjects      = IsEnableScanSubObjects();

            List<EntityGeometry> listTemplateEnts = new List<EntityGeometry>();

            // Выборка объектов, графику которых следует разместить шаблоном.
            bool ret = false;
            List<McObjectId> entSS = new List<McObjectId>();
            // bSelectSucceded is false when the user presses ESC. A pick that succeeds but is
            // empty returns false with bSelectSucceded true.
            bSelectSucceded = McObjectManager.SelectObjects(Resources.IDS_SELECT_GRAPHICS_FOR_OBJECT, entSS);
            if (!bSelectSucceded)
            {   // Команда отменена нажатием клавиши ESC.
                return ret;
            }
            if (entSS.Count == 0)
            {   // Пользователь ничего не выбрал.
                return ret;
            }

            // Clones from an earlier pick are cleared, so the virtual list holds only sub-objects
            // from this selection.
            if (bScanSubObjects)
            {   // Проверка выборки.
                ClearVirtualSubObjects();
            }

            // Идентификаторы временных объектов для удаления после создания шаблона графики.
            List<McObjectId> addedEntsId    = new List<McObjectId>();
            // Исходные параметры выборки точек подключения, временно привязанных к вспомогательной графике.
            List<KeyValuePair<McConnectorObj2, McGeomParam>> listSavedParams = new List<KeyValuePair<McConnectorObj2, McGeomParam>>();

            // Holds every picked object that has parameters, plus all of their marker ids. These
            // are kept out of the exploded template graphics in the second pass, but they are
            // still scanned for sub-objects.
            HashSet<McObjectId>     hsetEntIdSS = new HashSet<McObjectId>();    // Список выбранных объектов.

            // Проверка ссылок на маркерные узлы и параметры выборки базовых точек.
            foreach (McObjectId entId in entSS)
            {   // Обработка каждого объекта.
                // Entities without parameters are skipped here and are handled as plain graphics
                // in the second pass.
                McDynPropObject2 prop_obj = entId.GetObject() as McDynPropObject2;
                if (prop_obj == null)
                {
                    continue;
                }
                hsetEntIdSS.Add(entId);

                foreach (McObjectId idMarker in prop_obj.Markers.Values)
                {   // Обработка маркеров объекта.
                    hsetEntIdSS.Add(idMarker);
                }

                // Для точки подключения без параметров выборки создать вспомогательную полилинию.
                McConnectorObj2 connector = prop_obj as McConnectorObj2;
                if (connector != null)
                {
                    // A connector whose selection param has a null owner id gets a degenerate
                    // two-vertex polyline at its origin, so GetParamAtPoint has a curve to return
                    // a param on. The connector's original param is saved, and the new one is used
                    // until the cleanup at the end.
                    if (connector.Param.ID.IsNull)
                    {   // Добавление параметров выборки для точки подключения.
                        Polyline3d      poly3d      = new Polyline3d();
                        poly3d.Vertices.AddVertex(connector.ucsOrigin);
                        poly3d.Vertices.AddVertex(connector.ucsOrigin);

                        DbPolyline      dbCurve = new DbPolyline();
                        dbCurve.Polyline = poly3d;
                        dbCurve.DbEntity.Update();

                        McObjectManager.Add2Container(dbCurve.DbEntity);
                        addedEntsId.Add(dbCurve.DbEntity.ID);

                        McGeomParam param = dbCurve.DbEntity.GetParamAtPoint(connector.ucsOrigin);
                        if (param != null)
                        {
                            // Data 0 marks the side direction as undefined. This is the same code
                            // the direction check below uses when no direction matches.
                            param.Data = 0L;
                            listSavedParams.Add(new KeyValuePair<McConnectorObj2, McGeomParam>(connector, connector.Param));
                            connector.Param    = param;
                        }
                    }
                }
            }
            if (addedEntsId.Count > 0)
            {   // Обновить выборку.
                // The helper polylines join the selection but not hsetEntIdSS. The second pass
                // therefore explodes them into the template graphics, which gives the parent
                // geometry at each such connector's origin for the later GetParamAtPoint lookup.
                entSS.AddRange(addedEntsId);
            }

            foreach (McObjectId entId in entSS)
            {
                McObject obj = entId.GetObject();
                // The sub-object scan runs before the exclusion check. Parameter objects and
                // markers can still become virtual children even though their own graphics are
                // left out.
                if (bScanSubObjects)
                {   // Сканирование вложенных объектов.
                    McDynPropObject2 mcDynProp = obj as McDynPropObject2;
                    if (mcDynProp != null)
                    {
                        // Only objects whose default class filter is one of the configured
                        // sub-types are cloned. The clone is made from the database entity, and
                        // the picked drawing object is left where it is.
                        int type = mcDynProp.GetDefaultClassFilter();
                        if (m_hsetDbTemplateSubTypes.Contains(type))
                        {
                            McDbEntity clone        = mcDynProp.DbEntity.Clone() as McDbEntity;
                            McConnectorObj2 connector       = mcDynProp as McConnectorObj2;
                            McConnectorObj2 clone_connector = clone.Entity as McConnectorObj2;

                            if (clone_connector != null && connector != null)
                            {
                                // The clone takes the source connector's param. For a connector
                                // backed by a helper polyline, this is the temporary param created
                                // above.
                                clone_connector.Param = connector.Param;

                                // Обновить параметры выборки по базовому объекту.
                                McObject    baseObj = clone_connector.Param.ID.GetObject();
                                if (baseObj != null)
                                {
                                    McDbEntity baseEnt  = baseObj.Cast<McDbEntity>();
                                    if (baseEnt != null)
                                    {
                                        McGeomParam baseParam   = baseEnt.GetParamAtPoint(clone_connector.ucsOrigin);
                                        if (baseParam != null)
                                        {
                                            // Param is replaced when it differs from the base
                                            // entity's value by more than 0.0001, and GSMarker
                                            // whenever it differs. The clone then refers to the
                                            // segment found under its origin.
                                            if (Pelvira.Util.FNE(baseParam.Param, clone_connector.Param.Param, 0.0001))
                                            {   // Если у найденного и клонируемого объекта значения Param разные, то взять значение найденного.
                                                clone_connector.Param.Param = baseParam.Param;
                                            }
                                            if (baseParam.GSMarker != clone_connector.Param.GSMarker)
                                            {
                                                clone_connector.Param.GSMarker = baseParam.GSMarker;
                                            }
                                        }

                                        // Учет назначения боковой связи.
                                        EntityGeometry baseGeom     = clone_connector.Param.GetGeometry();
                                        Vector3d       vecParallelForward    = Main.GetGeomParamDirection(baseGeom, clone_connector.ucsOrigin, Main.GeomDirectionModes.Parallel_Forward);
                                        Vector3d       vecParallelBackward   = Main.GetGeomParamDirection(baseGeom, clone_connector.ucsOrigin, Main.GeomDirectionModes.Parallel_Backward);
                                        Vector3d       vecNormalForward      = Main.GetGeomParamDirection(baseGeom, clone_connector.ucsOrigin, Main.GeomDirectionModes.Perpendicular_Forward);
                                        Vector3d       vecNormalBackward     = Main.GetGeomParamDirection(baseGeom, clone_connector.ucsOrigin, Main.GeomDirectionModes.Perpendicular_Backward);

                                        if (!vecParallelForward.IsZeroLength(Main.tol) && clone_connector.ucsX.IsCodirectionalTo(vecParallelForward))
                                        {
                                            clone_connector.Param.Data = 1L;
                                        }
                                        else if (!vecParallelBackward.IsZeroLength(Main.tol) && clone_connector.ucsX.IsCodirectionalTo(vecParallelBackward))
                                        {
                                            clone_connector.Param.Data = 2L;
                                        }
                                        else if (!vecNormalForward.IsZeroLength(Main.tol) && clone_connector.ucsX.IsCodirectionalTo(vecNormalForward))
                                        {
                                            clone_connector.Param.Data = 3L;
                                        }
                                        else if (!vecNormalBackward.IsZeroLength(Main.tol) && clone_connector.ucsX.IsCodirectionalTo(vecNormalBackward))
                                        {
                                            clone_connector.Param.Data = 4L;
                                        }
                                        else
                                        {
                                            clone_connector.Param.Data = 0L;
                                        }
                                    }
                                }
                            }

                            // Every object of a matching sub-type is added to the virtual list,
                            // whether or not it is a connector.
                            McDynPropObject2 virtual_obj = clone.Entity as McDynPropObject2;
                            m_listVirtualSubObjects.Add(virtual_obj);
                        }
                    }
                }

                // Skipping comes after the sub-object scan, so objects with parameters still
                // supply clones while their own graphics stay out of the template.
                if (hsetEntIdSS.Contains(entId))
                {   // Объекты с параметрами и их маркеры в графику шаблона не включаются.
                    continue;
                }

                // Each remaining entity is exploded into elements, and all of them are collected
                // in one list in selection order.
                McDbEntity dbEnt = obj.Cast<McDbEntity>();
                if (dbEnt != null)
                {   // Разложить объект на элементы графики.
                    listTemplateEnts.AddRange(dbEnt.Explode());
                }
            }

            // Определить графику по выборке объектов.
            if (listTemplateEnts.Count != 0)
            {
                // The UCS work is needed only when sub-objects were cloned. Each equipment target
                // first receives the exploded graphics in a neutral frame, so connector params can
                // be resolved again on the parent's own geometry.
                if (bScanSubObjects && m_listVirtualSubObjects.Count > 0)
                {   // Сохраненные системы координат объектов.
                    // Each entry is keyed by object id and stores InsertPoint, ucsOrigin, ucsX and
                    // ucsY, boxed in that order. The restore loop depends on this order and on the
                    // count of four.
                    Dictionary<McObjectId, List<object>> dictMemUCS = new Dictionary<McObjectId, List<object>>();

                    for (int iFor = 0; iFor < listCheckedObjects.Count; iFor++)
                    {
                        McEquipmentObj2 objEdit = listCheckedObjects[iFor] as McEquipmentObj2;
                        if (objEdit != null)
                        {
                            // The final loop assigns this same list again after its elements have
                            // been moved and scaled in place.
                            objEdit.TemplateGraphics = listTemplateEnts;

                            // Нормализация геометрии перед дочерними объектами.
                            objEdit.DbEntity.Scale = 1.0;
                            // Scale and DScale are set to 1 before Update, so the parent's
                            // geometry, and the params taken from it below, are in unscaled units.
                            // These values are not restored afterwards.
                            objEdit.DbEntity.DScale = 1.0;
                            Matrix3d ucs_trans_matrix;
                            objEdit.GetECS(out ucs_trans_matrix);
                            // Only a non-identity ECS is saved and reset to the origin and world
                            // axes. Objects with an identity ECS get no entry in dictMemUCS.
                            if (!ucs_trans_matrix.IsIdentity(Main.tol))
                            {   // Сохранить базовую точку до изменения графики родителя.
                                List<object> listUCS = new List<object>();
                                listUCS.Add(objEdit.InsertPoint);
                                listUCS.Add(objEdit.ucsOrigin);
                                listUCS.Add(objEdit.ucsX);
                                listUCS.Add(objEdit.ucsY);
                                dictMemUCS.Add(objEdit.ID, listUCS);

                                objEdit.InsertPoint = Point3d.Origin;
                                objEdit.ucsOrigin = Point3d.Origin;
                                objEdit.ucsX = Vector3d.XAxis;
                                objEdit.ucsY = Vector3d.YAxis;
                            }
                            objEdit.DbEntity.Update();

                            foreach (McDynPropObject2 virtual_prop in m_listVirtualSubObjects)
                            {   // Обработка вложенных объектов.
                                McConnectorObj2 vConnector = virtual_prop as McConnectorObj2;
                                if (vConnector != null && !vConnector.Param.IsNull)
                                {
                                    // The connector's param is found again on the parent's updated
                                    // entity at the connector origin, and the direction code from
                                    // the base curve is carried over. If nothing is found there,
                                    // the old param stays.
                                    McGeomParam vBaseParam = objEdit.DbEntity.GetParamAtPoint(vConnector.ucsOrigin);
                                    if (vBaseParam != null)
                                    {   // Отрегулированные по новой базовой точке параметры выборки.
                                        vBaseParam.Data = vConnector.Param.Data;
                                        vConnector.Param = vBaseParam;
                                    }
                                    // Data 0 means no side link matched. In that case
                                    // AssocFreeXAngle stores the angle from the parent X axis to
                                    // the connector X axis, measured about the parent normal (X
                                    // cross Y). If the connector X is not at right angles to that
                                    // normal (tolerance 0.0001), it leaves the parent plane, and
                                    // AssocFreeNormalAngle is also measured, about the normal of
                                    // the plane spanned by the connector X and the parent normal.
                                    if (0L == vConnector.Param.Data)
                                    {   // Направление не определено: сохранить углы относительно родителя.
                                        Vector3d crossAB = objEdit.ucsX.CrossProduct(objEdit.ucsY);
                                        vConnector.AssocFreeXAngle = objEdit.ucsX.GetAngleTo(vConnector.ucsX, crossAB);

                                        double angle = vConnector.ucsX.GetAngleTo(crossAB);
                                        if (Pelvira.Util.FNE(angle, Math.PI / 2, 0.0001))
                                        {   // Вектор не перпендикулярен нормали родителя.
                                            Plane3d plane3d = new Plane3d(vConnector.ucsOrigin, vConnector.ucsX, crossAB);
                                            vConnector.AssocFreeNormalAngle = objEdit.ucsX.GetAngleTo(vConnector.ucsX, plane3d.Normal);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Saved frames are put back only after every target and sub-object has been
                    // processed in the neutral frame.
                    if (dictMemUCS.Count > 0)
                    {
                        for (int iFor = 0; iFor < listCheckedObjects.Count; iFor++)
                        {
                            McEquipmentObj2 objEdit = listCheckedObjects[iFor] as McEquipmentObj2;
                            if (objEdit != null)
                            {   // Восстановить все UCS из сохраненных при графике родителя.
                                List<object> listUCS = null;
                                // Objects without an entry had an identity ECS and are left as
                                // they are. The count check guards the casts by index.
                                if (dictMemUCS.TryGetValue(objEdit.ID, out listUCS) && listUCS.Count == 4)
                                {
                                    objEdit.InsertPoint = (Point3d)listUCS[0];
                                    objEdit.ucsOrigin   = (Point3d)listUCS[1];
                                    objEdit.ucsX        = (Vector3d)listUCS[2];
                                    objEdit.ucsY        = (Vector3d)listUCS[3];
                                    objEdit.DbEntity.Update();
                                }
                            }
                        }
                        // The map is local to this call, and it is cleared once every saved frame
                        // has been restored.
                        dictMemUCS.Clear();
                    }
                }

                // Определить габариты графики шаблона.
                BoundBlock bndBlockData = new BoundBlock();
                // The merged bounding box of all elements gives the center that is moved to the
                // origin.
                foreach (EntityGeometry geom in listTemplateEnts)
                {
                    bndBlockData.MergeWith(geom.BndBlock);
                }

                // Перенести графику шаблона в начало координат.
                Matrix3d trans = Matrix3d.Displacement(Point3d.Origin - bndBlockData.Center);

                // The default factor is the reciprocal of the UCS scale. With Scale 4, the
                // graphics are scaled by 0.25.
                double measureScale = 1 / measureScaleAtUcs;

                // Тип объекта оборудования.
                const int equipmentType = 822;

                // Определение масштаба графики по типу выбранных объектов.
                int type = m_hsetDbTemplateTypes.FirstOrDefault();
                // type is the first configured template type, or 0 when none are configured. When
                // there is more than one type, any McEquipmentObj2 among the targets makes the
                // equipment scale apply. A single non-equipment type never switches.
                if (type != equipmentType)
                {
                    if (m_hsetDbTemplateTypes.Count > 1)
                    {   // Если выбрано несколько типов, проверить наличие оборудования среди объектов.
                        foreach (McDynPropObject2 objEdit in listCheckedObjects)
                        {
                            if (objEdit is McEquipmentObj2)
                            {   // Если есть хотя бы одно оборудование, то тип считается оборудованием.
                                type = equipmentType;
                                break;
                            }
                        }
                    }
                }
                // Equipment uses the document's MeasureScale directly instead of the reciprocal of
                // the UCS scale.
                if (type == equipmentType)
                {
                    // Масштаб оборудования относительно модели документа.
                    measureScale = measureScaleAtDoc;
                }

                Matrix3d scale_matrix = Matrix3d.Scaling(measureScale, Point3d.Origin);
                // The displacement and the scaling about the origin are combined into one matrix.
                // The same matrix is applied to every element and later to the picked base point.
                trans = trans.PreMultiplyBy(scale_matrix);

                foreach (EntityGeometry geom in listTemplateEnts)
                {
                    geom.TransformBy(trans);
                }

                // Переопределение свойств элементов графики.
                int iState = 1;
                // Line weight ByLayer, ByBlock and Default, and color and line type ByLayer and
                // ByBlock, are replaced with ByObject, so each element keeps values that do not
                // depend on where the template is inserted. GSMarker is then renumbered in list
                // order: three elements get 1, 2 and 3.
                foreach (EntityGeometry geom in listTemplateEnts)
                {
                    if (geom.Weight == LineWeights.ByLayer || geom.Weight == LineWeights.ByBlock || geom.Weight == LineWeights.Default)
                    {   // Переопределить толщину линии графики элементов чертежа.
                        geom.Weight = LineWeights.ByObject;
                    }

                    if (geom.Color == Colors.ByLayer || geom.Color == Colors.ByBlock)
                    {   // Переопределить цвет линии графики элементов чертежа.
                        geom.Color = Colors.ByObject;
                    }

                    if (geom.LineType == LineTypes.ByLayer || geom.LineType == LineTypes.ByBlock)
                    {   // Переопределить тип линии графики элементов чертежа.
                        geom.LineType = LineTypes.ByObject;
                    }
                    // Переопределение состояния.
                    geom.GSMarker = iState++;
                }

                // Инициализация базовой точки.
                Point3d inputPoint = Point3d.Origin;

                // The picked point is passed through the same matrix, so it is expressed in the
                // moved and scaled template coordinates. On cancel, or any result other than
                // Normal, the base point stays at the origin of those coordinates.
                InputJig ipj = new InputJig();
                InputResult inputResult = ipj.GetPoint(Resources.IDS_SPECIFY_INSERT_POINT);
                if (inputResult.Result == InputResult.ResultCode.Normal)
                {
                    inputPoint = inputResult.Point.TransformBy(trans);
                }
            
                // Добавление графики и обновление объектов.
                List<McDynPropObject2> listNewVirtualSubObjects = new List<McDynPropObject2>();       // Список копий ранее сохраненных вложенных объектов.

                // Every equipment target gets the transformed graphics and base point, and its old
                // children are replaced. Connectors are handled in the else branch.
                for (int iFor = 0; iFor < listCheckedObjects.Count; iFor++)
                {
                    McEquipmentObj2 objEdit = listCheckedObjects[iFor] as McEquipmentObj2;
                    if (objEdit != null)
                    {   
                        objEdit.TemplateGraphics = listTemplateEnts;
                        objEdit.InsertPoint = inputPoint;
                        objEdit.DbEntity.Update();
                        // Existing child objects are erased before the new sub-objects are
                        // attached, so running the command again does not stack duplicate
                        // children.
                        objEdit.EraseChildrenDynPropObjects();

                        #region virtual_controls
                        if (bScanSubObjects && m_listVirtualSubObjects.Count > 0)
                        {   // Если задан режим сканирования вложенных объектов, вставить их под родителем.
                            foreach (McDynPropObject2 virtual_obj in m_listVirtualSubObjects)
                            {
                                // A virtual object with no parent id is inserted as it is. One
                                // that already has a parent, for example from an earlier target in
                                // this loop, is cloned first, so no two parents share one object.
                                // The clones are collected and appended after the loop, because
                                // adding to m_listVirtualSubObjects while it is being enumerated
                                // would throw InvalidOperationException.
                                McDynPropObject2 newObjClone = virtual_obj;

                                if (!virtual_obj.DbEntity.ParentId.IsNull)
                                {
                                    McDbEntity dbEnt        = virtual_obj.DbEntity.Clone() as McDbEntity;
                                    if (dbEnt != null)
                                    {   // Устранение ссылки на одни и те же объекты.
                                        newObjClone = dbEnt.Entity as McDynPropObject2;
                                        listNewVirtualSubObjects.Add(newObjClone);  // Занесение только клонированного объекта.
                                    }
                                }

                                // After insertion, the object is given the target as its parent
                                // and its net ids are refreshed. Its CustomId is set to its net
                                // id, and that id is registered as a temporary child with the
                                // active physical manager.
                                McObjectManager.Add2Container(newObjClone);
                                newObjClone.DbEntity.ParentId = objEdit.ID;
                                newObjClone.UpdateNetIDs();
                                newObjClone.CustomId = newObjClone.ObjNetId;

                                Main.NetSwitcher.ActiveManager.MgrPhys.AddChildTempId(newObjClone.ObjNetId);
                            }
                        }
                        #endregion virtual_controls
                    }
                    else
                    {   // Точка подключения без родителя.
                        // A connector target gets the graphics and base point only when it has no
                        // parent. Connectors that belong to a parent are left unchanged.
                        McConnectorObj2 objConnector = listCheckedObjects[iFor] as McConnectorObj2;
                        if (objConnector != null )
                        {   if (objConnector.DbEntity.ParentId.IsNull)
                            {
                                objConnector.TemplateGraphics = listTemplateEnts;
                                objConnector.InsertPoint = inputPoint;
                                objConnector.DbEntity.Update();
                            }
                        }
                    }
                }

                // Занесение клонов вложенных объектов в список для дальнейшего редактирования.
                if (listNewVirtualSubObjects.Count > 0)
                {
                    // The clones join the virtual list, so later edits of sub-objects reach every
                    // copy attached in this run.
                    m_listVirtualSubObjects.AddRange(listNewVirtualSubObjects);
                }

                // Удаление временной вспомогательной графики.
                if (addedEntsId.Count > 0)
                {
                    // Saved params are restored before the helper polylines are removed, so no
                    // connector is left referring to a deleted entity.
                    foreach (KeyValuePair<McConnectorObj2, McGeomParam> saved in listSavedParams)
                    {   // Восстановить исходные параметры выборки точек подключения.
                        saved.Key.Param = saved.Value;
                    }
                    listSavedParams.Clear();
                    foreach (McObjectId entId in addedEntsId)
                    {
                        McObjectManager.RemoveFromContainer(entId);
                    }
                    addedEntsId.Clear();
                }

                ret = true;
            }
            return ret;
        }

        private bool ApplyTemplate(TreeNode Node)
        {
            // Loads the template XML of the node into each checked drawing object, but only in
            // EditObjects mode. In every other mode nothing is loaded and the method still returns
            // true. It returns false for a null node, or in EditObjects mode for a node without a
            // template element.
            if (Node == null)
            {
                return false;
            }
            if (UniversalObjectTemplateForm.TaskModes.CreateTemplate != this.m_TaskMode)
            {
                if (UniversalObjectTemplateForm.TaskModes.EditObjects == this.m_TaskMode)
                {   // Редактирование предварительно выбранных объектов.
                    Element xmlTemplate = m_MgrDbTemplates.GetNodeElement(Node);
                    if (xmlTemplate == null)
                    {
                        return false;
                    }
                    List<McDynPropObject2> listEditObjects = GetCheckedObjects();
                    foreach (McDynPropObject2 objEdit in listEditObjects)
                    {   // Загрузка шаблона в каждый выбранный объект.
                        objEdit.LoadFromXmlTemplate(xmlTemplate);
                    }
                }
            }
            return true;
        }

        #endregion Handlers

        #region    Methods
        private bool InitPainterTemplate()
        {
            // The preview painter draws into the template label with GDI in an exclusive overlay.
            // If Init fails, the painter stays assigned but the method returns false.
            m_painterTemplate = new McPainter();
            if (!m_painterTemplate.Init(labelTemplateGeometry, OverlayTypes.Exclusive, DrawingModes.GDI))
            {
                return false;
            }
            m_painterTemplate.SetBkColor(Color.Silver);
            return true;
        }

        private bool UpdatePainterTemplatePicture(TreeNode Node)
        {
            // Without an initialized painter there is nothing to draw. Otherwise the old preview
            // is cleared, and the node's geometry is added and fitted to the view when the node
            // has any. A node without geometry leaves an empty silver canvas after the Update.
            if (m_painterTemplate == null)
            {
                return false;
            }
            m_painterTemplate.RemoveAll();
            List<EntityGeometry> listGeometry = m_MgrDbTemplates.GetNodeGeometry(Node);
            if (listGeometry != null)
            {
                m_painterTemplate.AddCustom(listGeometry);
                m_painterTemplate.FitAll();
            }
            m_painterTemplate.Update();
            return false;
        }

        private void labelTemplateGeometry_Resize(object sender, EventArgs e)
        {
            if (m_painterTemplate != null)
            {
                // Keeps the painter's drawing area aligned with the label after a resize. Before
                // initialization there is no painter, so nothing is moved.
                m_painterTemplate.SyncPositionBy(labelTemplateGeometry.Handle);
            }
        }

        private void tabControlObjects_Selected(object sender, TabControlEventArgs e)
        {
            // The lock flag lets code switch tabs without activating an object set or rebuilding
            // its grid.
            if (m_bLockTabPageAfterSelectHandler)
            {   // Не обрабатывать события выбора вкладки при блокировке обработчика.
                return;
            }
            if (e.Action == TabControlAction.Selected)
            {
                foreach (McNetObjectsSet objSetTmp in m_listObjSet)
                {
                    // Tag is compared with == on object, which is reference equality, so a page
                    // must carry the same Tag instance as its object set. When no set matches,
                    // m_ObjSetActive keeps its previous value.
                    if (objSetTmp.m_page.Tag == e.TabPage.Tag)
                    {
                        m_ObjSetActive = objSetTmp;
                        break;
                    }
                }
                // The property grid is built lazily, only when the active set is flagged for a
                // rebuild. The page is made visible first, and the flag is cleared before the grid
                // is initialized and filled.
                if (m_ObjSetActive != null && m_ObjSetActive.m_bNeedRebuildPage)
                {
                    if (!m_ObjSetActive.m_page.Visible)
                    {   // Только после отображения вкладки, ее собственные свойства должны стать доступны.
                        m_ObjSetActive.m_page.Visible = true;
                    }
                    m_ObjSetActive.m_bNeedRebuildPage = false;
                    m_ObjSetActive.InitObjectPropGrid();
                    m_ObjSetActive.UpdateObjectPropGrid();
                }
            }
        }

        private bool InitPainterLabel()
        {
            // Set up like the template preview, but for the marker label. The same failure rule
            // applies.
            m_painterMarker = new McPainter();
            if (!m_painterMarker.Init(labelMarkerGeometry, OverlayTypes.Exclusive, DrawingModes.GDI))
            {
                return false;
            }
            m_painterMarker.SetBkColor(Color.Silver);
            return true;
        }

        private bool UpdatePainterMarkerPicture(TreeNode Node)
        {
            if (m_painterMarker == null)
            {
                return false;
            }
            // The marker preview is cleared and refilled from the marker manager's geometry for
            // the node. The view is fitted only when there is geometry.
            m_painterMarker.RemoveAll();
            List<EntityGeometry> geomSS = m_MgrDbMarkers.GetNodeGeometry(Node);
            if (geomSS != null)
            {
                m_painterMarker.AddCustom(geomSS);
                m_painterMarker.FitAll();
            }
            m_painterMarker.Update();
            return false;
        }

        private void labelMarkerGeometry_Resize(object sender, EventArgs e)
        {
            if (m_painterMarker != null)
            {
                // The painter follows the marker label's window handle after each resize.
                m_painterMarker.SyncPositionBy(labelMarkerGeometry.Handle);
            }
        }

        /// <summary>
        /// Инициализировать дерево выбора маркерных узлов.
        /// </summary>
        protected void InitDbMarkerTree()
        {
            // Nothing is loaded when the task is not valid. Otherwise the marker tree is filtered
            // by the union of template types and sub-types, so markers for both appear. A type in
            // both sets counts once.
            if (!IsValidTask())
            {
                return;
            }

            HashSet<int> types = new HashSet<int>();
            foreach (int iter in m_hsetDbTemplateTypes)
            {   // Типы объектов.
                types.Add(iter);
            }
            foreach (int iter in m_hsetDbTemplateSubTypes)
            {   // Подтипы объектов.
                types.Add(iter);
            }

            m_MgrDbMarkers.Init(this.treeViewMarker, types);
            m_MgrDbMarkers.LoadFromDatabase();
            treeViewMarker.Sort();
            treeViewMarker.ExpandAll();
        }

        private void treeViewMarker_AfterCheck(object sender, TreeViewEventArgs e)
        {
            // While locked, checks set by code change neither the tracked set nor the objects'
            // markers.
            if (m_bLockMarkerAfterCheckHandler)
            {   // Не обрабатывать события при обновлении состояний узлов на основе вложенных объектов.
                return;
            }
            // m_hsetCheckedMarkerNodes mirrors the tree's checked nodes. UpdateMarkerTreeView and
            // the select handler use it to uncheck nodes without walking the whole tree.
            if (e.Node.Checked)
            {   
                m_hsetCheckedMarkerNodes.Add(e.Node);
            }
            else
            {   
                m_hsetCheckedMarkerNodes.Remove(e.Node);
            }

            // Only object nodes carry a marker id. Other nodes update the checked set but not the
            // objects. The Tag of an object node must be a boxed long, or the cast throws.
            if (e.Node.Name.StartsWith(m_MgrDbMarkers.ObjectNodeSymbol))
            {   // Работа с объектом в чертеже.
                List<McDynPropObject2> objsSet = null;
                if (UniversalObjectTemplateForm.TaskModes.EditObjects == m_TaskMode)
                {   // В этом случае выбираются объекты, выделенные в дереве контрола форм.
                    objsSet = GetCheckedObjects();
                }
                else
                {   // В этом случае выбираются шаблоны, выделенные в дереве контрола форм.
                    objsSet = GetCheckedTemplates();
                }

                if (objsSet != null)
                {
                    long markerId = (long)e.Node.Tag;
                    foreach (McDynPropObject2 objEdit in objsSet)
                    {   // Связанные маркеры.
                        if (e.Node.Checked)
                        {
                            // A checked marker is linked to each target with a null object id.
                            // Unchecking removes the marker from each target.
                            objEdit.AddMarker(markerId, McObjectId.Null);
                        }
                        else
                        {
                            objEdit.RemoveMarker(markerId);
                        }
                    }
                }
            }
        }

        private void treeViewMarker_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // The handler also runs when a node is deselected, and that event is ignored.
            if (!e.Node.IsSelected)
            {
                return;
            }

            // Hit testing uses the current mouse position. A selection made from the keyboard,
            // with the mouse away from a label or image, therefore does not simulate a check.
            Point pt = treeViewMarker.PointToClient(Control.MousePosition);
            TreeViewHitTestInfo info = treeViewMarker.HitTest(pt);

            if (m_bEnableSimulateCheckAfterSelect)
            {   // Имитация отметки узла при его выборе мышью.
                if (info != null && info.Node != null)
                {
                    if (info.Location == TreeViewHitTestLocations.Label || info.Location == TreeViewHitTestLocations.Image)
                    {
                        if (UniversalObjectTemplateForm.TaskModes.EditObjects == m_TaskMode)
                        {   // В этом случае выбираются объекты, выделенные в дереве контрола форм.
                            GetCheckedObjects();
                        }
                        else
                        {   // В этом случае выбираются шаблоны, выделенные в дереве контрола форм.
                            GetCheckedTemplates();
                        }

                        // Скопируем предыдущий список отмеченных узлов в резервное хранилище.
                        HashSet<TreeNode> memcheckedMarkerNodes = new HashSet<TreeNode>();
                        // The previous checked set is copied and cleared. When the node under the
                        // mouse changes to checked, AfterCheck runs unless it is locked, adding
                        // the node back and linking its marker to the targets.
                        foreach (TreeNode nodeTmp in m_hsetCheckedMarkerNodes)
                        {
                            memcheckedMarkerNodes.Add(nodeTmp);
                        }
                        m_hsetCheckedMarkerNodes.Clear();

                        // Установим под мышью.
                        info.Node.Checked = true;

                        // Зарегистрируем все отмеченные узлы под узлом под мышью.
                        RecursiveCheckNodes(info.Node, m_hsetCheckedMarkerNodes, info.Node.Checked);

                        // Снимем отметку со всех узлов, не отмеченных заново.
                        foreach (TreeNode nodeTmp in memcheckedMarkerNodes)
                        {
                            // Nodes that were checked before but not registered again are
                            // unchecked, and AfterCheck then removes their markers from the
                            // targets. Only the clicked node and the nodes RecursiveCheckNodes
                            // adds to the set stay checked.
                            if (!m_hsetCheckedMarkerNodes.Contains(nodeTmp))
                            {
                                nodeTmp.Checked = false;
                            }
                        }
                    }
                }
            }

            // The marker preview is updated for the selected node whether or not a check was
            // simulated.
            UpdatePainterMarkerPicture(e.Node);
        }

        /// <summary>
        /// Обновление состояний отметки маркеров в дереве по маркерам выбранных объектов.
        /// </summary>
        /// <returns>Количество отмеченных узлов маркеров.</returns>
        public int UpdateMarkerTreeView()
        {
            // Rebuilds the marker tree's checks from the union of marker ids on the current
            // targets. For example, targets with markers {5, 7} and {7} give {5, 7}. If both ids
            // have tree nodes, two nodes are checked and 2 is returned; ids without a node are
            // skipped.
            List<McDynPropObject2> objsSet = null;  // Коллекция выбранных объектов.
            if (UniversalObjectTemplateForm.TaskModes.EditObjects == m_TaskMode)
            {   // В этом случае выбираются объекты, выделенные в дереве контрола форм.
                objsSet = GetCheckedObjects();
            }
            else
            {   // В этом случае выбираются шаблоны, выделенные в дереве контрола форм.
                objsSet = GetCheckedTemplates();
            }

            HashSet<long>   hsetMarkerIds = new HashSet<long>();    // Коллекция идентификаторов маркерных узлов.
            if (objsSet != null)
            {
                foreach (McDynPropObject2 objEdit in objsSet)
                {   // Связанные маркеры.
                    Dictionary<long, McObjectId>.KeyCollection keyColl = objEdit.Markers.Keys;
                    foreach (long keyTmp in keyColl)
                    {   // Уникальные идентификаторы.
                        hsetMarkerIds.Add(keyTmp);
                    }
                }
            }

            if (hsetMarkerIds.Count == 0 && m_hsetCheckedMarkerNodes.Count == 0)
            {   // Если и в дереве, и в наборе маркеров нет ничего, пропустить обновление и вернуть ноль.
                // With no markers and no checked nodes there is nothing to uncheck or check, so
                // the tree is left untouched.
                return 0;
            }

            // The AfterCheck handler is locked while checks are set in code. Without the lock,
            // unchecking would remove markers from the objects and checking would add them again.
            m_bLockMarkerAfterCheckHandler = true;

            // Обновление состояний узлов.
            foreach (TreeNode treeNode in m_hsetCheckedMarkerNodes)
            {   // Предварительно сняв все отмеченные в дереве состояния.
                treeNode.Checked = false;
            }
            m_hsetCheckedMarkerNodes.Clear();
            foreach (long markerId in hsetMarkerIds)
            {   // Отметка маркеров объектов.
                TreeNode treeNode = m_MgrDbMarkers.GetTemplateNode(markerId);
                if (treeNode != null)
                {   // Выбор соответствующих узлов дерева для объекта.
                    treeNode.Checked = true;
                    m_hsetCheckedMarkerNodes.Add(treeNode);
                }
            }

            m_bLockMarkerAfterCheckHandler = false;

            return m_hsetCheckedMarkerNodes.Count;
        }
        #endregion Methods

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Main gets each key first. Only keys it does not consume reach the default form
            // handling.
            if (Main.ProcessCmdKey(msg, this))
            {
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        private void treeViewTemplate_BeforeLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            // Label editing is allowed only in EditTemplates mode and never on category nodes.
            if (m_TaskMode != TaskModes.EditTemplates || e.Node.Name.StartsWith(m_MgrDbTemplates.CategoryNodeSymbol))
            {   // Только объекты в режиме редактора.
                e.CancelEdit = true;
            }
        }

        private void treeViewTemplate_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            // LabelEdit is switched off at once, so another edit can only start through F2 in the
            // KeyDown handler.
            treeViewTemplate.LabelEdit = false;

            // Проверки установки метки.
            if (m_TaskMode != TaskModes.EditTemplates || !e.Node.Name.StartsWith(m_MgrDbTemplates.ObjectNodeSymbol) || 
                !(e.Node.Tag is long))
            {   // Команда редактирования, объект, идентификатор объекта.
                e.CancelEdit = true;
                return;
            }

            // A null Label means the edit ended without new text. Unchanged text needs no update
            // either. Neither case cancels the edit.
            if (e.Label == null || e.Label == e.Node.Text)  // Label может быть не задан (null).
            {
                return;
            }

            long tag = (long)e.Node.Tag;
            // Both the drawing object and the template element must exist for the tag. The new
            // name is written only to the drawing object's TemplateName.
            McDynPropObject2 dwgObj = m_MgrDbTemplates.GetTemplateObject(tag) as McDynPropObject2;
            Element xmlObj = m_MgrDbTemplates.GetTemplateElement(tag);
            if (dwgObj == null || xmlObj == null)
            {   // Объект или элемент шаблона не найден.
                e.CancelEdit = true;
                return;
            }

            dwgObj.TemplateName = e.Label;
        }

        private void treeViewTemplate_KeyDown(object sender, KeyEventArgs e)
        {
            // F2 turns on label editing and starts editing the selected node. This happens only
            // for object nodes in EditTemplates mode.
            if (Keys.F2 == e.KeyCode && treeViewTemplate.SelectedNode != null && 
                m_TaskMode == TaskModes.EditTemplates && 
                treeViewTemplate.SelectedNode.Name.StartsWith(m_MgrDbTemplates.ObjectNodeSymbol))
            {   // F2: переименование узла шаблона.
                treeViewTemplate.LabelEdit = true;
                treeViewTemplate.SelectedNode.BeginEdit();
            }
        }

        /// <summary>
        /// Сохранить состояние дерева в реестр.
        /// </summary>
        /// <returns>Истина в случае успешного сохранения.</returns>
        private bool TreeViewTemplate_SaveState()
        {
            // Saves only in EditTemplates mode. Returns false in other modes, or when deleting the
            // old key throws; the exception is written to debug output.
            if (m_TaskMode != TaskModes.EditTemplates)
            {
                return false;
            }

            string caption = McParamManager.GetStringParam(9);
            // Backslashes are replaced with colons because a backslash separates registry subkeys,
            // so the caption would otherwise create nested keys. The key name is the tree-name
            // prefix, a colon, and that caption.
            caption = caption.Replace('\\', ':');

            string keyName = sRegistryKeyTemplateTreeName + ":" + caption;

            // Удалить ключ (может быть его некорректное состояние) и его дерево подключей, а затем сохранить текущее состояние.
            RegistryKey rootKey = Main.RegGetModuleKey(true);
            if (rootKey != null)
            {
                try
                {
                    // The old subtree is deleted first, and a missing key is not an error. Nodes
                    // that no longer exist therefore leave no old entries behind.
                    rootKey.DeleteSubKeyTree(keyName, false);
                }
                catch (Exception exceptionItem)
                {
                    McContext.DebugOutputMessage(exceptionItem);
                    return false;
                }
            }

            RegistryKey keyStateTemplates = Main.RegGetSubKey(rootKey, keyName, true);

            // Each top-level node gets a subkey named after its Tag string. Its default value has
            // the form "c1;e0" for a checked, collapsed node. SaveTreeState is then called with
            // that key and node, and the key is closed.
            foreach (TreeNode nodeTmp in this.treeViewTemplate.Nodes)
            {   // Сохранение состояний отметки и раскрытия узлов.
                string nodeTag = Pelvira.Util.ObjectToString(nodeTmp.Tag);
                string strText = string.Format(McContext.GetCulture(), "c{0};e{1}", nodeTmp.Checked ? 1 : 0, nodeTmp.IsExpanded ? 1 : 0);

                RegistryKey keyState = Main.RegGetSubKey(keyStateTemplates, nodeTag, true);
                Main.RegPutKeyValue(keyState, "", strText);
                SaveTreeState(keyState, nodeTmp);
                Main.RegCloseKey(keyState);
            }

            Main.RegCloseKey(keyStateTemplates);
            Main.RegCloseKey(rootKey);

            return true;
        }
    }
}
