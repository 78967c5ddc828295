/*
 * Defines the abstract base for marker-placing services: concrete services implement the abstract
 * MarkObject and MarkObjects overloads, and static helpers choose among them and move marker text
 * groups that overlap. MarkObjectsWithPattern reads the position and placing delegates from a
 * pattern and forwards to the one overload whose parameter types match. The ReplaceMarkersGroups
 * overloads assign text positions and build one bounding block per object. They then pass those
 * blocks to a shared pairwise pass that shifts the positions of overlapping groups. Progress goes
 * through the protected _progressForm field, which may be null; the static helpers tick it through
 * the context service they receive.
 */
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.DataServices;
using Pelvira.Symbols;
using Renlelia.TableToDocsShapers;
using Renlelia;
using System;
using System.Windows.Forms;
using System.Collections.Generic;

namespace Renlelia.McsObjectsMarking
{
    /// <summary>
    /// Derives from McsDbElementProvider, so the static database lookups of that class are
    /// reachable from concrete marking services as inherited members.
    /// </summary>
    public abstract class IMcsMarkingService : McsDbElementProvider
    {
        # region Вспомогательные функции ( прогрессбар )
		/// <summary>
		/// Null unless a subclass assigns a form; every progress member below checks it first, so a
		/// service runs without visible progress when it stays null.
		/// </summary>
		protected Renlelia.TableToDocsShapers.ProgressForm _progressForm = null;

		/// <summary>
		/// Prepares the form for a new stage: it sets status and title, puts the position back to 0
		/// and sets the range 0..maxValue. Returns false and changes nothing when there is no form,
		/// so callers can tell whether progress is being shown.
		/// </summary>
		protected bool SetStatus( string status, int maxValue, string title )
		{
			if ( _progressForm != null )
			{
				_progressForm.SetStatus( status );
				_progressForm.SetTitle( title );
                _progressForm.SetPosition(0);
				_progressForm.SetMinMax( 0, maxValue );
                // Pumps pending window messages so the form can repaint before the caller
                // continues with its work.
                Application.DoEvents();
                return true;
			}
            return false;
		}

        public void SetPosition(int position)
        {
            // A position equal to or above the current maximum is ignored, not clamped; with a
            // range 0..10, SetPosition(10) leaves the bar where it was.
            if ((_progressForm != null) && (position < _progressForm.GetMax()))
                _progressForm.SetPosition(position);
        }

        public void SetMax(int max)
        {
            // Keeps the minimum at 0; unlike SetStatus, this does not reset the current position.
            if (_progressForm != null)
                _progressForm.SetMinMax(0, max);
        }

        public int GetPosition()
        {
            if (_progressForm != null)
                return _progressForm.GetPosition();
            // -1 means no form is attached, so callers must check for it before using the value as
            // a position.
            return -1;
        }

        public void IncreasePosition()
        {
            // Steps by one only while below the maximum, so extra ticks past the end are dropped
            // instead of pushing the bar beyond its range.
            if ((_progressForm != null) && (_progressForm.GetPosition() < _progressForm.GetMax()))
                _progressForm.IncreasePosition();
        }

        public void IncreasePosition(int inc)
        {
            // Unlike SetPosition, reaching exactly the maximum is allowed: at position 8 of 10, an
            // increment of 2 applies, while an increment of 3 is dropped entirely rather than
            // partly applied.
            if ((_progressForm != null) && ((_progressForm.GetPosition()+inc) <= _progressForm.GetMax()))
                _progressForm.IncreasePosition(inc);
        }


        public int GetMax()
        {
            if ( _progressForm!= null)
                return _progressForm.GetMax();
            // Same -1 convention as GetPosition when no form is attached.
            return -1;
        }
        #endregion

        /// <summary>
        /// Расставляет маркеры метод_1 по образцу @marker, согласно критерию @markerRule
        /// </summary>
        /// <param name="objectId"> Идентификатор объекта </param>
        /// <param name="marker"> Маркер, которым помечают объект </param>
        /// <param name="markerRule"> Критерий размещения маркера </param>
        /// <returns> true в случае успеха, false в ином </returns>
        abstract public bool MarkObject(McObjectId objectId, McEntity marker, MarkingSimpleRule markerRule);

        /// <summary>
        /// Расставляет маркеры метод_2 по образцу @marker, согласно критерию @markerRule
        /// </summary>
        /// <param name="objectId"> Идентификатор объекта </param>
        /// <param name="marker"> Маркер, которым помечают объект </param>
        /// <param name="markerRule"> Критерий размещения маркера </param>
        /// <returns> true в случае успеха, false в ином </returns>
        abstract public bool MarkObject(McObjectId objectId, McEntity marker, Point3d markerRule);

        /// <summary>
        /// Расставляет маркеры метод_3 по образцу @marker, согласно критерию @markerRuleConnectTo и @markerRuleTextPosition
        /// </summary>
        /// <param name="objectId"> Идентификатор объекта </param>
        /// <param name="marker"> Маркер, которым помечают объект </param>
        /// <param name="markerRuleConnectTo"> Критерий размещения точки привязки маркера </param>
        /// <param name="markerRuleTextPosition"> критерий размещения текста маркера</param>
        /// <returns> true в случае успеха, false в ином </returns>
        abstract public bool MarkObject(McObjectId objectId, McEntity marker,
            MarkingSimpleRule markerRuleConnectTo, MarkingSimpleRule markerRuleTextPosition);

        /// <summary>
        /// Расставляет маркеры метод_4 по образцу @marker, согласно критерию @markerRuleConnectTo и @markerRuleTextPosition
        /// </summary>
        /// <param name="objectId"> Идентификатор объекта </param>
        /// <param name="marker"> Маркер, которым помечают объект </param>
        /// <param name="markerRuleConnectTo"> Критерий размещения точки привязки маркера </param>
        /// <param name="markerRuleTextPosition"> критерий размещения текста маркера</param>
        /// <returns> true в случае успеха, false в ином </returns>
        abstract public bool MarkObject(McObjectId objectId, McEntity marker,
            Point3d markerRuleConnectTo, Point3d markerRuleTextPosition);

        abstract public int MarkObjects( McObjectId[]  objectsIds, McEntity marker,
            MarkingSimpleRule defaultMarkerRule, bool useSpecifiedMarkerRules, bool displayProgress, bool autoReplaceIfPossible, string titleOfProgress );

        /// <summary>
        /// This setter and GetMarkingRuleForClassId below form a pair keyed by a class Guid; where
        /// the rules are stored is left to implementations.
        /// </summary>
        abstract public void SetMarkingRuleForClassId(Guid objectClassId, MarkingSimpleRule markerPosition);

        abstract public MarkingSimpleRule GetMarkingRuleForClassId(Guid objectClassId);

        // Расставляет маркеры метод_1 на объектов, маркеры которых указаны в @objIdsWithMarkers
        abstract public int MarkObjects(List<ObjIdWithMarkers> objIdsWithMarkers,
            GetMarkersPosInCurObj GetPosMethod, bool displayProgress, bool autoReplaceIfPossible, string titleOfProgress);

        // Расставляет маркеры метод_2 на объектов, маркеры которых указаны в @objIdsWithMarkers
        abstract public int MarkObjects_Adv(List<ObjIdWithMarkers> objIdsWithMarkers,
            GetMarkersPosInCurObj_Adv GetPosMethod, bool displayProgress, List<object> getPosParameters, bool autoReplaceIfPossible, string titleOfProgress);

        // Расставляет маркеры метод_3 на объектов, маркеры которых указаны в @objIdsWithMarkers
        abstract public int MarkObjects(List<ObjIdWithMarkers> objIdsWithMarkers,
           GetMarkersPosInCurObj GetPosMethod, bool displayProgress, PlaceMarkers SetPosMethod, bool autoReplaceIfPossible, string titleOfProgress);

        // Расставляет маркеры метод_4 на объектов, маркеры которых указаны в @objIdsWithMarkers
        abstract public int MarkObjects_Adv(List<ObjIdWithMarkers> objIdsWithMarkers,
           GetMarkersPosInCurObj_Adv GetPosMethod, bool displayProgress, List<object> getPosParameters, PlaceMarkers SetPosMethod, bool autoReplaceIfPossible, string titleOfProgress);

        // Расставляет маркеры метод_5 на объектов, маркеры которых указаны в @objIdsWithMarkers
        abstract public int MarkObjects_Adv(List<ObjIdWithMarkers> objIdsWithMarkers,
            GetMarkersPosInCurObj GetPosMethod, bool displayProgress, PlaceMarkers_Adv SetPosMethod, List<object> placingParameters, bool autoReplaceIfPossible, string titleOfProgress);

        // Расставляет маркеры метод_6 на объектов, маркеры которых указаны в @objIdsWithMarkers
        abstract public int MarkObjects_Adv(List<ObjIdWithMarkers> objIdsWithMarkers,
            GetMarkersPosInCurObj_Adv GetPosMethod, bool displayProgress, List<object> getPosParameters, PlaceMarkers_Adv SetPosMethod, List<object> placingParameters, bool autoReplaceIfPossible, string titleOfProgress);

        /// <summary>
        ///
        ///         Расстановка маркеров метод_7
        ///
        /// </summary>
        abstract public int MarkObjects(List<ObjIdWithMarkers> objIdsWithMarkers, 
            GetMarkersPosInObjects GetPosMethod, bool displayProgress, string titleOfProgress);

        /// <summary>
        ///
        ///         Расстановка маркеров метод_8
        ///
        /// </summary>
        abstract public int MarkObjects_Adv(List<ObjIdWithMarkers> objIdsWithMarkers, 
            GetMarkersPosInObjects_Adv GetPosMethod, bool displayProgress, List<object> getPosParameters, string titleOfProgress );

        /// <summary>
        ///
        ///         Расстановка маркеров метод_9
        ///
        /// </summary>
        abstract public int MarkObjects(List<ObjIdWithMarkers> objIdsWithMarkers, 
            GetMarkersPosInObjects GetPosMethod, bool displayProgress, PlaceMarkers SetPosMethod, string titleOfProgress);

        /// <summary>
        ///
        ///         Расстановка маркеров метод_10
        ///
        /// </summary>
        abstract public int MarkObjects_Adv(List<ObjIdWithMarkers> objIdsWithMarkers, 
            GetMarkersPosInObjects_Adv GetPosMethod, bool displayProgress, List<object> getPosParameters, PlaceMarkers SetPosMethod, string titleOfProgress);

        /// <summary>
        ///
        ///         Расстановка маркеров метод_11
        ///
        /// </summary>
        abstract public int MarkObjects_Adv(List<ObjIdWithMarkers> objIdsWithMarkers, 
            GetMarkersPosInObjects GetPosMethod, bool displayProgress, PlaceMarkers_Adv SetPosMethod, List<object> placingParameters, string titleOfProgress);

        /// <summary>
        ///
        ///         Расстановка маркеров метод_12
        ///
        /// </summary>
        abstract public int MarkObjects_Adv(List<ObjIdWithMarkers> objIdsWithMarkers, 
            GetMarkersPosInObjects_Adv GetPosMethod, bool displayProgress, List<object> getPosParameters, PlaceMarkers_Adv SetPosMethod, List<object> placingParameters, string titleOfProgress);


        abstract public int MarkObject(McObjectId objectId, IList<long> templates, IList<McObjectId> markerIds);


        /// <summary>
        /// Расстановка маркеров согласно шаблону
        /// </summary>
        static public int MarkObjectsWithPattern(IMcsMarkerPlacingPattern pattern, 
            IMcsMarkingService service, List<ObjIdWithMarkers> objectsWithMarkers, bool displayProgress, string titleOfProgress)
        {
            // Any missing input or an empty list yields 0 without calling the service, which is
            // the same value returned for an unmatched delegate combination below.
            if (pattern == null)
                return 0;


            if (service == null)
                return 0;

            if (objectsWithMarkers == null)
                return 0;

            if (objectsWithMarkers.Count == 0)
                return 0;

            // Both delegates come back typed as object, so the overload is chosen at run time by
            // testing their delegate types; a null place method selects the overloads that have no
            // placing step.
            object GetPosMethodPattern = pattern.GetGetPosMethod();
            object PlaceMethodPattern = pattern.GetPlaceMethod();

            // The GetMarkersPosInObjects kinds (methods 7 to 12) receive no AutoReplaceIfPossible
            // flag, while the GetMarkersPosInCurObj kinds further down (methods 1 to 6) pass
            // pattern.AutoReplaceIfPossible. In every branch an _Adv position delegate also gets
            // pattern.GetPosParameters, and an _Adv place delegate gets pattern.PlacingParameters.
            if (GetPosMethodPattern is GetMarkersPosInObjects)
            {
                 if (PlaceMethodPattern is PlaceMarkers)//метод_9
                     return service.MarkObjects(objectsWithMarkers, (GetMarkersPosInObjects)GetPosMethodPattern, displayProgress, (PlaceMarkers)PlaceMethodPattern, titleOfProgress);
                 else if (PlaceMethodPattern is PlaceMarkers_Adv)//метод_11
                     return service.MarkObjects_Adv(objectsWithMarkers, (GetMarkersPosInObjects)GetPosMethodPattern, displayProgress, (PlaceMarkers_Adv)PlaceMethodPattern, pattern.PlacingParameters, titleOfProgress);
                 else if (PlaceMethodPattern == null)//метод_7
                     return service.MarkObjects(objectsWithMarkers, (GetMarkersPosInObjects)GetPosMethodPattern, displayProgress, titleOfProgress);
            }
            // Each branch returns directly, so at most one overload is called; a place method of
            // some other delegate type falls out of its block, fails the remaining type tests and
            // ends at the final return 0.
            if (GetPosMethodPattern is GetMarkersPosInObjects_Adv)
            {
                if (PlaceMethodPattern is PlaceMarkers)//метод_10
                    return service.MarkObjects_Adv(objectsWithMarkers, (GetMarkersPosInObjects_Adv)GetPosMethodPattern, displayProgress, pattern.GetPosParameters, (PlaceMarkers)PlaceMethodPattern, titleOfProgress);
                else if (PlaceMethodPattern is PlaceMarkers_Adv)//метод_12
                    return service.MarkObjects_Adv(objectsWithMarkers, (GetMarkersPosInObjects_Adv)GetPosMethodPattern, displayProgress, pattern.GetPosParameters, (PlaceMarkers_Adv)PlaceMethodPattern, pattern.PlacingParameters, titleOfProgress);
                else if (PlaceMethodPattern == null)//метод_8
                    return service.MarkObjects_Adv(objectsWithMarkers, (GetMarkersPosInObjects_Adv)GetPosMethodPattern, displayProgress, pattern.GetPosParameters, titleOfProgress);
            }
            if (GetPosMethodPattern is GetMarkersPosInCurObj)
            {
                if (PlaceMethodPattern is PlaceMarkers)//метод_3
                    return service.MarkObjects(objectsWithMarkers, (GetMarkersPosInCurObj)GetPosMethodPattern, displayProgress, (PlaceMarkers)PlaceMethodPattern, pattern.AutoReplaceIfPossible, titleOfProgress);
                else if (PlaceMethodPattern is PlaceMarkers_Adv)//метод_5
                    return service.MarkObjects_Adv(objectsWithMarkers, (GetMarkersPosInCurObj)GetPosMethodPattern, displayProgress, (PlaceMarkers_Adv)PlaceMethodPattern, pattern.PlacingParameters, pattern.AutoReplaceIfPossible, titleOfProgress);
                else if (PlaceMethodPattern == null)//метод_1
                    return service.MarkObjects(objectsWithMarkers, (GetMarkersPosInCurObj)GetPosMethodPattern, displayProgress, pattern.AutoReplaceIfPossible, titleOfProgress);
            }
            if (GetPosMethodPattern is GetMarkersPosInCurObj_Adv)
            {
                if (PlaceMethodPattern is PlaceMarkers)//метод_4
                    return service.MarkObjects_Adv(objectsWithMarkers, (GetMarkersPosInCurObj_Adv)GetPosMethodPattern, displayProgress, pattern.GetPosParameters, (PlaceMarkers)PlaceMethodPattern, pattern.AutoReplaceIfPossible, titleOfProgress);
                else if (PlaceMethodPattern is PlaceMarkers_Adv)//метод_6
                    return service.MarkObjects_Adv(objectsWithMarkers, (GetMarkersPosInCurObj_Adv)GetPosMethodPattern, displayProgress, pattern.GetPosParameters, (PlaceMarkers_Adv)PlaceMethodPattern, pattern.PlacingParameters,pattern.AutoReplaceIfPossible, titleOfProgress);
                else if (PlaceMethodPattern == null)//метод_2
                    return service.MarkObjects_Adv(objectsWithMarkers, (GetMarkersPosInCurObj_Adv)GetPosMethodPattern, displayProgress, pattern.GetPosParameters, pattern.AutoReplaceIfPossible, titleOfProgress); 
            }

            // Reached when the position method is null or of none of the four delegate types, or
            // when the place method is of an unrecognised type.
            return 0;
        }


        /// <summary>
        /// Groups ids by the ClassID of their objects and keeps categories in the order each class
        /// first appears. For ids of classes A, B, A the result has two categories, A then B, and
        /// the third id is added to A through Add. Null or empty input gives null, not an empty
        /// list.
        /// </summary>
        static public List<ObjCategory> CategorizeObjectsIdsByType( McObjectId[] selectedObjectsIds)
        {
            if (selectedObjectsIds == null)
                return null;

            if (selectedObjectsIds.Length == 0)
                return null;

            List<ObjCategory> returnList = new List<ObjCategory>();

            // The first id starts a category through the ObjCategory constructor and is not loaded
            // here, so its class id is whatever that constructor records.
            ObjCategory tmp = new ObjCategory(selectedObjectsIds[0]);
            returnList.Add(tmp);

            for (int i = 1; i < selectedObjectsIds.Length; i++)
            {
                McObject obj = McObjectManager.GetObject(selectedObjectsIds[i]);
                // Linear search over the categories found so far, so the cost grows with the
                // number of ids times the number of distinct classes.
                for (int j = 0; j < returnList.Count; j++)
                {
                    if (returnList[j].ClassId.Equals(obj.ClassID))
                    {
                        returnList[j].Add(selectedObjectsIds[i],obj);
                        // Clearing obj marks the id as placed, so the check below does not open a
                        // second category for the same class.
                        obj = null;
                        break;
                    }
                }
                if (obj != null)
                {
                    // A new class starts its own category from this id, and later ids of the same
                    // class then match it in the loop above.
                    ObjCategory ttmp = new ObjCategory(selectedObjectsIds[i]);
                    returnList.Add(ttmp);
                }
            }
            return returnList;
        }

        /// <summary>
        /// Универсальный метод для каждого прогресса
        /// </summary>
        static public List<List<AnnotationPos>> ReplaceMarkersGroups(List<ObjWithAnnotations> objWithAnnotations, List<List<AnnotationPos>> placingPoints, IMcsMarkingService context)
        {
            // Null for any missing or empty input. placingPoints must hold a row per object and
            // each row an entry per marker of that object, and every object needs at least one
            // marker because markers[0] seeds its bound.
            if (objWithAnnotations == null)
                return null;

            if (objWithAnnotations.Count == 0)
                return null;

            if (placingPoints == null)
                return null;

            if (placingPoints.Count == 0)
                return null;

            if (context == null)
                return null;

            // The maximum assumes two ticks per object. The actual ticks are one per marker after
            // the first in the merge loop, plus one per object in the shared pass, so 3 objects
            // with 2 markers each give 3 + 3 = 6, matching 3 * 2. With other marker counts the
            // totals differ, and IncreasePosition ignores ticks beyond the maximum.
            context.SetMax(objWithAnnotations.Count * 2);

            for (int i = 0; i < objWithAnnotations.Count; i++)
            {
                // Text positions are set before TextBounds is read below, so the merged bounds are
                // taken with the markers at the proposed positions.
                for (int j = 0; j < objWithAnnotations[i].markers.Count; j++)
                {
                    objWithAnnotations[i].markers[j].TextPosition = placingPoints[i][j]._textPos;
                }
            }

            List<BoundBlock> mergedMarkersBoundForEveryObj = new List<BoundBlock>();

            // One bound per object, seeded from its first marker; BoundBlock.MergeWith then widens
            // it with each remaining marker.
            for (int j = 0; j < objWithAnnotations.Count; j++)
            {
                mergedMarkersBoundForEveryObj.Add(objWithAnnotations[j].markers[0].TextBounds);
            }
            for (int z = 0; z < objWithAnnotations.Count; z++)
            {
                for (int y = 1; y < objWithAnnotations[z].markers.Count; y++)
                {
                    context.IncreasePosition();
                    mergedMarkersBoundForEveryObj[z] = mergedMarkersBoundForEveryObj[z].MergeWith(objWithAnnotations[z].markers[y].TextBounds);
                }
            }

            // The overlap pass returns the same placingPoints list with rows replaced by adjusted
            // ones. The markers keep the positions assigned above, so applying the result is left
            // to the caller.
            return ReplaceMarkersGroups(mergedMarkersBoundForEveryObj, placingPoints, context);
 
         }

        /// <summary>
        /// Универсальный метод для быстрого прогресса
        /// </summary>
        static public List<AnnotationPos> ReplaceMarkersGroups(List<McDbEntity> objEntities, List<McAnnotation> annotations, List<AnnotationPos> placingPoints, IMcsMarkingService context)
        {
            // Single-annotation variant: annotations[i] belongs to objEntities[i], and objEntities
            // is used only for its count, so annotations and placingPoints must be at least as
            // long.
            if (objEntities == null)
                return null;

            if (objEntities.Count == 0)
                return null;

            if (annotations == null)
                return null;

            if (annotations.Count == 0)
                return null;

            if (placingPoints == null)
                return null;

            if (placingPoints.Count == 0)
                return null;

            if (context == null)
                return null;

            // One tick per object, which matches the single tick the shared pass makes per entry.
            context.SetMax(objEntities.Count);
            
            for (int i = 0; i < objEntities.Count; i++)
            {
                annotations[i].TextPosition = placingPoints[i]._textPos;
            }

            List<BoundBlock> mergedMarkersBoundForEveryObj = new List<BoundBlock>();

            for (int j = 0; j < objEntities.Count; j++)
            {
                mergedMarkersBoundForEveryObj.Add(annotations[j].TextBounds);
            }


            // Each point is wrapped in a one-element row so the shared pass can be reused, and
            // FromDoubleListToListPoints flattens the rows back by taking element 0.
            List<List<AnnotationPos>> placingPointsNew = new List<List<AnnotationPos>>();
            for (int j = 0; j < objEntities.Count; j++)
            {
                placingPointsNew.Add(new List<AnnotationPos>());
                placingPointsNew[j].Add(placingPoints[j]);
            }

            return IMcsMarkingService.FromDoubleListToListPoints(ReplaceMarkersGroups(mergedMarkersBoundForEveryObj, placingPointsNew, context));
        }

        /// <summary>
        /// Moves overlapping groups apart: each object's bound is tested against every other
        /// object's bound. On overlap, McsMarkersPositionsBaseMethods.ChangeBoundsDisplacement
        /// returns new rows for both. The bounds list is only read, so later tests still use the
        /// original bounds even after positions moved. Each overlapping pair is handled twice, once
        /// from each side with the arguments swapped, and the second call receives the rows the
        /// first one produced.
        /// </summary>
        static protected List<List<AnnotationPos>> ReplaceMarkersGroups(List<BoundBlock> mergedMarkersBoundForEveryObj, List<List<AnnotationPos>> placingPoints, IMcsMarkingService context)
        { 
            for (int i = 0; i < mergedMarkersBoundForEveryObj.Count; i++)
            {
                context.IncreasePosition();
                for (int j = 0; j < i; j++)
                {
                    // The displacement step runs only when IsDisjoint returns false for the pair.
                    if (!mergedMarkersBoundForEveryObj[i].IsDisjoint(mergedMarkersBoundForEveryObj[j]))
                    {
                        BoundBlock newBound = mergedMarkersBoundForEveryObj[i];
                        BoundBlock currRecordedPoint = mergedMarkersBoundForEveryObj[j];
                        List<AnnotationPos>[] lP = McsMarkersPositionsBaseMethods.ChangeBoundsDisplacement(newBound, currRecordedPoint, placingPoints[i], placingPoints[j]);
                        // Anything other than a two-element array leaves both rows untouched, so a
                        // null result just skips that pair.
                        if (lP != null && lP.Length == 2)
                        {
                            placingPoints[i] = lP[0];
                            placingPoints[j] = lP[1];
                        }
                    }
                }
                // Indices after i; together with the loop above, this covers every index except i
                // itself.
                for (int j = i + 1; j < mergedMarkersBoundForEveryObj.Count; j++)
                {
                    if (!mergedMarkersBoundForEveryObj[i].IsDisjoint(mergedMarkersBoundForEveryObj[j]))
                    {
                        BoundBlock newBound = mergedMarkersBoundForEveryObj[i];
                        BoundBlock currRecordedPoint = mergedMarkersBoundForEveryObj[j];
                        List<AnnotationPos>[] lP = McsMarkersPositionsBaseMethods.ChangeBoundsDisplacement(newBound, currRecordedPoint, placingPoints[i], placingPoints[j]);
                        if (lP != null && lP.Length == 2)
                        {
                            placingPoints[i] = lP[0];
                            placingPoints[j] = lP[1];
                        }
                    }
                }
            }

            return placingPoints;
        }

        /// <summary>
        /// Keeps only the first entry of each row, which fits rows built with one entry each; an
        /// empty row makes the indexing throw.
        /// </summary>
        static protected List<AnnotationPos> FromDoubleListToListPoints(List<List<AnnotationPos>> placingPoints)
        {
            List<AnnotationPos> returnList = new List<AnnotationPos>();

            for (int i = 0; i < placingPoints.Count; i++)
            {
                returnList.Add(placingPoints[i][0]);
            }

            return returnList;
        }
    }
}
