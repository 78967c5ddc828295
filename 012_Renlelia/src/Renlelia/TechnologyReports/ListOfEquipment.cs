using System;
using System.Collections.Generic;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Runtime;
using Pelvira.Symbols.Tables;

namespace Renlelia.TechnologyReports
{
    /// <summary>
    /// Класс предназначен для формирования данных для построения таблицы спецификации оборудования
    /// </summary>
	[Serializable]
	internal class ListOfEquipment
	{
		/// <summary>Класс хранящий всю необходимую информацию по одной позиции оборудования.</summary>
		private class EquipmentPosition : IEquatable<EquipmentPosition>
		{
			/// <summary>
			/// Номер позиции по плану
			/// </summary>
			public string sPosition;

			/// <summary>
			/// Наименование
			/// </summary>
			public string sName;

			/// <summary>
			/// Тип
			/// </summary>
			public string sType;

			/// <summary>
			/// Код продукции
			/// </summary>
			public string sCode;

			/// <summary>
			/// Заводизготовитель
			/// </summary>
			public string sProducer;

			/// <summary>
			/// Ед. измер
			/// </summary>
			public string sUnits;

			/// <summary>
			/// Масса единиц, кг
			/// </summary>
			public string sMass;

			/// <summary>
			/// Количество
			/// </summary>
			public string sQuantity;

			/// <summary>
			/// Примечание
			/// </summary>
			public string sComment;

			/// <summary>
			/// Категория оборудования
			/// </summary>
			public string sCategory;

			/// <summary>
			/// Нименование дополнительное (Часть №2)
			/// </summary>
			public string sName2;

			/// <summary>
			/// Длина
			/// </summary>
			public string sLength;

			/// <summary>
			/// Ширина
			/// </summary>
			public string sWidth;

			/// <summary>
			/// Высота
			/// </summary>
			public string sHeight;

			/// <summary>
			/// Полное имя
			/// </summary>
			public string FullName
			{
				// FullName joins the second name part and the "LxWxH" size, each ending in ";";
				// the size is added only when all three dimensions are filled, e.g.
				// "Pump;100x50x30;". It is empty when neither part is present.
				get
				{
					string res = string.Empty;
					if (!string.IsNullOrEmpty(sName2))
					{
						res += sName2 + ";";
					}
					if (!string.IsNullOrEmpty(sLength) && !string.IsNullOrEmpty(sWidth) && !string.IsNullOrEmpty(sHeight))
					{
						res += sLength + "x" + sWidth + "x" + sHeight + ";";
					}
					return res;
				}
			}

			/// <summary>
			/// Создаёт две строки для вывода спецификации
			/// </summary>
			public bool HasSecondRow
			{
				// A separate second row is used only when there is extra name text and both the
				// type and comment columns are empty; otherwise the extra text is folded into the
				// first row.
				get
				{
					if (string.IsNullOrEmpty(this.FullName))
					{
						return false;
					}
					else
					{
						if (string.IsNullOrEmpty(this.sComment) && string.IsNullOrEmpty(this.sType))
						{
							return true;
						}

						return false;
					}
				}
			}

			/// <summary>
			/// Строка для отчета Часть 1
			/// </summary>
			public string ReportRow1
			{
				get
				{
					if (this.HasSecondRow)
					{
						return this.sName;
					}
					else
					{
						// Without a second row the extra name text goes under the name in the same
						// cell, after a line break.
						string res = this.sName + ";" + Environment.NewLine;
						if (!string.IsNullOrEmpty(this.sName2))
						{
							res += sName2 + ";";
						}
						if (!string.IsNullOrEmpty(this.sLength) && !string.IsNullOrEmpty(this.sWidth) && !string.IsNullOrEmpty(this.sHeight))
						{
							res += sLength + "x" + sWidth + "x" + sHeight + ";";
						}
						return res;
					}
				}
			}

			/// <summary>
			/// Строка для отчета Часть 2
			/// </summary>
			public string ReportRow2
			{
				get
				{
					if (this.HasSecondRow)
					{
						return this.FullName;
					}
					else
					{
						return string.Empty;
					}
				}
			}

			public bool Equals(EquipmentPosition other)
			{
				if (other == null)
				{
					return false;
				}

				if (ReferenceEquals(this, other))
				{
					return true;
				}

				// Positions match case-insensitively on position, name, full name and category, so
				// equal markers differing only in letter case are merged; quantity, mass and other
				// columns take no part in the match.
				return string.Compare(this.sPosition, other.sPosition, true) == 0 &&
					   string.Compare(this.sName, other.sName, true) == 0 &&
					   string.Compare(this.FullName, other.FullName, true) == 0 &&
					   string.Compare(this.sCategory, other.sCategory, true) == 0;
			}

			/// <summary>
			/// GetHashCode is case-sensitive while Equals ignores case, so hash-based collections
			/// may keep apart items that Equals calls equal; merging uses List.IndexOf, which
			/// relies on Equals only.
			/// </summary>
			public override int GetHashCode()
			{
				// sPosition is hashed with no null check, unlike the other fields.
				int h1 = sPosition.GetHashCode();
				int h2 = sName == null ? 0 : sName.GetHashCode();
				int h3 = FullName == null ? 0 : FullName.GetHashCode();
				int h4 = sCategory == null ? 0 : sCategory.GetHashCode();
				return (h1 ^ h2 ^ h3 ^ h4);
			}
		}

		/// <summary>Класс содержит все позиции для формирования спецификации технологического оборудования.</summary>
		private List<EquipmentPosition> Positions = new System.Collections.Generic.List<EquipmentPosition>();
		
        /// <summary>
		/// Идентификатор таблицы в БД (БД слепков)
		/// </summary>
		private long dbTableId = 5524759105234443126L;	// СпецТехОборудование

		/// <summary>
		/// Идентификатор таблицы
		/// </summary>
		public McObjectId EquipmentTableId;

		/// <summary>
		/// Стартовая строка в таблице
		/// </summary>
		private int startTableRow;

		/// <summary>
		/// Конструктор по умолчанию
		/// </summary>
		public ListOfEquipment()
		{
		}

		/// <summary>
        /// Конвертирует строку в число
        /// </summary>
        /// <param name="s">Строка с символами</param>
        /// <returns>Число</returns>
        private int StringToInt(string s)
        {
            // Text that does not parse as an integer, including empty or null, counts as zero when
            // quantities are summed.
            int res;
            if (int.TryParse(s, out res))
            {
                return res;
            }

            return 0;
        }

		/// <summary>
		/// Чтение маркеров для последующего формирования спецификации
		/// </summary>
		/// <param name="markerName">Имя маркера</param>
		public void ReadMarkers(string markerName)
		{
			// По имени ищем маркера
			List<McObjectId> markers = ObjectFilter.Create(true).AddType(typeof(Pelvira.Symbols.McUMarker)).GetObjects();
			List<EquipmentPosition> markerList = new List<EquipmentPosition>();
			foreach (McObjectId id in markers)
			{
				// Any marker whose properties cannot be read is skipped silently, so it is missing
				// from the table.
				try
				{
					McPropertySource ps = id.GetObject().Cast<McPropertySource>();
					// Only markers whose Name property equals markerName exactly,
					// case-sensitively, are collected.
					if (ps.ObjectProperties["Name"].ToString() == markerName)
					{						
						EquipmentPosition ep = new EquipmentPosition
						{
							sName = Util.ObjectToString(ps.ObjectProperties["sName"]),
							sPosition = Util.ObjectToString(ps.ObjectProperties["sPosition"]),
							sType = Util.ObjectToString(ps.ObjectProperties["sType"]),
							sCode = Util.ObjectToString(ps.ObjectProperties["sCode"]),
							sProducer = Util.ObjectToString(ps.ObjectProperties["sProducer"]),
							sUnits = Util.ObjectToString(ps.ObjectProperties["sUnits"]),
							sMass = Util.ObjectToString(ps.ObjectProperties["sMass"]),
							sQuantity = Util.ObjectToString(ps.ObjectProperties["sQuantity"]),
							sComment = Util.ObjectToString(ps.ObjectProperties["sComment"]),
							sCategory = Util.ObjectToString(ps.ObjectProperties["sCategory"]),
							sName2 = Util.ObjectToString(ps.ObjectProperties["sName2"]),
							sLength = Util.ObjectToString(ps.ObjectProperties["sLength"]),
							sWidth = Util.ObjectToString(ps.ObjectProperties["sWidth"]),
							sHeight = Util.ObjectToString(ps.ObjectProperties["sHeight"])
						};
						markerList.Add(ep);
					}
				}
				catch (Exception)
				{
                    // Список свойств может не содержать свойства
				}
			}

			// Заполняем итоговый список
			// При совпадении данных объединяем позиции, складывая их количество
			List<EquipmentPosition> positions = new List<EquipmentPosition>();
			foreach (EquipmentPosition ep in markerList)
			{
				// The first matching marker is kept and only its quantity grows; the other columns
				// of later duplicates are dropped.
				int idx = positions.IndexOf(ep);
				if (idx == -1)
				{
					positions.Add(ep);
				}
				else
				{
					EquipmentPosition tmpEp = positions[idx];
					// Example: quantities "2" and "3" merge into "5"; a non-numeric quantity adds
					// nothing and the merged text is replaced by the digit sum.
					int newValue = this.StringToInt(tmpEp.sQuantity) + this.StringToInt(ep.sQuantity);
					tmpEp.sQuantity = newValue.ToString();
				}
			}

			// Сортировка для правильного вывода в спецификации
			positions.Sort(new StringDigitComparer());
			this.Positions = positions;
		}

        /// <summary>
        /// Создает таблицу по данным БД
        /// </summary>
        /// <returns>Возвращает созданную таблицу</returns>
        private McTable TableFromDb()
        {
            McDocument doc = McDocumentsManager.GetActiveDoc();
            McTable table = new McTable();

            // The table layout is loaded from the template database by dbTableId and placed in
            // model space; its ID becomes the current table.
            table.LoadFromBase(this.dbTableId);
            table.PlaceObject(McEntity.PlaceFlags.Normal); /// Вставка в Model Base
            this.EquipmentTableId = table.ID;

            return table;
        }

		/// <summary>
		/// Установка таблицы для вывода спецификации технологического оборудования
		/// </summary>
		internal void SetTable()
        {
            // An existing table is found by its exact Name; the first match is used.
            foreach (McObjectId id in ObjectFilter.Create(true).AddType(typeof(McTable)).GetObjects())
            {
                if (id.GetObject().Cast<McPropertySource>().ObjectProperties["Name"].ToString() == "Спецификация технологического оборудования")
                {
                    this.EquipmentTableId = id;
                    break;
                }
            }

            // If no table was found, EquipmentTableId keeps its earlier value, possibly from a
            // previous call.
            McObject table = this.EquipmentTableId.GetObject();
            McTable mctable = null;

            // Объект существует только в этой сессии
            if (table != null)
            {
                mctable = table.Cast<McTable>();
            }
            
            // Если объект не появлялся в этой сессии, загрузим из БД слепков
            if (mctable == null)
            {
                mctable = this.TableFromDb();
            }

            // Находим строку в которой содержится первая ячейка с надписью $row
            // Номер строки запоминаем для дальшейшего применения
            this.startTableRow = -1;
            // The template row is the first row whose first cell contains "$row"; all output rows
            // are copied from it.
            foreach (Pelvira.Symbols.Tables.McTable.Row tableRow in mctable.Rows)
            {
                if (tableRow.Cells[0].Value.Contains(@"$row"))
                {
                    this.startTableRow = tableRow.RowIndex;
                    break;
                }
            }

            // Если не найдено, перезаписываем таблицу из БД слепков
            if (this.startTableRow == -1)
            {
                // The page frame is saved before reloading the template, because reloading would
                // replace it, and is restored afterwards.
                var mcformat = mctable.Pages.Count > 0 ? mctable.Pages.GetFrame(0) : null;

                mctable.LoadFromBase(this.dbTableId);

                foreach (Pelvira.Symbols.Tables.McTable.Row tableRow in mctable.Rows)
                {
                    if (tableRow.Cells[0].Value.Contains(@"$row"))
                    {
                        this.startTableRow = tableRow.RowIndex;
                        break;
                    }
                }

                if (mcformat != null)
                {
                    mctable.SetFrame(mcformat);
                }
            }

            // When even the reloaded template has no "$row" row, row 0 acts as the template.
            if (this.startTableRow == -1)
            {
                this.startTableRow = 0;
            }

            // Заполняем таблицу
            // Высота строки-шаблона сохраняется в комментарии её первой ячейки

            if (mctable.Rows[this.startTableRow].Height > 1.0)
            {
                // The template row's real height is kept in its first cell's comment, because
                // filling sets the row itself to height zero; heights of 1.0 or less are taken as
                // already hidden and do not overwrite the stored value.
                mctable[this.startTableRow, 0].ValueComment = mctable.Rows[this.startTableRow].Height.ToString(Util.GetCulture());
            }

            this.FillSelectedTable(mctable);
            return;
        }

		/// <summary>
		/// Вывод данных в таблицу
		/// </summary>
		/// <param name="aTable">Таблица, для заполнения</param>
		public void FillSelectedTable(McTable aTable)
		{
			/// Удаляем все лишние строки
			aTable.Rows.DeleteRange(this.startTableRow + 1, aTable.Rows.Count - this.startTableRow - 1);
			
			/// Заполняем объекты категориями
			Dictionary<string, AGroup> res = new Dictionary<string, AGroup>();
			// Dictionary order follows insertion, so categories come out in the sorted order of
			// Positions.
			foreach (EquipmentPosition equipmentPos in this.Positions)
			{
				if (!res.ContainsKey(equipmentPos.sCategory))
				{
					res.Add(equipmentPos.sCategory, new AGroup());
					res[equipmentPos.sCategory].Key = equipmentPos.sCategory;
				}

				res[equipmentPos.sCategory].Add(equipmentPos);
			}

			// Сбрасываем высоту строки
			aTable.Rows[this.startTableRow].Height = Util.ToInt32Ex(aTable[this.startTableRow, 0].ValueComment, 10);
			
			// Выводим
			foreach (AGroup equipmentPos in res.Values)
			{
                // Считаем необходимое количество строк
                int needRows = equipmentPos.Count;
                // Each position takes one row, plus one more when it has a second row.
                foreach (EquipmentPosition p in equipmentPos)
                {
                    if (p.HasSecondRow)
                        needRows++;
                }

                // A heading row copied from the template is appended with the underlined category
                // name in column 1.
                aTable.Rows.CopyRange(this.startTableRow, -1, 1, false);
                aTable[aTable.Rows.Last().RowIndex, 1].Value = @"%%u" + equipmentPos.Key;
                
				// Data rows for the category begin just after the heading row.
				int preposAtRow = aTable.Rows.Last().RowIndex + 1;
				aTable.Rows.DuplicateRow(this.startTableRow, -1, needRows, false);

                foreach (EquipmentPosition ep in equipmentPos)
                {
					aTable[preposAtRow, 0].Value = ep.sPosition;					// Поз.
					aTable[preposAtRow, 1].Value = ep.ReportRow1;					// Наименование
					aTable[preposAtRow, 2].Value = ep.sType;						// Тип
					aTable[preposAtRow, 3].Value = ep.sCode;						// Код
					aTable[preposAtRow, 4].Value = ep.sProducer;					// Завод изготовитель
					aTable[preposAtRow, 5].Value = ep.sUnits;						// Ед.изм.
					aTable[preposAtRow, 6].Value = ep.sQuantity;					// Кол-во
					aTable[preposAtRow, 7].Value = ep.sMass;						// Масса
					aTable[preposAtRow, 8].Value = ep.sComment;						// Примечание
					preposAtRow++;

                    if (ep.HasSecondRow)
                    {
                        aTable[preposAtRow, 1].Value = ep.ReportRow2;
                        preposAtRow++;
                    }

				}
            }

            // Скрываем высоту первой строки 0.00
            aTable.Rows[this.startTableRow].Height = (double) 0.00;
		}

        /// <summary>
        /// Сравнение позиций спецификации оборудования по категории, позиции, наименованию и полному имени
        /// с учётом чисел в строках
        /// </summary>
        private class StringDigitComparer : IComparer<EquipmentPosition>
        {
            /// <summary>
            /// Метод для сравнение через сортировку
            /// </summary>
            /// <param name="x">Позиция оборудования x</param>
            /// <param name="y">Позиция оборудования y</param>
            /// <returns>Результат сравнения позиций оборудования</returns>
            public int Compare(EquipmentPosition x, EquipmentPosition y)
            {
                // сравнением по категории
                int comp = Util.CompareStrDigit(x.sCategory.ToString(), y.sCategory.ToString());
                if (comp == 0)
                {
                    comp = Util.CompareStrDigit(x.sPosition.ToString(), y.sPosition.ToString());
                }

                if (comp == 0)
                {
                    comp = Util.CompareStrDigit(x.sName.ToString(), y.sName.ToString());
                }

                if (comp == 0)
                {
                    comp = Util.CompareStrDigit(x.FullName.ToString(), y.FullName.ToString());
                }

                return comp;
            }
        }

        /// <summary>
        /// Группа позиций оборудования одной категории
        /// </summary>
        private class AGroup : List<EquipmentPosition>
        {
        	/// <summary>
        	/// Поле в котором хранится ключ
        	/// </summary>
			public string Key;
        }
    }
}
