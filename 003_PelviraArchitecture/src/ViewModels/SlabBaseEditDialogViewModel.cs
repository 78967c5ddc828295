using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Pelvira.AplicationServices;
using Pelvira.Architecture.DynamicProperties;
using Pelvira.Architecture.Persistance;
using Pelvira.DatabaseServices;
using Pelvira.Geometry.UI;
using Pelvira.Wpf.Extensions;
using Pelvira.Wpf.ViewModels;
using Pelvira.Wpf.ViewModels.Commands;
using Pelvira.Architecture.Properties;

namespace Pelvira.Architecture.ViewModels
{
	/// <summary>
	/// Модель представления диалога редактирования <see cref="Multicad.Architecture.McSlabBase"/>.
	/// </summary>
	/// <remarks>Данный класс реализует базовую часть логики редактирования свойств плит и крыш, а именно страниц "Материалы" и "Встроенные элементы".</remarks>
	class SlabBaseEditDialogViewModel : TabbedDialogViewModel
	{
		private IEnumerable<ICommand> _commands;
		private bool _oldHaveMaterials;
		private McSlabBase _slab;

		public static string PropertyGridStoragePath
		{
			get
			{
				var pathToArchitecture = McContext.GetDataPath(McContext.DataPathType.ArchitecturePath);
				return pathToArchitecture + "\\Architecture\\SlabDialog\\PropertyGrid";
			}
		}

		/// <summary>
		/// Инициализирует новый класс с указанным объектом, заголовком диалога и идентификаторами справки и прав доступа к свойствам и начальным индексом вкладки для активации.
		/// </summary>
		/// <param name="slab">Редактируемый объект.</param>
		/// <param name="dialogTitle">Заголовок диалога.</param>
		/// <param name="helpId">Идентификатор раздела справки.</param>
		/// <param name="optionsId">Идентификатор прав доступа к свойствам объекта.</param>
		/// <param name="startTabIndex">Начальный индекс вкладки для активации.</param>
		protected SlabBaseEditDialogViewModel(McSlabBase slab, string dialogTitle, string helpId, string optionsId, int startTabIndex) :
			base(dialogTitle, helpId, optionsId, startTabIndex)
		{
			Slab = slab;
			// Remembers whether materials existed at open, so later geometry changes can tell when
			// the property set has to be rebuilt rather than just refreshed.
			_oldHaveMaterials = slab.Materials.Any();

			EditHatchCommand = new UICommand(EditHatch) { Name = Resources.SlabEditDialog_EditSlabHatch_CommandCaption, Description = Resources.SlabEditDialog_EditSlabHatch_CommandCaption, CommonImageIdentifier = 506 };
			
			ResetContourCommand = new UICommand(ResetContour)
				{
					Name = Resources.SlabEditDialog_ResetSlabContour_CommandCaption,
					Description = Resources.SlabEditDialog_ResetSlabContour_CommandCaption,
					CommonImageIdentifier = 650
				};
			
			// The leading null entry is kept as the first item of the command list; the edit-hatch
			// and reset-contour commands follow it.
			_commands = new List<ICommand>
			{
			    null,
				EditHatchCommand, 
                ResetContourCommand
			};
		}


		/// <summary>
		/// Получает и устанавливает редактируемый объект.
		/// </summary>
		public McSlabBase Slab
		{
			get { return _slab; }
			set
			{
				// Handlers move from the old slab to the new one, so a replaced slab stops raising
				// events into this dialog and no handler is attached twice.
				if (!ReferenceEquals(_slab, value))
				{
					if (_slab != null)
					{
						_slab.DynamicPropertyChanged -= OnSlabDynamicPropertyChanged;
						_slab.GeometryPropertiesChanged -= OnSlabGeometryPropertiesChanged;
					}

					_slab = value;

					if (_slab != null)
					{
						_slab.DynamicPropertyChanged += OnSlabDynamicPropertyChanged;
						_slab.GeometryPropertiesChanged += OnSlabGeometryPropertiesChanged;
					}
				}
			}
		}

		#region Overrides of TabbedDialogViewModel

		/// <summary>
		/// Получает вкладки, существующие на странице.
		/// </summary>
		public override List<TabItemViewModel> Tabs
		{
			get
			{
				// Builds new tab view models on every read, so each caller gets fresh instances
				// bound to the current slab rather than shared ones.
				var tabs = new List<TabItemViewModel>
				               {
				               		new SlabMaterialsTabItemViewModel(Slab), 
                                    new SlabEmbeddedElementsTabItemViewModel(Slab)
				               };
				return tabs;
			}
		}

		/// <summary>
		/// Получает команды диалога.
		/// </summary>
		public override IEnumerable<ICommand> Commands
		{
			get { return _commands; }
		}

		/// <summary>
		/// Получает объект, описывающий свойства объекта.
		/// </summary>
		public ICustomTypeDescriptor Properties
		{
			get
			{
				// Built anew on each read from the slab's database entity, which is why raising a
				// change for Properties makes the grid pick up a different set of properties.
				var properties = new EditableTypeDescriptor();
				properties.AddPropertiesFrom(Slab.DbEntity);
				return properties;
			}
		}

		/// <summary>
		/// Получает команду, выполняющую редактирование штриховки 
		/// </summary>
		public ICommand EditHatchCommand { get; private set; }

		/// <summary>
		/// Получает команду, возвращающую контура плиты по умолчанию
		/// </summary>
		public ICommand ResetContourCommand { get; private set; }

		#endregion

		#region Commands implementation

		/// <summary>
		/// Does nothing unless the argument is a UI element hosted in a window, because the hatch
		/// editor needs that window as its owner.
		/// </summary>
		void EditHatch(object obj)
		{
			var uiElement = obj as UIElement;

			if (uiElement != null)
			{
				var parentWindow = uiElement.FindVisualParent<Window>();

				if (parentWindow == null)
					return;
				
				HatchPropertiesEditor.ShowDialog(Slab.HatchGeomEntity, parentWindow.GetWin32Window());
				Slab.Redraw(McSlabBase.RedrawOptions.Slab);
			}
		}

		void ResetContour(object obj)
		{
		    // The window is hidden while the contour is rebuilt and shown again afterwards;
		    // without a hosting window the command does nothing.
		    Window win = null;
		    if (obj is DependencyObject)
                win = ((DependencyObject)obj).FindVisualParent<Window>();
		    if (win == null)
		        return;
            win.HideWindow();
            Slab.ConstructBodyContour();
            win.ShowWindow();
            
		    Slab.Redraw(McSlabBase.RedrawOptions.Slab);
		}

		#endregion

		public void OnSlabPropertyEdited()
		{
			// Redraws everything, not only the slab, after a property edit.
			Slab.Redraw(McSlabBase.RedrawOptions.All);
		}

		void OnSlabDynamicPropertyChanged(object sender, DynamicPropertyChangedEventArgs e)
		{
			if (!(sender is McSlabBase) || e == null)
				return;

			// Only these two properties change which properties the slab exposes, so only they
			// force the descriptor to be rebuilt.
			switch (e.PropertyName)
			{
				case "AxisAlignment":
				case "EdgeType":
					NotifyPropertyChanged("Properties");
					break;
			}
		}

		void OnSlabGeometryPropertiesChanged(object sender, EventArgs e)
		{
			// When the presence of materials flips, the whole property set is rebuilt; otherwise
			// only the values are refreshed through a posted message.
			bool haveMaterials = Slab.Materials.Any();
            bool needUpdate = haveMaterials != _oldHaveMaterials;
            _oldHaveMaterials = haveMaterials;
            if (needUpdate)
            {
                this.NotifyPropertyChanged(() => Properties);
			}
			else
			{
                DialogManager.Instance.PostMessage(new UpdateSlabPropertyValuesMessage());
			}
			
			// The slab is redrawn in full whichever branch ran.
			Slab.Redraw(McSlabBase.RedrawOptions.All);
		}
	}

    /// <summary>
    /// Empty message posted to ask listeners to refresh the slab property values.
    /// </summary>
    internal class UpdateSlabPropertyValuesMessage : DialogManagerMessage
    {
    }

    /// <summary>
	/// Модель представления диалога редактирования <see cref="Multicad.Architecture.SlabBase.McRoof"/>.
	/// </summary>
	class RoofEditDialogViewModel : SlabBaseEditDialogViewModel
	{
		public RoofEditDialogViewModel(McSlabBase slabBase)
			: base(slabBase, Resources.RoofEditDialog_Title, "MCS_HELP_SLAB_DLG", "28400", 0)
		{ }
	}

	/// <summary>
	/// Модель представления диалога редактирования <see cref="Multicad.Architecture.SlabBase.McSlab"/>.
	/// </summary>
	class SlabEditDialogViewModel : SlabBaseEditDialogViewModel
	{
		public SlabEditDialogViewModel(McSlabBase slabBase)
			: base(slabBase, Resources.SlabEditDialog_Caption, "MCS_HELP_SLAB_DLG", "28230", 0)
		{ }
	}
}
