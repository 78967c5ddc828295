/*
 * Supplies the completion list for the script editor's context assistant. SetActiveQualifier looks
 * a qualifier up in the owning ScriptEditorViewModel's Items dictionary, which that view model
 * fills in Update. It then publishes the matching list through Items with a change notification.
 */
using Pelvira.Wpf.ViewModels;
using System.Collections.Generic;

namespace McKM.UI.Joint3DEditor
{
    internal class ScriptEditorContextAssistantViewModel : ViewModelBase
    {
        private readonly ScriptEditorViewModel _scriptEditor;
        private List<ScriptEditorItemViewModel> _items;

        private ScriptEditorContextAssistantViewModel(ScriptEditorViewModel scriptEditor)
        {
            _scriptEditor = scriptEditor;
        }

        public ScriptEditorViewModel ScriptEditor => _scriptEditor;

        public List<ScriptEditorItemViewModel> Items
        {
            // When no list is set, for example after an unknown qualifier, each read returns a new
            // empty list without storing it, so bindings never receive null.
            get => _items ?? new List<ScriptEditorItemViewModel>();
            private set
            {
                if (_items != value)
                {
                    _items = value;
                    NotifyPropertyChanged("Items");
                }
            }
        }

        public static ScriptEditorContextAssistantViewModel Create(ScriptEditorViewModel scriptEditor)
        {
            if (scriptEditor == null)
            {
                return null;
            }

            return new ScriptEditorContextAssistantViewModel(scriptEditor);
        }

        public void SetActiveQualifier(string qualifier)
        {
            // A missing key leaves items null, which Items then reads as empty. A null qualifier
            // makes Dictionary.TryGetValue throw ArgumentNullException.
            ScriptEditor.Items.TryGetValue(qualifier, out List<ScriptEditorItemViewModel> items);
            Items = items;
        }
    }
}
