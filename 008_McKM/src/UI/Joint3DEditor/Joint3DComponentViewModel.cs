/*
 * Base view model for one node of a joint's component tree, wrapping an IKmJoint3dComponent that
 * may be null. Qualifier, script, object and object id are read straight from the wrapped
 * component, giving null or McObjectId.Null when there is none. Script support per property comes
 * from the component's KmJoint3dComponentScripts extension. UpdateChildrenOverride keeps the child
 * item list aligned in place with the component's Children, reusing existing view models by
 * reference and recursing into each child's state and children.
 */
using Pelvira;
using Pelvira.Wpf.ViewModels;

namespace McKM.UI.Joint3DEditor
{
    /// <summary>
    /// Базовый класс-оболочка для компонента сборки.
    /// </summary>
    internal class Joint3DComponentViewModel : Joint3DStructureItemViewModel
    {
        private IKmJoint3dComponent _jointComponent;


        protected Joint3DComponentViewModel(IKmJoint3dComponent jointComponent)
        {
            _jointComponent = jointComponent;
        }

        /// <summary>
        /// Сборка.
        /// </summary>
        public IKmJoint3dComponent JointComponent => _jointComponent;

        /// <summary>
        /// Квалификатор.
        /// </summary>
        public override string Qualifier => _jointComponent?.Qualifier;

        /// <summary>
        /// Скрипт.
        /// </summary>
        public string Script => _jointComponent?.Script;

        /// <summary>
        /// Id объекта компонента сборки.
        /// </summary>
        public McObjectId ObjectId => _jointComponent == null ? McObjectId.Null : _jointComponent.ObjectId;

        /// <inheritdoc/>
        public override object GetObject()
        {
            return _jointComponent?.GetObject();
        }

        /// <inheritdoc/>
        public override McObjectId GetObjectId()
        {
            return _jointComponent == null ? McObjectId.Null : _jointComponent.ObjectId;
        }

        /// <inheritdoc/>
        public override bool GetScript(string propertyName, out string script)
        {
            var joint = JointComponent;
            if (joint != null)
            {
                var scriptService = joint.GetExtension<KmJoint3dComponentScripts>();
                // True is returned only when the extension exists and supports this property name;
                // the script text is whatever the extension writes into the out value.
                if (scriptService != null && scriptService.DoesSupportScript(propertyName))
                {
                    scriptService.GetScript(propertyName, out script);
                    return true;
                }
            }
            script = string.Empty;
            return false;
        }

        /// <inheritdoc/>
        protected override void UpdateStateOverride()
        {
            base.UpdateStateOverride();

            // Qualifier and Script have no backing fields and read the component directly, so only
            // these notifications make bound views re-read them.
            NotifyPropertyChanged(nameof(Qualifier));
            NotifyPropertyChanged(nameof(Script));
        }

        /// <inheritdoc/>
        protected override void UpdateChildrenOverride()
        {
            if (_jointComponent == null)
            {
                Items.Clear();
                return;
            }

            // The cast requires Items to be an ItemsCollection. Move and Insert reorder it in
            // place instead of rebuilding it, so existing child view models are kept.
            var itemsCollection = (ItemsCollection)Items;

            var children = _jointComponent.Children;
            int childrenCount = children.Count;

            for (int i = 0; i < childrenCount; i++)
            {
                var componentChild = children[i];

                int itemsCount = itemsCollection.Count;
                int j = i;
                // The search starts at i because earlier positions already hold matched children.
                // Example: with items [A,B,C] and children [B,C], i=0 finds B at 1 and moves it,
                // giving [B,A,C]. Then i=1 finds C at 2 and moves it, giving [B,C,A], and the trim
                // below drops A.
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
                    // CreateItem may return something that is not a Joint3DComponentViewModel;
                    // then null is inserted and not updated, and the search above skips it.
                    childViewModel = Joint3DStructureViewModel.CreateItem(componentChild) as Joint3DComponentViewModel;

                    itemsCollection.Insert(i, childViewModel);
                }

                if (childViewModel != null)
                {
                    childViewModel.UpdateState();
                    childViewModel.UpdateChildren();
                }
            }

            // Items left past the last child position wrap components no longer present and are
            // removed from the end.
            while (itemsCollection.Count > childrenCount)
                itemsCollection.RemoveAt(childrenCount);
        }
    }
}
