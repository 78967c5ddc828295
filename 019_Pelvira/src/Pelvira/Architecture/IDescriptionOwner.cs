namespace Pelvira.Architecture
{
    /// <summary>
    ///     Обладает свойством комментария. Свойство доступно на чтение и запись.
    /// </summary>
    internal interface IDescriptionOwner
    {
        /// <summary>
        /// Комментарий.
        /// </summary>
        string Description { get; set; }
    }
}
