/*
 * Defines the contract for building a report from header and paragraph entries, plus the exception
 * raised when a report can't be set up. The MSWordConstructionReport constructors throw
 * ReportInitializationException when initialization fails. After that, failures are reported
 * through false, -1 or null results instead.
 */
using System;

namespace Renlelia.TableToDocsShapers
{
    class ReportInitializationException : Exception
    {
        public ReportInitializationException() : base()
        {}
    }

    abstract class IConstructionReport
    {
        /// <summary>
        /// Implementations set these flags, and IsVisible and IsInitialized report them. The Word
        /// implementation checks _isInitialized before most operations.
        /// </summary>
        protected Boolean _isVisible;
        protected Boolean _isInitialized;

        public abstract Boolean AddHeader(String leftText, String rightText);
        public abstract Boolean AddHeader(String leftText, String rightText, Object template);

        public abstract Boolean AddHeaderFromSource(Object leftSource, Object rightSource);
        public abstract Boolean AddHeaderFromSource(Object leftSource, Object rightSource, Object template);

        public abstract Boolean AddParagraph(String text);
        public abstract Boolean AddParagraph(String text, Object template);
        public abstract Boolean AddParagraphFromSource(Object source);
        public abstract Boolean AddParagraphFromSource(Object source, Object template);

        public abstract Boolean SourceExists(Object source);
        public abstract Int32 HeadersCount();
        public abstract Int32 ParagraphCount();
        public abstract String GetHeaderText(Int32 index);
        public abstract String GetParagraphText(Int32 index);
        public abstract Boolean DeleteHeader(Int32 index);
        public abstract Boolean DeleteParagraph(Int32 index);

        public abstract void Show();
        public abstract void Hide();
        public abstract Boolean IsVisible();
        public abstract Boolean IsInitialized();

        /// <summary>
        /// In the Word implementation, CloseReport clears the initialized state, so ReOpenReport
        /// must succeed before any further additions do.
        /// </summary>
        public abstract Boolean CloseReport();
        public abstract Boolean ReOpenReport();
        public abstract Boolean ReOpenReport(Object template);
        public abstract Boolean SaveReport(String saveFileName);
    }
}
