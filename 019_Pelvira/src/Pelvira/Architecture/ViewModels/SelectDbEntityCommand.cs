using Pelvira.Architecture.ViewModels.Commands;
using Pelvira.Architecture.Tools;
using Pelvira.AplicationServices;

namespace Pelvira.Architecture.ViewModels
{
    /// <summary>
    /// Команда выбора объекта в базе
    /// </summary>
    internal class SelectDbEntityCommand : ImageCachingCommandBase
    {
        #region Private Fields

        /// <summary>
        /// The id is fixed at construction, so each command instance always selects the same
        /// object.
        /// </summary>
        private readonly McObjectId _entityId;
        private readonly IObjectSelector _objectSelector;
        #endregion Private Fields

        #region Constructors

        /// <summary>
        /// Создаёт новый экземпляр класса <see cref="SelectDbEntityCommand"/>
        /// </summary>
        /// <param name="entityId">Id сущности</param>
        /// <param name="objectSelector">Объект выбора объекта в чертеже</param>
        public SelectDbEntityCommand(McObjectId entityId, IObjectSelector objectSelector) : base(BaseResources.Command_ShowOnDrawing, McContext.Images.Select)
        {
            _entityId = entityId;
            _objectSelector = objectSelector;
        }

        #endregion Constructors

        #region Public Methods

        public override void Execute(object parameter)
        {
            // The selection itself is delegated. This command only supplies the stored id.
            _objectSelector.SelectObject(_entityId);
        }

        #endregion Public Methods
    }
}
