/*
 * Command that applies the template selected in the editor's template library to the current joint
 * through Joint3DService.ApplyTemplate. CanExecute and Execute require the same three things: the
 * library is visible, a template is selected, and a current joint exists.
 */
namespace McKM.UI.Joint3DEditor;

/// <summary>
/// команда по применению шаблона
/// </summary>
internal class ApplyTemplateCommand : UICommandBase
{
	public ApplyTemplateCommand(Joint3DEditorViewModel owner)
		: base("ApplyTemplate", owner)
	{
		Header = McKM.UI.Joint3DEditor.Resources.CmdName_ApplyTemplate;
		Description = McKM.UI.Joint3DEditor.Resources.CmdName_ApplyTemplate;
		CommonImageIdentifier = 433;
	}

	public override bool CanExecute(object parameter)
	{
		Joint3DEditorViewModel? jointEditor = Owner as Joint3DEditorViewModel;
		Joint3DViewModel? currentJointViewModel = GetCurrentJointItem();
		return jointEditor != null && jointEditor.TemplateLibraryIsVisible
			&& jointEditor.SelectedTemplate != null
			&& currentJointViewModel != null;
	}

	public override void Execute(object parameter)
	{
		Joint3DViewModel? currentJointViewModel = GetCurrentJointItem();
		if (currentJointViewModel == null)
			return;
		Joint3DEditorViewModel? jointEditor = Owner as Joint3DEditorViewModel;
		// Execute repeats the checks, so a direct call without CanExecute still does nothing when
		// the library is hidden or no template is selected; a hidden library counts as no
		// selection.
		Joint3DTemplateViewModel? selectedTemplate = jointEditor != null && jointEditor.TemplateLibraryIsVisible
			? jointEditor.SelectedTemplate
			: null;
		if (selectedTemplate == null)
			return;

		Joint3DService.ApplyTemplate(currentJointViewModel.JointId, selectedTemplate.Template);
	}

}
