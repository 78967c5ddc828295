/*
 * Keeps a project manager tree node for a stair fence in step with its database object. The
 * constructor and Synchronize both go through InternalSynchronize, which copies the name,
 * position, count, override flag, instance count, property grid descriptors and classifier record
 * into bindable properties, raising notifications only when a value changes. InitTypeDescriptor
 * creates the property descriptor set once, and every later synchronization refreshes it. Context
 * menu lists are built once for each parent group project type and shared by all fence nodes
 * through a static cache. Edit and GetInstances reach the fence object again through this node's
 * project node ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Media;

using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Wpf.AttachedProperties.TreeViewAssist;
using Pelvira.Wpf.ViewModels.Commands;

using McKM.Resources;
using McKM.UI;
using McKM.UI.Interfaces;
using MetaFenceKM = McKM.KmMetaFence;

namespace McKM.ProjectManager.ViewModels
{
    /// <summary>
    /// Класс представления ограждения лестницы в иерархическом списке Менеджера проекта.
    /// </summary>
    public class KmMetaFenceViewModel : KmNodeViewModel, IKmProjectNodeClearCountOverride
    {
        #region Constructor

        /// <summary> Представление проектной детали в иерархическом списке Менеджера проекта. </summary>
        public KmMetaFenceViewModel(MetaFenceKM metaFence, KmNodeViewModel parentVM, ITreeViewMultiselectionViewModel treeViewMultiselectionVM) :
            base(metaFence.PrjNode, parentVM, treeViewMultiselectionVM)
        {
            // The icon is fixed, since _GetImageSource returns the same image whatever the fence's
            // state.
            Image = _GetImageSource();

            // в КМ Ограждения не имеют обозначения
            Designation = Strings.Cust_production;

            // The first sync fills the name, position, count and other values; its result is
            // ignored because there is no earlier state to compare with.
            InternalSynchronize(metaFence);
        }

        #endregion

        #region Public properties

        public override string Name
        {
            get { return m_strName; }
            // The setter ignores the value. Name is rebuilt only in UpdateName from the instance
            // dimensions, so assigning it just raises the change notification again.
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

        /// <summary> Количество ограждений. </summary>
        public double Count
        {
            get => m_Count;
            set
            {
                if (Util.FNE(value, m_Count))
                {
                    m_Count = value;
                    NotifyPropertyChanged(() => Count);
                }
            }
        }
        private double m_Count;

        /// <summary> Количество ограждений переопределено. </summary>
        public bool IsCountOverriden
        {
            get => m_IsCountOverriden;
            // Outside code can't set this; within this class it is set only from the model, in
            // Update_IsCountOverriden.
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

        /// <summary>
        /// The same fixed command value is returned for every fence node.
        /// </summary>
        public KmProjectManagerCommand ClearCountOverrideProjectManagerCommand => KmProjectManagerCommand.kKmMetaFence_ClearCountOverriding;

        #endregion

        #region Public methods

        /// <summary> Синхронизировать видимую модель с объектом базы данных. </summary>
        /// <returns> Возвращает true - если представление обновилось согласно базе данных. </returns>
        public override bool Synchronize(object modelObject)
        {
            var model = modelObject as MetaFenceKM;
            // A null or non-fence object returns false and leaves the view untouched.
            return model != null && InternalSynchronize(model);
        }

        #endregion

        #region Private methods

        /// <summary> Выполнить синхронизацию с источником данных. </summary>
        /// <returns> Вернет true, если обновились данные, которые может отображать текущее представление. </returns>
        private bool InternalSynchronize(MetaFenceKM metaFence)
        {
            // Only a name change or a classifier record change sets the result. The position,
            // count, override flag, instance count and descriptor updates still run and raise
            // their own notifications, but they don't affect the return value.
            var bSyncUpdated = false;

            // Имя ограждения.
            if (UpdateName(metaFence))
                bSyncUpdated = true;

            // Номер детали ограждения.
            UpdatePosition(metaFence);

            // Количество.
            Update_Count(metaFence);

            // Количество переопределено.
            Update_IsCountOverriden(metaFence);

            // Количество экземпляров.
            Update_InstancesCount();

            // Свойства объекта.
            Update_TypeDescriptor(metaFence);

            // Срез типа ограждения в классификаторе.
            if (Update_RfTypeData(metaFence))
                if (!bSyncUpdated)
                    bSyncUpdated = true;

            return bSyncUpdated;
        }

        /// <summary> Обновить имя ограждения. </summary>
        private bool UpdateName(MetaFenceKM metaFence)
        {
            if (metaFence != null)
            {
                string strName = string.Empty;

                // The name comes from the first instance only. For example, Len_L 1200 and Len_H
                // 900 give "1200 x 900"; the dimensions of other instances are not used.
                List<KmFenceInst> instList = metaFence.GetInstances(false);
                if (instList != null && instList.Count > 0)
                {
                    KmFenceInst firstFenceInst = instList[0];
                    if (firstFenceInst != null)
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.Append(firstFenceInst.Len_L.ToString());
                        sb.Append(" x ");
                        sb.Append(firstFenceInst.Len_H.ToString());

                        strName = sb.ToString();
                    }
                }

                // With no instances, or a null first one, strName stays empty. A fence that loses
                // all its instances therefore gets an empty name and a notification.
                if (string.Compare(strName, m_strName) != 0)
                {
                    m_strName = strName;
                    NotifyPropertyChanged(() => Name);
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// Backing value for Name; the rebuilt name is compared with it to decide whether to
        /// notify.
        /// </summary>
        private string m_strName = string.Empty;

        /// <summary> Обновить номер детали ограждения. </summary>
        private bool UpdatePosition(MetaFenceKM metaFence)
        {
            if (metaFence != null)
            {
                // Without a host group, the fence's own part position is shown.
                bool bShowAllPositions = false;
                KmGroup metaFenceGroup = metaFence.HostGroup;
                if (metaFenceGroup != null)
                {
                    bShowAllPositions = metaFenceGroup.ShowAllObjsPosNum;
                }

                string position = string.Empty;
                
                if (bShowAllPositions)
                {
                    // AsmPosition is formatted with ToString, while PartPosition is used as it is.
                    position = metaFence.AsmPosition.ToString();
                }
                else
                {
                    position = metaFence.PartPosition;
                }

                // Position is assigned only when the text differs. The bool result is discarded by
                // InternalSynchronize.
                if (string.Compare(position, Position) != 0)
                {
                    Position = position;
                    return true;
                }
            }

            return false;
        }

        /// <summary> Обновить количество ограждений. </summary>
        private bool Update_Count(MetaFenceKM metaFence)
        {
            if (metaFence != null)
            {
                var metaFencesCount = metaFence.GetCount();
                // The assignment goes through the Count setter, which compares the values again
                // before it notifies.
                if (Util.FNE(metaFencesCount, Count))
                {
                    Count = metaFencesCount;
                    return true;
                }
            }

            return false;
        }

        /// <summary> Обновить срез данных об ограждении в классификаторе. </summary>
        private bool Update_RfTypeData(MetaFenceKM metaFence)
        {
            // This starts as null, so any failed step clears RfTypeData: no type ID, no current
            // project, no "PartKM" element, or an ID not found.
            RfElementType.RfTypeData rfTypeData = null;

            if (metaFence != null)
            {
                // Запись об ограждении в таблице классификатора.
                string fenceID = metaFence.ObjectTypeID;
                if (!string.IsNullOrEmpty(fenceID))
                {
                    RfElementType rfPartsKmElement = null;

                    KmProject prj = KmProject.TryGetCurrent();
                    if (prj != null)
                    {
                        rfPartsKmElement = prj.GetRfElement("PartKM");
                    }

                    RfElementType.RfTypeData foundRfTypeData;
                    if (rfPartsKmElement != null && rfPartsKmElement.GetSubTypeByID(fenceID, out foundRfTypeData))
                    {
                        rfTypeData = foundRfTypeData;
                    }
                }
            }

            // The records are compared by reference, so a lookup that returns a different object
            // with the same content still counts as a change and makes the sync return true.
            if (!ReferenceEquals(rfTypeData, RfTypeData))
            {
                RfTypeData = rfTypeData;
                return true;
            }

            return false;
        }

        /// <summary> Обновить признак переопределения количества ограждений. </summary>
        private bool Update_IsCountOverriden(MetaFenceKM metaFence)
        {
            if (metaFence != null)
            {
                bool isCountOverriden = metaFence.IsCountOverriden;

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
        private bool Update_TypeDescriptor(MetaFenceKM metaFence)
        {
            if (metaFence == null)
                return false;

            // Until InitTypeDescriptor has created the descriptor set, synchronization skips this
            // step entirely.
            if (m_TypeDescriptor == null)
                return false;

            // Every existing descriptor name is first marked for removal. Names still present and
            // browsable on the model are unmarked below, so whatever is left at the end is stale.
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

                // A property that is missing on the model or not browsable stays marked. Its
                // descriptor is therefore removed, for example when a property becomes
                // non-browsable.
                McDynamicProperty metaObjProp = metaFence.GetProperty(metaObjPropName);
                if (metaObjProp == null || !metaObjProp.IsBrowsable)
                    continue;

                if (propToDel.Contains(metaObjPropName))
                    propToDel.Remove(metaObjPropName);

                KmProjectNodePropertyDescriptor propertyDescriptor = m_TypeDescriptor.GetProperty(metaObjPropName);
                // Existing descriptors are refreshed in place; new ones are bound to this view
                // model and the model property.
                if (propertyDescriptor != null)
                    propertyDescriptor.UpdateProperties();
                else
                {
                    propertyDescriptor = new KmMetaFencePropertyDescriptor(this, metaObjProp);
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

            // Returns true whenever the descriptor set exists, whether or not anything changed;
            // InternalSynchronize ignores the value.
            return true;
        }

        /// <summary> Инициализация <see cref="KmProjectNodeTypeDescriptor"/> для CustomTypeDescriptor. </summary>
        protected override void InitTypeDescriptor()
        {
            // This runs once. The empty descriptor set stays even if the fence can't be found, so
            // it is filled later only by InternalSynchronize.
            if (m_TypeDescriptor == null)
            {
                // Подготавливаем атрибуты детали для связи с PropertyGrid: "Показать свойства".
                m_TypeDescriptor = new KmProjectNodeTypeDescriptor(true);

                MetaFenceKM metaFence = GetKmMetaFence();
                if (metaFence == null)
                    return;

                Update_TypeDescriptor(metaFence);
            }
        }

        /// <summary> Поставщик иконки метаобъекта в зависимости от состояния и типа. </summary>
        protected override ImageSource _GetImageSource()
        {
            return ImageStore.Fence_16x16;
        }

        /// <summary>
        /// A static cache keyed by the parent group's project type. The same command objects serve
        /// every fence node under a group of that type.
        /// </summary>
        private static Dictionary<KmProject.PrjType, List<ICommandItem>> m_ContextMenuCommands = new Dictionary<KmProject.PrjType, List<ICommandItem>>();

        /// <summary> получить список комманд для контекстного меню </summary>
        protected override System.Collections.Generic.IEnumerable<ICommandItem> GetContextMenu()
        {
            // A node that is not directly under a KmGroupNodeViewModel uses the Unk entry, which
            // gets no fence specification command.
            var groupTypeParent = KmProject.PrjType.Unk;
            if (Parent is KmGroupNodeViewModel)
            {
                var prntGroupNode = Parent as KmGroupNodeViewModel;
                groupTypeParent = prntGroupNode.GroupPrjType;
            }

            // Once a list exists for this group type, it is returned without being rebuilt.
            if (m_ContextMenuCommands.ContainsKey(groupTypeParent))
                return m_ContextMenuCommands[groupTypeParent];

            m_ContextMenuCommands[groupTypeParent] = new List<ICommandItem>();
            m_ContextMenuCommands[groupTypeParent].Add(new CommandSelectedNodeEdit()); // "Редактировать"
            m_ContextMenuCommands[groupTypeParent].Add(null);

            // Only AC, RF and KM groups get the fence specification command, and it is created
            // with that group type.
            if (KmProject.PrjType.AC == groupTypeParent || KmProject.PrjType.RF == groupTypeParent || KmProject.PrjType.KM == groupTypeParent)
                m_ContextMenuCommands[groupTypeParent].Add(new CommandFenceSpecifications(groupTypeParent)); // "Спецификация ограждения"

            m_ContextMenuCommands[groupTypeParent].Add(new CommandInclInSpec()); // "Включить в спецификацию"
            m_ContextMenuCommands[groupTypeParent].Add(new CommandSelectInstances()); // "Выбрать экземпляры в чертеже"
            m_ContextMenuCommands[groupTypeParent].Add(null);
            m_ContextMenuCommands[groupTypeParent].Add(new CommandCutSelectedNodes()); // "Удалить"
            m_ContextMenuCommands[groupTypeParent].Add(new CommandCopySelectedNodes()); // "Копировать"
            m_ContextMenuCommands[groupTypeParent].Add(new CommandPasteSelectedNodes()); // "Вставить"
            m_ContextMenuCommands[groupTypeParent].Add(null);
            m_ContextMenuCommands[groupTypeParent].Add(new CommandDeleteSelectedNodes()); // "Удалить безвозвратно"

            return m_ContextMenuCommands[groupTypeParent];
        }

        // Получить объект KmMetaFence.
        public MetaFenceKM GetKmMetaFence()
        {
            // The fence is looked up again on every call. The result may be null, and the callers
            // check for it.
            return KmPMHelper.GetKmMetaFence(ProjectNodeID);
        }

        /// <summary>
        /// Получить список всех экземпляров KmFenceInst.
        /// </summary>
        /// <param name="instancesList">Список KmFenceInst, которые удовлетворяют фильтру - выводится в рамку otSheet.</param>
        /// <param name="bGetOnlyOneInstance">В списке только один экземпляр (true) или все экземпляры, которые удовлетворяют фильтру (false).</param>
        /// <returns>true - если список не пустой, иначе false.</returns>
        public override bool GetInstances(out List<McDbEntity> instancesList, bool bGetOnlyOneInstance)
        {
            // инициализация
            instancesList = new List<McDbEntity>();

            // instancesList is non-null on every return, even when false is returned.
            MetaFenceKM metaFen = GetKmMetaFence();
            if (metaFen == null)
                return false;

            // получения списка экземпляров выбранного объекта
            List<KmFenceInst> instList = metaFen.GetInstances(false);
            if (instList == null)
                return false;

            // Only instances whose entity lies in the active sheet are collected.
            McDocument sheet = McDocumentsManager.GetActiveSheet();
            if (sheet == null)
                return false;

            foreach (KmFenceInst inst in instList)
            {
                if (inst != null && inst.DbEntity.DocumentID == sheet.ID)
                {
                    instancesList.Add(inst.DbEntity);

                    // When bGetOnlyOneInstance is set, the loop stops at the first match, so the
                    // list holds at most one entity.
                    if (bGetOnlyOneInstance)
                        return true;
                }
            }

            // Reached whenever the fence, the instance list and the active sheet exist, even if
            // nothing matched and the list is empty.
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
            // A null node ID means there is no database object to edit, so nothing runs.
            if (ProjectNodeID.IsNull)
                return;

            // Command and Command_ProjectNodeID are set on KmPMHelper itself rather than passed as
            // arguments, so both must be assigned before RunCommand.
            KmPMHelper.Command = KmProjectManagerCommand.kMetaFence_Edit;
            KmPMHelper.Command_ProjectNodeID = ProjectNodeID;
            KmPMHelper.RunCommand();
        }

        /// <summary>
        /// Names of the model properties that may appear in the property grid.
        /// Update_TypeDescriptor removes descriptors whose names are not in this list.
        /// </summary>
        static List<string> _sPropSysNamesList = new List<string>
        {
            "feDesign", "feDescr", "objType",
            "prtpos", "_pos", "prtcount", "fe_Mass", "fe_MassAll",
            "L", "H"
        };
        #endregion
    }
}
