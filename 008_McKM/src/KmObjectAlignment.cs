namespace McKM
{
    /// <summary>
    /// Выравнивание в местах крепления объектов узла.
    /// </summary>
    public enum KmObjectAlignment
    {
        /// <summary>
        /// Не определено.
        /// </summary>
        Undefined,

        /// <summary>
        /// По центру.
        /// </summary>
        Center,

        /// <summary>
        /// По левой образующей.
        /// </summary>
        Left,

        /// <summary>
        /// По правой образующей.
        /// </summary>
        Right
    }
}
