/*
 * Editable row for one named parameter of a 3D joint, writing each edit straight through
 * Joint3DService under the parent's JointId. A row flagged IsNew is not yet stored. It is added
 * only once both a non-empty name and a non-null value are set, and it stays new if the service
 * refuses. An existing row renamed to empty is removed from the joint and turns back into a new
 * row.
 */
using Pelvira.Wpf.ViewModels;
using Pelvira;

namespace McKM.UI.Joint3DEditor
{
    /// <summary>
    /// Оболочка представления параметра сборки.
    /// </summary>
    internal class Joint3DParameterViewModel : ViewModelBase
    {
        private Joint3DViewModel _parent;

        private bool _isNew;

        private string _name;

        private object _value;

        /// <summary>
        /// Ctor.
        /// </summary>
        public Joint3DParameterViewModel(Joint3DViewModel parent, string name, object value)
        {
            _parent = parent;
            _name = name;
            _value = value;
        }

        /// <summary>
        /// Элемент дерева сборок-родителей.
        /// </summary>
        public Joint3DViewModel Parent => _parent;

        /// <summary>
        /// Принадлежит ли элемент к новой коллекции.
        /// </summary>
        public bool IsNew
        {
            get => _isNew;
            set
            {
                if (_isNew != value)
                {
                    _isNew = value;
                    NotifyPropertyChanged(nameof(IsNew));
                }
            }
        }

        /// <summary>
        /// Имя параметра.
        /// </summary>
        public string Name
        {
            get => _name;

            set
            {
                if (_name != value)
                {
                    // The old name is kept because the service identifies the parameter by it when
                    // renaming or removing.
                    string prevName = _name;
                    _name = value;

                    NotifyPropertyChanged(nameof(Name));

                    if (IsNew)
                        TryCreateNewParameter();
                    else if (Parent != null)
                    {
                        if (!string.IsNullOrEmpty(_name))
                            Joint3DService.SetParameterName(Parent.JointId, prevName, Name);
                        else
                        {
                            Joint3DService.RemoveParameter(Parent.JointId, prevName);
                            IsNew = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Значение параметра.
        /// </summary>
        public object Value
        {
            get => _value;

            set
            {
                // object != compares references, so an equal value in a new box still counts as a
                // change and is sent to the service.
                if (_value != value)
                {
                    _value = value;
                    NotifyPropertyChanged(nameof(Value));

                    if (IsNew)
                        TryCreateNewParameter();
                    else if (Parent != null)
                        Joint3DService.SetParameterValue(Parent.JointId, Name, Value);
                }
            }
        }

        /// <summary>
        /// Пытается создать параметр, если он и значение заполнены.
        /// </summary>
        private void TryCreateNewParameter()
        {
            if (!string.IsNullOrEmpty(Name) && Value != null
                && Parent != null)
            {
                // IsNew clears only when AddParameter reports success; otherwise the row stays new
                // and a later edit retries.
                IsNew = !Joint3DService.AddParameter(Parent.JointId, Name, Value);
            }
        }
    }
}
