using Pelvira;
using Pelvira.Wpf.ViewModels;
using Pelvira.Wpf.ViewModels.Commands;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace McKM.UI.Joint3DEditor
{
    /// <summary>
    /// ViewModel of the element of the 3D joint structure.
    /// </summary>
    /// <remarks>
    /// Serves to display the 3D joint in the structure editor.
    /// </remarks>
    internal class JointViewModel : JointStructureItemViewModel
    {
        #region " Private Fields "

        /// <summary>
        /// The identifier of the source 3D joint.
        /// </summary>
        private McObjectId _jointId;
        /// <summary>
        /// The text of the code script of the source 3D joint.
        /// </summary>
        private string _script;
        /// <summary>
        /// A collection of user parameters of the source 3D joint.
        /// </summary>
        private readonly ObservableCollection<JointParameterViewModel> _parameters;
        /// <summary>
        /// The 3D joint being updated.
        /// </summary>
        /// <remarks>
        /// When updating, changes to the source 3D joint may occur. Therefore, during the update, 
        /// the 3D joint is saved in a separate variable for convenient access.
        /// </remarks>
        private KmJoint3dInstance _jointForUpdate;
        // Commands
        private MenuCommand _removeParameterCommand;

        #endregion  // # Private Fields

        #region " Constructor "

        public JointViewModel(McObjectId jointId)
        {
            _jointId = jointId;
            _parameters = new ObservableCollection<JointParameterViewModel>();
        }

        #endregion  // # Constructor

        #region " JointStructureItemViewModel "

        /// <summary>
        /// The 3D joint.
        /// </summary>
        public override KmJoint3dInstance Joint
        {
            get
            {
                // During UpdateChildrenOverride this returns the instance captured at the start of
                // the update, so nested items see one consistent joint even if the source object
                // changes meanwhile.
                if (_jointForUpdate != null)
                    return _jointForUpdate;
                return JointId.GetObjectOfType<KmJoint3dInstance>();
            }
        }

        /// <summary>
        /// The identifier of the 3D joint.
        /// </summary>
        public override McObjectId JointId
        {
            get { return _jointId; }
        }

        /// <summary>
        /// The qualifier in the code script of the 3D joint.
        /// </summary>
        /// <remarks>
        /// Not defined for 3D joint elements of the «Joint» type.
        /// </remarks>
        public override string Qualifier
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// The text of the code script of the 3D joint.
        /// </summary>
        public string Script
        {
            get { return _script; }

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
        /// A collection of user parameters of the 3D joint.
        /// </summary>
        public ObservableCollection<JointParameterViewModel> Parameters
        {
            get { return _parameters; }
        }

        /// <summary>
        /// The command to remove the user parameter.
        /// </summary>
        public MenuCommand RemoveParameterCommand
        {
            get { return _removeParameterCommand ?? (_removeParameterCommand = new RemoveParameterCommand(this)); }
        }

        public override bool SetPropertyDisplayName(string propertySystemName, string propertyDisplayName)
        {
            return Joint3DService.SetParameterName(JointId, propertySystemName, propertyDisplayName);
        }

        /// <summary>
        /// Changes the value of the specified property of the code object.
        /// </summary>
        /// <param name="propertyName">The property name.</param>
        /// <param name="value">The value to be set.</param>
        public override void SetPropertyValue(string propertyName, object value)
        {
            Joint3DService.SetPropertyValue(JointId, propertyName, value);
        }

        /// <summary>
        /// Updates the collection of nested elements based on the current state of the 3D joint.
        /// </summary>
        /// <remarks>
        /// When updating the nested elements, the existing structure of elements and the states 
        /// of nested elements are saved in respect of the 3D joint objects corresponding to them.
        /// </remarks>
        protected override void UpdateChildrenOverride()
        {
            KmJoint3dInstance joint = Joint;
            if (joint == null)
            {
                Items.Clear();

                return;
            }

            // Performing an update is bound to a specific 3D joint
            _jointForUpdate = joint;

            // Updating the state of the root elements
            ItemsCollection newItems = (ItemsCollection)Items;            
            KmJoint3dComponentCollection rootComponents = joint.Components;
            int rootComponentCount = rootComponents.RootComponentsCount;
            // Each root component i is matched against list items from position i onward; items
            // before i are already aligned with components 0..i-1, so searching them again could
            // steal an item already placed.
            for (int i = 0; i < rootComponentCount; i++)
            {
                KmJoint3dComponent nextComponent = rootComponents[i];

                int newItemCount = newItems.Count;
                int j = i;
                // Linear search per component makes the alignment quadratic in the number of root
                // components; matching is by reference equality of component objects.
                for (; j < newItemCount; j++)
                {
                    if ((newItems[j] as JointComponentViewModel)?.JointComponent == nextComponent)
                        break;
                }
                JointComponentViewModel newItem = null;
                if (j < newItemCount)
                {
                    // Looking for a list item corresponding to the nested object
                    if (j != i)
                        newItems.Move(j, i);
                    newItem = (JointComponentViewModel)newItems[i];
                }
                else
                {
                    // If the corresponding item was not found, then create it
                    newItem = JointStructureViewModel.CreateItem(nextComponent) as JointComponentViewModel;
                    newItems.Insert(i, newItem);
                }

                // A null placeholder is skipped here, so it receives no state or children update.
                if (newItem != null)
                {
                    // Update the item of the nested element
                    newItem.UpdateState();
                    newItem.UpdateChildren();
                }
            }

            // Remove elements from the end of the list that have no corresponding nested objects.
            while (newItems.Count > rootComponentCount)
            {
                newItems.RemoveAt(rootComponentCount);
            }

            // Reset so that Joint goes back to resolving from JointId; if an exception escapes
            // above, the stale reference stays in place.
            _jointForUpdate = null;
        }

        /// <summary>
        /// Updates the state of the 3D joint element and its code script.
        /// </summary>
        protected override void UpdateStateOverride()
        {
            // Name
            Name = "Joint (" + JointId.ToGuid().ToString() + ")";

            // Source
            KmJoint3dInstance joint = JointId.GetObjectOfType<KmJoint3dInstance>();
            if (joint == null)
                return;

            // Code script
            string script = joint.Script;
            // A null script is normalised to an empty string so the setter only reports a change
            // on real text differences.
            Script = !string.IsNullOrEmpty(script) ? script : string.Empty;

            // Joint properties
            List<PropertyDescriptor> properties = new List<PropertyDescriptor>();
            // The three fixed properties are refreshed first, non-custom, before the custom names
            // reported by the joint.
            UpdateProperty(joint, "jointCategory", false, properties);
            UpdateProperty(joint, "jointName", false, properties);
            UpdateProperty(joint, "jointLocation", false, properties);
            List<string> customPropertyNames = joint.GetCustomPropertyNames();
            if (customPropertyNames != null)
            {
                foreach (string propertyName in customPropertyNames)
                {
                    UpdateProperty(joint, propertyName, true, properties);
                }
            }

            // User parameters
            _parameters.Clear();
            foreach (KmJoint3dParameterCollectionEntry entry in joint.Parameters)
            {
                _parameters.Add(new JointParameterViewModel(this, entry.ParameterName, entry.ParameterValue));
            }
            // A trailing blank entry marked IsNew is always appended, giving the editor a row for
            // entering a new parameter.
            _parameters.Add(new JointParameterViewModel(this, null, null) { IsNew = true });
            ((DelegateCommand)RemoveParameterCommand).RaiseCanExecuteChanged();
        }

        protected override object GetObject()
        {
            return JointId.GetObjectOfType<KmJoint3dInstance>();
        }

        protected override McObjectId GetObjectId()
        {
            return JointId;
        }

        #endregion  // # JointStructureItemViewModel     
    }
}
