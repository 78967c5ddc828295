using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Projects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Reflection;
using System.Text;
using McKM.Resources;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Geometry;

namespace McKM
{
    /// <summary>
    /// Класс для работы с метаэлементом свай (аналогом спецификационного элемента).
    /// </summary>
    public class KmMetaPile : IMcDynamicProperties, IKmGenericMetaObj
    {
        #region members   
        protected McPrjNode m_McPrjNode = null;
        /// <summary>
        /// Флаг, устанавливается всегда, когда метаэлемент сваи изменяется. 
        /// При сохранении данных флаг сбрасывается.
        /// </summary>
        private bool m_bNeedUpdateObjects = false; 
        /// <summary>
        /// флаг, определяющий, что выполняется процедура синхронизации в OBD
        /// </summary>
        public static bool IsUpdateByTemplatePile = false;
        #endregion

        #region constructors
        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="prjNode"></param>
        public KmMetaPile(McPrjNode prjNode)
        {
            // The node is dropped unless it belongs to a KmProject and is named "metapile". Every
            // member then treats m_McPrjNode == null as "no object" and returns a default value.
            if (prjNode != null && KmProject.ProjectFromNode(prjNode) == null)
                prjNode = null;
            if (prjNode != null && prjNode.Name != "metapile")
                prjNode = null;

            m_McPrjNode = prjNode;
        }
        #endregion

        #region comparison
        /// <summary>
        /// Переопределяет ссылочное сравнение. 
        /// Фактически возвращает True, если m_McPrjNode равны.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            KmMetaPile mp = obj as KmMetaPile;
            if (mp == null)
                return false;

            McPrjNode ppn1 = this.m_McPrjNode;
            McPrjNode ppn2 = mp.m_McPrjNode;

            if (ppn1 == null && ppn2 == null)
                return true;
            if (ppn1 == null || ppn2 == null)
                return false;

            // Two wrappers are equal when they share a node ID, even if they are separate
            // instances. Two wrappers without a node are also equal.
            return (ppn1.ID.Equals(ppn2.ID));
        }
        /// <summary>
        /// Переопределяет ссылочное сравнение.
        /// </summary>
        /// <param name="obj1"></param>
        /// <param name="obj2"></param>
        /// <returns></returns>
        public static bool operator ==(KmMetaPile obj1, KmMetaPile obj2)
        {
            // The casts to object avoid recursing into this overloaded operator when checking for
            // null.
            if ((object)obj1 == null && (object)obj2 == null)
                return true;
            if ((object)obj1 == null && (object)obj2 != null)
                return false;
            if ((object)obj1 != null && (object)obj2 == null)
                return false;
            return obj1.Equals(obj2);
        }
        /// <summary>
        /// Переопределяет ссылочное сравнение.
        /// </summary>
        /// <param name="obj1"></param>
        /// <param name="obj2"></param>
        /// <returns></returns>
        public static bool operator !=(KmMetaPile obj1, KmMetaPile obj2)
        {
            return !(obj1 == obj2);
        }
        /// <summary>
        /// Переопределяет хеш-код.
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // All wrappers without a node hash to Guid.Empty's hash. This matches Equals, which
            // treats them as equal.
            Guid gg = Guid.Empty;
            McPrjNode ppn = this.PrjNode;
            if (ppn != null)
                gg = (Guid)ppn.ID;
            return gg.GetHashCode();
        }
        #endregion

        /// <summary>
        /// Возвращает объект метаэлемента cваи - проектный узел.
        /// </summary>
        public McPrjNode PrjNode
        {
            get
            {
                return this.m_McPrjNode;
            }
        }

        /// <summary>
        /// Возвращает объект KmProject - проекционный проект.
        /// </summary>
        public KmProject Project
        {
            get
            {
                return KmProject.ProjectFromNode(m_McPrjNode);
            }
        }

        /// <summary>
        /// Возвращает True, если метаэлемент необходимо помечать номером позиции.
        /// </summary>
        public bool ShowPositionNum
        {
            get
            {
                try
                {
                    if(m_McPrjNode == null)
                        return false;
                    return (bool)m_McPrjNode.ObjectProperties.GetValueEx("showPnNm", false);
                }
                catch { }
                return false;
            }
        }
        /// <summary>
        /// Устанавливает флаг необходимости пометки метаэлемента номером позиции.
        /// </summary>
        /// <param name="bNewVal"></param>
        /// <returns></returns>
        private bool SetShowPositionNum(bool bNewVal)
        {
            if(m_McPrjNode == null)
                return false;
            if (ShowPositionNum == bNewVal)
                return true;
            m_McPrjNode.ObjectProperties["showPnNm"] = bNewVal;
            return true;
        }

        /// <summary>
        /// Осуществляет поиск и возвращает группу, которая содержит метаэлемент сваи.
        /// </summary>
        public KmGroup HostGroup
        {
            get
            {
                try
                {
                    if (m_McPrjNode == null)
                        return null;
                    // The owning group sits two levels above the metaelement node. A missing
                    // parent throws, and the exception is turned into null.
                    return new KmGroup(m_McPrjNode.Parent.Parent);
                }
                catch { }
                return null;
            }
        }

        /// <summary>
        /// Возвращает идентификатор метаэлемента сваи - Guid.
        /// </summary>
        public Guid NodeID
        {
            get
            {
                if (m_McPrjNode == null)
                    return Guid.Empty;
                return (Guid)m_McPrjNode.ID;
            }
        }

        /// <summary>
        /// Возвращает True, если метаэлемент является металлической сваей.
        /// </summary>
        public bool IsMetalPile
        {
            get
            {
                // The kind of pile is taken from the first instance of the first bound pile only.
                // With no piles or no instances, the metaelement is not treated as metal.
                List<KmPile> lst = GetBoundPiles(true);
                if (lst.Count > 0)
                {
                    KmPileInst pileInst = lst[0].GetFirstInstance(true);
                    if (pileInst != null)
                        return (pileInst.CurrPileType == KmPileInst.PileType.Metal);
                }
                return false;
            }
        }

        /// <summary>
        /// Возвращает обозначение элемента.
        /// </summary>
        public string Designation
        {
            get
            {
                string sRes = "";
                if (m_McPrjNode != null)
                    sRes = (string)PrjNode.ObjectProperties.GetValueEx("peDesign", "");
                return sRes;
            }
        }

        /// <summary>
        /// Возвращает обозначение стандартного издели.
        /// </summary>
        public string Standard
        {
            get
            {
                string sRes = "";
                if (m_McPrjNode != null)
                    sRes = (string)PrjNode.ObjectProperties.GetValueEx("pe_SD", "");
                return sRes;
            }
        }

        /// <summary>
        /// Возвращает наименование элемента.
        /// </summary>
        public string Description
        {
            get
            {
                string sRes = "";
                if (m_McPrjNode != null)
                    sRes = (string)PrjNode.ObjectProperties.GetValueEx("peDescr", "");
                return sRes;
            }
        }

        /// <summary>
        /// Устанавливает строковое свойство метаэлемента. Если значение равно пустой строке, то
        /// устанавливается значение по умолчанию.
        /// </summary>
        /// <param name="propName"></param>
        /// <param name="newValue"></param>
        /// <param name="bUpdatePiles"></param>
        /// <returns></returns>
        public object SetNewStrValue(string propName, string newValue, bool bUpdatePiles)
        {
            if (m_McPrjNode == null || newValue == null)
                return newValue;
            if (string.IsNullOrEmpty(propName))
                return newValue;

            // An empty string means "reset to the default". The value is then taken from the first
            // pile instance. With no instances the method returns null and writes nothing.
            if (newValue == string.Empty)
            {
                List<KmPileInst> lst = GetInstances(false);
                if (lst == null || lst.Count == 0 || lst[0] == null)
                    return null;
                // Only peDescr, peDesign and pe_M have defaults. Any other property name stores
                // the empty string as it is.
                if (propName.Equals("peDescr"))
                    newValue = lst[0].PileDescription;
                else if (propName.Equals("peDesign"))
                    newValue = lst[0].PileDesignation;
                else if (propName.Equals("pe_M"))
                    newValue = lst[0].PileMaterial;
            }

            // The need-update flag is raised before writing, so the later UpdatePiles does the
            // full property copy.
            m_bNeedUpdateObjects = true;
            m_McPrjNode.ObjectProperties[propName] = newValue;
            if (bUpdatePiles)
                UpdatePiles(KmGenericObjects.TypeObjUpdate.None, false);
            return newValue;
        }

        /// <summary>
        /// Возвращает материал сваи (обычно значение берется из дочерней сваи).
        /// </summary>
        public string Material
        {
            get
            {
                string sRes = "";
                if (m_McPrjNode != null)
                    sRes = (string)PrjNode.ObjectProperties.GetValueEx("pe_M", "");
                return sRes;
            }
        }

        /// <summary>
        /// Возвращает длину сваи (обычно значение берется из дочерней сваи).
        /// </summary>
        public double PileLength
        {
            get
            {
                double dRes = 0;
                if (m_McPrjNode != null)
                    dRes = (double)PrjNode.ObjectProperties.GetValueEx("pe_Len", 0.0);
                return dRes;
            }
        }

        /// <summary>
        /// Возвращает локализированный тип объекта.
        /// </summary>
        public string LocalizedObjTypeName
        {
            get
            {
                KmProject prj = Project;
                if (prj == null)
                    return "";
                return prj.GetLocalizedObjectTypeByObjTypeID(ObjectTypeID, false);
            }
        }

        /// <summary>
        /// Возвращает объект свойственный конкретному проекту (конкретный идентификатор).
        /// </summary>
        public string ObjectTypeID
        {
            get
            {
                string sRes = "";
                if (m_McPrjNode != null)
                    sRes = (string)PrjNode.ObjectProperties.GetValueEx("objType", "");
                return sRes;
            }
        }

        /// <summary>
        /// Возвращает обобщенный тип объекта.
        /// Заменить это значение, нельзя.
        /// </summary>
        public string BaseTypeID
        {
            get
            {
                return "PartKM";
            }
        }

        /// <summary>
        /// Устанавливает новый локлизациооный тип объекта, при этом меняется также и соответствующий 
        /// языконезавивимый ObjectTypeID. Кроме того происходит смена текущей приставки марки МК.
        /// Попытка смены типа на тот же вызывает возврат True без реальной смены. 
        /// </summary>
        /// <param name="strNewType"></param>
        /// <returns></returns>
        public bool SetObjectType(string strNewType)
        {
            if (m_McPrjNode == null)
                return false;
            if (string.IsNullOrEmpty(strNewType))
                return false;
            // Project is not null-checked here. A node outside a project was already dropped by
            // the constructor, so m_McPrjNode != null implies that a project exists.
            if (!Project.HasObjectTypeByLocalizedName(strNewType))
                return false;
            // Choosing the current type again is a no-op and keeps the existing position.
            if (LocalizedObjTypeName == strNewType)
                return true;

            string objType = ObjectTypeID;
            string subType = Project.GetSubTypeIDByLocalisedObjNameType(strNewType);
            PrjNode.ObjectProperties["objType"] = subType;

            // Теперь необходимо изменить номер позиции.
            KmGroup grp = HostGroup;
            KmProject prj = Project;
            if (grp != null && prj != null)
            {
                List<int> lst = new List<int>();
                List<IKmGenericMetaObj> lstMetaObjs = grp.GetContainingKmMetaObjects(
                    "metapiles",
                    "metapile",
                    subType);

                // This element is removed before collecting numbers, so its own old number does
                // not block reuse. The new mark is the type's prefix plus the lowest free number
                // among siblings of the new subtype.
                lstMetaObjs.Remove(this);
                lst = new List<int>();
                foreach (IKmGenericMetaObj mpile in lstMetaObjs)
                    lst.Add(mpile.PartPositionNumber);
                int pos = KmUtil.FindMinFreePosNumber(lst);
                string strPrex = prj.GetPrefixByObjectTypeID(subType);
                string strPos = strPrex + pos.ToString();
                m_McPrjNode.ObjectProperties["prtpos"] = strPos;
            }

            TryModifyAllObjs();

            return true;
        }

        #region FrostResist / WaterResist
        /// <summary>
        /// Возвращает или задает морозостойкость.
        /// </summary>
        public string FrostResist
        {
            get
            {
                // The "F100" default applies only when there is no node. A node without the
                // property yields an empty string.
                string sRes = "F100";
                if (m_McPrjNode != null)
                    sRes = (string)PrjNode.ObjectProperties.GetValueEx("frostRes", "");
                return sRes;
            }
        }
        /// <summary>
        /// Задает морозостойкость.
        /// </summary>
        /// <param name="strNewVal"></param>
        /// <returns></returns>
        public bool SetFrostResist(string strNewVal)
        {
            if (m_McPrjNode == null || strNewVal == null)
                return false;
            if (FrostResist == strNewVal)
                return true;
            // An empty value falls back to "F100", but only after the equality check. So if the
            // stored value is already empty, setting empty keeps it empty.
            if (string.IsNullOrEmpty(strNewVal))
                strNewVal = "F100";
            m_McPrjNode.ObjectProperties["frostRes"] = strNewVal;
            return true;
        }
        /// <summary>
        /// Возвращает водонепроницаемость.
        /// </summary>
        public string WaterResist
        {
            get
            {
                // As with frost resistance, "W2" is returned only when there is no node. A node
                // without the property yields an empty string.
                string sRes = "W2";
                if (m_McPrjNode != null)
                    sRes = (string)PrjNode.ObjectProperties.GetValueEx("waterRes", "");
                return sRes;
            }
        }
        /// <summary>
        /// Задает водонепроницаемость.
        /// </summary>
        /// <param name="strNewVal"></param>
        /// <returns></returns>
        public bool SetWaterResist(string strNewVal)
        {
            if (m_McPrjNode == null || strNewVal == null)
                return false;
            if (WaterResist == strNewVal)
                return true;
            // An empty value falls back to "W2", again after the equality check.
            if (string.IsNullOrEmpty(strNewVal))
                strNewVal = "W2";
            m_McPrjNode.ObjectProperties["waterRes"] = strNewVal;
            return true;
        }
        /// <summary>
        /// Возвращает имя группы связанных свай.
        /// </summary>
        public string BoundObjGroupName
        {
            get { return "BoundPiles"; }
        }
        #endregion

        #region generic functions
        /// <summary>
        /// Собирает и возвращает информацию об имени объекта. Метод обновления свойств родительской группы
        /// вызывает именно этот метод для обновления информации об имени спецификационной группы. 
        /// При неудачной попытке вернет пустую строку.
        /// </summary>
        /// <returns></returns>
        public string GetInfoName()
        {
            string sResInfo = string.Empty; 
            // Any exception from the property reads leaves the result empty instead of propagating
            // to the group update.
            try { BuildInfoName(ref sResInfo); }
            catch { }
            return sResInfo;
        }

        /// <summary>
        /// Гарантированно обновляет информацию об имени объекта. Обычно выполняется по вызову метода 
        /// обновления родительской группы (или всегда при сохранении данных).
        /// После этого метод обновления свойств родительской группы можно закрывать.
        /// </summary>
        /// <param name="strInfoName"></param>
        public void BuildInfoName(ref string strInfoName)
        {
            List<string> lstStrs = new List<string>();
            lstStrs.Add(PartPosition + ": ");
            lstStrs.Add(Description);
            lstStrs.Add(Standard);
            strInfoName = KmUtil.BuildString(lstStrs, " ");
        }

        /// <summary>
        /// Метод нужен для создания новых объектов метаэлемента - не должен нигде искользоваться.
        /// </summary>
        /// <param name="prjNode"></param>
        /// <returns></returns>
        public IKmGenericMetaObj CreateNewKmMetaObject(McPrjNode prjNode)
        {
            return new KmMetaPile(prjNode);
        }

        /// <summary>
        /// Возвращает список свойств, по изменению которых будет происходить обновление вставки Сваи.
        /// </summary>
        public List<string> GetPropsToSyncForMetaObj()
        {
            return KmProjAdapter._getPropsToSyncForMetaPile();
        }

        /// <summary>
        /// Возвращает лежащую на поверхности спецификационную категорию метаэлемента.
        /// </summary>
        /// <param name="subType"></param>
        /// <returns></returns>
        public bool TryGetSubType(out RfElementType.RfTypeData subType)
        {
            return KmMetaObject.TryGetSubType(this, out subType);
        }

        /// <summary>
        /// Обновляет параметры одной вставки Сваи, из всех вставок группы свай.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public bool UpdateObjects(IKmGenericObj obj)
        {
            KmPile kmp = obj as KmPile;
            return _UpdatePile(kmp, true);
        }

        /// <summary>
        /// Полностью стирает объект с чертежа. Удаляет и все дочерние сваи.
        /// </summary>
        /// <returns></returns>
        public bool Delete()
        {
            try
            {
                if (m_McPrjNode == null)
                    return false;
                // Child piles are deleted before the node that owns them is erased. After the
                // erase the wrapper is detached, and later calls see "no object".
                McPrjNode pn2 = PrjNode;
                List<KmPile> lst = GetBoundPiles(false);
                foreach (KmPile kmp in lst)
                    kmp.Delete();
                pn2.Erase(false);
                m_McPrjNode = null;
                return true;
            }
            catch { }
            return false;
        }
        /// <summary>
        /// Устанавливает/возвращает флаг, предотвращающий удаление объекта.
        /// При положительном значении - вставку невозможно удалить.
        /// При отрицательном значении - вставка может быть удалена.
        /// </summary>
        public bool DeletionProhibited
        {
            get
            {
                bool bb = false;
                if (m_McPrjNode != null)
                    bb = (bool)PrjNode.ObjectProperties.GetValueEx("blockDel", false);
                return bb;
            }
            set
            {
                if (m_McPrjNode == null)
                    return;
                m_McPrjNode.ObjectProperties["blockDel"] = value;
            }
        }

        /// <summary>
        /// Возвращает номера всех свай в указанном формате.
        /// </summary>
        /// <returns></returns>
        public string GetAllPilesPositionsInStringFormat()
        {
            StringBuilder sbResult = new StringBuilder();
            List<int> lstNums = GetAllPositions();
            int c = lstNums.Count;
            if (c == 0)
                return " ";
            // Consecutive runs collapse into ranges: sorted positions 1,2,3,5,7,8 give
            // "1-3;5;7-8". An empty list gives a single space, not an empty string.
            int Last = lstNums[0];
            int Now = Last;
            for (int Num = 0; Num < c; Num++)
            {
                int itemIndex = lstNums[Num];
                // bLastOut is true on the final index, so lstNums[Num + 1] is read only when
                // another element exists.
                bool bLastOut = (Num + 1) >= c; // Находится ли Num за последним элементом.
                // Last advances only when the current number directly follows it. A repeated
                // number fails the test and leaves the run open, so duplicates do not split a
                // range.
                if (itemIndex == (Last + 1)) // Чтобы не цеплять элемент, не входящий в List.
                    Last++;
                // A run ends when the next number does not extend it, or when the list runs out.
                if ((bLastOut == false && Last + 1 != lstNums[Num + 1]) || bLastOut)
                {
                    if (Now == Last)
                    {
                        sbResult.Append(Now);
                    }
                    else
                    {
                        sbResult.Append(String.Format("{0}-{1}", Now, Last));
                    }
                    if (bLastOut)
                        break;
                    // The next run starts at the element after the current one, and both ends of
                    // it reset to that value.
                    Now = Last = lstNums[Num + 1];
                    sbResult.Append(";");
                }
            }
            return sbResult.ToString();
        }

        /// <summary>
        /// Возвращает все существующие номера позиций сваи в виде списка.
        /// </summary>
        /// <returns></returns>
        private List<int> GetAllPositions()
        {
            List<KmPileInst> pileInsts = GetInstances(true);
            List<int> lstNums = new List<int>();
            foreach (KmPileInst pileInst in pileInsts)
            {
                lstNums.Add(pileInst.PositionNum);
            }
            lstNums.Sort();
            return lstNums;
        }

        /// <summary>
        /// Возвращает список объектов связанный с метаэлементом сваи, содержащий дочернюю сваю.
        /// bSingle = true - возвращает одновый объект кавязанный с сваей.
        /// Метод не путать с GetGenericInstances.
        /// </summary>
        /// <param name="bSingle"></param>
        /// <returns></returns>
        public List<KmPile> GetBoundPiles(bool bSingle)
        {
            List<KmPile> lst = new List<KmPile>();
            try
            {
                if (m_McPrjNode != null)
                {
                    McNodeGroup node = this.PrjNode.GetGroup("BoundPiles");
                    if (node != null)
                    {
                        foreach(McBasePrjNode prjNode in node.Items)
                        {
                            KmPile kmp = new KmPile(prjNode.Cast<McPrjNode>());
                            lst.Add(kmp);
                            // With bSingle set, only the first pile in the BoundPiles group is
                            // returned. Exceptions give an empty or partial list.
                            if (bSingle) break;
                        }
                    }
                }
            }
            catch { }
            return lst;
        }

        /// <summary>
        /// Возвращает список всех вставок объектов, связанных с метаэлементом сваи.
        /// Не путать с методом GetGenericInstances из-за того, что метаэлемент сваи
        /// соответствует целой группе объектов KmPile.
        /// </summary>
        /// <returns></returns>
        public List<McInsertionNode> GetInsertions()
        {
            List<McInsertionNode> lst = new List<McInsertionNode>();
            try
            {
                List<KmPile> lstPiles = GetBoundPiles(false);
                foreach (KmPile kmp in lstPiles)
                {
                    List<McInsertionNode> lst2 = kmp.GetInsertions(); 
                    lst.AddRange(lst2);
                }
            }
            catch { }
            return lst;
        }

        /// <summary>
        /// Возвращает список экземпляров сваи. Экземпляры хранятся в дочернем объекте группы сваи.
        /// </summary>
        /// <param name="bOpenDocs"></param>
        /// <returns></returns>
        public List<IKmGenericObjInst> GetGenericInstances(bool bOpenDocs)
        {
            List<IKmGenericObjInst> lst = new List<IKmGenericObjInst>();
            lst.AddRange(GetInstances(bOpenDocs));
            return lst;
        }

        /// <summary>
        /// Возвращает список экземпляров сваи. Экземпляры хранятся в дочернем объекте группы сваи.
        /// </summary>
        /// <param name="bOpenDocs"></param>
        /// <returns></returns>
        public List<KmPileInst> GetInstances(bool bOpenDocs)
        {
            List<KmPileInst> lst = new List<KmPileInst>();
            try
            {
                List<KmPile> lstPiles = GetBoundPiles(false);
                foreach (KmPile kmp in lstPiles)
                {
                    List<KmPileInst> lst2 = kmp.GetInstances(bOpenDocs);
                    lst.AddRange(lst2);
                }
            }
            catch { }
            return lst;
        }

        /// <summary>
        /// Обновляет все вставки заданного объекта в соответствии с заданным свойствами 
        /// метаэлемента сваи. Дополнительно, если нужно, обновляет все вставки.
        /// </summary>
        /// <param name="kmp"></param>
        /// <param name="bUpdateObjectImmediately"></param>
        /// <returns></returns>
        private bool _UpdatePile(KmPile kmp, bool bUpdateObjectImmediately)
        {
            try
            {
                if (m_McPrjNode == null || null == kmp || kmp.PrjNode == null)
                    return false;
                // Instances are touched only when CopyProps_Specific reports at least one copied
                // property. If nothing differed, the method returns true without updating
                // anything.
                if (KmProjAdapter.CopyProps_Specific(this.PrjNode, kmp.PrjNode, KmProjAdapter._getPropsToSyncForMetaPile()) > 0)
                {
                    List<McInsertionNode> lst = kmp.GetInsertions();
                    if (lst == null)
                        return false;
                    foreach (McInsertionNode insNode in lst)
                    {
                        List<McObjNode> insLst = insNode.GetObjects();
                        if (insLst != null)
                        {
                            foreach (McObjNode objNode in insLst)
                            {
                                if (bUpdateObjectImmediately)
                                {
                                    McDbEntity mdb = objNode.GetObject(false);
                                    if (mdb != null)
                                    {
                                        // The entity is cast with "as", so kmp2 may be null when
                                        // the entity is not a KmPileInst. It is passed on
                                        // unchanged.
                                        KmPileInst kmp2 = mdb.Entity as KmPileInst;
                                        KmProjAdapter.UpdatePileInstFromNode(objNode, kmp2);
                                    }
                                }
                                else
                                {
                                    // Incrementing _pileSyncProp changes a node property. That
                                    // marks the instance as out of date without opening its
                                    // entity.
                                    int nCount = (int)objNode.ObjectProperties.GetValueEx("_pileSyncProp", 0);
                                    objNode.ObjectProperties["_pileSyncProp"] = ++nCount;
                                }
                            }
                        }
                    }
                }
                return true;
            }
            catch {}
            return false;
        }
        #endregion

        #region specification and count
        public McObjectId ID
        {
            get
            {
                if(m_McPrjNode == null)
                    return Pelvira.McObjectId.Null;
                return m_McPrjNode.ID;
            }
        }

        /// <summary>
        /// Возвращает True, если все сваи метаэлемента - аналоги считаются одной позицией.
        /// </summary>
        public bool IsCountOverriden
        {
            get
            {
                if (m_McPrjNode == null)
                    return false;
                // A stored prtcount of 0 or more overrides the pile-based count. The default of
                // -1, or any negative value, means the count is computed from the piles.
                if ((int)m_McPrjNode.ObjectProperties.GetValueEx("prtcount", -1) < 0)
                    return false;
                return true;
            }
        }

        /// <summary>
        /// Возвращает положение объекта в спецификационной группе. По умолчанию = 0.
        /// В случае изменения номера позиции объекта, спецификация автоматически пересортируется.
        /// При неудачной попытке возвращает 0.
        /// В отличие от свойства PartPositionNumber подымается на один уровень выше, так 
        /// как метаэлемент сваи не имеет родного поля и берет данные из дочерней сваи.
        /// Если нужно записать данные, то приходится вверх по иерархии подниматься на один уровень выше.
        /// </summary>
        public int AsmPosition
        {
            get
            {
                int nRes = 0;
                if (m_McPrjNode != null)
                    nRes = (int)PrjNode.ObjectProperties.GetValueEx(
                        "_pos", 0);
                return nRes;
            }
        }
        /// <summary>
        /// При отрицательном новом значении позиции сваи, ей присваивается позиция по умолчанию - 0 
        /// (при этом она встает в конец спецификации).
        /// </summary>
        /// <param name="iNewPos"></param>
        /// <returns></returns>
        public bool SetAsmPosition(int iNewPos)
        {
            if(m_McPrjNode == null)
                return false;
            if (AsmPosition == iNewPos)
                return true;
            KmGenericObjects.SetPositionInAsm(this, iNewPos);
            return true;
        }

        /// <summary>
        /// Возвращает номер позиции метаэлемента сваи из спецификации в строковом
        /// представлении - как объект.
        /// </summary>
        public string PartPositionWS
        {
            get
            {
                string sRes = "";
                if (m_McPrjNode != null)
                    sRes = (string)PrjNode.ObjectProperties.GetValueEx(
                        "prtpos", "");
                return sRes;
            }
        }

        /// <summary>
        /// Возвращает номер позиции метаэлемента сваи из спецификации в строковом
        /// представлении - как строку (со всеми приставками и положением сваей).
        /// </summary>
        public string PartPosition
        {
            get
            {
                string sPartPositionWS = PartPositionWS;
                string sRes = sPartPositionWS + KmMetaObject.GetSuffix(this);
                return sRes;
            }
        }

        /// <summary>
        /// Возвращает номер позиции метаэлемента сваи из спецификации в числовом
        /// представлении - как целое число.
        /// </summary>
        public int PartPositionNumber
        {
            get
            {
                return KmMetaObject.GetNumberFromPosString(PartPositionWS, this);
            }
        }

        /// <summary>
        /// Возвращает стоку с приставкой свай, например МК.
        /// </summary>
        public string PartPositionPrefix
        {
            get
            {
                KmProject prj = this.Project;
                if (prj != null)
                    return prj.GetPrefixByObjectTypeID(this.ObjectTypeID);
                return "";
            }
        }

        /// <summary>
        /// Получить/установить общее количество сваи (количество всех свай, аналогов).
        /// </summary>
        /// <returns></returns>
        public int GetCount(bool bIncludeInSpecOnly)
        {
            int nRes = 0;
            try
            {
                if (m_McPrjNode != null)
                {
                    if (IsCountOverriden)
                        nRes = (int)m_McPrjNode.ObjectProperties.GetValueEx(
                            "prtcount", 0);
                    else
                    {
                        List<KmPile> lst = GetBoundPiles(false);
                        if (lst != null)
                        {
                            // Without an override, only piles marked for inclusion in the
                            // specification are counted. The other mode counts every bound pile.
                            if (bIncludeInSpecOnly)
                            {
                                foreach (KmPile kmp in lst)
                                {
                                    if (kmp.GetIncludeInSpec())
                                        nRes++;
                                }
                            }
                            else
                                nRes = lst.Count;
                        }
                    }
                }
            }
            catch
            {
                nRes = 0;
            }
            return nRes;
        }

        /// <summary>
        /// Возвращает количество метаэлементов (элементов) сваи в их группе.
        /// </summary>
        /// <returns></returns>
        public int GetCount()
        {
            return GetCount(true);
        }

        #region mass
        /// <summary>
        /// Вычисляет суммарную массу сваи.
        /// </summary>
        /// <returns>Вернет 0, если null.</returns>
        public double CalculateMass()
        {
            return CalculateMass(false);
        }
        /// <summary>
        /// Вычисляет массу сваи. Если bOneObj равно true, то масса вычисляется для одной 
        /// сваи, иначе с учетом их количества в метаэлементе сваи.
        /// </summary>
        /// <param name="bOneObj"></param>
        /// <returns>Вернет 0, если null.</returns>
        public double CalculateMass(bool bOneObj)
        {
            if (PrjNode == null)
                return 0;
            double dblTotalRebar = (double)PrjNode.ObjectProperties.GetValueEx("pe_mass", 0.0);
            if (!bOneObj) // Если установлен флаг, что обрабатывается только один объект
            {
                int count = GetCount();
                // The total mass is the unit mass pe_mass times GetCount(), which honours the
                // override. For example, 125.5 kg × 4 = 502 kg.
                dblTotalRebar *= count;
            }
            return dblTotalRebar;
        }
        #endregion

        /// <summary>
        /// Устанавливает новое количество метаэлементов в их группе.
        /// </summary>
        /// <param name="n"></param>
        /// <returns></returns>
        public bool SetCount(int n)
        {
            // Zero is accepted and becomes an override with a count of 0. Negative values are
            // rejected, so this method cannot clear the override.
            if (m_McPrjNode != null && n >= 0)
            {
                m_McPrjNode.ObjectProperties["prtcount"] = n;
                return true;
            }
            return false;
        }
        #endregion

        #region need update/modify
        /// <summary>
        /// Обновляет все экземпляры вставок сваи в соответствии с экземпляром шаблона.
        /// </summary>
        /// <param name="objInst"></param>
        /// <param name="bUpdateAllReferences"></param>
        /// <returns></returns>
        public bool UpdateByTemplate(IKmGenericObjInst objInst, bool bUpdateAllReferences)
        {
            if (objInst is KmPileInst)
            {
                KmPileInst pileInst = objInst as KmPileInst;
                return UpdateByTemplate(pileInst, bUpdateAllReferences);
            }
            return false;
        }
        /// <summary>
        /// Обновляет все экземпляры вставок сваи в соответствии с экземпляром шаблона.
        /// </summary>
        /// <param name="pileInst"></param>
        /// <param name="bUpdateAllReferences"></param>
        /// <returns></returns>
        public bool UpdateByTemplate(KmPileInst pileInst, bool bUpdateAllReferences)
        {
            try
            {
                if (m_McPrjNode == null || pileInst == null)
                    return false;
                McObjNode objNode = pileInst.DbEntity.ProjectNode;
                if (objNode == null)
                    return false;
                McPrjNode prjNode = objNode.Parent.Parent;

                // Pending edits are pushed to the entity first, so UpdateNode reads the current
                // state of the template instance.
                if (pileInst.DbEntity.IsModified)
                    pileInst.DbEntity.Update();
                // В OBD свойство Object.m_PropFlags не отражает то, что вставка Свая отправлена 
                // в обновление - соответствующий флаг структуры =4.
                bool bNeedCheck = false;
                // Bit 0x4 of the queue status marks an instance already queued for update. Only in
                // that case does UpdateNode check the result.
                if ((pileInst.DbEntity.UpdateStatusInQueue & 0x4) != 0)
                    bNeedCheck = true; // Будем проверять, все ли получилось.
                bool bRes = objNode.UpdateNode(pileInst.DbEntity, bNeedCheck);
                if (!bRes)
                    return false;
                // The copy runs from the template's project node, two levels up from its object
                // node, into this metaelement. This is the opposite direction to _UpdatePile.
                if (KmProjAdapter.CopyProps_Specific(prjNode, this.PrjNode, KmProjAdapter._getPropsToSyncForMetaPile()) > 0)
                {
                    _SetModified();
                    if (bUpdateAllReferences)
                    {
                        // The static flag stays raised while all references regenerate, and it is
                        // cleared on every exit path below. Code that reads it can therefore tell
                        // a template-driven sync apart from an ordinary edit.
                        IsUpdateByTemplatePile = true;
                        // _SetModified has just raised m_bNeedUpdateObjects, so UpdatePiles goes
                        // down the full copy path here instead of the no-change shortcut.
                        this.UpdatePiles(KmGenericObjects.TypeObjUpdate.Regenerate, false);
                        RfSpecificationTable.ResetSessionForAutoUpdate(); // очистка спецификации
                        // The template instance is locked against a transfer of its own properties
                        // back to its node before the global UpdateAll, so the update does not
                        // overwrite its source.
                        McProjectManager.LockObjToNodePropsTransfer(pileInst.ID);
                        McObjectManager.UpdateAll();
                    }
                }
                IsUpdateByTemplatePile = false;
                return true;
            }
            catch { }
            IsUpdateByTemplatePile = false;
            return false;
        }

        /// <summary>
        /// Устанавливает необходимость обновления группы вставок сваи или непосредственно Свай.
        /// </summary>
        private void _SetModified()
        {
            m_bNeedUpdateObjects = true;
            McObjectId ID = PrjNode.ID;
            KmGroup hostGroup = HostGroup;
            if (hostGroup != null)
            {
                List<McObjectId> lst = new List<McObjectId>();
                lst.Add(ID);
                List<KmPile> lstPiles = GetBoundPiles(false);
                foreach (KmPile kmp in lstPiles)
                    lst.Add(kmp.PrjNode.ID);
                bool bTransfer = false;
                // Проверка, не является ли текущий объект 
                // в списке синхронизированных объектов - если является то убрать его оттуда
                // переопределить информацию.
                Dictionary<McObjectId, McObjectId> dctTransferInfo = hostGroup.GetTransferredIdsInfo();
                // Every transfer entry whose value is this metaelement or one of its piles is
                // removed. At most one entry is removed per id because of the break.
                foreach (McObjectId itemID in lst)
                {
                    foreach (KeyValuePair<McObjectId, McObjectId> kvp in dctTransferInfo)
                    {
                        if (kvp.Value == itemID)
                        {
                            // The break right after Remove leaves the enumeration before the
                            // changed dictionary is read again. Without it the foreach would
                            // throw.
                            dctTransferInfo.Remove(kvp.Key);
                            bTransfer = true;
                            break;
                        }
                    }
                }
                // The transfer info is written back only if something was actually removed.
                if (bTransfer)
                    hostGroup.SetTransferredIdsInfo(dctTransferInfo);
            }
        }

        /// <summary>
        /// Пытается обновить все вставки всех дочерних свай.
        /// </summary>
        public void TryModifyAllObjs()
        {
            UpdatePiles(KmGenericObjects.TypeObjUpdate.TryModify, false);
        }

        /// <summary>
        /// Выполняет обновление всех вставок для всех дочерних свай. Операция может быть медленной,
        /// при смене массива MetaPile, вызывать один раз. 
        /// typeUpd определяет режим обновления вставок Сваи.
        /// </summary>
        /// <returns></returns>
        public bool UpdatePiles(KmGenericObjects.TypeObjUpdate typeUpd, bool bUpdateObjectsImmediatelly)
        {
            // When nothing has changed since the last sync, no properties are copied. Instances
            // are only redrawn (None) or flagged and retried (TryModify). Any other mode does
            // nothing here and still reports true.
            if (!m_bNeedUpdateObjects) // Каждое сохранение синхронизирует изменения
            {
                if (typeUpd == KmGenericObjects.TypeObjUpdate.None)
                {
                    List<KmPileInst> lstTOP = GetInstances(false);
                    foreach (KmPileInst pileInst in lstTOP)
                        pileInst.OnEvent(McEntity.Events.Rebuild, null);
                }
                else if (typeUpd == KmGenericObjects.TypeObjUpdate.TryModify)
                {
                    List<KmPileInst> lstTOP = GetInstances(false);
                    foreach (KmPileInst pileInst in lstTOP)
                    {
                        // Flag 0x100 is added before TryModify so the instance is processed even
                        // though its geometry did not change.
                        pileInst.DbEntity.AddChangesFlags(0x100);
                        pileInst.TryModify();
                    }
                }
                return true;
            }

            // The flag is cleared before the copy starts. A failure inside the loop is swallowed
            // and does not set it again, so the same changes are not pushed a second time on the
            // next call.
            m_bNeedUpdateObjects = false;
            try
            {
                List<KmPile> lstPiles = GetBoundPiles(false);
                foreach (KmPile kmp in lstPiles)
                {
                    // Regenerate, or an explicit request, rebuilds each instance right away.
                    // Otherwise only a counter on each object node is bumped, so the sync is
                    // deferred.
                    _UpdatePile(kmp, typeUpd == KmGenericObjects.TypeObjUpdate.Regenerate || bUpdateObjectsImmediatelly);
                }
            }
            catch { }
            // After a full sync this path always returns false, even when every pile updated. Only
            // the early no-change path returns true.
            return false;
        }

        /// <summary>
        /// Обновляет приставки МК в номере позиции в соответствии со строчными приставками.
        /// </summary>
        public void UpdatePartPosPrefix()
        {
            // The mark is rewritten only when the stored prefix differs from the one for the
            // current type. The number part is kept.
            string strPrexPos = KmMetaObject.sGetPrefixByPartPos(this.PartPositionWS);
            string strPrex = this.PartPositionPrefix;
            if (strPrex != strPrexPos)
            {
                this.PrjNode.ObjectProperties["prtpos"] = strPrex + this.PartPositionNumber.ToString();
                TryModifyAllObjs(); // необходимо для обновления подинформации в спецификации
            }
        }
        /// <summary>
        /// Устанавливает номер позиции. Соответсвующая ошибка может быть выдана пользователю не внутри.
        /// Попытка установить номер позиции, которая уже присутвует в группе, вызывает возврат False.
        /// </summary>
        /// <param name="strNewPos"></param>
        /// <returns></returns>
        public bool SetPartPosition(string strNewPos)
        {
            if (m_McPrjNode == null || strNewPos == null || strNewPos.Length == 0)
                return false;
            // A mark is accepted only if it starts with the literal "Св". Any other prefix is
            // rejected before the duplicate check.
            if (!strNewPos.StartsWith("Св"))
                return false;
            int pos = KmMetaObject.GetNumberFromPosString(strNewPos, this);
            KmGroup grpHost = this.HostGroup;
            if (grpHost != null)
            {
                List<IKmGenericMetaObj> lst = grpHost.GetContainingKmMetaObjects(
                    "metapiles",
                    "metapile",
                    this.ObjectTypeID);
                foreach (IKmGenericMetaObj mobj in lst)
                {
                    // A number already used by another metaelement of the same type rejects the
                    // mark. This element is not excluded, so setting its own current number also
                    // returns false.
                    if (mobj.PartPositionNumber == pos)
                        return false;
                }
            }
            this.PrjNode.ObjectProperties["prtpos"] = strNewPos;
            return true;
        }
        #endregion

        #region IMcDynamicProperties Members

        /// <summary>
        /// Возвращает свойства, доступные для редактирования в палитре свойств объекта.
        /// Количество элементов и состав коллекции, а так же текст заголовка и чисто
        /// свойств, могут меняться во время текущего сеанса работы программы.
        /// </summary>
        /// <param name="exclusive"></param>
        /// <returns></returns>
        public ICollection<McDynamicProperty> GetProperties(out bool exclusive)
        {
            exclusive = true;
            List<McDynamicProperty> lst = new List<McDynamicProperty>();
            if (m_McPrjNode != null)
            {
                foreach (McProperty mprop in m_McPrjNode.ObjectProperties)
                {
                    string name = mprop.Name;
                    PilePropertyImpl pipi = null;
                    // The palette list holds only pe_mass, and only if the node stores that
                    // property. The other properties are reachable only by name through
                    // GetProperty.
                    if (name == "pe_mass")
                        pipi = GetProperty("pe_mass") as PilePropertyImpl;
                    if (pipi != null)
                        lst.Add(pipi);
                }
            }
            return lst;
        }
        /// <summary>
        /// Возвращает свойство, реализующее работу динамического свойства 
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public McDynamicProperty GetProperty(string name)
        {
            if (m_McPrjNode != null)
            {
                PilePropertyImpl pipi = null;
                switch (name)
                {
                    case "showPnNm":
                        pipi = new PilePropertyImpl(this, Strings.BOM, name,
                            Strings.ShowPositionNum, ShowPositionNum);
                        // The per-element flag is hidden when the group already shows numbers for
                        // all objects.
                        if (HostGroup != null && HostGroup.ShowAllObjsPosNum)
                            pipi.SetBrowsable(-1);
                        else
                            pipi.SetBrowsable(1);
                        pipi.SetReadOnly(-1);
                        return pipi;
                    case "peDesign":
                        pipi = new PilePropertyImpl(this, Strings.BOM, name,
                            Strings.PileDesignation, Designation);
                        pipi.SetBrowsable(1);
                        pipi.SetReadOnly(-1);
                        return pipi;
                    case "peDescr":
                        pipi = new PilePropertyImpl(this, Strings.BOM, name,
                            Strings.PileDescription, Description);
                        pipi.SetBrowsable(1);
                        pipi.SetReadOnly(-1);
                        return pipi;
                    case "frostRes":
                        pipi = new PilePropertyImpl(this, Strings.PileNameProps,
                            name, Strings.PileFrostRes, FrostResist);
                        pipi.SetBrowsable(1);
                        pipi.SetReadOnly(-1);
                        return pipi;
                    case "waterRes":
                        pipi = new PilePropertyImpl(this, Strings.PileNameProps,
                            name, Strings.PileWaterRes, WaterResist);
                        pipi.SetBrowsable(1);
                        pipi.SetReadOnly(-1);
                        return pipi;
                    case "objType":
                        pipi = new PilePropertyImpl(this, Strings.BOM, name,
                            Strings.ElementType, LocalizedObjTypeName);
                        KmProject prj = Project;
                        if (prj != null)
                        {
                            List<string> lstStrs = prj.GetLocalizedObjectTypesNamesByTypeID(
                                "PartKM", "Pile", false);
                            pipi.SetValues(lstStrs);
                        }
                        pipi.SetBrowsable(-1);
                        pipi.SetReadOnly(-1);
                        return pipi;
                    case "_pos":
                        pipi = new PilePropertyImpl(this, Strings.BOM, name,
                            Strings.Position, AsmPosition);
                        pipi.SetBrowsable(1);
                        pipi.SetReadOnly(-1);
                        return pipi;
                    case "prtpos":
                        pipi = new PilePropertyImpl(this, Strings.BOM,
                              name, Strings.PileMark, PartPosition);
                        // The mark row is hidden whenever numbers are shown, either for the whole
                        // group or for this element.
                        if ((HostGroup != null && HostGroup.ShowAllObjsPosNum)
                            || ShowPositionNum) // пометить номером позиции - инверсия скрытия 
                            pipi.SetBrowsable(-1);
                        else
                            pipi.SetBrowsable(1);
                        pipi.SetReadOnly(-1);
                        return pipi;
                    case "pe_massAll":
                        pipi = new PilePropertyImpl(this, Strings.BOM,
                            name, Strings.AsmOccTotalMass, CalculateMass());
                        pipi.SetBrowsable(1);
                        pipi.SetReadOnly(1);
                        return pipi;
                    case "pe_mass":
                        pipi = new PilePropertyImpl(this, Strings.BOM,
                            name, Strings.UnitWeightKg, CalculateMass(true));
                        pipi.SetBrowsable(1);
                        pipi.SetReadOnly(1);
                        return pipi;
                    case "pe_M":
                        pipi = new PilePropertyImpl(this, Strings.Requisites,
                              name, Strings.PileMaterial, Material);
                        pipi.SetBrowsable(1);
                        pipi.SetReadOnly(-1);
                        return pipi;
                    case "prtcount":
                        pipi = new PilePropertyImpl(this, Strings.BOM,
                              name, Strings.ObjPropCount, GetCount());
                        pipi.SetBrowsable(1);
                        pipi.SetReadOnly(1);
                        return pipi;
                    case "pe_Len":
                        pipi = new PilePropertyImpl(this, Strings.Requisites,
                              name, Strings.PileLength, PileLength);
                        pipi.SetBrowsable(1);
                        pipi.SetReadOnly(1);
                        return pipi;
                }

                // Бежим по всем свойствам, не подпадающим выше
                if(m_McPrjNode.ObjectProperties.GetValueEx(name, null) == null)
                    return null;
                if (m_McPrjNode.ObjectProperties.GetProperty(name) == null)
                    return null;
            }
            return null;
        }

        /// <summary>
        /// Реализует доступ к работе метаэлемента свое. Выполняется во внутренних методах, чтобы сохранить
        /// целостность памяти, иначе резуьтат будет неопределенным. Блокирует уничтожение стека.
        /// </summary>
        /// <param name="propName"></param>
        /// <param name="value"></param>
        /// <param name="extStoredVal"></param>
        /// <returns></returns>
        public bool SetPropertyValue(string propName, object value, ref object extStoredVal)
        {
            bool bRes = false;
            try
            {
                bRes = _SetPropertyValue(propName, value, ref extStoredVal);
            }
            catch
            {
                bRes = false;
            }
            return bRes;
        }
        /// <summary>
        /// Реализует доступ к работе метаэлемента свое. Выполняется во внутренних методах, чтобы сохранить
        /// целостность памяти, иначе резуьтат будет неопределенным. Блокирует уничтожение стека.
        /// </summary>
        /// <param name="propName"></param>
        /// <param name="value"></param>
        /// <param name="extStoredVal"></param>
        /// <returns></returns>
        public bool _SetPropertyValue(string propName, object value, ref object extStoredVal)
        {
            // A null value is rejected for every property, so the palette cannot clear a value to
            // null.
            if (m_McPrjNode == null || propName == null || value == null)
                return false;
            switch (propName)
            {
                case "showPnNm":
                    if (!SetShowPositionNum((bool)value))
                        return false;
                    extStoredVal = value;
                    return true;

                case "peDesign":
                case "peDescr":
                case "pe_M":
                    // The value actually stored, which may be a default taken from a pile, is
                    // reported back, even when it is null.
                    extStoredVal = this.SetNewStrValue(
                        propName, Convert.ToString(value), false);
                    return true;

                case "frostRes":
                    if (!SetFrostResist(Convert.ToString(value)))
                        return false;
                    extStoredVal = value;
                    return true;

                case "waterRes":
                    if (!SetWaterResist(Convert.ToString(value)))
                        return false;
                    extStoredVal = value;
                    return true;

                case "objType":
                    if (!SetObjectType(Convert.ToString(value)))
                        return false;
                    extStoredVal = value;
                    return true;

                case "_pos":
                    if (!SetAsmPosition(Convert.ToInt32(value)))
                        return false;
                    extStoredVal = value;
                    return true;

                case "prtpos":
                    if (!SetPartPosition(Convert.ToString(value)))
                        return false;
                    extStoredVal = value;
                    return true;

                case "prtcount":
                    int newVal = Convert.ToInt32(value);
                    if (!SetCount(newVal))
                        return false;
                    extStoredVal = value;
                    return true;

                // Бежим по всем свойствам, не подпадающим выше
                default:
                    object val = m_McPrjNode.ObjectProperties.GetValueEx(propName, null);
                    // Writing a value equal to the stored one returns false, which reports no
                    // change for the unlisted properties.
                    if (val != null && val.Equals(value))
                        return false;
                    // The flag is raised before UpdatePiles, so the change is copied to every
                    // bound pile.
                    m_bNeedUpdateObjects = true;
                    m_McPrjNode.ObjectProperties[propName] = value;
                    extStoredVal = value;
                    UpdatePiles(KmGenericObjects.TypeObjUpdate.None, false);
                    return true;
            }
        }
        #endregion
    }
}
