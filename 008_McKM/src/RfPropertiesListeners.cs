/*
 * Copies a property value set on one source object to a set of other property containers. SetValue
 * looks up the property by name on each registered listener, sets it, and calls Update on the
 * database entity of any McEntity listener whose set succeeded. AddListener rejects null, the
 * source itself and listeners already registered.
 */
using System.Collections.Generic;

namespace McKM
{
    using Pelvira;
    using Pelvira.DatabaseServices;

    /// <summary>
    /// Слушатели/ получатели изменений
    /// </summary>
    public class RfPropertiesListeners
    {
        readonly IMcDynamicProperties       m_source;
        /// <summary>
        /// A hash set means each listener is registered once, so a value is pushed to it at most
        /// once per call.
        /// </summary>
        readonly HashSet<IMcDynamicProperties>  m_listenersSet = new HashSet<IMcDynamicProperties>();
        public RfPropertiesListeners(IMcDynamicProperties source)
        {
            m_source = source;
        }

        /// <summary>
        /// Задать значение свойства слушателям
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        public void SetValue(string name, object value)
        {
            foreach (var listener in m_listenersSet)
            {
                if (listener == null)
                    continue;

                // Listeners that have no property of this name are skipped without error.
                var prop = listener.GetProperty(name);
                if (prop == null)
                    continue;

                //Проставляем через сеттер
                if (prop.SetValue(value))
                {
                    // Обновляем объект
                    if(listener is McEntity entity)
                        entity.DbEntity.Update();
                }
            }
        }

        /// <summary>
        /// Добавить нового слушателя
        /// </summary>
        /// <param name="listener">источник для наследования</param>
        public bool AddListener(IMcDynamicProperties listener)
        {
            if (listener == null) 
                return false;

            // Refused so that a value set on the source is never written back to the source.
            if (listener == m_source)
            {
                KmUtil.DbgWarnMsg("Listener can't be owner!");
                return false;
            }

            // Returns false when this listener is already registered.
            return m_listenersSet.Add(listener);
        }

        /// <summary>
        /// Убрать всех слушателей
        /// </summary>
        public void ClearListeners()
        {
            m_listenersSet.Clear();
        }
    }
}
