using McKM.UI.ViewModels;
using Pelvira;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Mc3D;
using Pelvira.Objects;
using Pelvira.Projects;
using Pelvira.Runtime;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Constants = Pelvira.Constants;
using DatabaseServices = Pelvira.DatabaseServices;

namespace McKM
{
    /// <summary>
    /// Класс произвольного объекта компоновки с параметрическими деталями
    /// </summary>
    [CustomEntity("{EC8B2AF2-8C18-4D69-B074-C34BBF19A5AD}",
                  "KmElementInstance",
                  @"McKM.Resources.Strings.resources/KmElementClsName")]
    public class KmElementInstance : McOverlappedBase, IKmGenericObjInst, IMcDynamicProperties, IMcStreamSerializable, I3dQueryable, IKmObjectWithSolidBody
    {
        /// <summary>Stub for the 3D visualiser's patch: the instance keeps no image of its own (0).</summary>
        public int _3D_ImageID { get { return 0; } }

        /// <summary>Stub for the 3D visualiser's patch: the instance keeps no image.</summary>
        public void _Set3dImage(int id, Pelvira.Graphics.McCxImage image) { }

        /// <summary>
        /// Признаки, с которыми объект может быть создан
        /// </summary>
        [Flags]
        private enum Flags
        {
            None = 0x0000,
            Initialized = 0x0001,
        };
        private const int GT_2d = -1;
        private const int GT_Undefined = 0;
        private const int GT_3d = 1;

        private Flags _flags = Flags.None;

        private StdItem _stdItem = null; // Описатель параметрической детали

        private string _objectType = null; // Тип параметрического объекта
        private string _objectSubtype = null; // Подтип параметрического объекта

        private Matrix3d _tfm = Matrix3d.Identity;

        private int _iGraphicType = GT_Undefined;

        private KmObject.KmCompositeSectionType _sectionType = KmObject.KmCompositeSectionType.kUndef; // Вид расчетного сечения

        private readonly Dictionary<string, string> _parameterNames = new Dictionary<string, string>(); // Описания параметров
        private McObjectId _hostViewId; // Идентификатор хостового вида
        private McObjectId _tmpHostViewId; // Идентификатор хостового вида, найденного не через ивертированный список
        private string _strID; // для того чтобы проверить не сделали ли мы копирование и вставку

        private Km3dCommonImpl _3dImpl; // Объект с данными для поддержки 3d режима

        /// <summary>
        /// Конструктор объекта компоновки
        /// </summary>
        public KmElementInstance()
            : base(Constants.ObjectOverlays.OverlayModeEnum.Single)
        {
        }

        public KmElementInstance(DatabaseServices.CreateObjectFlags createFlags)
            : base(Constants.ObjectOverlays.OverlayModeEnum.Single)
        {
        }

        /// <summary>
        /// Идентификатор типа объекта
        /// </summary>
        public static Guid TypeID
        {
            get { return McCustomBase.GetTypeID(typeof(KmElementInstance)); }
        }

        /// <summary>
        /// Признак, объек может располагаться в составе чертежа(true) или будет только компоновщиком(false)
        /// </summary>
        public bool IncludeInSpecification
        {
            get { return false; }
        }

        /// <summary>
        /// Добавление этого объекта в спецификацию. По сути это скрывание свойства "включить в спецификацию"
        /// </summary>
        /// <param name="newVal"></param>
        public void SetIncludeInSpecification(bool newVal)
        {
        }

        /// <summary>
        /// Тип параметрического объекта
        /// </summary>
        public string ObjectType
        {
            get { return _objectType; }
        }

        /// <summary>
        /// Подтип параметрического объекта
        /// </summary>
        public string ObjectSubtype
        {
            get { return _objectSubtype; }
        }

        /// <summary>
        /// Вид расчетного сечения компоновки
        /// </summary>
        public KmObject.KmCompositeSectionType SectionType
        {
            get { return _sectionType; }
        }

        /// <summary>
        /// Обозначение стандарта параметрической детали
        /// </summary>
        public string Standard
        {
            get
            {
                StdItem si = StdItem;
                if (si == null)
                {
                    return string.Empty;
                }

                return si.Standard;
            }
        }

        /// <summary>
        /// Типоразмер параметрической детали
        /// </summary>
        public string DimType
        {
            get
            {
                StdItem si = StdItem;
                if (si == null)
                {
                    return string.Empty;
                }

                return KmObject.GetDesignation4ParametricObject(si.StdPart_RO);
            }
        }

        /// <summary>
        /// Проект, в который включен объект компоновки
        /// </summary>
        public KmProject Project
        {
            get
            {
                McDbEntity entity = this.DbEntity;
                if (entity == null)
                {
                    return null;
                }

                McObjNode node = entity.ProjectNode;
                McObjectId savedId = default(McObjectId);
                // When the entity has no project node, as after a copy, the id saved in _strID is
                // parsed and the source object's node is used instead. An id that no longer
                // resolves gives null.
                if (node == null && _strID != null && McObjectId.TryParse(_strID, ref savedId))
                {
                    // объект мог быть скопирован - ищем проект через исходный объект
                    McObject savedObj = McObjectManager.GetObject(savedId);
                    entity = savedObj != null ? savedObj.Cast<McDbEntity>() : null;
                    if (entity != null)
                    {
                        node = entity.ProjectNode;
                    }
                }

                if (node == null)
                {
                    return null;
                }

                return KmProject.ProjectFromNode(node.Cast<McPrjNode>());
            }
        }

        /// <summary>
        /// Элемент проекта, в который вставлен объект
        /// </summary>
        public KmElement Element
        {
            get
            {
                McDbEntity entity = this.DbEntity;
                if (entity == null)
                {
                    return null;
                }

                McObjNode node = entity.ProjectNode;
                if (node == null)
                {
                    return null;
                }

                McInsertionNode iNode = node.Parent;
                if (iNode == null)
                {
                    return null;
                }

                McPrjNode pNode = iNode.Parent;
                if (pNode == null)
                {
                    return null;
                }

                return new KmElement(pNode);
            }
        }

        /// <summary>
        /// Метаэлемент, связанный с элементом проекта объекта
        /// </summary>
        public KmMetaElement MetaElement
        {
            get
            {
                McDbEntity entity = this.DbEntity;
                if (entity == null)
                {
                    return null;
                }

                McObjNode node = entity.ProjectNode;
                if (node == null)
                {
                    return null;
                }

                McInsertionNode iNode = node.Parent;
                if (iNode == null)
                {
                    return null;
                }

                McPrjNode pNode = iNode.Parent;
                if (pNode == null)
                {
                    return null;
                }

                // Exactly one "BoundElements" group is required; zero or several groups give null
                // rather than a guess.
                List<McNodeGroup> ngs = pNode.GroupedBy("BoundElements");
                if (ngs == null || ngs.Count != 1)
                {
                    return null;
                }

                McPrjNode metaNode = ngs[0].Parent;
                if (metaNode == null)
                {
                    return null;
                }

                return new KmMetaElement(metaNode);
            }
        }

        /// <summary>
        /// Описатель параметрической детали
        /// </summary>
        private StdItem StdItem
        {
            get { return _stdItem; }
            set { _stdItem = value; }
        }

        /// <summary>
        /// Обвязка для доступа к внутреннему объектную описателю ссылки на объет объекту, содержащемуся в компоновке
        /// </summary>
        public IKmGenericObj KmO
        {
            get { return null; }
        }

        /// <summary>
        /// Вид, в котором расположен объект компоновки
        /// </summary>
        public KmGroup HostGroup
        {
            get
            {
                KmViewInstance viewInst = HostViewInst;

                // через вид
                if (viewInst != null)
                {
                    return viewInst.HostKmGroup;
                }

                // иначе через группу
                KmElement element = Element;
                if (element == null)
                {
                    return null;
                }

                return element.HostGroup;
            }
        }

        /// <summary>
        /// Вид, в котором расположен объект компоновки
        /// </summary>
        public KmViewInstance HostViewInst
        {
            get
            {
                // The host view is searched in the project tree only when neither id is set, and
                // the result is cached in _tmpHostViewId. A found id takes precedence over the
                // stored _hostViewId, and until DiscardHostView clears it the search is never
                // repeated, even if the object is moved.
                if (_hostViewId.IsNull && _tmpHostViewId.IsNull)
                {
                    if (!this.ID.IsNull)
                    {
                        McDbEntity entity = this.DbEntity;
                        if (entity == null)
                        {
                            return null;
                        }

                        McObjNode node = entity.ProjectNode;
                        if (node == null)
                        {
                            return null;
                        }

                        McInsertionNode iNode = node.Parent;
                        if (iNode == null)
                        {
                            return null;
                        }

                        // The first group named "InclKmIns" is taken; any further groups are
                        // ignored.
                        List<McNodeGroup> ngs = iNode.GroupedBy("InclKmIns");
                        if (ngs == null || ngs.Count == 0)
                        {
                            return null;
                        }

                        McPrjNode pNode = ngs[0].Parent;
                        if (pNode == null)
                        {
                            return null;
                        }

                        McObjNode host = pNode.GetFirstObjectNode(0);
                        if (host == null)
                        {
                            return null;
                        }

                        _tmpHostViewId = host.GetDBObjectID(false);
                    }
                }

                McObjectId hostViewId = !_tmpHostViewId.IsNull ? _tmpHostViewId : _hostViewId;
                return hostViewId.GetObjectOfType<KmViewInstance>();
            }
        }

        /// <summary>
        /// Идентификатор объекта метки для обьекта компоновки
        /// Естественно null
        /// </summary>
        public McObjectId MarkNoteID
        {
            get
            {
                return McObjectId.Null;
            }

            set
            {
            }
        }

        /// <summary>
        /// Имя свойства для записи содержимого марки
        /// Естественно string.Empty
        /// </summary>
        public string PropNameForMarkNote
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Это 3d обьект ?
        /// </summary>
        public bool Is3d
        {
            get { return _3dImpl != null && _3dImpl.Is3d; }
        }

        /// <summary>
        /// Объект может расположен в группы
        /// </summary>
        public bool InPlaceMode
        {
            get { return false; }
        }

        /// <summary>
        /// Находится ли объект в спецификации
        /// </summary>
        public bool IsPlaced
        {
            get { return false; }
        }

        /// <summary>
        /// Проставление значения в соотвествующее свойство объекта метки
        /// </summary>
        public void SetMarkNoteContent()
        {

        }

        /// <summary>
        /// Получение редактрируемых графических сущностей
        /// </summary>
        /// <returns></returns>
        public List<EntityGeometry> GetEditGeoms()
        {
            return new List<EntityGeometry>();
        }

        /// <summary>
        /// Извлечение грипов объекта компоновки
        /// </summary>
        /// <param name="info"></param>
        public void GetGrips(GripPointsInfo info)
        {
        }

        /// <summary>
        /// Установка маркера нахождения элемента в спецификации
        /// </summary>
        /// <param name="newVal">новое значение маркера</param>
        public void SetIsPlaced(bool newVal)
        {

        }

        /// <summary>
        /// Перевод объекта слоя во внутренний 2d режим, предпологает удаление 3d графики
        /// </summary>
        /// <returns></returns>
        public bool Make2D()
        {
            return false;
        }

        /// <summary>
        /// Изменение состояния вида
        /// </summary>
        /// <param name="viewInstance"></param>
        /// <returns></returns>
        public bool ChangeView(KmViewInstance viewInstance)
        {
            return SetHostView(viewInstance);
        }


        /// <summary>
        /// Подготовка объекта к модификации
        /// </summary>
        /// <param name="bGeomChanged">Изменилась ли геометрия</param>
        /// <returns></returns>
        public bool TryModify(bool bGeomChanged)
        {
            // The solid is marked for a rebuild only when the object is in 3D and its geometry has
            // changed.
            if (this.Is3d && bGeomChanged) // внесем изменения в 3d модель
            {
                _3dImpl.Extension3d.Cast<Mc3dSolid>().GeomChanged = true;
            }
            // Geometry changes are passed to the base class as code 2 and all others as 0.
            base.TryModify(bGeomChanged ? 2u : 0u);
            return true;
        }

        /// <summary>
        /// Реализует интерфейс для получения элемента базы данных
        /// </summary>
        /// <returns></returns>
        McDbEntity IKmGenericObjInst.GetDbEntity()
        {
            return this.DbEntity;
        }

        #region Реализация интерфейса раскрытого динамического объекта

        /// <summary>
        /// Получить набор свойство раскрытых для просмотра и изменения пользователю (выдается один раз при открытии диалога свойств). 
        /// </summary>
        /// <param name="exclusive">Если exclusive=True интерпретатор искать свойства дальше не будет</param>
        /// <returns>Набор описаний свойств</returns>
        public System.Collections.Generic.ICollection<McDynamicProperty> GetProperties(out bool exclusive)
        {
            // exclusive is set before the early return, so an uninitialized object shows no
            // properties at all rather than falling back to others.
            exclusive = true;

            List<McDynamicProperty> props = new List<McDynamicProperty>();
            if (!AreFlagsSet(Flags.Initialized))
            {
                return props;
            }

            List<string> propnames = new List<string>();
            propnames.Add("prtSectionType");
            propnames.Add("prtstd");
            propnames.Add("prtDymType");
            propnames.Add("prtmat");    // выдаем все
            propnames.Add("m_stndrd");
            propnames.Add("prtGeomLength");

            // Names with no case in GetPropertyInternal yield null and are left out, so only
            // section type, standard and size are shown.
            foreach (var prop in propnames)
            {
                McDynamicProperty p = GetPropertyInternal(prop);
                if (p != null)
                {
                    props.Add(p);
                }
            }

            return props;
        }

        /// <summary>
        /// Получить свойство мультикада по имени
        /// </summary>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        public McDynamicProperty GetProperty(string propertyName)
        {
            if (!AreFlagsSet(Flags.Initialized))
            {
                return null;
            }

            return GetPropertyInternal(propertyName);
        }

        private McDynamicProperty GetPropertyInternal(string propertyName)
        {
            if (!AreFlagsSet(Flags.Initialized))
            {
                return null;
            }

            KmProp prop = null;

            switch (propertyName)
            {
                case "prtSectionType":
                    {
                        prop = new KmProp(this, propertyName, Resources.Strings.SectionType, KmObject.SectionTypeToString(SectionType));
                        prop.SetCategory(Resources.Strings.Requisites);
                        prop.SetExAttributes(ExAttributesProperties.MultiLineEdit | ExAttributesProperties.CountLinesBasedOnText);

                        // Read-only because a layout object cannot be selected on its own, only
                        // together with its project.
                        prop.SetReadOnly(-1); // сделаем свойство доступным только для чтения, т.к. компоновочный объект нельзя выделить по одному - только вместе с проектом
                        // при изменении вида сечения все компоновочные элементы в проекте автоматически обновляют свои M-параметры

                        // заполним список
                        if (!KmProjAdapter.IsSyncPropsNow)
                        {
                            List<string> sections = new List<string>();

                            // Walks the enum from kUndef through kNonApplicable, so the list
                            // assumes those two members bound a contiguous range of values.
                            for (KmObject.KmCompositeSectionType type = KmObject.KmCompositeSectionType.kUndef; type <= KmObject.KmCompositeSectionType.k1BentProfile; type++)
                            {
                                sections.Add(KmObject.SectionTypeToString(type));
                            }

                            prop.SetValues(sections);
                        }
                        break;
                    }
                case "prtstd":
                    {
                        StdItem si = _stdItem;
                        if (si != null)
                        {
                            prop = new KmProp(this, propertyName, Resources.Strings.GridStdProp, Standard);
                            // The value list is not filled while properties are being synced or
                            // updated from a template; the property then shows only its current
                            // value.
                            if (!KmProjAdapter.IsSyncPropsNow && !KmMetaObject.IsUpdateByTemplateObj)
                            {
                                // A bent profile uses the 2D list of the catalogue. Only in that
                                // case is the displayed label replaced by the catalogue
                                // description that matches the element id.
                                bool bIs2D = (SectionType == KmObject.KmCompositeSectionType.k1BentProfile);
                                Dictionary<long, KmDbElementInfo> tableContent = KmMain.ParametricCache.GetElements4Section(SectionType, bIs2D);

                                KmDbElementInfo elementInfo = null;
                                if (bIs2D && tableContent.TryGetValue(si.ElementID, out elementInfo))
                                {
                                    prop = new KmProp(this, propertyName, Resources.Strings.GridStdProp, elementInfo.Description);
                                }

                                List<String> stdLables = new List<string>();
                                foreach (var el in tableContent.Values) // формирование отсортированного списка
                                {
                                    stdLables.Add(el.Description);
                                }

                                prop.SetValues(stdLables);
                            }
                            prop.SetReadOnly(-1);
                            prop.SetExAttributes(ExAttributesProperties.MultiLineEdit | ExAttributesProperties.CountLinesBasedOnText);
                            prop.SetCategory(Resources.Strings.Requisites);
                        }

                        break;
                    }
                case "prtDymType":
                    {
                        StdItem si = _stdItem;
                        if (si != null)
                        {

                            string dimType = DimType;

                            List<string> designations = null;
                            if (!KmProjAdapter.IsSyncPropsNow && !KmMetaObject.IsUpdateByTemplateObj)
                            {
                                designations = KmMain.ParametricCache.GetElementParamValuesList(si.ElementID, "Designation", McParametricCache.ListMode.Total_Sort);

                                #region Временно убираем несимметрию из дропа размерных типов
                                // For these two catalogue elements in a square section, only
                                // designations whose first two 'x'-separated parts are equal are
                                // kept. For example, "100x100x5" stays and "100x80x5" is dropped.
                                // Strings without an 'x' are dropped as well.
                                if (designations != null && SectionType == KmObject.KmCompositeSectionType.k1Square &&
                                   (si.ElementID == 5440419381732344010 || si.ElementID == 5684713687911270408))
                                {
                                    List<string> AsymDesignations = new List<string>();
                                    foreach (var des in designations)
                                    {
                                        string[] dims = des.Split('x');
                                        if (dims.Length > 1 && dims[0].Equals(dims[1]))
                                        {
                                            AsymDesignations.Add(des);
                                        }
                                    }
                                    designations = AsymDesignations;
                                }
                                #endregion

                                if (designations != null)
                                {
                                    // Natural sort, so that numbers inside designations are
                                    // compared by value.
                                    designations.Sort(AlphanumComparatorFast.Compare);
                                }
                            }

                            prop = new KmProp(this, propertyName, Resources.Strings.GridDimTypeProp, dimType);
                            prop.SetReadOnly(-1);
                            prop.SetExAttributes(ExAttributesProperties.MultiLineEdit | ExAttributesProperties.CountLinesBasedOnText);
                            prop.SetCategory(Resources.Strings.Requisites);
                            if (designations != null)
                            {
                                prop.SetValues(designations);
                            }
                        }

                        break;
                    }
            }

            return prop;
        }

        /// <summary>
        /// Установить заначение свойства
        /// </summary>
        /// <param name="propertyName">Имя свойства</param>
        /// <param name="value">Значение свойства</param>
        /// <param name="storedValue">Данные, запомнить</param>
        /// <returns>Успешно</returns>
        public bool SetPropertyValue(string propertyName, object value, ref object storedValue)
        {
            if (!string.IsNullOrEmpty(propertyName))
            {
                if (!AreFlagsSet(Flags.Initialized))
                {
                    return false;
                }
            }

            return false;
        }
        #endregion

        #region Инициализация
        /// <summary>
        /// Инициализация объекта
        /// </summary>
        /// <param name="elementId">Идентификатор параметрической детали в каталоге</param>
        /// <param name="parameterNames">Описания параметров</param>
        /// <param name="b3d">Создавать 3d объект</param>
        /// <returns></returns>
        public bool Initialize(long elementId, IDictionary<string, string> parameterNames, bool b3d)
        {
            // Calling it again after a successful call does nothing and returns true.
            if (AreFlagsSet(Flags.Initialized))
            {
                return true;
            }

            // The 3D helper is created before the catalogue part is checked, so it stays in place
            // even when initialization fails.
            _3dImpl = new Km3dCommonImpl(this);
            _3dImpl.OnCreate(true);

            var po = new McParametricObject(b3d);
            if (!po.Initialize(elementId))
            {
                return false;
            }

            // Type and subtype are read only when parameter names are supplied; with a null or
            // empty dictionary they stay null.
            if (parameterNames != null && parameterNames.Count != 0)
            {
                foreach (var param in po.Public)
                {
                    string name = param.Name;
                    var type = param.ValueType;

                    // Получим типы и подтипы
                    if (name == "strTheType" &&
                        type == Pelvira.Services.ValTps.STR)
                    {
                        _objectType = (string)param.Value;
                    }
                    else if (name == "strTheSubType" &&
                             type == Pelvira.Services.ValTps.STR) // Динамические параметры в виде строковых значений были помечены как VT_BSTR (а анализировалось VT_BSTRBLOB)
                    {
                        _objectSubtype = (string)param.Value; // Динамические параметры в виде строковых значений были помечены как VT_BSTR (а анализировалось VT_BSTRBLOB)
                    }

                    // Сохраним описатели параметров
                    if (parameterNames.ContainsKey(name))
                    {
                        // Only numeric and string parameters are kept; others listed in
                        // parameterNames are ignored. A repeated name would throw from Add.
                        if (type == Pelvira.Services.ValTps.NUM ||
                            type == Pelvira.Services.ValTps.STR) // Динамические параметры в виде строковых значений были помечены как VT_BSTR (а анализировалось VT_BSTRBLOB)
                        {
                            _parameterNames.Add(name, parameterNames[name]);
                        }
                    }
                }
            }
            var stditem = new StdItem(this, 0, b3d);
            if (!stditem.SetStdPart(po))
            {
                return false;
            }
            StdItem = stditem;
            SetFlags(Flags.Initialized);
            return true;
        }
        #endregion

        #region Получение ECS
        /// <summary>
        /// Получение матрицы перехода из MCS в ECS
        /// </summary>
        /// <param name="tfm">Матрица, которая переводит из MCS в ECS для графичсекой сущности</param>
        /// <returns></returns>
        public override bool GetECS(out Matrix3d tfm)
        {
            tfm = _tfm;

            return true;
        }
        #endregion

        #region U3
        /// <summary>
        /// Установка вида сечения
        /// </summary>
        /// <param name="sectionType">Вид сечения</param>
        public bool SetSectionType(KmObject.KmCompositeSectionType sectionType, bool bAffectDependentData, bool bUpdateAllInstances)
        {
            // Returns true without changes when the type is the same as the current one.
            if (SectionType == sectionType)
            {
                return true;
            }

            // Without dependent data only the section type field changes; the part is left as it
            // is.
            if (!bAffectDependentData)
            {
                bool bOK = TryModify();
                if (!bOK)
                {
                    return false;
                }

                _sectionType = sectionType;
                return true;
            }

            if (_stdItem == null)
            {
                return false;
            }

            var elements = KmMain.ParametricCache.GetElements4Section(sectionType, false);
            if (elements == null || elements.Count == 0)
            {
                return false;
            }

            if (!TryModify())
            {
                return false;
            }

            // The section type is changed before the standard is checked. If no standard fits and
            // the first catalogue entry cannot be set, the method returns false with the new type
            // already stored.
            _sectionType = sectionType;

            // проверим, находится ли прежний вариант в новых Полочных профилях
            string designation = this.Standard;
            bool bIsStandardExist = false;
            foreach (var element in elements.Values)
            {
                if (element.Description == designation)
                {
                    bIsStandardExist = true;
                    break;
                }
            }

            if (!bIsStandardExist)
            {
                // Falls back to the first entry in the dictionary's enumeration order when the
                // current standard is not listed for the new section.
                var first = elements.FirstOrDefault();
                if (first.Value != null)
                {
                    bIsStandardExist = SetStandard(first.Value.Description, false);
                }
            }

            return bIsStandardExist;
        }

        /// <summary>
        /// Установка параметрического объекта компоновки с заданным имененм
        /// </summary>
        /// <param name="standard"> Имя (Description) заменяемого параметрического объекта компоновки</param>
        public bool SetStandard(string standard, bool bUpdateAllInstances)
        {
            if (standard == null)
            {
                return false;
            }

            var si = _stdItem;
            if (si == null)
            {
                return false;
            }

            // An unchanged standard returns true without modifying anything.
            if (standard == Standard)
            {
                return true;
            }

            KmObject.KmCompositeSectionType sectionType = SectionType;
            bool b2d = sectionType == KmObject.KmCompositeSectionType.k1BentProfile;

            long id = 0;

            // ищем вариант компоновки в каталоге
            Dictionary<long, KmDbElementInfo> elements = KmMain.ParametricCache.GetElements4Section(sectionType, b2d);
            foreach (KeyValuePair<long, KmDbElementInfo> pair in elements)
            {
                // The description must match exactly, with case-sensitive ordinal comparison; the
                // first match wins. A key of 0 is treated as not found.
                if (pair.Value.Description.CompareTo(standard) == 0)
                {
                    id = pair.Key;
                    break;
                }
            }

            if (id == 0)
            {
                return false;
            }

            // получем содержимое вариант компоновки из каталога
            McParametricObject po1 = KmMain.ParametricCache.GetCopy(id);
            if (po1 == null)
            {
                return false;
            }

            // проверим возможность модификации текущего объекта
            bool bOK = TryModify();
            if (!bOK)
            {
                return false;
            }

            // получем содержимое вариант компоновки из объекта
            McParametricObject po2 = si.StdPart_RO;
            if (po2 == null)
            {
                return false;
            }

            // переносим в вариант из каталога данные текущего содержимого и делаем его содержимым объекта
            po1.SetImplementationAndProcess(po2.Implementation);
            po1.OnMatchProperties(po2, MatchPropEnum.Object);
            po1.DbEntity.Update();

            bool r = false;
            if (si.SetStdPart(po1))
            {
                r = true;
            }

            if (r)
            {
                // This change flag is added only after the part has been swapped successfully.
                DbEntity.AddChangesFlags(256u);
            }
            return r;
        }

        /// <summary>
        /// Получение значений double
        /// </summary>
        /// <param name="parameterName">Имя параметра</param>
        /// <param name="parameterValue">Значение параметра</param>
        /// <returns></returns>
        public bool GetDoubleParameterValue(string parameterName, out double parameterValue)
        {
            parameterValue = 0;
            if (!AreFlagsSet(Flags.Initialized))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Проставление значения double 
        /// </summary>
        /// <param name="parameterName"></param>
        /// <param name="parameterValue"></param>
        /// <returns></returns>
        public bool SetDoubleParameterValue(string parameterName, double parameterValue)
        {
            if (!AreFlagsSet(Flags.Initialized))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Получение значения string
        /// </summary>
        /// <param name="parameterName">Имя параметра</param>
        /// <param name="parameterValue">Значение параметра</param>
        /// <returns></returns>
        public bool GetStringParameterValue(string parameterName, out string parameterValue)
        {
            parameterValue = null;
            if (!AreFlagsSet(Flags.Initialized))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Установка значения string
        /// </summary>
        /// <param name="parameterName">Имя параметра</param>
        /// <param name="parameterValue">Значение параметра</param>
        /// <returns></returns>
        public bool SetStringParameterValue(string parameterName, string parameterValue)
        {
            if (!AreFlagsSet(Flags.Initialized))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Словарь с набором параметров, которые можно редактировать в данном объекте из меню посредством KmPropEditorForm, KmTitleParamsForm
        /// </summary>
        /// <returns></returns>
        public virtual Dictionary<string, string> GetParameterNames()
        {
            return new Dictionary<string, string>();
        }
        #endregion

        #region Ресурсами
        public override void OnDraw(GeometryBuilder geometryBuilder)
        {
            geometryBuilder.Clear();
            geometryBuilder.Color = Constants.Colors.ByObject;
            geometryBuilder.Is3d = this.Is3d;

            if (this.Is3d)
            {
                OnDraw3d(geometryBuilder);
            }
            else
            {
                OnDraw2d(geometryBuilder);
            }
        }

        /// <summary>
        /// Обработка событий мультикада: копирование и сохранение изменений.
        /// </summary>
        /// <param name="ev"></param>
        /// <param name="param">Дополнительные параметры</param>
        /// <returns>s_Ok для обработанных событий.</returns>
        public override hresult OnEvent(McEntity.Events ev, object param)
        {
            switch (ev)
            {
                case McEntity.Events.Duplicated:
                    // A copy, whether source or target, is marked as a geometry change so that its
                    // 3D solid is rebuilt.
                    TryModify(true);
                    return hresult.s_Ok;

                case McEntity.Events.ConvertedFrom:
                    TryModify(true);
                    return hresult.s_Ok;

                case McEntity.Events.Rebuild:
                    // The id is saved once changes are committed, so a later copy still carries
                    // the source id and Project can reach the source object's project through it.
                    _strID = this.ID.ToString();
                    return hresult.s_Ok;
            }

            return base.OnEvent(ev, param);
        }

        /// <summary>
        /// Проверка возможности модификации объекта
        /// </summary>
        /// <returns></returns>
        public bool TryModify()
        {
            this.TryModify(0);
            return true;
        }

        public override hresult OnUpdate()
        {
            // Saved only while still unset, so a pasted copy keeps the id of the object it was
            // copied from until a ModifiedSaved event overwrites it.
            if (!this.ID.IsNull && _strID == null)
            {
                _strID = this.ID.ToString();
            }

            if (Is3d)
            {
                return OnUpdate3d();
            }
            else
            {
                return OnUpdate2d();
            }
        }
        #endregion

        #region Размещение
        /// <summary>
        /// Размещение объекта в проекте. Вызывается из команды размещения элемента компоновки и из команды расчленения объекта компоновки.
        /// В кассете компоновщика уже есть проект, в который включен данный графический объект.
        /// В кассете есть Initialize. Инициализируем параметры в Initialize несмотря на то, что в part у нас есть способ пересоздать объект полностью посредством SetStandard
        /// </summary>
        public override hresult PlaceObject(McEntity.PlaceFlags placeFlags)
        {
            return PlaceObjectPrivate(placeFlags);
        }

        private hresult PlaceObjectPrivate(McEntity.PlaceFlags placeFlags)
        {
            var entity = this.DbEntity;
            if (entity == null)
            {
                return hresult.e_Fail;
            }

            if (entity.DocumentID.IsNull && !entity.AddToCurrentDocument())
            {
                return hresult.e_Fail;
            }

            // получим рабочий вид текущего проекта
            KmProject prj = KmProject.GetCurrent();
            // The working view is requested for the current project's 3D mode and project type;
            // the object is placed into it.
            KmViewInstance viewInstance = prj.GetOrCreateWorkingViewInstance(null, Point3d.Origin, prj.Is3dMode, true, null, prj.CorrectProjType(KmProject.PrjType.KM));

            // Если будет создаваться в модели
            KmGroup existGr = HostGroup;
            // Records whether the object already belonged to a group before placing. Only a new
            // object is bound to its meta-element further down.
            bool isInitHostGroup = existGr != null;
            if (existGr == null)
            {
                existGr = viewInstance.HostKmGroup;
            }
            else if (existGr != viewInstance.HostKmGroup)
            {
                KmUtil.DbgErrMsg("KmElementInstance.PlaceObject: The active group isn't the same as the elements's group that it's bound to");
                return hresult.e_Fail;
            }

            KmMetaElement metaElement = MetaElement;
            if (metaElement == null)
            {
                metaElement = existGr.Project.CreateMetaElement(existGr, "Element");
            }

            if (metaElement == null)
            {
                return hresult.e_Fail;
            }

            KmElement element = Element;
            if (element == null)
            {
                element = existGr.Project.CreateElementInGroup(existGr);
            }

            if (element == null)
            {
                return hresult.e_Fail;
            }

            #region Вставка объекта
            // An insertion is created only for an entity that is not yet in the project tree, so
            // placing the same object again does not insert it twice.
            if (entity.ProjectNode == null)
            {
                const string mapi = "pri";
                McInsertionNode insNode = element.PrjNode.CreateInsertion(entity.Document, mapi);
                if (insNode == null)
                {
                    return hresult.e_Fail;
                }
                bool blsBinded = insNode.SetObject(entity);
                if (!blsBinded)
                {
                    return hresult.e_Fail;
                }
            }
            #endregion

            //  расположим объект в группе
            if (!isInitHostGroup)
            {
                if (!metaElement.UpdateByTemplate(this, false))
                {
                    return hresult.e_Abort;
                }

                if (!KmGenericObjects.BindKmObject(metaElement, element, false))
                {
                    return hresult.e_Abort;
                }
            }

            SetHostView(viewInstance);

            // Makes sure the entity is marked modified before the change flags are added.
            if (!entity.IsModified)
            {
                TryModify();
            }

            entity.AddChangesFlags(6u);

            return hresult.s_Ok;
        }
        #endregion Размещение

        #region Вид
        /// <summary>
        /// Установка ссылки на родительский вид
        /// </summary>
        /// <param name="viewInstance">Новый родительский вид</param>
        public bool SetHostView(KmViewInstance viewInstance)
        {
            if (viewInstance == null)
            {
                // A null view is accepted only while this object is being copied; the links to the
                // host view are then cleared.
                if (!KmMain.IsObjectInCopyProcessing(this.ID))
                {
                    return false;
                }

                TryModify(false);
                this.DiscardHostView();
            }
            else
            {
                KmElement oldElement = Element;
                KmViewInstance curViewInstance = HostViewInst;
                KmView cView = viewInstance.KmV;

                // Returns early only when the view is the same and either has no view object or
                // already contains the element. Otherwise the object is removed from the old view
                // and added to the new one.
                if (curViewInstance != null && curViewInstance.ID == viewInstance.ID)
                {
                    if (cView == null || cView.Contains(oldElement) > 0)
                    {
                        return true;
                    }
                }

                if (!TryModify(false))
                {
                    return false;
                }

                // выбросим cебя из старого вида
                if (curViewInstance != null)
                {
                    KmView curKmView = curViewInstance.KmV;
                    if (curKmView != null)
                    {
                        curKmView.RemoveKmObjectById(this.ID, curViewInstance);
                    }
                }

                _hostViewId = viewInstance.ID;

                // cView may be null here, since the same-view test above allows it; the object is
                // then added to no view object.
                if (cView != null)
                {
                    cView.AddKmObjectById(this.ID);
                }

                // The graphic type is fixed by the first view the object is placed in and is not
                // changed by later moves.
                if (_iGraphicType == GT_Undefined)
                {
                    _iGraphicType = viewInstance.Is3d ? GT_3d : GT_2d;
                }

                KmGroup viewGroup = viewInstance.HostKmGroup;
                // The colour is copied from the group so that the 3D object matches its assembly
                // colour.
                if (this.Is3d && viewGroup != null)
                {
                    // Для корректного отображения элемента , так как в якето не вставляется вид параметра Color, то задается цвет 
                    this.DbEntity.Color = viewGroup.AsmColor;
                }
            }
            return true;
        }

        /// <summary>
        /// Стирание размещенной ссылки на первичный вид
        /// </summary>
        private void DiscardHostView()
        {
            _hostViewId = McObjectId.Null;
            _tmpHostViewId = McObjectId.Null;
        }
        #endregion

        #region прочее
        /// <summary>
        /// Проверка установки признаков
        /// </summary>
        /// <param name="flags">Проверяемые признаки</param>
        /// <returns></returns>
        private bool AreFlagsSet(Flags flags)
        {
            // True only when all the given flags are set; None is always true.
            return (_flags & flags) == flags;
        }

        private bool IsAnyFlagSet(Flags flags)
        {
            return (_flags & flags) != Flags.None;
        }

        private Flags ResetFlags(Flags flags)
        {
            Flags old = _flags;

            // Checks against the flags already set, so setting or clearing an unchanged flag does
            // not call TryModify.
            if ((_flags & flags) != 0) // если есть какие-то одинаковые
            {
                if (TryModify())
                {
                    _flags &= ~flags;
                }
            }

            return old;
        }

        /// <summary>
        /// Установка признаков
        /// </summary>
        /// <param name="flags">Устанавливемые признаки</param>
        /// <returns>Предыдущие признаки</returns>
        private Flags SetFlags(Flags flags)
        {
            Flags old = _flags;

            // Sets the flags only if some of them are still missing, and only after TryModify
            // succeeds.
            if ((_flags & flags) != flags)
            {
                if (TryModify())
                {
                    _flags |= flags;
                }
            }

            return old;
        }

        private void OnDraw2d(GeometryBuilder geometryBuilder)
        {
        }

        private hresult OnUpdate2d()
        {
            return hresult.s_Ok;
        }

        #region 3D secion
        private void OnDraw3d(GeometryBuilder geometryBuilder)
        {
            if (_3dImpl == null)
            {
                return;
            }
        }

        private hresult OnUpdate3d()
        {
            return hresult.s_Ok;
        }

        /// <summary>
        /// Получает тело объекта без построения
        /// </summary>
        public SolidBody GetSolidBody()
        {
            return GetSolidBody(false);
        }

        public bool BuildSolidBody(SolidBody solidBody)
        {
            if (solidBody == null)
            {
                return false;
            }

            // The target body is cleared first, so on any failure below the caller gets an empty
            // body back.
            solidBody.Clear(true);

            StdItem item = _stdItem;
            if (item == null)
            {
                return false;
            }

            // A copy of the catalogue part is updated and its solid is united into the target; the
            // history is purged so the result does not keep references to the copy.
            var po = item.StdPartRef.GetParametricObjectCopy();
            if (po != null)
            {
                po.DbEntity.Update();
                SolidBody stdPartSolidBody = po.GetSolidBody();
                if (stdPartSolidBody != null)
                {
                    stdPartSolidBody = stdPartSolidBody.CloneAndPurgeHistory();
                    solidBody.BooleanOperation(stdPartSolidBody, PartFeatureOperation.Join);

                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Получает солид, хранящийся в виджете 3d решения
        /// </summary>
        /// <param name="bAlsoBuildIt"></param>
        /// <returns></returns>
        public SolidBody GetSolidBody(bool bAlsoBuildIt)
        {
            if (_3dImpl == null)
            {
                return null;
            }

            var solid = _3dImpl.GetSolidBody();
            // The body is built only when asked for and only when the stored one is empty. It is
            // filled in place in the body held by the 3D helper.
            if (bAlsoBuildIt && solid.IsEmpty)
            {
                BuildSolidBody(solid);
            }

            return solid;
        }
        #endregion

        #region Сериализация
        /// <summary>
        /// Количество данных для идентификации сущности
        /// </summary>
        public override bool _SupportIdStreamOptimization
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Указанный объект поддерживает сериализацию данных в поток MultiCAD.
        /// </summary>
        /// <returns></returns>
        public override bool SupportMcStreamSerialization()
        {
            return true;
        }

        /// <summary>
        /// Запись данных сущности в поток MultiCAD
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        public override hresult write(McStream stream)
        {
            // The field order below must match read() exactly; read() accepts only this main
            // version and rejects all others.
            stream.WriteVersionBlockStart((short)Stream.VersionBlock.Version.Ver104,
                                          0);

            // Written first because read() uses it to decide whether the 3D block further down is
            // present.
            stream.PutBool(Is3d);
            stream.PutEnumerable(_flags);
            bool bHasStdItem = _stdItem != null;
            stream.PutBool(bHasStdItem);
            if (bHasStdItem)
            {
                _stdItem.write(stream);
            }

            stream.PutString(_objectType);
            stream.PutString(_objectSubtype);

            stream.PutMatrix(_tfm);

            stream.PutInt(_iGraphicType);
            stream.PutEnumerable(_sectionType);

            stream.PutId(_hostViewId);

            stream.PutString(_strID); // для того чтобы проверить не сделали ли мы копирование и вставку

            // The 3D block and its trailing false flag go out together; read() skips an extra
            // version block only when that flag is true.
            if (Is3d)
            {
                _3dImpl.write(stream);

                // признак решения модификации солида "старым способом" - больше не используется
                stream.PutBool(false);
            }

            int iCount = _parameterNames.Count;
            stream.PutInt(iCount);
            foreach (var pair in _parameterNames)
            {
                stream.PutString(pair.Key);
                stream.PutString(pair.Value);
            }

            // массив с идентификаторами включенных документов
            stream.PutIdArr(new McObjectId[0]);

            stream.WriteVersionBlockEnd();

            return hresult.s_Ok;
        }

        /// <summary>
        /// Чтение данных сущности из потока MultiCAD
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        public override hresult read(McStream stream)
        {
            short verMain = 0;
            short verSub = 0;

            if (!stream.ReadVersionBlockStart(out verMain, out verSub))
            {
                return hresult.e_Fail;
            }

            if (verMain != (short)Stream.VersionBlock.Version.Ver104)
            {
                return Stream.VersionBlock.NoSupportReadVersion;
            }

            bool b3d;
            if (!stream.GetBool(out b3d))
            {
                return hresult.e_Fail;
            }

            // An object made by the class factory (as a drawing is read) has no 3D helper yet.
            if (_3dImpl == null)
            {
                _3dImpl = new Km3dCommonImpl(this);
            }

            // A stream whose 2D/3D kind differs from the live object is accepted only if the 3D
            // helper allows the switch; otherwise reading fails before any field is touched.
            if (b3d != Is3d)
            {
                if (!_3dImpl.CanChange3dType)
                {
                    return hresult.e_Fail;
                }
            }

            // Every field is reset before any further read, so a failure partway through leaves
            // defaults rather than a mix of old and new state. The 3D check above runs first
            // because it depends on the current Is3d, which Clear would change.
            _flags = Flags.None;
            _stdItem = null; // Описатель параметрической детали
            _objectType = null; // Тип параметрического объекта
            _objectSubtype = null; // Подтип параметрического объекта
            _iGraphicType = GT_Undefined;
            _sectionType = KmObject.KmCompositeSectionType.kUndef; // Вид расчетного сечения
            _hostViewId = McObjectId.Null;
            _strID = null;
            _3dImpl.Clear();

            _parameterNames.Clear();

            if (!stream.GetEnumerable(out _flags))
            {
                return hresult.e_Fail;
            }

            bool bHasStdItem = false;
            if (!stream.GetBool(out bHasStdItem))
            {
                return hresult.e_Fail;
            }

            if (bHasStdItem)
            {
                // Built with the current Is3d, which has not yet been changed to the value just
                // read, so the part descriptor follows the live object's mode.
                _stdItem = new StdItem(this, 0, Is3d);
                if (_stdItem.read(stream).IsFailure())
                {
                    return hresult.e_Fail;
                }
            }

            if (!stream.GetString(out _objectType))
            {
                return hresult.e_Fail;
            }

            if (!stream.GetString(out _objectSubtype))
            {
                return hresult.e_Fail;
            }

            if (!stream.GetMatrix(ref _tfm))
            {
                return hresult.e_Fail;
            }

            if (!stream.GetInt(out _iGraphicType))
            {
                return hresult.e_Fail;
            }

            if (!stream.GetEnumerable(out _sectionType))
            {
                return hresult.e_Fail;
            }

            if (!stream.GetId(ref _hostViewId))
            {
                return hresult.e_Fail;
            }

            if (!stream.GetString(out _strID)) // для того чтобы проверить не сделали ли мы копирование и вставку
            {
                return hresult.e_Fail;
            }

            // The 3D block is read only when the stream says it was written as 3D; this mirrors
            // write(), which emits it only when Is3d was true.
            if (b3d)
            {
                if (!_3dImpl.read(stream))
                {
                    return hresult.e_Fail;
                }

                // в прошлом в какой-то версии записывалось используемое объединени, теперь мы подошли к такому пути
                bool bHasOldSolution = false;
                if (!stream.GetBool(out bHasOldSolution))
                {
                    return hresult.e_Fail;
                }

                // Data from the older layout sits in its own version block, so it is skipped whole
                // rather than parsed.
                if (bHasOldSolution)
                {
                    if (!stream.SeekSkipVersionBlock())
                    {
                        return hresult.e_Fail;
                    }
                }
            }

            // The result of this read is not checked, so a short stream leaves iCount unassigned
            // by the call and the loop runs on whatever it holds.
            int iCount;
            stream.GetInt(out iCount);
            while (iCount-- > 0)
            {
                string str1 = string.Empty;
                if (!stream.GetString(out str1))
                {
                    return hresult.e_Fail;
                }
                string str2 = string.Empty;
                if (!stream.GetString(out str2))
                {
                    return hresult.e_Fail;
                }
                // Dictionary.Add throws on a duplicate key, so a stream that repeats a parameter
                // name raises an exception here instead of returning e_Fail.
                _parameterNames.Add(str1, str2);
            }

            // The id array is read and discarded; it still has to be consumed so the block end
            // lines up, since write() always emits an empty one.
            McObjectId[] ids;
            if (!stream.GetIdArr(out ids))
            {
                return hresult.e_Fail;
            }

            if (!stream.ReadVersionBlockEnd())
            {
                return hresult.e_Fail;
            }

            return hresult.s_Ok;
        }

        #endregion
        #region 3D for Heights

        public bool HasConditionalView => false;

        #endregion
        #endregion
    }
}
