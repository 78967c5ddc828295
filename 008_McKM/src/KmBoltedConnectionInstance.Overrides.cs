/*
 * Handles placement, editing, transforms and updates of a bolted connection instance. Placing it
 * creates two joint components, binds the instance to a meta object, a bolted connection and a
 * host view, then sizes the bolt and nuts. Geometry edits go through TryModify, which sets the
 * GeometryChanged state flag. OnUpdate later consumes that flag: it rebuilds the solid body when
 * Is3d is true, or registers dependent objects otherwise, then clears it. Scale, duplicate and
 * transfer events refresh the cached string ID in m__strID and decide whether a transferred object
 * counts as cut or copied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using Pelvira;
using Pelvira.Mc3D;
using Pelvira.Geometry;
using Pelvira.DatabaseServices;
using Pelvira.CustomObjectBase;
using Pelvira.Runtime;
using Pelvira.Objects;
using Pelvira.Projects;

namespace McKM {
    public partial class KmBoltedConnectionInstance : McOverlappedBase, IMcDynamicProperties, IKmGenericObjInst, IKmSolidBodyFeatureBuiltEventReceiver, I3dQueryable, IKmObjectWithSolidBody, IRfDependedObjectsUpdater {

        /// <summary>
        /// Picks a bolt length from the lengths available for the connector and returns -1 when
        /// nothing applies. The thickness is first grown by the nut and washer stack height; if
        /// currentRodLength already exceeds that, -1 is returned. Example: thickness 30 with a
        /// stack of 15 gives 45, and lengths {40, 50, 60} then return 50. rDiameter stays -1 unless
        /// the diameter search below yields a length.
        /// </summary>
        private double GetBoltLengthForThickness(double thickness, bool bGetDiameter, out double rDiameter, double currentRodLength) {
            rDiameter = -1.0;
            // Zero or negative thickness yields -1 before any lookup.
            if (Util.FLE(thickness, 0.0))
                return -1.0;

            thickness += m_bcData.GetNutsAndWashersHeight();
            if (Util.FGT(currentRodLength, thickness))
                return -1.0;

            ConnectorData connector = m_bcData.m_connector;
            List<double> lngList = GetLengthsListForBolt(m_bcData.m_connector);
            if (lngList.Count == 0)
                return -1.0;

            // diaList holds a length, not a diameter: the first listed length above the thickness,
            // or the last one when none exceeds it.
            double diaList = GetFirstGreaterValue(lngList, thickness);
            // Entered when even the last length is not longer than the thickness. With
            // bGetDiameter the search moves on to the diameters after the current one; otherwise
            // the last length in the list is kept.
            if (!Util.FGT(diaList, thickness)) {
                if (bGetDiameter) {                                                  
                    List<double> diaDiffs = GetDiametersListForCurrentComponents(m_bcData);
                    double currentDiam = m_bcData.m_connector.m_rThreadDiameter;     
                    // Only diameters after the current one are tried; if the current diameter is
                    // not in the list, no other diameter is tried and rDiameter stays -1.
                    int diamIdx = diaDiffs.FindIndex(x => Util.FEQ(currentDiam, x));
                    if (diamIdx >= 0) {
                        diamIdx++;
                        // Each later diameter replaces currentDiam. Each one that has lengths
                        // replaces diaList with its first length above the thickness, so both
                        // variables end with values from the last entries visited.
                        for (int i = diamIdx; i < diaDiffs.Count; i++) {
                            currentDiam = diaDiffs[i];
                            lngList = GetLengthsListForBolt(connector.m_iElementId, currentDiam);
                            if (lngList.Count == 0)
                                continue;
                            diaList = GetFirstGreaterValue(lngList, thickness);
                        }
                        // If no length was found, the last length of the most recently fetched
                        // list is used.
                        if (diaList < 0 && lngList.Count > 0)
                            diaList = lngList[lngList.Count - 1];

                        // rDiameter reports the diameter whose list the returned length came from.
                        if (diaList > 0)
                            rDiameter = currentDiam;
                    }
                }
                else {
                    diaList = lngList[lngList.Count - 1];
                }
            }

            // A negative result also clears rDiameter, so the two outputs agree.
            if (diaList < 0) {
                rDiameter = -1.0;
                return -1.0;
            }

            return diaList;
        }

        /// <summary>
        /// Scans in list order and returns the first value strictly greater than thickness by
        /// Util.FGT; if none is greater, the loop ends on the last element, which is returned.
        /// Example: {40, 50, 60} with 45 gives 50, and with 70 gives 60. An empty list gives -1.
        /// </summary>
        private static double GetFirstGreaterValue(List<double> lngList, double thickness) {
            if (lngList.Count == 0)
                return -1.0;

            double result = -1.0;
            for (int i = 0; i < lngList.Count; i++) {
                result = lngList[i];
                if (Util.FGT(result, thickness))
                    break;                    
            }
            return result;
        }

        /// <summary>
        /// Rebases a new transform onto the associated part so that the stored offset keeps only
        /// rotation or mirroring. It fails unless the part transform is available and the Z axes of
        /// both transforms are parallel, in either direction.
        /// </summary>
        private bool RecalcAssocOffsetForMirroringAndRotation(Matrix3d tfm) {
            Matrix3d partTfm;

            if (!m_ippDefData.GetAssocTransform(out partTfm))
                return false;

            Vector3d dirOne = Vector3d.ZAxis.TransformBy(tfm);
            Vector3d dirTwo = Vector3d.ZAxis.TransformBy(partTfm);
            if (!dirOne.IsParallelTo(dirTwo))
                return false;

            Point3d tmpPt = new Point3d();
            Vector3d tmpVecX = new Vector3d(), tmpVecY = new Vector3d(), tmpVecZ = new Vector3d();
            tfm.GetCoordinateSystem(ref tmpPt, ref tmpVecX, ref tmpVecY, ref tmpVecZ);
            // Keeping tfm's axes but using the part's origin removes any translation from the
            // offset computed next.
            tfm = Matrix3d.SetCoordinateSystem(Point3d.Origin.TransformBy(partTfm), tmpVecX, tmpVecY, tmpVecZ);

            Matrix3d inverted = partTfm.Inverse();
            // PreMultiplyBy(inverted) forms inverted * tfm, so partTfm * m_assocOffsetMatrix
            // reproduces the rebased tfm.
            Matrix3d newOffsetTfm = tfm.PreMultiplyBy(inverted);

            // TryModify runs before the field write, so the change is recorded as a geometry
            // change.
            if (!TryModify())
                return false;

            m_assocOffsetMatrix = newOffsetTfm;

            return true;
        }

        /// <summary>
        /// Returns true only when the Z axes are parallel and the X axis turned by a nonzero angle
        /// measured about the new Z; an unchanged X axis counts as no rotation.
        /// </summary>
        private static bool IsRotationAroundZ(Matrix3d newTfm, Matrix3d oldTfm) {
            Vector3d newZ = Vector3d.ZAxis.TransformBy(newTfm);
            Vector3d oldZ = Vector3d.ZAxis.TransformBy(oldTfm);
            if (!newZ.IsParallelTo(oldZ))
                return false;

            Vector3d newX = Vector3d.XAxis.TransformBy(newTfm);
            Vector3d oldX = Vector3d.XAxis.TransformBy(oldTfm);
            if (Util.FEQ(newX.GetAngleTo(oldX, newZ), 0.0))
                return false;

            return true;
        }

        /// <summary>
        /// Uses the first part in the IPP definition data as the reference part.
        /// </summary>
        private bool RecalculateLocalPartMatrix() {
            return RecalculateLocalPartMatrix(m_ippDefData.FirstPartID);
        }

        /// <summary>
        /// Stores the host ECS relative to the part's ECS, so part ECS * m_localPartMatrix gives
        /// the host ECS back. Fails when the ID does not resolve to an entity. The host ECS comes
        /// from GetECS and therefore includes the 1/DScale scaling.
        /// </summary>
        private bool RecalculateLocalPartMatrix(McObjectId PartId) {
            McDbEntity pDbEnt = PartId.GetObjectOfType<McDbEntity>();
            if (pDbEnt == null)
                return false;

            if (!TryModify())
                return false;

            Matrix3d hostTfm;
            GetECS(out hostTfm);
            Matrix3d ecsTfm = pDbEnt.GetEcsTransform();
            Matrix3d inverted = ecsTfm.Inverse();
            m_localPartMatrix = hostTfm.PreMultiplyBy(inverted);

            return true;
        }

        public void SetMarkNoteContent() {

        }

        public List<EntityGeometry> GetEditGeoms() {
            return DbEntity.Explode();
        }

        public void GetGrips(GripPointsInfo info) {
            GetGripPoints(info);
        }

        /// <summary>
        /// _IncludeInSpecInternal is read as three-state: zero means not yet set, positive means
        /// included, negative means excluded. A set value that already matches newVal returns at
        /// once. Otherwise ±1 is stored and, when the project node has a parent, the value is also
        /// written to that parent's boltedConInSpec property. Any exception is swallowed.
        /// </summary>
        public void SetIncludeInSpecification(bool newVal) {
            try {
                int dbVal = _IncludeInSpecInternal;
                if (dbVal != 0 && (dbVal > 0) == newVal)
                    return;

                McInsertionNode prjInsNode = null;
                if (DbEntity.ProjectNode != null)
                    prjInsNode = DbEntity.ProjectNode.Parent;

                // The stored value is updated even when there is no insertion node; _PlaceObject
                // calls this method again once the node exists.
                m__iIncludeInSpec = newVal ? 1 : -1; 
                if (prjInsNode == null)
                    return;
                
                prjInsNode.ObjectProperties["boltedConInSpec"] = newVal;
                return;
            }
            catch { }
        }

        public void SetIsPlaced(bool newVal) {
            return;
        }

        public McDbEntity GetDbEntity() {
            return DbEntity;
        }

        public bool ChangeView(KmViewInstance viewInst) {
            return SetHostView(viewInst);
        }

        /// <summary>
        /// Moves the instance from its current host view into viewInst. It removes the instance
        /// from the old view's list and adds it to the new one. In 3D it takes the host group's
        /// assembly colour. Finally it passes each non-null mark-note label, together with the old
        /// view, to RefDerefDesignObject.
        /// </summary>
        public bool SetHostView(KmViewInstance viewInst) {
            // A null view is accepted only while the object is being copied; both host view IDs
            // are then cleared, with no geometry change flagged.
            if (viewInst == null) {
                if (!KmMain.IsObjectInCopyProcessing(ID))
                    return false;

                TryModify(false);
                m__IdTempHostView = McObjectId.Null;    
                m_IdHostView = McObjectId.Null;             
                return true;
            }

            KmBoltedConnection boltedCon = BoltedConnectionObj;
            KmViewInstance oldHostViewInst = HostViewInst;
            KmView newKmV = viewInst.KmV;
            // Setting the same view again returns early when it has no KmView or its KmView
            // already contains the bolted connection; otherwise the instance is re-registered.
            if (oldHostViewInst != null && oldHostViewInst.ID == viewInst.ID) {
                if (newKmV == null)
                    return true;
                else if (newKmV != null && newKmV.Contains(boltedCon) > 0)
                    return true;
            }

            // A 2D instance cannot be hosted by a 3D view, nor the reverse.
            if (Is3d != viewInst.Is3d)
                return false;

            if (!TryModify(false))
                return false;

            if (oldHostViewInst != null)
                oldHostViewInst.KmV.RemoveKmObjectById(ID, oldHostViewInst);

            m_IdHostView = viewInst.ID;
            if (newKmV != null)
                newKmV.AddKmObjectById(ID);
            KmGroup hostGroup = viewInst.HostKmGroup;
            if (Is3d)
                if (hostGroup != null)
                    DbEntity.Color = hostGroup.AsmColor;

            List<McObjectId> labelIds = m_bcData.GetMarkNotesIds();
            for (int i = 0; i < labelIds.Count; i++) 
                if (!labelIds[i].IsNull)
                    viewInst.RefDerefDesignObject(labelIds[i], oldHostViewInst);

            return true;
        }

        /// <summary>
        /// Each TryModify overload here returns true in every path, and this one flags a geometry
        /// change.
        /// </summary>
        public bool TryModify() {
            TryModify(true);
            return true;
        }

        public bool TryModify(bool bGeomChanged) {
            if (bGeomChanged)
                TryModify((uint)McDbObject.ObjChangesType.Geom);
            else
                TryModify(0u);

            return true;
        }

        /// <summary>
        /// After the base call, a mask with the Geom bit flags the 3D solid as changed, sets
        /// GeometryChanged in m_StateFlags for OnUpdate, and adds the Geom changes flag to the
        /// entity. A zero mask performs only the base modification.
        /// </summary>
        public override void TryModify(uint changesMask) {
            base.TryModify(changesMask);

            bool hasGeomChanded = (changesMask & (uint)McDbObject.ObjChangesType.Geom) != 0;
            if (Is3d && hasGeomChanded)
                m_3dImpl.Extension3d.Cast<Mc3dSolid>().GeomChanged = true;

            if (hasGeomChanded) {
                m_StateFlags |= RfStateFlags.GeometryChanged;
                DbEntity.AddChangesFlags((uint)McDbObject.ObjChangesType.Geom);
            }
         }

        /// <summary>
        /// Flags the geometry change before converting the 3D implementation, so the flag stays set
        /// even if Make2D fails. On success the part IDs are replaced by the same number of null
        /// IDs, the transform is reset to identity and the 2D geometry cache is rebuilt.
        /// </summary>
        public bool Make2D() {
            TryModify(true); 

            if (!m_3dImpl.Make2D())
                return false;

            var emptyIdsList = new List<McObjectId>();
            for (int i = 0; i < m_ippDefData.PartsCount; i++)
                emptyIdsList.Add(McObjectId.Null);

            m_ippDefData.SetPartsIDs(emptyIdsList);
            m_tfm = Matrix3d.Identity;

            Rebuild2dGeometryCache(null);
            return true;
        }

        /// <summary>
        /// Fills solidBody with an upper body, a lower body and, if present, a connector body at
        /// each position of the m_ippDefData grid. Rows come from dimension 0 and columns from
        /// dimension 1, with zero columns treated as one. The same body objects are moved from
        /// position to position rather than rebuilt. Returns false when the result is empty, for
        /// example with zero positions.
        /// </summary>
        public bool BuildSolidBody(SolidBody solidBody) {
            if (solidBody == null)
                return false;

            solidBody.Clear(true);

            int numPoses = m_ippDefData.GetNumPositions(0);
            int numColumns = m_ippDefData.GetNumPositions(1);
            if (numColumns == 0)
                numColumns = 1;

            var simpleBodyCache = m__simpleBodyCache;
            bool bSimple = false; 
            var upperBody = m_bcData.GetUpperSolidBody(simpleBodyCache);
            var lowerBody = m_bcData.GetLowerSolidBody(simpleBodyCache);
            var conBody = m_bcData.GetConnectorSolidBody(simpleBodyCache);
            bool bRes = false;
            var prevTfm = Matrix3d.Identity;
            var prevConTfm = Matrix3d.Identity;
            var prevLowerTfm = Matrix3d.Identity;
            for (int i = 0; i < numPoses; i++) {
                for (int j = 0; j < numColumns; j++) {
                    Matrix3d curTfm;
                    double dpred;
                    m_ippDefData.GetPosition(out curTfm, i, j);
                    m_ippDefData.GetDepth(out dpred, i, j, -1);
                    Point3d pnt = new Point3d();
                    Vector3d vecX = new Vector3d(), vecY = new Vector3d(), vecZ = new Vector3d();
                    curTfm.GetCoordinateSystem(ref pnt, ref vecX, ref vecY, ref vecZ);
                    // Each body keeps the transform of its previous position, so applying the
                    // previous inverse and then the current transform moves it from the last
                    // placement to this one; the previous transform starts as identity.
                    Matrix3d invTfm = prevTfm.Inverse();
                    prevTfm = curTfm;
                    upperBody.TransformBy(invTfm.PreMultiplyBy(curTfm));    
                    if (conBody != null) {
                        // The connector sits half the depth back along the position's Z axis, and
                        // the lower body the full depth back. Example: depth 20 with Z pointing up
                        // puts the upper body at the position origin, the connector 10 below it
                        // and the lower body 20 below it.
                        Matrix3d conTfm = curTfm.PreMultiplyBy(Matrix3d.Displacement(-(vecZ * (dpred * 0.5))));
                        Matrix3d conInv = prevConTfm.Inverse();
                        prevConTfm = conTfm;
                        // This line uses PreMultiplyBy as the other bodies do, so the order of
                        // this composition matches theirs.
                        conBody.TransformBy(conInv.PreMultiplyBy(conTfm)); 
                    }
                    // The displacement is applied after curTfm, so the offset runs along vecZ in
                    // world coordinates.
                    Matrix3d lowerTfm = curTfm.PreMultiplyBy(Matrix3d.Displacement(-(vecZ * dpred)));
                    Matrix3d lowInv = prevLowerTfm.Inverse();
                    prevLowerTfm = lowerTfm;
                    lowerBody.TransformBy(lowInv.PreMultiplyBy(lowerTfm));  

                    if (!bSimple) {
                        bRes |= solidBody.AppendModelFrom(lowerBody);  
                        bRes |= solidBody.AppendModelFrom(upperBody);
                        if (conBody != null)
                            solidBody.AppendModelFrom(conBody);
                    }
                    else {  
                        bRes |= solidBody.AppendModelFrom(upperBody);
                        bRes |= solidBody.AppendModelFrom(lowerBody);
                    }
                }
            }

            if (solidBody.IsEmpty)
                return false;

            // Every feature is tagged with the GUID of the 3D model ID and with its own index in
            // the body.
            var idGuid = m_3dImpl.ModelID.ToGuid();
            var countFeatures = solidBody.NumberOfFeatures;
            for (int i = 0; i < countFeatures; i++) {
                solidBody.SetFeatureUserId(i, idGuid);
                solidBody.SetFeatureUserIdx(i, i);
            }

            return true;
        }

        /// <summary>
        /// Returns the body held by the 3D implementation and builds it only when asked to and the
        /// body is empty; any exception yields null.
        /// </summary>
        public SolidBody GetSolidBody(bool bAlsoBuildIt) {
            try {
                var solidBody = m_3dImpl.GetSolidBody();
                if (bAlsoBuildIt && solidBody.IsEmpty)
                    BuildSolidBody(solidBody);

                return solidBody;
            }
            catch { }
            return null;
        }

        public SolidBody GetSolidBody() {
            return GetSolidBody(false);
        }
        
        public override List<McObjectId> GetDependent() {
            return base.GetDependent();
        }

        /// <summary>
        /// Edits the joint set restored from m_jointSetStream. The first parametric object runs its
        /// own edit, then the set is stored and reloaded into objSetList. Fewer than two objects
        /// afterwards fails, matching the two components created at placement. A successful edit is
        /// applied to the bolted connection data; any other edit result falls back to the base
        /// edit.
        /// </summary>
        public override hresult OnEdit(Point3d pnt, McEntity.EditFlags lFlag) {
            var objSetList = LoadBFObjectsSet(m_jointSetStream);
            if (objSetList.Count == 0)
                return hresult.e_Fail;

            PrepareForEditingJointSetSelection(objSetList);
            hresult objEditRes = objSetList[0].OnEdit();
            StoreAndCleanupJointSetSelection(objSetList[0], ref objSetList);
            if (objSetList.Count < 2)
                return hresult.e_Fail;

            if (objEditRes == hresult.s_Ok) { 
                if (!TryModify())
                    return hresult.e_Fail;

                SetBoltedConnectionData(objSetList);
                return objEditRes;
            }
            return base.OnEdit(pnt, lFlag);
        }

        /// <summary>
        /// Returns m_tfm with a uniform scaling of 1/DScale about its own origin, so the origin
        /// stays in place. Example: DScale 2 halves every axis length around that origin.
        /// </summary>
        public override bool GetECS(out Matrix3d tfm) {
            tfm = m_tfm;

            Point3d pnt = new Point3d();
            Vector3d vecX = new Vector3d(), vecY = new Vector3d(), vecZ = new Vector3d();
            m_tfm.GetCoordinateSystem(ref pnt, ref vecX, ref vecY, ref vecZ);
            Matrix3d scaleMatrix = Matrix3d.Scaling((1 / DbEntity.DScale), pnt);
            tfm = tfm.PreMultiplyBy(scaleMatrix);

            return true;
        }

        /// <summary>
        /// m__bInPlaceMode is true only while _PlaceObject runs.
        /// </summary>
        public override hresult PlaceObject(McEntity.PlaceFlags lInsertType) {
            m__bInPlaceMode = true;
            hresult res = _PlaceObject(lInsertType);
            m__bInPlaceMode = false;
            return res;
        }

        /// <summary>
        /// The placement sequence gathers two component depths and creates the joint interactively.
        /// It applies the joint's data and adds the entity to the document, then sizes the bolt or
        /// sets a default array. Next it chooses nut sizes, binds the instance to a meta object and
        /// host view, runs 2D interactive placement, and finally pushes the
        /// include-in-specification flag. A failed step returns e_Fail.
        /// </summary>
        private hresult _PlaceObject(McEntity.PlaceFlags lInsertType) {
            IppDefinition ippDef = null;
            var linearValues = new List<double>();
            if (Is3d) {    
                IppDefinition.Edit(true, ref ippDef, null, true);
                if (ippDef == null)
                    return hresult.e_Fail;

                for (int i = 0; i < ippDef.PartsIDs.Count; i++) {
                    double rDepth;
                    ippDef.GetDepth(out rDepth, 0, 0, i);
                    linearValues.Add(rDepth);
                }

                if (linearValues.Count == 0)
                    return hresult.e_Fail;

                // A single part is split into two equal depths because the joint is created with
                // two components; for example, depth 30 gives 15 and 15.
                if (linearValues.Count == 1) { 
                    double rValue = linearValues[0] * 0.5;
                    linearValues[0] = rValue;
                    linearValues.Add(rValue);
                }
            } else {
                // In 2D no parts are picked, so both components default to 20, which sum to 40.
                linearValues.Add(20.0); 
                linearValues.Add(20.0);
            }
            
            int numComp = 2; 
            var flexObj = McParametricObject.CreateJointInteractive(linearValues.ToArray(), numComp, false);
            if (flexObj == null)
                return hresult.e_Fail;

            List<McParametricObject> objSetList = null;
            StoreAndCleanupJointSetSelection(flexObj, ref objSetList);

            if (!TryModify())
                return hresult.e_Fail;

            SetBoltedConnectionData(objSetList);
            if (!McObjectManager.Add2Document(DbEntity))
                return hresult.e_Fail;

            if (ippDef != null) {
                SetIppDefinition(ippDef);
                var thickness = GetDepth();
                // The bolt length is recomputed from the picked depth and applied only when a
                // positive length comes back.
                var boltLengh = GetBoltLengthForThickness(thickness, 0.0);
                if (boltLengh > 0)
                    SetLength(boltLengh);
            }
            else {
                var rHeadRad = m_bcData.m_connector.HeadRadius;
                // Reached only in 2D, since a 3D placement without ippDef has already returned.
                // The array receives the summed depths, 40 with the defaults, and three times the
                // head radius.
                SetDefaultRectArrIppDefinition(linearValues.Sum(), rHeadRad * 3); ;
            }

            var numsList = new List<NutData>();
            var minSizesList = new List<double>();
            // Only nuts offering more than one size get an entry, each with the smallest of its
            // sizes after sorting; the two arrays stay index-aligned.
            foreach (var nutData in m_bcData.NutsArr) {
                var sizesList = GetSizesListForCurrentNut(nutData);
                if (sizesList.Count > 1) {
                    sizesList.Sort();
                    numsList.Add(nutData);
                    minSizesList.Add(sizesList[0]);
                }
            }
            SetNutSize(numsList.ToArray(), minSizesList.ToArray());

            if (IntitializeMetaObject() != hresult.s_Ok)
                return hresult.e_Fail;

            if (!Is3d) {
                var placementMode2D = new PlacementMode2D(this);
                placementMode2D.RunMode();
            }

            // Placement fails if the entity is left without a document.
            if (DbEntity.DocumentID.IsNull)
                return hresult.e_Fail;

            // Applied again now that the project node exists, so the flag also reaches the
            // insertion node's properties.
            SetIncludeInSpecification(m__iIncludeInSpec > 0);

            return hresult.s_Ok;
        }

        /// <summary>
        /// Finds a meta bolted connection in the group whose first instance matches bcInst by meta
        /// parameters; meta objects without instances are skipped. Null arguments or no match give
        /// null.
        /// </summary>
        public static KmMetaBoltedConnection TryGetMetaobjectWithSameParams(KmGroup group, KmBoltedConnectionInstance bcInst) {
            if (group == null)
                return null;

            if (bcInst == null)
                return null;

            foreach (KmMetaBoltedConnection metaobj in group.GetContainingMetaBoltedConnections()) {
                List<KmBoltedConnectionInstance> instances = metaobj.GetInstances(false);
                if (instances.Count != 0 && instances[0].IsEqualsByMetaParameters(bcInst))
                    return metaobj;
            }

            return null;
        }

        /// <summary>
        /// Binds the instance into the project structure. It makes sure the entity is in a document
        /// and gets or creates the working view. It then resolves the host group, meta object and
        /// bolted connection, and creates an insertion node if the entity has no project node.
        /// Last, it sets the working view as host. Any failure returns e_Abort.
        /// </summary>
        private hresult IntitializeMetaObject() {
            if (DbEntity.DocumentID.IsNull)
            if (!DbEntity.AddToCurrentDocument())
                return hresult.e_Abort;

            var theProj = KmProject.GetCurrent();
            var workView = theProj.GetOrCreateWorkingViewInstance(null, Point3d.Origin, theProj.Is3dMode, true, null,
                                                                  theProj.CorrectProjType(KmProject.PrjType.KM));
            var hostGroup = HostGroup;
            // An instance that already has a group is only being refreshed, so the template update
            // and binding below are skipped; that group must equal the working view's group.
            var bRefreshObjects = (hostGroup != null);
            if (hostGroup == null) {
                hostGroup = workView.HostKmGroup;
            } else if (hostGroup != workView.HostKmGroup) {
                KmUtil.DbgErrMsg("Bolted Connection PlaceObject: The active group isn't the same as the object's group that it's bound to");
                return hresult.e_Abort;
            }

            // The meta object is chosen in this order: an existing one with equal parameters, then
            // the instance's own, then a new one created in the group.
            var metaobj = TryGetMetaobjectWithSameParams(hostGroup, this);

            if (metaobj == null)
                metaobj = MetaBoltedConnection;

            if (metaobj == null)
                metaobj = hostGroup.Project.CreateMetaBoltedConnection(hostGroup);

            if (metaobj == null)
                return hresult.e_Abort;

            KmBoltedConnection boltedCon = BoltedConnectionObj;
            if (boltedCon == null)
                boltedCon = hostGroup.Project.CreateBoltedConnectionInGroup(hostGroup);

            if (null == boltedCon)
                return hresult.e_Abort;
            
            if (DbEntity.ProjectNode == null) {
                string name = "pri";
                McInsertionNode pInsNode = boltedCon.PrjNode.CreateInsertion(DbEntity.Document, name);
                if (pInsNode == null)
                    return hresult.e_Abort;
                if (!pInsNode.SetObject(DbEntity))
                    return hresult.e_Abort;
            }
            
            if (!bRefreshObjects) {
                if (!metaobj.UpdateByTemplate(this, false))
                    return hresult.e_Abort;
                if (!KmGenericObjects.BindKmObject(metaobj, boltedCon, false))
                    return hresult.e_Abort;
            }
            SetHostView(workView);
            return hresult.s_Ok;
        }

        /// <summary>
        /// The same ID counts as equal without comparing; otherwise both the IPP definition data
        /// and the bolted connection data must match by meta parameters.
        /// </summary>
        public bool IsEqualsByMetaParameters(KmBoltedConnectionInstance other) {
            if (other == null)
                return false;

            if (other.ID == this.ID)
                return true;

            var otherIppDefData = other.IppDef;
            if (!this.IppDef.IsEqualsByMetaParameters(otherIppDefData))
                return false;

            var otherBcData = other.BoltedConnection;
            if (!this.BoltedConnection.IsEqualsByMetaParameters(otherBcData))
                return false;

            return true;
        }

        /// <summary>
        /// Consumes the state flags set by TryModify and by events. m__strID is cached on the first
        /// update that has a non-null ID. When GeometryChanged is set, the solid body is rebuilt if
        /// Is3d is true, or dependent objects are registered for update otherwise. The host view is
        /// then redrawn unless it is a joint instance.
        /// </summary>
        public override hresult OnUpdate() {
            if (!ID.IsNull && m__strID == null) {
                m__strID = ID.ToString();
            }

            bool bInView2D = Is3d;
            if (!bInView2D && (m_StateFlags & RfStateFlags.MarkNoteChanged) != 0)
                RebuildMarkNotes();

            if ((m_StateFlags & RfStateFlags.GeometryChanged) != 0) {
                if (bInView2D) {
                    SolidBody solidBody = GetSolidBody();
                    if (solidBody != null)
                        BuildSolidBody(solidBody);
                }
                else
                    KmMain.RegObjectToUpdateAllDependedObjects(ID);

                if (!ID.IsNull) {
                    KmViewInstance hostViewInst = HostViewInst;
                    if (hostViewInst != null && !(hostViewInst is KmJointInstance))
                        hostViewInst.Redraw(false);
                }

                // A zero mask does not set GeometryChanged again, so the flag cleared on the next
                // line stays cleared.
                TryModify(false);

                m_StateFlags &= ~RfStateFlags.GeometryChanged;
            }

            var ext3d = m_3dImpl.Extension3d;
            if (ext3d != null)
                ext3d.OnUpdate();

            return hresult.s_Ok;
        }

        public override hresult OnEvent(McEntity.Events ev, object param) {
            // Objects without an ID fail without reaching the base handler.
            if (ID.IsNull)
                return hresult.e_Fail;

            switch (ev) {
                // Both scale changes flag the geometry for the next OnUpdate and register
                // dependent objects right away.
                case McEntity.Events.DScaleChanged:
                    m_StateFlags |= RfStateFlags.GeometryChanged;
                    KmMain.RegObjectToUpdateAllDependedObjects(ID);
                    break;
                case McEntity.Events.ScaleChanged:
                    m_StateFlags |= RfStateFlags.GeometryChanged;
                    KmMain.RegObjectToUpdateAllDependedObjects(ID);
                    break;
                // A duplicate has a new ID, so the cached string ID is refreshed.
                case McEntity.Events.Duplicated:
                    m__strID = ID.ToString() ;
                    break;
                default:
                    break;
            }

            return base.OnEvent(ev, param);
        }

        public override hresult OnEventEx(McEntity.EventsEx ev, object param1, object param2) {
            switch (ev) {
                // m__strID still holds the ID from before the transfer and serves as the key when
                // registering the object as cut or copied; it is refreshed afterwards.
                case McEntity.EventsEx.Transfered:
                    // If the project check fails, the object is queued for erasing and the event
                    // is aborted.
                    if (!KmUtil.AreProjectsOk_CurAndFromObject(m__strID)) {
                        KmMain.RegObjectToEnsureErasing(ID);
                        return hresult.e_Abort;
                    }

                    // Handled here unless a move-copy command runs while another sheet is active;
                    // that case falls through to the base handler.
                    if (McObjectManager.CurrentCommandMode != McObjectManager.CommandMode.MoveCopy ||
                        McDocumentsManager.GetActiveSheet() == DbEntity.Document) {
                        // An object without a project node is treated as copied. One with a node
                        // counts as cut when it still has a host view ID, or when its host view
                        // instance lies in the same document.
                        bool bAsCopied = DbEntity.ProjectNode == null;
                        if (!bAsCopied) {
                            if (!m_IdHostView.IsNull) {
                                TryModify(true); 
                            } else {
                                KmViewInstance hostViewInst = HostViewInst;
                                if (hostViewInst != null && hostViewInst.DbEntity.DocumentID == DbEntity.DocumentID)
                                    hostViewInst.Redraw(false);
                                else
                                    bAsCopied = true;
                            }
                        }

                        if (!bAsCopied) {
                            KmMain.RegCutObject(m__strID, ID);
                        } else {  
                            // For a copy, the project node, or its parent instance when there is
                            // one, is erased and the host view is cleared; the copy is then
                            // registered with an identity transform.
                            if (DbEntity.ProjectNode != null) { 
                                var pNodeInstance = DbEntity.ProjectNode.Parent;
                                if (pNodeInstance != null)
                                    pNodeInstance.Erase(false);
                                else
                                    DbEntity.ProjectNode.Erase(false);
                            }

                            m_IdHostView = McObjectId.Null;

                            Matrix3d tfm = Matrix3d.Identity;
                            KmMain.RegCopiedObject(m__strID, ID, ref tfm);
                        }

                        m__strID = ID.ToString();
                        return hresult.s_Ok;
                    }
                    break;

                case McEntity.EventsEx.ModifyContoursChanged:
                    // Each part ID is registered so that this object is notified when that part's
                    // solid body feature is built.
                    var idsList = m_ippDefData.PartIds;
                    for (int i = 0; i < idsList.Count; i++)
                        KmMain.RegEventWhenSolidBodyFeatureIsBuilt(idsList[i], ID);

                    break;
                default:
                    break;
            }

            return base.OnEventEx(ev, param1, param2);
        }
    }
}
