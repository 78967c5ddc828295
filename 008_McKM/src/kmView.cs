/*
 * Wraps a project-tree node that describes a drawing view, either an ordinary view or a multi-view
 * joint, and exposes its stored properties, its placed view instance and the model objects bound
 * to it. Most state lives in the node's ObjectProperties under string keys such as "viewType",
 * "viewName", "pt", "vU" and "vV". Bound objects are kept as insertion nodes in the node's
 * "InclKmIns" group, which the Get... and Contains methods walk and filter by node name or entity
 * type. Static helpers convert between orientations and normal vectors, and between view types and
 * their stored strings, through lazily filled dictionaries. Copy and move requests go to the
 * placed KmViewInstance, except for joint views, which are rebuilt here by cloning origin objects
 * into a new schematic view and then creating one new joint instance per source instance.
 */
using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Geometry;
using Pelvira.Projects;
using System;
using System.Collections.Generic;
using System.Linq;

namespace McKM
{
    public class KmView
    {
        /// <summary>
        /// Set only by the constructor and cleared by Delete; null marks the wrapper as invalid,
        /// and most getters then return defaults instead of touching the project tree.
        /// </summary>
        protected McPrjNode m_McPrjNode;

        /// <summary>
        /// The numeric values matter because OrientationToNormal_acs takes the orientation as a
        /// plain int and switches on these casts.
        /// </summary>
        [Serializable]
        public enum KmViewOrientation
        {
            kCustom = 0,                //пользовательская
            kTop = 1,                   // верх, вид сверху, ViewY = -Y_acs, ViewX =  X_acs
            kBottom = 2,                // низ, вид снизу,   ViewY = -Y_acs, ViewX = -X_acs
            kLeft = 3,                  // лево, вид слева,  ViewY = +Z_acs, ViewX = +Y_acs
            kRight = 4,                 // право, вид справа,ViewY = +Z_acs, ViewX = -Y_acs
            kFront = 5,                 // перед,            ViewY = +Z_acs, ViewX = +X_acs
            kRear = 6,                  // зад               ViewY = +Z_acs, ViewX = -X_acs
        }

        /// <summary>
        /// Maps an orientation code to the unit normal of the view plane in the current coordinate
        /// system, e.g. 3 (kLeft) gives (-1,0,0); kCustom and any code outside 1..6 give the zero
        /// vector, which is not a valid normal.
        /// </summary>
        public static Vector3d OrientationToNormal_acs(int iViewOrient)
        {
            switch (iViewOrient)
            {
                case (int)KmViewOrientation.kTop: return new Vector3d(0, 0, 1);
                case (int)KmViewOrientation.kBottom: return new Vector3d(0, 0, -1);
                case (int)KmViewOrientation.kLeft: return new Vector3d(-1, 0, 0);
                case (int)KmViewOrientation.kRight: return new Vector3d(1, 0, 0);
                case (int)KmViewOrientation.kFront: return new Vector3d(0, 1, 0);
                case (int)KmViewOrientation.kRear: return new Vector3d(0, -1, 0);
                default: return new Vector3d(0,0,0);
            }
        }

        /// <summary>
        /// Returns the localized display name; kCustom and any unlisted value fall to the custom
        /// name, so the result is never empty by construction here.
        /// </summary>
        public static string OrientationToName(KmViewOrientation viewOrient)
        {
            switch (viewOrient)
            {
                case KmViewOrientation.kTop: return Resources.Strings.ViewOrientName_Top;
                case KmViewOrientation.kBottom: return Resources.Strings.ViewOrientName_Bottom;
                case KmViewOrientation.kLeft: return Resources.Strings.ViewOrientName_Left;
                case KmViewOrientation.kRight: return Resources.Strings.ViewOrientName_Right;
                case KmViewOrientation.kFront: return Resources.Strings.ViewOrientName_Front;
                case KmViewOrientation.kRear: return Resources.Strings.ViewOrientName_Rear;
                default: return Resources.Strings.ViewOrientName_Custom;
            }
        }

        /// <summary>
        /// Inverse of OrientationToNormal_acs: the normal is tested against the six axis directions
        /// in order with KmUtil.Equ, and a normal matching none of them, e.g. (1,1,0) normalized,
        /// gives kCustom.
        /// </summary>
        public static KmViewOrientation NormalToOrientation_acs(Vector3d viewNormal_acs)
        {
            if ( KmUtil.Equ( viewNormal_acs, new Vector3d(0,0,1) ) ) return KmViewOrientation.kTop;
            if (KmUtil.Equ(viewNormal_acs, new Vector3d(0, 0, -1))) return KmViewOrientation.kBottom;
            if (KmUtil.Equ(viewNormal_acs, new Vector3d(-1, 0, 0))) return KmViewOrientation.kLeft;
            if (KmUtil.Equ(viewNormal_acs, new Vector3d(1, 0, 0))) return KmViewOrientation.kRight;
            if (KmUtil.Equ(viewNormal_acs, new Vector3d(0, 1, 0))) return KmViewOrientation.kFront;
            if (KmUtil.Equ(viewNormal_acs, new Vector3d(0, -1, 0))) return KmViewOrientation.kRear;
            return KmViewOrientation.kCustom;
        }

        /// <summary>
        /// Stored on the node as a string through _cvtTypeToStr rather than as its number, so only
        /// the types registered in _initStaticDicts survive a write and read back.
        /// </summary>
        [Serializable]
        public enum KmViewType // тип проекции
		{
            kUndef,                     // вид не определен
            k2dSchematic,               // схематическая откоординированная проекция
            k2dSimpleProj,              // упрощенная откоординированная проекция
            k2dExactProj,               // точная откоординированная проекция
            k2dSimpleSection,           // упрощенное откоординированное сечение - переписывается из k2dSimpleProj, 
            k2dExactSection,            // точное откоординированное сечение
            k3d,                        // пространственная проекция
            k_unused1,                  // * нет
            k2dJoint,                   // Многовидовая сборка
		}
        /// <summary>
        /// Forward map from view type to its stored string; filled once by _initStaticDicts
        /// together with the two maps below.
        /// </summary>
        static Dictionary<KmViewType, string> _sMapTypeToStr = new Dictionary<KmViewType, string>();
        /// <summary>
        /// Reverse of _sMapTypeToStr, built from it so the two never disagree; its Count is the
        /// flag that initialization has already run.
        /// </summary>
        static Dictionary<string, KmViewType> _sMapStrToType = new Dictionary<string, KmViewType>();
        /// <summary>
        /// Localized names only for the simple and exact projection types; other types have no
        /// entry and get an empty display name.
        /// </summary>
        static Dictionary<KmViewType, string> _sMapViewTypeToDisplayName = new Dictionary<KmViewType, string>();

        /// <summary>
        /// Fills the three maps on first use; every converter calls it first, so the maps need no
        /// static constructor. The stored strings are not the enum names, e.g. k2dExactSection is
        /// stored as "2dExactSect" and k3d as "3dview"; kUndef, k2dSimpleSection and k_unused1 get
        /// no string.
        /// </summary>
        private static void _initStaticDicts()
        {
            // A non-empty reverse map means the maps are already filled; running the Add calls
            // again would throw on the duplicate keys.
            if (_sMapStrToType.Count > 0)
                return;

                _sMapTypeToStr.Add(KmViewType.k2dSimpleProj, "2dSimpleProj");
            _sMapTypeToStr.Add(KmViewType.k2dSchematic, "2dSchematic");
            _sMapTypeToStr.Add(KmViewType.k2dExactProj, "2dExactProj");
            _sMapTypeToStr.Add(KmViewType.k2dExactSection, "2dExactSect");
            _sMapTypeToStr.Add(KmViewType.k3d, "3dview");
            _sMapTypeToStr.Add(KmViewType.k2dJoint, "2dJoint");

            // Building the reverse map from the forward one keeps each string paired with exactly
            // one type.
            foreach (KeyValuePair<KmViewType, string> pair in _sMapTypeToStr)
            {
                _sMapStrToType.Add(pair.Value, pair.Key);
            }

            _sMapViewTypeToDisplayName.Add(KmViewType.k2dSimpleProj, Resources.Strings.Simple);
            _sMapViewTypeToDisplayName.Add(KmViewType.k2dExactProj, Resources.Strings.Full);

        }

        /// <summary>
        /// Returns the stored string for a type, or an empty string for an unregistered type, e.g.
        /// k2dSimpleSection gives "".
        /// </summary>
        public static String _cvtTypeToStr(KmViewType t)
        {
            _initStaticDicts();
            string res;
            if( _sMapTypeToStr.TryGetValue(t, out res) )
                return res;
            return "";
        }
        /// <summary>
        /// Parses a stored string back to a type; an empty, unknown or differently cased string
        /// gives kUndef, e.g. "2dExactSect" gives k2dExactSection while "k2dExactSection" gives
        /// kUndef.
        /// </summary>
        public static KmViewType _cvtStrToType(String str)
        {
            _initStaticDicts();
            KmViewType res;
            if (_sMapStrToType.TryGetValue(str, out res))
                return res;
            return KmViewType.kUndef;
        }

        /// <summary>
        /// Display name lookup; only k2dSimpleProj and k2dExactProj give a non-empty result.
        /// </summary>
        public static String _cvtViewTypeToDisplayName(KmViewType t)
        {
            _initStaticDicts();
            string res;
            if (_sMapViewTypeToDisplayName.TryGetValue(t, out res))
                return res;

            return "";
        }

        /// <summary>
        /// Accepts the node only if it belongs to a project and is named "kmview", "joint" or
        /// "jointView"; any other node is replaced by null, leaving IsValid false.
        /// </summary>
        public KmView(McPrjNode prjNode)
        {
            if (prjNode != null && KmProject.ProjectFromNode(prjNode) == null)
                prjNode = null;
            if( prjNode != null && prjNode.Name != "kmview" && prjNode.Name != "joint" && prjNode.Name != "jointView")
                prjNode = null;

            m_McPrjNode = prjNode;
        }

        /// <summary>
        /// Deletion takes one of two paths. When no instance can be reached without loading the
        /// document, each bound KmObject is deleted and the project node erased here. When an
        /// instance exists, only its entity is erased and the node is left to whatever handles that
        /// erase.
        /// </summary>
        public bool Delete()
        {
            if (m_McPrjNode == null)
                return false;

            // False keeps GetInstance from loading a document, so an unloaded document is treated
            // as having no placed instance.
            KmViewInstance viewInst = GetInstance( false );
            if (viewInst == null)
            { // тогда нужно проверить все объекты, перед удалением
                foreach (KmObject kmObj in GetKmObjects())
                    kmObj.Delete();

                m_McPrjNode.Erase(true);
                // Clearing the field makes IsValid false, so later calls on this wrapper return
                // defaults instead of touching the erased node.
                m_McPrjNode = null;
            }
            else
            {
                if ( ! viewInst.DbEntity.Erase() )
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Скопировать присоединённые объекты в копию joint
        /// </summary>
        public bool CopyAppendedInstancesInJoint(KmJointInstance jointInst, List<McObjectId> srcObjIds, ref List<McObjectId> copyObjs)
        {
            if (srcObjIds == null)
                return false;

            McDocument doc = McDocumentsManager.GetActiveDoc();
            if (doc == null)
                return false;


            // Fresh map for this call only; the copy helper receives it, so source-to-copy links
            // from other calls are not seen here.
            Dictionary<McObjectId, McObjectId> mapSrc2Copy = new Dictionary<McObjectId, McObjectId>();

            // И скопируем их в базу
            foreach (KeyValuePair<McObjectId, McObjectId> pair in McObjectManager.CloneGroupEx(srcObjIds, true))
            {
#pragma warning disable CS0618 // Type or member is obsolete
                McObjectId copyObj = pair.Value;
#pragma warning restore CS0618 // Type or member is obsolete
                McEntity copyEnt = copyObj.GetObjectOfType<McEntity>();
                McEntity srcEnt = pair.Key.GetObjectOfType<McEntity>();
                // The first copy that cannot be added ends the whole call with false; copies
                // already added by earlier iterations are not undone.
                if (doc.AddObject(copyEnt.DbEntity) == false)
                {
                    KmUtil.DbgErrMsg("Failed to add the copied object of the view into document");
                    return false;
                }

                // Only generic object instances with a source host view are rehosted and reported
                // back; other copies stay in the document but are not put into copyObjs.
                if (copyEnt is IKmGenericObjInst)
                {
                    IKmGenericObjInst copyInst = copyEnt as IKmGenericObjInst;
                    IKmGenericObjInst srcInst = srcEnt as IKmGenericObjInst;

                    if (copyInst != null && srcInst.HostViewInst != null)
                    {
                        KmViewInstance srcView = srcInst.HostViewInst;

                        Matrix3d tfm = Matrix3d.Identity;
                        bool bIsPlaced = false;

                        // The source view instance does the actual rebinding onto the joint; on
                        // failure the copy is erased and the loop moves on, so one bad object does
                        // not fail the call.
                        if (srcView._copyToAnotherGrp_copyKmGenericObjInst(jointInst, srcInst, copyInst, mapSrc2Copy, true, ref tfm, ref bIsPlaced) == false)
                        {
                            copyInst.GetDbEntity().Erase();
                            continue;
                        }
                        // Added only after a successful rebinding, so copyObjs lists just the
                        // copies the joint can safely attach.
                        copyObjs.Add(copyObj);
                        copyInst.GetDbEntity().Update();
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Скопировать исходные объекты joint в новый вид группы
        /// </summary>
        public bool CopyOriginObjsFromJoint(KmJointInstance srcJoint, KmGroup destGroup, Dictionary<McObjectId, McObjectId> mapSrc2Copy, ref List<McObjectId> copyObjs, ref KmViewInstance newKvi, ref Matrix3d dispTfm)
        {
            if (srcJoint == null || destGroup == null)
                return false;

            // copyObjs is passed by ref, so a null list is replaced here and the caller sees the
            // new list.
            if (copyObjs == null)
                copyObjs = new List<McObjectId>();

            List<McObjectId> lstIds = srcJoint.OriginObjectsIds;
            KmViewInstance srcView = null;

            // Working map handed to the per-object copy helpers; the caller's mapSrc2Copy is only
            // filled with ids whose copy succeeded.
            Dictionary<McObjectId, McObjectId> mapSrc2CopyTmp = new Dictionary<McObjectId, McObjectId>();
            // With no target view given, a new schematic view is created on the XY plane of the
            // destination group.
            if (newKvi == null)
                newKvi = destGroup.CreateView(KmViewType.k2dSchematic, Plane3d.XYPlane, null);

            if (newKvi == null)
                return false;

            // The view is unlocked before objects are inserted into it.
            newKvi.IsLocked = false;

            KmProject destProj = destGroup.Project;
            if (destProj == null)
                return false;



            McDocument doc = McDocumentsManager.GetActiveDoc();
            if (doc == null)
                return false;

            // Collects the plain copied entities only; these drive the display transform below and
            // are the ones moved by hand after it.
            List<McObjectId> addedObjIds = new List<McObjectId>();


            // Вставляем объекты в коллекцию newKvi
            foreach (KeyValuePair<McObjectId, McObjectId> pair in McObjectManager.CloneGroupEx(lstIds, true))
            {
                McObjectId srcId = pair.Key;
                McObjectId copyObj;
                // A source already present in mapSrc2Copy is skipped, so its copy is neither made
                // again nor re-added to copyObjs.
                if (mapSrc2Copy.TryGetValue(srcId, out copyObj) == false)
                {
#pragma warning disable CS0618 
                    copyObj = pair.Value;
#pragma warning restore CS0618
                    McEntity copyEnt = copyObj.GetObjectOfType<McEntity>();
                    McEntity srcEnt = srcId.GetObjectOfType<McEntity>();
                    // A copy that cannot be added to the document is skipped without failing the
                    // call and without entering any map.
                    if (doc.AddObject(copyEnt.DbEntity) == false)
                    {
                        KmUtil.DbgErrMsg("Failed to add the copied object of the view into document");
                        continue;
                    }

                    if (copyEnt is IKmGenericObjInst)
                    {
                        IKmGenericObjInst copyInst = copyEnt as IKmGenericObjInst;
                        IKmGenericObjInst srcInst = srcEnt as IKmGenericObjInst;

                        // Both source and copy must be generic object instances with a host view;
                        // the first such host view found serves as srcView for all later objects.
                        if (copyInst != null && srcInst != null && srcInst.HostViewInst != null)
                        {
                            if (srcView == null)
                                srcView = srcInst.HostViewInst;

                            Matrix3d tfm = Matrix3d.Identity;
                            bool bIsPlaced = false;

                            // The source view rebinds the copy into newKvi; on failure the copy is
                            // erased and skipped.
                            if (srcView._copyToAnotherGrp_copyKmGenericObjInst(newKvi, srcInst, copyInst, mapSrc2CopyTmp, true, ref tfm, ref bIsPlaced) == false)
                            {
                                copyInst.GetDbEntity().Erase();
                                continue;
                            }
                            mapSrc2Copy[pair.Key] = copyObj;
                            copyObjs.Add(copyObj);
                            copyInst.GetDbEntity().Update();
                            // Each successful branch continues at once, so an object is recorded
                            // at most once.
                            continue;
                        }
                    }
                    else if (copyEnt is IRfGenericObjInst)
                    {
                        IRfGenericObjInst copyInst = copyEnt as IRfGenericObjInst;
                        IRfGenericObjInst srcInst = srcEnt as IRfGenericObjInst;

                        if (copyInst != null && srcInst != null && srcInst.HostViewInst != null)
                        {
                            if (srcView == null)
                                srcView = srcInst.HostViewInst;

                            Matrix3d tfm = Matrix3d.Identity;
                            bool bIsPlaced = false;

                            if (srcView._copyToAnotherGrp_copyRfGenericObjInst(newKvi, srcInst, copyInst, mapSrc2CopyTmp, true, ref tfm, ref bIsPlaced) == false)
                            {
                                copyInst.GetDbEntity().Erase();
                                continue;
                            }
                            mapSrc2Copy[pair.Key] = copyObj;
                            copyObjs.Add(copyObj);
                            copyInst.GetDbEntity().Update();
                            continue;
                        }
                    }
                    else
                    {
                        // Anything else is treated as a plain entity: it must be added to the
                        // current document, or it is erased and skipped.
                        McDbEntity myEnt = copyEnt.DbEntity;
                        if (null != myEnt)
                        {
                            if (!myEnt.AddToCurrentDocument())
                            {
                                myEnt.Erase();
                                continue;
                            }
                            mapSrc2Copy[pair.Key] = copyObj;
                            copyObjs.Add(copyObj);
                            // Only these plain entities enter addedObjIds and so feed
                            // _copyJointToAnotherGrp_getDispTfm.
                            addedObjIds.Add(copyObj);
                            myEnt.Update();
                            continue;
                        }
                    }
                }
            }
            // The view is redrawn before its display transform is computed from the added objects.
            newKvi.Redraw(true);

            Matrix3d xToNewKvi;
            if (newKvi._copyJointToAnotherGrp_getDispTfm(addedObjIds, out xToNewKvi) == false)
                return false;
            
            // Exposed to the caller, which later uses it to shift each new joint instance's
            // OriginViewBasePoint_vcs into the new view.
            dispTfm = xToNewKvi;

            // Делаем трансформацию объектов
            newKvi.OnTransform( xToNewKvi );


            // Objects the view already lists as design objects are skipped in the loop below, so
            // only plain entities it does not track are transformed by hand.
            List<McObjectId> addedToGroupIds = newKvi.GetDesignObjects();
            //(а) 1) переносим все объекты, которые не вставлены в группу сами по себе (ПУсты…)
            foreach (McObjectId id in addedObjIds)
            {
                if (addedToGroupIds.Contains(id))
                    continue;

                McDbEntity ent = id.GetObjectOfType<McDbEntity>();
                if (ent != null)
                    ent.Transform(xToNewKvi);
            }
            //(b)2) а потом обновляем все скопированные объекты
            foreach (McObjectId id in copyObjs)
            {
                McDbEntity ent = id.GetObjectOfType<McDbEntity>();
                if (ent != null)
                    ent.Update();
            }

            newKvi.Redraw(true);




            return true;
        }

        /// <summary>
        /// Copies a joint view into destGroup. The joint's view object is copied through the
        /// project, the origin objects of the first source joint instance are cloned into a new
        /// schematic view, and then one new KmJointInstance is built per source instance. Any
        /// failure returns null without undoing objects already created.
        /// </summary>
        public KmView CopyJointToAnotherGroup(KmGroup destGroup)
        {
            // Uses the active sheet, not the active document used by the other copy methods; the
            // new instances and insertions are created in this document.
            McDocument doc = McDocumentsManager.GetActiveSheet();
            if (doc == null)
                return null;

            // Joint instances are only collected from child "jointView" nodes that resolve to
            // exactly one loaded KmJointInstance; with none the copy is refused.
            List<KmJointInstance> srcJointInstList = GetJointInstance(true);
            if (srcJointInstList.Count < 1)
                return null;

            KmView copyJointView = destGroup.Project.CopyViewObject(this, destGroup); // Скопировали объект joint
            KmJoint copyKmJ = new KmJoint(copyJointView.PrjNode);
            McPrjNode copyKmJ_PrjNode = copyKmJ.PrjNode;
            // Existing "jointView" children of the copied node are reused by index before new ones
            // are created.
            List<McPrjNode> copyKmJ_InnerPrjNodes = copyKmJ_PrjNode.GetChildNodes("jointView");


            // Links source origin object ids to their copies; filled once from the first source
            // instance and then used to rebuild every instance's origin list.
            Dictionary<McObjectId, McObjectId> map_SrcJvmId_2_CopyJvmId = new Dictionary<McObjectId, McObjectId>();

            List<McObjectId> copyJvmObjIds = new List<McObjectId>();
            KmViewInstance newKvi = null;
            Matrix3d dispTfm = Matrix3d.Identity;
            // Origin objects come only from the first source instance; the call also needs a
            // resulting view and at least one copied object to go on.
            if (CopyOriginObjsFromJoint(srcJointInstList[0], destGroup, map_SrcJvmId_2_CopyJvmId, ref copyJvmObjIds, ref newKvi, ref dispTfm) == false || newKvi == null || copyJvmObjIds.Count < 1)
                return null;

            KmJointMark jointMark = null;
            string destDesignation = null;

            // Index into copyKmJ_InnerPrjNodes, e.g. with two existing child nodes and three
            // source instances, instances 0 and 1 reuse those nodes and instance 2 gets a newly
            // created one.
            int count = 0;
            foreach (KmJointInstance srcJointInst in srcJointInstList)
            {
                KmJointInstance newJointInst = McObjectManager.Create(KmUtil.KmJointInstanceClassTypeID) as KmJointInstance;
                // The new instance must be in the document before an insertion node can hold it.
                if (McObjectManager.Add2Document(newJointInst.DbEntity, doc) == false)
                {
                    return null;
                }

                McPrjNode newNode = null;
                if (count < copyKmJ_InnerPrjNodes.Count)
                {
                    newNode = copyKmJ_InnerPrjNodes[count];
                }
                else
                {
                    newNode = copyKmJ_PrjNode.Create("jointView");
                }

                // The name is set again even on reused nodes, so every instance sits under a node
                // named "jointView" where GetJointInstance will find it.
                newNode.Name = "jointView";

                McInsertionNode ins = newNode.CreateInsertion(doc, "jointView");
                if (ins == null)
                    return null;

                if (ins.SetObject(newJointInst.DbEntity) == false)
                    return null;

                Matrix3d ecs;
                // The base point is the source instance's ECS origin, so each copy starts where
                // its source stands.
                srcJointInst.GetECS(out ecs);
                newJointInst.SetBasePoint(Point3d.Origin.TransformBy(ecs));

                newJointInst.BoundSize = srcJointInst.BoundSize;
                newJointInst.ViewScale = srcJointInst.ViewScale;
                newJointInst.ObjectScale = srcJointInst.ObjectScale;
                newJointInst.MeasureScale = srcJointInst.MeasureScale;

                // A designation is drawn and registered only for the first instance; all later
                // instances share it.
                if (string.IsNullOrEmpty(destDesignation))
                {
                    destDesignation = newJointInst.ExtractNewDesignation();
                    newJointInst.KmJ.AddDesignation2UsedSet(destDesignation);
                }
                newJointInst.DesignationJointIns = destDesignation;

                List<McObjectId> makeOriginObjIds = new List<McObjectId>();
                // Source origin ids with no entry in the map are dropped, so the new instance only
                // references copies that were actually made.
                foreach (McObjectId srcId in srcJointInst.OriginObjectsIds)
                {
                    McObjectId moveId;
                    if (map_SrcJvmId_2_CopyJvmId.TryGetValue(srcId, out moveId))
                    {
                        makeOriginObjIds.Add(moveId);
                    }
                }
                newJointInst.OriginObjectsIds = makeOriginObjIds;

                List<McObjectId> makeAppendObjIds__newKvi = new List<McObjectId>();
                // Appended objects are copied per instance and bound to the new joint instance; a
                // failure aborts the whole copy.
                if (CopyAppendedInstancesInJoint(newJointInst, srcJointInst.AppendedInstancesIds, ref makeAppendObjIds__newKvi) == false)
                {
                    return null;
                }
                foreach (McObjectId id in makeAppendObjIds__newKvi)
                {
                    newJointInst.AppendAddonObject(id);
                }

                // Shifts the base point by the transform that moved the origin objects into the
                // new view, keeping the two aligned.
                newJointInst.OriginViewBasePoint_vcs = srcJointInst.OriginViewBasePoint_vcs.TransformBy(dispTfm);


                // The joint is rebuilt after its origin, appended objects and base point are set,
                // since it depends on all of them.
                if (newJointInst.RebuildJoint() == false)
                {
                    return null;
                }
                // A single hidden mark is created, bound to the first new instance only.
                if (jointMark == null)
                {
                    jointMark = new KmJointMark();
                    jointMark.JointInsID = newJointInst.DbEntity.ID;

                    jointMark.HideMarker = true; // пока прячем чтобы не мешало
                    Point3d markCenter_acs = newJointInst.OriginViewBasePoint_vcs;
                    // The mark is registered with the instance and given a reactor on it only when
                    // placement succeeds; a failed placement leaves the instance without a mark.
                    if (jointMark.PlaceJointMarker(markCenter_acs))
                    {   // маркер место себе нашел и перепривязался в аннотации
                        newJointInst.AddJointMarker(jointMark.ID);
                        jointMark.DbEntity.AddReactor(newJointInst.DbEntity.ID, true);
                    }
                }
                count++;
            }

            // Размещаем новые копии joint на чертеже
            if (copyKmJ.PlaceAllJointInstClones() != 0)
                return null;

            return copyJointView;
        }

        /// <summary>
        /// Joint views take their own path; other views need a placed instance, which does the
        /// copying.
        /// </summary>
        public KmView CopyToAnotherGroup(KmGroup destGroup)
        {
            if (IsJoint)
                return CopyJointToAnotherGroup( destGroup );

            KmViewInstance srcViewInst = GetInstance(true);
            if (srcViewInst == null)
                return null;

            // A locked view is not copied; the user is told and null is returned.
            if (srcViewInst.IsLocked)
            {
                McContext.ShowNotification(Resources.Strings.CopyingViewCanceled);
                return null;
            }

            KmViewInstance copyViewInst = srcViewInst.CopyToAnotherGroup( destGroup );
            if (copyViewInst == null)
                return null;
            return copyViewInst.KmV;
        }

        /// <summary>
        /// Joint views cannot be moved; other views delegate to their placed instance, loading the
        /// document if needed.
        /// </summary>
        public bool MoveToAnotherGroup(KmGroup destGroup)
        {
            if (IsJoint)
                return false;

            KmViewInstance srcViewInst = GetInstance(true);
            if (srcViewInst == null)
                return false;

            return srcViewInst.MoveToAnotherGroup(destGroup);
        }

        /// <summary>
        /// Writes the stored string of the type; a type without a registered string is stored as ""
        /// and reads back from ViewType as kUndef, e.g. k2dSimpleSection.
        /// </summary>
        public void SetViewType(KmViewType viewType)
        {
            m_McPrjNode.ObjectProperties["viewType"] = _cvtTypeToStr(viewType);
        }

        /// <summary>
        /// Returns the stored postfix only when the stored property name matches the one asked for.
        /// For example, a stored name "Mark" with postfix "-A" gives "-A" for "Mark" and "" for
        /// "Pos". The out parameter then holds the stored name, or "" when the request is empty.
        /// </summary>
        public string GetProjViewPostfix(string strPropName, out string strCurrPropName)
        {
            strCurrPropName = string.Empty;
            string strPostFix = string.Empty;
            if (string.IsNullOrEmpty(strPropName))
                return strPostFix;

            strCurrPropName = (string)m_McPrjNode.ObjectProperties.GetValueEx("strPropName", "");
            if (strCurrPropName == strPropName)
                strPostFix = (string)m_McPrjNode.ObjectProperties.GetValueEx("strPostFix", "");

            return strPostFix;
        }

        /// <summary>
        /// Stores the property name and postfix as a pair, which GetProjViewPostfix reads back;
        /// both must be non-empty, so a postfix cannot be cleared through this method.
        /// </summary>
        public bool SetProjViewPostfix(string strPropName, string strNewPostFix)
        {
            if (m_McPrjNode == null)
                return false;

            if (string.IsNullOrEmpty(strPropName) || string.IsNullOrEmpty(strNewPostFix))
                return false;

            m_McPrjNode.ObjectProperties["strPropName"] = strPropName;
            m_McPrjNode.ObjectProperties["strPostFix"] = strNewPostFix;

            return true;
        }

        /// <summary>
        /// Reads the postfix whatever property name it was stored with; "" when the node is missing
        /// or nothing is stored.
        /// </summary>
        public string ProjViewPostfix
        {
            get
            {
                if (m_McPrjNode == null)
                    return "";

                string strPostFix = (string)m_McPrjNode.ObjectProperties.GetValueEx("strPostFix", "");
                return strPostFix;
            }
        }

        public String Name
        {
            get 
            {
                if (m_McPrjNode == null)
                    return "";
                return (string)m_McPrjNode.ObjectProperties.GetValueEx("viewName", "");
            }
            // After the name is stored, an instance already loaded is asked to modify itself so
            // the drawing can show the new name; an unloaded document is not loaded for this.
            set 
            {
                if (m_McPrjNode != null)
                {
                    m_McPrjNode.ObjectProperties["viewName"] = value;

                    KmViewInstance viewInst = GetInstance(false);
                    if (viewInst != null)
                        viewInst.TryModify();
                }
            }
        }
        /// <summary>
        /// Read-only here; written through SetViewType. A missing or unknown stored string gives
        /// kUndef.
        /// </summary>
        public KmViewType ViewType
        {
            get 
            {
                if (m_McPrjNode == null)
                    return KmViewType.kUndef;
                return _cvtStrToType((string)m_McPrjNode.ObjectProperties.GetValueEx("viewType", ""));
            }
        }

        /// <summary>
        /// Stored under "projAUpd" and false when unset or when the node is missing; writes are
        /// dropped when the node is missing.
        /// </summary>
        public bool AutoUpdateProj
        {
            get
            {
                if (m_McPrjNode == null)
                    return false;
                return (bool)m_McPrjNode.ObjectProperties.GetValueEx("projAUpd", false);
            }
            set
            {
                if (m_McPrjNode != null)
                    m_McPrjNode.ObjectProperties["projAUpd"] = value;
            }
        }

        public bool IsValid
        {
            get { return (m_McPrjNode != null); }
        }

        public McPrjNode PrjNode
        {
            get { return m_McPrjNode; }
        }

        /// <summary>
        /// True only for k2dJoint; joint views report a fixed origin, normal and plane below and
        /// refuse moving.
        /// </summary>
        public bool IsJoint
        {
            get { return ( ViewType == KmViewType.k2dJoint ); }
        }

        public bool Is3d
        {
            get
            {
                return (ViewType == KmViewType.k3d);
            }
        }

        /// <summary>
        /// Parallel to Z covers both top and bottom views, and joint views too since their normal
        /// is the Z axis.
        /// </summary>
        public bool IsTopOrientation
        {
            get
            {
                return (Normal_acs.IsParallelTo(Vector3d.ZAxis));
            }
        }
        /// <summary>
        /// Perpendicular to Z covers the left, right, front and rear orientations as well as any
        /// custom normal lying in the XY plane.
        /// </summary>
        public bool IsSideOrientation
        {
            get
            {
                return Normal_acs.IsPerpendicularTo(Vector3d.ZAxis);
            }
        }

        /// <summary>
        /// Unbinds an object from this view by removing its insertion from "InclKmIns", and also
        /// from the joint when the instance is a KmJointInstance. The instance entity is flagged
        /// before any check, so the flag is set even when nothing is removed. An exception gives
        /// false.
        /// </summary>
        public bool RemoveKmObjectById(McObjectId objId, KmViewInstance viewInst)
        {
            try
            {
                if (m_McPrjNode == null)
                    return false;
                viewInst.DbEntity.AddChangesFlags(256);

                McNodeGroup inclKmIns = m_McPrjNode.GetGroup("InclKmIns");
                // A view with no bound objects counts as success: there is nothing to remove.
                if (inclKmIns == null)
                    return true;


                McObject obj = objId.GetObject();
                if (obj == null)
                    return false;
                McDbEntity ent = obj.Cast<McDbEntity>();
                if (ent == null)
                    return false;

                // An entity without a project node cannot be in the group, so this also counts as
                // success.
                if (ent.ProjectNode == null)
                    return true;
                // The group holds the insertion that is the parent of the entity's project node,
                // so that parent is what gets removed.
                McInsertionNode objInsertion = ent.ProjectNode.Parent;





                inclKmIns.Items.Remove(objInsertion);

                KmJointInstance jointInst = viewInst as KmJointInstance;
                if (jointInst != null)
                    jointInst.RemoveObject(objId);


                return true;
            }
            catch
            {
            }
            return false;

        }

        /// <summary>
        /// Добавляет объект, привязанный к данному виду
        /// </summary>
        /// <param name="objInstId"></param>
        /// <returns></returns>
        public bool AddKmObjectById(McObjectId objInstId)
        {
            try
            {
                if (m_McPrjNode == null)
                    return false;

                McObject obj = objInstId.GetObject();
                if (obj == null)
                    return false;
                McDbEntity ent = obj.Cast<McDbEntity>();
                if (ent == null || ent.ProjectNode == null)
                    return false;

                McNodeGroup inclKmIns = m_McPrjNode.GetOrCreateGroup("InclKmIns");
                if (inclKmIns == null)
                    return false;

                McInsertionNode objInsertion = ent.ProjectNode.Parent;
                inclKmIns.Items.Add(objInsertion);


                KmViewInstance viewInst = GetInstance(false);
                if (viewInst != null)
                    viewInst.DbEntity.AddChangesFlags(256);

                return true;
            }
            catch (Exception error)
            {
                McContext.DebugOutputMessage(error);
            }
            return false;
        }


        /// <summary>
        /// Joint views always report the world origin; others read the "pt" point property,
        /// defaulting to the origin.
        /// </summary>
        public Point3d Origin_acs
        {
            get
            {
                if (IsJoint)
                    return Point3d.Origin;
                return KmUtil.GetPtProp(m_McPrjNode, "pt", Point3d.Origin);
            }
        }

        /// <summary>
        /// The view normal is the normalized cross product of the stored U and V axes; with both
        /// unset the defaults X and Y give the Z axis, the top orientation.
        /// </summary>
        public Vector3d Normal_acs
        {
            get
            {
                if (IsJoint)
                    return Vector3d.ZAxis;

                Vector3d U = KmUtil.GetVecProp(m_McPrjNode, "vU", Vector3d.XAxis);
                Vector3d V = KmUtil.GetVecProp(m_McPrjNode, "vV", Vector3d.YAxis);
                return U.CrossProduct(V).GetNormal();
            }
        }

        /// <summary>
        /// Joint views always lie on the XY plane; other views build the plane from the same "pt",
        /// "vU" and "vV" properties used by Origin_acs and Normal_acs.
        /// </summary>
        public Plane3d ViewPlane_acs
        {
            get
            {
                if (IsJoint)
                    return Plane3d.XYPlane;

                McProperties props = m_McPrjNode.ObjectProperties;
                Point3d O = (Point3d)props.GetValueEx("pt", Point3d.Origin);
                Vector3d U = (Vector3d)props.GetValueEx("vU", Vector3d.XAxis);
                Vector3d V = (Vector3d)props.GetValueEx("vV", Vector3d.YAxis);
                return new Plane3d(O, U, V);
            }
            // Splits the plane into origin and axes and stores them; nothing is written when the
            // node is missing, the view is a joint, or the node has no object node at index 0.
            set
            {
                if (m_McPrjNode == null)
                    return;
                if (IsJoint)
                    return;

                Point3d O = new Point3d(); Vector3d U = new Vector3d(), V = new Vector3d();
                value.GetCoordSystem(ref O, ref U, ref V);

                McObjNode mcObjNode = m_McPrjNode.GetFirstObjectNode(0);
                if (mcObjNode == null)
                    return;

                McProperties props = m_McPrjNode.ObjectProperties;
                props["pt"] = O;
                props["vU"] = U;
                props["vV"] = V;
            }
        }

        /// <summary>
        /// Read from the "AssocVP" flag, false when unset; joint views always report false.
        /// </summary>
        public bool HasAssocDefinition
        { // созданные из флагов!
            get
            {
                if (IsJoint)
                    return false;

                return KmUtil.GetBoolProp(m_McPrjNode, "AssocVP", false);
            }
        }

        /// <summary>
        /// Wraps every bound insertion whose parent node is named "kmobj" in a KmObject; duplicates
        /// are dropped by the set, and an exception ends the scan, returning what was collected so
        /// far.
        /// </summary>
        public HashSet<KmObject> GetKmObjects()
        {
            HashSet<KmObject> res = new HashSet<KmObject>();
            try
            {
                if (m_McPrjNode == null)
                    return res;

                McNodeGroup inclKmIns = PrjNode.GetGroup("InclKmIns");
                if (inclKmIns == null)
                    return res;

                foreach (McBasePrjNode node in inclKmIns.Items)
                {
                    McInsertionNode insNode = node.Cast<McInsertionNode>();
                    if (insNode != null)
                        if ( insNode.Parent.Name == "kmobj")
                        {
                            KmObject obj = new KmObject(insNode.Parent);
                            if (!res.Contains(obj))
                                res.Add(obj);
                        }
                }
            }
            catch
            {
                // сжирает одну из строк - ниже нет объектов данного типа
            }
            return res;
        }

        /// <summary>
        /// Объекты макета заданного типа, привязанные к данному виду
        /// </summary>
        /// <param name="strObjType"></param>
        /// <returns></returns>
        public HashSet<IKmGenericObj> GetKmObjects(string strObjType)
        {
            HashSet<IKmGenericObj> res = new HashSet<IKmGenericObj>();
            try
            {
                if (m_McPrjNode == null)
                    return res;

                McNodeGroup inclKmIns = PrjNode.GetGroup("InclKmIns");
                if (inclKmIns == null)
                    return res;

                foreach (McBasePrjNode node in inclKmIns.Items)
                {
                    McInsertionNode insNode = node.Cast<McInsertionNode>();
                    if (insNode != null)
                    {
                        McPrjNode objPrjNode = insNode.Parent;
                        if (objPrjNode.Name == strObjType)
                        {
                            IKmGenericObj obj = KmProject.GetKmGenericObject(strObjType, objPrjNode);
                            if (!res.Contains(obj))
                                res.Add(obj);
                        }
                    }
                }
            }
            catch
            {
                // сжирает одну из строк - ниже некоторых типов объектов может не быть
            }
            return res;
        }


        public HashSet<KmAsmOccInst> GetKmAsmOccInst()
        {
            HashSet<KmAsmOccInst> res = new HashSet<KmAsmOccInst>();
            try
            {
                if (m_McPrjNode == null)
                    return res;

                McNodeGroup inclKmIns = PrjNode.GetGroup("InclKmIns");
                if (inclKmIns == null)
                    return res;

                foreach (McBasePrjNode node in inclKmIns.Items)
                {
                    McInsertionNode insNode = node.Cast<McInsertionNode>();
                    if (insNode != null)
                        if (insNode.Parent.Name == "asmObj")
                        {
                        }
                }
            }
            catch
            {
                // сжирает одну из строк - ниже нет объектов данного типа
            }
            return res;
        }


        /// <summary>
        /// Collects parents named "fenceobj"; the match is exact and case-sensitive, as for the
        /// pile and plate lookups below.
        /// </summary>
        public HashSet<KmFence> GetKmFences()
        {
            HashSet<KmFence> res = new HashSet<KmFence>();
            try
            {
                if (m_McPrjNode == null)
                    return res;

                McNodeGroup inclKmIns = PrjNode.GetGroup("InclKmIns");
                if (inclKmIns == null)
                    return res;

                foreach (McBasePrjNode node in inclKmIns.Items)
                {
                    McInsertionNode insNode = node.Cast<McInsertionNode>();
                    if (insNode != null)
                    {
                        McPrjNode objPrjNode = insNode.Parent;
                        if (objPrjNode.Name == "fenceobj")
                        {
                            KmFence obj = new KmFence(objPrjNode);
                            if (!res.Contains(obj))
                                res.Add(obj);
                        }
                    }
                }
            }
            catch
            {
                // сжирает одну из строк - ниже некоторых типов объектов может не быть
            }
            return res;
        }
        /// <summary>
        /// Collects parents named exactly "pileObj", wrapped in KmPile; an exception returns what
        /// was collected so far.
        /// </summary>
        public HashSet<KmPile> GetKmPiles()
        {
            HashSet<KmPile> res = new HashSet<KmPile>();
            try
            {
                if (m_McPrjNode == null)
                    return res;

                McNodeGroup inclKmIns = PrjNode.GetGroup("InclKmIns");
                if (inclKmIns == null)
                    return res;

                foreach (McBasePrjNode node in inclKmIns.Items)
                {
                    McInsertionNode insNode = node.Cast<McInsertionNode>();
                    if (insNode != null)
                    {
                        McPrjNode objPrjNode = insNode.Parent;
                        if (objPrjNode.Name == "pileObj")
                        {
                            KmPile obj = new KmPile(objPrjNode);
                            if (!res.Contains(obj))
                                res.Add(obj);
                        }
                    }
                }
            }
            catch
            {
                // сжирает одну из строк - ниже некоторых типов объектов может не быть
            }
            return res;
        }
        /// <summary>
        /// Collects parents named exactly "plateobj", wrapped in KmPlate; an exception returns what
        /// was collected so far.
        /// </summary>
        public HashSet<KmPlate> GetKmPlates()
        {
            HashSet<KmPlate> res = new HashSet<KmPlate>();
            try
            {
                if (m_McPrjNode == null)
                    return res;

                McNodeGroup inclKmIns = PrjNode.GetGroup("InclKmIns");
                if (inclKmIns == null)
                    return res;

                foreach (McBasePrjNode node in inclKmIns.Items)
                {
                    McInsertionNode insNode = node.Cast<McInsertionNode>();
                    if (insNode != null)
                    {
                        McPrjNode objPrjNode = insNode.Parent;
                        if (objPrjNode.Name == "plateobj")
                        {
                            KmPlate obj = new KmPlate(objPrjNode);
                            if (!res.Contains(obj))
                                res.Add(obj);
                        }
                    }
                }
            }
            catch
            {
                // сжирает одну из строк - ниже некоторых типов объектов может не быть
            }
            return res;
        }

        /// <summary>
        /// Проверка, содержится ли данное вхождение сборки в составе рассматриваемого вида
        /// </summary>
        /// <param name="asmOccInst"></param>
        /// <returns></returns>
        public int Contains(KmAsmOccInst asmOccInst)
        {
            try
            {
                if (asmOccInst == null)
                    return 0;

                KmViewInstance viewInst = asmOccInst.HostViewInst;

                if (viewInst == null)
                    return -1;

                // Views are compared by their project nodes with ==.
                if (viewInst.KmV.PrjNode == this.PrjNode)
                    return 1;
                return -1;
            }
            catch
            {
            }
            return 0;
        }

        /// <summary>
        /// Проверка, содержится ли данный объект макета в составе рассматриваемого вида
        /// </summary>
        /// <param name="kmObj"></param>
        /// <returns></returns>
        public int Contains(IKmGenericObj kmObj)
        {
            try
            {
                if (kmObj == null || kmObj.PrjNode == null)
                    return 0;
                McObjectId kmPrjId = kmObj.PrjNode.ID;
                string strObjType = kmObj.PrjNode.Name;

                HashSet<IKmGenericObj> kmObjs = GetKmObjects(strObjType);
                if (kmObjs == null)
                    return -1;

                foreach (IKmGenericObj kmObjInput in kmObjs)
                {
                    try
                    {
                        if (kmObjInput.PrjNode.ID == kmPrjId)
                            return 1;
                    }
                    catch
                    {
                        return 0;
                    }
                }

                return -1;
            }
            catch
            {
            }
            return 0;
        }


        /// <summary>
        /// Ids of bound entities that are generic object instances; an exception clears the list,
        /// so the caller gets either all ids or none.
        /// </summary>
        public List<McObjectId> GetKmObjInstancesIds()
        {
            List<McObjectId> res = new List<McObjectId>();
            try
            {
                foreach (McEntity ent in GetContainedKmInstances(typeof(IKmGenericObjInst)))
                {
                    if(ent != null)
                        res.Add(ent.ID);
                }
            }
            catch
            {
                res.Clear();
            }

            return res;
        }

        /// <summary>
        /// Same all-or-nothing rule as above, for assembly occurrence instances.
        /// </summary>
        public List<McObjectId> GetKmAsmOccInstancesIds()
        {
            List<McObjectId> res = new List<McObjectId>();
            try
            {
                foreach (KmAsmOccInst ent in GetKmAsmOccInstances())
                {
                    if (ent != null)
                        res.Add(ent.ID);
                }
            }
            catch
            {
                res.Clear();
            }

            return res;
        }


        /// <summary>
        /// GetContainedKmInstances already filters by type; the cast keeps the list strongly typed.
        /// </summary>
        public List<KmPileInst> GetKmPileInstances()
        {
            List<KmPileInst> res = new List<KmPileInst>();
            foreach (McEntity ent in GetContainedKmInstances(typeof(KmPileInst)))
            {
                KmPileInst obj = ent as KmPileInst;
                if (obj != null)
                    res.Add(obj);
            }
            return res;
        }


        public List<KmPlateInstance> GetKmPlateInstances()
        {
            List<KmPlateInstance> res = new List<KmPlateInstance>();
            foreach (McEntity ent in GetContainedKmInstances(typeof(KmPlateInstance)))
            {
                KmPlateInstance obj = ent as KmPlateInstance;
                if (obj != null)
                    res.Add(obj);
            }
            return res;
        }

        public List<KmAsmOccInst> GetKmAsmOccInstances()
        {
            List<KmAsmOccInst> res = new List<KmAsmOccInst>();
            foreach (McEntity ent in GetContainedKmInstances(typeof(KmAsmOccInst)))
            {
                KmAsmOccInst obj = ent as KmAsmOccInst;
                if (obj != null)
                    res.Add(obj);
            }
            return res;
        }

        /// <summary>
        /// Converts the filtered entities to their ids, skipping null entries.
        /// </summary>
        public List<McObjectId> GetContainedInstancesIds(Type filteringType)
        {
            List<McEntity> instances =  GetContainedKmInstances(filteringType);
            List<McObjectId> res = new List<McObjectId>();
            foreach (McEntity inst in instances)
            {
                if (inst != null)
                    res.Add(inst.ID);
            }
            return res;
        }

        /// <summary>
        /// списко объектов присутствующих на чертеже!!
        /// </summary>
        /// <param name="filteringType"></param>
        /// <returns></returns>
        public List<McEntity> GetContainedKmInstances(Type filteringType)
        {
            List<McEntity> res = new List<McEntity>();
            try
            {
                if (m_McPrjNode == null)
                    return res;

                McNodeGroup inclKmIns = m_McPrjNode.GetGroup("InclKmIns");
                if (inclKmIns == null)
                    return res;

                foreach (McBasePrjNode node in inclKmIns.Items)
                {
                    McInsertionNode insNode = node.Cast<McInsertionNode>();
                    if (insNode != null)
                    {
                        List<McObjectId> containedIds = insNode.GetObjectIDs();
                        if (containedIds != null)
                        {
                            for (int j = 0; j < containedIds.Count; j++)
                            {
                                McEntity mcEnt = containedIds[j].GetObject() as McEntity;
                                if (mcEnt != null)
                                {
                                    if (filteringType == null || mcEnt.IsKindOf(filteringType))
                                    {
                                        res.Add(mcEnt);
                                    }
                                } // конец if(ent != null)
                            } // конец цикла по содержащимся идентификаторам объектов
                        } // конец if(containedIds != null)
                    } // конец if(insNode != null)
                } // конец цикла по объектам, привязанным к данному виду

            }
            catch
            {
            }
            return res;
        }

        /// <summary>
        /// списко объектов присутствующих на чертеже!! Альтернативный вариант, с указанием массива типов, которые можно вывести в список.
        /// </summary>
        /// <param name="filteringTypes"></param>
        /// <returns></returns>
        public List<McEntity> GetContainedKmInstancesAlt(params Type[] filteringTypes)
        {
            List<McEntity> res = new List<McEntity>();
            try
            {
                if (m_McPrjNode == null)
                    return res;

                McNodeGroup inclKmIns = m_McPrjNode.GetGroup("InclKmIns");
                if (inclKmIns == null)
                    return res;

                foreach (McBasePrjNode node in inclKmIns.Items)
                {
                    McInsertionNode insNode = node.Cast<McInsertionNode>();
                    if (insNode != null)
                    {
                        List<McObjectId> containedIds = insNode.GetObjectIDs();
                        if (containedIds != null)
                        {
                            for (int j = 0; j < containedIds.Count; j++)
                            {
                                McEntity mcEnt = containedIds[j].GetObject() as McEntity;
                                if (mcEnt != null)
                                {
                                    if (filteringTypes == null || filteringTypes.Length == 0 || filteringTypes.Any(ft => mcEnt.IsKindOf(ft)))
                                    {
                                        res.Add(mcEnt);
                                    }
                                } // конец if(ent != null)
                            } // конец цикла по содержащимся идентификаторам объектов
                        } // конец if(containedIds != null)
                    } // конец if(insNode != null)
                } // конец цикла по объектам, привязанным к данному виду

            }
            catch
            {
            }
            return res;
        }

        
        /// <summary>
        /// Bound entities that are KmObjectInstance, in group order.
        /// </summary>
        public List<KmObjectInstance> GetKmObjectsInstances()
        {
            List<KmObjectInstance> res = new List<KmObjectInstance>();
            foreach (McEntity ent in GetContainedKmInstances(typeof(KmObjectInstance)))
            {
                KmObjectInstance obj = ent as KmObjectInstance;
                if (obj != null)
                    res.Add(obj);
            }
            return res;
        }

        /// <summary>
        /// The parent project node is taken as the group; any exception while building it gives
        /// null.
        /// </summary>
        public KmGroup HostKmGroup
        {
            get
            {
                try
                {
                    return new KmGroup(this.PrjNode.Parent);
                }
                catch
                {
                }
                return null;
            }
        }

        /// <summary>
        /// A view instance is found only when the node has exactly one insertion holding exactly
        /// one object; zero or several give null, as does an entity that is not a KmViewInstance.
        /// bAutoLoadDoc is passed through to GetObject.
        /// </summary>
        public KmViewInstance GetInstance(bool bAutoLoadDoc)
        {
            KmViewInstance res = null;
            try
            {
                if (m_McPrjNode != null)
                {
                    List<McInsertionNode> insertions = m_McPrjNode.GetInsertions(false);
                    if (insertions.Count == 1)
                    {
                        List<McObjNode> objNodes = insertions[0].GetObjects();
                        if (objNodes.Count == 1)
                        {
                            McDbEntity dbObj = objNodes[0].GetObject(bAutoLoadDoc);
                            if (dbObj != null)
                            {
                                res = dbObj.Entity as KmViewInstance;
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            return res;
        }
        /// <summary>
        /// Applies the same one-insertion, one-object rule to each "jointView" child node; nodes
        /// that break it or hold something other than a KmJointInstance are skipped, and an
        /// exception returns the list built so far.
        /// </summary>
        public List<KmJointInstance> GetJointInstance(bool bAutoLoadDoc)
        {
            List<KmJointInstance> res = new List<KmJointInstance>();
            try
            {
                List<McPrjNode> insertions = this.PrjNode.GetChildNodes("jointView");
                if (insertions != null)
                {
                    foreach (McPrjNode node in insertions)
                    {

                        List<McInsertionNode> insert = node.GetInsertions(false);
                        if (insert.Count == 1)
                        {
                            List<McObjNode> objNodes = insert[0].GetObjects();
                            if (objNodes.Count == 1)
                            {
                                McDbEntity dbObj = objNodes[0].GetObject(bAutoLoadDoc);
                                if (dbObj != null)
                                {
                                    KmJointInstance kji = dbObj.Entity as KmJointInstance;
                                    if (kji != null)
                                        res.Add(kji);
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            return res;
        }

        /// <summary>
        /// Checks whether the insertion that owns objNode is in "InclKmIns" by comparing ids: 1 if
        /// found, -1 if not or if the group is missing, 0 for null input or an exception.
        /// </summary>
        public int ContainsInsertion(McObjNode objNode)
        {
            try
            {
                if (objNode == null || objNode.Parent == null)
                    return 0;
                McObjectId objPrjId = objNode.Parent.ID;

                McNodeGroup inclKmIns = PrjNode.GetGroup("InclKmIns");
                if (inclKmIns == null)
                    return -1;

                foreach (McBasePrjNode node in inclKmIns.Items)
                {
                    McInsertionNode insNode = node.Cast<McInsertionNode>();
                    if (insNode != null)
                        if (insNode.ID == objPrjId)
                            return 1;
                }

                return -1;
            }
            catch
            {
            }
            return 0;
        }

        /// <summary>
        /// Ids of bound reinforcement instances of the five listed kinds, gathered through the
        /// multi-type filter.
        /// </summary>
        public List<McObjectId> GetRfObjectsInstancesIds()
        {
            List<McObjectId> res = new List<McObjectId>();
            foreach( McEntity ent in GetContainedKmInstancesAlt( new Type[] { typeof(RfBarInstance), typeof(RfDistributionInstance), typeof(RfGridInstance), typeof(RfAreaInstance), typeof(RfContourInstance) } ) )
            {
                if (ent != null)
                    res.Add(ent.ID);
            }

            return res;
        }
    }
}
