using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Windows.Input;
using Pelvira.Wpf.ViewModels;
using Pelvira.Wpf.ViewModels.Commands;

namespace McKM.UI.ViewModels
{
    /// <summary>
    /// The settings of the reinforcement specification's types: the element types of the project
    /// with their subtypes (names, prefixes, suffixes, colours), subtypes added and removed.
    /// </summary>
    public class RfSpecificationsSettingsDialogViewModel : ViewModelBase
    {
        private RfTypeDataViewModel m_SelectedTypeData;

        public RfSpecificationsSettingsDialogViewModel(RfSpecificationTypes types, RfElementType.RfTypeData scrollTo_TypeData)
        {
            ElementTypes = new ObservableCollection<RfElementTypeViewModel>(types.ElementsTypesArr.Select(t => new RfElementTypeViewModel(t, this)));
            m_SelectedTypeData = ElementTypes.SelectMany(t => t.Subtypes).FirstOrDefault(s => s.TypeData != null && s.TypeData == scrollTo_TypeData);
            RemoveSelectedCommand = new DelegateCommand((sender, parameter) => SelectedTypeData?.Parent.RemoveSubtype(SelectedTypeData),
                (sender, parameter) => SelectedTypeData?.TypeData != null && !SelectedTypeData.TypeData.IsBuiltin);
        }

        public string Title => Resources.Strings.SpecificationsSettings;

        public ObservableCollection<RfElementTypeViewModel> ElementTypes { get; }

        /// <summary>The subtype chosen (at first the one the dialog was opened for).</summary>
        public RfTypeDataViewModel SelectedTypeData
        {
            get { return m_SelectedTypeData; }
            set { m_SelectedTypeData = value; NotifyPropertyChanged(nameof(SelectedTypeData)); }
        }

        public ICommand RemoveSelectedCommand { get; }

        /// <summary>Whether a type was changed, added or removed.</summary>
        public bool IsChanged { get; set; }
    }

    /// <summary>An element type of the specification with its subtypes and, last, the row that adds one.</summary>
    public class RfElementTypeViewModel : ViewModelBase
    {
        private readonly RfElementType m_ElementType;
        private readonly RfSpecificationsSettingsDialogViewModel m_DialogVM;

        public RfElementTypeViewModel(RfElementType elementType, RfSpecificationsSettingsDialogViewModel dialogVM)
        {
            m_ElementType = elementType;
            m_DialogVM = dialogVM;
            Subtypes = new ObservableCollection<RfTypeDataViewModel>(elementType.SubtypesArr.Where(s => !s.m_bIsHidden)
                .OrderBy(s => s).Select(s => new RfTypeDataViewModel(s, this, dialogVM)));
            Subtypes.Add(new NewRfTypeDataViewModel(this));
        }

        public string Name
        {
            get
            {
                RfElementType.RfTypeData data = m_ElementType.TypeData;
                return data == null ? string.Empty : string.IsNullOrEmpty(data.m_sPluralName) ? data.m_sLocalName : data.m_sPluralName;
            }
        }

        public ObservableCollection<RfTypeDataViewModel> Subtypes { get; }

        /// <summary>Adds a subtype of the name before the adding row.</summary>
        public void AddSubtype(string localName)
        {
            RfElementType.RfTypeData data = m_ElementType.AddNewSubtype();
            if (data == null)
                return;
            data.m_sLocalName = localName;
            Subtypes.Insert(Subtypes.Count - 1, new RfTypeDataViewModel(data, this, m_DialogVM));
            m_DialogVM.IsChanged = true;
        }

        /// <summary>Removes a subtype (a built-in one stays).</summary>
        public void RemoveSubtype(RfTypeDataViewModel subtype)
        {
            if (subtype.TypeData != null && m_ElementType.RemoveSubType(subtype.TypeData.ID))
            {
                Subtypes.Remove(subtype);
                m_DialogVM.IsChanged = true;
            }
        }
    }

    /// <summary>A subtype of an element type: its names, prefix, suffix and colour as the user edits them.</summary>
    public class RfTypeDataViewModel : ViewModelBase
    {
        private readonly RfSpecificationsSettingsDialogViewModel m_DialogVM;

        public RfTypeDataViewModel(RfElementType.RfTypeData typeData, RfElementTypeViewModel parent, RfSpecificationsSettingsDialogViewModel dialogVM)
        {
            TypeData = typeData;
            Parent = parent;
            m_DialogVM = dialogVM;
        }

        public RfElementType.RfTypeData TypeData { get; }

        public RfElementTypeViewModel Parent { get; }

        /// <summary>Whether the subtype has a colour of its own to show.</summary>
        public virtual bool DisplayColor => true;

        public string LocalName
        {
            get { return TypeData?.m_sLocalName; }
            set
            {
                if (string.IsNullOrWhiteSpace(value))
                    return;
                // the adding row makes a subtype of the name
                if (TypeData == null)
                    Parent.AddSubtype(value.Trim());
                else
                {
                    TypeData.m_sLocalName = value.Trim();
                    Changed();
                }
            }
        }

        public string PluralName
        {
            get { return TypeData?.m_sPluralName; }
            set
            {
                if (TypeData == null)
                    return;
                TypeData.m_sPluralName = value;
                Changed();
            }
        }

        public string Prefix
        {
            get { return TypeData?.Prefix; }
            set
            {
                if (TypeData != null && TypeData.SetPrefix(value))
                    Changed();
                NotifyPropertyChanged(nameof(Prefix));
            }
        }

        public string Suffix
        {
            get { return TypeData?.Suffix; }
            set
            {
                if (TypeData != null && TypeData.SetSuffix(value))
                    Changed();
                NotifyPropertyChanged(nameof(Suffix));
            }
        }

        /// <summary>The colour as an HTML colour ("#RRGGBB" or a name).</summary>
        public string Color
        {
            get { return TypeData == null ? string.Empty : ColorTranslator.ToHtml(TypeData.GetColor()); }
            set
            {
                try
                {
                    if (TypeData != null && TypeData.SetColor(ColorTranslator.FromHtml(value)))
                        Changed();
                }
                catch (System.Exception)
                {
                    // a text that is no colour leaves the colour as it was
                }
                NotifyPropertyChanged(nameof(Color));
            }
        }

        private void Changed()
        {
            m_DialogVM.IsChanged = true;
        }
    }
}
