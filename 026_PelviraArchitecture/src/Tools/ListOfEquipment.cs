/*
 * Builds a technological-equipment specification table from marker objects. ReadMarkers collects
 * the markers with a given Name, merges duplicates by summing their quantities, sorts them and
 * keeps them in _positions. SetTable then finds or loads the output table, locates the template
 * row marked "$row" and calls FillSelectedTable. FillSelectedTable clears the body rows and, for
 * each category, copies the template into one heading row plus as many data rows as that
 * category's positions need. ReadMarkers must run before SetTable or FillSelectedTable; otherwise
 * the table is filled from an empty list.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Pelvira;
using Pelvira.Symbols;
using Pelvira.Symbols.Tables;
using System.IO;
using System.Windows.Forms;
using Pelvira.AplicationServices;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Ifc.IfcViewer;

namespace Pelvira.Architecture.Tools
{
    [Serializable]
    class ListOfEquipment
    {
        #region объявление констант
        /// <summary>
        /// This is a parameter id; its Int64 value is the database id of the template table that
        /// GetTableFromDb loads.
        /// </summary>
        private const int TechEquipmentSpecificationTemplateId = 28490;

        #endregion

        #region объявление переменных класса

        /// <summary>
        /// Holds the id of the output table, set either when a table is found by its name or after
        /// a loaded template has been placed.
        /// </summary>
        private McObjectId _equipmentTableId;

        /// <summary>
        /// Holds the index of the template row; FillSelectedTable keeps it in step while deleting
        /// the rows above it.
        /// </summary>
        private int _iTemplateTableRow;

        #endregion

        /// <summary>
        /// Empty or non-numeric text counts as 0, so merging never fails on a bad quantity.
        /// </summary>
        private int StringToInt(string s)
        {
            int i;
            if (int.TryParse(s, out i)) return i;
            return 0;
        }

        /// <summary>
        /// Any marker for which reading or casting its properties throws is skipped by the empty
        /// catch.
        /// </summary>
        public void ReadMarkers(string markerName)
        {
            var filter = ObjectFilter.Create(true).AddType(typeof(McUMarker));
            var markers = filter.GetObjects();

            var positions = new List<EquipmentPosition>();
            foreach (var item in markers)
            {
                try
                {
                    var position = item.GetObject().Cast<McPropertySource>();
                    if (position.ObjectProperties["Name"].ToString() == markerName)
                    {
                        var newPosition = new EquipmentPosition();
                        newPosition.sName = Util.ObjectToString(position.ObjectProperties["sName"]);
                        newPosition.sPosition = Util.ObjectToString(position.ObjectProperties["sPosition"]);
                        newPosition.sType = Util.ObjectToString(position.ObjectProperties["sType"]);
                        newPosition.sCode = Util.ObjectToString(position.ObjectProperties["sCode"]);
                        newPosition.sProducer = Util.ObjectToString(position.ObjectProperties["sProducer"]);
                        newPosition.sUnits = Util.ObjectToString(position.ObjectProperties["sUnits"]);
                        newPosition.sMass = Util.ObjectToString(position.ObjectProperties["sMass"]);
                        newPosition.sQuantity = Util.ObjectToString(position.ObjectProperties["sQuantity"]);
                        newPosition.sComment = Util.ObjectToString(position.ObjectProperties["sComment"]);
                        newPosition.sCategory = Util.ObjectToString(position.ObjectProperties["sCategory"]);
                        newPosition.sName2 = Util.ObjectToString(position.ObjectProperties["sName2"]);
                        newPosition.sLength = Util.ObjectToString(position.ObjectProperties["sLength"]);
                        newPosition.sWidth = Util.ObjectToString(position.ObjectProperties["sWidth"]);
                        newPosition.sHeight = Util.ObjectToString(position.ObjectProperties["sHeight"]);
                        positions.Add(newPosition);
                    }
                }
                catch (Exception)
                {
                }
            }

            var allPositions = new List<EquipmentPosition>();
            foreach (var position in positions)
            {
                // IndexOf relies on EquipmentPosition.Equals, so positions that match, ignoring
                // case, on position, name, FullName and category merge into the first one. For
                // example, quantities "2" and "3" become "5", and the later marker's other fields
                // are dropped.
                var iIndex = allPositions.IndexOf(position);
                if (iIndex == -1)
                {
                    allPositions.Add(position);
                }
                else
                {
                    var oldPosition = allPositions[iIndex];
                    var iQuantity = StringToInt(oldPosition.sQuantity) + StringToInt(position.sQuantity);
                    oldPosition.sQuantity = iQuantity.ToString();
                }
            }
            allPositions.Sort(new StringDigitComparer());
            // This replaces any list kept by an earlier call.
            _positions = allPositions;
        }

        private long GetTableDbId()
        {
            return McParamManager.GetInt64Param(TechEquipmentSpecificationTemplateId);
        }

        private McTable GetTableFromDb()
        {
            var table = new McTable();
            // A failed load or placement returns null and leaves _equipmentTableId unchanged.
            if(!table.LoadFromBase(GetTableDbId())) return null;
            if (table.PlaceObject(McEntity.PlaceFlags.Normal).IsFailure()) return null;
            _equipmentTableId = ((McObject) table).ID;
            return table;
        }

        /// <summary>
        /// An existing table whose Name equals the fixed title is preferred. If none is found, or
        /// the id does not resolve to a McTable, the template is loaded from the database and
        /// placed. When neither route yields a table, the method returns without filling anything.
        /// </summary>
        public void SetTable()
        {
            var filter = ObjectFilter.Create(true).AddType(typeof(McTable));
            var tables = filter.GetObjects();
            foreach (var item in tables)
            {
                var table = item.GetObject().Cast<McPropertySource>();
                if (table.ObjectProperties["Name"].ToString() == "Спецификация технологического оборудования")
                {
                    _equipmentTableId = item;
                    break;
                }
            }
            var outputTable = _equipmentTableId.GetObjectOfType<McTable>() ?? GetTableFromDb();
            
            if (outputTable == null) return;

            // The template row is the first row whose first cell contains "$row".
            _iTemplateTableRow = -1;
            foreach (var row in outputTable.Rows)
            {
                if (row.Cells[0].Value.Contains("$row"))
                {
                    _iTemplateTableRow = row.RowIndex;
                    break;
                }
            }
            // When no template row is found, the table is reloaded from the database. The first
            // page's frame is kept beforehand and set again afterwards, because the reload would
            // otherwise lose it.
            if (_iTemplateTableRow == -1)
            {
                //Вероятно таблица без формата перезагружена из БД
                //Загружаем формат
                McFormat frame = null;
                if (outputTable.Pages.Count > 0)
                {
                    frame = outputTable.Pages.GetFrame(0);
                }
                outputTable.LoadFromBase(GetTableDbId());
                foreach (var row in outputTable.Rows)
                {
                    if (row.Cells[0].Value.Contains("$row"))
                    {
                        _iTemplateTableRow = row.RowIndex;
                        break;
                    }
                }
                if (frame != null)
                {
                    outputTable.SetFrame(frame);
                }
            }
            // If the marker is still not found, row 0 serves as the template.
            if (_iTemplateTableRow == -1) _iTemplateTableRow = 0;

            // A row taller than 1 has its height saved as text in its first cell's ValueComment.
            // FillSelectedTable reads that text back to restore the height, because it sets the
            // template row's height to 0 at the end.
            if (outputTable.Rows[_iTemplateTableRow].Height > 1)
            {
                outputTable[_iTemplateTableRow, 0].ValueComment =
                    outputTable.Rows[_iTemplateTableRow].Height.ToString(Util.GetCulture());
            }

            FillSelectedTable(outputTable);
        }

        /// <summary>
        /// Expects _iTemplateTableRow to point at the template row of this table. The body is
        /// rebuilt from _positions, while rows with a section type stay in place.
        /// </summary>
        public void FillSelectedTable(McTable table)
        {
            var rs = table.Rows;

            var l = rs.Count;
            // The index advances only when no row is deleted, because deletion shifts the next row
            // into position i (and the template row up by one where it lay below).
            for (var i = 0; i < l; )
            {
                var row = rs[i];
                // the body's rows: those of no header, footer or report section
                if (row.SectionType == SectionTypeEnum.None && i != _iTemplateTableRow)
                {
                    rs.Delete(i);
                    l--;
                    if (i < _iTemplateTableRow) _iTemplateTableRow--;
                }
                else i++;
            }
            // Positions with the same sCategory string, compared case-sensitively by the
            // dictionary, go into one AGroup.
            var groups = new Dictionary<string, AGroup>();

            foreach (var position in _positions)
            {
                if (!groups.ContainsKey(position.sCategory))
                {
                    groups.Add(position.sCategory, new AGroup());
                    groups[position.sCategory].Key = position.sCategory;
                }
                groups[position.sCategory].Add(position);
            }

            // The saved height is read back with Util.ToInt32Ex, passing 10, so that every copy of
            // the template gets this height.
            int height = Util.ToInt32Ex(table[_iTemplateTableRow, 0].ValueComment, 10);
            rs[_iTemplateTableRow].Height = height;
            // Despite its name, iCol is a row index. It starts at the template row and advances by
            // one for each row written, so every new row follows the previous one.
            var iCol = _iTemplateTableRow;
            foreach (var group in groups.Values)
            {
                // The heading row is a copy of the template; its second cell gets "%%u" followed
                // by the category.
                rs.CopyRange(_iTemplateTableRow, ++iCol, 1, false);
                table[iCol, 1].Value = "%%u" + group.Key;
                // One row is needed per position, plus one for each position with a second row.
                // For example, three positions where one has a second row need 4 duplicated rows
                // after the heading.
                var lCount = group.Count;
                foreach (var position in group)
                {
                    if (position.HasSecondRow)
                    {
                        lCount++;
                    }
                }
                rs.DuplicateRow(_iTemplateTableRow, iCol + 1, lCount, false);

                foreach (var position in group)
                {
                    iCol++;
                    table[iCol, 0].Value = position.sPosition;
                    table[iCol, 1].Value = position.ReportRow1;
                    table[iCol, 2].Value = position.sType;
                    table[iCol, 3].Value = position.sCode;
                    table[iCol, 4].Value = position.sProducer;
                    table[iCol, 5].Value = position.sUnits;
                    table[iCol, 6].Value = position.sQuantity;
                    table[iCol, 7].Value = position.sMass;
                    table[iCol, 8].Value = position.sComment;
                    // The second row fills only column 1, with the name and size line.
                    if (position.HasSecondRow)
                    {
                        iCol++;
                        table[iCol, 1].Value = position.ReportRow2;
                    }
                }
            }
            // The template row is collapsed to zero height but kept in the table, so the next fill
            // can find it again.
            rs[_iTemplateTableRow].Height = 0;

        }

        #region Classes
        
        /// <summary>
        /// Holds one marker's properties, each copied from the property with the same name.
        /// </summary>
        class EquipmentPosition : IEquatable<EquipmentPosition> 
        {
            public string sPosition;
            public string sName;

            public string sType;

            public string sCode;

            public string sProducer;

            public string sUnits;

            public string sMass;

            public string sQuantity;

            public string sComment;

            public string sCategory;

            public string sName2;

            public string sLength;

            public string sWidth;

            public string sHeight;

            /// <summary>
            /// Worked example: with sName2 "Steel" and dimensions 100, 50 and 20, this gives
            /// "Steel;100x50x20;". The dimensions appear only when all three are non-empty, and the
            /// result is empty when nothing applies.
            /// </summary>
            public string FullName
            {
                get
                {
                    string s = string.Empty;
                    if (!string.IsNullOrEmpty(sName2))
                    {
                        s += sName2 + ";";
                    }
                    if (!string.IsNullOrEmpty(sLength) && !string.IsNullOrEmpty(sWidth) && !string.IsNullOrEmpty(sHeight))
                    {
                        s += sLength + "x" + sWidth + "x" + sHeight + ";";
                    }
                    return s;
                }

            }

            /// <summary>
            /// True only when FullName is non-empty and both the comment and the type are empty.
            /// </summary>
            public bool HasSecondRow
            {
                get
                {
                    if (string.IsNullOrEmpty(FullName)) return false;
                    if (string.IsNullOrEmpty(sComment) && string.IsNullOrEmpty(sType)) return true;
                    return false;
                }
            }

            /// <summary>
            /// With a second row, this is just the name. Otherwise it is the name, ";" and a
            /// newline, followed by the same parts FullName would give, for example "Pump;" then a
            /// new line with "Steel;100x50x20;".
            /// </summary>
            public string ReportRow1
            {
                get
                {
                    if (HasSecondRow)
                    {
                        return sName;
                    }
                    else
                    {
                        var sb = sName + ";" + Environment.NewLine;
                        if (!string.IsNullOrEmpty(sName2))
                        {
                            sb += sName2 + ";";
                        }
                        if (!string.IsNullOrEmpty(sLength) && !string.IsNullOrEmpty(sWidth) && !string.IsNullOrEmpty(sHeight))
                        {
                            sb += sLength + "x" + sWidth + "x" + sHeight + ";";
                        }
                        return sb;
                    }
                }
            }
            /// <summary>
            /// Empty unless HasSecondRow is true, in which case it carries FullName into the extra
            /// row.
            /// </summary>
            public string ReportRow2
            {
                get
                {
                    if (HasSecondRow)
                    {
                        return FullName;
                    }
                    else return string.Empty;
                }

            }

            #region IEquatable<EquipmentPosition> Members

            /// <summary>
            /// Two positions are equal when position, name, FullName and category all match
            /// ignoring case; this is the rule that ReadMarkers' merging depends on.
            /// </summary>
            public bool Equals(EquipmentPosition other)
            {
                if (ReferenceEquals(other, null))
                {
                    return false;
                }

                // Optimization for a common success case.
                if (ReferenceEquals(this, other))
                {
                    return true;
                }
                return string.Compare(sPosition, other.sPosition, true) == 0
                        && string.Compare(sName, other.sName, true) == 0
                        && string.Compare(FullName, other.FullName, true) == 0
                        && string.Compare(sCategory, other.sCategory, true) == 0;
            }

            #endregion

            /// <summary>
            /// Returns the hash code for this position.
            /// </summary>
            /// <returns>An integer value that specifies a hash value for this <see cref="EquipmentPosition"/>.</returns>
            public override int GetHashCode()
            {
                // XORs the string hashes of the same four fields that Equals compares; a null name
                // or category counts as 0.
                int hashTemp = sPosition.GetHashCode();          
                
                int hashV1 = sName == null ? 0 : sName.GetHashCode();
                int hashV2 = FullName == null ? 0 : FullName.GetHashCode();
                int hashV3 = sCategory == null ? 0 : sCategory.GetHashCode();
                return hashTemp ^ hashV1 ^ hashV2 ^ hashV3;
            }
        }

        /// <summary>
        /// Orders by category, then position, then name, then FullName, each compared with
        /// Util.CompareStrDigit; the next field is compared only when the previous one ties.
        /// </summary>
        class StringDigitComparer : IComparer<EquipmentPosition>
        {
            public int Compare(EquipmentPosition x, EquipmentPosition y)
            {
                int iResult = Util.CompareStrDigit(x.sCategory.ToString(), y.sCategory.ToString());
                if (iResult == 0)
                {
                    iResult = Util.CompareStrDigit(x.sPosition.ToString(), y.sPosition.ToString());
                }
                if (iResult == 0)
                {
                    iResult = Util.CompareStrDigit(x.sName.ToString(), y.sName.ToString());
                }
                if (iResult == 0)
                {
                    iResult = Util.CompareStrDigit(x.FullName.ToString(), y.FullName.ToString());
                }
                return iResult;
            }
        }

        /// <summary>
        /// A list of the positions in one category; Key holds that category's text, which is used
        /// for the heading row.
        /// </summary>
        class AGroup : List<EquipmentPosition>
        {
            public string Key;
        }
        /// <summary>
        /// Starts empty and is replaced each time ReadMarkers runs.
        /// </summary>
        private List<EquipmentPosition> _positions = new List<EquipmentPosition>();

        #endregion
    }
}
