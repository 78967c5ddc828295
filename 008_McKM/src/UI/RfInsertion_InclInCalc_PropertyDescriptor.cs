/*
 * Edits the include-in-calculation flag of one insertion node as a boolean property under the Rf
 * category. The node is remembered only by its ID and resolved against the current KmProject on
 * each read through GetInsertion. Writes run kRfMetaObjectInstance_SetInclInCalc through
 * KmPMHelper with view model synchronization turned off.
 */
using McKM.ProjectManager.ViewModels;
using Pelvira.Projects;
using Pelvira;

namespace McKM.UI
{
    public class RfInsertion_InclInCalc_PropertyDescriptor : KmProjectNodePropertyDescriptor
    {
        McObjectId m_InsNodeID = McObjectId.Null;
        public RfInsertion_InclInCalc_PropertyDescriptor(KmGroupNodeViewModel Owner, McInsertionNode insNode,
            string systemName, string localName) :
            base(Owner, systemName, false, false)
        {
            if (insNode != null)
                m_InsNodeID = insNode.ID;
            m_IsReadOnly = false;
            m_strCategory = Resources.Strings.Rf_IncludeInSpecification;
            // The caller supplies the label here, and SetDisplayName can replace it later.
            m_locName = localName;

            m_TypeConverter = new Pelvira.ComponentModel.McBooleanConverter();
        }

        public McObjectId InsNodeID
        {
            get { return m_InsNodeID; }
        }

        public void SetDisplayName(string strDisplayName)
        {
            // Null or empty names are ignored, so the previous label is kept.
            if (string.IsNullOrEmpty(strDisplayName) == false)
            {
                this.m_locName = strDisplayName;
            }
        }

        public override object GetValue(object component)
        {
            McInsertionNode insNode = GetInsertion();
            if (insNode != null)
                return RfMetaObject.GetIncludeInCalc(insNode);
            // An insertion that cannot be resolved reads as false rather than null.
            return false;
        }

        public override void SetValue(object component, object value)
        {
            if (KmPMHelper.IsInCommand)
                return;

            KmPMHelper.Command_DontSynchronizeViewModel = true;
            KmPMHelper.Command = KmProjectManagerCommand.kRfMetaObjectInstance_SetInclInCalc;
            KmPMHelper.Command_ProjectNodeID = m_InsNodeID;
            KmPMHelper.Command_SetValue = value;
            KmPMHelper.RunCommand();
        }

        /// <summary>
        /// Returns null when there is no current project, the stored ID is null, or the project has
        /// no node with that GUID; otherwise it casts the node it found to McInsertionNode.
        /// </summary>
        public McInsertionNode GetInsertion()
        {
            KmProject prj = KmProject.GetCurrent();
            if (prj == null || prj.Project == null)
                return null;
            if (m_InsNodeID.IsNull)
                return null;
            McBasePrjNode prjNode = prj.Project.GetNode(m_InsNodeID.ToGuid());
            if (prjNode == null)
                return null;
            return prjNode.Cast<McInsertionNode>();
        }
    }
}
