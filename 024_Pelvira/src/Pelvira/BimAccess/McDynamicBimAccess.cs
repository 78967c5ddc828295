namespace Pelvira.BimAccess
{
    /// <summary>
    /// Динамическое изменение структуры, возвращаемой MCAD
    /// </summary>
    public sealed class McDynamicBimAccess
    {
        /// <summary>
        /// (not for documentation)
        /// </summary>
        public McDynamicBimAccess()
        {
        }    
    }
}
