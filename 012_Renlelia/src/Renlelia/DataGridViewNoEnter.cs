using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Pelvira.Architecture.Controls;

namespace Renlelia
{
    // Резко не любит клика по клавишам Enter
    // Покажем ему кулак
    public class DataGridViewNoEnter : DataGridView
    {
        /// <summary>
        /// Intercepts Enter before the grid handles it. The grid must sit inside a Form as its
        /// top-level control, because the cast below requires it. Setting DialogResult on a modal
        /// form closes that form with OK.
        /// </summary>
        protected override bool ProcessDataGridViewKey(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                ((Form)TopLevelControl).DialogResult = DialogResult.OK;
                // The base handler is skipped, so the grid's own Enter navigation does not run,
                // and false reports the key as not processed by the grid.
                return false;
            }

            // Every other key keeps the stock grid behaviour.
            return base.ProcessDataGridViewKey(e);
        }
    }

    // Преобразователь для автоматической расчитки полотен
    internal class GarnitureApertureUpdater : Pelvira.DataServices.IMgdDialog, Pelvira.DataServices.IMgdBaseDialog, IDisposable
    {
        #region implementation fields
        /// <summary>
        /// Replaced by every SetObjects call in both modes; SetParameter pairs these objects by
        /// position with the 'loopIndexes' list.
        /// </summary>
        private List<Pelvira.McObjectId> m_objects; // выделенные проёмы
        /// <summary>
        /// Built by ObjectInfo.CrossObjects from the loaded records and stays null until SetObjects
        /// runs with Operation 0.
        /// </summary>
        private GarnitureCollection m_garnitureElements; // ссылка на базу данных
        /// <summary>
        /// Set through the 'operation' parameter and read by SetObjects, so it has to be chosen
        /// before that call.
        /// </summary>
        private int Operation; // 0 - инициализация объектов, иначе - только запоминание выделения
        #endregion

        #region IDisposable Members
        public void Dispose()
        {
        }
        #endregion
        ~GarnitureApertureUpdater()
        {
            Dispose();
        }
        #region IMgdDialog Members

        public void SetUndoPoint(Pelvira.DatabaseServices.McUndoPoint UndoService)
        {
        }

        /// <summary>
        /// No window backs this dialog, so the handle is zero.
        /// </summary>
        public nint GetHandle()
        {
            return IntPtr.Zero;
        }

        /// <summary>
        /// With Operation 0 the earlier records are dropped and one ObjectInfo is created per
        /// object. Only records whose Init succeeds are kept, and the garniture collection is then
        /// rebuilt from them. With any other Operation value only the object list is replaced, and
        /// the loaded records and collection stay as they were.
        /// </summary>
        public bool SetObjects(List<Pelvira.McObjectId> objects)
        {
            if (Operation == 0)
            {
                m_objects = objects;
                m_objectInfoList.Clear();
                // A null list leaves the record list empty and reports failure, while the
                // garniture collection from an earlier call is kept.
                if (m_objects == null)
                {
                    return false;
                }
                foreach (Pelvira.McObjectId obj in m_objects)
                {
                    ObjectInfo info = new ObjectInfo();
                    if (info.Init(obj))
                    {
                        m_objectInfoList.Add(info);
                    }
                }

                // Records that failed Init take no part in the combined collection.
                m_garnitureElements = ObjectInfo.CrossObjects(m_objectInfoList);
            }
            else
            {
                m_objects = objects;
            }
            return true;
        }

        public bool OnEvent(int Event, object param1, object param2)
        {
            return false;
        }


        /// <summary>
        /// Recognises two names. 'operation' stores the mode. 'loopIndexes' expects a
        /// List&lt;string&gt; whose i-th entry is the LoopIndex text for the i-th object from
        /// SetObjects. That second branch needs a prior SetObjects with Operation 0, so that the
        /// garniture collection and the records exist. Every branch returns false.
        /// </summary>
        public bool SetParameter(string name, object val)
        {
            if (name == "operation")
            {
                // Convert.ToInt32 takes numbers or numeric strings, and a null value gives 0,
                // which selects initialisation mode.
                Operation = Convert.ToInt32(val);
            }
            else if (name == "loopIndexes")
            {
                // First drops every element made by an earlier pass: those calculated by
                // 'aperture' whose first property source carries an 'auto' value. Removing an item
                // from the collection also deletes its XML nodes, through
                // GarnitureCollection.RemoveItem.
                for (int i = 0; i < m_garnitureElements.Count; i++)
                {
                    if (m_garnitureElements[i].CalculateBy == "aperture" &&
                        m_garnitureElements[i].props[0].ObjectProperties["auto"] != null)
                    {
                        m_garnitureElements.RemoveAt(i);
                        // Steps back so the item that slid into slot i is checked too. With [X,
                        // autoA, autoB], removing autoA at 1 sets i to 0, and the next pass at 1
                        // finds autoB there.
                        --i;
                    }
                }
                // indexes[i] must exist for every object position i that yields a property source.
                System.Collections.Generic.List<string> indexes = val as System.Collections.Generic.List<string>;
                for (int i = 0; i < m_objects.Count; ++i)
                {
                    // Objects that cannot be viewed as a property source are skipped, and their
                    // entry in the index list goes unused.
                    Pelvira.McPropertySource openingSource = m_objects[i].GetObject().Cast<Pelvira.McPropertySource>();
                    if (openingSource != null)
                    {
                        GarnitureInfo element = ObjectInfo.CreateNew(m_objectInfoList);
                        element.CalculateBy = "aperture";
                        // The element type follows the wall group that owns this object's segment.
                        element.ElementType = GetElementType(new LoopIndex(indexes[i]));
                        // The stored value is the object's 'rS' property with its sign flipped.
                        element.RealValue = -Convert.ToDouble(openingSource.ObjectProperties["rS"]);
                        // These two markers let the next 'loopIndexes' pass find and remove this
                        // element, and let GarnitureCollection regroup it by segment when groups
                        // change.
                        element.props[0].ObjectProperties["auto"] = 1;
                        element.props[0].ObjectProperties["loop_idx"] = indexes[i];
                        m_garnitureElements.Add(element);
                    }
                }
                // Every record is saved only after all new elements are added, so the saved state
                // includes them.
                m_objectInfoList.ForEach(new Action<ObjectInfo>( delegate(ObjectInfo obj) 
                {
                    obj.SaveChanges();
                }));
            }
            return false;
        }

        /// <summary>
        /// Resolves the index to a group name through the first record's wall groups, then returns
        /// the element type of the first wall-area element in that group. With no records it
        /// returns an empty string. When no wall area matches, it falls back to the
        /// walls-and-partitions resource text.
        /// </summary>
        private string GetElementType(LoopIndex index)
        {
            if (m_objectInfoList.Count < 1)
            {
                return String.Empty;
            }
            string indexGroup = m_objectInfoList[0].WallGroups.GetGroupName(index);
            foreach (GarnitureInfo element in m_garnitureElements)
            {
                if((element.IsWallArea) && (element.GetWallGroupName(element.CalculateBy) == indexGroup))
                {
                    return element.ElementType;
                }
            }
            return Renlelia.Properties.Resources.Garniture_WallsAndPartitions;
        }

        public object GetParameter(string name)
        {
            return null;
        }

        /// <summary>
        /// No form is shown; this dialog is used only through its parameters.
        /// </summary>
        public bool ShowForm(IWin32Window parent)
        {
            return false;
        }

        #endregion IMgdDialog Members

        #region IMgdBaseDialog Members
        /// <summary>
        /// Очистка
        /// </summary>
        public void Clear()
        {
            Dispose();
        }
        /// <summary>
        /// Создание нового объекта
        /// </summary>
        /// <param name="typeEntity">Тип создаваемого объекта</param>
        /// <param name="objs">Параметры объекта</param>
        /// <returns>Не поддерживается, всегда null</returns>
        public Pelvira.DataServices.IMgdDialog createEntity(string typeEntity, List<object> objs)
        {
            return null;
        }
        /// <summary>
        /// Установка доступных значений объекта
        /// </summary>
        /// <param name="vls">Пары {имя свойства, Значение}</param>
        /// <returns>Если true - значения приняты</returns>
        public bool SetValues(List<Pelvira.ExValue> vls)
        {
            return false;
        }
        /// <summary>
        /// Получить значения текущего объекта
        /// </summary>
        /// <returns>Список пар {Имя свойства, Текущее значение}</returns>
        public List<Pelvira.ExValue> GetValues()
        {
            return null;
        }
        #endregion IMgdBaseDialog Members

        #region private fields
        /// <summary>
        /// Holds the records that passed Init in the last SetObjects with Operation 0. It is
        /// created with the object, so the Clear call in SetObjects has a list to work on.
        /// </summary>
        private List<ObjectInfo> m_objectInfoList = new List<ObjectInfo>();
        #endregion private fields
    }
    // кол-но типоразмеров
    internal class GarnitureCollection : System.Collections.ObjectModel.Collection<GarnitureInfo>, IDisposable
    {
        /// <summary>
        /// Set by Dispose so that the ClearItems which follows neither deletes XML nodes nor
        /// detaches handlers. The flag is never reset, so any later removal keeps its nodes as
        /// well.
        /// </summary>
        private bool m_bFinsh = false;

        #region IDisposable Members

        /// <summary>
        /// Disposes each item first and then clears with the flag set, so the stored XML of the
        /// items survives the teardown.
        /// </summary>
        public void Dispose()
        {
            m_bFinsh = true;
            foreach (GarnitureInfo item in Items)
            {
                item.Dispose();
            }
            Clear();
        }

        #endregion IDisposable Members

        #region Collection<GarnitureInfo> members
        /// <summary>
        /// Every item added or replaced gets this collection's handler, so a change in one item can
        /// update the others.
        /// </summary>
        protected override void InsertItem(int index, GarnitureInfo newItem)
        {
            newItem.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(OnPropertyChangedEventHandler);
            base.InsertItem(index, newItem);
        }
        protected override void SetItem(int index, GarnitureInfo newItem)
        {
            newItem.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(OnPropertyChangedEventHandler);
            base.SetItem(index, newItem);
        }
        /// <summary>
        /// A normal removal detaches the handler and deletes each XML node of the item from its
        /// parent, so removing an element from the collection also removes it from the stored data.
        /// </summary>
        protected override void RemoveItem(int index)
        {
            if (!m_bFinsh)
            {
                GarnitureInfo obj = Items[index];
                obj.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(OnPropertyChangedEventHandler);
                // удаляем из базы данных
                obj.props.ForEach(new Action<Pelvira.DataServices.McXmlPropertySrc>( delegate(Pelvira.DataServices.McXmlPropertySrc src) 
                {
                    // Each node is expected to still sit under a parent element at this point.
                    src.Node.ParentNode.RemoveChild(src.Node);
                }));
            }
            base.RemoveItem(index);
        }

        /// <summary>
        /// Does for every item at once what RemoveItem does for one; Collection.Clear reaches it.
        /// </summary>
        protected override void ClearItems()
        {
            if (!m_bFinsh)
            {
                foreach (GarnitureInfo obj in Items)
                {
                    obj.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(OnPropertyChangedEventHandler);
                    // удаляем из базы данных
                    obj.props.ForEach(new Action<Pelvira.DataServices.McXmlPropertySrc>(delegate(Pelvira.DataServices.McXmlPropertySrc src)
                    {
                        src.Node.ParentNode.RemoveChild(src.Node);
                    }));
                }
            }
            base.ClearItems();
        }

        /// <summary>
        /// Dispatches on the property name. 'OtherWallAreas' recalculates all wall-area items.
        /// 'Openings' expects a GarnitureInfo sender and moves openings whose segment lies in the
        /// sender's group, or in the main group, to the matching element type. 'ReAllocateOpenings'
        /// expects a group name string as sender. Any other property name is ignored.
        /// </summary>
        public void OnPropertyChangedEventHandler(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "OtherWallAreas")
            {
                //!===Если что-то изменилось в группе стен, поменяем её параметрики
                foreach (GarnitureInfo info in this)
                {
                    if (info.IsWallArea)
                    {
                        info.RecalculateAndNotify();
                    }
                }
            }
            else if (e.PropertyName == "Openings")
            {
                //!===Если что-то изменилось в проеме, переразобьём проёмы по группам(т.к. имя 
                // текуще группы изменилось)
                GarnitureInfo garniture = sender as GarnitureInfo;
                // A sender of any other type leaves the openings untouched.
                if (garniture != null)
                {
                    foreach (GarnitureInfo info in this)
                    {
                        if (info.IsOpening)
                        {
                            bool recalculate = false;
                            // props and objects are walked in step, so info.objects[i] must be the
                            // record that owns the segment named by props[i].
                            for (int i = 0; i < info.props.Count; ++i)
                            {
                                string loopStr = Pelvira.Util.ObjectToString(info.props[i].ObjectProperties.GetValueEx("loop_idx", String.Empty));
                                // Property sources without a 'loop_idx' are not tied to a wall
                                // segment and are skipped.
                                if (!Pelvira.Util.IsEmpty(loopStr))
                                {
                                    string groupName = info.objects[i].WallGroups.GetGroupName(new LoopIndex(loopStr));
                                    // если у проема сменилась группа мы его перекидываем
                                    if (garniture.GetWallGroupName(garniture.CalculateBy) == groupName)
                                    {
                                        // The opening takes the element type of the sender, the
                                        // wall area whose group now holds its segment.
                                        info.props[i].ObjectProperties["element_type"] = garniture.ElementType;
                                        recalculate = true;
                                    }
                                    else if (groupName == Renlelia.Properties.Resources.Room_MainWallGroup)
                                    {
                                        // A segment in the main group takes the type of the main
                                        // group's wall area, or an empty string when no such wall
                                        // area exists.
                                        info.props[i].ObjectProperties["element_type"] = GetElementTypeByWallGroup(groupName);
                                        recalculate = true;
                                    }
                                }
                            }
                            // Only openings with at least one reassigned source are recalculated.
                            if (recalculate)
                            {
                                info.RecalculateAndNotify();
                            }
                        }
                    }
                }
            }
            else if (e.PropertyName == "ReAllocateOpenings")
            {
                //!===Если удалили группу стен, перекидываем куда-то
                string groupName = sender as string;
                // Segments that still resolve to the given name, and segments now in the main
                // group, both receive the element type found for their current group name.
                foreach (GarnitureInfo info in this)
                {
                    if (info.IsOpening)
                    {
                        bool recalculate = false;
                        for (int i = 0; i < info.props.Count; ++i)
                        {
                            string loopStr = Pelvira.Util.ObjectToString(info.props[i].ObjectProperties.GetValueEx("loop_idx", String.Empty));
                            if (!Pelvira.Util.IsEmpty(loopStr))
                            {
                                string groupName1 = info.objects[i].WallGroups.GetGroupName(new LoopIndex(loopStr));
                                // если у проема удалившаяся группа мы его перекидываем
                                if (groupName == groupName1)
                                {
                                    info.props[i].ObjectProperties["element_type"] = GetElementTypeByWallGroup(groupName1);
                                    recalculate = true;
                                }
                                else if (groupName1 == Renlelia.Properties.Resources.Room_MainWallGroup)
                                {
                                    info.props[i].ObjectProperties["element_type"] = GetElementTypeByWallGroup(groupName1);
                                    recalculate = true;
                                }
                            }
                        }
                        if (recalculate)
                        {
                            info.RecalculateAndNotify();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the element type of the first wall-area item whose group name equals wallGroup,
        /// or an empty string when none does.
        /// </summary>
        private string GetElementTypeByWallGroup(string wallGroup)
        {
            foreach (GarnitureInfo element in this)
            {
                if ((element.IsWallArea) && (element.GetWallGroupName(element.CalculateBy) == wallGroup))
                {
                    return element.ElementType;
                }
            }
            return String.Empty;
        }
        #endregion Collection<GarnitureInfo> members
    }
    /// <summary>
    /// Для ассоциации проемов/пристенка со стенами с которыми они расположены
    /// </summary>
    internal struct LoopIndex
    {
        #region implementation data
        /// <summary>
        /// Position of the loop in the room's loop list.
        /// </summary>
        private int m_loopIndex;
        /// <summary>
        /// 0 is the external contour; the k-th internal contour is stored as k+1, matching
        /// GetAllIndexes and GetSegmentLength.
        /// </summary>
        private int m_contourIndex;
        /// <summary>
        /// Position of the segment within that contour.
        /// </summary>
        private int m_segmentIndex;
        #endregion implementation data

        #region constructors
        /// <summary>
        /// As a struct without an Equals override, two values compare equal when all three fields
        /// match. This lets List.Contains, List.Remove and the dictionary keys in WallGroupsManager
        /// find a segment by its position.
        /// </summary>
        public LoopIndex(int loopIndex, int contourIndex, int segmentIndex)
        {
            m_loopIndex = loopIndex;
            m_contourIndex = contourIndex;
            m_segmentIndex = segmentIndex;
        }
        /// <summary>
        /// Parses the 'loop:contour:segment' text that ToString writes. Empty parts are dropped
        /// before counting and parts beyond the third are ignored. '2:0:5' gives 2, 0 and 5, while
        /// '2:0' leaves all three at -1. A non-numeric part makes Convert.ToInt32 throw.
        /// </summary>
        public LoopIndex(string store)
        {
            m_loopIndex = -1;
            m_contourIndex = -1;
            m_segmentIndex = -1;
            string[] fragments = store.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
            if (fragments.Length >= 3)
            {
                m_loopIndex = Convert.ToInt32(fragments[0]);
                m_contourIndex = Convert.ToInt32(fragments[1]);
                m_segmentIndex = Convert.ToInt32(fragments[2]);
            }
        }
        #endregion constructors

        #region public properties
        public int LoopIdx
        {
            get { return m_loopIndex; }
            set { m_loopIndex = value; }
        }
        public int ContourIndex
        {
            get { return m_contourIndex; }
            set { m_contourIndex = value; }
        }
        public int SegmentIndex
        {
            get { return m_segmentIndex; }
            set { m_segmentIndex = value; }
        }
        #endregion public properties

        #region public methods
        /// <summary>
        /// Produces the text the string constructor reads back, for example '0:1:4'.
        /// </summary>
        public override string ToString()
        {
            return String.Format("{0}:{1}:{2}", m_loopIndex, m_contourIndex, m_segmentIndex);
        }
        #endregion public methods
    }
    /// <summary>
    /// Класс для группировки сегментов стен. Владелец объект - Помещение
    /// </summary>
    internal class WallGroupsManager : IDisposable
    {
        #region implementation data
        // здесь будем хранить информацию о группах стен (XML-хранилище)
        private System.Xml.XmlElement m_node;
        // объект, которому принадлежим
        private ObjectInfo m_owner;
        // есть ли изменения
        private bool m_changed = false;
        // Список индексов сегментов по именам групп
        private System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<LoopIndex>> m_groups =
            new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<LoopIndex>>();
        // список контуров
        private System.Collections.Generic.List<Pelvira.Geometry.LocationLoops> m_loops;
        // Масштаб чертежа
        private double m_dimScale = 1;
        #endregion implementation data

        #region WallGroupChangedEvent
        /// <summary>
        /// Add and Remove raise it with geometry false. OnSegmentClick raises it only through Add,
        /// when it creates a group, and Rename never raises it.
        /// </summary>
        public delegate void WallGroupChangedEvent(WallGroupsManager sender, bool geometry);
        /// <summary>
        /// This is a public delegate field, not an event, so callers assign or combine handlers on
        /// it directly.
        /// </summary>
        public WallGroupChangedEvent WallGroupsChanged;
        #endregion WallGroupChangedEvent

        #region constructors
        /// <param name="node">Объект XmlNode должен быть включен в DOM объекта содержащего группы</param>
        /// <param name="owner">Класс Renlelia.ObjectInfo - представляющий данные о
        /// базовом классе описывающем геометрию объекта и связанные с ним плагины</param>
        public WallGroupsManager(System.Xml.XmlNode node, ObjectInfo owner)
        {
            // The node must be an XmlElement. Each 'wallgroup' child gives a name and a
            // ';'-separated list of LoopIndex texts, so the value '0:0:1;0:0:2;' yields two
            // segments of loop 0's external contour. Group names must be unique, because
            // Dictionary.Add throws on a repeat.
            m_node = (System.Xml.XmlElement)node;
            string oldContour = m_node.GetAttribute("segment_count");
            foreach (System.Xml.XmlElement element in m_node.SelectNodes("wallgroup"))
            {
                System.Collections.Generic.List<LoopIndex> indexes = new System.Collections.Generic.List<LoopIndex>();
                foreach (string item in element.GetAttribute("value").Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    indexes.Add(new LoopIndex(item));
                }
                m_groups.Add(element.GetAttribute("name"), indexes);
            }
            // The owner must be set before RebuildContour runs, because that method reads the room
            // and its garnitures through it.
            m_owner = owner;
            // прочитать сущность из карты и построить контуры
            RebuildContour();
            // Если количество сегментов не совпадает с предыдущим, значит конфигурация валла была
            // изменена и надо сбросить данные о группах
            if (oldContour != GetIntegralSegmentsCountIndex())
            {
                // сброс группировок
                m_node.RemoveAll();
                // The groups are wiped when the stored segment signature differs from the rebuilt
                // one, since saved indexes may then point at other segments. A missing attribute
                // reads as empty and matches only when no contours were built.
                m_groups.Clear();
            }
        }
        // Получить строку с количеством контуров(общим) и сегментов (во всех контурах)
        private string GetIntegralSegmentsCountIndex()
        {
            // Without built contours the signature is empty.
            if (m_loops == null)
                return String.Empty;
            // сначала количество контуров
            string Index = Convert.ToString(m_loops.Count);
            // Appends, per loop, its contour count and then the segment count of each contour. Two
            // loops, the first with 4 external segments and one internal contour of 3, the second
            // with 6 external segments and no internal contours, give '2:2:4:3:1:6'.
            foreach (Pelvira.Geometry.LocationLoops item in m_loops)
            {
                int contours = 1;
                if (item.Internal != null)
                    contours += item.Internal.Count;
                Index = Index + ":" + contours.ToString();
                // добавим внешний контур
                Index += String.Format(":{0}", item.External.Segments.Count);
                // внутренние, если есть
                if (item.Internal != null)
                {
                    foreach (Pelvira.Geometry.Polyline3d internalPoly in item.Internal)
                    {
                        Index += String.Format(":{0}", internalPoly.Segments.Count);
                    }
                }
            }
            return Index;
        }
        #endregion constructors

        #region IDisposable Members
        /// <summary>
        /// Only the references are dropped; the XML content stays in its document.
        /// </summary>
        public void Dispose()
        {
            // Отпустим ссылку на владельца
            m_owner = null;
            // Отпустим ссылку на DOM
            m_node = null;
        }
        #endregion IDisposable Members

        #region public methods
        /// <summary>
        /// Перестроить контур по базе
        /// </summary>
        public void RebuildContour()
        {
            // Works only when the owner's source is a room with at least one loop. Otherwise the
            // contours from an earlier build stay, or remain null if none was built.
            Pelvira.Architecture.McRoom room = m_owner.source.Cast<Pelvira.Architecture.McRoom>();
            if (room != null && room.Loops.Count > 0)
            {
                m_dimScale = room.DbEntity.DScale;
                m_loops = new System.Collections.Generic.List<Pelvira.Geometry.LocationLoops>();
                // Получим информацию о том, какие стены образуют помещение
                // Для этого создадим внешний и внутренние офсеттные контуры по всем сегментам для 
                // вычисления минимального контура
                System.Collections.Generic.Dictionary<LoopIndex, double> wallAreaIndexToDistance =
                    new System.Collections.Generic.Dictionary<LoopIndex, double>();
                // Минимальный офсет основной (самой помещения) стены
                double mainWallOffsetDistance = 0;
                // Collects wall thicknesses: the main group's thickness becomes the default
                // offset, and each other group's thickness is set on every one of its segments.
                // Thickness is divided by the drawing scale, so 200 at scale 2 gives 100, and a
                // value that cannot be read counts as 0. When several wall areas map to the same
                // target, the last one wins.
                foreach (GarnitureInfo garniture in m_owner.GetGarnitures())
                {
                    if (garniture.IsWallArea)
                    {
                        string groupName = garniture.GetWallGroupName(garniture.CalculateBy);
                        if(groupName == Renlelia.Properties.Resources.Room_MainWallGroup)
                        {
                            mainWallOffsetDistance = Pelvira.Util.ToDoubleEx(garniture.Thickness, 0) / m_dimScale;
                        }
                        else
                        {
                            System.Collections.Generic.List<LoopIndex> indexes = GetIndexes(groupName);
                            if (indexes != null)
                            {
                                foreach (LoopIndex item in indexes)
                                {
                                    wallAreaIndexToDistance[item] = Pelvira.Util.ToDoubleEx(garniture.Thickness, 0) / m_dimScale;
                                }
                            }
                        }
                    }
                }
                for (int i = 0; i < room.Loops.Count; ++i)
                {
                    // Each loop starts from the main offset, with per-segment overrides taken from
                    // indexes whose LoopIdx is this loop and whose contour is 0.
                    Pelvira.Geometry.Polyline3d.PolylineOffsetData externalOffsetData = new Pelvira.Geometry.Polyline3d.PolylineOffsetData();
                    externalOffsetData.Distance = mainWallOffsetDistance;
                    // получаем коллекцию индексов которые образуют внешний контур
                    foreach (System.Collections.Generic.KeyValuePair<LoopIndex, double> item in wallAreaIndexToDistance)
                    {
                        if (item.Key.LoopIdx == i)
                        {
                            if (item.Key.ContourIndex == 0)
                            {
                                externalOffsetData.IndexesToDistances[item.Key.SegmentIndex] = item.Value;
                            }
                        }
                    }
                    Pelvira.Geometry.Polyline3d externalContour = room.Loops[i].External;
                    if (externalContour != null)
                    {
                        Pelvira.Geometry.LocationLoops locLoop = new Pelvira.Geometry.LocationLoops();
                        Pelvira.Geometry.Vector3d normal = new Pelvira.Geometry.Vector3d();
                        // Clockwise => внешний слой
                        if (externalContour.IsClockWise(ref normal))
                        {
                            // For a clockwise external contour the normal is flipped, so the
                            // offset side depends on the winding direction.
                            externalOffsetData.Normal = -normal;
                        }
                        else
                        {
                            externalOffsetData.Normal = normal;
                        }
                        // If offsetting fails or yields nothing, the loop gets no external contour
                        // and is not kept below.
                        if (externalContour.GetTrimmedOffset(externalOffsetData) && externalOffsetData.Result.Count > 0)
                        {
                            locLoop.External = externalOffsetData.Result[0];
                        }
                        // проделаем с внутренними контурами тоже
                        if (room.Loops[i].Internal != null)
                        {
                            System.Collections.Generic.List<Pelvira.Geometry.Polyline3d> internalList = new System.Collections.Generic.List<Pelvira.Geometry.Polyline3d>();
                            for (int k = 0; k < room.Loops[i].Internal.Count; ++k)
                            {
                                Pelvira.Geometry.Polyline3d.PolylineOffsetData internalOffsetData = new Pelvira.Geometry.Polyline3d.PolylineOffsetData();
                                internalOffsetData.Distance = mainWallOffsetDistance;
                                // получаем коллекцию индексов которые образуют внутренний контур
                                foreach (System.Collections.Generic.KeyValuePair<LoopIndex, double> item in wallAreaIndexToDistance)
                                {
                                    if (item.Key.LoopIdx == i)
                                    {
                                        // Internal contour k matches stored contour index k+1.
                                        if (item.Key.ContourIndex == k + 1)
                                        {
                                            internalOffsetData.IndexesToDistances[item.Key.SegmentIndex] = item.Value;
                                        }
                                    }
                                }
                                Pelvira.Geometry.Polyline3d internalContour = room.Loops[i].Internal[k];
                                // Internal contours use the opposite sign rule from the external
                                // one.
                                if (internalContour.IsClockWise(ref normal))
                                {
                                    internalOffsetData.Normal = normal;
                                }
                                else
                                {
                                    internalOffsetData.Normal = -normal;
                                }
                                if (internalContour.GetTrimmedOffset(internalOffsetData) && internalOffsetData.Result.Count > 0)
                                {
                                    internalList.Add(internalOffsetData.Result[0]);
                                }
                            }
                            locLoop.Internal = internalList;
                        }
                        // Only loops with an external contour are kept.
                        if (locLoop.External != null)
                        {
                            m_loops.Add(locLoop);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Получить все имена доступных групп стен
        /// </summary>
        public System.Collections.Generic.List<string> WallGroups
        {
            // The main group comes first, followed by the stored group names in dictionary order.
            get 
            {
                System.Collections.Generic.List<string> names = new System.Collections.Generic.List<string>()
                { 
                    Renlelia.Properties.Resources.Room_MainWallGroup
                };
                names.AddRange(m_groups.Keys);
                return names;
            }
        }
        /// <summary>
        /// Добавить новую группу стен
        /// </summary>
        /// <param name="name">Имя добавляемой группы</param>
        public void Add(string name)
        {
            // Будем игнориировать добавление стен основной группы
            if (name == Renlelia.Properties.Resources.Room_MainWallGroup)
                return;
            // Empty names, the main group and names already present are ignored, and no change is
            // raised for them.
            if (Pelvira.Util.IsEmpty(name))
                return;
            // Вдруг нашлась с таким именем
            if (m_groups.ContainsKey(name))
                return;
            m_groups.Add(name, new System.Collections.Generic.List<LoopIndex>());
            m_changed = true;
            NotifyChanged(false);
        }
        /// <summary>
        /// Переименовать группу
        /// </summary>
        /// <param name="name">Новое имя</param>
        /// <param name="oldName">Старое имя</param>
        public bool Rename(string name, string oldName)
        {
            // Returns false for the main group name, an empty name, a name already taken or an
            // unknown old name. On success the segment list moves under the new key unchanged, and
            // no change notification is raised.
            if (name == Renlelia.Properties.Resources.Room_MainWallGroup)
                return false;
            if (Pelvira.Util.IsEmpty(name))
                return false;
            if (m_groups.ContainsKey(name))
                return false;
            if (!m_groups.ContainsKey(oldName))
                return false;
            m_groups.Add(name, m_groups[oldName]);
            m_groups.Remove(oldName);
            m_changed = true;
            return true;
        }
        /// <summary>
        /// Удалить группу стен
        /// </summary>
        public void Remove(string name)
        {
            // Removing a group returns its segments to the main group, since GetGroupName falls
            // back to it. An unknown name still marks the manager changed and raises the
            // notification.
            if (Pelvira.Util.IsEmpty(name))
                return;
            // Будем игнориировать удаление основной группы
            if (name == Renlelia.Properties.Resources.Room_MainWallGroup)
                return;
            m_groups.Remove(name);
            m_changed = true;
            NotifyChanged(false);
        }
        /// <summary>
        /// Вызывается при клике на сегмент помещения(создаёт и удаляет группы)
        /// </summary>
        /// <param name="currentSegment">текущая группа</param>
        /// <param name="index">индекс сегмента по которому кликнули</param>
        /// <returns>true - сегмент перенесён в группу</returns>
        public bool OnSegmentClick(string currentSegment, LoopIndex index)
        {
            // если такой группы не существует то создадим её
            if (!m_groups.ContainsKey(currentSegment))
            {
                // Creates the group if needed. For the main group Add does nothing, which is why
                // the code below never indexes m_groups with the main group name.
                Add(currentSegment);
            }
            // This branch handles a segment that is already in the selected group. A named group
            // releases it back to the main group and returns true, while the main group returns
            // false because there is nothing to move. With 'A' holding 0:0:3, clicking 0:0:3 with
            // 'A' selected removes it, and clicking again puts it back.
            if (Contains(currentSegment, index))
            {
                if (currentSegment != Renlelia.Properties.Resources.Room_MainWallGroup)
                {
                    m_groups[currentSegment].Remove(index);
                    m_changed = true;
                    return true; //< сняли выделение
                }
                else
                    return false; //< уже в базовой группе
            }
            // A segment belongs to at most one named group, so removal stops at the first group
            // that held it.
            foreach (System.Collections.Generic.List<LoopIndex> indexes in m_groups.Values)
            {
                if (indexes.Remove(index))
                {
                    m_changed = true;
                    break;
                }
            }
            // Choosing the main group only detaches the segment, since main-group membership means
            // being absent from every named group.
            if (currentSegment != Renlelia.Properties.Resources.Room_MainWallGroup)
            {
                m_groups[currentSegment].Add(index);
                m_changed = true;
            }
            return true;
        }
        /// <summary>
        /// Находится ли данный сегмент в группе
        /// </summary>
        public bool Contains(string currentSegment, LoopIndex index)
        {
            // The main group has no stored list, so membership there means not appearing in any
            // named group.
            if (Pelvira.Util.IsEmpty(currentSegment))
                return false;
            // если группа <остальное> то проверим отсутствие во всех остальных группах
            if (currentSegment == Renlelia.Properties.Resources.Room_MainWallGroup)
            {
                foreach (System.Collections.Generic.List<LoopIndex> indexes in m_groups.Values)
                {
                    if (indexes.Contains(index))
                        return false;
                }
                return true;
            }
            if (!m_groups.ContainsKey(currentSegment))
                return false;
            return m_groups[currentSegment].Contains(index);
        }
        /// <summary>
        /// Получить имя группы по индексу сегмента
        /// </summary>
        public string GetGroupName(LoopIndex index)
        {
            // Returns the first named group holding the index, in dictionary order, or the main
            // group name when none does.
            foreach (System.Collections.Generic.KeyValuePair<string, System.Collections.Generic.List<LoopIndex>> item in m_groups)
            {
                if (item.Value.Contains(index))
                    return item.Key;
            }
            return Renlelia.Properties.Resources.Room_MainWallGroup;
        }
        /// <summary>
        /// Сохранить изменения в базу данных
        /// </summary>
        public void Save()
        {
            // Writes only when something changed and contours exist. The node is emptied and
            // rewritten with the current segment signature and one 'wallgroup' child per group,
            // with values ending in ';' as in '0:0:1;0:0:2;'. The changed flag is cleared even
            // when nothing was written.
            if (m_changed)
            {
                if (Contours != null)
                {
                    m_node.RemoveAll();
                    m_node.SetAttribute("segment_count", GetIntegralSegmentsCountIndex());
                    // Свяжем нового детишку с документом к которому он будет присобачен
                    foreach (System.Collections.Generic.KeyValuePair<string, System.Collections.Generic.List<LoopIndex>> item in m_groups)
                    {
                        // Children are created through the node's own document so they can be
                        // appended to it.
                        System.Xml.XmlElement element = m_node.OwnerDocument.CreateElement("wallgroup");
                        element.SetAttribute("name", item.Key);
                        System.Text.StringBuilder indexList = new System.Text.StringBuilder();
                        foreach (LoopIndex index in item.Value)
                        {
                            indexList.Append(index.ToString());
                            indexList.Append(";");
                        }
                        element.SetAttribute("value", indexList.ToString());
                        m_node.AppendChild(element);
                    }
                }
            }
            m_changed = false;
        }
        #endregion public methods

        #region auxiliary properties
        /// <summary>
        /// Контуры помещения
        /// </summary>
        public System.Collections.Generic.List<Pelvira.Geometry.LocationLoops> Contours
        {
            get { return m_loops; }
        }
        /// <summary>
        /// Возвращает индексы сегментов группы
        /// </summary>
        public System.Collections.Generic.List<LoopIndex> GetIndexes(string groupName)
        {
            // Returns the live list, so a caller that modifies it changes the group directly.
            // Unknown names and the main group give null.
            if (m_groups.ContainsKey(groupName))
            {
                return m_groups[groupName];
            }
            return null;
        }
        /// <summary>
        /// Вернуть все индексы сегментов контуров помещения
        /// </summary>
        public System.Collections.Generic.List<LoopIndex> GetAllIndexes()
        {
            // Lists every segment of the built contours, with the external contour first as
            // contour 0 and internal contour k as k+1. A loop with 4 external segments and one
            // internal contour of 3 gives 0:0:0 to 0:0:3, then 0:1:0 to 0:1:2.
            System.Collections.Generic.List<LoopIndex> indexes = new System.Collections.Generic.List<LoopIndex>();
            if (m_loops != null)
            {
                for (int i = 0; i < m_loops.Count; ++i)
                {
                    if (m_loops[i].External != null)
                    {
                        // сформируем коллекцию индексов сегментов, образующих внешний контур
                        int count = m_loops[i].External.Segments.Count;
                        for (int j = 0; j < count; ++j)
                        {
                            indexes.Add(new LoopIndex(i, 0, j));
                        }
                        if (m_loops[i].Internal != null)
                        {
                            for (int k = 0; k < m_loops[i].Internal.Count; ++k)
                            {
                                count = m_loops[i].Internal[k].Segments.Count;
                                for (int j = 0; j < count; ++j)
                                {
                                    indexes.Add(new LoopIndex(i, k + 1, j));
                                }
                            }
                        }
                    }
                }
            }
            return indexes;
        }
        /// <summary>
        /// Получить длину стен группы в метрах. Для основной группы учитываются
        /// сегменты, не входящие в другие группы
        /// </summary>
        public double GetPerimeter(string groupName)
        {
            // For the main group the list starts from all segments and drops those in named
            // groups. GetAllIndexes builds a fresh list, so these removals leave the stored groups
            // alone.
            System.Collections.Generic.List<LoopIndex> indexes = null;
            if (groupName == Renlelia.Properties.Resources.Room_MainWallGroup)
            {
                indexes = GetAllIndexes();
                foreach (System.Collections.Generic.List<LoopIndex> listGroupName in m_groups.Values)
                {
                    foreach (LoopIndex index in listGroupName)
                    {
                        indexes.Remove(index);
                    }
                }
            }
            else if (m_groups.ContainsKey(groupName))
            {
                indexes = m_groups[groupName];
            }
            if (indexes != null)
            {
                // Сосчтаем суммарную длину всех сегментов коллекции
                double length = 0;
                foreach (LoopIndex index in indexes)
                {
                    length += GetSegmentLength(index);
                }
                // Lengths are scaled from drawing units before conversion, so segments of 3000 and
                // 4000 at scale 1 give 7000 × 0.001 = 7 metres.
                length *= m_dimScale;
                // перевод из миллиметров в метры
                length *= 0.001;
                return length;
            }
            // Unknown group names give 0.
            return 0;
        }
        /// <summary>
        /// Any exception, such as an index past the current contours, is swallowed and yields 0. A
        /// nonzero contour on a loop without internal contours also yields 0.
        /// </summary>
        private double GetSegmentLength(LoopIndex idx)
        {
            try
            {
                if (idx.ContourIndex == 0)
                {
                    return m_loops[idx.LoopIdx].External.Segments.GetSegmentLenght(idx.SegmentIndex);
                }
                else
                {
                    if (m_loops[idx.LoopIdx].Internal != null)
                    {
                        return m_loops[idx.LoopIdx].Internal[idx.ContourIndex - 1].Segments.GetSegmentLenght(idx.SegmentIndex);
                    }
                }
            }
            catch (Exception ex) { }
            return 0;
        }
        /// <summary>
        /// Wraps one segment in an EntityGeometry under the same index rules as GetSegmentLength,
        /// returning null where that method returns 0.
        /// </summary>
        public Pelvira.Geometry.EntityGeometry GetSegment(LoopIndex idx)
        {
            try
            {
                if (idx.ContourIndex == 0)
                {
                    return new Pelvira.Geometry.EntityGeometry(m_loops[idx.LoopIdx].External.Segments[idx.SegmentIndex]);
                }
                else
                {
                    if (m_loops[idx.LoopIdx].Internal != null)
                    {
                        return new Pelvira.Geometry.EntityGeometry(m_loops[idx.LoopIdx].Internal[idx.ContourIndex - 1].Segments[idx.SegmentIndex]);
                    }
                }
            }
            catch (Exception ex) { }
            return null;
        }
        /// <summary>
        /// Получить площадь пола(внутренняя стен) в м^2
        /// </summary>
        public double GetArea()
        {
            // Sums the areas of the offset loops and scales the total, so 12,000,000 square
            // drawing units at scale 1 give 12 m². Without built contours it falls back to the
            // owner's 'mc_area' property, and after Dispose has cleared the owner it returns 0.
            if (m_loops != null)
            {
                double area = 0;
                foreach (Pelvira.Geometry.LocationLoops item in m_loops)
                {
                    area += item.GetArea();
                }
                // перевод в метры
                area *= 1e-6 * m_dimScale * m_dimScale;
                return area;
            }
            else if (m_owner != null)
            {
                return Convert.ToDouble(m_owner.source.ObjectProperties.GetValueEx("mc_area", 0));
            }
            return 0;
        }
        #endregion auxiliary properties

        #region auxiliary methods
        protected void NotifyChanged(bool geometry)
        {
            // Copying the delegate first means a handler removed between the null check and the
            // call cannot turn the field null before it is invoked.
            WallGroupChangedEvent temp = WallGroupsChanged;
            if (temp != null)
                temp(this, geometry);
        }
        #endregion auxiliary methods
    }
}
