/*
 * Models a reinforcement grid as a specification object. Its settings live in project-node
 * properties, and its bars fall into two distributions, each an RfInnerMetaDistrib reading
 * property names with suffix 1 (horizontal) or 0 (vertical). Grid-level getters read those
 * properties with fallback defaults. Mass, bar lists and designations are built by asking both
 * distributions and combining their results. Bar entries come from bound drawing objects: objects
 * flagged useCutInSpec add one entry per cut length, and the others add their element count to one
 * entry per distribution. In running-meters mode, matching entries are merged. SyncWithObject
 * pulls values from a drawing grid into the meta node, and _UpdateObject pushes the s_PropsToSync
 * names back to each bound object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira;
using Pelvira.Runtime;
using Pelvira.Geometry;
using Pelvira.DatabaseServices;
using Pelvira.Projects;
using Pelvira.Symbols;

namespace McKM
{
    /// <summary>
    /// Grid meta object. Both distributions are built in the constructor and read through this
    /// grid's project node, so every value they report depends on m_PrjNode being set.
    /// </summary>
    public class RfMetaGrid : RfMetaObject
    {
        /// <summary>
        /// Создает RfMetaObject на основе объекта проекта
        /// </summary>
        public RfMetaGrid(McPrjNode MetaObjectPrjNode) : base(MetaObjectPrjNode)
        {
            // Index 1 becomes the suffix of every property this distribution reads, such as
            // barStandard1 and rfElsCount1, and GetProperty routes names ending in 1 here.
            m_horizontalDistrib = new RfInnerMetaDistrib(this, 1);
            // Index 0 selects the properties ending in 0, and names ending in 0 are routed to this
            // distribution.
            m_verticalDistrib = new RfInnerMetaDistrib(this, 0);
        }

        /// <summary>
        /// Readonly: the two distributions exist for the grid's whole lifetime and each keeps a
        /// back reference to this grid.
        /// </summary>
        public readonly RfInnerMetaDistrib m_horizontalDistrib;
        public readonly RfInnerMetaDistrib m_verticalDistrib;

        #region RfMetaObject overrides

        public override string BaseTypeID => "Grid";

        #endregion

        #region grid props

        public string GridStandard
        {
            get
            {
                // The null check uses m_PrjNode while the value is read through BasePrjNode.
                if (m_PrjNode == null)
                    return "";

                try
                {
                    // A stored value that is not a string makes the cast throw, and the catch
                    // below turns that into an empty string.
                    return (string)BasePrjNode.ObjectProperties.GetValueEx("gridStandard", "");
                }
                catch
                { }
                return "";
            }
        }

        /// <summary>
        /// Stored as an int under gridTypeInt and cast to the enum. Custom is the fallback when
        /// there is no node or the read fails, so GetDesignation then returns the fixed custom
        /// label.
        /// </summary>
        public RfGridType GridType
        {
            get
            {
                RfGridType gridType = RfGridType.Custom;
                if (m_PrjNode == null)
                    return gridType;

                try
                {
                    gridType = (RfGridType)(int)BasePrjNode.ObjectProperties.GetValueEx("gridTypeInt", 0);
                }
                catch
                { }
                return gridType;
            }
        }

        public double SizeX
        {
            get
            {
                if (m_PrjNode == null)
                    return 0.0;

                try
                {
                    return Convert.ToDouble(BasePrjNode.ObjectProperties.GetValueEx("gridSizeX", 0.0));
                }
                catch
                { }
                return 0.0;
            }
        }

        public double SizeY
        {
            get
            {
                if (m_PrjNode == null)
                    return 0.0;

                try
                {
                    // Same pattern as SizeX, applied to gridSizeY.
                    return Convert.ToDouble(BasePrjNode.ObjectProperties.GetValueEx("gridSizeY", 0.0));
                }
                catch
                { }
                return 0.0;
            }
        }

        /// <summary>
        /// Without a node the mode is BySeparatePosition. This getter has no try/catch, so a stored
        /// value that cannot be cast to int throws to the caller.
        /// </summary>
        public RfCalculationMode CalcMode
        {
            get
            {
                RfCalculationMode calculationMode = RfCalculationMode.BySeparatePosition;
                if (m_PrjNode != null)
                    calculationMode = (RfCalculationMode)(int)BasePrjNode.ObjectProperties.GetValueEx("rfCalcMode", 0);
                return calculationMode;
            }
        }

        #endregion


        #region RfMetaObject methods

        /// <summary>
        /// Получить обозначение объекта
        /// </summary>
        public override string GetDenomination()
        {
            // Any exception here ends in an empty denomination.
            try
            {
                //если есть пользовательское обозначение, возвращаем его
                if (HasCustomName)
                    return CustomName;

                // rfDenomin is written by SyncWithObject from the drawing grid's GetGostName, so
                // this is the value from the last sync.
                return (string)BasePrjNode.ObjectProperties.GetValueEx("rfDenomin", "");
            }
            catch
            { }
            return "";
        }

        /// <summary>
        /// Получить информацию о части сетки (сообщения в командную строку)
        /// </summary>
        public override string GetInfoName()
        {
            // With position 3, sizes 1200 and 600 and a standard S, the text is "3: S 1200x600".
            return $@"{PartPosition}: {GridStandard} {SizeX}x{SizeY}";
        }

        /// <summary>
        /// Получить обозначение сетки
        /// </summary>
        public override string GetDesignation()
        {
            // A custom grid has no standard to quote, so a fixed label replaces GridStandard.
            if (GridType == RfGridType.Custom)
            {
                return "Индив. изготовления";
            }
            else
            {
                return GridStandard;
            }
        }

        public string GetDesignationForSpecification()
        {
            string sDesignation = GetDesignation();
            // A subtype whose designation kind is Empty blanks the designation in the
            // specification. Without a subtype, the normal designation is kept.
            if (this.TryGetSubType(out RfElementType.RfTypeData typeData))
            {
                if (typeData.m_designation == RfDesignationType.Empty)
                    return "";
            }
            return sDesignation;
        }

        /// <summary>
        /// Получить массу спецификационного объекта (кг)
        /// </summary>
        public override double GetTotalMass(bool bIncludeInSpecOnly)
        {
            try
            {
                //если есть пользовательская масса, используем ее
                if (HasCustomMass)
                    return CustomMass;

                // Mass of one grid times the count; e.g. 12.4 kg per part and 5 parts give 62.0
                // kg. GetPartMass looks only at the first bound object, so every counted grid is
                // weighted like that one.
                double totalMass = GetPartMass(bIncludeInSpecOnly) * GetCount(bIncludeInSpecOnly);
                return totalMass;
            }
            catch
            { }
            return 0.0;
        }

        /// <summary>
        /// Получить массу одной сетки
        /// </summary>
        public double GetPartMass(bool bIncludeInSpecOnly)
        {
            // Each distribution returns the bar mass for a single part; adding both directions
            // gives the mass of one grid.
            double mass = m_horizontalDistrib.GetPartMass(bIncludeInSpecOnly);
            mass += m_verticalDistrib.GetPartMass(bIncludeInSpecOnly);
            return mass;
        }

        /// <summary>
        /// Получить коллекцию стержней для сетки
        /// </summary>
        /// <param name="bIncludeInSpecOnly"> все объекты </param>
        /// <param name="bSinglePart"> одна часть, одна позиция ? </param>
        public List<RfMetaBarEntry> GetRfBarEntries(bool bIncludeInSpecOnly, bool bSinglePart)
        {
            List<RfMetaBarEntry> barEntries = new List<RfMetaBarEntry>();

            // Horizontal entries come first, then vertical; within each distribution, cut entries
            // precede the single uncut entry.
            barEntries.AddRange(m_horizontalDistrib.GetRfBarEntries(bIncludeInSpecOnly, bSinglePart));
            barEntries.AddRange(m_verticalDistrib.GetRfBarEntries(bIncludeInSpecOnly, bSinglePart));

            // Merging happens only in running-meters mode; in separate-position mode every entry
            // stays its own row.
            if (CalcMode == RfCalculationMode.ByRunningMeters
                && barEntries.Count > 0)
            {
                List<RfMetaBarEntry> mergedEntries = new List<RfMetaBarEntry>();
                // The first entry always starts the merged list, since there is nothing yet to
                // merge it into.
                mergedEntries.Add(barEntries[0]);
                for (int i = 1; i < barEntries.Count; i++)
                {
                    RfMetaBarEntry oldEntry = barEntries[i];
                    // Any stops at the first merged entry whose TryMerge returns true, and the
                    // current entry is then dropped as absorbed; otherwise it starts a new row.
                    // With four entries of which two merge, three rows remain.
                    if (!mergedEntries.Any(ent => ent.TryMerge(oldEntry)))
                        mergedEntries.Add(oldEntry);
                }
                // Refilling keeps the returned list the same instance created at the start of the
                // method.
                barEntries.Clear();
                barEntries.AddRange(mergedEntries);
            }
            return barEntries;
        }

        /// <summary>
        /// Получить коллекцию стержней и нарезку
        /// </summary>
        /// <param name="bIncludeInSpecOnly"> все объекты </param>
        /// <param name="bSinglePart"> одна часть, одна позиция ? </param>
        /// <param name="uncut" out list of RfMetaBarEntry />
        /// <param name="cut" out list of RfMetaBarEntry />
        public void GetRfBarEntries(bool bIncludeInSpecOnly, bool bSinglePart, out List<RfMetaBarEntry> uncut, out List<RfMetaBarEntry> cut)
        {
            // Unlike the single-list overload, this one never merges entries, whatever the
            // calculation mode.
            uncut = new List<RfMetaBarEntry>();
            cut = new List<RfMetaBarEntry>();

            List<RfMetaBarEntry> uncutBuff, cutBuff;
            // Each call reassigns the out buffers, so their contents are copied into uncut and cut
            // before the next call.
            m_horizontalDistrib.GetRfBarEntries(bIncludeInSpecOnly, bSinglePart, out uncutBuff, out cutBuff);
            uncut.AddRange(uncutBuff);
            cut.AddRange(cutBuff);

            m_verticalDistrib.GetRfBarEntries(bIncludeInSpecOnly, bSinglePart, out uncutBuff, out cutBuff);
            uncut.AddRange(uncutBuff);
            cut.AddRange(cutBuff);
        }

        /// <summary>
        /// Получить суммарное количество сеток, которые уходят в нарезку: если сетка частично уходит в нарезку, то она не будет учитываться.
        /// </summary>
        /// <param name="bIncludeInSpecOnly">Все объекты</param>
        public int GetUncutGridsCount(bool bIncludeInSpecOnly)
        {
            var boundObjs = GetBoundObjects(bIncludeInSpecOnly);
            //оставляем в коллекции только объекты, которые полностью уходят в сортамент
            boundObjs.RemoveAll(obj => UseCutInSpec(obj));
            // Counts the bound objects not flagged useCutInSpec; e.g. 8 bound objects with 3
            // flagged give 5.
            return boundObjs.Count;
        }

        #endregion

        #region set elements

        public bool SetCalcMode(RfCalculationMode value)
        {
            // Standard grids are forced to BySeparatePosition, so for them the only possible
            // change is back to that mode.
            if (GridType != RfGridType.Custom)
                value = RfCalculationMode.BySeparatePosition;

            // Returns false when nothing would change, so callers can tell a real write from a
            // no-op.
            if (m_PrjNode == null || value == CalcMode)
                return false;

            //если объект не проиндексирован
            if (HostGroup == null)
                return false;

            // Changing rfCalcMode alters what both distributions do next: whether entries merge
            // and whether the bypass type is editable.
            BasePrjNode.ObjectProperties["rfCalcMode"] = value;
            return true;
        }

        #endregion

        /// <summary>
        /// Синхронизировать мета объект с механизмом
        /// </summary>
        public bool SyncWithObject(RfGridInstance rfGrid)
        {
            // A null drawing grid reports failure without touching any properties.
            if (rfGrid == null)
                return false;

            try
            {
                // в случае если эта комманда вызвана из MetaObject, 
                // то перед ней устанавливается проектный узел.
                // чтобы не обращаться к проекту, мы возьмем его из rfGrid.
                McObjNode pObjNode = rfGrid.DbEntity.ProjectNode;
                // Without a project node on the drawing entity, there is nothing to copy from.
                if (pObjNode == null)
                    return false;

                bool bForce = false;
                // When this flag bit is set in the entity's queued update status, the node update
                // below is forced.
                if ((rfGrid.DbEntity.UpdateStatusInQueue & 4u) != 0)
                    bForce = true;

                // The object node is refreshed from the entity first, so the values copied below
                // are current.
                if (!pObjNode.UpdateNode(rfGrid.DbEntity, bForce))
                    return false; // не удалось обновить свойства проектного узла

                //обозначение
                BasePrjNode.ObjectProperties["rfDenomin"] = rfGrid.GetGostName();

                // Copies the s_PropsToSync names between the object node and the meta node, with
                // the arguments in the reverse order of _UpdateObject. UpdateObjects(false) is
                // called only when the returned count is positive.
                if (KmProjAdapter.CopyProps_Specific(pObjNode, BasePrjNode, s_PropsToSync) > 0)
                {
                    UpdateObjects(false);
                }
                return true;
            }
            catch
            { }
            return false;
        }

        /// <summary>
        /// Pushes the shared property list from the meta node onto one bound object node; nodes of
        /// any class other than the grid instance are refused.
        /// </summary>
        protected override bool _UpdateObject(McObjNode objNode, bool bForce)
        {
            try
            {
                if (objNode == null)
                    return false;

                if (objNode.ObjectCLSID != KmUtil.RfGridInstanceClassTypeID)
                    return false;

                // When GetObject(false) yields null, the properties are still copied but the
                // entity refresh below is skipped.
                McDbEntity dbEntity = objNode.GetObject(false);

                bool bModified = false;

                if (KmProjAdapter.CopyProps_Specific(BasePrjNode, objNode, s_PropsToSync) > 0)
                {
                    bModified = true;
                }

                // A forced update refreshes the entity even when no property changed.
                if ((bModified || bForce) && dbEntity != null)
                {
                    // TryModify is called only when an Entity is present, and always before
                    // objNode.UpdateObject.
                    if (dbEntity.Entity != null)
                    {
                        dbEntity.Entity.TryModify();
                    }

                    objNode.UpdateObject(dbEntity, bForce);
                }
                // True means the node was handled, not that anything changed.
                return true;

            }
            catch
            { }
            return false;
        }

        /// <summary>
        /// Built once at type initialization: 2 grid names, 11 horizontal names, 11 vertical names,
        /// then 2 size names, 26 in all.
        /// </summary>
        private static List<string> s_PropsToSync = _GetPropsToSync();

        public static List<string> _GetPropsToSync()
        {
            var resultList = new List<string>
            {
                "gridStandard", "gridTypeInt",
            };

            // Horizontal (1) names come before vertical (0) ones, matching the indices given to
            // the distributions in the constructor.
            resultList.AddRange(_GetDistrPropsToSync(1));
            resultList.AddRange(_GetDistrPropsToSync(0));

            resultList.AddRange(new List<string>
            {
                "gridSizeX", "gridSizeY",
            });

            return resultList;
        }

        /// <summary>
        /// Each base name gets the index appended, e.g. idx 0 gives barStandard0 through rfBarLng0.
        /// This is the same suffix that RfInnerMetaDistrib reads and that GetProperty strips off.
        /// </summary>
        public static List<string> _GetDistrPropsToSync(int idx)
        {
            return new List<string>
            {   "barStandard" + idx, "barClass" + idx, "barDiameter" + idx, //сорт
                "rfLOverh" + idx, "rfROverh" + idx, "rfStepLng" + idx,      //нахлесты, длина в шаге
                "rfElsCount" + idx, "rfVertDispl" + idx, "rfAddStep" + idx, //элементов в ряду, смещение, дополнительный шаг
                "rfMassPerUnit" + idx, //масса единицы длины
                "rfBarLng" + idx, //конструктивная длина
            };
        }

        /// <summary>
        /// Per-object flag that decides whether an object's bars are listed by cut lengths; a
        /// missing or non-bool value counts as false.
        /// </summary>
        public static bool UseCutInSpec(McObjNode node)
        {
            try
            {
                return (bool)node.ObjectProperties.GetValueEx("useCutInSpec", false);

            }
            catch
            { }
            return false;
        }

        #region properties dialog

        public override ICollection<McDynamicProperty> GetProperties(out bool exclusive)
        {
            // The grid's own fields come first, then the vertical distribution's properties, then
            // the horizontal ones.
            exclusive = true;
            var properties = new List<McDynamicProperty>
            {

                GetProperty("rfDenomin"),   //Обозначение
                GetProperty("rfDesignation"),   //Марка
                GetProperty("rfObjType"),//Тип элемента
                GetProperty("prtpos"), //Позиция
                GetProperty("rfPrtCount"), //Количество
                GetProperty("rfPartMass"), //Масса части
                GetProperty("rfMass"), //Масса общая

                GetProperty("gridSizeX"), //длина сетки
                GetProperty("gridSizeY"), //ширина сетки
                GetProperty("rfCalcMode"),//Расчет
            };

            // Distribution entries are built with category text by the distribution itself, and
            // their ids carry the index suffix.
            properties.AddRange(m_verticalDistrib.GetProperties());
            properties.AddRange(m_horizontalDistrib.GetProperties());
            return properties;
        }

        public override McDynamicProperty GetProperty(string name)
        {
            // With no node or no name, no property is produced.
            if (m_PrjNode == null || name == null)
                return null;

            RfCalculationMode calculationMode = this.CalcMode;
            // Only custom grids may edit the calculation mode, matching SetCalcMode, which forces
            // standard grids to BySeparatePosition.
            bool bCustom = GridType == RfGridType.Custom;

            switch (name)
            {
                case "rfDenomin":
                    // The setter lets the user override the denomination, which GetDenomination
                    // then prefers.
                    return new RfStringProperty("rfDenomin",
                                                McKM.Resources.Strings.Denomination,
                                                 McKM.Resources.Strings.BOM,
                                                new Func<string>(GetDenomination),
                                                new Func<string, bool>(SetCustomName));

                case "rfDesignation":
                    // No setter: the designation is always derived from GridType and GridStandard.
                    return new RfStringProperty("rfDesignation",
                                                 McKM.Resources.Strings.Designation,
                                                 McKM.Resources.Strings.BOM,
                                                new Func<string>(GetDesignation),
                                                null);

                case "rfObjType":
                    return new RfExclusiveCollectionProperty<string>("rfObjType",
                                                                     McKM.Resources.Strings.ElementType,
                                                                     McKM.Resources.Strings.BOM,
                                                                     GetAllSpecificationTypes(),
                                                                     new Func<string>(GetObjectType),
                                                                     new Func<string, bool>(SetObjectType));

                case "prtpos":
                    return new RfStringProperty("prtpos",
                                                 McKM.Resources.Strings.Mark,
                                                 McKM.Resources.Strings.BOM,
                                                new Func<string>(() => { return PartPosition; }),
                                                new Func<string, bool>(SetPartPosition));

                case "rfPrtCount":
                    // Shows GetCount(true) and stores user input through SetCustomCount.
                    return new RfIntProperty("rfPrtCount",
                                             McKM.Resources.Strings.Amount,
                                             McKM.Resources.Strings.BOM,
                                            new Func<int>(() => { return GetCount(true); }),
                                            new Func<int, bool>(SetCustomCount));

                case "rfPartMass":
                    string sCategory = $"{McKM.Resources.Strings.Mass} {McKM.Resources.Strings.Units_unit}, {McKM.Resources.Strings.Units_kg}";
                    // Read-only; it shows the single-grid mass from GetPartMass(true).
                    return new RfDoubleProperty("rfPartMass",
                                                sCategory,
                                                 McKM.Resources.Strings.BOM,
                                                new Func<double>(() => { return GetPartMass(true); }),
                                                null);

                case "rfMass":
                    string sDisplayMass = string.Format("{0}, {1}", McKM.Resources.Strings.PropertyDisplayName_CommonMass, McKM.Resources.Strings.Units_kg);
                    // Read-only total: part mass times count, unless a custom mass is set.
                    return new RfDoubleProperty("rfMass",
                                                sDisplayMass,
                                                 McKM.Resources.Strings.BOM,
                                                new Func<double>(() => { return GetTotalMass(true); }),
                                                null);

                case "gridSizeX":
                    return new RfDoubleProperty("gridSizeX",
                                                 McKM.Resources.Strings.Length,
                                                 McKM.Resources.Strings.Requisites,
                                                new Func<double>(() => { return SizeX; }),
                                                null);

                case "gridSizeY":
                    return new RfDoubleProperty("gridSizeY",
                                                 McKM.Resources.Strings.Width,
                                                 McKM.Resources.Strings.Requisites,
                                                new Func<double>(() => { return SizeY; }),
                                                null);

                case "rfCalcMode":
                    var rfCalcModeProp = new RfExclusiveLocalizedCollectionProperty<RfCalculationMode>("rfCalcMode",
                                                                                                       McKM.Resources.Strings.Consider,
                                                                                                       McKM.Resources.Strings.Requisites,
                                                                                                       RfPropertiesUtils.GetLocalizedCalculationModes(),
                                                                                                       new Func<RfCalculationMode>(() => { return CalcMode; }),
                                                                                                       new Func<RfCalculationMode, bool>((RfCalculationMode value) => { return SetCalcMode(value); }));
                    // Standard grids show the mode but cannot change it.
                    rfCalcModeProp.SetReadOnly(!bCustom);
                    return rfCalcModeProp;

                case "_pos":
                    // _pos can be looked up by name even though GetProperties does not list it.
                    return new RfIntProperty("_pos",
                                             McKM.Resources.Strings.Position,
                                             McKM.Resources.Strings.BOM,
                                            new Func<int>(delegate () { return AsmPosition; }),
                                            new Func<int, bool>(delegate (int i) { return SetAsmPosition(i); }));
            }

            // Names not matched above are split into a base name and a trailing digit; e.g.
            // barClass1 becomes barClass with index 1 and goes to the horizontal distribution.
            string tempName = name;
            int distrIdx = -1;
            if (tempName.Length > 0)
            {
                int lastIdxOfTempName = tempName.Length - 1;
                char temp = tempName[lastIdxOfTempName];
                // Only the last character is parsed, so a name ending in 12 gets index 2 and falls
                // through to null below.
                if (int.TryParse(temp.ToString(), out distrIdx))
                {
                    tempName = tempName.Remove(lastIdxOfTempName);
                }
                else
                    distrIdx = -1;
            }

            // Any index other than 0 or 1, or a name with no trailing digit, yields null.
            switch (distrIdx)
            {
                case 1:
                    return m_horizontalDistrib.GetProperty(tempName, McKM.Resources.Strings.LongitudinalDistrib);
                case 0:
                    return m_verticalDistrib.GetProperty(tempName, McKM.Resources.Strings.TransverseDistrib);
            }

            return null;
        }
        #endregion

        #region Inner classes

        /// <summary>
        /// One bar direction of the grid. It holds no values of its own and reads everything from
        /// the owning grid's node or from bound object nodes, using names suffixed with m_idx.
        /// </summary>
        public class RfInnerMetaDistrib
        {
            public readonly int m_idx;
            public readonly RfMetaGrid m_grid;

            #region properties

            public string Standard
            {
                get
                {
                    if (PrjNode == null)
                        return "";

                    // No try/catch here, so a non-string value under barStandard makes the cast
                    // throw.
                    return (string)BasePrjNode.ObjectProperties.GetValueEx("barStandard" + m_idx, "");
                }
            }

            public string StandardClass
            {
                get
                {
                    if (PrjNode == null)
                        return "";

                    return (string)BasePrjNode.ObjectProperties.GetValueEx("barClass" + m_idx, "");
                }
            }

            public double Diameter
            {
                get
                {
                    // 1.0 is kept when there is no node or the conversion fails.
                    double diameter = 1.0;
                    if (PrjNode == null)
                        return diameter;

                    try
                    {
                        diameter = Convert.ToDouble(BasePrjNode.ObjectProperties.GetValueEx("barDiameter" + m_idx, 1.0));
                    }
                    catch
                    { }
                    return diameter;
                }
            }

            public double MassPerUnit
            {
                get
                {
                    if (PrjNode == null)
                        return 0.0;

                    try
                    {
                        return Convert.ToDouble(BasePrjNode.ObjectProperties.GetValueEx("rfMassPerUnit" + m_idx, 0.0));
                    }
                    catch
                    { }
                    return 0.0;
                }
            }

            /// <summary>
            /// Конструктивная длина
            /// </summary>
            public double BarLength
            {
                get
                {
                    if (PrjNode == null)
                        return 0.0;
                    try
                    {
                        return Convert.ToDouble(BasePrjNode.ObjectProperties.GetValueEx("rfBarLng" + m_idx, 0.0));
                    }
                    catch
                    { }
                    return 0.0;
                }
            }

            /// <summary>
            /// Расчетная длина
            /// </summary>
            public double DispatchLength
            {
                get
                {
                    // 0.1 is both the default and the smallest value SetDispatchLength accepts.
                    if (PrjNode == null)
                        return 0.1;

                    try
                    {
                        return Convert.ToDouble(BasePrjNode.ObjectProperties.GetValueEx("rfDispLng" + m_idx, 0.1));
                    }
                    catch
                    { }
                    return 0.1;
                }
            }

            /// <summary>
            /// Доля округления длины стержней в раскладке
            /// </summary>
            public string StrBypassLength
            {
                get
                {
                    if (PrjNode == null) return "0";
                    try
                    {
                        // Kept as text so a form accepted by SetStrBypassLength is shown as
                        // stored.
                        return Convert.ToString(BasePrjNode.ObjectProperties.GetValueEx("rfBypassLng" + m_idx, "0"));
                    }
                    catch { }
                    return "0";
                }

            }

            /// <summary>
            /// Коэффициент величины длины стержня
            /// </summary>
            public string StrLengthCoefficient
            {
                get
                {
                    // The default text is "1".
                    if (PrjNode == null)
                        return "1";

                    try
                    {
                        return Convert.ToString(BasePrjNode.ObjectProperties.GetValueEx("rfStrLngCoeff" + m_idx, "1"));
                    }
                    catch { }
                    return "1";
                }
            }

            /// <summary>
            /// Тип кратности длины при раскладке
            /// </summary>
            public RfBypassType BypassType
            {
                get
                {
                    if (PrjNode == null) return RfBypassType.None;
                    try
                    {
                        // Stored as an int under rfBpsType plus the index; None when missing or
                        // unreadable.
                        return (RfBypassType)Convert.ToInt32(BasePrjNode.ObjectProperties.GetValueEx("rfBpsType" + m_idx, 0));
                    }
                    catch { }
                    return RfBypassType.None;
                }
            }

            /// <summary>
            /// The grid's raw node, used only for null checks; BasePrjNode below supplies the
            /// values.
            /// </summary>
            public McPrjNode PrjNode
            { get { return m_grid.m_PrjNode; } }
            public McPrjNode BasePrjNode
            { get { return m_grid.BasePrjNode; } }

            #endregion

            /// <summary>
            /// Internal: distributions are created inside this assembly, here by the RfMetaGrid
            /// constructor, with idx 0 or 1.
            /// </summary>
            internal RfInnerMetaDistrib(RfMetaGrid grid, int idx)
            {
                this.m_idx = idx;
                this.m_grid = grid;
            }

            #region methods

            /// <summary>
            /// Returns the cut entries followed by the uncut one; the cut list itself is reused as
            /// the result.
            /// </summary>
            public List<RfMetaBarEntry> GetRfBarEntries(bool bIncludeInSpecOnly, bool bSinglePart)
            {
                List<RfMetaBarEntry> uncutEntries;
                List<RfMetaBarEntry> cutEntries;
                GetRfBarEntries(bIncludeInSpecOnly, bSinglePart, out uncutEntries, out cutEntries);
                cutEntries.AddRange(uncutEntries);
                return cutEntries;
            }

            /// <summary>
            /// Получить коллекцию стержней и нарезку
            /// </summary>
            /// <param name="bIncludeInSpecOnly"> все объекты </param>
            /// <param name="bSinglePart"> одна часть, одна позиция ? </param>
            /// <param name="uncutEntries" out list of RfMetaBarEntry />
            /// <param name="cutEntries" out list of RfMetaBarEntry />
            public void GetRfBarEntries(bool bIncludeInSpecOnly, bool bSinglePart, out List<RfMetaBarEntry> uncutEntries, out List<RfMetaBarEntry> cutEntries)
            {
                uncutEntries = new List<RfMetaBarEntry>(1);
                cutEntries = new List<RfMetaBarEntry>();

                // Read once, so every entry built in this call carries the same mode.
                RfCalculationMode calcMode = m_grid.CalcMode;

                // Template entry whose count grows with each uncut object; cut entries are cloned
                // from it, so they share its standard, class, diameter, mass per unit and bypass
                // settings.
                RfMetaBarEntry uncutEntry = new RfMetaBarEntry();
                //прицепляем первый стержень
                uncutEntry.m_sStandard = this.Standard;
                uncutEntry.m_sClass = this.StandardClass;
                uncutEntry.m_rDiameter = this.Diameter;
                uncutEntry.m_rMassPerUnit = this.MassPerUnit;
                uncutEntry.m_sDesignation = this.Standard;
                uncutEntry.m_calcMode = calcMode;
                // Uses the grid-level constructive length, not the per-object rfBarLng that
                // GetBarLengthFromObjectNode reads.
                uncutEntry.m_rLength = this.BarLength;
                // Set before any cloning, so cut entries inherit the bypass settings.
                uncutEntry.SetBypassParams(this);

                List<McObjNode> boundObjs = m_grid.GetBoundObjects(bIncludeInSpecOnly);
                // Single-part mode keeps only the first bound object, giving the bars of one grid.
                // With no bound objects the list stays empty and no entries result.
                if (bSinglePart)
                {
                    McObjNode singlePartNode = null;
                    if (boundObjs.Count > 0)
                    {
                        singlePartNode = boundObjs[0];
                        boundObjs.Clear();
                        boundObjs.Add(singlePartNode);
                    }
                }

                foreach (McObjNode node in boundObjs)
                {
                    if (RfMetaGrid.UseCutInSpec(node))
                    {
                        // GetCutBarsMap yields pairs of length (Item1) and count (Item2) for this
                        // distribution index.
                        var cutMap = GetCutBarsMap(node, m_idx);
                        foreach (var kvp in cutMap)
                        {
                            // Lengths equal within Util.FEQ share one entry across all objects;
                            // pairs (2.5, 4) and (2.5, 3) from two objects give one entry of
                            // length 2.5 and count 7.
                            RfMetaBarEntry cutEntry = cutEntries.FirstOrDefault(ent => Util.FEQ(ent.m_rLength, kvp.Item1));
                            if (cutEntry == null)
                            {
                                cutEntry = uncutEntry.GetClone();
                                cutEntry.m_rLength = kvp.Item1;
                                // Reset because the clone carries the template's running uncut
                                // count.
                                cutEntry.m_iCount = 0;
                                cutEntries.Add(cutEntry);
                            }
                            cutEntry.m_iCount += kvp.Item2;
                        }
                    }
                    else
                    {
                        // Uncut objects add their rfElsCount; objects with 12 and 8 elements give
                        // one entry of 20 bars at BarLength.
                        uncutEntry.m_iCount += GetElementsCountFromObjectNode(node);
                    }
                }
                // The uncut entry is returned only when some uncut object added bars, so a grid
                // whose objects are all cut yields cut entries only.
                if (uncutEntry.m_iCount > 0)
                {
                    uncutEntries.Add(uncutEntry);
                }
            }

            /// <summary>
            /// Получения массы всех стержней одного распределения сетки (одно направление, одно распределение)
            /// </summary>
            /// <param name="bIncludeInSpecOnly"> все объекты </param>
            public double GetTotalMass(bool bIncludeInSpecOnly)
            {
                try
                {
                    // Covers all bound objects; each entry's GetMass works from that entry's own
                    // fields.
                    return GetRfBarEntries(bIncludeInSpecOnly, false).Sum(ent => ent.GetMass());
                }
                catch
                { }
                return 0.0;
            }

            /// <summary>
            /// Получения массы одного изделия сетки (одно направление, одно распределение)
            /// </summary>
            /// <param name="bIncludeInSpecOnly"> все объекты </param>
            public double GetPartMass(bool bIncludeInSpecOnly)
            {
                try
                {
                    // Single-part mode, so only the first bound object's bars count toward the
                    // mass.
                    return GetRfBarEntries(bIncludeInSpecOnly, true).Sum(ent => ent.GetMass());
                }
                catch
                { }
                return 0.0;
            }
            #endregion

            #region properties dialog

            public ICollection<McDynamicProperty> GetProperties()
            {
                string sCategory = "";

                // The category depends on m_idx; any other index leaves it empty.
                if (m_idx == 1)
                    sCategory = McKM.Resources.Strings.LongitudinalDistrib;
                else if (m_idx == 0)
                    sCategory = McKM.Resources.Strings.TransverseDistrib;

                var properties = new List<McDynamicProperty>
                {
                        GetProperty("rfStandard", sCategory), //Сортамент

                        GetProperty("barClass", sCategory), //класс
                        GetProperty("barDiameter", sCategory), //и диаметр

                        GetProperty("rfBpsType", sCategory),
                        GetProperty("rfDispLng", sCategory),
                        GetProperty("rfBypassLng", sCategory),
                        GetProperty("rfStrLngCoeff", sCategory),
                };

                return properties;
            }

            public RfDynamicProperty GetProperty(string name, string sCategory)
            {
                if (PrjNode == null || name == null)
                    return null;

                // The display number is the index plus one, so the vertical distribution (0) is
                // labelled 1 and the horizontal one (1) is labelled 2.
                int iDistrWidthIndex = m_idx + 1;
                // The bypass type can be edited only in running-meters mode.
                bool useBypass = m_grid.CalcMode == RfCalculationMode.ByRunningMeters;

                // Read once; it decides which of the length fields below are shown.
                RfBypassType bypassType = BypassType;
                RfDynamicProperty prop = null;
                switch (name)
                {
                    case "rfStandard":
                        // Ids carry the m_idx suffix so that the grid's GetProperty can route them
                        // back to this distribution.
                        return new RfStringProperty("rfStandard" + m_idx,
                                                     string.Format("{0} {1}", McKM.Resources.Strings.Standard, iDistrWidthIndex),
                                                    sCategory,
                                                    new Func<string>(() => { return Standard; }),
                                                    null);

                    case "barClass":
                        return new RfStringProperty("barClass" + m_idx,
                                                     string.Format("{0} {1}", McKM.Resources.Strings.Class, iDistrWidthIndex),
                                                    sCategory,
                                                    new Func<string>(() => { return StandardClass; }),
                                                    null);

                    case "barDiameter":
                        return new RfDoubleProperty("barDiameter" + m_idx,
                                                     string.Format("{0} {1}", McKM.Resources.Strings.Diameter, iDistrWidthIndex),
                                                    sCategory,
                                                    new Func<double>(() => { return Diameter; }),
                                                    null);

                    case "rfBpsType":
                        var rfBpsTypeProp = new RfExclusiveLocalizedCollectionProperty<RfBypassType>("rfBpsType" + m_idx,
                                                                                                     string.Format("{0} {1}", McKM.Resources.Strings.BypassRods, iDistrWidthIndex),
                                                                                                     sCategory,
                                                                                                     RfPropertiesUtils.GetLocalizedBypassTypes(),
                                                                                                     new Func<RfBypassType>(() => { return BypassType; }),
                                                                                                     new Func<RfBypassType, bool>(SetBypassType));
                        rfBpsTypeProp.SetReadOnly(!useBypass);
                        return rfBpsTypeProp;

                    case "rfDispLng":
                        var rfDispLngProp = new RfDoubleProperty("rfDispLng" + m_idx,
                                                                 string.Format("{0} {1}, м", McKM.Resources.Strings.DispatchBarLength, iDistrWidthIndex),
                                                                 sCategory,
                                                                 new Func<double>(() => { return DispatchLength; }),
                                                                 new Func<double, bool>(SetDispatchLength));
                        // The dispatch length is shown only when the bypass type is ByLength.
                        rfDispLngProp.SetBrowsable(bypassType == RfBypassType.ByLength);
                        return rfDispLngProp;

                    case "rfBypassLng":
                        var rfBypassLngProp = new RfStringProperty("rfBypassLng" + m_idx,
                                                                   string.Format("{0} {2}, {1}", McKM.Resources.Strings.BypassLength, McKM.Resources.Strings.Tbl_mm, iDistrWidthIndex),
                                                                   sCategory,
                                                                   new Func<string>(() => { return StrBypassLength; }),
                                                                   new Func<string, bool>(SetStrBypassLength));
                        rfBypassLngProp.SetBrowsable(bypassType == RfBypassType.ByLength);
                        return rfBypassLngProp;

                    case "rfStrLngCoeff":
                        var rfStrLngCoeff = new RfStringProperty("rfStrLngCoeff" + m_idx,
                                                                 string.Format("{0} {1}", McKM.Resources.Strings.LengthCoefficient, iDistrWidthIndex),
                                                                 sCategory,
                                                                 new Func<string>(() => { return StrLengthCoefficient; }),
                                                                 new Func<string, bool>(s => { return SetStrLengthCoefficient(s); }));
                        // The coefficient is shown only for the LengthCoefficient bypass type.
                        rfStrLngCoeff.SetBrowsable(bypassType == RfBypassType.LengthCoefficient);
                        return rfStrLngCoeff;
                }
                // Unknown names return null.
                return prop;
            }

            /// <summary>
            /// Установить длину добавки
            /// </summary>
            public bool SetStrBypassLength(string value)
            {
                // The ref argument lets the parser rewrite the text before it is compared and
                // stored; unparseable input is rejected.
                if (!RfUtil.TryParseDiameterFactor(ref value, out double iValue))
                    return false;

                // Unchanged text is a no-op and returns false.
                if (value == StrBypassLength)
                    return false;

                // Negative values are refused; zero is accepted.
                if (Util.FLT(iValue, 0.0))
                    return false;

                BasePrjNode.ObjectProperties["rfBypassLng" + m_idx] = value;
                return true;
            }

            public bool SetDispatchLength(double value)
            {
                // Values under 0.1 are refused, matching the getter's 0.1 default.
                if (Util.FLT(value, 0.1))
                    return false;

                // No write happens when the value equals the current one within FEQ tolerance.
                if (Util.FEQ(DispatchLength, value))
                    return false;

                BasePrjNode.ObjectProperties["rfDispLng" + m_idx] = value;
                return true;
            }

            public bool SetBypassType(RfBypassType value)
            {
                // Returns false when unchanged and true after storing the new type.
                if (BypassType == value)
                    return false;

                BasePrjNode.ObjectProperties["rfBpsType" + m_idx] = value;
                return true;
            }

            public bool SetStrLengthCoefficient(string value)
            {
                // Parsed the same way as the bypass length: negatives are refused and zero is
                // accepted.
                if (!RfUtil.TryParseDiameterFactor(ref value, out double lengthCoefficient))
                    return false;

                if (value == StrLengthCoefficient)
                    return false;

                if (Util.FLT(lengthCoefficient, 0.0))
                    return false;

                BasePrjNode.ObjectProperties["rfStrLngCoeff" + m_idx] = value;
                return true;
            }

            #endregion

            /// <summary>
            /// Получить кол-во элементов для объекта
            /// </summary>
            public int GetElementsCountFromObjectNode(McObjNode node)
            {
                // Reads the count from a bound object's node, not from the grid's node; null or
                // unreadable input gives 0.
                if (node == null)
                    return 0;
                try
                {
                    return Convert.ToInt32(node.ObjectProperties.GetValueEx("rfElsCount" + m_idx, 0));
                }
                catch
                { }
                return 0;
            }

            /// <summary>
            /// Получить общую длину части объекта
            /// </summary>
            public double GetLengthFromObjectNode(McObjNode node)
            {
                // Ten elements of constructive length 1.5 give a total length of 15.
                double count = GetElementsCountFromObjectNode(node);
                double barLength = GetBarLengthFromObjectNode(node);
                return count * barLength;
            }

            /// <summary>
            /// Получить конструктивную длину стержня
            /// </summary>
            public double GetBarLengthFromObjectNode(McObjNode node)
            {
                // Per-object constructive length; 0.0 for a null node or an unreadable value.
                if (node == null)
                    return 0.0;
                try
                {
                    return Convert.ToDouble(node.ObjectProperties.GetValueEx("rfBarLng" + m_idx, 0.0));
                }
                catch
                { }
                return 0.0;
            }
            
            /// <summary>
            /// Получить массу стержня на единицу длины
            /// </summary>
            public double GetMassPerUnitFromObjectNode(McObjNode node)
            {
                // Per-object mass per unit length; 0.0 for a null node or an unreadable value.
                if (node == null)
                    return 0.0;
                try
                {
                    return Convert.ToDouble(node.ObjectProperties.GetValueEx("rfMassPerUnit" + m_idx, 0.0));
                }
                catch
                { }
                return 0.0;
            }
        }

        #endregion
    }
}
