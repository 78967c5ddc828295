/*
 * Edits an insertion's include-in-calculation flag under the Rf category for an RfMetaObject view
 * model, labelled with a position number. The insertion is resolved inside the project of the meta
 * object found by the descriptor's ProjectNodeID, not the current project. The label is computed
 * in the constructor through UpdateLocalName, and it changes later only if UpdateLocalName is
 * called again.
 */
using System;
using McKM.ProjectManager.ViewModels;
using Pelvira;
using Pelvira.Projects;


namespace McKM.UI
{
    public class RfMetaObjectInsertion_InclInSpec_PropertyDescriptor : KmProjectNodePropertyDescriptor
    {
        McObjectId m_InsNodeID = McObjectId.Null;
        public RfMetaObjectInsertion_InclInSpec_PropertyDescriptor(RfMetaObjectViewModel Owner, McInsertionNode insNode, string systemName) :
            base(Owner, systemName, false, false)
        {
            if (insNode != null)
                m_InsNodeID = insNode.ID;
            m_IsReadOnly = false;
            m_strCategory = Resources.Strings.Rf_IncludeInSpecification;

            m_TypeConverter = new Pelvira.ComponentModel.McBooleanConverter();
            // Runs after base construction because it relies on ProjectNodeID from the base
            // descriptor.
            UpdateLocalName();
        }

        public McObjectId InsNodeID
        {
            get { return m_InsNodeID; }
        }

        public override object GetValue(object component)
        {
            McInsertionNode insNode = GetInsertion();
            if (insNode != null)
                return RfMetaObject.GetIncludeInCalc(insNode);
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

        protected RfMetaObject GetRfMetaObject()
        {
            // Uses the descriptor's ProjectNodeID, not m_InsNodeID; a null ID gives null without
            // calling KmPMHelper.
            McObjectId ownerID =  this.ProjectNodeID;
            if (ownerID.IsNull == false)
            {
                return KmPMHelper.GetRfMetaObject(ownerID);
            }
            return null;
        }


        public McInsertionNode GetInsertion()
        {
            RfMetaObject rfmObj = GetRfMetaObject();
            // Each link in the chain is checked, so a meta object with no project node or no
            // project yields null.
            if (rfmObj != null && rfmObj.BasePrjNode != null && rfmObj.BasePrjNode.Project != null)
            {
                McBasePrjNode prjNode = rfmObj.BasePrjNode.Project.GetNode(m_InsNodeID.ToGuid());
                if (prjNode != null)
                    return prjNode.Cast<McInsertionNode>();
            }
            return  null;
        }

        /// <summary>
        /// Обновляет локальное имя свойства в зависимости от того, ПЗ (позиция в спеецификации)
        /// вставки считается как номер по сборочному чертежу или по узлу.
        /// </summary>
        public void UpdateLocalName()
        {
            RfMetaObject rfObj = GetRfMetaObject();
            // Without a meta object, the current label is kept unchanged.
            if (rfObj == null)
                return;
 
            bool isNumShowingFromAssembly = false;

            KmGroup grp = rfObj.HostGroup;
            if (grp != null)
            {
                // Assembly numbering applies only when the host group shows position numbers and
                // this object does not ignore assembly position; with no host group it stays
                // false. For example, ShowPositionNum true and IsIgnoreAsmPosition false make the
                // label AsmPosition.ToString(), while either condition failing makes it
                // PartPosition.
                isNumShowingFromAssembly = grp.ShowPositionNum && !rfObj.IsIgnoreAsmPosition;
            }

            string strPosName = String.Empty;

            if (isNumShowingFromAssembly == true)
            {
                strPosName = rfObj.AsmPosition.ToString();
            }
            else
            {
                strPosName = rfObj.PartPosition;
            }

            m_locName = strPosName;
        }
    }
}
