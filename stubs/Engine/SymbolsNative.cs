// Stand-in for the native symbol objects' own properties: the switches that a new native symbol
// has in its object property group (where McDbEntity.ObjectProperties finds them by name), with
// the engine's defaults. Compiled into the core.
using Pelvira.Symbols;

internal partial class Module1
{
	/// <summary>
	/// A new hole fill's switches: the four sectors (HF1 to HF4) filled, and what it shows (the
	/// hole, its text, its axes, the thread, the diameter dimension).
	/// </summary>
	internal static void InitHoleFill(McHoleFill fill)
	{
		foreach (string sector in new[] { "HF1", "HF2", "HF3", "HF4" })
			fill.NativeSet(sector, false);
		fill.NativeSet("HFShowHole", true);
		fill.NativeSet("HFShowText", true);
		fill.NativeSet("HFAxes", true);
		fill.NativeSet("HFThread", false);
		fill.NativeSet("HFDiamDimension", false);
	}
}
