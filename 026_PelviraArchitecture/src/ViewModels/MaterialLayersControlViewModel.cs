using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;
using Pelvira.AplicationServices;
using Pelvira.Architecture.ViewModels.Commands;
using Pelvira.DataServices;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Geometry.UI;
using Pelvira.Wpf.ViewModels.Commands;
using Pelvira.Wpf.Extensions;
using Pelvira.Wpf.ViewModels;
using Pelvira.Architecture.Controls;
using Pelvira.Architecture.Materials;
using Pelvira.Architecture.Properties;

namespace Pelvira.Architecture.ViewModels
{
	/// <summary>
	/// Wraps an IMaterialLayersObject for editing. MaterialLayers holds view models around the same
	/// MaterialLayer instances as MaterialLayersObject.Materials. Add, move and remove operations
	/// on MaterialLayers are mirrored into Materials by MaterialLayers_CollectionChanged.
	/// </summary>
	internal class MaterialLayersControlViewModel : ViewModelBase
	{
		/// <summary>
		/// Collection of model view representation of material layers collection
		/// </summary>
		private ObservableCollection<MaterialLayerViewModel> _materialLayers;
		/// <summary>
		/// Object representating data type of Material layers data
		/// </summary>
		private IMaterialLayersObject _materialLayersObject;

		/// <summary>
		/// Indicates whether data type of _materialLayersObject has Material Layers
		/// </summary>
		private bool _isValidDataType;
		/// <summary>
		/// Data type. Used in interop with native code
		/// </summary>
		private int _dataType = -1;
		/// <summary>
		/// Indicates which item is selected
		/// </summary>
		private int _selectedLayerIndex = -1;
		/// <summary>
		/// Default width of material layer
		/// </summary>
		private double _defaultLayerWidth;
		/// <summary>
		/// Collection of materials available
		/// </summary>
		private List<MaterialViewModel> _materials;

		/// <summary>
		/// Creates new instance
		/// </summary>
		public MaterialLayersControlViewModel(double defaultLayerWidth)
		{
			// Set first so that _materialLayers is never null afterwards. The can-execute
			// predicates below read _materialLayers.Count without a null check.
			this.MaterialLayersObject = CreateDefaultMaterialLayersObject();
			_defaultLayerWidth = defaultLayerWidth;

			#region Initialize commands
			this.SaveAsTemplateCommand = new UICommand(SaveAsTemplate, CanSaveAsTemplate)
			{
				Name = Resources.MaterialsControl_SaveAsTemplate_CommandCaption,
				Description = Resources.MaterialsControl_SaveAsTemplate_CommandCaption,
				CommonImageIdentifier = 165
			};
			this.LoadFromTemplateCommand = new UICommand(LoadFromTemplate, CanLoadFromTemplate)
			{
				Name = Resources.MaterialsControl_LoadFromTemplate_CommandName,
				Description = Resources.MaterialsControl_LoadFromTemplate_CommandName,
				CommonImageIdentifier = 207
			};
			this.ShowMaterialLibraryCommand = new ImageCachingCommandBase(Resources.MaterialsControl_ShowMaterialLibrary_CommandCaption, McContext.Images.libraryCatalog, ShowMaterialLibrary);
			this.AddLayerCommand = new ImageCachingCommandBase(Resources.MaterialsControl_AddLayer_CommandCaption, McContext.Images.newlays, AddLayer);
			this.RemoveLayerCommand = new ImageCachingCommandBase(Resources.MaterialsControl_RemoveLayer_CommandCaption, McContext.Images.dellays, RemoveLayer, CanExecuteSelectedLayerCommands);
			this.EditLayerHatchCommand = new ImageCachingCommandBase(Resources.MaterialsControl_EditLayerHatch_CommandCaption, McContext.Images.setting, EditLayerHatch, CanExecuteSelectedLayerCommands);
			this.MoveLayerUpCommand = new ImageCachingCommandBase(Resources.MaterialsControl_MoveLayerUp_CommandCaption, McContext.Images.moveup, MoveLayerUp, obj => _selectedLayerIndex > 0);
			this.MoveLayerDownCommand = new ImageCachingCommandBase(Resources.MaterialsControl_MoveLayerDown_CommandCaption, McContext.Images.movedown, MoveLayerDown, obj => _selectedLayerIndex > -1 && _selectedLayerIndex < (_materialLayers.Count - 1));
			#endregion
		}
		
		#region Properites
		/// <summary>
		/// Data type of Material layers data
		/// Should be of type: ObjRoof, ObjSlab, ObjWall
		/// </summary>
		public int DataType
		{
			get
			{
				return _dataType;
			}
			set
			{
				if (_dataType != value)
				{
					_dataType = value;
					NotifyPropertyChanged("DataType");
					// Only roof, slab and wall accept templates. The initial value of -1 leaves
					// DataTypeIsValid false.
					this.DataTypeIsValid = _dataType == DbDataTypes.ObjRoof || _dataType == DbDataTypes.ObjSlab || _dataType == DbDataTypes.ObjWall;
				}
			}
		}

		/// <summary>
		/// Indicates validness of data type
		/// </summary>
		public bool DataTypeIsValid
		{
			get
			{
				return _isValidDataType;
			}
			private set
			{
				if (_isValidDataType != value)
				{
					_isValidDataType = value;
					NotifyPropertyChanged("DataTypeIsValid");
					// Commands returns a different list depending on DataTypeIsValid, so bound
					// controls must re-read it.
					NotifyPropertyChanged("Commands");
				}
			}
		}

		/// <summary>
		/// Collection of commands bound toattached user control
		/// </summary>
		public IEnumerable<ICommand> Commands
		{
			get
			{
				// The list keeps null entries between groups, so anything consuming Commands must
				// accept null items.
				var cmds = new List<ICommand>()
				{
					ShowMaterialLibraryCommand,
					null,
					AddLayerCommand,
					RemoveLayerCommand,
					null,
					EditLayerHatchCommand,
					null,
					MoveLayerUpCommand,
					MoveLayerDownCommand
				};
				if (DataTypeIsValid)
				{
					// The template commands are offered only when DataTypeIsValid is true.
					cmds.InsertRange(0, new List<ICommand>() { SaveAsTemplateCommand, LoadFromTemplateCommand, null });
				}
				return cmds;
			}
		}

		/// <summary>
		/// Collection of material layers to display
		/// </summary>
		public ObservableCollection<MaterialLayerViewModel> MaterialLayers
		{
			get
			{
				return _materialLayers;
			}
			private set
			{
				if (!ReferenceEquals(_materialLayers, value))
				{
					if (_materialLayers != null)
					{
						_materialLayers.CollectionChanged -= MaterialLayers_CollectionChanged;
					}
					// A null value is replaced by an empty collection.
					_materialLayers = value ?? new ObservableCollection<MaterialLayerViewModel>();
					if (_materialLayers != null)
					{
						_materialLayers.CollectionChanged += MaterialLayers_CollectionChanged;
					}
					NotifyPropertyChanged("MaterialLayers");

					// Replacing the collection always resets the selection to the first layer, or
					// to -1 when there are none.
					this.SelectedLayerIndex = _materialLayers.Count > 0 ? 0 : -1;
				}
			}
		}

		/// <summary>
		/// Object representating data type of Material layers data
		/// </summary>
		public IMaterialLayersObject MaterialLayersObject
		{
			get
			{
				if (_materialLayersObject == null)
				{
					_materialLayersObject = CreateDefaultMaterialLayersObject();
				}
				return _materialLayersObject;
			}
			set
			{
				if (!ReferenceEquals(_materialLayersObject, value))
				{
					_materialLayersObject = value ?? CreateDefaultMaterialLayersObject();
					NotifyPropertyChanged("MaterialLayersObject");

					var mater = _materialLayersObject.Materials;
					if (mater != null)
					{
						// Building the collection from a sequence raises no CollectionChanged, so
						// Materials is not touched. The view models share the layer instances, so
						// later edits through them change the object's layers.
						this.MaterialLayers = new ObservableCollection<MaterialLayerViewModel>(mater.Select((MaterialLayer layer) =>
						{
							return new MaterialLayerViewModel(this, layer);
						}));
					}
					else
					{
						this.MaterialLayers = new ObservableCollection<MaterialLayerViewModel>();
					}
				}
			}
		}

		/// <summary>
		/// List of available materials
		/// </summary>
		public IEnumerable<MaterialViewModel> Materials
		{
			get
			{
				if (_materials == null)
				{
					_materials = new List<MaterialViewModel>();
					// Built on first read, and again once the library dialog changed the library.
					// Every MaterialViewModel receives the same list that is being filled here.
					_materials.AddRange(new MaterialCollection().Select(material => new MaterialViewModel(material, _materials)));
				}

				return _materials;
			}
		}

		/// <summary>
		/// Gets or sets selected item index, if no selection, value is -1
		/// </summary>
		public int SelectedLayerIndex
		{
			get
			{
				return _selectedLayerIndex;
			}
			set
			{
				if (_selectedLayerIndex != value)
				{
					_selectedLayerIndex = value;

					NotifyPropertyChanged("SelectedLayerIndex");
					// Commands creates a new list on each read, but it holds the same command
					// instances, so all of them re-evaluate CanExecute.
					Commands.RaiseCanExecuteChangedEvent();
				}
			}
		}

		#endregion

		#region Commands

		/// <summary>
		/// Adds new layer option
		/// </summary>
		public ICommand AddLayerCommand { get; private set; }

		/// <summary>
		/// Opens hatch properties editor dialog
		/// </summary>
		public ICommand EditLayerHatchCommand { get; private set; }
		/// <summary>
		/// Opens dialog to select from saved templates
		/// </summary>
		public ICommand LoadFromTemplateCommand { get; private set; }

		/// <summary>
		/// Moves material layer down
		/// </summary>
		public ICommand MoveLayerDownCommand { get; private set; }

		/// <summary>
		/// Moves layer up
		/// </summary>
		public ICommand MoveLayerUpCommand { get; private set; }

		/// <summary>
		/// Removes selected material layer.
		/// </summary>
		public ICommand RemoveLayerCommand { get; private set; }

		/// <summary>
		/// Saves current materials of current object as template
		/// </summary>
		public ICommand SaveAsTemplateCommand { get; private set; }

		/// <summary>
		/// Shows material library control.
		/// </summary>
		public ICommand ShowMaterialLibraryCommand { get; private set; }

		/// <summary>
		/// Adds new material layer. Appends new layer to the end of collection.
		/// </summary>
		/// <param name="obj"></param>
		private void AddLayer(object obj)
		{
			// Empty list: a default-width layer with priority 1 and a hatch of weight 15 goes at
			// index 0. No selection: a default-width layer with priority 1 is appended. Otherwise
			// the selected layer is cloned and inserted right after it with priority + 1. For
			// example, selected index 2 with priority 3 gives a new layer at index 3 with priority
			// 4.
			MaterialLayer newMaterialLayer;
			int insertTo;

			if (!_materialLayers.Any())
			{
				newMaterialLayer = new MaterialLayer(_defaultLayerWidth)
				{
					Priority = 1,
					Hatch = new EntityGeometry(new Hatch()) { Weight = 15 }
				};
				insertTo = 0;
			}
			else if (this.SelectedLayerIndex == -1)
			{
				newMaterialLayer = new MaterialLayer(_defaultLayerWidth)
				{
					Priority = 1
				};
				insertTo = _materialLayers.Count;
			}
			else
			{

				MaterialLayer selectedLayer = _materialLayers[this.SelectedLayerIndex].MaterialLayer;
				newMaterialLayer = (MaterialLayer)selectedLayer.Clone();
				newMaterialLayer.Priority = selectedLayer.Priority + 1;
				insertTo = this.SelectedLayerIndex + 1;
			}
			// The Insert raises CollectionChanged, which inserts the same MaterialLayer into
			// MaterialLayersObject.Materials at the same index.
			this.MaterialLayers.Insert(insertTo, new MaterialLayerViewModel(this, newMaterialLayer));

			this.SelectedLayerIndex = insertTo;
		}

		/// <summary>
		/// Checks whether there is a selected layer
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		private bool CanExecuteSelectedLayerCommands(object obj)
		{
			return _materialLayers.Count > 0 && this.SelectedLayerIndex != -1;
		}

		/// <summary>
		/// Shows HatchProperties editor to edit hatching of currently selected material
		/// </summary>
		/// <param name="obj">Object of type UIElement used to show dialog</param>
		private void EditLayerHatch(object obj)
		{
			// Guards against a selection index that no longer fits the list.
			if (this.SelectedLayerIndex < 0 || this.MaterialLayers.Count <= this.SelectedLayerIndex)
				return;

			if(obj is UIElement)
			{
				var owner = ((UIElement)obj).FindVisualParent<Window>();
				if (owner == null)
					return;

				// A layer without a hatch gets a new empty one for editing. It is attached to the
				// layer only when the dialog is confirmed.
				EntityGeometry hatch = this.MaterialLayers[this.SelectedLayerIndex].MaterialLayer.Hatch;
				if (hatch == null)
				{
					var hatch1 = new Hatch();
					hatch = new EntityGeometry(hatch1);
				}
				if (HatchPropertiesEditor.ShowDialog(hatch, owner.GetWin32Window()))
				{
					// The index is saved and written back after the MaterialLayers notification,
					// so the selection stays on the edited layer.
					int selectedIndex = this.SelectedLayerIndex;
					this.MaterialLayers[this.SelectedLayerIndex].Hatch = hatch;
					// This notification also runs RedrawDependentObjects through the
					// NotifyPropertyChanged override.
					this.NotifyPropertyChanged(() => this.MaterialLayers); // To enable SaveAsTemplate command
					this.SelectedLayerIndex = selectedIndex;
				}
			}
		}

		/// <summary>
		/// Public entry point for code-behind. The sender must be a UIElement inside a Window, or
		/// nothing happens.
		/// </summary>
		public void EditSelectedLayerHatch(object sender)
		{
			this.EditLayerHatch(sender);
		}

		/// <summary>
		/// Allows to load template of materials if instance has valid data type
		/// </summary>
		private bool CanLoadFromTemplate(DelegateCommand command, object parameter)
		{
			return this.DataTypeIsValid;
		}

		/// <summary>
		/// Loads materials from template
		/// </summary>
		private void LoadFromTemplate(DelegateCommand command, object parameter)
		{
			if(parameter is DependencyObject)
			{
				var owner = ((DependencyObject)parameter).FindVisualParent<Window>();
				if(owner != null)
				{
					// The native handle of the WPF owner window becomes the parent of the browse
					// dialog.
					var windowInterop = new System.Windows.Interop.WindowInteropHelper(owner);
					LoadTemplate(windowInterop.Handle);
				}
			}
		}

		/// <summary>
		/// Shows dialog to choose template, loads the chosen object and applies its materials to this instance
		/// </summary>
		/// <param name="hWndParent"></param>
		private void LoadTemplate(IntPtr hWndParent)
		{
			if (!this.DataTypeIsValid)
				return;

			var connection = new Connection();
			if (!connection.IsOpen)
				return;

			var elementFilter = new ElementFilter();
			elementFilter.DataType = this.DataType;

			var elements = connection.ShowElementBrowseDialog(elementFilter, hWndParent);
			if(elements.Count > 0)
			{
				// Only the first chosen element is used.
				var element = elements.First();
				var mdbom = new McDataBaseObjectManagerBase();
				var mcEn = mdbom.LoadObject(element);
				if (mcEn == null)
					return;

				MaterialLayerCollectionBase materialsToBeApplied = null;
				if (mcEn.Entity is IMaterialLayersObject)
				{
					materialsToBeApplied = ((IMaterialLayersObject)mcEn.Entity).Materials;
				}
				else
				{
					return;
				}
				
				// Materials is assigned before the list is rebuilt. The rebuild replaces the
				// collection without raising CollectionChanged, so the layers are not inserted
				// into Materials a second time. If Materials is null, later list edits are not
				// mirrored, because the handler returns early.
				this.MaterialLayersObject.Materials = materialsToBeApplied;
				if(materialsToBeApplied != null)
				{
					MaterialLayers = new ObservableCollection<MaterialLayerViewModel>(materialsToBeApplied.Select(layer => new MaterialLayerViewModel(this, layer)));
				}
				else
				{
					MaterialLayers = new ObservableCollection<MaterialLayerViewModel>();
				}
			}
		}

		/// <summary>
		/// Moves layer down
		/// </summary>
		private void MoveLayerDown(object obj)
		{
			this.MoveSelectedLayer(1);
		}

		/// <summary>
		/// Moves layer up
		/// </summary>
		/// <param name="obj"></param>
		private void MoveLayerUp(object obj)
		{
			this.MoveSelectedLayer(-1);
		}

		/// <summary>
		/// Moves selected item by given distance
		/// </summary>
		/// <param name="moveDist">Distance to move</param>
		private void MoveSelectedLayer(int moveDist)
		{
			// Moves that would leave the list are ignored. For example, index 0 with moveDist -1
			// gives -1 and nothing happens. Move raises CollectionChanged, which reorders
			// Materials the same way.
			if (moveDist == 0 || this.SelectedLayerIndex < 0)
				return;
			int newIndex = this.SelectedLayerIndex + moveDist;
			if (newIndex >= 0 && newIndex < MaterialLayers.Count)
			{
				MaterialLayers.Move(this.SelectedLayerIndex, newIndex);
				this.SelectedLayerIndex = newIndex;
			}
		}

		/// <summary>
		/// Allows to save materials as template if there are any materials, registered to save against current collection type
		/// </summary>
		/// <returns></returns>
		private bool CanSaveAsTemplate(DelegateCommand command, object parameter)
		{
			return this.DataTypeIsValid && this.MaterialLayers.Count > 0;
		}

		/// <summary>
		/// Saves current materials as template
		/// </summary>
		private void SaveAsTemplate(DelegateCommand command, object parameter)
		{
			if (!this.DataTypeIsValid)
				return;

			if(this.MaterialLayersObject.Materials.Count == 0)
			{
				return;
			}

			// The template name is derived from the layer collection.
			string templateName = ARRoot.GenerateMaterialCollectionName(this.MaterialLayersObject.Materials);
			// A cloned or newly built entity is saved, so the edited object itself is not changed
			// by the save.
			var dbEntity = GetDbEntity();
			if (dbEntity == null)
				return;

			NativeMethods.McSaveObjectAsTemplate(dbEntity.Entity, templateName);
		}

		/// <summary>
		/// Removes selected layer. If index is not the last one - select the same index item,
		/// otherwise - select last item
		/// </summary>
		/// <param name="obj"></param>
		private void RemoveLayer(object obj)
		{
			if (SelectedLayerIndex >= 0 && SelectedLayerIndex < this.MaterialLayers.Count)
			{
				// Keeps the selection at the same position. If the last layer was removed, the new
				// last layer is selected. For example, removing index 2 of 3 selects index 1, and
				// removing the only layer gives -1.
				int selectedIndex = SelectedLayerIndex;
				this.MaterialLayers.RemoveAt(SelectedLayerIndex);
				if(selectedIndex < this.MaterialLayers.Count)
				{
					this.SelectedLayerIndex = selectedIndex;
				}
				else
				{
					this.SelectedLayerIndex = this.MaterialLayers.Count - 1;
				}
			}
		}

		/// <summary>
		/// Shows dialog to edit material library
		/// </summary>
		/// <param name="obj"></param>
		private void ShowMaterialLibrary(object obj)
		{
			if (obj is UIElement)
			{
				var owner = ((UIElement)obj).FindVisualParent<Window>();
				if (owner == null)
					return;

				// The library changes are written back only when the dialog returns true.
				// Materials is then rebuilt and re-notified so bindings refresh.
				MaterialLibraryDialogViewModel materialLibraryDialogVm = new MaterialLibraryDialogViewModel(Pelvira.Architecture.Materials.MaterialLibrary.Materials);
				if (DialogManager.Instance.ShowDialog<MaterialLibraryDialog>(owner.GetWin32Window().Handle, materialLibraryDialogVm))
				{
					materialLibraryDialogVm.UpdateMaterialLibrary();
					_materials = null;
					this.NotifyPropertyChanged(() => this.Materials);
				}
			}
		}

		#endregion
		/// <summary>
		/// Creates default instance of IMaterialLayersObject. 
		/// 
		/// This instance is used internally when no IMaterialLayersObject is set to prevent working with null object.
		/// </summary>
		/// <returns></returns>
		public static IMaterialLayersObject CreateDefaultMaterialLayersObject()
		{
			return new DefaultMaterialLayersObject();
		}

		#region Private members

		#region UtilityMethods

		/// <summary>
		/// Determines DbEntity which owns MaterialLayerObject (McSlabBase or McPTWall)
		/// </summary>
		/// <returns></returns>
		private McDbEntity GetDbEntity()
		{
			McDbEntity entity = null;
			// An existing slab or wall entity is cloned, and its embedded elements or sub-objects
			// are cleared so that only the element itself is saved. Other entity types give null.
			// A non-entity object gets a new roof, slab or wall chosen by DataType and carrying
			// the current Materials. Any other DataType gives null.
			if(this.MaterialLayersObject is McEntity)
			{
				if(!(this.MaterialLayersObject is McSlabBase) && !(this.MaterialLayersObject is McPTWall))
				{
					return null;
				}
				entity = (McDbEntity)((McEntity)this.MaterialLayersObject).DbEntity.Clone();
				var mcEntity = entity.Entity;
				if(mcEntity is McSlabBase)
				{
					((McSlabBase)mcEntity).EmbeddedElements.Clear();
				}
				else
				{
					((McPTWall)mcEntity).SubObjects.Clear();
				}
			}
			else
			{
				McEntity mcEntity = null;
				if (this.DataType == DbDataTypes.ObjRoof)
				{
					mcEntity = new McRoof();
				}
				else if (this.DataType == DbDataTypes.ObjSlab)
				{
					mcEntity = new McSlab();
				}
				else if (this.DataType == DbDataTypes.ObjWall)
				{
					mcEntity = new McPTWall();
				}

				if (mcEntity is IMaterialLayersObject)
				{
					((IMaterialLayersObject)mcEntity).Materials = this.MaterialLayersObject.Materials;
					entity = mcEntity.DbEntity;
				}
			}

			return entity;
		}

		#endregion


		#endregion

		#region Private members

		#region Event processing
		/// <summary>
		/// Mirrors view-model collection changes into Materials index for index. Repeated
		/// RemoveAt(i) works because the following items shift down after each removal. For
		/// example, moving index 0 to 2 in [a,b,c] removes at 0 to give [b,c], then inserts at 2 to
		/// give [b,c,a]. Replace and Reset actions are not mirrored.
		/// </summary>
		private void MaterialLayers_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			MaterialLayerCollectionBase materialLayerObjectCollection = this.MaterialLayersObject.Materials;
			if (materialLayerObjectCollection == null)
				return;

			if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
			{
				int insertPosition = e.NewStartingIndex;
				foreach (MaterialLayerViewModel newItem in e.NewItems)
				{
					materialLayerObjectCollection.Insert(insertPosition++, newItem.MaterialLayer);
				}
			}
			else if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Move)
			{
				// Build new list
				int i = e.OldStartingIndex;
				foreach (MaterialLayerViewModel oldItem in e.OldItems)
				{
					materialLayerObjectCollection.RemoveAt(i);
				}
				i = e.NewStartingIndex;
				foreach (MaterialLayerViewModel oldItem in e.NewItems)
				{
					materialLayerObjectCollection.Insert(i++, oldItem.MaterialLayer);
				}
			}
			else if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
			{
				int i = e.OldStartingIndex;
				foreach (MaterialLayerViewModel oldItem in e.OldItems)
				{
					{
						materialLayerObjectCollection.RemoveAt(i);
					}
				}
			}
		}

		/// <summary>
		/// Hook for derived classes. It runs after every MaterialLayers property notification.
		/// </summary>
		public virtual void RedrawDependentObjects()
		{}

		protected override void NotifyPropertyChanged(string propertyName)
		{
			base.NotifyPropertyChanged(propertyName);
			if (propertyName == NameOf(() => this.MaterialLayers))
			{
				this.RedrawDependentObjects();
			}
		}

		#endregion

		/// <summary>
		/// Fallback object that starts with an empty, non-null layer collection, so the view model
		/// always has something to edit.
		/// </summary>
		private class DefaultMaterialLayersObject : IMaterialLayersObject
		{
			private MaterialLayerCollectionBase _materials = new MaterialLayerCollection();
			private bool _bComponentsAreReversed;

			public MaterialLayerCollectionBase Materials
			{
				get
				{
					return _materials;
				}
				set
				{
					_materials = value;
				}
			}

			public bool ComponentsAreReversed
			{
				get
				{
					return _bComponentsAreReversed;
				}
				set
				{
					_bComponentsAreReversed = value;
				}
			}
		}

		#endregion
	}
}
