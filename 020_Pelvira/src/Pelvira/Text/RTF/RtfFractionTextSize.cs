/*
 * Fraction text size styles; RtfFilter applies a set value, or else stores the one its reader
 * detected.
 */
namespace Pelvira.Text.Rtf
{
    public enum RtfFractionTextSize
    {
        /// <summary>
        /// Zero, so an unassigned field of this type reads as Default.
        /// </summary>
        Default = 0,

        Basic = 1,

        OneStepLess = 2,
    }
}
