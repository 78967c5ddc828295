/*
 * Edits one named parameter of a joint through Joint3DService. A row marked IsNew is not yet
 * stored: each Name or Value change retries AddParameter, and the row stops being new once the
 * service accepts it. For a stored row, renaming calls SetParameterName with the old and new name,
 * clearing the name removes the parameter, and a value change calls SetParameterValue under the
 * current name.
 */
using Pelvira.Wpf.ViewModels;

namespace McKM.UI.Joint3DEditor
{
    internal class JointParameterViewModel : ViewModelBase
    {
        private JointViewModel _parent = null;
        private bool _isNew = false;
        private string _name = null;
        private object _value = null;

        public JointParameterViewModel(JointViewModel parent, string name, object value)
        {
            _parent = parent;
            _name = name;
            _value = value;
        }

        public JointViewModel Parent { get { return _parent; } }
        public bool IsNew
        {
            get { return _isNew; }
            set
            {
                if (_isNew != value)
                {
                    _isNew = value;
                    NotifyPropertyChanged("IsNew");
                }
            }
        }
        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    // The old name is kept because the service looks the parameter up by it, both
                    // to rename and to remove it.
                    string oldName = _name;
                    _name = value;
                    NotifyPropertyChanged("Name");
                    if (IsNew)
                        TryCreateNewParameter();
                    else
                    {
                        JointViewModel parent = Parent;
                        if (parent != null)
                        {
                            if (!string.IsNullOrEmpty(_name))
                                Joint3DService.SetParameterName(parent.JointId, oldName, Name);
                            else
                                Joint3DService.RemoveParameter(parent.JointId, oldName);
                        }
                    }
                }
            }
        }
        public object Value
        {
            get { return _value; }
            set
            {
                // Values compare by reference, so a newly boxed number equal to the current one
                // still counts as a change and is sent.
                if (_value != value)
                {
                    _value = value;
                    NotifyPropertyChanged("Value");
                    if (IsNew)
                        TryCreateNewParameter();
                    else
                    {
                        JointViewModel parent = Parent;
                        if (parent != null)
                            Joint3DService.SetParameterValue(parent.JointId, Name, Value);
                    }
                }
            }
        }

        private void TryCreateNewParameter()
        {
            // Adding waits until both a non-empty name and a non-null value exist; a failed
            // AddParameter leaves the row new for the next edit.
            if (!string.IsNullOrEmpty(Name) && Value != null)
            {
                JointViewModel parent = Parent;
                if (parent != null)
                    IsNew = !Joint3DService.AddParameter(parent.JointId, Name, Value);
            }
        }
    }
}
