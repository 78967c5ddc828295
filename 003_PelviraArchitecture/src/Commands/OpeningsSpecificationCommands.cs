using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.Architecture.Controls;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Runtime;
using Pelvira.Symbols.Tables;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Pelvira.Architecture.Commands
{
		/// <summary>
		/// Команды для создания спецификации проемов, используемой для проектной документации ГОСТ Р 21.1101-2009.
		/// </summary>
		[ContainsCommands]
		internal sealed class OpeningsSpecificationCommands
		{
				#region Constants

				/// <summary>
				/// Custom-property keys stored on the placed table entity; the edit command reads
				/// them back, so renaming any of them makes existing tables non-editable.
				/// </summary>
				private const string TableTypeIdCustomPropertyName = "TableTypeId";
				private const string OpeningIdsCustomPropertyName = "OpeningIds";
				private const string SpecificationSettingsCustomPropertyName = "SpecSettings";
				/// <summary>
				/// Marks a table entity as an openings schedule; the edit command ignores any table
				/// whose stored id differs.
				/// </summary>
				private static readonly Guid OpeningsSpecificationTableTypeId = new("A4DE2D07-D158-4BE9-9D9F-6660DEF0CCBD");

				#endregion

				#region Command definitions

				/// <summary>
				/// A static entry point creates a fresh instance per run, so the settings and
				/// opening cache never leak between invocations.
				/// </summary>
				[CommandMethod("listofopennings", CommandFlags.AnonymousCommand)]
				public static void cmdMakeOpeningsSpecification()
				{
						var cmd = new OpeningsSpecificationCommands();
						cmd.MakeOpeningsSpecification();
				}

				/// <summary>
				/// Flow: select openings, group them by type, show the settings dialog, load the
				/// table template, fill it, let the user place it, then store the data needed for
				/// editing.
				/// </summary>
				private void MakeOpeningsSpecification()
				{
						//Выделяем пользователем проемы для спецификации:
						var selectedIds = McObjectManager.SelectObjects(OpeningsSpecificationResources.SelectOpening_Prompt, false, McPTWindow.TypeID);
						if (null == selectedIds || 0 == selectedIds.Length)
						{
								return;
						}

						//Собираем информацию о проемах - если ни один проем не опознан, выходим:
						if (UpdateOpeningInfoTable(selectedIds) <= 0)
						{
								return;
						}

						//Показываем панель настроек спецификации:
						using (var settingsForm = new OpeningsSpecificationSettingsForm())
						{
								//{ Инициализируем форму:

								var openingInfos = new List<OpeningInfo>();
								// The form receives a flat list, while the cache is keyed by
								// opening type.
								foreach (var openingInfoList in _openingInfoTable.Values)
								{
										openingInfos.AddRange(openingInfoList);
								}

								settingsForm.Initialize(openingInfos, null);
								// The handler re-reads the cache after the user adds openings.
								// UpdateOpeningInfoTable clears the cache first, so the form shows
								// only the openings passed in the event, not the earlier ones.
								settingsForm.OpeningsSelected +=
										(object sender, OpeningsSelectedEventArgs e) =>
										{
												//Собираем информацию о добавленных проемах:
												UpdateOpeningInfoTable(e.OpeningIds);

												openingInfos = new List<OpeningInfo>();
												foreach (var openingInfoList in _openingInfoTable.Values)
												{
														openingInfos.AddRange(openingInfoList);
												}

												// Passing null as settings keeps the form's current
												// settings instead of resetting them to stored ones.
												settingsForm.Initialize(openingInfos, null);
										};

								//} Инициализируем форму:

								if (DialogResult.OK != settingsForm.ShowDialog(McContext.MainWindow()))
								{
										return;
								}

								//Считываем настройки спецификации из формы:
								settingsForm.GetSettings(_settings);
						}

						//Создаем таблицу по конфигурации:
						long tableConfigurationId = (((int)McContext.ConfigurationID & 0x4000000) == 0)
								? 5824333821000942488L
								: 5944151580251452946L;
						using (var specificationTable = new McTable())
						{
								//Если не удалось загрузить таблицу из блока, выходим.
								if (!specificationTable.LoadFromBase(tableConfigurationId))
								{
										return;
								}

								//Заполняем таблицу информацией о проемах
								if (!FillSpecificationTable(specificationTable))
								{
										return;
								}

								//Запрашиваем пользователя разместить таблицу:
								if (specificationTable.PlaceObject(McEntity.PlaceFlags.DontEraseSource) == hresult.s_Ok)
								{
										//Сохраняем в таблице информацию - настройки, задействованные проемы, для последующего редактирования.
										SaveSettingsToTable(specificationTable);
								}
						}
				}

				/// <summary>
				/// Takes an optional list of strings whose first item is a table object id. Without
				/// it, the user is asked to pick a table.
				/// </summary>
				[CommandMethod("editlistofopennings", CommandFlags.AnonymousCommand)]
				public static void cmdEditOpeningsSpecification(object args)
				{
						//Импортируем ID спецификации:
						var tableId = McObjectId.Null;
						if (args is List<string> targs)
						{
								if (targs.Count > 0)
								{
										tableId = McObjectId.Parse(targs[0]);
								}
						}

						var cmd = new OpeningsSpecificationCommands();
						cmd.EditOpeningsSpecification(tableId);
				}

				/// <summary>
				/// Rebuilds a schedule from the settings and opening guids stored on an existing
				/// table. The new table takes the old one's position and the old table is erased.
				/// </summary>
				public void EditOpeningsSpecification(McObjectId oldTableId)
				{
						//Выделяем пользователем спецификацию, если ID не задан:
						if (oldTableId.IsNull)
						{
								oldTableId = McObjectManager.SelectObject(OpeningsSpecificationResources.SelectTable_Prompt);
								if (oldTableId.IsNull)
								{
										return;
								}
						}

						//Проверяем, является ли объект нужным нам блоком спецификации:
						if (!oldTableId.IdentifiesObjectOfType<McTable>())
						{
								return;
						}

						McObjectId[] selectedIds = null;
						Point3d oldTablePos;

						using (var oldTable = oldTableId.GetObjectOfType<McDbEntity>())
						{
								if (null == oldTable)
								{
										return;
								}

								var customProps = oldTable.CustomProperties;

								//Проверяем, подходит ли блок под описание:
								var tableTypeIdStr = customProps[TableTypeIdCustomPropertyName] as string;
								Guid tableTypeId = Guid.Empty;
								// Only tables tagged with the openings schedule type id are
								// accepted. Any other table is left untouched with no message.
								if (tableTypeIdStr == null || !Guid.TryParse(tableTypeIdStr, out tableTypeId) ||
										tableTypeId != OpeningsSpecificationTableTypeId)
								{
										return;
								}

								//Извлекаем старые настройки:
								var openingsSpecificationSettingsProperty = customProps[SpecificationSettingsCustomPropertyName] as string;
								if (openingsSpecificationSettingsProperty != null)
								{
										_settings = OpeningsSpecificationSettings.FromBase64String(openingsSpecificationSettingsProperty);
								}
								else
								{
										return;
								}

								//Извлекаем старый выделенный набор проемов из таблицы:
								var selectedOpeningIdsAsString = customProps[OpeningIdsCustomPropertyName] as string;
								if (selectedOpeningIdsAsString != null)
								{
										var selectedOpeningIds = new List<McObjectId>();
										// Ids are stored as guid strings separated by spaces.
										// Unparsable entries and guids that no longer resolve to a
										// window or door object are dropped.
										var openingIdStrings = selectedOpeningIdsAsString.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
										foreach (string openingIdString in openingIdStrings)
										{
												if (Guid.TryParse(openingIdString, out var openingGuid))
												{
														var openingId = McObjectManager.GetObjectIdByGuid(openingGuid);
														if (openingId.IsNull)
														{
																// When the guid is not found in the document, an id
																// is built straight from the guid so the type check
																// below can still be tried.
																openingId = new McObjectId(openingGuid);
														}

														if (openingId.IdentifiesObjectOfTypeID(McPTWindow.TypeID))
														{
																selectedOpeningIds.Add(openingId);
														}
												}
										}
										selectedIds = selectedOpeningIds.ToArray();
								}
								else
								{
										return;
								}

								// The first 2D corner of the old bounding box becomes the
								// displacement for the new table.
								oldTablePos = oldTable.BoundingBox.Get2dCorners()[0];
						}

						//Собираем информацию о проемах - если ни один проем не опознан, выходим:
						if (UpdateOpeningInfoTable(selectedIds) <= 0)
						{
								return;
						}

						//Показываем панель настроек спецификации:
						using (var settingsForm = new OpeningsSpecificationSettingsForm())
						{
								//{ Инициализируем форму:

								var openingInfos = new List<OpeningInfo>();
								foreach (var openingInfoList in _openingInfoTable.Values)
								{
										openingInfos.AddRange(openingInfoList);
								}

								//Считываем информацию о проемах и настройки спецификации в форму:
								settingsForm.Initialize(openingInfos, _settings);
								settingsForm.OpeningsSelected +=
										(object sender, OpeningsSelectedEventArgs e) =>
										{
												//Собираем информацию о добавленных проемах:
												UpdateOpeningInfoTable(e.OpeningIds);

												openingInfos = new List<OpeningInfo>();
												foreach (var openingInfoList in _openingInfoTable.Values)
												{
														openingInfos.AddRange(openingInfoList);
												}

												// Null here keeps the settings already on the form,
												// which were loaded from the old table.
												settingsForm.Initialize(openingInfos, null);
										};

								//} Инициализируем форму:

								if (DialogResult.OK != settingsForm.ShowDialog(McContext.MainWindow()))
								{
										return;
								}

								//Считываем настройки спецификации из формы:
								settingsForm.GetSettings(_settings);
						}

						//Создаем таблицу по конфигурации:
						long tableConfigurationId = (((int)McContext.ConfigurationID & 0x4000000) == 0)
								? 5824333821000942488L
								: 5944151580251452946L;
						using (var newTable = new McTable())
						{
								//Если не удалось загрузить таблицу из блока, выходим.
								if (!newTable.LoadFromBase(tableConfigurationId))
								{
										return;
								}

								//Заполняем таблицу информацией о проемах:
								if (!FillSpecificationTable(newTable))
								{
										return;
								}

								using (var tableEntity = newTable.DbEntity)
								{
										if (null != tableEntity)
										{
												//Помещаем на чертеж созданную блок таблицы.
												if (!McObjectManager.Add2Document(tableEntity))
												{
														return;
												}

												//Перемещаем в прежнюю позицию старой спецификации:
												tableEntity.Transform(Matrix3d.Displacement(oldTablePos.GetAsVector()));

												//Стираем старую спецификацию:
												McObjectManager.Erase(oldTableId);

												//Сохраняем в спецификации информацию - настройки, задействованные проемы, для последующего редактирования.
												SaveSettingsToTable(newTable);
										}
								}
						}
				}

				#endregion

				#region Private helpers

				/// <summary>
				/// One schedule line: openings with the same position, mark and name (compared
				/// case-insensitively), with a count per group.
				/// </summary>
				private sealed class SpecificationRow
				{
						//{ Public members:

						public string Position;
						public string Mark;
						public string Name;
						public string Description;
						public string Mass;

						/// <summary>
						/// Printed count equals openings in the group times the group multiplier.
						/// For example, 3 openings on floor "2-5" with multiplier 4 print 12.
						/// </summary>
						public string GetCount(string group)
						{
								return (_openingCountByGroups[group] * _groupMultipliers[group]).ToString();
						}

						public string GetTotalCount()
						{
								int cnt = 0;
								foreach (var group in _openingCountByGroups.Keys)
								{
										cnt += _openingCountByGroups[group] * _groupMultipliers[group];
								}

								return cnt.ToString();
						}

						//} Public members:

						//{ Static methods:

						public static List<SpecificationRow> ProcessOpenings(List<OpeningInfo> openings, Dictionary<string, int> groupMultipliers, bool byFloors)
						{
								//1. Считаем число проемов каждого вида в каждой колонке.
								//2. Добавляем к каждой записи информацию о числе проемов в каждой колонке.
								var rows = new List<SpecificationRow>();
								foreach (var openingInfo in openings)
								{
										var row = rows.Find(
												row =>
												String.Compare(row.Position, openingInfo.OpeningPosition, true) == 0 &&
												String.Compare(row.Mark, openingInfo.OpeningMark, true) == 0 &&
												String.Compare(row.Name, openingInfo.OpeningName, true) == 0);
										if (row == null)
										{
												row = new SpecificationRow(openingInfo, groupMultipliers, byFloors);
												rows.Add(row);
										}
										else
										{
												row.AddOpening(openingInfo, byFloors);
										}
								}

								//Сортируем записи по полю "Позиция".
								rows.Sort((row1, row2) => Util.CompareStrDigit(row1.Position, row2.Position));

								return rows;
						}

						//} Static methods:

						//{ Private instance members.

						private readonly Dictionary<string, int> _groupMultipliers;
						private readonly Dictionary<string, int> _openingCountByGroups;

						/// <summary>
						/// Every group key is set to zero up front, so AddOpening throws
						/// KeyNotFoundException for a floor or facade name that is not among the
						/// groups.
						/// </summary>
						public SpecificationRow(OpeningInfo openingInfo, Dictionary<string, int> groupMultipliers, bool byFloors)
						{
								Position = openingInfo.OpeningPosition;
								Mark = openingInfo.OpeningMark;
								Name = openingInfo.OpeningName;
								Description = openingInfo.OpeningDescription;
								Mass = openingInfo.OpeningMass;

								// Counts are looked up ignoring case, but the multiplier
								// dictionary passed in is case-sensitive. A group read through
								// GetCount must match the multiplier key exactly.
								_openingCountByGroups = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
								_groupMultipliers = groupMultipliers;

								foreach (var key in groupMultipliers.Keys)
								{
										_openingCountByGroups.Add(key, 0);
								}

								AddOpening(openingInfo, byFloors);
						}

						public void AddOpening(OpeningInfo openingInfo, bool byFloors)
						{
								if (byFloors)
								{
										_openingCountByGroups[openingInfo.FloorName]++;
								}
								else
								{
										_openingCountByGroups[openingInfo.FrontName]++;
								}

								// The first non-empty description wins; later openings in the row
								// never replace it.
								if (String.IsNullOrEmpty(Description) && !String.IsNullOrEmpty(openingInfo.OpeningDescription))
								{
										Description = openingInfo.OpeningDescription;
								}
						}

						//} Private instance members.
				}

				/// <summary>
				/// Appends one record per row under the section and merges runs of rows with equal
				/// marks in the designation column.
				/// </summary>
				private void FillSection(McTable table, List<SpecificationRow> rows, TableCellIndexes indexes, List<string> groups)
				{
						//Для реализации разделения записей на блоки:
						string currBlockMark = null;
						// The range covers only the designation column. Its rows are set when the
						// first record is written.
						var blockRange = new McTable.RectRange(indexes.iDesignationColumn, 0, indexes.iDesignationColumn, 0);

						//Заполняем секцию записями:
						foreach (var row in rows)
						{
								//Скопировать шаблон записи:
								table.Rows.CopyRange(indexes.iRecordTemplateRow, -1, 1, false);
								var newRowIndex = table.Rows.Count - 1;
								SetValue(table, newRowIndex, indexes.iPositionColumn, row.Position);
								SetValue(table, newRowIndex, indexes.iDesignationColumn, row.Mark);
								SetValue(table, newRowIndex, indexes.iNameColumn, row.Name);
								SetValue(table, newRowIndex, indexes.iTotalCountColumn, row.GetTotalCount());

								int groupIndex = 0;
								foreach (var group in groups)
								{
										SetValue(table, newRowIndex, indexes.iFirstGroupColumn + groupIndex, row.GetCount(group));
										groupIndex++;
								}

								if (_settings.FillMassColumn)
								{
										SetValue(table, newRowIndex, indexes.iMassColumn, row.Mass);
								}
								else
								{
										SetValue(table, newRowIndex, indexes.iMassColumn, "");
								}
								SetValue(table, newRowIndex, indexes.iNoteColumn, row.Description);

								//Обработка разделение записей на блоки:
								{
										var blockMark = (!string.IsNullOrEmpty(row.Mark)) ? row.Mark : string.Empty;
										if (null == currBlockMark)
										{
												currBlockMark = blockMark;
												blockRange.Bottom = blockRange.Top = newRowIndex;
										}
										else if (currBlockMark == row.Mark)
										{
												blockRange.Bottom++;
										}
										else
										{
												// The mark changed, so the previous run is merged
												// and a new one starts at this row.
												table.Merge(blockRange);
												currBlockMark = blockMark; ;
												blockRange.Bottom = blockRange.Top = newRowIndex;
										}
								}
						} //foreach row.

						// The final run is merged only if it spans more than one row.
						if (blockRange.Bottom > blockRange.Top)
						{
								table.Merge(blockRange);
						}
				}

				/// <summary>
				/// Scans the template for $ markers, expands the group columns, then appends one
				/// section per opening type. The template's record and section rows are deleted at
				/// the end.
				/// </summary>
				private bool FillSpecificationTable(McTable table)
				{
						if (null == table)
						{
								return false;
						}

						//1.Определяем, есть ли двери и окна: 
						bool containsDoors = false, containsWindows = false;
						foreach (var openingType in _settings.OpeningTypes)
						{
								// Every list in the cache holds at least one opening, so index 0
								// exists for types present in the cache. A type taken from old
								// settings but missing from the cache throws here.
								var openingInfo = _openingInfoTable[openingType];
								if (openingInfo[0].OpeningIsWindow)
								{
										containsWindows = true;
								}
								else
								{
										containsDoors = true;
								}
						}

						//2. Доопределяем таблицу:
						var tableCellIndexes = new TableCellIndexes();
						int nGroups = _settings.GroupNames.Count;
						// Row count is fixed during the scan, but columns grow when group columns
						// are copied in.
						int rowsCount = table.Rows.Count; //Кол-во строк не должно меняться в течении всего заполнения таблицы.
						for (int iRow = 0; iRow < rowsCount; iRow++)
						{
								int colsCount = table.Columns.Count; //Кол-во колонок может меняться.
								for (int iColumn = 0; iColumn < colsCount; iColumn++)
								{
										var cell = table[iRow, iColumn];
										var cellText = cell.Value;
										switch (cellText)
										{
												case "$NameSpecification":
														{
																if (containsDoors & containsWindows)
																{
																		cell.Value = OpeningsSpecificationResources.ListOpeningsName;
																}
																else if (containsWindows)
																{
																		cell.Value = OpeningsSpecificationResources.ListOpeningsNameWindows;
																}
																else
																{
																		cell.Value = OpeningsSpecificationResources.ListOpeningsNameDoors;
																}

																//Только одна ячейка с "$NameSpecification" в таблице - прерываем оставшийся проход итератора table.Columns, чтобы не объединять ячейки по ошибке.
																iColumn = colsCount + 1; //Чтобы не ушла в бесконечный цикл ((!) break не работает в этом множественном цикле).
														}
														break;
												case "$RowGroup":
														{
																if (tableCellIndexes.iFirstGroupColumn == -1)
																{
																		tableCellIndexes.iFirstGroupColumn = iColumn;

																		// One column already exists, so nGroups-1 copies are
																		// inserted to its right. For example, 4 groups means
																		// 3 copies.
																		for (int i = 1; i < nGroups; i++)
																		{
																				table.Columns.CopyRange(iColumn, iColumn + 1, 1, false);
																		}

																		//Учитываем новые вставленные колонки в границе итератора.
																		colsCount += nGroups - 1;
																}
														}
														// Merges the header over all group columns. The
														// range is inclusive, so it spans iColumn through
														// iColumn+nGroups-1.
														table.Merge(new McTable.RectRange(iColumn, iRow, iColumn + nGroups - 1, iRow)); //Включительно (в квадратных скобках)
														if (_settings.Grouping == OpeningsSpecificationSettings.GroupingStyle.ByFloor)
														{
																cell.Value = OpeningsSpecificationResources.CountByFloors;
														}
														else
														{
																cell.Value = OpeningsSpecificationResources.CountByFronts;
														}

														//Чтобы пропустить объединенные колонки итератором.
														iColumn += nGroups - 1;
														break;
												case "$NameGroup":
														{
																//Заполняем названия групп по очереди
																foreach (var groupName in _settings.GroupNames)
																{
																		// Group names are written left to right into the
																		// expanded columns, in the same order FillSection
																		// uses for counts.
																		table[iRow, iColumn++].Value = groupName;
																}
																//Чтобы вернуть итератор к последнему заполненному столбцу.
																iColumn--;
														}
														break;
												case "$Section":
														//По строке, включающей в себя маркер секции определяем строку шаблона секции для дальнейшего копирования.
														if (tableCellIndexes.iSectionTemplateRow == -1)
														{
																tableCellIndexes.iSectionTemplateRow = iRow;
														}

														//По строке, включающей в себя маркер секции определяем столбец шаблона секции для дальнейшего копирования.
														if (tableCellIndexes.iSectionTemplateColumn == -1)
														{
																tableCellIndexes.iSectionTemplateColumn = iColumn;
														}

														//Остаток строки пропускаем.
														iColumn += colsCount;
														break;
												case "$Mark":
														//По строке, включающей в себя маркер записи, определяем строку шаблона записи для дальнейшего копирования.
														if (tableCellIndexes.iRecordTemplateRow == -1)
														{
																tableCellIndexes.iRecordTemplateRow = iRow;
														}

														//Находим статическую колонку "Позиция"
														if (tableCellIndexes.iPositionColumn == -1)
														{
																tableCellIndexes.iPositionColumn = iColumn;
														}
														break;
												case "$StandartWindowOrDoor":
														//Определяем статическую колонку "Обозначение"
														if (tableCellIndexes.iDesignationColumn == -1)
														{
																tableCellIndexes.iDesignationColumn = iColumn;
														}
														break;
												case "$NameWindowOrDoor":
														//Определяем статическую колонку "Наименование"
														if (tableCellIndexes.iNameColumn == -1)
														{
																tableCellIndexes.iNameColumn = iColumn;
														}
														break;
												case "$RowAll":
														//Определяем статическую колонку "Всего"
														if (tableCellIndexes.iTotalCountColumn == -1)
														{
																tableCellIndexes.iTotalCountColumn = iColumn;
														}
														break;
												case "$Mass":
														//Определяем статическую колонку "Масса"
														if (tableCellIndexes.iMassColumn == -1)
														{
																tableCellIndexes.iMassColumn = iColumn;
														}
														break;
												case "$Note":
														//Определяем статическую колонку "Примечание"
														if (tableCellIndexes.iNoteColumn == -1)
														{
																tableCellIndexes.iNoteColumn = iColumn;
														}
														break;
										}
								}
						}

						//3. Считываем кратности групп:
						var groupMultipliers = new Dictionary<string, int>();
						{
								// Matches ranges such as "2-5" or "-1-3". The multiplier is the
								// inclusive size: 5-2+1=4.
								const string patternGroupsMultiple = @"(?'d1'[-]?[\d]*)-(?'d2'[-]?[\d]*)"; //Просим выделить как отдельное захваченное выражение все целочисленные выражения, разделенные символом '-'.
								groupMultipliers.Clear();
								foreach (var groupName in _settings.GroupNames)
								{
										int multiplier = 1;
										// A range multiplier applies only when grouping by floors;
										// facade groups always count 1.
										if ((OpeningsSpecificationSettings.GroupingStyle.ByFloor == _settings.Grouping) && Regex.IsMatch(groupName, patternGroupsMultiple))
										{ //Отклонение от ГОСТ Р 21.1101, пункт 4.3.1: кратность групп пишем только для режима группировки по фронтам (для группировки по этажам оное не требуется).
												var match = Regex.Match(groupName, patternGroupsMultiple);
												if (int.TryParse(match.Groups["d1"].Value, out var d1) && int.TryParse(match.Groups["d2"].Value, out var d2))
												{
														multiplier = d2 - d1 + 1;
														// Warns when d2 is two or more below d1. Such a
														// multiplier is zero or negative but is still used.
														if (multiplier + 1 <= 0)
														{
																McNotificator.CreateMessage(string.Format(OpeningsSpecificationResources.Message_WrongMultifloor_Format, groupName), NotificationEnumMgd.Warning);
														}
												}
										}

										groupMultipliers.Add(groupName, multiplier);
								}

								//4. Заполняем секции таблицы по одной в каждом типе проема:
								foreach (var openingType in _settings.OpeningTypes)
								{
										//(4.1.) Делаем копию шаблона секции в конце таблицы:
										table.Rows.Copy(tableCellIndexes.iSectionTemplateRow);
										var newSection = table.Rows.Last();
										newSection.Cells[tableCellIndexes.iSectionTemplateColumn].Value = openingType;

										//(4.2.)Компонуем записи для секции, используя входящие проемы и текущую разметку:
										var specificationRows = SpecificationRow.ProcessOpenings(_openingInfoTable[openingType], groupMultipliers, OpeningsSpecificationSettings.GroupingStyle.ByFloor == _settings.Grouping);
										//(4.3.) Заполняем зону таблицы записями:
										FillSection(table, specificationRows, tableCellIndexes, _settings.GroupNames);

										//(4.4.)Управляем толщиной подчекивания:
										foreach (var cell in newSection.Cells)
										{
												// Section rows take their top border weight for the
												// bottom border too.
												cell.SetBorderLineweight(BorderTypesEnum.edtLinesBottom,
														cell.GetBorderLineweight(BorderTypesEnum.edtLinesTop));
										}
								}

								//Удаляем строки шаблона записи и секции.
								table.Rows.Delete(tableCellIndexes.iRecordTemplateRow);
								table.Rows.Delete(tableCellIndexes.iSectionTemplateRow);

						}

						return true;
				}

				private void SaveSettingsToTable(McTable table)
				{
						//Сохраняем в спецификации информацию - настройки, задействованные проемы, для последующего редактирования.
						if (null == table)
						{
								return;
						}

						using (var tableEntity = table.DbEntity)
						{
								if (null == tableEntity)
								{
										return;
								}

								//Добавляем команду редактирования спецификации:
								var customProps = tableEntity.CustomProperties;
								// Makes the host's edit action for this entity run the edit
								// command.
								customProps["mcEditRedefine"] = new string[] { "editlistofopennings", OpeningsSpecificationResources.EditTableConfiguration };

								//Полагаем, что данный блок - блок спецификации проемов.
								customProps[TableTypeIdCustomPropertyName] = OpeningsSpecificationTableTypeId;

								//Сохраняем проемы, вошедшие в спецификацию, в пользовательских параметрах:
								string selectedOpeningIdsAsString = string.Empty;
								foreach (var openingType in _settings.OpeningTypes)
								{
										foreach (var openingInfo in _openingInfoTable[openingType])
										{
												// Guids joined by spaces with a trailing space; the
												// reader splits on space and drops empty entries.
												selectedOpeningIdsAsString = selectedOpeningIdsAsString + openingInfo.OpeningGuid.ToString() + ' ';
										}
								}
								customProps[OpeningIdsCustomPropertyName] = selectedOpeningIdsAsString;

								//Сохраняем настройки спецификации, используемые для её заполнения, в пользовательских параметрах:
								customProps[SpecificationSettingsCustomPropertyName] = _settings.ToBase64String();
						}
				}

				private void SetValue(McTable table, int iRow, int iColumn, string text)
				{
						//Скрыть неопределенные значения:
						if (text == OpeningsSpecificationResources.NotDefined)
						{
								text = string.Empty;
						}

						//Выровнять представление массы проема:
						if (text == "0")
						{
								text = "-"; //Используем символическую характеристику вместо нуля, т.к. в данном контексте наличие нулевой массы приемлемо.
						}

						//Заполнение:
						if (iColumn >= 0) //Реализует случай незаполненного столбца с массами.
						{
								table[iRow, iColumn].Value = text;
						}
				}

				/// <summary>
				/// Rebuilds the cache from scratch and returns the number of opening types found.
				/// Returns -1 for null input and 0 when no object is recognized.
				/// </summary>
				private int UpdateOpeningInfoTable(IEnumerable<McObjectId> objectIds)
				{
						if (null == objectIds)
						{
								return -1;
						}

						//Очищаем таблицу, хранящую вспомогательные данные о проемах:
						_openingInfoTable.Clear();

						//Заполняем новой информацией:
						foreach (var id in objectIds)
						{
								var openingInfo = OpeningInfo.Create(id);
								if (null != openingInfo)
								{
										List<OpeningInfo> openingInfoList = null;
										if (!_openingInfoTable.TryGetValue(openingInfo.OpeningType, out openingInfoList))
										{
												openingInfoList = new List<OpeningInfo>();
												_openingInfoTable.Add(openingInfo.OpeningType, openingInfoList);
										}

										openingInfoList.Add(openingInfo);
								}
						}

						return _openingInfoTable.Count;
				}

				private sealed class TableCellIndexes
				{
						public int iSectionTemplateRow = -1;
						public int iSectionTemplateColumn = -1;
						public int iFirstGroupColumn = -1;
						public int iRecordTemplateRow = -1;
						public int iPositionColumn = -1;
						public int iDesignationColumn = -1;
						public int iNameColumn = -1;
						public int iTotalCountColumn = -1;
						public int iMassColumn = -1;
						public int iNoteColumn = -1;
				}

				private OpeningsSpecificationSettings _settings = new OpeningsSpecificationSettings();
				private readonly Dictionary<string, List<OpeningInfo>> _openingInfoTable = new Dictionary<string, List<OpeningInfo>>(StringComparer.OrdinalIgnoreCase);

				#endregion
		} //OpeningsSpecificationCommands.
} //Pelvira.Architecture.Commands.
