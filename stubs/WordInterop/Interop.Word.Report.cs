// Stand-in for Microsoft.Office.Interop.Word: the application, its documents, sections and the
// members of paragraphs, ranges and fonts that 012's report (MSWordConstructionReport) calls. Word
// is a COM server: where it is not installed, making its Application fails.
using System;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Word
{
    [Guid("00020970-0000-0000-C000-000000000046"), ComImport]
    public interface _Application
    {
        Documents Documents { get; }
        bool Visible { get; set; }
        void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument);
    }

    /// <summary>The Word application; new Application() starts Word.</summary>
    [Guid("00020970-0000-0000-C000-000000000046"), ComImport, CoClass(typeof(ApplicationClass))]
    public interface Application : _Application
    {
    }

    /// <summary>
    /// Declares no members and implements none of the application interfaces, unlike the interop's
    /// ApplicationClass, which implements them.
    /// </summary>
    [Guid("000209FF-0000-0000-C000-000000000046"), ComImport, ClassInterface(ClassInterfaceType.None)]
    public class ApplicationClass
    {
    }

    [Guid("0002096C-0000-0000-C000-000000000046"), ComImport]
    public interface Documents
    {
        Document Add(ref object Template, ref object NewTemplate, ref object DocumentType, ref object Visible);
    }

    [Guid("0002096B-0000-0000-C000-000000000046"), ComImport]
    public interface _Document
    {
        Paragraphs Paragraphs { get; }
        Sections Sections { get; }
        void Close(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument);
        void SaveAs(ref object FileName, ref object FileFormat, ref object LockComments, ref object Password, ref object AddToRecentFiles, ref object WritePassword, ref object ReadOnlyRecommended, ref object EmbedTrueTypeFonts, ref object SaveNativePictureFormat, ref object SaveFormsData, ref object SaveAsAOCELetter, ref object Encoding, ref object InsertLineBreaks, ref object AllowSubstitutions, ref object LineEnding, ref object AddBiDiMarks);
    }

    [Guid("0002096B-0000-0000-C000-000000000046"), ComImport]
    public interface Document : _Document
    {
    }

    [Guid("0002095A-0000-0000-C000-000000000046"), ComImport]
    public interface Sections
    {
        int Count { get; }
        Section this[int Index] { get; }
    }

    [Guid("00020959-0000-0000-C000-000000000046"), ComImport]
    public interface Section
    {
        Range Range { get; }
    }

    /// <summary>A search of a range (its Execute is called late-bound).</summary>
    [Guid("000209B0-0000-0000-C000-000000000046"), ComImport]
    public interface Find
    {
    }

    public partial interface Paragraph
    {
        int SpaceAfterAuto { get; set; }
        int SpaceBeforeAuto { get; set; }
        float SpaceAfter { get; set; }
        float SpaceBefore { get; set; }
        float LeftIndent { get; set; }
        float RightIndent { get; set; }
    }

    public partial interface Paragraphs
    {
        int Count { get; }
        Paragraph this[int Index] { get; }
        Paragraph Add(ref object Range);
        int SpaceAfterAuto { get; set; }
        int SpaceBeforeAuto { get; set; }
        float SpaceAfter { get; set; }
        float SpaceBefore { get; set; }
        ParagraphFormat Format { get; set; }
        WdParagraphAlignment Alignment { get; set; }
    }

    public partial interface Range
    {
        string Text { get; set; }
        Font Font { get; set; }
        ParagraphFormat ParagraphFormat { get; set; }
        Find Find { get; }
    }

    public partial interface Font
    {
        WdColor Color { get; set; }
        WdUnderline Underline { get; set; }
    }

    /// <summary>
    /// Only black is declared here, unlike Word's WdColor, which lists many colors; as the first
    /// member it takes the value 0, which is also wdColorBlack's value in Word.
    /// </summary>
    public enum WdColor
    {
        wdColorBlack
    }

    public enum WdUnderline
    {
        wdUnderlineNone
    }

    public enum WdParagraphAlignment
    {
        wdAlignParagraphLeft
    }

    /// <summary>
    /// One member only, where Word's WdSaveFormat has many formats; wdFormatDocument is 0 here, as
    /// in Word.
    /// </summary>
    public enum WdSaveFormat
    {
        wdFormatDocument
    }
}
