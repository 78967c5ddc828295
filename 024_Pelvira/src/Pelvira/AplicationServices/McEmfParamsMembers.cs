using System.Drawing;

namespace Pelvira.AplicationServices
{
    // The picture's background, shape and line weights, as the room forms' previews ask for them.
    public partial class McEmfParams
    {
        /// <summary>The background colour of the picture.</summary>
        public unsafe Color BgrColor
        {
            get { return ColorTranslator.FromWin32((*m_pUmObj).bgrColor); }
            set { (*m_pUmObj).bgrColor = ColorTranslator.ToWin32(value); }
        }

        /// <summary>Whether the picture is square (the objects centred in it).</summary>
        public unsafe bool SquareEmf
        {
            get { return (*m_pUmObj).bSquare; }
            set { (*m_pUmObj).bSquare = value; }
        }

        /// <summary>Whether lines are drawn with their weights.</summary>
        public unsafe bool UseWidth
        {
            get { return (*m_pUmObj).bUseWidth; }
            set { (*m_pUmObj).bUseWidth = value; }
        }

        /// <summary>The parameters as the engine reads them.</summary>
        internal unsafe mcsEmfParams Native
        {
            get { return *m_pUmObj; }
        }
    }
}
