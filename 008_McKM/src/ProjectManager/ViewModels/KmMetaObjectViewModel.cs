/*
 * Keeps a tree-node view model in step with one KmMetaObject, which it finds by the node's
 * ProjectNodeID. Synchronize copies the model's part number, length, position, designation,
 * material, calculated amount, override flags, section type and reference type data into
 * change-notifying properties. It also rebuilds the property-grid descriptor from a fixed list of
 * property system names. Edits go the other way by another route: Name and Edit never change the
 * model directly, but fill KmPMHelper's static command fields and call RunCommand, so the
 * displayed values change only at a later Synchronize. The context menu list and the property name
 * list are static and shared by every instance.
 */
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Projects;
using Pelvira.Text.Rtf;
using Pelvira.Wpf.AttachedProperties.TreeViewAssist;
using Pelvira.Wpf.ViewModels.Commands;
using McKM.ProjectManager;
using McKM.UI;
using McKM.UI.Converters;
using McKM.UI.Interfaces;
using System;
using System.Collections.Generic;
using System.Windows.Media;
using McKM.Resources;
using static Pelvira.Util;

namespace McKM.ProjectManager.ViewModels
{
    /// <summary>
    /// Класс реализует интерфейс IKmProjectNodeProperties для (кмМетаОбъекта) 
    /// </summary>
    public class KmMetaObjectViewModel : KmNodeViewModel, IKmProjectNodeClearCountOverride
    {
        #region Fields

        public static string stdItemProperty_Standard = "strStandard"; ///< Имя свойства профиля "Нормативный документ"

        public static string stdItemProperty_Section = "strSection"; ///< Имя свойства профиля "Сортамент"

        public static string stdItemProperty_Material = "strMaterial"; ///< Имя свойства профиля "Материал"


        private bool m_IsLengthOverriden = false; ///< Длина переопределена

        private bool m_IsCountOverriden = false; ///< Количество переопределено

        private bool m_IsLinearMeters = false; ///< В линейных метрах

        private string m_strName = string.Empty; ///< название объекта

        private string m_strOverridenLength = string.Empty; ///< длина объекта, введенная вручную

        private string m_strObjectType = string.Empty; ///< Элемент справочника

        /// <summary>
        /// Section type of the model at the last Update_Image that saw a change; Update_Image
        /// compares against it, and _GetImageSource reads it to pick the icon.
        /// </summary>
        private KmObject.KmCompositeSectionType m_SectionType;

        /// <summary>
        /// Calculated amount copied from KmMetaObject.GetCalcAmount; it is a double, not an integer
        /// piece count.
        /// </summary>
        private double m_Count = 0.0;

        /// <summary>
        /// Built on the first GetContextMenu call on any instance and then returned to all of them,
        /// so every node shares the same command objects.
        /// </summary>
        private static List<ICommandItem> m_ContextMenuCommands = null;

        /// <summary>
        /// Property system names that Update_TypeDescriptor may place in the property grid, visited
        /// in this order. A name is shown only when the model returns a browsable property for it,
        /// and descriptor entries whose names are not in this list are removed.
        /// </summary>
        private static List<string> _sPropSysNamesList = new List<string>()
        {
            "prtnumber",
            "prtdsgn",
            "prtlength",
            "prtcount",
            "Mass",
            "prtmass",
            "prflsArea",
            "UniqBoE",
            "m_stndrd",
            "prtmat",
            "objType",
            "isTotalLen",
            "useSyncLength",
            "prtpos",
            "_pos",
        };

        #endregion Fields

        /// <summary>
        /// The base receives metaObject.PrjNode, so metaObject is dereferenced before the body
        /// runs. Synchronize comes first so all displayed values are filled; then the link target
        /// of this node in the current project, if any, is stored in the base field
        /// m_LinkTo_ProjectNodeID.
        /// </summary>
        public KmMetaObjectViewModel(KmMetaObject metaObject, KmNodeViewModel parentVM, ITreeViewMultiselectionViewModel treeViewMultiselectionVM) : base(metaObject.PrjNode, parentVM, treeViewMultiselectionVM)
        {
            Synchronize(metaObject);

            if (metaObject != null)
            {
                McProject prj = KmProject.GetCurrent().Project;
                if (prj != null)
                {
                    // The node is looked up by ProjectNodeID, which the base constructor set from
                    // PrjNode.
                    McPrjNode p_node = prj.GetNode(ProjectNodeID.ToGuid()) as McPrjNode;
                    if (p_node != null && p_node.LinkTo != null)
                    {
                        m_LinkTo_ProjectNodeID = p_node.LinkTo.ID;
                    }
                }
            }
        }

        #region IKmProjectNodeProperties impl

        public override string Name
        {
            get { return m_strName; }
            // The setter never assigns m_strName. It fills KmPMHelper's static command fields for
            // kMetaObject_SetProperty on the prtnumber property, and these must all be set before
            // RunCommand. The visible Name changes only when UpdateName runs later, and it then
            // shows prtnumber plus a length suffix, so reading Name back does not return the
            // assigned text.
            set
            {
                KmPMHelper.Command_DontSynchronizeViewModel = true;
                KmPMHelper.Command = KmProjectManagerCommand.kMetaObject_SetProperty;
                KmPMHelper.Command_ProjectNodeID = ProjectNodeID;
                KmPMHelper.Command_PropertySystemName = "prtnumber";
                KmPMHelper.Command_SetValue = value;
                KmPMHelper.RunCommand();
            }
        }

        /// <summary>
        /// Установленная точно вручную длина. 
        /// Возвращает общую строку длин для профилей имеющих одинаково точно прописанную длину из диалога. 
        /// Если у объекта длина не прописана точно, возвращает пустую строку.
        /// </summary>
        public string strOverridenLength
        {
            get { return m_strOverridenLength; }
            protected set
            {
                // Null is stored as an empty string. A change is raised only if the old value was
                // null or non-empty, so repeated null assignments stay silent.
                if (value == null)
                {
                    if (m_strOverridenLength == null || !Util.IsEmpty(m_strOverridenLength))
                    {
                        m_strOverridenLength = string.Empty;
                        NotifyPropertyChanged(() => strOverridenLength);
                    }
                }
                else if ((m_strOverridenLength == null || string.Compare(value, m_strOverridenLength) != 0))
                {
                    m_strOverridenLength = value;
                    NotifyPropertyChanged(() => strOverridenLength);
                }
            }
        }

        /// <summary>
        /// Длина объекта переопределена вручную.
        /// И заменяет значение из файла конфигурации без синхронизации.
        /// </summary>
        public bool IsLengthOverriden
        {
            get { return m_IsLengthOverriden; }
            protected set
            {
                if (value != m_IsLengthOverriden)
                {
                    m_IsLengthOverriden = value;
                    NotifyPropertyChanged(() => IsLengthOverriden);
                }
            }
        }

        /// <summary>The object instance whose length the object takes (null when none).</summary>
        public McObjectId IdObjInstGetLengthFrom { get; protected set; } = McObjectId.Null;

        /// <summary>
        /// Переопределено количество объектов (прописано вручную).
        /// Количество объектов не подсчитывается, а берется из значения, 
        /// введеного вручную.
        /// </summary>
        public bool IsCountOverriden
        {
            get { return m_IsCountOverriden; }
            protected set
            {
                if (value != m_IsCountOverriden)
                {
                    m_IsCountOverriden = value;
                    NotifyPropertyChanged(() => IsCountOverriden);
                }
            }
        }

        /// <summary>
        /// Имеет ли значение "прокат листовой" в линейных метрах
        /// </summary>
        public bool IsLinearMeters
        {
            get { return m_IsLinearMeters; }
            protected set
            {
                if (value != m_IsLinearMeters)
                {
                    m_IsLinearMeters = value;
                    NotifyPropertyChanged(() => IsLinearMeters);
                }
            }
        }

        public override bool AllowCopyCommands
        {
            get { return true; }
        }

        public override bool AllowCutCommands
        {
            get { return true; }
        }

        /// <summary>
        /// Код (ID) типа объекта
        /// </summary>
        public string ObjectType
        {
            get
            {
                return m_strObjectType;
            }
            protected set
            {
                if (value != m_strObjectType)
                {
                    m_strObjectType = value;
                    NotifyPropertyChanged(() => ObjectType);
                }
            }
        }

        /// <summary>
        /// Суммарное кол-во в ведомоости (без учёта исключений из спецификации, 
        /// но с учётом стоп слов и исключений из ведомости)
        /// </summary>
        public double Count
        {
            get { return m_Count; }
            protected set
            {
                // Change detection uses FNE from Pelvira.Util rather than !=, and a notification
                // is raised only when FNE reports a difference.
                if (FNE(value, m_Count))
                {
                    m_Count = value;
                    NotifyPropertyChanged(() => Count);
                }
            }
        }

        /// <summary>
        /// Names the command that clears a manual count override; ResetCountOverride reaches the
        /// same model call directly.
        /// </summary>
        public KmProjectManagerCommand ClearCountOverrideProjectManagerCommand
        {
            get
            {
                return KmProjectManagerCommand.kMetaObject_ClearCountOverriding;
            }
        }

        #endregion IKmProjectNodeProperties impl

        #region MCV impl

        /// <summary>
        /// Returns false and touches nothing when modelObject is not a KmMetaObject, null included.
        /// </summary>
        public override bool Synchronize(object modelObject)
        {
            KmMetaObject metaObject = modelObject as KmMetaObject;
            return metaObject != null ? InternalSynchronize(metaObject) : false;
        }

        private bool InternalSynchronize(KmMetaObject mo)
        {
            bool isUpdated = false;

            if (UpdatePosition(mo)) isUpdated = true;
            // Only a change of position, of the displayed name or its overridden length string, or
            // of the reference type data makes the result true. UpdateName sits left of && so it
            // still runs after UpdatePosition has returned true.
            if (UpdateName(mo) && !isUpdated) isUpdated = true;
            // Designation, type, material, count, flags, descriptor, image and instance count are
            // refreshed on every sync but do not affect the returned value.
            UpdateDesignation(mo);

            Update_ObjectType(mo);
            Update_Material(mo);
            Update_Count(mo);
            Update_IsLengthOverriden(mo);
            // Assigned directly, without a change check; the auto-property raises no notification.
            IdObjInstGetLengthFrom = mo.IdObjInstGetLengthFrom;
            Update_IsCountOverriden(mo);
            Update_IsLinearMeters(mo);
            Update_TypeDescriptor(mo);
            Update_Image(mo);
            Update_InstancesCount();

            // Update_RfTypeData also sits left of && so it runs on every sync.
            if (Update_RfTypeData(mo) && !isUpdated) isUpdated = true;

            return isUpdated;
        }

        /// <summary>
        /// Обновление модели, на основе объекта.
        /// </summary>
        /// <param name="mo">Объект расчета (профиль).</param>
        private bool UpdateName(KmMetaObject mo)
        {
            // Builds the name from the part number, with RTF formatting filtered to plain text,
            // followed by a length suffix. Example: part number N, length 1500.4, not linear and
            // not overridden gives N, L=1500, because F0 rounds to whole units. With an overridden
            // length the name becomes N, L= and the number 1500 goes to strOverridenLength
            // instead.
            if (mo != null)
            {
                string strName = mo.PartNumber;
                if (!string.IsNullOrEmpty(strName))
                {
                    strName = RtfFilter.Filter(strName, RtfFormat.TT, RtfFeatures.None, RtfReaderFlags.None);
                }

                bool isRfLinear = mo.IsLinearMeters;
                string strAdditional_Length = string.Empty;
                string strLengthOverriden = string.Empty;
                if (isRfLinear)
                {
                    // Linear-meter objects show no length value; the suffix is L, followed by
                    // Strings.Rf_MP, later wrapped in parentheses.
                    strAdditional_Length = "L, " + Strings.Rf_MP;
                }
                else
                {
                    if (mo.IsLengthOverriden)
                    {
                        strAdditional_Length += "L=";
                        strLengthOverriden += mo.GetLength().ToString("F0");
                    }
                    else
                        strAdditional_Length = strAdditional_Length + "L=" + mo.GetLength().ToString("F0");
                }

                // The separator is added only when there is both a name and some suffix, so an
                // empty part number yields just L=1500.
                if (!string.IsNullOrEmpty(strName) && (!string.IsNullOrEmpty(strAdditional_Length) || !string.IsNullOrEmpty(strLengthOverriden)))
                {
                    strName += ", ";
                }
                if (!string.IsNullOrEmpty(strAdditional_Length))
                {
                    if (isRfLinear) strName += "(";
                    strName += strAdditional_Length;
                    if (isRfLinear) strName += ")";
                }

                // The result is true when either the name or the overridden length string changed.
                // m_strName is written directly and Name is notified by hand, because the Name
                // setter sends a command instead of storing a value.
                bool bEdited = false;
                if (string.Compare(strName, m_strName) != 0)
                {
                    m_strName = strName;
                    NotifyPropertyChanged(() => Name);
                    bEdited = true;
                }

                if (string.Compare(strOverridenLength, strLengthOverriden) != 0)
                {
                    // Going through the strOverridenLength setter raises that property's own
                    // change notification.
                    strOverridenLength = strLengthOverriden;
                    if (!bEdited)
                        bEdited = true;
                }

                return bEdited;
            }
            return false;
        }

        private bool UpdateDesignation(KmMetaObject mo)
        {
            if (mo != null)
            {
                // The RTF-filtered designation replaces Designation only when it differs; a null
                // or empty PartDesignation is compared unfiltered.
                string strDesignation = mo.PartDesignation;
                if (!string.IsNullOrEmpty(strDesignation))
                {
                    strDesignation = RtfFilter.Filter(strDesignation, RtfFormat.TT, RtfFeatures.None, RtfReaderFlags.None);
                }

                if (string.Compare(strDesignation, Designation) != 0)
                {
                    Designation = strDesignation;
                    return true;
                }
            }
            return false;
        }

        private bool UpdatePosition(KmMetaObject mo)
        {
            if (mo != null)
            {
                // The host group's ShowProfilesPosNum setting chooses the source: the assembly
                // position number when set, otherwise PartPosition. Without a host group,
                // PartPosition is used.
                bool bShowProfilesPosNum = false;
                KmGroup hostGrp = mo.HostGroup;
                if (hostGrp != null)
                {
                    bShowProfilesPosNum = hostGrp.ShowProfilesPosNum;
                }

                string strPosition = string.Empty;
                if (bShowProfilesPosNum)
                {
                    strPosition = mo.AsmPosition.ToString();
                }
                else
                {
                    strPosition = mo.PartPosition;
                }

                if (string.Compare(strPosition, Position) != 0)
                {
                    Position = strPosition;
                    return true;
                }
            }
            return false;
        }

        private bool Update_ObjectType(KmMetaObject mo)
        {
            if (mo != null)
            {
                string strObjectType = mo.ObjectTypeID;
                if (string.Compare(ObjectType, strObjectType) != 0)
                {
                    ObjectType = strObjectType;
                    return true;
                }
            }
            return false;
        }

        private bool Update_Material(KmMetaObject mo)
        {
            if (mo != null)
            {
                string strMaterial = mo.PartMaterial;
                if (string.Compare(Material, strMaterial) != 0)
                {
                    Material = strMaterial;
                    return true;
                }
            }
            return false;
        }

        private bool Update_Count(KmMetaObject mo)
        {
            if (mo != null)
            {
                // The amount is re-read from GetCalcAmount and compared with FNE, as in the Count
                // setter.
                double newCount = mo.GetCalcAmount();
                if (FNE(newCount, Count))
                {
                    Count = newCount;
                    return true;
                }
            }
            return false;
        }

        private bool Update_RfTypeData(KmMetaObject metaObj)
        {
            // Starts as null, so a missing object, an empty ObjectTypeID, no current project, no
            // PartKM element or an unknown subtype all leave RfTypeData cleared.
            RfElementType.RfTypeData rfTypeData_actual = null;

            if (metaObj != null)
            {
                string actualRfType = metaObj.ObjectTypeID;

                if (!string.IsNullOrEmpty(actualRfType))
                {
                    RfElementType elementTypeByObjectType = null;
                    KmProject curPrj = KmProject.TryGetCurrent(); ;
                    if (curPrj != null)
                    {
                        // The subtype is looked up by the object's type ID under the PartKM
                        // reference element.
                        elementTypeByObjectType = curPrj.GetRfElement("PartKM");
                    }
                    RfElementType.RfTypeData rfTypeData;
                    if (elementTypeByObjectType != null && elementTypeByObjectType.GetSubTypeByID(actualRfType, out rfTypeData))
                    {
                        rfTypeData_actual = rfTypeData;
                    }
                }
            }

            // RfTypeData is reassigned, and true returned, only when != reports a difference from
            // the current value.
            if (rfTypeData_actual != RfTypeData)
            {
                RfTypeData = rfTypeData_actual;
                return true;
            }
            return false;
        }

        private bool Update_IsCountOverriden(KmMetaObject mo)
        {
            if (mo != null)
            {
                bool isCountOverriden = mo.IsCountOverriden;
                if (isCountOverriden != IsCountOverriden)
                {
                    IsCountOverriden = isCountOverriden;
                    return true;
                }
            }
            return false;
        }

        private bool Update_IsLengthOverriden(KmMetaObject mo)
        {
            if (mo != null)
            {
                bool isLengthOverriden = mo.IsLengthOverriden;
                if (isLengthOverriden != IsLengthOverriden)
                {
                    IsLengthOverriden = isLengthOverriden;
                    return true;
                }
            }
            return false;
        }

        private bool Update_IsLinearMeters(KmMetaObject mo)
        {
            if (mo != null)
            {
                bool isLinearMeters = mo.IsLinearMeters;
                if (isLinearMeters != IsLinearMeters)
                {
                    IsLinearMeters = isLinearMeters;
                    return true;
                }
            }
            return false;
        }

        private bool Update_Image(KmMetaObject mo)
        {
            if (mo != null)
            {
                KmObject.KmCompositeSectionType compositeSectionType = mo.SectionType;
                if (compositeSectionType != m_SectionType)
                {
                    m_SectionType = compositeSectionType;

                    // Image is rebuilt after m_SectionType is updated, because _GetImageSource
                    // reads that field.
                    Image = _GetImageSource();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Reconciles the descriptor with the model in three passes. Example: the descriptor holds
        /// prtcount and prtpos, and the model has browsable prtnumber and prtcount. Then prtcount
        /// is refreshed with UpdateProperties, prtnumber gets a new KmMetaObjectPropertyDescriptor,
        /// and prtpos, left in the stale set, is removed. Returns true whenever both the object and
        /// the descriptor exist, even when nothing changed.
        /// </summary>
        private bool Update_TypeDescriptor(KmMetaObject metaObj)
        {
            if (metaObj == null)
            {
                return false; //метаобъект не обновлен.
            }

            // Nothing happens until InitTypeDescriptor has created the descriptor, so syncs before
            // that leave the property grid unbuilt.
            if (m_TypeDescriptor == null)
            {
                return false; //дескриптор не обновлен.
            }

            // Collects every name now in the descriptor; names still in this set after the next
            // loop are stale.
            HashSet<string> propSysNames = new HashSet<string>();
            List<KmProjectNodePropertyDescriptor> curPropertiesList = m_TypeDescriptor.GetPropertiesList();
            if (curPropertiesList != null && curPropertiesList.Count > 0)
            {
                foreach (KmProjectNodePropertyDescriptor propDescr in curPropertiesList)
                {
                    if (propDescr != null && !propSysNames.Contains(propDescr.Name))
                        propSysNames.Add(propDescr.Name);
                }
            }

            foreach (string propSysName in _sPropSysNamesList)
            {
                if (!string.IsNullOrEmpty(propSysName))
                {
                    McDynamicProperty prop = metaObj.GetProperty(propSysName);
                    // Absent or non-browsable properties are skipped, so any existing entry for
                    // them stays in the stale set and is removed.
                    if ((prop != null) && prop.IsBrowsable)
                    {
                        if (propSysNames.Contains(propSysName))
                            propSysNames.Remove(propSysName);

                        KmProjectNodePropertyDescriptor propDescr = m_TypeDescriptor.GetProperty(propSysName);
                        if (propDescr != null)
                        {
                            propDescr.UpdateProperties();
                        }
                        else
                        {
                            // New descriptors are bound to this view model and to the model's
                            // property object.
                            propDescr = new KmMetaObjectPropertyDescriptor(this, prop);
                            m_TypeDescriptor.AddProperty(propDescr);
                        }
                    }
                }
            }

            foreach (string propSysName in propSysNames)
            {
                if (!string.IsNullOrEmpty(propSysName))
                {
                    m_TypeDescriptor.RemoveProperty(propSysName);
                }
            }

            return true;
        }

        /// <summary>
        /// Creates the descriptor once, even when the meta object cannot be found. In that case it
        /// stays empty until a later Synchronize fills it.
        /// </summary>
        protected override void InitTypeDescriptor()
        {
            if (m_TypeDescriptor == null)
            {
                m_TypeDescriptor = new KmProjectNodeTypeDescriptor(true);

                KmMetaObject mo = GetMetaObject();
                if (mo == null)
                {
                    return;
                }

                Update_TypeDescriptor(mo);
            }
        }

        /// <summary>
        /// The list is cached in the static field, so every instance returns the same list. Null
        /// entries are stored between groups of commands.
        /// </summary>
        protected override IEnumerable<ICommandItem> GetContextMenu()
        {
            if (m_ContextMenuCommands == null)
            {
                m_ContextMenuCommands = new List<ICommandItem>();
                m_ContextMenuCommands.Add(new CommandSelectedNodeEdit());
                m_ContextMenuCommands.Add(new CommandInclInSpec());
                m_ContextMenuCommands.Add(new CommandSelectInstances());
                m_ContextMenuCommands.Add(null);
                m_ContextMenuCommands.Add(new CommandCutSelectedNodes());
                m_ContextMenuCommands.Add(new CommandCopySelectedNodes());
                m_ContextMenuCommands.Add(new CommandPasteSelectedNodes());
                m_ContextMenuCommands.Add(null);
                m_ContextMenuCommands.Add(new CommandDeleteSelectedNodes());
            }
            return m_ContextMenuCommands;
        }

        #endregion MCV impl

        #region KmMetaObject Methods

        /// <summary>
        /// Получить метаобъект, связанный с данным VM
        /// </summary>
        /// <returns></returns>
        public KmMetaObject GetMetaObject()
        {
            // Resolves the model through KmPMHelper by ProjectNodeID on each call; callers in this
            // class treat a null result as no object.
            return KmPMHelper.GetMetaObject(ProjectNodeID);
        }

        /// <summary>
        /// Метод возвращает список экземпляров метаобъекта на активном листе
        /// </summary>
        /// <param name="instancesList">[OUT] Список экземпляров метаобъекта на активном листе</param>
        /// <param name="bGetOnlyOneInstance">true - один элемент в списке instancesList</param>
        /// <returns>true - список экземпляров получен</returns>
        public override bool GetInstances(out List<McDbEntity> instancesList, bool bGetOnlyOneInstance)
        {
            // The out list is created first, so it is non-null on every return. The result is
            // false only when the model, its instance list or the active sheet is missing; true
            // with an empty list means no instance lies on the active sheet.
            instancesList = new List<McDbEntity>();

            KmMetaObject mo = GetMetaObject();
            if (mo == null)
            {
                return false;
            }

            List<KmObjectInstance> instances = mo.GetInstances(false);
            if (instances == null)
            {
                return false;
            }

            McDocument actSheet = McDocumentsManager.GetActiveSheet();
            if (actSheet == null)
            {
                return false;
            }

            foreach (KmObjectInstance objInst in instances)
            {
                if (objInst == null)
                    continue;

                // Only instances whose drawing entity belongs to the active sheet are kept; with
                // bGetOnlyOneInstance the loop stops after the first match.
                if (objInst.DbEntity.DocumentID == actSheet.ID)
                {
                    instancesList.Add(objInst.DbEntity);
                    if (bGetOnlyOneInstance)
                        break;
                }
            }
            return true;
        }

        /// <summary>
        /// Возвращает id объекта расчета (лист, фасонка, растяжка), с которого была установлена длина объекта
        /// </summary>
        /// <returns>id объекта расчета, с которого была установлена длина объекта</returns>
        public McObjectId Get_ObjID_LengthIsSetFrom()
        {
            // Follows the model's IdActualObjInstLengthIsSetFrom to a KmObjectInstance and returns
            // that instance's drawing entity ID. A missing link at any step yields
            // McObjectId.Null.
            KmMetaObject mo = GetMetaObject();
            if (mo != null)
            {
                if (!mo.IdActualObjInstLengthIsSetFrom.IsNull)
                {
                    KmObjectInstance objInst = McObjectManager.GetObject(mo.IdActualObjInstLengthIsSetFrom) as KmObjectInstance;
                    if (objInst != null)
                    {
                        McDbEntity dbEnt = objInst.DbEntity;
                        if (dbEnt != null)
                        {
                            return dbEnt.ID;
                        }
                    }
                }
            }
            return McObjectId.Null;
        }

        #endregion KmMetaObject Methods

        protected override ImageSource _GetImageSource()
        {
            return SectionTypeToImageConverter.GetImageBySectionType(m_SectionType, false);
        }

        /// <summary>
        /// Событие, обрабатываемое при изменении точности вычислений.
        /// </summary>
        public override void OnPrecisionChanged()
        {
            // The Count change is raised again so bindings re-read it before the base class
            // handles the precision change.
            NotifyPropertyChanged(() => Count);
            base.OnPrecisionChanged();
        }


        #region IKmProjectNodeClearCountOverride impl

        /// <summary>
        /// Убрать переопределение количества
        /// </summary>
        public void ResetCountOverride()
        {
            // Clears the override on the model directly; IsCountOverriden and Count here change
            // only at the next Synchronize.
            KmMetaObject metaObj = GetMetaObject();
            if (metaObj != null)
            {
                metaObj.ClearCountOverriding();
            }
        }

        #endregion IKmProjectNodeClearCountOverride impl

        #region Edit
        public override bool CanExecute_Edit()
        {
            return true;
        }

        public override void Edit()
        {
            // A node without an ID has no model to edit, so no command is sent.
            if (ProjectNodeID.IsNull)
            {
                return;
            }

            // As with Name, the static command fields must be set before RunCommand.
            KmPMHelper.Command = KmProjectManagerCommand.kMetaObject_Edit;
            KmPMHelper.Command_ProjectNodeID = ProjectNodeID;
            KmPMHelper.RunCommand();
        }
        #endregion
    }
}
