using Pelvira.Architecture.Ifc.Tools;
using Pelvira.Architecture.Ifc.ViewModels.Commands;
using Pelvira.Architecture.Properties;
using Pelvira.Architecture.ViewModels;
using Pelvira.Architecture.ViewModels.Commands;
using Pelvira.Wpf.ViewModels.Commands;

namespace Pelvira.Architecture.Ifc.ViewModels
{
	#region DeleteIfcEntityCommand

	/// <summary>
	/// Команда удаления IFC-объекта.
	/// </summary>
	internal class DeleteIfcEntityCommand : CommandItem
	{
		private readonly IIfcViewerApp _app;

		#region ctor&dtor
		/// <summary>
		/// Создает новый экземпляр команды
		/// </summary>
		public DeleteIfcEntityCommand(IIfcViewerApp app, object entityToRemove)
			: base(Resources.Remove, (int)Multicad.AplicationServices.McContext.Images.Delete) 
        {
        	// Both app and entity may be null; Execute then does nothing.
        	_app = app;
			EntityToRemove = entityToRemove;
        }
		#endregion

        #region public properties
		/// <summary>
		/// Получает/устанавливает элемент для удаления в иерархии.
		/// </summary>
		public object EntityToRemove { get; set; }
        #endregion

        #region public methods

		/// <summary>
		/// Выполняется, когда данная команда вызывается.
		/// </summary>
		/// <param name="parameter">Параметр.</param>
		public override void Execute(object parameter)
		{
			if (_app != null && EntityToRemove != null)
			{
				// The stored object must implement IMcIfcEntity or this cast throws when the
				// command runs.
				var ifcEntityToRemove = (IMcIfcEntity) EntityToRemove;
				_app.ExecuteCommandDeleteIfcEntity(ifcEntityToRemove);
			}
		}
		#endregion
	}
	#endregion
}
