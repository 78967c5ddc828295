/*
 * Copies and moves a view's contents between assembly groups. The OnCopy handlers run during a
 * deep copy of the view. Each one binds the copy's project node to the source meta-object through
 * OnCopyRfObjectInsertion, makes this view the host, applies the placement matrix and copies the
 * use-in-specification setting; it returns false on any failure. The _copyToAnotherGrp_ helpers
 * first resolve or create the copy's meta-object in the destination group, then call the copy
 * view's handler, and they report failure by throwing InvalidOperationException.
 * MoveToAnotherGroup, within one project and inside an undo point, reparents the view, re-inserts
 * its assembly occurrences and transfers the contained generic and rf objects through an id map
 * kept on the destination group; any exception rolls the whole move back. Across projects it
 * copies the view and then deletes the original.
 */
namespace McKM
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Resources;
    using Pelvira;
    using Pelvira.CustomObjectBase;
    using Pelvira.DataServices;
    using Pelvira.Geometry;
    using Pelvira.DatabaseServices;
    using Pelvira.Projects;
    using static McKM.KmProject;
    using Pelvira.DatabaseServices.StandardObjects;
    using System.Security.Cryptography;
    using Pelvira.AplicationServices;
    using System.CodeDom;
    using System.Windows.Forms;
    using System.Xml.Linq;

    /// <summary>
    /// Представляет вид для группы сборки.
    /// </summary>
    public partial class KmViewInstance : McOverlappedBase, IMcDynamicProperties, IMcStreamSerializable, IAreaObject
    {
        /// <summary>
        /// Called within deep-copy process certainly after the basic entity's creation (IntPtr constructor).
        /// <br />Returns <see langword="false" /> in case of error, eg. if the best insertion's placement is for some reason impossible.
        /// </summary>
        public bool OnCopyRfBarInstance(RfBarInstance srcInst, RfBarInstance copyInst, ref Matrix3d copyTfm)
        {
            // Any exception thrown by the steps below is swallowed and ends in the false result at
            // the bottom, so callers only see success or failure.
            try
            {
                // Binding must succeed first. If the copy already counts as an insertion in this
                // view, this view's entity has no document, or the source has no meta-object, the
                // handler stops with false before touching the host view or the geometry.
                if (!OnCopyRfObjectInsertion(srcInst.DbEntity, copyInst.DbEntity))
                    return false;

                // A bar may belong to a distribution, looked up through the copy's parent id; for
                // a standalone bar this is null.
                RfDistributionInstance parentDistrInst = copyInst.ParentObjectId.GetObjectOfType<RfDistributionInstance>();
                if (null != parentDistrInst)
                {
                    // A parent distribution that is not yet in a document is added to the copy's
                    // document. One without a project node is attached to its source bar
                    // insertion, so that it can be transformed and hosted below.
                    if (parentDistrInst.DbEntity.DocumentID.IsNull)
                        copyInst.DbEntity.Document.AddObject(parentDistrInst.DbEntity);
                    if (null == parentDistrInst.DbEntity.ProjectNode)
                        parentDistrInst.AttachObjectNodeToSourceBarInsertion(false);
                }

                // The bar is hosted by this view before any transform is applied.
                copyInst.SetHostView(this);

                RfDistributionInstance copyParentDistribution = parentDistrInst;
                // When a distribution exists, the matrix is applied to the distribution entity.
                // The bar itself is transformed too only while it takes part in a group operation.
                // Otherwise the bar alone is moved by copyTfm.
                if (null != copyParentDistribution)
                {
                    // apply it directly w/o history-adding mode:
                    copyParentDistribution.DbEntity.Transform(copyTfm);
                    if (McObjectManager.IsInGroupOperation(copyInst.ID))
                        copyInst.DbEntity.Transform(copyTfm);
                    // The distribution is hosted by this view as well as the bar.
                    copyParentDistribution.SetHostView(this);
                }
                else copyInst.DbEntity.Transform(copyTfm);
                
                // The specification setting is copied from the source last, after binding and
                // placement.
                copyInst.SetUseInSpecification(srcInst.GetUseInSpecification());

                return true;
            }
            catch
            {
            }
            // Reached only after an exception.
            return false;
        }

        /// <summary>
        /// Called within deep-copy process certainly after the basic entity's creation (IntPtr constructor).
        /// <br />Returns <see langword="false" /> in case of error, eg. if the best insertion's placement is for some reason impossible.
        /// </summary>
        public bool OnCopyRfGridInstance(RfGridInstance srcInst, RfGridInstance copyInst, ref Matrix3d copyTfm)
        {
            // Same order as the bar handler without the distribution step: bind, host, transform,
            // copy the specification setting. Any exception yields false.
            try
            {
                if (!OnCopyRfObjectInsertion(srcInst.DbEntity, copyInst.DbEntity))
                    return false;
                copyInst.SetHostView(this);
                // apply it directly w/o history-adding mode:
                copyInst.DbEntity.Transform(copyTfm);
                copyInst.SetUseInSpecification(srcInst.GetUseInSpecification());
                return true;
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Called within deep-copy process certainly after the basic entity's creation (IntPtr constructor).
        /// <br />Returns <see langword="false" /> in case of error, eg. if the best insertion's placement is for some reason impossible.
        /// </summary>
        public bool OnCopyRfAreaInstance(RfAreaInstance srcInst, RfAreaInstance copyInst, ref Matrix3d copyTfm)
        {
            // Area copies repeat the grid handler's steps. Any exception thrown inside is
            // swallowed and ends in false.
            try
            {
                if (!OnCopyRfObjectInsertion(srcInst.DbEntity, copyInst.DbEntity))
                    return false;
                copyInst.SetHostView(this);

                copyInst.DbEntity.Transform(copyTfm);
                copyInst.SetUseInSpecification(srcInst.GetUseInSpecification());
                return true;
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Copies one bar instance into another group's view. The meta-object is resolved or copied
        /// into the copy view's group and bound to the new entity; then the copy view's bar handler
        /// binds, hosts and places the entity with tfmPlacementDisp. On success it returns true.
        /// Failures throw InvalidOperationException, so a caller inside an undo point can roll
        /// back.
        /// </summary>
        public bool _copyToAnotherGrp_copyRfBarInst(KmViewInstance viewInstCopy,
            RfBarInstance instFrom, RfBarInstance instTo,
            Dictionary<McObjectId, McObjectId> ids_src2dest, bool bTryToReuseMetaobject,
            ref Matrix3d tfmPlacementDisp, ref bool bTransfInfoChanged)
        {
            RfMetaObject metaObjOrg;
            _copyToAnotherGrp_copyRfMetaObject(viewInstCopy,
                    instFrom.DbEntity, instTo.DbEntity,
                    ids_src2dest, bTryToReuseMetaobject,
                    ref bTransfInfoChanged, out metaObjOrg);
            // A false result from the handler becomes an exception, since this path reports
            // failure by throwing.
            if (!viewInstCopy.OnCopyRfBarInstance(instFrom, instTo,
                    ref tfmPlacementDisp))
            {
                KmUtil.DbgErrMsg("Failed to process the copy of the RfBarInst in the view");
                throw new System.InvalidOperationException();
            }
            return true;
        }

        /// <summary>
        /// Grid counterpart of the bar helper. It also raises a flag on the target instance while
        /// the view handler runs.
        /// </summary>
        public bool _copyToAnotherGrp_copyRfGridInst(KmViewInstance viewInstCopy,
            RfGridInstance instFrom, RfGridInstance instTo,
            Dictionary<McObjectId, McObjectId> ids_src2dest, bool bTryToReuseMetaobject,
            ref Matrix3d tfmPlacementDisp, ref bool bTransfInfoChanged)
        {
            RfMetaObject metaObjOrg;
            _copyToAnotherGrp_copyRfMetaObject(viewInstCopy,
                    instFrom.DbEntity, instTo.DbEntity,
                    ids_src2dest, bTryToReuseMetaobject,
                    ref bTransfInfoChanged, out metaObjOrg);
            // m__bCopyToAnotherGrp is raised only for the handler call. The catch below turns an
            // exception into bOk = false before the reset, so the flag is cleared on every path.
            instTo.m__bCopyToAnotherGrp = true;
            bool bOk = false;
            try { bOk = viewInstCopy.OnCopyRfGridInstance(instFrom, instTo,
                        ref tfmPlacementDisp);
            }
            catch (Exception ex)
            {
                bOk = false; KmUtil.DbgErrMsg(ex.ToString());
            }
            instTo.m__bCopyToAnotherGrp = false;
            // A false result or a caught exception both end in a logged message and a new
            // InvalidOperationException.
            if (!bOk)
            {
                KmUtil.DbgErrMsg("Failed to process the copy of the RfGridInst in the view");
                throw new System.InvalidOperationException();
            }
            return true;
        }

        /// <summary>
        /// Area counterpart of the bar helper. It resolves the meta-object, then calls the copy
        /// view's area handler and throws if that returns false.
        /// </summary>
        public bool _copyToAnotherGrp_copyRfAreaInst(KmViewInstance viewInstCopy,
            RfAreaInstance instFrom, RfAreaInstance instTo,
            Dictionary<McObjectId, McObjectId> ids_src2dest, bool bTryToReuseMetaobject,
            ref Matrix3d tfmPlacementDisp, ref bool bTransfInfoChanged)
        {
            RfMetaObject metaObjOrg;
            _copyToAnotherGrp_copyRfMetaObject(viewInstCopy,
                    instFrom.DbEntity, instTo.DbEntity,
                    ids_src2dest, bTryToReuseMetaobject,
                    ref bTransfInfoChanged, out metaObjOrg);
            if (!viewInstCopy.OnCopyRfAreaInstance(instFrom, instTo,
                    ref tfmPlacementDisp))
            {
                KmUtil.DbgErrMsg("Failed to process the copy of the RfAreaInst in the view");
                throw new System.InvalidOperationException();
            }
            return true;
        }

        /// <summary>
        /// Parametric objects have no dedicated OnCopy handler, so the same steps run inline
        /// against GetDbEntity(). SetTmpView is used here where the other kinds call SetHostView.
        /// </summary>
        public bool _copyToAnotherGrp_copyRfParamObjInst(KmViewInstance viewInstCopy,
            RfParametricObjectInstance instFrom, RfParametricObjectInstance instTo,
            Dictionary<McObjectId, McObjectId> ids_src2dest, bool bTryToReuseMetaobject,
            ref Matrix3d tfmPlacementDisp, ref bool bTransfInfoChanged)
        {
            RfMetaObject metaObjOrg;
            _copyToAnotherGrp_copyRfMetaObject(viewInstCopy,
                    instFrom.GetDbEntity(), instTo.GetDbEntity(),
                    ids_src2dest, bTryToReuseMetaobject,
                    ref bTransfInfoChanged, out metaObjOrg);

            // Any failure inside, including a refused bind, is logged and rethrown as a new
            // InvalidOperationException.
            try
            {
                if (!viewInstCopy.OnCopyRfObjectInsertion(instFrom.GetDbEntity(), instTo.GetDbEntity()))
                    throw new System.InvalidOperationException();
                instTo.SetTmpView(viewInstCopy);

                instTo.GetDbEntity().Transform(tfmPlacementDisp);
                instTo.SetUseInSpecification(instFrom.GetUseInSpecification());
            }
            catch (Exception ex)
            {
                ex.GetType();
                KmUtil.DbgErrMsg("Failed to process the copy of the RfParametricObjectInstance in the view");
                throw new System.InvalidOperationException();
            }

            return true;
        }

        /// <summary>
        /// Resolves the copy's meta-object in the destination project, then creates the copy's
        /// insertion in the destination group and binds it. ids_src2dest is checked first. A mapped
        /// copy is reused when its node still exists as a McPrjNode in the copy project. Otherwise
        /// a new meta-object is copied into the destination group and recorded in the map.
        /// bTransfInfoChanged is set whenever the map gains or loses an entry.
        /// </summary>
        private bool _copyToAnotherGrp_copyRfMetaObject(KmViewInstance viewInstCopy,
            McDbEntity entFrom, McDbEntity entTo,
            Dictionary<McObjectId, McObjectId> ids_src2dest, bool bTryToReuseMetaobject,
            ref bool bTransfInfoChanged, out RfMetaObject metaObjTo)
        {
            metaObjTo = null;
            // The source entity is expected to have a bound meta-object. Its project node id is
            // the key into the id map.
            RfMetaObject metaObjOrg = RfMetaObject.GetBoundMetaObject(entFrom.ProjectNode);
            McObjectId idObjOrg = metaObjOrg.PrjNode.ID;

            McObjectId idObjCopy = McObjectId.Null;

            KmProject projCopy = viewInstCopy.KmProj;

            if (ids_src2dest.TryGetValue(idObjOrg, out idObjCopy))
            {
                McBasePrjNode objPrj = projCopy.Project.GetNode(idObjCopy.ToGuid());
                if (null == objPrj || !(objPrj is McPrjNode))
                {
                    // Stale mapping: the node is gone or is not a McPrjNode. The entry is dropped
                    // and the map marked changed, so the code below creates a fresh copy.
                    ids_src2dest.Remove(idObjOrg);
                    bTransfInfoChanged = true;
                }
                else metaObjTo = RfMetaObject.CreateMetaObject((objPrj as McPrjNode));
            }

            KmGroup groupDest = viewInstCopy.HostKmGroup;

            // bTryToReuseMetaobject is passed on to KmProject.CopyRfMetaObject, which may itself
            // update the map and the changed flag.
            if (null == metaObjTo)
            {
                metaObjTo = KmProject.CopyRfMetaObject(groupDest, metaObjOrg,
                    ids_src2dest, bTryToReuseMetaobject, ref bTransfInfoChanged);
                if (null == metaObjTo)
                {
                    KmUtil.DbgErrMsg("Failed to copy the RfMetaObject entity in the project");
                    throw new InvalidOperationException();
                }
                // Recording the new id lets later instances that share the same source meta-object
                // reuse this copy. For example, with two bars bound to one meta-object, the first
                // creates the copy and the second finds it in the map.
                ids_src2dest[idObjOrg] = metaObjTo.ID;
                bTransfInfoChanged = true;
            }

            // The insertion must exist before the binding below, which uses entTo.ProjectNode. A
            // null result is treated as failure and thrown.
            McInsertionNode newInsertionNode = groupDest.CreateRfObjInsertion(entTo);
            if (null == newInsertionNode)
            {
                KmUtil.DbgErrMsg("Failed to attach the copied RfObject to the project");
                throw new InvalidOperationException();
            }
            metaObjTo.BindObject(entTo.ProjectNode, true);
            // Only a true rfUseSyncGeom value is carried over. A missing or false value on the
            // source leaves the copy as it is. Any error reading or writing the property is
            // ignored, so it cannot fail the copy.
            try
            {
                // carry the synchronized-geometry flag over to the copy's meta-ob:
                bool boAlreadyWithGeometry = (bool)metaObjOrg.BasePrjNode.ObjectProperties.GetValueEx("rfUseSyncGeom", false);
                if (boAlreadyWithGeometry)
                    metaObjTo.BasePrjNode.ObjectProperties["rfUseSyncGeom"] = boAlreadyWithGeometry;
            }
            catch
            {
            }
            // This helper always returns true when it returns; failures leave by an exception.
            return true;
        }

        /// <summary>
        /// Binds the copy's project node to the meta-object of the source entity,
        /// creating the copy's insertion in the project if it has none yet.
        /// </summary>
        private bool OnCopyRfObjectInsertion(McDbEntity srcEntity, McDbEntity copyEntity)
        {
            // A positive count from KmV.ContainsInsertion for the copy's node refuses the copy
            // with false.
            if (KmV.ContainsInsertion(copyEntity.ProjectNode) > 0)
            {
                return false;
            }
            // This view's own entity must already be in a document.
            if (DbEntity.DocumentID.IsNull)
                return false;

            RfMetaObject metaObjOrg = RfMetaObject.GetBoundMetaObject(srcEntity.ProjectNode);
            if (null == metaObjOrg)
                return false;

            {
                // Binding happens only when the copy has no meta-object yet. A copy that is
                // already bound keeps its meta-object, and the method still returns true.
                RfMetaObject metaObjCopy = RfMetaObject.GetBoundMetaObject(copyEntity.ProjectNode);
                if (null == metaObjCopy)
                {
                    // The copy's insertion goes into the source meta-object's host group, so a
                    // plain deep copy stays in the same group as its source.
                    KmGroup groupCopy = metaObjOrg.HostGroup;
                    if (null == groupCopy)
                        return false;
                    // An insertion is created only when the copy has no project node yet; an
                    // existing node is bound as it is.
                    if (null == copyEntity.ProjectNode)
                        groupCopy.CreateRfObjInsertion(copyEntity);
                    metaObjOrg.BindObject(copyEntity.ProjectNode, true);
                }
            }

            return true;
        }

        /// <summary>
        /// Entry point for one rf instance. It first refuses the operation when the source's host
        /// group contains assembly occurrences of the copy view's host group: it shows a
        /// notification and throws. Then it dispatches on the runtime types of source and target. A
        /// distribution pair is copied through its source bars. When the pair matches none of the
        /// five cases, false is returned and nothing is done.
        /// </summary>
        public bool _copyToAnotherGrp_copyRfGenericObjInst(KmViewInstance viewInstCopy,
            IRfGenericObjInst rfObjInstFrom, IRfGenericObjInst rfObjInstTo,
            Dictionary<McObjectId, McObjectId> ids_src2dest, bool bTryToReuseMetaobject,
            ref Matrix3d tfmPlacementDisp, ref bool bTransfInfoChanged)
        {
            // A positive count from GetCountOfContainingAsmOccs for the destination group blocks
            // the copy.
            if ((rfObjInstFrom.HostGroup.GetCountOfContainingAsmOccs(false, viewInstCopy.HostKmGroup) > 0) &&
                (null != viewInstCopy.HostKmGroup))
            {
                KmUtil.DbgErrMsg("Failed to reattach the contained KmAsmOccInst to dest group");
                McContext.ShowNotification(
                    string.Format(McKM.Resources.Strings.CannotMoveView,
                                    viewInstCopy.HostKmGroup.Name));
                throw new InvalidOperationException();
            }

            bool b = false;
            if (rfObjInstFrom is RfBarInstance && rfObjInstTo is RfBarInstance)
            {
                b = _copyToAnotherGrp_copyRfBarInst(viewInstCopy,
                    (RfBarInstance)rfObjInstFrom, (RfBarInstance)rfObjInstTo,
                    ids_src2dest, bTryToReuseMetaobject,
                    ref tfmPlacementDisp, ref bTransfInfoChanged);
            }
            else if (rfObjInstFrom is RfDistributionInstance && rfObjInstTo is RfDistributionInstance)
            {
                // A distribution is handled as its source bar. OnCopyRfBarInstance then finds the
                // distribution again as the bar's parent and transforms and hosts it.
                RfDistributionInstance rfDistrInstFrom = (RfDistributionInstance)rfObjInstFrom;
                RfDistributionInstance rfDistrInstTo = (RfDistributionInstance)rfObjInstTo;
                b = _copyToAnotherGrp_copyRfBarInst(viewInstCopy,
                    rfDistrInstFrom.SourceRfBar, rfDistrInstTo.SourceRfBar,
                    ids_src2dest, bTryToReuseMetaobject,
                    ref tfmPlacementDisp, ref bTransfInfoChanged);
            }
            else if (rfObjInstFrom is RfGridInstance && rfObjInstTo is RfGridInstance)
            {
                b = _copyToAnotherGrp_copyRfGridInst(viewInstCopy,
                    (RfGridInstance)rfObjInstFrom, (RfGridInstance)rfObjInstTo,
                    ids_src2dest, bTryToReuseMetaobject,
                    ref tfmPlacementDisp, ref bTransfInfoChanged);
            }
            else if (rfObjInstFrom is RfAreaInstance && rfObjInstTo is RfAreaInstance)
            {
                b = _copyToAnotherGrp_copyRfAreaInst(viewInstCopy,
                    (RfAreaInstance)rfObjInstFrom, (RfAreaInstance)rfObjInstTo,
                    ids_src2dest, bTryToReuseMetaobject,
                    ref tfmPlacementDisp, ref bTransfInfoChanged);
            }
            else if (rfObjInstFrom is RfParametricObjectInstance && rfObjInstTo is RfParametricObjectInstance)
            {
                b = _copyToAnotherGrp_copyRfParamObjInst(viewInstCopy,
                    (RfParametricObjectInstance)rfObjInstFrom, (RfParametricObjectInstance)rfObjInstTo,
                    ids_src2dest, bTryToReuseMetaobject,
                    ref tfmPlacementDisp, ref bTransfInfoChanged);
            }

            return b;
        }

        /// <summary>
        /// Перемещает вид в другую группу.
        /// </summary>
        /// <param name="destGroup">Группа, в которую перемещать.</param>
        public bool MoveToAnotherGroup(KmGroup destGroup)
        {
            // Returns false without changes when the view or its host group is missing, the
            // destination is null, or the destination already is the host group.
            KmGroup hostGroup = KmV?.HostKmGroup;
            if (null == destGroup
                || null == hostGroup
                || hostGroup == destGroup)
                return false;

            KmView thisView = this.KmV;
            if (thisView == null)
                return false;
            
            KmProject destProj = destGroup.Project;
            KmProject thisProj = hostGroup.Project;

            // Don't do copy-delete for the same-proj moving transaction
            if (destProj != thisProj)
            {
                if (null == CopyToAnotherGroup(destGroup))
                    return false;				 
                
                KmV.Delete();
                return true;
            }

            // Within one project the view is reparented in place. Every step runs inside one undo
            // point. An exception from the try block leaves boOk false, and the undo point is then
            // rolled back, restoring a partially moved view.
            bool boOk = false;
            using (McUndoPoint undo = new McUndoPoint())
            {
                undo.Start();

                // One shared exception instance is thrown by every check below. Only its reaching
                // the catch matters, because the catch discards it.
                SystemException excep = new InvalidOperationException();
                try
                {
                    // The move is refused up front when the host group contains occurrences of the
                    // destination group, with a notification naming the destination.
                    if (hostGroup.GetCountOfContainingAsmOccs(
                                                false, destGroup) > 0)
                    {
                        KmUtil.DbgErrMsg("Failed to reattach the contained KmAsmOccInst to dest group");
                        McContext.ShowNotification(
                            string.Format(McKM.Resources.Strings.CannotMoveView,
                                            destGroup.Name));
                        throw excep;
                    }
                    // ● step 1:
                    destGroup.PrjNode.AddChild(PrjNode, false);
                    if (HostKmGroup != destGroup)
                    {
                        KmUtil.DbgErrMsg("Failed to move the View object between groups in the project");
                        throw excep;
                    }
                    #region AsmOccs processing
                    // Each assembly occurrence in the view is validated against the destination
                    // group. Its old insertion is erased and a new one named kmAsmOcc is created
                    // for the same entity. The unique-for-bill and specification settings saved
                    // beforehand are then reapplied.
                    foreach (var occInst in KmV.GetKmAsmOccInstances())
                    {
                        if (!KmAsmOccInst.ValidateSrcAndDstGroups(
                                                            occInst.SrcGroup, destGroup))
                        {
                            KmUtil.DbgErrMsg("Failed to reattach the contained KmAsmOccInst to dest group");
                            McContext.ShowNotification(
                                string.Format(McKM.Resources.Strings.CannotMoveView,
                                                destGroup.Name));
                            throw excep;
                        }
                        // ● step 2+:
                        McInsertionNode occInstNode = occInst.InsertionNode;
                        if (null != occInstNode)
                        {
                            bool boOrgIsUniqForBillOfEls = occInst.IsUniqForBillOfEls,
                                boOrgIncludeInSpecification = occInst.IncludeInSpecification;

                            // The occurrence's source group is removed from the host group's asms
                            // folders only when this is its last occurrence there. A count of 1
                            // removes it; a count of 2 or more keeps it for the others.
                            if (hostGroup.GetAsmOccInstances(occInst.SrcGroup).Count <= 1)
                            {
                                List<McNodeGroup> asmsGroups = hostGroup.PrjNode.GetGroups(@"asms");
                                if (null != asmsGroups && asmsGroups.Count > 0)
                                    foreach (McNodeGroup ng in asmsGroups)
                                        ng.Items.Remove(occInst.SrcGroup.PrjNode);
                            }
                            occInstNode.Erase(false);
                            occInstNode = null;

                            McInsertionNode hiNode = destGroup.PrjNode.CreateInsertion();
                            if (null != hiNode &&
                                        hiNode.SetObject(occInst.DbEntity))
                            {
                                hiNode.Name = @"kmAsmOcc";
                                occInst.SetIsUniqForBillOfEls(boOrgIsUniqForBillOfEls);
                                occInst.SetIncludeInSpecification(boOrgIncludeInSpecification);
                                // now try add to "asms" folder:
                                McNodeGroup asmsGroup = destGroup.PrjNode.GetOrCreateGroup("asms");
                                if (null != asmsGroup)
                                {
                                    // Comparing counts around Add shows whether the source group
                                    // was really added or already present. Only an actual addition
                                    // triggers UpdateAllNodesAndPos on the destination group.
                                    int before = asmsGroup.Items.Count;
                                    asmsGroup.Items.Add(occInst.SrcGroup.PrjNode);
                                    int after = asmsGroup.Items.Count;
                                    if (before != after)
                                        destGroup.UpdateAllNodesAndPos(null, -1, null);
                                }
                                // The occurrence is re-hosted by this view only when the new
                                // insertion accepted its entity.
                                occInst.SetHostView(this);
                            }
                        }
                    }
                    #endregion

                    #region RfGenericObj processing
                    bool bHostAssoMapTransfChanged = false;
                    // The destination group's stored map translates source meta-object and object
                    // ids to their copies from earlier transfers. It is updated in place and
                    // written back only if bHostAssoMapTransfChanged becomes true.
                    Dictionary<McObjectId, McObjectId> ids_src2metaCopy = destGroup.GetTransferredIdsInfo();

                    List<McEntity> rfObjInsts = KmV.GetContainedKmInstances(typeof(IKmGenericObjInst));
                    // Source meta-objects left with no bound objects are collected here and
                    // deleted after the loop.
                    HashSet<IKmGenericMetaObj> objMetaOrgsRunouts = new HashSet<IKmGenericMetaObj>();
                    foreach(var inst in rfObjInsts)
                    {
                        // A failure on a single object is logged and rethrown here, so checks
                        // inside this block that throw reach the outer catch and undo the move.
                        try
                        {
                        // Entries that do not implement IKmGenericObjInst are skipped.
                        IKmGenericObjInst objInst = inst as IKmGenericObjInst;
                        if (null == objInst)
                            continue;
                        IKmGenericObj objOrg = objInst.KmO;
                        IKmGenericObj objCopy = null;

                        McObjectId idObjOrg = objOrg.PrjNode.ID;
                        McObjectId idObjCopy = McObjectId.Null;

                        IKmGenericMetaObj metaObjOrg = objOrg.MetaObj;
                        IKmGenericMetaObj metaObjCopy = null;

                        McObjectId idMetaObjOrg = new McObjectId(metaObjOrg.NodeID);
                        McObjectId idMetaObjCopy = McObjectId.Null;

                        // A mapped meta-object copy is reused if its node exists in this project
                        // as a McPrjNode. Otherwise the stale entry is removed and the map marked
                        // changed.
                        if (ids_src2metaCopy.TryGetValue(idMetaObjOrg, out idMetaObjCopy))
                        {
                            McBasePrjNode metaObjPrj = thisProj.Project.GetNode(idMetaObjCopy.ToGuid());
                            if (null == metaObjPrj || !(metaObjPrj is McPrjNode))
                            {
                                ids_src2metaCopy.Remove(idMetaObjOrg);
                                bHostAssoMapTransfChanged = true;
                            }
                            else metaObjCopy = KmProject.GetKmGenericMetaObject(
                                                metaObjOrg.PrjNode.Name, (metaObjPrj as McPrjNode));
                        }

                        bool thisMetaRunout = false;
                        // With no usable copy, a new meta-object is copied into the destination
                        // group. thisMetaRunout records that its id still has to be added to the
                        // map.
                        if (null == metaObjCopy)
                        {
                            bool flag = false;
                            metaObjCopy = KmGenericObjects.CopyKmGenericMetaObject(
                                            destGroup, metaObjOrg,
                                            false, ids_src2metaCopy, false, ref flag);
                            if (null == metaObjCopy)
                            {
                                KmUtil.DbgErrMsg("Failed to copy the KmMetaObject entity in the project");
                                throw excep;
                            }
                            thisMetaRunout = true;
                            idMetaObjCopy = metaObjCopy.PrjNode.ID;
                        }

                        // The same lookup is done for the object itself, keyed by the object's
                        // project node id.
                        if (ids_src2metaCopy.TryGetValue(idObjOrg, out idObjCopy))
                        {
                            McBasePrjNode objPrj = thisProj.Project.GetNode(idObjCopy.ToGuid());
                            if (null == objPrj || !(objPrj is McPrjNode))
                            {
                                ids_src2metaCopy.Remove(idObjOrg);
                                bHostAssoMapTransfChanged = true;
                            }
                            else objCopy = new KmObject(objPrj as McPrjNode);
                        }

                        bool thisObjRunout = false;
                        // Only a freshly copied object is bound to the meta-object copy here. A
                        // mapped object found above is wrapped as it is.
                        if (null == objCopy)
                        {
                            objCopy = KmProj.CopyKmGenericObject(objOrg, destGroup);
                            if (null == objCopy)
                            {
                                KmUtil.DbgErrMsg("Failed to copy the root KmObject entity in the project");
                                throw excep;
                            }
                            KmGenericObjects.BindKmObject(metaObjCopy, objCopy, false);
                            thisObjRunout = true;
                            idObjCopy = objCopy.PrjNode.ID;
                        }

                        // The instance is reattached under the object copy, and its project node
                        // is then refreshed from its entity.
                        McInsertionNode objInstNode = AttachKmObjInstToProject(objCopy, objInst);
                        if (null == objInstNode)
                        {
                            KmUtil.DbgErrMsg("Failed to reattach the contained KmObjectInstance to dest group");
                            throw excep;
                        }
                            objInst.GetDbEntity().ProjectNode.UpdateObject(objInst.GetDbEntity());

                            // For a KmObjectInstance, the included instance levels are updated
                            // against the old host group, and then all its associations are
                            // removed.
                            if (objInst is KmObjectInstance)
                            {
                                if (! UpdateIncludedObjInstLevels(hostGroup, objInst as KmObjectInstance))
                                {
                                    KmUtil.DbgErrMsg("Failed to call UpdateIncludedObjInstLevels for the contained KmObjectInstance");
                                    throw excep;
                                }

                            (objInst as KmObjectInstance).RemoveAllAssocs();
                            }

                        // New map entries are added only after the instance has been fully
                        // reattached. If something fails earlier, the map gets no entry for that
                        // instance, and the undo restores the rest.
                        if (thisObjRunout)
                        {
                            ids_src2metaCopy[idObjOrg] = idObjCopy;
                            bHostAssoMapTransfChanged = true;
                        }
                        if (thisMetaRunout)
                        {
                            ids_src2metaCopy[idMetaObjOrg] = idMetaObjCopy;
                            bHostAssoMapTransfChanged = true;
                        }

                        // A source meta-object is queued for deletion once GetBoundKmObjs returns
                        // no objects. For example, when the last object moves away the count is 0
                        // and the meta-object is queued; while another object is still bound the
                        // count stays at 1 or more.
                        if (! objMetaOrgsRunouts.Contains(metaObjOrg))
                            if (1> KmGenericObjects.GetBoundKmObjs(metaObjOrg, true).Count)
                        {
                                objMetaOrgsRunouts.Add(metaObjOrg);
                        }
                        }
                        catch
                        {
                            // The message is logged and the original exception is rethrown, so it
                            // reaches the outer catch that undoes the move.
                            KmUtil.DbgErrMsg("Failed to process one of the containing view's object");
                            throw;
                        }
                    }
                    // Deletion waits until every instance has been processed, so later instances
                    // sharing a source meta-object can still read it.
                    foreach (IKmGenericMetaObj metaObj in objMetaOrgsRunouts)
                        metaObj.Delete();
                    
                    // Rf instances are transferred after the generic objects, sharing the same id
                    // map and changed flag.
                    RfMoveToAnotherGroup(thisProj, hostGroup, destGroup,
                        ids_src2metaCopy, ref bHostAssoMapTransfChanged);
                    // The map is stored on the destination group only when an entry was added or
                    // removed.
                    if (bHostAssoMapTransfChanged)
                        destGroup.SetTransferredIdsInfo(ids_src2metaCopy);
                    
                    #endregion
                    boOk = true;
                }
                catch
                {
                    boOk = false;
                }
                // A failed move is rolled back through the undo point before false is returned.
                if (!boOk)
                    undo.Undo();
            }
            return boOk;
        }

        /// <summary>
        /// Should be called only when: 1) thisProj == destGroup.Project and 
        /// 2) all also the project occurences already(!) stay within the destGroup.Project;
        /// <br />Continue transferring to the dest project rf objects and their associated meta obs;
        /// </summary>
        private void RfMoveToAnotherGroup(KmProject projFrom,
            KmGroup srcGroup, KmGroup destGroup, 
            Dictionary<McObjectId, McObjectId> ids_src2dest,
            ref bool bTransfInfoChanged)
        {
            // The shared exception instance serves only to leave the loop; the caller's catch
            // handles it.
            SystemException excep = new InvalidOperationException();

            // Source bars of distributions are taken out of the list, so each bar and distribution
            // pair is processed once, through the distribution.
            var rfInsts = KmV.GetContainedKmInstances(typeof(IRfGenericObjInst)).OfType<IRfGenericObjInst>().ToList();
            // The loop walks a snapshot array because rfInsts is modified inside it.
            foreach (IRfGenericObjInst i in rfInsts.ToArray())
                if (i is RfDistributionInstance)
                {
                    RfDistributionInstance distrInst = (RfDistributionInstance)i;
                    rfInsts.Remove(distrInst.SourceRfBar);
                }
            
            // order things by its slot index, so that AddChild to dest-proj would insert things as in the origin's ordering
            try{
            // Ordering by InsIndex keeps the source order when insertions are added to the
            // destination. If ordering throws, the unordered list is used and only a message is
            // logged.
            rfInsts = rfInsts.OrderBy(o => o.GetDbEntity().ProjectNode.InsIndex).ToList();
            } catch { KmUtil.DbgErrMsg("Failed to order insertions by InsIndex"); }

            // Source meta-objects left without insertions are gathered here for deletion after the
            // loop.
            HashSet<RfMetaObject> metaObjsRunouts = new HashSet<RfMetaObject>();
            // A failure on one instance is logged and rethrown, so the caller undoes the move.
            foreach (IRfGenericObjInst rfObjInst in rfInsts)
            {
                try
                {
                // ● step 2'+:

                // master rf objs get transferred with the bar-distr,
                // nevertheless their metaobjs are still recreated
                    RfMetaObject metaObjOrg = rfObjInst.GetRfMetaObj();
                RfMetaObject metaObjCopy = null;

                McObjectId idMetaObjOrg = metaObjOrg.PrjNode.ID;
                McObjectId idMetaObjCopy = McObjectId.Null;

                // A mapped meta-object copy is reused if its node still exists as a McPrjNode. A
                // stale entry is removed and bTransfInfoChanged set.
                if (ids_src2dest.TryGetValue(idMetaObjOrg, out idMetaObjCopy))
                {
                    McBasePrjNode metaObjPrj = projFrom.Project.GetNode(idMetaObjCopy.ToGuid());
                    if (null == metaObjPrj || !(metaObjPrj is McPrjNode))
                    {
                        ids_src2dest.Remove(idMetaObjOrg);
                        bTransfInfoChanged = true;
                    }
                    else metaObjCopy = RfMetaObject.CreateMetaObject(metaObjPrj as McPrjNode);
                }

                bool thisMetaRunout = false;
                // Here the copy never tries to reuse an existing meta-object (false), and the
                // local flag receives the helper's change report.
                if (null == metaObjCopy)
                {
                    bool flag = false;
                    metaObjCopy = KmProject.CopyRfMetaObject(destGroup, metaObjOrg,
                                    ids_src2dest, false, ref flag);
                    if (null == metaObjCopy)
                    {
                        KmUtil.DbgErrMsg("Failed to copy the KmMetaObject entity in the project");
                        throw excep;
                    }
                    thisMetaRunout = true;
                    idMetaObjCopy = metaObjCopy.PrjNode.ID;
                }
                
                // AttachRfObjInstToProject reattaches the instance under the meta-object copy. A
                // null result is a failure and aborts the move.
                McInsertionNode objInstNode = AttachRfObjInstToProject(metaObjCopy, rfObjInst);
                if (null == objInstNode)
                {
                    KmUtil.DbgErrMsg("Failed to reattach the contained KmObjectInstance to dest group");
                    throw excep;
                }
                rfObjInst.GetDbEntity().ProjectNode.UpdateObject(rfObjInst.GetDbEntity());


                // The map entry for a new meta-object copy is added only after the instance has
                // been reattached.
                if (thisMetaRunout)
                {
                    ids_src2dest[idMetaObjOrg] = idMetaObjCopy;
                    bTransfInfoChanged = true;
                }
                // The source meta-object is queued once GetBoundInsertionsCount reports no
                // insertions left, that is a count below 1.
                if (! metaObjsRunouts.Contains(metaObjOrg))
                        if (1 > metaObjOrg.GetBoundInsertionsCount(true))
                {
                        metaObjsRunouts.Add(metaObjOrg);
                    }
                }
                catch
                {
                    KmUtil.DbgErrMsg("Failed to process one of the containing view's object");
                    throw;
                }
            }
            // Deletion after the loop keeps each source meta-object readable while later instances
            // that share it are processed.
            foreach (RfMetaObject metaObj in metaObjsRunouts)
                    metaObj.Delete();
        }

        #region Copy View To Another Group
        /// <summary>
        /// Копирует вид в другую группу.
        /// </summary>
        /// <param name="destGroup">Группа, в которую копировать.</param>
        public KmViewInstance CopyToAnotherGroup(KmGroup destGroup)
        {
            // Delegates to the full overload with an identity placement and null as the last
            // argument.
            return CopyToAnotherGroup(destGroup, Matrix3d.Identity, null);
        }

        #endregion
    }
}
