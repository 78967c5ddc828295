using System;
using System.Collections.Generic;
using System.Linq;

using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Text.Rtf;
using Pelvira.Wpf.AttachedProperties.TreeViewAssist;
using Pelvira.Wpf.ViewModels.Commands;

using McKM.Resources;
using McKM.UI;

namespace McKM.ProjectManager.ViewModels
{
    /// <summary>
    /// Класс представления свайного ростверка в иерархическом списке Менеджера проекта.
    /// </summary>
    public class KmMetaPileViewModel : KmNodeViewModel
    {
        #region Constructor

        /// <summary> Представление свайного ростверка в иерархическом списке Менеджера проекта. </summary>
        public KmMetaPileViewModel(KmMetaPile metaPile, KmNodeViewModel parentVM, ITreeViewMultiselectionViewModel treeViewMultiselectionVM) :
            base(metaPile.PrjNode, parentVM, treeViewMultiselectionVM)
        {
            Image = _GetImageSource();
            InternalSynchronize(metaPile);
        }

        #endregion

        #region Public properties

        public override string Name
        {
            get { return m_strName; }
            // The setter ignores the assigned value and only raises a change notification; the
            // displayed name is owned by UpdateName, which reads it from the pile's "peDescr"
            // property.
            set { NotifyPropertyChanged(() => Name); }
        }

        public override bool AllowCopyCommands
        {
            get { return true; }
        }

        public override bool AllowCutCommands
        {
            get { return true; }
        }

        /// <summary> Количество ростверков. </summary>
        public double Count
        {
            get => m_Count;
            set
            {
                // Util.FNE is used as the inequality test for doubles, so a count that differs
                // only within its tolerance neither changes the field nor raises a notification.
                if (Util.FNE(value, m_Count))
                {
                    m_Count = value;
                    NotifyPropertyChanged(() => Count);
                }
            }
        }
        private double m_Count;

        /// <summary> Количество ростверков переопределено. </summary>
        public bool IsCountOverriden
        {
            get => m_IsCountOverriden;
            // Only the synchronization code in this class or a derived one sets the flag, because
            // it must mirror the pile's own IsCountOverriden and not be edited from the tree.
            protected set
            {
                if (value != m_IsCountOverriden)
                {
                    m_IsCountOverriden = value;
                    NotifyPropertyChanged(() => IsCountOverriden);
                }
            }
        }
        private bool m_IsCountOverriden;

        #endregion

        #region Public methods

        /// <summary> Синхронизировать видимую модель с объектом базы данных. </summary>
        /// <returns> Возвращает true - если представление обновилось согласно базе данных. </returns>
        public override bool Synchronize(object modelObject)
        {
            var model = modelObject as KmMetaPile;
            // Any other model type, or null, yields false and leaves the view untouched.
            return model != null && InternalSynchronize(model);
        }

        #endregion

        #region Private methods

        /// <summary> Выполнить синхронизацию с источником данных. </summary>
        /// <returns> Вернет true, если обновились данные, которые может отображать текущее представление. </returns>
        private bool InternalSynchronize(KmMetaPile metaPile)
        {
            // Only name and classifier changes count toward the return value; designation,
            // position, count and property changes still update the node and raise their own
            // notifications but do not make the method return true.
            var bSyncUpdated = false;

            // Имя ростверка.
            if (UpdateName(metaPile))
                bSyncUpdated = true;

            // Обозначение ростверка.
            UpdateDesignation(metaPile);

            // Позиции ростверков.
            UpdatePosition(metaPile);

            // Количество.
            Update_Count(metaPile);

            // Количество переопределено.
            Update_IsCountOverriden(metaPile);

            // Количество экземпляров.
            Update_InstancesCount();

            // Свойства объекта.
            Update_TypeDescriptor(metaPile);

            // Срез типа ростверка в классификаторе.
            if (Update_RfTypeData(metaPile))
                if (!bSyncUpdated)
                    bSyncUpdated = true;

            return bSyncUpdated;
        }

        /// <summary> Обновить имя ростверка. </summary>
        private bool UpdateName(KmMetaPile metaPile)
        {
            if (metaPile != null)
            {
                string name = string.Empty;
                McDynamicProperty pe_descr = metaPile.GetProperty("peDescr");
                if (pe_descr != null)
                {
                    // A non-string value is treated as no name, so the node gets an empty name
                    // rather than a converted value.
                    var value = pe_descr.GetValue();
                    if (value != null && value is string)
                        name = value as string;
                }

                if (!string.IsNullOrEmpty(name))
                {
                    // The text may be stored as RTF; filtering reduces it to plain text with
                    // collapsed whitespace, so the tree never shows markup and repeated spaces do
                    // not cause spurious differences.
                    name = RtfFilter.Filter(name, RtfFormat.TT, RtfFeatures.None, RtfReaderFlags.TrimMultipleWhitespaces);
                }

                // An ordinal-insensitive culture comparison is used here; a name that was
                // non-empty becomes empty when "peDescr" is missing, which still counts as a
                // change.
                if (string.Compare(name, m_strName) != 0)
                {
                    m_strName = name;
                    NotifyPropertyChanged(() => Name);
                    return true;
                }
            }

            return false;
        }
        private string m_strName = string.Empty;

        /// <summary> Обновить обозначение ростверка. </summary>
        private bool UpdateDesignation(KmMetaPile metaPile)
        {
            if (metaPile != null)
            {
                string designation = string.Empty;
                McDynamicProperty pe_design = metaPile.GetProperty("peDesign");
                if (pe_design != null)
                {
                    var value = pe_design.GetValue();
                    if (value != null && value is string)
                        designation = value as string;
                }

                if (!string.IsNullOrEmpty(designation))
                {
                    designation = RtfFilter.Filter(designation, RtfFormat.TT, RtfFeatures.None, RtfReaderFlags.TrimMultipleWhitespaces);
                }

                if (string.Compare(designation, Designation) != 0)
                {
                    Designation = designation;
                    return true;
                }
            }

            return false;
        }

        /// <summary> Обновить номер детали. </summary>
        private bool UpdatePosition(KmMetaPile metaPile)
        {
            if (metaPile != null)
            {
                bool bShowAllPositions = false;
                KmGroup metaPileGroup = metaPile.HostGroup;
                if (metaPileGroup != null)
                {
                    bShowAllPositions = metaPileGroup.ShowAllObjsPosNum;
                }

                // В случае, если свой код позиции предварительно запоминался для 
                // печати поэлементной спецификации, но в настоящий момент требуется
                // отобразить в дереве все позиции ростверка в виде списка.
                if (!bShowAllPositions)
                    bShowAllPositions = metaPile.ShowPositionNum;

                string position = string.Empty;

                if (bShowAllPositions)
                {
                    position = metaPile.GetAllPilesPositionsInStringFormat();
                }
                else
                {
                    position = metaPile.PartPosition;
                }

                if (string.Compare(position, Position) != 0)
                {
                    Position = position;
                    return true;
                }
            }

            return false;
        }

        /// <summary> Обновить количество ростверков. </summary>
        private bool Update_Count(KmMetaPile metaPile)
        {
            if (metaPile != null)
            {
                var metaPilesCount = metaPile.GetCount();
                // Assigning through Count would already compare with tolerance; this check is
                // repeated so the method can report whether anything changed.
                if (Util.FNE(metaPilesCount, Count))
                {
                    Count = metaPilesCount;
                    return true;
                }
            }

            return false;
        }

        /// <summary> Обновить срез данных о ростверке в классификаторе. </summary>
        private bool Update_RfTypeData(KmMetaPile metaPile)
        {
            // Starting from null means that a missing pile, empty type id, no current project or
            // no "PartKM" classifier entry all clear a previously found record.
            RfElementType.RfTypeData rfTypeData = null;

            if (metaPile != null)
            {
                // Запись о подтипе ростверка в таблице классификатора.
                string pileID = metaPile.ObjectTypeID;
                if (!string.IsNullOrEmpty(pileID))
                {
                    RfElementType rfPartsKmElement = null;

                    KmProject prj = KmProject.TryGetCurrent();
                    if (prj != null)
                    {
                        rfPartsKmElement = prj.GetRfElement("PartKM");
                    }

                    RfElementType.RfTypeData foundRfTypeData;
                    if (rfPartsKmElement != null && rfPartsKmElement.GetSubTypeByID(pileID, out foundRfTypeData))
                    {
                        rfTypeData = foundRfTypeData;
                    }
                }
            }

            // Compared by reference: a different record object with equal content still counts as
            // a change and is reassigned.
            if (!ReferenceEquals(rfTypeData, RfTypeData))
            {
                RfTypeData = rfTypeData;
                return true;
            }

            return false;
        }

        /// <summary> Обновить признак переопределения количества ростверков. </summary>
        private bool Update_IsCountOverriden(KmMetaPile metaPile)
        {
            if (metaPile != null)
            {
                bool isCountOverriden = metaPile.IsCountOverriden;

                if (isCountOverriden != IsCountOverriden)
                {
                    IsCountOverriden = isCountOverriden;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Обновить видимые в дереве атрибуты объекта. TypeDescriptor работает, как 
        /// прокси для представления управляемых объектов выносимых в PropertyGrid.
        /// </summary>
        private bool Update_TypeDescriptor(KmMetaPile metaPile)
        {
            if (metaPile == null)
                return false;

            // Until InitTypeDescriptor has created the descriptor, nothing is built; property-grid
            // descriptors are created lazily on first request.
            if (m_TypeDescriptor == null)
                return false;

            // Starts with every currently shown property name; names still present and browsable
            // are removed from this set below, so whatever remains is stale and gets removed from
            // the grid.
            HashSet<string> propToDel = new HashSet<string>();

            List<KmProjectNodePropertyDescriptor> props = m_TypeDescriptor.GetPropertiesList();
            if (props != null && props.Count > 0)
            {
                foreach (KmProjectNodePropertyDescriptor prop in props)
                {
                    if (prop == null)
                        continue;

                    if (!propToDel.Contains(prop.Name))
                        propToDel.Add(prop.Name);
                }
            }

            // обновление данных
            foreach (var metaObjPropName in _sPropSysNamesList)
            {
                if (string.IsNullOrEmpty(metaObjPropName))
                    continue;

                McDynamicProperty metaObjProp = metaPile.GetProperty(metaObjPropName);
                // A property that is missing or not browsable is left in propToDel, so a property
                // that stops being browsable disappears from the grid.
                if (metaObjProp == null || !metaObjProp.IsBrowsable)
                    continue;

                if (propToDel.Contains(metaObjPropName))
                    propToDel.Remove(metaObjPropName);

                KmProjectNodePropertyDescriptor propertyDescriptor = m_TypeDescriptor.GetProperty(metaObjPropName);
                // An existing descriptor is refreshed in place rather than replaced, so grid rows
                // bound to it keep their identity.
                if (propertyDescriptor != null)
                    propertyDescriptor.UpdateProperties();
                else
                {
                    propertyDescriptor = new KmMetaPilePropertyDescriptor(this, metaObjProp);
                    m_TypeDescriptor.AddProperty(propertyDescriptor);
                }
            }

            // удаление свойств
            foreach (var entry in propToDel)
            {
                if (string.IsNullOrEmpty(entry))
                    continue;

                m_TypeDescriptor.RemoveProperty(entry);
            }

            // Returns true whenever the descriptor exists, even if nothing changed, which is why
            // the caller ignores the result.
            return true;
        }

        /// <summary> Инициализация <see cref="KmProjectNodeTypeDescriptor"/> для CustomTypeDescriptor. </summary>
        protected override void InitTypeDescriptor()
        {
            if (m_TypeDescriptor == null)
            {
                // Подготавливаем атрибуты детали для связи с PropertyGrid: "Показать свойства".
                m_TypeDescriptor = new KmProjectNodeTypeDescriptor(true);

                KmMetaPile metaPile = GetKmMetaPile();
                if (metaPile == null)
                    return;

                Update_TypeDescriptor(metaPile);
            }
        }

        /// <summary> Поставщик иконки метаобъекта в зависимости от состояния и типа. </summary>
        protected override System.Windows.Media.ImageSource _GetImageSource()
        {
            return ImageStore.Pile_16x16;
        }

        /// <summary> Создать и насытить командами контекстное меню. </summary>
        static List<ICommandItem> m_ContextMenuCommands = null;

        /// <summary> получить список комманд для контекстного меню </summary>
        protected override System.Collections.Generic.IEnumerable<ICommandItem> GetContextMenu()
        {
            if (m_ContextMenuCommands == null)
            {
                m_ContextMenuCommands = new List<ICommandItem>();
                m_ContextMenuCommands.Add(new CommandSelectedNodeEdit()); // "Редактировать"
                // Null entries act as menu separators.
                m_ContextMenuCommands.Add(null);
                m_ContextMenuCommands.Add(new CommandInclInSpec()); // "Включить в спецификацию"
                m_ContextMenuCommands.Add(new CommandSelectInstances()); // "Выбрать экземпляры в чертеже"
                m_ContextMenuCommands.Add(null);
                m_ContextMenuCommands.Add(new CommandCutSelectedNodes()); // "Удалить"
                m_ContextMenuCommands.Add(new CommandCopySelectedNodes()); // "Копировать"
                m_ContextMenuCommands.Add(new CommandPasteSelectedNodes()); // "Вставить"
                m_ContextMenuCommands.Add(null);
                m_ContextMenuCommands.Add(new CommandDeleteSelectedNodes()); // "Удалить безвозвратно"
            }

            return m_ContextMenuCommands;
        }

        // Получить объект KmMetaPile.
        public KmMetaPile GetKmMetaPile()
        {
            return KmPMHelper.GetKmMetaPile(ProjectNodeID);
        }

        /// <summary>
        /// Получить список всех экземпляров KmPileInst.
        /// </summary>
        /// <param name="instancesList">Список KmPileInst, которые удовлетворяют фильтру - выводится в рамку otSheet.</param>
        /// <param name="bGetOnlyOneInstance">В списке только один экземпляр (true) или все экземпляры, которые удовлетворяют фильтру (false).</param>
        /// <returns>true - если список не пустой, иначе false.</returns>
        public override bool GetInstances(out List<McDbEntity> instancesList, bool bGetOnlyOneInstance)
        {
            // инициализация
            instancesList = new List<McDbEntity>();

            KmMetaPile metaPile = GetKmMetaPile();
            if (metaPile == null)
                return false;

            // получения списка экземпляров выбранного объекта
            List<KmPileInst> instList = metaPile.GetInstances(false);
            if (instList == null)
                return false;

            McDocument sheet = McDocumentsManager.GetActiveSheet();
            if (sheet == null)
                return false;

            foreach (KmPileInst inst in instList)
            {
                // Only instances on the active sheet are collected; instances placed on other
                // documents are skipped.
                if (inst != null && inst.DbEntity.DocumentID == sheet.ID)
                {
                    instancesList.Add(inst.DbEntity);

                    if (bGetOnlyOneInstance)
                        return true;
                }
            }

            // Returns true even when no instance is on the active sheet, so callers should check
            // the list and not only the result.
            return true;
        }

        /// <summary> Выполнить проверку на возможность редактирования объекта. </summary>
        public override bool CanExecute_Edit()
        {
            return true;
        }

        /// <summary> Редактировать данные или начать редактирование видимого объекта. </summary>
        public override void Edit()
        {
            // A node without a project node id cannot be edited, so the request is silently
            // ignored.
            if (ProjectNodeID.IsNull)
                return;

            // The command and its target are passed through static KmPMHelper state, so both must
            // be set before RunCommand.
            KmPMHelper.Command = KmProjectManagerCommand.kMetaPile_Edit;
            KmPMHelper.Command_ProjectNodeID = ProjectNodeID;
            KmPMHelper.RunCommand();
        }

        /// <summary>
        /// Order sets the order in which new descriptors are added to the grid; a name removed from
        /// this list is dropped from the grid on the next synchronization.
        /// </summary>
        static List<string> _sPropSysNamesList = new List<string>
        {
            "peDesign", "peDescr", "objType",
            "pe_M", "prtcount",  "pe_Len", "pe_mass", "pe_massAll",
            "prtpos", "showPnNm"
        };
        #endregion
    }
}
