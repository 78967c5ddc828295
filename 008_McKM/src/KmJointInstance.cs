/*
 * Represents one placed joint detail on a drawing. It collects KM and reinforcement objects found
 * in a square around a point on a source view, clones them hidden into the joint, scales them,
 * cuts their exploded geometry to an outline (square, circle or rounded square), and draws that
 * geometry together with the outline. RebuildClonedObjects_2_0 does the cloning, RebuildBreaks
 * then shows the clones and places break symbols on square sides they cross, and OnUpdate later
 * realigns those breaks after the frame changes. The designation and index live on a project-level
 * KmJoint reached through the project tree, while note knots, SpdsNode labels and joint marks
 * mirror it and are kept in step through reactor callbacks. State is saved in a keyed format and
 * in a binary stream format whose read order must mirror the write order, and grip buttons and the
 * context menu hand their target to static command methods through one static ID field.
 */
using McKM.Resources;
using McKM.UI.ViewModels;
using McKM.UI.Views;
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.Constants;
using Pelvira.CustomObjectBase;
using Pelvira.DataServices;
using Pelvira.Dimensions;
using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Geometry;
using Pelvira.Objects;
using Pelvira.Projects;
using Pelvira.Runtime;
using Pelvira.Services;
using Pelvira.Symbols;
using static Pelvira.Util;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace McKM
{
    // класс экземпляра видового блока
    [CustomEntity("{147BEAAB-3628-4d36-AC80-ED9821D3A59B}", "KmJoint", "McKM.Resources.Strings.resources/JointClsLocalName")]
    public class KmJointInstance : KmViewInstance, IAreaObject, IMcStreamSerializable
    {
        #region Constants

        /// <summary>
        /// Version written by the keyed serializer as Major.Minor, here 1.4. OnMcDeserialization
        /// rejects any larger major and uses the minor to choose field labels and optional fields,
        /// so raising these values needs a matching branch on the reading side.
        /// </summary>
        private const int _MajorVer = 1;
        private const int _MinorVer = 4;

        #endregion Constants

        #region Fields & properties

        /// <summary>
        /// Source objects on the drawing view that the joint copies from. The joint never erases
        /// them; RebuildClonedObjects_2_0 re-reads them on each rebuild and drops IDs whose entity
        /// no longer resolves, and AddNewOriginObjs adds newly found ones.
        /// </summary>
        protected List<McObjectId> m_listOriginObjectsIds;
        /// <summary>
        /// Copies of the source objects owned by the joint. They are erased and replaced on every
        /// rebuild, erased in OnErase, moved in OnTransform, scaled by SetScaleAllObjsIns, and
        /// flagged as hard references before each save.
        /// </summary>
        protected List<McObjectId> m_listClonedObjectsIds;
        /// <summary>
        /// Break symbols keyed by ID, each with the index of the frame segment it lies on. A value
        /// of -1 marks a break whose segment was not found or was invalidated by AddFrameGrip, and
        /// OnUpdate then leaves that break where it is.
        /// </summary>
        protected Dictionary<McObjectId, int> m_mapBreakId2SegIdx;
        /// <summary>
        /// Objects added to the joint directly rather than cloned. They are the only objects
        /// counted by MassAllObjs and are erased with the joint, but they survive a rebuild because
        /// RebuildClonedObjects_2_0 clears content with bIncludeAppended set to false.
        /// </summary>
        protected List<McObjectId> m_listAppendedIds;
        /// <summary>
        /// Note knots linked to the joint. The knot at position i pairs with the SpdsNode at
        /// position i in m_listSpdsNodeIds when OnPersistentReactor synchronizes designation text,
        /// so the two lists must keep matching order.
        /// </summary>
        protected List<McObjectId> m_listKnotIds;
        /// <summary>
        /// SpdsNode labels created by CreateSpdsNode that show the designation. PlaceObject and
        /// PlaceJointClone erase them and create a new one; OnEventEx keeps only those present in
        /// the transfer map.
        /// </summary>
        protected List<McObjectId> m_listSpdsNodeIds;
        /// <summary>
        /// Local index used by Index only when no KmJoint can be resolved from the project tree. It
        /// is persisted in both formats, but SetIndex writes to KmJoint and never to this field.
        /// </summary>
        protected int m_index;
        /// <summary>
        /// Set only around the PlaceObject call in RebuildJoint and OnClick_RebuildJointInst, so
        /// that re-placing an existing joint keeps its designation instead of pulling a new one
        /// from ExtractNewDesignation.
        /// </summary>
        private bool m__bLockIndex;
        internal bool m__bLockUpdateIndicesSets;
        /// <summary>
        /// Geometry cut from the clones to the frame, in the joint's local coordinates. OnDraw
        /// draws it before the frame; RebuildClonedObjects_2_0 fills it and RebuildBreaks empties
        /// it.
        /// </summary>
        protected List<EntityGeometry> m_listOriginGraphics;
        /// <summary>
        /// Half the side of the capture square around m_ptOriginBasePoint_vcs. The drawn frame uses
        /// BoundSize × ViewScale ÷ MeasureScale as its half-size, and AddNewOriginObjs searches
        /// with the unscaled value.
        /// </summary>
        protected double m_rBoundSize;
        /// <summary>
        /// Multiplier applied to BoundSize when sizing the frame, the break bands and the SpdsNode
        /// offset. RebuildKmClonedObjects also divides clone DScale by it when it is not 1.
        /// </summary>
        protected double m_rViewScale;
        /// <summary>
        /// Centre of the capture square on the source view. AddNewOriginObjs searches around it,
        /// and RebuildClonedObjects_2_0 makes it the joint's base point before cloning.
        /// </summary>
        protected Point3d m_ptOriginBasePoint_vcs;
        /// <summary>
        /// Outline of the joint in local coordinates; m_Tfm maps it out to the drawing. Its segment
        /// indices are what m_mapBreakId2SegIdx refers to, so inserting or reordering vertices
        /// changes which segment an index names.
        /// </summary>
        protected Polyline3d m_polyFrame;
        /// <summary>
        /// Symbol scale, kept equal to DbEntity.Scale and pushed to clones, appended objects,
        /// breaks and new SpdsNodes.
        /// </summary>
        protected double m_dObjScale;
        /// <summary>
        /// Set when the frame or contents change. OnUpdate consumes it once to move break end
        /// points, and it does so only for the Linear break type; the flag is persisted in the
        /// stream form.
        /// </summary>
        protected bool m_bNeedUpdateBreaksPnts;
        /// <summary>
        /// Outline shape. Only Linear produces break objects; switching to another shape through
        /// TypeBreaks erases existing breaks.
        /// </summary>
        protected JointTypeBreaks m_breaksType;
        /// <summary>
        /// IDs of KmJointMark objects tied to this instance. Its size is the multiplier used by
        /// MassAllObjs(true), and marks that get erased are removed through OnPersistentReactor.
        /// </summary>
        protected HashSet<McObjectId> m_jointMarkIds = new HashSet<McObjectId>();
        /// <summary>
        /// Measurement scale. The frame and break bands are divided by it, and clones are shrunk by
        /// its reciprocal in SetMeasureScaleForObj. Example: with ViewScale 1, a measure scale of 4
        /// makes a 100-unit capture square draw 25 units wide.
        /// </summary>
        protected double m_dMeasScale = 1.0;

        /// <summary>
        /// Sides of the square frame that may receive a break symbol: right, left, top and bottom
        /// along the joint's axes, used by RebuildBreaks.
        /// </summary>
        public enum KmBreakSideType { kXplus, kXminus, kYplus, kYminus }

        /// <summary>
        /// Shape of the outline built by GetFrameWithMeasureScale; shown to the user through the
        /// strings in TypeBreaksToString.
        /// </summary>
        public enum JointTypeBreaks
        {
            /// <summary>
            /// Четырехугольник
            /// </summary>
            Linear,

            /// <summary>
            /// Круг
            /// </summary>
            Round,

            /// <summary>
            /// Четырехугольник со скругленными углами
            /// </summary>
            RoundedSquare
        }

        // идентификатор класса объекта
        public static System.Guid TypeID => McCustomBase.GetTypeID(typeof(KmJointInstance));

        /// <summary>
        /// Resolves the project-level KmJoint three parents above this entity's project node. A
        /// missing node yields null, and any exception while walking the tree is swallowed and also
        /// yields null, so every caller must handle null.
        /// </summary>
        public KmJoint KmJ
        {
            get
            {
                try
                {
                    McObjNode prjNode = DbEntity.ProjectNode;
                    if (prjNode != null)
                    {
                        return new KmJoint(prjNode.Parent.Parent.Parent);
                    }
                }
                catch { }
                return null;
            }
        }

        /// <summary>
        /// The ID list properties below return new copies, so changes to a returned list never
        /// reach the joint. Their setters call TryModify and refill the same list object, treating
        /// null as empty.
        /// </summary>
        internal List<McObjectId> OriginObjectsIds
        {
            get
            {
                var result = new List<McObjectId>();
                result.AddRange(m_listOriginObjectsIds);
                return result;
            }
            set
            {
                TryModify();
                m_listOriginObjectsIds.Clear();
                if (value != null)
                {
                    m_listOriginObjectsIds.AddRange(value);
                }
            }
        }

        internal List<McObjectId> ClonedObjectsIds
        {
            get
            {
                var result = new List<McObjectId>();
                result.AddRange(m_listClonedObjectsIds);
                return result;
            }
            set
            {
                TryModify();
                m_listClonedObjectsIds.Clear();
                if (value != null)
                {
                    m_listClonedObjectsIds.AddRange(value);
                }
            }
        }

        /// <summary>
        /// Cloned break objects with index of segment in Frame 2d polygone, -1 if segment wasn't found
        /// </summary>
        public Dictionary<McObjectId, int> BreakObjectsIds
        {
            // Returns a copy of the break map; AddFrameGrip edits such a copy and assigns it back
            // through the setter.
            get
            {
                var result = new Dictionary<McObjectId, int>();
                foreach (McObjectId id in m_mapBreakId2SegIdx.Keys)
                {
                    result[id] = m_mapBreakId2SegIdx[id];
                }
                return result;
            }
            set
            {
                TryModify();
                m_mapBreakId2SegIdx.Clear();
                if (value != null)
                {
                    foreach (McObjectId id in value.Keys)
                    {
                        m_mapBreakId2SegIdx[id] = value[id];
                    }
                }
            }
        }

        /// <summary>
        /// Maps a break type to its display string, with Linear shown as Strings.Square. For a
        /// value outside the enum it returns false and leaves the output set to the Square string.
        /// </summary>
        private bool TypeBreaksToString(JointTypeBreaks typeBreaks, out string strTypeBreaks)
        {
            strTypeBreaks = Strings.Square;
            switch (typeBreaks)
            {
                case JointTypeBreaks.Linear:
                    {
                        return true;
                    }
                case JointTypeBreaks.Round:
                    {
                        strTypeBreaks = Strings.RoundBreak;
                        return true;
                    }
                case JointTypeBreaks.RoundedSquare:
                    {
                        strTypeBreaks = Strings.RoundedSquareBreak;
                        return true;
                    }
            }
            return false;
        }

        /// <summary>
        /// Inverse of TypeBreaksToString by exact string comparison. An unknown string returns
        /// false with Linear in the output, which SetPropertyValue treats as a rejected value.
        /// </summary>
        private bool TypeBreaksToEnum(string strTypeBreaks, out JointTypeBreaks typeBreaks)
        {
            typeBreaks = JointTypeBreaks.Linear;
            if (strTypeBreaks == Strings.Square)
            {
                return true;
            }
            if (strTypeBreaks == Strings.RoundBreak)
            {
                typeBreaks = JointTypeBreaks.Round;
                return true;
            }
            if (strTypeBreaks == Strings.RoundedSquareBreak)
            {
                typeBreaks = JointTypeBreaks.RoundedSquare;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Mass of the joint contents without multiplying by the number of marks.
        /// </summary>
        public double MassAllObjs()
        {
            return MassAllObjs(false);
        }

        /// <summary>
        /// Sums the mass of appended objects that are hosted by this joint view and included in
        /// specification, grouped by kind. Example: two appended instances sharing one KmO of mass
        /// 12.5 plus one bar of mass 3 give 15.5; with two joint marks and bIncludeMarkers set, the
        /// result is 31.
        /// </summary>
        public double MassAllObjs(bool bIncludeMarkers)
        {
            double objsMass = 0;
            // Only m_listAppendedIds is scanned; when it is empty the sum stays 0 whatever the
            // marker count.
            if (m_listAppendedIds.Count > 0)
            {
                // A set, so that several instances of one KmO add that object's mass only once.
                HashSet<IKmGenericObj> kmObjs = new HashSet<IKmGenericObj>();
                List<RfBarInstance> rfBars = new List<RfBarInstance>();
                List<RfGridInstance> rfGrids = new List<RfGridInstance>();
                List<RfAreaInstance> rfAreas = new List<RfAreaInstance>();
                List<KmAsmOccInst> asmOccs = new List<KmAsmOccInst>();

                foreach (McObjectId id in m_listAppendedIds)
                {
                    var ent = id.GetObjectOfType<McEntity>();
                    if (ent != null)
                    {
                        if (ent is IKmGenericObjInst kmInst)
                        {
                            // Objects hosted by another view, or switched off for specification,
                            // are skipped; each kind below repeats the same test.
                            if (kmInst.HostViewInst == null
                                || kmInst.HostViewInst.ID != ID
                                || !kmInst.IncludeInSpecification)
                            {
                                continue;
                            }
                            var obj = kmInst.KmO;
                            if (obj != null)
                            {
                                if (kmObjs.Contains(obj))
                                {
                                    continue;
                                }
                                kmObjs.Add(obj);
                            }
                        }
                        else if (ent is RfBarInstance rfBar)
                        {
                            if (rfBar.HostViewInst == null
                                || rfBar.HostViewInst.ID != ID
                                || !rfBar.UseInSpecification)
                            {
                                continue;
                            }
                            rfBars.Add(rfBar);
                        }
                        else if (ent is RfGridInstance rfGrid)
                        {
                            if (rfGrid.HostViewInst == null
                                || rfGrid.HostViewInst.ID != ID
                                || !rfGrid.GetUseInSpecification())
                            {
                                continue;
                            }
                            rfGrids.Add(rfGrid);
                        }
                        else if (ent is RfAreaInstance rfArea)
                        {
                            if (rfArea.HostViewInst == null
                                || rfArea.HostViewInst.ID != ID
                                || !rfArea.GetUseInSpecification())
                            {
                                continue;
                            }
                            rfAreas.Add(rfArea);
                        }
                        else if (ent is KmAsmOccInst asmOcc)
                        {
                            if (asmOcc.HostViewInst == null
                                || asmOcc.HostViewInst.ID != ID
                                || !asmOcc.IncludeInSpecification)
                            {
                                continue;
                            }
                            asmOccs.Add(asmOcc);
                        }
                    }
                }
                foreach (var obj in kmObjs)
                {
                    objsMass += obj.Mass;
                }
                foreach (var occ in asmOccs)
                {
                    // Assembly occurrences add the mass of their source group and are skipped when
                    // the group is missing.
                    var group = occ.SrcGroup;
                    if (group != null)
                    {
                        objsMass += group.CalculateMass(true);
                    }
                }
                foreach (var rfBar in rfBars)
                {
                    objsMass += rfBar.Mass;
                }
                foreach (var rfGrid in rfGrids)
                {
                    objsMass += rfGrid.GetMass();
                }
                foreach (var rfArea in rfAreas)
                {
                    // Area reinforcement adds the total mass of its meta object.
                    var rfWall = rfArea.RfMetaObj;
                    objsMass += rfWall.GetTotalMass(true);
                }
            }
            if (bIncludeMarkers)
            {
                // CountJointsMarkers is 0 when the mark set is empty, so the total then becomes 0.
                objsMass *= CountJointsMarkers;
            }
            return objsMass;
        }

        /// <summary>
        /// Добавляет "марку" - многолинейную выноску.
        /// </summary>
        /// <param name="markID">идентификатор экземпляра "марки"</param>
        /// <returns>успех</returns>
        public bool AddJointMarker(McObjectId markID)
        {
            return AddJointMarker(markID, true);
        }

        /// <summary>
        /// Records a mark ID, rejecting null IDs and duplicates. With bUpdateAllObj it also
        /// registers the mark with the KmJoint, unless KmJoint.IsSyncJointIns is set.
        /// </summary>
        public bool AddJointMarker(McObjectId markID, bool bUpdateAllObj)
        {
            if (markID.IsNull)
            {
                return false;
            }
            if (m_jointMarkIds.Contains(markID))
            {
                return false;
            }
            TryModify();
            m_jointMarkIds.Add(markID);
            if (bUpdateAllObj)
            {
                KmJoint kmJoint = KmJ;
                if (kmJoint != null && !KmJoint.IsSyncJointIns)
                {
                    kmJoint.AddJointInsMark(markID);
                }
            }
            return true;
        }

        /// <summary>
        /// Adds an ID only if it is in none of the origin, cloned or appended lists, then resets
        /// the KmJoint mass and asks OnUpdate to recompute break points. Returns false for an ID
        /// already held.
        /// </summary>
        public bool AppendAddonObject(McObjectId id)
        {
            if (m_listOriginObjectsIds.Contains(id))
            {
                return false;
            }
            if (m_listClonedObjectsIds.Contains(id))
            {
                return false;
            }
            if (m_listAppendedIds.Contains(id))
            {
                return false;
            }
            TryModify();
            m_listAppendedIds.Add(id);
            KmJoint kmJoint = KmJ;
            if (kmJoint != null)
            {
                kmJoint.ClearMass();
            }
            m_bNeedUpdateBreaksPnts = true;
            return true;
        }

        /// <summary>
        /// Removes from the appended list first, resetting the KmJoint mass, and otherwise from the
        /// cloned list. Origin IDs and breaks are not searched, so such an ID returns false.
        /// </summary>
        public bool RemoveObject(McObjectId id)
        {
            if (m_listAppendedIds.Contains(id))
            {
                TryModify();
                m_listAppendedIds.Remove(id);
                KmJoint kmJoint = KmJ;
                if (kmJoint != null)
                {
                    kmJoint.ClearMass();
                }
                return true;
            }
            if (m_listClonedObjectsIds.Contains(id))
            {
                TryModify();
                m_listClonedObjectsIds.Remove(id);
                return true;
            }
            return false;
        }

        public List<McObjectId> AppendedInstancesIds
        {
            get
            {
                var result = new List<McObjectId>();
                result.AddRange(m_listAppendedIds);
                return result;
            }
            set
            {
                TryModify();
                m_listAppendedIds.Clear();
                if (value != null)
                {
                    m_listAppendedIds.AddRange(value);
                }
            }
        }

        /// <summary>
        /// Exposes the live set rather than a copy, so changes made through it bypass TryModify.
        /// </summary>
        public HashSet<McObjectId> JointInsMarks => m_jointMarkIds;

        /// <summary>
        /// Count of joint marks used as the mass multiplier; the null branch yields 1, while an
        /// empty set yields 0.
        /// </summary>
        public int CountJointsMarkers => (m_jointMarkIds != null) ? m_jointMarkIds.Count : 1;


        /// <summary>
        /// Changing the type rebuilds the frame at the current measure scale, moves the entity to
        /// the layer for that type, and then either regenerates breaks (Linear) or erases them.
        /// Assigning the current value does nothing.
        /// </summary>
        public JointTypeBreaks TypeBreaks
        {
            get => m_breaksType; 
            set
            {
                if (value == m_breaksType)
                {
                    return;
                }
                TryModify();
                m_breaksType = value;
                m_polyFrame = GetFrameWithMeasureScale(m_dMeasScale, m_breaksType);
                SetLayer();
                switch (m_breaksType)
                {
                    case JointTypeBreaks.Linear:
                        {
                            RebuildBreaks(Matrix3d.Identity);
                            break;
                        }
                    default:
                        {
                            RemoveBreaks();
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Опорная выноска
        /// </summary>
        public List<McObjectId> KnotIds
        {
            get
            {
                var result = new List<McObjectId>();
                result.AddRange(m_listKnotIds);
                return result;
            }
            // Assigning knots runs ClearLinkedObjIds(false), which empties both the knot list and
            // the SpdsNode list without erasing anything. This setter therefore also drops the
            // SpdsNode links, and SpdsNodeIds below likewise drops the knots.
            set
            {
                TryModify();
                ClearLinkedObjIds(false);     // TryModify dublicate
                if (value != null)
                {
                    m_listKnotIds.AddRange(value);
                }
            }
        }

        /// <summary>
        /// Выноска СПДС
        /// </summary>
        public List<McObjectId> SpdsNodeIds
        {
            get
            {
                var result = new List<McObjectId>();
                result.AddRange(m_listSpdsNodeIds);
                return result;
            }
            set
            {
                TryModify();
                ClearLinkedObjIds(false);     // TryModify dublicate
                if (value != null)
                {
                    m_listSpdsNodeIds.AddRange(value);
                }
            }
        }

        /// <summary>
        /// Позиционный номер
        /// </summary>
        public int Index
        {
            // Reads from KmJoint when one is resolvable, so the stored m_index is only a fallback.
            get
            {
                var kmJoint = KmJ;
                if (kmJoint != null)
                {
                    return kmJoint.Index;
                }
                return m_index;
            }
            set
            {
                SetIndex(value, true);
            }
        }

        /// <summary>
        /// Присвоенная по указанному номеру позиции - обозначение
        /// </summary>
        public string DesignationJointIns
        {
            // Returns "0" when no KmJoint is resolvable.
            get
            {
                var kmJoint = KmJ;
                if (kmJoint != null)
                {
                    return kmJoint.DesignationJointIns;
                }
                return "0";
            }
            set
            {
                SetDesignationJoint(value, true);
            }
        }

        /// <summary>
        /// Writes the index into KmJoint and reads it back. If KmJoint did not keep the value, the
        /// method stops; otherwise it renames the view to the class name plus the new index and, if
        /// asked, pushes the change to all instances of the joint. Nothing happens without a
        /// KmJoint.
        /// </summary>
        public void SetIndex(int iNewIdx, bool bUpdateAllJoints)
        {
            int iOldIdx = Index;
            if (iNewIdx != iOldIdx)
            {
                KmJoint kmJ = KmJ;
                if (kmJ != null)
                {
                    kmJ.Index = iNewIdx;
                    if (kmJ.Index != iNewIdx)
                    {
                        return;
                    }
                    if (KmV != null)
                    { 
                        KmV.Name = Strings.JointClsLocalName + " " + Index.ToString(); 
                    }
                    if (bUpdateAllJoints)
                    {
                        kmJ.UpdateAllJointIns();
                    }
                }
            }
        }

        /// <summary>
        /// Same flow as SetIndex, for the designation. Unchanged values and null or empty strings
        /// are ignored, and the view is renamed to the class name plus the new designation.
        /// </summary>
        public void SetDesignationJoint(string strNewDes, bool bUpdateAllJoints)
        {
            string strOldDes = DesignationJointIns;
            if (strNewDes != strOldDes
                && !string.IsNullOrEmpty(strNewDes))
            {
                KmJoint kmJ = KmJ;
                if (kmJ != null)
                {
                    kmJ.DesignationJointIns = strNewDes;
                    if (kmJ.DesignationJointIns != strNewDes)
                    {
                        return;
                    }
                    if (KmV != null)
                    { 
                        KmV.Name = Strings.JointClsLocalName + " " + strNewDes;
                    }
                    if (bUpdateAllJoints)
                    {
                        kmJ.UpdateAllJointIns();
                    }
                }
            }
        }


        /// <summary>
        /// Графическое предствление вложенных элементов
        /// </summary>
        public List<EntityGeometry> OriginObjectsGraphics
        {
            // Returns the live list, unlike the ID properties above.
            get => m_listOriginGraphics;
            set
            {
                TryModify();
                m_listOriginGraphics.Clear();
                if (value != null)
                {
                    m_listOriginGraphics.AddRange(value);
                }
            }
        }

        /// <summary>
        /// Суммарный размер габаритов вложенных элементов
        /// </summary>
        public double BoundSize
        {
            get => m_rBoundSize;
            set
            {
                // Zero or negative sizes are ignored and the previous value is kept.
                if (FLE(value, 0.0))
                {
                    return;
                }
                TryModify();
                m_rBoundSize = value;
            }
        }

        /// <summary>
        /// Масштаб вида откуда был сброс
        /// </summary>
        public double ViewScale
        {
            get => m_rViewScale;
            set
            {
                // Same rule as BoundSize: values of zero or below are ignored.
                if (FLE(value, 0.0))
                {
                    return;
                }
                TryModify();
                m_rViewScale = value;
            }
        }

        /// <summary>
        /// Символьный масштаб, текущий в контексте документа
        /// </summary>
        public double ObjectScale
        {
            get => m_dObjScale;
            set
            {
                // Rejects values of zero or below (within KmUtil.dTol) as well as the current
                // value; otherwise mirrors the value into DbEntity.Scale. Clones are not rescaled
                // here, so callers follow with SetScaleAllObjsIns.
                if (FLE(value, 0.0, KmUtil.dTol)
                    || KmUtil.Equ(m_dObjScale, value))
                {
                    return;
                }
                TryModify();
                m_dObjScale = value;
                DbEntity.Scale = m_dObjScale;
            }
        }

        /// <summary>
        /// Масштаб измерения
        /// </summary>
        public double MeasureScale
        {
            get => m_dMeasScale;
            set
            {
                // Only stores the value. The frame and the clones keep their old size until
                // RebuildClonedObjects runs, which PlaceObject does right after setting it.
                if (FLE(value, 0.0, KmUtil.dTol)
                    ||KmUtil.Equ(m_dMeasScale, value))
                {
                    return;
                }
                TryModify();
                m_dMeasScale = value;
            }
        }

        /// <summary>
        /// Базовая точка измерений на виде
        /// </summary>
        public Point3d OriginViewBasePoint_vcs
        {
            get => m_ptOriginBasePoint_vcs;
            set
            {
                TryModify();
                m_ptOriginBasePoint_vcs = value;
            }
        }

        /// <summary>
        /// Многоугольник-габарит
        /// </summary>
        public Polyline3d Frame
        {
            // The getter hands out the live polyline, so ModifyFrameGrip and AddFrameGrip edit it
            // in place before assigning it back.
            get => m_polyFrame;
            set
            {
                TryModify();
                m_polyFrame = value;
            }
        }

        #endregion Fields & properties

        #region Constructors

        /// <summary>
        /// Both constructors share onCreate; the flags only decide whether style and layer defaults
        /// are taken.
        /// </summary>
        public KmJointInstance() : base(Pelvira.Constants.ObjectOverlays.OverlayModeEnum.kFirstInteresting)
        {
            onCreate(CreateObjectFlags.None);
        }

        public KmJointInstance(CreateObjectFlags flags) : base(Pelvira.Constants.ObjectOverlays.OverlayModeEnum.kFirstInteresting)
        {
            onCreate(flags);
        }

        /// <summary>
        /// Puts every list into a known empty state before any read or serialize runs. The Loading
        /// flag skips taking scale, measure scale and layer from the current style, because stored
        /// values replace them.
        /// </summary>
        private void onCreate(CreateObjectFlags flags)
        {
            m__viewType = KmView.KmViewType.k2dJoint;
            ZOrder = 100000; // stay back all others objects
            m_Tfm = Matrix3d.Identity;
            m_DefPt_dcs = Point3d.Origin;
            m_listOriginObjectsIds = new List<McObjectId>();
            m_listClonedObjectsIds = new List<McObjectId>();
            m_listAppendedIds = new List<McObjectId>();
            m_listKnotIds = new List<McObjectId>();
            m_listSpdsNodeIds = new List<McObjectId>();
            m_mapBreakId2SegIdx = new Dictionary<McObjectId, int>();
            m_listOriginGraphics = new List<EntityGeometry>();
            m_rBoundSize = 0.0;
            m_rViewScale = 1.0;
            m_index = 0;
            m_ptOriginBasePoint_vcs = Point3d.Origin;
            m_polyFrame = new Polyline3d();
            if ((flags & CreateObjectFlags.Loading) == 0)
            {
                DbEntity.Scale = Pelvira.DatabaseServices.McObjectManager.CurrentStyle.Scale;
                DbEntity.DScale = Pelvira.DatabaseServices.McObjectManager.CurrentStyle.MeasureScale;
                DbEntity.Layer = McContext.GetUnplottedLayerName();
            }
            m__bLockIndex = false;
            // On every path the symbol scale ends at 10, replacing the style scale set just above.
            // A stream read then overwrites it, with 100 as the default for old minor versions.
            m_dObjScale = 10;
            DbEntity.Scale = m_dObjScale;
        }

        #endregion Constructors

        /// <summary>
        /// Linear frames go on the unplotted layer; the other shapes take the layer name stored in
        /// parameter 6188.
        /// </summary>
        private void SetLayer()
        { 
            if (m_breaksType == JointTypeBreaks.Linear)
            {
                this.DbEntity.Layer = McContext.GetUnplottedLayerName();
            }
            else
            {
                this.DbEntity.Layer = McParamManager.GetStringParam(6188);
            }
        }

        // поставить во всех указанных идентификаторах объектов флаг жесткой ссылки
        private int SetHardRefFlag(List<McObjectId> ids)
        {
            // Each element is read, flagged and written back, so the flag is stored in the list
            // even if McObjectId is a value type. Returns the list size.
            for (int i = 0; i < ids.Count; i++)
            {
                McObjectId id = ids[i];
                id.IsHardRef = true;
                ids[i] = id;
            }
            return ids.Count;
        }

        #region IMcStreamSerializable Interface Implementation

        public override hresult OnMcSerialization(McSerializationInfo info)
        {
            // Base-class data is stored first under its own key, followed by the version pair that
            // OnMcDeserialization checks.
            info.Add("JointInst", this, typeof(KmJointInstance).BaseType);
            info.Add("Major", _MajorVer);	//  добавляем версию класса
            info.Add("Minor", _MinorVer);
            SetHardRefFlag(m_listClonedObjectsIds); // указатели на основные объекты делаем жесткими
            SetHardRefFlag(m_listAppendedIds);
            {
                List<McObjectId> listBreakIds = new List<McObjectId>();
                List<int> listBreakSegIdx = new List<int>();
                foreach (McObjectId breakID in m_mapBreakId2SegIdx.Keys)
                {
                    listBreakIds.Add(breakID);
                    listBreakSegIdx.Add(m_mapBreakId2SegIdx[breakID]);
                }
                m_mapBreakId2SegIdx.Clear();
                for (int i = 0; i < listBreakIds.Count; i++)
                {
                    m_mapBreakId2SegIdx[listBreakIds[i]] = listBreakSegIdx[i];
                }
            }
            // The keyed form carries no symbol scale, measure scale, break type or update flag;
            // only the stream form writes those.
            info.Add("index", m_index);
            info.Add("tfm", m_Tfm);				// внутр. система координат
            info.Add("DefPt", m_DefPt_dcs);
            info.Add("boundR", m_rBoundSize);
            info.Add("viewScale", m_rViewScale);
            info.Add("origBasePt", m_ptOriginBasePoint_vcs);
            info.Add("frame", m_polyFrame);
            info.Add("origIDs", m_listOriginObjectsIds.ToArray());
            info.Add("clonedIDs", m_listClonedObjectsIds.ToArray());
            {
                var breakIds = new List<McObjectId>();
                var breakSegIdx = new List<int>();
                foreach (McObjectId breakID in m_mapBreakId2SegIdx.Keys)
                {
                    breakIds.Add(breakID);
                    breakSegIdx.Add(m_mapBreakId2SegIdx[breakID]);
                }
                // Breaks are written as breakCount plus numbered pairs; two breaks give breakID0,
                // breakIndex0, breakID1 and breakIndex1. Graphics follow the same pattern with
                // stdCountG and stdGi.
                info.Add("breakCount", breakIds.Count);
                for (int i = 0; i < breakIds.Count; i++)
                {
                    info.Add("breakID" + i.ToString(), breakIds[i]); 
                    info.Add("breakIndex" + i.ToString(), breakSegIdx[i]);
                }
            }
            info.Add("appendedIDs", m_listAppendedIds.ToArray());
            info.Add("knotIDs", m_listKnotIds.ToArray());
            info.Add("spdsNodeIDs", m_listSpdsNodeIds.ToArray());
            info.Add("stdCountG", m_listOriginGraphics.Count);
            for (int i = 0; i < m_listOriginGraphics.Count; i++)
            {
                info.Add("stdG" + i.ToString(), m_listOriginGraphics[i]);
            }
            // Marks are written last; the reader expects them only from version 1.4 on.
            info.Add("MarkIds", m_jointMarkIds.ToArray());
            return hresult.s_Ok;
        }

        /// <summary>
        /// Reads the keyed form back. A missing required key fails the whole load with e_Fail,
        /// while a missing index just becomes 0. A major above _MajorVer is refused, and lower
        /// minors switch labels and optional fields.
        /// </summary>
        public override hresult OnMcDeserialization(McSerializationInfo info)
        {
            info.GetObject("JointInst", this, typeof(KmJointInstance).BaseType);
            int iMajor = -1;
            int iMinor = -1;
            if (!info.GetValue("Major", out iMajor))
            {
                return hresult.e_Fail;
            }
            if (!info.GetValue("Minor", out iMinor))
            {
                return hresult.e_Fail;
            }
            if (iMajor > _MajorVer)
            {
                return hresult.e_Fail;
            }
            if (!info.GetValue("index", out m_index))
            {
                m_index = 0;
            }
            if (!info.GetValue("tfm", out m_Tfm))
            {
                return hresult.e_Fail;
            }
            if (!info.GetValue("DefPt", out m_DefPt_dcs))
            {
                return hresult.e_Fail;
            }
            // From 1.3 onward origin IDs are stored as IDs. Version 1.2 and earlier stored a view
            // string and instance strings; the view string must be present, and only the instance
            // strings are parsed into IDs.
            if (iMajor > 1 || (iMajor == 1 && iMinor > 2))
            {
                McObjectId[] objIds = null;
                if (!info.GetValue("origIDs", out objIds))
                {
                    return hresult.e_Fail;
                }
                m_listOriginObjectsIds.Clear();
                m_listOriginObjectsIds.AddRange(objIds);
            }
            else
            {
                string strOrigViewSId;
                if (!info.GetValue("origViewSId", out strOrigViewSId))
                {
                    return hresult.e_Fail;
                }
                string[] arrOrigInstSIds = null;
                if (!info.GetValue("origInstSIds", out arrOrigInstSIds))
                {
                    return hresult.e_Fail;
                }
                m_listOriginObjectsIds.Clear();
                foreach (string strId in arrOrigInstSIds)
                {
                    McObjectId id = Pelvira.McObjectId.Parse(strId);
                    m_listOriginObjectsIds.Add(id);
                }
            }
            if (!info.GetValue("boundR", out m_rBoundSize))
            {
                return hresult.e_Fail;
            }
            if (!info.GetValue("viewScale", out m_rViewScale))
            {
                return hresult.e_Fail;
            }
            if (!info.GetValue("origBasePt", out m_ptOriginBasePoint_vcs))
            {
                return hresult.e_Fail;
            }
            // Vertices are reset before reading, so points from construction do not remain in the
            // frame.
            m_polyFrame.Vertices.Reset();
            if (!info.GetObject("frame", m_polyFrame))
            {
                return hresult.e_Fail;
            }
            string strClonedIdDataLabel, strAppendedIdDataLabel;
            // Labels by version: 1.1 used stdIDs and plateIDs, 1.2 used originIDs and appendedIDs,
            // and later versions use clonedIDs and appendedIDs.
            if (iMajor == 1 && iMinor == 1)
            {
                strClonedIdDataLabel = "stdIDs";
                strAppendedIdDataLabel = "plateIDs";
            }
            else if (iMajor == 1 && iMinor == 2)
            {
                strClonedIdDataLabel = "originIDs";
                strAppendedIdDataLabel = "appendedIDs";
            }
            else
            {
                strClonedIdDataLabel = "clonedIDs";
                strAppendedIdDataLabel = "appendedIDs";
            }
            McObjectId[] ids = null;
            if (!info.GetValue(strClonedIdDataLabel, out ids))
            {
                return hresult.e_Fail;
            }
            m_listClonedObjectsIds.Clear();
            m_listClonedObjectsIds.AddRange(ids);
            if (!info.GetValue(strAppendedIdDataLabel, out ids))
            {
                return hresult.e_Fail;
            }
            m_listAppendedIds.Clear();
            m_listAppendedIds.AddRange(ids);
            if (!info.GetValue("knotIDs", out ids))
            {
                return hresult.e_Fail;
            }
            m_listKnotIds.Clear();
            m_listKnotIds.AddRange(ids);
            if (!info.GetValue("spdsNodeIDs", out ids))
            {
                return hresult.e_Fail;
            }
            m_listSpdsNodeIds.Clear();
            m_listSpdsNodeIds.AddRange(ids);
            // Указатели на разрывы линии соединения
            {
                m_mapBreakId2SegIdx.Clear();
                int iBreakCount = 0;
                if (!info.GetValue("breakCount", out iBreakCount))
                {
                    return hresult.e_Fail;
                }
                for (int i = 0; i < iBreakCount; i++)
                {
                    int iSegIdx = 0;
                    McObjectId id = new McObjectId();
                    if (!info.GetValue("breakID" + i.ToString(), out id))
                    {
                        return hresult.e_Fail;
                    }
                    if (!info.GetValue("breakIndex" + i.ToString(), out iSegIdx))
                    {
                        return hresult.e_Fail;
                    }
                    m_mapBreakId2SegIdx[id] = iSegIdx;
                }
            }
            int iCountG = 0;
            m_listOriginGraphics.Clear();
            if (!info.GetValue("stdCountG", out iCountG))
            {
                return hresult.e_Fail;
            }
            for (int i = 0; i < iCountG; i++)
            {
                EntityGeometry itemG = new EntityGeometry();
                if (!info.GetObject("stdG" + i.ToString(), itemG))
                {
                    return hresult.e_Fail;
                }
                m_listOriginGraphics.Add(itemG);
            }

            m_jointMarkIds.Clear();
            // Marks exist only from 1.4 (major 1, minor above 3); older data leaves the set empty.
            if (1 < iMajor || 1 == iMajor && 3 < iMinor)
            {
                if (!info.GetValue("MarkIds", out ids))
                {
                    return hresult.e_Fail;
                }
                m_jointMarkIds = new HashSet<McObjectId>(ids);
            }
            return hresult.s_Ok;
        }
            

        // сохранение данных экземпляра обЪекта в поток
        public override hresult write(McStream S)
        {
            // Stream format 3.5. The reader accepts majors 2 and 3 and uses the minor to decide
            // which trailing fields exist, so a new field must be appended at the end together
            // with a higher minor.
            S.PutVersion(3, 5);	    // сохраняем свою версию

            SetHardRefFlag(m_listClonedObjectsIds); // указатели на основные объекты делаем жесткими
            SetHardRefFlag(m_listAppendedIds);
            {
                List<McObjectId> listBreakIds = new List<McObjectId>();
                List<int> listBreakSegIdx = new List<int>();
                foreach (McObjectId breakID in m_mapBreakId2SegIdx.Keys)
                {
                    listBreakIds.Add(breakID);
                    listBreakSegIdx.Add(m_mapBreakId2SegIdx[breakID]);
                }
                m_mapBreakId2SegIdx.Clear();
                for (int i = 0; i < listBreakIds.Count; i++)
                {
                    m_mapBreakId2SegIdx[listBreakIds[i]] = listBreakSegIdx[i];
                }
            }
            // The order of every field from here must match read, field for field.
            S.PutInt(m_index);
            S.PutMatrix(m_Tfm);				// внутр. система координат
            S.PutPoint(m_DefPt_dcs);
            S.PutDouble(m_rBoundSize);
            S.PutDouble(m_rViewScale);
            S.PutPoint(m_ptOriginBasePoint_vcs);
            m_polyFrame.write(S);
            S.PutIdArr(m_listOriginObjectsIds.ToArray());
            S.PutIdArr(m_listClonedObjectsIds.ToArray());            
            {
                var breakIds = new List<McObjectId>();
                var breakSegIdx = new List<int>();
                foreach (McObjectId breakID in m_mapBreakId2SegIdx.Keys)
                {
                    breakIds.Add(breakID);
                    breakSegIdx.Add(m_mapBreakId2SegIdx[breakID]);
                }
                S.PutInt(breakIds.Count);
                for (int i = 0; i < breakIds.Count; i++)
                {
                    S.PutId(breakIds[i]);
                    S.PutInt(breakSegIdx[i]);
                }
            }
            S.PutIdArr(m_listAppendedIds.ToArray());
            S.PutIdArr(m_listKnotIds.ToArray());
            S.PutIdArr(m_listSpdsNodeIds.ToArray());
            S.PutGeomEntArr(m_listOriginGraphics.ToArray());
            S.PutIdArr(m_jointMarkIds.ToArray());
            S.PutString(m__strID);
            S.PutDouble(m_dObjScale);
            S.PutBool(m_bNeedUpdateBreaksPnts);
            S.PutDouble(m_dMeasScale);
            S.PutInt((int)m_breaksType);
            S.WriteVersionBlockEnd();               //  конец блока
            return hresult.s_Ok;
        }

        // загрузка данных экземпляра обЪекта из потока
        public override hresult read(McStream S)
        {
            // Reads fields in write order. Any failed get returns e_Fail and leaves the object
            // partly filled; trailing fields that are absent in older minors get defaults.
            short majorVer = 0;
            short minorVer = 0;
            if (!S.GetVersion(out majorVer, out minorVer))
            {
                return hresult.e_Fail;
            }
            if (majorVer != 2 && majorVer != 3)	    // проверяем версию формата
            {
                return hresult.e_Fail;
            }
            if (!S.GetInt(out m_index))
            {
                return hresult.e_Fail;
            }
            if (!S.GetMatrix(ref m_Tfm))
            {
                return hresult.e_Fail;
            }
            if (!S.GetPoint(ref m_DefPt_dcs))
            {
                return hresult.e_Fail;
            }
            // Major 2 held one extra tagged item at this position, which is skipped.
            if (majorVer < 3)
            {
                S.SeekSkipTag();
            }
            if (!S.GetDouble(out m_rBoundSize))
            {
                return hresult.e_Fail;
            }
            if (!S.GetDouble(out m_rViewScale))
            {
                return hresult.e_Fail;
            }
            if (!S.GetPoint(ref m_ptOriginBasePoint_vcs))
            {
                return hresult.e_Fail;
            }
            // The frame vertices are cleared before reading, as in the keyed path.
            m_polyFrame.Vertices.Reset();
            if (m_polyFrame.read(S) == hresult.e_Fail)
            {
                return hresult.e_Fail;
            }
            McObjectId[] ids = null;
            if (!S.GetIdArr(out ids))
            {
                return hresult.e_Fail;
            }
            m_listOriginObjectsIds.Clear();
            m_listOriginObjectsIds.AddRange(ids);
            if (!S.GetIdArr(out ids))
            {
                return hresult.e_Fail;
            }
            m_listClonedObjectsIds.Clear();
            m_listClonedObjectsIds.AddRange(ids);

            // Указатели на разрывы линии соединения
            {
                m_mapBreakId2SegIdx.Clear();
                int iBreakCount = 0;
                if (!S.GetInt(out iBreakCount))
                {
                    return hresult.e_Fail;
                }
                // Each break is an ID followed by its segment index, preceded by the count.
                for (int i = 0; i < iBreakCount; i++)
                {
                    int idxSeg = 0;
                    McObjectId idBreak = new McObjectId();
                    if (!S.GetId(ref idBreak))
                    {
                        return hresult.e_Fail;
                    }
                    if (!S.GetInt(out idxSeg))
                    {
                        return hresult.e_Fail;
                    }
                    m_mapBreakId2SegIdx[idBreak] = idxSeg;
                }
            }            
            if (!S.GetIdArr(out ids))
            {
                return hresult.e_Fail;
            }
            m_listAppendedIds.Clear();
            m_listAppendedIds.AddRange(ids);
            if (!S.GetIdArr(out ids))
            {
                return hresult.e_Fail;
            }
            m_listKnotIds.Clear();
            m_listKnotIds.AddRange(ids);
            if (!S.GetIdArr(out ids))
            {
                return hresult.e_Fail;
            }
            m_listSpdsNodeIds.Clear();
            m_listSpdsNodeIds.AddRange(ids);
            EntityGeometry[] geos = null;
            if (!S.GetGeomEntArr(ref geos))
            {
                return hresult.e_Fail;
            }
            m_listOriginGraphics.Clear();
            m_listOriginGraphics.AddRange(geos);

            if (!S.GetIdArr(out ids))
            {
                return hresult.e_Fail;
            }
            // Marks are always present in the stream form and are loaded into a fresh set.
            m_jointMarkIds.Clear();
            foreach (McObjectId id in ids)
            {
                m_jointMarkIds.Add(id);
            }

            // The string ID exists from minor 1. When every current command mode is the CAD mode,
            // it is replaced by the current object ID, if there is one.
            m__strID = null;
            if (minorVer > 0)
            {
                if (!S.GetString(out m__strID))
                {
                    return hresult.e_Fail;
                }
                if (McObjectManager.AllCurrentCommandModes == McObjectManager.CommandMode.CmdModeCAD)
                {
                    if (!ID.IsNull)
                    {
                        m__strID = ID.ToString();
                    }
                }
            }
            // Символьный масштаб
            m_dObjScale = 100;
            // Without this field (minors 0 and 1) the symbol scale becomes 100, not the
            // constructor's 10.
            if (minorVer > 1 && !S.GetDouble(out m_dObjScale))
            {
                return hresult.e_Fail;
            }
            // Необходимость обновить точки разрывов осей линии соединения
            m_bNeedUpdateBreaksPnts = false;
            // The update flag is read from minor 3; otherwise it is false.
            if (minorVer > 2 && !S.GetBool(out m_bNeedUpdateBreaksPnts))
            {
                return hresult.e_Fail;
            }
            // Масштаб измерений
            m_dMeasScale = 1.0;
            // The measure scale is read from minor 4; otherwise it is 1.
            if (minorVer > 3 && !S.GetDouble(out m_dMeasScale))
            {
                return hresult.e_Fail;
            }
            // The break type is read from minor 5; older data means Linear.
            m_breaksType = JointTypeBreaks.Linear;
            if (minorVer > 4)
            {
                int iTypeBreaks = 0;
                if (!S.GetInt(out iTypeBreaks))
                {
                    return hresult.e_Fail;
                }
                m_breaksType = (JointTypeBreaks)iTypeBreaks;
            }
            // The version block end must be consumed, or the load fails.
            if (!S.ReadVersionBlockEnd())
            {
                return hresult.e_Fail;
            }
            return hresult.s_Ok;
        }

        public override bool SupportMcStreamSerialization()
        {
            return true;
        }

        #endregion IMcStreamSerializable Interface Implementation

        #region Properties Interface Implementation

        // формирование интерфейса динамических свойств
        public override System.Collections.Generic.ICollection<Pelvira.McDynamicProperty> GetProperties(out bool exclusive)
        {
            // Returns an exclusive list, which is empty unless the project is available. Of the
            // four names requested, _GetProperty builds only JointDes and typeBreaks, so
            // JointCount and JointMass come back null and are left out.
            exclusive = true;
            System.Collections.Generic.List<Pelvira.McDynamicProperty> props = new System.Collections.Generic.List<Pelvira.McDynamicProperty>();
            if (!IsProjectOk)
            {
                return props;
            }
            McDynamicProperty prop = _GetProperty("JointDes");
            if (prop != null)
            {
                props.Add(prop);
            }
            prop = _GetProperty("JointCount");
            if (prop != null)
            {
                props.Add(prop);
            }
            prop = _GetProperty("JointMass");
            if (prop != null)
            {
                props.Add(prop);
            }
            prop = _GetProperty("typeBreaks");
            if (prop != null)
            {
                props.Add(prop);
            }
            return props;
        }
        #endregion Properties Interface Implementation

        #region Customisation methods

        /// <summary>
        /// No property is offered without an available project.
        /// </summary>
        public override McDynamicProperty GetProperty(string name)
        {
            if (!IsProjectOk)
            {
                return null;
            }
            return _GetProperty(name);
        }

        /// <summary>
        /// Both properties built here get SetReadOnly(-1) and are grouped under the joint class
        /// name.
        /// </summary>
        private McDynamicProperty _GetProperty(string name)
        {
            if (name == null)
            {
                return null;
            }
            switch (name)
            {
                case "JointDes":
                    {
                        // The designation comes from KmJoint, or "0" when there is none.
                        KmProp prop = new KmProp(this, name, Strings.JointDesignation, this.DesignationJointIns);
                        prop.SetCategory(Strings.JointClsLocalName);
                        prop.SetReadOnly(-1);
                        return prop;
                    }
                case "typeBreaks":
                    {
                        string strTypeBreaks = "";
                        // Display string for the current type; Linear is shown as the square text.
                        TypeBreaksToString(m_breaksType, out strTypeBreaks);
                        KmProp prop = new KmProp(this, name, Strings.JointBoundaryType, strTypeBreaks);
                        // The choice list is attached only when KmProjAdapter.IsSyncPropsNow is
                        // false.
                        if (!KmProjAdapter.IsSyncPropsNow)
                        {
                            List<string> listValues = new List<string> { Strings.Square , Strings.RoundBreak , Strings.RoundedSquareBreak };
                            prop.SetValues(listValues);
                        }
                        prop.SetCategory(Strings.JointClsLocalName);
                        prop.SetReadOnly(-1);
                        return prop;
                    }
            }
            return null;
        }

        /// <summary>
        /// Applies edits by name. JointIndex and JointDes also copy the new value into every linked
        /// note knot, and extStoredVal receives the value read back afterwards, so it reflects what
        /// KmJoint kept.
        /// </summary>
        public override bool SetPropertyValue(string sysPropName_arg, object propValue, ref object extStoredVal)
        {
            if (!IsProjectOk)
            {
                return false;
            }
            if (sysPropName_arg == null)
            {
                return false;
            }
            switch (sysPropName_arg)
            {
                case "JointIndex":
                    {
                        // Only boxed int values are accepted; an unchanged value returns true
                        // without calling TryModify.
                        if (!(propValue is int))
                        {
                            return false;
                        }
                        int iNewIdx = (int)propValue;
                        if (iNewIdx == Index)
                        {
                            return true;
                        }
                        if (!TryModify())
                        {
                            return false;
                        }
                        // The Index setter routes through SetIndex, which also updates all
                        // instances of the joint.
                        Index = iNewIdx;
                        foreach (McObjectId knotId in m_listKnotIds)
                        {
                            McNoteKnot noteKnot = knotId.GetObject() as McNoteKnot;
                            if (noteKnot != null)
                            {
                                noteKnot.Knot = iNewIdx.ToString();
                            }
                        }
                        extStoredVal = Index;
                        return true;
                    }
                case "JointDes":
                    {
                        if (!(propValue is string))
                        {
                            return false;
                        }
                        string strNewDes = (string)propValue;
                        if (strNewDes == DesignationJointIns)
                        {
                            return true;
                        }
                        if (!TryModify())
                        {
                            return false;
                        }
                        // The designation setter routes through SetDesignationJoint, with the same
                        // update of all instances.
                        DesignationJointIns = strNewDes;
                        foreach (McObjectId knotId in m_listKnotIds)
                        {
                            McNoteKnot noteKnot = knotId.GetObject() as McNoteKnot;
                            if (noteKnot != null)
                            {
                                noteKnot.Knot = strNewDes;
                            }
                        }
                        extStoredVal = DesignationJointIns;
                        return true;
                    }
                case "typeBreaks":
                    {
                        JointTypeBreaks typeBreaks = JointTypeBreaks.Linear;
                        // An unknown display string returns false and leaves the type unchanged.
                        if (!TypeBreaksToEnum((string)propValue, out typeBreaks))
                        {
                            return false;
                        }
                        TypeBreaks = typeBreaks;
                        extStoredVal = propValue;
                        return true;
                    }
            }
            return false;
        }

        #endregion Customisation methods

        #region Events interface

        /// <summary>
        /// Keeps note knots, SpdsNodes and the designation in step when one of them is edited, and
        /// forgets marks that get erased. Example: editing the knot at position 1 to "B" sets the
        /// designation to "B" and the text of SpdsNode 1 to "B"; if KmJoint refuses "B", the knot
        /// is reset to the kept designation.
        /// </summary>
        public override void OnPersistentReactor(McDbObject ent, bool Erased)
        {
            if (ent == null)
            {
                return;
            }
            if (!Erased)    // Изменения
            {
                // 1. Синхронизиция выноска -- выноска СПДС
                {
                    // Synchronizing needs a SpdsNode at the same index as the knot; knots beyond
                    // the SpdsNode count are ignored.
                    int iSynIdx = m_listKnotIds.IndexOf(ent.ID);
                    if (-1 != iSynIdx && iSynIdx < m_listSpdsNodeIds.Count)
                    {
                        McNoteKnot tmpKnot = ent.Entity as McNoteKnot;
                        if (tmpKnot != null)
                        {
                            string tsispsDes = tmpKnot.Knot;
                            if (DesignationJointIns != tsispsDes)
                            {
                                DesignationJointIns = tsispsDes;
                                if (DesignationJointIns != tsispsDes)
                                {
                                    tmpKnot.Knot = tsispsDes = DesignationJointIns;
                                }
                                var id = m_listSpdsNodeIds[iSynIdx];
                                if (id.GetObject() is McSpdsNode tmpNode && tmpNode.Text != tsispsDes)
                                {
                                    tmpNode.Text = tsispsDes;
                                }
                            }
                        }
                    }
                }
                // 2. Синхронизиция выноска СПДС -- выноска
                McSpdsNode tmpSpdsNode = ent.Entity as McSpdsNode;
                // An edited SpdsNode pushes its text into the designation, and a refused value is
                // written back into that node.
                if (tmpSpdsNode != null)
                {
                    int iTsispsSynIdx = m_listSpdsNodeIds.IndexOf(ent.ID);
                    if (-1 != iTsispsSynIdx)
                    {
                        tmpSpdsNode = ent.Entity as McSpdsNode;
                        if (tmpSpdsNode != null)
                        {
                            string tsispsDes = tmpSpdsNode.Text;
                            if (DesignationJointIns != tsispsDes)
                            {
                                DesignationJointIns = tsispsDes;
                                if (DesignationJointIns != tsispsDes)
                                {
                                    tmpSpdsNode.Text = tsispsDes = DesignationJointIns;
                                }
                            }
                        }
                    }
                }
            }
            else    
            {
                // Erase events only matter for marks; erased knots or nodes keep their IDs in the
                // lists.
                if (m_jointMarkIds.Contains(ent.ID))
                {
                    TryModify();
                    m_jointMarkIds.Remove(ent.ID);
                }
            }
            base.OnPersistentReactor(ent, Erased);
        }

        /// <summary>
        /// Rebuilds the display each time. Each cut graphic gets a sequential id starting at 1 and
        /// the frame takes the next one; for example, three graphics use 1 to 3 and the frame uses
        /// 4.
        /// </summary>
        public override void OnDraw(GeometryBuilder dc)
        {
            // The contour lists and the builder are reset before each draw.
            Contours.Clear();
            SelfContours.Clear();
            dc.Clear();
            dc.Is3d = false;
            dc.Color = Pelvira.Constants.Colors.ByObject;
            dc.LineType = Pelvira.Constants.LineTypes.ByObject;
            dc.LineWidth = Pelvira.Constants.LineWeights.ByObject;
            int iUid = 0;
            if (m_listOriginGraphics.Count > 0)
            {
                foreach (EntityGeometry item in m_listOriginGraphics)
                {
                    dc.DrawGeometry(item, ++iUid);
                }
            }
            dc.DrawPolyline(m_polyFrame, ++iUid);
        }

        /// <summary>
        /// After the base update, and only for an object that has an ID, repositions break symbols
        /// along their frame segments. This happens once per setting of m_bNeedUpdateBreaksPnts and
        /// only for Linear frames.
        /// </summary>
        public override hresult OnUpdate()
        {
            hresult hRes = base.OnUpdate();
            if (hRes < 0)
            {
                return hRes;
            }
            if (ID.IsNull)
            {
                return hresult.s_Ok;
            }
            // Необходимость обновить точки разрывов осей линии соединения
            if (m_bNeedUpdateBreaksPnts
            &&  JointTypeBreaks.Linear == m_breaksType)
            {
                m_bNeedUpdateBreaksPnts = false;
                foreach (McObjectId breakId in m_mapBreakId2SegIdx.Keys)
                {
                    int iSegIdx = m_mapBreakId2SegIdx[breakId];
                    // Breaks whose index is -1 stay put, and so do breaks the user moved by grip.
                    if (0 <= iSegIdx)
                    {
                        CalvoNiaBreak breakObj = breakId.GetObject()as CalvoNiaBreak;
                        if (breakObj != null && !breakObj.IsChangedByGripPoint)
                        {
                            // Segment ends are local, so they are mapped through m_Tfm before the
                            // trimmed break span is computed.
                            Curve3d seg = m_polyFrame.Segments[iSegIdx];
                            Point3d ptS = default, ptE = default;
                            if ( seg != null && seg.HasStartPoint(ref ptS) && seg.HasEndPoint(ref ptE))
                            {
                                ptS = ptS.TransformBy(m_Tfm);
                                ptE = ptE.TransformBy(m_Tfm);
                                Point3d ptBreakS, ptBreakE;
                                GetPointsForBreaks(ptS, ptE, out ptBreakS, out ptBreakE);
                                Point3d ptOldStart = breakObj.StartPoint;
                                Point3d ptOldEnd = breakObj.EndPoint;
                                // Points are rewritten only if they differ from the current ones
                                // both as given and reversed. Example: a current span of
                                // (0,0)–(10,0) and a new span of (10,0)–(0,0) count as the same,
                                // and the break is kept.
                                if (!ptOldStart.IsEqualTo(ptBreakS, KmUtil.Tol) 
                                ||  !ptOldEnd.IsEqualTo(ptBreakE, KmUtil.Tol))
                                {
                                    if (!ptOldEnd.IsEqualTo(ptBreakS, KmUtil.Tol)
                                    ||  !ptOldStart.IsEqualTo(ptBreakE, KmUtil.Tol))
                                    {
                                        breakObj.StartPoint = ptBreakS;
                                        breakObj.EndPoint = ptBreakE;
                                        // The clip zone goes to the midpoint of the new span, and
                                        // the offset is reset to zero.
                                        breakObj.ClipZonePoint = ptBreakS + (ptBreakE -ptBreakS) * 0.5;
                                        breakObj.OffsetType = CalvoNiaBreak.OffsetTypes.otOffsetFromManyClips;
                                        breakObj.Offset = 0;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return hresult.s_Ok;
        }

        /// <summary>
        /// Editing is refused while an external editor is active or when the module is unlicensed.
        /// </summary>
        public override hresult OnEdit(Point3d pnt, McEntity.EditFlags lFlag)
        {
            if (McNativeGate.IsExternalEditorActive())
            {
                return hresult.e_AccessDenied;
            }
            if (!KmMain.IsKmLicensed(true))
            {
                return hresult.e_AccessDenied;
            }
            return hresult.s_Ok;
        }

        /// <summary>
        /// On transfer, except during a MoveCopy into a document other than the active sheet, keeps
        /// only references that appear among the map's values and drops all knots. It then
        /// registers the object as copied (no project node) or cut, and finally takes its current
        /// ID as its string ID.
        /// </summary>
        public override hresult OnEventEx(McEntity.EventsEx ev, object param1, object param2)
        {
            if (ev == McEntity.EventsEx.Transfered)
            {
                if (McObjectManager.CurrentCommandMode != McObjectManager.CommandMode.MoveCopy
                || DbEntity.Document == McDocumentsManager.GetActiveSheet())
                {
                    // param1 is cast to an ID-to-ID map and only its values are checked, so a
                    // reference survives only if it equals some value in it.
                    Dictionary<McObjectId, McObjectId> hshMap = (Dictionary<McObjectId, McObjectId>)param1;
                    // 1. Обновить список OthrIdsToInfo
                    Dictionary<McObjectId, DesignObjInfo> newDict = new Dictionary<McObjectId, DesignObjInfo>();
                    foreach (var item in m_OthrIdsToInfo)
                    {
                        if (hshMap.ContainsValue(item.Key))
                        {
                            newDict.Add(item.Key, item.Value);
                        }
                    }
                    m_OthrIdsToInfo = newDict;
                    // 2. Обновить списки связанных и вложенных объектов
                    m_listKnotIds.Clear();
                    List<McObjectId> newIDs = new List<McObjectId>();
                    foreach (var i in m_listSpdsNodeIds)
                    {
                        if (hshMap.ContainsValue(i))
                        {
                            newIDs.Add(i);
                        }
                    }
                    m_listSpdsNodeIds = newIDs;

                    List<McObjectId> newAppendedIDs = new List<McObjectId>();
                    foreach (var i in m_listAppendedIds)
                    {
                        if (hshMap.ContainsValue(i))
                        {
                            newAppendedIDs.Add(i);
                        }
                    }
                    m_listAppendedIds = newAppendedIDs;

                    List<McObjectId> newClonedIDs = new List<McObjectId>();
                    foreach (var i in m_listClonedObjectsIds)
                    {
                        if (hshMap.ContainsValue(i))
                        {
                            newClonedIDs.Add(i);
                        }
                    }
                    m_listClonedObjectsIds = newClonedIDs ;

                    // Registration uses the old string ID, so it has to happen before m__strID is
                    // overwritten.
                    if (DbEntity.ProjectNode == null)
                    {
                        Matrix3d tfm = Matrix3d.Identity;
                        KmMain.RegCopiedObject(m__strID, ID, ref tfm);
                    }
                    else
                    {
                        KmMain.RegCutObject(m__strID, ID);
                    }
                    m__strID = ID.ToString();
                    return hresult.s_Ok;
                }
            }
            return base.OnEventEx(ev, param1, param2);
        }

        /// <summary>
        /// A scale change made on the database entity is copied into m_dObjScale and pushed to
        /// clones and appended objects.
        /// </summary>
        public override hresult OnEvent(McEntity.Events ev, object param)
        {
            if (ev == McEntity.Events.ScaleChanged)
            {
                TryModify();
                m_dObjScale = DbEntity.Scale;
                SetScaleAllObjsIns();
                return hresult.s_Ok;
            }
            return base.OnEvent(ev, param);
        }

        // удаление объекта - события
        public override void OnErase()
        {
            if ((McObjectManager.CurrentCommandMode & McObjectManager.CommandMode.CmdModeCAD)
            == McObjectManager.CommandMode.CmdModeCAD)   // в "КАД режиме" ничего не удаляем
            {
                return;
            }
            // Registers the erase and erases the linked knots and SpdsNodes. It then erases
            // clones, breaks and appended objects that are not part of the current group
            // operation.
            KmMain.RegErasedJointInst(this);
            bool bAlsoErase = true;
            ClearLinkedObjIds(bAlsoErase);
            foreach (McObjectId id in GetContentObjIds(true))
            {
                if (!McObjectManager.IsInGroupOperation(id))
                {
                    var obj = id.GetObject();
                    if (obj?.Cast<McDbEntity>() is {} ent)
                    {
                        ent.Erase();
                    }
                }
            }
            base.OnErase();
        }

        // преобразование объекта - события
        public override void OnTransform(Matrix3d tfm)
        {           
            // Folds the transform into m_Tfm and the base point. Outside Save and MoveCopy, and
            // only for an object with an ID, it moves every content object and SpdsNode, plus
            // their mark notes, by the same matrix; objects inside the current group operation are
            // not moved here. Any exception is swallowed, and the transform is always reported to
            // KmMain.
            if (!IsProjectOk)
            {
                return;
            }
            try
            {
                if (!tfm.IsIdentity(KmUtil.Tol) && TryModify())
                {
                    // PreMultiplyBy applies tfm after the existing transform; for example, a
                    // displacement of (5,0) on a joint at (100,50) yields (105,50).
                    m_Tfm = m_Tfm.PreMultiplyBy(tfm);
                    m_DefPt_dcs = m_DefPt_dcs.TransformBy(tfm);
                    if (!ID.IsNull && KmMain.CurrentCommandMode != McObjectManager.CommandMode.Save
                    && McObjectManager.CommandMode.MoveCopy != KmMain.CurrentCommandMode)
                    {
                        // обновить содержащиеся объекты
                        var contentObjIds = GetContentObjIds(true);
                        contentObjIds.AddRange(m_listSpdsNodeIds);
                        foreach (McObjectId id in contentObjIds)
                        {
                            // Falls back to GetObjectOfType when GetObject does not return an
                            // McEntity.
                            if ((id.GetObject() as McEntity ?? id.GetObjectOfType<McEntity>()) is {} ent)
                            {
                                // Переносим Выноску
                                if (ent is IKmGenericObjInst kmInst)
                                {
                                    if (!kmInst.MarkNoteID.IsNull
                                    && !McObjectManager.IsInGroupOperation(kmInst.MarkNoteID))
                                    {
                                        var dbEntity = kmInst.MarkNoteID.GetObjectOfType<McDbEntity>();
                                        if (dbEntity != null)
                                        {
                                            dbEntity.Transform(tfm);
                                        }
                                    }
                                }
                                var asmOccInst = ent as KmAsmOccInst;
                                if (asmOccInst != null && asmOccInst.IsMarkNote)
                                {
                                    asmOccInst.TransformMarkNotes(tfm);
                                }
                                var rfBar = ent as RfBarInstance;
                                if (rfBar != null)
                                {
                                    if (!rfBar.MarkNoteID.IsNull
                                    && (RfBarMarkType.NoNote != rfBar.MarkType)
                                    && !McObjectManager.IsInGroupOperation(rfBar.MarkNoteID))
                                    {
                                        var entity = rfBar.MarkNoteID.GetObject() as McEntity;
                                        if (entity != null)
                                        {
                                            entity.DbEntity.Transform(tfm);
                                        }
                                    }
                                }
                                var rfGrid = ent as RfGridInstance;
                                if (rfGrid != null)
                                {
                                    var horzMarkNoteId = rfGrid.HorizontalDistribution.MarkNoteID;
                                    var vertMarkNoteId = rfGrid.VerticalDistribution.MarkNoteID;
                                    if (!horzMarkNoteId.IsNull 
                                    && !McObjectManager.IsInGroupOperation(horzMarkNoteId))
                                    {
                                        var entity = horzMarkNoteId.GetObject() as McEntity;
                                        if (entity != null)
                                        {
                                            entity.DbEntity.Transform(tfm);
                                        }
                                    }
                                    if (!vertMarkNoteId.IsNull
                                    && !McObjectManager.IsInGroupOperation(vertMarkNoteId))
                                    {
                                        var entity = vertMarkNoteId.GetObject() as McEntity;
                                        if (entity != null)
                                        {
                                            entity.DbEntity.Transform(tfm);
                                        }
                                    }
                                }
                                var rfArea = ent as RfAreaInstance;
                                if (rfArea != null)
                                {
                                    var horzMarkNoteId = rfArea.HorizontalDistrib.MarkNoteID;
                                    var vertMarkNoteId = rfArea.VerticalDistrib.MarkNoteID;
                                    if (!horzMarkNoteId.IsNull
                                    && !McObjectManager.IsInGroupOperation(horzMarkNoteId))
                                    {
                                        var entity = horzMarkNoteId.GetObject() as McEntity;
                                        if (entity != null)
                                        {
                                            entity.DbEntity.Transform(tfm);
                                        }
                                    }
                                    if (!vertMarkNoteId.IsNull
                                    && !McObjectManager.IsInGroupOperation(vertMarkNoteId))
                                    {
                                        var entity = vertMarkNoteId.GetObject() as McEntity;
                                        if (entity != null)
                                        {
                                            entity.DbEntity.Transform(tfm);
                                        }
                                    }
                                }
                                if (!McObjectManager.IsInGroupOperation(id))
                                {
                                    // A distribution's source bar is moved along with the
                                    // distribution itself.
                                    if (ent is RfDistributionInstance distribution)
                                    {
                                        var sourceBar = distribution.SourceRfBar;
                                        if (sourceBar != null)
                                        {
                                            sourceBar.DbEntity.Transform(tfm);
                                        }
                                    }
                                    ent.DbEntity.Transform(tfm);
                                }
                            }
                        }
                    }
                }
            }
            catch { }

            KmMain.ReportNewTfmForCopiedObject(ID, ref tfm);
        }
        #endregion Events interface

        #region Context menu interface

        /// <summary>
        /// Target of the static command handlers below. The context menu or a grip button sets it,
        /// the command reads it, and a completed command resets it to Null.
        /// </summary>
        private static McObjectId s_curJointInsIDForCmd = McObjectId.Null;
        /// <summary>
        /// Offers one item, which creates joint marks, and stores this joint as the command target.
        /// </summary>
        public override List<ContextMenuItem> GetContextMenu()
        {
            List<ContextMenuItem> result = new List<ContextMenuItem>();
            s_curJointInsIDForCmd = this.ID;
            result.Add(new ContextMenuItem(Strings.JMCreateJointMarker, "stJointMarker"));
            return result;
        }

        #endregion Context menu interface

        #region Customization of GRIPS

        /// <summary>
        /// Grips are placed from the frame, mapped to the drawing through the ECS. For non-Linear
        /// shapes, the fixed grips sit on the corners of an equivalent square frame.
        /// </summary>
        public override bool GetGripPoints(GripPointsInfo info)
        {
            if (!IsProjectOk)
            {
                return false;
            }
            Matrix3d eMx;
            GetECS(out eMx);
            Point3d ptO = default;
            Vector3d axX = default, axY = default, axZ = default;
            eMx.GetCoordinateSystem(ref ptO, ref axX, ref axY, ref axZ);
            Polyline3d plGrips = m_polyFrame;
            if (m_breaksType != JointTypeBreaks.Linear)
            {               
                plGrips = GetFrameWithMeasureScale(m_dMeasScale, JointTypeBreaks.Linear);
            }           
            if (plGrips.Points.Count < 1)
            {
                return false;
            }
            {
                // Moving grip -- Вся марка
                Point3d ptBase = plGrips.Points[0].TransformBy(eMx);
                // Move grip placed 5 grid steps below the first frame corner.
                McSmartGrip<McEntity> moveGrip = new McSmartGrip<McEntity>(
                                            McBaseGrip.GripType.Simple,
                                            1,
                                            ptBase - axY * info.GripGridStep * 5.0,
                                            McBaseGrip.GripAppearance.Plus,
                                            0.0,
                                            Strings.PileMoving,
                                            System.Drawing.Color.Blue);
                moveGrip.MoveGrip = KmUtil.MoveGrip;
                info.AppendGrip(moveGrip);
            }
            // перестроить содержимое узла
            {
                // Rebuild button placed 5 grid steps left of the first corner; it stores the joint
                // ID and runs the rebuild command.
                var ptBase = plGrips.Points[0].TransformBy(eMx);
                Point3d pt = ptBase - axX * info.GripGridStep * 5.0;
                var grip = new McSmartGrip<KmJointInstance>(
                                McBaseGrip.GripType.Button,
                                1,
                                pt,
                                McBaseGrip.GripAppearance.Rotate,
                                0.0,
                                Strings.RebuildJointContent,
                                Renlelia.GUI.Controls.McsPropertyGrid.Secondary.McEntityComboBox.ColorGreen);
                grip.OnCommand = (jointInst, commandId, cmdGrip) =>
                {
                    s_curJointInsIDForCmd = jointInst.ID;
                    McContext.ExecuteCommand("stRebuildJointInst");
                };
                info.AppendGrip(grip);
            }
            // Создать копию
            {
                // Copy button placed 5 grid steps right of the third frame corner (index 2).
                var ptBase = plGrips.Points[2].TransformBy(eMx);
                var pt = ptBase + axX * info.GripGridStep * 5.0;
                var grip = new McSmartGrip<KmJointInstance>(
                                pt,
                                McBaseGrip.GripAppearance.Plus,
                                0.0,
                                Strings.CreateCopyJoint,
                                Renlelia.GUI.Controls.McsPropertyGrid.Secondary.McEntityComboBox.ColorGreen);
                grip.Type = McBaseGrip.GripType.Button;
                grip.OnCommand = (jointInst, commandId, cmdGrip) =>
                {
                    s_curJointInsIDForCmd = jointInst.ID;
                    McContext.ExecuteCommand("stNewJointClone");
                };
                info.AppendGrip(grip);
            }
            {
                // Moving grips to define point
                var lstPnts = new List<Point3d>();
                // Vertex grips carry the vertex index as their id, which ModifyFrameGrip uses to
                // find the point.
                if (m_polyFrame.Points.GetGripPoints(out lstPnts))
                {
                    if (m_breaksType == JointTypeBreaks.Linear)
                    {
                        for (int i = 0; i < lstPnts.Count; i++)
                        {
                            Point3d ptWcs = lstPnts[i].TransformBy(eMx);
                            info.AppendGrip(new McSmartGrip<KmJointInstance>(i, ptWcs, ModifyFrameGrip));
                        }
                    }
                    else
                    {
                        Point3d ptWcs;
                        for (int i = 0; i < m_polyFrame.Points.Count; i++)
                        {
                            ptWcs = m_polyFrame.Points[i].TransformBy(eMx);
                            info.AppendGrip(new McSmartGrip<KmJointInstance>(i, ptWcs, ModifyFrameGrip));
                        }
                    }
                }                
            }
            {
                // Add grips to add vertices 
                int iSegCount = m_polyFrame.Segments.Count;
                LineSeg3d line;
                Point3d ptCenter;
                Point3d ptS, ptE;
                // Each straight segment gets a midpoint grip whose id is the segment index, so
                // AddFrameGrip inserts the new vertex right after that segment's start.
                for (int i = 0; i < iSegCount; i++)
                {
                    if (m_polyFrame.Segments.SegType((uint)i) == SegPlType.kLine)
                    {
                        line = m_polyFrame.Segments[i] as LineSeg3d;
                        if (null != line)
                        {
                            ptS = line.StartPoint;
                            ptE = line.EndPoint;
                            ptCenter = (ptS + ((ptE - ptS) * 0.5)).TransformBy(eMx);
                            var lineGrip = new McSmartGrip<KmJointInstance>(i, ptCenter, McBaseGrip.GripAppearance.Standard, 0.0, Strings.AddVertex, AddFrameGrip);
                            lineGrip.Direction = ptE - ptS;
                            info.AppendGrip(lineGrip);
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Rebuild command. It picks up new source objects, then rebuilds inside an undo point and
        /// a transaction, undoing everything if any step throws; after a run, the static target is
        /// cleared.
        /// </summary>
        public static void cmd_cmRebuildJointInst()
        {
            if (s_curJointInsIDForCmd.IsNull)
            {
                return;
            }
            var jointInst = s_curJointInsIDForCmd.GetObjectOfType<KmJointInstance>();
            if (jointInst == null)
            {
                return;
            }
            using (McUndoPoint oUndoGuard = new McUndoPoint())
            {
                oUndoGuard.Start();
                try
                {
                    jointInst.AddNewOriginObjs();
                    McObjectManager.Transactions.Start();
                    jointInst.OnClick_RebuildJointInst();
                    McObjectManager.UpdateAll();
                    McObjectManager.Transactions.End();
                    oUndoGuard.Stop();
                }
                catch
                {
                    oUndoGuard.Undo();
                }
            }
            s_curJointInsIDForCmd = McObjectId.Null;
        }

        /// <summary>
        /// Rebuilds the clones and re-places the joint, then shifts it back by the change of its
        /// ECS origin so it stays where it was. Example: an origin of (100,50) before and (130,50)
        /// after placement gives a displacement of (-30,0). The appended list is emptied around
        /// that OnTransform so appended objects are not moved, and restored afterwards. Returns
        /// false when the rebuild finds nothing to clone.
        /// </summary>
        public bool RebuildJoint()
        {
            Matrix3d mxEcs;
            GetECS(out mxEcs);
            Point3d pntBase = default;
            Vector3d vecX = default, vecY = default, vecZ = default;
            mxEcs.GetCoordinateSystem(ref pntBase, ref vecX, ref vecY, ref vecZ);
            if (!RebuildClonedObjects_2_0())
            {
                return false;
            }
            m__bLockIndex = true;
            PlaceObject(PlaceFlags.kAutoDisplace);
            m__bLockIndex = false;

            Matrix3d mxEcsNew;
            GetECS(out mxEcsNew);
            Point3d mxPntBaseNew = default;
            Vector3d mxVecXNew = default, mxVecYNew = default, mxVecZNew = default;
            mxEcsNew.GetCoordinateSystem(ref mxPntBaseNew, ref mxVecXNew, ref mxVecYNew, ref mxVecZNew);
            var asmOccInstLst = AppendedInstancesIds;
            AppendedInstancesIds = new List<McObjectId>();
            OnTransform(Matrix3d.Displacement(pntBase - mxPntBaseNew));
            AppendedInstancesIds = asmOccInstLst;
            return true;
        }

        /// <summary>
        /// Same steps as RebuildJoint, but without cutting geometry and without a result; it does
        /// nothing for an empty frame.
        /// </summary>
        public void OnClick_RebuildJointInst()
        {
            Matrix3d mxEcs;
            GetECS(out mxEcs);
            Point3d pntBase = default;
            Vector3d vecX = default, vecY = default, vecZ = default;
            mxEcs.GetCoordinateSystem(ref pntBase, ref vecX, ref vecY, ref vecZ);
            if (m_polyFrame.Points.Count < 1)
            {
                return;
            }
            RebuildClonedObjects_2_0(false);
            m__bLockIndex = true;
            PlaceObject(PlaceFlags.kAutoDisplace);
            m__bLockIndex = false;

            Matrix3d mxEcsNew;
            GetECS(out mxEcsNew);
            Point3d mxPntBaseNew = default;
            Vector3d mxVecXNew = default, mxVecYNew = default, mxVecZNew = default;
            mxEcsNew.GetCoordinateSystem(ref mxPntBaseNew, ref mxVecXNew, ref mxVecYNew, ref mxVecZNew);
            var asmOccInstLst = AppendedInstancesIds;
            AppendedInstancesIds = new List<McObjectId>();
            OnTransform(Matrix3d.Displacement(pntBase - mxPntBaseNew));
            AppendedInstancesIds = asmOccInstLst;
        }

        /// <summary>
        /// Clone command; it needs a license and a target set by the copy grip.
        /// </summary>
        public static void cmd_cmCreateJointClone()
        {
            if (!KmMain.IsKmLicensed(true))
            {
                return;
            }
            if (s_curJointInsIDForCmd.IsNull)
            {
                return;
            }
            var jointInst = s_curJointInsIDForCmd.GetObjectOfType<KmJointInstance>();
            if (jointInst == null)
            {
                return;
            }
            jointInst.CreateJointClone();
            s_curJointInsIDForCmd = McObjectId.Null;            
        }

        /// <summary>
        /// Asks the project to create a copy and lets the user place it; a failed placement erases
        /// the copy.
        /// </summary>
        private void CreateJointClone()
        {
            KmJointInstance copyJointInst = KmProject.GetCurrent().CreateJointClone(this);
            if (copyJointInst == null)
            {
                return;
            }
            if (copyJointInst.PlaceJointClone() != hresult.s_Ok)
            {
                copyJointInst.DbEntity.Erase();
            }
        }

        /// <summary>
        /// Marker command launched from the context menu, with the same license and target checks.
        /// </summary>
        public static void cmd_cmCreateJointMarker()
        {
            if (!KmMain.IsKmLicensed(true))
            {
                return;
            }
            if (s_curJointInsIDForCmd.IsNull)
            {
                return;
            }
            var jointInst = s_curJointInsIDForCmd.GetObjectOfType<KmJointInstance>();
            if (jointInst == null)
            {
                return;
            }
            jointInst.CreateMarkers();
            s_curJointInsIDForCmd = McObjectId.Null;
        }

        /// <summary>
        /// Keeps placing new marks until a placement does not succeed, for example when the user
        /// cancels. Each placed mark is recorded and made to notify this joint.
        /// </summary>
        private void CreateMarkers()
        {
            bool isMarkerAdded = true;
            while (isMarkerAdded)
            {
                var oJMark = new KmJointMark();
                oJMark.JointInsID = this.ID;
                // не AutoDisplace
                if (oJMark.PlaceObject(McEntity.PlaceFlags.kPlace) != hresult.s_Ok)
                {
                    isMarkerAdded = false;
                }
                else
                {
                    AddJointMarker(oJMark.ID);
                    oJMark.DbEntity.AddReactor(this.ID);
                }
            }
        }

        /// <summary>
        /// Moves vertex grip.Id by the drag offset in local coordinates, then sets the flag so
        /// OnUpdate realigns the breaks.
        /// </summary>
        private void ModifyFrameGrip(KmJointInstance jointInst, McBaseGrip grip, Vector3d offset)
        {
            Polyline3d frame = jointInst.Frame;
            Point3d ptVertex = frame.Points[grip.Id] + offset;
            frame.Points[grip.Id] = ptVertex;
            jointInst.Frame = frame;
            jointInst.m_bNeedUpdateBreaksPnts = true;
        }

        /// <summary>
        /// Inserts a vertex after segment grip.Id, at the grip position mapped into local
        /// coordinates plus the offset. This shifts every later segment index, so each stored break
        /// segment index is set to -1 and OnUpdate stops moving those breaks.
        /// </summary>
        private void AddFrameGrip(KmJointInstance jointInst, McBaseGrip grip, Vector3d offset)
        {
            Matrix3d mxMcs, mxMcsInv;
            jointInst.GetECS(out mxMcs);
            mxMcsInv = mxMcs.Inverse();
            Polyline3d frame = jointInst.Frame;
            frame.Points.AddAt(grip.Id + 1, grip.Position.TransformBy(mxMcsInv) + offset);
            jointInst.Frame = frame;
            if (!jointInst.ID.IsNull)
            {
                var breakIdToSegIdx = jointInst.BreakObjectsIds;
                foreach (McObjectId breakId in breakIdToSegIdx.Keys.ToArray())
                {
                    breakIdToSegIdx[breakId] = -1;
                }
                jointInst.BreakObjectsIds = breakIdToSegIdx;
            }
        }

        /// <summary>
        /// Jig handler that moves the whole entity so its base point follows the cursor, then
        /// redraws it.
        /// </summary>
        protected void OnJigMouseMove(object _em, InputEventArgs args)
        {
            if (!TryModify())
            {
                return;
            }
            Point3d ptTargetDcs;
            McGeomParam param;
            KmUtil.OnPlace_processArg(args, out ptTargetDcs, out param, false);
            Matrix3d tfm = Matrix3d.Displacement(ptTargetDcs - m_DefPt_dcs);
            DbEntity.Transform(tfm);
            DbEntity.Update();
        }

        #endregion Customization of GRIPS

        #region Place operation

        /// <summary>
        /// Places a copied joint interactively. Cancelling erases it; otherwise its existing knots
        /// and SpdsNodes are erased, a fresh SpdsNode is created, and the breaks are regenerated.
        /// </summary>
        public hresult PlaceJointClone()
        {
            McObjectId docId = DbEntity.DocumentID;
            if (docId.IsNull)
            {
                if (!DbEntity.AddToCurrentDocument())
                {
                    return hresult.e_Fail;
                }
            }
            // Base point as it was before the jig moves the entity.
            Point3d pntTmp = m_DefPt_dcs;
            InputJig jig = new InputJig();
            jig.ExcludeObject(ID);
            jig.MouseMove += OnJigMouseMove;
            InputResult result;
            result = jig.GetPoint(Strings.SpecifyJointPosition);
            if (result.Result == InputResult.ResultCode.Cancel)
            {
                DbEntity.Erase();
                return hresult.e_Fail;
            }
            foreach (McObjectId id in GetLinkedObjIds())
            {
                if (id.GetObject() is McEntity ent)
                {
                    ent.DbEntity.Erase();
                }
            }
            ClearLinkedObjIds(false);	// В копию и др не пихать.
            CreateSpdsNode();
            Matrix3d tfm = Matrix3d.Displacement(m_DefPt_dcs - pntTmp);
            RebuildBreaks(tfm);
            return hresult.s_Ok;
        }

        /// <summary>
        /// Размещает объект в чертеже
        /// </summary>
        /// <param name="lInsertType">Тип размещения объекта, определяет необходимость автоматического сдвига вставляемого объекта, во избежание коллизии</param>
        public override hresult PlaceObject(PlaceFlags lInsertType)
        {
            // Adds the entity to the document if needed. With kPlace the user positions it and may
            // change scales; for any type it then replaces the linked labels, takes a new
            // designation unless locked, adds a hidden mark for kPlace, and regenerates the
            // SpdsNode and the breaks.
            McObjectId docId = DbEntity.DocumentID;
            if (docId.IsNull)
            {
                if (!DbEntity.AddToCurrentDocument())
                {
                    return hresult.e_Fail;
                }
            }
            Point3d pntTmp = m_DefPt_dcs;
            if (PlaceFlags.kPlace == lInsertType)
            {
                InputJig jig = new InputJig();
                jig.ExcludeObject(ID);
                // Символьный масштаб
                double dScale = ObjectScale;
                // A stored scale replaces the current one only if it parses, is positive and
                // differs from it; the same rule applies to the measure scale below.
                var regScale = KmUtil.RegGetValue("joint", "scale");
                if (regScale is string)
                {
                    double dTmpScale = dScale;
                    if (double.TryParse((string)regScale, out dTmpScale)
                    && FGT(dTmpScale, 0.0)
                    && FNE(dTmpScale, dScale))
                    {
                        dScale = dTmpScale;
                    }
                }
                if (!KmUtil.Equ(ObjectScale, dScale))
                {
                    ObjectScale = dScale;
                    SetScaleAllObjsIns();
                }
                // Масштаб измерений
                double dMeasScale = m_dMeasScale;
                var regMeasScale = KmUtil.RegGetValue("joint", "measScale");
                if (regMeasScale is string)
                {
                    double dTmpMeasScale = dMeasScale;
                    if (double.TryParse((string)regMeasScale, out dTmpMeasScale)
                    && FGT(dTmpMeasScale, 0.0)
                    && FNE(dTmpMeasScale, dMeasScale))
                    {
                        dMeasScale = dTmpMeasScale;
                    }
                }
                if (!KmUtil.Equ(dMeasScale, m_dMeasScale))
                {
                    MeasureScale = dMeasScale;
                    // A new measure scale requires a rebuild, so the clones are sized with it.
                    RebuildClonedObjects();
                }
                var lstScales = McObjectManager.CurrentStyle.GetScales();
                var lstMeasureScales = McObjectManager.CurrentStyle.GetMeasureScales();
                // Adds the option keyword C. Choosing it returns a Command result, which opens the
                // scales dialog and loops back to the prompt.
                jig.BuildCommand().Add(1, "Изменить", "C").Complete();

                jig.MouseMove += OnJigMouseMove;

                InputResult result;
                for (;;)
                {
                    var strScale = McObjectManager.CurrentStyle.MeasureScaleToName(dScale);
                    var strMeasScaleName = McObjectManager.CurrentStyle.MeasureScaleToName(dMeasScale);
                    string prompt = Strings.SpecifyJointPosition + System.String.Format(McContext.GetCulture(), " {0} <{1}> и {2} <{3}>", Strings.SymbolsScale, strScale, Strings.MeasurementScale, strMeasScaleName);
                    result = jig.GetPoint(prompt);
                    if (result.Result != InputResult.ResultCode.Command)
                    {
                        break;
                    }
                    ScalesDialogViewModel oScalesDialogViewModel = new ScalesDialogViewModel(lstScales, strScale, lstMeasureScales, strMeasScaleName);
                    ScalesDialog oScalesDialog = new ScalesDialog(McContext.MainWindowHandle, oScalesDialogViewModel);
                    oScalesDialog.ShowDialog();
                    // Choices apply only when the dialog is closed with Enter. Each changed scale
                    // takes effect immediately and is saved for the next placement.
                    if (oScalesDialog.IsClosedOnEnter)
                    {
                        dScale = McObjectManager.CurrentStyle.NameToMeasureScale(oScalesDialogViewModel.SelectedSymbolsScale);
                        if (FGT(dScale, 0.0) && !KmUtil.Equ(dScale, ObjectScale))
                        {
                            ObjectScale = dScale;
                            SetScaleAllObjsIns();
                            KmUtil.RegPutValue("joint", "scale", dScale);
                        }
                        dMeasScale = McObjectManager.CurrentStyle.NameToMeasureScale(oScalesDialogViewModel.SelectedMeasurementScale);
                        if (!KmUtil.Equ(dMeasScale, m_dMeasScale))
                        {
                            m_dMeasScale = dMeasScale;
                            RebuildClonedObjects();
                            KmUtil.RegPutValue("joint", "measScale", dMeasScale);
                        }
                    }

                }	// for (;;)
                // Cancelling erases the new entity and fails the placement.
                if (result.Result == InputResult.ResultCode.Cancel)
                {
                    DbEntity.Erase();
                    return hresult.e_Fail;
                }
                if (!KmUtil.Equ(ObjectScale, dScale))
                {
                    ObjectScale = dScale;
                    SetScaleAllObjsIns();
                }
            }   // if  lInsertType
            foreach (McObjectId id in GetLinkedObjIds())
            {
                if (id.GetObject() is McEntity ent)
                {
                    ent.DbEntity.Erase();
                }
            }
            ClearLinkedObjIds(false);	// В копию и др не пихать.
            // Skipped during RebuildJoint and OnClick_RebuildJointInst, so re-placing keeps the
            // designation.
            if (!m__bLockIndex)
            {
                DesignationJointIns = ExtractNewDesignation();
            }
            if (lInsertType == PlaceFlags.kPlace)
            {
                // The mark is hidden and placed at the base point from before the jig move.
                var oJMark = new KmJointMark();
                oJMark.JointInsID = this.ID;
                oJMark.HideMarker = true;
                // не AutoDisplace
                if (oJMark.PlaceJointMarker(pntTmp))
                {
                    AddJointMarker(oJMark.ID);
                    oJMark.DbEntity.AddReactor(this.ID);
                }
            }
            CreateSpdsNode();
            Matrix3d tfm = Matrix3d.Displacement(m_DefPt_dcs - pntTmp);
            RebuildBreaks(tfm);
            return hresult.s_Ok;
        }

        // Применение символьного масштаба к внедренным и клонированным объектам
        private void SetScaleAllObjsIns()
        {
            // Applies the symbol scale to clones and appended objects whose scale differs; only
            // KmObjectInstance entities are explicitly updated afterwards.
            List<McObjectId> lstObjsIds = new List<McObjectId>();
            // Клонированные
            lstObjsIds.AddRange(m_listClonedObjectsIds);
            // Внедренные
            lstObjsIds.AddRange(m_listAppendedIds);
            foreach (McObjectId id in lstObjsIds)
            {
                McDbEntity ent = id.GetObjectOfType<McDbEntity>();
                if (ent != null && !KmUtil.Equ(ent.Scale, m_dObjScale))
                {
                    ent.Scale = m_dObjScale;
                    if (ent.Entity is KmObjectInstance)
                    {
                        ent.Update();
                    }
                }
            }
        }

        /// <summary>
        /// Shrinks a clone by the measure scale about the centre of the joint's bounding box. It
        /// does nothing at scale 1, or for types that IsNeedToSetMeasureScaleObj rejects.
        /// </summary>
        private void SetMeasureScaleForObj(McObjectId idObj)
        {
            if (KmUtil.Equ(m_dMeasScale, 1.0))
            {
                return;
            }
            McDbEntity dbEnt = idObj.GetObjectOfType<McDbEntity>();
            if (dbEnt == null)
            {
                return;
            }
            if (!IsNeedToSetMeasureScaleObj(dbEnt.Entity))
            {
                return;
            }
            dbEnt.DScale = m_dMeasScale;
            Matrix3d mxScale = Matrix3d.Scaling(1.0 / m_dMeasScale, DbEntity.BoundingBox.Center);
            // Plain geometry and dimensions take the full scaling matrix.
            if ((idObj.IdentifiesObjectOfType<DbGeometry>()
            |   idObj.IdentifiesObjectOfType<McDimension>())
            )
            {
                dbEnt.Transform(mxScale);
                dbEnt.Update();
                return;
            }
            {
                // Преобразование из-за того, что данная функция аффектит ещё и положение объекта.
                Matrix3d mxEcs;
                // Other objects only move, by the shift the scaling would give their ECS origin.
                // Example: scale 2, centre (0,0) and origin (40,20) give a new origin of (20,10),
                // so the object moves by (-20,-10).
                dbEnt.Entity.GetECS(out mxEcs);
                Point3d ptOrigin = Point3d.Origin.TransformBy(mxEcs);
                mxEcs = mxEcs.PreMultiplyBy(mxScale);
                Point3d ptNewOrigin = Point3d.Origin.TransformBy(mxEcs);
                Matrix3d mxTrans = Matrix3d.MakeTranslation(ptNewOrigin - ptOrigin);
                dbEnt.Transform(mxTrans);
                dbEnt.Update();
            }
        }

        /// <summary>
        /// True for KM and reinforcement instances, SpdsGridRect, plain geometry, parametric
        /// objects and dimensions.
        /// </summary>
        bool IsNeedToSetMeasureScaleObj(McEntity ent)
        {
            bool bResult = false;
            bResult |= IsKMObj(ent);
            bResult |= IsRFObj(ent);
            bResult |= ent is McSpdsGridRect;
            bResult |= ent.DbEntity.ID.IdentifiesObjectOfType<DbGeometry>();
            bResult |= ent.DbEntity.ID.IdentifiesObjectOfType<McParametricObject>();
            bResult |= ent.DbEntity.ID.IdentifiesObjectOfType<McDimension>();
            return bResult;
        }

        public McPrjNode GetRootJointsDataNode()
        {
            McPrjNode kmJointsDataNode = null;
            McPrjNode topMostAsmNode = GetTopMostAsmNode();
            if (topMostAsmNode != null)
            {
                kmJointsDataNode = KmProject.GetCurrent().GetRootJointsDataNode(topMostAsmNode);
            }
            return kmJointsDataNode;
        }

        /// <summary>
        /// Takes the stored next designation, or a free symbol when that one is empty or already
        /// used. It marks the result used and stores the following free symbol as the next one.
        /// Returns "" when no joints data node is found.
        /// </summary>
        public string ExtractNewDesignation()
        {
            McPrjNode prjNode = GetRootJointsDataNode();
            if (prjNode == null)
            {
                return "";
            }
            string strNewDes = (string)prjNode.ObjectProperties.GetValueEx("strNextDes", "");
            var usedLst = (List<string>)prjNode.ObjectProperties.GetValueEx("strUsedDes", new List<string>());
            if (usedLst.Contains(strNewDes) || strNewDes == "")
            {
                strNewDes = KmUtil.FindFreeSymbol(usedLst, false);
            }
            usedLst.Add(strNewDes);
            string strNextDes = KmUtil.FindFreeSymbol(usedLst, false);
            prjNode.ObjectProperties["strNextDes"] = strNextDes;
            return strNewDes;
        }

        /// <summary>
        /// Sets the base point and resets m_Tfm to a pure translation to it, so any earlier
        /// rotation is lost.
        /// </summary>
        public bool SetBasePoint(Point3d pt_dcs)
        {
            if (!TryModify())
            {
                return false;
            }
            m_DefPt_dcs = pt_dcs;
            m_Tfm = Matrix3d.Displacement(m_DefPt_dcs.GetAsVector());
            return true;
        }

        /// <summary>
        /// Owned content: clones and break symbols, plus appended objects on request. Knots and
        /// SpdsNodes are not included.
        /// </summary>
        public List<McObjectId> GetContentObjIds(bool bIncludeAppended)
        {
            List<McObjectId> resultLst = new List<McObjectId>();
            resultLst.AddRange(m_listClonedObjectsIds);
            resultLst.AddRange(m_mapBreakId2SegIdx.Keys);
            if (bIncludeAppended)
            {
                resultLst.AddRange(m_listAppendedIds);
            }
            return resultLst;
        }

        public List<McObjectId> GetLinkedObjIds()
        {
            List<McObjectId> resultLst = new List<McObjectId>();
            resultLst.AddRange(m_listKnotIds);
            resultLst.AddRange(m_listSpdsNodeIds);
            return resultLst;
        }

        // ВНИМАНИЕ!!! НЕ удаляет в т.ч. ссылки на Марку. 
        public bool _ClearContentObjIds(bool bIncludeAppended)
        {
            // Forgets clones and breaks, and optionally appended objects, without erasing them;
            // callers erase them first.
            if (!TryModify())
            {
                return false;
            }
            m_listClonedObjectsIds.Clear();
            m_mapBreakId2SegIdx.Clear();
            if (bIncludeAppended)
            {
                m_listAppendedIds.Clear();
            }
            return true;
        }

        // Возможность удалить объекты-ссылки Выноска, Выноски СПДС
        private bool ClearLinkedObjIds(bool bAlsoEraseThem)
        {
            // With bAlsoEraseThem the knot and SpdsNode entities are erased as well; in both cases
            // both lists end up empty.
            if (!TryModify())
            {
                return false;
            }
            if (bAlsoEraseThem)
            {
                foreach (McObjectId id in GetLinkedObjIds())
                {
                    McObject obj = id.GetObject();
                    if (obj != null)
                    {
                        McDbEntity tmp = obj.Cast< McDbEntity>();
                        if (tmp != null)
                        {
                            tmp.Erase();
                        }
                    }
                }
            }
            m_listKnotIds.Clear();
            m_listSpdsNodeIds.Clear();
            return true;
        }

        /// <summary>
        /// Creates a SpdsNode above the base point, offset by the frame half-size plus 30 symbol
        /// units. Example: bound 50, view scale 1, measure scale 2 and symbol scale 10 give an
        /// offset of 25 + 300 = 325.
        /// </summary>
        public void CreateSpdsNode()
        {
            McSpdsNode spdsNode = new McSpdsNode();
            double dMeasScale = 1.0 / m_dMeasScale;
            spdsNode.Position = m_DefPt_dcs + (Vector3d.YAxis * ((m_rBoundSize * m_rViewScale * dMeasScale) + (30 * ObjectScale)));
            spdsNode.Text = DesignationJointIns;
            if (spdsNode.DbEntity.AddToCurrentDocument())
            {
                TryModify();
                m_listSpdsNodeIds.Add(spdsNode.ID);
                spdsNode.DbEntity.AddReactor(ID);
                spdsNode.DbEntity.Scale = m_dObjScale;
            }
        }

        /// <summary>
        /// Searches the source view around m_ptOriginBasePoint_vcs and adds KM and reinforcement
        /// entities that are not already listed. The box starts at base minus bound in X and Y and
        /// is 2·bound − 1 wide; for example, bound 50 at (0,0) covers (−50,−50) to (49,49). Returns
        /// false when the search finds nothing.
        /// </summary>
        private bool AddNewOriginObjs()
        {
            ObjectFilter objFilter = new ObjectFilter(true);
            Point3d ptOrigin = m_ptOriginBasePoint_vcs;
            double dTol = 1.0;
            BoundBlock objBound = new BoundBlock();
            objBound.Set(ptOrigin - (Vector3d.XAxis * m_rBoundSize) - (Vector3d.YAxis * m_rBoundSize),
                        (Vector3d.XAxis * ((2 * m_rBoundSize) - dTol)),
                        (Vector3d.YAxis * ((2 * m_rBoundSize) - dTol)));
            objFilter.Bound = objBound;
            objFilter.AddType(typeof(McEntity));
            var containedObjIds = objFilter.GetObjects();
            if (containedObjIds == null || containedObjIds.Count == 0)
            {
                return false;
            }
            TryModify();
            foreach (McObjectId id in containedObjIds)
            {
                if (m_listOriginObjectsIds.Contains(id) || m_listClonedObjectsIds.Contains(id))
                {
                    continue;
                }
                if (IsKMObj(id) || IsRFObj(id))
                {
                    m_listOriginObjectsIds.Add(id);
                }
            }
            return true;
        }

        /// <summary>
        /// True when the ID resolves to an IKmGenericObjInst.
        /// </summary>
        public bool IsKMObj(McObjectId objID)
        {
            var ent = objID.GetObjectOfType<McEntity>();
            return ent != null && IsKMObj(ent);
        }

        public bool IsKMObj(McEntity ent)
        {
            return ent != null && ent is IKmGenericObjInst;
        }
        public bool IsRFObj(McObjectId objID)
        {
            var ent = objID.GetObjectOfType<McEntity>();
            return ent != null && IsRFObj(ent);
        }
        /// <summary>
        /// Bars, grids, areas and distributions count as reinforcement objects.
        /// </summary>
        public bool IsRFObj(McEntity ent)
        {
            if (ent == null)
            {
                return false;
            }
            if (ent is RfBarInstance || ent is RfGridInstance || ent is RfAreaInstance || ent is RfDistributionInstance)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Splits the origin objects into reinforcement, KM (excluding assembly occurrences),
        /// assembly occurrences and everything else. Dimensions and IDs that no longer resolve also
        /// fall into the last list, and text geometry whose text equals the Footer of some
        /// dimension is dropped from it.
        /// </summary>
        private void SeparatedEnts(
                out List<IKmGenericObjInst> kmObjs,
                out List<McEntity> rfObjs,
                out List<KmAsmOccInst> asmOccs,
                out List<McObjectId> otherIDs
                )
        {
            kmObjs = new List<IKmGenericObjInst>();
            rfObjs = new List<McEntity>();
            asmOccs = new List<KmAsmOccInst>();
            otherIDs = new List<McObjectId>();
            List<McDimension> dims = new List<McDimension>();
            List<DbGeometry> geometryEnts = new List<DbGeometry>();
            foreach (McObjectId id in m_listOriginObjectsIds)
            {
                McEntity ent = id.GetObjectOfType<McEntity>();
                if (ent != null)
                {
                    if (IsRFObj(ent))
                    {
                        rfObjs.Add(ent);
                        continue;
                    }
                    else if (ent is IKmGenericObjInst && !(ent is KmAsmOccInst))
                    {
                        if (ent is IKmGenericObjInst obj)
                        {
                            kmObjs.Add(obj);
                        }
                        continue;
                    }
                    else if (ent is KmAsmOccInst)
                    {
                        if (ent is KmAsmOccInst asmOcc)
                        {
                            asmOccs.Add(asmOcc);
                        }
                        continue;
                    }
                    else if (ent is McDimension)
                    {
                        dims.Add(ent as McDimension);
                    }
                }

                // Text geometry is remembered for the footer check below.
                var tmpEnt = id.GetObjectOfType<DbGeometry>();
                if (tmpEnt != null)
                {
                    if (tmpEnt.Geometry.GeometryType == EntityGeomType.kText)
                    {
                        geometryEnts.Add(tmpEnt);
                    }
                }
                otherIDs.Add(id);
            }
            foreach (var geom in geometryEnts)
            {
                TextGeom tg = geom.Geometry.Text;
                if (dims.Any(dim => { return dim.Footer == tg.Text; }))
                {
                    otherIDs.Remove(geom.ID);
                }
            }
        }

        /// <summary>
        /// Clones all reinforcement objects in one group clone and adds each copy to the document,
        /// hidden. Each copy is re-attached through its type's copy routine and excluded from
        /// specification. Copies that fail any step are skipped silently; the rest get measure
        /// scaling and optional cut graphics and are appended to idsClonedObjects.
        /// </summary>
        private bool RebuildRfClonedObjects(List<McEntity> rfEnts,
                                            List<EntityGeometry> listClonedGeom,
                                            IList<McObjectId> idsClonedObjects,
                                            Point3d ptAtView_dcs,
                                            Polyline3d contour,
                                            McCutter cutter,
                                            bool bNeedCutGeoms
                                            )
        {
            if (rfEnts == null || contour == null || cutter == null)
            {
                return false;
            }
            if (listClonedGeom == null)
            {
                listClonedGeom = new List<EntityGeometry>();
            }
            if (idsClonedObjects == null)
            {
                idsClonedObjects = new List<McObjectId>();
            }
            List<McObjectId> rfObjIds = new List<McObjectId>();
            foreach (McEntity ent in rfEnts)
            {
                rfObjIds.Add(ent.ID);
            }
            // Traced through the lookups below, each key is a source ID and each value is the ID
            // of its clone.
            Dictionary<McObjectId, McObjectId> newAndOldMapID = McObjectManager.CloneGroupEx(rfObjIds, true);
            Dictionary<McObjectId, McDbEntity> mapRfIdToNewEnt = new Dictionary<McObjectId, McDbEntity>();
            foreach (KeyValuePair<McObjectId, McObjectId> pair in newAndOldMapID)
            {
                var ent = pair.Value.GetObjectOfType<McDbEntity>();
                DbEntity.Document.AddObject(ent);
                mapRfIdToNewEnt.Add(pair.Key, ent);
            }
            foreach (McEntity ent in rfEnts)
            {
                McDbEntity oCloneEnt = mapRfIdToNewEnt[ent.ID];
                if (oCloneEnt == null)
                {
                    continue;
                }
                oCloneEnt.Visibility = 0;
                if (oCloneEnt.DocumentID.IsNull)
                {
                    continue;
                }
                try
                {
                    Matrix3d newPosDefined = Matrix3d.Identity;
                    bool declaredBefore = false;
                    Dictionary<McObjectId, McObjectId> dictDeclaredAtNewObj2DeclaredAtOrigObj = new Dictionary<McObjectId, McObjectId>();
                    if (oCloneEnt.Entity is RfBarInstance)
                    {
                        RfBarInstance originalInst = ent as RfBarInstance;
                        RfBarInstance cloneInst = oCloneEnt.Entity as RfBarInstance;
                        if (originalInst == null || cloneInst == null)
                        {
                            continue;
                        }
                        RfMetaObject originalMetaRfObj = originalInst.RfMetaObj;
                        if (originalMetaRfObj != null)
                        {
                            McObjectId rfMetaObjID = originalMetaRfObj.ID;
                            dictDeclaredAtNewObj2DeclaredAtOrigObj.Add(rfMetaObjID, rfMetaObjID);
                        }
                        if (!_copyToAnotherGrp_copyRfBarInst(
                                this,
                                originalInst,
                                cloneInst,
                                dictDeclaredAtNewObj2DeclaredAtOrigObj,
                                true,  // Для Меты _copyToAnotherGrp... всегда говорится добавлять в документ. Не для Экземпляра.
                                ref newPosDefined,
                                ref declaredBefore
                                ))
                        {
                            continue;
                        }
                        cloneInst.UseInSpecification = false;
                        cloneInst.OverlayOptions = Pelvira.Constants.ObjectOverlays.OverlayOptionsEnum.DrawOverlaid;
                        oCloneEnt.Update();
                    }
                    else if (oCloneEnt.Entity is RfDistributionInstance)
                    {
                        IRfGenericObjInst originalInst = ent as IRfGenericObjInst;
                        IRfGenericObjInst cloneInst = oCloneEnt.Entity as IRfGenericObjInst;
                        RfMetaObject originalMetaRfObj = originalInst.GetRfMetaObj();
                        if (originalMetaRfObj != null)
                        {
                            McObjectId rfMetaObjID = originalMetaRfObj.ID;
                            dictDeclaredAtNewObj2DeclaredAtOrigObj.Add(rfMetaObjID, rfMetaObjID);
                        }
                        Matrix3d tmp = Matrix3d.Identity;
                        if (!_copyToAnotherGrp_copyRfGenericObjInst(
                                this,
                                originalInst,
                                cloneInst,
                                dictDeclaredAtNewObj2DeclaredAtOrigObj,
                                true, 
                                ref tmp,
                                ref declaredBefore
                                ))
                        {
                            continue;
                        }
                        // For a distribution, the flags go on its source bar.
                        RfBarInstance sourceBar = (cloneInst as RfDistributionInstance).SourceRfBar;
                        sourceBar.UseInSpecification = false;
                        sourceBar.OverlayOptions = Pelvira.Constants.ObjectOverlays.OverlayOptionsEnum.DrawOverlaid;
                        oCloneEnt.Update();
                    }
                    else if (oCloneEnt.Entity is RfGridInstance)
                    {
                        RfGridInstance originalInst = ent as RfGridInstance;
                        RfGridInstance cloneInst = oCloneEnt.Entity as RfGridInstance;
                        if (originalInst == null || cloneInst == null)
                        {
                            continue;
                        }
                        RfMetaObject originalMetaRfObj = originalInst.RfMetaObj;
                        if (originalMetaRfObj != null)
                        {
                            McObjectId rfMetaObjID = originalMetaRfObj.ID;
                            dictDeclaredAtNewObj2DeclaredAtOrigObj.Add(rfMetaObjID, rfMetaObjID);
                        }
                        if (!_copyToAnotherGrp_copyRfGridInst(
                                this,
                                originalInst,
                                cloneInst,
                                dictDeclaredAtNewObj2DeclaredAtOrigObj,
                                true,  // Для Меты _copyToAnotherGrp... всегда говорится добавлять в документ. Не для Экземпляра.
                                ref newPosDefined,
                                ref declaredBefore
                                ))
                        {
                            continue;
                        }
                        cloneInst.SetUseInSpecification(false);
                        cloneInst.OverlayOptions = Pelvira.Constants.ObjectOverlays.OverlayOptionsEnum.DrawOverlaid;
                        oCloneEnt.Update();
                    }
                    else if (oCloneEnt.Entity is RfAreaInstance)
                    {
                        RfAreaInstance originalInst = ent as RfAreaInstance;
                        RfAreaInstance cloneInst = oCloneEnt.Entity as RfAreaInstance;
                        if (originalInst == null || cloneInst == null)
                        {
                            continue;
                        }
                        RfMetaObject originalMetaRfObj = originalInst.RfMetaObj;
                        if (originalMetaRfObj != null)
                        {
                            McObjectId rfMetaObjID = originalMetaRfObj.ID;
                            dictDeclaredAtNewObj2DeclaredAtOrigObj.Add(rfMetaObjID, rfMetaObjID);
                        }
                        if (!_copyToAnotherGrp_copyRfAreaInst(
                                this,
                                originalInst,
                                cloneInst,
                                dictDeclaredAtNewObj2DeclaredAtOrigObj,
                                true,  // Для Меты _copyToAnotherGrp... всегда говорится добавлять в документ. Не для Экземпляра.
                                ref newPosDefined,
                                ref declaredBefore
                                ))
                        {
                            continue;
                        }
                        cloneInst.SetUseInSpecification(false);
                        cloneInst.OverlayOptions = Pelvira.Constants.ObjectOverlays.OverlayOptionsEnum.DrawOverlaid;
                        oCloneEnt.Update();
                    }
                }
                catch
                {
                    continue;
                }
                ICollection<McObjectId> originalGroup = null;
                bool isInOperationGroup = McObjectManager.IsInGroupOperation(this.ID);
                if (isInOperationGroup)
                {
                    originalGroup = McObjectManager.GetOperationGroupForModify();
                    originalGroup.Remove(this.ID);
                    McObjectManager.SetOperationGroup(originalGroup);
                }
                if (isInOperationGroup
                && originalGroup != null)
                {
                    originalGroup.Add(this.ID);
                    McObjectManager.SetOperationGroup(originalGroup);
                }

                SetMeasureScaleForObj(oCloneEnt.ID);

                if (bNeedCutGeoms)
                {
                    CutGeomsFromObjs(oCloneEnt, cutter, listClonedGeom, contour);
                }

                idsClonedObjects.Add(oCloneEnt.ID);
            }
            return true;
        }
        
        /// <summary>
        /// Clones each KM instance one by one, hidden, re-attaches it to its meta object through
        /// the copy routine, and excludes it from specification. Later steps adjust piles,
        /// presentation and view-scale placement before measure scaling and cutting.
        /// </summary>
        private bool RebuildKmClonedObjects(List<IKmGenericObjInst> kmObjs,
                                            List<EntityGeometry> listClonedGeom,
                                            IList<McObjectId> idsClonedObjects,
                                            Point3d ptAtView_dcs,
                                            Polyline3d contour,
                                            McCutter cutter,
                                            bool bNeedCutGeoms
                                            )
        {
            if (kmObjs == null || contour == null || cutter == null)
            {
                return false;
            }
            if (listClonedGeom == null)
            {
                listClonedGeom = new List<EntityGeometry>();
            }
            if (idsClonedObjects == null)
            {
                idsClonedObjects = new List<McObjectId>();
            }
            double dSizeRect = m_rBoundSize;
            bool defineMeta = true;
            bool defineProject = true;
            foreach (IKmGenericObjInst instObj in kmObjs)
            {
                if (instObj is KmPileInst && !defineMeta)
                {
                    continue;
                }
                if (instObj is KmFenceInst && !defineProject)
                {
                    continue;
                }
                var oCloneEnt = instObj.GetDbEntity().Clone() as McDbEntity;
                if (oCloneEnt == null)
                {
                    continue;
                }
                IKmGenericObjInst oCloneInstObj = oCloneEnt.Entity as IKmGenericObjInst;
                if (oCloneInstObj == null)
                {
                    continue;
                }
                oCloneInstObj.GetDbEntity().Visibility = 0;
                ((McDbObject)oCloneInstObj.GetDbEntity()).AddToCurrentDocument();
                if (oCloneInstObj.GetDbEntity().DocumentID.IsNull)
                {
                    continue;
                }
                try
                {
                    Matrix3d newPosDefined = Matrix3d.Identity;
                    bool declaredBefore = false;
                    Dictionary<McObjectId, McObjectId> dictDeclaredAtNewObj2DeclaredAtOrigObj = new Dictionary<McObjectId, McObjectId>();
                    // This is false here, so the project node is not mapped and every clone is
                    // excluded from specification.
                    bool bDefineProject = false;
                    var kmObj = instObj.KmO;
                    if (kmObj != null)
                    {
                        McObjectId metaObjID = kmObj.MetaObj.ID;
                        McObjectId prjObjId = kmObj.PrjNode.ID;
                        dictDeclaredAtNewObj2DeclaredAtOrigObj.Add(metaObjID, metaObjID);
                        if (bDefineProject)
                        {
                            dictDeclaredAtNewObj2DeclaredAtOrigObj.Add(prjObjId, prjObjId);
                        }
                    }
                    if (!_copyToAnotherGrp_copyKmGenericObjInst(
                            this,
                            instObj,
                            oCloneInstObj,
                            dictDeclaredAtNewObj2DeclaredAtOrigObj,
                            true, // Для Меты _copyToAnotherGrp... всегда говорится добавлять в документ. Не для Экземпляра.
                            ref newPosDefined,
                            ref declaredBefore
                            ))
                    {
                        continue;
                    }
                    if (!bDefineProject)
                    {
                        oCloneInstObj.SetIncludeInSpecification(false);
                    }
                }
                catch
                {
                    continue;
                }
                // While this clone is adjusted, the joint is taken out of the current operation
                // group and put back afterwards.
                ICollection<McObjectId> originalGroup = null;
                bool isInOperationGroup = McObjectManager.IsInGroupOperation(this.ID);
                if (isInOperationGroup)
                {
                    originalGroup = McObjectManager.GetOperationGroupForModify();
                    originalGroup.Remove(this.ID);
                    McObjectManager.SetOperationGroup(originalGroup);
                }
                if (oCloneInstObj is KmPileInst)
                {
                    KmPileInst pileInst0 = instObj as KmPileInst;
                    KmPileInst pileInst = oCloneInstObj as KmPileInst;
                    if (pileInst0 != null && pileInst != null)
                    {
                        // Piles keep the source position number.
                        pileInst.SetPositionNum(pileInst0.PositionNum, false);
                    }
                }
                if (oCloneInstObj is KmObjectInstance)
                {
                    var objInst = oCloneInstObj as KmObjectInstance;
                    if (KmObject.KmPresentType.kExact != objInst.PresentType)
                    {
                        objInst.PresentType = KmObject.KmPresentType.kExact;
                    }
                    if (objInst.DbEntity.IsModified)
                    {
                        objInst.DbEntity.Update();
                    }
                    objInst.UpdateStdItemsLength_ForGraphics();
                    // With a view scale other than 1, the clone's DScale is divided by it, which
                    // changes its drawn length, so the clone is then shifted to stay anchored
                    // relative to the view point.
                    if (FGT(m_rViewScale, 0.0)
                    && FNE(m_rViewScale, 1.0))
                    {
                        Point3d ptOriginCenter = objInst.DbEntity.BoundingBox.Center;
                        Point3d ptS = objInst.GetStart();
                        Point3d ptE = objInst.GetEnd();
                        // The end is pulled back by DScale for the distance test; for example,
                        // DScale 2 with start (0,0) and end (100,0) gives an end of (50,0).
                        if (FNE(objInst.DbEntity.DScale, 1))
                        {
                            ptE = ptS + (ptE - ptS) * (1 / objInst.DbEntity.DScale);
                        }
                        double dDstStart = ptS.DistanceTo(ptAtView_dcs);
                        double dDstEnd = ptE.DistanceTo(ptAtView_dcs);
                        Point3d ptClosest = dDstStart < dDstEnd
                                        ? ptS
                                        : ptE;
                        objInst.DbEntity.DScale = objInst.DbEntity.DScale / m_rViewScale;
                        objInst.DbEntity.Update();
                        Point3d ptCenter = objInst.DbEntity.BoundingBox.Center;
                        ptS = objInst.GetStart();
                        ptE = objInst.GetEnd();
                        if (FNE(objInst.DbEntity.DScale, 1))
                        {
                            ptE = ptS + (ptE - ptS) * (1 / objInst.DbEntity.DScale);
                        }
                        double dDstStartNew = ptS.DistanceTo(ptAtView_dcs);
                        double dDstEndNew = ptE.DistanceTo(ptAtView_dcs);
                        Point3d ptClosestNew = dDstStart < dDstEnd
                                        ? ptS
                                        : ptE;

                        // Profile drawings keep their bounding-box centre; other drawings are
                        // anchored either by distance ratio or by their nearer end.
                        if (KmObject.KmSchematicDrawType.kProfile != objInst.GetSchematicInstanceDrawType())
                        {
                            if (FGT(dDstStart, dSizeRect)
                            &&  FGT(dDstEnd, dSizeRect))
                            {
                                // When both ends lie outside the capture half-size, the clone
                                // shifts along its axis to restore the start/end distance ratio.
                                // Example: old distances 60 and 120 (ratio 0.5) and new distances
                                // 50 and 80 give dRayTest = 130 / 1.5 − 120 ≈ −33.3, so the object
                                // moves about 33.3 in the start-to-end direction.
                                double dRatio = dDstStart / dDstEnd;
                                if (FNE(dDstStartNew / dDstEndNew, dRatio))
                                {
                                    double dRayTest = (dDstStartNew + dDstEndNew) / (dRatio + 1) - dDstEnd;
                                    Vector3d vec = ((ptE - ptS).GetNormal() * dRayTest);
                                    objInst.DbEntity.Transform(Matrix3d.Displacement(-vec));
                                    objInst.DbEntity.Update();
                                }
                            }
                            else
                            {
                                // Otherwise the clone moves so the end that was nearer the view
                                // point returns to its old place.
                                if (!ptClosestNew.IsEqualTo(ptClosest, KmUtil.Tol))
                                {
                                    Vector3d vec = ptClosest - ptClosestNew;
                                    objInst.DbEntity.Transform(Matrix3d.Displacement(vec));
                                    objInst.DbEntity.Update();
                                }
                            }
                        }
                        else
                        {
                            if (!ptCenter.IsEqualTo(ptOriginCenter, KmUtil.Tol))
                            {
                                objInst.DbEntity.Transform(Matrix3d.Displacement(ptOriginCenter - ptCenter));
                                objInst.DbEntity.Update();
                            }
                        }
                    }
                }
                if (isInOperationGroup
                && originalGroup != null)
                {
                    originalGroup.Add(this.ID);
                    McObjectManager.SetOperationGroup(originalGroup);
                }
                SetMeasureScaleForObj(oCloneInstObj.GetDbEntity().ID);

                if (bNeedCutGeoms)
                {
                    CutGeomsFromObjs(oCloneInstObj.GetDbEntity(), cutter, listClonedGeom, contour);
                }

                idsClonedObjects.Add(oCloneInstObj.GetDbEntity().ID);
            }
            return true;
        }
        /// <summary>
        /// Explodes an entity, maps the pieces into the joint's local coordinates and keeps the
        /// parts inside the contour. If nothing was added, whether the cut failed or kept nothing,
        /// all exploded pieces are kept uncut. Returns whether the cut itself succeeded.
        /// </summary>
        private bool CutGeomsFromObjs(McDbEntity dbEnt, McCutter cutter, List<EntityGeometry> listClonedGeom, Polyline3d contour)
        {
            if (dbEnt == null || cutter == null || listClonedGeom == null || contour == null)
            {
                return false;
            }
            Matrix3d eMx;
            GetECS(out eMx);
            Matrix3d eMxInv;
            eMxInv = eMx.Inverse();
            List<EntityGeometry> explodedGeom = dbEnt.Explode();
            foreach (EntityGeometry geom in explodedGeom)
            {
                geom.TransformBy(eMxInv);
            }
            int iPrev = listClonedGeom.Count;
            hresult hrCut = cutter.Cut(explodedGeom, new EntityGeometry(contour));
            if (hrCut >= hresult.s_Ok)
            {
                foreach (var geom in cutter.GetInnerGeometry())
                {
                    listClonedGeom.Add(geom);
                }
            }
            if (listClonedGeom.Count == iPrev)
            {
                listClonedGeom.AddRange(explodedGeom);
            }
            return hrCut >= hresult.s_Ok;
        }

        /// <summary>
        /// Full rebuild. It sorts the source objects, drops vanished ones, erases the old clones
        /// and breaks, resets the base point, clones each group while collecting IDs and cut
        /// geometry, and finally stores those with the new frame and symbol scale. Returns false,
        /// with the old clones untouched, when there is no KM, reinforcement or assembly source.
        /// </summary>
        public bool RebuildClonedObjects_2_0(bool bNeedCutGeoms = true)
        {
            if (!TryModify())
            {
                return false;
            }

            List<KmAsmOccInst> asmOccs;
            List<McObjectId> lstOtherIds;
            List<IKmGenericObjInst> kmObjs;
            List<McEntity> rfObjs;
            SeparatedEnts(out kmObjs, out rfObjs, out asmOccs, out lstOtherIds);

            List<McObjectId> eraseIds = new List<McObjectId>();
            // Исходные объекты могли быть удалены
            foreach (McObjectId id in lstOtherIds)
            {
                var ent = id.GetObjectOfType<McEntity>();
                if (ent == null)
                {
                    eraseIds.Add(id);
                }
            }
            if (eraseIds.Count > 0)
            {
                foreach (var id in eraseIds)
                {
                    m_listOriginObjectsIds.Remove(id);
                }
            }
            // Other objects alone do not start a rebuild; the old clones stay in that case.
            if (kmObjs.Count == 0 && rfObjs.Count == 0 && asmOccs.Count == 0)
            {
                return false;
            }
            foreach (McObjectId id in GetContentObjIds(false))
            {
                McDbEntity ent = id.GetObjectOfType<McDbEntity>();
                if (ent != null)
                {
                    ent.Erase();
                }
            }
            _ClearContentObjIds(false);

            // The base point becomes the source-view centre, so m_Tfm is a pure translation to it.
            Point3d ptAtView_dcs = m_ptOriginBasePoint_vcs;
            SetBasePoint(ptAtView_dcs);
            
            Polyline3d contourFrame = GetFrameWithMeasureScale(m_dMeasScale, m_breaksType);
            // The cutter keeps only geometry inside the frame and keeps coincident parts.
            CutterParameters cutParams = new CutterParameters() { CreateInside = true, CreateOutside = false, DeleteCoincident = false };
            McCutter cutter = new McCutter(cutParams);
            List<McObjectId> lstClonedObjectsIds = new List<McObjectId>();
            List<EntityGeometry> lstClonedGeom = new List<EntityGeometry>();
            RebuildKmClonedObjects(kmObjs, lstClonedGeom, lstClonedObjectsIds, ptAtView_dcs, contourFrame, cutter, bNeedCutGeoms);
            RebuildRfClonedObjects(rfObjs, lstClonedGeom, lstClonedObjectsIds, ptAtView_dcs, contourFrame, cutter, bNeedCutGeoms);

            Matrix3d mxEcs;
            GetECS(out mxEcs);
            //clone occ instances
            foreach (var asmOccInst in asmOccs)
            {
                var cloneOccInst = asmOccInst.DbEntity.Clone() as McDbEntity;
                if (cloneOccInst == null)
                {
                    continue;
                }
                var occInst = cloneOccInst.Entity as KmAsmOccInst;
                if (occInst == null)
                {
                    continue;
                }
                occInst.DbEntity.Visibility = 0;
                ((McDbObject)occInst.DbEntity).AddToCurrentDocument();
                occInst.DbEntity.Transform(Matrix3d.Identity);
                if (occInst.DbEntity.DocumentID.IsNull)
                {
                    continue;
                }
                try
                {
                    bool declaredBefore = false;
                    if (!_copyToAnotherGrp_copyAsmOccInst(this,
                                                          asmOccInst,
                                                          occInst,
                                                          new Dictionary<McObjectId, McObjectId>(),
                                                          true, ref mxEcs, ref declaredBefore, null))
                    {
                        continue;
                    }
                }
                catch
                {
                    continue;
                }
                // Clones are moved from the view position back to the origin by the inverse
                // displacement; for example, a view point of (200,100) moves each copy by
                // (−200,−100).
                var mxInOrigin = Matrix3d.Displacement(ptAtView_dcs.GetAsVector());
                var mxInOriginInv = mxInOrigin.Inverse();
                occInst.DbEntity.Transform(mxInOriginInv);
                occInst.SetIncludeInSpecification(false);
                if (occInst.DbEntity.IsModified)
                {
                    occInst.DbEntity.Update();
                }
                SetMeasureScaleForObj(occInst.ID);

                if (bNeedCutGeoms)
                {
                    CutGeomsFromObjs(occInst.DbEntity, cutter, lstClonedGeom, contourFrame);
                }

                lstClonedObjectsIds.Add(occInst.DbEntity.ID);
            }
            bool bDefine = true;
            foreach (McObjectId objId in lstOtherIds)
            {
                if (bDefine)
                {
                    var ent = objId.GetObjectOfType<McDbEntity>();
                    if (ent != null)
                    {
                        var oCloneEnt = ent.Clone() as McDbEntity;
                        if (oCloneEnt != null)
                        {
                            var entCopy = oCloneEnt.Entity;
                            if (entCopy != null)
                            {
                                entCopy.DbEntity.Visibility = 0;
                                ((McDbObject)entCopy.DbEntity).AddToCurrentDocument();
                                var entCopyCd = oCloneEnt.ID.GetObjectOfType<McCdEntity>();
                                if (entCopyCd != null)
                                {
                                    // These copies draw one step behind the joint and are drawn
                                    // overlaid.
                                    entCopyCd.ZOrder = (ZOrder - 1);
                                    entCopyCd.OverlayOptions = Pelvira.Constants.ObjectOverlays.OverlayOptionsEnum.DrawOverlaid;
                                    entCopy.DbEntity.Update();
                                }
                                entCopy.DbEntity.Transform(Matrix3d.Identity);
                                if (entCopy.DbEntity.DocumentID.IsNull)
                                {
                                    continue;
                                }
                                // Mapped through the joint ECS, then moved back from the view
                                // position to the origin.
                                entCopy.DbEntity.Transform(mxEcs);
                                Matrix3d mxInOrigin = Matrix3d.Displacement(ptAtView_dcs.GetAsVector());
                                Matrix3d mxInOriginInv = mxInOrigin.Inverse();
                                entCopy.DbEntity.Transform(mxInOriginInv);
                                if (entCopy.DbEntity.IsModified)
                                {
                                    entCopy.DbEntity.Update();
                                }
                                if (entCopy is McSpdsGridRect tmpGrid)
                                {
                                    // A grid rectangle is refitted to the frame.
                                    RebuildSpdsGrid(tmpGrid, contourFrame);
                                }
                                SetMeasureScaleForObj(oCloneEnt.ID);

                                if (bNeedCutGeoms)
                                {
                                    CutGeomsFromObjs(entCopy.DbEntity, cutter, lstClonedGeom, contourFrame);
                                }

                                lstClonedObjectsIds.Add(entCopy.DbEntity.ID);

                                if (entCopyCd is McParametricObject)
                                {
                                    McParametricObject oPObj = ((McParametricObject)entCopyCd);
                                    oPObj.RfSetUseInSpecification(false);
                                }
                            }
                        }
                    }
                }
            }

            // Assigned through the properties, which call TryModify; the frame becomes the one the
            // geometry was cut against.
            ClonedObjectsIds = lstClonedObjectsIds;
            OriginObjectsGraphics = lstClonedGeom;
            Frame = contourFrame;
            SetScaleAllObjsIns();
            return true;
        }

        // перестроить сгенерированные объекты по исходным объектам
        public bool RebuildClonedObjects()
        {
            return RebuildClonedObjects_2_0();
        }

        #endregion Place operation

        /// <summary>
        /// Erases every break symbol and forgets them all; TypeBreaks calls this for non-Linear
        /// shapes.
        /// </summary>
        private void RemoveBreaks()
        { 
            foreach (var id in BreakObjectsIds.Keys)
            {
                McDbEntity dbBreak = id.GetObjectOfType<McDbEntity>();
                if (dbBreak != null)
                {
                    dbBreak.Erase();
                }
            }
            m_mapBreakId2SegIdx.Clear();
        }

        /// <summary>
        /// Shows each clone and rebuilds its mark notes. For Linear frames it also decides which
        /// sides the clones cross, creates one break symbol per such side trimmed by
        /// GetPointsForBreaks, and records the matching frame segment. The cut graphics list is
        /// emptied, so OnDraw then draws only the frame.
        /// </summary>
        public bool RebuildBreaks(Matrix3d tfm)
        {
            if (!TryModify())
            {
                return false;
            }
            m_listOriginGraphics.Clear();
            m_mapBreakId2SegIdx.Clear();
            HashSet<KmBreakSideType> sidesNeedBreaks = new HashSet<KmBreakSideType>();
            Dictionary<KmBreakSideType, BoundBlock> dictSideBound = new Dictionary<KmBreakSideType, BoundBlock>();
            Dictionary<KmBreakSideType, List<Point3d>> dictSideClonedPnts_wcs = new Dictionary<KmBreakSideType, List<Point3d>>();
            Vector3d axX = Vector3d.XAxis;
            Vector3d axY = Vector3d.YAxis;
            // Half-size of the frame is bound × view scale ÷ measure scale; for example, 50 × 1 ÷
            // 2 = 25 gives corners at ±25 around the base point.
            double dSizeRect = m_rBoundSize * m_rViewScale;
            dSizeRect *= (1.0 / m_dMeasScale);
            Point3d ptBase = m_DefPt_dcs;
            Point3d ptLL2d = ptBase - (axX * dSizeRect) - (axY * dSizeRect);
            Point3d ptLR2d = ptLL2d + (axX * dSizeRect * 2);
            Point3d ptTR2d = ptLR2d + (axY * dSizeRect * 2);
            Point3d ptTL2d = ptTR2d - (axX * dSizeRect * 2);
            // Each side has a band of width dSizeRect just outside it; for example, base (0,0) and
            // size 10 give a kXplus band from (10,−10) to (20,10).
            dictSideBound.Add(KmBreakSideType.kXplus, new BoundBlock(ptLR2d, axX * dSizeRect, axY * dSizeRect * 2.0, Vector3d.Identity));
            dictSideBound.Add(KmBreakSideType.kXminus, new BoundBlock(ptLL2d, -axX * dSizeRect, axY * dSizeRect * 2.0, Vector3d.Identity));
            dictSideBound.Add(KmBreakSideType.kYplus, new BoundBlock(ptTL2d, axX * dSizeRect * 2.0, axY * dSizeRect, Vector3d.Identity));
            dictSideBound.Add(KmBreakSideType.kYminus, new BoundBlock(ptLL2d, axX * dSizeRect * 2.0, -axY * dSizeRect, Vector3d.Identity));
            // Every clone is made visible again here, since RebuildClonedObjects_2_0 leaves them
            // hidden.
            foreach (McObjectId id in m_listClonedObjectsIds)
            {
                McObject oCloneObj = id.GetObject();
                if (oCloneObj == null) { continue; }
                // плиту заново строим                
                KmPlateInstance plateInst = oCloneObj as KmPlateInstance;
                if (plateInst != null)
                {
                    plateInst.TryModify();
                    plateInst.DbEntity.Visibility = 1;
                    // Строки маркировки плиты
                    if (KmObject.KmMarkNoteType.kNone != plateInst.MarkNoteType)
                    {
                        plateInst.RebuildMarkNote();
                    }
                }
                KmObjectInstance instObj = oCloneObj as KmObjectInstance;
                if (null != instObj)
                {
                    instObj.TryModify();
                    instObj.DbEntity.Visibility = 1;
                    instObj.RebuildMarkNote();
                }
                var asmOccInstance = oCloneObj as KmAsmOccInst;
                if (asmOccInstance != null)
                {
                    asmOccInstance.TryModify();
                    asmOccInstance.DbEntity.Visibility = 1;
                    if (asmOccInstance.IsMarkNote)
                    {
                        asmOccInstance.RebuildMarkNote();
                    }
                }
                KmPileInst pileInst = oCloneObj as KmPileInst;
                if (pileInst != null)
                {
                    pileInst.TryModify();
                    pileInst.DbEntity.Visibility = 1;
                    if (pileInst.MarkNoteType != KmPileInst.PileMarkNoteType.None)
                    {
                        // Piles with a text-only note get the position note text set through their
                        // property; other piles rebuild their note.
                        if (KmPileInst.PileMarkNoteType.OnlyTextNote == pileInst.MarkNoteType)
                        {
                            object tmp = null;
                            pileInst.SetPropertyValue("pe_noteT", Strings.PilePosNote, ref tmp);
                        }
                        else
                        {
                            pileInst.RebuildMarkNote(null);
                        }
                    }
                }
                RfBarInstance barInst = oCloneObj as RfBarInstance;
                RfGridInstance gridInst = oCloneObj as RfGridInstance;
                RfAreaInstance areaInst = oCloneObj as RfAreaInstance;
                if (barInst != null)
                {
                    barInst.TryModify();
                    barInst.DbEntity.Visibility = 1;
                    if (!barInst.MarkNoteID.IsNull)
                    {
                        barInst.RebuildMarkNote();
                    }
                }
                if (gridInst != null)
                {
                    gridInst.TryModify();
                    gridInst.DbEntity.Visibility = 1;
                    gridInst.RebuildMarkNotes();
                }
                if (areaInst != null)
                {
                    areaInst.TryModify();
                    areaInst.DbEntity.Visibility = 1;
                    areaInst.RebuildMarkNotes();
                }
                McDbEntity cloneEnt = null;
                // Clones of other kinds become visible only if they are currently hidden.
                if (null == instObj && null == plateInst && null == asmOccInstance)
                {
                    cloneEnt = id.GetObjectOfType<McDbEntity>();
                    if (cloneEnt == null)
                        continue;
                    if (KmUtil.Equ(cloneEnt.Visibility, 0))
                    {
                        cloneEnt.Entity.TryModify();
                        cloneEnt.Visibility = 1;
                    }
                }
                // A side is tested only until some clone crosses it, and grid rectangles never
                // trigger breaks.
                if (JointTypeBreaks.Linear == m_breaksType
                && sidesNeedBreaks.Count != dictSideBound.Count
                && !(oCloneObj is McSpdsGridRect))
                {
                    foreach (KmBreakSideType sideNeedBreak in dictSideBound.Keys)
                    {
                        if (sidesNeedBreaks.Contains(sideNeedBreak))
                        {
                            continue;
                        }
                        BoundBlock oCloneBound = null;
                        if (null != instObj)
                        {
                            oCloneBound = instObj.DbEntity.BoundingBox;
                        }
                        else if (plateInst != null)
                        {
                            oCloneBound = plateInst.DbEntity.BoundingBox;
                        }
                        else if (asmOccInstance != null)
                        {
                            oCloneBound = asmOccInstance.DbEntity.BoundingBox;
                        }
                        else if (cloneEnt != null)
                        {
                            oCloneBound = cloneEnt.BoundingBox;
                        }
                        else
                        {
                            continue;
                        }
                        BoundBlock bndOrtho = oCloneBound.MakeOrthogonal();
                        BoundBlock bndRefernce = dictSideBound[sideNeedBreak];
                        // If the clone's orthogonal bounds overlap the band in the XOY plane, that
                        // side is flagged.
                        if (!bndOrtho.IsDisjoint_XOY(bndRefernce, KmUtil.dTol))
                        {
                            sidesNeedBreaks.Add(sideNeedBreak);
                            List<Point3d> lstClonedPnts = null;
                            if (!dictSideClonedPnts_wcs.TryGetValue(sideNeedBreak, out lstClonedPnts))
                            {
                                lstClonedPnts = new List<Point3d>();
                                lstClonedPnts.AddRange(oCloneBound.Get2dCorners());
                                dictSideClonedPnts_wcs[sideNeedBreak] = lstClonedPnts;
                            }
                            else
                            {
                                lstClonedPnts.AddRange(oCloneBound.Get2dCorners());
                            }
                        }
                    }
                }
            }
            List<Point3d> lstPnts_Frame_wcs = new List<Point3d>();
            var pntsFrame = m_polyFrame.Points;
            for (int i = 0; i < pntsFrame.Count; i++)
            {
                lstPnts_Frame_wcs.Add(pntsFrame[i].TransformBy(m_Tfm));
            }
            // For a closed frame the first point is repeated, so the last edge is also checked.
            if (m_polyFrame.IsClosed())
            {
                lstPnts_Frame_wcs.Add(lstPnts_Frame_wcs[0]);
            }
            // Forming breaks
            foreach (KmBreakSideType kmBreakSideType in sidesNeedBreaks)
            {
                Vector3d axDirectionOut_wcs;
                Point3d ptSide0_wcs, ptSide1_wcs;
                if (kmBreakSideType == KmBreakSideType.kXplus)
                {
                    axDirectionOut_wcs = axX;
                    ptSide0_wcs = ptLR2d;
                    ptSide1_wcs = ptTR2d;
                }
                else if (kmBreakSideType == KmBreakSideType.kXminus)
                {
                    axDirectionOut_wcs = -axX;
                    ptSide0_wcs = ptLL2d;
                    ptSide1_wcs = ptTL2d;
                }
                else if (kmBreakSideType == KmBreakSideType.kYplus)
                {
                    axDirectionOut_wcs = axY;
                    ptSide0_wcs = ptTL2d;
                    ptSide1_wcs = ptTR2d;
                }
                else if (kmBreakSideType == KmBreakSideType.kYminus)
                {
                    axDirectionOut_wcs = -axY;
                    ptSide0_wcs = ptLL2d;
                    ptSide1_wcs = ptLR2d;
                }
                else
                {
                    continue;
                }
                int iSegIdx = -1;
                // Finds the frame edge joining the side's two corners, in either direction; the
                // index is -1 if there is none, for example after a vertex was added on that side.
                for (int i = 0; i < lstPnts_Frame_wcs.Count - 1; i++)
                {
                    if ((ptSide0_wcs.IsEqualTo(lstPnts_Frame_wcs[i], KmUtil.Tol) && ptSide1_wcs.IsEqualTo(lstPnts_Frame_wcs[i+1], KmUtil.Tol))
                     || (ptSide1_wcs.IsEqualTo(lstPnts_Frame_wcs[i], KmUtil.Tol) && ptSide0_wcs.IsEqualTo(lstPnts_Frame_wcs[i+1], KmUtil.Tol)))
                    {
                        iSegIdx = i;
                        break;
                    }
                }
                Point3d ptBreakS_wcs;
                Point3d ptBreakT_wcs;
                GetPointsForBreaks(ptSide0_wcs, ptSide1_wcs, out ptBreakS_wcs, out ptBreakT_wcs);
                CalvoNiaBreak breakObj = new CalvoNiaBreak();
                breakObj.BreakType = CalvoNiaBreak.BreakTypes.btOffset;
                breakObj.StartPoint = ptBreakS_wcs;
                breakObj.EndPoint = ptBreakT_wcs;
                Point3d ptWcs = ptBreakS_wcs + ((ptBreakT_wcs - ptBreakS_wcs) * 0.5);
                double dOffsetVal = 0;
                breakObj.ClipZonePoint = ptWcs + (axDirectionOut_wcs * dOffsetVal);
                breakObj.OffsetType = CalvoNiaBreak.OffsetTypes.otOffsetFromManyClips;
                breakObj.Offset = 0.0;
                breakObj.DbEntity.AddToCurrentDocument();
                breakObj.DbEntity.Scale = ObjectScale;
                // Each break ID is recorded with its segment index, ready for OnUpdate.
                m_mapBreakId2SegIdx[breakObj.ID] = iSegIdx;
            }
            return true;
        }

        /// <summary>
        /// Trims a side to the extent of the clone geometry that crosses it. Ends lying inside any
        /// clone's bounds keep their position; the other ends move to the nearest crossing of the
        /// side with the bounds of the geometry cut to a strip around the side. If nothing crosses,
        /// or both ends collapse to one point, the full side is kept.
        /// </summary>
        private void GetPointsForBreaks(Point3d ptS, Point3d ptE, out Point3d breakPtS, out Point3d breakPtE)
        {
            breakPtS = ptS;
            breakPtE = ptE;
            bool breakNearStart = true;
            bool breakNearEnd = true;
            Vector3d vecDirOutOrtho = (ptE - ptS).GetNormal().GetPerpendicularVector();
            // A zero-length side has no direction, so the side is returned as it is.
            if (vecDirOutOrtho.IsZeroLength())
            {
                return;
            }
            List<EntityGeometry> lstBeforeCutGeoms = new List<EntityGeometry>();
            foreach (McObjectId id in m_listClonedObjectsIds)
            {
                var regObject = id.GetObjectOfType<McOverlappedBase>();
                if (regObject != null)
                {
                    Matrix3d mxEcs;
                    regObject.GetECS(out mxEcs);
                    foreach (EntityGeometry geom in regObject.BeforeCutGeometry)
                    {
                        geom.TransformBy(mxEcs);
                        lstBeforeCutGeoms.Add(geom);
                    }
                    if (regObject.DbEntity.BoundingBox.Contains(ptS))
                    {
                        breakNearStart = false;
                    }
                    if (regObject.DbEntity.BoundingBox.Contains(ptE))
                    {
                        breakNearEnd = false;
                    }
                }
            }
            if (!breakNearStart && !breakNearEnd)
            {
                return;
            }
            // Strip around the side, offset both ways by the perpendicular vector.
            Polyline3d polygon = new Polyline3d();
            polygon.Vertices.AddVertex(ptS + vecDirOutOrtho);
            polygon.Vertices.AddVertex(ptE + vecDirOutOrtho);
            polygon.Vertices.AddVertex(ptE - vecDirOutOrtho);
            polygon.Vertices.AddVertex(ptS - vecDirOutOrtho);
            polygon.SetClosed(true);
            McCutter cutter = new McCutter(new CutterParameters() { CreateOutside = false, CreateInside = true });
            if (cutter.Cut(lstBeforeCutGeoms, new EntityGeometry(polygon)) == hresult.s_Ok)
            {
                BoundBlock bnd = KmUtil.GetOrthoBounds(new List<EntityGeometry>(cutter.GetInnerGeometry()), false);
                Polyline3d brkBndSqrt = Polyline3d.CreateRectangle(bnd.MinPoint, bnd.MaxPoint);
                LineSeg3d line = new LineSeg3d(ptS, ptE);
                List<Point3d> intersPnts;
                // At least two crossings are needed, and the crossing nearer to each free end
                // becomes that end of the break.
                if (brkBndSqrt.IntersectWith(line, out intersPnts, KmUtil.Tol) && intersPnts.Count > 1)
                {
                    if (breakNearStart)
                    {
                        if (FLT(ptS.DistanceTo(intersPnts[0]), ptS.DistanceTo(intersPnts[1])))
                        {
                            breakPtS = intersPnts[0];
                        }
                        else
                        {
                            breakPtS = intersPnts[1];
                        }
                    }
                    if (breakNearEnd)
                    {
                        if (FLT(ptE.DistanceTo(intersPnts[0]), ptE.DistanceTo(intersPnts[1])))
                        {
                            breakPtE = intersPnts[0];
                        }
                        else
                        {
                            breakPtE = intersPnts[1];
                        }
                    }
                }
                // A degenerate span falls back to the full side.
                if (breakPtS.IsEqualTo(breakPtE))
                {
                    breakPtS = ptS;
                    breakPtE = ptE;
                }
            }
        }

        /// <summary>
        /// The helpers below keep sorted index lists under FreeIndices and UsedIndices on the
        /// project joints data node; indices below 1 are rejected.
        /// </summary>
        private bool AddIndex2FreeSet(int index)
        {
            return AddIndex2Set(index, "FreeIndices");
        }

        /// <summary>
        /// Returns the stored local index, bypassing KmJoint.
        /// </summary>
        public int __GetOldIdx_from_converTo_4_0()
        {
            return m_index;
        }

        /// <summary>
        /// Converts old note knots into KmJointMark objects. Each mark gets a new note knot showing
        /// the JointIndex stored on the project node, and the old knot is erased. It does nothing
        /// when there are no knots but marks already exist.
        /// </summary>
        public void __ChangeNotKnoteForJointMark_converTo_4_0()
        {
            if (m_listKnotIds.Count < 1
            &&  m_jointMarkIds.Count > 0)
            {
                return;
            }
            foreach (var id in m_listKnotIds)
            {
                if(!id.IsNull)
                {
                    if (id.GetObjectOfType<McNoteKnot>() is {} oldNoteKnot)
                    {
                        KmViewInstance tmpView = null;
                        // The host view is the first reactor that is a view but not a joint.
                        foreach (var reaId in oldNoteKnot.DbEntity.GetReactors())
                        {
                            if (!reaId.IsNull)
                            {
                                var tmpEnt = reaId.GetObjectOfType<McEntity>();
                                if (tmpEnt != null && tmpEnt is KmViewInstance && !(tmpEnt is KmJointInstance))
                                {
                                    tmpView = tmpEnt as KmViewInstance;
                                    break;
                                }
                            }
                        }
                        KmJointMark oMark = new KmJointMark();
                        // Needs the mark to be in a document and a KmJoint that has a project
                        // node.
                        if ((!oMark.DbEntity.DocumentID.IsNull || oMark.DbEntity.AddToCurrentDocument())
                        && KmJ is {} kmJ && kmJ.PrjNode is { } prjNode)
                        {
                            oMark.__SetJointNodeGuid(prjNode.ID.ToGuid());
                            oMark.JointInsID = ID;
                            this.AddJointMarker(oMark.ID, false);
                            if (tmpView != null)
                            {
                                oMark.HostViewID = tmpView.ID;
                            }
                            // The layer name comes from parameter 30007, empty by default.
                            oMark.DbEntity.Layer = RfUtil.GetPMStringParamOrDefault(30007, "");
                            Point3d curPt_dcs = oldNoteKnot.Center;
                            Matrix3d tfm = Matrix3d.Displacement(curPt_dcs.GetAsVector());
                            oMark.DbEntity.Transform(tfm);
                            if (tmpView != null)
                            {
                                tmpView.ReferenceDesignObject(oMark.ID, true);
                            }
                            McNoteKnot oNoteKnot = new McNoteKnot();
                            double dScalePt = oMark.DbEntity.Scale;
                            oNoteKnot.Center = curPt_dcs;
                            // Rack and radius scale with the mark; with scale 2 the rack sits 12
                            // units right of and 12 units above the centre, and both radii are 9.
                            oNoteKnot.Rack = curPt_dcs + Vector3d.XAxis * 3 * dScalePt * 2 + Vector3d.YAxis * 3 * dScalePt * 2;
                            oNoteKnot.XRadius = oNoteKnot.YRadius = 3 * dScalePt * 1.5;
                            int iOldNumber = (int)prjNode.ObjectProperties.GetValueEx("JointIndex", 0);
                            oNoteKnot.Knot = iOldNumber.ToString();
                            oMark.NoteKnotID = oNoteKnot.ID;
                            oNoteKnot.DbEntity.AddReactor(oMark.ID, true);
                            oMark.__SetNoteKnote(true);
                            if(oNoteKnot.DbEntity.AddToCurrentDocument() && tmpView != null)
                            {
                                tmpView.ReferenceDesignObject(oNoteKnot.ID, true);
                            }
                            oldNoteKnot.DbEntity.Erase();
                            this.DbEntity.AddReactor(oMark.ID, true);
                        }
                    }
                }
            }
        }

        private bool AddIndex2UsedSet(int index)
        {
            return AddIndex2Set(index, "UsedIndices");
        }

        private bool IsIndexInFreeSet(int index)
        {
            return IsIndexInSet(index, "FreeIndices");
        }

        private bool IsIndexInUsedSet(int index)
        {
            return IsIndexInSet(index, "UsedIndices");
        }

        /// <summary>
        /// Adds an index to the named list on the project node and keeps the list sorted, rejecting
        /// duplicates; for example, [2,5] with 3 becomes [2,3,5].
        /// </summary>
        private bool AddIndex2Set(int index, string sSetKey)
        {
            if (!IsProjectOk)
            {
                return false;
            }
            if (index < 1)
            {
                return false;
            }
            McPrjNode prjNode = KmProject.GetCurrent().GetRootJointsDataNode();
            List<int> lstIndices = (List<int>)prjNode.ObjectProperties.GetValueEx(sSetKey, new List<int>());
            if (lstIndices.Contains(index))
            {
                return false;
            }
            lstIndices.Add(index);
            if (lstIndices.Count > 1)
            {
                lstIndices.Sort();
            }
            prjNode.ObjectProperties[sSetKey] = lstIndices;
            return true;
        }

        private bool IsIndexInSet(int index, string sSetKey)
        {
            if (!IsProjectOk)
            {
                return false;
            }
            if (index < 1)
            {
                return false;
            }
            McPrjNode prjNode = KmProject.GetCurrent().GetRootJointsDataNode();
            List<int> lstIndices = (List<int>)prjNode.ObjectProperties.GetValueEx(sSetKey, new List<int>());
            if (lstIndices.Contains(index))
            {
                return true;
            }
            return false;
        }

        private bool RemoveIndexFromFreeSet(int index)
        {
            return RemoveIndexFromSet(index, "FreeIndices");
        }

        private bool RemoveIndexFromUsedSet(int index)
        {
            return RemoveIndexFromSet(index, "UsedIndices");
        }

        /// <summary>
        /// Removes an index and writes the list back; returns false if the index is absent.
        /// </summary>
        private bool RemoveIndexFromSet(int index, string sSetKey)
        {
            if (!IsProjectOk)
            {
                return false;
            }
            if (index < 1)
            {
                return false;
            }
            McPrjNode prjNode = KmProject.GetCurrent().GetRootJointsDataNode();
            var lstIndices = (List<int>)prjNode.ObjectProperties.GetValueEx(sSetKey, new List<int>());
            if (!lstIndices.Remove(index))
            {
                return false;
            }
            if (lstIndices.Count > 1)
            {
                lstIndices.Sort();
            }
            prjNode.ObjectProperties[sSetKey] = lstIndices;
            return true;
        }

        /// <summary>
        /// Bounds come from the frame only, not from the clones.
        /// </summary>
        public override BoundBlock GetBound()
        {
            return m_polyFrame.boundBlock();
        }

        /// <summary>
        /// Builds a new outline in local coordinates, for the given shape, around the base point; a
        /// measure scale of zero or below falls back to the stored one. The half-size is BoundSize
        /// × ViewScale (when ViewScale is above 0) ÷ measure scale.
        /// </summary>
        public Polyline3d GetFrameWithMeasureScale(double dMeasureScale, JointTypeBreaks typeBreaks)
        {
            if (FLE(dMeasureScale, 0.0, KmUtil.dTol))
            {
                dMeasureScale = m_dMeasScale;
            }
            Matrix3d eMx;
            GetECS(out eMx);
            Matrix3d eMxInv;
            eMxInv = eMx.Inverse();
            Vector3d vecView, vecUp;
            GetViewDirs_dcs(out vecView, out vecUp);
            Polyline3d plFrame = new Polyline3d();
            double dSizeRect = m_rBoundSize;
            if (FGT(m_rViewScale, 0.0))
            {
                dSizeRect *= m_rViewScale;
            }
            if (FGT(dMeasureScale, 0.0))
            {
                dSizeRect *= (1.0 / dMeasureScale);
            }
            Point3d basePt_dcs = m_DefPt_dcs.TransformBy(eMxInv);
            // Square with sides of 2·half-size along the view directions, starting at the
            // lower-left corner and closed; for example, half-size 25 spans −25 to 25.
            if (typeBreaks == JointTypeBreaks.Linear)
            {
                Point3d ptBasePlRect = basePt_dcs - (vecView * dSizeRect) - (vecUp * dSizeRect);
                Point3d ptSide0 = ptBasePlRect + (vecView * dSizeRect * 2);
                Point3d ptSide1 = ptSide0 + (vecUp * dSizeRect * 2);
                Point3d ptSide2 = ptSide1 - (vecView * dSizeRect * 2);
                plFrame.Points.Add(ptBasePlRect);
                plFrame.Points.Add(ptSide0);
                plFrame.Points.Add(ptSide1);
                plFrame.Points.Add(ptSide2);
                plFrame.SetClosed(true);
            }
            else if (typeBreaks == JointTypeBreaks.Round)
            {
                // Circle with a radius equal to the half-size.
                plFrame.AddGeometry(new CircArc3d(basePt_dcs, Vector3d.ZAxis, Vector3d.XAxis, dSizeRect, 0, 2 * System.Math.PI));
                plFrame.SetClosed(true);
            }
            else if (typeBreaks == JointTypeBreaks.RoundedSquare)
            {
                // Eight vertices within ±half-size: the middle half of each side is straight, and
                // bulged segments form the corners. For example, half-size 20 gives straight
                // pieces from −10 to 10 on each side and a corner joining (−10,20) to (−20,10).
                Vector3d vecSize0 = Vector3d.XAxis * dSizeRect;
                Vector3d vecSize1 = Vector3d.YAxis * dSizeRect;
                Vector3d vecHalfSize0 = vecSize0 / 2;
                Vector3d vecHalfSize1 = vecSize1 / 2;

                double bulgeValue = 0.414214; // tan(22.5°)

                plFrame.Vertices.AddVertex(basePt_dcs - vecHalfSize0 + vecSize1, bulgeValue);
                plFrame.Vertices.AddVertex(basePt_dcs - vecSize0 + vecHalfSize1);
                plFrame.Vertices.AddVertex(basePt_dcs - vecSize0 - vecHalfSize1, bulgeValue);
                plFrame.Vertices.AddVertex(basePt_dcs - vecHalfSize0 - vecSize1);
                plFrame.Vertices.AddVertex(basePt_dcs + vecHalfSize0 - vecSize1, bulgeValue);
                plFrame.Vertices.AddVertex(basePt_dcs + vecSize0 - vecHalfSize1);
                plFrame.Vertices.AddVertex(basePt_dcs + vecSize0 + vecHalfSize1, bulgeValue);
                plFrame.Vertices.AddVertex(basePt_dcs + vecHalfSize0 + vecSize1);
                plFrame.SetClosed(true);
            }
            return plFrame;
        }

        /// <summary>
        /// The frame is the joint's only area contour.
        /// </summary>
        public List<Polyline3d> GetArea()
        {
            return new List<Polyline3d>() { m_polyFrame };
        }

        /// <summary>
        /// Clones and appended objects; break symbols are not included.
        /// </summary>
        public List<McObjectId> GetInsideObjects()
        {
            List<McObjectId> result = new List<McObjectId>();
            result.AddRange(m_listClonedObjectsIds);
            result.AddRange(m_listAppendedIds);
            return result;
        }

        /// <summary>
        /// Always returns false and changes nothing.
        /// </summary>
        public bool Cut(Polyline3d contour, bool bInside)
        {
            return false;
        }
    }
}
