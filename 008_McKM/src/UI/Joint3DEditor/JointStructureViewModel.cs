using Pelvira.Wpf.ViewModels;
using Pelvira.Wpf.ViewModels.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira;

namespace McKM.UI.Joint3DEditor
{
    internal class JointStructureViewModel : TreeViewModelBase
    {
        /// <summary>
        /// A list of identifiers of 3D joints for building a structure.
        /// </summary>
        /// <remarks>
        /// Since changes to objects may cause corresponding events in the document model, 
        /// the performance of such updates is deferred to the main ViewModel.
        /// </remarks>
        private List<McObjectId> _jointIds;

        public JointStructureViewModel(IEnumerable<McObjectId> jointIds)
        {
            // Builds the tree immediately, so the constructor reads the document.
            SetJointIds(jointIds);
        }

        #region " Private Methods "

        /// <summary>
        /// Creates the {<see cref="JointStructureItemViewModel"/>} item from the object of the joint structure.
        /// </summary>
        /// <param name="parameter">The 3D joint object or joint element.</param>
        /// <returns>The structure item.</returns>
        public static JointStructureItemViewModel CreateItem(object parameter)
        {
            // Returns null for null input, unknown component classes and ids that are not 3D
            // joints; callers must handle null.
            if (parameter == null)
                return null;

            // Checking the correspondence of the parameter to the structure item type
            JointStructureItemViewModel item = null;
            if (parameter is KmJoint3dComponent)
            {
                KmJoint3dComponent jointComponent = (KmJoint3dComponent)parameter;

                switch (jointComponent.ComponentClass)
                {
                    case KmJoint3dComponentClass.KmObject:
                    item = new ProfileComponentViewModel(jointComponent);
                    break;

                    case KmJoint3dComponentClass.Plate:
                    item = new PlateComponentViewModel(jointComponent);
                    break;

                    case KmJoint3dComponentClass.Cutting:
                    item = new CuttingComponentViewModel(jointComponent);
                    break;

                    case KmJoint3dComponentClass.Angle:
                    item = new ParametricComponentViewModel(jointComponent);
                    break;
                }
            }
            else if (parameter is McObjectId)
            {
                McObjectId objectId = (McObjectId)parameter;
                if (objectId.IdentifiesObjectOfTypeID(KmJoint3dInstance.TypeID))
                    item = new JointViewModel(objectId);
            }

            return item;
        }

        #endregion  // # Private Methods

        #region " Public Methods "

        /// <summary>
        /// Completes the processing of changes to the document of the 3D joint model.
        /// </summary>
        /// <param name="appendedObjectIds">
        /// The collection of object identifiers added to the document model.
        /// </param>
        /// <param name="changedObjectIds">The collection of identifiers of the modified objects.</param>
        /// <param name="erasedObjectIds">The collection of identifiers of the deleted objects.</param>
        /// <remarks>
        /// When objects of 3D joint elements are modified, objects are added/changed/removed from the document 
        /// model of the 3D joint structure editor in a way that ignores the structure hierarchy relationships. 
        /// In this regard, the performance of the corresponding updates of the 3D joint structure viewmodels is
        /// delayed for later execution. 
        /// In some cases the reschedule of such tasks is possible during the processing of other messages 
        /// without a noticeable loss of performance. In other cases this is possible to add an additional 
        /// special message to the delayed tasks completion while processing the background ones.
        /// </remarks>
        public void DocumentChangesCompleted(HashSet<McObjectId> appendedObjectIds, 
            HashSet<McObjectId> changedObjectIds, HashSet<McObjectId> erasedObjectIds)
        {
            // Only root joint items whose id is in the changed set are refreshed; appended and
            // erased ids are not used here.
            foreach (IItemViewModel item in Items)
            {
                JointViewModel joint = item as JointViewModel;
                if (joint != null)
                {
                    McObjectId jointId = joint.JointId;
                    if (changedObjectIds != null && changedObjectIds.Contains(jointId))
                    {
                        joint.UpdateState();
                        joint.UpdateChildren();
                    }
                }
            }

            // State of results
            int resultCount = Joint3DService.ResultIds.Count;
            if (resultCount > 0)
            {
                McObjectId objectIdToSelect = Joint3DService.ResultIds[resultCount - 1];
                Joint3DService.ResultIds.Clear();

                bool bSelected = false;
                Action<IItemsSourceViewModel> selectRecursively = null;
                // Depth-first search that stops at the first component whose ObjectId matches,
                // then expands each ancestor on the way back so the selected item becomes visible.
                selectRecursively = (itemsSource) =>
                {
                    foreach (ITreeItemViewModel item in itemsSource.Items)
                    {
                        if (item is JointComponentViewModel &&
                            ((JointComponentViewModel)item).JointComponent.ObjectId == objectIdToSelect)
                        {
                            item.IsSelected = true;
                            bSelected = true;

                            break;
                        }
                        else if (item.HasItems)
                        {
                            selectRecursively(item);

                            // The flag is shared across recursion levels, so once set, every
                            // enclosing loop breaks and expands its own item.
                            if (bSelected)
                            {
                                item.IsExpanded = true;
                                break;
                            }
                        }
                    }
                };

                if (HasItems)
                    selectRecursively(this);
            }
        }

        /// <summary>
        /// Forms a mapping of qualifier names and parameter and function names of selected elements.
        /// </summary>
        /// <param name="parametersRO">The set of access rights which can be read.</param>
        /// <param name="parametersRW">The set of access rights which can be read and written.</param>
        /// <returns>True, if a qualifier is defined, otherwise False.</returns>
        /// <remarks>
        /// A qualifier is defined if only one element is selected in the tree structure of 
        /// the 3D joint editor structure.
        /// As the qualifier name an empty string can be also used in addition to object names.
        /// Such a record allows function and global parameter names to be used without qualifying.
        /// Each list in the table contains public properties and functions of the corresponding 
        /// 3D joint elements as names of parameters and functions.
        /// </remarks>
        public bool GetParametersMap(Dictionary<string, List<string>> parametersRO, 
            Dictionary<string, List<string>> parametersRW)
        {
            // Checking the selection of joint elements
            if (!HasItems)
                return false;
            IItemsCollection selectedItems = SelectedItems;
            if (selectedItems.Count != 1)
                return false;

            // Obtaining a qualifier for an element
            JointStructureItemViewModel item = 
                (JointStructureItemViewModel)selectedItems[0];
            // Walks up from the selected item to its owning joint, so selecting any nested
            // component maps the whole joint.
            while (item != null && !(item is JointViewModel))
                item = item.Parent as JointStructureItemViewModel;
            JointViewModel joint = (JointViewModel)item;
            if (joint == null)
                return false;

            // Adding elements to the mapping of qualifiers
            Action<JointStructureItemViewModel> traverseJointStructure = null;
            traverseJointStructure = (JointStructureItemViewModel structureItem) =>
            {
                if (structureItem == null)
                    return;

                string qualifier = structureItem.Qualifier;
                // A null qualifier excludes the item's own names, but its children are still
                // traversed.
                if (qualifier != null)
                {
                    // Receiving access rights
                    List<string> currentParametersRO = parametersRO != null ? new List<string>() : null;
                    List<string> currentParametersRW = parametersRW != null ? new List<string>() : null;
                    if (structureItem.GetParameterNames(currentParametersRO, currentParametersRW))
                    {
                        // Adding a qualifier to the mapping
                        if (currentParametersRO != null && currentParametersRO.Count > 0)
                            parametersRO.Add(qualifier, currentParametersRO);
                        if (currentParametersRW != null && currentParametersRW.Count > 0)
                            parametersRW.Add(qualifier, currentParametersRW);
                    }

                    // Adding a qualifier of a set of permanent (global) parameters
                    if (qualifier != string.Empty)
                    {
                        List<string> globalParameters = null;
                        // This indexes parametersRO without the null check used above, so
                        // parametersRO must not be null here or below.
                        if (!parametersRO.TryGetValue(string.Empty, out globalParameters))
                            globalParameters = parametersRO[string.Empty] = new List<string>();
                        if (globalParameters != null)
                        {
                            string parameter = qualifier + ".";
                            if (!globalParameters.Contains(parameter))
                                globalParameters.Add(parameter);
                        }
                    }
                }

                // Mapping of nested structure elements
                if (structureItem.HasItems)
                {
                    foreach (JointStructureItemViewModel nextItem in structureItem.Items)
                    {
                        traverseJointStructure(nextItem);
                    }
                }
            };
            traverseJointStructure(joint);

            // Adding of functions
            List<string> globalFunctions = null;
            if (!parametersRO.TryGetValue(string.Empty, out globalFunctions))
                globalFunctions = parametersRO[string.Empty] = new List<string>();
            if (globalFunctions != null)
            {
                List<string> functionNames = KmJoint3dInstance.GetScriptFunctionDescriptions();
                // Function names are appended on every call without a duplicate check, so callers
                // are expected to pass fresh dictionaries.
                globalFunctions.AddRange(functionNames);
            }

            return true;
        }

        /// <summary>
        /// Sets the list of identifiers of 3D joints, which are used to build a structure.
        /// </summary>
        /// <param name="jointIds">The list of identifiers.</param>
        public void SetJointIds(IEnumerable<McObjectId> jointIds)
        {
            if (jointIds != null)
                _jointIds = new List<McObjectId>(jointIds);
            else
                _jointIds = new List<McObjectId>();
            Update();
        }

        /// <summary>
        /// Performs an update of the structure based on the current state of 3D joints.
        /// </summary>
        public void Update()
        {
            // Put the current items in cache
            List<IItemViewModel> currentItems = new List<IItemViewModel>(Items);
            Items.Clear();

            // Obtaining 3D joint elements
            if (_jointIds == null)
                return;
            foreach (McObjectId jointId in _jointIds)
            {
                // Ids that do not identify a 3D joint are silently skipped.
                if (jointId.IdentifiesObjectOfTypeID(KmJoint3dInstance.TypeID))
                {
                    JointViewModel joint = null;
                    foreach (IItemViewModel item in currentItems)
                    {
                        if (item is JointViewModel && ((JointViewModel)item).JointId == jointId)
                        {
                            joint = (JointViewModel)item;
                            break;
                        }
                    }

                    if (joint != null)
                    {
                        // If an item already exists, remove it from the cache
                        currentItems.Remove(joint);
                    }
                    else
                    {
                        // If there is no item, create a new one
                        joint = new JointViewModel(jointId);
                    }

                    // Adding a root item
                    Items.Add(joint);

                    // Updating the contents of the root item
                    joint.UpdateState();
                    joint.UpdateChildren();
                }
            }
        }

        #endregion  // # Public Methods
    }
}
