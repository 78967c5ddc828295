/*
 * Tree item for one joint component that mirrors the component's children as child view models and
 * exposes the component's qualifier, script and underlying object. With no component it reports
 * nulls and an empty child list.
 */
using Pelvira;
using Pelvira.Wpf.ViewModels;

namespace McKM.UI.Joint3DEditor
{
    internal class JointComponentViewModel : JointStructureItemViewModel
    {
        protected KmJoint3dComponent _jointComponent;

        protected JointComponentViewModel(KmJoint3dComponent jointComponent)
            : base()
        {
            _jointComponent = jointComponent;
        }

        public KmJoint3dComponent JointComponent { get { return _jointComponent; } }

        public override string Qualifier
        {
            get
            {
                if (_jointComponent == null)
                    return null;
                return _jointComponent.Qualifier;
            }
        }
        public string Script
        {
            get
            {
                if (_jointComponent == null)
                    return null;
                return _jointComponent.Script;
            }
        }

        /// <summary>
        /// Reconciles Items with the component's children in place and keeps existing view models.
        /// For each child index i it searches positions i and later for a view model that wraps the
        /// same component by reference. It moves that view model to i, or creates one with
        /// CreateItem and inserts it at i. Items past the child count are then removed. Example:
        /// children A,B,C over items B,A moves A to 0, finds B already at 1, and creates C at 2.
        /// </summary>
        protected override void UpdateChildrenOverride()
        {
            if (_jointComponent == null)
            {
                Items.Clear();
                return;
            }

            ItemsCollection selfItems = (ItemsCollection)Items;
            int childrenCount = _jointComponent.ChildrenCount;
            for (int i = 0; i < childrenCount; ++i)
            {
                KmJoint3dComponent childComponent = _jointComponent[i];
                int count = selfItems.Count;
                // The search starts at i because earlier positions already hold matched children.
                int j = i;
                for (; j < count; ++j)
                {
                    JointComponentViewModel existingItem = selfItems[j] as JointComponentViewModel;
                    if (existingItem != null && existingItem.JointComponent == childComponent)
                        break;
                }

                JointComponentViewModel childComponentViewModel = null;
                if (j < count)
                {
                    if (j != i)
                    {
                        selfItems.Move(j, i);
                    }
                    childComponentViewModel = (JointComponentViewModel)selfItems[i];
                }
                else
                {
                    childComponentViewModel = JointStructureViewModel.CreateItem(childComponent) as JointComponentViewModel;
                    selfItems.Insert(i, childComponentViewModel);
                }

                // The refresh runs only when the item cast to JointComponentViewModel; the insert
                // above happens either way.
                if (childComponentViewModel != null)
                {
                    childComponentViewModel.UpdateState();
                    childComponentViewModel.UpdateChildren();
                }
            }

            while (selfItems.Count > childrenCount)
                selfItems.RemoveAt(childrenCount);
        }

        protected override object GetObject()
        {
            if (_jointComponent == null)
                return null;
            return _jointComponent.GetObject();
        }
    }
}
