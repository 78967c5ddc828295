using Pelvira.Geometry;

namespace Pelvira.Dimensions
{
    // The style of a dimension as 008's bars set it: the arrow at each of the dimension's two ends
    // and whether each extension line and each half of the dimension line is shown, on the
    // dimension's native style (the engine's, Module1.DimStyleOf).
    public partial class McDimStyle
    {
        internal unsafe McDimStyle(IMcDimStyle* p)
        {
            m_pPtr = (IMcObject*)p;
        }

        private unsafe Pelvira.Engine.NativeDimStyle Native
        {
            get { return Module1.DimStyleOf(GetImpObj()); }
        }

        /// <summary>Sets the arrow at an end of the dimension (0 or 1).</summary>
        public void SetArrowType(int index, Arrows arrow)
        {
            Native.Arrows[index] = arrow;
        }

        /// <summary>Shows or hides the extension line at an end of the dimension (0 or 1).</summary>
        public void SetExtensionLineVisible(int index, bool visible)
        {
            Native.ExtensionLineVisible[index] = visible;
        }

        /// <summary>Shows or hides the half of the dimension line at an end of the dimension (0 or 1).</summary>
        public void SetDimensionLineVisible(int index, bool visible)
        {
            Native.DimensionLineVisible[index] = visible;
        }
    }

    public partial class McDimension
    {
        /// <summary>The style of the dimension (its own: changing it changes only this dimension).</summary>
        public unsafe McDimStyle DimensionStyle
        {
            get { return new McDimStyle(Module1.GetDimStyle(this)); }
        }

        /// <summary>The text after the dimension's value.</summary>
        public string Footer
        {
            get { return NativeGet("Footer", ""); }
            set { NativeSet("Footer", value); }
        }

        /// <summary>The text shown in place of the value (empty: the value itself).</summary>
        public string Text
        {
            get { return NativeGet("Text", ""); }
            set { NativeSet("Text", value ?? ""); }
        }

        /// <summary>Whether the text stands where the dimension puts it (its position was never set).</summary>
        public bool IsTextPositionDefault
        {
            get { return NativeGet<object>("TextPosition", null) == null; }
        }
    }
}
