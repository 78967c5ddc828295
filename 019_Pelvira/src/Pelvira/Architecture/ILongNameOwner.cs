namespace Pelvira.Architecture
{
    /// <summary>
    ///     Обладает полем длинного имени.
    /// </summary>
    internal interface ILongNameOwner
    {
        /// <summary>
        /// Длинное имя.
        /// </summary>
        string LongName { get; set; }
    }
}
