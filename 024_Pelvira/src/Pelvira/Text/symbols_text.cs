/*
 * Declares a callback that measures a string at a given height and oblique value.
 */
namespace Pelvira.Text
{
	public delegate double MeasureDelegate(string text, double height, double oblique);
}
