/*
 * Backs a dialog for editing the material layer collection of a roof, slab or wall style. It wraps
 * a MaterialLayersControlViewModel created with a default layer thickness of 100 and sets that
 * control's data type from the style category. It exposes the collection being edited and its
 * name.
 */
using Pelvira.Architecture.Persistance;
using Pelvira.DataServices;
using Pelvira.Wpf.ViewModels;

namespace Pelvira.Architecture.ViewModels
{
    internal class StyleMaterialLayersDialogViewModel : ViewModelBase
    {
        public const string HelpID = "MCS_HELP_MATERIAL_LAYER_COLLECTION_DLG";

        private const double DefaultLayerThickness = 100;

        public StyleMaterialLayersDialogViewModel(StyleCategory category)
        {
            MaterialLayersControlViewModel = new MaterialLayersControlViewModel(DefaultLayerThickness);

            // Categories other than Roof, Slab and Wall leave the control's DataType as the
            // control set it.
            if (category == StyleCategory.Roof)
            {
                MaterialLayersControlViewModel.DataType = DbDataTypes.ObjRoof;
            }
            else if (category == StyleCategory.Slab)
            {
                MaterialLayersControlViewModel.DataType = DbDataTypes.ObjSlab;
            }
            else if (category == StyleCategory.Wall)
            {
                MaterialLayersControlViewModel.DataType = DbDataTypes.ObjWall;
            }
        }

        public MaterialLayersControlViewModel MaterialLayersControlViewModel { get; private set; }

        public string MaterialLayerCollectionName { get; set; }

        /// <summary>
        /// The getter reads through to the control's current object, so it reflects edits made in
        /// the control.
        /// </summary>
        public MaterialLayerCollectionBase MaterialLayerCollection
        {
            get { return MaterialLayersControlViewModel.MaterialLayersObject.Materials; }
            // Assigning builds a fresh default object around the value and replaces the control's
            // whole object, rather than changing the current one.
            set
            {
                var materialLayersObject = MaterialLayersControlViewModel.CreateDefaultMaterialLayersObject();
                materialLayersObject.Materials = value;
                MaterialLayersControlViewModel.MaterialLayersObject = materialLayersObject;
            }
        }
    }
}
