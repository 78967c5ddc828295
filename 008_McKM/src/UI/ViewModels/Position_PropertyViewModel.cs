using System.Linq;
using McKM.UI.Models;

namespace McKM.UI.ViewModels
{
    /// <summary>
    /// The part position of the edited objects, shown as an item of the dialog's list of positions
    /// (the position property of the dialogs on KmMultiObjectsProperty).
    /// </summary>
    public class Position_PropertyViewModel : KmMultiObjectsPropertyBaseViewModel
    {
        private readonly IPositionsCollectionSource m_dialogVM;

        public Position_PropertyViewModel(IPositionsCollectionSource dialogVM, KmMultiObjectsProperty prop, OnValueChangedCallback valueChangedCallback)
            : base(valueChangedCallback, prop)
        {
            m_dialogVM = dialogVM;
        }

        /// <summary>The item of the list whose position the objects have; none while they differ or it is not listed.</summary>
        public PositionComboboxItemViewModel Value
        {
            get
            {
                if (m_dialogVM == null || m_property == null || m_property.AreValuesDifferent || m_dialogVM.Positions == null)
                    return null;
                string position = m_property.GetValue() as string;
                return string.IsNullOrEmpty(position) ? null : m_dialogVM.Positions.FirstOrDefault(p => p.PartPosition == position);
            }
            set
            {
                string position = value == null ? string.Empty : value.PartPosition;
                // The dialog learns of the choice first: "new mark" makes it keep a new position.
                m_dialogVM?.UpdateNewPositionMetaObject(position);
                if (m_property != null && m_property.TryToSetValue(position))
                    RaiseOnValueChangedCallback();
                NotifyPropertyChanged(() => Value);
                NotifyPropertyChanged(() => AreValuesDifferent);
            }
        }

        public override void Update(bool bUpdatePropertyModel = false)
        {
            base.Update(bUpdatePropertyModel);
            NotifyPropertyChanged(() => Value);
        }
    }
}
