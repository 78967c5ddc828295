/*
 * Root node of the joint editor tree for one 3D joint identified by its object id. State updates
 * rebuild the display name, script, property source and the editable parameter rows, and each
 * rebuild ends with an empty placeholder row for adding a parameter. Child updates align the item
 * list with the joint's component tree the same way component nodes do. During that pass the
 * resolved joint is cached, so Joint returns that instance until the pass finishes. Property
 * renames and value edits go to Joint3DService keyed by JointId.
 */
using System.Collections.ObjectModel;
using Pelvira.Wpf.ViewModels.Commands;
using Pelvira.Wpf.ViewModels;
using Pelvira;

namespace McKM.UI.Joint3DEditor
{
    /// <summary>
    /// Оболочка представления для объекта "Сборка 3D".
    /// </summary>
    internal class Joint3DViewModel : Joint3DStructureItemViewModel
    {
        private McObjectId _jointId;

        private string _script;

        private readonly ObservableCollection<Joint3DParameterViewModel> _parameters;

        /// <summary>
        /// Set only for the duration of UpdateChildrenOverride; while it is non-null, Joint returns
        /// it instead of resolving JointId again.
        /// </summary>
        private KmJoint3dInstance _jointForUpdate;

        private MenuCommand _removeParameterCommand;

        /// <summary>
        /// Ctor.
        /// </summary>
        public Joint3DViewModel(McObjectId jointId)
        {
            _jointId = jointId;
            _parameters = new ObservableCollection<Joint3DParameterViewModel>();
        }

        /// <inheritdoc/>
        public override KmJoint3dInstance Joint
        {
            get
            {
                if (_jointForUpdate != null)
                    return _jointForUpdate;

                // Outside a child update, each read resolves the id anew and may give null, which
                // UpdateChildrenOverride handles by clearing its items.
                return JointId.GetObjectOfType<KmJoint3dInstance>();
            }
        }

        /// <summary>
        /// Id сборки.
        /// </summary>
        public override McObjectId JointId => _jointId;

        /// <summary>
        /// Квалификатор.
        /// </summary>
        public override string Qualifier => string.Empty;

        /// <summary>
        /// Скрипт сборки.
        /// </summary>
        public string Script
        {
            get => _script;

            set
            {
                if (_script != value)
                {
                    _script = value;
                    NotifyPropertyChanged(nameof(Script));
                }
            }
        }

        /// <summary>
        /// Параметры сборки.
        /// </summary>
        public ObservableCollection<Joint3DParameterViewModel> Parameters => _parameters;

        /// <summary>
        /// Команда удаления параметра сборки.
        /// </summary>
        public MenuCommand RemoveParameterCommand
        {
            // Created on first access and reused afterwards, so the RaiseCanExecuteChanged call in
            // UpdateStateOverride reaches the same instance the view is bound to.
            get => _removeParameterCommand ?? (_removeParameterCommand = new RemoveParameterCommand(this));
        }

        /// <inheritdoc/>
        public override object GetObject()
        {
            return JointId.GetObjectOfType<KmJoint3dInstance>();
        }

        /// <inheritdoc/>
        public override McObjectId GetObjectId()
        {
            return JointId;
        }

        /// <inheritdoc/>
        public override bool SetPropertyDisplayName(string propertySystemName, string propertyDisplayName)
        {
            // The property's system name is used as the current parameter name, and the display
            // name becomes the new name.
            return Joint3DService.SetParameterName(JointId, propertySystemName, propertyDisplayName);
        }

        /// <inheritdoc/>
        public override void SetPropertyValue(string propertyName, object value)
        {
            Joint3DService.SetPropertyValue(JointId, propertyName, value);
        }

        /// <inheritdoc/>
        protected override void UpdateChildrenOverride()
        {
            var joint = Joint;
            if (joint == null)
            {
                Items.Clear();
                return;
            }

            // Cached before the loop, and the child updates run inside that loop. Any Joint lookup
            // through this node during those updates therefore gets this instance.
            _jointForUpdate = joint;

            var itemsCollection = (ItemsCollection)Items;

            var compTree = joint.ComponentTree;
            var children = compTree.Components;
            int childrenCount = children.Count;

            for (int i = 0; i < childrenCount; i++)
            {
                var componentChild = children[i];

                int itemsCount = itemsCollection.Count;
                int j = i;
                for (; j < itemsCount; j++)
                {
                    if (ReferenceEquals((itemsCollection[j] as Joint3DComponentViewModel)?.JointComponent, componentChild))
                    {
                        break;
                    }
                }

                Joint3DComponentViewModel childViewModel = null;

                if (j < itemsCount)
                {
                    if (j != i)
                        itemsCollection.Move(j, i);

                    childViewModel = (Joint3DComponentViewModel)itemsCollection[i];
                }
                else
                {
                    childViewModel = Joint3DStructureViewModel.CreateItem(componentChild) as Joint3DComponentViewModel;

                    itemsCollection.Insert(i, childViewModel);
                }

                if (childViewModel != null)
                {
                    childViewModel.UpdateState();
                    childViewModel.UpdateChildren();
                }
            }

            while (itemsCollection.Count > childrenCount)
                itemsCollection.RemoveAt(childrenCount);

            _jointForUpdate = null;
        }

        /// <inheritdoc/>
        protected override void UpdateStateOverride()
        {
            base.UpdateStateOverride();

            // Name is set before the lookup, so it is refreshed even when the joint cannot be
            // resolved. In that case the script, properties and parameters keep their earlier
            // values.
            Name = "Joint (" + JointId.ToGuid() + ")";

            // обновим данные в оболочке
            var joint = JointId.GetObjectOfType<KmJoint3dInstance>();
            if (joint == null)
                return;
            string script = joint.Script;
            // A null script is turned into an empty string.
            Script = string.IsNullOrEmpty(script) ? string.Empty : script;

            bool propUpdated;
            PropertyItemsSource.Source = joint.GetProperties(out propUpdated);

            // параметры сборки
            _parameters.Clear();
            foreach (var p in joint.Parameters)
                _parameters.Add(new Joint3DParameterViewModel(this, p.ParameterName, p.ParameterValue));
            // The placeholder's name and value go through the constructor, not the setters, and
            // IsNew is set there too, so building it makes no service call. The user's first edits
            // then trigger TryCreateNewParameter.
            _parameters.Add(new Joint3DParameterViewModel(this, null, null) { IsNew = true });

            // The parameter rows were just replaced, so the remove command re-checks whether it
            // can run.
            RemoveParameterCommand.RaiseCanExecuteChanged();
        }
    }
}
