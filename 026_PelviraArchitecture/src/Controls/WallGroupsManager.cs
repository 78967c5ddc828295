/*
 * Keeps named groups of room wall segments, each a list of LoopIndex values, and stores them as
 * wallgroup child elements of an XML node. A segment that no named group lists belongs implicitly
 * to the main wall group, which is never stored. The constructor loads the groups, then
 * RebuildContour offsets the room's loops by the thickness of each group's wall-area covering and
 * caches the result. If the segment-count signature saved in the node no longer matches the
 * rebuilt contours, the stored groups are discarded. Editing methods set a changed flag that Save
 * checks, and perimeters and areas are measured on the cached contours.
 */
using System;
using System.Linq;

using System.Xml;
using System.Collections.Generic;
using System.Text;

using Pelvira.Architecture;

using Pelvira.Geometry;

using Pelvira.Symbols;

namespace Pelvira.Architecture.Controls {
    /// <summary>
    /// Класс управляющий разметкой стен на группы для задания конечного покрытия стен
    /// </summary>
    internal class WallGroupsManager : IDisposable {

        /// <summary>
        /// Тип события, который создается при изменении группы стен
        /// </summary>
        /// <param name="sender">Класс, который создает событе</param>
        public delegate void WallGroupChangedEvent(WallGroupsManager sender, bool geometry);
        
        /// <summary>
        /// Создание события об изменении группы стен
        /// </summary>
        public WallGroupChangedEvent WallGroupsChanged;

        /// <summary>
        /// Maps a group name to its segments; Add and Rename refuse to create the main wall group
        /// as a key.
        /// </summary>
        private Dictionary<string, List<LoopIndex>> m_groups = new Dictionary<string, List<LoopIndex>>();

        private XmlElement m_node;
        private ObjectInfo m_owner;
        /// <summary>
        /// Set by the editing methods; Save writes XML only while it is true and clears it
        /// afterwards.
        /// </summary>
        private bool m_changed;
        /// <summary>
        /// Offset contours built by RebuildContour; null until a room with loops is found, in which
        /// case Save writes nothing and segment lookups yield 0 or null.
        /// </summary>
        private List<Pelvira.Symbols.LocationLoops> m_loops;
        /// <summary>
        /// Room drawing scale: thicknesses are divided by it before offsetting, and lengths and
        /// areas are multiplied by it when measured.
        /// </summary>
        private double m_dimScale = 1;

        /// <summary>
        /// Класс управляющий разметкой стен на группы для задания конечного покрытия стен
        /// </summary>
        /// <param name="node">Xml узел для хранения свойств в XData объекта</param>
        /// <param name="owner">Класс, представляющий Mc-объект Комната</param>
        public WallGroupsManager(XmlNode node, ObjectInfo owner) {
            this.m_node = (XmlElement)node;
            // Signature written by the last Save, compared with the rebuilt contours below.
            string segment_count_index = this.m_node.GetAttribute("segment_count");
            XmlNodeList nodes = this.m_node.SelectNodes("wallgroup");
            foreach(XmlElement el in nodes) {
                List<LoopIndex> indexes = new List<LoopIndex>();
                string values = el.GetAttribute("value");
                // The value attribute is a ';'-separated list of loop:contour:segment entries,
                // such as 0:0:2;0:1:0. The trailing ';' that Save writes leaves an empty part, and
                // that part is dropped.
                string[] parts = values.Split(new [] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string part in parts) {
                    indexes.Add(new LoopIndex(part));
                }
                this.m_groups.Add(el.GetAttribute("name"), indexes);
            }
            this.m_owner = owner;
            // RebuildContour reads m_owner, so the owner must be set first.
            RebuildContour();

            // If the segment counts changed since the groups were saved, their indexes may point
            // at different walls, so the node and all groups are cleared. A missing attribute
            // reads as an empty string and matches only when no contours were built.
            if (segment_count_index != GetIntegralSegmentsCountIndex()) {
                m_node.RemoveAll();
                m_groups.Clear();
            }
        }
        /// <summary>
        /// Вычиcлить количество сегментов Complex-контура
        /// </summary>
        /// <returns></returns>
        private string GetIntegralSegmentsCountIndex() {
            // Builds the signature: the loop count, then for each loop its contour count and each
            // contour's segment count, separated by colons. Example: two loops, the first with an
            // 8-segment outer contour and one 4-segment hole, the second with a 6-segment outer
            // contour, give 2:2:8:4:1:6.
            if (m_loops == null) {
                return string.Empty;
            }
            string result = Convert.ToString(m_loops.Count);
            int count;
            foreach (LocationLoops ll in m_loops) {
                count = 1;
                if (ll.Internal != null) {
                    count += ll.Internal.Count;
                }
                result += ":" + count.ToString();
                result += string.Format(":{0}", ll.External.Segments.Count);
                if (ll.Internal != null) {
                    foreach (Polyline3d intLine in ll.Internal) {
                        result += string.Format(":{0}", intLine.Segments.Count);
                    }
                }
            }
            return result;
        }
        #region IDisposable Members
        /// <summary>
        /// Освободить ресурсы
        /// </summary>
        public void Dispose() {
            this.m_owner = null;
            this.m_node = null;
        }
        #endregion

        /// <summary>
        /// Перестроить внешнему и внутреннему контурам Комнаты
        /// </summary>
        public void RebuildContour() {
            // Only an McRoom source with at least one loop is rebuilt; otherwise m_loops keeps
            // what it held before.
            McRoom room = m_owner.source.Cast<McRoom>();
            if (room != null && room.Loops.Count > 0) {
                m_dimScale = room.DbEntity.DScale;
                m_loops = new List<LocationLoops>();
                Dictionary<LoopIndex, double> walls = new Dictionary<LoopIndex, double>();
                double basic_offset = 0;
                // The main wall group's covering thickness becomes the default offset for every
                // segment, and coverings of named groups override it per segment. When several
                // coverings name the same group, the last one wins.
                foreach (GarnitureInfo g in m_owner.GetGarnitures()) {
                    if (g.IsWallArea) {
                        string group_name = g.GetWallGroupName(g.CalculateBy);
                        if (group_name == RoomDialogResources.GarnitureCtl_MainWallGroup) {
                            basic_offset = Util.ToDoubleEx(g.Thickness, 0) / m_dimScale;
                        }
                        else {
                            List<LoopIndex> indexes = GetIndexes(group_name);
                            if (indexes != null) {
                                foreach (LoopIndex idx in indexes) {
                                    walls[idx] = Util.ToDoubleEx(g.Thickness, 0) / m_dimScale;
                                }
                            }
                        }
                    }
                }
                for (int i = 0; i < room.Loops.Count; i++) {
                    Polyline3d.PolylineOffsetData data = new Polyline3d.PolylineOffsetData();
                    data.Distance = basic_offset;
                    foreach (KeyValuePair<LoopIndex, double> pair in walls) {
                        // Contour index 0 is the outer contour, so only the overrides for loop i's
                        // outer contour apply to this offset.
                        if (pair.Key.LoopIdx == i && pair.Key.ContourIndex == 0) {
                            data.IndexesToDistances[pair.Key.SegmentIndex] = pair.Value;
                        }
                    }
                    Polyline3d pline = room.Loops[i].External;
                    if (pline != null) {
                        LocationLoops ll = new LocationLoops();

                        Vector3d dir;
                        BoundBlock bb = pline.boundBlock();
                        // The tolerance scales with contour size: a bounding diagonal of 10 000
                        // gives 0.01.
                        double tolerance = bb.Diagonal.Length;
                        data.Tolerance = new Tolerance(tolerance * 1e-6, 1e-8);
                        // The normal is flipped for a clockwise outer contour, while inner
                        // contours below use the opposite choice, so holes are offset the other
                        // way relative to their winding.
                        if (pline.IsClockWise(out dir)) {
                            data.Normal = -dir;
                        }
                        else {
                            data.Normal = dir;
                        }
                        // Only the first offset result is kept; when the offset fails or yields
                        // nothing, External stays null and the loop is left out below.
                        if (pline.GetTrimmedOffset(data)) {
                            if (data.Result.Count > 0) {
                                ll.External = data.Result[0];
                            }
                        }

                        if (room.Loops[i].Internal != null) {
                            List<Polyline3d> list = new List<Polyline3d>();
                            for (int j = 0; j < room.Loops[i].Internal.Count; j++) {
                                data = new Polyline3d.PolylineOffsetData();
                                data.Distance = basic_offset;
                                foreach (KeyValuePair<LoopIndex, double> pair in walls) {
                                    // Inner contour j is addressed as contour index j+1.
                                    if (pair.Key.LoopIdx == i && pair.Key.ContourIndex == j + 1) {
                                        data.IndexesToDistances[pair.Key.SegmentIndex] = pair.Value;
                                    }
                                }
                                bb = room.Loops[i].Internal[j].boundBlock();
                                tolerance = bb.Diagonal.Length;
                                data.Tolerance = new Tolerance(tolerance * 1e-6, 1e-8);
                                pline = room.Loops[i].Internal[j];
                                if (pline.IsClockWise(out dir)) {
                                    data.Normal = dir;
                                }
                                else {
                                    data.Normal = -dir;
                                }
                                // Inner contours whose offset fails or yields nothing are not
                                // added to the list.
                                if (pline.GetTrimmedOffset(data)) {
                                    if (data.Result.Count > 0) {
                                        list.Add(data.Result[0]);
                                    }
                                }
                            }
                            ll.Internal = list;
                        }
                        // Loops without an outer result are dropped, so positions in m_loops
                        // follow room.Loops only while every outer offset succeeds.
                        if (ll.External != null) {
                            this.m_loops.Add(ll);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Получить список имеющихся группы
        /// </summary>
        public List<string> WallGroups {
            // The main wall group is always listed first, followed by the named groups.
            get {
                List<string> result = new List<string>();
                result.Add(RoomDialogResources.GarnitureCtl_MainWallGroup);
                result.AddRange(this.m_groups.Keys);
                return result;
            }
        }

        /// <summary>
        /// Добавить группу
        /// </summary>
        /// <param name="name">Имя добавляемой группы</param>
        public void Add(string name) {
            // The implicit main group, empty names and existing names are ignored. Only a real
            // addition marks a change and raises WallGroupsChanged with geometry false.
            if(name == RoomDialogResources.GarnitureCtl_MainWallGroup) {
                return;
            }
            if (Util.IsEmpty(name)) {
                return;
            }
            if (this.m_groups.ContainsKey(name)) {
                return;
            }
            this.m_groups.Add(name, new List<LoopIndex>());
            this.m_changed = true;
            NotifyChanged(false);
        }
        /// <summary>
        /// Переименовать группу
        /// </summary>
        /// <param name="name">Новое имя группы</param>
        /// <param name="oldName">Старое имя группы</param>
        /// <returns>Признак успешного переименования</returns>
        public bool Rename(string name, string oldName){
            if(name == RoomDialogResources.GarnitureCtl_MainWallGroup) {
                return false;
            }
            if (Util.IsEmpty(name)) {
                return false;
            }
            if (this.m_groups.ContainsKey(name)) {
                return false;
            }
            if (!this.m_groups.ContainsKey(oldName)) {
                return false;
            }
            // The same segment list moves to the new key; unlike Add and Remove, no change event
            // is raised.
            this.m_groups.Add(name, this.m_groups[oldName]);
            this.m_groups.Remove(oldName);
            this.m_changed = true;
            return true;
        }
        /// <summary>
        /// Удалить группу
        /// </summary>
        /// <param name="name"></param>
        public void Remove(string name) {
            if (Util.IsEmpty(name)) {
                return;
            }
            if (name == RoomDialogResources.GarnitureCtl_MainWallGroup) {
                return;
            }
            // Segments of the removed group fall back to the main group, because main membership
            // means absence from every named group. Removing an unknown name still marks a change
            // and raises the event.
            this.m_groups.Remove(name);
            this.m_changed = true;
            NotifyChanged(false);
        }
        /// <summary>
        /// Обработать событие в PropertyGrid для данной группы
        /// </summary>
        /// <param name="currentSegment"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public bool OnSegmentClick(string currentSegment, LoopIndex index) {
            // Toggles a segment for the selected group. Clicking a segment already in the selected
            // named group takes it out, returning it to the main group; otherwise the segment
            // leaves whichever group held it and joins the selected one. Returns false only when
            // the main group is selected and the segment is already in it.
            if (!this.m_groups.ContainsKey(currentSegment)) {
                Add(currentSegment);
            }
            if (Contains(currentSegment, index)) {
                if (currentSegment != RoomDialogResources.GarnitureCtl_MainWallGroup) {
                    this.m_groups[currentSegment].Remove(index);
                    this.m_changed = true;
                    return true;
                }
                return false;
            }
            foreach (List<LoopIndex> indexes in this.m_groups.Values) {
                // This method keeps each segment in at most one named group, so removal stops at
                // the first list that held it.
                if (indexes.Remove(index)) {
                    this.m_changed = true;
                    break;
                }
            }
            if (currentSegment != RoomDialogResources.GarnitureCtl_MainWallGroup) {
                this.m_groups[currentSegment].Add(index);
                this.m_changed = true;
            }
            return true;
        }
        /// <summary>
        /// Проверить, входит ли сегмент в группу
        /// </summary>
        /// <param name="currentSegment"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public bool Contains(string currentSegment, LoopIndex index) {
            if (Util.IsEmpty(currentSegment)) {
                return false;
            }
            // Membership in the main group is derived: a segment is in it exactly when no named
            // group lists it.
            if (currentSegment == RoomDialogResources.GarnitureCtl_MainWallGroup) {
                foreach (List<LoopIndex> indexes in this.m_groups.Values) {
                    if (indexes.Contains(index)) {
                        return false;
                    }
                }
                return true;
            }
            if (!this.m_groups.ContainsKey(currentSegment)) {
                return false;
            }
            return this.m_groups[currentSegment].Contains(index);
        }
        /// <summary>
        /// Получить имя группы по номеру индекса
        /// </summary>
        /// <param name="index">Индекс группы</param>
        /// <returns></returns>
        public string GetGroupName(LoopIndex index) {
            // Returns the first named group that lists the index; unlisted indexes, including ones
            // outside the contours, report the main group.
            foreach (KeyValuePair<string, List<LoopIndex>> pair in m_groups) {
                if (pair.Value.Contains(index)) {
                    return pair.Key;
                }
            }
            return RoomDialogResources.GarnitureCtl_MainWallGroup;
        }
        /// <summary>
        /// Сохранить данные из диалога в XML
        /// </summary>
        public void Save() {
            // Without edits or without built contours nothing is written, yet the flag is still
            // cleared. Otherwise the whole node is rewritten with a fresh signature, so the next
            // load can detect changed segment counts.
            if (m_changed && this.Contours != null) {
                this.m_node.RemoveAll();
                this.m_node.SetAttribute("segment_count", GetIntegralSegmentsCountIndex());
                foreach (KeyValuePair<string, List<LoopIndex>> kvp in m_groups) {
                    XmlElement el = this.m_node.OwnerDocument.CreateElement("wallgroup");
                    el.SetAttribute("name", kvp.Key);
                    StringBuilder values = new StringBuilder();
                    foreach (LoopIndex idx in kvp.Value) {
                        // Each index is written as loop:contour:segment followed by ';', the form
                        // the constructor splits.
                        values.Append(idx.ToString());
                        values.Append(";");
                    }
                    el.SetAttribute("value", values.ToString());
                    this.m_node.AppendChild(el);
                }
            }
            m_changed = false;
        }
        /// <summary>
        /// Получить полученное и проанализированное ранее петлю (контур) Комнаты (Complex-объекта)
        /// </summary>
        public List<LocationLoops> Contours {
            get {
                return m_loops;
            }
        }
        /// <summary>
        /// Получить индекс по заданному имени группы
        /// </summary>
        /// <param name="groupName">Имя группы</param>
        /// <returns></returns>
        public List<LoopIndex> GetIndexes(string groupName) {
            if (m_groups.ContainsKey(groupName)) {
                return m_groups[groupName];
            }
            return null;
        }
        /// <summary>
        /// Метод получения всех индексов контура
        /// </summary>
        /// <returns></returns>
        public List<LoopIndex> GetAllIndexes() {
            // Lists every segment of the cached contours, numbering the outer contour 0 and inner
            // ones 1, 2 and so on, as RebuildContour does. Example: a loop with a 4-segment outer
            // contour and a 3-segment hole gives 0:0:0 to 0:0:3, then 0:1:0 to 0:1:2.
            List<LoopIndex> result = new List<LoopIndex>();
            if (m_loops != null) {
                for (int i = 0; i < m_loops.Count; i++) {
                    if (m_loops[i].External != null) {
                        int count = m_loops[i].External.Segments.Count;
                        for (int j = 0; j < count; j++) {
                            result.Add(new LoopIndex(i, 0, j));
                        }
                        if (m_loops[i].Internal != null) {
                            for (int k = 0; k < m_loops[i].Internal.Count; k++) {
                                count = m_loops[i].Internal[k].Segments.Count;
                                for (int j = 0; j < count; j++) {
                                    result.Add(new LoopIndex(i, k + 1, j));
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Метод получения Перимметра стен
        /// </summary>
        /// <param name="groupName"></param>
        /// <returns></returns>
        public double GetPerimeter(string groupName) {
            List<LoopIndex> indexes = null;
            // The main group's perimeter covers all segments except those listed in named groups.
            if (groupName == RoomDialogResources.GarnitureCtl_MainWallGroup) {
                indexes = GetAllIndexes();
                foreach (List<LoopIndex> i in m_groups.Values) {
                    foreach (LoopIndex ind in i) {
                        indexes.Remove(ind);
                    }
                }
            }
            else if(m_groups.ContainsKey(groupName)){
                indexes = m_groups[groupName];
            }
            if (indexes != null) {
                double length = 0;
                foreach (LoopIndex idx in indexes) {
                    // Indexes that no longer resolve add 0 instead of failing.
                    length += GetSegmentLength(idx);
                }
                // Example: segment lengths summing to 5000 at scale 1 give 5000 mm, returned as 5
                // m.
                length *= this.m_dimScale;
                length *= 0.001; // mm -> m
                return length;
            }
            return 0;
        }
        /// <summary>
        /// Метод получения длины стены
        /// </summary>
        /// <param name="idx">Индекс группы длиний стен</param>
        /// <returns></returns>
        private double GetSegmentLength(LoopIndex idx) {
            // Any lookup error, such as an index past the rebuilt contours or contours not yet
            // built, is swallowed, and the length counts as 0.
            try {
                if (idx.ContourIndex == 0) {
                    return m_loops[idx.LoopIdx].External.Segments.GetSegmentLenght(idx.SegmentIndex);
                }
                if (m_loops[idx.LoopIdx].Internal != null) {
                    return m_loops[idx.LoopIdx].Internal[idx.ContourIndex - 1].Segments.GetSegmentLenght(idx.SegmentIndex);
                }
            }
            catch (Exception) {}
            return 0;
        }

        /// <summary>
        /// Метод, получающий сегмент стены по заданному индексу
        /// </summary>
        /// <param name="idx">Индекс группы сегментов стен</param>
        /// <returns></returns>
        public EntityGeometry GetSegment(LoopIndex idx) {
            // Uses the same lookup as GetSegmentLength, but wraps the segment in a new
            // EntityGeometry, or returns null when it cannot be resolved.
            try {
                if (idx.ContourIndex == 0) {
                    return new EntityGeometry(m_loops[idx.LoopIdx].External.Segments[idx.SegmentIndex]);
                }
                if (m_loops[idx.LoopIdx].Internal != null) {
                    return new EntityGeometry(m_loops[idx.LoopIdx].Internal[idx.ContourIndex - 1].Segments[idx.SegmentIndex]);
                }
            }
            catch (Exception) { }
            return null;
        }
        /// <summary>
        /// Метод получения Площади контура в м^2
        /// </summary>
        /// <returns></returns>
        public double GetArea() {
            // With contours, their areas are summed and scaled by the squared drawing scale and
            // 1e-6 (mm² to m²); for example 12 000 000 at scale 1 gives 12 m². Without contours,
            // the room's stored mc_area property is returned unchanged.
            if (m_loops != null) {
                double result = 0;
                foreach (LocationLoops ll in m_loops) {
                    result += ll.GetArea();
                }
                result *= 1e-6 * m_dimScale * m_dimScale;
                return result;
            }
            if (m_owner != null) {
                return Convert.ToDouble(m_owner.source.ObjectProperties.GetValueEx("mc_area", 0));
            }
            return 0;
        }
        /// <summary>
        /// Метод создания события об изменении группы стен
        /// </summary>
        /// <param name="geometry"></param>
        protected void NotifyChanged(bool geometry) {
            // The delegate is copied to a local before the null check, so a handler removed in
            // between does not lead to a call through null.
            WallGroupChangedEvent h = this.WallGroupsChanged;
            if (h != null) {
                h(this, geometry);
            }
        }
    }
}
