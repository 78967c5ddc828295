using System;
using System.Drawing;

namespace Renlelia.Types.LineSegments
{
    /// <summary>
    /// Set of possible horizontal text segment alignment values.
    /// </summary>
    [Serializable]
    public enum HorizontalAlignment
    {
        /// <summary>
        /// The text will be aligned to the left edge of its allocated region.
        /// </summary>
        Left = 0,

        /// <summary>
        /// The text will be aligned centrally within its allocated region.
        /// </summary>
        Center = 1,

        /// <summary>
        /// The text will be aligned to the right edge of its allocated region.
        /// </summary>
        Right = 2
    }


    /// <summary>
    /// Set of possible vertical text segment alignment values.
    /// </summary>
    [Serializable]
    public enum VerticalAlignment
    {
        /// <summary>
        /// The text will be aligned to the top edge of its allocated region.
        /// </summary>
        Top = 0,

        /// <summary>
        /// The text will be aligned centrally within its allocated region.
        /// </summary>
        Center = 1,

        /// <summary>
        /// The text will be aligned to the bottom edge of its allocated 
        /// region.
        /// </summary>
        Bottom = 2
    }


    /// <summary>
    /// Represents the text line segment.
    /// </summary>
    [Serializable]
    public class TextSegment : Segment
    {
        public TextSegment()
        {
            // A new segment starts at font size 17, with zero scale and obliqueness, and empty
            // text rather than null.
            scaleX = 0.0;
            fontSize = 17.0;
            _string = "";
            oblique = 0.0;
        }


        /// <summary>
        /// Font size of the text.
        /// </summary>
        public double FontSize
        {
            get { return fontSize; }
            set { fontSize = value; }
        }


        /// <summary>
        /// Text of the text line segment.
        /// </summary>
        public string Text
        {
            get { return _string; }
            set { _string = value; }
        }
        /// <summary>
        /// No range is checked; zero, the default, is kept as given.
        /// </summary>
        public double ScaleX
        {
            get { return scaleX; }
            set { scaleX = value; }
        }

        public double Oblique
        {
            get { return oblique; }
            set { oblique = value; }
        }


        /// <summary>
        /// Horizontal text alignment defines how the text must be aligned 
        /// within the allocated region.
        /// </summary>
        public HorizontalAlignment HorizontalAlign
        {
            get { return horizontalAlign; }
            set { horizontalAlign = value; }
        }


        /// <summary>
        /// Vertical text alignment defines how the text must be aligned 
        /// within the allocated region.
        /// </summary>
        public VerticalAlignment VerticalAlign
        {
            get { return verticalAlign; }
            set { verticalAlign = value; }
        }





        private double fontSize;
        private string _string;
        private double scaleX;
        private double oblique;
        /// <summary>
        /// These alignments default to the first enum members, Left and Top.
        /// </summary>
        HorizontalAlignment horizontalAlign;
        VerticalAlignment verticalAlign;
    }

    /// <summary>
    /// Представляет отрезок, однородный по описывающим его свойствам.
    /// </summary>
    [Serializable]
    public sealed class LineSegment : Segment
    {
        /// <summary>
        /// Цвет отрезка.
        /// </summary>
        public Color Color
        {
            get { return color; }
            set { color = value; }
        }

        private Color color;
    }


    /// <summary>
    /// A segment carrying any user value; null is rejected once here and the content can never be
    /// changed after.
    /// </summary>
    [Serializable]
    public sealed class UserDefinedSegment<T> : Segment
    {
        public UserDefinedSegment(T content)
        {
            // For a value type T this comparison is always false, so only reference or nullable
            // content can throw.
            if(content == null)
            {
                throw new ArgumentNullException();
            }
            this.content = content;
        }


        public T Content
        {
            get { return content; }
        }


        private T content;
    }
}
