/*
 * Tree node for one style that offers commands to place an object with the style, add and remove
 * styles, apply the style to selected objects, and choose which properties the style manages.
 * Property choice comes in two forms: from a default entity built for the style, or from an entity
 * taken from the drawing. When either form reports a change, the node raises a change for Source
 * so its shown properties update.
 */
using System;
using System.ComponentModel;
using System.Windows.Media;
using Pelvira.Architecture.EntityTypes.Definitions;
using System.Collections.Generic;
using Pelvira.Architecture.Properties;
using Pelvira.Wpf.ViewModels;
using IPlatformCommandExecutor = Pelvira.Architecture.ViewModels.Commands.IPlatformCommandExecutor;

namespace Pelvira.Architecture.ViewModels
{
	class StyleViewModel
		: PropertySetViewModel
	{
		private readonly StyleNode _style;
		private readonly StoreyObjectCategory _storeyObjectCategory;

		private IObjectsSelector<IStyledObject> _objectsSelector;

		public StyleViewModel(StyleNode style, SolutionTreeViewModel treeView, ArchTreeNodeViewModel parent)
			: base(style, treeView, parent)
		{
			_style = style;
			_storeyObjectCategory = _style.Category;
		}

		public PropertyNameLocalizerNode Localizer
		{
			get;
			set;
		}

		protected override ImageSource ImageCore
		{
			get
			{
				return McArchProjectTreeViewModelBuilder.GetImage(_storeyObjectCategory.Type);
			}
		}

		internal IObjectsSelector<IStyledObject> ObjectsSelector
		{
			get
			{
				// The selector is created on first use from the style's category unless one was
				// assigned earlier; assigning null makes the next read create a default again.
				return _objectsSelector
					?? (_objectsSelector = new StyleableObjectsSelector(this._storeyObjectCategory));
			}
			set
			{
				_objectsSelector = value;
			}
		}

		protected override IEnumerable<Wpf.ViewModels.Commands.ICommandItem> InitCommandsCore()
		{
			var commands = new List<Wpf.ViewModels.Commands.ICommandItem>
			{
				new Commands.PlaceObjectCommand(new StyledObjectPlacer(_style)),
				new Commands.AddStyleCommand(_style, DialogManager.Instance, PlatformCommandExecutor),
				new Commands.RemoveStyleCommand(_style, PlatformCommandExecutor),
				new Commands.SetStyleCommand(_style, ObjectsSelector, PlatformCommandExecutor)
			};

			var propSelCaption = Resources.StyleViewModel_ManageProperties_CommandCaption;

			var propSel = new DialogStylePropertiesSelector(
				new DefaultDbEntityByStyleProvider(_style), _style, DialogManager.Instance);

			var propSelFrom = Resources.StyleViewModel_SelectPropertiesFromObject_CommandCaption;
			var propSelFromSel = new DialogStylePropertiesSelector(
				new DbEntityFromDrawingProvider(), _style, DialogManager.Instance);
				

			// Localizer is passed as it stands when commands are built, so a later assignment does
			// not reach these commands.
			var comm = new Commands.ManageStylePropertiesCommand(
				_style,
				propSel,
				Localizer,
				propSelCaption,
				AplicationServices.McContext.Images.MC_BT_PROP_BUILD,
				PlatformCommandExecutor
				);
			// Each build creates new command objects and subscribes this handler to each of them.
			comm.StylePropertiesChanged += DisplayedStylePropertiesChanged;
			commands.Add(comm);

			var comm2 = new Commands.ManageStylePropertiesCommand(
				_style,
				propSelFromSel,
				Localizer,
				propSelFrom,
				AplicationServices.McContext.Images.MC_BT_SPARAM,
				PlatformCommandExecutor
				);
			comm2.StylePropertiesChanged += DisplayedStylePropertiesChanged;
			commands.Add(comm2);

			return commands;
		}

		void DisplayedStylePropertiesChanged(object sender, EventArgs e)
		{
			NotifyPropertyChanged(() => this.Source);
		}

	}
}
