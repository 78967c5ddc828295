/*
 * Lets a caller answer with a bool for an RTF embedding met while pasting.
 */
using Pelvira.Text.Rtf;

namespace Pelvira.Wpf.Documents
{
    #region delegate PasteEmbeddingCallback

    public delegate bool PasteEmbeddingCallback(RtfEmbedding embedding);
    #endregion
}
