/*
 * Represents the combobox entry for a new position. Its display name is always the new-position
 * mark, and without a meta object its part position is that mark too, which makes
 * KmPositionComparer sort it last.
 */
namespace McKM.UI.ViewModels
{
    public class NewPositionComboboxItemViewModel : PositionComboboxItemViewModel
    {
        public NewPositionComboboxItemViewModel(IGenericMetaObj genericMetaObj) : base(genericMetaObj) 
        {
        }

        #region Properties

        public override string PartPosition
        {
            get
            {
                if (GenericMetaObject == null)
                    return McKM.Resources.Strings.NewMark;
                else
                    return base.PartPosition;
            }
        }

        public override string DisplayName
        {
            get
            {
                return McKM.Resources.Strings.NewMark;
            }
        }

        #endregion
    }
}
