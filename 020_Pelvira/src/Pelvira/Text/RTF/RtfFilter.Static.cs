using System;
using System.IO;


namespace Pelvira.Text.Rtf
{
    /// <summary>
    /// Provides an RTF to Unicode or RTF to RTF filter.
    /// </summary>
    public sealed partial class RtfFilter : IDisposable
    {
        /// <summary>
        /// Filters a specified RTF string to RTF or Unicode.
        /// </summary>
        /// <param name="text">A string containing RTF source.</param>
        /// <param name="outputFormat">Specifies the output format.</param>
        /// <param name="features">Feature flags which specify RTF text formatting elements recognized by the parser.</param>
        /// <param name="flags">Additional flags.</param>
        /// <returns>If the accumulated output contains control text, an RTF string is returned, otherwise
        /// a Unicode string is returned.</returns>
        public static string Filter(string text, RtfFormat outputFormat, RtfFeatures features, RtfReaderFlags flags)
        {
            // A null input produces an empty string rather than an exception, and no filter is
            // created.
            if (text == null)
            {
                return string.Empty;
            }

            StringReader sourceReader = new StringReader(text);

            // The filter is not disposed here. Its only resource is the StringReader created
            // above.
            RtfFilter filter = new RtfFilter();

            filter.Source = sourceReader;
            filter.Format = outputFormat;
            filter.Features = features;
            filter.Flags = flags;

            filter.Execute();

            // The result is RTF only when the writer produced control text (flags, indices or
            // embedded references), and plain Unicode otherwise.
            if (filter.ContainsControlText)
                return filter.RtfText;
            if ((flags & RtfReaderFlags.TrimMultipleWhitespaces) != 0)
                return System.Text.RegularExpressions.Regex.Replace(filter.UnicodeText, @"\s+", " ").Trim();
            return filter.UnicodeText;
        }
    }
}
