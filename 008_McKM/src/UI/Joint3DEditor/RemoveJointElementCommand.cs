/*
 * Context command on the joint structure view that deletes the selected joint component. It is
 * enabled while a Joint3DComponentViewModel is selected. On execute it finds the item's joint and
 * passes the joint id and the component's object id to Joint3DService.RemoveComponent.
 */
using Pelvira;

namespace McKM.UI.Joint3DEditor
{
    internal class RemoveJointElementCommand : UICommandBase
    {
        public RemoveJointElementCommand(Joint3DStructureViewModel owner)
            : base("RemoveJointElement", owner)
        {
            Header = Resources.CmdName_RemoveElement;
            Description = Resources.CmdName_RemoveElement;
            CommonImageIdentifier = 3;
        }

        public override bool CanExecute(object parameter)
        {
            return GetSelectedJointComponentItem<Joint3DComponentViewModel>() != null;
        }

        public override void Execute(object parameter)
        {
            // The selection is read again here, and each lookup that yields null ends the command
            // silently.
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

            // Selected components that are not ObjectComponentViewModel have no object id and are
            // left untouched.
            var objectItem = item as ObjectComponentViewModel;
            if (objectItem != null)
            {
                Joint3DService.RemoveComponent(jointItem.JointId, objectItem.ObjectId);
            }
        }
    }
}
