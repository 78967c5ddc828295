using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Pelvira;
using Pelvira.Constants;
using Pelvira.Geometry;
using Pelvira.DatabaseServices;
using Pelvira.AplicationServices;

namespace CalvoNia
{
	public class McPhysLevelManager : McVirtualLevelManager
	{
		private HashSet<uint> m_hsetChildrenTempIds = new HashSet<uint>();

		#region Конструкторы, инициализация
		public McPhysLevelManager( McTopManager TopMgr )
			: base( TopMgr )
		{
		}

		/// <summary>
		/// Менеджер готов.
		/// </summary>
		/// <returns></returns>
		public override bool IsReady()
		{
			if ( !base.IsReady() )
				return false;

			return true;
		}

		/// <summary>
		/// Инициализация менеджера. 
		/// Выполняется после добавления в верхний менеджер.
		/// </summary>		
		/// <returns></returns>
		public override bool Init()
		{
			if ( !base.Init() )
				return false;

			return true;
		}
		#endregion


		#region API методы

		/// <summary>
		/// Получить идентификатор текущей сети.
		/// </summary>
		/// <returns></returns>
		public uint GetNetId()
		{
			if ( !TryReady() )
				return 0;

			return m_TopMgr.NetId;
		}


		/// <summary>
		/// Получить свободный идентификатор для нового элемента.
		/// </summary>
		/// <returns>Идентификатор</returns>
		public uint GetFreeObjectId()
		{
			if ( !TryReady() )
				return 0;

			return m_TopMgr.NetFreeId;
		}

		/// <summary>
		/// Добавление объекта в сеть.
		/// </summary>
		/// <param name="obj">Внедряемый объект</param>
		/// <returns></returns>
		public bool AddObject( McDynPropObject2 obj )
		{
			if ( obj is null )
				return false;

			if ( !TryReady() )
				return false;

			if ( !m_TopMgr.MgrProject.AddObject( obj.ID ))
				return false;

			m_TopMgr.OnEvent( NetEvents.ObjectAdded );
			return true;
		}

		public int AddChildTempId( uint Id )
		{
			// Adding an id that is already present does not change the count.
			m_hsetChildrenTempIds.Add( Id );
			return m_hsetChildrenTempIds.Count;
		}

		public bool RemoveChildTempId( uint Id )
		{
			return m_hsetChildrenTempIds.Remove( Id );
		}

		public bool IsExistChildTempId( uint Id )
		{
			return m_hsetChildrenTempIds.Contains( Id );
		}

		public void RemoveAllChildrenTempIds()
		{
			m_hsetChildrenTempIds.Clear();
		}

		/// <summary>
		/// Сравнение шаблонов трассировок по имени для последующей сортировки имен.
		/// </summary>
		/// <param name="a"></param>
		/// <param name="b"></param>
		/// <returns>-1 if a &lt; b, 1 if a &gt; b, 0 if a = b</returns>
		private static int CompareTemplateDataByName(McTracingTemplateData a, McTracingTemplateData b)
		{
			// A null entry compares equal to everything, so it does not affect the sort order.
			if (a == null || b == null)
				return 0;
			return string.Compare(a.sTemplateName, b.sTemplateName);			
		}


		/// <summary>
		/// Найти выбранные объекты для трассировки.
		/// </summary>
		/// <param name="hsetSelEquipNetIds">Собираемые идентификаторы объектов для трассировки (оборудование, выводы)</param>
		/// <param name="hsetSelDirTraceNetIds">Собираемые идентификаторы объектов для трассировки (направленные трассы)</param>
		/// <returns>Есть ли выбранные объекты</returns>
		public bool SelectObjectsForTracing(HashSet<uint> hsetSelEquipNetIds, HashSet<uint> hsetSelDirTraceNetIds)
		{
			if (!TryReady())
				return false;

			if (null == hsetSelEquipNetIds || null == hsetSelDirTraceNetIds)
				return false;

			// Both output sets are cleared first, so any return leaves them holding only what this
			// call found.
			hsetSelEquipNetIds.Clear();
			hsetSelDirTraceNetIds.Clear();

			Dictionary<string, bool> mapConnectTypes = new Dictionary<string, bool>();
			Dictionary<string, List<McTracingTemplateData>> mapTraceTemplates = new Dictionary<string, List<McTracingTemplateData>>();
			HashSet<McDynPropObject2> hsetEquipments = new HashSet<McDynPropObject2>();

			McDocument mDocOld = McDocumentsManager.GetActiveSheet();

			//
			//	выбор объектов для трассировки с проверкой типа и шаблона трассировки			
			//

			List<McObjectId> listObjIdsSelected = new List<McObjectId>();
			if (!McObjectManager.SelectObjects(Properties.Resources.IDS_SELECT_EQIPMENT_AND_DIRECTIONAL_TRACES, listObjIdsSelected))
				return false;

			foreach (McObjectId idObj in listObjIdsSelected)
			{
				McDynPropObject2 objIns = idObj.GetObject() as McDynPropObject2;
				// Objects from other networks are ignored.
				if ( objIns is null || objIns.NetNetId != m_TopMgr.NetId )
					continue;
			
				//McConnectorObj2
				if (objIns is McConnectorObj2)
				{
					hsetEquipments.Add(objIns);
					hsetSelEquipNetIds.Add(objIns.ObjNetId);
					StoreEquipmentConnectType(objIns, mapConnectTypes, mapTraceTemplates);					
				}
				//McEquipmentObj2
				else if (objIns is McEquipmentObj2)
				{					
					// Equipment without children is a target itself; for an equipment block only
					// its child connectors become targets.
					if (0 == objIns.DbEntity.ChildrenIds.Count)
					{
						//для одиночного оборудования добавляем его как цель
						hsetEquipments.Add(objIns);
						hsetSelEquipNetIds.Add(objIns.ObjNetId);
						StoreEquipmentConnectType(objIns, mapConnectTypes, mapTraceTemplates);						
					}
					else
					{
						//для блока оборудования обходим детей и добавляем выводы
						foreach (McObjectId idObjChild in objIns.DbEntity.ChildrenIds)
						{
							McConnectorObj2 objInsChild = idObjChild.GetObject() as McConnectorObj2;
							if (objInsChild is null)
								continue;
							
							hsetEquipments.Add( objInsChild );
							hsetSelEquipNetIds.Add(objInsChild.ObjNetId);
							StoreEquipmentConnectType(objInsChild, mapConnectTypes, mapTraceTemplates);							
						}
					}
				}
				//McTraceObj2
				else if (objIns is McTraceObj2 && (objIns as McTraceObj2).Directional)
				{
					hsetSelDirTraceNetIds.Add(objIns.ObjNetId);
				}
			}			

			//
			//	заполнение целей для подключения
			//

			if (hsetSelEquipNetIds.Count == 0 || hsetSelDirTraceNetIds.Count == 0)
			{
				if ( listObjIdsSelected.Count > 0)
				{
					string sMessage = Properties.Resources.IDS_NOT_SELECTED_OBJECTS_FROM_ACTIVE_NETWORK + "\n" + Properties.Resources.IDS_MAKE_TRACING_AT_WHOLE_NETWORK;
					if (DialogResult.Yes != MessageBox.Show(sMessage, McContext.ApplicationName(), MessageBoxButtons.YesNo, MessageBoxIcon.Question))
						return false;
				}
				
				//выбираем всё оборудование, присутствующее в этом документе у текущей сети
				Dictionary<uint, McNetCustomInfo> mapEqpInfos = m_TopMgr.MgrProject.ConnectorsNetInfo;
				if ( !(mapEqpInfos is null ))
				{
					foreach (McNetCustomInfo info in mapEqpInfos.Values)
					{
						McConnectorObj2 objIns = info.ObjectId.GetObject() as McConnectorObj2;
						if (!(objIns is null) && objIns.NetNetId == m_TopMgr.NetId && objIns.DbEntity.DocumentID == mDocOld.ID)
						{
							hsetEquipments.Add(objIns);
							hsetSelEquipNetIds.Add( info.NetId);
							StoreEquipmentConnectType(objIns, mapConnectTypes, mapTraceTemplates);
						}
					}
				}

				//выбираем всё одиночное оборудование, присутствующее в этом документе у текущей сети
				Dictionary<uint, McNetCustomInfo> mapEqInfos = m_TopMgr.MgrProject.EquipmentNetInfo;
				if (!(mapEqInfos is null))
				{
					foreach (McNetCustomInfo info in mapEqInfos.Values)
					{
						McEquipmentObj2 objIns = info.ObjectId.GetObject() as McEquipmentObj2;
						if (!(objIns is null) && objIns.NetNetId == m_TopMgr.NetId && objIns.DbEntity.DocumentID == mDocOld.ID)
						{
							if (0 == objIns.DbEntity.ChildrenIds.Count)
							{
								//для одиночного оборудования добавляем его как цель
								hsetEquipments.Add(objIns);
								hsetSelEquipNetIds.Add(info.NetId);
								StoreEquipmentConnectType(objIns, mapConnectTypes, mapTraceTemplates);
							}
						}
					}
				}


				//выбираем все направленные трассы, присутствующие в этом документе у текущей сети
				Dictionary<uint, McNetCustomInfo> mapTrcInfos = m_TopMgr.MgrProject.TracesNetInfo;
				if (!(mapTrcInfos is null))
				{
					foreach (McNetCustomInfo info in mapTrcInfos.Values)
					{
						McTraceObj2 objIns = info.ObjectId.GetObject() as McTraceObj2;
						if (!(objIns is null) && objIns.NetNetId == m_TopMgr.NetId && objIns.DbEntity.DocumentID == mDocOld.ID)
						{
							if (objIns.Directional)
								hsetSelDirTraceNetIds.Add(info.NetId);

						}
					}
				}
			}

			//
			//	диалог проверки типов оборудования и шаблонов трассировок
			//
			bool res = false;
			// With no connect types collected the dialog is not shown, res stays false and the
			// method returns false.
			if (mapConnectTypes.Count > 0)
			{
				//проверка списка шаблонов для корректных имен
				DbTypeTemplates objTemplType = null;
				// Template names are refreshed from the template table under key 821; templates
				// not found there keep their name, or get their uid in hex when the name is empty.
				if (Main.mapDbTemplates.TryGetValue(821, out objTemplType)) //если Dyn - то ожидается только 1 секция в таблице			
				{
					List<string> arrKeyTypeForCheck = new List<string>();
					foreach (string keyType in mapTraceTemplates.Keys)
					{
						arrKeyTypeForCheck.Add(keyType);
					}

					foreach (string keyType in arrKeyTypeForCheck)
					{
						List<McTracingTemplateData> arrTemplToRefresh = mapTraceTemplates[keyType];
						foreach (McTracingTemplateData data in arrTemplToRefresh)
						{
							int idxFound = objTemplType.ListTemplateUIDs.IndexOf(data.uidTemplate);
							if (-1 != idxFound)
							{
								data.sTemplateName = objTemplType.ListTemplateNames[idxFound];
							}
							else if (data.sTemplateName == string.Empty)
							{
								data.sTemplateName = string.Format(McContext.GetCulture(), "{0:X}", data.uidTemplate);
							}

						}
						// сортировка имен шаблонов
						arrTemplToRefresh.Sort(CompareTemplateDataByName);
					}
				}

				//найти в реестре данные по текущим и последним галочкам выбранных типов и шаблонов
				Dictionary<string, string> mapRegKeysValues = new Dictionary<string, string>();
				Microsoft.Win32.RegistryKey regKeyModule = Main.RegGetModuleKey(true);
				Microsoft.Win32.RegistryKey regKeyCheckTypes = Main.RegGetSubKey(regKeyModule, Main.GetSystemTypeName(this) + "\\TracingCheckTypes", true);
				if (regKeyCheckTypes != null)
				{
					string[] valueNames = regKeyCheckTypes.GetValueNames();
					foreach (string valueName in valueNames)
					{
						object valueObj = Main.RegGetKeyValue(regKeyCheckTypes, valueName);
						if (valueObj is string)
						{
							string valueString = (string)valueObj;
							mapRegKeysValues.Add(valueName, valueString);
						}
					}

					// перебор сохраненных типов и шаблонов оборудования, установка галочек на диалоге выбора
					Dictionary<string, string>.Enumerator iter_mapRegKeysValues = mapRegKeysValues.GetEnumerator();
					while (iter_mapRegKeysValues.MoveNext())
					{
						// перебор сохраненных типов, на форме выбора устаналиваем галочку при совпадении значений
						string keyReg = iter_mapRegKeysValues.Current.Key;
						string valueReg = iter_mapRegKeysValues.Current.Value;

						//если это тип
						if (keyReg.StartsWith("CheckType"))
						{
							if (mapConnectTypes.ContainsKey(valueReg))
							{
								mapConnectTypes[valueReg] = true;
							}
						}
						//если это шаблон
						else if (keyReg.StartsWith("CheckTemplate"))
						{
							long uidTemplateReg = 0;
							// Uids are stored and parsed as hex, e.g. uid 255 is saved as "FF".
							if (long.TryParse(valueReg, System.Globalization.NumberStyles.AllowHexSpecifier, null, out uidTemplateReg))
							{
								// структура имени ключа CheckTemplateIdxCheckType_IdxCheckTemplate
								// пример                CheckTemplate1_2

								// отрезаем фрагмент структуры "CheckTemplate", выделяем номер функциональности и ее шаблона из имени ключа
								string keyRegTemplateCut = keyReg.Remove(0, "CheckTemplate".Length);
								string[] keyRegCutParts = keyRegTemplateCut.Split(new Char[] { '_' });
								if (keyRegCutParts.Length == 2)
								{
									int indexCheckType = -1;
									if (int.TryParse(keyRegCutParts[0], out indexCheckType))
									{
										string nameOfType = null;
										if (mapRegKeysValues.TryGetValue("CheckType" + indexCheckType.ToString(McContext.GetCulture()), out nameOfType))
										{
											List<McTracingTemplateData> listOfTemplates = null; 
											if (mapTraceTemplates.TryGetValue(nameOfType, out listOfTemplates))
											{
												int indexCheckTemplate = -1;
												for (int i = 0; i < listOfTemplates.Count; i++)
												{
													if (listOfTemplates[i].uidTemplate == uidTemplateReg)
													{
														indexCheckTemplate = i;
														break;
													}
												}
												if (indexCheckTemplate > -1)
													listOfTemplates[indexCheckTemplate].bChecked = true;
											}
										}
									}
								}
							}
						}
					}
				}

				ConnectTypesForm frmConnectTypes = new ConnectTypesForm();
				frmConnectTypes.ConnectTypes = mapConnectTypes;
				frmConnectTypes.TraceTemplates = mapTraceTemplates;
				// On cancel the registry is left unchanged and res stays false.
				if (DialogResult.OK != frmConnectTypes.ShowDialog())
				{
					Main.RegCloseKey(regKeyCheckTypes);
					Main.RegCloseKey(regKeyModule);
				}
				else
				{
					//удаляем предыдущие значения
					if (regKeyCheckTypes != null)
					{
						// All previously saved values are removed before the current ticks are
						// renumbered from 1, so no stale indices remain.
						foreach (string keyReg in mapRegKeysValues.Keys)
						{
							regKeyCheckTypes.DeleteValue(keyReg, false);
						}
					}
					//сохраняем новые значения
					int cntOfCheckTypes = 0;
					int cntOfCheckTemplates = 0;
					foreach (string keyConnectType in mapConnectTypes.Keys)
					{
						if (mapConnectTypes[keyConnectType] != true)
							continue;

						Main.RegPutKeyValue(regKeyCheckTypes, "CheckType" + (++cntOfCheckTypes).ToString(McContext.GetCulture()), keyConnectType);

						// сохраняем для выбранного типа имена только чекнутых шаблонов
						string keyNameStemPart = "CheckTemplate" + cntOfCheckTypes.ToString(McContext.GetCulture()) + "_";
						int cntCheckTemplates = 0;
						List<McTracingTemplateData> arrTemplates = mapTraceTemplates[keyConnectType];
						foreach( McTracingTemplateData trTemplate in arrTemplates)
                        {
							if (trTemplate.bChecked)
							{
								// Template numbers M restart at 1 for each type, e.g. two ticked
								// templates under the second type give CheckTemplate2_1 and
								// CheckTemplate2_2.
								Main.RegPutKeyValue(regKeyCheckTypes, keyNameStemPart + (++cntCheckTemplates).ToString(McContext.GetCulture()), string.Format(McContext.GetCulture(), "{0:X}", trTemplate.uidTemplate));
							}
						}
						cntOfCheckTemplates += cntCheckTemplates;
					}
					Main.RegCloseKey(regKeyCheckTypes);
					Main.RegCloseKey(regKeyModule);

					// условия продолжения операции - хотя бы 1 тип и хотя бы 1 соответствующий шаблон выбраны
					if (cntOfCheckTypes != 0 && cntOfCheckTemplates != 0)
						res = true;
				}
			}

			// The equipment set is rebuilt: only objects whose template is ticked in the dialog
			// stay as targets.
			hsetSelEquipNetIds.Clear();
			if ( res )
			{
				foreach (McDynPropObject2 objEq in hsetEquipments)
				{
					McDynamicProperty dynConnectType = objEq.GetProperty("ConnectType");
					if (dynConnectType is null)
						continue;

					string sType = Util.ObjectToString(dynConnectType.GetValue());
					if (sType.Length == 0)
						sType = Properties.Resources.IDS_UNDEFINED_TYPE;
					bool flagType = false;
					// Presence in mapConnectTypes is enough here; the type's own tick flag is not
					// checked, only the template tick.
					if (mapConnectTypes.TryGetValue(sType, out flagType))
					{
						long uidTemplate = 0;												
						if (objEq is McConnectorObj2)
							uidTemplate = (objEq as McConnectorObj2).TraceTemplateUId;
						else if (objEq is McEquipmentObj2)
							uidTemplate = (objEq as McEquipmentObj2).TraceTemplateUId;

						List<McTracingTemplateData> listAllTemplates = null;
						if (mapTraceTemplates.TryGetValue(sType, out listAllTemplates))
						{
							int indexFound = -1;
							for (int i = 0; i < listAllTemplates.Count; i++)
							{
								if (listAllTemplates[i].uidTemplate == uidTemplate)
								{
									indexFound = i;
									break;
								}
							}
							if (indexFound >= 0 && listAllTemplates[indexFound].bChecked)
							{
								hsetSelEquipNetIds.Add(objEq.ObjNetId);
							}
						}
					}
				}
			}

			return hsetSelEquipNetIds.Count > 0 && hsetSelDirTraceNetIds.Count > 0;
		}


		/// <summary>
		/// Сохраняет тип оборудования и его шаблон трассировки к обрабатываемым при трассировке объектам.
		/// </summary>
		/// <param name="obj">Обрабатываемый элемент сети</param>
		/// <param name="mapConnectTypes">Обрабатываемые при трассировке элементы сети</param>
		/// <param name="mapTraceTemplates"></param>
		/// <returns></returns>
		protected bool StoreEquipmentConnectType( McDynPropObject2 obj, Dictionary<string, bool> mapConnectTypes, Dictionary<string, List<McTracingTemplateData>> mapTraceTemplates )
		{
			if ( obj is null || mapConnectTypes is null || mapTraceTemplates is null )
				return false;

			if (!(obj is McConnectorObj2) && !(obj is McEquipmentObj2))
				return false;

			McDynamicProperty dynConnectType = obj.GetProperty("ConnectType");
			if (dynConnectType is null)
				return false;

			string sConnectType = Util.ObjectToString(dynConnectType.GetValue());
			// An empty connect type is grouped under the undefined type name so it still gets a
			// dialog entry.
			if (sConnectType.Length == 0)
				sConnectType = Properties.Resources.IDS_UNDEFINED_TYPE;

			if (!mapConnectTypes.ContainsKey(sConnectType))
				mapConnectTypes.Add(sConnectType, false);

			List<McTracingTemplateData> listAllTemplates = null;
			if (!mapTraceTemplates.TryGetValue(sConnectType, out listAllTemplates))
			{
				listAllTemplates = new List<McTracingTemplateData>();
				mapTraceTemplates.Add(sConnectType, listAllTemplates);
			}

			string sTemplateName = string.Empty;
			long uidTemplate = 0;
			if (obj is McConnectorObj2)
			{
				uidTemplate = (obj as McConnectorObj2).TraceTemplateUId;		
				sTemplateName = (obj as McConnectorObj2).TraceTemplateName;
			}
			else if (obj is McEquipmentObj2)
			{
				uidTemplate = (obj as McEquipmentObj2).TraceTemplateUId;
				sTemplateName = (obj as McEquipmentObj2).TraceTemplateName;
			}

			bool foundInList = false;
			for (int i = 0; i < listAllTemplates.Count; i++)
			{
				if (listAllTemplates[i].uidTemplate == uidTemplate)
				{
					foundInList = true;
					break;					
				}
			}

			// Each uid appears at most once per type; the first object's template name is kept.
			if (!foundInList)
				listAllTemplates.Add(new McTracingTemplateData(uidTemplate, sTemplateName, false));
				
			return true;
		}

		/// <summary>
		/// Трассировать.
		/// </summary>
		/// <returns>Есть ли трасса</returns>
		public bool MakeTracing()
		{
			if (!TryReady())
				return false;

			List<McSchemePoint> pointsScheme = m_TopMgr.MgrScheme.SchemePoints;
			if (pointsScheme is null)
				return false;

			if (pointsScheme.Count == 0)
				return false;

			//сегменты 
			Dictionary<UInt32, McSchemeSegment> segments = m_TopMgr.MgrScheme.SchemeSegments;

			//связь точек и оборудования	
			Dictionary<UInt32, UInt32> schPts2Equips = new Dictionary<UInt32, UInt32>();
			foreach (McSchemePoint pt in pointsScheme)
			{
				// Dictionary.Add throws if two scheme points share a SchemeId, so scheme ids must
				// be unique.
				schPts2Equips.Add(pt.SchemeId, pt.NetId);
			}


			//
			//получение таблицы связей
			//
			Dictionary<uint, McNetCustomInfo> mapEquipInfo = new Dictionary<uint, McNetCustomInfo>();
			Dictionary<uint, List<uint>> mapIdLinks = new Dictionary<uint, List<uint>>();
			Dictionary<ulong, McNetLink> mapNetLinks = new Dictionary<ulong, McNetLink>();
			if (!m_TopMgr.MgrScheme.LinkTableRead(ref mapEquipInfo, ref mapIdLinks, ref mapNetLinks))
				return false;

			McDocument currentDoc = McDocumentsManager.GetActiveDoc();

			McSchematicLinksObj2 objSchemaLinks = m_TopMgr.MgrProject.GetSchematicLinksObject( currentDoc );
			// When the drawing has no schematic links object yet, one is created and filled from
			// the link table before the traced states are read.
			if (objSchemaLinks is null)
			{
				objSchemaLinks = CreateSchematicLinksObject();
				UpdateSchematicLinksObject(objSchemaLinks, mapEquipInfo, mapIdLinks);
			}
			Dictionary<ulong, bool> tracedLinks = null;
			if (!(objSchemaLinks is null))
				tracedLinks = objSchemaLinks.GetTracedStates();


			//готовим все данные для прорисовки трассировок по парам оборудования
			List<List<EntityGeometry>> listAllEntityGeometry = new List<List<EntityGeometry>>();
			List<List<uint>> pathsAllSegments = new List<List<uint>>();
			List<List<uint>> pathsAllSegmentOffsets = new List<List<uint>>();
			Dictionary<uint, int> mapTraceOffsetsIterator = new Dictionary<uint, int>();
			// Each unordered pair of scheme points is checked once (j > i); a pair is traced only
			// if the link table lists the second point among the first point's links.
			for (int i = 0; i < pointsScheme.Count - 1; i++)
			{
				McSchemePoint pt = pointsScheme[i];
				for (int j = i + 1; j < pointsScheme.Count; j++)
				{
					McSchemePoint ptAnother = pointsScheme[j];

					List<UInt32> ptAnotherList = null;
					// Only the direction from pt to ptAnother is looked up in mapIdLinks, so a
					// link stored only the other way skips this pair.
					if (!(mapIdLinks.TryGetValue(pt.NetId, out ptAnotherList) && ptAnotherList.Contains(ptAnother.NetId)))
						continue;

					if (tracedLinks != null)
					{
						ulong idPathPair = Main.MakeUInt64(pt.NetId, ptAnother.NetId);
						ulong idPathPairInvert = Main.MakeUInt64(ptAnother.NetId, pt.NetId);
						bool boolFlag = false;
						// Traced states may be keyed in either order, so the reversed key is tried
						// when the direct one is missing.
						if (!tracedLinks.TryGetValue(idPathPair, out boolFlag))
							tracedLinks.TryGetValue(idPathPairInvert, out boolFlag);

						// Links already marked as traced are skipped so running tracing again does
						// not add duplicate cables.
						if (boolFlag)
						{
							//только если трассировка уже не была изменена и это новая трасса					
							continue;
						}
					}

					//получаем путь для рисования кабеля для схемной и физической связи
					List<uint> pathIdSegments = m_TopMgr.MgrMath.GetSchemePointsPath( pt.SchemeId, ptAnother.SchemeId ); // сами идентификаторы направленных содержательных трасс
					List<uint> pathIdOffsets = null;
					List<EntityGeometry> pathEntityGeometry = null; // их геометрия

					int segmentCount = m_TopMgr.MgrScheme.GetGeometryPath(pathIdSegments, out pathEntityGeometry, out pathIdOffsets);
					if ( pathIdSegments is null || 0 == segmentCount || pathIdOffsets is null || pathEntityGeometry is null)
						continue;

					listAllEntityGeometry.Add( pathEntityGeometry );
					pathsAllSegments.Add( pathIdSegments );
					pathsAllSegmentOffsets.Add( pathIdOffsets );
				}
			}
			// The three lists are filled together per link; a size mismatch or no links at all
			// means nothing can be drawn.
			if ( listAllEntityGeometry.Count == 0 || listAllEntityGeometry.Count != pathsAllSegments.Count || listAllEntityGeometry.Count != pathsAllSegmentOffsets.Count )
				return false;

			Dictionary<uint, McNetCustomInfo> mapIdInfo = m_TopMgr.MgrProject.GetNetObjectsCustomInfo( QueryNetObjects.AllTraces, false );

			//
			//готовим все данные, для прорисовки геометрии трассировки, сегментированной по типу оборудования на горловинах
			//
			int countOfLinks = listAllEntityGeometry.Count;
			for (int idxLink = 0; idxLink < countOfLinks; idxLink++)
			{
				List<EntityGeometry> pathEntityGeometry = listAllEntityGeometry[idxLink];
				List<uint> pathIdSegments = pathsAllSegments[idxLink];
				List<uint> pathIdOffsets = pathsAllSegmentOffsets[idxLink];

				//поиск шаблонов и типов оборудования на концах пути
				string sTypeStart = string.Empty;
				string sTypeEnd = string.Empty;
				long uidTemplateStart = 0;
				long uidTemplateEnd = 0;
				UInt32 netIdStart = 0;
				UInt32 netIdEnd = 0;
				// A path's first and last entries are scheme point ids; schPts2Equips maps them
				// back to the equipment net ids.
				UInt32 schemeIdStart = pathIdSegments[0];
				UInt32 schemeIdEnd = pathIdSegments[pathIdSegments.Count - 1];
				if (schPts2Equips.TryGetValue(schemeIdStart, out netIdStart))
				{
					McNetCustomInfo nInfoStart = null;
					if (mapEquipInfo.TryGetValue(netIdStart, out nInfoStart))
					{
						uidTemplateStart = nInfoStart.TemplateTraceUId;
						sTypeStart = nInfoStart.ConnectType;
					}
				}
				if (schPts2Equips.TryGetValue(schemeIdEnd, out netIdEnd))
				{
					McNetCustomInfo nInfoEnd = null;
					if (mapEquipInfo.TryGetValue(netIdEnd, out nInfoEnd))
					{
						uidTemplateEnd = nInfoEnd.TemplateTraceUId;
						sTypeEnd = nInfoEnd.ConnectType;
					}
				}

				//шаблон и тип для создаваемых трасс - по началу, иначе по концу
				long uidTemplate = 0;
				// The template and connect type for new traces come from the start equipment, or
				// from the end equipment when the start has none (0 or empty).
				if (0 != uidTemplateStart)
					uidTemplate = uidTemplateStart;
				else if (0 != uidTemplateEnd)
					uidTemplate = uidTemplateEnd;

				string sType = string.Empty;
				if (sTypeStart != string.Empty)
					sType = sTypeStart;
				else if (sTypeEnd != string.Empty)
					sType = sTypeEnd;

				List<int> listSegmentOffsets = new List<int>();
				List<uint> listSegmentNetIds = new List<uint>();
				List<bool> listTemplateCoincidentFlags = new List<bool>();
				foreach (uint idSeg in pathIdOffsets)
				{
					uint netIdSeg = 0;
					int edg = 1;
					int iterFinder = 0;
					// mapTraceOffsetsIterator counts how many paths have already used each segment
					// id; the count becomes the lateral offset of this path on that segment,
					// starting at 1 for the first user.
					bool flagNotFind = !mapTraceOffsetsIterator.TryGetValue(idSeg, out edg);
					if (!flagNotFind)
					{
						iterFinder = mapTraceOffsetsIterator[idSeg];
						mapTraceOffsetsIterator[idSeg] = ++edg;
					}
					else
					{
						edg = 1;
						mapTraceOffsetsIterator.Add(idSeg, edg);
					}

					bool isSameType = false; //совпадает ли шаблон трассировки участка с шаблоном оборудования
					if (mapIdInfo != null)
					{
						McSchemeSegment seg = null;
						if (segments.TryGetValue(idSeg, out seg))
						{
							netIdSeg = seg.NetId;

							McNetCustomInfo nInfoSeg = null;
							if (!mapIdInfo.TryGetValue(netIdSeg, out nInfoSeg))
							{
								// A segment with net id 0 that has no custom info is treated as
								// matching on its first use; on later uses the incremented count
								// is rolled back by one.
								if (0 == netIdSeg)
								{
									if (1 == edg)
										isSameType = true;
									else
										edg--;
								}
							}
							else if (0 != uidTemplate && uidTemplate == nInfoSeg.TemplateUId)
								isSameType = true;
						}
					}

					// A matching segment restores the stored count and gets offset 0, so the new
					// trace lies on it directly and does not add a parallel cable.
					if (isSameType)
						mapTraceOffsetsIterator[idSeg] = iterFinder;
					else if (flagNotFind)
					{
						// A non-matching segment seen for the first time gets offset 0 and stored
						// count 0.
						edg = 0;
						mapTraceOffsetsIterator[idSeg] = 0;
					}
					if (isSameType)
						edg = 0;

					listSegmentOffsets.Add(edg);
					listSegmentNetIds.Add(netIdSeg);
					// A segment with net id 0 and offset 0 is never flagged as matching, so
					// CreateSubTrace does not treat it as an existing trace to skip.
					if (0 == netIdSeg && 0 == edg)
						isSameType = false;
					listTemplateCoincidentFlags.Add(isSameType);
				}

				//список трасс для отображения коннектора
				HashSet<uint> UIdForConnMarker = new HashSet<uint>();
				for (int g = 0; g < listSegmentNetIds.Count; g++)
				{
					// Existing traces used directly, with offset 0 and a real net id, are recorded
					// together with the new sub-traces as the traces of this link.
					if (listSegmentOffsets[g] == 0 && listSegmentNetIds[g] != 0)
						UIdForConnMarker.Add(listSegmentNetIds[g]);
				}

				//создаем трассы прокладки по пути
				List<McTraceObj2> listTracesForConnMarkers = new List<McTraceObj2>();
				int idxStart = 0;
				while (true)
				{
					McTraceObj2 subTrace = CreateSubTrace(pathEntityGeometry, listSegmentOffsets, listSegmentNetIds, listTemplateCoincidentFlags, uidTemplate, sType, false, ref idxStart);
					if (subTrace is null)
						break;

					UIdForConnMarker.Add(subTrace.ObjNetId);
					listTracesForConnMarkers.Add(subTrace);
				}

				//привязка коннекторов в начале и в конце участка трассировки
				if (listTracesForConnMarkers.Count > 0)
				{
					//начало трассировки
					McTraceObj2 subTraceFirst = listTracesForConnMarkers[0];
					McDynPropObject2 connectorStart = null;
					McNetCustomInfo nInfoConnStart = null;
					if (mapEquipInfo.TryGetValue(netIdStart, out nInfoConnStart))
						connectorStart = nInfoConnStart.ObjectId.GetObject() as McDynPropObject2;

					Polyline3d traceRoute = null;
					if (subTraceFirst != null)
						traceRoute = subTraceFirst.Trace;
					if (subTraceFirst != null && connectorStart != null && null != traceRoute)
					{
						Point3d ptFirst = traceRoute.Points[0];
						Point3d ptCenter = ptFirst + Vector3d.XAxis;
						if (connectorStart is McConnectorObj2)
							ptCenter = (connectorStart as McConnectorObj2).ucsOrigin;
						else if (connectorStart is McEquipmentObj2)
							ptCenter = (connectorStart as McEquipmentObj2).ucsOrigin;

						// A trace end is attached to equipment only when it lies on the equipment
						// origin within Main.tol; the reactor makes the trace follow changes to
						// the equipment.
						if (ptFirst.IsEqualTo(ptCenter, Main.tol))
						{
							connectorStart.TryModify();
							connectorStart.DbEntity.AddReactor(subTraceFirst.ID, true);
							subTraceFirst.ParamStart.ID = connectorStart.ID;
						}
					}

					//конец трассировки
					McTraceObj2 subTraceLast = listTracesForConnMarkers[listTracesForConnMarkers.Count - 1];
					McDynPropObject2 connectorEnd = null;
					McNetCustomInfo nInfoConnEnd = null;
					if (mapEquipInfo.TryGetValue(netIdEnd, out nInfoConnEnd))
						connectorEnd = nInfoConnEnd.ObjectId.GetObject() as McDynPropObject2;

					traceRoute = null;
					if (subTraceLast != null)
						traceRoute = subTraceLast.Trace;
					if (subTraceLast != null && connectorEnd != null && null != traceRoute)
					{
						Point3d ptLast = traceRoute.Points[traceRoute.Points.Count - 1];
						Point3d ptCenter = ptLast + Vector3d.XAxis;
						if (connectorEnd is McConnectorObj2)
							ptCenter = (connectorEnd as McConnectorObj2).ucsOrigin;
						else if (connectorEnd is McEquipmentObj2)
							ptCenter = (connectorEnd as McEquipmentObj2).ucsOrigin;

						if (ptLast.IsEqualTo(ptCenter, Main.tol))
						{
							connectorEnd.TryModify();
							connectorEnd.DbEntity.AddReactor(subTraceLast.ID, true);
							subTraceLast.ParamEnd.ID = connectorEnd.ID;
						}
					}
				}

				if ( objSchemaLinks != null)
				{
					UInt64 idPathPair = Main.MakeUInt64(netIdStart, netIdEnd);
					UInt64 idPathPairInvert = Main.MakeUInt64(netIdEnd, netIdStart);
					// The link may be stored as (start, end) or (end, start), so trace ids are
					// written under whichever key exists.
					if (objSchemaLinks.IsLinkExisted(idPathPair))
					{
						// добавление информации по ключу трассировки для текущей схемной связи
						objSchemaLinks.SetLinkTraceIds(netIdStart, netIdEnd, UIdForConnMarker, true);
					}
					else if (objSchemaLinks.IsLinkExisted(idPathPairInvert))
					{
						// добавление информации по ключу трассировки для текущей схемной связи
						objSchemaLinks.SetLinkTraceIds(netIdEnd, netIdStart, UIdForConnMarker, true);
					}
				}
			}

			McObjectManager.UpdateAll();
			return true;
		}

		private McTraceObj2 CreateSubTrace(List<EntityGeometry> pathAllGeometry, // вся геометрия направленного пути или непрерывная трасса прокладки
			List<Int32> listAllSegmentOffsets,
			List<UInt32> listAllSegmentNetIds,
			List<Boolean> listTemplateCoincidentFlags,
			long uidTemplateNew, 
			string sConnectTypeNew, 
			bool bCreateOneAtWholePath,
			ref int idxStart
		)
		{
			if ( !TryReady() )
				return null;

			if ( pathAllGeometry is null || listAllSegmentOffsets is null || listAllSegmentNetIds is null || listTemplateCoincidentFlags is null )
				return null;

			if ( pathAllGeometry.Count != listAllSegmentOffsets.Count || pathAllGeometry.Count != listAllSegmentNetIds.Count || pathAllGeometry.Count != listTemplateCoincidentFlags.Count )
				return null;

			if (pathAllGeometry.Count == 0)
				return null;

			if (idxStart < 0 || idxStart >= pathAllGeometry.Count)
				return null;


			// отслеживается нить приемлемой трассы, если такой не найдено - возвращается null
			// если ищем трассу (чтобы сделать сразу весь путь трассой)
			int idxPathStart = idxStart;
			int idxPathEnd = pathAllGeometry.Count - 1;	// последний индекс, на котором заканчивается вторая группа приемлемых трасс

			if (!bCreateOneAtWholePath)
			{
				// отбрасываем участки с узлами (прокладка нулевая и нет физического пути)	
				// отслеживаем размещение						
				// нашли начало
				for (idxPathStart = idxStart; idxPathStart < listAllSegmentOffsets.Count; idxPathStart++)
				{
					// A segment with zero offset and a nonzero net id is skipped at the start only
					// when its template matches the equipment template; the first segment failing
					// that test opens the range.
					bool bValidItem = listAllSegmentOffsets[idxPathStart] == 0 && listAllSegmentNetIds[idxPathStart] != 0;

					// нашли начало
					if (bValidItem && !listTemplateCoincidentFlags[idxPathStart])
						bValidItem = false;

					if (!bValidItem)
						break;
				}
				// Все уже обработано
				if (idxPathStart >= listAllSegmentOffsets.Count)
					return null;

				// нашли конец
				idxPathEnd = idxPathStart;
				while ((idxPathEnd = idxPathEnd + 1) < listAllSegmentOffsets.Count)
				{
					// The range ends just before the next segment that has zero offset, a nonzero
					// net id and a matching template.
					bool bBadItem = listAllSegmentOffsets[idxPathEnd] == 0 && listAllSegmentNetIds[idxPathEnd] != 0;
					if (bBadItem && !listTemplateCoincidentFlags[idxPathEnd])
						bBadItem = false;

					if (bBadItem)
						break;
				}
				// цикл заканчивается на следующем шаге, так как конец массива или начало неподходящего участка
				idxPathEnd -= 1;

				if (idxPathEnd >= listAllSegmentOffsets.Count)
					return null;
			}

			//если нашли группу идущих подряд с одинаковым типом оборудования и шаблоном трассировки,
			//на которых достаточно касательной прокладки, то делаем из них трассу прокладки и возвращаем ее.

			//создаем направленную трассу
			McTraceObj2 objTrace = new McTraceObj2();
			objTrace.TemplateUId = uidTemplateNew;
			objTrace.OnPlaceStart(); //создаем нужные для трассы динамические свойства

			//задаем тип оборудования		
			McDynamicProperty dynProp = objTrace.GetProperty("ConnectType");
			if ( dynProp != null )
				dynProp.SetValue( sConnectTypeNew );

			//создаем контур трассы
			Polyline3d outlineTrace = new Polyline3d();
			List<Int32> listOutlineSegmentOffsetCounts = new List<Int32>();

			//собираем по пути геометрию для определенного диапазона индексов прокладки
			for ( int idxPathCurrent = idxPathStart; idxPathCurrent <= idxPathEnd; idxPathCurrent++ )
			{
				EntityGeometry geomCurrent = pathAllGeometry[idxPathCurrent];
				Curve3d curveCurrent = geomCurrent.AsCurve();
				Point3d ptStart = new Point3d(), ptEnd = new Point3d();

				// Curves without both end points, or with coinciding end points, are dropped from
				// the outline but still count as consumed because idxStart moves past idxPathEnd.
				if ( null == curveCurrent || !curveCurrent.HasStartPoint( ref ptStart ) || !curveCurrent.HasEndPoint( ref ptEnd ) || ptStart.IsEqualTo( ptEnd, Main.tol ) )
					continue;

				// первый элемент контура добавляется без проверок
				if ( outlineTrace.Segments.Count == 0 )
				{
					outlineTrace.AddGeometry( curveCurrent );
					listOutlineSegmentOffsetCounts.Add( listAllSegmentOffsets[idxPathCurrent] );
				}
				else
				// если не совпала шаблон трассировки на участке между предыдущим сегментом и этим
				// нужно обрывать кабель
				{
					Curve3d lastSegment = outlineTrace.Segments.GetSegAt( (uint)( outlineTrace.Segments.Count - 1 ), true );
					if ( null == lastSegment )
						continue;

					Curve3d segBetween = null;
					// на отрезке из предыдущей и текущей насадки для одного направленного участка трассы, если этот участок соединяет разнопрокладаемые узлы,
					// необходимо его разделить.
					// грамотный вариант - отрисовывать экструзией вдоль кабеля перекрытия, чтобы они размещались всегда кабель за кабелем,
					// но этот вариант долгий, более простой вариант - схлопывать кабели линиями, если пути от места излома кабеля проходят в одном
					// и том же направлении.
					LineSeg3d lastSegLine, segCurLine;
					CircArc3d lastSegArc, segCurArc;
					if ( lastSegment is LineSeg3d && curveCurrent is LineSeg3d )
					{
						lastSegLine = lastSegment as LineSeg3d;
						segCurLine = curveCurrent as LineSeg3d;
						// Two codirectional line segments are merged into one line from the first
						// start to the current end, so the outline has no break between them.
						if ( lastSegLine.Direction.IsCodirectionalTo( segCurLine.Direction, Main.tol ) )
							segBetween = new LineSeg3d( lastSegLine.StartPoint, segCurLine.EndPoint );
					}
					else if ( lastSegment is CircArc3d && curveCurrent is CircArc3d )
					{
						lastSegArc = lastSegment as CircArc3d;
						segCurArc = curveCurrent as CircArc3d;

						//если дуги из одного центра - склеиваем их
						//проверять на равенство радиусов, лежание в одной плоскости не обязательно, большая дуга должна быть точно предыдущей,
						// но прокладка - 3д фирка текущей - берем по первому большему
						if ( lastSegArc.Center.IsEqualTo( segCurArc.Center, Main.tol ) )
						{
							segBetween = new CircArc3d( lastSegArc.Center, lastSegArc.Normal, lastSegArc.RefVector,
								lastSegArc.Radius, lastSegArc.StartAng, ( lastSegArc.EndAng - lastSegArc.StartAng ) + ( segCurArc.EndAng - segCurArc.StartAng ) );
						}
					}
					int offsetLast = listOutlineSegmentOffsetCounts[outlineTrace.Segments.Count - 1];
					int offsetCur = listAllSegmentOffsets[idxPathCurrent];

					// если есть сегмент между (с учетом трассировки из 1 прямоугольника с излишком)
					if ( null != segBetween )
					{
						// сегменты, в которых не нужно прерывать экструзию
						outlineTrace.Segments.RemoveLastSegment(); 
						outlineTrace.AddGeometry( segBetween );
						// слева считаем max сдвигов, потому что в этом блоке обьединили сегменты
						listOutlineSegmentOffsetCounts[listOutlineSegmentOffsetCounts.Count - 1] = Math.Max( offsetLast, offsetCur );  
					}
					else
					{
						outlineTrace.AddGeometry( curveCurrent );
						listOutlineSegmentOffsetCounts.Add( offsetCur );
					}
				}
			}

			// если перед выходом из цикла была некорректная предпоследняя геометрия, нужно сместить индекс
			idxStart = idxPathEnd + 1;

			//устанавливаем собранный контур и количество прокладок слева для этого контура
			objTrace.Trace = outlineTrace;
			objTrace.SegmentOffsetCountList = listOutlineSegmentOffsetCounts;
			objTrace.DbEntity.Layer = McParamManager.GetProfiledLayerName(objTrace.DbEntity.Layer);
			objTrace.DbEntity.AddToCurrentDocument();//регистрация объекта в базе данных	
			// The new trace is registered in the database first and then added to the network
			// through the physical manager.
			m_TopMgr.MgrPhys.AddObject( objTrace );

			//зафлажкиваем для перестроения меток
			Main.Objects4RebuildMarkers.Add(objTrace.ID); 

			return objTrace;
		}

		/// <summary>
		/// Создать объект схемных линий связей сети.
		/// </summary>
		/// <returns></returns>
		public McSchematicLinksObj2 CreateSchematicLinksObject()
		{
			if (!TryReady())
				return null;

			string sUnplottedLayerName = McContext.GetUnplottedLayerName();
			McLayer layer = McObjectManager.CurrentStyle.GetLayer( sUnplottedLayerName );
			if (layer is null)
			{
				//создаем слой неплотиков
				layer = McObjectManager.CurrentStyle.CreateLayer(sUnplottedLayerName);
			}
			if (layer is null)
				return null;
			// A frozen or locked layer cannot take the new object, so nothing is created.
			if (layer.IsFrozen || layer.IsLocked)
				return null;

			McSchematicLinksObj2 objSchemaLinks = new McSchematicLinksObj2();
			objSchemaLinks.SetNetworkId(m_TopMgr.NetId);

			objSchemaLinks.DbEntity.Layer = layer.Name;
			objSchemaLinks.DbEntity.Color = Colors.ByLayer;
			objSchemaLinks.DbEntity.LineType = LineTypes.ByLayer;
			objSchemaLinks.DbEntity.LineWeight = LineWeights.ByLayer;
			objSchemaLinks.DbEntity.Scale = McObjectManager.CurrentStyle.Scale;			
			objSchemaLinks.DbEntity.AddToCurrentDocument();	

			m_TopMgr.MgrProject.AddSchematicLinksObject(objSchemaLinks);

			return objSchemaLinks;
		}

		/// <summary>
		/// Акутализировать данные объекта со схемными связями.
		/// </summary>
		/// <param name="objSchemaLinks"></param>
		/// <param name="mapCustomInfo"></param>
		/// <param name="mapIdLinks"></param>
		/// <returns></returns>
		public bool UpdateSchematicLinksObject( McSchematicLinksObj2 objSchemaLinks, Dictionary<uint, McNetCustomInfo> mapCustomInfo, Dictionary<uint, List<uint>> mapIdLinks )
		{
			if (!TryReady())
				return false;

			if (objSchemaLinks is null || mapCustomInfo is null || mapIdLinks is null)
				return false;

			McDocument currentDoc = McDocumentsManager.GetActiveDoc();
			if (currentDoc is null)
				return false;
			McDocument activeSheet = McDocumentsManager.GetActiveSheet();
			if (activeSheet is null)
				return false;
			// Links are built only when the object lies on the active sheet of the active
			// document.
			if (activeSheet.ID != objSchemaLinks.DbEntity.DocumentID)
				return false;

			var iter_mapIdLinks = mapIdLinks.GetEnumerator();
			while (iter_mapIdLinks.MoveNext())
			{
				uint keyFirst = iter_mapIdLinks.Current.Key;
				McDynPropObject2 drawingConnectorFirst = GetDrawingConnector(mapCustomInfo, keyFirst, activeSheet.ID );
				if (drawingConnectorFirst is null)
					continue;
				var iter_mapIdLinksSub = iter_mapIdLinks.Current.Value.GetEnumerator();
				while (iter_mapIdLinksSub.MoveNext())
				{
					uint keySecond = iter_mapIdLinksSub.Current;
					McDynPropObject2 drawingConnectorSecond = GetDrawingConnector(mapCustomInfo, keySecond, activeSheet.ID);
					if (drawingConnectorSecond is null)
						continue;

					ulong idPathPair = Main.MakeUInt64(keyFirst, keySecond);
					ulong idPathPairInvert = Main.MakeUInt64(keySecond, keyFirst);
					// A pair already stored in either order is skipped, so each link is added
					// once.
					if (objSchemaLinks.IsLinkExisted(idPathPair) || objSchemaLinks.IsLinkExisted(idPathPairInvert))
						continue;

					Point3d ptEqpFirstUcsOrigin = Point3d.Origin;
					if	( drawingConnectorFirst is McConnectorObj2 )
						ptEqpFirstUcsOrigin = ( drawingConnectorFirst as McConnectorObj2 ).ucsOrigin;
					else if (drawingConnectorFirst is McEquipmentObj2)
						ptEqpFirstUcsOrigin = (drawingConnectorFirst as McEquipmentObj2).ucsOrigin;

					Point3d ptEqpSecondUcsOrigin = Point3d.Origin;
					if (drawingConnectorSecond is McConnectorObj2)
						ptEqpSecondUcsOrigin = (drawingConnectorSecond as McConnectorObj2).ucsOrigin;
					else if (drawingConnectorSecond is McEquipmentObj2)
						ptEqpSecondUcsOrigin = (drawingConnectorSecond as McEquipmentObj2).ucsOrigin;

					// A point defaults to the origin when the object is neither connector nor
					// equipment.
					objSchemaLinks.AddLink(idPathPair, ptEqpFirstUcsOrigin, ptEqpSecondUcsOrigin);
				}
			}
			objSchemaLinks.DbEntity.Update();
			return true;
		}

		private McDynPropObject2 GetDrawingConnector(Dictionary<uint, McNetCustomInfo> mapCustomInfo, uint netId, McObjectId idDocA)
		{
			if (mapCustomInfo is null)
				return null;

			McNetCustomInfo info = null;
			if (!mapCustomInfo.TryGetValue(netId, out info))
				return null;

			McDynPropObject2 drawingConnector = info.ObjectId.GetObject() as McDynPropObject2;
			if (drawingConnector is null)
				return null;

			// проверка совпадения документа
			if (drawingConnector.DbEntity.DocumentID != idDocA)
				return null;

			return drawingConnector;
		}

		public bool UpdateDrawingConnections( Dictionary<uint, McNetCustomInfo> mapCustomInfo, Dictionary<uint, List<uint>> mapIdLinks)
		{
			if (!IsReady())
				return false;

			if (mapCustomInfo is null || mapIdLinks is null)
				return false;

			if (mapIdLinks.Count == 0)
				return false;

			// получить объект с нарисованными схемными связями
			McSchematicLinksObj2 objSchemaLinks = m_TopMgr.MgrProject.GetSchematicLinksObject(McDocumentsManager.GetActiveDoc());
			// если по какой-либо причине объекта нету, создать и добавить в базу его
			if (objSchemaLinks is null)
				objSchemaLinks = CreateSchematicLinksObject();
			// если все еще косяк - выход
			if (objSchemaLinks is null)
				return false;

			bool res = UpdateSchematicLinksObject(objSchemaLinks, mapCustomInfo, mapIdLinks);
			
			return res;
		}

		#endregion API методы
	}
}
