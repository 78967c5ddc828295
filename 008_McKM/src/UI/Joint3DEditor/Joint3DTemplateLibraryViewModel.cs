/*
 * Loads the joint template library off the UI thread and exposes it as a bindable collection with
 * a selected template. BeginLoading raises IsLoading and starts a worker thread that runs Load.
 * Load reads the templates and wraps each in a view model. It then posts the result through the
 * supplied dispatcher, which assigns Templates and clears IsLoading on the dispatcher's thread.
 * Assigning Templates tries to keep the selection by matching template names.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Threading;

using Pelvira;
using Pelvira.Geometry;
using Pelvira.Wpf.ViewModels;

using System.Threading;

namespace McKM.UI.Joint3DEditor
{
    internal class Joint3DTemplateLibraryViewModel : ViewModelBase
    {
        Joint3DEditorViewModel _parent;
        private bool _loading;
        private ObservableCollection<Joint3DTemplateViewModel> _templates = null;
        Joint3DTemplateViewModel _selectedTemplate;

        public Joint3DTemplateLibraryViewModel(Joint3DEditorViewModel parent)
        {
            _parent = parent;
        }

        public Joint3DEditorViewModel Parent
        {
            get { return _parent; }
        }

        public bool IsLoading
        {
            get { return _loading;}
            private set
            {
                if (_loading != value)
                {
                    _loading = value;
                    NotifyPropertyChanged("IsLoading");
                }
            }
        }

        public ObservableCollection<Joint3DTemplateViewModel> Templates
        {
            get { return _templates; }
            // Setting this property raises a change notification. It then selects the first new
            // item whose name equals the previously selected one. If no item has that name,
            // SelectedTemplate is left unchanged.
            private set
            {
                if (_templates != value)
                {
                    string selected_name = null;
                    if (SelectedTemplate != null)
                        selected_name = SelectedTemplate.TemplateName;

                    _templates = value;
                    NotifyPropertyChanged("Templates");

                    if (selected_name != null && _templates != null)
                    {
                        foreach (var item in _templates)
                        {
                            if (item.TemplateName == selected_name)
                            {
                                SelectedTemplate = item;
                                break;
                            }
                        }
                    }
                }
            }
        }

        public Joint3DTemplateViewModel SelectedTemplate
        {
            get { return _selectedTemplate; }
            set
            {
                if (_selectedTemplate != value)
                {
                    _selectedTemplate = value;
                    NotifyPropertyChanged("SelectedTemplate");
                }
            }
        }

        public void BeginLoading(Dispatcher dispatcher)
        {
            // IsLoading is set before the thread starts, so bindings report loading before any
            // work begins.
            Thread thread = new Thread(this.Load);
            IsLoading = true;
            thread.Start(dispatcher);
        }

        /// <summary>
        /// The parameter is typed object so the method fits the Thread constructor. The dispatcher
        /// arrives here as the thread start argument.
        /// </summary>
        public void Load(object dispatcher)
        {
            List<KmJoint3dTemplate> list;
            try
            {
                list = KmJoint3dTemplate.GetTemplatesFromDB();
            }
            catch (Exception)
            {
                list = new List<KmJoint3dTemplate>();
            }
            // The collection is built on the worker thread and is assigned to Templates only
            // afterwards, on the dispatcher.
            ObservableCollection<Joint3DTemplateViewModel> collection = new ObservableCollection<Joint3DTemplateViewModel>();

            foreach (KmJoint3dTemplate item in list)
            {
                collection.Add(new Joint3DTemplateViewModel(this, item));
            }

            Action<ObservableCollection<Joint3DTemplateViewModel>> action = (ObservableCollection<Joint3DTemplateViewModel> collection) =>
            {
                this.Templates = collection;
                this.IsLoading = false;
            };
            // With a null dispatcher, the loaded collection is never assigned and IsLoading stays
            // true.
            if (dispatcher != null)
            {
                ((Dispatcher)dispatcher).BeginInvoke(action, collection);
            }
        }
    }
}
