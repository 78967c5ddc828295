/*
 * Holds shared command instances for the joint editor. There is a routed command for changing the
 * qualifier, and both plain UICommand objects and routed commands for toggling the script editor
 * and the template library. Each getter builds its command on first read and keeps it in a static
 * field, so every caller gets the same instance.
 */
using Pelvira.Wpf.ViewModels.Commands;
using System.Windows.Input;

namespace McKM.UI.Joint3DEditor;
		
internal static class SingletonCommands
{
	public static RoutedUICommand ChangeQualifierRoutedCommand
	{
		get
		{
			if (_changeQualifierRoutedCommand == null)
			{
				// RoutedUICommand takes the text first and the name second, so here the text is
				// "ChangeQualifier" and the name is "Change qualifier"; the toggle commands below
				// use a localized resource as text instead.
				_changeQualifierRoutedCommand = new RoutedUICommand("ChangeQualifier", "Change qualifier", typeof(SingletonCommands));
				// The gesture is added inside the null check, so F2 is registered once and not
				// again on later reads.
				_changeQualifierRoutedCommand.InputGestures.Add(new KeyGesture(Key.F2));
			}
			return _changeQualifierRoutedCommand;
		}
	}
	static private RoutedUICommand? _changeQualifierRoutedCommand;

		
	public static UICommand ToggleScriptEditorCommand
	{
		get
		{
			if (_toggleScriptEditorCommand == null)
			{
				// This plain UICommand and the routed command below are separate objects; only the
				// routed one carries the Ctrl+E gesture.
				_toggleScriptEditorCommand = new UICommand("ToggleScriptEditor")
				{
					Description = McKM.UI.Joint3DEditor.Resources.CmdName_ToggleScriptEditor,
					CommonImageIdentifier = 16
				};
			}
			return _toggleScriptEditorCommand;
		}
	}
	static private UICommand? _toggleScriptEditorCommand;

	public static RoutedUICommand ToggleScriptEditorRoutedCommand
	{
		get
		{
			if (_toggleScriptEditorRoutedCommand == null)
			{
				_toggleScriptEditorRoutedCommand = new RoutedUICommand(McKM.UI.Joint3DEditor.Resources.CmdName_ToggleScriptEditor, "ToggleScriptEditor", typeof(SingletonCommands));
				// The third KeyGesture argument is only the display string for the shortcut; the
				// key binding itself is Control plus E.
				_toggleScriptEditorRoutedCommand.InputGestures.Add(new KeyGesture(Key.E, ModifierKeys.Control, "Ctrl+E"));
			}
			return _toggleScriptEditorRoutedCommand;
		}
	}
	static private RoutedUICommand? _toggleScriptEditorRoutedCommand;

	public static UICommand ToggleTemplateLibraryCommand
	{
		get
		{
			if (_toggleTemplateLibraryCommand == null)
			{
				_toggleTemplateLibraryCommand = new UICommand("ToggleTemplateLibrary")
				{
					Description = McKM.UI.Joint3DEditor.Resources.CmdName_ToggleTemplateLibrary,
					CommonImageIdentifier = 400
                };
			}
			return _toggleTemplateLibraryCommand;
		}
	}
	static private UICommand? _toggleTemplateLibraryCommand;


	public static RoutedUICommand ToggleTemplateLibraryRoutedCommand
	{
		get
		{
			if ( _toggleTemplateLibraryRoutedCommand == null )
			{
				_toggleTemplateLibraryRoutedCommand = new RoutedUICommand(McKM.UI.Joint3DEditor.Resources.CmdName_ToggleTemplateLibrary, "ToggleTemplateLibrary", typeof(SingletonCommands));
				// Same pattern as the script editor: the routed command holds the Ctrl+L gesture,
				// while the plain ToggleTemplateLibraryCommand carries only a description and an
				// image id.
				_toggleTemplateLibraryRoutedCommand.InputGestures.Add(new KeyGesture(Key.L, ModifierKeys.Control, "Ctrl+L"));
			}
			return _toggleTemplateLibraryRoutedCommand;
		}
	}
	static private RoutedUICommand? _toggleTemplateLibraryRoutedCommand;

}
