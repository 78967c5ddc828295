namespace Pelvira.Architecture
{
    /// <summary>
    ///     Обладает группой этажей и группой уровней.
    /// </summary>
    internal interface IStoreyOwner
    {
        /// <summary>
        /// Описания этажей.
        /// </summary>
        IStoreyCollection Storeys { get; }

        /// <summary>
        /// Уровни.
        /// </summary>
        LevelCollectionNode Levels { get; }
    }
}
