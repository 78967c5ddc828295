/*
 * Supplies the data for a create-style dialog under a given style collection: a style name and a
 * template looked up by the collection's category. The constructor seeds the name from the parent
 * style when the parent is a StyleNode, then tries to pick a template without showing any dialog.
 * ShowTemplateBrowseDialog repeats that lookup with a dialog. Validation rules are registered
 * after the initial values are set.
 */
using Pelvira.Wpf.ViewModels;
using System.Linq.Expressions;

namespace Pelvira.Architecture.ViewModels
{
    internal class CreateStyleDialogViewModel : ValidatingViewModel
    {
        /// <summary>
        /// Supplies the Category used for the template lookup, and its runtime type decides both
        /// the initial name and NeedToSelectTemplate.
        /// </summary>
        private readonly IStyleCollection _parent;
        private string _styleName;
        private long _templateId;
        private string _templateName = string.Empty;

        public CreateStyleDialogViewModel(IStyleCollection parent)
        {
            _parent = parent;
            var styleNode = _parent as StyleNode;

            if (styleNode != null)
            {
                StyleName = styleNode.Name;
            }
            else
            {
                StyleName = Properties.Resources.NewStyleName;
            }

            SelectTemplate(false);
            InitValidationRules();
        }

        /// <summary>
        /// Gets a value indicating whether template selection is needed.
        /// </summary>
        public bool NeedToSelectTemplate
        {
            get
            {
                // True only when the parent is a StyleManagerStoreNode and the current template
                // name differs from the empty string.
                return (_parent is StyleManagerStoreNode) && _templateName != string.Empty;
            }
        }

        public long TemplateId
        {
            get
            {
                return _templateId;
            }

            // Private setter: TemplateId and TemplateName change only through SelectTemplate.
            private set
            {
                if (_templateId != value)
                {
                    _templateId = value;
                    NotifyPropertyChanged(() => TemplateId);
                }
            }
        }

        public string TemplateName
        {
            get
            {
                return _templateName;
            }

            private set
            {
                if (_templateName != value)
                {
                    _templateName = value;
                    NotifyPropertyChanged(() => TemplateName);
                }
            }
        }

        public string StyleName
        {
            get
            {
                return _styleName;
            }

            set
            {
                if (_styleName != value)
                {
                    _styleName = value;
                    NotifyPropertyChanged(() => StyleName);
                }
            }
        }

        internal void ShowTemplateBrowseDialog()
        {
            SelectTemplate(true);
        }
        
        /// <summary>
        /// When GetTemplate returns null, the previous TemplateName and TemplateId stay unchanged.
        /// </summary>
        private void SelectTemplate(bool showDialog)
        {
            var template = TemplateDbAdapter.GetTemplate(_parent.Category, showDialog);

            if (template != null)
            {
                TemplateName = template.Name;
                TemplateId = template.ID;
            }
        }

        protected void InitValidationRules()
        {
            // StyleName fails when Util.IsEmpty reports it empty; a null return means valid.
            AddPropertyValidationRule(() => StyleName,
                () =>
                {
                    if (Util.IsEmpty(StyleName))
                    {
                        return Properties.Resources.NameShouldBeProvided_ValidationMessage;
                    }

                    return null;
                });

            AddPropertyValidationRule(() => TemplateName,
                () =>
                {
                    if (NeedToSelectTemplate && string.IsNullOrEmpty(TemplateName))
                    {
                        return Properties.Resources.NameShouldBeProvided_ValidationMessage;
                    }

                    return null;
                });
        }
    }
}
