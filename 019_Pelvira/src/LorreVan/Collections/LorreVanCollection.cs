/*
 * Base for live views of a model object's children: every read refreshes the list from the owner
 * before it answers. Update fetches the owner's current children of the item type. Where a child
 * has the same IfcId as an item already held, it keeps the held wrapper, so callers get the same
 * object across reads. The enumerator, the int indexer and IndexOf all go through Update, and
 * subclasses can override Update to find items another way.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Xbim.Common;

namespace LorreVan.Collections
{
    public class LorreVanCollection<TItem, TOwner> : IEnumerable<TItem>
        where TItem : BaseObject
        where TOwner : BaseObject
    {
        #region Owner

        public TOwner Owner { get; private set; }
        #endregion Owner

        #region construction
        internal LorreVanCollection(TOwner owner)
        {
            Owner = owner;
        }
        #endregion construction

        #region Enumerable pattern

        /// <summary>
        /// Перечислитель, для перебора всех вложенных объектов
        /// </summary>
        /// <returns>Перечислитель</returns>
        public IEnumerator<TItem> GetEnumerator()
        {
            // Update assigns a new list instead of changing the old one, so an enumerator already
            // handed out keeps walking its own snapshot.
            Update();
            return _Items.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        /// <summary>
        /// Получить объект по индексу
        /// </summary>
        public TItem this[int index] { get { Update(); return _Items[index]; } }

        #endregion Enumerable pattern

        #region internal
        internal IList<TItem> _Items;

        internal virtual void Update()
        {
            // Children no longer under the owner drop out, and new ones appear in Children order.
            var allSites = Owner.Children<TItem>(false).ToList();

            // Проверить актуальность объектов, которые уже загружены в коллекцию
            if (_Items != null)
            {
                for (int i = 0; i < allSites.Count; i++)
                {
                    int idx;
                    // Runs while _Items still holds the previous list, so it searches the old
                    // items. Example: old [A id 5, B id 7] with children now ids 7 and 9 gives [B,
                    // fresh wrapper for 9].
                    if ((idx = IndexOf(allSites[i].IfcId)) >= 0)
                    {
                        allSites[i] = _Items[idx];
                    }
                }
            }
            _Items = allSites;
        }
        #endregion

        #region public methods
        /// <summary>
        /// Возвращает позицию первого вхождения элемента IList в пределах всей IList.
        /// </summary>
        /// <param name="item">Элемент</param>
        /// <returns>Индекс элемента или -1</returns>
        public int IndexOf(TItem item)
        {
            Update();
            // Uses the list's IndexOf, so the match follows TItem's Equals; returns -1 when the
            // item is absent.
            return _Items.IndexOf(item);
        }

        /// <summary>
        /// Linear scan that returns the first match, or -1 if there is none.
        /// </summary>
        private int IndexOf(int IfcId)
        {
            for (int i = 0; i < _Items.Count; i++)
            {
                if (_Items[i].IfcId == IfcId)
                {
                    return i;
                }
            }
            return -1;
        }
        #endregion public methods
    }
}
