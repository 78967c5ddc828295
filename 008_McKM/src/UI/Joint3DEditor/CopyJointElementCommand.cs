/*
 * Context command on the joint structure view that copies the selected joint component. It is
 * enabled only while a Joint3DComponentViewModel is selected. On execute it resolves that item's
 * owning joint and passes the joint id and the component's object id to
 * Joint3DService.CopyComponent.
 */
using Pelvira;

namespace McKM.UI.Joint3DEditor
{
    internal class CopyJointElementCommand : UICommandBase
    {
        public CopyJointElementCommand(Joint3DStructureViewModel owner)
            : base("CopyJointElement", owner)
        {
            Header = Resources.CmdName_CopyElement;
            Description = Resources.CmdName_CopyElement;
            CommonImageIdentifier = 231;
        }

        public override bool CanExecute(object parameter)
        {
            return GetSelectedJointComponentItem<Joint3DComponentViewModel>() != null;
        }

        public override void Execute(object parameter)
        {
            // Execute repeats the null checks from CanExecute rather than relying on them.
            var item = GetSelectedJointComponentItem<Joint3DComponentViewModel>();
            if (item == null)
            {
                return;
            }

            var jointItem = GetJointItem(item);
            if (jointItem == null)
            {
                return;
            }

            // Only object components carry an ObjectId, so other selected component kinds are
            // ignored without any call.
            var objectItem = item as ObjectComponentViewModel;
            if (objectItem != null)
            {
                Joint3DService.CopyComponent(jointItem.JointId, objectItem.ObjectId);
            }
        }
    }
}
