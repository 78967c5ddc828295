/*
 * Property-grid descriptor for a project group's Position in the BOM category; reading returns the
 * group's value, and writing goes through the project-manager command fields instead of setting
 * the group directly.
 */
namespace McKM.UI
{
    using McKM.ProjectManager.ViewModels;
    using Pelvira.AplicationServices;
    using McKM.Resources;

    public class KmGroupPositionPropertyDescriptor : KmGroupPropertyDescriptor
    {
        public KmGroupPositionPropertyDescriptor(KmGroupNodeViewModel Owner)
            : base(Owner, KmPMHelper.GetName(() => Strings.PM_Position))
        {
            m_strCategory = Strings.BOM; //BOM
        }

        public override object GetValue(object component)
        {
            var group = GetGroup();
            if (group != null)
                return group.Position;
            McContext.DebugOutputMessage("Error: cant find group for \"Position\" property.");
            return null;
        }

        public override void SetValue(object component, object value)
        {
            // A write is ignored while a command runs; otherwise the static command fields must be
            // set before RunCommand.
            if (KmPMHelper.IsInCommand)
                return;

            KmPMHelper.Command_DontSynchronizeViewModel = true;
            KmPMHelper.Command = KmProjectManagerCommand.kGroup_SetPosition;
            KmPMHelper.Command_ProjectNodeID = this.ProjectNodeID;
            KmPMHelper.Command_SetValue = value;
            KmPMHelper.RunCommand();
        }
    }
}
