/*
 * Wraps the "TCM" root node of a project as a KmProject and keeps one wrapper per project ID in a
 * static cache, so every lookup (GetCurrent, GetProject, ProjectFromNode) returns the same
 * instance. On first load the constructor reads the stored version, refuses projects with a newer
 * major number and runs the upgrade chain; some upgrade steps leave static lists that GetProject
 * works through once the new wrapper is in the cache. The instance members create and copy groups,
 * views, joints, meta objects and objects as child nodes of that root. Static helpers encode and
 * decode the DimTypeID strings. Two type tables (legacy delimited strings and Rf specification
 * types) are cached per McObjectManager.CurrentSession.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Pelvira;
using Pelvira.Constants;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Objects;
using Pelvira.Projects;
using Pelvira.Symbols;
using Pelvira.AplicationServices;
using System.Windows.Forms;
using Pelvira.Runtime;
using ObjectOverlays = Pelvira.Constants.ObjectOverlays;

namespace McKM
{
    public partial class KmProject : IDisposable
    {
        /// <summary>
        /// Version written into every project opened here. The constructor refuses stored major
        /// numbers above this value, and _UpgradeProject compares the stored pair with this pair to
        /// decide which conversion steps run.
        /// </summary>
        public static int s_curVerMajor = 5;
        public static int s_curVerMinor = 2;
        /// <summary>
        /// Raised by _UpgradeProject before its first conversion step and lowered after the
        /// error-repair pass, so other code can tell that a conversion is in progress.
        /// </summary>
        public static bool s_bConversionStage = false;

        /// <summary>
        /// Cache of wrappers keyed by project ID. GetProject adds entries, including invalid
        /// wrappers, so a refused project stays refused without another read; OnDocClosed is the
        /// only place that removes entries.
        /// </summary>
        protected static Dictionary<McObjectId, KmProject> _s_Id2Proj = new Dictionary<McObjectId, KmProject>();
        /// <summary>
        /// Project IDs queued by OnCloseDoc; OnDocClosed removes the matching wrappers from the
        /// cache so the next lookup builds a fresh one.
        /// </summary>
        protected static HashSet<McObjectId> _s_idsProjsToDropOnClosed = new HashSet<McObjectId>();
        /// <summary>
        /// Projects that have already shown the unsupported-version message, so the message box
        /// appears once per project. OnCloseDoc clears the whole set, so reopening shows it again.
        /// </summary>
        protected static HashSet<McObjectId> _s_verMsgIsShown = new HashSet<McObjectId>();

        /// <summary>
        /// Holds the ID of the project being repaired while __FixPrjErrs runs and McObjectId.Null
        /// the rest of the time.
        /// </summary>
        public static McObjectId s_idProjBlockAdapterFor = McObjectId.Null;

        /// <summary>
        /// Filled by the 4.0 joint conversion and worked through by GetProject only after the new
        /// wrapper is in the cache, because that step calls GetCurrent, which must find a cached
        /// wrapper instead of building another one.
        /// </summary>
        private static List<KmJointInstance> s_jointIns_forUpdto_4_0;
        /// <summary>
        /// Instances collected by the 5.1 step; GetProject calls SetMarkNoteContent on each of them
        /// after registering the wrapper, then sets the list back to null so the work runs once.
        /// </summary>
        private static List<IKmGenericObjInst> s_genericObjs_forUpdto_5_1 = null;

        /// <summary>
        /// Root "TCM" node of the wrapped project. Null marks the wrapper invalid (IsValid false):
        /// no project was given, no root node was found, or the stored major version is newer than
        /// s_curVerMajor.
        /// </summary>
        private McPrjNode m_RootPrjNode;

        /// <summary>
        /// Stored version of the project as read by the constructor, 3.1 when the root node has no
        /// version properties. The 1.1 step changes m_verMinor in memory.
        /// </summary>
        private int m_verMajor, m_verMinor;

        /// <summary>
        /// Removes from the cache every project that OnCloseDoc queued. The queue itself is left as
        /// it is, so a later call removes the same IDs again without effect.
        /// </summary>
        public static void OnDocClosed()
        {
            foreach (McObjectId idProj in _s_idsProjsToDropOnClosed)
            {
                _s_Id2Proj.Remove(idProj);
            }
        }

        /// <summary>
        /// Lookup-only overload, passing GetPrjType.Not and no document.
        /// </summary>
        private static McProject GetProjectInternal(string desiredRoot) { return GetProjectInternal(null, McProjectManager.GetPrjType.Not, desiredRoot, ""); }
        private static McProject GetProjectInternal(McProjectManager.GetPrjType CreateType, string desiredRoot) { return GetProjectInternal(null, CreateType, desiredRoot, ""); }
        /// <summary>
        /// Every project lookup in this class that must not start adapter initialisation goes
        /// through here. BlockProjInit stays raised during the manager call; any exception is
        /// swallowed and gives null, and the flag is lowered on both paths because nothing escapes
        /// the catch.
        /// </summary>
        private static McProject GetProjectInternal(McDocument pDoc, McProjectManager.GetPrjType CreateType, string desiredRoot, string path) 
        {
            McProject retval = null;
            KmProjAdapter.BlockProjInit = true;
            try
            {
                retval = McProjectManager.GetProject(pDoc, CreateType, desiredRoot, path);
            }
            catch { }
            KmProjAdapter.BlockProjInit = false;
            return retval;
       }
        
        /// <summary>
        /// Called for a closing document: clears the set of shown version warnings for all projects
        /// and queues that document's project for removal by OnDocClosed. Nothing is queued when
        /// the document has no "TCM" project or its ID is already queued.
        /// </summary>
        public static void OnCloseDoc(McDocument closingDoc)
        {
            if (closingDoc == null)
                return;

            _s_verMsgIsShown.Clear();
            // The lookup passes a GetPrjType of 0 and a null path, and goes through
            // GetProjectInternal so that adapter initialisation stays blocked.
            McProject curPrj = GetProjectInternal(closingDoc, 0, "TCM", null);
            if (curPrj != null && !_s_idsProjsToDropOnClosed.Contains(curPrj.ID))
                _s_idsProjsToDropOnClosed.Add(curPrj.ID);
        }

        /// <summary>
        /// Resolves the document by ID, then its "TCM" project, then the cached or newly built
        /// wrapper. Returns null for an unknown document, a missing project or an invalid wrapper.
        /// </summary>
        public static KmProject GetProject(McObjectId docId)
        {
            McDocument doc = McDocumentsManager.GetDocument(docId);
            if (doc == null)
            {
                return null;
            }

            return GetProject(McProjectManager.GetProject(doc, 0, "TCM", null));
        }

        /// <summary>
        /// Cache hit: returns the wrapper, or null if it is invalid. Cache miss: builds the wrapper
        /// (which may run the whole upgrade chain), caches it even when invalid, then runs the work
        /// that upgrade steps left in the static lists. Returns null for a null project or an
        /// invalid wrapper.
        /// </summary>
        public static KmProject GetProject(McProject mcProject)
        {
            KmProject retval = null;
            if (mcProject == null)
                return retval;

            if (_s_Id2Proj.TryGetValue(mcProject.ID, out retval))
            {
                if (!retval.IsValid)
                    return null;
                return retval;
            }
            
            retval = new KmProject(mcProject);
            // Adding before the deferred work below matters: that work reaches GetCurrent and
            // ProjectFromNode, which must find this wrapper in the cache.
            _s_Id2Proj.Add(mcProject.ID, retval);
            // Non-null only when this construction ran the 4.0 step. Each collected joint instance
            // is converted, and then the old joints data node is erased from the current project.
            if (s_jointIns_forUpdto_4_0 != null)
            {
                foreach (KmJointInstance jointIns in s_jointIns_forUpdto_4_0)
                    jointIns.__ChangeNotKnoteForJointMark_converTo_4_0();
                s_jointIns_forUpdto_4_0 = null;
                // GetRootJointsDataNode creates the "kmJointsData" child when it is missing, so
                // the erase runs whether or not the node existed.
                McPrjNode oldJointsDataNode = GetCurrent().GetRootJointsDataNode();
                if (oldJointsDataNode != null)
                    oldJointsDataNode.Erase(false);
            }

            // Non-null only after the 5.1 step; SetMarkNoteContent is called once per collected
            // instance, and the list is set to null so the work does not run again.
            if (s_genericObjs_forUpdto_5_1 != null)
            {
                foreach (var genObjInst in s_genericObjs_forUpdto_5_1)
                    genObjInst.SetMarkNoteContent();
                s_genericObjs_forUpdto_5_1 = null;
            }

            // Checked after caching and after the deferred work, so a refused project is cached as
            // invalid and every later call returns null for it straight from the cache.
            if (!retval.IsValid)
                return null;
            return retval;
        }

        /// <summary>
        /// Like GetProject but reads only the cache: never constructs, upgrades or caches anything.
        /// Returns null for a null project, an uncached project or an invalid wrapper.
        /// </summary>
        public static KmProject TryGetProject(McProject mcProject)
        {
            if (mcProject == null)
                return null;

            KmProject retval = null;
            if (_s_Id2Proj.TryGetValue(mcProject.ID, out retval))
            {
                if (!retval.IsValid)
                    return null;
                return retval;
            }

            return null;
        }
        
        /// <summary>
        /// Leaves m_RootPrjNode null (an invalid wrapper) for a null project, a missing root node
        /// or a version newer than s_curVerMajor. Otherwise it runs _UpgradeProject before
        /// returning, so construction can rewrite the stored project.
        /// </summary>
        private KmProject(McProject prj)
        {
            if (prj == null)
                return;

            // The true argument is the same one GetCurrent uses when it creates the root node, so
            // a project without a "TCM" root gets one here.
            m_RootPrjNode = prj.GetRootNode("TCM", true);
            if (m_RootPrjNode != null)
            {
                // Missing properties default to 3.1. _UpgradeProject's packed comparison then
                // skips the 1.1, 3.0 and 3.1 steps for such projects.
                m_verMajor = (int)m_RootPrjNode.ObjectProperties.GetValueEx("kmProjVerMajor", 3);
                m_verMinor = (int)m_RootPrjNode.ObjectProperties.GetValueEx("kmProjVerMinor", 1);
                // Only the major number is compared. For example, with current version 5.2 a
                // stored 6.0 is refused, while a stored 5.9 is accepted and then rewritten as 5.2
                // by _UpgradeProject.
                if (m_verMajor > s_curVerMajor)
                {
                    if (!_s_verMsgIsShown.Contains(prj.ID))
                    {
                        _s_verMsgIsShown.Add(prj.ID);
                        // Format arguments: project path, stored version, full application name,
                        // then the supported version.
                        string warning = String.Format(McKM.Resources.Strings.UnsuppKmPrjVer, prj.Path, m_verMajor, m_verMinor, McContext.ApplicationName(McContext.AppNameType.Full),
                            s_curVerMajor, s_curVerMinor);
                        MessageBox.Show(McContext.MainWindow(), warning, McContext.ApplicationName(McContext.AppNameType.Full), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    // Clearing the root node makes the wrapper invalid; GetProject caches it that
                    // way and returns null.
                    m_RootPrjNode = null;
                    return;
                }
                _UpgradeProject();
            }
        }
        
        /// <summary>
        /// Adds a built-in type and its prefix to the cached TypesData only when neither the name
        /// nor the prefix is already used. The name is inserted into the display order at idxOrder,
        /// clamped to the list length: with two names present, idxOrder 5 inserts at index 2.
        /// Nothing is written here; __UpgrageProject_to_1_1 writes the accumulated changes, which
        /// works because _readTypesData returns the same cached object within one session.
        /// </summary>
        private void __UpgradeProjectTo_1_1_add_BI_TypeToProject(string typeName, string pfx, int idxOrder)
        {
            TypesData td = _readTypesData();
            if (!td.TypeToPfx.ContainsKey(typeName) && !td.PfxTotype.ContainsKey(pfx))
            {
                td.TypeToPfx.Add(typeName, pfx);
                td.PfxTotype.Add(pfx, typeName);
                if (!td.ObjTypeNamesOrder.Contains(typeName))
                {
                    idxOrder = Math.Min(td.ObjTypeNamesOrder.Count, idxOrder);
                    td.ObjTypeNamesOrder.Insert(idxOrder, typeName);
                }
            }
        }

        /// <summary>
        /// Repairs the project tree in three passes and reports counts: erases "kmobj" nodes whose
        /// stored link target cannot be resolved, restores empty objType values from the meta
        /// object's position prefix, and repairs section type and prtdtid data on meta objects.
        /// Results go to the debug log and, when anything was found, to a warning popup (all
        /// repaired) or an error popup (some left).
        /// </summary>
        private void __FixPrjErrs()
        {
            KmUtil.DbgMsg("Fixing project errors...");
            string xpath = "[node-type = \"kmobj\"]";
            int nErrsFound = 0;
            int nErrsFixed = 0;
            List<McPrjNode> vItems;
            int nErased;
            // Erasing a leaf can turn its parent into a leaf, so the pass repeats until one pass
            // erases nothing.
            do
            {
                nErased = 0;
                vItems = m_RootPrjNode.SelectNodes(xpath, true);
                foreach (McPrjNode node in vItems)
                {
                    McObjectId linkId = (McObjectId)node.SystemProperties.GetValueEx("link", McObjectId.Null);
                    // A stored "link" ID with no resolved LinkTo target counts as an error. Only
                    // nodes without children are erased; nodes that still have children are
                    // counted as found but not repaired.
                    if (node.LinkTo == null && !linkId.IsNull) // linkTo is not still loaded
                    {
                        nErrsFound++;
                        if (node.GetChildNodes().Count == 0 && node.Erase(true))
                        {
                            ++nErrsFixed;
                            ++nErased;
                        }
                    }
                }
            }
            while (nErased > 0);
            // Selected again so the later passes do not see nodes erased above.
            vItems = m_RootPrjNode.SelectNodes(xpath, true);
            foreach (McPrjNode node in vItems) // check for empty type names - for example renamed types
            {
                // Only nodes without a link target and with an empty objType are handled; their
                // type is taken from the prefix of their meta object's "prtpos".
                if (node.LinkTo == null && Util.IsEmpty((string)node.ObjectProperties.GetValueEx("objType", "")))
                {
                    nErrsFound++;
                    // get type from a meta version
                    McPrjNode metaObjNode = KmObject.GetMetaObjectNodeByProjectLinks(node);
                    if (metaObjNode != null)
                    {
                        string prtPos = (string)metaObjNode.ObjectProperties.GetValueEx("prtpos", "");
                        if (!Util.IsEmpty(prtPos))
                        {
                            int idxLastNonLetter = 0;
                            KmMetaObject.sGetNumberFromPosString(prtPos, out idxLastNonLetter);
                            if (idxLastNonLetter >= 0)
                            {
                                // The prefix is the part of the position string before
                                // idxLastNonLetter: an index of 2 on a four-character position
                                // keeps its first two characters. The subtype ID found for that
                                // prefix is stored as objType.
                                string pfxType = prtPos.Substring(0, idxLastNonLetter);
                                string strTypeId = GetSubTypeIDByPfx(pfxType);
                                node.ObjectProperties["objType"] = strTypeId;
                                nErrsFixed++;
                            }
                        }
                    }
                }
            }
            // Several objects can share one meta object; the Guid set makes each meta object go
            // through the section-type checks only once.
            HashSet<Guid> hsMetaGrpsIdxs = new HashSet<Guid>();
            foreach (McPrjNode objNode in vItems)
            {
                McPrjNode metaObjNode = KmObject.GetMetaObjectNodeByProjectLinks(objNode);
                if (metaObjNode != null)
                {
                    Guid grpId = metaObjNode.ID.ToGuid();
                    if (hsMetaGrpsIdxs.Contains(grpId))
                        continue;
                    hsMetaGrpsIdxs.Add(grpId);
                    McPrjNode metaObjNode2Read = metaObjNode.LinkTo;
                    // Properties are read from the link target when the meta object node is a
                    // link, otherwise from the node itself.
                    McPrjNode metaObj = metaObjNode2Read != null ? metaObjNode2Read : metaObjNode;
                    string strDtId = (string)metaObj.ObjectProperties.GetValueEx("prtdtid", "");
                    // Only meta objects with a non-empty prtdtid are examined.
                    if (!Util.IsEmpty(strDtId))
                    {
                        KmObject.KmCompositeSectionType compositeType = KmObject.ObjectToSectionType(metaObj.ObjectProperties.GetValueEx("prtSectionType", ""));
                        // An undefined section type is an error. The code then looks for a bound
                        // object whose first insertion has a defined section type and a prtdtid
                        // other than the default value, and copies both onto the meta object.
                        if (compositeType == KmObject.KmCompositeSectionType.kUndef)
                        {
                            nErrsFound++;
                            bool bWasErasedPile = false;
                            McNodeGroup boundObjs = metaObj.GetGroup("BoundKmObjs");
                            if (boundObjs != null && boundObjs.Items.Count > 0)
                            {
                                foreach (var item in boundObjs.Items)
                                    if (item != null)
                                    {
                                        McPrjNode objNodeVar = item.Cast<McPrjNode>();
                                        if (objNodeVar != null)
                                        { // берем первый объект, если их несколько, то они все одинаковы
                                            List<McPrjNode> vLinks = objNodeVar.GetLinks();
                                            foreach (var link in vLinks)
                                                if (link != null)
                                                {
                                                    McObjNode objInsertion = link.GetFirstObjectNode(0);
                                                    if (objInsertion != null)
                                                    {
                                                        compositeType = KmObject.ObjectToSectionType(objInsertion.ObjectProperties.GetValueEx("prtSectionType", ""));
                                                        // The default passed here equals the sentinel used
                                                        // elsewhere, so "property missing" and "property set
                                                        // to the sentinel" are both rejected by the check
                                                        // below.
                                                        object vStrChk = objInsertion.ObjectProperties.GetValueEx("prtdtid", "0!0+0:0+nil");
                                                        if (compositeType != KmObject.KmCompositeSectionType.kUndef
                                                            && vStrChk is string && (string)vStrChk != "0!0+0:0+nil")
                                                        {
                                                            nErrsFixed++;
                                                            metaObj.ObjectProperties["prtSectionType"] = KmObject.SectionTypeToString(compositeType);
                                                            metaObj.ObjectProperties["prtdtid"] = (string)vStrChk;
                                                            bWasErasedPile = true;
                                                            break;
                                                        }
                                                    }
                                                }
                                            if (bWasErasedPile)
                                                break;
                                        }
                                    }
                            }
                            // When nothing could be recovered the meta object is skipped and the
                            // section type stays undefined; the error counts as found but not
                            // repaired.
                            if (!bWasErasedPile)
                                continue;
                        }

                        // For section types with several objects, a reference parsed from prtdtid
                        // is turned back into a single-item DimTypeID with DimTypeID_Calc, and the
                        // result is stored unless it is the sentinel.
                        if (CompositeSection.IsMutiObjectSection(compositeType))
                        {
                            CompositeSection mainSection = KmMain.GetCompositeSection(compositeType, 0L);
                            McParametricObjectRef firstObjRef;
                            if (mainSection != null && DimTypeID_ParseRef(strDtId, out firstObjRef, -1, true) && firstObjRef != null)
                            {
                                nErrsFound++;
                                if (DimTypeID_ParseRef(strDtId, out firstObjRef, -1, false))
                                {
                                    string strCalculatedDtId = DimTypeID_Calc(firstObjRef, 0);
                                    if ("0!0+0:0+nil" != strCalculatedDtId)
                                    {
                                        metaObj.ObjectProperties["prtdtid"] = strCalculatedDtId;
                                        nErrsFixed++;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Goes to the debug error channel when some errors were left unrepaired, otherwise to
            // the normal debug channel.
            string strRes = "... Errors found: " + nErrsFound.ToString() + ", " + nErrsFixed.ToString() + " fixed";
            if (nErrsFixed < nErrsFound)
                KmUtil.DbgErrMsg(strRes);
            else KmUtil.DbgMsg(strRes);
            if (nErrsFound > 0)
            {
                // Shown only when something was found: a warning when every found error was
                // repaired, an error popup otherwise.
                strRes = String.Format(McKM.Resources.Strings.ErrorsInProj, m_RootPrjNode.Project.Path, nErrsFound, nErrsFixed);
                if (nErrsFound == nErrsFixed)
                    McContext.PopupWarning(strRes);
                else McContext.PopupError(strRes);
            }
        }
        
        /// <summary>
        /// 1.1 conversion: registers the seven built-in type names with fixed prefixes and order
        /// positions 0 to 6, makes Column and Beam the default column and non-column types, writes
        /// the table, and then rewrites objType values on all nodes from the legacy names listed in
        /// the map to the current built-in names.
        /// </summary>
        private void __UpgrageProject_to_1_1()
        {
            __UpgradeProjectTo_1_1_add_BI_TypeToProject(_BuildInTypes.Column, "К", 0);
            __UpgradeProjectTo_1_1_add_BI_TypeToProject(_BuildInTypes.Beam, "Б", 1);
            __UpgradeProjectTo_1_1_add_BI_TypeToProject(_BuildInTypes.Farm, "Ф", 2);
            __UpgradeProjectTo_1_1_add_BI_TypeToProject(_BuildInTypes.HalfTimbering, "ФМ", 3);
            __UpgradeProjectTo_1_1_add_BI_TypeToProject(_BuildInTypes.Link, "С", 4);
            __UpgradeProjectTo_1_1_add_BI_TypeToProject(_BuildInTypes.Girder, "Р", 5);
            __UpgradeProjectTo_1_1_add_BI_TypeToProject(_BuildInTypes.Girt, "Пр", 6);
            // Returns the cached object the seven calls above already changed, so the write below
            // saves those additions along with the new defaults.
            TypesData td = _readTypesData();
            td.ColumnTypeName = KmProject._BuildInTypes.Column;
            td.NonColumnTypeName = KmProject._BuildInTypes.Beam;
            _writeTypesData(td);
            // Keys are legacy type names as they may appear in objType; values are the current
            // localized built-in names.
            Dictionary<string, string> map = new Dictionary<string, string>();
            map.Add("Колонна", _BuildInTypes.Column);
            map.Add("Балка", _BuildInTypes.Beam);
            map.Add("Ферма", _BuildInTypes.Farm);
            map.Add("Фахверк", _BuildInTypes.HalfTimbering);
            map.Add("Связь", _BuildInTypes.Link);
            map.Add("Ригель", _BuildInTypes.Girder);
            map.Add("Прогон", _BuildInTypes.Girt);
            map.Add("Пластина", BuildInTypes.Plate);

            foreach (KeyValuePair<string, string> kvp in map)
            {
                // The placeholder is replaced with each legacy name in turn to build an xpath that
                // selects every node, at any depth, carrying that objType.
                const string xpath = @"[objType= ""$(strTypeName)""]";
                string sxpath = xpath.Replace("$(strTypeName)", kvp.Key);
                List<McPrjNode> vItemsToPatch = m_RootPrjNode.SelectNodes(sxpath, true);
                foreach (var item in vItemsToPatch)
                    item.ObjectProperties["objType"] = kvp.Value;
            }
            // Only the in-memory minor number changes. _UpgradeProject packed the version before
            // this call, so later steps still run from the stored version.
            m_verMinor = 1;
        }

        /// <summary>
        /// Always writes the current version into the root node, even when nothing else changes.
        /// When the stored version is lower, it runs each conversion step between the stored and
        /// current versions in ascending order, then the error-repair pass, with s_bConversionStage
        /// raised and start and end notifications shown.
        /// </summary>
        private void _UpgradeProject()
        {
            if (m_RootPrjNode == null)
                return;
            // True when the stored version is below the current one, for example stored 4.3
            // against current 5.2 (major lower), or stored 5.1 against 5.2 (same major, lower
            // minor).
            bool bWasChanged = s_curVerMajor > m_verMajor || (s_curVerMajor == m_verMajor && s_curVerMinor > m_verMinor);
            m_RootPrjNode.ObjectProperties["kmProjVerMajor"] = s_curVerMajor;
            m_RootPrjNode.ObjectProperties["kmProjVerMinor"] = s_curVerMinor;
            if (!bWasChanged)
                return;
            
            McContext.ShowNotification(McKM.Resources.Strings.CvtProject);

            s_bConversionStage = true;

            // Major goes in the high 16 bits and minor in the low 16, so one integer comparison
            // orders versions. 3.1 becomes 0x00030001 and 5.2 becomes 0x00050002; a 3.1 project
            // therefore skips the 1.1, 3.0 and 3.1 steps and runs the 4.0, 5.0, 5.1 and 5.2 steps
            // in that order.
            int projVer = (m_verMajor << 16) + m_verMinor;
            int dstProjVer = (s_curVerMajor << 16) + s_curVerMinor;
            // Each step runs when the stored version is below its threshold and the target is at
            // or above it, so a project is carried through every intermediate format.
            if (projVer < 0x00010001 && dstProjVer >= 0x00010001)
                __UpgrageProject_to_1_1();

            if (projVer < 0x00030000 && dstProjVer >= 0x00030000)
                __UpgradeProject_to_3_0();

            if (projVer < 0x00030001 && dstProjVer >= 0x00030001)
                __UpgradeProject_to_3_1();

            if (projVer < 0x00040000 && dstProjVer >= 0x00040000)
                __UpgradeProject_to_4_0();

            if (projVer < 0x00050000 && dstProjVer >= 0x00050000)
                __UpgradeProject_to_5_0(""); 
            
            if (projVer < 0x00050001 && dstProjVer >= 0x00050001)
                __UpgradeProject_to_5_1();

            if (projVer < 0x00050002 && dstProjVer >= 0x00050002)
                __UpgradeProject_to_5_2();

            // The project ID stays set only while the repair pass runs; the catch below swallows
            // every exception so the ID and the conversion flag are always reset.
            s_idProjBlockAdapterFor = m_RootPrjNode.Project.ID;
            try
            {
                __FixPrjErrs();
            }
            catch { }
            s_idProjBlockAdapterFor = McObjectId.Null;
            s_bConversionStage = false;
            McContext.ShowNotification(McKM.Resources.Strings.CvtCompleted);
        }

        /// <summary>
        /// Hash of the root node's Guid. All invalid wrappers hash to Guid.Empty's hash, which
        /// agrees with Equals treating two invalid wrappers as equal.
        /// </summary>
        public override int GetHashCode()
        {
            Guid idProj = Guid.Empty;
            if (m_RootPrjNode != null)
                idProj = m_RootPrjNode.ID.ToGuid();
            return idProj.GetHashCode();
        }
        
        /// <summary>
        /// Equality by root node ID: two invalid wrappers are equal, an invalid and a valid wrapper
        /// are not, and anything that is not a KmProject is unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            KmProject item2 = obj as KmProject;
            if (item2 == null)
                return false;
            if (this.m_RootPrjNode == null && item2.m_RootPrjNode == null)
                return true;
            if (this.m_RootPrjNode == null || item2.m_RootPrjNode == null)
                return false;
            return this.m_RootPrjNode.ID == item2.m_RootPrjNode.ID;
        }

        /// <summary>
        /// The casts to object compare references, so the null checks do not call this operator
        /// again; the comparison of two non-null wrappers is left to Equals.
        /// </summary>
        public static bool operator ==(KmProject obj1, KmProject obj2)
        {
            if ((object)obj1 == null && (object)obj2 == null)
                return true;
            if ((object)obj1 == null && (object)obj2 != null) return false;
            if ((object)obj1 != null && (object)obj2 == null) return false;
            return obj1.Equals(obj2);
        }

        public static bool operator !=(KmProject obj1, KmProject obj2) { return !(obj1 == obj2); }

        /// <summary>
        /// Finds the wrapper for the project that owns a node. The cache is tried first (an invalid
        /// cached wrapper gives null); otherwise the current project is used when it has the same
        /// ID, else GetProject builds one. Any exception gives whatever was assigned so far,
        /// usually null.
        /// </summary>
        public static KmProject ProjectFromNode(McBasePrjNode node)
        {
            KmProject retval = null;
            try
            {
                if (node == null)
                    return null;
                McPrjNode casted = node.Cast<McPrjNode>();
                if (casted == null)
                    return null;
                McProject prj = casted.Project;
                if (prj == null)
                    return null;
                
                if ( _s_Id2Proj.TryGetValue(prj.ID, out retval) )
                {
                    if (!retval.IsValid)
                        return null;
                    return retval;
                }

                // GetCurrent can create the current project and its root node as a side effect of
                // this lookup.
                KmProject curProj = GetCurrent(); 
                if (curProj.ID == prj.ID)
                    retval = curProj;
                else retval = GetProject(prj);
            }
            catch { }            
            return retval;
        }
        
        /// <summary>
        /// Returns the current project's wrapper without creating anything: null when there is no
        /// current "TCM" project or it has no root node; otherwise ProjectFromNode, which may still
        /// construct and upgrade the wrapper.
        /// </summary>
        public static KmProject TryGetCurrent() 
        {
            McProject curPrj = McProjectManager.GetProject("TCM");
            if (curPrj == null)
                return null;
            McPrjNode rootPrjNode = curPrj.GetRootNode("TCM", false);
            if ( rootPrjNode == null )
                return null;
            return ProjectFromNode(rootPrjNode); 
        }
        
        /// <summary>
        /// Never returns null. When there is no current "TCM" project, it creates one, adds a root
        /// node and sets that node's adapter class ID. When the project still yields no valid
        /// wrapper, a fresh invalid wrapper is returned; it is not cached.
        /// </summary>
        public static KmProject GetCurrent()
        {
            McProject curPrj = McProjectManager.GetProject("TCM");
            if (curPrj == null && curPrj == null)
            {
                curPrj = McProjectManager.GetProject(McProjectManager.GetPrjType.CreateNew, "TCM");
                if (curPrj != null && curPrj.GetRootNode("TCM", false) == null)
                {
                    McPrjNode rootNode = curPrj.GetRootNode("TCM", true);
                    rootNode.SetAdapterCLSID(KmUtil.KmPrjAdapterClassTypeID);
                }             
            }
            KmProject retval = GetProject(curPrj);
            if(retval == null)
                retval = new KmProject(null);
            return retval;
        }

        /// <summary>
        /// The wrapper is valid exactly while its root node is set; most instance members return
        /// null, false or empty results when it is not.
        /// </summary>
        public bool IsValid { get { return m_RootPrjNode != null; } }
        
        public McPrjNode PrjNode { get { return m_RootPrjNode; } }
        /// <summary>
        /// ID and Project come from the root node's project, so invalid wrappers report
        /// McObjectId.Null and null.
        /// </summary>
        public McObjectId ID { get { return m_RootPrjNode != null ? m_RootPrjNode.Project.ID : McObjectId.Null; } }
        public McProject Project { get { return m_RootPrjNode != null ? m_RootPrjNode.Project : null; } }
        /// <summary>
        /// Plain storage: the session number and the area total below are only read and written
        /// through their properties.
        /// </summary>
        private int m_iSession4CalcArea = -1;
        
        public int SessionForCalcAreaProfiles { get { return m_iSession4CalcArea; } set { m_iSession4CalcArea = value; } }
        private double m_dAreaAllSelectedProfiles = 0.0;
        public double AreaAllSelectedProfiles { get { return m_dAreaAllSelectedProfiles; } set { m_dAreaAllSelectedProfiles = value; } }
        
        /// <summary>
        /// ByContext means "take the type from the parent group" in _CreateGroup and "accept any
        /// type" in GetWorkingGroup; GetRootNodeForPrjType maps only KM, RF, AC and KMD to root
        /// nodes.
        /// </summary>
        public enum PrjType
        {
            Unk = -1,
            ByContext = 0,

            KM = 1,
            RF = 2,
            AC = 3,

            KMD = 4
        }
       
        /// <summary>
        /// Stored in the root node's "is3D" property. The setter writes only when 3D is allowed,
        /// the value differs and the root exists. The getter returns false when 3D is not allowed,
        /// when the root is missing, or when reading or casting the property throws.
        /// </summary>
        public bool Is3dMode
        {
            set
            {
                if (!KmMain.Is3dAllowed)
                    return;
                if (Is3dMode == value)
                    return;
                if (m_RootPrjNode == null)
                    return;
                m_RootPrjNode.ObjectProperties["is3D"] = value;
            }
            get
            {
                if (!KmMain.Is3dAllowed)
                    return false;
                try
                {
                    bool retval = false;
                    if (m_RootPrjNode == null)
                        return retval;
                    retval = (bool)m_RootPrjNode.ObjectProperties.GetValueEx("is3D", false);
                    return retval;
                }
                catch { return false; }
            }
        }

        /// <summary>
        /// True only inside a running command whose mode does not include the Undo flag.
        /// </summary>
        public static bool CanWriteToProj
        {
            get
            {
                return 0 == (McObjectManager.CurrentCommandMode & McObjectManager.CommandMode.Undo)
                    && McObjectManager.IsInCommand;
            }
        }

        /// <summary>
        /// Returns the child of the root node that holds groups of the given type, creating and
        /// naming it on first use. Unk, ByContext and any other value give null, as does an invalid
        /// wrapper.
        /// </summary>
        public McPrjNode GetRootNodeForPrjType(PrjType prjType)
        {
            if (m_RootPrjNode == null)
                return null;

            string rootNodeName = "";
            switch (prjType)
            {
                case PrjType.KM:    rootNodeName = "kmRoot";  break;
                case PrjType.RF:    rootNodeName = "rfRoot";  break;
                case PrjType.AC:    rootNodeName = "acRoot";  break;                
                case PrjType.KMD:   rootNodeName = "kmdRoot"; break;
                default:
                    return null;
            }

            McPrjNode rootPrjNode = m_RootPrjNode.GetChildNode(rootNodeName);
            if( rootPrjNode != null )
                return rootPrjNode;
            rootPrjNode = m_RootPrjNode.GetOrCreateChild(rootNodeName);
            if (rootPrjNode == null)
                return null;
            rootPrjNode.Name = rootNodeName;
            return rootPrjNode;
        }
        
        /// <summary>
        /// Top-level groups under the type's root node; an empty list, never null, when that root
        /// cannot be obtained.
        /// </summary>
        public List<KmGroup> GetRootGroups(PrjType prjType)
        {
            McPrjNode rootPrjNode = GetRootNodeForPrjType(prjType);
            if( rootPrjNode == null )
                return new List<KmGroup>();
            return KmGroup.GetSubGroups(rootPrjNode, null, false);
        }

        /// <summary>
        /// The getter accepts the stored value as an McObjectId or as a Guid string; a missing,
        /// malformed or other value gives Guid.Empty. The setter always stores an McObjectId, and
        /// neither accessor does anything on an invalid wrapper.
        /// </summary>
        private Guid ActiveGroupNodeId
        {
            get
            {
                if (!IsValid)
                    return Guid.Empty;
                object id = m_RootPrjNode.ObjectProperties.GetValueEx("activeGrp", McObjectId.Null);
                if (id is McObjectId)
                    return ((McObjectId)id).ToGuid();
                else if (id is String)
                {
                    try
                    {
                        return new Guid((string)id);
                    }
                    catch { }
                }
                return Guid.Empty;
            }
            set
            {
                if (!IsValid)
                    return;
                m_RootPrjNode.ObjectProperties["activeGrp"] = new McObjectId(value);
            }
        }

        /// <summary>
        /// Tries the stored active group ID first. When it is empty or does not resolve to a node,
        /// it searches all subgroups of the root for one flagged Active, stores that group's ID and
        /// returns it; null when none is found.
        /// </summary>
        public KmGroup GetActiveGroup()
        {
            if (!IsValid)
                return null;
            KmGroup activeGroup = null;
            Guid gID = ActiveGroupNodeId;
            if (gID.CompareTo(Guid.Empty) != 0)
            {
                McPrjNode node = m_RootPrjNode.Project.GetNode(gID) as McPrjNode;
                if (node != null)
                    activeGroup = new KmGroup(node);
            }
            if (activeGroup == null)
            {
                // The true argument makes this search wider than GetRootGroups, which passes
                // false.
                List<KmGroup> lGroups = KmGroup.GetSubGroups(m_RootPrjNode, null, true);
                foreach (KmGroup gr in lGroups)
                {
                    if (gr.Active)
                    {
                        ActiveGroupNodeId = gr.ID;
                        activeGroup = gr;
                        break;
                    }
                }
            }
            return activeGroup;
        }

        /// <summary>
        /// Only construction groups can be activated. When another group is active its IsActive
        /// flag is cleared, then the new group is flagged and its ID stored. Returns true without
        /// changes when the group is already active, false for an invalid wrapper, a null group or
        /// another group type.
        /// </summary>
        public bool ActivateGroup(KmGroup grp)
        {
            if (m_RootPrjNode == null)
                return false;
            if (grp == null)
                return false;
            if (grp.GroupType != KmGroup.KmGroupType.kConstruction)
                return false;
            KmGroup formerActiveGroup = GetActiveGroup();
            if (formerActiveGroup == grp)
                return true;
            if (formerActiveGroup != null)
                formerActiveGroup.PrjNode.ObjectProperties["IsActive"] = false;
            grp.PrjNode.ObjectProperties["IsActive"] = true;
            ActiveGroupNodeId = grp.ID;
            return true;
        }

        public McPrjNode GetRootJointsDataNode()
        {
            return GetRootJointsDataNode(m_RootPrjNode);
        }

        /// <summary>
        /// Gets or creates the "kmJointsData" child of the given node and names it when its name is
        /// empty; null for a null node or a failed creation.
        /// </summary>
        public McPrjNode GetRootJointsDataNode(McPrjNode node)
        {
            if (node == null)
                return null;
            McPrjNode jointsDataNode = node.GetOrCreateChild("kmJointsData");
            if (jointsDataNode == null)
                return null;
            if (jointsDataNode.Name == "")
                jointsDataNode.Name = "kmJointsData";
            return jointsDataNode;
        }
        
        /// <summary>
        /// Same get-or-create pattern for the "projsData" child.
        /// </summary>
        public McPrjNode GetRootProjsDataNode(McPrjNode node)
        {
            if (node == null)
                return null;
            McPrjNode projsDataNode = node.GetOrCreateChild("projsData");
            if (projsDataNode == null)
                return null;
            if (projsDataNode.Name == "")
                projsDataNode.Name = "projsData";
            return projsDataNode;
        }
        
        /// <summary>
        /// Makes the target project's "PartKM" element know the given subtype. When the ID is
        /// missing, a copy is added and the element is written back to the project. When the ID
        /// exists, the call succeeds only if the prefixes match. Returns false for null inputs, no
        /// "PartKM" element or a failed copy.
        /// </summary>
        public static bool SynchronizeObjTypes(RfElementType.RfTypeData subType, KmProject dstProj)
        {
            if (subType == null || dstProj == null)
                return false;
            RfElementType rfRes = dstProj.GetRfElement("PartKM");
            if (rfRes == null)
                return false;
            RfElementType.RfTypeData dstSubType;
            if (!rfRes.GetSubTypeByID(subType.ID, out dstSubType))
            {
                if (!rfRes.TryAddSubtypeCopy(subType))
                    return false;
                rfRes.WriteToProject(dstProj.PrjNode);
                return true;
            }
            if (subType.Prefix != dstSubType.Prefix)
                return false;
            return true;
        }

        /// <summary>
        /// Legacy-table version of the sync. When the type is missing and its prefix is already
        /// taken, GetCorrectPrefix looks for a free one; the type is then added with that prefix.
        /// When the type exists, its stored prefix must equal the given one.
        /// </summary>
        public static bool _old_SynchronizeObjTypes(string strObjType, string strPrefix, KmProject dstProj)
        {
            Dictionary<string, string> currentMap = dstProj.GetObjectTypesMap();
            if (!dstProj.HasObjectTypeByTypeID(strObjType))
            {
                if (currentMap.ContainsValue(strPrefix))
                    strPrefix = dstProj.GetCorrectPrefix(currentMap.Values.ToList(), strObjType, strPrefix);
                if (strPrefix == "")
                    return false;
                dstProj._old_AddObjectType(strObjType, strPrefix);
                return true;
            }
            if (dstProj.GetPrefixByObjectTypeID(strObjType) != strPrefix)
                return false;
            return true;
        }
        
        /// <summary>
        /// Tries ever longer leading parts of the type name until one is not in use. For type
        /// "Beam" with "B" and "Be" taken, the sequence is "B", "B", "Be", "Bea", and "Bea" is
        /// returned. Returns "" once the part would reach the full name length, so the full name
        /// itself is never tried.
        /// </summary>
        private string GetCorrectPrefix(List<string> currentPrefixs, string strTypeName, string strPrefix)
        {
            int i = 1;
            while (currentPrefixs.Contains(strPrefix))
            {
                if (i >= strTypeName.Count())
                    return "";
                strPrefix = strTypeName.Substring(0, i);
                i++;
            }
            return strPrefix;
        }

        /// <summary>
        /// The active group's type wins over the preferred type; the preferred type is used only
        /// when no group is active.
        /// </summary>
        public PrjType CorrectProjType(PrjType PrefferredProjType)
        {
            KmGroup grp = GetActiveGroup();
            if (grp != null)
                return grp.ProjType;
            return PrefferredProjType;
        }

        /// <summary>
        /// Tries the types in order and returns the first view found, with its group.
        /// GetClosestViewInstanceAndGroup already creates a view when its type has root groups, so
        /// the loop moves to the next type only when a type has no root groups. With no match at
        /// all, a view is created in the working group of the first type; group then stays null.
        /// </summary>
        public KmViewInstance GetOrCreateClosestViewInstanceAndGroup(McDocument doc, Point3d selPt,
            bool b3d, bool bIncludeJoints, PrjType[] prjTypes, out KmGroup group)
        {
            group = null;
            if (prjTypes == null || prjTypes.Length == 0)
                return null;

            KmGroup foundGroup = null;
            foreach (PrjType prjType in prjTypes)
            {
                KmViewInstance foundViewInst = GetClosestViewInstanceAndGroup(doc, selPt, b3d, bIncludeJoints, prjType, out foundGroup);
                if(foundViewInst != null)
                {
                    group = foundGroup;
                    return foundViewInst;
                }
            }

            if (prjTypes.Length > 0)
            {
                if (doc == null)
                    return null;
                KmGroup workGroup = GetWorkingGroup(true, prjTypes[0]);
                KmView.KmViewType viewType = b3d ? KmView.KmViewType.k3d : KmView.KmViewType.k2dSchematic;
                return CreateView(workGroup, viewType, Plane3d.XYPlane, doc, prjTypes[0]);
            }
            return null;
        }

        /// <summary>
        /// Walks every group of the type breadth-first, starting with the root groups and appending
        /// each group's subgroups to the work list, gathers their views in the document (joint
        /// views when asked), and picks or creates the working view. Returns null when there is no
        /// document or no root group of that type.
        /// </summary>
        public KmViewInstance GetClosestViewInstanceAndGroup(McDocument doc, Point3d selPt, bool b3d, bool bIncludeJoints, PrjType prjType, out KmGroup group)
        {
            group = null;
            McDocument docCurrent = doc;
            if (docCurrent == null)
                docCurrent = McDocumentsManager.GetActiveSheet();
            if (docCurrent == null)
                return null;

            List<KmGroup> vGroups = GetRootGroups(prjType);
            if(vGroups.Count == 0)
                return null;
            List<KmViewInstance> vViews = new List<KmViewInstance>();
            // A do-while is enough because the empty case returned above.
            do
            {
                KmGroup grp = vGroups[0];
                vGroups.RemoveAt(0);
                List<KmViewInstance> grpViews = grp.GetViewsInstancesByDoc(docCurrent, bIncludeJoints);
                vViews.AddRange(grpViews);
                vGroups.AddRange(grp.GetSubGroups());
            }
            while (vGroups.Count > 0);
            KmViewInstance retVal = GetOrCreateWorkingViewInstance(doc, selPt, b3d, bIncludeJoints, vViews, prjType);
            if(retVal != null)
                group = retVal.HostKmGroup;
            return retVal;
        }
        
        /// <summary>
        /// Among the views whose 3D flag matches, views whose bounds contain the point come first;
        /// otherwise the view nearest the point is taken. A view without bounds replaces the
        /// current candidate. With no candidate at all, a new view is created in the working group.
        /// </summary>
        public KmViewInstance GetOrCreateWorkingViewInstance(McDocument doc, Point3d selPt_dcs,
            bool b3d, bool bIncludeJoints, List<KmViewInstance> views, PrjType prjType)
        {
            McDocument docCurrent = doc;
            if (docCurrent == null)
                docCurrent = McDocumentsManager.GetActiveSheet();
            if (docCurrent == null)
                return null;
            //maybe the point is inside an every view: between views is prefered the view with a smaller length.
            double rMaxDist = 1e100;
            KmViewInstance viewClosestToPt = null;

            List<KmViewInstance> vViewWithNeededPt = new List<KmViewInstance>();
            List<BoundBlock> vBoundsOfViewsWithNeededPt = new List<BoundBlock>();
            // Called even when views are supplied, so it can create a root group; the fallback
            // view below is created in this group.
            KmGroup workGroup = GetWorkingGroup(true, prjType);
            if (views == null)
                views = workGroup.GetViewsInstancesByDoc(docCurrent, bIncludeJoints);
            // When a view without bounds comes after others, it replaces the nearest one found so
            // far but not views that contain the point.
            foreach (KmViewInstance view in views)
            {
                if (view.Is3d == b3d)
                {
                    BoundBlock viewBound = view.DbEntity.BoundingBox;
                    if (null != viewBound)
                    {
                        if (viewBound.Contains(selPt_dcs))
                        {
                            vViewWithNeededPt.Add(view);
                            vBoundsOfViewsWithNeededPt.Add(viewBound);
                        }
                        else
                        {
                            double dist = viewBound.DistanceTo(selPt_dcs);
                            if (dist < rMaxDist)
                            {
                                viewClosestToPt = view;
                                rMaxDist = dist;
                            }
                        }
                    }
                    else
                    {
                        viewClosestToPt = view;
                    }
                }
            }

            // A containing view always beats the nearest outside view. Among several, the one with
            // the smallest bound area wins: bounds of 100 by 50 (area 5000) and 20 by 30 (area
            // 600) give the second view.
            if (vViewWithNeededPt.Count > 0)
            {
                if (vViewWithNeededPt.Count == 1)
                    viewClosestToPt = vViewWithNeededPt[0];
                else
                {
                    viewClosestToPt = null;
                    double rMinLen = 1e100;
                    for (int i = 0; i < vBoundsOfViewsWithNeededPt.Count; i++)
                    {
                        BoundBlock viewBound = vBoundsOfViewsWithNeededPt[i];
                        double len = viewBound.Direction1.Length * viewBound.Direction2.Length;
                        if (len < rMinLen)
                        {
                            rMinLen = len;
                            viewClosestToPt = vViewWithNeededPt[i];
                        }
                    }
                }
            }

            if (viewClosestToPt == null)
            {
                KmView.KmViewType viewType = b3d ? KmView.KmViewType.k3d : KmView.KmViewType.k2dSchematic;
                viewClosestToPt = CreateView(workGroup, viewType, Plane3d.XYPlane, docCurrent, prjType);
            }
            return viewClosestToPt;
        }

        /// <summary>
        /// Creates a view entity, styles it from the common view parameters, adds it to the
        /// document and links it through a "kmview" child of the group node and an insertion.
        /// Projection view types are placed underneath other objects. Returns null for an invalid
        /// wrapper, no document or a failed step.
        /// </summary>
        public KmViewInstance CreateView(KmGroup srcGroupFrom /* can be null */, KmView.KmViewType vt, Plane3d viewPlane_acs, McDocument docIn, PrjType prjType)
        {
            if (m_RootPrjNode == null)
                return null;

            McDocument doc = docIn;
            if (doc == null)
                doc = McDocumentsManager.GetActiveSheet();
            if (doc == null)
                return null;
            
            // When no group is given, the working group is used and the plane point snaps to the
            // group's bottom (0) or top (its height). With height 3000, Z 1000 becomes 0 and Z
            // 2000 becomes 3000; Z exactly 1500 meets neither test and stays.
            if (null == srcGroupFrom)
            {
                srcGroupFrom = GetWorkingGroup(true, prjType);
                if (null == srcGroupFrom)
                    return null;
                Point3d ptOnPlane = viewPlane_acs.PointOnPlane;
                double h = srcGroupFrom.Height;
                double dBottomLevel = 0;
                double dTopLevel = h;
                double dMinLimit = h / 2;
                if (ptOnPlane.Z < dMinLimit)
                    ptOnPlane.Z = dBottomLevel;
                if (ptOnPlane.Z > dMinLimit)
                    ptOnPlane.Z = dTopLevel;
                viewPlane_acs.Set(ptOnPlane, viewPlane_acs.DirU, viewPlane_acs.DirV);
            }            
            KmViewInstance viewInst = (KmViewInstance)McObjectManager.Create(KmUtil.KmViewInstClassTypeID);
            // Layer, color, line weight and line type come from program parameters, with no layer,
            // by-object color and by-object weight as the defaults.
            viewInst.DbEntity.Layer = RfUtil.GetPMStringParamOrDefault((int)CommonParameters.DefViewAxLayer, "");
            viewInst.DbEntity.Color = RfUtil.GetPMColorParamOrDefault((int)CommonParameters.DefViewAxColor, Colors.ByObject);
            viewInst.DbEntity.LineWeight = RfUtil.GetPMInt32ParamOrDefault((int)CommonParameters.DefViewAxLineWeight, LineWeights.ByObject);
            viewInst.DbEntity.LineTypeName = RfUtil.GetPMStringParamOrDefault((int)CommonParameters.DefViewAxLinetype, "");
            viewInst.SetViewPlane(viewPlane_acs, false);
            // The entity is put in the document before any project node exists; the insertion
            // created below then links the two.
            if (!McObjectManager.Add2Document(viewInst.DbEntity, doc))
                return null;
            McPrjNode viewPrjNode = srcGroupFrom.PrjNode.Create("kmview");
            viewPrjNode.Name = "kmview";
            KmView kmViewInfo = new KmView(viewPrjNode);
            kmViewInfo.SetViewType(vt);
            
            McInsertionNode insPn = viewPrjNode.CreateInsertion(doc, "kmview");
            if (insPn == null)
                return null;
            if (!insPn.SetObject(viewInst.DbEntity))
                return null;
            // Simple and exact projection views get the underlay overlay mode and a high z-order
            // value.
            if (vt == KmView.KmViewType.k2dSimpleProj || vt == KmView.KmViewType.k2dExactProj)
            {
                viewInst.OverlayMode = ObjectOverlays.OverlayModeEnum.kUnderlay;
                viewInst.ZOrder = 100000.0;
            }
            // The view name comes from the group's generator and is set last, after the insertion
            // link succeeded.
            kmViewInfo.Name = srcGroupFrom.GenerateNameForNewView(false);
            return viewInst;
        }
        /// <summary>
        /// Makes a new joint instance in the active sheet under the source joint's project node. It
        /// copies geometry and scale settings, copies the origin ID list, and re-attaches each
        /// marker with reactors in both directions, then rebuilds the cloned objects. Returns null
        /// on any failed step.
        /// </summary>
        public KmJointInstance CreateJointClone(KmJointInstance srcJointInst)
        {
            McDocument doc = McDocumentsManager.GetActiveSheet();
            if (doc == null)
                return null;
            KmJointInstance jointInst = McObjectManager.Create(KmUtil.KmJointInstanceClassTypeID) as KmJointInstance;
            if (!McObjectManager.Add2Document(jointInst.DbEntity, doc))
                return null;

            KmJoint kmj = srcJointInst.KmJ;
            if (kmj == null)
                return null;
            McPrjNode jointPrjNode = kmj.PrjNode.Create("jointView");
            jointPrjNode.Name = "jointView";
            McInsertionNode insPn = jointPrjNode.CreateInsertion(doc, "jointView");
            if (insPn == null)
                return null;
            if (!insPn.SetObject(jointInst.DbEntity))
                return null;
            jointInst.SetBasePoint(srcJointInst.OriginViewBasePoint_vcs);
            jointInst.BoundSize = srcJointInst.BoundSize;
            jointInst.ViewScale = srcJointInst.ViewScale;
            jointInst.ObjectScale = srcJointInst.ObjectScale;
            jointInst.DesignationJointIns = srcJointInst.DesignationJointIns;
            jointInst.MeasureScale = srcJointInst.MeasureScale;
            // A new list, so the clone does not share the ID list with its source.
            jointInst.OriginObjectsIds = new List<McObjectId>(srcJointInst.OriginObjectsIds);
            jointInst.OriginViewBasePoint_vcs = srcJointInst.OriginViewBasePoint_vcs;
            //Copy Markers
            foreach (var item in srcJointInst.JointInsMarks)
            {
                jointInst.AddJointMarker(item);
                KmJointMark jointMark = item.GetObjectOfType<KmJointMark>();
                if (jointMark != null)
                {
                    jointMark.DbEntity.AddReactor(jointInst.ID);
                    jointInst.DbEntity.AddReactor(item);
                }
            }
            if (!jointInst.RebuildClonedObjects())
                return null;
            return jointInst;
        }

        /// <summary>
        /// Creates a joint from objects and plates shown in a view. The host group must be a
        /// construction group. The given srcPrjNode is reused as the joint node, otherwise a new
        /// "joint" child of the group is made. A "jointView" child carries the insertion, and the
        /// joint node is marked as a 2D joint view. The base point is converted to view coordinates
        /// for the origin, and the clones are rebuilt.
        /// </summary>
        public KmJointInstance CreateJoint(KmViewInstance viewInst,
            List<KmObjectInstance> objInstances, List<KmPlateInstance> plateInstances, Point3d ptAtView_dcs, double rBoundSize, double rJointScale,
            McDocument docIn, McPrjNode srcPrjNode)
        {
            if (m_RootPrjNode == null)
                return null;

            McDocument doc = docIn;
            if (doc == null)
                doc = McDocumentsManager.GetActiveSheet();
            if (doc == null)
                return null;

            if (null == viewInst)
                return null;

            KmGroup srcGroupFrom = viewInst.HostKmGroup;
            if (null == srcGroupFrom)
                return null;

            if (srcGroupFrom.GroupType != KmGroup.KmGroupType.kConstruction)
                return null;
            KmJointInstance jointInst = McObjectManager.Create(KmUtil.KmJointInstanceClassTypeID) as KmJointInstance;
            if (!McObjectManager.Add2Document(jointInst.DbEntity, doc))
                return null;

            McPrjNode grpPrjNode = srcGroupFrom.PrjNode;
            McPrjNode jointPrjNode;
            if (srcPrjNode != null)
                jointPrjNode = srcPrjNode;
            else
                jointPrjNode = grpPrjNode.Create("joint");
            jointPrjNode.Name = "joint";
            McPrjNode jointViewPrjN = jointPrjNode.Create("jointView");
            jointViewPrjN.Name = "jointView";
            McInsertionNode insPn = jointViewPrjN.CreateInsertion(doc, "jointView");
            // The KmView wraps the joint node itself, not the jointView child, so the joint node
            // carries the view type.
            KmView kmViewInfo = new KmView(jointPrjNode);
            kmViewInfo.SetViewType(KmView.KmViewType.k2dJoint);
            
            if (insPn == null)
                return null;
            if (!insPn.SetObject(jointInst.DbEntity))
                return null;
         
            jointInst.SetBasePoint(ptAtView_dcs);
            jointInst.BoundSize = rBoundSize;
            jointInst.ViewScale = rJointScale;
            List<McObjectId> originObjects = new List<McObjectId>();
            // Objects first, then plates; the origin list keeps that order.
            foreach (KmObjectInstance item in objInstances)
                originObjects.Add(item.ID);
            foreach (KmPlateInstance item in plateInstances)
                originObjects.Add(item.ID);
            jointInst.OriginObjectsIds = originObjects;
            // The base point is stored as given (document coordinates) and also converted into
            // view coordinates for the origin point.
            jointInst.OriginViewBasePoint_vcs = viewInst.DocToView(ptAtView_dcs);
            if (!jointInst.RebuildClonedObjects())
                return null;
            
            return jointInst;
        }

        /// <summary>
        /// Same construction as the view-based overload, but the group and the origin IDs come
        /// straight from the caller. The point is stored unchanged as both the base point and the
        /// origin point, with no conversion to view coordinates. A null group gives null.
        /// </summary>
        public KmJointInstance CreateJoint(KmGroup srcGroupFrom /* can be null */, List<McObjectId> originObjectsIds, Point3d ptAtView_dcs, double rBoundSize, double rJointScale,
            McDocument docIn, McPrjNode srcPrjNode)
        {
            if (m_RootPrjNode == null)
                return null;

            McDocument doc = docIn;
            if (doc == null)
                doc = McDocumentsManager.GetActiveSheet();
            if (doc == null)
                return null;

            if (null == srcGroupFrom)
                return null;

            if (srcGroupFrom.GroupType != KmGroup.KmGroupType.kConstruction)
                return null;
            KmJointInstance jointInst = McObjectManager.Create(KmUtil.KmJointInstanceClassTypeID) as KmJointInstance;
            if (!McObjectManager.Add2Document(jointInst.DbEntity, doc))
                return null;

            McPrjNode grpPrjNode = srcGroupFrom.PrjNode;
            McPrjNode jointPrjNode;
            if (srcPrjNode != null)
                jointPrjNode = srcPrjNode;
            else
                jointPrjNode = grpPrjNode.Create("joint");
            jointPrjNode.Name = "joint";
            McPrjNode jointViewPrjN = jointPrjNode.Create("jointView");
            jointViewPrjN.Name = "jointView";
            McInsertionNode insPn = jointViewPrjN.CreateInsertion(doc, "jointView");
            KmView kmViewInfo = new KmView(jointPrjNode);
            kmViewInfo.SetViewType(KmView.KmViewType.k2dJoint);
            
            if (insPn == null)
                return null;
            if (!insPn.SetObject(jointInst.DbEntity))
                return null;

            jointInst.SetBasePoint(ptAtView_dcs);
            jointInst.BoundSize = rBoundSize;
            jointInst.ViewScale = rJointScale;
            jointInst.OriginObjectsIds = originObjectsIds;
            jointInst.OriginViewBasePoint_vcs = ptAtView_dcs;
            if (!jointInst.RebuildClonedObjects())
                return null;

            return jointInst;
        }

        /// <summary>
        /// Creates a group node and attaches it under the parent group, or under the type's root
        /// node when there is no parent. Defaults: levels 0 to 3000 for a root group (a child
        /// copies its parent's levels), included in calculations, designation "00.00" for
        /// construction groups, a random assembly color, and specification inclusion inherited from
        /// the parent. Assembly positions are shown for all objects only in KMD groups.
        /// </summary>
        public KmGroup _CreateGroup(KmGroup parentGroup, string grpTypeName, PrjType prjType)
        {
            // A child group is created in the parent group's project; ByContext then takes the
            // parent's type.
            KmProject projInst = parentGroup == null ? this : parentGroup.Project;
            if (projInst == null || projInst.PrjNode == null)
                return null;
            if (prjType == PrjType.ByContext && parentGroup != null)
                prjType = parentGroup.ProjType;
            McPrjNode rootPrjNode = null;
            if (parentGroup != null)
                rootPrjNode = parentGroup.PrjNode;
            else rootPrjNode = projInst.GetRootNodeForPrjType(prjType);
            if (rootPrjNode == null)
                return null;
            // The node is created under the project's root node and then moved or attached under
            // rootPrjNode with AddChild.
            McPrjNode groupPrjNode = projInst.PrjNode.Create(grpTypeName);
            if (groupPrjNode == null)
                return null;
            groupPrjNode.Name = grpTypeName;
            KmGroup newGrp = new KmGroup(groupPrjNode);
            if (parentGroup == null)
            {
                rootPrjNode.AddChild(groupPrjNode, false);
                newGrp.SetBottomLevel(0.0);
                newGrp.SetTopLevel(3000.0);
            }
            else
            {
                parentGroup.PrjNode.AddChild(groupPrjNode, false);
                newGrp.SetBottomLevel(parentGroup.BottomLevel);
                newGrp.SetTopLevel(parentGroup.TopLevel);
            }
            newGrp.IncludeInCalc = true;
            if (newGrp.GroupType == KmGroup.KmGroupType.kConstruction)
                newGrp.Designation = "00.00";
            newGrp.SetRandomAsmColor();
            if (parentGroup != null)
                newGrp.IncludeInSpecification = parentGroup.IncludeInSpecification;
            else newGrp.IncludeInSpecification = true;
            if (prjType == PrjType.KMD)
                newGrp.ShowAsmPosForObjects = KmGroup.AsmPosForObjects.AllObjects;
            else
                newGrp.ShowAsmPosForObjects = KmGroup.AsmPosForObjects.None;
            return newGrp;
        }

        public KmGroup CreateRootConstruction(PrjType prjType)
        {
            return _CreateGroup(null, "kmconstruction", prjType);
        }
        
        /// <summary>
        /// Returns the active group when it matches the requested type (ByContext accepts any);
        /// otherwise the first root group of that type. When none exists and creation is allowed, a
        /// root construction group is created, and it is activated only when no group was active at
        /// all. Example: the active group is KM and RF is requested with no RF groups, so an RF
        /// group is created but the KM group stays active.
        /// </summary>
        public KmGroup GetWorkingGroup(bool CreateIfNotExist, PrjType prjType)
        {
            if (m_RootPrjNode == null)
                return null;
            
            KmGroup uGrp = GetActiveGroup();
            KmGroup group = uGrp;
            if (group == null || (uGrp.ProjType != prjType && prjType != PrjType.ByContext))
            {
                group = null;
                List<KmGroup> vGroups = GetRootGroups(prjType);
                if (vGroups != null)
                {
                    if (vGroups.Count > 0)
                        group = vGroups[0];
                }
                if (group == null)
                    if (CreateIfNotExist)
                    {
                        group = CreateRootConstruction(prjType);
                        if (uGrp == null)
                            if (group != null)
                                ActivateGroup(group);
                    }
            }
            return group;
        }

        /// <summary>
        /// Adds a "plateobj" node to the destination group's plates directory and copies the plate
        /// sync properties of the source meta plate onto it. Returns null for missing inputs, a
        /// missing directory or any exception.
        /// </summary>
        public KmMetaPlate CopyPlate(KmGroup dstGroup, KmMetaPlate srcPlate)
        {
            try
            {
                if (dstGroup == null || dstGroup.PrjNode == null || srcPlate == null || srcPlate.PrjNode == null)
                    return null;
                McPrjNode platesDirYNode = dstGroup.GetPlatesDirNode();
                if (platesDirYNode == null)
                    return null;
                McPrjNode plateNode = platesDirYNode.Create("plateobj");
                plateNode.Name = "plateobj";
                KmProjAdapter.CopyProps_Specific(srcPlate.PrjNode, plateNode, KmProjAdapter._getPropsToSyncForPlate());
                return new KmMetaPlate(plateNode);
            }
            catch { }            
            return null;
        }

        /// <summary>
        /// Copies the selected meta objects, with their drawn instances, into destGroup. One
        /// displacement transform is computed for all collected instance entities, then each meta
        /// object is copied with placement skipped so the shared transform applies. A failed
        /// instance copy falls back to a copy of the meta data alone. Returns null with bOk false
        /// when the group has no view or a Km copy fails; Rf failures are only skipped.
        /// </summary>
        public List<McObjectId> CopyAllMetaObjsIncludeInstances(KmGroup destGroup, List<McObjectId> nodesIds, bool bIsCut, out bool bOk)
        {
            bOk = false;
            List<IKmGenericMetaObj> vKmMetaObjs = new List<IKmGenericMetaObj>();
            List<RfMetaObject> vRfMetaObjs = new List<RfMetaObject>();
            List<McObjectId> metaObjIds = new List<McObjectId>();
            List<McObjectId> objIds = new List<McObjectId>();
            bool isGloabal;
            KmViewInstance exampleKvi = destGroup.SelectViewInDraw(out isGloabal);
            if (exampleKvi == null)
                return null;
            foreach (McObjectId nodeId in nodesIds)
            {
                McPrjNode node = m_RootPrjNode.Project.GetNode(nodeId.ToGuid()) as McPrjNode;
                if (node == null) continue;
                // These four node names are handled as Km generic meta objects; other nodes count
                // only when their node type is "rfmetaobject".
                if (node.Name == "kmmetaobj"
                    || node.Name == "metaplate"
                    || node.Name == "metapile"
                    || node.Name == "metafence")
                {
                    IKmGenericMetaObj kmMetaObj = KmProject.GetKmGenericMetaObject(node.Name, node);
                    if (kmMetaObj == null)
                        continue;
                    vKmMetaObjs.Add(kmMetaObj);
                    foreach (IKmGenericObjInst inst in kmMetaObj.GetGenericInstances(true))
                        objIds.Add(inst.GetDbEntity().ID);
                }
                else if (node.NodeType == "rfmetaobject")
                {
                    RfMetaObject rfMetaObj = RfMetaObject.CreateMetaObject(node);
                    if (rfMetaObj == null)
                        continue;
                    vRfMetaObjs.Add(rfMetaObj);
                    foreach (var inst in rfMetaObj.GetGenericInstances(true, false))
                        objIds.Add(inst.GetDbEntity().ID);
                }
            }

            // Stays the identity when no instance entities were found, for example meta objects
            // without drawn instances.
            Matrix3d dispTfm = Matrix3d.Identity;
            if(objIds.Count > 0)
                if (!exampleKvi._copyToAnotherGrp_getDispTfm(out dispTfm, objIds))
                    return null;
            // A Km meta object that cannot be copied at all aborts the whole batch with null.
            foreach (IKmGenericMetaObj srcMetaObj in vKmMetaObjs)
            {
                IKmGenericMetaObj metaObj = CopyKmMetaObjIncludeInstances(destGroup, srcMetaObj, bIsCut, dispTfm, exampleKvi, true);
                if(metaObj == null)
                {
                    bool dummyBool = false;
                    metaObj = KmGenericObjects.CopyKmGenericMetaObject(destGroup, srcMetaObj, false, null, false, ref dummyBool);
                }
                if (metaObj == null)
                    return null;
                metaObjIds.Add(metaObj.PrjNode.ID);
            }
            // Unlike the Km loop, an Rf meta object that cannot be copied is left out and the
            // batch goes on.
            foreach (RfMetaObject rfMetaObj in vRfMetaObjs)
            {
                RfMetaObject metaObj = CopyRfMetaObjIncludeInstances(destGroup, rfMetaObj, bIsCut, dispTfm, exampleKvi, true);
                if (metaObj == null)
                {
                    metaObj = CopyRfMetaObject(destGroup, rfMetaObj);
                }
                if (metaObj != null)
                    metaObjIds.Add(metaObj.PrjNode.ID);
            }
            bOk = true;
            return metaObjIds;
        }

        /// <summary>
        /// Copies (bIsCut false) or moves (bIsCut true) every instance of a Km meta object into
        /// newKvi, which defaults to the view chosen for destGroup. Copy clones each entity and
        /// lets the source view build the destination model; the destination meta object is taken
        /// from the first clone. Move rebinds each object to one copied meta object and moves
        /// marker references between views. Returns null when the meta object has no instances.
        /// </summary>
        public IKmGenericMetaObj CopyKmMetaObjIncludeInstances(KmGroup destGroup, IKmGenericMetaObj srcMetaObj, bool bIsCut, Matrix3d tfm, KmViewInstance newKvi = null, bool bWOPlacement = false)
        {
            List<IKmGenericObjInst> instances = srcMetaObj.GetGenericInstances(true);
            if (instances.Count < 1)
                return null;
            if (newKvi == null)
            {
                bool isGloabal;
                newKvi = destGroup.SelectViewInDraw(out isGloabal);
            }
            IKmGenericMetaObj destMetaObj = null;
            bool wasAddedModel = false;
            Dictionary<McObjectId, McObjectId> oldObjModToNew = new Dictionary<McObjectId, McObjectId>();
            Dictionary<McObjectId, McObjectId> old2newEntId = new Dictionary<McObjectId, McObjectId>();

            foreach (IKmGenericObjInst instance in instances)
            {
                KmViewInstance srcView = instance.HostViewInst;
                if (!bIsCut)
                {
                    McDbEntity newEntity = instance.GetDbEntity().Clone() as McDbEntity;
                    // An instance whose entity cannot be cloned, wrapped or added to a document is
                    // skipped, and so is one the view method refuses; it gets no entry in the map
                    // of old to new IDs.
                    if (newEntity == null) continue;
                    
                    IKmGenericObjInst newInstance = newEntity.Entity as IKmGenericObjInst;
                    if (newInstance == null) continue;
                    
                    newInstance.GetDbEntity().AddToCurrentDocument();
                    if (newInstance.GetDbEntity().DocumentID.IsNull) continue;
                    
                    Matrix3d objDispTfm = Matrix3d.Identity;
                    //Get distance from old object model plane to view plane
                    if (!srcView._copyToAnotherGrp_copyKmGenericObjInst(newKvi, instance, newInstance, oldObjModToNew, true, ref objDispTfm, ref wasAddedModel))
                        continue;
                    // Used after the loop to place every clone and to rebuild its mark note from
                    // the matching source.
                    old2newEntId.Add(instance.GetDbEntity().ID, newInstance.GetDbEntity().ID);
                    
                    if (destMetaObj == null)
                        destMetaObj = newInstance.KmO.MetaObj;
                }
                else
                {
                    // In move mode the destination meta object is created once, on the first
                    // instance, and reused for the rest.
                    if (destMetaObj == null)
                        destMetaObj = KmGenericObjects.CopyKmGenericMetaObject(destGroup, srcMetaObj, true, null, true, ref wasAddedModel);
                    IKmGenericObj kmGenObj = instance.KmO;
                    if (kmGenObj == null) continue;

                    // The object is unbound from the source meta object, its node is copied into
                    // destGroup, the copy is bound to the destination meta object, and the
                    // existing instance is re-attached to the copy and moved to the new view.
                    KmGenericObjects.UnbindKmObject(srcMetaObj, kmGenObj);
                    IKmGenericObj newKmGenericObj = srcMetaObj.Project.CopyKmGenericObject(kmGenObj, destGroup);
                    KmGenericObjects.BindKmObject(destMetaObj, newKmGenericObj, false);

                    newKvi.AttachKmObjInstToProject(newKmGenericObj, instance);
                    instance.ChangeView(newKvi);

                    // Marker references leave the old view and enter the new one. A plain mark
                    // note is referenced only if the new view does not already hold it; piles move
                    // their mark text, and fences move each element's note and their board mark.
                    McObjectId markerId = instance.MarkNoteID;
                    if (!markerId.IsNull)
                    {
                        if(srcView != null)
                            srcView.DereferenceDesignObject(markerId);
                        if (!newKvi.ContainsOtherObj(markerId))
                            newKvi.ReferenceDesignObject(markerId);
                    }
                    else if (instance is KmPileInst)
                    {
                        KmPileInst newPileInst = instance as KmPileInst;
                        if (newPileInst != null)
                        {
                            if (!newPileInst.MarkTextID.IsNull)
                            {
                                markerId = newPileInst.MarkTextID;
                                if (srcView != null)
                                    srcView.DereferenceDesignObject(markerId);
                                newKvi.ReferenceDesignObject(markerId);
                            }
                        }
                    }
                    else if (instance is KmFenceInst)
                    {
                        KmFenceInst newFenceInst = instance as KmFenceInst;
                        foreach (var item in newFenceInst.PropsElements)
                        {
                            if (srcView != null)
                                srcView.DereferenceDesignObject(item.Value.MarkNoteId);
                            newKvi.ReferenceDesignObject(item.Value.MarkNoteId);
                        }
                        if (srcView != null)
                            srcView.DereferenceDesignObject(newFenceInst.BoardMarkId);
                        newKvi.ReferenceDesignObject(newFenceInst.BoardMarkId);
                    }
                    // The mark note is rebuilt after the move so its content reflects the new
                    // binding.
                    instance.SetMarkNoteContent();
                    if (srcView != null)
                        srcView.Redraw(false);
                }
            }
            // Placement runs only in copy mode. When bWOPlacement is false, the transform is
            // computed here from the clones, and when that call returns false nothing is moved.
            // When it is true, the caller's transform is applied unconditionally.
            if (!bIsCut)
            {
                bool isGloabal = true;
                if(!bWOPlacement)
                    isGloabal = newKvi._copyToAnotherGrp_getDispTfm(out tfm, old2newEntId.Values.ToList());

                if (isGloabal)
                {
                    foreach (var idsPair in old2newEntId)
                    {
                        McDbEntity srcEnt = idsPair.Key.GetObjectOfType<McDbEntity>();
                        McDbEntity dstEnt = idsPair.Value.GetObjectOfType<McDbEntity>();
                        if (srcEnt == null || dstEnt == null) continue;

                        // Each clone is moved, then its mark note is rebuilt from the matching
                        // source instance according to its type (object, plate, pile or fence).
                        dstEnt.Transform(tfm);
                        if (dstEnt.Entity is KmObjectInstance)
                        {
                            KmObjectInstance dstObjInst = dstEnt.Entity as KmObjectInstance;
                            KmObjectInstance srcObjInst = srcEnt.Entity as KmObjectInstance;
                            if (dstObjInst != null && srcObjInst != null)
                                dstObjInst.RebuildMarkNote(srcObjInst);
                        }
                        else if (dstEnt.Entity is KmPlateInstance)
                        {
                            KmPlateInstance dstPlateInst = dstEnt.Entity as KmPlateInstance;
                            KmPlateInstance srcPlateInst = srcEnt.Entity as KmPlateInstance;
                            if (dstPlateInst != null && srcPlateInst != null)
                                dstPlateInst.RebuildMarkNote(srcPlateInst);
                        }
                        else if (dstEnt.Entity is KmPileInst)
                        {
                            KmPileInst dstPileInst = dstEnt.Entity as KmPileInst;
                            KmPileInst srcPileInst = srcEnt.Entity as KmPileInst;
                            if (dstPileInst != null && srcPileInst != null)
                                dstPileInst.RebuildMarkNote(srcPileInst);
                        }
                        else if (dstEnt.Entity is KmFenceInst)
                        {
                            KmFenceInst dstFenceInst = dstEnt.Entity as KmFenceInst;
                            KmFenceInst srcFenceInst = srcEnt.Entity as KmFenceInst;
                            if (dstFenceInst != null && srcFenceInst != null)
                                dstFenceInst.RebuildMarkNote(srcFenceInst);
                        }
                    }
                }
            }
            return destMetaObj;
        }

        /// <summary>
        /// Convenience overload: uses and updates the group's stored transfer info and reuses an
        /// existing copy when one is recorded there.
        /// </summary>
        public KmMetaObject CopyMetaObject(KmGroup dstGroup, KmMetaObject srcMetaobj)
        {
            bool dummyChk = false;
            return CopyMetaObject(dstGroup, srcMetaobj, true, null, false, ref dummyChk);
        }
        /// <summary>
        /// Copies a meta object's data into dstGroup. With bTryToReuseCopy, a copy already recorded
        /// for this source (in the group's stored map first, then the caller's map) is returned
        /// instead. Across projects the object type is synced first and the copy fails on a prefix
        /// mismatch. The new ID is recorded in both maps, and bTransferInfoWasUpdated is set.
        /// </summary>
        public static KmMetaObject CopyMetaObject(KmGroup dstGroup, KmMetaObject srcMetaobj,
            bool bAutoupdateIdsTransferInfo, Dictionary<McObjectId, McObjectId> idsTransferInfo, bool bTryToReuseCopy, ref bool bTransferInfoWasUpdated)
        {
            try
            {
                if (dstGroup == null || dstGroup.PrjNode == null
                    || srcMetaobj == null || srcMetaobj.PrjNode == null)
                    return null;

                bool bDifProjs = dstGroup.Project != srcMetaobj.Project;
                Dictionary<McObjectId, McObjectId> idsTransferInfoCur = null;
                if (bAutoupdateIdsTransferInfo)
                    idsTransferInfoCur = dstGroup.GetTransferredIdsInfo();
                
                KmMetaObject res = null;
                if (bTryToReuseCopy)
                {
                    McObjectId dstMetaObjId;
                    McBasePrjNode node2reuse = null;
                    // Lookups go through the destination project's node table, so a recorded ID
                    // whose node was deleted gives no reuse and a new copy is made.
                    if (idsTransferInfoCur != null && idsTransferInfoCur.TryGetValue(srcMetaobj.ID, out dstMetaObjId))
                        node2reuse = dstGroup.Project.Project.GetNode(dstMetaObjId.ToGuid());
                    if (node2reuse == null && idsTransferInfo != null && idsTransferInfo.TryGetValue(srcMetaobj.ID, out dstMetaObjId))
                        node2reuse = dstGroup.Project.Project.GetNode(dstMetaObjId.ToGuid());
                    if (node2reuse != null)
                    {
                        McPrjNode node = node2reuse.Cast<McPrjNode>();
                        if (node != null)
                        {
                            res = new KmMetaObject(node);
                            return res;
                        }
                    }
                }

                if (bDifProjs)
                {
                    String strMetaTypeId = srcMetaobj.ObjectTypeID;
                    String str_objPrtPos = srcMetaobj.PartPositionPrefix;
                    RfElementType rfRes = srcMetaobj.Project.GetRfElement("PartKM");
                    if (rfRes != null)
                    {
                        RfElementType.RfTypeData subType;
                        rfRes.GetSubTypeByID(strMetaTypeId, out subType);
                        // A missing subtype reaches SynchronizeObjTypes as null, which returns
                        // false and aborts the copy.
                        if (!KmProject.SynchronizeObjTypes(subType, dstGroup.Project))
                        {
                            KmUtil.DbgErrMsg("Cannot copy KmMetaObject to another project because of an incorrect objectType or prefix");
                            return null;
                        }
                    }
                }

                res = dstGroup.Project.CreateMetaObject(dstGroup, srcMetaobj.ObjectTypeID);
                if (res == null) return null;
                if (idsTransferInfoCur != null)
                {
                    // The group's map is written back at once, so later copies into the same group
                    // reuse this one.
                    idsTransferInfoCur[srcMetaobj.ID] = res.ID;
                    dstGroup.SetTransferredIdsInfo(idsTransferInfoCur);
                    bTransferInfoWasUpdated = true;
                }
                if (idsTransferInfo != null)
                {
                    idsTransferInfo[srcMetaobj.ID] = res.ID;
                    bTransferInfoWasUpdated = true;
                }

                // All Km properties except the excluded ones are copied first; the six listed
                // below are then copied explicitly.
                KmProjAdapter.CopyPropsKm_allWoExcluded(srcMetaobj.PrjNode, res.PrjNode, true);
                List<string> vPropsToUpdate = new List<string>();
                vPropsToUpdate.Add("prtnumber");
                vPropsToUpdate.Add("prtdsgn");
                vPropsToUpdate.Add("prtmat");
                vPropsToUpdate.Add("UniqBoE");
                vPropsToUpdate.Add("prtcount");
                vPropsToUpdate.Add("prtlength");
                KmProjAdapter.CopyProps_Specific(srcMetaobj.PrjNode, res.PrjNode, vPropsToUpdate);
                res.SetPartPosition(srcMetaobj.PartPositionWS);
                // Across projects the reference to the instance that supplies the length is
                // cleared.
                if (bDifProjs)
                    res.IdObjInstGetLengthFrom = McObjectId.Null;
                return res;
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Builds the wrapper matching a meta object node name; any other name gives null.
        /// </summary>
        public static IKmGenericMetaObj GetKmGenericMetaObject(string strObjType, McPrjNode objNode)
        {
            switch (strObjType)
            {
                case "kmmetaobj":
                    return new KmMetaObject(objNode);
                case "metaplate":
                    return new KmMetaPlate(objNode);
                case "metafence":
                    return new KmMetaFence(objNode);
                case "metapile":
                    return new KmMetaPile(objNode);
                case "metaboltedconnection":
                    return new KmMetaBoltedConnection(objNode);
            }
            return null;
        }

        /// <summary>
        /// Builds the object wrapper matching a node name; names are matched case-sensitively, so
        /// "pileObj" and "elementObj" must keep their exact casing, and any other name gives null.
        /// </summary>
        public static IKmGenericObj GetKmGenericObject(string strObjType, McPrjNode objNode)
        {
            switch (strObjType)
            {
                case "kmobj":
                    return new KmObject(objNode);
                case "plateobj":
                    return new KmPlate(objNode);
                case "fenceobj":
                    return new KmFence(objNode);
                case "pileObj":
                    return new KmPile(objNode);
                case "elementObj":
                    return new KmElement(objNode);
                case "boltconnobj":
                    return new KmBoltedConnection(objNode);
            }
            return null;
        }

        
        /// <summary>
        /// Creates a "metapile" node in the group's "metapiles" directory with position number
        /// KmUtil.FindMinFreePosNumber chooses from the group's existing pile numbers, written
        /// after a fixed prefix. The group must belong to this project. All group positions are
        /// then updated; any exception gives null.
        /// </summary>
        public KmMetaPile CreateMetaPile(KmGroup HostGroup)
        {
            int nPosNumber = 1;
            try
            {
                if (m_RootPrjNode == null || null == HostGroup || HostGroup.PrjNode == null)
                    return null;
                if (ID != HostGroup.Project.ID)
                    return null;
                nPosNumber = 1;
                List<IKmGenericMetaObj> metaObjs = HostGroup.GetContainingKmMetaObjects("metapiles", "metapile", "Pile");
                List<int> vUsedPositionsNumbers = new List<int>();
                foreach (IKmGenericMetaObj metaObj in metaObjs)
                    vUsedPositionsNumbers.Add(metaObj.PartPositionNumber);
                nPosNumber = KmUtil.FindMinFreePosNumber(vUsedPositionsNumbers);
                McPrjNode metaPilesDirNode = HostGroup.PrjNode.GetOrCreateChild("metapiles");
                metaPilesDirNode.Name = "metapiles";
                McPrjNode platePrjNode = metaPilesDirNode.Create("metapile");
                platePrjNode.Name = "metapile";
                platePrjNode.ObjectProperties["prtpos"] = "Св" + nPosNumber.ToString();
                KmMetaPile metaPileInfo = new KmMetaPile(platePrjNode);
                HostGroup.UpdateAllNodesAndPos();
                return metaPileInfo;
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Same pattern for fences. The prefix and objType come from the "Fence" subtype of
        /// "PartKM", or "NoPrefix" without that subtype. When the project has no "PartKM" element,
        /// neither objType nor prtpos is written.
        /// </summary>
        public KmMetaFence CreateMetaFence(KmGroup HostGroup)
        {
            int nPosNumber = 1;
            try
            {
                if (m_RootPrjNode == null || null == HostGroup || HostGroup.PrjNode == null)
                    return null;
                if (ID != HostGroup.Project.ID)
                    return null;
                nPosNumber = 1;
                List<IKmGenericMetaObj> metaObjs = HostGroup.GetContainingKmMetaObjects("metafences", "metafence", "Fence");
                List<int> vUsedPositionsNumbers = new List<int>();
                foreach (IKmGenericMetaObj metaObj in metaObjs)
                    vUsedPositionsNumbers.Add(metaObj.PartPositionNumber);
                nPosNumber = KmUtil.FindMinFreePosNumber(vUsedPositionsNumbers);
                McPrjNode metaFencesDirNode = HostGroup.PrjNode.GetOrCreateChild("metafences");
                metaFencesDirNode.Name = "metafences";
                McPrjNode platePrjNode = metaFencesDirNode.Create("metafence");
                platePrjNode.Name = "metafence";
                RfElementType rfRes = GetRfElement("PartKM");
                if (rfRes != null)
                {
                    RfElementType.RfTypeData subType;
                    rfRes.GetSubTypeByID("Fence", out subType);
                    string strPrefix = "";
                    if (subType != null)
                    {
                        strPrefix = subType.Prefix;
                        platePrjNode.ObjectProperties["objType"] = subType.ID;
                    }
                    else strPrefix = "NoPrefix";
                    platePrjNode.ObjectProperties["prtpos"] = strPrefix + nPosNumber.ToString();
                }
                KmMetaFence metaFenceInfo = new KmMetaFence(platePrjNode);
                HostGroup.UpdateAllNodesAndPos();
                return metaFenceInfo;
            }
            catch { }
            return null;
        }

        /// <summary>
        /// The numbers considered depend on the group setting. Without plate and assembly sync,
        /// they are the part numbers of meta plates of the same type. With sync, they are the
        /// assembly positions of all meta objects, and the chosen number also becomes the new
        /// plate's assembly position instead of a full renumbering.
        /// </summary>
        public KmMetaPlate CreateMetaPlate(KmGroup HostGroup, string strObjectType)
        {
            if (string.IsNullOrEmpty(strObjectType))
                return null;
            try
            {
                if (m_RootPrjNode == null || null == HostGroup || HostGroup.PrjNode == null)
                    return null;
                if (ID != HostGroup.Project.ID)
                    return null;

                int nPosNumber = 1;
                List<int> vUsedPositionsNumbers = new List<int>();
                if (!HostGroup.SyncPlateAsmPosAndPartPos)
                {
                    List<IKmGenericMetaObj> vMetaPlates = HostGroup.GetContainingKmMetaObjects("metaplates", "metaplate",
                        strObjectType);

                    foreach (IKmGenericMetaObj metaObj in vMetaPlates)
                        vUsedPositionsNumbers.Add(metaObj.PartPositionNumber);
                }
                else
                {
                    List<IKmGenericMetaObj> vKmObjs = HostGroup.GetContainingAllKmMetaObjects();
                    foreach (IKmGenericMetaObj kmObj in vKmObjs)
                        vUsedPositionsNumbers.Add(kmObj.AsmPosition);
                }
                nPosNumber = KmUtil.FindMinFreePosNumber(vUsedPositionsNumbers);
                McPrjNode metaPilesDirNode = HostGroup.PrjNode.GetOrCreateChild("metaplates");
                metaPilesDirNode.Name = "metaplates";
                McPrjNode platePrjNode = metaPilesDirNode.Create("metaplate");
                platePrjNode.Name = "metaplate";
                RfElementType rfRes = GetRfElement("PartKM");
                if (rfRes != null)
                {
                    RfElementType.RfTypeData subType;
                    rfRes.GetSubTypeByID(strObjectType, out subType);
                    string strPrefix = "";
                    if (subType != null)
                    {
                        strPrefix = subType.Prefix;
                        platePrjNode.ObjectProperties["objType"] = subType.ID;
                    }
                    else strPrefix = "NoPrefix";
                    platePrjNode.ObjectProperties["prtpos"] = strPrefix + nPosNumber.ToString();
                }
                KmMetaPlate plateInfo = new KmMetaPlate(platePrjNode);
                if (HostGroup.SyncPlateAsmPosAndPartPos)
                    KmGenericObjects.SetPositionInAsm(plateInfo, nPosNumber);
                else HostGroup.UpdateAllNodesAndPos();
                return plateInfo;
            }
            catch { }
            return null;
        }
        
        /// <summary>
        /// Same pattern for bolted connections, except that the subtype "MountDetail3D" is looked
        /// up in the "Part" element rather than "PartKM".
        /// </summary>
        public KmMetaBoltedConnection CreateMetaBoltedConnection(KmGroup HostGroup)
        {
            int nPosNumber = 1;
            try
            {
                if (m_RootPrjNode == null || null == HostGroup || HostGroup.PrjNode == null)
                    return null;
                if (ID != HostGroup.Project.ID)
                    return null;
                nPosNumber = 1;
                List<IKmGenericMetaObj> metaObjs = HostGroup.GetContainingKmMetaObjects("metaboltedconnections",
                    "metaboltedconnection", "MountDetail3D");
                List<int> vUsedPositionsNumbers = new List<int>();
                foreach (IKmGenericMetaObj metaObj in metaObjs)
                    vUsedPositionsNumbers.Add(metaObj.PartPositionNumber);
                nPosNumber = KmUtil.FindMinFreePosNumber(vUsedPositionsNumbers);
                McPrjNode metaBoltedConnsDirNode = HostGroup.PrjNode.GetOrCreateChild("metaboltedconnections");
                metaBoltedConnsDirNode.Name = "metaboltedconnections";
                McPrjNode platePrjNode = metaBoltedConnsDirNode.Create("metaboltedconnection");
                platePrjNode.Name = "metaboltedconnection";
                RfElementType rfRes = GetRfElement("Part");
                if (rfRes != null)
                {
                    RfElementType.RfTypeData subType;
                    rfRes.GetSubTypeByID("MountDetail3D", out subType);
                    string strPrefix = "";
                    if (subType != null)
                    {
                        strPrefix = subType.Prefix;
                        platePrjNode.ObjectProperties["objType"] = subType.ID;
                    }
                    else strPrefix = "NoPrefix";
                    platePrjNode.ObjectProperties["prtpos"] = strPrefix + nPosNumber.ToString();
                }
                KmMetaBoltedConnection plateInfo = new KmMetaBoltedConnection(platePrjNode);
                HostGroup.UpdateAllNodesAndPos();
                return plateInfo;
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Creates a "metaelement" node for the given element type, numbered among the group's
        /// existing meta elements. Like plates, its assembly position is set directly when the
        /// group syncs plate and assembly positions. Exceptions go to the debug output and give
        /// null.
        /// </summary>
        public KmMetaElement CreateMetaElement(KmGroup hostGroup, string elementTypeId)
        {
            if (String.IsNullOrEmpty(elementTypeId))
                return null;

            if (m_RootPrjNode == null || hostGroup == null)
                return null;

            McPrjNode parentNode = hostGroup.PrjNode;
            if (parentNode == null)
                return null;

            try
            {
                if (ID != hostGroup.Project.ID)
                    return null;
                int index = 1;
                List<KmMetaElement> metaElements = hostGroup.GetContainingMetaElements();
                List<int> posIndecies = new List<int>();
                foreach (var metaElement in metaElements)
                    posIndecies.Add(metaElement.PartPositionNumber);
                index = KmUtil.FindMinFreePosNumber(posIndecies);

                McPrjNode metaElementsDirNode = parentNode.GetOrCreateChild("metaelements");
                metaElementsDirNode.Name = "metaelements";

                McPrjNode elementPrjNode = metaElementsDirNode.Create("metaelement");
                elementPrjNode.Name = "metaelement";

                RfElementType xRes = GetRfElement("PartKM");

                if (xRes != null)
                {
                    RfElementType.RfTypeData subType;
                    xRes.GetSubTypeByID(elementTypeId, out subType);
                    string prefix = "";
                    
                    if (subType != null)
                    {
                        prefix = subType.Prefix;
                        elementPrjNode.ObjectProperties["objType"] = subType.ID;
                    }
                    else
                        prefix = "NoPrefix";

                    elementPrjNode.ObjectProperties["prtpos"] = prefix + index.ToString();
                }

                KmMetaElement metaElementInfo = new KmMetaElement(elementPrjNode);
                if (hostGroup.SyncPlateAsmPosAndPartPos)
                    KmGenericObjects.SetPositionInAsm(metaElementInfo, index);
                else hostGroup.UpdateAllNodesAndPos();
                return metaElementInfo;
            }
            catch (System.Exception ex)
            {
                McContext.DebugOutputMessage(ex);
            }
            return null;
        }
        
        /// <summary>
        /// Generic form of the Create* methods above: the caller names the directory node, item
        /// node and object type. Only "metaplate" with plate and assembly sync numbers among
        /// assembly positions, only "metaboltedconnection" takes its subtype from "Part", and only
        /// plates get their assembly position set directly. A failure logs the type name and gives
        /// null.
        /// </summary>
        public IKmGenericMetaObj CreateKmGenericMetaObject(string strNodeObjs, string strNodeObj, KmGroup HostGroup, string strObjectType)
        {
            try
            {
                if (m_RootPrjNode == null || null == HostGroup || HostGroup.PrjNode == null || strObjectType == null)
                    return null;
                if (ID != HostGroup.Project.ID)
                    return null;
                int nPosNumber = 1;
                List<int> vUsedPositionsNumbers = new List<int>();
                if(strNodeObj == "metaplate" && HostGroup.SyncPlateAsmPosAndPartPos)
                {
                    List<IKmGenericMetaObj> kmObjs = HostGroup.GetContainingAllKmMetaObjects();
                    foreach (IKmGenericMetaObj kmObj in kmObjs)
                        vUsedPositionsNumbers.Add(kmObj.AsmPosition);
                }
                else
                {
                    List<IKmGenericMetaObj> metaObjs = HostGroup.GetContainingKmMetaObjects(strNodeObjs, strNodeObj, strObjectType);
                    foreach (IKmGenericMetaObj usedMetaObj in metaObjs)
                        vUsedPositionsNumbers.Add(usedMetaObj.PartPositionNumber);
                }
                nPosNumber = KmUtil.FindMinFreePosNumber(vUsedPositionsNumbers);
                McPrjNode metaPilesDirNode = HostGroup.PrjNode.GetOrCreateChild(strNodeObjs);
                metaPilesDirNode.Name = strNodeObjs;
                McPrjNode platePrjNode = metaPilesDirNode.Create(strNodeObj);
                platePrjNode.Name = strNodeObj;
                string typeID = "PartKM";
				if (strNodeObj == "metaboltedconnection")
					typeID = "Part";
                RfElementType rfRes = GetRfElement(typeID);
                if (rfRes != null)
                {
                    RfElementType.RfTypeData subType;
                    rfRes.GetSubTypeByID(strObjectType, out subType);
                    string strPrefix = "";
                    if (subType != null)
                    {
                        strPrefix = subType.Prefix;
                        platePrjNode.ObjectProperties["objType"] = subType.ID;
                    }
                    else strPrefix = "NoPrefix";
                    platePrjNode.ObjectProperties["prtpos"] = strPrefix + nPosNumber.ToString();
                }
                IKmGenericMetaObj metaObj = GetKmGenericMetaObject(strNodeObj, platePrjNode);
                if (metaObj is KmMetaPlate && HostGroup.SyncPlateAsmPosAndPartPos)
                    KmGenericObjects.SetPositionInAsm(metaObj, nPosNumber);
                else HostGroup.UpdateAllNodesAndPos();
                return metaObj;
            }
            catch{ KmUtil.DbgErrMsg(strObjectType); }
            return null;
        }

        /// <summary>
        /// Creates a "kmmetaobj" node numbered among the group's meta objects of that type. Unlike
        /// the other creators, objType is written before the subtype lookup, so it holds the given
        /// type ID even without a "PartKM" element. The new meta object is set to not count in
        /// linear meters.
        /// </summary>
        public KmMetaObject CreateMetaObject(KmGroup HostGroup, string strObjectType)
        {
            int nPosNumber = 1;
            try
            {
                if (m_RootPrjNode == null || null == HostGroup || HostGroup.PrjNode == null || strObjectType == null || strObjectType.Length == 0)
                    return null;
                if (ID != HostGroup.Project.ID)
                    return null;
                nPosNumber = 1;
                List<KmMetaObject> metaObjs = HostGroup.GetContainingMetaObjects(strObjectType);
                List<int> vUsedPositionsNumbers = new List<int>();
                foreach (KmMetaObject metaObj in metaObjs)
                    vUsedPositionsNumbers.Add(metaObj.PartPositionNumber);
                nPosNumber = KmUtil.FindMinFreePosNumber(vUsedPositionsNumbers);
                McPrjNode metaObjsDirNode = HostGroup.PrjNode.GetOrCreateChild("kmmetaobjs");
                metaObjsDirNode.Name = "kmmetaobjs";
                McPrjNode metaObjPrjNode = metaObjsDirNode.Create("kmmetaobj");
                metaObjPrjNode.Name = "kmmetaobj";
                metaObjPrjNode.ObjectProperties["objType"] = strObjectType;                
                RfElementType rfRes = GetRfElement("PartKM");
                if (rfRes != null)
                {
                    RfElementType.RfTypeData subType;
                    rfRes.GetSubTypeByID(strObjectType, out subType);
                    string strPrefix = "";
                    if (subType != null)
                        strPrefix = subType.Prefix;
                    else strPrefix = "NoPrefix";
                    metaObjPrjNode.ObjectProperties["prtpos"] = strPrefix + nPosNumber.ToString();
                }
                KmMetaObject metaObjInfo = new KmMetaObject(metaObjPrjNode);
                HostGroup.UpdateAllNodesAndPos();
                metaObjInfo.IsLinearMeters = false;
                return metaObjInfo;
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Creates a "kmobj" node in the group's objects directory and initialises it as a column
        /// or non-column object, optionally with a type. When initialisation fails the node is
        /// erased again and null is returned.
        /// </summary>
        public KmObject CreateObjectInGroup(KmGroup hostGroup, bool bColumn, string strObjTypeId = null)
        {
            try
            {
                if (m_RootPrjNode == null) return null;
                if (null == hostGroup || hostGroup.PrjNode == null)
                    return null;
                McPrjNode objNode = hostGroup.GetObjectsDirNode().Create("kmobj");
                objNode.Name = "kmobj";
                KmObject objInfo = new KmObject(objNode);
                if (!objInfo.InitNew(bColumn, strObjTypeId))
                {
                    objNode.Erase(false);
                    return null;
                }
                return objInfo;
            }
            catch { }
            return null;
        }

        /// <summary>
        /// The next four methods create an empty node in the matching group directory and wrap it;
        /// nothing is initialised, and any exception gives null.
        /// </summary>
        public KmPile CreatePileInGroup(KmGroup hostGroup)
        {
            try
            {
                if (m_RootPrjNode == null) return null;
                if (null == hostGroup || hostGroup.PrjNode == null)
                    return null;
                McPrjNode objNode = hostGroup.GetPilesDirNode().Create("pileObj");
                objNode.Name = "pileObj";
                return new KmPile(objNode);
            }
            catch { }
            return null;
        }

        public KmFence CreateFenceInGroup(KmGroup hostGroup)
        {
            try
            {
                if (m_RootPrjNode == null) return null;
                if (null == hostGroup || hostGroup.PrjNode == null)
                    return null;
                McPrjNode objNode = hostGroup.GetFencesDirNode().Create("fenceobj");
                objNode.Name = "fenceobj";
                return new KmFence(objNode);
            }
            catch { }
            return null;
        }

        public KmPlate CreatePlateInGroup(KmGroup hostGroup)
        {
            try
            {
                if (m_RootPrjNode == null) return null;
                if (null == hostGroup || hostGroup.PrjNode == null)
                    return null;
                McPrjNode objNode = hostGroup.GetPlatesDirNode().Create("plateobj");
                objNode.Name = "plateobj";
                return new KmPlate(objNode);
            }
            catch { }
            return null;
        }

        public KmBoltedConnection CreateBoltedConnectionInGroup(KmGroup hostGroup)
        {
            try
            {
                if (m_RootPrjNode == null) return null;
                if (null == hostGroup || hostGroup.PrjNode == null)
                    return null;
                McPrjNode objNode = hostGroup.GetBoltedConnectionsDirNode().Create("boltconnobj");
                objNode.Name = "boltconnobj";
                return new KmBoltedConnection(objNode);
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Same pattern for elements, but exceptions are written to the debug output.
        /// </summary>
        public KmElement CreateElementInGroup(KmGroup hostGroup)
        {
            try
            {
                if (m_RootPrjNode == null)
                    return null;
                if (hostGroup == null || hostGroup.PrjNode == null)
                    return null;
                McPrjNode metaElementsNode = hostGroup.GetElementsDirNode().Create("elementObj");
                metaElementsNode.Name = "elementObj";
                return new KmElement(metaElementsNode);
            }
            catch (System.Exception ex)
            {
                McContext.DebugOutputMessage(ex);
            }
            return null;
        }



        /// <summary>
        /// Gets or creates and names a child of the root node under the given system name and wraps
        /// it as a history node; null for an empty name, an invalid wrapper or an exception.
        /// </summary>
        public KmHistoryNode GetHistory(string historyNodeSystemName)
        {
            if (string.IsNullOrEmpty(historyNodeSystemName))
                return null;
            try
            {
                if (m_RootPrjNode != null)
                {
                    McPrjNode node = m_RootPrjNode.GetChildNode(historyNodeSystemName);
                    if (node == null)
                    {
                        node = m_RootPrjNode.Create(historyNodeSystemName);
                        if(node!=null)
                            node.Name = historyNodeSystemName;
                    }
                    if (node != null)
                        return new KmHistoryNode(node);
                }
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Same get-or-create pattern, returning the raw node.
        /// </summary>
        public McPrjNode GetProjectNode(string nodeSystemName)
        {
            if (string.IsNullOrEmpty(nodeSystemName))
                return null;
            
            McPrjNode retval = null;
            try
            {
                if (m_RootPrjNode != null)
                {
                    retval = m_RootPrjNode.GetChildNode(nodeSystemName);
                    if (retval == null)
                    {
                        retval = m_RootPrjNode.Create(nodeSystemName);
                        if (retval != null)
                            retval.Name = nodeSystemName;
                    }
                }
            }
            catch { }
            return retval;
        }

        /// <summary>
        /// Copies an object node into the directory of destination group named like the source's
        /// parent directory. AddChild with true returns the Guid of the new copy, which is resolved
        /// through this project. The seven listed properties are then copied explicitly, and the
        /// wrapper type follows the new node's name.
        /// </summary>
        public IKmGenericObj CopyKmGenericObject(IKmGenericObj srcKmObj, KmGroup groupTo)
        {
            try
            {
                if (srcKmObj == null || groupTo == null)
                    return null;

                string nodeTypeName = srcKmObj.PrjNode.Parent.Name;

                McPrjNode objSrcNode = srcKmObj.PrjNode;
                McPrjNode objsDirDstNode = groupTo.GetKmObjectsDirNode(nodeTypeName);
                if (objsDirDstNode == null || objSrcNode == null)
                    return null;
                Guid IdNode = objsDirDstNode.AddChild(objSrcNode, true);
                McBasePrjNode newNodeBase = m_RootPrjNode.Project.GetNode(IdNode);
                if (newNodeBase == null)
                    return null;
                McPrjNode newNode = newNodeBase.Cast<McPrjNode>();
                if (newNode == null)
                    return null;

                List<string> metaObjProps = new List<string>();
                metaObjProps.Add("isColumn");
                metaObjProps.Add("objType");
                metaObjProps.Add("Mass");
                metaObjProps.Add("Offset");
                metaObjProps.Add("Rotation");
                metaObjProps.Add("spt");
                metaObjProps.Add("ept");
                KmProjAdapter.CopyProps_Specific(srcKmObj.PrjNode, newNode, metaObjProps);
                return GetKmGenericObject(newNode.Name, newNode);
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Same copy for a KmObject, always into the objects directory.
        /// </summary>
        public KmObject CopyObject(KmObject srcKmObj, KmGroup groupTo)
        {
            try
            {
                if (srcKmObj == null || groupTo == null)
                    return null;
                
                McPrjNode objSrcNode = srcKmObj.PrjNode;
                McPrjNode objsDirDstNode = groupTo.GetObjectsDirNode();
                if (objsDirDstNode == null || objSrcNode == null)
                    return null;
                Guid IdNode = objsDirDstNode.AddChild(objSrcNode, true);
                McBasePrjNode newNodeBase = m_RootPrjNode.Project.GetNode(IdNode);
                if (newNodeBase == null)
                    return null;
                McPrjNode newNode = newNodeBase.Cast<McPrjNode>();
                if (newNode == null)
                    return null;
                
                List<string> metaObjProps = new List<string>();                
                metaObjProps.Add("isColumn");
                metaObjProps.Add("objType");               
                metaObjProps.Add("Mass");
                metaObjProps.Add("Offset");
                metaObjProps.Add("Rotation");
                metaObjProps.Add("spt");
                metaObjProps.Add("ept");
                KmProjAdapter.CopyProps_Specific(srcKmObj.PrjNode, newNode, metaObjProps);
                return new KmObject(newNode);
            }
            catch { }
            return null;
        }
        
        /// <summary>
        /// The next three copies add a copy of the node to the matching directory of the group and
        /// wrap it, with no explicit property copy afterwards.
        /// </summary>
        public KmPlate CopyPlate(KmPlate srcPlate, KmGroup groupTo)
        {
            try
            {
                if (srcPlate == null || groupTo == null)
                    return null;
                McPrjNode objSrcNode = srcPlate.PrjNode;
                McPrjNode objsDirDstNode = groupTo.GetPlatesDirNode();
                if (objsDirDstNode == null || objSrcNode == null)
                    return null;
                Guid IdNode = objsDirDstNode.AddChild(objSrcNode, true);
                McBasePrjNode newNodeBase = m_RootPrjNode.Project.GetNode(IdNode);
                if (newNodeBase == null)
                    return null;
                McPrjNode newNode = newNodeBase.Cast<McPrjNode>();
                if (newNode == null)
                    return null;
                return new KmPlate(newNode);
            }
            catch { }
            return null;
        }

        public KmPile CopyPile(KmPile srcPile, KmGroup groupTo)
        {
            try
            {
                if (srcPile == null || groupTo == null)
                    return null;
                McPrjNode objSrcNode = srcPile.PrjNode;
                McPrjNode objsDirDstNode = groupTo.GetPilesDirNode();
                if (objsDirDstNode == null || objSrcNode == null)
                    return null;
                Guid IdNode = objsDirDstNode.AddChild(objSrcNode, true);
                McBasePrjNode newNodeBase = m_RootPrjNode.Project.GetNode(IdNode);
                if (newNodeBase == null)
                    return null;
                McPrjNode newNode = newNodeBase.Cast<McPrjNode>();
                if (newNode == null)
                    return null;
                return new KmPile(newNode);
            }
            catch { }
            return null;
        }

        public KmFence CopyFence(KmFence srcFence, KmGroup groupTo)
        {
            try
            {
                if (srcFence == null || groupTo == null)
                    return null;
                McPrjNode objSrcNode = srcFence.PrjNode;
                McPrjNode objsDirDstNode = groupTo.GetFencesDirNode();
                if (objsDirDstNode == null || objSrcNode == null)
                    return null;
                Guid IdNode = objsDirDstNode.AddChild(objSrcNode, true);
                McBasePrjNode newNodeBase = m_RootPrjNode.Project.GetNode(IdNode);
                if (newNodeBase == null)
                    return null;
                McPrjNode newNode = newNodeBase.Cast<McPrjNode>();
                if (newNode == null)
                    return null;
                return new KmFence(newNode);
            }
            catch { }
            return null;
        }
        
        /// <summary>
        /// Copies a view node into destGroup, or next to the source when no group is given. The
        /// copy's "InclKmIns" group is emptied, so the new view starts with no included instances.
        /// </summary>
        public KmView CopyViewObject(KmView srcKmView, KmGroup destGroup)
        {
            try
            {
                if (srcKmView == null)
                    return null;

                McPrjNode objSrcNode = srcKmView.PrjNode;                
                McPrjNode objsDirDstNode = null;
                if (null == destGroup)
                    objsDirDstNode = objSrcNode.Parent;
                else objsDirDstNode = destGroup.PrjNode;
                Guid IdNode = objsDirDstNode.AddChild(objSrcNode, true);
                McBasePrjNode newNodeBase = objsDirDstNode.Project.GetNode(IdNode);
                if (newNodeBase == null)
                    return null;
                McPrjNode newNode = newNodeBase.Cast<McPrjNode>();
                if (newNode == null)
                    return null;
                McNodeGroup viewsNodes = newNode.GetGroup("InclKmIns");
                if (viewsNodes != null)
                    viewsNodes.Items.Clear();
                return new KmView(newNode);
            }
            catch { }
            return null;
        }

        /// <summary>
        /// True when the string contains "!id=". For "!0=1A+P1+I1", id 0 gives true and id 1 gives
        /// false; null strings and negative IDs give false.
        /// </summary>
        public static bool DimTypeID_Contains(string strDimTypeID, int idItem)
        {
            if (strDimTypeID == null)
                return false;
            if (idItem < 0)
                return false;
            if (strDimTypeID.IndexOf("!" + idItem.ToString() + "=") < 0)
                return false;
            return true;
        }

        /// <summary>
        /// A DimTypeID is a list of items, each "!index=UID+ParamCodes+Implementation" with a
        /// hexadecimal UID; the fixed sentinel string means "no object" and gives true with null.
        /// For "!0=1A+P1+I1" the split gives "" and "0=1A+P1+I1"; the second item has index 0, UID
        /// 0x1A (26), codes "P1" and implementation "I1", and is looked up in the parametric cache.
        /// </summary>
        public static bool DimTypeID_Parse(string strDimTypeID, out McParametricObject paramObj, int idItem = -1, bool bCountOnly = false)
        {
            if (strDimTypeID == "0!0+0:0+nil")
            {
                paramObj = null;
                return true;
            }
            bool res = false;
            paramObj = null;
            try
            {
                if (strDimTypeID != null)
                {
                    if (strDimTypeID.Length > 0)
                    {
                        // With idItem below zero every item is parsed and the last parsed object
                        // is returned; with an index only that item is parsed. bCountOnly skips
                        // the parsing, leaving paramObj null.
                        string[] itemTokens = strDimTypeID.Split('!');
                        foreach (string token in itemTokens)
                        {
                            string strItem = token;
                            int nIndex = strItem.IndexOf('=');
                            int nItem = (nIndex > 0) ? Convert.ToInt32(strItem.Substring(0, nIndex)) : -1;

                            if (idItem < 0 || idItem == nItem)
                            {
                                if (nIndex > 0)
                                    strItem = strItem.Substring(nIndex + 1);
                                string[] itemTokens2 = strItem.Split('+');
                                if (itemTokens2.Length >= 3 && !bCountOnly)
                                {
                                    ExValue objPar = new ExValue();
                                    Int64 nStdPart_UID;
                                    McParametricObjectRef paramObjRef = new McParametricObjectRef();
                                    paramObjRef.m_ElementID = nStdPart_UID = Int64.Parse(itemTokens2[0], System.Globalization.NumberStyles.HexNumber);
                                    paramObjRef.m_ParamCodes = itemTokens2[1];
                                    paramObjRef.m_Implementation = itemTokens2[2];
                                    paramObj = McParametricDetailedCache.Get(paramObjRef, true);
                                    if (paramObj == null)
                                        KmUtil.DbgErrMsg("Element UID = " + nStdPart_UID.ToString() + " has not been found in the current DB!");
                                }
                            }
                            else
                                continue;
                        }
                        // True whenever a non-empty string is walked without an exception; a
                        // non-numeric index or non-hex UID makes the catch return false.
                        res = true;
                    }
                }
            }
            catch { }
            return res;
        }

        /// <summary>
        /// Same walk as DimTypeID_Parse, but returns the parsed reference itself instead of
        /// resolving it through the parametric cache.
        /// </summary>
        public static bool DimTypeID_ParseRef(string strDimTypeID, out McParametricObjectRef paramObj, int idItem, bool bCountOnly)
        {
            if (strDimTypeID == "0!0+0:0+nil")
            {
                paramObj = null;
                return true;
            }
            bool res = false;
            paramObj = null;
            try
            {
                if (strDimTypeID != null)
                {
                    if (strDimTypeID.Length > 0)
                    {
                        string[] itemTokens = strDimTypeID.Split('!');
                        foreach (string token in itemTokens)
                        {
                            string strItem = token;
                            int nIndex = strItem.IndexOf('=');
                            int nItem = (nIndex > 0) ? Convert.ToInt32(strItem.Substring(0, nIndex)) : -1;

                            if (idItem < 0 || idItem == nItem)
                            {
                                if (nIndex > 0)
                                    strItem = strItem.Substring(nIndex + 1);
                                string[] itemTokens2 = strItem.Split('+');
                                if (itemTokens2.Length >= 3 && !bCountOnly)
                                {
                                    ExValue objPar = new ExValue();
                                    Int64 nStdPart_UID;
                                    McParametricObjectRef paramObjRef = new McParametricObjectRef();
                                    paramObjRef.m_ElementID = nStdPart_UID = Int64.Parse(itemTokens2[0], System.Globalization.NumberStyles.HexNumber);
                                    paramObjRef.m_ParamCodes = itemTokens2[1];
                                    paramObjRef.m_Implementation = itemTokens2[2];
                                    paramObj = paramObjRef;
                                    if (paramObj == null)
                                        KmUtil.DbgErrMsg("Element UID = " + nStdPart_UID.ToString() + " has not been found in the current DB!");
                                }
                            }
                            else
                                continue;
                        }
                        res = true;
                    }
                }
            }
            catch { }
            return res;
        }



        /// <summary>
        /// Replaces the item with the given index with the code for paramObj. The sentinel becomes
        /// a single item "!id=code". Otherwise each non-empty item is written back with a leading
        /// "!", the matching one replaced: "!0=1A+P1+I1!1=2B+P2+I2" with id 1 keeps item 0 and
        /// rewrites item 1. An absent index leaves the items as they were. Invalid input or an
        /// exception gives the sentinel.
        /// </summary>
        public static string DimTypeID_ReplaceObj(string strDimTypeID, int id, McParametricObject paramObj)
        {
            try
            {
                if (strDimTypeID == "0!0+0:0+nil")
                {
                    string strDimTypeID_Part = DimTypeID_CalcForParamObj(paramObj);
                    return ("!" + id.ToString() + "=" + strDimTypeID_Part);
                }
                if (id >= 0 && paramObj != null)
                {
                    if (strDimTypeID != null)
                    {
                        if (strDimTypeID.Length > 0)
                        {
                            string[] itemTokens = strDimTypeID.Split('!');
                            string strDimTypeID_Part = DimTypeID_CalcForParamObj(paramObj);
                            if (strDimTypeID_Part.Length > 0)
                            {
                                StringBuilder newStr = new StringBuilder();
                                newStr.Append(itemTokens[0]);
                                foreach (string token in itemTokens)
                                {
                                    if (!Util.IsEmpty(token))
                                    {
                                        string strItem = token;
                                        int nIndex = strItem.IndexOf('=');
                                        int nItem = (nIndex > 0) ? Convert.ToInt32(strItem.Substring(0, nIndex)) : -1;
                                        newStr.Append("!");
                                        if (id == nItem)
                                            newStr.Append(id).Append('=').Append(strDimTypeID_Part);
                                        else newStr.Append(strItem);
                                    }
                                }
                                return newStr.ToString();
                            }
                        }
                    }
                }
            }
            catch { }
            return "0!0+0:0+nil";
        }

        /// <summary>
        /// Same replacement, with the code built from a parametric object reference.
        /// </summary>
        public static string DimTypeID_ReplaceObjRef(string strDimTypeID, int id, McParametricObjectRef paramObjRef)
        {
            try
            {
                if (strDimTypeID == "0!0+0:0+nil")
                {
                    string strDimTypeID_Part = DimTypeID_CalcForParamObjRef(paramObjRef);
                    return ("!" + id.ToString() + "=" + strDimTypeID_Part);
                }
                if (id >= 0 && paramObjRef != null)
                {
                    if (strDimTypeID != null)
                    {
                        if (strDimTypeID.Length > 0)
                        {
                            string[] itemTokens = strDimTypeID.Split('!');
                            string strDimTypeID_Part = DimTypeID_CalcForParamObjRef(paramObjRef);
                            if (strDimTypeID_Part.Length > 0)
                            {
                                StringBuilder newStr = new StringBuilder();
                                newStr.Append(itemTokens[0]);
                                foreach (string token in itemTokens)
                                {
                                    if (!Util.IsEmpty(token))
                                    {
                                        string strItem = token;
                                        int nIndex = strItem.IndexOf('=');
                                        int nItem = (nIndex > 0) ? Convert.ToInt32(strItem.Substring(0, nIndex)) : -1;
                                        newStr.Append("!");
                                        if (id == nItem)
                                            newStr.Append(id).Append('=').Append(strDimTypeID_Part);
                                        else newStr.Append(strItem);
                                    }
                                }
                                return newStr.ToString();
                            }
                        }
                    }
                }
            }
            catch { }
            return "0!0+0:0+nil";
        }
        
        /// <summary>
        /// Builds "UID+ParamCodes+Implementation" from the entity's "MCSUID", "PrmCodes" and
        /// "ImplName" properties; empty codes become "0:0" and an empty implementation becomes
        /// "nil". UID "1A", codes "" and implementation "I1" give "1A+0:0+I1"; both parts empty
        /// give the sentinel.
        /// </summary>
        public static string DimTypeID_CalcForParamObj(McParametricObject stdPart)
        {
            try
            {
                if (stdPart == null)
                    return "0!0+0:0+nil";
                int nEmptyCnt = 0;
                string strUID = (string)stdPart.DbEntity.ObjectProperties.GetValueEx("MCSUID", "0");
                string strPrmCode = (string)stdPart.DbEntity.ObjectProperties.GetValueEx("PrmCodes", "0:0");
                if (strPrmCode.Length == 0)
                {
                    strPrmCode = "0:0";
                    nEmptyCnt++;
                }
                string strImpName = (string)stdPart.DbEntity.ObjectProperties.GetValueEx("ImplName", "nil");
                if (strImpName.Length == 0)
                {
                    strImpName = "nil";
                    nEmptyCnt++;
                }
                if (nEmptyCnt == 2)
                    return "0!0+0:0+nil";
                return strUID + "+" + strPrmCode + "+" + strImpName;
            }
            catch { } 
            return "0!0+0:0+nil";
        }

        /// <summary>
        /// Same code from a reference. The UID is written as upper-case hexadecimal, the form
        /// DimTypeID_Parse reads back: element ID 26 becomes "1A".
        /// </summary>
        public static string DimTypeID_CalcForParamObjRef(McParametricObjectRef stdPartRef)
        {
            try
            {
                if (stdPartRef == null)
                    return "0!0+0:0+nil";
                int nEmptyCnt = 0;
                string strUID = Convert.ToString(stdPartRef.m_ElementID, 16).ToUpper();
                string strPrmCode = stdPartRef.m_ParamCodes;
                if (strPrmCode.Length == 0)
                {
                    strPrmCode = "0:0";
                    nEmptyCnt++;
                }
                string strImpName = stdPartRef.m_Implementation;
                if (strImpName.Length == 0)
                {
                    strImpName = "nil";
                    nEmptyCnt++;
                }
                if (nEmptyCnt == 2)
                    return "0!0+0:0+nil";
                return strUID + "+" + strPrmCode + "+" + strImpName;
            }
            catch { }
            return "0!0+0:0+nil";
        }

        /// <summary>
        /// Builds a one-item DimTypeID for index 0; any other index or a null reference gives the
        /// sentinel. UID 26, codes "P1" and implementation "I1" give "!0=1A+P1+I1".
        /// </summary>
        public static string DimTypeID_Calc(McParametricObjectRef stdParRef, int id)
        {
            SortedList<string, string> listStr = new SortedList<string, string>();

            if (stdParRef == null || id != 0)
                return "0!0+0:0+nil";

            string strIndString = DimTypeID_CalcForParamObjRef(stdParRef);
            if (strIndString.Length == 0)
                return "0!0+0:0+nil";

            strIndString = id.ToString() + "=" + strIndString;
            listStr.Add(strIndString, strIndString);

            StringBuilder stDimTypeID = new StringBuilder();

            foreach (string item in listStr.Values)
            {
                stDimTypeID.Append("!").Append(item);
            }
            return stDimTypeID.ToString();
        }

        /// <summary>
        /// Code for the standard item that the object instance contains; the sentinel when there is
        /// no instance or the call throws.
        /// </summary>
        public static string DimTypeID_Calc(KmObjectInstance kmObjInst)
        {
            try
            {
                if (kmObjInst != null)
                    return DimTypeID_Calc( kmObjInst.GetContainedStdItemRef(), 0 );
            }
            catch { }
            return "0!0+0:0+nil";
        }

       public void Dispose()
       {
       }

        /// <summary>
        /// Static maps of built-in type name to prefix and back. _initStaticDicts fills them once,
        /// only with the plate type; before the first _readTypesData call they are empty.
        /// </summary>
        private static Dictionary<string, string> _s_MapBITypeToPfx = new Dictionary<string, string>();
        private static Dictionary<string, string> _s_MapPfxToBIType = new Dictionary<string, string>();
        private static void _initStaticDicts()
        {
            // A non-empty map means the maps are already filled, so later calls return at once.
            if (_s_MapBITypeToPfx.Count > 0)
                return;

            try
            {
                // A duplicate name or prefix throws here; the catch shows a message box and ends
                // the process.
                _s_MapBITypeToPfx.Add(BuildInTypes.Plate, "Пл");
                foreach (KeyValuePair<string, string> item in _s_MapBITypeToPfx)
                    _s_MapPfxToBIType.Add(item.Value, item.Key);
            }
            catch
            {
                MessageBox.Show("Invalid build-in type names translation. Check the uniqueness of the names and prefixes of the object types", McContext.ApplicationName(default(McContext.AppNameType)), MessageBoxButtons.OK, MessageBoxIcon.Error);
                Environment.Exit(-1);
            }
        }

        /// <summary>
        /// Built-in type names come from localized resources, so they change with the interface
        /// language.
        /// </summary>
        public class BuildInTypes
        {
            public static string Plate
            {
                get { return McKM.Resources.Strings.otName_Plates; }
            }

        }

        /// <summary>
        /// The legacy built-in types that the 1.1 conversion adds to the type table.
        /// </summary>
        public class _BuildInTypes
        {
            public static string Column
            {
                get { return McKM.Resources.Strings.otName_Column; }
            }
            public static string Beam
            {
                get { return McKM.Resources.Strings.otName_Beam; }
            }
            public static string Farm
            {
                get { return McKM.Resources.Strings.otName_Farm; }
            }
            public static string HalfTimbering
            {
                get { return McKM.Resources.Strings.otName_HalfTimbering; }
            }
            public static string Link
            {
                get { return McKM.Resources.Strings.otName_Link; }
            }
            public static string Girder
            {
                get { return McKM.Resources.Strings.otName_Girder; }
            }
            public static string Girt
            {
                get { return McKM.Resources.Strings.otName_Girt; }
            }
        }

        /// <summary>
        /// In-memory form of the legacy type tables: name to prefix and prefix to name (kept in
        /// step with each other), prefix to color text, display orders for names and prefixes, and
        /// the default column and non-column type names.
        /// </summary>
        private class TypesData
        {
            public Dictionary<string, string> TypeToPfx = new Dictionary<string, string>();
            public Dictionary<string, string> PfxTotype = new Dictionary<string, string>();
            public Dictionary<string, string> PrxToColor = new Dictionary<string, string>();
            public List<string> ObjTypeNamesOrder = new List<string>();
            public List<string> ObjTypePrxOrder = new List<string>();
            public string ColumnTypeName = "";
            public string NonColumnTypeName = "";
        }

        /// <summary>
        /// Markers appended to a type name in the stored string to flag the default column and
        /// non-column types.
        /// </summary>
        private static string _s_strDefColSign = "(defcol)";
        private static string _s_strDefNonColSign = "(defnoncol)";
        
        /// <summary>
        /// Session numbers at the last read; -1 forces a read. Each cache is reused only while
        /// McObjectManager.CurrentSession keeps that value.
        /// </summary>
        private int m_sessionForTypesData = -1;
        private KmProject.TypesData m__TypesData;
        private RfSpecificationTypes m__rfTypesData;
        private int m_rfSessionForTypesData = -1;

        /// <summary>
        /// Returns the cached table while the session is unchanged, otherwise parses
        /// "user_KmObjTypes" ("Name=Prefix" items separated by ';') and "user_KmObjTypesColors"
        /// ("Prefix=color" items). The result is the cache itself: callers change it and save with
        /// _writeTypesData. An invalid wrapper gets a new empty table.
        /// </summary>
        private KmProject.TypesData _readTypesData()
        {
            if (!IsValid)
                return new KmProject.TypesData();
            if( m__TypesData != null && m_sessionForTypesData == McObjectManager.CurrentSession )
                return m__TypesData;
            m_sessionForTypesData = McObjectManager.CurrentSession;
            m__TypesData = new KmProject.TypesData();
            KmProject._initStaticDicts();

            string strParMyTypesNames = (string)m_RootPrjNode.ObjectProperties.GetValueEx("user_KmObjTypes", "");
            if (strParMyTypesNames != null)
                if (strParMyTypesNames.Length > 0)
                {
                    foreach (string palet in strParMyTypesNames.Split(';'))
                    {
                        string[] itemValues = palet.Split('=');
                        if (itemValues.Length == 2)
                        {
                            string strName = itemValues[0];
                            string strValue = itemValues[1];
                            // Both markers are stripped before the name is used.
                            // "Beam(defcol)(defnoncol)=B" gives name "Beam" with prefix "B", and
                            // makes Beam both default types.
                            int idxCol = strName.IndexOf(KmProject._s_strDefColSign);
                            if (idxCol >= 0)
                                strName = strName.Remove(idxCol, KmProject._s_strDefColSign.Length);
                            int idxNonCol = strName.IndexOf(KmProject._s_strDefNonColSign);
                            if (idxNonCol >= 0)
                                strName = strName.Remove(idxNonCol, KmProject._s_strDefNonColSign.Length);
                            if (idxCol >= 0)
                                m__TypesData.ColumnTypeName = strName;
                            if (idxNonCol >= 0)
                                m__TypesData.NonColumnTypeName = strName;
                            // An item whose name or prefix is already used is ignored, so the
                            // first occurrence wins.
                            if (!m__TypesData.TypeToPfx.ContainsKey(strName) && !m__TypesData.PfxTotype.ContainsKey(strValue))
                            {
                                m__TypesData.TypeToPfx.Add(strName, strValue);
                                m__TypesData.PfxTotype.Add(strValue, strName);
                                m__TypesData.ObjTypeNamesOrder.Add(strName);
                            }
                        }
                    }
                }
            string strParMyTypesPrxs = (string)m_RootPrjNode.ObjectProperties.GetValueEx("user_KmObjTypesColors", "");
            if (strParMyTypesPrxs != null)
            {
                if (strParMyTypesPrxs.Length > 0)
                    foreach (string palet in strParMyTypesPrxs.Split(';'))
                    {
                        // Color items are split on '=' without the length check the type items
                        // get.
                        string[] itemValues = palet.Split('=');
                        string strName = itemValues[0];
                        string strValue = itemValues[1];
                        if (!m__TypesData.PrxToColor.ContainsKey(strName))
                        {
                            m__TypesData.PrxToColor.Add(strName, strValue);
                            m__TypesData.ObjTypePrxOrder.Add(strName);
                        }
                    }
            }
            // When no names were stored, the plate type is put in the display order.
            if (m__TypesData.ObjTypeNamesOrder.Count == 0)
            {
                m__TypesData.ObjTypeNamesOrder.Add(BuildInTypes.Plate);
            }
            // Built-in types are merged into both maps when neither name nor prefix clashes, but
            // are not put in the display order.
            foreach (var palet in _s_MapBITypeToPfx)
            {
                if (!m__TypesData.TypeToPfx.ContainsKey(palet.Key) && !m__TypesData.PfxTotype.ContainsKey(palet.Value))
                {
                    m__TypesData.TypeToPfx.Add(palet.Key, palet.Value);
                    m__TypesData.PfxTotype.Add(palet.Value, palet.Key);
                }
            }
            
            // Without a marker, both defaults fall back to the first name in display order.
            if (m__TypesData.ColumnTypeName == "")
                if (m__TypesData.ObjTypeNamesOrder.Count > 0)
                    m__TypesData.ColumnTypeName = m__TypesData.ObjTypeNamesOrder[0];
            if (m__TypesData.NonColumnTypeName == "")
                if (m__TypesData.ObjTypeNamesOrder.Count > 0)
                    m__TypesData.NonColumnTypeName = m__TypesData.ObjTypeNamesOrder[0];
            return m__TypesData;
        }

        /// <summary>
        /// Serializes the table back into the two root properties. Names are written in display
        /// order first, followed by mapped names that are not in the order, each followed by its
        /// default markers. For order ["Beam"], map {Beam: B, Plate: P} and Beam as both defaults
        /// the result is "Beam(defcol)(defnoncol)=B;Plate=P", which _readTypesData reads back to
        /// the same table. Colors are written the same way.
        /// </summary>
        private bool _writeTypesData(KmProject.TypesData td)
        {
            if (!IsValid || td == null)
                return false;
            // A table passed in that is not the cached one becomes the new cache, so later reads
            // in this session see what was written.
            if (m__TypesData != td)
                m__TypesData = td;
            
            StringBuilder str = new StringBuilder();
            int nAddedCnt = 0;
            foreach (string key in td.ObjTypeNamesOrder)
            {
                string itemVal;
                if (td.TypeToPfx.TryGetValue(key, out itemVal))
                {
                    if (str.Length > 0)
                        str.Append(";");
                    str.Append(key);
                    if (key == td.ColumnTypeName)
                        str.Append(_s_strDefColSign);
                    if (key == td.NonColumnTypeName)
                        str.Append(_s_strDefNonColSign);
                    str.Append('=');
                    str.Append(itemVal);
                    nAddedCnt++;
                }
                else
                    KmUtil.DbgErrMsg("Unexpected: The ordered typename item is absent");
            }
            // The extra loop runs only when some mapped names are missing from the display order;
            // built-in types merged at read time are among them.
            if (nAddedCnt != td.TypeToPfx.Count)
                foreach (KeyValuePair<string, string> pair in td.TypeToPfx)
                    if (!(td.ObjTypeNamesOrder.Contains(pair.Key)))
                    {
                        if (str.Length > 0)
                            str.Append(";");
                        str.Append(pair.Key);
                        if (pair.Key == td.ColumnTypeName)
                            str.Append(_s_strDefColSign);
                        if (pair.Key == td.NonColumnTypeName)
                            str.Append(_s_strDefNonColSign);
                        str.Append('=');
                        str.Append(pair.Value);
                        nAddedCnt++;
                    }
            string strNewParVal = str.ToString();
            m_RootPrjNode.ObjectProperties["user_KmObjTypes"] = strNewParVal;

            str = new StringBuilder();
            nAddedCnt = 0;
            foreach (string key in td.ObjTypePrxOrder)
            {
                string itemVal;
                if (td.PrxToColor.TryGetValue(key, out itemVal))
                {
                    if (str.Length > 0)
                        str.Append(";");
                    str.Append(key);
                    str.Append('=');
                    str.Append(itemVal);
                    nAddedCnt++;
                }
                else
                    KmUtil.DbgErrMsg("Unexpected: The ordered typename item is absent");
            }
            if (nAddedCnt != td.PrxToColor.Count)
                foreach (KeyValuePair<string, string> pair in td.PrxToColor)
                    if (!(td.ObjTypePrxOrder.Contains(pair.Key)))
                    {
                        if (str.Length > 0)
                            str.Append(";");
                        str.Append(pair.Key);
                        str.Append('=');
                        str.Append(pair.Value);
                        nAddedCnt++;
                    }
            string strNewParPrxVal = str.ToString();
            m_RootPrjNode.ObjectProperties["user_KmObjTypesColors"] = strNewParPrxVal;

            return true;
        }

        /// <summary>
        /// Every name in the legacy table, sorted alphabetically rather than in display order.
        /// </summary>
        public List<string> _old_GetObjectTypes()
        {
            KmProject.TypesData td = _readTypesData();
            List<string> retVal = new List<string>();
            foreach (string type in td.TypeToPfx.Keys)
                retVal.Add(type);
            retVal.Sort();
            return retVal;
        }
        
        /// <summary>
        /// Names of all subtypes of the given element type, as sorted by the element, singular or
        /// plural.
        /// </summary>
        public List<string> GetLocalizedObjectTypesNames(string strTypeID, bool bPlural)
        {
            List<string> retVal = new List<string>();
            RfElementType rfRes = GetRfElement(strTypeID);
            if (rfRes != null)
            {
                retVal.AddRange(rfRes.GetSortedNames(bPlural));
            }
            return retVal;
        }

        /// <summary>
        /// Names of subtypes whose ID starts with strSubTypeID, leaving out the subtype with ID
        /// "Profile", sorted. An empty strSubTypeID matches every other subtype.
        /// </summary>
        public List<string> GetLocalizedObjectTypesNamesByTypeID(string strTypeID, string strSubTypeID, bool bPlural)
        {
            List<string> retVal = new List<string>();

            RfElementType rfRes = GetRfElement(strTypeID);

            if (rfRes != null)
            {
                foreach (RfElementType.RfTypeData item in rfRes.SubtypesArr)
                {
                    if (item.ID == "Profile")
                        continue;
                    if (item.ID.StartsWith(strSubTypeID))
                        retVal.Add(bPlural ? item.m_sPluralName : item.m_sLocalName);
                }
                retVal.Sort();
            }
            return retVal;
        }

        /// <summary>
        /// Removes one name equal to "Profile" from the list, then sorts it.
        /// </summary>
        public List<string> GetAllLocalizedObjectTypesNamesByTypeID(string strTypeID, bool bPlural)
        {
            List<string> retVal = new List<string>();
         
            RfElementType rfRes = GetRfElement(strTypeID);

            if (rfRes != null)
            {
                retVal.AddRange(rfRes.GetSortedNames(bPlural));
                retVal.Remove("Profile");
                retVal.Sort();
            }
            return retVal;
        }
        
        /// <summary>
        /// A copy of the name-to-prefix map, so callers cannot change the cache.
        /// </summary>
        public Dictionary<string, string> GetObjectTypesMap()
        {
            KmProject.TypesData td = _readTypesData();
            Dictionary<string, string> retVal = new Dictionary<string, string>();
            foreach (KeyValuePair<string, string> pair in td.TypeToPfx)
                retVal.Add(pair.Key, pair.Value);
            return retVal;
        }

        /// <summary>
        /// Legacy lookup from prefix to type name; "" for a null, empty or unknown prefix.
        /// </summary>
        public string _old_GetObjectTypeByPrefix(string strPfx)
        {
            KmProject.TypesData td = _readTypesData();
            if (strPfx == null || strPfx.Length == 0)
                return "";
            string strRetVal;
            if (td.PfxTotype.TryGetValue(strPfx, out strRetVal))
                return strRetVal;
            return "";
        }
        
        /// <summary>
        /// The following lookups use the "PartKM" element of the Rf types and return "" (or
        /// Transparent) when the element or subtype is missing.
        /// </summary>
        public string GetLocalizedObjectTypeByPrefix(string strPfx)
        {
            RfElementType rfRes = GetRfElement("PartKM");
            RfElementType.RfTypeData retVal;

            if (rfRes != null && rfRes.GetSubTypeByPrefix(strPfx, out retVal))
                return retVal.m_sLocalName;
            return "";
        }


        public string GetLocalizedObjectTypeByObjTypeID(string strSubTypeID, bool bPlural = false)
        {
            RfElementType rfRes = GetRfElement("PartKM");
            RfElementType.RfTypeData retVal;

            if (rfRes != null && rfRes.GetSubTypeByID(strSubTypeID, out retVal))
                return bPlural ? retVal.m_sPluralName : retVal.m_sLocalName;
            return "";
        }


        public string _old_GetPrefixByObjectType(string strType)
        {
            KmProject.TypesData td = _readTypesData();
            if (strType == null || strType.Length == 0)
                return "";
            string strRetVal;
            if (td.TypeToPfx.TryGetValue(strType, out strRetVal))
                return strRetVal;
            return "";
        }

        public string GetPrefixByObjectTypeID(string strSubTypeID)
        {
            RfElementType rfRes = GetRfElement("PartKM");
            RfElementType.RfTypeData retVal;

            if (rfRes != null && rfRes.GetSubTypeByID(strSubTypeID, out retVal))
                return retVal.Prefix;
            return "";
        }
        
        public string GetSubTypeIDByLocalisedObjNameType(string strLocalisedType)
        {
            RfElementType rfRes = GetRfElement("PartKM");
            RfElementType.RfTypeData retVal;

            if (rfRes != null && rfRes.GetSubTypeByName(strLocalisedType, out retVal))
                return retVal.ID;
            return "";
        }

        public string GetSubTypeIDByPfx(string strPfx)
        {
            RfElementType rfRes = GetRfElement("PartKM");
            RfElementType.RfTypeData retVal;
            if (rfRes != null && rfRes.GetSubTypeByPrefix(strPfx, out retVal))
                return retVal.ID;
            return "";
        }

        public System.Drawing.Color GetColorByObjectTypeID(string strObjTypeID)
        {
            RfElementType rfRes = GetRfElement("PartKM");
            
            System.Drawing.Color retVal = System.Drawing.Color.Transparent ;
            RfElementType.RfTypeData value;

            if (rfRes != null && rfRes.GetSubTypeByID(strObjTypeID, out value))
                retVal = value.GetColor();
            return retVal;
        }

        /// <summary>
        /// Reads a prefix's color from the legacy table and parses it as an HTML color; Transparent
        /// for an empty or unknown prefix.
        /// </summary>
        public System.Drawing.Color GetColorByPrefix(string strPrx)
        {
            KmProject.TypesData td = _readTypesData();
            System.Drawing.Color retVal = System.Drawing.Color.Transparent;
            if (strPrx == null || strPrx.Length == 0)
                return retVal;
            string strRetVal;
            if (td.PrxToColor.TryGetValue(strPrx, out strRetVal))
            {
                retVal = System.Drawing.ColorTranslator.FromHtml(strRetVal);
                return retVal;
            }
            return retVal;
        }

        /// <summary>
        /// Adds a color to the given table (the cache when td is null) for a trimmed, letters-only
        /// prefix that has no color yet, and appends the prefix to the color order. Nothing is
        /// written to the project; the caller does that.
        /// </summary>
        private bool SetColorForTypePrefix(string strPrx, System.Drawing.Color newColor, KmProject.TypesData td /* in & out */)
        {
            if (!IsValid)
                return false;
            if (strPrx == null)
                return false;
            if (td == null)
                td = _readTypesData();
            strPrx = strPrx.Trim();
            if (strPrx == "")
                return false;
            // A prefix that already has a color makes the method return false, so existing colors
            // are never overwritten here.
            if (td.PrxToColor.ContainsKey(strPrx))
                return false;
            string strColor;
            
            foreach (char c in strPrx)
            {
                if (!char.IsLetter(c))
                    return false;
            }
            strColor = ConvertColorToString(newColor);
            if (td.PrxToColor.ContainsKey(strPrx))
            {
                td.PrxToColor[strPrx] = strColor;
            }
            else
            {
                td.PrxToColor.Add(strPrx, strColor);
            }
            if (!td.ObjTypePrxOrder.Contains(strPrx))
            {
                td.ObjTypePrxOrder.Add(strPrx);
            }
            return true;
        }

        /// <summary>
        /// Rebuilding the color from its ARGB value loses any known-color name, so Name gives
        /// hexadecimal ARGB digits: Blue becomes "#ff0000ff".
        /// </summary>
        private string ConvertColorToString(System.Drawing.Color clr)
        {
            clr = System.Drawing.Color.FromArgb(clr.ToArgb());
            string str = clr.Name;
            str = "#" + str;
            return str;
        }
        
        /// <summary>
        /// Adds a type with the default color blue.
        /// </summary>
        public bool _old_AddObjectType(string strTypeName, string strTypePfx)
        {
            return _old_AddObjectType(strTypeName, strTypePfx, System.Drawing.Color.Blue);
        }

        /// <summary>
        /// Adds a legacy type after trimming. It refuses empty values, a name or prefix already
        /// used, and prefixes with anything but letters. The name is appended to the display order,
        /// a color is set when the prefix has none, and the table is written.
        /// </summary>
        public bool _old_AddObjectType(string strTypeName, string strTypePfx, System.Drawing.Color color)
        {
            if (!IsValid) return false;
            if (strTypeName == null || strTypePfx == null) return false;
            KmProject.TypesData td = _readTypesData();
            strTypeName = strTypeName.Trim();
            strTypePfx = strTypePfx.Trim();
            if (strTypeName == "" || strTypePfx == "") return false;
            if (td.TypeToPfx.ContainsKey(strTypeName)) return false;
            if (td.PfxTotype.ContainsKey(strTypePfx)) return false;
            foreach (char c in strTypePfx)
            {
                if (!char.IsLetter(c))
                    return false;
            }

            td.TypeToPfx.Add(strTypeName, strTypePfx);
            td.PfxTotype.Add(strTypePfx, strTypeName);
            
            if (!td.ObjTypeNamesOrder.Contains(strTypeName))
            {
                td.ObjTypeNamesOrder.Add(strTypeName);
            }
            
            SetColorForTypePrefix(strTypePfx, color, td);
            return _writeTypesData(td);
        }
        
        /// <summary>
        /// Renames a type's prefix in the name map, the prefix map and the color map. The new
        /// prefix keeps the old one's place in the color order, or goes last when the old one was
        /// not listed. Built-in types and a prefix without a color entry are refused; an equal old
        /// and new prefix gives true at once.
        /// </summary>
        public bool _old_ChangeObjectTypePrefix(string TypePfxOld, string TypePfxNew)
        {
            if (!IsValid) return false;
            if (string.IsNullOrEmpty(TypePfxOld) || string.IsNullOrEmpty(TypePfxNew)) return false;
            if (TypePfxOld == TypePfxNew) return true;

            KmProject.TypesData td = _readTypesData();
            string TypeName;
            if (!td.PfxTotype.TryGetValue(TypePfxOld, out TypeName))
                return false;
            if (IsBuildInObjectType(TypeName)) return false;
            td.PfxTotype.Remove(TypePfxOld);
            td.PfxTotype.Add(TypePfxNew, TypeName);
            td.TypeToPfx[TypeName] = TypePfxNew;
            string strTypePrx;
            if (!td.PrxToColor.TryGetValue(TypePfxOld, out strTypePrx))
                return false;
            td.PrxToColor.Remove(TypePfxOld);
            td.PrxToColor.Add(TypePfxNew, strTypePrx);
            // Removing the old entry and inserting the new one at the same index keeps the display
            // position.
            int nPrxOrderedIdx = td.ObjTypePrxOrder.FindIndex(item => { return item.CompareTo(TypePfxOld) == 0; });
            if (nPrxOrderedIdx >= 0)
                td.ObjTypePrxOrder.RemoveAt(nPrxOrderedIdx);
            else nPrxOrderedIdx = td.ObjTypePrxOrder.Count;
            td.ObjTypePrxOrder.Insert(nPrxOrderedIdx, TypePfxNew);
            //write data
            return _writeTypesData(td);
        }

        /// <summary>
        /// Renames a legacy type in both maps and the display order, keeping its position, and
        /// moves the default column and non-column flags to the new name. Built-in and unknown
        /// types are refused.
        /// </summary>
        public bool _old_ChangeObjectTypeName(string TypeNameOld, string TypeNameNew)
        {
            if (!IsValid) return false;
            if (string.IsNullOrEmpty(TypeNameOld) || string.IsNullOrEmpty(TypeNameNew)) return false;
            if (TypeNameNew == TypeNameOld) return true;
            if (IsBuildInObjectType(TypeNameOld)) return false;
            KmProject.TypesData td = _readTypesData();
            string TypePrx;
            if (!td.TypeToPfx.TryGetValue(TypeNameOld, out TypePrx))
            {
                return false;
            }
            td.TypeToPfx.Remove(TypeNameOld);
            td.TypeToPfx.Add(TypeNameNew, TypePrx);
            td.PfxTotype[TypePrx] = TypeNameNew;
            int nOrderedIdx = td.ObjTypeNamesOrder.FindIndex(item => { return item.CompareTo(TypeNameOld) == 0; } );
            if (nOrderedIdx >= 0)
                td.ObjTypeNamesOrder.RemoveAt(nOrderedIdx);
            else nOrderedIdx = td.ObjTypeNamesOrder.Count;
            td.ObjTypeNamesOrder.Insert(nOrderedIdx, TypeNameNew);
            if (td.ColumnTypeName == TypeNameOld)
                td.ColumnTypeName = TypeNameNew;
            if (td.NonColumnTypeName == TypeNameOld)
                td.NonColumnTypeName = TypeNameNew;
            return _writeTypesData(td);
        }

        /// <summary>
        /// Removes a legacy type with its prefix, color and order entries, then writes the table.
        /// Read-only types are refused: built-in types and types still used as objType by some
        /// object or meta object node.
        /// </summary>
        public bool _old_RemoveObjectType(string strTypeName)
        {
            if (!IsValid) return false;
            if (IsKmObjectTypeReadOnly(strTypeName)) return false;
            if (strTypeName == null) return false;
            KmProject.TypesData td = _readTypesData();
            if (!td.TypeToPfx.ContainsKey(strTypeName)) return false;
            if (td.PrxToColor.ContainsKey(td.TypeToPfx[strTypeName]))
            {
                td.PrxToColor.Remove(td.TypeToPfx[strTypeName]);
            }
            if (td.ObjTypePrxOrder.Contains(td.TypeToPfx[strTypeName]))
            {
                td.ObjTypePrxOrder.Remove(td.TypeToPfx[strTypeName]);
            }
            td.PfxTotype.Remove(td.TypeToPfx[strTypeName]);
            td.TypeToPfx.Remove(strTypeName);
            td.ObjTypeNamesOrder.Remove(strTypeName);
            _writeTypesData(td);
            return true;
        }

        /// <summary>
        /// True only for names in the static built-in map, which holds the plate type once
        /// _initStaticDicts has run.
        /// </summary>
        public bool IsBuildInObjectType(string strType)
        {
            if (strType == null)
                return false;
            if (_s_MapBITypeToPfx.ContainsKey(strType))
                return true;
            return false;
        }

        /// <summary>
        /// Legacy check: whether the name is in the name-to-prefix map.
        /// </summary>
        public bool _old_HasObjectType(string strType)
        {
            KmProject.TypesData td = _readTypesData();
            
            if (strType == null)
                return false;
            if (td.TypeToPfx.ContainsKey(strType))
                return true;
            return false;
        }

        public bool HasObjectTypeByLocalizedName(string strName)
        {
            RfElementType rfRes = GetRfElement("PartKM");
            
            RfElementType.RfTypeData retVal;
            if (rfRes != null && rfRes.GetSubTypeByName(strName, out retVal))
                return true;
            return false;
        }

        /// <summary>
        /// True when the "PartKM" subtype with this ID exists and has exactly this prefix.
        /// </summary>
        public bool HasKMObjectTypeByTypeIdAndPrefix(string strTypeId, string strPrefix)
        {
            RfElementType rfRes = GetRfElement("PartKM");
            if (rfRes == null)
                return false;

            RfElementType.RfTypeData retVal;
            return rfRes.GetSubTypeByID(strTypeId, out retVal) && retVal.Prefix == strPrefix;
        }
        
        public bool HasObjectTypeByTypeID(string strTypeID)
        {
            RfElementType rfRes = GetRfElement("PartKM");
            if (rfRes == null)
                return false;

            RfElementType.RfTypeData retVal;
            return rfRes.GetSubTypeByID(strTypeID, out retVal);
        }

        public bool IsObjectTypeReadOnly(string sType, string sSubType)
        {
            bool bRetVal = false;
            if (sType == "PartKM")
                bRetVal = false;
            return bRetVal;
        }

        /// <summary>
        /// Scans every KmObjectInstance the object filter returns and keeps those whose type ID
        /// equals the given one; empty for an empty ID or when nothing is found.
        /// </summary>
        public static List<KmObjectInstance> GetKmObjInstsByTypeId(string strObjTypeID)
        {
            List<KmObjectInstance> retVal = new List<KmObjectInstance>();
            if (String.IsNullOrEmpty(strObjTypeID))
                return retVal;
            ObjectFilter flt = new ObjectFilter(true);
            flt.AddType(KmObjectInstance.TypeID);
            List<McObjectId> kmObjInstIds = flt.GetObjects();
            if (kmObjInstIds == null || kmObjInstIds.Count == 0)
                return retVal;
            foreach (McObjectId instId in kmObjInstIds)
            {
                KmObjectInstance kmObjInst = instId.GetObjectOfType<KmObjectInstance>();
                if (kmObjInst != null && kmObjInst.ObjTypeID == strObjTypeID)
                    retVal.Add(kmObjInst);
            }
            return retVal;
        }

        /// <summary>
        /// Read-only means built-in, or used as objType by any "kmobj", "metaplate", "metafence" or
        /// "metapile" node in the project. An invalid wrapper treats every type as read-only.
        /// </summary>
        public bool IsKmObjectTypeReadOnly(string strType)
        {
            if (!IsValid) return true;
            if (IsBuildInObjectType(strType)) return true;

            string strSelect;
            // The type name is put into the xpath as is, inside double quotes.
            strSelect = "([node-type = \"kmobj\"] or [node-type = \"metaplate\"] or [node-type = \"metafence\"] or [node-type = \"metapile\"]) and [objType= \"" + strType + "\"]";

            McPrjNode retval = PrjNode.SelectSingleNode(strSelect, true);
            if (retval != null)
                return true;

            return false;
        }

        /// <summary>
        /// Sets the default column or non-column type; only names known to the legacy table are
        /// accepted, and the table is written.
        /// </summary>
        public bool SetDefaultObjectType(bool bColumn, string NewDefType)
        {
            if (string.IsNullOrEmpty(NewDefType) || !IsValid)
                return false;
            KmProject.TypesData td = _readTypesData();
            if (!td.TypeToPfx.ContainsKey(NewDefType))
                return false;
            if (bColumn)
            {
                td.ColumnTypeName = NewDefType;
            }
            else
            {
                td.NonColumnTypeName = NewDefType;
            }
            return _writeTypesData(td);
        }

        /// <summary>
        /// The setter ignores empty, unknown values and invalid wrappers, and writes the table
        /// otherwise.
        /// </summary>
        public string DefaultTypeForNonColumn
        {
            get
            {
                KmProject.TypesData td = _readTypesData();
                return td.NonColumnTypeName;
            }
            set
            {
                if (string.IsNullOrEmpty(value) || !IsValid)
                    return;
                KmProject.TypesData td = _readTypesData();
                if (!td.TypeToPfx.ContainsKey(value))
                    return;
                td.NonColumnTypeName = value;
                _writeTypesData(td);
            }
        }

        public List<string> GetObjectTypesOrder()
        {
            KmProject.TypesData td = _readTypesData();
            List<string> retval = new List<string>(td.ObjTypeNamesOrder);
            return retval;
        }

        /// <summary>
        /// Rebuilds the display order from the given list, dropping unknown names, then appends
        /// every known name that is still missing. Known {A, B, C} with new order [C, X, A] gives
        /// [C, A, B]. Returns false when no name ends up in the order or the write fails.
        /// </summary>
        public bool SetObjectTypesOrder(List<string> newTypeNamesOrder)
        {
            if (!IsValid)
                return false;
            if (newTypeNamesOrder == null)
                return false;
            KmProject.TypesData td = _readTypesData();
            int nAddedCnt = 0;
            td.ObjTypeNamesOrder.Clear();
            foreach (string typeName in newTypeNamesOrder)
                if (td.TypeToPfx.ContainsKey(typeName))
                {
                    td.ObjTypeNamesOrder.Add(typeName);
                    nAddedCnt++;
                }
            if (td.ObjTypeNamesOrder.Count != td.TypeToPfx.Count)
            {
                foreach (var item in td.TypeToPfx)
                    if (!td.ObjTypeNamesOrder.Contains(item.Key))
                        td.ObjTypeNamesOrder.Add(item.Key);
                nAddedCnt = td.TypeToPfx.Count;
            }
            return nAddedCnt > 0 && _writeTypesData(td);
        }
        
        public RfSpecificationTypes RfTypesData
        {
            get { return _ReadRfTypesData(); }
        }

        /// <summary>
        /// Same session-keyed cache as _readTypesData, filled from the project by
        /// RfSpecificationTypes.ReadFromProject.
        /// </summary>
        private RfSpecificationTypes _ReadRfTypesData()
        {
            if (!IsValid)
                return new RfSpecificationTypes();
            if (m__rfTypesData != null && m_rfSessionForTypesData == McObjectManager.CurrentSession)
                return m__rfTypesData;

            m__rfTypesData = new RfSpecificationTypes();
            m_rfSessionForTypesData = McObjectManager.CurrentSession;
            m__rfTypesData.ReadFromProject(this);
            return m__rfTypesData;
        }
        
        /// <summary>
        /// Sets the stored session to -1 so the next read reloads. Returns false when it already
        /// was -1, that is before any read or after an earlier reset.
        /// </summary>
        public bool ResetRfSessionForTypesData()
        {
            if (m_rfSessionForTypesData < 0)
                return false;
            m_rfSessionForTypesData = -1;
            return true;
        }

        public bool ContainsRfObjecType(string sType, string sSubType) 
        {
            HashSet<string> vTypes = GetContainsRfObjectsTypes(sSubType);
            return vTypes.Contains(sType);
        }

        /// <summary>
        /// Base type IDs of the Rf meta objects of a subtype. Nodes with meta class 4 are each
        /// turned into a meta object, while for other classes only the first node of each class is
        /// used; nodes with class 0 are skipped. Errors on a node are logged and that node is
        /// skipped.
        /// </summary>
        public HashSet<string> GetContainsRfObjectsTypes(string sSubType)
        {
            HashSet<string> retVal = new HashSet<string>();
            string xPath = "[node-type = \"rfmetaobject\"] and [rfSubTypeId= \"" + sSubType + "\"]";
            List<McPrjNode> kmObjNodes = PrjNode.SelectNodes(xPath, true);
            if (kmObjNodes == null)
                return retVal;
            HashSet<int> vMetaClasses = new HashSet<int>();
            foreach (McPrjNode objNode in kmObjNodes)
            {
                try
                {
                    int iMetaClassId = (int)objNode.ObjectProperties.GetValueEx("rfMetaClassId", 0);
                    if (iMetaClassId == 0)
                        continue;
                    if (iMetaClassId == 4)
                    {
                        RfMetaObject groupMetaObj = RfMetaObject.CreateMetaObject(objNode);
                        retVal.Add(groupMetaObj.BaseTypeID);
                    }
                    else
                    {
                        if (!vMetaClasses.Add(iMetaClassId)) // contains
                            continue;
                        RfMetaObject groupMetaObj = RfMetaObject.CreateMetaObject(objNode);
                        if (groupMetaObj == null)
                            continue;
                        retVal.Add(groupMetaObj.BaseTypeID);
                    }
                }
                catch(Exception ex) { KmUtil.DbgErrMsg(ex.ToString());}
            }
            return retVal;
        }

        /// <summary>
        /// Builds one xpath that matches any of the subtypes, then keeps the meta objects whose
        /// base type equals sBaseType; empty when no subtypes are given.
        /// </summary>
        public List<RfMetaObject> GetContainsRfMetaObjects(string sBaseType, List<string> subTypes)
        {
            List<RfMetaObject> retVal = new List<RfMetaObject>();
            if (subTypes == null || subTypes.Count == 0)
                return retVal;
            StringBuilder sbRequest = new StringBuilder();
            sbRequest.Append("[node-type = \"rfmetaobject\"] and ([rfSubTypeId= \"" + subTypes[0] +"\"]");

            for(int i = 1; i < subTypes.Count; i++)
                sbRequest.Append(" or [rfSubTypeId= \"" + subTypes[i] + "\"]");
            sbRequest.Append(")");
            List<McPrjNode> rfMetaObjects = this.PrjNode.SelectNodes(sbRequest.ToString(), true);
            if (rfMetaObjects == null)
                return retVal;
            foreach(McPrjNode node in rfMetaObjects)
            {
                RfMetaObject targetMetaObj = RfMetaObject.CreateMetaObject(node);
                if (targetMetaObj == null)
                    continue;
                if (targetMetaObj.BaseTypeID != sBaseType)
                    continue;
                retVal.Add(targetMetaObj);
            }            
            return retVal;
        }

        /// <summary>
        /// Removes the "PartKM" key from the caller's dictionary itself, then updates the position
        /// prefix of every Rf meta object whose base type is a remaining key and whose subtype is
        /// in its set.
        /// </summary>
        public void UpdatePrefixForRfMetaObjs(Dictionary<string, HashSet<string>> objectTypes)
        {
            if (objectTypes == null)
                return;
            objectTypes.Remove("PartKM");
            foreach (var item in objectTypes)
            {
                List<RfMetaObject> objs = GetContainsRfMetaObjects(item.Key, item.Value.ToList());
                foreach( RfMetaObject metaObj in objs )
                {
                    if (metaObj == null)
                        continue;
                    metaObj.UpdatePartPosPrefix();
                }
            }
        }

        /// <summary>
        /// Rf counterpart of CopyKmMetaObjIncludeInstances. Copy clones each instance's entity
        /// group and adds the clones to the current document; move re-parents each instance's node
        /// into the group's "rfobjs" directory and binds it to one copied meta object. Returns null
        /// when the meta object has no instances.
        /// </summary>
        public RfMetaObject CopyRfMetaObjIncludeInstances(KmGroup destGroup, RfMetaObject srcMetaObj, bool bIsCut, Matrix3d tfm, KmViewInstance newKvi = null, bool bWOPlacement = false)
        {
            List<IRfGenericObjInst> instances = srcMetaObj.GetGenericInstances(true, false);
            if (instances.Count < 1)
                return null;
            if (newKvi == null)
            {
                bool isGloabal;
                newKvi = destGroup.SelectViewInDraw(out isGloabal);
            }
            RfMetaObject destMetaObj = null;
            bool wasAddedModel = false;
            Dictionary<McObjectId, McObjectId> oldObjModToNew = new Dictionary<McObjectId, McObjectId>();
            Dictionary<McObjectId, McObjectId> old2newEntId = new Dictionary<McObjectId, McObjectId>();

            // Erase repeat entities
            foreach (IRfGenericObjInst instance in instances.ToArray())
            {
                // Parametric instances get the destination view as their temporary view before
                // anything is copied.
                if (instance is RfParametricObjectInstance)
                    ((RfParametricObjectInstance)instance).SetTmpView(newKvi);

                // The source bar of a distribution is taken out of the list before the copy loop,
                // so it is not handled a second time on its own.
                if (instance is RfDistributionInstance)
                {
                    RfDistributionInstance distribution = (RfDistributionInstance)instance;
                    instances.Remove(distribution.SourceRfBar);
                }
            }
            foreach (IRfGenericObjInst instance in instances)
            {
                KmViewInstance srcView = instance.HostViewInst;
                if (!bIsCut)
                {
                    McObjectId srcEntId = instance.GetDbEntity().ID;
                    // CloneGroupEx returns a map from source to clone IDs; every clone is added to
                    // the current document and the clone of this instance's own entity is looked
                    // up.
                    Dictionary<McObjectId, McObjectId> dict = McObjectManager.CloneGroupEx(new List<McObjectId> { srcEntId });
                    Dictionary<McObjectId, McDbEntity> clonedEnts = new Dictionary<McObjectId, McDbEntity>();
                    foreach (KeyValuePair<McObjectId, McObjectId> pair in dict)
                    {
                        McDbEntity newEnt = pair.Value.GetObjectOfType<McDbEntity>();
                        newEnt.AddToCurrentDocument();
                        clonedEnts.Add(pair.Key, newEnt);
                    }
                    McDbEntity entity = clonedEnts[srcEntId];
                    if (entity != null)
                    {
                        // A clone that is a plain parametric object gets wrapped as an Rf
                        // parametric object instance.
                        IRfGenericObjInst newInstance = entity.Entity as IRfGenericObjInst;
                        if(newInstance == null)
                        {
                            McParametricObject mcParObj = entity.Entity as McParametricObject;
                            if(mcParObj != null)
                                newInstance = new RfParametricObjectInstance(mcParObj);
                        }
                        if(newInstance != null)
                        {
                            if (newInstance.GetDbEntity().DocumentID.IsNull)
                                continue;

                            Matrix3d objDispTfm = Matrix3d.Identity;
                            //Get distance from old object model plane to view plane
                            if (!srcView._copyToAnotherGrp_copyRfGenericObjInst(newKvi, instance, newInstance, oldObjModToNew, true, ref objDispTfm, ref wasAddedModel))
                                continue;
                            old2newEntId.Add(instance.GetDbEntity().ID, newInstance.GetDbEntity().ID);

                            if (destMetaObj == null)
                                destMetaObj = newInstance.GetRfMetaObj();
                        }
                    }
                }
                else
                {
                    // In move mode the meta object is created once, reusing any copy recorded in
                    // the transfer map.
                    if (destMetaObj == null)
                        destMetaObj = CopyRfMetaObject(destGroup, srcMetaObj, null, true, ref wasAddedModel);
                    McPrjNode rfObjsNode = destGroup.PrjNode.GetOrCreateChild("rfobjs");
                    rfObjsNode.Name = "rfobjs";
                    // When moving the node into "rfobjs" fails, the instance is attached to the
                    // project through the destination view instead.
                    if (!instance.GetDbEntity().ProjectNode.Parent.MoveToNewParent(rfObjsNode))
                        newKvi.AttachRfObjInstToProject(destMetaObj, instance);
                    destMetaObj.BindObject(instance.GetDbEntity().ProjectNode, false);
                    instance.ChangeView(newKvi);
                }
            }
            // Copy mode only; the clones are moved by the transform computed here, or by the
            // caller's transform when bWOPlacement is set. Unlike the Km version, mark notes are
            // not rebuilt.
            if (!bIsCut)
            {
                bool isGloabal = true;
                if (!bWOPlacement)
                    isGloabal = newKvi._copyToAnotherGrp_getDispTfm(out tfm, old2newEntId.Values.ToList());

                if (isGloabal)
                {
                    foreach (var idsPair in old2newEntId)
                    {
                        McDbEntity srcEnt = idsPair.Key.GetObjectOfType<McDbEntity>();
                        McDbEntity dstEnt = idsPair.Value.GetObjectOfType<McDbEntity>();
                        if (srcEnt == null || dstEnt == null) continue;

                        dstEnt.Transform(tfm);
                    }
                }
            }
            return destMetaObj;
        }

        /// <summary>
        /// Convenience overload with no transfer map and no reuse.
        /// </summary>
        public static RfMetaObject CopyRfMetaObject(KmGroup dstGroup, RfMetaObject srcMetaObj)
        {
            bool dummyChk = false;
            return CopyRfMetaObject(dstGroup, srcMetaObj, null, false, ref dummyChk);
        }

        /// <summary>
        /// Copies an Rf meta object into dstGroup. Across projects its subtype is copied into the
        /// destination project first. A copy recorded in idsTransferInfo is reused when requested.
        /// Otherwise the group creates a meta object of the same class, subtype and specification,
        /// records the new ID, sets the part position and copies every other property except the
        /// four excluded ones.
        /// </summary>
        public static RfMetaObject CopyRfMetaObject(KmGroup dstGroup, RfMetaObject srcMetaObj, Dictionary<McObjectId, McObjectId> idsTransferInfo,
            bool bTryToReuseCopy, ref bool bTransferInfoWasUpdated)
        {
            try
            {
                if (dstGroup == null || dstGroup.PrjNode == null || srcMetaObj == null || srcMetaObj.PrjNode == null)
                    return null;

                RfElementType.RfTypeData rfSubType;
                if (dstGroup.Project != srcMetaObj.Project && srcMetaObj.TryGetSubType(out rfSubType))
                    dstGroup.Project.CopyRfSubTypeFromAnotherProject(rfSubType);

                RfMetaObject metaObj = null;
                if (bTryToReuseCopy)
                {
                    McObjectId dstMetaObjId;
                    McBasePrjNode node2reuse = null;
                    if (idsTransferInfo != null && idsTransferInfo.TryGetValue(srcMetaObj.ID, out dstMetaObjId))
                        node2reuse = dstGroup.Project.Project.GetNode(dstMetaObjId.ToGuid());
                    if (node2reuse != null)
                    {
                        McPrjNode node = node2reuse.Cast<McPrjNode>();
                        if (node != null)
                        {
                            metaObj = RfMetaObject.CreateMetaObject(node);
                            return metaObj;
                        }
                    }
                }

                string strSpecId = null;
                // A missing or non-string "rfSpecID" leaves the specification ID null.
                try { strSpecId = (string)srcMetaObj.PrjNode.ObjectProperties.GetValueEx("rfSpecID", ""); } catch { }
                metaObj = dstGroup.CreateRfMetaObject(srcMetaObj.MetaClassID, srcMetaObj.SubTypeID, strSpecId);
                if (metaObj == null)
                    return null;
                if (idsTransferInfo != null)
                {
                    idsTransferInfo[srcMetaObj.ID] = metaObj.ID;
                    bTransferInfoWasUpdated = true;
                }
                metaObj.SetPartPosition(srcMetaObj.PartPosition);

                // all props
                List<string> vPropsToUpdate = srcMetaObj.PrjNode.ObjectProperties.GetNames();
                vPropsToUpdate.Remove("prtpos");
                vPropsToUpdate.Remove("rfMetaClassId");
                vPropsToUpdate.Remove("_pos");
                vPropsToUpdate.Remove("rfUseSyncGeom");
                KmProjAdapter.CopyProps_Specific(srcMetaObj.PrjNode, metaObj.PrjNode, vPropsToUpdate);
                return metaObj;
            }
            catch { }
            return null;
        }

        /// <summary>
        /// 3.0 helper: for each item in the root-level directory dirName, makes a copy in every
        /// construction group that holds a reference node to that item. The reference's grandparent
        /// is taken as the group. Each new node is recorded under the reference's ID; references
        /// outside a construction group and failures add to nErrs.
        /// </summary>
        private void _copyRootNodeToGrpDir(string dirName, string cntItemType, out Dictionary<McObjectId, McPrjNode> oldRefNodeIdToNewNodeInPlace, ref int nErrs)
        {
            oldRefNodeIdToNewNodeInPlace = new Dictionary<McObjectId, McPrjNode>();
            try
            {
                List<McPrjNode> vDirNodes = m_RootPrjNode.GetChildNodes(dirName);
                if (vDirNodes != null && vDirNodes.Count > 0)
                {
                    foreach (McPrjNode itemNode in vDirNodes[0].GetChildNodes(cntItemType))
                    {
                        List<McPrjNode> vLinks = itemNode.GetLinks();
                        if (vLinks == null || vLinks.Count == 0)
                            continue;
                        foreach (McPrjNode refNode in vLinks)
                        {
                            McPrjNode grpNode = refNode.Parent.Parent;
                            if (grpNode != null && grpNode.NodeType == "kmconstruction")
                            {
                                McPrjNode newNode = grpNode.GetOrCreateChild(dirName).Create(cntItemType);
                                newNode.Name = cntItemType;
                                List<string> vPropNames = itemNode.ObjectProperties.GetNames();
                                if (vPropNames != null)
                                    KmProjAdapter.CopyProps_Specific(itemNode, newNode, vPropNames);
                                else nErrs++;
                                oldRefNodeIdToNewNodeInPlace.Add(refNode.ID, newNode);
                            }
                            else nErrs++;
                        }
                    }
                }
            }
            catch { nErrs++; }
        }

        /// <summary>
        /// 3.0 step moving root-level objects and meta objects into their groups. Both directories
        /// are copied per group; every reference node is recorded. Each new meta object's bound
        /// objects are relinked to the new object copies in the same group, and the single
        /// insertion of each old reference moves under the new object node. Reference nodes and
        /// both root directories are then erased.
        /// </summary>
        private void __UpgradeProject_to_3_0_process_objects_n_metaobjects(string msgPrefix)
        {
            McPrjNode objsDirNode = null;
            List<McPrjNode> vObjsDirs = m_RootPrjNode.GetChildNodes("kmobjs");
            if (vObjsDirs != null && vObjsDirs.Count > 0)
                objsDirNode = vObjsDirs[0];
            McPrjNode metaObjsDirNode = null;
            List<McPrjNode> vMetaObjsDirs = m_RootPrjNode.GetChildNodes("kmmetaobjs");
            if (vMetaObjsDirs != null && vMetaObjsDirs.Count > 0)
                metaObjsDirNode = vMetaObjsDirs[0];
            int nErrs = 0;
            McProject prj = m_RootPrjNode.Project;
            KmUtil.DbgMsg(msgPrefix + "Remove root directories for Objects & Metaobjects...");
            // The per-group copy and relinking run only when both root directories exist; either
            // one existing alone is still erased below.
            if (metaObjsDirNode != null && objsDirNode != null)
            {
                int nObjectsReconnected = 0;
                Dictionary<McObjectId, McPrjNode> oldRefObjIdToNewObjInPlace;
                _copyRootNodeToGrpDir("kmobjs", "kmobj", out oldRefObjIdToNewObjInPlace, ref nErrs);
                Dictionary<McObjectId, McPrjNode> oldRefMetaObjIdToNewMetaObjInPlace;
                _copyRootNodeToGrpDir("kmmetaobjs", "kmmetaobj", out oldRefMetaObjIdToNewMetaObjInPlace, ref nErrs);
                foreach (KeyValuePair<McObjectId, McPrjNode> pair in oldRefMetaObjIdToNewMetaObjInPlace)
                {
                    McPrjNode moRefNode = prj.GetNode(pair.Key.ToGuid()) as McPrjNode;
                    McPrjNode moOldNode = moRefNode.LinkTo;
                    McPrjNode moNewNode = pair.Value;
                    McNodeGroup oldBoundObjs = moOldNode.GetGroup("BoundKmObjs");
                    if (oldBoundObjs != null && oldBoundObjs.Items.Count > 0)
                    {
                        McNodeGroup newBoundObjs = moNewNode.GetOrCreateGroup("BoundKmObjs");
                        foreach (McBasePrjNode item in oldBoundObjs.Items)
                        {
                            List<McPrjNode> vObjRefs = item.Cast<McPrjNode>().GetLinks();
                            foreach (McPrjNode objRefNode in vObjRefs)
                            {
                                McPrjNode newObjNode;
                                if (!oldRefObjIdToNewObjInPlace.TryGetValue(objRefNode.ID, out newObjNode))
                                    continue;
                                // A meta object and its object must end up under the same group,
                                // compared through the grandparents; otherwise the new object node
                                // is erased and counted as an error.
                                if (moNewNode.Parent.Parent.ID == newObjNode.Parent.Parent.ID)
                                {
                                    nObjectsReconnected++;
                                    newBoundObjs.Items.Add(newObjNode);
                                    List<McInsertionNode> vIns = objRefNode.GetInsertions(false);
                                    if (vIns == null || vIns.Count != 1)
                                    {
                                        nErrs++;
                                        newObjNode.Erase(true);
                                        KmUtil.DbgErrMsg("A \"kmobjref\" node doesn't have insertions, at least one is expected. Both the old object node and the new one are erased");
                                    }
                                    else
                                    {
                                        McInsertionNode insPN = vIns[0];
                                        // The insertion moves to the new object node and is
                                        // renamed "pri" and flagged as placed; when the move fails
                                        // the new node is erased, yet the rename and flag are
                                        // still set.
                                        if (!insPN.MoveToNewParent(newObjNode))
                                        {
                                            nErrs++;
                                            newObjNode.Erase(true);
                                            KmUtil.DbgErrMsg("insPN.MoveToNewParent failed. The new object node is erased.");
                                        }
                                        insPN.Name = "pri";
                                        insPN.ObjectProperties["IsPlaced"] = true;
                                    }
                                }
                                else
                                {
                                    nErrs++;
                                    newObjNode.Erase(true);
                                    KmUtil.DbgErrMsg("The following condition must be true: \"moNewNode.Parent.Parent.ID == newObjNode.Parent.Parent.ID\"");
                                }
                            }
                            foreach (McPrjNode objRefNode in vObjRefs)
                                objRefNode.Erase(false);
                        }
                    }
                    moRefNode.Erase(false);
                }
                // Every copied object should have been relinked once; any remainder is added to
                // the error count.
                int nNotReconnected = oldRefObjIdToNewObjInPlace.Count - nObjectsReconnected;
                if (nNotReconnected < 0)
                {
                    nErrs++;
                    KmUtil.DbgErrMsg("Unexpected. oldRefObjIdToNewObjInPlace.Count < nObjectsReconnected");
                }
                else if (nNotReconnected > 0)
                {
                    nErrs += nNotReconnected;
                    KmUtil.DbgErrMsg("oldRefObjIdToNewObjInPlace.Count > nObjectsReconnected");
                }
            }
            if (metaObjsDirNode != null)
                metaObjsDirNode.Erase(false);
            if (objsDirNode != null)
                objsDirNode.Erase(false);
            // Session-keyed caches in this class reread once McObjectManager.CurrentSession
            // differs from the value they stored.
            McObjectManager.RaiseCurrentSession();
            KmUtil.DbgMsg(msgPrefix + "Stage completed, nErrs = " + nErrs.ToString());
        }

        /// <summary>
        /// Breadth-first walk collecting every nested "kmconstruction" node below the root; the
        /// work list grows while it is walked by index, so all depths are reached without
        /// recursion.
        /// </summary>
        private List<McPrjNode> __UpgradeProject_get_all_groups()
        {
            List<McPrjNode> retVal = new List<McPrjNode>();
            List<McPrjNode> vNodesToProcess = new List<McPrjNode>();
            vNodesToProcess.Add(m_RootPrjNode);
            for (int i = 0; i < vNodesToProcess.Count; i++)
            {
                List<McPrjNode> vSubGroups = vNodesToProcess[i].GetChildNodes("kmconstruction");
                retVal.AddRange(vSubGroups);
                vNodesToProcess.AddRange(vSubGroups);
            }
            return retVal;
        }

        /// <summary>
        /// 3.0 step building meta plates. In each group, plate nodes with exactly one insertion
        /// holding exactly one KmPlateInstance are grouped by equal _PlateGrpProps; other plate
        /// nodes are erased. Each distinct group gets a meta plate numbered 1, 2, … within its
        /// group, and its plates move into "kmplates".
        /// </summary>
        private void __UpgradeProject_to_3_0_process_plates(string msgPrefix, List<McPrjNode> allGroups)
        {
            KmUtil.DbgMsg(msgPrefix + "Create metaplates for plates...");
            int nErrs = 0;
            foreach (McPrjNode grpNode in allGroups)
            {
                Dictionary<_PlateGrpProps, List<KmPlateInstance>> plateGroups = new Dictionary<_PlateGrpProps, List<KmPlateInstance>>();
                McPrjNode objsDirNode = grpNode.GetChildNode("kmobjs");
                if (objsDirNode == null)
                    continue;
                List<McPrjNode> vPlateNodes = objsDirNode.GetChildNodes("plate");
                if (vPlateNodes == null || vPlateNodes.Count == 0)
                    continue;
                foreach (McPrjNode plateNode in vPlateNodes)
                {
                    List<McInsertionNode> vIns = plateNode.GetInsertions(false);
                    if (vIns == null || vIns.Count != 1)
                    {
                        nErrs++;
                        plateNode.Erase(true);
                        KmUtil.DbgErrMsg("A \"kmplate\" node doesn't have insertions, one instance must exist. The node is erased.");
                        continue;
                    }
                    List<McObjNode> vObjs = vIns[0].GetObjects();
                    if (vObjs == null || vObjs.Count != 1)
                    {
                        nErrs++;
                        plateNode.Erase(true);
                        KmUtil.DbgErrMsg("A KmPlate insertion node must have one connected object. The node is erased.");
                        continue;
                    }
                    KmPlateInstance plateInst = null;
                    McDbEntity ent = vObjs[0].GetObject(false);
                    if (ent != null)
                        plateInst = ent.Entity as KmPlateInstance;
                    if (plateInst == null)
                    {
                        nErrs++;
                        plateNode.Erase(true);
                        KmUtil.DbgErrMsg("KmPlate. Failed to get KmPlateInstance object, it's lost. The node is erased.");
                        continue;
                    }
                    _PlateGrpProps grpProps = new _PlateGrpProps(plateInst);
                    if (!plateGroups.ContainsKey(grpProps))
                        plateGroups.Add(grpProps, new List<KmPlateInstance>());
                    plateGroups[grpProps].Add(plateInst);
                }
                if (plateGroups.Count == 0)
                    continue;
                McPrjNode metaPlatesDirNode = grpNode.GetOrCreateChild("metaplates");
                metaPlatesDirNode.Name = "metaplates";
                McPrjNode platesDirNode = grpNode.GetOrCreateChild("kmplates");
                platesDirNode.Name = "kmplates";
                int nPlateInGroup = 0;
                foreach (KeyValuePair<_PlateGrpProps, List<KmPlateInstance>> pair in plateGroups)
                {
                    nPlateInGroup++;
                    // When the meta plate cannot be created, the nodes of all plates in that set
                    // are erased.
                    McPrjNode metaPlateNode = pair.Key.CreateMetaPlateNode(metaPlatesDirNode, nPlateInGroup);
                    if (metaPlateNode == null)
                    {
                        nErrs++;
                        foreach (KmPlateInstance plateInst in pair.Value)
                        {
                            try
                            {
                                plateInst.DbEntity.ProjectNode.Parent.Parent.Erase(true);
                            }
                            catch { }
                        }
                        KmUtil.DbgErrMsg("Failed to create a MetaPlate node. The assoc plates group is deleted");
                    }
                    else pair.Key.CorrectPlatesData(metaPlateNode, platesDirNode, pair.Value, ref nErrs);
                }
            }
            McObjectManager.RaiseCurrentSession();
            KmUtil.DbgMsg(msgPrefix + "Stage completed, nErrs = " + nErrs.ToString());
        }

        /// <summary>
        /// 3.0 step replacing group levels with an origin and height and moving object points into
        /// group coordinates. Bottom 6000 and top 9000 give origin (0, 0, 6000) and H 3000, and an
        /// object start point (0, 0, 7000) becomes spt (0, 0, 1000). A top not above the bottom,
        /// within tolerance, gets a height of 3000.
        /// </summary>
        private void __UpgradeProject_to_3_0_fix_CS_for_grps_n_objs(string msgPrefix, List<McPrjNode> allGroups)
        {
            KmUtil.DbgMsg(msgPrefix + "Correct CS for groups and coords for Objects...");
            int nErrs = 0;
            // A point far outside any model marks "property missing", so absent points are not
            // shifted.
            Point3d ptUndefined = new Point3d(1e100, 0.0, 0.0);
            foreach (McPrjNode grpNode in allGroups)
            {
                double dBottomLevel = (double)grpNode.ObjectProperties.GetValueEx("BtmLevel", 0.0);
                double dTopLevel = (double)grpNode.ObjectProperties.GetValueEx("TopLevel", 0.0);
                if (Util.FLE(dTopLevel, dBottomLevel, KmUtil.dTol))
                    dTopLevel = dBottomLevel + 3000.0;
                Point3d origin = new Point3d(0.0, 0.0, dBottomLevel);
                double h = dTopLevel - dBottomLevel;
                // Old properties are set to null when their replacements are written.
                grpNode.ObjectProperties["BtmLevel"] = null;
                grpNode.ObjectProperties["TopLevel"] = null;
                grpNode.ObjectProperties["Origin"] = origin;
                grpNode.ObjectProperties["H"] = h;
                Vector3d disp = new Vector3d(0.0, 0.0, -dBottomLevel);
                McPrjNode objsDirNode = grpNode.GetChildNode("kmobjs");
                if (objsDirNode == null)
                    continue;
                List<McPrjNode> vObjNodes = objsDirNode.GetChildNodes("kmobj");
                if (vObjNodes == null || vObjNodes.Count == 0)
                    continue;
                foreach (McPrjNode objNode in vObjNodes)
                {
                    Point3d ptStart = KmUtil.GetPtProp(objNode, "StartPt", ptUndefined);
                    Point3d ptEnd = KmUtil.GetPtProp(objNode, "EndPt", ptUndefined);
                    if (ptStart != ptUndefined)
                    {
                        Point3d ptNewStart = ptStart + disp;
                        objNode.ObjectProperties["StartPt"] = null;
                        objNode.ObjectProperties["spt"] = ptNewStart;
                    }
                    if (ptEnd != ptUndefined)
                    {
                        Point3d ptNewEnd = ptEnd + disp;
                        objNode.ObjectProperties["EndPt"] = null;
                        objNode.ObjectProperties["ept"] = ptNewEnd;
                    }
                }
            }
            KmUtil.DbgMsg(msgPrefix + "Stage completed, nErrs = " + nErrs.ToString());
        }

        /// <summary>
        /// Runs the 3.0 substeps in order: objects move into groups first, then groups are
        /// collected (so the moved nodes are included), coordinates are converted and plates
        /// grouped. A crash is logged and the remaining substeps are skipped.
        /// </summary>
        private void __UpgradeProject_to_3_0()
        {
            if (s_curVerMajor < 3)
                return;
            KmUtil.DbgMsgSeparator();
            string msgPrefix = "UpgradePrjTo v3.0: ";
            KmUtil.DbgMsg(msgPrefix + "Begin");
            try
            {
                __UpgradeProject_to_3_0_process_objects_n_metaobjects(msgPrefix);
                List<McPrjNode> allGroups = __UpgradeProject_get_all_groups();
                __UpgradeProject_to_3_0_fix_CS_for_grps_n_objs(msgPrefix, allGroups);
                __UpgradeProject_to_3_0_process_plates(msgPrefix, allGroups);
            }
            catch
            {
                KmUtil.DbgErrMsg(msgPrefix + "Crash occurred");
            }
            KmUtil.DbgMsg(msgPrefix + "End");
            KmUtil.DbgMsgSeparator();
        }

        /// <summary>
        /// 3.1 step: moves top-level construction groups from the root node under the KM root node,
        /// which is created when missing.
        /// </summary>
        private void __UpgradeProject_to_3_1()
        {
            if (s_curVerMajor < 3 || (s_curVerMajor == 3 && s_curVerMinor < 1))
                return;
            KmUtil.DbgMsgSeparator();
            string msgPrefix = "UpgradePrjTo v3.1: ";
            KmUtil.DbgMsg(msgPrefix + "Begin");
            try
            {
                List<McPrjNode> vGroups = m_RootPrjNode.GetChildNodes("kmconstruction");
                McPrjNode kmRootNode = GetRootNodeForPrjType(PrjType.KM);
                foreach (McPrjNode grpNode in vGroups)
                    kmRootNode.AddChild(grpNode, false);
            }
            catch
            {
                KmUtil.DbgErrMsg(msgPrefix + "Crash occurred");
            }
            KmUtil.DbgMsg(msgPrefix + "End");
            KmUtil.DbgMsgSeparator();
        }

        /// <summary>
        /// Wraps the 4.0 joint conversion in logging; exceptions are logged and swallowed.
        /// </summary>
        private void __UpgradeProject_to_4_0()
        {
            if (s_curVerMajor < 4)
                return;
            KmUtil.DbgMsgSeparator();
            string msgPrefix = "UpgradePrjTo v4.0: ";
            KmUtil.DbgMsg(msgPrefix + "Begin");
            try
            {
                __UpgradeProject_to_4_0_process_jointsIns(msgPrefix);
            }
            catch
            {
                KmUtil.DbgErrMsg(msgPrefix + "Crash occurred");
            }
            KmUtil.DbgMsg(msgPrefix + "End");
            KmUtil.DbgMsgSeparator();
        }

        /// <summary>
        /// 4.0 step. Every "joint" node with exactly one insertion holding one KmJointInstance gets
        /// its old index as "JointIndex" and a view name, and its insertion moves into a new
        /// "jointView" child; the instance is kept for GetProject's deferred conversion. Invalid
        /// joints are erased. Each top-level group then gets its joint designations and next free
        /// index in "kmJointsData".
        /// </summary>
        private void __UpgradeProject_to_4_0_process_jointsIns(string msgPrefix)
        {
            if (m_RootPrjNode == null)
                return;
            KmUtil.DbgMsg(msgPrefix + "Create jointView for KmJointInstance...");
            int nErrs = 0;
            string xpath = "[node-type = \"joint\"]";
            List<McPrjNode> vJointNodes = m_RootPrjNode.SelectNodes(xpath, true);
            if (vJointNodes == null)
                return;
            // Setting the list here signals GetProject that converted joints wait for work after
            // the wrapper is cached.
            s_jointIns_forUpdto_4_0 = new List<KmJointInstance>();
            foreach (McPrjNode jointNode in vJointNodes)
            {
                List<McInsertionNode> vIns = jointNode.GetInsertions(false);
                if (vIns == null || vIns.Count != 1)
                {
                    nErrs++;
                    jointNode.Erase(true);
                    KmUtil.DbgErrMsg("A \"kmJointInstance\" node doesn't have insertions, one instance must exist. The node is erased.");
                    continue;
                }
                List<McObjNode> vObjs = vIns[0].GetObjects();
                if (vObjs == null || vObjs.Count != 1)
                {
                    nErrs++;
                    jointNode.Erase(true);
                    KmUtil.DbgErrMsg("A kmJointInstance insertion node must have one connected object. The node is erased.");
                    continue;
                }
                KmJointInstance jointInst = null;
                McDbEntity ent = vObjs[0].GetObject(false);
                if (ent != null)
                    jointInst = ent.Entity as KmJointInstance;
                if ((object)jointInst == null)
                {
                    nErrs++;
                    jointNode.Erase(true);
                    KmUtil.DbgErrMsg("kmJointInstance. Failed to get kmJointInstance object, it's lost. The node is erased.");
                    continue;
                }
                s_jointIns_forUpdto_4_0.Add(jointInst);
                int nOldIdx = jointInst.__GetOldIdx_from_converTo_4_0();
                jointNode.ObjectProperties["JointIndex"] = nOldIdx;
                jointNode.ObjectProperties["viewName"] = McKM.Resources.Strings.JointClsLocalName + " " + nOldIdx.ToString();
                McPrjNode jointViewNode = jointNode.Create("jointView");
                jointViewNode.Name = "jointView";
                McInsertionNode insPN = vIns[0];
                if (!insPN.MoveToNewParent(jointViewNode))
                {
                    nErrs++;
                    jointNode.Erase(true);
                    insPN.Erase(false);
                    KmUtil.DbgErrMsg("insPN.MoveToNewParent failed. The new object node is erased.");
                }
            }
            // Only groups directly under the KM, RF and AC root nodes are visited here; joints in
            // nested groups are still found, because the select below searches all depths of each
            // group.
            xpath = "[node-type = \"kmRoot\"] or [node-type = \"rfRoot\"] or [node-type = \"acRoot\"]";
            List<McPrjNode> vRootNodes = m_RootPrjNode.SelectNodes(xpath, true);
            List<McPrjNode> vGroups = new List<McPrjNode>();
            foreach (McPrjNode rootNode in vRootNodes)
            {
                List<McPrjNode> vSubGroups = rootNode.GetChildNodes("kmconstruction");
                if (vSubGroups != null && vSubGroups.Count > 0)
                    vGroups.AddRange(vSubGroups);
            }
            xpath = "[node-type = \"joint\"]";
            foreach (McPrjNode grpNode in vGroups)
            {
                McPrjNode jointsDataNode = grpNode.GetOrCreateChild("kmJointsData");
                jointsDataNode.Name = "kmJointsData";
                List<int> vUsedIdxs = new List<int>();
                vJointNodes = grpNode.SelectNodes(xpath, true);
                foreach (McPrjNode jointNode in vJointNodes)
                {
                    int nIdx = (int)jointNode.ObjectProperties.GetValueEx("JointIndex", 0);
                    // Index 0 means "none" and is not recorded. Indices 1, 2 and 5 give
                    // "strUsedDes" ["1", "2", "5"], and "strNextDes" takes the number
                    // FindMinFreePosNumber picks from them.
                    if (nIdx > 0)
                    {
                        vUsedIdxs.Add(nIdx);
                        jointNode.ObjectProperties["JointDes"] = nIdx.ToString();
                    }
                }
                int nNextIdx = KmUtil.FindMinFreePosNumber(vUsedIdxs);
                List<string> vUsedDes = new List<string>();
                foreach (int idx in vUsedIdxs)
                    vUsedDes.Add(idx.ToString());
                jointsDataNode.ObjectProperties["strUsedDes"] = vUsedDes;
                jointsDataNode.ObjectProperties["strNextDes"] = nNextIdx.ToString();
            }
            McObjectManager.RaiseCurrentSession();
            KmUtil.DbgMsg(msgPrefix + "Stage completed, nErrs = " + nErrs.ToString());
        }

        /// <summary>
        /// 5.0 step moving object types into the Rf specification types. For each "kmmetaobj" and
        /// "metaplate" node, the prefix of its position string gives the subtype. A meta object
        /// whose type name is unknown gets a new subtype derived from "Column" or "Profile" with
        /// that prefix; a known subtype with another prefix is given this one. The subtype ID is
        /// stored as objType on the meta object and on every bound object, insertion object and
        /// entity.
        /// </summary>
        private void __UpgradeProject_to_5_0(string msgPrefix)
        {
            if (m_RootPrjNode == null)
                return;
            // The default XML types are written to the project first, so "PartKM" exists for the
            // lookups below.
            RfSpecificationTypes.XmlTypes.WriteToProject(this);
            RfElementType rfRes = GetRfElement("PartKM");
            if (rfRes == null)
                return;
            KmUtil.DbgMsg(msgPrefix + "Convert Km-Object Types");
            int nErrs = 0;
            string xpath = "[node-type = \"kmmetaobj\"] or [node-type=\"metaplate\"]";
            List<McPrjNode> vMetaObjNodes = m_RootPrjNode.SelectNodes(xpath, true);
            if (vMetaObjNodes == null)
                return;
            bool bTypesChanged = false;
            foreach (McPrjNode metaObjNode in vMetaObjNodes)
            {
                string strObjType = (string)metaObjNode.ObjectProperties.GetValueEx("objType", "");
                string strPrtPos = (string)metaObjNode.ObjectProperties.GetValueEx("prtpos", "");
                string strSubTypeId = null;
                int idxLastNonLetter;
                int nNumber = KmMetaObject.sGetNumberFromPosString(strPrtPos, out idxLastNonLetter);
                if (idxLastNonLetter < 0 && nNumber < 1)
                {
                    nErrs++;
                    continue;
                }
                // The prefix is the text before idxLastNonLetter in the position string.
                string strPrefix = strPrtPos.Remove(idxLastNonLetter);
                if ((string.IsNullOrEmpty(strObjType) && metaObjNode.Name != "metaplate") || string.IsNullOrEmpty(strPrefix))
                {
                    nErrs++;
                    continue;
                }
                RfElementType.RfTypeData subType = null;
                if (metaObjNode.Name != "metaplate" && !rfRes.GetSubTypeByName(strObjType, out subType))
                {
                    string strBaseSubTypeId = "Profile";
                    if ((bool)metaObjNode.ObjectProperties.GetValueEx("isColumn", false))
                        strBaseSubTypeId = "Column";
                    // New subtypes take the plural name from the old type name and the system ID
                    // of their base subtype; a prefix that cannot be set skips the node.
                    RfElementType.RfTypeData newSubType = rfRes.AddNewSubtype(strBaseSubTypeId, strObjType, "");
                    if (newSubType != null)
                    {
                        if (!newSubType.SetPrefix(strPrefix))
                            continue;
                        strSubTypeId = newSubType.ID;
                        newSubType.m_sPluralName = strObjType;
                        bTypesChanged = true;
                        RfElementType.RfTypeData baseSubType;
                        rfRes.GetSubTypeByID(strBaseSubTypeId, out baseSubType);
                        if (baseSubType != null)
                            newSubType.SystemId = baseSubType.SystemId;
                    }
                }
                if (subType != null && subType.Prefix != strPrefix)
                {
                    if (!subType.SetPrefix(strPrefix))
                        continue;
                    bTypesChanged = true;
                    strSubTypeId = subType.ID;
                }
                // Without a new or changed subtype the prefix decides the subtype; otherwise its
                // ID does.
                if (string.IsNullOrEmpty(strSubTypeId))
                    rfRes.GetSubTypeByPrefix(strPrefix, out subType);
                else rfRes.GetSubTypeByID(strSubTypeId, out subType);
                if (subType == null)
                    continue;
                string strTypeId = subType.ID;
                metaObjNode.ObjectProperties["objType"] = strTypeId;
                // Only "kmmetaobj" nodes pass the type on to their bound objects; meta plates stop
                // here.
                if (metaObjNode.Name != "kmmetaobj")
                    continue;
                McNodeGroup boundObjs = metaObjNode.GetGroup("BoundKmObjs");
                if (boundObjs == null)
                    continue;
                foreach (McBasePrjNode item in boundObjs.Items)
                {
                    McPrjNode objNode = item.Cast<McPrjNode>();
                    if (objNode == null)
                        continue;
                    objNode.ObjectProperties["objType"] = strTypeId;
                    foreach (McInsertionNode insNode in objNode.GetInsertions(false))
                    {
                        foreach (McObjNode objInsNode in insNode.GetObjects())
                        {
                            objInsNode.ObjectProperties["objType"] = strTypeId;
                            McDbEntity ent = objInsNode.GetObject(true);
                            if (ent != null && ent.Entity != null)
                            {
                                KmObjectInstance kmObjInst = ent.Entity as KmObjectInstance;
                                if (kmObjInst != null)
                                    kmObjInst.m_StrObjTypeID = strTypeId;
                            }
                        }
                    }
                }
            }
            // The element is written back only when subtypes were added or changed.
            if (bTypesChanged)
                rfRes.WriteToProject(m_RootPrjNode);
            McObjectManager.RaiseCurrentSession();
            KmUtil.DbgMsg(msgPrefix + "Stage completed, nErrs = " + nErrs.ToString());
        }

        /// <summary>
        /// 5.1 step: collects the instance behind the first insertion of each "kmobj" and
        /// "plateobj" node; GetProject later calls SetMarkNoteContent on them once the wrapper is
        /// cached.
        /// </summary>
        private void __UpgradeProject_to_5_1()
        {
            if (m_RootPrjNode == null)
                return;
            KmUtil.DbgMsg("Change MarkNote text type");
            int nErrs = 0;
            string xpath = "[node-type = \"kmobj\"] or [node-type = \"plateobj\"]";
            List<McPrjNode> vObjNodes = m_RootPrjNode.SelectNodes(xpath, true);
            if (vObjNodes == null)
                return;
            s_genericObjs_forUpdto_5_1 = new List<IKmGenericObjInst>();
            foreach (McPrjNode objNode in vObjNodes)
            {
                List<McInsertionNode> vIns = objNode.GetInsertions(false);
                if (vIns == null || vIns.Count == 0)
                    continue;
                List<McObjNode> vObjs = vIns[0].GetObjects();
                if (vObjs == null || vObjs.Count == 0)
                    continue;
                McDbEntity ent = vObjs[0].GetObject(true);
                if (ent == null || ent.Entity == null)
                    continue;
                IKmGenericObjInst genObjInst = ent.Entity as IKmGenericObjInst;
                if (genObjInst != null)
                    s_genericObjs_forUpdto_5_1.Add(genObjInst);
            }
            KmUtil.DbgMsg("Stage completed, nErrs = " + nErrs.ToString());
        }

        /// <summary>
        /// The 5.2 step only writes a debug message; the KMD root node is created on demand by
        /// GetRootNodeForPrjType.
        /// </summary>
        private void __UpgradeProject_to_5_2()
        {
            if (m_RootPrjNode == null)
                return;
            KmUtil.DbgMsg("Add project chapter KMD");
        }

        /// <summary>
        /// Goes through the session-keyed Rf types cache.
        /// </summary>
        public RfElementType GetRfElement(string sTypeId)
        {
            return _ReadRfTypesData().GetElementType(sTypeId);
        }

        /// <summary>
        /// For every Km meta object, the position prefix is updated only when a filter is given and
        /// contains its type ID; TryModifyAllObjs runs for every meta object either way. A null or
        /// empty filter therefore updates no prefixes.
        /// </summary>
        public void UpdatePrefixForMetaObjs(HashSet<string> objectTypeIds)
        {
            bool bNoTypesFilter = objectTypeIds == null || objectTypeIds.Count < 1;
            string xPath = "([node-type = \"kmmetaobj\"] or [node-type = \"metaplate\"] or [node-type = \"metafence\"] or [node-type = \"metapile\"])";
            List<McPrjNode> vMetaObjNodes = PrjNode.SelectNodes(xPath, true);
            if (vMetaObjNodes == null)
                return;
            foreach (McPrjNode node in vMetaObjNodes)
            {
                if (node == null)
                    continue;
                IKmGenericMetaObj metaObj = GetKmGenericMetaObject(node.Name, node);
                if (metaObj == null)
                    continue;
                if (!bNoTypesFilter && objectTypeIds.Contains(metaObj.ObjectTypeID))
                    metaObj.UpdatePartPosPrefix();
                metaObj.TryModifyAllObjs();
            }
        }

        public string GetPrefixForRfObject(string sTypeId, string sSubTypeId)
        {
            RfElementType.RfTypeData subType;
            if (!TryGetSubTypeForRfObject(sTypeId, sSubTypeId, out subType))
                return "";
            return subType.Prefix;
        }

        /// <summary>
        /// Looks up a subtype by element and subtype ID in the cached Rf types.
        /// </summary>
        public bool TryGetSubTypeForRfObject(string sTypeId, string sSubTypeId, out RfElementType.RfTypeData subType)
        {
            if (!_ReadRfTypesData().TryGetTypeDataById(sTypeId, sSubTypeId, out subType))
                return false;
            return true;
        }

        /// <summary>
        /// Adds a copy of a subtype from another project to the matching element of this project
        /// and writes all Rf types back; false when the subtype has no parent, this project lacks
        /// the element, or the copy is refused.
        /// </summary>
        public bool CopyRfSubTypeFromAnotherProject(RfElementType.RfTypeData typeData)
        {
            if (typeData.Parent == null)
                return false;
            RfSpecificationTypes rfTypes = _ReadRfTypesData();
            RfElementType elementType = rfTypes.GetElementType(typeData.Parent.TypeData.ID);
            if (elementType == null)
                return false;
            if (!elementType.TryAddSubtypeCopy(typeData))
                return false;
            rfTypes.WriteToProject(this);
            return true;
        }

        /// <summary>
        /// True when the prefix part of the position string equals the prefix configured for the
        /// subtype.
        /// </summary>
        public bool IsCorrectPrefixForRfObject(string value, string sTypeId, string sSubTypeId)
        {
            string strPrefix = GetPrefixForRfObject(sTypeId, sSubTypeId);
            return RfMetaObject.GetPrefixFromPosString(value) == strPrefix;
        }

        /// <summary>
        /// Grouping key for the 3.0 plate conversion: plates with the same standard part UID,
        /// contour type, material, geometry string and thickness (within tolerance) share one meta
        /// plate. The first plate seen for a key becomes its representative.
        /// </summary>
        private class _PlateGrpProps
        {
            private long m_uid;
            private double m_thickness;
            private KmPlate.ContourType m_cntType;
            private KmPlateInstance m_representativePlate;
            private string m_strMaterial = "";
            private string m_strGeom = "";

            public _PlateGrpProps()
            {
            }

            public _PlateGrpProps(KmPlateInstance plateInst)
            {
                initFromPlateInstance(plateInst);
            }

            /// <summary>
            /// _AdjustTfmByContour runs before the geometry is read, so the instance is changed and
            /// its geometry string reflects the adjusted contour.
            /// </summary>
            public void initFromPlateInstance(KmPlateInstance plateInst)
            {
                plateInst._AdjustTfmByContour();
                m_uid = plateInst.StdPartUID;
                m_strMaterial = plateInst.Material;
                m_strGeom = plateInst.GetGeomContourAsString();
                m_thickness = plateInst.Thickness;
                m_representativePlate = plateInst;
                m_cntType = plateInst.ContourType;
            }

            public static bool operator !=(_PlateGrpProps first, _PlateGrpProps second) { return !(first == second); }

            public static bool operator ==(_PlateGrpProps first, _PlateGrpProps second)
            {
                if ((object)first == null && (object)second == null)
                    return true;
                if ((object)first == null && (object)second != null) return false;
                if ((object)first != null && (object)second == null) return false;
                return first.Equals(second);
            }

            public override bool Equals(object obj)
            {
                _PlateGrpProps other = obj as _PlateGrpProps;
                if ((object)other == null)
                    return false;
                if (m_uid != other.m_uid)
                    return false;
                if (m_cntType != other.m_cntType)
                    return false;
                if (m_strMaterial != other.m_strMaterial)
                    return false;
                if (m_strGeom != other.m_strGeom)
                    return false;
                if (!KmUtil.Equ(m_thickness, other.m_thickness))
                    return false;
                return true;
            }

            /// <summary>
            /// The hash is built from the same fields, with the thickness turned into text.
            /// </summary>
            public override int GetHashCode()
            {
                StringBuilder str = new StringBuilder();
                str.Append(m_uid);
                str.Append("+");
                str.Append(m_strMaterial);
                str.Append("+");
                str.Append(m_cntType.ToString());
                str.Append("+");
                str.Append(m_strGeom);
                str.Append("+");
                str.Append(KmUtil.PolylineDoubleToString(m_thickness));
                return str.ToString().GetHashCode();
            }

            /// <summary>
            /// Creates a "metaplate" node and copies the meta plate sync properties from the
            /// representative plate's node (without "plateInSpec", with "prtcount"). It then sets
            /// geometry, contour type and a position made of a fixed prefix and the running number.
            /// Null on failure.
            /// </summary>
            public McPrjNode CreateMetaPlateNode(McPrjNode metaplatesDirNode, int nPlateInGroup)
            {
                try
                {
                    if (m_representativePlate == null)
                        return null;
                    McPrjNode metaPlateNode = metaplatesDirNode.Create("metaplate");
                    metaPlateNode.Name = "metaplate";
                    McPrjNode srcPlateNode = m_representativePlate.DbEntity.ProjectNode.Parent.Parent;
                    List<string> vProps = KmProjAdapter._getPropsToSyncForMetaPlate();
                    vProps.Remove("plateInSpec");
                    vProps.Add("prtcount");
                    KmProjAdapter.CopyProps_Specific(srcPlateNode, metaPlateNode, vProps);
                    metaPlateNode.ObjectProperties["geom"] = m_strGeom;
                    metaPlateNode.ObjectProperties["prtpos"] = "Пл" + nPlateInGroup.ToString();
                    metaPlateNode.ObjectProperties["plateCntTyp"] = KmPlate.PlateCntTypeToString(m_cntType);
                    return metaPlateNode;
                }
                catch { }
                return null;
            }

            /// <summary>
            /// Turns each plate's node into a "plateobj" under platesDirNode and adds it to the
            /// meta plate's "BoundPlates" group. Count and geometry data now live on the meta
            /// plate, and a non-zero include-in-spec value is kept on the insertion as true
            /// (positive) or false (negative). A plate without a reachable node has its entity
            /// erased and counts as an error.
            /// </summary>
            public void CorrectPlatesData(McPrjNode metaPlateNode, McPrjNode platesDirNode, List<KmPlateInstance> plateInsts, ref int nErrs)
            {
                McNodeGroup boundPlates = metaPlateNode.GetOrCreateGroup("BoundPlates");
                foreach (KmPlateInstance plateInst in plateInsts)
                {
                    McPrjNode plateNode = null;
                    McInsertionNode insNode = null;
                    if (plateInst.DbEntity.ProjectNode != null)
                        insNode = plateInst.DbEntity.ProjectNode.Parent;
                    if (insNode != null)
                        plateNode = insNode.Parent;
                    if (plateNode == null)
                    {
                        nErrs++;
                        plateInst.DbEntity.Erase();
                        KmUtil.DbgErrMsg("Unexpected. Failed to get KmPlate from a KmPlateInstance - erase it");
                        continue;
                    }
                    plateNode.ObjectProperties["prtcount"] = null;
                    plateNode.ObjectProperties["plateInSpec"] = null;
                    plateNode.ObjectProperties["geom"] = m_strGeom;
                    plateNode.ObjectProperties["plateCntTyp"] = KmPlate.PlateCntTypeToString(m_cntType);
                    if (plateInst.m__iIncludeInSpec != 0)
                        insNode.ObjectProperties["plateInSpec"] = plateInst.m__iIncludeInSpec > 0;
                    insNode.Name = "pri";
                    plateNode.NodeType = "plateobj";
                    plateNode.Name = "plateobj";
                    platesDirNode.AddChild(plateNode, false);
                    boundPlates.Items.Add(plateNode);
                }
            }
        }
    }
}
