/*
 * Wraps one MaterialLayer for binding: every setter writes straight into the wrapped layer and
 * raises change notifications, so the layer itself holds the edited state. The hatch display name
 * is cached in a field and recomputed only when a hatch is assigned through the Hatch property.
 * Material choices come from the parent layers view model, whose Materials list is handed to each
 * MaterialViewModel built here.
 */
using System.Collections.Generic;
using Pelvira.Geometry;
using Pelvira.Wpf.ViewModels;
using Pelvira.Wpf.Extensions;
using Pelvira.AplicationServices;
using Pelvira.Architecture.Materials;

namespace Pelvira.Architecture.ViewModels
{
	/// <summary>
	/// Model View representation of class MaterialLayer
	/// </summary>
	internal class MaterialLayerViewModel : ViewModelBase
	{
		private readonly MaterialLayersControlViewModel _matLayersControlVm;
		private readonly MaterialLayer _materialLayer;

		private string _hatchName;

		/// <summary>
		/// Creates new instance
		/// </summary>
		public MaterialLayerViewModel(MaterialLayersControlViewModel matLayersControlVm, MaterialLayer layer)
		{
			this._matLayersControlVm = matLayersControlVm;
			this._materialLayer = layer;
			_hatchName = MaterialViewModel.GetHatchName(layer?.Hatch);
		}

		#region Properties

		/// <summary>
		/// Gets the name of hatch
		/// </summary>
		public string HatchName
		{
			get
			{
				return this._hatchName;
			}
			private set
			{
				if (_hatchName != value)
				{
					_hatchName = value;
					NotifyPropertyChanged(() => this.HatchName);
				}
			}
		}

		/// <summary>
		/// Gets or sets hatch geometry
		/// </summary>
		public EntityGeometry Hatch
		{
			get
			{
				return _materialLayer.Hatch;
			}
			set
			{
				_materialLayer.Hatch = value;
				// Keeps the cached HatchName in step with the assigned geometry; the name setter
				// notifies only when the name actually changes.
				HatchName = MaterialViewModel.GetHatchName(value);
			}
		}

		/// <summary>
		/// Gets or sets material to use
		/// </summary>
		public MaterialViewModel Material
		{
			get
			{
				// A new MaterialViewModel is built on every read, and the as-cast yields null for
				// an IMaterial that is not a Material.
				return new MaterialViewModel(_materialLayer.Material as Material, this._GetMaterials());
			}
			set
			{
				IMaterial newMaterial = null;
				if (value != null)
				{
					newMaterial = value.Material;
				}
				// Compares by reference, so a distinct material object with the same name still
				// replaces the current one.
				if (!ReferenceEquals(_materialLayer.Material, newMaterial))
				{
					_materialLayer.Material = newMaterial;
					NotifyPropertyChanged(() => this.Material);
					// Assigning null clears only the material; the layer keeps its current
					// priority and hatch.
					if (newMaterial != null)
					{
						_materialLayer.Priority = newMaterial.Priority;
						this._materialLayer.Hatch = newMaterial.Hatch;
					}
					NotifyPropertyChanged(() => this.Priority);
					NotifyPropertyChanged(() => this.MaterialName);
					if (newMaterial != null)
					{
						// The layer hatch was already set above; assigning through the property
						// again is what refreshes HatchName and its notification.
						this.Hatch = newMaterial.Hatch;
					}
				}
			}
		}

		public MaterialLayer MaterialLayer
		{
			get { return _materialLayer; }
		}

		/// <summary>
		/// Gets or sets material priority
		/// </summary>
		public int Priority
		{
			get
			{
				return _materialLayer.Priority;
			}
			set
			{
				if (_materialLayer.Priority != value)
				{
					_materialLayer.Priority = value;
					NotifyPropertyChanged(() => this.Priority);
				}
			}
		}

		/// <summary>
		/// Gets or sets material width
		/// </summary>
		public double Width
		{
			get
			{
				return _materialLayer.Width;
			}
			set
			{
				if (_materialLayer.Width != value)
				{
					_materialLayer.Width = value;
					NotifyPropertyChanged(() => this.Width);
				}
			}
		}

		/// <summary>
		/// Gets or sets material's name. If material's name differs from the current one, creates new material with specified name
		/// </summary>
		public string MaterialName
		{
			get
			{
				if (_materialLayer.Material != null)
				{
					return _materialLayer.Material.Name;
				}
				return string.Empty;
			}
			set
			{
				var material = _materialLayer.Material;
				if (material != null)
				{
					// Case-sensitive, culture-aware comparison; for example, renaming "Brick" to
					// "Brick A" builds a new Material carrying the old category, priority and
					// hatch instead of renaming the existing object.
					if (string.Compare(material.Name, value) != 0)
					{
						Material newMaterial = new Material(value, material.Category, material.Priority, material.Hatch);
						this.Material = new MaterialViewModel(newMaterial, this._GetMaterials());
						NotifyPropertyChanged(() => this.MaterialName);
					}
				}
				else
				{
					// With no material yet, the new one takes the layer's own priority and hatch
					// and has no category.
					Material newMaterial = new Material(value, null, _materialLayer.Priority, _materialLayer.Hatch);
					this.Material = new MaterialViewModel(newMaterial, this._GetMaterials());
					NotifyPropertyChanged(() => this.MaterialName);
				}
			}
		}
		#endregion

		#region Private members

		private IEnumerable<MaterialViewModel> _GetMaterials()
		{
			// Stays null when there is no parent view model, and MaterialViewModel then receives
			// null as its list.
			IEnumerable<MaterialViewModel> materilalitems = null;
			if (this._matLayersControlVm != null)
			{
				materilalitems = this._matLayersControlVm.Materials;
			}
			return materilalitems;
		}
		#endregion

	}
}
