using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Geometry;
using Pelvira.Projects;
using Pelvira.Symbols.Tables;
using McKM.Resources;
using Pelvira.AplicationServices;
using Pelvira.Constants;
using Pelvira.Objects;
using Pelvira.Graphics;

namespace McKM
{
    // Группа объектов. Уровень сборки (метки элементов)
    public class KmGroup
    {
        #region FIELDS

        protected McPrjNode m_McPrjNode;

        // Кэшированная информация для спецификации элементов
        private RfElsSpecSetup m__rfElsSpecSetup;

        /// <summary>
        /// Set while plate positions are being synchronised, to stop re-entry and to make
        /// renumbering write numbers without asking.
        /// </summary>
        public static bool m_bIsSyncPlateAsmPosAndPartPosNow = false;

        /// <summary>
        /// Cache for GetCountOfContainingAsmOccs, keyed by source group, then destination group. It
        /// holds at most one pair and is valid only for session s_iSessionForAsmOcc.
        /// </summary>
        public static Dictionary<Guid, Dictionary<Guid, List<McInsertionNode>>> s_mapSrcGrpToAsmOccInsNodes = null;

        public static int s_iSessionForAsmOcc = -1;

        // Value of bIncludeInSpecOnly that the cached occurrence list was built with.
        private static bool s_bIncludeInSpecOnlyForAsmOcc = false;

        public enum AsmPosForObjects
        {
            None,
            Plates,
            Profiles,
            PlatesAndProfiles,
            AllObjects
        }

        private static Dictionary<KmGroup.AsmPosForObjects, string> _s_AsmPosForObjectsToStr_Dict = new Dictionary<KmGroup.AsmPosForObjects, string>();

        private static Dictionary<string, KmGroup.AsmPosForObjects> _s_StrToAsmPosForObjects_Dict = new Dictionary<string, KmGroup.AsmPosForObjects>();

        /// <summary>
        /// Данные для спецификации элементов
        /// </summary>
        public RfElsSpecSetup RfElsSpecData
        {
            get { return _ReadRfElsSpecSetup(); }
        }

        /// <summary>
        /// Fills both lookup maps once. The reverse map assumes every localized string is distinct,
        /// because Add throws on duplicates.
        /// </summary>
        private static void _initStaticDicts()
        {
            if (_s_AsmPosForObjectsToStr_Dict.Count > 0)
                return;

            _s_AsmPosForObjectsToStr_Dict[KmGroup.AsmPosForObjects.None] = Strings.None;
            _s_AsmPosForObjectsToStr_Dict[KmGroup.AsmPosForObjects.Plates] = Strings2.AsmPosForObjects_Plates;
            _s_AsmPosForObjectsToStr_Dict[KmGroup.AsmPosForObjects.Profiles] = Strings2.AsmPosForObjects_Profiles;
            _s_AsmPosForObjectsToStr_Dict[KmGroup.AsmPosForObjects.PlatesAndProfiles] = Strings2.AsmPosForObjects_PlatesAndProfiles;
            _s_AsmPosForObjectsToStr_Dict[KmGroup.AsmPosForObjects.AllObjects] = Strings2.AsmPosForObjects_AllObjects;
            foreach (KeyValuePair<KmGroup.AsmPosForObjects, string> item in _s_AsmPosForObjectsToStr_Dict)
            {
                _s_StrToAsmPosForObjects_Dict.Add(item.Value, item.Key);
            }
        }

        public static string AsmPosForObjectsToString(KmGroup.AsmPosForObjects asmPosForObjects)
        {
            _initStaticDicts();
            string str;
            if (_s_AsmPosForObjectsToStr_Dict.TryGetValue(asmPosForObjects, out str))
                return str;
            var sbMessage = new System.Text.StringBuilder();
            sbMessage.Append("Error! Can't find localized string for \"");
            sbMessage.Append(asmPosForObjects.ToString());
            sbMessage.Append("\" enum value.");
            McContext.DebugOutputMessage(sbMessage.ToString());
            // An unknown value yields an empty string and only a debug message.
            return string.Empty;
        }

        public static KmGroup.AsmPosForObjects StringToAsmPosForObjects(string strAsmPosForObjects)
        {
            _initStaticDicts();
            KmGroup.AsmPosForObjects asmPos;
            if (_s_StrToAsmPosForObjects_Dict.TryGetValue(strAsmPosForObjects, out asmPos))
                return asmPos;
            var sbMessage = new System.Text.StringBuilder();
            sbMessage.Append("Error! Can't find AsmPosForObjects enum value for \"");
            sbMessage.Append(strAsmPosForObjects);
            sbMessage.Append("\" string.");
            McContext.DebugOutputMessage(sbMessage.ToString());
            // An unknown string falls back to None.
            return KmGroup.AsmPosForObjects.None;
        }

        // Сессия, для которой m__rfElsSpecSetup релевантен
        private int m__rfSessionForElsSpecSetup = -1;

        #endregion

        #region CONSTRUCTORS

        /// <summary>
        /// A node is kept only if it belongs to a project and its Name is "kmconstruction".
        /// Otherwise the group is created with no node and every accessor returns its empty
        /// default.
        /// </summary>
        public KmGroup(McPrjNode prjNode)
        {
            if (prjNode != null && KmProject.ProjectFromNode(prjNode) == null)
            {
                prjNode = null;
            }
            if (prjNode != null && prjNode.Name != "kmconstruction")
            {
                prjNode = null;
            }
            m_McPrjNode = prjNode;
        }

        #endregion

        #region PROJECT GROUPS BASE

        /// <summary>
        /// Тип проекта
        /// </summary>
        public KmProject.PrjType ProjType
        {
            get
            {
                if (m_McPrjNode == null)
                    return KmProject.PrjType.Unk;

                // The project type is taken from the first ancestor that is not a construction.
                // Nested constructions are skipped, and an unknown ancestor type ends the search
                // with Unk.
                for (McPrjNode par = m_McPrjNode.Parent; par != null; par = par.Parent)
                {
                    switch (par.NodeType)
                    {
                        case "kmconstruction":
                            continue;
                        case "kmRoot":
                            return KmProject.PrjType.KM;
                        case "rfRoot":
                            return KmProject.PrjType.RF;
                        case "acRoot":
                            return KmProject.PrjType.AC;
                        case "kmdRoot":
                            return KmProject.PrjType.KMD;
                        default:
                            return KmProject.PrjType.Unk;
                    }
                }
                return KmProject.PrjType.Unk;
            }
        }

        /// <summary>
        /// Все AsmOccInstances.
        /// </summary>
        /// <returns></returns>
        public List<KmAsmOccInst> GetAsmOccInstances()
        {
            if (PrjNode == null)
                return null;
            var res = new List<KmAsmOccInst>();
            foreach (McInsertionNode insNode in PrjNode.GetInsertions(false, "kmAsmOcc"))
            {
                if (insNode == null)
                    continue;
                foreach (McObjectId objId in insNode.GetObjectIDs())
                {
                    if (objId.IsNull)
                        continue;
                    var asmOccInst = objId.GetObjectOfType<KmAsmOccInst>();
                    if (asmOccInst != null)
                        res.Add(asmOccInst);
                }
            }
            return res;
        }

        /// <summary>
        /// Все AsmOccInstances для sourceGroup.
        /// </summary>
        /// <returns></returns>
        public List<KmAsmOccInst> GetAsmOccInstances(KmGroup sourceGroup)
        {
            if (sourceGroup == null || PrjNode == null)
                return null;
            var res = new List<KmAsmOccInst>();
            foreach (McInsertionNode insNode in PrjNode.GetInsertions(false, "kmAsmOcc"))
            {
                if (insNode == null)
                    continue;
                foreach (McObjectId objId in insNode.GetObjectIDs())
                {
                    if (objId.IsNull)
                        continue;
                    var asmOccInst = objId.GetObjectOfType<KmAsmOccInst>();
                    if (asmOccInst != null && sourceGroup == asmOccInst.SrcGroup)
                        res.Add(asmOccInst);
                }
            }
            return res.Count > 0 ? res : null;
        }

        /// <summary>
        /// Позиция this в cntxGroup
        /// </summary>
        /// <returns></returns>
        public int GetAsmPosition(KmGroup cntxGroup)
        {
            int res = 0;
            if (cntxGroup == null)
                return res;
            var prjNode = PrjNode;
            string idStr;
            if (prjNode != null)
            {
                // The position of this group inside cntxGroup is stored on this group's node under
                // "<cntxGroup id>_pos". 0 means not set.
                idStr = cntxGroup.ID.ToString() + "_pos";
                res = (int)prjNode.ObjectProperties.GetValueEx(idStr, 0);
            }
            return res;
        }

        /// <summary>
        /// Устанавливает номер позиции this в cntxGroup
        /// </summary>
        /// <returns></returns>
        public bool SetAsmPosition(KmGroup cntxGroup, int iNewVal)
        {
            // Positions start at 1. Setting one makes this node fixed, and UpdateAllNodesAndPos
            // renumbers the others around it.
            if (cntxGroup == null || iNewVal < 1)
                return false;
            var prjNode = PrjNode;
            string idStr;
            if (prjNode != null)
            {
                idStr = cntxGroup.ID.ToString() + "_pos";
                prjNode.ObjectProperties[idStr] = iNewVal;
                UpdateAllNodesAndPos(prjNode, iNewVal, idStr);
                return true;
            }
            return false;
        }

        public override int GetHashCode()
        {
            var key = Guid.Empty;
            if (m_McPrjNode != null)
                key = (Guid)m_McPrjNode.ID;
            return key.GetHashCode();
        }

        /// <summary>
        /// Two groups are equal when their nodes have the same ID, or when both have no node.
        /// GetHashCode hashes the same ID (Guid.Empty for no node), so the two stay consistent.
        /// </summary>
        public override bool Equals(object obj)
        {
            var objlink = obj as KmGroup;
            // The cast to object avoids calling the overloaded == operator, which calls back into
            // Equals.
            if ((object)objlink == null)
                return false;
            if (m_McPrjNode == null && objlink.m_McPrjNode == null)
                return true;
            if (m_McPrjNode == null && objlink.m_McPrjNode != null)
                return false;
            if (m_McPrjNode != null && objlink.m_McPrjNode == null)
                return false;
            return m_McPrjNode.ID == objlink.m_McPrjNode.ID;
        }

        public static bool operator ==(KmGroup obj1, KmGroup obj2)
        {
            if ((object)obj1 == null && (object)obj2 == null)
                return true;
            if ((object)obj1 == null && (object)obj2 != null)
                return false;
            if ((object)obj1 != null && (object)obj2 == null)
                return false;
            return obj1.Equals(obj2);
        }

        public static bool operator !=(KmGroup obj1, KmGroup obj2)
        {
            return !(obj1 == obj2);
        }

        #endregion

        #region GROUPS

        /// <summary>
        /// Тип группы
        /// </summary>
        public KmGroup.KmGroupType GroupType
        {
            get
            {
                string prjNodeSysName = PrjNodeSysName;
                if (prjNodeSysName == "kmconstruction")
                    return KmGroup.KmGroupType.kConstruction;
                if (prjNodeSysName == "joint")
                    return KmGroup.KmGroupType.kJoint;

                return KmGroup.KmGroupType.kUnknown;
            }
        }

        public enum KmGroupType
        {
            kUnknown,
            kConstruction,
            kJoint
        }

        public RfAssemblyTypes RfAssemblyType
        {
            get
            {
                if (m_McPrjNode == null)
                    return RfAssemblyTypes.None;

                try
                {
                    return (RfAssemblyTypes)Convert.ToInt32(m_McPrjNode.ObjectProperties.GetValueEx("rfAsmType", 0));
                }
                catch { }
                return RfAssemblyTypes.None;
            }
        }

        public int RfAssemblyPosNum
        {
            get { return RfMetaObject.GetNumberFromPosString(RfAssemblyPos); }
        }

        public string RfAssemblyPosPrefix
        {
            get { return RfMetaObject.GetPrefixFromPosString(RfAssemblyPos); }
        }

        public string RfAssemblyPos
        {
            get
            {
                string sRes = "";
                try
                {
                    if (m_McPrjNode != null)
                        sRes = (string)PrjNode.ObjectProperties.GetValueEx("rfAsmPos", "");
                }
                catch { }
                return sRes;
            }
        }

        public int RfPartsCount
        {
            get
            {
                if (m_McPrjNode == null)
                    return 0;

                try
                {
                    return Convert.ToInt32(m_McPrjNode.ObjectProperties.GetValueEx("rfPrtCount", 0));
                }
                catch { }
                return 0;
            }
        }

        public string PrjNodeSysName
        {
            get
            {
                if (m_McPrjNode == null)
                    return "";
                else
                    return m_McPrjNode.NodeType;
            }
        }

        /// <summary>
        /// Родитель группы
        /// </summary>
        public KmGroup ParentGroup
        {
            get
            {
                if (m_McPrjNode == null)
                    return null;
                McPrjNode parent = m_McPrjNode.Parent;
                if (parent == null)
                    return null;
                // A parent of type "TCM", or one that is not a known group type, means this group
                // has no parent group.
                if (parent.NodeType == "TCM")
                    return null;
                KmGroup parGroup = new KmGroup(parent);
                if (parGroup.GroupType == KmGroup.KmGroupType.kUnknown)
                    return null;
                return parGroup;
            }
        }

        /// <summary>
        /// Идентификатор группы
        /// </summary>
        public Guid ID
        {
            get
            {
                if (m_McPrjNode == null) return Guid.Empty;
                return (Guid)m_McPrjNode.ID;
            }
        }

        /// <summary>
        /// Проект спецификации
        /// </summary>
        public KmProject Project
        {
            get
            {
                return KmProject.ProjectFromNode(m_McPrjNode);
            }
        }

        public McPrjNode PrjNode
        {
            get
            {
                return m_McPrjNode;
            }
        }

        /// <summary>
        /// Использовать выделенный цвет сборки для всех 3d объектов
        /// </summary>
        public bool UseAsmColorForFacesOf3dObjects
        {
            get
            {
                if (m_McPrjNode == null)
                    return true;
                return (bool)m_McPrjNode.ObjectProperties.GetValueEx("useAsmColor", true);
            }
            set
            {
                if (m_McPrjNode == null)
                    return;
                m_McPrjNode.ObjectProperties["useAsmColor"] = value;

                var viewsInsts = GetViewsInstances();
                foreach (KmViewInstance viewInst in viewsInsts)
                {
                    if (viewInst != null)
                        viewInst.TryModifyAll3dObjects();
                }
            }
        }

        /// <summary>
        /// Цвет выделенной сборки (грани тел)
        /// </summary>
        public System.Drawing.Color AsmColor
        {
            get
            {
                if (m_McPrjNode == null)
                    return System.Drawing.Color.Transparent;

                // A group with no stored colour is given one on first read, and that colour is
                // persisted. Reading AsmColor can therefore write to the node.
                object val = m_McPrjNode.ObjectProperties.GetValueEx("KmColor", null);
                if (val == null)
                    return SetRandomAsmColor();
                return System.Drawing.Color.FromArgb((int)val);
            }
            set
            {
                if (m_McPrjNode == null)
                    return;

                var curVal = m_McPrjNode.ObjectProperties.GetValueEx("KmColor", null);
                // Writing the same colour is skipped, which avoids refreshing every view.
                if (curVal != null && System.Drawing.Color.FromArgb((int)curVal) == value)
                    return;
                int val = value.ToArgb();
                m_McPrjNode.ObjectProperties["KmColor"] = val;

                var viewsInsts = GetViewsInstances();
                foreach (KmViewInstance viewInst in viewsInsts)
                {
                    if (viewInst != null)
                        viewInst.TryModifyAll3dObjects();
                }
            }
        }

        // Опередляет цвет сборки по настройкам
        private System.Drawing.Color GetAsmColorByParam()
        {
            // A random palette colour is the fallback. It is replaced by the configured colour
            // unless the parameter for random colours is on.
            var rndColorIndex = new System.Random().Next(256);
            var resColor = McNativeGate.GetRgbByAcadColorIndex(rndColorIndex);
            if (!RfUtil.GetPMBoolParamOrDefault(33209, false))
                resColor = RfUtil.GetPMColorParamOrDefault(33208, resColor);
            return resColor;
        }

        /// <summary>
        /// Устанавливает случайный цвет для выделенной сборки
        /// </summary>
        /// <returns></returns>
        public System.Drawing.Color SetRandomAsmColor()
        {
            var color = GetAsmColorByParam();
            return AsmColor = color;
        }

        /// <summary>
        /// Цвет грани и линий для 3d объектов в сборке
        /// </summary>
        public void GetFacesEdgesColorFor3dObjects(string strObjTypeId, out System.Drawing.Color facesColor, out System.Drawing.Color edgesColor)
        {
            facesColor = Colors.ByObject;
            edgesColor = Colors.ByObject;

            var prj = Project;
            if (prj == null)
                return;
            // Faces use the assembly colour when UseAsmColorForFacesOf3dObjects is on, else the
            // project colour for the type. Edges use the assembly colour when parameter 33211 is
            // None, and the type colour when it is Always.
            int asmFaces = UseAsmColorForFacesOf3dObjects ? (int)RfMetaObject.eAsmColorShowMode.Always : (int)RfMetaObject.eAsmColorShowMode.None;
            int asmEdges = RfUtil.GetPMInt32ParamOrDefault(33211, (int)RfMetaObject.eAsmColorShowMode.None);

            if (asmFaces == (int)RfMetaObject.eAsmColorShowMode.Always)
                facesColor = AsmColor;
            else if (asmFaces == (int)RfMetaObject.eAsmColorShowMode.None)
                facesColor = prj.GetColorByObjectTypeID(strObjTypeId);

            if (asmEdges == (int)RfMetaObject.eAsmColorShowMode.None)
                edgesColor = AsmColor;
            else if (asmEdges == (int)RfMetaObject.eAsmColorShowMode.Always)
                edgesColor = prj.GetColorByObjectTypeID(strObjTypeId);
        }

        /// <summary>
        /// Конструктивное решение
        /// </summary>
        public string AsmConstuctionType
        {
            get
            {
                if (m_McPrjNode == null)
                    return Strings.None;

                try
                {
                    string res = (string)m_McPrjNode.ObjectProperties.GetValueEx("constrType", "");
                    if (string.IsNullOrEmpty(res))
                        res = Strings.None;

                    return res;
                }
                catch { }
                return Strings.None;
            }
            set
            {
                if (m_McPrjNode == null)
                    return;

                m_McPrjNode.ObjectProperties["constrType"] = value;
            }
        }

        /// <summary>
        /// Mass cache shared by all groups, keyed by node ID. Entries are valid only in the session
        /// they were computed in. ClearCalcMassInfo empties it.
        /// </summary>
        private static Dictionary<Guid, CalcMassInfo> s_mapGroupIDToCalcMassInfo = new Dictionary<Guid, CalcMassInfo>();

        private class CalcMassInfo
        {
            public double m_rCalcMass;
            public int m_iSession = -1;
        }

        public int GetCountOfContainingAsmOccs(bool bIncludeInSpecOnly, KmGroup dstGorup)
        {
            // With no destination group the count defaults to 1, so callers that multiply a mass
            // by it keep the plain mass.
            if (dstGorup == null || dstGorup.PrjNode == null)
                return 1;

            var thisGroupId = this.PrjNode.ID.ToGuid();
            var dstGroupId = dstGorup.PrjNode.ID.ToGuid();

            List<McInsertionNode> insNodes = null;

            Dictionary<Guid, List<McInsertionNode>> mapDstGrpToAsmOccInsNodes;
            // Single-entry cache: it is only valid for the current object-manager session, and
            // only one source/destination pair is held at a time (see the Clear below). Any other
            // pair recomputes and replaces the cache.
            if (s_iSessionForAsmOcc == McObjectManager.CurrentSession && s_bIncludeInSpecOnlyForAsmOcc == bIncludeInSpecOnly && s_mapSrcGrpToAsmOccInsNodes != null
                && s_mapSrcGrpToAsmOccInsNodes.TryGetValue(thisGroupId, out mapDstGrpToAsmOccInsNodes) && mapDstGrpToAsmOccInsNodes.TryGetValue(dstGroupId, out insNodes))
            {
                return insNodes.Count;
            }

            if (insNodes == null)
                insNodes = new List<McInsertionNode>();

            int res = 0;
            {
                var insSeq = dstGorup.PrjNode.GetInsertions(false, "kmAsmOcc");
                #region
                foreach (McInsertionNode cNode in insSeq)
                {
                    if (cNode == null)
                        continue;
                    bool inclCalc = true;
                    // When bIncludeInSpecOnly is set, occurrences whose "asmInSpec" flag is false
                    // or missing are not counted.
                    if (bIncludeInSpecOnly && !(bool)cNode.ObjectProperties.GetValueEx("asmInSpec", false))
                        inclCalc = false;

                    bool inclKdmGen = true;
                    // dstGorup has already been checked for null above, so this branch always
                    // runs. An insertion only counts if it is grouped under "InclKmIns" and one of
                    // its objects is an occurrence whose source group is this group.
                    if (dstGorup != null)
                    {
                        inclKdmGen = false;
                        var groupedByNameSeq = cNode.GroupedBy("InclKmIns");
                        if (groupedByNameSeq == null || groupedByNameSeq.Count < 1)
                            continue;
                        var assOccs = cNode.GetObjects();
                        foreach (McObjNode curObjNode in assOccs)
                        {
                            var objEnt = curObjNode.GetObject(true);
                            if (objEnt == null)
                                continue;
                            var asmOccInst = objEnt.Entity as KmAsmOccInst;
                            if (asmOccInst == null)
                                continue;
                            var thisGroupID = this.PrjNode.ID.ToGuid();
                            if (asmOccInst.GuidSrcGroup == thisGroupID)
                                inclKdmGen = true;
                        }
                    }
                    if ((inclCalc & inclKdmGen))
                    {
                        insNodes.Add(cNode);
                        res += 1;
                    }
                }
                #endregion
            }
            // Nothing is cached when no occurrences were found, so an empty result is recomputed
            // on every call.
            if (insNodes.Count > 0)
            {
                // Clearing drops any earlier entry, keeping at most one source group in the map.
                if (s_mapSrcGrpToAsmOccInsNodes == null)
                    s_mapSrcGrpToAsmOccInsNodes = new Dictionary<Guid, Dictionary<Guid, List<McInsertionNode>>>();
                else
                    s_mapSrcGrpToAsmOccInsNodes.Clear();

                mapDstGrpToAsmOccInsNodes = new Dictionary<Guid, List<McInsertionNode>> { { dstGroupId, insNodes } };

                s_mapSrcGrpToAsmOccInsNodes.Add(thisGroupId, mapDstGrpToAsmOccInsNodes);
                s_iSessionForAsmOcc = McObjectManager.CurrentSession;
                s_bIncludeInSpecOnlyForAsmOcc = bIncludeInSpecOnly;
            }

            return res;
        }

        /// <summary>
        /// Директория для всех узлов объектов соответствующих типов
        /// </summary>
        private McPrjNode _GetTypesDirNode(string strDirType)
        {
            try
            {
                if (m_McPrjNode == null)
                    return null;

                var prjNode = m_McPrjNode.GetChildNode(strDirType);
                if (prjNode == null)
                {
                    // No child node is created during undo or redo. The caller gets null instead.
                    if (McObjectManager.CurrentCommandMode == McObjectManager.CommandMode.Undo)
                        return null;    // Do not create new node in undo operation! 

                    prjNode = m_McPrjNode.GetOrCreateChild(strDirType);
                }


                // Nodes created without a name take their type as their name.
                if (prjNode.Name == "")
                    prjNode.Name = strDirType;
                return prjNode;
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Директория для объектов km* других библиотек 
        /// </summary>
        /// <param name="objNodeTypes"></param>
        /// <returns></returns>
        public McPrjNode GetKmObjectsDirNode(string objNodeTypes)
        {
            return _GetTypesDirNode(objNodeTypes);
        }

        /// <summary>
        /// Директория для объектов (профилей)
        /// </summary>
        public McPrjNode GetObjectsDirNode()
        {
            return _GetTypesDirNode("kmobjs");
        }

        /// <summary>
        /// Директория для пластин
        /// </summary>
        public McPrjNode GetPlatesDirNode()
        {
            return _GetTypesDirNode("kmplates");
        }

        /// <summary>
        /// Директория для элементов
        /// </summary>
        public McPrjNode GetElementsDirNode()
        {
            return _GetTypesDirNode("kmelements");
        }

        /// <summary>
        /// Директория для свай
        /// </summary>
        public McPrjNode GetPilesDirNode()
        {
            return _GetTypesDirNode("kmpiles");
        }

        /// <summary>
        /// Директория для ограждений
        /// </summary>
        public McPrjNode GetFencesDirNode()
        {
            return _GetTypesDirNode("kmfences");
        }

        public McPrjNode GetBoltedConnectionsDirNode()
        {
            return _GetTypesDirNode("kmboltedconnections");
        }

        #endregion

        #region COORDINATES

        /// <summary>
        /// Матрица преобразования из ACS в WCS
        /// </summary>
        public Matrix3d TfmAsmToWld
        {
            get
            {
                Matrix3d tfm = Matrix3d.Identity;
                try
                {
                    // Assembly coordinates differ from world coordinates by the translation to
                    // Origin only; there is no rotation.
                    tfm = Matrix3d.Displacement(KmUtil.GetPtProp(m_McPrjNode, "Origin", Point3d.Origin).GetAsVector());
                }
                catch { }

                return tfm;
            }
        }

        /// <summary>
        /// Матрица преобразования из WCS в ACS
        /// </summary>
        public Matrix3d TfmWldToAsm
        {
            get
            {
                Matrix3d tfm = Matrix3d.Identity;
                try
                {
                    tfm = Matrix3d.Displacement(-KmUtil.GetPtProp(m_McPrjNode, "Origin", Point3d.Origin).GetAsVector());
                }
                catch { }

                return tfm;
            }
        }

        /// <summary>
        /// Перевод из WCS в ACS
        /// </summary>
        public Point3d WldToAsm(Point3d pt_wcs)
        {
            return pt_wcs.TransformBy(TfmWldToAsm);
        }

        /// <summary>
        /// Перевод из ACS в WCS
        /// </summary>
        public Point3d AsmToWld(Point3d pt_acs)
        {
            return pt_acs.TransformBy(TfmAsmToWld);
        }

        /// <summary>
        /// Высота сборки
        /// </summary>
        public double Height
        {
            get
            {
                try
                {
                    return (double)m_McPrjNode.ObjectProperties.GetValueEx("H", 0.0);
                }
                catch { }
                return 0.0;
            }
        }

        /// <summary>
        /// Высота верхней границы сборки
        /// </summary>
        public double TopLevel
        {
            get
            {
                try
                {
                    double height = (double)m_McPrjNode.ObjectProperties.GetValueEx("H", 0.0);
                    // Top level = origin Z + height H. Example: Z = 3.0, H = 4.5 gives 7.5.
                    return BottomLevel + height;
                }
                catch { }
                return 0.0;
            }
        }

        /// <summary>
        /// Высота нижней границы сборки
        /// </summary>
        public double BottomLevel
        {
            get
            {
                try
                {
                    Point3d ptBottom = KmUtil.GetPtProp(m_McPrjNode, "Origin", Point3d.Origin);
                    return ptBottom.Z;
                }
                catch { }
                return 0.0;
            }
        }

        #endregion

        #region SPECIFICATION

        /// <summary>
        /// Имя сборки
        /// </summary>
        public string Name
        {
            get
            {
                string res = "";
                if (m_McPrjNode == null)
                    return res;
                try
                {
                    res = (string)m_McPrjNode.ObjectProperties.GetValueEx("grptypename", "");
                    if (Util.IsEmpty(res) && GroupType == KmGroup.KmGroupType.kConstruction)
                        res = Strings.Construction;
                }
                catch { }
                return res;
            }
        }

        public bool SetName(string newName)
        {
            if (m_McPrjNode == null)
                return false;
            try
            {
                if (newName == null)
                    return false;
                // An unchanged name returns true without refreshing any views.
                if (newName == Name)
                    return true;
                m_McPrjNode.ObjectProperties["grptypename"] = newName;

                var viewsInsts = GetViewsInstances(false, false);
                foreach (var viewInst in viewsInsts)
                    viewInst.TryModify();

                if (RfAssemblyType != RfAssemblyTypes.None)
                {
                    string sRealName;
                    SetRfEmbeddedInsertionsName(newName, out sRealName);
                }

                return true;
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Имя экспликации
        /// </summary>
        public string MetallSpecName
        {
            get
            {
                string strResult = Strings.Specification;

                var subNodeStr = (string)m_McPrjNode.ObjectProperties.GetValueEx("km_bill_metal", "");
                if (!string.IsNullOrEmpty(subNodeStr))
                    return subNodeStr;

                return strResult;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                    value = Strings.Specification;
                m_McPrjNode.ObjectProperties["km_bill_metal"] = value;
            }
        }

        /// <summary>
        /// Имя ведомости
        /// </summary>
        public string StatementName
        {
            get
            {
                string strResult = Strings.Statement;

                var subNodeStr = (string)m_McPrjNode.ObjectProperties.GetValueEx("km_bill_els", "");
                if (!string.IsNullOrEmpty(subNodeStr))
                    return subNodeStr;

                return strResult;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                    value = Strings.Statement;
                m_McPrjNode.ObjectProperties["km_bill_els"] = value;
            }
        }

        /// <summary>
        /// Имя спецификации элементов
        /// </summary>
        public string ElementsSpecName
        {
            get
            {
                string strResult = Strings.ElementsSpecification;

                var subNodeStr = (string)m_McPrjNode.ObjectProperties.GetValueEx("km_els_spec", "");
                if (!string.IsNullOrEmpty(subNodeStr))
                    return subNodeStr;

                return strResult;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                    value = Strings.ElementsSpecification;
                m_McPrjNode.ObjectProperties["km_els_spec"] = value;
            }
        }

        /// <summary>
        /// Имя спецификации составной части
        /// </summary>
        public string GroupSpecName
        {
            get
            {
                string strResult = Strings.GroupSpecification;

                var subNodeStr = (string)m_McPrjNode.ObjectProperties.GetValueEx("rf_group_spec", "");
                if (!string.IsNullOrEmpty(subNodeStr))
                    return subNodeStr;

                return strResult;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                    value = Strings.GroupSpecification;
                m_McPrjNode.ObjectProperties["rf_group_spec"] = value;
            }
        }

        /// <summary>
        /// Имя списка деталей
        /// </summary>
        public string DetailsListName
        {
            get
            {
                string strResult = Strings.DetailsList;

                var subNodeStr = (string)m_McPrjNode.ObjectProperties.GetValueEx("rf_details_list", "");
                if (!string.IsNullOrEmpty(subNodeStr))
                    return subNodeStr;

                return strResult;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                    value = Strings.DetailsList;
                m_McPrjNode.ObjectProperties["rf_details_list"] = value;
            }
        }

        /// <summary>
        /// Имя списка проката
        /// </summary>
        public string ListOfSteelName
        {
            get
            {
                string strResult = Strings.ListOfSteel;

                var subNodeStr = (string)m_McPrjNode.ObjectProperties.GetValueEx("rf_steel_list", "");
                if (!string.IsNullOrEmpty(subNodeStr))
                    return subNodeStr;

                return strResult;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                    value = Strings.ListOfSteel;
                m_McPrjNode.ObjectProperties["rf_steel_list"] = value;
            }
        }

        public bool ShowAssemblyNameInSpec
        {
            get
            {
                return (bool)m_McPrjNode.ObjectProperties.GetValueEx("showAsmNameIS", true);
            }
            set
            {
                m_McPrjNode.ObjectProperties["showAsmNameIS"] = value;
            }
        }

        public bool ShowGroupNameInSpec
        {
            get
            {
                return (bool)m_McPrjNode.ObjectProperties.GetValueEx("showGrpNameIS", true);
            }
            set
            {
                m_McPrjNode.ObjectProperties["showGrpNameIS"] = value;
            }
        }

        /// <summary>
        /// Обозначение
        /// </summary>
        public string Designation
        {
            get
            {
                try
                {
                    return (string)m_McPrjNode.ObjectProperties.GetValueEx("grpdsgn", "");
                }
                catch { }
                return "";
            }
            set
            {
                try
                {
                    m_McPrjNode.ObjectProperties["grpdsgn"] = value;
                    if (RfAssemblyType != RfAssemblyTypes.None)
                    {
                        string sRealDesign;
                        SetRfEmbeddedInsertionsDesignation(value, out sRealDesign);
                        // The embedded objects can adjust the value they are given; the adjusted
                        // value is then stored on the group too.
                        if (string.IsNullOrEmpty(sRealDesign) == false && sRealDesign != value)
                            m_McPrjNode.ObjectProperties["grpdsgn"] = sRealDesign;
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Позиция
        /// </summary>
        public string Position
        {
            get
            {
                try
                {
                    return (string)m_McPrjNode.ObjectProperties.GetValueEx("grppos", "");
                }
                catch { }
                return "";
            }
            set
            {
                try
                {
                    m_McPrjNode.ObjectProperties["grppos"] = value;
                    if (RfAssemblyType != RfAssemblyTypes.None)
                    {
                        string sRealMark;
                        SetRfEmbeddedInsertionsMark(value, out sRealMark);
                        // The same write-back as for Designation: the mark the embedded objects
                        // actually keep replaces the group's own value.
                        if (string.IsNullOrEmpty(sRealMark) == false && sRealMark != value)
                            m_McPrjNode.ObjectProperties["grppos"] = sRealMark;
                    }
                }
                catch { }
            }
        }

        // Кол-во ссылок на сборку
        public int AsmOccCount()
        {
            int iRes = 0;

            // Sums the occurrences of this group in every group that embeds it, counting only
            // occurrences included in the specification.
            var sGroups = PrjNode.GroupedBy("asms");
            if (sGroups != null && sGroups.Count > 0)
            {
                foreach (McNodeGroup sGroup in sGroups)
                {
                    var grSrc = new KmGroup(sGroup.Parent);
                    iRes += GetCountOfContainingAsmOccs(true, grSrc);
                }
            }

            return iRes;
        }

        /// <summary>
        /// Кол-во сборок в наборе документации
        /// </summary>
        public int Count
        {
            get
            {
                try
                {
                    int count = 0;
                    if (PrjNode == null)
                    {
                        return 0;
                    }
                    // Plain groups count 1 unless overridden. Rf assemblies count their bound
                    // embedded insertions that are included in the specification, with a floor of
                    // 1. An excluded group always counts 0.
                    if (RfAssemblyType == RfAssemblyTypes.None)
                    {
                        if (!IncludeInSpecification)
                            return 0;
                        if (IsCountOverrided)
                            count = (int)m_McPrjNode.ObjectProperties.GetValueEx("grpusecount", 1);
                        else
                            count = 1;
                        return count;
                    }
                    else
                    {
                        if (!IncludeInSpecification)
                            return 0;
                        if (IsCountOverrided)
                            count = (int)m_McPrjNode.ObjectProperties.GetValueEx("grpusecount", 1);
                        else
                        {
                            count = GetBoundRfEmbeddedInsertionsCount(true);
                            if (count <= 0)
                                count = 1;
                        }
                        return count;
                    }
                }
                catch { }
                // Any failure while reading reports 1, not 0.
                return 1;
            }
            set
            {
                try
                {
                    // Negative values are clamped to 0. Writing 0 or more also turns on
                    // IsCountOverrided.
                    if (value == Count)
                        return;
                    if (value < 0)
                        value = 0;
                    m_McPrjNode.ObjectProperties["grpusecount"] = value;
                }
                catch { }
            }
        }

        /// <summary>
        /// Переопределено ли кол-во сборок в наборе документации
        /// </summary>
        public bool IsCountOverrided
        {
            get
            {
                try
                {
                    if (m_McPrjNode == null)
                        return false;
                    // The sentinel -1 (or a missing property) means "not overridden". Any value of
                    // 0 or more is a user override, including 0.
                    return (int)m_McPrjNode.ObjectProperties.GetValueEx("grpusecount", -1) > -1;
                }
                catch { }
                return false;
            }
        }

        public bool ResetCountOverride()
        {
            if (!IsCountOverrided)
                return false;
            // Setting the property to null removes the override, so Count falls back to its
            // computed value.
            m_McPrjNode.ObjectProperties["grpusecount"] = null;
            return true;
        }

        public bool IncludeInCalc
        {
            get
            {
                try
                {
                    int sVal = (int)m_McPrjNode.ObjectProperties.GetValueEx("IncludeInCalc", 0);
                    if (sVal > 0)
                        return true;
                }
                catch
                { }
                return false;
            }
            set
            {
                try
                {
                    // Stored as 1 or -1. 0 and missing values read as false.
                    m_McPrjNode.ObjectProperties["IncludeInCalc"] = value ? 1 : -1;
                }
                catch
                { }
            }
        }

        /// <summary>
        /// Параметр включения в ведомость объемов работ по монтажу
        /// </summary>
        public bool IsUniqForBillOfEls
        {
            get
            {
                bool res = false;
                if (m_McPrjNode != null)
                    res = (bool)m_McPrjNode.ObjectProperties.GetValueEx("UniqBoE", true);
                return res;
            }
            set
            {
                if (m_McPrjNode == null || IsUniqForBillOfEls == value)
                    return;
                m_McPrjNode.ObjectProperties["UniqBoE"] = value;
            }
        }

        /// <summary>
        /// Параметр включения сборки в спецификацию или нет
        /// </summary>
        public bool IncludeInSpecification
        {
            get
            {
                // An unset flag (0) counts as included, so groups are included by default.
                return _IncludeInSpecInternal >= 0;
            }
            set
            {
                if (m_McPrjNode == null) return;
                var curVal = _IncludeInSpecInternal;
                // The write is skipped only when an explicit value already matches. An unset flag
                // is always written, turning the default into an explicit value.
                if (curVal != 0 && (curVal > 0 && value == true || curVal < 0 && value == false))
                    return;
                m_McPrjNode.ObjectProperties["grpInSpec"] = value;
            }
        }

        /// <summary>
        /// Параметр включения сборки в спецификацию или нет
        /// </summary>
        private int _IncludeInSpecInternal
        {
            get
            {
                try
                {
                    if (m_McPrjNode == null)
                        return 0;
                    // Tri-state reading of "grpInSpec": 1 = explicitly included, -1 = explicitly
                    // excluded, 0 = unset. Old int values and any non-bool value count as unset.
                    object val = m_McPrjNode.ObjectProperties.GetValueEx("grpInSpec", 0);
                    if (val is int)
                    {   // for backward compatibility, old value was int.
                        return 0;
                    }
                    if (val is bool == false)
                        return 0;
                    return (bool)val ? 1 : -1;
                }
                catch { }
                return 0;
            }
        }

        public KmGroup.AsmPosForObjects ShowAsmPosForObjects
        {
            get
            {
                try
                {
                    if (m_McPrjNode == null)
                        return KmGroup.AsmPosForObjects.None;
                    // A negative or missing "grpShowPosObjs" means the group predates this
                    // property, so the mode is derived from the older show flags.
                    int val = Convert.ToInt32(m_McPrjNode.ObjectProperties.GetValueEx("grpShowPosObjs", -1));
                    if (val < 0)
                        return this.GetAsmPosFromOldProps();

                    return (KmGroup.AsmPosForObjects)val;
                }
                catch { }
                return KmGroup.AsmPosForObjects.None;
            }
            set
            {
                if (m_McPrjNode == null || ShowAsmPosForObjects == value)
                    return;
                m_McPrjNode.ObjectProperties["grpShowPosObjs"] = (int)value;
                var kmMetaObjs = new List<IKmGenericMetaObj>();
                kmMetaObjs.AddRange(GetContainingAllKmMetaObjects());
                foreach (IKmGenericMetaObj kmMetaObj in kmMetaObjs)
                {
                    kmMetaObj.TryModifyAllObjs();
                }
            }
        }

        public bool ShowPlatePrefix
        {
            get
            {
                try
                {
                    if (m_McPrjNode == null)
                        return true;
                    return (bool)m_McPrjNode.ObjectProperties.GetValueEx("showPlPfx", true);
                }
                catch { }
                return false;
            }
            set
            {
                if (ShowPlatePrefix == value || m_McPrjNode == null)
                    return;
                // Plate marks are rebuilt only when plate position numbers are hidden, because
                // only then is the prefix shown.
                m_McPrjNode.ObjectProperties["showPlPfx"] = value;
                bool plPosNmOn = ShowPlatesPosNum;
                if (!plPosNmOn)
                {
                    var mps = GetContainingMetaPlates();
                    foreach (KmMetaPlate mp in mps)
                    {
                        mp.TryModifyAllObjs();
                    }
                }
            }
        }

        public bool SyncPlateAsmPosAndPartPos
        {
            get
            {
                try
                {
                    if (m_McPrjNode == null)
                        return false;
                    object val = m_McPrjNode.ObjectProperties.GetValueEx("syncPos", null);
                    if (val == null)
                        return false;
                    if (val is bool)
                        return (bool)val;
                    return true;
                }
                catch { }
                return false;
            }
            set
            {
                if (SyncPlateAsmPosAndPartPos == value || m_McPrjNode == null)
                    return;
                var mps = this.GetContainingMetaPlates();
                bool bToDo = true;
                // Turning sync on for a group that has plates asks the user first, because it
                // overwrites their assembly positions.
                if (value && mps.Count > 0)
                {
                    bToDo = false;
                    var sRes = System.Windows.Forms.MessageBox.Show(Strings.PlatePosSyncWarning, McContext.ApplicationName(McContext.AppNameType.Main), System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Warning);
                    if (sRes == System.Windows.Forms.DialogResult.Yes)
                        bToDo = true;
                }
                if (bToDo)
                {
                    m_McPrjNode.ObjectProperties["syncPos"] = value;
                    if (value)
                        this.SyncPlatesPos(mps);
                }
            }
        }

        public bool ShowProfilesPosNum
        {
            get
            {
                return ShowAsmPosForObjects == KmGroup.AsmPosForObjects.AllObjects || ShowAsmPosForObjects == KmGroup.AsmPosForObjects.Profiles || ShowAsmPosForObjects == KmGroup.AsmPosForObjects.PlatesAndProfiles;
            }
        }

        public bool ShowPlatesPosNum
        {
            get
            {
                return ShowAsmPosForObjects == KmGroup.AsmPosForObjects.AllObjects || ShowAsmPosForObjects == KmGroup.AsmPosForObjects.Plates || ShowAsmPosForObjects == KmGroup.AsmPosForObjects.PlatesAndProfiles;
            }
        }

        public bool ShowAllObjsPosNum
        {
            get
            {
                return ShowAsmPosForObjects == KmGroup.AsmPosForObjects.AllObjects;
            }
        }

        public bool ShowPositionNum
        {
            get
            {
                try
                {
                    if (m_McPrjNode == null)
                        return false;
                    return (bool)m_McPrjNode.ObjectProperties.GetValueEx("showPnNm", false);
                }
                catch { }
                return false;
            }
        }

        public bool SetShowPositionNum(bool newVal)
        {
            if (ShowPositionNum == newVal)
                return true;
            if (m_McPrjNode == null)
                return false;

            try
            {
                m_McPrjNode.ObjectProperties["showPnNm"] = newVal;
                // Turning position numbers on renumbers everything first, so marks refreshed below
                // show final numbers. Sync mode is then switched off.
                if (newVal)
                    UpdateAllNodesAndPos(null, -1, null);

                var metaAssndAreaOccs = GetContainingMetaObjects();
                foreach (KmMetaObject mObj in metaAssndAreaOccs)
                {
                    foreach (KmObjectInstance oInst in mObj.GetInstances(false))
                    {
                        if (oInst.MarkContentType == KmObject.KmMarkContentType.kPosition)
                            oInst.SetMarkNoteContent();
                    }
                }
                var metaPlateOccs = this.GetContainingMetaPlates();
                foreach (KmMetaPlate mp in metaPlateOccs)
                {
                    foreach (KmPlateInstance pInst in mp.GetInstances(false))
                    {
                        if (pInst.MarkContentType == KmObject.KmMarkContentType.kPosition)
                            pInst.SetMarkNoteContent();
                    }
                }
                var rfMetaObjs = GetContainedRfMetaObjects();
                foreach (RfMetaObject rfMObj in rfMetaObjs)
                {
                    rfMObj.TryModifyAllObjects();
                }
                if (SyncPlateAsmPosAndPartPos)
                    this.SyncPlateAsmPosAndPartPos = false;

                return true;
            }
            catch { }
            return false;
        }

        #endregion

        #region GROUP OPERATIONS

        public bool Active
        {
            get
            {
                try
                {
                    return (bool)m_McPrjNode.ObjectProperties.GetValueEx("IsActive", false);
                }
                catch { }
                return false;
            }
        }

        private bool SetActive()
        {
            KmProject project = Project;
            if (project == null)
                return false;
            return project.ActivateGroup(this);
        }

        public bool SetLevels(double bottomLevel, double topLevel)
        {
            if (topLevel < bottomLevel)
                return false;
            // Equal levels would give a zero height, so they are rejected together with inverted
            // ranges.
            if (KmUtil.Equ(topLevel, bottomLevel))
                return false;
            // The bottom is set first, then the top. The top is stored as a height above the new
            // bottom, so this order keeps the requested top absolute. Example: levels 0..6 changed
            // to 2..8 store Origin.Z = 2, H = 6.
            bool bOkBot = _setLevel(bottomLevel, false);
            bool bOkTop = _setLevel(topLevel, true);
            if (bOkBot == false || bOkTop == false)
                return false;
            return true;
        }

        private KmGroup.AsmPosForObjects GetAsmPosFromOldProps()
        {
            var res = KmGroup.AsmPosForObjects.None;
            bool bShowPosNums = this.ShowPositionNum;
            bool bShowAssmPlPref = this.ShowPlatePrefix;
            // Mapping from the old flags: both off gives Plates, numbers on with prefix off gives
            // AllObjects, and every other combination gives None.
            if (bShowPosNums == false && bShowAssmPlPref == false)
                res = KmGroup.AsmPosForObjects.Plates;
            else if (bShowPosNums == true && bShowAssmPlPref == false)
                res = KmGroup.AsmPosForObjects.AllObjects;
            return res;
        }

        public bool SetTopLevel(double newLvl)
        {
            if (newLvl < BottomLevel)
                return false;
            if (KmUtil.Equ(newLvl, BottomLevel))
                return false;

            return _setLevel(newLvl, true);
        }

        public bool SetBottomLevel(double newLvl)
        {
            if (newLvl > TopLevel)
                return false;
            if (KmUtil.Equ(newLvl, TopLevel))
                return false;
            return _setLevel(newLvl, false);
        }

        /// <summary>
        /// Moves the bottom (bTop false) or top (bTop true) level. Objects whose start or end sits
        /// exactly at the current level follow it, unless that end is associatively bound. The top
        /// is stored as height H above the origin; the bottom is stored as the origin's Z.
        /// </summary>
        private bool _setLevel(double newLvl, bool bTop)
        {
            try
            {
                if (m_McPrjNode == null)
                    return false;
                double botLvl = BottomLevel;
                double topLvl = TopLevel;
                double curLvl = bTop ? topLvl : botLvl;
                if (KmUtil.Equ(curLvl, newLvl))
                    return true;
                if (bTop && Util.FLE(newLvl, botLvl, KmUtil.dTol))
                    return false;
                var objsSeq = GetAllObjects(true, false);
                foreach (KmObject obj in objsSeq)
                {
                    try
                    {
                        double stLvl = obj.GetStartLevel();
                        double enLvl = obj.GetEndLevel();
                        int iLvl = 0;
                        // A zero-length object at the moved level counts as its start for the
                        // bottom and its end for the top.
                        if (KmUtil.Equ(stLvl, enLvl))
                        {
                            if (KmUtil.Equ(stLvl, curLvl))
                                iLvl = bTop ? 2 : 1;
                        }
                        else
                        {
                            if (KmUtil.Equ(stLvl, curLvl))
                                iLvl = 1;
                            else if (KmUtil.Equ(enLvl, curLvl))
                                iLvl = 2;
                        }

                        bool bHasBndLnkSt = obj.HasAssocLinksAt(true, false, false);    // этот объект привязан 
                        bool bHasBndLnkEn = obj.HasAssocLinksAt(false, false, true);    // этот объект привязан 

                        if (iLvl == 1 && !bHasBndLnkSt)
                            obj.SetStartLevel(newLvl);
                        else if (iLvl == 2 && !bHasBndLnkEn)
                            obj.SetEndLevel(newLvl);
                    }
                    catch { }
                }
                if (bTop)
                {
                    // The new height is measured from the bottom level as it was before any
                    // change. Example: bottom 3.0 and a new top of 7.5 store H = 4.5.
                    double dH = newLvl - botLvl;
                    m_McPrjNode.ObjectProperties["H"] = dH;
                }
                else
                {
                    // Moving the bottom changes only Origin.Z and leaves H as it is, so the top
                    // level moves by the same amount.
                    Point3d origin = KmUtil.GetPtProp(m_McPrjNode, "Origin", Point3d.Origin);
                    origin.Z = newLvl;
                    m_McPrjNode.ObjectProperties["Origin"] = origin;
                }
                return true;
            }
            catch { }
            return false;
        }

        public Dictionary<McObjectId, McObjectId> GetTransferredIdsInfo()
        {
            Dictionary<McObjectId, McObjectId> res = new Dictionary<McObjectId, McObjectId>();
            if (m_McPrjNode != null)
            {
                var strTransfered = (string)m_McPrjNode.ObjectProperties.GetValueEx("IdsTransferInfo", "");
                // Storage format is "src->dst;src->dst". Malformed pairs are skipped, and for a
                // duplicate source the first entry wins.
                var pairsStrs = strTransfered.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string pairStr in pairsStrs)
                {
                    string[] ids = pairStr.Split(new string[] { "->" }, StringSplitOptions.RemoveEmptyEntries);
                    if (ids.Length != 2)
                        continue;
                    var idSrc = McObjectId.Parse(ids[0]);
                    var idDest = McObjectId.Parse(ids[1]);
                    if (!res.ContainsKey(idSrc))
                        res.Add(idSrc, idDest);
                }
            }
            return res;
        }

        public bool SetTransferredIdsInfo(Dictionary<McObjectId, McObjectId> src2dest)
        {
            if (m_McPrjNode == null || src2dest == null)
                return false;
            string sRes = "";
            foreach (var pair in src2dest)
            {
                // Writes the format read by GetTransferredIdsInfo, replacing any previous value.
                // An empty dictionary stores an empty string.
                var pairStr = pair.Key.ToString() + "->" + pair.Value.ToString();
                if (sRes.Length > 0)
                    sRes += ";";
                sRes += pairStr;
            }
            m_McPrjNode.ObjectProperties["IdsTransferInfo"] = sRes;
            return true;
        }

        /// <summary>
        /// Дочерние группы сборки
        /// </summary>
        public List<KmGroup> GetSubGroups()
        {
            return GetSubGroups(m_McPrjNode, null, false);
        }

        /// <summary>
        /// Дочерние группы сборки
        /// </summary>
        public List<KmGroup> GetSubGroups(string[] strTypes, bool Recursive)
        {
            return GetSubGroups(m_McPrjNode, strTypes, Recursive);
        }

        /// <summary>
        /// Дочерние группы сборки
        /// </summary>
        public static List<KmGroup> GetSubGroups(McPrjNode fromNode, string[] strTypes, bool Recursive)
        {
            // With no types given, only construction nodes are selected. Empty or null type names
            // are skipped. The types are joined with "or" into a single node query.
            if (strTypes == null)
                strTypes = new string[] { "kmconstruction" };
            string strRequest = "";
            foreach (string strType in strTypes)
            {
                if (strType == null || strType.Length == 0)
                    continue;
                if (strRequest.Length > 0)
                    strRequest += " or ";
                strRequest += "[node-type =\"" + strType + "\"]";
            }
            List<KmGroup> res = new List<KmGroup>();
            List<McPrjNode> nodes = fromNode.SelectNodes(strRequest, Recursive);
            foreach (McPrjNode node in nodes)
            {
                KmGroup group = new KmGroup(node);
                res.Add(group);
            }
            return res;
        }

        public List<KmViewInstance> GetViewsInstancesByDoc(McDocument doc, bool bIncludeJoints)
        {
            return GetViewsInstancesByDoc(doc, bIncludeJoints, false);
        }

        public List<KmViewInstance> GetViewsInstancesByDoc(McDocument doc, bool bIncludeJoints, bool bIncludeInvisible)
        {
            List<KmViewInstance> views = new List<KmViewInstance>();
            foreach (KmViewInstance viewInst in KmViewInstance.GetViewsInstancesByDoc(doc, bIncludeJoints, bIncludeInvisible))
            {
                if (null == viewInst.HostKmGroup)
                    continue;
                if (viewInst.HostKmGroup.ID == ID)
                {
                    views.Add(viewInst);
                }
            }
            return views;
        }

        /// <summary>
        /// Вид по имени
        /// </summary>
        public KmView GetViewByName(string name)
        {
            foreach (KmView view in GetViews(true))
            {
                if (view.Name.CompareTo(name) == 0)
                    return view;
            }
            return null;
        }

        /// <summary>
        /// Ассоциированные с группой графические документы
        /// </summary>
        public List<KmView> GetViews(bool bIncludeJoints)
        {
            List<KmView> views = new List<KmView>();
            if (m_McPrjNode != null)
            {
                var requestString = "[node-type = \"kmview\"]";
                if (bIncludeJoints)
                    requestString += " or [node-type = \"joint\"]";

                var nodes = m_McPrjNode.SelectNodes(requestString,false);
                if (nodes == null)
                    return views;
                foreach (McPrjNode node in nodes)
                {
                    if (node == null)
                        continue;
                    KmView view = new KmView(node);
                    views.Add(view);
                }
            }
            return views;
        }

        /// <summary>
        /// Вид выбранный в черчеже
        /// </summary>
        /// <returns></returns>
        public KmViewInstance SelectViewInDraw(out bool bIsNewView)
        {
            bIsNewView = false;
            List<KmViewInstance> allViews = GetViewsInstances();

            // With no views a new schematic view is created. With exactly one it is returned.
            // Otherwise the user picks one by hovering, or chooses the "new view" option.
            if (allViews.Count < 1)
            {
                bIsNewView = true;
                return CreateView(KmView.KmViewType.k2dSchematic, Plane3d.XYPlane, null);
            }
            // If only one view exists, get it.
            if (allViews.Count == 1)
                return allViews[0];

            // Number of views more than one.
            // Select view depend on sheet with mouseclick
            KmViewInstance currView = allViews[0];
            currView.DbEntity.Highlight(true);
            var j = new InputJig();
            var kmp = KmProject.GetCurrent();
            j.MouseMove += (s, a) =>
                {
                    KmViewInstance viewInst = kmp.GetOrCreateWorkingViewInstance(null, a.Point, false, true, allViews, kmp.CorrectProjType(KmProject.PrjType.KM));  // Получить РЛ
                    if (viewInst != currView)
                    {
                        currView.DbEntity.Highlight(false);
                        currView = viewInst;
                        currView.DbEntity.Highlight(true);
                    }
                };
            j.BuildCommand(-1, -1)
                .Add(1, "Создать новый вид", "C")
                .Complete();

            if (j.GetPoint(Strings.Rf_SelectViewType).Result == InputResult.ResultCode.Normal)
            {
                currView.DbEntity.Highlight(false);
                bIsNewView = true;
                currView = CreateView(KmView.KmViewType.k2dSchematic, Plane3d.XYPlane, null);
            }
            currView.DbEntity.Highlight(false);

            return currView;
        }

        /// <summary>
        /// Экзепляры ассоциированных с группой графических документов
        /// </summary>
        public List<KmViewInstance> GetViewsInstances()
        {
            return GetViewsInstances(true, false);
        }

        /// <summary>
        /// Экзепляры ассоциированных с группой графических документов
        /// </summary>
        public List<KmViewInstance> GetViewsInstances(bool bAutoLoadDocs, bool bIncludeJoints)
        {
            return GetViewsInstances(bAutoLoadDocs, bIncludeJoints, true);
        }

        /// <summary>
        /// Экзепляры ассоциированных с группой графических документов
        /// </summary>
        public List<KmViewInstance> GetViewsInstances(bool bAutoLoadDocs, bool bIncludeJoints, bool bIncludeLockedViews)
        {
            List<KmViewInstance> res = new List<KmViewInstance>();
            List<KmView> views = GetViews(bIncludeJoints);
            foreach (KmView view in views)
            {
                // Regular views yield one instance each. Joint views can yield several instances.
                if ("kmview" == view.PrjNode.Name)
                {
                    KmViewInstance viewInstance = view.GetInstance(bAutoLoadDocs);
                    if (viewInstance == null)
                        continue;

                    // When locked views are excluded, each skipped one shows a notification.
                    if (!bIncludeLockedViews)
                    {
                        if (viewInstance.IsLocked)
                        {
                            McContext.ShowNotification(Strings.CopyingViewCanceled);
                            continue;
                        }
                    }

                    res.Add(viewInstance);
                }
                else if ("joint" == view.PrjNode.Name)
                {
                    List<KmJointInstance> jntInstances = view.GetJointInstance(true);
                    foreach (KmJointInstance jntInstance in jntInstances)
                    {
                        if (jntInstance != null)
                            res.Add(jntInstance);
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Площадь объектов в квадратных метрах
        /// </summary>
        public double CalculateArea()
        {
            double area = 0;

            var metaAssndAreaOccs = GetContainingMetaObjects();
            foreach (KmMetaObject mObj in metaAssndAreaOccs)
            {
                area += mObj.AreaProfiles;
            }

            var metaPlateOccs = GetContainingMetaPlates();
            foreach (KmMetaPlate mPl in metaPlateOccs)
            {
                area += mPl.AreaPlates;
            }

            return area;
        }

        /// <summary>
        /// Масса в тоннах
        /// </summary>
        /// <returns></returns>
        public double CalculateMass(bool bForceCalc = true)
        {
            return CalculateMass(1, bForceCalc);
        }

        /// <summary>
        /// Масса в тоннах
        /// </summary>
        /// <returns></returns>
        public double CalculateMass(int iCountAsmOcc, bool bForceCalc = true)
        {
            Guid groupId;

            var prjNodeId = this.PrjNode.ID;
            groupId = prjNodeId.ToGuid();

            double mass;
            CalcMassInfo calcMassInfo;
            // Cached mass is reused only when the caller allows it and it was computed in the
            // current session. Any model change that starts a new session invalidates it.
            if (bForceCalc == false && s_mapGroupIDToCalcMassInfo.TryGetValue(groupId, out calcMassInfo) && calcMassInfo != null &&
                calcMassInfo.m_iSession == McObjectManager.CurrentSession)
            {
                return calcMassInfo.m_rCalcMass;
            }

            // Mass is accumulated from every kind of content: meta objects with a positive count,
            // Rf meta objects with a positive total, plates, piles, fences, bolted connections,
            // embedded occurrences of other groups, and Rf-assembly subgroups.
            mass = 0.0f;
            try
            {
                if (GroupType == KmGroup.KmGroupType.kConstruction)
                {
                    var subPosDataSeq = GetContainingMetaObjects();
                    foreach (var subPosData in subPosDataSeq)
                    {
                        if (subPosData.GetCount() <= 0)
                            continue;
                        var newMass = subPosData.CalculateMass();
                        mass += newMass;
                    }

                    var rfMetaObjs = this.GetContainedRfMetaObjects();
                    foreach (RfMetaObject rfMObj in rfMetaObjs)
                    {
                        var newMass = rfMObj.GetTotalMass(true);
                        if (Util.FGT(newMass, 0.0))
                            mass += newMass;
                    }

                    var metaPlateOccs = GetContainingMetaPlates();
                    foreach (KmMetaPlate mp in metaPlateOccs)
                    {
                        mass += mp.CalculateMass();
                    }
                    List<KmMetaPile> metaPileOccs = this.GetContainingMetaPiles();
                    foreach (KmMetaPile mElXD in metaPileOccs)
                    {
                        mass += mElXD.CalculateMass();
                    }
                    foreach (KmMetaFence mElXD in this.GetContainingMetaFences())
                    {
                        mass += mElXD.CalculateMass();
                    }
                    List<KmMetaBoltedConnection> boltedConnections = this.GetContainingMetaBoltedConnections();
                    foreach (KmMetaBoltedConnection boltConn in boltedConnections)
                    {
                        mass += boltConn.CalculateMass();
                    }

                    {
                        var asmOccSeq = GetContainingAsmOccs();
                        foreach (KmGroup srcAsmGr in asmOccSeq)
                        {
                            if (srcAsmGr == null)
                                continue;

                            // Each embedded source group contributes its single-copy mass times
                            // the number of its occurrences here. Example: 3 occurrences of a 0.4
                            // t group add 1.2 t.
                            var countAsmOcc = srcAsmGr.GetCountOfContainingAsmOccs(true, this);
                            mass += countAsmOcc * srcAsmGr.CalculateMass(1, bForceCalc);
                        }
                    }

                    {
                        var subGroups = this.GetSubGroups();
                        // Only subgroups that are Rf assemblies add to the parent's mass. Ordinary
                        // subgroups are excluded.
                        subGroups.RemoveAll(gr => gr.RfAssemblyType == RfAssemblyTypes.None);
                        foreach (KmGroup group in subGroups)
                        {
                            // The subgroup is always recalculated (forced) and scaled by its
                            // Count. Count 0 (excluded from the specification) contributes
                            // nothing.
                            double dMass = group.CalculateMass(true);
                            int iUseCount = group.Count;
                            if (iUseCount > 0 && Util.FGT(dMass, 0))
                            {
                                dMass *= iUseCount;
                                mass += dMass;
                            }
                        }
                    }
                }

                // Any value other than 1 means "use this group's own Count". Example: Count = 4
                // and a single-copy mass of 0.5 t returns 2.0 t.
                if (iCountAsmOcc != 1)
                    iCountAsmOcc = this.Count;
                mass *= iCountAsmOcc;
            }
            catch { }

            // The result is cached even when an exception cut the sum short, so a partial sum can
            // be returned until the session changes.
            calcMassInfo = new CalcMassInfo();
            calcMassInfo.m_iSession = McObjectManager.CurrentSession;
            calcMassInfo.m_rCalcMass = mass;
            s_mapGroupIDToCalcMassInfo[groupId] = calcMassInfo;

            return mass;
        }

        public static void ClearCalcMassInfo()
        {
            s_mapGroupIDToCalcMassInfo.Clear();
        }

        /// <summary>
        /// Все пластины спецификации
        /// </summary>
        /// <returns></returns>
        public HashSet<KmPlate> GetAllPlates(bool OnlyCalculatable, bool bRecursively)
        {
            HashSet<KmPlate> res = new HashSet<KmPlate>();
            var nodeStr = "[node-type = \"kmplates\"]";
            var plateNodes = m_McPrjNode.SelectNodes(nodeStr, bRecursively);
            foreach (McPrjNode plateNode in plateNodes)
            {
                HashSet<KmPlate> plates = new HashSet<KmPlate>();
                nodeStr = "[node-type = \"plateobj\"]";
                var objNodes = plateNode.SelectNodes(nodeStr, false);
                foreach (McPrjNode objNode in objNodes)
                {
                    KmPlate plate = new KmPlate(objNode);
                    var cInsNodes = objNode.GetInsertions(false);
                    if (cInsNodes != null)
                    {
                        foreach (var cInsNode in cInsNodes)
                        {
                            // A plate counts when any of its insertions is included in the
                            // specification. Plates from several directories are merged without
                            // duplicates.
                            if (OnlyCalculatable == false || (bool)cInsNode.ObjectProperties.GetValueEx("plateInSpec", false) == true)
                            {
                                if (!plates.Contains(plate))
                                    plates.Add(plate);
                            }
                        }
                    }
                }
                foreach (KmPlate p in plates)
                {
                    if (res.Contains(p) == false)
                        res.Add(p);
                }
            }
            return res;
        }

        /// <summary>
        /// Все объекты спецификации
        /// </summary>
        public HashSet<KmObject> GetAllObjects(bool OnlyCalculatable, bool bRecursively)
        {
            HashSet<KmObject> res = new HashSet<KmObject>();
            string strRequest = "[node-type = \"kmobjs\"]";
            List<McPrjNode> objsNodes = m_McPrjNode.SelectNodes(strRequest, bRecursively);
            foreach (McPrjNode objsNode in objsNodes)
            {
                HashSet<KmObject> objects = new HashSet<KmObject>();
                strRequest = "[node-type = \"kmobj\"]";
                List<McPrjNode> objNodes = objsNode.SelectNodes(strRequest, false);
                foreach (McPrjNode objNode in objNodes)
                {
                    KmObject obj = new KmObject(objNode);
                    List<McInsertionNode> cInsNodes = objNode.GetInsertions(false);
                    if (cInsNodes != null)
                    {
                        foreach (var cInsNode in cInsNodes)
                        {
                            // Objects are filtered by each insertion's "IncludeInCalc" flag, not
                            // by the group's own flag.
                            if (OnlyCalculatable == false || (bool)cInsNode.ObjectProperties.GetValueEx("IncludeInCalc", false) == true)
                            {
                                if (!objects.Contains(obj))
                                    objects.Add(obj);
                            }
                        }
                    }
                }
                foreach (KmObject o in objects)
                {
                    if (res.Contains(o) == false)
                        res.Add(o);
                }
            }
            return res;
        }

        public KmPileInst GetPileInstByPosNum(int iPosNum, bool bIncludingCloneInJoint = false)
        {
            var piles = this.GetAllPiles(false, true);
            foreach (var p in piles)
            {
                var pileInsts = p.GetInstances(true);
                foreach (var pInst in pileInsts)
                {
                    // Matches on both number and the clone-in-joint flag, so a joint clone and the
                    // original can share a number.
                    if (pInst.PositionNum == iPosNum && pInst.IsCloneInJoint == bIncludingCloneInJoint)
                        return pInst;
                }
            }
            return null;
        }

        /// <summary>
        /// Все сваи спецификации
        /// </summary>
        public HashSet<KmPile> GetAllPiles(bool OnlyCalculatable, bool bRecursively)
        {
            HashSet<KmPile> res = new HashSet<KmPile>();
            string strRequest = "[node-type = \"kmpiles\"]";
            List<McPrjNode> metaNodes = m_McPrjNode.SelectNodes(strRequest, bRecursively);
            foreach (McPrjNode metaNode in metaNodes)
            {
                HashSet<KmPile> pilesLocal = new HashSet<KmPile>();
                strRequest = "[node-type = \"pileObj\"]";
                List<McPrjNode> objNodes = metaNode.SelectNodes(strRequest, false);
                foreach (McPrjNode objNode in objNodes)
                {
                    KmPile pileLocal = new KmPile(objNode);
                    List<McInsertionNode> cInsNodes = objNode.GetInsertions(false);
                    if (cInsNodes != null)
                    {
                        foreach (var cInsNode in cInsNodes)
                        {
                            if (OnlyCalculatable == false || (bool)cInsNode.ObjectProperties.GetValueEx("pileInSpec", false) == true)
                            {
                                if (!pilesLocal.Contains(pileLocal))
                                    pilesLocal.Add(pileLocal);
                            }
                        }
                    }
                }
                foreach (KmPile p in pilesLocal)
                {
                    if (res.Contains(p) == false)
                        res.Add(p);
                }
            }
            return res;
        }

        /// <summary>
        /// Перенумероует позиции (Поз) свай
        /// </summary>
        /// <returns></returns>
        public void ReassignNums()
        {
            var piles = this.GetAllPiles(false, true);
            var pInsts = new List<KmPileInst>();
            foreach (var p in piles)
            {
                var pileInsts = p.GetInstances(true);
                foreach (var pInst in pileInsts)
                {
                    pInsts.Add(pInst);
                }
            }
            // Existing numbers set the order. Piles are then numbered 1, 2, 3… without gaps.
            // Example: 4, 9, 12 become 1, 2, 3.
            var pInstsOrdered = pInsts.OrderBy((p) => { return p.PositionNum; });
            int iNum = 1;
            foreach (var pInst in pInstsOrdered)
            {
                pInst.SetPositionNum(iNum, false);
                iNum++;
            }
        }

        /// <summary>
        /// Части соединения
        /// </summary>
        /// <returns></returns>
        public List<KmMetaObject> GetContainingMetaObjects()
        {
            return GetContainingMetaObjects("");
        }

        public KmMetaObject GetContainingMetaObjectByPosition(string StrPos)
        {
            List<KmMetaObject> subPosDatas = GetContainingMetaObjects();
            foreach (KmMetaObject MO in subPosDatas)
            {
                if (MO.PartPositionWS == StrPos)
                {
                    return MO;
                }
            }
            return null;
        }

        public KmMetaObject GetContainingMetaObjectByPositionAndTypeId(string strPos, string strTypeID)
        {
            var subPosDatas = GetContainingMetaObjects();
            foreach (KmMetaObject mAA in subPosDatas)
            {
                if (mAA.PartPositionWS == strPos && mAA.ObjectTypeID == strTypeID)
                {
                    return mAA;
                }
            }
            return null;
        }

        public List<IKmGenericMetaObj> GetContainingAllKmMetaObjects()
        {
            var metaObjs = GetContainingKmMetaObjects("kmmetaobjs", "kmmetaobj", "");
            metaObjs.AddRange(GetContainingKmMetaObjects("metaplates", "metaplate", ""));
            metaObjs.AddRange(GetContainingKmMetaObjects("metafences", "metafence", ""));
            metaObjs.AddRange(GetContainingKmMetaObjects("metapiles", "metapile", ""));
            metaObjs.AddRange(GetContainingKmMetaObjects("metaboltedconnections", "metaboltedconnection", ""));

            return metaObjs;
        }

        public List<IKmGenericMetaObj> GetContainingKmMetaObjects(string strNodeObjs, string strNodeObj, string strObjType)
        {
            if (strObjType == null)
                strObjType = "";
            var res = new List<IKmGenericMetaObj>();
            try
            {
                if (m_McPrjNode != null)
                {
                    var subPosRootNode = m_McPrjNode.GetChildNode(strNodeObjs);
                    if (subPosRootNode != null)
                    {
                        var subPosNodes = subPosRootNode.GetChildNodes(strNodeObj);
                        if (subPosNodes != null)
                        {
                            foreach (var subPosNode in subPosNodes)
                            {
                                IKmGenericMetaObj metaObj = KmProject.GetKmGenericMetaObject(strNodeObj, subPosNode);
                                // Meta objects are built by node type. Nodes that do not form one
                                // are skipped, as are those of another type when strObjType is
                                // given.
                                if (metaObj != null)
                                {
                                    if (strObjType != "" && metaObj.ObjectTypeID != strObjType)
                                        continue;

                                    res.Add(metaObj);
                                }
                            }
                        }
                    }
                }
            }
            catch { }
            return res;
        }

        public List<KmMetaObject> GetContainingMetaObjects(string strObjType)
        {
            if (strObjType == null)
                strObjType = "";
            var res = new List<KmMetaObject>();
            try
            {
                if (m_McPrjNode != null)
                {
                    var subPosRootNode = m_McPrjNode.GetChildNode("kmmetaobjs");
                    if (subPosRootNode != null)
                    {
                        var subPosNodes = subPosRootNode.GetChildNodes("kmmetaobj");
                        if (subPosNodes != null)
                        {
                            foreach (var subPosNode in subPosNodes)
                            {
                                var subPosData = new KmMetaObject(subPosNode);
                                if (strObjType != "" && subPosData.ObjectTypeID != strObjType)
                                    continue;

                                res.Add(subPosData);
                            }
                        }
                    }
                }
            }
            catch { }
            return res;
        }

        public KmMetaPile GetContainingMetaPileByPositionAndTypeId(string strPos, string strTypeId)
        {
            var subPosDatas = GetContainingMetaPiles();
            foreach (KmMetaPile mPile in subPosDatas)
            {
                if (mPile.PartPositionWS == strPos && mPile.ObjectTypeID == strTypeId)
                {
                    return mPile;
                }
            }
            return null;
        }

        public KmMetaPile GetContainingMetaPileByPosition(string StrPos)
        {
            List<KmMetaPile> subPosDatas = GetContainingMetaPiles();
            foreach (KmMetaPile MO in subPosDatas)
            {
                if (MO.PartPosition == StrPos)
                {
                    return MO;
                }
            }
            return null;
        }

        public List<KmMetaPile> GetContainingMetaPiles()
        {
            List<KmMetaPile> res = new List<KmMetaPile>();
            try
            {
                if (m_McPrjNode != null)
                {
                    McPrjNode subPosRootNode = m_McPrjNode.GetChildNode("metapiles");
                    if (subPosRootNode != null)
                    {
                        var cNodes = subPosRootNode.GetChildNodes("metapile");
                        if (cNodes != null)
                        {
                            foreach (McPrjNode subPosNode in cNodes)
                            {
                                KmMetaPile subPosData = new KmMetaPile(subPosNode);
                                res.Add(subPosData);
                            }
                        }
                    }
                }
            }
            catch { }
            return res;
        }

        public List<KmMetaFence> GetContainingMetaFences()
        {
            List<KmMetaFence> res = new List<KmMetaFence>();
            try
            {
                if (m_McPrjNode != null)
                {
                    McPrjNode subPosRootNode = m_McPrjNode.GetChildNode("metafences");
                    if (subPosRootNode != null)
                    {
                        var cNodes = subPosRootNode.GetChildNodes("metafence");
                        if (cNodes != null)
                        {
                            foreach (McPrjNode subPosNode in cNodes)
                            {
                                KmMetaFence subPosData = new KmMetaFence(subPosNode);
                                res.Add(subPosData);
                            }
                        }
                    }
                }
            }
            catch { }
            return res;
        }

        public KmMetaBoltedConnection GetContainingMetaBoltedConnectionByPositionAndTypeId(string strPos, string strTypeId)
        {
            var subPosDatas = GetContainingMetaBoltedConnections(strTypeId);
            foreach (KmMetaBoltedConnection mBoltedConn in subPosDatas)
            {
                if (mBoltedConn.PartPositionWS == strPos)
                {
                    return mBoltedConn;
                }
            }
            return null;
        }

        public List<KmMetaBoltedConnection> GetContainingMetaBoltedConnections()
        {
            return GetContainingMetaBoltedConnections("");
        }

        public List<KmMetaBoltedConnection> GetContainingMetaBoltedConnections(string subTypeId)
        {
            List<KmMetaBoltedConnection> res = new List<KmMetaBoltedConnection>();
            try
            {
                var MetaBoltedConns = GetContainingKmMetaObjects("metaboltedconnections", "metaboltedconnection", subTypeId);
                foreach (IKmGenericMetaObj objs in MetaBoltedConns)
                {
                    var mbc = objs as KmMetaBoltedConnection;
                    if (mbc != null)
                        res.Add(mbc);
                }
            }
            catch { }
            return res;
        }

        public KmMetaFence GetContainingMetaFenceByPositionAndTypeId(string strPos, string strTypeID)
        {
            var subPosDatas = GetContainingMetaFences();
            foreach (KmMetaFence mFence in subPosDatas)
            {
                if (mFence.PartPositionWS == strPos && mFence.ObjectTypeID == strTypeID)
                {
                    return mFence;
                }
            }
            return null;
        }

        public KmMetaFence GetContainingMetaFenceByPosition(string StrPos)
        {
            List<KmMetaFence> metaFences = GetContainingMetaFences();
            foreach (KmMetaFence MO in metaFences)
            {
                if (MO.PartPosition == StrPos)
                {
                    return MO;
                }
            }
            return null;
        }

        public KmGroup GetAsmOccParent()
        {
            if (m_McPrjNode == null)
                return null;
            var asms = m_McPrjNode.GroupedBy("asms");
            if (asms == null || asms.Count == 0)
                return null;
            // Only the first "asms" group that holds this node is used.
            return new KmGroup(asms[0].Parent);
        }

        public HashSet<KmGroup> GetContainingAsmOccs()
        {
            var res = new HashSet<KmGroup>();
            if (m_McPrjNode == null)
                return res;
            var group = m_McPrjNode.GetGroup("asms");
            if (group == null)
                return res;
            foreach (McBasePrjNode cNode in group.Items)
            {
                // Every item in the "asms" group is the node of a source group embedded here. A
                // HashSet removes duplicates by node ID.
                var srcGroup = new KmGroup(cNode.Cast<McPrjNode>());
                if (srcGroup != null)
                    res.Add(srcGroup);
            }
            return res;
        }

        /// <summary>
        /// Пластины
        /// </summary>
        /// <returns></returns>
        public List<KmMetaPlate> GetContainingMetaPlates()
        {
            List<KmMetaPlate> res = new List<KmMetaPlate>();
            try
            {
                if (m_McPrjNode != null)
                {
                    McPrjNode plateRootNode = m_McPrjNode.GetChildNode("metaplates");
                    if (plateRootNode != null)
                    {
                        var cNodes = plateRootNode.GetChildNodes("metaplate");
                        if (cNodes != null)
                        {
                            foreach (McPrjNode plateNode in cNodes)
                            {
                                KmMetaPlate plateData = new KmMetaPlate(plateNode);
                                res.Add(plateData);
                            }
                        }
                    }
                }
            }
            catch { }
            return res;
        }

        public KmMetaPlate GetContainingMetaPlateByPositionAndTypeId(string strPos, string strTypeID)
        {
            var mPlateDatas = GetContainingMetaPlates();
            foreach (KmMetaPlate mP in mPlateDatas)
            {
                if (mP.PartPositionWS == strPos && mP.ObjectTypeID == strTypeID)
                {
                    return mP;
                }
            }
            return null;
        }

        public KmMetaPlate GetContainingMetaPlateByPosition(string StrPos)
        {
            var mPlateDatas = GetContainingMetaPlates();
            foreach (KmMetaPlate mP in mPlateDatas)
            {
                if (mP.PartPosition == StrPos)
                {
                    return mP;
                }
            }
            return null;
        }

        public List<KmMetaElement> GetContainingMetaElements()
        {
            List<KmMetaElement> res = new List<KmMetaElement>();
            try
            {
                if (m_McPrjNode != null)
                {
                    McPrjNode elementRootNode = m_McPrjNode.GetChildNode("metaelements");
                    if (elementRootNode != null)
                    {
                        var cNodes = elementRootNode.GetChildNodes("metaelement");
                        if (cNodes != null)
                        {
                            foreach (McPrjNode elementNode in cNodes)
                            {
                                KmMetaElement elementData = new KmMetaElement(elementNode);
                                res.Add(elementData);
                            }
                        }
                    }
                }
            }
            catch { }
            return res;
        }

        public KmMetaElement GetContainingMetaElementByPosition(string position)
        {
            var mElems = this.GetContainingMetaElements();
            foreach (KmMetaElement el in mElems)
            {
                if (el.PartPosition == position)
                    return el;
            }
            return null;
        }

        #endregion

        #region NUMBERING

        // Позиция занимаемая объектами кроме элементов. Не включает подгруппы.
        private List<McPrjNode> GetIncludedNodes(string strObjType = "")
        {
            List<McPrjNode> realMetaNodes = new List<McPrjNode>();
            var metas = GetContainingAllKmMetaObjects();
            foreach (IKmGenericMetaObj kmMetaObj in metas)
            {
                if (!string.IsNullOrEmpty(strObjType) && kmMetaObj.ObjectTypeID != strObjType)
                    continue;
                if (kmMetaObj.PrjNode != null)
                    realMetaNodes.Add(kmMetaObj.PrjNode);
            }
            var rfObjs = GetContainedRfMetaObjects();
            foreach (RfMetaObject rfObj in rfObjs)
            {
                // Rf objects marked to ignore assembly position take no part in numbering.
                if (rfObj.IsIgnoreAsmPosition)
                    continue;
                if (!string.IsNullOrEmpty(strObjType) && rfObj.GetObjectType() != strObjType)
                    continue;
                if (rfObj.PrjNode != null)
                    realMetaNodes.Add(rfObj.PrjNode);
            }

            return realMetaNodes;
        }

        private List<int> GetIncludedAsmPos(List<McPrjNode> includedNodes)
        {
            List<int> includedNums = new List<int>();
            foreach (McPrjNode curNode in includedNodes)
            {
                int iPos = (int)curNode.ObjectProperties.GetValueEx("_pos", 0);
                includedNums.Add(iPos);
            }
            return includedNums;
        }

        public List<int> GetIncludedAsmPosForObjType(string strObjType = "")
        {
            List<McPrjNode> realMetaNodes = GetIncludedNodes(strObjType);
            return GetIncludedAsmPos(realMetaNodes);
        }

        public void UpdateAllNodesAndPos(McPrjNode prjNode = null, int iNewPos = -1, string strIdAsm = null)
        {
            // Renumbers the assembly positions ("_pos") of every meta node in this group so that
            // no two share a number. prjNode is the node whose position was just set to iNewPos
            // and is left untouched; strIdAsm is the "<group id>_pos" key of that node when it is
            // an embedded assembly occurrence. Passing null, -1 and null renumbers everything
            // without a fixed node.
            int iPos = 0;
            List<McPrjNode> realMetaNodes = GetIncludedNodes();
            if (realMetaNodes.Count < 0)
                return;
            // Remove pile objects from list
            List<McPrjNode> delPilesNodes = new List<McPrjNode>();
            foreach (var realMetaNode in realMetaNodes)
            {
                if (realMetaNode.Name == "metapile")
                    delPilesNodes.Add(realMetaNode);
            }
            foreach (var delPilesNode in delPilesNodes)
            {
                realMetaNodes.Remove(delPilesNode);
            }

            List<int> includedNums = new List<int>();
            // eachAsmPos is index-aligned with realMetaNodes. GetAsmOccsNodesAndPos then appends
            // the positions of embedded assembly occurrences after them, so the list can be longer
            // than realMetaNodes.
            List<int> eachAsmPos = GetIncludedAsmPos(realMetaNodes);
            GetAsmOccsNodesAndPos(eachAsmPos);
            List<int> usedPos = this.GetAllPositionsForMetaAreaEntries();
            bool isNumGroupAreaEntries = usedPos.Count > 0;

            // When the group has set-of-rods area entries, their position ranges take priority.
            // Every plain node position is zeroed so that each node is treated as needing a new
            // number, and the reserved range numbers are appended so FindMinFreePosNumber skips
            // them.
            if (isNumGroupAreaEntries)
            {
                for (int iCnt = 0; iCnt < eachAsmPos.Count; iCnt++)
                {
                    eachAsmPos[iCnt] = 0;
                }
                eachAsmPos.AddRange(usedPos);
            }

            includedNums.AddRange(eachAsmPos);
            for (int iIdx = 0; iIdx < realMetaNodes.Count; iIdx++)
            {
                McPrjNode curNode = realMetaNodes[iIdx];
                if (curNode == null)
                    continue;
                if (prjNode != null && curNode.ID == prjNode.ID)
                    continue;

                // The node's own number is taken out of the list before the duplicate test, so
                // that it only collides with other nodes. Example: with positions [2, 2, 5], index
                // 0 sees [2, 5], finds 2 still present and is renumbered.
                iPos = eachAsmPos[iIdx];
                eachAsmPos.RemoveAt(iIdx);
                // A node needs a new number when it has none (below 1), when it holds the number
                // just given to prjNode, or when another entry already has it.
                if (iPos < 1 || iPos == iNewPos || eachAsmPos.Contains(iPos))
                {
                    iPos = KmUtil.FindMinFreePosNumber(includedNums);
                    RfMetaObject rfMeta = RfMetaObject.CreateMetaObject(curNode);
                    var kmGenObj = KmProject.GetKmGenericMetaObject(curNode.Name, curNode);
                    // In sync mode, or while area entries force renumbering, the new number is
                    // written silently without asking the user.
                    if (m_bIsSyncPlateAsmPosAndPartPosNow | isNumGroupAreaEntries)
                    {
                        curNode.ObjectProperties["_pos"] = iPos;
                        if (kmGenObj != null)
                            kmGenObj.TryModifyAllObjs();
                        else if (rfMeta != null)
                            rfMeta.TryModifyAllObjects();
                    }
                    else if (kmGenObj != null)
                    {
                        var typeName = kmGenObj.ObjectTypeID;
                        var prj = kmGenObj.Project;
                        if (prj != null)
                            typeName = prj.GetLocalizedObjectTypeByObjTypeID(typeName, false);
                        // A node that already had a positive number is only changed after the user
                        // agrees. If the user declines, the just-edited prjNode gives way instead
                        // and takes the free number iPos.
                        if (kmGenObj.AsmPosition > 0 && kmGenObj.AsmPosition != iPos)
                        {
                            var dlgRes = System.Windows.Forms.MessageBox.Show(string.Format(Strings.AsmPosNumberBusy, kmGenObj.AsmPosition, typeName, iPos), McContext.ApplicationName(McContext.AppNameType.Main), System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Warning);
                            if (dlgRes == System.Windows.Forms.DialogResult.Yes)
                            {
                                curNode.ObjectProperties["_pos"] = iPos;

                                if (SyncPlateAsmPosAndPartPos && kmGenObj is KmMetaPlate)
                                    kmGenObj.SetPartPosition(kmGenObj.PartPositionPrefix + iPos.ToString());
                                if (kmGenObj != null)
                                    kmGenObj.TryModifyAllObjs();
                            }
                            else
                            {
                                if (prjNode != null && iNewPos > 0)
                                {
                                    prjNode.ObjectProperties["_pos"] = iPos;
                                    var kmGenObjForPrjNode = KmProject.GetKmGenericMetaObject(prjNode.Name, prjNode);
                                    if (SyncPlateAsmPosAndPartPos && kmGenObjForPrjNode is KmMetaPlate)
                                        kmGenObjForPrjNode.SetPartPosition(kmGenObjForPrjNode.PartPositionPrefix + iPos.ToString());
                                    if (kmGenObj != null)
                                        kmGenObj.TryModifyAllObjs();
                                }
                            }
                        }
                        // A node that had no number yet always gets the free number, whatever the
                        // dialog answer was.
                        if (kmGenObj.AsmPosition <= 0)
                            curNode.ObjectProperties["_pos"] = iPos;
                    }
                    else if (rfMeta != null)
                    {
                        if (rfMeta.AsmPosition > 0 && rfMeta.AsmPosition != iPos)
                        {
                            var dlgRes = System.Windows.Forms.MessageBox.Show(string.Format(Strings.AsmPosNumberBusy, rfMeta.AsmPosition, rfMeta.GetObjectType(), iPos), McContext.ApplicationName(McContext.AppNameType.Main), System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Warning);
                            if (dlgRes == System.Windows.Forms.DialogResult.Yes)
                            {
                                curNode.ObjectProperties["_pos"] = iPos;
                            }
                            else
                            {
                                if (prjNode != null && iNewPos > 0)
                                {
                                    prjNode.ObjectProperties["_pos"] = iPos;
                                }
                            }
                        }
                        if (rfMeta.AsmPosition <= 0)
                            curNode.ObjectProperties["_pos"] = iPos;
                        rfMeta.TryModifyAllObjects();
                    }
                }
                includedNums.Clear();
                // The number the node ends up with goes back in at the same index, so the
                // alignment with realMetaNodes holds for the next iteration. includedNums is
                // rebuilt from it so the next free-number search sees this assignment.
                eachAsmPos.Insert(iIdx, iPos);
                includedNums.AddRange(eachAsmPos);
            }
            // Second pass: positions of embedded assembly occurrences are stored on this group's
            // node under "<source group id>_pos". They are resolved against the same list,
            // skipping the key that was just set by the caller.
            HashSet<KmGroup> containingAsms = this.GetContainingAsmOccs();
            HashSet<string> usedIdNums = new HashSet<string>();
            foreach (KmGroup assemb in containingAsms)
            {
                string idAsm = assemb.ID.ToString() + "_pos";
                if (idAsm != strIdAsm)
                {
                    var prjNodeSelf = this.PrjNode;
                    if (prjNodeSelf != null)
                    {
                        iPos = (int)prjNodeSelf.ObjectProperties.GetValueEx(idAsm, 0);
                        eachAsmPos.Remove(iPos);
                        if (iPos < 1 || iPos == iNewPos || eachAsmPos.Contains(iPos))
                        {
                            // usedIdNums makes sure each occurrence key gets at most one fresh
                            // number per call, even when the same key is visited again.
                            if (!usedIdNums.Contains(idAsm))
                            {
                                iPos = KmUtil.FindMinFreePosNumber(includedNums);
                                usedIdNums.Add(idAsm);
                            }
                        }
                        eachAsmPos.Add(iPos);
                        includedNums.Clear();
                        includedNums.AddRange(eachAsmPos);
                        // The value is written back even when it did not change, which keeps the
                        // property present for every containing occurrence.
                        prjNodeSelf.ObjectProperties[idAsm] = iPos;
                    }
                }
            }
        }

        private void SyncPlatesPos(List<KmMetaPlate> mps)
        {
            // The static flag blocks re-entry: SetAsmPosition on a plate can call back into
            // numbering, which checks this flag. The flag is reset after the try, so it is cleared
            // even after an error.
            if (this.SyncPlateAsmPosAndPartPos == false || KmGroup.m_bIsSyncPlateAsmPosAndPartPosNow == true)
                return;
            try
            {
                KmGroup.m_bIsSyncPlateAsmPosAndPartPosNow = true;
                foreach (KmMetaPlate mp in mps)
                {
                    int iPos = mp.PartPositionNumber;
                    // In sync mode the plate's part number becomes its assembly position.
                    if (iPos != mp.AsmPosition)
                    {
                        mp.SetAsmPosition(iPos);
                    }
                }
            }
            catch
            {
                KmUtil.DbgErrMsg("Synchronize Plates Asm position and part position abort");
            }
            KmGroup.m_bIsSyncPlateAsmPosAndPartPosNow = false;
        }

        private void GetAsmOccsNodesAndPos(List<int> includedNums)
        {
            var asmOccs = GetContainingAsmOccs();
            foreach (KmGroup assemb in asmOccs)
            {
                var prjNodeSelf = this.PrjNode;
                if (prjNodeSelf != null)
                {
                    string idAsm = assemb.ID.ToString() + "_pos";
                    int iPos = (int)prjNodeSelf.ObjectProperties.GetValueEx(idAsm, 0);
                    includedNums.Add(iPos);
                }
            }
        }

        #endregion

        #region ACTIONS

        /// <summary>
        /// Создать дочернюю группу
        /// </summary>
        public KmGroup CreateSubGroup(string grpTypeName)
        {
            return Project._CreateGroup(this, grpTypeName, KmProject.PrjType.ByContext);
        }

        public KmProject GetDestCopyMoveProjectHelper(KmGroup destGroup, KmProject destProject)
        {
            if (destGroup == null)
            {
                if (destProject == null)
                    return Project;
                return destProject;
            }
            return destGroup.Project;
        }

        public bool IsCopyingPossible(KmGroup destGroup, KmProject destProject)
        {
            try
            {
                if (PrjNode == null)
                    return false;
                // A group already embedded as an occurrence in the destination cannot be copied or
                // moved there.
                if (destGroup != null && this.GetCountOfContainingAsmOccs(false, destGroup) > 0)
                {
                    McContext.ShowNotification(string.Format(Strings.CannotCopyMoveGroup, Name, destGroup.Name));
                    return false;
                }

                destProject = this.GetDestCopyMoveProjectHelper(destGroup, destProject);
                if (destProject == null)
                    return false;
                if (destGroup == this)
                    return false;
                // Within the same project, the destination must not lie inside this group,
                // otherwise the move would create a cycle. The walk goes up from destGroup through
                // its parents.
                if (destGroup != null)
                {
                    if (destProject != Project)
                        return true;

                    var curGroup = destGroup;
                    while (curGroup != null)
                    {
                        curGroup = curGroup.ParentGroup;
                        if (curGroup == this)
                            return false;
                    }
                }
                return true;
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Переместить группу в другую группу
        /// </summary>
        /// <param name="destGroup"></param>
        /// <returns></returns>
        public bool MoveToAnotherGroup(KmGroup destGroup, KmProject destProject, KmProject.PrjType dstPrjPartitionType)
        {
            try
            {
                if (!this.IsCopyingPossible(destGroup, destProject))
                    return false;

                destProject = this.GetDestCopyMoveProjectHelper(destGroup, destProject);
                if (destProject == null)
                    return false;

                // A move between projects is done as a deep copy followed by deleting this group.
                // The copy's node therefore has a new identity.
                if (destProject != Project)
                {
                    // В новом проекте создадим копию
                    if (CopyToAnotherGroup(destGroup, destProject, dstPrjPartitionType) == null)
                        return false;

                    // Удалим старую
                    this.Delete();

                    return true;
                }

                // Within a project, an Rf assembly cannot be moved to the root; it needs a
                // destination group.
                if (destGroup == null && RfAssemblyType != RfAssemblyTypes.None)
                    return false;


                McPrjNode dstRootNode = null;
                if (destGroup != null)
                    dstRootNode = destGroup.PrjNode;
                if (dstRootNode == null)
                    dstRootNode = destProject.GetRootNodeForPrjType(dstPrjPartitionType);

                if (dstRootNode == null)
                    return false;

                // Moving into or out of a "kmdRoot" partition triggers a plate mass reset, because
                // densities may differ between the partitions.
                bool bIsKmdRootNode = ProjType == KmProject.PrjType.KMD && dstRootNode.Name != "kmdRoot"
                    || ProjType != KmProject.PrjType.KMD && dstRootNode.Name == "kmdRoot";

                var prevParnetNodeId = PrjNode.Parent.ID.ToGuid();
                dstRootNode.AddChild(PrjNode, false);

                // If AddChild did not actually reparent the node, the move is reported as failed.
                if (PrjNode.Parent.ID.ToGuid() != dstRootNode.ID.ToGuid())
                    return false;

                if (bIsKmdRootNode)
                {
                    // Сбросим массу (она могла быть посчитана в автономном проекте, когда у элементов был плотность стали 7800 кг/м3 
                    var mps = GetContainingMetaPlates();
                    foreach (KmMetaPlate mp in mps)
                    {
                        mp.ResetMassForInstances();
                        mp.UpdateMass(null);
                    }
                }

                // Переносим id-шник привязанных сборок к группам сборок, что бы ссылки на групповые матирилы не потерять
                if (destGroup != null)
                {
                    // Bound embedded insertions are unbound, moved to the destination group and
                    // bound again, so they keep their link to group materials.
                    var nodeInsertionSeq = this.GetBoundRfEmbeddedInsertions(false);
                    foreach (McInsertionNode insertionNode in nodeInsertionSeq)
                    {
                        // Отвязываем
                        var objNodeSeq = insertionNode.GetObjects();
                        foreach (McObjNode objNode in objNodeSeq)
                        {
                            this.UnbindRfEmbeddedObject(objNode);
                        }

                        // Переносим
                        var newInsertionNode = RfUtil.MoveInsertionNodeToAnotherGroup(insertionNode, destGroup);

                        // Привязываем
                        if (newInsertionNode != null)
                        {
                            objNodeSeq = newInsertionNode.GetObjects();
                            foreach (McObjNode objNode in objNodeSeq)
                            {
                                this.BindRfEmbeddedObject(objNode);
                            }
                        }
                    }
                }

                return true;
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Глубокая копия + виды
        /// </summary>
        /// <param name="destGroup"></param>
        /// <returns></returns>
        public KmGroup CopySrcGroupAsmOccToAnotherProject(KmGroup destGroup, KmProject.PrjType dstPrjPartitionType, McObjectId srcViewInstId, Matrix3d existTfm, ref McObjectId copiedSrcViewInstId)
        {
            if (m_McPrjNode == null)
                return null;
            KmProject destProject = destGroup == null ? null : destGroup.Project;
            destProject = this.GetDestCopyMoveProjectHelper(destGroup, destProject);
            if (destProject == null)
                return null;
            if (!this.IsCopyingPossible(destGroup, destProject))
                return null;

            KmGroup destCopyGroup = destProject._CreateGroup(destGroup, this.PrjNodeSysName, dstPrjPartitionType);
            bool bIsCopySuffix = destProject == this.Project;

            destCopyGroup.Designation = this.Designation;
            destCopyGroup.SetName(this.Name + (bIsCopySuffix ? Strings.CopySuffix : ""));
            destCopyGroup.SetLevels(this.BottomLevel, this.TopLevel);
            destCopyGroup.SyncPlateAsmPosAndPartPos = this.SyncPlateAsmPosAndPartPos;
            destCopyGroup.SetRfAssemblyType(this.RfAssemblyType);
            destCopyGroup.Count = this.Count;
            string strPos = this.Position;
            int posCount;
            // If this group's position has a prefix, and a sibling in the destination with the
            // same prefix length and prefix already uses the same number, the copy takes one above
            // the highest such number. Example: copying "A3" where "A3" and "A7" exist gives "A8".
            int idx = KmMetaObject.sGetNumberFromPosString(this.Position, out posCount);
            if (posCount > 0)
            {
                string prefStr = this.Position.Substring(0, posCount);
                if (!string.IsNullOrEmpty(prefStr))
                {
                    int maxPosNum = 0;
                    bool posNumFinded = false;
                    var formerSubGroups = destGroup == null ? destProject.GetRootGroups(this.ProjType) : destGroup.GetSubGroups();
                    foreach (KmGroup formerSubGr in formerSubGroups)
                    {
                        if (formerSubGr.RfAssemblyType != RfAssemblyTypes.None)
                            continue;
                        int fPosCount;
                        int fIdx = KmMetaObject.sGetNumberFromPosString(formerSubGr.Position, out fPosCount);
                        if (fPosCount != posCount)
                            continue;
                        // The sibling prefix is cut from this.Position rather than from the
                        // sibling's position, so with equal prefix lengths this comparison always
                        // matches.
                        string fPrefStr = this.Position.Substring(0, fPosCount);
                        if (prefStr.CompareTo(fPrefStr) != 0)
                            continue;
                        if (idx == fIdx)
                            posNumFinded = true;
                        if (fIdx > maxPosNum)
                            maxPosNum = fIdx;
                    }
                    if (posNumFinded)
                        strPos = prefStr + (maxPosNum + 1).ToString();
                }
            }
            destCopyGroup.Position = strPos;

            var subGrs = this.GetSubGroups();
            var allViewsInsts = new List<KmViewInstance>();
            List<KmViewInstance> existViewsInst = new List<KmViewInstance>();
            Matrix3d totalTfmByWorkArea = Matrix3d.Identity;


            existViewsInst = this.GetViewsInstances(true, false, true);
            allViewsInsts.AddRange(existViewsInst);

            if (existTfm.IsIdentity())
            {
                foreach (KmGroup curSubGr in subGrs)
                {
                    allViewsInsts.AddRange(curSubGr.GetViewsInstances(true, false, false));
                }
                bool bIsCopingViews;
                if (PlaceViews(allViewsInsts, out totalTfmByWorkArea, out bIsCopingViews, true) == false)
                {
                    destCopyGroup.Delete();
                    return null;
                }
            }

            if (!existTfm.IsIdentity())
            {
                totalTfmByWorkArea = existTfm;
            }


            if (allViewsInsts.Count > 1)
            {
                foreach (KmViewInstance curViewInst in existViewsInst)
                {
                    KmViewInstance newView = curViewInst.CopyToAnotherGroup(destCopyGroup, totalTfmByWorkArea, null);
                    if (curViewInst.ID == srcViewInstId)
                        copiedSrcViewInstId = newView.ID;
                }
            }
            else if (existViewsInst.Count == 1)
            {
                KmViewInstance newView = allViewsInsts[0].CopyToAnotherGroup(destCopyGroup, totalTfmByWorkArea, null);
                if (allViewsInsts[0].ID == srcViewInstId)
                    copiedSrcViewInstId = newView.ID;
            }
            foreach (KmGroup curSubGr in subGrs)
            {
                curSubGr.CopySrcGroupAsmOccToAnotherProject(destCopyGroup, dstPrjPartitionType, srcViewInstId, totalTfmByWorkArea, ref copiedSrcViewInstId);
            }

            return destCopyGroup;
        }

        /// <summary>
        /// Глубокая копия + виды
        /// </summary>
        /// <param name="destGroup"></param>
        /// <returns></returns>
        public KmGroup CopyToAnotherGroup(KmGroup destGroup, KmProject destProject, KmProject.PrjType dstPrjPartitionType)
        {
            return CopyToAnotherGroup(destGroup, destProject, dstPrjPartitionType, Matrix3d.Identity, true, null);
        }

        /// <summary>
        /// Глубокая копия + виды
        /// </summary>
        /// <param name="destGroup"></param>
        /// <returns></returns>
        public KmGroup CopyToAnotherGroup(KmGroup destGroup, KmProject destProject, KmProject.PrjType dstPrjPartitionType, Matrix3d existTfm, bool bIsViews, Dictionary<McObjectId, AsmOccCopiedAssist> mapAsmOccCopiedAssist = null)
        {
            try
            {
                if (m_McPrjNode == null)
                    return null;

                destProject = this.GetDestCopyMoveProjectHelper(destGroup, destProject);
                if (destProject == null)
                    return null;
                if (!this.IsCopyingPossible(destGroup, destProject))
                    return null;

                // The occurrence map is built once by the top-level call and shared with every
                // recursive call.
                if (mapAsmOccCopiedAssist == null)
                    mapAsmOccCopiedAssist = AsmOccCopiedAssist.GetAsmOccCopiedAssist(this);

                KmGroup destCopyGroup = destProject._CreateGroup(destGroup, this.PrjNodeSysName, dstPrjPartitionType);
                // The copy suffix is added to the name only inside the same project, where the
                // names would otherwise clash.
                bool bIsCopySuffix = destProject == this.Project;

                destCopyGroup.Designation = this.Designation;
                destCopyGroup.SetName(this.Name + (bIsCopySuffix ? Strings.CopySuffix : ""));
                destCopyGroup.SetLevels(this.BottomLevel, this.TopLevel);
                destCopyGroup.SyncPlateAsmPosAndPartPos = this.SyncPlateAsmPosAndPartPos;
                destCopyGroup.SetRfAssemblyType(this.RfAssemblyType);
                destCopyGroup.Count = this.Count;
                string strPos = this.Position;
                int posCount;
                // The same position-collision rule as in CopySrcGroupAsmOccToAnotherProject: same
                // prefix and number taken in the destination gives prefix + (highest + 1).
                int idx = KmMetaObject.sGetNumberFromPosString(this.Position, out posCount);
                if (posCount > 0)
                {
                    string prefStr = this.Position.Substring(0, posCount);
                    if (!string.IsNullOrEmpty(prefStr))
                    {
                        int maxPosNum = 0;
                        bool posNumFinded = false;
                        var formerSubGroups = destGroup == null ? destProject.GetRootGroups(this.ProjType) : destGroup.GetSubGroups();
                        foreach (KmGroup formerSubGr in formerSubGroups)
                        {
                            if (formerSubGr.RfAssemblyType != RfAssemblyTypes.None)
                                continue;
                            int fPosCount;
                            int fIdx = KmMetaObject.sGetNumberFromPosString(formerSubGr.Position, out fPosCount);
                            if (fPosCount != posCount)
                                continue;
                            string fPrefStr = this.Position.Substring(0, fPosCount);
                            if (prefStr.CompareTo(fPrefStr) != 0)
                                continue;
                            if (idx == fIdx)
                                posNumFinded = true;
                            if (fIdx > maxPosNum)
                                maxPosNum = fIdx;
                        }
                        if (posNumFinded)
                            strPos = prefStr + (maxPosNum + 1).ToString();
                    }
                }
                destCopyGroup.Position = strPos;

                var subGrs = this.GetSubGroups();
                var allViewsInsts = new List<KmViewInstance>();
                List<KmViewInstance> existViewsInst = new List<KmViewInstance>();
                Matrix3d totalTfmByWorkArea = Matrix3d.Identity;


                existViewsInst = this.GetViewsInstances(true, false, false);
                allViewsInsts.AddRange(existViewsInst);

                // Views are placed once, at the top of the recursion, by asking the user for a
                // point. Subgroup calls receive the resulting displacement through existTfm, so
                // all copied views move together.
                if (bIsViews && existTfm.IsIdentity())
                {
                    foreach (KmGroup curSubGr in GetSubGroups(this.m_McPrjNode, null, true))
                    {
                        allViewsInsts.AddRange(curSubGr.GetViewsInstances(true, false, false));
                    }
                    // PlaceViews can set bIsViews to false when the user picks "without views".
                    // The copy then falls back to duplicating meta objects directly (the else
                    // branch below).
                    if (PlaceViews(allViewsInsts, out totalTfmByWorkArea, out bIsViews, false) == false)
                    {
                        destCopyGroup.Delete();
                        return null;
                    }
                }

                if (bIsViews)
                {
                    if (existTfm.IsIdentity() == false)
                    {
                        totalTfmByWorkArea = existTfm;
                    }


                    // With more than one view collected (including subgroup views), only this
                    // group's own views are copied here. Subgroup views are copied by the
                    // recursive calls.
                    if (allViewsInsts.Count > 1)
                    {
                        foreach (KmViewInstance curViewInst in existViewsInst)
                        {
                            curViewInst.CopyToAnotherGroup(destCopyGroup, totalTfmByWorkArea, mapAsmOccCopiedAssist);
                        }
                    }
                    else if (existViewsInst.Count == 1)
                    {
                        allViewsInsts[0].CopyToAnotherGroup(destCopyGroup, totalTfmByWorkArea, mapAsmOccCopiedAssist);
                    }
                }
                // Создаём объекты копии
                else
                {
                    // Without views, meta objects are cloned directly. The clones are marked
                    // DeletionProhibited, so they are not removed when no drawing instance exists.
                    var containingKmObjInsts = this.GetContainingAllKmMetaObjects();
                    foreach (var kmMetaObj in containingKmObjInsts)
                    {
                        bool bAsmOccCopied = false;
                        IKmGenericMetaObj newKmMetaObj = KmGenericObjects.CopyKmGenericMetaObject(destCopyGroup, kmMetaObj, true, null, false, ref bAsmOccCopied);
                        if (newKmMetaObj != null)
                            newKmMetaObj.DeletionProhibited = true;
                    }
                    var metaRfObjs = this.GetContainedRfMetaObjects();
                    foreach (var metaRfObj in metaRfObjs)
                    {
                        bool bAsmOccCopied = false;
                        RfMetaObject newMetaRfObj = KmProject.CopyRfMetaObject(destCopyGroup, metaRfObj, null, false, ref bAsmOccCopied);
                        if (newMetaRfObj != null)
                            newMetaRfObj.DeletionProhibited = true;
                    }
                }

                foreach (KmGroup curSubGr in subGrs)
                {
                    curSubGr.CopyToAnotherGroup(destCopyGroup, destProject, dstPrjPartitionType, totalTfmByWorkArea, bIsViews, mapAsmOccCopiedAssist);
                }

                // Assembly occurrences that are ready are copied after all subgroups exist. Copied
                // entries are removed from the shared map, so an outer call on the same map does
                // not copy them again.
                var mapAsmOccKeysForDel = new List<McObjectId>();
                foreach (var mapAsmOccPair in mapAsmOccCopiedAssist)
                {
                    var curAsmOccAssist = mapAsmOccPair.Value;
                    if (!curAsmOccAssist.IsReadyToCopy)
                        continue;
                    var srcAsmOcc = curAsmOccAssist.AsmOccFrom;
                    var dstAsmOcc = curAsmOccAssist.AsmOccIdTo.GetObjectOfType<KmAsmOccInst>();
                    var srcView = curAsmOccAssist.HostViewIdFrom.GetObjectOfType<KmViewInstance>();
                    var dstView = curAsmOccAssist.HostViewIdTo.GetObjectOfType<KmViewInstance>();

                    var cmpMtrx = new Dictionary<McObjectId, McObjectId>();
                    bool bOneLay = true;
                    if (srcView._copyToAnotherGrp_copyAsmOccInst(dstView, srcAsmOcc, dstAsmOcc, cmpMtrx, true,
                            ref totalTfmByWorkArea, ref bOneLay, curAsmOccAssist))
                    {
                        mapAsmOccKeysForDel.Add(mapAsmOccPair.Key);
                    }
                }

                foreach (var id in mapAsmOccKeysForDel)
                {
                    mapAsmOccCopiedAssist.Remove(id);
                }

                return destCopyGroup;
            }
            catch { }
            return null;
        }

        private bool PlaceViews(List<KmViewInstance> viewsInsts, out Matrix3d tfmPlacementDisp, out bool bIsViews, bool bAsmOccCopied = false)
        {
            bIsViews = true;
            tfmPlacementDisp = Matrix3d.Identity;

            // Transient preview graphics are hidden both on success and after an exception.
            McTransientGraphics TG = new McTransientGraphics();
            try
            {
                Point3d basePnt = Point3d.Origin;
                BoundBlock[] viewBlocks = new BoundBlock[viewsInsts.Count];
                for (int iCnt = 0; iCnt < viewsInsts.Count; iCnt++)
                {
                    viewBlocks[iCnt] = viewsInsts[iCnt].DbEntity.BoundingBox;
                }
                // The preview is anchored at the base point of the merged bounding box of all
                // views. The returned displacement is from that point to the picked point.
                basePnt = BoundBlock.Merge(viewBlocks, true).BasePoint;
                var allGraphics = new List<EntityGeometry>();
                var allViewIds = new List<McObjectId>();
                foreach (KmViewInstance view in viewsInsts)
                {
                    List<EntityGeometry> entityGranimContours = view.DbEntity.Explode();
                    if (entityGranimContours != null)
                    {
                        allViewIds.Add(view.ID);
                        allGraphics.AddRange(entityGranimContours);
                        List<McObjectId> MCBaseIds = view.GetAllContainedObjIds();
                        var MCParametrClases = view.GetAllObjsInBoundView(new Type[] { typeof(McParametricObject), typeof(DbGeometry) });
                        if (MCParametrClases != null)
                            MCBaseIds.AddRange(MCParametrClases);
                        foreach (McObjectId MCBaseId in MCBaseIds)
                        {
                            McDbEntity MCBaseEnt = MCBaseId.GetObjectOfType<McDbEntity>();
                            if (MCBaseEnt != null)
                            {
                                List<EntityGeometry> entityGranim = MCBaseEnt.Explode();
                                if (entityGranim != null)
                                {
                                    allGraphics.AddRange(entityGranim);
                                }
                            }
                        }
                    }
                }
                var j = new InputJig();
                j.For3d = true;
                j.ExcludeObjects(allViewIds);
                // The with/without-views option is offered only for a plain copy, not when copying
                // for assembly occurrences.
                if (bAsmOccCopied == false)
                {
                    j.BuildCommand(1, 1)
                        .Add(1, Strings.WithViews, "Y")
                        .Add(2, Strings.WithoutViews, "N")
                        .Complete();
                }

                int iGraphics = 0;
                var pt = basePnt;
                j.MouseMove += (_em, args) =>
                {
                    // Geometry is moved by the step since the last mouse position, not from the
                    // base point, so the preview follows the cursor without accumulating offsets.
                    var curTfm = Matrix3d.Displacement(args.Point - pt);
                    pt = pt.TransformBy(curTfm);
                    foreach (EntityGeometry entityGranim in allGraphics)
                    {
                        entityGranim.TransformBy(curTfm);
                    }

                    TG.Hide(iGraphics);
                    iGraphics = TG.Show(allGraphics);
                };

                var strMsg = Strings.SpecViewPosition;
                if (bAsmOccCopied)
                    strMsg = "Укажите точку размещения исходной сборки";

                var inpRes = j.GetPoint(strMsg);
                TG.HideAll();

                if (inpRes.Result == InputResult.ResultCode.Cancel)
                    return false;

                else if (inpRes.Result == InputResult.ResultCode.Normal)
                {
                    var resComm = j.GetCommand();
                    bIsViews = resComm.CommandID == 1;
                }

                tfmPlacementDisp = Matrix3d.Displacement(pt - basePnt);

                return true;
            }
            catch
            {
            }
            TG.HideAll();
            return false;
        }

        /// <summary>
        /// Point used for placement for copied views
        /// </summary>
        /// <returns>True, if Placement have done, otherwise false (cancel)</returns>
        private Point3d SelectBasePntForInsertingViews(List<KmViewInstance> viewsInsts)
        {
            Point3d basePnt = Point3d.Origin;
            McObjectId idSrc = McObjectId.Null;
            new InputJig
            {
                MouseMove = (_em, args) =>
                                {
                                    double dMinDist = double.MaxValue;
                                    var pl = args.ViewPlane;
                                    Point3d curPt = args.Point.OrthoProject(pl);
                                    foreach (KmViewInstance viewInst in viewsInsts)
                                    {
                                        if (!idSrc.IsNull)
                                        {
                                            var dbObj = idSrc.GetObjectOfType<McDbEntity>();
                                            if (dbObj != null)
                                                dbObj.Highlight(false);
                                        }
                                        var viewCompSeq = viewInst.DbEntity.Explode();
                                        var bbInst = viewInst.DbEntity.BoundingBox;
                                        var viewInstCenter = bbInst.Center.OrthoProject(pl);
                                        var tfmToViewInstCenter = bbInst.Center - viewInstCenter;
                                        var curGraphivCntr = curPt + tfmToViewInstCenter;
                                        foreach (EntityGeometry view in viewCompSeq)
                                        {
                                            var tempDist = view.DistanceTo(curGraphivCntr, true);
                                            if (tempDist < dMinDist)
                                            {
                                                dMinDist = tempDist;
                                                idSrc = viewInst.ID;
                                            }
                                        }
                                    }
                                    if (!idSrc.IsNull)
                                    {
                                        var dbObj = idSrc.GetObjectOfType<McDbEntity>();
                                        if (dbObj != null)
                                        {
                                            basePnt = dbObj.BoundingBox.BasePoint;
                                            dbObj.Highlight(true);
                                        }
                                    }
                                }
            }.GetPoint(Strings.SelectView);

            if (!idSrc.IsNull)
            {
                var dbObj = idSrc.GetObjectOfType<McDbEntity>();
                if (dbObj != null)
                    dbObj.Highlight(false);
            }
            return basePnt;
        }

        /// <summary>
        /// Удаление из проекта (только проектные объекты группы без вложенных групп)
        /// </summary>
        /// <returns></returns>
        public bool Delete()
        {
            if (m_McPrjNode == null)
                return true;

            // Deletion order: subgroups first (last to first), then views, bound reports and
            // insertions, then this group's assembly-occurrence instances, and finally its own
            // node. After this, m_McPrjNode is null and the object only behaves as an empty group.
            var subGrs = this.GetSubGroups();
            if (subGrs != null)
            {
                for (int iGr = subGrs.Count - 1; iGr >= 0; iGr--)
                {
                    subGrs[iGr].Delete();
                }

            }

            var viewSeq = GetViews(true);

            foreach (KmView view in viewSeq)
            {
                if (view != null)
                    view.PrjNode.Erase(true);
            }

            var boundRfSeq = GetBoundRfEmbeddedInsertions(false);
            foreach (var nodeInsertion in boundRfSeq)
            {
                if (nodeInsertion != null)
                    nodeInsertion.Erase(true);
            }

            var asmOccsIdsForDelKmAsmOccInst = new List<KmAsmOccInst>();
            var asmOccsGroupNode = m_McPrjNode.GetGroup("asms");
            if (asmOccsGroupNode != null)
            {
                foreach (McBasePrjNode cItem in asmOccsGroupNode.Items)
                {
                    var srcGroup = new KmGroup(cItem.Cast<McPrjNode>());
                    if (srcGroup != null)
                    {
                        // Occurrence instances are collected before any are erased, so erasing
                        // does not change the node insertions being enumerated.
                        var asmOccInsts = GetAsmOccInstances(srcGroup);
                        if (asmOccInsts != null)
                            asmOccsIdsForDelKmAsmOccInst.AddRange(asmOccInsts);
                    }
                }
            }
            foreach (var asmOccInst in asmOccsIdsForDelKmAsmOccInst)
            {
                asmOccInst.DbEntity.Erase();
            }

            // Erasing the node leaves this instance with a null node. Equality then matches any
            // other KmGroup whose node is null.
            m_McPrjNode.Erase(true);
            m_McPrjNode = null;

            return true;
        }

        public string GenerateNameForNewView(bool bAsForJoint)
        {
            var views = this.GetViews(bAsForJoint);
            string strBase = bAsForJoint ? Strings.JointClsLocalName : Strings.View;
            string result = "";
            // Tries suffixes 1 to 999. If all are taken, the last candidate (999) is returned even
            // though it is in use.
            for (int i = 1; i < 1000; i++)
            {
                result = strBase + " " + i.ToString();
                bool bKeyOK = true;
                foreach (KmView view in views)
                {
                    if (view.Name.CompareTo(result) == 0)
                    {
                        bKeyOK = false;
                        break;
                    }
                }
                if (bKeyOK)
                    return result;
            }
            return result;
        }

        /// <summary>
        /// Создать обозначение вида по типу
        /// </summary>
        public KmViewInstance CreateView(KmView.KmViewType vt, Plane3d viewPlane, McDocument docIn)
        {
            return Project.CreateView(this, vt, viewPlane, docIn, KmProject.PrjType.ByContext);
        }

        /// <summary>
        /// Скопировать экземпляр вида (только обозначение экземпляра по умолчанию)
        /// </summary>
        public static bool CopyViewInstance(KmViewInstance srcViewInst, KmViewInstance copiedViewInst,
                                     KmGroup destGroup, bool keepAssocs = true)
        {
            if (srcViewInst == null || copiedViewInst == null)
                return false;
            if (srcViewInst is KmJointInstance)
                return false;
            // A view that already has its own KmV was created by a cross-project copy, so nothing
            // more is done here.
            KmView copyToAnotherGrpView = copiedViewInst.KmV;   // Есл не null, то вид уже создан (новый проект)
            if (copyToAnotherGrpView != null)
                return false;
            KmView srcView = srcViewInst.KmV;
            if (srcView == null)
                return false;
            KmGroup srcGroup = srcView.HostKmGroup;
            if (destGroup == null)
                destGroup = srcGroup;
            if (destGroup == null)
                return false;

            KmProject destProject = destGroup.Project;
            copyToAnotherGrpView = destProject.CopyViewObject(srcViewInst.KmV, destGroup);
            if (copyToAnotherGrpView == null)
                return false;
            if (!copyToAnotherGrpView.PrjNode.SetObject(copiedViewInst.DbEntity))
                return false;
            if (keepAssocs)
            {
                // Associations are kept only when the source has a host view in the same document
                // as the copy.
                bool bHasHost = !srcViewInst.HostViewId.IsNull && srcViewInst.DbEntity.DocumentID == copiedViewInst.DbEntity.DocumentID;
                if (!srcViewInst.HostViewId.IsNull & bHasHost)
                {
                    McGeomParam plane, localTm;
                    srcViewInst.GetViewPlaneDefinition(out plane, out localTm);
                    copiedViewInst.SetViewPlaneDefinition(plane, localTm);
                }
            }
            else
            {
                Plane3d plane = srcViewInst.ViewPlane_acs;
                copiedViewInst.SetViewPlane(plane, false);
            }
            if (copiedViewInst.IsProjectionView)
            {   // try sets associations to srcViewInst.DbEntity host view
                copiedViewInst.Set3dViewCube(srcViewInst.Id3dViewCube, false, false);
                copiedViewInst.OverlayMode = srcViewInst.OverlayMode;
                copiedViewInst.ZOrder = srcViewInst.ZOrder;
                copiedViewInst.RebuildTextNote();
            }
            return true;
        }

        public bool OnCopyViewInstance(KmViewInstance srcViewInst, KmViewInstance copiedViewInst)
        {
            if (srcViewInst is KmJointInstance && copiedViewInst is KmJointInstance)
                return CopyJointInstance(srcViewInst as KmJointInstance, copiedViewInst as KmJointInstance);
            return CopyViewInstance(srcViewInst, copiedViewInst, null, true);
        }

        /// <summary>
        /// Скопировать экземпляр соединения (только обозначение экземпляра по умолчанию)
        /// </summary>
        public bool CopyJointInstance(KmJointInstance srcJointInst, KmJointInstance copiedJointInst)
        {
            McDocument doc = McDocumentsManager.GetActiveSheet();
            if (doc == null)
                return false;
            KmGroup srcGroup = srcJointInst.HostKmGroup;
            if (null == srcGroup)
                return false;
            if (srcGroup.GroupType != KmGroup.KmGroupType.kConstruction)
                return false;
            // A joint that is not yet in a document is added to the active sheet before it is
            // bound.
            if (copiedJointInst.DbEntity.DocumentID.IsNull && !McObjectManager.Add2Document(copiedJointInst.DbEntity, doc))
                return false;
            McPrjNode rootPrjNode = srcGroup.PrjNode.Create("joint");
            rootPrjNode.Name = "joint";

            McPrjNode hostedPrjNode = rootPrjNode.Create("jointView");
            hostedPrjNode.Name = "jointView";

            var insNode = hostedPrjNode.CreateInsertion(doc, "jointView");

            KmView newKmView = new KmView(rootPrjNode);
            newKmView.SetViewType(KmView.KmViewType.k2dJoint);

            if (insNode == null)
                return false;
            if (!insNode.SetObject(copiedJointInst.DbEntity))
                return false;

            copiedJointInst.BoundSize = srcJointInst.BoundSize;
            copiedJointInst.ViewScale = srcJointInst.ViewScale;
            copiedJointInst.ObjectScale = srcJointInst.ObjectScale;
            copiedJointInst.OriginObjectsIds = new List<McObjectId>(srcJointInst.OriginObjectsIds);
            copiedJointInst.JointInsMarks.Clear();
            copiedJointInst.CreateSpdsNode();

            return true;
        }

        public bool DoesOwnObject(KmObject obj, bool bCheckOnly1stLevel)
        {
            if (obj == null || obj.PrjNode == null || m_McPrjNode == null
                    || Project == null || Project.PrjNode == null)
                return false;
            var prjRootNode = Project.PrjNode;
            var curNode = obj.PrjNode;
            // The walk up the tree stops after 99 levels, or at the project root, which never
            // counts as owning.
            for (int i = 1; i < 100; i++)
            {
                var parNode = curNode.Parent;
                if (parNode == null || parNode.Equals(prjRootNode))
                    return false;
                if (parNode.Equals(m_McPrjNode))
                    return true;
                // With bCheckOnly1stLevel, only the direct parent of the object node is checked.
                if (i == 1 & bCheckOnly1stLevel)
                    return false;
                curNode = parNode;
            }
            KmUtil.DbgErrMsg("Project tracing error");
            return false;
        }

        public bool AddBillOfRolledSteel(McTable report, string sRootNode)
        {
            return _BindBillOfSmth(sRootNode, report, "km_bill_metal");
        }

        public bool AddBillOfElements(McTable report, string sRootNode)
        {
            return _BindBillOfSmth(sRootNode, report, "km_bill_els");
        }

        // Элементы состава сборки
        public bool AddElementsSpecification(McTable report)
        {
            return _BindBillOfSmth(report, "km_els_spec");
        }

        // Отправочная спецификация
        public bool AddSendingElementsSpecification(McTable report)
        {
            return _BindBillOfSmth(report, "km_send_spec");
        }

        // Строительные изделия
        public bool AddFastenersReport(McTable report)
        {
            return _BindBillOfSmth(report, "km_fast_rep");
        }

        // Ведомость отправочных марок
        public bool AddSendingElementsReport(McTable report)
        {
            return _BindBillOfSmth(report, "km_send_rep");
        }

        // Ведомость конструкций
        public bool AddConstructionsColoringReport(McTable report)
        {
            return _BindBillOfSmth(report, "km_colors_rep");
        }

        private bool _BindBillOfSmth(McTable report, string strNodeType)
        {
            return _BindBillOfSmth(null, report, strNodeType);
        }

        private bool _BindBillOfSmth(string sRootNodeType, McTable report, string strNodeType)
        {
            try
            {
                if (report == null || string.IsNullOrEmpty(strNodeType) || m_McPrjNode == null)
                    return false;
                var constrRootNode = m_McPrjNode;
                if (!string.IsNullOrEmpty(sRootNodeType))
                {
                    constrRootNode = m_McPrjNode.GetOrCreateChild(sRootNodeType);
                    constrRootNode.Name = sRootNodeType;
                }


                var doc = McDocumentsManager.GetDocument(report.DbEntity.DocumentID);
                // A report that is already attached to a project node, or whose document cannot be
                // found, is not bound again.
                if (doc == null || report.DbEntity.ProjectNode != null)
                    return false;

                var reportNode = constrRootNode.Create(strNodeType);
                reportNode.Name = strNodeType;
                var reportInsNode = reportNode.CreateInsertion(doc, strNodeType);
                if (reportInsNode == null)
                    return false;
                // A report node whose object cannot be attached is erased, so no empty binding is
                // left.
                if (!reportInsNode.SetObject(report.DbEntity))
                {
                    reportInsNode.Erase(true);
                    return false;
                }
                return true;
            }
            catch { }
            return false;
        }

        private List<McTable> _GetBillsOfSmth(string strRepNodeType, bool bActiveDocOnly, bool bCountOnly, bool bOpenDocs)
        {
            return _GetBillsOfSmth(null, strRepNodeType, bActiveDocOnly, bCountOnly, bOpenDocs);
        }

        private List<McTable> _GetBillsOfSmth(string sRootNodeType, string strRepNodeType, bool bActiveDocOnly, bool bCountOnly, bool bOpenDocs)
        {
            var res = new List<McTable>();
            try
            {
                if (m_McPrjNode == null)
                    return res;
                var actDoc = McDocumentsManager.GetActiveDoc();
                McObjectId actDocId = actDoc == null ? McObjectId.Null : actDoc.ID;
                // With bActiveDocOnly and no active document, the result is empty.
                if (actDocId.IsNull & bActiveDocOnly)
                    return res;

                var constrRootNode = m_McPrjNode;
                if (!string.IsNullOrEmpty(sRootNodeType))
                {
                    // If the requested sub-root does not exist, reports are read from the group
                    // node itself.
                    constrRootNode = m_McPrjNode.GetChildNode(sRootNodeType);
                    if (constrRootNode == null)
                        constrRootNode = m_McPrjNode;
                }

                var reportsList = constrRootNode.SelectNodes("[node-type = \"" + strRepNodeType + "\"]", false);
                if (reportsList == null)
                    return res;

                foreach (var reportNode in reportsList)
                {
                    var insSeq = reportNode.GetInsertions(false);
                    if (insSeq == null || insSeq.Count == 0)
                        continue;
                    // Only the first object of the first insertion of each report node is read.
                    var objNodes = insSeq[0].GetObjects();
                    if (objNodes == null || objNodes.Count == 0)
                        continue;
                    // In count-only mode a null entry is added per report, so only the list size
                    // is meaningful.
                    if (bCountOnly)
                        res.Add(null);
                    else
                    {
                        var dbEnt = objNodes[0].GetObject(bOpenDocs);
                        if (dbEnt != null)
                        {
                            var table = dbEnt.Entity.Cast<McTable>();
                            if (table != null && (!bActiveDocOnly || table.DbEntity.DocumentID == actDocId))
                                res.Add(table);
                        }
                    }
                }
            }
            catch { }
            return res;
        }

        // Ведомость расхода проката
        public List<McTable> GetBillsOfRolledSteel(bool bActiveDocOnly, bool bOpenDocs, string sRootNode)
        {
            return _GetBillsOfSmth(sRootNode, "km_bill_metal", bActiveDocOnly, false, bOpenDocs);
        }

        // Ведомость расхода элементов
        public List<McTable> GetBillsOfElements(bool bActiveDocOnly, bool bOpenDocs, string sRootNode)
        {
            return _GetBillsOfSmth(sRootNode, "km_bill_els", bActiveDocOnly, false, bOpenDocs);
        }

        // Элементы состава сборки
        public List<McTable> GetElementsSpecification(bool bActiveDocOnly, bool bOpenDocs)
        {
            return _GetBillsOfSmth("km_els_spec", bActiveDocOnly, false, bOpenDocs);
        }

        // Отправочная спецификация
        public List<McTable> GetSendingElementsSpecification(bool bActiveDocOnly, bool bOpenDocs)
        {
            return _GetBillsOfSmth("km_send_spec", bActiveDocOnly, false, bOpenDocs);
        }

        // Строительные изделия
        public List<McTable> GetFastenersReport(bool bActiveDocOnly, bool bOpenDocs)
        {
            return _GetBillsOfSmth("km_fast_rep", bActiveDocOnly, false, bOpenDocs);
        }

        // Ведомость отправочных марок
        public List<McTable> GetSendingElementsReport(bool bActiveDocOnly, bool bOpenDocs)
        {
            return _GetBillsOfSmth("km_send_rep", bActiveDocOnly, false, bOpenDocs);
        }

        // Ведомость конструкций
        public List<McTable> GetConstructionsColoringReport(bool bActiveDocOnly, bool bOpenDocs)
        {
            return _GetBillsOfSmth("km_colors_rep", bActiveDocOnly, false, bOpenDocs);
        }

        public bool HasBillsOfRolledSteel
        {
            get
            {
                try
                {
                    return _GetBillsOfSmth("km_bill_metal", false, true, false).Count > 0;
                }
                catch { }
                return false;
            }
        }

        public bool HasBillsOfElements
        {
            get
            {
                try
                {
                    return _GetBillsOfSmth("km_bill_els", false, true, false).Count > 0;
                }
                catch { }
                return false;
            }
        }

        // Кеширует параметры Rf спецификации элементов
        private RfElsSpecSetup _ReadRfElsSpecSetup()
        {
            if (!this.Project.IsValid)
                return new RfElsSpecSetup();

            // The spec setup is cached per session. Without stored group data it falls back to the
            // project's setup.
            if (m__rfElsSpecSetup != null && m__rfSessionForElsSpecSetup == McObjectManager.CurrentSession)
                return m__rfElsSpecSetup;

            RfElsSpecSetup setup = RfElsSpecSetup.ReadFromNode(m_McPrjNode);
            RfSpecificationTypes rfSpecTypes = Project.RfTypesData;
            if (setup == null)
            {
                setup = RfElsSpecSetup.ReadFromProject(Project);
            }
            if (rfSpecTypes != null)
                setup.SetupSubtypesRefs(rfSpecTypes.ElementsTypesArr);

            m__rfElsSpecSetup = setup;
            m__rfSessionForElsSpecSetup = McObjectManager.CurrentSession;

            return setup;
        }

        /// <summary>
        /// Сохраняет кешированные данные RfElsSpecSetup в узел группы
        /// </summary>
        public void SaveRfElsSpecSetup()
        {
            if (m__rfElsSpecSetup == null)
                return;
            m__rfElsSpecSetup.WriteToNode(m_McPrjNode);
        }

        /// <summary>
        /// Сбрасывает кеш данных RfElsSpecSetup для текущего McProject
        /// </summary>
        public bool ResetRfSessionForElSpecSetup()
        {
            // Returns false when no cache is active. Otherwise it only marks the cache as stale;
            // the object itself is kept.
            if (m__rfSessionForElsSpecSetup < 0)
                return false;
            m__rfSessionForElsSpecSetup = -1;
            return true;
        }

        // Спецификация элементов
        public bool BindRfElementsSpecification(McTable report, string sRootNode)
        {
            return _BindBillOfSmth(sRootNode, report, "rf_els_spec");
        }

        // Спецификация составной части
        public bool BindRfGroupSpecification(McTable report, string sRootNode)
        {
            return _BindBillOfSmth(sRootNode, report, "rf_group_spec");
        }

        // Спецификация составной чати (форма 8)
        public bool BindRfGroupForm8Specification(McTable report, string sRootNode)
        {
            return _BindBillOfSmth(sRootNode, report, "rf_group_spec_f8");
        }

        // Cписок проката
        public bool BindRfListOfSteel(McTable report, string sRootNode)
        {
            return _BindBillOfSmth(sRootNode, report, "rf_steel_list");
        }

        // Cписок деталей
        public bool BindRfListOfDetails(McTable report, string sRootNode)
        {
            return _BindBillOfSmth(sRootNode, report, "rf_details_list");
        }

        // Спецификация элементов
        public List<McTable> GetRfElementSpecifications(string sRootNode)
        {
            return _GetBillsOfSmth(sRootNode, "rf_els_spec", true, false, false);
        }

        // Спецификация составной части
        public List<McTable> GetRfGroupSpecifications(string sRootNode)
        {
            return _GetBillsOfSmth(sRootNode, "rf_group_spec", true, false, false);
        }

        // Спецификация составной части (форма 8)
        public List<McTable> GetRfGroupSpecificationsForm8(string sRootNode)
        {
            return _GetBillsOfSmth(sRootNode, "rf_group_spec_f8", true, false, false);
        }

        // Cписок проката
        public List<McTable> GetRfSteelLists(string sRootNode)
        {
            return _GetBillsOfSmth(sRootNode, "rf_steel_list", true, false, false);
        }

        // Cписок деталей
        public List<McTable> GetRfDetailsLists(string sRootNode)
        {
            return _GetBillsOfSmth(sRootNode, "rf_details_list", true, false, false);
        }

        /// <summary>
        /// Устанавливает позицию вложенных в набор документации сборок
        /// </summary>
        /// <param name="sMark"></param>
        /// <returns></returns>
        public bool SetRfEmbeddedInsertionsPosition(string sMark)
        {
            string sRealMark;
            return this.SetRfEmbeddedInsertionsProperty("rfPosition", sMark, out sRealMark);
        }

        /// <summary>
        /// Устанавливает обозначение вложенных в набор документации сборок
        /// </summary>
        /// <param name="sMark"></param>
        /// <returns></returns>
        public bool SetRfEmbeddedInsertionsMark(string sMark, out string sRealMark)
        {
            return this.SetRfEmbeddedInsertionsProperty("Mark", sMark, out sRealMark);
        }

        /// <summary>
        /// Устанавливает обозначение вложенных в набор документации сборок
        /// </summary>
        /// <param name="sDesign"></param>
        /// <returns></returns>
        public bool SetRfEmbeddedInsertionsDesignation(string sDesign, out string sRealDesign)
        {
            return this.SetRfEmbeddedInsertionsProperty("Designation", sDesign, out sRealDesign);
        }

        /// <summary>
        /// Устанавливает наименование вложенных в набор документации сборок
        /// </summary>
        /// <param name="sDesign"></param>
        /// <returns></returns>
        public bool SetRfEmbeddedInsertionsName(string sName, out string sRealName)
        {
            return this.SetRfEmbeddedInsertionsProperty("rfName", sName, out sRealName);
        }

        /// <summary>
        /// Устанавоивает значение свойства для списка вложенных в набор документций сборок
        /// </summary>
        /// <param name="sName"></param>
        /// <param name="sValue"></param>
        /// <returns></returns>
        public bool SetRfEmbeddedInsertionsProperty(string sName, string sValue, out string sRealVal)
        {
            // sRealVal receives the value read back from the first object that accepted the write.
            // Callers compare it with what they wrote.
            sRealVal = "";
            List<McInsertionNode> nodeInsertionSeq = GetBoundRfEmbeddedInsertions(false);
            // Returns false when no embedded insertions are bound, leaving sRealVal empty.
            if (nodeInsertionSeq.Count == 0)
                return false;

            foreach (McInsertionNode insertionNode in nodeInsertionSeq)
            {
                foreach (McObjectId objId in insertionNode.GetObjectIDs())
                {
                    try
                    {
                        var pObj = objId.GetObjectOfType<McParametricObject>();
                        if (pObj == null)
                            continue;
                        pObj.DbEntity.ObjectProperties[sName] = sValue;
                        if (string.IsNullOrEmpty(sRealVal))
                            sRealVal = pObj.DbEntity.ObjectProperties[sName] as string;
                    }
                    catch (Exception ex)
                    {
                        KmUtil.DbgErrMsg(ex.ToString());
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Устанавливает тип сборки
        /// </summary>
        /// <param name="value"></param>
        public bool SetRfAssemblyType(RfAssemblyTypes value)
        {
            if (m_McPrjNode == null)
                return false;
            // Returns false when the type is unchanged, so no position is reassigned.
            if (this.RfAssemblyType == value)
                return false;

            m_McPrjNode.ObjectProperties["rfAsmType"] = (int)value;
            // Turning the Rf type off removes the stored position. Turning it on gives the group
            // the lowest free number among its siblings that use the default prefix.
            if (value == RfAssemblyTypes.None)
                m_McPrjNode.ObjectProperties["rfAsmPos"] = null;
            else
            {
                var pNode = this.ParentGroup;
                if (pNode != null)
                {
                    const string asmDefaultPrefix = "ЗД-";
                    int num = GetFreePosNumForRfAssemby(pNode.GetSubGroups(), asmDefaultPrefix);
                    string strPos = asmDefaultPrefix + num.ToString();
                    m_McPrjNode.ObjectProperties["rfAsmPos"] = strPos;
                    this.SetRfEmbeddedInsertionsPosition(strPos);
                }
            }
            return true;
        }

        public bool SetRfPartsCount(int value)
        {
            if (m_McPrjNode == null)
                return false;
            if (this.RfPartsCount == value)
                return false;

            m_McPrjNode.ObjectProperties["rfPrtCount"] = value;
            return true;
        }

        public bool SetRfAssemblyPos(string value)
        {
            if (m_McPrjNode == null)
                return false;
            if (this.RfAssemblyType == RfAssemblyTypes.None)
                return false;
            if (this.RfAssemblyPos == value)
                return false;
            var pNode = this.ParentGroup;
            if (pNode == null)
                return false;
            // A position string without a valid number is rejected. The stored value is rebuilt as
            // prefix + number, so its form is normalised.
            var assemblyPosNum = RfMetaObject.GetNumberFromPosString(value);
            if (assemblyPosNum < 0)
                return false;

            string strRealPos = RfMetaObject.GetPrefixFromPosString(value) + assemblyPosNum.ToString();
            m_McPrjNode.ObjectProperties["rfAsmPos"] = strRealPos;
            this.SetRfEmbeddedInsertionsPosition(strRealPos);

            // Any other Rf assembly under the same parent that had the same number is moved to the
            // lowest free number for its own prefix.
            var allSubGroups = pNode.GetSubGroups();
            foreach (KmGroup curNode in allSubGroups)
            {
                if (curNode.PrjNode == null || curNode.RfAssemblyType == RfAssemblyTypes.None)
                    continue;
                // The check compares numbers only; the prefix of the colliding sibling is not
                // compared.
                if (curNode.RfAssemblyPosNum != assemblyPosNum || curNode == this)
                    continue;
                var curPosStr = curNode.RfAssemblyPosPrefix;
                var newPosStrForOtherNode = curPosStr + GetFreePosNumForRfAssemby(allSubGroups, curPosStr).ToString();
                curNode.PrjNode.ObjectProperties["rfAsmPos"] = newPosStrForOtherNode;
                curNode.SetRfEmbeddedInsertionsPosition(newPosStrForOtherNode);
            }
            return true;
        }

        /// <summary>
        /// With a null collection the first number is 1.
        /// </summary>
        private int GetFreePosNumForRfAssemby(ICollection<KmGroup> groups, string prefix)
        {
            if (groups == null)
                return 1;
            var usedNums = new List<int>();
            foreach (var curNode in groups)
            {
                if (curNode.RfAssemblyType == RfAssemblyTypes.None)
                    continue;
                if (curNode.RfAssemblyPosPrefix != prefix)
                    continue;
                usedNums.Add(curNode.RfAssemblyPosNum);
            }
            return KmUtil.FindMinFreePosNumber(usedNums);
        }

        public McInsertionNode CreateRfObjInsertion(McDbEntity dbObject)
        {
            if (dbObject == null)
                return null;
            // If the entity is already attached to a project node, its existing insertion is
            // returned.
            if (dbObject.ProjectNode != null)
                return dbObject.ProjectNode.Parent;
            if (dbObject.Document == null)
                return null;

            if (m_McPrjNode == null)
                return null;

            try
            {
                const string strRfObjsNodeNameType = "rfobjs";
                string strNewNodes = strRfObjsNodeNameType;
                var rfObjsNode = m_McPrjNode.GetOrCreateChild(strNewNodes);
                rfObjsNode.Name = strRfObjsNodeNameType;
                // The free index must be computed before CreateInsertion adds the new insertion.
                int iNextId = GetFreeIndexForObjectNode(rfObjsNode);
                var newInsNode = rfObjsNode.CreateInsertion(dbObject.Document, "rfobj");
                newInsNode.SetObject(dbObject, iNextId);
                return newInsNode;
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Returns the smallest insertion index that is not in use, starting from 0. Example: used
        /// {0, 1, 3} returns 2; an empty node returns 0.
        /// </summary>
        public static int GetFreeIndexForObjectNode(McPrjNode node)
        {
            if (node == null)
                return 0;
            var insList = node.GetInsertions(false);    // Не раскрываем ссылки на чертежи
            if (insList == null || insList.Count == 0)
                return 0;
            var usedIndex = new List<int>();
            foreach (McInsertionNode insNode in insList)
            {
                var objLst = insNode.GetObjects();
                if (objLst == null)
                    continue;
                foreach (McObjNode objItem in objLst)
                {
                    try
                    {
                        usedIndex.Add(objItem.InsIndex);
                    }
                    catch { }
                }
            }
            var orderedIdx = usedIndex.OrderBy((i) => { return i; });
            int iRes = 0;
            foreach (int idx in orderedIdx)
            {
                // The indexes are sorted, so the first gap ends the search. Duplicate indexes are
                // passed over because only equality advances iRes.
                if (iRes < idx)
                    break;
                if (iRes == idx)
                    iRes++;
            }
            return iRes;
        }

        public KmGroup CreateEmbeddedGroup()
        {
            KmGroup grp = this.CreateSubGroup("kmconstruction");
            if (grp == null)
                return null;
            grp.SetName(Strings.EmbeddedProduct);
            grp.SetRfAssemblyType(RfAssemblyTypes.Embedded);
            return grp;
        }

        public RfMetaMaterial CreateRfMetaMaterial(string sSubTypeID)
        {
            return (RfMetaMaterial)this.CreateRfMetaObject((int)RfMetaObject.eMetaClassId.Material, sSubTypeID);
        }

        public RfMetaObject CreateRfMetaObject(int metaClassId, string sSubTypeID)
        {
            return CreateRfMetaObject(metaClassId, sSubTypeID, null);
        }

        public RfMetaObject CreateRfMetaObject(int metaClassId, string sSubTypeID, string sBaseTypeId)
        {
            try
            {
                if (m_McPrjNode == null || sSubTypeID == null || sSubTypeID.Length == 0)
                    return null;

                KmProject prj = this.Project;
                if (prj == null)
                    return null;

                var rfObjsNode = m_McPrjNode.GetOrCreateChild("rfmetaobjs");
                rfObjsNode.Name = "rfmetaobjs";
                string sName = RfMetaObject.GetMetaObjectName(metaClassId);
                var metaNode = rfObjsNode.Create("rfmetaobject");
                metaNode.Name = sName;
                metaNode.ObjectProperties["rfMetaClassId"] = metaClassId;
                var rfMeta = RfMetaObject.CreateMetaObject(metaNode);
                // A node that does not form a valid meta object is erased right away, so no empty
                // entry is left behind.
                if (rfMeta == null)
                {
                    metaNode.Erase(false);
                    return null;
                }
                // The specification id is stored only for meta class 4.
                if (!string.IsNullOrEmpty(sBaseTypeId) && metaClassId == 4)
                {
                    metaNode.ObjectProperties["rfSpecID"] = sBaseTypeId; 
                }
                // The position number is the lowest free one among Rf meta objects of the same
                // base and sub type. The prefix depends on both types, and a full renumbering of
                // assembly positions follows.
                var iNextId = GetFreePositonForRfMetaObject(rfMeta.BaseTypeID, sSubTypeID);

                metaNode.ObjectProperties["rfSubTypeId"] = sSubTypeID;
                string strPos = prj.GetPrefixForRfObject(rfMeta.BaseTypeID, sSubTypeID) + iNextId.ToString(); 
                metaNode.ObjectProperties["prtpos"] = strPos;
                UpdateAllNodesAndPos(null, -1, null);
                return rfMeta;
            }
            catch { }
            return null;
        }

        public int GetFreePositonForRfMetaObject(string baseTypeId, string subTypeId)
        {
            var groupMetaObjs = this.GetContainedRfMetaObjects(baseTypeId, subTypeId);
            var usedPostionNums = new List<int>();
            foreach (var mObj in groupMetaObjs)
            {
                usedPostionNums.Add(mObj.PartPositionNumber);
            }
            return KmUtil.FindMinFreePosNumber(usedPostionNums);
        }

        public RfMetaObject GetContainedRfMetaObjectByPosition(string strPos, string baseTypeId, string subTypeId)
        {
            var rfMetaObjs = GetContainedRfMetaObjects(baseTypeId, subTypeId);
            foreach (var rfMetaObj in rfMetaObjs)
            {
                if (rfMetaObj.PartPosition == strPos)
                    return rfMetaObj;
            }
            return null;
        }

        public List<RfMetaObject> GetContainedRfMetaObjects()
        {
            return GetContainedRfMetaObjects("", "");
        }

        public List<string> GetRfMetaObjectsPositions(string baseTypeId, string subTypeId)
        {
            List<RfMetaObject> metaObjs = GetContainedRfMetaObjects(baseTypeId, subTypeId);
            List<string> res = new List<string>();
            foreach (RfMetaObject mObj in metaObjs)
            {
                res.Add(mObj.PartPosition);
            }
            return res;
        }

        public List<RfMetaObject> GetContainedRfMetaObjects(string baseTypeId, string subTypeId)
        {
            if (subTypeId == null)
                subTypeId = "";
            if (baseTypeId == null)
                baseTypeId = "";
            var res = new List<RfMetaObject>();
            try
            {
                if (m_McPrjNode != null)
                {
                    McPrjNode rfObjsRootNode = m_McPrjNode.GetChildNode("rfmetaobjs");
                    if (rfObjsRootNode != null)
                    {
                        List<McPrjNode> rfObjsNodes = rfObjsRootNode.SelectNodes("[node-type = \"rfmetaobject\"]", false);
                        if (rfObjsNodes != null)
                        {
                            foreach (McPrjNode rfObjsNode in rfObjsNodes)
                            {
                                var metaObj = RfMetaObject.CreateMetaObject(rfObjsNode);
                                if (metaObj == null)
                                    continue;

                                if (baseTypeId != "")
                                {
                                    if (metaObj.BaseTypeID != baseTypeId)
                                        continue;
                                }
                                if (subTypeId != "")
                                {
                                    if (metaObj.SubTypeID != subTypeId)
                                        continue;
                                }

                                res.Add(metaObj);
                            }
                        }
                    }
                }
            }
            catch { }
            return res;
        }

        /// <summary>
        /// Each area entry reserves PositionsCount consecutive numbers starting at its AsmPosition.
        /// Example: AsmPosition 5 with count 3 reserves 5, 6, 7.
        /// </summary>
        public List<int> GetAllPositionsForMetaAreaEntries()
        {
            var resPos = new List<int>();
            var AreaEntryMetaObjs = this.GetContainedRfMetaObjects("Product", "SetOfRods");
            var ordAreaEntryMetaObjs = AreaEntryMetaObjs.OfType<RfMetaArea>().OrderBy((obj) => { return obj.PartPositionNumber; });
            foreach (var metaObj in ordAreaEntryMetaObjs.ToList<RfMetaArea>())
            {
                int pos = metaObj.AsmPosition;
                for (int i = 0; i < metaObj.PositionsCount; i++)
                {
                    resPos.Add(pos + i);
                }
            }
            return resPos;
        }

        public void RecalcAllPositionsRfAreaForSetOfRods()
        {
            var AreaEntryMetaObjs = this.GetContainedRfMetaObjects("Product", "SetOfRods");
            var ordAreaEntryMetaObjs = AreaEntryMetaObjs.OfType<RfMetaArea>().OrderBy((obj) => { return obj.PartPositionNumber; }).ToList<RfMetaArea>();
            // Area entries are packed in order of part number. Example: counts 2 and 3 get start
            // positions 1 and 3.
            int iNextFreeNumber = 1;
            foreach (var metaObj in ordAreaEntryMetaObjs)
            {
                bool wasChanged = metaObj.SetAsmPosition(iNextFreeNumber, false);
                iNextFreeNumber += metaObj.PositionsCount;

                if (wasChanged)
                {
                    foreach (var boundObj in metaObj.GetBoundObjects(false))
                    {
                        var ent = boundObj.GetObject(false);
                        // Bound objects already inside a group operation are not modified here.
                        if (!McObjectManager.IsInGroupOperation(ent.ID))
                            ent.Entity.TryModify();
                    }
                }
            }
        }

        public int GetBoundRfEmbeddedInsertionsCount(bool bIncludeInSpecOnly)
        {
            return this.GetBoundRfEmbeddedInsertions(bIncludeInSpecOnly).Count;
        }

        public List<McInsertionNode> GetBoundRfEmbeddedInsertions(bool bIncludeInSpecOnly)
        {
            var res = new List<McInsertionNode>();
            if (m_McPrjNode == null)
                return res;
            try
            {
                var boundInsGrp = m_McPrjNode.GetGroup("BoundRfGroupObjs");
                if (boundInsGrp != null)
                {
                    foreach (McBasePrjNode insNode in boundInsGrp.Items)
                    {
                        var insertionNode = insNode.Cast<McInsertionNode>();
                        if (insertionNode == null)
                            continue;

                        if (bIncludeInSpecOnly)
                        {
                            if (RfMetaObject.GetIncludeInCalc(insertionNode))
                                res.Add(insertionNode);
                        }
                        else
                        {
                            res.Add(insertionNode);
                        }
                    }
                }
            }
            catch { }
            return res;
        }

        public static KmGroup GetBoundRfAssemblyGroup(McObjNode objNode)
        {
            if (objNode == null || objNode.Parent == null)
                return null;
            var groups = objNode.Parent.GroupedBy("BoundRfGroupObjs");
            if (groups == null || groups.Count == 0)
                return null;
            if (groups[0].Parent == null)
                return null;
            return new KmGroup(groups[0].Parent);
        }

        public bool BindRfEmbeddedObject(McObjNode objNode)
        {
            try
            {
                if (objNode == null || objNode.Parent == null)
                    return false;
                // An object bound to another group is unbound from it first, so each insertion
                // belongs to one group at most.
                var bipGroup = KmGroup.GetBoundGroupForRfEmbeddedObject(objNode);
                if (bipGroup != null)
                {
                    if (bipGroup.ID == this.ID)
                        return true;
                    bipGroup.UnbindRfEmbeddedObject(objNode);
                }

                var boundGrpAsmInstance = m_McPrjNode.GetOrCreateGroup("BoundRfGroupObjs");
                boundGrpAsmInstance.Items.Add(objNode.Parent);
                return true;
            }
            catch { }
            return false;
        }

        public bool UnbindRfEmbeddedObject(McObjNode objNode)
        {
            try
            {
                if (objNode == null || objNode.Parent == null)
                    return false;
                var boundGrpAsmInstance = m_McPrjNode.GetGroup("BoundRfGroupObjs");
                if (boundGrpAsmInstance == null)
                    return false;

                return boundGrpAsmInstance.Items.Remove(objNode.Parent);
            }
            catch { }
            return false;
        }

        public static KmGroup GetBoundGroupForRfEmbeddedObject(McObjNode objNode)
        {
            if (objNode == null || objNode.Parent == null)
                return null;
            var groups = objNode.Parent.GroupedBy("BoundRfGroupObjs");
            if (groups == null || groups.Count == 0)
                return null;
            if (groups[0].Parent == null)
                return null;
            return new KmGroup(groups[0].Parent);
        }
        #endregion
    }
}
