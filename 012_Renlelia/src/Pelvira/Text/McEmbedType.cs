using System.ComponentModel;

namespace Pelvira.Text
{
    /// <summary>
    /// Kind of an embedded object {\mcembed\mcTYPE ...}; the description is the TYPE written after
    /// "mc".
    /// </summary>
    public enum McEmbedType
    {
        Unknown,
        [Description("ref")]
        Reference,
        [Description("obj")]
        ObGeometry,
        [Description("spcref")]
        SpecPositionReference,
        [Description("href")]
        Hyperlink
    }
}
