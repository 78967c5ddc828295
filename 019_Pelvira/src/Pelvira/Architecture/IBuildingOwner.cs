namespace Pelvira.Architecture
{
    /// <summary>
    ///     Обладает коллекцией строений
    /// </summary>
    internal interface IBuildingOwner
    {
        /// <summary>
        /// Строения.
        /// </summary>
        IBuildingCollection Buildings { get; }
    }
}
