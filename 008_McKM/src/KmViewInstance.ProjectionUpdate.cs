/*
 * Keeps a projection view's 2D clones in step with the 3D objects inside its view cube, and builds
 * the exact-projection drawing and its label. m_idObjInViewCubeForCloneObj maps each original 3D
 * object id to its clone id, and m_idExlcludedObjsForProj lists originals kept out of the view.
 * UpdateObjForProjView first recomputes the cube transform and shifts the view by the in-plane
 * part of the cube's movement. It then removes clones whose originals left the cube, adds clones
 * for new ones and calls CreateClonedObj. It copies mark-note settings from each clone recorded
 * before that call to the clone recorded afterwards under the same key, then erases the earlier
 * ones. SetZOrderOfClonedObjects turns distances from the cube's front plane into a dense depth
 * ranking. In exact-projection mode a DrawingView is built from the originals that survive the
 * bolted-connection and visibility filters.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Pelvira;
using Pelvira.Constants;
using Pelvira.Geometry;
using Pelvira.DatabaseServices;
using Pelvira.CustomObjectBase;
using Pelvira.Mc3D;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.DataServices;
using System.Linq;
using McKM.Tests;

namespace McKM
{
    /// <summary>
    /// Объект представляет вид, в котором отображаются 3d-объекты
    /// </summary>
    public partial class KmViewInstance : McOverlappedBase, IMcDynamicProperties, IMcStreamSerializable, IAreaObject
    {

        #region Работа со свойствами 2d-объектов, входящих в вид

        #region Порядок объектов по z

        /// <summary>
        /// Установить порядок "глубины" для клонированных объектов.
        /// </summary>
        /// <param name="viewCubeDir">Направление проекции куба вида</param>
        /// <param name="viewCubeTfm">Матрица трансформации куба вида</param>
		public void SetZOrderOfClonedObjects(Vector3d viewCubeDir, Matrix3d viewCubeTfm)
		{
            // Without a view cube or a clone map there is nothing to measure, so the method
            // returns and changes no order.
            var viewCube = ViewCube;
            if (viewCube == null)
            {
                return;
            }

            if (m_idObjInViewCubeForCloneObj == null)
            {
                return;
            }

            // weldToUpdate collects cloned weld instances so their entity ZOrder can be derived
            // from their individual welds at the end. objIdSortByDist holds a (provisional z,
            // target) pair for every clone or single weld that got a value.
            var weldToUpdate = new List<KmWeldInst>();
            var objIdSortByDist = new List<Tuple35<double, object>>();

            foreach (var it in m_idObjInViewCubeForCloneObj)
            {
                // Provisional z is 100000 minus the distance to the cube's front plane, so nearer
                // objects get larger values; for example, distances 250 and 400 give 99750 and
                // 99600.
                var maxZOrderVal = 100000.0;
                
                // Weld instances are ranked weld by weld. Each weld of the original is measured by
                // its own geometry, and the value is written into the clone's weld with the same
                // key. Original welds whose key is absent in the clone are skipped.
                if (it.Key.IdentifiesObjectOfType<KmWeldInst>())
                {
                    var origIdObj = it.Key.GetObjectOfType<KmWeldInst>();
                    if (origIdObj == null)
                    {
                        continue;
                    }
                    var cloneIdObj = (KmWeldInst)it.Value.GetObjectOfType<McEntity>();
                    if (cloneIdObj == null)
                    {
                        continue;
                    }

                    foreach (var wData in origIdObj.WeldData.mWelds)
                    {
                        var dist = viewCube.GetDistToBeginningViewCubePlane(wData.Value.WeldGeom,
                            viewCubeDir, viewCubeTfm);

                        Weld cW;
                        if (cloneIdObj.WeldData.mWelds.TryGetValue(wData.Key, out cW))
                        {
                            cW.ZOrder2D = maxZOrderVal - dist;
                            objIdSortByDist.Add(new Tuple35<double, object>(cW.ZOrder2D, cW));
                        }
                    }

                    weldToUpdate.Add(cloneIdObj);
                }
                else
                {
                    // Any other original must implement IKmGenericObjInst; it is measured as a
                    // whole and the value goes to the clone's ZOrder.
                    var origIdObj = it.Key.GetObjectOfType<McEntity>() as IKmGenericObjInst;
                    if (origIdObj == null)
                    {
                        continue;
                    }
                    var cloneIdObj = (McOverlappedBase)it.Value.GetObjectOfType<McEntity>();
                    if (cloneIdObj == null)
                    {
                        continue;
                    }

                    var dist = viewCube.GetDistToBeginningViewCubePlane(origIdObj, viewCubeDir, viewCubeTfm);
                    cloneIdObj.ZOrder = maxZOrderVal - dist;
                    objIdSortByDist.Add(new Tuple35<double, object>(cloneIdObj.ZOrder, cloneIdObj));
                }
            }

            // Descending order puts the nearest object first, so it receives the highest final
            // rank.
            objIdSortByDist = objIdSortByDist.OrderByDescending(o => o.First).ToList();

            // This pass replaces provisional values with a dense rank counting down from 7100.
            // Equal neighbours (by KmUtil.Equ) share a rank, and each change lowers it by one; for
            // example, 99750, 99750, 99600 become 7100, 7100, 7099. The value -1 marks that no
            // previous entry exists yet, and welds and whole clones share one sequence.
            var prevDist = -1.0;
            var cutOffDist = 7100;
            foreach (var o in objIdSortByDist)
            {
                if (o.Second is McOverlappedBase)
                {
                    var clonedObj = o.Second as McOverlappedBase;
                    if (clonedObj == null)
                    {
                        continue;
                    }

                    var dist = clonedObj.ZOrder;
                    if (prevDist < 0)
                    {
                        prevDist = clonedObj.ZOrder;
                    }
                    else if (!KmUtil.Equ(prevDist, dist))
                    {
                        --cutOffDist;
                    }
                    // The clone is opened for modification before its ZOrder is overwritten, and
                    // Update pushes the new value to its database entity.
                    clonedObj.TryModify();
                    clonedObj.ZOrder = cutOffDist;
                    clonedObj.DbEntity.Update();
                    
                    prevDist = dist;
                }
                else if (o.Second is Weld)
                {
                    var weld = o.Second as Weld;
                    if (weld == null)
                    {
                        continue;
                    }

                    var dist = weld.ZOrder2D;
                    if (prevDist < 0)
                    {
                        prevDist = weld.ZOrder2D;
                    }
                    else if (!KmUtil.Equ(prevDist, dist))
                    {
                        --cutOffDist;
                    }
                    // Single welds only get the value stored; the entity that owns them is handled
                    // by the loop below.
                    weld.ZOrder2D = cutOffDist;
                    
                    prevDist = dist;
                }
            }

            // Each cloned weld instance takes the largest rank among its welds, starting from 0.
            // For example, welds ranked 7098 and 7100 give ZOrder 7100, and an instance without
            // welds gets 0.
            foreach (var clonedWeld in weldToUpdate)
            {
                var maxZOrder = 0.0;
                foreach (var it in clonedWeld.WeldData.mWelds)
                {
                    var z = it.Value.ZOrder2D;
                    if (Util.FGT(z, maxZOrder))
                    {
                        maxZOrder = z;
                    }
                }
                clonedWeld.ZOrder = maxZOrder;
            }
        }

        #endregion


        #region Обновление объектов проекционного вида


        /// <summary>
        /// Обновить объекты проекционного вида при изменении видимости 3d-объектов
        /// </summary>
        public void UpdateObjForProjView()
        {
            // Clones are synchronised first so that the redraw shows the new set.
            UpdateClonedObjForProjView();
            Redraw();
        }

        /// <summary>
        /// Обновить набор клонированных объектов в проекционном виде
        /// </summary>
        private void UpdateClonedObjForProjView()
        {
            // Without a view cube the method leaves the clones and m_viewCubeTfm untouched.
            if (ViewCube == null)
            {
                return;
            }

            //получение новой матрицы куба проекции
            Vector3d dir;
            Matrix3d newViewCubeTfm;
            // Only the new transform is used below; the direction output is ignored.
            Get3dViewCubeDir4SimpleProj(out dir, out newViewCubeTfm, m_viewDir);

            //перемещение объекта проекционного вида вдоль этого направления
            Point3d oldBasePnt = Point3d.Origin.TransformBy(m_viewCubeTfm);
            // The displacement is the difference between the cube origin under the stored
            // transform m_viewCubeTfm and under the new one.
            Vector3d departureDir = Point3d.Origin.TransformBy(newViewCubeTfm) - oldBasePnt;
            if (!departureDir.IsZeroLength(KmUtil.Tol))
            {
                // учитываем возможный поворот объекта проекционного вида 
                Matrix3d ecs;
                // The displacement is re-expressed through the matrix from the old cube transform
                // to the view's ECS, and its Z is dropped, so the view moves only within its own
                // plane. A movement purely along the view normal therefore shifts nothing.
                // Pre-multiplying applies the translation after the existing m_Tfm.
                GetECS(out ecs);
                Matrix3d normTfmFromNewToPrev = KmUtil.GetMatrixFromTo(m_viewCubeTfm, ecs);
                var projViewDir = departureDir.TransformBy(normTfmFromNewToPrev);
                projViewDir.Z = 0;
                if (!projViewDir.IsZeroLength(KmUtil.Tol))
                {
                    var translationMatr = Matrix3d.Displacement(projViewDir);
                    TryModify();
                    m_Tfm = m_Tfm.PreMultiplyBy(translationMatr);
                }
            }

            //удаление или сокрытие скопированных объектов
            var oldObjects = new HashSet<McObjectId>(m_idObjInViewCubeForCloneObj.Keys);

            // The current cube contents minus excluded ids are compared with the mapped originals.
            // insToAdd holds ids in the cube without a mapping; toRemove holds mapped ids no
            // longer in the cube.
            var inters = ViewCube.GetObjectsInViewCube();
            foreach (var o in m_idExlcludedObjsForProj)
            {
                if(inters.Contains(o))
                {
                    inters.Remove(o);
                }
            }
            var insToAdd = new HashSet<McObjectId>(inters);
            insToAdd.ExceptWith(oldObjects);

            var toRemove = new HashSet<McObjectId>(oldObjects);
            toRemove.ExceptWith(inters);

            if (toRemove.Count > 0)
            {
                RemoveClonedObj(toRemove);
            }


            //добавление скопированных объектов
            if (insToAdd.Count > 0)
            {
                AddNewClonedObj(insToAdd);
            }

            // The snapshot is taken after removals and additions but before CreateClonedObj.
            // Clones existing at this moment can then be matched by original id with the ones
            // mapped after the call.
            var objectsToEvenSame = new Dictionary<McObjectId, McObjectId>(m_idObjInViewCubeForCloneObj);

            CreateClonedObj();

            foreach (var o in objectsToEvenSame)
            {
                var clonedObjId = o.Value;
                // For weld clones, settings are carried over only if the earlier clone had a mark
                // note, or failing that a mark text. The clone now mapped under the same key then
                // gets its note shown, receives the note type and rebuilds the note.
                if (clonedObjId.IdentifiesObjectOfType<KmWeldInst>())
                {
                    clonedObjId = o.Value;
                    var weldInstClon = clonedObjId.GetObjectOfType<KmWeldInst>();
                    clonedObjId = weldInstClon.MarkNoteID;
                    if (clonedObjId.IsNull)
                    {
                        clonedObjId = weldInstClon.MarkTextID;
                        if (clonedObjId.IsNull)
                        {
                            continue;
                        }
                    }

                    McObjectId previousObjectId;
                    if (m_idObjInViewCubeForCloneObj.TryGetValue(o.Key, out previousObjectId))
                    {
                        clonedObjId = previousObjectId;
                        var weldInst = clonedObjId.GetObjectOfType<KmWeldInst>();
                        if (weldInst != null)
                        {
                            weldInst.ShowWeldNote = true;
                            weldInst.WeldNoteType = weldInstClon.WeldNoteType;
                            weldInst.RebuildNote(false);
                        }
                    }
                }
                else
                {
                    // For other clones the earlier clone must implement IKmGenericObjInst and have
                    // a mark note. Settings are copied only when both clones are the same kind:
                    // object instance, plate or bolted connection. For the first two, the note
                    // type is set before rebuilding from the earlier clone and the content type
                    // after it. Mixed kinds copy nothing.
                    clonedObjId = o.Value;
                    var objInst = clonedObjId.GetObjectOfType<McEntity>() as IKmGenericObjInst;
                    if (objInst == null)
                    {
                        continue;
                    }
                    clonedObjId = objInst.MarkNoteID;
                    if (clonedObjId.IsNull)
                    {
                        continue;
                    }

                    McObjectId previousObjectId;
                    if (m_idObjInViewCubeForCloneObj.TryGetValue(o.Key, out previousObjectId))
                    {
                        var previousObj = previousObjectId.GetObjectOfType<McEntity>() as IKmGenericObjInst;
                        var generalInst1 = previousObj as KmObjectInstance;
                        var generalInst2 = objInst as KmObjectInstance;
                        if(generalInst1 != null && generalInst2 != null)
                        {
                            generalInst1.MarkNoteType = generalInst2.MarkNoteType;
                            generalInst1.RebuildMarkNote(generalInst2, -1);
                            generalInst1.MarkContentType = generalInst2.MarkContentType;
                        }
                        else
						{
                            var plateInst1 = previousObj as KmPlateInstance;
                            var plateInst2 = objInst as KmPlateInstance;
                            if (plateInst1 != null && plateInst2 != null)
                            {
                                plateInst1.MarkNoteType = plateInst2.MarkNoteType;
                                plateInst1.RebuildMarkNote(plateInst2);
                                plateInst1.MarkContentType = plateInst2.MarkContentType;
                            }
                            else
							{
                                var boltConn1 = previousObj as KmBoltedConnectionInstance;
                                var boltConn2 = objInst as KmBoltedConnectionInstance;
                                if (boltConn1 != null && boltConn2 != null)
                                {
                                    boltConn1.CopyMarkNotes(boltConn2);
                                }
                            }
						}
                    }
                }
            }

            // Clearing the exclusion list means earlier exclusions no longer filter the cube
            // contents on the next update. Every clone in the snapshot is then erased.
            m_idExlcludedObjsForProj.Clear();
            foreach (var id in objectsToEvenSame.Values)
            {
                var ent = id.GetObjectOfType<McDbEntity>();
                if (ent != null)
                {
                    ent.Erase();
                }
            }

            // The new transform is stored last, so the next call measures displacement from it.
            m_viewCubeTfm = newViewCubeTfm;
        }

        /// <summary>
        /// Удалить клонированные объекты
        /// </summary>
        /// <param name="removeOriginIDs">Идентификаторы 
        /// оригинальных объектов, клоны которых нужно удалить</param>
        private void RemoveClonedObj(HashSet<McObjectId> removeOriginIDs, bool bMustBeDeleted = true)
        {
            // If more ids are passed than the map holds, the call removes nothing at all, even ids
            // that are mapped. For example, 3 ids against a 2-entry map changes nothing.
            if (m_idObjInViewCubeForCloneObj.Count < removeOriginIDs.Count)
            {
                return;
            }

            // The loop reads the live map and edits a copy. An entry is erased and dropped only
            // when its clone resolves to IKmGenericObjInst and bMustBeDeleted is true. With false,
            // the mapping and the clone both stay.
            var objCopy = new Dictionary<McObjectId, McObjectId>(m_idObjInViewCubeForCloneObj);
            foreach (var it in removeOriginIDs)
            {
                if (m_idObjInViewCubeForCloneObj.ContainsKey(it))
                {
                    var cloneObjID = m_idObjInViewCubeForCloneObj[it];
                    
                    var iObjIns = cloneObjID.GetObjectOfType<McEntity>() as IKmGenericObjInst;
                    
                    if (iObjIns != null)
                    {
                        if (bMustBeDeleted)
                        {
                            iObjIns.GetDbEntity().Erase();
                            objCopy.Remove(it);
                        }
                    }
                }
                
            }

            // The map is replaced with a new dictionary built from the edited copy after the
            // object is opened for modification.
            TryModify();

            m_idObjInViewCubeForCloneObj = new Dictionary<McObjectId, McObjectId>(objCopy);
        }

        /// <summary>
        /// Добавить клонированные объекты в проекционный вид 
        /// </summary>
        /// <param name="newOriginIDs">Идентификаторы оригинальных объектов, клоны которых нужно добавить</param>
        private void AddNewClonedObj(HashSet<McObjectId> newOriginIDs)
        {
            var viewCube = ViewCube;
            if (viewCube == null || newOriginIDs == null)
            {
                return;
            }

            foreach (var idObj in newOriginIDs)
            {
                McObjectId clonedObjID;
                if (m_idObjInViewCubeForCloneObj.TryGetValue(idObj, out clonedObjID) &&
                    clonedObjID.GetObjectOfType<McEntity>() as IKmGenericObjInst != null)
                {
                    // вид уже показывает клон
                    continue;
                }

                // Any existing entry blocks cloning, even one whose clone id no longer resolves to
                // an object.
                if (m_idObjInViewCubeForCloneObj.ContainsKey(idObj))
                    continue;

                if (m_idExlcludedObjsForProj.Contains(idObj))
                    continue;

                var iObjIns = idObj.GetObjectOfType<McEntity>() as IKmGenericObjInst;
                if (iObjIns == null)
                {
                    continue;
                }

                // Originals that are not IKmGenericObjInst, or for which Get2DClone returns null,
                // are skipped without a mapping. The clone is made along the cube's projection
                // direction, with this view passed in.
                var clonedObj = KmGenericObjects.Get2DClone(iObjIns, viewCube.GetDirProj(), this);
                if (clonedObj == null)
                {
                    continue;
                }
                // Measure scale and profile cutting are applied to the clone before it is
                // registered and updated.
                SetMeasureScaleOfObject(clonedObj as McEntity);
                UpdateCuttingOfProfile(clonedObj as KmObjectInstance);

                TryModify();
                m_idObjInViewCubeForCloneObj.Add(idObj, clonedObj.GetDbEntity().ID);

                clonedObj.GetDbEntity().Update();

                // Depth is recomputed over all clones after each added one, so adding n ids runs n
                // full ranking passes.
                Vector3d dirProj;
                Matrix3d viewCubeTfm;
                Get3dViewCubeDir4SimpleProj(out dirProj, out viewCubeTfm, m_viewDir);

                SetZOrderOfClonedObjects(dirProj, viewCubeTfm);
            }
        }

        /// <summary>
        /// Исключить объект из проекционного вида. Если объекта не показывали, ничего не делать
        /// </summary>
        /// <param name="origObjID">Идентификатор объекта, который нужно исключить из проекционного вида</param>
        /// <param name="bMustBeDeleted">true - если объект должен быть удален, false - если объект должен только перестать показываться в виде</param>
        public bool ExcludeObjForProjView(McObjectId origObjID, bool bMustBeDeleted = false)
        {
            // Null or already excluded ids return false. Otherwise the id is recorded as excluded
            // and passed to RemoveClonedObj. With the default false the clone is neither erased
            // nor unmapped, yet true is returned.
            if (origObjID.IsNull || m_idExlcludedObjsForProj.Contains(origObjID))
            {
                return false;
            }

            TryModify();

            m_idExlcludedObjsForProj.Add(origObjID);

            RemoveClonedObj(new HashSet<McObjectId>() { origObjID }, bMustBeDeleted);
            return true;
        }
        
        /// <summary>
        /// Включить объект в проекционный вид. Если объект не исключали ничего не делать
        /// </summary>
        /// <param name="incID">Идентификатор объекта, его нужно включить в проекционный вид</param>
        public bool IncludeObjForProjView(McObjectId incID)
        {
            // A null id returns false. An id that was never excluded returns true with no change.
            if (incID.IsNull)
            {
                return false;
            }

            if (!m_idExlcludedObjsForProj.Contains(incID))
            {
                return true;
            }

            TryModify();

            m_idExlcludedObjsForProj.Remove(incID);
            // AddNewClonedObj skips ids still present in the map, so a clone kept by a
            // non-deleting exclusion is not duplicated.
            AddNewClonedObj(new HashSet<McObjectId>() { incID });
            return true;
        }


        #endregion

        #region Доступ к клонированным объектам

        /// <summary>
        /// Получить все связанные с видом объекты.
        /// </summary>
        public HashSet<McObjectId> GetAllObjsInProjView()
		{
            // Returns a new set of the original ids, so callers can change it without touching the
            // map.
            return new HashSet<McObjectId>(m_idObjInViewCubeForCloneObj.Keys);
        }

        /// <summary>
        /// Получить идентификатор клонированного объекта, видимого в виде, по идентификатору 
        /// оригинального 3d-объекта. Если объекта нет в виде, вернется McObjectId.Null.
        /// Для проекционного вида.
        /// </summary>
        /// <param name="srcObjID">Идентификатор показываемого в виде 3d-объекта</param>
        /// <returns>Идентификатор объекта из проекционного вида</returns>
        public McObjectId GetCloneObjIDBySrcObj(McObjectId srcObjID)
        {
            // Both a null id and a missing map yield McObjectId.Null, the same as an unknown id.
            if (srcObjID.IsNull || m_idObjInViewCubeForCloneObj == null)
            {
                return McObjectId.Null;
            }

            McObjectId cloneId;
            if (m_idObjInViewCubeForCloneObj.TryGetValue(srcObjID, out cloneId))
            {
                return cloneId;
            }
            return McObjectId.Null;
        }

        /// <summary>
        /// Найти в проекционном виде не клонированный объект, а тот, который символизирует проекцию.
        /// Для проекционного вида.
        /// </summary>
        /// <param name="clonedObjID">id клона, показанного в проекционном виде</param>
        /// <returns>Идентификатор исходного объекта</returns>
        public McObjectId GetSrc3dObjIDByClonedObj(McObjectId clonedObjID)
        {
            var origObjId = McObjectId.Null;

            if(clonedObjID.IsNull || m_idObjInViewCubeForCloneObj == null)
            {
                return origObjId;
            }

            // Reverse lookup is a linear scan over the map values; the first matching entry wins,
            // and Null is returned when none matches.
            foreach (var v in m_idObjInViewCubeForCloneObj)
            {
                if (v.Value == clonedObjID)
                {
                    origObjId = v.Key;
                    break;
                }
            }

            return origObjId;
        }

        #endregion

        #endregion


        #region Обработка подписей

        /// <summary>
        /// Sets label defaults: a base text height of 3.5 (multiplied by the current style scale
        /// wherever it is used), scale display on, and the named text style.
        /// </summary>
        private void SetDefParamForTextNote()
        {
            m_sizeText = 3.5;
            m_bShowScale = true;
            m_strTextStyle = "ГОСТ 2.304";
        }

        /// <summary>
        /// Создать текст подписи, который будет выводиться в режиме "масштабированная проекция"
        /// </summary>
        private string GetLabelForExactProjection()
        {
            // The label is the view name, followed by a comma, a space and the scale name from the
            // entity's DScale when m_bShowScale is set.
            var res = new StringBuilder();
            
            var name = "";
            var id = this.ID;
            // An object without an id yet takes its name from the view whose id is parsed from
            // m__strID. If that view cannot be found, the name stays empty.
            if(id.IsNull)
            {
                var objectID = McObjectId.Parse(m__strID);
                var viewDest = objectID.GetObjectOfType<KmViewInstance>();
                if(viewDest != null)
                {
                    name = viewDest.Name;
                }
            }
			else
			{
                name = Name;
			}

            res.Append(name);

            if(m_bShowScale)
            {
                res.Append(", ");
                string scale = McObjectManager.CurrentStyle.MeasureScaleToName(this.DbEntity.DScale);
                res.Append(scale);
            }

            return res.ToString();
        }
        
        /// <summary>
        /// Установить текст подписи вида при проекции масштабированного вида
        /// </summary>
        private void SetTextNoteContent()
        {
            // Only an exact-projection view with an existing note whose DbGeometry holds text is
            // updated; any other case returns without change.
            if(ViewType != KmView.KmViewType.k2dExactProj)
            {
                return;
            }

            if (m_textNoteId.IsNull)
            {
                return;
            }

            var textGeomInst = m_textNoteId.GetObjectOfType<DbGeometry>();
            if (textGeomInst == null || textGeomInst.Geometry == null)
            {
                return;
            }

            var textGeom = textGeomInst.Geometry.Text;
            if (textGeom != null)
            {
                var res = GetLabelForExactProjection();
                textGeom.Text = res;
                // Text height is m_sizeText times the current style scale, matching the height
                // used when the note is created.
                textGeom.Height = m_sizeText * McObjectManager.CurrentStyle.Scale;
                textGeom.TextStyle = m_strTextStyle;

                textGeomInst.Geometry = textGeom;
            }
        }

        /// <summary>
        /// Перестроить подпись к виду
        /// </summary>
        public void RebuildTextNote()
        {
            // Other view types are ignored. A hidden note is erased and its id cleared, and an
            // existing note only has its content refreshed.
            if (ViewType != KmView.KmViewType.k2dExactProj)
            {
                return;
            }
            if (!m_bShowTextNote)
            {
                McObjectManager.Erase(m_textNoteId);
                m_textNoteId = McObjectId.Null;
                return;
            }

            if (!m_textNoteId.IsNull)
            {
                SetTextNoteContent();
                return;
            }

            //создать новый объект
            var cutOffHor = m_sizeText * McObjectManager.CurrentStyle.Scale;
            
            // The new note is placed above the view, at the bounding-box centre raised by half the
            // box height plus one text height, and anchored bottom-centre. For example, a centre
            // at y 100, a height of 40 and a text height of 3.5 give y 123.5.
            var entBoundBlock = this.DbEntity.BoundingBox;

            var textP = entBoundBlock.Center + Vector3d.YAxis * (entBoundBlock.SizeByY / 2 + cutOffHor);

            var res = new DbGeometry();

            var txtGeom = new TextGeom(GetLabelForExactProjection(), textP, Vector3d.XAxis,
            HorizTextAlign.Center, VertTextAlign.Bottom);
            txtGeom.Height = m_sizeText * McObjectManager.CurrentStyle.Scale;
            txtGeom.TextStyle = m_strTextStyle;

            res.Geometry = txtGeom;
            
            res.DbEntity.LineTypeScale = this.DbEntity.LineTypeScale;

            // If the document rejects the object, m_textNoteId stays null, so the next rebuild
            // tries to create the note again.
            if (!this.DbEntity.Document.AddObject(res.DbEntity))
            {
                return;
            }
            // The note gets a reactor for this view's id, and the view is opened for modification
            // before storing the note id.
            res.DbEntity.AddReactor(ID);
            
            TryModify();
            m_textNoteId = res.ID;
        }
        #endregion

        /// <summary>
        /// Получить тип вида чертежа по аналогичному виду строительного объекта 
        /// </summary>
        private DrawingView.ViewDirectionType GetDrawingViewDirByKmViewDir(ViewDirection viewDir)
        {
            // Front and Back map directly; Left and Right, Top and Bottom, and the two top
            // isometrics map to their opposites. Any other value, including Current, gives
            // kViewNone.
            var viewDir2d = DrawingView.ViewDirectionType.kViewNone;
            switch (viewDir)
            {
                case ViewDirection.Front:
                    {
                        viewDir2d = DrawingView.ViewDirectionType.kViewFront;
                        break;
                    }
                case ViewDirection.Back:
                    {
                        viewDir2d = DrawingView.ViewDirectionType.kViewBack;
                        break;
                    }
                case ViewDirection.Left:
                    {
                        viewDir2d = DrawingView.ViewDirectionType.kViewRight;
                        break;
                    }
                case ViewDirection.Right:
                    {
                        viewDir2d = DrawingView.ViewDirectionType.kViewLeft;
                        break;
                    }
                case ViewDirection.IsoTopLeft:
                    {
                        viewDir2d = DrawingView.ViewDirectionType.kViewIsoTopRight;
                        break;
                    }
                case ViewDirection.Top:
                    {
                        viewDir2d = DrawingView.ViewDirectionType.kViewBottom;
                        break;
                    }
                case ViewDirection.Bottom:
                    {
                        viewDir2d = DrawingView.ViewDirectionType.kViewTop;
                        break;
                    }
                case ViewDirection.IsoTopRight:
                    {
                        viewDir2d = DrawingView.ViewDirectionType.kViewIsoTopLeft;
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
            return viewDir2d;
        }
        
        /// <summary>
        /// Show exactly projection
        /// </summary>
		public bool Is2dExactProjection(McObjectId id2dObj)
		{
            // Returns true only in exact-projection mode and only for an id stored as a clone in
            // the map.
            switch (ViewType)
            {
                case KmView.KmViewType.k2dExactProj:
                    {
                        var srcObjID = GetSrc3dObjIDByClonedObj(id2dObj);
                        return !srcObjID.IsNull;
                    }
                default:
                    return false;
            }
        }
        
        /// <summary>
        /// Получить плоскость проекции для заданного вида с понижением размерности 
        /// </summary>
        private Plane3d GetProjPlaneForSpecDirection(ViewDirection viewDir)
        {            
            // Without a drawing view the XY plane is returned. Current returns the drawing view's
            // present projection plane.
            if (m_drawView == null)
            {
                return Plane3d.XYPlane;
            }

            if (viewDir == ViewDirection.Current)
            {
                return m_drawView.ProjPlane;
            }

            Vector3d dirProj;
            Matrix3d viewCubeTfm;
            Get3dViewCubeDir4SimpleProj(out dirProj, out viewCubeTfm, m_viewDir);
            
            // For other directions the drawing view supplies the plane for the mapped direction.
            // Its origin is then moved to the cube origin while its U and V axes are kept.
            var viewDir2d = GetDrawingViewDirByKmViewDir(viewDir);

            var projPlane = m_drawView.GetProjPlaneForSpecDirection(viewDir2d);
            var center = Point3d.Origin.TransformBy(viewCubeTfm);
            projPlane = projPlane.Set(center, projPlane.DirU, projPlane.DirV);

            return projPlane;
        }
        
        /// <summary>
        /// Set projection view to view 
        /// </summary>
        private void UpdateDrawingView(ViewDirection viewDir)
        {
            // The drawing view is created on demand from all mapped originals. If preparation
            // fails, for example in a non-exact view, nothing changes.
            if (m_drawView == null && !PrepareDrawingView(new List<McObjectId>(m_idObjInViewCubeForCloneObj.Keys)))
            {
                return;
            }

            Plane3d projPlane = GetProjPlaneForSpecDirection(viewDir);

            m_drawView.ProjPlane = projPlane;

            // The new plane is flagged as changed and the entity is updated.
            m_drawView.GeomChanged = true;
            m_drawView.DbEntity.Update();
        }

        /// <summary>
        /// Исключить объекты, которые не должны отображаться (по Visibilty)
        /// </summary>
        private List<McObjectId> ExcludeInvisibleObs(List<McObjectId> origin3dObjects)
        {
            // Returns a copy without originals whose clone has Visibility below 1. Originals with
            // no clone are kept.
            var res = new List<McObjectId>(origin3dObjects);

            foreach (var o in origin3dObjects)
            {
                var cloneObjID = GetCloneObjIDBySrcObj(o);
                var cloneObjDb = cloneObjID.GetObjectOfType<McDbEntity>();
                if (cloneObjDb != null && cloneObjDb.Visibility < 1)
                {
                    res.Remove(o);
                }
            }
            return res;
		}

        /// <summary>
        /// Исключить болтовое соединение, если нужно
        /// </summary>
        private List<McObjectId> ExcludeBoltedConnection(List<McObjectId> origin3dObjects)
        {
            // Non-bolted ids are always kept. A bolted connection is dropped when bolted
            // connections are hidden in this view, or its 3D view is Invisible or Holes, or
            // isHidding is true.
            var res = new List<McObjectId>(origin3dObjects);

            if (origin3dObjects == null)
            {
                return res;
            }

            foreach (var o in origin3dObjects)
            {
                var origObjBolt = o.GetObjectOfType<KmBoltedConnectionInstance>();
                if (origObjBolt == null)
                {
                    continue;
                }

                // isHidding starts true, so a bolted connection without a clone is always dropped.
                bool isHidding = true;

                var cloneObjID = GetCloneObjIDBySrcObj(o);
                var cloneObjBolt = cloneObjID.GetObjectOfType<KmBoltedConnectionInstance>();
                if(cloneObjBolt != null)
				{
                    //болтовое скрывается, если у клона включены отверстия и его изображение видимо
                    isHidding = (cloneObjBolt.EnableHoles && cloneObjBolt.View2D != KmBoltedConnectionInstance.ViewType2D.Invisible);
                }

                if ((!m_bShowBoltedConnection || origObjBolt.View3D == KmBoltedConnectionInstance.ViewType3D.Invisible || origObjBolt.View3D == KmBoltedConnectionInstance.ViewType3D.Holes) || isHidding)
                {
                    res.Remove(o);
                }
            }

            return res;
        }

        /// <summary>
        /// Подготовка объекта рисования (DrawingView)
        /// </summary>
        public bool PrepareDrawingView(List<McObjectId> origin3dObjects, List<McObjectId> withoutBolted = null)
        {
            // Only exact-projection views build a drawing view. A caller may pass an already
            // filtered withoutBolted list to skip the bolted-connection filter; the visibility
            // filter always runs.
            if (m__viewType != KmView.KmViewType.k2dExactProj)
            {
                return false;
            }

            if (withoutBolted == null)
            {
                withoutBolted = ExcludeBoltedConnection(origin3dObjects);
            }
            var withouHid = ExcludeInvisibleObs(withoutBolted);

            Vector3d dirProj;
            Matrix3d viewCubeTfm; 
            // The projection plane is spanned by the cube transform's X and Y axes at its origin.
            // The view plane comes from the view's ECS in the same way.
            Get3dViewCubeDir4SimpleProj(out dirProj, out viewCubeTfm, m_viewDir);
            Point3d origin = default;
            Vector3d dirX = default, dirY = default, dirZ = default;
            viewCubeTfm.GetCoordinateSystem(ref origin, ref dirX, ref dirY, ref dirZ);
            Plane3d projCube = new Plane3d(origin, dirX, dirY);

            Matrix3d ecs;
            GetECS(out ecs);
            ecs.GetCoordinateSystem(ref origin, ref dirX, ref dirY, ref dirZ);
            Plane3d viewPlane = new Plane3d(origin, dirX, dirY);

            // Entities with pending modifications are updated before their ids are handed to the
            // drawing view.
            foreach (McObjectId id in withouHid)
            {
                var ent = id.GetObjectOfType<McDbEntity>();
                if (ent.IsModified)
                {
                    ent.Update();
                }
            }

            // Each call replaces any earlier drawing view with a new one and copies the hatch,
            // hidden-line and tangent-edge flags onto it.
            m_drawView = new DrawingView();
            m_drawView.Set3dEntsIds(withouHid);
            m_drawView.ProjPlane = projCube;
            m_drawView.ViewPlane = viewPlane;
            m_drawView.ShowHatches = ShowHatches;
            m_drawView.ShowHiddenLines = ShowHiddenLines;

            m_drawView.GeomChanged = true;
            m_drawView.ShowTangentEdges = ShowTangentEdges;
            m_drawView.DbEntity.Update();

            return true;
        }

        /// <summary>
        /// Установка параметров отображения геометрии вида реза геометрии
        /// </summary>
        /// <param name="geoms">Геометрия вида</param>
        /// <param name="bForVisible">true - для видимых линий, false - для скрытых</param>
        private void SettingGeometry(List<EntityGeometry> geoms, bool bForVisible)
        {
            // A null list is ignored. Visible and hidden lines read their line type, width and
            // colour from separate parameter keys. When a parameter is absent, the visible line
            // type falls back to the name for ByObject, the hidden one to the name for index 5,
            // and width and colour to ByObject.
            if (geoms == null)
            {
                return;
            }

            int lineType;
            int lineWidth;
            var lineColor = Colors.ByObject;


            var strLineTypeByObl = McObjectManager.CurrentStyle.LineTypeIndexToName(bForVisible ? LineTypes.ByObject : 5);
            var strLineType = strLineTypeByObl;
            if (bForVisible)
            {
                strLineType = RfUtil.GetPMStringParamOrDefault(33303, strLineTypeByObl);
                lineType = McObjectManager.CurrentStyle.LineTypeNameToIndex(strLineType);

                lineWidth = RfUtil.GetPMInt32ParamOrDefault(33304, LineTypes.ByObject);
                lineColor = RfUtil.GetPMColorParamOrDefault(33302, Colors.ByObject);
            }
            else
            {
                strLineType = RfUtil.GetPMStringParamOrDefault(33307, strLineTypeByObl);
                lineType = McObjectManager.CurrentStyle.LineTypeNameToIndex(strLineType);

                lineWidth = RfUtil.GetPMInt32ParamOrDefault(33308, LineTypes.ByObject);
                lineColor = RfUtil.GetPMColorParamOrDefault(33306, Colors.ByObject);
            }
            

            // Every geometry in the list receives the same line type, width and colour.
            foreach (var geom in geoms)
            {
                    geom.LineType = lineType;
                    geom.Weight = lineWidth;
                    geom.Color = lineColor;
            }
        }

    }
}
