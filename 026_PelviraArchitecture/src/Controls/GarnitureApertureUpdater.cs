using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows.Forms;
using Pelvira;
using Pelvira.Geometry;
using Pelvira.Constants;
using Pelvira.Symbols;
using Pelvira.DataServices;
using Pelvira.DatabaseServices;
using Pelvira.Runtime;
using Pelvira.Architecture;
using Pelvira.Architecture.Controls;

namespace Pelvira.Architecture.Controls
{
    /// <summary>
    /// Хелпер для обновления гарнитур проемов
    /// </summary>
    internal class GarnitureApertureUpdater : IMgdDialog
    {
        /// <summary>
        /// Редактируемые объекты.
        /// </summary>
        List<McObjectId> m_objects = null;

        /// <summary>
        /// Коллекция отделочных материалов (гарнитура), связанных с объектами.
        /// </summary>
        GarnitureCollection m_garnitureElements = null;

        /// <summary>
        /// Информация об объектах.
        /// </summary>
        List<ObjectInfo> m_objectInfoList = new List<ObjectInfo>();

        /// <summary>
        /// Текущая операция.
        /// </summary>
        int Operation = 0;
        
        /// <summary>
        /// Освобождение ресурсов
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Освобождение ресурсов, деструктор
        /// </summary>
        ~GarnitureApertureUpdater()
        {
            // Dispose holds nothing to release, so the finalizer does no work.
            Dispose();
        }

        /// <summary>
        /// Установка точки отката.
        /// </summary>
        /// <param name="UndoService">Точка отката.</param>
        public void SetUndoPoint(McUndoPoint UndoService)
        {
        }

        /// <summary>
        /// Получение дескриптора.
        /// </summary>
        /// <returns>Дескриптор.</returns>
        public IntPtr GetHandle()
        {
            return new IntPtr(0);
        }

        /// <summary>
        /// Установка ссылок на объекты.
        /// </summary>
        /// <param name="objects">Объекты.</param>
        /// <returns>true, если ссылки успешно установлены.</returns>
        public bool SetObjects(List<McObjectId> objects)
        {
            // While operation is 0 the object list is analysed again and the garniture collection
            // rebuilt; any other operation only stores the new ids, keeping the collection built
            // earlier.
            if(this.Operation == 0)
            {
                m_objects = objects;
                m_objectInfoList.Clear();
                if(m_objects == null)
                    return false;

                // Создание списка для анализа
                foreach(McObjectId obj in m_objects)
                {
                    ObjectInfo anInfo = new ObjectInfo();
                    // Objects whose info cannot be initialised are left out of the analysis list,
                    // so that list can be shorter than m_objects.
                    if(anInfo.Init(obj))
                        m_objectInfoList.Add(anInfo);
                }

                // Обновление
                m_garnitureElements = ObjectInfo.CrossObjects(m_objectInfoList);
            }
            else
            {
                // Save objects
                m_objects = objects;
            }
            
            // Returns true even when no object could be initialised.
            return true;                       
        }

        /// <summary>
        /// Установка обработчика событий.
        /// </summary>
        /// <param name="Event">Код события.</param>
        /// <param name="param1">Параметр.</param>
        /// <param name="param2">Параметр.</param>
        /// <returns>true, если событие обработано.</returns>
        public bool OnEvent(int Event, Object param1, Object param2)
        {
            return false;
        }

        /// <summary>
        /// Установка параметра.
        /// </summary>
        /// <param name="name">Имя параметра.</param>
        /// <param name="val">Значение параметра.</param>
        /// <returns>true, если параметр установлен.</returns>
        public bool SetParameter(string name, object val)
        {
            // Установка операции
            if(name == "operation")
            {
                // The operation must be set before SetObjects is called for it to choose between
                // rebuilding and just storing the ids.
                this.Operation = Convert.ToInt32(val);
            }
            else if(name == "loopIndexes")
            {
                // Update aperture
                // delete existing
                for(int i = 0; i < m_garnitureElements.Count; ++i)
                {
                    GarnitureInfo anInfo = m_garnitureElements[i];
                    if(anInfo.CalculateBy == "aperture")
                    {
                        // Only deductions marked with the "auto" property are dropped; aperture
                        // entries added by hand keep no such mark and survive the update.
                        if((anInfo.props[0] as McPropertySource).ObjectProperties["auto"] != null)
                        {
                            // Removing at index i shifts the next element into slot i, so i is
                            // stepped back to keep the following element from being skipped.
                            m_garnitureElements.RemoveAt(i);
                            i--;
                        }
                    }
                }

                // create new
                List<string> indexesList = val as List<string>;                
                // indexesList is read by the same index as m_objects, so it must hold at least as
                // many entries as there are objects, one loop index per opening.
                for(int i = 0; i < m_objects.Count; ++i)
                {
                    McPropertySource anObj = m_objects[i].GetObject().Cast<McPropertySource>();
                    if(anObj != null)
                    {
                        GarnitureInfo anItem = ObjectInfo.CreateNew(m_objectInfoList);
                        anItem.CalculateBy = "aperture";
                        anItem.ElementType = GetElementType(new LoopIndex(indexesList[i]));
                        // The opening area is stored negated so that it reduces the finishing
                        // total; an opening with "rS" of 2.1 gives a value of -2.1.
                        anItem.RealValue = -Convert.ToDouble((anObj.ObjectProperties["rS"]));
                        (anItem.props[0] as McPropertySource).ObjectProperties["auto"] = 1;
                        (anItem.props[0] as McPropertySource).ObjectProperties["loop_idx"] = indexesList[i];
                        m_garnitureElements.Add(anItem);
                    }                    
                }

                // Changes are written back only after all old deductions are removed and all new
                // ones added, so every room is saved once with the complete set.
                m_objectInfoList.ForEach((obj) => {
                    obj.SaveChanges();
                });
            }

            // Returns false whichever parameter was set.
            return false;
        }

        /// <summary>
        /// Получение тип отделки для проема, в зависимости от типа проемов у стен в группе гарнитур.
        /// </summary>
        /// <param name="index">Индекс контура.</param>
        /// <returns>Тип отделки.</returns>
        string GetElementType(LoopIndex index)
        {
            // With no analysed objects the type is left empty.
            if(m_objectInfoList.Count < 1)
                return string.Empty;

            // The wall group is looked up only in the first room's groups, so with several rooms
            // the others are not consulted.
            string groupName = m_objectInfoList[0].WallGroups.GetGroupName(index);
            foreach(GarnitureInfo item in m_garnitureElements)
            {
                // The first wall-area element in the same wall group decides the finishing type of
                // the opening.
                if(item.IsWallArea && item.GetWallGroupName(item.CalculateBy) == groupName)
                    return item.ElementType;
            }

            // With no matching wall element the opening falls back to the walls-and-partitions
            // type.
            return RoomDialogResources.GarnitureCtl_WallsAndPartitions;
        }

        /// <summary>
        /// Получение установленного значения параметра.
        /// </summary>
        /// <param name="name">Имя параметра.</param>
        /// <returns>Значение параметра.</returns>
        public object GetParameter(string name)
        {
            return null;
        }

        /// <summary>
        /// Вызов диалогового окна команды.
        /// </summary>
        /// <param name="parent">Окно, которое будет родительским для диалога.</param>
        /// <returns>true, если диалоговое окно было закрыто с подтверждением ("Ок").</returns>
        public bool ShowForm(System.Windows.Forms.IWin32Window parent)
        {
            return false;
        }

        /// <summary>
        /// Очистка ссылок.
        /// </summary>
        public void Clear()
        {
            Dispose();
        }

        /// <summary>
        /// Создать объект.
        /// </summary>
        /// <param name="typeEntity">Тип объекта.</param>
        /// <param name="objs">Ссылочные объекты этого объекта.</param>
        /// <returns>Созданный объект.</returns>
        public IMgdDialog createEntity(string typeEntity, List<object> objs)
        {
            return null;
        }

        /// <summary>
        /// Установка значений свойств (пар ключ/значение) для данного объекта.
        /// </summary>
        /// <param name="vls">Список пар ключ/значение.</param>
        /// <returns>Значение всегда false.</returns>
        public bool SetValues(List<ExValue> vls)
        {
            return false;
        }

        /// <summary>
        /// Получение значений свойств (пар ключ/значение) данного объекта.
        /// </summary>
        /// <returns>Список пар ключ/значение.</returns>
        public List<ExValue> GetValues()
        {
            return null;
        }
    }
}
