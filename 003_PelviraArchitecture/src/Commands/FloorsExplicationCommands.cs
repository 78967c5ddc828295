using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Media;
using System.Xml;

using Pelvira;
using Pelvira.Architecture;
using Pelvira.Architecture.Controls;
using Pelvira.AplicationServices;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Runtime;
using Pelvira.Symbols.Tables;

namespace Pelvira.Architecture.Commands
{
	/// <summary>
	/// Each command call builds a fresh instance, so the column indexes and lists below never carry
	/// over between runs.
	/// </summary>
	[ContainsCommands()]
	internal sealed class FloorsExplicationCommands
	{
		#region Приватные константы
		/// <summary>
		/// Параметр системы для хранения Guid таблицы
		/// </summary>
		private const string TableTypeIdCustomPropertyName = "TableTypeId";
		/// <summary>
		/// Параметр системы для хранения списка Guid'ов экспликуемых помещений
		/// </summary>
		private const string RoomIdsCustomPropertyName = "RoomIds";
		/// <summary>
		/// Параметр системы для хранения настроек экспликации
		/// </summary>
		private const string ExplicationSettingsCustomPropertyName = "ExplSettings";
		#endregion

		#region Приватные поля
		/// <summary>
		/// Настройки экспликации
		/// </summary>
		private FloorsExplicationSettings _explicationSettings;
		/// <summary>
		/// Guid таблицы для перехода на новую версию
		/// </summary>
		private static readonly Guid FloorsExplicationTableTypeId = new Guid("44D8793C-59E9-44E2-B44C-9BB2933C117D");
		/// <summary>
		/// Список помещений
		/// </summary>
		private readonly List<RoomInfo> _roomInfoList = new List<RoomInfo>();
		/// <summary>
		/// Таблица типов отделки
		/// </summary>
		private readonly List<FlooringInfo> _flooringInfoTable = new List<FlooringInfo>();
		/// <summary>
		/// номер строки-шаблона для заполнения типа отделки
		/// </summary>
		private int _iTemplateRow = -1;
		/// <summary>
		/// Номер колонки таблицы, куда следует записать номер помещения
		/// </summary>
		private int _iRoomIdColumn = -1;
		/// <summary>
		/// Номер колонки таблицы, куда следует записать тип/название отделки
		/// </summary>
		private int _iFloorTypeColumn = -1;
		/// <summary>
		/// Номер колонки таблицы, кудуа зыагрузить блок в EMF-формате
		/// </summary>
		private int _iFloorDrawingColumn = -1;
		/// <summary>
		/// Номер колонки таблицы, куда следует записать описание слоя отделки
		/// </summary>
		private int _iFloorLayerMaterialColumn = -1;
		/// <summary>
		/// Номер колонки таблицы, куда следует записать толщину слоя отделки
		/// </summary>
		private int _iFloorLayerThicknessColumn = -1;
		/// <summary>
		/// Номер колонки таблицы, куда следует записать единицы измерения толщины
		/// слоя отделки
		/// </summary>
		private int _iFloorLayerUnitsColumn = -1;
		/// <summary>
		/// Номер колонки таблицы, куда следует записать площадь
		/// отделки
		/// </summary>
		private int _iFloorAreaColumn = -1;
		#endregion

		#region Конструкторы
		/// <summary>
		/// Создает новый экземпляр команд для создания
		/// и редактирования экпликации отделки
		/// </summary>
		private FloorsExplicationCommands()
		{
		}
		#endregion

		#region Команды
		/// <summary>
		/// Команда создания экспликации отделки
		/// </summary>
		[CommandMethod("explfloors", CommandFlags.UsePickSet)]
		public static void cmdMakeFloorsExplication()
		{
			FloorsExplicationCommands fnCommands = new FloorsExplicationCommands();
			fnCommands.MakeFloorsExplication();
		}
		#endregion

		#region Создание и перерисовка экспликации
		/// <summary>
		/// Главная процедура команды построения экспликации
		/// </summary>
		private void MakeFloorsExplication()
		{
			// Only rooms can be picked; an empty or cancelled selection ends the command.
			McObjectId[] roomIds = McObjectManager.SelectObjects(FloorsExplicationResources.SelectRooms_Prompt, false, McRoom.TypeID);
			
			if (roomIds == null || roomIds.Length == 0)
			{
				return;
			}
			
			FloorsExplicationSettingsForm formSettings = new FloorsExplicationSettingsForm();
			formSettings.NumberOfRooms = roomIds.Length;
			// The dialog can replace the selection; the handler rebinds roomIds so the later code
			// uses the new set.
			formSettings.RoomsSelected += delegate(object sender, RoomsSelectedEventArgs e)
						{
							roomIds = e.RoomIds;
							formSettings.NumberOfRooms = roomIds.Length;
						};
				
			if (formSettings.ShowDialog(McContext.MainWindow()) != DialogResult.OK)
			{
				return;
			}
			
			_explicationSettings = formSettings.ExplicationSettings;
			
			// Nothing is built when none of the selected ids yields room data.
			if (UpdateRoomInfoList(roomIds) <= 0)
			{
				return;
			}
			
			using (McTable table = new McTable())
			{
				// The template table id comes from a system parameter; a load failure ends the
				// command silently.
				long tableTemplateId = McParamManager.GetInt64Param(20674);
				
				if (!table.LoadFromBase(tableTemplateId))
				{
					return;
				}
				
				// Short-circuit order matters: the table must be in the document before it is
				// filled and placed, and the edit data is stored only after all three steps
				// succeed.
				if (McObjectManager.Add2Document(table.DbObject)
					&& FillExplicationTable(table)
					&& table.PlaceObject((McEntity.PlaceFlags)2) == hresult.s_Ok)
				{
					using (McDbEntity tableDbEntity = table.DbEntity)
					{
						SaveExplicationInfo(tableDbEntity);
					}
				}
			}
		}
		#endregion

		#region Перезаполнение экспликации
		/// <summary>
		/// Команда перезаполнения, перерисовки экспликации отделки
		/// </summary>
		/// <param name="args">Идентификатор таблицы экспликации</param>
		[CommandMethod("editexplfloors", CommandFlags.UsePickSet)]
		public static void cmdEditFloorsExplication(object args)
		{
			McObjectId tableId = McObjectId.Null;
			
			// The id arrives as a string list when the command is started from the table's edit
			// action stored in "mcEditRedefine"; otherwise the user is asked to pick a table.
			if (args is List<string>)
			{
				List<string> tableIdStr = (List<string>)args;
				
				if (tableIdStr.Count > 0)
				{
					tableId = McObjectId.Parse(tableIdStr[0]);
				}
			}
			
			FloorsExplicationCommands fnCommands = new FloorsExplicationCommands();
			fnCommands.EditFloorsExplication(tableId);
		}
		
		/// <summary>
		/// Главная процедура редактирование экспликации
		/// </summary>
		/// <param name="oldTableId">Идентификатор существующей экспликации</param>
		public void EditFloorsExplication(McObjectId oldTableId)
		{
			if (oldTableId.IsNull)
			{
				oldTableId = McObjectManager.SelectObject(FloorsExplicationResources.SelectTable_Prompt);
				
				if (oldTableId.IsNull)
				{
					return;
				}
			}
			
			if (!oldTableId.IdentifiesObjectOfType<McTable>())
			{
				return;
			}
			
			McObjectId[] roomIds = null;
			Point3d explicationOrigin;
			
			using (McDbEntity oldTableDbEntity = oldTableId.GetObjectOfType<McDbEntity>())
			{
				if (oldTableDbEntity == null)
				{
					return;
				}
				
				McProperties properties = oldTableDbEntity.CustomProperties;
				
				// Проверяем, что таблица является экспликацией отделки
				// Кроме того, она должна содержать настройки экспликации
				
				string tableId = properties[TableTypeIdCustomPropertyName] as string;
				
				Guid guidTableId = Guid.Empty;
				
				// Only tables stamped with this schedule's type Guid are accepted, so other tables
				// are left alone.
				if (tableId == null || !Guid.TryParse(tableId, out guidTableId)
					|| guidTableId != FloorsExplicationTableTypeId)
				{	
					return;
				}
				
				// Загружаем настройки экспликации
				
				string explSettings = properties[ExplicationSettingsCustomPropertyName] as string;
				
				if (explSettings != null)
				{
					// May give null if the stored settings cannot be read back.
					_explicationSettings = FloorsExplicationSettings.FromBase64String(explSettings);
				}
				else
				{
					return;
				}

				// Получаем идентификаторы экспликуемых помещений
				
				string roomIdsString = properties[RoomIdsCustomPropertyName] as string;
				
				if (roomIdsString != null)
				{	
					List<McObjectId> roomIdList = new List<McObjectId>();
					
					// Room ids are stored as space-separated Guids; entries that fail to parse or
					// no longer resolve to a room are dropped.
					foreach (string handleShared in roomIdsString.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
					{
						Guid roomIdGuid;
						
						if (Guid.TryParse(handleShared, out roomIdGuid))
						{
							McObjectId roomId = McObjectManager.GetObjectIdByGuid(roomIdGuid);
							
							if (roomId.IsNull)
							{
								// When the lookup finds nothing, an id is built straight from the
								// Guid before the type check.
								roomId = new McObjectId(roomIdGuid);
							}
							
							if (roomId.IdentifiesObjectOfTypeID(McRoom.TypeID))
							{
								roomIdList.Add(roomId);
							}
						}
					}
					
					roomIds = roomIdList.ToArray();
				}
				// В таблице не оказалось нужных настроек...
				else
				{
					return;
				}
				
				// The first 2D corner of the old table's bounding box is where the new table is
				// moved.
				explicationOrigin = oldTableDbEntity.BoundingBox.Get2dCorners()[0];
			}
			
			// Выбор настроек экспликации
			FloorsExplicationSettingsForm formSettings = new FloorsExplicationSettingsForm();
			// Shows the settings stored with the table as the starting choice.
			formSettings.ExplicationSettings = _explicationSettings;
			formSettings.NumberOfRooms = roomIds.Length;
			formSettings.RoomsSelected += delegate(object sender,
													RoomsSelectedEventArgs e)
						{
							roomIds = e.RoomIds;
							formSettings.NumberOfRooms = roomIds.Length;
						};
						
			if (formSettings.ShowDialog(McContext.MainWindow()) != DialogResult.OK)
			{
				return;
			}
			
			_explicationSettings = formSettings.ExplicationSettings;
			
			if (UpdateRoomInfoList(roomIds) <= 0)
			{
				return;
			}
			
			using (McTable table = new McTable())
			{
				// A new table is always built from the template and swapped in, rather than
				// editing the old one in place.
				long tableTemplateId = McParamManager.GetInt64Param(20674);
				
				if (!table.LoadFromBase(tableTemplateId))
				{
					return;
				}
				
				if (!FillExplicationTable(table))
				{
					return;
				}
				
				using (McDbEntity tableDbEntity = table.DbEntity)
				{
					if (tableDbEntity != null)
					{
						if (!McObjectManager.Add2Document(tableDbEntity))
						{
							return;
						}
						
						// Перемещаем таблицу туда, где была старая
						tableDbEntity.Transform(Matrix3d.Displacement(explicationOrigin.GetAsVector()));
						// Удаляем объекты старой таблицы
						McObjectManager.Erase(oldTableId);
						// Заполняем ассоциативные параметры				
						SaveExplicationInfo(tableDbEntity);
					}
				}
			}
		}
		
		#endregion
		
		#region Приватные методы
		/// <summary>
		/// Заполняет таблицы
		/// </summary>
		/// <param name="table">Таблица для заполнения</param>
		/// <returns>Удалось ли заполнить таблицу?</returns>
		private bool FillExplicationTable(McTable table)
		{
			if (table == null || _roomInfoList.Count == 0)
			{
				return false;
			}
			
			if (!LoadTableInfo(table))
			{
				McNotificator.CreateMessage(FloorsExplicationResources.BadTableTemplate_Message, (NotificationEnumMgd)4);
				return false;
			}
			
			// Сортируем по номерам
			_roomInfoList.Sort(delegate(RoomInfo a, RoomInfo b)
			{
				return Util.CompareStrDigit(a.RoomNumber, b.RoomNumber);
			});
			
			if (_explicationSettings.RoomIdentificationType == RoomIdentificationType.RoomType)
			{
				Dictionary<string, List<RoomInfo>> roomGroups = new Dictionary<string, List<RoomInfo>>();
				
				// для исключения повторов в заголовках групп
				List<string> groupNames = new List<string>();

				foreach (RoomInfo roomInfo in _roomInfoList)
				{
					string group = roomInfo.RoomGroup;
					
					List<RoomInfo> groupRoomList = null;
					
					if (!roomGroups.TryGetValue(roomInfo.RoomGroup, out groupRoomList))
					{
						groupRoomList = new List<RoomInfo>();
						roomGroups.Add(group, groupRoomList);
						groupNames.Add(group);
					}
					
					groupRoomList.Add(roomInfo);
				}
				
				foreach (string groupName in groupNames)
				{
					McTable.RowsCollection rows = table.Rows;
					// Rows are appended at the end, so the row count before writing marks the
					// first row of this group.
					int startRow = rows.Count;
					
					// Разбиваем на подгруппы по отделке
					// и заносим в таблицы
					
					foreach (RoomGroup roomGroup in GroupRoomsByFlooring(roomGroups[groupName]))
					{
						WriteRoomGroup(table, roomGroup);
					}

					int rowCount = rows.Count - startRow;
					
					if (rowCount > 0)
					{
						// Объединяем ячейки по типу помещения
						table[startRow, _iRoomIdColumn].Value = groupName;
						
						if (rowCount > 1)
						{
							McTable.RectRange groupRange = new McTable.RectRange(_iRoomIdColumn, startRow,
								_iRoomIdColumn, startRow + rowCount - 1);
								
							table.Merge(groupRange);
						}
					}
				}
			}
			else
			{
				// Разбиваем на подгруппы по отделке
				// и заносим в таблицы
				foreach (RoomGroup roomGroup in GroupRoomsByFlooring(_roomInfoList))
				{
					WriteRoomGroup(table, roomGroup);
				}
			}
			
			// The template row is removed only after every data row has been copied from it.
			table.Rows.Delete(_iTemplateRow);
			
			return true;
		}
		
		/// <summary>
		/// Разбивает список помещений на группы по
		/// способу отделки
		/// </summary>
		/// <param name="roomInfoList">список помещений, к группірвке</param>
		/// <returns>Список групп помещений</returns>
		private List<RoomGroup> GroupRoomsByFlooring(List<RoomInfo> roomInfoList)
		{
			List<RoomGroup> groupRoomList = new List<RoomGroup>();
			
			if (roomInfoList == null || roomInfoList.Count == 0)
			{
				return groupRoomList;
			}
			
			// Rooms that share a flooring index land on one row group; groups keep the order of
			// first appearance.
			Dictionary<int, RoomGroup> groups = new Dictionary<int, RoomGroup>();
			
			// Проходим по всем помещениям
			foreach (RoomInfo roomInfo in roomInfoList)
			{
				RoomGroup roomGroup = null;
				
				if (!groups.TryGetValue(roomInfo.FlooringId, out roomGroup))
				{
					roomGroup = new RoomGroup();
					roomGroup.FlooringId = roomInfo.FlooringId;
					groups.Add(roomInfo.FlooringId, roomGroup); 
					groupRoomList.Add(roomGroup);
				}
		
				string roomIdentifier = null;
				
				// In RoomType mode there is no per-room identifier; the type name is written by
				// the caller instead.
				switch (_explicationSettings.RoomIdentificationType)
				{
				case RoomIdentificationType.RoomNumber:
					roomIdentifier = roomInfo.RoomNumber;
					break;
				case RoomIdentificationType.RoomName:
					roomIdentifier = roomInfo.RoomDescription;
					break;
				}
				
				if (!string.IsNullOrEmpty(roomIdentifier))
				{
					if (roomGroup.RoomNames == null)
					{
						roomGroup.RoomNames = roomIdentifier;
					}
					else
					{
						// Names are joined with ", ", e.g. rooms "101" and "102" give "101, 102".
						roomGroup.RoomNames = roomGroup.RoomNames + ", " + roomIdentifier;
					}
				}
				
				// Areas are summed without rounding; rounding happens only when written.
				roomGroup.TotalArea += roomInfo.RoomArea;
			}
			
			return groupRoomList;
		}
		
		/// <summary>
		/// Загружает из таблицы информацию о расположении
		/// ключевых фрагментов
		/// </summary>
		/// <param name="table">Таблица экспликации</param>
		/// <returns>Найдены ли все ключевые фрагменты?</returns>
		private bool LoadTableInfo(McTable table)
		{
			if (table == null)
			{
				return false;
			}
			
			int rowCount = table.Rows.Count;
			int colCount = table.Columns.Count;
			
			for (int row = 0; row < rowCount; row++)
			{
				for(int col = 0; col < colCount; col++)
				{
					// Template cells are found by their placeholder text; when a placeholder
					// appears more than once, the last one found wins.
					switch (table[row, col].Value)
					{
					case "$HeaderNameOrNumber":
						_iRoomIdColumn = col;
						
						switch (_explicationSettings.RoomIdentificationType)
						{
						case RoomIdentificationType.RoomNumber:
							table[row, col].Value = FloorsExplicationResources.RoomNumber;
							break;
						case RoomIdentificationType.RoomName:
							table[row, col].Value = FloorsExplicationResources.RoomName;
							break;
						case RoomIdentificationType.RoomType:
							table[row, col].Value = FloorsExplicationResources.RoomType;
							break;
						default:
							// An unknown identification type rejects the template.
							return false;
						}
						
						break;
					case "$RowNameOrNumberType":
						_iTemplateRow = row;
						_iFloorTypeColumn = col;
						break;
					case "$RowDrawing":
						_iFloorDrawingColumn = col;
						break;
					case "$RowElementsFloor":
						_iFloorLayerMaterialColumn = col;
						break;
					case "$RowThickness":
						_iFloorLayerThicknessColumn = col;
						break;
					case "$RowUnits":
						_iFloorLayerUnitsColumn = col;
						break;
					case "$RowSquare":
						_iFloorAreaColumn = col;
						break;
					}
				}
			}
			
			// The template is usable only if every placeholder was found.
			return _iTemplateRow >= 0 &&
				_iRoomIdColumn >= 0 &&
				_iFloorTypeColumn >=0 &&
				_iFloorDrawingColumn >= 0 &&
				_iFloorLayerMaterialColumn >= 0 &&
				_iFloorLayerThicknessColumn >= 0 &&
				_iFloorLayerUnitsColumn >= 0 &&
				_iFloorAreaColumn >= 0;			
		}

		/// <summary>
		/// Сохраняет информацию о помещениях, экспликуемых таблицей
		/// </summary>
		/// <param name="tableDbEntity">Объект таблицы экспликации</param>
		private void SaveExplicationInfo(McDbEntity tableDbEntity)
		{
			if (tableDbEntity == null)
			{
				return;
			}
			
			McProperties properties = tableDbEntity.CustomProperties;
			
			// This entry binds the table's edit action to the "editexplfloors" command.
			properties["mcEditRedefine"] = new string[] { "editexplfloors", FloorsExplicationResources.EditTableConfiguration };
			
			// Сохраняем идентификатор типа таблицы
			properties[TableTypeIdCustomPropertyName] = FloorsExplicationTableTypeId;
					
			// Сохраняем идентификаторы экспликуемых помещений
			string handles = string.Empty;
	
			foreach (RoomInfo roomInfo in _roomInfoList)
			{
				// Guids are joined with trailing spaces, e.g. "g1 g2 "; reading them back drops
				// the empty entries.
				handles += roomInfo.RoomGuid.ToString() + " ";
			}
			
			properties[RoomIdsCustomPropertyName] = handles;

			// Сохраняем настройки экспликации
			properties[ExplicationSettingsCustomPropertyName] = _explicationSettings.ToBase64String();
		}

		/// <summary>
		/// Структура для хранения информации об описании одного слоя отделки
		/// </summary>
		private struct FlooringLayerInfo
		{
			public string Material;
			public string Thickness;
			public string Units;

			public override int GetHashCode()
			{
				// Throws when any of the three fields is null, which happens if a layer lacks one
				// of the props.
				return Material.GetHashCode()
				^ Thickness.GetHashCode()
				^ Units.GetHashCode();
			}
			public override bool Equals(object obj)
			{
				if (obj is FlooringLayerInfo)
				{
					FlooringLayerInfo layerInfo = (FlooringLayerInfo)obj;
					
					return Material == layerInfo.Material
						&& Thickness == layerInfo.Thickness
						&& Units == layerInfo.Units;
						
				}
				return false;
			}

		}
		
		/// <summary>
		/// Класс для хранения информации об одном виде отделки
		/// </summary>
		private class FlooringInfo
		{
			#region Открытые методы
			
			/// <summary>
			/// Возвращает новый объект, с информацией об отделке
			/// указанного помещения на основе информации
			/// из свойств помещения.
			/// </summary>
			/// <param name="room">Помещение</param>
			/// <returns>Новый объект с информцией об отделке помещения</returns>
			public static FlooringInfo Create(McRoom room)
			{
				if (room == null)
				{
					return null;
				}

				using (McDbEntity roomDbEntity = room.DbEntity)
				{
					if (roomDbEntity == null)
					{
						return null;
					}
					
					try
					{
						FlooringInfo flooringInfo = new FlooringInfo();

						flooringInfo.Type = roomDbEntity.ObjectProperties["mc_flooring_type"] as string;
						// Missing text properties become empty strings so that equality compares
						// them as equal.
						if (flooringInfo.Type == null)
						{
							flooringInfo.Type = string.Empty;
						}
						
						flooringInfo.Label = roomDbEntity.ObjectProperties["label_flooring"] as string;
						if (flooringInfo.Label == null)
						{
							flooringInfo.Label = string.Empty;
						}
						flooringInfo.Emf = roomDbEntity.ObjectProperties["mc_flooring_emf"] as string;
						if (flooringInfo.Emf == null)
						{
							flooringInfo.Emf = string.Empty;
						}
						
						XmlDocument xmlDoc = new XmlDocument();
						// A missing or malformed "mc_flooring" XML throws, and the catch below
						// turns that into null.
						xmlDoc.LoadXml(roomDbEntity.ObjectProperties["mc_flooring"] as string);
						
						XmlNode flooringNode = xmlDoc.SelectSingleNode("root/flooring");
						
						if (flooringNode == null)
						{
							return null;
						}
						
						// Разбираем информацию о слоях
						XmlNodeList list = flooringNode.SelectNodes("layer");
		
						foreach (XmlElement layer in list)
						{
							FlooringLayerInfo layerInfo = new FlooringLayerInfo();
							
							// Извлекаем данные
							foreach (XmlElement prop in layer.SelectNodes("prop"))
							{
								switch(prop.GetAttribute("name"))
								{
								case "cont":
									layerInfo.Material = prop.InnerText;
									break;
								case "thick":
									layerInfo.Thickness = prop.InnerText;
									break;
								case "unit":
									layerInfo.Units = prop.InnerText;
									break;
								}
							}
							
							// Layers whose thickness is exactly "0" are left out of the schedule.
							if (layerInfo.Thickness != "0")
							{
								flooringInfo.Layers.Add(layerInfo);
							}
						}
						
						return flooringInfo;
					}
					catch 
					{
					}
				}
				
				return null;
			}
			#endregion

			#region Приватные конструкторы
			/// <summary>
			/// Создает объект, для хранения информации об отделке
			/// </summary>
			private FlooringInfo()
			{
				Layers = new List<FlooringLayerInfo>();
			}
			#endregion

			#region Закрытые свойства
			/// <summary>
			/// Тип отделки
			/// </summary>
			public string Type { get; private set; }
			/// <summary>
			/// Наименование данного типа отделки
			/// </summary>
			public string Label { get; private set; }
			/// <summary>
			/// EMF-представления отделки
			/// </summary>
			public string Emf { get; private set; }
			/// <summary>
			/// Массив слоев отделки
			/// </summary>
			public List<FlooringLayerInfo> Layers { get; private set; }
			#endregion

			#region Переопределенные методы
			/// <summary>
			/// Two flooring kinds are equal when type, label, drawing and layers match in the same
			/// order; this is what merges rooms into one row group.
			/// </summary>
			public override bool Equals(object obj)
			{
				if(obj is FlooringInfo)
				{
					FlooringInfo flooringInfo = (FlooringInfo)obj;
					
					if (Type == flooringInfo.Type
						&& Label == flooringInfo.Label
						&& Emf == flooringInfo.Emf
						&& Layers.Count == flooringInfo.Layers.Count)
					{
						int layerCount = Layers.Count;
						
						for (int index = 0; index < layerCount; index++)
						{
							if (!Layers[index].Equals(flooringInfo.Layers[index]))
							{
								return false;
							}
						}
						
						return true;
					}
				}
				
				return false;
			}
			
			public override int GetHashCode()
			{
				return base.GetHashCode();
			}
			#endregion
			
		}

		/// <summary>
		/// Класс для хранения информации об одном помещении, экспликуемом в таблице
		/// </summary>
		private class RoomInfo
		{
			#region Приватные конструкторы
			private RoomInfo()
			{
			}
			#endregion
			
			#region Открытые методы
			/// <summary>
			/// Возвращает новый объект информации о помещении
			/// </summary>
			/// <param name="roomId">Идентификатор помещения</param>
			/// <param name="flooringTable">Таблица типов отделки</param>
			/// <returns>новый объект с информацией о помещении</returns>
			public static RoomInfo Create(McObjectId roomId, List<FlooringInfo> flooringTable)
			{
				using (McRoom room = roomId.GetObjectOfType<McRoom>())
				{
					if (room == null)
					{
						return null;
					}
					
					using (McDbObject roomDbObject = room.DbObject)
					{
						if (roomDbObject == null)
						{
							return null;
						}
						
						RoomInfo roomInfo = new RoomInfo();
					
						roomInfo.RoomGuid = roomDbObject.Guid;
						roomInfo.RoomGroup = room.Group;
						roomInfo.RoomNumber = room.Number;
						roomInfo.RoomDescription = room.Description;
						roomInfo.RoomArea = room.Area;
						
						FlooringInfo flooringInfo = FlooringInfo.Create(room);
						// IndexOf uses Equals, so rooms with the same build-up share one index
						// into the flooring table.
						int flooringIndex = flooringTable.IndexOf(flooringInfo);
						
						// A null flooring is also added once, and later rooms whose flooring is
						// also null share its index.
						if (flooringIndex == -1)
						{
							// Помещение имеет уникальный тип внутренней отделки
							// Вносим его в таблицу.
							flooringTable.Add(flooringInfo);
							flooringIndex = flooringTable.Count - 1;
						}
						
						// The index points into the flooring table shared by all rooms of this
						// run.
						roomInfo.FlooringId = flooringIndex;
						
						return roomInfo;
					}
				}
			}
			#endregion
						
			#region Закрытые свойства
			/// <summary>
			/// Идентификатор помещения
			/// </summary>
			public Guid RoomGuid { get; private set; }
			/// <summary>
			/// Группа помещения
			/// </summary>
			public string RoomGroup { get; private set; }
			/// <summary>
			/// Номер помещения
			/// </summary>
			public string RoomNumber { get; private set; }
			/// <summary>
			/// Название помещения
			/// </summary>
			public string RoomDescription { get; private set; }
			/// <summary>
			/// Площадь помещения
			/// </summary>
			public double RoomArea { get; private set; }
			/// <summary>
			/// Номер типа отделки
			/// </summary>
			public int FlooringId { get; private set; }
			#endregion
		}

		/// <summary>
		/// Класс для представления информации о группе помещений,
		/// выводимых в таблице на одну строку
		/// </summary>
		private class RoomGroup
		{
			/// <summary>
			/// Перечень помещений, составляющих группу
			/// </summary>
			public string RoomNames;
			/// <summary>
			/// Суммарная площадь помещений группы
			/// </summary>
			public double TotalArea;
			/// <summary>
			/// Идентификатор отделки помещения
			/// </summary>
			public int FlooringId;
		}
		#endregion

		#region Перерисовка таблиц и графических данных
		/// <summary>
		/// Записывает в таблицу информацию о группе помещений
		/// </summary>
		/// <param name="table">Таблица, в которую следует записать инфомрацию о группе помещений</param>
		/// <param name="roomGroup">Группа помещений</param>
		private void WriteRoomGroup(McTable table, RoomGroup roomGroup)
		{
			if (table == null || roomGroup == null)
			{
				return;
			}
			
			McTable.RowsCollection rows = table.Rows;
			
			// Стартовая строка для вывода информации
			int startRow = rows.Count;
			
			// The FlooringId is an index into _flooringInfoTable, filled by RoomInfo.Create.
			FlooringInfo flooringInfo = _flooringInfoTable[roomGroup.FlooringId];

			// Записываем данные о конструкции пола
			
			if (flooringInfo == null || flooringInfo.Layers.Count == 0)
			{
				// A kind with no layers still takes one row copied from the template.
				if(!rows.CopyRange(_iTemplateRow, startRow, 1, false))
				{
					return;
				}
			}
			else
			{
				foreach (FlooringLayerInfo layerInfo in flooringInfo.Layers)
				{
					// Создаем новую строку
					int lastRowIndex = rows.Count;
					
					// Each layer takes its own row copied from the template, so one kind spans as
					// many rows as it has layers.
					if (!rows.CopyRange(_iTemplateRow, lastRowIndex, 1, false))
					{
						return;
					}
					
					if (!string.IsNullOrEmpty(layerInfo.Material))
					{
						table[lastRowIndex, _iFloorLayerMaterialColumn].Value = layerInfo.Material;
					}
					
					if (!string.IsNullOrEmpty(layerInfo.Thickness))
					{
						table[lastRowIndex, _iFloorLayerThicknessColumn].Value = layerInfo.Thickness;
					}
					
					if (!string.IsNullOrEmpty(layerInfo.Units))
					{
						table[lastRowIndex, _iFloorLayerUnitsColumn].Value = layerInfo.Units;
					}
				}
			}
			
			if (_explicationSettings.RoomIdentificationType != RoomIdentificationType.RoomType
				&& !string.IsNullOrEmpty(roomGroup.RoomNames))
			{
				// Names, label, drawing and area go only to the first row of the block; the merges
				// below stretch them over the block.
				table[startRow, _iRoomIdColumn].Value = roomGroup.RoomNames;
			}
			
			if (flooringInfo != null && !string.IsNullOrEmpty(flooringInfo.Label))
			{
				table[startRow, _iFloorTypeColumn].Value = flooringInfo.Label;
			}
			
			if (flooringInfo != null && !string.IsNullOrEmpty(flooringInfo.Emf))
			{
				// Необходимо встроить в таблицу
				
				string blocksPath1 = McContext.GetDataPath((McContext.DataPathType)71);
					
				table[startRow, _iFloorDrawingColumn].EmbedBlock(flooringInfo.Emf, blocksPath1);
			}
			
			// Area is rounded to two places, e.g. 12.345 + 3.1 gives 15.45 (15.445 rounds to
			// even).
			table[startRow, _iFloorAreaColumn].Value = Util.ObjectToString(Math.Round(roomGroup.TotalArea, 2));

			// Объединяем ячейки в строке по ТИПУ ОТДЕЛКИ, ОБОЗНАЧЕНИЮ ПОМЕЩЕНИЙ ЭТОЙ ОТДЕЛКИ
			// И ФОРМЕ
			int groupRowCount = rows.Count - startRow;

			if (groupRowCount > 1)
			{
				// Следует объединить несколько строк
				McTable.RectRange mergeRange = new McTable.RectRange(_iFloorTypeColumn, startRow,
					_iFloorTypeColumn, startRow + groupRowCount - 1);
				
				table.Merge(mergeRange);
				
				// Объединяем эскиз
				mergeRange.Left = mergeRange.Right = _iFloorDrawingColumn;
				table.Merge(mergeRange);
				
				// Объединяем площадь помещений
				mergeRange.Left = mergeRange.Right = _iFloorAreaColumn;
				table.Merge(mergeRange);
				
				// Объединяем обозначения помещений, если не
				// помечаем помещения по типу
				if (_explicationSettings.RoomIdentificationType != RoomIdentificationType.RoomType)
				{
					mergeRange.Left = mergeRange.Right = _iRoomIdColumn;
					table.Merge(mergeRange);
				}
			}
			
			// Устанавливаем толщину линии нижней границы строки такую же, как у верхней
			int borderLineWeight = -1;
			
			// Выделяем границы строки
			foreach (Cell cell in rows[startRow].Cells)
			{
				// The lineweight is read from the first cell only and applied to every cell of the
				// row.
				if (borderLineWeight == -1)
				{
					borderLineWeight = cell.GetBorderLineweight((BorderTypesEnum)1);
				}
				
				// Рамка таблицы
				cell.SetBorderLineweight((BorderTypesEnum)2, borderLineWeight);
			}
		}
		
		/// <summary>
		/// Заполняет список информации об указанных помещениях
		/// </summary>
		/// <param name="objectIds">Идентификаторы помещений для
		/// экспликации</param>
		/// <returns>Количество помещений в списке или -1</returns>
		public int UpdateRoomInfoList(IEnumerable<McObjectId> objectIds)
		{
			if (objectIds == null)
			{
				return -1;
			}
			
			// The room list is rebuilt on each call, while the flooring table keeps earlier
			// entries, so stored indexes stay valid.
			_roomInfoList.Clear();
			
			foreach (McObjectId roomId in objectIds)
			{
				RoomInfo roomInfo = RoomInfo.Create(roomId, _flooringInfoTable);
				
				if (roomInfo != null)
				{
					_roomInfoList.Add(roomInfo);
				}
			}
			
			// Ids that do not give room data are skipped, so the count can be below the number of
			// ids.
			return _roomInfoList.Count;
		}
		#endregion
	}
}
