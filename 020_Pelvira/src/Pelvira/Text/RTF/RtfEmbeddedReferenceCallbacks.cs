namespace Pelvira.Text.Rtf
{
    /// <summary>
    /// Represents a callback method for copying embedded references.
    /// </summary>
    /// <param name="rtfFilter">Specifies the <see cref="RtfFilter"/> instance initiated copying.</param>
    /// <param name="embeddedReference">Specifies the instance of an <see cref="RtfEmbeddedReference"/> class which serves as an embedded reference to a textline.</param>
    /// <returns>If <c>true</c>, then a copy of an embedded reference with the same type, index, and occurence as the reference being copied was not found. Copying therefore
    /// must take place. Otherwise <c>false</c> should be returned, indicating that the copy has already been taken care of.</returns>
    public delegate bool RtfEmbeddedReferenceCopyCallback(RtfFilter rtfFilter, RtfEmbeddedReference embeddedReference);


    /// <summary>
    /// Represents a callback method for searching and updating embedded references.
    /// </summary>
    /// <param name="rtfFilter">Specifies the <see cref="RtfFilter"/> instance initiated search.</param>
    /// <param name="embeddedReference">Specifies the instance of an <see cref="RtfEmbeddedReference"/> class which serves as an embedded reference to a textline.</param>
    /// <returns>If <c>true</c> is returned, then a remote copy of the reference was found and updated, otherwise <c>false</c> is returned.</returns>
    /// <remarks>
    /// <para>
    /// The filtering engine calls this function only when <see cref="RtfReaderFlags.EmbeddingAsIs"/> is specified.
    /// </para>
    /// </remarks>
    public delegate bool RtfEmbeddedReferenceUpdateCallback(RtfFilter rtfFilter, RtfEmbeddedReference embeddedReference);
}
