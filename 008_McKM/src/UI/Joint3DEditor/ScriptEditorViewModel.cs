/*
 * Backs the joint script editor. It tracks the active structure item and the single selected
 * property item, mirrors that property's Script text, and builds per-qualifier completion lists
 * for the context assistant. Setting JointStructureItem moves event subscriptions to the new item,
 * updates JointId and JointComponentId, and re-evaluates the selected property. That in turn
 * refreshes Script and the apply command's enabled state. Update rebuilds Items from the joint
 * containing the editor's selected component, keyed by part qualifier, with the empty key holding
 * entries shared by all parts.
 */
using Pelvira;
using Pelvira.Wpf.ViewModels;
using Pelvira.Wpf.ViewModels.Commands;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;

namespace McKM.UI.Joint3DEditor
{
    internal class ScriptEditorViewModel : ViewModelBase
    {
        private readonly Joint3DEditorViewModel _jointEditor;
        /// <summary>
        /// Always non-null, since Create only rejects a null editor and this instance is passed in.
        /// </summary>
        private readonly ScriptEditorContextAssistantViewModel _contextAssistant;
        /// <summary>
        /// Completion lists keyed by qualifier, where the empty-string key holds the common
        /// entries. Update rebuilds them from scratch, and ContextAssistant.SetActiveQualifier
        /// reads them.
        /// </summary>
        private readonly Dictionary<string, List<ScriptEditorItemViewModel>> _items;

        private Joint3DStructureItemViewModel _jointStructureItem;
        private McObjectId _jointId;
        private McObjectId _jointComponentId;
        /// <summary>
        /// The single selected Joint3DPropertyItemViewModel, or null when zero items, several items
        /// or an item of another kind are selected. Its Script is mirrored into _script.
        /// </summary>
        private Joint3DPropertyItemViewModel _propertyItem;

        private string _script;
        private ApplyScriptCommand _applyScriptCommand;

        private ScriptEditorViewModel(Joint3DEditorViewModel jointEditor)
        {
            _jointEditor = jointEditor;
            _contextAssistant = ScriptEditorContextAssistantViewModel.Create(this);
            _items = new Dictionary<string, List<ScriptEditorItemViewModel>>();
        }

        public static ScriptEditorViewModel Create(Joint3DEditorViewModel jointEditor)
        {
            if (jointEditor == null)
            {
                return null;
            }

            return new ScriptEditorViewModel(jointEditor);
        }
        public Joint3DEditorViewModel JointEditor => _jointEditor;

        public ScriptEditorContextAssistantViewModel ContextAssistant => _contextAssistant;

        public Joint3DStructureItemViewModel JointStructureItem
        {
            get => _jointStructureItem;
            set
            {
                // Reference comparison means that re-assigning the same item does nothing and adds
                // no second subscription.
                if (!ReferenceEquals(_jointStructureItem, value))
                {
                    // Handlers are detached from the old item first, so events from an item no
                    // longer shown cannot update this editor.
                    if (_jointStructureItem != null)
                    {
                        _jointStructureItem.PropertyChanged -= PropertyItem_PropertyChanged;
                        _jointStructureItem.PropertyItemsSource.SelectedItems.CollectionChanged -= JointStructureItem_PropertyItemSelectionChanged;
                    }

                    _jointStructureItem = value;

                    if (_jointStructureItem != null)
                    {
                        // The structure item's own PropertyChanged is routed to
                        // PropertyItem_PropertyChanged, so a Script notification from it also
                        // refreshes the editor text.
                        _jointStructureItem.PropertyChanged += PropertyItem_PropertyChanged;
                        _jointStructureItem.PropertyItemsSource.SelectedItems.CollectionChanged += JointStructureItem_PropertyItemSelectionChanged;
                    }

                    NotifyPropertyChanged("JointStructureItem");

                    // The ids are refreshed before UpdatePropertyItem, so code that reacts to its
                    // notifications sees the new ids. Only ObjectComponentViewModel items carry a
                    // component id; all other items yield McObjectId.Null.
                    JointId = _jointStructureItem?.JointId ?? McObjectId.Null;
                    JointComponentId = _jointStructureItem is ObjectComponentViewModel ?
                        ((ObjectComponentViewModel)_jointStructureItem).ObjectId : McObjectId.Null;

                    UpdatePropertyItem();
                }
            }
        }

        public McObjectId JointId
        {
            get => _jointId;
            private set
            {
                if (_jointId != value)
                {
                    _jointId = value;
                    NotifyPropertyChanged("JointId");
                }
            }
        }

        public McObjectId JointComponentId
        {
            get => _jointComponentId;
            set
            {
                if (_jointComponentId != value)
                {
                    _jointComponentId = value;
                    NotifyPropertyChanged("JointComponentId");
                }
            }
        }

        public Joint3DPropertyItemViewModel PropertyItem => _propertyItem;

        public Dictionary<string, List<ScriptEditorItemViewModel>> Items => _items;

        public string Script
        {
            get => _script;
            set
            {
                if (_script != value)
                {
                    _script = value;
                    NotifyPropertyChanged("Script");
                }
            }
        }

        /// <summary>
        /// The command is created lazily on first access and reused afterwards.
        /// </summary>
        public ApplyScriptCommand ApplyScriptCommand => _applyScriptCommand ?? (_applyScriptCommand = new ApplyScriptCommand(this));

        public void Update()
        {
            // The lists are cleared first; if no joint is found below, Items stays empty.
            _items.Clear();

            Joint3DStructureItemViewModel comp = JointEditor.SelectedComponent;
           
            // Walks up Parent links from the selected component to the nearest Joint3DViewModel,
            // which may be the component itself. A parent that is not a
            // Joint3DStructureItemViewModel ends the walk with null.
            while (comp != null && !(comp is Joint3DViewModel))
            {
                comp = comp.Parent as Joint3DStructureItemViewModel;
            }

            if (comp == null)
            {
                return;
            }

            if (comp.Joint == null)
            {
                return;
            }

            List<ScriptEditorItemViewModel> commonItems = null;

            // Orders parameters first, then objects, then functions, and within a group compares
            // names with string.Compare. For example, a parameter against a function returns -1, a
            // function against an object returns 1, and two objects compare their SystemName
            // values.
            Comparison<ScriptEditorItemViewModel> funcSortComparison = new Comparison<ScriptEditorItemViewModel>(
                (ScriptEditorItemViewModel item1, ScriptEditorItemViewModel item2) =>
                {
                    string n1 = string.Empty;
                    string n2 = string.Empty;

                    ScriptEditorItemType type1 = item1.ItemType;
                    ScriptEditorItemType type2 = item2.ItemType;

                    switch (type1)
                    {
                        case ScriptEditorItemType.Function:
                            if (type2 == ScriptEditorItemType.Function)
                            {
                                n1 = ((ScriptEditorFunctionItemViewModel)item1).Description;
                                n2 = ((ScriptEditorFunctionItemViewModel)item2).Description;
                            }
                            else
                            {
                                return 1;
                            }
                            break;
                        case ScriptEditorItemType.Object:
                            if (type2 == ScriptEditorItemType.Object)
                            {
                                n1 = ((ScriptEditorObjectItemViewModel)item1).SystemName;
                                n2 = ((ScriptEditorObjectItemViewModel)item2).SystemName;
                            }

                            // Reached for an object against any type. Two objects skip both
                            // branches and fall through to the name comparison.
                            if (type2 == ScriptEditorItemType.Function)
                            {
                                return -1;
                            }
                            else if (type2 == ScriptEditorItemType.Parameter)
                            {
                                return 1;
                            }
                            break;
                        case ScriptEditorItemType.Parameter:
                            if (type2 == ScriptEditorItemType.Parameter)
                            {
                                n1 = ((ScriptEditorParameterItemViewModel)item1).SystemName;
                                n2 = ((ScriptEditorParameterItemViewModel)item2).SystemName;
                            }
                            else
                            {
                                return -1;
                            }
                            break;
                    }

                    return string.Compare(n1, n2);
                }
            );

            Action<Joint3DStructureItemViewModel> traverseJointStructure = null;
            traverseJointStructure = new Action<Joint3DStructureItemViewModel>((item) =>
            {
                if (item == null)
                {
                    return;
                }

                // A null qualifier means the item adds no entries itself, but its children are
                // still visited below.
                string qualifier = item.Qualifier;
                if (qualifier != null)
                {
                    var writeParams = new List<KmJoint3dPartParamInfo>();
                    var readParams = new List<KmJoint3dPartParamInfo>();
                    if (item.GetParameters(writeParams, readParams))
                    {
                        // Pass 0 adds the write parameters and pass 1 the read parameters to the
                        // same list under the qualifier. Items sharing a qualifier append to one
                        // list, and the list is re-sorted after each pass.
                        for (int i = 0; i < 2; i++)
                        {
                            bool write = i == 0;
                            var paramInfos = write ? writeParams : readParams;

                            if (!_items.TryGetValue(qualifier, out List<ScriptEditorItemViewModel> items))
                            {
                                _items[qualifier] = items = new List<ScriptEditorItemViewModel>();
                            }

                            foreach (var paramInfo in paramInfos)
                            {
                                items.Add(new ScriptEditorParameterItemViewModel(paramInfo, write));
                            }

                            items.Sort(funcSortComparison);
                        }

                        // Each part with a non-empty qualifier is also offered in the common list
                        // as an object whose inserted text is the qualifier plus a dot; for
                        // example, qualifier Q gives Q. The Find check keeps one entry per
                        // qualifier.
                        if (qualifier != string.Empty)
                        {
                            if (_items.TryGetValue(string.Empty, out commonItems) == false)
                            {
                                _items[string.Empty] = commonItems = new List<ScriptEditorItemViewModel>();
                            }

                            string objectQualifier = qualifier + ".";

                            var it = commonItems.Find(i => i is ScriptEditorObjectItemViewModel &&
                                ((ScriptEditorObjectItemViewModel)i).SystemName == objectQualifier);
                            if (it == null)
                            {
                                commonItems.Add(new ScriptEditorObjectItemViewModel()
                                {
                                    SystemName = objectQualifier,
                                    DisplayName = item.Name,
                                });
                            }
                        }
                    }
                }

                if (item.HasItems)
                {
                    foreach (Joint3DStructureItemViewModel child in item.Items)
                    {
                        traverseJointStructure(child);
                    }
                }
            });
            traverseJointStructure(comp);

            // Ensures the common list exists even when no part had a non-empty qualifier, so the
            // functions always have a place.
            if (_items.TryGetValue(string.Empty, out commonItems) == false)
            {
                _items[string.Empty] = commonItems = new List<ScriptEditorItemViewModel>();
            }

            // Script functions from KmJoint3dInstance are appended to the common list only, and
            // that list is then sorted once.
            var funcDescriptions = KmJoint3dInstance.GetScriptFunctionDescriptions();
            foreach (string funcDescription in funcDescriptions)
            {
                commonItems.Add(new ScriptEditorFunctionItemViewModel() { Description = funcDescription });
            }

            commonItems.Sort(funcSortComparison);
        }

        private void UpdatePropertyItem()
        {
            Joint3DPropertyItemViewModel propertyItem = null;

            Joint3DStructureItemViewModel jointStructureItem = JointStructureItem;
            if (jointStructureItem != null)
            {
                var selectedItems = jointStructureItem.PropertyItemsSource.SelectedItems;
                // Exactly one selected item is required; zero or several selections leave
                // propertyItem null and clear the script.
                if (selectedItems.Count == 1)
                {
                    propertyItem = selectedItems[0] as Joint3DPropertyItemViewModel;
                }
            }

            // Nothing is raised when the effective property item is unchanged, for example when
            // the selection moves between items that are not property items.
            if (_propertyItem != propertyItem)
            {
                if (_propertyItem != null)
                {
                    _propertyItem.PropertyChanged -= PropertyItem_PropertyChanged;
                }

                _propertyItem = propertyItem;

                if (_propertyItem != null)
                {
                    _propertyItem.PropertyChanged += PropertyItem_PropertyChanged;
                }

                NotifyPropertyChanged("PropertyItem");

                // Script is refreshed first, and then the command is asked to re-query CanExecute
                // for the new property.
                UpdateScript();
                ApplyScriptCommand.RaiseCanExecuteChanged();
            }
        }

        private void UpdateScript()
        {
            // A null property item or a null script becomes an empty string.
            Script = _propertyItem?.Script ?? string.Empty;
        }

        #region EventHandlers

        private void JointStructureItem_PropertyItemSelectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdatePropertyItem();
        }

        private void PropertyItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only Script changes matter; other notifications from the structure item or the
            // property item are ignored.
            if (e.PropertyName == "Script")
            {
                UpdateScript();
            }
        }

        #endregion
    }
}
