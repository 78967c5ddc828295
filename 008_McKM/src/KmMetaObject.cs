/*
 * Wraps a project node named "kmmetaobj" or "kmmetaobjRef" that holds the shared description of a
 * KM element: its designation ("prtpos"), part number, part name, material and standard, type,
 * count, length, section type and schematic profile parameters. All values live in the node's
 * ObjectProperties, so wrappers are cheap and two wrappers on the same node compare equal; the
 * only in-memory state is a pending-update flag and two cached library-part references. Setters
 * write a property and then reach the drawing side through the KmObject items in the node's
 * "BoundKmObjs" group and their instances. They do this either at once (Rebuild or TryModify) or,
 * after _SetModified raises the flag, through a full UpdateObjects pass that Dispose also runs.
 * Length, total length and area are cached in the node with sign and sentinel conventions, and
 * GetProperty and _SetPropertyValue expose all of this as dynamic properties.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using System.Reflection;
using System.Text;

using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.Constants;
using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Geometry;
using Pelvira.Objects;
using Pelvira.Projects;

using McKM.UI;

namespace McKM
{
    /// <summary>
    /// Implements the dynamic-property interface through GetProperties, GetProperty and
    /// SetPropertyValue, and the generic meta-object interfaces through the part data, instance and
    /// update members below; Dispose only flushes pending updates.
    /// </summary>
    public class KmMetaObject : IMcDynamicProperties, IKmCompoundParametricObject, IDisposable, IKmGenericMetaObj, IGenericMetaObj
    {
        public KmMetaObject(McPrjNode MetaObjectPrjNode)
        {
            // A node whose project cannot be resolved, or whose name is neither "kmmetaobj" nor
            // "kmmetaobjRef", is dropped; the wrapper then stays invalid, getters return their
            // defaults and setters that test m_PrjNode return false.
            if (MetaObjectPrjNode != null && KmProject.ProjectFromNode(MetaObjectPrjNode) == null)
                MetaObjectPrjNode = null;
            if (MetaObjectPrjNode != null && MetaObjectPrjNode.Name != "kmmetaobj" && MetaObjectPrjNode.Name != "kmmetaobjRef")
                MetaObjectPrjNode = null;
            m_PrjNode = MetaObjectPrjNode;
        }

        public void Dispose()
        {
            // Flushes work queued by _SetModified or the sync setters: with the flag raised,
            // UpdateObjects clears it and pushes the node's properties to every bound object, so
            // such a change reaches the drawing objects no later than disposal.
            if (m_PrjNode != null && m_bNeedUpdateObjects)
                UpdateObjects();
        }
        //  Equal / Hashcode

        public override bool Equals(object obj)
        {
            KmMetaObject other = obj as KmMetaObject;
            if (other == null)
                return false;

            // Identity is the project node's ID, not the wrapper, so separate wrappers created
            // over the same node are equal; two invalid wrappers are equal as well.
            McPrjNode PrjNode = m_PrjNode;
            McPrjNode PrjNodeOther = other.m_PrjNode;
            if (PrjNode == null && PrjNodeOther == null)
                return true;
            if (PrjNode == null || PrjNodeOther == null)
                return false;

            return PrjNode.ID.Equals(PrjNodeOther.ID);
        }
        public static bool operator ==(KmMetaObject obj1, KmMetaObject obj2)
        {
            // The object casts make the null checks reference comparisons, so they cannot recurse
            // into this operator; two non-null operands go on to Equals and its node-ID
            // comparison.
            if ((object)obj1 == null && (object)obj2 == null)
                return true;
            if (((object)obj1 == null && (object)obj2 != null) || ((object)obj1 != null && (object)obj2 == null))
                return false;
            return obj1.Equals(obj2);
        }
        public static bool operator !=(KmMetaObject obj1, KmMetaObject obj2)
        {
            return !(obj1 == obj2);
        }
        public override int GetHashCode()
        {
            // Invalid wrappers all hash as Guid.Empty, which agrees with Equals treating them as
            // equal to one another.
            Guid id = Guid.Empty;
            McPrjNode PrjNode = this.PrjNode;
            if (PrjNode != null)
                id = (Guid)PrjNode.ID;
            return id.GetHashCode();
        }
        //  Вычисляет порядковый номер детали из строки обозначения
        public static int GetNumberFromPosString(string strPostition, IKmGenericMetaObj mo)
        {
            int i = -1;
            if (strPostition != null)
            {
                try
                {
                    // Drops as many leading characters as the configured prefix of mo has, without
                    // checking that they match it, and parses the rest: prefix "K" with "K12"
                    // gives 12; when the string is not longer than the prefix, -1 is returned.
                    int iPrfLen = mo.PartPositionPrefix.Length;
                    if (iPrfLen < strPostition.Length)
                        i = Convert.ToInt32(strPostition.Remove(0, iPrfLen));
                }
                catch
                {
                    // Any failure, such as a remainder that is not a plain integer, falls back to
                    // the first-digit scan: prefix "K" with "AB7" leaves "B7", which fails to
                    // parse, and the scan then yields 7.
                    i = sGetNumberFromPosString(strPostition);
                }
            }
            return i;
        }
        //  Отделяет префикс от обозначения
        public static int sGetNumberFromPosString(string strPostition)
        {
            // Overload for callers that do not need the index where the number starts.
            int idxNumberPos;
            return sGetNumberFromPosString(strPostition, out idxNumberPos);
        }
        public static int sGetNumberFromPosString(string strPostition, out int idxNumberPos)
        {
            int i = -1;
            idxNumberPos = -1;
            if (strPostition != null)
            {
                // Everything from the first digit to the end must parse as one Int32: "P-15"
                // yields 15 with idxNumberPos 2, while "P15a", an out-of-range number or a string
                // with no digit yields -1 for both outputs.
                for (int j = 0; j < strPostition.Length; j++)
                {
                    if (Char.IsDigit(strPostition[j]))
                    {
                        try
                        {
                            idxNumberPos = j;
                            i = Convert.ToInt32(strPostition.Substring(j));
                        }
                        catch
                        {
                            i = -1;
                            idxNumberPos = -1;
                        }
                        break;
                    }
                }
            }
            return i;
        }

        // Определяет по обозначению ID типа КМ элемента
        public string GetObjTypeIDFromPosString(string strPostition)
        {
            // Uses this element's project; see sGetObjTypeIDFromPosString for how the prefix is
            // cut.
            return sGetObjTypeIDFromPosString(strPostition, this.Project);
        }
        public static string sGetObjTypeIDFromPosString(string strPostition, KmProject project)
        {
            string typeID = "";
            if (strPostition != null)
            {
                // The prefix is the text before the first digit and is resolved through the
                // project's GetSubTypeIDByPfx; a null or digit-free string returns "" and the
                // project is not consulted.
                for (int i = 0; i < strPostition.Length; i++)
                {
                    if (Char.IsDigit(strPostition[i]))
                    {
                        string pfx = strPostition.Substring(0, i);
                        typeID = project.GetSubTypeIDByPfx(pfx);
                        break;
                    }
                }
            }
            return typeID;
        }
        //  Проверяет что у проекта есть тип КМ с префиксом из обозначения
        public static bool sHasObjectTypeByTypeIdAndPrefix(string strPostition, string subTypeId, KmProject project)
        {
            if (strPostition != null)
            {
                // Only the text before the first digit is tested against subTypeId, so a null
                // designation or one without a digit reports false; SetPartPosition relies on this
                // to refuse entries without a number.
                for (int i = 0; i < strPostition.Length; i++)
                {
                    if (Char.IsDigit(strPostition[i]))
                    {
                        string pfx = strPostition.Substring(0, i);
                        return project.HasKMObjectTypeByTypeIdAndPrefix(subTypeId, pfx);
                    }
                }
            }
            return false;
        }

        //  Позиция в спецификации схемы
        public int AsmPosition
        {
            get
            {
                // The schematic position is kept under "_pos"; an invalid wrapper or a node
                // without it reports 0.
                int pos = 0;
                if (m_PrjNode != null)
                {
                    pos = (int)PrjNode.ObjectProperties.GetValueEx("_pos", 0);
                }
                return pos;
            }
        }
        public bool SetAsmPosition(int iNewPos)
        {
            if (m_PrjNode == null)
                return false;
            // Equal positions succeed without calling KmGenericObjects.SetPositionInAsm, which is
            // reached only for a real change on a valid node.
            if (AsmPosition == iNewPos)
                return true;
            KmGenericObjects.SetPositionInAsm(this, iNewPos);
            return true;
        }
        //  Порядковый номер из обозначения
        public int PartPositionNumber
        {
            get
            {
                // Parses the stored designation, without suffix, using the prefix configured for
                // the current type; see GetNumberFromPosString for the fallback when the stored
                // prefix differs from it.
                return GetNumberFromPosString(this.PartPositionWS, this);
            }
        }
        //  Префикс для элемента из обозначения
        public string PartPositionPrefix
        {
            get
            {
                // This is the prefix the project assigns to ObjectTypeID, not the text actually
                // stored in "prtpos"; UpdatePartPosPrefix compares the two.
                KmProject prj = this.Project;
                if (prj != null)
                {
                    return prj.GetPrefixByObjectTypeID(this.ObjectTypeID);
                }
                return "";
            }
        }
        //  Обозначение элемента
        public string PartPositionWS
        {
            get
            {
                string pos = "";
                // Raw stored designation as written by SetPartPosition, SetObjectType or
                // UpdatePartPosPrefix; PartPosition appends the subtype suffix to it.
                if (m_PrjNode != null)
                {
                    pos = (string)PrjNode.ObjectProperties.GetValueEx("prtpos", "");
                }
                return pos;
            }
        }
        public string PartPosition
        {
            get
            {
                // Display form: the stored value followed by the subtype suffix, or by nothing
                // when no subtype is found; with stored "K12" and suffix "s" this gives "K12s".
                return this.PartPositionWS + GetSuffix(this);
            }
        }

        //  Префикс (текст перед цифрами) в строке обозначения
        public static string sGetPrefixByPartPos(string strPartPos)
        {
            // Collects characters up to the first digit, so a digit-free string comes back whole
            // and null gives ""; "KR-12" gives "KR-".
            StringBuilder strBld = new StringBuilder();
            if (strPartPos != null)
            {
                for (int i = 0; i < strPartPos.Length; i++)
                {
                    if (Char.IsDigit(strPartPos[i]))
                        break;
                    strBld.Append(strPartPos[i]);
                }
            }
            return strBld.ToString();
        }

        public bool TryGetSubType(out RfElementType.RfTypeData subType)
        {
            // Looks the subtype up under the base type "PartKM", the same constant BaseTypeID
            // returns, using this element's ObjectTypeID.
            return TryGetSubType(this, out subType);
        }
        public static bool TryGetSubType(IKmGenericMetaObj metaObject, out RfElementType.RfTypeData subType)
        {
            // Fails with a null subType when the element has no project; otherwise the project's
            // lookup decides.
            KmProject prj = metaObject.Project;
            if (prj == null)
            {
                subType = null;
                return false;
            }
            return prj.TryGetSubTypeForRfObject("PartKM", metaObject.ObjectTypeID, out subType);
        }
        //  Суффикс в обозначении 
        public static string GetSuffix(IKmGenericMetaObj metaObject)
        {
            RfElementType.RfTypeData subType;
            // An element without a subtype has an empty suffix, which makes RemoveSuffix return
            // its input unchanged.
            if (!TryGetSubType(metaObject, out subType))
                return "";
            return subType.Suffix;
        }
        public static string RemoveSuffix(IKmGenericMetaObj metaObject, string partPosWithSuffix)
        {
            string retVal = partPosWithSuffix;
            string sfx = GetSuffix(metaObject);
            // Strips only a non-empty suffix that actually ends the string: suffix "s" turns
            // "K12s" into "K12" and leaves "K12" as it is.
            if (sfx.Length > 0 && partPosWithSuffix.EndsWith(sfx))
                retVal = partPosWithSuffix.Remove(partPosWithSuffix.Length - sfx.Length);
            return retVal;
        }
        //  Обновление префикса обозначения элемента приведение его содержимого к типу КМ
        public void UpdatePartPosPrefix()
        {
            // Compares the prefix actually stored with the one the project now assigns to the
            // type; when they differ, the number is kept and only the prefix is replaced.
            string oldPrefix = sGetPrefixByPartPos(PartPositionWS);

            string prefix = PartPositionPrefix;
            if (prefix != oldPrefix)
            {
                // PartPositionNumber is evaluated before the write, from the old text: old "AB5"
                // with new prefix "C" cuts one character, fails on "B5", falls back to 5 and
                // stores "C5"; a stored value without digits yields number -1.
                PrjNode.ObjectProperties["prtpos"] = prefix + PartPositionNumber.ToString();
                // Pushes the rewritten designation to every instance through the TryModify path of
                // UpdateObjects.
                TryModifyAllObjs();
            }
        }
        //  Изменение обозначения элемента
        public bool SetPartPosition(string strNewPos)
        {
            // Every refusal happens before any write, so a false result leaves "prtpos" untouched.
            if (m_PrjNode == null)
                return false;
            if (strNewPos == null || strNewPos.Length == 0)
                return false;

            KmProject prj = this.Project;
            if (prj == null)
                return false;

            // The prefix of strNewPos must be one the project maps to this element's type, and the
            // string must contain a number.
            if (!sHasObjectTypeByTypeIdAndPrefix(strNewPos, this.ObjectTypeID, prj))
                return false;

            // The number must be free among the host group's meta objects of the same type; an
            // element without a host group skips this uniqueness check.
            int newNumber = GetNumberFromPosString(strNewPos, this);
            KmGroup HG = this.HostGroup;
            if (HG != null)
            {
                foreach (KmMetaObject mo in HG.GetContainingMetaObjects(this.ObjectTypeID))
                {
                    if (mo.PartPositionNumber == newNumber)
                        return false;
                }
            }

            // The value is stored exactly as entered; instances are then refreshed and their
            // cached info names, which begin with PartPosition, are reset.
            PrjNode.ObjectProperties["prtpos"] = strNewPos;
            TryModifyAllObjs();
            ResetInfoNameCachedForInstance();
            return true;
        }
        //  Наименование детали
        public string PartDesignation
        {
            get
            {
                string ret = "";
                // Part name stored under "prtdsgn"; empty for an invalid wrapper or when unset.
                if (m_PrjNode != null)
                {
                    ret = (string)PrjNode.ObjectProperties.GetValueEx("prtdsgn", "");
                }
                return ret;
            }
        }
        //  Изменение наименования детали
        public bool SetPartDesignation(string strNewDes)
        {
            if (m_PrjNode == null)
                return false;
            if (strNewDes == null)
                return false;
            // An empty name means restore the default: the Standard of the first instance is
            // taken, and the call fails when there is no instance to take it from.
            if (strNewDes == string.Empty)
            {
                List<KmObjectInstance> kmoiList = GetInstances(false);
                if (kmoiList == null || kmoiList.Count == 0 || kmoiList[0] == null)
                    return false;
                strNewDes = kmoiList[0].Standard;
            }
            m_PrjNode.ObjectProperties["prtdsgn"] = strNewDes;
            return true;
        }
        //  Номер детали
        public string PartNumber
        {
            get
            {
                string ret = "";
                if (m_PrjNode != null)
                {
                    ret = (string)PrjNode.ObjectProperties.GetValueEx("prtnumber", "");
                }
                return ret;
            }
        }
        //  Изменение номера детали
        public bool SetPartNumber(string strNewPN)
        {
            if (m_PrjNode == null)
                return false;
            // Only null is refused, so an empty part number can be stored; no update of the bound
            // objects is triggered here.
            if (strNewPN == null)
                return false;
            m_PrjNode.ObjectProperties["prtnumber"] = strNewPN;
            return true;
        }
        //  Материал детали
        public string PartMaterial
        {
            get
            {
                string ret = "";
                if (m_PrjNode != null)
                {
                    ret = (string)PrjNode.ObjectProperties.GetValueEx("prtmat", "");
                }
                return ret;
            }
        }
        //  Изменение материала детали
        public bool SetPartMaterial(string strNewMaterial)
        {
            // Null or empty material is refused, which makes UpdateMaterialProps leave the
            // material unchanged when its list is empty; a stored material is pushed to instances
            // through TryModifyAllObjs.
            if (m_PrjNode == null || string.IsNullOrEmpty(strNewMaterial))
                return false;
            m_PrjNode.ObjectProperties["prtmat"] = strNewMaterial;
            TryModifyAllObjs();
            return true;
        }
        //  Уникальный/не уникальный
        public bool IsUniqForBillOfEls
        {
            get
            {
                // An existing node without "UniqBoE" counts as unique, since the default read is
                // true, while an invalid wrapper reports false.
                bool bVal = false;
                if (m_PrjNode != null)
                {
                    bVal = (bool)PrjNode.ObjectProperties.GetValueEx("UniqBoE", true);
                }
                return bVal;
            }
        }
        public bool SetIsUniqForBillOfEls(bool bNewVal)
        {
            if (m_PrjNode == null)
                return false;
            // Only a real change calls _SetModified, which runs before the write and queues a full
            // update of the bound objects.
            if (this.IsUniqForBillOfEls != bNewVal)
            {
                _SetModified();
                PrjNode.ObjectProperties["UniqBoE"] = bNewVal;
            }

            return true;
        }
        //  В шт. / пог.м.
        public double GetCalcAmount()
        {
            // Amount for the count column: in linear-metre mode the total length in metres,
            // otherwise the piece count with the override honoured and only objects included in
            // calculation; a total of 6000 mm reads as 6.0.
            if (this.IsLinearMeters)
                return this.TotalLength;
            return this.GetCount(true);
        }
        //  Кол-во
        public int GetCount(bool bIncludeInSpecOnly)
        {
            // Counts with any count override honoured.
            return GetCount(bIncludeInSpecOnly, false);
        }

        /// <summary>
        /// Default count: override honoured, only bound objects included in calculation.
        /// </summary>
        public int GetCount()
        {
            return GetCount(true);
        }

        public int GetCount(bool bIncludeInSpecOnly, bool bWOCountOverriden)
        {
            int iVal = 0;
            try
            {
                if (m_PrjNode != null)
                {
                    // A stored "prtcount" of zero or more overrides the computed count unless
                    // bWOCountOverriden asks for the bound objects' real count.
                    if (this.IsCountOverriden && bWOCountOverriden == false)
                    {
                        iVal = (int)PrjNode.ObjectProperties.GetValueEx("prtcount", 0);
                    }
                    else
                    {
                        // Otherwise each bound KmObject counts as one piece, filtered by
                        // GetIncludeIncalc when bIncludeInSpecOnly is set: three bound objects
                        // with one excluded give 2 or 3. Any exception yields 0.
                        List<KmObject> boundObjects = GetBoundObjects(false);
                        if (boundObjects != null)
                        {
                            if (bIncludeInSpecOnly)
                            {
                                foreach (KmObject kmo in boundObjects)
                                {
                                    if (kmo.GetIncludeIncalc())
                                        iVal++;
                                }
                            }
                            else
                                iVal = boundObjects.Count;
                        }
                    }
                }
            }
            catch
            {
                iVal = 0;
            }
            return iVal;
        }
        public bool SetCount(int n)
        {
            // Only positive counts become overrides; the cached total length and area depend on
            // the count, so both are reset for their getters to recompute.
            if (m_PrjNode != null && n > 0)
            {
                PrjNode.ObjectProperties["prtcount"] = n;
                ResetTotalLen();
                ResetArea();
                return true;
            }
            return false;
        }
        public void ClearCountOverriding()
        {
            if (this.IsCountOverriden)
            {
                // -1 is the sentinel that IsCountOverriden reads as not overridden.
                PrjNode.ObjectProperties["prtcount"] = -1;
                ResetTotalLen();
                ResetArea();
            }
        }
        //  Колонна
        public bool IsColumn
        {
            get
            {
                try
                {
                    // An explicit "isColumn" value wins (true as 1, false as -1); 0 means the node
                    // has none, and the element counts as a column only when its type is the
                    // built-in column type. Exceptions read as false.
                    int val = 0;
                    if (m_PrjNode != null)
                    {
                        McProperty prop = PrjNode.ObjectProperties.GetProperty("isColumn");
                        if (prop == null)
                            val = 0;
                        else
                            val = (bool)prop.GetValue() ? 1 : -1;
                    }
                    if (val != 0)
                        return val > 0;
                    else // Пока нет у инсертов. Если нет, считаем что обычная - родная константа
                        return this.ObjectTypeID == KmProject._BuildInTypes.Column;
                }
                catch
                {
                }
                return false;
            }
        }
        public bool SetIsColumn(bool bNewVal)
        {
            try
            {
                if (m_PrjNode == null)
                    return false;
                // The explicit flag written here overrides the type-based default in IsColumn from
                // then on.
                m_PrjNode.ObjectProperties["isColumn"] = bNewVal;
                return true;
            }
            catch
            {
            }
            return false;
        }
        //  Локализованный тип КМ элемента
        public string LocalizedObjTypeName
        {
            get
            {
                KmProject prj = this.Project;
                if (prj == null)
                    return "";
                // Empty without a project; otherwise the project's localized name for
                // ObjectTypeID.
                return prj.GetLocalizedObjectTypeByObjTypeID(ObjectTypeID, false);
            }
        }
        //  ID типа КМ элемента
        public string ObjectTypeID
        {
            get
            {
                string id = "";
                if (m_PrjNode != null)
                {
                    // Internal type ID under "objType"; SetObjectType writes it from a localized
                    // name.
                    id = (string)PrjNode.ObjectProperties.GetValueEx("objType", "");
                }
                return id;
            }
        }
        //  ID базового типа: стандартный элемент или сборка
        public string BaseTypeID
        {
            get
            {
                // Constant base type, also passed to the project by TryGetSubType and used for the
                // choice list of the "objType" property.
                return "PartKM";
            }
        }

        //  Задает в экземплярах информацию для вывода вспомогательного текста 
        void ResetInfoNameCachedForInstance()
        {
            // Gathers instances with bOpenDocs true and makes each drop its cached info text, so
            // it is rebuilt from the current designation and type.
            foreach (KmObjectInstance kmoi in GetInstances(true))
            {
                kmoi.ResetInfoNameCached();
            }
        }

        //  Задает локализованный тип элемента
        public bool SetObjectType(string newLocalizedType)
        {
            if (m_PrjNode == null)
                return false;
            // The argument is a localized type name; unknown names are refused, and the current
            // name is accepted with nothing changed.
            if (!this.Project.HasObjectTypeByLocalizedName(newLocalizedType))
                return false;
            if (this.LocalizedObjTypeName == newLocalizedType)
                return true;

            // Stores the internal ID that matches the localized name.
            string newTypeId = Project.GetSubTypeIDByLocalisedObjNameType(newLocalizedType);
            m_PrjNode.ObjectProperties["objType"] = newTypeId;

            //  Изменена позиция
            KmProject project = this.Project;
            KmGroup HG = this.HostGroup;
            if (project != null && HG != null)
            {
                // The designation is rebuilt for the new type: the numbers used by the other meta
                // objects of that type in the host group go to KmUtil.FindMinFreePosNumber, and
                // its result is joined to the type's prefix.
                List<int> IntList = new List<int>();
                List<KmMetaObject> MoList = HG.GetContainingMetaObjects(newTypeId);
                // Removal compares by Equals, that is by node ID, which keeps this element's own
                // old number out of the occupied set.
                MoList.Remove(this);
                IntList = new List<int>();

                foreach (KmMetaObject mo in MoList)
                {
                    IntList.Add(mo.PartPositionNumber);
                }
                int newPosNumber = KmUtil.FindMinFreePosNumber(IntList);
                string positionStr = project.GetPrefixByObjectTypeID(newTypeId) + newPosNumber.ToString();
                m_PrjNode.ObjectProperties["prtpos"] = positionStr;
            }
            else //  System error
                return false;

            //  Toggle to the another instance
            foreach (KmObject kmo in GetBoundObjects(false))
            {
                // The bound objects take the new localized type too, before instances are
                // refreshed and their info names reset.
                kmo.SetObjType(newLocalizedType, false);
            }
            TryModifyAllObjs();
            ResetInfoNameCachedForInstance();
            return true;
        }

        //  Задает и вычисляет длину 
        public double _CacheLength(KmObjectInstance objFrom)
        {
            // Computes the element length and caches it in the node. "prtlength" has three states:
            // positive is a user override, negative is a cached computed length stored negated,
            // zero means nothing is cached; "prtActualID4length" names the instance the cached
            // length was measured from.
            if (m_PrjNode == null)
                return 0;

            System.Guid idInst = Guid.Empty;
            // The measuring instance may be stored as McObjectId, Guid or string; an unparsable
            // string or any other type leaves Guid.Empty.
            object inst = PrjNode.ObjectProperties.GetValueEx("prtActualID4length", McObjectId.Null);
            if (inst is McObjectId)
                idInst = ((McObjectId)inst).ToGuid();
            else if (inst is System.Guid)
                idInst = (System.Guid)inst;
            else if (inst is string)
            {
                try
                {
                    idInst = new Guid((string)inst);
                }
                catch
                {
                    idInst = Guid.Empty;
                }
            }

            double dLen = (double)PrjNode.ObjectProperties.GetValueEx("prtlength", 0.0);
            // An override makes instance measurement irrelevant, so the measuring instance is
            // cleared and the override returned.
            if (dLen > 0)
            {
                PrjNode.ObjectProperties["prtActualID4length"] = McObjectId.Null;
                return dLen;
            }
            // From here dLen holds the cached value, zero or positive.
            dLen = -dLen;
            // Начиная от этого объекта
            McObjectId idObjInst = this.IdObjInstGetLengthFrom;
            if (objFrom == null)
            {
                if (idObjInst.IsNull == false)
                {
                    // Without a caller instance the chosen source is resolved; if it no longer
                    // resolves to a KmObjectInstance, the measuring ID is cleared and 0 returned,
                    // with "prtlength" left as it was.
                    objFrom = idObjInst.GetObject() as McEntity as KmObjectInstance;
                    if (objFrom == null)
                    {
                        this.PrjNode.ObjectProperties["prtActualID4length"] = McObjectId.Null;
                        return 0;
                    }
                }
            }
            else if (!idObjInst.IsNull && idObjInst != objFrom.ID)
            {
                // A caller instance that is not the chosen source is ignored: the measuring ID is
                // cleared and the cached length returned unchanged.
                this.PrjNode.ObjectProperties["prtActualID4length"] = McObjectId.Null;
                return dLen;
            }

            if (objFrom != null)
            {
                // The caller's or the chosen instance is measured directly, passing that
                // instance's own IsCutLength.
                dLen = objFrom.GetLengthOfThisInstance(objFrom.IsCutLength);
            }
            else
            {
                // Without such an instance, the previously recorded measuring instance is measured
                // again; if it does not resolve, dLen keeps the cached value.
                if (idInst != System.Guid.Empty)
                {
                    McObjectId cachedObj = new McObjectId(idInst);
                    KmObjectInstance cachedKmOI = cachedObj.GetObject() as KmObjectInstance;
                    if (cachedKmOI != null)
                        dLen = cachedKmOI.GetLengthOfThisInstance(cachedKmOI.IsCutLength);
                }
                // Nothing cached and nothing measured: when at least one bound object exists,
                // instances are tried in handle order, skipping those hosted in 2D joint views or
                // being erased, and the first non-zero length wins and becomes the measuring
                // instance.
                if (dLen == 0)
                {
                    if (GetBoundObjects(true) is List<KmObject> boundObjs && boundObjs.Count > 0)
                    {
                        foreach (KmObjectInstance kmoi in this.GetInstances(false).OrderBy(oi => oi.ID.Handle).ToList())
                        {
                            if (kmoi.HostViewInst is KmViewInstance kmvi
                                && kmvi.ViewType != KmView.KmViewType.k2dJoint
                                && kmoi.m__bInErase == false)
                            {
                                dLen = kmoi.GetLengthOfThisInstance(kmoi.IsCutLength);
                                if (dLen != 0)
                                {
                                    objFrom = kmoi;
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            // Records the measuring instance: the one actually measured, otherwise the previous
            // one, which is cleared only when the length came out 0.
            if (objFrom != null)
                idInst = objFrom.ID.ToGuid();
            else
            {
                if (dLen == 0)
                    idInst = Guid.Empty;
            }
            this.PrjNode.ObjectProperties["prtActualID4length"] = new McObjectId(idInst);
            // Stored negated to mark a cached rather than user-set length: a previous -2500 whose
            // measuring instance now measures 2600 is stored as -2600 and 2600 is returned.
            this.PrjNode.ObjectProperties["prtlength"] = -dLen;
            return dLen;
        }


        //  Общая длина
        private double GetTotalLength()
        {
            // Computes the total length in millimetres and stores it in "totalLen", where the
            // TotalLength getter reads it.
            double dRet = 0;
            if (m_PrjNode == null)
                return dRet;

            if (this.IsLengthOverriden || this.IsCountOverriden)
            {
                // With either override the total is per-piece length times count: an override of
                // 1500 with count 4 gives 6000. Whatever SetTotalLength stores here, the write
                // after this branch replaces it with that millimetre sum.
                dRet = this.GetLength() * this.GetCount(true);
                this.SetTotalLength(dRet / 1000); //  В метрах
            }
            else
            {
                // Without overrides, GetLengthOfThisInstance(false) is summed over all instances,
                // gathered with bOpenDocs true, of the bound objects included in calculation.
                List<KmObject> boundObjs = GetBoundObjects(false, true);

                List<KmObjectInstance> instances = new List<KmObjectInstance>();
                foreach (KmObject kmo in boundObjs)
                    instances.AddRange(kmo.GetInstances(true));

                foreach (KmObjectInstance kmoi in instances)
                {
                    dRet += kmoi.GetLengthOfThisInstance(false);
                }
            }

            PrjNode.ObjectProperties["totalLen"] = dRet;
            return dRet;
        }
        public void ResetTotalLen()
        {
            if (m_PrjNode == null)
                return;
            // 0 is the value TotalLength treats as not computed, so the next read recomputes
            // through GetTotalLength.
            PrjNode.ObjectProperties["totalLen"] = 0.0d;
        }
        //  Задает общую длину в пог м
        public bool SetTotalLength(double dNewVal)
        {
            // Sets the total only; the part length stays as it is.
            return SetTotalLength(dNewVal, false);
        }
        public bool SetTotalLength(double dNewVal, bool bChangePartLength)
        {
            if (m_PrjNode == null)
                return false;
            // Zero and negative totals are refused through Util.FLE, so this method never stores
            // the 0 that marks a total as not computed.
            if (Util.FLE(dNewVal, 0.0))
                return false;

            // In linear-metre mode the value arrives in metres and is stored in millimetres, so 6
            // becomes 6000.
            if (this.IsLinearMeters)
                dNewVal *= 1000;

            this.PrjNode.ObjectProperties["totalLen"] = dNewVal;
            if (bChangePartLength)
            {
                // With bChangePartLength the total is spread over the pieces: 6000 over a count of
                // 4 sets a part length of 1500. SetLength is called without its own total update,
                // so the two methods never call each other back.
                int cnt = GetCount();
                if (cnt > 0)
                    dNewVal /= cnt;
                this.SetLength(dNewVal);
            }
            return true;
        }
        //  Длина
        public double GetLength()
        {
            // A positive "prtlength" is an override and returned as is; a negative one is a cached
            // measurement whose magnitude is returned; zero triggers _CacheLength, which measures
            // and stores it.
            double dRet = 0;
            if (m_PrjNode != null)
            {
                dRet = (double)PrjNode.ObjectProperties.GetValueEx("prtlength", 0.0);
                if (dRet < 0)
                    dRet = -dRet;
                else if (dRet == 0)
                    dRet = _CacheLength(null);
            }
            return dRet;
        }
        public bool SetLength(double LengthOverride)
        {
            return SetLength(LengthOverride, false);
        }
        public bool SetLength(double LengthOverride, bool bChangeLinearMeters)
        {
            // Non-positive lengths are refused because only a positive stored value reads as an
            // override in IsLengthOverriden.
            if (Util.FLE(LengthOverride, 0.0))
                return false;
            if (m_PrjNode != null)
            {
                PrjNode.ObjectProperties["prtlength"] = LengthOverride;
                if (bChangeLinearMeters)
                {
                    // With bChangeLinearMeters the total is also set, as length times count,
                    // through the SetTotalLength overload that does not touch the part length; the
                    // bound objects are then regenerated.
                    int cnt = GetCount();
                    if (cnt > 0)
                        LengthOverride *= cnt;
                    this.SetTotalLength(LengthOverride);
                }
                UpdateObjects(KmGenericObjects.TypeObjUpdate.Regenerate);
            }
            return true;
        }
        //  Сброс перенопределения длины и общей длины
        public void ClearLengthOverriding()
        {
            // Writing 0 drops the override, and in linear-metre mode the total as well;
            // _CacheLength then measures again from the instances and the bound objects are
            // regenerated.
            if (this.IsLengthOverriden)
            {
                PrjNode.ObjectProperties["prtlength"] = 0.0d;
                if (this.IsLinearMeters)
                    PrjNode.ObjectProperties["totalLen"] = 0.0d;

                _CacheLength(null);
                UpdateObjects(KmGenericObjects.TypeObjUpdate.Regenerate);
            }
        }

        //  Масса одного объекта
        public double GetMassOneObj()
        {
            // Mass of one piece computed from the library part of the parametric size; in
            // linear-metre mode the length is fixed at 1000 so the result is the mass of one
            // metre. Without a library part it is 0.
            double dLen = GetLength();
            if (this.IsLinearMeters == true)
                dLen = 1000;
            McParametricObjectRef stdComp = GetContainedStdItemRef();
            if (stdComp != null)
                return KmUtil.CalculateMassOfStdPart(stdComp.GetParametricObject_ro(), dLen);
            return 0;
        }
        //  Площадь  
        public void ResetArea()
        {
            if (m_PrjNode == null)
                return;
            // -1 marks the area as not computed; AreaProfiles recomputes when the stored value is
            // below zero.
            PrjNode.ObjectProperties["prflsArea"] = -1.0d;
        }

        /// <summary>
        /// Surface area in square metres: contour length of the library part in its front view,
        /// times part length, times piece count.
        /// </summary>
        public double CalculateArea()
        {
            Double dRet = 0;
            McParametricObjectRef stdComp = GetContainedStdItemRef();
            if (stdComp == null)
                return dRet;
            McParametricObject parmtrObj = stdComp.GetParametricObject_ro();
            if (parmtrObj == null)
                return dRet;
            // The front view is forced before Contours is read.
            if (parmtrObj.RealView != McParametricObject.ViewType.Front)
            {
                parmtrObj.RealView = McParametricObject.ViewType.Front;
                parmtrObj.ViewInXY = McParametricObject.ViewType.Front;
            }

            Pelvira.Geometry.Polyline3d axis = null;
            // Each pass overwrites axis, so the last contour is the one measured.
            foreach (Polyline3d contour in parmtrObj.Contours)
                axis = contour.Clone() as Pelvira.Geometry.Polyline3d;

            if (axis == null)
                return dRet;
            double dAxisLength = axis.Length / 1000.0; //  В м.пог.

            // Sections made of several objects count the contour length twice.
            if (CompositeSection.IsMutiObjectSection(this.SectionType))
                dAxisLength *= 2;

            double dRange = GetLength() / 1000.0;  //  В м.пог.
            int iCnt = GetCount(true); // В шт
            // A contour of 400 mm gives 0.4, a length of 3000 mm gives 3.0, and with 5 pieces the
            // area is 0.4 × 3.0 × 5 = 6.0.
            dRet = (dAxisLength * dRange * iCnt);

            // The result is cached in "prflsArea" only while KmProject.CanWriteToProj allows
            // writing to the project.
            if (KmProject.CanWriteToProj)
                m_PrjNode.ObjectProperties["prflsArea"] = dRet;
            return dRet;
        }

        //  Масса
        public double CalculateMass()
        {
            // Total mass: the mass of one piece, taken from a representative bound object,
            // multiplied by the total length in metres in linear-metre mode or by the count
            // otherwise.
            double dRet = 0;
            List<KmObject> boundObjs = GetBoundObjects(true);
            if (boundObjs.Count == 0)
            {   //  Очень странно, но  объектов может не быть
                dRet += GetMassOneObj();
            }
            else
            {
                // The representative is the KmObject that owns the instance the length was
                // measured from; when that ID is null or no longer resolves, the first bound
                // object is used.
                KmObject templSourceObj = null;
                McObjectId templObjId = IdActualObjInstLengthIsSetFrom;
                if (templObjId.IsNull)
                {
                    // если длина задёна с выбором ссылочного/шаблонного экземпляра, 
                    // то выбираем его. Иначе - как первый из списка объектов
                    templSourceObj = boundObjs[0];
                }
                else
                {
                    KmObjectInstance ObjInst = templObjId.GetObject() as KmObjectInstance;
                    if (ObjInst != null)
                        templSourceObj = ObjInst.KmObj;
                    if (templSourceObj == null)
                        templSourceObj = boundObjs[0];
                }
                dRet = templSourceObj.Mass;
            }
            if (IsLinearMeters)
            {   //  Погонные метры - умножаются на общую длину
                dRet *= TotalLength;
            }
            else //  Умножается на количество 
            {
                // A per-piece mass of 12.5 with count 4 gives 50.
                int iCount = GetCount();
                dRet *= iCount;
            }
            return dRet;
        }
        //  Сброс кэшироанный длины, использовавшейся для синхронизации
        public void ResetLengthForSync()
        {
            // Puts the sync state back to not captured: -1 for the sync length and a zero bend
            // point.
            if (m_PrjNode == null)
                return;
            m_PrjNode.ObjectProperties["len4Sync"] = -1.0d;
            m_PrjNode.ObjectProperties["bend_x_y"] = new Point3d(0.0d, 0.0d, 0);
        }
        //  Параметр bend_x_y
        public Point3d BendingByXY
        {
            get
            {
                // Stored under "bend_x_y"; Point3d.Origin when unset or for an invalid wrapper.
                Point3d retVal = Point3d.Origin;
                if (m_PrjNode != null)
                {
                    retVal = (Point3d)PrjNode.ObjectProperties.GetValueEx("bend_x_y", Point3d.Origin);
                }
                return retVal;
            }
            set
            {
                // Ignored while sync is off, and a value equal within KmUtil.Equ does nothing. Z
                // is always written as 0, and because the pending flag is raised first,
                // UpdateObjects runs the full update at once.
                if (m_PrjNode != null && SyncLength)
                {
                    if (KmUtil.Equ(BendingByXY, value))
                        return;
                    m_PrjNode.ObjectProperties["bend_x_y"] = new Point3d(value.X, value.Y, 0.0d);
                    m_bNeedUpdateObjects = true;
                    UpdateObjects();
                }
            }
        }
        //  Длина для синхронизации
        public double LengthForSync
        {
            get
            {
                // GetLength runs before the stored value is read, so reading this property can
                // also refresh the cached length; for a valid node the result is "len4Sync", -1
                // when not captured.
                double dLen4Sync = GetLength();
                if (m_PrjNode != null)
                {
                    dLen4Sync = (double)PrjNode.ObjectProperties.GetValueEx("len4Sync", -1.0d);
                }
                return dLen4Sync;
            }
            set
            {
                // As with BendingByXY, a value is written only while sync is on and only when it
                // differs from the current one.
                if (m_PrjNode != null && SyncLength)
                {
                    if (KmUtil.Equ(LengthForSync, value))
                        return;
                    m_PrjNode.ObjectProperties["len4Sync"] = value;
                    m_bNeedUpdateObjects = true;
                    UpdateObjects();
                }
            }
        }
        //  Использовать синхронизацию
        public bool SyncLength
        {
            get
            {
                // Stored under "useSyncLength", false by default.
                bool blockAutoMap = false;
                if (m_PrjNode != null)
                {
                    blockAutoMap = (bool)PrjNode.ObjectProperties.GetValueEx("useSyncLength", false);
                }
                return blockAutoMap;
            }
        }
        public bool SetUseSyncLength(bool value, KmObjectInstance instLengthFrom = null)
        {
            if (m_PrjNode == null)
                return false;
            if (SyncLength == value)
                return true;

            m_PrjNode.ObjectProperties["useSyncLength"] = value;
            // Turning sync on captures the instance's length and the bend point GetBendPoint_lcs
            // gives for that length, then runs a full update; turning it off resets both through
            // ResetLengthForSync.
            if (value)
            {
                if (instLengthFrom == null)
                {
                    List<KmObjectInstance> lstInst = GetInstances(true);
                    // Without a given instance the first one found with bOpenDocs true is used;
                    // with none at all, false is returned.
                    if (lstInst.Count < 1)
                        return false;
                    instLengthFrom = lstInst[0];
                }
                double dLen = instLengthFrom.GetLengthOfThisInstance(false);
                m_PrjNode.ObjectProperties["len4Sync"] = dLen;
                m_PrjNode.ObjectProperties["bend_x_y"] = instLengthFrom.GetBendPoint_lcs(dLen);
                m_bNeedUpdateObjects = true;
                UpdateObjects();
            }
            else
            {
                ResetLengthForSync();
            }
            return true;
        }
        //  Режим указания длины
        public bool IsLinearMeters
        {
            get
            {
                // Linear-metre mode flag stored as "isTotalLen"; in that mode amounts and mass use
                // the total length in metres instead of piece counts.
                bool retVal = false;
                if (m_PrjNode != null)
                {
                    retVal = (bool)PrjNode.ObjectProperties.GetValueEx("isTotalLen", false);
                }
                return retVal;
            }
            set
            {
                if (this.IsLinearMeters == value)
                    return;
                if (m_PrjNode != null)
                {
                    m_PrjNode.ObjectProperties["isTotalLen"] = value;
                    //  При переключении режима убеждаемся что длины расчитаны
                    if (value == false && GetCount() > 1)
                    {
                        // Leaving linear-metre mode with more than one piece needs a per-piece
                        // length; when neither a chosen source instance nor an override exists,
                        // the user is notified and KmPMHelper is asked to get the length from an
                        // object.
                        if (this.IdObjInstGetLengthFrom.IsNull && this.IsLengthOverriden == false)
                        {
                            McContext.ShowNotification(Resources.Strings.GetLengthFromObject);
                            UI.KmPMHelper._GetLegthFromObject(this);
                        }
                    }
                }
            }
        }
        //  Общая длина
        public double TotalLength
        {
            get
            {
                double dRet = 0;
                if (m_PrjNode != null)
                {
                    dRet = (double)PrjNode.ObjectProperties.GetValueEx("totalLen", 0.0d);
                }
                // Stored in millimetres; a value equal to 0 within KmUtil.Equ means not computed
                // and triggers GetTotalLength. The result is in metres: 6000 gives 6.0.
                if (KmUtil.Equ(dRet, 0))
                    dRet = GetTotalLength();
                dRet *= 0.001;
                return dRet;
            }
        }
        //  Тип длины
        public string TypeLength
        {
            get
            {
                // Localized label for the mode; the "isTotalLen" setter compares incoming text
                // with ByRunningMeters to switch modes.
                if (this.IsLinearMeters)
                    return Resources.Strings.ByRunningMeters;
                else
                    return Resources.Strings.BySeparatePosition;
            }
        }
        //  Площадь проката
        public double AreaProfiles
        {
            get
            {
                double dRet = -1;
                if (m_PrjNode == null)
                    return dRet;
                dRet = (double)PrjNode.ObjectProperties.GetValueEx("prflsArea", -1.0d);
                // An absent value reads as -1; values that Util.FLT with KmUtil.dTol finds below
                // zero are recomputed through CalculateArea.
                if (Util.FLT(dRet, 0.0, KmUtil.dTol))
                    dRet = CalculateArea();
                return dRet;
            }
        }

        //  Флаг перенопределения длины
        public bool IsLengthOverriden
        {
            get
            {
                if (m_PrjNode == null)
                    return false;
                // Only a positive "prtlength" is an override; negative cached values and zero are
                // not.
                double dLen = (double)this.PrjNode.ObjectProperties.GetValueEx("prtlength", 0.0d);
                if (dLen <= 0)
                    return false;
                return true;
            }
        }
        //  Флаг перенопределения количества
        public bool IsCountOverriden
        {
            get
            {
                if (m_PrjNode == null)
                    return false;
                // Any "prtcount" of zero or more counts as overridden; ClearCountOverriding writes
                // -1 to undo it.
                int count = (int)PrjNode.ObjectProperties.GetValueEx("prtcount", -1);
                if (count < 0)
                    return false;
                return true;
            }
        }

        //  ID объекта, длина которого использовалась для расчета
        public McObjectId IdActualObjInstLengthIsSetFrom
        {
            // Instance the current length was measured from, as recorded by _CacheLength,
            // accepting McObjectId, Guid or string storage.
            get
            {
                try
                {
                    if (m_PrjNode == null)
                        return McObjectId.Null;
                    object objId = PrjNode.ObjectProperties.GetValueEx("prtActualID4length", McObjectId.Null);
                    if (objId is McObjectId)
                        return (McObjectId)objId;
                    if (objId is System.Guid)
                        return new McObjectId((System.Guid)objId);

                    string strId = "";

                    if (objId is string)
                        strId = (string)objId;
                    // With an empty string or any other stored type, the chosen source instance is
                    // returned if set; otherwise _CacheLength runs to fill the property and it is
                    // read once more. Parse errors end in McObjectId.Null.
                    if (strId.Length == 0)
                    {
                        if (IdObjInstGetLengthFrom.IsNull == false)
                            return IdObjInstGetLengthFrom;
                        _CacheLength(null);
                        objId = PrjNode.ObjectProperties.GetValueEx("prtActualID4length", McObjectId.Null);
                        if (objId is McObjectId)
                            return (McObjectId)objId;
                        if (objId is System.Guid)
                            return new McObjectId((System.Guid)objId);
                        if (objId is string)
                            strId = (string)objId;
                        else
                            strId = "";
                        if (strId.Length == 0)
                            return McObjectId.Null;
                    }
                    return McObjectId.Parse(strId);
                }
                catch
                {
                }
                return McObjectId.Null;
            }
        }
        //  ID объекта, длину которого будет использовать элемент 
        public McObjectId IdObjInstGetLengthFrom
        {
            get
            {
                try
                {
                    if (m_PrjNode == null)
                        return McObjectId.Null;
                    // Chosen length source under "prtid4length", stored as McObjectId, Guid or
                    // string; any other type or a failure gives McObjectId.Null.
                    object objId = m_PrjNode.ObjectProperties.GetValueEx("prtid4length", Guid.Empty);
                    if (objId is McObjectId)
                        return (McObjectId)objId;
                    if (objId is System.Guid)
                        return new McObjectId((System.Guid)objId);

                    if (objId is string)
                        return McObjectId.Parse((string)objId);
                    return McObjectId.Null;
                }
                catch { }
                return McObjectId.Null;
            }
            set
            {
                try
                {
                    if (m_PrjNode == null)
                        return;
                    // An unchanged value skips SetIdObjInstGetLengthFrom and the cache reset it
                    // performs; exceptions are swallowed.
                    if (this.IdObjInstGetLengthFrom == value)
                        return;
                    SetIdObjInstGetLengthFrom(value);
                }
                catch { }
            }
        }
        //  Имя(метка) для кэширования (хранения в свойстве)
        public string GetInfoName()
        {
            String strInfoName = String.Empty;
            try
            {
                // An exception while building gives an empty name.
                BuildInfoName(ref strInfoName);
            }
            catch
            {
            }
            return strInfoName;
        }
        //  Формирует имя(метка) для кэширования (хранения в свойстве)
        public void BuildInfoName(ref string strInfoName)
        {
            // Joins "<PartPosition>: ", the section type symbol, part number, part name and
            // material with spaces through KmUtil.BuildString.
            List<string> list = new List<string>();
            list.Add(this.PartPosition + ": ");
            char secChar = UI.ViewModels.KmObjectWithSectionType_EditDialogViewModel.GetSymbolByCompositeSectionType(this.SectionType);
            list.Add(secChar.ToString());
            list.Add(this.PartNumber);
            list.Add(this.PartDesignation);
            list.Add(this.PartMaterial);
            strInfoName = KmUtil.BuildString(list, " ");
        }

        //  Задает ID объекта, длину которого будет использовать элемент 
        public void SetIdObjInstGetLengthFrom(McObjectId newID)
        {
            if (m_PrjNode == null)
                return;
            // The length before the change is kept to find out whether the new source changes it.
            double dPrevLen = GetLength();
            this.PrjNode.ObjectProperties["prtid4length"] = newID;
            // The old measuring instance and, unless the length is overridden, the cached length
            // are cleared, so the GetLength call below measures from the new source through
            // _CacheLength.
            this.PrjNode.ObjectProperties["prtActualID4length"] = McObjectId.Null;
            if (!this.IsLengthOverriden)
                this.PrjNode.ObjectProperties["prtlength"] = 0.0d;
            //  Проверяем что длина поменялась
            double dCurLen = GetLength();
            // Only a real change in length marks the element modified and makes each bound object
            // update its mass.
            if (!KmUtil.Equ(dPrevLen, dCurLen))
            {
                _SetModified();
                //  Переносим изменение в входимости
                foreach (KmObject kmo in GetBoundObjects(false))
                {
                    kmo.UpdateMass(null);
                }
            }
        }

        //  КМ Метод
        //  Общие
        public bool IsValid
        {
            get
            {
                // True exactly when the constructor accepted the node and Delete has not cleared
                // it.
                if (m_PrjNode == null)
                    return false;
                return true;
            }
        }
        public McPrjNode PrjNode { get { return m_PrjNode; } }
        public KmProject Project
        {
            get
            {
                if (m_PrjNode == null)
                    return null;
                // Resolved from the node on each read.
                return KmProject.ProjectFromNode(m_PrjNode);
            }
        }
        //  Родительская группа
        public KmGroup HostGroup
        {
            get
            {
                if (m_PrjNode == null)
                    return null;
                McPrjNode parent1 = m_PrjNode.Parent; //  "TargetsGroup"
                if (parent1 == null)
                    return null;
                McPrjNode parent2 = parent1.Parent; //  "XXZZ_Group"
                if (parent2 == null)
                    return null;
                // A new KmGroup wrapper over the grandparent node is created on every read.
                return new KmGroup(parent2);
            }
        }

        /// <summary>
        /// Name of the node group holding the bound objects; GetBoundObjects uses the same literal.
        /// </summary>
        public string BoundObjGroupName { get { return "BoundKmObjs"; } }

        public List<string> GetPropsToSyncForMetaObj()
        {
            // Fixed list of six node property keys, built anew on each call.
            List<string> res = new List<string>();
            res.Add("prtnumber");
            res.Add("prtdsgn");
            res.Add("prtmat");
            res.Add("UniqBoE");
            res.Add("prtcount");
            res.Add("prtlength");
            return res;
        }
        /// <summary>
        /// The constructor's checks still apply, so an unsuitable node gives an invalid wrapper.
        /// </summary>
        public IKmGenericMetaObj CreateNewKmMetaObject(McPrjNode prjNode) { return new KmMetaObject(prjNode); }
        //  Удаление
        public bool Delete()
        {
            try
            {
                if (m_PrjNode == null)
                    return false;

                // Bound objects are deleted first, then the node is erased and m_PrjNode cleared,
                // which leaves this wrapper invalid; any exception returns false.
                McPrjNode NodeToDel = this.PrjNode;
                //  Поубиваем того кто на нас ссылался
                foreach (KmObject kmo in GetBoundObjects(false))
                {
                    kmo.Delete();
                }
                NodeToDel.Erase(false);
                m_PrjNode = null;
                return true;
            }
            catch
            {
            }
            return false;
        }
        //  Блокируется ли удаление детали ?
        public bool DeletionProhibited
        {
            get
            {
                bool blockedel = false;
                if (m_PrjNode != null)
                {
                    // Stored under "blockDel", false when absent.
                    blockedel = (bool)PrjNode.ObjectProperties.GetValueEx("blockDel", false);
                }
                return blockedel;
            }
            set
            {
                if (m_PrjNode == null)
                    return;
                m_PrjNode.ObjectProperties["blockDel"] = value;
            }
        }
        public List<IKmGenericObjInst> GetGenericInstances(bool bOpenDocs)
        {
            // The same instances as GetInstances, typed for the generic interface.
            List<IKmGenericObjInst> lst = new List<IKmGenericObjInst>();
            lst.AddRange(this.GetInstances(bOpenDocs));
            return lst;

        }
        //  Возвращает все экземпляры элемента
        public List<KmObjectInstance> GetInstances(bool bOpenDocs)
        {
            List<KmObjectInstance> retLst = new List<KmObjectInstance>();
            try
            {
                // Instances of all bound objects are concatenated; an exception stops the walk and
                // returns what was gathered so far.
                foreach (KmObject kmo in GetBoundObjects(false))
                {
                    List<KmObjectInstance> lst = kmo.GetInstances(bOpenDocs);
                    retLst.AddRange(lst);
                }
            }
            catch { }
            return retLst;
        }

        //  Возвращает все КМ-вставки 
        public List<McInsertionNode> GetInsertions()
        {
            List<McInsertionNode> retLst = new List<McInsertionNode>();
            try
            {
                // Insertions of all bound objects are concatenated, with the same partial result
                // on an exception.
                foreach (KmObject kmo in GetBoundObjects(false))
                {
                    List<McInsertionNode> lst = kmo.GetInsertions();
                    retLst.AddRange(lst);
                }
            }
            catch { }
            return retLst;
        }

        // Все привязанные объекты
        public List<KmObject> GetBoundObjects(bool bSingle)
        {
            // bSingle limits the result to the first bound object.
            return GetBoundObjects(bSingle, false);
        }
        public List<KmObject> GetBoundObjects(bool bSingle, bool bIncludeInSpecOnly)
        {
            List<KmObject> retLst = new List<KmObject>();
            try
            {
                if (m_PrjNode != null)
                {
                    McNodeGroup ng = this.PrjNode.GetGroup("BoundKmObjs");
                    if (ng != null)
                    {
                        foreach (McBasePrjNode PrjNode in ng.Items)
                        {
                            KmObject kmObj = new KmObject(PrjNode.Cast<McPrjNode>());
                            // With bSingle the first item is returned regardless of
                            // bIncludeInSpecOnly; otherwise items are filtered by GetIncludeIncalc
                            // only when bIncludeInSpecOnly is set. A new KmObject wrapper is made
                            // per item, and an exception ends with the list built so far.
                            if (bSingle || bIncludeInSpecOnly == false || kmObj.GetIncludeIncalc())
                            {
                                retLst.Add(kmObj);
                                if (bSingle)
                                    break;
                            }
                        }
                    }
                }
            }
            catch { }
            return retLst;
        }

        public Guid NodeID
        {
            get
            {
                // Guid.Empty for an invalid wrapper.
                if (m_PrjNode == null)
                    return Guid.Empty;
                return (Guid)PrjNode.ID;
            }
        }

        public McObjectId ID
        {
            get
            {
                // McObjectId.Null for an invalid wrapper.
                if (m_PrjNode == null)
                    return McObjectId.Null;
                return PrjNode.ID;
            }
        }

        //  Код параметрического типоразмера
        public string DimTypeID
        {
            get
            {
                // Size code under "prtdtid"; the literal is the default returned when there is no
                // node or no property, and KmProject's DimTypeID helpers parse and rebuild the
                // code.
                string dtId = "0!0+0:0+nil";
                if (m_PrjNode != null)
                {
                    dtId = (string)PrjNode.ObjectProperties.GetValueEx("prtdtid", "0!0+0:0+nil");
                }
                return dtId;
            }
        }
        public bool SetDimTypeID(string newDTID)
        {
            if (m_PrjNode == null)
                return false;
            if (newDTID == null)
                return false;
            // An identical code is accepted with no side effects.
            string prevDtId = DimTypeID;
            if (prevDtId.CompareTo(newDTID) == 0)
                return true;
            // A change marks the element modified and drops both cached library parts, so
            // GetContainedStdItemRef parses the new code on its next call.
            _SetModified();
            m_paramObj = null;
            m_paramObjRef = null;
            m_PrjNode.ObjectProperties["prtdtid"] = newDTID;
            return true;
        }

        private void _SetModified()
        {
            // Raises the pending-update flag, then removes from the host group's transferred-ID
            // map the entries whose value is this node or one of its bound objects.
            m_bNeedUpdateObjects = true;

            McObjectId objId = PrjNode.ID;
            KmGroup kmGroup = this.HostGroup;
            if (kmGroup != null)
            {
                List<McObjectId> idList = new List<McObjectId>();
                idList.Add(objId);
                foreach (KmObject kmo in GetBoundObjects(false))
                {
                    idList.Add(kmo.PrjNode.ID);
                }
                bool changed = false;
                Dictionary<McObjectId, McObjectId> dict = kmGroup.GetTransferredIdsInfo();
                foreach (McObjectId id in idList)
                {
                    foreach (KeyValuePair<McObjectId, McObjectId> pair in dict)
                    {
                        // Only the first matching entry per ID is removed, and the break leaves
                        // the inner loop right after Remove, so the dictionary is not enumerated
                        // after it changed.
                        if (pair.Value == id)
                        {
                            dict.Remove(pair.Key);
                            changed = true;
                            break;
                        }
                    }
                }
                // The map is written back only when something was removed.
                if (changed)
                    kmGroup.SetTransferredIdsInfo(dict);
            }
        }
        /// <summary>The library part of the parametric size (shared from the cache: read it, do not change it), or null.</summary>
        public McParametricObject GetContainedStdItem()
        {
            McParametricObjectRef stdItemRef = GetContainedStdItemRef();
            return stdItemRef == null ? null : stdItemRef.GetParametricObject_ro();
        }

        //  Заготовка, хранимая в параметрическом типоразмере 
        public McParametricObjectRef GetContainedStdItemRef()
        {
            // Parsed lazily from DimTypeID and cached; when parsing leaves null, the next call
            // parses again.
            if (m_paramObjRef == null)
            {
                KmProject.DimTypeID_ParseRef(this.DimTypeID, out m_paramObjRef, -1, false);
            }
            return m_paramObjRef;
        }
        public bool SetContainedStdItemRef(McParametricObjectRef StdComponent)
        {
            if (m_PrjNode == null)
                return false;
            // Replaces entry 0 of the size code; an empty result means the code could not be
            // rebuilt, and nothing changes.
            string newDimTypeId = KmProject.DimTypeID_ReplaceObjRef(DimTypeID, 0, StdComponent);
            if (newDimTypeId.Length == 0)
                return false;
            if (!SetDimTypeID(newDimTypeId))
                return false;
            // Cached after SetDimTypeID, because a changed code makes SetDimTypeID clear both
            // caches.
            m_paramObjRef = StdComponent;
            return true;
        }
        public bool SetContainedStdItem(McParametricObject StdComponent)
        {
            if (m_PrjNode == null)
                return false;
            string newDimTypeId = KmProject.DimTypeID_ReplaceObj(DimTypeID, 0, StdComponent);
            if (newDimTypeId.Length == 0)
                return false;
            if (!SetDimTypeID(newDimTypeId))
                return false;
            // Cached after SetDimTypeID for the same reason; a full UpdateObjects pass writes this
            // object back into the code.
            m_paramObj = StdComponent;
            return true;
        }
        //  Сортамент 
        public string StandardOfMaterial
        {
            get
            {
                string sName = "";
                if (m_PrjNode != null)
                {
                    // Material standard under "m_stndrd", empty when unset.
                    sName = (string)m_PrjNode.ObjectProperties.GetValueEx("m_stndrd", sName);
                }
                return sName;
            }
        }
        //  Задает сортамент. Возвращает успешность операции
        // bNeedUpdateIns - необходимо обновление всех вставок
        public bool SetStdOfMaterial(string newVal, bool bNeedUpdateIns = false)
        {
            if (m_PrjNode == null)
                return false;

            if (newVal == string.Empty)
            {
                // Only the empty string is replaced, by the string parameter McParamManager
                // returns for 22001.
                newVal = McParamManager.GetStringParam(22001);
            }

            m_PrjNode.ObjectProperties["m_stndrd"] = newVal;
            // bNeedUpdateIns queues a full update through _SetModified; otherwise only the node
            // changes.
            if (bNeedUpdateIns)
                _SetModified();
            return true;
        }

        // Тим сечения
        public KmObject.KmCompositeSectionType SectionType
        {
            get
            {
                if (m_PrjNode == null)
                    return KmObject.KmCompositeSectionType.kUndef;
                // The section type is stored as an int in some nodes and as a string in others;
                // both are read, any other type logs a debug message and gives kUndef, and an
                // absent value is parsed from "".
                object prop = this.PrjNode.ObjectProperties.GetValueEx("prtSectionType", "");

                //  если прочитано число, используем как число.
                //   иначе используем как строку
                if (prop != null && prop is int)
                    return (KmObject.KmCompositeSectionType)((int)prop);

                if (prop != null && !(prop is string))
                {
                    KmUtil.DbgErrMsg("Wrong property type");
                    return KmObject.KmCompositeSectionType.kUndef;
                }

                return KmObject.StringToSectionType((string)prop);
            }
        }
        public bool SetSectionType(KmObject.KmCompositeSectionType sectionType)
        {
            if (m_PrjNode == null)
                return false;

            if (this.SectionType == sectionType)
                return true;

            // Preparing first gives the node a value for each schematic parameter of the new type
            // before the change is queued and the type name stored.
            PrepareSchematicProfileParams(sectionType);

            _SetModified();
            this.PrjNode.ObjectProperties["prtSectionType"] = KmObject.SectionTypeToString(sectionType);
            return true;
        }

        // Обновление материалов СМ. Используется как при инициализации при создании, так и при обновлении по шаблону
        public void UpdateMaterialProps(KmObject.KmCompositeSectionType secType)
        {
            // Bent profiles take the first bent-section material, other types the first material
            // for the current standard; an empty list gives null, which SetPartMaterial refuses,
            // leaving the material unchanged.
            List<string> materialsList = new List<string>();
            if (secType == KmObject.KmCompositeSectionType.k1BentProfile)
            {
                materialsList = MaterialStore.BentSectionMaterialsList;
            }
            else
            {
                materialsList = MaterialStore.MaterialListForCurrentStandard;
            }

            string listFirstmaterial = materialsList.FirstOrDefault();

            this.SetPartMaterial(listFirstmaterial);
        }

        public double GetSchematicProfileParam(string sParamSysName, bool bFromMO = true)
        {
            // A null or empty name returns 0 before anything is searched.
            if (sParamSysName == null || sParamSysName.Length == 0)
                return 0;

            double retVal = -1;

            //  У элементов схемы может быть указано свое значение этого параметра профиля
            foreach (KmObject kmo in GetBoundObjects(false))
            {
                //  Проходим по экземплярама. 
                foreach (KmObjectInstance kmoi in kmo.GetInstances(false))
                {
                    //  Проверяем что положительное значение параметра
                    //  Возвращаем его, если положительное, или 0, если отричательное
                    //  В одном сечении схемы может быть только одно значение параметра
                    if (kmoi.PresentType == KmObject.KmPresentType.kSchematic)
                    {
                        // The first positive value from any schematic instance of any bound object
                        // wins over the node's own value.
                        double tempRetVal = kmoi.GetSchematicProfileParamByBounds(sParamSysName);
                        if (Util.FGT(tempRetVal, 0))
                            return tempRetVal;
                    }
                }
            }

            // Otherwise the node's stored value is used when bFromMO is set, -1 when absent; with
            // bFromMO false, or for a null node, the result is -1.
            if (m_PrjNode is McPrjNode && bFromMO)
            {
                //  Положительное -> возвращаем
                //  Отрицательное -> возвращаем ненулевое равное ей на нулевое
                //  Ноль -> возвращаем ноль
                retVal = (double)PrjNode.ObjectProperties.GetValueEx(sParamSysName, retVal);
            }
            return retVal;
        }
        public bool SetSchematicProfileParam(string sParamSysName, double rNewValue)
        {
            // Only parameter names valid for the current section type are accepted.
            if (m_PrjNode == null || sParamSysName == null || sParamSysName.Length == 0)
                return false;
            if (KmObject.GetSchematicParamSysNames(this.SectionType).Contains(sParamSysName) == false)
                return false;
            // The comparison is with the effective value, which may come from an instance, so a
            // value equal to an instance's positive value is not written to the node.
            if (KmUtil.Equ(this.GetSchematicProfileParam(sParamSysName), rNewValue))
                return true;
            // The stored value queues a full update through _SetModified.
            PrjNode.ObjectProperties[sParamSysName] = rNewValue;
            this._SetModified();
            return true;
        }

        private void PrepareSchematicProfileParams(KmObject.KmCompositeSectionType sectionType)
        {
            // For a defined section type, stores its name and writes into the node, for each of
            // its schematic parameters, a positive value found on instances or else -1; bFromMO
            // false keeps the node's older values out of this.
            if (m_PrjNode == null)
                return;
            if (sectionType == KmObject.KmCompositeSectionType.kUndef)
                return;
            this.PrjNode.ObjectProperties["prtSectionType"] = KmObject.SectionTypeToString(sectionType);
            List<string> lst = KmObject.GetSchematicParamSysNames(sectionType);
            if (lst == null)
                return;
            foreach (string schParamSysName in lst)
            {
                double currentVal = this.GetSchematicProfileParam(schParamSysName,false);
                PrjNode.ObjectProperties[schParamSysName] = currentVal; // Заведём значение в МО
            }
        }

        public ICollection<McDynamicProperty> GetProperties(out bool exclusive)
        {
            // exclusive is always true. The first four entries are added without a null check, the
            // others only when GetProperty returns them, and schematic parameters follow the
            // current section type; names such as "Mass", "prtmass", "_pos", "m_stndrd",
            // "isTotalLen" and "useSyncLength" are not listed but GetProperty still answers them.
            exclusive = true;
            List<McDynamicProperty> koll = new List<McDynamicProperty>();
            koll.Add(GetProperty("prtdtid"));
            koll.Add(GetProperty("objType"));
            koll.Add(GetProperty("isColumn"));
            koll.Add(GetProperty("prtSectionType"));

            McDynamicProperty prop = GetProperty("prtpos");
            if (prop != null)
                koll.Add(prop);

            prop = GetProperty("prtnumber");
            if (prop != null)
                koll.Add(prop);

            prop = GetProperty("prtdsgn");
            if (prop != null)
                koll.Add(prop);

            prop = GetProperty("prtmat");
            if (prop != null)
                koll.Add(prop);

            prop = GetProperty("prtcount");
            if (prop != null)
                koll.Add(prop);

            prop = GetProperty("prtlength");
            if (prop != null)
                koll.Add(prop);

            foreach (string sysName in KmObject.GetSchematicParamSysNames(this.SectionType))
            {
                prop = GetProperty(sysName);
                if (prop != null)
                    koll.Add(prop);
            }

            prop = GetProperty("UniqBoE");
            if (prop != null)
                koll.Add(prop);

            return koll;
        }

        //  Свойства
        //  Возвращает свойство с именем или null
        public McDynamicProperty GetProperty(string name_arg)
        {
            if (m_PrjNode == null)
                return null;
            if (name_arg == null)
                return null;

            int iParamNum = -1;
            string name = "";
            // CheckPropNamePrefix splits off a parameter number; a number the size code does not
            // contain turns the whole argument into a plain name, and numbered parameters the code
            // does contain fall through to null.
            KmProp.CheckPropNamePrefix(name_arg, out name, out iParamNum);
            if (iParamNum >= 0 && KmProject.DimTypeID_Contains(DimTypeID, iParamNum) == false)
            {
                //  Указывает на отсутствующий стандартный параметр 
                //  Если хотим видеть параметры, то надо переделать FillProperties, 
                //  но тогда добрый дядя из Мадрида начнет отвечать странно
                iParamNum = -1;
                name = name_arg; // Что-то пришло и надо его обработать вручную
            }

            KmProp kmp = null;

            if (iParamNum < 0)
            {
                switch (name)
                {
                    //  Свойства элементов конструкции
                    case "prflsArea":
                        // Read through AreaProfiles, so a cached area is used when present.
                        kmp = new KmProp(this, name, Resources.Strings.SurfaceAreaSquareMeters, this.AreaProfiles);
                        kmp.SetCategory(Resources.Strings.BOM);
                        kmp.SetBrowsable(1);
                        kmp.SetReadOnly(1);
                        return kmp;
                    case "Mass":
                        StringBuilder strBld = new StringBuilder();
                        strBld.Append(Resources.Strings.ObjPropPartMass);
                        strBld.Append(" ");
                        strBld.Append(Resources.Strings.Units_unit);
                        strBld.Append(", ");
                        strBld.Append(Resources.Strings.Units_kg);

                        //  Для простых элементов 
                        double mass = GetMassOneObj();
                        // This entry shows the mass of one piece, while "prtmass" shows the total
                        // from CalculateMass.
                        kmp = new KmProp(this, -1, "Mass", strBld.ToString(), mass);
                        kmp.SetCategory(Resources.Strings.BOM);
                        return kmp;
                    //  Свойства элементов схемы
                    //  Позиция 
                    case "_pos":
                        kmp = new KmProp(this, -1, name, Resources.Strings.Position, this.AsmPosition);
                        kmp.SetCategory(Resources.Strings.BOM);
                        // "_pos" and "prtpos" get opposite browsable flags, both driven by the
                        // host group's ShowProfilesPosNum.
                        if (this.HostGroup != null && this.HostGroup.ShowProfilesPosNum)
                            kmp.SetBrowsable(1);
                        else
                            kmp.SetBrowsable(-1);
                        kmp.SetReadOnly(-1);
                        return kmp;
                    //  Тип ДТ
                    case "prtdtid":
                        kmp = new KmProp(this, -1, name, null, this.DimTypeID);
                        kmp.SetCategory(Resources.Strings.Requisites);
                        kmp.SetBrowsable(-1);//   Пока что не показываем
                        kmp.SetReadOnly(-1);
                        return kmp;
                    //  Тип КМ элемента
                    case "objType":
                        kmp = new KmProp(this, -1, name, Resources.Strings.ElementType, this.LocalizedObjTypeName);
                        KmProject project = this.Project;
                        if (project != null)
                        {
                            // The choices are the localized names of the "Column" and "Profile"
                            // subtypes of "PartKM".
                            List<string> typesList = project.GetLocalizedObjectTypesNamesByTypeID("PartKM", "Column", false);
                            typesList.AddRange(project.GetLocalizedObjectTypesNamesByTypeID("PartKM", "Profile", false));
                            kmp.SetValues(typesList);
                        }
                        kmp.SetBrowsable(1);
                        kmp.SetReadOnly(-1);
                        kmp.SetCategory(Resources.Strings.BOM);
                        return kmp;
                    case "isColumn":
                        kmp = new KmProp(this, -1, name, null, this.IsColumn);
                        kmp.SetBrowsable(-1);
                        kmp.SetReadOnly(-1);
                        return kmp;
                    //  Тип сечения
                    case "prtSectionType":
                        kmp = new KmProp(this, -1, name, null, KmObject.SectionTypeToString(this.SectionType));
                        kmp.SetCategory(Resources.Strings.Requisites);
                        kmp.SetBrowsable(-1);
                        return kmp;
                    //  Обозначение детали
                    case "prtpos":
                        kmp = new KmProp(this, -1, name, Resources.Strings.ObjPropPartPosition, this.PartPosition);
                        if (this.HostGroup != null && this.HostGroup.ShowProfilesPosNum)
                            kmp.SetBrowsable(-1);
                        else
                            kmp.SetBrowsable(1);

                        kmp.SetCategory(Resources.Strings.BOM);
                        kmp.SetReadOnly(-1);
                        return kmp;
                    //  Номер детали
                    case "prtnumber":
                        kmp = new KmProp(this, -1, name, Resources.Strings.ObjPropPartNumber, this.PartNumber);
                        kmp.SetCategory(Resources.Strings.BOM);
                        kmp.SetReadOnly(1);
                        return kmp;
                    //  Наименование вида детали
                    case "prtdsgn":
                        kmp = new KmProp(this, -1, name, Resources.Strings.ObjPropPartDesignation, this.PartDesignation);
                        kmp.SetCategory(Resources.Strings.BOM);
                        kmp.SetReadOnly(-1);
                        return kmp;
                    //  Марка материала
                    case "prtmat":
                        kmp = new KmProp(this, -1, name, Resources.Strings.Material, this.PartMaterial);
                        kmp.SetCategory(Resources.Strings.Requisites);
                        kmp.SetReadOnly(-1);
                        return kmp;
                    //  Стандарт
                    case "m_stndrd":
                        kmp = new KmProp(this, -1, name, Resources.Strings.MaterialStandard, this.StandardOfMaterial);
                        kmp.SetCategory(Resources.Strings.Requisites);
                        kmp.SetReadOnly(-1);
                        return kmp;
                    //  Длина
                    case "prtlength":
                        // In linear-metre mode this entry shows the total length in metres;
                        // otherwise the per-piece length, labelled as overridden or as taken from
                        // an object.
                        if (this.IsLinearMeters)
                        {
                            kmp = new KmProp(this, -1, name, Resources.Strings.ObjPropLenInBOM + ", " + Resources.Strings.Rf_MP, this.TotalLength);
                            kmp.SetCategory(Resources.Strings.Requisites);
                            kmp.SetReadOnly(-1);
                        }
                        else
                        {
                            StringBuilder sbr = new StringBuilder();
                            sbr.Append(Resources.Strings.ObjPropLenInBOM);
                            if (IsLengthOverriden)
                                sbr.Append(Resources.Strings.Overridden);
                            else
                                sbr.Append(Resources.Strings.FromObject);
                            kmp = new KmProp(this, -1, name, sbr.ToString(), this.GetLength());
                            kmp.SetCategory(Resources.Strings.Requisites);
                            kmp.SetReadOnly(-1);
                        }
                        return kmp;
                    //  Кол-во
                    case "prtcount":
                        string strDisplayName = Resources.Strings.ObjPropCount;
                        if (this.IsLinearMeters)
                            strDisplayName += ", " + Resources.Strings.Rf_MP;
                        // The value is GetCalcAmount, so in linear-metre mode the count entry
                        // shows metres and gets the other read-only flag.
                        kmp = new KmProp(this, -1, name, strDisplayName, this.GetCalcAmount());
                        kmp.SetCategory(Resources.Strings.BOM);
                        kmp.SetReadOnly(this.IsLinearMeters ? 1 : -1);
                        return kmp;
                    //  Масса
                    case "prtmass":
                        StringBuilder massStrBldr = new StringBuilder();
                        massStrBldr.Append(Resources.Strings.PropertyDisplayName_CommonMass);
                        massStrBldr.Append(", ");
                        massStrBldr.Append(Resources.Strings.Units_kg);
                        kmp = new KmProp(this, -1, name, massStrBldr.ToString(), this.CalculateMass());
                        kmp.SetCategory(Resources.Strings.BOM);
                        kmp.SetReadOnly(1);
                        return kmp;
                    //  Уникальность для ВСЕХ видов ведомостей
                    case "UniqBoE":
                        kmp = new KmProp(this, -1, name, Resources.Strings.IncludeInStatement, this.IsUniqForBillOfEls);
                        kmp.SetCategory(Resources.Strings.BOM);
                        kmp.SetReadOnly(-1);
                        return kmp;
                    //  Указание длины
                    case "isTotalLen":
                        // Shown as one of two localized labels; _SetPropertyValue maps
                        // ByRunningMeters back to true and any other text to false.
                        kmp = new KmProp(this, -1, name, Resources.Strings.Consider, this.TypeLength);
                        kmp.SetCategory(Resources.Strings.Requisites);
                        kmp.SetReadOnly(-1);

                        kmp.SetExAttributes(ExAttributesProperties.EDIT);
                        List<string> lst = new List<string>();
                        lst.Add(Resources.Strings.BySeparatePosition);
                        lst.Add(Resources.Strings.ByRunningMeters);
                        kmp.SetValues(lst);
                        return kmp;
                    //  Синхронизация длины с типом свойства 
                    case "useSyncLength":
                        kmp = new KmProp(this, -1, name, Resources.Strings.SyncGeom, this.SyncLength);
                        kmp.SetCategory(Resources.Strings.Requisites);
                        kmp.SetReadOnly(1);
                        return kmp;
                    default:
                        //  Параметры схемы
                        if (KmObject.GetSchematicParamSysNames(this.SectionType).Contains(name))
                        {
                            // Bent profiles localize the base part of a split parameter name;
                            // other types localize the name directly.
                            double val = this.GetSchematicProfileParam(name);
                            string locName = KmObject.GetSchematicParamLocName(name);
                            if (this.SectionType == KmObject.KmCompositeSectionType.k1BentProfile)
                            {
                                string subName;
                                locName = KmObject.GetBentProfileSplitName(name, out subName);
                                locName = KmObject.GetSchematicParamLocName(locName);
                            }
                            kmp = new KmProp(this, -1, name, locName, val);
                            return kmp;
                        }
                        break;
                }

            }
            // Unknown names and numbered parameters give null.
            return null;
        }

        //  Не использовать напрямую!!!
        //  Используется для изменения дескриптора
        public bool SetPropertyValue(string propName, object value, ref object extStoredVal)
        {
            // Any exception from the setters becomes false.
            bool retVal = false;
            try
            {
                retVal = _SetPropertyValue(propName, value, ref extStoredVal);
            }
            catch
            {
                retVal = false;
            }
            return retVal;
        }

        public bool _SetPropertyValue(string name_arg, object value, ref object extStoredVal)
        {
            try
            {
                // On success extStoredVal receives the accepted value, except for "m_stndrd",
                // where it receives the stored standard after empty-string substitution; on
                // failure it is left as it was.
                if (m_PrjNode == null)
                    return false;
                if (name_arg == null)
                    return false;

                int iParamNum = -1;
                string name = "";
                KmProp.CheckPropNamePrefix(name_arg, out name, out iParamNum);
                // Same name splitting as GetProperty; numbered parameters present in the size code
                // are not handled and give false.
                if (iParamNum >= 0 && KmProject.DimTypeID_Contains(DimTypeID, iParamNum) == false)
                {
                    //  Указывает на отсутствующий стандартный параметр 
                    //  Если хотим видеть параметры, то надо переделать FillProperties, 
                    //  но тогда добрый дядя из Мадрида начнет отвечать странно
                    iParamNum = -1;
                    name = name_arg; // Что-то пришло и надо его обработать вручную
                }

                if (iParamNum < 0)
                {
                    switch (name)
                    {
                        case "_pos":
                            // Convert calls throw on unconvertible input, and the outer catch
                            // turns that into false.
                            if (SetAsmPosition(Convert.ToInt32(value)) == false)
                                return false;
                            extStoredVal = value;
                            return true;
                        case "prtdtid":
                            if (SetDimTypeID(Convert.ToString(value)) == false)
                                return false;
                            extStoredVal = value;
                            return true;
                        case "objType":
                            if (SetObjectType(Convert.ToString(value)) == false)
                                return false;
                            extStoredVal = value;
                            return true;
                        case "isColumn":
                            if (SetIsColumn(Convert.ToBoolean(value)) == false)
                                return false;
                            extStoredVal = value;
                            return true;
                        case "prtSectionType":
                            KmObject.KmCompositeSectionType tmpSecType = KmObject.ObjectToSectionType(value);
                            if (tmpSecType == KmObject.KmCompositeSectionType.kUndef)
                                return false;
                            if (SetSectionType(tmpSecType) == false)
                                return false;
                            extStoredVal = value;
                            return true;
                        //  
                        case "UniqBoE":
                            if (SetIsUniqForBillOfEls(Convert.ToBoolean(value)) == false)
                                return false;
                            extStoredVal = value;
                            return true;
                        case "prtpos":
                            if (SetPartPosition(Convert.ToString(value)) == false)
                                return false;
                            extStoredVal = value;
                            return true;
                        case "prtnumber":
                            if (SetPartNumber(Convert.ToString(value)) == false)
                                return false;
                            extStoredVal = value;
                            return true;
                        case "prtdsgn":
                            if (SetPartDesignation(Convert.ToString(value)) == false)
                                return false;
                            extStoredVal = value;
                            return true;
                        case "prtmat":
                            if (SetPartMaterial(Convert.ToString(value)) == false)
                                return false;
                            extStoredVal = value;
                            return true;
                        case "m_stndrd":
                            if (!(value is string))
                                return false;
                            if (SetStdOfMaterial(Convert.ToString(value), true) == false)
                                return false;
                            extStoredVal = this.StandardOfMaterial;
                            return true;
                        case "prtcount":
                            // In linear-metre mode the count entry edits the total length in
                            // metres.
                            if (IsLinearMeters)
                            {
                                if (SetTotalLength(Convert.ToDouble(value)) == false)
                                    return false;
                            }
                            else if (SetCount(Convert.ToInt32(value)) == false)
                                return false;
                            extStoredVal = value;
                            return true;
                        case "prtlength":
                            // In linear-metre mode an edited length sets the total and spreads it
                            // over the pieces; otherwise it sets the per-piece override and the
                            // total from it.
                            if (IsLinearMeters)
                            {
                                if (SetTotalLength(Convert.ToDouble(value), true) == false)
                                    return false;
                            }
                            else if (SetLength(Convert.ToDouble(value), true) == false)
                                return false;
                            extStoredVal = value;
                            return true;
                        case "isTotalLen":
                            if (Convert.ToString(value) == Resources.Strings.ByRunningMeters)
                                this.IsLinearMeters = true;
                            else
                                this.IsLinearMeters = false;
                            extStoredVal = value;
                            return true;
                        case "useSyncLength":
                            // The value is cast, not converted, so anything but a boxed bool fails
                            // through the catch.
                            if (SetUseSyncLength((bool)value, null) == false)
                                return false;
                            extStoredVal = value;
                            return true;
                        // Any other name is treated as a schematic parameter; names not valid for
                        // the current section type are refused by SetSchematicProfileParam.
                        default:
                            //  Параметры схемы
                            if (this.SetSchematicProfileParam(name, Convert.ToDouble(value)) == false)
                                return false;
                            extStoredVal = value;
                            return true;
                    }
                }
            }
            catch { }
            return false;
        }

        //  Требует ли обновления
        public bool RequiresUupdate { get { return m_bNeedUpdateObjects; } }
        //  Обновление всех объектов
        public bool UpdateObjects(IKmGenericObj obj)
        {
            // Updates just one bound object; anything that is not a KmObject gives false.
            return _UpdateObject(obj as KmObject);
        }
        public bool UpdateObjects()
        {
            // Regenerate is the default update kind.
            return UpdateObjects(KmGenericObjects.TypeObjUpdate.Regenerate);
        }

        public void TryModifyAllObjs()
        {
            // Refreshes instances in place when no full update is pending.
            UpdateObjects(KmGenericObjects.TypeObjUpdate.TryModify);
        }
        public bool UpdateObjects(KmGenericObjects.TypeObjUpdate typeUpd)
        {
            // With no pending change, instances are only refreshed: Regenerate sends each a
            // Rebuild event, TryModify adds change flag 256 to its entity and calls TryModify;
            // either way true is returned.
            if (m_bNeedUpdateObjects == false)
            {
                if (typeUpd == KmGenericObjects.TypeObjUpdate.Regenerate)
                {
                    foreach (KmObjectInstance kmoi in GetInstances(false))
                    {
                        kmoi.OnEvent(McEntity.Events.Rebuild, null);
                    }
                }
                else if (typeUpd == KmGenericObjects.TypeObjUpdate.TryModify)
                {
                    foreach (KmObjectInstance kmoi in GetInstances(false))
                    {
                        kmoi.DbEntity.AddChangesFlags(256u);
                        kmoi.TryModify(false);
                    }
                }
                return true;
            }

            // With a pending change the flag is cleared first, the cached library parts are
            // written back through SetContainedStdItem and SetContainedStdItemRef, and each bound
            // object is updated; this path returns false even when it succeeds.
            m_bNeedUpdateObjects = false;
            if (m_paramObj != null)
                SetContainedStdItem(m_paramObj);
            if (m_paramObjRef != null)
                SetContainedStdItemRef(m_paramObjRef);

            try
            {
                foreach (KmObject kmo in GetBoundObjects(false))
                {
                    _UpdateObject(kmo);
                }
            }
            catch { }
            return false;
        }
        //  KM Metod
        //  Обновление объекта
        private bool _UpdateObject(KmObject kmo)
        {
            try
            {
                // Walks every object node of every insertion of kmo. When sync is on, each
                // KmObjectInstance syncs its length first; then
                // KmProjAdapter.CopyPropsKm_allWoExcluded copies this node's properties to the
                // object node, and the entity is refreshed only when the returned count is
                // positive.
                if (m_PrjNode == null || null == kmo)
                    return false;
                List<McInsertionNode> lstIns = kmo.GetInsertions();
                if (lstIns == null)
                    return false;
                int iCountCopied = 0;
                foreach (McInsertionNode ins in lstIns)
                {
                    List<McObjNode> lst = ins.GetObjects();
                    if (lst != null)
                    {
                        for (int j = 0; j < lst.Count; j++)
                        {
                            McObjNode obj = lst[j];
                            McDbEntity dbEntGeomObj = obj.GetObject(false);
                            if (this.SyncLength && dbEntGeomObj != null)
                            {
                                KmObjectInstance kmoi = dbEntGeomObj.Entity as KmObjectInstance;
                                if (kmoi != null)
                                {
                                    kmoi.SyncLength();
                                }
                            }
                            int iCnt = KmProjAdapter.CopyPropsKm_allWoExcluded(this.PrjNode, obj, true);
                            if (iCnt > 0)
                            {
                                iCountCopied += iCnt;
                                if (dbEntGeomObj != null)
                                    obj.UpdateObject(dbEntGeomObj, false);
                            }
                        }
                    }
                }
                return true;
            }
            catch
            {
            }
            return false;
        }
        public bool UpdateByTemplate(IKmGenericObjInst objInst, bool bUpdateAllReferences)
        {
            // Only KmObjectInstance templates are handled; others give false.
            if (objInst as KmObjectInstance != null)
            {
                KmObjectInstance kmoi = objInst as KmObjectInstance;
                return UpdateByTemplate(kmoi, bUpdateAllReferences);
            }
            return false;
        }
        public bool UpdateByTemplate(KmObjectInstance objInst, bool bUpdateAllReferences)
        {
            try
            {
                // Takes properties from a template instance: pending entity changes are flushed
                // and its project node is updated from the entity before copying.
                if (m_PrjNode == null || null == objInst)
                    return false;

                McObjNode PrjNodeOfRef = objInst.DbEntity.ProjectNode; //  INSERT-узел блока описания элемента
                if (objInst.DbEntity.IsModified)
                    objInst.DbEntity.Update();

                bool ForceUpdate = false;
                // When the value 4 is set in UpdateStatusInQueue, the node update is forced.
                if ((objInst.DbEntity.UpdateStatusInQueue & 4u) != 0u)
                    ForceUpdate = true;

                if (PrjNodeOfRef.UpdateNode(objInst.DbEntity, ForceUpdate) == false)
                    return false;

                // Only these six keys are copied from the template's node into this node.
                List<string> propsToCopy = new List<string>();
                propsToCopy.Add("prtdtid");
                propsToCopy.Add("prtSectionType");
                propsToCopy.Add("isColumn");

                propsToCopy.Add("hClrnc");
                propsToCopy.Add("vClrnc");
                propsToCopy.Add("m_stndrd");

                int iCopyCount = KmProjAdapter.CopyProps_Specific(PrjNodeOfRef, this.PrjNode, propsToCopy);

                // When anything was copied the element is marked modified; with
                // bUpdateAllReferences, IsUpdateByTemplateObj is raised around a full update, the
                // specification auto-update session is reset, LockObjToNodePropsTransfer is called
                // for the template's ID and all objects are updated.
                if (iCopyCount > 0)
                {
                    _SetModified();
                    
                    if (bUpdateAllReferences)
                    {
                        IsUpdateByTemplateObj = true;
                        this.UpdateObjects();
                        RfSpecificationTable.ResetSessionForAutoUpdate();
                        McProjectManager.LockObjToNodePropsTransfer(objInst.ID);
                        McObjectManager.UpdateAll();
                    }
                }

                // The flag is cleared after the update block, and also on the exception path
                // below.
                IsUpdateByTemplateObj = false;

                // Schematic parameters are prepared for the template's section type even when
                // nothing was copied.
                this.PrepareSchematicProfileParams(objInst.SectionType);

                return true;
            }
            catch
            {
            }
            IsUpdateByTemplateObj = false;
            return false;
        }

        #region Privates
        /// <summary>
        /// Static, so it is shared by every wrapper; this class raises it only while
        /// UpdateByTemplate updates all references.
        /// </summary>
        public static bool IsUpdateByTemplateObj = false;

        /// <summary>
        /// The wrapped node; null means invalid, either from the constructor's checks or after
        /// Delete.
        /// </summary>
        private McPrjNode m_PrjNode;
        /// <summary>
        /// Pending full update, raised by _SetModified and the sync setters and cleared by
        /// UpdateObjects.
        /// </summary>
        private bool m_bNeedUpdateObjects = false;
        /// <summary>
        /// Library part cached by SetContainedStdItem and written back by a full UpdateObjects
        /// pass; cleared when the size code changes.
        /// </summary>
        private McParametricObject m_paramObj = null;
        /// <summary>
        /// Reference form cached by GetContainedStdItemRef or SetContainedStdItemRef; cleared
        /// together with m_paramObj.
        /// </summary>
        private McParametricObjectRef m_paramObjRef = null;
        #endregion
    }

}
