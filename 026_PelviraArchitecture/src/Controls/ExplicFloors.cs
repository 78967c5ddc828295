/*
 * Builds a floor-finish schedule as a table from rooms the user selects in the drawing.
 * FloorsExplication selects objects, SetObjects keeps the rooms among them, and the dialog's OK
 * button runs onStart. onStart reads each room's properties and flooring XML and merges rooms with
 * the same finish into RowOfFloor entries, kept in room-number order in propsObjs. The click
 * handler then loads a table template and finds its marker cells, and writeGroupTable appends one
 * row per floor layer and merges each entry's cells; when grouping by room type,
 * grouperByTypeRooms splits the entries first. The two checkboxes are mutually exclusive and
 * decide whether the header lists room numbers, room names or room types, and the nested resource
 * manager loads the dialog texts in the application culture.
 */
namespace Pelvira.Architecture.Controls {
	
	using System;
	using System.Collections.Generic;

	using AplProp = Pelvira.AplicationServices;
	using Geom = Pelvira.Geometry;
	using Prop = Pelvira.McProperties;
	using PropDB = Pelvira.DatabaseServices;
	using PropTables = Pelvira.Symbols.Tables;
  
	
	/// <summary>
	/// Форма формирования ведомости отделки помещений.
	/// </summary>
	public class ExplicFloors : System.Windows.Forms.Form {
		
		/// <summary>
		/// Its Click builds the table, and its DialogResult is OK, so the dialog closes with OK
		/// unless the handler switches the result to Cancel.
		/// </summary>
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Button button2;
		private Renlelia.GUI.Controls.McToolStrip toolStrip1;
		private System.Windows.Forms.ToolStripButton Help;
		private System.Windows.Forms.ToolStripButton Options;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// When checked, the header cell of each entry lists room names instead of numbers.
		/// </summary>
		private System.Windows.Forms.CheckBox checkBox1;
		private System.Windows.Forms.GroupBox groupBox1;
		/// <summary>
		/// When checked, entries must also share the room group to merge, and the output is split
		/// into blocks per room type.
		/// </summary>
		private System.Windows.Forms.CheckBox checkBox2;

		/// <summary>
		/// Result of the OK button: it stays null until button1_Click builds it and is set back to
		/// null when no rooms were collected or any step fails; GetTable hands it out.
		/// </summary>
		private PropTables.McTable generalTable;
		private Pelvira.WinForms.RealModify mod;
		/// <summary>
		/// Mirrors checkBox1 through checkBoxCheckedChanged; when true, writeGroupTable joins room
		/// names instead of numbers into the header cell.
		/// </summary>
		private bool byNamesRooms;

		//Сгруппированные по номерам строки (необходим доп.класс для хранения параметров помещения)
		private List<RowOfFloor> propsObjs = new List<RowOfFloor>();
		//Число значимых цифр после десятичного разделителя
		private int countValuesAfterPoint = 2;
    //Помещения, переданные пользователем
    private List<McRoom> setRooms = new List<McRoom>();
    //Класс первой группы: Указатели строк и столбцов с заголовком «Номера уникальных видов отделок: номера помещений»
    private int headerNameOrNumberColumnIndex = -1;
    /// <summary>
    /// Row and column of the "$HeaderNameOrNumber" marker; the column also receives the joined room
    /// numbers or names, or the merged room-type cell.
    /// </summary>
    private int headerNameOrNumberRowIndex = -1;
    //Второй группы: Указатели строк и столбцов с заголовком «эскиз обращения; обозначение по спецификации; наименование материала; толщина, мм; ед. возм.; площадь, м2.
    private int rowNameOrNumberTypeColumnIndex = -1;
    /// <summary>
    /// Row of the "$RowNameOrNumberType" marker: this template row is copied to the end of the
    /// table for every output line and deleted once all lines are written.
    /// </summary>
    private int rowNameOrNumberTypeRowIndex = -1;
    //Третьей группы: Указатели на столбцы для значений: Эскиз
    private int rowDrawingColumnIndex = -1;
    //Элементы конструкции пола
    private int rowElementsFloorColumnIndex = -1;
    //Толщина каждого элемента
    private int rowThicknessColumnIndex = -1;
    //Ед. измерения
    private int rowUnitsColumnIndex = -1;
    //Площадь помещения
    private int rowSquareColumnIndex = -1;

	
		/// <summary>
		/// Явное формирование ведомости отделки.
		/// </summary>
		public static void FloorsExplication() {
			// Nothing is shown and no table is placed when the selection is cancelled or empty.
			Pelvira.McObjectId[] iDs = Pelvira.DatabaseServices.McObjectManager.SelectObjects(Properties.Resources.SelectRooms_Prompt);
			if(iDs == null || iDs.Length == 0) {
				return;
			}
			var formExplicFloors = new ExplicFloors();
			// If no rooms are found, setRooms stays empty; the OK button then leaves generalTable
			// null and nothing is placed.
			formExplicFloors.SetObjects(iDs);
			// The table is placed only when the dialog closes with OK; button1_Click switches the
			// result to Cancel on any error.
			if(System.Windows.Forms.DialogResult.OK == formExplicFloors.ShowDialog(AplProp.McContext.MainWindow())) {
				PropTables.McTable genTab = formExplicFloors.GetTable();
				if(genTab != null) {
					genTab.PlaceObject(PropDB.McEntity.PlaceFlags.Wout_Params);
				}
			}
			formExplicFloors.Dispose();
		}
		
		/// <summary>
		/// Конструктор.
		/// </summary>
		public ExplicFloors() {
			// McInitializeComponent is used so that the control texts come from McCompResMan in
			// the application culture.
			McInitializeComponent();
			
			// The Help and Options icons are picked by index from the application's shared image
			// list.
			var iml = AplProp.McContext.CommonImageList;
			toolStrip1.ImageList = iml;
			toolStrip1.Renderer = new Renlelia.GUI.Controls.ToolStripSystemRendererWithoutLine();
			
			Help.ImageIndex = 0;
			Options.ImageIndex = 72;
			
			this.Icon = AplProp.McContext.MainIcon;
			
			String cat = AplProp.McContext.GetDataPath(AplProp.McContext.DataPathType.PROCUSER);
			mod = new Pelvira.WinForms.RealModify(cat + @"\RoomFloorsExpl", this);
		}
		
		/// <summary>
		/// Запуск формирования отчета
		/// </summary>
		/// <returns>Сформированно или нет.</returns>
		private bool onStart() {
			// Each room is read once, and rooms whose DbEntity is null are skipped. Any exception
			// while reading a room, such as a missing property or malformed flooring XML, ends the
			// loop with false, which the caller reports as a room-data error.
			foreach(McRoom oneRoom in setRooms) {
				try {
			      Pelvira.McPropertySource objRoom = oneRoom.DbEntity;
			      if(objRoom == null) {
			        continue;
			      }

			      //Данные о помещении
			      var prop = new ObjectCharacter();
			      prop.prs = objRoom.GetProperties(Prop.PropertyType.All);
			      prop.IDObj = oneRoom.ID;
			      //Список полученных слоёв и их толщин
			      List<string> lstLayers = new List<string>();
			      List<string> lstValues = new List<string>();
			      List<string> lstUnits = new List<string>();
			      //Получаем состав пола помещения и проверем на наличие толщин слоёв
			      System.Xml.XmlDocument tmpXml = new System.Xml.XmlDocument();
			      // A null resolver stops the XML parser from fetching external resources such as
			      // DTDs while it loads the stored flooring text.
			      tmpXml.XmlResolver = null;
			      tmpXml.LoadXml((string)prop.prs["mc_flooring"]);
			      // The expected layout is root/flooring/layer, and each layer carries prop
			      // elements whose name attribute is cont, thick or unit; if a name repeats, the
			      // last one wins, and a missing one stays empty.
			      System.Xml.XmlNode flooringNode = tmpXml.SelectSingleNode("root/flooring");
			      if(flooringNode != null) {
			        System.Xml.XmlNodeList subNodes = flooringNode.SelectNodes("layer");
			        if(subNodes != null && subNodes.Count > 0) {
			          foreach(System.Xml.XmlElement oneSubNode in subNodes) {
			            System.Xml.XmlNodeList descr = oneSubNode.SelectNodes("prop");
			            if(descr != null && descr.Count > 0) {
			              string layerName = "";
			              string tolschina = "";
			              string unit = "";
			              foreach(System.Xml.XmlElement elem in descr) {
			                if(elem.GetAttribute("name") == "cont") {
			                  layerName = elem.InnerText;
			                } else if(elem.GetAttribute("name") == "thick") {
			                  tolschina = elem.InnerText;
			                } else if(elem.GetAttribute("name") == "unit") {
			                  unit = elem.InnerText;
			                }
			              }
			              // Layers whose thickness text is exactly "0" are left out of the layer
			              // lists, so they neither appear in the table nor count when finishes are
			              // compared; other spellings such as "0.0" are kept.
			              if(tolschina != Convert.ToString(0)) {
			                lstLayers.Add(layerName);
			                lstValues.Add(tolschina);
			                lstUnits.Add(unit);
			              }
			            }
			          }
			        }
			      }

			      //Записываю в propsObjs
			      //Если ничего нет, то запиши в первый элемент
			      if(propsObjs.Count == 0) {
			        var newRow = new RowOfFloor();
			        newRow.headerValues.Add((string)prop.prs["number"]);
			        newRow.headerNames.Add((string)prop.prs["description"]);
			        newRow.character = prop;
			        newRow.area = (double)prop.prs["mc_area"];
			        newRow.layers = lstLayers;
			        newRow.layerValues = lstValues;
			        newRow.layerUnits = lstUnits;
			        newRow.typeRooms = (string)prop.prs["group"];
			        propsObjs.Add(newRow);
			        continue;
			      }
			      //Если меньше, то получим индекс, куда его вставить
			      int theBigerIndex = propsObjs.FindIndex(elem => Pelvira.Util.CompareStrDigit(elem.headerValues[0], (string)prop.prs["number"]) == 1);
			      //Проверим на одинаковую отделку
			      int theSameIndexStr = propsObjs.FindIndex(
			        elem => {
			          if((string)elem.character.prs["mc_flooring_type"] != (string)prop.prs["mc_flooring_type"] ||
			             (string)elem.character.prs["label_flooring"] != (string)prop.prs["label_flooring"] ||
			             string.Compare((string)elem.character.prs["mc_flooring_emf"], (string)prop.prs["mc_flooring_emf"]) != 0) {
			            return false;
			          }
			          if(checkBox2.Checked && string.Compare(elem.typeRooms, (string)prop.prs["group"]) != 0) {
			            return false;
			          }
			          if(lstLayers.Count != elem.layers.Count) {
			            return false;
			          }
			          for(int k = 0; k < lstLayers.Count; k++) {
			            if(lstLayers[k] != elem.layers[k] || lstValues[k] != elem.layerValues[k] || lstUnits[k] != elem.layerUnits[k]) {
			              return false;
			            }
			          }
			          return true;
			        }
			      );
			      //Если одинаковую отделку не нашли, то записываем новую
			      if(theSameIndexStr == -1) {
			        var newRow = new RowOfFloor();
			        newRow.headerValues.Add((string)prop.prs["number"]);
			        newRow.headerNames.Add((string)prop.prs["description"]);
			        newRow.character = prop;
			        newRow.area = (double)prop.prs["mc_area"];
			        newRow.layers = lstLayers;
			        newRow.layerValues = lstValues;
			        newRow.layerUnits = lstUnits;
			        newRow.typeRooms = (string)prop.prs["group"];
			        //теперь вставим на нужный индекс
			        if(theBigerIndex == -1) {
			          propsObjs.Add(newRow);
			        } else {
			          propsObjs.Insert(theBigerIndex, newRow);
			        }
			      } else {
			        //Нашли одинаковую строку
			        //Проверим, что она не больше нужного индекса, или не нуждается в вставке
			        if(theBigerIndex == -1 || theBigerIndex > theSameIndexStr) {
			          propsObjs[theSameIndexStr].headerValues.Add((string)prop.prs["number"]);
			          propsObjs[theSameIndexStr].headerNames.Add((string)prop.prs["description"]);
			          propsObjs[theSameIndexStr].area += (double)prop.prs["mc_area"];
			        } else {
			          //теперь удалим
			          RowOfFloor changeRow = propsObjs[theSameIndexStr];
			          propsObjs.RemoveAt(theSameIndexStr);
			          changeRow.headerValues.Insert(0, (string)prop.prs["number"]);
			          changeRow.headerNames.Insert(0, (string)prop.prs["description"]);
			          changeRow.area += (double)prop.prs["mc_area"];
			          //теперь вставим
			          propsObjs.Insert(theBigerIndex, changeRow);
			        }
			      }
			      
				} catch (Exception) {
					return false;
				}
			}
			//Пере отсортируем параметры помещений
			foreach(RowOfFloor floorGroup in propsObjs) {
				//Пузырьковая сортировка
				for(int bMax=floorGroup.headerValues.Count-1, bIter=0; bIter < bMax; bIter++) 
				{ 
					// Insertion only orders entries by their first number, and numbers appended to
					// an entry can be out of order. Each entry's numbers are therefore
					// bubble-sorted with CompareStrDigit, and headerNames is swapped in step so
					// that each name stays paired with its number.
					for(int j=0; j < bMax - bIter; j++) 
					{ 
						if(Pelvira.Util.CompareStrDigit(floorGroup.headerValues[j],floorGroup.headerValues[j+1])==1)
						{ 
							string tmp=floorGroup.headerValues[j];
							floorGroup.headerValues[j]=floorGroup.headerValues[j+1];
							floorGroup.headerValues[j+1]=tmp;
							tmp=floorGroup.headerNames[j];
							floorGroup.headerNames[j]=floorGroup.headerNames[j+1];
							floorGroup.headerNames[j+1]=tmp;
						} 
					} 
				}
			}
			return true;
		}
		
		
		
		

		#region Внешние вызовы
		/// <summary>
		/// Задание исходных объектов.
		/// </summary>
		/// <param name="externalObjs">Идентификаторы выбранных объектов.</param>
		/// <returns>Есть ли среди объектов помещения.</returns>
		public bool SetObjects(Pelvira.McObjectId[] externalObjs) {
			// Returns false for no input or no rooms. Otherwise null entries from the lookup are
			// dropped, and the result says whether any room remains; repeated calls keep adding to
			// setRooms.
			if(externalObjs == null || externalObjs.Length == 0) {
				return false;
			}
			var pList = RegisterForm.GetRoomsFromIDObjs(new List<Pelvira.McObjectId>(externalObjs));
			if(pList == null || pList.Count == 0) {
				return false;
			}
			foreach(McRoom oneRoom in pList) {
				if(oneRoom != null) {
					this.setRooms.Add(oneRoom);
				}
			}
			return 0 != this.setRooms.Count;
		}
		
		/// <summary>
		/// Отдать ведомость.
		/// </summary>
		/// <returns>Сформированная ведомость.</returns>
		public PropTables.McTable GetTable() {
			return this.generalTable;
		}
		#endregion
		
		#region Обработчики событий главной формы
		/// <summary>
		/// Запуск явного формирования ведомости отделки помещений.
		/// </summary>
		void button1_Click(object sender, EventArgs e) {
			//Формируем
			try {
				// A false from onStart becomes an exception whose message is not "bad template",
				// so the catch below shows the room-data error text.
				if(!onStart()) {
					throw new Exception("bad room data");
				}
				//Число значимых цифр после десятичного разделителя
				countValuesAfterPoint = AplProp.McParamManager.GetInt32Param(19630);
				//Если конечный массив не имеет помещений
				if(propsObjs == null || propsObjs.Count == 0) {
					generalTable = null;
				} else {
					PropTables.McTable curTable = new PropTables.McTable();
          object par = AplProp.McParamManager.GetParam(20674);
          // The template is loaded only when the stored parameter is a long; otherwise the table
          // stays as constructed, and the marker lookups below decide whether it is usable.
          if(par is long && !curTable.LoadFromBase((long)par)) {
						throw new Exception("bad template");
					}
					generalTable = curTable;
					//Первичная версия функции, выбор номеров или имен
					this.headerNameOrNumberColumnIndex = RegisterForm.findNamedElement("$HeaderNameOrNumber", generalTable, true);
					if(this.headerNameOrNumberColumnIndex == -1) {
						throw new Exception("bad template");
					}
					
					string headerNameOrNumberVal = "";
					
					// The header text follows the checkboxes, and type grouping takes precedence;
					// at most one of them is checked at a time.
					if(checkBox2.Checked) {
						headerNameOrNumberVal = Pelvira.Architecture.Properties.Resources.TypesOfRooms;
					} else if(checkBox1.Checked) {
						headerNameOrNumberVal = Pelvira.Architecture.Properties.Resources.NamesOfRooms;
					} else {
						headerNameOrNumberVal = Pelvira.Architecture.Properties.Resources.NumbersOfRooms;
					}
					
					headerNameOrNumberRowIndex = RegisterForm.findNamedElement("$HeaderNameOrNumber", generalTable, false);
					if(headerNameOrNumberRowIndex != -1) {
						generalTable[headerNameOrNumberRowIndex, headerNameOrNumberColumnIndex].Value = headerNameOrNumberVal;
					}
					//Вторичная версия функции про имена
					headerNameOrNumberRowIndex = RegisterForm.findNamedElement("$HeaderNameOrNumber", generalTable, false);
					if(headerNameOrNumberRowIndex != -1) {
						generalTable[headerNameOrNumberRowIndex, headerNameOrNumberColumnIndex].Value = headerNameOrNumberVal;
					}
					rowNameOrNumberTypeColumnIndex = RegisterForm.findNamedElement("$RowNameOrNumberType", generalTable, true);
					if(rowNameOrNumberTypeColumnIndex == -1) {
						throw new Exception("bad template");
					}
					rowNameOrNumberTypeRowIndex = RegisterForm.findNamedElement("$RowNameOrNumberType", generalTable, false);
					if(rowNameOrNumberTypeRowIndex == -1) {
						throw new Exception("bad template");
					}
          rowDrawingColumnIndex = RegisterForm.findNamedElement("$RowDrawing", generalTable, true);
					if(rowDrawingColumnIndex == -1) {
						throw new Exception("bad template");
					}
					rowElementsFloorColumnIndex = RegisterForm.findNamedElement("$RowElementsFloor", generalTable, true);
					if(rowElementsFloorColumnIndex == -1) {
						throw new Exception("bad template");
					}
					rowThicknessColumnIndex = RegisterForm.findNamedElement("$RowThickness", generalTable, true);
					if(rowThicknessColumnIndex == -1) {
						throw new Exception("bad template");
					}
					rowUnitsColumnIndex = RegisterForm.findNamedElement("$RowUnits", generalTable, true);
					if(rowUnitsColumnIndex == -1) {
						throw new Exception("bad template");
					}
					
					rowSquareColumnIndex = RegisterForm.findNamedElement("$RowSquare", generalTable, true);
					if(rowSquareColumnIndex == -1) {
						throw new Exception("bad template");
					}
					
					// The template row is copied to the end of the table, and writing starts on
					// that copy; every later line is added the same way, so rows are only ever
					// appended after the ones being filled.
					generalTable.Rows.CopyRange(rowNameOrNumberTypeRowIndex, generalTable.Rows.Count, 1, false);
					int proccessIndx = generalTable.Rows.Count - 1;
					if(checkBox2.Checked) {
						// For each type group, the entries are written first; then the header
						// column is merged over all the group's rows and filled with the group's
						// type. For example, rows 10 to 14 with boundaryRow 15 give a merge at
						// (column, 10, 0, 4). Another template copy is added only between groups.
						List<List<RowOfFloor>> groupsByName = grouperByTypeRooms(propsObjs);
						for(int i = 0; i < groupsByName.Count; i++) {
							List<RowOfFloor> propsObjsInGroup = groupsByName[i];
							if(propsObjsInGroup == null || propsObjsInGroup.Count == 0) {
								continue;
							}
							
							int boundaryRow = writeGroupTable(propsObjsInGroup, proccessIndx);
							System.Drawing.Rectangle range = new System.Drawing.Rectangle(headerNameOrNumberColumnIndex,proccessIndx, 0,boundaryRow-proccessIndx-1);
							generalTable.Merge(range);
							generalTable[proccessIndx, headerNameOrNumberColumnIndex].Value = propsObjsInGroup[0].typeRooms;
							proccessIndx = boundaryRow;
							if(i != groupsByName.Count - 1) {
								generalTable.Rows.CopyRange(rowNameOrNumberTypeRowIndex, generalTable.Rows.Count, 1, false);
							}
						}
					} else {
						writeGroupTable(propsObjs, proccessIndx);
					}
					// The template row is removed last; the rows copied from it all sit after it.
					generalTable.Rows.Delete(rowNameOrNumberTypeRowIndex);
				}
			} catch(Exception tableParseException) {
				// Template errors and data errors get different messages; either way the table is
				// dropped, and the dialog closes with Cancel, so FloorsExplication places nothing.
				string msg = tableParseException.Message == "bad template" ? Properties.Resources.ErrorReportCreated1 : Properties.Resources.ErrorReportCreated2;
				AplProp.McNotificator.CreateMessage(msg, AplProp.NotificationEnumMgd.Error);
				generalTable = null;
				this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
				this.Close();
			}
		}
		
		
		/// <summary>
		/// Writes each entry of group starting at beginRow and returns the index one past the last
		/// row used. An entry with n layers fills n rows with the numbered layer text, thickness
		/// and unit; its header, label, drawing and area columns are merged over those rows and
		/// filled on the first one. An entry without layers takes one row. A template copy is
		/// appended before each further layer and before each further entry, so the last table row
		/// is always the one being written. Example: from row 10, entries with 3 and 2 layers fill
		/// rows 10 to 14 and return 15.
		/// </summary>
		int writeGroupTable(List<RowOfFloor> group, int beginRow) {
			for(int i = 0; i < group.Count; i++) {
				int rowCount = group[i].layers.Count;
				if(rowCount != 0) {
					for(int j = 0; j < rowCount; j++) {
						generalTable[beginRow + j, rowElementsFloorColumnIndex].Value = (j + 1).ToString() + ". " + group[i].layers[j];
						generalTable[beginRow + j, rowThicknessColumnIndex].Value = group[i].layerValues[j];
						generalTable[beginRow + j, rowUnitsColumnIndex].Value = group[i].layerUnits[j];
						//Если еще предстоят действия - добавим строку
						if(j != rowCount - 1) {
							//Добавляю строку
							generalTable.Rows.CopyRange(rowNameOrNumberTypeRowIndex, generalTable.Rows.Count, 1, false);
						}
					}
					// Each merge rectangle is (column, first row, 0, rowCount - 1); for 3 layers
					// starting at row 10 it is (column, 10, 0, 2).
					System.Drawing.Rectangle range = new System.Drawing.Rectangle(headerNameOrNumberColumnIndex, beginRow, 0, rowCount - 1);
					generalTable.Merge(range);
					range = new System.Drawing.Rectangle(rowNameOrNumberTypeColumnIndex, beginRow, 0, rowCount-1);
					generalTable.Merge(range);
					range = new System.Drawing.Rectangle(rowDrawingColumnIndex, beginRow, 0, rowCount - 1);
					generalTable.Merge(range);
		   		if(rowSquareColumnIndex != -1) {
						range = new System.Drawing.Rectangle(rowSquareColumnIndex, beginRow, 0, rowCount - 1);
						generalTable.Merge(range);
					}
				}
				string firstStr = "";
				bool isFirst = true;
				// Both branches index propsObjs and run only while checkBox2 is unchecked
				// (byNamesRooms excludes it), which is when the caller passes propsObjs itself as
				// group. Numbers or names are joined with ", ", for example "101, 102, 105".
				if(byNamesRooms) {
					propsObjs[i].headerNames.ForEach(elem => {
				                 if(isFirst) {
				                   firstStr += elem;
				                   isFirst = false;
				                 } else {
				                   firstStr += ", " + elem;
				                 }
				               });
				} else if(checkBox2.Checked == false) {
					propsObjs[i].headerValues.ForEach(elem => {
				                 if(isFirst) {
				                   firstStr += elem;
				                   isFirst = false;
				                 } else {
				                   firstStr += ", " + elem;
				                 }
				               });
				}
				//Вставим заголовок
				if(checkBox2.Checked == false) {
					generalTable[beginRow, headerNameOrNumberColumnIndex].Value = firstStr;
				}
				//Вставим эскиз
        generalTable[beginRow, rowNameOrNumberTypeColumnIndex].Value = (string)group[i].character.prs["label_flooring"];
        // The drawing reference stored on the room is embedded as a block and resolved against the
        // program data path.
        generalTable[beginRow, rowDrawingColumnIndex].EmbedBlock((string)group[i].character.prs["mc_flooring_emf"], AplProp.McContext.GetDataPath(AplProp.McContext.DataPathType.PROCDATA));
				//Вставим площадь
				if(rowSquareColumnIndex != -1) {
					// The area is the sum over the entry's rooms, rounded to two decimals.
					generalTable[beginRow, rowSquareColumnIndex].Value = Pelvira.Util.ObjectToString(Math.Round(group[i].area, 2));
				}
				//Увеличим
				if(rowCount == 0) {
					beginRow += 1;
				} else {
					beginRow += rowCount;
				}
				//Нужно ли вставлять новую строку?
				if(i != group.Count - 1) {
					generalTable.Rows.CopyRange(rowNameOrNumberTypeRowIndex, generalTable.Rows.Count, 1, false);
				}
			}
			return beginRow;
		}

		#endregion
		
		#region Обработчики событий ToolStrip
		/// <summary>
		/// Запуск помощи
		/// </summary>
		void Help_Click(object sender, EventArgs e) {
			AplProp.McContext.CallHelp("MCS_HELP_SPDS_FLOOREXPLIC_DLG", this.Handle);
		}
		
		/// <summary>
		/// Запуск настроек
		/// </summary>
		void Options_Click(object sender, EventArgs e) {
			AplProp.McParamManager.CallOptions("18048", this);
		}
		
		#endregion
		
		#region Обработка сообщений Windows и Освобождение ресурсов
		/// <summary>
		/// Обработка сообщений Windows
		/// </summary>
		protected override void WndProc(ref System.Windows.Forms.Message m) {
			// 0x0053 is WM_HELP, sent on F1 or by the caption help button; the handler opens the
			// dialog's help topic and marks the message handled, so the base handler does not
			// process it as well.
			if(m.Msg == 0x0053)	{//83 - help
				this.Help_Click(null, null);
				//Не будем передавать дальше
				m.Result = new System.IntPtr(1);
				return;
			}
			//Вызовем стандартный обработчик
			base.WndProc(ref m);
		}
		
		/// <summary>
		/// Освобождение используемых ресурсов.
		/// </summary>
		/// <param name="disposing">
		/// <b>true</b>, если управляемые и неуправляемые ресурсы должны
		/// быть освобождены; <b>false</b> для освобождения только неуправляемых ресурсов.
		/// </param>
		protected override void Dispose(bool disposing) {
			if(disposing) {
				// The image list comes from the application context in the constructor, so it is
				// detached before the form's components are disposed.
				toolStrip1.ImageList = null;
			}
			if(disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Объявление класса RowOfFloor, использующегося для структурирования прочтённых данных
		/// <summary>
		/// Клас используемый для создания списка выходных строк.<br>
    /// Один объект такого класса - одна выходная строка,<br>
    /// может содержать несколько помещений.
    /// </summary>
		class RowOfFloor : IDisposable {
			//Номера помещений
			public List<string> headerValues = new List<string>();
			//Список названий помещений
			public List<string> headerNames = new List<string>();
			//Получаем слои
			public List<string> layers = new List<string>();
			//Толщины слоёв
			public List<string> layerValues = new List<string>();
			//Единицы измерения
			public List<string> layerUnits = new List<string>();
			//Параметр помещений
			public ObjectCharacter character;
			//Площадь группы помещений
			public double area;
			//Тип помещения
			public string typeRooms;
			
			//Освобождение ресурсов
			public void Dispose() {
				
			}
			
			~RowOfFloor() {
			}
		}
		#endregion
		
		#region Класс - Перехватчик загрузки ресурсов
		/// <summary>
		/// Класс - Плеер загрузки ресурсов
		/// </summary>
		class McCompResMan : System.ComponentModel.ComponentResourceManager {
      /// <summary>
      /// The culture is always taken from the application context; when it is null, GetStream and
      /// GetString use the plain lookup.
      /// </summary>
      private System.Globalization.CultureInfo Culture {
        get { return AplProp.McContext.GetCulture(); }
      }
			public McCompResMan(Type t) : base(t) {}
			/// <summary>
			/// The lookup is tried first in the application culture; on any exception it is
			/// repeated with the base manager's default culture.
			/// </summary>
			public override object GetObject(string name) {
				try {
					return base.GetObject(name, this.Culture);
				} catch { }
				return base.GetObject(name);
			}
			public System.IO.UnmanagedMemoryStream GetStream(string name) {
				try {
					if (null != this.Culture) {
						return base.GetStream(name, this.Culture);
					}
				} catch { }
				return base.GetStream(name);
			}
			public override string GetString(string name) {
				try {
					if(null != this.Culture) {
						return base.GetString(name, this.Culture);
					}
				} catch { }
				return base.GetString(name);
			}
			
			/// <summary>
			/// The culture argument is ignored: resources are applied in the application culture,
			/// then in the invariant culture if that throws; a second failure is swallowed, and the
			/// control is left as it is.
			/// </summary>
			public override void ApplyResources(object value, string objectName, System.Globalization.CultureInfo culture) {
				try {
					//запускаем установленый
					base.ApplyResources(value, objectName, this.Culture);
				} catch {
					//Неудача - запускаем с инверсным культуроносителем
					try {
						base.ApplyResources(value, objectName, System.Globalization.CultureInfo.InvariantCulture);
					} catch {}
				}
			}
		}
		#endregion
		
		#region Инициализация компонентов
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExplicFloors));
      this.button1 = new System.Windows.Forms.Button();
			this.button2 = new System.Windows.Forms.Button();
			this.toolStrip1 = new Renlelia.GUI.Controls.McToolStrip();
			this.Help = new System.Windows.Forms.ToolStripButton();
			this.Options = new System.Windows.Forms.ToolStripButton();
			this.checkBox1 = new System.Windows.Forms.CheckBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.checkBox2 = new System.Windows.Forms.CheckBox();
			this.toolStrip1.SuspendLayout();
			this.groupBox1.SuspendLayout();
      this.SuspendLayout();
      //
      // button1
      //
			this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
      resources.ApplyResources(this.button1, "button1");
			this.button1.Name = "button1";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new System.EventHandler(this.button1_Click);
			//
			// button2
			//
			this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.button2, "button2");
			this.button2.Name = "button2";
			this.button2.UseVisualStyleBackColor = true;
			//
			// toolStrip1
			//
			resources.ApplyResources(this.toolStrip1, "toolStrip1");
			this.toolStrip1.BackColor = System.Drawing.SystemColors.Control;
			this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
													this.Help,
													this.Options});
			this.toolStrip1.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Flow;
			this.toolStrip1.Location = new System.Drawing.Point(9, 112);
			this.toolStrip1.Name = "toolStrip1";
			this.toolStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
			//
			// Help
			//
			this.Help.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.Help, "Help");
			this.Help.Name = "Help";
			this.Help.Click += new System.EventHandler(this.Help_Click);
			//
			// Options
			//
			this.Options.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.Options.Name = "Options";
			resources.ApplyResources(this.Options, "Options");
			this.Options.Click += new System.EventHandler(this.Options_Click);
			//
			// checkBox1
			//
			resources.ApplyResources(this.checkBox1, "checkBox1");
			this.checkBox1.Name = "checkBox1";
			this.checkBox1.UseVisualStyleBackColor = true;
			this.checkBox1.CheckedChanged += new System.EventHandler(this.checkBoxCheckedChanged);
			//
			// groupBox1
			//
			this.groupBox1.Controls.Add(this.checkBox2);
			this.groupBox1.Controls.Add(this.checkBox1);
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			//
			// checkBox2
			//
			resources.ApplyResources(this.checkBox2, "checkBox2");
			this.checkBox2.Name = "checkBox2";
			this.checkBox2.UseVisualStyleBackColor = true;
			this.checkBox2.CheckedChanged += new System.EventHandler(this.checkBoxCheckedChanged);
			//
			// ExplicFloors
			//
			this.AcceptButton = this.button1;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.button2;
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.toolStrip1);
			this.Controls.Add(this.button2);
			this.Controls.Add(this.button1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ExplicFloors";
			this.ShowInTaskbar = false;
			this.toolStrip1.ResumeLayout(false);
			this.toolStrip1.PerformLayout();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();

    }

		/// <summary>
		/// Инициализация компонентов с загрузкой ресурсов в культуре приложения.
		/// </summary>
		private void McInitializeComponent() {
      var resources = new McCompResMan(typeof(ExplicFloors));
      this.button1 = new System.Windows.Forms.Button();
			this.button2 = new System.Windows.Forms.Button();
			this.toolStrip1 = new Renlelia.GUI.Controls.McToolStrip();
			this.Help = new System.Windows.Forms.ToolStripButton();
			this.Options = new System.Windows.Forms.ToolStripButton();
			this.checkBox1 = new System.Windows.Forms.CheckBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.checkBox2 = new System.Windows.Forms.CheckBox();
			this.toolStrip1.SuspendLayout();
			this.groupBox1.SuspendLayout();
      this.SuspendLayout();
      //
      // button1
      //
      resources.ApplyResources(this.button1, "button1");
			this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.button1.Name = "button1";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new System.EventHandler(this.button1_Click);
			//
			// button2
			//
			resources.ApplyResources(this.button2, "button2");
			this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button2.Name = "button2";
			this.button2.UseVisualStyleBackColor = true;
			//
			// toolStrip1
			//
			resources.ApplyResources(this.toolStrip1, "toolStrip1");
			this.toolStrip1.BackColor = System.Drawing.SystemColors.Control;
			this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
													this.Help,
													this.Options});
			this.toolStrip1.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Flow;
			this.toolStrip1.Location = new System.Drawing.Point(9, 112);
			this.toolStrip1.Name = "toolStrip1";
			this.toolStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
			//
			// Help
			//
			this.Help.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.Help, "Help");
			this.Help.Name = "Help";
			this.Help.Click += new System.EventHandler(this.Help_Click);
			//
			// Options
			//
			this.Options.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.Options.Name = "Options";
			resources.ApplyResources(this.Options, "Options");
			this.Options.Click += new System.EventHandler(this.Options_Click);
			//
			// checkBox1
			//
			resources.ApplyResources(this.checkBox1, "checkBox1");
			this.checkBox1.Name = "checkBox1";
			this.checkBox1.UseVisualStyleBackColor = true;
			this.checkBox1.CheckedChanged += new System.EventHandler(this.checkBoxCheckedChanged);
			//
			// groupBox1
			//
			this.groupBox1.Controls.Add(this.checkBox2);
			this.groupBox1.Controls.Add(this.checkBox1);
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			//
			// checkBox2
			//
			resources.ApplyResources(this.checkBox2, "checkBox2");
			this.checkBox2.Name = "checkBox2";
			this.checkBox2.UseVisualStyleBackColor = true;
			this.checkBox2.CheckedChanged += new System.EventHandler(this.checkBoxCheckedChanged);
			//
			// ExplicFloors
			//
			resources.ApplyResources(this, "$this");
			this.AcceptButton = this.button1;
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.button2;
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.toolStrip1);
			this.Controls.Add(this.button2);
			this.Controls.Add(this.button1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ExplicFloors";
			this.ShowInTaskbar = false;
			this.toolStrip1.ResumeLayout(false);
			this.toolStrip1.PerformLayout();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();

    }
		#endregion
		
		/// <summary>
		/// Keeps the two checkboxes mutually exclusive: checking one clears the other, which
		/// re-enters this handler with nothing further to do. byNamesRooms is refreshed on every
		/// change.
		/// </summary>
		void checkBoxCheckedChanged(object sender, EventArgs e) {
			if(object.ReferenceEquals(sender, checkBox1)) {
				if(checkBox1.Checked) {
					checkBox2.Checked = false;
				}
			} else {
				if(checkBox2.Checked) {
					checkBox1.Checked = false;
				}
			}
			byNamesRooms = checkBox1.Checked;
		}
		
		/// <summary>
		/// Splits rows into lists by typeRooms in the order in which each type first appears,
		/// keeping the rows' existing order inside each list; for example, types A, B, A, C give
		/// [A, A], [B], [C]. Returns null for empty input, but button1_Click calls it only with at
		/// least one row.
		/// </summary>
		List<List<RowOfFloor>> grouperByTypeRooms(List<RowOfFloor> allRows) {
			if(allRows == null || allRows.Count == 0) {
				return null;
			}
			List<List<RowOfFloor>> groups = new List<List<RowOfFloor>>();
			for(int i = 0; i < allRows.Count; i++) {
				int findIndex = groups.FindIndex(rowsGr => 
				                               {
				                                 return (rowsGr != null && rowsGr.Count != 0 && rowsGr[0].typeRooms == allRows[i].typeRooms);
				                               }
				                              );
				if(findIndex == -1) {
					var newGroup = new List<RowOfFloor>();
					newGroup.Add(allRows[i]);
					groups.Add(newGroup);
				} else {
					groups[findIndex].Add(allRows[i]);
				}
			}
			return groups;
		}
    }
}
