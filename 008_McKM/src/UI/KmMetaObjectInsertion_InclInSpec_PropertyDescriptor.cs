/*
 * Presents a KmObject's include-in-specification flag as an editable boolean property, labelled
 * with the meta object's part position. Only the object's project node ID is kept. Each read looks
 * the object up again through KmPMHelper and reports false when it cannot be found. Each write
 * runs the kKmMetaObjectInsertion_SetInclInCalc command with view model synchronization turned
 * off.
 */
using McKM.ProjectManager.ViewModels;
using Pelvira;


namespace McKM.UI
{
    public class KmMetaObjectInsertion_InclInSpec_PropertyDescriptor : KmProjectNodePropertyDescriptor
    { 
        /// <summary>
        /// Stays McObjectId.Null unless both the object and its project node were supplied at
        /// construction.
        /// </summary>
        McObjectId                                                      m_KmObjNodeID = McObjectId.Null;
        public KmMetaObjectInsertion_InclInSpec_PropertyDescriptor(KmMetaObjectViewModel Owner, KmObject kmObjNode, string systemName):
            base(Owner, systemName, false, false)
        {
            if (kmObjNode != null && kmObjNode.PrjNode != null)
                m_KmObjNodeID = kmObjNode.PrjNode.ID;
            m_IsReadOnly    = false;
            m_strCategory   = Resources.Strings.IncludeInSpecification;

            KmMetaObject model = null;
            if (Owner != null)
                model = Owner.GetMetaObject();
            // Without an owner or a meta object, the display name is left unchanged here.
            if (model != null)
                m_locName = model.PartPosition;
            // McBooleanConverter lets the value be edited as a boolean.
            m_TypeConverter = new Pelvira.ComponentModel.McBooleanConverter();
        }

        public McObjectId KmObjNodeID
        {
            get { return m_KmObjNodeID;}
        }

        public override object GetValue(object component)
        {
            KmObject kmObj = KmPMHelper.GetKmObject(m_KmObjNodeID);
            if (kmObj != null)
                return kmObj.GetIncludeIncalc();
            return false;
        }

        public override void SetValue(object component, object value)
        {
            if (KmPMHelper.IsInCommand)
                return;

            // This flag is set before the command so the run skips resynchronizing the view model;
            // it is not reset here.
            KmPMHelper.Command_DontSynchronizeViewModel = true;

            KmPMHelper.Command = KmProjectManagerCommand.kKmMetaObjectInsertion_SetInclInCalc;
            KmPMHelper.Command_ProjectNodeID = m_KmObjNodeID;
            KmPMHelper.Command_SetValue = value;
            KmPMHelper.RunCommand();

        }
    }
}
