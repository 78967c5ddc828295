/*
 * Builds 2D schematic symbols for a bolted connection: a side view with the bolt, nuts and
 * washers, and a plan view with a symbol chosen by bolt type or by hole. It also serializes the
 * connection, lists and looks up its dynamic properties, and sums its mass and height.
 * BoltedConnectionData holds one ConnectorData (the bolt or tie stud) plus arrays of holes, nuts
 * and washers. Most of its methods walk these parts in a fixed order: connector first, then nuts
 * and washers. Mark-note data travels with each part through GetDynamicData and is matched by note
 * id or by similarity.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Pelvira;
using Pelvira.CustomObjectBase;
using Pelvira.Geometry;
using Pelvira.Mc3D;
using Pelvira.Objects;

namespace McKM
{
    /// <summary>
    /// Класс объекта "Болтовое соединение".
    /// </summary>
    public partial class KmBoltedConnectionInstance : McOverlappedBase, IMcDynamicProperties, IKmGenericObjInst, IKmSolidBodyFeatureBuiltEventReceiver, I3dQueryable, IKmObjectWithSolidBody, IRfDependedObjectsUpdater
    {
        public partial struct BoltedConnectionData : IMcStreamSerializable
        {
            /// <summary>
            /// Returns side-view line sets keyed by each part's element id, so a part that shares
            /// an element id with an earlier one replaces that entry. For self-tapping bolts only
            /// the bolt's own lines are produced. Nuts and washers are drawn around the local
            /// origin, so the caller positions them.
            /// </summary>
            public Dictionary<long, List<EntityGeometry>> CreateSideSchematic2dGeometry(ViewType2D viewType)
            {
                var res = new Dictionary<long, List<EntityGeometry>>();

                // HeadRadius is the head's corner radius, not half its flat size, so the head line
                // spans the full corner-to-corner width.
                double rHeadRadius = m_connector.HeadRadius;
                double rHeadHeight = m_connector.m_rHeadHeight;

                // The head line lies at y = -headHeight. For example, a head height of 7 and a
                // head radius of about 9.8 give a line from (9.8, -7) to (-9.8, -7).
                Point3d p1 = new Point3d(rHeadRadius, -rHeadHeight, 0);
                Point3d p2 = new Point3d(-rHeadRadius, -rHeadHeight, 0);
                EntityGeometry sc1 = new LineSeg3d(p1, p2);

                // p1 keeps y = -headHeight, so the rod centre line runs from the underside of the
                // head level up to y = rod length, e.g. from (0, -7) to (0, 45).
                p1.X = 0;//center
                p2.X = 0;
                p2.Y = m_connector.m_rLengthOfTheRod;
                EntityGeometry sc2 = new LineSeg3d(p1, p2);

                res[m_connector.m_iElementId] = new List<EntityGeometry>() { sc1, sc2 };

                if (viewType != ViewType2D.SelfTappingBolts)
                {
                    for (int i = 0; i < m_nutsArr.Length; i++)
                    {
                        // Each nut is an X drawn inside a box that is 2·outer radius wide and one
                        // nut height tall, centred on the origin. sc3 runs from the lower-left
                        // corner to the upper-right corner.
                        double rHalfH = m_nutsArr[i].m_rHeight * 0.5;
                        double rOuterRadius = m_nutsArr[i].OuterRadius;
                        p1 = new Point3d(-rOuterRadius, -rHalfH, 0);
                        p2 = new Point3d(rOuterRadius, rHalfH, 0);
                        EntityGeometry sc3 = new LineSeg3d(p1, p2);

                        // Swapping the Y values of the same two points gives the other diagonal,
                        // from upper-left to lower-right.
                        p1.Y = rHalfH;
                        p2.Y = -rHalfH;
                        EntityGeometry sc4 = new LineSeg3d(p1, p2);

                        res[m_nutsArr[i].m_iElementId] = new List<EntityGeometry>() { sc3, sc4 };
                    }

                    for (int j = 0; j < m_washersArr.Length; j++)
                    {
                        // Despite the name, this is half the washer's outer diameter. A washer is
                        // a single horizontal line of full outer diameter at y = 0, and its
                        // thickness is not drawn.
                        double rHalfH = m_washersArr[j].m_rOuterDiameter * 0.5;
                        p1 = new Point3d(-rHalfH, 0, 0);
                        p2 = new Point3d(rHalfH, 0, 0);
                        EntityGeometry sc3 = new LineSeg3d(p1, p2);

                        res[m_washersArr[j].m_iElementId] = new List<EntityGeometry>() { sc3 };
                    }
                }
                return res;
            }

            /// <summary>
            /// Получение размера мини указателя для указанного типа
            /// </summary>
            public static double GetSizeForSchematicView(ViewType2D viewType)
            {
                // Each bolt type reads its own size parameter by numeric key, with 5 as the
                // fallback. Any other view type, Holes included, gets -1, which callers treat as
                // "no size".
                switch (viewType)
                {
                    case ViewType2D.TempBolts:
                        return RfUtil.GetPMDoubleParamOrDefault(33405, 5);
                    case ViewType2D.PermanentBolts:
                        return RfUtil.GetPMDoubleParamOrDefault(33406, 5);
                    case ViewType2D.HighDurableBolts:
                        return RfUtil.GetPMDoubleParamOrDefault(33407, 5);
                    case ViewType2D.SelfTappingBolts:
                        return RfUtil.GetPMDoubleParamOrDefault(33408, 5);
                    default:
                        return -1;
                }
            }

            /// <summary>
            /// Builds the plan-view symbol for one connection: a type-specific shape plus two
            /// crossing axis lines e1 (vertical) and e2 (horizontal), which are always added last.
            /// rLineScale only affects the line-type scale of the axes in the Holes view, and
            /// rScale is not read here.
            /// </summary>
            public List<EntityGeometry> CreateUpperSchematic2dGeometry(ViewType2D viewType, double rScale, KmBoltedConnectionInstance owner,
                double rLineScale)
            {
                var res = new List<EntityGeometry>();
                // Any target other than TargetParts.None makes the hole oval. This only changes
                // the geometry in the Holes view.
                bool bIsHoleOval = owner.TargetOvalHoles != TargetParts.None;
                var sHoleParam = owner.m_holeParams;

                double rHeadRadius = m_connector.HeadRadius;

                Point3d p1 = Point3d.Origin;
                Point3d p2 = Point3d.Origin;

                double size = GetSizeForSchematicView(viewType);
                // A non-positive size, such as the -1 returned for the Holes view, falls back to 5
                // so the radius formula below stays defined.
                if (Util.FLE(size, 0))
                {
                    size = 5;
                }

                double rRadius;
                if ((viewType == ViewType2D.Holes))
                {
                    rRadius = GetHoleDiameter() * 0.5; // Так как эта функция возвращает нам размер диаметра 
                }
                else
                {
                    // For the bolt views the radius is sqrt(size² + size²)·0.5, so size 5 gives
                    // about 3.54. High-strength bolts subtract (size/2)² instead, so size 5 gives
                    // sqrt(25 − 6.25)·0.5 ≈ 2.17.
                    var rValue = Math.Pow(size, 2);
                    var rValue1 = rValue;

                    if (viewType == ViewType2D.HighDurableBolts)
                    {
                        rValue1 = -Math.Pow(size * 0.5, 2);
                    }
                    rRadius = Math.Sqrt(rValue + rValue1) * 0.5;
                }

                // The axis lines reach 30% beyond the symbol radius. For example, a radius of 3.54
                // gives axes about ±4.6 long.
                double rHalfWidth = rRadius * 1.3;

                p1.Y = rHalfWidth;
                p2.Y = -rHalfWidth;

                double rHoleLength = 0;
                // For an oval hole the vertical axis grows by half the oval length at each end.
                // With OvalLng 20 and a half-width of 8, it spans y = ±18 before any rotation.
                if (bIsHoleOval && viewType == ViewType2D.Holes)
                {
                    rHoleLength = sHoleParam.OvalLng * 0.5;
                    p1.Y += rHoleLength;
                    p2.Y -= rHoleLength;
                }

                EntityGeometry e1 = new LineSeg3d(p1, p2);

                // Both endpoints are reset onto the x-axis to form the horizontal axis e2. Its
                // length is not extended for oval holes.
                p1.Y = 0;

                p1.X = rHalfWidth;
                p2.Y = 0;
                p2.X = -rHalfWidth;
                EntityGeometry e2 = new LineSeg3d(p1, p2);


                switch (viewType)
                {
                    case ViewType2D.TempBolts:
                    case ViewType2D.PermanentBolts:
                        {
                            // Temporary and permanent bolts share the same diamond with vertices
                            // at distance rRadius on each axis. Only permanent bolts get a hatch
                            // filling that same contour.
                            var contour = CreatePolylineByPoints(new Point3d[]
                            {
                                new Point3d(0, rRadius, 0),
                                new Point3d(-rRadius, 0, 0),
                                new Point3d(0, -rRadius ,0),
                                new Point3d(rRadius, 0, 0)
                            });

                            res.Add(contour);
                            if (viewType == ViewType2D.PermanentBolts)
                            {

                                Hatch h = new Hatch();
                                h.Contours = new List<Polyline3d>() { contour };
                                res.Add(h);
                            }
                        }
                        break;
                    case ViewType2D.HighDurableBolts:
                        {
                            // This draws a triangle with its apex at (0, -rRadius) and a base of
                            // width size at y = +rRadius. With size 5 the apex is at y ≈ -2.17 and
                            // the base runs from x = -2.5 to 2.5.
                            double rHalf = size * 0.5;
                            var contour1 = CreatePolylineByPoints(new Point3d[]
                            {
                                new Point3d(0, -rRadius, 0),
                                new Point3d(-rHalf, rRadius, 0),
                                new Point3d(rHalf, rRadius, 0)
                            });

                            res.Add(contour1);
                        }
                        break;
                    case ViewType2D.SelfTappingBolts:
                        {
                            var points = new Point3d[]
                            {
                                new Point3d(0, rRadius, 0),
                                new Point3d(rRadius, 0, 0),
                                new Point3d(0, -rRadius,0),
                                new Point3d(-rRadius, 0, 0)
                            };
                            var contour2 = CreatePolylineByPoints(points);
                            res.Add(contour2);
                            // The extra stroke joins the midpoint of the upper-right edge (r/2,
                            // r/2) to the midpoint of the lower-left edge (-r/2, -r/2), so it
                            // crosses the diamond diagonally through the centre.
                            p1 = points[0] + ((points[1] - points[0]) * 0.5);
                            p2 = points[3] + ((points[2] - points[3]) * 0.5);
                            res.Add(new LineSeg3d(p1, p2));
                        }
                        break;

                    case ViewType2D.Holes:
                        double rHalfD = GetHoleDiameter() * 0.5;

                        // In the Holes view both axes get line type 6, and their pattern scale
                        // follows the head radius times rLineScale in thousandths. The vertical
                        // axis also includes the oval half-length. For example, a head radius of
                        // 9.8 and rLineScale 100 give 0.98.
                        e1.LineType = 6;
                        e1.LineTypeScale = ((rHeadRadius + rHoleLength) * rLineScale * 1e-3);
                        e2.LineType = 6;
                        e2.LineTypeScale = (rHeadRadius * rLineScale * 1e-3);

                        Curve3d centerGeom;
                        if (bIsHoleOval)
                        {

                            // CreateOval receives the rotation angle itself, while the axes are
                            // rotated separately by the same angle about the Z axis. A zero angle
                            // skips the transform.
                            centerGeom = Km3dCuttingByCylindersArray.CreateOval(rHalfD, sHoleParam.OvalLng, sHoleParam.OvalRotAngle);
                            if (!Util.FEQ(sHoleParam.OvalRotAngle, 0))
                            {
                                var m = Matrix3d.Rotation(Util.AtoR(sHoleParam.OvalRotAngle), Vector3d.ZAxis, Point3d.Origin);
                                e1.TransformBy(m);
                                e2.TransformBy(m);
                            }
                        }
                        else
                        {
                            centerGeom = new CircArc3d(Point3d.Origin, Vector3d.ZAxis, rHalfD);
                        }

                        // Holes draw the outline as a circle of half the hole diameter, or as the
                        // oval, instead of a bolt symbol.
                        res.Add((EntityGeometry)centerGeom);

                        break;
                }

                res.Add(e1);
                res.Add(e2);

                return res;
            }

            /// <summary>
            /// Returns a closed polyline through the points in the given order. If there are fewer
            /// than three points, or the array is null, it returns null despite the NotNull
            /// annotation, so callers that add the result get a null entry.
            /// </summary>
            public static Polyline3d CreatePolylineByPoints([NotNull] Point3d[] pointsArr)
            {
                if (pointsArr == null || pointsArr.Length < 3)
                {
                    return null;
                }

                var poly = new Polyline3d();
                for (int i = 0; i < pointsArr.Length; i++)
                {
                    poly.Points.Add(pointsArr[i]);
                }

                poly.SetClosed(true);

                return poly;
            }

            /// <summary>
            /// Returns washers first and then nuts. Null arrays are skipped, so the list may be
            /// empty.
            /// </summary>
            public List<IBoltedConnectionComponent> GetNutsAndWashers()
            {
                var res = new List<IBoltedConnectionComponent>();
                if (m_washersArr != null)
                {
                    foreach (var v in m_washersArr)
                    {
                        res.Add(v);
                    }
                }

                if (m_nutsArr != null)
                {
                    foreach (var v in m_nutsArr)
                    {
                        res.Add(v);
                    }
                }
                return res;
            }

            /// <summary>
            /// Puts the connector at index 0 ahead of the washers and nuts. This order decides
            /// which part wins in GetComponentForMarkNote.
            /// </summary>
            public List<IBoltedConnectionComponent> GetComponents()
            {
                var res = GetNutsAndWashers();
                res.Insert(0, m_connector);
                return res;
            }

            /// <summary>
            /// Returns the first component whose mark-note id equals the given id, checking the
            /// connector, then the washers, then the nuts. Components with no dynamic data are
            /// skipped, and on no match comp stays null.
            /// </summary>
            public bool GetComponentForMarkNote(McObjectId id, out IBoltedConnectionComponent comp)
            {
                comp = null;
                foreach (var v in GetComponents())
                {
                    var dynData = v.GetDynamicData();
                    if (dynData != null && dynData.MarkNoteID == id)
                    {
                        comp = v;
                        return true;
                    }
                }
                return false;

            }

            /// <summary>
            /// The stream layout is a version (1, 0), the connector, then a count-prefixed list for
            /// each of holes, nuts and washers in that order, then the block end. read must consume
            /// exactly this sequence.
            /// </summary>
            public hresult write(McStream S)
            {
                S.PutVersion(1, 0);
                m_connector.write(S);

                S.PutInt(m_holesArr.Length);
                for (int i = 0; i < m_holesArr.Length; i++)
                {
                    m_holesArr[i].write(S);
                }

                S.PutInt(m_nutsArr.Length);
                for (int i = 0; i < m_nutsArr.Length; i++)
                {
                    m_nutsArr[i].write(S);
                }

                S.PutInt(m_washersArr.Length);
                for (int i = 0; i < m_washersArr.Length; i++)
                {
                    m_washersArr[i].write(S);
                }

                S.WriteVersionBlockEnd();
                return hresult.s_Ok;
            }

            /// <summary>
            /// Rebuilds all three arrays from the counts in the stream, so any previous contents
            /// are dropped. Any version other than 1 is rejected with the same failure code before
            /// anything is read.
            /// </summary>
            public hresult read(McStream S)
            {
                short cur_ver, cur_subver;
                if (!S.GetVersion(out cur_ver, out cur_subver))
                {
                    return unchecked((hresult)0x8004BA10);
                }

                if (cur_ver != 1)
                {
                    return unchecked((hresult)0x8004BA10);
                }

                m_connector.read(S);

                S.GetInt(out int count);

                m_holesArr = new HoleData[count];
                for (int i = 0; i < count; i++)
                {
                    m_holesArr[i].read(S);
                }

                S.GetInt(out count);

                m_nutsArr = new NutData[count];
                for (int i = 0; i < count; i++)
                {
                    m_nutsArr[i].read(S);
                }


                S.GetInt(out count);

                m_washersArr = new WasherData[count];
                for (int i = 0; i < count; i++)
                {
                    m_washersArr[i].read(S);
                }

                S.ReadVersionBlockEnd();

                return hresult.s_Ok;
            }

            public bool SupportMcStreamSerialization()
            {
                return true;
            }

            /// <summary>
            /// Connectors must match first. Nuts and washers are then compared pairwise only up to
            /// the shorter array's length, and the array lengths themselves are not compared.
            /// </summary>
            public bool IsEqualsByMetaParameters(BoltedConnectionData other)
            {
                if (!m_connector.IsEqualsByMetaParameters(other.m_connector))
                {
                    return false;
                }
                int iCount = Math.Min(m_nutsArr.Length, other.m_nutsArr.Length);
                for (int i = 0; i < iCount; i++)
                {
                    if (!m_nutsArr[i].IsEqualsByMetaParameters(other.m_nutsArr[i]))
                    {
                        return false;
                    }
                }
                iCount = Math.Min(m_washersArr.Length, other.m_washersArr.Length);
                for (int i = 0; i < iCount; i++)
                {
                    if (!m_washersArr[i].IsEqualsByMetaParameters(other.m_washersArr[i]))
                    {
                        return false;
                    }
                }
                return true;
            }

            /// <summary>
            /// The connector's properties come first, then each nut's, then each washer's. Each
            /// part is given its own array index, so the nut and washer indices both start at 0.
            /// </summary>
            public List<McDynamicProperty> GetProperties(KmBoltedConnectionInstance parent)
            {
                List<McDynamicProperty> list = new List<McDynamicProperty>();
                list.AddRange(m_connector.GetProperties(parent, 0));
                for (int i = 0; i < m_nutsArr.Length; i++)
                {
                    list.AddRange(m_nutsArr[i].GetProperties(parent, i));
                }
                for (int j = 0; j < m_washersArr.Length; j++)
                {
                    list.AddRange(m_washersArr[j].GetProperties(parent, j));
                }
                return list;
            }

            /// <summary>
            /// Property names take the form property_kind_index. For example, "Length_Bolt_0" asks
            /// the connector for "Length", and "Height_Nut_2" needs at least three nuts. Too few
            /// parts, a non-numeric index, an index out of range or an unknown kind all return
            /// null. The index is not range-checked for the Bolt kind.
            /// </summary>
            public McDynamicProperty GetProperty(string name, KmBoltedConnectionInstance parent)
            {
                string[] parts = name.Split('_');
                if (parts.Length < 3)
                {
                    return null;
                }
                int idx;
                if (!int.TryParse(parts[2], out idx))
                {
                    return null;
                }
                switch (parts[1])
                {
                    case "Nut":
                        if (idx >= 0 && idx < m_nutsArr.Length)
                        {
                            return m_nutsArr[idx].GetProperty(parts[0], parent, idx);
                        }
                        break;
                    case "Washer":
                        if (idx >= 0 && idx < m_washersArr.Length)
                        {
                            return m_washersArr[idx].GetProperty(parts[0], parent, idx);
                        }
                        break;
                    case "Bolt":
                        return m_connector.GetProperty(parts[0], parent, idx);
                }
                return null;
            }

            /// <summary>
            /// Each nut and washer counts its height once per unit in GetCount(0) plus GetCount(1).
            /// For example, a nut of height 10 with counts 1 and 1 plus a washer of height 3 with
            /// counts 2 and 0 give 20 + 6 = 26.
            /// </summary>
            public double GetNutsAndWashersHeight()
            {
                double sum = 0;
                foreach (var nut in m_nutsArr)
                {
                    sum += nut.m_rHeight * (nut.GetCount(0) + nut.GetCount(1));
                }
                double sumW = 0;
                foreach (var washer in m_washersArr)
                {
                    sumW += washer.m_rHeight * (washer.GetCount(0) + washer.GetCount(1));
                }
                return sum + sumW;
            }

            /// <summary>
            /// The connector's GetCount is fixed at 1, so its mass is added exactly once.
            /// </summary>
            public double GetMass()
            {
                double massBolt = m_connector.m_rMass;
                double massNuts = 0;
                foreach (var nut in m_nutsArr)
                {
                    // Nuts use GetCount(0) + GetCount(1), like height and washer mass. Example: a
                    // nut of 0.02 with counts 1 and 2 adds 0.06 to the mass and three heights to
                    // GetNutsAndWashersHeight.
                    massNuts += nut.m_rMass * (nut.GetCount(0) + nut.GetCount(1));
                }
                double massWashers = 0;
                foreach (var washer in m_washersArr)
                {
                    massWashers += washer.m_rMass * (washer.GetCount(0) + washer.GetCount(1));
                }
                return massBolt + massNuts + massWashers;
            }

            /// <summary>
            /// Copies mark-note state from another connection onto this one. Nuts and washers are
            /// paired by IsSimilarTo rather than by position.
            /// </summary>
            public void CopyDynamicData(BoltedConnectionData fromData)
            {
                {
                    // The inner braces scope these variables so the loop below can reuse the same
                    // names.
                    var thisDynData = m_connector.GetDynamicData();
                    var fromDynData = fromData.m_connector.GetDynamicData();
                    if (thisDynData != null && fromDynData != null)
                    {
                        thisDynData.CopyFrom(fromDynData);
                    }
                }

                var fromNW = fromData.GetNutsAndWashers();
                var thisNW = GetNutsAndWashers();

                foreach (var item in fromNW)
                {
                    // Each source part goes to the first similar part here. If several source
                    // parts match the same target, the last one copied wins, and source parts with
                    // no match are ignored.
                    int iIndex = thisNW.FindIndex(x => x.IsSimilarTo(item));
                    if (iIndex >= 0)
                    {
                        var thisDynData = thisNW[iIndex].GetDynamicData();
                        var fromDynData = item.GetDynamicData();
                        if (thisDynData != null && fromDynData != null)
                        {
                            thisDynData.CopyFrom(fromDynData);
                        }
                    }
                }
            }
        }

        public partial struct ConnectorData : IMcStreamSerializable, IBoltedConnectionComponent
        {
            /// <summary>
            /// Half the head size divided by SIN60 gives the head's corner radius. For example,
            /// m_rHeadSize 17 gives 8.5 / SIN60, which the schematic code uses as the head radius.
            /// </summary>
            public double HeadRadius => (m_rHeadSize * 0.5) / SIN60;

            public ConnectorType m_type;
            public int m_iOrder;
            public double m_rHeadSize;
            public double m_rHeadHeight;
            public double m_rThreadDiameter;
            public double m_rLengthOfTheRod;
            public double m_rThreadLength;
            public double m_rChamferSize;
            public double m_rMass;

            public string m_sStandard;
            public string m_sDenomination;
            public string m_sTechparams;
            public double m_rPresClass;
            public string m_sMark;
            public string m_sObjDescription;
            public double m_rThreadPitchC;
            /// <summary>
            /// This id keys the side-schematic dictionary and is written to and read from the
            /// stream.
            /// </summary>
            public long m_iElementId;
            /// <summary>
            /// This holds the mark flags and note id. It is created in FromParametricObject,
            /// GetDefault and read, and a default-constructed struct starts without it.
            /// </summary>
            private ComponentDymanicData m_dynamicData;

            public string GetDescription()
            {
                return m_sObjDescription;
            }

            public int GetOrder()
            {
                return m_iOrder;
            }

            /// <summary>
            /// A connector is always a single part, so every count index reports 1 and SetCount
            /// never changes anything.
            /// </summary>
            public int GetCount(int idx)
            {
                return 1;
            }

            public MarkNoteFlags GetMarkFlags()
            {
                return m_dynamicData.MarkFlags;
            }

            public bool SetMarkFlags(MarkNoteFlags value)
            {
                return m_dynamicData.SetMarkFlags(value);
            }

            /// <summary>
            /// The transform shifts along vDir by rOffs, and rOffs is left as passed.
            /// </summary>
            public bool GetOffsetMatrix(Vector3d vDir, ref double rOffs, out Matrix3d tfm)
            {
                tfm = Matrix3d.Displacement(vDir * rOffs);
                return true;
            }

            public long GetElementId()
            {
                return m_iElementId;
            }


            public ComponentDymanicData GetDynamicData()
            {
                return m_dynamicData;
            }

            /// <summary>
            /// A tie stud is built without the chamfer option, and every other type is built as a
            /// bolt.
            /// </summary>
            public SolidBody CreateSolidBody(bool bChamfers)
            {
                if (m_type == ConnectorType.TieStud)
                {
                    return KmBoltedConnectionInstance.CreateStud(this);
                }
                return KmBoltedConnectionInstance.CreateBolt(this, bChamfers);
            }

            /// <summary>
            /// Diameter and rod length are read first, defaulting to 12 and 50. They are used to
            /// pick the nearest catalogue bolt, whose values then serve as defaults for the
            /// remaining sizes and mass.
            /// </summary>
            public static ConnectorData FromParametricObject(McParametricObject pObj)
            {
                ConnectorData res = new ConnectorData();

                var sSubType = pObj.ClassSubType;
                // Only the exact subtype "TieStud" makes a stud, and any other subtype, including
                // an empty one, makes a bolt.
                if (sSubType == "TieStud")
                {
                    res.m_type = ConnectorType.TieStud;
                }
                else
                {
                    res.m_type = ConnectorType.Bolt;
                }

                res.m_rThreadDiameter = pObj.Public.GetValueOrDefault<double>("dr", 12);
                res.m_rLengthOfTheRod = pObj.Public.GetValueOrDefault<double>("L", 50);

                KmDbBolt boltFromDB = KmDbBoltedConnection.GetNearesBoltByParameters(pObj.ElementID, res.m_rThreadDiameter, res.m_rLengthOfTheRod);

                res.m_rHeadSize = pObj.Public.GetValueOrDefault<double>("s", boltFromDB.m_rHeadSize);
                res.m_rHeadHeight = pObj.Public.GetValueOrDefault<double>("heightOfTheHead", boltFromDB.m_rHeadHeight);
                // L is read again with the catalogue length as its default, so an object without L
                // ends up with the catalogue length instead of 50.
                res.m_rLengthOfTheRod = pObj.Public.GetValueOrDefault<double>("L", boltFromDB.m_rDetailLength);
                res.m_rThreadLength = pObj.Public.GetValueOrDefault<double>("b", boltFromDB.m_rThreadLength);
                res.m_rMass = pObj.Public.GetValueOrDefault<double>("massa", boltFromDB.m_rMass);
                res.m_sStandard = pObj.Public.GetValueOrDefault<string>("sStandart", "ГОСТ");
                res.m_sDenomination = pObj.Public.GetValueOrDefault<string>("rfName", "Болт");

                res.m_rChamferSize = pObj.Public.GetValueOrDefault<double>("c1", boltFromDB.m_rHeadChamfer);
                res.m_sTechparams = pObj.Public.GetValueOrDefault<string>("strParam", "");
                res.m_rPresClass = pObj.Public.GetValueOrDefault<double>("PresClass", 0);
                res.m_sMark = pObj.Public.GetValueOrDefault<string>("Mark", "");
                res.m_sObjDescription = pObj.Public.GetValueOrDefault<string>("ObjectDescription", "Болт");

                res.m_rThreadPitchC = pObj.Public.GetValueOrDefault<double>("p1", boltFromDB.m_rThreadPitchC);
                res.m_iElementId = pObj.ElementID;
                res.m_dynamicData = new ComponentDymanicData();

                return res;
            }

            /// <summary>
            /// The thread length, pitch, element id and the tech-parameter, mark and description
            /// strings keep their default values.
            /// </summary>
            public static ConnectorData GetDefault()
            {
                const double HEAD_HEIGHT = 7;
                const double LENGHT = 45;
                var res = new ConnectorData()
                {
                    m_type = ConnectorType.Bolt,
                    m_rHeadSize = 17,
                    m_rHeadHeight = HEAD_HEIGHT,
                    m_rThreadDiameter = 12,
                    m_rLengthOfTheRod = LENGHT,
                    m_rMass = 0.1,
                    m_rChamferSize = 1.75,
                    m_sStandard = "ГОСТ",
                    m_sDenomination = "Болт"
                };
                res.m_dynamicData = new ComponentDymanicData();

                return res;
            }

            /// <summary>
            /// Only the standard, mark, head height and size, thread diameter, rod length, thread
            /// length and type are compared, with the sizes compared through Util.FEQ. Mass,
            /// chamfer, names, pitch and element id are ignored.
            /// </summary>
            public bool IsEqualsByMetaParameters(ConnectorData other)
            {
                if (m_sStandard != other.m_sStandard)
                {
                    return false;
                }
                if (m_sMark != other.m_sMark)
                {
                    return false;
                }
                if (!Util.FEQ(m_rHeadHeight, other.m_rHeadHeight))
                {
                    return false;
                }
                if (!Util.FEQ(m_rHeadSize, other.m_rHeadSize))
                {
                    return false;
                }
                if (!Util.FEQ(m_rThreadDiameter, other.m_rThreadDiameter))
                {
                    return false;
                }
                if (!Util.FEQ(m_rLengthOfTheRod, other.m_rLengthOfTheRod))
                {
                    return false;
                }
                if (!Util.FEQ(m_rThreadLength, other.m_rThreadLength))
                {
                    return false;
                }
                if (m_type != other.m_type)
                {
                    return false;
                }
                return true;
            }

            /// <summary>
            /// Returns true only when the order actually changes.
            /// </summary>
            public bool SetOrder(int value)
            {
                if (value == m_iOrder)
                {
                    return false;
                }
                m_iOrder = value;
                return true;
            }

            public bool SetCount(int idx, int value)
            {
                return false;
            }

            /// <summary>
            /// With no flags the result is a single space. A mark note from the parent object takes
            /// priority. Otherwise the selected texts are concatenated without separators, except
            /// for a space before the standard. For example, ObjectType|Standard with "Болт" and
            /// "ГОСТ" gives "Болт ГОСТ".
            /// </summary>
            public string GetMarkNoteValue(KmBoltedConnectionInstance parent)
            {
                MarkNoteFlags flags = m_dynamicData.MarkFlags;
                if (flags == MarkNoteFlags.None)
                {
                    return " ";
                }
                string str;
                if (parent.GetMetaObjectMarkNote(flags, out str))
                {
                    return str;
                }
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                if ((flags & MarkNoteFlags.ObjectType) != 0)
                {
                    sb.Append(m_sObjDescription);
                }
                if ((flags & MarkNoteFlags.TechParams) != 0 && !string.IsNullOrEmpty(m_sTechparams))
                {
                    sb.Append(m_sTechparams);
                }
                if ((flags & MarkNoteFlags.Denomination) != 0)
                {
                    sb.Append(m_sDenomination);
                }
                if ((flags & MarkNoteFlags.Mark) != 0)
                {
                    sb.Append(m_sMark);
                }
                if ((flags & MarkNoteFlags.Standard) != 0)
                {
                    if (sb.Length > 0)
                    {
                        sb.Append(" ");
                    }
                    sb.Append(m_sStandard);
                }
                return sb.ToString();
            }

            /// <summary>
            /// The field order here must mirror read exactly. Type and dynamic data come after the
            /// element id, and this stream does not use the version subnumber.
            /// </summary>
            public hresult write(McStream S)
            {
                S.PutVersion(1, 0);

                S.PutInt(m_iOrder);
                S.PutDouble(m_rHeadSize);
                S.PutDouble(m_rHeadHeight);
                S.PutDouble(m_rThreadDiameter);
                S.PutDouble(m_rLengthOfTheRod);
                S.PutDouble(m_rThreadLength);
                S.PutDouble(m_rChamferSize);

                S.PutDouble(m_rMass);
                S.PutString(m_sStandard);
                S.PutString(m_sDenomination);
                S.PutString(m_sTechparams);
                S.PutDouble(m_rPresClass);
                S.PutString(m_sMark);
                S.PutString(m_sObjDescription);
                S.PutDouble(m_rThreadPitchC);
                S.PutI64(m_iElementId);
                S.PutEnumerable(m_type);
                m_dynamicData.write(S);
                S.WriteVersionBlockEnd();
                return hresult.s_Ok;
            }

            /// <summary>
            /// Any version other than 1 returns the failure code before fields are read. Otherwise
            /// every field is overwritten in the written order.
            /// </summary>
            public hresult read(McStream S)
            {
                if (!S.GetVersion(out short cur_ver, out short cur_subver))
                {
                    return unchecked((hresult)0x8004BA10);
                }

                if (cur_ver != 1)
                {
                    return unchecked((hresult)0x8004BA10);
                }

                S.GetInt(out m_iOrder);
                S.GetDouble(out m_rHeadSize);
                S.GetDouble(out m_rHeadHeight);
                S.GetDouble(out m_rThreadDiameter);
                S.GetDouble(out m_rLengthOfTheRod);
                S.GetDouble(out m_rThreadLength);
                S.GetDouble(out m_rChamferSize);

                S.GetDouble(out m_rMass);
                S.GetString(out m_sStandard);
                S.GetString(out m_sDenomination);
                S.GetString(out m_sTechparams);
                S.GetDouble(out m_rPresClass);
                S.GetString(out m_sMark);
                S.GetString(out m_sObjDescription);
                S.GetDouble(out m_rThreadPitchC);
                S.GetI64(out m_iElementId);
                S.GetEnumerable(out m_type);
                // A default struct has no dynamic data, so it is created here before read fills it
                // from the stream.
                if (m_dynamicData == null)
                {
                    m_dynamicData = new ComponentDymanicData();
                }
                m_dynamicData.read(S);
                S.ReadVersionBlockEnd();

                return hresult.s_Ok;
            }

            public bool SupportMcStreamSerialization()
            {
                return true;
            }

            /// <summary>
            /// The names are listed in a fixed order, and each one is resolved through GetProperty
            /// with the caller's index.
            /// </summary>
            public List<McDynamicProperty> GetProperties(KmBoltedConnectionInstance parent, int index)
            {
                return new List<McDynamicProperty>()
                {
                    GetProperty("Standard", parent, index),
                    GetProperty("Name", parent, index),
                    GetProperty("Size", parent, index),
                    GetProperty("HeadHeight", parent, index),
                    GetProperty("Diameter", parent, index),
                    GetProperty("Length", parent, index),
                    GetProperty("ThrLength", parent, index),
                    GetProperty("Mass", parent, index),
                    GetProperty("PresClass", parent, index),
                    GetProperty("TechPrm", parent, index),
                    GetProperty("Mark", parent, index),
                    GetProperty("ObjDesc", parent, index),
                    GetProperty("MarkType", parent, index),
                };
            }

        }
    }
}
