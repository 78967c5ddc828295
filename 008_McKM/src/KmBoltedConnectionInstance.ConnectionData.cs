/*
 * Builds and queries the data of a bolted connection. Static helpers return tables that map enum
 * values to display strings. BoltedConnectionData is assembled once from a set of parametric
 * objects: a connector, holes, washers and nuts. Similar washers and nuts are merged into counted
 * entries, and everything gets one running order number. Its other methods split the washers and
 * nuts into an upper and a lower stack by their per-side counts, then build solid bodies or flat
 * geometry by cloning cached per-element results and shifting them along an axis. They also track
 * mark note ids. Two outer-class helpers set the transform from an ippDef and re-aim that
 * definition at the face and edges found by a ray test.
 */
#nullable enable
using System;
using System.Collections.Generic;

namespace McKM
{
    using System.Linq;
    using McObjectManager = Pelvira.DatabaseServices.McObjectManager;
    using McObjectId = Pelvira.McObjectId;
    using McGeomParam = Pelvira.McGeomParam;
    using Mc3D = Pelvira.Mc3D;
    using Plane3d = Pelvira.Geometry.Plane3d;
    using Point3d = Pelvira.Geometry.Point3d;
    using BoltedConnectionData = KmBoltedConnectionInstance.BoltedConnectionData;
    using IBoltedConnectionComponent = KmBoltedConnectionInstance.IBoltedConnectionComponent;
    using ConnectorData = KmBoltedConnectionInstance.ConnectorData;
    using NutData = KmBoltedConnectionInstance.NutData;
    using WasherData = KmBoltedConnectionInstance.WasherData;
    using HoleData = KmBoltedConnectionInstance.HoleData;
    using Pelvira.Geometry;
    using Pelvira.Runtime;
    using Pelvira.CustomObjectBase;
    using Pelvira.DatabaseServices;
    

    /// <summary>
    /// Болтовое соединение.
    /// </summary>
    public partial class KmBoltedConnectionInstance : 
        McOverlappedBase, 
        Pelvira.IMcDynamicProperties,
        IKmGenericObjInst,
        IKmSolidBodyFeatureBuiltEventReceiver,
        Pelvira.Mc3D.I3dQueryable,
        IKmObjectWithSolidBody,
        IRfDependedObjectsUpdater
    {
        /// <summary>
        /// Returns a new ordered dictionary on each call, so callers may change it freely. Single
        /// flags come first in the order written, then the combined keys built with bitwise OR. The
        /// label of a combined key joins the resource strings of its parts with ", ".
        /// </summary>
        static public OrderedDictionary<MarkNoteFlags, string> GetLocalizedMarkNoteFlags()
        {
            OrderedDictionary<MarkNoteFlags, string> markNoteStr = new()
            {
                { MarkNoteFlags.None, Resources.Strings.None },
                { MarkNoteFlags.ObjectType, Resources.Strings.ObjectType },
                { MarkNoteFlags.Standard, Resources.Strings.Standard },
                { MarkNoteFlags.Denomination, Resources.Strings.Denomination },
                { MarkNoteFlags.MetaDenomination, Resources.Strings.CommonDenomination },            
                { MarkNoteFlags.TechParams, Resources.Strings.TechParameters },
                { MarkNoteFlags.Mark, Resources.Strings.Mark },
                { MarkNoteFlags.MetaMark, Resources.Strings.CommonMark },
                { MarkNoteFlags.MetaDesignation, Resources.Strings.CommonDesignation},

                { MarkNoteFlags.Standard | MarkNoteFlags.TechParams, $"{Resources.Strings.TechParams}, {Resources.Strings.Standard}" },
                { MarkNoteFlags.Standard | MarkNoteFlags.Denomination, $"{Resources.Strings.Denomination}, {Resources.Strings.Standard}" },
                { MarkNoteFlags.Standard | MarkNoteFlags.Mark, $"{Resources.Strings.Mark}, {Resources.Strings.Standard}" },
                { MarkNoteFlags.MetaDenomination | MarkNoteFlags.MetaMark, $"{Resources.Strings.CommonDenomination}, {Resources.Strings.CommonMark}" },
                { MarkNoteFlags.MetaDenomination | MarkNoteFlags.MetaMark | MarkNoteFlags.MetaDesignation, $"{Resources.Strings.CommonDenomination}, {Resources.Strings.CommonMark}, {Resources.Strings.CommonDesignation}" },
                { MarkNoteFlags.MetaMark | MarkNoteFlags.Count, $"{Resources.Strings.CommonMark}, {Resources.Strings.Amount}" }
            };

            return markNoteStr;
        }

        /// <summary>
        /// A SortedDictionary enumerates its entries by the enum's underlying value, not in the
        /// order written here.
        /// </summary>
        static public SortedDictionary<MarkNoteType, string> GetLocalizedMarkNoteTypes()
        {
            SortedDictionary<MarkNoteType, string> markNoteTypeStr = new()
            {
                { MarkNoteType.None, Resources.Strings.None },
                { MarkNoteType.Common, Resources.Strings.CommonNote },
                { MarkNoteType.Comb, Resources.Strings.CombNote }
            };
            return markNoteTypeStr;
        }

        /// <summary>
        /// Entries keep the order written; the oval label is a literal string, not a resource
        /// lookup.
        /// </summary>
        static public OrderedDictionary<Km3dCuttingByCylindersArray.HoleShape, string> GetLocalizedHoleShapes()
        {
            OrderedDictionary<Km3dCuttingByCylindersArray.HoleShape, string> holeShapesStr = new()
            {
                { Km3dCuttingByCylindersArray.HoleShape.Circle, Resources.Strings.JMCircle },
                { Km3dCuttingByCylindersArray.HoleShape.Oval, "Овал" },
            };
            return holeShapesStr;
        }

        /// <summary>
        /// One entry per target-part choice, in the order written, with None first.
        /// </summary>
        static public OrderedDictionary<TargetParts, string> GetLocalizedTargetParts()
        {
            OrderedDictionary<TargetParts, string> targetPartsStr = new()
            {
                { TargetParts.None, Resources.Strings.None },
                { TargetParts.All, Resources.Strings.AllDetails },
                { TargetParts.BaseElement, Resources.Strings.BaseElement },
                { TargetParts.AttachedElement, Resources.Strings.AttachedElement },
                { TargetParts.PartsPackage, Resources.Strings.PartsPackage }
            };

            return targetPartsStr;
        }

        public partial struct BoltedConnectionData : Pelvira.IMcStreamSerializable
        {
            /// <summary>
            /// The connector gets order 0 in FromParametricObjectSet, so the holes, washers and
            /// nuts are numbered from 1 upward.
            /// </summary>
            public ConnectorData m_connector; //Болт (или тяж)
            /// <summary>
            /// The three arrays stay null in a default-constructed struct. The properties below
            /// guard against that, but the methods further down index the fields directly, so they
            /// expect FromParametricObjectSet to have filled them.
            /// </summary>
            WasherData[] m_washersArr; // Шайбы
            NutData[] m_nutsArr; // Гайки
            HoleData[] m_holesArr; // Отверстия            

            /// <summary>
            /// On null this returns a fresh empty array each time and leaves the field itself null.
            /// </summary>
            public WasherData[] WashersArr
            {
                get
                {
                    if (m_washersArr != null)
                        return m_washersArr;
                    else
                        return new WasherData[0];
                }
            }
            public NutData[] NutsArr
            {
                get
                {
                    if (m_nutsArr != null)
                        return m_nutsArr;
                    else
                        return new NutData[0];
                }
            }
            public HoleData[] HolesArr
            {
                get
                {
                    if (m_holesArr != null)
                        return m_holesArr;
                    else
                        return new HoleData[0];
                }
            }

            /// <summary>
            /// Turns parametric objects into one connection. The first object of class "Screw"
            /// becomes the connector, or a default connector when none exists. Holes are kept one
            /// per object, while washers and nuts that are similar to an earlier one are merged
            /// into a single counted entry. Order numbers are then handed out, and tie-stud counts
            /// are adjusted last.
            /// </summary>
            public static BoltedConnectionData FromParametricObjectSet(List<Pelvira.Objects.McParametricObject> paramObjs)
            {
                BoltedConnectionData res = new();

                // Find returns only the first match; any further "Screw" objects are skipped by
                // the loop below.
                var connPo = paramObjs.Find((Pelvira.Objects.McParametricObject po) => { return po.ClassName == "Screw"; });
                if (connPo != null)
                    res.m_connector = ConnectorData.FromParametricObject(connPo);
                else
                    res.m_connector = ConnectorData.GetDefault();
                res.m_connector.m_iOrder = 0;

                List<WasherData> washersList = new();
                List<NutData> nutsList = new();
                List<HoleData> holesList = new();

                ConnectionElementsComparer compartor = new();
                List<Pelvira.Objects.McParametricObject> paramObsCopy = new(paramObjs);

                // Перебиираем все параметрические объекты.
                foreach (Pelvira.Objects.McParametricObject po in paramObsCopy)
                {
                    if (po.ClassName == "Hole")
                    {
                        HoleData hole = HoleData.FromParametricObject(po);
                        holesList.Add(hole);
                    }
                    else if (po.ClassName == "Washer")
                    {
                        WasherData washer = WasherData.FromParametricObject(po);

                        // A washer similar to one already collected does not add an entry; instead
                        // the side-1 count of the stored entry grows by one. For example, three
                        // similar washers end as one entry whose side-1 count is its starting
                        // value plus two.
                        int findIndex = washersList.FindIndex((WasherData w) => { return w.IsSimilarTo(washer); });
                        if (findIndex >= 0)
                        {
                            // Такая шайба уже самелась, то её количество увеличиваем.
                            WasherData tmpWasher = washersList[findIndex];
                            // The entry is copied out, changed and written back into the list, the
                            // pattern needed when the list holds value types, where changing the
                            // copy alone would not reach the list.
                            tmpWasher.SetCount(1, washersList[findIndex].GetCount(1) + 1);
                            washersList[findIndex] = tmpWasher;
                        }
                        else
                            washersList.Add(washer);
                    }
                    else if (po.ClassName == "Nut")
                    {
                        NutData nut = NutData.FromParametricObject(po);

                        // Nuts are merged the same way as washers, through IsSimilarTo and the
                        // side-1 count.
                        int findIndex = nutsList.FindIndex((NutData n) => { return n.IsSimilarTo(nut); });
                        if (findIndex >= 0)
                        {
                            // Такая гайка уже самелась, то её количество увеличиваем.
                            NutData tmpNut = nutsList[findIndex];
                            tmpNut.SetCount(1, nutsList[findIndex].GetCount(1) + 1);
                            nutsList[findIndex] = tmpNut;
                        }
                        else
                            nutsList.Add(nut);
                    }
                    else if (po.ClassName == "Screw")
                    {
                        // Болт или тяж мы уже обработали.
                    }
                }

                // A single counter runs through holes, then washers, then nuts. With 2 holes, 1
                // washer and 2 nuts, the holes get 1 and 2, the washer 3 and the nuts 4 and 5.
                // Sorting by order later therefore puts washers before nuts.
                int iCount = 1;

                for (int i = 0; i < holesList.Count; i++)
                {
                    HoleData hole = holesList[i];
                    hole.SetOrder(iCount++);
                    holesList[i] = hole;
                }

                for (int i = 0; i < washersList.Count; i++)
                {
                    WasherData washer = washersList[i];
                    washer.SetOrder(iCount++);
                    washersList[i] = washer;
                }

                for (int i = 0; i < nutsList.Count; i++)
                {
                    NutData nut = nutsList[i];
                    nut.SetOrder(iCount++);
                    nutsList[i] = nut;                    
                }

                // The lists become arrays before ConfigureComponentsCount, because that method
                // reads and replaces the washer and nut arrays.
                res.m_holesArr = holesList.ToArray();
                res.m_washersArr = washersList.ToArray();
                res.m_nutsArr = nutsList.ToArray();

                res.ConfigureComponentsCount();

                return res;
            }

            /// <summary>
            /// Only a tie stud has its counts rewritten. For other connectors the side counts read
            /// from the objects stay as they are. The arrays are passed through the interface type,
            /// so one helper can serve both washers and nuts. The changed elements are then read
            /// back with OfType and replace the fields.
            /// </summary>
            void ConfigureComponentsCount()
            {       
                // Шпилька - придумываем.
                if (m_connector.m_type == ConnectorType.TieStud)
                {
                    IBoltedConnectionComponent[] washersReArr = m_washersArr.OfType<IBoltedConnectionComponent>().ToArray();
                    IBoltedConnectionComponent[] nutsReArr = m_nutsArr.OfType<IBoltedConnectionComponent>().ToArray();

                    SetTieStudComponentsCount(washersReArr);
                    SetTieStudComponentsCount(nutsReArr);

                    m_washersArr = washersReArr.OfType<WasherData>().ToArray();
                    m_nutsArr = nutsReArr.OfType<NutData>().ToArray();

                }
                // Болт - все есть в свойствах.
            }

            /// <summary>
            /// Changes only the first component of the array, and does nothing on an empty array.
            /// Side 0 is set to 1, and side 1 receives the total read from side 1, less one. With a
            /// single component, the one is taken off only when the total exceeds 1: a total of 2
            /// gives 1 and 1, while a total of 1 stays 1 and 1. With several components it is taken
            /// off whenever the total is above 0, so a first entry with total 1 ends as 1 and 0.
            /// </summary>
            static void SetTieStudComponentsCount(IBoltedConnectionComponent[] compsArr)
            {
                if (compsArr.Length == 0)
                    return;

                int count = 0;

                if (compsArr.Length == 1) // компонент всего одити
                {
                    count = compsArr[0].GetCount(1); // сколько всего
                    if (count > 1)
                        count--;
                }
                else if (compsArr.Length > 1) // компонентов больше одного
                {
                    count = compsArr[0].GetCount(1); // сколько всего
                    if (count > 0)
                        count--;
                }

                compsArr[0].SetCount(0, 1);
                compsArr[0].SetCount(1, count); // остаток отдаем снизу
            }

            /// <summary>
            /// Collects the connector head diameter (twice HeadRadius), the thread diameter, every
            /// nut's outer diameter and every washer's outer diameter, then passes them to GetMax
            /// with an identity selector. The list is never empty, because the two connector values
            /// are always added.
            /// </summary>
            public double GetMaxComponentDiameter()
            {
                List<double> dis = new();
                dis.Add(m_connector.HeadRadius * 2);
                dis.Add(m_connector.m_rThreadDiameter);
                for (int i = 0; i < m_nutsArr.Length; i++)
                    dis.Add(m_nutsArr[i].OuterRadius * 2);
                for (int i = 0; i < m_washersArr.Length; i++)
                    dis.Add(m_washersArr[i].m_rOuterDiameter);                
                return dis.GetMax(d => d);
            }

            /// <summary>
            /// Without holes the thread diameter stands in for the hole size; otherwise the largest
            /// hole diameter among all holes is returned.
            /// </summary>
            public double GetHoleDiameter()
            {
                if (m_holesArr.Length == 0)
                    return m_connector.m_rThreadDiameter;
                else
                    return m_holesArr.Max(x => x.m_rDiameter);
            }

            /// <summary>
            /// Adds one id for every component that has dynamic data, including ids that may be
            /// null.
            /// </summary>
            public List<McObjectId> GetMarkNotesIds()
            {
                List<McObjectId> retList = new();
                foreach (IBoltedConnectionComponent comp in GetComponents())
                {
                    ComponentDymanicData? dynData = comp.GetDynamicData();
                    if (dynData != null)
                        retList.Add(dynData.MarkNoteID);
                }
                
                return retList;
            }

            /// <summary>
            /// Clears the id and resets the flags on every component that points to the erased
            /// note, not only the first one found.
            /// </summary>
            public void OnEraseMarkNote(McObjectId id)
            {
                foreach (IBoltedConnectionComponent comp in GetComponents())
                {
                    ComponentDymanicData? dynData = comp.GetDynamicData();
                    if (dynData != null && dynData.MarkNoteID == id)
                    {
                        dynData.SetMarkNoteId(McObjectId.Null);
                        dynData.SetMarkFlags(MarkNoteFlags.None);
                    }
                }
            }

            /// <summary>
            /// Erases a note when bForce is true or when the component's flags are None; null ids
            /// are skipped. Only the id is cleared here, so the flags keep their value.
            /// </summary>
            public void TryEraseMarkNotes(bool bForce)
            {
                foreach (IBoltedConnectionComponent comp in GetComponents())
                {
                    ComponentDymanicData? dynData = comp.GetDynamicData();
                    if(dynData != null)
                    {
                        if (bForce == true || dynData.MarkFlags == MarkNoteFlags.None)
                        {
                            if(dynData.MarkNoteID.IsNull == false)
                            {
                                McObjectManager.Erase(dynData.MarkNoteID);
                                dynData.SetMarkNoteId(McObjectId.Null);
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Washers and nuts are sorted by order and each one is repeated by its side-0 count.
            /// The connector, when asked for, goes last. For example, a washer with order 3 and
            /// side-0 count 1, and a nut with order 4 and side-0 count 2, give washer, nut, nut,
            /// connector.
            /// </summary>
            public System.Collections.Generic.List<IBoltedConnectionComponent> GetUpperComponents(bool bAddConnector)
            {
                System.Collections.Generic.List<IBoltedConnectionComponent> comps = new();
                List<IBoltedConnectionComponent> sortedList = GetNutsAndWashers().OrderBy((IBoltedConnectionComponent x) => { return x.GetOrder(); }).ToList();
                foreach (IBoltedConnectionComponent comp in sortedList)
                {
                    for (int i = 0; i < comp.GetCount(0); i++)
                        comps.Add(comp);
                }                

                if (bAddConnector)
                    comps.Add(m_connector);

                return comps;
            }

            /// <summary>
            /// Same as the upper list, but each component is repeated by its side-1 count, and the
            /// connector is never included.
            /// </summary>
            public System.Collections.Generic.List<IBoltedConnectionComponent> GetLowerComponents()
            {
                System.Collections.Generic.List<IBoltedConnectionComponent> comps = new();                                             
                List<IBoltedConnectionComponent> sortedList = GetNutsAndWashers().OrderBy((IBoltedConnectionComponent x) => { return x.GetOrder(); }).ToList();

                foreach (IBoltedConnectionComponent comp in sortedList)
                {
                    for (int i = 0; i < comp.GetCount(1); i++)
                        comps.Add(comp);
                }

                return comps;
            }

            /// <summary>
            /// Returns a body only for a tie stud, as a clone of the cached body stored under the
            /// connector's element id, so the cache entry itself is never changed. Other connector
            /// types, an empty cache or a missing entry give null.
            /// </summary>
            public Mc3D.SolidBody GetConnectorSolidBody(Dictionary<long, Mc3D.SolidBody?> sbCache) // Получить сополн. тело болта или тяжа.
            {
                if (m_connector.m_type != ConnectorType.TieStud)
                    return null;

                if (sbCache == null || sbCache.Count == 0)
                    return null;

                sbCache.TryGetValue(m_connector.GetElementId(), out Mc3D.SolidBody? sb);
                if (sb == null)
                    return null;
                Mc3D.SolidBody? sbClone = sb.Clone() as Mc3D.SolidBody;
                if (sbClone == null)
                    return null;

                return sbClone;
            }

            /// <summary>
            /// For a bolt the connector joins the upper stack; a tie stud leaves it out, because
            /// its body comes from GetConnectorSolidBody. An empty SolidBody replaces null so
            /// callers always get an object.
            /// </summary>
            public Mc3D.SolidBody GetUpperSolidBody(Dictionary<long, Mc3D.SolidBody?> sbCache)
            {
                bool bZPossitive = m_connector.m_type != ConnectorType.TieStud;
                System.Collections.Generic.List<IBoltedConnectionComponent> comps = GetUpperComponents(bZPossitive);
                Mc3D.SolidBody? sb = GetComponentsSolidBody(comps, true, sbCache);
                if (sb == null)
                    return new Mc3D.SolidBody();
                return sb;
            }

            public Mc3D.SolidBody GetLowerSolidBody(Dictionary<long, Mc3D.SolidBody?> sbCache)
            {
                // The lower stack is built toward negative Z, opposite to the upper one.
                System.Collections.Generic.List<IBoltedConnectionComponent> comps = GetLowerComponents();
                Mc3D.SolidBody? sb = GetComponentsSolidBody(comps, false, sbCache);
                if (sb == null)
                    return new Mc3D.SolidBody();
                return sb;
            }

            // Получить сополн. тело большого болта.
            public Mc3D.SolidBody GetComponentsSolidBody(List<IBoltedConnectionComponent> copmsList, bool bZPositive, Dictionary<long, Mc3D.SolidBody?> sbCache)
            {
                // Stacks the bodies of the listed components along +Z or -Z. Each cached body is
                // cloned, then moved by the matrix that GetOffsetMatrix gives from the running
                // offset, which it receives by reference. The clones are merged into the first
                // clone found. An empty list or an empty cache gives null.
                if (copmsList == null || copmsList.Count == 0)
                    return null;
                
                if (sbCache == null || sbCache.Count == 0)
                    return null;

                IBoltedConnectionComponent[] compsArr = copmsList.ToArray();
                Vector3d vNormal;
                if (bZPositive == true)
                    vNormal = Vector3d.ZAxis;
                else
                    vNormal = -Vector3d.ZAxis;
                
                Mc3D.SolidBody? retSb = null;
                double dOffset = 0.0;
                for(int i = 0; i < compsArr.Length; i++)
                {
                    // Components with no cached body are skipped and do not advance the offset.
                    sbCache.TryGetValue(compsArr[i].GetElementId(), out Mc3D.SolidBody? sb);
                    if(sb != null)
                    {
                        Mc3D.SolidBody? sbClone = sb.Clone() as Mc3D.SolidBody;
                        if(sbClone != null)
                        {
                            Matrix3d transMat;
                            // When GetOffsetMatrix returns false, the clone is still merged, but
                            // without a transform.
                            if(compsArr[i].GetOffsetMatrix(vNormal, ref  dOffset, out transMat))
                                sbClone.TransformBy(transMat);
                            if(retSb == null)
                                retSb = sbClone;
                            else
                                retSb.AppendModelFrom(sbClone);
                            // After each merged body the offset grows by a further 0.05, on top of
                            // any change GetOffsetMatrix made.
                            dOffset += 0.05;
                        }
                    }
                }

                return retSb;
            }

            /// <summary>
            /// The flat geometry of the upper stack is laid toward negative Y, while the lower
            /// stack is laid toward positive Y. As with the solid bodies, a bolt's connector is
            /// part of the upper stack.
            /// </summary>
            public System.Collections.Generic.List<Pelvira.Geometry.EntityGeometry> GetUpperGeometry(Dictionary<long, System.Collections.Generic.List<Pelvira.Geometry.EntityGeometry>> geomCache) // Получить геометрию для болтовго соединения.
            {
                bool bZPossitive = m_connector.m_type != ConnectorType.TieStud;
                System.Collections.Generic.List<IBoltedConnectionComponent> comps = GetUpperComponents(bZPossitive); // Зависит от типа болота.
                return GetComponentsGeometry(comps, false, geomCache);
            }

            public System.Collections.Generic.List<Pelvira.Geometry.EntityGeometry> GetLowerGeometry(Dictionary<long, System.Collections.Generic.List<Pelvira.Geometry.EntityGeometry>> geomCache) // Получить геометрию для болтовго соединения.
            {
                System.Collections.Generic.List<IBoltedConnectionComponent> comps = GetLowerComponents();
                return GetComponentsGeometry(comps, true, geomCache);
            }

            /// <summary>
            /// Only a tie stud has separate connector geometry. The cached entities are cloned and
            /// marked with the connector's order, which is 0 once FromParametricObjectSet has run.
            /// </summary>
            public System.Collections.Generic.List<Pelvira.Geometry.EntityGeometry> GetConnectorGeometry(Dictionary<long, System.Collections.Generic.List<Pelvira.Geometry.EntityGeometry>> geomCache) // Получить геометрию для болтовго соединения.
            {
                if (m_connector.m_type != ConnectorType.TieStud)
                    return null;

                if (geomCache == null || geomCache.Count == 0)
                    return null;

                System.Collections.Generic.List<EntityGeometry>? gs;
                geomCache.TryGetValue(m_connector.GetElementId(), out gs);
                if (gs == null)
                    return null;

                System.Collections.Generic.List<EntityGeometry> clonedGeomsList = CloneGeoms(gs, m_connector.GetOrder());

                if (clonedGeomsList == null)
                    return null;

                return clonedGeomsList;
            }

            /// <summary>
            /// Each clone's GSMarker is set to the given order, so every entity can be traced back
            /// to its component. A nut with order 4 gives marker 4, and a nut repeated by its count
            /// gives several sets of entities with the same marker.
            /// </summary>
            private static List<EntityGeometry> CloneGeoms(List<EntityGeometry> sourceList, int iGs)
            {
                List<EntityGeometry> clonedEntities = new List<EntityGeometry>();
                foreach(var g in sourceList)
                {
                    EntityGeometry cloned = (EntityGeometry)g.Clone();
                    cloned.GSMarker = iGs;
                    clonedEntities.Add(cloned);
                }
                return clonedEntities;
            }

            // Получить геометрию для болтовго соединения.
            public System.Collections.Generic.List<Pelvira.Geometry.EntityGeometry> GetComponentsGeometry(System.Collections.Generic.List<IBoltedConnectionComponent> copmsList, bool bYPositive, Dictionary<long, System.Collections.Generic.List<Pelvira.Geometry.EntityGeometry>> geomsCache)
            {
                // Works like GetComponentsSolidBody but in the XY plane. Here the offset changes
                // only inside GetOffsetMatrix, with no fixed 0.05 step. Null is returned when no
                // listed component has cached geometry.
                if (copmsList == null || copmsList.Count == 0)
                    return null;

                if (geomsCache == null || geomsCache.Count == 0)
                    return null;

                IBoltedConnectionComponent[] compsArr = copmsList.ToArray();
                Vector3d vNormal;
                if (bYPositive == true)
                    vNormal = Vector3d.YAxis;
                else
                    vNormal = -Vector3d.YAxis;

                List<EntityGeometry> retGeoms = null;                
                double dOffset = 0.0;
                for (int i = 0; i < compsArr.Length; i++)
                {
                    geomsCache.TryGetValue(compsArr[i].GetElementId(), out List<EntityGeometry> gs);
                    if(gs != null)
                    {
                        // Cloning keeps the cached lists unchanged when the clones are transformed
                        // below.
                        List<EntityGeometry> clonedGeoms = CloneGeoms(gs, compsArr[i].GetOrder());

                        Matrix3d transMat;
                        if (compsArr[i].GetOffsetMatrix(vNormal, ref dOffset, out transMat))
                        {
                            foreach (EntityGeometry g in clonedGeoms)
                            {
                                g.TransformBy(transMat);
                            }
                        }
                        if (retGeoms == null)
                            retGeoms = clonedGeoms;
                        else
                            retGeoms.AddRange(clonedGeoms);
                    }
                }

                return retGeoms;
            }
        }

        /// <summary>
        /// Fails without changes when TryModify fails. Otherwise the position comes from the
        /// definition. For TwoEdges and Concentric with at least two associated parameters whose
        /// points both compute, the axes are rebuilt: origin and Z stay from the position, X points
        /// toward the first point and Y toward the second. In every other case the position is used
        /// as is, and m_tfm is then set.
        /// </summary>
        private bool SetTfmFromIpp(Mc3D.IppDefinition ippDef)
        {
            if (TryModify() == false)
                return false;
            Matrix3d posMat;
            ippDef.GetPosition(out posMat);
            switch (ippDef.DefType)
            {
                case Mc3D.IppDefinitionType.TwoEdges:
                case Mc3D.IppDefinitionType.Concentric:
                    List<McGeomParam> geomParams = ippDef.GetAssocParams();
                    if (geomParams.Count >= 2)
                    {
                        Point3d pt1 = Point3d.Origin;
                        if (geomParams[0].CalculatePoint(ref pt1) == true)
                        {
                            Point3d pt2 = Point3d.Origin;
                            if (geomParams[1].CalculatePoint(ref pt2) == true)
                            {
                                Point3d originPt = Point3d.Origin.TransformBy(posMat);
                                Vector3d vecZ = Vector3d.ZAxis.TransformBy(posMat);
                                Vector3d vecX = (pt1 - originPt).Normal;
                                Vector3d vecY = (pt2 - originPt).Normal;
                                posMat = Matrix3d.SetCoordinateSystem(originPt, vecX, vecY, vecZ);
                            }
                        }
                    }
                    break;
            }
            m_tfm = posMat;
            return true;
        }

        // Пересчет тореца плоскости относительно болта(или тяжа).
        static void FindNewEdgesForIpp(Mc3D.IppDefinition ippDef, Matrix3d posMat)
        {
            // The start point is moved 0.001 along the local Z before a ray is cast along -Z
            // against the first part. This way a face lying exactly at the origin still lies ahead
            // of the ray.
            Point3d startPt = new(); Vector3d vX = new(), vY = new(), vZ = new();
            posMat.GetCoordinateSystem(ref startPt, ref vX, ref vY, ref vZ);
            startPt = startPt + vZ * 0.001;

            List<Point3d> rpoint;
            List<Vector3d> normals;
            List<McObjectId> ids;
            if (Mc3D.Service.RayTest3dEntity(ippDef.FirstPartID, startPt, -vZ, 1, out rpoint, out normals, out ids) != Pelvira.hresult.s_Ok)
                return;

            if(rpoint.Count == 0)
                return;

            // Ищем ближайщее пересечение.
            double dMinDist = double.MaxValue;
            int iMinDistIndex = -1;
            // Of all hits, the one closest to the start point is kept; its entity becomes the new
            // target plane.
            for (int i = 0; i < rpoint.Count; i++)
            {
                double dDist = rpoint[i].DistanceTo(startPt);

                if (dDist < dMinDist)
                {
                    dMinDist = dDist;
                    iMinDistIndex = i;
                }
            }
            if (iMinDistIndex < 0)
                return;

            // Нашли пересеченную плоскость.
            McObjectId ippTargetId = ids[iMinDistIndex];
            // The target plane is stored before the edges are searched, so it stays updated even
            // when the edge search below returns early.
            ippDef.TargetPlaneId = ippTargetId;

            // пересчет положения торца плоскости
            if (ippDef.DefType == Mc3D.IppDefinitionType.TwoEdges || ippDef.DefType == Mc3D.IppDefinitionType.Concentric)
            {                
                // получаем торцы 'плоскости'
                Dictionary<McObjectId, LineSeg3d> edges = new();
                // Only linked entities whose geometry yields a line segment are kept, keyed by
                // their id.
                List<McObjectId> linkedFEV = Mc3D.Service.GetLinkedFEVsToObject(ippTargetId, EntityGeomType.kLine, false);
                foreach (McObjectId id in linkedFEV)
                {
                    LineSeg3d lineSeg = Mc3D.Service.GetFEVGeometry(id).LineSeg;
                    if (lineSeg == null)
                        continue;
                    edges[id] = lineSeg;
                }

                Tuple35<McObjectId, Point3d>? res = GetEdgeIntersectWithPlane(startPt, vX, vZ, edges);
                Tuple35<McObjectId, Point3d>? res2 = GetEdgeIntersectWithPlane(startPt, vY, vZ, edges);
                // Both the X and the Y direction must reach an edge. Otherwise the associated
                // parameters keep their old values.
                if (res == null || res2 == null)
                    return;

                LineSeg3d edgeX = edges[res.First];
                LineSeg3d edgeY = edges[res2.First];

                // Each chosen edge is turned into a parameter on that edge, and these become the
                // new associated parameters in X, Y order.
                McGeomParam geomParamForX = GetParamOnEgde(edgeX, res.First, res.Second);
                McGeomParam geomParamForY = GetParamOnEgde(edgeY, res2.First, res2.Second);

                ippDef.SetAssocParams(geomParamForX, geomParamForY);
            }       
        }

        // Найти пересечение прямой с торцом.
        static Tuple35<McObjectId, Point3d>? GetEdgeIntersectWithPlane(
            Point3d ptStart, Vector3d vDir, Vector3d vAxis, Dictionary<McObjectId, LineSeg3d> edges)
        {
            // The plane is built from the start point, the search direction and the connector
            // axis, and each edge is intersected with it within KmUtil.Tol. Hits behind the start
            // point are dropped; the hit nearest the start point wins. When no edge is hit, null
            // is returned.
            Plane3d plane = new(ptStart, vDir, vAxis);
            McObjectId interId = McObjectId.Null;
            Point3d pt = Point3d.Origin;
            double dMinDist = Double.MaxValue;

            Point3d tempPt = Point3d.Origin;
            foreach (KeyValuePair<McObjectId, LineSeg3d> kvp in edges)
            {
                if (plane.IntersectWith(kvp.Value, out tempPt, KmUtil.Tol))
                {
                    Vector3d v = tempPt - ptStart;
                    if (v.DotProduct(vDir) < 0)
                        continue;
                    double len = v.Length;
                    if (len < dMinDist)
                    {
                        dMinDist = len;
                        interId = kvp.Key;
                        pt = tempPt;
                    }
                }
            }

            if (interId.IsNull)
                return null;

            return new(interId, pt);
        }

        static McGeomParam GetParamOnEgde(LineSeg3d edge, McObjectId id, Point3d ptOnLine)
        {
            // The parameter is taken at the point of the segment closest to the given point,
            // paired with the edge's id.
            Pelvira.Geometry.Point3dOnCurve point3DOnCurve = edge.GetClosestPointTo(ptOnLine);

            return new McGeomParam()
            {
                ID = id,
                Param = point3DOnCurve.Parameter,
            };
        }
    }
}
