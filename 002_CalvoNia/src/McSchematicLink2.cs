using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using Pelvira;
using Pelvira.AplicationServices;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Runtime;
using Pelvira.Constants;

namespace CalvoNia
{
	#region Линия схемного графа
	//Сериализованная геометрия линии на плане связи (в паре с еепозицией) ...
	public class McLinkGeomInfo2
	{
		/// <summary>
		/// Endpoints of one link line; the pair is serialized together under a shared index.
		/// </summary>
		public Point3d posFrom;
		public Point3d posTo;
        // Число номеров сетей, которые достигают данного соединения
        public int TraceCount;
        // Номера сетей проводов, которые достигают данного соединения
        public HashSet<uint> TraceNetIds;

		public McLinkGeomInfo2()
		{
			posFrom = Point3d.Origin;
			posTo = Point3d.Origin;
            TraceCount = 0;
            TraceNetIds = new HashSet<uint>();
        }
		
        // Замкнуто ли указанное соединение
        public bool Traced
		{
			get
			{
				// A link counts as traced only when a nonzero stored count equals the size of the
				// current net set; a count of 0 is never traced.
				return TraceCount > 0 && TraceCount == TraceNetIds.Count ? true : false;
			}
		}
	}

 #endregion

    #region MC-объект Схемные связи

    [CustomEntity(634, "A38BB97E-E608-42A1-9A65-30A5F7F38119", "McSchematicLinks2", "CalvoNia.Properties.Resources.resources/IDS_SCHEMATIC_LINKS")]
    public class McSchematicLinksObj2 : Pelvira.CustomObjectBase.McCustomBase
    {
        #region Constants

        private const int _MajorVer = 2;
        private const int _MinorVer = 1;

        #endregion

        public static Guid TypeID { get { return GetTypeID(typeof(McSchematicLinksObj2)); } }

        #region Properties

        /// <summary>
        /// ИД сети, к которой принадлежит объект
        /// </summary>
        [Browsable(false)]
        public uint NetworkId
        {
            get
            {
                return m_NetNetId;
            }
        }
        //Ид сети
        protected uint m_NetNetId;

        //Коллекция линий схемного графа сети на плане связи
        //key format - "idSrc|idDst"
        protected Dictionary<ulong, McLinkGeomInfo2> m_mapLinks = new Dictionary<ulong, McLinkGeomInfo2>();

        #endregion

        /// <summary>
        /// Конструктор
        /// </summary>
        public McSchematicLinksObj2()
        {
            onCreate(0);
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        public McSchematicLinksObj2(CreateObjectFlags flags)
        {
            onCreate(flags);
        }

        private void onCreate(CreateObjectFlags flags)
        {
            if ((flags & CreateObjectFlags.FlagCreateNonDefault) != CreateObjectFlags.FlagCreateNonDefault)
            {
                DbEntity.Scale = Pelvira.DatabaseServices.McObjectManager.CurrentStyle.Scale;
                DbEntity.DScale = Pelvira.DatabaseServices.McObjectManager.CurrentStyle.MeasureScale;
                
                DbEntity.Layer = string.Empty;
            }
        }

        #region IMcSerialization implementation

        public override hresult OnMcSerialization(McSerializationInfo info)
        {
            // The base-class state is written first and read back first in OnMcDeserialization;
            // both sides must keep the same key order and names.
            info.Add("CustomBase", this, typeof(McSchematicLinksObj2).BaseType);

            info.Add("Major", _MajorVer);
            info.Add("Minor", _MinorVer);

            info.Add("NetId", m_NetNetId);
            info.Add("LCount", m_mapLinks.Count);

            // Only the key and the two points are stored for each link; TraceCount and TraceNetIds
            // are not saved, so after loading every link is untraced.
            using (var i = m_mapLinks.GetEnumerator())
            {
                int idxItem = 0;

                while (i.MoveNext())
                {
                    // Вид элемента количества
                    string strNumItem = idxItem.ToString();

                    info.Add("K" + strNumItem, i.Current.Key);

                    info.Add("pF" + strNumItem, i.Current.Value.posFrom);
                    info.Add("pT" + strNumItem, i.Current.Value.posTo);

                    ++idxItem;
                }
            }

            return hresult.s_Ok;
        }

        #endregion

        #region IMcDeserialization implementation

        public override hresult OnMcDeserialization(McSerializationInfo info)
        {
            info.GetObject("CustomBase", this, typeof(McSchematicLinksObj2).BaseType);

            int MajorVer = -1;
            int MinorVer = -1;

            if (!info.GetValue("Major", out MajorVer))
            {
                return hresult.e_Fail;
            }
            if (!info.GetValue("Minor", out MinorVer))
            {
                return hresult.e_Fail;
            }

            // Наша проверка на версию сериализации объекта
            if (MinorVer > _MinorVer)
            {
                return McDynPropObject2.REFERENCED_DATA_IS_TOO_NEW;
            }

            if (2 == MajorVer)
            {
                if (!info.GetValue("NetId", out m_NetNetId))
                {
                    return hresult.e_Fail;
                }

                m_mapLinks.Clear();

                int LinksCount = 0;

                if (!info.GetValue("LCount", out LinksCount))
                {
                    return hresult.e_Fail;
                }

                // Создаем элементы карты
                for (int i = 0; i < LinksCount; ++i)
                {
                    string strNumItem = i.ToString();

                    ulong keyLink = 0;
                    Point3d posFrom = new Point3d();
                    Point3d posTo = new Point3d();

                    if (!info.GetValue("K" + strNumItem, out keyLink))
                    {
                        return hresult.e_Fail;
                    }

                    if (!info.GetValue("pF" + strNumItem, out posFrom))
                    {
                        return hresult.e_Fail;
                    }

                    if (!info.GetValue("pT" + strNumItem, out posTo))
                    {
                        return hresult.e_Fail;
                    }

                    var link = new McLinkGeomInfo2();

                    link.posFrom = posFrom;
                    link.posTo = posTo;

                    // Indexing overwrites, so a repeated key in the stored data keeps the last
                    // entry.
                    m_mapLinks[keyLink] = link;
                }

                return hresult.s_Ok;
            }

            // Пока не может обработать
            return hresult.e_Fail;
        }

        #endregion

        /// <summary>
        /// Установить ИД сети, пользователем которой является объект
        /// </summary>
        public bool SetNetworkId(uint NetId)
        {
            // The network id can be set only once, from 0 to a nonzero value; later calls return
            // false.
            if (0 == m_NetNetId && 0 != NetId && m_NetNetId != NetId)
            {
                if (TryModify())
                {
                    m_NetNetId = NetId;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Добавить линию
        /// </summary>
        /// <param name="keyLink">Ключ линии</param>
        /// <param name="posFrom">Начальная точка</param>
        /// <param name="posTo">Конечная точка</param>
        /// <returns>ИСТИНА, если свойство изменилось</returns>
        public bool AddLink(ulong keyLink, Point3d posFrom, Point3d posTo)
        {
            // Key 0 is rejected, so it can never be a stored link.
            if (keyLink == 0)
            {
                return false;
            }

            if (!TryModify())
            {
                return false;
            }

            var link = new McLinkGeomInfo2 ();
            link.posFrom = posFrom;
            link.posTo = posTo;

            m_mapLinks[keyLink] = link;

            return true;
        }

		/// <summary>
		/// Сохранить линию (с очисткой записанных номеров проводов, обслуживающих линию ...).
		/// </summary>
		/// <param name="keyLink"> Ключ линии. </param>
		/// <param name="link"> Информация о линии (включая координаты точек привязки). </param>
		/// <returns> ИСТИНА, если свойство изменилось ... </returns>
		internal bool InternalSetLink(ulong keyLink, McLinkGeomInfo2 link)
		{
			//Контроль параметров ...
			if (link == null)
				return (false);

			// Unlike AddLink this neither calls TryModify nor rejects key 0, and it stores the
			// given instance itself, so later changes by the caller show up here.
			m_mapLinks[keyLink] = link;

			return (true);
		}
		
        /// <summary>
        /// Установить список проводов (найденных при формировании схемного графа с учетом 
        /// незамыкания проводов между той парой КС) для линии графа
        /// </summary>
        /// <param name="IdFrom">ИД КС линии соединения 1</param>
        /// <param name="IdTo">ИД КС линии соединения 2</param>
        /// <param name="TraceNetIds">ИД сетей проводов, достигшие линии соединения</param>
        /// <param name="UpdateStoredCount">Обновить количество проводов на линии</param>
        /// <returns>ИСТИНА: свойство изменено</returns>
        public bool SetLinkTraceIds(uint IdFrom, uint IdTo,
            HashSet<uint> TraceNetIds, bool UpdateStoredCount)
		{
			// The key is built by Main.MakeUInt64 from the two ids; RemoveNetId splits it again
			// with Main.GetDWords.
			ulong keyLink = Main.MakeUInt64(IdFrom, IdTo);
			return (SetLinkTraceIds(keyLink, TraceNetIds, UpdateStoredCount));
		}

        /// <summary>
        /// Установить список проводов (найденных при формировании схемного графа с учетом 
        /// незамыкания проводов между той парой КС) для линии графа
        /// </summary>
        /// <param name="keyLink">Ключ линии соединения</param>
        /// <param name="TraceNetIds">ИД сетей проводов, достигшие линии соединения</param>
        /// <param name="UpdateStoredCount">Обновить количество проводов на линии</param>
        /// <returns>ИСТИНА: свойство изменено</returns>
        public bool SetLinkTraceIds(ulong keyLink, 
            HashSet<uint> TraceNetIds, bool UpdateStoredCount)
        {
            if (null == TraceNetIds)
            {
                return false;
            }

            McLinkGeomInfo2 link = null;

            if (!m_mapLinks.TryGetValue(keyLink, out link))
            {
                return false;
            }

            if (!TryModify())
            {
                return false;
            }

            // When UpdateStoredCount is false the old count is kept, so Traced compares it with
            // the new set; for example, a count of 3 with a new 3-item set means traced, and with
            // a 2-item set it does not.
            if (UpdateStoredCount)
            {
                link.TraceCount = TraceNetIds.Count;
            }

            // The caller's set is stored by reference, not copied.
            link.TraceNetIds = TraceNetIds;

            return true;
        }

        /// <summary>
        /// Удалить линию
        /// </summary>
        /// <param name="keyLink">Ключ линии</param>
        /// <returns>ИСТИНА: свойство изменено</returns>
        public bool RemoveLink(ulong keyLink)
        {
            // TryModify runs even when the key is absent, so the object may be opened for change
            // with nothing removed.
            if (!TryModify())
            {
                return false;
            }

            return m_mapLinks.Remove(keyLink);
        }

        /// <summary>
        /// Существует ли линия в объекте
        /// </summary>
        /// <param name="keyLink">Ключ линии</param>
        /// <returns>ИСТИНА: существует</returns>
        public bool IsLinkExisted(ulong keyLink)
        {
            return m_mapLinks.ContainsKey(keyLink);
        }

        /// <summary>
        /// Удалить заданную сеть из объекта
        /// </summary>
        /// <param name="NetId">Номер удаляемой сети</param>
        public bool RemoveNetId(uint NetId)
        {
            bool hasChanges = false;

            // Все собираем в set
            HashSet<ulong> setKeyLinks = new HashSet<ulong>();

            // A key is matched when either of its two halves equals NetId.
            foreach (var key in m_mapLinks.Keys)
            {
                uint dwIdLo;
                uint dwIdHi;

                Main.GetDWords(key, out dwIdLo, out dwIdHi);

                // Если ID одной из сетей удаленнй сейчас, то данный link будет удален
                if (dwIdLo == NetId || dwIdHi == NetId)
                {
                    // DON'T REMOVE directly. Would affect the foreach!
                    setKeyLinks.Add(key);
                }
            }
            // Trace ids are cleared only when no link was removed; when links are removed, NetId
            // is left in the trace sets of the other links.
            if (setKeyLinks.Count > 0)
            {
                // Если задан корректный номер сети, то свойство было изменено
                if (!hasChanges)
                {
                    hasChanges = true;
                    // The result of TryModify is ignored here, so entries are removed even if it
                    // fails.
                    TryModify();
                }
                foreach (var key in setKeyLinks)
                {
                    m_mapLinks.Remove(key);
                }
            }
            else
            {
                // Если не был удален связывающий Link, то проверяем не попали ли удаляемые
                // провода в TraceId схемных Link'ов
                foreach (var item in m_mapLinks.Values)
                {
                    // Найдено соединение с удаляемым данным номером провода
                    if (item.TraceNetIds.Contains(NetId))
                    {
                        // Если задан корректный номер сети, то свойство было изменено
                        if (!hasChanges)
                        {
                            hasChanges = true;
                            TryModify();
                        }

                        // Собственно, удаление сети
                        item.TraceNetIds.Remove(NetId);
                    }
                }
            }

            return hasChanges;
        }

        /// <summary>
        /// Получить состояние замкнутости всех линий схемного графа
        /// </summary>
        public Dictionary<ulong, bool> GetTracedStates()
        {
            Dictionary<ulong, bool> dictTraced = new Dictionary<ulong, bool>();

            using (var iter = m_mapLinks.GetEnumerator())
            {
                while (iter.MoveNext())
                {
                    dictTraced.Add(iter.Current.Key, iter.Current.Value.Traced);
                }
            }

            return dictTraced;
        }

        #region McEnhancedCustom implementation

        public override void OnDraw(GeometryBuilder Builder)
        {
            Builder.Clear();

            Builder.Is3d = true;
            Builder.LineType = LineTypes.ByObject;
            Builder.LineWidth = LineWeights.ByObject;

            // Traced links are drawn in the highlight colour and all others in the object colour.
            foreach (var item in m_mapLinks.Values)
            {
                if (item.Traced)
                {
                    Builder.Color =Main.ColorHL;
                }
                else
                {
                    Builder.Color =Colors.ByObject;
                }

                Builder.DrawLine(item.posFrom, item.posTo);
            }
        }

        public override void OnTransform(Matrix3d tfm)
        {
            if (!TryModify())
            {
                return;
            }

            // This changes the stored points in place; that works only if TransformBy changes its
            // receiver, since Point3d is a struct reached through a class field.
            foreach (var item in m_mapLinks.Values)
            {
                item.posFrom.TransformBy(tfm);
                item.posTo.TransformBy(tfm);
            }
        }

        public override hresult OnEdit(Point3d pnt, McEntity.EditFlags lInsertType)
        {
            // Режим таблицы подбора прибора
            if (Main.IsConnectorsTableFormVisible)
            {
                return hresult.s_False;
            }

            // Проверяем спроектированность проекта, который владеет данным объектом
            var netId = McProjectLevelManager.GetNetworkProperty(
                DbEntity, "NetNetId");

            if (null == netId || !(netId is int))
            {
                // Ошибка получения ИД сети
                return hresult.s_False;
            }

            // The network property arrives as a boxed int and is cast to uint, so negative values
            // wrap.
            uint NetworkId = (uint)(int)netId;
            uint activeNetId = Main.NetSwitcher.ActiveManager.NetId;

            // Если объект принадлежит неактивной сети, то необходимо переключиться
            // на сеть владельца данного объекта
            if (NetworkId != activeNetId)
            {
                // Получаем проект, которому принадлежит объект
                var activeProject = McProjectLevelManager.GetEntityProject(DbEntity);

                if (null == activeProject)
                {
                    return hresult.s_False;
                }

                // The owner's network is made active and the tab is rebuilt before the table
                // opens, so the table shows that network.
                Main.NetSwitcher.ReadActiveProjectNetworks(McNetSwitcher.ReadNetworkModes.Command);
                Main.NetSwitcher.ActivateNetwork(activeProject.ID, NetworkId);
                Main.NetTab.RebuildTab();
            }

            // Показываем таблицу
            ConnectorsTableForm frmTable = new ConnectorsTableForm();

            frmTable.Show(System.Windows.Forms.Control.FromHandle(McContext.MainWindow().Handle)); // Mono shows a form only over a window of its own

            // The flag is set here and not cleared in this method; until other code resets it,
            // every later OnEdit returns S_FALSE.
            Main.IsConnectorsTableFormVisible = true;

            return hresult.s_Ok;
        }

        #endregion
    }

    #endregion
}
