using Pelvira.Wpf.ViewModels.Commands;

namespace McKM.UI.Joint3DEditor
{
    /// <summary>
    /// A command of the joint editor's menus and tool bars, owned by the editor or its structure
    /// tree: it finds the selected component of the tree and the joint it belongs to.
    /// </summary>
    internal abstract class UICommandBase : MenuCommand
    {
        protected UICommandBase(string name, object owner)
            : base(name)
        {
            Owner = owner;
        }

        /// <summary>The joint editor (Joint3DEditorViewModel) or its structure tree (Joint3DStructureViewModel).</summary>
        public object Owner { get; }

        /// <summary>The first item selected in the structure tree, when it is a T.</summary>
        protected T GetSelectedJointComponentItem<T>() where T : Joint3DStructureItemViewModel
        {
            Joint3DStructureViewModel structure = Owner as Joint3DStructureViewModel ?? (Owner as Joint3DEditorViewModel)?.JointStructure;
            if (structure == null || structure.SelectedItems.Count == 0)
                return null;
            return structure.SelectedItems[0] as T;
        }

        /// <summary>The joint that an item of the structure tree belongs to (the item itself for a joint).</summary>
        protected Joint3DViewModel GetJointItem(Joint3DStructureItemViewModel item)
        {
            while (item != null && !(item is Joint3DViewModel))
                item = item.Parent as Joint3DStructureItemViewModel;
            return item as Joint3DViewModel;
        }

        /// <summary>The joint of the item selected in the structure tree.</summary>
        protected Joint3DViewModel GetCurrentJointItem()
        {
            return GetJointItem(GetSelectedJointComponentItem<Joint3DStructureItemViewModel>());
        }
    }
}
