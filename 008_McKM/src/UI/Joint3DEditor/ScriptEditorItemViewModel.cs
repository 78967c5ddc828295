/*
 * Defines the entries offered by the script editor's context assistant. Each entry reports an
 * ItemType, which ScriptEditorViewModel's sort uses to group entries, and a TextToInsert string.
 * Functions insert their description, while objects and parameters insert their system name.
 * Setters raise notifications only on real changes, and they also raise TextToInsert whenever the
 * value it derives from changes.
 */
using Pelvira.Wpf.ViewModels;

namespace McKM.UI.Joint3DEditor
{
    internal abstract class ScriptEditorItemViewModel : ViewModelBase
    {
        public abstract ScriptEditorItemType ItemType { get; }

        public abstract string TextToInsert { get; }
    }

    internal class ScriptEditorFunctionItemViewModel : ScriptEditorItemViewModel
    {
        private string _description;

        public override ScriptEditorItemType ItemType => ScriptEditorItemType.Function;

        /// <summary>
        /// The whole description text is what gets inserted into the script.
        /// </summary>
        public override string TextToInsert => Description;

        public string Description
        {
            get
            {
                // Null or empty descriptions fall back to UNNAMED(), so the list and the sort
                // always see a non-empty name.
                if (string.IsNullOrEmpty(_description))
                {
                    return "UNNAMED()";
                }

                return _description;
            }
            set
            {
                if (_description != value)
                {
                    _description = value;

                    NotifyPropertyChanged("Description");
                    NotifyPropertyChanged("TextToInsert");
                }
            }
        }
    }

    internal class ScriptEditorObjectItemViewModel : ScriptEditorItemViewModel
    {
        /// <summary>
        /// SystemName is what gets inserted and sorted on, and DisplayName is shown to the user.
        /// For joint parts, ScriptEditorViewModel sets SystemName to the part qualifier followed by
        /// a dot.
        /// </summary>
        private string _systemName;
        private string _displayName;

        public override ScriptEditorItemType ItemType => ScriptEditorItemType.Object;

        public override string TextToInsert => SystemName;

        public string DisplayName
        {
            get => _displayName;
            set
            {
                if (_displayName != value)
                {
                    _displayName = value;
                    NotifyPropertyChanged("DisplayName");
                }
            }
        }

        public string SystemName
        {
            get
            {
                // Null or empty names read as UNNAMED, which is then also the text that gets
                // inserted and compared when sorting.
                if (string.IsNullOrEmpty(_systemName))
                {
                    return "UNNAMED";
                }

                return _systemName;
            }
            set
            {
                if (_systemName != value)
                {
                    _systemName = value;

                    NotifyPropertyChanged("SystemName");
                    NotifyPropertyChanged("TextToInsert");
                }
            }
        }
    }

    internal class ScriptEditorParameterItemViewModel : ScriptEditorItemViewModel
    {
        private string _systemName;
        private string _displayName;
        private bool _readonly;

        public ScriptEditorParameterItemViewModel()
        {
        }

        /// <summary>
        /// Copies the names from paramInfo straight into the fields, so no notifications are
        /// raised. paramInfo must not be null.
        /// </summary>
        public ScriptEditorParameterItemViewModel(KmJoint3dPartParamInfo paramInfo, bool isReadonly)
        {
            _systemName = paramInfo.SystemName;
            _displayName = paramInfo.DisplayName;
            _readonly = isReadonly;
        }

        public override ScriptEditorItemType ItemType => ScriptEditorItemType.Parameter;

        public override string TextToInsert => SystemName;

        public bool IsReadonly
        {
            get => _readonly;
            set
            {
                if (_readonly != value)
                {
                    _readonly = value;
                    NotifyPropertyChanged("IsReadonly");
                }
            }
        }

        public string DisplayName
        {
            get => _displayName;
            set
            {
                if (_displayName != value)
                {
                    _displayName = value;
                    NotifyPropertyChanged("DisplayName");
                }
            }
        }

        public string SystemName
        {
            get
            {
                // Uses the same UNNAMED fallback as object items, so parameter entries always
                // insert and sort by a non-empty name.
                if (string.IsNullOrEmpty(_systemName))
                {
                    return "UNNAMED";
                }

                return _systemName;
            }
            set
            {
                if (_systemName != value)
                {
                    _systemName = value;

                    NotifyPropertyChanged("SystemName");
                    NotifyPropertyChanged("TextToInsert");
                }
            }
        }
    }
}
