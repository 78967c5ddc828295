using System;
using System.Collections.Generic;
using System.Collections;

using Pelvira.Geometry;
using Pelvira.Symbols;
using Pelvira.DatabaseServices;
using Pelvira.DataServices;
using Pelvira.AplicationServices;
using Pelvira;

namespace CalvoNia
{
    /// <summary>
	 /// Класс работы с объектами маркеров: простыми и выносками с полками.
	 /// Аналогично автокоду но для динамических свойств типа McPropObj
	 /// В этом классе хранятся только объекты в виде контейнеров.
	 /// Для загрузки используется внешняя модель типа MultiCAD.
	 /// </summary>
    public class McMarkerManager : McDbManager
    {
        /// <summary>
        /// These are the element data types that this manager loads from each root folder.
        /// </summary>
        protected List<int> m_listDbMarkerTypes = new List<int>();

        public McMarkerManager(): base()
        {
            m_listDbMarkerTypes.Add(647);
            m_listDbMarkerTypes.Add(648);
        }
				 		
		/// <summary>
		/// Загрузка списка объектов - перегрузка базового класса
		/// </summary>
		public override List<McEntity> LoadFromDatabase()
		{
			if (!IsValid())
				return null;

			m_listTemplateObjects.Clear();

			//---Загрузка объектов---
			foreach (int a in m_listDbDataTypes)
			{
				ElementFilter element_filter = new ElementFilter();
				// Every root folder is filtered by the marker types 647 and 648, not by a. The
				// value a only selects the root folder and the tree placement.
				element_filter.SetDataTypes(m_listDbMarkerTypes);

				String strFolder = McDynPropObject2.GetDbFolder4Template(a);
				Folder folder = this.m_Connection.GetRoot(strFolder);
				if (folder != null && folder.IsValid())
				{
					element_filter.IncludeSubfolders = true;//Как понял надо данные грузить рекурсивно

					//выбраем доступные объекты в данном каталоге
					ICollection<Element> clTempls = folder.GetElements(element_filter);

					//Загрузка списка объектов
					List<String> listFolders = new List<String>(); //массив узлов фильтра
					foreach (Element elem in clTempls)
					{
						//Получаем полный список каталогов с текущему объекту.
						listFolders.Clear();
						listFolders.Add(folder.Name);
						int nParent = folder.ID; //это ID выбранного выше каталога, вычитка начинается с него.
						int nCurrent = elem.FolderID;
						while (nCurrent != nParent)
						{
							Folder folderCurr = this.m_Connection.GetFolder(nCurrent);
							listFolders.Insert(1, folderCurr.Name); //1-й индекс после того как уже добавили 
							nCurrent = folderCurr.ParentID; //двигаемся вдоль пути дерева.                    
						}

						// Passing a as the forced type puts the node under category "C" plus a and
						// gives it icon 173. Nodes appear only when a is a type that Init created
						// a category for.
						LoadElement(elem, a, listFolders);
					}//for each element
				}//if (folder != null && folder.IsValid())
			}//for each type

			return m_listTemplateObjects;
		}

        /// <summary>
        /// Для маркера нужно создавать разные объекты: 
        /// 1) Из типа 647 - объектный контейнер в котором хранится классический маркер на самом маркере в качестве словаря 
        /// поым контроллером самого маркера уже.
        /// 2) Из типа 648 - универсальный маркер на котором нужно натурально создать контроллер и проинициализировать.
        /// </summary>
        /// <param name="e">Элемент БД</param>
        /// <returns>Созданный шаблонный объект</returns>
        public override McEntity CreateObject4Element(Element e)
        {
            if (e == null)
                return null;

            //!!!!!Если это стрелка из простенького маркерного контейнера.(Механизм очень стандартный но такой добросовестный)
            if (e.DataType == 647) //из Тип 647
            {
                //Здесь сам объектный контейнер и динамические классы подцепляются автоматом
                McDbEntity dbObj = (ObjectContainerManager.GetObject(e) as McEntity)?.DbEntity;
                if(dbObj != null)
                    return dbObj.Entity;
            }
            //!!!Если это универсальный маркер (С контроллером произвольной формы и содержания, кем угодно, так как в процессе описания не 
            //использовался процессинг)
            else if (e.DataType == 648) //из Тип 648
            {
                //Создает контроллер на объекте и инициализирует штатный механизм настройки.          
                McUMarker uMarker = new McUMarker();
				// For type 648, the marker is loaded by element ID. A failed load discards it.
				if (!uMarker.LoadFromBase(e.ID))
                    return null;
                return uMarker;
            }

            // Types other than 647 and 648 produce no object, so LoadElement skips them.
            return null;
        }

        /// <summary>
        /// Получить геометрию по набору объектов.
        /// Это место перегружается.
        /// </summary>
        /// <param name="obj">Объект</param>
        public override List<EntityGeometry> GetGeometry(McEntity obj)
        {
            if (!IsValid())
                return null;

            // The preview geometry is the exploded database entity. A null object yields null.
            if (obj != null)
                return obj.DbEntity.Explode();

            return null;
        }
	}
}
