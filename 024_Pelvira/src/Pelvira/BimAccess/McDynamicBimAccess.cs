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

        /// <summary>The BIM access of the application.</summary>
        public static McBimAccess GetAccess()
        {
            return access ?? (access = new McBimAccess());
        }

        private static McBimAccess access;
    }
}
