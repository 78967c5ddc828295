/*
 * Registers interactive test commands through CommandMethod attributes and exercises the host
 * platform's APIs with them: solid previews, drawing-view projection, face loops, part-history
 * ordering, joint-set streaming, cutting tools on KM objects, project insertions, plotting,
 * tables, database property export and group cloning. The commands share no state with each other.
 * They work only through the current document, the current selection and the current project.
 * cmd_CmTest chooses one experiment by comparing a local N against fixed values, and its branches
 * reuse the private helpers ViewSolidBody, GetFirstEntOfType and the joint-set store, save, load
 * and prepare helpers. TestStreamInOut runs TestStreamInOut2 as its last step, so the objects and
 * clones made by the first command are what the second command finds and erases.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

using Pelvira;
using Pelvira.Geometry;
using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Objects;
using Pelvira.Symbols;
using Pelvira.Mc3D;
using Pelvira.Symbols.Tables;
using Pelvira.Graphics;
using Pelvira.Runtime;
using Pelvira.DataServices;
using Pelvira.Projects;
using Pelvira.AplicationServices;

using McObjectId = Pelvira.McObjectId;
using InputFlags = Pelvira.DatabaseServices.InputJigOption;
using mc = Pelvira.Symbols;
namespace McKM.Tests
{
	/// <summary>
	/// Static holder for the command handlers, their private helpers and the nested KmTestAdapter
	/// class; it has no fields, so every handler starts from the document and the selection alone.
	/// </summary>
	public class testCmds
	{

		#region 3D-part
        /// <summary>
        /// Shows the detailed preview of each body in transient graphics and waits for the user.
        /// colors and opacities are matched to bodies by index and may be null or shorter than sbs,
        /// in which case later bodies get the defaults. Those defaults are DarkBlue for faceted
        /// geometry and Yellow for stroke-only geometry, with full opacity. Opacity is clamped to
        /// the range 0 to 1 and written as Transparency = 1 - opacity. For example, 0.4 gives
        /// transparency 0.6.
        /// </summary>
        private static void ViewSolidBody(SolidBody[] sbs, Color[] colors, double[] opacities)
        {
            // Null or empty input shows nothing and does not prompt.
            if (sbs == null || sbs.Length == 0)
                return;
            List<EntityGeometry> geoms = new List<EntityGeometry>();
            for (int k = 0; k < sbs.Length; k++)
            {
                SolidBody sb = sbs[k];
                List<EntityGeometry> entityGeometryList;
                // The preview is converted into a list of geometry pieces. When the out list comes
                // back null, this body adds nothing to the display, and its color and opacity
                // entries are skipped along with it.
                sb.GetModelPreview(SolidBody.PreviewType.DetailedFE, -1).ToGeomEntArray(out entityGeometryList);
                if (entityGeometryList != null)
                {
                    // A null color means no color was given for this index, so each piece is
                    // colored by its own kind further down.
                    Color? color = null;
                    if (colors != null)
                    {
                        if (k < colors.Length)
                            color = colors[k];
                    }
                    // The default opacity is 1, meaning opaque. Transparency is only written when
                    // the final value differs from 1, so pieces without an opacity entry keep
                    // whatever transparency the preview gave them.
                    double? opacity = 1;
                    if (opacities != null)
                    {
                        if (k < opacities.Length)
                        {
                            // Clamping on both sides: -0.2 becomes 0 (fully transparent,
                            // transparency 1), and 1.3 becomes 1, so transparency is left
                            // untouched.
                            opacity = Math.Max(0.0, opacities[k]);
                            opacity = Math.Min(1, (double)opacity);
                        }
                    }
                    foreach (var eg in entityGeometryList)
                    {
                        // Without an explicit color, faceted pieces become DarkBlue and
                        // stroke-only pieces Yellow. A piece with neither facets nor strokes keeps
                        // its original color.
                        if (!color.HasValue)
                        {
                            if (eg.Image3D.HasFacets)
                            {
                                eg.Color = Color.DarkBlue;
                            }
                            else if (eg.Image3D.HasStrokes)
                            {
                                eg.Color = Color.Yellow;
                            }
                        }
                        else
                        {
                            eg.Color = (Color)color;
                        }
                        if ((double)opacity != 1.0)
                        {
                            eg.Transparency = 1 - (double) opacity;
                        }
                    }
                    // The pieces of all bodies are collected into one list, so a single Show call
                    // displays everything together.
                    geoms.AddRange(entityGeometryList);
                }
            }
            Pelvira.Graphics.McTransientGraphics tg = new McTransientGraphics();
            tg.Show(geoms);
            InputJig ij = new InputJig();
            bool bContinue = true;
            // The hidden pick is repeated for as long as each answer is Normal, so the previews
            // stay on screen until the user gives any other answer, such as cancel.
            while (ij.GetEntity("Look at the extruded contour along path",
                                InputFlags.Allow3D | InputFlags.Hidden) .Result == InputResult.ResultCode.Normal && bContinue != false)
                ;
            // Removes every preview shown by this transient graphics object before returning.
            tg.HideAll();
        }
        /// <summary>
        /// Rebuilds jointSet from one joint owner. The list is created when null and cleared
        /// otherwise. The owner is stored first, followed by each child that resolves to a
        /// McParametricObject. The owner and every child id are removed from the container, and the
        /// 0x020000 bit is cleared on each stored object. Callers rely on the owner being at index
        /// 0. Because the owner arrives as its own argument, passing jointSet[0] together with the
        /// same list still works after the Clear.
        /// </summary>
        private static void StoreAndCleanupJointSetSelection(
            McParametricObject jointOwner,
            ref List<McParametricObject> jointSet)
        {
            if (jointSet == null)
                jointSet = new List<McParametricObject>();
            else
                jointSet.Clear();
            jointSet.Add(jointOwner);
            McObjectManager.RemoveFromContainer(jointOwner.ID);
            // Clears the same bit that PrepareForEditingJointSetSelection sets, which that
            // method's comment calls the edit flag.
            jointOwner._ServiceFlags = jointOwner._ServiceFlags & ~0x020000u;
            foreach (McObjectId childId in jointOwner.ChildrenIDs)
            {
                // Children that do not resolve to a parametric object are not stored, but the
                // removal below still runs for them.
                McParametricObject obj = childId.GetObjectOfType<McParametricObject>();
                if (obj != null) // not, for instance, the single internal angle dimension child
                {
                    jointSet.Add(obj);
                    obj._ServiceFlags = obj._ServiceFlags & ~0x020000u;
                }
                // Removal runs for every child id, whether or not the child was stored in the
                // list.
                McObjectManager.RemoveFromContainer(childId);
            }
        }
        /// <summary>
        /// Reverses the cleanup for a stored set. It sets the edit-flag bit and adds each object
        /// back to the container in list order, so the owner is re-added first.
        /// </summary>
        private static void PrepareForEditingJointSetSelection(List<McParametricObject> jointSet)
        {
            foreach (McParametricObject obj in jointSet)
            {
                obj._ServiceFlags |= 0x020000; // edit flag

                McObjectManager.Add2Container(obj);
            }
        }
        /// <summary>
        /// Serialises a joint set into a new platform-dependent stream. The stream holds a version
        /// 1.0 header, the object count, each object's entity data in list order, and a closing
        /// version block. LoadBFObjectsSet reads the same fields in the same order. The returned
        /// stream sits after the written data, so callers rewind it before loading.
        /// </summary>
        private static McStream SaveBFObjectsSet(List<McParametricObject> jointSet)
        {
            McStream stream = new McStream(McStream.ContentType.PlatformDependent);
            stream.PutVersion(1, 0);
            stream.PutInt(jointSet.Count);
            foreach (McParametricObject obj in jointSet)
            {
                obj.DbEntity.write(stream);
            }

            stream.WriteVersionBlockEnd();
            return stream;
        }
        /// <summary>
        /// Reads a stream written by SaveBFObjectsSet. It reads the version pair, then the count,
        /// and then builds that many fresh McParametricObject instances, each filled from the
        /// stream. The results are new objects, not the ones that were saved. A count of 0 returns
        /// an empty list.
        /// </summary>
        private static List<McParametricObject> LoadBFObjectsSet(McStream s)
        {
            List<McParametricObject> jointSet = new List<McParametricObject>();

            short oldVersion, currentVersion;
            // The version values are read to move past the header; nothing below compares them.
            s.GetVersion(out oldVersion, out currentVersion);
            int count;
            s.GetInt(out count);
            for (int i = 0; i < count; ++i)
            {
                McParametricObject obj = new McParametricObject();
                obj.DbEntity.read(s);
                jointSet.Add(obj);
            }
            // Pairs with WriteVersionBlockEnd in SaveBFObjectsSet and closes the block that
            // GetVersion opened.
            s.ReadVersionBlockEnd();
            return jointSet;
        }

        /// <summary>
        /// Weld-data test. It takes the current selection, clears the on-screen selection, lets
        /// WeldDataSelectionService edit a WeldData built with 1, and writes the result into a
        /// stream local to this command.
        /// </summary>
        [Pelvira.Runtime.CommandMethod("stBuildWeld", CommandFlags.Modal | CommandFlags.NoHistory)]
        public static void cmd_BuildWeld()
        {
            McStream stream = new McStream();
            // The ids are captured before the selection is cleared, so the service still receives
            // them.
            ICollection<McObjectId> handles = McObjectManager.SelectionSet.CurrentSelection;
            McObjectManager.SelectionSet.ClearSelection();
            Pelvira.Graphics.McTransientGraphics graphics = new McTransientGraphics();
            WeldData data = new WeldData(1);
            WeldDataSelectionService serv = new WeldDataSelectionService(handles);
            serv.Edit(data);
            data.write(stream);
        }

        /// <summary>
        /// Experiment dispatcher. Each block runs only when N equals its value. Most blocks return,
        /// and the ones that do not simply fall through past checks that cannot match. With N set
        /// to 35, the projection block runs first and returns.
        /// </summary>
        [Pelvira.Runtime.CommandMethod("stTest", CommandFlags.Modal | CommandFlags.Session)]
        public static void cmd_CmTest()
        {
            // Change this value to pick the experiment to run. Values 24 and 26 match no block, so
            // they would run nothing.
            int N = 35;
            #region Подготовка линий проекции
            if (N == 35)
            {
                // Experiment 35 projects the selected 3D objects onto the YZ plane, viewed on the
                // XY plane, and adds the projected geometry to the document as new DbGeometry
                // entities.
                McObjectId[] ids = McObjectManager.SelectObjects("Select 3D-related entities");

                Pelvira.Mc3D.DrawingView fj = new Pelvira.Mc3D.DrawingView();
                fj.Set3dEntsIds(ids, false);

                // Projection and view planes differ on purpose here. Experiment 34 shows XY-on-XY
                // for comparison.
                fj.ProjPlane = Plane3d.YZPlane;
                fj.ViewPlane = Plane3d.XYPlane;
                fj.ShowHiddenLines = true;
                fj.GeomChanged = true;
                fj.DbEntity.Update(); // После изменения дровингвью называем апдэйт для вычисления дров-данных!!!!

                foreach (McObjectId id in ids)
                {
                    // Two passes per object. On pass 0, notVisibleFlag is true and the hidden-line
                    // geometry is requested; on pass 1 it is false and the visible geometry is
                    // requested.
                    for (int ks = 0; ks < 2; ks++)
                    {
                        bool notVisibleFlag = (ks == 0);
                        List<EntityGeometry> lpl =
                            fj.GetProjectedGeometryForObject(id, true, notVisibleFlag);
                        if (lpl != null)
                            foreach (EntityGeometry mcPlineOnPlan in lpl)
                            {
                                DbGeometry dbGeometry = new DbGeometry();
                                EntityGeometry egeometry = new EntityGeometry(mcPlineOnPlan);
                                // Pass 0 pieces are drawn Red with the default line type. Pass 1
                                // pieces are drawn DarkRed with LineType 5. Both use weight 1.
                                egeometry.Color = notVisibleFlag ? Color.Red : Color.DarkRed;
                                egeometry.Weight = 1;
                                if (!notVisibleFlag) egeometry.LineType = 5;
                                dbGeometry.Geometry = egeometry;
                                dbGeometry.DbEntity.AddToCurrentDocument();
                            }
                    }
                }
                return;
            }

            #endregion
            // Experiment 34 projects the selection twice with the same view. The XY projection is
            // added in Red, and the YZ projection is added in Yellow, moved 300 units along X so
            // the two results do not overlap.
            if (N == 34)
            {
                McObjectId[] ids = McObjectManager.SelectObjects("Select 3D-related entities");

                Pelvira.Mc3D.DrawingView fj = new Pelvira.Mc3D.DrawingView();
                fj.Set3dEntsIds(ids, false);

                fj.ProjPlane = Plane3d.XYPlane;
                fj.ViewPlane = Plane3d.XYPlane;
                fj.ShowHiddenLines = true;
                fj.GeomChanged = true;
                fj.DbEntity.Update(); // После изменения дровингвью называем апдэйт для вычисления дров-данных!!!!
                //Вывод геометрии 2d на плоскость вида используя видимость ребер
                foreach (var entityGeometry in fj.DbEntity.Entity.GeometryCache)
                {
                    DbGeometry dbGeometry = new DbGeometry();
                    EntityGeometry egeometry = new EntityGeometry(entityGeometry);
                    egeometry.Color = Color.Red;
                    egeometry.Weight = 1;
                    dbGeometry.Geometry = egeometry;
                    dbGeometry.DbEntity.AddToCurrentDocument();
                }

                // The projection plane is switched and the view recomputed. The cache is read
                // again only after this second Update, so the yellow copy reflects the YZ
                // projection.
                fj.ProjPlane = Plane3d.YZPlane; fj.GeomChanged = true;
                fj.DbEntity.Update(); // После изменения дровингвью называем апдэйт для вычисления дров-данных!!!!
                // The 300-unit X shift is applied to each copied piece before it is stored. For
                // example, a point at (10, 5, 0) ends up at (310, 5, 0).
                Matrix3d disp = Matrix3d.Displacement(new Vector3d(300, 0, 0));
                foreach (var entityGeometry in fj.DbEntity.Entity.GeometryCache)
                {
                    DbGeometry dbGeometry = new DbGeometry();
                    EntityGeometry egeometry = new EntityGeometry(entityGeometry);
                    egeometry.Color = Color.Yellow;
                    egeometry.Weight = 1;
                    egeometry.TransformBy(disp);
                    dbGeometry.Geometry = egeometry;
                    dbGeometry.DbEntity.AddToCurrentDocument();
                }
                return;
            }
            // Experiment 33 asks for 3D models of each selected solid and releases them straight
            // away.
            if (N == 33)
            {
                //Извлечение граней
                IntPtr[] array = null;
                McObjectId[] ids = McObjectManager.SelectObjects("Select 3D-related entities");
                foreach (McObjectId id in ids)
                {
                    // The array is filled by reference. Release3dModels is called only when the
                    // get call reports success, so a failed id never reaches the release call.
                    if (Service.Get3dModelsFromSolid(id, ref array))
                    {
                        Service.Release3dModels(array);
                    }
                }
                return;
            }
            // Experiment 32 fills an Image3d with face data from four points, first without
            // normals and then with one -Z normal per point, and finally sets edge data. This
            // block does not return, so control falls through to checks that cannot match.
            if (N == 32)
            {
                Point3d[] pts = new Point3d[]
                {
                    new Point3d(0, 0, 0),new Point3d(100, 0, 0),new Point3d(100, 100, 0),new Point3d(0, 1000, 0)
                };
                // The face indexes refer to positions in pts, so every entry here names one of the
                // four points above.
                int[] indexes = new int[]
                {
                    0, 1, 2, 1, 2, 3
                };
                Image3d image = new Image3d();
                image.SetFacesPoints(pts, null, indexes);
                // One normal per point, matching the four entries of pts, all pointing along -Z.
                Vector3d[] norms = new Vector3d[]
                {
                    -Vector3d.ZAxis, -Vector3d.ZAxis, -Vector3d.ZAxis, -Vector3d.ZAxis
                };
                image.SetFacesPoints(pts, norms, indexes);
                //Добавляем ребра
                int[] edIndexes = new int[] {4};
                image.SetEdgesPoints(pts, edIndexes);
            }

            // Experiment 31 inserts references to the active document's blocks. The first block is
            // placed 1000 units along X. When there are at least two blocks, a second reference is
            // added and then rebound to the second block and placed 5000 units along X.
            if (N == 31)
            {
                List<McObjectId> listBlocks = McDocumentsManager.GetActiveDoc().GetBlocks();

                // A null or empty block list ends the experiment before any reference is made.
                if (listBlocks == null || listBlocks.Count == 0)
                    return;
                McBlockRef bref = new McBlockRef();
                bref.SetBlock(McDocumentsManager.GetDocument(listBlocks[0]));
                bref.DbEntity.AddToCurrentDocument();
                bref.DbEntity.Transform(Matrix3d.MakeTranslation(1000, 0, 0));
                if (listBlocks.Count >= 2)
                {
                    McBlockRef bref2 = new McBlockRef();
                    bref2.SetBlock(McDocumentsManager.GetDocument(listBlocks[0]));
                    bref2.DbEntity.AddToCurrentDocument();
                    // The second reference is added while bound to the first block and rebound to
                    // the second block only after it is in the document.
                    bref2.SetBlock(McDocumentsManager.GetDocument(listBlocks[1]));
                    bref2.DbEntity.Transform(Matrix3d.MakeTranslation(5000, 0, 0));
                }
                return;
            }
            // Experiment 30 collects every ThreadFeature, child objects included, and reads each
            // one's full-length flag, length, standard-part relation and start and end points. It
            // returns when none are found.
            if (N == 30)
                {
                    if (N == 30)
                    {
                        ObjectFilter threadFilter = new ObjectFilter();
                        threadFilter.AddType(ThreadFeature.TypeID);
                        threadFilter.IncludeChildren = true;
                        List<McObjectId> list = threadFilter.GetObjects();
                        if (list.Count < 1) return;
                        foreach (McObjectId mcObjectId in list)
                        {
                            ThreadFeature thr = mcObjectId.GetObjectOfType<ThreadFeature>();
                            // Ids that do not resolve to a ThreadFeature are skipped. The values
                            // read from the rest stay local to this loop.
                            if (thr != null)
                            {
                                bool full = thr.IsFullLength;
                                double len = thr.Length;
                                bool isStd = thr.RelatesToStdPart;
                                IList<Point3d> pts1 = thr.GetStartPoint(false);
                                IList<Point3d> pts2 = thr.GetEndPoint(false);
                            }
                        }
                    }
                    else
                    {
                        InputJig inputJig = new InputJig();
                        inputJig.For3d = true;
                        inputJig.AutoHighlight = true;
                        var r = inputJig.GetEntity("Выберите цилиндрическую поверхность для построения резьбы:",
                            InputFlags.Object | InputFlags.Allow3D);
                        if (r.Result == InputResult.ResultCode.Cancel)
                            return;
                        McObjectId id = r.ObjectId;
                        if (id.IsNull)
                            return;
                        ThreadFeature obj = new ThreadFeature();
                        if (obj == null) return;
                        obj.ThreadFaceId = r.ObjectId;
                    }
                }

            // Experiment 29 takes the WorkPlane stored under a fixed handle, reads the face loops
            // of its first definition parameter and adds each internal loop to the document in
            // Green. Each missing piece (plane, parameters, loops) ends the experiment early.
            if (N == 29)
                {
                    McObjectId idThreadData = McObjectId.FromHandle(1874);
                    WorkPlane wp = McObjectManager.GetObject(idThreadData).Cast<WorkPlane>();
                    if (wp == null) return;
                    List<McGeomParam> defParams = wp.DefinitionParams;
                    if (defParams.Count < 1) return;
                    LocationLoops face = Service.GetFaceLoops(defParams.First().ID);
                    if (face == null) return;
                    List<Polyline3d> loops = face.Internal;
                    // Визуализация петель
                    bool treeFlag = true;
                    foreach (Polyline3d poly in loops)
                    {
                        DbGeometry dbg = new DbGeometry() {Geometry = poly, DbEntity = {Color = Color.Green}};
                        // AddToCurrentDocument runs for every loop whatever the current flag is,
                        // and its result is combined into the flag with a logical AND.
                        treeFlag = dbg.DbEntity.AddToCurrentDocument() & treeFlag;
                        if (!treeFlag)
                        {
                            Pelvira.Graphics.McTransientGraphics tg = new McTransientGraphics();
                            EntityGeometry eg = poly;
                            eg.Color = Color.Red;
                            tg.Show(eg);
                            InputJig ij = new InputJig();
                            var ret = ij.GetEntity("чтобы продолжите щелкните");
                            tg.HideAll();
                        }
                    }
                }
            if (N == 28)
                {
                    // Experiment 28 lofts a new solid. It adds an empty Mc3dSolid, then asks for
                    // at least two section curves, an optional path curve and optional guide
                    // curves, all as DbGeometry entities, and calls Loft on the solid's body.
                    // Update runs at the end even when the body is null.
                    Mc3dSolid sfeat = new Mc3dSolid();
                    sfeat.DbEntity.AddToCurrentDocument();
                    SolidBody sb = sfeat.GetSolidBody();
                    if (sb != null)
                    {
                        McObjectId[] obIds = McObjectManager.SelectObjects("select sections: ");
                        // With fewer than two sections the experiment returns, and the empty solid
                        // stays in the document.
                        if (obIds.Length < 2) return;
                        DbGeometry d = null;
                        List<EntityGeometry> sections = new List<EntityGeometry>(obIds.Length);
                        foreach (McObjectId obId in obIds)
                        {
                            d = obId.GetObjectOfType<DbGeometry>();
                            sections.Add(d.Geometry);
                        }
                        if (sections == null || sections.Count < 2) return;
                        McObjectId idPath = McObjectManager.SelectObject("select path curve: ");
                        // path stays null when no path curve is picked, and guidecurves stays null
                        // when no guide is selected. Both are passed to Loft as they are.
                        EntityGeometry path = null;
                        if (!idPath.IsNull)
                        {
                            d = idPath.GetObjectOfType<DbGeometry>();
                            path = d.Geometry;
                        }
                        obIds = McObjectManager.SelectObjects("select guide curves: ");
                        List<EntityGeometry> guidecurves = null;
                        if (obIds.Length > 0)
                        {
                            guidecurves = new List<EntityGeometry>(obIds.Length);
                            foreach (McObjectId obId in obIds)
                            {
                                d = obId.GetObjectOfType<DbGeometry>();
                                guidecurves.Add(d.Geometry);
                            }
                        }
                        sb.Loft(sections, path, guidecurves);
                    }
                    sfeat.DbEntity.Update();
                }
            // Experiment 27 displays face contours. Each round picks a face, shows its outer loop
            // in Green and walks the segments of every inner loop. Arc and line segments are shown
            // in Red. For any other segment type the whole inner polyline is shown in Yellow, once
            // for each such segment.
            if (N == 27)
                {
                    //Рисуем контура грани с оформлением и подсветкой
                    InputJig inputJig = new InputJig();
                    inputJig.For3d = true;
                    Pelvira.Graphics.McTransientGraphics TG = new McTransientGraphics();
                    // The try/finally makes sure the transient graphics are hidden even if a call
                    // inside the loop throws.
                    try
                    {
                        while (true)
                        {
                            // Hiding at the start of each round clears the previous face's display
                            // before the next pick.
                            TG.HideAll();
                            // Записываем что будем подсвечивать
                            InputResult r =
                                inputJig.GetEntity(
                                    "Выберите поверхность тела с которого нужно взять контуры:",
                                    InputFlags.Object | InputFlags.WorldDraw | InputFlags.Allow3D);
                            if (r.Result == InputResult.ResultCode.Cancel)
                                break;
                            McObjectId idBody = r.ObjectId;
                            // A pick that yields no object asks again without showing anything. A
                            // face without loops is handled the same way a few lines below.
                            if (idBody.IsNull) continue;
                            LocationLoops looops = Service.GetFaceLoops(r.ObjectId);
                            if (looops == null)
                            {
                                continue;
                            }
                            EntityGeometry external = looops.External;
                            external.Color = Color.Green;
                            TG.Show(external);
                            foreach(Polyline3d poly in looops.Internal)
                            {
                                Polyline3d.SegmentDataOfPolyline segments = poly.Segments;
                                // Segment positions run from 0 to Count - 1 and are cast to uint
                                // for the segment accessors.
                                for(int i=0;i<segments.Count;i++)
                                {
                                    EntityGeometry eg = null;
                                    if(segments.SegType((uint)i) == SegPlType.sgArc || segments.SegType((uint)i) == SegPlType.sgLine)
                                    {
                                        eg = segments.GetSegAt((uint)i, false);
                                        eg.Color = Color.Red;
                                    }
                                    else
                                    {
                                        eg = poly;
                                        eg.Color = Color.Yellow;
                                    }
                                    TG.Show(eg);
                                }
                            }
                            // After the display, cancel ends the experiment. Any other answer
                            // starts a new face pick.
                            r = inputJig.GetEntity("Для завершения нажмите ESC / Enter", InputFlags.None);
                            if (r.Result == InputResult.ResultCode.Cancel || r.Result == InputResult.ResultCode.Cancel)
                            {
                                break;
                            }
                        }
                    }
                    finally
                    {
                        TG.HideAll();
                    }
                }
            // Experiment 25 edits the order of features in a solid's history through jig options.
            // Option 1 lists the items and makes the typed index the last item. Option 2 moves one
            // picked feature before another. Option 3 clears a feature's before id. Cancel at any
            // prompt ends the experiment.
            if (N == 25)
                {
                    InputJig inputJig = new InputJig();
                    inputJig.For3d = true;
                    InputResult r;
                    McObjectId id;
                    do
                    {
                        r = inputJig.SelectObject("Select solid");
                        if (r.Result == InputResult.ResultCode.Cancel)
                            return;
                        id = r.ObjectId;
                    } while (!id.IdentifiesObjectOfType <Mc3dSolid>());
                    id = r.ObjectId;
                    Mc3dSolid el = id.GetObjectOfType<Mc3dSolid>();
                    if (el == null)
                        return;
                    ICollection<McObjectId> par = el.GetPartContents(true);
                    // A solid with no part contents ends the experiment before the option loop
                    // starts.
                    if (par.Count == 0)
                        return;
                    while (true)
                    {
                        // Sets the jig's option commands; the handlers below act on command ids 1
                        // to 3.
                        string cmds = "1;1;1\nSet EOP\nSet EOP;2\nMove part\nMove part;3\nSet null id\nSet null id;";
                        inputJig.SetCommands(cmds);
                        r = inputJig.GetPoint("");
                        if(r.Result == InputResult.ResultCode.Cancel)
                            return;
                        if (r.Result == InputResult.ResultCode.Command)
                        {
                            int cmdId = inputJig.GetCommand().CommandID;
                            // For options 1 to 3 the part contents are read again, so the order
                            // reflects any change made in an earlier round. An empty result ends
                            // the experiment.
                            if (cmdId > 0 && cmdId < 4)
                            {
                                par = el.GetPartContents(true);
                                if (par.Count == 0)
                                    return;
                            }
                            if (cmdId == 1)
                            {
                                // Removes ids that are not history items, or that are sketch
                                // profiles or projection sketch entities. Decrementing i keeps the
                                // position valid after a removal. For example, with [sketch,
                                // featureA], index 0 is removed, i goes back to 0, and featureA is
                                // listed as 0. The printed numbers therefore match positions in
                                // the filtered collection that the index prompt uses.
                                for(int i=0;i<par.Count;i++)
                                {
                                    McObjectId feat = par.ElementAt(i);
                                    if(!feat.IdentifiesObjectOfType<HistoryItem>() ||
                                        feat.IdentifiesObjectOfType<SketchProfile>() ||
                                        feat.IdentifiesObjectOfType<ProjectionSketchEnt>())
                                    {
                                        par.Remove(feat);
                                        i--;
                                    }
                                    else
                                    {
                                        HistoryItem hi = feat.GetObjectOfType<HistoryItem>();
                                        McObjectId objBefore = hi.GetOrderObjBefore();
                                        string txt = "null";
                                        HistoryItem objB = objBefore.GetObjectOfType<HistoryItem>();
                                        if(objB !=null)
                                            txt = objB.Name;
                                        // Shows the item's index, its name and the name of the
                                        // item ordered before it. "null" is shown when there is no
                                        // history item before it.
                                        McContext.ShowNotification(string.Format("\n{0} - {1} \t Object before - {2}",i,hi.Name,txt));
                                    }
                                }
                                // Clears the options so the following prompt shows none.
                                inputJig.SetCommands("");
                                r = inputJig.GetEntity("Select part idx", InputFlags.Hidden);
                                if (r.Result == InputResult.ResultCode.Cancel)
                                    return;
                                int idx = 0;
                                // Text that does not parse as an integer, or falls outside 0 to
                                // Count - 1, is ignored, and the loop shows the options again.
                                if (int.TryParse(inputJig.GetCommand().UserInput, out idx))
                                {
                                    if(idx >= 0 && idx < par.Count)
                                    {
                                        id = par.ElementAt(idx);
                                        HistoryItem feat = id.GetObjectOfType<HistoryItem>();
                                        if (feat != null)
                                        {
                                            // The chosen feature becomes the last part item, and
                                            // every object is then updated so the model reflects
                                            // the new end of the history.
                                            feat.SetAsLastPartItem(false);
                                            McObjectManager.UpdateAll();
                                        }
                                    }
                                }
                            }
                            else if(cmdId ==2)
                            {
                                inputJig.SetCommands("");
                                r = inputJig.GetEntity("Select a part to move", InputFlags.Anything);
                                if (r.Result == InputResult.ResultCode.Cancel)
                                    return;
                                // The first pick must be one of the listed part contents, matched
                                // by its snapped object id.
                                if(par.Contains(r.SnapedObjectId))
                                {
                                    id = r.SnapedObjectId;
                                    HistoryItem feat = id.GetObjectOfType<HistoryItem>();
                                    if (feat != null)
                                    {
                                        inputJig.SetCommands("");
                                        r = inputJig.GetEntity("Select a part before to place", InputFlags.Anything);
                                        if (r.Result == InputResult.ResultCode.Cancel)
                                            return;
                                        id = r.SnapedObjectId;
                                        // When the target pick is an alien solid whose
                                        // HostSmFlattenFeature is not null, that feature replaces
                                        // the snapped id as the target.
                                        Mc3dAlienSolid altSolid = id.GetObjectOfType<Mc3dAlienSolid>();
                                        if (altSolid != null)
                                        {
                                            id = altSolid.HostSmFlattenFeature;
                                            if (!id.IsNull)
                                                r.SnapedObjectId = altSolid.HostSmFlattenFeature;
                                        }
                                        if (par.Contains(r.SnapedObjectId))
                                        {
                                            McObjectId feat2 = r.SnapedObjectId;
                                            // The notification reports whether SetOrderObjBefore
                                            // accepted the move. Objects are updated only when it
                                            // did.
                                            if (!feat.SetOrderObjBefore(feat2, false))
                                            {
                                                McContext.ShowNotification("\nObjects are not moved");
                                            }
                                            else
                                            {
                                                McContext.ShowNotification("\nObject moved");
                                                McObjectManager.UpdateAll();
                                            }
                                        }
                                    }
                                }
                            }
                            else if (cmdId == 3)
                            {
                                inputJig.SetCommands("");
                                r = inputJig.GetEntity("Select a part to reset the before id", InputFlags.Anything);
                                if (r.Result == InputResult.ResultCode.Cancel)
                                    return;
                                if (par.Contains(r.SnapedObjectId))
                                {
                                    id = r.SnapedObjectId;
                                    HistoryItem feat = id.GetObjectOfType<HistoryItem>();
                                    if (feat != null)
                                    {
                                        // Passing McObjectId.Null as the before object resets the
                                        // feature's ordering reference.
                                        feat.SetOrderObjBefore(McObjectId.Null, false);
                                        McObjectManager.UpdateAll();
                                    }
                                }
                            }
                        }
                    }
                }
            // Experiment 23 sweeps two concentric-axis circles (radius 10 at the origin and radius
            // 3 offset by 2 along X) along a three-point polyline with kCut, then offsets a clone
            // of the body by 20 and previews the original.
            if (N == 23)
                {
                    SolidBody bim = new SolidBody(false);
                    CircArc3d arc = new CircArc3d(Point3d.Origin, Vector3d.ZAxis, 10);
                    CircArc3d arc2 = new CircArc3d(new Point3d(2, 0, 0), Vector3d.ZAxis, 3);
                    Polyline3d path = new Polyline3d(new List<Point3d>
                                                          {
                                                              new Point3d(0, 0, 0),
                                                              new Point3d(0, 0, 50),
                                                              new Point3d(50, 0, 100)
                                                          });
                    bim.ExtrudeAlongPath(new List<EntityGeometry> {arc, arc2}, path, BoolOperType.kCut);
                    //Offset исходного тела
                    SolidBody clone = (SolidBody)bim.Clone();
                    clone.Offset(20);
                    // Only bim is passed, so only opacities[0] = 1 is used and the body is drawn
                    // opaque. The second entry has no body to apply to.
                    ViewSolidBody(new [] { bim }, null, new double[] { 1, 0.4 });
                    return;
                }
            // Experiment 22 runs the same weld-data editing as stBuildWeld, inside a 3D input jig
            // that is disposed when the block ends.
            if (N == 22)
                {
                    McStream stream = new McStream();
                    using (InputJig jig = new InputJig())
                    {
                        ICollection<McObjectId> handles = McObjectManager.SelectionSet.CurrentSelection;
                        McObjectManager.SelectionSet.ClearSelection();
                        jig.For3d = true;
                        WeldData data = new WeldData(1);
                        WeldDataSelectionService serv = new WeldDataSelectionService(handles);
                        serv.Edit(data);
                        data.write(stream);
                    }
                }
            // Experiment 21 picks a highlighted edge and reads its geometry and the surface
            // entities linked to it.
            if (N == 21)
                {
                    using (InputJig jig = new InputJig())
                    {
                        jig.For3d = true;
                        InputResult r = jig.GetEntity("Select edge", InputFlags.Highlight | InputFlags.Object);
                        McObjectId id = r.ObjectId;
                        if (!id.IsNull)
                        {
                            EntityGeometry geom = Service.GetFEVGeometry(r.ObjectId);
                            List<McObjectId> ids = Service.GetLinkedFEVsToObject(r.ObjectId, EntityGeomType.kSurfaceEntities, false);
                            bool flag = geom.IsNull();
                        }
                    }
                    return;
                }
            // Experiment 20 round-trips a joint set. It creates a joint from three values, stores
            // and detaches the owner with its children, saves them to a stream and loads fresh
            // copies. It then flags the copies and re-adds them to the container, calls OnEdit on
            // the loaded owner, and finally stores and detaches that owner again.
            if (N == 20)
                {
                    McParametricObject mid = McParametricObject.CreateJointInteractive(
                        new[]
                    {
                        10.0, -5.0, 20.0
                    }
                        );
                    List<McParametricObject> parOb = null;
                    StoreAndCleanupJointSetSelection(mid, ref parOb);
                    //Просто тестируем сохранение объектов
                    McStream stream = SaveBFObjectsSet(parOb);
                    // The stream is rewound so loading starts at the version header that
                    // SaveBFObjectsSet wrote.
                    stream.SeekStart();
                    parOb = LoadBFObjectsSet(stream);
                    PrepareForEditingJointSetSelection(parOb);
                    // The guard only covers OnEdit; the next call also reads parOb[0].
                    if(parOb.Count > 0)
                    {
                        parOb[0].OnEdit();
                    }
                    // parOb[0] is evaluated before the call, so the loaded owner survives the
                    // Clear inside the method and is stored at index 0 again.
                    StoreAndCleanupJointSetSelection(parOb[0], ref parOb);
                    return;
                }
            #region Сравниваем новый метод IntersectSurfces с aрэйхе

            // Experiment 19 intersects surface pairs with Service.IntersectSurfaces. The pairs are
            // two planes through (100, 0, 0) built from the X and Y vectors, a cylinder with each
            // of those planes, a cylinder with a plane built from vector (1, 1, 0), and cylinders
            // whose axis points differ by 20 and by 10 in Y. Further pairs use a cylinder with an
            // inclined (1, 0, 1) axis and a sphere of radius 10 at (50, 50, 20). Each call
            // overwrites curves and pts.
            if (N == 19)
                {
                    Cylinder cylinder1 = new Cylinder(new Point3d(50, 50, 0), new Vector3d(1, 0, 0), 10, 100);
                    Plane3d planeXY = new Plane3d(new Point3d(100, 0, 0), new Vector3d(1, 0, 0));
                    Plane3d planeXZ = new Plane3d(new Point3d(100, 0, 0), new Vector3d(0, 1, 0));
                    Curve3d[] curves;
                    Point3d[] pts;
                    Service.IntersectSurfaces(new EntityGeometry( planeXY), new EntityGeometry(planeXZ), out curves, out pts, Service.Tol3d);
                    Service.IntersectSurfaces(new EntityGeometry(cylinder1), new EntityGeometry(planeXY), out curves, out pts, Service.Tol3d);
                    planeXY = new Plane3d(new Point3d(100, 0, 0), new Vector3d(1, 1, 0));
                    Service.IntersectSurfaces(new EntityGeometry(cylinder1), new EntityGeometry(planeXY), out curves, out pts, Service.Tol3d);
                    Cylinder cylinder2 = new Cylinder(new Point3d(50, 70, 0), new Vector3d(1, 0, 0), 10, 100);
                    Service.IntersectSurfaces(new EntityGeometry(cylinder1), new EntityGeometry(cylinder2), out curves, out pts, Service.Tol3d);
                    Cylinder cylinder3 = new Cylinder(new Point3d(50, 60, 0), new Vector3d(1, 0, 0), 10, 100);
                    Service.IntersectSurfaces(new EntityGeometry(cylinder1), new EntityGeometry(cylinder3), out curves, out pts, Service.Tol3d);
                    Cylinder cylinder4 = new Cylinder(new Point3d(50, 60, 0), new Vector3d(1, 0, 1), 10, 100);
                    Service.IntersectSurfaces(new EntityGeometry(cylinder1), new EntityGeometry(cylinder4), out curves, out pts, Service.Tol3d);
                    Sphere sphere = new Sphere(new Point3d(50, 50, 20), 10);
                    Service.IntersectSurfaces(new EntityGeometry(cylinder1), new EntityGeometry(sphere), out curves, out pts, Service.Tol3d);
                    return;
                }
            #endregion
            // Experiment 18 sweeps a circle along a picked edge. The edge's curve is evaluated at
            // the lower end of its interval with derivative order 1. A radius-10 circle is built
            // at that point using the first vector returned in der, and it is extruded along the
            // edge geometry and previewed.
            if (N == 18)
                {
                    using (InputJig inputJig = new InputJig())
                    {
                        inputJig.For3d = true;
                        InputResult r = inputJig.GetEntity("Select edge", InputFlags.Highlight | InputFlags.Object);
                        McObjectId id = r.ObjectId;
                        if (!id.IsNull)
                        {
                            EntityGeometry geom = Service.GetFEVGeometry(r.ObjectId);
                            // An edge pick with no geometry ends the experiment without a preview.
                            if(!geom.IsNull())
                            {
                                List<Vector3d> der = null;
                                Curve3d cu = geom.AsCurve();
                                Interval interv = cu.GetInterval();
                                Point3d p0 = cu.EvalPoint(interv.Lower, 1, ref der);
                                // der is filled by EvalPoint; the circle takes der[0] where the
                                // other experiments pass an axis vector.
                                CircArc3d arc = new CircArc3d(p0, der[0], 10);
                                List<EntityGeometry> geoms = new List<EntityGeometry>(1)
                                                                 {
                                                                     new EntityGeometry(arc)
                                                                 };
                                SolidBody bim = new SolidBody(false);
                                bim.ExtrudeAlongPath(geoms, geom, BoolOperType.kCut);
                                ViewSolidBody(new [] {bim},null,null);
                            }
                        }
                    }
                    return;
                }
            // Experiment 17 builds the same two-circle sweep along the same polyline as experiment
            // 23 and previews it with the default colors.
            if (N == 17)
                {
                    SolidBody bim = new SolidBody(false);
                    CircArc3d arc = new CircArc3d(Point3d.Origin, Vector3d.ZAxis, 10);
                    CircArc3d arc2 = new CircArc3d(new Point3d(2, 0, 0), Vector3d.ZAxis, 3);
                    Polyline3d path = new Polyline3d(new List<Point3d>
                                                          {
                                                              new Point3d(0, 0, 0),
                                                              new Point3d(0, 0, 50),
                                                              new Point3d(50, 0, 100)
                                                          });
                    bim.ExtrudeAlongPath(new List<EntityGeometry> {arc, arc2}, path, BoolOperType.kCut);
                    ViewSolidBody(new[] {bim},null,null);
                    return;
                }
            // Experiment 16 highlights related topology while the cursor moves. Hovering a curve
            // entity shows the surfaces linked to it, and hovering a surface entity shows the
            // curves linked to it, all in IndianRed. Linked edges are drawn with weight 200.
            // Picking repeats until cancel.
            if (N == 16)
                {
                    InputJig inputJig = new InputJig();
                    inputJig.For3d = true;
                    InputResult r = null;
                    Pelvira.Graphics.McTransientGraphics TG = new McTransientGraphics();
                    McObjectId idPrevHL = McObjectId.Null;
                    // Mask of the curve and surface bits. Hovered geometry with neither bit set
                    // produces no highlight.
                    uint curvesAndSurfacesMask = (uint) (EntityGeomType.kCurveEntities | EntityGeomType.kSurfaceEntities);
                    int linkedEntsWeight = 200;
                    inputJig.MouseMove = (_em, args) =>
                                             {
                                                 McObjectId feaId = args.ObjectId;
                                                 // idPrevHL is captured by the handler and compared
                                                 // on every move. The display is rebuilt only when
                                                 // the hovered id changes, so small mouse moves over
                                                 // the same entity cost nothing.
                                                 if (idPrevHL == feaId)
                                                     return;
                                                 idPrevHL = feaId;
                                                 TG.HideAll();
                                                 if (feaId.IsNull)
                                                     return;
                                                 EntityGeometry fevGeom = Service.GetFEVGeometry(args.ObjectId);
                                                 if (fevGeom == null || ((uint) fevGeom.GeometryType & curvesAndSurfacesMask) == 0)
                                                     return;
                                                 fevGeom.SubentId = feaId;
                                                 fevGeom.Color = Color.LightGoldenrodYellow;
                                                 EntityGeomType returnGeomType = EntityGeomType.kNull;
                                                 // The curve bit is tested first, so geometry
                                                 // carrying both bits is treated as a curve and its
                                                 // linked surfaces are fetched.
                                                 if (((uint) fevGeom.GeometryType & (uint) EntityGeomType.kCurveEntities) != 0)
                                                     returnGeomType = EntityGeomType.kSurfaceEntities;
                                                 else if (((uint) fevGeom.GeometryType & (uint) EntityGeomType.kSurfaceEntities) != 0)
                                                     returnGeomType = EntityGeomType.kCurveEntities;
                                                 List<McObjectId> ids = Service.GetLinkedFEVsToObject(feaId, returnGeomType);
                                                 foreach (McObjectId fevId in ids)
                                                 {
                                                     EntityGeometry linkedGeom = Service.GetFEVGeometry(fevId);
                                                     if (!linkedGeom.IsNull())
                                                     {
                                                         linkedGeom.SubentId = fevId;
                                                         linkedGeom.Color = Color.IndianRed;
                                                         if (fevId.IsEdge)
                                                             linkedGeom.Weight = linkedEntsWeight;
                                                         TG.Show(linkedGeom);
                                                     }
                                                 }
                                             };
                    // bContinue is not changed inside the loop, so cancel is the only way the loop
                    // ends.
                    bool bContinue = true;
                    do
                    {
                        r = inputJig.GetEntity("Point to Face/Edge of KM object",
                                               InputFlags.WorldDraw | InputFlags.Allow3D);
                        if (r.Result == InputResult.ResultCode.Cancel)
                            break;
                        McObjectId idCur = r.ObjectId;
                        if (!idCur.IsNull)
                        {
                            EntityGeometry fevGeom = Service.GetFEVGeometry(r.ObjectId);
                        }
                    } while (bContinue);
                    TG.HideAll();
                    return;
                }
            // Experiment 15 works on the first selected object when it is parametric. It walks its
            // children, clones it, switches the clone to a named implementation, sets its PrmCodes
            // property, updates it, and adds the clone to the container and removes it again.
            if (N == 15)
                {
                    ICollection<McObjectId> col = McObjectManager.SelectionSet.CurrentSelection;
                    if (col.Count > 0)
                    {
                        McObjectId id = col.First();
                        DbGeometry g = id.GetObject() as DbGeometry;
                        id = col.First();
                        McParametricObject realObj = id.GetObject() as McParametricObject;
                        if (realObj != null)
                        {
                            //  Раздел 1
                            foreach (McObjectId i in realObj.ChildrenIDs)
                            {
                                McParametricObject childObj = i.GetObjectOfType<McParametricObject>();
                            }
                            //  Раздел 2
                            McParametricObject testSakObj = realObj.DbEntity.Clone(false).Cast<McParametricObject>();
                            testSakObj.SetImplementationAndProcess("Implementation 1");
                            testSakObj.DbEntity.ObjectProperties["PrmCodes"] = "0:11";
                            testSakObj.DbEntity.Update();
                            McObjectManager.Add2Container(testSakObj);
                            McObjectManager.RemoveFromContainer(testSakObj.ID);
                        }
                    }
                    return;
                }
            if (N == 14)
                {
                    // Adds twelve TClassConvFE objects, built with 1 through 12, to the document.
                    for (int i = 1; i <= 12; i++)
                        McObjectManager.Add2Document(new TClassConvFE(i).DbEntity);
                    return;
                }
            // Experiment 13 works on the first selected parametric object. It clones it, wraps the
            // clone in an ObjGeomRef placed 100 units along X from its ECS and reads that
            // geometry's bounding block. It then adds a TClassParametricWrap to the document and
            // points it at the original object.
            if (N == 13)
                {
                    McParametricObject sakObj = null;
                    ICollection<McObjectId> col = McObjectManager.SelectionSet.CurrentSelection;
                    if (col.Count > 0)
                    {
                        McObjectId id = col.First();
                        DbGeometry g = id.GetObject() as DbGeometry;
                        id = col.First();
                        sakObj = id.GetObject() as McParametricObject;
                        if (sakObj != null)
                        {
                            McParametricObject tmpObj = sakObj.DbEntity.Clone(false).Cast<McParametricObject>();
                            Matrix3d mat;
                            tmpObj.GetECS(out mat);
                            // Composes a 100-unit X shift with the clone's ECS matrix to place the
                            // referenced geometry.
                            Matrix3d m1 = Matrix3d.Displacement(new Vector3d(100, 0, 0)) * mat;
                            ObjGeomRef og = new ObjGeomRef(tmpObj, m1);
                            EntityGeometry eg = new EntityGeometry(og);
                            BoundBlock bnd = eg.BndBlock;
                            TClassParametricWrap pw = new TClassParametricWrap();
                            McObjectManager.Add2Document(pw.DbEntity);
                            pw.SetRefObj(sakObj);
                        }
                    }
                    return;
                }
            if (N == 12)
                {
                    // Runs the named command non-interactively with a fixed argument string.
                    McContext.TestExecuteCommand("extrude", "objset=0x4f3,0x5df opt=У num=3 opt=Т obj=0x582,gsm=10");
                    return;
                }
            // Experiment 11 sets parameter L to 100 on a selected 3D part, updates it and clones
            // its entity. It then takes both solid bodies, makes history-purged copies of them,
            // and builds detailed previews of the original body and the purged copy.
            if (N == 11)
                {
                    McParametricObject sakObj = null;
                    ICollection<McObjectId> col = McObjectManager.SelectionSet.CurrentSelection;
                    if (col.Count > 0)
                    {
                        McObjectId id = col.First();
                        DbGeometry g = id.GetObject() as DbGeometry;
                        id = col.First();
                        sakObj = id.GetObject() as McParametricObject;
                    }
                    // Only parametric objects that report Is3dPart are changed; any other
                    // selection makes the block do nothing.
                    if (sakObj != null && sakObj.Is3dPart)
                    {
                        ExValue p = new ExValue("L", 100.0);
                        sakObj.Change(p, false);
                        sakObj.DbEntity.Update();
                        McParametricObject clonedSakObj =
                            (sakObj.DbEntity.Clone() as McDbEntity).Entity as McParametricObject;
                        SolidBody sb = sakObj.GetSolidBody();
                        SolidBody csb = clonedSakObj.GetSolidBody();
                        SolidBody s2 = sb.CloneAndPurgeHistory();
                        SolidBody s3 = csb.CloneAndPurgeHistory();
                        sb.GetModelPreview(SolidBody.PreviewType.DetailedFE);
                        s2.GetModelPreview(SolidBody.PreviewType.DetailedFE);
                        s2.GetModelPreview(SolidBody.PreviewType.DetailedFE);
                    }
                    return;
                }
            // Experiment 10 places a selected parametric object and a clone into project nodes.
            // Under Asm it gets or creates SubAsm, Obj and View1. It inserts the object into Obj
            // and groups that insertion in View1. It then clones the object 200 units along X,
            // inserts the clone into Obj and groups it in View2 under SubAsm.
            if (N == 10)
                {
                    McParametricObject sakObj = null;
                    ICollection<McObjectId> col = McObjectManager.SelectionSet.CurrentSelection;
                    if (col.Count > 0)
                    {
                        McObjectId id = col.First();
                        DbGeometry g = id.GetObject() as DbGeometry;
                        id = col.First();
                        sakObj = id.GetObject() as McParametricObject;
                    }
                    // Objects that already have a project node are left alone, so a second run on
                    // the same object changes nothing.
                    if (sakObj != null && sakObj.DbEntity.ProjectNode == null)
                    {
                        // GetOrCreateChild reuses an existing node, so repeated runs add
                        // insertions to the same Asm tree rather than building a new one.
                        McPrjNode mainNode = KmProject.GetCurrent().PrjNode.GetOrCreateChild("Asm");
                        mainNode.Name = "Asm";
                        McPrjNode asmNode = mainNode.GetOrCreateChild("SubAsm");
                        asmNode.Name = "SubAsm";

                        McPrjNode mainObjNode = mainNode.GetOrCreateChild("Obj");
                        mainObjNode.Name = "Obj";

                        McInsertionNode ins1 = mainObjNode.CreateInsertion("pri");
                        ins1.Name = "ins_primary";
                        ins1.SetObject(sakObj.DbEntity);

                        var viewNode = mainNode.GetOrCreateChild("View1");
                        viewNode.Name = "View1";
                        viewNode.CreateGroup("viewGroup1").Items.Add(ins1);
                        ins1.GroupedBy();

                        McParametricObject clonedSakObj =
                            (sakObj.DbEntity.Clone() as McDbEntity).Entity as McParametricObject;
                        McObjectManager.Add2Document(clonedSakObj.DbEntity);
                        clonedSakObj.DbEntity.Transform(Matrix3d.Displacement(new Vector3d(200, 0, 0)));
                        clonedSakObj.DbEntity.Update();

                    McInsertionNode ins2 = mainObjNode.CreateInsertion();
                        ins2.Name = "ins_secondary";
                        ins2.SetObject(clonedSakObj.DbEntity);

                        var viewNode2 = asmNode.GetOrCreateChild("View2");
                        viewNode2.Name = "View2";
                        viewNode2.CreateGroup("viewGroup2").Items.Add(ins2);
                        ins2.GroupedBy();
                    }
                    return;
                }
            // Experiment 9 reads GeometryCache 10000 times on the first KmObjectInstance found in
            // the selection, then stops searching.
            if (N == 9)
                {
                    ICollection<McObjectId> col = McObjectManager.SelectionSet.CurrentSelection;
                    if (col.Count > 0)
                    {
                        foreach (McObjectId obj in col)
                        {
                            KmObjectInstance kmTest = obj.GetObjectOfType<KmObjectInstance>();
                            if (kmTest != null)
                            {
                                for (int i = 0; i < 10000; i++)
                                    _ = kmTest.GeometryCache;
                                break;
                            }
                        }
                    }
                    return;
                }
            // Experiment 8 sums the full-interval lengths of all selected curves and shows the
            // total. Entities that are not DbGeometry, or whose geometry is not a curve, add
            // nothing. For example, selected lines of 10 and 25 give "Summary length = 35".
            if (N == 8)
                {
                        ICollection<McObjectId> col = McObjectManager.SelectionSet.CurrentSelection;
                        if (col.Count > 0)
                        {
                            double len = 0;
                            foreach (McObjectId obj in col)
                            {
                                var o = obj.GetObjectOfType<DbGeometry>();
                                if (o != null)
                                {
                                    Curve3d curv = o.Geometry.AsCurve();
                                    if (curv != null)
                                    {
                                        Interval intval = curv.GetInterval();
                                        len += curv.Length(intval.Lower, intval.Upper);
                                    }
                                }
                            }
                            System.Windows.Forms.MessageBox.Show("Summary length = " + len);
                        }
                    return;
                }
            // Experiment 7 reads a selected BooleanFeature's first item and other items and
            // resolves each as a block reference or a solid, by type.
            if (N == 7)
                {
                    ICollection<McObjectId> col = McObjectManager.SelectionSet.CurrentSelection;
                    if (col.Count > 0)
                    {
                        McObjectId fstId = col.First();
                        BooleanFeature bool1Obj = fstId.GetObject() as BooleanFeature;
                        if (bool1Obj != null)
                        {
                            McObjectId fst = bool1Obj.FirstItem;
                            List<McObjectId> objs = bool1Obj.OtherItems;
                            if (fst.IdentifiesObjectOfType<McBlockRef>())
                            {
                                McBlockRef refObj = fst.GetObject() as McBlockRef;
                            }
                            else if (fst.IdentifiesObjectOfType<Mc3dSolid>())
                            {
                                Mc3dSolid s3d = fst.GetObject() as Mc3dSolid;
                            }
                            if (objs != null && objs.Count > 0)
                            {
                                if (objs[0].IdentifiesObjectOfType<McBlockRef>())
                                {
                                    McBlockRef refObj = objs[0].GetObject() as McBlockRef;
                                }
                                else if (objs[0].IdentifiesObjectOfType<Mc3dSolid>())
                                {
                                    Mc3dSolid s3d = objs[0].GetObjectOfType<Mc3dSolid>();
                                }
                            }
                        }
                    }
                    return;
                }
            // Experiment 6 queries the first selected id's type information, both by generic type
            // and by TypeID, before and after removing the object from the container. The second
            // round shows what the id still reports once its object is removed.
            if (N == 6)
                {
                    ICollection<McObjectId> col = McObjectManager.SelectionSet.CurrentSelection;
                    if (col.Count > 0)
                    {
                        McObjectId objId = col.First();
                        Guid tp = objId.QueryObjectType();
                        Guid tpid = objId.QueryObjectTypeID();

                        bool b6 = objId.IdentifiesObjectOfType<McEntity>();
                        bool b7 = objId.IdentifiesObjectOfTypeID(McEntity.TypeID);

                        bool b8 = objId.IdentifiesObjectOfType<ExtrudeFeature>();
                        bool b9 = objId.IdentifiesObjectOfTypeID(ExtrudeFeature.TypeID);

                        McObjectManager.RemoveFromContainer(objId);
                        tp = objId.QueryObjectType();
                        tpid = objId.QueryObjectTypeID();

                        b6 = objId.IdentifiesObjectOfType<McEntity>();
                        b7 = objId.IdentifiesObjectOfTypeID(McEntity.TypeID);

                        b8 = objId.IdentifiesObjectOfType<ExtrudeFeature>();
                        b9 = objId.IdentifiesObjectOfTypeID(ExtrudeFeature.TypeID);

                        var tm1 = objId.GetObject();
                    }
                    return;
                }
            // Experiment 5 raises the value of the first 3D constraint attached to a selected
            // solid by 10 and reads both of its geometries.
            if (N == 5)
                {
                    Mc3dSolid body = null;

                    ICollection<McObjectId> col = McObjectManager.SelectionSet.CurrentSelection;
                    if (col.Count > 0)
                    {
                        var id = col.First();
                        body = (id.GetObject() as McEntity).Cast<Mc3dSolid>();
                    }
                    if (body != null)
                    {
                        List<Mc3dConstraint> consts = body.GetAttached3dConstraints();
                        if (consts.Count > 0)
                        {
                            consts[0].Value += 10;
                            var v = consts[0].FirstGeometry;
                            var v1 = consts[0].SecondGeometry;
                        }

                        return;
                    }
                    return;
                }
            // Experiment 4 sets the plateThickness property of the first meta plate in the active
            // group to 25. It does nothing when there is no group, no plate or no such property.
            if (N == 4)
                {
                    KmGroup group = KmProject.GetCurrent().GetActiveGroup();
                    if (group != null)
                    {
                        List<KmMetaPlate> plates = group.GetContainingMetaPlates();
                        if (plates.Count > 0)
                        {
                            McDynamicProperty prop = plates[0].GetProperty("plateThickness");
                            if (prop != null)
                            {
                                prop.SetValue(25);
                            }
                        }
                    }
                    return;
                }
            // Experiment 3 sets parameter L to 100 on the first selected parametric object and
            // updates it.
            if (N == 3)
                {
                    McParametricObject body = null;

                    ICollection<McObjectId> col = McObjectManager.SelectionSet.CurrentSelection;
                    if (col.Count > 0)
                    {
                        var id = col.First();
                        DbGeometry g = id.GetObject() as DbGeometry;
                        id = col.First();
                        body = (id.GetObject() as McEntity) as McParametricObject;
                    }
                    if (body != null)
                    {
                        ExValue length = new ExValue("L", 100.0);
                        body.Change(length, false);
                        body.DbEntity.Update();
                    }
                    return;
                }
            // Experiment 2 loads a database element by a fixed id and reads its first data table.
            // It then finds the element's selection rule in the cached rules and asks it for a
            // parameter code built from two input values.
            if (N == 2)
                {
                    Connection connection1 = new Connection();
                    Element el = connection1.GetElement(5443649731381411402);
                    el.GetDataTables();
                    DBTable table = el.GetDataTable(0);
                    table.LoadAll();
                    table.ResetSorting();
                    table.GetCell(1, 1);
                    table.GetCell(2, 1);


                    KmObject.SelRules allRules = KmObject.SelRules.ReadFromTechCache();
                    KmObject.SelRule rule = allRules.GetRuleForElement(el);
                    List<object> iValues = new List<object>();
                    iValues.Add("C");
                    iValues.Add("20С");
                    string prmCodeStr;
                    rule.GetParamCode(el, iValues, out prmCodeStr);
                    return;
                }
            #region Комбинированный выбор КМ-объектов и фрагментов КМ



            // Experiment 1 copies a KM view into a group named "Test assembly". The view and its
            // group come from a selected view instance or, failing that, from the working group
            // and its view called the localized view class name followed by " 1". The target group
            // is created by copying the source group as type KM when no subgroup has that
            // designation yet.
            if (N == 1)
                {
                    KmView pFirstViewInstance = null;
                    KmGroup pmGr = null;
                    ICollection<McObjectId> col = McObjectManager.SelectionSet.CurrentSelection;
                    if (col.Count > 0)
                    {
                        McObjectId id = col.First();
                        var viewInstance = (id.GetObject() as McEntity) as KmViewInstance;
                        if (viewInstance != null)
                        {
                            pFirstViewInstance = viewInstance.KmV;
                            pmGr = viewInstance.HostKmGroup;
                        }
                    }
                    // Both values must come from the selection. If either is missing, both are
                    // reset and looked up again from the working group, and a missing working
                    // group ends the experiment.
                    if (pFirstViewInstance == null || pmGr == null)
                    {
                        pFirstViewInstance = null;
                        pmGr = null;
                        pmGr = KmProject.GetCurrent().GetWorkingGroup(
                            false, KmProject.PrjType.ByContext);
                        if (pmGr == null)
                        {
                            return;
                        }
                        pFirstViewInstance = pmGr.GetViewByName(
                            McKM.Resources.Strings.ViewClsLocalName + " 1");
                    }
                    if (pFirstViewInstance == null)
                    {
                        return;
                    }
                    KmGroup xmGr = null;
                    string name = "Test assembly";
                    // Subgroups are searched from the project's root node. Designations are
                    // matched with string.CompareTo, a culture-sensitive comparison that returns 0
                    // for equal text.
                    foreach (KmGroup xg in KmGroup.GetSubGroups(pmGr.Project.PrjNode, null, true))
                    {
                        if (xg.Designation.CompareTo(name) == 0)
                        {
                            xmGr = xg;
                            break;
                        }
                    }
                    // A freshly copied group gets the designation, so the next run finds it by
                    // name instead of copying again.
                    if (xmGr == null)
                    {
                        xmGr = pmGr.CopyToAnotherGroup(null, null, KmProject.PrjType.KM);
                        if (xmGr == null)
                        {
                            return;
                        }
                        xmGr.Designation = name;
                    }
                    pFirstViewInstance.CopyToAnotherGroup(xmGr);
                    return;
                }

            #endregion
        }

        /// <summary>
        /// Returns the first object of the given type found directly in Doc, counting invisible
        /// objects but not children, or McObjectId.Null when there is none. "First" is whatever
        /// order GetObjects returns.
        /// </summary>
        private static McObjectId GetFirstEntOfType(Guid TypeID, McDocument Doc)
        {
            ObjectFilter filter = new ObjectFilter(true);
            filter.AddDoc(Doc);
            filter.AddType(TypeID);
            filter.IncludeInvisible = true;
            filter.IncludeChildren = false;
            List<McObjectId> list = filter.GetObjects();
            if (list.Count == 0)
                return McObjectId.Null;

            return list[0];
        }
		#endregion

		#region Проба комманды с добавлением объекта в проект
		/// <summary>
		/// Project-insertion test. It gets or creates root node TCM and binds it to an adapter
		/// GUID. Inside an undo point it inserts the selected parametric object under ParamObjs,
		/// puts a clone into a new block testBlock, places a reference to that block 100 units
		/// along Y, and inserts the clone as a second insertion. Any failed step throws, the catch
		/// clears success, and the finally shows a notification.
		/// </summary>
		[Pelvira.Runtime.CommandMethod("stTestBlock", CommandFlags.Modal | CommandFlags.Session )]
		public static void cmd_CmTestBlock()
		{
		
			McPrjNode prjNode;
			prjNode = KmProject.GetCurrent().Project.GetRootNode("TCM",true);
			// The same GUID string as the CustomEntity attribute on KmTestAdapter below, so this
			// node is tied to that adapter.
			Guid testAdapterClsid = Guid.Parse("{AAAA0875-53EA-47f1-AAD5-0B830EAC402F}");
			prjNode.SetAdapterCLSID( testAdapterClsid);


			//Изменение исходного парам объекта идут только по среде блоков
			bool success = false;
			// The undo point brackets every change of the command and is stopped in the finally on
			// every path. Unlike the cutting commands, a failure here only shows a notification;
			// it does not call Undo.
			McUndoPoint undoPoint = new McUndoPoint();
			undoPoint.Start();
			try
			{

				ICollection<McObjectId> col = McObjectManager.SelectionSet.CurrentSelection;
				// With nothing selected, success stays false, so the finally still reports
				// Cancelled.
				if (col.Count> 0)
				{
					McObjectId id = col.First();
					McParametricObject realObj = id.GetObjectOfType<McParametricObject>();
					if(realObj == null)
						throw new InvalidOperationException();
					McDocument locDoc = realObj.DbEntity.Document;


					McPrjNode pNode = prjNode.GetOrCreateChild("ParamObjs");
					pNode.Name = "ParamObjs";

					// The first insertion is created in the document that already holds the
					// selected object.
					var ir = pNode.CreateInsertion(locDoc, "ParamObj");

					if (!ir.SetObject(realObj.DbEntity))
						throw new InvalidOperationException();
					

					    // Clone(false) gives a separate object, which goes into the block below
					    // instead of the source document.
					    McParametricObject cloneObj = realObj.DbEntity.Clone(false).Cast<McParametricObject>();
					    McDbEntity entity = null;
					    McDocument objSpace = null;

					// The block branch is taken. The clone lives in the block's document, and only
					// the block reference is added to the object's own document.
					if (true)
					{
						string blkName = "testBlock";


						objSpace = locDoc.TopDoc.CreateBlock(blkName, true);
						objSpace.AddObject( cloneObj.DbEntity);

						McBlockRef bkref = new McBlockRef();
						bkref.BlockName = blkName;

						locDoc.AddObject( bkref.DbEntity);
						bkref.DbEntity.Update();

						entity = bkref.DbEntity;
						
					}
					else
					{
						objSpace = locDoc;
						objSpace.AddObject(cloneObj.DbEntity);
						entity = cloneObj.DbEntity;
					}
	
					Matrix3d transf;
					transf = Matrix3d.Displacement(new Vector3d(0, 100, 0));
					// Moving the block reference displaces how the clone appears by 100 in Y,
					// without transforming the clone inside its block.
					entity.Transform(transf);

				
					// The second insertion names the block document, because that is where the
					// clone was added.
					ir = pNode.CreateInsertion(objSpace, "ParamObjClone");

					if (!ir.SetObject( cloneObj.DbEntity))
						throw new InvalidOperationException();


					// Confirms that binding the clone through SetObject gave it a project node;
					// otherwise the step counts as failed.
					if(cloneObj.DbEntity.ProjectNode == null)
						throw new InvalidOperationException();
					

					success = true;
				}

				// Leaving the try with return still runs the finally, so the undo point is stopped
				// here as well.
				return;
			}
			catch
			{	
				success = false;
			}
			finally
			{
				undoPoint.Stop();

				if(!success)
				{
					McContext.ShowNotification("\r\nCancelled\r\n");
				}
			}
		}



		/// <summary>
		/// Project-node adapter registered under the GUID used by stTestBlock. It keeps parameter L
		/// in step between a node's properties and its parametric object. UpdateObject copies the
		/// node's value to the object, and UpdateNode copies the object's value to the node.
		/// </summary>
		[Pelvira.Runtime.CustomEntity("{AAAA0875-53EA-47f1-AAD5-0B830EAC402F}", "KmTestAdapter", "KmTestAdapter")]
		public class KmTestAdapter : McObjectAdapter
		{

			/// <summary>
			/// Конструктор по умолчанию
			/// </summary>
			public KmTestAdapter()
			{
				onCreate(CreateObjectFlags.None);
			}

			/// <summary>
			/// Конструктор используется в средстах построения и при загрузке
			/// </summary>
			public KmTestAdapter(CreateObjectFlags flags)
			{
				onCreate(flags);
			}

			/// <summary>
			/// Полиморфизм конструкторов
			/// </summary>
			/// <param name="flags"></param>
			void onCreate(CreateObjectFlags flags)
			{}


		/// <summary>
		/// Pushes the node's L onto the object. A missing value defaults to -1.0, and only values
		/// above 0 are applied. For example, 250 calls Change with L = 250, while 0, -1 or a
		/// missing entry leaves the object alone. Objects that are not parametric are skipped, and
		/// the method reports success in every case.
		/// </summary>
		public override bool UpdateObject(McObjNode node, McDbObject obj)
		{
			McParametricObject objTest = (obj.Entity) as McParametricObject;
			if(objTest !=null)
			{
				// The stored value must be a boxed double or absent. Any other type makes the
				// unboxing cast throw.
				double currLen = (double) node.ObjectProperties.GetValueEx("L", -1.0 );

				if(currLen > 0)
				{
					ExValue prm = new ExValue("L", currLen);
					objTest.Change(prm, true);
				}
			}

			return true;
		}
		

		/// <summary>
		/// Copies the object's public L into the node properties under the parameter's own name, as
		/// a number. An undefined L writes nothing, and the method reports success in every case.
		/// </summary>
		public override bool UpdateNode(McObjNode node, McDbObject obj, bool firstObject)
		{

			McParametricObject objTest = (obj.Entity) as McParametricObject;
			if(objTest !=null)
			{
				ExValue prm = objTest.Public.GetOrCreate("L");
				if(!prm.IsUndefined)
				{
					node.ObjectProperties[prm.Name] = prm.AsNumber;
				}
			}
			return true;
		}
		}
		#endregion
		#region KmTestCutting

		/// <summary>
		/// Cutting editor for one 3D KM object. When there are several cuttings the user gives a
		/// 1-based number. The user then picks Edit (command 1) or Delete (command 2). Success
		/// comes only from Edit returning true or removal succeeding. Every other exit, including
		/// the early returns, reaches the finally, which shows Cancelled and undoes the changes.
		/// </summary>
		[Pelvira.Runtime.CommandMethod("stTestEditCut", CommandFlags.Modal | CommandFlags.Session)]
		public static void cmd_cmTestEdit()
		{

			McUndoPoint undoPoint = new McUndoPoint();
			undoPoint.Start();
			bool success = false;
			try
			{

				McObjectId objid = McObjectManager.SelectObject("Select a 3D KM-object");
				var realObj = objid.GetObjectOfType<KmObjectInstance>();
				if (realObj == null)
					return;

				if (!realObj.Is3d)
					return;

				var cuttings = realObj.CuttingService.Cuttings;
				if (cuttings.Count == 0)
					return;

				InputJig ij = new InputJig();

				int iCut = 0;

				// With exactly one cutting the prompt is skipped and iCut stays 0.
				if (cuttings.Count > 1)
				{
					if(ij.GetPoint("Specify a number of a cutting to work with (1.." + cuttings.Count +") <1>").Result ==InputResult.ResultCode.Cancel)
						return;

					// The typed text must parse as an integer; otherwise the command ends and its
					// changes are undone.
					if(!Int32.TryParse(ij.GetCommand().UserInput,out iCut))
						return;
					
					// Converts to 0-based: typing 2 with three cuttings gives iCut = 1, while 0 or
					// 4 fall outside 0 to 2 and end the command.
					iCut--;
					if(iCut <0 || iCut >= cuttings.Count)
						return;
				}

				string cmds = "1;1;1\nEdit" + "\nEdit;" + 2 + "\nDelete" + "\nDelete\n";
				int nCmd = -1;
				ij.SetCommands(cmds);
				// The handler records the chosen command id and terminates the jig. The code below
				// then expects GetPoint to report Command, with nCmd holding the choice.
				ij.OnCommand = ((_em, args) =>
				                	{
				                		nCmd = args.CommandID;
				                		((InputJig)_em).Terminate();
				                	}
				                );
				if (ij.GetPoint("Select an editing mode").Result == InputResult.ResultCode.Command)
				{

					if (nCmd == 1)
					{
						if(cuttings[iCut].Edit())
							success= true;
					}
					else if (nCmd == 2)
						if(realObj.CuttingService.RemoveCuttingTool(cuttings[iCut].ID))
							success= true;

				}


			}
			finally
			{
				// The undo point is stopped before Undo is called, so Undo acts on the completed
				// bracket.
				undoPoint.Stop();
				if(!success)
				{
					McContext.ShowNotification("\r\nCancelled\r\n");
					undoPoint.Undo();
				}
			}




		}

		/// <summary>
		/// Adds a test cutting to one end of a 3D KM object. While the cursor moves, a diamond
		/// marker shows which end the cutting will go to. After the pick, a Test-type cutting tool
		/// is attached to that end and opened for editing. Selection checks run before the undo
		/// point, so those early exits leave the undo history untouched.
		/// </summary>
		[Pelvira.Runtime.CommandMethod("stTestAddCut", CommandFlags.Modal | CommandFlags.Session)]
		public static void cmd_cmTestCut()
		{


			McObjectId objid = McObjectManager.SelectObject("Select a 3D KM-object");
			var realObj = objid.GetObjectOfType<KmObjectInstance>();
			if(realObj == null)
				return;

			if (!realObj.Is3d)
				return;

			Pelvira.Graphics.McTransientGraphics gr = new McTransientGraphics();

			McUndoPoint undoPoint = new McUndoPoint();
			undoPoint.Start();
			bool success = false;
			try
			{

				Point3d spt = realObj.GetStart();
				Point3d ept = realObj.GetEnd();				

				int iStart = 0;
				InputJig ij = new InputJig();
				ij.For3d = true;
				// Runs on every mouse move and updates iStart, which the code after the pick
				// reads.
				ij.MouseMove = (_em, args) =>
				               	{
				               		// The line passes through the cursor point along the view
				               		// normal, so distances to it measure how close each end lies
				               		// to the cursor as seen on screen.
				               		Curve3d line = new Line3d(args.Point, args.ViewPlane.Normal);
				               		double distStart = line.DistanceTo(spt);
				               		double distEnd = line.DistanceTo(ept);
				               		// iStart is 1 when the start is closer and -1 otherwise, ties
				               		// included. For example, distances 3 and 8 give 1 and the
				               		// marker sits on the start point.
				               		iStart = distStart < distEnd ? 1 : -1;
				               		double pixelSize = McDocumentsManager.GetActiveDoc().ActiveView.GetPixelSize();
				               		// The pixel size turns 5 screen pixels into model units, so
				               		// the marker keeps the same on-screen size at any zoom.
				               		double markerSize = 5 * pixelSize;
				               		Vector3d du = args.ViewPlane.DirU * markerSize;
				               		Vector3d dv = args.ViewPlane.DirV * markerSize;
				               		Point3d center = iStart > 0 ? spt : ept;
				               		Polyline3d marker = new Polyline3d();
				               		// The four vertices at +du, +dv, -du and -dv around the chosen
				               		// end, closed, form a diamond in the view plane.
				               		marker.Vertices.AddVertex(center + du);
				               		marker.Vertices.AddVertex(center + dv);
				               		marker.Vertices.AddVertex(center - du);
				               		marker.Vertices.AddVertex(center - dv);
				               		marker.SetClosed(true);
				               		EntityGeometry geom = marker;
				               		geom.Color = Color.Red;
				               		geom.Weight = 50;
				               		// The previous marker is hidden before the new one is shown,
				               		// so only one marker is visible at a time.
				               		gr.HideAll();
				               		gr.Show(geom);
				               	};
				var ir = ij.GetEntity("Select the ending of the object to attach a cutting to",
                    InputFlags.Hidden | InputFlags.From3dSysPlane);
				gr.HideAll();
				if (ir.Result == InputResult.ResultCode.Cancel)
					return;
				Km3dCuttingTest km3dCut = Km3dCuttingTool.CreateByType(Km3dCuttingTool.CutType.Test) as Km3dCuttingTest;

				if (km3dCut == null)
					return;

				// If the mouse never moved, iStart keeps its initial 0, and the cutting goes to
				// the end because 0 is not above 0.
				km3dCut.AtStart = iStart > 0;

				// The tool is attached before editing. A failed Edit leads the finally to call
				// Undo, which also reverts the attach.
				realObj.CuttingService.AddCuttingTool(km3dCut, true);
				if (!km3dCut.Edit())
					return;
				success = true;
			}
			finally
			{
				gr.HideAll();

				undoPoint.Stop();
				if(!success)
					undoPoint.Undo();
			}

		}

		/// <summary>
		/// Browses the cuttings of a selected object. The current cutting's graphics are shown, and
		/// option buttons 1 to n select a cutting while Delete removes the current one. A Normal
		/// point answer shows the same cutting again. Any answer other than Command or Normal ends
		/// the loop.
		/// </summary>
		[Pelvira.Runtime.CommandMethod("stTestCollectCut", CommandFlags.Modal | CommandFlags.Session)]
		public static void cmd_cmTestCollectCuttings()
		{
			McObjectId objid = McObjectManager.SelectObject("Select a 3D KM-object");

			var realObj = objid.GetObjectOfType<McEntity>();
			if(realObj == null)
				return;

			Km3dCuttingService service = Km3dCuttingService.GetFromObject(realObj);
			if(service == null)
				return;
			InputJig ij = new InputJig();
			ij.For3d = true;

			InputJig.CommandBuilder cmd = ij.BuildCommand();
			
			Pelvira.Graphics.McTransientGraphics gr = new McTransientGraphics();

			bool refresh = true;

			List<Km3dCuttingExtendedData> cuttings = null;
			int nCuttings = 0, iCurCutting = 1;

			while (true)
			{
				if (refresh)
				{
					// Reloads the list after start-up or after a deletion and goes back to the
					// first cutting. An empty list ends the loop, which also happens when the last
					// cutting is deleted.
					cuttings = service.GetCuttingsExtendedData();
					nCuttings = cuttings.Count;
					if (nCuttings == 0)
						break;
					iCurCutting = 1;
					refresh = false;

				}

				gr.HideAll();
				gr.Show(cuttings[iCurCutting - 1].AllGraphics);


				// The options are rebuilt every round, because a deletion changes how many number
				// buttons are needed.
				cmd.Reset();
				for (int i = 1; i <= nCuttings; i++)
				{
					cmd.Add(i, i.ToString());
				}
				// Delete uses id 1000, which stays apart from the number ids as long as there are
				// fewer than 1000 cuttings.
				cmd.Add(1000, "Delete");

				cmd.State(-1, iCurCutting);
				cmd.Complete();


				var r = ij.GetPoint("Select cutting index");

				if (r.Result == InputResult.ResultCode.Command)
				{
					// Any command other than Delete is a cutting number and becomes the current
					// 1-based index; a failed deletion keeps the current one and only reports the
					// failure.
					int iCmd = ij.GetCommand().CommandID;
					if (iCmd == 1000)
					{
						if (service.RemoveCuttingTool(cuttings[iCurCutting - 1].CuttingTool.ID))
						{
							McContext.ShowNotification(
								"Cutting " + iCurCutting + " has been successfully deleted.");
							// The object is updated after removal, and the refresh flag reloads
							// the cutting list in the next round.
							realObj.DbEntity.Update();
							refresh = true;
						}
						else
							McContext.ShowNotification("Unable to delete cutting " + iCurCutting + "!");
					}
					else
						iCurCutting = iCmd;
				}
				else if (r.Result != InputResult.ResultCode.Normal)
					break;
			}

			gr.HideAll();
		}
		#endregion

		#region Композитное редактирование сечений сварного шва

		/// <summary>
		/// Opens the debug section editor as a modal dialog owned by the main window.
		/// </summary>
		[Pelvira.Runtime.CommandMethod("dbgSE", CommandFlags.Session | CommandFlags.NoPaperSpace)]
		public static void cmd_DbgCompositeSectionEditor()
		{


			DbgSectionEditor editor = new DbgSectionEditor();
			editor.ShowDialog(McContext.MainWindow());
		}
		#endregion

			#region Проверка виртуального принтрера
		/// <summary>
		/// Plots the active sheet on the first device that passes every step. Only the device named
		/// by the literal is considered. It is selected, its styles must be available, media A4
		/// must exist, margins and paper size must be readable, and preview must be off. The plot
		/// area is the bounding box of the first McFormat on the active sheet, or null when there
		/// is none. A failed step moves on to the next device, and the first plot returns.
		/// </summary>
		[Pelvira.Runtime.CommandMethod("dbgPlot", CommandFlags.Modal | CommandFlags.Session )]
		public static void cmd_DbgPlotter()
		{
			// The using block disposes the plotter on every exit, including the return after
			// plotting.
			using(McDocPlotter plotter = new McDocPlotter())
			{
				var devices = plotter.EnumerateDevices();
				
				foreach(var p in devices)
				{
					if( p != "PDFCreator")
						continue;

					if(!plotter.SelectDevice(p))
						continue;
					

					var styles = plotter.EnumerateStyles();
					if(styles == null)
						continue;

					List<string> keywords, medias;
					int count = plotter.EnumerateMedia(out keywords, out medias);

					if(count == 0)
						continue;

					if(keywords == null || medias == null)
						continue;


					// A4 is accepted either as a media keyword or as a media name. keywords and
					// medias are parallel lists, so when medias[3] is "A4", key becomes
					// keywords[3].
					string key ="A4";
					if(!keywords.Contains(key))
					{
						int idx = medias.IndexOf(key);
						if(idx == -1)
							continue;
						key = keywords[idx];
					}

					double left, bottom, right, top;

					if(!plotter.SelectMedia(key))
						continue;

					if(!plotter.GetPlotPaperMargins(out left,out bottom,out right,out top))
						continue;

					double pw, ph;

					if(!plotter.GetPlotPaperSize(out pw, out ph))
						continue;

					if(!plotter.SetPreview(false))
						continue;

					BoundBlock area = null;
					ObjectFilter filter = new ObjectFilter();
					filter.AddType(typeof(Pelvira.Symbols.McFormat));
					filter.AddDoc(McDocumentsManager.GetActiveSheet());

				    List<McObjectId> list = filter.GetObjects();
					if(list != null && list.Count > 0)
					{
						McFormat format = list[0].GetObject() as McFormat;
						if(format != null)
						{
							area = format.DbEntity.BoundingBox;
						}
					}
					plotter.Plot(null, area, 0, false, "MAPI.Net.Sheet");
					return;
				}
			}
		}
		#endregion

		#region Table
		/// <summary>
		/// Builds and interactively places two header tables. The first has columns 0 to 8 and
		/// nrows + 3 rows: two header rows, a row of column numbers and nrows data rows numbered in
		/// column 3. The second has columns 0 to 9 and nrows + 2 rows, with two header rows.
		/// </summary>
		[Pelvira.Runtime.CommandMethod("stTableTest",CommandFlags.Modal | CommandFlags.Session)]
		public static void cmd_CmTableTest() 
		{
			// With nrows = 10 the first table gets 13 rows and the second 12.
			int nrows = 10;
			McTable tb = new McTable();
			tb.DefaultCell.HorizontalTextAlign = HorizTextAlign.Left;
			tb.DefaultCell.VerticalTextAlign = VertTextAlign.Center;


			tb.Columns.AddRange ( 0, 9);
			tb.Rows.AddRange( 0, nrows + 3);

 

			// These first two widths are set again to 30 a few lines below, and the later values
			// are the ones kept.
			tb.Columns[0].Width = 55 ;
			tb.Columns[1].Width = 10 ;

			string t10 = "Наименования\nпрофиля,\nГОСТ, ТУ";
			string t11 = "Наименования\nили марка\nметалла\nГОСТ, ТУ";
			string t12 = "Номер или\nразмеры\nпрофиля, мм";
			string t13 = "№\nп. п.";
			string t14 = "Масса металла по элементам\nконструкции, т";
			string t24 = "Колонны";
			string t25 = "Балки\nпокры-\nтия";
			string t26 = "Моно-\nрельсы";
			string t27 = "Связи,\nпрогоны";
			string t28 = "Общая масса,\nт";

			tb.Rows[0].Height =  8 ;
			tb.Rows[1].Height = 24 ;
			tb.Rows[2].Height =  4 ;
			// Rows 3 to 3 + nrows - 1 hold the data, each 8 high.
			for (int i = 3; i < 3 + nrows; ++i)
				tb.Rows[i].Height = 8 ;


			tb.Columns[0].Width = 30 ;
			tb.Columns[1].Width = 30 ;
			tb.Columns[2].Width = 30 ;
			tb.Columns[3].Width = 10 ;
			tb.Columns[4].Width = 15 ;
			tb.Columns[5].Width = 15 ;
			tb.Columns[6].Width = 15 ;
			tb.Columns[7].Width = 15 ;
			tb.Columns[8].Width = 25 ;

  
			foreach (int iii in new int[]{0, 1, 2, 3 })
			{
				{
					// Columns 0 to 3 each get one header cell covering header rows 0 and 1. Only
					// row 0 of those columns receives text.
					McTable.RectRange mrg = new McTable.RectRange(iii, 0, iii, 1);
					tb.Merge (mrg);
				}
			}


			// One header cell over columns 4 to 8 in row 0; the five sub-headings below it go in
			// row 1.
			McTable.RectRange mrg2 = new McTable.RectRange(4,0,8,0);
			tb.Merge (mrg2);


 

			tb[0, 0].Value=( t10 ) ;
			tb[0, 1].Value=( t11 ) ;
			tb[0, 2].Value=( t12 ) ;
			tb[0, 3].Value=( t13 ) ;
			tb[0, 4].Value=( t14 ) ;
			tb[1, 4].Value=( t24 ) ;
			tb[1, 5].Value=( t25 ) ;
			tb[1, 6].Value=( t26 ) ;
			tb[1, 7].Value=( t27 ) ;
			tb[1, 8].Value=( t28 ) ;

			// Row 2 shows each column's own number, 0 to 8.
			for (int i = 0; i < 9; ++i )
				tb[2, i].Value=( i.ToString() ) ;
 
			for (int i = 3; i < 3 + nrows; ++i )
			{
				// Data rows are numbered from 1: row 3 shows "1" and row 12 shows "10".
				tb[i, 3].Value=( (i-2).ToString() ) ;
			}
 

			// The table is placed with the Edit flag, as is the second table below.
			tb.PlaceObject( McEntity.PlaceFlags.Edit );



			{
				McTable tb2 = new McTable();
				tb2.DefaultCell.HorizontalTextAlign = HorizTextAlign.Left;
				tb2.DefaultCell.VerticalTextAlign = VertTextAlign.Center;
 
				tb2.Columns.AddRange ( 0, 10);
				tb2.Rows.AddRange  ( 0, nrows + 2);

				tb2.Rows[0].Height = 15 ;
				tb2.Rows[1].Height = 15 ;
				for (int i = 2; i < 2+nrows; ++i)
					tb2.Rows[i].Height = 8 ;
 
				tb2.Columns[0].Width = 20 ;
				tb2.Columns[1].Width = 30 ;
				tb2.Columns[2].Width = 10 ;
				tb2.Columns[3].Width = 30 ;
				tb2.Columns[4].Width = 15 ;
				tb2.Columns[5].Width = 15 ;
				tb2.Columns[6].Width = 15 ;
				tb2.Columns[7].Width = 10 ;
				tb2.Columns[8].Width = 25 ;
				tb2.Columns[9].Width = 25 ;

				// Columns 0, 7, 8 and 9 of the second table each get one cell spanning header rows
				// 0 and 1.
				foreach (int i in new int[]{0, 7, 8, 9 })
				{
 
					{
						McTable.RectRange mrg = new McTable.RectRange(i,0,i,1);
						tb2.Merge (mrg);

					}
				} 


				{
					// Row 0 groups columns 1 to 3 under one heading, with three sub-headings in
					// row 1.
					McTable.RectRange mrg = new McTable.RectRange(1, 0, 3, 0);
					tb2.Merge(mrg);
				}

 

 



				{
					// Row 0 groups columns 4 to 6 under one heading, with three sub-headings in
					// row 1.
					McTable.RectRange mrg = new McTable.RectRange(4, 0, 6, 0);
					tb2.Merge(mrg);
				}

				string t30="Марка\nэл-та",
					t31="Сечение", t32="эскиз", t33="поз.", t34="состав",
					t35="Усилие\nдля\nприкрепления", t36="A, кН", t37="N, кН",
					t38="M,\nкН•м", t39="Гр.\nкон\nстр", t40="Наиме-\nнование\nили\nмарка\nметалла", t41="Примеч.";


 

				tb2[0, 0].Value=(t30 );
				tb2[0, 1].Value=(t31 );
				tb2[1, 1].Value=(t32 );
				tb2[1, 2].Value=(t33 );
				tb2[1, 3].Value=(t34 );
				tb2[0, 4].Value=(t35 );
				tb2[1, 4].Value=(t36 );
				tb2[1, 5].Value=(t37 );
				tb2[1, 6].Value=(t38 );
				tb2[1, 7].Value=(t39 );
				tb2[1, 8].Value=(t40 );
				tb2[1, 9].Value=(t41 );

				tb2.PlaceObject( McEntity.PlaceFlags.Edit );

			}
  
		}

		#endregion


        #region Выгрузка свойств параметрических объектов из папок базы данных
        /// <summary>
        /// Exports properties of database elements to a text file. It collects every folder below a
        /// chosen root, level by level, and all elements in them. For each element that initializes
        /// as a parametric object it writes its folder path, common name and six named properties,
        /// followed by a blank line. Cancelling the save dialog ends the command before anything is
        /// written.
        /// </summary>
        [Pelvira.Runtime.CommandMethod("dbgProfileProp",CommandFlags.Modal | CommandFlags.Session)]
        public static void cmd_CmDbgProfileProp() 
		{
			Connection connection = new Connection();
			Folder rootFolder = connection.ShowFolderBrowseDialog(null);
			List<Folder> currentLevel = new List<Folder>();
			currentLevel.Add(rootFolder);
			List<Folder> allFolders = new List<Folder>();
			List<Folder> nextLevel = new List<Folder>();
			// Breadth-first walk: each round adds the current level to allFolders and collects its
			// subfolders as the next level. For example, a root with two subfolders that each hold
			// one child gives levels of 1, 2 and 2 folders, so 5 folders in all.
			while (currentLevel.Count > 0)
			{
				allFolders.AddRange(currentLevel);
				nextLevel.Clear();
				foreach (Folder folder in currentLevel)
				{
					nextLevel.AddRange(folder.SubFolders);
				}
				currentLevel.Clear();
				currentLevel.AddRange(nextLevel);
			}

			List<Element> elements = new List<Element>();
			foreach (Folder folder in allFolders)
			{
				elements.AddRange(folder.GetElements());
			}

			// toLog is false, so the save dialog is shown and lines go to the file rather than to
			// the debug message log.
			bool toLog = false;
			StreamWriter writer = null;
			if (!toLog)
			{
				System.Windows.Forms.FileDialog dlg = new System.Windows.Forms.SaveFileDialog();
				if (dlg.ShowDialog() != System.Windows.Forms.DialogResult.OK)
					return;
				// FileMode.Create replaces any existing file with the same name.
				writer = new StreamWriter(new FileStream(dlg.FileName, FileMode.Create));
			}

			foreach (Element element in elements)
			{
				McParametricObject obj = new McParametricObject();
				// Elements that cannot initialize a parametric object are skipped and produce no
				// line.
				if (!obj.Initialize(element.ID))
					continue;

				List<string> propNames = new List<string>();
				propNames.Add("ObjectDescription");
				propNames.Add("strMaterial");
				propNames.Add("StandardMaterial");
				propNames.Add("Designation");
				propNames.Add("strStandard");
				propNames.Add("rfType");

				// Each line reads like "path\Name: ObjectDescription = 'x', strMaterial = 'empty',
				// ..., rfType = 'y'". Every value except the last is closed by "', ", and the
				// single quote appended after the loop closes the last one.
				string value = "";
				string line = "";
				line += connection.GetFullPath(element.FolderID);
				line += "\\";
				line += obj.CommonName;
				line += ": ";
				obj.Public.ToList();
				obj.Protected.ToList();
				for (int i = 0; i < propNames.Count; i++)
				{
					line += propNames[i];
					line += " = '";
					// Public parameters are searched first and Protected ones second. The final
					// value is the parameter's text, and an empty text is written as "empty".
					ExValue prm = obj.Public.GetOrDefault(propNames[i]);
					if (prm.IsUndefined)
					{
						prm = obj.Protected.GetOrDefault(propNames[i]);
						if (prm.IsUndefined)
							value = "empty";
					}
					value = prm.AsString;
					if (Pelvira.Util.IsEmpty(value))
						value = "empty";
					line += value;
					if (i != propNames.Count - 1)
						line += "', ";
				}
				line += "'";

				if (toLog)
				{
					KmUtil.DbgErrMsg(line);
				}
				else
				{
					writer.WriteLine(line);
					writer.WriteLine("");
				}
			}

			if (!toLog)
				writer.Close();
		}

		#endregion

		#region Тестовый ввод-вывод объекта из stream
		/// <summary>
		/// Checks that cloning two linked objects as a group keeps their link. A TClass1
		/// referencing a TClass2 is created, and both are cloned together with CloneGroupEx. The
		/// check passes when both clones report IsOk and the cloned TClass1 refers to the cloned
		/// TClass2. A failed check shows an error box, and TestStreamInOut2 runs at the end in
		/// every case.
		/// </summary>
		[Pelvira.Runtime.CommandMethod("TestStreamInOut",CommandFlags.Modal | CommandFlags.Session)]
		public static void cmd_TestStreamInOut()
		{

			TClass1 oPart1 = new TClass1();
			McObjectManager.Add2Document(oPart1.DbEntity);

			TClass2 oPart2  = new TClass2();
			McObjectManager.Add2Document(oPart2.DbEntity);


			oPart1.SetRefObj(oPart2);

			// The TClass1 object is moved 1 unit along X after the link is set, before cloning.
			oPart1.DbEntity.Transform(Matrix3d.Displacement(new Vector3d(1,0,0)));

 

			List<McObjectId> list = new List<McObjectId>();
   
			list.Add(oPart1.ID);
			list.Add(oPart2.ID);
   
			bool failed = false;
			
			{
 
				// The map goes from each original id to its clone's id. Cloning both ids in one
				// call is what lets the clone's reference point at the cloned TClass2 instead of
				// the original.
				Dictionary<McObjectId, McObjectId> map = McObjectManager.CloneGroupEx(list, true);

 
				McObjectId clonedPart1Id;
				McObjectId clonedPart2Id;

				// When either original is missing from the map, or a clone does not resolve to its
				// class, the check is skipped and failed stays false.
				if (map.TryGetValue(oPart1.ID, out clonedPart1Id) &&
					map.TryGetValue(oPart2.ID, out clonedPart2Id)) 
				{
					TClass1 clonedPart1 = clonedPart1Id.GetObject() as TClass1;
					TClass2 clonedPart2 = clonedPart2Id.GetObject() as TClass2;
					if (clonedPart1 != null && clonedPart2 != null)
					{
						Mc3dSolid s3d = clonedPart1.Cast<Mc3dSolid>();
						if (s3d != null)
						{
							//	Запрос Solid - будет вызван события раскрытия
							s3d.GetSolidBody();
						}					

						// The reference test compares the cloned TClass1's referenced id with the
						// cloned TClass2's id taken from the map.
						if (!clonedPart1.IsOk() || !clonedPart2.IsOk() || clonedPart1.GetRefObjID() != clonedPart2Id)
							failed = true;
					}	
				}	
			}
			if (failed)
			{
				System.Windows.Forms.MessageBox.Show (McContext.MainWindow(),"Stream op error",
					McContext.ApplicationName(),
					System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
			}


			// Runs the follow-up command, which modifies and erases the first objects of both
			// classes.
			McContext.ExecuteCommand("TestStreamInOut2");

		}

		/// <summary>
		/// Finds the first TClass1 and the first TClass2 in the document, calls TryModify on the
		/// TClass1 object and then erases both. It returns without changes if either type has no
		/// object or does not resolve to its class.
		/// </summary>
		[Pelvira.Runtime.CommandMethod("TestStreamInOut2",CommandFlags.Modal | CommandFlags.Session)]
		public static void cmd_TestStreamInOut2()
		{
			ObjectFilter filter = new ObjectFilter();
			filter.AddType(TClass1.TypeID);
			List<McObjectId> objs = filter.GetObjects();

			// Reset clears the TClass1 type, so the second query returns only TClass2 objects.
			filter.Reset();
			filter.AddType(TClass2.TypeID);
			List<McObjectId> objs2 = filter.GetObjects();
			if(objs.Count ==0 || objs2.Count == 0)
				return;

			// Which of the originals or clones comes first depends on the order GetObjects
			// returns.
			TClass1 oPart1 = objs[0].GetObject() as TClass1;
			TClass2 oPart2 = objs2[0].GetObject() as TClass2;


			if(oPart1 ==null || oPart2==null)
				return;
			oPart1.TryModify();
			oPart1.DbEntity.Erase();

			oPart2.DbEntity.Erase();
		}
		#endregion

	}

}
