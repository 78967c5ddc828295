/*
 * Wraps one joint template for the template library list, exposing the template together with its
 * category and name, which the library uses to keep the selection across reloads.
 */
using Pelvira.Wpf.ViewModels;


namespace McKM.UI.Joint3DEditor
{
    internal class Joint3DTemplateViewModel : ViewModelBase
    {
        Joint3DTemplateLibraryViewModel _parent;
        KmJoint3dTemplate _template;

        public Joint3DTemplateViewModel(Joint3DTemplateLibraryViewModel parent, KmJoint3dTemplate template)
        {
            _parent = parent;
            _template = template;
        }

        public KmJoint3dTemplate Template
        {
            get { return _template; }
        }

        public string TemplateCategory
        {
            get { return _template.Category; }
        }

        public string TemplateName
        {
            get { return _template.Name; }
        }
    }
}
