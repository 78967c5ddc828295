/*
 * Sets up the plate dialog's fields and then runs its setup steps in a fixed order. The position
 * items live in an observable collection whose default view sorts them with KmPositionComparer.
 * The edit-types command gets a command list of its own.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Data;
using System.Windows.Input;
using Pelvira;
using Pelvira.Wpf.ViewModels.Commands;
using McKM.Resources;
using McKM.UI.Converters;

namespace McKM.UI.ViewModels
{
    public partial class PlateEditDialog_ViewModel
    {
        /// <summary>
        /// The dialog of plates: newPositionMetaPlate is the meta plate that the "new mark" of the
        /// position list stands for.
        /// </summary>
        public PlateEditDialog_ViewModel(KmPlateInstance[] plates, KmMetaPlate newPositionMetaPlate, bool bIsInitialEdit)
            : base(plates, bIsInitialEdit, string.Empty)
        {
            m_NewPositionMetaPlate = newPositionMetaPlate;
            m_ViewType_Converter = new PlateViewType_Converter();

            m_IDToViewModelDict = new Dictionary<McObjectId, CuttingsKMObjectViewModel>();
            m_KMObjectColl = new ObservableCollection<CuttingsKMObjectViewModel>();
            m_KMObjectCollView = CollectionViewSource.GetDefaultView(m_KMObjectColl) as ListCollectionView;

            m_Positions = new ObservableCollection<PositionComboboxItemViewModel>();
            m_Positions_View = CollectionViewSource.GetDefaultView(m_Positions) as ListCollectionView;
            // The custom sort is set only when the default view is a ListCollectionView; otherwise
            // no sort is applied.
            if (m_Positions_View != null)
                m_Positions_View.CustomSort = new KmPositionComparer();

            // The same image serves the enabled and the disabled state, and the command runs
            // EditObjectTypes_Execute.
            CommandItem cmdEditTypes = new CommandItem(Strings.EditingTypes, EditObjectTypes_Execute);
            cmdEditTypes.Image = ImageStore.Schedule_Dark_16x16;
            cmdEditTypes.DisabledImage = ImageStore.Schedule_Dark_16x16;
            m_EditObjectTypes_CommandsList = new List<ICommand> { cmdEditTypes };

            // The content is initialized first, the positions are built after the cuttings and the
            // tool bar commands, and the saved settings are read last.
            InitializeContent();
            Update_Is3D();
            Update_ShowCurvedContour();
            GetAllCuttingsFromObjects();
            CreateCommandsForLeftBottomToolbar();
            Update_Positions();
            ReadPropertiesFromRegistry();
        }
    }
}
