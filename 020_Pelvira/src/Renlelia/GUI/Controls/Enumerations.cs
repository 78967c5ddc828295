/*
 * Declares option sets for fonts, level following, numbering, paragraph kind and word wrapping.
 */
namespace Renlelia.GUI.Controls
{
    public enum FontType
    {
        Shx,
        Ttf,
    }

    public enum LevelFollow
    {
        Tab,
        Space,
        Nothing,
    }

    public enum NumberType
    {
        Arabic,
        UppercaseRoman,
        LowercaseRoman,
        UppercaseLetter,
        LowercaseLetter,
        OrdinalNumbers,
        Cardinal,
        Ordinal,
        /// <summary>
        /// Arabic through Ordinal take the implicit values 0 to 7, while Bullet and None are fixed
        /// at 23 and 255 instead.
        /// </summary>
        Bullet = 23,
        None = 255
    }

    public enum ParagraphType
    {
        Regular,
        Header,
        Footer,
    }

    public enum WordWrapMode
    {
        None,
        ByDocument,
        ByDefault,
        ByWindow,
    }
}
