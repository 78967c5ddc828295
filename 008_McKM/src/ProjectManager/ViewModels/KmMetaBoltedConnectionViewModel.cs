/*
 * Keeps a project-manager tree node in step with a bolted-connection model object, mirroring its
 * name, designation, position, count, count-override flag, element type data and a property-grid
 * descriptor. The constructor sets the icon and then runs InternalSynchronize, and Synchronize
 * runs the same path again whenever it is handed a KmMetaBoltedConnection. Each Update step reads
 * the model, compares the result with the cached view-model value and assigns only when they
 * differ. The property descriptor is created lazily in InitTypeDescriptor and then reconciled on
 * every later synchronization. GetInstances resolves the model again through ProjectNodeID and
 * returns only the instances that lie on the active sheet.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;

using Pelvira;
using Pelvira.Wpf;
using Pelvira.Runtime;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Symbols;
using Pelvira.Wpf.ViewModels.Commands;
using Pelvira.Wpf.AttachedProperties;
using Pelvira.Text;
using Pelvira.Text.Rtf;

using McKM.UI;
using McKM.UI.Interfaces;

namespace McKM.ProjectManager.ViewModels
{
    /// <summary>
    /// Implements IKmProjectNodeClearCountOverride, so the node carries the command used to clear a
    /// manually overridden count.
    /// </summary>
    public class KmMetaBoltedConnectionViewModel : KmNodeViewModel, IKmProjectNodeClearCountOverride
    {

        /// <summary>
        /// Stored as a double, while Update_Count reads an int from the model and widens it on
        /// assignment.
        /// </summary>
        private double m_Count;
        private string m_strName = string.Empty;
        private bool m_IsCountOverriden;

        /// <summary>
        /// Static, so every node of this type shares one context-menu list, built on the first
        /// GetContextMenu call and never rebuilt.
        /// </summary>
        private static List<ICommandItem> m_ContextMenuCommands;

        public KmMetaBoltedConnectionViewModel(KmMetaBoltedConnection metaBoltedConnection, KmNodeViewModel parentVM, Pelvira.Wpf.AttachedProperties.TreeViewAssist.ITreeViewMultiselectionViewModel treeViewMultiselectionVM) :
            base(metaBoltedConnection.PrjNode, parentVM, treeViewMultiselectionVM)
        {
            // The icon is set before synchronization, so it is already in place when the first
            // change notifications are raised.
            Image = _GetImageSource();
            InternalSynchronize(metaBoltedConnection);
        }


        public override string Name
        {
            get
            {
                return m_strName;
            }
            set
            {
                NotifyPropertyChanged(() => Name);
            }
        }

        public double Count
        {
            get
            {
                return m_Count;
            }
            protected set
            {
                // The field is written and Count notified only when Util.FNE reports that the new
                // and old values differ.
                if (Util.FNE(value, m_Count))
                {
                    m_Count = value;
                    NotifyPropertyChanged(() => Count);
                }
            }
        }

        public bool IsCountOverriden
        {
            get
            {
                return m_IsCountOverriden;
            }
            protected set
            {
                if (value != m_IsCountOverriden)
                {
                    m_IsCountOverriden = value;
                    NotifyPropertyChanged(() => IsCountOverriden);
                }
            }
        }

        public override bool AllowCopyCommands { get { return true; } }
        public override bool AllowCutCommands { get { return true; } }
        /// <summary>
        /// Always returns the same command value, the one that clears count overriding on this kind
        /// of node.
        /// </summary>
        public KmProjectManagerCommand ClearCountOverrideProjectManagerCommand { get { return KmProjectManagerCommand.kMetaBoltedConnection_ClearCountOverriding; } }

        /// <summary>
        /// Returns false without touching any state when the object is not a
        /// KmMetaBoltedConnection.
        /// </summary>
        public override bool Synchronize(object modelObject)
        {
            KmMetaBoltedConnection metaBoltedConnection;
            metaBoltedConnection = modelObject as KmMetaBoltedConnection;
            if (metaBoltedConnection == null)
                return false;
            return InternalSynchronize(metaBoltedConnection);
        }

        /// <summary>
        /// All update steps run, but only UpdateName and Update_RfTypeData feed the result; for
        /// example, a change to designation alone still updates Designation yet returns false.
        /// </summary>
        private bool InternalSynchronize(KmMetaBoltedConnection metaBoltedConnection)
        {
            bool bUpdated;
            bUpdated = false;
            if (UpdateName(metaBoltedConnection) == true)
                bUpdated = true;
            UpdateDesignation(metaBoltedConnection);
            UpdatePosition(metaBoltedConnection);
            Update_Count(metaBoltedConnection);
            Update_IsCountOverriden(metaBoltedConnection);
            Update_InstancesCount();
            Update_TypeDescriptor(metaBoltedConnection);
            if (Update_RfTypeData(metaBoltedConnection) == true)
                if (bUpdated == false)
                    bUpdated = true;
            return bUpdated;
        }

        private bool UpdateName(KmMetaBoltedConnection metaBoltedConnection)
        {
            if (metaBoltedConnection != null)
            {
                string sName = string.Empty;

                // A missing "rfDenomin" property, or one whose value is null, leaves the name
                // empty.
                McDynamicProperty prop = metaBoltedConnection.GetProperty("rfDenomin");
                if (prop != null)
                {
                    object value = prop.GetValue();
                    if (value != null)
                        sName = value.ToString();
                }
                if (!string.IsNullOrEmpty(sName))
                {
                    // The raw value is passed through RtfFilter before comparison, so the cached
                    // name holds the filtered text; empty values skip the filter.
                    sName = RtfFilter.Filter(sName, RtfFormat.TT, RtfFeatures.None, RtfReaderFlags.None);
                }
                // The comparison is culture-sensitive, and a differing name is cached and notified
                // directly.
                if (string.Compare(sName, m_strName, System.StringComparison.CurrentCulture) != 0)
                {
                    m_strName = sName;
                    NotifyPropertyChanged(() => Name);
                    return true;
                }
            }
            return false;
        }
        private bool UpdateDesignation(KmMetaBoltedConnection metaBoltedConnection)
        {
            if (metaBoltedConnection != null)
            {
                string sDesignation = string.Empty;
                McDynamicProperty prop = metaBoltedConnection.GetProperty("rfDesignation");
                if (prop != null)
                {
                    object value = prop.GetValue();
                    if (value != null)
                        sDesignation = value.ToString();
                }
                if (string.Compare(sDesignation, Designation, StringComparison.CurrentCulture) != 0)
                {
                    Designation = sDesignation;
                    return true;
                }
            }
            return false;
        }
        private bool UpdatePosition(KmMetaBoltedConnection metaBoltedConnection)
        {
            if (metaBoltedConnection != null)
            {
                // With no host group the flag stays false, so PartPosition is shown; AsmPosition
                // is used only when the host group's ShowProfilesPosNum is set.
                bool bShowAssemblysPos = false;
                KmGroup hostGroup = metaBoltedConnection.HostGroup;
                if (hostGroup != null)
                {
                    bShowAssemblysPos = hostGroup.ShowProfilesPosNum;
                }

                string position = string.Empty;
                if (bShowAssemblysPos)
                {
                    position = metaBoltedConnection.AsmPosition.ToString();
                }
                else
                {
                    position = metaBoltedConnection.PartPosition;
                }

                if (string.Compare(position, Position, System.StringComparison.CurrentCulture) != 0)
                {
                    Position = position;
                    return true;
                }
            }
            return false;
        }
        private bool Update_Count(KmMetaBoltedConnection metaBoltedConnection)
        {
            if (metaBoltedConnection != null)
            {
                // GetCount is called with true; the int result is compared with the double Count
                // through Util.FNE.
                int count = metaBoltedConnection.GetCount(true);
                if (Util.FNE(count, Count))
                {
                    Count = count;
                    return true;
                }
            }
            return false;
        }
        private bool Update_RfTypeData(KmMetaBoltedConnection metaBoltedConnection)
        {
            // Stays null unless every lookup succeeds, so a missing type ID, project, "PartKM"
            // element or subtype clears RfTypeData.
            RfElementType.RfTypeData typeData = null;

            if (metaBoltedConnection != null)
            {
                string typeID = metaBoltedConnection.ObjectTypeID;
                if (!string.IsNullOrEmpty(typeID))
                {
                    RfElementType rfElementType = null;
                    KmProject project = KmProject.TryGetCurrent();
                    if (project != null)
                    {
                        // Subtypes are always looked up under the "PartKM" element of the current
                        // project, matched by the model's ObjectTypeID.
                        rfElementType = project.GetRfElement("PartKM");
                    }
                    RfElementType.RfTypeData subRfTypeData;
                    if (rfElementType != null && rfElementType.GetSubTypeByID(typeID, out subRfTypeData) == true)
                    {
                        typeData = subRfTypeData;
                    }
                }
            }
            // Null is assigned as well, and the method reports true whenever the resolved data
            // differs from the current value.
            if (typeData != RfTypeData)
            {
                RfTypeData = typeData;
                return true;
            }
            return false;
        }
        private bool Update_IsCountOverriden(KmMetaBoltedConnection metaBoltedConnection)
        {
            if (metaBoltedConnection != null)
            {
                bool bIsCountOverriden = metaBoltedConnection.IsCountOverriden;
                if (bIsCountOverriden != IsCountOverriden)
                {
                    IsCountOverriden = bIsCountOverriden;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Reconciles the descriptor with the model's browsable properties: old names are
        /// collected, names still present are struck off, existing descriptors are refreshed, new
        /// ones are added and leftover names are removed. For example, old {A, B} and browsable A,
        /// C gives A refreshed, C added and B removed.
        /// </summary>
        private bool Update_TypeDescriptor(KmMetaBoltedConnection metaBoltedConnection)
        {
            if (metaBoltedConnection == null)
                return false;
            // Until InitTypeDescriptor has created the descriptor, synchronization skips this
            // step, so descriptors are built only once the grid asks for them.
            if (m_TypeDescriptor == null)
                return false;

            // This set starts as every existing descriptor name, and whatever remains after the
            // loop is stale.
            HashSet<string> updatedPropSet = new HashSet<string>();

            List<KmProjectNodePropertyDescriptor> OldPropList = m_TypeDescriptor.GetPropertiesList();
            if (OldPropList != null)
            {
                if (OldPropList.Count > 0)
                {
                    foreach (KmProjectNodePropertyDescriptor desc in OldPropList)
                    {
                        if (desc == null)
                            continue;
                        if (updatedPropSet.Contains(desc.Name) == false)
                            updatedPropSet.Add(desc.Name);
                    }
                }
            }

            bool isInnerMcDynamicDescriptions;
            ICollection<McDynamicProperty> dynProps = metaBoltedConnection.GetProperties(out isInnerMcDynamicDescriptions);
            if (dynProps != null)
            {
                if (dynProps.Count > 0)
                {
                    int currPos = 0;
                    foreach (McDynamicProperty prop in dynProps)
                    {
                        // Because the counter advances before the null and browsable checks, the
                        // position reflects the index in the full collection; a third property
                        // keeps position 3 even when the second is hidden.
                        ++currPos;      // Keep the current position of the property for the category. Important! It starts with 1 upward.
                        if (prop == null)
                            continue;
                        if (prop.IsBrowsable == false)
                            continue;
                        string propName = prop.Name;
                        if (!string.IsNullOrEmpty(propName))
                        {
                            // Removing the name keeps this property from being deleted in the
                            // cleanup loop below.
                            if (updatedPropSet.Contains(propName) == true)
                                updatedPropSet.Remove(propName);
                            KmProjectNodePropertyDescriptor propDescriptor = m_TypeDescriptor.GetProperty(propName);
                            if (propDescriptor == null)
                            {
                                // New descriptors keep a reference to this view model and the
                                // property's position at the moment they are created.
                                propDescriptor = new KmMetaBoltedConnectionPropertyDescriptor(this, prop, currPos);
                                m_TypeDescriptor.AddProperty(propDescriptor);
                            }
                            else
                            {
                                propDescriptor.UpdateProperties();
                            }
                        }
                    }
                }
            }

            foreach (string oldPropName in updatedPropSet)
            {
                if (string.IsNullOrEmpty(oldPropName))
                    continue;
                m_TypeDescriptor.RemoveProperty(oldPropName);
            }
            // Returns true whenever the descriptor exists and the model is non-null, even if
            // nothing changed.
            return true;
        }

        /// <summary>
        /// The descriptor is created only once; if the model cannot be resolved it stays empty, and
        /// later Synchronize calls fill it through Update_TypeDescriptor.
        /// </summary>
        protected override void InitTypeDescriptor()
        {
            if (m_TypeDescriptor == null)
            {
                m_TypeDescriptor = new KmProjectNodeTypeDescriptor(true);

                KmMetaBoltedConnection metaBoltedConnection;
                metaBoltedConnection = GetKmMetaBoltedConnection();
                if (metaBoltedConnection == null)
                    return;
                Update_TypeDescriptor(metaBoltedConnection);
            }
        }

        protected override ImageSource _GetImageSource()
        {
            return ImageStore.Bolt_16x16;
        }

        protected override IEnumerable<ICommandItem> GetContextMenu()
        {
            if (m_ContextMenuCommands == null)
            {
                m_ContextMenuCommands = new List<ICommandItem>();
                m_ContextMenuCommands.Add(new CommandInclInSpec());
                m_ContextMenuCommands.Add(new CommandSelectInstances());
                // Null entries stand for menu separators.
                m_ContextMenuCommands.Add(null);            // separator
                m_ContextMenuCommands.Add(new CommandCutSelectedNodes());
                m_ContextMenuCommands.Add(new CommandCopySelectedNodes());
                m_ContextMenuCommands.Add(new CommandPasteSelectedNodes());
                m_ContextMenuCommands.Add(null);            // separator
                m_ContextMenuCommands.Add(new CommandDeleteSelectedNodes());
            }

            return m_ContextMenuCommands;
        }

        public KmMetaBoltedConnection GetKmMetaBoltedConnection()
        {
            // The model is resolved through ProjectNodeID on every call, and the result may be
            // null.
            return KmPMHelper.GetKmMetaBoltedConnection(ProjectNodeID);
        }

        /// <summary>
        /// instancesList is always a fresh, non-null list, even when the method returns false.
        /// </summary>
        public override bool GetInstances(out List<McDbEntity> instancesList, bool bGetOnlyOneInstance)
        {
            instancesList = new List<McDbEntity>();

            KmMetaBoltedConnection metaBoltedConnection;
            metaBoltedConnection = GetKmMetaBoltedConnection();
            if (metaBoltedConnection == null)
                return false;
            List<KmBoltedConnectionInstance> FoundInstances;
            // Instances are fetched with false as the argument, unlike GetCount, which is called
            // with true.
            FoundInstances = metaBoltedConnection.GetInstances(false);
            if (FoundInstances == null)
                return false;

            McDocument sheet;
            sheet = McDocumentsManager.GetActiveSheet();
            // Without an active sheet the method returns false, because there is no document to
            // filter against.
            if (sheet == null)
                return false;

            foreach (KmBoltedConnectionInstance BoltedConnectionInstance in FoundInstances)
            {
                if (BoltedConnectionInstance == null)
                    continue;
                McDbEntity dbBoltedConnection;
                dbBoltedConnection = BoltedConnectionInstance.DbEntity;
                // Instances whose entity belongs to another document are skipped, so only those on
                // the active sheet are returned.
                if (dbBoltedConnection.DocumentID != sheet.ID)
                    continue;
                instancesList.Add(BoltedConnectionInstance.DbEntity);
                // When only one instance is requested, the method returns at the first match on
                // the sheet.
                if (bGetOnlyOneInstance == true)
                    return true;
            }
            // Returns true even when no instance matched, so callers must check whether the list
            // is empty.
            return true;
        }
    }
}
