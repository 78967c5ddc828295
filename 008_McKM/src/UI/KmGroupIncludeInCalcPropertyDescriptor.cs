/*
 * Exposes a group's IncludeInCalc flag as a property in the BOM category. Reads come straight from
 * the group found by GetGroup, while writes do not touch the group directly and instead go through
 * the project manager command pipeline in KmPMHelper.
 */
using Pelvira.AplicationServices;
using McKM.ProjectManager.ViewModels;

namespace McKM.UI
{
    public class KmGroupIncludeInCalcPropertyDescriptor : KmGroupPropertyDescriptor
    {
        public KmGroupIncludeInCalcPropertyDescriptor(KmGroupNodeViewModel Owner)
            : base(Owner, KmPMHelper.GetName(() => Resources.Strings.IncludeInSpecification))
        {
            m_strCategory = Resources.Strings.BOM;
        }

        public override object GetValue(object component)
        {
            KmGroup grp = GetGroup();
            if (grp != null)
                return grp.IncludeInCalc;
            McContext.DebugOutputMessage("Error: cant find group for \"IncludeInStatement\" property.");
            return null;
        }

        public override void SetValue(object component, object value)
        {
            // Writes that arrive while a command is already running are ignored, so a write cannot
            // start a second command in the middle of one in progress.
            if (KmPMHelper.IsInCommand)
                return;

            // The command kind, target node and value are staged on shared KmPMHelper state, so
            // all three must be assigned before RunCommand is called.
            KmPMHelper.Command = KmProjectManagerCommand.kGroup_SetIncludeInCalc;
            KmPMHelper.Command_ProjectNodeID = this.ProjectNodeID;
            KmPMHelper.Command_SetValue = value;
            KmPMHelper.RunCommand();
        }
    }
}
