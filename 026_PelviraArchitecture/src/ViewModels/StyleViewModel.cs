/*
 * Tree view model for a single style. It offers commands to place a styled object, to add, remove
 * and set styles, and to manage which style properties are shown. The property command picks
 * properties from a drawing entity through a dialog and names them through Localizer. When that
 * command reports a change, this view model raises a change notification for Source so that bound
 * views reread the style's properties.
 */
using Pelvira.Architecture.Properties;
using Pelvira.Architecture.Tools;
using Pelvira.Architecture.ViewModels.Commands;
using Pelvira.Wpf.ViewModels.Commands;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows.Media;

namespace Pelvira.Architecture.ViewModels
{
	internal class StyleViewModel : ArchTreeNodeViewModelBase
	{
		private readonly StyleNode _style;
		private readonly StyleCategory _category;

		/// <summary>
		/// Assigned from outside and read only when commands are built, so it reaches the property
		/// command only if set before InitCommandsCore runs.
		/// </summary>
		public PropertyNameLocalizerNode Localizer { get; set; }

		public StyleViewModel(StyleNode style, SolutionTreeViewModel treeView, TreeNodeViewModel parent)
			: base(style, treeView, parent)
		{
			this._style = style;
			this._category = this._style.Category;
		}

		protected override ImageSource ImageCore
		{
			get
			{
				// With no tree attached, no image is returned instead of reaching into a missing
				// tree builder.
				return TreeViewModel ==  null ? null : TreeViewModel.TreeBuilder.GetImage(_category.GetNodeType());
			}
		}

		protected override IEnumerable<ICommandItem> InitCommandsCore()
		{
			List<ICommandItem> commands = new List<ICommandItem>()
			{
				new PlaceStyledObjectCommand(_style),
				new AddStyleCommand(_style, ARRoot.App.EntityTypeNameProvider, this.PlatformCommandExecutor),
				new RemoveStyleCommand(_style, this.PlatformCommandExecutor),
				new SetStyleCommand(_style, this.PlatformCommandExecutor)
			};

			var manageStylePropertiesCommand = new ManageStylePropertiesCommand(_style,
				new DialogStylePropertiesSelector(new Tools.DbEntityFromDrawingProvider(), _style, DialogManager.Instance),
				Localizer,
				Resources.StyleViewModel_SelectPropertiesFromObject_CommandCaption,
				Pelvira.AplicationServices.McContext.Images.EntityExploded,
				this.PlatformCommandExecutor);

			// The subscription ties a property change made through the dialog back to the Source
			// notification below.
			manageStylePropertiesCommand.StylePropertiesChanged += DisplayedStylePropertiesChanged;

			commands.Add(manageStylePropertiesCommand);

			return commands;
		}

		public void DisplayedStylePropertiesChanged(object sender, EventArgs e)
		{
			NotifyPropertyChanged(() => this.Source);
		}
	}
}
