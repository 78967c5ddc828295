namespace Pelvira.DatabaseServices
{
    /// <summary>
    /// Направление обновления данных проекта
    /// </summary>
    public enum ProjectDataUpdateDirection
    {
        /// <summary>
        /// The value names the side that is read and the side that is overwritten; 0 is the
        /// default.
        /// </summary>
        FromObjectToNode = 0,
        FromNodeToObject = 1
    }
}
