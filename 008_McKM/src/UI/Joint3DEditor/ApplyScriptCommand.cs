/*
 * Menu command that reads the text of a RichTextBox passed as the command parameter. It sends that
 * text to Joint3DService.ApplyScript together with the owner's joint id, joint component id and
 * property name.
 */
using Pelvira.Wpf.ViewModels.Commands;
using System.Windows.Controls;
using System.Windows.Documents;

namespace McKM.UI.Joint3DEditor
{
	internal class ApplyScriptCommand : MenuCommand
	{
		public ApplyScriptCommand(ScriptEditorViewModel owner)
			: base("ApplyScript")
		{
			_owner = owner;
			Header = McKM.UI.Joint3DEditor.Resources.CmdName_ApplyScript;
			Description = McKM.UI.Joint3DEditor.Resources.CmdName_ApplyScript;
		}

		public override bool CanExecute(object? parameter)
		{
			return _owner != null && _owner.PropertyItem != null &&
				_owner.PropertyItem.CanHaveScript &&
				parameter is RichTextBox;
		}

		/// <summary>
		/// Выполнение комманды
		/// </summary>
		public override void Execute(object? parameter)
		{
			if (!CanExecute(parameter))
				return;
			// Execute returns early unless CanExecute passed, which includes parameter being a
			// RichTextBox, so this cast does not fail.
			System.Windows.Controls.RichTextBox rtb = (System.Windows.Controls.RichTextBox)parameter!;
			FlowDocument fd= rtb.Document;
			// The range from ContentStart to ContentEnd takes the whole document as plain text,
			// with formatting dropped.
			TextRange range = new(fd.ContentStart, fd.ContentEnd);
			Joint3DService.ApplyScript(_owner.JointId, _owner.JointComponentId, _owner.PropertyItem.Name, range.Text);
		}


		ScriptEditorViewModel _owner;
	}

}
