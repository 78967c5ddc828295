/*
 * Shows a group's IsUniqForBillOfEls flag in the BOM category. Reading goes to the group directly
 * and falls back to false with a debug message when the group is missing. Setting issues the
 * kGroup_SetIsUniqueForBill command through KmPMHelper.
 */
using Pelvira.AplicationServices;
using McKM.ProjectManager.ViewModels;

namespace McKM.UI
{
    public class KmGroupIsUniqueFroBill_PropertyDescriptor:KmGroupPropertyDescriptor
    {
        public KmGroupIsUniqueFroBill_PropertyDescriptor(KmGroupNodeViewModel Owner)
            : base(Owner, KmPMHelper.GetName(() => Resources.Strings.UniqForBoE))
        {
            m_strCategory = Resources.Strings.BOM;
        }

        public override object GetValue(object component)
        {
            KmGroup grp = GetGroup();
            if( grp != null )
                return grp.IsUniqForBillOfEls;
            McContext.DebugOutputMessage("Error: cant find group for \"IsUniqForBillOfEls\" property.");
            return false;
        }

        public override void SetValue(object component, object value)
        {
            // Does nothing during a running command, so a re-entrant write never issues a second
            // command.
            if (KmPMHelper.IsInCommand)
                return;

            KmPMHelper.Command = KmProjectManagerCommand.kGroup_SetIsUniqueForBill;
            KmPMHelper.Command_ProjectNodeID = this.ProjectNodeID;
            KmPMHelper.Command_SetValue = value;
            KmPMHelper.RunCommand();
        }
    }
}
