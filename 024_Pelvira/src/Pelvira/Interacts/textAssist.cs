/*
 * Defines the measuring callback signature and the interfaces for rich text. IRichText exposes the
 * source and plain text, layout settings and editing calls, and its MakeGeometry takes a
 * MeasureDelegate to produce text segments. MeasureDelegateContiner.test matches that signature
 * but returns 0.0 for any input.
 */
using System;
using Pelvira.Geometry;
using System.Security;

namespace Pelvira.Interacts
{
    internal class MeasureDelegateContiner
    {
        unsafe void *textStyle;
        double scale;


        public static double test(string text, double height, double oblique)
        {
            unsafe
            {
                return 0.0;
            }
            
        }


    }

    /// <summary>
    /// Receives a string together with a height and an oblique value and returns a double;
    /// MakeGeometry takes one as its only argument.
    /// </summary>
    public delegate double MeasureDelegate(string text, double height, double oblique);


    public interface IRTFNode
    {
        string PlainText { get; }
    }
}

namespace Pelvira.Interacts
{
    public interface IRichText
    {
        string PlainText { get; }
        string SourceText { get; set; }
        double FieldWidth { get; set; }
        double FontSize { get; set; }
        double HorizontalScale { get; set; }
        double StyleHorizontalScale { get; set; }
        double Oblique { get; set; }
        bool WordWrap { get; set; }
        Pelvira.Text.HorizontalAlignment HorizontalAlign { get; set; }
        Pelvira.Text.VerticalAlignment VerticalAlign { get; set; }
        Pelvira.Geometry.Vector3d Direction { get; set; }
        Pelvira.Geometry.BoundBlock Bounds { get; }
        bool CompatibleMode { get; set; }

        Pelvira.Text.Embedding.EmbeddedObject[] GetAllTextEmbed();

        Pelvira.Text.Segment[] MakeGeometry(MeasureDelegate measureDel);

        void SingleParagraph();
        void SetLineSpacing(double value);
        void AppendText(string text);
        /// <summary>
        /// The first overload works on the index range from and to; the second works on a pattern.
        /// Both take the replacement text last.
        /// </summary>
        void Replace(int from, int to, string text);
        void Replace(string pattern, string text);
        void SetUnderline(bool setul);

        string ConvertToNative(double scale, PlatformID platformId);
    }
}
