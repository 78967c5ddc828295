/*
 * Runs geometric and attribute checks on IFC model items with the NetC3D kernel and records the
 * findings as JsReportCheck entries in a JsReport. Most public Check methods create one
 * JsReportCheck and build one Action for each unordered pair of items with different IfcGlobalId.
 * They run the actions with Parallel.Invoke, and each action adds its entry under a lock on the
 * check's Entries. The private helpers project mesh points onto a plane, turn them into 2D shapes,
 * and index those shapes on an integer grid of regions. Other helpers compute shell and box
 * distances, convert IfcMesh data to MbMesh grids, and build ModelItem dictionaries from IfcItems.
 */
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Bim;
using NetC3D;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using McBimChecking.C3DNetWrapper.CheckReport;
using McBimChecking.C3DNetWrapper.Projection;
using System.Text.RegularExpressions;
using Math = System.Math;


namespace McBimChecking.C3DNetWrapper
{
    /// <summary>
    /// The class has no fields, so calls share nothing here beyond the report, items and solids
    /// passed in. Several methods mutate those arguments, such as the shell closed flag or the
    /// point arrays.
    /// </summary>
    public static class Methods
    {
        #region Проверка на расстояния

        #region Проверка на минимальное расстояние между двумя группами объектов

        /// <summary>
        /// Функция проверки минимального расстояния между объектами двух групп
        /// </summary>
        /// <param name="report">Объект отчета, в который будет сформирован результат проверки</param>
        /// <param name="name">Имя проверки, будет записано в отчет</param>
        /// <param name="itemsLeft">Первая группа объектов</param>
        /// <param name="itemsRight">Вторая группа объектов</param>
        /// <param name="minValidDistance">Минимальное допустимое расстояние</param>
        /// <param name="tolerance">Допуск для проверки совпадения координат</param>
        public static void CheckMinDistance(JsReport report, string name, List<ModelItem> itemsLeft, List<ModelItem> itemsRight,
            double minValidDistance, double tolerance)
        {
            // The check is created before the pair loop so that every pair action can add entries
            // to it through IsDistanceBetweenObjectsValidToMinDistance. It is added to the report
            // only after all pairs have finished.
            JsReportCheck checkMinValidDistance = new JsReportCheck(name, "Проверка на минимальное расстояние");
            List<Action> actions = new List<Action>();
            // The set holds both concatenation orders of each queued pair. For ids "A" and "B",
            // both "AB" and "BA" are stored, so when the same two items meet again in swapped
            // roles the pair is not queued a second time.
            HashSet<string> actionsHash = new HashSet<string>();
            for (int leftInd = 0; leftInd < itemsLeft.Count; leftInd++)
            {
                ModelItem itemLeft = itemsLeft[leftInd];
                for (int rightInd = 0; rightInd < itemsRight.Count; rightInd++)
                {
                    ModelItem itemRight = itemsRight[rightInd];
                    // An item is never compared with itself. When both lists hold the same
                    // objects, each unordered pair is queued exactly once, not twice.
                    if (itemLeft.IfcGlobalId != itemRight.IfcGlobalId &&
                        !actionsHash.Contains(itemLeft.IfcGlobalId + itemRight.IfcGlobalId) &&
                        !actionsHash.Contains(itemRight.IfcGlobalId + itemLeft.IfcGlobalId))
                    {
                        // itemLeft and itemRight are declared inside the loop bodies, so each
                        // delegate captures its own pair rather than the last values of the loop.
                        actions.Add(delegate
                        {
                            // Passing true makes each recorded entry also carry the exact shell
                            // distance in Output, and not just the limit.
                            IsDistanceBetweenObjectsValidToMinDistance(itemLeft, itemRight,
                                minValidDistance, checkMinValidDistance, true, tolerance);
                        });
                        actionsHash.Add(itemLeft.IfcGlobalId + itemRight.IfcGlobalId);
                        actionsHash.Add(itemRight.IfcGlobalId + itemLeft.IfcGlobalId);
                    }
                }
            }
            // The parallel run is bracketed by ParallelRegion enter and exit calls. New kernel
            // work for these pairs should stay between them.
            ParallelRegion.EnterParallelRegion();
            // Parallel.Invoke returns only after every pair action has finished, so the check is
            // complete when it is added to the report below.
            System.Threading.Tasks.Parallel.Invoke(actions.ToArray());
            ParallelRegion.ExitParallelRegion();
            // The check is added even when no pair violates the limit. An empty Entries list then
            // stands for no findings.
            report.Checks.Add(checkMinValidDistance);
        }

        #endregion
        #region Проверка на максимальное расстояние между двумя группами объектов

        /// <summary>
        /// Функция проверки максимального расстояния между объектами двух групп
        /// </summary>
        /// <param name="report">Объект отчета, в который будет сформирован результат проверки</param>
        /// <param name="name">Имя проверки, будет записано в отчет</param>
        /// <param name="itemsLeft">Первая группа объектов</param>
        /// <param name="itemsRight">Вторая группа объектов</param>
        /// <param name="maxValidDistance">Максимальное допустимое расстояние</param>
        /// <param name="tolerance">Допуск для проверки совпадения координат</param>
        public static void CheckMaxDistance(JsReport report, string name, List<ModelItem> itemsLeft, List<ModelItem> itemsRight,
            double maxValidDistance, double tolerance)
        {
            // Built the same way as the minimum-distance check. Only the pair test differs: it
            // records pairs that are farther apart than maxValidDistance.
            JsReportCheck checkMaxValidDistance = new JsReportCheck(name, "Проверка на максимальное расстояние");
            List<Action> actions = new List<Action>();
            HashSet<string> actionsHash = new HashSet<string>();
            for (int leftInd = 0; leftInd < itemsLeft.Count; leftInd++)
            {
                ModelItem itemLeft = itemsLeft[leftInd];
                for (int rightInd = 0; rightInd < itemsRight.Count; rightInd++)
                {
                    ModelItem itemRight = itemsRight[rightInd];
                    if (itemLeft.IfcGlobalId != itemRight.IfcGlobalId &&
                        !actionsHash.Contains(itemLeft.IfcGlobalId + itemRight.IfcGlobalId) &&
                        !actionsHash.Contains(itemRight.IfcGlobalId + itemLeft.IfcGlobalId))
                    {
                        actions.Add(delegate
                        {
                            // Each action reports through
                            // IsDistanceBetweenObjectsValidToMaxDistance, which locks the shared
                            // Entries list itself before adding.
                            IsDistanceBetweenObjectsValidToMaxDistance(itemLeft, itemRight,
                                maxValidDistance, checkMaxValidDistance, true, tolerance);
                        });
                        actionsHash.Add(itemLeft.IfcGlobalId + itemRight.IfcGlobalId);
                        actionsHash.Add(itemRight.IfcGlobalId + itemLeft.IfcGlobalId);
                    }
                }
            }
            ParallelRegion.EnterParallelRegion();
            System.Threading.Tasks.Parallel.Invoke(actions.ToArray());
            ParallelRegion.ExitParallelRegion();
            report.Checks.Add(checkMaxValidDistance);
        }

        #endregion

        #endregion

        #region Проверки на коллизии

        #region Проверка проекций группы объектов на коллизии

        /// <summary>
        /// Функция проверки принадлежности точки линии
        /// </summary>
        /// <param name="report">Объект отчета, в который будет сформирован результат проверки</param>
        /// <param name="name">Имя проверки, будет записано в отчет</param>
        /// <param name="tolerance">Точность, определяющая попадание точки на линию</param>
        /// <returns>true - точка принадлежит линии</returns>
        public static bool CheckPointOnLine(JsReport report, string name, double pointX, double pointY, double pointZ,
            double lineStartX, double lineStartY, double lineStartZ, double lineEndX, double lineEndY, double lineEndZ,
            double tolerance)
        {
            // The result is added to the report as a single entry whose text is "True" or "False",
            // and the same bool is returned to the caller.
            JsReportCheck result = new JsReportCheck(name, "Проверка принадлежности точки линии");

            // The point lies on the segment exactly when its distances to both ends add up to the
            // segment length. For a segment from (0,0,0) to (10,0,0), the point (5,0,0) gives
            // 5+5=10, which matches. The point (5,1,0) gives about 5.099+5.099=10.198, which does
            // not.
            double lineLength = Math.Sqrt(Math.Pow(lineEndX - lineStartX, 2) + Math.Pow(lineEndY - lineStartY, 2) +
                Math.Pow(lineEndZ - lineStartZ, 2));

            double lengthStartPoint = Math.Sqrt(Math.Pow(pointX - lineStartX, 2) + Math.Pow(pointY - lineStartY, 2) +
                Math.Pow(pointZ - lineStartZ, 2));
            double lengthEndPoint = Math.Sqrt(Math.Pow(lineEndX - pointX, 2) + Math.Pow(lineEndY - pointY, 2) +
                Math.Pow(lineEndZ - pointZ, 2));
            double sumLengthPoints = lengthStartPoint + lengthEndPoint;

            // Both sums are rounded to as many decimals as the tolerance has written out. A
            // tolerance of 0.01 prints as "0.01", has two decimals, and so rounds both lengths to
            // two places. A whole-number tolerance such as 1 skips the rounding.
            if (tolerance - (int)tolerance > 0)
            {
                string sep = ".";
                // A fixed "." separator makes the split independent of the current culture. A
                // culture that prints "0,01" would otherwise leave a single part and skip the
                // rounding.
                NumberFormatInfo numberFormatInfo = new NumberFormatInfo();
                numberFormatInfo.NumberDecimalSeparator = sep;
                string[] parts = tolerance.ToString(numberFormatInfo).Split(new[] { sep }, StringSplitOptions.None);
                // Only a plain "whole.fraction" form gives two parts. A value printed in exponent
                // form such as "1E-05" has no dot, so it skips the rounding.
                if (parts != null && parts.Length == 2)
                {
                    int countDecimalSymbols = parts[1].Length;
                    lineLength = Math.Round(lineLength, countDecimalSymbols);
                    sumLengthPoints = Math.Round(sumLengthPoints, countDecimalSymbols);
                }
            }

            // The rounded length and the rounded sum of the two point distances are compared with
            // the caller's tolerance.
            bool check = Util.FEQ(lineLength, sumLengthPoints, tolerance);

            JsReportCheckEntry entry = new JsReportCheckEntry(check.ToString(), null, null);
            result.Entries.Add(entry);
            report.Checks.Add(result);
            return check;
        }

        /// <summary>
        /// Функция проверки геометрии объектов на наличие коллизий с помощью MbCollisionDetectionUtility
        /// </summary>
        /// <param name="itemsLeft">Первая группа объектов</param>
        /// <param name="itemsRight">Вторая группа объектов</param>
        public static void CheckCollisionForIfcItemsBySolids(JsReport report, string name,
            List<ModelItem> itemsLeft, List<ModelItem> itemsRight)
        {
            // Each pair counts as colliding when the kernel collision utility reports mrCollision
            // for the two item solids. Only colliding pairs get an entry, with the left id in the
            // first list and the right id in the second.
            JsReportCheck checkCollision = new JsReportCheck(name, "Проверка на коллизии по Solid-ам");
            List<Action> actions = new List<Action>();
            HashSet<string> actionsHash = new HashSet<string>();
            // A single identity placement at the origin is shared by all pair actions. The solids
            // are therefore tested where they already are in model coordinates.
            MbPlacement3D placement = new MbPlacement3D(new MbCartPoint3D(0, 0, 0));
            for (int leftInd = 0; leftInd < itemsLeft.Count; leftInd++)
            {
                ModelItem itemLeft = itemsLeft[leftInd];
                for (int rightInd = 0; rightInd < itemsRight.Count; rightInd++)
                {
                    ModelItem itemRight = itemsRight[rightInd];
                    if (itemLeft.IfcGlobalId != itemRight.IfcGlobalId &&
                        !actionsHash.Contains(itemLeft.IfcGlobalId + itemRight.IfcGlobalId) &&
                        !actionsHash.Contains(itemRight.IfcGlobalId + itemLeft.IfcGlobalId))
                    {
                        actions.Add(delegate
                        {
                            // Each action creates its own collision utility, so parallel pairs
                            // share no kernel collision state, only the solids being read.
                            MbCollisionDetectionUtility collision = new MbCollisionDetectionUtility();
                            collision.AddSolid(itemLeft.Solid, placement, null);
                            collision.AddSolid(itemRight.Solid, placement, null);
                            if (collision.CheckCollisions() == MbResultType.mrCollision)
                            {
                                // Entries is a plain list that several actions may append to at
                                // once, so every add goes through this lock.
                                lock (checkCollision.Entries)
                                {
                                    checkCollision.Entries.Add(new JsReportCheckEntry(null,
                                        new List<string>() { itemLeft.IfcGlobalId }, new List<string>() { itemRight.IfcGlobalId }));
                                }
                            }
                        });
                        actionsHash.Add(itemLeft.IfcGlobalId + itemRight.IfcGlobalId);
                        actionsHash.Add(itemRight.IfcGlobalId + itemLeft.IfcGlobalId);
                    }
                }
            }
            // All pair tests run here in parallel. The check reaches the report only after they
            // have all completed.
            System.Threading.Tasks.Parallel.Invoke(actions.ToArray());
            report.Checks.Add(checkCollision);
        }

        /// <summary>
        /// Функция проверки полигональных сеток объектов на наличие коллизий с помощью MbCollisionDetectionUtility
        /// </summary>
        /// <param name="itemsLeft">Первая группа объектов</param>
        /// <param name="itemsRight">Вторая группа объектов</param>
        public static void CheckCollisionForIfcItemsByMeshes(JsReport report, string name,
            List<ModelItem> itemsLeft, List<ModelItem> itemsRight)
        {
            // Works like the solid-based collision check, but it feeds each item's Mesh to the
            // collision utility instead of its Solid.
            JsReportCheck checkCollision = new JsReportCheck(name, "Проверка на коллизии по полигональным сеткам");

            List<Action> actions = new List<Action>();
            HashSet<string> actionsHash = new HashSet<string>();
            MbPlacement3D placement = new MbPlacement3D(new MbCartPoint3D(0, 0, 0));
            for (int leftInd = 0; leftInd < itemsLeft.Count; leftInd++)
            {
                ModelItem itemLeft = itemsLeft[leftInd];
                for (int rightInd = 0; rightInd < itemsRight.Count; rightInd++)
                {
                    ModelItem itemRight = itemsRight[rightInd];
                    if (itemLeft.IfcGlobalId != itemRight.IfcGlobalId &&
                        !actionsHash.Contains(itemLeft.IfcGlobalId + itemRight.IfcGlobalId) &&
                        !actionsHash.Contains(itemRight.IfcGlobalId + itemLeft.IfcGlobalId))
                    {
                        actions.Add(delegate
                        {
                            MbCollisionDetectionUtility collision = new MbCollisionDetectionUtility();
                            // The pair is tested as two meshes placed at the origin. A result
                            // other than mrCollision leaves no entry.
                            collision.AddMesh(itemLeft.Mesh, placement, null);
                            collision.AddMesh(itemRight.Mesh, placement, null);
                            if (collision.CheckCollisions() == MbResultType.mrCollision)
                            {
                                lock (checkCollision.Entries)
                                {
                                    checkCollision.Entries.Add(new JsReportCheckEntry(null,
                                        new List<string>() { itemLeft.IfcGlobalId }, new List<string>() { itemRight.IfcGlobalId }));
                                }
                            }
                        });
                        actionsHash.Add(itemLeft.IfcGlobalId + itemRight.IfcGlobalId);
                        actionsHash.Add(itemRight.IfcGlobalId + itemLeft.IfcGlobalId);
                    }
                }
            }
            System.Threading.Tasks.Parallel.Invoke(actions.ToArray());
            report.Checks.Add(checkCollision);
        }

        #endregion

        #region Проверка полного включения объектов в объект пока без учета поворота и с учетом поворота

        /// <summary>
        /// Функция проверки того, что один объект полностью включает в себя группу других объектов без учета поворота
        /// </summary>
        /// <param name="containerItem">Объект, в котором проверяется полное включение объектов</param>
        /// <param name="items">Проверяемые объекты, которые должны быть полностью включены в containerItem</param>
        /// <returns>
        /// false - не все проверяемые объекты включены в контейнер
        /// true - все проверяемые объекты включены в контейнер
        /// null - ошибка
        /// </returns>
        public static bool? CheckIsItemFullyIncludeItems(ModelItem containerItem, List<ModelItem> items, JsReportCheck check = null)
        {
            // The result starts as true, so an empty items list counts as fully included. It
            // becomes false or null only through the kernel results below.
            bool? result = true;

            MbSolid containerSolid = containerItem.Solid;
            List<MbSolid> solids = new List<MbSolid>();
            List<string> containerItemIds = new List<string>();
            foreach (ModelItem item in items)
            {
                solids.Add(item.Solid);
                containerItemIds.Add(item.IfcGlobalId);
            }

            // Setting the shell closed flag changes the container's own solid in place. Later
            // users of containerItem.Solid will see it marked closed.
            if (containerSolid.IsClosed() == false)
            {
                containerSolid.shell.closed = true;
            }
            
            // Each item solid is tested in parallel. state.Break stops new iterations from
            // starting after a decisive result, but iterations that are already running still
            // finish.
            System.Threading.Tasks.Parallel.ForEach(solids, (solid, state) =>
            {
                // The item solid is also marked closed in place before the Boolean operation, just
                // like the container.
                if (solid.IsClosed() == false)
                {
                    solid.shell.closed = true;
                }
                // SubtractObject takes the Boolean difference of the item solid minus the
                // container solid. It works on copies, and only the status code is kept.
                MbResultType maybeResultType = SubtractObject(solid, containerSolid);
                // A status of mrSuccess or mrNewSolidIsEmpty sets the result to false.
                // mrOperationNotDone leaves it unchanged, and any other status turns it into null
                // with a logged error.
                if (maybeResultType == MbResultType.mrSuccess || maybeResultType == MbResultType.mrNewSolidIsEmpty)
                {
                    result = false;
                    state.Break();
                }                
                else if (maybeResultType != MbResultType.mrOperationNotDone)
                {
                    result = null;
                    Log.ErrorMessage($"McBimChecking.C3DNetWrapper.Methods.CheckIsItemFullyIncludeItems() MbResultType error. MbResultType = {maybeResultType}");
                    state.Break();
                }
            });
            // The report entry is optional. The report-taking overload passes its own check here,
            // while direct callers may pass none and use only the return value.
            if (check != null)
            {
                // The entry text is "True", "False", or an empty string when the result is null,
                // because a nullable bool without a value prints as empty. The container id goes
                // in the first list and all item ids in the second.
                JsReportCheckEntry entry = new JsReportCheckEntry(result.ToString(), 
                    new List<string>() { containerItem.IfcGlobalId }, containerItemIds);
                check.Entries.Add(entry);
            }
            return result;
        }

        /// <summary>
        /// Функция проверки того, что один объект полностью включает в себя группу других объектов с учетом поворота
        /// </summary>
        /// <param name="containerItem">Объект, в котором проверяется полное включение объектов</param>
        /// <param name="items">Проверяемые объекты, которые должны быть полностью включены в containerItem</param>
        /// <returns>
        /// false - не все проверяемые объекты включены в контейнер
        /// true - все проверяемые объекты включены в контейнер
        /// null - ошибка
        /// </returns>
        public static bool? CheckIsItemFullyIncludeItems(JsReport report, string name,
            ModelItem containerItem, List<ModelItem> items)
        {
            // Wraps the overload above. It supplies a named check, so the single entry it writes
            // lands in the report.
            JsReportCheck checkIsItemFullyIncludeItems = new JsReportCheck(name, "Проверка на полное включение объектов в объект");
            List<MbSolid> solids = new List<MbSolid>();
            foreach(ModelItem item in items)
            {
                solids.Add(item.Solid);
            }
            // The report gets the check only after the inclusion test has written its one entry
            // into it.
            bool? result = CheckIsItemFullyIncludeItems(containerItem, items, checkIsItemFullyIncludeItems);
            report.Checks.Add(checkIsItemFullyIncludeItems);
            return result;
        }

        #endregion

        #region Проверка коллизий на проекционной плоскости по двум группам объектов

        /// <summary>
        /// Функция проверки проекций объектов на проверочной проекционной плоскости на наличие коллизий
        /// </summary>
        /// <param name="itemsLeft">Первая группа объектов</param>
        /// <param name="itemsRight">Вторая группа объектов</param>
        /// <param name="vPr">Направление проецирования</param>
        /// <param name="tolerance">Допуск для проверки совпадения координат</param>
        public static void CheckCollisionForItemProjections(JsReport report, string name, List<ModelItem> itemsLeft, List<ModelItem> itemsRight,
            MbVector3D vPr, double tolerance)
        {
            // The check is added to the report before any validation, so each early return below
            // still leaves it in the report, just without entries.
            JsReportCheck checkCollision = new JsReportCheck(name, "Проверка проекций на коллизии");
            report.Checks.Add(checkCollision);

            // A projection direction whose three components all pass Util.FEQ against zero with
            // the given tolerance gives nothing to project, so no entries are produced.
            if (Util.FEQ(vPr.x, 0, tolerance) && Util.FEQ(vPr.y, 0, tolerance) && Util.FEQ(vPr.z, 0, tolerance))
            {
                return;
            }
            // The cube grows to the bounding box of every item solid in both groups. Its corners
            // serve as the point that fixes the projection plane.
            MbCube cube = new MbCube();
            List<ModelItem> items = null;
            List<ModelItem> leftItems = new List<ModelItem>();
            List<ModelItem> rightItems = new List<ModelItem>();
            List<ModelItem> thisItems = null;
            // The first pass copies the left items, the second the right items. If either group is
            // empty the method stops, because no pair could collide.
            for (int itemsInd = 0; itemsInd < 2; itemsInd++)
            {
                bool left = itemsInd == 0;
                items = (itemsInd == 0) ? itemsLeft : itemsRight;
                thisItems = left ? leftItems : rightItems;
                foreach (ModelItem item in items)
                {
                    thisItems.Add(item);
                    cube.Union(cube, item.Solid.cube);
                }
                if (thisItems.Any() == false)
                {
                    return;
                }
            }
            // The inverted direction is what gets passed to CreateProjection. The original vPr is
            // still used later to decide which object is nearer.
            MbVector3D normalizedVpr = vPr.Invert();
            MbCartPoint3D pPl = new MbCartPoint3D();
            // Any component of the inverted direction below zero puts the plane point at the
            // maximum corner of the shared box. Otherwise it goes at the minimum corner. For
            // example, a direction of (0,0,-1) selects (xMax,yMax,zMax).
            if (Util.FLT(normalizedVpr.x, 0 , tolerance) || Util.FLT(normalizedVpr.y, 0, tolerance) || Util.FLT(normalizedVpr.z, 0, tolerance))
            {
                pPl.x = cube.xMax;
                pPl.y = cube.yMax;
                pPl.z = cube.zMax;
            }
            else
            {
                pPl.x = cube.xMin;
                pPl.y = cube.yMin;
                pPl.z = cube.zMin;
            }

            List<KeyValuePair<ModelItem, MbSolid>> projectionsLeft = new List<KeyValuePair<ModelItem, MbSolid>>();
            List<KeyValuePair<ModelItem, MbSolid>> projectionsRight = new List<KeyValuePair<ModelItem, MbSolid>>();
            List<KeyValuePair<ModelItem, MbSolid>> thisProjections = null;
            for (int itemsInd = 0; itemsInd < 2; itemsInd++)
            {
                bool left = itemsInd == 0;
                items = (itemsInd == 0) ? leftItems : rightItems;
                thisProjections = (left) ? projectionsLeft : projectionsRight;
                foreach (ModelItem item in items)
                {
                    List<ModelItem> oneItem = new List<ModelItem>();
                    oneItem.Add(item);
                    // Each item is projected on its own, so every projection solid stays linked to
                    // exactly one ModelItem through the key-value pair.
                    MbSolid projection = CreateProjection(oneItem, normalizedVpr, pPl, tolerance);
                    // A single failed projection ends the whole check with no entries, even for
                    // pairs whose projections did succeed.
                    if (projection == null)
                    {
                        return;
                    }
                    thisProjections.Add(new KeyValuePair<ModelItem, MbSolid>(item, projection));
                }
            }
            
            // From here on the pairs are built and deduplicated exactly as in the solid collision
            // check, but the tests run on the projection solids.
            MbPlacement3D placement = new MbPlacement3D(new MbCartPoint3D(0, 0, 0));
            List<Action> actions = new List<Action>();
            HashSet<string> actionsHash = new HashSet<string>();
            for (int leftInd = 0; leftInd < projectionsLeft.Count; leftInd++)
            {
                ModelItem itemLeft = projectionsLeft[leftInd].Key;
                MbSolid projectionLeft = projectionsLeft[leftInd].Value;
                for (int rightInd = 0; rightInd < projectionsRight.Count; rightInd++)
                {
                    ModelItem itemRight = projectionsRight[rightInd].Key;
                    MbSolid projectionRight = projectionsRight[rightInd].Value;
                    if (itemLeft.IfcGlobalId != itemRight.IfcGlobalId &&
                        !actionsHash.Contains(itemLeft.IfcGlobalId + itemRight.IfcGlobalId) &&
                        !actionsHash.Contains(itemRight.IfcGlobalId + itemLeft.IfcGlobalId))
                    {
                        actions.Add(delegate
                        {
                            MbCollisionDetectionUtility collision = new MbCollisionDetectionUtility();
                            // Two projections that collide mean the items overlap when seen along
                            // vPr, even if their solids are apart in depth.
                            collision.AddSolid(projectionLeft, placement, null);
                            collision.AddSolid(projectionRight, placement, null);
                            if (collision.CheckCollisions() == MbResultType.mrCollision)
                            {
                                string nearestItem = string.Empty;
                                // The ordering test uses the original vPr, not the inverted
                                // vector, together with the same tolerance.
                                bool? isLeftItemNearestThanRightItem = IsLeftObjNearestThanRightObjByProjVect(itemLeft, itemRight, vPr, tolerance);
                                if (isLeftItemNearestThanRightItem.HasValue)
                                {
                                    // The entry text tells which side is closer along the
                                    // projection direction. It stays empty when
                                    // IsLeftObjNearestThanRightObjByProjVect cannot decide.
                                    nearestItem = (bool)isLeftItemNearestThanRightItem ? "Left object" : "Right object";
                                }

                                lock (checkCollision.Entries)
                                {
                                    checkCollision.Entries.Add(new JsReportCheckEntry(nearestItem, 
                                        new List<string>() { itemLeft.IfcGlobalId }, new List<string>() { itemRight.IfcGlobalId }));
                                }
                            }
                        });
                        actionsHash.Add(itemLeft.IfcGlobalId + itemRight.IfcGlobalId);
                        actionsHash.Add(itemRight.IfcGlobalId + itemLeft.IfcGlobalId);
                    }
                }
            }
            // The check was already added to the report at the start, so it needs no further step
            // after the parallel run.
            System.Threading.Tasks.Parallel.Invoke(actions.ToArray());
        }

        #endregion

        #endregion

        #region Проверка на полное включение проекций элементов

        /// <summary>
        /// Функция проверки проекций объектов на проверочной проекционной плоскости на полное включение одной группы объектов в проекцию другой группы
        /// </summary>
        /// <param name="containerItems">Объекты-контейнеры</param>
        /// <param name="checkableItems">Проверяемые объекты</param>
        /// <param name="vPr">Направление проецирования</param>
        public static void CheckIsContainerItemsProjectionFullyIncludeCheckableItemsProjection(JsReport report, string name, 
            List<ModelItem> containerItems, List<ModelItem> checkableItems,
            MbVector3D vPr)
        {
            // The check passes when the visible-curve count of the container solids alone equals
            // the count of the checkable solids seen together with shifted copies of the
            // containers.
            JsReportCheck checkIsContainerItemsProjectionFullyIncludeCheckableItemsProjection = 
                new JsReportCheck(name, "Проверка полного включения проекцией всех указанных объектов-контейнеров проекции всех проверяемых объектов");
            report.Checks.Add(checkIsContainerItemsProjectionFullyIncludeCheckableItemsProjection);

            List<string> containerItemsIds = new List<string>();
            List<string> checkableItemsIds = new List<string>();

            // Empty groups, or a direction that is zero within the default tolerance, give a
            // single "False" entry. Both id lists are still empty at that point.
            if (containerItems.Any() == false || checkableItems.Any() == false || (Util.FEQ(vPr.x, 0) && Util.FEQ(vPr.y, 0) && Util.FEQ(vPr.z, 0)))
            {
                checkIsContainerItemsProjectionFullyIncludeCheckableItemsProjection.Entries.Add(
                    new JsReportCheckEntry(false.ToString(), containerItemsIds, checkableItemsIds));
                return;
            }
            bool drawProjection = false;
            // vN is the reversed projection direction scaled to unit length. It serves both as the
            // view axis and as the direction in which the container copies are moved.
            MbVector3D vN = -vPr;
            vN.Normalize();

            List<MbSolid> containerItemSolids = new List<MbSolid>();
            foreach (var item in containerItems)
            {
                containerItemSolids.Add(item.Solid);
                containerItemsIds.Add(item.IfcGlobalId);
            }
            // The first count covers the container solids on their own, seen along vN.
            int containerItemCountVisibleEdgeVestiges = GetProjectionVisibleCurvesCount(containerItemSolids, vN);
            // The same list is cleared and reused for the second scene. The first count has
            // already been taken, so reusing it changes nothing there.
            containerItemSolids.Clear();
            MbCube clearCube = new MbCube();
            foreach (var item in checkableItems)
            {
                containerItemSolids.Add(item.Solid);
                // The box around all checkable solids gives the shift length. Its diagonal is at
                // least as long as the extent of these solids in any direction.
                clearCube.Union(clearCube, item.Solid.cube);
                checkableItemsIds.Add(item.IfcGlobalId);
            }
            double cubeDiag = clearCube.diagonal;
            foreach (var item in containerItems)
            {
                // The containers are duplicated before moving, so the ModelItem solids keep their
                // positions for later checks.
                MbSolid solidClone = item.Solid.Duplicate(new MbRegDuplicate());
                // Each container copy moves by the diagonal along vN. For a unit vN of (0,0,1) and
                // a diagonal of 12, a container copy is raised by 12 in z.
                solidClone.Move(new MbVector3D(vN.x * cubeDiag, vN.y * cubeDiag, vN.z * cubeDiag), new MbRegTransform());
                containerItemSolids.Add(solidClone);
            }

            List<PointF[]> curvePoints = null;
            if (drawProjection)
            {
                curvePoints = new List<PointF[]>();
            }
            // The second count covers the checkable solids together with the moved container
            // copies. curvePoints is only filled when drawProjection is set.
            int countCheckableProjections = GetProjectionVisibleCurvesCount(containerItemSolids, vN, curvePoints);
            if (drawProjection && curvePoints != null)
            {
                Form f = new Form();
                f.Width = Screen.PrimaryScreen.Bounds.Width;
                f.Height = Screen.PrimaryScreen.Bounds.Height;
                f.StartPosition = FormStartPosition.CenterScreen;
                Graphics gr = f.CreateGraphics();
                f.Show();
                bool isFirstCheckedPointCoord = false;
                double maxX = 0, maxY = 0, minX = 0, minY = 0;
                foreach (PointF[] points in curvePoints)
                {
                    foreach (var point in points)
                    {
                        if (isFirstCheckedPointCoord)
                        {
                            if (Util.FGT(point.X, maxX, 0))
                            {
                                maxX = point.X;
                            }
                            if (Util.FGT(point.Y, maxY, 0))
                            {
                                maxY = point.Y;
                            }
                            if (Util.FLT(point.X, minX, 0))
                            {
                                minX = point.X;
                            }
                            if (Util.FLT(point.Y, minY, 0))
                            {
                                minY = point.Y;
                            }
                        }
                        else
                        {
                            maxX = point.X;
                            maxY = point.Y;
                            minX = point.X;
                            minY = point.Y;
                            isFirstCheckedPointCoord = true;
                        }
                    }
                }
                double coef = (maxX - minX) > (maxY - minY) ? Math.Abs(f.Width / (maxX - minX) * 0.5) : Math.Abs(f.Height / (maxY - minY) * 0.5);
                foreach (PointF[] points in curvePoints)
                {
                    for (int i = 0; i < points.Length; i++)
                    {
                        var point = points[i];
                        points[i] = new PointF(20 + (int)((maxX - point.X) * coef),
                            20 + (int)((maxY - point.Y) * coef));
                    }
                    gr.DrawCurve(Pens.Red, points);
                }
            }
            // Equal counts give "True". Any difference gives "False", including a count that went
            // down.
            bool result = containerItemCountVisibleEdgeVestiges == countCheckableProjections;
            checkIsContainerItemsProjectionFullyIncludeCheckableItemsProjection.Entries.Add(new JsReportCheckEntry(result.ToString(), 
                containerItemsIds, checkableItemsIds));
        }

        #endregion

        #region Проверка на дублирование, пересечение с объемом и значения атрибутов

        /// <summary>
        /// Функция проверки объектов группы на дублирование
        /// </summary>
        /// <param name="report">Объект отчета, в который будет сформирован результат проверки</param>
        /// <param name="name">Имя проверки, будет записано в отчет</param>
        /// <param name="items">Проверяемые объекты</param>
        public static void CheckDuplicate(JsReport report, string name, List<ModelItem> items)
        {
            // Two items count as duplicates when they have the same IfcType and their solids'
            // bounding cubes compare as the same with zero tolerance. Their shapes inside the
            // boxes are not compared.
            JsReportCheck checkDuplicate = new JsReportCheck(name, "Проверка на дублирование");
            List<Action> actions = new List<Action>();
            HashSet<string> actionsHash = new HashSet<string>();
            for (int leftInd = 0; leftInd < items.Count; leftInd++)
            {
                ModelItem itemLeft = items[leftInd];
                // The inner index starts after the outer one, so each unordered pair within the
                // single list is visited once.
                for (int rightInd = leftInd + 1; rightInd < items.Count; rightInd++)
                {
                    ModelItem itemRight = items[rightInd];
                    if (itemLeft.IfcGlobalId != itemRight.IfcGlobalId &&
                        !actionsHash.Contains(itemLeft.IfcGlobalId + itemRight.IfcGlobalId) &&
                        !actionsHash.Contains(itemRight.IfcGlobalId + itemLeft.IfcGlobalId))
                    {
                        actions.Add(delegate
                        {
                            // The type check comes first, so boxes are compared only for items of
                            // the same IfcType. Each duplicate pair gives one entry, left id
                            // first.
                            if (itemLeft.IfcType == itemRight.IfcType && itemLeft.Solid.cube.IsSame(itemRight.Solid.cube, 0))
                            {
                                lock (checkDuplicate.Entries)
                                {
                                    checkDuplicate.Entries.Add(new JsReportCheckEntry(null,
                                        new List<string>() { itemLeft.IfcGlobalId }, new List<string>() { itemRight.IfcGlobalId }));
                                }
                            }
                        });
                        actionsHash.Add(itemLeft.IfcGlobalId + itemRight.IfcGlobalId);
                        actionsHash.Add(itemRight.IfcGlobalId + itemLeft.IfcGlobalId);
                    }
                }
            }
            System.Threading.Tasks.Parallel.Invoke(actions.ToArray());
            report.Checks.Add(checkDuplicate);
        }

        /// <summary>
        /// Функция проверки пересечения объектов с контуром/объемом, заданным группой ограничивающих объектов
        /// </summary>
        /// <param name="report">Объект отчета, в который будет сформирован результат проверки</param>
        /// <param name="name">Имя проверки, будет записано в отчет</param>
        /// <param name="boundingItems">Объекты, задающие контур/объем</param>
        /// <param name="checkableItems">Проверяемые объекты</param>
        public static void CheckIntersectionWithVolume(JsReport report, string name, List<ModelItem> boundingItems, List<ModelItem> checkableItems)
        {
            JsReportCheck checkIntersectWithVolume = new JsReportCheck(name, "Проверка на пересечение с контуром/объемом");
            // All bounding meshes are merged into one volume mesh, and bounding items without a
            // Mesh are skipped. With no bounding meshes the volume mesh stays empty.
            MbMesh volumeMesh = new MbMesh();
            foreach (ModelItem boundingItem in boundingItems)
            {
                if (boundingItem.Mesh != null)
                {
                    volumeMesh.AddMesh(boundingItem.Mesh, true);
                }
            }
            MbPlacement3D placement = new MbPlacement3D(new MbCartPoint3D(0, 0, 0));
            List<Action> actions = new List<Action>();
            // Each checkable item is tested against the whole merged volume, so no pair
            // deduplication is needed. An item colliding with the volume gets an entry with its id
            // only.
            foreach (ModelItem item in checkableItems)
            {
                actions.Add(delegate
                {
                    MbCollisionDetectionUtility collision = new MbCollisionDetectionUtility();
                    collision.AddMesh(volumeMesh, placement, null);
                    // The merged volume mesh is read by every parallel action, while each action
                    // builds its own collision utility.
                    collision.AddMesh(item.Mesh, placement, null);
                    if (collision.CheckCollisions() == MbResultType.mrCollision)
                    {
                        lock (checkIntersectWithVolume.Entries)
                        {
                            checkIntersectWithVolume.Entries.Add(new JsReportCheckEntry(null,
                                new List<string>() { item.IfcGlobalId }, null));
                        }
                    }
                });
            }
            System.Threading.Tasks.Parallel.Invoke(actions.ToArray());
            report.Checks.Add(checkIntersectWithVolume);
        }

        /// <summary>
        /// Функция проверки значения числового атрибута объектов
        /// </summary>
        /// <param name="report">Объект отчета, в который будет сформирован результат проверки</param>
        /// <param name="name">Имя проверки, будет записано в отчет</param>
        /// <param name="items">Проверяемые объекты</param>
        /// <param name="attributeName">Имя атрибута</param>
        /// <param name="compareMode">Режим сравнения (NumericCompareMode)</param>
        /// <param name="leftLimit">Левая граница</param>
        /// <param name="rightLimit">Правая граница</param>
        /// <param name="tolerance">Допуск сравнения</param>
        public static void CheckValueOfNumericAttribute(JsReport report, string name, List<ModelItem> items, string attributeName,
            int compareMode, double leftLimit, double rightLimit, double tolerance)
        {
            // An int that names no NumericCompareMode member ends the method before a check is
            // created, so such a call leaves the report unchanged.
            if (Enum.GetName(typeof(NumericCompareMode), compareMode) == null)
            {
                return;
            }
            JsReportCheck checkValueOfNumericAttribute = new JsReportCheck(name, "Проверка на значение числового атрибута");
            // The check is added before the actions run. Parallel.Invoke still blocks until all of
            // its entries are written.
            report.Checks.Add(checkValueOfNumericAttribute);
            List<Action> actions = new List<Action>();
            foreach (ModelItem item in items)
            {
                actions.Add(delegate
                {
                    // An entry is made for each item whose attribute value satisfies the
                    // condition. Items without the attribute are never listed.
                    if (item.AttributesNumeric.ContainsKey(attributeName) &&
                        !string.IsNullOrEmpty(IsNumericValueMatch(item.AttributesNumeric[attributeName], (NumericCompareMode)compareMode,
                        leftLimit, rightLimit, tolerance)))
                    {
                        lock (checkValueOfNumericAttribute.Entries)
                        {
                            checkValueOfNumericAttribute.Entries.Add(new JsReportCheckEntry(null,
                                new List<string>() { item.IfcGlobalId }, null));
                        }
                    }
                });
            }
            System.Threading.Tasks.Parallel.Invoke(actions.ToArray());
        }

        /// <summary>
        /// Функция сравнения числового значения с границами
        /// </summary>
        /// <returns>
        /// Описание выполненного условия
        /// string.Empty - условие не выполнено
        /// </returns>
        private static string IsNumericValueMatch(double value, NumericCompareMode mode, double leftLimit, double rightLimit, double tolerance)
        {
            // The result is a readable form of the condition that was met. For
            // InRangeBothNotStrictly with limits 2 and 5, a value of 5 gives "2 <= X <= 5", while
            // a value of 6 gives an empty string.
            string result = string.Empty;
            switch (mode)
            {
                // The five single-limit modes use only leftLimit, and rightLimit is ignored for
                // them.
                case NumericCompareMode.Equals:
                    if (Util.FEQ(value, leftLimit, tolerance))
                    {
                        // leftLimit.ToString uses the current culture, so 2.5 may print as "2,5".
                        // The caller only checks whether the text is empty.
                        result = "X == " + leftLimit.ToString();
                    }
                    break;
                case NumericCompareMode.LowerThanStrictly:
                    if (Util.FLT(value, leftLimit, tolerance))
                    {
                        result = "X < " + leftLimit.ToString();
                    }
                    break;
                case NumericCompareMode.LowerThanNotStrictly:
                    if (Util.FLE(value, leftLimit, tolerance))
                    {
                        result = "X <= " + leftLimit.ToString();
                    }
                    break;
                case NumericCompareMode.GreaterThanStrictly:
                    if (Util.FGT(value, leftLimit, tolerance))
                    {
                        result = "X > " + leftLimit.ToString();
                    }
                    break;
                case NumericCompareMode.GreaterThanNotStrictly:
                    if (Util.FGE(value, leftLimit, tolerance))
                    {
                        result = "X >= " + leftLimit.ToString();
                    }
                    break;
                // The four range modes differ only in which bound is strict. Each uses Util
                // comparisons with the caller's tolerance on both sides.
                case NumericCompareMode.InRangeBothStrictly:
                    if (Util.FGT(value, leftLimit, tolerance) && Util.FLT(value, rightLimit, tolerance))
                    {
                        result = leftLimit.ToString() + " < X < " + rightLimit.ToString();
                    }
                    break;
                case NumericCompareMode.InRangeBothNotStrictly:
                    if (Util.FGE(value, leftLimit, tolerance) && Util.FLE(value, rightLimit, tolerance))
                    {
                        result = leftLimit.ToString() + " <= X <= " + rightLimit.ToString();
                    }
                    break;
                case NumericCompareMode.InRangeLeftStrictlyRightNotStrictly:
                    if (Util.FGT(value, leftLimit, tolerance) && Util.FLE(value, rightLimit, tolerance))
                    {
                        result = leftLimit.ToString() + " < X <= " + rightLimit.ToString();
                    }
                    break;
                case NumericCompareMode.InRangeLeftNotStrictlyRightStrictly:
                    if (Util.FGE(value, leftLimit, tolerance) && Util.FLT(value, rightLimit, tolerance))
                    {
                        result = leftLimit.ToString() + " <= X < " + rightLimit.ToString();
                    }
                    break;
            }
            // A mode that matches no case, or a condition that fails, leaves the empty string.
            return result;
        }

        /// <summary>
        /// Функция проверки значения строкового атрибута объектов по регулярному выражению
        /// </summary>
        /// <param name="report">Объект отчета, в который будет сформирован результат проверки</param>
        /// <param name="name">Имя проверки, будет записано в отчет</param>
        /// <param name="items">Проверяемые объекты</param>
        /// <param name="attributeName">Имя атрибута</param>
        /// <param name="attributeValueRegex">Регулярное выражение для значения атрибута</param>
        /// <param name="regexIgnoreCase">Игнорировать регистр</param>
        public static void CheckValueOfStringAttribute(JsReport report, string name, List<ModelItem> items, string attributeName,
            string attributeValueRegex, bool regexIgnoreCase)
        {
            JsReportCheck checkValueOfStringAttribute = new JsReportCheck(name, "Проверка на значение строкового атрибута");
            report.Checks.Add(checkValueOfStringAttribute);
            List<Action> actions = new List<Action>();
            // The pattern is compiled once and reused by every item action. An invalid pattern
            // throws ArgumentException here, after the check has already been added to the report.
            RegexOptions options = regexIgnoreCase ? RegexOptions.IgnoreCase : RegexOptions.None;
            Regex rgx = new Regex(attributeValueRegex, options);
            foreach (ModelItem item in items)
            {
                actions.Add(delegate
                {
                    // Items without the attribute are skipped and give no entry.
                    if (item.AttributesString.ContainsKey(attributeName))
                    {
                        string attributeValue = item.AttributesString[attributeName];
                        // IsMatch succeeds when the pattern matches anywhere in the value, unless
                        // the pattern itself is anchored. Matching items are listed by id.
                        if (rgx.IsMatch(attributeValue))
                        {
                            lock (checkValueOfStringAttribute.Entries)
                            {
                                checkValueOfStringAttribute.Entries.Add(new JsReportCheckEntry(null,
                                    new List<string>() { item.IfcGlobalId }, null));
                            }
                        }
                    }
                });
            }
            System.Threading.Tasks.Parallel.Invoke(actions.ToArray());
        }

        #endregion

        #region Создание проекций

        /// <summary>
        /// Records a 2D projection shape under its Id and lists that Id in every grid cell touched
        /// by the shape's bounding rectangle. The sampling in
        /// IsLeftItemsProjectionFullyIncludeRightItemsProjection then only tests shapes from the
        /// sample's own cell.
        /// </summary>
        private static void AddProjectionToProjectionsAndRegions(Proj proj, Dictionary<int, Proj> projections,
            Dictionary<int, Dictionary<int, HashSet<int>>> regions, int regionSize)
        {
            // Dictionary.Add throws ArgumentException for an Id that is already present, so Ids
            // must be unique within one projections dictionary.
            projections.Add(proj.Id, proj);
            double[] minMaxXY = new double[4];
            List<MbCartPoint> minMaxXYPoints = new List<MbCartPoint>();
            // A triangle gives three vertices, a line two, and a point one. Any other Proj subtype
            // gives none, so its rectangle stays at zero.
            if (proj is ProjTriangle)
            {
                ProjTriangle projTri = (ProjTriangle)proj;
                minMaxXYPoints.AddRange(new List<MbCartPoint>() { projTri.A, projTri.B, projTri.C });
            }
            else if (proj is ProjLine)
            {
                ProjLine projLine = (ProjLine)proj;
                minMaxXYPoints.AddRange(new List<MbCartPoint>() { projLine.A, projLine.B });
            }
            else if (proj is ProjPoint)
            {
                ProjPoint projPoint = (ProjPoint)proj;
                minMaxXYPoints.AddRange(new List<MbCartPoint>() { projPoint.A });
            }
            // The first vertex sets all four bounds outright. The array starts at zeros, which
            // would otherwise pull the minimums and maximums toward the origin.
            bool isFirstCheckedPointCoord = false;
            foreach (var point in minMaxXYPoints)
            {
                if (Util.FLT(point.x, minMaxXY[0]) || !isFirstCheckedPointCoord)
                {
                    minMaxXY[0] = point.x;
                }
                if (Util.FLT(point.y, minMaxXY[1]) || !isFirstCheckedPointCoord)
                {
                    minMaxXY[1] = point.y;
                }
                if (Util.FGT(point.x, minMaxXY[2]) || !isFirstCheckedPointCoord)
                {
                    minMaxXY[2] = point.x;
                }
                if (Util.FGT(point.y, minMaxXY[3]) || !isFirstCheckedPointCoord)
                {
                    minMaxXY[3] = point.y;
                }
                isFirstCheckedPointCoord = true;
            }
            // Each bound snaps to a multiple of regionSize by integer truncation. With regionSize
            // 10, 3 becomes 0 and 25 becomes 20. Truncation goes toward zero, so -3 becomes 0 and
            // -13 becomes -10, and cell 0 therefore covers values between -10 and 10.
            int[] minMaxXint = new int[4];
            for (int j = 0; j < minMaxXint.Length; j++)
            {
                minMaxXint[j] = ((int)minMaxXY[j] / regionSize) * regionSize;
            }

            int fixedMinX = minMaxXint[0];
            int fixedMinY = minMaxXint[1];
            int fixedMaxX = minMaxXint[2];
            int fixedMaxY = minMaxXint[3];
            // The loops include the upper cell. A rectangle snapped to x from 0 to 20 and y from 0
            // to 10 registers in 3 times 2, or 6, cells.
            for (int k = fixedMinX; k <= fixedMaxX; k += regionSize)
            {
                for (int b = fixedMinY; b <= fixedMaxY; b += regionSize)
                {
                    // Keys are x cell, then y cell, then the set of projection ids. Missing levels
                    // are created the first time they are needed.
                    if (!regions.ContainsKey(k))
                    {
                        regions.Add(k, new Dictionary<int, HashSet<int>>() { { b, new HashSet<int>() { proj.Id } } });
                    }
                    else if (!regions[k].ContainsKey(b))
                    {
                        regions[k].Add(b, new HashSet<int>() { proj.Id });
                    }
                    else
                    {
                        regions[k][b].Add(proj.Id);
                    }
                }
            }
        }

        /// <summary>
        /// Функция создания общей трехмерной модели из группы объектов
        /// </summary>
        /// <param name="modelItems">Группа объектов, из которых будут получены трехмерные модели</param>
        /// <param name="vN">Направление проецирования</param>
        /// <param name="pPl">Точка на плоскости проецирования</param>
        /// <returns>
        /// MbSolid
        /// null - при ошибке
        /// </returns>
        private static MbSolid CreateProjection(List<ModelItem> modelItems, MbVector3D vN, MbCartPoint3D pPl, double tolerance)
        {
            // All meshes of all given items are projected onto the plane through pPl with normal
            // vN and stitched into one solid. The original triangle indices are kept, so the
            // topology stays the same and only the vertices move.
            MbMesh allMeshes = new MbMesh();
            foreach (var item in modelItems)
            {
                foreach (var mesh in item.IfcItem.Meshes)
                {
                    MbMesh currMesh = new MbMesh();
                    MbGrid currGrid = currMesh.AddGrid();

                    // CreateProjectedPoints returns one point per vertex in the original order,
                    // which keeps the triangle indices below valid.
                    foreach (var point in CreateProjectedPoints(mesh, vN, pPl, tolerance))
                    {
                        currGrid.AddPoint(point);
                    }

                    // Each normal is replaced by vN, one for every element of NormalCoordinates.
                    for (int i = 0; i < mesh.NormalCoordinates.Count(); i++)
                    {
                        currGrid.AddNormal(vN);
                    }

                    int[] trianglesIndex = mesh.TriangleIndices;
                    List<string> triIndex = new List<string>();
                    // Indices are read in complete triples, and a trailing remainder of one or two
                    // indices is ignored. An array of 7 indices gives 2 triangles.
                    for (int i = 0; i <= (trianglesIndex.Count() - 3); i = i + 3)
                    {
                        MbTriangle tri = new MbTriangle((uint)trianglesIndex[i], (uint)trianglesIndex[i + 1], (uint)trianglesIndex[i + 2]);
                        currGrid.AddTriangle(tri);
                    }
                    allMeshes.AddMesh(currMesh);
                }
            }
            MbSolid solid = null;
            // Faces are merged and grids sewn while the shell is built. The out solid stays null
            // when the kernel builds nothing, and that null is what callers test.
            ActionSolid.MeshSolid(allMeshes, new GridsToShellValues() { mergeFaces = true, sewGrids = true }, new MbSNameMaker(), out solid);
            return solid;
        }

        /// <summary>
        /// Unions the thickened per-triangle projections from CreateThinProjections into one solid.
        /// It returns null when there are none or when the union yields nothing.
        /// </summary>
        private static MbSolid CreateThinProjection(List<ModelItem> modelItems, MbVector3D vN, MbCartPoint3D pPl, double tolerance)
        {
            MbSolid resultSolid = null;
            List<MbSolid> projections = CreateThinProjections(modelItems, vN, pPl, tolerance);
            if (projections.Any())
            {
                ActionSolid.UnionSolid(projections, new MbSNameMaker(), out resultSolid);
                if (resultSolid != null)
                {
                    // Similar faces of the union are merged to reduce the face count of the
                    // result.
                    resultSolid.shell.MergeSimilarFaces();
                }
            }
            return resultSolid;
        }
        
        /// <summary>
        /// Every triangle of every mesh becomes its own small solid, thickened through
        /// CreateThinSolidByProjection. Triangles that fail at either step are left out.
        /// </summary>
        private static List<MbSolid> CreateThinProjections(List<ModelItem> modelItems, MbVector3D vN, MbCartPoint3D pPl, double tolerance)
        {
            List<MbSolid> resultSolids = new List<MbSolid>();
            foreach (var item in modelItems)
            {
                foreach (var mesh in item.IfcItem.Meshes)
                {
                    // The projected points keep the vertex order of the mesh, so the original
                    // triangle indices can pick from them directly.
                    List<MbCartPoint3D> projPoints = CreateProjectedPoints(mesh, vN, pPl, tolerance);
                    int[] trianglesIndex = mesh.TriangleIndices;
                    List<string> triIndex = new List<string>();
                    for (int i = 0; i <= (trianglesIndex.Count() - 3); i = i + 3)
                    {
                        MbMesh currMesh = new MbMesh();
                        MbGrid currGrid = currMesh.AddGrid();
                        // Each triangle gets its own one-grid mesh holding just its three
                        // projected points.
                        currGrid.AddPoint(projPoints[trianglesIndex[i]]);
                        currGrid.AddPoint(projPoints[trianglesIndex[i + 1]]);
                        currGrid.AddPoint(projPoints[trianglesIndex[i + 2]]);
                        for (int j = 0; j < 3; j++)
                        {
                            currGrid.AddNormal(vN);
                        }
                        // The triangle refers to the local points 0, 1 and 2 of this three-point
                        // grid, not to the original mesh indices.
                        MbTriangle tri = new MbTriangle(0, 1, 2);
                        currGrid.AddTriangle(tri);
                        MbSolid solid = null;
                        // Unlike CreateProjection, default grid-to-shell values are used here,
                        // because a single triangle has nothing to merge or sew.
                        ActionSolid.MeshSolid(currMesh, new GridsToShellValues(), new MbSNameMaker(), out solid);
                        if (solid != null)
                        {
                            MbSolid resultSolid = CreateThinSolidByProjection(solid);
                            if (resultSolid != null)
                            {
                                resultSolids.Add(resultSolid);
                            }
                        }
                    }
                }
            }
            return resultSolids;
        }

        /// <summary>
        /// Thickens every face of the given solid into its own closed slab and unions the slabs. A
        /// null input gives null.
        /// </summary>
        private static MbSolid CreateThinSolidByProjection(MbSolid projection)
        {
            MbSolid resultSolid = null;
            if (projection != null)
            {
                List<MbSolid> oneFaceSolids = new List<MbSolid>();
                for (uint i = 0; i < projection.shell.facesCount; i++)
                {
                    MbFace face = projection.shell.GetFace(i);
                    if (face != null)
                    {
                        MbSolid oneFaceSolid = null;
                        // Each face surface is swept to 100 on both sides into a closed shell,
                        // with the face index i used as the name index.
                        ActionSolid.ThinSolid(face.surface, true, new SweptValues()
                        {
                            shellClosed = true,
                            thickness1 = 100,
                            thickness2 = 100,
                        }, new MbSNameMaker(), i, out oneFaceSolid);
                        if (oneFaceSolid != null)
                        {
                            oneFaceSolids.Add(oneFaceSolid);
                        }
                    }
                }
                // The union of the slabs is the result. When only one slab exists, no face merging
                // follows.
                ActionSolid.UnionSolid(oneFaceSolids, new MbSNameMaker(), out resultSolid);
                if (resultSolid != null && oneFaceSolids.Count > 1)
                {
                    resultSolid.shell.MergeSimilarFaces();
                }
            }
            return resultSolid;
        }
        /// <summary>
        /// Picks the box corner used as the projection plane point, with the same rule as in
        /// CheckCollisionForItemProjections. A direction of (0,0,-1) gives the maximum corner, and
        /// (0,0,1) gives the minimum corner.
        /// </summary>
        private static MbCartPoint3D CreateProjectionPoint(MbCube cube, MbVector3D vN, double tolerance)
        {
            MbCartPoint3D projectionPoint = new MbCartPoint3D();
            if (Util.FLT(vN.x, 0, tolerance) || Util.FLT(vN.y, 0, tolerance) || Util.FLT(vN.z, 0, tolerance))
            {
                projectionPoint.x = cube.xMax;
                projectionPoint.y = cube.yMax;
                projectionPoint.z = cube.zMax;
            }
            else
            {
                projectionPoint.x = cube.xMin;
                projectionPoint.y = cube.yMin;
                projectionPoint.z = cube.zMin;
            }
            return projectionPoint;
        }

        /// <summary>
        /// Функция преобразования группы 3-мерных точек на плоскость проекции
        /// </summary>
        /// <param name="ifcMesh">Полигональная сетка элемента Ifc</param>
        /// <param name="vN">Направление проецирования</param>
        /// <param name="pPl">Точка на плоскости проецирования</param>
        /// <returns>
        /// List<MbCartPoint3D>
        /// null - при ошибке
        /// </returns>
        private static List<MbCartPoint3D> CreateProjectedPoints(IfcMesh ifcMesh, MbVector3D vN, MbCartPoint3D pPl, double tolerance)
        {
            // Each vertex p moves along vN onto the plane through pPl with normal vN: p minus vN
            // times (vN·(p−pPl))/|vN|². For vN=(0,0,2), pPl at the origin and p=(1,2,3): the dot
            // product is 6, t is 6/4=1.5, the shift is (0,0,3), and the result is (1,2,0).
            List<MbCartPoint3D> modelPoints = new List<MbCartPoint3D>();
            double[] positionCoordinates = ifcMesh.PositionCoordinates;
            List<string> posIndex = new List<string>();
            // Coordinates are read as x,y,z triples. A trailing one or two values that do not form
            // a full triple are ignored.
            for (int i = 0; i <= (positionCoordinates.Count() - 3); i = i + 3)
            {
                MbCartPoint3D p = new MbCartPoint3D(positionCoordinates[i], positionCoordinates[i + 1], positionCoordinates[i + 2]);
                MbVector3D vectormP = new MbVector3D((p.x - pPl.x), (p.y - pPl.y), (p.z - pPl.z));
                // A vertex that coincides with pPl within tolerance already lies on the plane and
                // is kept unchanged. This also avoids dividing by its zero length below.
                if (Util.FEQ(vectormP.x, 0, tolerance) && Util.FEQ(vectormP.y, 0, tolerance) && Util.FEQ(vectormP.z, 0, tolerance))
                {
                    modelPoints.Add(p);
                    continue;
                }

                double norm = vN.Length();
                double vPmVectormP = vectormP.Length();
                // A zero vN makes the whole mesh unprojectable, so null is returned for all of its
                // points, not just for the current one.
                if (Util.FEQ(norm, 0, tolerance) || Util.FEQ(vPmVectormP, 0, tolerance))
                {
                    return null;
                }

                // cos times |p−pPl| equals the signed length of p−pPl along vN.
                double cos = (vN.x * vectormP.x + vN.y * vectormP.y + vN.z * vectormP.z) / (norm * vPmVectormP);
                double length = vPmVectormP * cos;
                if (Util.FEQ(norm, 0, tolerance))
                {
                    return null;
                }
                // Dividing by |vN| once more scales vN so that vectorT is exactly the component of
                // p−pPl along vN, whatever length vN has.
                double t = length / norm;
                MbVector3D vectorT = new MbVector3D(vN.x * t, vN.y * t, vN.z * t);
                MbCartPoint3D newP = new MbCartPoint3D(p.x - vectorT.x, p.y - vectorT.y, p.z - vectorT.z);
                modelPoints.Add(newP);
            }

            return modelPoints;
        }

        #endregion

        /// <summary>
        /// Takes the Boolean difference decreasingSolid minus subtractedSolid on copies, so neither
        /// input is changed. Only the kernel status is returned, and the resulting solid is
        /// dropped.
        /// </summary>
        private static MbResultType SubtractObject(MbSolid decreasingSolid, MbSolid subtractedSolid)
        {
            MbSolid resultSolid = null;
            return ActionSolid.BooleanResult(decreasingSolid, MbeCopyMode.Copy, subtractedSolid, MbeCopyMode.Copy,
                new MbBooleanOperationParams(OperationType.Difference, true,
                new MbSNameMaker()), out resultSolid);
        }

        /// <summary>
        /// Функция проверки двух точек на эквивалентность
        /// </summary>
        /// <param name="firstPoint">MbCartPoint - первая проверяемая точка</param>
        /// <param name="secondPoint">MbCartPoint - вторая проверяемая точка</param>
        public static bool IsMbCartPointsEqual(MbCartPoint firstPoint, MbCartPoint secondPoint)
        {
            // Only x and y are compared, through Util.FEQ without an explicit tolerance.
            return Util.FEQ(firstPoint.x, secondPoint.x) && Util.FEQ(firstPoint.y, secondPoint.y);
        }

        /// <summary>
        /// Функция определения левый объект ближе к точке наблюдения, чем правый объект
        /// </summary>
        /// <param name="itemLeft">Левый объект</param>
        /// <param name="itemRight">Правый объект</param>
        /// <param name="vect">Вектор проекции</param>
        /// <param name="tolerance">Допуск для проверки совпадения координат</param>
        /// <returns>
        /// true - левый объект ближе
        /// false - правый объект ближе
        /// null - не удалось определить
        /// </returns>
        private static bool? IsLeftObjNearestThanRightObjByProjVect(ModelItem itemLeft, ModelItem itemRight, MbVector3D vect, double tolerance)
        {
            // The result stays null when the directions give no usable difference.
            bool? result = null;
            MbCartPoint3D minP_L = new MbCartPoint3D();
            MbCartPoint3D minP_R = new MbCartPoint3D();
            // The reference corner depends on the direction. If any component is below zero, the
            // minimum corners of both boxes are compared; otherwise the maximum corners are.
            if (Util.FLT(vect.x, 0, tolerance) || Util.FLT(vect.y, 0, tolerance) || Util.FLT(vect.z, 0, tolerance))
            {
                minP_L.x = itemLeft.Solid.cube.xMin;
                minP_L.y = itemLeft.Solid.cube.yMin;
                minP_L.z = itemLeft.Solid.cube.zMin;
                minP_R.x = itemRight.Solid.cube.xMin;
                minP_R.y = itemRight.Solid.cube.yMin;
                minP_R.z = itemRight.Solid.cube.zMin;
            }
            else
            {
                minP_L.x = itemLeft.Solid.cube.xMax;
                minP_L.y = itemLeft.Solid.cube.yMax;
                minP_L.z = itemLeft.Solid.cube.zMax;
                minP_R.x = itemRight.Solid.cube.xMax;
                minP_R.y = itemRight.Solid.cube.yMax;
                minP_R.z = itemRight.Solid.cube.zMax;
            }
            // vectP runs from the left reference corner to the right one.
            MbVector3D vectP = new MbVector3D((minP_R.x - minP_L.x), (minP_R.y - minP_L.y) , (minP_R.z - minP_L.z));
            double vectLen = vect.Length();
            double vectPLen = vectP.Length();
            if (Util.FEQ(vectLen, 0, tolerance) || Util.FEQ(vectPLen, 0, tolerance))
            {
                return result;
            }
            double cos = (vect.x * vectP.x + vect.y * vectP.y + vect.z * vectP.z) / (vectLen * vectPLen);
            // length is the signed extent of vectP along vect, that is, their dot product divided
            // by |vect|.
            double length = vectPLen * cos;
            // For vect=(0,0,-1), a left box whose min z is 5 and a right box whose min z is 0 give
            // vectP=(0,0,-5) and length 5. That is positive, so true is returned. A length within
            // tolerance of zero leaves the result null.
            if (Util.FGT(length, 0, tolerance))
            {
                result = true;
            }
            else if (Util.FLT(length, 0, tolerance))
            {
                result = false;
            }
            return result;
        }


        /// <summary>
        /// Функция проверки полного включения проекции одной группы объектов Ifc в проекцию другой группы объектов
        /// </summary>
        /// <param name="itemsLeft">Группа, в проекцию которой проверяемые объекты должны быть полностью включены</param>
        /// <param name="itemsRight">Группа проверяемых объектов Ifc</param>
        /// <param name="vN">Направление проецирования</param>
        /// <param name="pPl">Точка на плоскости проекции</param>
        /// <param name="step">Шаг проверок</param>
        /// <param name="regionSize">Размер региона</param>
        /// <param name="tolerance">Допуск для проверки совпадения координат</param>
        /// <returns>
        /// true - проверяемые объекты Ifc полностью включены
        /// false - проверяемые объекты Ifc полностью не включены
        /// </returns>
        private static bool IsLeftItemsProjectionFullyIncludeRightItemsProjection(List<ModelItem> itemsLeft, List<ModelItem> itemsRight,
            MbVector3D vN, MbCartPoint3D pPl, double step, int regionSize, double tolerance)
        {
            bool isDrawModel = false;
            bool isDrawAllCheckedPoints = false;
            bool isDrawOnlyRightCheckedPoints = false;

            // The result starts as true. Only a sample point that lies in a right-hand shape but
            // in no left-hand shape sets it to false.
            bool result = true;

            // Shapes are keyed by a running id, separately for each side. The region maps index
            // those ids by grid cell and are filled completely before any sampling starts.
            Dictionary<int, Proj> projectionsLeft = new Dictionary<int, Proj>();
            Dictionary<int, Proj> projectionsRight = new Dictionary<int, Proj>();
            Dictionary<int, Dictionary<int, HashSet<int>>> regionsLeft = new Dictionary<int, Dictionary<int, HashSet<int>>>();
            Dictionary<int, Dictionary<int, HashSet<int>>> regionsRight = new Dictionary<int, Dictionary<int, HashSet<int>>>();
            // These bounds end up covering only the right-hand shapes' 2D points, so sampling is
            // limited to the area of the checked items.
            double maxX = 0, maxY = 0, minX = 0, minY = 0;
            bool isFirstCheckedPointCoord = false;
            // Pass 0 builds the left (container) shapes and pass 1 the right (checked) shapes.
            for (int itemsInd = 0; itemsInd < 2; itemsInd++)
            {
                bool left = itemsInd == 0;
                Dictionary<int, Proj> proj = (left) ? projectionsLeft : projectionsRight;
                Dictionary<int, Dictionary<int, HashSet<int>>> regions = (left) ? regionsLeft : regionsRight;
                // The id counter restarts for each side but keeps counting across all items and
                // meshes of that side, so ids stay unique within one dictionary.
                int i = 0;
                foreach (var item in left ? itemsLeft : itemsRight)
                {
                    foreach (var mesh in item.IfcItem.Meshes)
                    {
                        MbCartPoint mp2d_0 = new MbCartPoint();
                        MbCartPoint mp2d_1 = new MbCartPoint();
                        MbCartPoint mp2d_2 = new MbCartPoint();
                        int index = 0;
                        int[] indexes = mesh.TriangleIndices;
                        // All of a mesh's vertices are projected onto the plane once, and the
                        // triangle indices below pick from that list.
                        List<MbCartPoint3D> projectionPoints = CreateProjectedPoints(mesh, vN, pPl, tolerance);
                        // Indices are consumed three at a time. index runs 0, 1, 2 and chooses
                        // which of the three reusable 2D points receives the current vertex.
                        for (int ind = 0; ind < indexes.Count(); ind++)
                        {
                            // The projected 3D point is rotated so that the plane maps onto x and
                            // y. After that, only these two coordinates matter.
                            MbCartPoint mp = Get2dPointBy3dPointRotationToZ(projectionPoints[indexes[ind]], vN);
                            MbCartPoint currMbP = (index == 0) ? mp2d_0 : (index == 1) ? mp2d_1 : mp2d_2;
                            currMbP.x = mp.x;
                            currMbP.y = mp.y;
                            // Bounds grow only during the right-hand pass. The first right-hand
                            // point sets all four bounds outright.
                            if (itemsInd > 0)
                            {
                                if (isFirstCheckedPointCoord)
                                {
                                    if (Util.FGT(currMbP.x, maxX, tolerance))
                                    {
                                        maxX = currMbP.x;
                                    }
                                    if (Util.FGT(currMbP.y, maxY, tolerance))
                                    {
                                        maxY = currMbP.y;
                                    }
                                    if (Util.FLT(currMbP.x, minX, tolerance))
                                    {
                                        minX = currMbP.x;
                                    }
                                    if (Util.FLT(currMbP.y, minY, tolerance))
                                    {
                                        minY = currMbP.y;
                                    }
                                }
                                else
                                {
                                    maxX = currMbP.x;
                                    maxY = currMbP.y;
                                    minX = currMbP.x;
                                    minY = currMbP.y;
                                    isFirstCheckedPointCoord = true;
                                }
                            }
                            // Once the third vertex is filled, the triangle is classified by its
                            // 2D shape before the slots are reset.
                            if (index == 2)
                            {
                                bool p0p1eq = IsMbCartPointsEqual(mp2d_0, mp2d_1);
                                bool p1p2eq = IsMbCartPointsEqual(mp2d_1, mp2d_2);
                                MbCartPoint notEqP0 = null;
                                MbCartPoint notEqP1 = null;
                                // Three coincident vertices collapse to a point shape.
                                if (p0p1eq && p1p2eq)
                                {
                                    AddProjectionToProjectionsAndRegions(new ProjPoint(i, mp2d_0),
                                        proj, regions, regionSize);
                                }
                                else if (p0p1eq)
                                {
                                    notEqP0 = mp2d_0;
                                    notEqP1 = mp2d_2;
                                }
                                else if (IsMbCartPointsEqual(mp2d_0, mp2d_2))
                                {
                                    notEqP0 = mp2d_0;
                                    notEqP1 = mp2d_1;
                                }
                                else if (p1p2eq)
                                {
                                    notEqP0 = mp2d_1;
                                    notEqP1 = mp2d_0;
                                }
                                if (notEqP0 != null && notEqP1 != null)
                                {
                                    AddProjectionToProjectionsAndRegions(new ProjLine(i, notEqP0, notEqP1),
                                        proj, regions, regionSize);
                                }
                                else
                                {
                                    // Otherwise the vertices are tested for collinearity by
                                    // comparing the slopes from vertex 0 in x and y. Collinear
                                    // vertices become a line, and all others become a triangle.
                                    if ((mp2d_2.x - mp2d_0.x) / (mp2d_1.x - mp2d_0.x) == (mp2d_2.y - mp2d_0.y) /
                                        (mp2d_1.y - mp2d_0.y))
                                    {
                                        MbCartPoint[][] checkVertexes =
                                        {
                                            new MbCartPoint[]{mp2d_0, mp2d_1},
                                            new MbCartPoint[]{mp2d_0, mp2d_2},
                                            new MbCartPoint[]{mp2d_1, mp2d_2}
                                        };
                                        // For collinear vertices the longest of the three sides is
                                        // kept as the line, since it covers the other two. For
                                        // (0,0), (1,1) and (3,3), the side from (0,0) to (3,3)
                                        // with length about 4.24 is kept.
                                        double distMax = 0;
                                        int distMaxInd = 0;
                                        for (int j = 0; j < checkVertexes.Count(); j++)
                                        {
                                            MbCartPoint mp_0 = checkVertexes[j][0];
                                            MbCartPoint mp_1 = checkVertexes[j][1];
                                            double dist = Math.Sqrt(Math.Pow((mp_1.x - mp_0.x), 2) + Math.Pow((mp_1.y - mp_0.y), 2));
                                            if (Util.FGT(dist, distMax))
                                            {
                                                distMax = dist;
                                                distMaxInd = j;
                                            }
                                        }
                                        // A longest side of zero means all three points coincide,
                                        // so a point shape is stored.
                                        if (Util.FEQ(distMax, 0))
                                        {
                                            AddProjectionToProjectionsAndRegions(new ProjPoint(i, mp2d_0),
                                                proj, regions, regionSize);
                                        }
                                        else
                                        {
                                            MbCartPoint newMbP0 = checkVertexes[distMaxInd][0];
                                            MbCartPoint newMbP1 = checkVertexes[distMaxInd][1];
                                            AddProjectionToProjectionsAndRegions(new ProjLine(i, newMbP0, newMbP1),
                                                proj, regions, regionSize);
                                        }
                                    }
                                    else
                                    {
                                        AddProjectionToProjectionsAndRegions(new ProjTriangle(i, mp2d_0, mp2d_1, mp2d_2),
                                            proj, regions, regionSize);
                                    }
                                }
                                // The id advances and fresh point objects are created, because the
                                // stored shapes keep references to the previous ones.
                                i++;
                                mp2d_0 = new MbCartPoint();
                                mp2d_1 = new MbCartPoint();
                                mp2d_2 = new MbCartPoint();
                                index = 0;
                            }
                            else
                            {
                                index++;
                            }
                        }
                    }
                }
            }
            Form f = null;
            Graphics gr = null;
            double coef = 1;
            if (isDrawModel)
            {
                f = new Form();
                f.Width = Screen.PrimaryScreen.Bounds.Width;
                f.Height = Screen.PrimaryScreen.Bounds.Height;
                f.StartPosition = FormStartPosition.CenterScreen;
                gr = f.CreateGraphics();
                f.Show();
                coef = (maxX - minX) > (maxY - minY) ? Math.Abs(f.Width / (maxX - minX) * 0.5) : Math.Abs(f.Height / (maxY - minY) * 0.5);
                for (int ind = 0; ind < 2; ind++)
                {
                    Dictionary<int, Proj> proj = (ind == 0) ? projectionsLeft : projectionsRight;
                    Brush br = (ind == 0) ? Brushes.Green : Brushes.Red;
                    Pen pen = new Pen(br);
                    foreach (var i in proj)
                    {
                        if (i.Value is ProjTriangle)
                        {
                            ProjTriangle checkItem = (ProjTriangle)i.Value;
                            gr.FillPolygon(br, new System.Drawing.Point[] {
                                new System.Drawing.Point(20 + (int)((maxX - checkItem.A.x) * coef), 20 + (int)((maxY - checkItem.A.y) * coef)),
                                new System.Drawing.Point(20 + (int)((maxX - checkItem.B.x) * coef), 20 + (int)((maxY - checkItem.B.y) * coef)),
                                new System.Drawing.Point(20 + (int)((maxX - checkItem.C.x) * coef), 20 + (int)((maxY - checkItem.C.y) * coef))
                            });
                        }
                        else if (i.Value is ProjLine)
                        {
                            ProjLine checkItem = (ProjLine)i.Value;
                            gr.DrawLine(pen, 20 + (int)((maxX - checkItem.A.x) * coef), 20 + (int)((maxY - checkItem.A.y) * coef),
                                20 + (int)((maxX - checkItem.B.x) * coef), 20 + (int)((maxY - checkItem.B.y) * coef));
                        }
                        else if (i.Value is ProjPoint)
                        {
                            ProjPoint checkItem = (ProjPoint)i.Value;
                            gr.FillRectangle(br, 20 + (int)((maxX - checkItem.A.x) * coef), 20 + (int)((maxY - checkItem.A.y) * coef), 1, 1);
                        }
                    }
                }
            }
            // The right-hand bounding area is sampled on a grid with the given step. With maxX 10,
            // minX 0 and step 2.5, the columns are 10, 7.5, 5, 2.5 and 0, giving one action each.
            List<Action> actions = new List<Action>();
            bool isBreaked = false;
            for (double x = maxX; x >= minX; x -= step)
            {
                if (isBreaked)
                {
                    result = false;
                    break;
                }
                double fixedX = x;
                // The column's region key uses the same truncation as
                // AddProjectionToProjectionsAndRegions. With regionSize 5, x=7.5 maps to cell 5,
                // the same cell as a shape starting at x=6.2.
                int fixedXint = ((int)fixedX / regionSize) * regionSize;
                actions.Add(delegate
                {
                    // Each column action scans y from maxY down to minY and reads the shape and
                    // region maps without changing them.
                    for (double y = maxY; y >= minY; y -= step)
                    {
                        int ySection = ((int)y / regionSize) * regionSize;
                        if (isBreaked)
                        {
                            result = false;
                            return;
                        }
                        bool isIndexInRightProjection = false;
                        // Only the shapes listed in the sample's cell are tested with
                        // ContainsPoint. A sample whose cell is missing counts as outside.
                        if (regionsRight.ContainsKey(fixedXint))
                        {
                            if (regionsRight[fixedXint].ContainsKey(ySection))
                            {
                                foreach (int pInd in regionsRight[fixedXint][ySection])
                                {
                                    if (isBreaked)
                                    {
                                        result = false;
                                        break;
                                    }
                                    if (projectionsRight.ContainsKey(pInd))
                                    {
                                        Proj itemR = projectionsRight[pInd];
                                        if (itemR != null && itemR.ContainsPoint(fixedX, y))
                                        {
                                            isIndexInRightProjection = true;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        // Samples outside every right-hand shape are not checked. Each sample
                        // inside one must also be inside some left-hand shape.
                        if (isIndexInRightProjection)
                        {
                            bool isIndexInLeftProjection = false;
                            if (regionsLeft.ContainsKey(fixedXint))
                            {
                                if (regionsLeft[fixedXint].ContainsKey(ySection))
                                {
                                    foreach (int pInd in regionsLeft[fixedXint][ySection])
                                    {
                                        if (isBreaked)
                                        {
                                            result = false;
                                            break;
                                        }
                                        if (projectionsLeft.ContainsKey(pInd))
                                        {
                                            Proj itemL = projectionsLeft[pInd];
                                            if (itemL != null && itemL.ContainsPoint(fixedX, y))
                                            {
                                                isIndexInLeftProjection = true;
                                                if (isDrawModel && !isDrawAllCheckedPoints && isDrawOnlyRightCheckedPoints)
                                                {
                                                    lock (gr)
                                                    {
                                                        gr.FillRectangle(Brushes.Black,
                                                            new System.Drawing.Rectangle(19 + (int)Math.Round((maxX - fixedX) * coef, 0),
                                                            19 + (int)Math.Round((maxY - y) * coef, 0), 1, 1));
                                                    }
                                                }
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                            // A single uncovered sample makes the result false and sets isBreaked,
                            // which the other column actions test so they can stop early.
                            if (!isIndexInLeftProjection)
                            {
                                result = false;
                                isBreaked = true;
                                return;
                            }
                            if (isBreaked)
                            {
                                result = false;
                                return;
                            }
                        }
                        if (isDrawModel && isDrawAllCheckedPoints && !isDrawOnlyRightCheckedPoints)
                        {
                            lock (gr)
                            {
                                gr.FillRectangle(Brushes.Black,
                                    new System.Drawing.Rectangle(19 + (int)Math.Round((maxX - fixedX) * coef, 0),
                                    19 + (int)Math.Round((maxY - y) * coef, 0), 1, 1));
                            }
                        }
                    }
                });
                if (isBreaked)
                {
                    result = false;
                    break;
                }
            }
            // All column actions run in parallel, and the result is read after every one of them
            // has returned.
            System.Threading.Tasks.Parallel.Invoke(actions.ToArray());
            return result;
        }

        #region Проверка на расстояние и минимальное расстояние

        /// <summary>
        /// Функция проверки на минимальное расстояние между двумя объектами Ifc
        /// </summary>
        /// <param name="itemLeft">Первый объект Ifc</param>
        /// <param name="itemRight">Второй объект Ifc</param>
        /// <param name="minDistance">Минимальное расстояние, с которым происходит проверка</param>
        /// <returns>
        /// false - расстояние между объектами меньше минимального
        /// null - нарушение не обнаружено или объекты без геометрии
        /// </returns>
        public static bool? IsDistanceBetweenObjectsValidToMinDistance(ModelItem itemLeft, ModelItem itemRight, double minDistance,
            JsReportCheck check, bool isCalculateDistanceAccurate, double tolerance)
        {
            // The method returns false for a recorded violation and null in every other case. It
            // never returns true.
            bool? result = null;
            
            // An item without a solid or a bounding cube cannot be measured, so the pair is
            // skipped without an entry.
            if (itemLeft.Solid == null || itemLeft.Solid.cube == null ||
                itemRight.Solid == null || itemRight.Solid.cube == null)
            {
                return result;
            }

            MbCube leftCube = itemLeft.Solid.cube;
            MbCube rightCube = itemRight.Solid.cube;

            // Overlapping boxes give no useful lower bound, so the exact shell distance is
            // computed right away.
            if (leftCube.Intersect(rightCube))
            {
                double dist = GetDistanceBetweenItems(itemLeft.Solid.shell, itemRight.Solid.shell, tolerance);
                // With minDistance 5, an exact distance of 0 or 3 is recorded and 5 is not. A
                // distance of -1, meaning none was found, fails the first test and is not
                // recorded.
                if (Util.FGE(dist, 0, tolerance) && Util.FLT(dist, minDistance, tolerance))
                {
                    result = false;
                    // The entry text is the limit. Output, when requested, is the measured
                    // distance that broke it.
                    JsReportCheckEntry entry = new JsReportCheckEntry(minDistance.ToString(), 
                        new List<string>() { itemLeft.IfcGlobalId }, new List<string>() { itemRight.IfcGlobalId });
                    if (isCalculateDistanceAccurate)
                    {
                        entry.Output = dist.ToString();
                    }
                    // Pair actions from CheckMinDistance run in parallel on the same check, so the
                    // add is locked.
                    lock (check.Entries)
                    {
                        check.Entries.Add(entry);
                    }
                }
            }
            else
            {
                // The box distance is only a lower bound of the solids' distance: when the boxes
                // are apart and closer than the minimum, the exact distance is computed, and the
                // pair is recorded unless it is found and reaches the minimum. Output gets the
                // exact distance when it is found below the minimum.
                if (Util.FLT(GetDistanceBetweenItemCubes(leftCube.xMin, leftCube.yMin, leftCube.zMin, leftCube.xMax, leftCube.yMax, leftCube.zMax, false,
                    rightCube.xMin, rightCube.yMin, rightCube.zMin, rightCube.xMax, rightCube.yMax, rightCube.zMax, false, tolerance), minDistance, tolerance))
                {
                    // With minDistance 5 and a box distance of 3, an exact distance of 4 is
                    // recorded with Output 4, while an exact distance of 6 returns without an
                    // entry.
                    double dist = GetDistanceBetweenItems(itemLeft.Solid.shell, itemRight.Solid.shell, tolerance);
                    if (Util.FGE(dist, 0, tolerance) && Util.FGE(dist, minDistance, tolerance))
                        return result;
                    result = false;
                    JsReportCheckEntry entry = new JsReportCheckEntry(minDistance.ToString(),
                        new List<string>() { itemLeft.IfcGlobalId }, new List<string>() { itemRight.IfcGlobalId });
                    if (isCalculateDistanceAccurate)
                    {
                        if (Util.FGE(dist, 0, tolerance) && Util.FLT(dist, minDistance, tolerance))
                        {
                            entry.Output = dist.ToString();
                        }
                    }
                    lock (check.Entries)
                    {
                        check.Entries.Add(entry);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Функция проверки на максимальное расстояние между двумя объектами Ifc
        /// </summary>
        /// <param name="itemLeft">Первый объект Ifc</param>
        /// <param name="itemRight">Второй объект Ifc</param>
        /// <param name="maxDistance">Максимальное расстояние, с которым происходит проверка</param>
        /// <returns>
        /// false - расстояние между объектами больше максимального
        /// null - нарушение не обнаружено или объекты без геометрии
        /// </returns>
        public static bool? IsDistanceBetweenObjectsValidToMaxDistance(ModelItem itemLeft, ModelItem itemRight, double maxDistance,
            JsReportCheck check, bool isCalculateDistanceAccurate, double tolerance)
        {
            // The method returns false for a recorded violation and null otherwise, just like the
            // minimum-distance version.
            bool? result = null;

            if (itemLeft.Solid == null || itemLeft.Solid.cube == null ||
                itemRight.Solid == null || itemRight.Solid.cube == null)
            {
                return result;
            }

            MbCube leftCube = itemLeft.Solid.cube;
            MbCube rightCube = itemRight.Solid.cube;

            // Overlapping boxes are decided only by the exact shell distance.
            if (leftCube.Intersect(rightCube))
            {
                double dist = GetDistanceBetweenItems(itemLeft.Solid.shell, itemRight.Solid.shell, tolerance);
                // With maxDistance 10, an exact distance of 12 is recorded and 10 is not. A
                // distance of -1 is not recorded.
                if (Util.FGE(dist, 0, tolerance) && Util.FGT(dist, maxDistance, tolerance))
                {
                    result = false;
                    JsReportCheckEntry entry = new JsReportCheckEntry(maxDistance.ToString(),
                        new List<string>() { itemLeft.IfcGlobalId }, new List<string>() { itemRight.IfcGlobalId });
                    if (isCalculateDistanceAccurate)
                    {
                        entry.Output = dist.ToString();
                    }
                    lock (check.Entries)
                    {
                        check.Entries.Add(entry);
                    }
                }
            }
            else
            {
                // The solids are at least as far apart as their boxes. A box distance above the
                // maximum therefore already means the solids exceed it; below it, only the exact
                // distance, where found, can show that they do.
                if (Util.FGT(GetDistanceBetweenItemCubes(leftCube.xMin, leftCube.yMin, leftCube.zMin, leftCube.xMax, leftCube.yMax, leftCube.zMax, false,
                    rightCube.xMin, rightCube.yMin, rightCube.zMin, rightCube.xMax, rightCube.yMax, rightCube.zMax, false, tolerance), maxDistance, tolerance) ||
                    Util.FGT(GetDistanceBetweenItems(itemLeft.Solid.shell, itemRight.Solid.shell, tolerance), maxDistance, tolerance))
                {
                    // With maxDistance 10, a box distance of 12 records the pair without measuring
                    // the shells. A box distance of 8 with an exact distance of 11 records it as
                    // well.
                    result = false;
                    JsReportCheckEntry entry = new JsReportCheckEntry(maxDistance.ToString(),
                        new List<string>() { itemLeft.IfcGlobalId }, new List<string>() { itemRight.IfcGlobalId });
                    if (isCalculateDistanceAccurate)
                    {
                        // The exact distance is computed again here for Output. It is attached
                        // only when it is found and actually exceeds the limit.
                        double dist = GetDistanceBetweenItems(itemLeft.Solid.shell, itemRight.Solid.shell, tolerance);
                        if (Util.FGE(dist, 0, tolerance) && Util.FGT(dist, maxDistance, tolerance))
                        {
                            entry.Output = dist.ToString();
                        }
                    }
                    lock (check.Entries)
                    {
                        // The lock is required because CheckMaxDistance runs many pairs on this
                        // check in parallel.
                        check.Entries.Add(entry);
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Функция преобразования трехмерной точки на проверочную проекционную плоскость
        /// </summary>
        /// <param name="p">Точка, которую необходимо преобразовать</param>
        /// <param name="vN">Направление проецирования</param>
        private static MbCartPoint Get2dPointBy3dPointRotationToZ(MbCartPoint3D p, MbVector3D vN)
        {
            // Rotates p so that the unit direction -vN maps onto +Z, using Rodrigues' formula
            // around the axis (-vN)×Z, and returns the rotated x and y. Points already projected
            // onto a plane with normal vN all end up with the same z, so x and y are their plane
            // coordinates.
            MbVector3D vectorRotationAxis = -vN;
            vectorRotationAxis.Normalize();
            MbVector3D targetAxis = new MbVector3D(0, 0, 1);

            // cos is the cosine of the angle between -vN and Z, and sin is derived from it as a
            // non-negative value.
            double cos = (vectorRotationAxis.z / (Math.Sqrt(Math.Pow(vectorRotationAxis.x, 2) + Math.Pow(vectorRotationAxis.y, 2) + Math.Pow(vectorRotationAxis.z, 2))));
            double sin = Math.Sqrt(1 - Math.Pow(cos, 2));

            // The rotation axis is the cross product of the direction with Z, normalized. For
            // vN=(-1,0,0) the direction is (1,0,0) and the axis is (0,-1,0).
            MbVector3D rotationMatrixCoordinates = new MbVector3D((vectorRotationAxis.y * targetAxis.z - vectorRotationAxis.z * targetAxis.y),
                                                                  (vectorRotationAxis.z * targetAxis.x - vectorRotationAxis.x * targetAxis.z),
                                                                  (vectorRotationAxis.x * targetAxis.y - vectorRotationAxis.y * targetAxis.x));
            rotationMatrixCoordinates.Normalize();

            double nx = rotationMatrixCoordinates.x;
            double ny = rotationMatrixCoordinates.y;
            double nz = rotationMatrixCoordinates.z;
            // These are the first two rows of the rotation matrix. For vN=(-1,0,0), cos is 0 and
            // sin is 1, so (5,2,3) maps to x=-3 and y=2.
            double x = p.x * (cos + (1 - cos) * Math.Pow(nx, 2))
                + p.y * ((1 - cos) * nx * ny - sin * nz)
                + p.z * ((1 - cos) * nx * nz + sin * ny);
            double y = p.x * ((1 - cos) * ny * nx + sin * nz)
                + p.y * (cos + (1 - cos) * Math.Pow(ny, 2))
                + p.z * ((1 - cos) * ny * nz - sin * nx);
            // The rotated z is not computed, because only the in-plane coordinates are needed.
            return new MbCartPoint(x, y);
        }

        /// <summary>
        /// Функция определения минимального расстояния между двумя частями объекта Ifc
        /// </summary>
        /// <param name="itemLeftFaces">Левая часть объекта Ifc</param>
        /// <param name="itemRightFaces">Правая часть объекта Ifc</param>
        /// <returns>
        /// Расстояния между самыми близкими гранями объектов Ifc
        /// </returns>
        public static double GetDistanceBetweenItems(List<MbFace> itemLeftFaces, List<MbFace> itemRightFaces)
        {
            // Measures every left face against every right face in parallel and returns the
            // smallest result.
            List<double> minDistances = new List<double>();
            List<Action> actions = new List<Action>();
            for (int i = 0; i < itemLeftFaces.Count; i++)
            {
                MbFace leftSolidFace = itemLeftFaces[i];
                for (int j = 0; j < itemRightFaces.Count; j++)
                {
                    MbFace rightSolidFace = itemRightFaces[j];
                    // leftSolidFace and rightSolidFace are declared inside the loops, so each
                    // delegate keeps its own pair of faces.
                    actions.Add(delegate
                    {
                        MbCartPoint3D pMin1 = new MbCartPoint3D();
                        MbCartPoint3D pMin2 = new MbCartPoint3D();
                        double distToFace = leftSolidFace.DistanceToFace(rightSolidFace, pMin1, pMin2);
                        lock (minDistances)
                        {
                            minDistances.Add(distToFace);
                        }
                    });
                }
            }
            System.Threading.Tasks.Parallel.Invoke(actions.ToArray());
            // When either face list is empty, no distances exist and Min throws
            // InvalidOperationException.
            return minDistances.Min();
        }

        /// <summary>
        /// Функция определения минимального расстояния между оболочками двух объектов Ifc
        /// </summary>
        /// <param name="faceShellLeft">Оболочка первого объекта Ifc</param>
        /// <param name="faceShellRight">Оболочка второго объекта Ifc</param>
        /// <returns>
        /// Расстояния между самыми близкими объектами Ifc
        /// -1 - расстояние не определено
        /// </returns>
        public static double GetDistanceBetweenItems(MbFaceShell faceShellLeft, MbFaceShell faceShellRight, double tolerance)
        {
            // The shell distance starts at -1, and -1 is returned when DistanceToShell fails or
            // yields no data.
            double minDistance = -1;
            List<MbShellsDistanceData> dist = new List<MbShellsDistanceData>();
            if (faceShellLeft.DistanceToShell(faceShellRight, 0, false, 0, dist))
            {
                for (int i = 0; i < dist.Count; i++)
                {
                    double maybeMinDistance = dist[i].GetMinDistanse();
                    // The test against zero lets the first value replace the starting -1. For
                    // values 3.2, 1.5 and 2, the minimum goes from -1 to 3.2, then to 1.5, and
                    // stays at 1.5.
                    if (Util.FLT(maybeMinDistance, minDistance, tolerance) || Util.FLT(minDistance, 0, tolerance))
                    {
                        minDistance = maybeMinDistance;
                    }
                }
            }
            return minDistance;
        }

        /// <summary>
        /// Forwards to McC3D.GetDistanceBetweenIfcItems and returns its out value unchanged.
        /// </summary>
        public static double GetDistanceBetweenItems(IfcItem itemLeft, IfcItem itemRight)
        {
            double result = -1f;
            McC3D.GetDistanceBetweenIfcItems(itemLeft, itemRight, 0, false, 0, out result);
            return result;
        }

        /// <summary>
        /// Forwards the two boxes' corners and normalize flags to McC3D.GetDistanceBetweenItemCubes
        /// and returns its out value. The distance checks above call it with both flags false.
        /// </summary>
        public static double GetDistanceBetweenItemCubes(double leftMinX, double leftMinY, double leftMinZ, double leftMaxX, double leftMaxY, double leftMaxZ,
            bool leftNormalize, double rightMinX, double rightMinY, double rightMinZ, double rightMaxX, double rightMaxY, double rightMaxZ,
            bool rightNormalize, double tolerance)
        {
            double result = -1f;
            McC3D.GetDistanceBetweenItemCubes(leftMinX, leftMinY, leftMinZ, leftMaxX, leftMaxY, leftMaxZ, leftNormalize,
            rightMinX, rightMinY, rightMinZ, rightMaxX, rightMaxY, rightMaxZ, rightNormalize,
            tolerance, out result);
            return result;
        }

        #endregion

        #region Вычисления атрибутов некоторых объектов

        public static void GetAttributeSumOfGroup(JsReport report, string name, List<ModelItem> items, string attributeName)
        {
            // The check is added first and then gets a single entry holding the sum. Items without
            // the attribute add nothing to the sum.
            JsReportCheck check = new JsReportCheck(name, $"Суммарная атрибутов \"{attributeName}\" группы");
            report.Checks.Add(check);
            List<string> idsLeft = new List<string>();
            double sum = 0;
            for (int leftInd = 0; leftInd < items.Count; leftInd++)
            {
                ModelItem item = items[leftInd];
                if (item.AttributesNumeric.ContainsKey(attributeName))
                {
                    sum += item.AttributesNumeric[attributeName];
                }
                // Every item id is listed, including items that lack the attribute, so the entry
                // names the whole group.
                idsLeft.Add(item.IfcGlobalId);
            }
            // sum.ToString uses the current culture, so the decimal separator in the entry depends
            // on the machine.
            check.Entries.Add(new JsReportCheckEntry(sum.ToString(), idsLeft, null));
        }

        public static void GetAreaAttributeSumOfGoup(JsReport report, string name, List<ModelItem> items)
        {
            JsReportCheck checkSum = new JsReportCheck(name, "Суммарная атрибутов Площадь группы");
            report.Checks.Add(checkSum);
            List<string> idsLeft = new List<string>();
            List<Action> actions = new List<Action>();
            List<double> areas = new List<double>();
            // Exactly one area attribute is taken per item, in this order of priority. An item
            // holding floor area 50 and footprint area 60 adds 50, and an item with none of the
            // three adds nothing.
            string attributeNameGrossArea = "BaseQuantities.GrossArea, м²";
            string attributeNameGrossFloorArea = "BaseQuantities.GrossFloorArea, м²";
            string attributeNameGrossFootprintArea = "BaseQuantities.GrossFootprintArea, м²";
            for (int leftInd = 0; leftInd < items.Count; leftInd++)
            {
                ModelItem item = items[leftInd];
                actions.Add(delegate
                {
                    string attribute = string.Empty;
                    if (item.AttributesNumeric.ContainsKey(attributeNameGrossArea))
                    {
                        attribute = attributeNameGrossArea;
                    }
                    else if (item.AttributesNumeric.ContainsKey(attributeNameGrossFloorArea))
                    {
                        attribute = attributeNameGrossFloorArea;
                    }
                    else if (item.AttributesNumeric.ContainsKey(attributeNameGrossFootprintArea))
                    {
                        attribute = attributeNameGrossFootprintArea;
                    }
                    if (!string.IsNullOrEmpty(attribute))
                    {
                        double area = item.AttributesNumeric[attribute];
                        // Several item actions add to the same list at once, so each add is
                        // locked.
                        lock (areas)
                        {
                            areas.Add(area);
                        }
                    }
                });
                // The ids are added on the calling thread while the actions are built, so the list
                // needs no lock.
                idsLeft.Add(item.IfcGlobalId);
            }
            System.Threading.Tasks.Parallel.Invoke(actions.ToArray());
            // Sum runs after Parallel.Invoke has returned, when every area has been added.
            double sum = areas.Sum();
            checkSum.Entries.Add(new JsReportCheckEntry(sum.ToString(), idsLeft, null));
        }

        public static void ObjectsCountInGroup(JsReport report, string name, List<ModelItem> items)
        {
            // A null list adds no check at all. An empty list adds a check whose entry is "0".
            if (items == null)
            {
                return;
            }
            JsReportCheck check = new JsReportCheck(name, "Количество объектов в группе");
            report.Checks.Add(check);
            check.Entries.Add(new JsReportCheckEntry(items.Count.ToString(), null, null));
        }


        /// <summary>
        /// Функция рассчета количества видимых линий на проекции
        /// </summary>
        /// <param name="solids">Объекты для рассчета количества линий</param>
        /// <param name="axisZ">Направление проецирования</param>
        /// <param name="curvePoints">Точки видимых линий</param>
        public static int GetProjectionVisibleCurvesCount(List<MbSolid> solids, MbVector3D axisZ, List<PointF[]> curvePoints = null)
        {
            // Counts the visible parts of all edge and face vestige curves of the solids as seen
            // along axisZ. When curvePoints is given, it also adds the 2D basis points of each
            // visible part.
            int result = 0;
            List<MbLump> lumps = new List<MbLump>();
            foreach (var solid in solids)
            {
                // Each solid is wrapped in a lump with a default MbMatrix3D, and all lumps go into
                // one projection.
                MbLump lump = new MbLump(solid, new MbMatrix3D());
                lumps.Add(lump);
            }

            MbPlacement3D placement3D = new MbPlacement3D();
            // The view placement sits at the origin with axisZ as its Z axis. The returned curve
            // points are in the coordinates of this placement.
            placement3D.Init(new MbCartPoint3D(0, 0, 0), axisZ, false);

            MbProjectionsObjects projsObjs = new MbProjectionsObjects();
            MbVEFVestiges vestiges = new MbVEFVestiges();
            MbMapVisibilityMode mapVisOp = new MbMapVisibilityMode(false, false, false, false, false);

            // A single GetVestiges call computes the vestiges for all lumps together.
            MapCreateFunctions.GetVestiges(placement3D, 0, lumps, projsObjs, out vestiges, mapVisOp, NetC3D.Math.DefaultMathVersion(), true);

            List<MbCurveVestige> cvs = new List<MbCurveVestige>();
            // Curve data is gathered from the edge vestiges first and then from the curve lists of
            // the face vestiges. Both kinds add to the count.
            for (ulong i = 0; i < vestiges.EdgeVestigesCount(); i++)
            {
                var v = vestiges.GetEdgeVestige(i);
                cvs.Add(v.curveInfo);
            }

            for (ulong i = 0; i < vestiges.FaceVestigesCount(); i++)
            {
                var f = vestiges.GetFaceVestige(i);
                for (int j = 0; j < f.curveInfos.Count; j++)
                {
                    cvs.Add(f.curveInfos.ToList()[j]);
                }
            }

            for (int i = 0; i < cvs.Count; i++)
            {
                List<MbCurve> mbCurves = new List<MbCurve>();
                MbCurveVestige cv = cvs[i];
                // Every visible part adds one to the count, and its curve is fetched only when
                // points are requested.
                for (uint j = 0; j < cv.visiblePartsCount; j++)
                {
                    if (curvePoints != null)
                    {
                        mbCurves.Add(cv._GetVisibleCurve(j));
                    }
                    result++;
                }
                if (curvePoints != null)
                {
                    for (int j = 0; j < mbCurves.Count; j++)
                    {
                        MbCurve mc = mbCurves[j];
                        MbControlData mcd = new MbControlData();
                        // Each visible curve becomes one PointF array, built from its basis points
                        // with x and y cast to float.
                        mc.GetBasisPoints(mcd);
                        uint countMcd = mcd.Count();
                        PointF[] pf = new PointF[countMcd];
                        for (uint i_mcd = 0; i_mcd < countMcd; i_mcd++)
                        {
                            MbCartPoint mcp = new MbCartPoint();
                            mcd.GetPoint(i_mcd, mcp);
                            pf[i_mcd] = new PointF((float)mcp.x, (float)mcp.y);
                        }
                        curvePoints.Add(pf);
                    }
                }
            }

            return result;
        }

        #endregion

        #region Создание общего MbMesh по IfcMesh'ам

        /// <summary>
        /// Функция создания общей полигональной сетки по списку полигональных сеток
        /// </summary>
        /// <param name="ifcMeshes">Список полигональных сеток, из которых создается общая полигональная сетка</param>
        /// <returns>
        /// MbMesh
        /// </returns>
        public static MbMesh CreateMergedMbMeshByIfcMeshes(List<IfcMesh> ifcMeshes)
        {
            // Each IfcMesh becomes its own grid inside a separate MbMesh before being appended, so
            // vertex indices stay local to their own mesh.
            MbMesh allMeshes = new MbMesh();
            foreach (var ifcMesh in ifcMeshes)
            {
                MbMesh currMesh = new MbMesh();
                CreateMbGridInMbMeshByIfcMesh(currMesh, ifcMesh);
                allMeshes.AddMesh(currMesh);
            }
            return allMeshes;
        }

        /// <summary>
        /// Функция создания полигональной сетки в MbMesh
        /// </summary>
        /// <param name="mbMesh">MbMesh - куда будет записываться полигональная сетка</param>
        /// <param name="ifcMesh">полигональная сетка элемента Ifc</param>
        private static MbGrid CreateMbGridInMbMeshByIfcMesh(MbMesh mbMesh, IfcMesh ifcMesh)
        {
            // A new grid is added to mbMesh and filled with the IfcMesh's points, normals and
            // triangles, which are read from flat arrays in triples.
            MbGrid currGrid = mbMesh.AddGrid();
            double[] positionCoordinates = ifcMesh.PositionCoordinates;
            List<string> posIndex = new List<string>();
            // Only complete triples are read. Seven coordinates give 2 points, and the seventh
            // value is dropped.
            for (int i = 0; i <= (positionCoordinates.Count() - 3); i = i + 3)
            {
                MbFloatPoint3D p1 = new MbFloatPoint3D(positionCoordinates[i], positionCoordinates[i + 1], positionCoordinates[i + 2]);
                currGrid.AddPoint(p1);
                posIndex.Add(string.Format("{0} {1} {2}", positionCoordinates[i], positionCoordinates[i + 1], positionCoordinates[i + 2]));
            }

            double[] normalCoordinates = ifcMesh.NormalCoordinates;
            List<string> normIndex = new List<string>();
            for (int i = 0; i <= (normalCoordinates.Count() - 3); i = i + 3)
            {
                // The normals are converted to float vectors, while the positions keep double
                // input through MbFloatPoint3D's constructor.
                MbFloatVector3D vector3D = new MbFloatVector3D((float)normalCoordinates[i], (float)normalCoordinates[i + 1], (float)normalCoordinates[i + 2]);
                currGrid.AddNormal(vector3D);
                normIndex.Add(string.Format("{0} {1} {2}", (float)normalCoordinates[i], (float)normalCoordinates[i + 1], (float)normalCoordinates[i + 2]));
            }

            int[] trianglesIndex = ifcMesh.TriangleIndices;
            List<string> triIndex = new List<string>();
            // Triangle indices are cast to uint unchanged, so they must refer to positions within
            // the same IfcMesh.
            for (int i = 0; i <= (trianglesIndex.Count() - 3); i = i + 3)
            {
                MbTriangle tri = new MbTriangle((uint)trianglesIndex[i], (uint)trianglesIndex[i + 1], (uint)trianglesIndex[i + 2]);
                currGrid.AddTriangle(tri);
                triIndex.Add(string.Format("{0} {1} {2}", (uint)trianglesIndex[i], (uint)trianglesIndex[i + 1], (uint)trianglesIndex[i + 2]));
            }
            return currGrid;
        }

        /// <summary>
        /// Функция создания полигональных сеток по списку полигональных сеток в список MbGrid
        /// </summary>
        /// <param name="ifcMeshes">Список полигональных сеток, из которых создаются полигональные сетки</param>
        /// <returns>
        /// List<MbGrid>
        /// </returns>
        public static List<MbGrid> CreateMbGridsByIfcMeshes(List<IfcMesh> ifcMeshes)
        {
            // Each grid is created in its own new MbMesh, so the grids in the returned list stay
            // separate.
            List<MbGrid> mbGrids = new List<MbGrid>();
            foreach (var ifcMesh in ifcMeshes)
            {

                MbGrid currGrid = CreateMbGridInMbMeshByIfcMesh(new MbMesh(), ifcMesh);
                mbGrids.Add(currGrid);
            }
            return mbGrids;
        }
        #endregion

        #region пробные тесты коллизий

        /// <summary>
        /// Builds two unit squares at z=0, one from (0,0) to (1,1) and one from (1,1) to (2,2),
        /// which share only the corner (1,1). Each is turned into a solid and added to one
        /// collision utility, and exceptions are logged by their message.
        /// </summary>
        public static void CollisionTestTwoSurfaces()
        {
            try
            {
                MbCollisionDetectionUtility u = new MbCollisionDetectionUtility();
                double x = 0;
                for (int i = 0; i <= 1; i++)
                {
                    MbMesh mesh = new MbMesh();
                    MbGrid grid = mesh.AddGrid();
                    // The four corners go in counterclockwise order starting at (x,x), and each
                    // gets a normal of (0,0,1).
                    MbFloatPoint3D p1 = new MbFloatPoint3D(0 + x, 0 + x, 0);
                    grid.AddPoint(p1);
                    MbFloatPoint3D p2 = new MbFloatPoint3D(1 + x, 0 + x, 0);
                    grid.AddPoint(p2);
                    MbFloatPoint3D p3 = new MbFloatPoint3D(1 + x, 1 + x, 0);
                    grid.AddPoint(p3);
                    MbFloatPoint3D p4 = new MbFloatPoint3D(0 + x, 1 + x, 0);
                    grid.AddPoint(p4);
                    MbFloatVector3D v1 = new MbFloatVector3D(0, 0, 1);
                    grid.AddNormal(v1);
                    MbFloatVector3D v2 = new MbFloatVector3D(0, 0, 1);
                    grid.AddNormal(v2);
                    MbFloatVector3D v3 = new MbFloatVector3D(0, 0, 1);
                    grid.AddNormal(v3);
                    MbFloatVector3D v4 = new MbFloatVector3D(0, 0, 1);
                    grid.AddNormal(v4);
                    // The square is split into the triangles 0-1-2 and 0-3-2.
                    MbTriangle sideA1 = new MbTriangle(0, 1, 2, true);
                    grid.AddTriangle(sideA1);
                    MbTriangle sideA2 = new MbTriangle(0, 3, 2, true);
                    grid.AddTriangle(sideA2);
                    MbPlacement3D pl = new MbPlacement3D(new MbCartPoint3D(0, 0, 0));
                    MbSolid solid = null;
                    ActionSolid.MeshSolid(mesh, new GridsToShellValues(), new MbSNameMaker(), out solid);
                    // The solid is added with an identity placement, and x then moves the next
                    // square by 1 along both axes.
                    u.AddSolid(solid, pl);
                    x++;
                }
                u.CheckCollisions();
            }
            catch (Exception e)
            {
                Log.ErrorMessage(e.Message);
            }
        }

        /// <summary>
        /// Builds two merged meshes of two overlapping unit squares each and checks them against
        /// each other. The first covers (0,0) to (1.5,1.5) and the second (2,2) to (3.5,3.5).
        /// </summary>
        public static void CollisionTestMergedSurfaces()
        {
            try
            {
                MbCollisionDetectionUtility u = new MbCollisionDetectionUtility();
                MbMesh meshAll = new MbMesh();
                double x = 0;
                for (int i = 0; i <= 1; i++)
                {
                    MbMesh mesh = new MbMesh();
                    MbGrid grid = mesh.AddGrid();
                    MbFloatPoint3D p1 = new MbFloatPoint3D(0 + x, 0 + x, 0);
                    grid.AddPoint(p1);
                    MbFloatPoint3D p2 = new MbFloatPoint3D(1 + x, 0 + x, 0);
                    grid.AddPoint(p2);
                    MbFloatPoint3D p3 = new MbFloatPoint3D(1 + x, 1 + x, 0);
                    grid.AddPoint(p3);
                    MbFloatPoint3D p4 = new MbFloatPoint3D(0 + x, 1 + x, 0);
                    grid.AddPoint(p4);
                    MbFloatVector3D v1 = new MbFloatVector3D(0, 0, 1);
                    grid.AddNormal(v1);
                    MbFloatVector3D v2 = new MbFloatVector3D(0, 0, 1);
                    grid.AddNormal(v2);
                    MbFloatVector3D v3 = new MbFloatVector3D(0, 0, 1);
                    grid.AddNormal(v3);
                    MbFloatVector3D v4 = new MbFloatVector3D(0, 0, 1);
                    grid.AddNormal(v4);
                    MbTriangle sideA1 = new MbTriangle(0, 1, 2, true);
                    grid.AddTriangle(sideA1);
                    MbTriangle sideA2 = new MbTriangle(0, 3, 2, true);
                    grid.AddTriangle(sideA2);
                    meshAll.AddMesh(mesh);
                    // Within a group the squares are offset by 0.5, so the two squares in each
                    // group overlap.
                    x = x + 0.5;
                }
                MbMesh meshAll2 = new MbMesh();
                // The second group starts at 2. Its nearest corner, (2,2), is apart from the first
                // group's farthest corner, (1.5,1.5).
                x = 2;
                for (int i = 0; i <= 1; i++)
                {
                    MbMesh mesh = new MbMesh();
                    MbGrid grid = mesh.AddGrid();
                    MbFloatPoint3D p1 = new MbFloatPoint3D(0 + x, 0 + x, 0);
                    grid.AddPoint(p1);
                    MbFloatPoint3D p2 = new MbFloatPoint3D(1 + x, 0 + x, 0);
                    grid.AddPoint(p2);
                    MbFloatPoint3D p3 = new MbFloatPoint3D(1 + x, 1 + x, 0);
                    grid.AddPoint(p3);
                    MbFloatPoint3D p4 = new MbFloatPoint3D(0 + x, 1 + x, 0);
                    grid.AddPoint(p4);
                    MbFloatVector3D v1 = new MbFloatVector3D(0, 0, 1);
                    grid.AddNormal(v1);
                    MbFloatVector3D v2 = new MbFloatVector3D(0, 0, 1);
                    grid.AddNormal(v2);
                    MbFloatVector3D v3 = new MbFloatVector3D(0, 0, 1);
                    grid.AddNormal(v3);
                    MbFloatVector3D v4 = new MbFloatVector3D(0, 0, 1);
                    grid.AddNormal(v4);
                    MbTriangle sideA1 = new MbTriangle(0, 1, 2, true);
                    grid.AddTriangle(sideA1);
                    MbTriangle sideA2 = new MbTriangle(0, 3, 2, true);
                    grid.AddTriangle(sideA2);
                    meshAll2.AddMesh(mesh);
                    x = x + 0.5;
                }
                // The two merged meshes go into the utility as two objects, both placed at the
                // origin.
                u.AddMesh(meshAll, new MbPlacement3D(new MbCartPoint3D(0, 0, 0)), null);
                u.AddMesh(meshAll2, new MbPlacement3D(new MbCartPoint3D(0, 0, 0)), null);
                u.CheckCollisions();
            }
            catch (Exception e)
            {
                Log.ErrorMessage(e.Message);
            }
        }
        #endregion

        #region Создание ModelItem

        /// <summary>
        /// Функция определения типа Ifc по его названию
        /// </summary>
        /// <param name="typeName">Название типа Ifc</param>
        /// <returns>IfcCommonTypeMapping.IfcCommonType</returns>
        public static IfcCommonTypeMapping.IfcCommonType DetermineIfcCommonType(string typeName)
        {
            // The lower-cased name is matched by substring, in order, so the first match wins.
            // "IfcWallStandardCase" gives IfcWall, and a name containing both "window" and "door"
            // gives IfcWindow.
            string ifcName = typeName.ToLower();
            IfcCommonTypeMapping.IfcCommonType result = IfcCommonTypeMapping.IfcCommonType.IfcDefault;
            if (ifcName.Contains("window"))
            {
                result = IfcCommonTypeMapping.IfcCommonType.IfcWindow;
            }
            else if (ifcName.Contains("door"))
            {
                result = IfcCommonTypeMapping.IfcCommonType.IfcDoor;
            }
            else if (ifcName.Contains("column"))
            {
                result = IfcCommonTypeMapping.IfcCommonType.IfcColumn;
            }
            else if (ifcName.Contains("slab"))
            {
                result = IfcCommonTypeMapping.IfcCommonType.IfcSlab;
            }
            else if (ifcName.Contains("wall"))
            {
                result = IfcCommonTypeMapping.IfcCommonType.IfcWall;
            }
            else if (ifcName.Contains("stair"))
            {
                result = IfcCommonTypeMapping.IfcCommonType.IfcStair;
            }
            else if (ifcName.Contains("space"))
            {
                result = IfcCommonTypeMapping.IfcCommonType.IfcSpace;
            }
            else if (ifcName.Contains("roof"))
            {
                result = IfcCommonTypeMapping.IfcCommonType.IfcRoof;
            }
            else if (ifcName == "ifcbuildingstorey")
            {
                result = IfcCommonTypeMapping.IfcCommonType.IfcStorey;
            }
            else if (ifcName == "ifcbuilding")
            {
                result = IfcCommonTypeMapping.IfcCommonType.IfcBuilding;
            }
            else if (ifcName == "ifcsite")
            {
                result = IfcCommonTypeMapping.IfcCommonType.IfcSite;
            }
            else if (ifcName == "ifcproject")
            {
                result = IfcCommonTypeMapping.IfcCommonType.IfcProject;
            }
            return result;
        }

        /// <summary>
        /// Функция создания 3-мерных объектов из списка объектов Ifc
        /// </summary>
        /// <param name="ifcItems">Список объектов Ifc</param>
        /// <param name="modelItemsByIfcId">Cловарь 3-мерных объектов, отсортированных по ifcId</param>
        /// <param name="modelItemsByType">Словарь 3-мерных объектов, отсортированных по типу</param>
        public static void CreateModelItems(List<IfcItem> ifcItems,
            out Dictionary<int, ModelItem> modelItemsByIfcId, out Dictionary<IfcCommonTypeMapping.IfcCommonType, Dictionary<int, ModelItem>> modelItemsByType)
        {
            // Both dictionaries are created fresh on every call. Items whose merged mesh does not
            // yield a solid are left out of both.
            modelItemsByIfcId = new Dictionary<int, ModelItem>();
            modelItemsByType = new Dictionary<IfcCommonTypeMapping.IfcCommonType, Dictionary<int, ModelItem>>();
            foreach (var item in ifcItems)
            {
                MbSolid solid = null;
                // All meshes of an item are merged and turned into one solid with default
                // grid-to-shell values.
                ActionSolid.MeshSolid(CreateMergedMbMeshByIfcMeshes(item.Meshes), new GridsToShellValues(), new MbSNameMaker(), out solid);
                if (solid != null)
                {
                    ModelItem mi = new ModelItem(item, solid);
                    // When an IfcId appears again, the first ModelItem is kept in both
                    // dictionaries and the later one is dropped.
                    if (!modelItemsByIfcId.ContainsKey(mi.IfcId))
                    {
                        modelItemsByIfcId.Add(mi.IfcId, mi);
                    }
                    // The type group comes from IfcType through DetermineIfcCommonType. Each group
                    // is a dictionary keyed by IfcId.
                    IfcCommonTypeMapping.IfcCommonType ifcCommonType = DetermineIfcCommonType(mi.IfcType);
                    if (modelItemsByType.ContainsKey(ifcCommonType))
                    {
                        if (!modelItemsByType[ifcCommonType].ContainsKey(mi.IfcId))
                        {
                            modelItemsByType[ifcCommonType].Add(mi.IfcId, mi);
                        }
                    }
                    else
                    {
                        modelItemsByType.Add(ifcCommonType, new Dictionary<int, ModelItem>() { { mi.IfcId, mi } });
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Builds a block solid from the cube. It passes four points in this order: the minimum
        /// corner, the corner shifted to xMax, the corner shifted to yMax, and the maximum corner.
        /// </summary>
        public static MbSolid GetCubeSolid(MbCube cube)
        {
            MbCartPoint3D point1 = new MbCartPoint3D(cube.xMin, cube.yMin, cube.zMin);
            MbCartPoint3D point2 = new MbCartPoint3D(cube.xMax, cube.yMax, cube.zMax);
            MbCartPoint3D point3 = new MbCartPoint3D(point2.x, point1.y, point1.z);
            MbCartPoint3D point4 = new MbCartPoint3D(point1.x, point2.y, point1.z);

            MbCartPoint3D_StdVector cubeCoordinates = new MbCartPoint3D_StdVector();
            cubeCoordinates.Add(point1);
            cubeCoordinates.Add(point3);
            cubeCoordinates.Add(point4);
            cubeCoordinates.Add(point2);

            MbSNameMaker cubeName = new MbSNameMaker(0, MbSNameMaker.ESides.SideNone, 0);

            // The Block type and the four points go into ElementarySolid. The solid stays null if
            // the kernel builds nothing.
            ElementaryShellType type = ElementaryShellType.Block;

            MbSolid solid = null;
            ActionSolid.ElementarySolid(new MbElementarySolidParams(ref type, cubeCoordinates, cubeName), out solid);
            return solid;
        }
    }
}
