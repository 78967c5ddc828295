/*
 * Builds a table listing reinforcement bar details, each row holding a position label and a scaled
 * sketch of the bar shape. FillSpecTable loads the table layout from a stored template and walks
 * every subgroup of the root group. It turns each contained reinforcement object into detail
 * elements through CreateDetailElements. The elements are sorted by position, the template data
 * row is copied to fit them, and each row gets its label, its geometry and, when notes are on, a
 * note row below it. UpdateTitleCell then writes the root group's list name into the top-left
 * cell.
 */
using Pelvira.Symbols.Tables;
using System;
using System.Collections.Generic;
using System.Linq;
using McKM.Resources;
using Pelvira;
using Pelvira.Projects;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;

namespace McKM
{
    public class RfListOfDetailsTable : RfSpecificationTable
    {
        #region Public members

        /// <summary>
        /// Fallback template id, used when the parameter read in FillSpecTable is absent or zero.
        /// </summary>
        public const long TEMPLATE_DB_ID = 5103972131029064770;

        public static bool IsAutoUpdate => RfUtil.GetPMBoolParamOrDefault(33119, false);

        public override RfSpecificationType SpecType
        {
            get
            {
                return RfSpecificationType.DetailsList;
            }
        }

        public override List<McTable> GetTablesFromGroup(KmGroup group, string sCtxName)
        {
            return group.GetRfDetailsLists(sCtxName);
        }

        public override bool BindTableToGroup(KmGroup group, string sCtxName)
        {
            return group.BindRfListOfDetails(m_Table, sCtxName);
        }

        protected override Pelvira.hresult FillSpecTable(KmGroup rootGroup, object ctxObject)
        {
            // Both the table and the root group are required; if either is missing the method
            // fails before the table is changed.
            if (m_Table == null) return Pelvira.hresult.e_Fail;            
            if (rootGroup == null) return Pelvira.hresult.e_Fail;

            //чистка таблицы
            ClearTable(m_Table);

            //получим базовый объект штампа
            long basePID = RfUtil.GetPMInt64ParamOrDefault(30019, TEMPLATE_DB_ID);
            // A stored id of zero is treated the same as no setting, so loading always has a
            // nonzero id to try.
            if (basePID == 0) basePID = TEMPLATE_DB_ID;
            if (!m_Table.LoadFromBase(basePID)) return Pelvira.hresult.e_Fail;

            // The template needs at least two columns and two rows, since column 0 takes the
            // position and column 1 the geometry.
            if (m_Table.Columns.Count < 2 || m_Table.Rows.Count < 2) return Pelvira.hresult.e_Fail;

            var allElementElements = new List<RfDetailElement>();
            ICollection<KmGroup> allGroups = GetAllSubGroups(rootGroup, true);

            //способ отображения стержней
            RfBarInstance.ViewType viewType;
            // Any value other than 1, including the default 0, gives a plain line view.
            switch (RfUtil.GetPMInt32ParamOrDefault(30041, 0))
            {
                case 1:
                    viewType = RfBarInstance.ViewType.SimpleContour;
                    break;
                default:
                    viewType = RfBarInstance.ViewType.Line;
                    break;
            }
            int iLineWeight = RfUtil.GetPMInt32ParamOrDefault(30043, 60);

            //цикл по элементам армирования полученных групп
            foreach (var group in allGroups)
            {
                foreach (var reinfElement in group.GetContainedRfMetaObjects())
                {
                    allElementElements.AddRange(CreateDetailElements(reinfElement, viewType, iLineWeight, group.ShowAllObjsPosNum));

                }
            }

            // Sorting by length first and then by text puts shorter positions first, so "2" comes
            // before "10", where a plain text sort would put "10" first.
            allElementElements = allElementElements.OrderBy(e => e.m_sPostion.Length).ThenBy(e => e.m_sPostion).ToList();

            //сброс всех ячеек до одной строки
            int iFirstDataRow = 6;
            // Rows from index 6 on are removed, leaving indexes 0 to 5; index 5 is the single data
            // row that the copies below repeat.
            int rowsToDelete = (m_Table.Rows.Count - iFirstDataRow);
            if (rowsToDelete > 0) m_Table.Rows.DeleteRange(iFirstDataRow, rowsToDelete);
            // The table scale converts between the sheet size of the cells and the model size of
            // the geometry.
            double tSc = m_Table.DbEntity.Scale;

            //параметры пользователя
            bool bIsNeedFooterNote = RfUtil.GetPMBoolParamOrDefault(33052, false);

        //Ячейка для выноски положения элемента и ячейка для детали
            for (int j = 0; j < allElementElements.Count; j++)
            {
                // Each element after the first adds one copy of the last row, and each element
                // adds another copy when notes are on. So n elements get n rows, or 2n rows laid
                // out as an element row followed by a note row. For n = 3 with notes that is 5
                // copies, giving data rows 5 to 10.
                if (j > 0) m_Table.Rows.Copy(m_Table.Rows.Count - 1);
                if (bIsNeedFooterNote) m_Table.Rows.Copy(m_Table.Rows.Count - 1);
            }

            // Starts at row index 5, the remaining template data row.
            int currentRowIdx = iFirstDataRow - 1; // сбросить
            //цикл по всем строкам таблицы
            for (int i = 0; i < allElementElements.Count; i++)
            {
                var oElement = allElementElements[i];
                m_Table[currentRowIdx, 0].Value = oElement.m_sPostion;

                Cell geomCell = m_Table[currentRowIdx, 1];

                // Row height is set to the geometry column width so that the sketch cell is
                // square.
                double cellHeight = m_Table.Columns[1].Width;
                m_Table.Rows[currentRowIdx].Height = cellHeight;
                geomCell.TextIndent = 2;
                // Keeps 4 units of margin inside the cell and converts the rest to model size with
                // the table scale; a 30-wide cell at scale 1 lets the sketch span 26.
                double maxGeomSize = (cellHeight - 4) * tSc;
                var bndBlock = BoundBlock.Merge(oElement.m_geomsList.Select(g => g.BndBlock).ToArray(), true);
                double width = bndBlock.SizeByX;
                double height = bndBlock.SizeByY;
                double globalScale = 1;
                // The larger side of the merged bounds is fitted to the cell. Bounds of 100 by 40
                // with a limit of 26 give a factor of 0.26, so the scaled height is 10.4 at scale
                // 1.
                if (Util.FGT(width, height))
                    globalScale = maxGeomSize / width;
                else
                    globalScale = maxGeomSize / height;
                // The scaled height, converted back to sheet units, is assigned as the cell text
                // height before the graphics are attached.
                double geomScaledHeight = (height * globalScale) / tSc;
                geomCell.TextHeight = geomScaledHeight;
                geomCell.SetCellGraphics(oElement.m_geomsList, true, true);

                if (bIsNeedFooterNote)  //выноска с обозначением уставновки
                {
                    // The note text goes into the geometry column of the row right after the
                    // element row.
                    Cell noteCell = m_Table[currentRowIdx + 1, 1];
                    noteCell.Value = oElement.m_sFooterNote;
                    noteCell.HorizontalTextAlign = HorizTextAlign.Right;

                    noteCell.SetBorderLineweight(BorderTypesEnum.Horizontal, -9);
                    m_Table[currentRowIdx + 1, 0].SetBorderLineweight(BorderTypesEnum.Horizontal, -9);
                    // The note row is sized to its text height plus 4 units, and the index then
                    // skips both rows of the pair.
                    m_Table.Rows[currentRowIdx + 1].Height = noteCell.TextHeight + 4;
                    currentRowIdx += 2;
                }
                else currentRowIdx++;
            }

            UpdateTitleCell(rootGroup);

            return Pelvira.hresult.s_Ok;
        }


        public override void UpdateTitleCell(KmGroup rootGroup)
        {
            if (rootGroup == null) return;

            m_Table[0, 0].Value = rootGroup.DetailsListName;
        }

        #endregion Public members

        #region Private members

        /// <summary>
        /// Holds one entry of the list: its position label, its sketch geometry in model space and
        /// the bar note text.
        /// </summary>
        private class RfDetailElement
        {
            public string m_sPostion = null;
            public readonly List<EntityGeometry> m_geomsList = new List<EntityGeometry>();
            public string m_sFooterNote = null;
        }

        //
        // Вернуть список элементов ведомости деталей {номер позиции в сборке, элемент ведомости}
        // из элемента армирования
        //
        private static List<RfDetailElement> CreateDetailElements(RfMetaObject rfmo, RfBarInstance.ViewType viewType, int iLineWeight
            , bool bAsmPosition)
        {
            var resElemsList = new List<RfDetailElement>();

            // Objects with no counted instances yield an empty list.
            if (rfmo.GetCount(true) == 0) return resElemsList;

            //масштаб прорисовки
            double drawScale = RfUtil.GetPMDoubleParamOrDefault(30046, 50);
            bool bDrawLenKey = RfUtil.GetPMBoolParamOrDefault(33051, false);
            bool bSpecDeniedNotSpace = RfUtil.GetPMBoolParamOrDefault(33121, false);
            // A zero scale would make the 1/drawScale factor passed to the dimension geometry
            // infinite, so 50 is used instead.
            if (Util.FEQ(drawScale, 0))
                drawScale = 50; //значение по умолчанию на случай ошибок
            // Holds the outlines already drawn. They are compared with a tolerance through
            // IsEqualTo, so the set is scanned with Any rather than used for lookup.
            var elsWithUnsProjection = new HashSet<Pelvira.Geometry.Polyline3d>();
            // Only bar objects produce entries; any other object returns the empty list.
            if (rfmo is RfMetaBar) //для стержневых элементов
            {
                List<McObjNode> boundObjs = rfmo.GetBoundObjects(true);
                var frontProj = new List<RfBarInstance>();
                var axonometry = new List<RfBarInstance>();
                foreach (McObjNode objNode in boundObjs)
                {
                    McDbEntity dbEnt = objNode.GetObject();
                    if (dbEnt == null) continue;
                    var barInst = dbEnt.Entity as RfBarInstance;
                    if (barInst == null) continue;

                    if (barInst.Projection == RfProjectionView.Axonometry)//аксонометрия
                        axonometry.Add(barInst);
                    else
                        frontProj.Add(barInst);
                }

                // Axonometric instances are used only when no other projection exists, and then
                // only the first one.
                if (frontProj.Count == 0 && axonometry.Count > 0) { frontProj.Add(axonometry.First()); }



                //цикл по стержневым объектам
                foreach (RfBarInstance oBar in frontProj)
                {
                    Polyline3d outline = oBar.GetResultShapeLocalPolyline();
                    Pelvira.Geometry.LineSeg3d line3d;
                    // Bars with no outline or a straight outline get no sketch.
                    if (outline == null || outline.IsLinear(out line3d, KmUtil.Tol)) continue;
                    // A bar whose outline matches one already taken, within tolerance, is skipped,
                    // so equal shapes appear once per object.
                    if (elsWithUnsProjection.Any(pl => pl.IsEqualTo(outline, KmUtil.Tol))) continue;
                    elsWithUnsProjection.Add(outline);


                    List<EntityGeometry> barsGeoms = oBar.GetFrontalProjectionGeometry(viewType, System.Drawing.Color.Black, iLineWeight);
                    if (barsGeoms == null || barsGeoms.Count == 0) continue;

                    // FillSpecTable passes only Line or SimpleContour, so for calls from there
                    // this is always true.
                    bool bNeedLenKey = (viewType != RfBarInstance.ViewType.Axonometric);

                    Matrix3d barToModel;
                    oBar.GetECS(out barToModel);
                    // The geometry comes in the bar's own coordinates and is moved to model space
                    // with its ECS before the dimensions are added.
                    barsGeoms.ForEach(g => g.TransformBy(barToModel));
                    barsGeoms.AddRange(oBar.GetSketchDimensionsGeometry(bNeedLenKey, 1.0 / drawScale, bDrawLenKey, bSpecDeniedNotSpace));

                    var detElem = new RfDetailElement();
                    // Groups with ShowAllObjsPosNum use the assembly position; others use the part
                    // position.
                    detElem.m_sPostion = bAsmPosition ? rfmo.AsmPosition.ToString() : rfmo.PartPosition;
                    detElem.m_geomsList.AddRange(barsGeoms);


                    string sFooterNote = String.Format("{0}{1} {2}"
                        , Strings.Rf_DiameterSign
                        , oBar.Diameter
                        , oBar.StandardClass);
                    var distrInstance = oBar.GetParentDistribution();
                    if (distrInstance != null)//выводится примечание с построением (Ш.150)
                    {
                        // The first range's step length is rounded with Math.Round, which rounds
                        // halves to even, so 149.6 gives 150 and 150.5 also gives 150.
                        sFooterNote += " Ш." + Math.Round(distrInstance.FirstDiapason.StepLength).ToString();
                    }
                    detElem.m_sFooterNote = sFooterNote;

                    resElemsList.Add(detElem);
                }
            }
            return resElemsList;
        }
        #endregion Private members
    }
}
