/*
 * Command that copies the current joint by passing its id to Joint3DService.CopyJoint. It is
 * enabled whenever GetCurrentJointItem returns a joint, and Execute looks the joint up again
 * rather than keeping it.
 */
namespace McKM.UI.Joint3DEditor;

/// <summary>
/// команда "Копировать"
/// </summary>
internal class CopyJointCommand : UICommandBase
{
	public CopyJointCommand(Joint3DEditorViewModel owner) 
		: base("CopyJoint", owner)
	{
		Header = McKM.UI.Joint3DEditor.Resources.CmdName_CopyJoint;
		Description = McKM.UI.Joint3DEditor.Resources.CmdName_CopyJoint;
		CommonImageIdentifier = 231;
	}

	public override bool CanExecute(object parameter)
	{
		return GetCurrentJointItem() != null;
	}

	public override void Execute(object parameter)
	{
		Joint3DViewModel? currentJointViewModel = GetCurrentJointItem();
		if (currentJointViewModel == null)
			return;
		Joint3DService.CopyJoint(currentJointViewModel.JointId);
	}
}
