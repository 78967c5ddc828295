/*
 * View model for one entry of the script editor's context assistant; Name changes notify bindings,
 * and TextToInsert returns that same name.
 */
using System;

namespace McKM.UI.Joint3DEditor
{
	class ScriptEditorContextAssistantItemViewModel : Pelvira.Wpf.ViewModels.ViewModelBase
	{
		string _name;

		public ScriptEditorContextAssistantItemViewModel()
		{
		}

		public String Name
		{
			get
			{
				return _name;
			}

			set
			{
				if (_name != value)
				{
					_name = value;
					NotifyPropertyChanged(nameof(Name));
				}
			}
		}

		public String TextToInsert
		{
			get
			{
				return _name;
			}
		}
	}
}
