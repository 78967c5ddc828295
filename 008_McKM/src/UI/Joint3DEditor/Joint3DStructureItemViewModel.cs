/*
 * Base view model for one node of a joint's structure tree, tying the node to a model object, its
 * property grid and the joint. JointId and Joint walk up the Parent chain until a subclass
 * overrides them, and the base object accessors return null or McObjectId.Null. Property-grid
 * edits flow through OnPropertyItemValueChanged to SetPropertyValue, which by default sends them
 * to Joint3DService.SetPropertyValue for the node's object id. Setting IsSelected highlights or
 * unhighlights that object in the model.
 */
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Wpf.ViewModels;
using System;
using System.Collections.Generic;

namespace McKM.UI.Joint3DEditor
{
    internal class Joint3DStructureItemViewModel : TreeItemViewModelBase
    {
        #region Properties

        private string _name;

        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    NotifyPropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// Определяет подсветку элемента структуры соответствующего элемента модели в модели.
        /// </summary>
        public override bool IsSelected
        {
            get { return base.IsSelected; }
            set
            {
                base.IsSelected = value;
                // Highlighting follows every assignment, even of an unchanged value, and is
                // skipped when the id resolves to no entity.
                McDbEntity entity = GetObjectId().GetObjectOfType<McDbEntity>();
                if (entity != null)
                    entity.Highlight(IsSelected, System.Drawing.Color.Red);
            }
        }

        private readonly PropertyItemsSourceViewModel _propertyItemsSource;

        public PropertyItemsSourceViewModel PropertyItemsSource { get { return _propertyItemsSource; } }

        public virtual string Qualifier
        {
            get { return null; }
        }

        public virtual McObjectId JointId
        {
            get
            {
                object parent = Parent;
                // A node whose parent is not a Joint3DStructureItemViewModel yields
                // McObjectId.Null unless a subclass overrides this.
                return parent is Joint3DStructureItemViewModel
                    ? ((Joint3DStructureItemViewModel)parent).JointId
                    : McObjectId.Null;
            }
        }

        public virtual KmJoint3dInstance Joint
        {
            get
            {
                object parent = Parent;
                return parent is Joint3DStructureItemViewModel
                    ? ((Joint3DStructureItemViewModel)parent).Joint
                    : null;
            }
        }
        #endregion

        protected Joint3DStructureItemViewModel()
        {
            _propertyItemsSource = new PropertyItemsSourceViewModel(null);
            _propertyItemsSource.PropertyItemValueChanged += OnPropertyItemValueChanged;
        }

        #region Methods

        public virtual object GetObject()
        {
            return null;
        }

        public virtual McObjectId GetObjectId()
        {
            return McObjectId.Null;
        }

        public virtual bool GetScript(string propertyName, out string script)
        {
            script = String.Empty;
            return false;
        }

        /// <summary>
        /// Either list may be null to skip it. Values are appended to what the lists already hold,
        /// and false means there is no joint or the joint's lookup failed.
        /// </summary>
        public bool GetParameters(List<KmJoint3dPartParamInfo> parametersRO, List<KmJoint3dPartParamInfo> parametersRW)
        {
            var joint = Joint;
            if (joint == null)
                return false;

            Dictionary<string, KmJoint3dPartParamInfo> parametersRODic = new Dictionary<String, KmJoint3dPartParamInfo>();
            Dictionary<string, KmJoint3dPartParamInfo> parametersRWDic = new Dictionary<String, KmJoint3dPartParamInfo>();

            if (!joint.GetObjectParameters(GetObject(), parametersRODic, parametersRWDic))
                return false;

            if (parametersRO != null)
                parametersRO.AddRange(parametersRODic.Values);

            if (parametersRW != null)
                parametersRW.AddRange(parametersRWDic.Values);

            return true;
        }

        public virtual bool SetPropertyDisplayName(string propertySystemName, string propertyDisplayName)
        {
            return false;
        }

        public virtual void SetPropertyValue(string propertyName, object value)
        {
            // With the base GetObjectId this passes McObjectId.Null, which Joint3DService rejects.
            // Nodes must override GetObjectId or this method for edits to apply.
            Joint3DService.SetPropertyValue(GetObjectId(), propertyName, value);
        }

        public void UpdateChildren()
        {
            // Nodes that cannot have items skip UpdateChildrenOverride.
            if (CanHaveItems)
                UpdateChildrenOverride();
        }

        protected virtual void UpdateChildrenOverride()
        {
        }

        public void UpdateState()
        {
            UpdateStateOverride();
        }

        protected virtual void UpdateStateOverride()
        {
        }

        protected virtual void OnPropertyItemValueChanged(object sender, PropertyItemValueChangedEventArgs e)
        {
            SetPropertyValue(e.Item.Name, e.Item.Value);
        }
        #endregion

    }
}
