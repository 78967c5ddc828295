namespace Pelvira.Architecture
{
    /// <summary>
    ///     Обладает коллекцией описаний генпланов.
    /// </summary>
    internal interface ISiteOwner
    {
        /// <summary>
        /// Генпланы.
        /// </summary>
        ISiteCollection Sites { get; }
    }
}
