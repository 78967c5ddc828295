/*
 * Wraps deletion of one IFC entity as a command. The caption and image go to the
 * ImageCachingCommandBase constructor, and the app and target entity are fixed when the command is
 * created. Execute passes the entity to the app's delete method and does nothing when either one
 * is null.
 */
using Pelvira.AplicationServices;
using Pelvira.Architecture.ViewModels.Commands;

namespace Pelvira.Ifc.IfcViewer.ViewModels
{
    /// <summary>
    /// Команда, удаляющая заданную сущность класса McIfcEntity
    /// </summary>
    internal class DeleteIfcEntityCommand : ImageCachingCommandBase
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="DeleteIfcEntityCommand" />.
        /// </summary>
        /// <param name="app">App</param>
        /// <param name="mcIfcEntityToDelete">Удаляемая сущность</param>
        public DeleteIfcEntityCommand(IIfcViewerApp app, IMcIfcEntity mcIfcEntityToDelete)
            : base(IfcViewerResources.Remove, McContext.Images.Remove)
        {
            _app = app;
            McIfcEntityToDelete = mcIfcEntityToDelete;
        }

        public IMcIfcEntity McIfcEntityToDelete { get; private set; }

        public override void Execute(object parameter)
        {
            // Execute ignores its parameter, so the target is always the entity given to the
            // constructor.
            if (_app != null && McIfcEntityToDelete != null)
            {
                _app.ExecuteCommandDeleteIfcEntity(McIfcEntityToDelete);
            }
        }

        private readonly IIfcViewerApp _app;
    }
}
