/*
 * Models a reinforcement area as a meta-object whose settings live as keyed values in its project
 * node. The settings are split between two rod distributions that store the same settings under
 * keys ending in 1 (horizontal, shown as longitudinal) or 0 (vertical, shown as transverse).
 * Specification bar entries come from each distribution turning the bound objects' cut bars into
 * entries, either grouped by length or summed into one running length. Masses, position ranges and
 * property-grid items are derived from those entries. One shared key list is copied between a
 * placed instance's node and this node (SyncWithObject), and between this node and bound instance
 * nodes (_UpdateObject). For the set-of-rods subtype, changes to position, binding, subtype or
 * calculation mode recount the entries and renumber positions across the host group before its
 * nodes are refreshed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Projects;
using System.Windows.Media.Media3D;
using McKM.Resources;

#region Псевдонимы типов


#endregion


namespace McKM
{
    public class RfMetaArea : RfMetaObject
    {
      #region Конструирование

        /// <summary>
        /// Built once from _GetPropsToSync: 13 keys, the overhang key plus six per-distribution
        /// keys for index 1 and then index 0. The same list is used by both SyncWithObject and
        /// _UpdateObject.
        /// </summary>
        private static List<string> s_PropsToSync = _GetPropsToSync();

        /// <summary>
        /// Reads and writes keys with suffix 1; its grid properties fall under the longitudinal
        /// category and are reached through names ending in 1.
        /// </summary>
        public readonly RfInnerMetaDistrib m_horizontalDistrib;
        /// <summary>
        /// Reads and writes keys with suffix 0; its grid properties fall under the transverse
        /// category and are reached through names ending in 0.
        /// </summary>
        public readonly RfInnerMetaDistrib m_verticalDistrib;

        public override string BaseTypeID => "Product";

        public bool IsSetOfRods => SubTypeID == "SetOfRods";

        /// <summary>
        /// Falls back to BySeparatePosition when there is no node; otherwise the int stored under
        /// rfCalcMode, with BySeparatePosition as the default, is cast to the enum.
        /// </summary>
        public RfCalculationMode CalcMode
        {
            get
            {
                var calcMode = RfCalculationMode.BySeparatePosition;

                if (m_PrjNode != null)
                    calcMode = (RfCalculationMode)BasePrjNode.ObjectProperties.GetValueEx("rfCalcMode",
                      (int)RfCalculationMode.BySeparatePosition);

                return calcMode;
            }
        }

        /// <summary> Позиции/Отметки </summary>
        private string GetPartPositionValue() => PartPosition;

        /// <summary>     
        /// Количество деталей-позиций.
        /// <para>При расчете по расстоянию - хранит количество деталей с одной подходящей позицией </para>
        /// <para>При расчете по отдельному объекту - всегда равно 0 (равно количеству деталей самого объекта и его подчиненных)</para>
        /// </summary>
        public int PositionsCount
        {
            // Reads rfObjsCount; no node, or a stored value that fails integer conversion, yields
            // 0 because the exception is swallowed.
            get
            {
                if (m_PrjNode == null)
                    return 0;

                try
                {
                    return Convert.ToInt32(BasePrjNode.ObjectProperties.GetValueEx("rfObjsCount", 0));
                }
                catch
                {
                }

                return 0;
            }
            // Ignored without a node; RecalcPositionsForSetOfRods writes the entry count here.
            protected set
            {
                if (m_PrjNode == null)
                    return;

                BasePrjNode.ObjectProperties["rfObjsCount"] = value;
            }

        }

        /// <summary> Количество деталей в позиции/отметке </summary>
        private double GetCountValue() => GetCount(true);

        /// <summary> Общая масса позиции </summary>
        private double GetTotalMassValue() => GetTotalMass(true);

        /// <summary> Масса единицы (одной детали) </summary>
        private double GetPartMassValue() => GetPartMass(true);

        /// <summary> Режим расчета </summary>
        private RfCalculationMode GetCalcModeValue() => CalcMode;

        /// <summary>
        /// Setter adapter for the rfCalcMode grid item; like the display getters above, which pass
        /// true, it works on spec-included objects through the area's own methods.
        /// </summary>
        private bool SetCalcModeValue(RfCalculationMode value) => SetCalcMode(value);


        /// <summary>
        /// The second argument becomes the key suffix, so swapping 1 and 0 here would swap the
        /// stored settings of the two distributions.
        /// </summary>
        public RfMetaArea(McPrjNode MetaObjectPrjNode)
          : base(MetaObjectPrjNode)
        {
            m_horizontalDistrib = new RfInnerMetaDistrib(this, 1);
            m_verticalDistrib   = new RfInnerMetaDistrib(this, 0);
        }

        #endregion


      #region Реализация IRfMetaObject

        /// <summary>
        /// A custom name takes priority; otherwise the object type from GetObjectType is used.
        /// </summary>
        public override string GetDenomination()
        {
            if (HasCustomName)
                return CustomName;
            
            return GetObjectType();
        }

        /// <summary>
        /// Without a custom designation a fixed default literal is returned.
        /// </summary>
        public override string GetDesignation()
        {
            if (HasCustomDesignation)
                return CustomDesignation;
            
            return "000.000.КЖ";
        }

        /// <summary>
        /// Joins PartPosition with the horizontal distribution's info text and then the vertical
        /// one's, separated by spaces after the colon.
        /// </summary>
        public override string GetInfoName()
        {
            return $"{PartPosition}: {m_horizontalDistrib.GetInfoName()} {m_verticalDistrib.GetInfoName()}";
        }

        /// <summary>
        /// A custom mass overrides the calculation; otherwise unit mass times count, e.g. 2.5 kg
        /// per part and a count of 4 give 10. Any exception yields 0.
        /// </summary>
        public override double GetTotalMass(bool bIncludeInSpecOnly)
        {
            try
            {
                if (HasCustomMass)
                    return CustomMass;

                return GetPartMass(bIncludeInSpecOnly) * GetCount(bIncludeInSpecOnly);
            }
            catch
            {
            }

            return 0.0;
        }

        /// <summary> Получить массу единицы (одной детали) </summary>
        /// <param name="bIncludeInSpecOnly"> Указывает как включить в расчет подчиненные объекты с
        /// раздничным включением в спецификацию</param>
        public double GetPartMass(bool bIncludeInSpecOnly)
        {
            // Entries are built for a single part (the bound object with the smallest InsIndex),
            // so the sum is the mass of one part, not of all bound objects; any failure gives 0.
            try
            {
                var entries = GetRfBarEntries(bIncludeInSpecOnly, true);

                return entries.Sum(ent => ent.GetMass());
            }
            catch
            {
            }

            return 0.0;
        }

        /// <summary>
        /// bSinglePart reduces the bound objects to the one with the smallest InsIndex, which is
        /// how the mass and position methods get per-part figures. Horizontal entries come before
        /// vertical ones, and that order sets the numbers assigned in GetRfBarEntriesWPositions.
        /// </summary>
        public List<RfMetaBarEntry> GetRfBarEntries(bool bIncludeInSpecOnly, bool bSinglePart)
        {
            var entries = new List<RfMetaBarEntry>();

            var objsList = GetBoundObjects(bIncludeInSpecOnly);

            //  Ограничиваем содержимое первым объектом
            if (bSinglePart && objsList.Count > 0)
            {
                // The list is cleared and refilled with just this object, so both distributions
                // see the same single object.
                var first = objsList.GetMin(obj => obj.InsIndex);

                objsList.Clear();
                objsList.Add(first);
            }

            entries.AddRange(m_horizontalDistrib.GetRfBarEntries(objsList));
            entries.AddRange(m_verticalDistrib.GetRfBarEntries(objsList));

            // In running-meter mode each distribution returns exactly one summed entry, so this
            // loop sees two entries. An entry is appended only when TryMerge returns false for
            // every kept entry. Any stops at the first successful merge, so an entry is folded
            // into one target at most.
            if (CalcMode == RfCalculationMode.ByRunningMeters && entries.Count > 0)
            {
                var _entries = new List<RfMetaBarEntry>();

                _entries.Add(entries[0]);

                for (int i = 1; i < entries.Count; i++)
                {
                    var oldEntry = entries[i];
                    
                    if (!_entries.Any(ent => ent.TryMerge(oldEntry)))
                        _entries.Add(oldEntry);
                }

                entries.Clear();
                entries.AddRange(_entries);
            }

            return entries;
        }

        /// <summary> 
        /// Получить вхождения деталей в составе позиции.
        /// <para>При расчёте по расстоянию позиции в детали примут вид "Номер_Номер+Позиция".
        /// Например: 20_22ВС</para>
        /// </summary>
        public List<RfMetaBarEntry> GetRfBarEntriesWPositions()
        {
            // Entries are numbered consecutively from AsmPosition in entry order: with AsmPosition
            // 20 and three entries the positions become "20", "21" and "22".
            var entries = GetRfBarEntries(true, true);

            int currentPartPos = AsmPosition;
            foreach (var ent in entries)
            {
                ent.m_position = currentPartPos.ToString();
                currentPartPos++;
            }

            return entries;
        }

        /// <summary> Получить строковое представление всех позиций в детали,
        /// объединенных диапазоном "a-b" </summary>
        public string GetAllPositionsInStringFormat()
        {
            // Uses the stored count, not a fresh entry count: AsmPosition 20 with PositionsCount 3
            // gives "20-22", a count of 1 gives "20-20", and no node or a zero count gives "0".
            int posCount = PositionsCount;
            if (m_PrjNode == null || posCount == 0)
                return "0";
            
            int minPos = AsmPosition;
            int maxPos = AsmPosition + posCount - 1;

            return $"{minPos}-{maxPos}";
        }

        /// <summary> Обновить объекты с последующей записью результатов в проект </summary>
        /// <returns> Флаг возможности пересоздания семейства </returns>
        public bool SyncWithObject(RfAreaInstance rfArea)
        {
            if (rfArea == null)
                return false;

            try
            {
                // A null instance, a missing node, a failed node update or any exception ends the
                // sync early.
                var mainObjNode = rfArea.DbEntity.ProjectNode;
                if (mainObjNode == null)
                    return false;
                
                // Pending entity changes are applied first, before UpdateNode is given the entity.
                if (rfArea.DbEntity.IsModified)
                    rfArea.DbEntity.Update();

                // When the bit with value 4 is set in the entity's queue status, UpdateNode is
                // called in forced mode.
                var forcibly = false;
                var queueStatus = rfArea.DbEntity.UpdateStatusInQueue;
                if ((queueStatus & 4u) != 0)
                    forcibly = true;

                if (!mainObjNode.UpdateNode(rfArea.DbEntity, forcibly))
                    return false;

                // The two per-distribution element-count keys, suffix 1 and then 0, are passed as
                // a separate set alongside the sync list.
                var addRodStatesSet = new HashSet<string>()
                {
                    "rfElsCount" + 1.ToString(),
                    "rfElsCount" + 0.ToString(),
                };

                // The instance node goes first and this node second; bound objects are refreshed
                // with UpdateObjects(false) only when the call reports at least one copied value.
                var cntPropsCopied = KmProjAdapter.CopyProps_WithoutExcluded(mainObjNode, BasePrjNode, s_PropsToSync, addRodStatesSet);
                if (cntPropsCopied > 0)
                    UpdateObjects(false);
            }
            catch
            {
            }

            // The result is false on every path, including a completed sync.
            return false;
        }

        /// <summary>
        /// For sets of rods a position change forces the recount, so the unchanged-count shortcut
        /// in RecalcPositionsForSetOfRods does not apply.
        /// </summary>
        protected override void _OnPartPositionChanged(string value)
        {
            if (IsSetOfRods)
              RecalcPositionsForSetOfRods(true);
        }

        /// <summary>
        /// Binding can change the bar entries, so sets of rods are recounted with force.
        /// </summary>
        protected override void _OnBindObject(McObjNode objNode)
        {
            if (IsSetOfRods)
              RecalcPositionsForSetOfRods(true);
        }

        /// <summary>
        /// Switching to set-of-rods runs a non-forced recount, which stops early if the stored
        /// count already equals the entry count. Any other subtype refreshes all nodes and
        /// positions of the host group.
        /// </summary>
        protected override void _OnSubtypeIdChanged(string value)
        {
          if (IsSetOfRods)
            RecalcPositionsForSetOfRods();
          else
            HostGroup.UpdateAllNodesAndPos(null, -1, null);
        }

        /// <summary>
        /// Only nodes of the area instance class are handled; this node goes first in the copy and
        /// the bound node second. The object is updated when a value was copied or bForce is set,
        /// and only if it could be fetched. Returns true even when no update was needed, and false
        /// for a null or foreign node or any exception.
        /// </summary>
        protected override bool _UpdateObject(McObjNode objNode, bool bForce)
        {
            try
            {
                if (objNode == null)
                    return false;

                if (objNode.ObjectCLSID != KmUtil.RfAreaInstanceClassTypeID)
                    return false;

                var obj = objNode.GetObject(false);

                var cntPropsCopied = KmProjAdapter.CopyProps_Specific(BasePrjNode, objNode, s_PropsToSync);

                bool bUpdateObj = (cntPropsCopied > 0 || bForce) && obj != null;
                if (bUpdateObj)
                    objNode.UpdateObject(obj, bForce);

                return true;
            }
            catch
            {
            }

            return false;
        }

        #endregion


      #region Доступ к данным

        /// <summary>
        /// Returns false without a node or when the mode is unchanged. Switching to
        /// BySeparatePosition resets both distributions' bypass type to None; running-meter mode
        /// leaves it as it is.
        /// </summary>
        public bool SetCalcMode(RfCalculationMode value)
        {
            if (m_PrjNode == null || value == CalcMode)
                return false;

            switch(value)
            {
                case RfCalculationMode.BySeparatePosition:
                {
                    m_horizontalDistrib.SetBypassType(RfBypassType.None);
                    m_verticalDistrib.SetBypassType(RfBypassType.None);
                }break;

                case RfCalculationMode.ByRunningMeters:
                {   
                }break;
            }

            // The mode is stored before the recount because RecalcPositionsForSetOfRods builds
            // entries through CalcMode, which reads this key.
            BasePrjNode.ObjectProperties["rfCalcMode"] = value;
            RecalcPositionsForSetOfRods();

            return true;
        }

        #endregion


      #region Доступ к информационным свойствам

        /// <summary>
        /// exclusive is always true; the list holds eight area-level items followed by seven
        /// vertical and then seven horizontal distribution items.
        /// </summary>
        public override ICollection<McDynamicProperty> GetProperties(out bool exclusive)
        {
            exclusive = true;
            var props = new List<McDynamicProperty>()
            {
                GetProperty("rfDenomin"),
                GetProperty("rfDesignation"),
                GetProperty("rfObjType"),
                GetProperty("prtpos"),
                GetProperty("rfPrtCount"),
                GetProperty("rfPartMass"),
                GetProperty("rfMass"),
                GetProperty("rfCalcMode"),
            };
            
            props.AddRange(m_verticalDistrib.GetProperties());
            props.AddRange(m_horizontalDistrib.GetProperties());

            return props;
        }

        public override McDynamicProperty GetProperty(string name)
        {
            if (m_PrjNode == null || name == null)
                return null;

            #region Одиночные свойства

                switch (name)
                {
                    case "prtpos":
                        return new RfStringProperty(
                            "prtpos",
                            Strings.MarkOrPosition,
                            Strings.BOM,
                            GetPartPositionValue,
                            SetPartPosition
                        );

                    // Read through GetCount(true) and editable through SetCustomAmount.
                    case "rfPrtCount":
                    {
                        return new RfDoubleProperty(
                            "rfPrtCount",
                            Strings.Amount,
                            Strings.BOM,
                            GetCountValue,
                            SetCustomAmount
                        );
                    }

                    case "rfPartMass":
                    {
                        // Unit-mass item; read-only, as no setter is passed.
                        string sText = $"{Strings.Mass} {Strings.Units_unit}, {Strings.Units_kg}";

                        return new RfDoubleProperty(
                            "rfPartMass",
                            sText,
                            Strings.BOM,
                            GetPartMassValue,
                            null
                        );
                    }

                    case "rfMass":
                    {
                        // Read through GetTotalMass(true) and editable through SetCustomMass.
                        string sText = $"{Strings.PropertyDisplayName_CommonMass}, {Strings.Units_kg}";

                        return new RfDoubleProperty(
                            "rfMass",
                            sText,
                            Strings.BOM,
                            GetTotalMassValue,
                            SetCustomMass
                        );
                    }

                    case "rfObjType":
                    {
                        // Choices come from GetFilteredSpecificationTypes, limited to the Product
                        // and SetOfRods subtypes.
                        return new RfExclusiveCollectionProperty<string>(
                            "rfObjType", 
                            Strings.ElementType,
                            Strings.BOM,
                            GetFilteredSpecificationTypes(), 
                            GetObjectType, 
                            SetObjectType
                            );
                    }
                        
                    case "rfDenomin":
                    {
                        return new RfStringProperty("rfDenomin",
                            Strings.Denomination,
                            Strings.BOM,
                            GetDenomination,
                            SetCustomName);
                    }

                    case "rfDesignation":
                    {
                        return new RfStringProperty("rfDesignation",
                            Strings.Designation,
                            Strings.BOM,
                            GetDesignation,
                            SetCustomDesignation);
                    }

                    case "rfCalcMode":
                    {
                        // Choices are the localized calculation modes; changes go through
                        // SetCalcModeValue and so through SetCalcMode.
                        var item = new RfExclusiveLocalizedCollectionProperty<RfCalculationMode>(
                            "rfCalcMode",
                              Strings.Consider,
                              Strings.Requisites,
                              RfPropertiesUtils.GetLocalizedCalculationModes(),
                              GetCalcModeValue,
                              SetCalcModeValue
                    );

                    return item;
                    }
                }

            #endregion

            // Names not matched above are routed by a trailing digit, matching the names the
            // distributions give their items: "rfDispLng1" becomes base name "rfDispLng" with id 1
            // and goes to the horizontal distribution, and "barClass0" goes to the vertical one.
            // An empty name, a name not ending in a digit, or a digit other than 0 or 1 yields
            // null.
            string baseName = name;
            int distribId = -1;
            if (baseName.Length > 0)
            {
                int lastCharacterIndex = baseName.Length - 1;

                // TryParse sets distribId to 0 when it fails, so it is reset to -1; otherwise any
                // name ending in a non-digit would be routed to the vertical distribution.
                if (int.TryParse(baseName[lastCharacterIndex].ToString(), out distribId))
                    baseName = baseName.Remove(lastCharacterIndex);
                else
                    distribId = -1;
            }

            if (distribId == 0)
            {
                return m_verticalDistrib.GetProperty(baseName, Strings.TransverseDistrib);
            }
            else if (distribId == 1)
            {
                return m_horizontalDistrib.GetProperty(baseName, Strings.LongitudinalDistrib);
            }

            return null;
        }

        /// <summary>
        /// Order is the overhang key, then the index 1 keys, then the index 0 keys; the suffixes
        /// must match the ones the distributions use.
        /// </summary>
        public static List<string> _GetPropsToSync()
        {
            var list = new List<string>()
            {
              "rfBarOverh",
            };

            list.AddRange(_GetDistrPropsToSync(1));
            list.AddRange(_GetDistrPropsToSync(0));

            return list;
        }

        /// <summary>
        /// For idx 1 this yields barStandard1, barClass1, barDiameter1, rfMassPerUnit1, rfStepLng1
        /// and rfElsCount1. Bypass type, dispatch length, bypass length and coefficient keys are
        /// not in this list, so the sync calls do not carry them.
        /// </summary>
        public static List<string> _GetDistrPropsToSync(int idx)
        {
            var tmp = new List<string>()
            {
              "barStandard" + idx.ToString(),
              "barClass" + idx.ToString(),
              "barDiameter" + idx.ToString(),
              "rfMassPerUnit" + idx.ToString(),
              "rfStepLng" + idx.ToString(),
              "rfElsCount" + idx.ToString(),
            };

            return tmp;
        }

        /// <summary>
        /// Empty when the project or its element for BaseTypeID is missing; otherwise the local
        /// names of the subtypes whose ID is Product or SetOfRods, in the element's order.
        /// </summary>
        public List<string> GetFilteredSpecificationTypes()
        {
            var types = new List<string>();

            var prj = Project;
            if (prj == null)
                return types;

            var elem = prj.GetRfElement(BaseTypeID);
            if (elem == null)
                return types;

            foreach (var val in elem.SubtypesArr)
            {
              if (val.ID == "Product" || val.ID == "SetOfRods")
                types.Add(val.m_sLocalName);
            }

            return types;
        }

        #endregion

        /// <summary>
        /// Non-forced variant: it does nothing more when the stored count already equals the entry
        /// count.
        /// </summary>
        public void RecalcPositionsForSetOfRods()
        {
            RecalcPositionsForSetOfRods(false);
        }

        /// <summary>
        /// Only sets of rods are handled. The new count is stored in PositionsCount even when there
        /// is no host group, in which case no renumbering or refresh follows.
        /// </summary>
        public void RecalcPositionsForSetOfRods(bool bForce)
        {
            if (!IsSetOfRods)
              return ;

            // Entries are built as in GetRfBarEntriesWPositions (spec-included objects, single
            // part), so the stored count equals the number of positions that method assigns.
            var entries = GetRfBarEntries(true, true);
            if (!bForce && entries.Count == PositionsCount)
                return;

            PositionsCount = entries.Count;

            var group = HostGroup;
            if(group==null)
                return;


            //  Пересчитаем позиции стержней наборов в группе 
            //  ВАЖНО!!! Обязательно до вызова функций обновления
            group.RecalcAllPositionsRfAreaForSetOfRods();
 
            //  Обновляем объекты
            //   Пересоздание семейства
            //   Обновление спецификации
            //   Обновление связанных объектов сципи
            group.UpdateAllNodesAndPos(null, -1, null);
        }

        #region Суб-объект по работе с Rf-распределением

        /// <summary>
        /// Holds no values of its own: every getter reads the owning area's node live and every
        /// setter writes to it, with m_idx appended to each key.
        /// </summary>
        public class RfInnerMetaDistrib
        {
            public readonly int          m_idx;
            public readonly RfMetaArea m_area;

            /// <summary>
            /// Empty without a node; the class property below follows the same rule.
            /// </summary>
            public string Standard
            {
                get
                {
                    if (PrjNode == null)
                        return "";

                    return (string)BasePrjNode.ObjectProperties.GetValueEx(
                        "barStandard"+m_idx.ToString(), "");
                }
            }

            public string StandardClass
            {
                get
                {
                    if (PrjNode == null)
                        return "";

                    return (string)BasePrjNode.ObjectProperties.GetValueEx(
                        "barClass" + m_idx.ToString(), "");
                }
            }

            /// <summary>
            /// Defaults to 1.0 without a node or when the stored value cannot be converted to a
            /// double.
            /// </summary>
            public double Diameter
            {
                get
                {
                    double dRet = 1.0;
                    if (PrjNode == null)
                        return dRet;

                    try
                    {
                        dRet = Convert.ToDouble(BasePrjNode.ObjectProperties.GetValueEx(
                            "barDiameter" + m_idx.ToString(), 1.0));
                    }
                    catch
                    {
                    }

                    return dRet;
                }
            }

            /// <summary>
            /// Defaults to 0.0 without a node or on a conversion failure.
            /// </summary>
            public double MassPerUnit
            {
                get
                {
                    if (PrjNode == null)
                        return 0.0;

                    try
                    {
                        return Convert.ToDouble(BasePrjNode.ObjectProperties.GetValueEx(
                            "rfMassPerUnit" + m_idx.ToString(), 0.0));
                    }
                    catch
                    {
                    }

                    return 0.0;
                }
            }

            /// <summary> Длина заготовки </summary>
            public double DispatchLength
            {
                // 0.1 is both the default and the lower bound that SetDispatchLength enforces.
                get
                {
                    if (PrjNode == null)
                        return 0.1;

                    try
                    {
                        return Convert.ToDouble(BasePrjNode.ObjectProperties.GetValueEx(
                            "rfDispLng" + m_idx.ToString(), 0.1));
                    }
                    catch
                    {
                    }

                    return 0.1;
                }
            }

            /// <summary> Длина проходной заготовки </summary>
            public string StrBypassLength
            {
                // Kept as text, since SetStrBypassLength stores the string left by
                // TryParseDiameterFactor; defaults to "0".
                get
                {
                    if (PrjNode == null)
                        return "0";

                    try
                    {
                        return Convert.ToString(BasePrjNode.ObjectProperties.GetValueEx(
                            "rfBypassLng" + m_idx.ToString(), "0"));
                    }
                    catch
                    {
                    }

                    return "0";
                }
            }

            public string StrLengthCoefficient
            {
                // Kept as text like the bypass length; defaults to "1".
                get
                {
                    
                    if (PrjNode == null)
                        return "1";

                    try
                    {
                        return Convert.ToString(BasePrjNode.ObjectProperties.GetValueEx(
                            "rfStrLngCoeff" + m_idx.ToString(), "1"));
                    }
                    catch
                    {
                    }

                    return "1";
                }
            }

            public RfBypassType BypassType
            {
                // Stored as an int; None without a node or on a conversion failure.
                get
                {
                    if (PrjNode == null)
                        return RfBypassType.None;

                    try
                    {
                        return (RfBypassType)Convert.ToInt32(BasePrjNode.ObjectProperties.GetValueEx(
                            "rfBpsType" + m_idx.ToString(), 
                            (int)RfBypassType.None));
                    }
                    catch
                    {
                    }

                    return RfBypassType.None;
                }
            }

            /// <summary>
            /// PrjNode serves the null checks and BasePrjNode holds the values, the same pairing
            /// the owning area uses.
            /// </summary>
            public McPrjNode PrjNode => m_area.m_PrjNode;
            public McPrjNode BasePrjNode => m_area.BasePrjNode;

            /// <summary>
            /// idx is the key suffix: the owning area passes 1 for horizontal and 0 for vertical.
            /// </summary>
            internal RfInnerMetaDistrib(RfMetaArea area, int idx)
            {
                m_idx  = idx;
                m_area = area;
            }

            #region Получить информацию для отображения в спецификации

                /// <summary>
                /// Diameter sign, diameter, class and standard, separated by spaces; the area's
                /// GetInfoName joins two of these.
                /// </summary>
                public string GetInfoName()
                {
                    return $"{Strings.Rf_DiameterSign}{Diameter} {StandardClass} {Standard}";
                }

                /// <summary>
                /// Returns false without a node, or when standard, class, diameter and
                /// running-meter mass all already match (doubles compared with FEQ). Otherwise it
                /// writes the four keys and, if bUpdateObjs is set, calls UpdateObjects(true) on
                /// the area. These four values have no setters in the property grid, so this is
                /// their write path here.
                /// </summary>
                public bool SetRfGostSizes(RfBarGostSizes sizes, bool bUpdateObjs)
                {
                    if (m_area.m_PrjNode == null)
                        return false;

                    if (sizes.Standard == Standard && sizes.StandardClass == StandardClass &&
                      sizes.Diameter.FEQ(Diameter) && sizes.RunningMeterMass.FEQ(MassPerUnit))
                    {
                        return false;
                    }

                    BasePrjNode.ObjectProperties["barStandard"+m_idx.ToString()] = sizes.Standard;
                    BasePrjNode.ObjectProperties["barClass" + m_idx.ToString()] = sizes.StandardClass;
                    BasePrjNode.ObjectProperties["barDiameter" + m_idx.ToString()] = sizes.Diameter;
                    BasePrjNode.ObjectProperties["rfMassPerUnit" + m_idx.ToString()] = sizes.RunningMeterMass;

                    if (bUpdateObjs)
                        m_area.UpdateObjects(true);
                    
                    return true;
                }


                /// <summary>
                /// Returns false with default sizes when the standard is unknown; otherwise the
                /// result of finding the nearest sizes for the stored class and diameter.
                /// </summary>
                public bool TryGetGostSizes(out RfBarGostSizes sizes)
                {
                    if (!RfBarGost.TryGetGost(Standard, out var gost))
                    {
                        sizes = new RfBarGostSizes();
                        return false;
                    }

                    return gost.TryGetNearestSizes(StandardClass, Diameter, out sizes);
                }
            #endregion 

            #region Работа со стержнями в составе позиции

                /// <summary>
                /// A sample entry carries this distribution's shared settings. In separate-position
                /// mode it is cloned once per distinct cut length; in running-meter mode it becomes
                /// the single result itself. Any other mode returns an empty list.
                /// </summary>
                public List<RfMetaBarEntry> GetRfBarEntries(List<McObjNode> objsList)
                {
                    var entries = new List<RfMetaBarEntry>();

                    var rfCalcMode = m_area.CalcMode;

                    RfMetaBarEntry sampleEntry = new RfMetaBarEntry
                        ();
                    sampleEntry.m_sStandard = Standard;
                    sampleEntry.m_sClass = StandardClass;
                    sampleEntry.m_rDiameter = Diameter;
                    sampleEntry.m_rMassPerUnit = MassPerUnit;
                    sampleEntry.m_calcMode = rfCalcMode;

                    sampleEntry.m_rLength = 0;
                    sampleEntry.SetBypassParams(this);

                    sampleEntry.m_iDistribIdx = m_idx;
                    sampleEntry.m_sDesignation = Standard;

                    // Without a subtype the entry keeps the standard as its designation and gets
                    // no denomination flags, annotation or material from it; material is also
                    // skipped when no standard sizes are found.
                    if (m_area.TryGetSubType(out var subtype))
                    {
                        if (subtype.m_designation == RfDesignationType.ByStandard)
                            sampleEntry.m_sDesignation = "";

                        sampleEntry.m_denomFlags = subtype.m_denomination;
                        sampleEntry.m_annotationType = subtype.m_annotation;
                        if (TryGetGostSizes(out var gostSizes))
                        {
                            sampleEntry.m_sMaterial = gostSizes.Material;
                        }
                    }

                    foreach (var obj in objsList)
                    {
                        // Each item of the map pairs a cut length (Item1) with a bar count (Item2)
                        // for this distribution index.
                        var kvpList = GetCutBarsMap(obj, m_idx);
                        if (rfCalcMode == RfCalculationMode.ByRunningMeters)
                        {
                            // Running length accumulates across all objects: pairs (6.0, 3) and
                            // (2.5, 4) add 18 + 10 = 28.
                            sampleEntry.m_rLength += kvpList.Sum(kvp => kvp.Item1 * kvp.Item2);
                        }
                        else if (rfCalcMode == RfCalculationMode.BySeparatePosition)
                        {
                            foreach (var kvp in kvpList)
                            {
                                // Lengths are matched with FEQ, so equal bars from different
                                // objects share one entry: (3.0, 2) and (3.0, 5) from two objects
                                // plus (1.2, 1) give 3.0 × 7 and 1.2 × 1.
                                var targetEntry = entries.FirstOrDefault(ent => ent.m_rLength.FEQ(kvp.Item1));
                                if (targetEntry == null)
                                {
                                    // Клонируем образец
                                    targetEntry = sampleEntry.GetClone();
                                    targetEntry.m_rLength = kvp.Item1;
                                    // The clone's count is reset to 0 so that the line below adds
                                    // the first pair's count only once.
                                    targetEntry.m_iCount = 0;
                                    entries.Add(targetEntry);
                                }

                                targetEntry.m_iCount += kvp.Item2;
                            }
                        }
                    }

                    if (rfCalcMode == RfCalculationMode.ByRunningMeters)
                    {
                        // One summed entry with count 1 is returned even when no objects are
                        // bound; its length is then 0.
                        sampleEntry.m_iCount = 1;
                        entries.Clear();
                        entries.Add(sampleEntry);
                    }

                    return entries;
                }

            #endregion


            #region Доступ к информационным свойствам


                public bool SetStrBypassLength(string value)
                {
                    // value is passed by ref, so the stored text is whatever
                    // TryParseDiameterFactor leaves in it. Rejected when parsing fails, when the
                    // text equals the stored text, or when the parsed value is below 0 by FLT;
                    // zero is accepted.
                    if (!RfUtil.TryParseDiameterFactor(ref value, out var length))
                        return false;

                    if (value == StrBypassLength)
                        return false;

                    if (length.FLT(0.0))
                        return false;

                    BasePrjNode.ObjectProperties["rfBypassLng"+m_idx.ToString()] = value;

                    return true;
                }

                /// <summary>
                /// Rejects values below 0.1 by FLT and values equal by FEQ to the current one;
                /// returns true only when the key was written.
                /// </summary>
                public bool SetDispatchLength(double value)
                {
                    if (value.FLT(0.1))
                        return false;

                    if (DispatchLength.FEQ(value))
                        return false;

                    BasePrjNode.ObjectProperties["rfDispLng" + m_idx.ToString()] = value;

                    return true;
                }

                /// <summary>
                /// Writes only on a change; SetCalcMode calls this with None on both distributions.
                /// </summary>
                public bool SetBypassType(RfBypassType value)
                {
                    if (BypassType == value)
                        return false;

                    BasePrjNode.ObjectProperties["rfBpsType" + m_idx.ToString()] = value;
                    return true;
                }

                /// <summary>
                /// Same validation as SetStrBypassLength, applied to the coefficient key.
                /// </summary>
                public bool SetStrLengthCoefficient(string value)
                {
                    if (!RfUtil.TryParseDiameterFactor(ref value, out var length))
                        return false;

                    if (value == StrLengthCoefficient)
                        return false;

                    if (length.FLT(0.0))
                        return false;

                    BasePrjNode.ObjectProperties["rfStrLngCoeff"+m_idx.ToString()] = value;

                    return true;
                }

                /// <summary>
                /// Category follows the index: 1 gives longitudinal, 0 gives transverse, and any
                /// other index gives an empty category.
                /// </summary>
                public ICollection<McDynamicProperty> GetProperties()
                {
                    var sCategory = "";
                    if (m_idx == 1)
                        sCategory = Strings.LongitudinalDistrib;
                    else if (m_idx == 0)
                        sCategory = Strings.TransverseDistrib;

                    var props = new List<McDynamicProperty>()
                    {
                        GetProperty("rfStandard", sCategory),
                        GetProperty("barClass", sCategory),
                        GetProperty("barDiameter", sCategory),
                        GetProperty("rfBpsType", sCategory),
                        GetProperty("rfDispLng", sCategory),
                        GetProperty("rfBypassLng", sCategory),
                        GetProperty("rfStrLngCoeff", sCategory),
                    };

                    return props;
                }

                public McDynamicProperty GetProperty(string name, string sCategory)
                {
                    if (PrjNode == null || name == null)
                        return null;

                    // Labels number the distributions from 1, so the vertical one (index 0) shows
                    // 1 and the horizontal one shows 2, while item names keep the raw index.
                    var nIdx = m_idx + 1;
                    var bByDoging = m_area.CalcMode == RfCalculationMode.ByRunningMeters;
                    var distribFlag = BypassType; //  Флаг распределения
                    McDynamicProperty retProp = null;

                    switch (name)
                    {

                        #region Общие свойства

                        case "rfStandard":
                        {
                            // Standard, class and diameter are read-only here (null setter);
                            // SetRfGostSizes changes them.
                            return new RfStringProperty(
                                    "rfStandard"+m_idx.ToString(),
                                    $"{Strings.Standard} {nIdx}",
                                    sCategory,
                                    () => Standard,
                                    null
                                );
                        }

                        case "barClass":
                        {
                            return new RfStringProperty(
                                "barClass" + m_idx.ToString(),
                                $"{Strings.Class} {nIdx}",
                                sCategory,
                                () => StandardClass,
                                null
                            );
                        }

                        case "barDiameter":
                        {
                            return new RfDoubleProperty(
                                "barDiameter" + m_idx.ToString(),
                                $"{Strings.Diameter} {nIdx}",
                                sCategory,
                                () => Diameter,
                                null
                            );
                        }

                        case "rfBpsType":
                            {
                                var item = new RfExclusiveLocalizedCollectionProperty<RfBypassType>(
                                  "rfBpsType" + m_idx.ToString(),

                                  $"{Strings.BypassRods} {nIdx}",
                                  sCategory,
                                  RfPropertiesUtils.GetLocalizedBypassTypes(),

                                  () => BypassType,
                                  SetBypassType
                                );

                                // Editable only in running-meter mode, which matches SetCalcMode
                                // resetting the type to None when switching to BySeparatePosition.
                                item.SetReadOnly(!bByDoging);
                                return item;
                            }

                        // Длина заготовки
                        case "rfDispLng":
                            {
                                string sText;
                                
                                sText = $"{Strings.DispatchBarLength} {nIdx}, м"; 

                                var item = new RfDoubleProperty(
                                  "rfDispLng" + m_idx.ToString(),
                                  sText,
                                  sCategory,
                                  () => DispatchLength,
                                  SetDispatchLength
                                );

                              // Shown only while the stored bypass type is ByLength; hiding it
                              // does not clear the stored value.
                              item.SetBrowsable(distribFlag == RfBypassType.ByLength);
                              return item;
                            }

                        // Длина, проходной заготовки
                        case "rfBypassLng":
                            {
                                var item = new RfStringProperty(
                                    "rfBypassLng"+m_idx.ToString(),
                                    $"{Strings.BypassLength} {nIdx}, {Strings.Tbl_mm}",
                                    sCategory,
                                    () => StrBypassLength,
                                    SetStrBypassLength
                                );

                                // Shown under the same ByLength condition as the dispatch length.
                                item.SetBrowsable(distribFlag == RfBypassType.ByLength);
                                return item;
                            }

                        case "rfStrLngCoeff":
                            {
                                string sText;
                                
                                sText = $"{Strings.LengthCoefficient} {nIdx}";

                                var item = new RfStringProperty(
                                    "rfStrLngCoeff" + m_idx.ToString(),
                                    sText,
                                    sCategory,
                                    () => StrLengthCoefficient,
                                    SetStrLengthCoefficient
                                );

                              // Shown only for the LengthCoefficient bypass type.
                              item.SetBrowsable(distribFlag == RfBypassType.LengthCoefficient);
                              return item;
                            }

                        #endregion
                    }

                    // Names not handled by the switch fall through here and return null.
                    return retProp;
                }
                #endregion
        }
        #endregion

    }
}
