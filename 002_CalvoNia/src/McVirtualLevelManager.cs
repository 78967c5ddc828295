using Pelvira;
using Pelvira.DataServices;

namespace CalvoNia
{
    //========================================================================================
    /// <summary>Класс базового реализатора функций уровня виртуальных объектов.
    /// 
    /// McVirtualLevelManager позволяет читать, удалять и модифицировать виртуальные сетевые
    /// объекты (McVirtual....). Не позволяет создавать эти объекты в чертеже. 
    /// 
    /// </summary>
    public class McVirtualLevelManager
    {
        //========================================================================================
        /// <summary>Хранит ссылку на верхний менеджер, откуда в Init() получает экземпляр
        /// объекта проекта проектировщика. Без проекта McVirtualLevelManager работать не может.</summary>
        protected McTopManager m_TopMgr;

        //========================================================================================
        /// <summary>Хранит ссылку на верхний менеджер, откуда в Init() получает экземпляр
        /// объекта проекта проектировщика. Без проекта McVirtualLevelManager работать не может.</summary>
        public McTopManager TopMgr { get { return m_TopMgr; } }

        //========================================================================================
        /// <summary>Конструктор по верхнему менеджеру проекта проектировщика.</summary>
        public McVirtualLevelManager(McTopManager TopMgr)
        {
            // The top manager may be null; IsReady and Init then return false.
            m_TopMgr = TopMgr;
        }

        //==========================================================================================
        /// <summary>Проверяет, проинициализирован ли верхний менеджер</summary>
        public virtual bool IsReady()
        {
            // The manager is ready only when it has a top manager and that top manager reports
            // ready.
            if (m_TopMgr == null) return false;
            if (!m_TopMgr.IsReady()) return false;

            return true;
        }

        //==========================================================================================
        /// <summary>Вернет false, если не прошла инициализация -- можно еще попытаться что-то сделать.</summary>
        public virtual bool Init()
        {
            // Initialisation goes through the top manager; without one there is nothing to
            // initialise.
            if (m_TopMgr == null) return false;
            if (!m_TopMgr.Init()) return false;

            return true;
        }

        //========================================================================================
        /// <summary>Проверяем готовность и пробуем инициализировать, если не все хорошо</summary>
        /// <returns>Возвращает true, если менеджер удалось привести к готовности</returns>
        public virtual bool TryReady()
        {
            //  Если менеджер готов с первого раза, то выходим
            if (IsReady()) return true;

            //  Если менеджер не готов, пробуем привести его к готовности
            Init();

            return IsReady();
        }
    }

    //========================================================================================
    /// <summary>Класс базового реализатора функций уровня физических сетевых объектов.
    /// 
    /// McDeviceLevelManager позволяет читать, модифицировать и удалять физические сетевые
    /// объекты: DynProps. Не позволяет создавать эти объекты в чертеже. 
    /// 
    /// McDeviceLevelManager не получает свои объекты непосредственно из чертежа. Для получения
    /// объектов у нижнего уровня нужно запросить готовый список объектов.
    /// 
    /// </summary>
    public class McDeviceLevelManager : McVirtualLevelManager
    {
        //========================================================================================
        /// <summary>Конструктор по верхнему менеджеру проекта проектировщика.</summary>
        public McDeviceLevelManager(McTopManager TopMgr)
            : base(TopMgr)
        {
        }

        //==========================================================================================
        /// <summary>Проверяет, проинициализирован ли верхний менеджер</summary>
        public override bool IsReady()
        {
            // The device level adds no checks of its own, so readiness is exactly that of the
            // virtual level.
            if (!base.IsReady()) return false;
            return true;
        }

        //==========================================================================================
        /// <summary>Вернет false, если не прошла инициализация -- можно еще попытаться что-то сделать.</summary>
        public override bool Init()
        {
            // Initialisation is delegated to the base, so it succeeds only when the top manager
            // initialises.
            if (!base.Init()) return false;
            return true;
        }
    }

}
