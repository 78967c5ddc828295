/*
 * Holds a room's finish coverings as GarnitureInfo items and subscribes to each item's
 * PropertyChanged when it is inserted or replaced, so one item's change can update its siblings. A
 * change named OtherWallAreas makes every wall-area item recalculate. Openings and
 * ReAllocateOpenings rewrite the element_type of opening entries whose loop_idx resolves to a
 * matching wall group, then recalculate the items that changed. Removing or clearing items outside
 * Dispose also unsubscribes them and detaches each item's property nodes from their parent XML
 * nodes. Dispose sets a flag first, so its final Clear skips that detaching and only releases the
 * items.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Xml;

using Pelvira.Architecture;

namespace Pelvira.Architecture.Controls {
    /// <summary>
    /// Класс описывающий список финишных покрытий комнаты
    /// </summary>
    internal class GarnitureCollection : Collection<GarnitureInfo>, IDisposable {

        #region IDisposable Members
        /// <summary>
        /// Set by Dispose before clearing; while it is true, RemoveItem and ClearItems leave the
        /// items' XML nodes attached and their handlers subscribed.
        /// </summary>
        private bool m_bFinsh = false;
        /// <summary>
        /// Освободить ресурсы
        /// </summary>
        public void Dispose() {
            // Must come before Clear below, otherwise ClearItems would delete every item's XML
            // nodes from the document while disposing.
            m_bFinsh = true;
            foreach (GarnitureInfo info in this) {
                info.Dispose();
            }
            this.Clear();
        }
        #endregion

        #region Collection Overridings
        /// <summary>
        /// Вставить новый элемент
        /// </summary>
        /// <param name="index">Позиция в списке</param>
        /// <param name="newItem">Вновь создаваемый элемент</param>
        protected override void InsertItem(int index, GarnitureInfo newItem) {
            // Each added item reports back to this collection, so a change in one covering can
            // trigger recalculation of the others.
            newItem.PropertyChanged += OnPropertyChangedEventHandler;
            base.InsertItem(index, newItem);
        }

        /// <summary>
        /// Заменить элемент списка другим
        /// </summary>
        /// <param name="index">Позиция элемента</param>
        /// <param name="newItem"></param>
        protected override void SetItem(int index, GarnitureInfo newItem) {
            newItem.PropertyChanged += OnPropertyChangedEventHandler;
            base.SetItem(index, newItem);
        }
        /// <summary>
        /// Удалить элемент
        /// </summary>
        /// <param name="index">Индекс элемента в списке</param>
        protected override void RemoveItem(int index) {
            if (!m_bFinsh) {
                GarnitureInfo info = this.Items[index];
                info.PropertyChanged -= OnPropertyChangedEventHandler;
                // Removing an item also removes the XML node of each of its property sources from
                // that node's parent, so the covering leaves the stored data and not just the
                // list.
                info.props.ForEach(src => {
                    XmlNode node = src.Node.ParentNode;
                    node.RemoveChild(src.Node);
                });
            }
            base.RemoveItem(index);
        }
        /// <summary>
        /// Удалить все элементы из коллекции
        /// </summary>
        protected override void ClearItems() {
            if (!m_bFinsh) {
                foreach (GarnitureInfo info in this.Items) {
                    info.PropertyChanged -= OnPropertyChangedEventHandler;
                    info.props.ForEach(src => {
                        XmlNode node = src.Node.ParentNode;
                        node.RemoveChild(src.Node);
                    });
                }
            }
            base.ClearItems();
        }
        #endregion

        /// <summary>
        /// Обработчик события пересчета свойств объекта
        /// </summary>
        /// <param name="sender">Сохраняемое значение</param> 
        /// <param name="e">Данные моб объектах</param>
        public void OnPropertyChangedEventHandler(object sender, PropertyChangedEventArgs e) {
            // A change in wall areas can affect the other wall-area coverings, so each item with
            // IsWallArea runs RecalculateAndNotify.
            if (e.PropertyName == "OtherWallAreas") {
                foreach (GarnitureInfo g in this) {
                    if (g.IsWallArea) {
                        g.RecalculateAndNotify();
                    }
                }
            }
            else if(e.PropertyName == "Openings") {
                // Here the sender is the covering whose assignment changed; a sender of any other
                // type ends the handling.
                GarnitureInfo info = sender as GarnitureInfo;
                if (info != null) {
                    foreach (GarnitureInfo g in this) {
                        if (g.IsOpening) {
                            bool changed = false;
                            for (int i = 0; i < g.props.Count; i++) {
                                // loop_idx holds a LoopIndex in text form such as 0:1:3; entries
                                // with an empty value are skipped.
                                string loopidx = Util.ObjectToString(
                                    g.props[i].ObjectProperties.GetValueEx("loop_idx", string.Empty));
                                if (!Util.IsEmpty(loopidx)) {
                                    // g.objects and g.props are read with the same index i, so the
                                    // i-th property set is paired with the i-th object, and that
                                    // object's wall groups resolve the segment.
                                    string wallGroup = g.objects[i].WallGroups.GetGroupName(new LoopIndex(loopidx));
                                    // An opening on the wall group the sender covers takes the
                                    // sender's element type. One on the main group takes the type
                                    // of the main wall-area covering, or an empty string when no
                                    // such covering is found.
                                    if (info.GetWallGroupName(info.CalculateBy) == wallGroup) {
                                        g.props[i].ObjectProperties["element_type"] = info.ElementType;
                                        changed = true;
                                    }
                                    else if(wallGroup == RoomDialogResources.GarnitureCtl_MainWallGroup) {
                                        g.props[i].ObjectProperties["element_type"] = GetElementTypeByWallGroup(wallGroup);
                                        changed = true;
                                    }
                                }
                            }
                            if (changed) {
                                g.RecalculateAndNotify();
                            }
                        }
                    }
                }
            }
            else if (e.PropertyName == "ReAllocateOpenings") {
                // For this change the sender is the wall group name itself, not a covering.
                string wallGroup = sender as string;
                foreach (GarnitureInfo g in this) {
                    if (g.IsOpening) {
                        bool changed = false;
                        for (int i = 0; i < g.props.Count; i++) {
                            string loopidx = Util.ObjectToString(
                                g.props[i].ObjectProperties.GetValueEx("loop_idx", string.Empty));
                            if (!Util.IsEmpty(loopidx)) {
                                string openWg = g.objects[i].WallGroups.GetGroupName(new LoopIndex(loopidx));
                                // Openings on that group, and any on the main group, get the
                                // element type of the wall-area covering now assigned to their own
                                // group.
                                if (wallGroup == openWg) {
                                    g.props[i].ObjectProperties["element_type"] = GetElementTypeByWallGroup(openWg);
                                    changed = true;
                                }
                                else if(openWg == RoomDialogResources.GarnitureCtl_MainWallGroup) {
                                    g.props[i].ObjectProperties["element_type"] = GetElementTypeByWallGroup(openWg);
                                    changed = true;
                                }
                            }
                        }
                        if (changed) {
                            g.RecalculateAndNotify();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Вернуть точно соотвествующий стене тип покрытия
        /// </summary>
        /// <param name="wallGroup">Тип покрытия</param>
        /// <returns>ID покрытия</returns>
        private string GetElementTypeByWallGroup(string wallGroup) {
            // Returns the element type of the first wall-area covering in collection order whose
            // group equals wallGroup, or an empty string when no such covering exists.
            foreach (GarnitureInfo g in this) {
                if (g.IsWallArea && g.GetWallGroupName(g.CalculateBy) == wallGroup) {
                    return g.ElementType;
                }
            }
            return string.Empty;
        }
    }
}
