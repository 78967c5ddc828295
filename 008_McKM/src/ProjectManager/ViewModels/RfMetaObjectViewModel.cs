/*
 * Keeps a project-tree node in step with its reinforcement element. Synchronize copies the
 * position, the RtfFilter-filtered name and designation, the override flags and a bar's length
 * object from the RfMetaObject, then refreshes the property grid and the instance count.
 * Update_TypeDescriptor matches the grid rows against the element's current browsable properties
 * and bound insertions, and removes rows that no longer match. The grid descriptor is only created
 * in InitTypeDescriptor, and until then Synchronize leaves the grid alone. Other actions look the
 * element up again by ProjectNodeID, and Edit hands it to KmPMHelper as a pending command.
 */
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Projects;
using Pelvira.Text.Rtf;
using Pelvira.Wpf.AttachedProperties.TreeViewAssist;
using Pelvira.Wpf.ViewModels.Commands;
using McKM.UI;
using System.Collections.Generic;
using System.Windows.Media;

namespace McKM.ProjectManager.ViewModels
{
    /// <summary>
    /// The node of a reinforcement element of the project (RfMetaObject: a bar, grid, area,
    /// parametric element or material) in the project tree: its position, name and designation,
    /// whether its mass or length was set by hand (and, for a bar, the object its length was
    /// taken from), and its properties in the property grid.
    /// </summary>
    public class RfMetaObjectViewModel : KmNodeViewModel
    {
        /// <summary>
        /// Only Synchronize changes this name, because the Name setter ignores every write.
        /// </summary>
        private string m_strName = string.Empty;
        private bool m_IsLengthOverriden;
        private bool m_IsMassOverriden;
        /// <summary>
        /// Set on each Synchronize without a change notification.
        /// </summary>
        private bool m_IsItRfMetaBar;
        private McObjectId m_LengthObjectID = McObjectId.Null;

        /// <summary>
        /// Static, so all nodes share one list, built on the first GetContextMenu call; the two
        /// null entries separate the three groups of commands.
        /// </summary>
        private static List<ICommandItem> m_ContextMenuCommands;

        public RfMetaObjectViewModel(RfMetaObject metaObject, KmNodeViewModel parentVM, ITreeViewMultiselectionViewModel treeViewMultiselectionVM)
            : base(metaObject.BasePrjNode, parentVM, treeViewMultiselectionVM)
        {
            // Filling the fields here means a new node shows its position, name and grid before
            // any later sync.
            Synchronize(metaObject);
        }

        public override string Name
        {
            get { return m_strName; }
            // Empty on purpose of the code as it stands: a rename from the tree is dropped, and
            // the next Synchronize restores the element's name.
            set { }
        }

        /// <summary>The element is a bar (RfMetaBar), whose length may be taken from one of its objects.</summary>
        public bool IsItRfMetaBar
        {
            get { return m_IsItRfMetaBar; }
        }

        public bool IsLengthOverriden
        {
            get { return m_IsLengthOverriden; }
            protected set
            {
                // Raising the notification only on a real change keeps repeated syncs from
                // refreshing bound views.
                if (value != m_IsLengthOverriden)
                {
                    m_IsLengthOverriden = value;
                    NotifyPropertyChanged(() => IsLengthOverriden);
                }
            }
        }

        public bool IsMassOverriden
        {
            get { return m_IsMassOverriden; }
            protected set
            {
                if (value != m_IsMassOverriden)
                {
                    m_IsMassOverriden = value;
                    NotifyPropertyChanged(() => IsMassOverriden);
                }
            }
        }

        /// <summary>The project node of the bar object whose length the element takes (null when none).</summary>
        public McObjectId LengthObjectID
        {
            get { return m_LengthObjectID; }
            protected set
            {
                if (value != m_LengthObjectID)
                {
                    m_LengthObjectID = value;
                    NotifyPropertyChanged(() => LengthObjectID);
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

        public RfMetaObject GetRfMetaObject()
        {
            return KmPMHelper.GetRfMetaObject(ProjectNodeID);
        }

        /// <summary>
        /// Returns true only when the position or name changed; designation, override flags, the
        /// length object and the grid are updated without counting. A model object that is not an
        /// RfMetaObject gives false and changes nothing.
        /// </summary>
        public override bool Synchronize(object modelObject)
        {
            RfMetaObject mo = modelObject as RfMetaObject;
            if (mo == null)
                return false;

            m_IsItRfMetaBar = mo is RfMetaBar;

            bool isUpdated = false;
            string strPosition = mo.PartPosition;
            // string.Compare counts two nulls as equal, so a null position that stays null is not
            // a change.
            if (string.Compare(strPosition, Position) != 0)
            {
                Position = strPosition;
                isUpdated = true;
            }

            string strName = mo.GetInfoName();
            // Only non-empty text is filtered; null and empty pass through as they are.
            if (!string.IsNullOrEmpty(strName))
                strName = RtfFilter.Filter(strName, RtfFormat.TT, RtfFeatures.None, RtfReaderFlags.None);
            if (string.Compare(strName, m_strName) != 0)
            {
                m_strName = strName;
                NotifyPropertyChanged(() => Name);
                isUpdated = true;
            }

            string strDesignation = mo.GetDesignation();
            if (!string.IsNullOrEmpty(strDesignation))
                strDesignation = RtfFilter.Filter(strDesignation, RtfFormat.TT, RtfFeatures.None, RtfReaderFlags.None);
            // A designation change is applied but does not set isUpdated.
            if (string.Compare(strDesignation, Designation) != 0)
                Designation = strDesignation;

            IsLengthOverriden = mo.HasCustomLength;
            IsMassOverriden = mo.HasCustomMass;
            RfMetaBar bar = mo as RfMetaBar;
            // A non-bar element gets Null here, clearing an id left over from earlier.
            LengthObjectID = bar != null ? bar.LengthObjectId : McObjectId.Null;

            Update_TypeDescriptor(mo);
            Update_InstancesCount();
            return isUpdated;
        }

        /// <summary>
        /// The property grid: a row for each browsable property of the element, and the "include in
        /// specification" switch of each of its insertions; rows of properties and insertions that
        /// are gone are removed.
        /// </summary>
        private void Update_TypeDescriptor(RfMetaObject mo)
        {
            // Without a descriptor there are no rows to keep in step.
            if (m_TypeDescriptor == null)
                return;

            // Every existing row name starts as stale and is struck off when a property or
            // insertion still matches it. Example: rows {A, B, _inclInSpec_g1}, browsable
            // properties {A, C}, insertions {g1}: A is updated, C added, g1 updated, and B alone
            // is removed.
            HashSet<string> oldNames = new HashSet<string>();
            foreach (KmProjectNodePropertyDescriptor propDescr in m_TypeDescriptor.GetPropertiesList())
                oldNames.Add(propDescr.Name);

            bool exclusive;
            ICollection<McDynamicProperty> props = mo.GetProperties(out exclusive);
            if (props != null)
            {
                foreach (McDynamicProperty prop in props)
                {
                    // A null or non-browsable property gets no row, and a row it had before is
                    // removed at the end.
                    if (prop == null || !prop.IsBrowsable)
                        continue;
                    oldNames.Remove(prop.Name);
                    KmProjectNodePropertyDescriptor propDescr = m_TypeDescriptor.GetProperty(prop.Name);
                    if (propDescr != null)
                        propDescr.UpdateProperties();
                    else
                        m_TypeDescriptor.AddProperty(new RfMetaObjectPropertyDescriptor(this, prop));
                }
            }

            foreach (McInsertionNode insNode in mo.GetBoundInsertions(false))
            {
                // The Guid of the insertion in the row name gives each insertion its own row.
                string sysName = "_inclInSpec_" + insNode.ID.ToGuid();
                oldNames.Remove(sysName);
                RfMetaObjectInsertion_InclInSpec_PropertyDescriptor insDescr = m_TypeDescriptor.GetProperty(sysName) as RfMetaObjectInsertion_InclInSpec_PropertyDescriptor;
                if (insDescr != null)
                    insDescr.UpdateLocalName();
                else
                    m_TypeDescriptor.AddProperty(new RfMetaObjectInsertion_InclInSpec_PropertyDescriptor(this, insNode, sysName));
            }

            // Removal waits until both loops have run, so a name is dropped only if neither a
            // property nor an insertion matched it.
            foreach (string name in oldNames)
                m_TypeDescriptor.RemoveProperty(name);
        }

        protected override void InitTypeDescriptor()
        {
            // Built once; later refreshes come from Synchronize.
            if (m_TypeDescriptor == null)
            {
                m_TypeDescriptor = new KmProjectNodeTypeDescriptor(true);
                RfMetaObject mo = GetRfMetaObject();
                // If the element can't be found, the descriptor stays empty until the next
                // Synchronize.
                if (mo != null)
                    Update_TypeDescriptor(mo);
            }
        }

        protected override IEnumerable<ICommandItem> GetContextMenu()
        {
            if (m_ContextMenuCommands == null)
            {
                m_ContextMenuCommands = new List<ICommandItem>();
                m_ContextMenuCommands.Add(new CommandEditRfMetaObject());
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

        /// <summary>The objects of the element on the active sheet (only the first one when asked).</summary>
        public override bool GetInstances(out List<McDbEntity> instancesList, bool bGetOnlyOneInstance)
        {
            // The list is never null, even when false is returned.
            instancesList = new List<McDbEntity>();
            RfMetaObject mo = GetRfMetaObject();
            McDocument actSheet = McDocumentsManager.GetActiveSheet();
            // False only when the element or active sheet is missing; otherwise true, even if no
            // instance is found.
            if (mo == null || actSheet == null)
                return false;

            foreach (IRfGenericObjInst inst in mo.GetGenericInstances(false, false))
            {
                McDbEntity dbEnt = inst?.GetDbEntity();
                // Null instances, instances without an entity and entities of other documents are
                // skipped.
                if (dbEnt != null && dbEnt.DocumentID == actSheet.ID)
                {
                    instancesList.Add(dbEnt);
                    if (bGetOnlyOneInstance)
                        break;
                }
            }
            return true;
        }

        /// <summary>The object (drawing entity) from which a bar takes its length, or null.</summary>
        public McObjectId Get_ObjID_LengthIsSetFrom()
        {
            RfMetaObject mo = GetRfMetaObject();
            // Null when no length object is set or the element, its node or its project can't be
            // reached.
            if (mo == null || LengthObjectID.IsNull || mo.BasePrjNode == null || mo.BasePrjNode.Project == null)
                return McObjectId.Null;
            // LengthObjectID names a project node; it is found by Guid and turned into its drawing
            // object id, and a node that is not an McObjNode gives Null.
            McObjNode objNode = mo.BasePrjNode.Project.GetNode(LengthObjectID.ToGuid()) as McObjNode;
            return objNode != null ? objNode.GetDBObjectID() : McObjectId.Null;
        }

        protected override ImageSource _GetImageSource()
        {
            // Only grids have an icon here; other elements get none.
            return GetRfMetaObject() is RfMetaGrid ? ImageStore.RfGrid_16x16 : null;
        }

        public override bool CanExecute_Edit()
        {
            return true;
        }

        public override void Edit()
        {
            // A node without a project id has nothing to edit.
            if (ProjectNodeID.IsNull)
                return;

            // The command and node go into static KmPMHelper properties rather than arguments, so
            // both are set before RunCommand is called.
            KmPMHelper.Command = KmProjectManagerCommand.kRfMetaObject_Edit;
            KmPMHelper.Command_ProjectNodeID = ProjectNodeID;
            KmPMHelper.RunCommand();
        }
    }
}
