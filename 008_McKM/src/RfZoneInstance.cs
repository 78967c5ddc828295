/*
 * A custom drawing entity that groups reinforcement objects (bars and distributions) into a zone
 * and draws a gray frame around them. It stores the ids of the objects it contains, and registers
 * itself as a reactor on each one. Moving or rotating the zone applies the same matrix to its own
 * transform and to every contained object. When the last contained object that is still in a
 * document is erased, the zone erases itself. The zone's local coordinate system comes from m_tfm,
 * scaled by the entity's DScale. Its bounding box and drawing are computed in that system.
 * Denomination and Mark are serialized together with the contents list and are exposed as dynamic
 * properties through RfZoneProperties.
 */
using System.Collections.Generic;
using System.Linq;
using McKM;
using Pelvira;
using Pelvira.Constants;
using Pelvira.DatabaseServices;
using Pelvira.CustomObjectBase;
using Pelvira.Geometry;
using Pelvira.Runtime;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.AplicationServices;

namespace McKM
{
    /// <summary>
    /// Объект Рабочий чертеж "Зона арматурных изделий"
    /// </summary>
    [CustomEntity("{ED57D73A-1C82-4148-AFF5-3042C0AD6B1B}", "RfZoneInstance", "McKM.Resources.Strings.resources/ObjInstClsName", Types.Undefined)]
    public class RfZoneInstance : McCustomBase, IMcDynamicProperties
    {
        /// <summary>
        /// Declares how a zone can be positioned, by a base point or by its center. The members
        /// shown here never read this value.
        /// </summary>
        public enum FormationMode : int
        {
            BasePoint = 0,
            Center = 1,
        };
        private const int MAJOR_VERSION = 1;
        private const int MINOR_VERSION = 0;
        /// <summary>
        /// The GeometryChanged bit is set by AddObject and cleared by OnUpdate once dependent
        /// objects have been queued for update.
        /// </summary>
        protected RfStateFlags m_StateFlags;
        /// <summary>
        /// In the code shown this flag is only read, in OnDraw, where it suppresses the
        /// denomination text.
        /// </summary>
        protected bool m_bInPlaceMode;
        /// <summary>
        /// When true, TransformContentsObjects also moves contents that are currently in a group
        /// operation. The rotation grip sets it for the duration of a single transform.
        /// </summary>
        protected bool m_bAllowGroupOperations;
        private RfZoneProperties m_zoneProperties;
        public RfZoneProperties ZoneProperties { get { return m_zoneProperties; } }

        /// <summary>
        /// Неотсортированный список объектов которые содержит зона
        /// </summary>
        protected readonly List<McObjectId> m_listContentsObjectsIds = new List<McObjectId>();

        /// <summary>
        /// Метод возвращает список графических объектов которые содержит зона
        /// </summary>
        public List<McDbEntity> ContentsDbEntities
        {
            // Ids that no longer resolve can give null entries, so callers skip nulls.
            get
            {
                return m_listContentsObjectsIds.Select(id => id.ToDbEnity()).ToList();
            }
        }
        /// <summary>
        /// Метод возвращает список регионов которые содержит зона
        /// </summary>
        public List<RfDistributionInstance> ContentsDistributions
        {
            get
            {
                // Keeps only the ids that resolve to distributions, so bars in the zone are left
                // out of this list.
                return m_listContentsObjectsIds.Select(id => id.GetObjectOfType<RfDistributionInstance>()).Where(rfb => rfb != null).ToList();
            }
        }
        /// <summary>
        /// WorkplaneView in place mode definition
        /// </summary>
        public bool InPlaceMode { get { return m_bInPlaceMode; } }

        /// <summary>
        /// WorkplaneView in place mode definition
        /// </summary>
        public bool AllowGroupOperations { get { return m_bAllowGroupOperations; } }

        /// <summary>
        /// The setter discards SetDenomination's result, so an equal value or a refused TryModify
        /// leaves the field unchanged without any signal.
        /// </summary>
        public string Denomination { get { return m_sDenomination; } set { SetDenomination(value); } }
        private string m_sDenomination = "";

        public string Mark { get { return m_sMark; } set { SetMark(value); } }
        private string m_sMark = "";

        // (!) (2016.11.25) Added new member (m_tfm) to store transformation matrix.
        protected Matrix3d m_tfm = Matrix3d.Identity;

        public RfZoneInstance() : this(CreateObjectFlags.None) { }
        public RfZoneInstance(CreateObjectFlags flags)
        {
            m_zoneProperties = new RfZoneProperties(this);
        }

        public bool ContainsObject(McObjectId id)
        {
            return m_listContentsObjectsIds.Contains(id);
        }

        public bool IsDistributionsSizesEnabled()
        {
            List<RfDistributionInstance> listDistributions = ContentsDistributions;
            // A zone with no distributions reports false. Otherwise it reports true only if every
            // distribution shows its dimensions.
            if (listDistributions.Count == 0) return false;
            foreach (RfDistributionInstance rbr in listDistributions)
            {
                if (!rbr.ShowDimensions) return false;
            }
            return true;
        }


        public RfBarInstance.ViewType GetDistributionsBarsViewType()
        {
            List<RfDistributionInstance> listDistributions = ContentsDistributions;
            // Only the first source bar of each distribution is compared. For example, views A, A,
            // B give Mixed, and so does an empty zone or a distribution without a source bar.
            if (listDistributions.Count == 0) return RfBarInstance.ViewType.Mixed;
            RfBarInstance br1 = listDistributions[0].GetFirstSourceBar();
            if (br1 == null) return RfBarInstance.ViewType.Mixed;
            RfBarInstance.ViewType viewt = br1.View;
            for (int i = 1; i < listDistributions.Count; i++)
            {
                RfBarInstance tmpbr = listDistributions[i].GetFirstSourceBar();
                if (tmpbr == null || tmpbr.View != viewt) return RfBarInstance.ViewType.Mixed;
            }
            return viewt;
        }

        public bool SetContentsObjects(ICollection<McDbEntity> objsColl)
        {
            // Replaces the whole contents. Each object goes through AddObject, so duplicates and
            // unacceptable objects are skipped silently, and the method still returns true even if
            // nothing was added.
            if (objsColl == null) return false;
            if (!TryModify()) return false;
            m_listContentsObjectsIds.Clear();
            foreach (McDbEntity dbObj in objsColl)
            {
                AddObject(dbObj.ID);
            }
            return true;
        }

        public bool AddObject(McObjectId id)
        {
            // The checks run in this order: null id, already contained, acceptable type and
            // document. Only after these pass is the entity modified. The acceptability check can
            // already set the zone as the object's parent.
            if (id.IsNull) return false;
            if (m_listContentsObjectsIds.Contains(id)) return false;
            if (!IsAcceptableObject(id)) return false;
            if (!TryModify()) return false;
            McDbEntity dbEnt = id.ToDbEnity();
            // The reactor makes OnPersistentReactor fire when this object changes or is erased.
            dbEnt.AddReactor(this.ID);
            m_listContentsObjectsIds.Add(id);
            // Marks the geometry as changed so the next OnUpdate queues the dependent objects for
            // update.
            m_StateFlags |= RfStateFlags.GeometryChanged;
            return true;
        }
        private bool IsAcceptableObject(McObjectId id)
        {
            // If object has not been written to the DB yet, it is not acceptable.
            McDbEntity ent = id.ToDbEnity();
            // The object must resolve to an entity in the same document as the zone.
            if (ent == null || ent.DocumentID != (this.DbEntity as McDbEntity).DocumentID) return false;

            // check for obj type
            if (id.IdentifiesObjectOfType<RfBarInstance>())
            {
                RfBarInstance bar = id.GetObjectOfType<RfBarInstance>();
                // A bar is accepted if it already belongs to this zone or if it agrees to take the
                // zone as its parent. Distributions follow the same rule using their zone id. Any
                // other type is rejected.
                if (bar.ParentObjectId == ID) return true;
                else if (bar.SetParentObjectId(ID)) return true;
            }
            else if (id.IdentifiesObjectOfType<RfDistributionInstance>())
            {
                RfDistributionInstance region = id.GetObjectOfType<RfDistributionInstance>();
                if (region.ParentZoneId == ID) return true;
                else if (region.SetZoneId(ID)) return true;
            }
            return false;
        }

        public bool SetShowDistributionsSizes(bool value)
        {
            if (!TryModify()) return false;
            // Applies the value to every distribution in the zone. Bars held directly by the zone
            // are not affected.
            foreach (RfDistributionInstance rbr in ContentsDistributions)
            {
                rbr.ShowDimensions = value;
            }
            return true;
        }

        public bool SetDistributionsBarsViewType(RfBarInstance.ViewType view)
        {
            if (!TryModify()) return false;
            foreach (RfDistributionInstance rbr in ContentsDistributions)
            {
                RfBarInstance tmpbr = rbr.GetFirstSourceBar();
                // Sets the view only on each distribution's first source bar, which is the same
                // bar that GetDistributionsBarsViewType reads.
                if (tmpbr != null) tmpbr.View = view;
            }

            return true;
        }

        public bool SetDenomination(string value)
        {
            if (m_sDenomination == value) return false;
            if (!TryModify()) return false;
            m_sDenomination = value;
            return true;
        }

        public bool SetMark(string value)
        {
            if (m_sMark == value) return false;
            if (!TryModify()) return false;
            m_sMark = value;
            return true;
        }

        public virtual void UpdateDependedObjects(HashSet<McObjectId> hashSet)
        {

        }
        public virtual void UpdateAllDependedObjects()
        {

        }
        public ICollection<RfBarInstance> ExplodeToBars()
        {
            List<RfBarInstance> resultColl = new List<RfBarInstance>();

            foreach (McObjectId id in m_listContentsObjectsIds)
            {
                McDbEntity dbEnt = id.ToDbEnity();
                // Skips ids that do not resolve and entities that are not in a document. A bar
                // adds one new RfBarInstance built from it, and a distribution adds all the bars
                // it explodes into.
                if (dbEnt != null && !dbEnt.DocumentID.IsNull)
                {
                    if (id.IdentifiesObjectOfType<RfBarInstance>())
                    {
                        RfBarInstance selfBar = id.GetObjectOfType<RfBarInstance>();
                        RfBarInstance newBar = new RfBarInstance(selfBar);
                        resultColl.Add(newBar);
                    }
                    else if (id.IdentifiesObjectOfType<RfDistributionInstance>())
                    {
                        RfDistributionInstance reg = id.GetObjectOfType<RfDistributionInstance>();
                        resultColl.AddRange(reg.ExplodeToBars());
                    }
                }
            }
            return resultColl;
        }

        protected BoundBlock GetContentsObjectsLocalBoundBlock()
        {
            //Вычисляет локальный бокс по содержимому зоны
            return GetLocalBoundBlockOfObjects(ContentsDbEntities);
        }

        protected BoundBlock GetLocalBoundBlockOfObject(McDbEntity dbEntity)
        {
            return GetLocalBoundBlockOfObjects(new McDbEntity[] { dbEntity });
        }
        protected BoundBlock GetLocalBoundBlockOfObjects(IEnumerable<McDbEntity> dbEntities)
        {
            List<EntityGeometry> entGeomColl = new List<EntityGeometry>();
            foreach (McDbEntity dbEntity in dbEntities)
            {
                if (dbEntity == null) continue;
                // Each entity is broken into its geometry pieces, which are then moved into the
                // zone's local system before their axis-aligned boxes are merged.
                entGeomColl.AddRange(dbEntity.Explode());
            }

            Matrix3d invECS;
            // The inverse of the ECS maps world coordinates into the zone's local frame, so the
            // merged box is axis-aligned in the zone's own coordinates and not in world
            // coordinates.
            GetInversedECS(out invECS);
            List<BoundBlock> bndBlockColl = new List<BoundBlock>();
            foreach (EntityGeometry entGeom in entGeomColl)
            {
                entGeom.TransformBy(invECS);
                bndBlockColl.Add(entGeom.OrthoBndBlock);
            }
            BoundBlock fullBndBlock = BoundBlock.Merge(bndBlockColl.ToArray(), true);
            return fullBndBlock;
        }

        /// <summary>
        /// Values are written under fixed keys, so the order in which OnMcDeserialization reads
        /// them does not have to match the write order.
        /// </summary>
        public override hresult OnMcSerialization(McSerializationInfo info)
        {
            if (info == null) return hresult.e_InvalidArg;
            info.Add("Major", MAJOR_VERSION);
            info.Add("Minor", MINOR_VERSION);
            info.Add("state", (uint)m_StateFlags);
            info.Add("sDenomination", m_sDenomination);
            info.Add("sMark", m_sMark);
            info.Add("listContentsObjectsIds", m_listContentsObjectsIds.ToArray());
            info.Add("tfmMat", m_tfm);
            return hresult.s_Ok;
        }

        public override hresult OnMcDeserialization(McSerializationInfo info)
        {
            if (info == null) return hresult.e_InvalidArg;
            if (!info.GetValue("Major", out int major)) return hresult.e_Fail;
            if (!info.GetValue("Minor", out int minor)) return hresult.e_Fail;
            // проверка версии
            if (major > MAJOR_VERSION) return hresult.e_Fail;
            // (!) (2016.11.25) Added new member (m_tfm) to store transformation matrix.
            if (!info.GetValue("tfmMat", out m_tfm)) return hresult.e_Fail;
            if (!info.GetValue("sDenomination", out m_sDenomination)) return hresult.e_Fail;
            if (!info.GetValue("sMark", out m_sMark)) return hresult.e_Fail;
            uint stateU;
            if (!info.GetValue("state", out stateU)) return hresult.e_Fail;
            m_StateFlags = (RfStateFlags)stateU;
            McObjectId[] ids;
            if (!info.GetValue("listContentsObjectsIds", out ids)) return hresult.e_Fail;
            // The stored ids replace the current contents. Reactors are not added again here.
            m_listContentsObjectsIds.Clear();
            m_listContentsObjectsIds.AddRange(ids);
            return hresult.s_Ok;
        }

        protected bool InitTfmByPoint(Point3d pt)
        {
            if (!TryModify()) return false;
            // Keeps the existing axes and replaces only the origin, so the zone moves to the point
            // without rotating.
            Point3d oldPt = default;
            Vector3d oldVX = default, oldVY = default, oldVZ = default;
            m_tfm.GetCoordinateSystem(ref oldPt, ref oldVX, ref oldVY, ref oldVZ);
            m_tfm = Matrix3d.SetCoordinateSystem(pt, oldVX, oldVY, oldVZ);
            return true;
        }

        /// <summary>
        /// Always returns true. The inverse is taken of the scaled ECS that GetECS produces.
        /// </summary>
        protected bool GetInversedECS(out Matrix3d tfm)
        {
            Matrix3d ecsTfm;
            GetECS(out ecsTfm);
            tfm = ecsTfm.Inverse();
            return true;
        }

        public override bool GetECS(out Matrix3d tfm)
        {
            tfm = m_tfm;
            // параметр getECS = true не требуется так как
            // чтобы элекменты оставались при масштабе аннотации всегда на одном месте,
            // то в новом объекте экс ставется на точку  m_tfm 
            Point3d pt = default;
            Vector3d vx = default, vy = default, vz = default;
            m_tfm.GetCoordinateSystem(ref pt, ref vx, ref vy, ref vz);
            // Scales about the origin of m_tfm by 1/DScale. For example, with DScale 2 a point 10
            // units along the x axis from the origin maps to 5 units.
            Matrix3d transformByScale = Matrix3d.Scaling(1 / DbEntity.DScale, pt);
            tfm = tfm.PreMultiplyBy(transformByScale);
            return true;
        }

        public override void OnDraw(GeometryBuilder dc)
        {
            if (dc == null || ID.IsNull) return;
            dc.Clear();
            // The text height equals the entity's Scale, and the text is offset from the frame by
            // half of that height.
            double textHeight = DbEntity.Scale;
            BoundBlock boundBlock = GetContentsObjectsLocalBoundBlock();
            Point3d[] corners = boundBlock.Get2dCorners();

            double offsetVal = 10;
            // Pushes the corners outward by 10 units along each axis: corner 3 by (-10, +10),
            // corner 2 by (+10, +10), corner 0 by (-10, -10) and corner 1 by (+10, -10). If the
            // corners run counterclockwise from the lower left, a box from (0,0) to (100,50)
            // becomes (-10,-10) to (110,60).
            Vector3d offsetVector31 = Vector3d.YAxis * offsetVal - Vector3d.XAxis * offsetVal;
            Vector3d offsetVector23 = Vector3d.XAxis * offsetVal + Vector3d.YAxis * offsetVal;
            corners[3] += offsetVector31; corners[2] += offsetVector23;
            corners[0] -= offsetVector23; corners[1] -= offsetVector31;

            double textOffset = textHeight * 0.5;

            Polyline3d poly = new Polyline3d(corners);
            poly.SetClosed(true);
            List<EntityGeometry> geomColl = new List<EntityGeometry>();
            geomColl.Add(new EntityGeometry(poly));
            // NOTE: Если 2d-представление может в будущем измениться, и 
            // зависеть от внутреннего содержимого зоны, то этот код можно убрать
            // а возможности замены текста сохранить в самом объекте - как свойства
            if (!m_bInPlaceMode)
            {
                // The denomination is centered on the midpoint of the edge from corner 3 to corner
                // 2, and raised by half the text height.
                Vector3d v = corners[2] - corners[3];
                Point3d cp = corners[3] + v * 0.5;
                TextGeom dnt = new TextGeom(m_sDenomination,
                                              cp + Vector3d.YAxis * textOffset,
                                              Vector3d.XAxis,
                                              HorizTextAlign.Center, VertTextAlign.Center);
                dnt.Height = textHeight;
                dnt.Width = 0d;
                geomColl.Add(new EntityGeometry(dnt));
            }

            // The fixed label is right-aligned at corner 1 and raised by half the text height.
            Point3d basePt = corners[1];
            TextGeom frontTxt = new TextGeom("Фронтальный *",
                                              basePt + Vector3d.YAxis * textOffset,
                                              Vector3d.XAxis,
                                              HorizTextAlign.Right, VertTextAlign.Center);
            frontTxt.Height = textHeight;
            frontTxt.Width = 0d;
            geomColl.Add(new EntityGeometry(frontTxt));

            for (int i = 0; i < geomColl.Count; i++)
            {
                EntityGeometry egi = geomColl[i];
                dc.Color = System.Drawing.Color.Gray;
                dc.LineWidth = egi.Weight;
                dc.LineType = egi.LineType;
                // Every piece is drawn in gray, and the pieces are numbered from 1 in the order
                // they were added: the frame first, then any text.
                dc.DrawGeometry(egi, i + 1);
            }
        }

        public override void OnPersistentReactor(McDbObject ent, bool erased)
        {
            if (ent == null || ent.ID.IsNull) return;
            if (!erased)
            {
                // A change to a contained object only marks the zone as modified.
                if (m_listContentsObjectsIds.Contains(ent.ID))
                {
                    TryModify();
                }
            }
            else
            {
                // After an erase, the zone stays only while at least one contained entity still
                // resolves and has a document. With an empty contents list the zone erases itself.
                bool bNeedDelete = true;
                foreach (McDbEntity dbEnt in ContentsDbEntities)
                {
                    if (dbEnt == null) continue;
                    if (!dbEnt.DocumentID.IsNull)
                    {
                        bNeedDelete = false;
                        break;
                    }
                }
                if (bNeedDelete)
                    DbEntity.Erase();
            }
        }

        public override void OnTransform(Matrix3d tfm)
        {
            TryModify();
            //transform tfm matrix
            m_tfm = m_tfm.PreMultiplyBy(tfm);
            //transform owned objects
            if (!ID.IsNull)
            {
                KmMain.RegObjectToUpdateAllDependedObjects(ID);
                TransformContentsObjects(tfm);
            }
        }

        protected void TransformContentsObjects(Matrix3d tfm)
        {
            if (ID.IsNull) return; // ignore DefaultInstance
            foreach (McDbEntity dbEnt in ContentsDbEntities)
            {
                if (dbEnt == null) continue;
                // Contents that are in a group operation are skipped unless group operations are
                // allowed, since the group operation is expected to move them itself.
                if (m_bAllowGroupOperations || !McObjectManager.IsInGroupOperation(dbEnt.ID))
                    dbEnt.Transform(tfm);
            }
        }

        public override hresult OnUpdate()
        {
            if ((m_StateFlags & RfStateFlags.GeometryChanged) != 0)
            {
                // Runs once per GeometryChanged set. Clearing the bit afterwards keeps later
                // updates from queuing the dependents again.
                KmMain.RegObjectToUpdateAllDependedObjects(ID);
                TryModify();
                m_StateFlags &= ~(RfStateFlags.GeometryChanged);
            }
            return hresult.s_Ok;
        }

        public override bool GetGripPoints(GripPointsInfo info)
        {
            Point3d ptOrigin = default;
            Matrix3d tfm;
            Vector3d xAxis = default, yAxis = default, zAxis = default;
            GetECS(out tfm);
            tfm.GetCoordinateSystem(ref ptOrigin, ref xAxis, ref yAxis, ref zAxis);
            // The first grip sits at the ECS origin and moves the zone by the drag offset.
            var grip = new McSmartGrip<RfZoneInstance>(ptOrigin);
            grip.MoveGrip = (obj, g, offset) => { obj.OnTransform(Matrix3d.Displacement(offset)); };
            info.AppendGrip(grip);
            // ставим хантл грипп для поворота зоны отн. нази
            var singleRotGrip = new McSmartGrip<RfZoneInstance>(ptOrigin + xAxis.GetNormal() * info.GripGridStep * 10);
            singleRotGrip.Appearance = McBaseGrip.GripAppearance.Rotate;
            singleRotGrip.MoveGrip = (obj, g, offset) =>
            {
                Point3d newPoint = g.Position + offset;
                double angle = xAxis.GetAngleTo(newPoint - ptOrigin, zAxis);
                // Group operations are allowed only while this rotation runs, so contents that are
                // in a group still rotate with the zone. The flag is reset right after.
                obj.m_bAllowGroupOperations = true;
                obj.OnTransform(Matrix3d.Rotation(angle, zAxis, ptOrigin));
                obj.m_bAllowGroupOperations = false;
            };
            info.AppendGrip(singleRotGrip);
            return true;
        }

        public override void OnErase()
        {
        }

        public virtual ICollection<McDynamicProperty> GetProperties(out bool exclusive)
        {
            // Exclusive is always true. The property list is null only when no properties object
            // exists.
            exclusive = true;
            return m_zoneProperties == null ? null : m_zoneProperties.GetProperties();
        }
        public virtual McDynamicProperty GetProperty(string name)
        {
            if (m_zoneProperties == null) return null;
            return m_zoneProperties.GetProperty(name);
        }
    }
}
