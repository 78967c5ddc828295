/*
 * Command that makes a template from the current joint by passing its id to
 * Joint3DService.MakeTemplate. It is enabled only when GetCurrentJointItem returns a joint, and
 * Execute checks that again before calling.
 */
namespace McKM.UI.Joint3DEditor;

/// <summary>
/// команда "сделать шаблон"
/// </summary>
internal class MakeTemplateCommand : UICommandBase
{
	public MakeTemplateCommand(Joint3DEditorViewModel owner) 
		: base("MakeTemplate", owner)
	{
		Header = McKM.UI.Joint3DEditor.Resources.CmdName_MakeTemplate;
		Description = McKM.UI.Joint3DEditor.Resources.CmdName_MakeTemplate;
		CommonImageIdentifier = 434;
	}

	public override bool CanExecute(object parameter)
	{
		return GetCurrentJointItem() != null;
	}

	public override void Execute(object parameter)
	{
		Joint3DViewModel? current = GetCurrentJointItem();
		if (current != null)
		{
			Joint3DService.MakeTemplate(current.JointId);
		}
	}
}
