/*
 * Provides the context-menu commands of the project manager tree for creating an embedded group
 * and for inserting specifications, statements and reports for a group. Each command's CanExecute
 * checks that the parameter is a KmProjectManagerViewModel with no command in progress and a
 * single selected node of the right kind. Execute writes a command code and one or two node IDs
 * into KmPMHelper, then calls KmPMHelper.RunCommand, which takes no arguments.
 * CommandGroupSpecifications builds a submenu whose children depend on the project type, and it is
 * enabled when any child can run. GroupSpecCommandsBase holds the shared selection check, and a
 * flag passed by each subclass decides whether a group reference node is accepted.
 */
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Wpf.ViewModels.Commands;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using McKM.ProjectManager.ViewModels;
using McKM.ProjectManager;

namespace McKM.UI
{
	#region Прочее
    /// <summary>
    /// Создание вложенной группы
    /// </summary>
    public class CommandCreateEmbeddedGroup : CommandItem
	{
		public CommandCreateEmbeddedGroup() : base( McKM.Resources.Strings.EmbeddedPart ) { }

		/// <summary>
		/// Enabled only when the single selected node is a KmGroupNodeViewModel. A null selection
		/// fails the is test and gives false, and so does any other node type.
		/// </summary>
		public override bool CanExecute( object parameter )
		{
			var pmVM = parameter as KmProjectManagerViewModel;
			if ( null == pmVM )
				return false;
			if ( pmVM.IsInCommand )
				return false;

			var node = pmVM.SingleSelectedKmNodeVM;
			if ( node is KmGroupNodeViewModel )
				return true;

			return false;
		}

		public override void Execute( object parameter )
		{
			// Execute repeats the parameter and node-type checks instead of relying on CanExecute
			// having been called first.
			var pmVM = parameter as KmProjectManagerViewModel;
			if ( null == pmVM )
				return;

			var node = pmVM.SingleSelectedKmNodeVM as KmGroupNodeViewModel;
			if (null == node)
				return;

			// A group whose ProjectNodeID is null has no node ID to hand to the command, so
			// nothing runs.
			if ( node.ProjectNodeID.IsNull )
				return;

			#region Run command

			// The command code and the target node are stored on KmPMHelper before RunCommand,
			// because RunCommand receives no parameters.
			KmPMHelper.Command = KmProjectManagerCommand.kGroup_CreateEmbeddedGroup;
			KmPMHelper.Command_ProjectNodeID = node.ProjectNodeID;

			KmPMHelper.RunCommand();

			#endregion Run command
		}
	}
	#endregion Прочее

	#region Спецификации

	//
	// Сводное меню по выбранной спецификации
	//
    /// <summary>
    /// Команды контекстного меню для спецификаций
    /// </summary>
	public class CommandGroupSpecifications : ThemedCommandItem
	{
		/// <summary>
		/// Holds the submenu items in display order. A null entry stands for a separator, so any
		/// code that walks this list has to skip nulls.
		/// </summary>
		ObservableCollection<ICommandItem> m_children = new ObservableCollection<ICommandItem>();

		/// <summary>
		/// The project type decides which commands are listed. KM gets the three KM commands plus
		/// the coloring report, 4 items. AC gets five RF commands, including Form8, plus the
		/// coloring report, 6 items. RF gets four RF commands, and KMD gets three report commands.
		/// Unk gets all of them: 3 + 5 + 3 + 1 = 12.
		/// </summary>
		public CommandGroupSpecifications( KmProject.PrjType prjType, bool bAddEditSpecHeaderCommand ) : base( McKM.Resources.Strings.Specifications )
		{
			bool bAddedSomeCommand = false;

			// Специфкация, ведомость и другое
			if ( prjType == KmProject.PrjType.Unk || prjType == KmProject.PrjType.KM )
			{
				m_children.Add( new CommandUpdateKMSpecification() );
				m_children.Add( new CommandUpdateKMStatement() );
				m_children.Add( new CommandUpdateKMElementsSpecification() );
			}

			// Спецификации для разделов RF и AC
			if ( prjType == KmProject.PrjType.Unk || prjType == KmProject.PrjType.RF || prjType == KmProject.PrjType.AC )
			{
				m_children.Add( new CommandRFElementsSpecification() );
				m_children.Add( new CommandRFGroupSpecification() );
				// Form 8 is left out for RF projects, so RF shows four RF items and AC shows five.
				if ( prjType == KmProject.PrjType.Unk || prjType == KmProject.PrjType.AC )
					m_children.Add( new CommandRFGroupSpecificationForm8() );
				m_children.Add( new CommandRFDetailsList() );
				m_children.Add( new CommandRFListOfSteel() );
			}

			// Оформление
			if ( prjType == KmProject.PrjType.Unk || prjType == KmProject.PrjType.KMD )
			{
				m_children.Add( new CommandUpdateSendingElementsSpecTable() );
				m_children.Add( new CommandUpdateSendingElementsReport() );
				m_children.Add( new CommandUpdateFastenersReport() );
			}
			// The coloring report is shared by Unk, AC and KM, so it appears after whichever group
			// of commands came before it.
			if ( prjType == KmProject.PrjType.Unk || prjType == KmProject.PrjType.AC || prjType == KmProject.PrjType.KM )
			{
				m_children.Add( new CommandUpdateConstructionsColoringReport() );
			}

			//
			// Редактирование шапок спецификаций
			//
			if ( ( bAddEditSpecHeaderCommand || bAddedSomeCommand ) && m_children.Count > 0 )
				m_children.Add( null ); // Чтобы между командами создания/редактирования спецификаций и редактирования шапок спецификаций был разделитель

			// The header editor always goes last, after the separator. If the type-based lists
			// added nothing, the count test above skips the separator, and this command becomes
			// the only item.
			if ( bAddEditSpecHeaderCommand )
				m_children.Add( new CommandEditSpecHeaders() );
		}

		/// <summary>
		/// Returns the live collection rather than a copy, so changes made to m_children show up in
		/// the menu.
		/// </summary>
		public override IEnumerable<ICommandItem> Children { get { return m_children; } }

		/// <summary>
		/// The submenu is enabled if at least one real child can execute, and each child runs its
		/// own checks. For example, with a group reference node selected and only
		/// CommandEditSpecHeaders present, that child refuses reference nodes, so the whole menu is
		/// disabled.
		/// </summary>
		public override bool CanExecute( object parameter )
		{
			var pmVM = parameter as KmProjectManagerViewModel;
			if ( null == pmVM )
				return false;
			if ( pmVM.IsInCommand )
				return false;
			// With more than one item selected, the menu is disabled before any child is asked.
			if ( pmVM.SelectedItemsCount > 1 )	// Меню спецификации не работает, если выбрано больше одного раздела
				return false;

			if (null == m_children)
				return false;

			// The null test skips separator entries, which carry no CanExecute.
			foreach ( ICommandItem item in m_children )
				if ( null != item && item.CanExecute( parameter ) )
					return true;

			return false;
		}

		public override void UpdateImages()
		{
			// The same icon is used for both the enabled and the disabled state.
			Image = ImageStore.Specification_16x16;
			DisabledImage = ImageStore.Specification_16x16;
		}
	}
	#endregion Спецификации

	#region Спецификации. Команды
	// 
	// Абстрактный класс для команд спецификации 
	//
	public abstract class GroupSpecCommandsBase : CommandItem
	{
		/// <summary>
		/// Set once in the constructor. When true, a selected group reference node is enough to
		/// enable the command. When false, such a node disables it.
		/// </summary>
		bool m_bCanBeExecutedOnGroupRef;

		/// <summary>
		/// The shorter constructors chain down to the full one. An omitted image index becomes -1,
		/// and an omitted reference flag becomes false.
		/// </summary>
		public GroupSpecCommandsBase( string strLocalName ) : this( strLocalName, false )
		{ }

		public GroupSpecCommandsBase( string strLocalName, bool bCanBeExecutedOnGroupRef )
			: this( strLocalName, -1, bCanBeExecutedOnGroupRef )
		{ }

		public GroupSpecCommandsBase( string strLocalName, int imageIndex ) : this( strLocalName, imageIndex, false )
		{ }

		public GroupSpecCommandsBase( string strLocalName, int imageIndex, bool bCanBeExecutedOnGroupRef )
			: base( strLocalName, imageIndex )
		{
			this.m_bCanBeExecutedOnGroupRef = bCanBeExecutedOnGroupRef;
		}

		/// <summary>
		/// Shared enable rule for the specification commands: the parameter must be a project
		/// manager view model that is not in a command, with a non-null single selected node.
		/// </summary>
		public override bool CanExecute( object parameter )
		{
			var pmVM = parameter as KmProjectManagerViewModel;
			if ( null == pmVM )
				return false;
			if ( pmVM.IsInCommand )
				return false;
			if ( null == pmVM.SingleSelectedKmNodeVM )
				return false;

			// The reference test runs before the group test. A reference node is therefore decided
			// by m_bCanBeExecutedOnGroupRef alone, whatever other view-model type it also has.
			if ( pmVM.SingleSelectedKmNodeVM is KmGroupReferenceNodeViewModel)
			{
				if ( this.m_bCanBeExecutedOnGroupRef )
					return true;  // Разрешаем выполнение команды для ссылочной группы

				return false;
			}

			// Any other selected node type, such as a non-group node, leaves the command disabled.
			if ( pmVM.SingleSelectedKmNodeVM is KmGroupNodeViewModel )
				return true;

			return false;
		}
	}

	/// <summary>
	/// Редактирование заголовков спецификаций
	/// </summary>
	public class CommandEditSpecHeaders : GroupSpecCommandsBase
	{
		/// <summary>
		/// The reference flag is false, so the base CanExecute disables this command when a group
		/// reference node is selected.
		/// </summary>
		public CommandEditSpecHeaders() : base( McKM.Resources.Strings.SpecificationsSettings, false )
		{ }

		public override void Execute( object parameter )
		{
			var pmVM = parameter as KmProjectManagerViewModel;
			if ( null == pmVM )
				return;
			if ( pmVM.SingleSelectedKmNodeVM == null )
				return;

			// Execute accepts only a group node and passes that node's own ID.
			if ( !(pmVM.SingleSelectedKmNodeVM is KmGroupNodeViewModel ) )
				return;

			#region Run command

			KmPMHelper.Command = KmProjectManagerCommand.kGroup_EditSpecHeaders;
			KmPMHelper.Command_ProjectNodeID = pmVM.SingleSelectedKmNodeVM.ProjectNodeID;

			KmPMHelper.RunCommand();

			#endregion Run command
		}
	}

    /// <summary>
    /// Вставка спецификации конструкций
    /// </summary>
    public class CommandUpdateKMSpecification : GroupSpecCommandsBase
	{
		/// <summary>
		/// The reference flag is true, so this command is offered for both plain groups and group
		/// references.
		/// </summary>
		public CommandUpdateKMSpecification() : base( McKM.Resources.Strings.Specification, true )
		{ }

		public override void Execute( object parameter )
		{
			var pmVM = parameter as KmProjectManagerViewModel;
			if (null == pmVM)
				return;
			if ( pmVM.SingleSelectedKmNodeVM == null )
				return;

			// Both plain groups and group references get through. Any other node type returns
			// without touching KmPMHelper.
			if ( !(pmVM.SingleSelectedKmNodeVM is KmGroupReferenceNodeViewModel ||
				pmVM.SingleSelectedKmNodeVM is KmGroupNodeViewModel) )
				return;

			#region Run command

			KmPMHelper.Command = KmProjectManagerCommand.kGroup_UpdateKMSpecification;
			// The selected node's own ID is sent first, even when it is a reference node.
			KmPMHelper.Command_ProjectNodeID = pmVM.SingleSelectedKmNodeVM.ProjectNodeID;

			// В случае со ссылочной группой - передаём идентификатор её группы-владельца
			if ( pmVM.SingleSelectedKmNodeVM is KmGroupReferenceNodeViewModel && pmVM.SingleSelectedKmNodeVM.Parent != null )
				KmPMHelper.Command_ProjectNodeID_02 = pmVM.SingleSelectedKmNodeVM.Parent.ProjectNodeID;

			// For a reference node with a parent, Command_ProjectNodeID carries the reference's ID
			// and Command_ProjectNodeID_02 carries the owning group's ID. For a plain group, only
			// the first ID is assigned here.
			KmPMHelper.RunCommand();

			#endregion Run command
		}
	}

    /// <summary>
    /// Вставка ведомости конструкций
    /// </summary>
	public class CommandUpdateKMStatement : GroupSpecCommandsBase
	{
		/// <summary>
		/// Same selection rules and ID passing as the KM specification command, with the statement
		/// command code.
		/// </summary>
		public CommandUpdateKMStatement() : base( McKM.Resources.Strings.Statement, true )
		{ }

		public override void Execute( object parameter )
		{
			var pmVM = parameter as KmProjectManagerViewModel;
			if ( null == pmVM )
				return;
			if ( pmVM.SingleSelectedKmNodeVM == null )
				return;

			if ( !(pmVM.SingleSelectedKmNodeVM is KmGroupReferenceNodeViewModel ||
				pmVM.SingleSelectedKmNodeVM is KmGroupNodeViewModel) )
				return;

			#region Run command

			KmPMHelper.Command = KmProjectManagerCommand.kGroup_UpdateKMStatement;
			// The node's own ID is sent. For a reference node, the parent's ID is added below as
			// the second ID.
			KmPMHelper.Command_ProjectNodeID = pmVM.SingleSelectedKmNodeVM.ProjectNodeID;

			// В случае со ссылочной группой - передаём идентификатор её группы-владельца
			if ( pmVM.SingleSelectedKmNodeVM is KmGroupReferenceNodeViewModel && pmVM.SingleSelectedKmNodeVM.Parent != null )
				KmPMHelper.Command_ProjectNodeID_02 = pmVM.SingleSelectedKmNodeVM.Parent.ProjectNodeID;

			KmPMHelper.RunCommand();

			#endregion Run command
		}
	}

    /// <summary>
    /// Изделия конструкций
    /// </summary>
	public class CommandUpdateKMElementsSpecification : GroupSpecCommandsBase
	{
		/// <summary>
		/// Accepts group references as well as plain groups, through the true flag.
		/// </summary>
		public CommandUpdateKMElementsSpecification() : base( McKM.Resources.Strings.ElementsSpecification, true )
		{ }

		public override void Execute( object parameter )
		{
			var pmVM = parameter as KmProjectManagerViewModel;
			if ( null == pmVM )
				return;
			if ( pmVM.SingleSelectedKmNodeVM == null )
				return;

			if ( !(pmVM.SingleSelectedKmNodeVM is KmGroupReferenceNodeViewModel ||
				pmVM.SingleSelectedKmNodeVM is KmGroupNodeViewModel) )
				return;

			#region Run command

			// Sends the same command code as CommandRFElementsSpecification. The difference is
			// that it puts the selected node's own ID into Command_ProjectNodeID even for a
			// reference node.
			KmPMHelper.Command = KmProjectManagerCommand.kRfElementsSpecification;
			KmPMHelper.Command_ProjectNodeID = pmVM.SingleSelectedKmNodeVM.ProjectNodeID;

			// В случае со ссылочной группой - передаём идентификатор её группы-владельца
			if ( pmVM.SingleSelectedKmNodeVM is KmGroupReferenceNodeViewModel && pmVM.SingleSelectedKmNodeVM.Parent != null )
				KmPMHelper.Command_ProjectNodeID_02 = pmVM.SingleSelectedKmNodeVM.Parent.ProjectNodeID;

			KmPMHelper.RunCommand();

			#endregion Run command
		}
	}

    /// <summary>
    /// Изделия КМ
    /// </summary>
	public class CommandRFElementsSpecification : GroupSpecCommandsBase
	{
		/// <summary>
		/// Unlike the KM commands, the RF-style commands send a primary ID only for a plain group.
		/// </summary>
		public CommandRFElementsSpecification() : base( McKM.Resources.Strings.ElementsSpecification, true )
		{ }

		public override void Execute( object parameter )
		{
			var pmVM = parameter as KmProjectManagerViewModel;
			if ( null == pmVM )
				return;
			if ( pmVM.SingleSelectedKmNodeVM == null )
				return;

			if ( !(pmVM.SingleSelectedKmNodeVM is KmGroupReferenceNodeViewModel ||
				pmVM.SingleSelectedKmNodeVM is KmGroupNodeViewModel) )
				return;

			// The primary ID stays McObjectId.Null unless a plain group is selected. For a
			// selected reference node, Command_ProjectNodeID is therefore Null, and the owner's ID
			// travels only in Command_ProjectNodeID_02.
			var parentGroupNodeId = McObjectId.Null;
			if ( pmVM.SingleSelectedKmNodeVM != null && pmVM.SingleSelectedKmNodeVM is KmGroupNodeViewModel )
				parentGroupNodeId = pmVM.SingleSelectedKmNodeVM.ProjectNodeID;

			#region Run command

			KmPMHelper.Command = KmProjectManagerCommand.kRfElementsSpecification;
			KmPMHelper.Command_ProjectNodeID = parentGroupNodeId;

			// В случае со ссылочной группой - передаём идентификатор её группы-владельца
			if ( pmVM.SingleSelectedKmNodeVM is KmGroupReferenceNodeViewModel && pmVM.SingleSelectedKmNodeVM.Parent != null )
				KmPMHelper.Command_ProjectNodeID_02 = pmVM.SingleSelectedKmNodeVM.Parent.ProjectNodeID;

			KmPMHelper.RunCommand();

			#endregion Run command
		}
	}

	/// <summary>
	/// Настройки спецификации изделий для подгруппы
	/// </summary>
	public class CommandGroupElementsSpecSettings : GroupSpecCommandsBase
	{
		/// <summary>
		/// The reference flag is false, so this settings command is available only for plain group
		/// nodes.
		/// </summary>
		public CommandGroupElementsSpecSettings() : base( McKM.Resources.Strings.ElementsSpecSettings, false )
		{ }

		public override void Execute( object parameter )
		{
			var pmVM = parameter as KmProjectManagerViewModel;
			if ( null == pmVM )
				return;
			if ( pmVM.SingleSelectedKmNodeVM == null )
				return;

			if ( !(pmVM.SingleSelectedKmNodeVM is KmGroupNodeViewModel ) )
				return;

			// The selected group's ID is passed as the primary ID. No second ID is set, because
			// reference nodes were already rejected above.
			McObjectId parentGroupNodeId = McObjectId.Null;
			if ( pmVM.SingleSelectedKmNodeVM != null && pmVM.SingleSelectedKmNodeVM is KmGroupNodeViewModel )
				parentGroupNodeId = pmVM.SingleSelectedKmNodeVM.ProjectNodeID;

			#region Run command

			// The settings command uses a code of its own, distinct from the elements
			// specification code.
			KmPMHelper.Command = KmProjectManagerCommand.kElementsSpecSettings;
			KmPMHelper.Command_ProjectNodeID = parentGroupNodeId;

			KmPMHelper.RunCommand();

			#endregion Run command
		}
	}

    /// <summary>
    /// Вставка спецификации КМ
    /// </summary>
	public class CommandRFGroupSpecification : GroupSpecCommandsBase
	{
		/// <summary>
		/// Follows the RF pattern: the primary ID is sent for plain groups only, and the owner ID
		/// goes in the second slot for references.
		/// </summary>
		public CommandRFGroupSpecification() : base( McKM.Resources.Strings.GroupSpecification, true )
		{ }

		public override void Execute( object parameter )
		{
			var pmVM = parameter as KmProjectManagerViewModel;
			if ( null == pmVM )
				return;
			if ( pmVM.SingleSelectedKmNodeVM == null )
				return;

			if ( !(pmVM.SingleSelectedKmNodeVM is KmGroupReferenceNodeViewModel ||
				pmVM.SingleSelectedKmNodeVM is KmGroupNodeViewModel) )
				return;

			// Example: selecting a reference under group G leaves Command_ProjectNodeID as Null
			// and sets Command_ProjectNodeID_02 to G's ID.
			var parentGroupNodeId = McObjectId.Null;
			if ( pmVM.SingleSelectedKmNodeVM != null && pmVM.SingleSelectedKmNodeVM is KmGroupNodeViewModel )
				parentGroupNodeId = pmVM.SingleSelectedKmNodeVM.ProjectNodeID;

			#region Run command

			KmPMHelper.Command = KmProjectManagerCommand.kRfGroupSpecification;
			KmPMHelper.Command_ProjectNodeID = parentGroupNodeId;

			// В случае со ссылочной группой - передаём идентификатор её группы-владельца
			if ( pmVM.SingleSelectedKmNodeVM is KmGroupReferenceNodeViewModel && pmVM.SingleSelectedKmNodeVM.Parent != null )
				KmPMHelper.Command_ProjectNodeID_02 = pmVM.SingleSelectedKmNodeVM.Parent.ProjectNodeID;

			KmPMHelper.RunCommand();

			#endregion Run command
		}
	}

    /// <summary>
    /// Вставка спецификации КМ-8. Только для раздела Проекта АС
    /// </summary>
	public class CommandRFGroupSpecificationForm8 : GroupSpecCommandsBase
	{
		/// <summary>
		/// The Form 8 command is added to the submenu only for Unk and AC project types. Here it
		/// follows the RF ID rules.
		/// </summary>
		public CommandRFGroupSpecificationForm8() : base( McKM.Resources.Strings.GroupSpecificationForm8, true )
		{ }

		public override void Execute( object parameter )
		{
			var pmVM = parameter as KmProjectManagerViewModel;
			if ( null == pmVM )
				return;
			if ( pmVM.SingleSelectedKmNodeVM == null )
				return;

			if ( !(pmVM.SingleSelectedKmNodeVM is KmGroupReferenceNodeViewModel ||
				pmVM.SingleSelectedKmNodeVM is KmGroupNodeViewModel) )
				return;

			// As in the other RF commands, a reference node leaves the primary ID Null.
			var parentGroupNodeId = McObjectId.Null;
			if ( pmVM.SingleSelectedKmNodeVM != null && pmVM.SingleSelectedKmNodeVM is KmGroupNodeViewModel )
				parentGroupNodeId = pmVM.SingleSelectedKmNodeVM.ProjectNodeID;

			#region Run command

			// Form 8 has its own command code but passes IDs the same way as
			// CommandRFGroupSpecification.
			KmPMHelper.Command = KmProjectManagerCommand.kRfGroupSpecForm8;
			KmPMHelper.Command_ProjectNodeID = parentGroupNodeId;

			// В случае со ссылочной группой - передаём идентификатор её группы-владельца
			if ( pmVM.SingleSelectedKmNodeVM is KmGroupReferenceNodeViewModel && pmVM.SingleSelectedKmNodeVM.Parent != null )
				KmPMHelper.Command_ProjectNodeID_02 = pmVM.SingleSelectedKmNodeVM.Parent.ProjectNodeID;

			KmPMHelper.RunCommand();

			#endregion Run command
		}
	}

    /// <summary>
    /// Вставка ведомости деталей
    /// </summary>
	public class CommandRFDetailsList : GroupSpecCommandsBase
	{
		/// <summary>
		/// Details list command, with the RF ID rules: the primary ID for plain groups, the owner
		/// ID in the second slot for references.
		/// </summary>
		public CommandRFDetailsList() : base( McKM.Resources.Strings.DetailsList, true )
		{ }

		public override void Execute( object parameter )
		{
			var pmVM = parameter as KmProjectManagerViewModel;
			if (null == pmVM)
				return;
			if ( pmVM.SingleSelectedKmNodeVM == null )
				return;

			if ( !(pmVM.SingleSelectedKmNodeVM is KmGroupReferenceNodeViewModel ||
				pmVM.SingleSelectedKmNodeVM is KmGroupNodeViewModel) )
				return;

			// The primary ID is filled only for a plain group, so for references the second ID
			// below carries the group.
			var parentGroupNodeId = McObjectId.Null;
			if ( pmVM.SingleSelectedKmNodeVM != null && pmVM.SingleSelectedKmNodeVM is KmGroupNodeViewModel )
				parentGroupNodeId = pmVM.SingleSelectedKmNodeVM.ProjectNodeID;

			#region Run command

			KmPMHelper.Command = KmProjectManagerCommand.kRfDetailsList;
			KmPMHelper.Command_ProjectNodeID = parentGroupNodeId;

			// В случае со ссылочной группой - передаём идентификатор её группы-владельца
			if ( pmVM.SingleSelectedKmNodeVM is KmGroupReferenceNodeViewModel && pmVM.SingleSelectedKmNodeVM.Parent != null )
				KmPMHelper.Command_ProjectNodeID_02 = pmVM.SingleSelectedKmNodeVM.Parent.ProjectNodeID;

			KmPMHelper.RunCommand();

			#endregion Run command
		}
	}

    /// <summary>
    /// Вставка ведомости металлопроката
    /// </summary>
	public class CommandRFListOfSteel : GroupSpecCommandsBase
	{
		/// <summary>
		/// Steel list command, with the same RF ID rules as the details list.
		/// </summary>
		public CommandRFListOfSteel() : base( McKM.Resources.Strings.ListOfSteel, true )
		{ }

		public override void Execute( object parameter )
		{
			var pmVM = parameter as KmProjectManagerViewModel;
			if ( null == pmVM )
				return;
			if ( pmVM.SingleSelectedKmNodeVM == null )
				return;

			if ( !(pmVM.SingleSelectedKmNodeVM is KmGroupReferenceNodeViewModel ||
				pmVM.SingleSelectedKmNodeVM is KmGroupNodeViewModel) )
				return;

			// The primary ID is Null for a reference node, and the group reaches the command
			// through the second ID.
			var parentGroupNodeId = McObjectId.Null;
			if ( pmVM.SingleSelectedKmNodeVM != null && pmVM.SingleSelectedKmNodeVM is KmGroupNodeViewModel )
				parentGroupNodeId = pmVM.SingleSelectedKmNodeVM.ProjectNodeID;

			#region Run command

			KmPMHelper.Command = KmProjectManagerCommand.kRfListOfSteel;
			KmPMHelper.Command_ProjectNodeID = parentGroupNodeId;

			// В случае со ссылочной группой - передаём идентификатор её группы-владельца
			if ( pmVM.SingleSelectedKmNodeVM is KmGroupReferenceNodeViewModel && pmVM.SingleSelectedKmNodeVM.Parent != null )
				KmPMHelper.Command_ProjectNodeID_02 = pmVM.SingleSelectedKmNodeVM.Parent.ProjectNodeID;

			KmPMHelper.RunCommand();

			#endregion Run command
		}
	}

    /// <summary>
    /// Таблица "Перечень изделий для отправки на склад"
    /// </summary>
	public class CommandUpdateSendingElementsSpecTable : GroupSpecCommandsBase
	{
		/// <summary>
		/// The report commands for sending elements and fasteners follow the KM pattern, not the RF
		/// one: the primary ID is always the selected node's own ID.
		/// </summary>
		public CommandUpdateSendingElementsSpecTable() : base( McKM.Resources.Strings.SendingElementsSpecification, true )
		{ }

		public override void Execute( object parameter )
		{
			var pmVM = parameter as KmProjectManagerViewModel;
			if ( null == pmVM )
				return;
			if ( pmVM.SingleSelectedKmNodeVM == null )
				return;

			if ( !(pmVM.SingleSelectedKmNodeVM is KmGroupReferenceNodeViewModel ||
				pmVM.SingleSelectedKmNodeVM is KmGroupNodeViewModel) )
				return;

			#region Run command

			KmPMHelper.Command = KmProjectManagerCommand.kSendingElementsSpecTable;
			// The primary ID is the selected node, reference or not. For a reference, the owner is
			// added below.
			KmPMHelper.Command_ProjectNodeID = pmVM.SingleSelectedKmNodeVM.ProjectNodeID;

			// В случае со ссылочной группой - передаём идентификатор её группы-владельца
			if ( pmVM.SingleSelectedKmNodeVM is KmGroupReferenceNodeViewModel && pmVM.SingleSelectedKmNodeVM.Parent != null )
				KmPMHelper.Command_ProjectNodeID_02 = pmVM.SingleSelectedKmNodeVM.Parent.ProjectNodeID;

			KmPMHelper.RunCommand();

			#endregion Run command
		}
	}

    /// <summary>
    /// Изделия для отправки на склад
    /// </summary>
	public class CommandUpdateSendingElementsReport : GroupSpecCommandsBase
	{
		/// <summary>
		/// Same selection rules and ID passing as the spec table command, with its own report code.
		/// </summary>
		public CommandUpdateSendingElementsReport() : base( McKM.Resources.Strings.SendingElementsReport, true )
		{ }

		public override void Execute( object parameter )
		{
			var pmVM = parameter as KmProjectManagerViewModel;
			if ( null == pmVM )
				return;
			if ( pmVM.SingleSelectedKmNodeVM == null )
				return;

			if ( !(pmVM.SingleSelectedKmNodeVM is KmGroupReferenceNodeViewModel ||
				pmVM.SingleSelectedKmNodeVM is KmGroupNodeViewModel) )
				return;

			#region Run command

			// The report code is set before the node IDs. All of them are in place before
			// RunCommand is called.
			KmPMHelper.Command = KmProjectManagerCommand.kSendingElementsReport;
			KmPMHelper.Command_ProjectNodeID = pmVM.SingleSelectedKmNodeVM.ProjectNodeID;

			// В случае со ссылочной группой - передаём идентификатор её группы-владельца
			if ( pmVM.SingleSelectedKmNodeVM is KmGroupReferenceNodeViewModel && pmVM.SingleSelectedKmNodeVM.Parent != null )
				KmPMHelper.Command_ProjectNodeID_02 = pmVM.SingleSelectedKmNodeVM.Parent.ProjectNodeID;

			KmPMHelper.RunCommand();

			#endregion Run command
		}
	}

    /// <summary>
    /// Заказные детали
    /// </summary>
	public class CommandUpdateFastenersReport : GroupSpecCommandsBase
	{
		/// <summary>
		/// Fasteners report, using the KM-style ID passing and accepting group references.
		/// </summary>
		public CommandUpdateFastenersReport() : base( McKM.Resources.Strings.FastenersReport, true )
		{ }

		public override void Execute( object parameter )
		{
			var pmVM = parameter as KmProjectManagerViewModel;
			if ( null == pmVM )
				return;
			if ( pmVM.SingleSelectedKmNodeVM == null )
				return;

			if ( !(pmVM.SingleSelectedKmNodeVM is KmGroupReferenceNodeViewModel ||
				pmVM.SingleSelectedKmNodeVM is KmGroupNodeViewModel) )
				return;

			#region Run command

			// The code and the selected node's own ID are stored first. For a reference node, the
			// owner's ID then goes into the second slot before RunCommand.
			KmPMHelper.Command = KmProjectManagerCommand.kFastenersReport;
			KmPMHelper.Command_ProjectNodeID = pmVM.SingleSelectedKmNodeVM.ProjectNodeID;

			// В случае со ссылочной группой - передаём идентификатор её группы-владельца
			if ( pmVM.SingleSelectedKmNodeVM is KmGroupReferenceNodeViewModel && pmVM.SingleSelectedKmNodeVM.Parent != null )
				KmPMHelper.Command_ProjectNodeID_02 = pmVM.SingleSelectedKmNodeVM.Parent.ProjectNodeID;

			KmPMHelper.RunCommand();

			#endregion Run command
		}
	}

	#endregion Спецификации. Команды
}
