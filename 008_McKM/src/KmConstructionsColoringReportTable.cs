/*
 * Builds a painting report table that lists, for each structural assembly, the surface area of
 * each kind of construction element, followed by a grand total. InitDescriptions walks the active
 * group recursively through AddGroupDescriptions. That walk fills the shared maDescriptions
 * dictionary, keyed by group ID, with a list of KmConstructionDescription and an insert multiplier
 * for each group. Profiles, plates and fences each have a helper that builds descriptions and
 * merges them through AddDescription, so entries with equal element type, section, designation and
 * standard have their areas summed. FillCurrentKMDTable then loads the template, sizes the table
 * from those lists, writes one block of rows per group sorted by name, and ends with a total row.
 */
using System.Collections.Generic;
using System.Linq;
using Pelvira;
using Multicad.AppServices;
using Pelvira.DatabaseServices;
using Pelvira.Mc3D;
using Pelvira.Objects;
using Pelvira.Symbols.Tables;
using Pelvira.Geometry;

namespace McKM
{
    //Отчет по количеству конструкций окраски
    public class KmConstructionsColoringReportTable: KmCmnFunctionsOfKMDTable
    {
        /// <summary>
        /// Starts at 4, but the constructor sets it to 2. It is the number of decimal places used
        /// when rounding areas in the table.
        /// </summary>
        protected int mnCountValuesAfterPoint = 4;

        /// <summary>
        /// Finds the localized subtype name of a meta object by looking up the project's "PartKM"
        /// element type and the object's type ID. Returns null when the project has no such element
        /// type, and that null then becomes the description's element-type key.
        /// </summary>
        static string GetElementType(IKmGenericMetaObj metaObj)
        {
            RfElementType elementType = metaObj.Project.GetRfElement("PartKM");
            if (elementType == null)
                return null;

            RfElementType.RfTypeData eleData;
            elementType.GetSubTypeByID(metaObj.ObjectTypeID, out eleData);
            return eleData.m_sLocalName;
        }

        public KmConstructionsColoringReportTable()
        {
            mTableType = KMDSpecificationType.ConstructionsColoringReport;
            // Overrides the field initializer, so areas are rounded to two decimals.
            mnCountValuesAfterPoint = 2;
            mDefaultTemplateId = 6190140760185409109;
            mIdParamInXml = 33409;
        }

        //загрузка параметров из xml
        protected override void LoadParams()
        {
            // When the template ID cannot be loaded, the row height keeps its previous value.
            if (!LoadTemplateId())
                return;

            mnRowHeight = 8;
        }
        public void ShowUpdatedTable(KmGroup activegroup, KmGroup ctxGroup,
            bool bAutoUpdate = false)
        {
            // Passes both groups and the auto-update flag straight to the base class routine.
            ShowUpdatedKMDTable(activegroup, ctxGroup, bAutoUpdate);            
        }

        /// <summary>
        /// Merges one description into a list. List.IndexOf matches through the overridden Equals,
        /// which compares element type, section type, designation and standard. A match only adds
        /// its area to the existing entry, so the list never holds two equal keys. For example, two
        /// profiles of the same type and standard with 1.5 and 2.0 m² leave one entry of 3.5 m².
        /// </summary>
        protected static void AddDescription(List<KmConstructionDescription> aObjects, KmConstructionDescription elem)
        {
            int index = aObjects.IndexOf(elem);
            if (index < 0)
                aObjects.Add(elem);
            else
                aObjects[index].mdArea += elem.mdArea;
        }

        // добавить описание объекта
        // в список объектов таблицы
        protected static void AddMetaObjectDescription(KmMetaObject mo, List<KmConstructionDescription> aObjects)
        {
            // Meta objects with no counted instances add nothing; otherwise the description takes
            // the profile area reported by the meta object.
            if (mo.GetCount(true) == 0)
                return;
            KmConstructionDescription kmCD = new KmConstructionDescription();
            kmCD.msElementType = GetElementType(mo);
            kmCD.msSectionType = KmObject.SectionTypeToString(mo.SectionType);
            kmCD.msDesignation = mo.PartNumber;
            kmCD.msGOST = mo.PartDesignation;
            kmCD.mdArea = mo.AreaProfiles;

            AddDescription(aObjects, kmCD);
        }

        // добавить описание металлического листа в
        // список объектов для заполнения метрики окраски
        protected static void AddPlateDescription(KmMetaPlate plate,
            List<KmConstructionDescription> aObjects)
        {
            if (plate.GetCount(true) == 0)
                return; // к нетронутым вносить нечего

            KmConstructionDescription kmCD = new KmConstructionDescription();
            // Plates use their own localized type name and a fixed section-type label instead of
            // the PartKM lookup used for profiles.
            kmCD.msElementType = plate.LocalizedObjTypeName;
            kmCD.msSectionType = "Прокат листовой";
            McProperties oProps = ((McPropertySource)(plate.PrjNode)).ObjectProperties;

            // Designation and standard are read by property name from the plate node's object
            // properties.
            kmCD.msDesignation = (string)(oProps.GetValueEx("plateDesignation", ""));

            string sGOST = (string)(oProps.GetValueEx("plateStdStandard", ""));
            kmCD.msGOST = sGOST;

            kmCD.mdArea = plate.AreaPlates;

            AddDescription(aObjects, kmCD);
        }

        // площадь поверхности элемента ограждения по контуру его сечения
        protected static double GetAreaFenceMO(long uidStdPart, KmCompositeSectionType sectionType,
            double dLenMM, int iCount)
        {
            // The area is the perimeter of the element's plan contour times its length times the
            // instance count, all converted from millimetres to metres. Returns 0 when no
            // parametric object or contour is available.
            double dAreaFenceMO = 0;

            McParametricObject mo = KmMain.ParametricCache.GetCopy(uidStdPart);
            if (mo == null)
                return dAreaFenceMO;

            // The cached copy is switched to plan view and its entity updated before its contours
            // are read.
            if (mo.RealView != McParametricObject.ViewType.Plan)
            {
                mo.RealView = McParametricObject.ViewType.Plan;
                mo.ViewInXY = McParametricObject.ViewType.Plan;
            }

            mo.DbEntity.Update();

            // Контур в виде плана.
            Polyline3d Contour = null;
            // Перебор стандартов контуров модели (линий на плоскости XY).
            foreach (Polyline3d Contur in mo.Contours)
            {
                // Only the clone of the last contour in the sequence survives the loop and is
                // measured.
                Contour = ((GeEntity3d) Contur).Clone() as Polyline3d;
            }

            if (Contour == null)
                return dAreaFenceMO;

            double dLenFenceMO = Contour.Length / 1000;
            // Multi-object composite sections count the contour perimeter twice.
            if (CompositeSection.IsMutiObjectSection(sectionType))
                dLenFenceMO *= 2;
            double dLenFenceObj = dLenMM / 1000;
            // Example: a 400 mm contour, a 6000 mm element and 3 fence instances give 0.4 * 6 * 3
            // = 7.2 m², or 14.4 m² for a multi-object section.
            dAreaFenceMO = dLenFenceMO  * dLenFenceObj * iCount;

            return dAreaFenceMO;
        }

        /// <summary>
        /// Full surface of a rectangular plate in square metres: both faces plus the edge band.
        /// Example: 1000 x 500 x 10 mm gives 0.5 * 2 + 2 * 1.5 * 0.01 = 1.03 m².
        /// </summary>
        protected static double GetAreaFencePlate(double dL_mm, double dH_mm, double dT_mm)
        {
            double dPL = dL_mm / 1000;
            double dPH = dH_mm / 1000;
            double dPT = dT_mm / 1000;
            // площадь плоской поверхности
            double dSurface = dPL * dPH;
            // площадь боковой грани = (периметр)*(толщина)
            double dSurLat = 2 * (dPL + dPH) * dPT;
            // лист имеет 2 поверхности и одну боковую грань
            return dSurface * 2 + dSurLat;
        }

        /// <summary>
        /// True only when the standard part UID equals one of the three hard-coded UIDs below.
        /// </summary>
        private static bool IsPlateLenta(long StdPartUID)
        {
            // свёрнутая сталь low
            long uid_ZeroStdPart = 4963315818805668955;
            // свёрнутая сталь  high
            long uid_ZeroStdPart1 = 6174565627799346041;

            // свёрнутая сталь mega
            long uid_ZeroStdPart2 = 5472037076677164842;

            if (StdPartUID == uid_ZeroStdPart || StdPartUID == uid_ZeroStdPart1 ||
                StdPartUID == uid_ZeroStdPart2)
                return true;

            return false;
        }

        private static string GetPlateType(long StdPartUID, string sGOST)
        {
            // The standard string is checked first, so a board of that standard gets the first
            // label even if its UID is in the IsPlateLenta set. Anything matching neither test
            // gets the plain sheet label.
            if (sGOST == "ГОСТ 14918-80")
                return "Лист ОЦ";
            if (IsPlateLenta(StdPartUID) == true)
                return "Полоса";

            return "Лист";
        }
        // добавить описание конструкций из ограждения к отчету по окраске
        protected static void AddFenceDescriptionToColoringReportTable(KmMetaFence fence,
            List<KmConstructionDescription> aObjects)
        {
            // Instance count of the fence, used as the multiplier for every area this method adds.
            int iCountInstancesFence = fence.GetCount(true, false); 
            if (iCountInstancesFence == 0)
                return; // к нетронутым вносить нечего

            McProperties oProps = ((McPropertySource)(fence.PrjNode)).ObjectProperties;
            List<KmFence> aFences = fence.GetBoundFences(true);
            if (aFences.Count < 1)
                return;

            // Only the first bound fence and its first instance are read. Their categories and
            // board data stand for all instances counted above.
            List<KmFenceInst> aFenceInsts = aFences[0].GetInstances(false);
            if (aFenceInsts.Count == 0)
                return;

            KmFenceInst fenceInst = aFenceInsts[0];
            List<string> aCategory = fenceInst.NameCategory;
            // Each category of the instance yields one description, built from its element's
            // section, type dimension and standard, with its area from GetAreaFenceMO. Equal
            // descriptions across categories or fences merge in AddDescription.
            for (int i = 0; i < aCategory.Count; i++)
            {
                string sCategoryKey = aCategory[i];
                KmConstructionDescription kmCD = new KmConstructionDescription();
                kmCD.msElementType = fence.LocalizedObjTypeName;
                TypeElement oElem = fenceInst.PropsElements[sCategoryKey];
                KmCompositeSectionType eSectionType = oElem.SectionType;
                kmCD.msSectionType = KmObject.SectionTypeToString(eSectionType);
                kmCD.msDesignation = oElem.TypeDim;
                kmCD.msGOST = oElem.Standard;

                double dLenMM = oElem.Len;
                kmCD.mdArea = GetAreaFenceMO(oElem.UidStdPart, eSectionType, dLenMM, iCountInstancesFence);
                AddDescription(aObjects, kmCD);
            }

            // A fence with a board adds one more plate-type description. Its area is one plate's
            // full surface times the fence instance count.
            if (fenceInst.IsBoard)
            {
                KmConstructionDescription kmCD_b = new KmConstructionDescription();
                kmCD_b.msElementType = fence.LocalizedObjTypeName;
                // The board's UID is looked up from its standard so GetPlateType can classify it.
                long uidBoard = KmFenceInst.GetUIDForStandart(fenceInst.BoardStandard);
                kmCD_b.msSectionType = GetPlateType(uidBoard, fenceInst.BoardStandard);
                kmCD_b.msDesignation = fenceInst.BoardDimensionType;
                kmCD_b.msGOST = fenceInst.BoardStandard;

                double dLenBoard = fenceInst.LenBoard_L;
                double dHeightBoard = fenceInst.Len_Board_H;
                double dThicknessBoard = fenceInst.BoardThickness;
                kmCD_b.mdArea = GetAreaFencePlate(dLenBoard, dHeightBoard, dThicknessBoard);
                kmCD_b.mdArea *= iCountInstancesFence;
                AddDescription(aObjects, kmCD_b);
            }
        }

        // добавить описание для одной структурной сборки
        protected void AddGroupDescriptions(KmGroup group, int nInsertCount)
        {
            // Builds or extends the entry for a group and its whole subtree. nInsertCount is how
            // many times the group occurs relative to the active group, and it multiplies every
            // area written for that group.
            KmGroupObjects groupObjects;
            // Если описание структурной сборки уже есть в списке.
            if (maDescriptions.TryGetValue(group.ID.ToString(), out groupObjects))
            {
                //увеличить число вставок
                groupObjects.mnInsertCount += nInsertCount;
                // описание уже добавлено
                return;
            }

            groupObjects = new KmGroupObjects();
            groupObjects.mnInsertCount = nInsertCount;

            // Перебор описаний объектов металлоконструкций, содержащихся в группе.
            foreach (KmMetaObject metaObj in group.GetContainingMetaObjects())
            {
                // Profile descriptions are stored per single insert; the multiplier is applied
                // when the table is filled.
                AddMetaObjectDescription(metaObj, groupObjects.maObjects);
            }

            // Перебор описаний листов, содержащихся в группе.
            foreach (KmMetaPlate metaPlate in group.GetContainingMetaPlates())
            {
                // Plate descriptions merge into the same list as profiles.
                AddPlateDescription(metaPlate, groupObjects.maObjects);
            }

            // Перебор описаний ограждений, содержащихся в группе.
            // добавим конструкции из ограждений к отчету по окраске
            foreach (KmMetaFence metaObj in group.GetContainingMetaFences())
            {
                // Fence parts and boards merge into the same list as well.
                AddFenceDescriptionToColoringReportTable(metaObj, groupObjects.maObjects);
            }

            // The entry is registered before the recursion below, so a group reached again during
            // it takes the early-return path instead of being rebuilt.
            maDescriptions.Add(group.ID.ToString(), groupObjects);
            groupObjects.mGroup = group;
            // Структурные сборки.
            // Перебор дочерних структурных сборок.
            foreach (KmGroup childGroup in group.GetSubGroups())
            {
                // Child structural assemblies multiply by their own Count. Example: the active
                // group has 1, a subgroup with Count 3 gets 3, and its subgroup with Count 2 gets
                // 6.
                AddGroupDescriptions(childGroup, nInsertCount * childGroup.Count);
            }

            // Производственные сборки.
            // Перебор дочерних производственных сборок.
            foreach (KmGroup childGroup in group.GetContainingAsmOccs())
            {
                // Количество производственных сборок, в которых используется данная структурая сборка.
                int asmOccGroupCount = childGroup.GetCountOfContainingAsmOccs(true, group);
                // Production assemblies multiply by how many of them contain this structural
                // assembly.
                AddGroupDescriptions(childGroup, asmOccGroupCount * nInsertCount);
            }

        }

        // переменные для хранения описаний групп объектов ведомости
        // ключ - ИД соответствующей структурной сборки
        protected class KmGroupObjects
        {
            /// <summary>
            /// Group whose name heads its rows; set right after the entry is registered.
            /// </summary>
            public KmGroup mGroup;
            /// <summary>
            /// Merged descriptions of the group's own contents, with areas per single insert.
            /// </summary>
            public List<KmConstructionDescription> maObjects = new List<KmConstructionDescription>();
            public int mnInsertCount = 1; //кол-во вставок
        }
        /// <summary>
        /// Shared by InitDescriptions and FillCurrentKMDTable; cleared on each build and keyed by
        /// the group ID string.
        /// </summary>
        protected Dictionary<string, KmGroupObjects> maDescriptions = new Dictionary<string, KmGroupObjects>();

        // сформировать описания ведомости
        // для группы сборок без перекрестных ссылок
        public bool InitDescriptions(KmGroup activeGroup)
        {
            // Any exception during collection is swallowed and reported as false, which can leave
            // the dictionary partly filled.
            try
            {
                // начальное значение кол-во вставок активной группы
                maDescriptions.Clear();
                // The active group itself is counted once.
                AddGroupDescriptions(activeGroup, 1);
                return true;
            }
            catch
            {
            }
            return false;
        }
        /// <summary>
        /// One report row key: the four strings identify it, and mdArea accumulates.
        /// </summary>
        protected class KmConstructionDescription : System.IComparable
        {
            public string msElementType;
            public string msSectionType;
            public string msDesignation;
            public string msGOST;
            public double mdArea = 0;

            /// <summary>
            /// Orders by element type, then section, designation and standard. Only the first uses
            /// the static string.Compare, which accepts null; the rest call CompareTo on this
            /// instance's string.
            /// </summary>
            public int CompareTo(KmConstructionDescription obj)
            {
                int iRes = string.Compare(msElementType, obj.msElementType);
                if (iRes != 0)
                    return iRes;
                iRes = msSectionType.CompareTo(obj.msSectionType);
                if (iRes != 0)
                    return iRes;
                iRes = msDesignation.CompareTo(obj.msDesignation);
                if (iRes != 0)
                    return iRes;
                iRes = msGOST.CompareTo(obj.msGOST);
                if (iRes != 0)
                    return iRes;
                return 0;
            }
            public int CompareTo(object obj)
            {
                if (obj == null)
                    return 1;
                KmConstructionDescription childObj = obj as KmConstructionDescription;
                if (childObj != null)
                    return CompareTo(childObj);
                return 1;
            }

            /// <summary>
            /// Equality means CompareTo returns 0, which AddDescription relies on through
            /// List.IndexOf.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (obj == null)
                    return false;
                KmConstructionDescription kmCD = obj as KmConstructionDescription;
                if (kmCD == null)
                    return false;
                else
                    return Equals(kmCD);
            }
            public bool Equals(KmConstructionDescription elem)
            {
                if (elem is null)
                    return false;
                return CompareTo(elem) == 0;
            }

            /// <summary>
            /// XOR of the non-null string hashes, so equal field values give equal hashes.
            /// </summary>
            public override int GetHashCode()
            {
                int hash = 0;

                if (msElementType != null)
                    hash ^= msElementType.GetHashCode();
                if (msSectionType != null)
                    hash ^= msSectionType.GetHashCode();
                if (msDesignation != null)
                    hash ^= msDesignation.GetHashCode();
                if (msGOST != null)
                    hash ^= msGOST.GetHashCode();

                return hash;
            }
        };

        protected override bool FillCurrentKMDTable(bool bUpdate)
        {
            try
            {
                // A new template forces a full rebuild instead of an update.
                if (mbDrawWithNewTemplate)
                    bUpdate = false;

                // для группы за которую отвечает эта ведомость
                if (mActiveGroup == null)
                    return false;

                // узнаем начальную высоту таблицы и заполним шапку
                McTable oTempTable = null;
                // A full rebuild clears the table and reloads the template into it. An update
                // loads the template into a separate table only to read borders and fits, leaving
                // the current cells in place.
                if (bUpdate == false)
                {
                    KmSpecTable.ClearTable(m_Table);
                    if (m_Table.LoadFromBase(mTemplateId) == false)
                    {
                        KmUtil.DbgErrMsg("Table not found in database");
                        return false;
                    }
                    GetBordersFromTemplate(m_Table);
                    oTempTable = m_Table;
                }
                else //если мы хотим обновить таблицу, то каждый раз сохраняем ->
                    //dx и высоту
                {
                    McTable oNewTempTable = new McTable();
                    if (oNewTempTable.LoadFromBase(mTemplateId))
                    {
                        GetBordersFromTemplate(oNewTempTable);
                        oTempTable = oNewTempTable;
                    }
                }

                // If loading the template for an update fails, fits are not reread.
                if (oTempTable != null)
                    GetFitsFromTemplate(oTempTable);

                // сформировать описания ведомости по выбранной группе
                if (InitDescriptions(mActiveGroup) == false)
                    return false;

                SetTitleProperty(Resources.Strings.ConstructionsColoringReport);

                // проверка - занесение всех данных в ведомость
                int iRowsCount = 0;
                // One row per description in every group, plus one for the grand total. Header and
                // footer sizes are added when resizing to seven columns.
                foreach (KmGroupObjects groupObjects in maDescriptions.Values)
                    iRowsCount += (groupObjects.maObjects.Count);
                // число строчек ведомости
                // + 1 - строка общего итога
                iRowsCount += 1;


                int iTableHeader = GetHeaderSize();
                int iTableFooter = GetFooterSize();

                // Columns: 0 group number, 1 group name, 2 element type, 3 section type, 4
                // designation, 5 standard, 6 area.
                ResizeTable(iTableFooter + iTableHeader + iRowsCount, 7, mnRowHeight);

                // вспомогательная переменная для заполнения
                int iRow = iTableHeader;// Старт заполнения шапки

                // Очистка таблицы пред. перед созданием новой
                if (bUpdate)
                    ClearCells(iTableHeader);

                int iColLast = m_Table.Columns.Last().ColumnIndex;
                int iRowLast = m_Table.Rows.Last().RowIndex;
                //iRow это область после шапки, т.е. область обновления

                McTable.RectRange oRange = new McTable.RectRange(0, iTableHeader, iColLast, iRowLast);
                // Unmerges everything below the header, so merges from a previous fill do not
                // overlap the new group blocks.
                m_Table.UnMerge(oRange);


                int iNumberRow = 1;
                double dTotalAmount = 0;
                // занесение данных из массива с группами объектов в ведомость
                foreach (KmGroupObjects groupObjects in
                    maDescriptions.Values.ToList().OrderBy(e => e.mGroup.Name).ToList())
                {
                    if (groupObjects.maObjects.Count == 0)
                        continue;

                    // The number and name cells span all rows of the group.
                    McTable.RectRange oRangeGroupName = new McTable.RectRange(1, iRow, 1, iRow + groupObjects.maObjects.Count - 1);
                    m_Table.Merge(oRangeGroupName);

                    McTable.RectRange oRangeNumberGroup = new McTable.RectRange(0, iRow, 0, iRow + groupObjects.maObjects.Count - 1);
                    m_Table.Merge(oRangeNumberGroup);

                    m_Table[iRow, 1].Value = groupObjects.mGroup.Name;
                    m_Table[iRow, 0].Value = iNumberRow.ToString();
                    iNumberRow++;

                    foreach (KmConstructionDescription elem in
                        groupObjects.maObjects)
                    {
                        for (int j = 0; j < 7; j++)
                        {
                            m_Table[iRow, j].VerticalTextAlign = VertTextAlign.bottom;
                            m_Table[iRow, j].HorizontalTextAlign = HorizTextAlign.Left;
                        }

                        m_Table[iRow, 2].Value = elem.msElementType;
                        m_Table[iRow, 3].Value = elem.msSectionType.ToString();                        
                        m_Table[iRow, 4].Value = elem.msDesignation.ToString();
                        m_Table[iRow, 5].Value = elem.msGOST;

                        // Each row's area is the per-insert area times the group's insert count,
                        // rounded to mnCountValuesAfterPoint decimals, and the total sums these
                        // rounded values. Example: 1.2345 m² with 3 inserts gives 3.7035, shown as
                        // 3.7.
                        double Area = System.Math.Round(elem.mdArea * groupObjects.mnInsertCount, mnCountValuesAfterPoint);
                        dTotalAmount += Area; // общее кол-во материала
                        m_Table[iRow, 6].Value = Area.ToString();
                        iRow++;
                    }
                }

                // The total row merges columns 0 to 5 for its label.
                McTable.RectRange oTotalRange = new McTable.RectRange(0, iRow, 5, iRow);
                m_Table.Merge(oTotalRange);
                m_Table[iRow, 0].Value = Resources.Strings.Tbl_InTotal;
                m_Table[iRow, 0].HorizontalTextAlign = HorizTextAlign.Center;
                m_Table[iRow, 0].VerticalTextAlign = VertTextAlign.bottom;
                // Rounded again, since a sum of rounded doubles can carry extra binary digits.
                dTotalAmount = System.Math.Round(dTotalAmount, mnCountValuesAfterPoint);
                m_Table[iRow, 6].Value = dTotalAmount.ToString();

                return true;
            }
            catch
            {
                // Any exception during the fill is logged, and the method returns false.
                KmUtil.DbgErrMsg("Crash");
            }
            return false;
        }

    }
}
