/*
 * Places annotation markers (callouts) on drawing objects, either at a fixed rule position on each
 * object's bounding box or at positions returned by caller-supplied delegates. Each public
 * overload checks its arguments. Markers that are annotations are first cloned and given the
 * target object's Scale and DScale. Positions are then computed by GetPoint or by a delegate,
 * optionally rearranged by ReplaceMarkersGroups, and finally placed through Place or a placing
 * delegate. A progress form held in _progressForm is set up at the start of each batch, advanced
 * as objects are processed and closed at the end. Per-class placement rules live in two parallel
 * lists that GetPoint reads through GetMarkingRuleForClassId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira;
using Pelvira.Symbols;
using Pelvira.DatabaseServices;
using Pelvira.DataServices;
using Pelvira.Geometry;
using Renlelia.TableToDocsShapers;

namespace Renlelia.McsObjectsMarking
{
	/// <summary>
	/// Класс для размещения выносок на объектах.
	/// </summary>
	public class McsMarkingService : IMcsMarkingService
	{
		/// <summary>
		/// Parallel to _markingRules: the class id at index i owns the rule at the same index, so
		/// both lists must always be added to together and never reordered separately.
		/// </summary>
		List<Guid> _classIds;
        /// <summary>
        /// Rules matched by index to _classIds; written only by SetMarkingRuleForClassId and read
        /// by GetMarkingRuleForClassId.
        /// </summary>
        List<MarkingSimpleRule> _markingRules;
        
        /// <summary>
        /// Создаёт объект класса сервиса
        /// </summary>
		public McsMarkingService()
		{
			_classIds = new List<Guid>();
            _markingRules = new List<MarkingSimpleRule>();
            // Starting from null makes the first InitializeProgressForm call create and configure
            // the form.
            _progressForm = null;
        }

        /// <summary>
        /// Picks which position delegate to call: 1 when the plain delegate is given (it wins even
        /// if both are given), 2 when only the advanced one is given, 0 when neither is, which
        /// callers treat as "nothing to do".
        /// </summary>
        private int IsGetPosMethodValid(GetMarkersPosInObjects GetPosMethod, GetMarkersPosInObjects_Adv GetPosMethodAdv)
        {
            if (GetPosMethod != null)
                {
                    return 1;
                }
            else
                {
                    if (GetPosMethodAdv != null)
                    {
                        return 2;
                    }
                }
            return 0;
        }

        /// <summary>
        /// Same 0/1/2 selection as the batch overload, but for delegates that compute positions for
        /// one object at a time.
        /// </summary>
        private int IsGetPosMethodValid(GetMarkersPosInCurObj GetPosMethod, GetMarkersPosInCurObj_Adv GetPosMethodAdv)
        {
            if (GetPosMethod != null)
            {
                return 1;
            }
            else
            {
                if (GetPosMethodAdv != null)
                {
                    return 2;
                }
            }
            return 0;
        }

        /// <summary>
        /// Placement selection: 1 for the plain delegate, 2 for the advanced one, 0 when neither is
        /// given, in which case callers fall back to calling Place on each annotation themselves.
        /// </summary>
        private int IsSetPosMethodValid(PlaceMarkers SetPosMethod, PlaceMarkers_Adv SetPosMethodAdv)
        {
            if (SetPosMethod != null)
            {
                return 1;
            }
            else
            {
                if (SetPosMethodAdv != null)
                {
                    return 2;
                }
            }
            return 0;
        }

        /// <summary>
        /// Asks the selected per-object delegate for one position pair per annotation. It returns
        /// null for no annotations, no entity, a throwing delegate or a result of the wrong length,
        /// so callers can rely on a non-null result having exactly annotations.Count items.
        /// </summary>
        private List<AnnotationPos> GetPositionsForObject(McDbEntity currEntityObj,
                                                          List<McAnnotation> annotations,
                                                          GetMarkersPosInCurObj GetPosMethod,
                                                          int positionMode,
                                                          GetMarkersPosInCurObj_Adv GetPosMethodAdv,
                                                          List<object> getPosParameters)
        {
            //1. обрабатываем все случаи недопустимых параметров
            //2. Выполняем метод, возвращающий позиции выносок,
            //используемый при размещении маркеров на объекте
            //3. make checking
            if (annotations == null)
            {return null;}
            if (annotations.Count == 0)
            {return null;}
            if (currEntityObj == null)
            {return null;}

            List<AnnotationPos> markersPositions = null;
            try
            {
                // Any mode other than 1 goes to the advanced delegate; callers only pass 1 or 2
                // because a 0 mode makes them return before calling this.
                if (positionMode == 1)
                {
                    markersPositions = GetPosMethod(currEntityObj, annotations);
                }
                else
                {
                    markersPositions = GetPosMethodAdv(currEntityObj, annotations, getPosParameters);
                }
            }
            catch
            {
                // An exception thrown inside a caller's delegate is swallowed here, so one bad
                // object is dropped instead of stopping the whole batch.
                return null;
            }
            if (markersPositions == null)
            {return null;}
            // A count mismatch is rejected because the placing loop indexes positions and
            // annotations with the same j; for example 3 annotations with 2 positions would
            // otherwise fail on the third.
            if (markersPositions.Count != annotations.Count)
            {return null;}
            return markersPositions;
        }

        /// <summary>
        /// Per-object pipeline: scale each object's markers, get positions object by object,
        /// optionally rearrange them with ReplaceMarkersGroups, then place. The result counts
        /// objects with at least one marker placed, not individual markers.
        /// </summary>
        private int MarkObjects(List<ObjIdWithMarkers> objIdsWithMarkers,
                                bool displayProgress,
                                GetMarkersPosInCurObj GetPosMethod,
                                GetMarkersPosInCurObj_Adv GetPosMethodAdv,
                                List<object> getPosParameters,
                                PlaceMarkers placeMethod,
                                PlaceMarkers_Adv placeMethodAdv,
                                List<object> placingParameters,
                                bool autoReplace,
                                string titleOfProgress)
        {
            //1. Check all invalid parameters
            int getPosMethodMode = IsGetPosMethodValid(GetPosMethod, GetPosMethodAdv);
            // These checks return before InitializeProgressForm, so invalid input never creates or
            // shows a progress form.
            if (getPosMethodMode == 0)
            {return 0;}
            if (objIdsWithMarkers == null)
            {return 0;}
            if (objIdsWithMarkers.Count == 0)
            {return 0;}

            //2. calculating count of markers
            int markersCount = objIdsWithMarkers.Count;
            // Progress range: with one object the bar tracks its markers (5 markers gives max 5);
            // with several objects it tracks objects (3 objects gives max 3), matching where
            // IncreasePosition is called below.
            if (objIdsWithMarkers.Count == 1)
            {
                markersCount = objIdsWithMarkers[0].markers.Count;
            }
            //3. Initializing of progress form
            InitializeProgressForm(markersCount, displayProgress);
            SetStatus(Properties.Resources.InitializeMarkers,
                      objIdsWithMarkers.Count,
                      titleOfProgress);

            //Объекты с непустыми наборами маркеров, которые будут маркированы
            List<ObjWithAnnotations> objWithAnnotations = new List<ObjWithAnnotations>();
            //Список позиций для рассматриваемых объектов
            List<List<AnnotationPos>> markersPositions = new List<List<AnnotationPos>>();
            //4. Получение позиций для каждого объекта со своим набором выносок
            for (int i = 0; i < objIdsWithMarkers.Count; i++)
            {
                List<McAnnotation> markersForObject = new List<McAnnotation>();
                List<McDbEntity> objectEntities = new List<McDbEntity>();
                McDbEntity currEntityObj = McObjectManager.GetObject(objIdsWithMarkers[i].objectId).Cast<McDbEntity>();
                //4.1 Получение масштабированных выносок для каждого объекта
                for (int v = 0; v < objIdsWithMarkers[i].markers.Count; v++)
                {
                    // Each marker template is scaled to this object's Scale/DScale; markers that
                    // are not annotations come back null and are left out of this object's set.
                    var markerAnnotation = GetAnnotationWithBoundWithCurrentObjScale(objIdsWithMarkers[i].markers[v],
                                                                                     currEntityObj);
                    if (markerAnnotation != null)
                    {
                        markersForObject.Add(markerAnnotation);
                    }
                    /*Значит, что пользователь размещает одну пару объект + маркеры
                     * В этом случае шкала прогресса будет отображать прогресс для одного объекта
                     * с множеством маркеров*/
                    if (objIdsWithMarkers.Count == 1)
                    {
                        //Увеличиваем прогресс
                        IncreasePosition();
                    }
                }
                //4.2 Теперь по массиву выносок для каждого объекта получить позиции
                var positions = GetPositionsForObject(currEntityObj,
                                                      markersForObject,
                                                      GetPosMethod,
                                                      getPosMethodMode,
                                                      GetPosMethodAdv,
                                                      getPosParameters);
                // Only objects whose full position set came back are kept. An object whose markers
                // were all non-annotations has an empty list, which GetPositionsForObject turns
                // into null, so that object is dropped here.
                if ((positions != null) && (positions.Count == markersForObject.Count))
                {
                    ObjWithAnnotations objWithAnnot = new ObjWithAnnotations();
                    objWithAnnot.objectEntity = currEntityObj;
                    objWithAnnot.markers = markersForObject;
                    objWithAnnotations.Add(objWithAnnot);
                    // objWithAnnotations and markersPositions are appended together, so index i in
                    // both always refers to the same object; the placing loop depends on that.
                    markersPositions.Add(positions);
                    objectEntities.Add(currEntityObj);
                }
               
                if (objIdsWithMarkers.Count > 1)
                {
                    /*Значит, что пользователь может размещать
                     * много пар объект + маркеры
                     * В этом случае шкала прогресса будет отображать прогресс для множества объектов*/
                    IncreasePosition();
                }
            }//end of iterating of objects to mark
            //5. Replace if auto replace is available
            SetStatus(Properties.Resources.CalculateMarkersPositions,
                      objWithAnnotations.Count,
                      titleOfProgress);
            // ReplaceMarkersGroups gets both lists and this service. Its result replaces
            // markersPositions and is indexed by the same i as objWithAnnotations below, so it
            // must keep that order and length.
            if (autoReplace)
            {
                markersPositions = ReplaceMarkersGroups(objWithAnnotations,
                                                        markersPositions, this);
            }
            SetStatus(Properties.Resources.PlacingMarkers,
                      objWithAnnotations.Count,
                      titleOfProgress);
            // With neither placing delegate given the mode is 0 and the default branch places each
            // annotation directly.
            int placingMethodValid = IsSetPosMethodValid(placeMethod, placeMethodAdv);
            int markedCount = 0;
            for (int i = 0; i < objWithAnnotations.Count; i++)
            {
                try
                {
                    // Delegate results are trusted as given: a true return counts the object as
                    // marked whether or not every marker was placed.
                    switch (placingMethodValid)
                    {
                        case 1:
                            if (placeMethod(markersPositions[i],
                                            objWithAnnotations[i].objectEntity,
                                            objWithAnnotations[i].markers))
                                {
                                    markedCount++;
                                }
                            break;
                        case 2:
                            if (placeMethodAdv(markersPositions[i],
                                               objWithAnnotations[i].objectEntity,
                                               objWithAnnotations[i].markers,
                                               placingParameters))
                               {
                                   markedCount++;
                               }
                            break;
                        default:
                            // Fallback placement: each annotation j is placed at its own
                            // connection point and text point, attached to the object's ID.
                            int localMarkCounter = 0;
                            for (int j = 0; j < objWithAnnotations[i].markers.Count; j++)
                            {
                                if (objWithAnnotations[i].markers[j].Place(markersPositions[i][j]._connectTo,
                                                                           objWithAnnotations[i].objectEntity.ID,
                                                                           markersPositions[i][j]._textPos))
                                {
                                    localMarkCounter++;
                                }
                            }
                            // An object counts once if any of its markers placed; for example 1 of
                            // 3 placed still adds one to markedCount.
                            if (localMarkCounter > 0)
                            {
                                markedCount++;
                            }
                            break;
                    }
                // The progress step is inside the try, so an object whose placement throws is
                // skipped without advancing the bar.
                _progressForm.IncreasePosition();
                }
                catch{continue;}
            }
            // The form is closed on every path that reaches here, including when no object
            // qualified and both loops ran zero times.
            _progressForm.Close();
            return markedCount;
        }

        /// <summary>
        /// Batch pipeline: scale all objects' markers first, then hand the whole set to one
        /// delegate that returns a list of positions per object. Auto-replace is not available on
        /// this path.
        /// </summary>
        private int MarkObjects(List<ObjIdWithMarkers> objIdsWithMarkers,
                                bool displayProgress,
                                GetMarkersPosInObjects GetPosMethod,
                                GetMarkersPosInObjects_Adv GetPosMethodAdv,
                                List<object> getPosParameters,
                                PlaceMarkers placeMethod,
                                PlaceMarkers_Adv placeMethodAdv,
                                List<object> placingParameters,
                                string titleOfProgress)
        {
            //1. Проверили все недопустимые параметры
            int getPosMethodMode = IsGetPosMethodValid(GetPosMethod, GetPosMethodAdv);
            // The placing mode is worked out before the argument checks but is only used after
            // positions are known.
            int placingMethodValid = IsSetPosMethodValid(placeMethod, placeMethodAdv);

            if (getPosMethodMode == 0)
            {return 0;}
            if (objIdsWithMarkers == null)
            {return 0;}
            if (objIdsWithMarkers.Count == 0)
            {return 0;}
            
            //2. Вычислили кол-во выносок
            int markersCount = objIdsWithMarkers.Count;
            if (objIdsWithMarkers.Count == 1)
            {
                markersCount = objIdsWithMarkers[0].markers.Count;
            }
            //3. Initializing of progress form
            InitializeProgressForm(markersCount, displayProgress);
            SetStatus(Properties.Resources.InitializeMarkers,
                      objIdsWithMarkers.Count,
                      titleOfProgress);

            //Объекты с непустыми наборами маркеров, которые будут маркированы
            List<ObjWithAnnotations> objWithAnnotations = new List<ObjWithAnnotations>();
            //4. Получение наборов маркеров, отмасштабированных в соответствии с паспортом объекта
            for (int i = 0; i < objIdsWithMarkers.Count; i++)
            {
                List<McAnnotation> markersForObject = new List<McAnnotation>();
                McDbEntity currEntityObj = McObjectManager.GetObject(objIdsWithMarkers[i].objectId).Cast<McDbEntity>();
                for (int v = 0; v < objIdsWithMarkers[i].markers.Count; v++)
                {
                    var markerAnnotation = GetAnnotationWithBoundWithCurrentObjScale(objIdsWithMarkers[i].markers[v],
                                                                                     currEntityObj);
                    if (markerAnnotation != null)
                    {
                        markersForObject.Add(markerAnnotation);
                    }
                    /*Значит, что пользователь размещает одну пару объект + маркеры
                        * В этом случае шкала прогресса будет отображать прогресс для одного объекта
                        * с множеством маркеров*/
                    if (objIdsWithMarkers.Count == 1)
                    {
                        //Увеличиваем прогресс
                        IncreasePosition();
                    }
                }
                // Objects left with no annotation after scaling are not sent to the batch delegate
                // at all.
                if (markersForObject.Count != 0)
                {
                    ObjWithAnnotations objWithAnnot = new ObjWithAnnotations();
                    objWithAnnot.objectEntity = currEntityObj;
                    objWithAnnot.markers = markersForObject;
                    objWithAnnotations.Add(objWithAnnot);
                }
                if (objIdsWithMarkers.Count > 1)
                {
                    /*Значит, что пользователь может размещать
                     * много пар объект + маркеры
                     * В этом случае шкала прогресса будет отображать прогресс для множества объектов*/
                    IncreasePosition();
                }
            }
            //Вызываем метод, вычисляющий позиции для выносок
            if (objWithAnnotations.Count == 0)
            {
                // Nothing to place: the form opened above is closed before returning 0.
                _progressForm.Close();
                return 0;
            }
            
            SetStatus(Properties.Resources.CalculateMarkersPositions,
                      objWithAnnotations.Count,
                      titleOfProgress);
            List<List<AnnotationPos>> markersPositions = null;
                // The plain delegate is preferred when both are present, matching
                // IsGetPosMethodValid's mode 1.
                if (GetPosMethod != null)
                {
                    // The delegate gets every object with its scaled annotations plus this
                    // service. Unlike the per-object path, an exception thrown here is not caught.
                    markersPositions = GetPosMethod(objWithAnnotations, this);
                }
                else
                {
                    if (GetPosMethodAdv != null)
                    {
                        markersPositions = GetPosMethodAdv(objWithAnnotations,
                                                           getPosParameters,
                                                           this);
                    }
                    else
                    {
                        _progressForm.Close();
                        return 0;
                    }
                }
                // The outer list must hold exactly one entry per object. Inner list lengths are
                // not checked here: a short inner list makes the default branch throw, and the
                // catch below skips that object.
                if (markersPositions == null || objWithAnnotations.Count != markersPositions.Count)
                {
                    _progressForm.Close();
                    return 0;
                }
            SetStatus(Properties.Resources.PlacingMarkers,
                      objWithAnnotations.Count,
                      titleOfProgress);
            int markedCount = 0;
            for (int i = 0; i < objWithAnnotations.Count; i++)
            {
                try
                {
                    // Same placing rules as the per-object overload: delegate result counted as
                    // is, or a fallback that counts an object once if any of its markers placed.
                    switch (placingMethodValid)
                    {
                        case 1:
                            if (placeMethod(markersPositions[i], 
                                            objWithAnnotations[i].objectEntity,
                                            objWithAnnotations[i].markers))
                                {
                                    markedCount++;
                                }
                            break;
                        case 2:
                            if (placeMethodAdv(markersPositions[i],
                                               objWithAnnotations[i].objectEntity, 
                                               objWithAnnotations[i].markers,
                                               placingParameters))
                            {
                                    markedCount++;
                            }
                            break;
                        default:
                            int localMarkCounter = 0;
                            // Positions are read by the same j as markers, so markersPositions[i]
                            // must have at least as many entries as objWithAnnotations[i].markers.
                            for (int j = 0; j < objWithAnnotations[i].markers.Count; j++)
                            {
                                if (objWithAnnotations[i].markers[j].Place(
                                                            markersPositions[i][j]._connectTo,
                                                            objWithAnnotations[i].objectEntity.ID,
                                                            markersPositions[i][j]._textPos
                                                            ))
                                {
                                    localMarkCounter++;
                                }
                            }
                            if (localMarkCounter > 0)
                            {
                                markedCount++;
                            }
                            break;
                    }//end of switch
                }
                catch{continue;}
                // Here the progress step comes after the try/catch, but the catch's continue still
                // skips it for an object that threw.
                _progressForm.IncreasePosition();
            }
            _progressForm.Close();
            return markedCount;
        }


        #region Tools methods
        /// <summary>
        /// Returns null unless the marker is an annotation. Otherwise it works on the result of
        /// DbEntity.Clone(), so the template passed in is not rescaled and can be reused for many
        /// objects.
        /// </summary>
        private McAnnotation GetAnnotationWithBoundWithCurrentObjScale(McEntity marker,
                                                                       McDbEntity currEntityObj)
        {
            McAnnotation markerAnnotation = null;
            if (marker.IsKindOf(typeof(McAnnotation)))
            {
                McDbEntity markerClone = (McDbEntity)marker.DbEntity.Clone();
                // Scale and DScale are taken from the target object, then Update is called before
                // the cast, so the TextBounds that callers read later belong to the updated clone.
                markerClone.Scale = currEntityObj.Scale;
                markerClone.DScale = currEntityObj.DScale;
                markerClone.Update();
                markerAnnotation = markerClone.Entity.Cast<McAnnotation>();
            }
            return markerAnnotation;
        }

        /// <summary>
        /// Creates, zeroes and sizes the form only when none is held yet; if a form is already
        /// held, it is kept with its existing position and range.
        /// </summary>
        private void InitializeProgressForm(int maxValue,
                                            bool displayProgress)
        {
            if (_progressForm == null)
            {
                _progressForm = new ProgressForm();
                _progressForm.SetPosition(0);
                _progressForm.SetMinMax(0, maxValue);
                // With displayProgress false the form still exists, only hidden, because the
                // marking loops call IncreasePosition and Close on it unconditionally.
                if (displayProgress)
                {
                    _progressForm.Show();
                }
                else
                {
                    _progressForm.Hide();
                }
            }
        }

        /// <summary>
        /// Turns a placement rule into one point relative to the object's bounding box. Across the
        /// cases the offsets treat the point as the upper-left corner of a box the size of
        /// markerBound: "inside" rules shift it so that box stays within the object's box, and
        /// "outside" rules shift it so the box sits beyond the object's edge.
        /// </summary>
        private Point3d
        GetPoint(BoundBlock objBound,
                 MarkingSimpleRule defaultMarkerRule,
                 bool useSpecifiedMarkerRules,
                 Guid classId,
                 BoundBlock markerBound)
        {
            Point3d[] corns = objBound.GetCorners();
            //LD RD RU LU
            corns = McsMarkersPositionsBaseMethods.GetActualCorners(corns);
            MarkingSimpleRule currMarkerRule = defaultMarkerRule;
            // A class rule is used only when the caller's rule is None; any explicit default rule
            // wins. An unregistered class also yields None, which reaches the default case.
            if (useSpecifiedMarkerRules)
            {
                var markerRule = GetMarkingRuleForClassId(classId);
                if (defaultMarkerRule == MarkingSimpleRule.None)
                {currMarkerRule = markerRule;}
            }
            // Starting from the center matters for the side rules below, which overwrite only X
            // and Y and keep the center's other coordinate.
            var point = objBound.Center;
            switch (currMarkerRule)
            {
                // Worked example for the cases below: box from (0,0) to (10,5) with a 2×1 marker
                // gives LeftDown (0,1), RightDown (8,1), RightUp (8,5), LeftUp (0,5) and
                // LeftDownOutside (-2,0).
                case MarkingSimpleRule.LeftDown:
                    point = corns[0];
                    point.X = point.X;
                    point.Y = point.Y + markerBound.SizeByY;
                    break;
                case MarkingSimpleRule.RightDown:
                    point = corns[1];
                    point.X = point.X - markerBound.SizeByX;
                    point.Y = point.Y + markerBound.SizeByY;
                    break;
                case MarkingSimpleRule.RightUp:
                    point = corns[2];
                    point.X = point.X - markerBound.SizeByX;
                    break;
                case MarkingSimpleRule.LeftUp:
                    point = corns[3];
                    break;
                case MarkingSimpleRule.Center:
                    point = objBound.Center;
                    break;
                case MarkingSimpleRule.LeftDownOutside:
                    point = corns[0];
                    point.X = point.X - markerBound.SizeByX;
                    break;
                case MarkingSimpleRule.RightDownOutside:
                    point = corns[1];
                    break;
                case MarkingSimpleRule.RightUpOutside:
                    point = corns[2];
                    point.Y = point.Y + markerBound.SizeByY;
                    break;
                case MarkingSimpleRule.LeftUpOutside:
                    point = corns[3];
                    point.X = point.X - markerBound.SizeByX;
                    point.Y = point.Y + markerBound.SizeByY;
                    break;
                // Side rules center the marker vertically on the box: with the box above,
                // LeftOutside gives (-2, 2.5+0.5) = (-2,3) and RightOutside gives (10,3).
                case MarkingSimpleRule.LeftOutside:
                    point.X = corns[0].X - markerBound.SizeByX;
                    point.Y = objBound.Center.Y + markerBound.SizeByY / 2;
                    break;
                case MarkingSimpleRule.RightOutside:
                    point.X = corns[1].X;
                    point.Y = objBound.Center.Y + markerBound.SizeByY / 2;
                    break;
                case MarkingSimpleRule.DownOutside:
                    point.X = objBound.Center.X - markerBound.SizeByX / 2;
                    point.Y = corns[0].Y;
                    break;
                // None and any rule not listed here land in this case, which centers the marker
                // above the top edge; with the box above that is (5-1, 5+1) = (4,6).
                default:
                    point = corns[2];
                    point.X = objBound.Center.X - markerBound.SizeByX / 2;
                    point.Y = corns[2].Y + markerBound.SizeByY;
                    break;
            }
            return point;
        }

        /// <summary>
        /// Takes one coordinate from each pair, keeping the input order: the text positions when
        /// getTextPositions is true, otherwise the connection points.
        /// </summary>
        private Point3d[] FromPairsToPoins(AnnotationPos[] pairsPoints,
                                           bool getTextPositions)
        {
            Point3d[] points = new Point3d[pairsPoints.Length];
            //Получить позиции для текста
            if (getTextPositions)
            {
                for (int i = 0; i < points.Length; i++)
                {
                    points[i] = pairsPoints[i]._textPos;
                }
            }
            else//Получить позиции для выносок
            {
                for (int i = 0; i < points.Length; i++)
                {
                    points[i] = pairsPoints[i]._connectTo;
                }
            }
            return points;
        }

        #endregion Tools methods

        #region Mark objects methods

        /// <summary>
        /// Places one marker on one object using two rules, one for the connection point and one
        /// for the text. Class rules are not consulted because false is passed to GetPoint.
        /// </summary>
        public override bool MarkObject(McObjectId objectId,
                                               McEntity marker,
                                               MarkingSimpleRule markerRuleConnectTo,
                                               MarkingSimpleRule markerRuleTextPosition)
        {
            if (marker == null)
            {
                return false;
            }
            // Only the connection rule is range-checked; the text rule goes to GetPoint as given,
            // and its default case covers any value that no case names.
            if (markerRuleConnectTo < 0)
            {
                return false;
            }
            McDbEntity currEntityObj = McObjectManager.GetObject(objectId).Cast<McDbEntity>();
            BoundBlock currObjBounds = currEntityObj.BoundingBox;
            McAnnotation markerAnnotation = GetAnnotationWithBoundWithCurrentObjScale(marker, currEntityObj);
            if (markerAnnotation == null)
            {
                return false;
            }
            //Узнаём точку, в которой будет установлена выноска
            var markerRulePointConnectTo = GetPoint(currObjBounds,
                                                              markerRuleConnectTo,
                                                              false,
                                                              currEntityObj.ClassID,
                                                              markerAnnotation.TextBounds);
            // Both points come from the same object box and the same scaled TextBounds, so for
            // identical rules the connection point and the text point coincide.
            var markerRulePointTextPosition = GetPoint(currObjBounds,
                                                                 markerRuleTextPosition,
                                                                 false,
                                                                 currEntityObj.ClassID,
                                                                 markerAnnotation.TextBounds);
            //Устанавливаем выноску на объект в выбранную позицию
            markerAnnotation.Place(markerRulePointConnectTo, objectId, markerRulePointTextPosition);
            // Returns true once Place has been called; the value Place returns is not passed on.
            return true;
        }
        
        /// <summary>
        /// One rule for both points, so the text is placed at the connection point itself.
        /// </summary>
        public override bool MarkObject(McObjectId objectId,
                                               McEntity marker,
                                               MarkingSimpleRule markerRule)
        {
            return MarkObject(objectId, marker, markerRule, markerRule);
        }

        /// <summary>
        /// Explicit-point variant: the caller's coordinates go straight to Place with no
        /// bounding-box rule applied, after the same marker scaling as the rule-based overload.
        /// </summary>
        public override bool MarkObject(McObjectId objectId,
                                               McEntity marker,
                                               Point3d markerRuleConnectTo,
                                               Point3d markerRuleTextPosition)
        {
            if (marker == null)
            {
                return false;
            }
            McDbEntity currEntityObj = McObjectManager.GetObject(objectId).Cast<McDbEntity>();
            BoundBlock currObjBounds = currEntityObj.BoundingBox;
            McAnnotation markerAnnotation = GetAnnotationWithBoundWithCurrentObjScale(marker, currEntityObj);
            if (markerAnnotation == null)
            {
                return false;
            }
            //Устанавливаем выноску на объект в выбранную позицию
            markerAnnotation.Place(markerRuleConnectTo, objectId, markerRuleTextPosition);
            return true;
        }

        /// <summary>
        /// One point for both roles, like the single-rule overload above.
        /// </summary>
        public override bool MarkObject(McObjectId objectId,
                                        McEntity marker,
                                        Point3d markerRule)
        {
            return MarkObject(objectId, marker, markerRule, markerRule);
        }

        /// <summary>
        /// Builds markers from stored element templates and attaches them around one object.
        /// templates[i] pairs with markerIds[i]; an id is written back into markerIds for each
        /// marker that is attached. Returns how many markers were attached.
        /// </summary>
        public override int MarkObject
        (
            McObjectId objectId,
            IList<long> templates,
            IList<McObjectId> markerIds
        )
        {
            // Rejects a null object id, null lists and lists of different lengths, because slot i
            // of one list must match slot i of the other.
            if (objectId.IsNull || (null == templates) || (null == markerIds))
                return 0;
            if (templates.Count != markerIds.Count)
                return 0;

            var obj = objectId.GetObject();
            if (null == obj)
                return 0;

            var objEntity = obj.Cast<McDbEntity>();
            if (null == objEntity)
                return 0;

            var connection = new Connection();
            if (null == connection)
                return 0;

            var markers = new Dictionary<Int32, McEntity>();
            // Each slot gets a new marker only when its current id resolves to no object, so slots
            // whose markers still exist are left alone.
            for (int i = 0; i < templates.Count; ++i)
            {
                // Any slot whose template element or entity conversion comes back null is skipped
                // without stopping the others.
                var markerObj = markerIds[i].GetObject();
                if (null != markerObj)
                    continue;

                long id = templates[i];
                var el = connection.GetElement(id);
                if (null == el)
                    continue;

                var marker = McsDbElementProvider.ElementToEntity(el);
                if (null == marker)
                    continue;

                // Keyed by slot index: the index later picks the corner and says where to write
                // the new id back.
                markers.Add(i, marker);
            }

            if (0 >= markers.Count)
                return 0;

            int count = 0;
            var objBounds = objEntity.BoundingBox;

            // Shared across the loop so that every linear mark placed on this object knows how
            // many came before it.
            List<McNoteLinearMark> linearMarks = null;
            foreach (var pair in markers)
            {
                var index = pair.Key;
                var marker = pair.Value;
                // The new marker takes its layer and both scale values from the object before it
                // is positioned.
                marker.TryModify();
                marker.DbEntity.Layer = objEntity.Layer;
                marker.DbEntity.Scale = objEntity.Scale;
                marker.DbEntity.DScale = objEntity.DScale;

                MarkingSimpleRule defaultMarkerRule = MarkingSimpleRule.None;
                MarkingSimpleRule objectPosAsMarker = MarkingSimpleRule.None;
                // Slot 0 goes to the left-up corner, 1 to left-down, 2 to right-down and 3 to
                // right-up. Any other slot keeps None, which GetPoint places above the center of
                // the top edge.
                switch (index)
                {
                    case 0:
                        defaultMarkerRule = MarkingSimpleRule.LeftUp;
                        objectPosAsMarker = MarkingSimpleRule.LeftUp;
                        break;
                    case 1:
                        defaultMarkerRule = MarkingSimpleRule.LeftDown;
                        objectPosAsMarker = MarkingSimpleRule.LeftDown;
                        break;
                    case 2:
                        defaultMarkerRule = MarkingSimpleRule.RightDown;
                        objectPosAsMarker = MarkingSimpleRule.RightDown;
                        break;
                    case 3:
                        defaultMarkerRule = MarkingSimpleRule.RightUp;
                        objectPosAsMarker = MarkingSimpleRule.RightUp;
                        break;
                }

                objEntity.Entity.TryModify();

                bool needAdd = false;

                // The cast is called with false and checked for null. Linear marks take this
                // branch; other markers fall through to the annotation path, and markers of
                // neither kind are skipped.
                var noteLinearMark = marker.Cast<McNoteLinearMark>(false);
                if (null != noteLinearMark)
                {
                    // A linear mark is placed only on an object that exposes a path; otherwise
                    // needAdd stays false and the slot is skipped.
                    var pc = obj as IPathEntity;
                    if (pc != null)
                    {
                        LineSeg3d longSegment = null;
                        Polyline3d.SegmentDataOfPolyline segs = pc.GetEntityPath().Segments;
                        for (int i = 0; i < segs.Count; i++)
                        {
                            var seg = segs[i] as LineSeg3d;
                            if (seg != null)
                            {
                                // Only straight LineSeg3d segments are considered. The strict
                                // comparison keeps the first segment when two have equal length.
                                if (null == longSegment ||
                                    longSegment.Length < seg.Length)
                                {
                                    longSegment = seg;
                                }
                            }
                        }
                        // With no straight segment on the path the linear mark is not placed and
                        // the slot is skipped.
                        if (null != longSegment)
                        {
                            var nlmLst = linearMarks;
                            if (null == nlmLst)
                            {
                                nlmLst = new List<McNoteLinearMark>();
                                linearMarks = nlmLst;
                            }
                            nlmLst.Add(noteLinearMark);

                            // The mark spans the whole longest segment, and its text is then
                            // spaced along that segment.
                            noteLinearMark.FirstPnt = longSegment.StartPoint;
                            noteLinearMark.SecondPnt = longSegment.EndPoint;
                            var pnt = longSegment.StartPoint;
                            // The n-th linear mark gets delta = length/(n+1) and the loop leaves
                            // the text at n·delta. The first mark sits at 1/2 of the segment, the
                            // second at 2/3 (delta = L/3, stepped twice) and the third at 3/4.
                            var delta = (longSegment.EndPoint - longSegment.StartPoint) / (linearMarks.Count+1);
                            for (int i = 0; i < linearMarks.Count; ++i)
                            {
                                pnt += delta;
                                noteLinearMark.PntText = pnt;
                                if (i < linearMarks.Count-1)
                                {
                                    noteLinearMark.DbEntity.Update();
                                }
                            }
                            

                            // Each end is bound to the object's geometry parameter at that point
                            // only when one is found; otherwise that end keeps only its
                            // coordinates.
                            McGeomParam param = objEntity.GetParamAtPoint(longSegment.StartPoint);
                            if (null != param)
                            {
                                noteLinearMark.FirstGeomParam = param;
                            }

                            param = objEntity.GetParamAtPoint(longSegment.EndPoint);
                            if (null != param)
                            {
                                noteLinearMark.SecondGeomParam = param;
                            }

                            if (null != objEntity)
                            {
                                objEntity.AddReactor(noteLinearMark.ID);
                            }
                            // The reactor is added and the mark is put into the document before
                            // needAdd is set, so a placed linear mark is always in the document
                            // when it is counted.
                            McObjectManager.Add2Document(noteLinearMark.DbEntity);

                            needAdd = true;
                        }
                    }
                }
                else
                {
                    // Non-linear markers must cast to McAnnotation; any other entity type leaves
                    // needAdd false and the slot is skipped.
                    var annotation = marker.Cast<McAnnotation>(false);
                    if (null != annotation)
                    {
                        // The connection point and the text point use the same corner rule; the
                        // text point is then moved by the offset chosen below.
                        var insertPoint = GetPoint(objBounds, defaultMarkerRule, false, obj.ClassID, annotation.TextBounds);
                        var textInsertPoint = GetPoint(objBounds, objectPosAsMarker, false, obj.ClassID, annotation.TextBounds);
                        // The text is moved by a fixed diagonal vector times the object's Scale.
                        // The direction depends on the corner and the slot range; for slot 0 at
                        // LeftUp the else branch moves it up and to the right.
                        switch (objectPosAsMarker)
                        {
                            case MarkingSimpleRule.LeftUp:
                                if (index > 7)
                                {
                                    textInsertPoint += new Vector3d(-1.4142135623730951, -1.4142135623730951, 0) * objEntity.Scale;
                                }
                                else if (index > 3)
                                {
                                    textInsertPoint += new Vector3d(-1.4142135623730951, 1.4142135623730951, 0) * objEntity.Scale;
                                }
                                else
                                {
                                    textInsertPoint += new Vector3d(1.4142135623730951, 1.4142135623730951, 0) * objEntity.Scale;                           
                                }
                                break;
                            case MarkingSimpleRule.LeftDown:
                                if (index > 7)
                                {
                                    textInsertPoint += new Vector3d(1.4142135623730951, -1.4142135623730951, 0) * objEntity.Scale;
                                }
                                else if (index > 3)
                                {
                                    textInsertPoint += new Vector3d(-1.4142135623730951, -1.4142135623730951, 0) * objEntity.Scale;
                                }
                                else
                                {
                                    textInsertPoint += new Vector3d(-1.4142135623730951, 1.4142135623730951, 0) * objEntity.Scale;                           
                                }
                                break;
                            case MarkingSimpleRule.RightDown:
                                if (index > 7)
                                {
                                    textInsertPoint += new Vector3d(1.4142135623730951, 1.4142135623730951, 0) * objEntity.Scale;
                                }
                                else if (index > 3)
                                {
                                    textInsertPoint += new Vector3d(1.4142135623730951, -1.4142135623730951, 0) * objEntity.Scale;
                                }
                                else
                                {
                                    textInsertPoint += new Vector3d(-1.4142135623730951, -1.4142135623730951, 0) * objEntity.Scale;                           
                                }
                                break;
                            case MarkingSimpleRule.RightUp:
                                if (index > 7)
                                {
                                    textInsertPoint += new Vector3d(-1.4142135623730951, 1.4142135623730951, 0) * objEntity.Scale;
                                }
                                else if (index > 3)
                                {
                                    textInsertPoint += new Vector3d(1.4142135623730951, -1.4142135623730951, 0) * objEntity.Scale;
                                }
                                else
                                {
                                    textInsertPoint += new Vector3d(1.4142135623730951, 1.4142135623730951, 0) * objEntity.Scale;                           
                                }
                                
                                break;
                        }

                        // Place's result decides whether this slot counts as attached.
                        needAdd = annotation.Place(insertPoint,
                                                   obj.ID,
                                                   textInsertPoint);
                        // When Place reports failure the annotation is still added to the
                        // document, but it is not counted and its id is not written back.
                        if (!needAdd)
                        {
                            McObjectManager.Add2Document(annotation.Cast<McDbObject>());
                        }
                    }
                }

                // Slots that were not placed stop here, so count, the id written back and the
                // reactors cover placed markers only.
                if (!needAdd)
                    continue;


                // The caller's markerIds list is written to, so it must accept assignment at this
                // index.
                markerIds[index] = marker.ID;

                ++count;


                // A reactor for the marker is added once only; a second run over the same object
                // does not add it twice.
                if (!objEntity.GetReactors().Contains(marker.ID))
                    objEntity.AddReactor(marker.ID);
                objEntity.Update();
                marker.DbEntity.Update();
            }

            // The count covers markers placed in this call; slots skipped because their marker
            // already existed are not included.
            return count;
        }

        /// <summary>
        /// Необходимо генерировать выноски в массив для всех объектов
        /// </summary>
        public override int MarkObjects(McObjectId[] objectsIds,
                                        McEntity marker,
                                        MarkingSimpleRule defaultMarkerRule,
                                        bool useSpecifiedMarkerRules,
                                        bool displayProgress,
                                        bool autoReplaceIfPossible,
                                        string titleOfProgress)
        {
            // Class rules apply only when defaultMarkerRule is None and useSpecifiedMarkerRules is
            // true; see GetPoint. All checks return before any progress form is created.
            if (defaultMarkerRule < 0)
            {return 0;}
            if (marker == null)
            {return 0;}
            if (objectsIds == null)
            {return 0;}
            if (objectsIds.Length == 0)
            {return 0;}
            //Инициализация прогресса
            InitializeProgressForm(objectsIds.Length, displayProgress);
            SetStatus(Properties.Resources.InitializeMarkers,
                      objectsIds.Length,
                      titleOfProgress);

            //Вычисление выносок и позиций для них
            List<AnnotationPos> markersPositions = new List<AnnotationPos>();
            List<McDbEntity> objectEntities = new List<McDbEntity>();
            List<McAnnotation> annotations = new List<McAnnotation>();
            // One template serves every object: each object gets its own scaled clone. Objects for
            // which the template is not an annotation are dropped, which keeps the three lists the
            // same length.
            for (int i = 0; i < objectsIds.Length; i++)
            {
                McDbEntity lineEntityObj = McObjectManager.GetObject(objectsIds[i]).Cast<McDbEntity>();
                //4. Проверки на типы и приведения к выноскам
                McAnnotation markerAnnot = GetAnnotationWithBoundWithCurrentObjScale(marker,
                                                                                     lineEntityObj);
                if (markerAnnot != null)
                {
                    AnnotationPos currPair = new AnnotationPos();
                    currPair._connectTo = GetPoint(lineEntityObj.BoundingBox, defaultMarkerRule, useSpecifiedMarkerRules, lineEntityObj.ClassID,
                                                   markerAnnot.TextBounds);
                    // Connection point and text point are the same here, so the text sits on the
                    // rule point unless auto-replace moves it.
                    currPair._textPos = currPair._connectTo;
                    markersPositions.Add(currPair);
                    objectEntities.Add(lineEntityObj);
                    annotations.Add(markerAnnot);
                }
                _progressForm.IncreasePosition();
            }
            // The three lists are appended together in the loop above; this check guards the
            // shared index used when placing.
            if ((markersPositions.Count != annotations.Count) || (markersPositions.Count != annotations.Count) ||
                (markersPositions.Count != objectEntities.Count))
            {
                _progressForm.Close();
                return 0;
            }
            // When auto-replace is requested, ReplaceMarkersGroups gets entities, annotations and
            // positions, and its result is indexed by the same i in the placing loop.
            if (autoReplaceIfPossible)
            {
                SetStatus(Properties.Resources.CheckingOverlayMarkers,
                          objectsIds.Length,
                          titleOfProgress);
                //7. Автоматическое перемещение в другие положения, если это необходимо
                markersPositions = ReplaceMarkersGroups(objectEntities, annotations, markersPositions, this);
            }
            //8. Размещение выносок
            SetStatus(Properties.Resources.PlacingMarkers,
                      objectsIds.Length,
                      titleOfProgress);
            int markedCounter = 0;
            // Progress moves once per object while collecting and once per placed candidate here,
            // against a maximum set to the object count.
            for (int i = 0; i < annotations.Count; i++)
            {
                if (annotations[i].Place(markersPositions[i]._connectTo, objectEntities[i].ID,
                                         markersPositions[i]._textPos))
                {
                    markedCounter++;
                }
                _progressForm.IncreasePosition();
            }
            _progressForm.Close();
            // Counts individual Place successes, which here is also one per object, since each
            // object has at most one marker.
            return markedCounter;
        }

        #region Mark objects with returning list of positions

        /// <summary>
        /// Запускает цикл размещения выносок для множества объектов, используя предопределённый метод вычисления позиций маркеров на линиях.
        /// Показывает шкалу прогресса для отслеживания прогресса выполнения вычислений.
        /// </summary>
        /// <param name="objIdsWithMarkers">Массив идентификаторов объектов с наборами маркеров на них</param>
        /// <param name="GetPosMethod">Метод для поиска позиции выносок</param>
        /// <param name="displayProgress">Отображать ли шкалу прогресса</param>
        /// <param name="titleOfProgress">Заголовок шкалы прогресса</param>
        /// <returns>кол-во размещённых выносок</returns>
        public override int MarkObjects(List<ObjIdWithMarkers> objIdsWithMarkers,
                                        GetMarkersPosInObjects GetPosMethod,
                                        bool displayProgress,
                                        string titleOfProgress)
        {
            // Batch positions with default Place for each annotation: only the plain position
            // delegate is passed, so the placing mode is 0.
            return MarkObjects(objIdsWithMarkers, displayProgress,
                               GetPosMethod, null, null,
                               null, null, null, titleOfProgress);
        }

        public override int MarkObjects_Adv(List<ObjIdWithMarkers> objIdsWithMarkers,
                                            GetMarkersPosInObjects_Adv GetPosMethod,
                                            bool displayProgress,
                                            List<object> getPosParameters,
                                            string titleOfProgress)
        {
            // Advanced batch delegate with its own parameter list, and default placement.
            return MarkObjects(objIdsWithMarkers,
                               displayProgress,
                               null,
                               GetPosMethod,
                               getPosParameters,
                               null,
                               null,
                               null,
                               titleOfProgress);
        }

        /// <summary>
        /// Запускает цикл размещения выносок для множества объектов, используя предопределённый метод вычисления позиций маркеров на линиях.
        /// Показывает шкалу прогресса для отслеживания прогресса выполнения вычислений.
        /// </summary>
        /// <param name="objIdsWithMarkers">Массив идентификаторов объектов с наборами маркеров на них</param>
        /// <param name="GetPosMethod">Метод для поиска позиции выносок</param>
        /// <param name="displayProgress">Отображать ли шкалу прогресса</param>
        /// <param name="SetPosMethod">Метод для размещения объекта</param>
        /// <param name="titleOfProgress">Заголовок шкалы прогресса</param>
        /// <returns>кол-во размещённых выносок</returns>
        public override int MarkObjects(List<ObjIdWithMarkers> objIdsWithMarkers,
                                        GetMarkersPosInObjects GetPosMethod,
                                        bool displayProgress,
                                        PlaceMarkers SetPosMethod,
                                        string titleOfProgress)
        {
            // Batch positions plus a plain placing delegate that decides on its own whether each
            // object counts as marked.
            return MarkObjects(objIdsWithMarkers, displayProgress,
                               GetPosMethod,
                               null,
                               null,
                               SetPosMethod,
                               null,
                               null,
                               titleOfProgress);
        }

        public override int MarkObjects_Adv(List<ObjIdWithMarkers> objIdsWithMarkers,
                                            GetMarkersPosInObjects_Adv GetPosMethod,
                                            bool displayProgress,
                                            List<object> getPosParameters,
                                            PlaceMarkers SetPosMethod,
                                            string titleOfProgress)
        {
            // Advanced batch positions with a plain placing delegate; placingParameters stay null
            // because only PlaceMarkers_Adv uses them.
            return MarkObjects(objIdsWithMarkers,
                               displayProgress,
                               null,
                               GetPosMethod,
                               getPosParameters,
                               SetPosMethod,
                               null,
                               null,
                               titleOfProgress);
        }

        public override int MarkObjects_Adv(List<ObjIdWithMarkers> objIdsWithMarkers,
                                            GetMarkersPosInObjects GetPosMethod,
                                            bool displayProgress,
                                            PlaceMarkers_Adv SetPosMethod,
                                            List<object> placingParameters,
                                            string titleOfProgress)
        {
            // Plain batch positions with an advanced placing delegate that receives
            // placingParameters.
            return MarkObjects(objIdsWithMarkers,
                               displayProgress,
                               GetPosMethod,
                               null,
                               null,
                               null,
                               SetPosMethod,
                               placingParameters,
                               titleOfProgress);
        }

        public override int MarkObjects_Adv(List<ObjIdWithMarkers> objIdsWithMarkers,
                                            GetMarkersPosInObjects_Adv GetPosMethod,
                                            bool displayProgress,
                                            List<object> getPosParameters,
                                            PlaceMarkers_Adv SetPosMethod,
                                            List<object> placingParameters,
                                            string titleOfProgress)
        {
            // Advanced delegates for both positions and placement, each with its own parameter
            // list.
            return MarkObjects(objIdsWithMarkers,
                               displayProgress,
                               null,
                               GetPosMethod,
                               getPosParameters,
                               null,
                               SetPosMethod,
                               placingParameters,
                               titleOfProgress);
        }

        public override int MarkObjects(List<ObjIdWithMarkers> objIdsWithMarkers,
                                        GetMarkersPosInCurObj GetPosMethod,
                                        bool displayProgress,
                                        bool autoReplaceIfPossible,
                                        string titleOfProgress)
        {
            // Per-object positions with default placement; these per-object overloads are the only
            // list-based ones that can auto-replace.
            return MarkObjects(objIdsWithMarkers,
                               displayProgress,
                               GetPosMethod,
                               null,
                               null,
                               null,
                               null,
                               null,
                               autoReplaceIfPossible,
                               titleOfProgress);
        }

        public override int MarkObjects_Adv(List<ObjIdWithMarkers> objIdsWithMarkers,
                                            GetMarkersPosInCurObj_Adv GetPosMethod,
                                            bool displayProgress,
                                            List<object> getPosParameters,
                                            bool autoReplaceIfPossible,
                                            string titleOfProgress)
        {
            // Advanced per-object delegate with its parameters, default placement and optional
            // auto-replace.
            return MarkObjects(objIdsWithMarkers,
                               displayProgress,
                               null,
                               GetPosMethod,
                               getPosParameters,
                               null,
                               null,
                               null,
                               autoReplaceIfPossible,
                               titleOfProgress);
        }

        public override int MarkObjects(List<ObjIdWithMarkers> objIdsWithMarkers,
                                        GetMarkersPosInCurObj GetPosMethod,
                                        bool displayProgress,
                                        PlaceMarkers SetPosMethod,
                                        bool autoReplaceIfPossible,
                                        string titleOfProgress)
        {
            // Per-object positions, a plain placing delegate and optional auto-replace.
            return MarkObjects(objIdsWithMarkers,
                               displayProgress,
                               GetPosMethod,
                               null,
                               null,
                               SetPosMethod,
                               null,
                               null,
                               autoReplaceIfPossible,
                               titleOfProgress);
        }

        public override int MarkObjects_Adv(List<ObjIdWithMarkers> objIdsWithMarkers,
                                            GetMarkersPosInCurObj_Adv GetPosMethod,
                                            bool displayProgress,
                                            List<object> getPosParameters,
                                            PlaceMarkers SetPosMethod,
                                            bool autoReplaceIfPossible,
                                            string titleOfProgress)
        {
            // Advanced per-object positions with a plain placing delegate.
            return MarkObjects(objIdsWithMarkers,
                               displayProgress,
                               null,
                               GetPosMethod,
                               getPosParameters,
                               SetPosMethod,
                               null,
                               null,
                               autoReplaceIfPossible,
                               titleOfProgress);
        }

        public override int MarkObjects_Adv(List<ObjIdWithMarkers> objIdsWithMarkers,
                                            GetMarkersPosInCurObj GetPosMethod,
                                            bool displayProgress,
                                            PlaceMarkers_Adv SetPosMethod,
                                            List<object> placingParameters,
                                            bool autoReplaceIfPossible,
                                            string titleOfProgress)
        {
            // Plain per-object positions with an advanced placing delegate and its parameters.
            return MarkObjects(objIdsWithMarkers,
                               displayProgress,
                               GetPosMethod,
                               null,
                               null,
                               null,
                               SetPosMethod,
                               placingParameters,
                               autoReplaceIfPossible,
                               titleOfProgress);
        }

        public override int MarkObjects_Adv(List<ObjIdWithMarkers> objIdsWithMarkers,
                                            GetMarkersPosInCurObj_Adv GetPosMethod,
                                            bool displayProgress,
                                            List<object> getPosParameters,
                                            PlaceMarkers_Adv SetPosMethod,
                                            List<object> placingParameters,
                                            bool autoReplaceIfPossible,
                                            string titleOfProgress)
        {
            // Advanced delegates for both stages; every argument of the per-object pipeline is
            // supplied.
            return MarkObjects(objIdsWithMarkers,
                               displayProgress,
                               null,
                               GetPosMethod,
                               getPosParameters,
                               null,
                               SetPosMethod,
                               placingParameters,
                               autoReplaceIfPossible,
                               titleOfProgress);
        }

        #endregion Mark objects with returning list of positions

        #endregion Mark objects methods 

        #region Serializing marking rules

        /// <summary>
        /// Устанавливает правило размещения маркеров для класса объектов с указанныйм идентификатором
        /// </summary>
        /// <param name="objectClassId">Идентификатор класса объектов</param>
        /// <param name="markerPosition">Позиция маркера</param>
        public override void SetMarkingRuleForClassId(Guid objectClassId, MarkingSimpleRule markerPosition)
        {
            // A class id that is already present has its rule overwritten in place, so each id
            // appears at most once and the two lists stay aligned.
            for (int i = 0; i < _classIds.Count; i++)
            {
                if (_classIds[i] == objectClassId)
                {
                    _markingRules[i] = markerPosition;
                    return;
                }
            }
            // A new class id and its rule are appended together, so both lists grow to the same
            // index.
            _classIds.Add(objectClassId);
            _markingRules.Add(markerPosition);
        }

        /// <summary>
        /// Возвращает правило размещения маркера для класса объекта с указанным идентификатором
        /// </summary>
        /// <param name="objectClassId">Идентификатор класса объекта</param>
        /// <returns>Позиция размещения маркера</returns>
        public override MarkingSimpleRule GetMarkingRuleForClassId(Guid objectClassId)
        {
            // Linear search over the parallel lists; cost grows with the number of registered
            // classes.
            for (int i = 0; i < _classIds.Count; i++)
            {
                if (_classIds[i] == objectClassId)
                {
                    return _markingRules[i];
                }
            }
            // An unknown class returns None, which GetPoint treats as the default "above center"
            // placement.
            return MarkingSimpleRule.None;
        }

        #endregion Serializing marking rules
		
    }
}
