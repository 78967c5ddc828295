using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Data;
using Pelvira;
using McKM.UI.Converters;

namespace McKM.UI.ViewModels
{
    public partial class KmObjectInstance_EditDialogViewModel
    {
        /// <summary>
        /// The dialog of profiles: newPositionMetaobject is the meta object that the "new mark" of
        /// the position list stands for; strRegistryFolder is the key of the dialog's settings
        /// (the object type when a profile is placed).
        /// </summary>
        public KmObjectInstance_EditDialogViewModel(KmObjectInstance[] objects,
            KmMetaObject newPositionMetaobject, bool bInitialEdit, string strRegistryFolder,
            bool bReadObjectTypeFromRegistry)
            : base(objects, bInitialEdit, strRegistryFolder)
        {
            m_NewPositionMetaObject = newPositionMetaobject;
            m_ViewType_Converter = new ParametricViewType_Converter();
            m_PresentType_Converter = new PresentType_Converter();

            m_IDToViewModelDict = new Dictionary<McObjectId, CuttingsKMObjectViewModel>();
            m_KMObjectColl = new ObservableCollection<CuttingsKMObjectViewModel>();
            m_KMObjectCollView = CollectionViewSource.GetDefaultView(m_KMObjectColl) as ListCollectionView;

            m_Positions = new ObservableCollection<PositionComboboxItemViewModel>();
            m_Positions_View = CollectionViewSource.GetDefaultView(m_Positions) as ListCollectionView;
            if (m_Positions_View != null)
                m_Positions_View.CustomSort = new KmObjInstPositionComparer();

            InitializeContent();
            GetAllCuttingsFromObjects();
            CreateCommandsForLeftBottomToolbar();
            Update_Positions();
            ReadPropertiesFromRegistry();
        }
    }
}
