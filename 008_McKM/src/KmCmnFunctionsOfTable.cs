/*
 * Shared table helpers that work on the table in m_Table unless a table is passed in. Template
 * formatting is handled in two steps. GetBordersFromTemplate and GetFitsFromTemplate read a sample
 * row of a template into maBorders, maLastLineBorders and the alignment arrays. SetBordersToTable,
 * SetFitsToTable and ResizeTable later copy that state onto a range of rows, so the Get calls must
 * come first. Header and footer sizes come from row section types, and resizing keeps footer rows
 * at the bottom. PlaceTableToDocument lets the user drag a new table into place, and the static
 * AutoUpdate methods walk KM groups recursively.
 */
using System;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.Xml.Schema;
using System.Linq;

using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Geometry;
using Pelvira.Symbols.Tables;
using Pelvira.DatabaseServices.MemoryTransactionManager;
using McKM;

namespace McKM
{
    /// <summary>
    /// ФункционалKM-таблиц общий с KMS-таблицами
    /// </summary>
    public class KmCmnFunctionsOfTable
    {
        //описание правил создания таблицы
        public McTable m_Table;

        // Ячейки с бордюрами для последней строки таблицы
        protected CellBorders[] maLastLineBorders = null;

        // Выравнивания ячеек для данных
        protected HorizontalFitsEnum[] maHorizontalFits = null;
        /// <summary>
        /// Per-column vertical alignments captured together with maHorizontalFits; both stay null
        /// when the template has no sample row.
        /// </summary>
        protected VerticalFitsEnum[] maVerticalFits = null;

        /// <summary>
        /// Перенос информации о бордюрах границ из объекта McTable в его строку бордюро
        /// </summary>
        /// <param name="table">Объект McTable </param>
        public void GetBordersFromTemplate(McTable table)
        {
            // maBorders is cleared first, so for a template without a sample row it stays empty
            // and SetBordersToTable then does nothing.
            maBorders.Clear();
            // The sample row is one past the header: with header rows 0 and 1, startIndex is 3.
            // Only column 0 of that row is read, for all four sides.
            int startIndex = GetHeaderSize(table) + 1;

            if (startIndex < table.Rows.Count && startIndex > 0 && table.Columns.Count > 0)
            {
                Cell cell = table[startIndex, 0];
                int lweightLeft = cell.GetBorderLineweight(BorderTypesEnum.Left);
                int lweightRight = cell.GetBorderLineweight(BorderTypesEnum.Right);
                int lweightTop = cell.GetBorderLineweight(BorderTypesEnum.Top);
                int lweightBottom = cell.GetBorderLineweight(BorderTypesEnum.Bottom);
                maBorders.Add(BorderTypesEnum.Left, lweightLeft);
                maBorders.Add(BorderTypesEnum.Right, lweightRight);
                maBorders.Add(BorderTypesEnum.Top, lweightTop);
                maBorders.Add(BorderTypesEnum.Bottom, lweightBottom);
            }

            // Бордюры для последней строки таблицы
            int footerSize = GetFooterSize();
            // GetFooterSize counts rows of m_Table. The template's last row is captured only when
            // m_Table has no footer rows; otherwise maLastLineBorders keeps its previous value.
            if (footerSize == 0)
            {
                // With footerSize 0 this is just the last row; a table with no rows returns here.
                int lastIndex = table.Rows.Count - 1 - footerSize;
                if (lastIndex < 0)
                    return;

                int columnCount = table.Columns.Count;
                maLastLineBorders = new CellBorders[columnCount];
                for (int j = 0; j < columnCount; j++)
                {
                    Cell cell = table[lastIndex, j];
                    maLastLineBorders[j] = new CellBorders();
                    maLastLineBorders[j].Init(cell);
                }
            }
        }

        /// <summary>
        /// Установка информации о бордюрах границ из McTable строки бордюров
        /// </summary>
        /// <param name="table">Объект McTable </param>
        public void SetBordersToTable(McTable table, int nStartIndex, int nLastIndex)
        {
            // Without captured borders the method returns before touching the last row as well.
            if (maBorders.Count == 0)
                return;

            // nLastIndex is inclusive; every cell in the range receives the four sampled weights.
            for (int i = nStartIndex; i <= nLastIndex; i++)
            {
                for (int j = 0; j < table.Columns.Count; j++)
                {
                    Cell cell = table[i, j];
                    foreach (var borderParam in maBorders)
                    {
                        cell.SetBorderLineweight(borderParam.Key, borderParam.Value);
                    }
                }
            }

            if (maLastLineBorders == null)
                return;

            // The captured last-line borders go to the table's final row, whatever nLastIndex was,
            // column by column up to the narrower of the two widths.
            int columnCount = Math.Min(maLastLineBorders.Length, table.Columns.Count);
            int lastLineIndex = table.Rows.Count - 1;
            for (int j = 0; j < columnCount; j++)
            {
                if (maLastLineBorders[j] != null)
                    maLastLineBorders[j].ApplyBordersToCell(table[lastLineIndex, j]);
            }
        }

        /// <summary>
        /// Перенос информации о положении ячеек из объекта McTable в переменные таблицы
        /// </summary>
        /// <param name="table">Объект McTable </param>
        public void GetFitsFromTemplate(McTable table)
        {
            // Both arrays are reset, so a template without a sample row makes SetFitsToTable fall
            // back to its defaults.
            maHorizontalFits = null;
            maVerticalFits = null;

            // Reads the same sample row as GetBordersFromTemplate, but keeps one value per column.
            int startIndex = GetHeaderSize(table) + 1;
            int columnCount = table.Columns.Count;

            if (startIndex < table.Rows.Count && startIndex > 0 && table.Columns.Count > 0)
            {
                maHorizontalFits = new HorizontalFitsEnum[columnCount];
                maVerticalFits = new VerticalFitsEnum[columnCount];
                for (int j = 0; j < columnCount; j++)
                {
                    Cell cell = table[startIndex, j];
                    maHorizontalFits[j] = cell.HorzFits;
                    maVerticalFits[j] = cell.VertFits;
                }
            }
        }

        /// <summary>
        /// Установка информации о положении ячеек из  переменных таблицы в McTable 
        /// </summary>
        /// <param name="table">Объект McTable </param>
        public void SetFitsToTable(McTable table, int nStartIndex, int nLastIndex)
        {
            for (int j = 0; j < table.Columns.Count; j++)
            {
                // Columns beyond the captured arrays, or all columns when nothing was captured,
                // get Center and Middle.
                HorizontalFitsEnum hfit = HorizontalFitsEnum.Center;
                VerticalFitsEnum vfit = VerticalFitsEnum.Middle;

                if (maHorizontalFits != null && j < maHorizontalFits.Length)
                    hfit = maHorizontalFits[j];

                if (maVerticalFits != null && j < maVerticalFits.Length)
                    vfit = maVerticalFits[j];

                for (int i = nStartIndex; i <= nLastIndex; i++)
                {
                    Cell cell = table[i, j];
                    cell.HorzFits = hfit;
                    cell.VertFits = vfit;
                }
            }
        }

        /// <summary>
        /// Изменение размеров существующей таблици 
        /// </summary>
        /// <param name="nNewRowCount">Снова размер строки</param>
        /// <param name="nNewColCount">Снова размер столбца</param>
        public void ResizeTable(int nNewRowCount, int nNewColCount, double dRowHeight = -1)
        {
            int nRowCount = m_Table.Rows.Count;
            int footerSize = GetFooterSize();
            // Rows are inserted or deleted just above the footer so footer rows stay last. Growth
            // example: 10 rows with 2 footer rows resized to 13 inserts 3 rows at index 8, moving
            // the footer to rows 11 and 12. Shrink example: the same table resized to 7 deletes 3
            // rows from index 5, leaving the footer as rows 5 and 6.
            if (nNewRowCount > nRowCount)
            {
                m_Table.Rows.AddRange(nRowCount - footerSize, nNewRowCount - nRowCount);

                if (dRowHeight > 0)
                {
                    // If the table is constructed by parameters (from KMD command),
                    // then row height is passed. It is installed only for downloaded lines.
                    int startIndex = nRowCount - footerSize;
                    int addCount = nNewRowCount - nRowCount;
                    for (int i = 0; i < addCount; i++)
                    {
                        m_Table.Rows[startIndex].Height = dRowHeight;
                        startIndex++;
                    }
                }
            }
            if (nNewRowCount < nRowCount)
            {
                m_Table.Rows.DeleteRange(nNewRowCount - footerSize, nRowCount - nNewRowCount);
            }

            int nColCount = m_Table.Columns.Count;
            if (nNewColCount > nColCount)
            {
                // New columns are added with -1 as the position argument; shrinking removes
                // columns from the right end.
                m_Table.Columns.AddRange(-1, nNewColCount - nColCount);
            }
            if (nNewColCount < nColCount)
            {
                m_Table.Columns.DeleteRange(nNewColCount, nColCount - nNewColCount);
            }

            // Formatting is reapplied from the first non-header row (index equal to the header
            // count) to the row before the footer, so rows just inserted pick up the captured
            // borders and alignments.
            int indexStart = GetHeaderSize();
            SetBordersToTable(m_Table, indexStart, m_Table.Rows.Count - 1 - footerSize);
            SetFitsToTable(m_Table, indexStart, m_Table.Rows.Count - 1 - footerSize);
        }

        public virtual List<McTable> GetTablesFromGroup(KmGroup group, KmGroup ctxGroup)
        {
            return null;
        }

        /// <summary>
        /// Writes sTitle into cell (0,0) of each table the group yields; the base
        /// GetTablesFromGroup returns null, so this needs an override that returns a list.
        /// </summary>
        public void UpdateTitle(KmGroup group, KmGroup ctxGroup, string sTitle)
        {
            var tables = GetTablesFromGroup(group, ctxGroup);
            foreach (var table in tables)
            {
                SetTitleCell(table, sTitle);
            }
        }

        public static void SetTitleCell(McTable table, string sTitle)
        {
            table[0, 0].Value = sTitle;
        }

        public void SetTitleProperty(string sTitle)
        {
            // Sets the entity's Title object property, separate from the (0,0) cell that
            // SetTitleCell writes.
            m_Table.DbEntity.ObjectProperties.GetProperty("Title").SetValue(sTitle);
        }

        /// <summary>
        /// Moves the table by the vector from its bounding-box maximum corner to the cursor, so
        /// that corner follows the mouse; TryModify is called before the transform.
        /// </summary>
        protected void OnJigMouseMove(object _em, InputEventArgs args)
        {
            m_Table.TryModify();
            Point3d tableMaxPoint = m_Table.DbEntity.BoundingBox.GetMaximumPoint();
            Matrix3d mDisp = Matrix3d.Displacement(args.Point - tableMaxPoint);
            m_Table.DbEntity.Transform(mDisp);
            m_Table.DbEntity.Update();
        }

        /// <summary>
        /// The entity is added to the document before the jig starts, so it is visible while
        /// dragging, and its own ID is excluded from the jig. Cancelling erases it and returns
        /// s_False. Any other result returns s_Ok and leaves the table where the last mouse move
        /// put it.
        /// </summary>
        public hresult PlaceTableToDocument()
        {
            m_Table.DbEntity.AddToCurrentDocument();

            InputJig jig = new InputJig();
            jig.ExcludeObject(m_Table.ID);

            jig.MouseMove += OnJigMouseMove;
            var result = jig.GetPoint(McKM.Resources.Strings.Tbl_Select_table_position);

            if (result.Result == InputResult.ResultCode.Cancelled)
            {
                m_Table.DbEntity.Erase();
                return hresult.s_False;
            }

            return hresult.s_Ok;
        }

        /// <summary>
        /// Applies weight 50 to chosen sides row by row and skips row 1 entirely. Example with
        /// nSizeCaption 4 and 10 rows: row 0 gets Top; rows 2 and 3 get all four sides; row 4 gets
        /// Left, Right and Bottom; rows 5 to 8 get Left and Right; row 9 gets Left, Right and Top.
        /// </summary>
        protected void SetBorderLineweight4Cells(int nSizeCaption)
        {
            int nRows = m_Table.Rows.Count;
            int nCols = m_Table.Columns.Count;

            for (int row = 0; row < nRows; row++)
            {
                BorderTypesEnum border = BorderTypesEnum.None;

                //Под рамкой (пустые линии)
                if (row == 1)
                {
                    continue;
                }

                //"Шапка"
                if (row == 0)
                {
                    border |= BorderTypesEnum.Top;
                }
                if (row >= 2)
                {
                    border |= BorderTypesEnum.Left | BorderTypesEnum.Right;
                }
                if (row >= 2 && row < nSizeCaption)
                {
                    border |= BorderTypesEnum.Top | BorderTypesEnum.Bottom;
                }
                if (row == nSizeCaption)
                {
                    border |= BorderTypesEnum.Bottom;
                }
                //"Хвост"
                if (row == nRows - 1)
                {
                    border |= BorderTypesEnum.Top;
                }
                for (int col = 0; col < nCols; col++)
                {
                    m_Table[row, col].SetBorderLineweight(border, 50);
                }
            }
        }

        /// <summary>
        /// Same weight 50 and the same handling of rows 0 and 1 as SetBorderLineweight4Cells,
        /// except that every row from 2 on gets all four sides.
        /// </summary>
        protected void SetBorderLineweightAllSides()
        {
            int nRows = m_Table.Rows.Count;
            int nCols = m_Table.Columns.Count;

            BorderTypesEnum border;
            BorderTypesEnum borderSide = BorderTypesEnum.None;
            borderSide |= BorderTypesEnum.Left | BorderTypesEnum.Right | BorderTypesEnum.Top | BorderTypesEnum.Bottom;

            for (int row = 0; row < nRows; row++)
            {
                //Под рамкой (пустые линии)
                if (row == 1)
                {
                    continue;
                }
                //"Шапка"
                if (row == 0)
                {
                    border = BorderTypesEnum.None;
                    border |= BorderTypesEnum.Top;
                }
                else
                {
                    border = borderSide;
                }

                for (int col = 0; col < nCols; col++)
                {
                    m_Table[row, col].SetBorderLineweight(border, 50);
                }
            }
        }

        /// <summary>
        /// Counts leading Header or HeaderAtEachPage rows from row 0 and stops at the first other
        /// section; rows Header, Header, Data give 2, and a null table gives 0.
        /// </summary>
        protected static int GetHeaderSize(McTable table)
        {
            if (table == null)
                return 0;

            int result = 0;
            for (int j = 0; j < table.Rows.Count; j++)
            {
                var exptedType = table.Rows[j].SectionType;
                if(exptedType != SectionTypeEnum.Header && exptedType != SectionTypeEnum.HeaderAtEachPage) break;

                result++;
            }

            return result;
        }

        public int GetHeaderSize() { return GetHeaderSize(m_Table); }

        public int GetFooterSize()
        {
            // This counts the trailing Footer rows from the bottom upward, stopping at the first
            // non-Footer row; row 0 is never examined. With 10 rows and Footer rows 8 and 9, it
            // returns 2. With no Footer row at the bottom, it returns 0.
            if (m_Table == null) return 0;

            int result = 0;
            for (int j = m_Table.Rows.Count - 1; j > 0; j--)
            {
                if (m_Table.Rows[j].SectionType != SectionTypeEnum.Footer) break;

                result++;
            }

            return result;
        }

        /// <summary>
        /// Returns the height of the sample row one past the header, the row the template captures
        /// also read, so with one header row it is row 2. It returns 8.0 when the table has no such
        /// row.
        /// </summary>
        public static double GetRowHeight(McTable table)
        {
            double result = 8.0;
            int headerSize = GetHeaderSize(table);
            int startIndex = headerSize + 1;
            if (startIndex < table.Rows.Count)
            {
                result = table.Rows[startIndex].Height;
            }

            return result;
        }

        /// <summary>
        /// Loads the table by id into a temporary McTable; a failed load yields the 8.0 default.
        /// </summary>
        public static double GetRowHeight(long tableId)
        {
            double result = 8.0;

            McTable table = new McTable();
            if(!table.LoadFromBase(tableId))
            {
                return result;
            }

            return GetRowHeight(table);
        }

        // Вспомогательная функция для округления значений столбцов
        public static double GetRoundValue(double dValue, int decimals)
        {
            // Rounds up with Math.Ceiling, so 1.24 at one decimal gives 12.4 raised to 13, i.e.
            // 1.3, while -1.24 moves toward zero to -1.2. Negative decimals keep factor 10, i.e.
            // one decimal place.
            double dFactor = 10;
            if (decimals >= 0)
            {
                dFactor = Math.Pow(10, decimals);
            }

            return Math.Ceiling(dValue * dFactor) / dFactor;
        }


        // Перестроение таблицы для текущей группы, и если bRecursively = true, то её подгрупп, и рекурсивно
        private static void AutoUpdate_KM_Table(KM_SpecificationType type, KmGroup group,
            KmGroup ctxGroup, bool bRecursively)
        {
            // The rolled steel table is refreshed for the group itself. It is then refreshed once
            // for each containing meta fence whose bills under that fence's context name are not
            // empty, with the fence as group and this group as context.
            if (type == KM_SpecificationType.RolledSteelSpecification)
            {
                KmSpecTable sTab = new KmSpecTable();
                sTab.ShowUpdatedTable(group, ctxGroup, true);

                foreach (KmMetaFence metaFence in group.GetContainingMetaFences())
                {
                    string sCtx = RfSpecificationTable.GetCtxName(metaFence);

                    if (group.GetBillsOfRolledSteel(true, false, sCtx).Count == 0)
                        continue;

                    KmSpecTable msTab = new KmSpecTable();
                    msTab.ShowUpdatedTable(metaFence, group, true);
                }
            }
            if (type == KM_SpecificationType.ElementsReport)
            {
                KmElemReportTable elTab = new KmElemReportTable();
                elTab.ShowUpdatedTable(group, ctxGroup, true);
            }

            // Subgroups recurse to full depth with this group as context. Assembly occurrences are
            // visited with bRecursively false, so their own subgroups and occurrences are not
            // walked. A None type updates nothing, but the walk still happens.
            if (bRecursively)
            {
                foreach (KmGroup subGr in group.GetSubGroups())
                {
                    AutoUpdate_KM_Table(type, subGr, group, true);
                }

                foreach (KmGroup subGr1 in group.GetContainingAsmOccs())
                {
                    AutoUpdate_KM_Table(type, subGr1, group, false);
                }
            }
        }

        public static hresult AutoUpdate_All_KM_Tables(KM_SpecificationType type)
        {
            // Without a current project e_Fail is returned; otherwise each KM root group starts a
            // recursive walk.
            KmProject prj = KmProject.TryGetCurrent();
            if (prj == null)
            {
                return hresult.e_Fail;
            }

            foreach (KmGroup group in prj.GetRootGroups(KmProject.PrjType.KM))
            {
                AutoUpdate_KM_Table(type, group, null, true);
            }

            return hresult.s_Ok;
        }


        // Бордюры для произвольных ячеек, аналогичные maBorders
        protected class CellBorders
        {
            /// <summary>
            /// Uses Dictionary.Add for the four sides, so it must run once per instance; a second
            /// call throws ArgumentException on the duplicate keys.
            /// </summary>
            public void Init(Cell cell)
            {
                int lweightLeft = cell.GetBorderLineweight(BorderTypesEnum.Left);
                int lweightRight = cell.GetBorderLineweight(BorderTypesEnum.Right);
                int lweightTop = cell.GetBorderLineweight(BorderTypesEnum.Top);
                int lweightBottom = cell.GetBorderLineweight(BorderTypesEnum.Bottom);

                maBorders.Add(BorderTypesEnum.Left, lweightLeft);
                maBorders.Add(BorderTypesEnum.Right, lweightRight);
                maBorders.Add(BorderTypesEnum.Top, lweightTop);
                maBorders.Add(BorderTypesEnum.Bottom, lweightBottom);
            }

            /// <summary>
            /// Sets each stored side's weight on the target cell; an instance that was never
            /// initialised changes nothing.
            /// </summary>
            public void ApplyBordersToCell(Cell cell)
            {
                foreach (var borderParam in maBorders)
                {
                    cell.SetBorderLineweight(borderParam.Key, borderParam.Value);
                }
            }

            protected Dictionary<BorderTypesEnum, int> maBorders = new Dictionary<BorderTypesEnum, int>();
        }

        public enum KM_SpecificationType
        {
            /// <summary>
            /// None matches neither branch in AutoUpdate_KM_Table.
            /// </summary>
            None,
            RolledSteelSpecification,
            ElementsReport
        }

        /// <summary>
        /// Side-to-weight map filled by GetBordersFromTemplate from column 0 of the template's
        /// sample row and applied to every cell of a row range; an empty map means no border
        /// copying.
        /// </summary>
        protected Dictionary<BorderTypesEnum, int> maBorders = new Dictionary<BorderTypesEnum, int>();
    }
}
