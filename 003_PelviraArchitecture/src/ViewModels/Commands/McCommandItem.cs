using Pelvira.Architecture.Ifc.Tools;
using Pelvira.Architecture.Ifc.ViewModels.Commands;
using Pelvira.Architecture.Properties;
using Pelvira.Wpf.ViewModels.Commands;

namespace Pelvira.Architecture.ViewModels.Commands
{
	#region McCommandItem class

	/// <summary>
	/// Menu command that runs a named platform command; with no executor, running it does nothing.
	/// </summary>
	internal class McCommandItem : CommandItem
	{
		private readonly IPlatformCommandExecutor _commandExecutor;
		private readonly string _mcCommandName;

		#region ctor&dtor

		/// <summary>
		/// Создает экземпляр команда вызова команды Multicad
		/// </summary>
		/// <param name="mcCommandName">Имя команды Multicad</param>
		/// <param name="displayName">Отображаемое имя команды</param>
		/// <param name="image">Изображение команды.</param>
		/// <param name="commandExecutor">Объект вызова команды.</param>
		public McCommandItem(string mcCommandName, string displayName, Multicad.AplicationServices.McContext.Images image, IPlatformCommandExecutor commandExecutor)
			: base(displayName, (int)image)
		{
			_commandExecutor = commandExecutor;
			_mcCommandName = mcCommandName;
		}
		#endregion

		 #region public override methods

		/// <summary>
		/// Выполняется, когда данная команда вызывается.
		/// </summary>
		/// <param name="parameter">Параметр.</param>
		public override void Execute(object parameter)
		{
			if (_commandExecutor != null)
			{
				// Only the command name is passed; the parameter is ignored, so extra data must be
				// shared another way.
				_commandExecutor.ExecuteCommand(_mcCommandName);
			}
		}
		#endregion
	}
	#endregion
}
