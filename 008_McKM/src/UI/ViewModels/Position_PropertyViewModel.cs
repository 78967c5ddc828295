using System.Linq;
using McKM.UI.Models;

namespace McKM.UI.ViewModels
{
    /// <summary>
    /// The position (mark) of the edited objects, chosen from the positions that the edit dialog
    /// offers, the new mark among them.
    /// </summary>
    public class Position_PropertyViewModel : KmMultiObjectsPropertyBaseViewModel
    {
        private readonly IPositionsCollectionSource m_dialogVM;

        public Position_PropertyViewModel(IPositionsCollectionSource dialogVM, KmMultiObjectsProperty prop, OnValueChangedCallback valueChangedCallback)
            : base(valueChangedCallback, prop)
        {
            m_dialogVM = dialogVM;
        }

        /// <summary>The dialog's position whose mark the objects hold; null while their marks differ.</summary>
        public PositionComboboxItemViewModel Value
        {
            get
            {
                if (m_dialogVM == null || m_property == null || m_property.AreValuesDifferent)
                    return null;
                string strPosition = m_property.GetValue() as string;
                if (string.IsNullOrEmpty(strPosition) || m_dialogVM.Positions == null)
                    return null;
                return m_dialogVM.Positions.FirstOrDefault(p => string.Compare(strPosition, p.PartPosition) == 0);
            }
            set
            {
                if (m_property != null && value != null && !string.IsNullOrEmpty(value.PartPosition))
                {
                    // the dialog keeps the meta object of a new mark before the objects take it
                    m_dialogVM?.UpdateNewPositionMetaObject(value.PartPosition);
                    if (m_property.TryToSetValue(value.PartPosition))
                        RaiseOnValueChangedCallback();
                }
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
