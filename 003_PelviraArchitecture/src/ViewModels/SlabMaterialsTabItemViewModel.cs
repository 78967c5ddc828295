/*
 * Backs the material-layers tab of the slab dialog by wrapping a MaterialLayersControlViewModel
 * built from the slab's thickness.
 */
using Pelvira.Architecture.Persistance;
using Pelvira.Architecture.Properties;
using Pelvira.DataServices;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;

namespace Pelvira.Architecture.ViewModels
{
	class SlabMaterialsTabItemViewModel : TabItemViewModel
	{
		MaterialLayersControlViewModel _materialLayersControlViewModel;

		public SlabMaterialsTabItemViewModel(McSlabBase slab)
		{
			_materialLayersControlViewModel = new MaterialLayersControlViewModel(slab.Thickness);
			// Roofs and slabs get their own data types. Any other McSlabBase leaves DataType at
			// the control model's initial value.
			if ( slab is McRoof)
				_materialLayersControlViewModel.DataType = DbDataTypes.ObjRoof;
			else if (slab is McSlab)
				_materialLayersControlViewModel.DataType = DbDataTypes.ObjSlab;
			// The slab itself is handed over as the layers object once the data type has been
			// chosen.
			_materialLayersControlViewModel.MaterialLayersObject = slab;
		}

		public override string Caption
		{
			get
			{
				return Resources.SlabEditDialog_MaterialLayers_TabCaption;
			}
		}

		public MaterialLayersControlViewModel MaterialLayersControlViewModel
		{
			get
			{
				return _materialLayersControlViewModel;
			}
		}
	}
}
