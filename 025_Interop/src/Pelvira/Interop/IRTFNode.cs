namespace Pelvira.Interop
{
    /// <summary>
    /// Предоставляет доступ к тексту как к текстовому узлу в дереве семантических узлов
    /// </summary>
    public interface IRTFNode
    {
        /// <summary>
        /// Read-only: a node exposes its text only as plain text, without formatting.
        /// </summary>
        string PlainText { get; }
    }
}
