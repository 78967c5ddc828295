/*
 * Keeps a tree-node view model in step with one KmMetaPlate, which it finds by ProjectNodeID.
 * Synchronize reads the plate's dynamic properties plateDesignation, plateName and plateMaterial,
 * with position, count, override flag and reference type data, into change-notifying properties.
 * It also reconciles the property-grid descriptor with a fixed list of property system names. Name
 * and Edit send commands through KmPMHelper's static fields instead of changing the plate. The
 * constructor subscribes to KmPMHelper.OnFormationRolledMetalSpecChanged so the descriptor is
 * refreshed when that event is raised; the context menu and name lists are static and shared.
 */
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Text.Rtf;
using Pelvira.Wpf.AttachedProperties.TreeViewAssist;
using Pelvira.Wpf.ViewModels;
using Pelvira.Wpf.ViewModels.Commands;
using McKM.ProjectManager;
using McKM.ProjectManager.ViewModels;
using McKM.UI;
using McKM.UI.Interfaces;
using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace McKM.ProjectManager.ViewModels
{
    /// <summary>
    /// Класс реализует интерфейс IKmProjectNodeProperties для (кмМетаОбъекта) 
    /// </summary>
    public class KmPlateViewModel : KmNodeViewModel, IKmProjectNodeClearCountOverride
    {

        #region Fields and properties

        private string m_strName = string.Empty; ///< название объекта

        /// <summary>
        /// Integer count taken from KmMetaPlate.GetCount(true) at each sync.
        /// </summary>
        private int m_Count = 0;

        private bool m_IsCountOverriden = false; ///< Количество переопределено

        /// <summary>
        /// Built on the first GetContextMenu call and then shared by every plate node.
        /// </summary>
        private static List<ICommandItem> m_ContextMenuCommands = null;

        /// <summary>
        /// Property system names Update_TypeDescriptor may show, visited in this order. Each
        /// appears only when the plate returns a browsable property for it; descriptor entries for
        /// other names are removed.
        /// </summary>
        private static List<string> _sPropSysNamesList = new List<string>()
        {
            "plateDesignation",
            "plateName",
            "objType",
            "plateMass1Obj",
            "plateMass",
            "platesArea",
            "plateMStandard",
            "plateMaterial",
            "prtcount",
            "unitsMeas",
            "prtpos",
            "_pos",
            "accountAsType",
        };

        #endregion Fields and properties

        /// <summary>
        /// InternalSynchronize is called directly because plate is already typed. Image is set once
        /// here, since _GetImageSource returns the same icon for every plate. The event
        /// subscription lets the descriptor be refreshed outside Synchronize.
        /// </summary>
        public KmPlateViewModel(KmMetaPlate plate, KmNodeViewModel parentVM, ITreeViewMultiselectionViewModel treeViewMultiselectionVM) : base(plate.PrjNode, parentVM, treeViewMultiselectionVM)
        {
            InternalSynchronize(plate);
            Image = _GetImageSource();
            KmPMHelper.OnFormationRolledMetalSpecChanged += KmPMHelper_OnFormationRolledMetalSpecChanged;
        }

        #region IKmProjectNodeProperties impl

        public override string Name
        {
            get { return m_strName; }
            // Stores nothing locally. It writes the value to the plateDesignation property with a
            // kPlate_SetProperty command, the same property Update_Name reads back, so Name
            // changes only after a later sync.
            set
            {
                KmPMHelper.Command_DontSynchronizeViewModel = true;
                KmPMHelper.Command = KmProjectManagerCommand.kPlate_SetProperty;
                KmPMHelper.Command_ProjectNodeID = ProjectNodeID;
                KmPMHelper.Command_PropertySystemName = "plateDesignation";
                KmPMHelper.Command_SetValue = value;
                KmPMHelper.RunCommand();
            }
        }

        public int Count
        {
            get { return m_Count; }
            // Unlike the meta object view model, this setter is public and compares integers
            // directly.
            set
            {
                if (value != m_Count)
                {
                    m_Count = value;
                    NotifyPropertyChanged(() => Count);
                }
            }
        }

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

        public override bool AllowCopyCommands
        {
            get { return true; }
        }

        public override bool AllowCutCommands
        {
            get { return true; }
        }

        public KmProjectManagerCommand ClearCountOverrideProjectManagerCommand
        {
            get
            {
                return KmProjectManagerCommand.kPlate_ClearCountOverriding;
            }
        }

        #endregion IKmProjectNodeProperties impl

        #region MVC impl

        public override bool Synchronize(object modelObject)
        {
            KmMetaPlate plate = modelObject as KmMetaPlate;
            if (plate != null)
            {
                return InternalSynchronize(plate);
            }
            return false;
        }

        private bool InternalSynchronize(KmMetaPlate plate)
        {
            bool isUpdated = false;

            // Only a change of the name or of the reference type data makes the result true;
            // designation, position, material, count, flag and descriptor are refreshed without
            // affecting it.
            if (Update_Name(plate)) isUpdated = true;
            Update_Designation(plate);
            UpdatePosition(plate);
            Update_Material(plate);
            Update_Count(plate);
            Update_IsCountOverriden(plate);
            Update_TypeDescriptor(plate);
            Update_InstancesCount();

            // Update_RfTypeData sits left of && so it runs even after Update_Name has returned
            // true.
            if (Update_RfTypeData(plate) && !isUpdated) isUpdated = true;

            return isUpdated;
        }

        /// <summary>
        /// Name shows the plateDesignation property text with RTF formatting filtered out. A
        /// missing property leaves Name unchanged, while a null value makes it empty.
        /// </summary>
        private bool Update_Name(KmMetaPlate plate)
        {
            if (plate != null)
            {
                McDynamicProperty prop = plate.GetProperty("plateDesignation");
                if (prop != null)
                {
                    string strName = string.Empty;
                    var valueObj = prop.GetValue();
                    if (valueObj != null)
                    {
                        strName = valueObj.ToString();
                    }

                    if (!string.IsNullOrEmpty(strName))
                    {
                        strName = RtfFilter.Filter(strName, RtfFormat.TT, RtfFeatures.None, RtfReaderFlags.None);
                    }

                    if (string.Compare(strName, m_strName) != 0)
                    {
                        m_strName = strName;
                        NotifyPropertyChanged(() => Name);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Designation shows the plateName property, filtered the same way, with the same missing
        /// and null handling as Update_Name.
        /// </summary>
        private bool Update_Designation(KmMetaPlate plate)
        {
            if (plate != null)
            {
                McDynamicProperty prop = plate.GetProperty("plateName");
                if (prop != null)
                {
                    string strDesignation = string.Empty;
                    var valueObj = prop.GetValue();
                    if (valueObj != null)
                    {
                        strDesignation = valueObj.ToString();
                    }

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
            }
            return false;
        }

        private bool UpdatePosition(KmMetaPlate plate)
        {
            if (plate != null)
            {
                // The host group's ShowPlatesPosNum setting selects the assembly position number;
                // otherwise, or with no host group, PartPosition is shown.
                bool bShowPlatesPosNum = false;
                KmGroup hostGrp = plate.HostGroup;
                if (hostGrp != null)
                {
                    bShowPlatesPosNum = hostGrp.ShowPlatesPosNum;
                }

                string strPosition = string.Empty;
                if (bShowPlatesPosNum)
                {
                    strPosition = plate.AsmPosition.ToString();
                }
                else
                {
                    strPosition = plate.PartPosition;
                }

                if (string.Compare(strPosition, Position) != 0)
                {
                    Position = strPosition;
                    return true;
                }
            }
            return false;
        }

        private bool Update_Material(KmMetaPlate plate)
        {
            if (plate != null)
            {
                // Material is read only from a browsable plateMaterial property; if that property
                // is absent, hidden or null, Material becomes empty.
                string strMaterial = string.Empty;
                McDynamicProperty prop = plate.GetProperty("plateMaterial");
                if ((prop != null) && prop.IsBrowsable)
                {
                    var valueObj = prop.GetValue();
                    if (valueObj != null)
                    {
                        strMaterial = valueObj.ToString();
                    }
                }

                if (string.Compare(Material, strMaterial) != 0)
                {
                    Material = strMaterial;
                    return true;
                }
            }
            return false;
        }

        private bool Update_Count(KmMetaPlate plate)
        {
            if (plate != null)
            {
                // The change is detected with plain integer comparison.
                int newCount = plate.GetCount(true);
                if (newCount != Count)
                {
                    Count = newCount;
                    return true;
                }
            }
            return false;
        }

        private bool Update_RfTypeData(KmMetaPlate metaPlate)
        {
            // Same lookup as for the meta object: the plate's type ID under the PartKM element,
            // with null when any step fails.
            RfElementType.RfTypeData rfTypeData_actual = null;

            if (metaPlate != null)
            {
                string actualRfType = metaPlate.ObjectTypeID;

                if (!string.IsNullOrEmpty(actualRfType))
                {
                    RfElementType elementTypeByObjectType = null;
                    KmProject curPrj = KmProject.TryGetCurrent(); ;
                    if (curPrj != null)
                    {
                        elementTypeByObjectType = curPrj.GetRfElement("PartKM");
                    }
                    RfElementType.RfTypeData rfTypeData;
                    if (elementTypeByObjectType != null && elementTypeByObjectType.GetSubTypeByID(actualRfType, out rfTypeData))
                    {
                        rfTypeData_actual = rfTypeData;
                    }
                }
            }

            if (rfTypeData_actual != RfTypeData)
            {
                RfTypeData = rfTypeData_actual;
                return true;
            }
            return false;
        }

        private bool Update_IsCountOverriden(KmMetaPlate plate)
        {
            if (plate != null)
            {
                bool isCountOverriden = plate.IsCountOverriden;
                if (isCountOverriden != IsCountOverriden)
                {
                    IsCountOverriden = isCountOverriden;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same three-pass reconciliation as for the meta object, with KmPlate_PropertyDescriptor
        /// for new entries. Example: the descriptor holds plateName and unitsMeas, and the plate
        /// exposes browsable plateName and prtcount but a hidden unitsMeas. Then plateName is
        /// refreshed, prtcount added and unitsMeas removed. Returns true whenever both the plate
        /// and the descriptor exist.
        /// </summary>
        private bool Update_TypeDescriptor(KmMetaPlate plate)
        {
            if (plate == null)
            {
                return false; //метаобъект не обновлен.
            }

            if (m_TypeDescriptor == null)
            {
                return false; //дескриптор не обновлен.
            }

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
                    McDynamicProperty prop = plate.GetProperty(propSysName);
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
                            propDescr = new KmPlate_PropertyDescriptor(this, prop);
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
        /// The descriptor is created only when the plate is found, so while it is missing
        /// m_TypeDescriptor stays null and the next call tries again.
        /// </summary>
        protected override void InitTypeDescriptor()
        {
            if (m_TypeDescriptor == null)
            {
                KmMetaPlate plate = GetPlate();
                if (plate != null)
                {
                    m_TypeDescriptor = new KmProjectNodeTypeDescriptor(true);

                    Update_TypeDescriptor(plate);
                }
            }
        }

        /// <summary>
        /// Built once into the static field; it holds one more null entry than the meta object
        /// menu, placed after the edit command.
        /// </summary>
        protected override IEnumerable<ICommandItem> GetContextMenu()
        {
            if (m_ContextMenuCommands == null)
            {
                m_ContextMenuCommands = new List<ICommandItem>();
                m_ContextMenuCommands.Add(new CommandSelectedNodeEdit());
                m_ContextMenuCommands.Add(null);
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

        #endregion MVC impl

        #region KmMetaPlate Methods

        /// <summary>
        /// Получить метаобъект, связанный с данным VM
        /// </summary>
        /// <returns></returns>
        public KmMetaPlate GetPlate()
        {
            return KmPMHelper.GetPlate(ProjectNodeID);
        }

        /// <summary>
        /// Метод возвращает список экземпляров метапланки на активном листе
        /// </summary>
        /// <param name="instancesList">[OUT] Список экземпляров метапланки на активном листе</param>
        /// <param name="bGetOnlyOneInstance">true - один элемент в списке instancesList</param>
        /// <returns>true - список экземпляров получен</returns>
        public override bool GetInstances(out List<McDbEntity> instancesList, bool bGetOnlyOneInstance)
        {
            // The out list is non-null on every return. False means the plate, its instances or
            // the active sheet is missing; true with an empty list means none lies on the active
            // sheet.
            instancesList = new List<McDbEntity>();

            KmMetaPlate plate = GetPlate();
            if (plate == null)
            {
                return false;
            }

            List<KmPlateInstance> instances = plate.GetInstances(false);
            if (instances == null)
            {
                return false;
            }

            McDocument actSheet = McDocumentsManager.GetActiveSheet();
            if (actSheet == null)
            {
                return false;
            }

            foreach (KmPlateInstance objInst in instances)
            {
                if (objInst == null)
                    continue;

                // Only instances on the active sheet are kept; with bGetOnlyOneInstance the loop
                // stops after the first match.
                if (objInst.DbEntity.DocumentID == actSheet.ID)
                {
                    instancesList.Add(objInst.DbEntity);
                    if (bGetOnlyOneInstance)
                        break;
                }
            }
            return true;
        }
        #endregion KmMetaPlate Methods

        protected override ImageSource _GetImageSource()
        {
            // Every plate uses the same icon, so no state is read.
            return ImageStore.CustomPlate_16x16;
        }

        /// <summary>
        /// Событие, обрабатываемое при изменении точности вычислений.
        /// </summary>
        public override void OnPrecisionChanged()
        {
            // Re-raises Count so bindings re-read it before the base class handles the precision
            // change.
            NotifyPropertyChanged(() => Count);
            base.OnPrecisionChanged();
        }

        #region IKmProjectNodeClearCountOverride impl

        /// <summary>
        /// Убрать переопределение количества
        /// </summary>
        public void ResetCountOverride()
        {
            // Clears the override on the plate itself; this view model shows the result only after
            // the next Synchronize.
            KmMetaPlate plate = GetPlate();
            if (plate != null)
            {
                plate.ClearCountOverriding();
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
            // A node without an ID has no plate to edit, so no command is sent.
            if (ProjectNodeID.IsNull)
            {
                return;
            }

            KmPMHelper.Command = KmProjectManagerCommand.kMetaPlate_Edit;
            KmPMHelper.Command_ProjectNodeID = ProjectNodeID;
            KmPMHelper.RunCommand();
        }
        #endregion

        /// <summary>
        /// Handles KmPMHelper.OnFormationRolledMetalSpecChanged. It refreshes only the property
        /// descriptor, and only once InitTypeDescriptor has created it; name, count and other
        /// values wait for Synchronize.
        /// </summary>
        private void KmPMHelper_OnFormationRolledMetalSpecChanged(object sender, EventArgs e)
        {
            if (m_TypeDescriptor == null)
                return;
            KmMetaPlate metaPlate = GetPlate();
            if (metaPlate != null)
            {
                Update_TypeDescriptor(metaPlate);
            }
        }
    }
}
